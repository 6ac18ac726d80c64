using System.Collections.Generic;

namespace BelbeRa
{
    /// <summary>
    /// Items by name.
    /// </summary>
    public class OBTERENItemSet
    {
        private Dictionary<string, OBTERENItem> items = new Dictionary<string, OBTERENItem>();

        /// <summary>
        /// Throws ItemNotFoundException, with the KeyNotFoundException inside, for an unknown name.
        /// </summary>
        public OBTERENItem GetItem(string name)
        {
            try
            {
                return items[name];
            }
            catch (KeyNotFoundException e)
            {
                throw new ItemNotFoundException(name, e);
            }
        }

        /// <summary>
        /// Adds the item, or replaces the one of the same name.
        /// </summary>
        public virtual void PutItem(OBTERENItem item)
        {
            items[item.Name] = item;
        }

        public IEnumerable<string> GetItemNames()
        {
            return items.Keys;
        }

        public IEnumerable<OBTERENItem> GetAllItems()
        {
            return items.Values;
        }

        public bool HasItem(string name)
        {
            return items.ContainsKey(name);
        }
    }
}

using System;

namespace BelbeRa
{
    /// <summary>
    /// An item name that a set does not hold; the lookup's own exception is the inner exception.
    /// </summary>
    public class ItemNotFoundException : Exception
    {
        public ItemNotFoundException(string name, Exception inner)
            : base("Item not found: " + name, inner)
        {
        }
    }
}

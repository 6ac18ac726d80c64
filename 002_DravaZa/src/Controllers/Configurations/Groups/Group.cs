/*
 * Models one node of a named group hierarchy, where each group holds items and child groups. The
 * query methods walk the children depth first and collect matches in visit order. Path lookups
 * take a sequence of group names and consume the first name whenever a child's name equals it, so
 * the names may sit on levels that are not adjacent. Once the path is used up, everything below
 * the matched child is collected. Clone rebuilds the tree, taking each item from a supplied
 * dictionary by its ID.
 */
using Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravaZa.Controllers.Configurations.Groups
{
    public class Group
    {
        public string Name { get; set; }
        /// <summary>
        /// GroupsTree.Compare uses this as part of the key that pairs old and new items, and as a
        /// position into an item's ActualValue.
        /// </summary>
        public int Index { get; set; }
        public List<Items.Item> Items { get; set; }
        public List<Group> Groups { get; set; }

        public Group(string name)
        {
            Name = name;
            Items = new List<Items.Item>();
            Groups = new List<Group>();
        }

        /// <summary>
        /// Used only by Clone, which sets every property itself.
        /// </summary>
        private Group()
        {
            
        }
        public void AddChild(Group group)
        {
            Groups.Add(group);
        }
        /// <summary>
        /// Example: with path ["A"], a child A matches, the path empties and A's items are added.
        /// The recursive call then runs with an empty path, so every group below A adds its items
        /// too. The starting group's own items are never included.
        /// </summary>
        public List<Items.Item> GetItems(IEnumerable<string> nodeNames)
        {
            List<Items.Item> items = new List<Items.Item>();
            foreach (Group childGroup in Groups)
            {
                IEnumerable<string> source = nodeNames;
                if (childGroup.Name == source.FirstOrDefault())
                    source = source.Skip(1);
                if (!source.Any())
                    items.AddRange(childGroup.Items);
                items.AddRange(childGroup.GetItems(source.Skip(0)));
            }
            return items;
        }

        public List<Group> GetGroups(IEnumerable<string> nodeNames)
        {
            List<Group> groups = new List<Group>();
            foreach (Group childGroup in Groups)
            {
                IEnumerable<string> source = nodeNames;
                if (childGroup.Name == source.FirstOrDefault())
                    source = source.Skip(1);
                if (!source.Any())
                {
                    // The group itself is added only when it consumed the last remaining name at
                    // this level. Its direct children are added in every case, and the recursion
                    // with an empty path adds each deeper group, because there the count is zero.
                    if (nodeNames.Count() == 1)
                        groups.Add(childGroup);
                    groups.AddRange(childGroup.Groups);
                }
                groups.AddRange(childGroup.GetGroups(source.Skip(0)));
            }
            return groups;
        }

        public List<Group> GetGroups(string itemID)
        {
            List<Group> groupsList = new List<Group>();
            foreach (Group childGroup in Groups)
            {
                if (childGroup.Items.Any(sourceItem => sourceItem.ID == itemID))
                    groupsList.Add(childGroup);
                groupsList.AddRange(childGroup.GetGroups(itemID));
            }
            return groupsList;
        }

        /// <summary>
        /// Null items are dropped, and null child groups stay as null entries. Every other item is
        /// replaced by the entry for its ID in itemsByID.
        /// </summary>
        public Group Clone(Dictionary<string, Items.Item> itemsByID)
        {
            return new Group()
            {
                Name = new string(this.Name),
                Index = this.Index,
                Items = new List<Items.Item>(this.Items?.Where(item => item is not null).Select(item => itemsByID.GetValue(item.ID))),
                Groups = new List<Group>(this.Groups?.Select(group => group?.Clone(itemsByID)))
            };
        }
    }
}

using DravaZa.Common;
using DravaZa.Controllers.Configurations.Items;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravaZa.Controllers.Configurations.Groups
{
    /// <summary>
    /// Holds the configuration's top-level groups, giving path queries across all roots and a diff
    /// of two trees.
    /// </summary>
    public class GroupsTree
    {
        public List<Group> Roots { get; private set; }

        public GroupsTree()
        {
            Roots = new List<Group>();
        }

        public void AddRoot(Group group)
        {
            Roots.Add(group);
        }
        /// <summary>
        /// Same lenient matching as Group.GetItems, applied to each root.
        /// </summary>
        public List<Item> GetItems(List<string> nodeNames)
        {
            List<Item> items = new List<Item>();
            foreach (Group root in Roots)
            {
                IEnumerable<string> source = nodeNames;
                if (root.Name == source.FirstOrDefault())
                    source = source.Skip(1);
                if (!source.Any())
                    items.AddRange(root.Items);
                items.AddRange(root.GetItems(source.Skip(0)));
            }
            return items;
        }

        public List<Group> GetGroups(List<string> nodeNames)
        {
            List<Group> groups = new List<Group>();
            foreach (Group root in Roots)
            {
                IEnumerable<string> source = nodeNames;
                if (root.Name == source.FirstOrDefault())
                    source = source.Skip(1);
                if (!source.Any())
                {
                    if (nodeNames.Count == 1)
                        groups.Add(root);
                    groups.AddRange(root.Groups);
                }
                groups.AddRange(root.GetGroups(source.Skip(0)));
            }
            return groups;
        }
        public List<Group> GetGroups(Item item)
        {
            List<Group> groupsList = new List<Group>();
            foreach (Group root in Roots)
            {
                if ((root.Items).Any(sourceItem => sourceItem.ID == item.ID))
                    groupsList.Add(root);
                groupsList.AddRange(root.GetGroups(item.ID));
            }
            List<Group> groups = groupsList;
            return groups;
        }
        /// <summary>
        /// Builds a readable diff of persistent item values. The pairs are keyed by (group Index,
        /// item ID), so one array item placed in several groups is compared element by element,
        /// using the group Index as the array position.
        /// </summary>
        public List<Difference> Compare(GroupsTree newTree, Configuration oldConfig, Configuration newConfig)
        {
            List<Difference> differences = new();
            List<KeyValuePair<Group, Item>> sourceItemMap = this.BuildItemMapRoot(new List<string>());
            List<KeyValuePair<Group, Item>> list = newTree.BuildItemMapRoot(new List<string>());
            IEnumerable<KeyValuePair<Group, Item>> combinedItems = sourceItemMap.UnionBy<KeyValuePair<Group, Item>, (int, string)>(list, selector => (selector.Key.Index, selector.Value.ID));
            foreach (var combinedItem in combinedItems)
            {
                // SingleOrDefault throws if the same (Index, ID) appears twice on one side; a pair
                // missing on one side gives a default pair with a null Value.
                KeyValuePair<Group, Item> keyValuePair1 = sourceItemMap.SingleOrDefault(keyValue => keyValue.Key.Index == combinedItem.Key.Index && keyValue.Value.ID == combinedItem.Value.ID);
                KeyValuePair<Group, Item> keyValuePair2 = list.SingleOrDefault(keyValue => keyValue.Key.Index == combinedItem.Key.Index && keyValue.Value.ID == combinedItem.Value.ID);
                IEnumerable<string> oldValue = keyValuePair1.Value?.ActualValue ?? Enumerable.Empty<string>();
                IEnumerable<string> newValue = keyValuePair2.Value?.ActualValue ?? Enumerable.Empty<string>();
                // A count above 1 means the item sits in several groups, each standing for a
                // single element at the group's Index.
                int count = combinedItems.Where(kv => kv.Value.ID == combinedItem.Value.ID).Count();
                if (count > 1)
                {
                    oldValue = new List<string>() { oldValue.ElementAtOrDefault(combinedItem.Key.Index) };
                    newValue = new List<string>() { newValue.ElementAtOrDefault(combinedItem.Key.Index) };
                }
                List<string> add = new List<string>();
                List<string> remove = new List<string>();
                if (!oldValue.SequenceEqual(newValue))
                {
                    // Despite their names, add receives the old value and remove the new one. This
                    // order is what Difference receives.
                    if (combinedItem.Value.ValueType == "STRING")
                    {
                        add.Add(keyValuePair1.Value?.ActualValue.First() ?? string.Empty);
                        remove.Add(keyValuePair2.Value?.ActualValue.First() ?? string.Empty);
                    }
                    else if (count == 1)
                    {
                        // Covers Count elements, so ActualValue on each side must be at least
                        // Count long.
                        for (int i = 0; i < combinedItem.Value?.Count; i++)
                        {
                            add.Add(keyValuePair1.Value?.ActualValue[i] ?? string.Empty);
                            remove.Add(keyValuePair2.Value?.ActualValue[i] ?? string.Empty);
                        }
                    }
                    else
                    {
                        add.Add(keyValuePair1.Value?.ActualValue[keyValuePair1.Key.Index] ?? string.Empty);
                        remove.Add(keyValuePair2.Value?.ActualValue[keyValuePair2.Key.Index] ?? string.Empty);
                    }

                    if (!string.IsNullOrEmpty(combinedItem.Value?.EnumType))
                    {
                        if (keyValuePair1.Value != null)
                        {
                            IEnumerable<string> enumerationValues = oldConfig.GetEnumeration(keyValuePair1.Value).Values;
                            // Maps a numeric value to its enumeration label by position. Example:
                            // "2" becomes the third value. A value that is not an integer throws.
                            add = add.Select(value => enumerationValues.ElementAt(Convert.ToInt32(value))).ToList();
                        }
                        if (keyValuePair2.Value != null)
                        {
                            IEnumerable<string> enumerationValues = newConfig.GetEnumeration(keyValuePair2.Value).Values;
                            remove = remove.Select(value => enumerationValues.ElementAt(Convert.ToInt32(value))).ToList();
                        }
                    }

                    differences.Add(new Difference(combinedItem.Value?.Description, add, remove));
                }
            }
            return differences;
        }

        /// <summary>
        /// Returns (group, item) pairs for every item in groups that both match the path and
        /// contain a persistent item. Non-persistent items sharing such a group are included as
        /// well.
        /// </summary>
        public List<KeyValuePair<Group, Item>> BuildItemMapRoot(List<string> nodeNames)
        {
            IEnumerable<Item> items = GetItems(nodeNames).Where(item => item != null).Where(item => item.IsPersistent);
            IEnumerable<Group> groups1 = GetGroups(nodeNames);
            // Intersect compares groups by reference, so both queries must walk this same tree.
            IEnumerable<Group> source = items.SelectMany(item => GetGroups(item)).Where(item => item != null).Distinct()
                .Intersect(groups1);
            return source.SelectMany(group => group.Items.Select(item => new KeyValuePair<Group, Item>(group, item))).ToList();
        }
        /// <summary>
        /// Clone items first and pass them in by ID, so the cloned groups point at the new items.
        /// </summary>
        public GroupsTree Clone(Dictionary<string, Item> itemsByID)
        {
            GroupsTree clone = new GroupsTree()
            {
                Roots = new List<Group>(this.Roots?.Select(root => root?.Clone(itemsByID)))
            };
            return clone;
        }
    }
}

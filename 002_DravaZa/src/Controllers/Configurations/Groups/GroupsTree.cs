/*
 * Holds the root groups of a configuration tree, repeats Group's path queries at root level, and
 * uses them to compare two trees item by item. Compare builds a flat list of (group, item) pairs
 * for each tree through BuildItemMapRoot and merges the two lists by group Index and item ID. It
 * emits a Difference for each key whose values differ, turning enumerated values into names
 * through each side's configuration. Clone copies the roots and looks items up by ID in a supplied
 * dictionary.
 */
using DravaZa.Common;
using DravaZa.Controllers.Configurations.Items;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DravaZa.Controllers.Configurations.Groups
{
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
        /// Follows the same path rule as Group.GetItems, with the roots as the first level. An
        /// empty path collects every item in the tree, including the roots' own items.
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

        /// <summary>
        /// With an empty path the count is zero, so the roots are left out while every group
        /// beneath them is returned.
        /// </summary>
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
        /// <summary>
        /// Matches by ID, so a different Item object with the same ID finds the same groups.
        /// </summary>
        public List<Group> GetGroups(Item item)
        {
            List<Group> groupsList = new List<Group>();
            foreach (Group root in Roots)
            {
                if (root.Items.Any(sourceItem => sourceItem.ID == item.ID))
                    groupsList.Add(root);
                groupsList.AddRange(root.GetGroups(item.ID));
            }
            return groupsList;
        }
        public List<Difference> Compare(GroupsTree newTree, Configuration oldConfig, Configuration newConfig)
        {
            List<Difference> differences = new();
            List<KeyValuePair<Group, Item>> oldItemMap = this.BuildItemMapRoot(new List<string>());
            List<KeyValuePair<Group, Item>> newItemMap = newTree.BuildItemMapRoot(new List<string>());
            // UnionBy keeps the first pair for each (Index, ID) key, taking the old map first, so
            // a key present in either tree appears once.
            IEnumerable<KeyValuePair<Group, Item>> combinedItems = oldItemMap.UnionBy<KeyValuePair<Group, Item>, (int, string)>(newItemMap, selector => (selector.Key.Index, selector.Value.ID));
            foreach (var combinedItem in combinedItems)
            {
                // When a key is absent from one map, SingleOrDefault gives a default pair whose
                // Key and Value are null, and that side then compares as empty. It throws if a map
                // holds two pairs with the same key.
                KeyValuePair<Group, Item> oldPair = oldItemMap.SingleOrDefault(keyValue => keyValue.Key.Index == combinedItem.Key.Index && keyValue.Value.ID == combinedItem.Value.ID);
                KeyValuePair<Group, Item> newPair = newItemMap.SingleOrDefault(keyValue => keyValue.Key.Index == combinedItem.Key.Index && keyValue.Value.ID == combinedItem.Value.ID);
                IEnumerable<string> oldValue = oldPair.Value?.ActualValue ?? Enumerable.Empty<string>();
                IEnumerable<string> newValue = newPair.Value?.ActualValue ?? Enumerable.Empty<string>();
                // An ID seen under several group indices means each group owns the element of
                // ActualValue at its own Index. Example: ActualValue ["5","7"] in groups with
                // Index 0 and 1 gives two entries, and the second compares only "7" with the new
                // element at position 1.
                int count = combinedItems.Where(kv => kv.Value.ID == combinedItem.Value.ID).Count();
                if (count > 1)
                {
                    oldValue = new List<string>() { oldValue.ElementAtOrDefault(combinedItem.Key.Index) };
                    newValue = new List<string>() { newValue.ElementAtOrDefault(combinedItem.Key.Index) };
                }
                List<string> oldTexts = new List<string>();
                List<string> newTexts = new List<string>();
                if (!oldValue.SequenceEqual(newValue))
                {
                    // The old values go first and the new ones second, the order Difference
                    // takes.
                    if (combinedItem.Value.ValueType == "STRING")
                    {
                        oldTexts.Add(oldPair.Value?.ActualValue.First() ?? string.Empty);
                        newTexts.Add(newPair.Value?.ActualValue.First() ?? string.Empty);
                    }
                    else if (count == 1)
                    {
                        // The loop runs to the item's declared Count, not to the length of
                        // ActualValue. A side that has no pair yields empty strings.
                        for (int i = 0; i < combinedItem.Value?.Count; i++)
                        {
                            oldTexts.Add(oldPair.Value?.ActualValue[i] ?? string.Empty);
                            newTexts.Add(newPair.Value?.ActualValue[i] ?? string.Empty);
                        }
                    }
                    else
                    {
                        oldTexts.Add(oldPair.Value?.ActualValue[oldPair.Key.Index] ?? string.Empty);
                        newTexts.Add(newPair.Value?.ActualValue[newPair.Key.Index] ?? string.Empty);
                    }

                    // Each text is parsed as an integer and used as a position in that side's
                    // enumeration, so "2" becomes the third listed value.
                    if (!string.IsNullOrEmpty(combinedItem.Value?.EnumType))
                    {
                        if (oldPair.Value != null)
                        {
                            IEnumerable<string> enumerationValues = oldConfig.GetEnumeration(oldPair.Value).Values;
                            oldTexts = oldTexts.Select(value => enumerationValues.ElementAt(Convert.ToInt32(value))).ToList();
                        }
                        if (newPair.Value != null)
                        {
                            IEnumerable<string> enumerationValues = newConfig.GetEnumeration(newPair.Value).Values;
                            newTexts = newTexts.Select(value => enumerationValues.ElementAt(Convert.ToInt32(value))).ToList();
                        }
                    }

                    differences.Add(new Difference(combinedItem.Value?.Description, oldTexts, newTexts));
                }
            }
            return differences;
        }

        /// <summary>
        /// Keeps the groups that lie on the path and hold a persistent item; Distinct and Intersect
        /// compare groups by reference. Every item of a kept group is paired with it, whether
        /// persistent or not. With the empty path Compare passes, root groups are never kept,
        /// because GetGroups then leaves them out.
        /// </summary>
        public List<KeyValuePair<Group, Item>> BuildItemMapRoot(List<string> nodeNames)
        {
            IEnumerable<Item> items = GetItems(nodeNames).Where(item => item != null).Where(item => item.IsPersistent);
            IEnumerable<Group> pathGroups = GetGroups(nodeNames);
            IEnumerable<Group> source = items.SelectMany(item => GetGroups(item)).Where(group => group != null).Distinct()
                .Intersect(pathGroups);
            return source.SelectMany(group => group.Items.Select(item => new KeyValuePair<Group, Item>(group, item))).ToList();
        }
        public GroupsTree Clone(Dictionary<string, Item> itemsByID)
        {
            return new GroupsTree()
            {
                Roots = new List<Group>(this.Roots?.Select(root => root?.Clone(itemsByID)))
            };
        }
    }
}

/*
 * Loads a device configuration from a pair of XML files, an A file and a B file, into in-memory
 * collections: global limits, enumerations, items, a group tree, key/value pairs and conversions.
 * Construction resets every collection and then reads the A file before the B file, because the
 * groups in B look up items that A and its includes have already put into ItemsByID. An A file may
 * pull in further A or C files through Include elements, which are processed recursively against
 * one shared Includes list. Once loaded, a configuration can be cloned, can carry its item values
 * into a newer configuration, or can report per-class item indices.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using Extensions;
using DravaZa.Common;
using DravaZa.Controllers.Configurations.Conversions;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;

namespace DravaZa.Controllers.Configurations {
    public class Configuration {
        /// <summary>
        /// The path given to the constructor; it is kept only to name the referencing file in
        /// include error messages.
        /// </summary>
        private readonly string _aFile;

        /// <summary>
        /// Holds the exception message for each item whose ID was already present; the first item
        /// with that ID stays in ItemsByID.
        /// </summary>
        public List<string> DuplicateItems { get; private set; }
        /// <summary>
        /// This property and the next five are set from GlobalLimits entries and keep their default
        /// when the matching id is absent.
        /// </summary>
        public int ItemDescriptionSize { get; private set; }
        public int StringItemDefaultSize { get; private set; }
        public int ModelID { get; private set; }
        public int ItemMapVersion { get; private set; }
        public int MRAMMapVersion { get; private set; }
        public bool AutoModbusEnabled { get; private set; }
        public bool IsReadOnly { get; private set; }
        public string ProductName { get; private set; }
        public List<string> Includes { get; private set; }
        /// <summary>
        /// Maps each Enumeration id to its Enum entries, keyed by each Enum's id and holding its
        /// trimmed text.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> EnumerationsByID { get; private set; }
        public Dictionary<string, Item> ItemsByID { get; private set; }
        public GroupsTree GroupsTree { get; private set; }
        public Dictionary<string, string> KeyValues { get; private set; }
        /// <summary>
        /// Keyed by the version attribute of each Conversion element in the B file.
        /// </summary>
        public Dictionary<int, Conversion> ConversionsByVersion { get; private set; }

        public Configuration(string aFile) {
            _aFile = aFile;
            // The last character of the given path is dropped to form a base path, and the
            // descriptions of file types A and B are appended to it; an empty path makes Substring
            // throw.
            Load(aFile.Substring(0, aFile.Length - 1));
        }

        /// <summary>
        /// Used by Clone to build an instance without reading any files.
        /// </summary>
        private Configuration() { }

        public Dictionary<string, string> GetEnumeration(Item item) {
            // Dictionary keys are unique, so SingleOrDefault finds at most one match; when no
            // enumeration has the item's EnumType, the default pair is returned and the result is
            // null.
            return EnumerationsByID.Where(enumeration => enumeration.Key == item.EnumType).SingleOrDefault().Value;
        }

        private void Load(string filePath) {
            // Every collection is created before parsing because each Process method adds to them.
            Includes = new List<string>();
            EnumerationsByID = new Dictionary<string, Dictionary<string, string>>();
            ItemsByID = new Dictionary<string, Item>();
            GroupsTree = new GroupsTree();
            KeyValues = new Dictionary<string, string>();
            ConversionsByVersion = new Dictionary<int, Conversion>();
            DuplicateItems = new ();

            LoadConfigurationFile(filePath);
        }

        private void LoadConfigurationFile(string configurationFile) {
            string aFilePath = configurationFile + JCConfigurationFileType.A.GetDescription();
            if (File.Exists(aFilePath)) {
                var aDocument = new XPathDocument(aFilePath);
                XPathNavigator aNavigator = aDocument.CreateNavigator();
                // Moves from the document root to its first child, normally the root element,
                // whose children ProcessAFile then walks.
                aNavigator.MoveToFirstChild();
                ProcessAFile(aNavigator);
            } else {
                // A missing A file stops loading before the B file is even looked for.
                throw new FileNotFoundException("Could not find A file: " + aFilePath);
            }

            // The B file must come second: its EditInfo entries resolve item IDs against
            // ItemsByID, which is filled only from the A file and its includes.
            string bFilePath = configurationFile + JCConfigurationFileType.B.GetDescription();
            if (File.Exists(bFilePath)) {
                var bDocument = new XPathDocument(bFilePath);
                XPathNavigator bNavigator = bDocument.CreateNavigator();
                bNavigator.MoveToFirstChild();
                ProcessBFile(bNavigator);
            } else {
                throw new FileNotFoundException("Could not find B file: " + bFilePath);
            }
        }

        private void ProcessAFile(XPathNavigator xPathNavigator) {
            // Steps into the root element's children and visits each sibling in document order;
            // non-element nodes such as text or comments, and unknown element names, are skipped.
            xPathNavigator.MoveToFirstChild();
            do
            {
                if (xPathNavigator.NodeType == XPathNodeType.Element) {
                    switch (xPathNavigator.LocalName) {
                        // Each handler gets a clone, so it can move freely without changing the
                        // position from which this loop continues.
                        case "ReleaseName": ProcessReleaseName(xPathNavigator.Clone()); break; 
                        case "GlobalLimits": ProcessGlobalLimit(xPathNavigator.Clone()); break;
                        case "Enumeration": ProcessEnumeration(xPathNavigator.Clone()); break;
                        case "AgamaItem": ProcessItem(xPathNavigator.Clone()); break;
                        case "Include": ProcessInclude(xPathNavigator.Clone()); break;
                    }
                }
            } while (xPathNavigator.MoveToNext());
        }

        private void ProcessBFile(XPathNavigator xPathNavigator) {
            xPathNavigator.MoveToFirstChild();
            do
            {
                if (xPathNavigator.NodeType == XPathNodeType.Element) {
                    switch (xPathNavigator.LocalName) {
                        // ReleaseName can also appear in the B file; because that file is
                        // processed later, its value overwrites the ProductName set from the A
                        // file.
                        case "ReleaseName": ProcessReleaseName(xPathNavigator.Clone()); break;
                        case "Groups": ProcessGroups(xPathNavigator.Clone()); break;
                        case "KeyValues": ProcessKeyValues(xPathNavigator.Clone()); break;
                        case "Conversion": ProcessConversion(xPathNavigator.Clone()); break;
                    }
                }
            } while (xPathNavigator.MoveToNext());
        }

        /// <summary>
        /// Only reached through an Include of type C; such files may add enumerations and items but
        /// no limits, release names or further includes.
        /// </summary>
        private void ProcessCFile(XPathNavigator xPathNavigator) {
            xPathNavigator.MoveToFirstChild();
            do
            {
                if (xPathNavigator.NodeType == XPathNodeType.Element) {
                    switch (xPathNavigator.LocalName) {
                        case "Enumeration": ProcessEnumeration(xPathNavigator.Clone()); break;
                        case "AgamaItem": ProcessItem(xPathNavigator.Clone()); break;
                    }
                }
            } while (xPathNavigator.MoveToNext());
        }

        private void ProcessReleaseName(XPathNavigator xPathNavigator) {
            string releaseName = xPathNavigator.SelectSingleNode("./text()").Value.Trim();
            int idx = releaseName.IndexOf(".");
            // ProductName is the text before the first period, so "Alpha.2.1" gives "Alpha"; a
            // release name with no period makes IndexOf return -1, and Substring then throws.
            ProductName = releaseName.Substring(0, idx);
        }

        private void ProcessEnumeration(XPathNavigator xPathNavigator) {
            string enumerationID = xPathNavigator.GetAttribute("id", "");
            // A repeated enumeration id throws from Dictionary.Add, and so does a repeated Enum id
            // inside one enumeration.
            EnumerationsByID.Add(enumerationID, new Dictionary<string, string>());
            var xPathNodeIterator = xPathNavigator.Select("./Enum");
            while (xPathNodeIterator.MoveNext()) {
                string id = xPathNodeIterator.Current.GetAttribute("id", "");
                // An Enum with no text node maps to an empty string instead of failing.
                string value = xPathNodeIterator.Current.SelectSingleNode("./text()")?.Value.Trim() ?? String.Empty;
                EnumerationsByID.GetValue(enumerationID).Add(id, value);
            }
        }

        private void ProcessItem(XPathNavigator xPathNavigator) {
            Item item = new ();
            item.ID = xPathNavigator.GetAttribute("id", "");
            // Unlike the security flags below, persistent is compared case-insensitively, so
            // "True" also counts.
            item.IsPersistent = xPathNavigator.GetAttribute("persistent", "").ToLower() == "true";
            // Walks the item's child elements; each text-valued one must have a text node, since
            // Value is read without a null check, and each numeric one must parse as Int32 or
            // Convert throws.
            xPathNavigator.MoveToFirstChild();
            do {
                if (xPathNavigator.NodeType == XPathNodeType.Element) {
                    switch (xPathNavigator.LocalName) {
                        case "TagName": item.TagName = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "ParameterNumber": item.ParameterNumber = Convert.ToInt32(xPathNavigator.SelectSingleNode("./text()").Value.Trim()); break;
                        case "Description": item.Description = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "Compare": item.Compare = Convert.ToInt32(xPathNavigator.SelectSingleNode("./text()").Value.Trim()); break;
                        case "Warn": item.Warn = Convert.ToInt32(xPathNavigator.SelectSingleNode("./text()").Value.Trim()); break;
                        case "SecurityLevel": item.SecurityLevel = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "FirmwareRuleFunc": 
                            string firmwareRuleFunc = xPathNavigator.SelectSingleNode("./text()").Value.Trim();
                            item.FirmwareRule = new FirmwareRule(firmwareRuleFunc);
                            break;
                        case "FirmwareWriteHookFunc": item.FirmwareWriteHookFunction = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "ValueType": item.ValueType = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "EnumType": item.EnumType = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "MBAddress": item.ModbusAddress = Convert.ToInt32(xPathNavigator.SelectSingleNode("./text()").Value.Trim()); break;
                        case "Count": item.Count = Convert.ToInt32(xPathNavigator.SelectSingleNode("./text()").Value.Trim()); break;
                        case "Limits":
                            // GetAttribute returns an empty string for a missing min or max, and
                            // that empty string is what Limits receives.
                            string min = xPathNavigator.GetAttribute("min","");
                            string max = xPathNavigator.GetAttribute("max","");
                            item.Limits = new Limits(min, max);
                            break;
                        case "Default": item.Default = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                        case "DecimalPoint":
                            string value = xPathNavigator.SelectSingleNode("./text()").Value.Trim();
                            var type = DecimalPointType.Literal;
                            if (xPathNavigator.HasAttributes) {
                                // Only type="parameter" selects DecimalPointType.Item; any other
                                // type, or no type at all, leaves Literal.
                                if (xPathNavigator.GetAttribute("type", "") == "parameter") type = DecimalPointType.Item;
                            }
                            item.DecimalPoint = new DecimalPoint(type, Convert.ToInt32(value));
                            break;
                        case "SecurityFlags":
                            // Without attributes, SecurityFlags is left unset; with them, each
                            // flag is true only for the exact lowercase "true".
                            if (xPathNavigator.HasAttributes) {
                                var ROPC = xPathNavigator.GetAttribute("ROPC", "") == "true";
                                var ROModbus = xPathNavigator.GetAttribute("ROModbus", "") == "true";
                                var ROBacNet = xPathNavigator.GetAttribute("ROBacNet", "") == "true";
                                var ROTouchscreen = xPathNavigator.GetAttribute("ROTouchscreen", "") == "true";
                                var ROWeb = xPathNavigator.GetAttribute("ROWeb", "") == "true";
                                item.SecurityFlags = new SecurityFlags(ROPC, ROModbus, ROBacNet, ROTouchscreen, ROWeb);
                            }
                            break;
                    }
                }
            } while (xPathNavigator.MoveToNext());

            // ActualValue gets one empty slot per Count, so a Count of 3 gives three empty
            // strings.
            item.ActualValue = new List<string>();
            for (int i = 0; i < item.Count; i++) {
                item.ActualValue.Add(string.Empty);
            }

            // STRING items keep at most the first slot: a Count of 3 becomes one element, and a
            // Count of 0 stays empty.
            if (item.ValueType == "STRING") {
                item.ActualValue = item.ActualValue.Take(1).ToList();
            }

            try {
                // Dictionary.Add throws on a repeated ID; the message is recorded in
                // DuplicateItems and loading continues with the earlier item kept.
                ItemsByID.Add(item.ID, item);
            } catch (Exception e) {
                DuplicateItems.Add(e.Message);
            }
        }

        private void ProcessGlobalLimit(XPathNavigator xPathNavigator) {
            string id = xPathNavigator.GetAttribute("id","");
            // Stays null when there is no Value child, and Convert.ToInt32(null) then yields 0.
            string value = null;
            xPathNavigator.MoveToFirstChild();
            do {
                if (xPathNavigator.NodeType == XPathNodeType.Element) {
                    switch (xPathNavigator.LocalName) {
                        // If several Value children exist, the last one wins.
                        case "Value": value = xPathNavigator.SelectSingleNode("./text()").Value.Trim(); break;
                    }
                }
            } while (xPathNavigator.MoveToNext());
            // Ids other than these seven are read but otherwise ignored.
            if (id == "ITEM_DESCRIPTION_SIZE") ItemDescriptionSize = Convert.ToInt32(value);
            if (id == "STRING_ITEM_DEFAULT_SIZE") StringItemDefaultSize = Convert.ToInt32(value);
            if (id == "MODEL_ID") ModelID = Convert.ToInt32(value);
            if (id == "MODEL_ITEM_MAP_VERSION") ItemMapVersion = Convert.ToInt32(value);
            if (id == "MRAM_MAP_VERSION") MRAMMapVersion = Convert.ToInt32(value);
            // Only exactly 1 enables the flag; 0, 2 or any other number leaves it false.
            if (id == "AUTO_MODBUS_ASSIGN") AutoModbusEnabled = Convert.ToInt32(value) == 1;
            if (id == "IS_READ_ONLY") IsReadOnly = Convert.ToInt32(value) == 1;
        }

        private void ProcessInclude(XPathNavigator xPathNavigator) {
            string filePath = xPathNavigator.SelectSingleNode("./text()").Value.Trim();
            // The include's type is taken from the last character of its path, which must be a
            // JCConfigurationFileType member name such as C, or Enum.Parse throws.
            var configurationFileType = (JCConfigurationFileType)Enum.Parse(typeof(JCConfigurationFileType), filePath.Substring(filePath.Length - 1));
            // Included paths are resolved under the configurations folder of the working
            // directory, not relative to the including file.
            string configurationFile = Path.Combine(ApplicationResources.WorkingDirectory, ApplicationResources.ConfigurationsFolder, filePath);
            if (File.Exists(configurationFile)) {
                // The duplicate check compares the path string exactly as written, and it runs
                // only for files that exist.
                if (Includes.Contains(filePath)) throw new Exception("Duplicate included file: " + filePath + ".\n\n Referenced by file " + _aFile);
                var aDocument = new XPathDocument(configurationFile);
                XPathNavigator aNavigator = aDocument.CreateNavigator();
                aNavigator.MoveToFirstChild();
                // Recording the path before processing means a file that includes itself, directly
                // or through other A files, hits the duplicate check instead of recursing without
                // end.
                Includes.Add(filePath);
                // Only types A and C are processed; an include of any other type is recorded, but
                // its contents are not read.
                if (configurationFileType == JCConfigurationFileType.A)
                    ProcessAFile(aNavigator);
                if (configurationFileType == JCConfigurationFileType.C)
                    ProcessCFile(aNavigator);
            } else {
                // The message names the constructor's file even when the include came from a
                // nested file.
                throw new Exception("Could not find included file: " + filePath + ".\n\n Referenced by file " + _aFile);
            }
        }

        private void ProcessGroups(XPathNavigator xPathNavigator) {
            xPathNavigator.MoveToFirstChild();
            do {
                // Each top-level Group element becomes a separate root of the tree; other element
                // names are ignored.
                switch (xPathNavigator.LocalName) {
                    case "Group":
                        GroupsTree.AddRoot(ProcessGroup(xPathNavigator.Clone()));
                        break;
                }
            } while (xPathNavigator.MoveToNext());
        }

        private void ProcessKeyValues(XPathNavigator xPathNavigator) {
            xPathNavigator.MoveToFirstChild();
            do {
                if (xPathNavigator.NodeType == XPathNodeType.Element && xPathNavigator.LocalName == "Value") {
                    string name = xPathNavigator.GetAttribute("name", "");
                    string value = xPathNavigator.SelectSingleNode("./text()").Value.Trim();
                    // A repeated name throws from Dictionary.Add.
                    KeyValues.Add(name, value);
                }
            } while (xPathNavigator.MoveToNext());
        }

        private void ProcessConversion(XPathNavigator xPathNavigator) {
            // A missing version attribute gives an empty string, which Convert.ToInt32 rejects
            // with a FormatException.
            int version = Convert.ToInt32(xPathNavigator.GetAttribute("version", ""));
            Conversion conversion = new Conversion();
            xPathNavigator.MoveToFirstChild();
            do {
                if (xPathNavigator.NodeType == XPathNodeType.Element && xPathNavigator.LocalName == "ConversionFunc") {
                    // Functions are added in document order.
                    conversion.AddConversionFunction(xPathNavigator.SelectSingleNode("./text()").Value.Trim());
                }
            } while (xPathNavigator.MoveToNext());

            // A second Conversion with the same version throws.
            ConversionsByVersion.Add(version, conversion);
        }

        private Group ProcessGroup(XPathNavigator xPathNavigator) {
            string groupName = xPathNavigator.GetAttribute("name", "");
            Group group = new Group(groupName);

            var index = xPathNavigator.GetAttribute("index", "");
            // The index attribute is optional; without it, Group.Index keeps its default.
            if (index != string.Empty)  {
                group.Index = Convert.ToInt32(index);
            }

            // Iterate through the child nodes (if any) of the group
            if (xPathNavigator.HasChildren) {
                xPathNavigator.MoveToFirstChild();
                do {
                    switch (xPathNavigator.LocalName) {
                        // Nested Group elements recurse, so the subtree is built depth first.
                        case "Group": group.AddChild(ProcessGroup(xPathNavigator.Clone())); break;
                        // The group receives the result of Item.Clone on the looked-up item rather
                        // than the instance held in ItemsByID; if the lookup yields null, null is
                        // added.
                        case "EditInfo": group.Items.Add(ProcessEditInfo(xPathNavigator.Clone())?.Clone()); break;
                    }
                } while (xPathNavigator.MoveToNext());
            }
            return group;
        }

        private Item ProcessEditInfo(XPathNavigator xPathNavigator) {
            string itemID = xPathNavigator.GetAttribute("item", "");
            // The item attribute must name an item already loaded from the A file or its includes.
            return ItemsByID.GetValue(itemID);
        }

        public Configuration ConvertVersion(Configuration newConfiguration) {
            // Changes and returns newConfiguration itself; this configuration is only read.
            Dictionary<string, Item> newItemsByID = newConfiguration.ItemsByID;
            foreach (var item in ItemsByID.Values) {
                if (newItemsByID.TryGetValue(item.ID, out var newItem)) {
                    // Items present in both configurations keep their old values element by
                    // element, even when the new Count differs: old values ["5","6"] stay two
                    // elements when the new Count is 3.
                    newItem.ActualValue = item.ActualValue.Select(actualValueElement => new string(actualValueElement)).ToList();
                }
            }

            // Items that are new in newConfiguration get Count copies of their Default, so a Count
            // of 2 with Default "0" gives ["0","0"]; items found only in the old configuration are
            // dropped.
            foreach (var newItem in newConfiguration.ItemsByID.Values) {
                if (!ItemsByID.Values.Any(oldItem => oldItem.ID == newItem.ID)) {
                    newItem.ActualValue = Enumerable.Range(0, newItem.Count).Select(_ => new string(newItem.Default)).ToList();
                }
            }
            return newConfiguration;
        }

        public int GenerateItemID(Item item) {
            // Returns the zero-based position of the item among items of the same class, in
            // ItemsByID's enumeration order, or -1 when its ID is absent; with classes X, Y, X,
            // the second X gets 1.
            var itemsOfSameClass = ItemsByID.Values.Where(itemMatch => itemMatch.GetItemClass() == item.GetItemClass()).ToList();
            return itemsOfSameClass.FindIndex(itemMatch => itemMatch.ID == item.ID);
        }

        public Configuration Clone() {
            // Items are cloned first so that the same dictionary can be handed to
            // GroupsTree.Clone, which builds the cloned tree against the cloned items.
            var itemsByID = ItemsByID.ToDictionary(kv => new string(kv.Key), kv => kv.Value?.Clone());
            return new Configuration() {
                ItemDescriptionSize = ItemDescriptionSize,
                StringItemDefaultSize = StringItemDefaultSize,
                ModelID = ModelID,
                ItemMapVersion = ItemMapVersion,
                MRAMMapVersion = MRAMMapVersion,
                AutoModbusEnabled = AutoModbusEnabled,
                IsReadOnly = IsReadOnly,
                ProductName = ProductName,
                Includes = new List<string>(Includes.Select(include => new string(include))),
                EnumerationsByID = new Dictionary<string, Dictionary<string, string>>(EnumerationsByID.ToDictionary(keyValues => new string(keyValues.Key),
                    keyValues => keyValues.Value.ToDictionary(e => new string(e.Key), s => new string(s.Value)))),
                ItemsByID = itemsByID,
                GroupsTree = GroupsTree?.Clone(itemsByID),
                KeyValues = new Dictionary<string, string>(KeyValues.ToDictionary(keyValues => new string(keyValues.Key),
                    keyValues => new string(keyValues.Value))),
                ConversionsByVersion = ConversionsByVersion.ToDictionary(kv => kv.Key, kv => kv.Value?.Clone())
            };
        }
    }
}

/*
 * Loads per-version item definitions from XML files in the ConfigurationFiles folder beside the
 * executing assembly. For each version found, the constructor first reads file A, which holds
 * enumerations and items. If file B exists, it then reads groups, history groups, per-item edit
 * and history info, key values, the release name and conversion functions. Only after loading does
 * it build the parent-to-child and group-to-item catalogs. The static AvailableDefs list is filled
 * once on first use of the type, after which DependencyGenerator attaches dependency lists to tank
 * and input items in every definition, and GetItemDef picks a definition by version number.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Reflection;

namespace BelbeRa
{
    /// <summary>
    /// One definition version; items are stored and looked up through PutItem, GetItem and
    /// GetItemNames, which this class calls on itself.
    /// </summary>
    public class OBTERENItemDef : OBTERENItemSet
    {
		#region Private Variables

		/// <summary>
		/// File names are this prefix, the version digits and a trailing A or B; the constructor
		/// appends the version and LoadItemDefFile appends the letter.
		/// </summary>
		private const string _sItemDefPrefix = "d4adef";
		private const string _sItemDefFolder = "ConfigurationFiles";

		private XPathDocument m_xmlDocA;
		private XPathDocument m_xmlDocB;
		/// <summary>
		/// Navigators over the top-level children of each document; the A pair is always set after
		/// construction, the B pair only when the B file is on disk.
		/// </summary>
		private XPathNavigator m_navA;
		private XPathNavigator m_navB;

		/// <summary>
		/// Group id to group, filled from Group elements of file B; ProcessEditInfo resolves
		/// ItemGroup names through it, so a Group element must come before any EditInfo that names
		/// it.
		/// </summary>
		private Dictionary<string, OBTERENItemGroup> m_groupMap = new Dictionary<string, OBTERENItemGroup>();
		/// <summary>
		/// History counterpart of m_groupMap, filled from History elements and used by
		/// ProcessHisInfo.
		/// </summary>
		private Dictionary<string, OBTERENItemGroup> m_hisgroupMap = new Dictionary<string, OBTERENItemGroup>();
		private Common m_common;

		/// <summary>
		/// Ids of groups with no parent attribute, in file order.
		/// </summary>
		private List<string> groupRoots = new List<string>();
		private List<string> hisgroupRoots = new List<string>();
		private List<string> histories = new List<string>();

		/// <summary>
		/// Parent group id to its child group ids, built by MakeGroupCatalog after loading.
		/// </summary>
		private Dictionary<string, List<string>> m_groupCatalog;
		private Dictionary<string, List<string>> m_hisgroupCatalog;
		private Dictionary<string, List<string>> m_itemCatalog;  // key is a group ID, Value is Item ID List
		private Dictionary<string, List<string>> m_hisitemCatalog;
		private string m_sFileA = "";		// "d4adefXXXA"
		private string m_sFileB = "";		// "d4adefXXXB"
		/// <summary>
		/// Version number from each Conversion element mapped to its ConversionFunc texts in
		/// document order; the integer version is widened to the double key.
		/// </summary>
		public Dictionary<double, List<string>> ConversionFuncs = new Dictionary<double, List<string>>();

		// EnumGroup and Enum lookup
		Dictionary<string, OBTERENEnumGroup> EnumGroupMap = new Dictionary<string, OBTERENEnumGroup>();
		/// <summary>
		/// Enum identifier to enum across all groups; an identifier reused in a later group
		/// replaces the earlier entry.
		/// </summary>
		Dictionary<string, OBTERENEnum> EnumIdentifierMap = new Dictionary<string, OBTERENEnum>();

        // password to enable read/write
        private String OBTERENPassword;
        /// <summary>
        /// Version number this definition was built for, as parsed from the file name; returned by
        /// Version.
        /// </summary>
        private Int32 DefVersion;
        private String VersionString;

        #endregion

        //  Constructor
        private OBTERENItemDef(Int32 Version)
		{
			// Created before loading because every text value read from the files is trimmed with
			// its whiteSpace characters.
			m_common = new Common();
			// For version 111 this is ConfigurationFiles/d4adef111 under the assembly's folder,
			// still without the A or B suffix.
			String sFileName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location ?? String.Empty), _sItemDefFolder, _sItemDefPrefix + Version);
            DefVersion = Version;
			// Loading must finish before the catalogs below, which read the group maps and each
			// item's Groups and hisGroups lists.
			LoadItemDefFile(sFileName);
			m_groupCatalog = this.MakeGroupCatalog();
			m_hisgroupCatalog = this.MakehisGroupCatalog();
			m_itemCatalog = this.MakeItemCatalog();
			m_hisitemCatalog = this.MakehisItemCatalog();
        }

        #region Static

        /// <summary>
        /// Static initializer that runs on first use of the type, so a missing ConfigurationFiles
        /// folder or a malformed definition file surfaces as a type initialization failure.
        /// </summary>
        public static List<OBTERENItemDef> AvailableDefs = LoadOBTERENDefs();

        private static List<OBTERENItemDef> LoadOBTERENDefs() {
            List<OBTERENItemDef> OBTERENDefs = new List<OBTERENItemDef>();
            // One definition per A file found; the version text is parsed as a 16-bit number, so
            // for a file named d4adef111A the constructor receives 111.
            foreach (String version in GetAvailableOBTERENVersions())
            {
                OBTERENDefs.Add(new OBTERENItemDef(Int16.Parse(version)));
            }

            // Dependencies are attached only after every definition has been constructed.
            foreach (OBTERENItemDef def in OBTERENDefs)
            {
                DependencyGenerator(def);
            }

            return OBTERENDefs;
        }

        /// <summary>
        /// Builds fixed lists whose first entry names a dependent item and whose second names the
        /// item it depends on, then gives each item of def the list whose first entry equals its
        /// name. Analog inputs 1 to 6 get five lists each, digital inputs 7 to 10 two each and
        /// tanks 1 and 2 nine each, 56 lists in all. Every first entry is distinct, so an item gets
        /// at most one list, and items matched by none keep their existing dependency value.
        /// </summary>
        public static void DependencyGenerator(OBTERENItemDef def)
        {
            List<List<string>> dependencies = new List<List<string>>();
            for (int i = 1; i <= 6; i++)
            {
                List<string> analogd = new List<string>();
                List<string> analogp = new List<string>();
                List<string> analogl = new List<string>();
                List<string> analogr = new List<string>();
                List<string> analogt = new List<string>();
                // For i = 3 this pairs eVsTANKAin3Func with eVsAIN3ChTankSel.
                analogd.Add("eVsTANKAin" + i.ToString() + "Func");
                analogd.Add("eVsAIN" + i.ToString() + "ChTankSel");

                analogp.Add("eVsAIN" + i.ToString() + "PrioritySel");
                analogp.Add("eVsTANKAin" + i.ToString() + "Func");

                analogl.Add("eVdINPUT" + i.ToString() + "ZeroDepth");
                analogl.Add("eVsTANKAin" + i.ToString() + "Func");

                analogr.Add("eVdINPUT" + i.ToString() + "At20ma");
                analogr.Add("eVsTANKAin" + i.ToString() + "Func");

                analogt.Add("eVdINPUT" + i.ToString() + "At4ma");
                analogt.Add("eVsTANKAin" + i.ToString() + "Func");

                dependencies.Add(analogd);
                dependencies.Add(analogp);
                dependencies.Add(analogl);
                dependencies.Add(analogr);
                dependencies.Add(analogt);
            }

            // Digital input names use indices 7 to 10.
            for (int i = 7; i <= 10; i++)
            {
                List<string> digitald = new List<string>();
                List<string> digitalp = new List<string>();

                digitald.Add("eVsTANKDin" + i.ToString() + "Func");
                digitald.Add("eVsDIN" + i.ToString() + "ChTankSel");

                digitalp.Add("eVsDIN" + i.ToString() + "PrioritySel");
                digitalp.Add("eVsDIN" + i.ToString() + "ChTankSel");

                dependencies.Add(digitald);
                dependencies.Add(digitalp);
            }

            // Each tank's geometry and fluid items depend on that tank's Type item.
            for (int i = 1; i <= 2; i++)
            {
                List<string> volD = new List<string>();
                List<string> volL = new List<string>();
                List<string> volW = new List<string>();
                List<string> volP = new List<string>();
                List<string> SPG = new List<string>();
                List<string> numparallel = new List<string>();
                List<string> fullvol = new List<string>();
                List<string> strikerht = new List<string>();
                List<string> stickInchesDiff = new List<string>();

                volD.Add("eVdTANK" + i.ToString() + "Diameter");
                volD.Add("eVsTANK" + i.ToString() + "Type");

                volL.Add("eVdTANK" + i.ToString() + "OverallLength");
                volL.Add("eVsTANK" + i.ToString() + "Type");

                volW.Add("eVdTANK" + i.ToString() + "StraightLength");
                volW.Add("eVsTANK" + i.ToString() + "Type");

                volP.Add("eVdTANK" + i.ToString() + "FullDepth");
                volP.Add("eVsTANK" + i.ToString() + "Type");

                fullvol.Add("eVdTANK" + i.ToString() + "VolumeAtFullDepth");
                fullvol.Add("eVsTANK" + i.ToString() + "Type");

                strikerht.Add("eVdTANK" + i.ToString() + "StrikerHeight");
                strikerht.Add("eVsTANK" + i.ToString() + "Type");

                numparallel.Add("eVsTANK" + i.ToString() + "NumTanksInParallel");
                numparallel.Add("eVsTANK" + i.ToString() + "Type");

                SPG.Add("eVdTANK" + i.ToString() + "SpecificGravity");
                SPG.Add("eVsTANK" + i.ToString() + "Type");

                stickInchesDiff.Add("eVdTANK" + i.ToString() + "StickInchesDiff");
                stickInchesDiff.Add("eVsTANK" + i.ToString() + "Type");

                dependencies.Add(volD);
                dependencies.Add(volL);
                dependencies.Add(volW);
                dependencies.Add(volP);
                dependencies.Add(fullvol);
                dependencies.Add(strikerht);
                dependencies.Add(numparallel);
                dependencies.Add(SPG);
                dependencies.Add(stickInchesDiff);
            }

            foreach (string item in def.GetItemNames())
            {
                OBTERENItem element = def.GetItem(item);
                // All 56 lists are scanned for every item; the matching list object itself is
                // assigned, not a copy.
                for (int i = 0; i < dependencies.Count; i++)
                {
                    if ((dependencies[i][0]) == (element.Name))
                    {
                        element.dependency = dependencies[i];
                    }
                }
            }
        }

        /// <summary>
        /// Linear search of the loaded definitions by exact version; on no match it throws with a
        /// dotted version, e.g. 111 becomes "1.11" by inserting a point two characters from the
        /// end.
        /// </summary>
        public static OBTERENItemDef GetItemDef(Int32 ver) {
            foreach (var def in AvailableDefs)
            {
                if (def.Version == ver)
                    return def;
            }
            var value = ver.ToString();
            value = value.Insert(value.Length - 2, ".");
            // Versions below 106 get the fixed unsupported message, 106 and above the upgrade
            // message containing the dotted version.
            if (ver < 106)
            {
                throw new Exception(String.Format("OBTEREN Edit does not support OBTEREN version 1.05 or lower", value));
            }
            else {
                throw new Exception(String.Format("This Version of OBTEREN Edit does not support OBTEREN version {0}. You must upgrade OBTEREN Edit to Read / Write to this controller.", value));
            }
            
        }

        //  For example, if version def files d4adef111A and d4adef106A are the 
        //  only files in the ConfigurationFiles directory, this function will 
        //  return a list of the strings "111" and "106". 
        private static List<String> GetAvailableOBTERENVersions()
        {
            List<String> defFiles = new List<String>();
            String sDirName = Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location ?? String.Empty);
            // Throws if the folder is missing; only files that start with the prefix and end in A
            // count, so each version is listed once even when its B file is present.
            foreach (String file in Directory.GetFiles(Path.Combine(sDirName, _sItemDefFolder)))
            {
                String fileName = Path.GetFileName(file); // GetFileName returns something like "d4adef111A"
                if (fileName.StartsWith(_sItemDefPrefix) && fileName.EndsWith("A"))
                {
                    // Strips the prefix and the trailing letter: for d4adef111A (10 characters)
                    // the start is 6 and the length is 10 - 1 - 6 = 3, giving 111.
                    String version = fileName.Substring(_sItemDefPrefix.Length, fileName.Length - 1 - _sItemDefPrefix.Length);
                    defFiles.Add(version);
                }
            }
            return defFiles;
        }

        #endregion

        #region Public Methods

        //  Returns an item which is a deep copy of the item with name = name.  
        //  Throws an ItemNotFoundException if no item with name = name is found.
		public OBTERENItem GetNewItem(String name) {
			try {
				// A KeyNotFoundException from the lookup is rewrapped as ItemNotFoundException
				// carrying the requested name.
				return this.GetItem(name).Copy();
			}
			catch(KeyNotFoundException e){
				throw new ItemNotFoundException(name, e);
			}
		}

        #endregion

        #region Private Methods

        private void LoadItemDefFile(String ItemDefFileName) {

			// File A is required: XPathDocument throws if it is absent or not well-formed.
			m_sFileA = ItemDefFileName + "A";
			m_xmlDocA = new XPathDocument(m_sFileA);
			m_navA = m_xmlDocA.CreateNavigator();
			// Moves from the document root to the document element; IterateA then steps into its
			// children.
			m_navA.MoveToFirstChild();
			IterateA();

			m_sFileB = ItemDefFileName + "B";
			// File B is optional; without it the group maps and all four catalogs stay empty and
			// ReleaseName stays null.
			if(File.Exists(m_sFileB)) { 
				m_xmlDocB = new XPathDocument(m_sFileB);
				m_navB = m_xmlDocB.CreateNavigator();
				m_navB.MoveToFirstChild();
				IterateB();
			}
		}

		private void IterateA(){
			m_navA.MoveToFirstChild();
			// Each top-level element is handed over as a clone so the processing methods can move
			// their navigator without shifting this loop's position; elements other than
			// Enumeration and BmuItem are ignored.
			do {
				if(m_navA.NodeType == XPathNodeType.Element){
					switch(m_navA.LocalName) {
						case "Enumeration":
							ProcessEnumeration(m_navA.Clone());
							break;
						case "BmuItem":
							ProcessOBTERENItem(m_navA.Clone());
							break;
					}
				}
			} while(m_navA.MoveToNext());
		}

		/// <summary>
		/// Builds one enum group from the Enumeration element's id and its Enum children in order,
		/// then registers it through AddEnumGroup.
		/// </summary>
		private void ProcessEnumeration(XPathNavigator EnumNav){
			string groupName = EnumNav.GetAttribute("id", "");
			OBTERENEnumGroup group = new OBTERENEnumGroup(groupName);
			XPathNodeIterator enumerations = EnumNav.Select("./Enum");
			while(enumerations.MoveNext()){
				string identifier = enumerations.Current.GetAttribute("id", "");
				string enumname;
				try {
					enumname = enumerations.Current.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
				}
				catch {		// Exception will be thrown if the Enum element has no value
					enumname = "";
				}
				group.AppendEnum(identifier, enumname);
			}
			this.AddEnumGroup(group);
		}

		/// <summary>
		/// Collects the item's attribute and child-element values into locals with defaults,
		/// creates the typed item from ValueType, then copies the settings onto it and stores it
		/// with PutItem.
		/// </summary>
		private void ProcessOBTERENItem(XPathNavigator ItemNav){
			string name = ItemNav.GetAttribute("id", "");
			bool persistent = true;
			// Items are persistent unless the attribute reads false in any letter case.
			if(ItemNav.GetAttribute("persistent", "").ToLower() == "false")
				persistent = false;
			string statusItem = ItemNav.GetAttribute("status", "");
			string description = "";
			// -1 stays as the address when the item has no Address element.
			Int32 MBAddress = -1;
			Int32 switchval = 0;
			Int32 SecurityLevel = 0;
			int count = 1;
			string min = "";
			string max = "";
			// Holds the DecimalPoint text. It is either a literal digit
			// count or, when type="parameter", the name of another item.
			string decPt = "0";
			Common.eDecPtType decPtType = Common.eDecPtType.eLiteral;
			string rule = null;
			List<string> enumtypes = new List<string>();
			string Default = "0";
			Boolean safe = false;
			string varType = "";
			Boolean switched = false;
			// Child elements may come in any order; a repeated element overwrites the earlier
			// value, except EnumType, which accumulates.
			ItemNav.MoveToFirstChild();
			do {
				if(ItemNav.NodeType == XPathNodeType.Element){
					switch(ItemNav.LocalName) {
						case "Description":
							description = ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							break;
						case "SecurityLevel":
							SecurityLevel = System.Convert.ToInt32(ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace));
							break;
						case "OBTERENRule":
							rule = ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							break;
						case "ValueType":
							varType = ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							break;
						case "EnumType":
							enumtypes.Add(ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace));
							break;
						case "Address":
							MBAddress = System.Convert.ToInt32(ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace));
							// Any attribute on Address marks the item switched and takes the
							// setting from the switch attribute.
							if(ItemNav.HasAttributes) {
								switchval = int.Parse(ItemNav.GetAttribute("switch", ""));
                                switched = true;
							}
							break;
						case "Count":
							count = System.Convert.ToInt32(ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace));
							break;
						case "Limits":
							min = ItemNav.GetAttribute("min", "");
							max = ItemNav.GetAttribute("max", "");
							break;
						case "Default":
							Default = ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							break;
						case "DecimalPoint":
							decPt = ItemNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							if(ItemNav.HasAttributes) {
								// With type="parameter" the DecimalPoint text is kept as an item
								// name; otherwise it is parsed below as a signed-byte digit count.
								if(ItemNav.GetAttribute("type", "") == "parameter") {
									decPtType = Common.eDecPtType.eItem;
								}
							}
							break;
						case "SecurityFlags":
							if(ItemNav.HasAttributes) {
								if(ItemNav.GetAttribute("safestart", "") == "true") {
									safe = true;
								}
							}
							break;
                    }
				}
            } while (ItemNav.MoveToNext());

			OBTERENItem item = null;
			// The value type picks the item class and its full native range, and Default is parsed
			// with that type, so a default outside the range throws here. Only SINT16, UINT32 and
			// SINT32 take a decimal point.
			switch(varType){
				case "Bit":
					item = new OBTERENItemBit(byte.Parse(Default), count, 0, 1);
					break;
				case "UINT8":
					item = new OBTERENItemUINT8(byte.Parse(Default), count, 0, 255);
					break;
				case "SINT8":
					item = new OBTERENItemSINT8(sbyte.Parse(Default), count, -128, 127);
					break;
				case "UINT16":
					item = new OBTERENItemUINT16(ushort.Parse(Default), count, 0, 65535);
					break;
				case "SINT16":
					if (decPtType == Common.eDecPtType.eLiteral)
					{
						item = new OBTERENItemSINT16(Int16.Parse(Default), count, -32768, 32767, SByte.Parse(decPt));
					}
					else
					{
						item = new OBTERENItemSINT16(Int16.Parse(Default), count, -32768, 32767, decPt);
					}
					break;
				case "UINT32":
					if (decPtType == Common.eDecPtType.eLiteral) { 
						item = new OBTERENItemUINT32(UInt32.Parse(Default),count, 0, 4294967295, SByte.Parse(decPt));
					}
					else {
						item = new OBTERENItemUINT32(UInt32.Parse(Default),count, 0, 4294967295, decPt);
					}
					break;
				case "SINT32":
					if (decPtType == Common.eDecPtType.eLiteral) { 
						item = new OBTERENItemSINT32(Int32.Parse(Default), count, Int32.MinValue, Int32.MaxValue, SByte.Parse(decPt));
					}
					else {
						item = new OBTERENItemSINT32(Int32.Parse(Default), count, Int32.MinValue, Int32.MaxValue, decPt);
					}
					break;
			}
			item.Name = name;
			// Items whose id starts with eVvd are made read-only here, independent of any NoWrite
			// element in EditInfo.
			if (String.Equals(name.Substring(0, 4), "eVvd"))
			{
				item.NoWrite = true;
			}
			item.MBAddress = MBAddress;
			item.SecurityLevel = SecurityLevel;
			item.Persistent = persistent;
			item.Switched = switched;
			item.SwitchSetting = switchval;
			item.StatusItemName = statusItem;
			item.Description = description;
			item.SafeStart = safe;
			// When there is no OBTERENRule element, null is passed to Rule.Parse.
			item.Rule = Rule.Parse(rule);
			// Any exception from parsing the limits is swallowed, leaving whatever limits the
			// constructor set; Bit items skip Limits entirely.
			try {
				if(varType != "Bit") {
					item.ParseMin(min);
					item.ParseMax(max);
				}
			}
			catch{}

			foreach(string enumtype in enumtypes) {
				item.EnumGroupName.Add(enumtype);
			}

			this.PutItem(item);
		}

		/// <summary>
		/// Dispatches file B's top-level elements; EditInfo and HisInfo look up items read from
		/// file A and groups read earlier in file B.
		/// </summary>
		private void IterateB() {
			m_navB.MoveToFirstChild();
			do {
				if(m_navB.NodeType == XPathNodeType.Element){
					switch(m_navB.LocalName) {
						case "Group":
							ProcessGroup(m_navB.Clone());
							break;
						case "History":
							ProcessHistory(m_navB.Clone());
							break;
						case "EditInfo":
							ProcessEditInfo(m_navB.Clone());
							break;
						case "HisInfo":
							ProcessHisInfo(m_navB.Clone());
							break;
						case "KeyValues":
							ProcessKeyValues(m_navB.Clone());
							break;
                        case "ReleaseName":
                            ProcessReleaseName(m_navB.Clone());
                            break;
						case "Conversion":
							ProcessConversion(m_navB.Clone());
							break;
					}
				}
			} while(m_navB.MoveToNext());
		}

		private void ProcessGroup(XPathNavigator GroupNav) {
			// get attributes
			string id = GroupNav.GetAttribute("id", "");
			string ParentName = "";
			string description = "";
			// An absent or empty parent attribute makes the group a root.
			if(GroupNav.GetAttribute("parent", "") != "") {
				ParentName = GroupNav.GetAttribute("parent", "");
			}
			try {
				// The group's own text is its description; SelectSingleNode returns null when
				// there is none, and the resulting NullReferenceException falls back to an empty
				// string.
				description = GroupNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
			}
			catch(NullReferenceException){
				description = "";
			}
			OBTERENItemGroup group = new OBTERENItemGroup(id);
			group.Parent = ParentName;
			group.Description = description;
			// Dictionary.Add throws on a second Group element with the same id.
			m_groupMap.Add(id, group);
			if(ParentName == string.Empty){
				groupRoots.Add(id);
			}
		}

		/// <summary>
		/// Same steps as ProcessGroup, but fills the history group map and history roots from
		/// History elements.
		/// </summary>
		private void ProcessHistory(XPathNavigator HistoryNav) {
			// get attributes
			string id = HistoryNav.GetAttribute("id", "");
			string ParentName = "";
			string description = "";
			if(HistoryNav.GetAttribute("parent", "") != "") {
				ParentName = HistoryNav.GetAttribute("parent", "");
			}
			try {
				description = HistoryNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
			}
			catch(NullReferenceException){
				description = "";
			}
			OBTERENItemGroup group = new OBTERENItemGroup(id);
			group.Parent = ParentName;
			group.Description = description;
			m_hisgroupMap.Add(id, group);
			if(ParentName == string.Empty){
				hisgroupRoots.Add(id);
			}
		}

		/// <summary>
		/// Only Value children named OBTERENPassword are read; a later one overwrites an earlier
		/// one.
		/// </summary>
		private void ProcessKeyValues(XPathNavigator InfoNav) {
			InfoNav.MoveToFirstChild();
			do {
				if(InfoNav.NodeType == XPathNodeType.Element && InfoNav.LocalName == "Value") {
					if(InfoNav.GetAttribute("name", "") == "OBTERENPassword") {
						string sVal = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
						this.OBTERENPassword = sVal;
					}
				}
			} while(InfoNav.MoveToNext());
		}

		private void ProcessConversion(XPathNavigator ConvNav) {
			// The version attribute must parse as an integer; a second Conversion for the same
			// version replaces the first list.
			Int32 versionkey = Int32.Parse(ConvNav.GetAttribute("version", ""));
			List<String> algorithms = new List<String>();
			ConvNav.MoveToFirstChild();
			do {
				if(ConvNav.NodeType == XPathNodeType.Element && ConvNav.LocalName == "ConversionFunc") {
					algorithms.Add(ConvNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace));
				}
			} while(ConvNav.MoveToNext());
			this.ConversionFuncs[versionkey] = algorithms;
		}

		private void ProcessEditInfo(XPathNavigator InfoNav) {
			// Adds groups, document numbers, an index offset and the NoWrite flag from the
			// EditInfo children to the named item from file A.
			String itemName = InfoNav.GetAttribute("item", "");
			try {
				OBTERENItem item = this.GetItem(itemName);
				InfoNav.MoveToFirstChild();
				do {
					if(InfoNav.NodeType == XPathNodeType.Element){
						if(InfoNav.LocalName == "ItemGroup") {
							String groupName = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							// A group id with no earlier Group element raises
							// KeyNotFoundException, which the catch below does not handle.
							item.Groups.Add(m_groupMap[groupName]);
						}
						else if(InfoNav.LocalName == "DocNumber") {
							String docNum = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							item.DocNum.Add(docNum);
						}
						else if(InfoNav.LocalName == "IndexOffset") {
							String indexOffset = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							item.IndexOffset = System.Convert.ToInt32(indexOffset);
						}
						else if(InfoNav.LocalName == "NoWrite") {
							item.NoWrite = true;
						}
					}
				}while(InfoNav.MoveToNext());
			}
			catch(ItemNotFoundException e) {
				// Unknown item names are written to the console with the inner exception's
				// message, the rest of that element is skipped, and loading continues.
				Console.WriteLine("{0}\n{1}", e.Message, e.InnerException.Message);

			}
		}

		/// <summary>
		/// History counterpart of ProcessEditInfo: HisGroup children resolve through the history
		/// group map, and DocNumber entries go to the same DocNum list that EditInfo fills.
		/// </summary>
		private void ProcessHisInfo(XPathNavigator InfoNav) {
			String itemName = InfoNav.GetAttribute("item", "");
			try {
				OBTERENItem item = this.GetItem(itemName);
				InfoNav.MoveToFirstChild();
				do {
					if(InfoNav.NodeType == XPathNodeType.Element){
						if(InfoNav.LocalName == "HisGroup") {
							String groupName = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
							item.hisGroups.Add(m_hisgroupMap[groupName]);
						}
						else if(InfoNav.LocalName == "DocNumber") {
							String docNum = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);

							item.DocNum.Add(docNum);
						}
					}
				}while(InfoNav.MoveToNext());
			}
			catch(ItemNotFoundException e) {
				Console.WriteLine("{0}\n{1}", e.Message, e.InnerException.Message);

			}
		}

        private void ProcessReleaseName(XPathNavigator InfoNav)
        {
            // ReleaseName returns this text, or null when file B has no ReleaseName element.
            this.VersionString = InfoNav.SelectSingleNode("./text()").Value.Trim(m_common.whiteSpace);
        }

        #endregion

        #region Public Methods 2

        public Int32 Version
        {
            get { return this.DefVersion; }
        }

        /// <summary>
        /// Registers the group under its name and each of its enums under its identifier; a later
        /// group with the same name or identifier replaces the earlier entry.
        /// </summary>
        public void AddEnumGroup(OBTERENEnumGroup group) {
			EnumGroupMap[group.GroupName] = group;
			foreach(OBTERENEnum item in group.Enums) {
				EnumIdentifierMap[item.Identifier] = item;
			}
		}

		/// <summary>
		/// These dictionary lookups throw KeyNotFoundException for unknown ids or names.
		/// </summary>
		public OBTERENEnum GetEnumByIdentifier(string id) {
			return EnumIdentifierMap[id];
		}

		public OBTERENEnumGroup GetEnumGroup(string name) {
			return EnumGroupMap[name];
		}

		public OBTERENEnum GetEnum(string GroupName, string Name)
        {
            return EnumGroupMap[GroupName].GetEnum(Name); 
        }

		/// <summary>
		/// Maps each parent id to its child group ids in map enumeration order. For groups A (no
		/// parent), B and C (parent A) the result is A -&gt; [B, C]; root groups appear only as
		/// keys.
		/// </summary>
		private Dictionary<string, List<string>> MakeGroupCatalog() {
			Dictionary<string, List<string>> groupCatalog = new Dictionary<string, List<string>>();
			foreach(string groupName in m_groupMap.Keys) {
				string parentName = m_groupMap[groupName].Parent;
				if(parentName != "") {		// this gets rid of the root group. Makes it nonexistent to us.
					if(!groupCatalog.ContainsKey(parentName)) {
						groupCatalog[parentName] = new List<string>();
					}
					groupCatalog[parentName].Add(groupName);
				}
			}
			return groupCatalog;
		}

        private Dictionary<string, List<string>> MakehisGroupCatalog() {
			Dictionary<string, List<string>> groupCatalog = new Dictionary<string, List<string>>();
			foreach(string groupName in m_hisgroupMap.Keys) {
				string parentName = m_hisgroupMap[groupName].Parent;
				if(parentName != "") {		// this gets rid of the root group. Makes it nonexistent to us.
					if(!groupCatalog.ContainsKey(parentName)) {
						groupCatalog[parentName] = new List<string>();
					}
					groupCatalog[parentName].Add(groupName);
				}
			}
			return groupCatalog;
		}

        /// <summary>
        /// Maps each group name to the names of the items listing it through ItemGroup; an item in
        /// two groups appears under both, and one naming the same group twice appears twice in that
        /// list.
        /// </summary>
        private Dictionary<string, List<string>> MakeItemCatalog() {

			Dictionary<string, List<string>> catalog = new Dictionary<string, List<string>>();
			foreach(string name in this.GetItemNames()){
				OBTERENItem unit = this.GetItem(name);
				foreach(OBTERENItemGroup group in unit.Groups) {
					string groupName = group.Name;
					if(groupName != "") {
						if(!catalog.ContainsKey(groupName)){
							catalog.Add(groupName, new List<string>());
						}
					
						catalog[groupName].Add(unit.Name);
					}
				}
			}
			return catalog;
		}

		/// <summary>
		/// Same construction as MakeItemCatalog, over each item's hisGroups.
		/// </summary>
		private Dictionary<string, List<string>> MakehisItemCatalog() {

			Dictionary<string, List<string>> catalog = new Dictionary<string, List<string>>();
			foreach(string name in this.GetItemNames()){
				OBTERENItem unit = this.GetItem(name);
				foreach(OBTERENItemGroup group in unit.hisGroups) {
					string groupName = group.Name;
					if(groupName != "") {
						if(!catalog.ContainsKey(groupName)){
							catalog.Add(groupName, new List<string>());
						}
					
						catalog[groupName].Add(unit.Name);
					}
				}
			}
			return catalog;
		}

        public string ReleaseName
        {
            get { return this.VersionString; }
        }

        #endregion

    }

	/// <summary>
	/// Holds a group's id, description and parent id; Name is fixed at construction and an empty
	/// Parent marks a root.
	/// </summary>
	public class OBTERENItemGroup
	{
		private string m_sName = "";  
		private string m_sDescription = "";
		private string m_sParent = "";

		public OBTERENItemGroup(string sName)
		{
			m_sName = sName;
		}

		public string Name {
			get {
				return m_sName;
			}
		}

		public string Description {
			get {
				return m_sDescription;

			}
			set {
				m_sDescription = value;
			}
		}

		public string Parent {
			get {
				return m_sParent;
			}
			set {
				m_sParent = value;
			}
		}
	}
}

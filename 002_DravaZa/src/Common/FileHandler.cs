/*
 * Loads the configuration templates and preferences that the rest of the program reads, and moves
 * configurations in and out of several file formats. LoadRequiredFiles fills
 * ConfigurationsByModelID, which LoadJCD2File and the OBTEREN conversion both clone a template
 * from, so it has to run before either of them. BuildJCD2File writes the same '#'-headed, ",
 * "-separated line format that LoadJCD2File parses back, with enumerated values stored as keys in
 * the file and as index strings in memory. WriteItemsCAndHFiles builds the header text before the
 * source text, because BuildHFile records enum positions in _enumIndexesByItemID and BuildCFile
 * reads them and then clears the map. WriteDataTagsFile emits a sectioned CSV of Modbus-addressed
 * items, and the history SaveAs overloads each build one ClosedXML workbook and save it.
 */
using ClosedXML.Excel;
using BelbeRa;
using Extensions;
using DravaZa.Controllers.Configurations;
using DravaZa.Controllers.Configurations.Groups;
using DravaZa.Controllers.Configurations.Items;
using DravaZa.Controllers.Histories.Alarm;
using DravaZa.Controllers.Histories.Blowdown;
using DravaZa.Controllers.Histories.Calibration;
using DravaZa.Controllers.Histories.Consumption;
using DravaZa.Controllers.Histories.Consumption.Daily;
using DravaZa.Controllers.Histories.Cycle;
using DravaZa.Controllers.Histories.Delivery;
using DravaZa.Controllers.Histories.HDA2Test;
using PreferredCommunicationProtocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
namespace DravaZa.Common
{

    public static class FileHandler
    {

        #region Fields

        /// <summary>
        /// Maps an item ID to its zero-based position inside the typedef enum block that BuildHFile
        /// emits for that item's kind (analog, discrete or string, param or var). BuildCFile reads
        /// it for items whose decimal point type is Item and clears it at its end. The six enum
        /// filters are mutually exclusive, so each ID is added once per BuildHFile run; because
        /// Dictionary.Add throws on a duplicate key, a second BuildHFile run with no Clear in
        /// between throws on the first repeated ID.
        /// </summary>
        private static Dictionary<string, int> _enumIndexesByItemID = new Dictionary<string, int>() { };

        #endregion

        #region Properties

        /// <summary>
        /// Cache of every configuration template found on disk, keyed by model and, inside each
        /// ModelConfigurations, by item-map version. LoadConfigurations clears and refills it;
        /// LoadJCD2File and BuildD4BFromOBTEREN only read it, so both depend on LoadRequiredFiles
        /// having run first.
        /// </summary>
        public static Dictionary<ModelID, ModelConfigurations> ConfigurationsByModelID { get; private set; } = new();

        /// <summary>
        /// Stays null until LoadPreferences runs; each call replaces the whole object rather than
        /// updating the old one.
        /// </summary>
        public static Preferences Preferences { get; private set; }

        #endregion

        #region Methods

        #region Public

        #region Static
        /// <summary>
        /// Start-up entry point: fills the configuration cache, then reads preferences. Callers of
        /// the loaders and converters below need this to have completed, since they look templates
        /// up in ConfigurationsByModelID.
        /// </summary>
        public static void LoadRequiredFiles()
        {
            LoadConfigurations();
            LoadPreferences();
        }

        /// <summary>
        /// Reads a configuration text file into a copy of the matching template. The first line
        /// names the product and item-map version; every later line that is not a leading '#'
        /// header and not blank is "itemID, value, value, ...". Enumerated values arrive as
        /// enumeration keys and are stored as their index strings, which is the inverse of
        /// BuildJCD2File.
        /// </summary>
        public static Configuration LoadJCD2File(string fileName)
        {
            // The whole file is materialised because the version line and the data lines are both
            // taken from the same list.
            List<string>? lines = File.ReadLines(fileName).ToList();

            // Take(1).Single() throws InvalidOperationException on an empty file, so a file with
            // no lines fails here before any lookup.
            string versionLine = lines.Take(1).Single();
            // Splits on ':' and keeps the second segment, then splits that on '.'. For a first
            // line "##JCFileVersion:ABC.3" this gives ["ABC", "3"], so the product is "ABC" and
            // the item-map version is 3. A product name containing '.' would shift the version
            // into the wrong element.
            string[] versionInfo = versionLine.Split(':')[1].Split('.');

            (string productName, int itemMapVersion) versionData = (versionInfo[0], Convert.ToInt32(versionInfo[1]));

            // Finds the one model whose stored configurations carry this product name; Single
            // throws if no model or more than one model lists it. Within that model the
            // configuration for the parsed item-map version is taken and cloned, and the values
            // below are written into the object Clone() returns, not into the entry held in
            // ConfigurationsByModelID.
            Configuration configuration = ConfigurationsByModelID.Where(modelConfigurationsByModelID => modelConfigurationsByModelID.Value.ConfigurationsByItemMapVersion.Select(kvp => kvp.Value.ProductName).Contains(versionData.productName)).Select(modelConfigurationsByModelID => modelConfigurationsByModelID.Value).Single().ConfigurationsByItemMapVersion.GetValue(versionData.itemMapVersion).Clone();

       
            // SkipWhile only drops the '#' lines at the top of the file, which covers the version
            // line and the five other header lines BuildJCD2File writes; a '#' line appearing
            // after the first data line would be parsed as data. Empty lines anywhere are ignored.
            foreach(string line in lines.SkipWhile(line => line.StartsWith("#")).Where(line => line.Length > 0))
            {
                // The separator is comma plus space, matching the ", " joins in BuildJCD2File.
                // "apX, 1, 2" becomes ["apX", "1", "2"]: the first element is the item ID and the
                // rest are the per-slot values.
                List<string> kvPair = line.Split(", ").ToList();
                Item item = configuration.ItemsByID.GetValue(kvPair.First());

                // Value type names are compared case-sensitively throughout this class, so only
                // the exact text "STRING" takes this branch.
                if(item.ValueType == "STRING")
                {
                    // NUL characters are stripped from every string value, so padding stored as
                    // '\0' in a saved file does not reach ActualValue.
                    item.ActualValue = kvPair.Skip(1).ToList().Select(value => value.Replace("\0", "")).ToList();
                }
                else
                {
                    List<string> values = kvPair.Skip(1).ToList();
                    // A non-empty EnumType marks an enumerated item; its file values are keys, not
                    // numbers.
                    if(!string.IsNullOrEmpty(item.EnumType))
                    {
                        List<string> enumerationKeys = configuration.GetEnumeration(item).Keys.ToList();
                        // Each key is replaced by its position in the enumeration's key list. With
                        // keys [Off, On], a file value "On" becomes "1". A key not in the list
                        // gives IndexOf's -1, stored as "-1"; BuildJCD2File would throw on that
                        // index when saving, because ElementAt(-1) is out of range.
                        item.ActualValue = values.Select(key => enumerationKeys.IndexOf(key).ToString()).ToList();
                    }
                    else
                    {
                        // Plain numeric items keep their values as the text read from the file; no
                        // parsing or range check happens here.
                        item.ActualValue = kvPair.Skip(1).ToList();
                    }
                }
            }

            // The returned configuration holds the file's values only for the items named in the
            // file; every other item keeps whatever the template clone carried.
            return configuration;
        }

        /// <summary>
        /// Reads an OBTEREN CSV from disk and converts it; the two extra outputs of ReadCsv are
        /// discarded, so only the item source reaches the conversion.
        /// </summary>
        public static Configuration LoadAndConvertOBTERENFile(string filePath)
        {
            return BuildD4BFromOBTEREN(OBTERENCsv.ReadCsv(filePath, out _, out _));
        }

        /// <summary>
        /// Same conversion for an item source that is already in memory, so callers that loaded the
        /// OBTEREN data another way skip the CSV read.
        /// </summary>
        public static Configuration LoadAndConvertOBTERENFile(OBTERENItemEnvironment OBTERENItemsSource)
        {
            return BuildD4BFromOBTEREN(OBTERENItemsSource);
        }
        #endregion

        #endregion

        #region Private

        #region Static
        /// <summary>
        /// Rebuilds the configuration cache. Every file in the executable's configurations folder
        /// is first copied into the working configurations folder, overwriting files of the same
        /// name, and then only the working folder is read. Files whose name starts with the
        /// configuration prefix and whose extension ends in "A" become templates; the one ending in
        /// "D" supplies model descriptions.
        /// </summary>
        private static void LoadConfigurations()
        {
            // Clearing first makes a second call rebuild the cache instead of adding duplicate
            // versions to existing ModelConfigurations.
            ConfigurationsByModelID.Clear();
            string configurationsDirectory = Path.Combine(ApplicationResources.WorkingDirectory, ApplicationResources.ConfigurationsFolder);
            string executableConfigurationsDirectory = Path.Combine(ApplicationResources.ExecutablePath, ApplicationResources.ConfigurationsFolder);

            // The working folder has to exist before the copies below write into it.
            if(!Directory.Exists(configurationsDirectory))
            {
                Directory.CreateDirectory(configurationsDirectory);
            }

            // Copy all configurations to the work space.
            Directory.GetFiles(executableConfigurationsDirectory).ToList().ForEach(file => { File.Copy(file, Path.Combine(configurationsDirectory, Path.GetFileName(file)), true); });

            // Get all of the configuration files from the work directory.
            List<string> configurationFiles = Directory.GetFiles(configurationsDirectory).ToList();

            // Path.GetExtension includes the dot, and EndsWith("A") is case-sensitive, so an
            // extension such as ".xA" is taken and ".xa" is not.
            List<string> aFiles = configurationFiles.Where(file => Path.GetFileName(file).StartsWith(ApplicationResources.JCConfigurationFilePrefix) && Path.GetExtension(file).EndsWith("A")).ToList();
            aFiles.ForEach(aFile =>
            {
                // Each matching file is parsed by the Configuration constructor, which supplies
                // the ModelID checked next.
                Configuration configuration = new Configuration(aFile);
                // Configurations whose ModelID is not a defined ModelID value are parsed and then
                // dropped without any message.
                if(Enum.IsDefined(typeof(ModelID), configuration.ModelID))
                {
                    ModelID modelID = (ModelID)configuration.ModelID;
                    // The first file seen for a model creates its bucket; later files for the same
                    // model are added to that bucket by AddConfiguration.
                    if(!ConfigurationsByModelID.Keys.Contains(modelID))
                    {       
                        ConfigurationsByModelID.Add(modelID, new ModelConfigurations(modelID));
                    }

                    ConfigurationsByModelID.GetValue(modelID).AddConfiguration(configuration);
                }
            });

            // This will provide the true Descriptions.
            string dFile = configurationFiles.Where(file => Path.GetFileName(file).StartsWith(ApplicationResources.JCConfigurationFilePrefix) && Path.GetExtension(file).EndsWith("D")).ToList().FirstOrDefault();
            // dFile is the first "D" match only; if there is none, FirstOrDefault returns null and
            // the XPathDocument constructor throws, so start-up needs exactly such a file to be
            // present.
            XPathDocument document = new XPathDocument(dFile);
            XPathNavigator? navigator = document.CreateNavigator();
            // The first move goes from the root node to the document element, the second to that
            // element's first child, so the loop below walks the children of the document element.
            navigator.MoveToFirstChild();
            navigator.MoveToFirstChild();
            // Only element nodes are examined; comments and text between sections are passed over
            // by MoveToNext.
            do
            {
                if(navigator.NodeType == XPathNodeType.Element)
                {
                    switch(navigator.LocalName)
                    {
                        case "ModelDescriptions": // Note: String is case sensitive.
                            // Steps into the ModelDescriptions children. After this inner loop the
                            // navigator rests on the last child, where the outer MoveToNext
                            // returns false, so any top-level section after ModelDescriptions is
                            // never visited.
                            navigator.MoveToFirstChild();
                            do
                            {
                                if(navigator.LocalName == "ModelDescription")
                                {
                                    // GetAttribute returns an empty string when "id" is absent,
                                    // and Convert.ToInt32 of an empty string throws
                                    // FormatException.
                                    int modelID = Convert.ToInt32(navigator.GetAttribute("id", ""));
                                    // SelectSingleNode returns null for a ModelDescription with no
                                    // text child, which makes .Value throw; the text is trimmed of
                                    // surrounding whitespace.
                                    string value = navigator.SelectSingleNode("./text()").Value.Trim();
                                    // The id is cast to ModelID without an IsDefined check; the
                                    // description is attached to the cached ModelConfigurations
                                    // entry for that model.
                                    ConfigurationsByModelID.GetValue((ModelID)modelID).Description = value;
                                }
                            } while(navigator.MoveToNext());
                            break;
                    }
                }
            } while(navigator.MoveToNext());
        }

        /// <summary>
        /// Preferences come from the executable folder directly, unlike configurations, which are
        /// copied into the working folder first.
        /// </summary>
        private static void LoadPreferences()
        {
            Preferences = new Preferences();

            Preferences.LoadPreferences(Path.Combine(ApplicationResources.ExecutablePath, ApplicationResources.PreferencesFile));
        }

        /// <summary>
        /// Converts a OBTEREN item source into an HDA configuration. The base is the last entry in
        /// HDA's item-map dictionary, cloned so that the cached template stays untouched.
        /// </summary>
        private static Configuration BuildD4BFromOBTEREN(OBTERENItemEnvironment file)
        {
            // Note: The configurations by item map versions are being treated like a stack.
            // This version will return the default configuration for HD-A.
            Configuration configuration = ConfigurationsByModelID.Where(modelConfigurationKeyValue => modelConfigurationKeyValue.Key == ModelID.eAppCodeModelIDJCD4B).Select(modelConfigurationKeyValue => modelConfigurationKeyValue.Value.ConfigurationsByItemMapVersion).First().Select(itemMapConfigurationKeyValue => itemMapConfigurationKeyValue.Value).Last().Clone();

            // Walks every root of the groups tree and flattens the (group, item) pairs
            // BuildItemMapRoot yields. An item that belongs to several groups appears once per
            // group, which the per-group slot handling below relies on.
            List<KeyValuePair<Group, Item>> itemByGroupKeyValuePairs = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name }).ToList()).ToList();

            // First pass: every item's values are reset to its default, so items with no OBTEREN
            // source below still hold a defined value.
            foreach (var itemByGroupKeyValuePair in itemByGroupKeyValuePairs)
            {
                Group group = itemByGroupKeyValuePair.Key;
                Item item = itemByGroupKeyValuePair.Value;
                if (item.ValueType == "STRING")
                {
                    // String items get only slot 0 set; any further slots keep what the clone had.
                    item.ActualValue[0] = new string(item.Default);
                }
                else if (group.GetGroups(item.ID).Count <= 1)
                {
                    // An item listed under at most one group has all Count slots set to the
                    // default in one go.
                    for (int ii = 0; ii < item.Count; ii++)
                    {
                        item.ActualValue[ii] = new string(item.Default);
                    }
                }
                else
                {
                    // An item shared by several groups has one slot per group: each (group, item)
                    // pair writes only the slot at group.Index. With Count 3 and groups at Index
                    // 0, 1 and 2, the three pairs fill slots 0, 1 and 2 in turn.
                    item.ActualValue[group.Index] = new string(item.Default);
                }
            }

            // Set data which needs special attention.

            List<KeyValuePair<string, KeyValuePair<string, int>>> itemIDIndexValuesByOBTERENItemID = new() {
            new ("eVsTANKUnits", new("dpD4B_TANKUnits", 0)),
            new ("eVsTANK1Alias", new("spD4B_TANK1AliasString", 0)),
            new ("eVsTANK2Alias", new("spD4B_TANK2AliasString", 0)),
            new ("eVsTANK1VolHighHighMode", new("apD4B_TANK1VolHighHighMode", 0)),
            new ("eVsTANK1VolHighMode", new("apD4B_TANK1VolHighMode", 0)),
            new ("eVsTANK1VolLowMode", new("apD4B_TANK1VolLowMode", 0)),
            new ("eVsTANK1VolLowLowMode", new("apD4B_TANK1VolLowLowMode", 0)),
            new ("eVsTANK1HighWaterAlarmMode", new("apD4B_TANK1HighWaterAlarmMode", 0)),
            new ("eVsTANK2VolHighHighMode", new("apD4B_TANK2VolHighHighMode", 0)),
            new ("eVsTANK2VolHighMode", new("apD4B_TANK2VolHighMode", 0)),
            new ("eVsTANK2VolLowMode", new("apD4B_TANK2VolLowMode", 0)),
            new ("eVsTANK2VolLowLowMode", new("apD4B_TANK2VolLowLowMode", 0)),
            new ("eVsTANK2HighWaterAlarmMode", new("apD4B_TANK2HighWaterAlarmMode", 0)),
            new ("eVsTANK1VolHighHighSP", new("apD4B_TANK1VolHighHighSP", 0)),
            new ("eVsTANK1VolHighSP", new("apD4B_TANK1VolHighSP", 0)),
            new ("eVsTANK1VolLowSP", new("apD4B_TANK1VolLowSP", 0)),
            new ("eVsTANK1VolLowLowSP", new("apD4B_TANK1VolLowLowSP", 0)),
            new ("eVdTANK1HighWaterAlarmSP", new("apD4B_TANK1HighWaterAlarmSP", 0)),
            new ("eVsTANK2VolHighHighSP", new("apD4B_TANK2VolHighHighSP", 0)),
            new ("eVsTANK2VolHighSP", new("apD4B_TANK2VolHighSP", 0)),
            new ("eVsTANK2VolLowSP", new("apD4B_TANK2VolLowSP", 0)),
            new ("eVsTANK2VolLowLowSP", new("apD4B_TANK2VolLowLowSP", 0)),
            new ("eVdTANK2HighWaterAlarmSP", new("apD4B_TANK2HighWaterAlarmSP", 0)),
            new ("eVsTANKAlarmDelaySec", new("apD4B_TANKAlarmDelaySec", 0)),
            new ("eVsTANKOverfillAutoALMSILSec", new("apD4B_OvrfillAutoALMSILSec", 0)),
            new ("eVsTANKDeliveryStartVol", new("apD4B_TANK1DeliveryStartVol", 0)),
            new ("eVsTANKDeliveryStartVol", new("apD4B_TANK2DeliveryStartVol", 0)),
            new ("eVsTANKDeliveryStopSec", new("apD4B_TANK1DeliveryStopSec", 0)),
            new ("eVsTANKDeliveryStopSec", new("apD4B_TANK2DeliveryStopSec", 0)),
            new ("eVsTANK1TheftAlmEnable", new("apD4B_TANK1TheftAlmEnable", 0)),
            new ("eVsTANK1TheftVolSP", new("apD4B_TANK1TheftVolSP", 0)),
            new ("eVsTANK1TheftRateSP", new("apD4B_TANK1TheftRateSP", 0)),
            new ("eVsTANK2TheftAlmEnable", new("apD4B_TANK2TheftAlmEnable", 0)),
            new ("eVsTANK2TheftVolSP", new("apD4B_TANK2TheftVolSP", 0)),
            new ("eVsTANK2TheftRateSP", new("apD4B_TANK2TheftRateSP", 0)),
            new ("eVsTANK1Type", new("apD4B_TANK1Type", 0)),
            new ("eVsTANK2Type", new("apD4B_TANK2Type", 0)),
            new ("eVsTANKRout1Func", new("apD4B_TANKROUTFunc", 2)),
            new ("eVsTANKRout2Func", new("apD4B_TANKROUTFunc", 3)),
            new ("eVsTANKRout3Func", new("apD4B_TANKROUTFunc", 4)),
            new ("eVsTANKRout4Func", new("apD4B_TANKROUTFunc", 5)),
            new ("eVsTANKRout5Func", new("apD4B_TANKROUTFunc", 0)),
            new ("eVsTANKRout6Func", new("apD4B_TANKROUTFunc", 1)),
            new ("eVsTANK420maOutput1", new("apD4B_TANK_AOUT_1_Func", 0)),
            new ("eVsTANK420maOutput2", new("apD4B_TANK_AOUT_2_Func", 0)),
            new ("eVsTANKMidnightPrint", new("apD4B_TANKMidnightPrint", 0)),
            new ("eVsTANKPrintDelivery", new("apD4B_TANKPrintDelivery", 0)),
            new ("eVsTANKPrintAlarm", new("apD4B_TANKPrintAlarm", 0)),
            new ("eVsTANKPrintSunday", new("apD4B_TANKPrintSunday", 0)),
            new ("eVsTANKLocationNumber", new("spD4B_LocationName", 0)),
            new ("eVdTANK1Diameter", new("apD4B_TANK1Diameter", 0)),
            new ("eVdTANK1Diameter", new("apD4B_TANK1ObroundWidth", 0)),
            new ("eVdTANK1OverallLength", new("apD4B_TANK1OverallLength", 0)),
            new ("eVdTANK1StraightLength", new("apD4B_TANK1StraightLength", 0)),
            new ("eVdTANK1FullDepth", new("apD4B_TANK1FullDepth", 0)),
            new ("eVdTANK1FullDepth", new("apD4B_TANK1ObroundHeight", 0)),
            new ("eVdTANK1VolumeAtFullDepth", new("apD4B_TANK1VolumeAtFullDepth", 0)),
            new ("eVdTANK1StrikerHeight", new("apD4B_TANK1StrikerHeight", 0)),
            new ("eVsTANK1NumTanksInParallel", new("apD4B_TANK1NumTanksInParallel", 0)),
            new ("eVdTANK1StickInchesDiff", new("apD4B_TANK1StickInchesDiff", 0)),
            new ("eVdTANK2Diameter", new("apD4B_TANK2Diameter", 0)),
            new ("eVdTANK2Diameter", new("apD4B_TANK2ObroundWidth", 0)),
            new ("eVdTANK2OverallLength", new("apD4B_TANK2OverallLength", 0)),
            new ("eVdTANK2StraightLength", new("apD4B_TANK2StraightLength", 0)),
            new ("eVdTANK2FullDepth", new("apD4B_TANK2FullDepth", 0)),
            new ("eVdTANK2FullDepth", new("apD4B_TANK2ObroundHeight", 0)),
            new ("eVdTANK2VolumeAtFullDepth", new("apD4B_TANK2VolumeAtFullDepth", 0)),
            new ("eVdTANK2StrikerHeight", new("apD4B_TANK2StrikerHeight", 0)),
            new ("eVsTANK2NumTanksInParallel", new("apD4B_TANK2NumTanksInParallel", 0)),
            new ("eVdTANK2SpecificGravity", new("apD4B_TANK2SpecificGravity", 0)),
            new ("eVdTANK2StickInchesDiff", new("apD4B_TANK2StickInchesDiff", 0)),
            new ("eVsAIN1ChTankSel", new("apD4B_AINChTankSel", 0)),
            new ("eVsTANKAin1Func", new("apD4B_TANKAinFunc", 0)),
            new ("eVsAIN1PrioritySel", new("apD4B_AINSensorOptions", 0)),
            new ("eVdINPUT1ZeroDepth", new("apD4B_INPUTZeroDepth", 0)),
            new ("eVdINPUT1At20ma", new("apD4B_INPUTAt20ma", 0)),
            new ("eVdINPUT1At4ma", new("apD4B_INPUTAt4ma", 0)),
            new ("eVsAIN2ChTankSel", new("apD4B_AINChTankSel", 1)),
            new ("eVsTANKAin2Func", new("apD4B_TANKAinFunc", 1)),
            new ("eVsAIN2PrioritySel", new("apD4B_AINSensorOptions", 1)),
            new ("eVdINPUT2ZeroDepth", new("apD4B_INPUTZeroDepth", 1)),
            new ("eVdINPUT2At20ma", new("apD4B_INPUTAt20ma", 1)),
            new ("eVdINPUT2At4ma", new("apD4B_INPUTAt4ma", 1)),
            new ("eVsAIN3ChTankSel", new("apD4B_AINChTankSel", 2)),
            new ("eVsTANKAin3Func", new("apD4B_TANKAinFunc", 2)),
            new ("eVsAIN3PrioritySel", new("apD4B_AINSensorOptions", 2)),
            new ("eVdINPUT3ZeroDepth", new("apD4B_INPUTZeroDepth", 2)),
            new ("eVdINPUT3At20ma", new("apD4B_INPUTAt20ma", 2)),
            new ("eVdINPUT3At4ma", new("apD4B_INPUTAt4ma", 2)),
            new ("eVsAIN4ChTankSel", new("apD4B_AINChTankSel", 3)),
            new ("eVsTANKAin4Func", new("apD4B_TANKAinFunc", 3)),
            new ("eVsAIN4PrioritySel", new("apD4B_AINSensorOptions", 3)),
            new ("eVdINPUT4ZeroDepth", new("apD4B_INPUTZeroDepth", 3)),
            new ("eVdINPUT4At20ma", new("apD4B_INPUTAt20ma", 3)),
            new ("eVdINPUT4At4ma", new("apD4B_INPUTAt4ma", 3)),
            new ("eVsAIN5ChTankSel", new("apD4B_AINChTankSel", 4)),
            new ("eVsTANKAin5Func", new("apD4B_TANKAinFunc", 4)),
            new ("eVsAIN5PrioritySel", new("apD4B_AINSensorOptions", 4)),
            new ("eVdINPUT5ZeroDepth", new("apD4B_INPUTZeroDepth", 4)),
            new ("eVdINPUT5At20ma", new("apD4B_INPUTAt20ma", 4)),
            new ("eVdINPUT5At4ma", new("apD4B_INPUTAt4ma", 4)),
            new ("eVsAIN6ChTankSel", new("apD4B_AINChTankSel", 5)),
            new ("eVsTANKAin6Func", new("apD4B_TANKAinFunc", 5)),
            new ("eVsAIN6PrioritySel", new("apD4B_AINSensorOptions", 5)),
            new ("eVdINPUT6ZeroDepth", new("apD4B_INPUTZeroDepth", 5)),
            new ("eVdINPUT6At20ma", new("apD4B_INPUTAt20ma", 5)),
            new ("eVdINPUT6At4ma", new("apD4B_INPUTAt4ma", 5)),
            new ("eVsDIN7ChTankSel", new("apD4B_DINChTankSel", 5)),
            new ("eVsTANKDin7Func", new("apD4B_TANKDinFunc", 5)),
            new ("eVsDIN7PrioritySel", new("apD4B_DINSensorOptions", 5)),
            new ("eVsDIN8ChTankSel", new("apD4B_DINChTankSel", 2)),
            new ("eVsTANKDin8Func", new("apD4B_TANKDinFunc", 2)),
            new ("eVsDIN8PrioritySel", new("apD4B_DINSensorOptions", 2)),
            new ("eVsDIN9ChTankSel", new("apD4B_DINChTankSel", 3)),
            new ("eVsTANKDin9Func", new("apD4B_TANKDinFunc", 3)),
            new ("eVsDIN9PrioritySel", new("apD4B_DINSensorOptions", 3)),
            new ("eVsDIN10ChTankSel", new("apD4B_DINChTankSel", 4)),
            new ("eVsTANKDin10Func", new("apD4B_TANKDinFunc", 4)),
            new ("eVsDIN10PrioritySel", new("apD4B_DINSensorOptions", 4))};

            // Each table entry maps an OBTEREN item ID to a target D4B item ID and the array slot
            // to write. One source can feed two targets (TANK1 diameter feeds both the diameter
            // and the obround width), and several sources can feed slots of one array: the six
            // Rout functions fill apD4B_TANKROUTFunc slots 2, 3, 4, 5, 0 and 1 in that order.
            foreach (KeyValuePair<string, KeyValuePair<string, int>> itemIDIndexValue in itemIDIndexValuesByOBTERENItemID)
            {
                // Entries whose source item is missing from the OBTEREN file keep the default set
                // above.
                if (file.HasItem(itemIDIndexValue.Key))
                {
                    // Per-entry working values; value is the text finally written into the target
                    // slot.
                    string value = string.Empty;
                    short converted = 0;
                    int index = default;
                    // The target item is looked up before the source check result is used, so
                    // every target ID in the table has to exist in the D4B template.
                    Item item = configuration.ItemsByID.GetValue(itemIDIndexValue.Value.Key);
                    // Only the six analog-input function sources get special handling; every other
                    // source is read as a 32-bit integer in slot 0 and written as its decimal
                    // text.
                    switch (itemIDIndexValue.Key)
                    {
                        case "eVsTANKAin1Func":
                            converted = file.GetItem("eVsTANKAin1Func").GetInt16Val(0);
                            // Raw values of 6 or more are lowered by one and smaller values pass
                            // unchanged, so 4 stays 4, 6 becomes 5 and 7 becomes 6; raw 5 and raw
                            // 6 both end up as 5.
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        case "eVsTANKAin2Func":
                            converted = file.GetItem("eVsTANKAin2Func").GetInt16Val(0);
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        case "eVsTANKAin3Func":
                            converted = file.GetItem("eVsTANKAin3Func").GetInt16Val(0);
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        case "eVsTANKAin4Func":
                            converted = file.GetItem("eVsTANKAin4Func").GetInt16Val(0);
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        case "eVsTANKAin5Func":
                            converted = file.GetItem("eVsTANKAin5Func").GetInt16Val(0);
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        case "eVsTANKAin6Func":
                            converted = file.GetItem("eVsTANKAin6Func").GetInt16Val(0);
                            index = converted >= 6 ? converted - 1 : converted;
                            value = index.ToString();
                            break;
                        default:
                            // The default case reads element 0 only, so an OBTEREN item holding
                            // several values contributes just its first.
                            value = file.GetItem(itemIDIndexValue.Key).GetInt32Val(0).ToString();
                            break;
                    }
                    // For FLOAT targets the value from the switch is discarded and rebuilt from
                    // the source's integer value with a decimal point inserted, so an analog-input
                    // remap above does not survive if its target is FLOAT.
                    if (item.ValueType == "FLOAT")
                    {
                        OBTERENItem dpConvertSource = file.GetItem(itemIDIndexValue.Key);
                        value = dpConvertSource.GetInt32Val(0).ToString();
                        int offsetFromRight;
                        // The decimal position depends on the runtime type of the source item:
                        // bit, 8-bit and unsigned 16-bit sources carry none, while signed 16-bit
                        // and both 32-bit types supply DecPtLiteral.
                        switch (dpConvertSource)
                        {
                            case OBTERENItemBit:
                                offsetFromRight = 0;
                                break;
                            case OBTERENItemUINT8:
                                offsetFromRight = 0;
                                break;
                            case OBTERENItemSINT8:
                                offsetFromRight = 0;
                                break;
                            case OBTERENItemUINT16:
                                offsetFromRight = 0;
                                break;
                            case OBTERENItemSINT16 decimalSource:
                                offsetFromRight = decimalSource.DecPtLiteral;
                                break;
                            case OBTERENItemUINT32 decimalSource:
                                offsetFromRight = decimalSource.DecPtLiteral;
                                break;
                            case OBTERENItemSINT32 decimalSource:
                                offsetFromRight = decimalSource.DecPtLiteral;
                                break;
                            default:
                                // Any other OBTEREN item type aborts the whole conversion.
                                throw new Exception("Type not found");
                        }

                        // Only a positive offset inserts a point; zero leaves the integer text
                        // unchanged.
                        if (offsetFromRight > 0)
                        {
                            // Left-padding guarantees at least offsetFromRight characters so the
                            // Insert index below is never negative. With offset 2, "5" becomes
                            // "05".
                            value = value.PadLeft(offsetFromRight, '0');
                            // The point goes offsetFromRight characters from the right: "1234"
                            // with offset 2 becomes "12.34", and "05" becomes ".05".
                            value = value.Insert(value.Length - offsetFromRight, ".");
                            if (value.StartsWith("."))
                            {
                                // A leading zero is added when the point ended up first, so ".05"
                                // is written as "0.05".
                                value = value.Insert(0, "0");
                            }
                        }
                    }

                    // The mapped value overwrites only the slot named in the table, leaving the
                    // other slots of an array item with the defaults set in the first pass.
                    item.ActualValue[itemIDIndexValue.Value.Value] = value;
                }
            }
            // These fixed values are written after the mapped ones, so they always win over
            // anything mapped from the OBTEREN file.
            configuration.ItemsByID.GetValue("dpCOM1_StopBits").ActualValue[0] = "1";
            configuration.ItemsByID.GetValue("dpD4B_TANK1TrackDelCon").ActualValue[0] = "1";
            configuration.ItemsByID.GetValue("dpD4B_TANK2TrackDelCon").ActualValue[0] = "1";
            configuration.ItemsByID.GetValue("dpD4B_PrinterOption").ActualValue[0] = "1";
            configuration.ItemsByID.GetValue("apD4B_NumberOfTanks").ActualValue[0] = "2";

            // The returned configuration is the modified clone; the cached D4B template is not the
            // object being changed.
            return configuration;
        }

        /// <summary>
        /// Writes the firmware item header and source for a configuration into
        /// directory/ProductName/ItemMapVersion. The header lines are built first because
        /// BuildHFile fills _enumIndexesByItemID, which BuildCFile reads for decimal-point-by-item
        /// entries and clears at the end; swapping the two calls would make those lookups fail.
        /// Description-length problems are appended to errorList rather than thrown.
        /// </summary>
        public static void WriteItemsCAndHFiles(Configuration configuration, string directory, List<string> errorList)
        {
            List<string> hFileLines = BuildHFile(configuration, directory, errorList);
            List<string> cFileLines = BuildCFile(configuration, directory, errorList);

            // Both line lists are complete before the folder is created, so an exception while
            // building leaves neither file written.
            string newDirectory = Path.Combine(directory, configuration.ProductName, configuration.ItemMapVersion.ToString());
            Directory.CreateDirectory(newDirectory);
            // File names follow the product name, e.g. product "ABC" gives jcABCItems.h and
            // jcABCItems.c, and the source includes the header by exactly that name.
            Write(Path.Combine(newDirectory, $"jc{configuration.ProductName}Items.h"), hFileLines);
            Write(Path.Combine(newDirectory, $"jc{configuration.ProductName}Items.c"), cFileLines);
        }

        /// <summary>
        /// Builds DataTags.csv from every item with a non-zero ModbusAddress, placing each item in
        /// one of five sections: bit items, plain numerics, numerics with a decimal point,
        /// enumerated numerics, and strings. Each section receives its column header line with its
        /// first item, and a TagName already written in any section is reported in errorList and
        /// skipped, so the first item with a given name wins.
        /// </summary>
        public static void WriteDataTagsFile(Configuration configuration, string directory, List<string> errorList)
        {
            // The CSV goes into the same product/version folder used by WriteItemsCAndHFiles.
            string newDirectory = Path.Combine(directory, configuration.ProductName, configuration.ItemMapVersion.ToString());
            Directory.CreateDirectory(newDirectory);
            string filePath = Path.Combine(newDirectory, "DataTags.csv");
            List<string> itemsWritten = new List<string>();
            List<string> fileLines = new List<string>();
            List<string> BitItemLines = new List<string>();
            List<string> AIntegerItemLines = new List<string>();
            List<string> AFloatItemLines = new List<string>();
            List<string> SIntegerItemLines = new List<string>();
            List<string> GeneralStringItemLines = new List<string>();
            bool typeBitWritten = false;
            bool typeAIntWritten = false;
            bool typeAFloatWritten = false;
            bool typeSIntWritten = false;
            bool typeStringWritten = false;
            // Each list starts with its bracketed section marker, so a Count above 1 later means
            // something beyond the marker was added; the marker text is written exactly as given.
            BitItemLines.Add("[Flag.5.2]");
            AIntegerItemLines.Add("[Numeric.0.0]");
            AFloatItemLines.Add("[Numeric.1.0]");
            SIntegerItemLines.Add("[Numeric.6.0]");
            GeneralStringItemLines.Add("[String.0.1]");

            // Items are visited in ItemsByID enumeration order, which decides row order and which
            // of two items sharing a TagName is kept.
            foreach (Item item in configuration.ItemsByID.Values)
            {
                // Items with address 0 are left out of the tag file entirely.
                if(item.ModbusAddress != 0)
                {
                    // Bit items are matched on the text "Bit", unlike the upper-case names used
                    // for the other types, because the comparison is exact.
                    if(item.ValueType == "Bit")
                    {
                        if(!typeBitWritten)
                        {
                            // The column header is added with the first bit item only; the
                            // typeBitWritten flag keeps it from repeating.
                            BitItemLines.Add("Name,Value,Extent,Manipulate,Access,RdMode,Sim,OnWrite,HasSP,Label,Desc,Class,FormType,Format / On,Format / Off,ColType,Color / On,Color / Off,Event1 / Mode,Event2 / Mode,Trigger1 / Mode,Trigger2 / Mode,Sec / Access,Sec / Logging");
                            typeBitWritten = true;
                        }

                        if(!string.IsNullOrEmpty(item.EnumType))
                        {
                            if (!itemsWritten.Contains(item.TagName))
                            {
                                // The address is left-padded with zeros to six digits: 123 becomes
                                // "   123" and then "000123". Extent is Count when above 1 and "0"
                                // otherwise, and arrays also get "Entire Array" in the RdMode
                                // column. The enumeration's entry at position 1 goes to the On
                                // format and position 0 to the Off format, so the enumeration
                                // needs at least two entries or ElementAt throws.
                                BitItemLines.Add($"{item.TagName}, [PLC1.{item.ModbusAddress.ToString().PadLeft(6).Replace(' ', '0')}], {(item.Count > 1 ? item.Count.ToString() : "0")},None,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},{(item.Count > 1 ? "Entire Array,,,No," + item.Description + ",,,Two-State," + configuration.EnumerationsByID.GetValue(item.EnumType).ElementAt(1).Value + "," + configuration.EnumerationsByID.GetValue(item.EnumType).ElementAt(0).Value + ",Two-State,Lime on Black,Red on Black,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object" : ",,,No," + item.Description + ",,,Two-State," + configuration.EnumerationsByID.GetValue(item.EnumType).ElementAt(1).Value + "," + configuration.EnumerationsByID.GetValue(item.EnumType).ElementAt(0).Value + ",Two-State,Lime on Black,Red on Black,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object")}");
                                itemsWritten.Add(item.TagName);
                            }
                            else
                            {
                                // Duplicate names are reported, not written; the earlier row stays
                                // in place.
                                errorList.Add(item.TagName + " used more than once.");
                            }
                        }
                        else
                        {
                            if (!itemsWritten.Contains(item.TagName))
                            {
                                // Non-enumerated bit items use the same layout with the On and Off
                                // format columns left empty.
                                BitItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString().PadLeft(6).Replace(' ', '0')}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},{(item.Count > 1 ? "Entire Array,,,No," + item.Description + ",,,Two-State,,,Two-State,Lime on Black,Red on Black,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object" : ",,,No," + item.Description + ",,,Two-State,,,Two-State,Lime on Black,Red on Black,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object")}");
                                itemsWritten.Add(item.TagName);
                            }
                            else
                            {
                                errorList.Add(item.TagName + " used more than once.");
                            }
                        }
                    }
                    else if(item.ValueType == "STRING")
                    {
                        if(!typeStringWritten)
                        {
                            // String items add their header with the first string item, like the
                            // other sections.
                            GeneralStringItemLines.Add("Name,Value,Extent,Length,Encode,Access,Sim,OnWrite,Label,Desc,Class,FormType,ColType,Color / Color,Sec / Access,Sec / Logging");
                            typeStringWritten = true;
                        }

                        if (!itemsWritten.Contains(item.TagName))
                        {
                            // Here Value is followed by a fixed Extent of "0", and Count (or "0"
                            // when Count is 1) goes into the Length column; the address is written
                            // unpadded.
                            GeneralStringItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],0,{(item.Count > 1 ? item.Count.ToString() : "0")},None,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,,{item.Description},,,General,Fixed,White on Black,Default for Object,Default for Object");
                            itemsWritten.Add(item.TagName);
                        }
                        else
                        {
                            errorList.Add(item.TagName + " used more than once.");
                        }
                    }
                    else
                    {
                        // Enumerated numeric items go to the multi-state section, whose rows carry
                        // their enumeration's entries as data/text column pairs.
                        if(!string.IsNullOrEmpty(item.EnumType))
                        {
                            Dictionary<string, string> maximumEnumeration = new Dictionary<string, string>();

                            // The column count is fixed by the largest enumeration in the whole
                            // configuration, not by the item's own one, so every row of the
                            // section lines up with the single header line written once.
                            int maxEnumSize = configuration.EnumerationsByID.Values.Max(enumeration => enumeration.Count);
                            List<string> enumDataHeaders = new List<string>();

                            for(int ii = 0; ii < maxEnumSize; ii++)
                            {
                                // For a largest enumeration of 4 entries this produces 8 headers,
                                // from "Format List 1 / Data" and "Format List 1 / Text" up to the
                                // pair for list 4.
                                enumDataHeaders.Add("Format List " + (ii + 1) + " / Data");
                                enumDataHeaders.Add("Format List " + (ii + 1) + " / Text");
                            }

                            List<string> enumDataValues = new List<string>();
                            // Pairs each enumeration value with its position. An enumeration
                            // ["Off", "On"] yields 0, Off, 1, On; with a maximum of 4 entries, the
                            // next line then appends 4 empty cells to reach 8.
                            enumDataValues.AddRange(configuration.EnumerationsByID.GetValue(item.EnumType).Values.Select((enumValue, index) => new List<string>() { index.ToString(), enumValue }).SelectMany(enumerationColumnData => enumerationColumnData));
                            // Empty pairs fill the row up to the header's enumeration columns.
                            enumDataValues.AddRange(Enumerable.Repeat(string.Empty, (maxEnumSize * 2) - enumDataValues.Count));

                            string enumColumns = string.Join(",", enumDataHeaders);
                            string enumValues = string.Join(",", enumDataValues);

                            if (!typeSIntWritten)
                            {
                                // The header embeds the enumeration columns computed for the first
                                // enumerated item; that is valid for later rows only because
                                // maxEnumSize is the same for every item.
                                SIntegerItemLines.Add("Name,Value,Extent,Manipulate,TreatAs,Access,ScaleTo,Sim,OnWrite,HasSP,Label,Desc,Class,FormType,Format / Count,Format / Limit,Format / Default,Format / Range," + enumColumns + ",ColType,Event1 / Mode,Event2 / Mode,Trigger1 / Mode,Trigger2 / Mode,QuickPlot / Mode,Sec / Access,Sec / Logging");
                                typeSIntWritten = true;
                            }

                            if (!itemsWritten.Contains(item.TagName))
                            {
                                // Format / Count receives the number of entries in the item's own
                                // enumeration; the padded value pairs follow in the Format List
                                // columns.
                                SIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Default Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Multi-State,{configuration.EnumerationsByID.GetValue(item.EnumType).Count.ToString()},,,Discrete,{enumValues},General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                itemsWritten.Add(item.TagName);
                            }
                            else
                            {
                                errorList.Add(item.TagName + " used more than once.");
                            }
                        }
                        else if(item.DecimalPoint != null)
                        {
                            // This branch handles non-enumerated numeric items whose DecimalPoint
                            // is set, and their header carries the decimal-formatting columns.
                            if(!typeAFloatWritten)
                            {
                                AFloatItemLines.Add("Name,Value,Extent,Manipulate,TreatAs,Access,ScaleTo,Sim,OnWrite,HasSP,Label,Desc,Class,FormType,LimitMin,LimitMax,LimitType,Format / Radix,Format / Signed,Format / Before,Format / After,Format / Leading,Format / Group,Format / Prefix,Format / Units,ColType,Event1 / Mode,Event2 / Mode,Trigger1 / Mode,Trigger2 / Mode,QuickPlot / Mode,Sec / Access,Sec / Logging");
                                typeAFloatWritten = true;
                            }

                            if (!itemsWritten.Contains(item.TagName))
                            {
                                // 32-bit and float items address two registers, marked by the
                                // .REAL or .LONG suffix on the address; the shorter types are
                                // written with the bare address.
                                if (item.ValueType == "FLOAT" || item.ValueType == "SINT32" || item.ValueType == "UINT32")
                                {
                                    if (item.ValueType == "FLOAT")
                                    {
                                        // Float rows use Floating Point; the After column receives
                                        // the decimal point value and Before is fixed at 5.
                                        AFloatItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.REAL],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Floating Point,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Numeric,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,Decimal,Soft Sign,5,{item.DecimalPoint.Value.ToString()},Spaces,No,,,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else if (item.ValueType == "SINT32")
                                    {
                                        AFloatItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.LONG],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Signed Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Numeric,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,Decimal,Soft Sign,5,{item.DecimalPoint.Value.ToString()},Spaces,No,,,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else
                                    {
                                        AFloatItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.LONG],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Unsigned Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Numeric,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,Decimal,Soft Sign,5,{item.DecimalPoint.Value.ToString()},Spaces,No,,,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                }
                                else
                                {
                                    // Only SINT16 and SINT8 are written as signed here; every
                                    // other remaining type, including UINT8 and UINT16, is written
                                    // as unsigned.
                                    if (item.ValueType == "SINT16" || item.ValueType == "SINT8")
                                    {
                                        AFloatItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Signed Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Numeric,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,Decimal,Soft Sign,5,{item.DecimalPoint.Value.ToString()},Spaces,No,,,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else
                                    {
                                        AFloatItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Unsigned Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},Do Not Scale,,,No,{item.Description},,,Numeric,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,Decimal,Soft Sign,5,{item.DecimalPoint.Value.ToString()},Spaces,No,,,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                }

                                itemsWritten.Add(item.TagName);
                            }
                            else
                            {
                                errorList.Add(item.TagName + " used more than once.");
                            }
                        }
                        else
                        {
                            // Numeric items with neither an enumeration nor a decimal point land
                            // in the plain integer section, whose header has an extra RdMode
                            // column, hence the doubled comma after Access in these rows.
                            if (!typeAIntWritten)
                            {
                                AIntegerItemLines.Add("Name,Value,Extent,Manipulate,TreatAs,Access,RdMode,ScaleTo,Sim,OnWrite,HasSP,Label,Desc,Class,FormType,LimitMin,LimitMax,LimitType,ColType,Event1 / Mode,Event2 / Mode,Trigger1 / Mode,Trigger2 / Mode,QuickPlot / Mode,Sec / Access,Sec / Logging");
                                typeAIntWritten = true;
                            }

                            if (!itemsWritten.Contains(item.TagName))
                            {
                                // The same type split as in the decimal-point section decides the
                                // address suffix and the TreatAs text.
                                if (item.ValueType == "FLOAT" || item.ValueType == "SINT32" || item.ValueType == "UINT32")
                                {
                                    if (item.ValueType == "FLOAT")
                                    {
                                        AIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.REAL],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Floating Point,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,Do Not Scale,,,No,{item.Description},,,General,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else if (item.ValueType == "SINT32")
                                    {
                                        AIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.LONG],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Signed Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,Do Not Scale,,,No,{item.Description},,,General,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else
                                    {
                                        AIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}.LONG],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Unsigned Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,Do Not Scale,,,No,{item.Description},,,General,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                }
                                else
                                {
                                    if (item.ValueType == "SINT16" || item.ValueType == "SINT8")
                                    {
                                        AIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Signed Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,Do Not Scale,,,No,{item.Description},,,General,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                    else
                                    {
                                        AIntegerItemLines.Add($"{item.TagName},[PLC1.{item.ModbusAddress.ToString()}],{(item.Count > 1 ? item.Count.ToString() : "0")},None,Unsigned Integer,{(item.SecurityFlags.ReadOnlyModbus ? "Read Only" : "Read and Write")},,Do Not Scale,,,No,{item.Description},,,General,{item.Limits.Minimum},{item.Limits.Maximum},Automatic,General,Disabled,Disabled,Disabled,Disabled,Disabled,Default for Object,Default for Object");
                                    }
                                }
                                // The name is recorded only after a row was added, so a later
                                // duplicate goes to errorList.
                                itemsWritten.Add(item.TagName);
                            }
                            else
                            {
                                errorList.Add(item.TagName + " used more than once.");
                            }
                        }
                    }
                }
            }

            // Two empty lines precede every section slot, even when the section is omitted, so the
            // file always contains these ten blank lines and the sections appear in a fixed order:
            // bits, plain numerics, decimal numerics, enumerated numerics, strings.
            fileLines.Add("");
            fileLines.Add("");
            // A section is written only if something beyond its marker was added; a header added
            // with a first item that was then rejected as a duplicate still counts.
            if(BitItemLines.Count > 1)
            {
                fileLines.AddRange(BitItemLines);
            }
            fileLines.Add("");
            fileLines.Add("");
            if(AIntegerItemLines.Count > 1)
            {
                fileLines.AddRange(AIntegerItemLines);
            }
            fileLines.Add("");
            fileLines.Add("");
            if(AFloatItemLines.Count > 1)
            {
                fileLines.AddRange(AFloatItemLines);
            }
            fileLines.Add("");
            fileLines.Add("");
            if(SIntegerItemLines.Count > 1)
            {
                fileLines.AddRange(SIntegerItemLines);
            }
            fileLines.Add("");
            fileLines.Add("");
            if(GeneralStringItemLines.Count > 1)
            {
                fileLines.AddRange(GeneralStringItemLines);
            }

            // Write replaces any existing DataTags.csv in that folder.
            Write(filePath, fileLines);
        }

        /// <summary>
        /// Each SaveAs overload writes one history list to a new workbook with a single sheet named
        /// after the history type, and saves it under fileName; the overload is chosen by the
        /// element type of the list. In this sheet headers start in column 2, so column 1 stays
        /// empty.
        /// </summary>
        public static void SaveAs(List<AlarmHistory> alarmHistories, string fileName = "AlarmHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet alarmHistoryWorksheet = workbook.Worksheets.Add("AlarmHistory");

            // Add worksheet headers.
            alarmHistoryWorksheet.Cell(1, 2).Value = "Timestamp";
            alarmHistoryWorksheet.Cell(1, 3).Value = "Unit Name";
            alarmHistoryWorksheet.Cell(1, 4).Value = "Type";
            alarmHistoryWorksheet.Cell(1, 5).Value = "State";
            alarmHistoryWorksheet.Cell(1, 6).Value = "Message";
            alarmHistoryWorksheet.Cell(1, 7).Value = "Value";
            alarmHistoryWorksheet.Cell(1, 8).Value = "Units";

            // Add data.
            foreach (var itemIndexKeyValue in alarmHistories.Select((value, index) => (alarmHistory: value, index)))
            {
                // Row 1 holds the headers, so list position n lands on row n + 2; the first alarm
                // is row 2.
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.alarmHistory.Date.ToString();
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.alarmHistory.UnitName;
                // The alarm type is written as its description text rather than its numeric value.
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.alarmHistory.AlarmType.GetDescription();
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.alarmHistory.StateMessage;
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 6).Value = itemIndexKeyValue.alarmHistory.Message;
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 7).Value = itemIndexKeyValue.alarmHistory.Value;
                alarmHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 8).Value = itemIndexKeyValue.alarmHistory.Units;
            }

            // Make pretty.
            alarmHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Blowdown headers start in column 1, unlike the alarm sheet.
        /// </summary>
        public static void SaveAs(List<BlowdownHistory> blowdownHistories, string fileName = "BlowdownHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet blowdownHistoryWorksheet = workbook.Worksheets.Add("BlowdownHistory");

            // Add worksheet headers.
            blowdownHistoryWorksheet.Cell(1, 1).Value = "Timestamp";
            blowdownHistoryWorksheet.Cell(1, 2).Value = "ID";
            blowdownHistoryWorksheet.Cell(1, 3).Value = "Blowdown Name";

            // Add data.
            foreach (var itemIndexKeyValue in blowdownHistories.Select((value, index) => (blowdownHistory: value, index)))
            {
                // Dates are written as DateTime.ToString() text, so their format follows the
                // current culture and the cells hold text, not Excel dates.
                blowdownHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.blowdownHistory.Date.ToString();
                blowdownHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.blowdownHistory.ID;
                blowdownHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.blowdownHistory.BlowdownName;
            }

            // Make pretty.
            blowdownHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Calibration rows start in column 2 and skip column 8: neither a header nor a value is
        /// written there, so the columns from New Source Detected onward begin at column 9.
        /// </summary>
        public static void SaveAs(List<CalibrationHistory> calibrationHistories, string fileName = "CalibrationHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet calibrationHistoryWorksheet = workbook.Worksheets.Add("CalibrationHistory");

            // Add worksheet headers.
            calibrationHistoryWorksheet.Cell(1, 2).Value = "Name";
            calibrationHistoryWorksheet.Cell(1, 3).Value = "Timestamp";
            calibrationHistoryWorksheet.Cell(1, 4).Value = "Auto Range Message";
            calibrationHistoryWorksheet.Cell(1, 5).Value = "Calibration Message";
            calibrationHistoryWorksheet.Cell(1, 6).Value = "Opacity Before";
            calibrationHistoryWorksheet.Cell(1, 7).Value = "Opacity After";
            calibrationHistoryWorksheet.Cell(1, 9).Value = "New Source Detected";
            calibrationHistoryWorksheet.Cell(1, 10).Value = "New Source Step";
            calibrationHistoryWorksheet.Cell(1, 11).Value = "New Source Gain";
            calibrationHistoryWorksheet.Cell(1, 12).Value = "Clear Stack Milliamps";
            calibrationHistoryWorksheet.Cell(1, 13).Value = "Opaque Stack Milliamps";
            calibrationHistoryWorksheet.Cell(1, 14).Value = "Fan Starts Since Last Calibration";

            // Add data.
            foreach (var itemIndexKeyValue in calibrationHistories.Select((value, index) => (calibrationHistory: value, index)))
            {
                // Unit name comes before the timestamp in this sheet, the reverse of the alarm
                // sheet's order.
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.calibrationHistory.UnitName;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.calibrationHistory.Date.ToString();
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.calibrationHistory.AutoRangeMessage;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.calibrationHistory.CalibrationMessage;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 6).Value = itemIndexKeyValue.calibrationHistory.OpacityBefore;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 7).Value = itemIndexKeyValue.calibrationHistory.OpacityAfter;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 9).Value = itemIndexKeyValue.calibrationHistory.NewSourceDetected;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 10).Value = itemIndexKeyValue.calibrationHistory.NewSourceStep;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 11).Value = itemIndexKeyValue.calibrationHistory.NewSourceGain;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 12).Value = itemIndexKeyValue.calibrationHistory.ClearStackMilliamps;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 13).Value = itemIndexKeyValue.calibrationHistory.OpaqueStackMilliamps;
                calibrationHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 14).Value = itemIndexKeyValue.calibrationHistory.FanStartsSinceLastCalibration;
            }

            // Make pretty.
            calibrationHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Daily and weekly consumption sheets share one five-column layout: tank ID, tank name,
        /// timestamp, value, units.
        /// </summary>
        public static void SaveAs(List<DailyConsumptionHistory> dailyConsumptionHistories, string fileName = "DailyConsumptionHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet dailyConsumptionHistoryWorksheet = workbook.Worksheets.Add("DailyConsumptionHistory");

            // Add worksheet headers.
            dailyConsumptionHistoryWorksheet.Cell(1, 1).Value = "Tank ID";
            dailyConsumptionHistoryWorksheet.Cell(1, 2).Value = "Tank Name";
            dailyConsumptionHistoryWorksheet.Cell(1, 3).Value = "Timestamp";
            dailyConsumptionHistoryWorksheet.Cell(1, 4).Value = "Value";
            dailyConsumptionHistoryWorksheet.Cell(1, 5).Value = "Units";

            // Add data.
            foreach (var itemIndexKeyValue in dailyConsumptionHistories.Select((value, index) => (dailyConsumptionHistory: value, index)))
            {
                // Position n in the list goes to row n + 2, with values placed in columns 1 to 5
                // in header order.
                dailyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.dailyConsumptionHistory.TankID;
                dailyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.dailyConsumptionHistory.TankName;
                dailyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.dailyConsumptionHistory.Date.ToString();
                dailyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.dailyConsumptionHistory.Value;
                dailyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.dailyConsumptionHistory.Units;
            }

            // Make pretty.
            dailyConsumptionHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Same five-column layout as the daily sheet, under its own sheet name.
        /// </summary>
        public static void SaveAs(List<WeeklyConsumptionHistory> weeklyConsumptionHistories, string fileName = "WeeklyConsumptionHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet weeklyConsumptionHistoryWorksheet = workbook.Worksheets.Add("WeeklyConsumptionHistory");

            // Add worksheet headers.
            weeklyConsumptionHistoryWorksheet.Cell(1, 1).Value = "Tank ID";
            weeklyConsumptionHistoryWorksheet.Cell(1, 2).Value = "Tank Name";
            weeklyConsumptionHistoryWorksheet.Cell(1, 3).Value = "Timestamp";
            weeklyConsumptionHistoryWorksheet.Cell(1, 4).Value = "Value";
            weeklyConsumptionHistoryWorksheet.Cell(1, 5).Value = "Units";

            // Add data.
            foreach (var itemIndexKeyValue in weeklyConsumptionHistories.Select((value, index) => (weeklyConsumptionHistory: value, index)))
            {
                weeklyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.weeklyConsumptionHistory.TankID;
                weeklyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.weeklyConsumptionHistory.TankName;
                weeklyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.weeklyConsumptionHistory.Date.ToString();
                weeklyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.weeklyConsumptionHistory.Value;
                weeklyConsumptionHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.weeklyConsumptionHistory.Units;
            }

            // Make pretty.
            weeklyConsumptionHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Cycle rows hold timestamp, zone, result message, cycle number and cycle time in seconds.
        /// </summary>
        public static void SaveAs(List<CycleHistory> cycleHistories, string fileName = "CycleHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet cycleHistoryWorksheet = workbook.Worksheets.Add("CycleHistory");

            // Add worksheet headers.
            cycleHistoryWorksheet.Cell(1, 1).Value = "Timestamp";
            cycleHistoryWorksheet.Cell(1, 2).Value = "Zone";
            cycleHistoryWorksheet.Cell(1, 3).Value = "Cycle Result";
            cycleHistoryWorksheet.Cell(1, 4).Value = "Cycle Number";
            cycleHistoryWorksheet.Cell(1, 5).Value = "Cycle Time in Seconds";

            // Add data.
            foreach (var itemIndexKeyValue in cycleHistories.Select((value, index) => (cycleHistory: value, index)))
            {
                cycleHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.cycleHistory.Date.ToString();
                cycleHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.cycleHistory.Zone;
                cycleHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.cycleHistory.CycleResultMessage;
                cycleHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.cycleHistory.CycleNumber;
                cycleHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.cycleHistory.CycleSeconds;
            }

            // Make pretty.
            cycleHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Delivery rows use the same tank, timestamp, value and units layout as the consumption
        /// sheets.
        /// </summary>
        public static void SaveAs(List<DeliveryHistory> deliveryHistories, string fileName = "DeliveryHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet deliveryHistoryWorksheet = workbook.Worksheets.Add("DeliveryHistory");

            // Add worksheet headers.
            deliveryHistoryWorksheet.Cell(1, 1).Value = "Tank ID";
            deliveryHistoryWorksheet.Cell(1, 2).Value = "Tank Name";
            deliveryHistoryWorksheet.Cell(1, 3).Value = "Timestamp";
            deliveryHistoryWorksheet.Cell(1, 4).Value = "Value";
            deliveryHistoryWorksheet.Cell(1, 5).Value = "Units";

            // Add data.
            foreach (var itemIndexKeyValue in deliveryHistories.Select((value, index) => (deliveryHistory: value, index)))
            {
                deliveryHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.deliveryHistory.TankID;
                deliveryHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2).Value = itemIndexKeyValue.deliveryHistory.TankName;
                deliveryHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3).Value = itemIndexKeyValue.deliveryHistory.Date.ToString();
                deliveryHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 4).Value = itemIndexKeyValue.deliveryHistory.Value;
                deliveryHistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 5).Value = itemIndexKeyValue.deliveryHistory.Units;
            }

            // Make pretty.
            deliveryHistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Builds a main sheet with one row per test plus one detail sheet per test listing its
        /// channels, linked both ways by hyperlinks. Result column headers come from the most
        /// recent test's channel names, so results line up with those headers only when every test
        /// lists its channels in the same order.
        /// </summary>
        public static void SaveAs(List<HDA2TestHistory> HDA2TestHistories, string fileName = "HD-A2TestHistory")
        {
            XLWorkbook workbook = new();

            IXLWorksheet HDA2HistoryWorksheet = workbook.Worksheets.Add("HD-A2TestHistory");

            // The latest test is found by date; OrderByDescending(...).First() throws
            // InvalidOperationException on an empty list.
            List<HDA2TestHistoryChannel> latestChannelData = HDA2TestHistories.OrderByDescending(history => history.Date).First().ChannelData;
            // Add main worksheet headers.
            HDA2HistoryWorksheet.Cell(1, 1).Value = "TimeStamp";
            HDA2HistoryWorksheet.Cell(1, 2).Value = "Channel Data";
            // Columns 3 to 10 take the names of the latest test's first eight channels;
            // Skip(n).First() throws when that test has fewer than eight channels.
            HDA2HistoryWorksheet.Cell(1, 3).Value = latestChannelData.Skip(0).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 4).Value = latestChannelData.Skip(1).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 5).Value = latestChannelData.Skip(2).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 6).Value = latestChannelData.Skip(3).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 7).Value = latestChannelData.Skip(4).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 8).Value = latestChannelData.Skip(5).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 9).Value = latestChannelData.Skip(6).First().ChannelName + " Result";
            HDA2HistoryWorksheet.Cell(1, 10).Value = latestChannelData.Skip(7).First().ChannelName + " Result";

            // Add tank worksheet headers and worksheet creation and apply results to the main worksheet.
            foreach (var itemIndexKeyValue in HDA2TestHistories.Select((value, index) => (HDA2TestHistory: value, index)))
            {
                // Holds each channel's result text so the same string goes to both the detail
                // sheet and the main row.
                string targetCellData = string.Empty;
                HDA2HistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 1).Value = itemIndexKeyValue.HDA2TestHistory.Date.ToString();
                // Detail sheets are named by list position, e.g. the first test gets
                // "ChannelData-0", which keeps names unique within the workbook whatever the dates
                // are.
                IXLWorksheet tankWorksheet = workbook.Worksheets.Add($"ChannelData-{itemIndexKeyValue.index}");
                tankWorksheet.Cell(1, 1).Value = "ID";
                tankWorksheet.Cell(1, 2).Value = "Name";
                tankWorksheet.Cell(1, 3).Value = "Tank Select";
                // Tracks the last channel position written so the return link can be placed after
                // it.
                int index = 0;
                foreach (var channelDataIndexAndValue in itemIndexKeyValue.HDA2TestHistory.ChannelData.Select((channelData, index) => (channelData: channelData, index)))
                {
                    index = channelDataIndexAndValue.index;
                    tankWorksheet.Cell(1 + index + 1, 1).Value = channelDataIndexAndValue.channelData.ChannelID;
                    tankWorksheet.Cell(1 + index + 1, 2).Value = channelDataIndexAndValue.channelData.ChannelName;
                    tankWorksheet.Cell(1 + index + 1, 3).Value = channelDataIndexAndValue.channelData.ChannelTankSelect.GetDescription();
                    targetCellData = channelDataIndexAndValue.channelData.Result.GetDescription();
                    tankWorksheet.Cell(1 + index + 1, 4).Value = targetCellData;
                    // Channel n's result goes to main-sheet column 3 + n, under the header taken
                    // from the latest test's channel n.
                    HDA2HistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 3 + index).Value = targetCellData;
                }
                // The link row sits one below the last channel row: with 8 channels the last index
                // is 7, index becomes 8, and the link lands on row 10. With no channels index
                // stays 0, so the link lands on row 3 and row 2 stays empty.
                index += 1;
                var backToMainTableCell = tankWorksheet.Cell(1 + index + 1, 1);
                backToMainTableCell.Value = "Back To Main Table";
                // The hyperlink target is an in-workbook reference of the form "Sheet!A1",
                // pointing back at the main sheet's first cell.
                backToMainTableCell.SetHyperlink(new XLHyperlink($"{HDA2HistoryWorksheet.Name}!A1"));
                tankWorksheet.Columns().AdjustToContents();
                var viewCell = HDA2HistoryWorksheet.Cell(1 + itemIndexKeyValue.index + 1, 2);
                viewCell.Value = "View Data";
                // The View Data cell in column 2 of the main row links to this test's detail
                // sheet.
                viewCell.SetHyperlink(new XLHyperlink($"ChannelData-{itemIndexKeyValue.index}!A1"));
            }

            // Make pretty.
            HDA2HistoryWorksheet.Columns().AdjustToContents();

            // Save workbook.
            workbook.SaveAs(fileName);
        }

        /// <summary>
        /// Writes the configuration in the line format LoadJCD2File reads, replacing any existing
        /// file of that name.
        /// </summary>
        public static void SaveAs(Configuration configuration, string fileName = "Configuration")
        {
            Write(fileName, BuildJCD2File(configuration));
        }

        /// <summary>
        /// Writes arbitrary lines as-is, one list entry per line.
        /// </summary>
        public static void SaveAs(List<string> lines, string fileName)
        {
            Write(fileName, lines);
        }

        /// <summary>
        /// Saves by writing a temporary file beside the target and then swapping it in, so a
        /// failure while writing leaves the existing file unchanged.
        /// </summary>
        public static void Save(Configuration configuration, string fileName)
        {
            List<string> lines = BuildJCD2File(configuration);
            // The temporary name is the target name plus ".tmp", so it lands in the same folder as
            // the target.
            string tempFileName = fileName + ".tmp";
            Write(tempFileName, lines);
            // File.Replace needs fileName to exist already and throws FileNotFoundException
            // otherwise, so this path only updates existing files; new files go through SaveAs.
            // The null argument means no backup copy is kept.
            File.Replace(tempFileName, fileName, null);
        }

        /// <summary>
        /// Produces the text form read back by LoadJCD2File: six header lines that each start with
        /// '#', then one line per distinct item in group-map order as "ID, v1, v2, ...".
        /// </summary>
        private static List<string> BuildJCD2File(Configuration configuration)
        {
            List<string> lines = new List<string>();
            // LoadJCD2File takes the text after the first ':' of this line and splits it on '.',
            // so product "ABC" with version 3 must appear as "##JCFileVersion:ABC.3".
            lines.Add($"##JCFileVersion:{configuration.ProductName}.{configuration.ItemMapVersion}");
            lines.Add("#unit:");
            lines.Add("#name:");
            lines.Add("#location:");
            lines.Add("#comment:");
            // The date line contains ':' from the time, which is harmless because only the first
            // line is parsed for version data.
            lines.Add("#date:" + DateTime.Now.ToString());

            // The file needs defs to be sorted by map order.

            List<KeyValuePair<Group, Item>> itemByGroupKeyValuePairs = configuration.GroupsTree.Roots.SelectMany(root => configuration.GroupsTree.BuildItemMapRoot(new List<string>() { root.Name }).ToList()).ToList();

            // Items shared by several groups appear once per group in the map; GroupBy keeps
            // groups in order of first appearance, so taking each group's first entry drops the
            // repeats while preserving map order.
            List<Item> items = itemByGroupKeyValuePairs.GroupBy(itemByGroup => itemByGroup.Value.ID).Select(itemByGroupGrouped => itemByGroupGrouped.First().Value).ToList();

            foreach (Item item in items)
            {
                List<string> itemData = new() { item.ID };
                if (item.ValueType == "STRING")
                {
                    // Single requires a string item to hold exactly one value and throws
                    // otherwise.
                    itemData.Add(item.ActualValue.Single());
                }
                else
                {
                    if (!string.IsNullOrEmpty(item.EnumType))
                    {
                        IEnumerable<string> enumerationKeys = configuration.GetEnumeration(item).Keys;
                        // Stored index strings are turned back into enumeration keys: with keys
                        // [Off, On], "1" becomes "On". A value outside the key range, such as the
                        // "-1" LoadJCD2File stores for an unknown key, makes ElementAt throw.
                        IEnumerable<string> values = item.ActualValue.Select(value => enumerationKeys.ElementAt(Convert.ToInt32(value)));
                        itemData.Add(string.Join(", ", values));
                    }
                    else
                    {
                        // Plain values are joined with ", ", the separator LoadJCD2File splits on.
                        itemData.Add(string.Join(", ", item.ActualValue));
                    }
                }

                // The ID and the already joined values form one line, e.g. "apX, 1, 2".
                lines.Add(string.Join(", ", itemData));
            }

            return lines;
        }

        /// <summary>
        /// Produces the firmware header: count defines, array-size defines, enum typedefs for
        /// enumerations and for the six item partitions, hook prototypes and extern string-table
        /// declarations. As a side effect it records each item's enum position in
        /// _enumIndexesByItemID for BuildCFile, which is why it has to run before BuildCFile.
        /// </summary>
        private static List<string> BuildHFile(Configuration configuration, string directory, List<string> errorList)
        {
            List<string> hFileLines = new List<string>();
            // The whole header sits inside a product-specific #if and an include guard, closed by
            // the two #endif lines at the end.
            hFileLines.Add($"#if JC{configuration.ProductName}");
            hFileLines.Add($"#ifndef _JC{configuration.ProductName}ITEMS_H_");
            hFileLines.Add($"#define _JC{configuration.ProductName}ITEMS_H_");
            hFileLines.Add("");
            hFileLines.Add("#include \"utilities.h\"");
            hFileLines.Add("");
            hFileLines.Add($"#define MODEL_ID {configuration.ModelID.ToString()}");
            hFileLines.Add($"#define MODEL_ITEM_MAP_VERSION {configuration.ItemMapVersion.ToString()}");
            hFileLines.Add("");
            // Array items get a COUNT define named from the upper-cased ID, e.g. item "apX" with
            // Count 4 gives "#define APX_COUNT 4".
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.Count > 1).Select(item => $"#define {item.ID.ToUpper()}_COUNT {item.Count}"));

            // Items are split six ways: analog (any type other than Bit and STRING), discrete
            // (Bit) and string, each as param (IsPersistent) or var. Each partition's define
            // counts its items and sums their Counts for the array size; BuildCFile emits exactly
            // these partitions as its six tables.
            List<Item> analogItemDefs = configuration.ItemsByID.Values.Where(item => item.ValueType != "Bit" && item.ValueType != "STRING" && item.IsPersistent).ToList();
            hFileLines.Add("#define NUM_ANALOG_PARAM_ITEM_DEFS " + analogItemDefs.Count.ToString());
            hFileLines.Add("#define ANALOG_PARAM_ARRAY_SIZE " + analogItemDefs.Sum(item => item.Count).ToString());
            hFileLines.Add("");

            List<Item> discreteItemDefs = configuration.ItemsByID.Values.Where(item => item.ValueType == "Bit" && item.IsPersistent).ToList();
            hFileLines.Add("#define NUM_DISCRETE_PARAM_ITEM_DEFS " + discreteItemDefs.Count.ToString());
            hFileLines.Add("#define DISCRETE_PARAM_TOTAL_NUM_BITS " + discreteItemDefs.Sum(item => item.Count).ToString());
            // The emitted byte count is total bits / 8 + 1; 16 bits give 3 and 7 bits give 1.
            hFileLines.Add("#define DISCRETE_PARAM_ARRAY_SIZE (DISCRETE_PARAM_TOTAL_NUM_BITS / 8) + 1");
            hFileLines.Add("");

            List<Item> stringItemDefs = configuration.ItemsByID.Values.Where(item => item.ValueType == "STRING" && item.IsPersistent).ToList();
            hFileLines.Add("#define NUM_STRING_PARAM_ITEM_DEFS " + stringItemDefs.Count.ToString());
            hFileLines.Add("#define STRING_PARAM_ARRAY_SIZE " + stringItemDefs.Sum(item => item.Count).ToString());
            hFileLines.Add("");

            List<Item> analogItemVars = configuration.ItemsByID.Values.Where(item => item.ValueType != "Bit" && item.ValueType != "STRING" && item.IsPersistent == false).ToList();
            hFileLines.Add("#define NUM_ANALOG_VAR_ITEM_DEFS " + analogItemVars.Count.ToString());
            hFileLines.Add("#define ANALOG_VAR_ARRAY_SIZE " + analogItemVars.Sum(item => item.Count).ToString());
            hFileLines.Add("");

            List<Item> discreteItemVars = configuration.ItemsByID.Values.Where(item => item.ValueType == "Bit" && item.IsPersistent == false).ToList();
            hFileLines.Add("#define NUM_DISCRETE_VAR_ITEM_DEFS " + discreteItemVars.Count.ToString());
            hFileLines.Add("#define DISCRETE_VAR_TOTAL_NUM_BITS " + discreteItemVars.Sum(item => item.Count).ToString());
            hFileLines.Add("#define DISCRETE_VAR_ARRAY_SIZE (DISCRETE_VAR_TOTAL_NUM_BITS / 8) + 1");
            hFileLines.Add("");

            List<Item> stringItemVars = configuration.ItemsByID.Values.Where(item => item.ValueType == "STRING" && item.IsPersistent == false).ToList();
            hFileLines.Add("#define NUM_STRING_VAR_ITEM_DEFS " + stringItemVars.Count.ToString());
            hFileLines.Add("#define STRING_VAR_ARRAY_SIZE " + stringItemVars.Sum(item => item.Count).ToString());
            hFileLines.Add("");

            // These two counts use the same filters as the row loops for ModbusRegisters and
            // ModbusCoils in BuildCFile, so the declared array sizes match the rows written.
            hFileLines.Add("#define NUM_MODBUS_REGISTER_ITEMS " + configuration.ItemsByID.Values.Where(item => item.ModbusAddress != 0 && item.ValueType != "Bit").ToList().Count.ToString());
            hFileLines.Add("#define NUM_MODBUS_COIL_ITEMS " + configuration.ItemsByID.Values.Where(item => item.ModbusAddress != 0 && item.ValueType == "Bit").ToList().Count.ToString());
            // WriteAllLines adds its own line break, so this entry yields an extra blank line.
            hFileLines.Add("\n");

            // Each enumeration becomes a C enum whose members take implicit values from 0, so
            // member n matches the index string stored in ActualValue.
            foreach (KeyValuePair<string, Dictionary<string, string>> keyValuePair in configuration.EnumerationsByID)
            {
                hFileLines.Add("typedef enum");
                hFileLines.Add("{");
                // Member names drop the first two characters and the last character of the
                // enumeration ID, then add "e" and the entry key: ID "teXyzs" with key "On" gives
                // "eXyzOn". An ID shorter than three characters makes Substring throw.
                hFileLines.AddRange(keyValuePair.Value.Select(enumKeyValues => $"    e{keyValuePair.Key.Substring(2, keyValuePair.Key.Length - 2 - 1)}{enumKeyValues.Key},"));
                hFileLines.Add("} " + keyValuePair.Key + ";");
            }

            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            // The Select runs while AddRange enumerates it, and each call records the item's
            // position within this partition into _enumIndexesByItemID; that position is the
            // implicit value of its C enum member.
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType != "Bit" && item.ValueType != "STRING" && item.IsPersistent == false).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teAnalogVarItems;");
            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            // Positions restart at 0 for each partition, so the stored index is relative to the
            // item's own enum, not global.
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType == "Bit" && item.IsPersistent == false).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teDiscreteVarItems;");
            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType == "STRING" && item.IsPersistent == false).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teStringVarItems;");
            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            // Items are listed in ItemsByID order here and in BuildCFile's loops, so enum
            // positions and table rows follow the same order.
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType != "Bit" && item.ValueType != "STRING" && item.IsPersistent == true).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teAnalogParamItems;");
            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType == "Bit" && item.IsPersistent == true).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teDiscreteParamItems;");
            hFileLines.Add("");
            hFileLines.Add("typedef enum");
            hFileLines.Add("{");
            hFileLines.AddRange(configuration.ItemsByID.Values.Where(item => item.ValueType == "STRING" && item.IsPersistent == true).Select((item, index) => { _enumIndexesByItemID.Add(item.ID, index); return $"    {item.ID},"; }));
            hFileLines.Add("} teStringParamItems;");
            hFileLines.Add("");


            // Data Hooks

            hFileLines.AddRange(configuration.ItemsByID.Values.DistinctBy(item => item.FirmwareWriteHookFunction).Select(item => "uint8_t " + item.FirmwareWriteHookFunction + "(tsHMIItemHandle *Handle);"));
            // The write-hook prototypes added just before this line come one per distinct
            // FirmwareWriteHookFunction name, so items that share a hook produce a single
            // declaration.
            hFileLines.Add("");

            // Rule Hooks
            hFileLines.AddRange(configuration.ItemsByID.Values.DistinctBy(item => item.FirmwareRule.Name).Select(item => "uint8_t " + item.FirmwareRule.Name + "(tsHMIItemHandle *Handle);"));
            // Rule prototypes just above follow the same rule, one per distinct FirmwareRule name.
            hFileLines.Add("");

            // One extern per enumeration, matching the string tables BuildCFile defines with the
            // same "{ID}Strings" names.
            hFileLines.AddRange(configuration.EnumerationsByID.Keys.Select(key => $"extern const char* {key}Strings[];"));
            hFileLines.Add("#endif");
            hFileLines.Add("#endif");

            return hFileLines;
        }

        /// <summary>
        /// Produces the firmware source: six item-definition tables in the order analog param,
        /// discrete param, string param, analog var, discrete var, string var, then one string
        /// table per enumeration and the two Modbus lookup tables. Each table's rows carry a
        /// running offset that restarts at 0 per table and advances by each item's Count. It ends
        /// by clearing _enumIndexesByItemID, which BuildHFile must have filled.
        /// </summary>
        private static List<string> BuildCFile(Configuration configuration, string directory, List<string> errorList)
        {
            List<string> cFileLines = new List<string>();
            cFileLines.Add("#include \"build.h\"");
            cFileLines.Add("");
            cFileLines.Add($"#if JC{configuration.ProductName}");
            cFileLines.Add("#include \"items.h\"");
            cFileLines.Add("#include \"jc" + configuration.ProductName + "Items.h\"");
            cFileLines.Add("#include <float.h>");
            cFileLines.Add("");
            cFileLines.Add("const tsItemDefAnalog AnalogParamItemDef[NUM_ANALOG_PARAM_ITEM_DEFS] =");
            cFileLines.Add("{");
            // Rows record bitArrayOffset before it grows, so Counts 1, 4 and 2 give offsets 0, 1
            // and 5, and the table's total equals the array-size define in the header.
            int bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                // This pass visits every analog item, param or var, for the description check;
                // only persistent ones produce rows here.
                if (item.ValueType != "Bit" && item.ValueType != "STRING")
                {
                    string adjustedDescription = item.Description;

                    // Descriptions are limited to 31 characters; a longer one is cut and reported.
                    // Because the param and var passes both check every item of their kind, a long
                    // description is reported once in each pass.
                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }

                    // In this analog-param pass the escaped \0 is appended even after truncation,
                    // so a 40-character description becomes its first 31 characters followed by \0
                    // in the generated literal; the other five tables append it only when no
                    // truncation happened.
                    adjustedDescription += "\\0";

                    if (item.IsPersistent)
                    {
                        // The register offset is derived from the address text: a leading '4' is
                        // dropped and the rest parsed, so 40012 gives 12. Any address not starting
                        // with '4', including 0, gives offset 0.
                        string modbusAddress = item.ModbusAddress.ToString();
                        int holdingRegOffset = 0;
                        if (modbusAddress.First() == '4')
                        {
                            modbusAddress = modbusAddress.Substring(1, modbusAddress.Length - 1);
                            holdingRegOffset = Convert.ToInt32(modbusAddress);
                        }

                        // Only these six analog type names produce a row; each block differs only
                        // in the type enum name passed to GenerateTypeString.
                        if (item.ValueType == "UINT8")
                        {
                            string itemType = "eItemTypeU8";
                            // Row layout: a braced header of ID, parameter number, offset, Count,
                            // security level, register offset, 0, packed security flags, rule and
                            // write hook and quoted description; then the type, minimum, maximum
                            // and default as designated initializers such as "{.U32 = 100}"; then
                            // decimal point type and value, 0 for param tables, and for Item-type
                            // decimal points the item's enum position from BuildHFile, else 0.
                            // DecimalPoint is read without a null check, so every analog item
                            // reaching here needs one.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "UINT16")
                        {
                            string itemType = "eItemTypeU16";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "UINT32")
                        {
                            string itemType = "eItemTypeU32";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT8")
                        {
                            string itemType = "eItemTypeS8";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT16")
                        {
                            string itemType = "eItemTypeS16";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT32")
                        {
                            string itemType = "eItemTypeS32";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "FLOAT")
                        {
                            string itemType = "eItemTypeFLOAT";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",0," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }
            // Each table is closed and followed by entries containing "\n", which WriteAllLines
            // turns into extra blank lines.
            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("\n");
            cFileLines.Add("const tsItemDefDiscrete DiscreteParamItemDef[NUM_DISCRETE_PARAM_ITEM_DEFS] =");
            cFileLines.Add("{");
            // The offset restarts for the discrete table, so offsets count bits within this table
            // only.
            bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                if (item.ValueType == "Bit")
                {
                    string adjustedDescription = item.Description;

                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }
                    else
                    {
                        // Bit and string tables add the escaped \0 only to descriptions that were
                        // not cut.
                        adjustedDescription += "\\0";
                    }

                    if (item.IsPersistent)
                    {
                        if (item.ValueType == "Bit")
                        {
                            // Discrete rows write the raw Modbus address where analog rows write
                            // the derived register offset, and end with the item's default written
                            // unquoted.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + item.ModbusAddress.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + item.Default + "},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("\n");
            cFileLines.Add("const tsItemDefString StringParamItemDef[NUM_STRING_PARAM_ITEM_DEFS] =");
            cFileLines.Add("{");
            // String param offsets count string slots, restarting at 0.
            bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                if (item.ValueType == "STRING")
                {
                    string adjustedDescription = item.Description;

                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }
                    else
                    {
                        adjustedDescription += "\\0";
                    }

                    if (item.IsPersistent)
                    {
                        // String items derive their register offset the same way as analog items:
                        // a leading '4' is dropped and the rest parsed.
                        string modbusAddress = item.ModbusAddress.ToString();
                        int holdingRegOffset = 0;
                        if (modbusAddress.First() == '4')
                        {
                            modbusAddress = modbusAddress.Substring(1, modbusAddress.Length - 1);
                            holdingRegOffset = Convert.ToInt32(modbusAddress);
                        }

                        if (item.ValueType == "STRING")
                        {
                            // The string default is written inside double quotes as-is, with no
                            // escaping of quotes in the default.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"},\"" + item.Default + "\"},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("\n");
            // The var tables mirror the param tables with the persistence test inverted.
            cFileLines.Add("const tsItemDefAnalog AnalogVarItemDef[NUM_ANALOG_VAR_ITEM_DEFS] = ");
            cFileLines.Add("{");
            bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                if (item.ValueType != "Bit" && item.ValueType != "STRING")
                {
                    string adjustedDescription = item.Description;

                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }
                    else
                    {
                        adjustedDescription += "\\0";
                    }

                    if (item.IsPersistent == false)
                    {
                        string modbusAddress = item.ModbusAddress.ToString();
                        int holdingRegOffset = 0;
                        if (modbusAddress.First() == '4')
                        {
                            modbusAddress = modbusAddress.Substring(1, modbusAddress.Length - 1);
                            holdingRegOffset = Convert.ToInt32(modbusAddress);
                        }

                        if (item.ValueType == "UINT8")
                        {
                            string itemType = "eItemTypeU8";
                            // The field after the decimal point value is 1 in var tables where the
                            // param rows have 0; that is the only layout difference between the
                            // two analog tables.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "UINT16")
                        {
                            string itemType = "eItemTypeU16";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "UINT32")
                        {
                            string itemType = "eItemTypeU32";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT8")
                        {
                            string itemType = "eItemTypeS8";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT16")
                        {
                            string itemType = "eItemTypeS16";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "SINT32")
                        {
                            string itemType = "eItemTypeS32";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }

                        if (item.ValueType == "FLOAT")
                        {
                            string itemType = "eItemTypeFLOAT";
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + itemType + ", {" + GenerateTypeString(itemType) + " = " + item.Limits.Minimum + "},{" + GenerateTypeString(itemType) + " = " + item.Limits.Maximum + "},{" + GenerateTypeString(itemType) + " = " + item.Default + "}," + Convert.ToByte(item.DecimalPoint.Type).ToString() + "," + item.DecimalPoint.Value.ToString() + ",1," + (item.DecimalPoint.Type == DecimalPointType.Item ? _enumIndexesByItemID.GetValue(item.ID).ToString() : "0") + "},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("\n");
            cFileLines.Add("const tsItemDefDiscrete DiscreteVarItemDef[NUM_DISCRETE_VAR_ITEM_DEFS] =");
            cFileLines.Add("{");
            bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                if (item.ValueType == "Bit")
                {
                    string adjustedDescription = item.Description;

                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }
                    else
                    {
                        adjustedDescription += "\\0";
                    }

                    if (item.IsPersistent == false)
                    {
                        if (item.ValueType == "Bit")
                        {
                            // Discrete var rows use the same layout as discrete param rows,
                            // including the raw address.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + item.ModbusAddress.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"}," + item.Default + "},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("\n");
            cFileLines.Add("const tsItemDefString StringVarItemDef[NUM_STRING_VAR_ITEM_DEFS] =");
            cFileLines.Add("{");
            bitArrayOffset = 0;
            foreach (Item item in configuration.ItemsByID.Values)
            {
                if (item.ValueType == "STRING")
                {
                    string adjustedDescription = item.Description;

                    if (item.Description.Length >= 32)
                    {
                        errorList.Add(item.Description + " exceeds 31 characters");
                        adjustedDescription = adjustedDescription.Substring(0, 31);
                    }
                    else
                    {
                        adjustedDescription += "\\0";
                    }

                    if (item.IsPersistent == false)
                    {
                        string modbusAddress = item.ModbusAddress.ToString();
                        int holdingRegOffset = 0;
                        if (modbusAddress.First() == '4')
                        {
                            modbusAddress = modbusAddress.Substring(1, modbusAddress.Length - 1);
                            holdingRegOffset = Convert.ToInt32(modbusAddress);
                        }

                        if (item.ValueType == "STRING")
                        {
                            // String var rows match string param rows apart from the table they
                            // belong to.
                            cFileLines.Add("    {{" + item.ID + "," + item.ParameterNumber.ToString() + "," + bitArrayOffset.ToString() + "," + item.Count.ToString() + "," + item.SecurityLevel + "," + holdingRegOffset.ToString() + ",0," + item.SecurityFlags.PackSecurityFlags().ToString() + "," + item.FirmwareRule.Name + ", " + item.FirmwareWriteHookFunction + ",\"" + adjustedDescription + "\"},\"" + item.Default + "\"},");
                            bitArrayOffset += item.Count;
                        }
                    }
                }
            }
            cFileLines.Add("};");
            cFileLines.Add("\n");

            // Entries are written in enumeration order, so entry n of each string table is the
            // text for enum value n declared in the header.
            foreach (KeyValuePair<string, Dictionary<string, string>> keyValuePair in configuration.EnumerationsByID)
            {
                cFileLines.Add($"const char *{keyValuePair.Key}Strings[]  =");
                cFileLines.Add("{");
                // Double quotes in enumeration text are escaped and each entry ends with an
                // explicit \0: the text A"B is written as "A\"B\0".
                cFileLines.AddRange(keyValuePair.Value.Select(enumeration => $"    \"{enumeration.Value.Replace("\"", "\\\"")}\\0\","));
                cFileLines.Add("};");
                cFileLines.Add("\n");
            }

            // Both Modbus tables iterate this ordering, so rows are sorted by address; OrderBy is
            // stable, so items with equal addresses keep ItemsByID order.
            IEnumerable<Item> modbusItems = configuration.ItemsByID.Values.OrderBy(item => item.ModbusAddress);
            cFileLines.Add("const tsModbusItemLookup ModbusRegisters[NUM_MODBUS_REGISTER_ITEMS] =");
            cFileLines.Add("{");
            foreach (Item item in modbusItems)
            {
                // The filter matches NUM_MODBUS_REGISTER_ITEMS in the header, so the declared size
                // equals the row count.
                if (item.ModbusAddress != 0 && item.ValueType != "Bit")
                {
                    string modbusAddress = item.ModbusAddress.ToString();
                    int holdingRegOffset = 0;
                    if (modbusAddress.First() == '4')
                    {
                        modbusAddress = modbusAddress.Substring(1, modbusAddress.Length - 1);
                        holdingRegOffset = Convert.ToInt32(modbusAddress);
                    }

                    string modIdentifier = "";
                    int modCount = item.Count;
                    // 32-bit integers and floats occupy two registers each, so a FLOAT with Count
                    // 3 spans 6 registers.
                    if ((item.ValueType == "UINT32") || (item.ValueType == "SINT32") || (item.ValueType == "FLOAT"))
                    {
                        modCount = modCount * 2;
                    }

                    // Strings keep Count as their register span and are classed as string param or
                    // var by persistence; every other non-bit item is analog param or var.
                    if (item.ValueType == "STRING")
                    {
                        modCount = item.Count;
                        if (item.IsPersistent)
                        {
                            modIdentifier = "eItemClassStringParam";
                        }
                        else
                        {
                            modIdentifier = "eItemClassStringVar";
                        }
                    }
                    else
                    {
                        if (item.IsPersistent)
                        {
                            modIdentifier = "eItemClassAnalogParam";
                        }
                        else
                        {
                            modIdentifier = "eItemClassAnalogVar";
                        }
                    }

                    // Register rows are {offset, register span, item class, item ID}.
                    cFileLines.Add("     {" + holdingRegOffset.ToString() + ", " + modCount.ToString() + ", " + modIdentifier + ", " + item.ID + "},");
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("const tsModbusItemLookup ModbusCoils[NUM_MODBUS_COIL_ITEMS] =");
            cFileLines.Add("{");
            foreach (Item item in modbusItems)
            {
                // Coil rows take Bit items with a non-zero address, matching
                // NUM_MODBUS_COIL_ITEMS.
                if (item.ModbusAddress != 0 && item.ValueType == "Bit")
                {
                    string modIdentifier = "";
                    int modCount = item.Count;
                    if (item.IsPersistent)
                    {
                        modIdentifier = "eItemClassDiscreteParam";
                    }
                    else
                    {
                        modIdentifier = "eItemClassDiscreteVar";
                    }

                    // Coils use the raw address and a span of Count, with no '4' stripping.
                    cFileLines.Add("     {" + item.ModbusAddress.ToString() + ", " + modCount.ToString() + ", " + modIdentifier + ", " + item.ID + "},");
                }
            }

            cFileLines.Add("};");
            cFileLines.Add("\n");
            cFileLines.Add("#endif");
            // Clearing lets the next BuildHFile add the same IDs again; if an exception leaves
            // this line unreached, the old entries remain and the next BuildHFile throws on its
            // first duplicate Add.
            _enumIndexesByItemID.Clear();
            return cFileLines;
        }

        /// <summary>
        /// File.WriteAllLines creates or overwrites the file and ends each entry with a line break,
        /// so entries that contain "\n" add further breaks.
        /// </summary>
        private static void Write(string path, List<string> lines)
        {
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Maps an item type enum name to the union member used in the generated designated
        /// initializers.
        /// </summary>
        private static string GenerateTypeString(string type)
        {
            string? typeString = string.Empty;
            switch (type)
            {
                case "eBIT":
                    typeString = ".B[0]";
                    break;
                // All three unsigned types share the 32-bit member, so a UINT8 minimum of 5 is
                // written as ".U32 = 5".
                case "eItemTypeU8":
                    typeString = ".U32";
                    break;
                // Signed 8- and 16-bit types address element 0 of their array member, while the
                // 32-bit signed and float types use their scalar member.
                case "eItemTypeS8":
                    typeString = ".S8[0]";
                    break;
                case "eItemTypeU16":
                    typeString = ".U32";
                    break;
                case "eItemTypeS16":
                    typeString = ".S16[0]";
                    break;
                case "eItemTypeU32":
                    typeString = ".U32";
                    break;
                case "eItemTypeS32":
                    typeString = ".S32";
                    break;
                case "eItemTypeFLOAT":
                    typeString = ".F32";
                    break;
            }

            // An unlisted type name returns the empty string, so its initializer would read "{ =
            // value}".
            return typeString;
        }

        #endregion

        #endregion

        #endregion
    }
}

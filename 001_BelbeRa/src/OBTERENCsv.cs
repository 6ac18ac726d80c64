using System;
using System.IO;

namespace BelbeRa
{
    /// <summary>
    /// Reads a ".obteren" settings file: "Version,&lt;definition version&gt;", then
    /// "Description,&lt;text&gt;", then one line per item, "&lt;item name&gt;,&lt;value 0&gt;,&lt;value 1&gt;,...",
    /// each value as text the item's SetStringValue takes. Items the file does not name keep
    /// their definition defaults.
    /// </summary>
    public static class OBTERENCsv
    {
        public static OBTERENItemEnvironment ReadCsv(string path, out Int32 version, out string description)
        {
            string[] lines = File.ReadAllLines(path);
            version = Int32.Parse(lines[0].Split(',', 2)[1]);
            description = lines[1].Split(',', 2)[1].Trim();
            OBTERENItemEnvironment env = new OBTERENItemEnvironment(OBTERENItemDef.GetItemDef(version));
            for (int line = 2; line < lines.Length; line++)
            {
                if (lines[line].Trim() == string.Empty)
                {
                    continue;
                }
                string[] fields = lines[line].Split(',');
                OBTERENItem item = env.GetItem(fields[0].Trim());
                for (int i = 1; i < fields.Length; i++)
                {
                    item.SetStringValue(i - 1, fields[i].Trim());
                }
            }
            // Pending text is converted now, so a bad value fails here with its item's description.
            foreach (OBTERENItem item in env.GetAllItems())
            {
                item.ForceParse();
            }
            return env;
        }
    }
}

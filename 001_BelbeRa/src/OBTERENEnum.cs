using System.Collections.Generic;

namespace BelbeRa
{
    /// <summary>
    /// A named group of enum values; each value is its position in the group.
    /// </summary>
    public class OBTERENEnumGroup
    {
        public string GroupName;
        public List<OBTERENEnum> Enums = new List<OBTERENEnum>();

        public OBTERENEnumGroup(string groupName)
        {
            GroupName = groupName;
        }

        public void AppendEnum(string identifier, string name)
        {
            Enums.Add(new OBTERENEnum(identifier, name, Enums.Count));
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name the group does not hold.
        /// </summary>
        public OBTERENEnum GetEnum(string name)
        {
            foreach (OBTERENEnum e in Enums)
            {
                if (e.Name == name)
                {
                    return e;
                }
            }
            throw new KeyNotFoundException("Enum " + name + " not found in " + GroupName);
        }
    }

    public class OBTERENEnum
    {
        public string Identifier;
        public string Name;
        public int Value;

        public OBTERENEnum(string identifier, string name, int value)
        {
            Identifier = identifier;
            Name = name;
            Value = value;
        }
    }
}

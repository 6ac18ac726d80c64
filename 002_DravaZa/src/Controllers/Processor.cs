/*
 * Enumerates hardware IDs as byte-sized codes, each naming its board in a Description label.
 */
using System.ComponentModel;

namespace DravaZa.Controllers
{
        public enum Processor : byte
        {
                /// <summary>
                /// Zero, the enum default, leaves an unset ID invalid.
                /// </summary>
                [Description("Invalid")]                eHardwareIDInvalid                              = 0,
                [Description("1M Main Board")]  eHardwareID190872_1M    = 1,
                [Description("J18A D Board")]   eHardwareID190875       = 2,
                /// <summary>
                /// Its name shares a board number with value 1, so the label's size is what tells
                /// the two apart.
                /// </summary>
                [Description("512K Main Board")]        eHardwareID190872_512K  = 3,
                [Description("J18A T Board")]   eHardwareID190874       = 4,
        }
}

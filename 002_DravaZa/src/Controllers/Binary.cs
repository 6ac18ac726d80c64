/*
 * Lists binary image kinds as byte-sized codes, each carrying a Description label.
 */
using System.ComponentModel;

namespace DravaZa.Controllers
{
    public enum Binary : byte
    {
            /// <summary>
            /// Zero, the enum default, marks an unset type as invalid.
            /// </summary>
            [Description("Invalid")]        eBinaryTypeInvalid          = 0,
            [Description("Bootloader")] eBinaryTypeBootloader       = 1,
            [Description("Firmware")]       eBinaryTypeFirmwareAppCode  = 2,
            [Description("Demo Firmware")]      eBinaryTypeDemoFirmwareAppCode  = 3,
    }
}

/*
 * Names bootloader model IDs as byte-sized codes, each with a Description label.
 */
using System.ComponentModel;

namespace DravaZa.Controllers
{
        public enum Bootloader : byte
        {
                /// <summary>
                /// Zero, the enum default, leaves an unset model invalid.
                /// </summary>
                [Description("Invalid")]                    eBootloaderModelIDInvalid                               = 0,
                [Description("32K")]                      eBootloaderModelIDBootloader32K                 = 1,
                [Description("64K")]                      eBootloaderModelIDBootloader64K                 = 2,
        }
}

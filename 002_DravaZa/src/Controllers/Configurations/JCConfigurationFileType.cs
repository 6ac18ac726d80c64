/*
 * Four configuration file types, each labeled by its letter; A, value zero, is the default.
 */
using System.ComponentModel;

namespace DravaZa.Controllers.Configurations
{
    public enum JCConfigurationFileType
    {
        [Description("A")] A, [Description("B")] B, [Description("C")] C, [Description("D")] D
    }
}

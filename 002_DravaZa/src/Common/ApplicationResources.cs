/*
 * Exposes the application's fixed names, file extensions and paths as read-only string properties.
 * Product details come from attributes on the executing assembly, and are read again on each
 * access rather than cached. If an attribute is missing, its property returns an empty string
 * rather than null. WorkingDirectory builds on ProductName, and PreferencesFile builds on
 * FileExtensions.XML, so changing either of those changes the derived value too.
 */
using System.IO;
using System.Reflection;

namespace DravaZa.Common
{
    /// <summary>
    /// Provides application constants
    /// </summary>
    public static class ApplicationResources
    {
        #region Properties

        public static string ProductName
        {
            // The null-conditional chain together with ?? means a missing attribute gives "" here,
            // never null.
            get { return Assembly.GetExecutingAssembly()?.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? string.Empty; }
        }

        public static string ProductVersion
        {
            get { return Assembly.GetExecutingAssembly()?.GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version ?? string.Empty; }
        }

        public static string BuildType
        {
            get { return Assembly.GetExecutingAssembly()?.GetCustomAttribute<AssemblyConfigurationAttribute>()?.Configuration ?? string.Empty; }
        }

        public static string CompanyName
        {
            get { return Assembly.GetExecutingAssembly()?.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? string.Empty; }
        }

        public static string ExecutablePath
        {
            // GetDirectoryName drops the file name from the assembly location and keeps its
            // folder; a null location gives null, which becomes "".
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly()?.Location) ?? string.Empty; }
        }

        public static string JCConfigurationFilePrefix
        {
            get { return "jcdef."; }
        }

        public static string ConfigurationsFolder
        {
            get { return "ConfigurationFiles"; }
        }

        public static string WorkingDirectory
        {
            // This path nests the product folder under a fixed vendor folder in local application
            // data; if ProductName is "", the path ends at the vendor folder.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Labs", ProductName); }
        }

        public static string PreferencesFile
        {
            // With the XML extension, this gives "Preferences.xml".
            get { return "Preferences" + FileExtensions.XML; }
        }

        #endregion Properties
    }

    /// <summary>
    /// Class to be used for defining string constants, for using Quick-Find
    /// </summary>
    public static class FileExtensions
    {
        public static string XML
        {
            get
            {
                return ".xml";
            }
        }
        public static string XLSX
        {
            get
            {
                return ".xlsx";
            }
        }
        public static string JC_CONFIG
        {
            get
            {
                return ".jcd2";
            }
        }
        public static string OBTEREN_CONFIG
        {
            get
            {
                return ".obteren";
            }
        }
    }
}

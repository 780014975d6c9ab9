using System.Configuration;

namespace BririTia
{
    /// <summary>
    /// The product to update and its update server, from the appSettings of BririTia.exe.config.
    /// </summary>
    internal static class ProductData
    {
        /// <summary>
        /// Each property reads the config again on every access; a missing key gives null.
        /// </summary>
        public static string ProgramName => ConfigurationManager.AppSettings["ProgramName"];
        public static string ProgramDataFolder => ConfigurationManager.AppSettings["ProgramDataFolder"];
        public static string VersionUrl => ConfigurationManager.AppSettings["VersionUrl"];
        public static string DataUrl => ConfigurationManager.AppSettings["DataUrl"];
        public static string Md5Url => ConfigurationManager.AppSettings["Md5Url"];
        /// <summary>
        /// A missing setting counts as 1; a value present but not an integer throws FormatException
        /// on every read.
        /// </summary>
        public static int Md5Check => int.Parse(ConfigurationManager.AppSettings["Md5Check"] ?? "1");
        public static int LastCheck => int.Parse(ConfigurationManager.AppSettings["LastCheck"] ?? "1");
        public static string CurrentActiveProcess { get; set; } = string.Empty;
    }
}

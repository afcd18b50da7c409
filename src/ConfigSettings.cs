using System.Configuration;

namespace CyroFen
{
    /// <summary>
    /// Reads and writes the appSettings of the exe's own configuration file (CyroFen.exe.config),
    /// so a written setting is there on the next run.
    /// </summary>
    static class ConfigSettings
    {
        static Configuration OpenConfig()
        {
            return ConfigurationManager.OpenExeConfiguration(typeof(ConfigSettings).Assembly.Location);
        }

        /// <summary>
        /// An unknown key gives an empty string.
        /// </summary>
        public static string ReadSetting(string key)
        {
            KeyValueConfigurationElement element = OpenConfig().AppSettings.Settings[key];
            return element == null ? "" : element.Value;
        }

        public static void WriteSetting(string key, string value)
        {
            Configuration config = OpenConfig();
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}

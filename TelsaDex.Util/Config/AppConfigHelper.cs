using System.Configuration;

namespace TelsaDex.Util.Config
{
    public static class AppConfigHelper
    {
        /// <summary>
        /// Null when the setting is missing or is not a boolean.
        /// </summary>
        public static bool? ReadAppSettingAsBoolean(string key)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : (bool?)null;
        }

        /// <summary>
        /// Writes the setting into the program's .config and reloads it.
        /// </summary>
        public static void RuntimeWriteAppSetting(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}

using System.Configuration;

namespace BcLineBreak.Properties
{
    /// <summary>
    /// User settings of the tool; Breite is the last break width, offered as the next default.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double Breite
        {
            get { return (double)this["Breite"]; }
            set { this["Breite"] = value; }
        }
    }
}

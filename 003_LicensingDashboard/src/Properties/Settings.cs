using System.Configuration;

namespace LicensingDashboard.Properties
{
    /// <summary>
    /// The user's settings, kept per user by ApplicationSettingsBase (user.config).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string SLSUsername
        {
            get { return ((string)(this["SLSUsername"])); }
            set { this["SLSUsername"] = value; }
        }

        [UserScopedSetting()]
        [DefaultSettingValue("")]
        public string SLSPassword
        {
            get { return ((string)(this["SLSPassword"])); }
            set { this["SLSPassword"] = value; }
        }

        /// <summary>
        /// True: App.Licensing sends requests to the licensing service over its pipe; false: the
        /// dashboard updates the registry itself.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("False")]
        public bool UseLicensingService
        {
            get { return ((bool)(this["UseLicensingService"])); }
            set { this["UseLicensingService"] = value; }
        }

        /// <summary>
        /// The folder address the update check reads "&lt;code&gt;updates.ini" from.
        /// </summary>
        [UserScopedSetting()]
        [DefaultSettingValue("https://www.updates.example/downloads/inifiles/")]
        public string UpdatesSite
        {
            get { return ((string)(this["UpdatesSite"])); }
            set { this["UpdatesSite"] = value; }
        }
    }
}

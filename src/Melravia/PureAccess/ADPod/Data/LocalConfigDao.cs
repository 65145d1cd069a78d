/*
 * Loads the program's user-scoped settings into a LocalConfigEntity and writes them back. On
 * construction, the per-user configuration's userSettings section for PANRServ.Properties.Settings
 * is encrypted in place if it is not yet protected. Each setting is then copied from
 * Settings.Default into the entity. SaveLocalConfig copies the entity's values back the other way
 * and saves them, but only when the section is protected. CredentialsArePresent checks the
 * username and password held in the entity, so it reflects any edits made to LocalConfig after
 * loading.
 */
using System.Configuration;
using PANRServ.Properties;
using Melravia.PureAccess.ADPod.Entity;

namespace Melravia.PureAccess.ADPod.Data
{
    public class LocalConfigDao : ILocalConfigDao
    {
        /// <summary>
        /// Callers read and edit this entity directly, and SaveLocalConfig persists whatever it
        /// holds when it is called.
        /// </summary>
        public LocalConfigEntity LocalConfig { get; set; }
        public LocalConfigDao()
        {
            // The entity must exist before InitializeConfig runs, because that method only assigns
            // properties on it and would fail on a null LocalConfig.
            LocalConfig = new LocalConfigEntity();
            InitializeConfig();
        }

        /// <summary>
        /// Returns null when the configuration has no section under this path, which
        /// InitializeConfig checks for before touching it.
        /// </summary>
        private ConfigurationSection GetUserSettingsConfiguration(Configuration configuration)
        {
            return configuration.GetSection("userSettings/PANRServ.Properties.Settings");
        }

        public void InitializeConfig()
        {
            //Get the new PerUserRoamingAndLocal configuration
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            var userSettingsConfiguration = GetUserSettingsConfiguration(config);
            // Encryption happens at most once. A section that is already protected, or one that is
            // absent, is left alone and nothing is saved here.
            if (userSettingsConfiguration != null && !userSettingsConfiguration.SectionInformation.IsProtected)
            {
                // DataProtectionConfigurationProvider encrypts the section with Windows DPAPI, so
                // the file on disk holds ciphertext rather than the plain credential values.
                userSettingsConfiguration.SectionInformation.ProtectSection("DataProtectionConfigurationProvider");
                // ForceSave makes the save below write the section even though none of its
                // settings changed. Without it, the new protection might not be persisted.
                userSettingsConfiguration.SectionInformation.ForceSave = true;
                config.Save(ConfigurationSaveMode.Full);
            }
            
            // From here each setting is copied one for one into the entity. A setting added to
            // Settings must be added both here and in SaveLocalConfig to round-trip.
            LocalConfig.PaUrl = Settings.Default.PureAccessUrl;
            LocalConfig.PaUsername = Settings.Default.PureAccessUserName;
            LocalConfig.PaPassword = Settings.Default.PureAccessPassword;

            LocalConfig.LockXSecondsAfterAdmit = Settings.Default.LockXSecondsAfterAdmit;
            LocalConfig.UrlStripPort = Settings.Default.UrlStripPort;
            LocalConfig.BasicInFasterBool = Settings.Default.BasicInFaster;

            LocalConfig.InputPort = Settings.Default.MilestoneInputPort;
            LocalConfig.InputUser = Settings.Default.MilestoneInputUser;
            LocalConfig.InputPass = Settings.Default.MilestoneInputPass;
            LocalConfig.InputImgPath = Settings.Default.MilestoneInputImagePath;

            LocalConfig.OutputIp = Settings.Default.ImacxOutputIP;
            LocalConfig.OutputPort = Settings.Default.ImacxOutputPort;

            LocalConfig.SrvcLogDays = Settings.Default.ServiceLogDays;
            LocalConfig.LogToFile = Settings.Default.LogToFile;
            LocalConfig.LogLevel = Settings.Default.LogLevel;
            LocalConfig.LogTStamp = Settings.Default.LogTimeStamp;
            LocalConfig.LogMaxBytes = Settings.Default.LogMaxBytes;

            LocalConfig.TenantId = Settings.Default.TenantId;
            LocalConfig.TimezoneFile = Settings.Default.TimezoneFile;

            LocalConfig.UserId = Settings.Default.UserId;

            LocalConfig.AppWidth = Settings.Default.AppWidth;
            LocalConfig.AppHeight = Settings.Default.AppHeight;
            LocalConfig.AppX = Settings.Default.AppX;
            LocalConfig.AppY = Settings.Default.AppY;
        }

        public void SaveLocalConfig()
        {
            // The configuration is reopened so that protection is checked at save time, not taken
            // from the state seen when the object was built.
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            var userSettingsConfigurationSection = GetUserSettingsConfiguration(config);
            //if config is not protected, we can't save user credentails.
            if (userSettingsConfigurationSection.SectionInformation.IsProtected)
            {
                Settings.Default.PureAccessUserName = LocalConfig.PaUsername;
                Settings.Default.PureAccessPassword = LocalConfig.PaPassword;

                Settings.Default.LockXSecondsAfterAdmit = LocalConfig.LockXSecondsAfterAdmit;
                Settings.Default.UrlStripPort = LocalConfig.UrlStripPort;
                Settings.Default.BasicInFaster = LocalConfig.BasicInFasterBool;

                Settings.Default.PureAccessUrl = LocalConfig.PaUrl;
                Settings.Default.MilestoneInputPort = LocalConfig.InputPort;
                Settings.Default.MilestoneInputUser = LocalConfig.InputUser;
                Settings.Default.MilestoneInputPass = LocalConfig.InputPass;
                Settings.Default.MilestoneInputImagePath = LocalConfig.InputImgPath;
                Settings.Default.ImacxOutputIP = LocalConfig.OutputIp;
                Settings.Default.ImacxOutputPort = LocalConfig.OutputPort;
                Settings.Default.ServiceLogDays = LocalConfig.SrvcLogDays;
                Settings.Default.LogToFile = LocalConfig.LogToFile;
                Settings.Default.LogLevel = LocalConfig.LogLevel;
                Settings.Default.LogTimeStamp = LocalConfig.LogTStamp;
                Settings.Default.LogMaxBytes = LocalConfig.LogMaxBytes;

                Settings.Default.TenantId = LocalConfig.TenantId;
                Settings.Default.TimezoneFile = LocalConfig.TimezoneFile;

                Settings.Default.UserId = LocalConfig.UserId;

                Settings.Default.AppWidth = LocalConfig.AppWidth;
                Settings.Default.AppHeight = LocalConfig.AppHeight;
                Settings.Default.AppX = LocalConfig.AppX;
                Settings.Default.AppY = LocalConfig.AppY;

                // This single Save call persists every value assigned above. If the section is
                // unprotected, none of them is written and the method returns without any signal.
                Settings.Default.Save();
            }

        }

        /// <summary>
        /// Gives true only when both the username and the password are non-empty; either one being
        /// null or empty gives false.
        /// </summary>
        public bool CredentialsArePresent()
        {
            return !(string.IsNullOrEmpty(LocalConfig.PaUsername) || string.IsNullOrEmpty(LocalConfig.PaPassword));
        }

    }
}

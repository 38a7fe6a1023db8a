/*
 * Loads and saves the user's settings file in a folder under the roaming application data
 * directory and combines it with optional predefined settings into a MergedSettings exposed as
 * Data. Load runs from the constructor. It first loads the receiving-application repository from a
 * config file in that folder, or from built-in resources when none exists. It then reads the user
 * file or, on first start, begins with empty settings. The other methods read Data, update
 * autostart, and pick the receiving application from the repository or a detector.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection;
using RenraNex.QrZahlteilScanner.WinUi.Setting;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    ///     Provides readonly access to user secific settings and predefined settings.
    /// </summary>
    internal class Settings
    {
        /// <summary>
        /// Replaced on each Load; Save writes only its UserSpecific part.
        /// </summary>
        public MergedSettings Data { get; private set; }
        /// <summary>
        /// True when no user settings file existed at the last Load; Save is what creates that
        /// file.
        /// </summary>
        public bool IsFirstStart { get; private set; }
        public Repo AppRepo = new Repo();

        public Settings()
        {
            Load();
        }

        /// <summary>
        ///     Loads all settings.
        /// </summary>
        public void Load()
        {
            // Built-in resources are the fallback; a receiver config file in the app data folder
            // takes precedence.
            IConfigLoader loader = new ResourceConfigLoader();
            var configFile = new FileInfo(GetReceiverConfigsFileFullName());

            if (configFile.Exists)
            {
                loader = new FileConfigLoader(configFile);
            }
            
            AppRepo.Load(loader);

            var settingsFileName = GetSettingsFileFullName();
            IsFirstStart = !File.Exists(settingsFileName);

            // A first start skips the autostart resolution below, so the fresh SettingData keeps
            // its autostart value unset.
            if (IsFirstStart)
            {
                Data = new MergedSettings(new SettingData(), GetPredefined());
                return;
            }

            var userSpecific = JsonConvert.DeserializeObject<SettingData>(File.ReadAllText(settingsFileName));
            var predefined = GetPredefined();

            // Runs only when the saved file had no autostart value. A predefined value wins, with
            // a defined-but-null value read as false; otherwise the current system autostart
            // configuration is taken.
            if (!userSpecific.HasAutostartEnabled)
                userSpecific.AutostartEnabled =
                    predefined != null && predefined.HasAutostartDefined
                        ? predefined.AutostartEnabled ?? false
                        : Autostart.IsConfigured();

            Data = new MergedSettings(userSpecific, predefined);
        }

        public bool ExistsReceiverConfigFile()
        {
            return new FileInfo(GetReceiverConfigsFileFullName()).Exists;
        }

        private PredefinedSettingData GetPredefined()
        {
            var inAppData = GetPredefinedSettingsFileFullName();
            var inInstall = GetMasterPredefinedSettingsFileFullName();

            // A copy in the app data folder overrides the one beside the executable; with neither,
            // null is returned and passed to MergedSettings.
            var path = File.Exists(inAppData) ? inAppData : inInstall;

            if (File.Exists(path))
            {
                return JsonConvert.DeserializeObject<PredefinedSettingData>(File.ReadAllText(path));
            }

            return null;
        }

        /// <summary>
        /// User settings, the predefined copy and receiver configs all live in this one folder.
        /// </summary>
        internal static string GetDirectory() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Constants.AppDataFolderName);

        private string GetSettingsFileFullName() =>
            Path.Combine(GetDirectory(), Constants.SettingsFileName);

        private string GetPredefinedSettingsFileFullName() =>
            Path.Combine(GetDirectory(), Constants.PredefinedSettingsFileName);

        private string GetMasterPredefinedSettingsFileFullName() => Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, Constants.PredefinedSettingsFileName);

        private string GetReceiverConfigsFileFullName() =>
            Path.Combine(GetDirectory(), Constants.ReceiverConfigsFileName);

        /// <summary>
        ///     Saves the user specific settings.
        /// </summary>
        public void Save()
        {
            // The folder may not exist yet on first start; CreateDirectory does nothing when it
            // already exists.
            Directory.CreateDirectory(GetDirectory());
            File.WriteAllText(GetSettingsFileFullName(), JsonConvert.SerializeObject(Data.UserSpecific));
        }

        public void SetAutostartEnabledSetting(bool value)
        {
            // Changes both the stored flag and the system autostart configuration; Save is still
            // needed to keep the flag on disk.
            Data.UserSpecific.AutostartEnabled = value;
            Autostart.UpdateConfig(value);
        }

        public void RefreshAutostartConfig()
        {
            // Reapplies the merged value, which may come from predefined settings rather than the
            // user file.
            Autostart.UpdateConfig(Data.AutostartEnabled);
        }

        public bool TryGetValidAutoSaveDirectory(out DirectoryInfo value)
        {
            // An empty setting and a directory that no longer exists both yield false with a null
            // value.
            if (string.IsNullOrEmpty(Data.AutoSavePicturesDirectory))
            {
                value = null;
                return false;
            }

            if (!Directory.Exists(Data.AutoSavePicturesDirectory))
            {
                value = null;
                return false;
            }

            value = new DirectoryInfo(Data.AutoSavePicturesDirectory);
            return true;
        }

        public App GetReceivingApplication(IAppDetector detector)
        {
            if (detector == null)
                throw new ArgumentNullException(nameof(detector));

            if (Data.HasReceivingAppId)
            {
                // Ids are matched ignoring case; SingleOrDefault throws if two apps match, and no
                // match falls through to detection.
                var app = AppRepo.Apps.SingleOrDefault(o =>
                    string.Equals(o.Id, Data.ReceivingAppId, StringComparison.OrdinalIgnoreCase));
                if (app != null)
                    return app;
            }

            // Falls back to the repository's generic app when detection finds nothing.
            return detector.TryFind(out var detectedApp)
                ? detectedApp
                : Repo.GenericApp;
        }
    }
}

/*
 * Protects the encrypted user-specific settings block by keeping a hidden plain copy of its
 * encrypted hex string in settings.bak next to the settings. IsConsistent first initializes the
 * block from the scan history when that is allowed. It then requires that the shadow copy exists
 * and equals the current encrypted hex. Finally, the stored history hash must equal a fresh hash
 * of the history file. After any later change to the encrypted block, RefreshOrCreateShadowCopy
 * has to run, or the next comparison sees a mismatch.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    /// <summary>
    /// Separated class to load and write the EncryptedData field of the setting file. Provides a shadow copy.
    /// </summary>
    internal class EncryptedDataHelper
    {
        private readonly Settings _settings;
        private readonly string _settingsFileShadowCopyFullName;

        /// <summary>
        /// True once the decrypted block holds a first scan date or a history hash.
        /// </summary>
        bool IsInitialized 
        { 
            get 
            { 
                return _settings.Data.UserSpecific.Decrypt().IsInitialized; 
            }
        }
      
        public EncryptedDataHelper(Settings settings)
        {
            _settings = settings ?? throw new ArgumentNullException("settings");
            _settingsFileShadowCopyFullName = Path.Combine(Settings.GetDirectory(), "settings.bak");
        }

        private bool AllowInitialization()
        {
            // Initialization is allowed only on an uninitialized block, and then only if there is
            // no shadow copy yet or a history file exists. An uninitialized block that sits beside
            // a shadow copy but has no history is not initialized here.
            return !IsInitialized && (!ExistsShadowCopy() || JsonScanPersister.ExistsHistory());
        }

        private bool ExistsShadowCopy()
        {
            return File.Exists(_settingsFileShadowCopyFullName);
        }

        private void Initialize()
        {
            var persister = new JsonScanPersister();
            var history = new RecentScans(persister.Load());
            var data = _settings.Data.UserSpecific.Decrypt();
            // Takes the hash of the history file as it is now. FirstScanAt comes from the oldest
            // loaded scan and stays null for an empty history.
            data.ScanHistoryHash = JsonScanPersister.ComputeFileHash();
            var oldestScan = history.GetOldestOrNull();
            data.FirstScanAt = oldestScan?.ScannedAt;
            // The block is re-encrypted and saved before the shadow copy is written, so a newly
            // created copy receives the new encrypted hex.
            _settings.Data.UserSpecific.Encrypt(data);
            _settings.Save();
            // An existing shadow copy is left untouched and is compared later exactly as it
            // stands.
            if (!ExistsShadowCopy())
            {
                RefreshOrCreateShadowCopy();
            }
        }

        /// <summary>
        /// Checks whether the EncryptedData field is intact. Returns false if comparision with a non-encrypted shadow copy doesn't match.
        /// </summary>
        public bool IsConsistent()
        {
            if (!IsInitialized
                && AllowInitialization())
            {
                Initialize();
            }
            // A missing shadow copy counts as inconsistent.
            if (!IsEqualEncryptedDataShadowCopy())
                return false;

            // The stored history hash is compared with one computed now. Any change to the history
            // file that is not followed by an update of the encrypted block makes this return
            // false.
            return FileHash.IsEqual(_settings.Data.UserSpecific.Decrypt().ScanHistoryHash, JsonScanPersister.ComputeFileHash());
        }

        private bool IsEqualEncryptedDataShadowCopy()
        {
            if (!ExistsShadowCopy())
            {
                return false;
            }

            // Stays null when the shadow copy lacks the encrypted field. In that case it matches
            // only a null current value.
            string encryptedHexInShadowCopy = null;
            using (StreamReader file = File.OpenText(_settingsFileShadowCopyFullName)) {
                using (JsonTextReader reader = new JsonTextReader(file)) {
                    var jobj = (JObject) JToken.ReadFrom(reader);
                    if (jobj.TryGetValue(SettingResource.EncryptedDataClass, out var encryptedToken))
                    {
                        encryptedHexInShadowCopy = encryptedToken.Value<string>();
                    }
                }
            }
            return _settings.Data.UserSpecific.EncryptedHex == encryptedHexInShadowCopy;
        }

        public void RefreshOrCreateShadowCopy()
        {
            var data = new SettingData<string>(_settings.Data.UserSpecific.EncryptedHex);
            using (var stream = new FileStream(_settingsFileShadowCopyFullName, FileMode.OpenOrCreate))
            {
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, leaveOpen: true))
                {
                    writer.Write(JsonConvert.SerializeObject(data));
                }
                // OpenOrCreate does not truncate, so the file is cut to what was just written.
                // Without this, a shorter new text would leave the tail of an older, longer one.
                // leaveOpen keeps the stream usable after the writer flushes on dispose.
                stream.SetLength(stream.Position);
            }
            // The copy is marked hidden after every write.
            File.SetAttributes(_settingsFileShadowCopyFullName, FileAttributes.Hidden);
        }
    }
}

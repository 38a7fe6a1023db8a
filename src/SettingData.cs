/*
 * Holds the user's settings as a JSON object, with Newtonsoft attributes mapping each stored value
 * to a lower-camel JSON name. Many values are kept private in a raw form (strings, hex text,
 * nullable ints) and exposed through JsonIgnore properties that convert them into typed values
 * such as URIs, enums, byte arrays, hot keys and time spans, filling in defaults when nothing was
 * saved. Part of the data is kept as one hex string. Encrypt produces it by serializing an
 * EncryptedData object to JSON and running it through AES with a key and IV built from constants,
 * and Decrypt reverses those steps.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.UserMessage;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    ///     This object is saved on disk as local settings.
    /// </summary>
    public class SettingData
    {
        /// <summary>
        /// Only read through ServiceUrl, which falls back to the service's default URI when this is
        /// null or empty.
        /// </summary>
        [JsonProperty(PropertyName = "serviceUrl")]
        private string SavedServiceUrl { get; set; }

        [JsonProperty(PropertyName = "sessionid")]
        public string SessionId { get; set; }

        /// <summary>
        /// Secret and IV are stored as hex text so they fit in the JSON file; the Secret and IV
        /// properties convert between hex and bytes.
        /// </summary>
        [JsonProperty(PropertyName = "secret")]
        private string SecretHex { get; set; }

        [JsonProperty(PropertyName = "iv")]
        private string IVHex { get; set; }

        /// <summary>
        /// Older flag that the PictureFormat getter consults only while PictureFormatKey is null;
        /// setting PictureFormat resets it to null.
        /// </summary>
        [JsonProperty(PropertyName = "transferPicture")]
        private bool? TransferPicture { get; set; }

        [JsonProperty(PropertyName = "pictureFormat")]
        public string PictureFormatKey { get; set; }

        [JsonProperty(PropertyName = "autoSavePicturesDirectory")]
        public string AutoSavePicturesDirectory { get; set; }

        [JsonProperty(PropertyName = "receivingAppId")]
        public string ReceivingAppId { get; set; }

        [JsonProperty(PropertyName = "lastAgbId")]
        public string LastAgbId { get; set; }

        /// <summary>
        /// Null means no value was saved; Settings.Load then fills it from predefined settings or
        /// the current autostart configuration.
        /// </summary>
        [JsonProperty(PropertyName = "autostartEnabled")]
        private bool? AutostartEnabledKey { get; set; }

        /// <summary>
        /// A new object starts with five empty slots.
        /// </summary>
        [JsonProperty("receivingAppIdQuickAccess")]
        public string[] ReceivingAppIdQuickAccess { get; set; } = new string[5];

        /// <summary>
        /// With Populate and DefaultValue(true), a file lacking "persistDebtorAddress" loads as
        /// true rather than false.
        /// </summary>
        [JsonProperty("persistDebtorAddress", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool PersistDebtorAddress { get; set; } = true;

        [JsonProperty("encryptionAlgo")]
        private string EncryptionAlgoKey { get; set; }

        [JsonProperty(PropertyName = "proxyType")]
        private string ProxyTypeKey { get; set; }

        [JsonProperty(PropertyName = "proxyUrl")]
        private string ProxyUrl { get; set; }

        [JsonProperty(PropertyName = "proxyUsername")]
        private string ProxyUsername { get; set; }

        [JsonProperty(PropertyName = "proxyPassword")]
        private string ProxyPassword { get; set; }

        [JsonProperty(PropertyName = "proxyAuthType")]
        private string ProxyAuthType { get; set; }

        [JsonProperty("licenseProvider", DefaultValueHandling = DefaultValueHandling.Populate)]
        public string LicenseProviderKey { get; set; }

        [JsonProperty("licenseProviderParameter", DefaultValueHandling = DefaultValueHandling.Populate)]
        public Setting.ValueProviderParameter LicenseProviderParameter { get; set; }

        [JsonProperty("licenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty(PropertyName = "userMessagesSeen")]
        public List<string> UserMessagesSeen { get; set; } = new List<string>();

        /// <summary>
        /// Null and HotKeyUndefined are distinct states: null selects DefaultScanFromScreenHotKey,
        /// while HotKeyUndefined means the hot key was explicitly cleared.
        /// </summary>
        [JsonProperty(PropertyName = "hotKeyScanFromScreenKey")]
        private int? HotKeyScanFromScreenKey { get; set; }

        [JsonProperty(PropertyName = "hotKeyScanFromScreenModifiers")]
        private int? HotKeyScanFromScreenModifiers { get; set; }

        /// <summary>
        /// Whole milliseconds; a file without this value loads as zero, meaning no delay.
        /// </summary>
        [JsonProperty(PropertyName = "sendToAppDelayMs")]
        private int SendToAppDelayMs { get; set; }

        /// <summary>
        /// Hex of the AES-encrypted JSON of an EncryptedData object, written by Encrypt and read by
        /// Decrypt.
        /// </summary>
        [JsonProperty(PropertyName = "encryptedData")]
        internal string EncryptedHex { get; set; }

        [JsonIgnore]
        public Uri ServiceUrl =>
            string.IsNullOrEmpty(SavedServiceUrl)
                ? QrZahlteilServiceApi.DefaultServiceUri
                : new Uri(SavedServiceUrl);

        [JsonIgnore]
        public bool HasReceivingAppId => !string.IsNullOrEmpty(ReceivingAppId);

        [JsonIgnore]
        public PictureFormat PictureFormat
        {
            // When no format key was saved but the old transferPicture flag is true, the result is
            // SeparatePictures; otherwise the helper maps the key, null included, to a format.
            get =>
                PictureFormatKey == null && (TransferPicture ?? false)
                    ? PictureFormat.SeparatePictures
                    : PictureFormatHelper.FromKey(PictureFormatKey);

            set
            {
                PictureFormatKey = PictureFormatHelper.ToKey(value);
                // Clearing the old flag stops it from overriding the getter when the key is null
                // later.
                TransferPicture = null;
            }
        }

        /// <summary>
        /// Tells "never saved" apart from an explicit false, which AutostartEnabled alone cannot
        /// show.
        /// </summary>
        [JsonIgnore]
        public bool HasAutostartEnabled => AutostartEnabledKey != null;

        [JsonIgnore]
        public bool AutostartEnabled
        {
            get => AutostartEnabledKey ?? false;
            set => AutostartEnabledKey = value;
        }

        [JsonIgnore]
        public Setting.EncryptionAlgo EncryptionAlgo
        {
            get => Setting.EncryptionAlgoHelper.FromKey(EncryptionAlgoKey);
            set => EncryptionAlgoKey = Setting.EncryptionAlgoHelper.ToKey(value);
        }

        [JsonIgnore]
        public byte[] Secret
        {
            get => SecretHex == null ? null : Utils.FromHex(SecretHex);
            set => SecretHex = value == null ? null : Utils.ToHex(value);
        }

        [JsonIgnore]
        public byte[] IV
        {
            get => IVHex == null ? null : Utils.FromHex(IVHex);
            set => IVHex = value == null ? null : Utils.ToHex(value);
        }

        /// <summary>
        /// The id is turned into its string key, so both overloads check the same list.
        /// </summary>
        public bool UserMessageSeen(UserMessageId message)
        {
            return UserMessageSeen(UserMessageIdHelper.ToKey(message));
        }

        public bool UserMessageSeen(string messageKey)
        {
            // List.Contains uses default string equality, so keys must match exactly, including
            // case.
            return UserMessagesSeen.Contains(messageKey);
        }

        [JsonIgnore]
        public Setting.ProxyServer ProxyServer
        {
            // A missing or empty type key means the system proxy; the service URL is passed along
            // with the stored proxy URL, credentials and auth type.
            get =>
                Setting.ProxyServer.Create(
                    string.IsNullOrEmpty(ProxyTypeKey) ? Setting.ProxyServerType.System :
                    Setting.ProxyServerConfigHelper.FromKey(ProxyTypeKey),
                    ServiceUrl,
                    ProxyUrl,
                    ProxyUsername,
                    ProxyPassword,
                    ProxyAuthType);
            // A null value stores the system type and clears URL and credentials; ProxyAuthType is
            // left as it was stored.
            set
            {
                ProxyTypeKey = Setting.ProxyServerConfigHelper.ToKey(value?.Type ?? Setting.ProxyServerType.System);
                ProxyUrl = value?.Url?.OriginalString;
                ProxyUsername = value?.Username;
                ProxyPassword = value?.Password;
            }
        }

        [JsonIgnore]
        public Setting.WindowsHotKey ScanFromScreenHotKey
        {
            get
            {
                // Nothing saved yet: Ctrl+Shift+F12.
                if (HotKeyScanFromScreenKey == null)
                    return DefaultScanFromScreenHotKey;

                // Explicitly cleared by the user: no hot key.
                if (HotKeyScanFromScreenKey == HotKeyUndefined)
                    return null;

                // A saved key without saved modifiers means no modifiers.
                var modifiers = (KeyModifiers) (HotKeyScanFromScreenModifiers ?? (int) KeyModifiers.None);
                var key = (Keys) HotKeyScanFromScreenKey;

                return new Setting.WindowsHotKey(key, modifiers);
            }
            set
            {
                // Null is stored as Keys.None rather than null, so after a reload the getter
                // returns null instead of the default hot key.
                HotKeyScanFromScreenKey = (int?) (value == null
                    ? (Keys) HotKeyUndefined
                    : value.Key);

                HotKeyScanFromScreenModifiers = (int?) (value == null
                    ? KeyModifiers.None
                    : value.Modifiers);
            }
        }

        [JsonIgnore] public static readonly Setting.WindowsHotKey DefaultScanFromScreenHotKey =
            new Setting.WindowsHotKey(Keys.F12, KeyModifiers.Control | KeyModifiers.Shift);

        [JsonIgnore] private static readonly int HotKeyUndefined = (int) Keys.None;

        [JsonIgnore]
        public TimeSpan SendToAppDelay
        {
            get => TimeSpan.FromMilliseconds(SendToAppDelayMs);
            // Convert.ToInt32 rounds to the nearest integer, with halves going to even: 1.5 ms
            // becomes 2 and 2.5 ms also becomes 2. A span beyond Int32 milliseconds (about 24.8
            // days) throws OverflowException.
            set => SendToAppDelayMs = Convert.ToInt32(value.TotalMilliseconds);
        }

        internal Setting.EncryptedData Decrypt()
        {
            // With nothing stored, callers get an empty EncryptedData rather than null.
            if (EncryptedHex == null)
                return new Setting.EncryptedData();

            // Reverses Encrypt: hex to bytes, AES decryption to JSON text, then deserialization.
            return JsonConvert.DeserializeObject<Setting.EncryptedData>(
                CreateEncryption().Decrypt(Utils.FromHex(EncryptedHex)));
        }

        internal void Encrypt(Setting.EncryptedData data)
        {
            // Null clears the stored blob, so the next Decrypt returns an empty object.
            if (data == null)
            {
                EncryptedHex = null;
                return;
            }

            var plainJson = JsonConvert.SerializeObject(data);

            EncryptedHex = Utils.ToHex(CreateEncryption()
                .Encrypt(plainJson));
        }

        /// <summary>
        /// Each call builds a new AesEncryption from the UTF-8 bytes of the same two constants, so
        /// Encrypt and Decrypt always use the same key and IV.
        /// </summary>
        private static AesEncryption CreateEncryption()
        {
            var key = System.Text.Encoding.UTF8.GetBytes(Constants.SettingsEncryptionKey);
            var iv = System.Text.Encoding.UTF8.GetBytes(Constants.SettingsEncryptionIv);

            return new AesEncryption(key, iv);
        }
    }
}

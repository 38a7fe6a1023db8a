/*
 * Resolves the application's effective configuration by layering an optional predefined settings
 * file, deserialized with Newtonsoft.Json into PredefinedSettingData, over the user's own
 * SettingData. Wherever the predefined data defines a value it wins; otherwise the user value or a
 * built-in default applies. MergedSettings creates and refreshes the license, API and
 * identification value providers in its constructor, picking each by a string key, so provider
 * failures surface when the settings object is built. Helper classes translate between enum values
 * and the string keys stored in files, proxy settings become ProxyServer objects, autostart lives
 * in the current user's Run key, and WindowsHotKey compares and renders key combinations.
 */
using Microsoft.Win32;
using System;
using RenraNex.QrZahlteilScanner.WinUi.Properties;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.ComponentModel;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using System.Text;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using System.Security.Cryptography;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    /// <summary>
    /// Turns launch at logon on and off through a value named AppName in the current user's Run
    /// key.
    /// </summary>
    internal static class Autostart
    {
        /// <summary>
        /// Opened once, for the whole process lifetime, with write access to the current user's Run
        /// key, which is created where it does not exist yet (Mono's own registry).
        /// </summary>
        private static readonly RegistryKey Autorun = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run");

        private const string AppName = "ChQrScanner";

        public static bool IsConfigured()
        {
            // Checks only that the value exists, not that it points to the running executable.
            return Autorun.GetValue(AppName) != null;
        }

        public static void UpdateConfig(bool value)
        {
            if (value)
            {
                Autorun.SetValue(AppName, Application.ExecutablePath);
            }
            else
            {
                // Removing a missing value is allowed, so turning autostart off twice does not
                // throw.
                Autorun.DeleteValue(AppName, throwOnMissingValue: false);
            }
        }
    }

    /// <summary>
    /// Maps encryption algorithms to the strings stored in settings; Undefined corresponds to null
    /// and Unencrypted to an empty string.
    /// </summary>
    internal static class EncryptionAlgoHelper
    {
        public static string ToKey(EncryptionAlgo value)
        {
            return Mapping[value];
        }

        public static EncryptionAlgo FromKey(string value)
        {
            // Single throws InvalidOperationException for a string with no mapping, unlike the
            // other helpers here, which fall back to a default.
            return Mapping.Single(o => o.Value == value).Key;
        }

        private static readonly Dictionary<EncryptionAlgo, string> Mapping = new Dictionary<EncryptionAlgo, string>
        {
            { EncryptionAlgo.Undefined, null },
            { EncryptionAlgo.Unencrypted, string.Empty },
            { EncryptionAlgo.Aes256Cbc, "AES/256/CBC" }
        };
    }

    internal static class FormVisibilityHelper
    {
        public static string ToKey(FormVisibility value)
        {
            return Mapping[value];
        }

        /// <summary>
        /// Unknown or null keys fall back to MinimizedToTray, so a misspelt value in a settings
        /// file still loads.
        /// </summary>
        public static FormVisibility FromKey(string value)
        {
            if (!Mapping.ContainsValue(value))
            {
                return FormVisibility.MinimizedToTray;
            }

            return Mapping.Single(o => o.Value == value).Key;
        }

        private static readonly Dictionary<FormVisibility, string> Mapping = new Dictionary<FormVisibility, string>
        {
            { FormVisibility.Normal, "normal" },
            { FormVisibility.Minimized, "minimized" },
            { FormVisibility.MinimizedToTray, "minimizedToTray" },
            { FormVisibility.Quit, "quit" }
        };
    }

    /// <summary>
    /// Proxy configuration for outgoing connections. The type is fixed at construction, while the
    /// address and credentials may be filled later.
    /// </summary>
    public class ProxyServer
    {
        public ProxyServerType Type { get; }

        public Uri Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public ProxyServer(ProxyServerType type)
        {
            Type = type;
        }

        /// <summary>
        /// Builds the proxy for the given type. uri is the target used to query the system proxy,
        /// and proxyUrl, username and password are used only for Manual.
        /// </summary>
        internal static ProxyServer Create(ProxyServerType type, Uri uri, string proxyUrl, string username, string password, string authType)
        {
            switch (type)
            {
                case ProxyServerType.None:
                    return new ProxyServer(ProxyServerType.None);
                case ProxyServerType.System:
                    var systemProxy = WebRequest.GetSystemWebProxy();
                    var systemServer = new ProxyServer(ProxyServerType.System);
                    // If the system proxy skips this target, a System server with no Url or
                    // credentials is returned.
                    if (systemProxy.IsBypassed(uri))
                    {
                        return systemServer;
                    }

                    systemServer.Url = systemProxy.GetProxy(uri);

                    if (systemProxy.Credentials == null)
                    {
                        return systemServer;
                    }

                    // authType is passed as the authentication scheme, with null replaced by an
                    // empty string.
                    var credentials = systemProxy.Credentials.GetCredential(uri, authType ?? string.Empty);
                    systemServer.Username = credentials.UserName;
                    systemServer.Password = credentials.Password;

                    return systemServer;
                case ProxyServerType.Manual:
                    // A relative or malformed proxyUrl throws UriFormatException while this object
                    // is built.
                    return new ProxyServer(ProxyServerType.Manual)
                    {
                        Url = proxyUrl == null ? null : new Uri(proxyUrl, UriKind.Absolute),
                        Username = username,
                        Password = password
                    };
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        public override string ToString()
        {
            // Only the Type, Url, Username and whether a password is set are formatted; the
            // password is never included.
            return string.Format("Type: {0}, Url: {1}, Username: {2}, Password is specified: {3}", Type, Url, Username, !string.IsNullOrEmpty(Password));
        }
    }

    /// <summary>
    /// Combines the user's settings with an optional predefined configuration. Most properties take
    /// the predefined value when one is set and otherwise fall back to the user value or a default.
    /// </summary>
    internal class MergedSettings
    {
        public readonly SettingData UserSpecific;

        private readonly PredefinedSettingData _predefined;

        /// <summary>
        /// Updates are allowed when there is no predefined configuration; with one, its flag
        /// decides.
        /// </summary>
        public bool AllowUpdateApp => _predefined?.AllowUpdateApp ?? true;

        /// <summary>
        /// A non-null predefined id wins over the user's id.
        /// </summary>
        public string ReceivingAppId => _predefined?.ReceivingAppId ?? UserSpecific.ReceivingAppId;

        public string AutoSavePicturesDirectory => UserSpecific.AutoSavePicturesDirectory;

        public bool HasReceivingAppId => (_predefined?.HasReceivingAppId ?? false) || UserSpecific.HasReceivingAppId;

        public string SessionId => UserSpecific.SessionId;

        public byte[] Secret => UserSpecific.Secret;

        public byte[] Iv => UserSpecific.IV;

        public Uri ServiceUrl => UserSpecific.ServiceUrl;

        public PictureFormat PictureFormat => UserSpecific.PictureFormat;

        public bool IsPredefinedReceivingAppId => _predefined?.HasReceivingAppId ?? false;

        public FormVisibility StartupVisibility => _predefined?.StartupVisibility ?? FormVisibility.MinimizedToTray;

        public FormVisibility ClosedVisibility => _predefined?.ClosedVisibility ?? FormVisibility.MinimizedToTray;

        /// <summary>
        /// ?? binds tighter than ?:, so when the predefined data defines autostart that value is
        /// used; otherwise the user's setting applies.
        /// </summary>
        public bool AutostartEnabled => IsPredefinedAutostartEnabled ? _predefined?.AutostartEnabled ?? false : UserSpecific.AutostartEnabled;

        public bool IsPredefinedAutostartEnabled => _predefined?.HasAutostartDefined ?? false;

        public IValueProvider LicenseKeyProvider { get; }

        public IValueProvider ApiKeyProvider { get; }

        /// <summary>
        /// True only when the predefined data names an API key provider and that provider yields a
        /// non-empty value; Get is called on each read.
        /// </summary>
        public bool IsPredefinedApiKey => (_predefined?.HasApiKeyProvider ?? false) && !string.IsNullOrEmpty(ApiKeyProvider.Get());

        /// <summary>
        /// Either a license key or a predefined API key unlocks the full version.
        /// </summary>
        public bool IsFullVersion => HasLicenseKey() || IsPredefinedApiKey;

        public IValueProvider IdentificationKeyProvider { get; }

        /// <summary>
        /// The predefined proxy is rebuilt by PredefinedSettingData on every read, so system proxy
        /// lookups repeat each time.
        /// </summary>
        public ProxyServer ProxyServer => (_predefined?.HasProxyServer ?? false) ? _predefined.ProxyServer : UserSpecific.ProxyServer;

        public bool IsPredefinedProxyServer => _predefined?.HasProxyServer ?? false;

        /// <summary>
        /// With a predefined configuration its flag always decides, because it is a plain bool
        /// defaulting to true; the user value counts only without one.
        /// </summary>
        public bool PersistDebtorAddress => _predefined?.PersistDebtorAddress ?? UserSpecific.PersistDebtorAddress;

        /// <summary>
        /// data must not be null, but predefined may be. Each provider is created and refreshed at
        /// once, so an executable provider runs here and its timeout or errors propagate out of the
        /// constructor.
        /// </summary>
        public MergedSettings(SettingData data, PredefinedSettingData predefined)
        {
            UserSpecific = data ?? throw new ArgumentNullException(nameof(data));
            _predefined = predefined;

            LicenseKeyProvider = CreateLicenseKeyProvider();
            LicenseKeyProvider.Refresh();

            ApiKeyProvider = CreateApiKeyProvider();
            ApiKeyProvider.Refresh();

            IdentificationKeyProvider = CreateIdentificationKeyProvider();
            IdentificationKeyProvider.Refresh();
        }

        public bool IsAgbAccepted(string agbId)
        {
            // Accepted if either source recorded this id. Without predefined data the left
            // comparison is null against agbId, so a null agbId matches.
            return _predefined?.LastAgbId == agbId || UserSpecific.LastAgbId == agbId;
        }

        public string CreateProxyInfoString()
        {
            return ProxyServer == null ? "No proxy server" : string.Format("IsPredefined {0}, Type {1}, Url {2}, Username {3}, Password is specified: {4}", IsPredefinedProxyServer, ProxyServer.Type, ProxyServer.Url, ProxyServer.Username, !string.IsNullOrEmpty(ProxyServer.Password));
        }

        private IValueProvider CreateLicenseKeyProvider()
        {
            // A predefined key with any non-null value, even empty, selects the predefined source
            // for both the key and its parameters.
            var fromPredefined = _predefined?.LicenseProviderKey != null;
            var key = fromPredefined ? _predefined.LicenseProviderKey : UserSpecific.LicenseProviderKey;

            switch (key)
            {
                case null:
                case "":
                    // Null or empty keys fall back to the static provider of the chosen source.
                    return fromPredefined ? new StaticProvider(_predefined) : new StaticProvider(UserSpecific);
                case StaticProvider.Key:
                    return fromPredefined ? new StaticProvider(_predefined) : new StaticProvider(UserSpecific);
                case Licencing.Executable.Key:
                    return fromPredefined ? new Licencing.Executable(_predefined.LicenseProviderParameter) : new Licencing.Executable(UserSpecific);
                default:
                    // Unknown provider names throw, so a misconfigured file stops the settings
                    // from loading.
                    throw new ArgumentException(@"Unknown license key provider " + key);
            }
        }

        private IValueProvider CreateApiKeyProvider()
        {
            // API keys are configured only in predefined data; without it the resource-based
            // provider is used.
            var key = _predefined?.ApiKeyProviderKey;

            switch (key)
            {
                case null:
                case "":
                    return new ResxProvider();
                case ResxProvider.Key:
                    return new ResxProvider();
                case TextFileProvider.Key:
                    // Reached only with a non-null key, so _predefined is set here.
                    return new TextFileProvider(_predefined);
                case Licencing.Executable.Key:
                    return new Licencing.Executable(_predefined?.ApiKeyProviderParameter);
                default:
                    throw new ArgumentException(@"Unknown api key provider " + key);
            }
        }

        private IValueProvider CreateIdentificationKeyProvider()
        {
            // Identification likewise comes only from predefined data and defaults to an empty
            // value.
            var key = _predefined?.IdentificationProviderKey;

            switch (key)
            {
                case null:
                case "":
                    return new EmptyProvider();
                case EmptyProvider.Key:
                    return new EmptyProvider();
                case HashedDomainUsernameProvider.Key:
                    return new HashedDomainUsernameProvider();
                case Licencing.Executable.Key:
                    return new Licencing.Executable(_predefined?.IdentificationProviderParameter);
                default:
                    throw new ArgumentException(@"Unknown identification key provider " + key);
            }
        }

        public bool HasLicenseKey()
        {
            return !string.IsNullOrEmpty(LicenseKeyProvider.Get());
        }

        public bool IsLicenseKeyEditable()
        {
            // A predefined API key locks license entry even when the license provider itself is
            // editable.
            return !IsPredefinedApiKey && LicenseKeyProvider.IsEditable;
        }
    }

    /// <summary>
    /// Deserialized by Newtonsoft.Json from the predefined settings file. JsonProperty lets it fill
    /// private setters and private properties, and JsonIgnore marks the values computed from them.
    /// </summary>
    internal class PredefinedSettingData
    {
        [JsonProperty(PropertyName = "receivingAppId")]
        public string ReceivingAppId { get; private set; }

        [JsonIgnore] public bool HasReceivingAppId => ReceivingAppId != null;

        [JsonProperty(PropertyName = "lastAgbId")]
        public string LastAgbId { get; set; }

        [JsonProperty(PropertyName = "allowUpdateApp")]
        public bool AllowUpdateApp { get; private set; }

        [JsonProperty(PropertyName = "startupVisibility")]
        internal string StartupVisibilityKey { get; private set; }

        /// <summary>
        /// Null when the file omits the key, letting MergedSettings apply its default; an unknown
        /// key becomes MinimizedToTray.
        /// </summary>
        [JsonIgnore] public FormVisibility? StartupVisibility => StartupVisibilityKey == null ? (FormVisibility?) null : FormVisibilityHelper.FromKey(StartupVisibilityKey);

        [JsonProperty(PropertyName = "closedVisibility")]
        internal string ClosedVisibilityKey { get; private set; }

        [JsonIgnore] public FormVisibility? ClosedVisibility => ClosedVisibilityKey == null ? (FormVisibility?) null : FormVisibilityHelper.FromKey(ClosedVisibilityKey);

        [JsonProperty(PropertyName = "autostartEnabled")]
        public bool? AutostartEnabled { get; private set; }

        [JsonIgnore] public bool HasAutostartDefined => AutostartEnabled.HasValue;

        [JsonProperty(PropertyName = "proxyType")]
        private string ProxyTypeKey { get; set; }

        /// <summary>
        /// Any present proxyType, even an empty string, counts as defined.
        /// </summary>
        [JsonIgnore] public bool HasProxyServer => ProxyTypeKey != null;

        [JsonProperty(PropertyName = "proxyUrl")]
        private string ProxyUrl { get; set; }

        [JsonProperty(PropertyName = "proxyUsername")]
        private string ProxyUsername { get; set; }

        [JsonProperty(PropertyName = "proxyPassword")]
        private string ProxyPassword { get; set; }

        [JsonProperty(PropertyName = "proxyAuthType")]
        private string ProxyAuthType { get; set; }

        [JsonProperty("licenseProvider")]
        public string LicenseProviderKey { get; set; }

        [JsonProperty("licenseProviderParameter")]
        public ValueProviderParameter LicenseProviderParameter { get; set; }

        [JsonProperty("licenseKey")]
        public string LicenseKey { get; set; }

        [JsonProperty("apiKeyProvider")]
        public string ApiKeyProviderKey { get; set; }

        [JsonIgnore]
        public bool HasApiKeyProvider => ApiKeyProviderKey != null;

        [JsonProperty("apiKeyProviderParameter")]
        public ValueProviderParameter ApiKeyProviderParameter { get; set; }

        [JsonProperty("identificationProvider")]
        public string IdentificationProviderKey { get; set; }

        [JsonProperty("identificationProviderParameter")]
        public ValueProviderParameter IdentificationProviderParameter { get; set; }

        /// <summary>
        /// A missing persistDebtorAddress leaves the initializer's true.
        /// </summary>
        [DefaultValue(true)]
        [JsonProperty("persistDebtorAddress", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public bool PersistDebtorAddress { get; set; } = true;

        /// <summary>
        /// An empty type means System, and an unrecognised one also ends as System. The system
        /// proxy is queried for the default service address.
        /// </summary>
        [JsonIgnore]
        public ProxyServer ProxyServer => ProxyServer.Create(string.IsNullOrEmpty(ProxyTypeKey) ? ProxyServerType.System : ProxyServerConfigHelper.FromKey(ProxyTypeKey), QrZahlteilServiceApi.DefaultServiceUri, ProxyUrl, ProxyUsername, ProxyPassword, ProxyAuthType);
    }

    internal static class ProxyServerConfigHelper
    {
        /// <summary>
        /// The indexer throws KeyNotFoundException for a value outside Mapping.
        /// </summary>
        public static string ToKey(ProxyServerType value)
        {
            return Mapping[value];
        }

        /// <summary>
        /// Unknown or null keys yield System.
        /// </summary>
        public static ProxyServerType FromKey(string value)
        {
            if (!Mapping.ContainsValue(value))
            {
                return ProxyServerType.System;
            }

            return Mapping.Single(o => o.Value == value).Key;
        }

        private static readonly Dictionary<ProxyServerType, string> Mapping = new Dictionary<ProxyServerType, string>
        {
            { ProxyServerType.None, "none" },
            { ProxyServerType.System, "system" },
            { ProxyServerType.Manual, "manual" }
        };
    }

    /// <summary>
    /// Path and arguments for an external program provider, filled from JSON through the private
    /// setters.
    /// </summary>
    public class ValueProviderParameter
    {
        [JsonProperty(PropertyName = "path")]
        public string Path { get; private set; }

        [JsonProperty(PropertyName = "arguments")]
        public string Arguments { get; private set; }
    }

    public class WindowsHotKey
    {
        public Keys Key { get; }

        public KeyModifiers Modifiers { get; }

        public WindowsHotKey(Keys key, KeyModifiers modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }

        /// <summary>
        /// Two nulls are the same and one null is not; otherwise key and modifiers must both match.
        /// </summary>
        public static bool Same(WindowsHotKey first, WindowsHotKey second)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null && second != null || first != null && second == null)
            {
                return false;
            }

            return first.Is(second.Key, second.Modifiers);
        }

        internal bool Is(Keys key, KeyModifiers modifiers)
        {
            return Key == key && Modifiers == modifiers;
        }

        /// <summary>
        /// Renders modifiers in the fixed order Strg, Shift, Alt before the key name, so Control
        /// and Shift with Keys.S gives "Strg+Shift+S". Other modifier flags are not shown.
        /// </summary>
        internal string ToText()
        {
            var sb = new StringBuilder();
            if (Modifiers.HasFlag(KeyModifiers.Control))
            {
                sb.Append("Strg+");
            }

            if (Modifiers.HasFlag(KeyModifiers.Shift))
            {
                sb.Append("Shift+");
            }

            if (Modifiers.HasFlag(KeyModifiers.Alt))
            {
                sb.Append("Alt+");
            }

            sb.Append(Key);

            return sb.ToString();
        }

        public override string ToString()
        {
            return $"[{nameof(Key)}: {Key}], [{nameof(Modifiers)}: {Modifiers}]";
        }
    }
}

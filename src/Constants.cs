namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// File names of the settings folder and the key of the encrypted settings field.
    /// </summary>
    internal static class Constants
    {
        public const string AppDataFolderName = "QrZahlteilScanner";
        public const string SettingsFileName = "settings.json";
        public const string PredefinedSettingsFileName = "predefinedSettings.json";
        public const string ReceiverConfigsFileName = "receiverConfigs.xml";

        /// <summary>
        /// Placeholders: AES needs exactly 32 key bytes and 16 IV bytes.
        /// </summary>
        public const string SettingsEncryptionKey = "REPLACE_WITH_SETTINGS_KEY_32_CHR";
        public const string SettingsEncryptionIv = "REPLACE_SET_IV__";

        /// <summary>
        /// Loopback port the running instance listens on, so a second start can find it.
        /// </summary>
        public const int SingleInstancePort = 47291;
    }
}

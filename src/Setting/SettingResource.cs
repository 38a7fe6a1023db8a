namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    internal static class SettingResource
    {
        /// <summary>
        /// JSON name of the encrypted field, in settings.json and in its shadow copy.
        /// </summary>
        public const string EncryptedDataClass = "encryptedData";
    }
}

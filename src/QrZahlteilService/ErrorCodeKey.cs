namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    /// Error keys that have a local translation in QrZahlteilServiceRes.
    /// </summary>
    internal static class ErrorCodeKey
    {
        public const string ScannerEncryptionMismatch = "SCANNER_ENCRYPTION_MISMATCH";
        public const string LicenseKeyInUse = "LICENSE_KEY_IN_USE";
    }
}

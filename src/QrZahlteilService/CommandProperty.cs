/*
 * Property names used inside the result, error and data nodes of the service protocol. Each value
 * is the exact spelling exchanged with the service, so changing a value breaks matching with it,
 * while renaming a constant does not.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    /// Property names inside the result, error and data nodes, camelCase like the register request.
    /// </summary>
    internal static class CommandProperty
    {
        /// <summary>
        /// The property that holds one of the ResultType values in a result node.
        /// </summary>
        public const string Type = "type";
        public const string Version = "version";
        public const string Code = "code";
        public const string Key = "key";
        public const string Text = "text";
        public const string SessionId = "sessionId";
        public const string LicensedUntil = "licensedUntil";
        public const string IsPaymentConfirmed = "isPaymentConfirmed";
        public const string CustomParameter = "customParameter";
        public const string PairingData = "pairingData";
        public const string PairingCode = "pairingCode";
        public const string EncryptionKey = "encryptionKey";
        public const string InitVector = "initVector";
        public const string Data = "data";
        public const string DeviceName = "deviceName";
        public const string Raw = "raw";
        public const string Pictures = "pictures";
        public const string Pdf = "pdf";
    }
}

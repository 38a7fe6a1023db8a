namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    /// Envelope names of the service protocol: the command values sent and the top-level nodes
    /// received.
    /// </summary>
    internal static class Command
    {
        public const string ServiceIdentifier = "qr-zahlteil-scanner";
        public const string Register = "register";
        public const string Ping = "ping";
        public const string Result = "result";
        public const string Error = "error";
    }
}

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    /// Values of the type property of a result node.
    /// </summary>
    internal static class ResultType
    {
        public const string Welcome = "welcome";
        public const string PairingCompleted = "pairingCompleted";
        public const string Scanned = "scanned";
        public const string ScannedBatch = "scannedBatch";
        public const string Unpaired = "unpaired";
    }
}

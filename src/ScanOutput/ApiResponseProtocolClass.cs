namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    /// <summary>
    /// Node and property names of the API mode's JSON output. Names that share one node differ.
    /// </summary>
    internal static class ApiResponseProtocolClass
    {
        public const string VersionNumber = "version";
        public const string EventNodeName = "event";
        public const string DataNodeName = "data";
        public const string MetaNodeName = "meta";
        public const string EventNameClass = "eventName";
        public const string ScanTypeClass = "scanType";
        public const string QrCodeClass = "qrCode";
        public const string PicturesNodeName = "pictures";
        public const string PdfClass = "pdf";
    }
}

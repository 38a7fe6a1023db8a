namespace RenraNex.QrZahlteilScanner.WinUi
{
    static partial class Program
    {
        /// <summary>
        /// Command-line switches, matched exactly: -mode api [-closeafterscan] [-testdata].
        /// </summary>
        internal const string ParamUsageMode = "-mode";
        internal const string UsageModeApi = "api";
        internal const string ParamCloseAfterScan = "-closeafterscan";
        internal const string ParamTestData = "-testdata";
    }
}

/*
 * Settings for API mode. Close-after-scan and test data are set internally, output defaults to a
 * no-op and may be replaced, and scanned batches are never accepted.
 */
using RenraNex.QrZahlteilScanner.WinUi.ScanOutput;

namespace RenraNex.QrZahlteilScanner.WinUi.UsageMode
{
    internal class ApiModeParameter : IUsageModeParameter
    {
        public bool CloseAfterScan { get; internal set; }

        public IScanOutput Output { get; set; } = new NullOutput();

        public bool TestData { get; internal set; }
        public bool AcceptScannedBatch => false;
    }
}

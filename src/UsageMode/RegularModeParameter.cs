/*
 * Settings for regular mode, all fixed: never close after a scan, write no output, use no test
 * data and accept scanned batches.
 */
using RenraNex.QrZahlteilScanner.WinUi.ScanOutput;

namespace RenraNex.QrZahlteilScanner.WinUi.UsageMode
{
    internal class RegularModeParameter : IUsageModeParameter
    {
        public bool CloseAfterScan => false;

        public IScanOutput Output => new NullOutput();

        public bool TestData => false;
        public bool AcceptScannedBatch => true;
    }
}

/*
 * Contract for a sink that receives the JSON built from a scan, with a text to show for it.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    internal interface IScanOutput
    {
        string DisplayText
        {
            get;
        }

        void Write(JsonOutput scanned);
    }
}

/*
 * Output that does nothing: it has no display text and Write ignores the scan. Usage-mode
 * parameters use it where no output is needed.
 */
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    internal class NullOutput : IScanOutput
    {
        public string DisplayText
        {
            get
            {
                return null;
            }
        }
        public void Write(JsonOutput scanned) {}
    }
}

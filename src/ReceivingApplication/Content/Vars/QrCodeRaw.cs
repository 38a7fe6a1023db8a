/*
 * Template variable passing the scanned text through unchanged; it always succeeds.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class QrCodeRaw : IVariable
    {
        public string Name { get; } = @"QrCodeRaw";

        public bool Eval(string text, out string value)
        {
            value = text;
            return true;
        }
    }
}

/*
 * Template variable returning the scanned text unchanged; it always reports success.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KompletteKodierzeileRaw : IVariable
    {
        public string Name { get; } = @"KompletteKodierzeileRaw";

        public bool Eval(string text, out string value)
        {
            value = text;
            return true;
        }
    }
}

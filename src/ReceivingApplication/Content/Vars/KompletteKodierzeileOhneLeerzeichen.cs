/*
 * Template variable returning the scanned text with every space character removed; tabs and line
 * breaks are kept, and it always succeeds.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KompletteKodierzeileOhneLeerzeichen : IVariable
    {
        public string Name { get; } = @"KompletteKodierzeileOhneLeerzeichen";

        public bool Eval(string text, out string value)
        {
            value = text.Replace(@" ", string.Empty);
            return true;
        }
    }
}

/*
 * Ignores the scanned text; Eval always succeeds with a one-character string holding the line
 * feed.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Liefert das Zeichen <see cref="int.ToString()">0x0A</see>
    /// </summary>
    internal class Lf : IVariable
    {
        public string Name { get; } = @"Lf";

        public bool Eval(string text, out string value)
        {
            value = "\n";
            return true;
        }
    }
}

/*
 * Ignores the scanned text; Eval always succeeds with a one-character string holding the carriage
 * return.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Liefert das Zeichen <see cref="int.ToString()">0x0D</see>
    /// </summary>
    internal class Cr : IVariable
    {
        public string Name { get; } = @"Cr";

        public bool Eval(string text, out string value)
        {
            value = "\r";
            return true;
        }
    }
}

/*
 * Template variable giving the participant number exactly as Kodierzeile returns it. When none is
 * found, the value is empty and Eval returns false.
 */
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Mögliche Ausgabe ist z.B. 01234567895
    /// </summary>
    internal class TeilnehmerNrUnformattiert : IVariable
    {
        public string Name { get; } = @"TeilnehmerNrUnformattiert";

        public bool Eval(string text, out string value)
        {
            var code = new Kodierzeile(text);
            var teilnehmerNr = code.GetTeilnehmerNrOrNull();
            value = teilnehmerNr ?? string.Empty;
            return teilnehmerNr != null;
        }
    }
}

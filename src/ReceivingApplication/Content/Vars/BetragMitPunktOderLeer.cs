using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Liefert einen Betrag mit Punkt oder wenn kein vorhanden ist einen leeren String.
    /// </summary>
    internal class BetragMitPunktOderLeer : IVariable
    {
        public bool Eval(string text, out string value)
        {
            var kodierzeile = new Kodierzeile(text);
            // A missing amount counts as success with an empty value, unlike BetragMitPunkt, which
            // then returns false.
            if (!kodierzeile.HasBetrag)
            {
                value = string.Empty;
                return true;
            }
            return new BetragMitPunkt().Eval(text, out value);
        }

        public string Name { get; } = @"BetragMitPunktOderLeer";
    }
}

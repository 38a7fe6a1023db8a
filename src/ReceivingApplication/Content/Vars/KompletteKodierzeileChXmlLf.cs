/*
 * Template variable that writes a coding line as five lines, Text1 to Text5: document type,
 * amount, amount check digit, reference number and participant number. Three of the values come
 * from the BetragMitPunkt, ReferenzNrUnformattiert and TeilnehmerNrUnformattiert variables, and
 * the rest are read directly from Kodierzeile.
 */
using System.Text;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KompletteKodierzeileChXmlLf : IVariable
    {
        public string Name { get; } = @"KompletteKodierzeileChXmlLf";

        public bool Eval(string text, out string value)
        {
            new BetragMitPunkt().Eval(text, out string betrag);
            new ReferenzNrUnformattiert().Eval(text, out string refNr);
            new TeilnehmerNrUnformattiert().Eval(text, out string teilnehmerNr);
            var kodierzeile  = new Kodierzeile(text);
            // The document type is filled only for ESR lines. The amount is blanked when the line
            // has none, so Text2 stays empty instead of showing 0.00.
            var belegArt = kodierzeile.IsEsr() ? kodierzeile.BelegArt : string.Empty;
            betrag = kodierzeile.HasBetrag ? betrag : string.Empty;
            var checkDigit = $@"{kodierzeile.GetBetragChecksum()}";
            value = ToXml(belegArt, betrag, checkDigit, refNr, teilnehmerNr);
            return true;
        }

        private string ToXml(string belegArt, string betrag, string checkDigit, string refNr, string teilnehmerNr)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"<Text1>" + belegArt + @"</Text1>");
            sb.AppendLine(@"<Text2>" + betrag + @"</Text2>");
            sb.AppendLine(@"<Text3>" + checkDigit + @"</Text3>");
            sb.AppendLine(@"<Text4>" + refNr + @"</Text4>");
            sb.AppendLine(@"<Text5>" + teilnehmerNr + @"</Text5>");
            return sb.ToString();
        }
    }
}

/*
 * Template variable giving the coding line's participant number as prefix, number and check digit
 * joined by hyphens. A missing number yields empty and false.
 */
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class TeilnehmerNrFormattiert : IVariable
    {
        public string Name { get; } = @"TeilnehmerNrFormattiert";

        public bool Eval(string text, out string value)
        {
            var code = new Kodierzeile(text);
            var teilnehmerNr = code.GetTeilnehmerNrOrNull();
            if (teilnehmerNr == null)
            {
                value = string.Empty;
                return false;
            }

            value = ToFormatted(teilnehmerNr);
            return true;
        }

        private string ToFormatted(string teilnehmerNr)
        {
            // Fewer than four characters yield an empty string, while Eval still returns true.
            if (teilnehmerNr.Length < 4)
                return string.Empty;

            var start = teilnehmerNr.Substring(0, 2);
            var check = teilnehmerNr.Substring(teilnehmerNr.Length - 1, 1);
            var inner = teilnehmerNr.Substring(start.Length, teilnehmerNr.Length - start.Length - check.Length);
            // For example, 010012345 splits into 01, 001234 and 5. Leading zeros are trimmed from
            // the middle part, giving 01-1234-5.
            return start + @"-" + inner.TrimStart('0') + @"-" + check;
        }
    }
}

/*
 * Structured view for a scanned coding line. It parses the raw text as a Kodierzeile and builds
 * its short text from a localized format. The format is filled with either the amount and currency
 * or a localized no-amount text.
 */
using System.Text;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    public class KodierzeileStructured : StructuredData
    {
        private readonly Kodierzeile _kodierzeile;
        private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

        public KodierzeileStructured(ScannedData qrData) : base(qrData)
        {
            _kodierzeile = new Kodierzeile(Data.Raw);
        }

        public override string ToShortText()
        {
            string betrag = _mainRes.GetString("scanresult.noamount");
            // The amount is shown only for lines long enough to be ESR and of a type with an
            // amount, formatted with two decimals and followed by the currency code.
            if (_kodierzeile.IsEsr()
                && _kodierzeile.HasBetrag)
            {
                string currency = _kodierzeile.GetCurrencyCode();
                betrag = _kodierzeile.GetBetragOrZero().ToString("N2") + " " + currency;
            }

            return string.Format(_mainRes.GetString("scanresult.kodierzeileformat"), betrag);
        }
    }
}

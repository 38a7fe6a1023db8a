/*
 * Template variable giving the coding line's amount with two decimals, a dot and no grouping, such
 * as 1234.5 as 1234.50. Without an amount it still writes 0.00 but returns false.
 */
using System.Globalization;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class BetragMitPunkt : IVariable
    {
        public string Name { get; } = @"BetragMitPunkt";


        public bool Eval(string text, out string value)
        {
            var nfi = new NumberFormatInfo { NumberDecimalDigits = 2, NumberDecimalSeparator = @".", NumberGroupSeparator = string.Empty };
            var kodierzeile = new Kodierzeile(text);
            value = kodierzeile.GetBetragOrZero().ToString(@"f", nfi);
            return kodierzeile.HasBetrag;
        }
    }
}

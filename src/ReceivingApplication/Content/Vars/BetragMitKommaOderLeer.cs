/*
 * Template variable giving the payment amount with a decimal comma, or an empty string. It reads
 * the text as a Swiss QR bill first, then as an EPC QR code. Eval returns true in every case, so
 * unreadable text yields an empty value rather than a failure.
 */
using System.Globalization;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class BetragMitKommaOderLeer
        : IVariable
    {
        public string Name { get; } = @"BetragMitKommaOderLeer";

        public bool Eval(string text, out string value)
        {
            if (QrDataStructured.IsParsableSwissQrBill(text))
            {
                var qrData = new QrDataStructured(text);
                value = ToTextOrEmpty(qrData.GetBetragOrZero());
                return true;
            }

            var qrCode = new EpcQrCode(text);
            if (qrCode.IsValid())
            {
                value = ToTextOrEmpty(qrCode.GetBetragOrZero());
                return true;
            }

            value = string.Empty;
            return true;
        }

        private static string ToTextOrEmpty(decimal amount)
        {
            // A zero amount also becomes empty, so a missing amount and 0.00 look the same.
            if (amount == decimal.Zero)
                return string.Empty;

            // Two decimals and no grouping: 1234.5 becomes 1234,50.
            var nfi = new NumberFormatInfo { NumberDecimalDigits = 2, NumberDecimalSeparator = @",", NumberGroupSeparator = string.Empty };
            return amount
                .ToString(@"f", nfi);
        }
    }
}

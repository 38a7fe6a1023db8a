using System;
using System.Globalization;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    /// <summary>
    /// Data structure of the QR part, refered to https://de.wikipedia.org/wiki/European_Payments_Council_Quick_Response_Code
    /// </summary>
    internal class EpcQrCode
    {
        public string[] Lines { get; }

        public EpcQrCode(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            Lines = LinebreakNormalizer.Split(value);
        }

        public string GetCreditorName()
        {
            return Lines[5];
        }

        public decimal GetBetragOrZero()
        {
            if (!HasBetrag)
                return decimal.Zero;

            // The three-character prefix is skipped, so EUR12.50 yields 12.50, parsed with a dot
            // as decimal separator. The prefix is never read; Currency always reports EUR.
            string raw = Lines[7].Substring(3);
            var numberFormat = new NumberFormatInfo
            {
                NumberDecimalSeparator = "."
            };
            return decimal.Parse(raw, numberFormat);
        }

        /// <summary>
        /// The amount line needs more than the three prefix characters, so a bare EUR counts as no
        /// amount.
        /// </summary>
        public bool HasBetrag => Lines.Length >= 8 && !String.IsNullOrEmpty(Lines[7]) && Lines[7].Length > 3;

        public string Currency => "EUR";

        public bool IsValid()
        {
            return Lines.Length >= 8 && Lines[0].StartsWith("BCD", StringComparison.OrdinalIgnoreCase);
        }

        public static bool Matches(string raw)
        {
            return new EpcQrCode(raw).IsValid();
        }
    }
}

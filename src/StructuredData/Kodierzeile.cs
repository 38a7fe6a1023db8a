/*
 * Parses a Swiss payment slip coding line. The first two characters give the voucher type, which
 * decides whether an amount is present and whether it is CHF or EUR. For types with an amount, ten
 * digits of hundredths and one check digit follow. Reference and participant numbers are cut out
 * around the separators > and + and before the final >.
 */
using System;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    /// <summary>
    /// Warning: This won't be used for the Swiss QR bill's QR code, rather the line code (amount, currency, account number, ref. nr.), thus the ESR part!
    /// </summary>
    internal class Kodierzeile
    {
        // Docs: https://de.wikipedia.org/wiki/Codierzeile
        //       https://www.post.ch/-/media/post-ch/files/privatkunden/zahlen-und-einzahlen/einzahlungen/einzahlungsmoeglichkeiten-und-vorlagen_m_backup/vorlageneinzahlungsschein.pdf?vs=1

        private const int BetragIndexSeparator = 13;

        /// <summary>
        /// Voucher types that carry an amount. GetCurrencyCode maps 01 and 04 to CHF and 11 and 14
        /// to EUR.
        /// </summary>
        private static readonly string[] BelegArtMitBetrag = new[] {"01", "11", "04", "14"};

        /// <summary>
        /// What kind of voucher is that? One of 5 values [ 01, 11, 04, 14, 15 ]
        /// </summary>
        public string BelegArt
        {
            get
            {
                return Value.Substring(0, 2);
            }
        }

        public string Value { get; }

        public bool HasBetrag
        {
            get
            {
                return BelegArtMitBetrag.Contains(BelegArt);
            }
        }

        public Kodierzeile(string value)
        {
            Value = value ?? throw new ArgumentNullException("value");
        }

        public bool IsEsr()
        {
            // Only the length is checked: 41 characters or more count as ESR.
            return Value.Length >= 41;
        }

        public decimal GetBetragOrZero()
        {
            // Returns zero unless the type has an amount and the first > sits at index 13 or
            // later, after two type digits, ten amount digits and the check digit. A missing >
            // gives -1 and also returns zero.
            if (!HasBetrag
                || Value.IndexOf(">", StringComparison.OrdinalIgnoreCase) < BetragIndexSeparator)
                return decimal.Zero;

            // Reads ten digits from index 2 as hundredths, so 0000012345 gives 123.45.
            return decimal.Parse(Value.Substring(2, 10)) / 100;
        }

        public int? GetBetragChecksum()
        {
            // For types with an amount, the check digit is at index 12, right after the amount.
            // Otherwise, a > at index 3 means the single digit at index 2 is the check digit.
            if (HasBetrag)
                return int.Parse(Value.Substring(12, 1));

            if (Value.IndexOf(">", StringComparison.OrdinalIgnoreCase) == 3)
                return int.Parse(Value.Substring(2, 1));

            return null;
        }

        public string GetCurrencyCode()
        {
            if (new[] { "01", "04"}.Contains(BelegArt))
                return "CHF";

            if (new[] { "11", "14" }.Contains(BelegArt))
                return "EUR";

            return String.Empty;
        }

        public string GetReferenzNrOrNull()
        {
            if (!IsEsr())
                return null;

            int greaterThanIndex = Value.IndexOf(">", StringComparison.OrdinalIgnoreCase);
            int plusIndex = Value.LastIndexOf("+", StringComparison.OrdinalIgnoreCase);
            if (greaterThanIndex == -1
                || plusIndex == -1)
                return null;

            // Takes everything strictly between the first > and the last +.
            return Value.Substring(greaterThanIndex + 1, plusIndex - greaterThanIndex - 1);
        }

        public string GetTeilnehmerNrOrNull()
        {
            if (!Value.EndsWith(">"))
                return null;

            // Takes the nine characters just before the final >. For a 50-character line they
            // start at index 40.
            int teilnehmerNrStart = Value.Length - 9 - 1;
            return Value.Substring(teilnehmerNrStart, 9);
        }
        
        /// <summary>
        /// Returns the same unformatted value as GetTeilnehmerNrOrNull.
        /// </summary>
        public string GetTeilnehmerNrFormattedOrNull() => GetTeilnehmerNrOrNull();

        public override string ToString()
        {
            return Value;
        }
    }
}

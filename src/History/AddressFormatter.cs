/*
 * Turns a SwissQrBillAddress into multi-line display text: the name, the street, and a
 * zip-and-city line. Each part is included only when present, and the parts are separated by
 * newline characters. An address whose four parts are all null gives an empty string.
 */
using System.Text;

namespace RenraNex.QrZahlteilScanner.WinUi.History
{
    public static class AddressFormatter
    {
        public static string ToDisplayText(SwissQrBillAddress address)
        {
            var builder = new StringBuilder();
            if (address.Name != null)
            {
                builder.Append(address.Name);
            }

            if (address.Street != null)
            {
                // A newline goes in only when something comes before it, so a missing name does
                // not leave a blank first line.
                if (builder.Length > 0)
                {
                    builder.Append("\n");
                }
                builder.Append(address.Street);
            }

            var zipAndCity = Combine(address.Zip, address.City);
            if (zipAndCity != null)
            {
                if (builder.Length > 0)
                {
                    builder.Append("\n");
                }
                builder.Append(zipAndCity);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Joins two optional parts with a space, so "1234" and "Town" give "1234 Town". It returns
        /// null only when both parts are null, which lets the caller skip the whole line.
        /// </summary>
        private static string Combine(string first, string second)
        {
            if (first == null && second == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            if (first != null)
            {
                builder.Append(first);
                builder.Append(" ");
            }

            if (second != null)
            {
                builder.Append(second);
            }

            return builder.ToString();
        }
    }
}

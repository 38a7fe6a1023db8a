using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    internal class LicenseKey
    {
        private readonly string _licenseKey;

        public LicenseKey(string licenseKey)
        {
            _licenseKey = licenseKey ?? throw new ArgumentNullException(nameof(licenseKey));
        }

        public bool LooksValid()
        {
            return LooksValid(_licenseKey);
        }

        private static bool LooksValid(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return false;
            }

            // Hyphens and surrounding whitespace are ignored, so "12345-67890-12345-67890" and
            // "12345678901234567890" both pass this length check.
            var unformatted = GetUnformatted(licenseKey);
            if (unformatted.Length != 20)
            {
                return false;
            }

            if (!IsNumeric(unformatted))
            {
                return false;
            }

            // The key is two independent 10-digit blocks, each ending in its own check digit.
            return IsBlockValid(unformatted.Substring(0, 10)) && IsBlockValid(unformatted.Substring(10));
        }

        private static bool IsBlockValid(string block)
        {
            // The last digit of the block is the check digit; the first nine digits are the
            // payload.
            var checksum = int.Parse(block.Substring(block.Length - 1));
            var payload = block.Substring(0, block.Length - 1);
            return checksum == Modulo10(payload);
        }

        public string GetUnformatted()
        {
            return GetUnformatted(_licenseKey);
        }

        internal static string GetUnformatted(string licenseKey)
        {
            if (licenseKey == null)
            {
                return null;
            }

            // Only hyphens and outer whitespace are removed; inner spaces stay and later fail the
            // numeric check.
            return licenseKey.Trim().Replace("-", string.Empty);
        }

        private static bool IsNumeric(string value)
        {
            // Only ASCII digits match, so full-width or other Unicode digits are rejected.
            return Regex.IsMatch(value, @"^[0-9]+$");
        }

        /// <summary>
        /// Calculates the "Modulo 10" digit sum of the Luhn algorithm (http://de.wikipedia.org/wiki/Luhn-Pr%C3%BCfziffer)
        /// </summary>
        private static int Modulo10(string nummer)
        {
            // Create a list of integers from each character of the input string
            // String "123" => new List<int>() { 1, 2, 3 }
            return nummer
                .Select(c => c - '0')
                // Reverse the list values
                // { 1, 2, 3 } => { 3, 2, 1 }
                .Reverse()
                // Apply this function on each item i.e. number N and its index I
                // then return final collection
                .Select((thisNum, i) =>
                {
                    // If index is odd
                    if (i % 2 != 0)
                    {
                        // Return double of the value
                        if ((thisNum = thisNum * 2) <= 9)
                            return thisNum;

                        // Return sum of value's digits until value is lower than 9
                        return thisNum - 9;
                    }

                    // Otherwise return the number value
                    return thisNum;
                })
                // Finally the modulo is calculated with sum of final enumeration
                .Sum() % 10;
        }

        public string GetFormatted()
        {
            // Keys that fail validation are returned exactly as stored, so the fixed four-part
            // split below always gets 20 digits.
            if (!LooksValid())
            {
                return _licenseKey;
            }

            var unformatted = GetUnformatted(_licenseKey);
            var parts = Split(unformatted, 5).ToArray();

            // A 20-digit key gives four groups of 5, for example "12345-67890-12345-67890".
            return parts[0] + "-" + parts[1] + "-" + parts[2] + "-" + parts[3];
        }

        private static System.Collections.Generic.IEnumerable<string> Split(string str, int chunkSize)
        {
            // Trailing characters that do not fill a whole chunk are dropped.
            return System.Linq.Enumerable.Range(0, str.Length / chunkSize).Select(i => str.Substring(i * chunkSize, chunkSize));
        }

        public static bool IsActive(DateTime licensedUntil)
        {
            // A licence is still active on its expiry day, because the time of day is ignored.
            return licensedUntil >= DateTime.Today;
        }

        public static bool IsUntilDefined(DateTime licensedUntil)
        {
            // Both MinValue and the Unix epoch count as "no expiry date set".
            return !new[] { DateTime.MinValue, new DateTime(1970, 1, 1) }.Contains(licensedUntil);
        }
    }
}

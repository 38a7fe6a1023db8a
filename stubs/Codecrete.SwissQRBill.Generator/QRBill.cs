// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Codecrete.SwissQRBill.Generator
{
    /// <summary>
    /// Reads, writes and checks the text of a Swiss QR bill's QR code.
    /// </summary>
    /// <remarks>
    /// Payload layout (Swiss Implementation Guidelines for the QR-bill, version 2.x), one element a line:
    /// "SPC", version "02xx", coding "1", account, creditor (7 lines), ultimate creditor (7 empty lines),
    /// amount, currency, ultimate debtor (7 lines), reference type, reference, unstructured message,
    /// trailer "EPD", then optionally bill information and up to two alternative schemes.
    /// An address is: type ("S" or "K"), name, street or address line 1, house number or address line 2,
    /// postal code, town, country code.
    /// </remarks>
    public static partial class QRBill
    {
        private const int MandatoryLineCount = 31; // up to and including the trailer "EPD"
        private const int MaxLineCount = 34;       // plus bill information and two alternative schemes
        private const int AddressLineCount = 7;

        /// <summary>
        /// Parses the text of a QR bill's QR code. Throws a <see cref="FormatException"/> when the
        /// text is not a Swiss QR bill payload.
        /// </summary>
        public static Bill DecodeQrCodeText(string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));

            var lines = new List<string>(Regex.Split(text, "\r\n|\r|\n"));
            // A trailing line break (or empty optional lines at the end) is tolerated.
            while (lines.Count > MandatoryLineCount && lines[lines.Count - 1].Length == 0)
                lines.RemoveAt(lines.Count - 1);
            if (lines.Count < MandatoryLineCount || lines.Count > MaxLineCount)
                throw new FormatException($"A Swiss QR bill has {MandatoryLineCount} to {MaxLineCount} lines, this text has {lines.Count}.");

            if (lines[0] != "SPC")
                throw new FormatException("The QR type must be \"SPC\".");
            if (!Regex.IsMatch(lines[1], @"^02[0-9][0-9]$"))
                throw new FormatException("Unsupported version: " + lines[1]);
            if (lines[2] != "1")
                throw new FormatException("Unsupported coding type: " + lines[2]);

            var bill = new Bill
            {
                Version = lines[1],
                CodingType = lines[2],
                Account = NullIfEmpty(lines[3]),
            };

            bill.Creditor = DecodeAddress(lines, 4)
                            ?? throw new FormatException("The creditor address is missing.");

            for (int i = 11; i < 11 + AddressLineCount; i++)
            {
                if (lines[i].Length != 0)
                    throw new FormatException("The ultimate creditor fields must be empty.");
            }

            bill.Amount = DecodeAmount(lines[18]);

            if (lines[19] != "CHF" && lines[19] != "EUR")
                throw new FormatException("The currency must be CHF or EUR: " + lines[19]);
            bill.Currency = lines[19];

            bill.Debtor = DecodeAddress(lines, 20);

            if (lines[27] != ReferenceTypeQr && lines[27] != ReferenceTypeCreditor && lines[27] != ReferenceTypeNone)
                throw new FormatException("Unknown reference type: " + lines[27]);
            bill.ReferenceType = lines[27];
            bill.Reference = NullIfEmpty(lines[28]);
            bill.UnstructuredMessage = NullIfEmpty(lines[29]);

            if (lines[30] != "EPD")
                throw new FormatException("The trailer \"EPD\" is missing.");

            if (lines.Count > 31)
                bill.BillInformation = NullIfEmpty(lines[31]);
            for (int i = 32; i < lines.Count; i++)
            {
                if (lines[i].Length != 0)
                    bill.AlternativeSchemes.Add(new AlternativeScheme { Instruction = lines[i] });
            }

            return bill;
        }

        /// <summary>
        /// Writes the bill as QR code text, lines separated by "\n". Decoding the result gives the
        /// same values. The bill is not checked; call <see cref="Validate"/> for that.
        /// </summary>
        public static string EncodeQrCodeText(Bill bill)
        {
            if (bill == null)
                throw new ArgumentNullException(nameof(bill));

            var lines = new List<string>
            {
                "SPC",
                string.IsNullOrEmpty(bill.Version) ? "0200" : bill.Version,
                string.IsNullOrEmpty(bill.CodingType) ? "1" : bill.CodingType,
                bill.Account ?? string.Empty,
            };
            EncodeAddress(lines, bill.Creditor);
            for (int i = 0; i < AddressLineCount; i++)
                lines.Add(string.Empty); // ultimate creditor, reserved
            lines.Add(bill.Amount.HasValue ? bill.Amount.Value.ToString("0.00", CultureInfo.InvariantCulture) : string.Empty);
            lines.Add(bill.Currency ?? string.Empty);
            EncodeAddress(lines, bill.Debtor);
            lines.Add(EffectiveReferenceType(bill));
            lines.Add(bill.Reference ?? string.Empty);
            lines.Add(bill.UnstructuredMessage ?? string.Empty);
            lines.Add("EPD");

            var schemes = new List<string>();
            if (bill.AlternativeSchemes != null)
            {
                foreach (var scheme in bill.AlternativeSchemes)
                {
                    if (!string.IsNullOrEmpty(scheme?.Instruction))
                        schemes.Add(scheme.Instruction);
                }
            }
            if (!string.IsNullOrEmpty(bill.BillInformation) || schemes.Count > 0)
                lines.Add(bill.BillInformation ?? string.Empty);
            lines.AddRange(schemes);

            return string.Join("\n", lines);
        }

        private static Address DecodeAddress(IList<string> lines, int start)
        {
            bool allEmpty = true;
            for (int i = start; i < start + AddressLineCount; i++)
                allEmpty &= lines[i].Length == 0;
            if (allEmpty)
                return null;

            var type = lines[start];
            var address = new Address
            {
                Name = NullIfEmpty(lines[start + 1]),
                PostalCode = NullIfEmpty(lines[start + 4]),
                Town = NullIfEmpty(lines[start + 5]),
                CountryCode = NullIfEmpty(lines[start + 6]),
            };
            if (type == "S")
            {
                address.Street = NullIfEmpty(lines[start + 2]);
                address.HouseNo = NullIfEmpty(lines[start + 3]);
            }
            else if (type == "K")
            {
                address.AddressLine1 = NullIfEmpty(lines[start + 2]);
                address.AddressLine2 = NullIfEmpty(lines[start + 3]);
            }
            else
            {
                throw new FormatException("The address type must be \"S\" or \"K\": " + type);
            }
            return address;
        }

        private static void EncodeAddress(List<string> lines, Address address)
        {
            if (address == null)
            {
                for (int i = 0; i < AddressLineCount; i++)
                    lines.Add(string.Empty);
                return;
            }

            bool combined = IsCombined(address);
            lines.Add(combined ? "K" : "S");
            lines.Add(address.Name ?? string.Empty);
            lines.Add((combined ? address.AddressLine1 : address.Street) ?? string.Empty);
            lines.Add((combined ? address.AddressLine2 : address.HouseNo) ?? string.Empty);
            lines.Add(address.PostalCode ?? string.Empty);
            lines.Add(address.Town ?? string.Empty);
            lines.Add(address.CountryCode ?? string.Empty);
        }

        private static bool IsCombined(Address address) =>
            !string.IsNullOrEmpty(address.AddressLine1) || !string.IsNullOrEmpty(address.AddressLine2);

        private static decimal? DecodeAmount(string text)
        {
            if (text.Length == 0)
                return null;
            // Digits with an optional decimal point, at most 12 characters and two decimals.
            if (text.Length > 12 || !Regex.IsMatch(text, @"^[0-9]+(\.[0-9]{0,2})?$"))
                throw new FormatException("Invalid amount: " + text);
            return decimal.Parse(text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
        }

        private static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;
    }
}

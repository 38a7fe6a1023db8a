// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
using System;
using System.Text.RegularExpressions;

namespace Codecrete.SwissQRBill.Generator
{
    public static partial class QRBill
    {
        private const string ReferenceTypeQr = "QRR";
        private const string ReferenceTypeCreditor = "SCOR";
        private const string ReferenceTypeNone = "NON";

        private const string KeyMissing = "field_value_missing";
        private const string KeyTooLong = "field_value_too_long";
        private const string KeyLineBreak = "field_value_contains_line_break";
        private const string KeyTruncated = "address_line_combination_is_truncated";

        /// <summary>
        /// Checks the bill against the rules of the QR bill standard. The bill is not changed.
        /// </summary>
        public static ValidationResult Validate(Bill bill)
        {
            if (bill == null)
                throw new ArgumentNullException(nameof(bill));

            var result = new ValidationResult();

            if (!Regex.IsMatch(bill.Version ?? "0200", @"^02[0-9][0-9]$"))
                Error(result, "version", "version_unsupported");
            if ((bill.CodingType ?? "1") != "1")
                Error(result, "codingType", "coding_type_unsupported");

            ValidateAccount(result, bill);

            if (bill.Creditor == null)
                Error(result, "creditor", KeyMissing);
            else
                ValidateAddress(result, bill.Creditor, "creditor");

            if (bill.Debtor != null)
                ValidateAddress(result, bill.Debtor, "debtor");

            if (bill.Amount.HasValue)
            {
                var amount = bill.Amount.Value;
                if (amount < 0.01m || amount > 999999999.99m)
                    Error(result, "amount", "amount_outside_valid_range");
                else if (amount != Math.Round(amount, 2))
                    Error(result, "amount", "amount_has_too_many_decimals");
            }

            if (bill.Currency != "CHF" && bill.Currency != "EUR")
                Error(result, "currency", "currency_not_chf_or_eur");

            ValidateReference(result, bill);

            CheckText(result, "unstructuredMessage", bill.UnstructuredMessage, 140);
            CheckText(result, "billInformation", bill.BillInformation, 140);
            if ((bill.UnstructuredMessage?.Length ?? 0) + (bill.BillInformation?.Length ?? 0) > 140)
                Error(result, "unstructuredMessage", "additional_info_too_long");

            if (bill.AlternativeSchemes != null)
            {
                if (bill.AlternativeSchemes.Count > 2)
                    Error(result, "alternativeSchemes", "too_many_alternative_schemes");
                foreach (var scheme in bill.AlternativeSchemes)
                    CheckText(result, "alternativeSchemes.instruction", scheme?.Instruction, 100);
            }

            return result;
        }

        private static void ValidateAccount(ValidationResult result, Bill bill)
        {
            if (string.IsNullOrEmpty(bill.Account))
            {
                Error(result, "account", KeyMissing);
                return;
            }

            var iban = CleanIban(bill.Account);
            if (!Regex.IsMatch(iban, @"^(CH|LI)[0-9]{2}[0-9A-Z]{17}$"))
                Error(result, "account", "account_is_not_ch_li_iban");
            else if (!IsMod97Valid(iban.Substring(4) + iban.Substring(0, 4)))
                Error(result, "account", "account_iban_invalid");
        }

        private static void ValidateReference(ValidationResult result, Bill bill)
        {
            if (!string.IsNullOrEmpty(bill.ReferenceType)
                && bill.ReferenceType != ReferenceTypeQr
                && bill.ReferenceType != ReferenceTypeCreditor
                && bill.ReferenceType != ReferenceTypeNone)
            {
                Error(result, "referenceType", "reference_type_invalid");
                return;
            }

            var type = EffectiveReferenceType(bill);
            var reference = bill.Reference == null ? string.Empty : Regex.Replace(bill.Reference, @"\s", string.Empty);
            bool? qrIban = IsQrIban(bill.Account);

            if (type == ReferenceTypeQr)
            {
                if (reference.Length == 0)
                    Error(result, "reference", KeyMissing);
                else if (!Regex.IsMatch(reference, @"^[0-9]{27}$") || !IsMod10RecursiveValid(reference))
                    Error(result, "reference", "qr_reference_invalid");
                if (qrIban == false)
                    Error(result, "account", "qr_reference_requires_qr_iban");
            }
            else
            {
                if (type == ReferenceTypeCreditor)
                {
                    if (reference.Length == 0)
                        Error(result, "reference", KeyMissing);
                    else if (!Regex.IsMatch(reference, @"^RF[0-9]{2}[0-9A-Za-z]{1,21}$")
                             || !IsMod97Valid(reference.Substring(4) + reference.Substring(0, 4)))
                        Error(result, "reference", "creditor_reference_invalid");
                }
                else if (reference.Length != 0)
                {
                    Error(result, "reference", "reference_not_allowed_without_type");
                }
                if (qrIban == true)
                    Error(result, "account", "qr_iban_requires_qr_reference");
            }
        }

        private static void ValidateAddress(ValidationResult result, Address address, string prefix)
        {
            CheckMandatory(result, prefix + ".name", address.Name, 70);
            CheckText(result, prefix + ".countryCode", address.CountryCode, 2);
            if (string.IsNullOrEmpty(address.CountryCode))
                Error(result, prefix + ".countryCode", KeyMissing);
            else if (!Regex.IsMatch(address.CountryCode, "^[A-Z]{2}$"))
                Error(result, prefix + ".countryCode", "country_code_invalid");

            bool hasStructuredFields = !string.IsNullOrEmpty(address.Street) || !string.IsNullOrEmpty(address.HouseNo);
            if (IsCombined(address))
            {
                // Combined address (type "K"): two free lines, the second one is mandatory.
                if (hasStructuredFields || !string.IsNullOrEmpty(address.PostalCode) || !string.IsNullOrEmpty(address.Town))
                    Error(result, prefix, "address_type_conflict");
                CheckCombinedLine(result, prefix + ".addressLine1", address.AddressLine1);
                if (string.IsNullOrEmpty(address.AddressLine2))
                    Error(result, prefix + ".addressLine2", KeyMissing);
                else
                    CheckCombinedLine(result, prefix + ".addressLine2", address.AddressLine2);
            }
            else
            {
                // Structured address (type "S").
                CheckText(result, prefix + ".street", address.Street, 70);
                CheckText(result, prefix + ".houseNo", address.HouseNo, 16);
                CheckMandatory(result, prefix + ".postalCode", address.PostalCode, 16);
                CheckMandatory(result, prefix + ".town", address.Town, 35);

                // Printed as "street house-no" and "postal-code town"; a line over 70 characters is cut.
                var streetLine = Join(address.Street, address.HouseNo);
                var townLine = Join(address.PostalCode, address.Town);
                if (streetLine.Length > 70 && (address.Street?.Length ?? 0) <= 70)
                    Warning(result, prefix + ".street", KeyTruncated);
                if (townLine.Length > 70)
                    Warning(result, prefix + ".town", KeyTruncated);
            }
        }

        private static void CheckCombinedLine(ValidationResult result, string field, string value)
        {
            if (value == null)
                return;
            if (ContainsLineBreak(value))
                Error(result, field, KeyLineBreak);
            if (value.Length > 70)
                Error(result, field, KeyTruncated);
        }

        private static void CheckMandatory(ValidationResult result, string field, string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
                Error(result, field, KeyMissing);
            else
                CheckText(result, field, value, maxLength);
        }

        private static void CheckText(ValidationResult result, string field, string value, int maxLength)
        {
            if (value == null)
                return;
            if (ContainsLineBreak(value))
                Error(result, field, KeyLineBreak);
            if (value.Length > maxLength)
                Error(result, field, KeyTooLong);
        }

        private static bool ContainsLineBreak(string value) => value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0;

        private static string Join(string first, string second)
        {
            if (string.IsNullOrEmpty(first))
                return second ?? string.Empty;
            if (string.IsNullOrEmpty(second))
                return first;
            return first + " " + second;
        }

        private static string EffectiveReferenceType(Bill bill)
        {
            if (!string.IsNullOrEmpty(bill.ReferenceType))
                return bill.ReferenceType;
            var reference = bill.Reference?.Trim();
            if (string.IsNullOrEmpty(reference))
                return ReferenceTypeNone;
            return reference.StartsWith("RF", StringComparison.OrdinalIgnoreCase) ? ReferenceTypeCreditor : ReferenceTypeQr;
        }

        private static string CleanIban(string account) => Regex.Replace(account, @"\s", string.Empty).ToUpperInvariant();

        /// <summary>
        /// True for a QR-IBAN (institution id 30000 to 31999), false for another well-formed
        /// CH/LI IBAN, null when the account is not such an IBAN.
        /// </summary>
        private static bool? IsQrIban(string account)
        {
            if (string.IsNullOrEmpty(account))
                return null;
            var iban = CleanIban(account);
            if (!Regex.IsMatch(iban, @"^(CH|LI)[0-9]{2}[0-9]{5}[0-9A-Z]{12}$"))
                return null;
            int iid = int.Parse(iban.Substring(4, 5));
            return iid >= 30000 && iid <= 31999;
        }

        /// <summary>ISO 7064 MOD 97-10 over a text already rotated (letters count as 10..35).</summary>
        private static bool IsMod97Valid(string rotated)
        {
            int remainder = 0;
            foreach (char c in rotated.ToUpperInvariant())
            {
                int value;
                if (c >= '0' && c <= '9')
                    value = c - '0';
                else if (c >= 'A' && c <= 'Z')
                    value = c - 'A' + 10;
                else
                    return false;
                remainder = value < 10 ? (remainder * 10 + value) % 97 : (remainder * 100 + value) % 97;
            }
            return remainder == 1;
        }

        /// <summary>Modulo 10 recursive check over the 27 digits of a QR reference (last digit is the check digit).</summary>
        private static bool IsMod10RecursiveValid(string digits)
        {
            int[] table = { 0, 9, 4, 6, 8, 2, 7, 1, 3, 5 };
            int carry = 0;
            for (int i = 0; i < digits.Length - 1; i++)
                carry = table[(carry + digits[i] - '0') % 10];
            return (10 - carry) % 10 == digits[digits.Length - 1] - '0';
        }

        private static void Error(ValidationResult result, string field, string key) =>
            result.ValidationMessages.Add(new ValidationMessage { Type = MessageType.Error, Field = field, MessageKey = key });

        private static void Warning(ValidationResult result, string field, string key) =>
            result.ValidationMessages.Add(new ValidationMessage { Type = MessageType.Warning, Field = field, MessageKey = key });
    }
}

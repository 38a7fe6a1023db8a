/*
 * Builds billing addresses from decoded Swiss QR bill addresses, either as a company or as a
 * person, and appends an advertising text to the unstructured message of a scanned QR bill. In
 * company form the whole name becomes CompanyName, and in personal form the name is split at its
 * first space. A changed bill is re-encoded only if it still validates without truncating address
 * lines.
 */
using Codecrete.SwissQRBill.Generator;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.Properties;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using System;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    public class BillingAddress
    {
        public string CompanyName { get; private set; }

        public string Firstname { get; private set; }

        public string Lastname { get; private set; }

        public string Street { get; private set; }

        public string City { get; private set; }

        public string Zip { get; private set; }

        public string EMail { get; set; }

        public static BillingAddress GetCompanyAddressOf(SwissQrBillAddress address)
        {
            var result = GetAddressOf(address);

            result.CompanyName = address.Name;

            return result;
        }

        /// <summary>
        /// The first space separates first name from the rest: "Anna Maria Muster" gives Firstname
        /// "Anna" and Lastname "Maria Muster". A single word becomes Lastname only, and a null name
        /// leaves both null.
        /// </summary>
        public static BillingAddress GetPersonalAddressOf(SwissQrBillAddress address)
        {
            var result = GetAddressOf(address);

            var split = address.Name?.Split(' ');
            if (split?.Length >= 2)
            {
                result.Firstname = split[0];
                // Substring skips the first word and its space, so a leading space gives an empty
                // Firstname: " Muster" yields Firstname "" and Lastname "Muster".
                result.Lastname = address.Name.Substring(result.Firstname.Length + 1);
            }
            else if (split?.Length == 1)
            {
                result.Lastname = address.Name;
            }

            return result;
        }

        private static BillingAddress GetAddressOf(SwissQrBillAddress address)
        {
            return new BillingAddress
            {
                Street = address.Street,
                City = address.City,
                Zip = address.Zip
            };
        }

        /// <summary>
        /// Null parts render as empty text, so a company address yields the company name, blanks
        /// and the city.
        /// </summary>
        public override string ToString()
        {
            return $"{CompanyName} {Lastname} {Firstname} {City}";
        }
    }

    internal class SwissQrBillModifier
    {
        private readonly ScannedData _data;
        private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

        public SwissQrBillModifier(ScannedData data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>
        /// Returns false with a null value for anything but a QR code, for a bill that fails
        /// validation or would have an address line truncated, and for any exception while decoding
        /// or encoding.
        /// </summary>
        public bool TryAppendAdText(out ScannedData value)
        {
            if (_data.Type != ScannedType.QrCode)
            {
                value = null;
                return false;
            }

            try
            {
                var bill = QRBill.DecodeQrCodeText(_data.Raw);
                var text = _mainRes.GetString("Strings.AdServices.Text");
                // The resource text replaces an empty message, or is appended after one space:
                // "Invoice 12" becomes "Invoice 12 " followed by the text.
                bill.UnstructuredMessage = string.IsNullOrEmpty(bill.UnstructuredMessage) ? text : bill.UnstructuredMessage + " " + text;

                var result = QRBill.Validate(bill);
                if (result.IsValid)
                {
                    // A valid bill can still carry this warning, and such bills are rejected so
                    // the re-encoded code never shortens an address.
                    if (result.ValidationMessages.All(o => o.MessageKey != "address_line_combination_is_truncated"))
                    {
                        value = _data.Copy(QRBill.EncodeQrCodeText(bill));
                        return true;
                    }
                }

                value = null;
                return false;
            }
            catch
            {
                value = null;
                return false;
            }
        }
    }
}

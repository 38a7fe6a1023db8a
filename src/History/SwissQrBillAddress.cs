/*
 * Flattens a Swiss QR bill Address into four display strings: name, street with house number, zip
 * and city. Structured fields are preferred. When they are empty, the combined lines are used
 * instead: AddressLine1 for the street, and AddressLine2 split on spaces into zip and city. The
 * static helpers give callers that hold an Address the same split, and IsSameAs compares all four
 * strings.
 */
using Codecrete.SwissQRBill.Generator;

namespace RenraNex.QrZahlteilScanner.WinUi.History
{
    public class SwissQrBillAddress
    {
        public string Name { get; private set; }

        public string Street { get; private set; }

        public string City { get; private set; }

        public string Zip { get; private set; }

        public SwissQrBillAddress(Address address)
        {
            if (address == null)
                throw new System.ArgumentNullException(nameof(address));
            Parse(address);
        }

        public SwissQrBillAddress(string name, string street, string zip, string city)
        {
            Name = name;
            Street = street;
            Zip = zip;
            City = city;
        }

        private void Parse(Address address)
        {
            Name = address.Name;
            // Street falls back to AddressLine1 only when Street is empty, and a house number is
            // still appended, so "Bahnhofstrasse" and "12" give "Bahnhofstrasse 12".
            Street = !string.IsNullOrEmpty(address.Street) ? address.Street : address.AddressLine1;
            if (!string.IsNullOrEmpty(address.HouseNo))
                Street = Street + " " + address.HouseNo;
            Zip = GetZip(address);
            City = GetCity(address);
        }

        public bool IsSameAs(SwissQrBillAddress other)
        {
            if (other == null)
                return false;
            return Name == other.Name && Street == other.Street && City == other.City && Zip == other.Zip;
        }

        public static string GetStreetWithoutNumber(Address address)
        {
            return SplitStreetAndHouseNo(address)[0];
        }

        public static string GetStreetNumber(Address address)
        {
            return SplitStreetAndHouseNo(address)[1];
        }

        internal static string[] SplitStreetAndHouseNo(Address address)
        {
            var hasHouseNo = !string.IsNullOrEmpty(address.HouseNo);
            if (!string.IsNullOrEmpty(address.Street) || hasHouseNo
            )
            {
                // When a separate house number exists, Street is returned as is, even if empty;
                // only without a number is one parsed off the street text.
                return !hasHouseNo ? SplitStreetAndHouseNo(address.Street) : new[]
                {
                    address.Street ?? string.Empty,
                    address.HouseNo ?? string.Empty
                };
            }

            return SplitStreetAndHouseNo(address.AddressLine1);
        }

        private static string[] SplitStreetAndHouseNo(string street)
        {
            if (string.IsNullOrEmpty(street))
                return new[]
                {
                    string.Empty,
                    string.Empty
                };

            var parts = street.Split(' ');
            if (parts.Length == 1
            ) return new[]
            {
                street,
                string.Empty
            };

            // Only a purely numeric last word counts as the number: "Hauptstrasse 5" gives
            // "Hauptstrasse" and "5", while "Hauptstrasse 5a" stays whole with an empty number.
            if (int.TryParse(parts[parts.Length - 1], out var houseNo))
                return new[]
                {
                    string.Join(" ", System.Linq.Enumerable.Take(parts, parts.Length - 1)),
                    houseNo.ToString()
                };

            return new[]
            {
                street,
                string.Empty
            };
        }

        public static string GetZip(Address address)
        {
            var parts = string.IsNullOrEmpty(address.AddressLine2) ? new string[0] : address.AddressLine2.Split(' ');
            var zip = address.PostalCode ?? string.Empty;
            // The zip comes from AddressLine2 only when that line splits into exactly two words,
            // so "8000 Zürich" gives "8000" and a three-word line gives an empty zip.
            if (string.IsNullOrEmpty(zip) && parts.Length == 2)
                zip = parts[0];
            return zip;
        }

        public static string GetCity(Address address)
        {
            var parts = string.IsNullOrEmpty(address.AddressLine2) ? new string[0] : address.AddressLine2.Split(' ');
            var city = address.Town ?? string.Empty;
            if (string.IsNullOrEmpty(city) && parts.Length != 0
            ) city = parts[parts.Length == 1 ? 0 : 1];
            return city;
        }
    }
}

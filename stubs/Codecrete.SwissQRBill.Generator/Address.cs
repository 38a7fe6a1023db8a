// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
namespace Codecrete.SwissQRBill.Generator
{
    /// <summary>
    /// A creditor or debtor address. A structured address (type "S" in the payload) uses
    /// Street, HouseNo, PostalCode and Town; a combined address (type "K") uses AddressLine1
    /// and AddressLine2.
    /// </summary>
    public class Address
    {
        public string Name { get; set; }

        public string Street { get; set; }

        public string HouseNo { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string PostalCode { get; set; }

        public string Town { get; set; }

        /// <summary>Two-letter ISO 3166 country code, e.g. "CH".</summary>
        public string CountryCode { get; set; }
    }
}

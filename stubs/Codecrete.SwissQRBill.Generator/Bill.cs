// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
using System.Collections.Generic;

namespace Codecrete.SwissQRBill.Generator
{
    /// <summary>
    /// The data of a Swiss QR bill, one property per element of the QR code payload
    /// (Swiss Implementation Guidelines for the QR-bill, version 2.x).
    /// </summary>
    public class Bill
    {
        /// <summary>Payload version, "0200" when written.</summary>
        public string Version { get; set; } = "0200";

        /// <summary>Coding type, always "1" (UTF-8 restricted to the Latin character set).</summary>
        public string CodingType { get; set; } = "1";

        /// <summary>IBAN or QR-IBAN of the creditor (CH or LI, 21 characters).</summary>
        public string Account { get; set; }

        public Address Creditor { get; set; }

        /// <summary>Amount, or null when it is left open.</summary>
        public decimal? Amount { get; set; }

        /// <summary>"CHF" or "EUR".</summary>
        public string Currency { get; set; } = "CHF";

        /// <summary>Ultimate debtor, or null when none is given.</summary>
        public Address Debtor { get; set; }

        /// <summary>"QRR", "SCOR" or "NON"; when null, it is derived from <see cref="Reference"/>.</summary>
        public string ReferenceType { get; set; }

        public string Reference { get; set; }

        public string UnstructuredMessage { get; set; }

        /// <summary>Structured bill information (the line after the trailer "EPD").</summary>
        public string BillInformation { get; set; }

        /// <summary>Up to two alternative schemes.</summary>
        public List<AlternativeScheme> AlternativeSchemes { get; set; } = new List<AlternativeScheme>();
    }
}

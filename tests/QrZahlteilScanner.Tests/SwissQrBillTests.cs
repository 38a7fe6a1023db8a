/*
 * Checks Swiss QR bill handling on text built by MakeBill. QrDataStructured must read amount,
 * reference, debtor address and the alternative scheme from a valid bill. IsParsableSwissQrBill
 * must refuse text in other formats. SwissQrBillModifier must append the resource ad text only
 * when the message still has room.
 */
using Codecrete.SwissQRBill.Generator;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// MakeBill ends the bill with the EPD trailer. When an alternative scheme is given, it adds an
    /// empty billing-information line before it.
    /// </summary>
    public class SwissQrBillTests
    {
        // Made-up bill: QR-IBAN with a valid mod-97 check, QRR reference with a valid mod-10 check digit.
        private static string MakeBill(string message, string altScheme = null) =>
            "SPC\n0200\n1\nCH6630808001234567890\n" +
            "S\nMuster Schreinerei AG\nBahnhofstrasse\n12\n3011\nBern\nCH\n" +
            "\n\n\n\n\n\n\n" +
            "1250.50\nCHF\n" +
            "S\nAnna Beispiel\nSeeweg\n7\n3600\nThun\nCH\n" +
            "QRR\n000000000000020241234567806\n" + message + "\nEPD" +
            (altScheme == null ? "" : "\n\n" + altScheme);

        [Fact]
        public void DecodesSwissQrBill()
        {
            // Replacing the line breaks with CRLF checks that the parser accepts Windows line
            // endings as well.
            var data = new QrDataStructured(MakeBill("Rechnung 2024-1234", "CC/lgt/R1/abc123/DT/7/EC/CHF").Replace("\n", "\r\n"));

            // The amount is formatted with the current culture's N2 format, so the expectation
            // holds under any culture.
            Assert.Equal("Muster Schreinerei AG " + 1250.50m.ToString("N2") + " CHF", data.ToShortText());
            Assert.Equal(1250.50m, data.GetBetragOrZero());
            Assert.Equal("000000000000020241234567806", data.GetReferenzNrOrNull());

            var debtor = data.GetDebtorAddressOrNull();
            Assert.NotNull(debtor);
            Assert.Equal("Anna Beispiel", debtor.Name);
            Assert.Equal("Seeweg 7", debtor.Street);
            Assert.Equal("3600", debtor.Zip);
            Assert.Equal("Thun", debtor.City);

            // Exactly one alternative scheme must be parsed. The lower-case "lgt" comes back
            // upper-cased as the system id.
            var cc = Assert.Single(data.GetQrBillCc());
            Assert.Equal("LGT", cc.SystemId);
            Assert.Equal("abc123", cc.ReceiverWallet);
        }

        [Fact]
        public void RejectsTextThatIsNoSwissQrBill()
        {
            // Text with a header other than SPC, plain text and a single coding line are all
            // refused. A bill with an empty message is still valid.
            Assert.False(QrDataStructured.IsParsableSwissQrBill("BCD\n002\n1\nSCT\nBPOTBEB1\nRed Cross\nBE72000000001616\nEUR1\n\n\nUrgency fund"));
            Assert.False(QrDataStructured.IsParsableSwissQrBill("just some plain text"));
            Assert.False(QrDataStructured.IsParsableSwissQrBill("0100000123456>000000000000020241234567806+ 010001628>"));
            Assert.True(QrDataStructured.IsParsableSwissQrBill(MakeBill("")));
        }

        [Fact]
        public void AppendsAdTextOnlyWhenItFits()
        {
            var adText = new SingleAssemblyComponentResourceManager(typeof(MainRes)).GetString("Strings.AdServices.Text");
            // An empty ad text would make the EndsWith check below pass without anything being
            // appended.
            Assert.False(string.IsNullOrEmpty(adText));

            var modifier = new SwissQrBillModifier(ScannedData.Create(ScannedType.QrCode, MakeBill("")));
            Assert.True(modifier.TryAppendAdText(out var appended));
            // The appended bill is decoded with the Swiss QR bill library to check the message
            // really ends with the ad text.
            Assert.EndsWith(adText, QRBill.DecodeQrCodeText(appended.Raw).UnstructuredMessage);

            // The standard limits the unstructured message to 140 characters. A 138-character
            // message leaves no room for the ad text, so nothing is appended and the out value
            // stays null.
            var full = new SwissQrBillModifier(ScannedData.Create(ScannedType.QrCode, MakeBill(new string('x', 138))));
            Assert.False(full.TryAppendAdText(out var refused));
            Assert.Null(refused);
        }
    }
}

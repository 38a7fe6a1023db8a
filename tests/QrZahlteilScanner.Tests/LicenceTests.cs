/*
 * Tests three parts of licensing and notices: LicenseKey's check-digit validation and hyphenated
 * form, the checkout URL PurchaseUrlBuilder makes from a key and a billing address, and which
 * notices MessageFilter keeps for a given language, receiver config and licence kind. The private
 * OnlineSource.ToMessage is reached by reflection to show the defaults a notice gets when the
 * online JSON omits them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.GeneralUserMessage;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    public class LicenceTests
    {
        // Made-up key: two 10-digit blocks, each ending in its mod-10 check digit (1234567897, 9876543217).
        private const string ValidKey = "12345678979876543217";

        [Fact]
        public void LicenseKeyChecksDigitsAndFormats()
        {
            var valid = new Setting.LicenseKey(ValidKey);
            Assert.True(valid.LooksValid());
            // A valid key comes back as four groups of five digits joined by hyphens.
            Assert.Equal("12345-67897-98765-43217", valid.GetFormatted());
            // Surrounding spaces and the hyphens of the formatted form are accepted on input.
            Assert.True(new Setting.LicenseKey(" 12345-67897-98765-43217 ").LooksValid());

            // Wrong check digit in the first block: not valid, and returned as stored.
            var wrong = new Setting.LicenseKey("12345678909876543217");
            Assert.False(wrong.LooksValid());
            Assert.Equal("12345678909876543217", wrong.GetFormatted());
            // Ten digits, one correct block alone, are not a valid key.
            Assert.False(new Setting.LicenseKey("1234567897").LooksValid());
        }

        [Fact]
        public void PurchaseUrlCarriesKeyAndPersonalAddress()
        {
            // The name splits at its first space: "Anna" becomes the first name, everything after
            // it the last name, and no company is set.
            var address = BillingAddress.GetPersonalAddressOf(new SwissQrBillAddress("Anna Maria Muster", "Weg 1", "8000", "Zürich"));
            Assert.Equal("Anna", address.Firstname);
            Assert.Equal("Maria Muster", address.Lastname);
            Assert.Null(address.CompanyName);

            var url = new PurchaseUrlBuilder(new Setting.LicenseKey(ValidKey)).Build(address);

            // The key goes in its hyphenated form, and values are percent-encoded from UTF-8: the
            // space as %20 and "ü" as %C3%BC.
            Assert.Equal(ShopPages.CheckoutUrl + "?key=12345-67897-98765-43217&debfirstname=Anna&deblastname=Maria%20Muster"
                         + "&debstreet=Weg%201&debzip=8000&debcity=Z%C3%BCrich", url);
        }

        [Fact]
        public void MessageFilterKeepsMatchingNotices()
        {
            // Builds a notice with only the given conditions set; a null argument leaves that
            // condition empty.
            GeneralMessage Notice(string id, string lang = null, string receiver = null, string licenceType = null)
            {
                var conditions = new Conditions { LangShort = lang };
                if (receiver != null)
                    conditions.ActiveReceiverConfigs.Add(receiver);
                if (licenceType != null)
                    conditions.LicenseKeyTypes.Add(licenceType);
                return new GeneralMessage { Id = id, Conditions = conditions };
            }

            // Read as the online source reads it: no Conditions, no IsHideable.
            var unrestricted = (GeneralMessage) typeof(OnlineSource).GetMethod("ToMessage", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new OnlineSource(), new object[] { JToken.Parse("{\"Id\":\"unrestricted\",\"Title\":\"T\",\"SubTitle\":\"S\",\"Texts\":[\"Text\"]}") });
            Assert.True(unrestricted.IsHideable);

            var notices = new List<GeneralMessage>
            {
                unrestricted,
                Notice("all"),
                Notice("de", lang: "de"),
                Notice("fr", lang: "fr"),
                Notice("app1", receiver: "app1"),
                Notice("app2", receiver: "app2"),
                Notice("full", licenceType: Conditions.LicenseTypeKeyFull),
                Notice("basic", licenceType: Conditions.LicenseTypeKeyBasic),
                Notice("de-app1-basic", "de", "app1", Conditions.LicenseTypeKeyBasic),
            };

            string[] Kept(MessageFilter filter) => filter.Filter(notices).Select(o => o.Id).ToArray();

            // Filter keeps the input order. With "de", "app1" and false, the notices "fr", "app2"
            // and "full" drop while "basic" passes, so false lets basic-type notices through and
            // true the full-type ones.
            Assert.Equal(new[] { "unrestricted", "all", "de", "app1", "basic", "de-app1-basic" }, Kept(new MessageFilter("de", "app1", false)));
            Assert.Equal(new[] { "unrestricted", "all", "fr", "app2", "full" }, Kept(new MessageFilter("fr", "app2", true)));
            // Without an active receiver config the receiver condition is not checked.
            Assert.Equal(new[] { "unrestricted", "all", "de", "app1", "app2", "full" }, Kept(new MessageFilter("de", null, true)));
        }
    }
}

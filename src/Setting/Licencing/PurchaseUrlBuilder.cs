/*
 * Builds the checkout address for buying a license. An optional license key and an optional
 * billing address are URL-encoded into a query string appended to the shop's checkout URL. The
 * address comes from ShowAddressSelector, which offers the distinct debtor addresses found in
 * recent scan history; its chosen value is then passed to Build. A null address simply leaves all
 * address parameters out.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text;
using RenraNex.QrZahlteilScanner.WinUi.History;


namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    internal class PurchaseUrlBuilder
    {
        private readonly LicenseKey _licenseKey;

        /// <summary>
        /// A LicenseKey is created only when the settings report one; otherwise the builder holds
        /// null and Build omits the key.
        /// </summary>
        public PurchaseUrlBuilder(MergedSettings settings)
            : this(settings.HasLicenseKey() ? new LicenseKey(settings.LicenseKeyProvider.Get()) : null)
        {
        }


        public PurchaseUrlBuilder(LicenseKey licenseKey)
        {
            _licenseKey = licenseKey;
        }

        public bool ShowAddressSelector(System.Windows.Forms.IWin32Window owner, out BillingAddress value)
        {
            var target = new JsonScanPersister();
            var recentScan = new RecentScans(target.Load());
            var distinctSenders = recentScan.DistinctDebtorAddresses();
            // With no debtor addresses in history there is nothing to choose, so it reports
            // success with a null address and shows no dialog.
            if(distinctSenders.Length == 0)
            {
                value = null;
                return true;
            }
            using(var form = new AddressChooserForm(distinctSenders))
            {
                var dr = form.ShowDialog(owner);
                // Any dialog result other than OK, such as closing the window, returns false with
                // a null address.
                if(dr != System.Windows.Forms.DialogResult.OK)
                {
                    value = null;
                    return false;
                }
                value = form.Selected;
                return true;
            }
        }
        public string Build(BillingAddress address)
        {
            var sb = new StringBuilder();
            // Every later parameter starts with "&", so without a key the query reads like
            // "?&debcity=…".
            sb.Append($"?");
            // The key is sent only if it passes LooksValid, and then in its formatted form.
            if(_licenseKey != null && _licenseKey.LooksValid())
            {
                sb.Append($"key={Uri.EscapeDataString(_licenseKey.GetFormatted())}");
            }
            if(address != null)
            {
                // Null fields are skipped, but empty strings are still sent as empty values; only
                // the e-mail also skips empty text.
                if(address.CompanyName != null)
                {
                    sb.Append($"&debcompany={Uri.EscapeDataString(address.CompanyName)}");
                }
                if(address.Firstname != null)
                {
                    sb.Append($"&debfirstname={Uri.EscapeDataString(address.Firstname)}");
                }
                if(address.Lastname != null)
                {
                    sb.Append($"&deblastname={Uri.EscapeDataString(address.Lastname)}");
                }
                if(address.Street != null)
                {
                    sb.Append($"&debstreet={Uri.EscapeDataString(address.Street)}");
                }
                if(address.Zip != null)
                {
                    sb.Append($"&debzip={Uri.EscapeDataString(address.Zip)}");
                }
                if(address.City != null)
                {
                    sb.Append($"&debcity={Uri.EscapeDataString(address.City)}");
                }
                if(!string.IsNullOrEmpty(address.EMail))
                {
                    sb.Append($"&debemail={Uri.EscapeDataString(address.EMail)}");
                }
            }
            return $"{ShopPages.CheckoutUrl}{sb}";
        }
    }
}

/*
 * Checks when LicenseExpirationNotifier shows its NotificationUc. It shows nothing for an end date
 * 60 days ahead or for DateTime.MinValue. For a date 10 days ahead it shows once until
 * ResetLicenseExpirationInfoShown is called. For a date 20 days past with a key set, the expired
 * text and the not-confirmed text appear joined by a newline in one label.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection do not run in parallel with one another.
    /// </summary>
    [Collection("Display")]
    public class NoticeTests
    {
        [Fact]
        public void LicenceExpiryNoticeByEndDateAndOnce()
        {
            var res = new SingleAssemblyComponentResourceManager(typeof(MainRes));
            using (var icon = new NotifyIcon())
            using (var notice = new NotificationUc())
            {
                string[] Texts() => notice.Controls.OfType<Label>().Select(o => o.Text).ToArray();
                LicenseExpirationNotifier Notifier(DateTime until) => new LicenseExpirationNotifier(icon, notice) { LicensedUntil = until };

                Notifier(DateTime.Today.AddDays(60)).ShowIfNeeded();
                Notifier(DateTime.MinValue).ShowIfNeeded();
                Assert.False(notice.Visible);

                var soon = Notifier(DateTime.Today.AddDays(10));
                soon.ShowIfNeeded();
                Assert.True(notice.Visible);
                Assert.Contains(res.GetString("LicenseExpiration_MessageText_NotPaymentConfirmed"), Texts());

                // Shown once until reset.
                notice.Visible = false;
                // The notice was hidden by hand, so this call shows whether the same notifier
                // shows it a second time.
                soon.ShowIfNeeded();
                Assert.False(notice.Visible);
                soon.ResetLicenseExpirationInfoShown();
                soon.ShowIfNeeded();
                Assert.True(notice.Visible);

                notice.Visible = false;
                var expired = Notifier(DateTime.Today.AddDays(-20));
                expired.LicenseKey = new Setting.LicenseKey("12345678979876543217");
                expired.ShowIfNeeded();
                Assert.True(notice.Visible);
                Assert.Contains(res.GetString("LicenseExpiration_MessageText_AlreadyExpired") + Environment.NewLine
                    + res.GetString("LicenseExpiration_MessageText_NotPaymentConfirmed"), Texts());
            }
        }
    }
}

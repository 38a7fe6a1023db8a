/*
 * Decides when to warn the user about a license that is close to or past its end date, and about a
 * trial that is ending. Warnings appear as tray balloon tips through the given NotifyIcon and as
 * in-app messages through NotificationUc. The caller sets LicensedUntil, LicenseKey and
 * IsPaymentConfirmed before calling ShowIfNeeded. Each kind of warning has its own flag, so it
 * appears at most once per instance; only the license flag can be cleared again, through
 * ResetLicenseExpirationInfoShown. All texts come from the MainRes resources, and dates are
 * formatted with ToShortDateString.
 */
using System;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi
{
   public class LicenseExpirationNotifier
   {
      private const int DefaultDurationInMilliseconds = 8000;
      /// <summary>
      /// Number of days after LicensedUntil during which an expired license gets a balloon tip in
      /// addition to the form message.
      /// </summary>
      private const int GraceDayCount = 5;
      /// <summary>
      /// Only checked when the trial has more than 30 days left; a warning appears once 5 or fewer
      /// scans remain.
      /// </summary>
      private const int RemainingScansWarningLimit = 5;

      private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));
      private readonly NotifyIcon _notifyIcon;
      private readonly NotificationUc _notificationUc;

      public DateTime LicensedUntil { get; set; }
      internal Setting.LicenseKey LicenseKey { get; set; }
      public bool IsPaymentConfirmed { get; set; }
      private bool _licenseExpirationInfoShown;
      private bool _trialInfoEndedShown;
      private bool _trialInfoEndingSoonShown;

      public LicenseExpirationNotifier(NotifyIcon notifyIcon, NotificationUc notificationUc)
      {
         _notifyIcon = notifyIcon ?? throw new ArgumentNullException(nameof(notifyIcon));
         _notificationUc = notificationUc ?? throw new ArgumentNullException(nameof(notificationUc));
      }

      public void ShowIfNeeded()
      {
         // After any license message has been shown, later calls do nothing until
         // ResetLicenseExpirationInfoShown clears the flag.
         if (_licenseExpirationInfoShown) { return; }
         if (!Setting.LicenseKey.IsUntilDefined(LicensedUntil) && LicenseKey == null) { return; }
         // Example: with LicensedUntil 31 days ahead nothing is shown; at exactly 30 days ahead
         // the comparison is false, so the warning goes ahead.
         if (DateTime.Today.AddDays(30) < LicensedUntil) { return; }
         // Now validity ist less than 30 days away.

         // We have to distinguish between 2 cases.
         var isAlreadyExpired = LicensedUntil < DateTime.Today;
         // Not yet expired, which includes LicensedUntil equal to today. The balloon tip appears
         // only when payment is confirmed, but the form message appears in both cases, worded
         // according to IsPaymentConfirmed, and the method then returns.
         if (!isAlreadyExpired)
         {
            _licenseExpirationInfoShown = true;
            if (IsPaymentConfirmed)
            {
               _notifyIcon.ShowBalloonTip(DefaultDurationInMilliseconds, _mainRes.GetString("LicenseExpiration_Title"),
                  String.Format(_mainRes.GetString("LicenseExpiration_TooltipText"), LicensedUntil.ToShortDateString()), ToolTipIcon.Info);
            }

            string content = IsPaymentConfirmed
               ? String.Format(_mainRes.GetString("LicenseExpiration_MessageText_PaymentConfirmed"), LicensedUntil.ToShortDateString())
               : String.Format(_mainRes.GetString("LicenseExpiration_MessageText_NotPaymentConfirmed"), LicensedUntil.ToShortDateString());
            ShowFormNotification(content);
            return;
         }

         if (isAlreadyExpired)
         {
            // Example: if the license expired 3 days ago, today minus 5 days is still before
            // LicensedUntil, so the balloon shows; if it expired 8 days ago, the balloon is
            // skipped and only the form message below follows.
            if (DateTime.Today.AddDays(-GraceDayCount) <= LicensedUntil) // LicensedUntil < Today => grace period
            {
               var url = IsPaymentConfirmed ? _mainRes.GetString("TrialInfo_MessageText_PaymentConfirmed") : _mainRes.GetString("LicenseExpiration_MessageText_NotPaymentConfirmed");
               _notifyIcon.ShowBalloonTip(DefaultDurationInMilliseconds, _mainRes.GetString("LicenseExpiration_MessageTitle"), url, ToolTipIcon.Info);
            }
         }

         _licenseExpirationInfoShown = true;

         var message = _mainRes.GetString("LicenseExpiration_MessageText_AlreadyExpired");
         var paymentConfirmedText = IsPaymentConfirmed ? _mainRes.GetString("LicenseExpiration_Hint_PaymentConfirmed") : _mainRes.GetString("LicenseExpiration_MessageText_NotPaymentConfirmed");
         ShowFormNotification(message + Environment.NewLine + paymentConfirmedText);
      }

      /// <summary>
      /// A title is passed only when payment is confirmed; otherwise null goes in as the second
      /// argument.
      /// </summary>
      private void ShowFormNotification(string message)
      {
         _notificationUc.Show(message, IsPaymentConfirmed ? _mainRes.GetString("FormTitle_QrZahlTeilScanner") : null);
      }

      public void ShowTrialEnded(Setting.Licencing.TrialInfo trialInfo)
      {
         if (_trialInfoEndedShown) { return; }

         ShowBalloonTipInfo(trialInfo.ExpiredTitle, trialInfo.ExpiredText);
         _trialInfoEndedShown = true;
      }

      public void ShowTrialEndingSoonIfNeeded(Setting.Licencing.TrialInfo trialInfo)
      {
         if (_trialInfoEndingSoonShown) { return; }

         // The day check wins: with 30 or fewer days left the remaining scans are never checked.
         // If EveryFewDays does not fire, the flag stays false, so a later call can still warn.
         if (trialInfo.RemainingDuration.Days <= 30)
         {
            EveryFewDays(trialInfo.RemainingDuration, () =>
            {
               var title = String.Format(_mainRes.GetString("ProbezeitEnde_Title"), trialInfo.RemainingDuration.Days);
               ShowBalloonTipInfo(title, _mainRes.GetString("TrialInfo_MessageText_PaymentConfirmed"));
               _trialInfoEndingSoonShown = true;
               return;
            });
         }
         else if (trialInfo.RemainingScans <= RemainingScansWarningLimit)
         {
            var title = String.Format(_mainRes.GetString("Probeversion_Ende_Scanvorgaenge_Title"), trialInfo.RemainingScans);
            ShowBalloonTipInfo(title, _mainRes.GetString("Probeversion_Ende_Scanvorgaenge_Content"));
            _trialInfoEndingSoonShown = true;
            return;
         }
      }

      /// <summary>
      /// Runs action on days 30, 25, 20 and 15, and on every day from 10 down to 1. For example, 23
      /// or 12 days do nothing. TimeSpan.Days truncates, so less than one full day (0) or a
      /// negative duration also does nothing.
      /// </summary>
      private static void EveryFewDays(TimeSpan remaining, Action action)
      {
         if (remaining.Days < 0) { return; }

         if (10 < remaining.Days && remaining.Days <= 30 && remaining.Days % 5 == 0)
         {
            action();
            return;
         }

         if (0 < remaining.Days && remaining.Days <= 10)
         {
            action();
            return;
         }
      }

      private void ShowBalloonTipInfo(string title, string content)
      {
         _notifyIcon.ShowBalloonTip(DefaultDurationInMilliseconds, title, content, ToolTipIcon.Info);
      }

      public void ResetLicenseExpirationInfoShown()
      {
         _licenseExpirationInfoShown = false;
      }
   }
}

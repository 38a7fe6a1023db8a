using System;
using System.IO;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.Setting;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// The trial check over History.json and the encrypted settings field, each in a fresh
    /// settings folder.
    /// </summary>
    [Collection("Settings folder")]
    public class TrialTests
    {
        // Made-up bill: QR-IBAN and QRR reference with valid check digits.
        internal const string QrBill =
            "SPC\n0200\n1\nCH6630808001234567890\nS\nMuster Schreinerei AG\nBahnhofstrasse\n12\n3011\nBern\nCH\n" +
            "\n\n\n\n\n\n\n1250.50\nCHF\nS\nAnna Beispiel\nSeeweg\n7\n3600\nThun\nCH\n" +
            "QRR\n000000000000020241234567806\nRechnung 2024-1234\nEPD";

        private static Settings ScanTwice()
        {
            var settings = new Settings();
            MainForm.AddToHistory(settings, new ScannedData(ScannedType.QrCode, QrBill));
            MainForm.AddToHistory(settings, new ScannedData(ScannedType.QrCode, QrBill));
            return settings;
        }

        private static TrialInfo Refreshed(Settings settings, TrialInfo trial)
        {
            trial.Refresh(settings);
            return trial;
        }

        /// <summary>
        /// Moves the encrypted first scan date back, the way time passing would.
        /// </summary>
        internal static void SetFirstScanAt(Settings settings, DateTime value)
        {
            var data = settings.Data.UserSpecific.Decrypt();
            data.FirstScanAt = value;
            settings.Data.UserSpecific.Encrypt(data);
            settings.Save();
            new EncryptedDataHelper(settings).RefreshOrCreateShadowCopy();
        }

        [Fact]
        public void EditedHistoryEndsTheTrial()
        {
            using (new TempSettingsFolder())
            {
                var settings = ScanTwice();
                Assert.False(Refreshed(settings, new TrialInfo()).HasTrialEnded);

                var history = Path.Combine(Settings.GetDirectory(), "History.json");
                var entries = JArray.Parse(File.ReadAllText(history));
                Assert.Equal(2, entries.Count);
                Assert.Equal("Anna Beispiel", (string)entries[1]["DebtorAddress"]["Name"]);

                File.AppendAllText(history, " ");
                var edited = Refreshed(settings, new TrialInfo());
                Assert.True(edited.HasTrialEnded);
                Assert.Equal(TimeSpan.Zero, edited.RemainingDuration);
            }
        }

        [Fact]
        public void TrialDaysRunFromTheLaterOfFirstScanAndStart()
        {
            using (new TempSettingsFolder())
            {
                // The first scan is now, later than the start ten days ago: all 30 days remain.
                var settings = ScanTwice();
                Assert.Equal(30, Refreshed(settings, new TrialInfo { TrialDaysStartingAt = DateTime.Today.AddDays(-10) }).RemainingDuration.Days);

                // A first scan 15 days ago: the start ten days ago is the later one.
                SetFirstScanAt(settings, DateTime.Today.AddDays(-15));
                var trial = Refreshed(settings, new TrialInfo { TrialDaysStartingAt = DateTime.Today.AddDays(-10) });
                Assert.Equal(20, trial.RemainingDuration.Days);
                Assert.False(trial.HasTrialEnded);
            }
        }

        [Fact]
        public void ScanLimitCountsThisMonthAfterTheUnlimitedMonth()
        {
            using (new TempSettingsFolder())
            {
                var settings = ScanTwice();
                var limitStart = DateTime.Today.AddMonths(-2);
                // Within the month after the first scan there is no limit.
                Assert.Equal(int.MaxValue, Refreshed(settings, new TrialInfo { MaxScansPerMonth = 2, MaxScansPerMonthStartingAt = limitStart }).RemainingScans);

                SetFirstScanAt(settings, DateTime.Today.AddMonths(-2));
                var reached = Refreshed(settings, new TrialInfo { MaxScansPerMonth = 2, MaxScansPerMonthStartingAt = limitStart });
                Assert.Equal(0, reached.RemainingScans);
                Assert.True(reached.HasTrialEnded);

                // Scans before the limit's start do not count.
                var notYet = Refreshed(settings, new TrialInfo { MaxScansPerMonth = 2, MaxScansPerMonthStartingAt = DateTime.Now.AddMinutes(1) });
                Assert.Equal(2, notYet.RemainingScans);
                Assert.False(notYet.HasTrialEnded);
            }
        }
    }
}

/*
 * Drives the main window's scan handling without a user, calling its non-public methods by
 * reflection. Start merges test values into settings.json and builds a MainForm whose Init must
 * succeed. Each test then hands OnScanned a batch of scans and checks what reached disk. One test
 * checks History.json, the other checks the auto-save folder. The window is disposed before those
 * files are read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// Scans going the main window's one way, in a fresh settings folder with the terms accepted
    /// and the service on a closed local port, so the window never connects.
    /// </summary>
    [Collection("Settings folder")]
    public class ScanTests
    {
        /// <summary>
        /// Merges into any existing settings.json rather than replacing it, so values a test wrote
        /// before starting, such as the encrypted first scan date, survive. A null
        /// autoSaveDirectory is written as JSON null.
        /// </summary>
        private static MainForm Start(string autoSaveDirectory = null)
        {
            var file = Path.Combine(Settings.GetDirectory(), "settings.json");
            var settings = File.Exists(file) ? JObject.Parse(File.ReadAllText(file)) : new JObject();
            settings["lastAgbId"] = MainRes.Agb_VersionId;
            settings["serviceUrl"] = "wss://127.0.0.1:1/";
            settings["autoSavePicturesDirectory"] = autoSaveDirectory;
            // A fresh settings folder may not exist yet when nothing has been saved; the call does
            // nothing if it already exists.
            Directory.CreateDirectory(Settings.GetDirectory());
            File.WriteAllText(file, settings.ToString());

            var form = new MainForm();
            // Init must report success; its out value is ignored.
            Assert.True(form.Init(out _));
            return form;
        }

        /// <summary>
        /// Invokes a non-public one-argument instance method by name. An unknown name makes
        /// GetMethod return null and Invoke fail, and exceptions thrown inside arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static object Call(MainForm form, string method, object argument) =>
            typeof(MainForm).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new[] { argument });

        /// <summary>
        /// Counts the top-level entries of History.json; fails if the file does not exist.
        /// </summary>
        private static int HistoryCount() =>
            JArray.Parse(File.ReadAllText(Path.Combine(Settings.GetDirectory(), "History.json"))).Count;

        [Fact]
        public void BatchPastTheScanLimitKeepsOnlyTheAllowedScans()
        {
            using (new TempSettingsFolder())
            {
                // One scan this month, after an unlimited month that is over.
                var settings = new Settings();
                MainForm.AddToHistory(settings, new ScannedData(ScannedType.QrCode, TrialTests.QrBill));
                // Putting the first scan two months back moves the unlimited first month into the
                // past, so the monthly limit applies.
                TrialTests.SetFirstScanAt(settings, DateTime.Today.AddMonths(-2));
                using (var form = Start())
                {
                    // The limit is passed as strings, the date in invariant yyyy-MM-dd form.
                    Call(form, "ApplyTrialLimits", new Dictionary<string, string>
                    {
                        ["maxScansPerMonth"] = "2",
                        ["maxScansPerMonthStartingAt"] = DateTime.Today.AddMonths(-2).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    });

                    // With a limit of 2 and one scan already counted this month, only 1 of these 3
                    // may be kept, so history ends with 1 + 1 = 2 entries.
                    Call(form, "OnScanned", Enumerable.Range(0, 3).Select(_ => new ScannedData(ScannedType.QrCode, TrialTests.QrBill)).ToArray());
                }
                Assert.Equal(2, HistoryCount());
            }
        }

        [Fact]
        public void AutoSaveWritesThePictureAsJpegAndThePdfAsPdf()
        {
            using (new TempSettingsFolder())
            {
                // Kept inside the temporary settings folder so it is deleted along with it.
                var folder = Directory.CreateDirectory(Path.Combine(Settings.GetDirectory(), "saved"));
                var scan = new ScannedData(ScannedType.QrCode, TrialTests.QrBill) { Pdf = new byte[] { 37, 80, 68, 70 } };
                // A blank 20 by 20 picture is enough to make a file.
                scan.Add(new Bitmap(20, 20));
                using (var form = Start(folder.FullName))
                {
                    Call(form, "OnScanned", new[] { scan });
                }

                // Sorting by extension puts .jpg before .pdf, so files[0] is the picture and
                // files[1] the PDF.
                var files = folder.GetFiles().OrderBy(o => o.Extension).ToArray();
                Assert.Equal(new[] { ".jpg", ".pdf" }, files.Select(o => o.Extension));
                // A JPEG file starts with the start-of-image marker FF D8.
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(files[0].FullName).Take(2));
                Assert.Equal(scan.Pdf, File.ReadAllBytes(files[1].FullName));
            }
        }
    }
}

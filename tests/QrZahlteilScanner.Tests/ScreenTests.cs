/*
 * Checks screens and lists that need WinForms controls. The receiver-app combo box helper is
 * checked for selection round trips and text filtering. Screen capture must decode QR codes shown
 * in a window but drop the pairing code. The scanned list and the screen-finds menu are checked
 * for how many entries they keep. The online editor must receive the full bill in its address. The
 * first class runs in the Display collection; the second uses the settings folder and shares that
 * collection with other settings tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// Creates real windows and reads the screen, so these tests run one at a time.
    /// </summary>
    [Collection("Display")]
    public class ScreenTests
    {
        [Fact]
        public void ReceiverAppChoiceRoundTrips()
        {
            // Both combo tests load the app list from the resource configuration.
            var repo = new Repo();
            repo.Load(new ResourceConfigLoader());
            using (var combo = new ComboBox())
            {
                var helper = new ReceiverAppComboBoxHelper(combo, repo);
                helper.Fill();
                // The generic app is preselected.
                Assert.Equal(Repo.GenericApp.Id, helper.GetReceivingAppId());

                // Passing false and null clears the choice, after which no app id is returned.
                helper.LoadSelected(false, null);
                Assert.Null(helper.GetReceivingAppId());

                // An id containing a letter changes when upper-cased. The assertion therefore
                // shows that the lookup ignores case and returns the id as stored.
                var app = repo.Apps.First(o => !Repo.IsUnknownApp(o) && o.Id.Any(char.IsLetter));
                helper.LoadSelected(true, app.Id.ToUpperInvariant());
                Assert.Equal(app.Id, helper.GetReceivingAppId());
            }
        }

        /// <summary>
        /// WinForms raises TextUpdate only for text the user types, not for a Text assignment, so
        /// Type calls the protected OnTextUpdate itself to run the helper's filter.
        /// </summary>
        private class TypedComboBox : ComboBox
        {
            public void Type(string text)
            {
                Text = text;
                OnTextUpdate(EventArgs.Empty);
            }
        }

        [Fact]
        public void ReceiverAppFilterSearchesAllEntriesEachTime()
        {
            var repo = new Repo();
            repo.Load(new ResourceConfigLoader());
            using (var form = new Form())
            using (var combo = new TypedComboBox())
            {
                form.Controls.Add(combo);
                form.Show();
                new ReceiverAppComboBoxHelper(combo, repo).Fill();
                // Captures the full entry list after Fill and before any filter is typed.
                var all = combo.Items.Cast<ComboBoxItem>().Select(o => o.Text).ToArray();

                // Each filter is compared with the full list, so filtering the previous filter's
                // result would fail. The empty filter must bring back every entry, and each filter
                // must match at least one entry.
                foreach (var filter in new[] { "web", "zahl", "buch", "" })
                {
                    combo.Type(filter);
                    // The filtered entries are read from DataSource, not from Items.
                    var shown = ((IEnumerable<ComboBoxItem>) combo.DataSource).Select(o => o.Text);
                    Assert.Equal(all.Where(o => o.IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0), shown);
                    Assert.NotEmpty(shown);
                }
            }
        }

        [Fact]
        public void ScreenScanFindsCodesButSkipsPairingCode()
        {
            const string pairing = "QrZS_4711_wants_to_pair_with_you";
            // Differs from the pairing code only in one word; only the exact pairing text may be
            // skipped.
            const string notPairing = "QrZS_4711_wants_to_scan_with_you";
            var texts = new[] { TrialTests.QrBill, pairing, notPairing };
            var generator = new QrCodeGenerator();
            // A borderless, topmost, white window at a fixed place keeps the three codes visible
            // on screen for capture.
            using (var form = new Form
            {
                FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, TopMost = true,
                Location = new Point(50, 50), Size = new Size(700, 240), BackColor = Color.White
            })
            {
                for (var i = 0; i < texts.Length; i++)
                {
                    // Generated bitmaps have 0 DPI, which Mono does not draw; a copy has the default.
                    Bitmap picture;
                    using (var generated = generator.Create(texts[i]))
                    {
                        picture = new Bitmap(generated);
                    }
                    // The codes sit 225 pixels apart, at x = 20, 245 and 470 inside the
                    // 700-pixel-wide window.
                    form.Controls.Add(new PictureBox { Image = picture, Location = new Point(20 + i * 225, 20), Size = picture.Size });
                }

                form.Show();
                // Repaints and pumps events for two seconds so the codes are drawn before the
                // screen is read.
                var until = DateTime.Now.AddSeconds(2);
                while (DateTime.Now < until)
                {
                    form.Refresh();
                    Application.DoEvents();
                }

                // Decodes from what is actually on the screens, so the result depends on this
                // window being drawn and on top.
                var found = new QrCodeDecoder().DecodeFromScreens().Select(o => o.Raw).ToArray();
                Assert.Contains(TrialTests.QrBill, found);
                Assert.Contains(notPairing, found);
                Assert.DoesNotContain(pairing, found);
            }
        }
    }

    [Collection("Settings folder")]
    public class ScannedListTests
    {
        [Fact]
        public void ScanListKeepsTwentyNewestFirst()
        {
            using (new TempSettingsFolder())
            using (var list = new ScannedUc())
            {
                list.Init(new Settings());
                // Adding 21 scans to a list that keeps 20 drops the oldest. Index 0 is "Scan 21",
                // index 19 is "Scan 2", and "Scan 1" is gone.
                for (var i = 1; i <= 21; i++)
                {
                    list.OnScanned(new ScannedData(ScannedType.QrCode, "Scan " + i));
                }

                var items = list.Controls.OfType<ListView>().Single().Items;
                Assert.Equal(20, items.Count);
                Assert.Equal("Scan 21", items[0].Text);
                Assert.Equal("Scan 2", items[19].Text);
            }
        }

        [Fact]
        public void ScreenFindsMenuKeepsTheTenNewest()
        {
            using (new TempSettingsFolder())
            using (var parent = new ToolStripMenuItem())
            {
                var scanFromScreen = new ScanFromScreen(new Settings(), new[] { parent });
                // RefreshFound is non-public; each call below passes one batch with a single find.
                var refreshFound = typeof(ScanFromScreen).GetMethod("RefreshFound", BindingFlags.Instance | BindingFlags.NonPublic);
                for (var i = 1; i <= 12; i++)
                {
                    // Twelve finds are added, and the menu keeps only the ten newest.
                    refreshFound.Invoke(scanFromScreen, new object[] { new[] { new ScannedData(ScannedType.QrCode, "Code " + i) } });
                }

                // Each find's entry carries its find; the info entry carries a text.
                Assert.Equal(10, parent.DropDownItems.Cast<ToolStripItem>().Count(o => o.Tag != null && !(o.Tag is string)));
            }
        }

        [Fact]
        public void OnlineEditorGetsEveryLineOfTheBill()
        {
            // A stand-in browser opener on PATH writes the address it gets.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "qrzs-opener-" + Guid.NewGuid().ToString("N")));
            var opened = Path.Combine(folder.FullName, "opened.txt");
            var opener = Path.Combine(folder.FullName, "xdg-open");
            // The script writes its first argument to a .tmp file and then renames it. The polling
            // loop below therefore never sees a half-written file.
            File.WriteAllText(opener, "#!/bin/sh\nprintf '%s' \"$1\" > \"" + opened + ".tmp\" && mv \"" + opened + ".tmp\" \"" + opened + "\"\n");
            // The script must be executable to be run from PATH.
            System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first on PATH makes this xdg-open the one that is found; the
            // colon separator is the Unix form.
            Environment.SetEnvironmentVariable("PATH", folder.FullName + ":" + path);
            try
            {
                new QrRechnungNetApi().OpenEditUi(TrialTests.QrBill);
                // Waits at most 50 times 100 ms, five seconds, for the script to run.
                for (var tries = 0; !File.Exists(opened) && tries < 50; tries++)
                {
                    System.Threading.Thread.Sleep(100);
                }

                var url = File.ReadAllText(opened);
                Assert.DoesNotContain("\n", url);
                // The 9 skipped characters are "#qrrdata=". Everything after them must unescape to
                // the whole bill, newlines included, while the raw address itself has none.
                Assert.Equal(TrialTests.QrBill, Uri.UnescapeDataString(url.Substring(url.IndexOf("#qrrdata=", StringComparison.Ordinal) + 9)));
            }
            finally
            {
                // Restores PATH and deletes the script folder even when an assertion failed.
                Environment.SetEnvironmentVariable("PATH", path);
                folder.Delete(recursive: true);
            }
        }
    }
}

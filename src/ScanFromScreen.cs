/*
 * Runs on-demand screen scans for QR codes and lists the recently found codes as entries in one or
 * more tool strip menus. The constructor adds a disabled info entry, tagged with InfoTag, to each
 * parent menu. Scan decodes all screens on a worker thread, then returns to the calling
 * synchronization context. There it merges the results into a list of at most MaxCount codes and
 * rebuilds each menu from that list. Clicking a listed entry raises Click with that entry's code.
 * Scan must be started on a thread with a synchronization context, such as the UI thread. A call
 * made while another scan is running returns an empty array at once.
 */
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi
{
   internal class ScanFromScreen
   {
      public DateTime LicensedUntil { get; set; }

      public bool LooksLicensed()
      {
         return Setting.LicenseKey.IsActive(LicensedUntil);
      }

      private static readonly int MaxCount = 10;
      private readonly Settings _settings;
      private readonly ToolStripMenuItem[] _parentItems;
      private bool _isScanFromScreenRunning;
      private readonly List<SeenData> _recentlySeen = new List<SeenData>();
      private static readonly string InfoTag = "ScanFromScreenInfo";
      private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

      public ScanFromScreen(Settings settings, ToolStripMenuItem[] parentItems)
      {
         _settings = settings ?? throw new ArgumentNullException(nameof(settings));
         _parentItems = parentItems ?? throw new ArgumentNullException(nameof(parentItems));
         foreach (var parentItem in _parentItems)
         {
            var item = parentItem.DropDownItems.Add(_mainRes.GetString("ScanFromScreenInfoStart"));
            item.Tag = InfoTag;
            item.Enabled = false;
         }
      }

      public async Task<ScannedData[]> Scan()
      {
         if (_isScanFromScreenRunning) { return Array.Empty<ScannedData>(); }
         _isScanFromScreenRunning = true;

         foreach (var parentItem in _parentItems)
         {
            SetInfoEntryText(parentItem, _mainRes.GetString("ScanFromScreenInfoStart"));
            // If LooksLicensed is false, the menu title gets the unlicensed text appended after "
            // - ".
            parentItem.Text = LooksLicensed() ? _mainRes.GetString("FormTitle_QrZahlTeilScanner_ScanFromScreen") : _mainRes.GetString("FormTitle_QrZahlTeilScanner_ScanFromScreen") + " - " + _mainRes.GetString("FormTitle_Unlicensed");
         }

         var task = Task.Run(() =>
         {
            QrCodeDecoder qrCodeDecoder = new QrCodeDecoder();
            return qrCodeDecoder.DecodeFromScreens();
         });

         await task.ContinueWith(t =>
         {
            // Reset first, so a capture or decoding that threw does not block every later scan.
            _isScanFromScreenRunning = false;
            RefreshFound(t.Result);
         }, TaskScheduler.FromCurrentSynchronizationContext());

         // The task has already finished at this point, so reading Result does not block.
         return task.Result; // For direct result when using ScanOnceFromScreenToolStripMenuItem_Click
      }

      private static void SetInfoEntryText(ToolStripMenuItem parentItem, string text)
      {
         var infoEntry = GetInfoEntry(parentItem);
         infoEntry.Text =  text;
         infoEntry.Visible = true;
      }

      private static ToolStripMenuItem GetInfoEntry(ToolStripMenuItem parentItem)
      {
         foreach (var item in parentItem.DropDownItems)
         {
            var infoItem = item as ToolStripMenuItem;
            // The info entry is found by its Tag matching InfoTag, not by its text.
            if (InfoTag.Equals(infoItem.Tag))
            {
               return infoItem;
            }
         }
         return null;
      }

      private class SeenData
      {
         public DateTime PointInTime { get; }
         public ScannedData Data { get; }

         public SeenData(ScannedData data)
         {
            PointInTime = DateTime.Now;
            Data = data;
         }

         public bool IsSameAs(SeenData data)
         {
            // Two entries count as the same when their Raw texts match, regardless of their time
            // stamps.
            return data != null && Data.Raw == data.Data.Raw;
         }

         public string ToText()
         {
            var qrData = StructuredDataFactory.Create(Data);
            var text = qrData.ToShortText();
            // PointInTime uses DateTime's default formatting for the current culture.
            return $"{PointInTime} {text}";
         }
      }

      private void RefreshFound(ScannedData[] found)
      {
         foreach (var item in found)
         {
            // A code seen again keeps its original entry and time; it is neither moved nor given a
            // new time stamp.
            if (_recentlySeen.SingleOrDefault(o => o.Data.Raw == item.Raw) == null)
            {
               _recentlySeen.Add(new SeenData(item));
            }
         }
         // The oldest entries are at the front, so for example a list of 12 entries loses its
         // first two.
         while (_recentlySeen.Count > MaxCount)
         {
            _recentlySeen.RemoveAt(0);
         }

         foreach (var parentItem in _parentItems)
         {
            Refresh(parentItem, LooksLicensed());
         }
      }

      private void Refresh(ToolStripMenuItem parentItem, bool looksLicensed)
      {
         // With no codes yet, the info entry says so and adds the configured hotkey when one is
         // set.
         if (_recentlySeen.Count == 0)
         {
            StringBuilder infoText = new StringBuilder();
            infoText.Append(_mainRes.GetString("ScanFromScreenInfoEmpty"));
            if (_settings.Data.UserSpecific.ScanFromScreenHotKey != null)
            {
               infoText.Append(Environment.NewLine);
               infoText.Append(String.Format(_mainRes.GetString("ScanFromScreenInfoEmptyHotkey"), _settings.Data.UserSpecific.ScanFromScreenHotKey.ToText()));
            }
            SetInfoEntryText(parentItem, infoText.ToString());
            return;
         }

         // Entries dropped from the list by the MaxCount limit leave the menu too.
         foreach (var dropped in parentItem.DropDownItems.OfType<ToolStripItem>().Where(o => o.Tag is SeenData seen && !_recentlySeen.Contains(seen)).ToList())
         {
            parentItem.DropDownItems.Remove(dropped);
         }

         foreach (var data in _recentlySeen)
         {
            // Existing entries are kept as they are; only their Enabled state is updated from the
            // current license check.
            var existing = GetExisting(parentItem, data);
            if (existing != null)
            {
               existing.Enabled = looksLicensed;
               continue;
            }

            var mi = new ToolStripMenuItem(data.ToText());
            // Inserts before the last item so new entries come ahead of it.
            parentItem.DropDownItems.Insert(parentItem.DropDownItems.Count - 1, mi);
            mi.Tag = data;
            mi.Enabled = looksLicensed;

            // The handler captures this iteration's data, so each entry reports its own code.
            mi.Click += (a, b) =>
            {
               OnClick(new ScannedEventArgs(data.Data));
            };
         }

         var infoEntry = GetInfoEntry(parentItem);
         // Once codes are listed, the info entry is hidden.
         infoEntry.Visible = false;

      }

      private static ToolStripItem GetExisting(ToolStripMenuItem parentItem, SeenData data)
      {
         foreach (ToolStripItem existing in parentItem.DropDownItems)
         {
            // Items whose Tag is not SeenData, such as the info entry, give null here and never
            // match.
            if (data.IsSameAs(existing.Tag as SeenData))
            {
               return existing;
            }
         }
         return null;
      }

      private EventHandler<ScannedEventArgs> _clickEvent;

      /// <summary>
      /// Subscribers are stored in _clickEvent; OnClick does nothing when there are none.
      /// </summary>
      internal event EventHandler<ScannedEventArgs> Click
      {
         add
         {
            _clickEvent += value;
         }
         remove
         {
            _clickEvent -= value;
         }
      }

      private void OnClick(ScannedEventArgs e)
      {
         _clickEvent?.Invoke(this, e);
      }
   }
}

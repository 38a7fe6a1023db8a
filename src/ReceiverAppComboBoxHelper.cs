/*
 * Drives a combo box for choosing the receiving application, in which a null item value stands for
 * "automatic". Fill loads the automatic entry plus one entry per repository app and takes a
 * snapshot of them. LoadSelected and GetReceivingAppId map between an app id and the selection,
 * with null meaning automatic. Typing filters the list from that snapshot, so Fill must run before
 * the user types. ReceiverConfigChangedEventArgs carries a newly chosen App.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    internal class ReceiverAppComboBoxHelper
    {
        private readonly ComboBox _cbo;
        private readonly Repo _appRepo;

        private static readonly SingleAssemblyComponentResourceManager MainRes =
            new SingleAssemblyComponentResourceManager(typeof(MainRes));

        private readonly ComboBoxItem _receiverAppAutomaticEntry;
        /// <summary>
        /// Null marks the automatic entry: LoadSelected skips null values, and GetReceivingAppId
        /// turns this value into a null id.
        /// </summary>
        private static readonly object ValueAuto = null;

        private IEnumerable<ComboBoxItem> _allReceiverAppItems;

        public ReceiverAppComboBoxHelper(ComboBox cbo, Repo appRepo)
        {
            _cbo = cbo ?? throw new ArgumentNullException(nameof(cbo));
            _appRepo = appRepo ?? throw new ArgumentNullException(nameof(appRepo));
            _receiverAppAutomaticEntry = new ComboBoxItem(GetAutomaticDisplayText(), ValueAuto);
            cbo.TextUpdate += cbo_TextUpdate;
        }

        public void Fill()
        {
            _cbo.Items.Clear();
            _cbo.Items.Add(_receiverAppAutomaticEntry);
            foreach (var app in _appRepo.Apps)
            {
                var cboItem = new ComboBoxItem(app.DisplayName, app.Id);
                _cbo.Items.Add(cboItem);
                // The unknown app's entry becomes the default selection; if several apps count as
                // unknown, the last one wins.
                if (Repo.IsUnknownApp(app))
                {
                    _cbo.SelectedItem = cboItem;
                }
            }

            // A snapshot: the filter replaces Items through DataSource, and every filter starts
            // from all entries.
            _allReceiverAppItems = _cbo.Items.Cast<ComboBoxItem>().ToList();
        }

        private static string GetAutomaticDisplayText()
        {
            return "<" + MainRes.GetString("receiverAppCbx.automatic") + ">";
        }

        /// <summary>
        /// Looks up the name ignoring case, and falls back to the automatic text both for a null id
        /// and for an id that no app has.
        /// </summary>
        public static string GetReceivingAppDisplayText(Settings settings, string receivingAppId)
        {
            if (receivingAppId == null)
            {
                return GetAutomaticDisplayText();
            }

            foreach (var app in settings.AppRepo.Apps)
            {
                if (string.Equals(app.Id, receivingAppId, StringComparison.OrdinalIgnoreCase))
                {
                    return app.DisplayName;
                }
            }

            return GetAutomaticDisplayText();
        }

        public void LoadSelected(bool hasReceivingAppId, string receivingAppId)
        {
            if (hasReceivingAppId)
            {
                foreach (var o in _cbo.Items)
                {
                    var item = (ComboBoxItem) o;
                    // The automatic entry has a null Value and is never matched here. If no item
                    // matches, the previous selection stays. If several match, the last one is
                    // selected.
                    if (item.Value != null && string.Equals(receivingAppId, item.Value.ToString(),
                        StringComparison.OrdinalIgnoreCase))
                    {
                        _cbo.SelectedItem = o;
                    }
                }
            }
            else
            {
                _cbo.SelectedItem = _receiverAppAutomaticEntry;
            }
        }

        public string GetReceivingAppId()
        {
            var selectedItem = (ComboBoxItem) _cbo.SelectedItem;
            // Compares by reference against null, so any non-null value counts as a real app id.
            if (selectedItem != null && selectedItem.Value != ValueAuto)
            {
                return selectedItem.Value.ToString();
            }

            return null;
        }

        private void cbo_TextUpdate(object sender, EventArgs e)
        {
            var filterText = _cbo.Text;
            // Case-insensitive substring match: typing "bank" keeps an entry shown as "Banking".
            var filteredItems = _allReceiverAppItems
                .Where(o => o.Text.ToLowerInvariant().Contains(filterText.ToLowerInvariant()));

            // Setting DataSource replaces the items; empty or whitespace text restores every
            // snapshot entry.
            _cbo.DataSource = string.IsNullOrWhiteSpace(filterText)
                ? _allReceiverAppItems.ToList()
                : filteredItems.ToList();

            _cbo.DroppedDown = true;
            _cbo.IntegralHeight = true;
            // Clears the selection that the new data source may set, then puts back the typed text
            // and places the caret after it, so typing can continue.
            _cbo.SelectedIndex = -1;
            _cbo.Text = filterText;
            _cbo.SelectionStart = filterText.Length;
            _cbo.SelectionLength = 0;
        }
    }
    
    internal class ReceiverConfigChangedEventArgs : EventArgs
    {
        public App NewValue { get; }

        public ReceiverConfigChangedEventArgs(App newValue)
        {
            NewValue = newValue;
        }
    }
}

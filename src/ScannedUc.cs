/*
 * Keeps a newest-first list of up to twenty scanned results. Each list item stores its ScannedData
 * in Tag, so copy, detail view and send all act on the first selected item. OnScanned adds entries
 * at the top and trims the oldest. Init supplies the settings that the detail dialog receives.
 * Send passes the selected data to whatever subscribed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    internal class ScannedUc : UserControl
    {
        private Settings _settings;
        private EventHandler<ScannedEventArgs> _sendEvent;
        /// <summary>
        /// Cap on list length. When a 21st item is inserted, the bottom (oldest) one is dropped.
        /// </summary>
        private const int MaxItems = 20;

        private IContainer components;
        private ListView lvScanned;
        private ContextMenuStrip ctxScannedMenu;
        private ToolStripMenuItem tsmiCopy;
        private Button cmdShowDetails;
        private ColumnHeader columnHeader1;
        private ImageList imageList;
        private ToolStripMenuItem tsmiRemoveAll;
        private Panel panel1;
        private Button cmdSend;

        public ScannedUc()
        {
            InitializeComponent();
            lvScanned.Columns[0].Width = GuiUtils.GetScaled(lvScanned.Columns[0].Width);
        }

        public void Init(Settings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            // Removes the placeholder items that InitializeComponent loads from resources. Both
            // buttons start disabled because nothing is selected yet.
            lvScanned.Items.Clear();
            cmdShowDetails.Enabled = false;
            cmdSend.Enabled = false;
        }

        public void OnScanned(ScannedData value)
        {
            var data = StructuredDataFactory.Create(value);
            // Inserting at index 0 keeps the newest entry on top. Tag keeps the original
            // ScannedData rather than the structured form, which is rebuilt from it when details
            // are shown.
            lvScanned.Items.Insert(0,
                new ListViewItem {Text = data.ToShortText(), Tag = value, ImageKey = GetImageKey(value)});
            // Each call adds exactly one item, so removing one is enough to stay at MaxItems. For
            // example, at 21 items the item at index 20 goes.
            if (lvScanned.Items.Count > MaxItems)
            {
                lvScanned.Items.RemoveAt(lvScanned.Items.Count - 1);
            }
        }

        private string GetImageKey(ScannedData value)
        {
            // Pictures take precedence over Pdf. The empty fallback key is not one of the names
            // set on the image list.
            if (value.Pictures.Length > 0)
            {
                return "_picture";
            }
            if (value.Pdf.Length > 0)
            {
                return "_pdf";
            }
            return string.Empty;
        }

        private void tsmiScannedCopy_Click(object sender, EventArgs e)
        {
            CopyToClipboard();
        }

        private void tsmiRemoveAll_Click(object sender, EventArgs e)
        {
            lvScanned.Items.Clear();
        }

        private void cmdShowDetails_Click(object sender, EventArgs e)
        {
            ShowScannedItem();
        }

        private void CopyToClipboard()
        {
            if (lvScanned.SelectedItems.Count == 0)
            {
                return;
            }
            // Line breaks in the raw text are normalized before it is placed on the clipboard.
            Clipboard.SetText(LinebreakNormalizer.ToNewLine(GetSelectedRawOrEmpty()));
        }

        private string GetSelectedRawOrEmpty()
        {
            if (lvScanned.SelectedItems.Count == 0)
            {
                return string.Empty;
            }
            return ((ScannedData) lvScanned.SelectedItems[0].Tag).Raw;
        }

        private void lvScanned_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Both buttons follow the selection, and their handlers still return early when
            // nothing is selected.
            var enabled = lvScanned.SelectedItems.Count > 0;
            cmdShowDetails.Enabled = enabled;
            cmdSend.Enabled = enabled;
        }

        private void lvScanned_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ShowScannedItem();
        }

        private void ShowScannedItem()
        {
            if (lvScanned.SelectedItems.Count == 0)
            {
                return;
            }
            var data = (ScannedData) lvScanned.SelectedItems[0].Tag;

            // The using block disposes the dialog once its modal session ends.
            using (var dialog = new ScannedItemView(_settings, StructuredDataFactory.Create(data)))
            {
                dialog.ShowDialog(this);
            }
        }

        private void cmdSend_Click(object sender, EventArgs e)
        {
            if (lvScanned.SelectedItems.Count == 0)
            {
                return;
            }
            OnSend(new ScannedEventArgs((ScannedData) lvScanned.SelectedItems[0].Tag));
        }

        internal event EventHandler<ScannedEventArgs> Send
        {
            add { _sendEvent += value; }
            remove { _sendEvent -= value; }
        }

        private void OnSend(ScannedEventArgs e)
        {
            // With no subscribers the delegate is null and nothing is raised.
            _sendEvent?.Invoke(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the context menu and the image list, so disposing it releases both.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new SingleAssemblyComponentResourceManager(typeof(ScannedUc));
            lvScanned = new ListView();
            columnHeader1 = new ColumnHeader();
            ctxScannedMenu = new ContextMenuStrip(components);
            tsmiCopy = new ToolStripMenuItem();
            tsmiRemoveAll = new ToolStripMenuItem();
            imageList = new ImageList(components);
            cmdShowDetails = new Button();
            panel1 = new Panel();
            cmdSend = new Button();
            ctxScannedMenu.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // lvScanned
            // 
            resources.ApplyResources(lvScanned, "lvScanned");
            lvScanned.Columns.AddRange(new[] {columnHeader1});
            lvScanned.ContextMenuStrip = ctxScannedMenu;
            lvScanned.HideSelection = false;
            lvScanned.Items.AddRange(new[]
            {
                (ListViewItem) resources.GetObject("lvScanned.Items"),
                (ListViewItem) resources.GetObject("lvScanned.Items1"),
                (ListViewItem) resources.GetObject("lvScanned.Items2"),
                (ListViewItem) resources.GetObject("lvScanned.Items3"),
                (ListViewItem) resources.GetObject("lvScanned.Items4"),
                (ListViewItem) resources.GetObject("lvScanned.Items5"),
                (ListViewItem) resources.GetObject("lvScanned.Items6")
            });
            lvScanned.Name = "lvScanned";
            lvScanned.SmallImageList = imageList;
            lvScanned.UseCompatibleStateImageBehavior = false;
            lvScanned.View = View.Details;
            lvScanned.SelectedIndexChanged += lvScanned_SelectedIndexChanged;
            lvScanned.MouseDoubleClick += lvScanned_MouseDoubleClick;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(columnHeader1, "columnHeader1");
            // 
            // ctxScannedMenu
            // 
            resources.ApplyResources(ctxScannedMenu, "ctxScannedMenu");
            ctxScannedMenu.Items.AddRange(new ToolStripItem[] {tsmiCopy, tsmiRemoveAll});
            ctxScannedMenu.Name = "ctxScannedMenu";
            // 
            // tsmiCopy
            // 
            resources.ApplyResources(tsmiCopy, "tsmiCopy");
            tsmiCopy.Name = "tsmiCopy";
            tsmiCopy.Click += tsmiScannedCopy_Click;
            // 
            // tsmiRemoveAll
            // 
            resources.ApplyResources(tsmiRemoveAll, "tsmiRemoveAll");
            tsmiRemoveAll.Name = "tsmiRemoveAll";
            tsmiRemoveAll.Click += tsmiRemoveAll_Click;
            // 
            // imageList
            // 
            imageList.ImageStream = (ImageListStreamer) resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "_none");
            imageList.Images.SetKeyName(1, "_picture");
            imageList.Images.SetKeyName(2, "_pdf");
            // 
            // cmdShowDetails
            // 
            resources.ApplyResources(cmdShowDetails, "cmdShowDetails");
            cmdShowDetails.Name = "cmdShowDetails";
            cmdShowDetails.UseVisualStyleBackColor = true;
            cmdShowDetails.Click += cmdShowDetails_Click;
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(cmdSend);
            panel1.Controls.Add(cmdShowDetails);
            panel1.Name = "panel1";
            // 
            // cmdSend
            // 
            resources.ApplyResources(cmdSend, "cmdSend");
            cmdSend.Name = "cmdSend";
            cmdSend.UseVisualStyleBackColor = true;
            cmdSend.Click += cmdSend_Click;
            // 
            // ScannedUc
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lvScanned);
            Controls.Add(panel1);
            Name = "ScannedUc";
            ctxScannedMenu.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}

/*
 * Shows one recent scan in a dialog. The constructor stores the scan and fills every control once
 * through ShowData, which hides the debtor and CC sections when they have nothing to show, adds
 * clickable thumbnails only for two or more pictures, and enables the save buttons by what the
 * scan holds. The picture button saves whichever picture is in the large box; the PDF button saves
 * under the scan's own file name, extension and filter. Both ask for the path through AskSavePath,
 * so a cancelled dialog writes nothing. The editor button hands the raw text to QrRechnungNetApi.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi {

    /// <summary>
    /// Details of one recent scan: short text, raw text, pictures, debtor address and CC schemes,
    /// with saving of a picture or the PDF and, for a Swiss QR bill, the online editor.
    /// </summary>
    internal class ScannedItemView : Form {

        private readonly StructuredData.StructuredData _data;

        private IContainer components;
        private TableLayoutPanel tableMain;
        private Label lblShortText;
        private TableLayoutPanel tableText;
        private Label lblRaw;
        private TextBox txtRaw;
        private Label lblDebtor;
        private TextBox txtDebtor;
        private Label lblCc;
        private TextBox txtCc;
        private TableLayoutPanel tablePictures;
        private PictureBox pic;
        private FlowLayoutPanel flowThumbnails;
        private FlowLayoutPanel flowButtons;
        private Button cmdClose;
        private Button cmdSavePdf;
        private Button cmdSavePicture;
        private Button cmdOpenEditor;

        /// <summary>
        /// The settings are taken for the caller's signature; the view itself only reads the
        /// scan.
        /// </summary>
        public ScannedItemView(Settings settings, StructuredData.StructuredData data) {

            // A null scan throws before any control is built, so ShowData and the click handlers
            // can use _data without checks; settings is not checked.
            _data = data ?? throw new ArgumentNullException(nameof(data));

            InitializeComponent();
            Icon = GuiUtils.GetProductIcon();

            ShowData();
        }

        private void ShowData() {

            var shortText = _data.ToShortText();
            // The window title gets the short text passed through ConvertTo with a space, while
            // the bold label keeps the text as it is.
            Text = LinebreakNormalizer.ConvertTo(shortText, " ");
            lblShortText.Text = shortText;

            // A scan without raw text shows an empty box rather than failing.
            txtRaw.Text = _data.Data.Raw == null ? string.Empty : LinebreakNormalizer.ToNewLine(_data.Data.Raw);

            var debtor = _data.GetDebtorAddressOrNull();
            // Label and box are shown or hidden together, so no empty debtor heading remains.
            lblDebtor.Visible = txtDebtor.Visible = debtor != null;
            if (debtor != null) {
                txtDebtor.Text = LinebreakNormalizer.ToNewLine(AddressFormatter.ToDisplayText(debtor));
            }

            // Create can give null for a scheme it cannot read, so those entries are skipped.
            var ccs = _data.GetQrBillCc().Where(o => o != null).ToArray();
            lblCc.Visible = txtCc.Visible = ccs.Length > 0;
            // One line per scheme in the form "SystemId: ReceiverWallet"; with no schemes the box
            // gets an empty text and stays hidden.
            txtCc.Text = string.Join(Environment.NewLine, ccs.Select(o => o.SystemId + ": " + o.ReceiverWallet));

            var pictures = _data.Data.Pictures;
            if (pictures.Length > 0) {
                // With no pictures the large box stays empty, and cmdSavePicture is disabled
                // further down.
                pic.Image = pictures[0];
            }
            // Thumbnails are only needed to switch between several pictures.
            if (pictures.Length > 1) {
                foreach (var picture in pictures) {
                    var thumbnail = new PictureBox {
                        Image = picture,
                        SizeMode = PictureBoxSizeMode.Zoom,
                        Size = new Size(64, 64),
                        BorderStyle = BorderStyle.FixedSingle,
                        Cursor = Cursors.Hand
                    };
                    // The handler reads the image from the clicked box (sender), so each thumbnail
                    // shows its own picture.
                    thumbnail.Click += (sender, e) => pic.Image = ((PictureBox)sender).Image;
                    flowThumbnails.Controls.Add(thumbnail);
                }
            }
            flowThumbnails.Visible = pictures.Length > 1;

            cmdSavePicture.Enabled = pictures.Length > 0;
            cmdSavePdf.Enabled = _data.Data.HasPdf;
            // The editor button appears only for structured QR data whose raw text parses as a
            // Swiss QR bill.
            cmdOpenEditor.Visible = _data is QrDataStructured && QrDataStructured.IsParsableSwissQrBill(_data.Data.Raw);

            // Otherwise the raw text box gets the focus and shows all its text selected.
            ActiveControl = cmdClose;
        }

        private void cmdSavePicture_Click(object sender, EventArgs e) {
            if (pic.Image == null) {
                return;
            }

            // A scan with a PDF names its files after the PDF, so the picture gets the picture
            // extension and filter here.
            var fileName = Path.ChangeExtension(_data.CreateFileName(), StructuredData.StructuredData.PictureFileExtension);
            var path = AskSavePath(fileName, StructuredData.StructuredData.PictureFileExtension, MainRes.FileTypePictureFilter, MainRes.ScannedItemView_SavePicture);
            if (path != null) {
                // Saves the image currently in the large box, which after a thumbnail click need
                // not be the first picture.
                _data.Save(pic.Image, path);
            }
        }

        private void cmdSavePdf_Click(object sender, EventArgs e) {
            var path = AskSavePath(_data.CreateFileName(), _data.DefaultFileExtension, _data.GetFileTypeFilter(), MainRes.ScannedItemView_SavePdf);
            if (path != null) {
                _data.SavePdf(path);
            }
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels.
        /// </summary>
        private string AskSavePath(string fileName, string extension, string filter, string title) {
            using (var dialog = new SaveFileDialog()) {
                dialog.Title = title;
                dialog.FileName = fileName;
                // DefaultExt takes no leading dot, so a ".pdf" extension becomes "pdf".
                dialog.DefaultExt = extension.TrimStart('.');
                dialog.Filter = filter;
                dialog.OverwritePrompt = true;
                // Any result other than OK, such as closing the dialog, gives null.
                return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private void cmdOpenEditor_Click(object sender, EventArgs e) {
            new QrRechnungNetApi().OpenEditUi(_data.Data.Raw);
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Left column holds the texts, right column the pictures, with the short text above and
        /// the buttons below across both; with RightToLeft flow, cmdClose, added first, ends up at
        /// the far right.
        /// </summary>
        private void InitializeComponent() {
            tableMain = new TableLayoutPanel();
            lblShortText = new Label();
            tableText = new TableLayoutPanel();
            lblRaw = new Label();
            txtRaw = new TextBox();
            lblDebtor = new Label();
            txtDebtor = new TextBox();
            lblCc = new Label();
            txtCc = new TextBox();
            tablePictures = new TableLayoutPanel();
            pic = new PictureBox();
            flowThumbnails = new FlowLayoutPanel();
            flowButtons = new FlowLayoutPanel();
            cmdClose = new Button();
            cmdSavePdf = new Button();
            cmdSavePicture = new Button();
            cmdOpenEditor = new Button();
            ((ISupportInitialize)pic).BeginInit();
            tableMain.SuspendLayout();
            tableText.SuspendLayout();
            tablePictures.SuspendLayout();
            flowButtons.SuspendLayout();
            SuspendLayout();
            // 
            // tableMain
            // 
            tableMain.ColumnCount = 2;
            tableMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableMain.RowCount = 3;
            tableMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableMain.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableMain.Dock = DockStyle.Fill;
            tableMain.Padding = new Padding(6);
            tableMain.Name = "tableMain";
            tableMain.Controls.Add(lblShortText, 0, 0);
            tableMain.SetColumnSpan(lblShortText, 2);
            tableMain.Controls.Add(tableText, 0, 1);
            tableMain.Controls.Add(tablePictures, 1, 1);
            tableMain.Controls.Add(flowButtons, 0, 2);
            tableMain.SetColumnSpan(flowButtons, 2);
            // 
            // lblShortText
            // 
            lblShortText.AutoSize = true;
            lblShortText.Font = new Font(Font.FontFamily, 11F, FontStyle.Bold);
            lblShortText.Margin = new Padding(3, 3, 3, 9);
            lblShortText.Name = "lblShortText";
            // 
            // tableText
            // 
            tableText.ColumnCount = 1;
            tableText.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableText.RowCount = 6;
            tableText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableText.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableText.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tableText.Dock = DockStyle.Fill;
            tableText.Margin = new Padding(0);
            tableText.Name = "tableText";
            tableText.Controls.Add(lblRaw, 0, 0);
            tableText.Controls.Add(txtRaw, 0, 1);
            tableText.Controls.Add(lblDebtor, 0, 2);
            tableText.Controls.Add(txtDebtor, 0, 3);
            tableText.Controls.Add(lblCc, 0, 4);
            tableText.Controls.Add(txtCc, 0, 5);
            // 
            // lblRaw
            // 
            lblRaw.AutoSize = true;
            lblRaw.Name = "lblRaw";
            lblRaw.Text = "Inhalt";
            // 
            // txtRaw
            // 
            txtRaw.Dock = DockStyle.Fill;
            txtRaw.Font = new Font(FontFamily.GenericMonospace, 9F);
            txtRaw.Multiline = true;
            txtRaw.Name = "txtRaw";
            txtRaw.ReadOnly = true;
            txtRaw.ScrollBars = ScrollBars.Both;
            txtRaw.WordWrap = false;
            // 
            // lblDebtor
            // 
            lblDebtor.AutoSize = true;
            lblDebtor.Name = "lblDebtor";
            lblDebtor.Text = "Zahlungspflichtiger";
            // 
            // txtDebtor
            // 
            txtDebtor.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtDebtor.Height = 56;
            txtDebtor.Multiline = true;
            txtDebtor.Name = "txtDebtor";
            txtDebtor.ReadOnly = true;
            // 
            // lblCc
            // 
            lblCc.AutoSize = true;
            lblCc.Name = "lblCc";
            lblCc.Text = "Alternative Verfahren (CC)";
            // 
            // txtCc
            // 
            txtCc.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            txtCc.Height = 40;
            txtCc.Multiline = true;
            txtCc.Name = "txtCc";
            txtCc.ReadOnly = true;
            txtCc.ScrollBars = ScrollBars.Vertical;
            // 
            // tablePictures
            // 
            tablePictures.ColumnCount = 1;
            tablePictures.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tablePictures.RowCount = 2;
            tablePictures.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tablePictures.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            tablePictures.Dock = DockStyle.Fill;
            tablePictures.Margin = new Padding(0);
            tablePictures.Name = "tablePictures";
            tablePictures.Controls.Add(pic, 0, 0);
            tablePictures.Controls.Add(flowThumbnails, 0, 1);
            // 
            // pic
            // 
            pic.Dock = DockStyle.Fill;
            pic.Name = "pic";
            pic.SizeMode = PictureBoxSizeMode.Zoom;
            pic.TabStop = false;
            // 
            // flowThumbnails
            // 
            flowThumbnails.AutoScroll = true;
            flowThumbnails.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            flowThumbnails.Height = 76;
            flowThumbnails.Name = "flowThumbnails";
            flowThumbnails.WrapContents = false;
            // 
            // flowButtons
            // 
            flowButtons.AutoSize = true;
            flowButtons.Dock = DockStyle.Fill;
            flowButtons.FlowDirection = FlowDirection.RightToLeft;
            flowButtons.Name = "flowButtons";
            flowButtons.Controls.Add(cmdClose);
            flowButtons.Controls.Add(cmdSavePdf);
            flowButtons.Controls.Add(cmdSavePicture);
            flowButtons.Controls.Add(cmdOpenEditor);
            // 
            // cmdClose
            // 
            cmdClose.AutoSize = true;
            cmdClose.DialogResult = DialogResult.Cancel;
            cmdClose.Name = "cmdClose";
            cmdClose.Text = "Schliessen";
            cmdClose.UseVisualStyleBackColor = true;
            // 
            // cmdSavePdf
            // 
            cmdSavePdf.AutoSize = true;
            cmdSavePdf.Name = "cmdSavePdf";
            cmdSavePdf.Text = MainRes.ScannedItemView_SavePdf;
            cmdSavePdf.UseVisualStyleBackColor = true;
            cmdSavePdf.Click += cmdSavePdf_Click;
            // 
            // cmdSavePicture
            // 
            cmdSavePicture.AutoSize = true;
            cmdSavePicture.Name = "cmdSavePicture";
            cmdSavePicture.Text = MainRes.ScannedItemView_SavePicture;
            cmdSavePicture.UseVisualStyleBackColor = true;
            cmdSavePicture.Click += cmdSavePicture_Click;
            // 
            // cmdOpenEditor
            // 
            cmdOpenEditor.AutoSize = true;
            cmdOpenEditor.Name = "cmdOpenEditor";
            cmdOpenEditor.Text = "Im Online-Editor öffnen";
            cmdOpenEditor.UseVisualStyleBackColor = true;
            cmdOpenEditor.Click += cmdOpenEditor_Click;
            // 
            // ScannedItemView
            // 
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cmdClose;
            ClientSize = new Size(760, 480);
            Controls.Add(tableMain);
            MinimizeBox = false;
            MinimumSize = new Size(480, 320);
            Name = "ScannedItemView";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((ISupportInitialize)pic).EndInit();
            flowButtons.ResumeLayout(false);
            flowButtons.PerformLayout();
            tablePictures.ResumeLayout(false);
            tableText.ResumeLayout(false);
            tableText.PerformLayout();
            tableMain.ResumeLayout(false);
            tableMain.PerformLayout();
            ResumeLayout(false);
        }
    }
}

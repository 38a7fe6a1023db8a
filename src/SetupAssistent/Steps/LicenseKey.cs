/*
 * Assistant step for the licence key. Init puts the stored key into the box in formatted form,
 * makes the box read-only when the settings forbid editing, and shows either the licensed-until
 * date or a text for a free or unknown licence. Init and every text change refresh the warning
 * label through LooksInvalid, which treats a blank box as valid. GetLicenseKeyUnformatted gives
 * the caller the typed text with its formatting removed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi.SetupAssistent.Steps {

    /// <summary>
    /// Shows and edits the licence key (formatted) with its licensed-until date, and warns while
    /// the typed key fails the check digits.
    /// </summary>
    internal class LicenseKey : UserControl, IStepUc {

        private IContainer components;
        private TextBox txtLicenseKey;
        private Label lblLooksInvalid;
        private Label lblLicensedUntil;

        public string Title => MainRes.Assistent_LicenseKey_Title;

        public string Description => MainRes.Assistent_LicenseKey_Desc;

        public UserControl Uc => this;

        public LicenseKey() {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the provider's key and the licensed-until date; the key is read-only when the
        /// settings do not allow editing it.
        /// </summary>
        public void Init(Settings settings, DateTime licensedUntil) {
            if (settings == null) {
                throw new ArgumentNullException(nameof(settings));
            }

            var key = settings.Data.LicenseKeyProvider.Get();
            // A null or empty key leaves the box empty; any other key is shown in its formatted
            // form.
            txtLicenseKey.Text = string.IsNullOrEmpty(key) ? string.Empty : new Setting.LicenseKey(key).GetFormatted();
            txtLicenseKey.ReadOnly = !settings.Data.IsLicenseKeyEditable();

            if (Setting.LicenseKey.IsUntilDefined(licensedUntil)) {
                lblLicensedUntil.Text = "Gültig bis: " + licensedUntil.ToShortDateString();
            } else {
                // Without a defined date, no key means the free licence, while a present key means
                // the date is unknown.
                lblLicensedUntil.Text = string.IsNullOrEmpty(key) ? MainRes.LicenceKeyFree : MainRes.Assistent_LicenseKey_Unknown;
            }

            // Setting Text raises TextChanged only when the text changes, for example not when an
            // empty key goes into an empty box, so the warning is refreshed here as well.
            RefreshLooksInvalid();
        }

        /// <summary>
        /// True when a key is entered and it fails the length or check-digit test; an empty field
        /// is not invalid.
        /// </summary>
        public bool LooksInvalid() {
            var text = txtLicenseKey.Text;
            // Whitespace-only text counts as empty and so raises no warning.
            return !string.IsNullOrWhiteSpace(text) && !new Setting.LicenseKey(text).LooksValid();
        }

        public string GetLicenseKeyUnformatted() {
            return Setting.LicenseKey.GetUnformatted(txtLicenseKey.Text);
        }

        private void RefreshLooksInvalid() {
            lblLooksInvalid.Visible = LooksInvalid();
        }

        private void txtLicenseKey_TextChanged(object sender, EventArgs e) {
            RefreshLooksInvalid();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            txtLicenseKey = new TextBox();
            lblLooksInvalid = new Label();
            lblLicensedUntil = new Label();
            SuspendLayout();
            // 
            // txtLicenseKey
            // 
            txtLicenseKey.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            txtLicenseKey.Font = new Font(FontFamily.GenericMonospace, 11F);
            txtLicenseKey.Location = new Point(3, 3);
            txtLicenseKey.MaxLength = 40;
            txtLicenseKey.Name = "txtLicenseKey";
            txtLicenseKey.Size = new Size(354, 24);
            txtLicenseKey.TextChanged += txtLicenseKey_TextChanged;
            // 
            // lblLooksInvalid
            // 
            lblLooksInvalid.AutoSize = true;
            lblLooksInvalid.ForeColor = Color.Firebrick;
            lblLooksInvalid.Location = new Point(3, 34);
            lblLooksInvalid.Name = "lblLooksInvalid";
            lblLooksInvalid.Text = MainRes.LicenseKeyEdit_LooksInvalid;
            lblLooksInvalid.Visible = false;
            // 
            // lblLicensedUntil
            // 
            lblLicensedUntil.AutoSize = true;
            lblLicensedUntil.Location = new Point(3, 58);
            lblLicensedUntil.Name = "lblLicensedUntil";
            // 
            // LicenseKey
            // 
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(txtLicenseKey);
            Controls.Add(lblLooksInvalid);
            Controls.Add(lblLicensedUntil);
            Name = "LicenseKey";
            Size = new Size(360, 80);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

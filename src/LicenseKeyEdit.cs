/*
 * A fixed-size dialog for changing the license key held in the given Settings. On load it fills
 * its texts from MainRes, passes the settings and the licensed-until date to the embedded
 * LicenseKey control, and enables Save only when the key is editable. Save closes the form with
 * OK. It may first ask about a key that looks invalid, then stores the unformatted key through the
 * license key provider and saves the settings.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi {
    internal class LicenseKeyEdit : Form {

        private readonly Settings _settings;
        private readonly DateTime _licensedUntil;

        private IContainer components;
        private SetupAssistent.Steps.LicenseKey licenseKeyUc;
        private Label lblDescription;
        private Label lblTitle;
        private Button cmdSave;
        private Button cmdCancel;

        readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

        public LicenseKeyEdit(Settings settings, DateTime licensedUntil) {

            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _licensedUntil = licensedUntil;

            InitializeComponent();
            Icon = GuiUtils.GetProductIcon();
        }

        private void LicenseKeyEdit_Load(object sender, EventArgs e) {

            Text = MainRes.Assistent_LicenseKey_Title;
            lblTitle.Text = MainRes.Assistent_LicenseKey_Title;
            lblDescription.Text = MainRes.Assistent_LicenseKey_Desc;

            licenseKeyUc.Init(_settings, _licensedUntil);

            cmdSave.Enabled = _settings.Data.IsLicenseKeyEditable();
        }

        private void cmdSave_Click(object sender, EventArgs e) {

            if (licenseKeyUc.LooksInvalid()) {
                // A Yes answer sets DialogResult to None, so the OK result of cmdSave does not
                // close the form and the user can correct the key. Any other answer goes on to
                // store it.
                if (MessageBox.Show(_mainRes.GetString("Shared_SaveLicense_Msg"), licenseKeyUc.Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes) {
                    DialogResult = DialogResult.None;
                    return;
                }
            }


            if (_settings.Data.LicenseKeyProvider.IsEditable) {
                _settings.Data.LicenseKeyProvider.Set(licenseKeyUc.GetLicenseKeyUnformatted());
                _settings.Save();
            }

        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            SingleAssemblyComponentResourceManager resources = new SingleAssemblyComponentResourceManager(typeof(LicenseKeyEdit));
            licenseKeyUc = new SetupAssistent.Steps.LicenseKey();
            lblDescription = new Label();
            lblTitle = new Label();
            cmdSave = new Button();
            cmdCancel = new Button();
            SuspendLayout();
            // 
            // licenseKeyUc
            // 
            resources.ApplyResources(licenseKeyUc, "licenseKeyUc");
            licenseKeyUc.Name = "licenseKeyUc";
            // 
            // lblDescription
            // 
            resources.ApplyResources(lblDescription, "lblDescription");
            lblDescription.Name = "lblDescription";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // cmdSave
            // 
            resources.ApplyResources(cmdSave, "cmdSave");
            cmdSave.DialogResult = DialogResult.OK;
            cmdSave.Name = "cmdSave";
            cmdSave.UseVisualStyleBackColor = true;
            cmdSave.Click += cmdSave_Click;
            // 
            // cmdCancel
            // 
            resources.ApplyResources(cmdCancel, "cmdCancel");
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Name = "cmdCancel";
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // LicenseKeyEdit
            // 
            AcceptButton = cmdSave;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cmdCancel;
            Controls.Add(cmdSave);
            Controls.Add(cmdCancel);
            Controls.Add(lblDescription);
            Controls.Add(lblTitle);
            Controls.Add(licenseKeyUc);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LicenseKeyEdit";
            ShowInTaskbar = false;
            Load += LicenseKeyEdit_Load;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

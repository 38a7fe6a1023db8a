using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;

namespace RenraNex.QrZahlteilScanner.WinUi {

    /// <summary>
    /// Lets the user pick one of the debtor addresses of earlier scans as the billing address of a
    /// licence purchase, taking its name as a company name or as first and last name, or none.
    /// </summary>
    internal class AddressChooserForm : Form {

        private readonly SwissQrBillAddress[] _addresses;

        private IContainer components;
        private Label lblDescription;
        private ListBox lstAddresses;
        private RadioButton rbCompany;
        private RadioButton rbPersonal;
        private RadioButton rbOther;
        private Button cmdOk;
        private Button cmdCancel;

        /// <summary>
        /// The chosen address; null when the user chose none/other. Set when OK is clicked.
        /// </summary>
        public BillingAddress Selected { get; private set; }

        public AddressChooserForm(SwissQrBillAddress[] addresses) {

            // An empty array is allowed and gives an empty list.
            _addresses = addresses ?? throw new ArgumentNullException(nameof(addresses));

            InitializeComponent();
            Icon = GuiUtils.GetProductIcon();

            Text = MainRes.AddressChooserForm_Title;
            lblDescription.Text = MainRes.AddressChooserForm_Desc;
            rbCompany.Text = MainRes.AddressChooserForm_NameCompanyName;
            rbPersonal.Text = MainRes.AddressChooserForm_FirstLastName;
            rbOther.Text = MainRes.AddressChooserForm_OtherManual;
            cmdCancel.Text = MainRes.AddressChooserForm_Cancel;

            // A list box item has one line, so the address lines are joined with commas.
            foreach (var address in _addresses) {
                lstAddresses.Items.Add(AddressFormatter.ToDisplayText(address).Replace("\n", ", "));
            }
            if (lstAddresses.Items.Count > 0) {
                lstAddresses.SelectedIndex = 0;
            }
            // Set after the list is filled. This raises CheckedChanged, which enables the list.
            rbCompany.Checked = true;
        }

        /// <summary>
        /// The three radio buttons share this handler. "Other" disables the list, because OK
        /// ignores the list's selection in that case.
        /// </summary>
        private void rb_CheckedChanged(object sender, EventArgs e) {
            lstAddresses.Enabled = !rbOther.Checked;
        }

        /// <summary>
        /// The OK button's DialogResult closes the dialog after this runs, so Selected is set
        /// before ShowDialog returns. Cancel leaves it null.
        /// </summary>
        private void cmdOk_Click(object sender, EventArgs e) {
            var index = lstAddresses.SelectedIndex;
            // With no addresses the list has no selection (index -1), and OK then gives null, as
            // "other" does. The list items were added in array order, so the index also points
            // into _addresses.
            if (rbOther.Checked || index < 0) {
                Selected = null;
            } else if (rbCompany.Checked) {
                Selected = BillingAddress.GetCompanyAddressOf(_addresses[index]);
            } else {
                Selected = BillingAddress.GetPersonalAddressOf(_addresses[index]);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            lblDescription = new Label();
            lstAddresses = new ListBox();
            rbCompany = new RadioButton();
            rbPersonal = new RadioButton();
            rbOther = new RadioButton();
            cmdOk = new Button();
            cmdCancel = new Button();
            SuspendLayout();
            // 
            // lblDescription
            // 
            lblDescription.Location = new Point(12, 9);
            lblDescription.Name = "lblDescription";
            lblDescription.Size = new Size(416, 48);
            // 
            // lstAddresses
            // 
            lstAddresses.IntegralHeight = false;
            lstAddresses.Location = new Point(12, 60);
            lstAddresses.Name = "lstAddresses";
            lstAddresses.Size = new Size(416, 120);
            // 
            // rbCompany
            // 
            rbCompany.AutoSize = true;
            rbCompany.Location = new Point(12, 190);
            rbCompany.Name = "rbCompany";
            rbCompany.CheckedChanged += rb_CheckedChanged;
            // 
            // rbPersonal
            // 
            rbPersonal.AutoSize = true;
            rbPersonal.Location = new Point(12, 214);
            rbPersonal.Name = "rbPersonal";
            rbPersonal.CheckedChanged += rb_CheckedChanged;
            // 
            // rbOther
            // 
            rbOther.AutoSize = true;
            rbOther.Location = new Point(12, 238);
            rbOther.Name = "rbOther";
            rbOther.CheckedChanged += rb_CheckedChanged;
            // 
            // cmdOk
            // 
            cmdOk.DialogResult = DialogResult.OK;
            cmdOk.Location = new Point(236, 272);
            cmdOk.Name = "cmdOk";
            cmdOk.Size = new Size(92, 27);
            cmdOk.Text = "OK";
            cmdOk.UseVisualStyleBackColor = true;
            cmdOk.Click += cmdOk_Click;
            // 
            // cmdCancel
            // 
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Location = new Point(336, 272);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new Size(92, 27);
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // AddressChooserForm
            // 
            AcceptButton = cmdOk;
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cmdCancel;
            ClientSize = new Size(440, 311);
            Controls.Add(lblDescription);
            Controls.Add(lstAddresses);
            Controls.Add(rbCompany);
            Controls.Add(rbPersonal);
            Controls.Add(rbOther);
            Controls.Add(cmdOk);
            Controls.Add(cmdCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AddressChooserForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

/*
 * A small wait dialog driven by a CountdownTimer supplied by the caller. The constructor
 * subscribes to the timer's TimeChanged and Finished events, so the title shows the time left on
 * each tick and switches to the in-progress and result texts once the countdown ends. The Cancel
 * button, also reached with Esc, closes it with DialogResult.Cancel. IsCancellable lets code in
 * the assembly enable or disable that button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi {

    public class ScanFromScreenWait : Form {

        private readonly CountdownTimer _countdown;

        private IContainer components;
        private PictureBox pic;
        private Label lblTitle;
        private Button cmdCancel;
        private Label lblAction;
        private Label label3;

        public bool IsCancellable {
            get {
                return cmdCancel.Enabled;
            }
            internal set {
                cmdCancel.Enabled = value;
            }
        }

        readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

        public ScanFromScreenWait(CountdownTimer countdown) {

            InitializeComponent();
            Icon = GuiUtils.GetProductIcon();

            _countdown = countdown;
            _countdown.TimeChanged += _countdown_TimeChanged;
            _countdown.Finished += _countdown_Finished;
        }

        private void _countdown_TimeChanged(object sender, EventArgs e) {
            // TimeLeft is shown as seconds with one truncated decimal; for example, 4.25 seconds
            // gives "04.2" in parentheses.
            lblTitle.Text = _mainRes.GetString("Shared_DesktopPleaseSwitch_Title") + " (" + _countdown.TimeLeft.ToString(@"ss\.f") + ")";
        }

        private void _countdown_Finished(object sender, EventArgs e) {
            lblTitle.Text = _mainRes.GetString("Shared_DesktopPleaseSwitch_Title_Doing");
            lblAction.Text = _mainRes.GetString("Shared_DesktopPleaseSwitch_Result");

            // Processes pending messages so the new label texts are painted before the handler
            // returns.
            Application.DoEvents();
        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            SingleAssemblyComponentResourceManager resources = new SingleAssemblyComponentResourceManager(typeof(ScanFromScreenWait));
            pic = new PictureBox();
            lblTitle = new Label();
            cmdCancel = new Button();
            lblAction = new Label();
            label3 = new Label();
            ((ISupportInitialize)pic).BeginInit();
            SuspendLayout();
            // 
            // pic
            // 
            resources.ApplyResources(pic, "pic");
            pic.Image = MainRes.productIcon;
            pic.Name = "pic";
            pic.TabStop = false;
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // cmdCancel
            // 
            resources.ApplyResources(cmdCancel, "cmdCancel");
            cmdCancel.DialogResult = DialogResult.Cancel;
            cmdCancel.Name = "cmdCancel";
            cmdCancel.UseVisualStyleBackColor = true;
            // 
            // lblAction
            // 
            resources.ApplyResources(lblAction, "lblAction");
            lblAction.Name = "lblAction";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // ScanFromScreenWait
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cmdCancel;
            Controls.Add(label3);
            Controls.Add(lblAction);
            Controls.Add(cmdCancel);
            Controls.Add(pic);
            Controls.Add(lblTitle);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ScanFromScreenWait";
            ShowInTaskbar = false;
            ((ISupportInitialize)pic).EndInit();
            ResumeLayout(false);
        }

    }
}

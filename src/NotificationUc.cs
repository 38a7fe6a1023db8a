/*
 * A closable notice panel that starts hidden, is filled and made visible by Show, and hides itself
 * when its close button is clicked before raising CloseClicked. Show resets MessageId to null, so
 * an owner that wants a once-only key must set it after calling Show.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// A closable notice inside the main window: an optional title and a message.
    /// </summary>
    public class NotificationUc : UserControl
    {
        private Label lblTitle;
        private Label lblMessage;
        private Button cmdClose;

        /// <summary>
        /// Key of a once-only notice, recorded as seen when it is closed; Show clears it.
        /// </summary>
        public string MessageId { get; set; }

        /// <summary>
        /// Raised when the user closes the notice.
        /// </summary>
        public event EventHandler CloseClicked;

        public NotificationUc()
        {
            InitializeComponent();
            Visible = false;
        }

        public void Show(string message, string title)
        {
            MessageId = null;
            lblTitle.Text = title ?? string.Empty;
            // A null or empty title hides the top-docked title label, so the message fills the
            // whole panel.
            lblTitle.Visible = !string.IsNullOrEmpty(title);
            lblMessage.Text = message;
            Visible = true;
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // Hidden before the event is raised, so a handler that calls Show again leaves the
            // notice visible.
            Visible = false;
            CloseClicked?.Invoke(this, EventArgs.Empty);
        }

        private void InitializeComponent()
        {
            lblTitle = new Label();
            lblMessage = new Label();
            cmdClose = new Button();
            SuspendLayout();
            // 
            // cmdClose
            // 
            cmdClose.Dock = DockStyle.Right;
            cmdClose.FlatStyle = FlatStyle.Flat;
            cmdClose.FlatAppearance.BorderSize = 0;
            cmdClose.Image = MainRes.close_gray;
            cmdClose.Text = "x";
            cmdClose.Width = 24;
            cmdClose.Name = "cmdClose";
            cmdClose.Click += cmdClose_Click;
            // 
            // lblTitle
            // 
            lblTitle.Dock = DockStyle.Top;
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            lblTitle.Height = 20;
            lblTitle.Name = "lblTitle";
            // 
            // lblMessage
            // 
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.Name = "lblMessage";
            // 
            // NotificationUc
            // 
            BackColor = Color.LightYellow;
            BorderStyle = BorderStyle.FixedSingle;
            Controls.Add(lblMessage);
            Controls.Add(lblTitle);
            Controls.Add(cmdClose);
            Height = 80;
            Name = "NotificationUc";
            Padding = new Padding(4);
            ResumeLayout(false);
        }
    }
}

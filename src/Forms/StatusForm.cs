using System;
using System.Windows.Forms;
using OutSMS.Properties;

namespace OutSMS.Forms
{
    // Shown while the SMS are sent; its controls are set from the sending thread
    public class StatusForm : Form
    {
        internal Label lblSending;
        internal ProgressBar progressBar;
        internal Label lblStatus;
        private Button btnClose;

        public bool CompletedSuccessfully { get; set; }

        public StatusForm()
        {
            this.lblSending = new Label { Name = "lblSending", Text = Resources.lblStatus_One, Dock = DockStyle.Top };
            this.progressBar = new ProgressBar { Name = "progressBar", Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top };
            this.lblStatus = new Label { Name = "lblStatus", Dock = DockStyle.Fill };
            this.btnClose = new Button { Name = "btnClose", Text = "OK", Enabled = false, Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            this.Controls.AddRange(new Control[] { this.lblStatus, this.progressBar, this.lblSending, this.btnClose });
            this.Text = "OutSMS";
            this.Width = 400;
            this.Height = 160;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            // It stays until sending ends, so that the updates reach it and the result is known when it closes
            this.FormClosing += (s, e) => e.Cancel = !this.btnClose.Enabled;
        }

        public void UpdateSendingLabel(Label label, string text)
        {
            RunOnUiThread(label, () => label.Text = text);
        }

        // An empty text ends the progress bar
        public void UpdateProgressBar(ProgressBar bar, string text)
        {
            RunOnUiThread(bar, () => bar.Visible = text.Length != 0);
        }

        public void UpdateStatusLabel(Label label, string text)
        {
            RunOnUiThread(label, () => label.Text = text);
        }

        internal void SendingEnded()
        {
            RunOnUiThread(btnClose, () => btnClose.Enabled = true);
        }

        private static void RunOnUiThread(Control control, Action update)
        {
            if (control.InvokeRequired)
                control.Invoke(update);
            else
                update();
        }
    }
}

using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Tools.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutSMS
{
    // Form region of the SMS compose window: the numbers the SMS goes to
    public partial class SmsFR : UserControl, IFormRegion
    {
        internal TextBox txtTo;
        internal Label lblInvalidNumbers;

        public SmsFR()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.txtTo = new TextBox { Name = "txtTo", Dock = DockStyle.Fill };
            this.lblInvalidNumbers = new Label { Name = "lblInvalidNumbers", Dock = DockStyle.Bottom, ForeColor = Color.Red };
            this.Controls.Add(this.txtTo);
            this.Controls.Add(new Label { Text = "To", Dock = DockStyle.Left, Width = 40 });
            this.Controls.Add(this.lblInvalidNumbers);
            this.Name = "SmsFR";
            this.Height = 48;
        }

        internal static bool IsSms(Outlook.MailItem item)
        {
            return Equals(item.UserProperties.Find(OutSMSHelper.SmsTag)?.Value, OutSMS.Yes);
        }

        // Shows SmsFR only on SMS items, and tells the ribbon which tab the window being opened shows
        internal class SmsFRFactory : IFormRegionFactory
        {
            public IFormRegion CreateFormRegion(Outlook.Inspector inspector)
            {
                bool sms = inspector.CurrentItem is Outlook.MailItem item && IsSms(item);
                OutSMSHelper.SmsMessage = sms;
                OutSMSHelper.Message = !sms;
                return sms ? new SmsFR() : null;
            }
        }
    }
}

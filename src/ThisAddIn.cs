using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Tools.Outlook;
using OutSMS.Forms;
using OutSMS.Ribbons;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutSMS
{
    public sealed partial class ThisAddIn : OutlookAddInBase
    {
        public static Settings settings;

        internal Outlook.Application Application;

        public ThisAddIn(Factory factory, IServiceProvider serviceProvider)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            this.Application = (Outlook.Application)serviceProvider.GetService(typeof(Outlook.Application));
            this.Startup += new EventHandler(ThisAddIn_Startup);
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            settings = StorageHelper.ReadSettings() ?? new Settings();
            this.Application.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(Application_ItemSend);
        }

        protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return new MainRibbon();
        }

        // Send on an SMS window sends the body as SMS to each number in To instead of the mail
        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            if (!(Item is Outlook.MailItem mailItem) || !SmsFR.IsSms(mailItem))
            {
                return;
            }

            Cancel = true;
            var numbers = Globals.FormRegions[mailItem.GetInspector].SmsFR.txtTo.Text
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim());
            string body = mailItem.Body;
            bool sent = false;

            using (StatusForm statusForm = new StatusForm())
            {
                statusForm.Shown += (s, a) => Task.Run(() =>
                {
                    try
                    {
                        // Stop at the first failure, so that its message stays shown
                        sent = numbers.All(number => GarnoNix.Send_SMS(number, body, statusForm));
                    }
                    finally
                    {
                        statusForm.SendingEnded();
                    }
                });
                statusForm.ShowDialog();
            }

            if (sent)
            {
                mailItem.Close(Outlook.OlInspectorClose.olDiscard);
            }
        }
    }

    internal sealed partial class Globals
    {
        private static ThisAddIn _ThisAddIn;
        private static Microsoft.Office.Tools.Outlook.Factory _factory;
    }
}

/*
 * Supplies ribbon XML and callbacks for Outlook compose and explorer windows, and keeps the coding
 * toggle and message-count box in step with the saved settings. Ribbon_Load stores the IRibbonUI
 * and seeds the pressed states and OutSMSHelper.Coding. Later callbacks write changes into
 * ThisAddIn.settings, save them through StorageHelper, then invalidate controls so Office calls
 * the getters again. OutSMSHelper.SMSNo is loaded from settings in GetMessageNumberText and
 * updated in OnChangeMessageNumber, and Truncate reads it. The address-book and check-names
 * handlers work on the first form region in Globals.FormRegions.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using OutSMS.Forms;
using OutSMS.Properties;
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Services;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Linq;

namespace OutSMS.Ribbons
{
    // Set the ComVisible Attribute to True
    [System.Runtime.InteropServices.ComVisible(true)]
    public class MainRibbon : Microsoft.Office.Core.IRibbonExtensibility
    {
        private string textValue;
        /// <summary>
        /// This flag and the next mirror the two coding buttons for the pressed-state getters;
        /// after Ribbon_Load or a click exactly one of them is true.
        /// </summary>
        private bool btnNormalChecked;
        private bool btnUnicodeChecked;
        
        public IRibbonUI Ribbon => ribbon;

        private IRibbonUI ribbon;


        public MainRibbon()
        {
        }

        #region IRibbonExtensibility Members


        /// <summary>
        /// Returns embedded XML for the two known ribbon IDs and an empty string for any other ID,
        /// so other windows get no custom UI.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            string ribbonXML = string.Empty;

            switch (ribbonID)
            {
                case "Microsoft.Outlook.Mail.Compose":
                    ribbonXML = GetResourceText("OutSMS.Ribbons.MailRibbon.xml");
                    break;

                case "Microsoft.Outlook.Explorer":
                    ribbonXML = GetResourceText("OutSMS.Ribbons.ExplorerRibbon.xml");
                    break;
            }

            return ribbonXML;
        }

        #endregion

        #region Ribbon Callbacks

        public void Ribbon_Load(IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
            // A MessagesNumber of 0, the int default when nothing was saved, is shown as 1.
            if (ThisAddIn.settings.MessagesNumber == 0)
            {
                this.textValue = "1";
            }
            else
            {
                this.textValue = ThisAddIn.settings.MessagesNumber.ToString();
            }


            // If reading Coding throws, the catch falls back to normal coding "0".
            try
            {
                // Only exactly "1" selects Unicode; any other value, including null, selects
                // normal coding.
                if (ThisAddIn.settings.Coding == "1")
                {
                    this.btnNormalChecked = false;
                    this.btnUnicodeChecked = true;
                    OutSMSHelper.Coding = "1";
                }
                else
                {
                    this.btnNormalChecked = true;
                    this.btnUnicodeChecked = false;
                    OutSMSHelper.Coding = "0";
                }
            }
            catch
            {
                this.btnNormalChecked = true;
                this.btnUnicodeChecked = false;
                OutSMSHelper.Coding = "0";
            }
        }

        public void OnActionCallback(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "btnNewSMS":
                    MailItem oMsg = (MailItem)Globals.ThisAddIn.Application.CreateItem(OlItemType.olMailItem);
                    // Adds the integer user property named by OutSMSHelper.SmsTag before the item
                    // is shown; Display(true) opens it modally.
                    oMsg.UserProperties.Add(OutSMSHelper.SmsTag, OlUserPropertyType.olInteger).Value = OutSMS.Yes;
                    oMsg.Display(true);

                    break;

                case "btnSendSettings":
                    SettingsForm settingsForm = new SettingsForm();
                    settingsForm.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Ids other than the three listed get no image (null).
        /// </summary>
        public Bitmap Ribbon_LoadImage(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "btnNewSMS":
                    return new Bitmap(Resources.NewSMS);

                case "btnSendSettings":
                    return new Bitmap(Resources.settings);

                case "txtNoSMS":
                    {
                        return new Bitmap(Resources.mfilestransp);
                    }
            }

            return null;
        }

        /// <summary>
        /// The tabs follow the OutSMSHelper flags, and the settings group shows when no registry
        /// key exists yet or ShowSettings is true; any other id is hidden.
        /// </summary>
        public bool GetCustomVisibility(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "TabNewSmsMessage":
                    return OutSMSHelper.SmsMessage;
                case "TabNewMailMessage":
                    return OutSMSHelper.Message;

                case "grpSettings":
                    {
                        return OutSMSHelper.GetSettingsVisibility();
                    }
            }

            return false;
        }

        /// <summary>
        /// The clicked button always becomes pressed whatever isPressed says, so clicking the
        /// already pressed one keeps it pressed; Coding is then saved and both buttons are
        /// invalidated so Office re-reads their states.
        /// </summary>
        public void CheckboxClicked(IRibbonControl control, bool isPressed)
        {
            if (control.Id == "btnNormal")
            {
                OutSMSHelper.Coding = "0";

                this.btnNormalChecked = true;
                this.btnUnicodeChecked = false;
            }
            else if(control.Id == "btnUnicode")
            {
                OutSMSHelper.Coding = "1";

                this.btnNormalChecked = false;
                this.btnUnicodeChecked = true;

            }

            ThisAddIn.settings.Coding = OutSMSHelper.Coding;
            StorageHelper.SaveSettings(ThisAddIn.settings);
            ribbon.InvalidateControl("btnNormal");
            ribbon.InvalidateControl("btnUnicode");

        }
        public bool CheckboxPressedNormal(IRibbonControl control)
        {
            return btnNormalChecked;
        }

        public bool CheckboxPressedUnicode(IRibbonControl control)
        {
            return btnUnicodeChecked;
        }

        /// <summary>
        /// TryParse leaves 0 on non-numeric text, so it falls into the rejection branch; only 1 to
        /// 10 is accepted. For example "12" restores the current SMSNo and shows the
        /// "&lt;id&gt;_Change_Msg" resource, while "3" sets SMSNo to 3 and saves it.
        /// </summary>
        public void OnChangeMessageNumber(IRibbonControl control, string text)
        {
            int.TryParse(text, out int number);
            if (number <= 0 || number > 10)
            {
                this.textValue = OutSMSHelper.SMSNo.ToString();
                this.ribbon.InvalidateControl(control.Id);
                MessageBox.Show(Resources.ResourceManager.GetString(control.Id + "_Change_Msg", Resources.Culture), "Info", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                OutSMSHelper.SMSNo = number;
                ThisAddIn.settings.MessagesNumber = OutSMSHelper.SMSNo;
                StorageHelper.SaveSettings(ThisAddIn.settings);
            }

        }

        /// <summary>
        /// Office calls this on load and after each invalidation, and it reloads SMSNo from
        /// settings every time, mapping 0 to 1.
        /// </summary>
        public string GetMessageNumberText(IRibbonControl control)
        {
            if (ThisAddIn.settings.MessagesNumber == 0)
            {
                OutSMSHelper.SMSNo = 1;
            }
            else
            {
                OutSMSHelper.SMSNo = ThisAddIn.settings.MessagesNumber;
            }

            this.textValue = OutSMSHelper.SMSNo.ToString();
            return this.textValue;
        }

        /// <summary>
        /// Listed ids read the "&lt;id&gt;_Label" resource; other ids get an empty label.
        /// </summary>
        public string GetLabels(IRibbonControl control)
        {
            string label = string.Empty;

            switch (control.Id)
            {
                case "TabNewSmsMessage":
                case "btnNewSMS":
                case "grpOptios":
                case "grpClipboard":
                case "grpNames":
                case "txtNoSMS":
                case "ddCoding":
                case "grpSettings":
                case "btnSendSettings":
                    label = Resources.ResourceManager.GetString(control.Id + "_Label", Resources.Culture);
                    break;
            }

            return label;
        }

        /// <summary>
        /// Fills the To box of the SMS form region with the numbers of the contacts picked in
        /// Outlook's address book.
        /// </summary>
        public void AddressBookEvent(IRibbonControl control, bool cancelDefault)
        {
            OutSMSHelper.GetRecipientsMobiles();
            cancelDefault = false;
        }

        /// <summary>
        /// Splits the To text on commas without trimming, and lists every non-empty piece that is
        /// not an optional '+' followed by digits. For example "+4412, 555" reports " 555" because
        /// of its leading space. The label is cleared first and each invalid entry is appended with
        /// ", ".
        /// </summary>
        public void CheckNamesEvent(IRibbonControl control, bool cancelDefault)
        {
            var formRegion = Globals.FormRegions.First() as SmsFR;

            var numbersInTo = formRegion.txtTo.Text.Split(',').ToList<string>();

            var regex = new Regex(@"^\+?\d+$");
            formRegion.lblInvalidNumbers.Text = string.Empty;

            foreach (var number in numbersInTo)
            {
                if (!string.IsNullOrEmpty(number) && !regex.IsMatch(number))
                {
                    formRegion.lblInvalidNumbers.Text += number + ", ";
                }
            }

            cancelDefault = false;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Scans manifest resource names case-insensitively and reads the first match in full;
        /// returns null when none matches.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            var asm = Assembly.GetExecutingAssembly();
            var resourceNames = asm.GetManifestResourceNames();
            for (var i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }

        #endregion
    }
}

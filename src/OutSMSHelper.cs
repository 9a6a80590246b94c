using System;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;
namespace OutSMS
{
    /// <summary>
    /// Static state shared by the ribbon callbacks and the sender, so one value applies across all
    /// open windows.
    /// </summary>
    public class OutSMSHelper
    {
        public static readonly string SmsTag = "OutSMS";

        public static bool Message { get; set; }

        public static bool SmsMessage { get; set; }

        /// <summary>
        /// Number of SMS parts a message may span. The ribbon keeps it between 1 and 10.
        /// </summary>
        public static int SMSNo { get; set; }

        /// <summary>
        /// "0" means normal coding and "1" means Unicode. Truncate and Send_SMS only recognise
        /// these two values.
        /// </summary>
        public static string Coding { get; set; }

        /// <summary>
        /// Before any settings have been saved, the settings group is shown whatever ShowSettings
        /// holds.
        /// </summary>
        public static bool GetSettingsVisibility()
        {
            if (!StorageHelper.RegistryKeyExists())
            {
                return true;
            }

            return ThisAddIn.settings.ShowSettings;
        }

        // Call this method to display Outlook's address book and put the selected contacts' numbers in the To field
        public static void GetRecipientsMobiles()
        {
            // Set up the contacts dialog pop-up
            Outlook.SelectNamesDialog snd = Globals.ThisAddIn.Application.ActiveExplorer().Session.GetSelectNamesDialog();
            snd.SetDefaultDisplayMode(Outlook.OlDefaultSelectNamesDisplayMode.olDefaultMembers);
            // Display is modal, so Recipients are read only after the dialog closes.
            snd.Display();

            List<String> phoneList = new List<string>();
            Outlook.Recipients recips = snd.Recipients;

            if (recips.Count > 0)
            {
                // examine each recipient selected in the pop-up dialog
                foreach (Outlook.Recipient recip in recips)
                {
                    // Check if the current recipient is a user and if so, process it
                    if (recip.DisplayType == Outlook.OlDisplayType.olUser)
                    {
                        if (recip.Resolve())
                        {
                            GetUserMobile(phoneList, recip);
                        }
                    }
                    else
                    {
                        // Check if the current recipient is a private DL (Distribution List) and if so, process it
                        if (recip.DisplayType == Outlook.OlDisplayType.olPrivateDistList)
                        {
                            // Members can be null, hence the check.
                            Outlook.AddressEntries addressEntries = recip.AddressEntry.Members;
                            if (addressEntries != null)
                            {
                                foreach (Outlook.AddressEntry addressEntry in addressEntries)
                                {
                                    GetUsersMobile(phoneList, addressEntry);
                                }
                            }
                        }
                        else
                        {
                            // Check if the current recipient is an Exchange DL and if so, process it
                            if (recip.DisplayType == Outlook.OlDisplayType.olDistList)
                            {
                                Outlook.AddressEntries exDLMembers = recip.AddressEntry.GetExchangeDistributionList().GetExchangeDistributionListMembers();
                                if (exDLMembers != null)
                                {
                                    foreach (Outlook.AddressEntry addressEntry in exDLMembers)
                                    {
                                        GetUsersMobile(phoneList, addressEntry);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The To field is overwritten only when at least one number was found. Numbers are not
            // deduplicated, so a contact in two lists appears twice.
            if (phoneList.Count != 0)
            {
                // Assumes the first form region is an SmsFR; otherwise formRegion is null here.
                var formRegion = Globals.FormRegions.First() as SmsFR;
                formRegion.txtTo.Text = string.Join(",", phoneList);
            }
        }

        private static void GetUserMobile(List<string> phoneList, Outlook.Recipient recip)
        {
            // Test the resolution of the recipient (if the recipient is in the current Global Address List (GAL))
            if (recip.Resolve())
            {
                // Check if the recipient is an Outlook or a Microsoft Exchange user
                string mobileNumber = string.Empty;
                var contact = recip.AddressEntry.GetContact();
                if (contact == null)
                {
                    // Recipient is a Microsoft Exchange user
                    Outlook.ExchangeUser exUser = recip.AddressEntry.GetExchangeUser();
                    if (exUser != null)
                    {
                        // ?? falls back to the business number only on null. An empty mobile
                        // number stays empty and is dropped below.
                        mobileNumber = exUser.MobileTelephoneNumber ?? exUser.BusinessTelephoneNumber;
                    }
                }
                else
                {
                    // Recipient is an Outlook user
                    mobileNumber = contact.MobileTelephoneNumber ?? contact.BusinessTelephoneNumber;
                }

                if (!string.IsNullOrEmpty(mobileNumber))
                {
                    phoneList.Add(mobileNumber);
                }
            }
        }

        private static void GetUsersMobile(List<string> phoneList, Outlook.AddressEntry addressEntry)
        {
            // Check if the user is an Outlook or a Microsoft Exchange user
            string mobileNumber = string.Empty;
            var contact = addressEntry.GetContact();
            if (contact == null)
            {
                // User is a Microsoft Exchange user
                Outlook.ExchangeUser exUser = addressEntry.GetExchangeUser();
                if (exUser != null)
                {
                    mobileNumber = exUser.MobileTelephoneNumber ?? exUser.BusinessTelephoneNumber;
                }
            }
            else
            {
                // User is an Outlook user
                mobileNumber = contact.MobileTelephoneNumber ?? contact.BusinessTelephoneNumber;
            }

            if (!string.IsNullOrEmpty(mobileNumber))
            {
                phoneList.Add(mobileNumber);
            }
        }

        /// <summary>
        /// Cuts the message to SMSNo × 160 characters for coding "0" or SMSNo × 70 for "1". For
        /// example, SMSNo 3 with "1" allows 210. Any other Coding, or SMSNo 0, leaves the limit at
        /// 0 and returns an empty string.
        /// </summary>
        public static string Truncate(string message)
        {
            string truncated = message;
            int maximumChars = 0;

            switch (Coding)
            {
                case "0":
                    maximumChars = SMSNo * 160;
                    break;

                case "1":
                    maximumChars = SMSNo * 70;
                    break;
            }

            if (message.Length > maximumChars)
            {
                truncated = message.Substring(0, maximumChars);
            }

            return truncated;
        }
    }
}

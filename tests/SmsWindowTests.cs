/*
 * Exercises the SMS compose window opened through Outlook.NewSms. It compares the window's ribbon
 * tab and SmsFR region with a plain mail inspector. It also covers filling txtTo from the address
 * book, flagging bad numbers, and how the number-of-SMS and coding choices are validated and
 * written to stored settings. The last test calls OutSMSHelper.Truncate directly after setting its
 * static SMSNo and Coding.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Xunit;

namespace OutSMS.Tests
{
    public class SmsWindowTests
    {
        [Fact]
        public void NewSmsShowsSmsFRAndTheSmsTabAndANewMailShowsNeither()
        {
            // mailTab starts true, so the assertion only passes if the window really set it false.
            bool smsTab = false, mailTab = true, smsFR = false;
            Outlook.NewSms(w =>
            {
                smsTab = Outlook.Find<Control>(w, "TabNewSmsMessage").Visible;
                mailTab = Outlook.Find<Control>(w, "TabNewMailMessage").Visible;
                smsFR = w.Controls.Find("SmsFR", true).Any();
                w.Close();
            });
            Assert.True(smsTab);
            Assert.False(mailTab);
            Assert.True(smsFR);

            var mail = (MailItem)Outlook.Explorer.Application.CreateItem(OlItemType.olMailItem);
            mail.Display(false);
            var window = mail.GetInspector;
            Assert.False(Outlook.Find<Control>(window, "TabNewSmsMessage").Visible);
            Assert.True(Outlook.Find<Control>(window, "TabNewMailMessage").Visible);
            Assert.Empty(window.Controls.Find("SmsFR", true));
            window.Close();
        }

        [Fact]
        public void AddressBookPutsTheMobileElseTheBusinessNumberOfEachPickedEntryAndListMemberInTo()
        {
            string to = null;
            Outlook.NewSms(w =>
            {
                Outlook.Item(w, "AddressBook").PerformClick();
                // Numbers are joined by commas without spaces. Lists are expanded into their
                // members after the single entries, and a number seen twice is kept twice.
                to = Outlook.Find<TextBox>(w, "txtTo").Text;
                w.Close();
            }, Outlook.OnTitle("Select Names", dialog =>
            {
                // Every entry in the Select Names dialog is checked before OK, so the result
                // covers all contacts and lists.
                var names = Outlook.Find<CheckedListBox>(dialog, "Names");
                for (int i = 0; i < names.Items.Count; i++)
                    names.SetItemChecked(i, true);
                Outlook.Find<Button>(dialog, "OK").PerformClick();
            }));

            // Anna (contact), Carl (contact, business only), Eva (Exchange user), Emil (Exchange user, business only),
            // then the private list Friends (Anna, Emil) and the Exchange list Sales Team (Carl, Eva)
            Assert.Equal("+491701111111,+49302222222,+491703333333,+49304444444,"
                + "+491701111111,+49304444444,+49302222222,+491703333333", to);
        }

        [Fact]
        public void CheckNamesListsTheNumbersThatAreNotDigits()
        {
            string invalid = null;
            Outlook.NewSms(w =>
            {
                // Plain digits and digits with a leading + pass; letters and an inner space fail.
                Outlook.Find<TextBox>(w, "txtTo").Text = "+491701111111,abc,4930,+49 30";
                Outlook.Item(w, "CheckNames").PerformClick();
                invalid = Outlook.Find<Label>(w, "lblInvalidNumbers").Text;
                w.Close();
            });
            // Each invalid entry is followed by ", ", the last one included.
            Assert.Equal("abc, +49 30, ", invalid);
        }

        [Fact]
        public void NumberOfSmsSavesOneToTenAndRefusesOtherTextWithAMessage()
        {
            int saved = 0;
            var refused = new[] { "0", "-1", "11", "ten" };
            var shown = new string[refused.Length];
            Outlook.NewSms(w =>
            {
                // Entering 10 is accepted and written to MessagesNumber at once.
                Outlook.Enter(w, "txtNoSMS", "10");
                saved = StorageHelper.ReadSettings().MessagesNumber;
                for (int i = 0; i < refused.Length; i++)
                {
                    Outlook.Enter(w, "txtNoSMS", refused[i]);
                    // Each refused value brings up an Info box, and the field falls back to the
                    // saved 10.
                    shown[i] = Outlook.Item(w, "txtNoSMS").Text;
                }
                w.Close();
            }, Enumerable.Repeat(Outlook.OnTitle("Info", box => box.Close()), refused.Length).ToArray());

            Assert.Equal(10, saved);
            Assert.Equal(Enumerable.Repeat("10", refused.Length), shown);
            Assert.Equal(10, StorageHelper.ReadSettings().MessagesNumber);
        }

        [Fact]
        public void CodingKeepsOneOfNormalAndUnicodeAndSavesIt()
        {
            var states = new bool[4];
            var saved = new string[2];
            Outlook.NewSms(w =>
            {
                var normal = (ToolStripMenuItem)Outlook.Item(w, "btnNormal");
                var unicode = (ToolStripMenuItem)Outlook.Item(w, "btnUnicode");
                // Clicking Unicode checks it, unchecks Normal and stores Coding "1"; clicking
                // Normal reverses both and stores "0".
                unicode.PerformClick();
                (states[0], states[1], saved[0]) = (normal.Checked, unicode.Checked, StorageHelper.ReadSettings().Coding);
                normal.PerformClick();
                (states[2], states[3], saved[1]) = (normal.Checked, unicode.Checked, StorageHelper.ReadSettings().Coding);
                w.Close();
            });
            Assert.Equal(new[] { false, true, true, false }, states);
            Assert.Equal(new[] { "1", "0" }, saved);
        }

        [Fact]
        public void TruncateCutsAtTheNumberOfSmsTimes160ForNormalAnd70ForUnicode()
        {
            // Truncate reads these static values: 2 × 160 = 320 for normal coding and 2 × 70 = 140
            // for Unicode, while shorter text comes back unchanged.
            OutSMSHelper.SMSNo = 2;
            OutSMSHelper.Coding = "0";
            Assert.Equal(320, OutSMSHelper.Truncate(new string('a', 400)).Length);
            Assert.Equal("short", OutSMSHelper.Truncate("short"));
            OutSMSHelper.Coding = "1";
            Assert.Equal(140, OutSMSHelper.Truncate(new string('a', 400)).Length);
        }
    }
}

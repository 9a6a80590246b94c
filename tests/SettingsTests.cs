using System.Windows.Forms;
using Newtonsoft.Json;
using OutSMS.Forms;
using Xunit;

namespace OutSMS.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Clicks the button and hands the SettingsForm that appears to act; the form's own Save or
        /// Cancel button ends it.
        /// </summary>
        private static void OpenSettings(System.Action<SettingsForm> act) =>
            Outlook.Run(() => Outlook.Item(Outlook.Explorer, "btnSendSettings").PerformClick(), Outlook.On(act));

        [Fact]
        public void SaveStoresEveryFieldAndTheSettingsGroupFollowsShowSettings()
        {
            OpenSettings(f =>
            {
                Outlook.Find<TextBox>(f, "txtIPOrDomain").Text = "https://sms.example.com";
                Outlook.Find<TextBox>(f, "txtApiKey").Text = "key";
                // Turning ShowSettings off is what GetSettingsVisibility then reports as false.
                Outlook.Find<CheckBox>(f, "chkShowSettings").Checked = false;
                Outlook.Find<CheckBox>(f, "chkUseProxy").Checked = true;
                Outlook.Find<TextBox>(f, "txtProxyIp").Text = "proxy.example.com";
                Outlook.Find<TextBox>(f, "txtPort").Text = "3128";
                Outlook.Find<TextBox>(f, "txtUsername").Text = "user";
                Outlook.Find<TextBox>(f, "txtPassword").Text = "secret";
                Outlook.Find<Button>(f, "btnSave").PerformClick();
            });

            var stored = StorageHelper.ReadSettings();
            Assert.Equal(("https://sms.example.com", "key", false, true), (stored.IPOrDomain, stored.ApiKey, stored.ShowSettings, stored.UseProxy));
            Assert.Equal(("proxy.example.com", "3128", "user", "secret"), (stored.ProxyIp, stored.Port, stored.Username, stored.Password));
            Assert.False(OutSMSHelper.GetSettingsVisibility());
        }

        [Fact]
        public void AnAddressThatIsNotAUrlShowsLblInvalidURLAndNothingIsStored()
        {
            // Storing the current settings first gives the comparison a known baseline, even if
            // nothing was saved before.
            StorageHelper.SaveSettings(ThisAddIn.settings);
            // The settings are compared as serialized JSON, so every field counts, not just the
            // two edited ones.
            string before = JsonConvert.SerializeObject(StorageHelper.ReadSettings()), shown = null;
            OpenSettings(f =>
            {
                // Without a scheme the address is rejected, and the changed API key must not be
                // stored either.
                Outlook.Find<TextBox>(f, "txtIPOrDomain").Text = "sms.example.com";
                Outlook.Find<TextBox>(f, "txtApiKey").Text = "other key";
                Outlook.Find<Button>(f, "btnSave").PerformClick();
                shown = Outlook.Find<Label>(f, "lblInvalidURL").Text;
                // Cancel closes the form after the rejected save.
                Outlook.Find<Button>(f, "btnCancel").PerformClick();
            });

            Assert.Equal("Please enter a valid URL, starting with http:// or https://.", shown);
            Assert.Equal(before, JsonConvert.SerializeObject(StorageHelper.ReadSettings()));
        }
    }
}

/*
 * Checks the main window on start: New SMS has its text and an image, and the Settings group with
 * its Settings button is visible while nothing is stored.
 */
using System.Windows.Forms;
using Xunit;

namespace OutSMS.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowShowsNewSmsAndTheSettingsGroupWhileNothingIsStored()
        {
            var explorer = Outlook.Explorer;
            var settingsGroup = Outlook.Find<Control>(explorer, "grpSettings");

            Assert.Equal("New SMS", Outlook.Item(explorer, "btnNewSMS").Text);
            Assert.NotNull(Outlook.Item(explorer, "btnNewSMS").Image);
            Assert.True(settingsGroup.Visible);
            Assert.Equal("Settings", settingsGroup.Controls[0].Text);
            Assert.Equal("Settings", Outlook.Item(explorer, "btnSendSettings").Text);
        }
    }
}

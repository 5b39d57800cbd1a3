/*
 * Tests the setup screen: reaching it with the deauthorization code, leaving it, switching the
 * operating mode in the registry, rebooting, removing the saved password and showing the About
 * box. Most tests start from an activated state written by Activate, then read the results back
 * from HKCU and from the Messages that Harness collected.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZalraDex.Tests
{
    public class SetupTests : Harness
    {
        private const string PoliciesKey = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";

        [Fact]
        public void SetupLoginNeedsTheDeauthorizationCode()
        {
            Activate(Sha256(DeviceToken));
            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            Get<ToolStripMenuItem>("SetupToolStripMenuItem").PerformClick();
            Get<TextBox>("SetupPasswordTextBox").Text = "NW-DEAUTH-00";
            Get<Button>("SetupPasswordSetupButton").PerformClick();
            // A wrong code shows one message and keeps the setup password panel open.
            Assert.Equal(new[] { "Code not found" }, Messages);
            Assert.True(Get<Panel>("SetupPasswordPanel").Visible);
            /* As a user's next click comes after the web view has reloaded behind the message box */
            PumpUntil(() => !Get<WebBrowser>("WebBrowser").IsBusy);

            Get<TextBox>("SetupPasswordTextBox").Text = DeauthorizationCode;
            Get<Button>("SetupPasswordSetupButton").PerformClick();
            // The correct code opens the setup screen with its operating mode choices.
            Assert.Equal("ETC Vault Setup", Main.Text);
            Assert.True(Get<GroupBox>("OperatingModeGroupBox").Visible);

            Get<Button>("ExitSetupButton").PerformClick();
            PumpUntil(() => Main.Text == LoginPageTitle);
        }

        [Fact]
        public void SetupLoginLeftWhileAPageLoadsGoesBackToTheLoginPage()
        {
            Activate(Sha256(DeviceToken));
            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            /* A link of the Login page followed, and the setup login left before that page has loaded */
            Get<WebBrowser>("WebBrowser").Navigate(Link("http://127.0.0.1:8732/Login?help=1").GetAttribute("href"));
            Get<ToolStripMenuItem>("SetupToolStripMenuItem").PerformClick();
            Get<Button>("SetupPasswordCancelButton").PerformClick();
            PumpUntil(() => !Get<WebBrowser>("WebBrowser").IsBusy);

            // No message box appears, and the web view is back under the login page title.
            Assert.Empty(Messages);
            Assert.Equal(LoginPageTitle, Main.Text);
            Assert.True(Get<WebBrowser>("WebBrowser").Visible);
        }

        [Fact]
        public void SetModeWritesAndDeletesTheKioskValues()
        {
            Start();
            // Opens the setup screen directly, without going through the deauthorization code.
            Call("ShowSetupScreen");

            Get<RadioButton>("DedicatedComputerRadioButton").Checked = true;
            Get<Button>("SetModeButton").PerformClick();
            // Dedicated mode writes three values: DisableTaskMgr, a Winlogon Shell set to this
            // executable, and a Scancode Map under Keyboard Layout.
            Assert.Equal(1, GetValue(PoliciesKey, "DisableTaskMgr"));
            Assert.Equal(Application.ExecutablePath, GetValue(WinlogonKey, "Shell"));
            Assert.Equal(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 3, 0, 0, 0, 0, 0, 91, 224, 0, 0, 92, 224, 0, 0, 0, 0 }, GetValue("Keyboard Layout", "Scancode Map"));
            Assert.True(Get<Button>("RebootButton").Visible);

            Get<RadioButton>("ApplicationRadioButton").Checked = true;
            // Calling the handler directly does not depend on the button's state after the first
            // change.
            Click("SetModeButton_Click");
            Assert.Null(GetValue(PoliciesKey, "DisableTaskMgr"));
            Assert.Null(GetValue(WinlogonKey, "Shell"));
            Assert.Null(GetValue("Keyboard Layout", "Scancode Map"));
            // Each mode change shows the reboot message once, so there are two in all.
            Assert.Equal(new[] { "A reboot is required to complete the change", "A reboot is required to complete the change" }, Messages);
        }

        [Fact]
        public void RebootAfterSetModeRunsShutdown()
        {
            Start();
            Call("ShowSetupScreen");
            Get<RadioButton>("DedicatedComputerRadioButton").Checked = true;
            Get<Button>("SetModeButton").PerformClick();

            Get<Button>("RebootButton").PerformClick();

            // The test waits because the file appears only after the started shutdown program has
            // run and written to the path in SHUTDOWN_LOG.
            PumpUntil(() => File.Exists(Path.Combine(Temp, "shutdown.log")));
            // Expects an immediate restart: /r with a zero-second timeout.
            Assert.Equal("/r /t 0", File.ReadAllText(Path.Combine(Temp, "shutdown.log")).Trim());
        }

        [Fact]
        public void RemoveDeletesThePasswordExceptInDedicatedMode()
        {
            Activate(Sha256(DeviceToken));
            Start();
            Call("ShowSetupScreen");

            Click("RemoveButton_Click");
            Assert.Null(GetValue(AppKey, "Password"));
            // After removal the activation panel is shown again.
            Assert.True(Get<Panel>("ActivatePanel").Visible);

            Activate(Sha256(DeviceToken));
            // With the Winlogon Shell set to this executable, as dedicated mode leaves it, removal
            // is refused and the password stays.
            SetValue(WinlogonKey, "Shell", Application.ExecutablePath);
            Click("RemoveButton_Click");
            Assert.Equal(new[] { "Unable to remove password." }, Messages);
            Assert.Equal(Sha256(DeviceToken), GetValue(AppKey, "Password"));
        }

        [Fact]
        public void AboutShowsTheVersionAndTheDetectedOS()
        {
            Start();

            Get<ToolStripMenuItem>("AboutToolStripMenuItem").PerformClick();

            Assert.Contains("Version: 1.0.0", Messages[0]);
            // The About text puts the OS name after a newline, starting with "Microsoft ".
            Assert.Contains("Detected OS:\nMicrosoft ", Messages[0]);
        }
    }
}

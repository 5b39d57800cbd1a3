/*
 * Starts Main from different saved registry states and checks where it ends up: the activation
 * panel, the login page or the error page. The tests also cover link handling on the login page,
 * the limits of dedicated mode, the version check's retries, keeping the window size, and moving
 * values from the Software\Copper key.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZalraDex.Tests
{
    public class StartupTests : Harness
    {
        [Fact]
        public void WithoutActivationTheActivationScreenOpens()
        {
            Start();

            Assert.True(Get<Panel>("ActivatePanel").Visible);
            // Only the end of the title is checked.
            Assert.EndsWith(" Activation", Main.Text);
        }

        [Fact]
        public void SavedActivationReachesTheLoginPageAndOpensOutsideLinksInANewWindow()
        {
            Activate(Sha256(DeviceToken));

            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            Assert.Contains("Authenticating...", StartupLog);
            // A link to another host gets target _blank, while links to the Server's own host and
            // javascript: links get no target.
            Assert.Equal("_blank", Link("https://www.example.com/").GetAttribute("target"));
            Assert.Equal(string.Empty, Link("http://127.0.0.1:8732/TimeClock/Punch").GetAttribute("target"));
            Assert.Equal(string.Empty, Link("javascript:void(0)").GetAttribute("target"));
        }

        [Fact]
        public void SavedSha1HashIsReauthorizedAndReplaced()
        {
            // A saved SHA-1 hex of the device token is still accepted.
            Activate(Sha1(DeviceToken));

            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            // After that login, the saved value is the SHA-256 hex instead.
            Assert.Equal(Sha256(DeviceToken), GetValue(AppKey, "Password"));
        }

        [Fact]
        public void RefusedSavedPasswordGoesBackToTheActivationScreen()
        {
            Activate(Sha256("no such device"));

            Start();
            // A hash that the Server does not recognise ends on the activation panel, with the
            // saved company login filled in.
            PumpUntil(() => Get<Panel>("ActivatePanel").Visible);

            Assert.Equal(CompanyLogin, Get<TextBox>("CompanyLoginTextBox").Text);
        }

        [Fact]
        public void DedicatedModeDisablesOutsideLinksAndTheCloseBox()
        {
            SetValue(WinlogonKey, "Shell", Application.ExecutablePath);
            Activate(Sha256(DeviceToken));

            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            // With Shell set to this executable, the outside link is expected with its href
            // replaced by "#", while the Server's own link still has no target.
            Assert.Equal("#", Link("#").GetAttribute("href"));
            Assert.Equal(string.Empty, Link("http://127.0.0.1:8732/Calendar/Month").GetAttribute("target"));
            // Both the close box and the Exit menu item are hidden in dedicated mode.
            Assert.False(Main.ControlBox);
            Assert.False(Get<ToolStripMenuItem>("ExitToolStripMenuItem").Visible);
        }

        [Fact]
        public void LoginPageThatCannotBeFetchedShowsTheErrorPage()
        {
            Start();
            // The server is stopped after Start, so only the page load in ShowWebBrowser fails.
            Server.Stop();

            Call("ShowWebBrowser");
            PumpUntil(() => Main.Text == "Setup - ETC Vault");

            Assert.Contains("No Network Found", StartupLog);
            Assert.Contains("Error displaying the webpage", Get<WebBrowser>("WebBrowser").DocumentText);
        }

        [Fact]
        public void VersionCheckRetriesFourTimesThenReports()
        {
            Activate(Sha256(DeviceToken));
            // The server is stopped before Start, so the version check cannot connect at all.
            Server.Stop();

            Start();
            PumpUntil(() => Messages.Count > 0);

            Assert.Contains("Connection failed on the third try - Trying again...", StartupLog);
            Assert.Contains("Connection failed - Please check your network", StartupLog);
            Assert.StartsWith("There has been a problem.", Messages[0]);
        }

        [Fact]
        public void WindowSizeIsKeptBetweenRuns()
        {
            Activate(Sha256(DeviceToken));

            Start();
            // 800 by 632 is the size used when AppKey holds no Width or Height, and the Harness
            // constructor has deleted both.
            Assert.Equal(new Size(800, 632), Main.Size);
            Main.Size = new Size(1000, 700);
            // Closing the form stores its size, and the second Start reads it back.
            Main.Close();

            Start();
            Assert.Equal(new Size(1000, 700), Main.Size);
        }

        [Fact]
        public void OldRegistryValuesMoveToTheProgramsKey()
        {
            SetValue(@"Software\Copper", "CompanyLogin", CompanyLogin);
            SetValue(@"Software\Copper", "Width", "900");
            SetValue(@"Software\Copper", "Height", "700");

            Start();

            Assert.Equal(CompanyLogin, GetValue(AppKey, "CompanyLogin"));
            // The old string values "900" and "700" arrive as integers, and the old key itself is
            // removed.
            Assert.Equal(900, GetValue(AppKey, "Width"));
            Assert.Equal(700, GetValue(AppKey, "Height"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Copper"));
        }
    }
}

/*
 * Tests the update path by editing the minVersion and currentVersion attributes in data.xml, which
 * the Server reads, and then watching what Main does. It downloads and starts a required update,
 * asks about an optional one, refuses a download with the wrong hash, deletes an old setup passed
 * with -Remove and reports errors to the Server.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalraDex.Tests
{
    public class UpdateTests : Harness
    {
        /// <summary>
        /// Set when the test's instance is built; SetupLog ignores any log in the shared temp
        /// folder written before this time.
        /// </summary>
        private readonly DateTime started = DateTime.Now;

        [Fact]
        public void RequiredUpdateIsDownloadedCheckedAndStarted()
        {
            // A minimum version of 9.0.0 is above the running 1.0.0, so the update is required.
            SetData("minVersion", "9.0.0");
            Activate(Sha256(DeviceToken));

            Start();
            PumpUntil(() => SetupLog() != null);

            string log = SetupLog();
            Assert.Contains("-Update \"" + Application.ExecutablePath + "\"", File.ReadAllText(log));
            // Both files sit in the shared temp folder rather than in Temp, so the test deletes
            // them itself.
            File.Delete(log);
            File.Delete(Path.ChangeExtension(log, ".exe"));
        }

        [Fact]
        public void DeclinedOptionalUpdateGoesOnToTheLoginPage()
        {
            SetData("currentVersion", "9.0.0");
            Activate(Sha256(DeviceToken));

            Start();
            PumpUntil(() => Main.Text == LoginPageTitle);

            // The Harness answers the question with OK, and the test expects Main to go on to the
            // login page without installing.
            Assert.Equal(new[] { "There is an update available for the ETC Vault ,\nwould you like to install it now?" }, Messages);
        }

        [Fact]
        public void UpdateThatDoesNotMatchItsHashIsNotStarted()
        {
            Start();

            // A hash that cannot match the download.
            Call("UpdateProgram", "/Downloads/ZalraDexSetup.exe", "0123456789ABCDEF");

            Assert.Equal(new[] { "The ETC Vault updater did not save correctly, please try downloading the update from the website or contact your network admin for help." }, Messages);
            Assert.Null(SetupLog());
        }

        [Fact]
        public void RemoveArgumentDeletesTheOldSetup()
        {
            string oldSetup = Path.Combine(Temp, "ZalraDexSetup.exe");
            File.WriteAllText(oldSetup, "old setup");

            Start("-Remove", oldSetup);

            Assert.False(File.Exists(oldSetup));
            // The startup log menu item shows the log in a message box, and Single also checks
            // that it is the only message.
            Get<ToolStripMenuItem>("StartupLogToolStripMenuItem").PerformClick();
            Assert.Contains("Deleting existing copy of: " + oldSetup, Messages.Single());
        }

        [Fact]
        public void ErrorIsReportedToTheServer()
        {
            // A currentVersion that cannot be parsed makes the version check fail, and the report
            // sent to the Server names that code location.
            SetData("currentVersion", "not a version");
            Activate(Sha256(DeviceToken));

            Start();
            PumpUntil(() => Messages.Count > 0);

            Assert.StartsWith("There has been a problem and technical support has been notified.", Messages[0]);
            string report = File.ReadAllText(Server.LogFile);
            Assert.Contains("Code Location=VersionCheck", report);
            Assert.Contains("OS Version=Microsoft ", report);
        }

        /// <summary>
        /// The log that the setup stand-in writes beside the downloaded copy of itself.
        /// </summary>
        private string SetupLog()
        {
            // Returns the first .log in the shared temp folder that was written since started and
            // contains "-Update", or null if there is none.
            return Directory.GetFiles(Path.GetTempPath(), "*.log")
                .FirstOrDefault(log => File.GetLastWriteTime(log) >= started && File.ReadAllText(log).Contains("-Update"));
        }
    }
}

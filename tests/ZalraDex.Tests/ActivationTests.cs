/*
 * Drives the activation panel through its text boxes and GrantAccessButton, then checks the HKCU
 * values under AppKey and the message boxes that Harness collected.
 */
using System.Windows.Forms;
using Xunit;

namespace ZalraDex.Tests
{
    public class ActivationTests : Harness
    {
        [Fact]
        public void RightKeyCodeSavesTheActivationAndOpensTheLoginPage()
        {
            Start();
            Get<TextBox>("CompanyLoginTextBox").Text = CompanyLogin;
            Get<TextBox>("PasswordTextBox").Text = KeyCode;

            Get<Button>("GrantAccessButton").PerformClick();
            // The test waits for the window title to change to the login page title before it
            // reads the registry.
            PumpUntil(() => Main.Text == LoginPageTitle);

            Assert.Equal(CompanyLogin, GetValue(AppKey, "CompanyLogin"));
            // The saved Password is the SHA-256 hex of DeviceToken, not the key code that was
            // typed.
            Assert.Equal(Sha256(DeviceToken), GetValue(AppKey, "Password"));
            Assert.Empty(Get<TextBox>("PasswordTextBox").Text);
        }

        [Fact]
        public void WrongKeyCodeOrEmptyFieldsSaveNothing()
        {
            Start();
            Get<TextBox>("CompanyLoginTextBox").Text = CompanyLogin;
            Get<TextBox>("PasswordTextBox").Text = "NW-0000";
            Get<Button>("GrantAccessButton").PerformClick();
            Get<TextBox>("CompanyLoginTextBox").Text = string.Empty;
            Get<TextBox>("PasswordTextBox").Text = string.Empty;
            Get<Button>("GrantAccessButton").PerformClick();

            // Both attempts, the wrong code and then the empty fields, show the same message, and
            // neither one writes CompanyLogin.
            Assert.Equal(new[] { "Incorrect activation information", "Incorrect activation information" }, Messages);
            Assert.Null(GetValue(AppKey, "CompanyLogin"));
            Assert.True(Get<Panel>("ActivatePanel").Visible);
        }
    }
}

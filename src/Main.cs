/*
 * Runs a startup sequence inside an embedded WebBrowser. Each status page is written through
 * DocumentText with a fixed title. DocumentCompleted matches that title and arms the one-shot
 * Timer, whose Tick dispatches on Timer.Tag to VersionCheck, Authenticate or ShowWebBrowser, and
 * the last of these navigates to the server login page. Per-user registry values hold the company
 * login, the stored password hash and the window size, and whether the login value exists decides
 * between the activation panel and the connecting page on load. Dedicated mode, read once from the
 * Winlogon Shell value, changes window chrome, link handling and exit behaviour. Handlers route
 * exceptions to ErrorReport, which sends a report and then exits the application.
 */
using ZalraDex.com.albetix.timeclock;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Management;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalraDex
{
    internal partial class Main : Form
    {
        #region Application Data
        /// <summary>
        /// Used in the registry path, window titles, message boxes and the User-Agent string sent
        /// with every Browser and WebClient request.
        /// </summary>
        private const string AppTitle = "ETC Vault";
        /// <summary>
        /// Read once when the type is initialised. Every server path (login page, update download,
        /// the link filters in DocumentCompleted) is built by appending a path to this value.
        /// </summary>
        private static readonly string Domain = System.Configuration.ConfigurationManager.AppSettings["Domain"];
        /// <summary>
        /// The page that ShowWebBrowser navigates to. Links starting with it are left untouched by
        /// the link filter in WebBrowser_DocumentCompleted.
        /// </summary>
        private static readonly string LoginPage = Domain + "/Login";
        /// <summary>
        /// Set by GrantAccessButton_Click or Authenticate before use. It is sent in the navigation
        /// headers and included in error reports.
        /// </summary>
        private string companyLogin;
        /// <summary>
        /// Filled through the out parameter of CheckPassword. The login_name header line is only
        /// added when this is non-empty.
        /// </summary>
        private string username;
        #endregion

        #region Registry Data
        /// <summary>
        /// A compile-time constant under HKEY_CURRENT_USER that holds the four values named below.
        /// </summary>
        private const string ZalraDexPath = "Software" + @"\" + AppTitle;
        private const string ZalraDexCompanyLogin = "CompanyLogin";
        private const string ZalraDexPassword = "Password";
        /// <summary>
        /// Width and Height are written as DWORDs by Main_FormClosing and UpdateRegistryPaths, and
        /// read back with GetValueDWord in SetSize.
        /// </summary>
        private const string ZalraDexWidth = "Width";
        private const string ZalraDexHeight = "Height";
        #endregion

        #region Global Values
        /// <summary>
        /// Rebuilt on every read, so the host name is looked up each time. Each header ends with
        /// CRLF, the separator that WebBrowser.Navigate expects for additional headers. Example:
        /// host "PC1", login "abc", empty username gives "user_host: PC1\r\ncompany_login: abc\r\n"
        /// with no login_name line.
        /// </summary>
        private string ZalraDexHeaders => "user_host: " + Dns.GetHostName() + "\r\ncompany_login: " + companyLogin + "\r\n" + (string.IsNullOrEmpty(username) ? string.Empty : "login_name: " + username + "\r\n");
        /// <summary>
        /// Evaluated once, when the form is constructed. Changing the mode in setup does not update
        /// this flag until the program starts again. ShowSetupScreen and RemoveButton_Click read
        /// the registry value live instead.
        /// </summary>
        private readonly bool isDedicated = Reg.IsValueSet(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", Application.ExecutablePath);
        /// <summary>
        /// HTML-formatted with &lt;br /&gt; separators. It is shown by the Startup Log menu item
        /// after those tags are turned into newlines, and it is appended to every error report.
        /// </summary>
        private readonly StringBuilder startupLog = new StringBuilder("Startup Log:<br />");
        /// <summary>
        /// Counts VersionCheck attempts that failed with a WebException. It is never reset, so the
        /// retry limit covers the whole process lifetime.
        /// </summary>
        private int retries;
        #endregion

        #region Main/Initialization
        /// <summary>
        /// The order matters. The exception handler is hooked first, then the -Remove argument is
        /// handled, the legacy registry data is migrated, and the browser emulation value is
        /// checked, which may relaunch the process. Only after that are the controls built. Until
        /// InitializeComponent runs, every control field is still null.
        /// </summary>
        internal Main(string[] args)
        {
            try
            {
                // Unhandled exceptions on the UI thread go to ErrorReport, which ends the
                // application.
                Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

                #region Arguments
                // A "-Remove" argument makes the next argument the file path. Example: {"-Remove",
                // "C:\\t\\Setup.exe"} sets remove and filePath. With "-Remove" as the last
                // argument, filePath stays empty and nothing is deleted. If the flag repeats, the
                // last path wins.
                if (args.Length > 0)
                {
                    string filePath = string.Empty;
                    bool remove = false;
                    bool isFilePath = false;
                    foreach (string arg in args)
                    {
                        if (isFilePath)
                        {
                            filePath = arg;
                            isFilePath = false;
                        }
                        else if (arg.Equals("-Remove", StringComparison.Ordinal))
                        {
                            remove = true;
                            isFilePath = true;
                        }
                    }

                    if (remove && !string.IsNullOrEmpty(filePath))
                    { /* Update Remove Step */
                        // Runs before InitializeComponent, so UpdateRemove only touches the log
                        // and message boxes, never controls.
                        UpdateRemove(filePath);
                    }
                }
                #endregion

                // Must run before anything reads values under ZalraDexPath, so that data migrated
                // from the legacy key is already in place.
                UpdateRegistryPaths();

                // An UnauthorizedAccessException while reading or writing the emulation value is
                // swallowed, and startup continues with whatever emulation is already in effect.
                try
                {
                    // The emulation value is keyed by the executable's file name only, not its
                    // full path.
                    string executable = Path.GetFileName(Application.ExecutablePath);
                    /* Set to Internet Explorer 11 */
                    if (!Reg.IsValueSet(Reg.Hive.CurrentUser, @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", executable, 11000))
                    {
                        // 11000 is the FEATURE_BROWSER_EMULATION value for Internet Explorer 11
                        // mode for this executable.
                        Reg.SetValue(Reg.Hive.CurrentUser, @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", executable, 11000);
                        // The new process finds the value already set and skips this branch.
                        // Environment.Exit ends the current process before any form is created,
                        // and the return is never reached.
                        Process.Start(Application.ExecutablePath);
                        Environment.Exit(0);
                        return;
                    }
                }
                catch (UnauthorizedAccessException) { }

                // Runs last. If the relaunch branch above exits first, the controls are never
                // built in this process.
                InitializeComponent();
            }
            catch (Exception exc)
            {
                ErrorReport("Main(string[] args)", exc);
            }
        }
        #endregion

        #region Event Sub Methods
        /// <summary>
        /// Applies the window size first. A saved company login means activation already happened,
        /// so the connecting page is shown and the page title drives the rest of the sequence.
        /// Without a saved login, the activation panel is shown.
        /// </summary>
        private void Main_Load(object sender, EventArgs e)
        {
            try
            {
                SetSize();
                if (Reg.IsValueSet(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexCompanyLogin))
                {
                    AddToLog("Connecting...");

                    if (!MenuStrip.IsDisposed)
                    {
                        MenuStrip.Visible = true;
                    }

                    if (!WebBrowser.IsDisposed)
                    {
                        WebBrowser.Visible = true;
                    }

                    // The title "Connecting" must match the case label in
                    // WebBrowser_DocumentCompleted exactly, or VersionCheck is never scheduled.
                    AddWebBrowserBody("Connecting", "<h2 style='text-align:center'>Connecting...</h2>");
                }
                else
                {
                    ShowActivationScreen();
                }
            }
            catch (Exception exc)
            {
                ErrorReport("Main_Load", exc);
            }
        }
        /// <summary>
        /// Keeps the browser filling the client area below the menu, with the progress bar 5 pixels
        /// above the browser's bottom edge. Example: client height 600 and menu 24 give a browser
        /// height of 576, and a 15-pixel bar gets Top = 24 + 576 - 15 - 5 = 580.
        /// </summary>
        private void Main_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (!WebBrowser.IsDisposed)
                {
                    WebBrowser.Height = ClientSize.Height - MenuStrip.Height;
                    WebBrowser.Width = ClientSize.Width;
                }

                if (!ProgressBar.IsDisposed)
                {
                    ProgressBar.Top = MenuStrip.Height + WebBrowser.Height - ProgressBar.Height - 5;
                }
            }
            catch (Exception exc)
            {
                ErrorReport("Main_SizeChanged", exc);
            }
        }
        private void Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // In dedicated mode a user close (title bar, Alt+F4) is cancelled. Closes caused
                // by Application.Exit, shutdown or logoff have other CloseReason values and go
                // ahead.
                if (isDedicated &&
                    e.CloseReason.Equals(CloseReason.UserClosing))
                {
                    e.Cancel = true;
                }
                else if (!WindowState.Equals(FormWindowState.Maximized) &&
                         !FormBorderStyle.Equals(FormBorderStyle.FixedSingle))
                {
                    // The size is saved only from a normal, sizable window. The FixedSingle
                    // layouts used for the activation and setup panels, and dedicated mode, which
                    // SetSize makes FixedSingle, never overwrite the stored browser size.
                    Reg.SetValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexWidth, this.Width);
                    Reg.SetValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexHeight, this.Height);
                }
            }
            catch (Exception exc)
            {
                ErrorReport("Main_FormClosing", exc);
            }
        }
        /// <summary>
        /// Shows the bar at the start of each navigation. DocumentCompleted hides it again.
        /// </summary>
        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                if (!ProgressBar.IsDisposed)
                {
                    ProgressBar.Visible = true;
                }
            }
            catch (Exception exc)
            {
                ErrorReport("WebBrowser_Navigating", exc);
            }
        }
        private void WebBrowser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            try
            {
                // Progress values outside 0..MaximumProgress are skipped, because
                // ProgressBar.Value throws ArgumentOutOfRangeException for a value outside its
                // range.
                if (!ProgressBar.IsDisposed &&
                   0 <= e.CurrentProgress && e.CurrentProgress <= e.MaximumProgress)
                {
                    // Maximum is assigned before Value so that the new Value is checked against
                    // the new range.
                    ProgressBar.Maximum = (int)e.MaximumProgress;
                    ProgressBar.Value = (int)e.CurrentProgress;
                }
            }
            catch (Exception exc)
            {
                ErrorReport("WebBrowser_ProgressChanged", exc);
            }
        }
        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            try
            {
                if (!ProgressBar.IsDisposed)
                {
                    ProgressBar.Visible = false;
                }

                #region Page Analysis
                if (!WebBrowser.IsDisposed)
                {
                    Text = WebBrowser.DocumentTitle + " - ETC Vault";

                    // The first three cases are pages written by AddWebBrowserBody. Interval 1
                    // runs the next step on the next timer tick, after this handler returns,
                    // instead of inside DocumentCompleted. The chain is: Connecting leads to
                    // VersionCheck, which writes Authenticating, which leads to Authenticate,
                    // which writes Loading, which leads to ShowWebBrowser navigating to LoginPage.
                    switch (WebBrowser.DocumentTitle)
                    {
                        case "Connecting":
                            Timer.Tag = "VersionCheck()";
                            Timer.Interval = 1;
                            Timer.Enabled = true;
                            break;
                        case "Authenticating":
                            Timer.Tag = "Authenticate()";
                            Timer.Interval = 1;
                            Timer.Enabled = true;
                            break;
                        case "Loading":
                            Timer.Tag = "ShowWebBrowser()";
                            Timer.Interval = 1;
                            Timer.Enabled = true;
                            break;
                        // The title the WebBrowser control shows on its own error page when
                        // navigation fails.
                        case "Internet Explorer cannot display the webpage":
                            AddToLog("No Network Found");
                            // When offline, a retry page is written and the NoNetwork tag calls
                            // ShowWebBrowser after 3 seconds. That page's title "Setup" falls to
                            // the default case, which finds no links. When online, no timer is
                            // armed, so the error page stays up.
                            if (WebBrowser.IsOffline)
                            {
                                AddWebBrowserBody("Setup", "<div style='text-align:center'><h1>No Network Found - " + DateTime.Now.ToString("G", Thread.CurrentThread.CurrentCulture) + "</h1><h2>Trying Again</h2></div>");
                                Timer.Tag = "NoNetwork";
                                Timer.Interval = 3000;
                                Timer.Enabled = true;
                            }
                            else
                            {
                                AddWebBrowserBody("Setup", "<div style='text-align:center'><h1>Error displaying the webpage</h1><h2>Please contact your systems administrator for assistance</h2></div>");
                            }
                            break;
                        // Server pages. In dedicated mode, links lose target="_blank" and any href
                        // outside javascript:, LoginPage, Domain + "/TimeClock/" or Domain +
                        // "/Calendar/" becomes "#". Otherwise those same outside links get
                        // target="_blank". Example: href Domain + "/Reports/1" becomes "#" when
                        // dedicated, or opens in a new window when not.
                        default:
                            {
                                foreach (HtmlElement element in WebBrowser.Document.Links)
                                {
                                    if (isDedicated)
                                    {
                                        // The null-conditional call yields null for a missing
                                        // attribute, and comparing with true treats that as no
                                        // match.
                                        if (element.GetAttribute("target")?.Equals("_blank", StringComparison.Ordinal) == true)
                                        {
                                            element.SetAttribute("target", string.Empty);
                                        }
                                        if (element.GetAttribute("href") != null &&
                                            !element.GetAttribute("href").StartsWith("javascript:", StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(LoginPage, StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(Domain + "/TimeClock/", StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(Domain + "/Calendar/", StringComparison.Ordinal))
                                        {
                                            element.SetAttribute("href", "#");
                                        }
                                    }
                                    else if (element.GetAttribute("href") != null &&
                                            !element.GetAttribute("href").StartsWith("javascript:", StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(LoginPage, StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(Domain + "/TimeClock/", StringComparison.Ordinal) &&
                                            !element.GetAttribute("href").StartsWith(Domain + "/Calendar/", StringComparison.Ordinal))
                                    {
                                        element.SetAttribute("target", "_blank");
                                    }
                                }
                            }
                            break;
                    }
                }
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("WebBrowser_DocumentCompleted", exc);
            }
        }
        /// <summary>
        /// Ctrl+L and Ctrl+O are flagged as input keys, so they are delivered to the browser
        /// control as ordinary key input rather than preprocessed as command keys. Every other key
        /// passes unchanged.
        /// </summary>
        private void WebBrowser_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            try
            {
                switch (e.KeyData)
                {
                    case Keys.Control | Keys.L:
                    case Keys.Control | Keys.O:
                        e.IsInputKey = true;
                        break;
                }
            }
            catch (Exception exc)
            {
                ErrorReport("WebBrowser_PreviewKeyDown", exc);
            }
        }
        #endregion

        #region Update Methods
        /// <summary>
        /// Downloads the installer from Domain + updatePath to a temporary file and compares its
        /// SHA-256 against updateHash. On a match it starts the installer with "-Update" and this
        /// executable's quoted path, then exits. The defaults are used when the server returns a
        /// plain version string.
        /// </summary>
        private void UpdateProgram(string updatePath = "/Downloads/ZalraDexSetup.exe", string updateHash = "NoHash")
        {
            try
            {
                // A random temporary name that keeps the update's extension. Example:
                // "/Downloads/ZalraDexSetup.exe" gives something like "%TEMP%\\k3v9q2xa.exe".
                string filePath = Path.Combine(Path.GetTempPath(), Path.ChangeExtension(Path.GetRandomFileName(), Path.GetExtension(updatePath)));

                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Headers.Add(HttpRequestHeader.UserAgent, AppTitle + "/" + Application.ProductVersion);
                        client.DownloadFile(Domain + updatePath, filePath);
                    }
                }
                catch (WebException ex) when (ex.InnerException is UnauthorizedAccessException)
                {
                    // Only a WebException wrapping UnauthorizedAccessException is handled here.
                    // Other download failures reach the outer catch and ErrorReport.
                    MessageBox.Show("Could not save the ETC Vault updater to run the update, please try downloading the update from the website or contact your network admin for help.", "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // When updateHash is the literal "NoHash", the file is not hashed and the
                // comparison below matches at once. Any other value leads to the file being
                // hashed.
                string fileHash = "NoHash";

                if (!fileHash.Equals(updateHash, StringComparison.Ordinal))
                {
                    using (SHA256 sha256 = SHA256.Create())
                    using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // BitConverter produces uppercase hex pairs joined by dashes, and the
                        // dashes are removed. Because the comparison below is ordinal, the
                        // server's hash must use uppercase hex digits.
                        fileHash = BitConverter.ToString(sha256.ComputeHash(fs)).Replace("-", string.Empty);
                    }
                }

                // Dashes are also removed from the expected hash. Example: "AB-12-..." becomes
                // "AB12...", matching the file hash format built above.
                if (fileHash.Equals(updateHash.Replace("-", string.Empty), StringComparison.Ordinal))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                    try
                    {
                        // The installer receives "-Update" and the quoted path of this executable.
                        // ExitApplication runs inside the using block, so dedicated mode also logs
                        // out here. The Process handle is disposed after that call returns.
                        using (Process update = Process.Start(new ProcessStartInfo(filePath, "-Update \"" + Application.ExecutablePath + "\"")))
                        {
                            ExitApplication(null, null);
                        }
                    }
                    catch (Win32Exception)
                    {
                        MessageBox.Show("The ETC Vault updater failed to run, please try downloading the update from the website or contact your network admin for help.", "Update Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                else
                {
                    MessageBox.Show("The ETC Vault updater did not save correctly, please try downloading the update from the website or contact your network admin for help.", "Download Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch (Exception exc)
            {
                ErrorReport("UpdateProgram() Exception", exc);
            }
        }
        /// <summary>
        /// Deletes the file named by the -Remove argument. It makes up to three attempts, each
        /// after a one-second sleep. Because of the post-increment in the loop test, attempts is 1,
        /// 2 and 3 inside the loop. A permission error stops the loop at once. If the file still
        /// exists afterwards, the user is asked to delete it by hand.
        /// </summary>
        private void UpdateRemove(string filePath)
        {
            try
            {
                AddToLog("UpdateRemove(" + filePath + ")");
                if (File.Exists(filePath))
                {
                    // Appended directly rather than through AddToLog, so this line carries no
                    // timestamp.
                    startupLog.Append("Deleting existing copy of: " + filePath + "<br />");
                    int attempts = 0;
                    while (File.Exists(filePath) && attempts++ < 3)
                    {
                        Thread.Sleep(1000);
                        try
                        {
                            File.Delete(filePath);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            startupLog.Append("Error: Unable to delete " + filePath + " due to lack of permissions.<br />");
                            break;
                        }
                        catch (Exception ex)
                        {
                            startupLog.Append("Attempt " + attempts.ToString(Thread.CurrentThread.CurrentCulture) + " Failed:<br />" + ex.Message + "<br />");
                        }
                    }
                    if (File.Exists(filePath))
                    {
                        startupLog.Append("Error: Unable to delete existing copy of the ETC Vault Setup application.<br />");
                        MessageBox.Show("Unable to delete " + Path.GetFileName(filePath) + ". To complete the update, please delete " + Path.GetFileName(filePath) + " manually.", AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Same user warning as the retry loop gives when the file survives.
                startupLog.Append("Error: Unable to delete existing copy of the ETC Vault Setup application.<br />");
                MessageBox.Show("Unable to delete " + Path.GetFileName(filePath) + ". To complete the update, please delete " + Path.GetFileName(filePath) + " manually.", AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception exc)
            {
                ErrorReport("UpdateRemove()", exc);
            }
        }
        #endregion

        #region Show Other Form
        /// <summary>
        /// Hides every view, removes size limits, and shrinks the client area to exactly the
        /// activation panel placed at the origin. A saved company login is prefilled and focus goes
        /// to the key code box. Otherwise focus goes to the login box.
        /// </summary>
        private void ShowActivationScreen()
        {
            AddToLog("ShowActivationScreen()");

            HideAll();
            ClearSize();

            Text = AppTitle + " Activation";
            #region GrantAccessPanel
            if (!ActivatePanel.IsDisposed)
            {

                ClientSize = new Size(ActivatePanel.Width, ActivatePanel.Height);
                FormBorderStyle = FormBorderStyle.FixedSingle;
                ActivatePanel.Top = 0;
                ActivatePanel.Left = 0;
                ActivatePanel.Visible = true;
            }

            if (!LinkKeyCode.IsDisposed)
            {
                // Makes the whole label text clickable. Example: "Need a Key Code?" has 16
                // characters, so the link covers characters 0 through 15.
                LinkKeyCode.Links[0] = new LinkLabel.Link(0, LinkKeyCode.Text.Length);
            }

            if (!CompanyLoginTextBox.IsDisposed)
            {
                if (Reg.IsValueSet(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexCompanyLogin))
                {
                    CompanyLoginTextBox.Text = Reg.GetValueString(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexCompanyLogin);
                    if (!PasswordTextBox.IsDisposed)
                    {
                        PasswordTextBox.Focus();
                    }
                }
                else
                {
                    CompanyLoginTextBox.Focus();
                }
            }

            if (!GrantAccessButton.IsDisposed)
            {
                // Enter in either text box triggers Grant Access.
                AcceptButton = GrantAccessButton;
            }
            #endregion
        }
        /// <summary>
        /// Checks the typed login and the CreateHash of the typed key code plus CreateSalt through
        /// CheckPassword. On success the login and the CreateHash of the returned value are stored,
        /// and a second check with the stored value fills username. Then the login page is loaded.
        /// </summary>
        private void GrantAccessButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (!CompanyLoginTextBox.IsDisposed && !PasswordTextBox.IsDisposed)
                {
                    if (CheckPassword(CompanyLoginTextBox.Text, Security.CreateHash(PasswordTextBox.Text) + Security.CreateSalt(), "Access granted on " + Dns.GetHostName(), out string outValue))
                    {
                        companyLogin = CompanyLoginTextBox.Text;
                        Reg.SetValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexCompanyLogin, companyLogin);

                        // The stored value is derived from the out value of the first check, not
                        // from the typed key code. Authenticate later sends this stored value with
                        // a salt appended.
                        Reg.SetValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexPassword, Security.CreateHash(outValue));
                        PasswordTextBox.Text = string.Empty;

                        // The result of this check is ignored. Only the username it produces is
                        // used, and ShowWebBrowser runs either way.
                        CheckPassword(companyLogin, Reg.GetValueString(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexPassword) + Security.CreateSalt(), "Program start on " + Dns.GetHostName(), out username);

                        ShowWebBrowser();
                    }
                    else
                    {
                        MessageBox.Show("Incorrect activation information", "ETC Vault Activate", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorReport("GrantAccessButton_Click", exc);
            }
        }
        #endregion

        #region Registry Upkeep
        /// <summary>
        /// Copies every value from a legacy subkey into ZalraDexPath, with Width and Height parsed
        /// to integers and stored as DWORDs. It then checks each copied value's kind and content.
        /// Any missing or differing value returns early and leaves the old subkey, so migration is
        /// tried again on the next start. The old subkey is deleted only when everything matches,
        /// which includes the case of an empty old subkey.
        /// </summary>
        private void UpdateRegistryPaths()
        {
            /* Copper to ETC Vault Registry Changes */
            if (Reg.IsPathSet(Reg.Hive.CurrentUser, @"Software\Copper"))
            {
                using (RegistryKey CurrentUser = Registry.CurrentUser)
                {
                    NameValueCollection nvc = new NameValueCollection();
                    using (RegistryKey sourceKey = CurrentUser.OpenSubKey(@"Software\Copper"))
                    {
                        foreach (string valueName in sourceKey.GetValueNames())
                        {
                            // Each value is cast to string, so the legacy values are expected to
                            // be string-typed.
                            nvc.Add(valueName, (string)sourceKey.GetValue(valueName));
                        }
                    }

                    using (RegistryKey destinationKey = CurrentUser.CreateSubKey(ZalraDexPath))
                    {
                        for (int i = 0; i < nvc.Count; i++)
                        {
                            if (nvc.GetKey(i).Equals(ZalraDexHeight, StringComparison.Ordinal) || nvc.GetKey(i).Equals(ZalraDexWidth, StringComparison.Ordinal))
                            {
                                // Example: the string "800" becomes the DWORD 800.
                                destinationKey.SetValue(nvc.GetKey(i), int.Parse(nvc.Get(i), Thread.CurrentThread.CurrentCulture));
                            }
                            else
                            {
                                destinationKey.SetValue(nvc.GetKey(i), nvc.Get(i));
                            }
                        }
                    }

                    using (RegistryKey destinationCompare = CurrentUser.OpenSubKey(ZalraDexPath))
                    {
                        // If the destination cannot be opened, the legacy key is kept.
                        if (destinationCompare == null)
                        {
                            return;
                        }

                        for (int i = 0; i < nvc.Count; i++)
                        {
                            if (nvc.GetKey(i).Equals(ZalraDexHeight, StringComparison.Ordinal) || nvc.GetKey(i).Equals(ZalraDexWidth, StringComparison.Ordinal))
                            {
                                if (destinationCompare.GetValue(nvc.GetKey(i)) != null &&
                                    destinationCompare.GetValueKind(nvc.GetKey(i)).Equals(RegistryValueKind.DWord) &&
                                    ((int)destinationCompare.GetValue(nvc.GetKey(i))).Equals(int.Parse(nvc.Get(i), Thread.CurrentThread.CurrentCulture)))
                                {
                                    continue;
                                }

                                return;
                            }

                            if (destinationCompare.GetValue(nvc.GetKey(i)) != null &&
                                destinationCompare.GetValueKind(nvc.GetKey(i)).Equals(RegistryValueKind.String) &&
                                ((string)destinationCompare.GetValue(nvc.GetKey(i))).Equals(nvc.Get(i), StringComparison.Ordinal))
                            {
                                continue;
                            }

                            return;
                        }
                    }

                    // The false argument means no exception is thrown if the subkey is already
                    // gone.
                    CurrentUser.DeleteSubKey(@"Software\Copper", false);
                }
            }
        }
        #endregion

        #region Program Methods
        /// <summary>
        /// The server answer is either JSON-like text or a plain version string. For JSON, an
        /// update is forced when MinVersion is newer than this build, and offered with a prompt
        /// when CurrentVersion is newer. The prompt only appears if the forced check failed. For a
        /// plain string, any newer version triggers the default update. Otherwise the
        /// Authenticating page is written, which continues the chain.
        /// </summary>
        private void VersionCheck()
        {
            try
            {
                AddToLog("VersionCheck() Start");

                string versionInfo = GetVersionInfo();
                // Throws if ProductVersion is not a parseable version. That exception reaches the
                // generic catch.
                var currentVersion = new Version(Application.ProductVersion);

                if (versionInfo.StartsWith("{", StringComparison.Ordinal))
                {
                    if (new Version(GetFieldValueInJSONString(versionInfo, "MinVersion")) > currentVersion || (new Version(GetFieldValueInJSONString(versionInfo, "CurrentVersion")) > currentVersion &&
                        MessageBox.Show("There is an update available for the " + AppTitle + " ,\nwould you like to install it now?", "Update Available", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1).Equals(DialogResult.Yes)))
                    {
                        UpdateProgram(GetFieldValueInJSONString(versionInfo, "UpdatePath"), GetFieldValueInJSONString(versionInfo, "UpdateHash"));
                        return;
                    }
                }
                else if (new Version(versionInfo) > currentVersion)
                {
                    UpdateProgram("/Downloads/ZalraDexSetup.exe", "NoHash");
                    return;
                }

                AddToLog("Authenticating...");
                AddWebBrowserBody("Authenticating", "<h2 style='text-align:center'>Connecting...<br />Authenticating...</h2>");
            }
            catch (WebException webexc)
            {
                if (!WebBrowser.IsDisposed)
                {
                    // The counter is compared before it is incremented. Failures one to four each
                    // schedule a retry, the fourth with the "check your network" text. The fifth
                    // failure reports "VersionCheck - 5 retries" through ErrorReport.
                    if (retries++ < 4)
                    {
                        string connectionStatus;
                        switch (retries)
                        {
                            case 1:
                                connectionStatus = "Connection failed on the first try - Trying again...";
                                break;
                            case 2:
                                connectionStatus = "Connection failed on the second try - Trying again...";
                                break;
                            case 3:
                                connectionStatus = "Connection failed on the third try - Trying again...";
                                break;
                            default:
                                connectionStatus = "Connection failed - Please check your network";
                                break;
                        }
                        AddToLog(connectionStatus);
                        // "Connecting Again" matches no case in DocumentCompleted, so the retry is
                        // driven only by the timer armed here, one second later.
                        AddWebBrowserBody("Connecting Again", "<h2 style='text-align:center'>" + connectionStatus + "</h2>");
                        Timer.Tag = "VersionCheck()";
                        Timer.Interval = 1000;
                        Timer.Enabled = true;
                    }
                    else
                    {
                        ErrorReport("VersionCheck - " + retries.ToString(Thread.CurrentThread.CurrentCulture) + " retries", webexc);
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorReport("VersionCheck", exc);
            }
        }
        /// <summary>
        /// Sends the stored login and stored hash with a salt appended. A 40-character stored
        /// value, the length of a hex SHA-1 digest, gets CreateSHA1Salt, and anything else gets
        /// CreateSalt. On success a 40-character value is replaced by the CreateHash of a
        /// "Reauthorize" result, so later starts take the CreateSalt path. A failed check or any
        /// exception returns to the activation screen.
        /// </summary>
        private void Authenticate()
        {
            try
            {
                companyLogin = Reg.GetValueString(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexCompanyLogin);
                string savedPassword = Reg.GetValueString(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexPassword);
                if (CheckPassword(companyLogin, savedPassword + (savedPassword.Length.Equals(40) ? Security.CreateSHA1Salt() : Security.CreateSalt()), "Program start on " + Dns.GetHostName(), out username))
                {
                    if (savedPassword.Length.Equals(40) && CheckPassword(companyLogin, savedPassword + Security.CreateSHA1Salt(), "Reauthorize", out string outValue))
                    {
                        Reg.SetValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexPassword, Security.CreateHash(outValue));
                    }

                    // The title "Loading" makes DocumentCompleted schedule ShowWebBrowser.
                    AddToLog("Loading...");
                    AddWebBrowserBody("Loading", "<h2 style='text-align:center'>Connecting...<br />Authenticating...<br />Loading...</h2>");
                }
                else
                {
                    ShowActivationScreen();
                }
            }
            catch (Exception exc)
            {
                ErrorReport("Check password with Function4", exc);
                ShowActivationScreen();
            }
        }
        /// <summary>
        /// Stacks the setup controls vertically from Top 0: operating mode, then program access
        /// when shown, then the exit panel. Program access is shown only while the Winlogon Shell
        /// value is not this executable, read live here. Dedicated mode centres the controls on the
        /// form. Application mode left-aligns them, hides Logout and Shutdown, and shrinks the
        /// window to fit.
        /// </summary>
        private void ShowSetupScreen()
        {
            HideAll();
            Text = AppTitle + " Setup";
            #region OperatingModeGroupBox, ProgramAccessGroupBox, ExitPanel
            if (!OperatingModeGroupBox.IsDisposed &&
                !ProgramAccessGroupBox.IsDisposed &&
                !ExitPanel.IsDisposed &&
                !SetModeButton.IsDisposed &&
                !DedicatedComputerRadioButton.IsDisposed &&
                !ApplicationRadioButton.IsDisposed &&
                !LogoutButton.IsDisposed &&
                !ShutdownButton.IsDisposed &&
                !ExitSetupButton.IsDisposed)
            {
                OperatingModeGroupBox.Top = 0;

                ProgramAccessGroupBox.Visible = !Reg.IsValueSet(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", Application.ExecutablePath);
                if (ProgramAccessGroupBox.Visible)
                {
                    // Example: an operating-mode box 90 high puts program access at 90 and, with
                    // its height of 40, the exit panel at 130.
                    ProgramAccessGroupBox.Top = OperatingModeGroupBox.Top + OperatingModeGroupBox.Height;
                    ExitPanel.Top = ProgramAccessGroupBox.Top + ProgramAccessGroupBox.Height;
                }
                else
                {
                    ExitPanel.Top = OperatingModeGroupBox.Top + OperatingModeGroupBox.Height;
                }

                SetModeButton.Left = OperatingModeGroupBox.Width / 2 - SetModeButton.Width / 2;
                if (isDedicated)
                {
                    OperatingModeGroupBox.Left = this.Width / 2 - OperatingModeGroupBox.Width / 2;
                    ProgramAccessGroupBox.Left = this.Width / 2 - ProgramAccessGroupBox.Width / 2;
                    ExitPanel.Left = this.Width / 2 - ExitPanel.Width / 2;
                    DedicatedComputerRadioButton.Select();
                }
                else
                {
                    OperatingModeGroupBox.Left = 0;
                    ProgramAccessGroupBox.Left = 0;
                    ExitPanel.Left = 0;
                    ApplicationRadioButton.Select();
                    ExitSetupButton.Left = ExitPanel.Width / 2 - ExitSetupButton.Width / 2;
                    LogoutButton.Visible = false;
                    ShutdownButton.Visible = false;
                    ClearSize();
                    // Example: width 275 and height 130 + 61 = 191 when program access is visible.
                    ClientSize = new Size(OperatingModeGroupBox.Width, ExitPanel.Top + ExitPanel.Height);
                    FormBorderStyle = FormBorderStyle.FixedSingle;
                    MaximizeBox = false;
                }

                OperatingModeGroupBox.Visible = true;
                // Disabled after the radio selection above, so Set Mode stays off until the user
                // changes the choice. The shared CheckedChanged handler then enables it.
                SetModeButton.Enabled = false;
                ExitPanel.Visible = true;
            }
            #endregion
        }
        /// <summary>
        /// Two separate try blocks. A layout failure is reported without skipping the navigation
        /// step. The second block waits for the browser to become idle, then loads LoginPage with
        /// the custom headers.
        /// </summary>
        private void ShowWebBrowser()
        {
            try
            {
                HideAll();
                SetSize();
                MenuStrip.Visible = true;
                #region WebBrowser
                if (!WebBrowser.IsDisposed)
                {
                    WebBrowser.Visible = true;

                    WebBrowser.Width = ClientSize.Width;
                    WebBrowser.Height = ClientSize.Height - MenuStrip.Height;
                    ProgressBar.Top = MenuStrip.Height + WebBrowser.Height - ProgressBar.Height - 5;
                }
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("ShowWebBrowser() setup", exc);
            }
            try
            {
                if (!WebBrowser.IsDisposed)
                {
                    DateTime lastCheck = DateTime.UtcNow;
                    // Pumps messages while waiting so the browser can finish loading. After 30
                    // seconds, measured in UTC, it throws, and the catch sends the
                    // TimeoutException to ErrorReport.
                    while (WebBrowser.IsBusy)
                    {
                        if ((DateTime.UtcNow - lastCheck).TotalSeconds > 30)
                        {
                            throw new TimeoutException("WebBrowser.IsBusy for more than 30 seconds");
                        }
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    WebBrowser.Navigate(new Uri(LoginPage), null, null, ZalraDexHeaders);
                }
            }
            catch (Exception exc)
            {
                ErrorReport("ShowWebBrowser() WebBrowser.Navigate(" + LoginPage + ", null, null, " + ZalraDexHeaders + ")", exc);
            }
        }
        /// <summary>
        /// Uses the companyLogin field, which Authenticate or GrantAccessButton_Click set earlier,
        /// together with the CreateHash of the typed code plus CreateSalt. Only the boolean result
        /// matters here, and the out value is unused. Success clears the box before showing setup.
        /// </summary>
        private void SetupPasswordSetupButton_Click(object sender, EventArgs e)
        {
            try
            {
#pragma warning disable CA1307 // Specify StringComparison for clarity
                if (!SetupPasswordTextBox.IsDisposed)
                {
                    if (CheckPassword(companyLogin, Security.CreateHash(SetupPasswordTextBox.Text) + Security.CreateSalt(), "Enter setup on " + Dns.GetHostName(), out string outValue))
                    {
                        SetupPasswordTextBox.Text = string.Empty;
                        ShowSetupScreen();
                    }
                    else
                    {
                        MessageBox.Show("Code not found", "ETC Vault Setup Login", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
#pragma warning restore CA1307 // Specify StringComparison for clarity
            }
            catch (Exception exc)
            {
                ErrorReport("SetupPasswordSetupButton_Click", exc);
            }
        }
        /// <summary>
        /// Replaces the browser with the setup code panel. When dedicated or maximized, the window
        /// keeps its size and the panel is only centred horizontally, keeping its current Top.
        /// Otherwise the window shrinks to the panel and loses its maximize box.
        /// </summary>
        private void SetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                HideAll();
                ClearSize();
                Text = AppTitle + " Setup Login";

                #region SetupPasswordPanel
                if (!SetupPasswordPanel.IsDisposed && !SetupPasswordTextBox.IsDisposed && !SetupPasswordSetupButton.IsDisposed)
                {
                    if (isDedicated ||
                        WindowState.Equals(FormWindowState.Maximized))
                    {
                        SetupPasswordPanel.Left = this.Width / 2 - SetupPasswordPanel.Width / 2;
                    }
                    else
                    {
                        ClientSize = new Size(SetupPasswordPanel.Width, SetupPasswordPanel.Height);
                        FormBorderStyle = FormBorderStyle.FixedSingle;
                        MaximizeBox = false;
                        SetupPasswordPanel.Top = 0;
                        SetupPasswordPanel.Left = 0;
                    }
                    SetupPasswordPanel.Visible = true;
                    SetupPasswordTextBox.Focus();
                    // Enter in the code box triggers the Setup button.
                    AcceptButton = SetupPasswordSetupButton;
                }
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("SetupToolStripMenuItem_Click", exc);
            }
        }
        /// <summary>
        /// Returns to the browser by navigating to the login page again, not by restoring the
        /// earlier page.
        /// </summary>
        private void SetupPasswordCancelButton_Click(object sender, EventArgs e)
        {
            ShowWebBrowser();
        }
        /// <summary>
        /// Attached to both radio buttons. Any change of selection enables Set Mode.
        /// </summary>
        private void ApplicationRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (!SetModeButton.IsDisposed)
            {
                SetModeButton.Enabled = true;
            }
        }
        /// <summary>
        /// Requires the Administrator role. Dedicated writes three per-user values, including this
        /// executable as the Winlogon Shell. Application mode deletes the same three. A failure
        /// shows an error and stops, and values written before the failure stay. Afterwards Set
        /// Mode is swapped for a centred Reboot button. Without the role, the user can restart
        /// elevated.
        /// </summary>
        private void SetModeButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator))
                {
                    if (!DedicatedComputerRadioButton.IsDisposed)
                    {
                        try
                        {
                            if (DedicatedComputerRadioButton.Checked)
                            {
                                Reg.SetValue(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableTaskMgr", 1);
                                Reg.SetValue(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", Application.ExecutablePath);
                                // The byte array is written unchanged as the Scancode Map value.
                                // Application mode deletes it again.
                                Reg.SetValue(Reg.Hive.CurrentUser, @"Keyboard Layout", "Scancode Map", new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 3, 0, 0, 0, 0, 0, 91, 224, 0, 0, 92, 224, 0, 0, 0, 0 });
                            }
                            else
                            {
                                Reg.DeleteValue(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableTaskMgr");
                                Reg.DeleteValue(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell");
                                Reg.DeleteValue(Reg.Hive.CurrentUser, @"Keyboard Layout", "Scancode Map");
                            }
                        }
                        catch
                        {
                            MessageBox.Show("The update was blocked by your Operating System.", "ETC Vault Setup", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        // isDedicated still holds the mode read at start-up, so the window keeps
                        // that layout until a restart.
                        SetSize();
                        ShowSetupScreen();
                        RebootButton.Visible = true;
                        SetModeButton.Visible = false;
                        RebootButton.Left = OperatingModeGroupBox.Width / 2 - RebootButton.Width / 2;
                        MessageBox.Show("A reboot is required to complete the change", "ETC Vault Setup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else if (MessageBox.Show("ETC Vault requires administrative privileges to update the Operating Mode." + Environment.NewLine + "Would you like to start this program with administrative privileges now?", "Restart with administrative privileges?", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1).Equals(DialogResult.Yes))
                {
                    // If the user declines the elevation prompt, Process.Start throws and the
                    // catch below sends it to ErrorReport.
                    RestartAsAdmin();
                }
            }
            catch (Exception exc)
            {
                ErrorReport("SetModeButton_Click", exc);
            }
        }
        private void RemoveButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Short-circuit: while this executable is the Winlogon Shell, the password value
                // is not touched and the warning is shown. A false return from DeleteValue also
                // leads to the warning.
                if (!Reg.IsValueSet(Reg.Hive.CurrentUser, @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon", "Shell", Application.ExecutablePath) && Reg.DeleteValue(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexPassword))
                {
                    ShowActivationScreen();
                }
                else
                {
                    MessageBox.Show("Unable to remove password.", "ETC Vault Setup", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception exc)
            {
                ErrorReport("RemoveButton_Click", exc);
            }
        }
        /// <summary>
        /// Reached only from the dedicated setup layout, because ShowSetupScreen hides this button
        /// in application mode.
        /// </summary>
        private void LogoutButton_Click(object sender, EventArgs e)
        {
            Computer.Logout();
        }
        /// <summary>
        /// The Reboot button only becomes visible after SetModeButton_Click has written or removed
        /// the mode values.
        /// </summary>
        private void RebootButton_Click(object sender, EventArgs e)
        {
            Computer.Reboot();
        }
        private void ShutdownButton_Click(object sender, EventArgs e)
        {
            Computer.ShutDown();
        }
        private void ExitSetupButton_Click(object sender, EventArgs e)
        {
            ShowWebBrowser();
        }
        /// <summary>
        /// The timer is disabled first, so a one-millisecond interval cannot fire again while a
        /// slow step runs. The step itself re-arms the timer when needed. An unknown or null Tag
        /// does nothing.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                Timer.Enabled = false;
                Application.DoEvents();
                switch ((string)Timer.Tag)
                {
                    case "VersionCheck()":
                        VersionCheck();
                        break;
                    case "Authenticate()":
                        Authenticate();
                        break;
                    case "ShowWebBrowser()":
                    // The offline retry reuses ShowWebBrowser, which navigates to the login page
                    // again.
                    case "NoNetwork":
                        ShowWebBrowser();
                        break;
                }
            }
            catch (Exception exc)
            {
                ErrorReport("Timer_Tick", exc);
            }
        }

        /// <summary>
        /// OSVersionInfo builds the detected operating system line shown in the dialog.
        /// </summary>
        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MessageBox.Show(AppTitle + "\nVersion: " + Application.ProductVersion +
                            "\n\nProvided By:\nhttps://www.AlbeTix.com" +
                            "\n\nDetected OS:\n" + OSVersionInfo.GetOSVersionInfo().FullName, "About the " + AppTitle);
        }

        private void StartupLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The log is stored as HTML, so the <br /> separators are turned into newlines for the
            // message box.
            MessageBox.Show(startupLog.ToString().Replace("<br />", Environment.NewLine));
        }

        private void PrintDialogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!WebBrowser.IsDisposed)
            {
                WebBrowser.ShowPrintDialog();
            }
        }

        private void PrintPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!WebBrowser.IsDisposed)
            {
                WebBrowser.ShowPrintPreviewDialog();
            }
        }

        private void PageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!WebBrowser.IsDisposed)
            {
                WebBrowser.ShowPageSetupDialog();
            }
        }

        private void LinkKeyCode_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            MessageBox.Show("Tell your Admin to follow these steps:\n\n" +
                "1. Log in as Admin\n" +
                "2. Go to the Setup tab\n" +
                "3. Go to the Clock In Restriction page\n" +
                "4. Click the \"Display Code\" button",
                "Need a Key Code?", MessageBoxButtons.OK, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// In dedicated mode the session is logged out first. Application.Exit closes the form with
        /// CloseReason.ApplicationExitCall, which Main_FormClosing does not cancel.
        /// </summary>
        private void ExitApplication(object sender, EventArgs e)
        {
            if (isDedicated)
            {
                Computer.Logout();
            }
            Application.Exit();
        }
        #endregion

        #region SubMethods
        /// <summary>
        /// Every Show method calls this first, so only the view it sets up afterwards is visible.
        /// </summary>
        private void HideAll()
        {
            try
            {
                #region Initialization
                MenuStrip.Visible = false;

                if (!WebBrowser.IsDisposed)
                {
                    WebBrowser.Visible = false;
                }

                ActivatePanel.Visible = false;
                SetupPasswordPanel.Visible = false;
                OperatingModeGroupBox.Visible = false;
                ProgramAccessGroupBox.Visible = false;
                ExitPanel.Visible = false;
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("HideAll()", exc);
            }
        }
        /// <summary>
        /// Limits are cleared first so that old limits do not block the new size. Dedicated mode
        /// maximizes, then pins both limits to the maximized size, hides Exit and the browser
        /// context menu. Normal mode restores the stored size, falling back per dimension. Example:
        /// stored width 300 becomes 800, stored height 500 becomes 632, stored width 1024 is kept.
        /// </summary>
        private void SetSize()
        {
            ClearSize();
            try
            {
                #region FormBorder Style
                if (isDedicated)
                {
                    ControlBox = false;
                    WindowState = FormWindowState.Maximized;
                    // Width and Height are read after maximizing, so both limits equal the
                    // maximized bounds.
                    MinimumSize = new Size(this.Width, this.Height);
                    MaximumSize = new Size(this.Width, this.Height);
                    FormBorderStyle = FormBorderStyle.FixedSingle;
                    ExitToolStripMenuItem.Visible = false;
                    if (!WebBrowser.IsDisposed)
                    {
                        WebBrowser.IsWebBrowserContextMenuEnabled = false;
                    }
                }
                else
                {
                    ControlBox = true;
                    WindowState = FormWindowState.Normal;
                    FormBorderStyle = FormBorderStyle.Sizable;
                    ExitToolStripMenuItem.Visible = true;
                    if (!WebBrowser.IsDisposed)
                    {
                        WebBrowser.IsWebBrowserContextMenuEnabled = true;
                    }
                    int savedWidth = Reg.GetValueDWord(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexWidth);
                    int savedHeight = Reg.GetValueDWord(Reg.Hive.CurrentUser, ZalraDexPath, ZalraDexHeight);
                    Width = savedWidth >= 360 ? savedWidth : 800;
                    Height = savedHeight >= 600 ? savedHeight : 632;
                }
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("SetSize()", exc);
            }
        }
        private void ClearSize()
        {
            try
            {
                #region FormBorder Style
                // A Size of 0 by 0 means no limit for MinimumSize and MaximumSize in Windows
                // Forms.
                MinimumSize = new Size(0, 0);
                MaximumSize = new Size(0, 0);
                MaximizeBox = true;
                #endregion
            }
            catch (Exception exc)
            {
                ErrorReport("ClearSize()", exc);
            }
        }
        /// <summary>
        /// The runas verb asks Windows to start the executable elevated. This instance exits only
        /// after Process.Start returns.
        /// </summary>
        private void RestartAsAdmin()
        {
            Process.Start(new ProcessStartInfo(Application.ExecutablePath)
            {
                Verb = "runas"
            });
            Application.Exit();
        }
        private void AddToLog(string log)
        {
            // Timestamps use Security.ServerCulture, not the thread's culture, so the log and
            // error reports share one format.
            startupLog.Append(DateTime.Now.ToString("G", Security.ServerCulture) + ": " + log + "<br />");
        }
        /// <summary>
        /// Waits up to 30 seconds for the browser to become idle, then replaces the document. The
        /// title becomes DocumentTitle, which WebBrowser_DocumentCompleted switches on. The
        /// background #D6D8DC is the same RGB 214, 216, 220 used by the form.
        /// </summary>
        private void AddWebBrowserBody(string title, string body)
        {
            if (!WebBrowser.IsDisposed)
            {
                DateTime lastCheck = DateTime.UtcNow;
                while (WebBrowser.IsBusy)
                {
                    if ((DateTime.UtcNow - lastCheck).TotalSeconds > 30)
                    {
                        throw new TimeoutException("WebBrowser.IsBusy for more than 30 seconds");
                    }
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                WebBrowser.DocumentText = "<!DOCTYPE html><html><head><title>" + title + "</title></head><body style='background-color:#D6D8DC'>" + body + "</body></html>";
            }
        }
        #endregion

        public static string GetFieldValueInJSONString(string stringJSON, string field)
        {
            if (!string.IsNullOrEmpty(stringJSON) &&
               !string.IsNullOrEmpty(field) &&
               ((stringJSON.Contains("\"" + field + "\":")) || (stringJSON.Contains(field + ":"))))
            {
                int startIndex = stringJSON.IndexOf(":",
                                                    stringJSON.IndexOf(
                                                            stringJSON.Contains("\"" + field + "\":") ? "\"" + field + "\":" : field + ":",
                                                            StringComparison.Ordinal),
                                                    StringComparison.Ordinal) + 1;

                // The +1 includes the closing quote in the substring, and Trim removes it. If no
                // closing quote is found, IndexOf returns -1, the end becomes 0, and the length
                // check below lets that substring through.
                int endIndex = stringJSON[startIndex].Equals('"') ? stringJSON.IndexOf("\"", startIndex + 1, StringComparison.Ordinal) + 1 : (
                               stringJSON.Substring(startIndex).Contains(",") ? stringJSON.IndexOf(",", startIndex, StringComparison.Ordinal) : stringJSON.IndexOf("}", startIndex, StringComparison.Ordinal));
#pragma warning disable CA1307 // Specify StringComparison for clarity
                if (endIndex >= 0)
                {
                    return stringJSON.Substring(startIndex, endIndex - startIndex).Trim('"');
                }
#pragma warning restore CA1307 // Specify StringComparison for clarity
            }
            return string.Empty;
        }

        /// <summary>
        /// Unhandled UI-thread exceptions are reported the same way as handled ones, so they also
        /// end the application.
        /// </summary>
        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ErrorReport("Application_ThreadException", e.Exception);
        }

        /// <summary>
        /// Builds an HTML report with the build version, the OS, the code location, the host, the
        /// login, the username, the exception and its first inner exception, followed by the
        /// startup log. It sends the report through Browser.Function0 and tells the user. If
        /// building or sending fails, a network or generic message is shown instead. The finally
        /// block always calls ExitApplication, so every caller's path ends in shutdown.
        /// </summary>
        private void ErrorReport(string codeLocation, Exception exc)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder(DateTime.Now.ToString("G", Security.ServerCulture) + " Error...<br />");
                stringBuilder.Append("<br />ETC Vault Version=" + Application.ProductVersion);
                stringBuilder.Append("<br />OS Version=" + OSVersionInfo.GetOSVersionInfo().FullName);
                stringBuilder.Append("<br />Code Location=" + codeLocation);
                stringBuilder.Append("<br />");
                stringBuilder.Append("<br />HostName=" + Environment.MachineName);
                stringBuilder.Append("<br />CompanyLogin=" + companyLogin);
                stringBuilder.Append("<br />Set Username=" + username);
                stringBuilder.Append("<br />");
                stringBuilder.Append("<br />Exception");
                stringBuilder.Append("<br />Source=" + exc.Source);
                stringBuilder.Append("<br />TargetSite=" + exc.TargetSite?.ToString());
                stringBuilder.Append("<br />HelpLink=" + exc.HelpLink);
                if (exc.Data.Count > 0)
                {
                    stringBuilder.Append("<br />Data:");
                    foreach (DictionaryEntry dictionaryEntry in exc.Data)
                    {
                        stringBuilder.Append("<br />&nbsp;&nbsp;&nbsp;&nbsp;Key=" + dictionaryEntry.Key.ToString() + ", Value=" + dictionaryEntry.Value?.ToString());
                    }
                }

                stringBuilder.Append("<br />GetType()=" + exc.GetType()?.ToString());
                stringBuilder.Append("<br />Message=" + exc.Message);
                stringBuilder.Append("<br />StackTrace<br />" + exc.StackTrace);
                if (exc.InnerException != null)
                {
                    stringBuilder.Append("<br />");
                    stringBuilder.Append("<br />InnerException");
                    stringBuilder.Append("<br />Source=" + exc.InnerException.Source);
                    stringBuilder.Append("<br />TargetSite=" + exc.InnerException.TargetSite?.ToString());
                    stringBuilder.Append("<br />HelpLink=" + exc.InnerException.HelpLink);
                    if (exc.InnerException.Data.Count > 0)
                    {
                        stringBuilder.Append("<br />Data:");
                        foreach (DictionaryEntry dictionaryEntry in exc.InnerException.Data)
                        {
                            stringBuilder.Append("<br />&nbsp;&nbsp;&nbsp;&nbsp;Key=" + dictionaryEntry.Key.ToString() + ", Value=" + dictionaryEntry.Value?.ToString());
                        }
                    }
                    stringBuilder.Append("<br />GetType()=" + exc.InnerException.GetType()?.ToString());
                    stringBuilder.Append("<br />Message=" + exc.InnerException.Message);
                    stringBuilder.Append("<br />StackTrace<br />" + exc.InnerException.StackTrace);
                    stringBuilder.Append("<br />");
                    // The full ToString output is added only when there is an inner exception.
                    stringBuilder.Append("<br />exc.ToString()<br />" + exc.ToString());
                }

                stringBuilder.Append("<br /><br />");
                stringBuilder.Append(startupLog.ToString());
                // A new Browser is created per report, with the same User-Agent as the other
                // server calls, and disposed afterwards.
                using (Browser Browser = new Browser() { UserAgent = AppTitle + "/" + Application.ProductVersion })
                {
                    Browser.Function0(stringBuilder.ToString());

                    MessageBox.Show("There has been a problem and technical support has been notified." + "\n" +
                                    "Please call AlbeTix technical support at (555) 010-0199 if it continues.",
                                    AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch
            {
                // Runs when anything in the report path throws. The wording depends on whether the
                // browser control reports being offline.
                if (!WebBrowser.IsDisposed && WebBrowser.IsOffline)
                {
                    MessageBox.Show("Unable to connect to the Internet" + "\n" + "Please contact your network administrator.", AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("There has been a problem." + "\n" + "Please call AlbeTix technical support at (555) 010-0199.",
                                    AppTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            finally
            {
                // Runs after either message. In dedicated mode it also logs the session out.
                ExitApplication(null, null);
            }
        }

        /// <summary>
        /// Returns the raw text from Browser.Function1. VersionCheck decides whether it is
        /// JSON-like or a plain version string.
        /// </summary>
        private static string GetVersionInfo()
        {
            using (Browser Browser = new Browser() { UserAgent = AppTitle + "/" + Application.ProductVersion })
            {
                return Browser.Function1();
            }
        }

        /// <summary>
        /// Each call uses a new Browser with the program's User-Agent and passes its arguments
        /// straight to Function4. The boolean result and the out value come directly from that
        /// call.
        /// </summary>
        private static bool CheckPassword(string companyLogin, string hashedPassword, string logEntry, out string outValue)
        {
            using (Browser Browser = new Browser() { UserAgent = AppTitle + "/" + Application.ProductVersion })
            {
                return Browser.Function4(companyLogin, hashedPassword, logEntry, out outValue);
            }
        }
    }
}

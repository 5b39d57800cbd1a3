/*
 * Builds one isolated run of Main for each test. The static constructor fixes process-wide
 * settings once, and the instance constructor clears the HKCU keys the program uses, copies
 * data.xml into a fresh Temp folder and starts the Server on port 8732 from that copy. Tests then
 * call Start, reach private controls by reflection and pump the message loop with PumpUntil, while
 * a 50 ms timer records and closes each message box. Dispose stops the timer, then the server,
 * then Main.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using ZalraDex.Stubs;

namespace ZalraDex.Tests
{
    /// <summary>
    /// Runs Main as the program does, against the stand-in server, web engine and shutdown.exe, and answers
    /// the message boxes that Main shows. Mono keeps HKCU under $HOME: the README's test command gives the
    /// tests a fresh HOME.
    /// </summary>
    public abstract class Harness : IDisposable
    {
        protected const string CompanyLogin = "northwind";
        protected const string KeyCode = "NW-4821";
        protected const string DeauthorizationCode = "NW-DEAUTH-77";
        protected const string DeviceToken = "nw-device-0f3a9c";
        protected const string AppKey = @"Software\ETC Vault";
        protected const string WinlogonKey = @"Software\Microsoft\Windows NT\CurrentVersion\Winlogon";
        protected const string LoginPageTitle = "Time Clock Login - ETC Vault";
        /// <summary>
        /// Five folders above the test binary's folder; the static constructor looks for
        /// stubs/Windows under it.
        /// </summary>
        private static readonly string Repository = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        /// <summary>
        /// A new folder for each Harness instance, so each test has its own data.xml and
        /// shutdown.log.
        /// </summary>
        protected readonly string Temp = Path.Combine(Path.GetTempPath(), "ZalraDex.Tests", Guid.NewGuid().ToString("N"));
        protected readonly List<string> Messages = new List<string>();
        protected readonly Server Server;
        /// <summary>
        /// A Windows Forms timer ticks only while a message loop runs; a modal message box runs its
        /// own loop, so AnswerMessageBoxes still fires while Main waits on the box.
        /// </summary>
        private readonly System.Windows.Forms.Timer messageBoxes = new System.Windows.Forms.Timer { Interval = 50 };
        internal Main Main;

        static Harness()
        {
            /* The tests' App.config points the program's Domain setting at the stand-in server */
            Assert.Equal("http://127.0.0.1:8732", ConfigurationManager.AppSettings["Domain"]);
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            // Puts stubs/Windows ahead of the existing PATH, so programs started by name are
            // looked up there first.
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Repository, "stubs", "Windows") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            /* As an earlier start would have, so that Main does not restart the test host */
            SetValue(@"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", Path.GetFileName(Application.ExecutablePath), 11000);
        }

        protected Harness()
        {
            /* As on the program's UI thread */
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // DeleteSubKeyTree with false does not throw when a key is absent, so a run that
            // starts with none of these keys still works.
            foreach (string key in new[] { AppKey, @"Software\Copper", WinlogonKey, @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "Keyboard Layout" })
            {
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }

            Directory.CreateDirectory(Temp);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"), Path.Combine(Temp, "data.xml"));
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", Path.Combine(Temp, "shutdown.log"));
            // The Server is given the Temp copy of data.xml, which is the file SetData edits.
            Server = new Server(8732, Path.Combine(Temp, "data.xml"));
            Server.Start();
            messageBoxes.Tick += AnswerMessageBoxes;
            messageBoxes.Start();
        }

        internal Main Start(params string[] args)
        {
            // Disposes any earlier Main first, so a second Start in one test leaves only the
            // newest Main's handler on Application.ThreadException.
            DisposeMain();
            Main = new Main(args);
            Main.Show();
            return Main;
        }

        /// <summary>
        /// Writes the two values that a granted activation saves, so Main starts as if it were
        /// already activated.
        /// </summary>
        protected void Activate(string password)
        {
            SetValue(AppKey, "CompanyLogin", CompanyLogin);
            SetValue(AppKey, "Password", password);
        }

        protected void PumpUntil(Func<bool> done, int seconds = 30)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // Each pass runs pending messages and sleeps 10 ms; past the limit, the exception
            // carries the window title, the messages, the startup log and the server's log file,
            // to show where the run stopped.
            while (!done())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException("Still waiting; window: " + Main?.Text + "; messages: " + string.Join(" | ", Messages) + "; log: " + StartupLog + (File.Exists(Server.LogFile) ? File.ReadAllText(Server.LogFile) : string.Empty));
                }

                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        protected T Get<T>(string field)
        {
            // Reads a private instance field of Main; with a misspelt name GetField returns null
            // and the following GetValue throws NullReferenceException.
            return (T)typeof(Main).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Main);
        }

        protected object Call(string method, params object[] args)
        {
            return typeof(Main).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Main, args);
        }

        protected void Click(string handler)
        {
            // Calls the handler directly with a null sender, so it runs whatever the button's
            // visible or enabled state, unlike PerformClick.
            Call(handler, null, EventArgs.Empty);
        }

        protected string StartupLog => Get<StringBuilder>("startupLog").ToString();

        protected HtmlElement Link(string href)
        {
            // Single throws unless exactly one link of the loaded page has that href, so each test
            // must name an href that occurs once.
            return Get<WebBrowser>("WebBrowser").Document.Links.Cast<HtmlElement>().Single(link => link.GetAttribute("href") == href);
        }

        protected void SetData(string attribute, string value)
        {
            var data = new XmlDocument();
            data.Load(Path.Combine(Temp, "data.xml"));
            data.DocumentElement.SetAttribute(attribute, value);
            data.Save(Path.Combine(Temp, "data.xml"));
        }

        protected static object GetValue(string key, string name)
        {
            using (RegistryKey opened = Registry.CurrentUser.OpenSubKey(key))
            {
                // Returns null both when the key does not exist and when the value is missing.
                return opened?.GetValue(name);
            }
        }

        protected static void SetValue(string key, string name, object value)
        {
            using (RegistryKey created = Registry.CurrentUser.CreateSubKey(key))
            {
                created.SetValue(name, value);
            }
        }

        protected static string Sha256(string text)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                // The result is upper-case hex without separators: BitConverter gives "0F-3A",
                // which becomes "0F3A". Sha1 below uses the same format, with 40 characters
                // instead of 64.
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
        }

        protected static string Sha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
        }

        private void AnswerMessageBoxes(object sender, EventArgs e)
        {
            // Matches the message box form by its type name and copies the matches with ToList,
            // because closing a box changes OpenForms during the loop.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
            {
                // The text comes from the form's private msgbox_text field; setting DialogResult
                // closes the modal box as if OK had been pressed.
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.DialogResult = DialogResult.OK;
            }
        }

        public void Dispose()
        {
            messageBoxes.Dispose();
            Server.Stop();
            DisposeMain();
            /* Takes the quit message of an Application.Exit, so that the next test's message boxes stay open */
            Application.DoEvents();
        }

        private void DisposeMain()
        {
            if (Main != null)
            {
                // Application.ThreadException is static; a delegate bound to the same Main and
                // Application_ThreadException compares equal, so this removes that handler, which
                // would otherwise outlive the form.
                Application.ThreadException -= (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler), Main, "Application_ThreadException");
                Main.Dispose();
            }
        }
    }
}

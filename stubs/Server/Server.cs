/*
 * Stand-in for the program's server, which can't be had here: the SOAP web service behind Browser
 * (Function0 error report, Function1 version info, Function4 password check), the site's /Login page
 * and the /Downloads/ folder that serves the update. It listens on 127.0.0.1 only.
 *
 * Usage: ZalraDexServer.exe <port> [data file]   (the data file defaults to data.xml beside it;
 * error reports are appended to the data file's name with .log)
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace ZalraDex.Stubs
{
    public sealed class Server
    {
        private const string ServiceNamespace = "http://tempuri.org/";
        private const string LoginPage = "<!DOCTYPE html><html><head><title>Time Clock Login</title></head><body>"
            + "<h1>Time Clock Login</h1><ul>"
            + "<li><a href='/Login?help=1'>Login help</a></li>"
            + "<li><a href='/TimeClock/Punch'>Time Clock</a></li>"
            + "<li><a href='/Calendar/Month'>Calendar</a></li>"
            + "<li><a href='javascript:void(0)'>Print</a></li>"
            + "<li><a href='https://www.example.com/'>Another site</a></li>"
            + "</ul></body></html>";

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFile;

        public Server(int port, string dataFile)
        {
            this.dataFile = dataFile;
            listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
        }

        public string LogFile => Path.ChangeExtension(dataFile, ".log");

        public static void Main(string[] args)
        {
            var server = new Server(int.Parse(args[0], CultureInfo.InvariantCulture),
                args.Length > 1 ? Path.GetFullPath(args[1]) : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.xml"));
            server.Start();
            Console.WriteLine("Listening on " + server.listener.Prefixes.First());
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        HttpListenerContext context = listener.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(context));
                    }
                }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                if (context.Request.HttpMethod == "POST" && path.EndsWith(".asmx", StringComparison.Ordinal))
                {
                    Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(Soap(context.Request)));
                }
                else if (path == "/Login")
                {
                    Send(response, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(LoginPage));
                }
                else if (path.StartsWith("/Downloads/", StringComparison.Ordinal) && File.Exists(DownloadFile(path)))
                {
                    Send(response, "application/octet-stream", File.ReadAllBytes(DownloadFile(path)));
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine(exc);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        private string Soap(HttpListenerRequest request)
        {
            XmlElement data = LoadData();
            var envelope = new XmlDocument();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                envelope.LoadXml(reader.ReadToEnd());
            }

            XmlElement call = envelope.DocumentElement.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == "Body")
                .ChildNodes.OfType<XmlElement>().First();
            string Argument(string name) => call.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name)?.InnerText ?? string.Empty;

            string results;
            switch (call.LocalName)
            {
                case "Function0":
                    string report = Argument("report");
                    Console.WriteLine("Error report:" + Environment.NewLine + report);
                    File.AppendAllText(LogFile, DateTime.Now.ToString("G", CultureInfo.InvariantCulture) + Environment.NewLine + report + Environment.NewLine);
                    results = string.Empty;
                    break;
                case "Function1":
                    results = Element("Function1Result", VersionInfo(data));
                    break;
                case "Function4":
                    bool valid = CheckPassword(data, Argument("companyLogin"), Argument("hashedPassword"), Argument("logEntry"), out string outValue);
                    results = Element("Function4Result", valid ? "true" : "false") + Element("outValue", outValue);
                    break;
                default:
                    throw new InvalidOperationException("Unknown call " + call.LocalName);
            }

            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">"
                + "<soap:Body><" + call.LocalName + "Response xmlns=\"" + ServiceNamespace + "\">" + results + "</" + call.LocalName + "Response></soap:Body></soap:Envelope>";
        }

        private string VersionInfo(XmlElement data)
        {
            string updatePath = data.GetAttribute("updatePath");
            string updateHash;
            using (SHA256 sha256 = SHA256.Create())
            {
                updateHash = Hex(sha256.ComputeHash(File.ReadAllBytes(DownloadFile(updatePath))));
            }

            return "{\"MinVersion\":\"" + data.GetAttribute("minVersion") + "\",\"CurrentVersion\":\"" + data.GetAttribute("currentVersion")
                + "\",\"UpdatePath\":\"" + updatePath + "\",\"UpdateHash\":\"" + updateHash + "\"}";
        }

        /// <summary>
        /// A hashed password is the SHA-256 of a secret (key code, device token or deauthorization code)
        /// followed by the salt of today; a device token may still be saved in its older SHA-1 form.
        /// </summary>
        private static bool CheckPassword(XmlElement data, string companyLogin, string hashedPassword, string logEntry, out string outValue)
        {
            outValue = string.Empty;
            XmlElement company = data.GetElementsByTagName("company").OfType<XmlElement>()
                .FirstOrDefault(c => c.GetAttribute("login") == companyLogin);
            if (company == null || companyLogin.Length == 0 || hashedPassword.Length == 0)
            {
                return false;
            }

            string today = DateTime.UtcNow.ToString("d", CultureInfo.GetCultureInfo("en-US"));
            string salt = Sha256(today);
            string deviceToken = company.GetAttribute("deviceToken");
            if (hashedPassword == Sha256(company.GetAttribute("keyCode")) + salt)
            {
                outValue = deviceToken;
            }
            else if (hashedPassword == Sha256(deviceToken) + salt)
            {
                outValue = company.GetAttribute("loginName");
            }
            else if (hashedPassword == Sha1(deviceToken) + Sha1(today))
            {
                outValue = logEntry == "Reauthorize" ? deviceToken : company.GetAttribute("loginName");
            }
            else if (hashedPassword != Sha256(company.GetAttribute("deauthorizationCode")) + salt)
            {
                return false;
            }

            return true;
        }

        private XmlElement LoadData()
        {
            var document = new XmlDocument();
            document.Load(dataFile);
            return document.DocumentElement;
        }

        private static string DownloadFile(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(path));
        }

        private static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        private static string Element(string name, string value)
        {
            return "<" + name + ">" + SecurityElement.Escape(value) + "</" + name + ">";
        }

        private static string Sha256(string text)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return Hex(sha256.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string Sha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return Hex(sha1.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", string.Empty);
        }
    }
}

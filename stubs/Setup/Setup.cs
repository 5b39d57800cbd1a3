/*
 * Stand-in for the program's setup (its installer), which the stand-in server serves as the update.
 * Started with -Update "<exe>", it logs that to the file beside itself named like it with .log,
 * and starts "<exe>" again with -Remove "<its own path>", as the installer does when it is done.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace ZalraDex.Stubs
{
    public static class Setup
    {
        public static void Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            int update = Array.IndexOf(args, "-Update");
            if (update < 0 || update + 1 >= args.Length)
            {
                Console.Error.WriteLine("Usage: ZalraDexSetup.exe -Update \"<exe>\"");
                return;
            }

            string executable = args[update + 1];
            File.AppendAllText(Path.ChangeExtension(self, ".log"),
                DateTime.Now.ToString("G", CultureInfo.InvariantCulture) + " -Update \"" + executable + "\"" + Environment.NewLine);
            using (Process.Start(executable, "-Remove \"" + self + "\""))
            {
            }
        }
    }
}

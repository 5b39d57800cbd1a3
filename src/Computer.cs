using System.Diagnostics;

namespace ZalraDex
{
    /// <summary>
    /// Logs out, reboots or shuts down Windows through its shutdown.exe.
    /// </summary>
    internal static class Computer
    {
        internal static void Logout()
        {
            Shutdown("/l");
        }

        internal static void Reboot()
        {
            Shutdown("/r /t 0");
        }

        internal static void ShutDown()
        {
            Shutdown("/s /t 0");
        }

        private static void Shutdown(string arguments)
        {
            using (Process.Start("shutdown.exe", arguments))
            {
            }
        }
    }
}

/*
 * Windows-only helpers that read the OS serial number through WMI and the machine name for device
 * identification. They also locate the entry executable, check administrator membership, and
 * relaunch a program elevated with the current arguments.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Principal;

namespace EvmeFen.License
{
    public static class Tools
    {
        public static string  GetWindowSerialFromManagement()
        {
            ManagementObject mObject = new ManagementObject("Win32_OperatingSystem=@");
            // Reads SerialNumber from the single Win32_OperatingSystem instance, addressed by the
            // "@" path, and casts it to string.
            return (string) mObject["SerialNumber"];
        }

        public static string GetWindowsHostname()
        {
            return System.Environment.MachineName;
        }

        public static string GetStartupExecutable()
        {
            return Assembly.GetEntryAssembly().Location;
        }

        public static bool IsAdministrator()
        {
            // Checks the current process token, so under UAC an administrator running unelevated
            // gets false.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Starts the program at path again as administrator, with the arguments this process was
        /// started with.
        /// </summary>
        public static void RunElevated(string path)
        {
            // Skip(1) drops the current executable's path, which GetCommandLineArgs puts first.
            ProcessStartInfo startInfo = new ProcessStartInfo(path, string.Join(" ", Environment.GetCommandLineArgs().Skip(1)));
            // The runas verb needs UseShellExecute true and makes Windows show the elevation
            // prompt; this process keeps running after Start returns.
            startInfo.Verb = "runas";
            startInfo.UseShellExecute = true;
            Process.Start(startInfo);
        }

    }
}

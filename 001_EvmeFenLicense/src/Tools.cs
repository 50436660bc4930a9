using System;
using System.Management;

namespace EvmeFen.License
{
    public static class Tools
    {
        public static string  GetWindowSerialFromManagement()
        {
            // This is the WMI path for the single operating system instance. SerialNumber is the
            // Windows product serial, which is sent as DeviceID.
            ManagementObject mObject = new ManagementObject("Win32_OperatingSystem=@");
            return (string) mObject["SerialNumber"];
        }

        public static string GetWindowsHostname()
        {
            return System.Environment.MachineName;
        }

    }
}

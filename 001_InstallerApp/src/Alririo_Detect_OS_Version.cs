/*
 * Reports which Windows release the machine runs, by three routes: the major number of
 * Environment.OSVersion, the Caption of the WMI Win32_OperatingSystem class, and the ProductName
 * value under the registry key for the current Windows NT version. IsWindows10 combines the last
 * two. It requires a ProductName containing "Windows 10" while no WMI caption names Windows 11.
 */
using Microsoft.Win32;
using System;
using System.Linq;
using System.Management;

namespace Installer_App
{
    class Alririo_Detect_OS_Version
    {
        public static bool Detect_CurrentOS()
        {

            Version os = Environment.OSVersion.Version;            
            // Only major version 10 yields true. Version 6.2 and every other version fall through
            // to false.
            if (os.Major == 10)
            {
                
                return true;
            }
            else if (os.Major == 6 && os.Minor ==2)
            {   
                return false;
            }
            else
            {                
                return false;
            }
        }


        public static bool IsWindows11()
        {
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
            {
                foreach (ManagementObject os in searcher.Get())
                {
                    // This is a case-sensitive substring test. The first instance whose caption
                    // contains "Windows 11" ends the search with true.
                    if (os.Properties["Caption"].Value.ToString().Contains("Windows 11"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsCurrentOSContains(string name)
        {
            RegistryKey rk = Registry.LocalMachine;
            using (RegistryKey sk1 = rk.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                return (((string)sk1.GetValue("ProductName")).Contains(name));
            }
        }

        public static bool IsWindows8Dot1()
        {
            return IsCurrentOSContains("Windows 8.1");
        }
        public static bool IsWindows10()
        {
            return IsCurrentOSContains("Windows 10") && !IsWindows11();
        }




    }
}

/*
 * Reads hardware identity through WMI: the model and manufacturer from Win32_ComputerSystem, and
 * the serial number from Win32_BIOS. Each getter runs its own query and walks every returned
 * instance. It keeps the value from the last instance whose property is not null, and returns an
 * empty string when no instance supplies one. CheckManufacturerName builds on GetManufacturerName
 * with a case-sensitive substring test, so the default "Alririo" matches any manufacturer text
 * that contains it.
 */
using System;
using System.Management; 

namespace Installer_App
{
    class Alririo_WMI_GetSystemInfo
    {
        public static string GetModelName()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new WqlObjectQuery("Select * from Win32_ComputerSystem"));

            string modelName = "";
            if (searcher != null)
            {
                foreach (ManagementObject info in searcher.Get())
                {
                    if (info["Model"] != null)
                    {
                        // Earlier matches are overwritten, so the last instance with a model wins.
                        modelName = info["Model"].ToString();
                    }
                }
            }
            return modelName;
        }

        public static string GetDeviceSN()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new WqlObjectQuery("Select * from Win32_BIOS"));
            string serialNPub = "";
            if (searcher != null)
            {
                foreach (ManagementObject info in searcher.Get())
                {
                    if (info["SerialNumber"] != null)
                    {
                        // The same last-one-wins rule applies here as for the model.
                        serialNPub = info["SerialNumber"].ToString();
                    }
                }
            }
            return serialNPub;
        }

        public static string GetManufacturerName()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new WqlObjectQuery("Select * from Win32_ComputerSystem"));
            string serialNPub = "";
            if (searcher != null)
            {
                foreach (ManagementObject info in searcher.Get())
                {
                    if (info["Manufacturer"] != null)
                    {
                        serialNPub = info["Manufacturer"].ToString();
                    }
                }
            }
            return serialNPub;
        }

        public static bool CheckManufacturerName(string ManufacturerName = "Alririo")
        {
            // Each call repeats the WMI query, because nothing is cached between calls.
            if (GetManufacturerName().Contains(ManufacturerName))
            {
                return true;
            }
            return false;
        }

    }
}

/*
 * Acts as the installer entry point. Main uses the WMI helpers to check that the machine runs
 * Windows 11 and reports an Alririo manufacturer. Only then does it write an embedded MSI package
 * to the temp folder and launch it; otherwise it shows a not-supported message. Both extraction
 * helpers find embedded resources by a case-insensitive suffix match on the manifest resource
 * name, because manifest names carry a namespace and folder prefix before the file name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows;

namespace Installer_App
{
    class Program
    {
        /// <summary>
        /// Extracts the resource as a file at the specified destination path
        /// </summary>
        /// <param name="embeddedFileName">Name of the embedded resource</param>
        /// <param name="destinationPath">Location where the extracted resource will go</param>
        public static void extractResource(string embeddedFileName, string destinationPath)
        {
            var assembly = Assembly.GetExecutingAssembly();
            foreach (String resourceName in assembly.GetManifestResourceNames())
            {
                // Every resource whose name ends with the given name is written to the same
                // destination in turn, so with several matches the last one processed is what
                // remains. With no match, no file is created.
                if (resourceName.ToUpper().EndsWith(embeddedFileName.ToUpper()))
                {
                    Stream resourceStream = assembly.GetManifestResourceStream(resourceName);
                    using (FileStream fileStream = File.Create(destinationPath))
                    {
                        resourceStream.CopyTo(fileStream);
                    }
                    resourceStream.Close();
                }
            }
        }

        /// <summary>
        /// Extracts the resource file from the assembly, and returns a string.
        /// </summary>
        /// <param name="embeddedFileName">Name of the embedded resource</param>        
        public static string ExtractResourceAsString(string embeddedFileName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (String resourceName in assembly.GetManifestResourceNames())
            {
                if (resourceName.ToUpper().EndsWith(embeddedFileName.ToUpper()))
                {
                    using (Stream resourceStream = assembly.GetManifestResourceStream(resourceName))
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            resourceStream.CopyTo(memoryStream);
                            // Returns at the first match, decoding the bytes as ASCII, so any byte
                            // above 127 becomes a question mark. Without a match the method gives
                            // an empty string.
                            return Encoding.ASCII.GetString(memoryStream.ToArray());
                        }
                    }
                }
            }
            return string.Empty;
        }
        static void Main(string[] args)
        {
            #region Decalration 
            bool IsWindows11 = Alririo_Detect_OS_Version.IsWindows11();
            bool IsAlririoManufacturerName = Alririo_WMI_GetSystemInfo.CheckManufacturerName();
            #endregion 

            if ((IsWindows11) && (IsAlririoManufacturerName))
            {
                // The package is saved under a different file name than the resource it comes
                // from. File.Create overwrites any earlier copy at that path.
                string outputFilePath = Path.Combine(Path.GetTempPath(), "ElbeTec.msi");
                extractResource("AlveRa_v115.msi", outputFilePath);
                Process.Start(outputFilePath);
            }
            else 
            {
                MessageBox.Show("The Device Is Not Supported.", "Alririo Screen Casting", MessageBoxButton.OK, MessageBoxImage.Information);
                
            }
        }
    }
}

/*
 * Adds or removes the executing assembly under the current user's Windows Run key, which makes
 * Windows start it at logon.
 */
using System.Reflection;
using Microsoft.Win32;

namespace AlveRa.Alririo_Class
{
    public class Alririo_Windows_Setting
    {
        /// <summary>
        /// The value is named after the assembly and holds its file path. Removing a missing value
        /// is not an error, and any exception, including a null key when Run can't be opened, is
        /// swallowed and leaves the setting unchanged.
        /// </summary>
        public static void SetStartup(bool Is_Run_As_StartUp)
        {
            try
            {
                // Set the application to run at startup
                using RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                Assembly curAssembly = Assembly.GetExecutingAssembly();

                if (Is_Run_As_StartUp)
                {
                    rk.SetValue(curAssembly.GetName().Name, curAssembly.Location);
                }
                else
                {
                    rk.DeleteValue(curAssembly.GetName().Name, false);
                }
            }
            catch
            {

            }

        }
    }
}

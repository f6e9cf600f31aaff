/*
 * Runs one of two batch scripts from a "Driver" folder beside the executable and turns the outcome
 * into the process exit code. Main picks the script from its arguments. Exactly one argument equal
 * to "uninstall" runs udriver.bat. Every other case, including no arguments, several arguments or
 * an unknown word, runs alririo_uninstall_install.bat. Both runner methods build the script path
 * the same way, start it hidden, block until it exits, and return false only when an exception is
 * thrown.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;

namespace JaldeVan
{
    class Program
    {
        /// <summary>
        /// Returns true once the script has started and finished, since the script's own exit code
        /// is never read.
        /// </summary>
        static bool Uninstall_DisplayPass_Driver()
        {
            Process pro = new Process();
            try
            {
                //All Driver Folder
                string currentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Driver";
                Debug.WriteLine("Alririo Install_Uninstall_Driver: Curr Path = " + currentPath);
                // Makes relative paths inside the batch script resolve against the Driver folder
                // rather than the caller's current directory.
                pro.StartInfo.WorkingDirectory = currentPath;//!!!!!!!!!!!important!!!!!!!!!!
                pro.StartInfo.FileName = currentPath + "\\udriver.bat";
                pro.StartInfo.CreateNoWindow = true;
                pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;//hidden
                // With shell execute on, the hidden window style is what hides the console;
                // CreateNoWindow only takes effect when shell execute is off.
                pro.StartInfo.UseShellExecute = true;

                pro.Start();
                pro.WaitForExit();
                pro.Close();
                Debug.WriteLine("Alririo Install_Uninstall_Driver: Finish !");       
                return true;
            }
            catch (Exception e)
            {
                // A missing script or folder surfaces here as an exception from Start, which Main
                // turns into exit code 1.
                Debug.WriteLine("Alririo Install_Uninstall_Driver: No Process = " + e.Message);
                return false;
            }

        }


        /// <summary>
        /// Same launch steps as Uninstall_DisplayPass_Driver, differing only in the script it runs.
        /// </summary>
        static bool Uninstall_Install_DisplayPass_Driver()
        {
            Process pro = new Process();
            try
            {
                //All Driver Folder
                string currentPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Driver";
                Debug.WriteLine("Alririo Install_Uninstall_Driver: Curr Path = " + currentPath);
                pro.StartInfo.WorkingDirectory = currentPath;//!!!!!!!!!!!important!!!!!!!!!!
                pro.StartInfo.FileName = currentPath + "\\alririo_uninstall_install.bat";
                pro.StartInfo.CreateNoWindow = true;
                pro.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;//hidden
                pro.StartInfo.UseShellExecute = true;

                pro.Start();
                pro.WaitForExit();
                pro.Close();
                Debug.WriteLine("Alririo Install_Uninstall_Driver: Finish !");
                return true;
            }

            catch (Exception e)
            {
                Debug.WriteLine("Alririo Install_Uninstall_Driver: No Process = " + e.Message);
                return false;
            }

        }

        static void Main(string[] args)
        {
            int Cnt = args.Length;

            for (int i = 0; i < Cnt; i++)
            {
                Debug.WriteLine(args[i]);
            }

            if (Cnt == 1)
            {

                // The comparison is case-sensitive, so "Install" or "UNINSTALL" falls through to
                // the default install branch.
                if (String.Compare(args[0], "install") == 0)
                {
                    Environment.ExitCode = Uninstall_Install_DisplayPass_Driver() ? 0 : 1;
                    Debug.WriteLine("Alririo Install_Uninstall_Driver: Call Install");
                }
                else if (String.Compare(args[0], "uninstall") == 0)
                {
                    Environment.ExitCode = Uninstall_DisplayPass_Driver() ? 0 : 1;
                    Debug.WriteLine("Alririo Install_Uninstall_Driver: Call Uninstall");
                }
                else
                {
                    //Default call install
                    Environment.ExitCode = Uninstall_Install_DisplayPass_Driver() ? 0 : 1;
                    Debug.WriteLine("Alririo Install_Uninstall_Driver: Call Install");
                }

            }
            else
            {
                //Default call install
                Environment.ExitCode = Uninstall_Install_DisplayPass_Driver() ? 0 : 1;
                Debug.WriteLine("Alririo Install_Uninstall_Driver: Call Install");
            }

        }
    }
}

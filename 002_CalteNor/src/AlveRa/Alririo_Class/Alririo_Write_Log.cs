/*
 * Writes OTA diagnostics as lines to AlveRa_Log.txt in the user's temp folder.
 */
using System;
using System.IO;

namespace AlveRa.Alririo_Class
{
    class Alririo_Write_Log
    {
        private static readonly string LogPath = Path.Combine(Path.GetTempPath(), "AlveRa_Log.txt");
        private static readonly object LogLock = new object();

        public static void Log_Result_to_File(string log, bool append = true)
        {
            // The lock serializes writers within this process, such as the worker thread and the
            // download callbacks; append false truncates the file first.
            lock (LogLock)
            {
                if (append)
                {
                    File.AppendAllText(LogPath, log + Environment.NewLine);
                }
                else
                {
                    File.WriteAllText(LogPath, log + Environment.NewLine);
                }
            }
        }
    }
}

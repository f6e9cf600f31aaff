using AlveRa.Alririo_Class;
using CalteNor.Alririo_Class;
using Microsoft.Toolkit.Uwp.Notifications;
using System;
using System.Threading;
using System.Windows;

namespace CalteNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex _mutex = null;
        //Function : Win10 提示第二個啟動畫面已經正在執行中
        public static bool g_bTheSameAppIsRunning = false;
        protected override void OnStartup(StartupEventArgs e)
        {
            string procName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;  // has no '.exe'
            System.Diagnostics.Debug.WriteLine("Alririo: prcessName = " + procName);
#if DEBUG
            Alririo_Write_Log.Log_Result_to_File((DateTime.Now.ToString() + " App.cs: " + "prcessName = " + procName), true);
#else
#endif

            bool createdNew;
            _mutex = new Mutex(true, "CalteNor", out createdNew);
            if (createdNew != true)
            {
                System.Diagnostics.Debug.WriteLine("Alririo: createdNew @@@@");
#if DEBUG
                Alririo_Write_Log.Log_Result_to_File((DateTime.Now.ToString() + " App.cs: " + "createdNew"), true);
#else
#endif
                g_bTheSameAppIsRunning = true;
                Alririo_Windows_API.Call_SetForegroundWindow_ForTheSameApp();

                Shutdown();
            }

            base.OnStartup(e);
        }
    }
}

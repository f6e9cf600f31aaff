/*
 * Finds another running instance of this same executable and asks its WPF window to come forward
 * through user32 P/Invoke. Call_SetForegroundWindow_ForTheSameApp lists the processes with the
 * current process name and takes the first one with a different id. It locates that instance's
 * top-level window with GetWindowHandle, shows it and sends it two messages. The second is a
 * WM_ALRIRIO_MESSAGE built by SendAlririoMessage carrying the text "Alririo_ActiveApp". The other
 * imports and constants are thin bindings to user32 functions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;

namespace CalteNor.Alririo_Class
{
    public class Alririo_Windows_API
    {
        #region winapi
        #region message from windows api
        /// <summary>
        /// Message id used by SendAlririoMessage; lParam points to an unmanaged copy of
        /// ALRIRIO_MESSAGE_STRUCT, laid out in declaration order since structs default to
        /// sequential layout.
        /// </summary>
        public const int WM_ALRIRIO_MESSAGE = 0x4A;
        /// <summary>
        /// dwData is always zero here, cbData is the string's byte length plus one for the
        /// terminator, and lpData is marshalled as a pointer to an ANSI copy of the string.
        /// </summary>
        public struct ALRIRIO_MESSAGE_STRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        };


        [DllImport("User32.dll", EntryPoint = "SendMessage")]
        public static extern int SendMessage(
    	   IntPtr hWnd,    // handle to destination window 
    	   int Msg, 
    	   int wParam,
    	   IntPtr lParam // message-specific data 
    	);
        #endregion

        #region GetWindowHandle by pid
        /// <summary>
        /// Callback for EnumDesktopWindows; returning false stops the enumeration early.
        /// </summary>
        private delegate bool EnumWindowsProc(IntPtr hWnd, int lParam);

        private const int GWL_EXSTYLE = -20;
        private const uint WS_EX_APPWINDOW = 0x00040000;

        [DllImport("user32.dll")]
        static extern bool EnumDesktopWindows(IntPtr hDesktop,
            Alririo_Windows_API.EnumWindowsProc ewp, int lParam);

        [DllImport("user32.dll")]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        static extern uint GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern uint GetWindowText(IntPtr hWnd, StringBuilder lpString, uint nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);
        #endregion

        #region SetForegroundWindow
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion

        #region ShowWindow
        /// <summary>
        /// Values passed as nCmdShow to ShowWindow; ShowMaximized and Maximize share the value 3.
        /// </summary>
        public enum WindowShowStyle : int
        {
            Hide = 0,
            ShowNormal = 1,
            ShowMinimized = 2,
            ShowMaximized = 3,
            Maximize = 3,
            ShowNormalNoActivate = 4,
            Show = 5,
            Minimize = 6,
            ShowMinNoActivate = 7,
            ShowNoActivate = 8,
            Restore = 9,
            ShowDefault = 10,
            ForceMinimized = 11
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, WindowShowStyle nCmdShow);
        #endregion

        #region MoveWindow
        [DllImport("User32.dll")]
        public static extern bool MoveWindow(IntPtr handle, int x, int y, int width, int height, bool redraw);
        #endregion

        #region SwitchToThisWindow
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern bool SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
        #endregion

        #region FindWindow
        [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        #endregion

        #region ShowWindow
        [DllImport("user32.dll")]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);
        #endregion

        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_RESTORE = 0xF120;
        #endregion

        #region winapi function

        /// <summary>
        /// Returns false without touching anything when fewer than two processes share this process
        /// name. Both branches do the same work, because GetWindowHandle is used whether or not
        /// MainWindowHandle is set. The loop stops at the first other instance even if no window of
        /// it is found. The result is ShowWindow's, nonzero when the window was already visible;
        /// SetForegroundWindow itself is not called.
        /// </summary>
        public static bool Call_SetForegroundWindow_ForTheSameApp()
        {
            Debug.WriteLine("Alririo: Call_SetForegroundWindow_ForTheSameApp");
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + " Alririo Windows_API: Call_SetForegroundWindow_ForTheSameApp", true);
            string AppName = Process.GetCurrentProcess().ProcessName;
            int currentPID = Process.GetCurrentProcess().Id;
            IntPtr WindowHandle = IntPtr.Zero;
            bool bRet = false;
            Process[] processes = Process.GetProcessesByName(AppName);

            if (processes.Length >= 2)
            {
                for (int i = 0; i < processes.Length; i++)
                {
                    if (processes[i].Id != currentPID)
                    {
                        if (processes[i].MainWindowHandle == IntPtr.Zero)
                        {
                            WindowHandle = GetWindowHandle(processes[i].Id);
                            if (WindowHandle == IntPtr.Zero) break;
                            bRet = ShowWindow(WindowHandle, Alririo_Windows_API.WindowShowStyle.Show);
                            // SendMessage waits for the target window to process the message, so
                            // this one is fully handled before the custom message below is sent.
                            Alririo_Windows_API.SendMessage(WindowHandle, 0x18, 0, new IntPtr(0x3));
                            SendAlririoMessage(WindowHandle, "Alririo_ActiveApp");

                            Debug.WriteLine("Alririo: IntPtr.Zero ShowWindow = " + bRet);
                            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + " Alririo Windows_API: IntPtr.Zero ShowWindow = " + bRet, true);
                            break;
                        }
                        else
                        {
                            IntPtr hWnd = GetWindowHandle(processes[i].Id);
                            if (hWnd == IntPtr.Zero) break;

                            bRet = ShowWindow(hWnd, Alririo_Windows_API.WindowShowStyle.Show);
                            Alririo_Windows_API.SendMessage(hWnd, 0x18, 0, new IntPtr(0x3));
                            SendAlririoMessage(hWnd, "Alririo_ActiveApp");

                            Debug.WriteLine("Alririo:!= IntPtr.Zero ShowWindow = " + bRet);
                            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + " Alririo Windows_API: != IntPtr.Zero ShowWindow = " + bRet, true);


                            break;
                        }
                    }
                }
                Debug.WriteLine("Alririo: SetForegroundWindow result = " + bRet);
                AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + " Alririo Windows_API: SetForegroundWindow result = " + bRet, true);
            }

            return bRet;
        }

        /// <summary>
        /// cbData counts bytes in the system default ANSI code page plus one for the null:
        /// "Alririo_ActiveApp" is 17 bytes, so cbData is 18. StructureToPtr writes the struct into
        /// an unmanaged block whose lpData points to a native ANSI copy of the string. Because
        /// SendMessage is synchronous, that block stays valid while the target handles it; both are
        /// freed once it returns.
        /// </summary>
        public static void SendAlririoMessage(IntPtr hWnd, string message)
        {
            int length = Encoding.Default.GetBytes(message).Length;
            ALRIRIO_MESSAGE_STRUCT wdata;
            wdata.dwData = IntPtr.Zero;
            wdata.cbData = length + 1;
            wdata.lpData = message;

            IntPtr lpData = Marshal.AllocHGlobal(Marshal.SizeOf(wdata));
            Marshal.StructureToPtr(wdata, lpData, false);
            var bRet = SendMessage(hWnd, Alririo_Windows_API.WM_ALRIRIO_MESSAGE, 0, lpData);
            Debug.WriteLine("Alririo: Send Message result = " + bRet + Marshal.GetLastWin32Error());
            AlveRa.Alririo_Class.Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + " Alririo Windows_API: Send Message result = " + bRet + Marshal.GetLastWin32Error(), true);
            Marshal.DestroyStructure<ALRIRIO_MESSAGE_STRUCT>(lpData);
            Marshal.FreeHGlobal(lpData);
        }
        #endregion
        #region winapi GetWindowHandle
        /// <summary>
        /// Walks the top-level windows of the current desktop and returns the first one that
        /// belongs to pid, has a class name starting with "HwndWrapper" (the prefix WPF gives its
        /// window classes) and has the WS_EX_APPWINDOW extended style. Returns IntPtr.Zero when no
        /// window matches.
        /// </summary>
        public static IntPtr GetWindowHandle(int pid)
        {
            IntPtr result = IntPtr.Zero;

            Alririo_Windows_API.EnumWindowsProc ewp = delegate (IntPtr hWnd, int lParam)
            {
                int id;
                GetWindowThreadProcessId(hWnd, out id);
                if (pid == id)
                {
                    StringBuilder sb = new StringBuilder(256);
                    if (GetClassName(hWnd, sb, sb.Capacity))
                    {
                        StringBuilder sbTitle = new StringBuilder((int)GetWindowTextLength(hWnd) + 1);
                        GetWindowText(hWnd, sbTitle, (uint)sbTitle.Capacity);
                        if (sb.ToString().StartsWith(@"HwndWrapper") && IsApplicationWindow(hWnd))
                        {
                            result = hWnd;
                            // Returning false stops EnumDesktopWindows at the first match, so
                            // result holds that window.
                            return false;
                        }
                    }
                }
                return true;
            };

            EnumDesktopWindows(IntPtr.Zero, ewp, 0);
            return result;
        }

        /// <summary>
        /// True only if the WS_EX_APPWINDOW bit is set in the window's extended style.
        /// </summary>
        private static bool IsApplicationWindow(IntPtr hWnd)
        {
            return ((GetWindowLong(hWnd, GWL_EXSTYLE) & WS_EX_APPWINDOW) != 0);
        }
        #endregion
    }
}

/*
 * Binding to the DisplayPass SDK's native CalteNor_DLL.dll: searching receivers, connecting to
 * one, casting in mirror or extend mode and disconnecting. Only what the app calls is declared.
 */
using System;
using System.Runtime.InteropServices;

namespace CalteNor.DisplayPass_SDK
{
    /// <summary>
    /// These numbers go to native code as they are, so each must equal the number the DLL uses for
    /// that mode.
    /// </summary>
    public enum DISPLAY_MODE
    {
        DPS_DISPLAY_MODE_MIRROR = 0,
        DPS_DISPLAY_MODE_EXTEND = 1
    }

    public class DisplayPass_API
    {
        public enum DPS_ERROR
        {
            DPS_ERROR_SUCCESS = 0,
            DPS_ERROR_CONNECT_DEVICE_FAIL = 1,
            DPS_ERROR_ALREADY_IN_DISPLAY_MODE = 2
        }

        public enum DPS_LOG_LEVEL
        {
            DPS_LOG_Info = 0
        }

        /// <summary>
        /// Sequential layout keeps the three pointer-sized fields in this order, which must match
        /// the native struct for the list memory to be read correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DEVICE_LIST
        {
            /// <summary>
            /// These are raw pointers, not strings, so marshalling copies no text and a reader
            /// turns each into a string itself.
            /// </summary>
            public IntPtr customname;
            public IntPtr hostname;
            public IntPtr ipaddress;
        }

        [DllImport("CalteNor_DLL.dll")]
        public static extern bool Init_DisplayPass(IntPtr hWnd, bool useHWEncoder);

        [DllImport("CalteNor_DLL.dll")]
        public static extern void Destroy_DisplayPass();

        [DllImport("CalteNor_DLL.dll")]
        public static extern void Disconnect_Device();

        [DllImport("CalteNor_DLL.dll")]
        public static extern void SetLogLevel(DPS_LOG_LEVEL level);

        [DllImport("CalteNor_DLL.dll")]
        public static extern void SetFPS(uint fps);

        /// <summary>
        /// Passed by reference, so the native side can write the number of receivers found back
        /// into count.
        /// </summary>
        [DllImport("CalteNor_DLL.dll")]
        public static extern bool Rx_DeviceSearch(ref uint count, int interval);

        [DllImport("CalteNor_DLL.dll")]
        public static extern IntPtr Get_Current_Device_List();

        [DllImport("CalteNor_DLL.dll")]
        public static extern bool Select_Rx_Connection(uint index);

        /// <summary>
        /// Returns int rather than DPS_ERROR, so a caller casts it or compares it with DPS_ERROR's
        /// values.
        /// </summary>
        [DllImport("CalteNor_DLL.dll")]
        public static extern int Display_Mirror_Mode();

        [DllImport("CalteNor_DLL.dll")]
        public static extern int Display_Extended_Mode();

        [DllImport("CalteNor_DLL.dll")]
        public static extern int Display_Off_Mode();
    }
}

/*
 * Reads the signal quality and SSID of the current Wi-Fi connection through the native WLAN API in
 * wlanapi.dll. The private structs copy the native memory layouts so Marshal.PtrToStructure can
 * turn native buffers into managed values. GetSignalAndSSID makes the calls in a fixed order: open
 * a client handle, enumerate interfaces, then query the first interface's current connection. A
 * finally block frees the buffers and closes the handle on every exit path.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CalteNor.Helper
{
    /// <summary>
    /// 获取无线网卡的接收信号强度
    /// Indicated that the signal Quality in this sample is an INT represent the return of wlan_intf_opcode_current_connetion.wlanAssociationAttributes.wlanSignalQuality. 
    /// </summary>
    public class WifiSignal
    {
        private const int WLAN_CLIENT_VERSION = 2;

        private enum WLAN_INTF_OPCODE : int
        {
            wlan_intf_opcode_current_connection = 7,
        }

        private enum WLAN_OPCODE_VALUE_TYPE : int
        {
            QueryOnly = 0,
            SetByGroupPolicy = 1,
            SetByUser = 2,
            Invalid = 3
        }

        private struct DOT11_SSID
        {

            public uint uSSIDLength;

            /// <summary>
            /// Fixed 32-byte buffer; only the first uSSIDLength bytes belong to the SSID, and the
            /// rest are ignored when decoding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public Byte[] ucSSID;
        }

        private struct WLAN_ASSOCIATION_ATTRIBUTES
        {
            public DOT11_SSID dot11Ssid;
            public uint dot11BssType;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] dot11Bssid;

            public uint dot11PhyType;
            public uint uDot11PhyIndex;
            /// <summary>
            /// The native API defines this as a percentage from 0 to 100; GetSignalAndSSID passes
            /// it on unchanged as an int.
            /// </summary>
            public uint wlanSignalQuality;
            public UInt32 ulRxRate;
            public UInt32 ulTxRate;

        }

        private struct WLAN_SECURITY_ATTRIBUTES
        {
            [MarshalAs(UnmanagedType.Bool)]
            public bool bSecurityEnabled;

            [MarshalAs(UnmanagedType.Bool)]
            public bool bOneXEnabled;
            public uint dot11AuthAlgorithm;
            public uint dot11CipherAlgorithm;
        }
        /// <summary>
        /// The Unicode CharSet makes the 256-length ByValTStr take 256 UTF-16 characters (512
        /// bytes). That keeps the association and security fields after it at the native offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]

        private struct WLAN_CONNECTION_ATTRIBUTES
        {
            public int isState;
            public int wlanConnectionMode;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string strProfileName;
            public WLAN_ASSOCIATION_ATTRIBUTES wlanAssociationAttributes;
            public WLAN_SECURITY_ATTRIBUTES wlanSecurityAttributes;
        }
        /// <summary>
        /// With the Unicode layout each entry is 16 (Guid) + 512 (256 UTF-16 chars) + 4 (state) =
        /// 532 bytes, which is the stride GetInterfaceInfo steps by.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]

        private struct WLAN_INTERFACE_INFO
        {

            public Guid InterfaceGuid;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]

            public string strInterfaceDescription;
            public int isState;
        }

        /// <summary>
        /// Only the two 4-byte header counts are marshalled through this struct; the entry array
        /// that follows them in native memory is read separately by GetInterfaceInfo.
        /// </summary>
        private struct WLAN_INTERFACE_INFO_LIST
        {

            public int dwNumberOfItems;
            public int dwIndex;
            /// <summary>
            /// The entry address is the list start, plus the 8-byte header, plus index times the
            /// entry size; for index 1 that is ptr + 8 + 532. ptr must be the same list pointer the
            /// header came from, and index must be below dwNumberOfItems, because no bounds check
            /// is made here.
            /// </summary>
            public WLAN_INTERFACE_INFO GetInterfaceInfo(IntPtr ptr, int index)
            {
                return Marshal.PtrToStructure<WLAN_INTERFACE_INFO>(new IntPtr(ptr.ToInt64() + 8 + index * Marshal.SizeOf(typeof(WLAN_INTERFACE_INFO))));
                
            }
        }


        [DllImport("wlanapi.dll")]
        private static extern int WlanOpenHandle(uint dwClientVersion, IntPtr pReserved,
            out uint negotiatedVersion, out IntPtr clientHandle);

        [DllImport("wlanapi.dll")]
        private static extern int WlanEnumInterfaces(IntPtr clientHandle,
            IntPtr pReserved, out IntPtr ppInterfaceList);

        [DllImport("wlanapi.dll")]
        private static extern int WlanQueryInterface(IntPtr clientHandle,

            ref Guid interfaceGuid, WLAN_INTF_OPCODE opCode, IntPtr pReserved,

            out Int32 dataSize, out IntPtr ppData, out WLAN_OPCODE_VALUE_TYPE wlanOpcodeValueType);

        [DllImport("wlanapi.dll")]
        private static extern void WlanFreeMemory(IntPtr pMemory);

        [DllImport("wlanapi.dll")]
        private static extern int WlanCloseHandle(IntPtr clientHandle,
            IntPtr pReserved);

        /// <summary>
        /// 获取信号及连线的SSID
        /// </summary>
        /// <param name="Signal"></param>
        /// <param name="SSID"></param>
        /// <returns></returns>
        public static bool GetSignalAndSSID(ref int Signal, ref string SSID)
        {

            // All three native resources start as IntPtr.Zero, so the finally block releases only
            // the ones actually obtained, whichever step returned early.
            IntPtr clientHandle = IntPtr.Zero;
            IntPtr ppInterfaceList = IntPtr.Zero;
            IntPtr pSignalQuality = IntPtr.Zero;
            try
            {
                uint negotiatedVersion;
                // A nonzero return is a Win32 error code. Each failing step returns false and
                // leaves Signal and SSID as the caller passed them.
                if (WlanOpenHandle(WLAN_CLIENT_VERSION, IntPtr.Zero,
                  out negotiatedVersion, out clientHandle) != 0)
                {
                    return false;
                }

                if (WlanEnumInterfaces(clientHandle, IntPtr.Zero, out ppInterfaceList) != 0)
                {
                    return false;
                }

                WLAN_INTERFACE_INFO_LIST interfaceList = Marshal.PtrToStructure<WLAN_INTERFACE_INFO_LIST>(ppInterfaceList);
                if (interfaceList.dwNumberOfItems < 1)
                {
                    return false;
                }

                // Only the first enumerated interface is queried, so with several wireless
                // adapters the result comes from whichever one the API lists first.
                WLAN_INTERFACE_INFO wlanInterfaceInfo = interfaceList.GetInterfaceInfo(ppInterfaceList, 0);
                Int32 cbSignalQuality;
                WLAN_OPCODE_VALUE_TYPE opCode;

                if (WlanQueryInterface(clientHandle, ref wlanInterfaceInfo.InterfaceGuid,
                            WLAN_INTF_OPCODE.wlan_intf_opcode_current_connection,
                            IntPtr.Zero, out cbSignalQuality, out pSignalQuality, out opCode) != 0)
                {
                    return false;
                }
                // pSignalQuality points to native memory that is freed in the finally block, so
                // the whole struct is copied out here before any field is read.
                WLAN_CONNECTION_ATTRIBUTES connAttributes = Marshal.PtrToStructure<WLAN_CONNECTION_ATTRIBUTES>(pSignalQuality);
 
                int retSignal = (int)connAttributes.wlanAssociationAttributes.wlanSignalQuality;
                Byte[] retID = connAttributes.wlanAssociationAttributes.dot11Ssid.ucSSID;

                int length = (int)connAttributes.wlanAssociationAttributes.dot11Ssid.uSSIDLength;
                // Exactly uSSIDLength bytes are decoded as UTF-8; a 5-byte SSID uses bytes 0 to 4
                // and skips the other 27 bytes of the buffer.
                string cur_ssid = Encoding.UTF8.GetString(retID, 0, length);
                Signal = retSignal;
                SSID = cur_ssid;
                Debug.WriteLine("Alririo: Get_Connected_SSID and signal = " + cur_ssid + ", " + retSignal.ToString());

                return true;
            }
            finally
            {
                // Resources are released in reverse order: both WLAN buffers are freed before the
                // client handle that produced them is closed.
                if (pSignalQuality != IntPtr.Zero)
                {
                    WlanFreeMemory(pSignalQuality);
                }

                if (ppInterfaceList != IntPtr.Zero)
                {
                    WlanFreeMemory(ppInterfaceList);
                }

                if (clientHandle != IntPtr.Zero)
                {
                    WlanCloseHandle(clientHandle, IntPtr.Zero);
                }

            }
        }
    }
}

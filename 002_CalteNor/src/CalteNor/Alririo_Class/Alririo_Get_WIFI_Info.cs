/*
 * Reports Wi-Fi state in two ways. On demand, it runs netsh "wlan show interfaces" and parses the
 * SSID and signal percentage from its text, or asks NetworkListManager for the connected network's
 * name. As pushed events, two WMI watchers on NDIS media connect and disconnect notifications
 * raise WiFi_Status_event with a WiFiStatusArgs. Subscribe to WiFi_Status_event before calling
 * Init_WMI_WiFi_Watcher, and call Stop_WMI_WiFi_Watcher only after Init, since it uses the
 * watchers Init creates. The netsh parsers log their raw output and results through
 * Alririo_Write_Log.
 */
using AlveRa.Alririo_Class;
using Microsoft.WindowsAPICodePack.Net;
using System;
using System.Diagnostics;
using System.Management;

namespace CalteNor.Alririo_Class
{
    /// <summary>
    /// Passed as the EventArgs of WiFi_Status_event; subscribers cast to it to read IsConnected.
    /// </summary>
    class WiFiStatusArgs : EventArgs
    {
        public bool IsConnected;
    }


    class Alririo_Get_WIFI_Info
    {
        private ManagementEventWatcher managementEventWatcher;
        private ManagementEventWatcher disconnectWatcher;
        private ManagementEventWatcher connectWatcher;
        private const int INTERVAL_QUERY_MS = 500;
        public event EventHandler WiFi_Status_event;

        #region netsh int IP
        /// <summary>
        /// Reads the whole netsh output, then takes the text after the colon on the first line
        /// containing "SSID", and the signal from the colon before the first '%' up to that '%',
        /// since some systems translate the signal's label. For example, "Signal : 87%" gives
        /// "87%", splitting on '%' gives "87", and Wifi_Strength becomes 87; no '%', or a number
        /// outside 0..100, leaves it at -1. If the output has no "SSID", Wifi_Strength keeps the
        /// caller's value and the fixed no-WiFi message is returned.
        /// </summary>
        public string showConnectedId(ref int Wifi_Strength)
        {
            string SSID_name = "";
            string Connected_strength = "";

            using Process objProcess = new Process();
            objProcess.StartInfo.FileName = "netsh.exe";
            objProcess.StartInfo.Arguments = "wlan show interfaces";
            objProcess.StartInfo.UseShellExecute = false;
            objProcess.StartInfo.RedirectStandardOutput = true;
            objProcess.StartInfo.CreateNoWindow = true;
            objProcess.Start();

            string strOutput = objProcess.StandardOutput.ReadToEnd();
            Debug.WriteLine("Alririo: WIFI connected to " + strOutput);
            Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: WIFI connected to " + strOutput, true);

            // ReadToEnd runs before WaitForExit so netsh can't stall on a full output pipe while
            // this thread waits for it to exit.
            objProcess.WaitForExit();
            if (strOutput != null && strOutput.Contains("SSID"))
            {
                SSID_name = strOutput.Substring(strOutput.IndexOf("SSID"));
                SSID_name = SSID_name.Substring(SSID_name.IndexOf(":"));
                SSID_name = SSID_name.Substring(2, SSID_name.IndexOf("\n")).Trim();

                Connected_strength = strOutput.Substring(0, strOutput.IndexOf("%") + 1);
                Connected_strength = Connected_strength.Substring(Connected_strength.LastIndexOf(":") + 1).Trim();

                Debug.WriteLine("Alririo: WIFI connected to " + SSID_name + "  " + Connected_strength);
                Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: WIFI connected to " + SSID_name + "  " + Connected_strength, true);

                string[] Strength_split = Connected_strength.Split('%');
                Wifi_Strength = -1;
                if (Strength_split.Length > 0 && Strength_split[0].Length > 0)
                {
                    int converted_result = int.Parse(Strength_split[0]);
                    if (converted_result >= 0 && converted_result <= 100) Wifi_Strength = converted_result;
                }
                Debug.WriteLine("Alririo: Return Wifi data " + SSID_name + "  " + Wifi_Strength);
                Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Return Wifi data " + SSID_name + "  " + Wifi_Strength, true);
            }
            if (SSID_name.Length > 0) return SSID_name;
            else return "There is no WiFi connected.";
        }

        public string showWIFIsignal(ref int Wifi_Strength)
        {
            string SSID_name = "";
            Wifi_Strength = -1;
            using Process objProcess = new Process();
            objProcess.StartInfo.FileName = "netsh.exe";
            objProcess.StartInfo.Arguments = "wlan show interfaces";
            objProcess.StartInfo.UseShellExecute = false;
            objProcess.StartInfo.RedirectStandardOutput = true;
            objProcess.StartInfo.CreateNoWindow = true;
            objProcess.Start();
            string strOutput;
            int line_counter = 1;

            while ((strOutput = objProcess.StandardOutput.ReadLine()) != null)
            {
                Debug.WriteLine("Alririo: ReadLine = " + line_counter + " = " + strOutput);
                Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: ReadLine = " + line_counter + " = " + strOutput, true);
                if (strOutput != null && strOutput.TrimStart().StartsWith("SSID"))
                {
                    SSID_name = strOutput.Substring(strOutput.IndexOf("SSID"));
                    SSID_name = SSID_name.Substring(SSID_name.IndexOf(":") + 1);

                    for (int i = 0; i < SSID_name.Length; i++)
                    {
                        Debug.WriteLine("Alririo: ReadLine @@@@@ = Wifi_Strength = " + SSID_name[i].ToString());
                    }
                }
                else if (strOutput != null && strOutput.Contains("%") && Wifi_Strength == -1)
                {
                    // Splitting on both ':' and '%' puts the number in words[1]: "    Signal : 87%
                    // " becomes "    Signal ", " 87" and " ", and int.Parse accepts the
                    // surrounding spaces, giving 87.
                    char[] delimiterChars = { ':', '%' };
                    string[] words = strOutput.Split(delimiterChars);

                    for (int i = 0; i < words.Length; i++)
                    {
                        Debug.WriteLine("Alririo: ReadLine @@@@@ = Wifi_Strength = " + words[i]);
                    }

                    if (words.Length > 0 )
                    {
                        int converted_result = int.Parse(words[1]);
                        if (converted_result >= 0 && converted_result <= 100) Wifi_Strength = converted_result;
                    }
                    Debug.WriteLine("Alririo: ReadLine !!! = Wifi_Strength = " + Wifi_Strength);
                    Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: Wifi_Strength = " + Wifi_Strength, true);
                }

                line_counter++;
            }
            Debug.WriteLine("Alririo: WIFI connected to " + strOutput);
            Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: WIFI connected to " + strOutput, true);
            objProcess.WaitForExit();

            Debug.WriteLine("Alririo: Return Wifi data " + SSID_name + "  " + Wifi_Strength);
            Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: Return Wifi data " + SSID_name + "  " + Wifi_Strength, true);

            if (SSID_name.Length > 0) return SSID_name;
            else return "There is no WiFi connected.";
        }
        #endregion
        #region WMI Event Watcher
        /// <summary>
        /// Listens in root\wmi for media connect and disconnect events of every NDIS adapter, not
        /// only Wi-Fi, so wired adapters trigger them too. ManagementEventWatcher raises
        /// EventArrived on a worker thread, so WiFi_Status_event handlers run off the UI thread.
        /// </summary>
        public void Init_WMI_WiFi_Watcher()
        {
            disconnectWatcher = new ManagementEventWatcher(@"root\wmi", "SELECT * FROM MSNdis_StatusMediaDisconnect");
            disconnectWatcher.EventArrived += new EventArrivedEventHandler(DisconnectWatcher_EventArrived);
            disconnectWatcher.Start();

            connectWatcher = new ManagementEventWatcher(@"root\wmi", "SELECT * FROM MSNdis_StatusMediaConnect");
            connectWatcher.EventArrived += new EventArrivedEventHandler(ConnectWatcher_EventArrived);
            connectWatcher.Start();
        }

        public void Stop_WMI_WiFi_Watcher()
        {
            connectWatcher.Stop();
            disconnectWatcher.Stop();
        }

        #region Event Handlers

        /// <summary>
        /// Logs the adapter's InstanceName and raises WiFi_Status_event with IsConnected true; the
        /// disconnect handler below mirrors this with false.
        /// </summary>
        private void ConnectWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            string adapterName = (string)e.NewEvent.GetPropertyValue("InstanceName");
            Debug.WriteLine("Alririo: WiFi Connected：" + adapterName);

            WiFiStatusArgs wiFiStatusArgs = new WiFiStatusArgs();
            wiFiStatusArgs.IsConnected = true;
            WiFi_Status_event.Invoke(this, wiFiStatusArgs);
        }

        private void DisconnectWatcher_EventArrived(object sender, EventArrivedEventArgs e)
        {
            string adapterName = (string)e.NewEvent.GetPropertyValue("InstanceName");
            Debug.WriteLine("Alririo: WiFi Disconnected：" + adapterName);

            WiFiStatusArgs wiFiStatusArgs = new WiFiStatusArgs();
            wiFiStatusArgs.IsConnected = false;
            WiFi_Status_event.Invoke(this, wiFiStatusArgs);
        }

        #endregion

        #endregion

        /// <summary>
        /// Returns the name of the first network NetworkListManager reports as connected, which may
        /// be a wired network's profile name, or the empty string when none is connected.
        /// </summary>
        public string GetWIFISSID()
        {
            foreach (Network nw in NetworkListManager.GetNetworks(NetworkConnectivityLevels.Connected))
            {
                if (!nw.IsConnected) continue;
                Debug.WriteLine("Alririo: Alririo_Get_WIFI_Info: SSID = " + nw.Name.ToString());
                Alririo_Write_Log.Log_Result_to_File(Convert.ToString(DateTime.Now) + "  Alririo_Get_WIFI_Info: SSID = " + nw.Name.ToString(), true);
                return nw.Name.ToString();
            }
            return "";
        }
    }
}

/*
 * Checks both netsh parsers of Alririo_Get_WIFI_Info against fixed output. The test writes that
 * output, plus a shell script named netsh.exe, into a temp folder and puts the folder first on
 * PATH. It then builds the class by reflection and calls each parser. Whatever the outcome, it
 * restores PATH and deletes the folder afterwards.
 */
using System;
using System.IO;
using AlveRa.Alririo_Class;
using Xunit;

namespace Tests
{
    // The netsh parsers of Alririo_Get_WIFI_Info, with a script on PATH standing in for netsh.exe.
    public class AlririoGetWifiInfoTests
    {
        // "netsh wlan show interfaces" on a build without the "Interface type" line, so each line
        // sits one higher than on others, and with the signal's label translated.
        private static readonly string[] NetshOutput =
        {
            "",
            "There is 1 interface on the system:",
            "",
            "    Name                   : Wi-Fi",
            "    Description            : Wireless Network Adapter",
            "    GUID                   : 2f9a0c1e-5b7d-4e3a-9c61-0a8b7d6e5f40",
            "    Physical address       : 02:00:00:00:00:01",
            "    State                  : connected",
            "    SSID                   : Home",
            "    BSSID                  : 02:00:00:00:00:02",
            "    Network type           : Infrastructure",
            "    Radio type             : 802.11ac",
            "    Authentication         : WPA2-Personal",
            "    Cipher                 : CCMP",
            "    Connection mode        : Auto Connect",
            "    Channel                : 36",
            "    Receive rate (Mbps)    : 866.7",
            "    Transmit rate (Mbps)   : 866.7",
            "    Señal                  : 87%",
            "    Profile                : Home",
            "",
            "    Hosted network status  : Not available",
        };

        [Fact]
        public void Netsh_parsers_find_the_ssid_and_the_signal_wherever_their_lines_stand()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The lines are joined and ended with CRLF, as netsh writes them on Windows.
            File.WriteAllText(Path.Combine(folder, "output.txt"), string.Join("\r\n", NetshOutput) + "\r\n");
            string netsh = Path.Combine(folder, "netsh.exe");
            // The script finds output.txt beside itself through $0, so it works whatever the
            // working directory of the process that starts it.
            File.WriteAllText(netsh, "#!/bin/sh\ncat \"$(dirname \"$0\")/output.txt\"\n");
#pragma warning disable CA1416 // the tests run on Linux
            // Without the owner execute bit, the script cannot be started as a program.
            File.SetUnixFileMode(netsh, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
#pragma warning restore CA1416
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepended so that this netsh is found before any other on PATH.
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + path);
            try
            {
                // Looked up by name in the assembly that holds Alririo_OTA; if the name is not
                // found, GetType returns null and CreateInstance throws.
                object wifiInfo = Activator.CreateInstance(typeof(Alririo_OTA).Assembly.GetType("CalteNor.Alririo_Class.Alririo_Get_WIFI_Info"));
                foreach (string parser in new[] { "showWIFIsignal", "showConnectedId" })
                {
                    // Invoke writes the by-reference signal back into this array, and the starting
                    // -1 makes a parser that sets nothing fail the 87 check.
                    object[] arguments = { -1 };
                    string ssid = (string)wifiInfo.GetType().GetMethod(parser).Invoke(wifiInfo, arguments);

                    // Trim lets the SSID match even when it comes back with surrounding spaces or
                    // line ends.
                    Assert.Equal("Home", ssid.Trim());
                    Assert.Equal(87, arguments[0]);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }
    }
}

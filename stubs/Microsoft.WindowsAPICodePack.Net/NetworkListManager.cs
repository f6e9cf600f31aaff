/*
 * Stand-in for Microsoft.WindowsAPICodePack.Net (not served by any package source), with only the
 * members 002 calls. The networks are this machine's network interfaces that are up, loopback
 * aside, read through System.Net.NetworkInformation; a network's name is its interface's name.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Microsoft.WindowsAPICodePack.Net
{
    public enum NetworkConnectivityLevels
    {
        Connected = 1
    }

    public class Network
    {
        internal Network(NetworkInterface networkInterface)
        {
            Name = networkInterface.Name;
            IsConnected = networkInterface.OperationalStatus == OperationalStatus.Up;
        }

        public string Name { get; }

        public bool IsConnected { get; }
    }

    public static class NetworkListManager
    {
        public static IEnumerable<Network> GetNetworks(NetworkConnectivityLevels level)
        {
            List<Network> networks = new List<Network>();
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Connected is the only level the app asks for: the interfaces that are up.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                    && networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    networks.Add(new Network(networkInterface));
                }
            }
            return networks;
        }
    }
}

// Small stand-in for DhcpServer.DhcpService, written here from its caller
// (DSR_Config_5500_beta_atom/Core/NetAdapter.cs), not the maker's code.
// A DHCP server is not rebuilt here: the service takes the settings it is given and hands out no addresses.
// Start opens nothing and returns false (the server did not start), so NetAdapter reports DHCP as off.
using System;
using System.Net;

namespace DhcpServer
{
    public class DhcpService : IDisposable
    {
        public string ServerName { get; set; }

        public string DnsSuffix { get; set; }

        public string GatewayAddress { get; set; }

        public string SubnetMask { get; set; }

        public IPAddress InterfaceAddress { get; set; }

        public void PoolRange(string start, string end)
        {
        }

        public bool Start()
        {
            return false;
        }

        public bool Stop()
        {
            return true;
        }

        public void Dispose()
        {
        }
    }
}

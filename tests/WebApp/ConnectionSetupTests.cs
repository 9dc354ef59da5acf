using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using C3WebApp.Models;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json.Linq;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// Starts the tester stand-in on loopback and the web back end in-process in the C3:TPR mode, and
    /// connects to the stand-in through the connection setup route. One class with the other web host test:
    /// the web app's engine is a process-wide singleton, created once for both.
    /// </summary>
    public partial class WebHostTests
    {
        [Fact]
        public void ConnectRouteReadsTheTesterAndListsNoLicence()
        {
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            string url = "http://127.0.0.1:" + port;

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0))
            using (IWebHost host = C3WebApp.Program.CreateWebHostBuilder(new[] { "seed=C3:TPR", "IsElectron=false" }, url).Build())
            using (HttpClient client = new HttpClient())
            {
                server.Start();
                // The probe held the host's port until the stand-in had taken its own.
                probe.Stop();
                // Only the port is set: the link connects to the address the route is given.
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, server.Port.ToString());
                try
                {
                    host.Start();
                    ConnectionSetupInfo info = ConnectRoute.Connect(client, url);

                    Assert.Equal("Connected", info.TesterStatus);
                    Assert.StartsWith(server.FirmwareVersion + " / ", info.FirmwareVersion);
                    Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), info.CalibrationStartDate);
                    // No licence in the tester: the mode's modules are listed, none activated.
                    Assert.Contains(info.LicenseInfo, l => l.ModuleName == "1.3 BPP");
                    Assert.All(info.LicenseInfo, l => Assert.Equal("Not Activated - Contact BRIVATRA Support", l.ModuleStatus));
                }
                finally
                {
                    EthernetEngine.EthernetCommunication.Dispose();
                    Environment.SetEnvironmentVariable(BrivatraEthernetLink.PortSetting, null);
                    host.StopAsync().Wait();
                }
            }
        }

        [Fact]
        public void DiscoveryPingsTheSettingsAddressAndListsTheAnnouncedTester()
        {
            WithConnectedTprHost((client, api, server) =>
            {
                // Where the link's address setting is set, discovery's default address is the setting's, not the one the code names.
                Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, server.Address + ":" + server.Port);
                try
                {
                    using (new DiscoveryAnnouncer(server.Address))
                    {
                        JArray found = JArray.Parse(client.GetStringAsync(api + "ConnectionSetup/DiscoverIPAddress").Result);
                        Assert.Equal(server.Address, (string)found[0]["ipAddress"]);
                        Assert.True((bool)found[0]["isActive"]);
                        Assert.DoesNotContain(found, address => (string)address["ipAddress"] == "192.168.255.1");
                    }
                }
                finally
                {
                    Environment.SetEnvironmentVariable(BrivatraEthernetLink.AddressSetting, null);
                }
            });
        }
    }
}

using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using AppFrameWork;
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QiDataResultsModel.Models;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// Starts the web back end in-process in the C3:TPR mode (the appconfiguration.bin copied next to the
    /// test assembly), on loopback, and reads the application state through its HTTP API.
    /// </summary>
    public partial class WebHostTests
    {
        [Fact]
        public void GetAppStateReturnsTheHostStateThroughHttp()
        {
            Environment.SetEnvironmentVariable("HOMEDRIVE", "./");
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port;

            using (IWebHost host = C3WebApp.Program.CreateWebHostBuilder(new[] { "seed=C3:TPR", "IsElectron=false" }, url).Build())
            using (HttpClient client = new HttpClient())
            {
                host.Start();
                Assert.Equal(AppModule.C3_TPR, FWAppObj.FWHost.AppMode);

                FWAppObj.FWHost.HostState = HostState.BUSY;
                HttpResponseMessage response = client.GetAsync(url + "/api/App/GetAppState").Result;
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                StatusModel state = JsonConvert.DeserializeObject<StatusModel>(response.Content.ReadAsStringAsync().Result, new StringEnumConverter());
                Assert.Equal(HostState.BUSY, state.AppState);
                Assert.Equal(FWAppObj.FWHost.EthernetConnectionStatus, state.ConnectionState);

                host.StopAsync().Wait();
            }
        }
    }
}

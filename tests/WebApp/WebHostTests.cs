using System;
using System.Net;
using System.Net.Http;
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
            string url = "http://localhost:3003"; // the C3:TPR port, which the WinForms tool's client calls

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
                // The WinForms tool's client reads the state by the names the first commit declares.
                Assert.Equal(SelbeRix.HostState.BUSY, new QUADERA.BrivatraC3Controller().GetControllerStatus().AppState);

                host.StopAsync().Wait();
            }
        }
    }
}

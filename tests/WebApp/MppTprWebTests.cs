using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using AppFrameWork;
using C3WebApp.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using QiDataResultsModel.Models;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// The MP:TPR mode in a child process, as start.sh MPP_TPR runs it (port 2002, set by Main): the
    /// back end runs from a temp copy of 003's bin/Debug with the MPP_TPR appconfiguration.bin,
    /// connects to the stand-in through the connection route, and its MPP-TPR exerciser routes
    /// reach the stand-in.
    /// </summary>
    [Collection("Client ports")]
    public class MppTprWebTests
    {
        [Fact]
        public void MppTprExerciserStartsAndStopsOnTheTester()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "003_C3BrowserApp"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string app = Path.Combine(root, "003_C3BrowserApp");
            string exeDir = Path.Combine(Path.GetTempPath(), "mpptpr-" + Guid.NewGuid().ToString("N"));
            Process.Start("cp", "-r \"" + Path.Combine(app, "bin", "Debug") + "\" \"" + exeDir + "\"").WaitForExit();
            File.Copy(Path.Combine(app, "appconfiguration", "MPP_TPR", "appconfiguration.bin"), Path.Combine(exeDir, "appconfiguration.bin"), true);

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0, "MPP_TPR"))
            using (HttpClient client = new HttpClient())
            {
                server.Start();
                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(exeDir, "C3BrowserApp.exe") + "\"")
                {
                    WorkingDirectory = exeDir,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                };
                start.EnvironmentVariables["HOMEDRIVE"] = "./";
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(app, "monoregistry");
                start.EnvironmentVariables[BrivatraEthernetLink.AddressSetting] = "127.0.0.1:" + server.Port;
                Process web = Process.Start(start);
                web.OutputDataReceived += (s, e) => { };
                web.ErrorDataReceived += (s, e) => { };
                web.BeginOutputReadLine();
                web.BeginErrorReadLine();
                string api = "http://127.0.0.1:2002/api/";
                try
                {
                    ConnectionSetupInfo info = ConnectRoute.Connect(client, "http://127.0.0.1:2002", web);
                    Assert.Equal("Connected", info.TesterStatus);
                    // The MP boards' system data, read from the board the MP code reads.
                    Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), info.CalibrationStartDate);

                    // The modulator values the Get route answers are taken back and reach the tester with the 360 kHz sequence.
                    string modulator = client.GetStringAsync(api + "CustomAPIConfiguration_MPPTPR/GetModulatorValues/128").Result;
                    client.PutAsync(api + "CustomAPIConfiguration_MPPTPR/PutModulatorValues/128", new StringContent(modulator, Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                    client.PutAsync(api + "CustomAPIConfiguration_MPPTPR/PutPacketInformationMppTprModel", new StringContent("{\"freqModels\":[{\"freqName\":\"128\"},{\"freqName\":\"360\"}]}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                    byte[] modulation = server.Registers[TesterCommand.configureMPP_Modulation];
                    Assert.Equal((int)MPP_Coil_Modulation._33nF, BitConverter.ToInt32(modulation, 1));
                    Assert.Equal((int)MPP_Coil_Modulation.ASK_DC_Mod, BitConverter.ToInt32(modulation, 5));

                    // The APP power profile, chosen as the spec-mode route offers it, turns on the CRx switching the full-power profile needs.
                    client.PutAsync(api + "CustomAPIConfiguration_MPPTPR/PutSelectedQiSpecMode_MPP", new StringContent("{\"qiSpecMode\":\"2.1\",\"powerProfile\":\"APP\"}", Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
                    int framesBefore = server.Received.Count;
                    HttpResponseMessage started = client.PutAsync(api + "CustomAPIConfiguration_MPPTPR/PutStartExerciser?listOfMeasurementChannel=0", new StringContent("", Encoding.UTF8, "application/json")).Result;
                    Assert.True(started.IsSuccessStatusCode);
                    Assert.Equal(HostState.BUSY, AppState(client, api));
                    Assert.True(server.Received.Count > framesBefore);
                    Assert.Equal(1, server.Registers[TesterCommand.Enable_CRx_Switching_During_Cloak][0]);

                    // The stop answers the saved capture's folder.
                    Assert.Contains("EM_SignalCapture", client.GetStringAsync(api + "CustomAPIConfiguration_MPPTPR/GetStopExerciser").Result);
                    Assert.Equal(HostState.READY, AppState(client, api));
                }
                finally
                {
                    if (!web.HasExited) web.Kill();
                    web.WaitForExit(10000);
                    Directory.Delete(exeDir, true);
                }
            }
        }

        private static HostState AppState(HttpClient client, string api)
        {
            return JsonConvert.DeserializeObject<StatusModel>(client.GetStringAsync(api + "App/GetAppState").Result, new StringEnumConverter()).AppState;
        }
    }
}

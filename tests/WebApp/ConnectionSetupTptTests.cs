using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using C3WebApp.Models;
using TesterStandIn;
using WelriNo;
using Xunit;

namespace Tests.WebApp
{
    /// <summary>
    /// The C3:TPT mode in a child process: the web back end runs from a temp copy of 003's bin/Debug with the
    /// C3_TPT appconfiguration.bin (the Host reads its mode next to the exe, once per process), so its QI_Engine
    /// builds the TPT side; it connects to the stand-in through the connection setup route (port 3004, set by Main).
    /// </summary>
    public class ConnectionSetupTptTests
    {
        [Fact]
        public void ConnectRouteInTptModeReadsTheTester()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "003_C3BrowserApp"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string app = Path.Combine(root, "003_C3BrowserApp");
            string exeDir = Path.Combine(Path.GetTempPath(), "c3tpt-" + Guid.NewGuid().ToString("N"));
            Process.Start("cp", "-r \"" + Path.Combine(app, "bin", "Debug") + "\" \"" + exeDir + "\"").WaitForExit();
            File.Copy(Path.Combine(app, "appconfiguration", "C3_TPT", "appconfiguration.bin"), Path.Combine(exeDir, "appconfiguration.bin"), true);

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0, "C3_TPT"))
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
                try
                {
                    ConnectionSetupInfo info = ConnectRoute.Connect(client, "http://127.0.0.1:3004", web);

                    Assert.Equal("Connected", info.TesterStatus);
                    Assert.StartsWith(server.FirmwareVersion + " / ", info.FirmwareVersion);
                    // The system data in the MP boards' layout, which this mode reads.
                    Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), info.CalibrationStartDate);
                    Assert.EndsWith("1001", info.SerialNumber);
                    Assert.All(info.LicenseInfo, l => Assert.Equal("Not Activated - Contact BRIVATRA Support", l.ModuleStatus));
                }
                finally
                {
                    if (!web.HasExited) web.Kill();
                    web.WaitForExit(10000);
                    Directory.Delete(exeDir, true);
                }
            }
        }
    }
}

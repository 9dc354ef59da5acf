using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using MelreVan;
using SelmeLin;
using TesterStandIn;
using Tests.WebApp;
using Xunit;

namespace Tests.Clients
{
    /// <summary>
    /// SelmeLin connects through the web back end in the MP:TPR mode (its own process on port 2002, as
    /// 003_C3BrowserApp/start.sh MPP_TPR runs it, from a copy of its build with that mode's
    /// appconfiguration.bin) to the tester stand-in, and reads what the stand-in reports.
    /// </summary>
    [Collection("Client ports")]
    public class SelmeLinBackEndTests
    {
        [Fact]
        public void ConnectThroughTheMpTprBackEndReadsTheTester()
        {
            string web = AppDomain.CurrentDomain.BaseDirectory;
            // Each step trims the trailing slash so GetDirectoryName drops a whole folder level
            // rather than only the slash.
            while (!Directory.Exists(Path.Combine(web, "003_C3BrowserApp")))
                web = Path.GetDirectoryName(web.TrimEnd('/'));
            web = Path.Combine(web, "003_C3BrowserApp");
            string run = Path.Combine(Path.GetTempPath(), "mpp-tpr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(run);
            foreach (string file in Directory.GetFiles(Path.Combine(web, "bin", "Debug")))
                File.Copy(file, Path.Combine(run, Path.GetFileName(file)));
            File.Copy(Path.Combine(web, "appconfiguration", "MPP_TPR", "appconfiguration.bin"), Path.Combine(run, "appconfiguration.bin"), true);

            using (TesterStandInServer server = new TesterStandInServer("127.0.0.1", 0, "MPP_TPR"))
            {
                server.Start();
                var start = new ProcessStartInfo("mono", "C3BrowserApp.exe") { WorkingDirectory = run, UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables["HOMEDRIVE"] = "./";
                start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(web, "monoregistry");
                start.EnvironmentVariables["BRIVATRA_TESTER_ADDRESS"] = "127.0.0.1:" + server.Port;
                using (Process backEnd = Process.Start(start))
                {
                    try
                    {
                        backEnd.BeginOutputReadLine();
                        // Up to 120 polls, each waiting up to 500 ms for the process to exit,
                        // about a minute in all; if the process exits early the test fails instead
                        // of polling on.
                        for (int i = 0; i < 120 && !Answers("http://localhost:2002/api/App/GetAppState"); i++)
                            Assert.False(backEnd.WaitForExit(500), "the back end stopped");

                        ConnectionSetupInfo info = ConnectRoute.Connect(() => new SelmeLinrary().InitializeController("127.0.0.1"), i => i.TesterStatus);

                        Assert.Equal("Connected", info.TesterStatus);
                        Assert.StartsWith(server.FirmwareVersion + " / ", info.FirmwareVersion);
                        Assert.All(info.LicenseInfo, l => Assert.Equal("Not Activated - Contact BRIVATRA Support", l.ModuleStatus));
                        Assert.Equal(HostState.READY, new SelmeLinrary().GetControllerStatus().AppState);
                    }
                    finally
                    {
                        backEnd.Kill();
                        backEnd.WaitForExit(10000);
                        Directory.Delete(run, true);
                    }
                }
            }
        }

        static bool Answers(string url)
        {
            try
            {
                // Only a response that opens without a WebException counts; refused connections
                // and HTTP error statuses both return false.
                using (new WebClient().OpenRead(url))
                    return true;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}

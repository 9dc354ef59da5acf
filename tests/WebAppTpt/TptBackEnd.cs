using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using TesterStandIn;
using Tests.WebApp;
using WelriNo;

namespace Tests.WebAppTpt
{
    /// <summary>
    /// The web back end in one TPT mode in a child process, started as tests/WebApp/ConnectionSetupTptTests does:
    /// a temp copy of 003's bin/Debug with the mode's appconfiguration.bin (the mode sets the port), linked to an
    /// in-process tester stand-in, and connected to it through the connection setup route.
    /// </summary>
    public abstract class TptBackEnd : IDisposable
    {
        public readonly TesterStandInServer Tester;
        public readonly HttpClient Client = new HttpClient();
        public readonly string BaseUrl;
        private readonly Process m_web;
        private readonly string m_exeDir;

        protected TptBackEnd(string mode, int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            Tester = new TesterStandInServer("127.0.0.1", 0, mode);
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "003_C3BrowserApp"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
            string app = Path.Combine(root, "003_C3BrowserApp");
            // A GUID-named folder keeps each fixture's copy apart from the others.
            m_exeDir = Path.Combine(Path.GetTempPath(), "webtpt-" + Guid.NewGuid().ToString("N"));
            Process.Start("cp", "-r \"" + Path.Combine(app, "bin", "Debug") + "\" \"" + m_exeDir + "\"").WaitForExit();
            File.Copy(Path.Combine(app, "appconfiguration", mode, "appconfiguration.bin"), Path.Combine(m_exeDir, "appconfiguration.bin"), true);

            Tester.Start();
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(m_exeDir, "C3BrowserApp.exe") + "\"")
            {
                WorkingDirectory = m_exeDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["HOMEDRIVE"] = "./";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(app, "monoregistry");
            start.EnvironmentVariables[BrivatraEthernetLink.AddressSetting] = "127.0.0.1:" + Tester.Port;
            m_web = Process.Start(start);
            // Both streams are redirected and drained by empty handlers, so the child does not
            // block on a full pipe.
            m_web.OutputDataReceived += (s, e) => { };
            m_web.ErrorDataReceived += (s, e) => { };
            m_web.BeginOutputReadLine();
            m_web.BeginErrorReadLine();

            ConnectRoute.Connect(Client, BaseUrl, m_web);
        }

        public string Put(string route, string json = "")
        {
            HttpResponseMessage response = Client.PutAsync(BaseUrl + route, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            // A non-success status throws here, failing the test at the call.
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }

        public string Get(string route)
        {
            return Client.GetStringAsync(BaseUrl + route).Result;
        }

        public void Dispose()
        {
            if (!m_web.HasExited) m_web.Kill();
            m_web.WaitForExit(10000);
            Client.Dispose();
            Tester.Dispose();
            Directory.Delete(m_exeDir, true);
        }
    }

    public sealed class C3TptBackEnd : TptBackEnd
    {
        public C3TptBackEnd() : base("C3_TPT", 3004) { }
    }

    public sealed class MppTptBackEnd : TptBackEnd
    {
        public MppTptBackEnd() : base("MPP_TPT", 2004) { }
    }
}

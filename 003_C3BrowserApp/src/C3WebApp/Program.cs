/*
 * Entry point for the web application. It reads application metadata, maps its mode onto the ISMPP
 * and ISTPT flags, and uses them to choose the listen URL and the "seed" argument. It then checks
 * the registry for .NET Framework 4.7.2 or later and either runs the Kestrel host with Startup or
 * shows a message box. The "seed=..." and "IsElectron=..." strings become configuration values
 * that Startup.Configure reads back to pick the report folder and launch the client.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.FileProviders;
using C3WebApp.Helpers;
using System.Windows.Forms;
using AppFrameWork;
using Microsoft.Win32;


namespace C3WebApp
{
    public class Program
    {
        /// <summary>
        /// Set only in Main, before the host is built.
        /// </summary>
        private static bool ISELECTRON;
        private static bool ISMPP;
        private static bool ISTPT;

        /// <summary>
        /// Enables Kestrel server support to receive HTTP requests at the given URL
        /// </summary>
        /// <param name="args">Command line arguments</param>
        /// <param name="url">Application URL</param>
        /// <returns>Web Host Buider instance</returns>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args, string url)
        => WebHost.CreateDefaultBuilder(args)
                .UseUrls($"{url}")
                .UseStartup<Startup>();



        /// <summary>
        /// Starting point for the Web Application
        /// </summary>
        /// <param name="args">Command line arguments</param>
        public static void Main(string[] args)
        {
            AppMetadata meta = StaticJsonHelper.ReadBinaryFile();
            if (true)
            {
                // Mode mapping: MPP_TPR sets MPP only, C3_TPT sets TPT only, C3_TPR sets neither,
                // and any other mode sets both.
                if (meta.ApplicationMode == AppModule.MPP_TPR)
                {
                    ISMPP = true;
                    ISTPT = false;
                }
                else if (meta.ApplicationMode == AppModule.C3_TPT)
                {
                    ISMPP = false;
                    ISTPT = true;
                }
                else if (meta.ApplicationMode == AppModule.C3_TPR)
                {
                    ISTPT = false;
                    ISMPP = false;
                }
                else
                {
                    ISTPT = true;
                    ISMPP = true;
                }
                ISELECTRON = meta.IsElectron;
                bool valid = Get472PlusFromRegistry();
                
                // The defaults match the case where neither flag is set.
                string _url = "http://*:3003";
                string[] _args = { "seed=C3:TPR", "IsElectron=false" };

                // Resulting pairs: neither flag gives port 3003 with C3:TPR, TPT only gives 3004
                // with C3:TPT, MPP only gives 2002 with MP:TPR, and both give 2004 with MP:TPT.
                // Startup.LaunchBrowser opens the same ports for the same seeds.
                if (ISMPP)
                {
                    _url = "http://*:2002";

                    if (ISTPT)
                    {
                        _url = "http://*:2004";
                        _args[0] = "seed=MP:TPT";
                    }
                    else _args[0] = "seed=MP:TPR";
                }
                else if (ISTPT)
                {
                    _url = "http://*:3004";
                    _args[0] = "seed=C3:TPT";
                }

                if (ISELECTRON)
                {
                    // Only the second argument changes; the seed chosen above is kept.
                    _args[1] = "IsElectron=true";
                }
                // Run blocks until the host shuts down, so Main ends only when the server stops.
                if (valid) CreateWebHostBuilder(_args, _url).Build().Run(); else
                {
                    MessageBox.Show("Please install dotnet version 4.7.2 or above.\nDownload link: https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net472-web-installer");
                }
            }
            else
            {
                MessageBox.Show("Installer is having a problem. Please reinstall the application.", "Installation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        static bool Get472PlusFromRegistry()
        {

            // Reads the 32-bit registry view under HKLM, where the .NET Framework 4 setup key
            // records its "Release" number.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                // A missing key or missing "Release" value counts as not installed.
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // The value is unboxed directly as int, which matches the DWORD type Windows
                    // uses for it.
                    int installedValue = (int)ndpKey.GetValue("Release");
                    return isFramework472AndAbove(installedValue);
                }
                else
                {
                    return false;
                }

            }
        }
        internal static bool isFramework472AndAbove(int releaseKey)
        {
            // Framework 4.7.2 => Release key = 461808 
            if (releaseKey >= 461808)
            {
                return true;
            }
            return false;
        }
    }
}

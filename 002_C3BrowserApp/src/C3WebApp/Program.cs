/*
 * Starts the web host only after checking the registry for .NET Framework 4.7.2 or later;
 * otherwise it shows a message box and exits. Fixed flags pick the listening URL and the seed
 * argument passed to the host, and another flag sets the IsElectron argument.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore;
using Microsoft.Win32;
using System.Windows.Forms;

namespace C3WebApp
{
    public class Program
    {
        /// <summary>
        /// These constants fix the build's mode at compile time; with the values shown, ISMPP true
        /// and IsTPT false select the MP:TPR seed and its URL.
        /// </summary>
        private static readonly bool ISELECTRON = false;
        private static readonly bool ISMPP = true;
        private static readonly bool IsTPT = false;
        public static IWebHostBuilder CreateWebHostBuilder(string[] args, string url) =>
            WebHost.CreateDefaultBuilder(args)
                .UseLibuv().UseUrls(url).UseStartup<Startup>();

        public static void Main(string[] args)
        {
            var is472Plus = Get472PlusFromRegistry();
            string urlString = "http://*:3003";
            // Index 0 holds the seed and index 1 the Electron flag; the branches below overwrite
            // these slots in place, so their positions must not change.
            string[] argsString = new[] { "seed=C3:TPR", "IsElectron=false" };

            // ISMPP takes precedence: the TPT check is nested inside it, and the C3:TPT branch is
            // reached only when ISMPP is false.
            if(ISMPP)
            {
                urlString = "http://*:2002";//default MP:TPR
                if(IsTPT)
                {
                    urlString = "http://*:2004";//MP:TPT
                    argsString[0] = "seed=MP:TPT";
                }
                else
                {
                    argsString[0] = "seed=MP:TPR";
                }
            }
            else if(IsTPT)
            {
                urlString = "http://*:3004"; //C3:TPT
                argsString[0] = "seed=C3:TPT";
            }


            if (ISELECTRON)
            {
                argsString[1] = "IsElectron=true";
            }

            if (is472Plus)
                CreateWebHostBuilder(argsString, urlString).Build().Run();
            else
            {
                MessageBox.Show("Please install dotnet version 4.7.2 or above."
                               + "\n"
                               + "Download link: https://dotnet.microsoft.com/download/dotnet-framework/thank-you/net472-web-installer");

            }

        }

        private static bool Get472PlusFromRegistry()
        {
            // The 32-bit registry view is opened explicitly, and a missing key or missing Release
            // value is treated as not installed.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    // The cast assumes Release is stored as an integer (DWORD) value.
                    return IsRelease472OrLater((int)ndpKey.GetValue("Release"));
                }
                else
                {
                    return false;
                }
            }
        }

        internal static bool IsRelease472OrLater(int releaseKey)
        {
            // The threshold is inclusive: a Release value of 461808 passes and 461807 fails.
            return releaseKey >= 461808;//.NET 4.7.2
        }
    }
}

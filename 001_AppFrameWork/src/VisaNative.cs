using System.Runtime.InteropServices;
using System.Text;

namespace AppFrameWork
{
    /// <summary>
    /// Bindings of the NI-VISA library (visa32 for 32-bit processes, visa64 for 64-bit ones) that
    /// DynamicStaticWrapper calls. The library is not shipped with the product; on a machine
    /// without it a call throws DllNotFoundException.
    /// </summary>
    public static class visa32
    {
        [DllImport("visa32.dll", EntryPoint = "viOpenDefaultRM")]
        public static extern int viOpenDefaultRM(out int sesn);

        [DllImport("visa32.dll", EntryPoint = "viOpen")]
        public static extern int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi);

        [DllImport("visa32.dll", EntryPoint = "viRead")]
        public static extern int viRead(int vi, byte[] buffer, int count, out int retCount);

        [DllImport("visa32.dll", EntryPoint = "viWrite")]
        public static extern int viWrite(int vi, byte[] buffer, int count, out int retCount);

        /// <summary>
        /// Reads up to maxCount bytes as ASCII text.
        /// </summary>
        public static int viRead(int vi, out string asciiResults, int maxCount)
        {
            byte[] buffer = new byte[maxCount];
            int retCount;
            int status = viRead(vi, buffer, maxCount, out retCount);
            asciiResults = Encoding.ASCII.GetString(buffer, 0, retCount);
            return status;
        }
    }

    /// <summary>
    /// The 64-bit NI-VISA library; see visa32.
    /// </summary>
    public static class visa64
    {
        [DllImport("visa64.dll", EntryPoint = "viOpenDefaultRM")]
        public static extern int viOpenDefaultRM(out int sesn);

        [DllImport("visa64.dll", EntryPoint = "viOpen")]
        public static extern int viOpen(int sesn, string viDesc, int mode, int timeout, out int vi);

        [DllImport("visa64.dll", EntryPoint = "viRead")]
        public static extern int viRead(int vi, byte[] buffer, int count, out int retCount);

        [DllImport("visa64.dll", EntryPoint = "viWrite")]
        public static extern int viWrite(int vi, byte[] buffer, int count, out int retCount);

        /// <summary>
        /// Reads up to maxCount bytes as ASCII text.
        /// </summary>
        public static int viRead(int vi, out string asciiResults, int maxCount)
        {
            byte[] buffer = new byte[maxCount];
            int retCount;
            int status = viRead(vi, buffer, maxCount, out retCount);
            asciiResults = Encoding.ASCII.GetString(buffer, 0, retCount);
            return status;
        }
    }
}

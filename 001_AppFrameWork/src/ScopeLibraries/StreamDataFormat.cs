using System;
using System.IO;

namespace AppFrameWork.ScopeLibraries
{
    /// <summary>
    ///  Seriliazes Waveform data / content to store in EDW UI.
    /// </summary>
    public class StreamDataFormat : BaseSignal, ISignal
    {
        private string m_FileName;
        private double SampleInterval;
        private Int64 RecordLength;

        /// <summary>
        /// Constructor for StreamDataFormat.
        /// </summary>
        /// <param name="fileName">File name to be seriliazed to deserialized.</param>
        public StreamDataFormat(string fileName)
        {
            // Only the file name is kept; sample interval and record length start at zero.
            m_FileName = fileName;
            SampleInterval = 0;
            RecordLength = 0;
        }

        /// <summary>
        /// Reads the Waveform object into file.
        /// </summary>
        /// <returns>If failure returns indication.</returns>
        public override bool ReadWaveform()
        {
            // Stays false unless a read succeeds, and an exception is logged instead of thrown, so
            // callers must check the return value.
            bool result = false;
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}",
                System.Reflection.MethodInfo.GetCurrentMethod().Name, ex));
            }
            return result;
        }
    }
}

/*
 * Controls a PicoScope oscilloscope in two ways and turns its captures into samples that can be
 * queried by channel and time. The private methods use a Picoscope driver object to connect,
 * enable channels A to D, trigger on AUX and read a block on a separate thread. The public methods
 * instead run the PicoScope application through cmd.exe, one command at a time on a single shared
 * Process. Savecapture stores the capture as .psdata and .CSV and remembers the base path, which
 * DecodeSignalPlot then reads into PicoScopSignalData for GetDecodedVoltage to filter, so these
 * three calls must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using PelvoTec;
using AppFrameWork;
using System.IO;

namespace QiDataModelTPR
{
    public class PicoScopeControl
    {
        /// <summary>
        /// One Process instance is reused for every command, so commands run one after another and
        /// each new StartInfo replaces the previous one.
        /// </summary>
        Process process = new Process();
        /// <summary>
        /// Base path without an extension, set by Savecapture; it stays empty until then, so
        /// DecodeSignalPlot finds no file.
        /// </summary>
        string m_Filename = "";
        private Picoscope objPicoScope = null;
        public List<PicoScopeData> PicoScopSignalData = null;
        public PicoScopeControl()
        {
            objPicoScope = new Picoscope();
            PicoScopSignalData = new List<PicoScopeData>();
        }

        private void StartPicoScopeAUX()
        {
            objPicoScope.ConnectPicoScope();
            // Waits 5 s after connecting, and again after setting the trigger, before anything
            // else uses the device.
            Thread.Sleep(5000);

            objPicoScope.SetChannel((int)picoScopeChannel.A, true);
            objPicoScope.SetChannel((int)picoScopeChannel.B, true);
            objPicoScope.SetChannel((int)picoScopeChannel.C, true);
            objPicoScope.SetChannel((int)picoScopeChannel.D, true);
            objPicoScope.SetTrigger(picoScopeChannel.AUX);
            Thread.Sleep(5000);
        }

        private void StartCapturePicoScope()
        {
            // The block read runs on its own thread so the caller is not held up;
            // WaitForPicoScopeCapture can then poll the device's state.
            Thread objthread = new Thread(StartPicoScope);
            objthread.Start();
        }

        private void StartPicoScope()
        {
            //20 seconds contionus capture
            objPicoScope.ReadTriggeredBlockData(5000, 20);
            objPicoScope.ClosePicoScope();
        }

        /// <summary>
        /// Spins without sleeping until the device reports Available and has no timeout, so it
        /// returns only once that state is reached.
        /// </summary>
        private void WaitForPicoScopeCapture()
        {
            while (true)
            {
                if (objPicoScope.PicoScopeCaptureState == HostState.Available)
                {
                    break;
                }
            }
        }

        public void PicoScopeStartcapture()
        {

            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.FileName = "cmd.exe";
            startInfo.Arguments = "/c picoscope " + FWAppObj.FWHost.AppDataFolder + @"PicoScope_Settings\5_2_2_Highsample.pssettings";

            // The Run command is sent only if opening the settings file finished within
            // SendCommad's 30 s wait.
            if (SendCommad(startInfo))
            {
                startInfo = new ProcessStartInfo();
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.UseShellExecute = false;
                startInfo.RedirectStandardInput = false;
                startInfo.RedirectStandardOutput = true;
                startInfo.FileName = "cmd.exe";
                startInfo.Arguments = "/c PicoScope /a Run.Pressed=True";
                SendCommad(startInfo);
            }
        }

        public void Savecapture(string strFileloaciton)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.FileName = "cmd.exe";
            startInfo.Arguments = "/c PicoScope /a File.SaveAs.IO=" + strFileloaciton + ".psdata";

            // Each save command is followed by a 10 s pause, giving the application time to write
            // the file before the next step.
            SendCommad(startInfo);
            Thread.Sleep(10000);

            startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.FileName = "cmd.exe";
            startInfo.Arguments = "/c PicoScope /a File.SaveAs.IO=" + strFileloaciton + ".CSV";
            SendCommad(startInfo);
            // Set only after both save commands have run, so DecodeSignalPlot reads the .CSV
            // written here.
            m_Filename = strFileloaciton;
            Thread.Sleep(10000);
        }


        public bool DecodeSignalPlot()
        {
            bool status = false;
            // The list is replaced on every call, so earlier samples are dropped even when the
            // file is missing.
            PicoScopSignalData = new List<PicoScopeData>();
            if (File.Exists(m_Filename + ".CSV"))
            {

                using (StreamReader strdReader = new StreamReader(m_Filename + ".CSV", Encoding.GetEncoding("windows-1250")))
                {
                    // The first three lines are treated as a header and skipped.
                    for (int Index = 0; Index < 3; Index++)
                        strdReader.ReadLine();
                    while (!strdReader.EndOfStream)
                    {
                        string[] columns = strdReader.ReadLine().Split(';');

                        // Lines with no separator are skipped. For the rest, column 0 is the
                        // timestamp and every other column is stored under its column index,
                        // starting at 1.
                        if (columns.Length > 1)
                        {
                            double Timestamp = 0;
                            Dictionary<int, double> channel = new Dictionary<int, double>();
                            try
                            {
                                double.TryParse(columns[0], out Timestamp);
                                for (int Index = 1; Index < columns.Length; Index++)
                                {
                                    double signal = 0;
                                    // A value that does not parse is stored as 0 rather than
                                    // skipped, because TryParse sets its output to 0 on failure.
                                    double.TryParse(columns[Index], out signal);
                                    if (channel.ContainsKey(Index))
                                        channel[Index] = signal;
                                    else
                                        channel.Add(Index, signal);
                                }
                                PicoScopSignalData.Add(new PicoScopeData(Timestamp, channel));
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// A start or duration at or below zero means the first or last sample. The stop bound is
        /// exclusive, so with defaults the final sample is left out. Samples without the requested
        /// channel are skipped.
        /// </summary>
        public List<double> GetDecodedVoltage(int ichannel, double dstartTime_uS = -1, double timeDuration_us = -1)
        {
            List<double> signalList = new List<double>();
            // Stop is computed after the start default is filled in; a duration at or below zero
            // runs to the last sample.
            double stopTime_us = -1;
            if (PicoScopSignalData?.Count > 0)
            {
                if (dstartTime_uS <= 0) dstartTime_uS = PicoScopSignalData.First().dTimestamp_uS;
                stopTime_us = dstartTime_uS + timeDuration_us;
                if (timeDuration_us <= 0) stopTime_us = PicoScopSignalData.Last().dTimestamp_uS;

                // With samples at 0, 10, 20 and 30 µs, a start of 10 and a duration of 15 give a
                // stop of 25, so only the 10 and 20 µs samples are returned.
                for (int iIndex = 0; iIndex < PicoScopSignalData.Count; iIndex++)
                {
                    if (PicoScopSignalData[iIndex].dTimestamp_uS >= dstartTime_uS &&
                        PicoScopSignalData[iIndex].dTimestamp_uS < stopTime_us)
                    {
                        if (PicoScopSignalData[iIndex].dchannelData.ContainsKey(ichannel))
                        {
                            signalList.Add(PicoScopSignalData[iIndex].dchannelData[ichannel]);
                        }
                    }
                }
            }
            return signalList;
        }
        private bool SendCommad(ProcessStartInfo startInfo)
        {
            bool status = false;
            process.StartInfo = startInfo;
            process.Start();
            // Returns true only if the command exits within 30 s; otherwise it returns false and
            // the process is left running.
            if (process.WaitForExit(30000))
                status = true;
            return status;
        }
    }

    /// <summary>
    /// One CSV row: its timestamp and the channel values keyed by column index.
    /// </summary>
    public class PicoScopeData
    {
        public double dTimestamp_uS = 0;
        public Dictionary<int, double> dchannelData = new Dictionary<int, double>();
        public PicoScopeData(double dtimestamp_uS, Dictionary<int, double> dchnldata)
        {
            dTimestamp_uS = dtimestamp_uS;
            dchannelData = dchnldata;
        }
    }


}

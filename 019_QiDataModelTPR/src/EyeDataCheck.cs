/*
 * Runs the FSK eye analysis end to end on captured time-period data, taken either from every file
 * in the sample capture folder or from a list already in memory. Each decode loads the values into
 * a fresh signal lane and finds edge crossings between the recorded minimum and maximum. It then
 * splits samples around the midpoint threshold into the sets that EyeVerticalMeasurementsFSK and
 * EyeHorizontalMeasurementsFSK reduce to eye figures, and has EYETestModule draw the eye image.
 * Results are written as label-value rows to a CSV in a subfolder named after the source file, and
 * the image and source data are copied beside it. The integer passed as sampling rate also serves
 * as the half-bit cycle count for plotting.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace QiDataModelTPR
{
    public class EyeDataCheck
    {

        public EyeDataCheck()
        {
        }

        public void PlotFSKEye()
        {
            try
            {         
                // The try wraps the whole loop, so an exception from any file stops processing of
                // the remaining files, and nothing is logged.
                string[] filies = Directory.GetFiles(FWAppObj.FWHost.AppDataFolder + @"SampleFiles\ASKEyeCaptures");
                for (int i = 0; i < filies.Length; i++)
                {
                    DecodeEyeData(filies[i]);
                }
            }
            catch (Exception)
            {
            }
        }

        public void DecodeEyeData(string fName)
        {
            string Filepath = fName;
            string Filename = System.IO.Path.GetFileNameWithoutExtension(Filepath);
            // Output goes to a folder beside the source file, named after it without its extension
            // and created on first use.
            string directoryname = System.IO.Path.GetDirectoryName(fName) + "\\" + Filename;

            if (!System.IO.Directory.Exists(directoryname))
            {
                System.IO.Directory.CreateDirectory(directoryname);
            }

            List<FSKEyeData> timeperiodslist = new List<FSKEyeData>();
            int Is128 = 0;

            using (StreamReader sr = new StreamReader(Filepath))
            {
                string content = sr.ReadToEnd();
                // Carriage returns are removed so lines split cleanly on newline, and commas are
                // removed so a row such as "1.5," parses as 1.5.
                content = content.Replace("\r", "");
                content = content.Replace(",", "");

                string[] items = content.Split('\n');
                FSKEyeData timeperiods = new FSKEyeData();

                // The first line holds the integer later used as both sampling rate and half-bit
                // cycle count; a first line that fails to parse leaves it at zero.
                var dummytext = items[0];
                int.TryParse(dummytext, out Is128);

                double mintimeperiod;
                // The second line is never read. Min and max are seeded from the third line, so
                // the loop below only has to widen them, and a file with fewer than three lines
                // throws here.
                double.TryParse(items[2], out mintimeperiod);
                timeperiods.MinTimeperiod = mintimeperiod;
                timeperiods.MaxTimeperiod = mintimeperiod;

                // The last two lines are skipped. Example: "128\nx\n1.5,\n2.0,\n1.0,\n\n" splits
                // into seven items, the loop reads items 2 to 4, and the result is periods 1.5,
                // 2.0 and 1.0 with min 1.0 and max 2.0. A value that fails to parse is added as 0
                // and lowers the minimum to at most 0.
                for (int k = 2; k < items.Length - 2; k++)
                {
                    double val;
                    double.TryParse(items[k], out val);
                    timeperiods.Timeperiods.Add(val);
                    timeperiods.MinTimeperiod = Math.Min(timeperiods.MinTimeperiod, val);
                    timeperiods.MaxTimeperiod = Math.Max(timeperiods.MaxTimeperiod, val);
                }

                timeperiodslist.Add(timeperiods);
            }

            QISignalLane lane1Rise = new QISignalLane();
            lane1Rise.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
            // The period values themselves become the sample buffer, with the chunk spanning index
            // 0 to the value count.
            lane1Rise.m_Signal.DataChunkBuffer = (timeperiodslist.First().Timeperiods.ToArray());
            lane1Rise.m_Signal.MaxValue = timeperiodslist.First().MaxTimeperiod;
            lane1Rise.m_Signal.MinValue = timeperiodslist.First().MinTimeperiod;
            lane1Rise.m_Signal.RecordLength = timeperiodslist.First().Timeperiods.Count;
            lane1Rise.m_Signal.ChunkStartIndex = 0;
            lane1Rise.m_Signal.ChunkEndIndex = timeperiodslist.First().Timeperiods.Count;

            // Edge crossings are searched over the whole record, using the recorded maximum and
            // minimum as the levels.
            lane1Rise.UpdateEdgeCrossings(lane1Rise.m_Signal.MaxValue, lane1Rise.m_Signal.MinValue, 0, lane1Rise.m_Signal.RecordLength);

            // The chunk bounds are set again after the crossing search, so later steps see the
            // full record.
            lane1Rise.m_Signal.ChunkStartIndex = 0L;
            lane1Rise.m_Signal.ChunkEndIndex = timeperiodslist.First().Timeperiods.Count;

            int samplingrate = Is128;
            EyeSignalDataFSK eyesignal = new EyeSignalDataFSK(lane1Rise, samplingrate);
            // The midpoint between min and max splits the samples into high and low sets; with min
            // 1.0 and max 2.0 the threshold is 1.5.
            double High_Low_Threshold = (lane1Rise.m_Signal.MaxValue - lane1Rise.m_Signal.MinValue) / (2);
            double Mid_Threshold = lane1Rise.m_Signal.MinValue + High_Low_Threshold;

            List<double> Shi, Slo;
            eyesignal.Get_SHi_SLo_FSK(Mid_Threshold, out Shi, out Slo);

            eyesignal.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(Mid_Threshold, Shi, Slo);
            List<double> S2, Smid1, S1;
            eyesignal.Get_SLeft_SRight_FSK(Mid_Threshold, out S1, out Smid1, out S2);

            eyesignal.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(samplingrate, Mid_Threshold, S1, Smid1, S2);

            // uHi_Inverse is what the results file reports as Fop.
            double inv = eyesignal.VerticalEyeMeas.uHi_Inverse;

            EYETestModule drawbmps = new EYETestModule(Filename);
            // This saves the eye image under the host's signal folder, where the copy at the end
            // of this method reads it.
            drawbmps.PlotFSKEyeDiagram(eyesignal, samplingrate);

            double ULoUhi = eyesignal.VerticalEyeMeas.uLo - eyesignal.VerticalEyeMeas.uHi;
            // HalfBitPeriod is written as the ut2_ut1 row; it equals ut2 minus ut1 only when
            // middle crossings exist.
            double sigmat1t2 = eyesignal.HorizontalEyeMeas.HalfBitPeriod;
            double sigmat1 = Math.Round(eyesignal.HorizontalEyeMeas.Sigmat1, 7);
            double sigmat2 = Math.Round(eyesignal.HorizontalEyeMeas.Sigmat2, 7);

            // Each row is a label ending in a comma followed by the value, so a CSV reader puts
            // label and value in two columns; values print with up to seven decimals and at least
            // one integer digit.
            using (StreamWriter sw = new StreamWriter(directoryname + "//" + Filename + "Results.csv"))
            {
                sw.WriteLine("Vertical Measurements");
                sw.WriteLine("Amplitude High:," + eyesignal.VerticalEyeMeas.Amplitudehigh.ToString("##0.#######"));
                sw.WriteLine("Amplitude Low:," + eyesignal.VerticalEyeMeas.AmplitudeLow.ToString("##0.#######"));
                sw.WriteLine("Eye Amplitude:," + eyesignal.VerticalEyeMeas.EyeAmplitude.ToString("##0.#######"));
                sw.WriteLine("Eye Hight:," + eyesignal.VerticalEyeMeas.EyeHeight.ToString("##0.#######"));

                sw.WriteLine("SNR:," + eyesignal.VerticalEyeMeas.SNR.ToString("##0.#######"));
                sw.WriteLine("Fop:," + inv.ToString("##0.#######"));
                sw.WriteLine("ulo_uhi:," + ULoUhi.ToString("##0.#######"));
                sw.WriteLine("Horizontal Measurements");
                sw.WriteLine("Horizontal Left:," + eyesignal.HorizontalEyeMeas.HorizontalLeft.ToString("##0.#######"));
                sw.WriteLine("Horizontal Mid:," + eyesignal.HorizontalEyeMeas.HorizontalMid.ToString("##0.#######"));
                sw.WriteLine("Horizontal Right:," + eyesignal.HorizontalEyeMeas.HorizontalRight.ToString("##0.#######"));
                sw.WriteLine("HalfBitPeriod:," + eyesignal.HorizontalEyeMeas.HalfBitPeriod.ToString("##0.#######"));
                // The half eye width is multiplied by 4000 before printing.
                sw.WriteLine("Eye Width:," + (4000 * eyesignal.HorizontalEyeMeas.HalfEyeWidth).ToString("##0.#######"));
                sw.WriteLine("Fclk:," + eyesignal.HorizontalEyeMeas.Fclk.ToString("##0.#######"));
                sw.WriteLine("Simga Left:," + eyesignal.HorizontalEyeMeas.Sigmat1.ToString("##0.#######"));
                sw.WriteLine("Sigma Mid/Right:," + eyesignal.HorizontalEyeMeas.Sigmat2.ToString("##0.#######"));
                sw.WriteLine("ut2_ut1:," + sigmat1t2.ToString("##0.#######"));
                sw.WriteLine("Sigma-t1:," + sigmat1.ToString("##0.#######"));
                sw.WriteLine("Sigma-t2:," + sigmat2.ToString("##0.#######"));
            }

            // Both copies overwrite any earlier ones: the first takes the image saved under the
            // signal folder, and the second keeps the source data as _RawData.csv.
            File.Copy(FWAppObj.FWHost.DirSignalPath + Filename + "_EYE.jpg", directoryname + "//" + Filename + "_EYE.jpg", true);
            File.Copy(Filepath, directoryname + "\\" + Filename + "_RawData.csv", true);
        }

        /// <summary>
        /// Same pipeline as the file-based overload, fed from memory. Is128 is the sampling rate
        /// and half-bit cycle count, and Filepath names both the output folder and the raw-data
        /// file copied at the end, so it must point to an existing file. An empty rawdata list
        /// throws at Min().
        /// </summary>
        public void DecodeEyeData(List<double> rawdata, int Is128, string Filepath = "")
        {
            string Filename = System.IO.Path.GetFileNameWithoutExtension(Filepath);
            string directoryname = System.IO.Path.GetDirectoryName(Filepath) + "\\" + Filename;

            if (!System.IO.Directory.Exists(directoryname))
            {
                System.IO.Directory.CreateDirectory(directoryname);
            }

            List<FSKEyeData> timeperiodslist = new List<FSKEyeData>();
         
            FSKEyeData timeperiods = new FSKEyeData();
            timeperiods.Timeperiods.AddRange(rawdata);
            timeperiods.MinTimeperiod = rawdata.Min();
            timeperiods.MaxTimeperiod = rawdata.Max();

            timeperiodslist.Add(timeperiods);

            int samplingrate = Is128;

            QISignalLane lane1Rise = new QISignalLane();
            lane1Rise.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
            lane1Rise.m_Signal.DataChunkBuffer = (timeperiodslist.First().Timeperiods.ToArray());
            lane1Rise.m_Signal.MaxValue = timeperiodslist.First().MaxTimeperiod;
            lane1Rise.m_Signal.MinValue = timeperiodslist.First().MinTimeperiod;
            lane1Rise.m_Signal.RecordLength = timeperiodslist.First().Timeperiods.Count;
            lane1Rise.m_Signal.ChunkStartIndex = 0;
            lane1Rise.m_Signal.ChunkEndIndex = timeperiodslist.First().Timeperiods.Count;

            lane1Rise.UpdateEdgeCrossings(lane1Rise.m_Signal.MaxValue, lane1Rise.m_Signal.MinValue, 0, lane1Rise.m_Signal.RecordLength);

            lane1Rise.m_Signal.ChunkStartIndex = 0L;
            lane1Rise.m_Signal.ChunkEndIndex = timeperiodslist.First().Timeperiods.Count;

            
            EyeSignalDataFSK eyesignal = new EyeSignalDataFSK(lane1Rise, samplingrate);
            double High_Low_Threshold = (lane1Rise.m_Signal.MaxValue - lane1Rise.m_Signal.MinValue) / (2);
            double Mid_Threshold = lane1Rise.m_Signal.MinValue + High_Low_Threshold;

            List<double> Shi, Slo;
            eyesignal.Get_SHi_SLo_FSK(Mid_Threshold, out Shi, out Slo);

            eyesignal.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(Mid_Threshold, Shi, Slo);
            List<double> S2, Smid1, S1;
            eyesignal.Get_SLeft_SRight_FSK(Mid_Threshold, out S1, out Smid1, out S2);

            eyesignal.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(samplingrate, Mid_Threshold, S1, Smid1, S2);

            EYETestModule drawbmps = new EYETestModule(Filename);
            drawbmps.PlotFSKEyeDiagram(eyesignal, samplingrate);

            // This overload names its output _Results.csv, prints up to four decimals, and writes
            // no Fop, ulo_uhi or sigma rows.
            using (StreamWriter sw = new StreamWriter(directoryname + "//" + Filename + "_Results.csv"))
            {
                sw.WriteLine("Vertical Measurements");
                sw.WriteLine("Amplitude High:," + eyesignal.VerticalEyeMeas.Amplitudehigh.ToString("##0.####"));
                sw.WriteLine("Amplitude Low:," + eyesignal.VerticalEyeMeas.AmplitudeLow.ToString("##0.####"));
                sw.WriteLine("Eye Amplitude:," + eyesignal.VerticalEyeMeas.EyeAmplitude.ToString("##0.####"));
                sw.WriteLine("Eye Hight:," + eyesignal.VerticalEyeMeas.EyeHeight.ToString("##0.####"));
                sw.WriteLine("SNR:," + eyesignal.VerticalEyeMeas.SNR.ToString("##0.####"));

                sw.WriteLine("Horizontal Measurements");
                sw.WriteLine("Horizontal Left:," + eyesignal.HorizontalEyeMeas.HorizontalLeft.ToString("##0.####"));
                sw.WriteLine("Horizontal Mid:," + eyesignal.HorizontalEyeMeas.HorizontalMid.ToString("##0.####"));
                sw.WriteLine("Horizontal Right:," + eyesignal.HorizontalEyeMeas.HorizontalRight.ToString("##0.####"));
                sw.WriteLine("HalfBitPeriod:," + eyesignal.HorizontalEyeMeas.HalfBitPeriod.ToString("##0.####"));
                sw.WriteLine("Eye Width:," + (4000 * eyesignal.HorizontalEyeMeas.HalfEyeWidth).ToString("##0.####"));
                sw.WriteLine("Fclk:," + eyesignal.HorizontalEyeMeas.Fclk.ToString("##0.####"));
            }

            File.Copy(FWAppObj.FWHost.DirSignalPath + Filename + "_EYE.jpg", directoryname + "//" + Filename + "_EYE.jpg",true);
            File.Copy(Filepath, directoryname + "\\" + Filename + "_RawData.csv",true);
        }
    }
}

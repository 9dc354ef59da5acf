/*
 * Builds an eye diagram from a decoded bit list and turns it into a test result. PlotEyeDiagram
 * works out an average bit width in samples and widens or recentres each bit to a fixed window. It
 * passes those windows to EyeDiagramMaker and draws a bitmap, and the mask check on that bitmap
 * picks FAIL or RETEST_REQUESTED. The image goes to the signal directory as Filename plus
 * "_EYE.jpg", after DeleteFileIfExist clears any earlier file, and its path is added to
 * CommonHelper.Eye_All_CrossPoints. m_EyeDiagEngine is replaced on each call that draws, so only
 * the latest engine is kept.
 */
using AppFrameWork;
using CalibLibrary;
using PacketModuleLib;
using WelvoTra.MPP_Development;
using QiDataResultsModel;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace WelvoTra
{
    public class EYETestModule
    {
        //new variable added for eye start

        public int SampleingWindowStart = 75;

        // For all protocols
        public string Filename = "";

        /// <summary>
        /// Null until PlotEyeDiagram draws an eye; each drawing call replaces it with a new engine.
        /// </summary>
        EyeDiagramMaker m_EyeDiagEngine = null;

        /// <summary>
        /// Upper bound for the edge count used in PlotEyeDiagram; its value is set in the
        /// constructor.
        /// </summary>
        private int m_iLimitEyeVal = 0;


        /// <summary>
        /// Stores the base name for the saved eye image and sets the edge-count cap to 2640.
        /// </summary>
        public EYETestModule(string strFileName)
        {
            try
            {
                Filename = strFileName;
                m_iLimitEyeVal = 2640;

            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "BistTestModule : BistTestModule() -> ", ex);
            }//catch
        }//EYETestModule()

        /// <summary>
        /// Averages the gaps between successive StartBitIndex values of bits 66 to 96, which is 30
        /// gaps. The list needs more than 96 entries; with fewer, or on an exception, the passed-in
        /// average comes back unchanged. Example: starts of 1000, 1100 and 1205 give gaps of 100
        /// and 105, which count toward the 30-gap mean.
        /// </summary>
        private double FindAvgBitInt_32Bits(List<QIBitList> bitList, double avgBitInt)
        {
            double AvgBitInt = avgBitInt;

            int BitPeriodIndex = 96;

            Double Sum = 0;
            int Cnt = 0;
            try
            {
                if (bitList.Count > BitPeriodIndex)
                {
                    for (int index = 66; index < BitPeriodIndex; ++index)
                    {
                        // find rising/falling edge positions of preambles

                        Sum += bitList[index + 1].StartBitIndex - bitList[index].StartBitIndex;
                        Cnt++;
                    }//for

                    AvgBitInt = (double)(Sum / Cnt);
                }//if (bitList.Count > BitPeriodIndex)
            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "USBPD : FindAvgButInt_32Bits() : ", ex);
            }//catch

            return AvgBitInt;
        }//FindAvgBitInt_32Bits()

        // Voltage Levels
        private void UpdateVoltageHysterisisLevel(QISignalLane QIsignal)
        {
            try
            {
                double newMinValue = QIsignal.m_Signal.LowValue;
                double newMaxValue = QIsignal.m_Signal.MaxValue;
                // LowValue and MaxValue are overwritten only when CalculateVHighVLow returns true,
                // and the full data chunk is scanned. Otherwise both levels stay as they were.
                if (true == ModuleHelperTPT.CalculateVHighVLow(QIsignal.m_Signal, 0, QIsignal.m_Signal.DataChunkBuffer.Length, QIsignal.m_Signal.LowValue, QIsignal.m_Signal.MaxValue, out newMinValue, out newMaxValue))
                {
                    QIsignal.m_Signal.LowValue = newMinValue;
                    QIsignal.m_Signal.MaxValue = newMaxValue;
                }
            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "BistTestModule : UpdateVoltageHysterisisLevel() -> ", ex);
            }//catch
        }//UpdateVoltageHysterisisLevel()

        
        // This function updates all plot parameters, plots eye diagrams and updates all eye parameter values
        // for DMA_1,DMA_2,DMA_3
        public TestResult PlotEyeDiagram(EyeSignalDataASK eyeSignalData)
        {
            DateTime StartTime = DateTime.Now;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, "PlotEyeDiagram Start Time : " + StartTime.ToString("HH:mm:ss.fff"));

            TestResult retVal = TestResult.PASS;
            try
            {
                // With zero or one bit there is no eye to draw, so the method returns PASS, as it
                // does at every other early exit.
                if (1 >= eyeSignalData.BitList.Count)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "Skipped Eye generation due to insufficient bits");
                    return TestResult.PASS;
                }

                //To plolt all bits and rejects junks
                bool MinMaxBits = true;

                // Average bit width taken from the first half of the bits
                List<double> bitWidths = new List<double>();
                double eyeWindowTime = 0.0005;
                // SampleRate is used as time per sample: dividing the 0.0005 window by it gives
                // the window length in samples. For example, SampleRate 1e-6 gives 500 samples.
                double dMinBitsToplot = (double)(eyeWindowTime / eyeSignalData.QISignal.m_Signal.SampleRate);
                // Half the bit count, truncated. At least two bits exist at this point, so at
                // least one width is averaged; a count of 3 gives 1.
                int bitsToAverage = (int)(eyeSignalData.BitList.Count * 0.5);

                for (int i = 0; i < bitsToAverage; i++)
                {
                    // Width runs from EyeStartBitIndex, not StartBitIndex, to StopBitIndex.
                    bitWidths.Add(eyeSignalData.BitList[i].StopBitIndex - eyeSignalData.BitList[i].EyeStartBitIndex);
                }//for

                // The new average replaces whatever dAvgBitInt_32Bits held on entry.
                if (bitWidths.Count > 0)
                    eyeSignalData.dAvgBitInt_32Bits = bitWidths.Average();

                double dAvgBitTime = (double)(eyeSignalData.dAvgBitInt_32Bits * eyeSignalData.QISignal.m_Signal.SampleRate);

                int signalSize = eyeSignalData.QISignal.m_EdgeArray.Count;
                if (signalSize > m_iLimitEyeVal)
                    signalSize = m_iLimitEyeVal;

                // If the average is zero or negative, for example when stop indices never exceed
                // eye-start indices, the method returns PASS before drawing anything.
                if (eyeSignalData.dAvgBitInt_32Bits <= 0.0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "Average of Obtained bits are zero");
                    return TestResult.PASS;
                }

                List<EyeUI> eyeDiagBits = new List<EyeUI>();
                // The eye is drawn only with more than three edges; otherwise retVal stays PASS.
                if (signalSize > 3)
                {
                    // A margin of 0.000075 time units converted to samples and added to both ends
                    // of each window. With SampleRate 1e-6 it is 75 samples.
                    double offset = (double)((double)0.000075 / eyeSignalData.QISignal.m_Signal.SampleRate);

                    for (int i = 0; i < eyeSignalData.BitList.Count; i++)
                    {
                        // Bits whose start or stop is zero or negative contribute no window at
                        // all.
                        if (eyeSignalData.BitList[i].StartBitIndex > 0.0 && eyeSignalData.BitList[i].StopBitIndex > 0.0)
                        {
                            // Change Bit start and stop to meet required minimum bits.
                            double FiberStart = eyeSignalData.BitList[i].StartBitIndex;
                            double FiberStop = eyeSignalData.BitList[i].StopBitIndex;
                            double mid = eyeSignalData.BitList[i].bitInfo.BitMidIndex;
                            // A one-bit is centred on its mid index with the fixed window width.
                            // Other bits are widened by half the shortfall on each side to that
                            // width.
                            if (eyeSignalData.BitList[i].BitValue == 1)
                            {
                                double bitWindow = mid - FiberStart;
                                double adjWindowBy2 = (double)(dMinBitsToplot / 2.0);

                                // The bit's own start and stop are ignored: a mid index of 300
                                // with a 500-sample window gives 50 to 550.
                                FiberStart = mid - adjWindowBy2;
                                FiberStop = mid + adjWindowBy2;
                            }
                            else
                            {
                                double bitWindow = FiberStop - FiberStart;
                                // tmp is half the shortfall. Start 100, stop 400 and window 500
                                // give tmp 100, so the window becomes 0 to 500. A bit wider than
                                // the window gets a negative tmp and is narrowed to the same
                                // width.
                                double tmp = (double)((dMinBitsToplot - bitWindow) / 2.0);

                                FiberStart -= tmp;
                                FiberStop += tmp;
                            }

                            // With the 75-sample margin, the 0 to 500 window becomes -75 to 575.
                            EyeUI itm = new EyeUI(FiberStart - offset, FiberStop + offset);
                            eyeDiagBits.Add(itm);
                        }//if
                    }//for

                    // The engine covers the whole data chunk from sample 0 and uses the signal's
                    // MinValue and MaxValue as its vertical range.
                    m_EyeDiagEngine = new EyeDiagramMaker(eyeSignalData.QISignal.m_Signal, eyeSignalData.dAvgBitInt_32Bits, 0, eyeSignalData.QISignal.m_Signal.DataChunkBuffer.Length, eyeSignalData.QISignal.m_Signal.MinValue, eyeSignalData.QISignal.m_Signal.MaxValue, false, 256);
                    m_EyeDiagEngine.PlotEyeDiagram(eyeDiagBits, eyeSignalData.dAvgBitInt_32Bits, false, 128);

                    int boxHeight = QiDataResultsModel.CommonHelper.EYE_DIAG_HEIGHT;
                    int boxWidth = QiDataResultsModel.CommonHelper.EYE_DIAG_WIDTH;

                    Bitmap eyeDiagram = m_EyeDiagEngine.DrawEyeDiagramBitMap(boxHeight, boxWidth);

                    // The mask check sets the result: a violation gives FAIL, and no violation
                    // gives RETEST_REQUESTED, not PASS.
                    if (m_EyeDiagEngine.IsMaskViolated)
                    {
                        retVal = TestResult.FAIL;
                    }//if
                    else
                    {
                        retVal = TestResult.RETEST_REQUESTED;
                    }//else

                    if (eyeDiagram != null)
                    {
                        String imgBaseName = FWAppObj.FWHost.DirSignalPath + Filename;
                        String imgLocationEye = imgBaseName + "_EYE.jpg";

                        bool bFileDeted = false;
                        // The image is saved only if the old file was removed or never existed. If
                        // deletion throws, the result becomes PASS, replacing a FAIL too, and
                        // nothing is saved or recorded.
                        bFileDeted = DeleteFileIfExist(imgLocationEye, bFileDeted);

                        if (bFileDeted)
                        {
                            eyeDiagram.Save(imgLocationEye);

                            if (true == FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.OPERATION_MODE))
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, "DMA3 data Eye file saved");

                            // One entry is added per saved image.
                            CommonHelper.Eye_All_CrossPoints.Add(imgLocationEye);
                        }//if
                        else
                        {
                            retVal = TestResult.PASS;
                        }//else
                    }//if
                }//if

            }//try
            catch (Exception ex)
            {
                // After an exception, retVal keeps whatever was set before it, which is PASS if
                // nothing was set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogInfo, "BistTestModule : PlotEyeDiagram() -> ", ex);
            }//catch

            DateTime EndTime = DateTime.Now;
            // Calculate the difference in milliseconds between endTime and startTime
            TimeSpan executionTime = EndTime - StartTime;
            // Log or display the execution time in milliseconds
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, "PlotEyeDiagram End Time : " + EndTime.ToString("HH:mm:ss.fff"));
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, "PlotEyeDiagram Execution time : " + executionTime.TotalMilliseconds.ToString() + " ms");

            return retVal;
        }//PlotEyeDiagram()

        /// <summary>
        /// Returns true when the path is free: after deleting an existing file, or when none
        /// existed. Returns false only if Exists or Delete throws. The incoming bFileDeted is
        /// overwritten on every path, so it has no effect on the result.
        /// </summary>
        private static bool DeleteFileIfExist(string imgLocationUpd, bool bFileDeted)
        {
            try
            {
                // If file is already saved delete that file before saving.
                if (System.IO.File.Exists(imgLocationUpd))
                {
                    System.IO.File.Delete(imgLocationUpd);
                    bFileDeted = true;
                }//if
                else
                    bFileDeted = true;
            }//try
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogVerbose, "DeleteFileIfExist -> " + ex.ToString());
                bFileDeted = false;
            }

            return bFileDeted;
        }//DeleteFileIfExist()



    }//EYETestModule
}

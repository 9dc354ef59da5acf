/*
 * Turns a decoded FSK signal into an eye-diagram image and a result code. PlotFSKEyeDiagram widens
 * each bit in the signal's bit list by a quarter of the bit interval on both sides. It hands those
 * windows to an EyeDiagramMaker built over the whole sample buffer, draws a bitmap at the shared
 * CommonHelper size and saves it as a JPEG under the host's signal folder, first removing any
 * earlier copy through DeleteFileIfExist. The image name comes from the Filename given to the
 * constructor, and failures are logged to the host debug logger rather than thrown.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Drawing;
using QiDataResultsModel;
using TelroTra;

namespace QiDataModelTPR
{
    public class EYETestModule
    {
        public int SampleingWindowStart = 75; //in %age of signal length
        public string Filename = "";

        /// <summary>
        /// Replaced with a new engine on every plot call that finds more than three edges.
        /// </summary>
        private EyeDiagramMaker m_EyeDiagEngine = null;
        private Int32 m_iLimitEyeVal = 0;

        public EYETestModule(string strFileName)
        {
            try
            {
                this.Filename = strFileName;
                // Caps the edge count read by PlotFSKEyeDiagram; the capped count is only compared
                // against three, so the cap does not limit which bits are plotted.
                m_iLimitEyeVal = 2640;
            }
            catch (Exception exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warning, "BistTestModule : BistTestModule() -> ", exception);
            }
        }

        /// <summary>
        /// Averages the spacing between consecutive StartBitIndex values for bits 66 through 96 (30
        /// intervals), but only when the list holds more than 96 bits; otherwise the passed-in
        /// average comes back unchanged. Example: start indices stepping by 64 give BitSum 1920
        /// over 30 intervals, returning 64.
        /// </summary>
        private double FindAvgBitInt_32Bits(List<QIBitList> bitList, double avgBitInt)
        {
            double ret = avgBitInt;
            int iFixedBits = 96;
            double BitSum = 0;
            int iCount = 0;

            try
            {
                if (bitList.Count > iFixedBits)
                {
                    for (int i = 66; i < iFixedBits; i++)
                    {
                        BitSum = BitSum + (bitList[i + 1].StartBitIndex - bitList[i].StartBitIndex);
                        iCount++;
                    }

                    ret = BitSum / iCount;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warning, "USBPD : FindAvgButInt_32Bits() : ", ex);
            }

            return ret;
        }

        // changes upper and lower voltage level depending upon vmin/vmax deviation
        private void UpdateVoltageHysterisisLevel(QISignalLane QIsignal)
        {
            try
            {
                double low_value = QIsignal.m_Signal.LowValue;
                double high_value = QIsignal.m_Signal.MaxValue;

                // Seeds the helper with the current low and max levels over the full buffer; the
                // signal's levels are overwritten only when the helper reports success, so a
                // failed calculation leaves them as they were.
                if (ModuleHelperTPR.CalculateVHighVLow(QIsignal.m_Signal, 0, QIsignal.m_Signal.DataChunkBuffer.Length, low_value, high_value, out low_value, out high_value))
                {
                    QIsignal.m_Signal.LowValue = low_value;
                    QIsignal.m_Signal.MaxValue = high_value;
                }
            }
            catch (Exception exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warning, "BistTestModule : UpdateVoltageHysterisisLevel() -> ", exception);
            }
        }

        public TestResult PlotFSKEyeDiagram(EyeSignalDataFSK eyeSignalData, double HalfBitCycles)
        {
            TestResult tRetVal = TestResult.PASS;

            try
            {
                // Every later step reads the bit interval from this field, so the caller's
                // half-bit cycle count replaces whatever the signal data held.
                eyeSignalData.dAvgBitInt_32Bits = HalfBitCycles;

                int iNumEdges = eyeSignalData.QISignal.m_EdgeArray.Count;
                if (iNumEdges > m_iLimitEyeVal)
                    iNumEdges = m_iLimitEyeVal;

                List<EyeUI> edges = new List<EyeUI>();

                if (iNumEdges > 3)
                {
                    // With a value of 128 the delta is 32, so a bit spanning samples 1000 to 1128
                    // becomes the window 968 to 1160.
                    double delta = 0.25 * eyeSignalData.dAvgBitInt_32Bits;

                    for (int i = 0; i < eyeSignalData.BitList.Count; i++)
                    {
                        EyeUI QiEdgeMarkerRising = new EyeUI(eyeSignalData.BitList[i].StartBitIndex - delta, eyeSignalData.BitList[i].StopBitIndex + delta);
                        edges.Add(QiEdgeMarkerRising);
                    }

                    m_EyeDiagEngine = new EyeDiagramMaker(eyeSignalData.QISignal.m_Signal, eyeSignalData.dAvgBitInt_32Bits, 0.0, eyeSignalData.QISignal.m_Signal.DataChunkBuffer.Length, eyeSignalData.QISignal.m_Signal.MinValue, eyeSignalData.QISignal.m_Signal.MaxValue, true, HalfBitCycles);
                    m_EyeDiagEngine.PlotEyeDiagram(edges, eyeSignalData.dAvgBitInt_32Bits, true, HalfBitCycles);

                    int iEyeBitmapHeight = CommonHelper.EYE_DIAG_HEIGHT;
                    int iEyeBitmapWidth = CommonHelper.EYE_DIAG_WIDTH;

                    Bitmap bitmap = m_EyeDiagEngine.DrawEyeDiagramBitMap(iEyeBitmapHeight, iEyeBitmapWidth);

                    // A mask violation yields FwError and a clean mask yields NotTested. PASS
                    // comes back only when there are at most three edges, when an exception occurs
                    // before this point, or when the old image could not be removed.
                    if (m_EyeDiagEngine.IsMaskViolated == true)
                    {
                        tRetVal = TestResult.FwError;
                    }
                    else
                    {
                        tRetVal = TestResult.NotTested;
                    }

                    if (bitmap != null)
                    {
                        string str = FWAppObj.FWHost.DirSignalPath + Filename;
                        string imgLocationUpd = str + "_EYE.jpg";
                        bool bFileDeted = false;
                        // The new image is saved and added to Eye_All_CrossPoints only when the
                        // old file is gone; if deletion fails, nothing is written.
                        bFileDeted = DeleteFileIfExist(imgLocationUpd, bFileDeted);
                        if (bFileDeted == true)
                        {
                            bitmap.Save(imgLocationUpd);
                            CommonHelper.Eye_All_CrossPoints.Add(imgLocationUpd);
                        }
                        else
                        {
                            tRetVal = TestResult.PASS;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.warning, "BistTestModule : PlotEyeDiagram() -> ", exception);
            }

            return tRetVal;
        }

        /// <summary>
        /// Returns true when the file did not exist or was deleted, and false when the check or
        /// delete threw; every path overwrites the incoming flag, so its value has no effect on the
        /// result.
        /// </summary>
        private static bool DeleteFileIfExist(string imgLocationUpd, bool bFileDeted)
        {

            try
            {
                if (System.IO.File.Exists(imgLocationUpd))
                {
                    System.IO.File.Delete(imgLocationUpd);
                    bFileDeted = true;
                }
                else
                    bFileDeted = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.error, "DeleteFileIfExist -> " + ex.ToString());
                bFileDeted = false;
            }

            return bFileDeted;
        }
    }
}

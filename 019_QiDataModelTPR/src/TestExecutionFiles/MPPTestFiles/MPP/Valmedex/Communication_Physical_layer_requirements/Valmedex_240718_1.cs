/*
 * Checks the FSK eye-diagram parameters of power-transmitter responses seen around MPP
 * negotiation. ExecuteTestcase captures nothing, so ValidateTest works only from helpers already
 * held in qIvalidationhelpers. ValidateTest finds the guaranteed-delivered negotiation phase and
 * the negotiation phase before it, then collects timed non-tester power packets from both, earlier
 * phase first. It turns them into FSK eye data for ValidateFSKParameters. That method keeps the
 * packets isAllowed accepts, rebuilds each as a signal lane and eye, and checks frequency, 1/μHI,
 * eye amplitude and SNR, plus timing spread for packet type 0xFF4600. It then requires exactly one
 * such packet overall and exactly one passing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using TelroTra;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Valmedex.Communication_Physical_layer_requirements
{
    public class Valmedex_240718_1 : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
        }


        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {

            bool iRV = false;

            return iRV;
        }

        /// <summary>
        /// Only the first helper is read. Exceptions are logged with no result item added, and with
        /// no helper at all the whole result becomes Aborted.
        /// </summary>
        public override bool ValidateTest()
        {
            bool rv = false;
            if (qIvalidationhelpers.Count > 0)
            {
                try
                {
                    // QITest0 is the only item from this group that is reported. Its text records
                    // which capture stage failed first, or that capture succeeded.
                    QITestResult QITest0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture MPP-ACK Response Pattern", 1);
                    QITestResult QITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture Other FSK Response Pattern", 2);
                    QITestResult QITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Capture Eye Diagram", 3);

                    QITestResult QITest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate Npass", 12);
                    // The guaranteed-delivered phase is looked up from index 0 and anchored on the
                    // MPP identification and configuration confirmation message. Null means no
                    // negotiation responses were captured.
                    QIPhaseControl gPhase_neq_ch1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Neg_PNegGuaranteedDelivered, 0, 0, MsgType.MPPIdentificationandConfigurationConfirmationMessage);
                    if (gPhase_neq_ch1 != null)
                    {
                        // mppReq stays as constructed unless a power packet follows a proprietary
                        // request, and its msgType becomes the type isAllowed accepts at position
                        // 0.
                        QIMsg mppReq = new QIMsg();
                        // Looks for the negotiation phase that comes before the
                        // guaranteed-delivered phase. Without it, the test is aborted as an
                        // uncaptured MPP-ACK response.
                        QIPhaseControl RecFODphase_posttenergy = ObjComm.obj_MPPhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, gPhase_neq_ch1.index);

                        if (RecFODphase_posttenergy != null)
                        {
                            // Each tuple holds the preceding request's stop time (or 0), the
                            // packet's start and stop times, and its type. The earlier phase is
                            // added first, so position 0 in ValidateFSKParameters is that phase's
                            // first non-tester power packet.
                            List<(double, double, double, MsgType)> AllPowPackets = new List<(double, double, double, MsgType)>();
                            // Starting at 1 keeps index-1 valid. A power packet at position 0 of a
                            // phase is never collected.
                            for (int index = 1; index < RecFODphase_posttenergy.qIMsgs.Count; index++)
                            {
                                if (RecFODphase_posttenergy.qIMsgs[index].msgCategory == MsgCategory.PowerPacket && !RecFODphase_posttenergy.qIMsgs[index].IsTesterMsg)
                                {
                                    double dStartTime = 0;
                                    // The request time is taken only when the previous message is
                                    // a PolReq; otherwise the first tuple field stays 0.
                                    if (RecFODphase_posttenergy.qIMsgs[index - 1].msgCategory == MsgCategory.PolReq)
                                        dStartTime = RecFODphase_posttenergy.qIMsgs[index - 1].dStopTime;

                                    AllPowPackets.Add((dStartTime, RecFODphase_posttenergy.qIMsgs[index].dStartTime, RecFODphase_posttenergy.qIMsgs[index].dStopTime, RecFODphase_posttenergy.qIMsgs[index].msgType));
                                    // Each power packet after a proprietary request overwrites
                                    // mppReq, so the last one found wins.
                                    if (RecFODphase_posttenergy.qIMsgs[index - 1].msgType == MsgType.PropRequestMessage)
                                        mppReq = ObjComm.obj_MPPhelper.getPTXResponsePattern(RecFODphase_posttenergy.qIMsgs, RecFODphase_posttenergy.qIMsgs[index - 1], MsgType.Other);
                                }
                            }

                            for (int index = 1; index < gPhase_neq_ch1.qIMsgs.Count; index++)
                            {
                                if (gPhase_neq_ch1.qIMsgs[index].msgCategory == MsgCategory.PowerPacket && !gPhase_neq_ch1.qIMsgs[index].IsTesterMsg)
                                {
                                    double dStartTime = 0;
                                    if (gPhase_neq_ch1.qIMsgs[index - 1].msgCategory == MsgCategory.PolReq)
                                        dStartTime = gPhase_neq_ch1.qIMsgs[index - 1].dStopTime;

                                    AllPowPackets.Add((dStartTime, gPhase_neq_ch1.qIMsgs[index].dStartTime,
                                          gPhase_neq_ch1.qIMsgs[index].dStopTime, gPhase_neq_ch1.qIMsgs[index].msgType));
                                }
                            }
                            List<FSKEyeData> FSKEyeDatavalues = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("", AllPowPackets);
                            string TestShort = EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum);
                            // Any eye data at all makes QITest0 pass. Whether the responses are
                            // good is decided inside ValidateFSKParameters.
                            if (FSKEyeDatavalues.Count > 0)
                            {
                                QITest0.UpdateTestResult(TestResult.PASS);
                                QITest0.UpdateTestDesc(string.Format("Captured MPP-ACK Response"));
                                testCase.TestResultObject.AddTest(QITest0);
                                this.ValidateFSKParameters(FSKEyeDatavalues, TestShort, mppReq.msgType);
                            }
                            else
                            {
                                QITest0.UpdateTestResult(TestResult.Aborted);
                                QITest0.UpdateTestDesc(string.Format("Tester unable to capture FSK Responses"));
                                testCase.TestResultObject.AddTest(QITest0);
                            }
                        }
                        else
                        {
                            QITest0.UpdateTestResult(TestResult.Aborted);
                            QITest0.UpdateTestDesc(string.Format("Tester unable to capture MPP-ACK Response"));
                            testCase.TestResultObject.AddTest(QITest0);
                        }
                    }
                    else
                    {
                        QITest0.UpdateTestResult(TestResult.Aborted);
                        QITest0.UpdateTestDesc(string.Format("Tester unable to capture Neg Phase Responses"));
                        testCase.TestResultObject.AddTest(QITest0);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun");
            }
            return rv;
        }

        /// <summary>
        /// ValidateTest does all the work here and does not call this method.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            return false;
        }

        /// <summary>
        /// Position 0 is accepted when its type matches the configuration response type and that
        /// type is not Other. Packet type 0xFF4600 is accepted at any position. For example, a
        /// matching type at position 2 is rejected unless it is 0xFF4600.
        /// </summary>
        private bool isAllowed(MsgType packetype, int index, MsgType config_responseType)
        {
          
            if (index == 0 && config_responseType != MsgType.Other)
            {
                if (packetype == config_responseType)
                    return true;
            }

            if ((int)packetype == 0xFF4600)
                return true;

            return false;

        }
        private void ValidateFSKParameters(List<FSKEyeData> idata, string tesenum, MsgType config_response)
        {
            // Declared before the try so the catch can mark whichever item was current at the
            // failure as Aborted.
            QITestResult QITest3_neg_ch1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate FSK parameters", 4);
            try
            {
                int count_npass = 0;
                QITestResult QITest5_neg_ch1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ntotal", 5);
                QITestResult QITest4_neg_ch1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Npass", 6);

                // The debug configuration flag turns on CSV dumps of each packet's time periods.
                bool debug = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.Domino_DebugModeOn);
                // ntotal counts every accepted 0xFF4600 packet, even one whose eye could not be
                // built. count_npass counts only those that end with PASS.
                int ntotal = 0;
                for (int index = 0; index < idata.Count; index++)
                {
                    if (isAllowed(idata[index].PacketType, index, config_response))
                    {
                        if ((int)idata[index].PacketType == 0xFF4600)
                            ntotal++;

                        QITest3_neg_ch1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Evaluate " + EnumHelper.GetEnumDescription(idata[index].PacketType) + " message", 4);

                        #region Fetch TimePeriods and update to the tester
                        FSKEyeData logvalue_neg_ch1 = idata[index];
                        if (debug)
                        {
                            // Files are named by test short name and the packet's position in
                            // idata plus one. Rejected packets still use up positions, so numbers
                            // can skip. File errors are swallowed so a dump never stops
                            // validation.
                            string path = FWAppObj.FWHost.AppDataFolder + @"SignalFiles\" + "QiSignalCapture_" + tesenum + string.Format("_{0}.csv", index + 1);
                            try
                            {
                                if (File.Exists(path))
                                {
                                    try
                                    {
                                        File.Delete(path);
                                    }
                                    catch
                                    {
                                    }
                                }
                                using (StreamWriter outputFile = new StreamWriter(path))
                                {
                                    // The file holds a scaled timeticks header line, then one time
                                    // period per line.
                                    string contents = (logvalue_neg_ch1.timeticks * 10E-9) + "\n";
                                    contents += string.Join("\n", logvalue_neg_ch1.Timeperiods);
                                    outputFile.WriteLine(contents);
                                }
                            }
                            catch (Exception) { }
                        }
                        // The lane uses the packet's time periods as samples, with the largest and
                        // smallest period as its value range. Edge crossings are computed over the
                        // whole record, and the chunk bounds are set again afterwards so the lane
                        // still spans the full record.
                        QISignalLane signalLane_neg_ch1 = new QISignalLane();
                        signalLane_neg_ch1.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                        signalLane_neg_ch1.m_Signal.DataChunkBuffer = logvalue_neg_ch1.Timeperiods.ToArray();
                        signalLane_neg_ch1.m_Signal.MaxValue = logvalue_neg_ch1.MaxTimeperiod;
                        signalLane_neg_ch1.m_Signal.MinValue = logvalue_neg_ch1.MinTimeperiod;
                        signalLane_neg_ch1.m_Signal.RecordLength = logvalue_neg_ch1.Timeperiods.Count;
                        signalLane_neg_ch1.m_Signal.ChunkStartIndex = 0;
                        signalLane_neg_ch1.m_Signal.ChunkEndIndex = logvalue_neg_ch1.Timeperiods.Count;
                        signalLane_neg_ch1.UpdateEdgeCrossings(signalLane_neg_ch1.m_Signal.MaxValue, signalLane_neg_ch1.m_Signal.MinValue, 0, signalLane_neg_ch1.m_Signal.RecordLength);
                        signalLane_neg_ch1.m_Signal.ChunkStartIndex = 0;
                        signalLane_neg_ch1.m_Signal.ChunkEndIndex = logvalue_neg_ch1.Timeperiods.Count;
                        // The cycle mode as an integer drives the eye construction and horizontal
                        // measurements. The value 512 also picks the wider half-bit limits below.
                        int parameterValue = (int)logvalue_neg_ch1.FSKCycleMode;
                        #endregion
                        var eyesignal = new EyeSignalDataFSK(signalLane_neg_ch1, parameterValue);
                        // With fewer than 7 bits, the packet is reported Aborted with the bit
                        // count and gets no eye measurements.
                        if (eyesignal.BitList.Count >= 7)
                        {
                            // Vmid is the midpoint of the period range. For example, min 7800 and
                            // max 7950 give a range of 150, half 75 and Vmid 7875.
                            double top限 = (signalLane_neg_ch1.m_Signal.MaxValue - signalLane_neg_ch1.m_Signal.MinValue);
                            double Risecut = top限 / 2.0;
                            double Vmid = signalLane_neg_ch1.m_Signal.MinValue + Risecut;

                            #region FSK Measurements

                            // Samples are split at Vmid into high and low lists for the vertical
                            // measurements and into left, right and T1/T2 lists for the horizontal
                            // ones.
                            eyesignal.Get_SHi_SLo_FSK(Vmid, out List<double> lstHi, out List<double> lstLow);
                            eyesignal.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(Vmid, lstHi, lstLow);

                            eyesignal.Get_SLeft_SRight_FSK(Vmid, out List<double> lstSleft, out List<double> lstSRight, out List<double> yHHT1T2InPs);
                            eyesignal.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(parameterValue, Vmid, lstSleft, lstSRight, yHHT1T2InPs);

                            // The plot uses the same short-name and position suffix as the debug
                            // CSV.
                            EYETestModule eyetest = new EYETestModule(tesenum + string.Format("_{0}", index + 1));
                            eyetest.PlotFSKEyeDiagram(eyesignal, parameterValue);


                            // Every limit check below writes a description and a result to this
                            // same item. The verdict read after them depends on how QITestResult
                            // combines successive updates.
                            double val = eyesignal.VerticalEyeMeas.fop;
                            QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged Frequency is {0}kHz, Limits : 127.5kHz ≤ fop ≤ 128.5kHz", val));
                            if (val >= 127.5 && val <= 128.5)
                                QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                            else
                                QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                            // Inverts μHI and scales it by 10^6, rounded to two decimals. A μHI of
                            // 7970 gives 125.47, which is inside 125.2 to 125.7.
                            double val1 = Math.Round(1 / eyesignal.VerticalEyeMeas.uHi * 1000000, 2);
                            QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged 1/µhi is {0}kHz , Limits : 125.2kHz ≤ (1/μHI) ≤ 125.7kHz", val1));
                            if (val1 >= 125.2 && val1 <= 125.7)
                                QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                            else
                                QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                            double val2 = eyesignal.VerticalEyeMeas.EyeAmplitude;
                            QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged (µhi-µlo) is {0}ns, Limits : 139ns ≤ (μHI-μLO) ≤ 153ns", val2));
                            if (val2 >= 139 && val2 <= 153)
                                QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                            else
                                QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                            double val3 = eyesignal.VerticalEyeMeas.SNR;
                            QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged SNR is {0} dB, Limits : ≥ 20 dB", val3));
                            if (val3 >= 20)
                                QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                            else
                                QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                            // The half-bit and σ checks apply only to 0xFF4600 packets.
                            if ((int)idata[index].PacketType == 0xFF4600)
                            {
                                // Cycle mode 512 needs a half-bit period of 254 to 258. Any other
                                // mode needs 63 to 65.
                                double val4 = Math.Round(eyesignal.HorizontalEyeMeas.HalfBitPeriod,2);
                                if (parameterValue == 512)
                                {
                                    QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, Limits : 254 cycles ≤ (μt2 - μ1) ≤ 258 cycles", val4));
                                    if (val4 >= 254 && val4 <= 258)
                                        QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);
                                }
                                else
                                {
                                    QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged µt2-µt1 is {0} cycles, Limits : 63 cycles ≤ (μt2 - μ1) ≤ 65 cycles", val4));
                                    if (val4 >= 63 && val4 <= 65)
                                        QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);
                                }
                                // A NaN spread is set to 0 before the limit test, so it counts as
                                // within the limit of 2.
                                double val5 = Math.Round(eyesignal.HorizontalEyeMeas.Sigmat1, 5);
                                QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged σt1 is {0} cycles, Limits : ≤ 2 Cycles", val5));
                                if (double.IsNaN(val5))
                                    val5 = 0;
                                if (val5 <= 2)
                                    QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                                double val6 = Math.Round(eyesignal.HorizontalEyeMeas.Sigmat2, 5);
                                if (double.IsNaN(val6))
                                    val6 = 0;
                                QITest3_neg_ch1.UpdateTestDesc(string.Format("Logged σt2 is {0} cycles, Limits : ≤ 2 Cycles", val6));
                                if (val6 <= 2)
                                    QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                                else
                                    QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);

                            }

                            // The combined verdict is restated with an MPPResponsePass line. Only
                            // a passing 0xFF4600 packet adds to count_npass.
                            if (QITest3_neg_ch1.TestResult == TestResult.PASS)
                            {
                                if ((int)idata[index].PacketType == 0xFF4600)
                                    count_npass++;
                                QITest3_neg_ch1.UpdateTestResult(TestResult.PASS);
                                QITest3_neg_ch1.UpdateTestDesc("MPPResponsePass = True");
                            }
                            else
                            {
                                QITest3_neg_ch1.UpdateTestResult(TestResult.FAIL);
                                QITest3_neg_ch1.UpdateTestDesc("MPPResponsePass = False");
                            }

                            #endregion
                        }
                        else
                        {
                            QITest3_neg_ch1.UpdateTestResult(TestResult.Aborted);
                            QITest3_neg_ch1.UpdateTestDesc(string.Format("Unable to Plot Eye diagram, less number of bits received, Received Count:{0}", eyesignal.BitList.Count));
                        }
                        testCase.TestResultObject.AddTest(QITest3_neg_ch1);
                    }
                }
                // Ntotal must be exactly 1, so zero or two accepted 0xFF4600 packets fail. If that
                // one packet's eye is aborted, Npass is 0 and its check fails too.
                if (ntotal == 1)
                    QITest5_neg_ch1.UpdateTestResult(TestResult.PASS);
                else
                    QITest5_neg_ch1.UpdateTestResult(TestResult.FAIL);

                QITest5_neg_ch1.UpdateTestDesc(string.Format("Ntotal Count: {0}, Limit [Ntotal = 1]", ntotal));
                testCase.TestResultObject.AddTest(QITest5_neg_ch1);

                if (count_npass == 1)
                    QITest4_neg_ch1.UpdateTestResult(TestResult.PASS);
                else
                    QITest4_neg_ch1.UpdateTestResult(TestResult.FAIL);

                QITest4_neg_ch1.UpdateTestDesc(string.Format("Npass Count: {0}, Limit [Npass = 1]", count_npass));
                testCase.TestResultObject.AddTest(QITest4_neg_ch1);

            }
            catch (Exception ex)
            {
                // An exception here leaves the Ntotal and Npass items unreported if it happens
                // before they are added.
                QITest3_neg_ch1.UpdateTestResult(TestResult.Aborted);
                QITest3_neg_ch1.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                testCase.TestResultObject.AddTest(QITest3_neg_ch1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateFSKParameters()" + ex?.ToString());
               
            }
        }



    }
}

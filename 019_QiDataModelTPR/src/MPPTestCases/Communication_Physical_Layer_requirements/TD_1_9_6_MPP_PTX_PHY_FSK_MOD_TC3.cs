/*
 * Runs an MPP power-transfer test on the low-power coil, then grades the FSK response patterns the
 * transmitter sends back using eye-diagram measurements. ExecuteTestcase starts the tester service
 * and test case 7, applies power and load, waits for messages, and stores the capture as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest must run afterwards because it reads
 * element 0 of that list. It finds the negative-phase response in power transfer and the
 * configuration phase before it, turns each transmitter response in both into a time window, and
 * gets eye data for those windows from the stream service. ValidateFSKParameters measures each
 * window, records one result per packet, and adds the Ntotal and Npass summaries.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using QiDataModelTPR.MPPTestCases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// <summary>
    /// Driven through iTestCase. The caller must set testCase before either method runs, because
    /// both dereference it for TestId and TestResultObject.
    /// </summary>
    public class TD_1_9_6_MPP_PTX_PHY_FSK_MOD_TC3 : QiDataModelTPR.iTestCase
    {
        /// <summary>
        /// Set in the constructor from GetTesterCommCfgObject(false) and replaceable through
        /// ObjComm; every hardware call and message search goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which uses only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_9_6_MPP_PTX_PHY_FSK_MOD_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;

            //Starting User interaction Support service on a new thread Instance
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test drives no hardware and adds no helper. If nothing was added
            // earlier, ValidateTest's read of element 0 throws, and its catch logs the exception.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType phaseCoil = BRIVATRADevice.Low;
                // Test case number 7 in the power-transfer phase. This call differs from
                // TD_1_9_7's only in that number and the last flag.
                ObjComm.startTestCase_MPP(7, phaseCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0,
          false, false);

                //StartPower tx
                ObjComm.Pol_UserInteractions(TestAction.Start_TestCase, CoilType.LowPowerCoil, true, true, false);
                //Load tx
                ObjComm.Pol_UserInteractions(TestAction.Apply_Loading, phaseCoil, true, true, false);

                //wait for messages 
                int num = ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The messages gathered by the wait are tagged with the ValiDate_Rxsignal subtest
                // and the same coil value used to start the test.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.ValiDate_Rxsignal, BRIVATRADevice.Low));
            }

            // Runs whether or not the test was selected, so it always pairs with Start_Service
            // above.
            ObjComm.Stop_Service(testCase.TestId, null);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            try
            {
                // mainTest is the summary entry this method records. It passes when any eye data
                // was captured; otherwise it is NotCompleted, and its description names the step
                // that found nothing.
                var mainTest = new QITestResult("TD_1_9_6: Capture MPP-ACK Response Pattern", 1);
                QITestResult test1 = new QITestResult("TD_1_9_6: Capture Other FSK Response Pattern", 2);
                QITestResult test2 = new QITestResult("TD_1_9_6: Capture Eye Diagram", 3);
                QITestResult test3 = new QITestResult("TD_1_9_6: Evaluate Npass", 12);
                // A null result means no power-transfer phase with a NEG_PHASE_RES was found. That
                // is recorded as NotCompleted, not FAIL.
                var pktDetailsMPP = ObjComm.obj_MPPhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NEG_PHASE_RES, 0);
                if (pktDetailsMPP != null)
                {
                    // Searches for the identification and configuration phase before the index of
                    // the MPP phase just found.
                    var pktDetailsCfg = ObjComm.obj_MPPhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, pktDetailsMPP.index);
                    if (pktDetailsCfg != null)
                    {
                        // Each tuple is (window start, response start, response stop, message
                        // type). One is built per transmitter response.
                        var lstPacketsRanges = new List<(double,double,double, MsgType packType)>();
                        // The loop starts at 1 so message i-1 always exists, which means the first
                        // message of a phase is never taken as a response.
                        for (var i = 1; i < pktDetailsCfg.qIMsgs.Count; i++)
                        {
                            if (pktDetailsCfg.qIMsgs[i].msgCategory == MsgCategory.Response && !pktDetailsCfg.qIMsgs[i].IsTesterMsg)
                            {
                                // The window start stays 0 unless the message before is a Request,
                                // in which case it is the request's stop time. Example: a request
                                // stopping at 120.0 followed by a response from 125.0 to 140.0
                                // gives (120.0, 125.0, 140.0, type).
                                double start = 0;
                                if(pktDetailsCfg.qIMsgs[i-1].msgCategory == MsgCategory.Request)
                                {
                                    start = pktDetailsCfg.qIMsgs[i - 1].dStopTime;
                                }
                                lstPacketsRanges.Add((start,pktDetailsCfg.qIMsgs[i].dStartTime, pktDetailsCfg.qIMsgs[i].dStopTime, pktDetailsCfg.qIMsgs[i].msgType));
                            }
                        }

                        // Same extraction for the MPP phase. Its tuples are appended after the
                        // configuration ones, so the eye data index runs through configuration
                        // responses first.
                        for (var i = 1; i < pktDetailsMPP.qIMsgs.Count; i++)
                        {
                            if (pktDetailsMPP.qIMsgs[i].msgCategory == MsgCategory.Response && !pktDetailsMPP.qIMsgs[i].IsTesterMsg)
                            {
                                double start = 0;
                                if (pktDetailsMPP.qIMsgs[i - 1].msgCategory == MsgCategory.Request)
                                {
                                    start = pktDetailsMPP.qIMsgs[i - 1].dStopTime;
                                }
                                lstPacketsRanges.Add((start,pktDetailsMPP.qIMsgs[i].dStartTime, pktDetailsMPP.qIMsgs[i].dStopTime, pktDetailsMPP.qIMsgs[i].msgType));
                            }
                        }

                        // An empty returned list is treated below as nothing captured.
                        List<FSKEyeData> lstEyedata = m_ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("",lstPacketsRanges);
                        // The short name is used to name the CSV files and eye images written for
                        // each packet.
                        string strtestcase = EnumHelper.GetTestCaseShortNameFromEnum(testObj.TestCaseEnum);

                        // mainTest depends only on whether eye data exists; the per-packet
                        // verdicts go into their own entries inside ValidateFSKParameters.
                        if (lstEyedata.Count > 0)
                        {
                            mainTest.UpdateTestResult(TestResult.PASS);
                            mainTest.UpdateTestDesc($"Captured MPP-ACK Response");
                            testObj.TestResultObject.AddTest(mainTest);
                            ValidateFSKParameters(lstEyedata, strtestcase);

                        }
                        else
                        {
                            mainTest.UpdateTestResult(TestResult.NotCompleted);
                            mainTest.UpdateTestDesc($"Tester unable to capture FSK Responses");
                            testObj.TestResultObject.AddTest(mainTest);
                        }
                    }
                    else
                    {
                        mainTest.UpdateTestResult(TestResult.NotCompleted);
                        mainTest.UpdateTestDesc($"Tester unable to capture MPP-ACK Response");
                        testObj.TestResultObject.AddTest(mainTest);

                    }
                }
                else
                {
                    mainTest.UpdateTestResult(TestResult.NotCompleted);
                    mainTest.UpdateTestDesc($"Tester unable to capture Neg Phase Responses");
                    testObj.TestResultObject.AddTest(mainTest);
                }
            }
            catch (Exception ex)
            {
                // Any exception here, including the list index failing when no helper exists, is
                // only logged. In that case mainTest may never be added to the results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Current, $"{testCase.TestId} --> ValidateSubtest()" + ex);
            }

            return status;
        }




        /// <summary>
        /// Adds one entry per eye-data packet, then the Ntotal and Npass summaries, all to
        /// testObj's result object.
        /// </summary>
        private void ValidateFSKParameters(List<FSKEyeData> idata, string tesenum)
        {
            // Declared outside the try so the catch can mark whichever packet entry was being
            // evaluated as NotCompleted.
            QITestResult testresult = new QITestResult("TD_1_9_6: Evaluate FSK parameters", 4);
            try
            {
                // Counts packets whose final verdict after all limit checks is PASS, for
                // comparison with the Npass limit.
                int lnPassCount = 0;
                QITestResult maintesttotalcount = new QITestResult("TD_1_9_6: Verify Ntotal", 5);
                QITestResult maintesttestcount = new QITestResult("TD_1_9_6: Verify Npass", 6);

                // Writing signal CSV files is off unless the configuration item is set, since the
                // default passed is false.
                bool bisEvalEyeScreenShot = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.EnableScreenshotEvaluation, false);
                for (var i = 0; i < idata.Count; i++)
                {
                    testresult = new QITestResult($"TD_1_9_6: Evaluate {idata[i].PacketType} message", 4);

                    var firstSigData = idata[i];
                    if (bisEvalEyeScreenShot)
                    {
                        // Example: with the option on, the third packet (i = 2) is written to
                        // SignalFiles\QiSignalCapture_<short name>_3.csv under the app data
                        // folder.
                        string strfileFullPath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\" + $"QiSignalCapture_{tesenum}" + $"_{i + 1}.csv";

                        try
                        {
                            // A failed delete is ignored, and the surrounding catch swallows any
                            // write failure, so CSV output never stops the evaluation.
                            if (File.Exists(strfileFullPath))
                            {
                                try
                                {
                                    File.Delete(strfileFullPath);
                                }
                                catch { }
                            }
                            using (StreamWriter sw = new StreamWriter(strfileFullPath))
                            {
                                // The first line holds timeticks scaled by 1E-8, followed by one
                                // time period per line.
                                string strdata = (firstSigData.timeticks * 1E-8).ToString() + '\n';
                                strdata += string.Join("\n", firstSigData.Timeperiods);

                                sw.WriteLine(strdata);
                            }
                        }
                        catch (Exception)
                        {


                        }
                    }
                    // The packet's time periods become the samples of a signal whose max and min
                    // come from the eye data, and edges are detected over the full record.
                    QISignalLane qilane = new QISignalLane();

                    qilane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();


                    qilane.m_Signal.DataChunkBuffer = firstSigData.Timeperiods.ToArray();
                    qilane.m_Signal.MaxValue = firstSigData.MaxTimeperiod;
                    qilane.m_Signal.MinValue = firstSigData.MinTimeperiod;
                    qilane.m_Signal.RecordLength = firstSigData.Timeperiods.Count;
                    qilane.m_Signal.ChunkStartIndex = 0;
                    qilane.m_Signal.ChunkEndIndex = firstSigData.Timeperiods.Count;
                    qilane.UpdateEdgeCrossings(qilane.m_Signal.MaxValue, qilane.m_Signal.MinValue, 0, qilane.m_Signal.RecordLength);
                    // The chunk bounds are set to the full record again before the eye object is
                    // built from the lane.
                    qilane.m_Signal.ChunkStartIndex = 0;
                    qilane.m_Signal.ChunkEndIndex = firstSigData.Timeperiods.Count;

                    // The integer cycle mode selects the half-bit-period limits later on: 128 * 4
                    // (512) uses 254–258, and any other value uses 63–65.
                    var mode = (int)firstSigData.FSKCycleMode;
                    EyeSignalDataFSK qiEyeLane = new EyeSignalDataFSK(qilane, mode);

                    // At least 7 decoded bits are needed. Fewer bits give a NotCompleted entry
                    // that is never counted toward Npass.
                    if (qiEyeLane.BitList.Count >= 7)
                    {
                        // The threshold sits midway between max and min. Example: max 8.0 and min
                        // 7.6 give a half-span of 0.2 and a threshold of 7.8.
                        double AmpthresholdDisplay = (qilane.m_Signal.MaxValue - qilane.m_Signal.MinValue) / 2;
                        double AmpThreshold = qilane.m_Signal.MinValue + AmpthresholdDisplay;
                        qiEyeLane.Get_SHi_SLo_FSK(AmpThreshold, out List<double> lstSLo, out List<double> lstSHi);
                        qiEyeLane.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(AmpThreshold, lstSHi, lstSLo);

                        qiEyeLane.Get_SLeft_SRight_FSK(AmpThreshold, out List<double> lstSleft, out List<double> lstSRight, out List<double> lstT0);

                        qiEyeLane.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(mode, AmpThreshold, lstSleft, lstSRight, lstT0);
                        // The image name uses the same i + 1 suffix as the CSV, so files and plots
                        // for a packet match.
                        EYETestModule EyeImg = new EYETestModule($"{tesenum}" + $"_{i + 1}");
                        EyeImg.PlotFSKEyeDiagram(qiEyeLane, mode);



                        // Each limit check below calls UpdateTestResult on the same entry, and the
                        // entry's TestResult read after all the checks decides the pass count.
                        var fop = qiEyeLane.VerticalEyeMeas.fop;
                        testresult.UpdateTestDesc($"Logged Frequency is {fop}Khz, Limits : 127.5 ≤ fop ≤ 128.5");

                        if (fop >= 127.5 && fop <= 128.5)
                            testresult.UpdateTestResult(TestResult.PASS);
                        else
                            testresult.UpdateTestResult(TestResult.FAIL);

                        // The reciprocal of uHi is scaled by 1,000,000 and rounded to 2 places.
                        // Example: a uHi of 7968.13 gives 125.50, which is within limits.
                        var uhiByuLo = Math.Round(1 / qiEyeLane.VerticalEyeMeas.uHi * 1000000, 2);
                        testresult.UpdateTestDesc($"Logged 1/µhi is {uhiByuLo} , Limits : 125.2 ≤ (1/μHI) ≤ 125.7");

                        if (uhiByuLo >= 125.2 && uhiByuLo <= 125.7)
                            testresult.UpdateTestResult(TestResult.PASS);
                        else
                            testresult.UpdateTestResult(TestResult.FAIL);


                        var uhiByuLoMultiplied = qiEyeLane.VerticalEyeMeas.EyeAmplitude;
                        testresult.UpdateTestDesc($"Logged (µhi-µlo) is {uhiByuLoMultiplied}, Limits : 124 ≤ (μHI-μLO) ≤ 157");

                        if (uhiByuLoMultiplied >= 124 && uhiByuLoMultiplied <= 157)
                            testresult.UpdateTestResult(TestResult.PASS);
                        else
                            testresult.UpdateTestResult(TestResult.FAIL);

                        var snr = qiEyeLane.VerticalEyeMeas.SNR;
                        testresult.UpdateTestDesc($"Logged SNR is {snr}, Limits : ≥ 20");

                        if (snr >= 20)
                            testresult.UpdateTestResult(TestResult.PASS);
                        else
                            testresult.UpdateTestResult(TestResult.FAIL);

                        // The horizontal checks for half-bit period and timing spread run only for
                        // MPP_ACK packets; other response types are judged on the vertical checks
                        // alone.
                        if (idata[i].PacketType == MsgType.MPP_ACK)
                        {
                            var meast2ByMeast1 = Math.Round(qiEyeLane.HorizontalEyeMeas.HalfBitPeriod, 2);
                            if (mode == 128 * 4)
                            {
                                testresult.UpdateTestDesc($"Logged µt2-µt1 is {meast2ByMeast1}, Limits : 254 ≤ (μt2 - μ1) ≤ 258");

                                if (meast2ByMeast1 >= 254 && meast2ByMeast1 <= 258)
                                    testresult.UpdateTestResult(TestResult.PASS);
                                else
                                    testresult.UpdateTestResult(TestResult.FAIL);
                            }
                            else
                            {
                                testresult.UpdateTestDesc($"Logged µt2-µt1 is {meast2ByMeast1}, Limits : 63 ≤ (μt2 - μ1) ≤ 65");

                                if (meast2ByMeast1 >= 63 && meast2ByMeast1 <= 65)
                                    testresult.UpdateTestResult(TestResult.PASS);
                                else
                                    testresult.UpdateTestResult(TestResult.FAIL);
                            }


                            // The spread is expressed as a fraction of the bit period and rounded.
                            // A NaN ratio, such as 0 divided by 0, is replaced with 0 and so
                            // passes.
                            var sigmaByuHiuLo = Math.Round(qiEyeLane.HorizontalEyeMeas.Sigmat1 / (qiEyeLane.HorizontalEyeMeas.BitPeriod), 2);
                            testresult.UpdateTestDesc($"Logged σt1 is {sigmaByuHiuLo}, Limits : ≤ 2 Cycles");
                            if (double.IsNaN(sigmaByuHiuLo))
                                sigmaByuHiuLo = 0;

                            if (sigmaByuHiuLo <= 2)
                                testresult.UpdateTestResult(TestResult.PASS);
                            else
                                testresult.UpdateTestResult(TestResult.FAIL);

                            var SigmaByTau = Math.Round(qiEyeLane.HorizontalEyeMeas.Sigmat2 / qiEyeLane.HorizontalEyeMeas.BitPeriod, 2);
                            if (double.IsNaN(SigmaByTau))
                                SigmaByTau = 0;
                            testresult.UpdateTestDesc($"Logged σt2 is {SigmaByTau}, Limits : ≤ 2 Cycles");
                            if (SigmaByTau <= 2)
                                testresult.UpdateTestResult(TestResult.PASS);
                            else
                                testresult.UpdateTestResult(TestResult.FAIL);
                        }



                        // This is the single place a packet is counted toward Npass.
                        if (testresult.TestResult == TestResult.PASS)
                        {
                            lnPassCount++;
                            testresult.UpdateTestResult(TestResult.PASS);
                            testresult.UpdateTestDesc($"MPPResponsePass = True");
                        }
                        else
                        {
                            testresult.UpdateTestResult(TestResult.FAIL);
                            testresult.UpdateTestDesc($"MPPResponsePass = False");
                        }
                    }
                    else
                    {
                        testresult.UpdateTestResult(TestResult.NotCompleted);
                        testresult.UpdateTestDesc($"Unable to Plot Eye diagram, less number of bits received, Received Count:{qiEyeLane.BitList.Count}");
                    }

                    // Each packet adds exactly one entry, whether it passed, failed or could not
                    // be evaluated.
                    testObj.TestResultObject.AddTest(testresult);

                }

                //--------MainResult

                //Ntotal count must be greater than or equal to 2
                if (idata.Count >= 2)
                    maintesttotalcount.UpdateTestResult(TestResult.PASS);
                else
                    maintesttotalcount.UpdateTestResult(TestResult.FAIL);

                maintesttotalcount.UpdateTestDesc($"Ntotal Count: {idata.Count}, Limit [Ntotal ≥ 2]");
                testObj.TestResultObject.AddTest(maintesttotalcount);
                //-----------------------------

                //-------MainResult
                //Npass count must be greater than = Max (1, Floor(Ntotal*95%))
                var dbexpectedPassCount = Math.Max(Math.Floor(idata.Count * 0.95), 1);
                // Example: 10 packets give floor(9.5) = 9 required passes; 1 packet gives
                // floor(0.95) = 0, which is raised to 1.
                if (lnPassCount >= dbexpectedPassCount)
                    maintesttestcount.UpdateTestResult(TestResult.PASS);
                else
                    maintesttestcount.UpdateTestResult(TestResult.FAIL);

                maintesttestcount.UpdateTestDesc($"Npass Count: {lnPassCount}, Limit [Npass ≥ max( floor(Ntotal * 95%), 1 )]");
                testObj.TestResultObject.AddTest(maintesttestcount);
                //---------------------------
            }
            catch (Exception ex)
            {
                // Packets added before the exception keep their entries, and the summaries are
                // skipped.
                testresult.UpdateTestResult(TestResult.NotCompleted);
                testresult.UpdateTestDesc("Tester failed to evaluate FSK parameters");
                testObj.TestResultObject.AddTest(testresult);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Current, $"{testCase.TestId} --> ValidateFSKParameters()" + ex);
            }
        }
    }
}

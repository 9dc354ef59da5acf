/*
 * Runs an MPP FSK modulation test on a multimode coil and grades the downlink FSK signal of each
 * captured PTx response against frequency, eye-amplitude, SNR and, for MPP-ACK packets, timing
 * limits. ExecuteTestcase captures the message stream into qIvalidationhelpers, and ValidateTest
 * later reads entry 0 of that list, so the capture must run first. ValidateTest chooses between a
 * valmedex helper and ValidateTest_201. ValidateTest_201 locates the negotiation phase and the
 * identification/configuration phase before it, and gathers the timing window of every non-tester
 * downlink in both phases. It turns those windows into eye data and passes them to
 * ValidateFSKParameters. That method decodes each packet, applies the limits, and adds per-packet,
 * Ntotal and Npass results to the test's result object.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Valmedex.Communication_Physical_layer_requirements;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    public class MPP_PTX_PHY_FSK_MOD_TC3 : TCExecutionAbstract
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
            bool bResult = false;

            // Start_Service and Stop_Service bracket the run; Stop_Service is reached even when
            // the test case is not selected and nothing is captured.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType phasecoiltype = CoilType.multimodecoil;

                ObjComm.startTestCase_MPP(7, phasecoiltype, MPP_TestCase_Phase.MPP_Currentlimit_Phase, true,true);

                ObjComm.Pol_UserInteractions(TestAction.TryAigainIfFail);
                ObjComm.Pol_UserInteractions(TestAction.Ok, phasecoiltype);
                ObjComm.waitforvalidMsgs(10,180, ObjComm.iFWmsupdateCount);
                // The captured messages are stored as subtest 1 with the coil type;
                // ValidateTest_201 and ValidateFSKParameters read only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.SubTest_1,phasecoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }

        public override bool ValidateTest()
        {
            var bresult = false;
            // The valmedex branch is taken only when the dictionary exists, holds that key and the
            // entry is active; a null dictionary or missing key falls back to the default
            // validation.
            if (AppController.projectConfiguration.TesterConfigurationModel.valmedex!=null && AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex240719, out Notals valmedex) && valmedex.isActive)
            {
                bresult = ValidateTest_Valmedex_718();
            }
            else
                bresult = ValidateTest_201();

            return bresult;
        }

        public bool ValidateTest_Valmedex_718()
        {
            bool bresult;
            // The helper is handed this test's case object and captured data, and does the
            // validation in place of ValidateTest_201.
            Valmedex_240718_1 valmedexHelper_240718 = new Valmedex_240718_1() {testCase=this.testCase, qIvalidationhelpers = this.qIvalidationhelpers};
            bresult = valmedexHelper_240718.ValidateTest();
            // The helper's case object is copied back, so any results the helper recorded stay on
            // this test.
            testCase = valmedexHelper_240718.testCase;
            return bresult;
        }

        public bool ValidateTest_201()
        {
            var bResult = false; ;
            // An empty capture list means ExecuteTestcase stored nothing, so the whole test is
            // failed with a setup hint instead of being evaluated.
            if (qIvalidationhelpers.Count > 0)
            {
                try
                {
                    QITestResult CaptureMPPACKResp = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Capture MPP-ACK Response Pattern", (int)sectionID.capture);
                    QITestResult CaptureFSKResp = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Capture Other FSK Response Pattern", (int)sectionID.capture2);
                    QITestResult CaptureEyediagram = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Capture Eye Diagram", (int)sectionID.capture3);
                    QITestResult NPasscount = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Evaluate Npass", (int)sectionID.Npass);
                    // Finds the negotiation phase in which the negotiation config packet appears;
                    // when it is missing, only the MPP-ACK capture result is recorded, as FAIL.
                    QIPhaseControl qIPhase_NegPhasetemp = ObjComm.obj_MPPhelper.GetExpectedQIphase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.negconfigpacket);//sending neg config packet
                    if (qIPhase_NegPhasetemp != null)
                    {
                        var qimessage = new QIMsg();

                        // Looks for the identification/configuration phase that comes before the
                        // negotiation phase found above, using that phase's index as the reference
                        // point.
                        var qIPhase_PT128 = ObjComm.obj_MPPhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, qIPhase_NegPhasetemp.index);
                        if (qIPhase_PT128 != null)
                        {
                            List<(double dStart, double dMid, double dStop, MsgType pkttype)> eyemessages = new List<(double dStart, double dMid, double dStop, MsgType pkttype)>();
                            // The loop starts at 1 because each downlink looks back at the message
                            // before it. Only PRx-side downlinks (not tester messages) are kept.
                            // The window start is the stop time of a preceding Idle message,
                            // otherwise 0. For example, Idle stopping at 2.10 followed by a
                            // downlink from 2.12 to 2.30 gives (2.10, 2.12, 2.30, type).
                            for (int i = 1; i < qIPhase_PT128.qIMsgs.Count; i++)
                            {
                                if (qIPhase_PT128.qIMsgs[i].msgCategory == MsgCategory.Downlink && !qIPhase_PT128.qIMsgs[i].IsTesterMsg)
                                {
                                    double start = 0;
                                    if (qIPhase_PT128.qIMsgs[i - 1].msgCategory == MsgCategory.Idle)
                                        start = qIPhase_PT128.qIMsgs[i - 1].dStopTime;
                                    eyemessages.Add((start, qIPhase_PT128.qIMsgs[i].dStartTime, qIPhase_PT128.qIMsgs[i].dStopTime, qIPhase_PT128.qIMsgs[i].msgType));
                                }
                            }
                            // Same collection as above for the negotiation phase; entries are
                            // appended after the configuration phase ones, so the eye data keeps
                            // phase order.
                            for (int i = 1; i < qIPhase_NegPhasetemp.qIMsgs.Count; i++)
                            {
                                if (qIPhase_NegPhasetemp.qIMsgs[i].msgCategory == MsgCategory.Downlink && !qIPhase_NegPhasetemp.qIMsgs[i].IsTesterMsg)
                                {
                                    double start = 0;
                                    if (qIPhase_NegPhasetemp.qIMsgs[i - 1].msgCategory == MsgCategory.Idle)
                                        start = qIPhase_NegPhasetemp.qIMsgs[i - 1].dStopTime;
                                    eyemessages.Add((start, qIPhase_NegPhasetemp.qIMsgs[i].dStartTime, qIPhase_NegPhasetemp.qIMsgs[i].dStopTime, qIPhase_NegPhasetemp.qIMsgs[i].msgType));
                                }
                            }

                            // Converts the collected windows into FSK eye data, one entry per
                            // packet; an empty result fails the capture step and skips parameter
                            // evaluation.
                            var FSKEyeResponses = ObjComm.m_StrmSrv.FormatFSKEyeDataMPP("",eyemessages);
                            string szTestenum = EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum);
                            if (FSKEyeResponses.Count > 0)
                            {
                                CaptureMPPACKResp.UpdateTestResult(TestResult.PASS);
                                CaptureMPPACKResp.UpdateTestDesc($"Captured MPP-ACK Response");
                                testCase.TestResultObject.AddTest(CaptureMPPACKResp);
                                ValidateFSKParameters(FSKEyeResponses, szTestenum);
                            }
                            else
                            {
                                CaptureMPPACKResp.UpdateTestResult(TestResult.FAIL);
                                CaptureMPPACKResp.UpdateTestDesc($"Tester unable to capture FSK Responses");
                                testCase.TestResultObject.AddTest(CaptureMPPACKResp);
                            }
                        }
                        else
                        {
                            CaptureMPPACKResp.UpdateTestResult(TestResult.FAIL);
                            CaptureMPPACKResp.UpdateTestDesc($"Tester unable to capture MPP-ACK Response");
                            testCase.TestResultObject.AddTest(CaptureMPPACKResp);
                        }
                    }
                    else
                    {
                        CaptureMPPACKResp.UpdateTestResult(TestResult.FAIL);
                        CaptureMPPACKResp.UpdateTestDesc($"Tester unable to capture Neg Phase Responses");
                        testCase.TestResultObject.AddTest(CaptureMPPACKResp);
                    }
                }

                catch (Exception ex)
                {
                    // Any exception is only logged; results already added to the test result
                    // object stay in place.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateSubtest(){ex}");
                }
            }
            else
            {
                // Marks the whole test as failed because no capture is available to evaluate.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun");
            }
            return bResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }

        public void ValidateFSKParameters(List<FSKEyeData> idata,string tesenum)
        {
            // This initial result is only used if an exception occurs before the loop creates a
            // per-packet result.
            QITestResult  EvalFSKParams = new QITestResult(": Evaluate FSK parameters", (int)sectionID.CommPhysicalreq_9);
            try
            {
                int testpasscount = 0;

                QITestResult VerifyNtotalCount = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Ntotal", (int)sectionID.Ntotal);
                QITestResult VerifyNPass = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Npass", (int)sectionID.Npass2);
                #region EyeDiagramVal
                // The configuration switch decides whether each packet's raw time periods are also
                // written to a CSV file.
                bool IsWriteSignalData = FWAppObj.FWHost.ConfigurationFile.LoadCfgProperty(ConfigurationItem.WriteFSKSigData, false);
                // Selects captured messages that start after the first eye-data timestamp and
                // before the last one plus 0.01. It relies on idata being non-empty, which
                // ValidateTest_201 ensures by checking the count before calling. These messages
                // are used to map each packet result to a message of the same type.
                var NegQIMsgs = qIvalidationhelpers[0].qIMsgs.FindAll(x => x.dStartTime > idata.FirstOrDefault().dtimestamp && x.dStartTime < idata.LastOrDefault().dtimestamp + 0.01);

                for (int i = 0; i < idata.Count; i++)
                {
                    EvalFSKParams = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Evaluate {EnumHelper.GetEnumDescription(idata[i].PacketType, true)} message", (int)sectionID.CommPhysicalreq_9);

                    var tempFskData = idata[i];

                    // Find returns the first message of the packet's type, so repeated packets of
                    // one type all map to that same message.
                    var matchmessage = NegQIMsgs?.Find(x => x.msgType == tempFskData.PacketType);

                    //1.Read FSK time values
                    #region writedatatoavisrialfile

                    if (IsWriteSignalData)
                    {
                        // Each packet gets its own file numbered from 1. For example, short name
                        // "TC3" and i = 0 give "QiSignalCapture_TC3_1.csv". An existing file is
                        // deleted first, and all file errors are swallowed so logging never stops
                        // the evaluation.
                        string modefilepath = FWAppObj.FWHost.AppDataFolder + "SignalFiles\\QiSignalCapture_" + tesenum + string.Format("_{0}.csv", (i + 1));
                        try
                        {
                            if (System.IO.File.Exists(modefilepath))
                            {
                                try { System.IO.File.Delete(modefilepath); }
                                catch { }
                            }

                            using (StreamWriter stream1 = new StreamWriter(modefilepath))
                            {
                                string temp1 = tempFskData.timeticks * 10e-9 + "\n";
                                temp1 += string.Join("\n", tempFskData.Timeperiods);
                                stream1.WriteLine(temp1);
                            }
                        }
                        catch (Exception) { }
                    }

                    #endregion writedatatoavisrialfile

                    // Loads the packet's time periods into a signal object spanning the whole
                    // record, with its min and max as the signal range. Edge crossings are
                    // computed over the full record, and the chunk window is set to the full
                    // record again before decoding.
                    QISignalLane Lane = new QISignalLane();
                    Lane.m_Signal = FWAppObj.FWHost.SignalClassFactory.GetSignalObject();
                    Lane.m_Signal.DataChunkBuffer = tempFskData.Timeperiods.ToArray();
                    Lane.m_Signal.MaxValue = tempFskData.MaxTimeperiod;
                    Lane.m_Signal.MinValue = tempFskData.MinTimeperiod;
                    Lane.m_Signal.RecordLength = tempFskData.Timeperiods.Count;
                    Lane.m_Signal.ChunkStartIndex = 0;
                    Lane.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    Lane.UpdateEdgeCrossings(Lane.m_Signal.MaxValue, Lane.m_Signal.MinValue, 0, Lane.m_Signal.RecordLength);
                    Lane.m_Signal.ChunkStartIndex = 0;
                    Lane.m_Signal.ChunkEndIndex = tempFskData.Timeperiods.Count;
                    int FskCycleMode = (int)tempFskData.FSKCycleMode;

                    //2.Decode and update messages
                    EyeSignalDataFSK eyesigfsk = new EyeSignalDataFSK(Lane, FskCycleMode);

                    //3.Eyediagram measurements
                    if (eyesigfsk.BitList.Count >= 7)
                    {
                        // Fewer than seven decoded bits skips all eye measurements and fails the
                        // packet with the received bit count. The threshold is the midpoint
                        // between the minimum and maximum period values. For example, min 7600 and
                        // max 8000 give a half range of 200 and a threshold of 7800.
                        double halfrange = (Lane.m_Signal.MaxValue - Lane.m_Signal.MinValue) / 2;
                        double ueffper = Lane.m_Signal.MinValue + halfrange;

                        List<double> SHigh_fsk, SLow_fsk;

                        eyesigfsk.Get_SHi_SLo_FSK(ueffper, out SHigh_fsk, out SLow_fsk);

                        eyesigfsk.VerticalEyeMeas = new EyeVerticalMeasurementsFSK(ueffper, SHigh_fsk, SLow_fsk);

                        List<double> sleft0, sleft1, SLeft;

                        eyesigfsk.Get_SLeft_SRight_FSK(ueffper, out sleft0, out sleft1, out SLeft);

                        eyesigfsk.HorizontalEyeMeas = new EyeHorizontalMeasurementsFSK(FskCycleMode, ueffper, sleft0, sleft1, SLeft);

                        EYETestModule eyePlotter = new EYETestModule($"{tesenum}" + string.Format("_{0}",(i+1)));
                        eyePlotter.PlotFSKEyeDiagram(eyesigfsk, FskCycleMode);

                        double fop = eyesigfsk.VerticalEyeMeas.fop;
                        EvalFSKParams.UpdateTestDesc($"Logged Frequency is {fop}kHz, Limits : 127.5kHz ≤ fop ≤ 128.5kHz");
                        EvalFSKParams.UpdateTestResult(fop >= 127.5 && fop <= 128.5 ? TestResult.PASS : TestResult.FAIL);

                        // The reciprocal is scaled by 1e6 and rounded to two places. For example,
                        // uHi = 7960 gives 1/7960 × 1e6 ≈ 125.63, which lies inside the
                        // 125.2–125.7 limits.
                        double uHi1 = Math.Round((1 / eyesigfsk.VerticalEyeMeas.uHi) * 1000000, 2);
                        EvalFSKParams.UpdateTestDesc($"Logged 1/µhi is {uHi1}kHz , Limits : 125.2kHz ≤ (1/μHI) ≤ 125.7kHz");
                        EvalFSKParams.UpdateTestResult(uHi1 >= 125.2 && uHi1 <= 125.7 ? TestResult.PASS : TestResult.FAIL);

                        double uhi_ulo = eyesigfsk.VerticalEyeMeas.EyeAmplitude;
                        EvalFSKParams.UpdateTestDesc($"Logged (µhi-µlo) is {uhi_ulo}ns, Limits : 139ns ≤ (μHI-μLO) ≤ 153ns");
                        EvalFSKParams.UpdateTestResult(uhi_ulo >= 139 && uhi_ulo <= 153 ? TestResult.PASS : TestResult.FAIL);

                        double snr = eyesigfsk.VerticalEyeMeas.SNR;
                        EvalFSKParams.UpdateTestDesc($"Logged SNR is {snr} dB, Limits : ≥ 20 dB");
                        EvalFSKParams.UpdateTestResult(snr >= 20 ? TestResult.PASS : TestResult.FAIL);

                        // The half-bit timing and jitter limits apply only to MPP-ACK packets. A
                        // cycle mode of 512 uses the 254–258 window, and any other mode uses
                        // 63–65.
                        if (idata[i].PacketType == MsgType.MPP_ACK)
                        {
                            double t2t1 = Math.Round(eyesigfsk.HorizontalEyeMeas.HalfBitPeriod, 2);
                            if (FskCycleMode == 512)
                            {
                                EvalFSKParams.UpdateTestDesc($"Logged µt2-µt1 is {t2t1} cycles, Limits : 254 cycles ≤ (μt2 - μ1) ≤ 258 cycles");
                                EvalFSKParams.UpdateTestResult(t2t1 >= 254 && t2t1 <= 258 ? TestResult.PASS : TestResult.FAIL);
                            }
                            else
                            {
                                EvalFSKParams.UpdateTestDesc($"Logged µt2-µt1 is {t2t1} cycles, Limits : 63 cycles ≤ (μt2 - μ1) ≤ 65 cycles");
                                EvalFSKParams.UpdateTestResult(t2t1 >= 63 && t2t1 <= 65 ? TestResult.PASS : TestResult.FAIL);
                            }

                            double sigma1 = Math.Round(eyesigfsk.HorizontalEyeMeas.Sigmat1, 5);
                            EvalFSKParams.UpdateTestDesc($"Logged σt1 is {sigma1} cycles, Limits : ≤ 2 Cycles");
                            // A NaN deviation is replaced with 0, so it passes the ≤ 2 limit.
                            if (double.IsNaN(sigma1))
                                sigma1 = 0;
                            EvalFSKParams.UpdateTestResult(sigma1 <= 2 ? TestResult.PASS : TestResult.FAIL);

                            double sigma2 = Math.Round(eyesigfsk.HorizontalEyeMeas.Sigmat2, 5);
                            if (double.IsNaN(sigma2))
                                sigma2 = 0;
                            EvalFSKParams.UpdateTestDesc($"Logged σt2 is {sigma2} cycles, Limits : ≤ 2 Cycles");
                            EvalFSKParams.UpdateTestResult(sigma2 <= 2 ? TestResult.PASS : TestResult.FAIL);
                        }

                        // The result read back after all the limit checks decides whether this
                        // packet counts toward Npass; its final description records the outcome.
                        if (EvalFSKParams.TestResult == TestResult.PASS)
                        {
                            testpasscount++;
                            EvalFSKParams.UpdateTestResult(TestResult.PASS);
                            EvalFSKParams.UpdateTestDesc($"MPPResponsePass = True");
                        }
                        else
                        {
                            EvalFSKParams.UpdateTestResult(TestResult.FAIL);
                            EvalFSKParams.UpdateTestDesc($"MPPResponsePass = False");
                        }
                    }
                    else
                    {
                        EvalFSKParams.UpdateTestResult(TestResult.FAIL);
                        EvalFSKParams.UpdateTestDesc($"Unable to Plot Eye diagram, less number of bits received, Received Count:{eyesigfsk.BitList.Count}");
                    }

                    // Every packet result is added, whether it passed, failed or had too few bits;
                    // mapping to a message happens only when one of the same type was found.
                    testCase.TestResultObject.AddTest(EvalFSKParams);
                    
                    if (matchmessage != null)
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EvalFSKParams, matchmessage,"");
                }

                #endregion EyeDiagramVal

                // At least two evaluated packets are needed for Ntotal to pass.
                if (idata.Count >= 2)
                    VerifyNtotalCount.UpdateTestResult(TestResult.PASS);
                else
                    VerifyNtotalCount.UpdateTestResult(TestResult.FAIL);
                VerifyNtotalCount.UpdateTestDesc($"Ntotal Count: {idata.Count}, Limit [Ntotal ≥ 2]");
                testCase.TestResultObject.AddTest(VerifyNtotalCount);

                // The pass threshold is floor(95% of Ntotal), but never below 1. For example, 20
                // packets need 19 passes, 2 packets need floor(1.9) = 1 pass, and 1 packet also
                // needs 1.
                if (testpasscount >= Math.Max(Math.Floor(idata.Count * .95), 1))
                    VerifyNPass.UpdateTestResult(TestResult.PASS);
                else
                    VerifyNPass.UpdateTestResult(TestResult.FAIL);
                VerifyNPass.UpdateTestDesc($"Npass Count: {testpasscount}, Limit [Npass ≥ max( floor(Ntotal * 95%), 1 )]");
                testCase.TestResultObject.AddTest(VerifyNPass);
            }
            catch (Exception ex)
            {
                // On an exception, the result currently held (the initial one or the current
                // packet's) is added as FAIL; earlier packet results remain.
                EvalFSKParams.UpdateTestResult(TestResult.FAIL);
                EvalFSKParams.UpdateTestDesc($"Tester failed to evaluate FSK parameters");
                testCase.TestResultObject.AddTest(EvalFSKParams);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId} --> ValidateFSKParameters(){ex}");
            }
        }
    }
}

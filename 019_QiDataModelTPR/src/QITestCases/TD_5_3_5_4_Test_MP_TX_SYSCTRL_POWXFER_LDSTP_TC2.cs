/*
 * Runs one transmitter power-transfer test case for the MP profile and then grades the captured
 * packet trace. ExecuteTestcase starts the tester service and reports the coil changes. It then
 * waits for the status condition built by AddStatusMsgsTC2 and stores the captured messages in the
 * validation list. ValidateTest reads the first stored entry and passes it to ValidateSubtestEPP3.
 * That method finds a control error of -60 in the power transfer phase, checks the packets before
 * it and samples the rectified voltage at fixed delays after it. testCase must be set before
 * ExecuteTestcase runs, and ExecuteTestcase must run before ValidateTest.
 */
using System;
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Outcomes are recorded on testCase.TestResultObject and testCase.m_MeasurementObj; the bool
    /// returns of the three iTestCase methods are left false.
    /// </summary>
    public class TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2 : iTestCase
    {
        #region Properties & Data Members
        #region Tester References
        /// <summary>
        /// Tester link used for every service call, user interaction, capture and phase lookup; the
        /// constructor fills it from QI_TesterCommCfg.GetTesterCommCfgObject().
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        #endregion
        #region Testcase
        /// <summary>
        /// Must be assigned through testCase before ExecuteTestcase, which reads its TestId and
        /// TestResultObject directly.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run; ValidateTest reads only index 0 and
        /// treats an empty list as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #endregion

        #region Constructor & Destructor
        public TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2()
        {
            // The validation list starts empty, so ValidateTest can be called even when
            // ExecuteTestcase added nothing.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods

        #region Public Methods
        public bool ExecuteTestcase()
        {
            bool retStat = false;
            // Other profiles skip the whole run and are marked NotCompleted, and ValidateTest
            // later leaves that result unchanged.
            if (QIHelper._dutProfile == DutProfile.MP)
            {
                // Paired with Stop_Service at the end of this branch, which runs whether or not
                // the test case is selected.
                ObjComm.Start_Service(testObj.TestId, null, false, 223);

                CoilType coilpresent = CoilType.MP_CPP;

                // When the case is not selected nothing is captured, so the validation list stays
                // empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(24, 6, coilpresent);

                    // The coil is reported as changed to PRIMARY and then as adjusted to MP_CPP,
                    // both before the wait for messages.
                    ObjComm.Pol_UserInteractions(TestAction.COIL_CHANGED, CoilType.PRIMARY, true);
                    ObjComm.Pol_UserInteractions(TestAction.COIL_ADJUSTED, coilpresent, true);

                    // Waits for the status condition built by AddStatusMsgsTC2, with the
                    // three-minute delay from QITimingParameters as the limit.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC2());
                    // A skip still falls through to storing the captured messages, so ValidateTest
                    // sees a non-empty list and turns SKIPPED into NotCompleted.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    // Whatever Getupdatedmsgs returns is wrapped with no compliance subtest and
                    // the MP_CPP coil; this is the entry ValidateTest reads at index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilpresent));
                }
                ObjComm.Stop_Service(testObj.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotCompleted);
                testCase.TestResultObject.UpdateTestDesc("This test case is applicable only to EPP's.", -1);
            }
            return retStat;
        }

        public bool ValidateTest()
        {
            bool retStat = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult parentTestResult = testCase.TestResultObject;
                    // A skipped run is downgraded to NotCompleted, and no subtests are graded.
                    if (parentTestResult.TestResult == TestResult.SKIPPED) { parentTestResult.TestResult = TestResult.NotCompleted; }
                    else { ValidateSubtestEPP3(parentTestResult, qIvalidationhelpers[0]); }                    
                }
                else
                {
                    // NotCompleted here comes from the non-MP branch of ExecuteTestcase, and its
                    // message is kept; any other result with no capture becomes Aborted.
                    if (testCase.TestResultObject.TestResult != TestResult.NotCompleted)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.GRL_TRACE, testCase.TestId + " -> ValidateTest()" + ex); }
            return retStat;
        }

        /// <summary>
        /// Grades the capture into child results numbered 1 to 12 in creation order. Some results
        /// are added to testobj only on certain branches, so the child list can be shorter than
        /// twelve.
        /// </summary>
        public bool ValidateSubtestEPP3(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool Retstatus = false;
            QITestResult phase0 = new QITestResult("TD 5_3_5_4 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult phase2 = new QITestResult("TD 5_3_5_4 : Verify Signal strength packet", 2);
            QITestResult phase3 = new QITestResult("TD 5_3_5_4 : Verify Identification packet", 3);
            QITestResult phase3b = new QITestResult("TD 5_3_5_4 : Verify Power control hold off Packet", 4);
            QITestResult phase3c = new QITestResult("TD 5_3_5_4 : Verify Configuration Packet", 5);
            QITestResult phase3d = new QITestResult("TD 5_3_5_4 : Verify Tstart = 15ms", 6);
            QITestResult phase3e = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V1", 7);
            QITestResult phase3f = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V2", 8);
            QITestResult phase3g = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V3", 9);
            QITestResult phase3h = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmin", 10);
            QITestResult phase3i = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmax", 11);
            QITestResult phase4 = new QITestResult("TD 5_3_5_4 : Verify CE -60 packet", 12);

            QIMsg sigStrMsg = null, idMsg = null, ConMsg = null, NegoMsg = null;
            // Finds the normal power transfer phase that holds a control error whose decoded
            // CHARGSTAT is -60; when none is found, only phase0 is reported, as Aborted.
            QIPhaseControl phaseinfo = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.POWTRA_NORMAL, MsgType.CTRERR, -60, MsgDecodedEnum.CHARGSTAT, false);
            if (phaseinfo != null){
                // The signal strength packet is read from the COMCHK_NORMAL phase that
                // GetPreviousQIPhase returns for the power transfer phase's index.
                QIPhaseControl sstrphase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.COMCHK_NORMAL, phaseinfo.index);
                sigStrMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(sstrphase, MsgType.SGNSTR, 1);                

                // The 7 matches the Vr=7V target in phase0's title; a failed check is reported as
                // Aborted rather than FAIL.
                if (m_ObjComm.objhelper.ValidateBSUT_PTC(phase0, QipktData.QIPhaseControl, 7))
                    phase0.UpdateTestResult(TestResult.PASS);
                else
                    phase0.UpdateTestResult(TestResult.Aborted);
                testobj.AddTest(phase0);

                if (sigStrMsg != null)
                    phase2.UpdateTestResult(TestResult.PASS);
                else
                {
                    phase2.UpdateTestResult(TestResult.Aborted);
                    phase2.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                testobj.AddTest(phase2);

                // The identification and configuration phase is searched using the signal strength
                // phase's index.
                QIPhaseControl idconphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.IDNCON_SCAN_NORMAL, sstrphase.index);

                // Expected packet group for that phase: identification, the LST packet later
                // checked as the power control hold off packet, and configuration.
                List<MsgType> idncongrp = new List<MsgType>();
                idncongrp.Add(MsgType.EXTID);
                idncongrp.Add(MsgType.LST);
                idncongrp.Add(MsgType.Configuration);
                // The 15 is the Tstart limit named in phase3d's title; phase3d is always added,
                // but the three packet results are added only when this check passes.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(phase3d, idconphase, idncongrp, 15, false))
                {
                    idMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(idconphase, MsgType.EXTID, 1);
                    ConMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(idconphase, MsgType.Configuration, 1);
                    NegoMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(idconphase, MsgType.LST, 1);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(phase3, idMsg, 0);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(phase3c, ConMsg, 1);
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(phase3b, NegoMsg, 50);
                    
                    testobj.AddTest(phase3);
                    testobj.AddTest(phase3b);
                    testobj.AddTest(phase3c);
                }

                testobj.AddTest(phase3d);

                // CE_0 and CE_n60 stay null unless a -60 packet meets every condition below; the
                // first one that does ends the scan.
                QIMsg CE_0 = null, CE_n60 = null;
                for (int i=0; i < phaseinfo.qIMsgs.Count; i++)
                {
                    if (phaseinfo.qIMsgs[i].msgType == MsgType.CTRERR)
                    {
                        QIMsgElement chargeStatusValue = m_ObjComm.objhelper.GetQIdecodedElement(phaseinfo.qIMsgs[i].iMsgElements, MsgDecodedEnum.CHARGSTAT);
                        if (chargeStatusValue != null && chargeStatusValue.ParamValue == -60)
                        {
                            // prevCE is the status control error found before this packet, and it
                            // must hold 0.
                            QIMsg prevCE = m_ObjComm.objhelper.GetPrevQImessage(phaseinfo.qIMsgs, false, MsgType.CTRERR, MsgCategory.STATUS, 0, phaseinfo.qIMsgs[i].iMsgInd);
                            QIMsg imdCE = m_ObjComm.objhelper.GetImmediateQImsg(phaseinfo.qIMsgs, phaseinfo.qIMsgs[i], false, MsgDecodedEnum.RECPOWCTRCFG);
                            // A -60 packet whose message from GetImmediateQImsg is one of the
                            // three power control configuration types is passed over.
                            if (imdCE != null && (imdCE.msgType == MsgType.RCPC || imdCE.msgType == MsgType.RCPCRQ || imdCE.msgType == MsgType.CFPCXR))
                                continue;
                            // The last message in the phase can never qualify, because the
                            // following control error is searched from the next message's index.
                            if (i + 1 < phaseinfo.qIMsgs.Count)
                            {
                                QIMsg nxtCE = m_ObjComm.objhelper.GetNextQImessage(phaseinfo.qIMsgs, false, MsgType.CTRERR, MsgCategory.STATUS, 0, phaseinfo.qIMsgs[i+1].iMsgInd);
                                if (prevCE != null && nxtCE != null)
                                {
                                    // Only a -60 packet between two 0 control errors counts; for
                                    // example 0, -60, 0 qualifies, while 0, -60, 5 does not.
                                    if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(prevCE, 0) && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(nxtCE, 0))
                                    {
                                        // nxtCE supplies the time of the 0 packet reported in
                                        // phase4.
                                        CE_0 = nxtCE; CE_n60 = phaseinfo.qIMsgs[i];
                                        break;
                                    }
                                }
                            }                                                        
                        }
                    }
                }

                // When no -60 qualifies, phase4 is added as aborted and no voltages are measured.
                // On success, phase4 is set to pass and added to the results.
                if (CE_n60 != null)
                {
                    phase4.UpdateTestResult(TestResult.PASS);
                    phase4.UpdateTestDesc("Control error packet with value -60 is measured at : " + StaticHelpers.FormatTime(CE_n60.dStartTime), -1);
                    phase4.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(CE_0.dStartTime), -1);
                    testobj.AddTest(phase4);

                    double V_min, V_max, min, max;
                    // Sample points are 25, 73 and 173 ms after the -60 packet ends; with
                    // dStopTime 10.000 s they fall at 10.025, 10.073 and 10.173 s.
                    double start_time1= CE_n60.dStopTime+0.025, start_time2 = CE_n60.dStopTime + 0.073, start_time3 = CE_n60.dStopTime + 0.173;

                    // Each point is averaged over a 2 ms window, passed in seconds.
                    double V1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(DataFunctionType.VRECT, start_time1, 2.0/1000);
                    double V2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(DataFunctionType.VRECT, start_time2, 2.0 / 1000);
                    double V3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(DataFunctionType.VRECT, start_time3, 2.0 / 1000);
                    // Min and max are taken over 48 ms from start_time1, so the window ends at
                    // start_time2 (25 + 48 = 73 ms). The values written to max and min are later
                    // reported as the times of Vmin and Vmax respectively.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(DataFunctionType.VRECT, start_time1, 48.0/1000, out V_min, out V_max, out max, out min, 10);

                    // V1 must be within 2% of 7 V, which is 6.86 V to 7.14 V, the same range
                    // printed in its description.
                    if (V1 < (7 - (0.02 * 7)) || V1 > (7 + (0.02 * 7)))
                    {
                        phase3e.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        phase3e.UpdateTestResult(TestResult.PASS);
                    }
                    // V2 has fixed limits, inclusive at both ends.
                    if (V2 < 5 || V2 > 6.8)
                    {
                        phase3f.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        phase3f.UpdateTestResult(TestResult.PASS);
                    }
                    // V3 must stay within 2% of V2; with V2 = 6.0 V the band is 5.88 V to 6.12 V.
                    if (V3 < (V2 - V2 * 0.02) || V3 > (V2 + V2 * 0.02))
                    {
                        phase3g.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        phase3g.UpdateTestResult(TestResult.PASS);
                    }
                    // Vmin may undershoot V2 by a quarter of the step V1 - V2; with V1 = 7.0 V and
                    // V2 = 6.0 V the band is 5.75 V to 6.0 V.
                    if (V_min < (V2 - (V1 - V2) / 4) || V_min > V2)
                    {
                        phase3h.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        phase3h.UpdateTestResult(TestResult.PASS);
                    }
                    // Vmax must lie between V2 and V1 plus 2%; with V1 = 7.0 V and V2 = 6.0 V that
                    // is 6.0 V to 7.14 V.
                    if (V_max < V2 || V_max > (V1 + (V1 * 2) / 100))
                    {
                        phase3i.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        phase3i.UpdateTestResult(TestResult.PASS);
                    }

                    // The ##.#### format prints at most four decimals, drops trailing zeros and
                    // omits a leading zero, so 0.5 prints as ".5".
                    phase3e.UpdateTestDesc("Measured Rectified Voltage V1 is " + StaticHelpers.FormatVolt(V1) + " at " + (start_time1).ToString("##.####") + "S , Limits: [6.86V ~ 7.14V]", -1);
                    phase3f.UpdateTestDesc("Measured Rectified Voltage V2 is " + StaticHelpers.FormatVolt(V2) + " at " + (start_time2).ToString("##.####") + "S , Limits: [5.0V ~ 6.8V]", -1);
                    phase3g.UpdateTestDesc("Measured Rectified Voltage V3 is " + StaticHelpers.FormatVolt(V3) + " at " + (start_time3).ToString("##.####") + "S , Limits: [" + (V2 - V2 * 0.02).ToString("##.####") + "V ~ " + (V2 + V2 * 0.02).ToString("##.####") + "V]", -1);
                    phase3h.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(V_min) + " at " + max.ToString("##.####") + "S , Limits: [" + (V2 - (V1 - V2) / 4).ToString("##.####") + "V ~ " + V2.ToString("##.####") + "V]", -1);
                    phase3i.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(V_max) + " at " + min.ToString("##.####") + "S , Limits: [" + V2.ToString("##.####") + "V ~ " + (V1 + (V1 * 2) / 100).ToString("##.####") + "V]", -1);

                    // Measurements give the sample times as strings in the default ToString
                    // format, not the four-decimal format used in the descriptions.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (CE_n60.dStopTime + 0.025).ToString(), V1.ToString(), Measurement_Unit.Volt, "None"));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (CE_n60.dStopTime + 0.073).ToString(), V2.ToString(), Measurement_Unit.Volt, "None"));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (CE_n60.dStopTime + 0.173).ToString(), V3.ToString(), Measurement_Unit.Volt, "None"));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", max.ToString(), V_min.ToString(), Measurement_Unit.Volt, "None"));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", min.ToString(), V_max.ToString(), Measurement_Unit.Volt, "None"));

                    // Each voltage result is tied to the -60 packet's global index and to a single
                    // instant, used as both start and end time.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phase3e, CE_n60.GlobalPktIndex, CE_n60.dStopTime + 0.025, CE_n60.dStopTime + 0.025);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phase3f, CE_n60.GlobalPktIndex, CE_n60.dStopTime + 0.073, CE_n60.dStopTime + 0.073);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phase3g, CE_n60.GlobalPktIndex, CE_n60.dStopTime + 0.173, CE_n60.dStopTime + 0.173);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phase3h, CE_n60.GlobalPktIndex, max, max);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(phase3i, CE_n60.GlobalPktIndex, min, min);

                    testobj.AddTest(phase3e);
                    testobj.AddTest(phase3f);
                    testobj.AddTest(phase3g);
                    testobj.AddTest(phase3h);
                    testobj.AddTest(phase3i);
                }
                else
                {
                    phase4.UpdateTestResult(TestResult.Aborted);
                    phase4.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.",-1);
                    testobj.AddTest(phase4);
                }
            }
            else
            {
                phase0.UpdateTestResult(TestResult.Aborted);
                phase0.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.", -1);
                testobj.AddTest(phase0);
            }
            return Retstatus;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the wait condition for ExecuteTestcase: one control error element tied to
        /// RECPOWCTRCFG, with texts for the received and not-received cases. The 1 and 4 are passed
        /// as given.
        /// </summary>
        public StatusMessage AddStatusMsgsTC2()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement chargestatus = new StatusMessageElement(MsgType.CTRERR, false, 1, MsgDecodedEnum.RECPOWCTRCFG);
            chargestatus.strReceivedExpData = "Tester entered Power Transfer Phase";
            chargestatus.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            list.Add(chargestatus);
            StatusMessage msg = new StatusMessage(list, 4);

            return msg;
        }
        #endregion
        #endregion
    }
}

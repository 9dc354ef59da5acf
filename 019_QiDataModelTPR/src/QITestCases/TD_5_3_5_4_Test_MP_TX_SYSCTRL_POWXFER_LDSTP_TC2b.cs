/*
 * Runs a receiver compliance test that applies only to EPP devices reporting a potential power of
 * at least 15. ExecuteTestcase drives the tester through coil placement, waits for power transfer
 * and stores the captured message set in qIvalidationhelpers. ValidateTest must run afterwards,
 * because it reads that list and hands its first entry to ValidateSubtestEPP4. ValidateSubtestEPP4
 * finds a control error of -60 inside the power transfer phase and checks the signal strength,
 * identification, configuration and hold-off packets that come before it. It then samples
 * rectified voltage after that packet and grades V1, V2, V3, Vmin and Vmax, with every outcome
 * reported through QITestResult objects rather than the boolean returns.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

using Newtonsoft.Json.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Configuration;
using System.Data.Common;
using static QiDataResultsModel.CommonHelper;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using System.IO.Compression;
using LordeLix;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// A test case object for the iTestCase contract; a single instance carries the tester link,
    /// the test details and the captured messages from execution to validation.
    /// </summary>
    public class TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b : iTestCase
    {
        #region Developer generated code
        /// <summary>
        /// Tester communication object, filled by the constructor and used by both execution and
        /// validation.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; each selected run appends one entry, and validation reads only
        /// index 0.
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

        /// <summary>
        /// Gets the tester communication object and starts with an empty capture list, so
        /// ValidateTest sees Count 0 if execution never captured anything.
        /// </summary>
        public TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        ///  DOCUMENTID:: Re-establish communication with BPP > Mutual detection.
        /// 1. Verify Default,Signal Strength,Identification and Configuration Packets.
        /// 2. Measure Rectified Voltage at V1,V2,V3,Vmin and Vmax.
        /// [Section no: 5.3.5.4, Page no: 165]
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool retFlag = false;
            // Only EPP devices with potential power of 15 or more are run; any other profile or a
            // lower value gets NA and no tester service is started.
            if (QIHelper._dutProfile == DutProfile.EPP && QIHelper.PotentialPowerValue >= 15)
            {
                // Start_Service and the Stop_Service call below both sit inside the applicability
                // branch, so the service is stopped whether or not the case was selected.
                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                CoilType tempCoilType = CoilType.EPP_ENH_TX2_Coil;
                // When the case is not selected, nothing is captured and the list stays empty, so
                // ValidateTest later reports NoEvaluation.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(24, 7, tempCoilType, true, true, true);
                    // The operator is prompted in this order: first the BPS coil placement step
                    // with control off, then placement of the enhanced EPP test coil.
                    ObjComm.Pol_UserInteractions(TestAction.Place_Ctrl_Off, CoilType.BPS_Coil);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Coil, tempCoilType);
                    //after successful ping
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC2a());
                    // A skipped run still appends its captured messages, so ValidateTest finds a
                    // non-empty list and turns the SKIPPED result into NA instead of validating
                    // it.
                    if (IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }
                    //Adding to testcase 
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined_Subtest, tempCoilType));
                }
                // Ends the tester service that was started at the top of this branch.
                ObjComm.Stop_Service(testObj.TestId, null, false);
            }
            else
            {
                // An NA result here also stops ValidateTest from overwriting the outcome, because
                // its empty-list branch leaves NA untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("This test case is applicable only to EPP's with Potential Power >=15.", -1);
            }
            // retFlag is never set to true, so the method returns false on every path; callers
            // read the outcome from the test result object.
            return retFlag;
        }
        /// <summary>
        /// Turns the messages captured by ExecuteTestcase into pass/fail entries on the test case's
        /// result object and returns retFlag, which stays false.
        /// </summary>
        public bool ValidateTest()
        {
            bool retFlag = false;
            try
            {
                // A non-empty list means execution reached the selected branch; only the first
                // captured set is validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult TestResultObject = testCase.TestResultObject;
                    // A skipped run is reported as NA without any packet checks.
                    if (TestResultObject.TestResult == TestResult.SKIPPED)
                        TestResultObject.TestResult = TestResult.NA;
                    else
                        ValidateSubtestEPP4(TestResultObject, qIvalidationhelpers[0]);
                }
                else
                {
                    // With nothing captured, NoEvaluation is set unless the run was already marked
                    // NA as not applicable.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NoEvaluation);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is only written to the debug log, so the result keeps whatever
                // sub-results were added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }
            return retFlag;
        }

        /// <summary>
        /// Adds sub-results to testobj in a fixed order: the power transfer connection result, then
        /// signal strength, then the identification, hold-off and configuration results, then
        /// Tstart, then the CE -60 result and finally the five voltage results. Sub-results that
        /// are created but never reached are not added.
        /// </summary>
        public bool ValidateSubtestEPP4(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool retflag = false;
            // All result objects are built in advance so that each branch below can fill in and
            // add only the ones it reaches.
            QITestResult TestResultObject = new QITestResult("TD 5_3_5_4 : Establish communication with BSUT to a rectified voltage Vr=7V.", (int)ReportingWaveforms.Communications_3);
            QITestResult SignalStrengthQiMsgObj = new QITestResult("TD 5_3_5_4 : Verify Signal strength packet", (int)ReportingWaveforms.Signal_Strength_Packets_4);
            QITestResult CommunicationQiMsgObj = new QITestResult("TD 5_3_5_4 : Verify Identification packet", (int)ReportingWaveforms.Identified_Packet_6);
            QITestResult PowerControlHoldoffQiMsgObj = new QITestResult("TD 5_3_5_4 : Verify Power control hold off Packet", (int)ReportingWaveforms.Power_Control_Hold_Off_Packet_17);

            QITestResult Test_Configuration_Packet_11 = new QITestResult("TD 5_3_5_4 : Verify Configuration Packet", (int)ReportingWaveforms.Configuration_Packet_11);
            QITestResult Test_Power_Transfer_Start_19 = new QITestResult("TD 5_3_5_4 : Verify Tstart = 15ms", (int)ReportingWaveforms.Power_Transfer_Start_19);

            QITestResult TestResultObjectV1 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V1", (int)ReportingEPPWaveforms.TD_5_3_5_4_RectifiedVolt_V1);
            QITestResult TestResultObjectV2 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V2", (int)ReportingEPPWaveforms.TD_5_3_5_4_RectifiedVolt_V2);
            QITestResult TestResultObjectV3 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V3", (int)ReportingEPPWaveforms.TD_5_3_5_4_RectifiedVolt_V3);
            QITestResult TestResultObjectVmin = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmin", (int)ReportingEPPWaveforms.TD_5_3_5_4_RectifiedVolt_Vmin);
            QITestResult TestResultObjectVmax = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmax", (int)ReportingEPPWaveforms.TD_5_3_5_4_RectifiedVolt_Vmax);
            QITestResult QiMsgObj = new QITestResult("TD 5_3_5_4 : Verify CE -60 packet", (int)ReportingEPPWaveforms.TD_5_3_5_4_CE_060_30);

            QIMsg eQiMsg = null, cQiMsg = null, dQiMsg = null, pcQiMsg = null;
            // This repeats the applicability check from ExecuteTestcase; when it fails, the else
            // branch records PASS together with the reported power value.
            if (QIHelper.PotentialPowerValue >= 15)
            {
                // Looks for a power transfer phase that holds a control error packet with value
                // -60; without one, the whole subtest ends as NoEvaluation.
                QIPhaseControl ptPhase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_Transfer_4, MsgType.Control_Error_3, (int)-60, MsgDecodedEnum.Control_Error_data__12, false);
                if (ptPhase != null)
                {
                    // The re-configuration phase before the -60 phase is located by the power
                    // transfer phase's index, and the signal strength packet is taken from it.
                    QIPhaseControl ppPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Power_xfer_ReCfg_Phase_2, ptPhase.index);
                    eQiMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ppPhase, MsgType.Signal_Strength, 1);
                    // PASS if the helper accepts the captured phases for the transfer check,
                    // otherwise NoEvaluation; this result is added whatever the outcome.
                    if (m_ObjComm.objhelper.ValidateBSUT_PTC(TestResultObject, QipktData.QIPhaseControl, 12, (int)0, true, false))
                        TestResultObject.UpdateTestResult(TestResult.PASS);
                    else
                        TestResultObject.UpdateTestResult(TestResult.NoEvaluation);
                    testobj.AddTest(TestResultObject);
                    // Signal strength passes only because the packet is present; no field of it is
                    // checked here.
                    if (eQiMsg != null)
                        SignalStrengthQiMsgObj.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        SignalStrengthQiMsgObj.UpdateTestResult(TestResult.NoEvaluation);
                        SignalStrengthQiMsgObj.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                    }
                    testobj.AddTest(SignalStrengthQiMsgObj);
                    //Getting Identification and Configuration Phase and Packets starts
                    QIPhaseControl intpQIphase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Interphase_Communication_3, ppPhase.index);
                    // Packet types that must appear in the interphase phase for the validation
                    // below to succeed.
                    List<MsgType> msgTypes = new List<MsgType>() { MsgType.Identification, MsgType.Configuration, MsgType.Power_Control_Hold_off };
                    // The Tstart result is filled in by this call using the 15 given here, and it
                    // is added after the block even when validation fails. The other three packet
                    // results are added only on success.
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(Test_Power_Transfer_Start_19, intpQIphase, msgTypes, 15, false))
                    {
                        cQiMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(intpQIphase, MsgType.Identification, 1);
                        dQiMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(intpQIphase, MsgType.Configuration, 1);
                        pcQiMsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(intpQIphase, MsgType.Power_Control_Hold_off, 1);
                        // Each packet is checked against its own result object; note that the add
                        // order below puts hold-off before configuration.
                        m_ObjComm.objhelper.VerifyIdentificationPacket(CommunicationQiMsgObj, cQiMsg);
                        m_ObjComm.objhelper.VerifyConfigurationPacket(Test_Configuration_Packet_11, dQiMsg);
                        m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PowerControlHoldoffQiMsgObj, pcQiMsg);
                        testobj.AddTest(CommunicationQiMsgObj);
                        testobj.AddTest(PowerControlHoldoffQiMsgObj);
                        testobj.AddTest(Test_Configuration_Packet_11);
                    }
                    ///Getting Identification and Configuration Phase and Packets ends
                    testobj.AddTest(Test_Power_Transfer_Start_19);
                    // The loop sets ceQiMsg to the -60 packet and dummyQiMsg to the following
                    // zero-valued control error, but only when all the neighbour conditions hold.
                    QIMsg dummyQiMsg = null;
                    QIMsg ceQiMsg = null;
                    int temp = 0;
                    // Scans every message of the power transfer phase in order and stops at the
                    // first -60 packet that meets all the conditions.
                    while (temp < ptPhase.qIMsgs.Count)
                    {


                        if (ptPhase.qIMsgs[temp].msgType == MsgType.Control_Error_3)
                        {
                            QIMsgElement ctrlErr = m_ObjComm.objhelper.GetQIdecodedElement(ptPhase.qIMsgs[temp].iMsgElements, MsgDecodedEnum.Control_Error_data__12);
                            // A decoded control error element must exist and its value must be
                            // exactly -60; other control errors are skipped.
                            if (ctrlErr != null && (int)ctrlErr.ParamValue == -60)
                            {
                                // Finds the control error that comes before the -60 packet,
                                // searching back from its message index.
                                QIMsg qi_Msg_prev_cntrl = m_ObjComm.objhelper.GetPrevQImessage(ptPhase.qIMsgs, false, MsgType.Control_Error_3, MsgCategory.If_Contact_Cat, 0, ptPhase.qIMsgs[temp].iMsgInd);
                                // Gets the message right after the -60 packet, using the listed
                                // types. The condition below requires that such a message exists
                                // and is none of those four extended or long types.
                                QIMsg ImmsgObj = m_ObjComm.objhelper.GetImmediateQImsg(ptPhase.qIMsgs, ptPhase.qIMsgs[temp], false, MsgDecodedEnum.Received_Power_Value, MsgType.EPP4_ExtendedID, MsgType.Long, MsgType.PropriertaryEndpower, MsgType.EnHanceLongEPP);
                                // Guards the temp + 1 index so that a -60 packet in the last slot
                                // is never used.
                                bool hasNextCEMsg = temp + 1 < ptPhase.qIMsgs.Count;
                                if (ImmsgObj != null && ImmsgObj.msgType != MsgType.EPP4_ExtendedID && ImmsgObj.msgType != MsgType.Long
                                    && ImmsgObj.msgType != MsgType.PropriertaryEndpower && ImmsgObj.msgType != MsgType.EnHanceLongEPP)
                                {
                                    if (hasNextCEMsg)
                                    {
                                        // Finds the next control error, searching from the message
                                        // after the -60 packet.
                                        QIMsg qi_Msg_nxt_cntrl = m_ObjComm.objhelper.GetNextQImessage(ptPhase.qIMsgs, false, MsgType.Control_Error_3, MsgCategory.If_Contact_Cat, 0, ptPhase.qIMsgs[temp + 1].iMsgInd);
                                        if (qi_Msg_prev_cntrl != null && qi_Msg_nxt_cntrl != null)
                                        {
                                            // Both the control error before and the one after must
                                            // carry value 0, so the -60 step sits between two
                                            // zero-error packets.
                                            if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(qi_Msg_prev_cntrl, 0) && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(qi_Msg_nxt_cntrl, 0))
                                            {
                                                // The zero-valued control error after the step is
                                                // kept only to report its time in the description.
                                                dummyQiMsg = qi_Msg_nxt_cntrl;
                                                ceQiMsg = ptPhase.qIMsgs[temp];
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        temp++;
                    }
                    // Both packets are required; otherwise the CE -60 result becomes NoEvaluation
                    // and no voltages are measured.
                    if (ceQiMsg != null && dummyQiMsg != null)
                    {
                        QiMsgObj.UpdateTestResult(TestResult.PASS);
                        QiMsgObj.UpdateTestDesc("Control error packet with value -60 is measured at : " + StaticHelpers.FormatTime(ceQiMsg.dStartTime), -1);
                        QiMsgObj.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(dummyQiMsg.dStartTime), -1);
                        testobj.AddTest(QiMsgObj);

                        #region Logging waveform details                         
                        // The Vmin and Vmax times are fixed at the stop time of the -60 packet and
                        // are not the times at which the extremes occurred.
                        double train_aveg_vmin = 0;
                        double train_aveg_vmax = 0, train_stdev, trian_cov;
                        double train_aveg_vmin_index = ceQiMsg.dStopTime;
                        double train_aveg_vmax_index = ceQiMsg.dStopTime;

                        // Averages channel 2 over a 0.002 window at 0.025, 0.073 and 0.173 after
                        // the -60 packet ends. The same offsets are reported with an S suffix, so
                        // they read as seconds.
                        double v1_avg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ceQiMsg.dStopTime + 0.025, 0.002);
                        double v2_avg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ceQiMsg.dStopTime + 0.073, 0.002);
                        double v3_avg = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ceQiMsg.dStopTime + 0.173, 0.002);
                        #region get range train
                        // This overload returns the min and max of channel 2 over a span that
                        // starts at the V1 point; 0.025 + 0.048 = 0.073 is the V2 offset.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ceQiMsg.dStopTime + 0.025, 0.048, out train_aveg_vmin, out train_aveg_vmax, out train_stdev, out trian_cov, 10);
                        #endregion
                        #endregion
                        // V1 must lie within 11.76 to 12.24 inclusive, which is 12 V ± 2% (12 ×
                        // 0.98 = 11.76, 12 × 1.02 = 12.24).
                        if (v1_avg < 11.76 || v1_avg > 12.24)
                        {
                            TestResultObjectV1.UpdateTestResult(TestResult.FAIL);
                            TestResultObjectV1.UpdateTestDesc("Measured Rectified Voltage V1 is " + StaticHelpers.FormatVolt(v1_avg) + " at " + (ceQiMsg.dStopTime + 0.025).ToString("##.####") + "S , Limits: [11.76V ~ 12.24V]");
                        }
                        else
                        {
                            TestResultObjectV1.UpdateTestResult(TestResult.PASS);
                            TestResultObjectV1.UpdateTestDesc("Measured Rectified Voltage V1 is " + StaticHelpers.FormatVolt(v1_avg) + " at " + (ceQiMsg.dStopTime + 0.025).ToString("##.####") + "S , Limits: [11.76V ~ 12.24V]");
                        }
                        // V2 passes from 7.0 to 11.0 inclusive; this value also sets the limits
                        // for V3, Vmin and Vmax below.
                        if (v2_avg < 7.00 || v2_avg > 11.0)
                        {
                            TestResultObjectV2.UpdateTestResult(TestResult.FAIL);
                            TestResultObjectV2.UpdateTestDesc("Measured Rectified Voltage V2 is " + StaticHelpers.FormatVolt(v2_avg) + " at " + (ceQiMsg.dStopTime + 0.073).ToString("##.####") + "S , Limits: [7.0V ~ 11.0V]");
                        }
                        else
                        {
                            TestResultObjectV2.UpdateTestResult(TestResult.PASS);
                            TestResultObjectV2.UpdateTestDesc("Measured Rectified Voltage V2 is " + StaticHelpers.FormatVolt(v2_avg) + " at " + (ceQiMsg.dStopTime + 0.073).ToString("##.####") + "S , Limits: [7.0V ~ 11.0V]");
                        }
                        // V3 must stay within ±2% of V2; for example V2 = 9.0 gives limits of 8.82
                        // to 9.18.
                        if (v3_avg < v2_avg - (v2_avg * 0.02) || v3_avg > v2_avg + (v2_avg * 0.02))
                        {
                            TestResultObjectV3.UpdateTestResult(TestResult.FAIL);
                            TestResultObjectV3.UpdateTestDesc("Measured Rectified Voltage V3 is " + StaticHelpers.FormatVolt(v3_avg) + " at " + (ceQiMsg.dStopTime + 0.173).ToString("##.####") + "S , Limits: [" + (v2_avg - (v2_avg * 0.02)).ToString("##.####") + "V ~ " + (v2_avg + (v2_avg * 0.02)).ToString("##.####") + "V]");
                        }
                        else
                        {
                            TestResultObjectV3.UpdateTestResult(TestResult.PASS);
                            TestResultObjectV3.UpdateTestDesc("Measured Rectified Voltage V3 is " + StaticHelpers.FormatVolt(v3_avg) + " at " + (ceQiMsg.dStopTime + 0.173).ToString("##.####") + "S , Limits: [" + (v2_avg - (v2_avg * 0.02)).ToString("##.####") + "V ~ " + (v2_avg + (v2_avg * 0.02)).ToString("##.####") + "V]");
                        }
                        // The lower limit is V2 minus a quarter of the V1 to V2 drop; for example
                        // V1 = 12, V2 = 9 gives 9 - 3/4 = 8.25, so Vmin must lie in 8.25 to 9.
                        if (train_aveg_vmin < v2_avg - (v1_avg - v2_avg) / 4 || train_aveg_vmin > v2_avg)//V6782 WPC1.4.3 lowest limit
                        {
                            TestResultObjectVmin.UpdateTestResult(TestResult.FAIL);
                            TestResultObjectVmin.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(train_aveg_vmin) + " at " + train_aveg_vmin_index.ToString("##.####") + "S , Limits: [" + (v2_avg - (v1_avg - v2_avg) / 4).ToString("##.####") + "V ~ " + v2_avg.ToString("##.####") + "V]");
                        }
                        else
                        {
                            TestResultObjectVmin.UpdateTestResult(TestResult.PASS);
                            TestResultObjectVmin.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(train_aveg_vmin) + " at " + train_aveg_vmin_index.ToString("##.####") + "S , Limits: [" + (v2_avg - (v1_avg - v2_avg) / 4).ToString("##.####") + "V ~ " + v2_avg.ToString("##.####") + "V]");
                        }
                        // Vmax must lie between V2 and V1 plus 2%; for example V2 = 9, V1 = 12
                        // gives a range of 9 to 12.24.
                        if (train_aveg_vmax < v2_avg || train_aveg_vmax > v1_avg + (v1_avg * 2) / 100)
                        {
                            TestResultObjectVmax.UpdateTestResult(TestResult.FAIL);
                            TestResultObjectVmax.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(train_aveg_vmax) + " at " + train_aveg_vmax_index.ToString("##.####") + "S , Limits: [" + v2_avg.ToString("##.####") + "V ~ " + (v1_avg + (v1_avg * 2) / 100).ToString("##.####") + "V]");
                        }
                        else
                        {
                            TestResultObjectVmax.UpdateTestResult(TestResult.PASS);
                            TestResultObjectVmax.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(train_aveg_vmax) + " at " + train_aveg_vmax_index.ToString("##.####") + "S , Limits: [" + v2_avg.ToString("##.####") + "V ~ " + (v1_avg + (v1_avg * 2) / 100).ToString("##.####") + "V]");
                        }

                        // The measurement list gets the sample times and voltages as
                        // default-formatted strings, while the descriptions above use the ##.####
                        // format.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (ceQiMsg.dStopTime + 0.025).ToString(), v1_avg.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (ceQiMsg.dStopTime + 0.073).ToString(), v2_avg.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (ceQiMsg.dStopTime + 0.173).ToString(), v3_avg.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", train_aveg_vmin_index.ToString(), train_aveg_vmin.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", train_aveg_vmax_index.ToString(), train_aveg_vmax.ToString(), Measurement_Unit.Volt, "None"));

                        // Each voltage result is tied to the global packet index of the -60
                        // packet, with a zero-width time span at its sample point.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultObjectV1, ceQiMsg.GlobalPktIndex, ceQiMsg.dStopTime + 0.025, ceQiMsg.dStopTime + 0.025);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultObjectV2, ceQiMsg.GlobalPktIndex, ceQiMsg.dStopTime + 0.073, ceQiMsg.dStopTime + 0.073);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultObjectV3, ceQiMsg.GlobalPktIndex, ceQiMsg.dStopTime + 0.173, ceQiMsg.dStopTime + 0.173);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultObjectVmin, ceQiMsg.GlobalPktIndex, train_aveg_vmin_index, train_aveg_vmin_index);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultObjectVmax, ceQiMsg.GlobalPktIndex, train_aveg_vmax_index, train_aveg_vmax_index);
                        // Voltage results are added last, after the CE -60 result, and in the
                        // order V1, V2, V3, Vmin, Vmax.
                        testobj.AddTest(TestResultObjectV1);
                        testobj.AddTest(TestResultObjectV2);
                        testobj.AddTest(TestResultObjectV3);
                        testobj.AddTest(TestResultObjectVmin);
                        testobj.AddTest(TestResultObjectVmax);

                    }
                    else
                    {
                        // Reached when no -60 packet with zero-valued control errors on both
                        // sides, and the required neighbouring message, was found.
                        QiMsgObj.UpdateTestResult(TestResult.NoEvaluation);
                        QiMsgObj.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.", -1);
                        testobj.AddTest(QiMsgObj);
                    }
                }
                else
                {
                    // Reached when no power transfer phase holds a -60 control error; only this
                    // connection result is added.
                    TestResultObject.UpdateTestResult(TestResult.NoEvaluation);
                    TestResultObject.UpdateTestDesc("Tester could not establish connection to power transfer phase with Control Error value -60,Verify setup and re-run again.", -1);
                    testobj.AddTest(TestResultObject);
                }
                return retflag;
            }
            else
            {
                // The description is set before the PASS result, and the value is joined in with
                // its default string format.
                TestResultObject.UpdateTestDesc("Potential Power value should be greater than or equal to 15W, Reported Potential Power is: " + QIHelper.PotentialPowerValue + "W", -1);
                TestResultObject.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(TestResultObject);
                return retflag;
            }
        }
        #endregion Developer generated code
        #region DataVaildation
        /// <summary>
        /// Builds the status condition that waitforvalidMsgs in ExecuteTestcase waits on: one
        /// control error entry, with operator messages for when power transfer has been reached and
        /// for when it has not.
        /// </summary>
        public StatusMessage AddStatusMsgsTC2a()
        {
            List<StatusMessageElement> lstStsObj = new List<StatusMessageElement>();
            StatusMessageElement objStsMgs0 = new StatusMessageElement(MsgType.Control_Error_3, false, 1, MsgDecodedEnum.Received_Power_Value, null);
            objStsMgs0.strReceivedExpData = "Tester entered Power Transfer Phase";
            objStsMgs0.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            lstStsObj.Add(objStsMgs0);
            // The single-entry list is wrapped with the value 4 as given.
            return new StatusMessage(lstStsObj, 4);
        }
        #endregion DataVaildation
    }
}

/*
 * Runs and validates an error-status reset check around negotiation. ExecuteTestcase configures an
 * MPP session on coil A11 for the negotiation phase, prompts placement and load, and stores the
 * captured messages as a QIvalidationhelper. ValidateTest fails the whole test when nothing was
 * captured and otherwise runs ValidateSubtest on the first helper. ValidateSubtest checks the
 * first identification phase (Vrect at the signal strength packet and the response to the
 * configuration packet), then negotiation (GET error status must report a contract violation, plus
 * the response to SRQ/en), then the termination time, then a second identification and negotiation
 * where the error status must be back to no error. Each phase is searched from the index of the
 * one before it, which enforces the order. A missing phase or packet, or a Vrect or first
 * error-status value out of spec, records FAIL with a reason and ends the walk. A response of the
 * wrong type is recorded as FAIL, but the walk continues.
 */
#region Using Directives

using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

#endregion Using Declaration

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    public class TD_1_11_8_MPP_PTX_CPX_NEG_ERROR_STATUS_RESET : iTestCase
    {

        /// <summary>
        /// Tester communication object taken in the constructor and used for every command and
        /// helper lookup.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test details set by the caller through testCase; both methods read its TestId and
        /// TestResultObject.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets, filled by ExecuteTestcase; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_11_8_MPP_PTX_CPX_NEG_ERROR_STATUS_RESET()
        {
            // Takes the tester communication configuration from its static accessor.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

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
        // Function to Execute Test Case
        public bool ExecuteTestcase()
        {
            // The returned flag is not tied to the outcome; results come only from the capture
            // stored below.
            bool bRetVal = false;

            // The service runs for the class-0 default duration, and Stop_Service below runs even
            // when the test is not selected, so start and stop stay paired.
            ObjComm.Start_Service(testCase.TestId, null, false, MPPCommands.QI_POWER_CLASS_0_WPC_DEFAULT_TIME);
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType defaultcoil = CoilType.A11;
                ObjComm.startTestCase_MPP(Constant.QI_PTX_CPX_BPP_20W, defaultcoil, MPP_TestCase_Phase.Negotiation_Phase, true, true);
                // Placement with NO_COIL must be prompted before the load is applied on the chosen
                // coil.
                ObjComm.Pol_UserInteractions(TestAction.Place_Extended, CoilType.NO_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Load, defaultcoil, true, true);
                // Blocks until valid messages arrive; the next line snapshots them into a helper
                // tagged Actual for the coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Actual, defaultcoil));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return (bRetVal);
        }

        // Function to Start Validations
        public bool ValidateTest()
        {
            bool bTestResults = false;
            // Guards the index-0 read below: with no capture, the test fails with a setup message
            // instead of throwing.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result as it stands once the subtests have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bTestResults;
        }
        // Function to validate each subTest case
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            // Results are reported only by adding QITestResult entries to testobj; the returned
            // flag stays at its initial value.
            bool bTestResults = false;
            try
            {
                // The second argument is the order shown in the report. ErrStatus_IdPhase and
                // ErrStatus_vrect_ping1 are added only when their step fails.
                QITestResult ErrStatus_IdPhase = new QITestResult("TD_1_11_8 : Verify Identification Phase", 2);
                QITestResult ErrStatus_vrect_ping2 = new QITestResult("TD_1_11_8 : Verify V_rectPing2", 3);
                QITestResult PTx_FSKNAK_BeforeErrStatusSRQ = new QITestResult("TD_1_11_8 : Vrect FSK-NAK after CFG Packet", 3);
                QITestResult PTx_resp_GetErrStatus_BeforeDetach = new QITestResult("TD_1_11_8 : Verify  GET[Error Status] response", 4);
                QITestResult ErrStatus_SrqEN = new QITestResult("TD_1_11_8 : Verify  NegPhase SRQ/en", 5);
                QITestResult PTx_terminatePower = new QITestResult("TD_1_11_8 : Verify Tterminate", 6);
                QITestResult ErrStatus_vrect_ping1 = new QITestResult("TD_1_11_8 : Verify V_rectPing1", 7);
                QITestResult PTx_FSKNAK_AfterErrStatusSRQ = new QITestResult("TD_1_11_8 : Vrect FSK-NAK after CFG Packet in re_identification Phase", 8);
                QITestResult PTx_resp_GetErrStatus_AfterDetach = new QITestResult("TD_1_11_8 : Verify GET[Error Status] response", 8);

                // The first identification phase is searched with no start index, so it is the
                // earliest one in the capture.
                QIPhaseControl ID_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (ID_Phase != null)
                {
                    QIMsg msg_SignalStrpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ID_Phase, MsgType.Signal_Strength);
                    if (msg_SignalStrpkt != null)
                    {
                        // Averages Vrect over VRECT_PING2_VALIDATION_DUR starting 0.01 before the
                        // signal strength packet; a packet starting at 2.50 gives a window from
                        // 2.49 to 2.49 plus that duration.
                        double measuredvrect_ping2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(Constant.LP_COLLECTOR_VRECT, msg_SignalStrpkt.dStartTime - 0.01, Constant.VRECT_PING2_VALIDATION_DUR);
                        // Both bounds are exclusive, so a reading equal to either limit fails.
                        if (measuredvrect_ping2 > Constant.VRECT_PING2_MIN && measuredvrect_ping2 < Constant.VRECT_PING2_MAX)
                        {
                            ErrStatus_vrect_ping2.UpdateTestResult(TestResult.PASS);
                            // The mapped window matches the averaging window, so the report shows
                            // the exact span that was measured.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ErrStatus_vrect_ping2, msg_SignalStrpkt.GlobalPktIndex, msg_SignalStrpkt.dStartTime - 0.01, msg_SignalStrpkt.dStartTime - 0.01 + Constant.VRECT_PING2_VALIDATION_DUR, "Measured vrect_ping2 is " + measuredvrect_ping2.FormatVolt());
                            // verify PTx response to Configuration packets
                            QIMsg msg_Config = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ID_Phase, MsgType.Configuration);
                            if (msg_Config != null)
                            {
                                // Finds the PTx reply to the configuration packet within the
                                // identification phase; it passes only if it is a NAK.
                                QIMsg QImsg_ConfigResp = ObjComm.obj_MPPhelper.GetQImessageResponse(ID_Phase.qIMsgs, msg_Config, MsgDecodedEnum.NAK);
                                if (QImsg_ConfigResp != null)
                                {
                                    PTx_FSKNAK_BeforeErrStatusSRQ.UpdateTestResult((uint)QImsg_ConfigResp.msgType == (uint)MsgType.NAK ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTx_FSKNAK_BeforeErrStatusSRQ, QImsg_ConfigResp, "Response for Configuration packet at " + QImsg_ConfigResp.dStartTime.FormatTime());
                                    // This subtest is added whether the reply was a NAK or not,
                                    // and the walk continues in both cases.
                                    testobj.AddTest(PTx_FSKNAK_BeforeErrStatusSRQ); // add pass/failure/info testcase to Package testresult

                                    // The negotiation phase is searched after the first
                                    // identification phase's index and must contain a Get_Op_Fq
                                    // packet.
                                    QIPhaseControl Negotiation_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ID_Phase.index, 0, MsgType.Get_Op_Fq);
                                    if (Negotiation_Phase != null)
                                    {


                                        // Picks the GET packet whose register address decodes to
                                        // the ErrorStatus index.
                                        QIMsg msg_GetError = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation_Phase.qIMsgs, MsgType.Get_Op_Fq, MsgDecodedEnum.Reg_Addr, (double)OperatingValueIndex.ErrorStatus);
                                        if (msg_GetError != null)
                                        {
                                            QIMsg respfor_getError = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiation_Phase.qIMsgs, msg_GetError, MsgDecodedEnum.NAK);
                                            if (respfor_getError != null)
                                            {
                                                // The Reg_Data value is compared after a cast to
                                                // uint, so only the integer part of the decoded
                                                // value counts.
                                                double errorstatus = respfor_getError.iMsgElements.GetMsgElement(MsgDecodedEnum.Reg_Data).DecodedVal;
                                                // Before the detach, the PTx must report
                                                // PowerTransferContractViolation; any other value
                                                // ends the walk at the else branch below.
                                                if ((uint)errorstatus == (uint)ErrorStatusValue.PowerTransferContractViolation)
                                                {
                                                    PTx_resp_GetErrStatus_BeforeDetach.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTx_resp_GetErrStatus_BeforeDetach, respfor_getError, "response for Get[ErrorStatus] at " + respfor_getError.dStartTime.FormatTime());
                                                    testobj.AddTest(PTx_resp_GetErrStatus_BeforeDetach);

                                                    // Takes the first Specific_Request whose
                                                    // En_and_Opt_Fq_Check element decodes to
                                                    // En_Or_Subset, which is the SRQ/en packet.
                                                    QIMsg msg_srqen = Negotiation_Phase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.En_and_Opt_Fq_Check).DecodedVal == (double)En_and_Opt_Fq_Check.En_Or_Subset);
                                                    if (msg_srqen != null)
                                                    {
                                                        QIMsg QImsg_Resp_SRQen = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiation_Phase.qIMsgs, msg_srqen, MsgDecodedEnum.NAK);

                                                        if (QImsg_Resp_SRQen != null)
                                                        {
                                                            // A NAK to SRQ/en passes; any other response fails.
                                                            ErrStatus_SrqEN.UpdateTestResult((uint)QImsg_Resp_SRQen.msgType == (uint)MsgType.NAK ? TestResult.PASS : TestResult.FAIL);
                                                            // This subtest is added whether the response was a
                                                            // NAK or not, and the walk continues to the
                                                            // termination check.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ErrStatus_SrqEN, QImsg_Resp_SRQen, "response for SRQ/en packet was found at " + QImsg_Resp_SRQen.dStartTime.FormatTime());
                                                            testobj.AddTest(ErrStatus_SrqEN);

                                                            // The power-transfer phase after negotiation, ending
                                                            // in End Power Transfer, is treated as the detach;
                                                            // if it is missing, the termination subtest fails
                                                            // with "Detach phase was not found".
                                                            QIPhaseControl Power_Transfer_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, Negotiation_Phase.index, 0, MsgType.End_Power_Transfer);
                                                            if (Power_Transfer_Phase != null)
                                                            {
                                                                QIMsg msg_EPT = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(Power_Transfer_Phase, MsgType.End_Power_Transfer);
                                                                // A second power-transfer phase with RST packets
                                                                // decides which message the termination time is
                                                                // measured against.
                                                                QIPhaseControl PowerTransfer_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerTransfer_Phase_2, Negotiation_Phase.index, 0, MsgType.RST, 0);
                                                                if (PowerTransfer_Phase_2 == null)
                                                                {
                                                                    // With no second phase, the termination time runs
                                                                    // from the SRQ/en response to the EPT.
                                                                    ObjComm.obj_MPPhelper.GetT_terminate(PTx_terminatePower, msg_EPT, QImsg_Resp_SRQen, isFail: false);
                                                                }
                                                                else
                                                                {
                                                                    // Otherwise the reference is the last RST packet
                                                                    // matched on Nominal_Modulation_Depth with
                                                                    // RECTIFIED_POWER_DELTA; if it is absent, the
                                                                    // termination subtest fails.
                                                                    QIMsg msg_rectified_power = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PowerTransfer_Phase_2.qIMsgs, MsgType.RST, MsgDecodedEnum.Nominal_Modulation_Depth, Constant.RECTIFIED_POWER_DELTA);
                                                                    if (msg_rectified_power != null)
                                                                    {
                                                                        ObjComm.obj_MPPhelper.GetT_terminate(PTx_terminatePower, msg_EPT, msg_rectified_power, isFail: false);

                                                                    }
                                                                    else
                                                                    {
                                                                        PTx_terminatePower.UpdateTestDesc("EPT/rst packet was not in PT phase");
                                                                        PTx_terminatePower.UpdateTestResult(TestResult.FAIL);
                                                                    }

                                                                }
                                                                // The termination subtest is added on both branches
                                                                // before the walk moves to re-identification.
                                                                testobj.AddTest(PTx_terminatePower);

                                                                // The re-identification phase is searched after the
                                                                // detach phase's index and must contain a
                                                                // Signal_Strength packet.
                                                                QIPhaseControl ID_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Power_Transfer_Phase.index, 0, MsgType.Signal_Strength);
                                                                if (ID_Phase_2 != null)
                                                                {
                                                                    QIMsg msg_SignalStrpkt2 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ID_Phase_2, MsgType.Signal_Strength);

                                                                    if (msg_SignalStrpkt2 != null)
                                                                    {
                                                                        // Uses the same averaging window as the first
                                                                        // measurement: 0.01 before the packet start, for
                                                                        // VRECT_PING2_VALIDATION_DUR.
                                                                        double measuredvrect_ping2_2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(Constant.LP_COLLECTOR_VRECT, msg_SignalStrpkt2.dStartTime - 0.01, Constant.VRECT_PING2_VALIDATION_DUR);
                                                                        // Unlike the first check, these bounds are literal
                                                                        // and inclusive, so 4 and 8 themselves pass; on a
                                                                        // pass no Vrect subtest is added.
                                                                        if (measuredvrect_ping2_2 >= 4 && measuredvrect_ping2_2 <= 8)
                                                                        {
                                                                            // verify PTx response to Configuration packets
                                                                            QIMsg msg_Config_1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ID_Phase_2, MsgType.Configuration);
                                                                            if (msg_Config_1 != null)
                                                                            {
                                                                                QIMsg QImsg_ConfigResp_1 = ObjComm.obj_MPPhelper.GetQImessageResponse(ID_Phase_2.qIMsgs, msg_Config_1, MsgDecodedEnum.NAK);
                                                                                if (QImsg_ConfigResp_1 != null)
                                                                                {
                                                                                    // In re-identification, the reply to the
                                                                                    // configuration packet passes only when its type is
                                                                                    // ND; any other type is recorded as FAIL and the
                                                                                    // walk continues.
                                                                                    PTx_FSKNAK_AfterErrStatusSRQ.UpdateTestResult((uint)QImsg_ConfigResp_1.msgType == (uint)MsgType.ND ? TestResult.PASS : TestResult.FAIL);
                                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTx_FSKNAK_AfterErrStatusSRQ, QImsg_ConfigResp_1, "Response for Configuration packet at " + QImsg_ConfigResp_1.dStartTime.FormatTime());
                                                                                    testobj.AddTest(PTx_FSKNAK_AfterErrStatusSRQ); // add pass/failure/info testcase to Package testresult

                                                                                    // The second negotiation phase is searched after the
                                                                                    // re-identification phase's index.
                                                                                    QIPhaseControl Negotiation_Phase_2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ID_Phase_2.index, 0, MsgType.Get_Op_Fq);
                                                                                    if (Negotiation_Phase_2 != null)
                                                                                    {
                                                                                        QIMsg msg_GetError_1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Negotiation_Phase_2.qIMsgs, MsgType.Get_Op_Fq, MsgDecodedEnum.Reg_Addr, (double)OperatingValueIndex.ErrorStatus);
                                                                                        if (msg_GetError_1 != null)
                                                                                        {
                                                                                            QIMsg respfor_getError_1 = ObjComm.obj_MPPhelper.GetQImessageResponse(Negotiation_Phase_2.qIMsgs, msg_GetError_1, MsgDecodedEnum.NAK);
                                                                                            if (respfor_getError_1 != null)
                                                                                            {
                                                                                                double errorstatus_1 = respfor_getError_1.iMsgElements.GetMsgElement(MsgDecodedEnum.Reg_Data).DecodedVal;
                                                                                                // After the detach, the error status must be back to
                                                                                                // NoError; the result is recorded as PASS or FAIL,
                                                                                                // and this is the last check.
                                                                                                PTx_resp_GetErrStatus_AfterDetach.UpdateTestResult((uint)errorstatus_1 == (uint)ErrorStatusValue.NoError ? TestResult.PASS : TestResult.FAIL);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTx_resp_GetErrStatus_AfterDetach, respfor_getError_1, "response for Get[ErrorStatus] at " + respfor_getError_1.dStartTime.FormatTime());
                                                                                                testobj.AddTest(PTx_resp_GetErrStatus_AfterDetach);
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                // Reached when the second GET[Error Status] got no
                                                                                                // response.
                                                                                                PTx_resp_GetErrStatus_AfterDetach.UpdateTestDesc(" response for GET[Error Status] packet was not found after vrect_ping1 in limit ");
                                                                                                PTx_resp_GetErrStatus_AfterDetach.UpdateTestResult(TestResult.FAIL);
                                                                                                testobj.AddTest(PTx_resp_GetErrStatus_AfterDetach);
                                                                                            }

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Reached when no GET packet addressed to
                                                                                            // ErrorStatus is in the second negotiation phase.
                                                                                            PTx_resp_GetErrStatus_AfterDetach.UpdateTestDesc("GET[Error Status] packet was not found after vrect_ping1 in limit ");
                                                                                            PTx_resp_GetErrStatus_AfterDetach.UpdateTestResult(TestResult.FAIL);
                                                                                            testobj.AddTest(PTx_resp_GetErrStatus_AfterDetach);
                                                                                        }

                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Reached when no negotiation phase with Get_Op_Fq
                                                                                        // follows the re-identification phase.
                                                                                        PTx_resp_GetErrStatus_AfterDetach.UpdateTestDesc("Negotiation_Phase phase was not found after vrect_ping1 in limit ");
                                                                                        PTx_resp_GetErrStatus_AfterDetach.UpdateTestResult(TestResult.FAIL);
                                                                                        testobj.AddTest(PTx_resp_GetErrStatus_AfterDetach);
                                                                                    }

                                                                                }
                                                                                else
                                                                                {
                                                                                    // All failures in the re-identification branch are
                                                                                    // reported on one of the two after-detach subtests,
                                                                                    // so the report names the step that stopped.
                                                                                    PTx_FSKNAK_AfterErrStatusSRQ.UpdateTestDesc("Response for Configuration packet was not found in re_identification phase");
                                                                                    PTx_FSKNAK_AfterErrStatusSRQ.UpdateTestResult(TestResult.FAIL);
                                                                                    testobj.AddTest(PTx_FSKNAK_AfterErrStatusSRQ);
                                                                                }

                                                                            }
                                                                            else
                                                                            {
                                                                                // Reached when the re-identification phase has no
                                                                                // configuration packet.
                                                                                PTx_FSKNAK_AfterErrStatusSRQ.UpdateTestDesc("Configuration packet was not found in re_identification phase");
                                                                                PTx_FSKNAK_AfterErrStatusSRQ.UpdateTestResult(TestResult.FAIL);
                                                                                testobj.AddTest(PTx_FSKNAK_AfterErrStatusSRQ);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            // A Vrect outside the inclusive range fails with the
                                                                            // measured value and the window mapped.
                                                                            ErrStatus_vrect_ping1.UpdateTestResult(TestResult.FAIL);
                                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ErrStatus_vrect_ping1, msg_SignalStrpkt2.GlobalPktIndex, msg_SignalStrpkt2.dStartTime - 0.01, msg_SignalStrpkt2.dStartTime - 0.01 + Constant.VRECT_PING2_VALIDATION_DUR, "Measured Vrect_ping1 is " + measuredvrect_ping2_2.FormatVolt());
                                                                            testobj.AddTest(ErrStatus_vrect_ping1);
                                                                        }

                                                                    }
                                                                    else
                                                                    {
                                                                        // Reached when the re-identification phase has no
                                                                        // Signal Strength packet.
                                                                        ErrStatus_vrect_ping1.UpdateTestDesc("Signal Strength Data packet was not found in ID Phase, after detach phase");
                                                                        ErrStatus_vrect_ping1.UpdateTestResult(TestResult.FAIL);
                                                                        testobj.AddTest(ErrStatus_vrect_ping1);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    // Reached when no identification phase follows the
                                                                    // detach.
                                                                    ErrStatus_vrect_ping1.UpdateTestDesc("ID phase  was not found, after detach");
                                                                    ErrStatus_vrect_ping1.UpdateTestResult(TestResult.FAIL);
                                                                    testobj.AddTest(ErrStatus_vrect_ping1);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                // Without the detach phase, neither the termination
                                                                // time nor re-identification is checked.
                                                                PTx_terminatePower.UpdateTestDesc("Detach phase was not found");
                                                                PTx_terminatePower.UpdateTestResult(TestResult.FAIL);
                                                                testobj.AddTest(PTx_terminatePower);
                                                            }


                                                        }
                                                        else
                                                        {
                                                            // A SRQ/en with no response ends the walk before the
                                                            // termination check.
                                                            ErrStatus_SrqEN.UpdateTestDesc("Response for SRQ/en packet was not found");
                                                            ErrStatus_SrqEN.UpdateTestResult(TestResult.FAIL);
                                                            testobj.AddTest(ErrStatus_SrqEN);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Reached when negotiation holds no Specific_Request
                                                        // with En_Or_Subset.
                                                        ErrStatus_SrqEN.UpdateTestDesc("SRQ/en packet was not found");
                                                        ErrStatus_SrqEN.UpdateTestResult(TestResult.FAIL);
                                                        testobj.AddTest(ErrStatus_SrqEN);
                                                    }
                                                }
                                                else
                                                {
                                                    // Error status other than
                                                    // PowerTransferContractViolation: the response is
                                                    // still mapped so the report shows the value that
                                                    // was read.
                                                    PTx_resp_GetErrStatus_BeforeDetach.UpdateTestResult(TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PTx_resp_GetErrStatus_BeforeDetach, respfor_getError, "response for Get[ErrorStatus] at " + respfor_getError.dStartTime.FormatTime());
                                                    testobj.AddTest(PTx_resp_GetErrStatus_BeforeDetach);
                                                }

                                            }
                                            else
                                            {
                                                // Reached when the first GET[Error Status] got no
                                                // response.
                                                PTx_resp_GetErrStatus_BeforeDetach.UpdateTestDesc("response for Get[ErrorStatus] was not found , verify & rerun");
                                                PTx_resp_GetErrStatus_BeforeDetach.UpdateTestResult(TestResult.FAIL);
                                                testobj.AddTest(PTx_resp_GetErrStatus_BeforeDetach);
                                            }

                                        }
                                        else
                                        {
                                            // Reached when negotiation has no GET addressed to
                                            // ErrorStatus.
                                            PTx_resp_GetErrStatus_BeforeDetach.UpdateTestDesc("Get[ErrorStatus] packet was not found , verify & rerun");
                                            PTx_resp_GetErrStatus_BeforeDetach.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(PTx_resp_GetErrStatus_BeforeDetach);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when no negotiation phase with Get_Op_Fq follows
                                        // the first identification phase.
                                        PTx_resp_GetErrStatus_BeforeDetach.UpdateTestDesc("negphase was not found , verify & rerun");
                                        PTx_resp_GetErrStatus_BeforeDetach.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(PTx_resp_GetErrStatus_BeforeDetach);
                                    }
                                }
                                else
                                {
                                    // Reached when the first configuration packet got no response.
                                    PTx_FSKNAK_BeforeErrStatusSRQ.UpdateTestDesc("Response for Configuration packet was not found");
                                    PTx_FSKNAK_BeforeErrStatusSRQ.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(PTx_FSKNAK_BeforeErrStatusSRQ);
                                }
                            }
                            else
                            {
                                // Reached when the first identification phase has no configuration
                                // packet.
                                PTx_FSKNAK_BeforeErrStatusSRQ.UpdateTestDesc("configuration packet was not found, verify & rerun");
                                PTx_FSKNAK_BeforeErrStatusSRQ.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(PTx_FSKNAK_BeforeErrStatusSRQ);
                            }
                        }
                        else
                        {
                            // A first Vrect outside the exclusive limits fails with the measured
                            // value and window mapped, and ends the walk.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ErrStatus_vrect_ping2, msg_SignalStrpkt.GlobalPktIndex, msg_SignalStrpkt.dStartTime - 0.01, msg_SignalStrpkt.dStartTime - 0.01 + Constant.VRECT_PING2_VALIDATION_DUR, "Measured vrect_ping2 is " + measuredvrect_ping2.FormatVolt());
                            ErrStatus_vrect_ping2.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(ErrStatus_vrect_ping2);
                        }
                    }
                    else
                    {
                        // Without a Signal Strength packet no Vrect can be measured, so validation
                        // stops here.
                        ErrStatus_IdPhase.UpdateTestDesc("Signal Strength Packet was not found in ID Phase, verify & rerun");
                        ErrStatus_IdPhase.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(ErrStatus_IdPhase);
                    }
                }
                else
                {
                    // Without the first identification phase nothing else can be checked.
                    ErrStatus_IdPhase.UpdateTestDesc("ID Phase was not found, verify & rerun");
                    ErrStatus_IdPhase.UpdateTestResult(TestResult.FAIL);
                    testobj.AddTest(ErrStatus_IdPhase);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; subtests already added to testobj remain in the
                // report.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return (bTestResults);

        }
    }
}

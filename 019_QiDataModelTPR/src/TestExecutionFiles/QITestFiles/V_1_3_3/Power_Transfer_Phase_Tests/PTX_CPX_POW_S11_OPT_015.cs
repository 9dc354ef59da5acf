/*
 * Runs one compliance case in which the tester is given a proprietary message to send, then grades
 * the captured packet log. When the case is selected, ExecuteTestcase builds the message id and
 * its body, starts the scripted case and drives detection. It then waits for the prompts from
 * AddStatusMsgs and stores the capture in qIvalidationhelpers. ValidateTest passes the first
 * capture to ValidateSubTest. That method finds the power-transfer phase holding RP/0, counts the
 * Proprietary packets in the Calibration Phase before it and checks the Identification packet's
 * version in the configuration phase before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ValidateTest depends on ExecuteTestcase having added a capture to qIvalidationhelpers first.
    /// </summary>
    class PTX_CPX_POW_S11_OPT_015 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is started and stopped even when the case is not selected. In that case
        /// nothing is captured, and validation later reports Tester_Internal_Errors.
        /// </summary>
        public override Boolean ExecuteTestcase()
        {
            Boolean iRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> payload = new List<byte>();
                payload.Add((byte)MsgId.MSG_ID_PROPRIETARY); // Proprietary Msg ID
                // UpdatePayload is called with the same id that was written as the first byte, so
                // the id and its body must be changed together. Both reach StartTestCase_V_1_3 as
                // AdditionalBytes.
                payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgId.MSG_ID_PROPRIETARY)); // Proprietary Msg Payload
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Apart from AdditionalBytes, these arguments match those used by
                // PTX_CPX_POW_S11_OPT_002 and PTX_CPX_POW_S11_OPT_019.
                ObjComm.StartTestCase_V_1_3(53, CoilType.Proximity_SizeMatch, SectionID.PLA, true, AdditionalBytes: payload);
                ObjComm.Pol_UserInteractions(TestAction.PerformAction, CoilType.Default);
                // The pause sits between the PerformAction interaction with the default coil and
                // the detection start with the size-matched proximity coil.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DeviceDetectionStart, CoilType.Proximity_SizeMatch);
                // The capture is taken only after this wait on the Specific Request and
                // Proprietary prompts returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The stored capture uses the default ComplianceSubtestEnum and the coil used for
                // detection. Only the first capture in the list is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Proximity_SizeMatch));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return iRetVal;
        }
        /// <summary>
        /// With no capture stored, the whole case becomes Tester_Internal_Errors with a re-run
        /// message, and ValidateSubTest is skipped.
        /// </summary>
        public override bool ValidateTest()
        {
            Boolean iRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                iRetVal = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Internal_Errors);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return iRetVal;
        }

        /// <summary>
        /// Sub-results 0 (RP/0), 1 (PROP/20) and 2 (ID version) are added to qITest in index order.
        /// If the power-transfer phase or its RP/0 packet is missing, only sub-result 0 is added,
        /// as FAIL. Here qIPhase_Cailb holds the power-transfer phase, and qIPhase_Power_Transfer
        /// holds the Calibration Phase found before it.
        /// </summary>
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean iRetVal = false;
            try
            {
                QITestResult qitest_ExpECho_Resp_4_RP_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qitest_PropECho_Resp_5_PROP_ID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PROP/20 Packet", 1);
                QITestResult qitest_PPP_ID_ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Minor version of ID Packet", 2);

                // Expect a power cycle of the BSUT followed by BSUT going into PT phase over at most two Power Transfer Phases
                QIPhaseControl qIPhase_Cailb = ObjComm.objhelper.GetExpectedQIphase(
                                                                                qIvalidationhelper.QIPhaseControl,
                                                                                Phase_Type.Power_transfer_Phase,
                                                                                0,
                                                                                0,
                                                                                MsgType.RPo);
                if (qIPhase_Cailb != null)
                {
                    // PASS is recorded when the phase is found, and it is replaced by FAIL below
                    // if no RP/0 packet can be taken from the phase.
                    qitest_ExpECho_Resp_4_RP_0.UpdateTestResult(TestResult.PASS);
                    QIMsg qIMsg_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(
                                                                qIPhase: qIPhase_Cailb,
                                                                expectedMsg: MsgType.RPo,
                                                                ICount: 1);
                    if (qIMsg_RP != null)
                    {
                        // The time prints with at most two decimals, so 12.3456 shows as 12.35.
                        qitest_ExpECho_Resp_4_RP_0.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"));
                        qITest.AddTest(qitest_ExpECho_Resp_4_RP_0);
                        // Calibration Phase
                        QIPhaseControl qIPhase_Power_Transfer = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                        Phase_Type.Calibration_Phase,
                                                                                        qIPhase_Cailb.index);
                        // If no Calibration Phase precedes the power-transfer phase, sub-result 1
                        // records a tester error. The ID check below still runs.
                        if (qIPhase_Power_Transfer != null)
                        {
                            // Only packets inside the Calibration Phase are counted. Three or more
                            // Proprietary packets pass, so 3 gives PASS with "Tester sent 3
                            // PROP/20 packets", while 1 gives Tester_Internal_Errors with "Tester
                            // sent 1 PROP/20 packets".
                            List<QIMsg> qIMsg_Proprietary = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_Power_Transfer.qIMsgs, MsgType.Proprietary);
                            if (qIMsg_Proprietary.Count >= 3)
                            {
                                qitest_PropECho_Resp_5_PROP_ID.UpdateTestResult(TestResult.PASS);
                                // The first Proprietary packet's global index is attached to the
                                // sub-result, with its start time used for both timing values.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(
                                    qitest_PropECho_Resp_5_PROP_ID,
                                    qIMsg_Proprietary.First().GlobalPktIndex,
                                    qIMsg_Proprietary.First().dStartTime,
                                    qIMsg_Proprietary.First().dStartTime);
                            }
                            else
                            {
                                qitest_PropECho_Resp_5_PROP_ID.UpdateTestResult(TestResult.Tester_Internal_Errors);
                            }
                            qitest_PropECho_Resp_5_PROP_ID.UpdateTestDesc("Tester sent " + qIMsg_Proprietary.Count + " PROP/20 packets");
                        }
                        else
                        {
                            qitest_PropECho_Resp_5_PROP_ID.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qitest_PropECho_Resp_5_PROP_ID.UpdateTestResult(TestResult.Tester_Internal_Errors);
                        }
                        qITest.AddTest(qitest_PropECho_Resp_5_PROP_ID);
                        // This lookup uses the same qIPhase_Cailb.index bound as the Calibration
                        // search, so both phases are searched before the same power-transfer
                        // phase.
                        QIPhaseControl qIPhase_Cfg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                            Phase_Type.Identification_And_Configuration_Phase,
                                                                                            qIPhase_Cailb.index);
                        if (qIPhase_Cfg != null)
                        {
                            // If the configuration phase has no Identification packet, Find yields
                            // null and that null is passed to the check, which expects major 2 and
                            // minor 1.
                            ObjComm.objhelper.VerifyIdentificationPacket(qitest_PPP_ID_,
                                                            qIMsg: qIPhase_Cfg.qIMsgs.Find(x => x.msgType == MsgType.Identification),
                                                            fIdPkt_time: -1,
                                                            iExpMajorVer: 2,
                                                            iExpMinorVer: 1,
                                                            iIdPkt_Ver: 0);
                        }
                        else
                        {
                            qitest_PPP_ID_.UpdateTestDesc("BSUT could not enter into Configuration Phase.");
                            qitest_PPP_ID_.UpdateTestResult(TestResult.Tester_Internal_Errors);
                        }
                        // Sub-result 2 is always added once RP/0 was found, whether it was graded
                        // or marked as a configuration-phase error.
                        qITest.AddTest(qitest_PPP_ID_);
                    }
                    else
                    {
                        // Tester did not send the RP/0 packet
                        qitest_ExpECho_Resp_4_RP_0.UpdateTestResult(TestResult.FAIL);
                        qitest_ExpECho_Resp_4_RP_0.UpdateTestDesc("Tester failed to send RP/0 Packet .");
                        qITest.AddTest(qitest_ExpECho_Resp_4_RP_0);
                    }
                }
                else
                {
                    // BSUT did not go to power transfer phase
                    qitest_ExpECho_Resp_4_RP_0.UpdateTestDesc("BSUT could not enter into Power transfer phase with RP/0 packet.");
                    qitest_ExpECho_Resp_4_RP_0.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qitest_ExpECho_Resp_4_RP_0);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, with the test id. The method still returns false,
                // and any sub-results added before the throw remain in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enabled, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return iRetVal;
        }
        /// <summary>
        /// The capture waits on a Specific Request followed by a Proprietary packet. Each entry
        /// pairs its packet type with the operator prompts for the seen and not-yet-seen cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listStatusMsgs = new List<StatusMessageElement>();
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Proprietary, false, 2, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester sent Prop/20 data packet.", strNotreceivedExpData = "Tester yet to send Prop/20 data packet, please adjust the coil!" });
            return new StatusMessage(listStatusMsgs, 2);
        }
    }
}

/*
 * Runs one compliance case in which the tester is given a packet with the header byte 231 to send,
 * then grades the captured packet log. When the case is selected, ExecuteTestcase builds that
 * packet, starts the scripted case and drives detection. It then waits for the prompts from
 * AddStatusMsgs and stores the capture in qIvalidationhelpers. ValidateTest passes the first
 * capture to ValidateSubTest. That method finds the power-transfer phase holding RP/0, counts the
 * Reserved packets in the Calibration Phase before it and checks the Identification packet's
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
    /// Grading depends on a capture that ExecuteTestcase adds to qIvalidationhelpers, so
    /// ExecuteTestcase runs first.
    /// </summary>
    class PTX_CPX_POW_S11_OPT_019 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run even for an unselected case, and such a run leaves
        /// qIvalidationhelpers empty.
        /// </summary>
        public override Boolean ExecuteTestcase()
        {
            Boolean iRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> payload = new List<byte>();
                payload.Add((byte)231); // Reserved Pkt Idr
                // The same 231 is given to UpdatePayload, so the header byte and the body built
                // for it must be changed together. Both are passed on as AdditionalBytes.
                payload.AddRange(ObjComm.objhelper.UpdatePayload(231)); // Reserved Pkt Msg Payload
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Only AdditionalBytes differs from the start call in the other two cases here.
                ObjComm.StartTestCase_V_1_3(53, CoilType.Proximity_SizeMatch, SectionID.PLA, true, AdditionalBytes: payload);
                ObjComm.Pol_UserInteractions(TestAction.PerformAction, CoilType.Default);
                // The pause separates the PerformAction interaction from the detection start with
                // the size-matched proximity coil.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DeviceDetectionStart, CoilType.Proximity_SizeMatch);
                // Waits on the Specific Request and Reserved prompts before the capture is read.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only index 0 of qIvalidationhelpers is graded, with this same coil type recorded
                // alongside the capture.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Proximity_SizeMatch));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return iRetVal;
        }
        /// <summary>
        /// An empty capture list turns the whole case into Tester_Internal_Errors with a re-run
        /// note instead of grading it.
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
        /// Sub-results 0 (RP/0), 1 (Reserved) and 2 (ID version) are added in that order. Without
        /// the power-transfer phase or its RP/0 packet, only sub-result 0 is added, marked FAIL.
        /// qIPhase_Cailb holds the power-transfer phase, and qIPhase_Power_Transfer holds the
        /// Calibration Phase before it. The return value is false on every path.
        /// </summary>
        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean iRetVal = false;
            try
            {
                QITestResult qitest_ExpECho_Resp_4_RP_0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/0 Packet", 0);
                QITestResult qitest_PropECho_Resp_6_Reserved = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved Packet", 1);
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
                    // Finding the phase is enough for an early PASS, which is replaced by FAIL
                    // below when no RP/0 packet is in that phase.
                    qitest_ExpECho_Resp_4_RP_0.UpdateTestResult(TestResult.PASS);
                    QIMsg qIMsg_RP = ObjComm.objhelper.GetExpectedPacketfromPhase(
                                                                qIPhase: qIPhase_Cailb,
                                                                expectedMsg: MsgType.RPo,
                                                                ICount: 1);
                    if (qIMsg_RP != null)
                    {
                        // At most two decimals are printed, so 7.005 shows as 7.01 or 7 depending
                        // on rounding of the double, and 7.2 shows as 7.2.
                        qitest_ExpECho_Resp_4_RP_0.UpdateTestDesc("Tester sent RP/0 packet at " + qIMsg_RP.dStartTime.ToString("0.##"));
                        qITest.AddTest(qitest_ExpECho_Resp_4_RP_0);
                        // Calibration Phase
                        QIPhaseControl qIPhase_Power_Transfer = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                        Phase_Type.Calibration_Phase,
                                                                                        qIPhase_Cailb.index);
                        // When no Calibration Phase precedes the power-transfer phase, sub-result
                        // 1 gets a tester error and the Identification check still follows.
                        if (qIPhase_Power_Transfer != null)
                        {
                            // Reserved packets are counted only within the Calibration Phase. Four
                            // packets give PASS and "Tester sent 4 Reserved packets", while two
                            // give Tester_Internal_Errors.
                            List<QIMsg> qIMsg_Reserved = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase_Power_Transfer.qIMsgs, MsgType.Reserved);
                            if (qIMsg_Reserved.Count >= 3)
                            {
                                qitest_PropECho_Resp_6_Reserved.UpdateTestResult(TestResult.PASS);
                                // The first Reserved packet supplies the global index, and its
                                // start time fills both timing fields.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(
                                    qitest_PropECho_Resp_6_Reserved,
                                    qIMsg_Reserved.First().GlobalPktIndex,
                                    qIMsg_Reserved.First().dStartTime,
                                    qIMsg_Reserved.First().dStartTime);
                            }
                            else
                            {
                                qitest_PropECho_Resp_6_Reserved.UpdateTestResult(TestResult.Tester_Internal_Errors);
                            }
                            qitest_PropECho_Resp_6_Reserved.UpdateTestDesc("Tester sent " + qIMsg_Reserved.Count + " Reserved packets");
                        }
                        else
                        {
                            qitest_PropECho_Resp_6_Reserved.UpdateTestDesc("BSUT could not enter into Calibration Phase.");
                            qitest_PropECho_Resp_6_Reserved.UpdateTestResult(TestResult.Tester_Internal_Errors);
                        }
                        qITest.AddTest(qitest_PropECho_Resp_6_Reserved);
                        // The configuration phase is searched before the same power-transfer
                        // index, independently of the Reserved outcome.
                        QIPhaseControl qIPhase_Cfg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl,
                                                                                            Phase_Type.Identification_And_Configuration_Phase,
                                                                                            qIPhase_Cailb.index);
                        if (qIPhase_Cfg != null)
                        {
                            // A missing Identification packet makes Find return null, which is
                            // passed straight to the check expecting version major 2, minor 1.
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
                    // Without a power-transfer phase holding RP/0, sub-results 1 and 2 are neither
                    // graded nor added.
                    qitest_ExpECho_Resp_4_RP_0.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qitest_ExpECho_Resp_4_RP_0);
                }
            }
            catch (Exception ex)
            {
                // An exception is logged with the test id and stops further grading. Any
                // sub-results already added stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enabled, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return iRetVal;
        }
        /// <summary>
        /// The capture waits on a Specific Request and then a Reserved packet. Each entry carries
        /// the operator prompts for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listStatusMsgs = new List<StatusMessageElement>();
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            listStatusMsgs.Add(new StatusMessageElement(MsgType.Reserved, false, 2, MsgDecodedEnum.DECODED_ID_IDENTCFG_CHR) { strReceivedExpData = "Tester sent Reserved data packet.", strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!" });
            return new StatusMessage(listStatusMsgs, 2);
        }
    }
}

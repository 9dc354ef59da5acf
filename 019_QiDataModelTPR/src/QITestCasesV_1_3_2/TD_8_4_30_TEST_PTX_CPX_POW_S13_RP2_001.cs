/*
 * Runs one Qi compliance test in which the tester sends RP/2 received-power packets
 * (Power_Adjustment value 2) and then grades the recorded traffic. ExecuteTestcase starts the
 * service and test 30, drives a ping and compliance verification, waits against the AddStatusMsgs
 * checklist, and stores the capture. ValidateTest() then reads the first capture and asks for a
 * power transfer phase that holds an RP packet with value 2. It records a phase check and an RP/2
 * count check. When the count check passes, it adds one shared response result, which each RP/2
 * packet's reply overwrites in turn.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The capture list is the only state shared between ExecuteTestcase and ValidateTest, so both
    /// must run on one instance.
    /// </summary>
    class TD_8_4_30_TEST_PTX_CPX_POW_S13_RP2_001 : iTestCase
    {
        /// <summary>
        /// Tester link for all service, command and message calls; the constructor sets it from
        /// GetTesterCommCfgObject.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        List<QIvalidationhelper> _qivalidation = null;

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

        public TD_8_4_30_TEST_PTX_CPX_POW_S13_RP2_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Empty rather than null, so ValidateTest can test Count before any capture exists.
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Executing the test case
        /// </summary>
        /// <returns>Always false</returns>
        public bool ExecuteTestcase()
        {
            bool passed = false;
            // The service is opened before the selection check, so an unselected test still starts
            // and stops it.
            ObjComm.Start_Service(testCase.TestId,null,false,223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Test number 30 with no extra payload.
                ObjComm.StartTestCase_V_1_3(30, CoilType.Primary, SectionID.Input_voltage, true, true, null, false, -1, true, 0, false,false,-1);
                ObjComm.Pol_UserInteractions(TestAction.AppPing, CoilType.Secondary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.QiComplianceVerification, CoilType.Primary, true, true, false);
                // Uses the literal 180 as its wait value, where the RP/0 and RP/1 tests pass
                // QITimingParameters._2_MinutesDelay.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the recorded traffic as a compliance-testing capture for the primary
                // coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceTesting, CoilType.Primary));
            }
            // Runs whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId,null,false);
            return passed;
        }
        /// <summary>
        /// Validating testcases
        /// </summary>
        /// <returns>Validate Test cases</returns>
        public bool ValidateTest()
        {
            bool passed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated; sub-results are added to TestResultObject.
                passed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current result once the sub-results are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no capture was stored, for example because the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return passed;

        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool allpassed = false;
            try
            {
                QITestResult qIfoptimizationPhaseResult = new QITestResult("TD_8_4_30 : Verify Calbration Phase", 1);
                QITestResult qIRPpacket = new QITestResult("TD_8_4_30 : Verify RP/2 packets", 2);
                QITestResult qIRPpacketResponse = new QITestResult("TD_8_4_30 : Verify Response of RP/2 packets", 3);
                // PTx_CPC and PTx_MPC modes report these checks under TD_8_4_31 instead of
                // TD_8_4_30.
                if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                {
                    qIfoptimizationPhaseResult = new QITestResult("TD_8_4_31 : Verify Calbration Phase", 1);
                    qIRPpacket = new QITestResult("TD_8_4_31 : Verify RP/2 packets", 2);
                    qIRPpacketResponse = new QITestResult("TD_8_4_31 : Verify Response of RP/2 packets", 3);
                }
                // Unlike the other two tests, this lookup asks for a Power_transfer_Phase that
                // contains an RP packet decoding to Power_Adjustment value 2. A null result leads
                // straight to the FAIL branch.
                QIPhaseControl qInegotiationPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ReceivedPowerDataPacket_MPP, 2, MsgDecodedEnum.Power_Adjustment);
                if (qInegotiationPhase != null)
                {
                    qIfoptimizationPhaseResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qIfoptimizationPhaseResult);
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    // Keeps the RP packets of the found phase whose Power_Adjustment decodes to 2.
                    List<QIMsg> qIMsg =ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qInegotiationPhase.qIMsgs, MsgType.ReceivedPowerDataPacket_MPP);
                    foreach (QIMsg QI in qIMsg)
                    {
                        QIMsgElement Qm = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements,MsgDecodedEnum.Power_Adjustment);
                        if (Qm.DecodedVal == 2)
                            qIMsgs.Add(QI);
                    }
                    // One RP/2 packet is enough for PASS.
                    if (qIMsgs.Count >= 1)
                        qIRPpacket.UpdateTestResult(TestResult.PASS);
                    else
                        qIRPpacket.UpdateTestResult(TestResult.FAIL);
                        qIRPpacket.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " RP/2 packets", -1);
                    // The timing link is made only when the count is above 1, so a single RP/2
                    // packet passes without a link.
                    if (qIMsgs.Count > 1)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacket, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                    qITest.AddTest(qIRPpacket);
                    // Response checking happens only when the count check passed.
                    if (qIRPpacket.TestResult == TestResult.PASS)
                    {
                        // One result object covers all RP/2 packets; it is made once, before the
                        // loop.
                        qIRPpacketResponse = new QITestResult("TD_8_4_30 : Verify Response of RP/2 packets", 3);
                        if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                            qIRPpacketResponse = new QITestResult("TD_8_4_31 : Verify Response of RP/2 packets", 3);
                        // Each packet that gets a reply overwrites the shared result, description
                        // and timing link. With replies ACK then NAK, the final entry shows
                        // InProgress and the NAK's timing.
                        foreach (QIMsg qIMsg1 in qIMsgs)
                        {
                            var qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg1, MsgDecodedEnum.Message_received);
                            // A packet with no reply leaves the shared result as it was, so a
                            // missing reply is never recorded as FAIL here.
                            if (qIMsgResponse != null)
                            {
                                // ACK and WaitACK pass; NAK and a no-response entry are marked
                                // InProgress; any other type keeps the previous result.
                                if(qIMsgResponse.msgType == MsgType.ACK || qIMsgResponse.msgType == MsgType.WaitACK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.PASS);
                                else if (qIMsgResponse.msgType == MsgType.NAK || qIMsgResponse.msgType == MsgType.NoResponsePacket_ACK_NAK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.InProgress);//NR for items which shows no response for NAK
                                qIRPpacketResponse.UpdateTestDesc("Response observed for RP/2 packet at "+StaticHelpers.FormatTime(qIMsg1.dStartTime) + " is " + qIMsgResponse.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacketResponse, qIMsgResponse.GlobalPktIndex,qIMsgResponse.dStartTime,qIMsgResponse.dStopTime);
                            }
                        }
                        // Added once after the loop, so at most one response entry appears however
                        // many RP/2 packets there are.
                        qITest.AddTest(qIRPpacketResponse);
                    }
                }
                else
                {
                    // Reached when no power transfer phase with an RP/2 packet was found.
                    qIfoptimizationPhaseResult.UpdateTestDesc("BSUT could not enter into Calibration phase with atleast one RP/2 packet..",-1);
                    qIfoptimizationPhaseResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qIfoptimizationPhaseResult);
                }
            }
            catch (Exception ex)
            {
                // Logged with the test id and swallowed; sub-results already added remain in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + "--> ValidateTest()" + ex);
            }
            // The outcome is read from qITest; this flag is never set to true.
            return allpassed;
        }

        public StatusMessage AddStatusMsgs()
        {
            // Waits first for the tester's identification packet, then for an RP packet.
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            var elem = new StatusMessageElement(MsgType.TransmitPowerIdentificationPacket, false,
            1, MsgDecodedEnum.Message_received);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(elem);
            elem = new StatusMessageElement(MsgType.ReceivedPowerDataPacket_MPP, false,
            2, MsgDecodedEnum.Power_Adjustment, 2);
            elem.strReceivedExpData = "Tester sent RP/2 data packet.";
            elem.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            elements.Add(elem);
            // Gives waitforvalidMsgs a received and a not-yet-received text for each step of the
            // checklist.
            return new StatusMessage(elements, 2);
        }
    }
}

/*
 * Runs one Qi compliance test in which the tester sends RP/1 received-power packets
 * (Power_Adjustment value 1) and then grades the recorded traffic. ExecuteTestcase starts the
 * service, starts test 29 and drives a ping and compliance verification. It waits against the
 * AddStatusMsgs checklist and stores the capture in qIvalidationhelpers. In PTx_MPC mode it first
 * builds a start payload. ValidateTest() then reads the first capture. Through the overload it
 * adds a power transfer phase check and a check needing at least one RP/1 packet. When that count
 * check passes, it adds one response check per RP/1 packet.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static AppFrameWork.StaticHelpers;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// ExecuteTestcase and ValidateTest must run on the same instance, because the capture list is
    /// the only state passed between them.
    /// </summary>
    class TD_8_4_29_TEST_PTX_CPX_POW_S13_RP1_001 : iTestCase
    {
        /// <summary>
        /// Tester link used for every service, command and message query here; the constructor
        /// fills it from GetTesterCommCfgObject.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Filled by ExecuteTestcase; only element 0 is validated.
        /// </summary>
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

        public TD_8_4_29_TEST_PTX_CPX_POW_S13_RP1_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list, not null, so the Count check in ValidateTest works before any
            // capture.
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Executing the test case
        /// </summary>
        /// <returns>Always false</returns>
        public bool ExecuteTestcase()
        {
            bool passed = false;
            // Started before the selection check and stopped after it, so an unselected test still
            // opens and closes the service.
            ObjComm.Start_Service(testCase.TestId,null, false,223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The two branches differ only in the payload given to StartTestCase_V_1_3:
                // PTx_MPC mode sends a built payload and every other mode sends null.
                if (LordeLix.QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                {
                    List<byte> payload = new List<byte>();
                    // The payload starts with the bytes EnumDecodeV_1_3 returns for
                    // MA_MPS_Present, and two fixed bytes, 3 then 0, are appended after them.
                    payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MA_MPS_Present,-1);
                    payload.Add(3);
                    payload.Add(0);

                    // Test number 29, with the payload built above in place of null.
                    ObjComm.StartTestCase_V_1_3(29, CoilType.Primary, SectionID.Input_voltage, true, true, payload, false, -1, true, 0, false,false,-1);
                    ObjComm.Pol_UserInteractions(TestAction.AppPing, CoilType.Secondary, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.QiComplianceVerification, CoilType.Primary, true, true, false);
                    // Blocks until the checklist is met or the two-minute delay runs out, then
                    // stores the recorded traffic as one capture for the primary coil.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceTesting, CoilType.Primary));
                }
                else
                {
                    ObjComm.StartTestCase_V_1_3(29, CoilType.Primary, SectionID.Input_voltage, true, true, null, false, -1, true, 0, false,false,-1);
                    ObjComm.Pol_UserInteractions(TestAction.AppPing, CoilType.Secondary, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.QiComplianceVerification, CoilType.Primary, true, true, false);
                    // Same wait and capture as the PTx_MPC branch.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceTesting, CoilType.Primary));
                }
            }
            // Runs for both selected and unselected tests.
            ObjComm.Stop_Service(testCase.TestId,null, false);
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
                // Only the first capture is judged; sub-results go straight into TestResultObject.
                passed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after the sub-results have been added.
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
                QITestResult qiPowerTrasfer = new QITestResult("TD_8_4_29 : Verify Power Transfer Phase", 1);
                QITestResult qIRPpacket = new QITestResult("TD_8_4_29 : Verify RP/1 packets", 2);
                QITestResult qIRPpacketResponse = new QITestResult("TD_8_4_29 : Verify Responses of RP/1 packets", 3);
                // PTx_CPC and PTx_MPC modes report these checks under TD_8_4_30 instead of
                // TD_8_4_29.
                if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                {
                    qiPowerTrasfer = new QITestResult("TD_8_4_30 : Verify Power Transfer Phase", 1);
                    qIRPpacket = new QITestResult("TD_8_4_30 : Verify RP/1 packets", 2);
                    qIRPpacketResponse = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                }
                // Asks for a Power_transfer_Phase with the arguments 0 and 4; a null result skips
                // every packet check and records a single FAIL.
                QIPhaseControl qIPowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 4, MsgType.Unknown);
                if (qIPowerTransferPhase != null)
                {
                    qiPowerTrasfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiPowerTrasfer);
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    // Keeps the RP packets of that phase whose decoded Power_Adjustment value is
                    // 1. For example, values 0,1,1 give a count of 2.
                    List<QIMsg> qIMsg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPowerTransferPhase.qIMsgs, MsgType.ReceivedPowerDataPacket_MPP);
                    foreach (QIMsg QI in qIMsg)
                    {
                        QIMsgElement Qm = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.Power_Adjustment);
                        if (Qm.DecodedVal == 1)
                            qIMsgs.Add(QI);
                    }
                    // One RP/1 packet is enough to pass, unlike the five RP/0 packets the test in
                    // the first file needs.
                    if (qIMsgs.Count >= 1)
                        qIRPpacket.UpdateTestResult(TestResult.PASS);
                    else
                        qIRPpacket.UpdateTestResult(TestResult.FAIL);
                        qIRPpacket.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " RP/1 packets", -1);
                    // The count result is linked to the first RP/1 packet's index and timing when
                    // there is one.
                    if (qIMsgs.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacket, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                    // The count result is added before the response checks, so it appears ahead of
                    // them.
                    qITest.AddTest(qIRPpacket);
                    // Response checks are made only when at least one RP/1 packet was found.
                    if (qIRPpacket.TestResult == TestResult.PASS)
                    {
                        // Every RP/1 packet gets its own response result, with no cap. Ten packets
                        // give ten results, all with the same label.
                        foreach (QIMsg qIMsg1 in qIMsgs)
                        {
                            // Searches the whole capture for the reply to this packet.
                            var qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg1, MsgDecodedEnum.Message_received);
                            qIRPpacketResponse = new QITestResult("TD_8_4_29 : Verify Responses of RP/1 packets", 3);
                            if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                                qIRPpacketResponse = new QITestResult("TD_8_4_30 : Verify Responses of RP/1 packets", 3);
                            if (qIMsgResponse != null)
                            {
                                // Only ACK and WaitACK pass here. NAK and a no-response entry are
                                // both marked InProgress, whereas the RP/0 test treats a
                                // no-response entry as PASS. Any other reply type keeps the
                                // default result.
                                if (qIMsgResponse.msgType == MsgType.ACK || qIMsgResponse.msgType == MsgType.WaitACK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.PASS);
                                else if (qIMsgResponse.msgType == MsgType.NAK || qIMsgResponse.msgType == MsgType.NoResponsePacket_ACK_NAK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.InProgress);//NR for items which shows no response for NAK
                                qIRPpacketResponse.UpdateTestDesc("Response observed for RP/1 packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime) + " is " + qIMsgResponse.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacketResponse, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);
                            }
                            else
                            {
                                // A packet with no reply found in the capture is recorded as FAIL,
                                // with the packet's start time.
                                qIRPpacketResponse.UpdateTestResult(TestResult.FAIL);
                                qIRPpacketResponse.UpdateTestDesc("No response observed for RP/1 packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime));
                            }
                            qITest.AddTest(qIRPpacketResponse);
                        }
                    }
                }
                else
                {
                    // The phase lookup returned null, so no RP/1 packets were looked at.
                    qiPowerTrasfer.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    qiPowerTrasfer.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiPowerTrasfer);
                }
            }
            catch (Exception ex)
            {
                // Logged with the test id and swallowed; sub-results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + "--> ValidateTest()" + ex);
            }
            // Results are reported only through qITest; this flag stays false.
            return allpassed;
        }

        public StatusMessage AddStatusMsgs()
        {
            // The checklist has two steps: the tester's identification packet first, then an RP
            // packet.
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            var elem = new StatusMessageElement(MsgType.TransmitPowerIdentificationPacket, false,
            1, MsgDecodedEnum.Message_received);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(elem);
            elem = new StatusMessageElement(MsgType.ReceivedPowerDataPacket_MPP, false,
            2, MsgDecodedEnum.Power_Adjustment, 1);
            elem.strReceivedExpData = "Tester sent RP/1 data packet.";
            elem.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";
            elements.Add(elem);
            // Each element carries texts for when its packet has and has not yet been seen, for
            // use while waitforvalidMsgs waits.
            return new StatusMessage(elements, 2);
        }
    }
}

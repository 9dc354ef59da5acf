/*
 * Runs one Qi compliance test in which the tester sends RP/0 received-power packets
 * (Power_Adjustment value 0) and then grades the recorded traffic. ExecuteTestcase starts the
 * service and drives the tester through a ping and compliance verification. It waits against the
 * checklist built by AddStatusMsgs, then stores the captured messages in qIvalidationhelpers.
 * ValidateTest() must run after that: it takes the first stored capture and, through the overload,
 * adds a phase check, a check needing at least five RP/0 packets, and up to five per-packet
 * response checks to the test result.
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
    /// One test case object holds one capture list, filled by ExecuteTestcase and read by
    /// ValidateTest, so the two calls must be made on the same instance.
    /// </summary>
    class TD_8_4_28_TEST_PTX_CPX_POW_S13_RP0_001 : iTestCase
    {
        /// <summary>
        /// Tester link used for every service, command and message query in this class; the
        /// constructor sets it from GetTesterCommCfgObject.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        /// <summary>
        /// Captures made by ExecuteTestcase; ValidateTest only ever reads element 0.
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

        public TD_8_4_28_TEST_PTX_CPX_POW_S13_RP0_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starting with an empty list lets ValidateTest check Count even when no capture was
            // taken.
            _qivalidation = new List<QIvalidationhelper>();

        }
        /// <summary>
        /// Executing the test case
        /// </summary>
        /// <returns>Always false</returns>
        public bool ExecuteTestcase()
        {
            bool passed = false;
            // The service is started before the selection check, so it is started and stopped even
            // for a test that is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test adds no capture, so a later ValidateTest call reports it as FAIL
            // with the "could not capture" text.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Test number 28 with no extra payload (null); the RP/1 test in this document
                // passes a payload here in PTx_MPC mode.
                ObjComm.StartTestCase_V_1_3(28, CoilType.Primary, SectionID.Input_voltage, true, true, null, false, -1, true, 0, false,false,-1);
                ObjComm.Pol_UserInteractions(TestAction.AppPing, CoilType.Secondary, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.QiComplianceVerification, CoilType.Primary, true, true, false);
                // Blocks until the AddStatusMsgs checklist is met or the two-minute delay from
                // QITimingParameters runs out, then collects whatever traffic was recorded.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged as compliance testing on the primary coil; ValidateTest
                // reads its phase list and its raw message list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ComplianceTesting, CoilType.Primary));
            }
            // Runs whether or not the test was selected.
            ObjComm.Stop_Service(testCase.TestId, null, false);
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
                // The sub-results are added to TestResultObject itself, and the returned flag
                // comes from the overload.
                passed = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current result after the sub-results have been added to
                // it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no capture, for example because the test was
                // not selected.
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
                // The three results carry levels 1, 2 and 3; each is replaced below when the app
                // mode calls for a different label.
                QITestResult qiPowerTrasfer = new QITestResult("TD_8_4_28 : Verify Power Transfer Phase", 1);
                QITestResult qIRPpacket = new QITestResult("TD_8_4_28 : Verify RP/0 packets", 2);
                QITestResult qIRPpacketResponse = new QITestResult("TD_8_4_28 : Verify Responses RP/0 packets", 3);
                // In PTx_CPC and PTx_MPC modes the same checks are reported under TD_8_4_29
                // instead of TD_8_4_28.
                if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                {
                    qiPowerTrasfer = new QITestResult("TD_8_4_29 : Verify Power Transfer Phase", 1);
                    qIRPpacket = new QITestResult("TD_8_4_29 : Verify RP/0 packets", 2);
                    qIRPpacketResponse = new QITestResult("TD_8_4_29 : Verify Responses RP/0 packets", 3);
                }
                // A null result means the phase was not found, and only the FAIL branch at the end
                // runs.
                QIPhaseControl qIPowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, 0, 16, MsgType.Unknown);
                if (qIPowerTransferPhase != null)
                {
                    qiPowerTrasfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qiPowerTrasfer);
                    List<QIMsg> qIMsgs = new List<QIMsg>();
                    // Takes every RP packet in the phase and keeps those whose decoded
                    // Power_Adjustment value is 0. For example, decoded values 0,1,0,0,2,0,0 give
                    // five kept packets.
                    List<QIMsg> qIMsg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPowerTransferPhase.qIMsgs, MsgType.ReceivedPowerDataPacket_MPP);
                    foreach (QIMsg QI in qIMsg)
                    {
                        QIMsgElement Qm = ObjComm.objhelper.GetQIdecodedElement(QI.iMsgElements, MsgDecodedEnum.Power_Adjustment);
                        if (Qm.DecodedVal == 0)
                            qIMsgs.Add(QI);
                    }
                    // At least five RP/0 packets are needed, so a count of 4 fails while 5 or more
                    // passes.
                    if (qIMsgs.Count >= 5)
                        qIRPpacket.UpdateTestResult(TestResult.PASS);
                    else
                        qIRPpacket.UpdateTestResult(TestResult.FAIL);
                        qIRPpacket.UpdateTestDesc("Tester sent " + qIMsgs.Count.ToString() + " RP/0 packets", -1);
                    // The count result is linked to the index and timing of the first RP/0 packet;
                    // with no packets it has no link.
                    if (qIMsgs.Count > 0)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacket, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                    int i = 0;
                    foreach (QIMsg qIMsg1 in qIMsgs)
                    {
                        // Only the first five RP/0 packets get a response check. With seven
                        // packets the loop makes checks numbered 1 to 5 and then stops.
                        if (i < 5)
                        {
                            i++;
                            // A new result is made for each packet so that each one is listed on
                            // its own, numbered from 1.
                            qIRPpacketResponse = new QITestResult(String.Format("TD_8_4_28 : Verify Responses RP/0 packet - {0}", i), 3);
                            if (QIHelper.QIAppmode == QIAppMode.PTx_CPC || QIHelper.QIAppmode == QIAppMode.PTx_MPC)
                                qIRPpacketResponse = new QITestResult(String.Format("TD_8_4_29 : Verify Responses RP/0 packet - {0}", i), 3);
                            // Looks for the reply to this packet in the full capture, not only in
                            // the phase.
                            var qIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg1, MsgDecodedEnum.Message_received);
                            if (qIMsgResponse != null)
                            {
                                // ACK, WaitACK and a no-response entry all count as PASS here, and
                                // NAK is marked InProgress. Any other reply type keeps the default
                                // result but still gets the description and timing link.
                                if (qIMsgResponse.msgType == MsgType.ACK || qIMsgResponse.msgType == MsgType.NoResponsePacket_ACK_NAK || qIMsgResponse.msgType == MsgType.WaitACK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.PASS);
                                else if (qIMsgResponse.msgType == MsgType.NAK)
                                    qIRPpacketResponse.UpdateTestResult(TestResult.InProgress);
                                qIRPpacketResponse.UpdateTestDesc("Response observed for RP packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime) + " is " + qIMsgResponse.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qIRPpacketResponse, qIMsgResponse.GlobalPktIndex, qIMsgResponse.dStartTime, qIMsgResponse.dStopTime);
                            }
                            else
                            {
                                qIRPpacketResponse.UpdateTestResult(TestResult.FAIL);
                                qIRPpacketResponse.UpdateTestDesc("No response observed for RP packet at " + StaticHelpers.FormatTime(qIMsg1.dStartTime));
                            }
                            // Response checks are added before the count result, so they appear
                            // ahead of it in qITest.
                            qITest.AddTest(qIRPpacketResponse);
                        }
                        else
                        {
                            break;
                        }
                    }
                    qITest.AddTest(qIRPpacket);
                }
                else
                {
                    // The message asks for at least 5 RP packets, yet only the phase lookup failed
                    // here; the packets were never counted.
                    qiPowerTrasfer.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 5 RP packets..", -1);
                    qiPowerTrasfer.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiPowerTrasfer);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown, and sub-results
                // already added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), testCase.TestId + "--> ValidateTest()" + ex);
            }
            // The outcome is carried by the sub-results in qITest; this flag is never set to true.
            return allpassed;
        }

        public StatusMessage AddStatusMsgs()
        {
            // The checklist that waitforvalidMsgs waits on: first an identification packet from
            // the tester, then an RP packet.
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            var elem = new StatusMessageElement(MsgType.TransmitPowerIdentificationPacket, false,
            1, MsgDecodedEnum.Message_received);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(elem);
            // The trailing 0 is the Power_Adjustment value the RP packet must decode to, matching
            // the filter in ValidateTest.
            elem = new StatusMessageElement(MsgType.ReceivedPowerDataPacket_MPP, false,
            2, MsgDecodedEnum.Power_Adjustment, 0);
            elem.strReceivedExpData = "Tester sent RP/0 data packet.";
            elem.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            elements.Add(elem);
            // Together with the texts, this gives the waiting loop a received and a
            // not-yet-received message for each step.
            return new StatusMessage(elements, 2);
        }
    }
}

/*
 * Runs one tester scenario and then grades the captured traffic. ExecuteTestcase starts the
 * service, sets up the capabilities negotiation section, prompts the operator, waits for messages
 * and stores them in qIvalidationhelpers. ValidateTest reads the first stored helper, so
 * ExecuteTestcase must run first. ValidateTest1 then works through a chain of checks on that
 * capture: voltage regulation to 5.5V, 250mA and 500mA load steps, control error packet counts
 * between events, and the Request_PPTX and Request_PPID 0x28 requests with their responses. Each
 * check adds a sub-result to the parent result, and a failed early check stops the later ones.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace QiDataModelTPR.ZaldeTec.FSKResponseCheck
{
    /// <summary>
    /// Test case driven through the iTestCase members; the three properties let the caller set the
    /// test details and read the collected helpers.
    /// </summary>
    public class TD_10_1_PPID_TX_TC1 : iTestCase
    {

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty in the constructor and gets one entry per selected ExecuteTestcase run.
        /// ValidateTest treats an empty list as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_10_1_PPID_TX_TC1()
        {
            // Takes the comm config object from the static GetTesterCommCfgObject rather than from
            // a constructor argument.
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            this._qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool IsSuccess = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so the
            // service is started and stopped even when the test is not selected.
            this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 0xDF);
            // An unselected test captures nothing and leaves the helper list empty. ValidateTest
            // then marks it Failed_Dont_Use.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Sets up the TD_10_1_TO_10_2 capabilities negotiation section for all coils; the
                // remaining flags and the -1 are passed straight to startTestCaseZaldeTec.
                this.ObjComm.startTestCaseZaldeTec(
                   1,
                   CoilType.WPC_ALLCOILS,
                   SectionID_PPDE_2_0.TD_10_1_TO_10_2_CAPABILITIES_NEGOTIATION_PHASE,
                   true,
                   true,
                   true,
                   null,
                   false,
                   -1
                    );
                // The operator prompts run in order: set the load switch, then WaitFor, and the
                // place-DUT prompt only after WaitFor returns.
                this.ObjComm.Pol_UserInteractions(TestAction.LoadSwitchTOAngle, CoilType.WPC_BASICCOIL);
                this.ObjComm.WaitFor();
                this.ObjComm.Pol_UserInteractions(TestAction.PlaceDUT, CoilType.WPC_ALLCOILS);

                // Waits for messages with a limit of 60 and the five-minute delay parameter, while
                // showing the status prompts built by AddStatusMsgs.
                this.ObjComm.waitforvalidMsgs(60, this.ObjComm.QITimingParameters._5_MinutesDelay, this.ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Takes a snapshot of the updated messages and wraps it as a MustTests helper for
                // all coils; this is what ValidateTest later grades.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MustTests, CoilType.WPC_ALLCOILS));
            }
            this.ObjComm.Stop_Service(this.testCase.TestId.ToString());
            return IsSuccess;
        }
        public bool ValidateTest()
        {
            bool IsSuccess = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded, even if the list holds more than one.
                IsSuccess = ValidateTest1(this.testCase.TestResultObject, this.qIvalidationhelpers.First());
                // Passes the parent's own TestResult back through UpdateTestResult once
                // ValidateTest1 has added all its sub-results.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was captured, for example because the test was not
                // selected.
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Failed_Dont_Use);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return IsSuccess;
        }
        /// <summary>
        /// Each sub-result is created up front but added to qITest only when its check is reached.
        /// If VR fails, qIVR is the only entry; if 250mA is missing, the entries are qIVR and
        /// qI250mA.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IsSuccess = false;
            try
            {
                QITestResult qIVR = new QITestResult("TD_10_1 : Regulate to 5.5V", 1);
                QITestResult qI250mA = new QITestResult("TD_10_1 : Switch load current to 250mA", 9);
                QITestResult qIpkts250mA = new QITestResult("TD_10_1 : Verify 10 consequent control error packets between Load", 10);
                QITestResult qI500mA = new QITestResult("TD_10_1 : Switch load current to 500mA", 2);
                QITestResult qIpkts500mA = new QITestResult("TD_10_1 : Verify 10 consequent control error packets", 3);
                QITestResult qRequestPPTX = new QITestResult("TD_10_1 : Verify Request_PPTX(0x28 0x0C 0x00)", 4);
                QITestResult qUSBsuspended = new QITestResult("TD_10_1 : Verify PPTX(0x02 0x01)", 5);
                QITestResult qPktCounts = new QITestResult("TD_10_1 : Verify 10 consequent control error packets", 6);
                QITestResult qRequestPPID = new QITestResult("TD_10_1 : Verify Request_PPID(0x28 0x01 0x00)", 7);
                QITestResult qUSBSuspended = new QITestResult("TD_10_1 : Verify PPID(0x01 0xB0)", 8);
                // Looks for the power transfer phase among the captured phase controls, with
                // bounds 0 and 20 and a proprietary packet type. When it is not found, the else
                // branch fails qIVR.
                QIPhaseControl qIPowerTransfer = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QiPowerTransferPhase, 0, 20, MsgType.PropietaryPacket);
                if (qIPowerTransfer != null)
                {
                    // Checks the voltage regulation in the power transfer messages against 5.5,
                    // with the further arguments 5 and true, and writes the outcome into qIVR.
                    this.ObjComm.objhelper.validateVR(qIVR, qIPowerTransfer.qIMsgs, 5.5, 5, true);
                    qITest.AddTest(qIVR);
                    // Only a passing VR check lets the load-step checks run. A failed qIVR has
                    // already been added on the line above.
                    if (qIVR.TestResult == TestResult.Passed_Go_Mission_Success)
                    {
                        // Needs an exact 250mA entry in the firmware assertion messages; no
                        // tolerance is applied here.
                        var asr250mA = this.ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250, EloadMode._NA_);
                        if (asr250mA != null)
                        {
                            qI250mA.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                            qI250mA.UpdateTestDesc($"Tester applied 250mA load current at {StaticHelpers.FormatTime(asr250mA.dStartTime)}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qI250mA, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(qI250mA);
                            // Tries an exact 500mA match first and only if that returns null falls
                            // back to GetloadMessageIn_mA with bounds 490 and 510.
                            var asr500mA = this.ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500.0000, EloadMode._NA_) ?? this.ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490.0000, 510.0000, EloadMode._NA_);
                            if (asr500mA != null)
                            {
                                qI500mA.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                qI500mA.UpdateTestDesc($"Tester applied 500mA load current at {StaticHelpers.FormatTime(asr500mA.dStartTime)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qI500mA, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(qI500mA);

                                // Counts the control error packets whose start time falls between
                                // the 250mA start and the 500mA start, both ends included.
                                var pktsBetweenLoads = qIPowerTransfer.qIMsgs.FindAll(x => x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.Control_Error);
                                // Passes on a count of at least 10: 12 packets pass and 9 fail.
                                if (pktsBetweenLoads.Count >= 10)
                                {
                                    qIpkts250mA.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                    qIpkts250mA.UpdateTestDesc($"Tester sent 10 consequent control error packets between 250mA and 500mA");
                                    // The reported span runs from the first packet's index and
                                    // start to the last packet's stop time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIpkts250mA, pktsBetweenLoads.First().GlobalPktIndex, pktsBetweenLoads.First().dStartTime, pktsBetweenLoads.Last().dStopTime);
                                    qITest.AddTest(qIpkts250mA);
                                }
                                else
                                {
                                    qIpkts250mA.UpdateTestResult(TestResult.Failed_Dont_Use);
                                    qIpkts250mA.UpdateTestDesc($"Tester failed to send 10 consequent control error packets between 250mA and 500mA");
                                    qITest.AddTest(qIpkts250mA);
                                }
                                // Reused for both the PPTX and the PPID response lookups.
                                QIMsg qIresponse = null;
                                // The 12 passed here is 0x0C, matching the Request_PPTX label
                                // (0x28 0x0C).
                                var QImsgReq_PPTX = this.ObjComm.objhelper.GetExpectedQIMessage(qIPowerTransfer.qIMsgs, MsgType.PropietaryPacket, MsgDecodedEnum.PROP_28, 12);
                                if (QImsgReq_PPTX != null)
                                {
                                    // This window runs from the 500mA load start to the
                                    // Request_PPTX start.
                                    var pkts280C = qIPowerTransfer.qIMsgs.FindAll(x => x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= QImsgReq_PPTX.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (pkts280C.Count >= 10)
                                    {
                                        qIpkts500mA.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                        qIpkts500mA.UpdateTestDesc($"Tester sent 10 consequent control error packets before sending Request_PPTX");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qIpkts500mA, pkts280C.First().GlobalPktIndex, pkts280C.First().dStartTime, pkts280C.Last().dStopTime);
                                        qITest.AddTest(qIpkts500mA);
                                    }
                                    else
                                    {
                                        qIpkts500mA.UpdateTestResult(TestResult.Failed_Dont_Use);
                                        qIpkts500mA.UpdateTestDesc($"Tester failed to send 10 consequent control error packets before sending Request_PPTX");
                                        qITest.AddTest(qIpkts500mA);
                                    }
                                    // Request_PPTX passes whenever the request is found, whatever
                                    // the packet count result above.
                                    qRequestPPTX.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                    qRequestPPTX.UpdateTestDesc($"Tester sent Request_PPTX at {StaticHelpers.FormatTime(QImsgReq_PPTX.dStartTime)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qRequestPPTX, QImsgReq_PPTX.GlobalPktIndex, QImsgReq_PPTX.dStartTime, QImsgReq_PPTX.dStopTime);
                                    qITest.AddTest(qRequestPPTX);
                                    // Finds the reply to the PPTX request, then checks it as
                                    // ExtPropPacket_PPTX with the flag false.
                                    qIresponse = this.ObjComm.objhelper.GetQImessageResponse_PPDE(qIPowerTransfer.qIMsgs, MsgType.PropietaryPacket, QImsgReq_PPTX);
                                    if (qIresponse != null)
                                    {
                                        this.ObjComm.objhelper.Verify_PPDE_2_0_Response(qIresponse, MsgType.ExtPropPacket_PPTX, qUSBsuspended, false);
                                        qITest.AddTest(qUSBsuspended);
                                    }
                                    else
                                    {
                                        // A missing PPTX response is a hard failure, unlike the
                                        // missing PPID response below.
                                        qUSBsuspended.UpdateTestDesc($"Response message for Request_PPTX was not found.");
                                        qUSBsuspended.UpdateTestResult(TestResult.Failed_Dont_Use);
                                        qITest.AddTest(qUSBsuspended);
                                    }
                                }
                                else
                                {
                                    qRequestPPTX.UpdateTestResult(TestResult.Failed_Dont_Use);
                                    qRequestPPTX.UpdateTestDesc($"Tester failed to send Request_PPTX packet, verify the setup and rerun.");
                                    qITest.AddTest(qRequestPPTX);
                                }
                                // The 1 matches the Request_PPID label (0x28 0x01).
                                var QImsgReq_PPID = this.ObjComm.objhelper.GetExpectedQIMessage(qIPowerTransfer.qIMsgs, MsgType.PropietaryPacket, MsgDecodedEnum.PROP_28, 1);
                                if (QImsgReq_PPID != null)
                                {
                                    // This window runs from the Request_PPTX start to the
                                    // Request_PPID start, so it uses the PPTX request found above.
                                    var pkts280C = qIPowerTransfer.qIMsgs.FindAll(x => x.dStartTime >= QImsgReq_PPTX.dStartTime && x.dStartTime <= QImsgReq_PPID.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (pkts280C.Count >= 10)
                                    {
                                        qPktCounts.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                        qPktCounts.UpdateTestDesc($"Tester sent 10 consequent control error packets inbetween Proprietary packets");
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qPktCounts, pkts280C.First().GlobalPktIndex, pkts280C.First().dStartTime, pkts280C.Last().dStopTime);
                                        qITest.AddTest(qPktCounts);
                                    }
                                    else
                                    {
                                        qPktCounts.UpdateTestResult(TestResult.Failed_Dont_Use);
                                        qPktCounts.UpdateTestDesc($"Tester failed to send 10 consequent control error packets inbetween Proprietary packets");
                                        qITest.AddTest(qPktCounts);
                                    }
                                    qRequestPPID.UpdateTestResult(TestResult.Passed_Go_Mission_Success);
                                    qRequestPPID.UpdateTestDesc($"Tester sent Request_PPID at {StaticHelpers.FormatTime(QImsgReq_PPID.dStartTime)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qRequestPPID, QImsgReq_PPID.GlobalPktIndex, QImsgReq_PPID.dStartTime, QImsgReq_PPID.dStopTime);
                                    qITest.AddTest(qRequestPPID);
                                    qIresponse = this.ObjComm.objhelper.GetQImessageResponse_PPDE(qIPowerTransfer.qIMsgs, MsgType.PropietaryPacket, QImsgReq_PPID);
                                    if (qIresponse != null)
                                    {
                                        // The PPID reply is checked as ExtPropPacket with the flag
                                        // true, unlike the PPTX check above, which passes false.
                                        this.ObjComm.objhelper.Verify_PPDE_2_0_Response(qIresponse, MsgType.ExtPropPacket, qUSBSuspended, true);
                                        qITest.AddTest(qUSBSuspended);
                                    }
                                    else
                                    {
                                        qUSBSuspended.UpdateTestDesc($"Response message PPID not found, Verify the setup and rerun");
                                        // A missing PPID response is rated Passed_Nice_To_Have
                                        // rather than failed.
                                        qUSBSuspended.UpdateTestResult(TestResult.Passed_Nice_To_Have);
                                        qITest.AddTest(qUSBSuspended);
                                    }

                                }
                                else
                                {
                                    qRequestPPID.UpdateTestResult(TestResult.Failed_Dont_Use);
                                    qRequestPPID.UpdateTestDesc($"Tester failed to send Request_PPID packet, verify the setup and rerun.");
                                    qITest.AddTest(qRequestPPID);
                                }
                            }
                            else
                            {
                                // With no 500mA step, every check after it is skipped and none of
                                // their sub-results are added.
                                qI500mA.UpdateTestResult(TestResult.Failed_Dont_Use);
                                qI500mA.UpdateTestDesc($"Tester failed to apply 500mA load current, Verify the setup and rerun.");
                                qITest.AddTest(qI500mA);
                            }
                        }
                        else
                        {
                            qI250mA.UpdateTestResult(TestResult.Failed_Dont_Use);
                            qI250mA.UpdateTestDesc($"Tester failed to apply 250mA load current, Verify the setup and rerun.");
                            qITest.AddTest(qI250mA);
                        }
                    }
                }
                else
                {
                    qIVR.UpdateTestDesc($"Tester failed to send Prop_0x28 in Power Transfer phase, Verify the setup and rerun.");
                    qIVR.UpdateTestResult(TestResult.Failed_Dont_Use);
                    qITest.AddTest(qIVR);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Sub-results added before the throw stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{this.testCase.TestId} --> ValidateTest()" + ex.ToString());
            }
            return IsSuccess;
        }
        /// <summary>
        /// Add custom message if it requires
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Each element pairs a message type with the texts shown when it has and has not yet
            // been received while waiting.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            {
                // Element 1 reports that communication has started, keyed on control error
                // packets.
                StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Ping, null)
                {
                    strReceivedExpData = "Tester established communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!"
                };
                statusMessageElements.Add(statusMessageElement);
            }
            {
                // Element 2 reports that the proprietary 0x28 packet has been seen.
                StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.PropietaryPacket, false, 2, MsgDecodedEnum.Ping, null)
                {
                    strReceivedExpData = "Tester sent Proprietary 0x28 data packet.",
                    strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!"
                };
                statusMessageElements.Add(statusMessageElement);

            }
            // The 2 passed along equals the number of elements built above.
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}

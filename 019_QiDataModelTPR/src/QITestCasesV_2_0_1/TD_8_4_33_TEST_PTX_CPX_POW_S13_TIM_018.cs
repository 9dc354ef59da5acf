/*
 * Runs one compliance test case on a base station under test and then grades the traffic it
 * captured. ExecuteTestcase drives the tester to insert an SRQ/fsk request during identification,
 * waits for the expected packets and stores the captured messages as one validation helper.
 * ValidateTest reads the first stored helper and grades it, so ExecuteTestcase must run first on
 * the same instance, and testCase must be set before either call. Grading adds up to three
 * subtests: whether the power transfer phase was reached, the SRQ/fsk request and its reply, and
 * response timing of RP packets.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// State lives in three fields: the tester link, the test case details set by the caller, and
    /// the list of captured message sets that links the run to the grading.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_018 : iTestCase
    {
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one entry per capture run. Only index 0 is ever graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// The list starts empty so that ValidateTest's Count check gives a defined Error path even
        /// when no capture was stored.
        /// </summary>
        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_018()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Everything runs between Start_Service and Stop_Service for the same test id. The
        /// hardware steps and the capture are skipped when the test is not selected, and then
        /// ValidateTest reports an Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool results = false;

            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> additionCmds = new List<byte>();
                // The command list begins with the encoded bytes for SRQFSKTestStart. The two
                // bytes added below are appended after them, so their position depends on how many
                // bytes that encoding returns.
                additionCmds = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQFSKTestStart);
                //At_Power_Prt### enters into Power Transfer phase at PRUs
                additionCmds.Add(0x03);
                //S13. When SRQ Processed,Send CON_ID= 8
                additionCmds.Add(0x08);
                // Starts the test on the CX coil for section S13, passing the same enum value as
                // the command byte together with the extra command list built above.
                ObjComm.StartTestCase_V_1_3(Convert.ToByte(AdditionalTestcasesEnum_V_1_3.SRQFSKTestStart), CoilType.CX, SectionID.S_13, false, true, additionCmds, false, -1, true);
                // The operator is asked to remove the PTx first and only then place the CX, so the
                // new placement is what gets captured.
                ObjComm.Pol_UserInteractions(TestAction.RemovebyForce, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.FreePlacement, CoilType.CX);

                // Blocks until the expected packets described by AddStatusMsgs are seen or the
                // three-minute delay runs out. The status texts guide the operator meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the entry ValidateTest reads at index 0, and it is added whether or not
                // every expected packet arrived.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CheckEdition, CoilType.CX));
            }
            ObjComm.Stop_Service(testCase.TestId, null);

            return results;
        }

        /// <summary>
        /// With no stored capture, the test is marked Error and told to rerun. Otherwise the
        /// overload adds subtests, and the result object's current TestResult is then passed back
        /// into UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        /// <summary>
        /// All three subtests are created up front with fixed numbers 1 to 3, but each is added to
        /// qITest only on the paths below. Any exception is written to the debug log with the test
        /// id and swallowed, and subtests already added stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult subTest1 = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult subTest2 = new QITestResult("TD_8_4_33 : Verify Response of RP packets", 2);
                QITestResult subTest3 = new QITestResult("TD_8_4_33 : Verify inserted SRQ/fsk data packet", 3);

                // A null phase means the power transfer phase never appeared in the capture, and
                // only subTest1 is recorded, as an Error.
                QIPhaseControl PowerTxph = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.PTXPOWER);
                if(PowerTxph != null)
                {
                    subTest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subTest1);

                    // Looks back from the power phase's index for the identification phase. It
                    // reads qIvalidationhelpers[0], which is the same object as qIvalidationhelper
                    // when called from ValidateTest().
                    QIPhaseControl Negotiationph = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.PTXIDENT, PowerTxph.index);
                    if (Negotiationph != null)
                    {
                        // A ReqControlInfo message whose control field decodes to 2 must be
                        // present before the SRQ/fsk message, which has value 3, is searched for.
                        // Without it, subTest3 is an Error and the fsk check is skipped.
                        QIMsg SRQRPRqsNeggmsg = ObjComm.objhelper.GetExpectedQIMessage(Negotiationph.qIMsgs, MsgType.ReqControlInfo, MsgDecodedEnum.ControlField, 2);

                        if (SRQRPRqsNeggmsg != null)
                        {
                            QIMsg SRQFSkmsg = ObjComm.objhelper.GetExpectedQIMessage(Negotiationph.qIMsgs, MsgType.ReqControlInfo, MsgDecodedEnum.ControlField, 3);
                            if (SRQFSkmsg != null)
                            {
                                // The request's own fields are checked into subTest3 first, and
                                // the reply check that follows then updates the same subtest.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(subTest3, SRQFSkmsg, 3);
                                QIMsg RPrespmsg = ObjComm.objhelper.GetQImessageResponse(Negotiationph.qIMsgs, SRQFSkmsg, MsgDecodedEnum.ReportedPktType);
                                if (RPrespmsg != null)
                                {
                                    // An RP0 reply passes and any other reply type is an Error.
                                    // Either way, the reply type and its start time are written to
                                    // the description.
                                    if (RPrespmsg.msgType == MsgType.RP0)
                                        subTest3.UpdateTestResult(TestResult.PASS);
                                    else
                                        subTest3.UpdateTestResult(TestResult.Error);
                                    subTest3.UpdateTestDesc("Received " + RPrespmsg.msgType + " response for SRQ/fsk packet at " + StaticHelpers.FormatTime(RPrespmsg.dStartTime));
                                }
                                else
                                {
                                    subTest3.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    subTest3.UpdateTestResult(TestResult.Error);
                                }
                            }
                            else
                            {
                                subTest3.UpdateTestResult(TestResult.Error);
                                subTest3.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                            }
                            // subTest3 is added once on both branches, found or not.
                            qITest.AddTest(subTest3);
                        }
                        else
                        {
                            subTest3.UpdateTestResult(TestResult.Error);
                            subTest3.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(subTest3);
                        }

                        // Power Transfer phase validation
                        List<QIMsg> allSimilarpackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTxph.qIMsgs, MsgType.ReqData);
                        // RP/0 requests come from the power phase, while RP/1 and RP/2 requests
                        // come from the calibration phase just before it, both filtered to ReqData
                        // messages.
                        QIPhaseControl prePowerTxph = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTXCALIB, PowerTxph.index);
                        List<QIMsg> listOfRP = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(prePowerTxph.qIMsgs, MsgType.ReqData);
                        // Each inner list holds the request at index 0 and its reply at index 1. A
                        // request with no reply is not recorded, so a type whose requests all go
                        // unanswered ends up with an empty list.
                        List<List<QIMsg>> allRP0resp = new List<List<QIMsg>>();
                        List<List<QIMsg>> allRP1resp = new List<List<QIMsg>>();
                        List<List<QIMsg>> allRP2resp = new List<List<QIMsg>>();
                        // Keeps power-phase requests whose received packet type decodes to 0. The
                        // reply is searched across the whole capture, not only within the phase.
                        foreach (QIMsg msg in allSimilarpackets)
                        {
                            List<QIMsg> rpresps = new List<QIMsg>();
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.ReceivedPktType);
                            if (element.DecodedVal == 0)
                            {
                                QIMsg Rpackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.ReportedPktType);
                                if(Rpackets != null)
                                {
                                    rpresps.Add(msg);
                                    rpresps.Add(Rpackets);
                                    allRP0resp.Add(rpresps);
                                    rpresps = new List<QIMsg>();
                                }
                            }
                        }
                        // Same pairing for calibration-phase requests with received packet type 1.
                        foreach (QIMsg msg in listOfRP)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.ReceivedPktType);
                            if (element.DecodedVal == 1)
                            {
                                List<QIMsg> rpresps = new List<QIMsg>();
                                QIMsg Rpackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.ReportedPktType);
                                if(Rpackets != null)
                                {
                                    rpresps.Add(msg);
                                    rpresps.Add(Rpackets);
                                    allRP1resp.Add(rpresps);
                                    rpresps = new List<QIMsg>();
                                }                               
                            }
                        }
                        // Same pairing again for packet type 2, over the same calibration-phase
                        // list.
                        foreach (QIMsg msg in listOfRP)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.ReceivedPktType);
                            if (element.DecodedVal == 2)
                            {
                                List<QIMsg> rpresps = new List<QIMsg>();
                                QIMsg Rpackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.ReportedPktType);
                                if (Rpackets != null)
                                {
                                    rpresps.Add(msg);
                                    rpresps.Add(Rpackets);
                                    allRP2resp.Add(rpresps);
                                    rpresps = new List<QIMsg>();
                                }
                            }
                        }
                        // Response time is the reply's start minus the request's stop, and it
                        // passes only inside the inclusive range t_Response_min to t_Response_max.
                        // For example, a request stopping at 5.000 and a reply starting at 5.012
                        // gives 0.012, which is compared with both bounds.
                        QIProtocolTimeParams protocolTime = new QIProtocolTimeParams();
                        double timeDiffResp = 0;
                        // Four checks in turn, RP/0, RP/1, RP/2 and then a second pair, all update
                        // the same subTest2. How the repeated UpdateTestResult calls combine is up
                        // to QITestResult. Each check uses only the first pair of its type.
                        if (allRP0resp.Count > 0)
                        {
                            QIMsg rp0resp = allRP0resp[0][1]; // response for First RP/0
                            if (rp0resp != null)
                            {
                                // The time is measured from the request's stop time, and the
                                // description reports that same stop time as the moment of the
                                // measurement.
                                timeDiffResp = rp0resp.dStartTime - allRP0resp[0][0].dStopTime;
                                if ((timeDiffResp <= protocolTime.t_Response_max) && (timeDiffResp >= protocolTime.t_Response_min))
                                    subTest2.UpdateTestResult(TestResult.PASS);
                                else
                                    subTest2.UpdateTestResult(TestResult.FAIL);
                                subTest2.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + StaticHelpers.FormatTime(timeDiffResp) + " at " + StaticHelpers.FormatTime(allRP0resp[0][0].dStopTime));
                                subTest2.UpdateTestDesc("Response received for RP/0 packet is " + rp0resp.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp0resp.dStartTime));
                                // Links subTest2 to the reply's global packet index and its start
                                // and stop times, so the result can be traced back to the packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest2, rp0resp.GlobalPktIndex, rp0resp.dStartTime, rp0resp.dStopTime);
                            }
                            else
                            {
                                subTest2.UpdateTestResult(TestResult.Error);
                                subTest2.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(allRP0resp[0][0].dStartTime));
                            }
                        }
                        else
                        {
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("No RP/0 packet is sent .");
                        }
                        // Same check as for RP/0, on the first RP/1 pair from the calibration
                        // phase.
                        if (allRP1resp.Count > 0)
                        {
                            QIMsg rp1resp = allRP1resp[0][1]; // response for First RP/1
                            if (rp1resp != null)
                            {
                                timeDiffResp = rp1resp.dStartTime - allRP1resp[0][0].dStopTime;
                                if ((timeDiffResp <= protocolTime.t_Response_max) && (timeDiffResp >= protocolTime.t_Response_min))
                                    subTest2.UpdateTestResult(TestResult.PASS);
                                else
                                    subTest2.UpdateTestResult(TestResult.FAIL);
                                subTest2.UpdateTestDesc("Measured response for RP/1 packet is " + StaticHelpers.FormatTime(timeDiffResp) + " at " + StaticHelpers.FormatTime(allRP1resp[0][0].dStopTime));
                                subTest2.UpdateTestDesc("Response received for RP/1 packet is " + rp1resp.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp1resp.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest2, rp1resp.GlobalPktIndex, rp1resp.dStartTime, rp1resp.dStopTime);
                            }
                            else
                            {
                                subTest2.UpdateTestResult(TestResult.Error);
                                subTest2.UpdateTestDesc("No response received for RP/1 packet at " + StaticHelpers.FormatTime(allRP1resp[0][0].dStartTime));
                            }
                        }
                        else
                        {
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("No RP/1 packet is sent .");
                        }
                        // Same check again, on the first RP/2 pair.
                        if (allRP2resp.Count > 0)
                        {
                            QIMsg rp2resp = allRP2resp[0][1]; // response for First RP/2
                            if (rp2resp != null)
                            {
                                timeDiffResp = rp2resp.dStartTime - allRP2resp[0][0].dStopTime;
                                if ((timeDiffResp <= protocolTime.t_Response_max) && (timeDiffResp >= protocolTime.t_Response_min))
                                    subTest2.UpdateTestResult(TestResult.PASS);
                                else
                                    subTest2.UpdateTestResult(TestResult.FAIL);
                                subTest2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(timeDiffResp) + " at " + StaticHelpers.FormatTime(allRP2resp[0][0].dStopTime));
                                subTest2.UpdateTestDesc("Response received for RP/2 packet is " + rp2resp.msgType.ToString() + " at " + StaticHelpers.FormatTime(rp2resp.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest2, rp2resp.GlobalPktIndex, rp2resp.dStartTime, rp2resp.dStopTime);
                            }
                            else
                            {
                                subTest2.UpdateTestResult(TestResult.Error);
                                subTest2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(allRP2resp[0][0].dStartTime));
                            }
                        }
                        else
                        {
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // Picks a second pair, preferring RP/1, then RP/2, then RP/0. For example,
                        // with one RP/1 pair and three RP/2 pairs it takes allRP2resp[1]. If no
                        // type has two pairs, the empty list leads to the Error branch.
                        List<QIMsg> finResplist = allRP1resp.Count > 1 ? allRP1resp[1] : allRP2resp.Count > 1 ? allRP2resp[1] : allRP0resp.Count > 1 ? allRP0resp[1] : new List<QIMsg>(); // response for second inserted RP packet
                        if (finResplist.Count > 0)
                        {
                            // Index 1 is the reply, because each stored pair holds the request
                            // first.
                            QIMsg rpResp = finResplist[1]; // response for second inserted RP packet
                            if (rpResp != null)
                            {
                                // The same timing rule and bounds as the first-pair checks.
                                timeDiffResp = rpResp.dStartTime - finResplist[0].dStopTime;
                                if ((timeDiffResp <= protocolTime.t_Response_max) && (timeDiffResp >= protocolTime.t_Response_min))
                                    subTest2.UpdateTestResult(TestResult.PASS);
                                else
                                    subTest2.UpdateTestResult(TestResult.FAIL);
                                subTest2.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(timeDiffResp) + " at " + StaticHelpers.FormatTime(finResplist[0].dStopTime));
                                subTest2.UpdateTestDesc("Response received for RP/2 packet is " + rpResp.msgType.ToString() + " at " + StaticHelpers.FormatTime(rpResp.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest2, rpResp.GlobalPktIndex, rpResp.dStartTime, rpResp.dStopTime);
                            }
                            else
                            {
                                subTest2.UpdateTestResult(TestResult.Error);
                                subTest2.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(finResplist[0].dStartTime));
                            }
                        }
                        else
                        {
                            subTest2.UpdateTestResult(TestResult.Error);
                            subTest2.UpdateTestDesc("No RP/2 packet is sent .");
                        }
                        // subTest2 is added only when the identification phase was found, so
                        // timing is never graded without it.
                        qITest.AddTest(subTest2);
                    }
                    else
                    {
                        // Without an identification phase, only subTest3 is recorded, as an Error,
                        // and no RP timing is checked.
                        subTest3.UpdateTestResult(TestResult.Error);
                        subTest3.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(subTest3);
                    }
                }
                else
                {
                    // Both the description and the Error result go to subTest1, which is the only
                    // subtest added on this path.
                    subTest1.UpdateTestDesc(@"BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    subTest1.UpdateTestResult(TestResult.Error);
                    qITest.AddTest(subTest1);                    
                }                   
            }
            catch (System.Exception e)
            {
                // The exception text goes only to the debug log, so the caller sees just the false
                // return and any subtests added before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// Describes the packets the capture waits for: an AccessCtrl packet that shows the base
        /// station reached negotiation, and a ReqControlInfo packet that shows the tester sent its
        /// SRQ. Each one has texts for the received and not-yet-received states, which ask the
        /// operator to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statuslist = new List<StatusMessageElement>();
            StatusMessageElement statusmsgs1 = new StatusMessageElement(MsgType.AccessCtrl,false, 1, MsgDecodedEnum.ReportedPktType);
            statusmsgs1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            statusmsgs1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            statuslist.Add(statusmsgs1);

            StatusMessageElement statusmsgs2 = new StatusMessageElement(MsgType.ReqControlInfo,false, 2, MsgDecodedEnum.ReportedPktType);
            statusmsgs2.strReceivedExpData = "Tester sent SRQ data packet.";
            statusmsgs2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            statuslist.Add(statusmsgs2);

            // Both elements are wrapped into one StatusMessage, which is passed to
            // waitforvalidMsgs during ExecuteTestcase.
            return new StatusMessage(statuslist,2);
        }
    }
}

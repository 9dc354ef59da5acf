/*
 * Runs a renegotiation test that injects an extra payload and grades the responses to the
 * renegotiation sequences. ExecuteTestcase builds that payload from EnumDecodeV_1_3 plus two
 * appended bytes, starts the tester with it, simulates coil placement, waits for the AddStatusMsgs
 * checklist and stores one capture. ValidateTest() hands the first capture to the overload. The
 * overload finds the combined phase and the power transfer phase before it, then groups
 * renegotiation sequences. It requires more than four End Negotiation exchanges: exactly one
 * ACK-type response overall, the first exchange answered by ACK and at least four Tnak03 responses
 * after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using TelroTra;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;         
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }              
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// Written by ExecuteTestcase and read only at index 0 by ValidateTest.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_48_TEST_PTX_CPX_RNG_S11_RNG_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Test case execution
        /// </summary>         
        /// <returns></returns>
        public bool ExecuteTestcase()
        {

            bool blnRetStatus = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is replaced by the EnumDecodeV_1_3 result, and the two bytes are
                // appended after it in this order.
                List<Byte> msg = new List<Byte> { };
                msg = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.P, -1);
                msg.Add(0x05);
                msg.Add(0x3E);
                CoilType coilType = CoilType.TPT;
                // The payload goes in positionally after the two flags; only ExportReports is
                // passed by name.
                ObjComm.StartTestCase_V_1_3(50, coilType, 
                                  SectionID.S11_RNG_004, 
                                    true, 
                               true,
                    msg,
                      false,
                      ExportReports: true);
                
                ObjComm.Pol_UserInteractions(TestAction.Inserted, CoilType.Parallel);
                ObjComm.Pol_UserInteractions(TestAction.OnTop, coilType);
                
                // Blocks until the checklist from AddStatusMsgs is satisfied, starting from the
                // current framework message count.
                ObjComm.waitforvalidMsgs(10, 650, ObjComm.iFWmsupdateCount,AddStatusMsgs());

                // Snapshots the captured messages; later arrivals are not part of validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return blnRetStatus;
        }
        /// <summary>
        /// Test case validation
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool blnRetStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {

                blnRetStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Pushes the result held after the overload back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture exists, as when the case was not selected, so the case is marked not
                // executed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetStatus;
        }
        /// <summary>
        /// Test data validation
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetStatus = false;
            try
            {
                // Four sub-results with ids 1 to 4; CPT and CPX modes rebuild them with TD_8_4_49
                // titles and the same ids.
                QiDataResultsModel.QITestResult qItestNegotiationPhase = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qItestRespSRQDataPkt = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify response for 1st inserted SRQ/en data packet", 2);
                QiDataResultsModel.QITestResult qItestSrqPkts = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify Sequence of packets", 3);
                QiDataResultsModel.QITestResult qItestSrqSeqResponse = new QiDataResultsModel.QITestResult("TD_8_4_48 : Verify the response of SRQ/en from sequences", 4);
                if (QIHelper.QIAppmode == QIAppMode.CPT || QIHelper.QIAppmode == QIAppMode.CPX)
                {
                    qItestNegotiationPhase = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Power Transfer Phase", 1);
                    qItestRespSRQDataPkt = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify response for 1st inserted SRQ/en data packet", 2);
                    qItestSrqPkts = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify Sequence of packets", 3);
                    qItestSrqSeqResponse = new QiDataResultsModel.QITestResult("TD_8_4_49 : Verify the response of SRQ/en from sequences", 4);
                }

                // Zero is cast to int and used for both numeric search arguments below.
                double time = 0;
                // Null means no combined comms and control phase was captured, reported as not
                // executed at the end.
                QIPhaseControl objtime = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Combined_Comms_And_Control, (int)time, (int)time, MsgType.NONE);
                if (objtime != null)
                {
                    // Searches back from the combined phase's index for the power transfer phase;
                    // null is reported as not executed.
                    QIPhaseControl qIPhase_PT = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, objtime.index);
                    if (qIPhase_PT != null)
                    {
                        List<QIMsg> ShutdownMsgs = null;
                        // The window runs from the first power transfer message up to the first
                        // demodulation message, or to the end of the capture when no demodulation
                        // phase follows; First() throws on an empty message list, which ends in
                        // the catch block.
                        QIPhaseControl qIPhase_D = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Demodulation, objtime.index, (int)time, MsgType.NONE);
                        if (qIPhase_D != null)
                            ShutdownMsgs = qIvalidationhelper.qIMsgs.FindAll(x => (x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime)
                            && (x.dStartTime <= qIPhase_D.qIMsgs.First().dStartTime));
                        else
                            ShutdownMsgs = qIvalidationhelper.qIMsgs.FindAll(x => (x.dStartTime >= qIPhase_PT.qIMsgs.First().dStartTime));

                        // The out argument replaces ShutdownMsgs, and this list is what the
                        // grouping and the control-packet count below use.
                        ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out ShutdownMsgs);

                        // Power transfer passes as soon as the phase is found, before any sequence
                        // is checked.
                        qItestNegotiationPhase.UpdateTestResult(TestResult.TR_PASS);
                        qITest.AddTest(qItestNegotiationPhase);

                        List<List<QIMsg>> aftersrqrepMsgs = ObjComm.objhelper.GetRenegotiateSequence(ShutdownMsgs);

                        // More than four groups means at least five renegotiation sequences.
                        if (aftersrqrepMsgs.Count > 4)
                        {
                            // Set to PASS here; the ACK count below can overwrite it, and if fewer
                            // than five exchanges are found later it keeps this PASS.
                            qItestSrqPkts.UpdateTestResult(TestResult.TR_PASS);
                            qItestSrqPkts.UpdateTestDesc("Tester sent NEGO - SRQ/rep - SRQ/en sequence for 5 times.");
                            List<List<QIMsg>> lisSrqResp = new List<List<QIMsg>>();
                            List<QIMsg> eachSrqResp = new List<QIMsg>();
                            for (int i = 0; i < aftersrqrepMsgs.Count; i++)
                            {
                                // Only the first message whose description contains "End
                                // Negotiation" is taken per group; a group without one adds no
                                // entry.
                                QIMsg listSrqIndexMsg = aftersrqrepMsgs[i].Find(x => x.MsgDesc.Contains("End Negotiation"));
                                if (listSrqIndexMsg != null)
                                {
                                    eachSrqResp.Add(listSrqIndexMsg);
                                    // The message right after End Negotiation counts as its
                                    // response only when it is in the HostDataInvalid category, so
                                    // each entry holds one or two messages.
                                    QIMsg immMsg = m_ObjComm.objhelper.GetImmediateQImsg(aftersrqrepMsgs[i], listSrqIndexMsg, false, MsgDecodedEnum.DecodeSuccess);
                                    if (immMsg != null && immMsg.msgCategory == MsgCategory.HostDataInvalid)
                                    {
                                        eachSrqResp.Add(immMsg);
                                    }
                                    lisSrqResp.Add(eachSrqResp);
                                    eachSrqResp = new List<QIMsg>();
                                }
                            }

                            // With fewer than five entries, sub-results 2 and 4 are still added
                            // below in their initial state.
                            if (lisSrqResp.Count > 4)
                            {
                                // Index 1 exists only when a response was attached; the first
                                // exchange must be answered with Trcv02 or Tnak02.
                                if (lisSrqResp[0].Count > 1)
                                {
                                    if (lisSrqResp[0][1].msgType == MsgType.Trcv02 || lisSrqResp[0][1].msgType == MsgType.Tnak02)
                                        qItestRespSRQDataPkt.UpdateTestResult(TestResult.TR_PASS);
                                    else
                                        qItestRespSRQDataPkt.UpdateTestResult(TestResult.TR_FAIL);

                                    qItestRespSRQDataPkt.UpdateTestDesc(string.Format("Logged Response for  1st inserted SRQ/en is {0}", lisSrqResp[0][1].msgType));
                                }
                                else
                                {
                                    qItestRespSRQDataPkt.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestRespSRQDataPkt.UpdateTestDesc("No response for 1st inserted SRQ/en data packet");
                                }

                                // Counts Trcv02 and Tnak02 over every message of every entry, the
                                // End Negotiation message included. Example: a Trcv02 response in
                                // the first entry and Tnak03 in the rest gives 1, a pass; a second
                                // ACK anywhere gives 2, a failure.
                                int acknowledge = 0;
                                for (int j = 0; j < lisSrqResp.Count; j++)
                                {
                                    for (int m = 0; m < lisSrqResp[j].Count; m++)
                                    {
                                        if (lisSrqResp[j][m].msgType == MsgType.Trcv02 || lisSrqResp[j][m].msgType == MsgType.Tnak02)
                                            acknowledge++;
                                    }
                                }
                                if (acknowledge > 1)
                                {
                                    qItestSrqPkts.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestSrqPkts.UpdateTestDesc("Tester seen more then 1 ACK response");
                                }
                                else if (acknowledge == 0)
                                {
                                    qItestSrqPkts.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestSrqPkts.UpdateTestDesc("No ACK Response is observed");
                                }
                                else
                                {
                                    qItestSrqPkts.UpdateTestResult(TestResult.TR_PASS);
                                    qItestSrqPkts.UpdateTestDesc(string.Format("Tester seen {0} ACK response", acknowledge));
                                }

                                int nonAcknowledge = 0;
                                // Starts at the second entry, so the first exchange's response is
                                // never counted as a NAK. Example: five entries whose entries 1 to
                                // 4 each hold a Tnak03 give 4, a pass.
                                for (int j = 1; j < lisSrqResp.Count; j++)
                                {
                                    for (int m = 0; m < lisSrqResp[j].Count; m++)
                                    {
                                        if (lisSrqResp[j][m].msgType == MsgType.Tnak03)
                                            nonAcknowledge++;
                                    }
                                }
                                if (nonAcknowledge < 4)
                                {
                                    qItestSrqSeqResponse.UpdateTestResult(TestResult.TR_FAIL);
                                    qItestSrqSeqResponse.UpdateTestDesc("Tester seen less than 4 NAK responses");
                                }
                                else
                                {
                                    qItestSrqSeqResponse.UpdateTestResult(TestResult.TR_PASS);
                                    qItestSrqSeqResponse.UpdateTestDesc(string.Format("Tester seen upto {0} NAK responses", nonAcknowledge));
                                }
                            }
                            qITest.AddTest(qItestRespSRQDataPkt);
                            qITest.AddTest(qItestSrqSeqResponse);
                        }
                        else
                        {
                            // Fewer than five groups: more than four control packets means the
                            // tester sent its sequences but responses were missing (fail);
                            // otherwise the sequences were not sent (not executed).
                            List<QIMsg> IlidefinedFeilds = ShutdownMsgs.FindAll(x => x.msgType == MsgType.ControlPackets);
                            if (IlidefinedFeilds.Count > 4)
                            {
                                qItestSrqPkts.UpdateTestResult(TestResult.TR_FAIL);
                                qItestSrqPkts.UpdateTestDesc("Tester failed to receive ACK/ATN and upto 4 NAK sequence.");
                            }
                            else
                            {
                                qItestSrqPkts.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                                qItestSrqPkts.UpdateTestDesc("Tester failed to send NEGO - SRQ/rep - SRQ/en sequence for 5 times.");
                            }
                        }

                        // Added on both the five-group path and the shorter path.
                        qITest.AddTest(qItestSrqPkts);
                    }
                    else
                    {
                        qItestNegotiationPhase.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                        qItestNegotiationPhase.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                        qITest.AddTest(qItestNegotiationPhase);
                    }
                }
                else
                {
                    qItestNegotiationPhase.UpdateTestDesc("Tester unable to send Sequence of data Packets, Verify the setup and re run.");
                    qItestNegotiationPhase.UpdateTestResult(TestResult.TR_NOT_EXECUTED);
                    qITest.AddTest(qItestNegotiationPhase);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id; sub-results already added remain and the
                // method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return blnRetStatus;
        }

        /// <summary>
        /// Four ordered checklist entries: beacon, successfully decoded control packet, then two
        /// data packets whose constructors take an extra byte value.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();

            StatusMessageElement bm = new StatusMessageElement(
                         MsgType.BeaconPackets,
                                 false,
                                     1);
            bm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            bm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(bm);

            StatusMessageElement nego = new StatusMessageElement(
                       MsgType.ControlPackets,
                               false,
                                   2,
                                MsgDecodedEnum.DecodeSuccess);
            nego.strReceivedExpData = "Tester sent NEGO data packet.";
            nego.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            msgElements.Add(nego);

            // Its extra byte equals the last byte ExecuteTestcase appends to the injected payload.
            StatusMessageElement srqrep = new StatusMessageElement(
                      MsgType.DataPackets,
                              false,
                                  3,
                               MsgDecodedEnum.SRQ_rep,
                               0x3E);
            srqrep.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            srqrep.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            msgElements.Add(srqrep);

            StatusMessageElement srqen = new StatusMessageElement(
                      MsgType.DataPackets,
                              false,
                                  4,
                               MsgDecodedEnum.DecodeAccepted,
                               0x01);
            srqen.strReceivedExpData = "Tester sent SRQ/en data packet.";
            srqen.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
            msgElements.Add(srqen);

            // The count passed here equals the four elements in the list.
            return new StatusMessage(msgElements, 4);
        }
    }
}

/*
 * Runs one power-transfer test in which the tester inserts a packet of type MT_FREE_P_STR_76,
 * shown to users as ADT/7e, and then grades the captured traffic. ExecuteTestcase starts the
 * service and configures the tester with a payload that begins with that type byte. It then waits
 * using two status entries and stores the captured messages as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest must run after that: it reads the first stored helper, checks
 * that the power transfer phase contains the packet, and then, for sequence indexes 0 to 3, grades
 * the sequence MT_FREE_PB, MT_ADPC_INFO_RESP, MT_FREE_P_STR_76 and the BSUT response to it. Every
 * verdict is added as a child result of the test's TestResultObject.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QiDataResultsModel;
    using AppFrameWork;
    /// <summary>
    /// Gets its own tester connection from GetTesterCommCfgObject(false) and keeps a helper list
    /// that carries captured messages from execution to validation. Both can be replaced through
    /// the public properties before a run.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase, with one entry per selected run. ValidateTest() reads only
        /// entry 0, so an empty list leads to the TR_INVALID path.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Holds the bytes from UpdatePayload for the last selected run. The message type byte is
        /// not stored here; it is placed ahead of these bytes in adtPayload.
        /// </summary>
        List<byte> payload = new List<byte>();

        #region Constructor
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_021()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// Start_Service and Stop_Service bracket the run whether or not the test is selected. An
        /// unselected test therefore opens and closes the service without capturing anything and
        /// adds no helper.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.MT_FREE_P_STR_76);
                // The type byte goes first, ahead of whatever UpdatePayload returned. For example,
                // if UpdatePayload gives {x, y}, adtPayload becomes {MT_FREE_P_STR_76, x, y}.
                List<byte> adtPayload = new List<byte> { (byte)MsgType.MT_FREE_P_STR_76 };
                adtPayload.AddRange(payload);
                CoilType coilType2 = CoilType.TxPM;
                ObjComm.StartTestCase_V_1_3(3, coilType2, SectionID.Power_Transfer_Phase, true, true, adtPayload, false, -1, true);
                // Tester values are monitored on CoilType.TxLoaDriver and source values on
                // coilType2 (TxPM). TxPM is the same coil the stored helper is later tagged with.
                ObjComm.Pol_UserInteractions(TestAction.MonitorTesterValues, CoilType.TxLoaDriver, true);
                ObjComm.Pol_UserInteractions(TestAction.MonitorSourceValues, coilType2, true);
                // The wait uses the two status entries from AddStatusMsgs and the two-minute delay
                // from QITimingParameters. Getupdatedmsgs is called only after the wait returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, coilType2));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        /// <summary>
        /// Without a helper (ExecuteTestcase not run, or the test not selected), the whole test is
        /// marked TR_INVALID with a setup hint. Otherwise only the first helper is graded, and
        /// afterwards the result object's own TestResult is passed back to UpdateTestResult once
        /// the child entries exist.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_INVALID);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Builds child entries on qITest: one phase entry; if the phase check passes, one ADT
        /// entry; and if the packet is found, a sequence entry and a response entry for each of
        /// four indexes. That gives 1, 2 or 10 entries depending on how far it gets. An exception
        /// is logged with the test id, and entries already added stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult phase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult subPhase1 = new QITestResult("TD_8_4_3 : Verify ADT/7e Packet", 2);
                QITestResult subPhase2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult subPhase3 = new QITestResult("TD_8_4_3 : Verify Response of ADT/7e Packet", 4);

                // The phase found here only decides the branch. ptPhase is reassigned from
                // GetMaxPhaseMsgs before any packet lookup, so that second result supplies the
                // messages searched below.
                QIPhaseControl ptPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, (MsgType)MsgType.MT_FREE_P_STR_76, -1, MsgDecodedEnum.DET_PP_SIG_STR, false);
                if (ptPhase != null)
                {
                    ptPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, (MsgType)MsgType.MT_FREE_P_STR_76);
                    phase.UpdateTestResult(TestResult.TR_PASS);
                    qITest.AddTest(phase);

                    QIMsg adtQImsg = ObjComm.objhelper.GetExpectedPacketfromPhase(ptPhase, (MsgType)MsgType.MT_FREE_P_STR_76, 1);
                    if (adtQImsg != null)
                    {
                        subPhase1.UpdateTestResult(TestResult.TR_PASS);
                        subPhase1.UpdateTestDesc("Tester sent ADT/7e packet at " + adtQImsg.dStartTime.FormatTime());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase1, adtQImsg.GlobalPktIndex, adtQImsg.dStartTime, adtQImsg.dStopTime);
                        qITest.AddTest(subPhase1);

                        // Expected order inside ptPhase.qIMsgs is MT_FREE_PB, MT_ADPC_INFO_RESP,
                        // then the inserted packet, written in descriptions as RP/0 CE ADT/7e. Its
                        // three items set the count that decodedqis must match.
                        List<MsgType> qISeq = new List<MsgType> { (MsgType)MsgType.MT_FREE_PB, (MsgType)MsgType.MT_ADPC_INFO_RESP, (MsgType)MsgType.MT_FREE_P_STR_76 };
                        List<MsgType> msgTypes;
                        for (int i = 0; i < 4; i++)
                        {
                            // Each pass asks for the sequence with index i and receives msgTypes
                            // through the out parameter, which the check below reads. Fresh
                            // subPhase2 and subPhase3 objects are made each pass, so every index
                            // adds its own pair of entries.
                            List<QIMsg> decodedqis = ObjComm.objhelper.GetQImsgSequencefromList(ptPhase.qIMsgs, qISeq, out msgTypes, i, true);
                            subPhase2 = new QITestResult("TD_8_4_3 : Verify " + (i + 1).nthDescription() + " Inserted Packet sequence", 3);
                            subPhase3 = new QITestResult("TD_8_4_3 : Verify Response of " + (i + 1).nthDescription() + " ADT/7e Packet", 4);
                            // The null-conditional makes a null list count as a mismatch:
                            // null?.Count is null, which never equals 3. That case falls into the
                            // else branch, the same as a list of two messages.
                            if (decodedqis?.Count == qISeq.Count)
                            {
                                bool rpValid = true;
                                // RP is checked only when the first decoded message is MT_FREE_PB.
                                // Timing for subPhase2 points at that message whether RP equals
                                // RP_0 or not.
                                if (decodedqis[0].msgType == (MsgType)MsgType.MT_FREE_PB)
                                {
                                    QIMsgElement RP = ObjComm.objhelper.GetQIdecodedElement(decodedqis[0].iMsgElements, MsgDecodedEnum.ReqPow);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase2, decodedqis[0].GlobalPktIndex, decodedqis[0].dStartTime, decodedqis[0].dStopTime);
                                    if (RP.ParamValue == (int)ReqPowVal.RP_0)
                                    {
                                        subPhase2.UpdateTestResult(TestResult.TR_PASS);
                                        subPhase2.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + decodedqis.First().dStartTime.FormatTime());
                                    }
                                    else
                                    {
                                        subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                        subPhase2.UpdateTestDesc("Tester sent RP/" + RP.DecodedVal + " in the sequence, at " + decodedqis.First().dStartTime.FormatTime());
                                        rpValid = false;
                                    }
                                }
                                // This check always runs after the RP check. It sets PASS only
                                // when the RP check did not report a value other than 0.
                                if (msgTypes.Count > 1)
                                {
                                    subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                    subPhase2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7e");
                                }
                                else if (rpValid)
                                {
                                    subPhase2.UpdateTestResult(TestResult.TR_PASS);
                                    subPhase2.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/7e at " + decodedqis.First().dStartTime.FormatTime());
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase2, decodedqis.First().GlobalPktIndex, decodedqis.First().dStartTime, decodedqis.First().dStopTime);

                                }
                                // The ADT packet is looked up inside the decoded sequence, not the
                                // whole phase. If it is absent, subPhase3 is still added but gets
                                // no verdict or description here.
                                QIMsg adtpolledmsg = decodedqis.Find(x => x.msgType == (MsgType)MsgType.MT_FREE_P_STR_76);
                                if (adtpolledmsg != null)
                                {
                                    var Response = ObjComm.objhelper.GetQImessageResponse(ptPhase.qIMsgs, adtpolledmsg, MsgDecodedEnum.DET_PP_SIG_STR);
                                    if (Response != null)
                                    {
                                        // A reject response (FSK_D_REJECT or FSK_O_REJECT) passes,
                                        // and FSK_D_13 or FSK_F_13 fails. Description and timing
                                        // are recorded for whichever response type arrived.
                                        if (Response.msgType == (MsgType)MsgType.FSK_D_REJECT || Response.msgType == (MsgType)MsgType.FSK_O_REJECT)
                                            subPhase3.UpdateTestResult(TestResult.TR_PASS);
                                        else if (Response.msgType == (MsgType)MsgType.FSK_D_13 || Response.msgType == (MsgType)MsgType.FSK_F_13)
                                            subPhase3.UpdateTestResult(TestResult.TR_FAIL);
                                        subPhase3.UpdateTestDesc("BSUT generated " + Response.msgType + " response for ADT/7e packet at" + Response.dStartTime.FormatTime());
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase3, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                                    }
                                    else
                                    {
                                        subPhase3.UpdateTestResult(TestResult.TR_INVALID);
                                        subPhase3.UpdateTestDesc("No Response is observed for ADT/7e packet at " + adtpolledmsg.dStartTime.FormatTime());
                                    }
                                }

                            }
                            else
                            {
                                // A short or missing sequence marks both entries for this index
                                // TR_INVALID, and the loop still moves on to the next index.
                                subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                subPhase2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7e for " + (i + 1).nthDescription() + " time.");
                                subPhase3.UpdateTestResult(TestResult.TR_INVALID);
                            }
                            qITest.AddTest(subPhase2);
                            qITest.AddTest(subPhase3);
                        }
                    }
                    else
                    {
                        subPhase1.UpdateTestResult(TestResult.TR_INVALID);
                        subPhase1.UpdateTestDesc("Tester unable to send ADT/7e data packet.");
                        qITest.AddTest(subPhase1);
                    }
                }
                else
                {
                    phase.UpdateTestResult(TestResult.TR_INVALID);
                    phase.UpdateTestDesc("Tester unable to send ADT/7e data packet.");
                    qITest.AddTest(phase);
                }
            }
            catch (Exception ex)
            {
                // The error is only logged. retVal is still returned, and ValidateTest() still
                // re-applies the test result afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Two entries with orders 1 and 2: the first is for MT_COMM_CERT and the second for the
        /// inserted packet type. Each carries the text shown when the message is received and a
        /// prompt to adjust the coil when it is not. The result is used only as the argument to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();
            StatusMessageElement SM_1 = new StatusMessageElement((MsgType)MsgType.MT_COMM_CERT, false, 1, MsgDecodedEnum.DET_PP_SIG_STR);
            SM_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SM_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Messages.Add(SM_1);

            StatusMessageElement SM_2 = new StatusMessageElement((MsgType)MsgType.MT_FREE_P_STR_76, false, 2, MsgDecodedEnum.DET_PP_SIG_STR);
            SM_2.strReceivedExpData = "Tester sent ADT/7e data packet.";
            SM_2.strNotreceivedExpData = "Tester yet to send ADT/7e, please adjust the coil!";
            Messages.Add(SM_2);

            return new StatusMessage(Messages, 2);
        }
    }
}

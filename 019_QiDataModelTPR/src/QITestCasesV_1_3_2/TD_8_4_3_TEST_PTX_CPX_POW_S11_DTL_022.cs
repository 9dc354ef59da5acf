/*
 * Runs a power-transfer test in which the tester inserts a packet of type MT_FREE_P_DC_77, shown
 * to users as ADT/7o, and grades how the BSUT handles it. ExecuteTestcase opens the service and
 * gives the tester a payload led by that type byte. It then waits on two status entries and saves
 * the captured messages as one QIvalidationhelper. ValidateTest, called afterwards, grades only
 * the first saved helper: first that the phase holds the packet, then for sequence indexes 0 to 3
 * the order MT_FREE_PB, MT_ADPC_INFO_RESP, MT_FREE_P_DC_77 and the response that followed. Each
 * verdict becomes a child result of TestResultObject.
 */
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using QiDataResultsModel;
    using AppFrameWork;
    /// <summary>
    /// Owns a tester connection from GetTesterCommCfgObject(false) and a helper list shared between
    /// ExecuteTestcase and ValidateTest. Either can be swapped through its property before a run.
    /// </summary>
    internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// One entry is appended per selected execution. Validation looks only at index 0 and
        /// treats an empty list as TR_INVALID.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Overwritten with UpdatePayload's bytes on each selected run. It does not contain the
        /// type byte, which adtPayload adds in front.
        /// </summary>
        List<byte> payload = new List<byte>();

        #region Constructor
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_022()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        /// <summary>
        /// The service is started and stopped around the run even when the test is not selected. In
        /// that case nothing is captured and no helper is added.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.MT_FREE_P_DC_77);
                // Placing the type byte first makes adtPayload one byte longer than payload. For
                // example, if payload is {x}, adtPayload is {MT_FREE_P_DC_77, x}.
                List<byte> adtPayload = new List<byte> { (byte)MsgType.MT_FREE_P_DC_77 };
                adtPayload.AddRange(payload);
                CoilType coilType2 = CoilType.TxPM;
                ObjComm.StartTestCase_V_1_3(3, coilType2, SectionID.Power_Transfer_Phase, true, true, adtPayload, false, -1, true);
                // TxLoaDriver is used for tester values and TxPM for source values. The saved
                // helper is tagged with TxPM.
                ObjComm.Pol_UserInteractions(TestAction.MonitorTesterValues, CoilType.TxLoaDriver, true);
                ObjComm.Pol_UserInteractions(TestAction.MonitorSourceValues, coilType2, true);
                // Waits with the status entries from AddStatusMsgs and the two-minute delay.
                // Getupdatedmsgs is read only once this call has returned.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, coilType2));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        /// <summary>
        /// With no saved helper, the test is marked TR_INVALID and told to verify the setup.
        /// Otherwise the first helper is graded, and the result object's current TestResult is then
        /// fed back to UpdateTestResult.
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
        /// Adds 1 entry when the phase check fails, 2 when the packet is missing, and 10 when the
        /// packet is found (a phase entry, an ADT entry and a pair per index for indexes 0 to 3).
        /// An exception stops grading, is written to the debug log, and leaves already added
        /// entries in place.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult phase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult subPhase1 = new QITestResult("TD_8_4_3 : Verify ADT/7o Packet", 2);
                QITestResult subPhase2 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult subPhase3 = new QITestResult("TD_8_4_3 : Verify Response of ADT/7o Packet", 4);

                // This lookup only acts as a gate. The messages searched afterwards come from the
                // GetMaxPhaseMsgs result that replaces ptPhase.
                QIPhaseControl ptPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, (MsgType)MsgType.MT_FREE_P_DC_77, -1, MsgDecodedEnum.DET_PP_SIG_STR, false);
                if (ptPhase != null)
                {
                    ptPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, (MsgType)MsgType.MT_FREE_P_DC_77);
                    phase.UpdateTestResult(TestResult.TR_PASS);
                    qITest.AddTest(phase);

                    QIMsg adtQImsg = ObjComm.objhelper.GetExpectedPacketfromPhase(ptPhase, (MsgType)MsgType.MT_FREE_P_DC_77, 1);
                    if (adtQImsg != null)
                    {
                        subPhase1.UpdateTestResult(TestResult.TR_PASS);
                        subPhase1.UpdateTestDesc("Tester sent ADT/7o packet at " + adtQImsg.dStartTime.FormatTime());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase1, adtQImsg.GlobalPktIndex, adtQImsg.dStartTime, adtQImsg.dStopTime);
                        qITest.AddTest(subPhase1);

                        // The three expected types, in order; the descriptions write this as RP/0
                        // CE ADT/7o. A match needs exactly three decoded messages.
                        List<MsgType> qISeq = new List<MsgType> { (MsgType)MsgType.MT_FREE_PB, (MsgType)MsgType.MT_ADPC_INFO_RESP, (MsgType)MsgType.MT_FREE_P_DC_77 };
                        List<MsgType> msgTypes;
                        for (int i = 0; i < 4; i++)
                        {
                            // Index i goes to GetQImsgSequencefromList, and msgTypes comes back
                            // through the out parameter for the sequence check below. New
                            // subPhase2 and subPhase3 objects per pass give each index its own
                            // labelled pair.
                            List<QIMsg> decodedqis = ObjComm.objhelper.GetQImsgSequencefromList(ptPhase.qIMsgs, qISeq, out msgTypes, i, true);
                            subPhase2 = new QITestResult("TD_8_4_3 : Verify " + (i + 1).nthDescription() + " Inserted Packet sequence", 3);
                            subPhase3 = new QITestResult("TD_8_4_3 : Verify Response of " + (i + 1).nthDescription() + " ADT/7o Packet", 4);
                            // A null result gives null?.Count as null, which is not equal to 3.
                            // Null is therefore handled by the else branch, like any sequence of
                            // the wrong length.
                            if (decodedqis?.Count == qISeq.Count)
                            {
                                bool rpValid = true;
                                // RP is read only when the first decoded message is MT_FREE_PB.
                                // subPhase2 timing is set to that message before the RP_0
                                // comparison, so it is kept in both outcomes.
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
                                        rpValid = false;
                                        subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                        subPhase2.UpdateTestDesc("Tester sent RP/" + RP.DecodedVal + " in the sequence, at " + decodedqis.First().dStartTime.FormatTime());
                                    }
                                }
                                // A broken sequence overrides the RP/0 verdict set just above,
                                // and a bad RP value is kept when msgTypes has one entry or none.
                                if (msgTypes.Count > 1)
                                {
                                    subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                    subPhase2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o");
                                }
                                else if (rpValid)
                                {
                                    subPhase2.UpdateTestResult(TestResult.TR_PASS);
                                    subPhase2.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/7o at " + decodedqis.First().dStartTime.FormatTime());
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase2, decodedqis.First().GlobalPktIndex, decodedqis.First().dStartTime, decodedqis.First().dStopTime);

                                }
                                // The ADT packet is searched within the decoded sequence only.
                                // Without it, subPhase3 is added without a verdict or description
                                // set here.
                                QIMsg adtpolledmsg = decodedqis.Find(x => x.msgType == (MsgType)MsgType.MT_FREE_P_DC_77);
                                if (adtpolledmsg != null)
                                {
                                    var Response = ObjComm.objhelper.GetQImessageResponse(ptPhase.qIMsgs, adtpolledmsg, MsgDecodedEnum.DET_PP_SIG_STR);
                                    if (Response != null)
                                    {
                                        // FSK_D_REJECT or FSK_O_REJECT counts as pass, and
                                        // FSK_D_13 or FSK_F_13 as fail. The response type and
                                        // timing are recorded for any response found.
                                        if (Response.msgType == (MsgType)MsgType.FSK_D_REJECT || Response.msgType == (MsgType)MsgType.FSK_O_REJECT)
                                            subPhase3.UpdateTestResult(TestResult.TR_PASS);
                                        else if (Response.msgType == (MsgType)MsgType.FSK_D_13 || Response.msgType == (MsgType)MsgType.FSK_F_13)
                                            subPhase3.UpdateTestResult(TestResult.TR_FAIL);
                                        subPhase3.UpdateTestDesc("BSUT generated " + Response.msgType + " response for ADT/7o packet at" + Response.dStartTime.FormatTime());
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(subPhase3, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);
                                    }
                                    else
                                    {
                                        subPhase3.UpdateTestResult(TestResult.TR_INVALID);
                                        subPhase3.UpdateTestDesc("No Response is observed for ADT/7o packet at " + adtpolledmsg.dStartTime.FormatTime());
                                    }
                                }

                            }
                            else
                            {
                                // Both entries of this index become TR_INVALID when the sequence
                                // is not complete, and the next index is still tried.
                                subPhase2.UpdateTestResult(TestResult.TR_INVALID);
                                subPhase2.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o for " + (i + 1).nthDescription() + " time.");
                                subPhase3.UpdateTestResult(TestResult.TR_INVALID);
                            }
                            qITest.AddTest(subPhase2);
                            qITest.AddTest(subPhase3);
                        }
                    }
                    else
                    {
                        subPhase1.UpdateTestResult(TestResult.TR_INVALID);
                        subPhase1.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                        qITest.AddTest(subPhase1);
                    }
                }
                else
                {
                    phase.UpdateTestResult(TestResult.TR_INVALID);
                    phase.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                    qITest.AddTest(phase);
                }
            }
            catch (Exception ex)
            {
                // Only logs the error with the test id. The caller still re-applies the test
                // result afterwards.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// Builds two status entries, for MT_COMM_CERT with order 1 and for MT_FREE_P_DC_77 with
        /// order 2. Each has received and not-received texts, the latter asking the user to adjust
        /// the coil. The result is passed only to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Messages = new List<StatusMessageElement>();
            StatusMessageElement SM_1 = new StatusMessageElement((MsgType)MsgType.MT_COMM_CERT, false, 1, MsgDecodedEnum.DET_PP_SIG_STR);
            SM_1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SM_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Messages.Add(SM_1);

            StatusMessageElement SM_2 = new StatusMessageElement((MsgType)MsgType.MT_FREE_P_DC_77, false, 2, MsgDecodedEnum.DET_PP_SIG_STR);
            SM_2.strReceivedExpData = "Tester sent ADT/7o data packet.";
            SM_2.strNotreceivedExpData = "Tester yet to send ADT/7o, please adjust the coil!";
            Messages.Add(SM_2);

            return new StatusMessage(Messages, 2);
        }
    }
}

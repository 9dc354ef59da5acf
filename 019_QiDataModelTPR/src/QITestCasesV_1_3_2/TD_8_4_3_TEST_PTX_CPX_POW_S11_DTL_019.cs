/*
 * Sends an ADT/6e packet through the Qi tester during power transfer and then grades the captured
 * traffic. ExecuteTestcase runs a V3 coil session with a coil stoppage and return, waits for the
 * packets named in AddStatusMsgs, and stores the capture as a QIvalidationhelper. ValidateTest
 * must come afterwards: it reads the first stored helper and adds rows for the power transfer
 * phase, the ADT/6e packet, and four RP, CE, ADT/6e sequences with the reply to each. The two
 * calls share state only through qIvalidationhelpers.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest is called, since both
    /// dereference it without a null check.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        List<byte> payload = new List<byte>();
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_019()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty so ValidateTest can tell that nothing was captured, for
            // example when the test was not selected.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Start_Service and Stop_Service bracket every call, selected or not; only a selected
            // test talks to the tester.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The sent message is the ADT/6e type byte followed by the payload UpdatePayload
                // returns for that byte, e.g. type byte T and payload [p1, p2] give [T, p1, p2].
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_6_Even);
                var msg2 = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_6_Even };
                msg2.AddRange(payload);
                var testCoil = CoilType._V3_COIL;
                ObjComm.StartTestCase_V_1_3(3, testCoil, SectionID.SEC_10, true, true, msg2, true, -1);
                // Stoppage is requested with the V1 coil, then return to the test coil; the wait
                // below starts only after both.
                ObjComm.Pol_UserInteractions(TestAction.STOPPAGE, CoilType._V1_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RETURN, testCoil, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The only place the list grows: one snapshot per selected run, tagged COMD1 and
                // the V3 coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMD1, testCoil));


            }


            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // With nothing captured, the whole case fails with a setup hint and none of the rows
            // below are added.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                QiDataResultsModel.QITestResult _QITest1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);   // Test Case Common Messages
                QiDataResultsModel.QITestResult _QITest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify ADT/6e Packet", 2);   // Main ADT packet
                QiDataResultsModel.QITestResult _QIDetailTest1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);   // Inserted packet sequence
                QiDataResultsModel.QITestResult _QIDetailTest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of ADT/6e Packet", 4);   // Response for the ADT packet


                // A PWE phase holding an ADT/6e packet is required; without one only row 1 is
                // added, as FAIL. With one, the phase is re-fetched through GetMaxPhaseMsgs and
                // that result feeds all later lookups.
                var qiphaseFwd = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PWE, MsgType.Auxiliary_Data_Transport_6_Even);

                if (qiphaseFwd != null)
                {
                    qiphaseFwd = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PWE, MsgType.Auxiliary_Data_Transport_6_Even);

                    _QITest1.UpdateTestResult(TestResult.PASS); qITest.AddTest(_QITest1);

                    // Without the ADT/6e packet in that phase, row 2 fails and the sequence loop
                    // is skipped entirely.
                    var qimsg2 = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphaseFwd, MsgType.Auxiliary_Data_Transport_6_Even);
                    if (qimsg2 != null)
                    {
                        _QITest2.UpdateTestResult(TestResult.PASS); _QITest2.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(qimsg2.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_QITest2, qimsg2.GlobalPktIndex, qimsg2.dStartTime, qimsg2.dStopTime);

                        qITest.AddTest(_QITest2);

                        //Verify Inserted Packet sequence four times

                        var msgsecnc = new List<MsgType> { MsgType.ADT_RP, MsgType.ADT_CE, MsgType.Auxiliary_Data_Transport_6_Even };
                        List<MsgType> iRetmsgs;
                        // Four passes, two rows each, so a found packet always adds eight detail
                        // rows, numbered 3 and 4 like the placeholders above.
                        for (int i = 0; i < 4; i++)
                        {
                            var lstqimsg = ObjComm.objhelper.GetQImsgSequencefromList(qiphaseFwd.qIMsgs, msgsecnc, out iRetmsgs, i, true);

                            _QIDetailTest1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            _QIDetailTest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/6e Packet", 4);
                            // A null list makes the null-conditional yield null, which is unequal
                            // to 3, so a missing and a partial sequence both fail rows 3 and 4 for
                            // this pass; iRetmsgs is read only on the matched branch.
                            if (lstqimsg?.Count == msgsecnc.Count)
                            {
                                // Only when the first matched packet is ADT_RP: its command field
                                // must decode to 0 to pass, otherwise the decoded value is
                                // reported.
                                if (lstqimsg[0].msgType == MsgType.ADT_RP)
                                {
                                    var extenedmsg2 = ObjComm.objhelper.GetQIdecodedElement(lstqimsg[0].iMsgElements, MsgDecodedEnum.CMDFIELD);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_QIDetailTest1, lstqimsg[0].GlobalPktIndex, lstqimsg[0].dStartTime, lstqimsg[0].dStopTime);
                                    if (extenedmsg2.ParamValue == 0)
                                    {
                                        _QIDetailTest1.UpdateTestResult(TestResult.PASS); _QIDetailTest1.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(lstqimsg.First().dStartTime));
                                    }
                                    else {
                                        _QIDetailTest1.UpdateTestResult(TestResult.FAIL); _QIDetailTest1.UpdateTestDesc("Tester sent RP/" + extenedmsg2.DecodedVal + " in the sequence, at " + StaticHelpers.FormatTime(lstqimsg.First().dStartTime)); }
                                }
                                // Runs after the RP check whatever its outcome and sets result and
                                // description again: more than one entry in iRetmsgs fails the
                                // row, otherwise it passes and is mapped to the sequence's first
                                // packet.
                                if (iRetmsgs.Count > 1) { _QIDetailTest1.UpdateTestResult(TestResult.FAIL); _QIDetailTest1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e"); }
                                else { _QIDetailTest1.UpdateTestResult(TestResult.PASS); _QIDetailTest1.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6e at " + StaticHelpers.FormatTime(lstqimsg.First().dStartTime)); ModuleHelperTPR.Map_TestResult_Index_Timing(_QIDetailTest1, lstqimsg.First().GlobalPktIndex, lstqimsg.First().dStartTime, lstqimsg.First().dStopTime); }
                                //Verify response of Main ADT msg
                                var mainmsg = lstqimsg.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Even);
                                // With no ADT/6e packet in the matched list, row 4 keeps its
                                // initial state but is still added.
                                if (mainmsg != null)
                                {
                                    var respMsg = ObjComm.objhelper.GetQImessageResponse(qiphaseFwd.qIMsgs, mainmsg, MsgDecodedEnum.MAX_DEC);
                                    if (respMsg != null)
                                    {
                                        // RLQ_STR or RLQ passes, RLQ_STRNG or RLQ_STRQ is not
                                        // supported, and any other reply leaves the result as
                                        // created while description and timing are still set.
                                        if (respMsg.msgType == MsgType.RLQ_STR || respMsg.msgType == MsgType.RLQ) _QIDetailTest2.UpdateTestResult(TestResult.PASS);
                                        else if (respMsg.msgType == MsgType.RLQ_STRNG || respMsg.msgType == MsgType.RLQ_STRQ) _QIDetailTest2.UpdateTestResult(TestResult.TestNotSupported);
                                        _QIDetailTest2.UpdateTestDesc("BSUT generated " + respMsg.msgType.ToString() + " response for ADT/6e packet at" + StaticHelpers.FormatTime(respMsg.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(_QIDetailTest2, respMsg.GlobalPktIndex, respMsg.dStartTime, respMsg.dStopTime);
                                    }
                                    else {
                                        _QIDetailTest2.UpdateTestResult(TestResult.FAIL);
                                        _QIDetailTest2.UpdateTestDesc("No Response is observed for ADT/6e packet at "+ StaticHelpers.FormatTime(mainmsg.dStartTime));
                                    }
                                }
                            }
                            else {
                                _QIDetailTest1.UpdateTestResult(TestResult.FAIL);
                                _QIDetailTest1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6e for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                _QIDetailTest2.UpdateTestResult(TestResult.FAIL);                              
                            }
                            qITest.AddTest(_QIDetailTest1);
                            qITest.AddTest(_QIDetailTest2);
                        }

                    }
                    else {
                        _QITest2.UpdateTestResult(TestResult.FAIL);
                        _QITest2.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                        qITest.AddTest(_QITest2);
                    }
                }
                else {
                    _QITest1.UpdateTestResult(TestResult.FAIL);
                    _QITest1.UpdateTestDesc("Tester unable to send ADT/6e data packet.");
                    qITest.AddTest(_QITest1);
                }


            }
            catch (Exception e)
            {
                // Rows added before the exception stay in qITest; the exception is only logged
                // with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGANDDEBUGWINDOW, testCase.TestId + "--> ValidateTest()" + e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Packets the wait in ExecuteTestcase watches for: CE as item 1 and ADT/6e as item 2, each
        /// with texts for the received and not-yet-received states; the 2 passed to StatusMessage
        /// matches the two elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var vadStsMsglist = new List<StatusMessageElement>();
            vadStsMsglist.Add(new StatusMessageElement(MsgType.ADT_CE, false, 1) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            vadStsMsglist.Add(new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even, false, 2) { strReceivedExpData = "Tester sent ADT/6e data packet.", strNotreceivedExpData = "Tester yet to send ADT/6e, please adjust the coil!" });

            return new StatusMessage(vadStsMsglist, 2);
        }

    }
}

/*
 * Drives the Qi tester to insert an ADT/6o packet during power transfer and then grades what was
 * captured. ExecuteTestcase opens a V3 coil session, requests a coil stoppage and return, waits
 * for the packets listed by AddStatusMsgs, and keeps the capture as a QIvalidationhelper.
 * ValidateTest runs after it, reading the first stored helper and adding rows for the power
 * transfer phase, the ADT/6o packet, and four RP, CE, ADT/6o sequences each with the receiver's
 * reply. qIvalidationhelpers is the only state carried between the two calls.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both ExecuteTestcase and ValidateTest dereference testCase without checking it, so it has to
    /// be set first.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        List<byte> payload = new List<byte>();
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_020()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // An empty list on construction lets ValidateTest detect that no capture was stored,
            // as when the test is not selected.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Every call is wrapped in Start_Service and Stop_Service, even when the test is not
            // selected and nothing is sent.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The message is built as the ADT/6o type byte and then the payload UpdatePayload
                // returns for that same byte; a payload [p1, p2] with type byte T yields [T, p1,
                // p2].
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_6_Odd);
                var msg2 = new List<byte> { (byte)MsgType.Auxiliary_Data_Transport_6_Odd };
                msg2.AddRange(payload);
                var testCoil = CoilType._V3_COIL;
                ObjComm.StartTestCase_V_1_3(3, testCoil, SectionID.SEC_10, true, true, msg2, true, -1);
                // The coil stoppage uses the V1 coil and the return uses the test coil; waiting
                // begins only once both have been requested.
                ObjComm.Pol_UserInteractions(TestAction.STOPPAGE, CoilType._V1_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RETURN, testCoil, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One capture is appended per selected run, tagged COMD1 and the V3 coil; nothing
                // else adds to the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.COMD1, testCoil));


            }


            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }
        public bool ValidateTest()
        {
            bool bRetVal = false;
            // No stored capture fails the whole case with a setup hint, and no sub-rows are added.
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
                QiDataResultsModel.QITestResult _QITest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify ADT/6o Packet", 2);   // Main ADT packet
                QiDataResultsModel.QITestResult _QIDetailTest1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);   // Inserted packet sequence
                QiDataResultsModel.QITestResult _QIDetailTest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of ADT/6o Packet", 4);   // Response for the ADT packet


                // The check needs a PWE phase that holds an ADT/6o packet; failing that, row 1
                // alone is added, as FAIL. When found, the phase is replaced by the
                // GetMaxPhaseMsgs result, which every later lookup uses.
                var qiphaseFwd = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PWE, MsgType.Auxiliary_Data_Transport_6_Odd);

                if (qiphaseFwd != null)
                {
                    qiphaseFwd = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.PWE, MsgType.Auxiliary_Data_Transport_6_Odd);

                    _QITest1.UpdateTestResult(TestResult.PASS); qITest.AddTest(_QITest1);

                    // If the ADT/6o packet is absent from the phase, row 2 fails and no sequence
                    // rows are produced.
                    var qimsg2 = ObjComm.objhelper.GetExpectedPacketfromPhase(qiphaseFwd, MsgType.Auxiliary_Data_Transport_6_Odd);
                    if (qimsg2 != null)
                    {
                        _QITest2.UpdateTestResult(TestResult.PASS); _QITest2.UpdateTestDesc("Tester sent ADT/6o packet at " + StaticHelpers.FormatTime(qimsg2.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_QITest2, qimsg2.GlobalPktIndex, qimsg2.dStartTime, qimsg2.dStopTime);

                        qITest.AddTest(_QITest2);

                        //Verify Inserted Packet sequence four times

                        var msgsecnc = new List<MsgType> { MsgType.ADT_RP, MsgType.ADT_CE, MsgType.Auxiliary_Data_Transport_6_Odd };
                        List<MsgType> iRetmsgs;
                        // Each of the four passes adds two rows, giving eight detail rows whenever
                        // the ADT/6o packet was found.
                        for (int i = 0; i < 4; i++)
                        {
                            var lstqimsg = ObjComm.objhelper.GetQImsgSequencefromList(qiphaseFwd.qIMsgs, msgsecnc, out iRetmsgs, i, true);

                            _QIDetailTest1 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            _QIDetailTest2 = new QiDataResultsModel.QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/6o Packet", 4);
                            // With a null list the null-conditional gives null, which never equals
                            // 3, so a missing or a short sequence fails both rows for this pass;
                            // iRetmsgs is only read inside the matched branch.
                            if (lstqimsg?.Count == msgsecnc.Count)
                            {
                                // Applies only if the first matched packet is ADT_RP; a command
                                // field of 0 passes, any other value fails and is shown in the
                                // description.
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
                                // Evaluated after the RP check regardless of its outcome, setting
                                // result and description anew: more than one entry in iRetmsgs
                                // fails the row, otherwise it passes and maps to the first packet.
                                if (iRetmsgs.Count > 1) { _QIDetailTest1.UpdateTestResult(TestResult.FAIL); _QIDetailTest1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o"); }
                                else { _QIDetailTest1.UpdateTestResult(TestResult.PASS); _QIDetailTest1.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/6o at " + StaticHelpers.FormatTime(lstqimsg.First().dStartTime)); ModuleHelperTPR.Map_TestResult_Index_Timing(_QIDetailTest1, lstqimsg[0].GlobalPktIndex, lstqimsg[0].dStartTime, lstqimsg[0].dStopTime); }
                                //Verify response of Main ADT msg
                                var mainmsg = lstqimsg.Find(x => x.msgType == MsgType.Auxiliary_Data_Transport_6_Odd);
                                // When no ADT/6o packet is in the matched list, row 4 is added in
                                // its initial state.
                                if (mainmsg != null)
                                {
                                    var respMsg = ObjComm.objhelper.GetQImessageResponse(qiphaseFwd.qIMsgs, mainmsg, MsgDecodedEnum.MAX_DEC);
                                    if (respMsg != null)
                                    {
                                        // A reply of RLQ_STR or RLQ passes and RLQ_STRNG or
                                        // RLQ_STRQ is marked not supported; any other reply type
                                        // leaves the result untouched, though description and
                                        // timing are still filled in.
                                        if (respMsg.msgType == MsgType.RLQ_STR || respMsg.msgType == MsgType.RLQ) _QIDetailTest2.UpdateTestResult(TestResult.PASS);
                                        else if (respMsg.msgType == MsgType.RLQ_STRNG || respMsg.msgType == MsgType.RLQ_STRQ) _QIDetailTest2.UpdateTestResult(TestResult.TestNotSupported);
                                        _QIDetailTest2.UpdateTestDesc("BSUT generated " + respMsg.msgType.ToString() + " response for ADT/6o packet at" + StaticHelpers.FormatTime(respMsg.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(_QIDetailTest2, respMsg.GlobalPktIndex, respMsg.dStartTime, respMsg.dStopTime);
                                    }
                                    else {
                                        _QIDetailTest2.UpdateTestResult(TestResult.FAIL);
                                        _QIDetailTest2.UpdateTestDesc("No Response is observed for ADT/6o packet at " + StaticHelpers.FormatTime(mainmsg.dStartTime));
                                    }
                                }
                            }
                            else {
                                _QIDetailTest1.UpdateTestResult(TestResult.FAIL);
                                _QIDetailTest1.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/6o for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                _QIDetailTest2.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(_QIDetailTest1);
                            qITest.AddTest(_QIDetailTest2);
                        }

                    }
                    else {
                        _QITest2.UpdateTestResult(TestResult.FAIL);
                        _QITest2.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                        qITest.AddTest(_QITest2);
                    }
                }
                else {
                    _QITest1.UpdateTestResult(TestResult.FAIL);
                    _QITest1.UpdateTestDesc("Tester unable to send ADT/6o data packet.");
                    qITest.AddTest(_QITest1);
                }


            }
            catch (Exception e)
            {
                // The exception is only logged with the test id; rows added to qITest before it
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOGANDDEBUGWINDOW, testCase.TestId + "--> ValidateTest()" + e);
            }

            return bRetVal;
        }

        /// <summary>
        /// Defines what the wait in ExecuteTestcase looks for: CE as item 1 and ADT/6o as item 2,
        /// each with texts for the received and not-yet-received states; the 2 passed to
        /// StatusMessage equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var vadStsMsglist = new List<StatusMessageElement>();
            vadStsMsglist.Add(new StatusMessageElement(MsgType.ADT_CE, false, 1) { strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" });
            vadStsMsglist.Add(new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Odd, false, 2) { strReceivedExpData = "Tester sent ADT/6o data packet.", strNotreceivedExpData = "Tester yet to send ADT/6o, please adjust the coil!" });

            return new StatusMessage(vadStsMsglist, 2);
        }

    }
}

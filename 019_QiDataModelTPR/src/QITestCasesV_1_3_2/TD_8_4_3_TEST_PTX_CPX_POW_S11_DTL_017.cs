/*
 * Runs one Qi compliance check in which the tester sends an ADT/5e data packet during the power
 * transfer phase and then grades the captured traffic. ExecuteTestcase drives the tester, waits
 * for traffic and stores the capture as a QIvalidationhelper in qIvalidationhelpers. ValidateTest
 * must run afterwards, since it reads only the first stored helper. Validation confirms the phase
 * and the ADT/5e packet, then checks four occurrences of the sequence FC31, PP, ADT/5e and grades
 * the reply to each ADT/5e, adding every verdict as a sub-result of the test case's result object.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.QITestCases;
using QiDataModelTPR.QITestCasesV_1_3_2;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The constructor fills ObjComm from QI_TesterCommCfg.GetTesterCommCfgObject, but testCase
    /// must be assigned by the caller before either ExecuteTestcase or ValidateTest runs, since
    /// both read its TestId and TestResultObject.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        List<byte> payload = new List<byte>();

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_017()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service run whether or not the test is selected. Only a selected
        /// test sends data and stores a helper, so an unselected run leaves qIvalidationhelpers
        /// empty and ValidateTest reports INCONCLUSIVE.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, (int)MsgType.GPP);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(86);
                // The header byte goes first and the payload follows, so the list is one byte
                // longer than the payload: a 7-byte payload gives 8 bytes with 0x56 at index 0.
                List<byte> dataTosend = new List<byte>() { 0x56 };//0x56 ADT/5e data
                dataTosend.AddRange(payload);
                // The same coil value goes to test start, the data prompt and the stored helper;
                // only the charge-status monitor setup uses Coil_1.
                CoilType coilTypeForDataload = CoilType.Coil_C;
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, coilTypeForDataload, SectionID.SECTION_10, true, true, dataTosend);
                ObjComm.Pol_UserInteractions(TestAction.Setup_Test_Monitor_ChargeStatus, CoilType.Coil_1);
                ObjComm.Pol_UserInteractions(TestAction.User_Prompt_Data_Tx, coilTypeForDataload);
                // The status list from AddStatusMsgs gives this wait the PP and ADT/5e entries
                // with their received and not-received texts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());//wait for 10msc for 2 mints
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,
                    coilTypeForDataload));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// Grades only the first stored helper, then passes the result object's own TestResult back
        /// into UpdateTestResult after the sub-results are added.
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
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Adds sub-results in a fixed order: phase, ADT/5e packet, then a sequence entry and a
        /// response entry for each occurrence. A missing phase or packet stops early with one
        /// INCONCLUSIVE entry. Exceptions are logged with the test id, not rethrown, and entries
        /// added before them stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult subQiTest_PTPhase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult subQiTest_ADT5e = new QITestResult("TD_8_4_3 : Verify ADT/5e Packet", 2);
                QITestResult subQiTest_InsertedPktSeq = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult subQiTest_ADT5e_Resp = new QITestResult("TD_8_4_3 : Verify Response of ADT/5e Packet", 4);
                // This lookup only decides whether a power transfer phase holding PP_ADTE exists;
                // if so, the phase used for every later check is the one GetMaxPhaseMsgs returns.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.PP_ADTE);
                if (qIPhaseControl != null)
                {
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.PP_ADTE);
                    subQiTest_PTPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subQiTest_PTPhase, true);
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PP_ADTE, 1);
                    if (qIMsg != null)
                    {
                        subQiTest_ADT5e.UpdateTestResult(TestResult.PASS);
                        subQiTest_ADT5e.UpdateTestDesc("Tester sent ADT/5e packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_ADT5e, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(subQiTest_ADT5e, true);

                        // A complete match must have expMsgs.Count entries (3), in this order:
                        // FC31, PP, PP_ADTE.
                        List<MsgType> expMsgs = new List<MsgType> { (MsgType)0xFC31, MsgType.PP, MsgType.PP_ADTE };//FC31 Renegotiation Packet with data 0 command expected
                        List<MsgType> pktSeqObserved = null;
                        // Passes i = 0 to 3 to the sequence search, with labels from i + 1. Fresh
                        // result objects each pass give every occurrence its own pair of entries.
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> observed = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, expMsgs, out pktSeqObserved, i, true);
                            subQiTest_InsertedPktSeq = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            subQiTest_ADT5e_Resp = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/5e Packet", 4);
                            // A null search result makes this comparison false, as does a partial
                            // match, so both lead to INCONCLUSIVE entries for this occurrence.
                            if (observed?.Count == expMsgs.Count)
                            {
                                if (observed[0].msgType == (MsgType)0xFC31)//FC31 Renegotiation Packet with data 0 command expected
                                {
                                    QIMsgElement qIMsg1 = ObjComm.objhelper.GetQIdecodedElement(observed[0].iMsgElements, MsgDecodedEnum.C31_CommandCode);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_InsertedPktSeq, observed[0].GlobalPktIndex, observed[0].dStartTime, observed[0].dStopTime);
                                    // A command code of 0 passes; any other value is INCONCLUSIVE
                                    // and its decoded value goes into the description.
                                    if (qIMsg1.ParamValue == 0)
                                    {
                                        subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.PASS);
                                        subQiTest_InsertedPktSeq.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(observed.First().dStartTime, Units.MILLI));
                                    }
                                    else
                                    {
                                        subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        subQiTest_InsertedPktSeq.UpdateTestDesc("Tester sent RP/" + qIMsg1.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(observed.First().dStartTime, Units.MILLI));
                                    }
                                }

                                // A pass here does not replace the inconclusive result of a
                                // non-zero command code. More than one entry in pktSeqObserved
                                // counts as a broken sequence.
                                if (pktSeqObserved.Count > 1)
                                {
                                    subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    subQiTest_InsertedPktSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e");
                                }
                                else if (subQiTest_InsertedPktSeq.TestResult != TestResult.INCONCLUSIVE)
                                {
                                    subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.PASS);
                                    subQiTest_InsertedPktSeq.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/5e at " + StaticHelpers.FormatTime(observed.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_InsertedPktSeq, observed[0].GlobalPktIndex, observed.First().dStartTime, observed.First().dStopTime);
                                }

                                // Only the ADT/5e packet inside the matched sequence is used; if
                                // none is found, the response entry is added with no result set
                                // here.
                                QIMsg expmsg = observed.Find(x => x.msgType == MsgType.PP_ADTE);
                                if (expmsg != null)
                                {
                                    QIMsg rspmsg = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, expmsg, MsgDecodedEnum.MessageAcknowledgedStatus);
                                    if (rspmsg != null)
                                    {
                                        // ATN or ND pass and NAK or ACK fail; any other reply type
                                        // keeps the entry's starting result, while the description
                                        // and timing are still written.
                                        if (rspmsg.msgType == MsgType.ATN || rspmsg.msgType == MsgType.ND)
                                            subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.PASS);
                                        else if (rspmsg.msgType == MsgType.NAK || rspmsg.msgType == MsgType.ACK)
                                            subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.FAIL);
                                        subQiTest_ADT5e_Resp.UpdateTestDesc("BSUT generated " + rspmsg.msgType.ToString() + " response for ADT/5e packet at" +
                                            StaticHelpers.FormatTime(rspmsg.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_ADT5e_Resp, rspmsg.GlobalPktIndex, rspmsg.dStartTime, rspmsg.dStopTime);
                                    }
                                    else
                                    {
                                        subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        subQiTest_ADT5e_Resp.UpdateTestDesc("No Response is observed for ADT/5e packet at "
                                            + StaticHelpers.FormatTime(expmsg.dStartTime, Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                subQiTest_InsertedPktSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            // Both entries are added on every pass, matched or not, so four passes
                            // add eight entries unless an exception ends the loop.
                            qITest.AddTest(subQiTest_InsertedPktSeq, true);
                            qITest.AddTest(subQiTest_ADT5e_Resp, true);
                        }
                    }
                    else
                    {
                        subQiTest_ADT5e.UpdateTestResult(TestResult.INCONCLUSIVE);
                        subQiTest_ADT5e.UpdateTestDesc("Tester unable to send ADT/5e data packet.");
                        qITest.AddTest(subQiTest_ADT5e, true);
                    }
                }
                else
                {
                    // Without a matching phase, neither the packet nor any sequence is checked.
                    subQiTest_PTPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    subQiTest_PTPhase.UpdateTestDesc("Tester unable to send ADT/5e data packet.");
                    qITest.AddTest(subQiTest_PTPhase, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IsExceptionMode, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the two entries for waitforvalidMsgs in order: PP for communication with the base
        /// station, then PP_ADTE for the data packet, numbered 1 and 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> addStatusList = new List<StatusMessageElement>();
            StatusMessageElement addstmsg = new StatusMessageElement(MsgType.PP, false, 1);
            addstmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            addstmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            addStatusList.Add(addstmsg);
            addstmsg = new StatusMessageElement(MsgType.PP_ADTE, false, 2);
            addstmsg.strReceivedExpData = "Tester sent ADT/5e data packet.";
            addstmsg.strNotreceivedExpData = "Tester yet to send ADT/5e, please adjust the coil!";
            addStatusList.Add(addstmsg);
            StatusMessage statusMessage = new StatusMessage(addStatusList, 2);
            return statusMessage;
        }
    }

}

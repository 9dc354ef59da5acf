/*
 * Runs one Qi compliance check in which the tester sends an ADT/5o data packet during the power
 * transfer phase and then grades the captured traffic. ExecuteTestcase starts the transfer, waits
 * for traffic and stores what was captured as a QIvalidationhelper. ValidateTest has to follow it,
 * because it grades only the first stored helper. Validation confirms the phase and the ADT/5o
 * packet, then checks four occurrences of FC31, PP, ADT/5o and grades the base station's reply to
 * each ADT/5o, adding each verdict to the test case's result object.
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
    /// ObjComm is filled by the constructor, while testCase has to be set from outside before any
    /// run, since both ExecuteTestcase and ValidateTest read its TestId and TestResultObject.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018 : iTestCase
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

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_018()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is stopped on both paths, selected or not. An unselected test sends nothing
        /// and stores no helper, which makes the later ValidateTest report INCONCLUSIVE.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, (int)MsgType.GPP);
            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload(87);
                // The header byte leads the sent data, so with a 5-byte payload dataTosend is 6
                // bytes long with 0x57 first.
                List<byte> dataTosend = new List<byte>() { 0x57 };//0x57 ADT/5o data
                dataTosend.AddRange(payload);
                // This coil value ties together the test start, the data prompt and the stored
                // helper; the charge-status monitor setup uses Coil_1 instead.
                CoilType coilTypeForDataload = CoilType.Coil_C;
                ObjComm.StartTestCase_V_1_3((int)Phase_Type.Power_transfer_Phase, coilTypeForDataload, SectionID.SECTION_10, true, true, dataTosend);
                ObjComm.Pol_UserInteractions(TestAction.Setup_Test_Monitor_ChargeStatus, CoilType.Coil_1);
                ObjComm.Pol_UserInteractions(TestAction.User_Prompt_Data_Tx, coilTypeForDataload);
                // The wait gets the PP and ADT/5o entries built by AddStatusMsgs, including the
                // texts shown while each is not yet received.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());//wait for 10msc for 2 mints
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE,
                    coilTypeForDataload));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <summary>
        /// Uses only qIvalidationhelpers[0]. If ExecuteTestcase stored nothing, the whole case is
        /// INCONCLUSIVE with a re-run hint instead.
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
        /// Builds sub-results in order: phase, ADT/5o packet, then one sequence entry and one
        /// response entry per occurrence. A missing phase or packet ends grading with a single
        /// INCONCLUSIVE entry. An exception is written to the debug logger with the test id and not
        /// rethrown.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult subQiTest_PTPhase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                QITestResult subQiTest_ADT5e = new QITestResult("TD_8_4_3 : Verify ADT/5o Packet", 2);
                QITestResult subQiTest_InsertedPktSeq = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                QITestResult subQiTest_ADT5e_Resp = new QITestResult("TD_8_4_3 : Verify Response of ADT/5o Packet", 4);
                // Checks only that a power transfer phase with PP_ADTO exists; the phase actually
                // graded is the one GetMaxPhaseMsgs returns for the same phase type and message.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.PP_ADTO);
                if (qIPhaseControl != null)
                {
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.PP_ADTO);
                    subQiTest_PTPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subQiTest_PTPhase, true);
                    // The packet's global index and start and stop times are attached to the
                    // ADT/5o entry so the report can locate it.
                    QIMsg qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PP_ADTO, 1);
                    if (qIMsg != null)
                    {
                        subQiTest_ADT5e.UpdateTestResult(TestResult.PASS);
                        subQiTest_ADT5e.UpdateTestDesc("Tester sent ADT/5o packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_ADT5e, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        qITest.AddTest(subQiTest_ADT5e, true);

                        // The search expects exactly this order, and a full match is 3 packets
                        // long.
                        List<MsgType> expMsgs = new List<MsgType> { (MsgType)0xFC31, MsgType.PP, MsgType.PP_ADTO };//FC31 Renegotiation Packet with data 0 command expected
                        List<MsgType> pktSeqObserved = null;
                        // Four occurrences are checked with i from 0 to 3, and the entry names use
                        // i + 1. New result objects are made on each pass so no occurrence
                        // overwrites another.
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> observed = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, expMsgs, out pktSeqObserved, i, true);
                            subQiTest_InsertedPktSeq = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            subQiTest_ADT5e_Resp = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/5o Packet", 4);
                            // Both a null search result and a shorter match fail this test, so
                            // both give INCONCLUSIVE entries for the occurrence.
                            if (observed?.Count == expMsgs.Count)
                            {
                                if (observed[0].msgType == (MsgType)0xFC31)//FC31 Renegotiation Packet with data 0 command expected
                                {
                                    QIMsgElement qIMsg1 = ObjComm.objhelper.GetQIdecodedElement(observed[0].iMsgElements, MsgDecodedEnum.C31_CommandCode);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_InsertedPktSeq, observed[0].GlobalPktIndex, observed[0].dStartTime, observed[0].dStopTime);
                                    // A command code of 0 passes; any other value marks the entry
                                    // INCONCLUSIVE and puts the decoded value in its text.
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

                                // A pass here does not replace the inconclusive result of the RP
                                // command code check above.
                                if (pktSeqObserved.Count > 1)
                                {
                                    // More than one entry in pktSeqObserved marks this
                                    // occurrence's sequence as broken, replacing a pass from the
                                    // command code check.
                                    subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    subQiTest_InsertedPktSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5o");
                                }
                                else if (subQiTest_InsertedPktSeq.TestResult != TestResult.INCONCLUSIVE)
                                {
                                    subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.PASS);
                                    subQiTest_InsertedPktSeq.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/5o at " + StaticHelpers.FormatTime(observed.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_InsertedPktSeq, observed.First().GlobalPktIndex, observed.First().dStartTime, observed.First().dStopTime);
                                }

                                // The reply is looked for only if the matched sequence holds a
                                // PP_ADTO packet; without one, the response entry is added with no
                                // result set here.
                                QIMsg expmsg = observed.Find(x => x.msgType == MsgType.PP_ADTO);
                                if (expmsg != null)
                                {
                                    QIMsg rspmsg = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, expmsg, MsgDecodedEnum.MessageAcknowledgedStatus);
                                    if (rspmsg != null)
                                    {
                                        // ATN or ND pass and NAK or ACK fail; any other reply type
                                        // keeps the entry's starting result, though its
                                        // description and timing are still recorded.
                                        if (rspmsg.msgType == MsgType.ATN || rspmsg.msgType == MsgType.ND)
                                            subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.PASS);
                                        else if (rspmsg.msgType == MsgType.NAK || rspmsg.msgType == MsgType.ACK)
                                            subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.FAIL);
                                        subQiTest_ADT5e_Resp.UpdateTestDesc("BSUT generated " + rspmsg.msgType.ToString() + " response for ADT/5o packet at" +
                                            StaticHelpers.FormatTime(rspmsg.dStartTime, Units.MILLI));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTest_ADT5e_Resp, rspmsg.GlobalPktIndex, rspmsg.dStartTime, rspmsg.dStopTime);
                                    }
                                    else
                                    {
                                        subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        subQiTest_ADT5e_Resp.UpdateTestDesc("No Response is observed for ADT/5o packet at "
                                            + StaticHelpers.FormatTime(expmsg.dStartTime, Units.MILLI));
                                    }
                                }
                            }
                            else
                            {
                                subQiTest_InsertedPktSeq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                subQiTest_InsertedPktSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5o for " + StaticHelpers.nthDescription(i + 1) + " time.");
                                subQiTest_ADT5e_Resp.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            // Both entries are added on each pass whether or not the sequence
                            // matched, giving eight entries over four passes.
                            qITest.AddTest(subQiTest_InsertedPktSeq, true);
                            qITest.AddTest(subQiTest_ADT5e_Resp, true);
                        }
                    }
                    else
                    {
                        subQiTest_ADT5e.UpdateTestResult(TestResult.INCONCLUSIVE);
                        subQiTest_ADT5e.UpdateTestDesc("Tester unable to send ADT/5o data packet.");
                        qITest.AddTest(subQiTest_ADT5e, true);
                    }
                }
                else
                {
                    // With no matching phase, the packet and sequence checks are skipped and only
                    // this entry is added.
                    subQiTest_PTPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    subQiTest_PTPhase.UpdateTestDesc("Tester unable to send ADT/5o data packet.");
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
        /// Lists the two messages the wait reports on, in order: PP for communication with the base
        /// station, then PP_ADTO for the data packet, numbered 1 and 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> addStatusList = new List<StatusMessageElement>();
            StatusMessageElement addstmsg = new StatusMessageElement(MsgType.PP, false, 1);
            addstmsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            addstmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            addStatusList.Add(addstmsg);
            addstmsg = new StatusMessageElement(MsgType.PP_ADTO, false, 2);
            addstmsg.strReceivedExpData = "Tester sent ADT/5o data packet.";
            addstmsg.strNotreceivedExpData = "Tester yet to send ADT/5o, please adjust the coil!";
            addStatusList.Add(addstmsg);
            StatusMessage statusMessage = new StatusMessage(addStatusList, 2);
            return statusMessage;
        }
    }

}

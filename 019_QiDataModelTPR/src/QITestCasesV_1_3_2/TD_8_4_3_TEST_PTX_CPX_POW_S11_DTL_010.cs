/*
 * Runs a Qi tester case in which the tester, on coil B, sends ADT/1o data packets during power
 * transfer, and then grades the captured traffic. ExecuteTestcase builds the packet bytes and
 * starts the session. It then asks the operator to swap coils, waits for the PP and ADT messages
 * listed by AddStatusMsgs, and stores the capture as one QIvalidationhelper. ValidateTest runs
 * afterwards on that first stored capture. It adds numbered sub-results for the phase, the first
 * ADT packet, and four rounds of the inserted packet sequence with the base station's response to
 * each.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Both entry points share the tester configuration and the list of captured message sets.
    /// ExecuteTestcase fills the list and ValidateTest reads it, so the list stays empty when the
    /// case was not selected or has not run.
    /// </summary>
    class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Replaced on each selected run by the bytes UpdatePayload(23) returns. It is read only
        /// inside ExecuteTestcase.
        /// </summary>
        private List<byte> payload = new List<byte>();
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_010()
        {
            // The tester configuration is fetched once here. Both execution and validation reach
            // objhelper through it, so they work on the same helper object.
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Start_Service runs before the selection check and Stop_Service runs after it, so an
            // unselected case still opens and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The data sent by the tester is the byte 23 followed by this payload. For
                // example, a three-byte payload gives a four-byte list that starts with 23.
                payload = ObjComm.objhelper.UpdatePayload(23);
                List<Byte> WPC = new List<byte>() { 23 };
                WPC.AddRange(payload);
                CoilType coilType = CoilType.CoilB;
                ObjComm.StartTestCase_V_1_3(3, coilType,
                    SectionID.Q_Identification, true, true, WPC, false, -1, true, 0,
                    false, false, -1);
                // The operator removes and replaces coil C and then places coil B, the coil the
                // test was started with, before the wait for messages begins.
                ObjComm.Pol_UserInteractions(TestAction.Remove_Place, CoilType.CoilC, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);

                ///  Waiting for specific messages
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // fill step validation details
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, coilType));
            }


            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bReturn;
        }
        public bool ValidateTest()
        {
            bool bReturn = false;
            // An empty list means ExecuteTestcase captured nothing, so the whole case fails at
            // once with a re-run hint instead of reaching the detailed checks.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured set is validated. Its sub-results are added to the
                // case's own result object, whose current TestResult is then passed back through
                // UpdateTestResult.
                bReturn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bReturn;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;
            QITestResult qITestCase = null, qiADTPKt = null, qiSeq = null, qiResponse = null;
            QIPhaseControl analysephase = null;
            QIMsg qIMsg = null;
            QIMsgElement qIMsgElement = null;
            List<MsgType> taggedcntrlpkts = null, errorcntrlpkts = null; int count = 0;
            List<QIMsg> qIMsgs = null;

            try
            {
                // The four result objects carry step numbers 1 to 4. The sequence and response
                // objects made here are replaced inside the loop, one new pair per round.
                qITestCase = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
                qiADTPKt = new QITestResult("TD_8_4_3 : Verify ADT/1o Packet", 2);
                qiSeq = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
                qiResponse = new QITestResult("TD_8_4_3 : Verify Response of ADT/1o Packet", 4);
                // The power-transfer phase is first required to contain an ADT message. Only then
                // does GetMaxPhaseMsgs pick the phase that the rest of the checks read. The first
                // ADT packet in that phase is the one reported.
                analysephase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADT);
                if(analysephase != null)
                {
                analysephase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADT);
                qITestCase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestCase);
                        qIMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(analysephase, MsgType.ADT, 1);
                        if (qIMsg != null)
                        {
                            qiADTPKt.UpdateTestResult(TestResult.PASS);
                            qiADTPKt.UpdateTestDesc("Tester sent ADT/1o packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiADTPKt, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            qITest.AddTest(qiADTPKt);

                            // Each round looks for a control packet, a PP packet and an ADT packet
                            // in that order, and count selects which occurrence is searched.
                            // Rounds run for count 0 to 3, and their labels use count + 1, so they
                            // are reported as rounds 1 to 4.
                            taggedcntrlpkts = new List<MsgType>() { MsgType.CTL_PCC, MsgType.PP, MsgType.ADT };
                            errorcntrlpkts = null; count = 0;
                            for (; count < 4; count++)
                            {
                                qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(analysephase.qIMsgs, taggedcntrlpkts, out errorcntrlpkts, count);
                                qiSeq = new QITestResult("TD_8_4_3 : Verify " + StaticHelpers.nthDescription(count + 1) + " Inserted Packet sequence", 3);
                                qiResponse = new QITestResult("TD_8_4_3 : Verify Response of " + StaticHelpers.nthDescription(count + 1) + " ADT/1o Packet", 4);
                                // A round counts as found only when all three tagged packets come
                                // back. A null or shorter list takes the failure branch below.
                                if (qIMsgs?.Count == taggedcntrlpkts.Count)
                                {
                                    if (qIMsgs[0].msgType == MsgType.CTL_PCC)
                                    {
                                        qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgs[0].iMsgElements, MsgDecodedEnum.CTL_dec);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSeq, qIMsgs[0].GlobalPktIndex, qIMsgs[0].dStartTime, qIMsgs[0].dStopTime);
                                        // A decoded control value of 0 is the RP/0 expected ahead
                                        // of the packet. Any other value fails the step, and the
                                        // description shows the decoded value.
                                        if (qIMsgElement.ParamValue == 0)
                                        {
                                            qiSeq.UpdateTestResult(TestResult.PASS);
                                            qiSeq.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        }
                                        else
                                        {
                                            qiSeq.UpdateTestResult(TestResult.FAIL);
                                            qiSeq.UpdateTestDesc("Tester sent RP/" + qIMsgElement.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        }
                                    }
                                    // errorcntrlpkts is filled by the sequence search. A single
                                    // entry is still accepted, while two or more fail the sequence
                                    // step; for example, a count of 1 passes and 2 fails.
                                    if (errorcntrlpkts.Count > 1)
                                    {
                                        qiSeq.UpdateTestResult(TestResult.FAIL);
                                        qiSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1o");
                                    }
                                    else
                                    {
                                        qiSeq.UpdateTestResult(TestResult.PASS);
                                        qiSeq.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/1o at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.SECONDS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiSeq, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                    }
                                    // The ADT packet inside the matched sequence, not the one
                                    // reported in step 2, is the packet whose response is graded.
                                    qIMsg = qIMsgs.Find(x => x.msgType == MsgType.ADT);
                                    if (qIMsg != null)
                                    {
                                        // The response is looked up among all messages of the
                                        // analysed phase. FC_ACK or LD_ON_STATUS passes and LD_ACK
                                        // or AC_MISSING gives a warning. Any other type leaves the
                                        // response result unchanged, though its type and time are
                                        // still written to the description.
                                        if (ObjComm.objhelper.GetQImessageResponse(analysephase.qIMsgs, qIMsg) is QIMsg qIMsg1)
                                        {
                                            if (qIMsg1.msgType == MsgType.FC_ACK || qIMsg1.msgType == MsgType.LD_ON_STATUS)
                                                qiResponse.UpdateTestResult(TestResult.PASS);
                                            else if (qIMsg1.msgType == MsgType.LD_ACK || qIMsg1.msgType == MsgType.AC_MISSING)
                                                qiResponse.UpdateTestResult(TestResult.Warning);

                                            qiResponse.UpdateTestDesc("BSUT generated " + qIMsg1.msgType.ToString() + " response for ADT/1o packet at" + StaticHelpers.FormatTime(qIMsg1.dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiResponse, qIMsg1.GlobalPktIndex, qIMsg1.dStartTime, qIMsg1.dStopTime);
                                        }
                                        else
                                        {
                                            qiResponse.UpdateTestResult(TestResult.FAIL);
                                            qiResponse.UpdateTestDesc("No Response is observed for ADT packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                                        }
                                    }
                                }
                                else
                                {
                                    // When this round's three-packet sequence is not found, both
                                    // the sequence step and the response step fail. The pair is
                                    // still added below, so every round appears in the report.
                                    qiSeq.UpdateTestResult(TestResult.FAIL);
                                    qiSeq.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/1o for " + StaticHelpers.nthDescription(count + 1) + " time.");
                                    qiResponse.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qiSeq);
                                qITest.AddTest(qiResponse);
                            }
                        }
                        else
                        {
                            // With no ADT packet in the analysed phase, validation reports one
                            // failed packet step and runs no sequence rounds.
                            qiADTPKt.UpdateTestResult(TestResult.FAIL);
                            qiADTPKt.UpdateTestDesc("Tester unable to send ADT/1o data packet.");
                            qITest.AddTest(qiADTPKt);
                        }
                }
                else
                {
                    // Without a power-transfer phase holding an ADT message, only the phase step
                    // is reported, as failed.
                    qITestCase.UpdateTestResult(TestResult.FAIL);
                    qITestCase.UpdateTestDesc("Tester unable to send ADT/1o data packet.");
                    qITest.AddTest(qITestCase);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id. Sub-results added before the exception
                // stay on the result object, and the method then returns normally.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return bReturn;
        }
        /// <summary>
        /// Lists the two messages the wait step watches for, PP first and then ADT. Each carries
        /// the operator text shown once the message is received or while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatmsgs = new List<StatusMessageElement>();

            StatusMessageElement sme0 = new StatusMessageElement(MsgType.PP, false, 1);
            sme0.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sme0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatmsgs.Add(sme0);

            StatusMessageElement sme1 = new StatusMessageElement(MsgType.ADT, false, 2);
            sme1.strReceivedExpData = "Tester sent ADT/1o data packet.";
            sme1.strNotreceivedExpData = "Tester yet to send ADT/1o, please adjust the coil!";
            lststatmsgs.Add(sme1);

            return new StatusMessage(lststatmsgs);
        }
    }
}

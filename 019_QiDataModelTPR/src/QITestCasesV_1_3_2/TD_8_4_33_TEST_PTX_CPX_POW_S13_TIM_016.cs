/*
 * Runs and judges the power-transfer timing test for ADT/7o data packets, timing the base
 * station's replies to each inserted packet. ExecuteTestcase starts the service, builds a template
 * led by byte 119, guides the operator through two coil moves and waits for messages. While
 * waiting it shows the status texts from AddStatusMsgs, then saves the capture in
 * qIvalidationhelpers. ValidateTest reads only the first saved capture and finds a power transfer
 * phase containing ADT/7o. It then checks five RP/0, CE, ADT/7o sequences with their reply delays
 * and whether five replies fall within 60 seconds, adding each sub-result to the parent
 * QITestResult.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase and ObjComm are set or read through the iTestCase members, and qIvalidationhelpers
    /// hands the capture from the execution step to the validation step.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_016 : iTestCase
    {


        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Filled by ExecuteTestcase; only the element at index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_016()
        {
            // Gets the tester link from QI_TesterCommCfg's static getter instead of constructing
            // one.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Started ahead of the selection check and stopped after it in both cases. When the
            // test is not selected, nothing is captured and ValidateTest later finds the list
            // empty and marks the test Blocked.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The template holds byte 119 followed by the bytes UpdatePayload returns for 119.
                List<byte> template = new List<byte>();
                template.Add(119); //ADT packet

                template.AddRange(ObjComm.objhelper.UpdatePayload(119));


                CoilType coiltype = CoilType.MA1_A11nominal;
                // Uses coil MA1_A11nominal, the power transfer phase timings section and the
                // template above.
                ObjComm.StartTestCase_V_1_3(3, coiltype, SectionID.PowerTransferPhaseTimings, true, true, template);
                // Two operator steps in order: away with LTx off under Stable_LTx_Mod, then back
                // with LTx on under the test coil, before the capture is taken.
                ObjComm.Pol_UserInteractions(TestAction.MovetoNoISign_LTxOff,
                    CoilType.Stable_LTx_Mod, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MovetoNISign_LTxOn,
                  coiltype, true, true, false);
                // The wait receives AddStatusMsgs(), so the operator is given the CE and ADT/7o
                // texts while messages are awaited, with _2_MinutesDelay as the limit.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Saves the messages from Getupdatedmsgs with subtest A11 and the coil, ready for
                // ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                                              ComplianceSubtestEnum.A11,
                                              coiltype
                                              ));

            }



            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }

        public bool ValidateTest()
        {
            bool bRetVal = false;
            // If nothing was captured, the overall result becomes Blocked with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {


                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the parent object's own result back through UpdateTestResult after the
                // detailed check.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;

            try
            {
                // Five sub-results take TD_8_4_33 labels, which are swapped for TD_8_4_34 labels
                // in the MPPMR1_2 and MPPMR2_0 app modes.
                QITestResult Pt1_Test = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult Pt2_Test = new QITestResult("TD_8_4_33 : Verify ADT/7o packet", 2);
                QITestResult Pt3_Test = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult Pt4_Test = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/7o packet", 4);
                QITestResult Pt5_Test = new QITestResult("TD_8_4_33 : Verify ADT/7o response packets timing", 5);

                if (QIHelper.QIAppmode == QIAppMode.MPPMR1_2 || QIHelper.QIAppmode == QIAppMode.MPPMR2_0)
                {

                    Pt1_Test = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    Pt2_Test = new QITestResult("TD_8_4_34 : Verify ADT/7o packet", 2);
                    Pt3_Test = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    Pt4_Test = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/7o packet", 4);
                    Pt5_Test = new QITestResult("TD_8_4_34 : Verify ADT/7o response packets timing", 5);
                }

                // A power transfer phase containing ADT/7o must exist before GetMaxPhaseMsgs picks
                // the phase whose messages the later steps use.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Odd);
                if (qIPhase != null)
                {

                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Odd);


                    // Sub-result 1 passes here. If no phase was found, sub-result 1 is Blocked and
                    // it is the only entry added.
                    Pt1_Test.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Pt1_Test, true);
                    // The ADT/7o packet from the chosen phase gives sub-result 2 its time and
                    // index; without that packet, only a Blocked sub-result 2 is added.
                    QIMsg qIMsg_ADT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Auxiliary_Data_Transport_7_Odd);

                    if (qIMsg_ADT != null)
                    {
                        Pt2_Test.UpdateTestResult(TestResult.PASS);
                        Pt2_Test.UpdateTestDesc("Tester sent ADT/7o packet at " + StaticHelpers.FormatTime(qIMsg_ADT.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Pt2_Test, qIMsg_ADT.GlobalPktIndex, qIMsg_ADT.dStartTime, qIMsg_ADT.dStopTime);
                        qITest.AddTest(Pt2_Test, true);

                        List<MsgType> expectedmsgTypes = new List<MsgType> { MsgType.RP_0, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_7_Odd };
                        List<MsgType> rmissingQIMsg;
                        // Five passes, with j from 0 to 4 handed to GetQImsgSequencefromList. Each
                        // pass creates and adds a new sub-result 3 and 4, ten entries in all.
                        for (int j = 0; j < 5; j++)
                        {
                            List<QIMsg> fNpQIMsg = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, expectedmsgTypes, out rmissingQIMsg, j);

                            Pt3_Test = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                            Pt4_Test = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/7o packet", 4);

                            if (QIHelper.QIAppmode == QIAppMode.MPPMR1_2 || QIHelper.QIAppmode == QIAppMode.MPPMR2_0)
                            {
                                Pt3_Test = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                Pt4_Test = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/7o packet", 4);
                            }
                            // Three messages must come back for a match, and sub-result 3 is still
                            // Blocked when rmissingQIMsg lists more than one type.
                            if (fNpQIMsg.Count == expectedmsgTypes.Count)
                            {
                                if (rmissingQIMsg.Count > 1)
                                {
                                    Pt3_Test.UpdateTestResult(TestResult.Blocked);
                                    Pt3_Test.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o " +
                                        "");
                                }
                                else
                                {
                                    Pt3_Test.UpdateTestResult(TestResult.PASS);
                                    Pt3_Test.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/7o at " + StaticHelpers.FormatTime(fNpQIMsg.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Pt3_Test, fNpQIMsg.First().GlobalPktIndex, fNpQIMsg.First().dStartTime, fNpQIMsg.First().dStopTime);
                                }

                                // The reply to the sequence's last message is sought across the
                                // whole capture.
                                QIMsg expQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fNpQIMsg.Last(), MsgDecodedEnum.Valid_payload);
                                if (expQIMsgResponse != null)
                                {
                                    // Delay equals reply start minus that message's stop. For
                                    // example, 20.500 minus 20.490 gives 0.010, which is a PASS
                                    // when it lies within t_Response_min and t_Response_max
                                    // inclusive and a FAIL otherwise.
                                    double tReponse = expQIMsgResponse.dStartTime - fNpQIMsg.Last().dStopTime;

                                    if (tReponse >= ObjComm.QITimingParameters.t_Response_min && tReponse <= ObjComm.QITimingParameters.t_Response_max)
                                        Pt4_Test.UpdateTestResult(TestResult.PASS);
                                    else
                                        Pt4_Test.UpdateTestResult(TestResult.FAIL);

                                    Pt4_Test.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(tReponse) + " at " + StaticHelpers.FormatTime(expQIMsgResponse.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Pt4_Test, expQIMsgResponse.GlobalPktIndex, expQIMsgResponse.dStartTime, expQIMsgResponse.dStopTime);
                                }
                                else
                                {
                                    Pt4_Test.UpdateTestResult(TestResult.Blocked);
                                    Pt4_Test.UpdateTestDesc("No Response is observed for ADT/7o packet at " + StaticHelpers.FormatTime(fNpQIMsg.Last().dStartTime));
                                }
                            }
                            else
                            {
                                // When the sequence is not matched, sub-results 3 and 4 are both
                                // Blocked, and the text names the pass as j+1.
                                Pt3_Test.UpdateTestResult(TestResult.Blocked);
                                Pt3_Test.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7o for " + (j + 1).ToString() + " time.");
                                Pt4_Test.UpdateTestResult(TestResult.Blocked);
                            }

                            qITest.AddTest(Pt3_Test, true);
                            qITest.AddTest(Pt4_Test, true);
                        }

                        // Collects replies for every ADT/7o in the phase and skips packets that
                        // got none.
                        List<QIMsg> adts = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_7_Odd);
                        List<QIMsg> responses = new List<QIMsg>();
                        foreach (var adt in adts)
                        {
                            QIMsg expQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt, MsgDecodedEnum.Valid_payload);
                            if (expQIMsgResponse != null) responses.Add(expQIMsgResponse);
                        }

                        // Fewer than five replies, or a fifth reply starting 60 or more after the
                        // first, adds a Blocked sub-result 5. For example, 5.0 and 66.0 differ by
                        // 61.0, so it is added. Under 60, no sub-result 5 is added.
                        if (responses.Count >= 5)
                        {
                            if (((responses[4].dStartTime - responses[0].dStartTime)) < 60.0)
                            {
                            }
                            else
                            {
                                Pt5_Test.UpdateTestDesc("5 responses not received within 60 sec");
                                Pt5_Test.UpdateTestResult(TestResult.Blocked);
                                qITest.AddTest(Pt5_Test, true);
                            }
                        }
                        else
                        {
                            Pt5_Test.UpdateTestDesc("5 responses not received within 60 sec");
                            Pt5_Test.UpdateTestResult(TestResult.Blocked);
                            qITest.AddTest(Pt5_Test, true);
                        }
                    }
                    else
                    {
                        Pt2_Test.UpdateTestResult(TestResult.Blocked);
                        Pt2_Test.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                        qITest.AddTest(Pt2_Test, true);
                    }
                }
                else
                {
                    Pt1_Test.UpdateTestResult(TestResult.Blocked);
                    Pt1_Test.UpdateTestDesc("Tester unable to send ADT/7o data packet.");
                    qITest.AddTest(Pt1_Test, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions end the check with the sub-results added so far and are logged with
                // the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Status list for the wait: CE numbered 1 and ADT/7o numbered 2, each with a received and
        /// a not-yet-received text telling the operator to adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ES = new List<StatusMessageElement>();
            StatusMessageElement E1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Valid_payload);
            E1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            E1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ES.Add(E1);

            StatusMessageElement E2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Odd, false, 2, MsgDecodedEnum.Valid_payload);
            E2.strReceivedExpData = "Tester sent ADT/7o data packet.";
            E2.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            ES.Add(E2);

            return new StatusMessage(ES, 2);
        }
    }
}

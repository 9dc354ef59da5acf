/*
 * Runs and judges a power-transfer timing test in which the tester inserts ADT/7e data packets and
 * the base station's replies are timed. ExecuteTestcase starts the service, builds a packet
 * template, guides the operator through two coil moves, waits for messages and stores the capture
 * in qIvalidationhelpers. ValidateTest must run afterwards because it reads only the first stored
 * capture. The detailed ValidateTest first finds a power transfer phase holding ADT/7e. It then
 * checks five RP/0, CE, ADT/7e sequences and the reply delay of each, and finally checks whether
 * five replies arrived within 60 seconds. Each sub-result is added to the parent QITestResult.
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
    /// The iTestCase members connect the two stages: testCase supplies the id, selection flag and
    /// result object, ObjComm is the tester link, and qIvalidationhelpers carries the capture from
    /// execution to validation.
    /// </summary>
    class TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_015 : iTestCase
    {


        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// Holds the capture that ExecuteTestcase adds; validation looks only at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_4_33_TEST_PTX_CPX_POW_S13_TIM_015()
        {
            // The tester link comes from QI_TesterCommCfg's static getter and is not created here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started before the selection check and stopped at the end in both
            // cases. An unselected test therefore opens and closes the service without capturing
            // anything, which leaves qIvalidationhelpers empty so that ValidateTest reports
            // Blocked.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The template starts with byte 118, followed by whatever UpdatePayload returns
                // for that same value.
                List<byte> template = new List<byte>();
                template.Add(118); //ADT packet

                template.AddRange(ObjComm.objhelper.UpdatePayload(118));


                CoilType coiltype = CoilType.MA1_A11nominal;
                // Sets up the run with coil MA1_A11nominal in the power transfer phase timings
                // section and hands over the template built above.
                ObjComm.StartTestCase_V_1_3(3, coiltype, SectionID.PowerTransferPhaseTimings, true, true, template);
                // The operator first moves the tester away with LTx off under the Stable_LTx_Mod
                // setting, then back with LTx on under the test coil, so the capture that follows
                // starts after that return.
                ObjComm.Pol_UserInteractions(TestAction.MovetoNoISign_LTxOff,
                    CoilType.Stable_LTx_Mod, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.MovetoNISign_LTxOn,
                  coiltype, true, true, false);
                // Waits for valid messages up to the _2_MinutesDelay limit; null is passed where a
                // StatusMessage could be given.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, null);

                // Whatever Getupdatedmsgs returns is stored with subtest A11 and the coil used,
                // for ValidateTest to read.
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
            // With no capture stored, the whole test is marked Blocked with a hint to check the
            // setup and re-run.
            if (qIvalidationhelpers.Count > 0)
            {


                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies again the result that the detailed check left on the parent object.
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
                // Five sub-results numbered 1 to 5 are labelled TD_8_4_33 by default and
                // relabelled TD_8_4_34 when the app mode is MPPMR1_2 or MPPMR2_0.
                QITestResult Pt1_Test = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                QITestResult Pt2_Test = new QITestResult("TD_8_4_33 : Verify ADT/7e packet", 2);
                QITestResult Pt3_Test = new QITestResult("TD_8_4_33 : Verify Inserted packet sequence", 3);
                QITestResult Pt4_Test = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/7e packet", 4);
                QITestResult Pt5_Test = new QITestResult("TD_8_4_33 : Verify ADT/7e response packets timing", 5);

                if (QIHelper.QIAppmode == QIAppMode.MPPMR1_2 || QIHelper.QIAppmode == QIAppMode.MPPMR2_0)
                {

                    Pt1_Test = new QITestResult("TD_8_4_34 : Verify Power Transfer Phase", 1);
                    Pt2_Test = new QITestResult("TD_8_4_34 : Verify ADT/7e packet", 2);
                    Pt3_Test = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                    Pt4_Test = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/7e packet", 4);
                    Pt5_Test = new QITestResult("TD_8_4_34 : Verify ADT/7e response packets timing", 5);
                }

                // A phase is first required to contain an ADT/7e message; only then is it replaced
                // by the one GetMaxPhaseMsgs returns, and every later search uses that
                // replacement.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Even);
                if (qIPhase != null)
                {

                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Even);


                    // Sub-result 1 passes once such a phase exists; otherwise a Blocked sub-result
                    // 1 is the only entry added.
                    Pt1_Test.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(Pt1_Test, true);
                    // Sub-result 2 records when the tester sent the ADT/7e packet found in the
                    // chosen phase; if none is found, a Blocked sub-result 2 is added and the
                    // sequence and reply checks are skipped.
                    QIMsg qIMsg_ADT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Auxiliary_Data_Transport_7_Even);

                    if (qIMsg_ADT != null)
                    {
                        Pt2_Test.UpdateTestResult(TestResult.PASS);
                        Pt2_Test.UpdateTestDesc("Tester sent ADT/7e packet at " + StaticHelpers.FormatTime(qIMsg_ADT.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Pt2_Test, qIMsg_ADT.GlobalPktIndex, qIMsg_ADT.dStartTime, qIMsg_ADT.dStopTime);
                        qITest.AddTest(Pt2_Test, true);

                        List<MsgType> expectedmsgTypes = new List<MsgType> { MsgType.RP_0, MsgType.Control_Error, MsgType.Auxiliary_Data_Transport_7_Even };
                        List<MsgType> rmissingQIMsg;
                        // j runs from 0 to 4 and is passed to GetQImsgSequencefromList. Each pass
                        // builds a fresh sub-result 3 and 4 and adds both, so the loop contributes
                        // ten entries.
                        for (int j = 0; j < 5; j++)
                        {
                            List<QIMsg> fNpQIMsg = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, expectedmsgTypes, out rmissingQIMsg, j);

                            Pt3_Test = new QITestResult("TD_8_4_33 : Verify  Inserted packet sequence", 3);
                            Pt4_Test = new QITestResult("TD_8_4_33 : Measure T_Response of ADT/7e packet", 4);

                            if (QIHelper.QIAppmode == QIAppMode.MPPMR1_2 || QIHelper.QIAppmode == QIAppMode.MPPMR2_0)
                            {
                                Pt3_Test = new QITestResult("TD_8_4_34 : Verify Inserted packet sequence", 3);
                                Pt4_Test = new QITestResult("TD_8_4_34 : Measure T_Response of ADT/7e packet", 4);
                            }
                            // A match needs exactly three messages back; even then, more than one
                            // type listed in rmissingQIMsg makes sub-result 3 Blocked.
                            if (fNpQIMsg.Count == expectedmsgTypes.Count)
                            {
                                if (rmissingQIMsg.Count > 1)
                                {
                                    Pt3_Test.UpdateTestResult(TestResult.Blocked);
                                    Pt3_Test.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7e");
                                }
                                else
                                {
                                    Pt3_Test.UpdateTestResult(TestResult.PASS);
                                    Pt3_Test.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/7e at " + StaticHelpers.FormatTime(fNpQIMsg.First().dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Pt3_Test, fNpQIMsg.First().GlobalPktIndex, fNpQIMsg.First().dStartTime, fNpQIMsg.First().dStopTime);
                                }

                                // The reply is searched for in the whole capture, not only the
                                // chosen phase, relative to the last message of the sequence.
                                QIMsg expQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, fNpQIMsg.Last(), MsgDecodedEnum.Valid_payload);
                                if (expQIMsgResponse != null)
                                {
                                    // Tresponse runs from the end of that message to the start of
                                    // its reply. For example, a stop at 10.000 and a reply
                                    // starting at 10.012 give 0.012, which passes only if it lies
                                    // between t_Response_min and t_Response_max inclusive.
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
                                    Pt4_Test.UpdateTestDesc("No Response is observed for ADT/7e packet at " + StaticHelpers.FormatTime(fNpQIMsg.Last().dStartTime));
                                }
                            }
                            else
                            {
                                // For a short or missing sequence, both sub-results are Blocked
                                // and the pass number j+1 goes into the text.
                                Pt3_Test.UpdateTestResult(TestResult.Blocked);
                                Pt3_Test.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/7e for "+(j+1).ToString()+" time.");
                                Pt4_Test.UpdateTestResult(TestResult.Blocked);
                            }

                            qITest.AddTest(Pt3_Test, true);
                            qITest.AddTest(Pt4_Test, true);
                        }

                        // Every ADT/7e in the phase is paired with its reply; unanswered ones are
                        // left out of responses.
                        List<QIMsg> adts = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_7_Even);
                        List<QIMsg> responses = new List<QIMsg>();
                        foreach (var adt in adts)
                        {
                            QIMsg expQIMsgResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt, MsgDecodedEnum.Valid_payload);
                            if (expQIMsgResponse != null) responses.Add(expQIMsgResponse);
                        }

                        if (responses.Count >= 5)
                        {
                            // Compares the first and fifth reply start times. For example, 12.0
                            // and 70.5 differ by 58.5, which is under 60, so no sub-result 5 is
                            // added. 12.0 and 73.0 differ by 61.0, which adds a Blocked sub-result
                            // 5, as do fewer than five replies.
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
                        Pt2_Test.UpdateTestDesc("Tester unable to send ADT/7e data packet.");
                        qITest.AddTest(Pt2_Test, true);
                    }
                }
                else
                {
                    Pt1_Test.UpdateTestResult(TestResult.Blocked);
                    Pt1_Test.UpdateTestDesc("Tester unable to send ADT/7e data packet.");
                    qITest.AddTest(Pt1_Test, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the check, keeps the sub-results added so far and logs the
                // test id with the exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds two operator status elements, CE numbered 1 and ADT/7e numbered 2, each with one
        /// text for received and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ES = new List<StatusMessageElement>();
            StatusMessageElement E1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Valid_payload);
            E1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            E1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            ES.Add(E1);

            StatusMessageElement E2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Even, false, 2, MsgDecodedEnum.Valid_payload);
            E2.strReceivedExpData = "Tester sent ADT/7e data packet.";
            E2.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            ES.Add(E2);

            return new StatusMessage(ES, 2);
        }
    }
}

/*
 * Runs a power-transfer test in which the tester inserts ADT/2e data packets after a
 * renegotiation, then grades the captured traffic. ExecuteTestcase starts the service and builds
 * the payload. It then starts the session, prompts the operator and waits for the status messages
 * from AddStatusMsgs, and stores what was captured in a QIvalidationhelper. ValidateTest takes the
 * first stored helper and hands it to ValidateSubTest, which adds sub-results numbered 1 to 5 to
 * the test's result object. The helper list is the only data passed from execution to validation,
 * so ExecuteTestcase must run first.
 */
using AppFrameWork;
using PelvoTec;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_005 : TCExecutionAbstract
    {
       
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started before the selection check, so the start and stop calls both
            // run even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is this leading byte followed by the bytes UpdatePayload returns for
                // the ADT_0x2e type value. The combined list is passed to StartTestCase_V_1_3 as
                // lstData.
                List<byte> lstData = new List<byte> { 0x26 };
                lstData.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADT_0x2e));
                CoilType coilType = CoilType.PTx;

                // Starts the session with renegotiation and message logging turned on. The -1
                // timeouts and the false flags are passed through as given.
                ObjComm.StartTestCase_V_1_3(3,
                   coilType: coilType,
                   ID: SectionID.Section_13_1,
                   renegotiation: true,
                   logmessages: true,
                   lstData: lstData,
                   FWMsgFlag: false,
                   FWTestTimeout: -1,
                   UpdateCount: true,
                   testingMessage: 0,
                   Phase_valFlag: false,
                   g_PID_Read_flag: false,
                   PID_Timeout: -1,
                   p_QISpecVersion: QISpecVersion.Power_Transfer_Phase_Message_Responsiveness_in_BPP_Renegotiation
                   );

                // The two prompts run in this order: first the testing-message prompt with no
                // coil, then the user-action prompt for the PTx coil, and only then does the wait
                // begin.
                ObjComm.Pol_UserInteractions(TestAction.TestingMsg, CoilType.None);
                ObjComm.Pol_UserInteractions(TestAction.UserAction, coilType);
                // Waits for the messages listed by AddStatusMsgs, bounded by the two-minute delay
                // parameter. The 10 and the current update count are passed through unchanged.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Stores a snapshot of the captured messages, which is all that ValidateTest
                // reads. When the case is not selected this line is skipped and this method adds
                // no helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }


            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bRetVal;
        }

        /// <summary>
        /// When at least one helper exists, only the first one is validated, and the result
        /// object's current result is then written back through UpdateTestResult. When there are
        /// none, the whole test fails with a hint to re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }

        /// <summary>
        /// Grades in stages, each gated on the one before: the phase is found (1), the ADT/2e
        /// packet is found (2), then five passes check the inserted sequence (3) and its response
        /// time (4), and finally the spacing of the responses is checked (5). A failed gate adds
        /// only its own FAIL sub-result and stops there. Any exception is logged with the test id
        /// and ends validation, but sub-results already added remain in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestCaseStatus = false;
            try
            {
                // Each sub-result is labelled with the test id from the spec-version details and
                // numbered 1 to 5.
                QITestResult subTestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult subTestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", 2);
                QITestResult subTestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult subTestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/2e packet", 4);
                QITestResult subTestResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e response packets timing", 5);

                // First confirms that a power-transfer phase containing ADT/2e exists, then
                // replaces it with the phase GetMaxPhaseMsgs picks for the same type. Every later
                // step reads only that replacement.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADT_0x2e);
                if (qIPhase != null)
                {
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADT_0x2e);
                    subTestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subTestResult1);

                    // Sub-result 2 reports this packet's start time, global index and start/stop
                    // timing.
                    QIMsg adt2e = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ADT_0x2e);
                    if (adt2e != null)
                    {
                        subTestResult2.UpdateTestResult(TestResult.PASS);
                        subTestResult2.UpdateTestDesc("Tester sent ADT/2e packet at " + StaticHelpers.FormatTime(adt2e.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult2, adt2e.GlobalPktIndex, adt2e.dStartTime, adt2e.dStopTime);
                        qITest.AddTest(subTestResult2);

                        // Sets the expected order of one inserted group: ACK_4, then
                        // Control_Error, then ADT_0x2e. The descriptions call this group RP/0 CE
                        // ADT/2e.
                        List<MsgType> RP_CE_ADT = new List<MsgType> { MsgType.ACK_4, MsgType.Control_Error, MsgType.ADT_0x2e };
                        List<int> missingindex;

                        // Makes five passes, each handing its index i to the sequence lookup and
                        // building new sub-results 3 and 4. The report therefore ends with five
                        // pairs in pass order.
                        for (int i = 0; i < 5; i++)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, RP_CE_ADT, out missingindex, i, true);
                            subTestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                            subTestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/2e packet", 4);

                            // A pass counts as matched only when the lookup returned exactly three
                            // messages. Otherwise both sub-results for that pass fail.
                            if (qIMsgs.Count == RP_CE_ADT.Count)
                            {
                                // Passes when missingindex holds zero or one entry. With two or
                                // more entries sub-result 3 fails, but the response time below is
                                // still measured.
                                if (!(missingindex.Count > 1))
                                {
                                    subTestResult3.UpdateTestResult(TestResult.PASS);
                                    subTestResult3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/2e at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult3, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }
                                else
                                {
                                    subTestResult3.UpdateTestResult(TestResult.FAIL);
                                    subTestResult3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e");
                                }

                                // This is the last message of the matched group, where the pattern
                                // places the ADT packet. Its stop time marks the start of the
                                // response window.
                                QIMsg lastqimsg = qIMsgs.Last();

                                QIMsg ceresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, lastqimsg);

                                if (ceresponse != null)
                                {
                                    // Example: a response starting at 10.012 after the packet
                                    // stopped at 10.005 gives 0.007, which the measurement below
                                    // records as 7 ms.
                                    double Tresponse_time = ceresponse.dStartTime - lastqimsg.dStopTime;

                                    // Both limits are inclusive, so a time exactly equal to
                                    // t_Response_min or t_Response_max passes.
                                    if (Tresponse_time >= ObjComm.QITimingParameters.t_Response_min && Tresponse_time <= ObjComm.QITimingParameters.t_Response_max)
                                        subTestResult4.UpdateTestResult(TestResult.PASS);
                                    else
                                        subTestResult4.UpdateTestResult(TestResult.FAIL);

                                    subTestResult4.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(Tresponse_time, Units.MILLI) + " at " + StaticHelpers.FormatTime(ceresponse.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult4, ceresponse.GlobalPktIndex, ceresponse.dStartTime, ceresponse.dStopTime);

                                    // Stores the response time multiplied by 1000 in ms, labelled
                                    // with the ADT packet's start time as text.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Response_Time, (lastqimsg != null) ? lastqimsg.dStartTime.ToString() : null, Tresponse_time * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
                                }
                                else
                                {
                                    // When there is no response, no measurement is stored and the
                                    // failure is reported at the packet's start time.
                                    subTestResult4.UpdateTestResult(TestResult.FAIL);
                                    subTestResult4.UpdateTestDesc("No Response is observed for ADT/2e packet at " + StaticHelpers.FormatTime(lastqimsg.dStartTime, Units.MILLI));
                                }
                            }
                            else
                            {
                                subTestResult3.UpdateTestResult(TestResult.FAIL);
                                subTestResult3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2e for " + (i + 1).ToString() + " time.");

                                subTestResult4.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both sub-results are added on every pass, whatever the outcome.
                            qITest.AddTest(subTestResult3);
                            qITest.AddTest(subTestResult4);
                        }
                        // Collects every ADT/2e packet in the selected phase, not only those in
                        // matched groups. Each packet that has a response contributes that
                        // response, in packet order.
                        List<QIMsg> CE_ADT = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ADT_0x2e);
                        List<QIMsg> ceresponses = new List<QIMsg>();

                        foreach (QIMsg qi in CE_ADT)
                        {
                            QIMsg ceresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qi);

                            if (ceresponse != null)
                                ceresponses.Add(ceresponse);
                        }
                        // Compares only the first and fifth responses. Example: starts at 2.0 and
                        // 50.0 give 48, which is under 60, so nothing is added. Fewer than five
                        // responses, or a gap of 60 or more, adds sub-result 5 as FAIL, so
                        // sub-result 5 appears only when it fails.
                        if (ceresponses.Count >= 5 && ceresponses[4].dStartTime - ceresponses[0].dStartTime < 60)
                        { }
                        else
                        {
                            subTestResult5.UpdateTestDesc("5 responses not received within 60 sec");
                            subTestResult5.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(subTestResult5);
                        }
                    }
                    else
                    {
                        // The phase was found but holds no ADT/2e packet, so the stages after
                        // sub-result 2 are skipped.
                        subTestResult2.UpdateTestResult(TestResult.FAIL);
                        subTestResult2.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                        qITest.AddTest(subTestResult2);
                    }
                }
                else
                {
                    // No power-transfer phase with ADT/2e was found, so only sub-result 1 is added
                    // and it fails.
                    subTestResult1.UpdateTestResult(TestResult.FAIL);
                    subTestResult1.UpdateTestDesc("Tester unable to send ADT/2e data packet.");
                    qITest.AddTest(subTestResult1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bTestCaseStatus;
        }

        /// <summary>
        /// Builds the status list that waitforvalidMsgs receives. It has two elements,
        /// Control_Error numbered 1 and ADT_0x2e numbered 2, and each carries text for the received
        /// and not-yet-received states. The StatusMessage is built with the count 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement0 = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement0.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement0);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ADT_0x2e, false, 2);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/2e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement1);
            StatusMessage sMessage = new StatusMessage(lstStatusMessageElement, 2);
            return sMessage;
        }
    }
}

/*
 * Runs a power-transfer test in which the tester inserts ADT/2o data packets after a
 * renegotiation, then grades the captured traffic. ExecuteTestcase brackets the session between
 * Start_Service and Stop_Service. Inside, it sends a payload, prompts the operator, waits for the
 * status messages from AddStatusMsgs and saves the captured messages in a QIvalidationhelper.
 * ValidateTest passes the first saved helper to ValidateSubTest, which grades phase, packet,
 * sequence, response time and response spacing as sub-results 1 to 5. Because validation reads
 * only what execution saved, the execute step has to come first.
 */
using AppFrameWork;
using PelvoTec;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_006 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Starts the service before checking whether the case is selected, so an unselected
            // case still gets the start and the stop.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload list begins with this byte, followed by the bytes UpdatePayload
                // returns for the ADT_0x2o type value.
                List<byte> lstData = new List<byte> { 0x27 };
                lstData.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADT_0x2o));
                CoilType coilType = CoilType.PTx;

                // Starts the session with renegotiation and logging turned on. The -1 timeouts and
                // the false flags are forwarded exactly as written.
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

                // Shows the testing-message prompt with no coil before the user-action prompt for
                // the PTx coil. Both prompts come before the wait.
                ObjComm.Pol_UserInteractions(TestAction.TestingMsg, CoilType.None);
                ObjComm.Pol_UserInteractions(TestAction.UserAction, coilType);
                // Waits for the messages from AddStatusMsgs within the two-minute delay parameter.
                // The 10 and the update count are forwarded unchanged.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Saves the captured messages for ValidateTest. When the case is not selected this
                // line is skipped and this method adds no helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
            }


            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bRetVal;
        }

        /// <summary>
        /// Validates only the first helper and then writes the result object's current result back
        /// through UpdateTestResult. With no helper at all, the test fails and its description asks
        /// for a re-run.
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
        /// Each stage runs only if the previous one passed: phase (1), ADT/2o packet (2), five
        /// passes over the inserted sequence (3) and its response time (4), and then response
        /// spacing (5). A failed gate adds its single FAIL sub-result and returns. Exceptions are
        /// logged with the test id, and sub-results added before the exception stay in the report.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestCaseStatus = false;
            try
            {
                // Each sub-result is named from the spec-version test id and numbered 1 to 5.
                QITestResult subTestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult subTestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o packet", 2);
                QITestResult subTestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                QITestResult subTestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/2o packet", 4);
                QITestResult subTestResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2o response packets timing", 5);

                // A null result means no power-transfer phase carrying ADT/2o was found. When one
                // is found, GetMaxPhaseMsgs picks the phase that every later check then reads.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.ADT_0x2o);
                if (qIPhase != null)
                {
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.ADT_0x2o);
                    subTestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subTestResult1);

                    // Sub-result 2 is built from this packet's start time and global index.
                    QIMsg adt2o = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.ADT_0x2o);
                    if (adt2o != null)
                    {
                        subTestResult2.UpdateTestResult(TestResult.PASS);
                        subTestResult2.UpdateTestDesc("Tester sent ADT/2o packet at " + StaticHelpers.FormatTime(adt2o.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult2, adt2o.GlobalPktIndex, adt2o.dStartTime, adt2o.dStopTime);
                        qITest.AddTest(subTestResult2);

                        // Sets the expected group order: ACK_4, Control_Error, ADT_0x2o. The
                        // descriptions refer to it as RP/0 CE ADT/2o.
                        List<MsgType> RP_CE_ADT = new List<MsgType> { MsgType.ACK_4, MsgType.Control_Error, MsgType.ADT_0x2o };
                        List<int> missingindex;

                        // The loop index i goes to the sequence lookup on each of the five passes.
                        // Each pass creates its own sub-results 3 and 4, giving five pairs in
                        // order.
                        for (int i = 0; i < 5; i++)
                        {
                            List<QIMsg> qIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, RP_CE_ADT, out missingindex, i, true);
                            subTestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted packet sequence", 3);
                            subTestResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_Response of ADT/2o packet", 4);

                            // A pass is treated as matched only when exactly three messages came
                            // back. Any other count fails both sub-results for that pass.
                            if (qIMsgs.Count == RP_CE_ADT.Count)
                            {
                                // Zero or one entry in missingindex passes sub-result 3. Two or
                                // more entries fail it, but the timing check below still runs.
                                if (!(missingindex.Count > 1))
                                {
                                    subTestResult3.UpdateTestResult(TestResult.PASS);
                                    subTestResult3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/2o at " + StaticHelpers.FormatTime(qIMsgs.First().dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult3, qIMsgs.First().GlobalPktIndex, qIMsgs.First().dStartTime, qIMsgs.First().dStopTime);
                                }
                                else
                                {
                                    subTestResult3.UpdateTestResult(TestResult.FAIL);
                                    subTestResult3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o");
                                }

                                // The final message of the group, where the pattern places ADT/2o,
                                // supplies the stop time that the response time is measured from.
                                QIMsg lastqimsg = qIMsgs.Last();

                                QIMsg ceresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, lastqimsg);

                                if (ceresponse != null)
                                {
                                    // Example: a packet stopping at 20.000 with a response
                                    // starting at 20.009 gives 0.009, which is stored below as 9
                                    // ms.
                                    double Tresponse_time = ceresponse.dStartTime - lastqimsg.dStopTime;

                                    // The range check includes both t_Response_min and
                                    // t_Response_max.
                                    if (Tresponse_time >= ObjComm.QITimingParameters.t_Response_min && Tresponse_time <= ObjComm.QITimingParameters.t_Response_max)
                                        subTestResult4.UpdateTestResult(TestResult.PASS);
                                    else
                                        subTestResult4.UpdateTestResult(TestResult.FAIL);

                                    subTestResult4.UpdateTestDesc("Measured Tresponse is " + StaticHelpers.FormatTime(Tresponse_time, Units.MILLI) + " at " + StaticHelpers.FormatTime(ceresponse.dStartTime, Units.MILLI));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult4, ceresponse.GlobalPktIndex, ceresponse.dStartTime, ceresponse.dStopTime);

                                    // Stores the response time multiplied by 1000 as milliseconds,
                                    // tagged with the packet's start time as text.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Response_Time, (lastqimsg != null) ? lastqimsg.dStartTime.ToString() : null, Tresponse_time * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
                                }
                                else
                                {
                                    // Without a response nothing is measured, and the failure
                                    // cites the packet's start time.
                                    subTestResult4.UpdateTestResult(TestResult.FAIL);
                                    subTestResult4.UpdateTestDesc("No Response is observed for ADT/2o packet at " + StaticHelpers.FormatTime(lastqimsg.dStartTime, Units.MILLI));
                                }
                            }
                            else
                            {
                                subTestResult3.UpdateTestResult(TestResult.FAIL);
                                subTestResult3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/2o for " + (i + 1).ToString() + " time.");

                                subTestResult4.UpdateTestResult(TestResult.FAIL);
                            }
                            // Sub-results 3 and 4 are added on every pass, pass or fail.
                            qITest.AddTest(subTestResult3);
                            qITest.AddTest(subTestResult4);
                        }
                        // Takes every ADT/2o packet in the selected phase, including packets
                        // outside matched groups. Each packet that has a response adds that
                        // response, in packet order.
                        List<QIMsg> CE_ADT = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ADT_0x2o);
                        List<QIMsg> ceresponses = new List<QIMsg>();

                        foreach (QIMsg qi in CE_ADT)
                        {
                            QIMsg ceresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qi);

                            if (ceresponse != null)
                                ceresponses.Add(ceresponse);
                        }
                        // Only the first and fifth responses are compared. Example: starts at 5.0
                        // and 70.0 give 65, which is not under 60, so sub-result 5 is added as
                        // FAIL. With fewer than five responses it also fails, and when the check
                        // succeeds nothing is added.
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
                        // The phase exists but has no ADT/2o packet, so grading ends after
                        // sub-result 2.
                        subTestResult2.UpdateTestResult(TestResult.FAIL);
                        subTestResult2.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
                        qITest.AddTest(subTestResult2);
                    }
                }
                else
                {
                    // No power-transfer phase with ADT/2o exists, so grading ends after a failed
                    // sub-result 1.
                    subTestResult1.UpdateTestResult(TestResult.FAIL);
                    subTestResult1.UpdateTestDesc("Tester unable to send ADT/2o data packet.");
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
        /// Builds two status elements for waitforvalidMsgs, Control_Error numbered 1 and ADT_0x2o
        /// numbered 2, each with text for the received and not-yet-received states. The
        /// StatusMessage is built with the count 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement0 = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement0.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement0.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement0);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ADT_0x2o, false, 2);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/2o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            lstStatusMessageElement.Add(statusMessageElement1);
            StatusMessage sMessage = new StatusMessage(lstStatusMessageElement, 2);
            return sMessage;
        }
    }
}

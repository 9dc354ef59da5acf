/*
 * Drives a Qi power-transfer test in which the tester is given an ADT/5e request and the captured
 * packet traffic is then graded. The request is the xB0_AuthDevETDesiredResponse message type plus
 * its payload. ExecuteTestcase opens the service, runs the coil steps, waits for the prompts built
 * by AddStatusMsgs and stores the captured messages in qIvalidationhelpers. ValidateTest then
 * passes the first stored capture to ValidateSubTest, which adds numbered sub-results for the
 * phase, the packet, five inserted-sequence checks with response timing, and a
 * five-responses-within-60-seconds check. ExecuteTestcase must run before ValidateTest; if nothing
 * was stored, ValidateTest marks the test FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_TIM_011 : TCExecutionAbstract
    {
        /// <summary>
        ///  Executes TEST_PTX_CPX_POW_S13_TIM_011 TestCase 
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Nothing in this method changes this value, so it returns false.
            var end = false;
          
            // The service is opened before the selection check, so the Stop_Service call at the
            // end pairs with it even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // Only a selected test captures messages; when it is unselected, qIvalidationhelpers
            // gets no entry and ValidateTest later reports FAIL.
            if (this.testCase.TestResultObject.m_IsSelected)
            {               
                /*Execute sub-test- ADT/5e*/

                List<byte> sdesreq = new List<byte> { (byte)MsgType.xB0_AuthDevETDesiredResponse };
                // The request sent to the tester is the message-type byte followed by the payload
                // UpdatePayload returns for that same type, so sdesreq holds one byte more than
                // the payload.
                List<byte> expectedadturespayload = new List<byte>();
                expectedadturespayload.AddRange(ObjComm.objhelper.UpdatePayload((byte)(MsgType.xB0_AuthDevETDesiredResponse)));
                sdesreq.AddRange(expectedadturespayload);

               
                CoilType upperCoil = CoilType.UpperBoundary_MinusOne_mm;
                // These three calls run in order: start at the UpperBoundary_MinusOne_mm coil with
                // the request bytes, move to the operating coil, then issue Reject_PT at the upper
                // coil.
                ObjComm.StartTestCase_V_1_3(3, upperCoil, SectionID.Section13, true, true, sdesreq,false);
                ObjComm.Pol_UserInteractions(TestAction.Move_Coil, CoilType.Operating_Coil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Reject_PT, upperCoil, true, true, false);
                // Waits using the two-minute delay parameter until the messages listed by
                // AddStatusMsgs are seen; the other arguments are passed as given.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored together with the coil type; ValidateTest reads only index
                // 0, so this single entry is what gets graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._NA, upperCoil));
            }

            // Runs whether or not the test was selected, closing the service opened above.
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return end;
        }

        /// <summary>
        /// This method is used to validate the test by calling sub tests
        /// </summary>
        public override bool ValidateTest()
        {
            var end = false;

            // An empty list means ExecuteTestcase stored no capture, so the test fails with a
            // setup hint instead of indexing [0].
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded; sub-results are appended to TestResultObject
                // inside ValidateSubTest, and the flag it returns is false.
                end = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return end;
        }

        /// <summary>
        /// This method is used to validate the sub tests
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var end = false;
           
            try
            {
                // Five result entries numbered 1 to 5 are prepared; entries 3 and 4 get fresh
                // instances on each pass of the sequence loop, so every pass adds its own pair.
                var qITestCase1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
                var qITestCase2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/5e packet", 2);
                var qITestCase3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted packet sequence", 3);
                var qITestCase4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_Response of ADT/5e packet", 4);
                var qITestCase5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ADT/5e response packets timing", 5);

                // Checking for PowerTransferPhase
                var testphase = Phase_Type.Power_transfer_Phase;
                var testMsg = MsgType.xB0_AuthDevETDesiredResponse;
                // Looks for a power-transfer phase holding the ADT/5e message together with
                // RP_0_data; null means no such phase was captured, and only entry 1 is recorded,
                // as FAIL.
                var qitestCasesQIphases = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, testphase, testMsg, -1, MsgDecodedEnum.RP_0_data, false);
                if (qitestCasesQIphases != null)
                {
                    // Picking only those phases with max messages
                    qitestCasesQIphases = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, testphase, testMsg);

                    // Once the phase is found, entry 1 passes, and from here on the checks use the
                    // phase GetMaxPhaseMsgs picked, not the one found above.
                    qITestCase1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestCase1);
                    //Checking Pkt 
                    var expectedpackt = ObjComm.objhelper.GetExpectedPacketfromPhase(qitestCasesQIphases, MsgType.xB0_AuthDevETDesiredResponse);
                    // With no ADT/5e packet in the chosen phase, only entries 1 and 2 are
                    // recorded, and the sequence and timing checks are skipped.
                    if (expectedpackt != null)
                    {
                        qITestCase2.UpdateTestResult(TestResult.PASS);//Testphase passed with specified packet
                        qITestCase2.UpdateTestDesc($"Tester sent ADT/5e packet at {StaticHelpers.FormatTime(expectedpackt.dStartTime)}");
                        // Links the result entry to the packet's global index and its start and
                        // stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCase2, expectedpackt.GlobalPktIndex, expectedpackt.dStartTime, expectedpackt.dStopTime);
                        qITest.AddTest(qITestCase2);
                        //Checking for inserted pkt sequence, one per phase
                        var insertMsgs = new List<MsgType> { MsgType.x3F_RandomDevById, MsgType.x03_ID, MsgType.xB0_AuthDevETDesiredResponse };

                        // Each call below sets lostmsgs through its out parameter, and the value
                        // is read only in the pass that produced it.
                        List<MsgType> lostmsgs = null;
                        // Five passes, k = 0 to 4, each pass k to the sequence lookup and add
                        // their own entries 3 and 4, so a full run adds ten entries; the failure
                        // text shows k one-based, so k = 2 reads "for 3 time".
                        for (var k = 0; k < 5; k++)
                        {
                            // Looks for the ordered packets x3F_RandomDevById, x03_ID and ADT/5e
                            // in the chosen phase's messages.
                            var actualPkts = ObjComm.objhelper.GetQImsgSequencefromList(qitestCasesQIphases.qIMsgs, insertMsgs, out lostmsgs, k);
                            qITestCase3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Inserted packet sequence", 3);
                            qITestCase4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_Response of ADT/5e packet", 4);
                            // The sequence counts as found only when all three packets come back;
                            // a shorter list fails both entry 3 and entry 4 for that pass.
                            if (actualPkts.Count == insertMsgs.Count)
                            {
                                // With all three packets present, more than one item in lostmsgs
                                // fails entry 3, while zero or one passes it; the timing check
                                // runs in either case.
                                if (lostmsgs.Count > 1)
                                {
                                    qITestCase3.UpdateTestResult(TestResult.FAIL);
                                    qITestCase3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e");
                                }
                                else
                                {
                                    qITestCase3.UpdateTestResult(TestResult.PASS);
                                    qITestCase3.UpdateTestDesc($"Tester sent the sequence of packets i.e, RP/0 CE ADT/5e at {StaticHelpers.FormatTime(actualPkts.First().dStartTime)}");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCase3, actualPkts.First().GlobalPktIndex, actualPkts.First().dStartTime, actualPkts.First().dStopTime);
                                }
                                // The response is timed from the last packet of the sequence, the
                                // ADT/5e request, and is looked up in the whole capture rather
                                // than only in the phase.
                                var measPkt = actualPkts.Last();
                                var subsequentPkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, measPkt);
                                if (subsequentPkt != null)
                                {
                                    // T_response is the response's start time minus the request's
                                    // stop time; for example, a stop at 12.0035 and a start at
                                    // 12.0085 give 0.005.
                                    var measTR = subsequentPkt.dStartTime - measPkt.dStopTime;
                                    // A value inside the inclusive t_Response_min to
                                    // t_Response_max window passes; a value outside it gives a
                                    // Warning, not a FAIL.
                                    if (measTR >= ObjComm.QITimingParameters.t_Response_min && measTR <= ObjComm.QITimingParameters.t_Response_max)
                                        qITestCase4.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestCase4.UpdateTestResult(TestResult.Warning);
                                    qITestCase4.UpdateTestDesc($"Measured Tresponse is {StaticHelpers.FormatTime(measTR)} at {StaticHelpers.FormatTime(subsequentPkt.dStartTime)}");
                                    // After entry 4 is linked to the response packet, the
                                    // measurement is stored as measTR × 1000 with the milli
                                    // prefix, keyed by the request start time, so 0.005 is
                                    // recorded as 5 ms.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestCase4, subsequentPkt.GlobalPktIndex, subsequentPkt.dStartTime, subsequentPkt.dStopTime);
                                    //Add to $Results
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MSRMNT_TIME_RP0_CE_ACK, measPkt?.dStartTime.ToString(), measTR * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                }
                                else
                                {
                                    // A request with no response fails entry 4 and stores no
                                    // measurement.
                                    qITestCase4.UpdateTestResult(TestResult.FAIL);
                                    qITestCase4.UpdateTestDesc($"No Response is observed for ADT/5e packet at {StaticHelpers.FormatTime(measPkt.dStartTime)}");
                                }
                            }
                            else
                            {
                                qITestCase3.UpdateTestResult(TestResult.FAIL);
                                qITestCase3.UpdateTestDesc($"Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5e for {k + 1} time.");
                                qITestCase4.UpdateTestResult(TestResult.FAIL);
                            }
                            // Both entries are added on every pass, whatever their result.
                            qITest.AddTest(qITestCase3);
                            qITest.AddTest(qITestCase4);
                        }
                        // Checking for 5 responses in 60 seconds
                        var dataMsgs = qitestCasesQIphases.qIMsgs.FindAll(x => x.msgType == MsgType.xB0_AuthDevETDesiredResponse);
                        // Collects the response to each ADT/5e in the chosen phase, in request
                        // order, and skips requests that have none.
                        var allResSeq = new List<QIMsg>();
                        foreach (var req in dataMsgs)
                        {
                            var res = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, req);
                            if (res != null)
                                allResSeq.Add(res);
                        }
                        // With five or more responses, the start times of the first and fifth must
                        // be under 60 apart. For example, 3.0 and 58.5 differ by 55.5 and add no
                        // entry, while 3.0 and 64.0 differ by 61 and add entry 5 as FAIL.
                        if (allResSeq.Count >= 5)
                        {
                            if (allResSeq[4].dStartTime - allResSeq[0].dStartTime >= 60)
                            {
                                qITestCase5.UpdateTestDesc("5 responses not received within 60 sec");
                                qITestCase5.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestCase5);
                            }
                        }
                        else
                        {
                            // Fewer than five responses also fails entry 5, with the same text.
                            qITestCase5.UpdateTestDesc("5 responses not received within 60 sec");
                            qITestCase5.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qITestCase5);
                        }
                    }
                    else
                    {
                        qITestCase2.UpdateTestResult(TestResult.FAIL);
                        qITestCase2.UpdateTestDesc("Tester unable to send ADT/5e data packet.");
                        qITest.AddTest(qITestCase2);
                    }
                }
                else
                {
                    qITestCase1.UpdateTestResult(TestResult.FAIL);
                    qITestCase1.UpdateTestDesc("Tester unable to send ADT/5e data packet.");
                    qITest.AddTest(qITestCase1);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends grading, the entries already added stay in qITest, and the
                // error is written to the debug log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            // This value is never changed, so every path returns false.
            return end;
        }

        /// <summary>
        /// Builds the two prompts shown while waiting for messages: first the x03_ID packet, then
        /// the ADT/5e packet, numbered 1 and 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> TestStatusMessageList = new List<StatusMessageElement>();
            var subsequece1 = new StatusMessageElement(MsgType.x03_ID, false, 1)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            TestStatusMessageList.Add(subsequece1);
            var subsequece2 = new StatusMessageElement(MsgType.xB0_AuthDevETDesiredResponse, false, 2)
            {
                strReceivedExpData = "Tester sent ADT/5e data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!"
            };
            TestStatusMessageList.Add(subsequece2);
            // The 2 passed here equals the number of elements in the list.
            return new StatusMessage(TestStatusMessageList, 2);
        }
    }
}

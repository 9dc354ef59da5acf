/*
 * Runs a power-transfer compliance case and judges the captured packet log on two checks: whether
 * 40 ATN responses for RP/0 were transmitted, and whether each DSR follows, within 1000 ms, the
 * PTx ID data packet that answers a poll. The constructor raises the power-transfer phase-check
 * flag. ExecuteTestcase starts the service, launches the POWER_TRANSFER_MUTUAL_EXIT section, waits
 * for messages and stores them as one QIvalidationhelper. ValidateTest then passes that first
 * helper to ValidateSubtest, which builds both subtest results and attaches them to the test's
 * result object, so execution must come before validation or the result is Error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_DSR_002 : TCExecutionAbstract
    {
        public PRX_CPX_POW_S11_DSR_002()
        {
            /// Mandatory for this test to set MOAG immediately before starting Minimum Power Transfer or Constant Power Transfer.
            /// This flag in the main testcase class (Ex: PRX_CPX_POW_S01_TWK_001) can be set in the constructor.
            /// Only those tests which need a pre-phase check to execute at first is a need to set this flag.
            /// Example: POW/DSR/002 - for this test case it needs a MOAG which should be initiated before the Minimum Power Transfer else if last message became AF7
            /// Else you can use this flag for cleanup purpose also where Example POW/RPP/003
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;

        }

        /// <summary>
        /// Returns ret, which is never set to true here, so the outcome is carried by
        /// qIvalidationhelpers and the result object rather than by the return value.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            ObjComm.Start_Service(this.testCase.TestId);

            // When the case is not selected nothing is captured, qIvalidationhelpers stays empty
            // and ValidateTest reports Error; the service is still stopped below.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // 3 4 1 
                ObjComm.startTestCase_V201(SectionID_V201.POWER_TRANSFER_MUTUAL_EXIT, 14, 1);
                // The ten-minute timing parameter bounds the wait, and AddStatusMsgs supplies a
                // status message that names no expected packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Exactly one helper is added per selected run, tagged Subtest1 with the coil
                // type; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Feeds the object's current result back through UpdateTestResult after
                    // ValidateSubtest has attached its subtests.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception objEx)
            {
                // Exceptions are only logged; the result object keeps whatever state it had
                // reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, objEx));
            } 
            return ret;
        }


        /// <summary>
        /// Builds SubTestObj1 (index 1) for the count of ATN responses to RP/0 and SubTestObj2
        /// (index 2) for tdsr; SubTestObj2 is attached only when at least one response pattern was
        /// found.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult SubTestObj1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID+": Verify 40 ATN response for RP/0", 1);
            QITestResult SubTestObj2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + ": Verify tdsr", 2);
            try
            {
                //variables
                int durationsatisfied = 0;

                // Required number of ATN responses; patterns beyond 40 are dropped before timing,
                // so the pass percentage covers at most 40 windows.
                var noresponse = 40;
                //1 check 40 atn response patter is sent or not for rp0
                var ResponsePatternsList = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, SubTestObj1);

                // If FilterRP0ResponsePattern finds none, only SubTestObj1 is attached, carrying
                // whatever that helper set on it, and tdsr is not judged.
                if (ResponsePatternsList.Count > 0)
                {

                    //Updating the message count in upper subtest
                    if (ResponsePatternsList.Count >= noresponse)
                    {
                        // Example: 45 patterns found become the first 40 and pass; 32 found is an
                        // Error, not a FAIL, and all 32 are still timed below.
                        ResponsePatternsList = ResponsePatternsList.Take(noresponse).ToList();
                        SubTestObj1.UpdateTestResult(TestResult.PASS);
                        SubTestObj1.UpdateTestDesc(string.Format("TPT transmitted {0} ATN Responses for RP/0",noresponse));
                    }
                    else
                    {
                        SubTestObj1.UpdateTestResult(TestResult.Error);
                        SubTestObj1.UpdateTestDesc(string.Format("TPT transmitted only {0} ATN Responses for RP/0", ResponsePatternsList.Count));
                    }

                    // Maps the subtest to the span from the first to the last kept response,
                    // indexed by the last one's global packet index.
                    ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj1,
                               ResponsePatternsList.Last().GlobalPktIndex,
                                                ResponsePatternsList.First().dStartTime,
                                                ResponsePatternsList.Last().dStartTime);
                    testobj.AddTest(SubTestObj1, true);

                    //2 check time diff is less than 1000ms or not using same ip stop time and following data soc packet diff
                    for (int i = 0; i < ResponsePatternsList.Count; i++)
                    {
                        // Each window runs from this response's message index to the next
                        // response's, both inclusive; the last window ends at the final captured
                        // message. With responses at indices 10 and 25, the first window holds
                        // messages 10 through 25.
                        var Lastindpkt = 0;
                        if (i == ResponsePatternsList.Count - 1)
                            Lastindpkt = QiPktData.qIMsgs.Last().iMsgInd;
                        else
                            Lastindpkt = ResponsePatternsList[i + 1].iMsgInd;

                        var ReceivedPkt = QiPktData.qIMsgs.FindAll(x => x.iMsgInd >= ResponsePatternsList[i].iMsgInd && x.iMsgInd <=Lastindpkt);

                        if (ReceivedPkt?.Count > 0)
                        {
                            //find first dsr i.e., control
                            var PollPktIndex = ReceivedPkt.Find(x => x.msgType == MsgType.QIMsgPwr21 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Control)?.ParamValue == 51);
                            // PollPktIndex holds a packet, not an index: the first Pwr21 in the
                            // window whose Control element equals 51; a packet without a Control
                            // element gives null and does not match.
                            if (PollPktIndex != null)
                            {

                                //we are getting a poll request
                                //find data rx end pkt
                                QIMsg PTxDataPkt = null;
                                // The lookup for the PTXIDData response to this poll is given the
                                // whole capture, not only the current window.
                                PTxDataPkt = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs,PollPktIndex, MsgDecodedEnum.PTXIDData);
                                if (PTxDataPkt != null)
                                {
                                    //find data rx end pkt
                                    var DSRPkt = ReceivedPkt.Find(x => x.msgType == MsgType.QIMsgPwr21 && x.dStartTime > PTxDataPkt.dStopTime);
                                    // The DSR is the first Pwr21 in the window that starts after
                                    // the PTx ID packet has stopped.
                                    if (DSRPkt != null)
                                    {
                                        // find time first, log the values
                                        var PREvDataTime = PTxDataPkt.dStopTime;
                                        var PreNextDataTime = DSRPkt.dStartTime;

                                        // tdsr in milliseconds from PTx ID stop to DSR start; a
                                        // stop at 12.340 s and a start at 12.910 s give 570 ms,
                                        // which counts, while 0 or anything above 1000 ms does
                                        // not.
                                        double durdiff = (PreNextDataTime - PREvDataTime) * 1000;
                                        //update test
                                        if (durdiff > 0 && durdiff <= 1000)
                                        {
                                            // Only in-range intervals add to durationsatisfied,
                                            // the numerator of the pass percentage.
                                            durationsatisfied++;
                                        }
                                        else
                                        {
                                            // Once SubTestObj2 reads FAIL, the percentage step
                                            // after the loop is skipped and the mapped
                                            // out-of-range interval stands as the reported result.
                                            SubTestObj2.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                                PTxDataPkt.GlobalPktIndex,
                                                                 PREvDataTime,
                                                                 PreNextDataTime, 
                                                                 "Measured tdsr is " + StaticHelpers.FormatTime(durdiff, Units.Time_ms) + " " + string.Format("at [ {0}s ~ {1}s ]", PREvDataTime, PreNextDataTime));
                                        }
                                    }
                                    else
                                    {
                                        // DSR Not send ater PTx ID so fail with -1ms
                                        SubTestObj2.UpdateTestResult(TestResult.FAIL);
                                        // A missing DSR is reported as tdsr = -1 ms and ends the
                                        // loop, so later windows are not examined.
                                        SubTestObj2.UpdateTestDesc(string.Format("DSR packet was not sent after PTx ID data packet at {0}s, ", PTxDataPkt.dStopTime) + "so tdsr fails with a value of -1 ms", -1);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                                 PTxDataPkt, "");
                                        break;
                                    }
                                }
                                else
                                {
                                    // SUT received poll, but did not transmit response as PTx ID data packet
                                    SubTestObj2.UpdateTestResult(TestResult.Error);
                                    // A poll with no PTx ID response is an Error and leaves
                                    // durationsatisfied unchanged, which lowers the percentage.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                                 PollPktIndex, string.Format("TPT failed to transmit response as PTx ID data packet for DSR/poll at {0}s",PollPktIndex.dStartTime));

                                }
                            }
                            else
                            {
                                //poll is not done between two ATNs so mark as error
                                SubTestObj2.UpdateTestResult(TestResult.Error);
                                // A window with no poll is an Error and likewise does not count
                                // towards durationsatisfied.
                                ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                                 ReceivedPkt.Last().GlobalPktIndex,
                                                                  ReceivedPkt.First().dStartTime,
                                                                  ReceivedPkt.Last().dStartTime, "TPT failed to log DSR/poll data packet");

                            }
                        }
                        else
                        {
                            SubTestObj2.UpdateTestResult(TestResult.Error);
                            ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                             ReceivedPkt.Last().GlobalPktIndex,
                                                              ReceivedPkt.First().dStartTime,
                                                              ReceivedPkt.Last().dStartTime,
                                                              "PRx failed to send data packets between ATN[" +
                                                                StaticHelpers.FormatTime(ReceivedPkt.First().dStartTime, Units.Time_Sec)+
                                                                "] to next ATN[" +
                                                                StaticHelpers.FormatTime(ReceivedPkt.Last().dStartTime, Units.Time_Sec) +"]");

                        }

                    }
                    // The percentage is computed only while SubTestObj2 is not FAIL; the count
                    // test repeats the outer condition.
                    if (SubTestObj2.TestResult != TestResult.FAIL && ResponsePatternsList.Count > 0)
                    {
                        //verify no of durationsatisfied and update total 
                        double DurationPF = ((double)durationsatisfied / ResponsePatternsList.Count) * 100;
                        // Percentage = satisfied windows / kept responses × 100, mapped over the
                        // whole span of kept responses.
                        ObjComm.objhelper.UpdateTestResultswithMapping(SubTestObj2,
                                             ResponsePatternsList.Last().GlobalPktIndex,
                                                              ResponsePatternsList.First().dStartTime,
                                                              ResponsePatternsList.Last().dStartTime, 
                                                              string.Format("Pass percentage: {0}%", DurationPF));

                        //Adding measurement for report
                        testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.PRx_CPX_POW_DSR_Time,0,DurationPF,Measurement_Unit.Percent,Measurement_Unit_Prefix.None));

                        // With 40 responses, 38 satisfied give 95% and pass; 37 give 92.5% and
                        // fail.
                        if (DurationPF>=95)
                        {
                            SubTestObj2.UpdateTestResult(TestResult.PASS);
                            SubTestObj2.UpdateTestDesc("Measured time intervals satisfy the condition 0 < tdsr ≤ 1000 ms.");
                        }
                        else
                        {
                            SubTestObj2.UpdateTestResult(TestResult.FAIL);
                            SubTestObj2.UpdateTestDesc("More than 5% of the measured time intervals satisfy tdsr > 1000 ms or tdsr = –1 ms");
                        }
                        

                    }
                    // SubTestObj2 is attached whatever its result, after the loop has finished or
                    // broken out.
                    testobj.AddTest(SubTestObj2, true);

                }
                else
                {
                    testobj.AddTest(SubTestObj1, true);
                }
            }
            catch (Exception objEx)
            {
                // Logged at Error level with class and method name; subtests already attached stay
                // on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(objEx));
            }
        }

  

        /// <summary>
        /// Gives waitforvalidMsgs an empty element list with a count of 1, naming no packet as
        /// awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> qt1 = new List<StatusMessageElement>();
            return new StatusMessage(qt1, 1);
        }

        /// <summary>
        /// Does nothing; the phase check is requested through the flag set in the constructor.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Base-class override that checks nothing and returns true; ValidateTest calls
        /// ValidateSubtest, spelled with a lowercase t, instead.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        /// <summary>
        /// Leaves the captured helpers unchanged.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}

/*
 * Runs one negotiation-phase test case in two steps that share the qIvalidationhelpers list.
 * ExecuteTestcase starts the service and, only when the case is selected, starts the test section,
 * waits for messages and stores what was captured in a validation helper, then stops the service.
 * ValidateTest must run afterwards, since it reads the first stored helper and passes it to
 * ValidateSubtest. ValidateSubtest checks the captured packets as five numbered sub-results: the
 * CFG packet, the count of CE (ASK SRQS) packets, the responses to NAKs, a CE within 60 seconds of
 * CFG, and a received power packet. Each finished sub-result is added to the overall test object.
 */
using AppFrameWork;
using WelvoTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    public class PRX_CPX_NEG_S10_BPX_001 : TCExecutionAbstract
    {

        public PRX_CPX_NEG_S10_BPX_001() : base()
        {
            // Sets the negPhaseCheck flag on the static testSpecificPhaseCheck object reached
            // through ModuleHelperTPT, so the flag is set as soon as an instance is built, before
            // any test step runs.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retStatus = false;
            // Start_Service and Stop_Service bracket the whole run, and the stop call runs whether
            // or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.CPX_BASE_BPX_NEG_S10_PRC__VALI_REQ_ERR, 19, 1);
                // Waits with a count of 10 and the five-minute timing constant, and hands over the
                // status message from AddStatusMsgs, whose element list is empty.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Passes the zero value of ComplianceSubtestEnum. One helper is added per selected
                // run, which is why ValidateTest reads index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), this.testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retStatus;
        }

        public override bool ValidateTest()
        {
            bool retStatus = false;
            try
            {
                // The list is empty when the case was not selected during execution, so that case
                // fails with a setup message.
                if (this.qIvalidationhelpers.Count > 0)
                {
                    this.ValidateSubtest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                    // Applies the object's own TestResult again after ValidateSubtest has added
                    // its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and not rethrown, so the result
                // stays as it was when the error occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retStatus;

        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retstate = false;

            // The sub-results are numbered 1 to 5 but are added in check order. CFG (3) comes
            // first, then 1, 2, 4 and 5.
            QITestResult testChunk1Result = new QITestResult(string.Format("{0}: Verify PRx sent 64 CE data packets", this.testCase.TestDetailsfromSpecVersion._testID), 1);
            QITestResult testChunk2Result = new QITestResult(string.Format("{0}: Respond with NAK for all SRQ/en data packets", this.testCase.TestDetailsfromSpecVersion._testID), 2);
            QITestResult testChunk3Result = new QITestResult(string.Format("{0}: Verify CFG data packet", this.testCase.TestDetailsfromSpecVersion._testID), 3);
            QITestResult testChunk4Result = new QITestResult(string.Format("{0}: Verify CE data packet within 60 seconds", this.testCase.TestDetailsfromSpecVersion._testID), 4);
            QITestResult testChunk5Result = new QITestResult(string.Format("{0}: Verify RP8 data packet", this.testCase.TestDetailsfromSpecVersion._testID), 5);
            try
            {
                // Uses the messages of the attach/detach pair that ModuleHelperTPT selects. An
                // empty result fails the whole test at the end of this method.
                List<iMsg> Attachdetach = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (Attachdetach.Count > 0)
                {
                    List<iMsg> PropRegionMsgs = null;
                    /// get CFG data packet
                    iMsg cfg = Attachdetach.Find(x => x.msgType == MsgType.Configuration);
                    if (cfg != null)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(testChunk3Result, (QIMsg)cfg,
                            string.Format("TPT logged CFG data packet"));
                        testChunk3Result.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(testChunk3Result, true);
                        /// Get all messages after CFG data packets to validate given test chunks
                        int indAttach = Attachdetach.FindIndex(x => x == cfg);
                        int indEnd = Attachdetach.FindIndex(x => x == Attachdetach.Last());
                        /// Get ASK msg list to validate given test chunks
                        List<iMsg> askList = Attachdetach.FindAll(v => v.msgCategory == MsgCategory.ASK && v.msgType == MsgType.SRQS);
                        /// Validate test Chunk 1 Results
                        if (askList.Count > 0)
                        {
                            // Chunk 1 timing spans from the start of the first ASK packet to the
                            // end of the last one.
                            ModuleHelperTPT.Map_TestResult_Index_Timing(testChunk1Result, askList.First().GlobalPktIndex, askList.First().dStartTime, askList.Last().dStopTime);
                            /// Validate if test chunk 1 is Pass
                            if (askList.Count >= 64)
                            {
                                // With 64 or more ASKs, the checked region ends at the 64th one.
                                // With 70 ASKs, the last six are outside the region. With fewer
                                // than 64, the region runs to the last message.
                                indEnd = Attachdetach.FindIndex(x => x == askList[63]);
                                testChunk1Result.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                testChunk1Result.UpdateTestResult(TestResult.FAIL);
                            }
                            testChunk1Result.UpdateTestDesc(string.Format("TPT logged {0} CE data packets", askList.Count));
                            testobj.AddTest(testChunk1Result, true);

                            // Takes the messages from CFG through indEnd inclusive. CFG at 10 and
                            // indEnd at 150 gives 141 messages. If the 64th ASK comes before CFG,
                            // say at 5, Math.Max turns the count of -4 into 0 and the empty-region
                            // branch below is taken.
                            PropRegionMsgs = Attachdetach.GetRange(indAttach, Math.Max(0, indEnd - indAttach + 1));
                            if (PropRegionMsgs.Count > 0)
                            {
                                /// Validate test Chunk 2 Results
                                /// Verify PRx respond with NAK for all ASK data packets.

                                List<QIMsg> ASK_NAK_Results = PropRegionMsgs.FindAll(x => x.msgType == MsgType.NAK).Cast<QIMsg>().ToList();
                                if (ASK_NAK_Results?.Count > 0)
                                {
                                    // Keeps only the NAKs whose decoded Request_Packet_Type
                                    // element equals 0; these are the ones checked as answers to
                                    // SRQ packets.
                                    List<QIMsg> NAK_in_response_to_SRQ = ASK_NAK_Results.FindAll(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.Request_Packet_Type).DecodedVal == 0);
                                    foreach (QIMsg item in NAK_in_response_to_SRQ)
                                    {
                                        // Looks up each NAK's response by its Response_ID in the
                                        // full qIMsgs list of the helper, not in the region.
                                        QIMsg NAKies = this.ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, item, MsgDecodedEnum.Response_ID);
                                        // An NRT response keeps chunk 2 passing. Any other
                                        // response, or none, maps the failure to that response (or
                                        // to the NAK itself), adds the sub-result and stops the
                                        // loop at the first such NAK.
                                        if (NAKies?.msgType == MsgType.NRT)
                                        {
                                            testChunk2Result.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            ObjComm.objhelper.UpdateTestResultswithMapping(testChunk2Result, NAKies ?? item,
                                              string.Format("TPT logged {0} response to SRQ/en data packet", NAKies != null ? EnumHelper.GetEnumDescription(NAKies.msgType) : "no"));
                                            testChunk2Result.UpdateTestResult(TestResult.FAIL);
                                            testobj.AddTest(testChunk2Result, true);
                                            break;
                                        }
                                    }
                                    // The passing summary spans from the first to the last
                                    // matching NAK. Chunk 2 is added here only on the pass path.
                                    // When the region has no NAK at all, chunk 2 is not added.
                                    if (testChunk2Result.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(testChunk2Result, NAK_in_response_to_SRQ.First().GlobalPktIndex, NAK_in_response_to_SRQ.First().dStartTime, NAK_in_response_to_SRQ.Last().dStopTime,
                                          string.Format("TPT responded with NAK for all SRQ/en packets"));
                                        testobj.AddTest(testChunk2Result, true);
                                    }
                                }

                                /// Validate test Chunk 4 Results
                                /// Verify CE data packet within 60 seconds

                                List<iMsg> CE_before_60_sec = Attachdetach.FindAll(x => x.dStartTime >= cfg.dStartTime && x.dStartTime < (cfg.dStartTime + 60));
                                // The window is half-open and measured from the CFG start time
                                // over the whole attach/detach list. With CFG at 12.0, messages
                                // starting from 12.0 up to but not including 72.0 count.
                                if (CE_before_60_sec?.Count > 0)
                                {
                                    ModuleHelperTPT.Map_TestResult_Index_Timing(testChunk4Result, CE_before_60_sec.First().GlobalPktIndex, CE_before_60_sec.First().dStartTime, CE_before_60_sec.Last().dStopTime);
                                    // The CE check looks for the first SRQS message inside that
                                    // window.
                                    var CE = CE_before_60_sec.Find(x => x.msgType == MsgType.SRQS);
                                    if (CE != null)
                                    {
                                    }
                                    else
                                    {
                                        testChunk4Result.UpdateTestDesc("TPT failed to log CE data packet within 60 sec of transmitting CFG data packet");
                                        testChunk4Result.UpdateTestResult(TestResult.FAIL);
                                        testobj.AddTest(testChunk4Result, true);
                                    }
                                }
                                else
                                {
                                    testChunk4Result.UpdateTestDesc("TPT failed to log data packets");
                                    testChunk4Result.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(testChunk4Result, true);
                                }
                                /// Validate test Chunk 5 Results
                                /// RP8 data packet are sent by PRx to PTx per A.1.9.
                                iMsg RpMsgs = PropRegionMsgs.Find(x => x.msgType == MsgType._24_bit_Received_Power);
                                // Both searches are limited to the region. An 8-bit received power
                                // or CI packet is preferred, and the 24-bit one is used only when
                                // neither is present.
                                iMsg RP8_Raw = PropRegionMsgs.Find(x => x.msgType == MsgType._8_bit_Received_Power || x.msgType == MsgType.CI);
                                if (RP8_Raw != null)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(testChunk5Result, RP8_Raw as QIMsg,
                                      string.Format("TPT logged RP data packet"));
                                    testChunk5Result.UpdateTestResult(TestResult.PASS);
                                }
                                else if (RpMsgs != null)
                                {
                                    ObjComm.objhelper.UpdateTestResultswithMapping(testChunk5Result, RpMsgs as QIMsg,
                                     string.Format("TPT logged RP8 data packet"));
                                    testChunk5Result.UpdateTestResult(TestResult.PASS);

                                }
                                else
                                {
                                    // On failure the result is mapped over the span of the whole
                                    // region.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(testChunk5Result, PropRegionMsgs.First().GlobalPktIndex, PropRegionMsgs.First().dStopTime, PropRegionMsgs.Last().dStartTime,
                                      string.Format("TPT unable to log RP and RP8 data packets"));
                                    testChunk5Result.UpdateTestResult(TestResult.FAIL);
                                }
                                // Chunk 5 is added once here, for both the pass and the fail cases
                                // above.
                                testobj.AddTest(testChunk5Result, true);
                            }
                            else
                            {
                                // An empty region records only chunk 5 as failed. Chunks 2 and 4
                                // are not evaluated.
                                testChunk5Result.UpdateTestDesc("TPT failed to log data packets");
                                testChunk5Result.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(testChunk5Result, true);
                            }
                        }
                        else
                        {
                            // Without any ASK SRQS packet, only chunk 1 is recorded. Chunks 2, 4
                            // and 5 are skipped.
                            testChunk1Result.UpdateTestDesc("TPT failed to log CE data packet");
                            testChunk1Result.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(testChunk1Result, true);
                        }
                    }
                    else
                    {
                        // A missing CFG packet stops every other check, so only chunk 3 is
                        // recorded.
                        testChunk3Result.UpdateTestDesc("TPT failed to log CFG packet");
                        testChunk3Result.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(testChunk3Result, true);
                    }
                }
                else
                {
                    // Here the failure goes on the overall test object itself rather than on a
                    // sub-result.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc($"TPT failed to transmit the Digital Ping");
                }
            }
            catch (Exception ex)
            {

                // Sub-results added before the exception stay in testobj, and the method still
                // returns retstate.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, String.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retstate;
        }

        /// <summary>
        /// Builds a status message with an empty element list and the value 1, used only as the
        /// wait argument in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            return new StatusMessage(messageElements, 1);
        }

        public override void PreExecutionCheck()
        {
            // Nothing has to be prepared before execution for this case.
            return;
        }

        public override bool PreValidationCheck()
        {
            // Validation is always allowed to proceed.
            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // This override returns true without checking anything. ValidateTest calls
            // ValidateSubtest above, whose name differs only by letter case.
            return true;
        }

        /// <summary>
        /// Grouped messages are ignored, because this case builds its helper directly in
        /// ExecuteTestcase.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }

}

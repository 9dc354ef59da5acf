/*
 * Runs a compliance test in which the tester captures power-transfer traffic and then grades four
 * ADT sub-checks against it. ExecuteTestcase starts the service. When the case is selected, it
 * starts compliance section 9 subtest 1 on the MP1 coil, waits for messages and stores the capture
 * as a QIvalidationhelper in qIvalidationhelpers. ValidateTest later hands the first stored helper
 * to ValidateSubtest. That method adds sub-results for packet count, authentication start, NAK
 * responses and repeated packet pairs to the case's result object. The constructor sets a static
 * phase-check flag on ModuleHelperTPT.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using AppFrameWork;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    public class PRX_CPX_POW_S11_ADT_001 : TCExecutionAbstract
    {
        /// <summary>
        /// This coil is passed to startTestCase_V201, but the validation helper is built with
        /// TestCoilType from the result object, not with this constant.
        /// </summary>
        private const CoilType ComplianceCoilType = CoilType.TPT_MP1;

        #region Construction
        /// <summary>
        /// Constructing the case is enough to set pTPhaseCheck on the static testSpecificPhaseCheck
        /// of ModuleHelperTPT, which changes shared state for any code that reads it.
        /// </summary>
        public PRX_CPX_POW_S11_ADT_001()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
        }
        #endregion

        #region Execution Function
        public override bool ExecuteTestcase()
        {
            bool IsexecStatus = false;
            // Start_Service runs whether or not the case is selected, and Stop_Service below runs
            // on every path that does not throw, so the two calls bracket the whole method.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Compliance_Section, 9, 1, ComplianceCoilType);
                // Blocks for a wait bounded by the 10-minute timing parameter; AddStatusMsgs here
                // contributes an empty list of expected-message elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only index 0 of qIvalidationhelpers, so this one entry is all
                // the data that gets validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Wait, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            // IsexecStatus is never set, so false is returned on every path; the test outcome is
            // carried by TestResultObject instead.
            return IsexecStatus;
        }
        #endregion

        #region Validation function
        public override bool ValidateTest()
        {
            bool IsValStatus = false;
            try
            {
                // The list is empty when the case was not selected in ExecuteTestcase, and that is
                // reported as Not Tested with a rerun hint.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Feeds the object's current TestResult back through UpdateTestResult after
                    // ValidateSubtest has added its sub-results.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TR_Not_Tested);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so results set before the throw remain and
                // the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return IsValStatus;
        }

        /// <summary>
        /// This lower-case method does all the grading, unlike the ValidateSubTest override below,
        /// which does nothing. Each sub-result is added to testobj only on the branches that reach
        /// it, so a run can record fewer than four sub-results.
        /// </summary>
        public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            #region test object && Vaildationhelper initialization
            QITestResult tc601TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PRx sent 1000 data packets", 1);
            QITestResult tc602TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify NAK response for every 2nd ADT packet", 2);
            QITestResult tc603TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify two identical ADT data packets", 3);
            QITestResult tc604TestResult = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : PRx to initiate Authentication within 250 data packet", 4);
            #endregion
            try
            {
                // Narrows the capture to the messages of the attach/detach pair selected by
                // ModuleHelperTPT; if none are found, the parent result reports that no Digital
                // Ping was sent.
                List<iMsg> iMsg_PDMaxpkts = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (iMsg_PDMaxpkts?.Count > 0)
                {
                    // Keeps messages whose category is ADT; later steps filter these again by
                    // exact msgType against allADTpackets.
                    List<QIMsg> LoggedADTEnMsgs = iMsg_PDMaxpkts.FindAll(x => x.msgCategory == MsgCategory.ADT).Cast<QIMsg>().ToList();
                    if (LoggedADTEnMsgs?.Count > 0)
                    {
                        List<QIMsg> LoggedqiMsgs = LoggedADTEnMsgs;

                        // Caps the working list at the first 1000 messages, so every later
                        // sub-test sees only this prefix.
                        if (LoggedqiMsgs.Count > 1000)
                        {
                            LoggedqiMsgs = LoggedqiMsgs.GetRange(0, 1000);
                        }
                        // Sub-test 1 passes only when more than 1000 ADT-category messages were
                        // logged, so exactly 1000 gives Not Tested. The mapping spans the capped
                        // list from its first start time to its last stop time.
                        tc601TestResult.UpdateTestResult(LoggedADTEnMsgs.Count > 1000 ? TestResult.TR_PASS : TestResult.TR_Not_Tested);
                        ObjComm.objhelper.UpdateTestResultswithMapping(tc601TestResult, LoggedqiMsgs.First().GlobalPktIndex, LoggedqiMsgs.First().dStartTime, LoggedqiMsgs.Last().dStopTime, $"TPT logged {LoggedqiMsgs.Count} data packets");
                        testobj.AddTest(tc601TestResult);

                        //604
                        if (LoggedqiMsgs.Count > 250)
                        {
                            // With 250 or fewer messages, sub-test 4 is never added. Find returns
                            // the first of the first 250 messages whose type is any ADT packet
                            // type, and that message anchors the result.
                            List<QIMsg> first250LoggedqiMsgs = LoggedqiMsgs.GetRange(0, 250);
                            QIMsg firstADTqiMsg = first250LoggedqiMsgs.Find(x => CommonHelper.allADTpackets.Contains(x.msgType));
                            if (firstADTqiMsg != null)
                            {
                                tc604TestResult.UpdateTestResult(TestResult.TR_PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(tc604TestResult, firstADTqiMsg, @"PRx initiated Authentication in the first 250 data packets");
                            }
                            else
                            {
                                tc604TestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                                tc604TestResult.UpdateTestDesc(@"PRx failed to initiate Authentication in the first 250 data packets");
                            }
                            testobj.AddTest(tc604TestResult);
                        }
                        //602 & 603
                        List<QIMsg> ADTqiMsgs = LoggedqiMsgs.Where(x => CommonHelper.allADTpackets.Contains(x.msgType)).ToList();
                        // Pairing rule: each ADT packet that draws a NAK is paired with the next
                        // ADT packet, and that next packet is then skipped. For ADT1 (NAK), ADT2,
                        // ADT3 (NAK), ADT4 the pairs are (ADT1, ADT2) and (ADT3, ADT4). The second
                        // packet's own response is never checked.
                        List<List<QIMsg>> twoADTpktsList = new List<List<QIMsg>>();
                        QIMsg firstNAK = null, secondADT = null;
                        for (int iInd = 0; iInd < ADTqiMsgs.Count; iInd++)
                        {
                            QIMsg AdtQIMsg = ADTqiMsgs[iInd];
                            // The response is looked up in the full qIMsgs list rather than the
                            // attach/detach slice; a null result means no response was matched,
                            // and that ADT packet is passed over.
                            QIMsg NAKQIMsg = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, AdtQIMsg);
                            if (NAKQIMsg != null)
                            {
                                if (NAKQIMsg.msgType == MsgType.NAK)
                                {
                                    if (firstNAK == null) firstNAK = NAKQIMsg;

                                    // A single NAK anywhere is enough to mark sub-test 2 as
                                    // passed; firstNAK keeps the earliest one for the result
                                    // mapping.
                                    tc602TestResult.UpdateTestResult(TestResult.TR_PASS);
                                    //603
                                    if (iInd + 1 < ADTqiMsgs.Count)
                                    {
                                        // A NAK on the last ADT packet has no successor, so no
                                        // pair is formed for it.
                                        QIMsg PIQIMsg = ADTqiMsgs[iInd + 1];
                                        List<QIMsg> twoADTpkts = new List<QIMsg>() { AdtQIMsg, PIQIMsg };
                                        twoADTpktsList.Add(twoADTpkts);
                                        // Skipping the partner keeps the pairs disjoint, so a NAK
                                        // on the partner does not start another pair.
                                        iInd++;
                                    }
                                }
                            }
                        }
                        if (twoADTpktsList.Count > 0)
                        {
                            // After the loop these hold the last pair examined, which supplies the
                            // time range for the pass mapping below.
                            QIMsg First_ADT = null;
                            QIMsg Second_ADT = null;
                            foreach (List<QIMsg> twoADTPkts in twoADTpktsList)
                            {
                                First_ADT = twoADTPkts[0];
                                Second_ADT = twoADTPkts[1];
                                // A pair matches only when both type and full byte content agree.
                                // The first mismatch ends the loop with sub-test 3 marked Fail and
                                // already added, so it is not added again below.
                                if (First_ADT.msgType == Second_ADT.msgType && First_ADT.PktByteList.SequenceEqual(Second_ADT.PktByteList))
                                {
                                    tc603TestResult.UpdateTestResult(TestResult.TR_PASS);
                                }
                                else
                                {
                                    tc603TestResult.UpdateTestResult(TestResult.TR_FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithTimeMapping(tc603TestResult, First_ADT.dStartTime, Second_ADT.dStartTime, $"Logged data pair consists of different data packets (header and/or data content)");
                                    testobj.AddTest(tc603TestResult);

                                    break;
                                }
                            }
                            // Sub-test 2 is graded here only when at least one pair exists. A NAK
                            // on a final unpaired ADT packet alone falls to the else branch and is
                            // reported as no pair logged.
                            if (tc602TestResult.TestResult == TestResult.TR_PASS)
                                ObjComm.objhelper.UpdateTestResultswithMapping(tc602TestResult, firstNAK, @"TPT responded with NAK to every second ADT data packet");
                            else
                            {
                                tc602TestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                                tc602TestResult.UpdateTestDesc(@"TPT failed to send NAK response to every second ADT data packet");
                            }
                            testobj.AddTest(tc602TestResult);

                            // Pass can only remain if every pair matched, because any mismatch
                            // breaks out with Fail.
                            if (tc603TestResult.TestResult == TestResult.TR_PASS)
                            {
                                ObjComm.objhelper.UpdateTestResultswithMapping(tc603TestResult, First_ADT.GlobalPktIndex, First_ADT.dStartTime, Second_ADT.dStopTime, $"All logged data packet pairs consist of two identical ADT data packets (both header and Data content)");
                                testobj.AddTest(tc603TestResult);
                            }
                        }
                        else
                        {
                            // Sub-test 3 is not added at all on this path.
                            tc602TestResult.UpdateTestResult(TestResult.TR_Not_Tested);
                            tc602TestResult.UpdateTestDesc(@"TPT has not logged a pair of ADT data packets");
                            testobj.AddTest(tc602TestResult);
                        }
                    }
                    else
                    {
                        // With no ADT-category messages, the parent result is marked directly and
                        // no sub-results are added.
                        testobj.UpdateTestResult(TestResult.TR_Not_Tested);
                        testobj.UpdateTestDesc(@"TPT unable to log Data packets");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.TR_Not_Tested);
                    testobj.UpdateTestDesc(@"TPT unable to send the Digital Ping");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        /// <summary>
        /// Hands waitforvalidMsgs an empty element list, with 1 as the count argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion

        #region Other functions 
        /// <summary>
        /// These overrides either do nothing or return true; grading runs through the lower-case
        /// ValidateSubtest, which ValidateTest calls.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
        #endregion
    }
}

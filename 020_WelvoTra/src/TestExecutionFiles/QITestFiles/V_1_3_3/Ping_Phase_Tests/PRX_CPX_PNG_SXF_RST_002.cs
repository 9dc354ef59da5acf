/*
 * Runs one ping-phase check against the unit under test and grades its timing. ExecuteTestcase
 * starts the service, starts the test case, waits for Signal_Strength traffic and stores the
 * captured messages as a QIvalidationhelper in the inherited qIvalidationhelpers list.
 * ValidateTest must run afterwards, because it reads that list. It passes the first entry to
 * ValidateSubtest, which walks the first ten attach/detach packet groups and grades three
 * subtests: a SIG packet in each group, the power-removal interval, and the delay to the next
 * ping. If a host property is set, it also writes the measured intervals to a CSV file.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Ping_Phase_Tests
{
    public class PRX_CPX_PNG_SXF_RST_002 : TCExecutionAbstract
    {
        public PRX_CPX_PNG_SXF_RST_002()
        {
            // The flag is set on shared ModuleHelperTPT state whenever an instance is created,
            // before any execution or validation runs.
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }

        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Stop_Service at the end runs whether or not the test is selected, so the start and
            // stop calls always come in pairs.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Ping_Phase, 3, 1, CoilType.SDOC_A17_DWLTPTDOC);
                // Waits up to 10 s for the first valid message and about 120 s overall. Messages
                // are counted from iFWmsupdateCount, so only traffic that arrives after this point
                // is awaited, using the single Signal_Strength status entry built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(iInitTimeoutSecs: 10,
                                        iEstTimeSecs: 120,
                                        iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                // Only one helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;
            try
            {
                // The list is empty when the test case was not selected, and then the test is
                // marked FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Sets the result again to its own current value once the subtests have been
                    // attached by ValidateSubtest.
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
                // Any exception is logged with the method name and not rethrown, so the result
                // keeps whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            // The trailing number is each subtest's position, 1 to 3. A subtest is turned into a
            // FAIL at its first failure and into a PASS at the end only if no failure was
            // recorded.
            QITestResult SubTestA = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify 10 SIG packet received for first 10 Digital pings", 1);
            QITestResult SubTestB = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power signal removal timings", 2);
            QITestResult SubTestC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Tnextping timings", 3);
            try
            {
                // The cast assumes the property holds a bool. It only controls whether the CSV
                // file is written later on.
                bool tErroffend = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.TErrOFFVal1);
                StringBuilder strTsilent = new StringBuilder();
                StringBuilder strTstart = new StringBuilder();
                // Both gates must pass: at least ten Signal_Strength messages, and at least ten
                // attach/detach groups. That guarantees the group indexes i and i+1 used in the
                // loop stay within range.
                if (QiPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength)?.Count >= 10)
                {
                    // Each group is read with First() as its attach packet and Last() as its
                    // detach packet.
                    var DigitalPingPktGroup = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);
                    if (DigitalPingPktGroup.Count >= 10)
                    {
                        // The Already...Failed flags stop further checks of a subtest after its
                        // first failure, so only one failure is mapped per subtest. The
                        // ...reasonUpdated flags limit the passing time mapping to the first good
                        // sample.
                        bool AlreadyOneFailed = false;
                        bool AlreadyTSilenceFailed = false;
                        bool AlreadyTnextPingFailed = false;
                        bool _SubTestAreasonUpdated = false;
                        bool _TSilentreasonUpdated = false;
                        bool _TNextPingreasonUpdated = false;
                        double tSilentMsTime = 0;
                        double tnextPingMsTime = 0;

                        for (int i = 0; i < 10; i++)
                        {
                            var currentAttachedPkt = DigitalPingPktGroup[i].First();
                            var currentDetachedPkt = DigitalPingPktGroup[i].Last();
                            // Takes the first message with type code 4105 whose start time is
                            // later than this group's attach start. It serves as the reference for
                            // the gap to the next group.
                            var nextdigitalPinRq = QiPktData.allmgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > currentAttachedPkt.dStartTime);
                            var sigStgPkt = DigitalPingPktGroup[i].Find(x => x.msgType == MsgType.Signal_Strength);

                            // SubTestA fails at the first group that has no Signal_Strength
                            // packet. If there is no such failure, it is mapped once to the first
                            // SIG packet found.
                            if (sigStgPkt == null && !AlreadyOneFailed)
                            {
                                // update test result.
                                AlreadyOneFailed = true;
                                SubTestA.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(SubTestA, currentAttachedPkt.GlobalPktIndex, currentAttachedPkt.dStartTime, currentAttachedPkt.dStopTime, "TPT didn't logged data packet for digital ping at " + StaticHelpers.FormatTime(currentAttachedPkt.dStartTime, Units.SECONDS));
                            }
                            else if (sigStgPkt != null && !AlreadyOneFailed && !_SubTestAreasonUpdated)
                            { _SubTestAreasonUpdated = true; ObjComm.objhelper.UpdateTestResultswithTimeMapping(SubTestA, sigStgPkt.dStartTime, sigStgPkt.dStopTime); }

                            // check tsilent
                            if (!AlreadyTSilenceFailed)
                            {
                                // Get time of power signal removal
                                tSilentMsTime = DigitalPingPktGroup[i].Last().dStartTime - DigitalPingPktGroup[i].First().dStopTime;
                                // The interval runs from the attach packet's stop time to the
                                // detach packet's start time, in seconds, rounded to 4 decimals.
                                // For example, a stop at 1.2000 and a start at 1.2950 give 0.0950,
                                // which lies inside 0.0850 to 0.1050. A value of 0.1100 fails.
                                // Only passing samples are written to the CSV rows.
                                tSilentMsTime = Math.Round(tSilentMsTime, 4);
                                //compare
                                if (tSilentMsTime >= 0.0850 && tSilentMsTime <= 0.1050)
                                {
                                    if (!_TSilentreasonUpdated)
                                    { _TSilentreasonUpdated = true; ObjComm.objhelper.UpdateTestResultswithTimeMapping(SubTestB, DigitalPingPktGroup[i].Last().dStartTime, DigitalPingPktGroup[i].First().dStopTime); }
                                    strTsilent.Append($"{currentAttachedPkt.dStartTime},{currentDetachedPkt.dStopTime},{tSilentMsTime}\n");
                                }
                                else
                                {
                                    // After the first out-of-range interval, the remaining groups
                                    // are no longer checked for SubTestB.
                                    AlreadyTSilenceFailed = true;
                                    SubTestB.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(SubTestB, currentAttachedPkt.GlobalPktIndex, currentAttachedPkt.dStartTime, currentDetachedPkt.dStopTime, "TPT failed to remove the power signal within limits at " + StaticHelpers.FormatTime(currentAttachedPkt.dStartTime, Units.SECONDS) + " Measured " + StaticHelpers.FormatTime(tSilentMsTime, Units.SECONDS));
                                }
                            }
                            // check Tnextping
                            if (!AlreadyTnextPingFailed && i < 9)
                            {
                                // This check runs only for i from 0 to 8, since it needs group
                                // i+1, so ten groups give nine gaps.
                                if (nextdigitalPinRq != null)
                                {
                                    // The gap is group i+1's attach start minus the stop time of
                                    // the type-4105 message. For example, 2.5000 − 2.4719 =
                                    // 0.0281, which passes.
                                    tnextPingMsTime = DigitalPingPktGroup[(i + 1)].First().dStartTime - nextdigitalPinRq.dStopTime;
                                    tnextPingMsTime = Math.Round(tnextPingMsTime, 4);
                                    // The two ranges together accept any rounded value from 0.0279
                                    // to 0.0283 s.
                                    if ((tnextPingMsTime >= 0.0280 && tnextPingMsTime <= 0.0282) || (tnextPingMsTime >= 0.0279 && tnextPingMsTime <= 0.0283))
                                    {
                                        if (!_TNextPingreasonUpdated)
                                        { _TNextPingreasonUpdated = true; ObjComm.objhelper.UpdateTestResultswithTimeMapping(SubTestC, nextdigitalPinRq.dStopTime, DigitalPingPktGroup[(i + 1)].First().dStartTime); }

                                    }
                                    else
                                    {
                                        AlreadyTnextPingFailed = true;
                                        SubTestC.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(SubTestC, nextdigitalPinRq.GlobalPktIndex, nextdigitalPinRq.dStopTime, DigitalPingPktGroup[(i + 1)].First().dStartTime, "TPT failed to initiate next digital ping within limits at " + StaticHelpers.FormatTime(nextdigitalPinRq.dStopTime, Units.SECONDS) + ", Measured " + StaticHelpers.FormatTime((double)tnextPingMsTime, Units.SECONDS));
                                    }
                                }
                                else { AlreadyTnextPingFailed = true; SubTestC.UpdateTestResult(TestResult.FAIL); ObjComm.objhelper.UpdateTestResultswithTimeMapping(SubTestC, currentDetachedPkt.dStartTime, currentDetachedPkt.dStopTime, "TPT failed to measure 1V pk-pk"); }
                                // Appended for each checked gap, including the one that fails. The
                                // first field is blank when no type-4105 message was found.
                                strTstart.Append($"{nextdigitalPinRq?.dStopTime},{DigitalPingPktGroup[(i + 1)].First().dStartTime},{tnextPingMsTime} \n");
                            }
                        }

                        // A subtest is marked PASS only if nothing set it to FAIL during the loop.
                        // It is attached to the parent result either way.
                        if (SubTestA.TestResult != TestResult.FAIL) { SubTestA.UpdateTestResult(TestResult.PASS); SubTestA.UpdateTestDesc("TPT received SIG packets for the first ten Digital Pings"); }
                        testobj.AddTest(SubTestA, true);

                        if (SubTestB.TestResult != TestResult.FAIL) { SubTestB.UpdateTestResult(TestResult.PASS); SubTestB.UpdateTestDesc("TPT removed the power signals at (95±10)ms after initiating Digital Ping"); }
                        testobj.AddTest(SubTestB, true);

                        if (SubTestC.TestResult != TestResult.FAIL) { SubTestC.UpdateTestResult(TestResult.PASS); SubTestC.UpdateTestDesc("TPT initiated next Digital Ping at (28.1±0.1)ms"); }
                        testobj.AddTest(SubTestC, true);

                        if (tErroffend)
                        {
                            // Written to the temporary report's ReferenceData folder under the
                            // test case's short name. A file that already exists at this path is
                            // overwritten.
                            string csvFilepath = FWAppObj.FWHost.DirTempreport + @"\ReferenceData\" + EnumHelper.GetTestCaseShortNameFromEnum(testCase.TestCaseEnum) + "_Tstart_Tsilent.csv";
                            using (var w = new System.IO.StreamWriter(csvFilepath))
                            {
                                w.WriteLine("Tduration (sec)");
                                w.WriteLine("Digital Ping Start time (sec),Shutdown Stop time (sec),Tduration (sec)");
                                // The StringBuilder rows already end in newlines, so WriteLine
                                // adds an extra blank line after each section.
                                w.WriteLine(strTsilent);
                                w.WriteLine("\n");
                                w.WriteLine($"TnextPing (sec)");
                                w.WriteLine($"CoilPkPk stop time (sec),Digital Ping start time (sec), TnextPing (sec),");
                                w.WriteLine($"{strTstart}");
                            }
                        }
                    }
                    else
                    {
                        // When a gate is not met, the parent result is set to Warning instead of
                        // FAIL, and no subtests are added.
                        testobj.UpdateTestDesc("TPT has obtained less than ten SIG data packets");
                        testobj.UpdateTestResult(TestResult.Warning);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT has obtained less than ten SIG data packets");
                    testobj.UpdateTestResult(TestResult.Warning);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed. Subtests added before the throw stay
                // attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return ret;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> myMsgs = new List<StatusMessageElement>();
            // This is the only status entry, so the wait in ExecuteTestcase tracks whether a
            // Signal_Strength packet has arrived. The two strings are the texts shown while it is
            // still pending and once it has been received.
            StatusMessageElement item1 = new StatusMessageElement(AppFrameWork.MsgType.Signal_Strength, false, 1, MsgDecodedEnum.MSG_RECD);
            item1.strReceivedExpData = "TPT logged Signal strength packet.";
            item1.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            myMsgs.Add(item1);
            return new StatusMessage(myMsgs, 1);
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns true without inspecting the data. The checks in this class run through
        /// ValidateSubtest, which ValidateTest calls directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        /// <summary>
        /// Leaves the helpers list unchanged, so ValidateTest sees only what ExecuteTestcase added.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}

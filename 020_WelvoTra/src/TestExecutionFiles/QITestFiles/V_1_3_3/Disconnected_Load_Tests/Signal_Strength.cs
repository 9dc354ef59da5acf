/*
 * Runs a disconnected-load signal strength check in two phases. ExecuteTestcase starts the
 * service, launches a negotiation-phase test case and waits for a QI_FOD status packet. It then
 * stores the captured messages in qIvalidationhelpers, so it must run before ValidateTest reads
 * that list. ValidateSubtest walks grouped attach/detach messages and takes the first group whose
 * averaged reading at the digital ping falls in 18 ± 0.1 and the first in 20 ± 0.1. From those
 * groups it logs the S18 and S20 signal strength values, times the power-signal removal, and
 * finally checks S18 < S20 < 255.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    public class Signal_Strength : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the ping-phase-check flag through ModuleHelperTPT as soon as the object is built,
        /// before any execution or validation method runs.
        /// </summary>
        public Signal_Strength()
        {
            ModuleHelperTPT.testSpecificPhaseCheck.pingPhaseCheck = true;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            // Start_Service runs before the selection check, so the Stop_Service call below pairs
            // with it whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 0x01, 0x01, CoilType.Standard_Coil_12_5W_Eisenberg_Gen_B1);

                // Waits using the status message list from AddStatusMsgs, which tracks the QI_FOD
                // signal strength packet.
                ObjComm.waitforvalidMsgs(10, 120, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Appends rather than replaces; ValidateTest reads the entry at index 1 and aborts
                // when the list holds one entry or none.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.all, testCase.TestResultObject.TestCoilType));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            try
            {
                // Index 1 is used, so at least two helpers must be present; with zero or one the
                // test is marked Aborted with a setup hint.
                if (qIvalidationhelpers.Count > 1)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[1]);
                    // Re-applies whatever result ValidateSubtest left on the result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; the result object keeps whatever state it
                // reached before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        /// <summary>
        /// Fills testobj with up to seven subtests from one helper's messages. The 18 V and 20 V
        /// checks happen in one pass over the message groups, and the missing-packet and comparison
        /// checks follow after the loop. Results go to testobj and measurement records go to
        /// testCase.m_MeasurementObj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retVal = false;

            // Subtests are numbered 1 to 7 but added to testobj in the order 1, 6, 2, then 3, 7,
            // 4, then 5.
            QITestResult subtest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPT to use operating voltage of (18 ± 0.1)V", 1);
            QITestResult subtest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log S18", 2);
            QITestResult subtest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Set TPT to use operating voltage of (20 ± 0.1)V", 3);
            QITestResult subtest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Log S20", 4);
            QITestResult subtest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Compare S18 and S20", 5);
            QITestResult subtest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Remove Power signal after S18", 6);
            QITestResult subtest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Remove Power signal after S20", 7);
            try
            {
                // The ping list serves only as a gate: with no DigPingSent assertion the whole
                // test is aborted.
                List<AssersionMsg> pingtimes = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.ASS_DigPingSent);
                if (pingtimes.Count > 0)
                {
                    // Each element of grpMsgs is a list of messages, searched below with Find.
                    var grpMsgs = ModuleHelperTPT.GetAttachDetachPair(QiPktData.allmgs);

                    if (grpMsgs.Count > 0)
                    {
                        AssersionMsg S18qimsg = null;
                        AssersionMsg S20qimsg = null;
                        QIMsg S18PingTime = null;
                        QIMsg S20PingTime = null;
                        // The two flags keep only the first matching group for each voltage; once
                        // both are false the loop breaks.
                        bool s18Section = true;
                        bool s20Section = true;
                        // -1 remains only when no matching group is found, and the comparison
                        // below runs only when both ping messages were set.
                        double S18Val = -1;
                        double S20Val = -1;
                        foreach (var grpMsg in grpMsgs)
                        {
                            // Groups without a QI_FOD packet are skipped entirely, even if they
                            // contain a ping.
                            if (grpMsg.Find(x => x.msgType == MsgType.QI_FOD) != null)
                            {
                                if (s18Section == false && s20Section == false)
                                    break;

                                var readValueAtpingDetach = grpMsg.Find(x => x.msgType == MsgType.ASS_DigPingSent);
                                if (readValueAtpingDetach != null)
                                {
                                    double tptvoltage;
                                    // The averaged reading is taken at the ping's start time. For
                                    // example, 18.05 falls in [17.9, 18.1] and takes the S18
                                    // branch, while 19.5 matches neither window and the group is
                                    // skipped. The windows do not overlap, so one group feeds at
                                    // most one branch.
                                    tptvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, readValueAtpingDetach.dStartTime, .01);
                                    if (tptvoltage >= 17.9 && tptvoltage <= 18.1 && s18Section)
                                    {
                                        S18qimsg = (AssersionMsg)readValueAtpingDetach;
                                        s18Section = false;
                                        S18PingTime = (QIMsg)grpMsg.Find(x => x.msgType == MsgType.QI_FOD);

                                        // Searches the full assertion list, not just this group,
                                        // for the first DigPingEnd after the FOD packet started.
                                        var s18RemovetimeQiMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASS_DigPingEnd
                                        && x.dStartTime > S18PingTime.dStartTime);

                                        if (s18RemovetimeQiMsg != null)
                                        {
                                            // Removal time runs from the end of the FOD packet to
                                            // the ping end. For example, a stop at 1.200 and an
                                            // end at 1.215 give 0.015, below .02, so PASS; 0.025
                                            // gives Aborted rather than FAIL.
                                            double s18Removetime = s18RemovetimeQiMsg.dStartTime - S18PingTime.dStopTime;

                                            if (s18Removetime < .02)
                                                subtest6.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest6.UpdateTestResult(TestResult.Aborted);

                                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(subtest6, S18PingTime.dStopTime, s18RemovetimeQiMsg.dStartTime,
                                            "TPT took " + StaticHelpers.FormatTime(s18Removetime, Units.MILLI) + " to remove the Power Signal after S18");
                                        }
                                        else
                                        {
                                            subtest6.UpdateTestResult(TestResult.Aborted);
                                            subtest6.UpdateTestDesc("TPT unable to send shutdown after S18");
                                        }


                                        // Subtest 1 passes as soon as a group's reading falls in
                                        // the 18 V window; the FOD decode below does not affect
                                        // it.
                                        subtest1.UpdateTestResult(TestResult.PASS);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest1, S18qimsg, "TPT is set to " + StaticHelpers.FormatVolt(tptvoltage, Units.MILLI, 3) +
                                            " at " + StaticHelpers.FormatTime(readValueAtpingDetach.dStartTime, Units.MILLI));

                                        // A decoded value of exactly 255 fails subtest 2, and any
                                        // other value passes it.
                                        S18Val = S18PingTime.iMsgElements.GetMsgElement(MsgDecodedEnum.SingleStrength).DecodedVal;

                                        if (S18Val == 255)
                                            subtest2.UpdateTestResult(TestResult.FAIL);
                                        else
                                            subtest2.UpdateTestResult(TestResult.PASS);

                                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest2, S18PingTime,
                                            string.Format("Measured s18 is {0}", S18Val));

                                        // Records an A18 measurement stamped with the FOD packet's
                                        // start time.
                                        if (S18PingTime != null)
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.A18, S18PingTime.dStartTime, S18Val));

                                        testobj.AddTest(subtest1);
                                        testobj.AddTest(subtest6);
                                        testobj.AddTest(subtest2);
                                    }

                                    // Mirrors the 18 V block for the 20 V window, using subtest 7
                                    // for removal time, subtest 4 for the value and A20 for the
                                    // measurement.
                                    if (tptvoltage >= 19.9 && tptvoltage <= 20.1 && s20Section)
                                    {
                                        S20qimsg = (AssersionMsg)readValueAtpingDetach;
                                        s20Section = false;
                                        S20PingTime = (QIMsg)grpMsg.Find(x => x.msgType == MsgType.QI_FOD);

                                        var s20RemovetimeQiMsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.ASS_DigPingEnd
                                        && x.dStartTime > S20PingTime.dStartTime);

                                        if (s20RemovetimeQiMsg != null)
                                        {
                                            double s20Removetime = s20RemovetimeQiMsg.dStartTime - S20PingTime.dStopTime;

                                            if (s20Removetime < .02)
                                                subtest7.UpdateTestResult(TestResult.PASS);
                                            else
                                                subtest7.UpdateTestResult(TestResult.Aborted);

                                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(subtest7, S20PingTime.dStopTime, s20RemovetimeQiMsg.dStartTime,
                                            "TPT took " + StaticHelpers.FormatTime(s20Removetime, Units.MILLI) + " to remove the Power Signal after S20");
                                        }
                                        else
                                        {
                                            subtest7.UpdateTestResult(TestResult.Aborted);
                                            subtest7.UpdateTestDesc("TPT unable to send shutdown after S20");
                                        }


                                        subtest3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest3, S20qimsg, "TPT is set to " + StaticHelpers.FormatVolt(tptvoltage, Units.MILLI, 3) +
                                            " at " + StaticHelpers.FormatTime(readValueAtpingDetach.dStartTime, Units.MILLI));

                                        S20Val = S20PingTime.iMsgElements.GetMsgElement(MsgDecodedEnum.SingleStrength).DecodedVal;

                                        if (S20Val == 255)
                                            subtest4.UpdateTestResult(TestResult.FAIL);
                                        else
                                            subtest4.UpdateTestResult(TestResult.PASS);

                                        ObjComm.objhelper.UpdateTestResultswithMapping(subtest4, S20PingTime,
                                            string.Format("Measured s20 is {0}", S20Val));

                                        if (S20PingTime != null)
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.A20, S20PingTime.dStartTime, S20Val));

                                        testobj.AddTest(subtest3);
                                        testobj.AddTest(subtest7);
                                        testobj.AddTest(subtest4);

                                    }
                                }
                            }
                        }


                        // A subtest 1 that is not PASS means no group matched the 18 V window, and
                        // it is added to testobj only here, so it appears once either way.
                        if (subtest1.TestResult != TestResult.PASS)
                        {
                            subtest1.UpdateTestResult(TestResult.Aborted);
                            subtest1.UpdateTestDesc("TPT didn't logged S18 packet");
                            testobj.AddTest(subtest1);
                        }

                        if (subtest3.TestResult != TestResult.PASS)
                        {
                            subtest3.UpdateTestResult(TestResult.Aborted);
                            subtest3.UpdateTestDesc("TPT didn't logged S20 packet");
                            testobj.AddTest(subtest3);
                        }

                        // If S18 is missing, only subtest 2 is added as aborted and subtests 4 and
                        // 5 are not added. If S18 is present but S20 is missing, subtest 4 is
                        // aborted and subtest 5 is not added.
                        if (S18PingTime != null)
                        {
                            if (S20PingTime != null)
                            {
                                // Example: S18 = 40 and S20 = 60 pass; S18 = 60 and S20 = 60 fail
                                // with "S18 >= S20"; S18 = 40 and S20 = 255 fail with "S20 >=
                                // 255".
                                if (S18Val < S20Val)
                                {
                                    if (S20Val < 255)
                                    {
                                        subtest5.UpdateTestResult(TestResult.PASS);
                                        subtest5.UpdateTestDesc("S18 < S20 < 255");
                                    }
                                    else
                                    {
                                        subtest5.UpdateTestResult(TestResult.FAIL);
                                        subtest5.UpdateTestDesc("S20 >= 255");
                                    }
                                }
                                else
                                {
                                    subtest5.UpdateTestResult(TestResult.FAIL);
                                    subtest5.UpdateTestDesc("S18 >= S20");
                                }

                                // Maps subtest 5 to the span from the S18 FOD start to the S20 FOD
                                // start, with an empty description.
                                ObjComm.objhelper.UpdateTestResultswithTimeMapping(subtest5, S18PingTime.dStartTime, S20PingTime.dStartTime, "");

                                testobj.AddTest(subtest5);
                            }
                            else
                            {
                                subtest4.UpdateTestResult(TestResult.Aborted);
                                subtest4.UpdateTestDesc("TPT didn't logged S20 packet");
                                testobj.AddTest(subtest4);
                            }
                        }
                        else
                        {
                            subtest2.UpdateTestResult(TestResult.Aborted);
                            subtest2.UpdateTestDesc("TPT didn't logged S18 packet");
                            testobj.AddTest(subtest2);
                        }
                    }
                    else
                    {
                        // Pings were sent but no attach/detach group was formed, so the whole test
                        // is aborted without any subtests.
                        testobj.UpdateTestDesc("TPT unable to send the digital pings");
                        testobj.UpdateTestResult(TestResult.Aborted);
                    }
                }
                else
                {
                    testobj.UpdateTestDesc("TPT unable to send the digital pings");
                    testobj.UpdateTestResult(TestResult.Aborted);
                }

            }
            catch (Exception ex)
            {
                // Subtests already added to testobj before an exception stay in place; the error
                // is only logged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex));
            }
            return retVal;
        }
        /// <summary>
        /// Builds the status list for waitforvalidMsgs with one element, the QI_FOD packet, plus
        /// the texts shown while it is awaited and once it is received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgs = new List<StatusMessageElement>();
            var statusmsg1 = new StatusMessageElement(MsgType.QI_FOD, false, 1);
            statusmsg1.strReceivedExpData = "TPT logged Signal strength packet.";
            statusmsg1.strNotreceivedExpData = "TPT yet to log Signal strength packet, please wait until PRx sends Signal strength packet!";
            statusmsgs.Add(statusmsg1);

            return new StatusMessage(statusmsgs, 1);
        }
        public override void PreExecutionCheck() { }
        /// <summary>
        /// Always allows validation to proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// This override returns true without inspecting its arguments; the checks are done in
        /// ValidateSubtest, which ValidateTest calls directly.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) { return true; }
        /// <summary>
        /// Left empty, so the helper list passed in is ignored.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}

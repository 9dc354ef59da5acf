/*
 * Runs one packet-capture test case and then grades the captured log. ExecuteTestcase starts the
 * service. For a selected device it starts the detailed TPT section, waits on the capture with the
 * Control_Error prompt from AddStatusMsgs, and stores the messages as one QIvalidationhelper
 * before the service is stopped. ValidateTest later hands that stored helper to ValidateSubtest,
 * which finds a power phase holding ReceivedPower8 packets and traces back to the Configuration
 * packet to judge the phase length. It leaves the estimated power pairs to QI_Helper. The
 * inherited qIvalidationhelpers list is the only link between the two steps, so ExecuteTestcase
 * must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// Holds no fields of its own; testCase, ObjComm, qIvalidationhelpers and
    /// testSpecificPhaseCheck all come from TCExecutionAbstract.
    /// </summary>
    public class Data_packet_content_West : TCExecutionAbstract
    {
        public Data_packet_content_West()
        {
            // Raising the power-transfer phase check flag here means it is already set when
            // ExecuteTestcase and ValidateTest run.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Stop_Service runs whether or not the device is selected, but only a selected device gets
        /// the section start, the ten-minute wait and a stored helper. An unselected device
        /// therefore leaves qIvalidationhelpers empty.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var b = false;
            // Setup the selected device using the Service
            var bReturn = ObjComm.Start_Service(testCase.TestId);

            // If DUT is selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Start TC
                ObjComm.startTestCase_V201(SectionID_V201.SIDTPT_DETAILED, 1, 1, CoilType.Center);
                // TPT should monitor/record Packet packets each for 10 mins time
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // update valid messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }
            // update and sending stop message to device
            ObjComm.Stop_Service(testCase.TestId);

            // Returns false on every path; the capture reaches validation only through
            // qIvalidationhelpers.
            return b;
        }

        public override bool ValidateTest()
        {
            var b = false;
            try
            {
                // ExecuteTestcase adds at most one helper per run, and only index 0 is graded.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Feeds the object's own TestResult back through UpdateTestResult after
                    // ValidateSubtest has attached its subtests with AddTest.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // An empty list means nothing was captured, for example for an unselected
                    // device, so the test fails with a rerun hint.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the method name and swallowed; the result keeps
                // whatever state it had when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return b;
        }

        /// <summary>
        /// Grades one capture. Subtest 1 measures the time in the power phase after configuration,
        /// and subtest 2 goes to QI_Helper for the power pairs. Returns false on every path, so
        /// results travel only through testobj and the subtests.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var b = false;
            var TestSubtest_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", 1);
            var TestSubtest_2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Log Estimated Transmitted/Received Power Level pairs with 350mW", 2);
            try
            {
                // The power phase is chosen by its ReceivedPower8 packets; a null result drops to
                // the final else and fails subtest 1 as "no RP8 packet".
                var powerPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.PowerPhase, MsgType.ReceivedPower8, true);
                if (powerPhase != null)
                {
                    // The configuration phase is looked up relative to powerPhase.index, so the
                    // Configuration packet belongs to this power phase.
                    var configPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, powerPhase.index);
                    if (configPhase != null)
                    {
                        var configPacket = configPhase.qIMsgs.Find(x => x.msgType == MsgType.Configuration);
                        // The gap from the Configuration packet's dStopTime to the last
                        // power-phase packet's dStopTime must be strictly over 60. Stop times 12.0
                        // and 75.5 give 63.5 and pass, while a gap of exactly 60 fails. Last()
                        // throws on an empty qIMsgs, which lands in the catch.
                        if (configPacket != null)
                        {
                            // PRx should stay in Power Transfer Phase for at least 1 min
                            if (powerPhase.qIMsgs.Last().dStopTime - configPacket.dStopTime > 60)
                            {
                                TestSubtest_1.UpdateTestDesc("PRx stayed in Power Transfer Phase for atleast 1min", -1);
                                TestSubtest_1.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                TestSubtest_1.UpdateTestDesc("PRx failed to stay Power Transfer Phase for atleast 1min", -1);
                                TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                            }
                            // Maps both stop times onto subtest 1 on the pass path and on the fail
                            // path alike.
                            ObjComm.objhelper.UpdateTestResultswithTimeMapping(TestSubtest_1, configPacket.dStopTime, powerPhase.qIMsgs.Last().dStopTime, "");
                        }
                        else
                        {
                            TestSubtest_1.UpdateTestDesc("TPT unable to log Configuration packet", -1);
                            TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        TestSubtest_1.UpdateTestDesc("PRx unable to enter Configuration phase", -1);
                        TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                    }
                    // Subtest 1 is attached whichever inner branch ran. The power-level call that
                    // follows receives only TestSubtest_2, with null in the two other subtest
                    // slots, and this method never adds TestSubtest_2 to testobj itself.
                    testobj.AddTest(TestSubtest_1, true);

                    // Verify the received or transmitted power levels
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, TestSubtest_2, null, null, powerPhase, testCase.m_MeasurementObj);
                }
                else
                {
                    TestSubtest_1.UpdateTestDesc("TPT didn't logged atleast one RP8 packet", -1);
                    TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                    // Without a power phase the power-level check is skipped and only subtest 1 is
                    // reported.
                    testobj.AddTest(TestSubtest_1, true);
                }
            }
            catch (Exception ex)
            {
                // Only logs; no FAIL is set, so subtest 1 appears in the report only if AddTest
                // ran before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            return b;
        }

        /// <summary>
        /// Builds the live prompt for the capture wait: one Control_Error element carrying the
        /// received and not-yet-received texts, wrapped with 1 as the StatusMessage's second
        /// argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statusElements = new List<StatusMessageElement>();
            var controlErrorElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE, null);
            controlErrorElement.strReceivedExpData = "TPT logged Control error packet, PRx entered PT phase";
            controlErrorElement.strNotreceivedExpData = "TPT yet to log Control error packet, please wait until PRx sends Control error packet!";
            statusElements.Add(controlErrorElement);
            return new StatusMessage(statusElements, 1);
        }
        /// <summary>
        /// Empty body; nothing runs before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
         
        }

        /// <summary>
        /// Returns true on every call, so this hook never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {


            return true;

        }
        /// <summary>
        /// Differs from ValidateSubtest above only by letter case. It ignores its arguments,
        /// returns true, and ValidateTest does not call it.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        /// <summary>
        /// Ignores the grouped messages; the helper list is filled only by ExecuteTestcase.
        /// </summary>
        public override void updateValidationHelper(System.Collections.Generic.List<QIvalidationhelper> grpMsgs)
        {

        }
    }
}

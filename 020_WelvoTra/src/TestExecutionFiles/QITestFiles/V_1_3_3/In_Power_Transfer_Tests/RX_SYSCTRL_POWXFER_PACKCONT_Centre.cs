/*
 * Runs a packet-capture test case and then grades the captured log in four subtests. For a
 * selected device, ExecuteTestcase starts detailed TPT section 3, 1 with the Center coil, waits
 * with an empty status prompt, and stores one QIvalidationhelper before Stop_Service. ValidateTest
 * passes that helper to ValidateSubtest. That method walks from the power phase back to the
 * negotiation phase and finds the Specific_Request of type 0 and its response. It checks the power
 * phase duration only when that response is an ACK, and three power-level subtests go to
 * QI_Helper. ExecuteTestcase must run first, since an empty helper list fails the test.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using static WelvoTra.ModuleHelperTPT;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.In_Power_Transfer_Tests
{
    /// <summary>
    /// All state it touches, including qIvalidationhelpers and testCase, is inherited from
    /// TCExecutionAbstract.
    /// </summary>
    public class RX_SYSCTRL_POWXFER_PACKCONT_Centre : TCExecutionAbstract
    {
        public RX_SYSCTRL_POWXFER_PACKCONT_Centre()
        {
            // Setting the power-transfer phase check flag at construction has it in place before
            // either ExecuteTestcase or ValidateTest runs.
            testSpecificPhaseCheck.pTPhaseCheck = true;
        }

        /// <summary>
        /// Stop_Service runs on both branches. Only a selected device gets a stored helper, so an
        /// unselected one leads ValidateTest into its capture-failure branch.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var b = false;
            // 1. Setup the selected device using the Service
            var bReturn = ObjComm.Start_Service(testCase.TestId);

            // 2. If DUT is selected
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Data _start q(3, 1) page 301 -> Start TC
                ObjComm.startTestCase_V201(SectionID_V201.SIDTPT_DETAILED, 3, 1, CoilType.Center);
                // TPT should monitor/record Packet packets each for 10 mins time
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // update valid messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, testCase.TestResultObject.TestCoilType));
            }
            // 3. update and sending stop message to device
            ObjComm.Stop_Service(testCase.TestId);

            // Returns false on every path; the capture is passed on through qIvalidationhelpers
            // instead.
            return b;
        }

        public override bool ValidateTest()
        {
            var b = false;
            try
            {
                // At most one helper is added per run, and only index 0 is graded.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies the object's own TestResult after ValidateSubtest has attached
                    // subtests to it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    // No stored capture, for example from an unselected device, fails the test
                    // with a rerun hint.
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Logs and swallows the exception, leaving the result as it stood.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return b;
        }

        /// <summary>
        /// Grades one capture. Subtest 1 covers the power phase duration, and subtests 2 to 4 are
        /// handed to QI_Helper for the received power bands named in their titles. Returns false on
        /// every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            var b = false;
            var TestSubtest_1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Power Transfer Phase", 1);
            var TestSubtest_2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Estimated Received Power Level at Pr <= 5W", 2);
            var TestSubtest_3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Estimated Received Power Level at 5W < Pr <= 10W", 3);
            var TestSubtest_4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID}: Verify Estimated Received Power Level at 10W < Pr", 4);
            try
            {
                // The power phase is chosen by its ReceivedPower packets; null drops to the final
                // else as "no RP packet logged".
                var powerPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase, MsgType.ReceivedPower, true);
                if (powerPhase != null)
                {
                    // The negotiation phase is looked up relative to powerPhase.index, tying it to
                    // the chosen power phase.
                    var negotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, powerPhase.index);
                    if (negotiationPhase != null)
                    {
                        // Takes the first Specific_Request whose decoded SpecificRequestType is 0,
                        // the packet the SRQ/en failure text refers to. Packets with null or empty
                        // element lists are skipped before decoding.
                        var endNegotiationPacket = negotiationPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements != null && x.iMsgElements.Count > 0 && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SpecificRequestType).DecodedVal == 0);
                        if (endNegotiationPacket != null)
                        {
                            // The response is searched in the full message list, not only inside
                            // the negotiation phase.
                            var response = ObjComm.objhelper.GetQImessageResponse(QiPktData.qIMsgs, endNegotiationPacket, MsgDecodedEnum.NONE);
                            if (response != null)
                            {
                                // The duration check runs only on an ACK. Any other response type,
                                // or no response at all, fails subtest 1 with the same text.
                                if (response.msgType == MsgType.ACK)
                                {
                                    // Check the power phase duration
                                    QI_Helper.ValidatePowerTransferPhaseDuration(TestSubtest_1, powerPhase, response);
                                }
                                else
                                {
                                    TestSubtest_1.UpdateTestDesc("PRx failed to log ACK response", -1);
                                    TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                TestSubtest_1.UpdateTestDesc("PRx failed to log ACK response", -1);
                                TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            TestSubtest_1.UpdateTestDesc("TPT unable to log SRQ/en packet", -1);
                            TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        TestSubtest_1.UpdateTestDesc("PRx unable to enter Negotiation phase", -1);
                        TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                    }
                    // Subtest 1 is attached whichever branch ran. Subtests 2 to 4 are passed on to
                    // the next call and never added to testobj here.
                    testobj.AddTest(TestSubtest_1, true);

                    // Verify the received or transmitted power levels
                    QI_Helper.VerifyEstimatedPR_Pt(testCase, QiPktData, TestSubtest_2, TestSubtest_3, TestSubtest_4, powerPhase, testCase.m_MeasurementObj);
                }
                else
                {
                    TestSubtest_1.UpdateTestDesc("TPT didn't logged atleast one RP packet", -1);
                    TestSubtest_1.UpdateTestResult(TestResult.FAIL);
                    // Without a power phase the power-level subtests are skipped entirely.
                    testobj.AddTest(TestSubtest_1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} {ex}");
                // Any exception marks the whole result FAIL, and subtests not yet attached stay
                // out of the report.
                testobj.UpdateTestResult(TestResult.FAIL);
            }
            return b;
        }

        /// <summary>
        /// Gives the capture wait no per-packet prompts: an empty element list with 2 as the second
        /// argument.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statusElements = new List<StatusMessageElement>();
            return new StatusMessage(statusElements, 2);
        }
        /// <summary>
        /// Empty body; nothing runs before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
         
        }

        /// <summary>
        /// Returns true on every call, so validation is never blocked here.
        /// </summary>
        public override bool PreValidationCheck()
        {


            return true;

        }
        /// <summary>
        /// Differs from ValidateSubtest only by letter case. It ignores its arguments, returns
        /// true, and ValidateTest does not call it.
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

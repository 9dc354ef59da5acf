/*
 * Runs one pre-power foreign-object detection test on the MP_1B coil, then grades the captured
 * traffic. ExecuteTestcase sets up the tester and asks the operator to place the receiver with a
 * foreign object. It then waits for FOD status packets and stores the captured pre-power messages
 * as one QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest. That
 * method checks each FOD packet's value against the coil's reference, checks the transmitter's ACK
 * or NAK reply, and after a NAK times how long the power signal takes to stop. Results go into
 * child results of the test case's result object and into its measurement list.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        
        /// <summary>
        /// Only fills qIvalidationhelpers. Grading is left to ValidateTest, which reads what this
        /// method stored.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The service starts before the selection check and stops at the end of the method, so
            // it runs and stops even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This static flag is cleared before any configuration and stays false for any
                // later code that reads it until something sets it again.
                QIHelper.IsFODTestEnabled = false;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                CoilType coilType = CoilType.MP_1B;
                // The coil and the two reference settings below are applied before the operator
                // prompt, so the tester is configured before the receiver is placed.
                // ValidateSubTest uses the same coil type to derive the expected FOD values.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10.0);
                string foname = ObjComm.objhelper.GetFONameFor230Popup();
                // The operator moves the receiver and object in 1 mm steps until negotiation
                // starts. Any answer other than OK skips the capture and leaves
                // qIvalidationhelpers empty, so ValidateTest reports a Warning.
                DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Place TPR#1F along with " + foname + " , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with " + foname + " (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase");
                if (dialogResult == DialogResult.OK)
                {
                    // Starts the run for this coil in the MP section; the offset, coil action and
                    // wait below all depend on this run having started.
                    ObjComm.StartTestCase_V_1_3(5, coilType, SectionID.eMP, true);
                    // Applied after StartTestCase_V_1_3, so the offset goes to the run that was
                    // just started.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 300);
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Blocks on the expectation built by AddStatusMsgs, a single FOD status
                    // packet; the other arguments are passed through as given.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // This is the only place a helper is added, giving the single entry that
                    // ValidateTest reads at index 0.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, coilType));
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        /// <summary>
        /// Grades the stored capture. When nothing was captured, the whole test becomes a Warning
        /// with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);//[0] Always as only one configuration other than SKiT
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when the test case was not selected or the operator did not press OK,
                // because only the OK path adds a helper.
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return result;
        }

        /// <summary>
        /// Builds three child results, numbered 1 to 3: the reply to FOD packets, the power-removal
        /// timing, and the FOD values. The timing child is added to qITest only when a NAK reply is
        /// found. The other two are added once a pre-power phase is found, whether or not the loop
        /// visits any packet. Any exception is logged, and the method returns normally with
        /// whatever children were already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult subQiTestResultFOD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of FOD packets", 1);
                QITestResult subQiTestResultTerminatePower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Timing for Removal of Power signal", 2);
                QITestResult subQiTestFODvalues = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packets", 3);

                // These are the reference Q factor and resonance frequency for MP_1B; the expected
                // FOD values below are derived from them.
                double coilQFValue = ObjComm.objhelper.updateCoilQFactor(CoilType.MP_1B);
                double coilRFValue = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MP_1B);
                // First looks for a pre-power phase holding an FOD status packet whose status type
                // decodes to 1 (FOD/RF). Only if none exists does it look for one with type 0
                // (FOD/QF).
                QIPhaseControl PrePowerQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pre_Power, MsgType.QiFODStatusPacket, 1, MsgDecodedEnum.FODStatusType, false);
                if (PrePowerQIphase == null)
                    PrePowerQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pre_Power, MsgType.QiFODStatusPacket, 0, MsgDecodedEnum.FODStatusType, false);
                if (PrePowerQIphase != null)
                {
                    var qIMsgFODs = new List<QIMsg>();
                    // Takes the last packet of each status type from the chosen phase, so at most
                    // two packets are checked: type 0 first, then type 1.
                    var qIMsgFOD = ObjComm.objhelper.GetExpectedLastQIMessage(PrePowerQIphase.qIMsgs, MsgType.QiFODStatusPacket, MsgDecodedEnum.FODStatusType, 0);
                    var qIMsgFOD1 = ObjComm.objhelper.GetExpectedLastQIMessage(PrePowerQIphase.qIMsgs, MsgType.QiFODStatusPacket, MsgDecodedEnum.FODStatusType, 1);
                    if (qIMsgFOD != null)
                        qIMsgFODs.Add(qIMsgFOD);
                    if (qIMsgFOD1 != null)
                        qIMsgFODs.Add(qIMsgFOD1);
                    // Every packet writes to the same child results, so the second packet's
                    // outcome is written after the first. The exception is a NAK on the first
                    // packet, which ends the loop.
                    foreach (var qIMsg in qIMsgFODs)
                    {
                        var fodtype = "FOD";
                        var qIParams = new QIProtocolTimeParams();
                        {
                            var fodQFRFtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODStatusType);
                            if (fodQFRFtype != null && fodQFRFtype.DecodedVal == 0)
                            {
                                // The expected Q value is the coil value less 10 percent, passed
                                // through nearestNumberToDouble. For a coil value of 50 this is 45
                                // before that call, and a packet value from 44 to 46 inclusive
                                // passes.
                                var qfvalue = ObjComm.objhelper.nearestNumberToDouble(coilQFValue - (coilQFValue * 10) / 100);
                                fodtype = "FOD/QF";
                                var qLalueVal = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODQLvalue);
                                // If the element is missing, the result is Warning and the
                                // description shows no value.
                                if (qLalueVal == null || qLalueVal.ParamValue < (qfvalue - 1) || qLalueVal.ParamValue > (qfvalue + 1))
                                    subQiTestFODvalues.UpdateTestResult(TestResult.Warning);
                                else
                                    subQiTestFODvalues.UpdateTestResult(TestResult.PASS);
                                subQiTestFODvalues.UpdateTestDesc("Tester set FOD/QF value to " + qLalueVal?.ParamValue.ToString("#0.##"));
                            }
                            else if (fodQFRFtype != null && fodQFRFtype.DecodedVal == 1)
                            {
                                // The expected frequency value is the coil value plus 2 percent.
                                // For 100 this is 102 before nearestNumberToDouble, and a value
                                // from 101 to 103 inclusive passes. A status type other than 0 or
                                // 1 keeps the label "FOD" and leaves the values child untouched.
                                var rfvalue = ObjComm.objhelper.nearestNumberToDouble(coilRFValue + (coilRFValue * 2) / 100);
                                fodtype = "FOD/RF";
                                var qLalueVal = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODQLvalue);
                                if (qLalueVal == null || qLalueVal.ParamValue < (rfvalue - 1) || qLalueVal.ParamValue > (rfvalue + 1))
                                    subQiTestFODvalues.UpdateTestResult(TestResult.Warning);
                                else
                                    subQiTestFODvalues.UpdateTestResult(TestResult.PASS);
                                subQiTestFODvalues.UpdateTestDesc("Tester set FOD/RF value to " + qLalueVal?.ParamValue.ToString("#0.##"));
                            }
                        }
                        // Searches the same pre-power phase for the transmitter's reply to this
                        // packet; null means no reply was seen.
                        var qIResponseNAK = ObjComm.objhelper.GetQImessageResponse(PrePowerQIphase.qIMsgs, qIMsg, MsgDecodedEnum.Type);
                        if (qIResponseNAK != null)
                        {
                            // A NAK is treated as the expected answer and is the only branch that
                            // measures power removal.
                            if (qIResponseNAK.msgType == MsgType.QiDynamicNAKPacket)
                            {
                                subQiTestResultFOD.UpdateTestResult(TestResult.PASS);
                                subQiTestResultFOD.UpdateTestDesc("Received Response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime) + " is " + qIResponseNAK.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTestResultFOD, qIResponseNAK.GlobalPktIndex, qIResponseNAK.dStartTime, qIResponseNAK.dStartTime);
                                // The removal time comes from a Ping phase looked up with the
                                // pre-power phase's index, and from the power signal packet taken
                                // from that phase.
                                QIPhaseControl qIPhaseControlTermination = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PrePowerQIphase.index);
                                var qIMsgLastPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControlTermination, MsgType.QiPowerSignalPacket, 1);
                                if (qIMsgLastPacket != null)
                                {
                                    // The gap runs from the end of the NAK to the start of the
                                    // power signal packet. For a NAK ending at 10.000 and a packet
                                    // starting at 10.004, the gap is 0.004, which is within the
                                    // limit of 5.
                                    var dElapsedTime = qIMsgLastPacket.dStartTime - qIResponseNAK.dStopTime;
                                    if (dElapsedTime <= 5)
                                        subQiTestResultTerminatePower.UpdateTestResult(TestResult.PASS);
                                    else
                                        subQiTestResultTerminatePower.UpdateTestResult(TestResult.FAIL);
                                    subQiTestResultTerminatePower.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(qIMsgLastPacket.dStartTime) + " after receiving NAK Response with Tremoval : " + StaticHelpers.FormatTime(dElapsedTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTestResultTerminatePower, qIResponseNAK.GlobalPktIndex, qIMsgLastPacket.dStartTime, qIResponseNAK.dStopTime);

                                    qITest.AddTest(subQiTestResultTerminatePower, true);
                                    // The gap is stored multiplied by 1000 under a milli prefix,
                                    // so 0.004 is recorded as 4.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Tremoval_MP_1B, qIMsgLastPacket?.dStartTime.ToString(), (dElapsedTime * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                }
                                else
                                {
                                    subQiTestResultTerminatePower.UpdateTestResult(TestResult.Warning);
                                    subQiTestResultTerminatePower.UpdateTestDesc("BSUT unable to remove the power signal");
                                    qITest.AddTest(subQiTestResultTerminatePower, true);
                                }
                                // Leaving the loop after a NAK means a second FOD packet, if there
                                // is one, is never checked.
                                break;
                            }
                            else if (qIResponseNAK.msgType == MsgType.QiDynamicACKPacket)
                            {
                                subQiTestResultFOD.UpdateTestResult(TestResult.PASS);
                                subQiTestResultFOD.UpdateTestDesc("Received Response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime) + " is " + qIResponseNAK.msgType.ToString());
                            }
                            else
                            {
                                // Any reply other than ACK or NAK still fills in the reply child,
                                // but as a Warning.
                                subQiTestResultFOD.UpdateTestResult(TestResult.Warning);
                                subQiTestResultFOD.UpdateTestDesc("Received Response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime) + " is " + qIResponseNAK.msgType.ToString());
                            }
                        }
                        else
                        {
                            subQiTestResultFOD.UpdateTestResult(TestResult.Warning);
                            subQiTestResultFOD.UpdateTestDesc("No response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime));
                        }
                    }
                    // These two children are added even when the phase gave no FOD packet; in that
                    // case they keep the state they were created with.
                    qITest.AddTest(subQiTestResultFOD, true);
                    qITest.AddTest(subQiTestFODvalues, true);
                }
                else
                {
                    // No pre-power phase with an FOD status packet of either type was found, so
                    // only the reply child is added, as a Warning.
                    subQiTestResultFOD.UpdateTestResult(TestResult.Warning);
                    subQiTestResultFOD.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(subQiTestResultFOD, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged, not rethrown, so ValidateTest goes on with the result
                // object as it was left.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds what waitforvalidMsgs waits for: one QiFODStatusPacket element, plus the texts
        /// shown when it has or has not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listofmsgeleements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.QiFODStatusPacket, false, 1, MsgDecodedEnum.Type);
            statusMessageElement.strReceivedExpData = "Tester sent FOD data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send FOD data packet, please adjust the coil";
            listofmsgeleements.Add(statusMessageElement);
            StatusMessage sMsg = new StatusMessage(listofmsgeleements, 1);

            return sMsg;
        }
    }
}

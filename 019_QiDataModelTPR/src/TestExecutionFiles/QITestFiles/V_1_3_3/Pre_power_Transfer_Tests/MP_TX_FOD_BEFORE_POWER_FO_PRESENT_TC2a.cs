/*
 * Runs a pre-power foreign-object detection test on the MP_1B1 coil with a set of received-power
 * offsets, then grades the capture. ExecuteTestcase configures the tester, has the operator
 * position the receiver and object, waits for an FOD status packet and stores one
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest. It picks the pre-power
 * phase holding FOD status packets, compares each packet's value with a figure derived from the
 * coil's Q factor or resonance frequency, and grades the ACK or NAK reply. After a NAK it also
 * times power removal and stores a measurement.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Pre_power_Transfer_Tests
{
    public class MP_TX_FOD_BEFORE_POWER_FO_PRESENT_TC2a : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Only collects messages into qIvalidationhelpers. ValidateTest decides the outcome later
        /// from what is stored here.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // The static flag is cleared even when the test case is not selected, because this
            // line comes before the selection check.
            QIHelper.IsFODTestEnabled = false;
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starting and stopping the service both happen inside the selection check, so an
                // unselected test case never touches the service.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                // This coil type is repeated in ValidateSubTest, where it selects the reference Q
                // factor and frequency, so both places must name the same coil.
                CoilType coilType = CoilType.MP_1B1;
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureResonanse_Freq(false, 2);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true, 10.0);
                string foname = ObjComm.objhelper.GetFONameFor230Popup();
                // The operator moves the receiver in 1 mm steps until negotiation starts. Anything
                // but OK skips the capture and leaves qIvalidationhelpers empty.
                DialogResult dialogResult = FWAppObj.FWHost.ShowMessage("Place TPR#MP1B along with " + foname + " , FOposition = Offset min " + Environment.NewLine + "Change Postion TPR with " + foname + " (FOposition = FOposition + 1mm), until BSUT enters into Negotiation Phase");
                if (dialogResult == DialogResult.OK)
                {
                    // Starts the run for this coil in the MP section before the offsets and coil
                    // action below are applied.
                    ObjComm.StartTestCase_V_1_3(6, coilType, SectionID.eMP, true);
                    // The first list holds three values and the second holds one value for each of
                    // them, so the two lists must stay the same length and in matching order.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int> { 300, 500, 750 }, new List<double> { 0, -1, -1 });
                    ObjComm.HwCoilAction(testCase.TestCaseEnum);
                    // Waits for the single FOD status packet described by AddStatusMsgs; the other
                    // arguments are passed as given.
                    ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // This is the only place a helper is added, giving the entry that ValidateTest
                    // reads at index 0.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetupdatedmsgsforPre_Inpow(), ComplianceSubtestEnum.NONE, coilType));
                }
                // Runs whether or not the operator pressed OK, so the service started above is
                // always stopped.
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            return result;
        }

        /// <summary>
        /// Grades the stored capture. With nothing captured, a Warning is set only if the result is
        /// not already PASS.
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
                // A result that is already PASS is kept, and no rerun hint is added.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return result;
        }

        /// <summary>
        /// Creates child results for the reply to FOD packets, the power-removal timing and the FOD
        /// values, and adds them to qITest as their cases arise. The timing child is added only
        /// after a NAK reply. The reply and values children are added once a pre-power phase is
        /// found. Any exception is logged and the method returns normally.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult subQiTestResultFOD = new QITestResult(testCase.TestDetailsfromSpecVersion._testID +": Verify the Response of FOD packets", 1);
                QITestResult subQiTestResultTerminatePower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify the Timing for Removal of Power signal", 2);
                QITestResult subQiTestFODvalues = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify FOD packets", 3);
                QITestResult subQiTestResultRpower = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate at RP", 4);

                // These MP_1B1 reference values are the base for the expected FOD/QF and FOD/RF
                // figures below.
                double coilQFValue = ObjComm.objhelper.updateCoilQFactor(CoilType.MP_1B1);
                double coilRFValue = ObjComm.objhelper.updateCoilResonenseFreq(CoilType.MP_1B1);
                // A phase with an FOD/RF packet (status type 1) is preferred. A phase with an
                // FOD/QF packet (type 0) is used only if none is found.
                QIPhaseControl PrePowerQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pre_Power, MsgType.QiFODStatusPacket, 1, MsgDecodedEnum.FODStatusType, false);
                if (PrePowerQIphase == null)
                    PrePowerQIphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Pre_Power, MsgType.QiFODStatusPacket, 0, MsgDecodedEnum.FODStatusType, false);
                if (PrePowerQIphase != null)
                {
                    var qIMsgFODs = new List<QIMsg>();
                    // Only the last packet of each status type is kept, so the loop sees at most
                    // two packets: type 0, then type 1.
                    var qIMsgFOD = ObjComm.objhelper.GetExpectedLastQIMessage(PrePowerQIphase.qIMsgs, MsgType.QiFODStatusPacket, MsgDecodedEnum.FODStatusType, 0);
                    var qIMsgFOD1 = ObjComm.objhelper.GetExpectedLastQIMessage(PrePowerQIphase.qIMsgs, MsgType.QiFODStatusPacket, MsgDecodedEnum.FODStatusType, 1);
                    if (qIMsgFOD != null)
                        qIMsgFODs.Add(qIMsgFOD);
                    if (qIMsgFOD1 != null)
                        qIMsgFODs.Add(qIMsgFOD1);
                    // Both packets update the same children in turn, unless a NAK to the first one
                    // ends the loop early.
                    foreach (var qIMsg in qIMsgFODs)
                    {
                        var fodtype = "FOD";
                        var qIParams = new QIProtocolTimeParams();
                        {
                            var fodQFRFtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODStatusType);
                            if (fodQFRFtype != null && fodQFRFtype.DecodedVal == 0)
                            {
                                // The expected value is the coil Q factor minus 10 percent, then
                                // nearestNumberToDouble. A coil Q of 40 gives 36 before that call,
                                // and a packet value from 35 to 37 inclusive passes.
                                var qfvalue = ObjComm.objhelper.nearestNumberToDouble(coilQFValue - (coilQFValue * 10) / 100);
                                fodtype = "FOD/QF";
                                var qLalueVal = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODQLvalue);
                                // If the element is missing, the result is Warning and the
                                // description shows no value.
                                if (qLalueVal == null || qLalueVal.ParamValue < (qfvalue - 1) || qLalueVal.ParamValue > (qfvalue + 1))
                                    subQiTestFODvalues.UpdateTestResult(TestResult.Warning);
                                else
                                    subQiTestFODvalues.UpdateTestResult(TestResult.PASS);
                                subQiTestFODvalues.UpdateTestDesc("Tester set FOD/QF value to "+ qLalueVal?.ParamValue.ToString("#0.##"));
                            }
                            else if (fodQFRFtype != null && fodQFRFtype.DecodedVal == 1)
                            {
                                // The expected value is the coil frequency plus 2 percent. A coil
                                // value of 150 gives 153 before nearestNumberToDouble, accepting
                                // 152 to 154 inclusive. Any other status type keeps the "FOD"
                                // label and leaves the values child unchanged.
                                var rfvalue = ObjComm.objhelper.nearestNumberToDouble(coilRFValue + (coilRFValue * 2) / 100);
                                fodtype = "FOD/RF";
                                var qLalueVal = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.FODQLvalue);
                                if (qLalueVal == null || qLalueVal.ParamValue < (rfvalue -1) || qLalueVal.ParamValue > (rfvalue +1))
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
                            // Only a NAK leads on to the power-removal timing, because the power
                            // signal is expected to stop after it.
                            if (qIResponseNAK.msgType == MsgType.QiDynamicNAKPacket)
                            {
                                subQiTestResultFOD.UpdateTestResult(TestResult.PASS);
                                subQiTestResultFOD.UpdateTestDesc("Received Response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime) + " is " + qIResponseNAK.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTestResultFOD, qIResponseNAK.GlobalPktIndex, qIResponseNAK.dStartTime, qIResponseNAK.dStartTime);
                                // The power signal packet that marks removal is taken from a Ping
                                // phase found with the pre-power phase's index.
                                QIPhaseControl qIPhaseControlTermination = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, PrePowerQIphase.index);
                                var qIMsgLastPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControlTermination, MsgType.QiPowerSignalPacket, 1);
                                if (qIMsgLastPacket != null)
                                {
                                    {
                                        // The gap runs from the end of the NAK to the start of the
                                        // power signal packet. A NAK ending at 2.000 and a packet
                                        // starting at 2.003 give 0.003, within the limit of 5.
                                        var dElapsedTime = qIMsgLastPacket.dStartTime - qIResponseNAK.dStopTime;
                                        if (dElapsedTime <= 5)
                                            subQiTestResultTerminatePower.UpdateTestResult(TestResult.PASS);
                                        else
                                            subQiTestResultTerminatePower.UpdateTestResult(TestResult.FAIL);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(subQiTestResultTerminatePower, qIResponseNAK.GlobalPktIndex, qIMsgLastPacket.dStartTime, qIResponseNAK.dStopTime);
                                        subQiTestResultTerminatePower.UpdateTestDesc("BSUT removed the power signal at " + StaticHelpers.FormatTime(qIMsgLastPacket.dStartTime) + " after receiving NAK Response with Tremoval as " + StaticHelpers.FormatTime(dElapsedTime));
                                        qITest.AddTest(subQiTestResultTerminatePower, true);
                                        // The gap is stored times 1000 with a milli prefix, so
                                        // 0.003 becomes 3, filed under Tremoval_MP_1B.
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Tremoval_MP_1B, qIMsgLastPacket?.dStartTime.ToString(), (dElapsedTime * 1000), Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                                    }
                                }
                                else
                                {
                                    subQiTestResultTerminatePower.UpdateTestResult(TestResult.Warning);
                                    subQiTestResultTerminatePower.UpdateTestDesc("BSUT unable to remove the power signal");
                                    qITest.AddTest(subQiTestResultTerminatePower, true);
                                }
                                // Ending the loop here means a later FOD packet gets no reply
                                // check and no value check.
                                break;
                            }
                            else if (qIResponseNAK.msgType == MsgType.QiDynamicACKPacket)
                            {
                                subQiTestResultFOD.UpdateTestResult(TestResult.PASS);
                                subQiTestResultFOD.UpdateTestDesc("Received Response for " + fodtype + " packet at " + StaticHelpers.FormatTime(qIMsg.dStartTime) + " is " + qIResponseNAK.msgType.ToString());
                            }
                            else
                            {
                                // A reply of any other type is still reported, but as a Warning.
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
                    // Added even when no packet was looped over; the children then keep the state
                    // they were created with.
                    qITest.AddTest(subQiTestResultFOD, true);
                    qITest.AddTest(subQiTestFODvalues, true);
                }
                else
                {
                    // No pre-power phase held an FOD status packet of either type, so only the
                    // reply child is added, as a Warning.
                    subQiTestResultFOD.UpdateTestResult(TestResult.Warning);
                    subQiTestResultFOD.UpdateTestDesc("BSUT could not able to enter into Negotiation Phase with FOD packets, Verify the setup and rerun");
                    qITest.AddTest(subQiTestResultFOD, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so ValidateTest continues with whatever
                // results were already recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "-> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Describes what waitforvalidMsgs must see: one QiFODStatusPacket, plus the texts shown
        /// when it has or has not yet arrived.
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

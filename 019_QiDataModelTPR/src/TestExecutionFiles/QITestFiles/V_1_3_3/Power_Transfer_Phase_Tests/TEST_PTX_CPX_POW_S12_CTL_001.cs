/*
 * Runs one power-transfer test on the TPR_CT4 coil and then grades the captured packets.
 * ExecuteTestcase opens the service, switches the resistive load on, and asks the operator to
 * place the receiver. It then waits for the two status conditions built by AddStatusMsgs and
 * stores the captured messages as one QIvalidationhelper. The load is switched off and the service
 * stopped whether or not the test was selected. ValidateTest depends on that stored helper.
 * ValidateSubTest finds the Power Transfer phase carrying a CE packet with command -60, keeps only
 * the packets after the regulation point, and records results for the phase, the CE/-60 count and
 * up to five voltage pairs, each pair spanning two consecutive packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;
using Newtonsoft.Json;
using JSONMapperEngine;
using TelroTra;
using TelroTraTPR;
using TelbeTix;
using QiDataResultsModel;
using System.Collections.Concurrent;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Purpose: To Verify that the BSUT makes an autonomous transition from the Power Transfer Phase.
    /// Response to requests extracted from “TTP_EPP_TPR_TestPackage_V1.3.3_JSON_20240426101300.json”.
    /// Serial No.	:	164
    ///</summary>

    ///<remarks>
    ///    Workflow = START
    ///    Workflow = USERMESSAGE|ACTION|PLACE COIL APART
    ///    Workflow = USERMESSAGE|MESSAGE|ENSURE BSUT IS IN "CHARGING" STATE BEFORE PROCEEDING.
    ///    Workflow = USERMESSAGE|CONFIRMATION|Ensure BSUT is in “Charging” state before proceeding

    ///    Workflow = MESSAGE|Establish Comn & Power Transfer Phase with BSUT.
    ///    Workflow = SETCOILASIDE
    ///    Workflow = INCREASEDEVPOWERCTRLERRORTO|10
    ///    Workflow = VALIDATION|Verify Power Transfer Phase;Verify CE|-60 Packets has been sent.

    ///    Workflow = VALIDATION|Verify Measure Voltage Uro1;Measure Voltage Vro1;Verify the Voltage difference Uro1 - Vro1
    ///    Workflow = VALIDATION|Measure Voltage Uro2;Measure Voltage Vro2;Verify the Voltage difference Uro2 - Vro2
    ///    Workflow = VALIDATION|Measure Voltage Uro3;Measure Voltage Vro3;Verify the Voltage difference Uro3 - Vro3
    ///    Workflow = VALIDATION|Measure Voltage Uro4;Measure Voltage Vro4;Verify the Voltage difference Uro4 - Vro4
    ///    Workflow = VALIDATION|Measure Voltage Uro5;Measure Voltage Vro5;Verify the Voltage difference Uro5 - Vro5

    ///    Workflow = USERMESSAGE|ACTION|PLACE COIL BACK INTO POSITION
    ///    Workflow = END
    ///</remarks>

    ///<seealso cref="Power Transfer Phase"/>
    ///<seealso cref="ValidateTest"/>

    class TEST_PTX_CPX_POW_S12_CTL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Return value is the local flag declared below; all the captured data reaches
        /// ValidateTest through qIvalidationhelpers instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isMessageSent = false;

            // Opens the service for this test id; Stop_Service at the end of the method is reached
            // on both the selected and unselected paths, so the two calls stay paired.
            ObjComm.Start_Service(testCase.TestId, null, false, 10);
            // Only a selected test drives the hardware and captures messages; an unselected one
            // adds no helper, which ValidateTest then reports as inconclusive.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selCoilType = CoilType.TPR_CT4;
                ObjComm.StartTestCase_V_1_3(20, selCoilType);
                // Switched on here and switched off again after the if block, so the load does not
                // stay on once the method returns.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                //Reset source voltage
                ObjComm.Pol_UserInteractions(TestAction.ApplySourceVTGDefault, CoilType.TPR_CT4);
                // The operator places the receiver on the primary coil before any waiting starts,
                // so capture covers the moment communication is established.
                ObjComm.Pol_UserInteractions(TestAction.PlacePrimRX, selCoilType, true, true);
                // Waits on the conditions from AddStatusMsgs, first the connection and then a
                // CE/-60 packet, passing the current firmware message update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshot of the messages captured so far; ValidateTest only ever reads the first
                // entry of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, selCoilType));
            }
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false); ;
            ObjComm.Stop_Service(testCase.TestId);

            return isMessageSent;
        }
        public override bool ValidateTest()
        {
            bool isValidated = false;

            // An empty list means no capture took place, so no sub-checks run and the overall
            // result is INCONCLUSIVE with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result, which the AddTest calls inside ValidateSubTest
                // may have changed, passing -1 as the other calls do.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult, -1);
            }
            else
            { 
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return isValidated;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool isValidated = false;
            try
            {

                // Both top-level results are built up front; qITest1 is added on every path, while
                // qITest2 is added only once the phase and the regulation point are found.
                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", (int)TestcaseDisplayPriority.HIGH);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CE/-60 Packets", (int)TestcaseDisplayPriority.MEDIUM);

                // A null result means no Power Transfer phase with a Control_Error packet whose
                // decoded Command is -60; that case ends in the last else branch.
                QIPhaseControl PTqIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.Command);

                if (PTqIPhaseControl != null)
                {
                    // Looks up the firmware assertion for 3.5; without it the phase check is
                    // INCONCLUSIVE and no CE or voltage results are recorded.
                    var asr35R = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5);
                    //Get Correct Data based on V Reg Msg FB+ Packet found or not.
                    List<QIMsg> powerTransferqiMsgs = PTqIPhaseControl.qIMsgs;
                    if (asr35R != null)
                    {
                        // The first AverageFilteredVRECT assertion that starts strictly after the
                        // 3.5 assertion marks the regulation point used to trim the packet list.
                        AssersionMsg VoltageRegulationAfter35R = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AverageFilteredVRECT && x.dStartTime > asr35R.dStartTime);
                        if (VoltageRegulationAfter35R != null)
                        {
                            // Keeps packets starting strictly after the regulation point; a packet
                            // starting at exactly that time is excluded.
                            powerTransferqiMsgs = PTqIPhaseControl.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter35R.dStartTime);
                            qITest1.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qITest1, true);

                            // Counts -60 CE packets in the trimmed list, passing the phase's first
                            // message index and 5; fewer than five gives INCONCLUSIVE rather than
                            // FAIL, e.g. 3 found reports "Tester sent 3 CE packets with -60 value"
                            // as INCONCLUSIVE.
                            List<QIMsg> CEMsgswithExpectedValues = ObjComm.objhelper.GetCEMsgswithExpectedValues(powerTransferqiMsgs, PTqIPhaseControl.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
                            if (CEMsgswithExpectedValues.Count >= 5)
                                qITest2.UpdateTestResult(TestResult.PASS);
                            else
                                qITest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest2.UpdateTestDesc("Tester sent " + CEMsgswithExpectedValues.Count + " CE packets with -60 value", -1);
                            // The guard keeps First() from throwing when no -60 packet was found;
                            // the first match supplies the index and timing for the CE result.
                            if (CEMsgswithExpectedValues.Count > 0)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, CEMsgswithExpectedValues.First().GlobalPktIndex, CEMsgswithExpectedValues.First().dStartTime, CEMsgswithExpectedValues.First().dStopTime);
                            qITest.AddTest(qITest2, true);

                            QITestResult qITestRes01 = null;
                            QITestResult qITest3 = null;
                            QITestResult qiTestResultVdiff = null;
                            // Numbers the voltage pairs 1 to 5 and stops the scan once five pairs
                            // are recorded.
                            int CECounter = 0;
                            // Stops one short of the end because each pair reads the next packet's
                            // start time at i + 1; a -60 packet that is last in the list gets no
                            // pair.
                            for (int i = 0; i < powerTransferqiMsgs.Count - 1; i++)
                            {
                                if (CECounter == 5)  //for Log purpose only 5 value is checked
                                    break;
                                // Packets whose decoded Command is not -60, or that have no
                                // Command element, are skipped without advancing the counter.
                                QIMsgElement CEEXpectMsg = ObjComm.objhelper.GetQIdecodedElement(powerTransferqiMsgs[i].iMsgElements, MsgDecodedEnum.Command);
                                if (CEEXpectMsg != null && CEEXpectMsg.DecodedVal == -60)
                                {
                                    CECounter++;
                                    qITestRes01 = new QITestResult(string.Format("{0} : Measure Voltage Uro{1}", testCase.TestDetailsfromSpecVersion._testID, CECounter), (int)TestcaseDisplayPriority.LOW);
                                    qITest3 = new QITestResult(string.Format("{0}: Measure Voltage Vro{1}", testCase.TestDetailsfromSpecVersion._testID, CECounter), (int)TestcaseDisplayPriority.HIGH);
                                    qiTestResultVdiff = new QITestResult(string.Format("{0} : Verify the Voltage difference Uro{1} - Vro{2}", testCase.TestDetailsfromSpecVersion._testID, CECounter, CECounter), (int)TestcaseDisplayPriority.MEDIUM);
                                    // Uro is averaged 0.0265 after this packet stops and Vro 0.010
                                    // before the next packet starts, so the pair spans the gap
                                    // between two consecutive packets.
                                    double VrecAvgValuePrev = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.DataSetMeasurands.TPR_IVCurrentLimitOnApp_P1, powerTransferqiMsgs[i].dStopTime + 0.0265, .0001);
                                    double VrectAvgValueCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.DataSetMeasurands.TPR_IVCurrentLimitOnApp_P1, powerTransferqiMsgs[i + 1].dStartTime - 0.010, .0001);
                                    string CETime_VrectAvgValuePrev = StaticHelpers.FormatVolt(VrecAvgValuePrev, Units.U_);
                                    string CETime_VrectAvgValueCurr = StaticHelpers.FormatVolt(VrectAvgValueCurr, Units.U_);
                                    // The Uro and Vro results always pass; they only carry the
                                    // measured values, and the verdict comes from the difference
                                    // check below.
                                    qITestRes01.UpdateTestResult(TestResult.PASS);
                                    qITest3.UpdateTestResult(TestResult.PASS);
                                    qITestRes01.UpdateTestDesc(string.Format("Measured Uro{0} is ", CECounter) + CETime_VrectAvgValuePrev + " at " + StaticHelpers.FormatTime(powerTransferqiMsgs[i].dStopTime + 0.0265), -1);
                                    qITest3.UpdateTestDesc(string.Format("Measured Vro{0} is ", CECounter) + CETime_VrectAvgValueCurr + " at " + StaticHelpers.FormatTime(powerTransferqiMsgs[i + 1].dStartTime - 0.010), -1);
                                    // Each reading is mapped to the current packet's index, with a
                                    // 0.001 span beginning at the sample time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, powerTransferqiMsgs[i].GlobalPktIndex, powerTransferqiMsgs[i + 1].dStartTime - 0.010, powerTransferqiMsgs[i + 1].dStartTime - 0.010 + 0.001);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRes01, powerTransferqiMsgs[i].GlobalPktIndex, powerTransferqiMsgs[i].dStopTime + 0.0265, powerTransferqiMsgs[i].dStopTime + 0.0265 + 0.001);

                                    // Both values are rounded to three places first: Uro 5.1234
                                    // becomes 5.123 and Vro 5.0004 becomes 5.000, giving 0.123,
                                    // which is above 0.1 and fails; exactly 0.1 passes.
                                    double VoltDifference = Math.Abs(Math.Round(VrecAvgValuePrev, 3) - Math.Round(VrectAvgValueCurr, 3));
                                    if (VoltDifference > 0.1)
                                        qiTestResultVdiff.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qiTestResultVdiff.UpdateTestResult(TestResult.PASS);

                                    // The difference is scaled by 1000 and shown with Units.MU_.
                                    qiTestResultVdiff.UpdateTestDesc(string.Format("Measured Voltage difference Uro{0} - Vro{1} is ", CECounter, CECounter) + StaticHelpers.FormatVolt((VoltDifference * 1000), Units.MU_), -1);

                                    // Results are added in the order Vro, Uro, then the
                                    // difference.
                                    qITest.AddTest(qITest3, true);
                                    qITest.AddTest(qITestRes01, true);
                                    qITest.AddTest(qiTestResultVdiff, true);

                                    // Stores Uro and the difference, each scaled by 1000 with the
                                    // Milli prefix; both timestamps are offsets from the current
                                    // packet's start time.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vrectpriorto, (powerTransferqiMsgs[i].dStartTime - 0.010).ToString(), (VrecAvgValuePrev * 1000), Measurement_Unit.U_, Measurement_Unit_Prefix.Milli));
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltageChangeAmount_Uro1_Vro1, (powerTransferqiMsgs[i].dStartTime + 0.0995).ToString(), (VoltDifference * 1000), Measurement_Unit.U_, Measurement_Unit_Prefix.Milli));
                                }
                            }

                        }
                        else
                        {
                            // The 3.5 assertion was found but no AverageFilteredVRECT assertion
                            // follows it, so no packets are graded.
                            qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qITest1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                            qITest.AddTest(qITest1, true);
                        }
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest1.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                        qITest.AddTest(qITest1, true);
                    }
                }
                else
                {
                    qITest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EnableLogging, "" + testCase.TestId + "--> ValidateTest()" + ex); }
            return isValidated;
        }

        /// <summary>
        /// Builds the conditions waitforvalidMsgs checks during capture, each with the text shown
        /// when the condition is met or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessage = new List<StatusMessageElement>();

            // The first condition is met by a Control_Error packet, judged on its decoded
            // ConnectionState.
            StatusMessageElement statusmessageEle = new StatusMessageElement((int)MsgType.Control_Error, false, 1, (int)MsgDecodedEnum.ConnectionState);
            statusmessageEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusmessageEle.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmessage.Add(statusmessageEle);

            // The second condition also uses Control_Error but requires a decoded Command of -60,
            // the value ValidateSubTest later searches for.
            StatusMessageElement statusmessageEle1 = new StatusMessageElement((int)MsgType.Control_Error, false, 2, (int)MsgDecodedEnum.Command, -60);
            statusmessageEle1.strReceivedExpData = "Tester sent CE/-60 data packet.";
            statusmessageEle1.strNotreceivedExpData = "Tester yet to send CE/-60 data packet, please adjust the coil!";
            statusmessage.Add(statusmessageEle1);

            return new StatusMessage(statusmessage, 2);
        }
    }
}

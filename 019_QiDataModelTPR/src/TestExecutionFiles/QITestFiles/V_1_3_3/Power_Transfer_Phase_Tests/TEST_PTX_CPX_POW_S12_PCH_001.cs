/*
 * Runs one power-transfer test on the TPR_CT4 coil and then grades the captured packets.
 * ExecuteTestcase opens the service, switches the resistive load on, asks the operator to place
 * the receiver, waits for the status conditions from AddStatusMsgs and stores the capture as one
 * QIvalidationhelper. The load is switched off and the service stopped on both the selected and
 * unselected paths. ValidateTest depends on that helper. ValidateSubTest finds the Power Transfer
 * phase with a CE packet of command -60, trims the packets to those after the regulation point,
 * and records results for the phase, the CE/-60 count and up to five voltage pairs, each taken
 * around a single packet.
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
using System.Collections.Concurrent;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Purpose: To Verify that the BSUT makes an autonomous transition from the Power Transfer Phase.
    /// Response to requests extracted from “TTP_EPP_TPR_TestPackage_V1.3.3_JSON_20240426101300.json”.
    /// Serial No.	:	223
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

    class TEST_PTX_CPX_POW_S12_PCH_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Return value is the local flag declared below; the captured data reaches ValidateTest
        /// through qIvalidationhelpers instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isMessageSent = false;

            // Opens the service for this test id; the Stop_Service call at the end runs on every
            // path, so the pair stays matched.
            ObjComm.Start_Service(testCase.TestId,null,false, 223);

            // Only a selected test captures messages; an unselected one adds no helper here, which
            // ValidateTest reports as inconclusive.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selCoilType = CoilType.TPR_CT4;
                ObjComm.StartTestCase_V_1_3(21, selCoilType);
                // Switched on before the coil is placed and switched off after the if block, so
                // the load does not stay on once the method returns.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                //Reset source voltage
                ObjComm.Pol_UserInteractions(TestAction.ApplySourceVTGDefault, CoilType.TPR_CT4);
                ObjComm.Pol_UserInteractions(TestAction.PlacePrimRX, selCoilType, true, true);
                // Waits for a connection and then a CE/-60 packet, as listed by AddStatusMsgs,
                // starting from the current firmware message update count.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only the first helper in this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, selCoilType));
            }
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false); ;
            ObjComm.Stop_Service(testCase.TestId);

            return isMessageSent;
        }
        public override bool ValidateTest()
        {
            bool isValidated = false;

            // With no helper there is nothing to grade, so the result is INCONCLUSIVE with a hint
            // to check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                isValidated = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the child results were added by
                // ValidateSubTest.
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

                QITestResult qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", (int)TestcaseDisplayPriority.HIGH);
                QITestResult qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify CE/-60 Packets", (int)TestcaseDisplayPriority.MEDIUM);

                // Null means no Power Transfer phase contains a Control_Error packet whose decoded
                // Command is -60; that case is handled in the last else branch.
                QIPhaseControl PTqIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.Command);

                if (PTqIPhaseControl != null)
                {
                    // Without the 3.5 assertion the phase check is INCONCLUSIVE and no CE or
                    // voltage results are added.
                    var asr35R = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5);
                    //Get Correct Data based on V Reg Msg FB+ Packet found or not.
                    List<QIMsg> powerTransferqiMsgs = PTqIPhaseControl.qIMsgs;
                    if (asr35R != null)
                    {
                        // The regulation point is the first AverageFilteredVRECT assertion
                        // starting strictly after the 3.5 assertion.
                        AssersionMsg VoltageRegulationAfter35R = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.AverageFilteredVRECT && x.dStartTime > asr35R.dStartTime);
                        if (VoltageRegulationAfter35R != null)
                        {
                            // Only packets starting strictly after the regulation point are graded
                            // from here on.
                            powerTransferqiMsgs = PTqIPhaseControl.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter35R.dStartTime);
                            qITest1.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qITest1, true);

                            // Counts -60 CE packets after the regulation point; five or more pass,
                            // and fewer, including none, give INCONCLUSIVE rather than FAIL.
                            List<QIMsg> CEMsgswithExpectedValues = ObjComm.objhelper.GetCEMsgswithExpectedValues(powerTransferqiMsgs, PTqIPhaseControl.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
                            if (CEMsgswithExpectedValues.Count >= 5)
                                qITest2.UpdateTestResult(TestResult.PASS);
                            else
                                qITest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            // Guards First(), which would throw on an empty list; the first match
                            // supplies the index and timing for the CE result.
                            if (CEMsgswithExpectedValues.Count > 0)
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest2, CEMsgswithExpectedValues.First().GlobalPktIndex, CEMsgswithExpectedValues.First().dStartTime, CEMsgswithExpectedValues.First().dStopTime);
                            qITest2.UpdateTestDesc("Tester sent " + CEMsgswithExpectedValues.Count + " CE packets with -60 value", -1);
                            qITest.AddTest(qITest2, true);

                            QITestResult qITestRes01 = null;
                            QITestResult qITest3 = null;
                            QITestResult qiTestResultVdiff = null;
                            // Numbers the pairs 1 to 5; the loop breaks once the fifth pair is
                            // recorded.
                            int CECounter = 0;
                            // Runs over the whole list, since both readings of a pair come from
                            // the same packet and no later packet is read.
                            for (int i = 0; i < powerTransferqiMsgs.Count; i++)
                            {
                                if (CECounter == 5)  //for Log purpose only 5 value is checked
                                    break;
                                QIMsgElement CEEXpectMsg = ObjComm.objhelper.GetQIdecodedElement(powerTransferqiMsgs[i].iMsgElements, MsgDecodedEnum.Command);
                                // Only packets whose decoded Command is -60 produce a pair; a
                                // missing Command element is skipped.
                                if (CEEXpectMsg != null && CEEXpectMsg.DecodedVal == -60)
                                {
                                    CECounter++;
                                    qITestRes01 = new QITestResult(string.Format("{0} : Measure Voltage Uro{1}", testCase.TestDetailsfromSpecVersion._testID, CECounter), (int)TestcaseDisplayPriority.LOW);
                                    qITest3 = new QITestResult(string.Format("{0} : Measure Voltage Vro{1}", testCase.TestDetailsfromSpecVersion._testID, CECounter), (int)TestcaseDisplayPriority.HIGH);
                                    qiTestResultVdiff = new QITestResult(string.Format("{0} : Verify the Voltage difference Uro{1} - Vro{2}", testCase.TestDetailsfromSpecVersion._testID, CECounter, CECounter), (int)TestcaseDisplayPriority.MEDIUM);
                                    // Uro is averaged 0.010 before this packet starts and Vro
                                    // 0.0045 after it stops, so each pair brackets one -60 packet.
                                    double VrecAvgValuePrev = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.DataSetMeasurands.TPR_IVCurrentLimitOnApp_P1, powerTransferqiMsgs[i].dStartTime -0.010, .0001);
                                    double VrectAvgValueCurr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppFrameWork.DataSetMeasurands.TPR_IVCurrentLimitOnApp_P1, powerTransferqiMsgs[i].dStopTime + 0.0045, .0001);
                                    string CETime_VrectAvgValuePrev = StaticHelpers.FormatVolt(VrecAvgValuePrev, Units.U_);
                                    string CETime_VrectAvgValueCurr = StaticHelpers.FormatVolt(VrectAvgValueCurr, Units.U_);
                                    // The Uro and Vro results always pass and just carry the
                                    // readings; the difference check below decides FAIL.
                                    qITestRes01.UpdateTestResult(TestResult.PASS);
                                    qITest3.UpdateTestResult(TestResult.PASS);
                                    qITestRes01.UpdateTestDesc(string.Format("Measured Uro{0} is ", CECounter) + CETime_VrectAvgValuePrev + " at " + StaticHelpers.FormatTime(powerTransferqiMsgs[i].dStartTime -0.010), -1);
                                    qITest3.UpdateTestDesc(string.Format("Measured Vro{0} is ", CECounter) + CETime_VrectAvgValueCurr + " at " + StaticHelpers.FormatTime(powerTransferqiMsgs[i].dStopTime + 0.0045), -1);
                                    // Each reading is mapped to this packet's index, with a 0.001
                                    // span beginning at its sample time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, powerTransferqiMsgs[i].GlobalPktIndex, powerTransferqiMsgs[i].dStopTime + 0.0045, powerTransferqiMsgs[i].dStopTime + 0.0045 + 0.001);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestRes01, powerTransferqiMsgs[i].GlobalPktIndex, powerTransferqiMsgs[i].dStartTime - 0.010, powerTransferqiMsgs[i].dStartTime - 0.010 + 0.001);
                                    // Stores Uro scaled by 1000 with the Milli prefix, stamped at
                                    // the same time it was sampled.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vrectpriorto, (powerTransferqiMsgs[i].dStartTime - 0.010).ToString(), (VrecAvgValuePrev * 1000), Measurement_Unit.U_, Measurement_Unit_Prefix.Milli));

                                    // Rounding to three places comes first: Uro 4.9996 becomes
                                    // 5.000 and Vro 4.9512 becomes 4.951, giving 0.049, which is
                                    // at most 0.1 and passes.
                                    double VoltDifference = Math.Abs(Math.Round(VrecAvgValuePrev, 3) - Math.Round(VrectAvgValueCurr, 3));
                                    if (VoltDifference > 0.1)
                                        qiTestResultVdiff.UpdateTestResult(TestResult.FAIL);
                                    else
                                        qiTestResultVdiff.UpdateTestResult(TestResult.PASS);

                                    // The difference is shown scaled by 1000 with Units.MU_.
                                    qiTestResultVdiff.UpdateTestDesc(string.Format("Measured Voltage difference Uro{0} - Vro{1} is ", CECounter, CECounter) + StaticHelpers.FormatVolt((VoltDifference * 1000), Units.MU_), -1);

                                    // Results are added in the order Uro, Vro, then the
                                    // difference.
                                    qITest.AddTest(qITestRes01, true);
                                    qITest.AddTest(qITest3, true);
                                    qITest.AddTest(qiTestResultVdiff, true);

                                    // The difference is stored scaled by 1000, stamped 0.0995
                                    // after this packet's start time.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltageChangeAmount_Uro1_Vro1, (powerTransferqiMsgs[i].dStartTime + 0.0995).ToString(), (VoltDifference * 1000), Measurement_Unit.U_, Measurement_Unit_Prefix.Milli));
                                }
                            }

                        }
                        else
                        {
                            // The 3.5 assertion exists but no AverageFilteredVRECT assertion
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
        /// Builds the two conditions waitforvalidMsgs checks during capture, each with texts for
        /// when it is met and when it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessage = new List<StatusMessageElement>();

            // Met by a Control_Error packet, judged on its decoded ConnectionState.
            StatusMessageElement statusmessageEle = new StatusMessageElement((int)MsgType.Control_Error, false, 1, (int)MsgDecodedEnum.ConnectionState);
            statusmessageEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusmessageEle.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmessage.Add(statusmessageEle);

            // Met only by a Control_Error packet whose decoded Command is -60, the value
            // ValidateSubTest searches for.
            StatusMessageElement statusmessageEle1 = new StatusMessageElement((int)MsgType.Control_Error, false, 2, (int)MsgDecodedEnum.Command, -60);
            statusmessageEle1.strReceivedExpData = "Tester sent CE/-60 data packet.";
            statusmessageEle1.strNotreceivedExpData = "Tester yet to send CE/-60 data packet, please adjust the coil!";
            statusmessage.Add(statusmessageEle1);

            return new StatusMessage(statusmessage, 2);
        }
    }

}

/*
 * Runs one connected-load power-transfer test on the eight-pin max coil and then grades the
 * captured traffic. ExecuteTestcase sets up the tester and starts test case 24. It guides the
 * operator through both coil placements, waits until Qi communication is seen, and stores the
 * captured messages as one validation helper. ValidateTest gives that helper to ValidateSubTest,
 * which checks four things in order: the power-transfer phase, the 8.7 ohm load step, at least 40
 * CE packets of -1, 0 or 1, and rectified voltage staying at or below 7.5 V after a control-error
 * assertion. Each check adds a numbered sub-result, and later checks depend on earlier ones.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class TEST_PTX_PDX_EP5_MAX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return true; }
        public override bool ExecuteTestcase()
        {
            // Res is never set, so the method returns false; captured data reaches ValidateTest
            // through qIvalidationhelpers.
            bool Res = false;

            // Paired with Stop_Service at the end, which runs even when the case is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 10w or more rated external power.");

                // This value is used for starting the case, the second operator prompt and the
                // helper; CoilSelection is given the same value directly.
                CoilType coil = CoilType.MAX_COIL_EIGHTPIN;

                // The tester is reset before the coil is chosen and the slow CE increment mode is
                // enabled; the mode is disabled again once the block ends.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MAX_COIL_EIGHTPIN, true, true);
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);

                // Starts test case 24 with fixed arguments for this case, including
                // QISpecVersion.V_1_2_1.
                ObjComm.StartTestCase_V_1_3(24, coil, SectionID._15, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_2_1);
                // The primary coil is prompted first and the eight-pin max coil second, both
                // before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Min_Coil_Pronto, CoilType.PRIMARY, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Max_Coil_Pronto, coil, true, true, false);
                // Waits for the single status element from AddStatusMsgs, bounded by the 10-minute
                // delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Added however the wait ended; ValidateTest uses only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coil));
            }

            // Runs for unselected cases too, so the increment mode is switched off each time this
            // method returns.
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Res;
        }
        public override bool ValidateTest()
        {
            bool Res = false;
            // When nothing was captured, an equipment error is set unless the result is already
            // SKIPPED; a skipped case keeps its result and description.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the sub-results were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.EquipmentError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return Res;
        }

        /// <summary>
        /// Adds up to four sub-results to qITest, each gated on the previous check finding its
        /// data. Exceptions are logged and leave the sub-results added so far in place.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool Result = false;
            try
            {
                QiDataResultsModel.QITestResult qISubTest = new($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power transfer Phase", 1);
                QiDataResultsModel.QITestResult pTx_Task1 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Step to Target Load Power", 2);
                QiDataResultsModel.QITestResult pTx_Task2 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Verify CE packets", 3);
                QiDataResultsModel.QITestResult pTx_Task3 = new($"{testCase.TestDetailsfromSpecVersion._testID} : Monitor Load Voltage", 4);
                // Null here means no power-transfer phase under the 8.7 ohm load was found, and
                // only the first sub-result is added, as an equipment error.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Power_transfer_Phase, 0, 70, 8.7);

                if (qIPhase != null)
                {
                    qISubTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qISubTest, true);

                    // Limits the load search to assertions starting after the phase's first
                    // message.
                    List<AssersionMsg> assersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => (x.dStartTime) > (qIPhase.qIMsgs.First().dStartTime));

                    // Looks for the 8.7 ohm step-load assertion; without it, the CE and voltage
                    // tasks are never added.
                    AssersionMsg? SetLoadModMessage = ObjComm.objhelper.GetloadMessage(assersionMsgs, 8.7, EloadMode.Step1TO1ohms, -1);
                    if (SetLoadModMessage != null)
                    {
                        double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, SetLoadModMessage.dStartTime, 0.001);
                        double voltageAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, SetLoadModMessage.dStartTime, 0.001);
                        pTx_Task1.UpdateTestResult(TestResult.PASS);
                        pTx_Task1.UpdateTestDesc($"TPR_1F Switched its load to 8.7ohms at {SetLoadModMessage.dStartTime.FormatTime(Units.New_Sample)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(pTx_Task1, SetLoadModMessage.GlobalPktIndex, SetLoadModMessage.dStartTime, SetLoadModMessage.dStopTime);
                        qITest.AddTest(pTx_Task1, true);

                        // The CE search starts at the phase's first message index, so packets
                        // before the load step also count. For example, 40 qualifying packets
                        // anywhere in the phase pass, and 39 give an equipment error.
                        List<QIMsg>? CEMsgsWithExpectedValues = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, qIPhase.qIMsgs.First().iMsgInd, new List<int> { -1, 0, 1 }, 40);

                        if (CEMsgsWithExpectedValues.Count >= 40)
                        {
                            pTx_Task2.UpdateTestResult(TestResult.PASS);
                            pTx_Task2.UpdateTestDesc("Tester sent 40 CE packets containing -1,0,1");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(pTx_Task2, CEMsgsWithExpectedValues.First().GlobalPktIndex, CEMsgsWithExpectedValues.First().dStartTime, CEMsgsWithExpectedValues.Last().dStopTime);
                        }
                        else
                        {
                            pTx_Task2.UpdateTestResult(TestResult.EquipmentError);
                            pTx_Task2.UpdateTestDesc("Tester unable to send atleast 40 CE packets containing -1,0,1");
                        }
                        qITest.AddTest(pTx_Task2, true);

                        double startVolt = 0.0;
                        // Takes the first control-error assertion starting strictly inside the
                        // phase. Without one, the voltage task is an equipment error.
                        AssersionMsg? CeInRange = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Control_Error && x.dStartTime < qIPhase.qIMsgs.Last().dStartTime && x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        if (CeInRange != null)
                        {
                            // A phase ending within 120 of that CE sets an equipment error, which
                            // the Pass branch below leaves in place.
                            if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 120)
                            {
                                pTx_Task3.UpdateTestResult(TestResult.EquipmentError);
                                pTx_Task3.UpdateTestDesc($"BSUT detached while regulating voltage in final step");
                            }

                            // Only Qi messages starting after that CE are checked.
                            List<QIMsg> CheckLessThan7Dot5 = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.msg_Qi && x.dStartTime > CeInRange.dStartTime);
                            foreach (var item in CheckLessThan7Dot5)
                            {
                                // Samples rectified voltage 0.1 after each packet stops, with 0.01
                                // as the averaging argument. A stop at 20.0 is read at 20.1; 7.51
                                // V fails, while 7.5 V passes.
                                startVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, item.dStopTime + 0.1, 0.01);
                                if (startVolt > 7.5)
                                {
                                    pTx_Task3.UpdateTestDesc($"BSUT exceeded 7.5V measured Vr is {startVolt.ToString("0.0000")}V at {(item.dStopTime + 0.1).FormatTime(Units.New_Sample)}");
                                    pTx_Task3.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(pTx_Task3, item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                    // Records the packet's stop time rather than the sampled time;
                                    // the loop ends at the first voltage above 7.5 V.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MeasurementType_ExceedTheShutdown, item?.dStopTime.ToString(), startVolt, Measurement_Unit.Volt));
                                    break;
                                }
                            }
                            // Without a Fail or an early detach the task passes; an empty Qi list
                            // records 0.0 V with an empty time.
                            if (pTx_Task3.TestResult != TestResult.FAIL && pTx_Task3.TestResult != TestResult.EquipmentError)
                            {
                                pTx_Task3.UpdateTestResult(TestResult.PASS);
                                pTx_Task3.UpdateTestDesc("BSUT does not exceeded 7.5V in Step5.");
                                // The recorded time is the last Qi message's stop plus 0.1, and
                                // startVolt holds the voltage from that final sample.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MeasurementType_ExceedTheShutdown, (CheckLessThan7Dot5?.LastOrDefault()?.dStopTime + 0.1).ToString(), startVolt, Measurement_Unit.Volt));
                            }
                        }
                        else
                        {
                            pTx_Task3.UpdateTestResult(TestResult.EquipmentError);
                            pTx_Task3.UpdateTestDesc("TPR unable to send CE's with (0 ~ 3) for attempting Ul");
                        }
                        qITest.AddTest(pTx_Task3, true);
                    }
                    else
                    {
                        pTx_Task1.UpdateTestResult(TestResult.EquipmentError);
                        pTx_Task1.UpdateTestDesc("TPR_1F unable to switch its load to 8.7 ohms.verify setup and re-run.");
                        qITest.AddTest(pTx_Task1, true);
                    }
                }
                else
                {
                    qISubTest.UpdateTestResult(TestResult.EquipmentError);
                    qISubTest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power, Verify the setup and rerun.");
                    qITest.AddTest(qISubTest, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG, $"{testCase.TestId}  --> ValidateTest()" + ex); }
            return Result;
        }

        /// <summary>
        /// Builds the single status element the wait in ExecuteTestcase watches, Qi communication
        /// at position 1. The 1 passed to StatusMessage equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new();
            StatusMessageElement WaitingForQi = new(MsgType.msg_Qi, false, 1);
            WaitingForQi.strReceivedExpData = $"Tester established Communication with BSUT, Monitor Load voltage.";
            WaitingForQi.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(WaitingForQi);


            return new StatusMessage(statusMsg, 1);
        }
    }
}

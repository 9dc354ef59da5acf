/*
 * Runs one connected-load power-transfer test on the max coil and then grades the traffic it
 * captured. ExecuteTestcase sets up the tester and starts test case 23. It guides the operator
 * through the coil placements, waits for the status elements built by AddStatusMsgs, and stores
 * the captured messages in one validation helper. ValidateTest passes that helper to
 * ValidateSubTest, which checks four things in order: that a power-transfer phase was found, that
 * the 8.7 ohm load step was applied, that enough CE packets of -1, 0 or 1 followed, and that
 * rectified voltage stayed at or below 7.5 V after a control-error assertion. Each check adds its
 * own numbered sub-result.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    class TEST_PTX_PDX_BPX_MAX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck() { return true; }
        public override bool ExecuteTestcase()
        {
            // Res is never set, so the method returns false; the captured data reaches
            // ValidateTest through qIvalidationhelpers.
            bool Res = false;

            // The service opened here is stopped at the end of the method, whether or not the case
            // is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                FWAppObj.FWHost.ShowMessage("If PT has External Power Supply, ensure to apply 10w or more rated external power.");

                // The tester is reset first, then the coil is chosen, then the slow CE increment
                // mode is enabled; that mode is disabled again after this block.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.MAX_COIL, true, true);
                ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, true);

                // Starts test case 23 on the max coil with fixed arguments for this case,
                // including QISpecVersion.V_1_2_1.
                ObjComm.StartTestCase_V_1_3(23, CoilType.MAX_COIL, SectionID._15, false, false, null, false, -1, false, 0, false, false, -1, QISpecVersion.V_1_2_1);
                // The operator is prompted for the primary coil first and the max coil second,
                // both before any messages are awaited.
                ObjComm.Pol_UserInteractions(TestAction.Min_Coil_Pronto, CoilType.PRIMARY, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Max_Coil_Pronto, CoilType.MAX_COIL, true, true, false);
                // Waits for the status elements from AddStatusMsgs, bounded by the 10-minute delay
                // parameter; the leading 10 is passed as given.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Added however the wait ended; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.MAX_COIL));
            }

            // Runs for unselected cases too, so the slow increment mode is switched off each time
            // this method returns.
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Res;
        }
        public override bool ValidateTest()
        {
            bool Res = false;
            // The list is empty when ExecuteTestcase captured nothing, for example for an
            // unselected case. That is reported as an equipment error.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.EquipmentError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return Res;
        }

        /// <summary>
        /// Adds up to four sub-results to qITest. Each later check runs only when the earlier one
        /// found its data. An exception is logged, and the sub-results already added stay in place.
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
                // Looks for the power-transfer phase under the 8.7 ohm load. Null ends validation
                // with an equipment error on the first sub-result.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(qIvalidationhelper, Phase_Type.Power_transfer_Phase, 0, 70, 8.7);

                if (qIPhase != null)
                {
                    qISubTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qISubTest, true);

                    // Only assertions starting after the phase's first message are searched, so a
                    // load change before the phase cannot match.
                    List<AssersionMsg> assersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => (x.dStartTime) > (qIPhase.qIMsgs.First().dStartTime));

                    AssersionMsg? SetLoadModMessage = ObjComm.objhelper.GetloadMessage(assersionMsgs, 8.7, EloadMode.Step1TO1ohms, -1);
                    if (SetLoadModMessage != null)
                    {
                        double value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, SetLoadModMessage.dStartTime, 0.001);
                        double voltageAvg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, SetLoadModMessage.dStartTime, 0.001);
                        pTx_Task1.UpdateTestResult(TestResult.PASS);
                        pTx_Task1.UpdateTestDesc($"TPR_1B Switched its load to 8.7ohms at {SetLoadModMessage.dStartTime.FormatTime(Units.New_Sample)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(pTx_Task1, SetLoadModMessage.GlobalPktIndex, SetLoadModMessage.dStartTime, SetLoadModMessage.dStopTime);
                        qITest.AddTest(pTx_Task1, true);

                        // Collects CE messages in the phase from the load message's index whose
                        // values are -1, 0 or 1, with 40 as the target. For example, 39 such
                        // packets give an equipment error; 40 or more pass, and the span from the
                        // first to the last is mapped.
                        List<QIMsg>? CEMsgsWithExpectedValues = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIPhase.qIMsgs, SetLoadModMessage.iMsgInd, new List<int> { -1, 0, 1 }, 40);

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
                        // Takes the first control-error assertion that starts strictly between the
                        // phase's first and last message starts. Without one, the voltage task
                        // becomes an equipment error.
                        AssersionMsg? CeInRange = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Control_Error && x.dStartTime < qIPhase.qIMsgs.Last().dStartTime && x.dStartTime > qIPhase.qIMsgs.First().dStartTime);
                        if (CeInRange != null)
                        {
                            // A phase ending less than 120 after that CE counts as a detach. For
                            // example, a CE at 30.0 and a last stop at 140.0 give 110, so an
                            // equipment error is set.
                            if (qIPhase.qIMsgs.Last().dStopTime - CeInRange.dStartTime < 120)
                            {
                                pTx_Task3.UpdateTestResult(TestResult.EquipmentError);
                                pTx_Task3.UpdateTestDesc($"BSUT detached while regulating voltage in final step");
                            }

                            // Only Qi messages that start after the CE are sampled.
                            List<QIMsg> CheckLessThan7Dot5 = qIPhase.qIMsgs.FindAll(x => x.msgType == MsgType.msg_Qi && x.dStartTime > CeInRange.dStartTime);
                            foreach (var item in CheckLessThan7Dot5)
                            {
                                // Each sample is read 0.1 after the packet stops, with 0.01 as the
                                // averaging argument. A packet stopping at 50.0 is read at 50.1;
                                // 7.6 V there fails, while exactly 7.5 V does not.
                                startVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, item.dStopTime + 0.1, 0.01);
                                if (startVolt > 7.5)
                                {
                                    pTx_Task3.UpdateTestDesc($"BSUT exceeded 7.5V measured Vr is {startVolt.ToString("0.0000")}V at {(item.dStopTime + 0.1).FormatTime(Units.New_Sample)}");
                                    pTx_Task3.UpdateTestResult(TestResult.FAIL);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(pTx_Task3, item.GlobalPktIndex, item.dStartTime, item.dStopTime);
                                    // Records the packet's stop time, not the sampled time, with
                                    // the offending voltage. The loop then ends at this first
                                    // failure.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MeasurementType_ExceedTheShutdown, item?.dStopTime.ToString(), startVolt, Measurement_Unit.Volt));
                                    break;
                                }
                            }
                            // Reached without a FAIL, the task passes and records the last voltage
                            // sampled by the loop.
                            if (pTx_Task3.TestResult != TestResult.FAIL)
                            {
                                pTx_Task3.UpdateTestResult(TestResult.PASS);
                                pTx_Task3.UpdateTestDesc("BSUT does not exceeded 7.5V in Step5.");
                                // The time is the last Qi message's stop plus 0.1, which matches
                                // the last sample. With no Qi messages after the CE, startVolt
                                // stays 0.0 and the time string is empty.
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
                        // Without the load message, the CE and voltage tasks are never built or
                        // added.
                        pTx_Task1.UpdateTestResult(TestResult.EquipmentError);
                        pTx_Task1.UpdateTestDesc("TPR_1B unable to switch its load to 8.7 ohms.verify setup and re-run.");
                        qITest.AddTest(pTx_Task1, true);
                    }
                }
                else
                {
                    qISubTest.UpdateTestResult(TestResult.EquipmentError);
                    qISubTest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with minimum CE packets and unable to switch to Target load power, Verify the setup and rerun");
                    qITest.AddTest(qISubTest, true);
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEBUG, $"{testCase.TestId}  --> ValidateTest()" + ex); }
            return Result;
        }

        /// <summary>
        /// Builds the status elements watched by the wait in ExecuteTestcase: Qi communication at
        /// position 1 and an 8.7 ohm SetLoadMod at position 2. The 2 passed to StatusMessage equals
        /// the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new();
            StatusMessageElement WaitingForQi = new(MsgType.msg_Qi, false, 1);
            WaitingForQi.strReceivedExpData = $"Tester established Communication with BSUT, Monitor Load voltage.";
            WaitingForQi.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsg.Add(WaitingForQi);

            StatusMessageElement WaitingForEPT = new(MsgType.msg_SetLoadMod, true, 2);
            WaitingForEPT.EloadinOhms = 8.7;
            WaitingForEPT.strReceivedExpData = $"Tester draws Load of 8.7 ohms.";
            statusMsg.Add(WaitingForEPT);

            return new StatusMessage(statusMsg, 2);
        }
    }
}

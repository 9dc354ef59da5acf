/*
 * Measures Q-factor deflection, comparing coil Q with no receiver on the transmitter against Q
 * with the receiver placed, and passes when the deflection exceeds 20 percent. ExecuteTestcase
 * asks the user to remove the receiver, polls the tester for a coil-remove action and then a
 * coil-place action, and captures all messages into one QIvalidationhelper. ValidateSubTest finds
 * those two actions by message index and splits the Q and resonant-frequency readings into a
 * window before placement and a window after it. Update_Qopen_QPRX averages each window, can
 * correct the average, and stores it in the Qopen and QPRX fields that the deflection formula
 * reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Pre_power_transfer_test
{
    class MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF : TCExecutionAbstract
    {
        enum QMeasurementType
        {
            [Description("Qopen")]          Qopen,
            [Description("QPRx")]           QPRx
        }
        
        /// <summary>
        /// Both fields start at -1 and are set only by Update_Qopen_QPRX; the formula reads them
        /// only after both calls have set proceed true.
        /// </summary>
        private double Qopen = -1;
        private double QPRX = -1;
        public MPP_PRX_FOD_BEFOREPOWER_DEVICEDET_Q_DEF() : base()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            MPP_Helper.validateSeqFlow = false;
            MPP_Helper.isMainCheckReq = false;
        }

        public override void PreExecutionCheck()
        {

        }

        public override bool ExecuteTestcase()
        {


            bool proceed = false;
            FWAppObj.FWHost.ShowMessage("Please remove the Receiver DUT from Transmitter and click Ok.", FWAppObj.FWHost.AppDisplayName);
            ObjComm.Start_Service(testCase.TestId, auxilaryDevices: false, testType: (int)TestType.MPP);
            int waittime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // When the test is not selected, the service starts and stops with nothing captured,
            // so ValidateTest reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.WPC_MPP_Coil;
                ObjComm.startTestCase_MPP((int)TestModuleTPT.Pre_power_transfer_test,
                                            MPP_Helper.subTestId,
                                            MPP_TestCase_Phase_TPT.Pre_power_transfer_test_DetectChgPhase_device_detection__Q_defection,
                                            isStartTC: true,
                                            ignoresequencechecks: 0);

                TestAction outcome = TestAction.Polling;
                // The two polls must return remove and then place, in that order; any other
                // outcome marks Error and leaves the helper list empty.
                ObjComm.Pol_UserInteractions(out outcome, TestAction.Polling, false);
                if (outcome == TestAction.Coil_Remove_From_Base_Station)
                {
                    ObjComm.Pol_UserInteractions(out outcome, TestAction.Polling, true);
                    if (outcome == TestAction.Coil_Place_On_Base_Station)
                    {
                        ObjComm.waitforvalidMsgs(10, waittime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // The helper is built with the fixed WPC_MPP_Coil type rather than the
                        // coil type of the test result.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetallUpdatedmsgs(), coilType));
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Tester failed to poll Coil_Place_On_Base_Station action");
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Tester failed to poll Coil_Remove_From_Base_Station action");
                }
            }
            ObjComm.Stop_Service(testCase.TestId, IOPDeatchHandle: false);

            return proceed;
        }


        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            // Step 7 & 9
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool update_flag = false;
            QITestResult itest1 = new QITestResult("Validate Q-deflection", 1);
            try
            {
                double Q_def = -1;

                bool proceed_flag = false;

                // Find returns the first match, so the first coil-remove assertion opens the
                // open-Q window; the place assertion is then searched only past that index.
                AssersionMsg ctxAssertion = QiPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.Coil_Remove_From_Base_Station);

                if (ctxAssertion is not null)
                {
                    int coilRemoveIndex = ctxAssertion.iMsgInd;
                    AssersionMsg TEPlus5_Q_deflection = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > coilRemoveIndex && x.testAction == TestAction.Coil_Place_On_Base_Station);

                    if (TEPlus5_Q_deflection is not null)
                    {
                        int coilAfterIndex = TEPlus5_Q_deflection.iMsgInd;
                        // The mated window runs from just after the place assertion to the end of
                        // the capture, with Count as an inclusive upper bound.
                        int stop_index = QiPktData.allmgs.Count;

                        // Get QOpen readings
                        List<AssersionMsg> QopenAsserts = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilRemoveIndex && x.iMsgInd < coilAfterIndex && x.msgType == MsgType.QMeasured); // 0x1021
                        List<AssersionMsg> FopenAsserts = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilRemoveIndex && x.iMsgInd < coilAfterIndex && x.msgType == MsgType.Resonant_frequency); // 0x1048 (optional)

                        // Get QPrx readings
                        List<AssersionMsg> QPRxAsserts = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilAfterIndex && x.iMsgInd <= stop_index && x.msgType == MsgType.QMeasured);
                        List<AssersionMsg> FPrxAsserts = QiPktData.FWassersionMsgs.FindAll(x => x.iMsgInd > coilAfterIndex && x.iMsgInd <= stop_index && x.msgType == MsgType.Resonant_frequency);
                        // The first topology assertion anywhere in the capture is used for both
                        // the open and the mated correction; when it is null, neither value is
                        // corrected.
                        AssersionMsg ContextAssertion_tx = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Topology_Dynamic_Sw_Reg);

                        // Process QOpen
                        Update_Qopen_QPRX(itest1, QopenAsserts, FopenAsserts, ContextAssertion_tx, ref proceed_flag, QMeasurementType.Qopen);

                        // Process QMated

                        if (proceed_flag)
                            Update_Qopen_QPRX(itest1, QPRxAsserts, FPrxAsserts, ContextAssertion_tx, ref proceed_flag, QMeasurementType.QPRx);


                        if (proceed_flag)
                        {

                            // For example, Qopen 100 and QPRX 70 give (1 - 0.7) * 100 = 30 and a
                            // PASS, while QPRX 85 gives 15 and a FAIL.
                            Q_def = (1 - (QPRX / Qopen)) * 100;

                            if (Q_def > 20)
                                itest1.UpdateTestResult(TestResult.PASS);
                            else
                                itest1.UpdateTestResult(TestResult.FAIL);

                            string details = $"Expected Range (> 20 %) Measured Q-Def: {Q_def} %" +
                                                $"\n{QMeasurementType.Qopen.GetEnumDescription(true)}: {Qopen}" +
                                                $"\n{QMeasurementType.QPRx.GetEnumDescription(true)}: {QPRX}";
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, QPRxAsserts.LastOrDefault(), details);
                            // QPRxAsserts is non-empty here, because proceed_flag can be true only
                            // after the QPRx call found at least one reading, so its last entry
                            // supplies the timestamp.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Q_Defection_Factor, QPRxAsserts.LastOrDefault().dStartTime, Q_def, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                        }
                    }
                    else
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Coil place assertion message was not found.");
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Coil remove assertion message was not found.");
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and itest1 is still recorded by the finally block.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1 });
            }

            return update_flag;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        /// <summary>
        /// Averages one set of Q readings, optionally corrects it for cable and capacitance, and
        /// stores the result in Qopen or QPRX. An exception is logged and sets proceed false.
        /// </summary>
        private void Update_Qopen_QPRX(QITestResult itest1, List<AssersionMsg> QopenAsser, List<AssersionMsg> FopenAsser, AssersionMsg? ctx, ref bool proceed, QMeasurementType type)
        {
            try
            {
                bool isQopen = type == QMeasurementType.Qopen;

                // With no Q readings, proceed becomes false and the stored field keeps its
                // previous value.
                if (QopenAsser.Count == 0)
                {
                    proceed = false;
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("Couldn't measure " + type.GetEnumDescription(true) + " value");
                    return;
                }
                // Fs is decoded from the frequency assertions through the field
                // Measured_Primary_Cell_Current and treated as kHz below; with no frequency
                // readings it stays 0, so no correction is applied.
                double Q = AverageDecodedVal(QopenAsser, MsgDecodedEnum.TPT_Measurement_Value);
                double Fs = 0, REBrZs = 0, ctxVal = 0, rCable = 0, Qfinal = Q;
                if (FopenAsser.Count > 0)
                    Fs = AverageDecodedVal(FopenAsser, MsgDecodedEnum.Measured_Primary_Cell_Current);

                // Perform Q-calculation

                if (Fs >= 10 && ctx is not null)
                {
                    var ctx_ = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(ctx.assertionMsgElements, MsgDecodedEnum.REBrZs);
                    ctxVal = ctx_.value;
                    // The decoded value is scaled by 1e-9, so a decoded 10 becomes 1e-8.
                    ctxVal *= 1e-9;


                    // The open case uses a fixed 0.15, and the mated case is linear in Fs; Fs =
                    // 128 gives 0.0003 * 128 + 0.0679 = 0.1063.
                    rCable = isQopen ? 0.15 : (0.0003 * Fs + 0.0679);


                    double Fs_Hz = Fs * 1e3; // KHz to Hz
                    // With Q = 50, Fs = 128 kHz, ctxVal = 1e-8 and rCable = 0.15, the product 2π *
                    // 128000 * 1e-8 * 0.15 * 50 is about 0.0603, so Qfinal = 50 / 0.9397, about
                    // 53.2. If the product exceeds 1, the denominator goes negative and the clamp
                    // keeps Q.
                    Qfinal = Q / (1 - (2 * Math.PI * Fs_Hz * ctxVal * rCable * Q));
                    if (Qfinal < Q) Qfinal = Q;

                }
                if (isQopen) Qopen = Qfinal; else QPRX = Qfinal;
                proceed = true;
                LogQCalculation(type, Q, Fs, ctxVal, rCable, Qfinal);
            }
            catch (Exception ex)
            {
                proceed = false;
                itest1.UpdateTestResult(TestResult.Error);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Averages the last three readings of decodefield, skipping failed decodes and zeros. For
        /// example, readings ending 0, 40, 44 give (40 + 44) / 2 = 42, and 0 is returned when no
        /// reading is usable.
        /// </summary>
        private double AverageDecodedVal(List<AssersionMsg> asserts, MsgDecodedEnum decodefield)
        {
            if (asserts == null || asserts.Count == 0) return 0;

            // With fewer than three readings the skip count is 0 and every reading is taken; with
            // five, the first two are skipped.
            var last3 = asserts.Skip(Math.Max(0, asserts.Count - 3)).Take(3).ToList();

            double sum = 0;
            int count = 0;

            foreach (var a in last3)
            {
                var res = ObjComm.obj_MPPhelper.GetAssrtEleDecodedVal(a.assertionMsgElements, decodefield);
                double val = res.value;
                if (!res.status || val == 0) continue; // ignore missing/zero
                sum += val;
                count++;
            }

            return count == 0 ? 0 : sum / count;
        }

        private void LogQCalculation(QMeasurementType type, double Q, double Fs, double ctxVal, double rCable, double Qfinal)
        {
            // Qopen is enum value 0, so it logs as "Open", and QPRx logs as "Mated".
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"=====Q Calculation {((int)type == 0 ? "Open" : "Mated")}=====");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Q = {Q}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Fs = {Fs}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Ctx = {ctxVal}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Rcable = {rCable}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Qfinal = {Qfinal}");
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"===========================");
        }
    }


}

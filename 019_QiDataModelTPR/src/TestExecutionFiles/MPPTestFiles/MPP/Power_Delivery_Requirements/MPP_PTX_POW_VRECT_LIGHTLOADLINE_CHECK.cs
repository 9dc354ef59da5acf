/*
 * Runs and checks a light-load-line test on the rectified voltage of an MPP power transmitter.
 * ExecuteTestcase starts the service. If the test is selected, it starts the MPP test case with an
 * EPP coil, drives detection and then negotiation, waits for messages and stores them in one
 * validation helper. ValidateTest hands the first helper to ValidateSubTest. That method finds the
 * last guaranteed-delivered negotiation phase and the largest shutdown group, then measures a
 * stable rectified voltage through VerifyXCEandVotlage for up to three configuration messages that
 * follow negotiation. Each reading must sit within ±0.25 V of its target, and three positive
 * readings must rise strictly for sub-test 0 or fall strictly for sub-test 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_VRECT_LIGHTLOADLINE_CHECK : TCExecutionAbstract
    {
       
        public override void PreExecutionCheck()
        {
            
        }


        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The service is stopped whether or not the test is selected. A validation helper is added
        /// only on the selected path, so an unselected run leaves qIvalidationhelpers empty and
        /// ValidateTest reports Aborted.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool iRV = false;
            ObjComm.Start_Service(testCase.TestId);
            if(testCase.TestResultObject.m_IsSelected)
            {
                // This one coil type starts the MPP test case, drives the negotiation interaction
                // and is stored with the captured messages, so changing it affects all three.
                // Detection uses the Generic coil instead.
                AppFrameWork.CoilType NegCoil = CoilType.EPP;
                bool negRes = ObjComm.startTestCase_MPP(5, NegCoil, MPP_TestCase_Phase.ExecuteMPP, false, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Detect, AppFrameWork.CoilType.Generic, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Negotiation, NegCoil, true, true);
                // Waits with the current firmware update count and an empty status message before
                // Getupdatedmsgs is read, so the helper is built from whatever messages are
                // available once the wait returns.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Voldege, NegCoil));
            }
           
            ObjComm.Stop_Service(testCase.TestId);
            return iRV;
        }

        /// <summary>
        /// Only the first helper is validated. With no helper at all, the whole result becomes
        /// Aborted with a setup message and no sub-results are added.
        /// </summary>
        public override bool ValidateTest()
        {
            bool rv = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own current result after ValidateSubTest has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return rv;
        }

        /// <summary>
        /// The checks are nested: negotiation phase, then XCE phase, then messages after
        /// negotiation, then three voltage targets. A failure at any level adds one Aborted item
        /// that names that level. Exceptions are only written to the debug log, so a throw part way
        /// through leaves just the items added before it.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iRV = false;
            try
            {
                // subTestID sets both the order of the targets and the direction of the ordering
                // check. For example, 0 gives targets 14.75, 15 and 15.25 with "<" in the title,
                // and any other value gives the reverse order with ">".
                int subTestID = AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                var targetVoltages = getVoltageBasedOnEnum(subTestID);

                // All result items are built up front with fixed display-order numbers. Only the
                // ones passed to testobj.AddTest on the branch taken appear in the report.
                QITestResult QITest0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
                QITestResult QITest8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify load and voltage level", 2);
                QITestResult QITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + string.Format("Verify control stabilize after regulating {0}V", targetVoltages[0]), 3);
                QITestResult QITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + string.Format("Verify load and voltage level after power stabilized at {0}V", targetVoltages[1]), 4);
                QITestResult QITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + string.Format("Verify control stabilize after regulating {0}V", targetVoltages[1]), 5);
                QITestResult QITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + string.Format("Verify load and voltage level after power stabilized at {0}V", targetVoltages[2]), 6);
                QITestResult QITest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + string.Format("Verify control stabilize after regulating {0}V", targetVoltages[2]), 7);
                QITestResult QITest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Vrectfinal 0", 8);
                QITestResult QITest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Vrectfinal 1", 9);
                QITestResult QITest9 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Vrectfinal 2", 10);

                // errorcond only shapes the title of the ordering item. The actual comparison is
                // made separately, further down.
                string errorcond = "";
                if (subTestID == 0)
                    errorcond = "<";
                else
                    errorcond = ">";

                QITestResult QITest13 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Vrectfinal0 " + errorcond + " Vrectfinal1 " + errorcond + " Vrectfinal2", 10);
                // This format always prints two decimals, so 14.753 shows as 14.75 and 15 shows as
                // 15.00.
                string format = "##.#0";

                // FindLast picks the most recent guaranteed-delivered negotiation phase when the
                // capture holds more than one.
                QIPhaseControl NegPhase_neg_ch1 = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Neg_PNegGuaranteedDelivered);
                if (NegPhase_neg_ch1 != null)
                {
                    // Searches for the XCE power-transfer phase from the negotiation phase's index
                    // onward. A null result is reported as a missing power transfer flow.
                    QIPhaseControl xPhase_Max_neq_ch1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Tx_XCE_PR, NegPhase_neg_ch1.index, 0, MsgType.XCEMessage);
                    if (xPhase_Max_neq_ch1 != null)
                    {
                        // Splits all messages into groups and keeps the group with the most
                        // configuration plus end-power-transfer messages. Because the test is
                        // strict, a tie keeps the earlier group: counts 2, 4, 4 select the second
                        // group. If no group has any such message, Xsig_max_ch1 stays an empty
                        // list.
                        var Xsignals_PTX_ch1 = ObjComm.obj_MPPhelper.GetAttachToShutdownGroups(QiPktData.allmgs);
                        List<iMsg> Xsig_max_ch1 = new List<iMsg>();
                        foreach (List<iMsg> Xsig_iter in Xsignals_PTX_ch1)
                        {
                            List<iMsg> temp = Xsig_iter.FindAll(x => x.msgType == MsgType.ConfigurationMessage || x.msgType == MsgType.EndPowerTransferMessage);
                            if (temp.Count > Xsig_max_ch1.Count(x => x.msgType == MsgType.ConfigurationMessage || x.msgType == MsgType.EndPowerTransferMessage))
                            {
                                Xsig_max_ch1 = Xsig_iter;
                            }
                        }

                        // getVoltageBasedOnEnum returns three values in both branches, so this
                        // block runs whenever both phases were found. The First() call in the
                        // filter below throws if the negotiation phase holds no messages, and that
                        // exception ends up only in the debug log.
                        if (targetVoltages.Length == 3)
                        {
                            // Both configuration and end-power-transfer messages must come after
                            // the negotiation phase starts.
                            var xid2_ch1 = Xsig_max_ch1.FindAll(x => x.iMsgInd > NegPhase_neg_ch1.qIMsgs.First().iMsgInd
                            && (x.msgType == MsgType.ConfigurationMessage || x.msgType == MsgType.EndPowerTransferMessage));
                            // If no configuration or end-power-transfer message follows
                            // negotiation, QITest8 is aborted and names the first target.
                            if (xid2_ch1.Count > 0)
                            {
                                // startTime and measuringDuration are out values overwritten by
                                // each step, so each measurement and mapping uses the window of
                                // its own step.
                                double startTime = 0;
                                double measuringDuration = 0;
                                // Readings start at 0, so a skipped step leaves 0, and the
                                // ordering check requires all three readings to be positive.
                                double voltsatervin_neg_0_ch1 = 0;
                                double voltsatervin_neg_1_ch1 = 0;
                                double voltsatervin_neg_2_ch1 = 0;

                                // Target i is paired with the i-th message after negotiation, and
                                // only if that message is a configuration message. For example,
                                // [Config, Config, EndPowerTransfer] measures targets 0 and 1 and
                                // aborts step 2.
                                if (xid2_ch1.Count > 0 && xid2_ch1[0].msgType == MsgType.ConfigurationMessage)
                                {
                                    voltsatervin_neg_0_ch1 = this.VerifyXCEandVotlage(Xsig_max_ch1, xid2_ch1[0], QITest1, targetVoltages[0], "Vrect Target 0 stabilize voltage", out startTime, out measuringDuration, "vRectFinal_0");
                                    testobj.AddTest(QITest1);
                                    // This ±0.25 V window is separate from the limit
                                    // VerifyXCEandVotlage applies to QITest1. For target 14.75 the
                                    // window is 14.50 to 15.00, so 14.62 passes and 14.40 fails.
                                    if (voltsatervin_neg_0_ch1 >= (targetVoltages[0] - 0.25) && voltsatervin_neg_0_ch1 <= (targetVoltages[0] + 0.25))
                                        QITest6.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest6.UpdateTestResult(TestResult.FAIL);
                                    // Ties the result to the configuration packet's global index
                                    // and to the window from startTime to startTime plus
                                    // measuringDuration.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest6, xid2_ch1[0].GlobalPktIndex, startTime, startTime + measuringDuration, string.Format("Vrectfinal 0= {0}V, Limit[{1} - {2}]V", voltsatervin_neg_0_ch1.ToString(format), targetVoltages[0] - 0.25, targetVoltages[0] + 0.25));
                                    testobj.AddTest(QITest6);
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrectfinal0, startTime.ToString(), voltsatervin_neg_0_ch1, Measurement_Unit.Volt, Measurement_Unit_Prefix.n));
                                }
                                else
                                {
                                    QITest1.UpdateTestResult(TestResult.Aborted);
                                    QITest1.UpdateTestDesc(string.Format("Rectifier voltage was not regulated to {0}V. Verify setup and rerun.", targetVoltages[0]));
                                    testobj.AddTest(QITest1);
                                }

                                // Same sequence for the second target, using the second message
                                // after negotiation.
                                if (xid2_ch1.Count > 1 && xid2_ch1[1].msgType == MsgType.ConfigurationMessage)
                                {
                                    voltsatervin_neg_1_ch1 = this.VerifyXCEandVotlage(Xsig_max_ch1, xid2_ch1[1], QITest3, targetVoltages[1], "Vrect Target 1 stabilize voltage", out startTime, out measuringDuration, "vRectFinal_1");
                                    testobj.AddTest(QITest3);
                                    if (voltsatervin_neg_1_ch1 >= (targetVoltages[1] - 0.25) && voltsatervin_neg_1_ch1 <= (targetVoltages[1] + 0.25))
                                        QITest7.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest7.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest7, xid2_ch1[1].GlobalPktIndex, startTime, startTime + measuringDuration, string.Format("Vrectfinal 1= {0}V, Limit[{1} - {2}]V", voltsatervin_neg_1_ch1.ToString(format), targetVoltages[1] - 0.25, targetVoltages[1] + 0.25));
                                    testobj.AddTest(QITest7);
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrectfinal1, startTime.ToString(), voltsatervin_neg_1_ch1, Measurement_Unit.Volt, Measurement_Unit_Prefix.n));
                                }
                                else
                                {
                                    QITest3.UpdateTestResult(TestResult.Aborted);
                                    QITest3.UpdateTestDesc(string.Format("Rectifier voltage was not regulated to {0}V. Verify setup and rerun.", targetVoltages[1]));
                                    testobj.AddTest(QITest3);
                                }

                                // Third target. The ordering check sits inside this branch, so it
                                // runs only when the third reading was taken.
                                if (xid2_ch1.Count > 2 && xid2_ch1[2].msgType == MsgType.ConfigurationMessage)
                                {
                                    voltsatervin_neg_2_ch1 = this.VerifyXCEandVotlage(Xsig_max_ch1, xid2_ch1[2], QITest5, targetVoltages[2], "Vrect Target 2 stabilize voltage", out startTime, out measuringDuration, "vRectFinal_2");
                                    testobj.AddTest(QITest5);
                                    if (voltsatervin_neg_2_ch1 >= (targetVoltages[2] - 0.25) && voltsatervin_neg_2_ch1 <= (targetVoltages[2] + 0.25))
                                        QITest9.UpdateTestResult(TestResult.PASS);
                                    else
                                        QITest9.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(QITest9, xid2_ch1[2].GlobalPktIndex, startTime, startTime + measuringDuration, string.Format("Vrectfinal 2= {0}V, Limit[{1} - {2}]V", voltsatervin_neg_2_ch1.ToString(format), targetVoltages[2] - 0.25, targetVoltages[2] + 0.25));
                                    testobj.AddTest(QITest9);
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrectfinal2, startTime.ToString(), voltsatervin_neg_2_ch1, Measurement_Unit.Volt, Measurement_Unit_Prefix.n));

                                    // A zero reading from an earlier skipped step keeps QITest13
                                    // out of the report entirely.
                                    if (voltsatervin_neg_0_ch1 > 0 && voltsatervin_neg_1_ch1 > 0 && voltsatervin_neg_2_ch1 > 0)
                                    {
                                        // Comparisons are strict, so equal readings fail. With
                                        // sub-test 0, readings 14.76, 15.01, 15.24 pass, while
                                        // 14.76, 15.24, 15.01 fail.
                                        if (subTestID == 0)
                                        {
                                            if (voltsatervin_neg_0_ch1 < voltsatervin_neg_1_ch1 && voltsatervin_neg_1_ch1 < voltsatervin_neg_2_ch1)
                                                QITest13.UpdateTestResult(TestResult.PASS);
                                            else
                                                QITest13.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else if (subTestID == 1)
                                        {
                                            if (voltsatervin_neg_0_ch1 > voltsatervin_neg_1_ch1 && voltsatervin_neg_1_ch1 > voltsatervin_neg_2_ch1)
                                                QITest13.UpdateTestResult(TestResult.PASS);
                                            else
                                                QITest13.UpdateTestResult(TestResult.FAIL);
                                        }

                                        QITest13.UpdateTestDesc("Vrectfinal0= " + voltsatervin_neg_0_ch1.ToString(format) + "V" + ", Vrectfinal 1= " + voltsatervin_neg_1_ch1.ToString(format) + "V" + ", Vrectfinal 2= " + voltsatervin_neg_2_ch1.ToString(format) + "V");
                                        testobj.AddTest(QITest13);
                                    }
                                }
                                else
                                {
                                    QITest5.UpdateTestResult(TestResult.Aborted);
                                    QITest5.UpdateTestDesc(string.Format("Rectifier voltage was not regulated to {0}V. Verify setup and rerun.", targetVoltages[2]));
                                    testobj.AddTest(QITest5);
                                }
                            }
                            else
                            {
                                QITest8.UpdateTestResult(TestResult.Aborted);
                                QITest8.UpdateTestDesc(string.Format("Rectifier voltage was not regulated to {0}V. Verify setup and rerun.", targetVoltages[0]));
                                testobj.AddTest(QITest8);
                            }
                        }
                    }
                    else
                    {
                        QITest0.UpdateTestResult(TestResult.Aborted);
                        QITest0.UpdateTestDesc("Expected power transfer flow was not found. Verify setup and rerun");
                        testobj.AddTest(QITest0);
                    }
                }
                else
                {
                    QITest0.UpdateTestResult(TestResult.Aborted);
                    QITest0.UpdateTestDesc("Expected negotiation phase was not found. Verify setup and rerun");
                    testobj.AddTest(QITest0);
                }
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. No result item records the exception
                // itself.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return iRV;
        }

        /// <summary>
        /// Takes the XCE messages in the group that stop no later than the given configuration
        /// message and measures stable rectified values from the start time of the last one. The
        /// reading is rounded to two decimals and checked against the limits
        /// getMinAndMaxVoltageLimit derives from expectedvolt. If expectedvolt is not positive, no
        /// pass/fail is set and 0 is returned. Last() throws when no XCE message qualifies.
        /// </summary>
        public double VerifyXCEandVotlage(List<iMsg> maxXCEidelsmgslist, iMsg xceidemsg, QITestResult qITest, double expectedvolt, string description, out double startTime, out double measuringDuration, string measurementDesc = "")
        {
            double xceVoltage = 0;
            List<iMsg> xce = maxXCEidelsmgslist.FindAll(x => x.msgType == MsgType.XCEMessage && x.dStopTime <= xceidemsg.dStopTime);
            double voltageStable = 0;
            double traces_avg = 0, traces_std = 0;
            ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.Last().dStartTime, out voltageStable, out traces_avg, out traces_std, out startTime, out measuringDuration, "");
            if (expectedvolt > 0)
            {
                // Rounding happens before both this limit check and the return, so the caller's
                // ±0.25 V check also sees the rounded value. For example, 15.004 becomes 15.0.
                xceVoltage = voltageStable = Math.Round(voltageStable, 2);
                double minVal, maxVal = 0;
                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(expectedvolt, out minVal, out maxVal);
                if (voltageStable >= minVal && voltageStable <= maxVal)
                    qITest.UpdateTestResult(TestResult.PASS);
                else
                    qITest.UpdateTestResult(TestResult.FAIL);
            }
            // The report text uses up to three decimals. When expectedvolt is not positive, it
            // shows the unrounded reading even though 0 is returned.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(qITest, xce.Last().GlobalPktIndex, startTime, startTime + measuringDuration, description + " is " + voltageStable.ToString("##.###") + "V");
            return xceVoltage;
        }

        /// <summary>
        /// Sub-test 0 gets ascending targets 14.75, 15, 15.25. Every other id gets the descending
        /// order. The three-element array created first is replaced in both branches.
        /// </summary>
        private double[] getVoltageBasedOnEnum(int subTestID)
        {
            double[] temp = new double[3];
            if (subTestID == 0)
            {
                temp = new double[] { 14.75, 15, 15.25 };
            }
            else
            {
                temp = new double[] { 15.25, 15, 14.75 };
            }
            return temp;
        }
    }
}

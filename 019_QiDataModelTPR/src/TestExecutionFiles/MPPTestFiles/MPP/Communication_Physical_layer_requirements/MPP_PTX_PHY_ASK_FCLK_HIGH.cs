/*
 * Runs an MPP session in which the top transmitter is placed and the coil under test is swapped
 * in, collects the firmware messages, and then grades the capture offline. The grading covers the
 * ASK clock configuration, a load step, a stable operating point, and rectified voltage and power
 * limits. ExecuteTestcase must run first because it fills qIvalidationhelpers, and ValidateTest
 * grades only the first entry of that list. ValidateSubTest adds one QITestResult per step to the
 * case's result object. Its nested null checks decide which steps appear at all, so a missing
 * phase or message drops the later steps from the report instead of failing them.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    /// <summary>
    /// Inherits the service calls, ObjComm, testCase and qIvalidationhelpers from
    /// TCExecutionAbstract; the class declares no fields of its own.
    /// </summary>
    public class MPP_PTX_PHY_ASK_FCLK_HIGH : TCExecutionAbstract
    {


        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns true, so this override never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the whole capture for this test ID. Stop still
        /// runs when the case is not selected, but nothing is captured then and qIvalidationhelpers
        /// stays unchanged.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool testexecutionstatus = false;

            ObjComm.Start_Service(testCase.TestId);



            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The same coil type feeds both the coil swap and the QIvalidationhelper record
                // below.
                CoilType coilTyipeUnderTest = CoilType.Taoglas_1Coil;

                ObjComm.startTestCase_MPP(3, coilTyipeUnderTest, MPP_TestCase_Phase.PowerTransfer_In_Progress, true, true, null, 1, 0, false, true);

                // Placement runs before the swap; placement passes NoCoil, while the swap names
                // the coil under test.
                ObjComm.Pol_UserInteractions(TestAction.PolAction_PlaceTopTXOn, CoilType.NoCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PolAction_CoilswapToTopTXbtmRX, coilTyipeUnderTest, true, true, false);

                // Waits for valid messages, passing ObjComm.iFWmsupdateCount as the starting count
                // and an empty StatusMessage; Getupdatedmsgs then supplies the capture that
                // validation reads.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is stored with ComplianceSubtestEnum.TestFail and the coil type;
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestFail, coilTyipeUnderTest));
            }


            ObjComm.Stop_Service(testCase.TestId);
            return testexecutionstatus;
        }

        /// <summary>
        /// Grades only the first captured helper; when ExecuteTestcase captured nothing (case not
        /// selected), the result object is left untouched.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testexecutionstatus = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own TestResult back into UpdateTestResult once all
                // sub-steps have been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }


            return testexecutionstatus;
        }

        /// <summary>
        /// Verdicts go into testobj, not the return value: validationStatus is never changed, so
        /// callers get false whatever the outcome.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool validationStatus = false;
            try
            {
                // One string is used for the step 3 title and for its pass and incomplete
                // messages.
                string Expected_FCLK = "2.1 kHz";
                // Six sub-results numbered 1 to 6. TestResultVRECTStable carries the Fclk step 3
                // title, so go by the title text when editing a step.
                QITestResult TestResultPwrTxType = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult TestResult15WSetup = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power level 15W", 2);
                QITestResult TestResultVRECTStable = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK modulation clock rate Fclk of "+Expected_FCLK, 3);
                QITestResult TestResultCollationLoadModulation = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer reaches stable operating point", 4);
                QITestResult TestResultRectVoltageStable = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Vrect", 5);
                QITestResult TestResultRectPowerStable = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Prect", 6);

                // Everything below depends on the first power-transfer phase. If none is found,
                // only step 1 is recorded, as INCOMPLETE, and steps 2 to 6 are absent from the
                // report.
                var PtPhase_QiPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, iIndex: 0);

                if (PtPhase_QiPhase != null)
                {

                    // Looks up the load message for the value 15000 in resistive mode. A later
                    // Rx_IloadasInstructed message (higher iMsgInd) must follow it before step 2
                    // can pass.
                    var Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000, EloadMode.ResistiveMode);
                    // Declared outside the if so the stable-point check further down can reuse it.
                    // It stays null when either message is missing, which later makes the
                    // stable-point step INCOMPLETE.
                    AssersionMsg laodRampEnd = null;
                    if (Irect != null)
                    {
                        laodRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Rx_IloadasInstructed && x.iMsgInd > Irect.iMsgInd);
                        if (laodRampEnd != null)
                        {
                            TestResult15WSetup.UpdateTestResult(TestResult.PASS);
                            // Links step 2 to the Rx_IloadasInstructed message's global packet
                            // index and its start and stop times.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResult15WSetup, laodRampEnd.GlobalPktIndex, laodRampEnd.dStartTime, laodRampEnd.dStopTime,
                                                                                                                            "Load current changed 1071mA at " + StaticHelpers.FormatTime(laodRampEnd.dStartTime, Units.MILLI));
                            testobj.AddTest(TestResult15WSetup);
                        }
                        else
                        {
                            TestResult15WSetup.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResult15WSetup.UpdateTestDesc($"Load current change 1071mA not found, verify setup and rerun");
                            testobj.AddTest(TestResult15WSetup);
                        }
                    }
                    else
                    {
                        TestResult15WSetup.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResult15WSetup.UpdateTestDesc($"Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(TestResult15WSetup);
                    }

                    // Searches the full allmgs list, not FWassersionMsgs, and keeps only
                    // checkpoint assertions. The Cast throws if any item in that category is not
                    // an AssersionMsg, and the catch below would then log it.
                    List<AssersionMsg> allassersionMsgs = QIPktData.allmgs.FindAll(x => x.msgCategory == MsgCategory.FW_CheckPoint_AssersionMessage).Cast<AssersionMsg>().ToList();

                    if (allassersionMsgs.Count > 0)
                    {
                        // Only the first ExportCarrierFrequency message is checked. Its MPP_FCLR
                        // must equal exactly 2 to pass; any other value, or no such message at
                        // all, gives INCOMPLETE, never FAIL.
                        AssersionMsg match = allassersionMsgs.Find(x => x.msgType == MsgType.ExportCarrierFrequency);
                        if (match != null)
                        {
                            if (match.MPP_FCLR == 2)
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultVRECTStable, match, "Configured Fclk to " + Expected_FCLK);
                                TestResultVRECTStable.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                TestResultVRECTStable.UpdateTestDesc("Fclk " + Expected_FCLK + " configuration was not found");
                                TestResultVRECTStable.UpdateTestResult(TestResult.INCOMPLETE);
                            }
                        }
                        else
                        {
                            TestResultVRECTStable.UpdateTestDesc("Tester unable to measure Fclk");
                            TestResultVRECTStable.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        TestResultVRECTStable.UpdateTestDesc("Tester unable to measure Fclk");
                        TestResultVRECTStable.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    // Step 3 is added in every branch, after whichever verdict was set.
                    testobj.AddTest(TestResultVRECTStable);

                    if (PtPhase_QiPhase != null) //360kHz PTPhase packet sequence
                    {
                        // Reuses the load-step message found above. Without it the stable point is
                        // INCOMPLETE, and Vrect and Prect are not recorded.
                        if (laodRampEnd != null)
                        {
                            // The first XCEV_SentReceived after the load step is handed, with the
                            // power-transfer phase packets, to
                            // Get_XCEpkt_before_xcevIdealAssertion. If either the message or the
                            // packet is missing the result is FAIL, unlike the INCOMPLETE given
                            // for a missing load step.
                            var xcev = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCEV_SentReceived && x.iMsgInd > laodRampEnd.iMsgInd);
                            if (xcev != null)
                            {
                                var qiPkt = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(PtPhase_QiPhase.qIMsgs, xcev);
                                if (qiPkt != null)
                                {
                                    TestResultCollationLoadModulation.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultCollationLoadModulation, qiPkt.GlobalPktIndex, qiPkt.dStartTime, qiPkt.dStopTime,
                                                                                                                    "Power level stable operating point found at " + StaticHelpers.FormatTime(qiPkt.dStartTime, Units.MILLI));
                                    testobj.AddTest(TestResultCollationLoadModulation);



                                    // TEST - 1 //
                                    double maxRectV = 0;
                                    double minRectV = 0;
                                    double maxPRect = 0;
                                    double TotalNDL_VRect = 0;
                                    double NDL_VrectRipple = 0;
                                    // Fills five values from the XCE packet's start time. maxRectV
                                    // and maxPRect are graded, while TotalNDL_VRect and
                                    // TotalNDL_VRect + NDL_VrectRipple become the start and stop
                                    // passed to the mapping; minRectV is not graded.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(qiPkt.dStartTime, out maxRectV, out minRectV, out maxPRect, out TotalNDL_VRect, out NDL_VrectRipple);

                                    // Only the maximum is compared, against an inclusive limit:
                                    // 13.7 V passes and 13.69 V fails.
                                    TestResultRectVoltageStable.UpdateTestResult((maxRectV >= 13.7) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultRectVoltageStable, qiPkt.GlobalPktIndex, TotalNDL_VRect, TotalNDL_VRect + NDL_VrectRipple,
                                                                                                                        "Measured Vrect is " + maxRectV.ToString("##.###") + "V, Limit[>=13.7V]");
                                    testobj.AddTest(TestResultRectVoltageStable);


                                    // TEST - 2 //
                                    TestResultRectPowerStable.UpdateTestResult((maxPRect >= 14.6) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestResultRectPowerStable, qiPkt.GlobalPktIndex, TotalNDL_VRect, TotalNDL_VRect + NDL_VrectRipple,
                                                                                                                    "Measured Prect is" + StaticHelpers.FormatPower(maxPRect, Units.None) + ", Limit[>=14.6W]");
                                    testobj.AddTest(TestResultRectPowerStable);

                                }
                                else
                                {
                                    TestResultCollationLoadModulation.UpdateTestResult(TestResult.FAIL);
                                    TestResultCollationLoadModulation.UpdateTestDesc($"Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(TestResultCollationLoadModulation);
                                }
                            }
                            else
                            {
                                TestResultCollationLoadModulation.UpdateTestResult(TestResult.FAIL);
                                TestResultCollationLoadModulation.UpdateTestDesc($"Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(TestResultCollationLoadModulation);
                            }
                        }
                        else
                        {
                            TestResultCollationLoadModulation.UpdateTestResult(TestResult.INCOMPLETE);
                            TestResultCollationLoadModulation.UpdateTestDesc($"Load ramp was not complete, Verify setup and rerun");
                            testobj.AddTest(TestResultCollationLoadModulation);
                        }
                    }
                    else
                    {
                        TestResultCollationLoadModulation.UpdateTestResult(TestResult.INCOMPLETE);
                        TestResultCollationLoadModulation.UpdateTestDesc($"360kHz PTPhase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(TestResultCollationLoadModulation);
                    }
                }
                else
                {
                    TestResultPwrTxType.UpdateTestResult(TestResult.INCOMPLETE);
                    TestResultPwrTxType.UpdateTestDesc($"Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(TestResultPwrTxType);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation and is only logged. Sub-results added before it
                // stay in testobj, and the remaining steps are simply missing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleMode, $"{testCase.TestId} --> ValidateSubtest(){ex}");

            }
            return (validationStatus);
        }
    }
}

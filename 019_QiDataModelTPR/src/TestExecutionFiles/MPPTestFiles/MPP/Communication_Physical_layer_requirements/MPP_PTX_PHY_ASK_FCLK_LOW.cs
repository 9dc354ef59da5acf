/*
 * Runs an MPP power-transfer capture and checks the captured messages for the load change, a
 * reported Fclk setting of 1, the stable operating point, and the rectified voltage and power at
 * that point. ExecuteTestcase drives the tester and stores the capture, and ValidateTest passes
 * the first stored capture to ValidateSubTest. The clock check runs whether or not the load change
 * was found. The stable-point, Vrect and Prect checks need the load change and follow on from it.
 * Vrect and Prect are also appended to the test case's measurement list.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Communication_Physical_layer_requirements
{
    #region MPP_PTX_PHY_ASK_FCLK_LOW
    public class MPP_PTX_PHY_ASK_FCLK_LOW : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        { return true; }

        /// <summary>
        /// Starts the service and captures only when the test case is selected. It stops the
        /// service in either case and returns false.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType;
                coilType = CoilType.P100M;
                // P100M is used for the test start, phone removal and the stored capture, while
                // load maximizing uses A11.
                ObjComm.startTestCase_MPP(3, coilType, MPP_TestCase_Phase.PTpwr);
                ObjComm.Pol_UserInteractions(TestAction.MaximizeLoad, CoilType.A11, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RemovePhone, coilType);
                ObjComm.waitforvalidMsgs(10, 
                    180, 
                    ObjComm.iFWmsupdateCount,
                    new StatusMessage());
                // Each run appends one helper, and only index 0 is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    default(ComplianceSubtestEnum),
                    coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        /// <summary>
        /// Does nothing without a stored capture. Otherwise it validates the first one and
        /// reapplies the result object's current result; it returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            //>> 1. Applying Generic Global declaration 
            bool isAddResult = false;
            try
            {
                // The Fclk text appears only in descriptions. The check itself compares MPP_FCLR
                // with 1.
                string Fclk = "1.9 kHz";
                //>> 2. Declaring Local Variables
                QITestResult Testcase1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish communication with PTx", 1);
                QITestResult Testcase2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power level 15W", 2);
                QITestResult Testcase3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify ASK modulation clock rate Fclk of {Fclk}", 3);
                QITestResult Testcase4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power transfer reaches stable operating point", 4);
                QITestResult Testcase5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Vrect", 5);
                QITestResult Testcase6 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Prect", 6);

                QIPhaseControl pteal = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                //>> 4. Verifying: Power Transfer Phase  
                if (pteal!=null) 
                {
                    //>> 4.1.Find Expected Usecase << Load current 1071mA
                    AssersionMsg loadRampEnd = null;
                    // Looks up the load message for 15000 in the firmware assertion list.
                    AssersionMsg Irect = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 15000);

                    // loadRampEnd stays null when Irect is null, which later turns the
                    // stable-point check into a Warning.
                    if (Irect != null)
                        loadRampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CentroidLoadState_msg && x.iMsgInd > Irect.iMsgInd);

                    // PASS needs both the load message and a following CentroidLoadState.
                    if (!(Irect == null || loadRampEnd == null))
                    {
                        Testcase2.UpdateTestResult(TestResult.PASS);
                        // Maps the result to the span between the load-state message's start and
                        // stop times.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase2, loadRampEnd.GlobalPktIndex, loadRampEnd.dStartTime, loadRampEnd.dStopTime, $"Load current changed 1071mA at {StaticHelpers.FormatTime(loadRampEnd.dStartTime)}");
                        testobj.AddTest(Testcase2);
                    }
                    else
                    {
                        Testcase2.UpdateTestResult(TestResult.Warning);
                        Testcase2.UpdateTestDesc($"Load current change 1071mA not found, verify setup and rerun");
                        testobj.AddTest(Testcase2);
                    }
                    //>> 4.2.Verifying: ASK modulation clock rate
                    List<AssersionMsg> multyplewindows;
                    // Cast requires every MeasuredValue entry to be an AssersionMsg. Otherwise it
                    // throws, the catch logs it, and only Testcase2 has been added.
                    multyplewindows = QIPktData.allmgs.FindAll(assrmsg => assrmsg.msgCategory == MsgCategory.MeasuredValue).Cast<AssersionMsg>().ToList();
                    if (multyplewindows.Count > 0)
                    {
                        // Only the first MPP_FCLK measurement is checked.
                        AssersionMsg request = multyplewindows.Find(x=> x.msgType == MsgType.MPP_FCLK);
                        
                        if (request != null) 
                        {
                            // A value of 1 gives PASS, and any other value gives a Warning.
                            if (request.MPP_FCLR == 1) 
                            {
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase3, request, $"Configured Fclk to {Fclk}");
                                Testcase3.UpdateTestResult( TestResult.PASS);
                            }
                            else
                            {
                                Testcase3.UpdateTestDesc($"Fclk {Fclk} configuration was not found");
                                Testcase3.UpdateTestResult(TestResult.Warning);
                            }
                        }
                        else 
                        {
                            Testcase3.UpdateTestDesc("Tester unable to measure Fclk");
                            Testcase3.UpdateTestResult(TestResult.Warning);
                        }
                    }
                    else
                    {
                        Testcase3.UpdateTestDesc("Tester unable to measure Fclk");
                        Testcase3.UpdateTestResult(TestResult.Warning);
                    }
                    // Testcase3 is added on every branch.
                    testobj.AddTest(Testcase3);
                    //>> 4.3.Verification: Power Transfer Phase 
                    if (pteal != null)
                    {
                        if (loadRampEnd != null)
                        {
                            // The charge-status message must come after the load change.
                            AssersionMsg ExpectedAssersionMsg = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Chrg_status_msg && x.iMsgInd > loadRampEnd.iMsgInd);

                            if (ExpectedAssersionMsg != null)
                            {
                                // The helper picks the XCE packet from the power-transfer phase
                                // packets relative to the charge-status message.
                                QIMsg msgXCE = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pteal.qIMsgs, ExpectedAssersionMsg);
                                if (msgXCE != null)
                                {
                                    Testcase4.UpdateTestResult( TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase4, msgXCE.GlobalPktIndex, msgXCE.dStartTime, msgXCE.dStopTime, $"Power level stable operating point found at {StaticHelpers.FormatTime(msgXCE.dStartTime)}");
                                    testobj.AddTest(Testcase4);

                                    // The zeros are overwritten, because every out argument is
                                    // assigned by the call.
                                    double Vrect = 0.0; double Irect_value = 0.0; double Prect = 0.0; double stablized_time = 0.0; double stablized_time_period = 0.0;
                                    // Reads the stable rectified values around the XCE start and
                                    // returns the stabilizing time and its period.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE( msgXCE.dStartTime,out Vrect, out Irect_value, out Prect, out stablized_time, out stablized_time_period, "");

                                    // Example: Vrect 13.65 gives FAIL and 13.7 gives PASS.
                                    Testcase5.UpdateTestResult( Vrect >= 13.7 ? TestResult.PASS: TestResult.FAIL);
                                    // Example: stabilizing at 3.2 s with a 0.5 s period maps the
                                    // span 3.2 to 3.7 s.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase5, msgXCE.GlobalPktIndex, stablized_time, stablized_time+ stablized_time_period,
                                        $"Measured Vrect is {Vrect.ToString("##.###")}V, Limit[>=13.7V]");
                                    testobj.AddTest(Testcase5);
                                    // The measurement is keyed by the stabilizing time as a
                                    // string.
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect, stablized_time.ToString(), Vrect, Measurement_Unit.Volt,Measurement_Unit_Prefix.m_small));

                                    // Prect is compared with 14.6 as returned, so 14.6 passes and
                                    // 14.59 fails.
                                    Testcase6.UpdateTestResult(Prect >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Testcase6, msgXCE.GlobalPktIndex, stablized_time, stablized_time + stablized_time_period,
                                        $"Measured Prect is{ StaticHelpers.FormatPower(Prect, Units.MilliWatt) }, Limit[>=14.6W]");
                                    testobj.AddTest(Testcase6);
                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Prect, stablized_time.ToString(), Prect, Measurement_Unit.Watt, Measurement_Unit_Prefix.m_small));
                                }
                                else
                                {
                                    // An XCE that cannot be found is a FAIL.
                                    Testcase4.UpdateTestResult(TestResult.FAIL);
                                    Testcase4.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                    testobj.AddTest(Testcase4);
                                }
                            }
                            else
                            {
                                Testcase4.UpdateTestResult( TestResult.FAIL);
                                Testcase4.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun");
                                testobj.AddTest(Testcase4);
                            }
                        }
                        else
                        {
                            // Reached when Irect or the load-state message was missing.
                            Testcase4.UpdateTestResult(TestResult.Warning);
                            Testcase4.UpdateTestDesc("Load ramp was not complete, Verify setup and rerun");
                            testobj.AddTest(Testcase4);
                        }
                    }
                    else
                    {
                        Testcase4.UpdateTestResult(TestResult.Warning);
                        Testcase4.UpdateTestDesc("360kHz PTPhase packet sequence was not found, Verify setup and rerun");
                        testobj.AddTest(Testcase4);
                    }
                }
                else
                {
                    // Without a power-transfer phase, only Testcase1 is added.
                    Testcase1.UpdateTestResult(TestResult.Warning);
                    Testcase1.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun");
                    testobj.AddTest(Testcase1);
                }
            }
            catch (Exception ex)
            {
                // Sub-results added before an exception stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return isAddResult;
        }
    }
    #endregion MPP_PTX_PHY_ASK_FCLK_LOW
}

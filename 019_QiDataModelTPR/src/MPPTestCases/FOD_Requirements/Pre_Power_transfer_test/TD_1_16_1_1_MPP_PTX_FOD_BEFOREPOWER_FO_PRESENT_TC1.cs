/*
 * Runs a pre-power foreign-object test. ExecuteTestcase starts capture on four power and voltage
 * channels and turns on temperature streaming. It then drives the tester through the power statics
 * phase, walks the operator through placement and position prompts, and stores the captured
 * messages in qIvalidationhelpers. ValidateTest reads the first stored entry, so it must run after
 * ExecuteTestcase. It passes only when a null phase with a Control_Error, a load-end assertion
 * marker, and a maximum temperature of at most 60 °C are all present. While messages are
 * collected, the RTDataManager flag EnableTempMaxValue is set, and it is cleared afterwards.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    public class TD_1_16_1_1_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_1_16_1_1_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            var _retVal = false;
            // Count is the list of the four measurement channels (input and output power and
            // voltage) that Start_Service captures during the run.
            List<MeasurementChannels> Count = new List<MeasurementChannels>();
            Count.Add(MeasurementChannels.Input_Power); Count.Add(MeasurementChannels.Input_Voltage);
            Count.Add(MeasurementChannels.Output_Power); Count.Add(MeasurementChannels.Output_Voltage);
            // Capture starts before the selection check, and Stop_Service below runs in both
            // cases, so an unselected test still opens and closes the service.
            ObjComm.Start_Service(testCase.TestId, Count, true);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Streaming is requested first; the check two steps down then confirms that
                // temperature data actually arrived.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                CoilType _CoilType = CoilType.LowerPower;
                // The thermocouple multiplexer is configured only when temperature data is not
                // already enabled.
                if (FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled == false)

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);

                // Because the stream flag was just set to true, this branch is taken only when
                // TemperatureDataEnabled is also true. If the multiplexer did not deliver data,
                // the flags differ and the Error branch below runs instead.
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {
                    // Turns on maximum-temperature tracking for the run; it is turned off again
                    // after message collection.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;

                    ObjComm.startTestCase_MPP(1, _CoilType, MPP_TestCase_Phase.PowerStatics);
                    // Asks the operator to place the upper coil receiver before the position
                    // instructions are shown.
                    ObjComm.Pol_UserInteractions(TestAction.Plcae, CoilType.Upper, true, true);
                    // To read the position popup messages
                    var enumString = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
                    // Position instructions come from the test case enum. When none exist, no
                    // messages are stored and ValidateTest adds no sub-tests.
                    var enumPosition = EnumHelper.GetRFOPositionsFromENUM(this.testCase.TestCaseEnum);
                    if (enumPosition != null)
                    {
                        // Shows the three position instructions as one dialog and then a fourth
                        // separately; if either is not confirmed with OK, nothing is captured, and
                        // ValidateTest then skips validation.
                        var posOutput = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(enumPosition);
                        if (posOutput != null)
                        {
                            DialogResult rslt = FWAppObj.FWHost.ShowMessage(posOutput[0] + posOutput[1] + posOutput[2], FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                            if (rslt == DialogResult.OK)
                            {
                                // The fourth instruction may be null, in which case an empty
                                // dialog is shown; it still needs OK before capture continues.
                                rslt = FWAppObj.FWHost.ShowMessage(posOutput[3] ?? "", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                                if (rslt == DialogResult.OK)
                                {
                                    // The removal prompt appears only after both position dialogs
                                    // have been confirmed.
                                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Upper, false, true);
                                    ObjComm.waitforvalidMsgs(10, 1800, ObjComm.iFWmsupdateCount, new StatusMessage()); // To wait for the MPP Legacy Messages

                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;// To reset the flag after data collection                         
                                    // Stores this run's messages with the lower-power coil type;
                                    // ValidateTest uses only the first entry in the list.
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSelection, _CoilType));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Messages are still stored when temperature data is missing, so ValidateTest
                    // runs its checks on top of the Error result set here.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoSelection, _CoilType));
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verfiy setup and re-run again.");
                }

            }
            ObjComm.Stop_Service(testCase.TestId);
            // Always returns false; the outcome is carried in testCase.TestResultObject.
            return _retVal;
        }
        public bool ValidateTest()
        {
            var _retVal = false;
            //Validate test results  
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            // Always returns false; sub-test results are added to the test case's result object.
            return _retVal;
        }//Validate step

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            var _retVal = false;
            // Any exception is logged at Info level and swallowed, so only the sub-tests added
            // before the throw remain.
            try
            {
                //Define all the individual tests with appropriate names

                QITestResult targetload_Test = new QITestResult("TD_1_16_1_1 : Establish communication with BSUT", 1);
                QITestResult targetpower_test = new QITestResult("TD_1_16_1_1 : Verify Power Transfer Phase", 2);
                QITestResult temp_Test = new QITestResult("TD_1_16_1_1 : Verify maximum temperature", 3);


                // Looks for a null-type phase that contains a Control_Error message. Without one,
                // only sub-test 1 is reported, as Error.
                var PhaseTransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Null, ExpectedmsginPhase: MsgType.Control_Error);

                if (PhaseTransferPhase != null)
                {
                    // The load-end assertion marks that the tester finished its load step; the
                    // temperature check runs only once it is present.
                    var msgAssersion_end = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Assersion_MSTXLOADEND);
                    if (msgAssersion_end != null)
                    {
                        // Reads the maximum temperature held by RTDataManager while
                        // EnableTempMaxValue was set during ExecuteTestcase.
                        var temp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                        // The limit is inclusive: 60.0 passes, while 60.1 fails.
                        if (temp <= 60)
                        {
                            temp_Test.UpdateTestResult(TestResult.PASS);
                            temp_Test.UpdateTestDesc("Observed temperature during test run is less than 60°c");
                            testobj.AddTest(temp_Test);
                        }
                        else
                        {
                            temp_Test.UpdateTestResult(TestResult.FAIL);
                            temp_Test.UpdateTestDesc("Observed temperature during test run is more than 60°c");
                            testobj.AddTest(temp_Test);
                        }
                    }
                    else
                    {
                        // A missing load-end marker is reported against sub-test 2 as Error, and
                        // no temperature result is added.
                        targetpower_test.UpdateTestResult(TestResult.Error);
                        targetpower_test.UpdateTestDesc($"Maximum power was not regulated during PT phase, verify setup and rerun");
                        testobj.AddTest(targetpower_test);
                    }

                }
                else
                {
                    targetload_Test.UpdateTestResult(TestResult.Error);
                    targetload_Test.UpdateTestDesc($"360Khz power transfer phase was not found, verify setup and rerun");
                    testobj.AddTest(targetload_Test);
                }

            }

            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex); }
            // Always returns false.
            return _retVal;
        }//ValidateSubtest
    }
}

/*
 * Runs and checks an MPP test that watches temperature while the transmitter reaches power
 * transfer. ExecuteTestcase requests four measurement channels and makes sure temperature data is
 * on. It then runs a session with maximum-temperature tracking enabled and shows two operator
 * prompts built from the test case's position inputs. Only after both prompts are confirmed does
 * it wait and store the captured messages. ValidateSubtest finds the 95 W 350 kHz phase and a
 * load-end assertion, then compares the maximum temperature against a limit chosen by the first
 * position input.
 */
using System;
using System.Collections.Generic;

using TelroTra;
using LordeLix;
using TelbeTix;
using AppFrameWork;
using QiDataResultsModel;
using TelroTraTPR;
using System.Windows.Forms;
namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    /// <summary>
    /// The caller must set testCase before calling ExecuteTestcase or ValidateTest.
    /// qIvalidationhelpers gains one capture per run that reaches a store step.
    /// </summary>
    public class TD_1_16_1_2_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC2 : iTestCase
    {
        #region const
        #endregion
        #region fields
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region Enums
        #endregion

        #region ctor

        public TD_1_16_1_2_MPP_PTX_FOD_BEFOREPOWER_FO_PRESENT_TC2()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Static Method

        #endregion
        #region Methods

        #endregion

        #region Properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Public Methods

        public bool ExecuteTestcase()
        {
            bool result = false;
            List<MeasurementChannels> channels = new List<MeasurementChannels>();
            channels.Add(MeasurementChannels.Rectified_Voltage);
            channels.Add(MeasurementChannels.Rectified_Current);
            channels.Add(MeasurementChannels.VOUT);
            channels.Add(MeasurementChannels.IOUT);

            // Requests rectified voltage and current plus output voltage and current for the run.
            // Stop_Service at the end runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, channels, true);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The stream flag is set true first, so the equality check below passes only if
                // TemperatureDataEnabled is true, either already or after
                // ConfigureThermoMux(true). Otherwise the else branch records a ValidationError.
                FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
                CoilType coilAuto = CoilType.auto;
                if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
                if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
                {

                    // EnableTempMaxValue is set before the session and cleared after the wait
                    // below. This brackets the period whose MaxTemperatureValue ValidateSubtest
                    // later reads.
                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                    ObjComm.startTestCase_MPP(2, coilAuto, MPP_TestCase_Phase.BeforePowerFO, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.ptInitialization, CoilType.sCoil, true);
                    TestExecutionStatus go = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();


                    //display pop msg
                    var posinputs = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);

                    if (posinputs != null)
                    {
                        // The returned array must hold at least four strings. The first three are
                        // joined into one prompt, and the fourth is a second prompt, shown as
                        // empty text if null.
                        string[] s = ObjComm.obj_MPPhelper.positionPOPUPForPrePower(posinputs);

                        if (s != null)
                        {
                            var win = FWAppObj.FWHost.ShowMessage(s[0] + s[1] + s[2], FWAppObj.FWHost.AppDisplayName,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                            // Each prompt must be confirmed with OK before the next step. The
                            // close interaction, the wait and the store happen only after both are
                            // confirmed.
                            if (win == DialogResult.OK)
                            {
                                win = FWAppObj.FWHost.ShowMessage(s[3] ?? "", FWAppObj.FWHost.AppDisplayName,
                                 MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                 MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                                if (win == DialogResult.OK)
                                {
                                   ObjComm.Pol_UserInteractions(TestAction.Close, CoilType.sCoil, false);
                                    ObjComm.waitforvalidMsgs(10, 1800, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                                    FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                                    // Nothing is added to qIvalidationhelpers if either prompt is
                                    // not confirmed with OK or no positions are found, and
                                    // ValidateTest then skips validation.
                                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coilAuto));
                                }
                            }
                        }

                    }

                }
                else
                {
                    // Even without temperature data a capture is stored, so ValidateTest still
                    // runs ValidateSubtest. The ValidationError here goes on the test's own result
                    // object, not on a sub-result.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coilAuto));
                    testCase.TestResultObject.UpdateTestResult(TestResult.ValidationError);
                    testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verfiy setup and re-run again.");
                  
                }
            }
            ObjComm.Stop_Service(testCase.TestId);

            return result;
        }

        /// <summary>
        /// Always returns false; reads only the first captured helper, and is skipped when
        /// ExecuteTestcase added none.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0], EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum));
            return result;
        }

        /// <summary>
        /// Adds exactly one sub-result per completed call. Subtest1 is added when the 95 W 350 kHz
        /// phase is missing, subtest2 when no load-end assertion exists, and otherwise subtest3 for
        /// the temperature.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData, string[] rfo)
        {
            bool result = false;
            try
            {
                QITestResult subtest1 = new QITestResult("TD_1_16_1_2 : Establish communication with BSUT", 1);
                QITestResult subtest2 = new QITestResult("TD_1_16_1_2 : Verify Power Transfer Phase", 2);
                QITestResult subtest3 = new QITestResult("TD_1_16_1_2 : Verify maximum temperature", 3);

                QIPhaseControl expectedphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, PowerTransfer_Phase.PTX_95W_350kHz_aa, 0);

                if (expectedphase != null)
                {
                    // Only the presence of a MSG_LOADEND assertion is checked. Its time and value
                    // are not used.
                    AssersionMsg msgLoadEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_LOADEND);
                    if (msgLoadEnd != null)
                    {
                        // Read from the real-time data manager at validation time, so it reflects
                        // what the manager holds then, not anything inside QIPktData.
                        var maxtemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                        int exptempvalue = -1;
                        // rfo comes from GetRFOPositionsFromENUM. If it is null or empty, this
                        // line throws into the catch block and no sub-result is added. A first
                        // position of "3" selects a limit of 80, and any other value selects 60.
                        if (rfo[0].Equals("3"))
                            exptempvalue = 80;
                        else
                            exptempvalue = 60;
                        // The limit is inclusive. With rfo[0] equal to "3", a maximum of 80 passes
                        // and 80.1 fails; with any other first position, 60 passes and 61 fails.
                        if (maxtemp <= exptempvalue)
                        {
                            subtest3.UpdateTestResult(TestResult.PASS);
                            subtest3.UpdateTestDesc("Observed temperature during test run is less than 60c");
                        }
                        else
                        {
                            subtest3.UpdateTestResult(TestResult.FAIL);
                            subtest3.UpdateTestDesc("Observed temperature during test run is more than 60c");
                        }
                        testobj.AddTest(subtest3);
                    }
                    else
                    {
                        subtest2.UpdateTestResult(TestResult.ValidationError);
                        subtest2.UpdateTestDesc("Maximum power was not regulated during PT phase, verify setup and rerun");
                        testobj.AddTest(subtest2);
                    }
                }
                else
                {
                    subtest1.UpdateTestResult(TestResult.ValidationError);
                    subtest1.UpdateTestDesc("360Khz power transfer phase was not found, verify setup and rerun");
                    testobj.AddTest(subtest1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed, and the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex?.ToString());
            }

            return result;
        }
        #endregion

    }
}

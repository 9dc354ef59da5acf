/*
 * Runs a TX FOD-operate temperature test with the MP_TESTER_MP_2 coil and an 80 °C limit, but only
 * for the EPP_2_0_0 profile; any other profile is marked PASS without testing. ExecuteTestcase
 * asks the operator to wire the thermomux and, for a selected case, calls Run_5_4_3_5_REACT. That
 * method starts the data service with temperature channels, configures the tester, starts the BSUT
 * test mode, waits for messages and then grades the peak temperature recorded during that window.
 * ValidateTest makes no checks, so the verdict set by Run_5_4_3_5_REACT stands.
 */
using AppFrameWork;
using LordeLix;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Passed to the wait call as its message count; nothing in this class changes it from 0.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Each run that reaches grading appends its peak, so repeated runs on one instance
        /// accumulate values.
        /// </summary>
        List<double> itempvalues = new List<double>();

        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bIsAbort = false;
            // A profile other than EPP_2_0_0 gets PASS with a not-applicable description and no
            // hardware activity.
            if (QIHelper._dutProfile == DutProfile.EPP_2_0_0)
            {
                int iVal = 0;
                WebUIMessageReply Msgreply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                // The wiring prompt is shown even when the case is not selected; only a selected
                // case runs the measurement.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CommonHelper.IsSkip_testCase = false;
                    CoilType _coiltype = CoilType.MP_TESTER_MP_2;
                    // 80 is the limit in °C, and the measured peak must stay strictly below it.
                    Run_5_4_3_5_REACT(testCase.TestResultObject, _coiltype, 80);
                }
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test case is only applicable to EPP BSUT's.");
            }
            return bIsAbort;
        }

        public bool ValidateTest()
        {
            bool flag = false;
            try
            {

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return flag;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgList = new List<StatusMessageElement>();
            // One expected Power message, keyed on COMM_FLAG_FUNCTIONAL, with texts for its
            // received and not-yet-received states. The count of 1 passed to StatusMessage matches
            // this single element.
            StatusMessageElement statusMessageElement3 = new StatusMessageElement(MsgType.Power, false, 1, MsgDecodedEnum.COMM_FLAG_FUNCTIONAL, null);
            statusMessageElement3.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgList.Add(statusMessageElement3);
            return new StatusMessage(statusMsgList, 1);
        }

        public bool Run_5_4_3_5_REACT(QITestResult qITestResult, CoilType coilType, int MaxTemp)
        {
            bool bHardFail = false;

            List<MeasurementChannels> ireq_Channels = new List<MeasurementChannels> { MeasurementChannels.Channel_A, MeasurementChannels.Channel_B, MeasurementChannels.Channel_C, MeasurementChannels.Channel_D, MeasurementChannels.Ambient, MeasurementChannels.FOD_Temperature };

            // The reset runs before Start_Service, so the two stream flags checked next reflect
            // this start.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, ireq_Channels, true, 495);

            // Both flags must be set for the test to go ahead. Otherwise the run ends as a hard
            // fail without touching the tester configuration.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true);

                FWAppObj.FWHost.ShowMessage("Place the TPR#7 coil with FO#3pos = Offsetmax to know the critical positon at whcih BSUT enters Power transfer phase, Once it is stabilized move the FOD to center and record temperature.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Peak tracking is turned on before the test mode starts and off right after the
                // wait, so MaxTemperatureValue covers the whole powered window.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = false; //to prevent restart of wpt at config max temp
                // This static flag stays true after the run, so any later test case that reads it
                // sees true.
                QIHelper.isFODWithNoLoadRamp = true;
                ObjComm.StartTestCase((int)BSUTtestmode.ENHANCED_FOD_OPERATE_MODE, (int)HIDSubcode.FOD_ADJUSTMENT, coilType, true, false, false);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureReceivedPowerOffsetVal(false, 335);
                // Waits using the three-minute timing parameter and the status list from
                // AddStatusMsgs, and passes in the same MaxTemp limit that is used for grading
                // below.
                bool iResult = ObjComm.waitforvalidMsgsFOD_detach(10, ObjComm.QITimingParameters._3_MinutesDelay, iFWmsgCount, AddStatusMsgs(), 120, MaxTemp);

                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
                double dMaxTemp = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
                itempvalues.Add(dMaxTemp);
                // The comparison is strict: with MaxTemp at 80, a peak of 79.95 passes and 80.0
                // fails.
                if (dMaxTemp < MaxTemp)
                    qITestResult.UpdateTestResult(TestResult.PASS);
                else
                    qITestResult.UpdateTestResult(TestResult.FAIL);

                // The format "##.###" prints up to three decimals and drops trailing zeros, so
                // 79.5 is shown as "79.5".
                qITestResult.UpdateTestDesc("FO's temperature is :" + dMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp.ToString() + " °C]");
                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", MaxTemp.ToString(), Measurement_Unit.degreeCelsius, "None"));
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // A missing temperature stream is returned as a hard fail and recorded as
                // QI_Abort, not FAIL.
                bHardFail = true;
                ObjComm.Stop_Service(testCase.TestId);
                qITestResult.UpdateTestResult(TestResult.QI_Abort);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
            }

            return bHardFail;
        }
    }
}

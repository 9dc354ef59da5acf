/*
 * Runs a TX FOD-operate temperature test with the MP_TESTER_SENSOLUTION coil and an 80 °C limit,
 * but only for the EPP_2_0_0 profile; any other profile is marked PASS. ExecuteTestcase asks the
 * operator to wire the thermomux and, for a selected case, calls Run_5_4_3_5_REACT. That method
 * starts the data service, selects the coil and starts the BSUT test mode. It then sets
 * received-power range offsets chosen from the potential power and asks the tester to negotiate
 * guaranteed power before the wait begins. The peak temperature seen during the wait decides PASS
 * or FAIL, and ValidateTest adds no checks.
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
    public class TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1a : iTestCase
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
        /// Handed to the wait call as its message count and never changed in this class.
        /// </summary>
        int iFWmsgCount = 0;
        /// <summary>
        /// Collects the peak from each run that reaches grading.
        /// </summary>
        List<double> itempvalues = new List<double>();

        public TD_5_4_3_5_Test_MP_TX_FOD_OPERATE_FOD_REACT_TC1a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bIsAbort = false;
            // Any other profile gets PASS with a not-applicable description and no hardware
            // activity.
            if (QIHelper._dutProfile == DutProfile.EPP_2_0_0)
            {
                int iVal = 0;
                WebUIMessageReply Msgreply = FWAppObj.FWHost.ShowMessage("Please connect the Ambient temperature measuring probe to Channel-1 and FOD to Channel-2 of thermomux.", "", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                // The wiring prompt is shown even when the case is not selected; only a selected
                // case runs the measurement.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CommonHelper.IsSkip_testCase = false;
                    // This coil type is passed on to both coil selection and StartTestCase.
                    CoilType _coiltype = CoilType.MP_TESTER_SENSOLUTION;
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

            // The reset runs before Start_Service, so the stream flags tested next reflect this
            // start.
            FWAppObj.FWHost.RTDataManager.ResetDataManager();
            ObjComm.Start_Service(testCase.TestId, ireq_Channels, true, 495);

            // Without both temperature flags the test cannot be graded, so the else branch stops
            // the service and aborts.
            if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable && FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(coilType, true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureRefQ_Factor(true);

                FWAppObj.FWHost.ShowMessage("Place the TPR#MP3 coil with FO#3pos = Offsetmax to know the critical positon at whcih BSUT enters Power transfer phase, Once it is stabilized move the FOD to center.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                // Peak tracking is on from just before StartTestCase until just after the wait, so
                // the reported maximum covers that whole window.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                QIHelper.IsFODTestEnabled = false; //to prevent restart of wpt at config max temp
                // This static flag stays true after the run and carries over to any later reader.
                QIHelper.isFODWithNoLoadRamp = true;
                ObjComm.StartTestCase((int)BSUTtestmode.ENHANCED_FOD_OPERATE_MODE, (int)HIDSubcode.FOD_ADJUSTMENT, coilType, true, false, false);

                // Offsets depend on CommonHelper.PotentialPowerValue as read after StartTestCase.
                // Above 10 (for example 15), all three ranges get 705; at exactly 10 or below,
                // they get 470. Each range's second value is 0.
                if (CommonHelper.PotentialPowerValue > 10)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 705, 705, 705 }, new List<double>() { 0, 0, 0 });
                else
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.rPMultiRangeOffset(true, new List<int>() { 470, 470, 470 }, new List<double>() { 0, 0, 0 });

                // Issued after the offsets are set and before the wait begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);

                // Uses the three-minute timing parameter, the single-element status list, and the
                // same MaxTemp limit that decides PASS below.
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

                // The format "##.###" drops trailing zeros, so 79.5 is printed as "79.5".
                qITestResult.UpdateTestDesc("FO's temperature is :" + dMaxTemp.ToString("##.###") + " °C, Spec Limit is [ <" + MaxTemp.ToString() + " °C]");
                // The logged measurement value is the measured peak, not the limit MaxTemp.
                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Temperature", "", dMaxTemp.ToString(), Measurement_Unit.degreeCelsius, "None"));
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // A missing thermomux stream is returned as a hard fail and reported as QI_Abort.
                bHardFail = true;
                ObjComm.Stop_Service(testCase.TestId);
                qITestResult.UpdateTestResult(TestResult.QI_Abort);
                qITestResult.UpdateTestDesc("Unable to get Thermomux Data, Verify setup and re-run again.");
            }

            return bHardFail;
        }
    }
}

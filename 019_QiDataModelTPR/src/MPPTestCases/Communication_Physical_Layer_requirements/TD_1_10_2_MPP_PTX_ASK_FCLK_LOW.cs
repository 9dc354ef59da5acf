/*
 * Runs test case 2 and then grades a single high-load step, the ASK demodulation clock setting and
 * the power delivered once the load is stable. ExecuteTestcase starts the service and the MPP case
 * with a 2.5W coil, prompts the operator, waits for messages and stores one validation helper.
 * ValidateTest passes the first helper to ValidateSubtest. That method looks for a quantitative
 * power transfer phase, a 1071 mA load change, a clock-rate configuration message and a
 * configuration end message. After the end message it looks for a stable operating point, where it
 * samples real-time Vrect and derives Prect from the 1071 mA load.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.IO.Compression;

using QiDataResultsModel;
namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    //TD_1_10_2: ASK modulation clock rate Fclk of 1.9KHz at 15W
    public class TD_1_10_2_MPP_PTX_ASK_FCLK_LOW : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;

            }
        }
        private TestCaseDetails testObj = null;

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// Holds one capture per selected run; only index 0 is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {

            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }

        }



        public TD_1_10_2_MPP_PTX_ASK_FCLK_LOW()
        {

            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bReturn = false;

            ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType BNType = CoilType.Taptic_Coil_2P5W;
                // Registers case number 2 with the 2.5W coil type and the third power transfer
                // phase, ahead of the operator prompts.
                ObjComm.startTestCase_MPP(2, BNType, MPP_TestCase_Phase.MPP_3rd_Power_Transfer_Phase, true);
                ObjComm.Pol_UserInteractions(TestAction.LoadaTPD, CoilType.Power_Transmitter, true);
                ObjComm.Pol_UserInteractions(TestAction.PlaceUnderCoil, BNType);

                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTX_EstablishCommunication, BNType));
            }

            ObjComm.Stop_Service(this.testCase.TestId);

            return bReturn;
        }

        public bool ValidateTest()
        {
            bool bReturn = false;
            // With an empty list nothing is recorded here; only a capture is graded.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            return bReturn;
        }

        /// <summary>
        /// The load check and the Fclk check each add a record whatever the other's outcome. Only
        /// the stability, Vrect and Prect checks depend on the configuration end message. Any
        /// exception is logged and the method returns, keeping any records already added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bReturn = false;

            try
            {
                QITestResult CommunicationTest = new QITestResult("TD_1_10_2 : Establish communication with BSUT", 1);
                QITestResult power_setcheck = new QITestResult("TD_1_10_2 : Verify power level 15W", 2);
                QITestResult MF_TEST = new QITestResult("TD_1_10_2 : Verify ASK modulation clock rate Fclk of 1.9KHz", 3);
                QITestResult PT_OPPoint_TEST = new QITestResult("TD_1_10_2 : Verify power transfer reaches stable operating point", 4);
                QITestResult vrect_power_TEST = new QITestResult("TD_1_10_2 : Verify Vrect", 5);
                QITestResult prect_power_TEST = new QITestResult("TD_1_10_2 : Verify and Prect", 6);

                // The whole check rests on this quantitative fifty-percent duty cycle phase
                // searched from index 0; its messages are the pool for the stability window.
                QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.MPP_STD_FiftyPercentDutyCycle, 0, 0, MsgType.Quantitative_UFOMessage);
                if (PT_Phase != null)
                {
                    // Searched across every assertion message with no time window, so a 1071 mA
                    // change anywhere in the capture passes the 15W check.
                    AssersionMsg loadchangeMsg = ObjComm.obj_MPPhelper
                    .Get_ExactloadMessageIn_mA(QIPktData.FWassersionMsgs, 1071, EloadMode.Actual);
                    if (loadchangeMsg != null)
                    {
                        power_setcheck.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(power_setcheck, loadchangeMsg, "Load current changed 1071mA at " + StaticHelpers.FormatTime(loadchangeMsg.dStartTime));
                        testobj.AddTest(power_setcheck);
                    }
                    else
                    {
                        power_setcheck.UpdateTestResult(TestResult.NOT_EXECUTED);
                        power_setcheck.UpdateTestDesc("Load current change 1071mA not found, verify setup and rerun", -1);
                        testobj.AddTest(power_setcheck);
                    }

                    // Find returns the first clock-rate configuration message in list order; later
                    // ones are not examined.
                    AssersionMsg validatemessage = QIPktData.FWassersionMsgs.Find(x => x.msgType == AMsgType.ConfigAskDemodulationClockRateMsgType);
                    if (validatemessage != null)
                    {
                        // An MPP_FCLR of 1 is reported as the 1.9 KHz setting, and any other value
                        // fails.
                        if (validatemessage.MPP_FCLR == 1)
                        {
                            MF_TEST.UpdateTestDesc("Configured Fclk to 1.9 KHz", -1);
                            MF_TEST.UpdateTestResult(TestResult.PASS);
                        testobj.AddTest(MF_TEST);
                        }
                        else
                        {
                            MF_TEST.UpdateTestDesc("Configure Fclk value was not 1.9 KHz", -1);
                            MF_TEST.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(MF_TEST);
                        }
                    }
                    else
                    {
                        MF_TEST.UpdateTestDesc("Tester unable to measure Fclk", -1);
                        MF_TEST.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testobj.AddTest(MF_TEST);
                    }

                    if (PT_Phase != null)
                    {
                        // Stability is measured from the end of the demodulation-rate
                        // configuration, compared by message index rather than by time.
                        AssersionMsg loadchange_Configure_625mA_end = QIPktData.FWassersionMsgs.Find(x => x.msgType == AMsgType.ConfigAskDemodulationrateEndMsgType);
                        if (loadchange_Configure_625mA_end != null)
                        {
                            // Keeps quantitative messages whose iMsgInd is strictly greater than
                            // the end message's index.
                            List<QIMsg> FilteredMessages_360 = PT_Phase.qIMsgs.FindAll(x => x.iMsgInd > loadchange_Configure_625mA_end.iMsgInd && x.msgType == MsgType.Quantitative_UFOMessage);
                            // Called with 3 and 10; a result above zero is the message index of
                            // the stable point.
                            int j = ObjComm.obj_MPPhelper.IsconsecutiveXCE(PT_OPPoint_TEST, out _, out _, FilteredMessages_360, 3, 10);
                            if (j > 0)
                            {
                                PT_OPPoint_TEST.UpdateTestResult(TestResult.PASS);
                                QIMsg pTestMessage = FilteredMessages_360.Find(x => x.iMsgInd == j);
                                if (pTestMessage != null)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(PT_OPPoint_TEST, pTestMessage, "Power level stable operating point found at " + StaticHelpers.FormatTime(pTestMessage.dStartTime));
                                testobj.AddTest(PT_OPPoint_TEST);
                                
                                // Averages real-time Vrect over 0.01 s from the stable message's
                                // start time; the mapping below covers the same span.
                                double dVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)RealTimeParameters.Vrect, pTestMessage.dStartTime, 0.01);
                                // Passes at 13.7 V or above, so 13.8 V passes and 13.6 V fails.
                                vrect_power_TEST.UpdateTestResult(dVrect >= 13.7 ? TestResult.PASS : TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrect_power_TEST, pTestMessage.GlobalPktIndex, pTestMessage.dStartTime, pTestMessage.dStartTime + 0.01, "Measured Vrect is " + StaticHelpers.FormatVolt(dVrect, Units.MILLI, 3));
                                testobj.AddTest(vrect_power_TEST);

                                // Prect is Vrect times the 1071 mA load in amperes. Vrect at the
                                // 13.7 V floor gives about 14.67 W, just above the 14.6 W bound,
                                // while 13.6 V gives about 14.57 W and fails.
                                double dPrect = dVrect * 1071 / 1000;
                                prect_power_TEST.UpdateTestResult(dPrect >= 14.6 ? TestResult.PASS : TestResult.FAIL);
                                prect_power_TEST.UpdateTestDesc("Measured Prect is" + StaticHelpers.FormatPower(dPrect), -1);
                                testobj.AddTest(prect_power_TEST);
                            }
                            else
                            {
                                // Without a stable point, Vrect and Prect are not measured, so
                                // only this FAIL is reported for the later checks.
                                PT_OPPoint_TEST.UpdateTestResult(TestResult.FAIL);
                                PT_OPPoint_TEST.UpdateTestDesc("Power level stable operating point was not found, Verify setup and rerun", -1);
                                testobj.AddTest(PT_OPPoint_TEST);
                            }
                        }
                        else
                        {
                            // Without the configuration end message there is no start index for
                            // the window, so the stability check is marked NOT_EXECUTED.
                            PT_OPPoint_TEST.UpdateTestResult(TestResult.NOT_EXECUTED);
                            PT_OPPoint_TEST.UpdateTestDesc("1071mA configuration was failed, Verify setup and rerun", -1);
                            testobj.AddTest(PT_OPPoint_TEST);
                        }
                    }
                    else //if PT point not found report message
                    {
                        PT_OPPoint_TEST.UpdateTestResult(TestResult.NOT_EXECUTED);
                        PT_OPPoint_TEST.UpdateTestDesc("360KHz PTPhase packet sequence was not found, Verify setup and rerun", -1);
                        testobj.AddTest(PT_OPPoint_TEST);
                    }

                }
                else //no 360k phase found
                {
                    // Without the power transfer phase, none of the other checks run and only the
                    // communication record is added.
                    CommunicationTest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    CommunicationTest.UpdateTestDesc("Power transfer phase sequence not found, verify setup and rerun", -1);
                    testobj.AddTest(CommunicationTest);
                }
            }
            catch (Exception e)
            {
                // The exception is written to the debug log with the test id; records already
                // added to testobj remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }

            return bReturn;
        }

    }
}

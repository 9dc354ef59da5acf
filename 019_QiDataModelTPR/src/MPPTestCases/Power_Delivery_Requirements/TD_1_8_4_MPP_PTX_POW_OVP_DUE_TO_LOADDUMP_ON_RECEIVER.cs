/*
 * Runs a Qi MPP overvoltage test on the transmitter: after a load dump on the receiver, the
 * rectifier voltage must stay below 20.4. It follows the same execute-then-validate pattern as the
 * gain sweep, capturing one QIvalidationhelper snapshot for the TPC coil. Execution is gated on
 * QIHelper.MaximumGainPosition, which the gain sweep publishes. Validation walks a fixed chain of
 * prerequisites: load-modulation phase, 12 V regulation, 584 mA load, consecutive control errors,
 * then the 80 mA load change. The chain stops at the first missing step, and later subtests are
 * then never added.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.MPPTestCases.Power_Delivery_Requirements
{
    public class TD_1_8_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        private TestCaseDetails testObj = null;


        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_8_4_MPP_PTX_POW_OVP_DUE_TO_LOADDUMP_ON_RECEIVER()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool _bResult = false;
            ComplianceTestEnum testId = testCase.TestCaseEnum;
            // Proceeds when a gain position has been published (not -1), or when the test enum is
            // TD_1_6_3 or TD_1_6_4. In every other case the user is told to run the gain sweep
            // first, and no service is started.
            if (!(QIHelper.MaximumGainPosition == -1 && testId != ComplianceTestEnum.TD_1_6_3 ) || testId == ComplianceTestEnum.TD_1_6_4)
            {
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType Tx = CoilType.TPC;
                    ObjComm.startTestCase_MPP(4, Tx, MPP_TestCase_Phase.PTx_phase4, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Place_Valid_COIL, CoilType.PRC, true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove_COIL, Tx);


                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.basic_ping, Tx));                  
                    
                }

                ObjComm.Stop_Service(testCase.TestId, null);
                return _bResult;
            }
            else
            {
                FWAppObj.FWHost.ShowMessage("please run 1.6.3 GainSweep Testcase before 1.6.4");
                return false;
            }
        }
        public bool ValidateTest()
        {
            bool _bRes = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return _bRes;
        }
        /// <summary>
        /// Each subtest is added only when its step is reached. sub1 appears only when the
        /// load-modulation phase is missing, and sub2 is added as passed as soon as the 584 mA load
        /// assertion is found.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _bRes=false;
            try
            {
                QITestResult sub1 = new QITestResult("TD_1_8_4 : Verify Power Transfer Phase", 1);
                QITestResult sub2 = new QITestResult("TD_1_8_4 : Verify Load & voltagelevel", 2);
                QITestResult sub3 = new QITestResult("TD_1_8_4 : Verify 5 consecutiveXCEpackets", 3);
                QITestResult sub4 = new QITestResult("TD_1_8_4 : Verify load current", 4);
                QITestResult sub5 = new QITestResult("TD_1_8_4 : Verify & measure Vrect_max after change in load current", 4);
                QIPhaseControl ExtLoadphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_delivery, msgindex: QI_Msg_Index.BeforeStart, msgType: MsgType.PTX_Load_Modulation);
                if (ExtLoadphase != null)
                {
                    // Needs an assertion of raw message type 4091 whose regulation value is
                    // exactly 12000 mV; any other voltage sends the check to the "not regulated to
                    // 12V" branch.
                    AssersionMsg msg12V = QiPktData.FWassersionMsgs.Find(x => (int)x.msgType == 4091
                    && x.voltRegulationVal_mV == 12000);
                    if (msg12V != null)
                    {
                        // Looks up the assertion of the exact 584 mA constant-load step in the
                        // tester's assertion list.
                        AssersionMsg loadMsg = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 584, EloadMode.Constant_load);
                        if (loadMsg != null)
                        {
                            sub2.UpdateTestResult(TestResult.Passed_NR);
                            testobj.AddTest(sub2);
                            List<QIMsg> Valmsgs = ExtLoadphase.qIMsgs.FindAll(x => x.msgType == MsgType.PTX_Load_Modulation);
                            // The helper returns a positive index only when it finds the
                            // consecutive control-error run among the phase's load-modulation
                            // packets; 0 or a negative value counts as not found.
                            int index = ObjComm.obj_MPPhelper.IsconsecutiveXCE(sub3, Valmsgs);
                            if (index > 0)
                            {
                                sub3.UpdateTestResult(TestResult.Passed_NR);
                                testobj.AddTest(sub3);
                                // The 80 mA constant-load assertion marks the load drop; its start
                                // time anchors the voltage measurement.
                                AssersionMsg OCP_ExitMsg = ObjComm.obj_MPPhelper.Get_ExactloadMessageIn_mA(QiPktData.FWassersionMsgs, 80, EloadMode.Constant_load);
                                if (OCP_ExitMsg != null)
                                {
                                    sub4.UpdateTestResult(TestResult.Passed_NR);
                                    testobj.AddTest(sub4);
                                    // Reads channel 2 over a span of 2 starting 1.0 before the 80
                                    // mA step, so the window covers the transition on both sides.
                                    double value = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, OCP_ExitMsg.dStartTime - 1.0, 2, out double minValue, out double maxValue);
                                    // Only the peak of that window is judged: a single sample at
                                    // or above 20.4 fails sub5, whatever the average is.
                                    if (maxValue < 20.4)
                                        sub5.UpdateTestResult(TestResult.Passed_NR);
                                    else
                                        sub5.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(sub5);
                                }
                                else
                                {
                                    sub4.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                    sub4.UpdateTestDesc("Load current 80mA was not" + StaticHelpers.FormatCurrent(80) +" ");
                                    testobj.AddTest(sub4);
                                }
                            }
                            else
                            {
                                sub3.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                                sub3.UpdateTestDesc("Consecutive Packet was not found");
                                testobj.AddTest(sub3);
                            }
                        }
                        else
                        {
                            sub2.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                            sub2.UpdateTestDesc("Unable to measure the currrent ,verify & rerun the testcase");
                            testobj.AddTest(sub2);
                        }

                    }
                    else
                    {
                        sub2.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                        sub2.UpdateTestDesc("Rectifier voltage was not regulated to 12V");
                        testobj.AddTest(sub2);
                    }
                }
                else
                {
                    sub1.UpdateTestResult(TestResult.Test_Could_Not_Be_Verified);
                    sub1.UpdateTestDesc("Tester could not establish communication with BSUT");
                    testobj.AddTest(sub1);
                }
               
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex?.ToString());
            }
            return _bRes;
        }
    }
}

/*
 * Runs and grades an MPP test that measures the no-power time between an end of power transfer and
 * the next digital ping. ExecuteTestcase drives the tester through ObjComm between Start_Service
 * and Stop_Service and, when the subtest is selected, stores the captured messages as a
 * QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubtest, or marks the
 * test UN when nothing was captured. ValidateSubtest needs, in order: an identification phase with
 * an ID packet and no matching extended packet, a detach phase directly after it that holds the
 * stop packet, and a ping phase after the detach.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Communication_Protocol_requirements.Ping_and_Identification_Phase
{
    public class TD_1_10_2_6_MPP_PTX_CPX_PNG_T_NOPOWER_RESET : iTestCase
    {
        #region Private Declarations

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// One helper is appended per selected execution, and only index 0 is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Public Declarations

        public QiDataResultsModel.TestCaseDetails testCase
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

        #region Constructor

        public TD_1_10_2_6_MPP_PTX_CPX_PNG_T_NOPOWER_RESET()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        #endregion

        #region Helper functions

        /// <summary>
        /// Returns false on every path. Stop_Service runs whether or not the subtest is selected,
        /// and startTestCase_MPP is given ToDetach as the phase to run to.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;

            //Step1: Service mode start
            ObjComm.Start_Service(testCase.TestId);

            //Execute test steps and capture data only when subtest is selected for execution
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                CoilType applyLoad = CoilType.LOAD_125X125;

                //Step2
                ObjComm.startTestCase_MPP(6, applyLoad, MPP_TestCase_Phase.ToDetach, true, true);

                //Step3: Apply Load
                ObjComm.Pol_UserInteractions(TestAction.APPLY_BSUT_COIL, CoilType.BSUT_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.APPLY_LOAD_COIL, applyLoad);

                //Step4
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);

                //Validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRTX_MPP_BASELINE_LOAD, CoilType.LOAD_125X125));
            }

            //Stop - Issue STOP to tester
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public bool ValidateTest()
        {
            bool Status = false;

            // With no captured helper, the test is set to UN with a rerun message. Otherwise,
            // after the sub-results are added, the result object's own verdict is passed back to
            // UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate test with captured data
                ValidateSubtest(testCase.TestResultObject, (qIvalidationhelpers[0]));

                //Update final Testcase verdict
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UN);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }


            return Status;
        }

        /// <summary>
        /// Each missing step records a single UN result and stops; only a complete chain reaches
        /// the tnopower result. Returns false on every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;

            #region QITestResults declarations
            QITestResult Identification_Res = new QITestResult("TD_1_10_2_6 : Verify identification phase", 1);
            QITestResult ID_Res = new QITestResult("TD_1_10_2_6 : Verify XID packet after ID packet", 2);
            QITestResult Detach_Res = new QITestResult("TD_1_10_2_6 : Verify detach phase after ID phase", 3);
            QITestResult InsufficientPower_Res = new QITestResult("TD_1_10_2_6 : Verify tnopower", 4);
            #endregion

            try
            {
                QIPhaseControl Id_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0,MsgType.Identification);
                if(Id_phase != null)
                {
                    QIMsg ID = Id_phase.qIMsgs.Find(x => x.msgType == MsgType.Identification);
                    if(ID != null)
                    {
                        // Matches a message whose type equals the sum of the two enum values;
                        // finding one makes ID_Res UN, and finding none passes it.
                        QIMsg XID = Id_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Identification + (int)MsgType.Extended_Identification);
                        if(XID == null)
                        {
                            ID_Res.UpdateTestResult(TestResult.PASS);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ID_Res, ID);

                            // The detach phase must have exactly the next phase index after the
                            // identification phase; a detach that appears later does not count.
                            QIPhaseControl Detach_phase = QIPktData.QIPhaseControl.Find(x => x.index == Id_phase.index + 1 && x.PhaseType == Phase_Type.Detach);
                            if(Detach_phase != null)
                            {
                                // The stop packet is matched by the summed value of
                                // End_Power_Transfer and FC.
                                QIMsg PwrStop = Detach_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.End_Power_Transfer + (int)MsgType.FC);
                                if (PwrStop != null)
                                {
                                    // The ping search starts at the detach phase's index, so the
                                    // ping measured is one that follows the detach.
                                    QIPhaseControl Ping_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, Detach_phase.index, 0, MsgType.Digital_Ping);
                                    QIMsg Ping = Ping_phase.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Digital_Ping);
                                    // Measured by the helper's tNopower rule from the stop packet
                                    // to the ping; the result is mapped to the window from
                                    // PwrStop's stop time to the ping's start time.
                                    double tnopower = ObjComm.obj_MPPhelper.VerifyTimingParams(PwrStop,Ping,MPP_TimingParam.tNopower);
                                    // Coil channel data is logged for the stop packet's own
                                    // start-to-stop span.
                                    ObjComm.obj_MPPhelper.LogCoilChnlData(PwrStop.dStartTime, PwrStop.dStopTime);
                                    // The value is compared in seconds and then scaled by 1000 for
                                    // the message: 0.062 passes and shows as 62 ms, while 0.049
                                    // fails.
                                    if (tnopower >= 0.05)
                                        InsufficientPower_Res.UpdateTestResult(TestResult.PASS);
                                    else
                                        InsufficientPower_Res.UpdateTestResult(TestResult.FAIL);

                                    tnopower = tnopower * 1000;
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(InsufficientPower_Res, PwrStop.GlobalPktIndex, PwrStop.dStopTime, Ping.dStartTime, "Measured t_nopower between two pings is " + StaticHelpers.FormatTime(tnopower, Units.MILLI));
                                    testobj.AddTest(InsufficientPower_Res);
                                }
                                else
                                {
                                    Detach_Res.UpdateTestDesc("Detach was not found. Verify setup and rerun.");
                                    Detach_Res.UpdateTestResult(TestResult.UN);
                                    testobj.AddTest(Detach_Res);
                                }
                            }
                            else
                            {
                                Detach_Res.UpdateTestDesc("Detach phase was not found immediately after identification phase. Verify setup and rerun.");
                                Detach_Res.UpdateTestResult(TestResult.UN);
                                testobj.AddTest(Detach_Res);
                            }

                           
                        }
                        else
                        {
                            ID_Res.UpdateTestResult(TestResult.UN);
                            // The UN result is mapped to the XID packet itself, so the report
                            // points at the packet that broke the check.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ID_Res, XID, "XID packet was found after ID packet. Verify setup and rerun.");
                            testobj.AddTest(ID_Res);
                        }
                    }
                    else
                    {
                        ID_Res.UpdateTestDesc("ID packet was not found. Verify setup and rerun.");
                        ID_Res.UpdateTestResult(TestResult.UN);
                        testobj.AddTest(ID_Res);
                    }
                }
                else
                {
                    Identification_Res.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    Identification_Res.UpdateTestResult(TestResult.UN);
                    testobj.AddTest(Identification_Res);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation with a debug log entry and leaves results already
                // added to testobj in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Tester, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return status;
        }

        #endregion
    }
}

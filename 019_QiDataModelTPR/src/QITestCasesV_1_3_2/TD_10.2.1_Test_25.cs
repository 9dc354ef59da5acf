/*
 * Runs one test case that checks whether a base station under test keeps powering a Z85
 * high-tolerance coil at a 1000 mA load for at least a minute. ExecuteTestcase does its work only
 * when the case is selected: it starts the message service, resets the message cursor, calls
 * RunFOD, stores the updated messages in a validation helper and stops the service. RunFOD
 * configures the tester, prompts the operator to remove and then place the coil, waits for
 * messages, and writes its verdict into the QITestResult it is given. ValidateTest does no
 * checking and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    public class TD_10_2_1_Test_25 : iTestCase
    {

        public TestCaseDetails testCase
        {
            get { return testObj; }

            set { testObj = value; }
        }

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

        private QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Cursor into FWAserMsgList: RunFOD grades only the entries after it and then moves it to
        /// the list length, and ExecuteTestcase resets it to 0 before each run.
        /// </summary>
        int iFWmsgCount = 0;
        int icount = 0;
        /// <summary>
        /// Takes the tester communication object from QI_TesterCommCfg.GetTesterCommCfgObject and
        /// starts with an empty helper list, so qIvalidationhelpers can be appended to without a
        /// null check.
        /// </summary>
        public TD_10_2_1_Test_25()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool bRet = false;

            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.Start_Service(testCase.TestId);
                // With the cursor at 0, RunFOD slices FWAserMsgList from its first entry.
                iFWmsgCount = 0;
                CommonHelper.IsSkip_testCase = false;
                // 1000 is passed as the maximum load in mA, and RunFOD's pass check looks for a
                // reported load of exactly 1000.
                RunFOD(1000, testCase.TestResultObject);
                // Getupdatedmsgs is read while the service is still running, before Stop_Service
                // on the next line.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Single, CoilType.Z85_high_tolerance));
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            return bRet;
        }


        public bool ValidateTest()
        {
            bool bRet = false;



            return bRet;
        }


        /// <summary>
        /// Configures and drives one FOD run, then grades it from the captured messages. Results
        /// reach the caller only through qITestResult, because retval is never set to true here.
        /// </summary>
        public bool RunFOD(int dmaxcurrent_mA, QITestResult qITestResult)
        {
            bool retval = false;
            double carvalues = 0;
            try
            {
                icount++;
                FWAppObj.FWHost.ShowMessage("Remove the Coil from base Station and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);


                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Z85_high_tolerance);
                QIHelper.IsFODTestEnabled = true;
                // The load window is dmaxcurrent_mA at the top and 50 at the bottom, and the FOD
                // test duration field is set before StartTestCase_V_1_3 begins the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMaximumLoad(dmaxcurrent_mA, 1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureMinimumLoad(50, 1);
                TelroTraTPR.C3APILib_TPR.mConfigFODtesttimeDuration_mS = 600;
                ObjComm.StartTestCase_V_1_3(1, CoilType.Z85_high_tolerance, SectionID.A, false, true, null, false, -1, true);
                // The operator places the coil only after the tester is configured and started.
                // HwCoilAction and the message wait follow.
                FWAppObj.FWHost.ShowMessage("Place TPR5 Coil on BSUT and click Ok.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);



                ObjComm.HwCoilAction(testCase.TestCaseEnum);

                ObjComm.waitforvalidMsgsFOD(10, ObjComm.QITimingParameters._5_MinutesDelay, iFWmsgCount, null, 60, true);

                // Takes only the messages appended since the cursor, then moves the cursor to the
                // end so a later call sees only newer ones. For example, with the cursor at 0 and
                // 250 messages, all 250 are graded and the cursor becomes 250.
                var capturedmsgs = ObjComm.m_StrmSrv.FWAserMsgList.GetRange(iFWmsgCount, ObjComm.m_StrmSrv.FWAserMsgList.Count - iFWmsgCount);
                iFWmsgCount = ObjComm.m_StrmSrv.FWAserMsgList.Count;
                // Find returns the first match or null. Whether a warning, an observational step,
                // or both appear chooses the grading branch below.
                var assersion = capturedmsgs.Find(x => x.testStatus == TestStatus.yellow_Warning);
                var fod = capturedmsgs.Find(x => x.testStatus == TestStatus.blue_ObservationalStep);
                if (assersion != null && fod != null)
                {
                    // Walks backward from the entry before the warning's iMsgInd, used as an index
                    // into FWAserMsgList, to the nearest RFPowerRequest. The method returns at
                    // that first match, so only the latest power request before the warning is
                    // graded, and the loop stops before index 0.
                    int lastqIndex = assersion.iMsgInd - 1;
                    for (int i = lastqIndex; i > 0; i--)
                    {
                        if (ObjComm.m_StrmSrv.FWAserMsgList[i].msgType == MsgType.RFPowerRequest)
                        {
                            carvalues = ObjComm.m_StrmSrv.FWAserMsgList[i].EloadValue;
                            // A load of 1000 first records PASS, which the timing check can
                            // overwrite with FAIL when the warning began less than 60 after that
                            // request ended. For example, a request stopping at 12.0 and a warning
                            // at 50.0 gives 38, so FAIL. A warning at 80.0 gives 68, so the result
                            // stays PASS.
                            if (carvalues == 1000)
                            {
                                qITestResult.UpdateTestResult(TestResult.PASS);
                                qITestResult.UpdateTestDesc("TPR switched to target Load Power level");
                                if ((assersion.dStartTime - ObjComm.m_StrmSrv.FWAserMsgList[i].dStopTime) < 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("Power Transmitter unable to operate in target Load Power level for at least 1 minute.");
                                }

                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("BSUT Unable to regulate or removed power signal at " + carvalues + " mA, Expected Target power is 5W.");

                            }
                            return retval;
                        }
                    }
                }
                else
                {
                    // Only the observational step was seen. The hold is measured from the first
                    // entry with load 1000 anywhere in FWAserMsgList, not just in the captured
                    // slice.
                    if (fod != null)
                    {
                        var start_of_target_1W_IL_Measurement_Reply = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.EloadValue == 1000);
                        if (start_of_target_1W_IL_Measurement_Reply != null)
                        {
                            // The hold ends at the first RFcurrentLimit that starts after that
                            // entry. Without one, the stop time of the last SupportedMsgs in
                            // QiMsgList is used instead. If neither is found, last_UpdatedTime
                            // stays -1 and the result is FAIL.
                            var end_target_1W_IL_Measurement_Reply = ObjComm.m_StrmSrv.FWAserMsgList.Find(x => x.dStartTime > start_of_target_1W_IL_Measurement_Reply.dStartTime && x.msgType == MsgType.RFcurrentLimit);
                            QIMsg prToSS = null;
                            double last_UpdatedTime = -1;
                            if (end_target_1W_IL_Measurement_Reply == null)
                            {
                                for (int i = ObjComm.m_StrmSrv.QiMsgList.Count - 1; i > 0; i--)
                                {
                                    if (ObjComm.m_StrmSrv.QiMsgList[i].msgType == MsgType.SupportedMsgs)
                                    {
                                        prToSS = ObjComm.m_StrmSrv.QiMsgList[i];
                                        last_UpdatedTime = prToSS.dStopTime;
                                        break;
                                    }

                                }
                            }
                            else
                                last_UpdatedTime = end_target_1W_IL_Measurement_Reply.dStopTime;

                            if (last_UpdatedTime > 0)
                            {
                                // The comparison is strict. For example, a hold from 10.0 to 75.5
                                // gives 65.5, which is PASS. A difference of exactly 60 is FAIL.
                                var timeDiff = last_UpdatedTime - start_of_target_1W_IL_Measurement_Reply.dStartTime;
                                if (timeDiff > 60)
                                {
                                    qITestResult.UpdateTestResult(TestResult.PASS);
                                    qITestResult.UpdateTestDesc("Power Transmitter Product does not remove the Power Signal");
                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("Power Transmitter removed power signal unexpectedly with in 1 min");
                                }
                            }
                            else
                            {
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITestResult.UpdateTestDesc("Power Transmitter removed power signal unexpectedly");
                            }
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Power Transmitter removed power signal before 1000mA, Expected Target power is 5W.");
                        }


                    }
                    else
                    {

                        // Neither the warning nor the observational step appeared, so the run
                        // cannot be graded and is marked INCOMPLETE.
                        qITestResult.UpdateTestResult(TestResult.INCOMPLETE);
                        qITestResult.UpdateTestDesc("Testcase encountered unexpected error, please re-run again");
                    }



                }

            }
            catch (Exception ex)
            {
                // Exceptions are written to the debug log under the " -> ValidateTest()" label and
                // not rethrown, so the result keeps whatever was set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testObj.TestId + " -> ValidateTest()" + ex);
            }



            return retval;
        }
    }
}

/*
 * Captures the TD_1_10_7 run on the tester and checks that the BSUT's responses in the located
 * power transfer phase include a match-config pass message. ExecuteTestcase uses the same start,
 * setup, prompt, wait and capture steps as the other MPP cases, with case number 7 on COIL3, and
 * stores one validation helper per selected run. ValidateTest passes the first stored helper to
 * ValidateSubtest. ValidateSubtest finds the phase through obj_MPPhelper.GetExpectedQIphase,
 * grades the PTX responses in it and adds the outcome to the test's result object. Without a
 * stored helper, the whole test is marked FAIL.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using static System.Net.Mime.MediaTypeNames;

namespace QiDataModelTPR.MPPTestCases.Communication_Physical_Layer_requirements
{
    /// Data model for test : TD_1_10_7  MPP PTx PHY FSK pattern without preamble
    public class TD_1_10_7_MPP_PTX_PHY_FSK_PATTERN_NOPREAMBLE : iTestCase
    {
        #region private declarations
        QI_TesterCommCfg m_ObjComm = null;

        #endregion
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// ValidateTest depends on this list: it stays empty unless ExecuteTestcase ran with the
        /// test selected, and an empty list fails the test.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_7_MPP_PTX_PHY_FSK_PATTERN_NOPREAMBLE()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service, case 7 setup, the connect and place prompts, and the message wait must
        /// run in this order before Getupdatedmsgs is read; Stop_Service runs even when the test is
        /// unselected.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            //start test case
            ObjComm.Start_Service(testCase.TestId, null);

            //if sub test is selected..
            if (testCase.TestResultObject.m_IsSelected)
            {
                //choose coiltype
                CoilType coilType = CoilType.COIL3;

                //configure and start test case in power transfer phase
                ObjComm.startTestCase_MPP(7, coilType, MPP_TestCase_Phase.Power_Transfer_Phase);

                //wait for power transfer phase
                ObjComm.Pol_UserInteractions(TestAction.CONNECT_BSUT, CoilType.COIL_COMMON);

                //place bsut
                ObjComm.Pol_UserInteractions(TestAction.PLACE_BSUT, coilType);

                ///wait for smarpower transfer and capture maximum 180 seconds..
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);


                //validate the test result,add test results to QITestResults,but do not update final test result 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Not_Applicable, coilType));





            }
            //stop the test case stream
            ObjComm.Stop_Service(testCase.TestId);


            return retVal;
        }

        public bool ValidateTest()
        {
            //only one set of captured messages
            bool retVal = false;

            // Only the first helper is graded, even if several runs added more.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult once the sub-results from
                // ValidateSubtest are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return retVal;
        }

        /// <summary>
        /// Records one sub-result per call: result 1 FAIL if the phase is missing, result 2 FAIL if
        /// the phase has no PTX response, otherwise result 3 graded on the responses.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;


            try
            {
                QITestResult _testresult = new QITestResult("TD_1_10_7 : Establish communication with BSUT", 1);
                QITestResult _testresult2 = new QITestResult("TD_1_10_7 : Verify power transfer reaches stable operating point", 2);
                QITestResult _testresult3 = new QITestResult("TD_1_10_7 : Verify MPPResponsepass", 3);
                QITestResult _testresult4 = new QITestResult("TD_1_10_7 : Calculate Npass", 4);


                //check if 360K has occured,get the failure message
                QIPhaseControl _selectedphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(
                    QIPktData.QIPhaseControl, Phase_Type.TPRPhase_1_1_0, 0, 0, MsgType.TPRpropdatanopreamble, 0);


                // A null phase means GetExpectedQIphase found no TPRPhase_1_1_0 phase matching
                // TPRpropdatanopreamble in the captured data.
                if (_selectedphase != null)
                {
                    // Only PTX_Response messages are graded; other categories in the phase are
                    // ignored.
                    List<QIMsg> qIPingresponse = _selectedphase.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.PTX_Response);
                    if (qIPingresponse.Count > 0)
                    {
                        int error = 0; bool laspassframe = false;
                        foreach (QIMsg qimsg in qIPingresponse)
                        {
                            // Any of the three match-config pass types sets the flag; types other
                            // than those, TPRpropdatanopreamble, FOD_Status and Cnum are counted
                            // in error.
                            if (qimsg.msgType == MsgType.QiMatchConfigPassWithByte_0 || qimsg.msgType == MsgType.QiMatchConfigPass || qimsg.msgType == MsgType.QiMatchConfigPassWithByte_1)
                                laspassframe = true;
                            else if (qimsg.msgType != MsgType.TPRpropdatanopreamble && qimsg.msgType != MsgType.FOD_Status && qimsg.msgType != MsgType.Cnum)
                                error++;

                        }

                        // If no pass frame is found, the result is FAIL.
                        _testresult3.UpdateTestResult(laspassframe ? TestResult.PASS : TestResult.FAIL);
                        // The result follows the flag alone: responses [TPRpropdatanopreamble,
                        // QiMatchConfigPass] pass, while [TPRpropdatanopreamble, FOD_Status] fail.
                        testobj.AddTest(_testresult3);
                    }
                    else
                    {
                        _testresult2.UpdateTestResult(TestResult.FAIL);
                        _testresult2.UpdateTestDesc("PTX Response pattern was not found after stabilized power level , Verify setup and rerun", -1);

                        testobj.AddTest(_testresult2);
                    }


                }
                else
                {
                    _testresult.UpdateTestResult(TestResult.FAIL);
                    _testresult.UpdateTestDesc(" 360Khz Power transfer phase sequence not found, verify setup and rerun", -1);
                    testobj.AddTest(_testresult);
                }



            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and any sub-result already added stays.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.INTERNAL,
                   testCase.TestId + " --> ValidateSubtest()" + ex);

            }
            return retVal;
        }

    }
}

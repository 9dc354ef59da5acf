/*
 * Runs the TPR4 test on an R17 coil and grades it by asking the operator whether EPT packets were
 * seen. ExecuteTestcase starts the service, runs the sequence when the first TestList entry is
 * selected, stores the captured messages in the validation list and stops the service.
 * ValidateTest must follow ExecuteTestcase, because an empty validation list fails the test and a
 * filled one hands the verdict to the operator's Yes/No answer.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using static QiDataModelTPR.QITestCasesV_1_3_2.TPR4;
using static QiDataModelTPR.Quavilor_PPDE_V1_1.TD_6_3_PP_TX_POW_TEMP;
using QiDataModelTPR.Quavilor_PPDE_V1_1;
using QiDataModelTPR.QITestCasesV_1_3_2;
using System.Windows.Forms;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TPR4 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TPR4()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);

            _qivalidation = new List<QIvalidationhelper>();

        }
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

        /// <summary>
        /// Validation elements for validating TestCases.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        public bool ExecuteTestcase()
        {
            bool bSuccess = false;
            #region TPR4Manual
            // The service starts before the selection check, so Stop_Service below runs whether or
            // not the test is selected.
            ObjComm.Start_Service("TPR4",null, false, 223);
            // Only the first TestList entry drives this case, and an empty TestList throws here.
            if (testCase.TestResultObject.TestList[0].m_IsSelected == true)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.WaitFor(1000);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.R17, true, true);
                ObjComm.WaitFor(1000);
                ObjComm.objTester.ObjTesterAPI.TPR4_Sequence();
                // Blocks until valid messages arrive, then the updated messages are read straight
                // into a helper for ValidateTest.
                ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount);
                // If the test is not selected, nothing is added and ValidateTest reports missing
                // messages.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ExtraCoilCurrent_R17, CoilType.R17));
            }
            ObjComm.Stop_Service("TPR4");
            #endregion
            return bSuccess;
        }
        public bool ValidateTest()
        {
            bool bSuccess = false;
            // Grades the first entry, then copies that entry's result onto the overall result
            // object.
            bSuccess = ValidateTest(testCase.TestResultObject.TestList[0]);
            testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestList[0].TestResult);
            return bSuccess;
        }
        public bool ValidateTest(QITestResult qITest)
        {
            bool bSuccess = false;
            try
            {
                QITestResult qITestStep_1 = new QITestResult("TPR4 : Testing", 1);
                if (qIvalidationhelpers.Count > 0)
                {
                    DialogResult dialog = FWAppObj.FWHost.ShowMessage("Have Tester sent EPT packets ?","",
                       MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                    // Only Yes or No sets a result and a description on step 1 before it is added.
                    if(dialog == DialogResult.Yes)
                    {
                        qITestStep_1.UpdateTestDesc("EPT packets are observed");
                        qITestStep_1.UpdateTestResult(TestResult.PASS);
                    }
                    if (dialog == DialogResult.No)
                    {
                        qITestStep_1.UpdateTestDesc("EPT packets are not observed");
                        qITestStep_1.UpdateTestResult(TestResult.FAIL);
                    }
                    //TPR4 1
                    qITest.AddTest(qITestStep_1, true);
                }
                else
                {
                    // With no captured messages the parent test fails, and the empty step 1 is
                    // still attached so the report lists it.
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("could not capture complete messages, verify the setup and rerun");
                    qITest.AddTest(qITestStep_1, true);
                }
                }
            catch (Exception e)
            {
                // Exceptions are only logged, and the method still returns bSuccess.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TPR4 --> ValidateTest()" + e);
            }
            return bSuccess;
        }
    }


}

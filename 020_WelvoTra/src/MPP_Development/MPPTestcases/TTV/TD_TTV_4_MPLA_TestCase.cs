/*
 * Multi-condition script that runs one capture for every selected sub-condition of its group. It
 * uses the sub-condition bitmask and the count published by the engine before execution. The
 * captured messages become the first validation helper, which the engine uses to validate this
 * case and each remaining sub-condition.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.TTV
{
    public class TD_TTV_4_MPLA_TestCase : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;



        /// <summary>
        /// The constructor sets shared MPP_Helper flags. The engine creates this class by
        /// reflection, and doing so marks the run as multi-condition.
        /// </summary>
        public TD_TTV_4_MPLA_TestCase()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.isMultipleCondition = true;
            MPP_Helper.enableFWAssertion = true;
        }

        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            CoilType currentRefCoil = CoilType.NoNotificationRPP;
            // The total wait grows with the number of selected sub-conditions. For example, 30 s
            // per subtest with 3 subtests gives 90 s.
            int maxWaitTimeInSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            // MPP_Helper.subTestId is the bitmask of selected sub-conditions that the engine built
            // before this call.
            ObjComm.startTestCase_MPP(14, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.CaptureAll, false, 0);

            ObjComm.waitforvalidMsgs(10, maxWaitTimeInSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // This helper is the one the engine passes to UpdateTestCaseValParams. The engine also
            // reuses the same captured messages for each remaining sub-condition.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TC_CP_RP_Ref, currentRefCoil));

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;
            // If nothing was captured, the case is marked Cancelled with a setup hint instead of
            // being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Cancelled);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun.");
            }
            return retValue;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            try
            {

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retValue;
        }
    }
}

/*
 * Runs one MPP capture up to phase control on a fixed reference coil, then checks that the capture
 * holds a ping phase with the expected ping message. ExecuteTestcase must run before ValidateTest,
 * because validation reads the first entry that execution appends to qIvalidationhelpers. The
 * tester services are started and stopped even when the test is not selected; only the capture
 * depends on the selection flag.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.Pre_Power_transfer_test
{
    public class TD_1_10_1_1_PTx_Q_test_for_device_detection : iTestCase
    {

        #region Public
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
        #region Private
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        /// <summary>
        /// Takes the tester communication object from GetTesterCommCfgObject instead of
        /// constructing one. Starts with an empty capture list so ExecuteTestcase can append to it.
        /// </summary>
        public TD_1_10_1_1_PTx_Q_test_for_device_detection()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 1000);

            // An unselected test skips the capture, leaving qIvalidationhelpers empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType refcoilType = CoilType.WPC_Coil_5;
                MPP_TestCase_Phase executeUptoPhase = MPP_TestCase_Phase.ExecuteTill_PhaseControl;
                ObjComm.startTestCase_MPP(1, refcoilType, executeUptoPhase, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTxTestInit, refcoilType, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserAction, refcoilType, true, true, false);
                // Waits for valid messages with a ten-second timeout. The snapshot on the next
                // line then reads whatever was collected.
                ObjComm.waitforvalidMsgs(timeoutInSec: 10, StaticHelpers.durationInSec, ObjComm.iFWmsupdateCount);
                // Each run appends one helper, but validation only reads index 0, so after a
                // repeated run the first capture is still the one judged.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, refcoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null); // stop the tag pkt services from here
            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return retVal;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retVal = false;
            try
            {
                QITestResult TRx_PREN = new QITestResult("TD_1_10_1_1 : Verify Ping phase");

                // Searches the captured phases from index 0 for a ping phase holding a PRMpingDu
                // message. A non-null phase alone decides PASS; otherwise the result is FAIL with
                // a description.
                QIPhaseControl expectedPING_act = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.PRMpingDu);
                if (expectedPING_act != null)
                {
                    TRx_PREN.UpdateTestResult(TestResult.PASS);
                    testobj.AddTest(TRx_PREN, true);
                }
                else
                {
                    TRx_PREN.UpdateTestResult(TestResult.FAIL);
                    TRx_PREN.UpdateTestDesc("Ping phase was not found, verify etup and rerun", -1);
                    testobj.AddTest(TRx_PREN, true);
                }
            }
            catch (Exception exp)
            {
                // The exception is only logged: no sub-result is added and the method still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} --> {1}", testCase.TestId, "ValidateSubtest()" + exp?.ToString()));
            }
            return retVal;
        }

    }
}

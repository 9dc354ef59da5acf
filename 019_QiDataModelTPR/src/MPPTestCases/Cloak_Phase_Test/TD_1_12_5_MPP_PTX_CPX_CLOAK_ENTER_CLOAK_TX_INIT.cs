/*
 * Validates a captured MPP trace for a transmitter-started cloak enter. It uses the same search
 * chain as the exit test: a PT phase with a 360 message, the PTX EOP/cloak phase found by the
 * helper, then the receiver cloak phases after it. The chain stops at the first missing phase, and
 * only the sub-tests reached are recorded on the passed result object. ExecuteTestcase returns
 * false without capturing data, so qIvalidationhelpers must already hold at least one helper
 * before ValidateTest runs.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_5_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_12_5_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool res = false;


            return res;
        }
        public bool ValidateTest()
        {
            bool res = false;
            // The sub-test records carry the outcome; the returned value stays false. An empty
            // helper list makes the index throw here, outside the try block below.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return res;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult subTest1 = new QITestResult("TD_1_12_5: Verify 360khz PT phase", 1);
            QITestResult subTest2 = new QITestResult("TD_1_12_5: Verify PTX EOP", 2);
            QITestResult subTest3 = new QITestResult("TD_1_12_5: Verify PRX 5 EOPClaok Sequence", 3);


            try
            {
                var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_PHASE_PT, 0, 0, MsgType.MSG_SS_360, 0);
                if (Ptphase != null)
                {
                    // subTest2 is added whether or not a PTX EOP/cloak phase is returned. When
                    // none is returned, validation stops with only subTest2 recorded.
                    var pTxEOPCLoakPhase = ObjComm.obj_MPPhelper.verifyPtxEOPCLoak(subTest2, QiPktData);
                    testobj.AddTest(subTest2);
                    if (pTxEOPCLoakPhase != null)
                    {
                        // Collects PR_CL phases indexed after the PTX phase, for example indexes
                        // 11 onward when the PTX phase sits at 10.
                        List<QIPhaseControl> QIPhasectrl = QiPktData.QIPhaseControl.FindAll(x => x.index > pTxEOPCLoakPhase.index && x.PhaseType == Phase_Type.QI_PHASE_PR_CL);
                        if (QIPhasectrl != null)
                        {
                            // Exactly five phases are required, unlike the exit test, which
                            // accepts seven or more. With six phases, only the description is set,
                            // and subTest3 keeps its default result.
                            if (QIPhasectrl.Count == 5)
                                ObjComm.obj_MPPhelper.verify_5CloakPhaseEnter(subTest3, QIPhasectrl);
                            else
                                subTest3.UpdateTestDesc("Expected count of cloak Sequence was not found, verify & rerun", -1);

                            // subTest3 is added on both branches, so it always appears once the
                            // PTX phase was found.
                            testobj.AddTest(subTest3);
                        }
                        else
                        {
                            subTest3.UpdateTestDesc("PRx Eop/Cloak phase was not found, verify & rerun", -1);
                            subTest3.UpdateTestResult(TestResult.NotTested);
                            testobj.AddTest(subTest3);
                        }
                    }
                }
                else
                {
                    subTest1.UpdateTestDesc("PT phase was not found, verify & rerun", -1);
                    subTest1.UpdateTestResult(TestResult.NotTested);
                    testobj.AddTest(subTest1);

                }


            }
            catch (Exception exp)
            {
                // Errors are written to the debug log and not rethrown, so ValidateSubtest still
                // returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                ("TD_1_8_5_6_MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TX_INIT --> ValidateSubtest()" + exp.ToString()));
            }
            return res;
        }
    }
}

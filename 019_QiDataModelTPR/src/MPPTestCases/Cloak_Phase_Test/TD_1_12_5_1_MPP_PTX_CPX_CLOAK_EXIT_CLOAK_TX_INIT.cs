/*
 * Validates a captured MPP trace for a transmitter-started cloak enter followed by a cloak exit.
 * ValidateTest passes the first validation helper's phase list to ValidateSubtest. ValidateSubtest
 * searches that list in steps: a PT phase carrying a 360 message, then the PTX EOP/cloak phase,
 * then the receiver cloak phases that follow it, and finally the PT phase after the last of those.
 * Each step that can't go on records one sub-test with a description and stops. Results are kept
 * only as sub-test records on the passed result object.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_5_1_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        /// <summary>
        /// ValidateTest reads only element 0 of this list, so it must hold at least one helper
        /// before validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }


        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_12_5_1_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT()
        {
            // The returned object's obj_MPPhelper performs the checks for sub-tests 2 to 5;
            // sub-test 6 is evaluated inline.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Does not capture anything and returns false, so the helper list has to be filled by
        /// other code before ValidateTest runs.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool res = false;
            return res;
        }
        /// <summary>
        /// The returned value is always false whatever the sub-test outcomes. Indexing element 0
        /// throws outside ValidateSubtest's try block when the list is empty.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return res;
        }
        /// <summary>
        /// Only the sub-tests that are reached get added. subTest1, for example, is recorded only
        /// when the PT phase is missing, and not when it is found.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool res = false;
            QITestResult subTest1 = new QITestResult("TD_1_12_5_1: Verify 360khz PT phase", 1);
            QITestResult subTest2 = new QITestResult("TD_1_12_5_1: Verify PTX EOP", 2);
            QITestResult subTest3 = new QITestResult("TD_1_12_5_1: Verify PRX  5 EOPClaok Sequence", 3);
            QITestResult subTest4 = new QITestResult("TD_1_12_5_1: Verify PTX ATN to cloak exit ", 4);
            QITestResult subTest5 = new QITestResult("TD_1_12_5_1: Verify cloak Exit sequence ", 5);
            QITestResult subTest6 = new QITestResult("TD_1_12_5_1: Verify PT phase after CLoakExit Sequence ", 6);

            try
            {
                var Ptphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_PHASE_PT, 0, 0, MsgType.MSG_SS_360, 0);
                if (Ptphase != null)
                {
                    // The helper fills subTest2 and returns the PTX EOP/cloak phase, or null.
                    // subTest2 is added either way, and on null nothing further is recorded.
                    var pTxEOPCLoakPhase = ObjComm.obj_MPPhelper.verifyPtxEOPCLoak(subTest2, QiPktData);
                    testobj.AddTest(subTest2);
                    if (pTxEOPCLoakPhase != null)
                    {
                        // Keeps receiver cloak phases whose index is greater than the PTX phase's.
                        // For example, with the PTX phase at index 10, the PR_CL phases from index
                        // 11 onward are kept, in list order.
                        List<QIPhaseControl> pRXCLoakPhases = QiPktData.QIPhaseControl.FindAll(x => x.index > pTxEOPCLoakPhase.index && x.PhaseType == Phase_Type.QI_PHASE_PR_CL);
                        if (pRXCLoakPhases != null)
                        {
                            // At least seven receiver cloak phases are needed: the first five are
                            // the enter sequence and the last two feed the exit checks, so no
                            // enter phase is reused as the exit-response phase.
                            if (pRXCLoakPhases != null && pRXCLoakPhases.Count >= 7)
                            {
                                var Phase_cloak5 = pRXCLoakPhases.GetRange(0, 5);
                                ObjComm.obj_MPPhelper.verify_5CloakPhaseEnter(subTest3, Phase_cloak5);
                                testobj.AddTest(subTest3);
                                // With seven phases, entries 0 to 4 go to the enter check, entry 5
                                // goes here, and entry 6 goes to the exit-sequence check. With
                                // nine phases, entries 5 and 6 are not checked at all.
                                ObjComm.obj_MPPhelper.verify_PtxCloakPhaseExitByresponse(subTest4, pRXCLoakPhases[pRXCLoakPhases.Count - 2]);
                                testobj.AddTest(subTest4);
                                ObjComm.obj_MPPhelper.verify_CloakPhaseExitSequence(subTest5, pRXCLoakPhases[pRXCLoakPhases.Count - 1]);
                                testobj.AddTest(subTest5);

                                // Takes the first PT phase in list order whose index follows the
                                // last receiver cloak phase.
                                var phsnext = QiPktData.QIPhaseControl.Find(x => x.index > pRXCLoakPhases[pRXCLoakPhases.Count - 1].index && x.PhaseType == Phase_Type.QI_PHASE_PT);
                                if (phsnext != null)
                                {
                                    // A pass requires a 360 message inside that PT phase.
                                    var XCEmsg = phsnext.qIMsgs.Find(x => x.msgType == MsgType.MSG_SS_360);
                                    if (XCEmsg != null)
                                    {
                                        subTest6.UpdateTestResult(TestResult.PASS);
                                        subTest6.UpdateTestDesc("PT phase after cloak Exit Sequence was found", -1);
                                    }
                                    else
                                    {
                                        subTest6.UpdateTestResult(TestResult.FAIL);
                                        subTest6.UpdateTestDesc("XCE packet was not found in PT phase", -1);
                                    }
                                }
                                else
                                {
                                    subTest6.UpdateTestDesc("PT phase after cloak Exit Sequence was not found, verify & rerun", -1);
                                    subTest6.UpdateTestResult(TestResult.FAIL);
                                }
                                testobj.AddTest(subTest6);
                            }
                            else
                            {
                                // With fewer than seven cloak phases only subTest3 is recorded, and
                                // its result is left at its default.
                                subTest3.UpdateTestDesc("Expected count of cloak Sequence was not found, verify & rerun", -1);
                                testobj.AddTest(subTest3);
                            }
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
                // The exception is logged and swallowed. Sub-tests added before it stay recorded,
                // and later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                                ("TD_1_8_5_7_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TX_INIT --> ValidateSubtest()" + exp.ToString()));
            }
            return res;
        }
    }
}

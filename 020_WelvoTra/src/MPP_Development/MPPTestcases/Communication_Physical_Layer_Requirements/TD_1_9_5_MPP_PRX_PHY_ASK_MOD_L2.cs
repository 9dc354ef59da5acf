/*
 * Runs an ASK modulation check on the PRx at 128 kHz and rates it by how many Extended
 * Identification and Configuration packets meet magnitude and phase eye limits. The harness calls
 * ExecuteTestcase first, which runs the test on the tester and stores the captured messages in
 * qIvalidationhelpers. It then calls ValidateTest, which hands the first captured set to
 * ValidateSubtest. ValidateSubtest confirms the 128 kHz and 360 kHz assertions, picks the two
 * packets that follow them and counts eye passes through the MPP helper. Verdicts are written to
 * QITestResult objects; the bool returns are false on every path.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using static WelvoTra.MPP_Helper;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    public class TD_1_9_5_MPP_PRX_PHY_ASK_MOD_L2 : iTestCase
    {

        public TestCaseDetails testCase 
        {
            get {  return testObj; }
            set {  testObj = value;  }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set {  m_ObjComm = value;}
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_9_5_MPP_PRX_PHY_ASK_MOD_L2()
        {
            // The phase sequence is set to 128 kHz analog ping at construction, so this setting is
            // in place before ExecuteTestcase starts the run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.MPP_128kHz, Phase_Type.Analog_Ping, null);

        }

        public bool ExecuteTestcase()
        {
            bool iret = false;
            ObjComm.Start_Service(testCase.TestId);
            
            // The wait budget scales with the number of selected test cases; with three selected,
            // it is three times the per-case constant.
            int expTimeinSec = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;  //Time is exagerating for multiple 
            FWAppObj.FWHost.RTDataManager.m_MemBank_MPP.SerializeInBin(FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP((int)MPP_TestcaseID.TD_1_9_5_L2, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.RUNTEST, true);
            ObjComm.waitforvalidMsgs(10, expTimeinSec, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            // Exactly one helper is added per run, built from the messages returned by
            // Getupdatedmsgs and this test case's coil type; ValidateTest reads only index 0.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            ObjComm.Stop_Service(testCase.TestId);
            return iret;

            
        }

        public bool ValidateTest()
        {
            bool iret = false;
            // With no captured helper, no check runs and the test is marked INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the verdict that ValidateSubtest left on TestResultObject through
                // UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return iret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iret = false;
            QITestResult NpassTest = new QITestResult("Validate NPass", 1);
            List<QITestResult> mtestresults = new List<QITestResult>();
            try
            {
                //#Step: Get the 128kHz and 360kHz assertion status
                AssersionMsg _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                int _AssrtSrchInd = 0;
                int TestStopInd = QiPktData.tcParams.TestStopInd;
                bool chkstatus = false;
                // The 128 kHz assertion is checked first, and _AssrtSrchInd is passed by ref so
                // the 360 kHz search starts where this one left off. A failed check returns at
                // once, but the finally block still records NpassTest.
                chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(NpassTest, _128kHzAssertion, ref _AssrtSrchInd,"128kHz", true);
                if (!chkstatus)
                    return iret;

                chkstatus = ObjComm.obj_MPPhelper.CheckForAssertionStatus(NpassTest, _360kHzAssertion, ref _AssrtSrchInd, "360kHz", true);
                if (!chkstatus)
                    return iret;

                List<QIMsg> reqPktslist = new List<QIMsg>();
                // Packets are searched only between the index reached by the assertion checks and
                // TestStopInd.
                _AssrtSrchInd = AddReqPktsToList(QiPktData, _AssrtSrchInd, TestStopInd, reqPktslist, NpassTest);

                int Npass = 0;//Number of passes
                int Npass_m = 0;
                int Npass_p = 0;

                bool userstop = false;
                EyeResultsLimits MagEyeResults, PhaseEyeResults;
                // The out arguments bind by position. The local PhaseEyeResults therefore receives
                // the (300, 19, true) limits and MagEyeResults receives the (3, 17, false) limits,
                // and both are passed on to UpdateEyeMeasureForQIPkts in that order.
                UpdateTestLimits(out PhaseEyeResults, out MagEyeResults);

                (Npass, Npass_m, Npass_p, userstop) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(mtestresults, reqPktslist, Npass, PhaseEyeResults, MagEyeResults, true);

                // A user stop or skip ends validation as INCOMPLETE before the pass limit is
                // applied.
                if (userstop)
                {
                    NpassTest.UpdateTestDesc("[INC]:User stopped or skipped the test case");
                    NpassTest.UpdateTestResult(TestResult.INCOMPLETE);
                    return iret;
                }

                // The pass limit is fixed at two. This check runs only when the user did not stop
                // or skip the test case.
                if (Npass >= 2)
                    NpassTest.UpdateTestResult(TestResult.PASS);
                else
                    NpassTest.UpdateTestResult(TestResult.FAIL);

                NpassTest.UpdateTestDesc($"Npass_mag: {Npass_m} \n Npass_phase: {Npass_p} \n Npass = {Npass}, limit[>=2]");

            }
            catch (Exception ex)
            {
                // An exception is logged with the test id, and NpassTest keeps whatever state it
                // had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }
            finally
            {
                // NpassTest goes first, followed by the per-packet results from mtestresults. The
                // whole list is merged into testobj on every exit path, including the early
                // returns.
                List<QITestResult> addlist = new List<QITestResult> { NpassTest };
                addlist.AddRange(mtestresults);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, addlist);
            }

            return iret;
        }

        #region Helper Methods

        /// <summary>
        /// Method will add required  packts to req List
        /// </summary>
        /// <param name="QiPktData">Qivalidation helper data</param>
        /// <param name="StInd">start Index</param>
        /// <param name="SpInd">Stop Index</param>
        /// <param name="reqPktslist">reference of list where required packet are added</param>
        /// <param name="testresult">test result</param>
        private int AddReqPktsToList(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> reqPktslist, QITestResult testresult)
        {

            try
            {
                // Extended Identification is searched first. When it is found, the start index
                // moves to that packet, so the Configuration search begins there. When it is
                // missing, the result is marked INCOMPLETE and the Configuration search uses the
                // original start index.
                QIMsg pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd);
                if (pkt != null)
                {
                    StInd = pkt.iMsgInd;
                    reqPktslist.Add(pkt);
                }
                else
                {
                    testresult.UpdateTestResult(TestResult.INCOMPLETE);
                    testresult.UpdateTestDesc("PRx failed to Extended identification packet");
                }

                pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, StInd, SpInd);
                if (pkt != null)
                    reqPktslist.Add(pkt);
                else
                {
                    testresult.UpdateTestResult(TestResult.INCOMPLETE);
                    testresult.UpdateTestDesc("PRx failed to Configuration packet");
                }

            }
            catch (Exception e)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(e)); }

            // Returns the index of the Extended Identification packet, or the unchanged start
            // index when that packet was not found.
            return StInd;
        }


        /// <summary>
        /// Method will set Npass mag limits for eye measurements
        /// </summary>
        private static void UpdateTestLimits(out EyeResultsLimits MagEyeResults, out EyeResultsLimits PhaseEyeResults)
        {
            // On an exception both outputs are set to null, so the out parameters are assigned on
            // every path, and the error is logged at DEBUG level.
            try
            {
                //Mag Limits
                MagEyeResults = new EyeResultsLimits(300, 19, true);

                //Phase Limits                 
                PhaseEyeResults = new EyeResultsLimits(3, 17, false);
            }
            catch (Exception e)
            {
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, StaticHelpers.GetCurrentClassMethodName(e));
            }
        }



        #endregion
    }
}

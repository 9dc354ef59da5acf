/*
 * Grades the ASK modulation eye of an MPP receiver's request packets. One class serves both level
 * 1 and level 2 enums, with the magnitude limits chosen per enum. ExecuteTestcase snapshots the
 * memory bank, runs tester sequence 4, waits a time scaled by the number of selected cases and
 * stores the capture. ValidateSubtest checks only the 128kHz assertion, then collects the Extended
 * Identification and Configuration packets with AddReqPktsToList. It sets limits with
 * UpdateTestLimits and counts passing eye measurements through the shared helper. It passes when
 * that count is at least two.
 */
using AppFrameWork;
using ElteNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Physical_Layer_Requirements
{
    public class TD_1_9_4_MPP_PRX_PHY_ASK_MOD_L1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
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
        public TD_1_9_4_MPP_PRX_PHY_ASK_MOD_L1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // Registers ASK at the REQ_PWR phase with the shared helper when the case is built.
            // Unlike the FSK encoding case, no expected packet list is passed.
            ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.ASK, Phase_Type.REQ_PWR);
        }

        public bool ExecuteTestcase()
        {
            bool Retval = false;
            ObjComm.Start_Service(testCase.TestId);
            int waitTime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            // The memory bank file is written before the sequence starts, so it reflects the state
            // from before this run.
            JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + "MemBankData.bin");
            ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.NONE);
            ObjComm.waitforvalidMsgs(10, waitTime, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testCase.TestResultObject.TestCoilType));

            ObjComm.Stop_Service(testCase.TestId);
            return Retval;
        }

        public bool ValidateTest()
        {
            bool Retval = false;
            // Only the first capture is graded. With none, the test is INCOMPLETE with a rerun
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return Retval;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Retval = false;
            QITestResult subtestResults = new QITestResult("Validate NPass", 1);
            // Filled by UpdateEyeMeasureForQIPkts with one result per eye measurement, then
            // appended after subtestResults in the finally block.
            List<QITestResult> eyeResl = new List<QITestResult>();
            try
            {
                AssersionMsg _128kHzasertion = QiPktData.tcParams._128kHzAssertion;
                AssersionMsg _360kHzasertion = QiPktData.tcParams._360kHzAssertion;
                int PositionInd = 0, StopInd = QiPktData.tcParams.TestStopInd;
                bool IsAssertionValid = false;
                // Only the 128kHz assertion gates this test. A failure returns early, and the
                // finally block records subtestResults with an empty eye list.
                IsAssertionValid = ObjComm.obj_MPPhelper.CheckForAssertionStatus(subtestResults, _128kHzasertion, ref PositionInd, "128kHz", true);
                if (IsAssertionValid == false)
                {
                    return Retval;
                }
                List<QIMsg> reqPktsLst = new List<QIMsg>();
                // Returns the index of the Extended Identification packet when found, so
                // PositionInd moves to it. Otherwise PositionInd keeps its assertion value.
                PositionInd = AddReqPktsToList(QiPktData, PositionInd, StopInd, reqPktsLst, subtestResults);
                int Npass = 0, NpassMag = 0, NpassPh = 0;
                bool isUserFeedback = false;
                // PhaseEyeResults is set for every enum. MagEyeResults stays null for enums other
                // than the listed L1 and L2 cases, and is passed on to the helper as null.
                UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults);
                (Npass, NpassMag, NpassPh, isUserFeedback) = ObjComm.obj_MPPhelper.UpdateEyeMeasureForQIPkts(eyeResl, reqPktsLst, Npass, MagEyeResults, PhaseEyeResults, true);
                // A user stop sets the result to incomplete and skips the Npass check below, so
                // the stop note and status are kept.
                if (isUserFeedback)
                {
                    subtestResults.UpdateTestDesc("[INC]:User stopped or skipped the test case", -1);
                    subtestResults.UpdateTestResult(TestResult.INCOMPLETE);
                    return Retval;
                }
                // Pass needs at least two passing measurements. For example, Npass 1 gives FAIL
                // and Npass 2 gives PASS.
                if (Npass >= 2)
                    subtestResults.UpdateTestResult(TestResult.PASS);
                else
                    subtestResults.UpdateTestResult(TestResult.FAIL);

                // Summary of the eye measurement counts.
                subtestResults.UpdateTestDesc($"Npass_mag: {NpassMag} \n Npass_phase: {NpassPh} \n Npass = {Npass}, limit[>=2]", -1);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            finally
            {
                // Runs on every exit path. subtestResults always comes first, followed by any eye
                // results gathered before the exit.
                List<QITestResult> trst = new List<QITestResult> { subtestResults };
                trst.AddRange(eyeResl);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, trst);
            }
            return Retval;
        }

        /// <summary>
        /// Builds the phase limits (3, 17, false) for all cases. The magnitude limits use 220 for
        /// the L1 enums and 160 for the L2 enums, each with 13 and true.
        /// </summary>
        private void UpdateTestLimits(out EyeResultsLimits PhaseEyeResults, out EyeResultsLimits MagEyeResults)
        {
            try
            {
                //Test limits for Eye measure -Phase 
                PhaseEyeResults = new EyeResultsLimits(3, 17, false);
                // Initialised to null so that an enum matching neither group still leaves the out
                // parameter assigned.
                MagEyeResults = null;
                //Test limits for Eye measure -Mag
                if (testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L1_WPC50 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L1_WPC51 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L1_WPC50_TYPE6 ||
                    testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L1_WPC51_TYPE6)
                {
                    MagEyeResults = new EyeResultsLimits(220, 13, true);
                }
                else if (testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L2_WPC50 ||
                        testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L2_WPC51 ||
                        testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L2_WPC50_TYPE6 ||
                        testCase.TestCaseEnum == ComplianceTestEnum.TC_1_9_4_MPP_PRX_PHY_ASK_MOD_L2_WPC51_TYPE6)
                {
                    MagEyeResults = new EyeResultsLimits(160, 13, true);
                }
            }
            catch (Exception ex)
            {
                // Both out parameters must be assigned before leaving, so a failure sets them to
                // null and logs it.
                PhaseEyeResults = null;
                MagEyeResults = null;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, ex.GetCurrentClassMethodName());
            }
        }

        /// <summary>
        /// Adds at most two packets to reqPktslist, in order: the first Extended Identification and
        /// then the first Configuration packet in the window. A missing packet marks itest
        /// INCOMPLETE and is simply not added.
        /// </summary>
        private int AddReqPktsToList(QIvalidationhelper QiPktData, int StInd, int SpInd, List<QIMsg> reqPktslist, QITestResult itest)
        {
            try
            {
                QIMsg reqpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Extended_Identification, StInd, SpInd);
                if (reqpkt != null)
                {
                    // Moving StInd to the XID packet's index makes the Configuration search start
                    // there. For example, with StInd 0 and XID at index 40, Configuration is
                    // searched from 40 to SpInd.
                    StInd = reqpkt.iMsgInd;
                    reqPktslist.Add(reqpkt);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("PRx failed to Extended identification packet", -1);
                }

                // If no XID packet was found, this search starts from the original StInd.
                reqpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs, MsgType.Configuration, StInd, SpInd);
                if (reqpkt != null)
                {
                    reqPktslist.Add(reqpkt);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.INCOMPLETE);
                    itest.UpdateTestDesc("PRx failed to Configuration packet", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, ex.GetCurrentClassMethodName());
            }
            // The returned index is the XID packet's index when one was found. Otherwise it is the
            // start index passed in, including after a logged exception.
            return StInd;
        }
    }
}

/*
 * Grades the illegal-packets compliance subtest in the MPP power transfer phase. ExecuteTestcase
 * starts the tester service, launches the subtest, waits for messages and stores one
 * QIvalidationhelper. ValidateTest then passes the first stored helper to ValidateSubTest.
 * ValidateSubTest checks the 128 kHz assertion and then the 360 kHz assertion, each moving a
 * shared start index forward, and takes the messages between that index and the test stop index.
 * Validate360kHzXCEPkts confirms entry into the power transfer phase and fails the second result
 * if any of four listed packet types appear in that window. Both results are posted through
 * UpdateMainTestRes in a finally block, so they are reported even after an early return or an
 * exception.
 */
using AppFrameWork;
using WelvoTra.MPP_Development;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.TestExecutionFiles.MPPTestFiles.MPP.Power_Transfer_Phase
{

    

    public class MPP_PRX_CPX_POW_ILLEGAL_PACKETS : TCExecutionAbstract
    {
        /// <summary>
        /// Both assertion fields are overwritten from the helper's tcParams on each ValidateSubTest
        /// call and hold no value before that call.
        /// </summary>
        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;
        /// <summary>
        /// Clears the valXCEOrPLA flag on the shared MPP_Helper expected-phase parameters when the
        /// test object is built, before any capture runs.
        /// </summary>
        public MPP_PRX_CPX_POW_ILLEGAL_PACKETS()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            qIvalidationhelpers = new List<QIvalidationhelper>();
            
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool prevalidpassed = false;
            ObjComm.Start_Service(testCase.TestId);
            // The wait budget grows with the number of selected test cases. For example, a
            // per-case constant of 60 and 3 selected cases give 180.
            int waitime = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;

            //execute each test case
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Drvcoil = CoilType.NotSelected;
                ObjComm.startTestCase_MPP((int)ComplianceSubtestEnum.ILLEGALPACKETS, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, waitime, ObjComm.iFWmsupdateCount, new StatusMessage());
                // Only one helper is stored per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ILLEGALPACKETS, Drvcoil));
            }
            // Runs whether or not the test case was selected, so the service opened by
            // Start_Service is always closed.
            ObjComm.Stop_Service(testCase.TestId);
            return prevalidpassed;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ValidateTest()
        {
            bool validtestpass = false;
            // An empty list means nothing was stored, because the case was unselected or the
            // capture produced no helper. The result then becomes RUN_ERR with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result that ValidateSubTest left on the object through
                // UpdateMainTestRes.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RUN_ERR);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return validtestpass;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool validtestPassed = false;
            
            QiDataResultsModel.QITestResult itest1 = new QiDataResultsModel.QITestResult("Verify MPP power transfer phase", 1);
            QiDataResultsModel.QITestResult itest2 = new QiDataResultsModel.QITestResult("Verify the PRx sends only XCE and PLA on Full Mode", 2);
            try
            {
                // StIndex starts at the beginning of the capture, and each assertion check
                // advances it through ref. SpIndex bounds every later search.
                int StIndex = 0;
                int SpIndex = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;
                // If either assertion check fails, the method returns at once. The finally block
                // still reports itest1 and itest2, with itest2 left as constructed.
                bool isAssertionSucc = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _128kHzAssertion, ref StIndex, "128kHz", true);
                if (!isAssertionSucc) { 
                    return validtestPassed;
                }
                isAssertionSucc = ObjComm.obj_MPPhelper.CheckForAssertionStatus(itest1, _360kHzAssertion, ref StIndex, "360kHz", true);
                if (!isAssertionSucc)
                {
                    return validtestPassed;
                }

                // The window excludes both ends. With StIndex 40 and SpIndex 100, messages 41 to
                // 99 are kept. An empty window is reported as RUN_ERR on itest1.
                List<QIMsg> _360kHzMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StIndex && x.iMsgInd < SpIndex);
                if (_360kHzMsgs.Count > 0)
                {
                    Validate360kHzXCEPkts(QiPktData, itest1, itest2, StIndex, _360kHzMsgs);
                }
                else
                {
                    itest1.UpdateTestDesc("[INC] PRx failed to enter MPP power transfer phase");
                    itest1.UpdateTestResult(TestResult.RUN_ERR);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
            finally { ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QiDataResultsModel.QITestResult>() { itest1, itest2 }); }
            return validtestPassed;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {

        }

        private void Validate360kHzXCEPkts(QIvalidationhelper QiPktData, QiDataResultsModel.QITestResult itest1, QiDataResultsModel.QITestResult itest2,
            int StIndex, List<QIMsg> _360kHzMsgs)
        {
            try
            {
                // VerifyPRxPTPhase is bounded by the last message in the window. It returns a
                // found flag and a new StIndex, and that index selects the start packet for the
                // PASS mapping.
                bool isverChkReceived = false;
                (isverChkReceived, StIndex) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StIndex, _360kHzMsgs.Last().iMsgInd, false, true);
                if (isverChkReceived)
                {
                    // Any Extended_Identification, Power_Loss_Accounting, Extended_Control_Error
                    // or PLA__2048 packet in the window fails itest2. The first match in capture
                    // order is the one reported.
                    List<QIMsg> fullmsgs = _360kHzMsgs.FindAll(x => x.msgType == MsgType.Extended_Identification
                    || x.msgType == MsgType.Power_Loss_Accounting
                    || x.msgType == MsgType.Extended_Control_Error
                    || x.msgType == MsgType.PLA__2048);

                    if (fullmsgs != null && fullmsgs.Count > 0)
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, fullmsgs.First(), $"Received " +
                            $"{fullmsgs.First().msgType} on Full Mode at {fullmsgs.First().dStartTime.FormatTime()}");
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        // On PASS, the mapping spans from the allmgs packet at the new StIndex to
                        // the start time of the last message in the window.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, index: QiPktData.allmgs[StIndex].GlobalPktIndex,
                            dstartTime: QiPktData.allmgs[StIndex].dStartTime,
                            dstopTime: _360kHzMsgs.Last().dStartTime,
                            msgDesc: $"Received only XCE and PLA Packets on Full Mode");
                    }
                }
                else
                {
                    itest1.UpdateTestDesc("[INC] PRx failed to enter MPP power transfer phase.");
                    itest1.UpdateTestResult(TestResult.RUN_ERR);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + MethodBase.GetCurrentMethod().Name + ex);
            }
        }
    }
}

/*
 * Captures one power-transfer-phase run of MPP test 7 and checks which power regulation packets
 * the PRx sends once both ping assertions are present. ValidateSubtest takes the 128kHz and 360kHz
 * assertions and the stop index from tcParams, then collects the messages strictly between the
 * adjusted start index and that stop index. Validate360kHzXCEPkts confirms entry into power
 * transfer. test2 passes if any CEP, Charge_Status, 16-bit received power or BXM packet appears in
 * the collected messages, and fails otherwise. Both results are attached in a finally block.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using System.Reflection;
using System.Linq;

namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Power_Transfer_Phase_Test
{
    /// <summary>
    /// [TD_1_10_3_7_MPP_PRX_CPX_POW_ILLEGAL_PACKETS	]
    /// PRx enters CPx Full-mode and monitors incoming power regulation packets. PRx FM, DUT CPx.
    /// </summary>
    public class TD_1_10_3_7_MPP_PRX_CPX_POW_ILLEGAL_PACKETS : iTestCase
    {
        private QiDataResultsModel.TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Read/Write Communication path
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        AssersionMsg _128kHzAssertion = null;
        AssersionMsg _360kHzAssertion = null;


        public TD_1_10_3_7_MPP_PRX_CPX_POW_ILLEGAL_PACKETS()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
            // This changes a shared MPP_Helper setting when the case is constructed, so any later
            // code that reads expPhaseValParam sees the new value.
            MPP_Helper.expPhaseValParam.valXCEOrPLA = false;
        }

        public bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId, null);
            // The capture timeout is the per-case constant multiplied by the number of selected
            // test cases.
            int timeOut = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currentlyTestedCoil = CoilType.MPP_Class1_A_2022;
                ObjComm.startTestCase_MPP(7, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.power_transfer_phase, true);
                ObjComm.waitforvalidMsgs(10, timeOut, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, currentlyTestedCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return Result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return result;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool Result = false;
            var test1 = new QITestResult("Verify MPP power transfer phase", 1);
            var test2 = new QITestResult("Verify the PRx sends only XCE and PLA on Full Mode", 2);

            try
            {
                // StIndex starts at 0 and is updated by reference in each assertion check; after
                // both checks it holds whatever index the 360kHz check leaves.
                int StIndex = 0;
                int SpIndex = QiPktData.tcParams.TestStopInd;
                _128kHzAssertion = QiPktData.tcParams._128kHzAssertion;
                _360kHzAssertion = QiPktData.tcParams._360kHzAssertion;

                Result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(test1, _128kHzAssertion, ref StIndex, "128kHz");
                if (!Result) return Result;
                Result = ObjComm.obj_MPPhelper.CheckForAssertionStatus(test1, _360kHzAssertion, ref StIndex, "360kHz");
                if (!Result) return Result;

                // Both bounds are exclusive: with StIndex 100 and SpIndex 500, only messages 101
                // to 499 are kept.
                var _360kHzMsgs = QiPktData.qIMsgs.FindAll(x => x.iMsgInd > StIndex && x.iMsgInd < SpIndex);
                // An empty window means the phase was never reached, so test1 becomes INCONCLUSIVE
                // and test2 is left untouched.
                if (_360kHzMsgs.Count > 0)
                {
                    Validate360kHzXCEPkts(QiPktData, test1, test2, StIndex, _360kHzMsgs);
                }
                else
                {
                    test1.UpdateTestDesc("[INC] PRx failed to enter MPP power transfer phase");
                    test1.UpdateTestResult(TestResult.INCONCLUSIVE);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
            finally
            {
                // Runs on every path, including the early returns, so both results are always
                // attached.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { test1, test2 });
            }
            return false;
        }

        private void Validate360kHzXCEPkts(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, int StIndex, List<QIMsg> _360kHzMsgs)
        {
            try
            {
                bool bres = false;
                (bres, StIndex) = ObjComm.obj_MPPhelper.VerifyPRxPTPhase(QiPktData, itest1, StIndex, _360kHzMsgs.Last().iMsgInd, false, true);

                if (bres)
                {
                    // verify other packets other than XCE and PLA
                    List<QIMsg> txPkts = _360kHzMsgs.FindAll(x => x.msgType == MsgType.CEP || x.msgType == MsgType.Charge_Status || x.msgType == MsgType._16_bit_Received_Power || x.msgType == MsgType.BXM);
                    if (txPkts != null && txPkts.Count > 0)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        // The mapping points at the first matching packet and reports its time in
                        // milliseconds.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, txPkts.First(), string.Format("Received {0} on Full Mode at {1}", txPkts.First().msgType, StaticHelpers.FormatTime(txPkts.First().dStartTime, Units.MILLI)));
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        // With no such packet, the failure is mapped across the whole window, from
                        // StIndex to the last collected message.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, QiPktData.allmgs[StIndex].GlobalPktIndex, QiPktData.allmgs[StIndex].dStartTime, _360kHzMsgs.Last().dStartTime, "Received only XCE and PLA Packets on Full Mode");
                    }
                }
                else
                {
                    // This is reached when the helper rejects the power-transfer phase; test2 is
                    // left untouched.
                    itest1.UpdateTestDesc("[INC] PRx failed to enter MPP power transfer phase.");
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + System.Reflection.MethodBase.GetCurrentMethod().Name + e);
            }
        }
    }
}

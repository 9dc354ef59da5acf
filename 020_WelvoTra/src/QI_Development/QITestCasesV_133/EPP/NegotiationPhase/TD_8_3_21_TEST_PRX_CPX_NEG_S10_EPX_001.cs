/*
 * Runs one negotiation-phase compliance subtest on the tester, then grades the captured traffic by
 * where the first 24-bit Received Power data packet appears. ExecuteTestcase starts the service,
 * launches the subtest, waits for messages and stores them as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest reads the first stored helper and passes it to
 * ValidateSubtest, which attaches a sub-result to the test's result object. ExecuteTestcase must
 * run first; otherwise the list is empty and the test is marked Marginal.
 */
using AppFrameWork;
using DorvoNor;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    public class TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001 : iTestCase
    {
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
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

        public TD_8_3_21_TEST_PRX_CPX_NEG_S10_EPX_001()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            
            qIvalidationhelpers = new List<QIvalidationhelper>();
            // Sets a flag on the shared ModuleHelperTPT state during construction, so it stays set
            // for any code that reads it afterwards.
            ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
        }

        public bool ExecuteTestcase()
        {
            bool output = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected test still starts and stops the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts negotiation section test 21, subtest 1, on the TX5 coil.
                ObjComm.startTestCase_V201(SectionID_V201.NGO, 21, 1, CoilType.TX5);
                // Waits for valid messages, bounded by the _5_MinutesDelay timing parameter, with
                // a status message from AddStatusMsgs that has no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far; this is the only place
                // qIvalidationhelpers is filled.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_Level_Val, testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return output;
        }
        #region VALIDATION
        public bool ValidateTest()
        {
            bool output = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes back the result object's current TestResult after ValidateSubtest has
                    // added its sub-result or changed it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Marginal);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return output;
        }
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool output = false;
            QITestResult dataPktCnt_Log = new QITestResult("TD_8_3_21 : Verify RP data packet", 2);
            try
            {
                // Narrows the captured messages to the set chosen by GetAttachDetachPairMaxMsgs;
                // an empty set is reported as a missing Digital Ping and graded Marginal, not
                // FAIL.
                List<iMsg> _respLst = ModuleHelperTPT.GetAttachDetachPairMaxMsgs(QiPktData.allmgs);
                if (_respLst.Count > 0)
                {
                    List<iMsg> _rprLst = _respLst.FindAll(v => v.msgCategory == MsgCategory.DATA_PKT);
                    if (_rprLst?.Count > 0)
                    {
                        // Maps the sub-result to the span from the first data packet's start to
                        // the last one's stop.
                        ModuleHelperTPT.Map_TestResult_Index_Timing(dataPktCnt_Log, _rprLst.First().GlobalPktIndex, _rprLst.First().dStartTime, _rprLst.Last().dStopTime);

                        // FindAll keeps list order, so RPS[0] is the earliest RP and its iMsgInd
                        // locates it in the data-packet list.
                        List<iMsg> RPS = _rprLst.FindAll(y => y.msgType == MsgType._24_bit_Received_Power);
                        if (RPS.Count > 0)
                        {
                            // Position of the first RP within the data-packet list, counted from
                            // zero. An RP at index 64 is the 65th data packet and fails; index 0
                            // through 63 passes.
                            int firstRPindex = _rprLst.FindIndex(0, x => x.iMsgInd == RPS[0].iMsgInd);
                            if (firstRPindex >= 64)
                            {
                                dataPktCnt_Log.UpdateTestResult(TestResult.FAIL);
                                dataPktCnt_Log.UpdateTestDesc("TPT failed to log RP data packet within the first 64 received data packets", -1);
                            }
                            else
                            {
                                dataPktCnt_Log.UpdateTestResult(TestResult.PASS);
                                dataPktCnt_Log.UpdateTestDesc(string.Format("TPT has received {0} RP data packets", RPS.Count), -1);
                            }
                        }
                        else
                        {
                            // Without any RP, fewer than 64 data packets means the 64-packet
                            // window never filled, so the result is Marginal. For example, 40
                            // packets give Marginal and 70 packets give FAIL.
                            if (_rprLst.Count < 64)
                            {
                                dataPktCnt_Log.UpdateTestResult(TestResult.Marginal);
                                dataPktCnt_Log.UpdateTestDesc(string.Format("TPT logged {0} data packet in power transfer phase", _rprLst.Count), -1);
                            }
                            else
                            {
                                dataPktCnt_Log.UpdateTestResult(TestResult.FAIL);
                                dataPktCnt_Log.UpdateTestDesc("TPT failed to log RP data packets", -1);
                            }
                        }
                        // The sub-result is attached only when data packets were found; the two
                        // outer else branches mark the parent result Marginal instead.
                        testobj.AddTest(dataPktCnt_Log);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Marginal);
                        testobj.UpdateTestDesc("TPT failed to log data packets", -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Marginal);
                    testobj.UpdateTestDesc("TPT failed to transmit the Digital Ping", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return output;

        }
        #endregion
        #region  Timing Status Msges
        /// <summary>
        /// Supplies waitforvalidMsgs with a status message that has no elements and the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsElements = new List<StatusMessageElement>();
            return new StatusMessage(stsElements, 1);
        }
        #endregion
    }
}

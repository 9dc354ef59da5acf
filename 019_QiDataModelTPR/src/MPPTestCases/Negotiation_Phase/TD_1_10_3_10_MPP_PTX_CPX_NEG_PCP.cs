/*
 * Runs one MPP tester session and then grades the captured messages for an SRQ/pcp request in the
 * 360 kHz power transfer phase. ExecuteTestcase starts the service. If the test is selected, it
 * configures test case 10 with the sub-test ID taken from the enum, runs analog communication and
 * then activation, and stores the captured messages as a QIvalidationhelper. ValidateTest must run
 * after ExecuteTestcase, because it only reads the first stored helper. ValidateSubtest finds the
 * last SRQ/pcp, compares its responder flags with the value expected for the sub-test, and then
 * grades the PTx reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// TD_1_10_3_10 - MPP Conformance of PTx in Power Transfer Mode while Holding Power Constraint After Data
    /// Transaction – SRQ/pcp 
    /// </summary>
    public class TD_1_10_3_10_MPP_PTX_CPX_NEG_PCP : iTestCase
    {
        /// <summary>
        /// Testcase details object from run table
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// Tester communication config
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Created empty in the constructor; ExecuteTestcase appends one entry per selected run and
        /// ValidateTest reads only index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        //Local private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_10_3_10_MPP_PTX_CPX_NEG_PCP()
        {
            // ExecuteTestcase and ValidateSubtest both work through this communication object,
            // including its obj_MPPhelper.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // The service is started before the selection check and stopped after it, so the
            // start/stop pair runs even for an unselected test.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType qi_coiltype = CoilType.MPP_60_100_Enhanced;
                // Passes null for the byte list and the enum's sub-test ID, the same ID
                // ValidateSubtest later uses to pick the expected B1/b0 value.
                ObjComm.startTestCase_MPP(10, qi_coiltype, MPP_TestCase_Phase.ProprietaryPDT_ResPower, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum),0, false, true, -1);
                // Analog communication uses the MPP_87_205 coil, while the activation on the next
                // line uses qi_coiltype; analog communication runs first.
                ObjComm.Pol_UserInteractions(TestAction.COMM_ANALOG, CoilType.MPP_87_205, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ACTIVATE, qi_coiltype, true, true, false);

                // Waits for the capture before Getupdatedmsgs collects it; the messages are
                // wrapped with subtest NONE and the same coil type.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, qi_coiltype));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // Zero helpers means no capture was stored, as happens for an unselected test, so the
            // whole case becomes Indeterminate.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes the object's own TestResult back through UpdateTestResult once
                // ValidateSubtest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                // Numbered 1 to 3; enterNegResult is added only when the 360 kHz phase is missing,
                // and srqResponse only when the flags match.
                QITestResult enterNegResult = new QITestResult("TD_1_10_3_10 : Verify PTx entering negotiation phase", 1);
                QITestResult srqResult = new QITestResult("TD_1_10_3_10 : Verify SRQ/pcp packet", 2);
                QITestResult srqResponse = new QITestResult("TD_1_10_3_10 : Verify PTx response for SRQ/pcp packet", 3);

                // Searches from phase index 0 for a power transfer phase tagged with the 360 kHz
                // operating frequency message.
                QIPhaseControl PowTransOper360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.PowerTransfer360kHzOperatingFrequency, 0);

                if (PowTransOper360 != null)
                {                   
                    // Sub-test 0 expects 1 and sub-test 1 expects 0; any other ID yields -1.
                    int iexpb1b0val = getExpectedLowKStrictPower(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    //Find last SRQ/pcp in power transfer
                    QIMsg LastSrqpcp = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PowTransOper360.qIMsgs, MsgType.SpecificRequest_0x20, MsgDecodedEnum.STRICT_LOW_K_POWER_CTRL, 246, -1);
                    // Only the last SRQ/pcp of that phase is graded; 246 and -1 are passed to the
                    // search as given.
                    if (LastSrqpcp != null)
                    {
                        var paramnode = LastSrqpcp.iMsgElements.GetMsgElement(MsgDecodedEnum.RESPONDER_FLAGS);
                        if (paramnode != null)
                        {
                            // A mismatch gives Indeterminate rather than FAIL and skips the
                            // response check entirely.
                            if (paramnode.ParamValue == iexpb1b0val)
                            {
                                srqResult.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(srqResult, LastSrqpcp, string.Format("SRQ/pcp packet with B1/b0 = {0} was found in negotiation phase at {1}.", iexpb1b0val, StaticHelpers.FormatTime(LastSrqpcp.dStartTime, Units.milli_sec)));
                                testobj.AddTest(srqResult, true);
                                //Every Request Must be Responded by an Acknowledgement, Negative Acknowledgement or Reprimand Message 
                                var response = ObjComm.obj_MPPhelper.GetQImessageResponse(PowTransOper360.qIMsgs, LastSrqpcp, MsgDecodedEnum.MESSAGE_RESPONSE_CODE);
                                // The reply is looked up in the same phase's message list,
                                // relative to the chosen SRQ/pcp.
                                if (response != null)
                                {
                                    // Only ACK or Reprimand pass; any other reply type fails.
                                    if (response.msgType == MsgType.ACK_Code_0x02 || response.msgType == MsgType.ReprimandCode_0x03)
                                        srqResponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        srqResponse.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(srqResponse, response, string.Format("{0} Response message for SRQ/pcp was found at {1}.", response.msgType, StaticHelpers.FormatTime(response.dStartTime)));                                    
                                }
                                else
                                {
                                    srqResponse.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(srqResponse, LastSrqpcp, "Response message for SRQ/pcp was not found.");
                                }
                                testobj.AddTest(srqResponse, true);
                            }
                            else
                            {
                                srqResult.UpdateTestResult(TestResult.Indeterminate);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(srqResult, LastSrqpcp, string.Format("SRQ/pcp packet with B1/b0 = {0} was not found in negotiation phase at {1}.", iexpb1b0val, StaticHelpers.FormatTime(LastSrqpcp.dStartTime, Units.milli_sec)));
                                testobj.AddTest(srqResult, true);
                            }
                        }
                        else
                        {
                            // A packet without a RESPONDER_FLAGS element is reported the same way
                            // as a missing packet.
                            srqResult.UpdateTestResult(TestResult.Indeterminate);
                            srqResult.UpdateTestDesc("SRQ/pcp packet was not found. Verify setup and rerun.", -1);
                            testobj.AddTest(srqResult, true);
                        }
                    }
                    else
                    {
                        srqResult.UpdateTestResult(TestResult.Indeterminate);
                        srqResult.UpdateTestDesc("SRQ/pcp packet was not found. Verify setup and rerun.", -1);
                        testobj.AddTest(srqResult, true);
                    }
                }
                else
                {
                    enterNegResult.UpdateTestResult(TestResult.Indeterminate);
                    enterNegResult.UpdateTestDesc("BSUT did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.", -1);
                    testobj.AddTest(enterNegResult, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so sub-results added before the throw remain in
                // testobj and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return (ret);
        }

        /// <summary>
        /// Maps the sub-test ID to the expected responder-flags value, e.g. subtest 1 → 0; IDs
        /// other than 0 and 1 return -1.
        /// </summary>
        private int getExpectedLowKStrictPower(int subtest)
        {
            int value = -1;
            if (subtest == 0)
                value = 1;
            else if (subtest == 1)
                value = 0;
            return value;
        }

    }
}

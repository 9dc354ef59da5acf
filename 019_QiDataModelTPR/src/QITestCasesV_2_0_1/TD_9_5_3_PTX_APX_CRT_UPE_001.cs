/*
 * Runs and judges one authentication case: the tester sends GET_DIGESTS with digest hash type 2,
 * and the PTx must answer with an ERROR. ExecuteTestcase decides whether authentication is
 * supported, using the configuration flag or a Yes/No prompt. Between Start_Service and
 * Stop_Service it runs the MPP or WPC flow with tester caching switched on during capture, then
 * stores the messages as a QIvalidationhelper. ValidateTest() must follow. It marks the case
 * NotTested when nothing was stored. Otherwise it scans the stream service's authentication list
 * and adds up to two sub-results: whether an ERROR came back, and whether its header, error code
 * and error data match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

#region THOR APP

using TelroTra;
using TelroTraTPR;
using LordeLix;

using AppFrameWork;
using QiDataResultsModel;
#endregion


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    public class TD_9_5_3_PTX_APX_CRT_UPE_001 : iTestCase
    {
        #region Variable decleration
        /// <summary>
        /// Besides driving the tester, this object supplies the authentication message list and the
        /// GetAuthMsgResponse pairing that the validation overload relies on.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region iTestCase
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return this.m_ObjComm; } set { this.m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return this._qivalidation; } set { this._qivalidation = value; } }
        #endregion

        /// <summary>
        /// The helper list starts empty, so ValidateTest() sees Count 0 until ExecuteTestcase
        /// stores captured messages.
        /// </summary>
        public TD_9_5_3_PTX_APX_CRT_UPE_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region Execute Test case method implementation
        public bool ExecuteTestcase()
        {
            #region Variable decleration
            bool TestSucessfull = false;
            // A false flag can still become true through the prompt below. Any answer other than
            // Yes leads to the FAIL branch.
            var isAuthsupport = QIHelper.qIConfiguration.pRx_authSupport;
            var result = DialogResult.None;
            if (!isAuthsupport)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (result == DialogResult.Yes)
                    isAuthsupport = true;
            }
            #endregion

            if (isAuthsupport)
            {
                // Stop_Service runs even when the case is not selected, and then no helper is
                // stored.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (AppFrameWork.FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {//MPP
                        #region MPP
                        var coreTx = CoilType.COIL_LOWPOWER_24_MPP;
                        // Caching is enabled before the TestCaseStart prompt and disabled only
                        // after the helper is stored, so the whole capture happens with caching
                        // on.
                        ObjComm.startTestCase_MPP(6, coreTx,MPP_TestCase_Phase.Rx_COMPLIANT_MODE);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseStart, CoilType.COIL_WPC_PR1);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseDone, coreTx);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coreTx));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        #endregion
                    }
                    else
                    {
                        //WPCP
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL_WPC_EPP_2Byte);
                        // This is WPC case 9 with testMethod 1. Unlike the MPP flow, caching is
                        // switched on after the case has started.
                        ObjComm.StartTestCase_V_1_3(9, coilType: CoilType.COIL_WPC_EPP_2Byte, testMethod: 1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseStart, CoilType.COIL_WPC_PR1);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseDone, CoilType.COIL_WPC_EPP_2Byte);
                        // The wait uses the ten-minute timing parameter and AddStatusMsgs(); the
                        // MPP branch waits with 300 and a status message built with 0.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // One helper is added per run, and ValidateTest() reads only index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.COIL_WPC_EPP_2Byte));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // ValidateTest() keeps this FAIL because it sets NotTested only when the result is
                // not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // The flag is never assigned, so the outcome lives on TestResultObject.
            return TestSucessfull;
        }

        #endregion

        #region Validate Test case method implementation
        public bool ValidateTest()
        {
            #region Variable decleration
            bool TestSucessfull = false;
            #endregion
            #region Code block
            if (qIvalidationhelpers.Count > 0)
            {
                TestSucessfull = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-results, the current result is re-applied
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            #endregion
            return TestSucessfull;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            #region variable decleration
            bool TestSucessfull = false;
            // Sub-result 2 is created up front but added only when the paired response is an
            // ERROR. Otherwise only sub-result 1 appears.
            QITestResult qITestRes = new QITestResult("Verify Response of GET_DIGESTS", 1);
            QITestResult qITestErroe = new QITestResult("Verify ERROR CODE", 2);
            #endregion
            #region code block
            try
            {
                var sortedMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Only the first GET_DIGESTS whose _DIGEST_HASH_TYPE decodes to 2 is judged.
                // Requests with other hash types are passed over, and if none matches the case is
                // NotTested.
                var checkAUthMsg = sortedMsgs.Find(x=>x.AuthMsgType == AuthenticationMsgType.REQ_GET_DIGESTS && x.msgElements.GetMsgElement(MsgDecodedEnum._DIGEST_HASH_TYPE).DecodedVal == 2);
                if (checkAUthMsg != null)
                {
                    #region Check for error response with timings
                    ModuleHelperTPR.Map_TestResult_Timing(qITestRes, checkAUthMsg.QiMsgs.First().dStartTime, checkAUthMsg.QiMsgs.Last().dStopTime);
                    // There is no separate time-ordered search for an ERROR. The response paired
                    // by GetAuthMsgResponse is judged directly, and a null pairing means FAIL.
                    var firstAuthreceived = ObjComm.objhelper.GetAuthMsgResponse(sortedMsgs, checkAUthMsg);
                    if(firstAuthreceived != null)
                    {
                        if(firstAuthreceived.AuthMsgType == AuthenticationMsgType.RESP_ERROR)
                        {
                            qITestRes.UpdateTestResult(TestResult.PASS);
                            qITestRes.UpdateTestDesc("PTx initiated Error response for GET_DIGESTS");
                            // qITestRes is added inside each branch, not once at the end, so it
                            // stays attached even if a later check throws.
                            qITest.AddTest(qITestRes);

                            // Marked PASS in advance, then set to FAIL by any failing check below.
                            qITestErroe.UpdateTestResult(TestResult.PASS);
                            // This check assigns TestResult directly in both outcomes, so it
                            // replaces the PASS set above. The two checks after it can then only
                            // lower it to FAIL. For example, header 0x17, code 0x02 and data 0x00
                            // end as FAIL, with three description lines.
                            if(firstAuthreceived.Payload[0] == 0x17)
                            {
                                qITestErroe.TestResult = TestResult.PASS;
                                qITestErroe.UpdateTestDesc("Authentication Message header set to 0x17");
                            }
                            else
                            {
                                qITestErroe.TestResult = TestResult.FAIL;
                                qITestErroe.UpdateTestDesc("Authentication Message header not set to 0x17");
                            }
                            // The checks run in sequence and each adds its line to the
                            // description. A passing check leaves TestResult as it is, so any
                            // failing check decides the final result.
                            if(firstAuthreceived.msgElements.GetMsgElement( MsgDecodedEnum.Error_Code).DecodedVal == 0x02)
                            {
                                qITestErroe.UpdateTestDesc("Error code set to 0x02");
                            }
                            else
                            {
                                qITestErroe.TestResult = TestResult.FAIL;
                                qITestErroe.UpdateTestDesc("Error code not set to 0x02");
                            }
                            // This check can only lower the result. If the header and code both
                            // passed, a data value of 0x01 keeps the result at PASS.
                            if (firstAuthreceived.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0x01)
                            {
                                qITestErroe.UpdateTestDesc("Error data set to 0x01");
                            }
                            else
                            {
                                qITestErroe.TestResult = TestResult.FAIL;
                                qITestErroe.UpdateTestDesc("Error data not set to 0x01");
                            }
                            // The timing comes from the ERROR's first and last Qi messages and is
                            // mapped after all three checks.
                            ModuleHelperTPR.Map_TestResult_Timing(qITestErroe, firstAuthreceived.QiMsgs.First().dStartTime, firstAuthreceived.QiMsgs.Last().dStopTime);
                            qITest.AddTest(qITestErroe);
                        }
                        else
                        {
                            qITestRes.UpdateTestResult(TestResult.FAIL);
                            qITestRes.UpdateTestDesc("PTx unable to initiate Error response for GET_DIGESTS");
                            qITest.AddTest(qITestRes);
                        }
                    }
                    else
                    {
                        qITestRes.UpdateTestResult(TestResult.FAIL);
                        qITestRes.UpdateTestDesc("PTx unable to initiate Error response for GET_DIGESTS");
                        qITest.AddTest(qITestRes);
                    }
                    #endregion
                }
                else
                {
                    qITestRes.UpdateTestResult(TestResult.NotTested);
                    qITestRes.UpdateTestDesc("Tester unable to initiate GET_DIGESTS");
                    qITest.AddTest(qITestRes);
                    // Returns early after adding the NotTested sub-result; this path and the
                    // normal end both return false.
                    return TestSucessfull;
                }
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Sub-results added before the throw remain
                // on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
            }

            #endregion
            return TestSucessfull;
        }
        #endregion
        #region Helper methods
        /// <summary>
        /// Builds an empty status message with 1 for the WPC wait, while the MPP branch builds one
        /// with 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stmsgelem = new List<StatusMessageElement>();
            return new StatusMessage(stmsgelem, 1);
        }
        #endregion

    }
}

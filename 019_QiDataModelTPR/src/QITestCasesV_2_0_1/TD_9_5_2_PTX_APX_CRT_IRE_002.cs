/*
 * Runs and judges one authentication case: the tester sends GET_CERTIFICATE, and the PTx must
 * answer with an ERROR whose code is 1 and whose data is 0. ExecuteTestcase first decides whether
 * authentication is supported, using the configuration flag or, failing that, a Yes/No prompt. It
 * then runs the MPP or the WPC tester flow between Start_Service and Stop_Service and stores the
 * captured messages as a QIvalidationhelper. ValidateTest() must run afterwards. With no stored
 * helper it marks the case NotTested. Otherwise it searches the stream service's authentication
 * message list and adds one sub-result to the case's TestResultObject.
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
    public class TD_9_5_2_PTX_APX_CRT_IRE_002 : iTestCase
    {
        #region Variable decleration
        /// <summary>
        /// Every tester call goes through this object, and the validation overload also reads its
        /// stream service's authentication message list and its request/response pairing helper.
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
        /// Each instance starts with an empty helper list, so ValidateTest() sees Count 0 until
        /// ExecuteTestcase stores captured messages.
        /// </summary>
        public TD_9_5_2_PTX_APX_CRT_IRE_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region Execute Test case method implementation
        public bool ExecuteTestcase()
        {
            #region Variable decleration
            bool TestSucessfull = false;
            // A false flag is not final: a Yes answer to the prompt below sets this local copy to
            // true, and any other answer leaves it false, so the case is marked FAIL.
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
                // Start_Service and Stop_Service bracket the run by test id. Stop_Service is still
                // reached when the case is not selected, and then no helper is stored.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The MPP flow uses the V2_0 field setter and a wait value of 300. The other
                    // flow uses the older setter, also sets _SELECTED_SLOT to 0, and waits with
                    // the ten-minute timing parameter.
                    if (AppFrameWork.FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {//MPP
                        #region MPP
                        var coreTx = CoilType.COIL_LOWPOWER_24_MPP;
                        ObjComm.startTestCase_MPP(5, coreTx,MPP_TestCase_Phase.Rx_COMPLIANT_MODE);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseStart, CoilType.COIL_WPC_PR1);
                        // In this flow the authentication fields are set after the TestCaseStart
                        // prompt. The WPC flow sets them right after StartTestCase_V_1_3.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum._NUM_RESULTS, 64);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum._DIGEST_ID, 3);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseDone, coreTx);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // One helper is added per run, and ValidateTest() reads only index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coreTx));
                        #endregion
                    }
                    else
                    {
                        //WPCP
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL_WPC_EPP_2Byte);
                        ObjComm.StartTestCase_V_1_3(12, CoilType.COIL_WPC_EPP_2Byte);
                        #region put dig
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum._NUM_RESULTS, 64);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum._DIGEST_ID, 3);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum._SELECTED_SLOT, 0);
                        #endregion
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseStart, CoilType.COIL_WPC_PR1);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.TestCaseDone, CoilType.COIL_WPC_EPP_2Byte);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.COIL_WPC_EPP_2Byte));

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
            // The flag is never assigned, so the outcome lives on TestResultObject and not in this
            // return value.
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
            // Count is 0 when the case was unsupported or not selected. In the unsupported case
            // the earlier FAIL stays in place.
            if (qIvalidationhelpers.Count > 0)
            {
                TestSucessfull = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-result, the current result is re-applied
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
            #region Variable decleration
            bool TestSucessfull = false;
            // This is sub-result number 1. It is attached to qITest only if nothing throws before
            // AddTest below.
            QITestResult qITestRes = new QITestResult("Verify Response of GET_CERTIFICATE", 1);
            #endregion

            #region Code block
            try
            {
                // Messages are read from the stream service's list, not from the helper argument.
                var sortedMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the first match or null, so only the first GET_CERTIFICATE is
                // judged.
                var checkAUthMsg = sortedMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.REQ_GET_CERTIFICATE);
                if (checkAUthMsg != null)
                {
                    #region Check error response and timing
                    ModuleHelperTPR.Map_TestResult_Timing(qITestRes, checkAUthMsg.QiMsgs.First().dStartTime, checkAUthMsg.QiMsgs.Last().dStopTime);
                    // The ERROR must start after the request, so an ERROR earlier in the list is
                    // ignored. Its presence only gates the check; the message that is judged is
                    // the one GetAuthMsgResponse pairs with the request.
                    var firstAuthreceived = sortedMsgs.Find(x => x.AuthMsgType == AuthenticationMsgType.RESP_ERROR && x.dStartTime > checkAUthMsg.dStartTime);
                    if (firstAuthreceived != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITestRes, firstAuthreceived.QiMsgs.First().dStartTime, firstAuthreceived.QiMsgs.Last().dStopTime);
                        var respAuthMsg = ObjComm.objhelper.GetAuthMsgResponse(sortedMsgs, checkAUthMsg);
                        if (respAuthMsg != null && respAuthMsg.AuthMsgType == AuthenticationMsgType.RESP_ERROR)
                        {
                            // PASS needs both values: for example, code 1 with data 0 passes,
                            // while code 1 with data 2 goes to FAIL.
                            if(respAuthMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal == 1 && respAuthMsg.msgElements.GetMsgElement(MsgDecodedEnum.Error_Data).DecodedVal == 0)
                            {
                                qITestRes.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                qITestRes.UpdateTestResult(TestResult.PASS);
                            }
                            else
                            {
                                qITestRes.UpdateTestDesc("PTx failed to respond with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                                qITestRes.UpdateTestResult(TestResult.FAIL);
                            }
                            // The paired response's span is mapped whichever verdict was reached.
                            ModuleHelperTPR.Map_TestResult_Timing(qITestRes, respAuthMsg.QiMsgs.First().dStartTime, respAuthMsg.QiMsgs.Last().dStopTime);
                        }
                        else
                        {                            
                            qITestRes.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            qITestRes.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        qITestRes.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        qITestRes.UpdateTestResult(TestResult.FAIL);
                    }
                    #endregion
                }
                else
                {
                    // A missing request gives NotTested rather than FAIL, so the PTx is not blamed
                    // when the tester never sent it.
                    qITestRes.UpdateTestResult(TestResult.NotTested);
                    qITestRes.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                }
                qITest.AddTest(qITestRes);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, a sub-result not yet added is lost, and
                // the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
            }

            #endregion
            return TestSucessfull;
        }
        #endregion


        #region Helper methods
        /// <summary>
        /// Builds an empty status message with 1 for the WPC wait; the MPP branch passes one built
        /// with 0 instead.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stmsgelem = new List<StatusMessageElement>();
            return new StatusMessage(stmsgelem, 1);
        }
        #endregion

    }
}

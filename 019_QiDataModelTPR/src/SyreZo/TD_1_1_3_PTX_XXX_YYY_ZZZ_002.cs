/*
 * Tests how the power transmitter answers a GET_CERTIFICATE request whose fields the tester sets
 * before the run. ExecuteTestcase sets the command, offset MSB and length LSB, then follows the
 * same steps as the other cases: application mode, authentication wait, message capture, helper
 * stored. ValidateTest() hands the first helper to the overload. The overload finds the first
 * GET_CERTIFICATE in the stream's authentication list and records a single step. That step passes
 * only if the reply paired with the request is an ERROR message.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_3_PTX_XXX_YYY_ZZZ_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        #region Public Props
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #region Public methods

        public TD_1_1_3_PTX_XXX_YYY_ZZZ_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool r = false;
            // Starting and stopping the service both use the test ID string and happen whether or
            // not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region TD_1_1_3_PTX_XXX_YYY_ZZZ_002
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PrimaryCoil);
                ObjComm.StartTestCase_V_1_3((int)TPRTestCaseIDs.TD_1_1_3_PTA_017_PTX_XXX_YYY_ZZZ_002_AUT_TIM_007, CoilType.PrimaryCoil);
                // Three fields are set for the request: command GET_CERTIFICATE, OFFSET_MSB 0x07
                // and LENGTH_LSB 0xC0. All are set before the wait for application mode and the
                // authentication phase.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_Cmd, (int)AuthenticationCmdType._0x40__GET_CERTIFICATE);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_OFFSET_MSB, 0x07);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.Authentication_LENGTH_LSB, 0xC0);

                ObjComm.Pol_UserInteractions(TestAction.WaitforPowerTxInApplicationMode, CoilType.ReferenceCoil);

                ObjComm.WaitFor(500);

                //Delay to initate the Challenge
                ObjComm.Pol_UserInteractions(TestAction.Wait_in_PTU_Authentication, CoilType.PrimaryCoil);

                // Same capture wait as the other cases, using the empty status list from
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransmitter, CoilType.PrimaryCoil));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return r;
        }

        public bool ValidateTest()
        {
            bool r = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first stored helper is graded; the result on TestResultObject is then
                // re-applied.
                r = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // When nothing was captured, a non-PASS result becomes INCONCLUSIVE; PASS stays.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return r;
        }

        /// <summary>
        /// Reads only the stream service's authentication list, and records exactly one step unless
        /// an exception is thrown.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool r = false;
            QiDataResultsModel.QITestResult stepResultB = new QiDataResultsModel.QITestResult("Verify Response of GET_CERTIFICATE", 1);
            try
            {
                var _QiAuthMsg = m_ObjComm.m_StrmSrv.AuthMsgList;
                // Takes the first GET_CERTIFICATE in the list; later requests are not examined.
                var GP_QUAL = _QiAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType._0x40__GET_CERTIFICATE);
                if (GP_QUAL != null)
                {
                    #region logic
                    // Any ERROR starting after the request is enough to go on, but the verdict
                    // below depends on which message is paired as the reply.
                    var NEXT = _QiAuthMsg.Find(x => x.AuthMsgType == AuthenticationMsgType._0x007__ERROR && x.dStartTime > GP_QUAL.dStartTime);
                    if (NEXT != null)
                    {
                        var GP_RESP = m_ObjComm.objhelper.GetAuthMsgResponse(_QiAuthMsg, GP_QUAL);
                        // Passes only when the paired reply exists and is itself ERROR. An ERROR
                        // elsewhere after the request while the paired reply is a different type
                        // still gives FAIL.
                        if (GP_RESP != null && GP_RESP.AuthMsgType == AuthenticationMsgType._0x007__ERROR)
                        {
                            stepResultB.UpdateTestDesc("PTx responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            stepResultB.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            stepResultB.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                            stepResultB.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // No ERROR anywhere after the request counts as FAIL, not INCONCLUSIVE,
                        // because the request itself was seen.
                        stepResultB.UpdateTestDesc("PTx didnot responded with ERROR for INVALID REQUEST to the GET_CERTIFICATE request");
                        stepResultB.UpdateTestResult(TestResult.FAIL);
                    }
                    #endregion
                }
                else
                {
                    // Without the request there is nothing to judge, so the step is INCONCLUSIVE.
                    stepResultB.UpdateTestResult(TestResult.INCONCLUSIVE);
                    stepResultB.UpdateTestDesc("Tester unable to initiate GET_CERTIFICATE");
                }
                // Added on every path that does not throw, after the result and description have
                // been set.
                qITest.AddTest(stepResultB, true);
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the case name; if one occurs before this point, the
                // step is never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return r;
        }

        /// <summary>
        /// Empty status element list with 1, used only as the filter argument of the capture wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>()
                {
                };
            return new StatusMessage(statusMessageElements, 1);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;
using System.Windows;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    /// <summary>
    /// Test case for the DIGESTS reply. It asks whether the PTx supports authentication, runs
    /// capture sequence 16 on the SeriesStar coil, then checks that the reply reports version 1 and
    /// that the next AdC Start follows the AdC End within 3.
    /// </summary>
    public class PTX_APX_TIM_001 : TCExecutionAbstract
    {

        #region Pre Execution Check
        /// <summary>
        /// Pre execution check before every testcase to check any defaulit condition failure
        /// </summary>
        public override void PreExecutionCheck()
        {

        }


        #endregion Pre Execution Check

        /// <summary>
        /// This defines the actions needed before this test case is executed.
        /// </summary>
        /// <returns>True if pre-validation check passes</returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        #region ExecuteTestcase
        /// <summary>
        /// This method is populated with logic that the test case will follow when executed.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool Success = false;
            // A false setting is not final. The user is still asked below, so a PTx that is not
            // declared in the configuration can still run the test.
            bool Authentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);

            DialogResult msg = DialogResult.None;
            if (!Authentication)
            {
                msg = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (msg == DialogResult.Yes) Authentication = true;
            }
            if (Authentication)
            {
                // Start_Service is always paired with Stop_Service below, even when the case is
                // not selected, so the service is never left running.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // This capture sequence number tells this case apart from the certificate (17)
                    // and challenge (18) cases, which share the rest of the flow.
                    int icount = 16;

                    CoilType phase = CoilType.SeriesStar;
                    ObjComm.startTestCase_MPP(icount, phase, MPP_TestCase_Phase.Ping_Detected, true, true);

                    // The data transaction is started and the message is sent on the same
                    // SeriesStar phase. The order is fixed: the transaction starts before the
                    // message is sent.
                    ObjComm.Pol_UserInteractions(TestAction.initiate_data_transaction, phase, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.send_msg_2_PTx, phase, true, true);

                    // This blocks until valid messages arrive or the wait ends. The status message
                    // is empty, so there are no status elements to match.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // ValidateTest reads only the first helper, so one capture per run is
                    // expected.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, phase));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAILED_Default);
            }
            // This always returns false. The outcome is carried in TestResultObject, not in the
            // return value.
            return Success;
        }
        #endregion ExecuteTestcase

        #region Validate Test
        /// <summary>
        /// This method is populated with logic defining how to validate test case will follow when executed.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The current result is written back so that the sub-results added in
                // ValidateSubTest are committed.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.FAILED_Default)
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAILED_FWError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return result;
        }


        #endregion Validate Test

        #region Sub Validations
        /// <summary>
        /// This method is populated with logic defining how to validate subtest of test case will follow when executed.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Always false. Pass or fail is recorded only through the sub-results added to qITest.
            bool Success = false;

            //------ Test Instructions -------
            //Expected: PTx sends digests response with protocol version update to 0x01
            //And measured t_DigestReady is approximately equal to zero that means a subsequent AdC Start message immediately follows the PTx initiated DIGESTS polling procedure.

            //------ Global Variables --------
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify DIGESTS response", 0);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_DigestReady", 1);
            // TestResult3 is built but never added, so no timeout sub-result is reported.
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_DigestTimeout", 2);
            List<QIMsg> filteredMsgs = new List<QIMsg>();


            try
            {
                //Collect the required authentication messages
                filteredMsgs = new List<QIMsg>();

                List<AuthMsg> Auth_Msgs = ObjComm.m_StrmSrv.AuthMsgList;
               
                // Only the first GET_DIGEST in the list is used. Later retries are ignored.
                AuthMsg GetDigest = Auth_Msgs.Find(X => X.AuthMsgType == AuthenticationMsgType.GET_DIGEST);

                if (GetDigest != null)
                {
                    //Map PTx Digest command to test result
                    ModuleHelperTPR.Map_TestResult_Timing(TestResult1, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);

                    // Both the request timing and the response timing are mapped to TestResult1,
                    // and the response mapping comes second.
                    AuthMsg Digest = ObjComm.objhelper.GetAuthMsgResponse(Auth_Msgs, GetDigest);


                    if (Digest != null)
                    {
                        //Map PTx Digest command to test result
                        ModuleHelperTPR.Map_TestResult_Timing(TestResult1, Digest.QiMsgs.First().dStartTime, Digest.QiMsgs.Last().dStopTime);

                        //// Tx Auth Version --------------------------------------------------------------------- 
                        double Authenticationversion = Digest.msgElements.GetMsgElement(MsgDecodedEnum.PTx_AuthVersion).DecodedVal;
                        // This is an exact comparison on the decoded value. Any version other than
                        // 1 fails.
                        if (Authenticationversion == 1) TestResult1.UpdateTestResult(TestResult.PASS);
                        else TestResult1.UpdateTestResult(TestResult.FAILED_Default);

                        TestResult1.UpdateTestDesc(string.Format("Authentication protocol version in DIGESTS is set to {0}", Authenticationversion));
                        qITest.AddTest(TestResult1, true);


                        //filter the messages during the digest command to validate the subtest
                        filteredMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetDigest.dStartTime && x.dStopTime <= Digest.dStopTime);

                        //find the AdC start and stop
                        QIMsg AdcEnd = filteredMsgs.Find(Msg => Msg.msgType == MsgType.QiCalibrationInfoEnd && Msg.iMsgElements[0].DecodedVal == 0);
                        // Only an AdC Start that begins after the first AdC End with element 0
                        // equal to 0 counts. If there is no such End, the lookup is skipped.
                        QIMsg AdcStart = AdcEnd == null ? null : filteredMsgs.Find(Msg => Msg.dStartTime > AdcEnd.dStartTime && Msg.msgType == MsgType.QiCalibrationInfoStart);

                        //measure t_DigestReady
                        if (AdcStart != null && AdcEnd != null)
                        {
                            // The gap runs from the End stop to the Start start, in the capture's
                            // time unit, and is shown as milliseconds. For example, an End stop at
                            // 100.0 and a Start at 102.5 give 2.5, which passes (limit 3).
                            double TreadyTime = AdcStart.dStartTime - AdcEnd.dStopTime;

                            if (TreadyTime <= 3) TestResult2.UpdateTestResult(TestResult.PASS);
                            else TestResult2.UpdateTestResult(TestResult.FAILED_Default);

                            TestResult2.UpdateTestDesc("Measured t_DigestReady is " + StaticHelpers.FormatTime(TreadyTime, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Timing(TestResult2, AdcEnd.dStopTime, AdcStart.dStartTime);
                            qITest.AddTest(TestResult2, true);

                        }
                        else
                        {
                            TestResult2.UpdateTestResult(AppFrameWork.TestResult.FAILED_FWError);
                            TestResult2.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");
                            qITest.AddTest(TestResult2, true);
                        }
                    }
                    else
                    {
                        TestResult1.UpdateTestResult(TestResult.FAILED_FWError);
                        TestResult1.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        qITest.AddTest(TestResult1, true);
                    }
                }
                else
                {
                    TestResult1.UpdateTestResult(TestResult.FAILED_FWError);
                    TestResult1.UpdateTestDesc("Get Digest request sequence was not found");
                    qITest.AddTest(TestResult1, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged only. Sub-results added before the exception stay, and
                // later ones are not reported.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return Success;
        }

        #endregion Sub Validations


        #region StatusMessage

        /// <summary>
        /// Returns an empty status message with id 1. ExecuteTestcase waits with its own message,
        /// id 0.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElement, 1);
        }
        #endregion StatusMessage
    }
}

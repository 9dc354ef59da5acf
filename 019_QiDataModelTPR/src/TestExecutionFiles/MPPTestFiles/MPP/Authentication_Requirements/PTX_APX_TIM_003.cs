/*
 * Runs one authentication timing check on a PTx and then grades what was captured. ExecuteTestcase
 * reads the authentication flag from configuration, or asks the user if it is false. It then
 * drives a fixed sequence: start the service, start the MPP test case at ping, initiate the data
 * transaction, send the message and wait for messages. The captured messages go into
 * qIvalidationhelpers. ValidateTest must run after that, because it hands the first stored helper
 * to ValidateSubTest. ValidateSubTest finds a CHALLENGE exchange, checks its version field and
 * measures the gap between two calibration-info messages inside that exchange.
 */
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
    /// Members used here but not declared, such as ObjComm, testCase and qIvalidationhelpers, come
    /// from TCExecutionAbstract or its bases.
    /// </summary>
    public class PTX_APX_TIM_003 : TCExecutionAbstract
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
            // The check returns true without inspecting anything, so validation is never blocked
            // at this step.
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
            bool Authentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);

            DialogResult msg = DialogResult.None;
            if (!Authentication)
            {
                // The prompt appears only when configuration says authentication is unsupported. A
                // Yes answer changes only the local flag for this run; nothing is written back to
                // the configuration.
                msg = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (msg == DialogResult.Yes) Authentication = true;
            }
            if (Authentication)
            {
                // The service started here is stopped below whether or not the test case is
                // selected, so the start and stop calls stay paired.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);
                // When the case is not selected, nothing is captured and no helper is added here,
                // which leads ValidateTest to its framework-error branch.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    int icount = 18;

                    CoilType phase = CoilType.SeriesStar;
                    ObjComm.startTestCase_MPP(icount, phase, MPP_TestCase_Phase.Ping_Detected, true, true);

                    // The transaction is started and the message goes out on the same
                    // SeriesStar phase.
                    ObjComm.Pol_UserInteractions(TestAction.initiate_data_transaction, phase, true, true);

                    // The message is sent only after the data transaction has been initiated on
                    // the same phase.
                    ObjComm.Pol_UserInteractions(TestAction.send_msg_2_PTx, phase, true, true);

                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // Pairs the messages gathered since the wait with the SeriesStar phase;
                    // ValidateTest reads only index 0 of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, phase));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // The not-applicable path sets FAILED_Default, and ValidateTest checks for that
                // value so it does not overwrite it with a framework error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAILED_Default);
            }
            // The value returned is false on every path; the outcome is carried in
            // testCase.TestResultObject.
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
                // Only the first helper is validated, even if the list holds more than one.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's own current result back to UpdateTestResult after
                // ValidateSubTest has added its subtests.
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
            bool Success = false;

            //------ Test Instructions -------
            //Expected: PTx sends Challenge response with protocol version update to 0x03
            //And measured t_ChallengeAuthReady is approximately equal to zero that means a subsequent AdC Start message immediately follows the challenge auth response.

            //------ Global Variables --------
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify CHALLENGE response", 0);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_ChallengeAuthReady", 1);
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_ChallengeAuthTimeout", 2);
            List<QIMsg> filteredMsgs = new List<QIMsg>();


            try
            {
                //Collect the required authentication messages
                filteredMsgs = new List<QIMsg>();

                // AuthMsgList holds the authentication messages decoded by the stream service.
                // Each entry carries its raw QiMsgs and decoded msgElements.
                List<AuthMsg> Auth_Msgs = ObjComm.m_StrmSrv.AuthMsgList;

                // Find returns the first CHALLENGE in the list, so later challenges are ignored.
                // It returns null if there is none.
                AuthMsg CHALLENGE = Auth_Msgs.Find(X => X.AuthMsgType == AuthenticationMsgType.CHALLENGE);

                if (CHALLENGE != null)
                {
                    //Map PTx CHALLENGE command to test result
                    ModuleHelperTPR.Map_TestResult_Timing(TestResult1, CHALLENGE.QiMsgs.First().dStartTime, CHALLENGE.QiMsgs.Last().dStopTime);

                    // The helper pairs the request with its response from the same list. A null
                    // result leads to the FWError branch below.
                    AuthMsg CHALLENGE_AUTH = ObjComm.objhelper.GetAuthMsgResponse(Auth_Msgs, CHALLENGE);


                    if (CHALLENGE_AUTH != null)
                    {
                        //Map PTx CHALLENGE_AUTH command to test result
                        ModuleHelperTPR.Map_TestResult_Timing(TestResult1, CHALLENGE_AUTH.QiMsgs.First().dStartTime, CHALLENGE_AUTH.QiMsgs.Last().dStopTime);

                        //// Tx Auth Version --------------------------------------------------------------------- 
                        double Authenticationversion = CHALLENGE_AUTH.msgElements.GetMsgElement(MsgDecodedEnum.PTx_ChallengeAuthVersion).DecodedVal;
                        // An exact comparison on a double, so only a decoded value of exactly 3
                        // passes.
                        if (Authenticationversion == 3) TestResult1.UpdateTestResult(TestResult.PASS);
                        else TestResult1.UpdateTestResult(TestResult.FAILED_Default);

                        TestResult1.UpdateTestDesc(string.Format("Authentication protocol version in CHALLENGE is set to {0}", Authenticationversion));
                        qITest.AddTest(TestResult1, true);


                        //filter the messages during the CHALLENGE command to validate the subtest
                        filteredMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);

                        //find the AdC start and stop
                        QIMsg AdcEnd = filteredMsgs.Find(Msg => Msg.msgType == MsgType.QiCalibrationInfoEnd && Msg.iMsgElements[0].DecodedVal == 0);
                        // An end message counts only if its first element decodes to 0. A start
                        // message counts only if it begins after that end's start time, and both
                        // must lie within the window from CHALLENGE start to CHALLENGE_AUTH stop.
                        QIMsg AdcStart = AdcEnd == null ? null : filteredMsgs.Find(Msg => Msg.dStartTime > AdcEnd.dStartTime && Msg.msgType == MsgType.QiCalibrationInfoStart);

                        //measure t_ChallengeAuthReady
                        if (AdcStart != null && AdcEnd != null)
                        {
                            // The gap runs from the end message's stop to the start message's
                            // start. For example, 100.0 and 102.5 give 2.5, and 100.0 and 104.0
                            // give 4.0.
                            double TreadyTime = AdcStart.dStartTime - AdcEnd.dStopTime;

                            // A gap at or below 3, in the timestamps' own units, passes: 2.5
                            // passes and 4.0 fails. A negative gap also passes.
                            if (TreadyTime <= 3) TestResult2.UpdateTestResult(TestResult.PASS);
                            else TestResult2.UpdateTestResult(TestResult.FAILED_Default);

                            TestResult2.UpdateTestDesc("Measured t_ChallengeAuthReady is " + StaticHelpers.FormatTime(TreadyTime, Units.MILLI));
                            // The timing span shown for the result runs from the end's stop to the
                            // start's start, the same interval that was measured.
                            ModuleHelperTPR.Map_TestResult_Timing(TestResult2, AdcEnd.dStopTime, AdcStart.dStartTime);
                            qITest.AddTest(TestResult2, true);

                        }
                        else
                        {
                            // Reached when no qualifying end message exists, or when no start
                            // message follows it inside the window.
                            TestResult2.UpdateTestResult(AppFrameWork.TestResult.FAILED_FWError);
                            TestResult2.UpdateTestDesc("Unable to measure required timing measurements, verify setup and rerun");
                            qITest.AddTest(TestResult2, true);
                        }
                    }
                    else
                    {
                        // The request was seen but no response was paired with it, so the case is
                        // reported as a framework error rather than a plain failure.
                        TestResult1.UpdateTestResult(TestResult.FAILED_FWError);
                        TestResult1.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");
                        qITest.AddTest(TestResult1, true);
                    }
                }
                else
                {
                    TestResult1.UpdateTestResult(TestResult.FAILED_FWError);
                    TestResult1.UpdateTestDesc("Challenge request sequence was not found");
                    qITest.AddTest(TestResult1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Subtests added before the throw stay in qITest, and
                // later ones are never added.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return Success;
        }

        #endregion Sub Validations


        #region StatusMessage

        /// <summary>
        /// Builds a status message with an empty element list and the value 1. ExecuteTestcase
        /// builds its own with 0 instead of calling this method.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();

           
           
         
            return new StatusMessage(statusMessageElement, 1);
        }
        #endregion StatusMessage
    }
}

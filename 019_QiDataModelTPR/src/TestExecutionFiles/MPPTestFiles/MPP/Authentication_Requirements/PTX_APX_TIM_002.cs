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
    /// Test case for the CERTIFICATE reply. It uses capture sequence 17 and expects version 2 and
    /// an AdC Start within 3 after the AdC End.
    /// </summary>
    public class PTX_APX_TIM_002 : TCExecutionAbstract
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
           // A false setting leads to a yes/no prompt instead of skipping the test.
           bool Authentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);

            DialogResult msg = DialogResult.None;
            if (!Authentication)
            {
                msg = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (msg == DialogResult.Yes) Authentication = true;
            }
            if (Authentication)
            {
                // Stop_Service runs whether or not the case is selected, so each start is matched
                // by a stop.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    int icount = 17;

                    CoilType phase = CoilType.SeriesStar;
                    ObjComm.startTestCase_MPP(icount, phase, MPP_TestCase_Phase.Ping_Detected, true, true);

                    // The transaction is initiated on the SeriesStar phase before the message is sent
                    // on the same phase.
                    ObjComm.Pol_UserInteractions(TestAction.initiate_data_transaction, phase, true, true);

                    ObjComm.Pol_UserInteractions(TestAction.send_msg_2_PTx, phase, true, true);

                    // This blocks until messages are captured. The empty status message with id 0
                    // has nothing to match.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Empty, phase));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAILED_Default);
            }
            // Always false. The result lives in TestResultObject.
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
                // Commits the result after the sub-results have been added.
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
            // Never set to true. Callers have to read the results added to qITest.
            bool Success = false;

            //------ Test Instructions -------
            //Expected: PTx sends Certificate response with protocol version update to 0x02
            //And measured t_CertReady is approximately equal to zero that means a subsequent AdC Start message immediately follows the PTx initiated certificate response.

            //------ Global Variables --------
            QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify CERTIFICATE response", 0);
            QITestResult TestResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_CertReady", 1);
            // Created but never added to qITest.
            QITestResult TestResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify t_CertTimeout", 2);
            List<QIMsg> filteredMsgs = new List<QIMsg>();


            try
            {
                //Collect the required authentication messages
                filteredMsgs = new List<QIMsg>();

                List<AuthMsg> Auth_Msgs = ObjComm.m_StrmSrv.AuthMsgList;
               
                // The first GET_CERTIFICATE wins if several were captured.
                AuthMsg GetCertificate = Auth_Msgs.Find(X => X.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);

                if (GetCertificate != null)
                {
                    //Map PTx CERTIFICATE command to test result
                    ModuleHelperTPR.Map_TestResult_Timing(TestResult1, GetCertificate.QiMsgs.First().dStartTime, GetCertificate.QiMsgs.Last().dStopTime);

                    // TestResult1 timing is mapped first to the request and then to the response.
                    AuthMsg Certificate = ObjComm.objhelper.GetAuthMsgResponse(Auth_Msgs, GetCertificate);


                    if (Certificate != null)
                    {
                        //Map PTx Certificate command to test result
                        ModuleHelperTPR.Map_TestResult_Timing(TestResult1, Certificate.QiMsgs.First().dStartTime, Certificate.QiMsgs.Last().dStopTime);

                        //// Tx Auth Version --------------------------------------------------------------------- 
                        double Authenticationversion = Certificate.msgElements.GetMsgElement(MsgDecodedEnum.PTx_CertAuthVersion).DecodedVal;
                        // Only exactly 2 passes.
                        if (Authenticationversion == 2) TestResult1.UpdateTestResult(TestResult.PASS);
                        else TestResult1.UpdateTestResult(TestResult.FAILED_Default);

                        TestResult1.UpdateTestDesc(string.Format("Authentication protocol version in Certificate is set to {0}", Authenticationversion));
                        qITest.AddTest(TestResult1, true);


                        //filter the messages during the Certificate command to validate the subtest
                        filteredMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= GetCertificate.dStartTime && x.dStopTime <= Certificate.dStopTime);

                        //find the AdC start and stop
                        QIMsg AdcEnd = filteredMsgs.Find(Msg => Msg.msgType == MsgType.QiCalibrationInfoEnd && Msg.iMsgElements[0].DecodedVal == 0);
                        // The AdC Start must begin after the AdC End whose first element is 0. If
                        // there is no End, there is no Start either.
                        QIMsg AdcStart = AdcEnd == null ? null : filteredMsgs.Find(Msg => Msg.dStartTime > AdcEnd.dStartTime && Msg.msgType == MsgType.QiCalibrationInfoStart);

                        //measure t_CertReady
                        if (AdcStart != null && AdcEnd != null)
                        {
                            // Example: an End stop of 50.0 and a Start at 54.0 give 4.0, which is
                            // over 3 and fails.
                            double TreadyTime = AdcStart.dStartTime - AdcEnd.dStopTime;

                            if (TreadyTime <= 3) TestResult2.UpdateTestResult(TestResult.PASS);
                            else TestResult2.UpdateTestResult(TestResult.FAILED_Default);

                            TestResult2.UpdateTestDesc("Measured t_CertReady is " + StaticHelpers.FormatTime(TreadyTime, Units.MILLI));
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
                        TestResult1.UpdateTestDesc("PTx failed to initiate CERTIFICATE");
                        qITest.AddTest(TestResult1, true);
                    }
                }
                else
                {
                    TestResult1.UpdateTestResult(TestResult.FAILED_FWError);
                    TestResult1.UpdateTestDesc("Get certificate sequence was not found");
                    qITest.AddTest(TestResult1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. The test keeps any sub-results added so far.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return Success;
        }

        #endregion Sub Validations


        #region StatusMessage

        /// <summary>
        /// Returns an empty status message with id 1, which is not the id-0 message used during
        /// capture.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();

         
          
            return new StatusMessage(statusMessageElement, 1);
        }
        #endregion StatusMessage
    }

}

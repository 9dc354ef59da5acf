/*
 * Tests a PTx's reply to a CHALLENGE: the CHALLENGE_AUTH version, and the delay from the ADC-end
 * message to the next reply start. ExecuteTestcase settles applicability from the ESDF
 * authentication flag or a Yes/No prompt, then either marks NA or runs the PTxChallenge stream on
 * the MPP coil and keeps one helper of captured messages. ValidateTest passes that helper to
 * ValidateSubTest, which finds the CHALLENGE and its response in the stream service's
 * authentication list and adds the version and ready-time sub-results to the case's result object.
 * ExecuteTestcase has to run before ValidateTest, because only it adds to qIvalidationhelpers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_TIM_006_MPP : TCExecutionAbstract
    {
        /* Function before Perform_User_Power_Reset() */
        public override void PreExecutionCheck()
        {

        }
        /* Function after perform user power reset */
        public override bool PreValidationCheck()
        {

            #region validations
            return true;
            #endregion
        }
        /* Function used to configure Esdf and Start service side usecase */
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // A false flag triggers the prompt; a true flag goes straight to the capture.
            bool UserSelection = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupportFlag);
            DialogResult userInputResult = DialogResult.None;
            if (!UserSelection)
            {
                userInputResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                    MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                // Only Yes turns UserSelection on; any other answer marks the case NA below.
                if (userInputResult == DialogResult.Yes)
                    UserSelection = true;
            }
            if (UserSelection)
            {
                // Stop_Service is called after the selection check in both cases, so the service
                // is always stopped once started here.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // An unselected case captures nothing, so ValidateTest later finds no helper and
                // reports NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType AR = CoilType.MPP_Coil;
                    ObjComm.startTestCase_MPP((int)StreamType.PTxChallenge, AR, MPP_TestCase_Phase.Phase_0, true, true, null);
                    ObjComm.Pol_UserInteractions(TestAction.jamprd);
                    ObjComm.Pol_UserInteractions(TestAction.jampap, AR);
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // The messages read here, once after the wait, form the only helper used by
                    // ValidateTest.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, AR));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // The result is set after the description; ValidateTest keeps an NA result when no
                // helper exists.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return bRetVal;
        }
        public override bool ValidateTest()
        {
            bool bFlag = false;

            if (qIvalidationhelpers.Count > 0)
            {
                /* param 0 - for MPP test case don't need subtests for validation all the subtests are combindlly taken as a one subtest for all the modes */
                bFlag = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result once ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NA)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bFlag;
        }

        /* function used to validate the actual values against expected values */
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            string subTestID = testCase.TestDetailsfromSpecVersion._testID;
            // Sub-result names are the spec test ID with the check name appended directly.
            QITestResult qITest_0 = new QITestResult(subTestID + "Verify CHALLENGE response", 0);
            QITestResult qITest_1 = new QITestResult(subTestID + "Verify t_ChallengeAuthReady", 1);
            QITestResult qITest_2 = new QITestResult(subTestID + "Verify t_ChallengeAuthTimeout", 2);
            try
            {
                /***********************************
                 * Challenge response */
                List<QIMsg> qIValidationHelper_MsgList = new List<QIMsg>();
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // The first CHALLENGE entry in list order is used; any later ones are ignored.
                var CHALLENGE = authMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE);
                if (CHALLENGE != null)
                {
                    // First and Last require a non-empty QiMsgs; an empty list throws into the
                    // catch below.
                    ModuleHelperTPR.Map_TestResult_Timing(qITest_0, CHALLENGE.QiMsgs.First().dStartTime, CHALLENGE.QiMsgs.Last().dStopTime);
                    var CHALLENGE_AUTH = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, CHALLENGE);
                    if (CHALLENGE_AUTH != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_0, CHALLENGE_AUTH.QiMsgs.First().dStartTime, CHALLENGE_AUTH.QiMsgs.Last().dStopTime);
                        // The version element is read from the response, not from the CHALLENGE;
                        // exactly 3 passes, and any other value fails.
                        double ProtocolVersion = CHALLENGE_AUTH.msgElements.GetMsgElement(MsgDecodedEnum.AUTHVERSION).DecodedVal;
                        /* Checking protocol version value in CHALLENGE to be 3 */
                        if (ProtocolVersion == 3)
                            qITest_0.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_0.UpdateTestResult(TestResult.FAIL);
                        qITest_0.UpdateTestDesc(string.Format("Authentication protocol version in CHALLENGE is set to {0}", ProtocolVersion));
                        qITest.AddTest(qITest_0);

                        /***********************************
                         * Challenge Authentication Ready time */
                        qIValidationHelper_MsgList = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= CHALLENGE.dStartTime && x.dStopTime <= CHALLENGE_AUTH.dStopTime);
                        // The window set above keeps helper messages lying between the CHALLENGE's
                        // start and the CHALLENGE_AUTH's stop, so the searches below cannot match
                        // messages from outside that exchange.
                        MsgType Msgtype = MsgType.AuthRespFSK_Coil1;
                        // A missing AuthRespFSK_Coil1 with second element 3 leaves AdcEnd null, so
                        // t_ChallengeAuthReady is reported as not executed.
                        QIMsg AdcEnd = qIValidationHelper_MsgList.Find(x => x.msgType == Msgtype && x.iMsgElements[1].DecodedVal == 3);
                        // Evaluates to null whenever AdcEnd is null; otherwise it is the first
                        // extended identification or PrUnitary message that starts strictly after
                        // AdcEnd starts.
                        QIMsg startMsg = qIValidationHelper_MsgList.Find(x => AdcEnd != null && x.dStartTime > AdcEnd.dStartTime && (x.msgType == MsgType.PTxIdentificationExtendedPacket_1 || x.msgType == MsgType.PrUnitary_1));
                        if (AdcEnd == null || startMsg == null)
                        {
                            qITest_1.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qITest_1.UpdateTestDesc("ADC_End or the CHALLENGE_AUTH response was not found");
                            qITest.AddTest(qITest_1);
                            // The version sub-result is already added, so only the ready time is
                            // reported as NOT_EXECUTED, and no measurement is stored.
                            return bRetVal;
                        }
                        // Measured from AdcEnd's stop to startMsg's start: 20.0 and 23.0 give 3.0,
                        // which still passes because the limit is inclusive.
                        double t_ChallengeAuthReady = startMsg.dStartTime - AdcEnd.dStopTime;
                        if (t_ChallengeAuthReady <= 3)
                            qITest_1.UpdateTestResult(TestResult.PASS);
                        else
                            qITest_1.UpdateTestResult(TestResult.FAIL);
                        qITest_1.UpdateTestDesc("Measured t_ChallengeAuthReady is " + t_ChallengeAuthReady.FormatTime(Units.MILLI));
                        // The timing span mirrors the measured interval, from AdcEnd's stop to
                        // startMsg's start.
                        ModuleHelperTPR.Map_TestResult_Timing(qITest_1, AdcEnd.dStopTime, startMsg.dStartTime);
                        
                        qITest.AddTest(qITest_1);
                        // A measurement is stored only on this path, keyed by AdcEnd's stop time
                        // as text.
                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.AutheticationTimingmsmt,
                            AdcEnd.dStopTime.ToString(), t_ChallengeAuthReady));
                    }
                    else
                    {
                        qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                        // A missing response leaves only qITest_0 reported, so no ready-time
                        // sub-result appears.
                        qITest_0.UpdateTestDesc("PTx failed to initiate CHALLENGE_AUTH");
                        qITest.AddTest(qITest_0);
                    }
                }
                else
                {
                    qITest_0.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest_0.UpdateTestDesc("Challenge request sequence was not found");
                    qITest.AddTest(qITest_0);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged, not rethrown; sub-results added before the exception remain
                // on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return bRetVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElements = new List<StatusMessageElement>();
            StatusMessage retval = new StatusMessage(StatusMsgElements, 1);
            return retval;
        }
    }
}

/*
 * Tests the challenge-first authentication flow on the APX coil. ExecuteTestcase confirms the PTx
 * supports authentication, drives the tester through power transfer and a challenge-first start,
 * and stores the captured messages as one QIvalidationhelper. ValidateTest passes that first
 * helper to ValidateSubTest1, which checks power transfer entry, the certificate sequence, the
 * challenge-first response and the Challenge_Auth signature, adding sub-test results to the case.
 * The engine sets testCase and ObjComm before ExecuteTestcase and reads qIvalidationhelpers
 * between the two calls.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{ 
    internal class TD_9_2_1_TEST_PTX_APX_FLW_CFF_001 : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        private List<QIvalidationhelper> _qivalidation = null;

        public AuthenticationHelper objAuthHelper = new AuthenticationHelper();
        public TD_9_2_1_TEST_PTX_APX_FLW_CFF_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty. ExecuteTestcase adds at most one helper, and ValidateTest treats an
            // empty list as an incomplete capture.
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool isSuccess = false;
            // When the configuration says authentication is unsupported, the user is asked; only
            // Yes lets the case run, and No ends it as NA.
            bool prxAuthSupportStatus = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult diagRet = DialogResult.None;

            if (!prxAuthSupportStatus)
            {
                diagRet = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (diagRet == DialogResult.Yes)
                    prxAuthSupportStatus = true;
            }

            if (prxAuthSupportStatus)
            {
                // The service is started and stopped whether or not the result object is selected.
                // An unselected case runs nothing in between and leaves the helper list empty.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APX);
                    ObjComm.StartTestCase_V_1_3(1, CoilType.APX, SectionID.BSUT_V_1_2, true, true);
                    // Challenge-first mode is switched on before power transfer and
                    // challenge-first start are triggered, and off again only after the messages
                    // are captured.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(true);
                    ObjComm.Pol_UserInteractions(TestAction.START_POWERTRANSFER, CoilType.CP_A22, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.CHALLANGE_FIRST_START, CoilType.APX, true, true);
                    // Waits for the status message from AddStatusMsgs, passing the five minute
                    // delay parameter. The updated messages are then kept as the single helper,
                    // tied to no compliance subtest.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.APX));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // The case ends NA here, and ValidateTest leaves that result in place instead of
                // setting MAN.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return isSuccess;
        }

        public bool ValidateTest()
        {
            bool isSuccess = false;
            try
            {
                // Only the first helper is validated. With none captured, a case that is not NA is
                // set to MAN with a hint to re-run.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.MAN) // TestResult Man is set in case of script generation fails
                        testobj.TestResult = TestResult.Error;
                    else
                        ValidateSubTest1(testobj, qIvalidationhelpers[0]);

                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.MAN);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Failures during validation are only logged, and sub-tests already added stay in
                // the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001-> ValidateTest()" + ex);
            }
            return isSuccess;
        }


        public StatusMessage AddStatusMsgs()
        {

            // A single display message element is expected, with one text for the received state
            // and one for the not-yet-received state.
            List<StatusMessageElement> _ststsmsgs = new List<StatusMessageElement>();

            //tester established communication
            StatusMessageElement sameForallTests = new StatusMessageElement(MsgType.DISPLAY_MESSAGE, false, 1);
            sameForallTests.strReceivedExpData = "Tester established Communication with BSUT.";
            sameForallTests.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _ststsmsgs.Add(sameForallTests);

            return new StatusMessage(_ststsmsgs, 03);// as it looking fro challenge request within 3sec. as the timing constraint.

        }

        
        public bool ValidateSubTest1(QITestResult testobj ,QIvalidationhelper qIvalidationhelper)
        {
            bool isSuccess = false;
            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            // Four sub-results numbered 1 to 4 are built, but each is added only when its branch
            // is reached: sub1 when power transfer is not found, sub2 whenever it is, sub3 after a
            // challenge-first response, and sub4 on PASS or MAN.
            QITestResult sub1_result = new QITestResult("TD 9_2_1_CFF : Validate Power transfer phase", 1);
            QITestResult sub2_result = new QITestResult("TD 9_2_1_CFF : Validate Challenge First Flow", 2);
            QITestResult sub3_result = new QITestResult("TD 9_2_1_CFF : Validate Challenge_Auth Signature", 3);
            QITestResult sub4_result = new QITestResult("TD 9_2_1_CFF : Validate Get_Certificate and Ceritificate Sequence", 4);
            // A null phase means BSUT never reached power transfer, so no authentication checks
            // run and the case gets a single MAN sub-test.
            QIPhaseControl qiphasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (qiphasecontrol != null)// pt entry is validated.
            {
                #region Get_Certificate and Ceritificate Sequence


                // The open-flow challenge response and the certificate response are both checked
                // into sub4. Sub4 is added only if it ends PASS or MAN, so a FAIL here is not
                // added to the case.
                ObjComm.objhelper.ValidateAuthExpectedMsgs(sub4_result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Response_with_open_flow, 0, true);
                ObjComm.objhelper.ValidateAuthExpectedMsgs(sub4_result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERT_Response, 0, false);
                if(sub4_result.TestResult == TestResult.PASS || sub4_result.TestResult == TestResult.MAN)
                testobj.AddTest(sub4_result);
                #endregion

                #region Are Response with Challenge First  Message 

                // Sub3 is judged only when the challenge-first response check returns a message.
                // The signature status comes from the last Tx_Challenge_Response assertion, so
                // with three such assertions only the third counts.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(sub2_result, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Response_with_challenge_first, 0, true) != null)
                {

                    List<AssersionMsg> assersionMsgs = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.AuthPktType == Auth_Pkt_Type.Tx_Challenge_Response);
                    if (assersionMsgs.Count > 0)
                    {

                        // Only AUTH_SIGNATURE_VERIFICATION_ERROR fails; any other status passes
                        // and is named in the description.
                        if (assersionMsgs.Last().AuthStat == Auth_Status.AUTH_SIGNATURE_VERIFICATION_ERROR)
                            sub3_result.UpdateTestResult(TestResult.FAIL);
                        else
                            sub3_result.UpdateTestResult(TestResult.PASS);

                        sub3_result.UpdateTestDesc($"Signature contained in Challenge_Auth is {assersionMsgs.Last().AuthStat.ToString()}");
                        testobj.AddTest(sub3_result);
                    }
                    else
                    {
                        // A missing Challenge_Auth signature fails, as a failed one does.
                        sub3_result.UpdateTestResult(TestResult.FAIL);
                        sub3_result.UpdateTestDesc("Challenge_Auth signature was not found");
                        testobj.AddTest(sub3_result);
                    }
                }
                // Sub2 is added whether or not the challenge-first response was found, with
                // whatever result ValidateAuthExpectedMsgs left in it.
                testobj.AddTest(sub2_result);

                #endregion
            }
            else
            {
                sub1_result.UpdateTestResult(TestResult.MAN);
                sub1_result.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(sub1_result);
            }
            return isSuccess;
        }
    }
}

/*
 * Runs an authentication flow test with response caching switched on while the BSUT is driven into
 * power transfer. ExecuteTestcase decides applicability, first from the ESDF configuration and
 * then from an operator prompt. It captures one QIvalidationhelper snapshot, which ValidateTest
 * hands to ValidateSubTest. Grading starts from the CHALLENGE request. Only when that request is
 * found are the Challenge_Resp, digest and certificate exchanges checked into itest2, and the
 * first Challenge_Auth assertion graded into itest3. The slot mask is updated from the captured
 * auth messages whenever the power transfer phase was reached.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    class TEST_PTX_APX_FLW_FWC_001_MPP : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The configuration value comes first; the prompt below is shown only when it is
            // false, and only a Yes answer makes the test applicable.
            bool isApplicable = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.MPP_BSUT_Support_Authentication, null);

            DialogResult _dialogRes = DialogResult.None;
            if (!isApplicable)
            {
                _dialogRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                if (_dialogRes == DialogResult.Yes)
                {
                    isApplicable = true;
                }
            }

            if (isApplicable)
            {
                // The service is stopped at the end of this branch even when the test case is not
                // selected and nothing is captured.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_BSUT_Top_Center;
                    ObjComm.startTestCase_MPP(1, primarycoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1);

                    // Caching is switched on after the test case starts and switched off once the
                    // snapshot is stored, so it covers the coupling, power transfer and wait
                    // steps.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    ObjComm.Pol_UserInteractions(TestAction.CouplingPhaseAct, CoilType.MPP_TestTool, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.PowerTranferAct, primarycoil, true, true);

                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // The only helper added here, so ValidateTest grades index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, primarycoil));

                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Recording FAIL here leaves qIvalidationhelpers empty, and ValidateTest keeps
                // this FAIL instead of replacing it with Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult _tc = testCase.TestResultObject;

                    // A NOT_EXECUTED result becomes NOT_EXECUTED_NOT_QUALIFIED, and its captured
                    // messages are not graded.
                    if (_tc.TestResult == TestResult.NOT_EXECUTED)
                        _tc.TestResult = TestResult.NOT_EXECUTED_NOT_QUALIFIED;
                    else
                        ValidateSubTest(_tc, qIvalidationhelpers[0]);
                }
                else
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    // Error is set only when no FAIL was already recorded.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
               
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001-> ValidateTest()" + ex);
            }
            return retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge_Auth Signature", 3);

            try
            {
                Phase_Type VerifyPT = Phase_Type.Power_transfer_Phase;
                // A null phase means power transfer was never reached; only itest1 is reported,
                // and the slot mask update is skipped.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, VerifyPT);
                if (phase != null)
                {

                    // The CHALLENGE request gates everything inside this block. If it is missing,
                    // itest3 is never added, while itest2 is still updated and added below.
                    AuthMsg itestres = ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, true);
                    if (itestres != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Resp, 0, false);

                        // Each response check runs only when its request was found; for example, a
                        // missing Get_Digest means Digest is not checked. Both outcomes record
                        // into itest2.
                        itestres = ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest, 0, true);
                        if (itestres != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Digest, 0, false);

                        itestres = ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true);
                        if (itestres != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Auth, 0, false);

                        //assertionmsgs chek validity
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);

                        if (assersionMsg != null)
                        {
                            // Any status other than PASS gives FAIL, and the status value itself
                            // goes into the description.
                            if (assersionMsg.AuthStat == Auth_Status.PASS)
                                itest3.UpdateTestResult(TestResult.PASS);
                            else
                                itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", assersionMsg.AuthStat), -1);
                            ModuleHelperTPR.Map_TestResult_Timing(itest3, assersionMsg.dStartTime, assersionMsg.dStopTime);
                            testobj.AddTest(itest3, true);
                        }
                        else
                        {
                            // A missing signature is graded FAIL, not Error.
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("Challenge_Auth signature was not found", -1);
                            testobj.AddTest(itest3, true);
                        }
                    }

                    // This runs whenever the power transfer phase was found, even when CHALLENGE
                    // was missing, and before itest2 is added.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(itest2, true);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.", -1);
                    testobj.AddTest(itest1, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level and not rethrown, so sub-results added
                // before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 --> ValidateSubtest()" + ex);
            }
            return retval;
        }

        /// <summary>
        /// Builds a status message with one element for the tester-to-BSUT
        /// communication-established indication, with texts for the received and not-received
        /// cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgEls = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.RPPControl, false, 1, MsgDecodedEnum.MPP_Tester_Communication_Established, null);
            element.strReceivedExpData = "Tester established Communication with BSUT.";
            element.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgEls.Add(element);
            return new StatusMessage(statusMsgEls, 3);
        }
    }
}

/*
 * Runs an authentication simple-flow test. It decides applicability from the ESDF configuration or
 * an operator prompt, then drives the BSUT into power transfer and stores one QIvalidationhelper
 * snapshot, without touching the caching switch. ValidateTest hands that snapshot to
 * ValidateSubTest. There, the CHALLENGE request gates checks of Challenge_Resp and of the
 * certificate exchange, all recorded into itest2, and the grading of the first Challenge_Auth
 * assertion into itest3. The slot mask is updated from the captured auth messages whenever the
 * power transfer phase was reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    class TEST_PTX_APX_FLW_SFX_001_MPP : TCExecutionAbstract
    {
        public AuthenticationHelper objAuthHelper = new AuthenticationHelper();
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
            // The operator prompt below appears only when the configuration value is false; only a
            // Yes answer makes the test applicable.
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
                // The service is stopped at the end of this branch, whether or not the test case
                // is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_BSUT_Top_Center;
                    ObjComm.startTestCase_MPP(1, primarycoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1);

                    // The coupling action on the test tool runs before the power transfer action
                    // on the primary coil.
                    ObjComm.Pol_UserInteractions(TestAction.CouplingPhaseAct, CoilType.MPP_TestTool, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.PowerTranferAct, primarycoil, true, true);

                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                    // The only helper stored, so ValidateTest grades index 0; unselected test
                    // cases store none.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, primarycoil));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // FAIL is recorded without any capture, and ValidateTest later keeps it rather
                // than setting Error.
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

                    // If messages were captured but the result is still NOT_EXECUTED, it becomes
                    // NOT_EXECUTED_NOT_QUALIFIED and no sub-tests are graded.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex);
            }
            return retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;

            // The sub-results are built inside the try, so a failure while constructing them is
            // also logged instead of thrown.
            try
            {
                AuthenticationHelper authenticationHelper = new AuthenticationHelper();
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Simple-flow", 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge_Auth Signature", 3);

                Phase_Type VerifyPT = Phase_Type.Power_transfer_Phase;
                // A null phase means power transfer was not reached; only itest1 is then reported,
                // and the slot mask is not updated.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, VerifyPT);
                if (phase != null)
                {

                    // Nothing inside this block runs unless the CHALLENGE request is found; itest3
                    // is then never added, but itest2 is still added below.
                    AuthMsg itestres = ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, true);
                    if (itestres != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Resp, 0, false);

                        // Certificate_Auth is checked only when GET_CERTIFICATE was found, and
                        // both outcomes record into itest2.
                        itestres = ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true);
                        if (itestres != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Auth, 0, false);

                        //assertionmsgs chek validity
                        AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);

                        if (assersionMsg != null)
                        {
                            // Any status other than PASS gives FAIL, and the status value is
                            // written into the description.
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
                            // A missing signature is graded FAIL rather than Error.
                            itest3.UpdateTestResult(TestResult.FAIL);
                            itest3.UpdateTestDesc("Challenge_Auth signature was not found", -1);
                            testobj.AddTest(itest3, true);
                        }
                    }
                    // The slot mask update runs whenever the power transfer phase was found, even
                    // when CHALLENGE was missing.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateSubTest1()" + ex);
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

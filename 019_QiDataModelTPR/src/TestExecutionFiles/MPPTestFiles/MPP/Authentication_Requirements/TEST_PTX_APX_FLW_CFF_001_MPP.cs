/*
 * Checks the challenge-first authentication flow. The tester is put into challenge-first mode only
 * while the capture runs. The capture is then judged on the certificate request sequence, on
 * whether CHALLENGE_AUTH is present, and on the status of its signature. ExecuteTestcase settles
 * authentication support from configuration or an operator prompt and fills qIvalidationhelpers,
 * and ValidateTest sends the first helper to ValidateSubTest. ValidateSubTest reads messages from
 * the shared ObjComm.m_StrmSrv.AuthMsgList and assertion records from the helper, then adds
 * sub-results to the case's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using static AppFrameWork.AppController;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    class TEST_PTX_APX_FLW_CFF_001_MPP : TCExecutionAbstract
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
            bool Passed = false;
            // Does PTx supports Authentication?
            bool AuthSupport = projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthSupport_Query);
            DialogResult AuthSupport_Query = DialogResult.None;
            // The operator is asked only when the configuration does not already report support;
            // any answer other than Yes leaves support false and leads to the FAIL branch.
            if (!AuthSupport)
            {
                AuthSupport_Query = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo,
                    MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (AuthSupport_Query == DialogResult.Yes) AuthSupport = true;
            }
            if (AuthSupport)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    AppFrameWork.CoilType coilType = CoilType.Max_FAN;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_ExtnDataSequence);
                    // Challenge-first is switched on before the transmitter is removed and placed,
                    // so the whole capture runs in that mode. It is switched off right after the
                    // helper is stored, so later cases start without it.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(true);
                    ObjComm.Pol_UserInteractions(TestAction.RemoveTx, CoilType.Miniature1, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.PutTx, coilType, true, true);
                    ObjComm.waitforvalidMsgs();
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                }
                // Stop_Service runs whether or not the case was selected, pairing with
                // Start_Service above.
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL survives validation because the SKIPPED branch in ValidateTest runs
                // only for results not already FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return Passed;
        }
        public override bool ValidateTest()
        {
            bool Passed = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult objtestresult = this.testCase.TestResultObject;
                    // A result already marked Informative becomes NonOperational without running
                    // the sub-checks; otherwise only the first captured helper is validated.
                    if (objtestresult.TestResult == TestResult.Informative)
                        objtestresult.TestResult = TestResult.NonOperational;
                    else
                        ValidateSubTest(objtestresult, qIvalidationhelpers[0]);
                }
                else if (this.testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    // Reached only when nothing was captured; an earlier FAIL keeps its own
                    // description.
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with a fixed prefix and swallowed, leaving the result
                // object in whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001-> ValidateTest()" + ex);
            }
            return Passed;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elementsMessages = new List<StatusMessageElement> { };
            // A single status element carrying the texts for the received and not-received states
            // of communication with the BSUT.
            StatusMessageElement element = (new StatusMessageElement(MsgType.A, false, 1, MsgDecodedEnum.BSUT_Type_Colvsdoll, null)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!",
            });
            elementsMessages.Add(element);
            return new StatusMessage(elementsMessages, 3);
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool Passed = false;
            AuthenticationHelper objAuthenticationHelper = new AuthenticationHelper();
            // Four sub-results are prepared. The power-transfer one is added only when the phase
            // is missing, and the other three only inside the branch where the phase is found.
            QITestResult objCheck_PowerTransferPhaseEntered = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult objCheck_ChallengeFirstFlow = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge First Flow", 2);
            QITestResult objCheck_Bset_for_CS_SA = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge_Auth Signature", 3);
            QITestResult objCheck_GetCert_Cert = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate and Certificate Sequence", 4);

            try
            {
                Phase_Type objPhase_Type1 = Phase_Type.Id9;
                // Looks up the Phase_Type.Id9 phase control in the captured helper; null leads to
                // the SKIPPED power-transfer result, and none of the message checks run.
                QIPhaseControl objPhaseControl_Type1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, objPhase_Type1);
                if (objPhaseControl_Type1 != null)
                {
                    // GET_CERTIFICATE and then CERTIFICATE are validated into the same sub-result,
                    // the first call with the extra true flag. The combined result is listed only
                    // when FAIL or SKIPPED, so a passing sequence adds nothing.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(objCheck_GetCert_Cert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true);
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(objCheck_GetCert_Cert, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0);
                    if ((objCheck_GetCert_Cert.TestResult == TestResult.FAIL) || (objCheck_GetCert_Cert.TestResult == TestResult.SKIPPED))
                        testobj.AddTest(objCheck_GetCert_Cert);
                    // A non-null return from the CHALLENGE_AUTH check gates the signature check,
                    // while objCheck_ChallengeFirstFlow is added afterwards in either case.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(objCheck_ChallengeFirstFlow, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, true) != null)
                    {
                        // Signature status comes from the helper's Challenge_Auth assertion
                        // records, and only the last record decides the outcome: if that one is
                        // Success the check passes, whatever earlier records held.
                        List<AssersionMsg> lstassertionmsg = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);
                        if (lstassertionmsg.Count > 0)
                        {
                            if (lstassertionmsg.Last().AuthStat == Auth_Status.Success)
                                objCheck_Bset_for_CS_SA.UpdateTestResult(TestResult.PASS);
                            else
                                objCheck_Bset_for_CS_SA.UpdateTestResult(TestResult.FAIL);
                            objCheck_Bset_for_CS_SA.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", lstassertionmsg.Last().AuthStat));
                            // Start and stop times are taken from the same last record that
                            // decided the result.
                            ModuleHelperTPR.Map_TestResult_Timing(objCheck_Bset_for_CS_SA, lstassertionmsg.Last().dStartTime, lstassertionmsg.Last().dStopTime);
                            testobj.AddTest(objCheck_Bset_for_CS_SA);
                        }
                        else
                        {
                            // Having no Challenge_Auth record at all counts as FAIL, not SKIPPED.
                            objCheck_Bset_for_CS_SA.UpdateTestResult(TestResult.FAIL);
                            objCheck_Bset_for_CS_SA.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(objCheck_Bset_for_CS_SA);
                        }
                    }
                    testobj.AddTest(objCheck_ChallengeFirstFlow);
                }
                else
                {
                    objCheck_PowerTransferPhaseEntered.UpdateTestResult(TestResult.SKIPPED);
                    objCheck_PowerTransferPhaseEntered.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(objCheck_PowerTransferPhaseEntered);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged at DebugMode level and swallowed; sub-results added before
                // the failure stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001 --> ValidateSubtest()" + ex);
            }
            return Passed;
        }
    }
}

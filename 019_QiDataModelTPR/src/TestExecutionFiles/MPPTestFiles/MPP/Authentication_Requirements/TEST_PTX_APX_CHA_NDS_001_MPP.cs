/*
 * Runs one authentication test case against the BSUT and grades what was captured. ExecuteTestcase
 * first decides whether the test applies. The ESDF configuration is checked, with an operator
 * Yes/No prompt as fallback. If the test applies, it drives coupling and power transfer and stores
 * one QIvalidationhelper snapshot. ValidateTest then passes that snapshot to ValidateSubTest,
 * which grades several things: the challenge and response flow, two Certificate_Auth responses,
 * the signature status of the first two Challenge_Auth assertion messages, and whether the r and s
 * signature parts differ between the two responses. ExecuteTestcase must run before ValidateTest,
 * because both validation methods read qIvalidationhelpers, which only ExecuteTestcase fills.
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
    class TEST_PTX_APX_CHA_NDS_001_MPP : TCExecutionAbstract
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
            // The configuration is consulted first, so the operator prompt below appears only when
            // the extracted value is false.
            bool isApplicable = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.MPP_BSUT_Support_Authentication, null);

            DialogResult _dialogRes = DialogResult.None;
            if (!isApplicable)
            {
                // Only a Yes answer makes the test applicable; any other result leaves
                // isApplicable false, and the else branch fails the test.
                _dialogRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);

                if (_dialogRes == DialogResult.Yes)
                {
                    isApplicable = true;
                }
            }

            if (isApplicable)
            {
                // The service is started for this test id and stopped at the end of this branch,
                // whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

                // Unselected test cases capture nothing, so ValidateTest later finds
                // qIvalidationhelpers empty and reports Error unless a FAIL is already recorded.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType primarycoil = CoilType.MPP_BSUT_Top_Center;
                    ObjComm.startTestCase_MPP(2, primarycoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1);
                    // The coupling action on the test tool comes before the power transfer action
                    // on the primary coil, so power transfer is attempted only after coupling.
                    ObjComm.Pol_UserInteractions(TestAction.CouplingPhaseAct, CoilType.MPP_TestTool, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.PowerTranferAct,   primarycoil, true, true);
                    // The current iFWmsupdateCount is passed as the starting count, along with an
                    // empty status message list, so no status elements are shown during the wait.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // The captured messages are wrapped into the only helper this method adds,
                    // which is why the validation methods read index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.All, primarycoil));
          
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // When the test does not apply, FAIL is recorded directly and nothing is captured,
                // so ValidateTest takes its empty-helper branch and keeps this FAIL.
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
                // An empty list means no capture took place, either because the test did not apply
                // or because the test case was not selected.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult _tc = testCase.TestResultObject;

                    // If messages were captured but the result is still NOT_EXECUTED, the result
                    // is reclassified as NOT_EXECUTED_NOT_QUALIFIED and no sub-tests are graded.
                    if (_tc.TestResult == TestResult.NOT_EXECUTED)
                        _tc.TestResult = TestResult.NOT_EXECUTED_NOT_QUALIFIED;
                    else
                        ValidateSubTest(_tc, qIvalidationhelpers[0]);
                }
                else
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    // This runs only when no FAIL was recorded, so the not-applicable FAIL from
                    // ExecuteTestcase is not replaced by Error.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so any sub-results already added
                // before the throw stay in the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateTest()" + ex);
            }
            return retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            // Each sub-result carries the spec test id plus a label; itest1 is reported only when
            // the power transfer phase is missing.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Simple flow sequence", 2);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge Auth Responses", 4);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Signature in Challenge Auth Responses", 3);
            QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Signature in Challenge Auth Responses are different", 6);

            try
            {
                Phase_Type VerifyPT = Phase_Type.Power_transfer_Phase;
                // A null phase means the capture never reached power transfer; only itest1 is then
                // reported and every message check is skipped.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, VerifyPT);
                if (phase != null)
                {
                    // The CHALLENGE and Challenge_Resp checks at index 0 both record into itest2,
                    // which is added before any other sub-result.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, true);

                    ObjComm.objhelper.ValidateAuthExpectedMsgs(itest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Resp, 0, false);

                    // The GET_CERTIFICATE and Certificate_Auth lookups write to throwaway
                    // QITestResult objects, so only their returned AuthMsg values matter. The two
                    // Certificate_Auth calls differ only in the index argument, 0 and 1, and feed
                    // itest4 as responses 1 and 2.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true);

                    AuthMsg itestresult = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Auth, 0, false);

                    AuthMsg itestresult1 = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Auth, 1, false);

                    testobj.AddTest(itest2, true);

                    if (itestresult != null)
                    {
                        // Both blocks below update itest4, the second one after the first, so the
                        // response 2 outcome and description are applied last.
                        itest4.UpdateTestResult(TestResult.PASS);
                        itest4.UpdateTestDesc("Challenge Auth response sequence 1 found at " + StaticHelpers.FormatTime(itestresult.dStartTime, Units.MILLI), -1);
                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.Error);
                        itest4.UpdateTestDesc("Challenge Auth response sequence 1 was not found.", -1);
                    }

                    if (itestresult1 != null)
                    {
                        itest4.UpdateTestResult(TestResult.PASS);
                        itest4.UpdateTestDesc("Challenge Auth response sequence 2 found at " + StaticHelpers.FormatTime(itestresult1.dStartTime, Units.MILLI), -1);
                    }
                    else
                    {
                        itest4.UpdateTestResult(TestResult.Error);
                        itest4.UpdateTestDesc("Challenge Auth response sequence 2 was not found.", -1);
                    }

                    // At least one response is non-null here, so the fallbacks below cannot
                    // dereference null. Example: if only response 1 is found, both the start and
                    // stop times come from response 1's first QiMsg.
                    if (itestresult != null || itestresult1 != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(itest4, itestresult != null ? itestresult.QiMsgs.First().dStartTime : itestresult1.QiMsgs.First().dStartTime, itestresult1 != null ? itestresult1.QiMsgs.First().dStopTime : itestresult.QiMsgs.First().dStopTime);
                    }

                    testobj.AddTest(itest4, true);

                    List<AssersionMsg> assersionMsgs = new List<AssersionMsg>();
                    // Only Challenge_Auth assertion messages are kept, read from
                    // qIvalidationhelpers[0]; ValidateTest passes that same object as the
                    // parameter.
                    for (int k = 0; k < qIvalidationhelpers[0].FWassersionMsgs.Count; k++)
                    {
                        if (qIvalidationhelpers[0].FWassersionMsgs[k].AuthPktType == Auth_Pkt_Type.Challenge_Auth)
                            assersionMsgs.Add(qIvalidationhelpers[0].FWassersionMsgs[k]);
                    }

                    if (assersionMsgs.Count > 0)
                    {
                        // Exactly one assertion message gives Error; two or more are graded below;
                        // none goes to the else branch that fails itest2.
                        if (!(assersionMsgs.Count > 1))
                        {
                            itest3.UpdateTestResult(TestResult.Error);
                            itest3.UpdateTestDesc("Challenge Auth response was not observed two times, Verify the setup and rerun.", -1);
                        }
                        else
                        {
                            int responseIndex = 0;
                            for (int j = 0; j < assersionMsgs.Count; j++)
                            {
                                // Only indexes 0 and 1 are graded, as responses 1 and 2. A FAIL
                                // from either response is kept once set.
                                if (j < 2)
                                {
                                    responseIndex++;
                                    if (assersionMsgs[j].AuthStat == Auth_Status.PASS)
                                    {
                                        itest3.UpdateTestResult(TestResult.PASS);
                                        itest3.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is valid in protocol sequence", responseIndex), -1);
                                    }
                                    else
                                    {
                                        itest3.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is not valid in protocol sequence", responseIndex), -1);
                                        itest3.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                            }

                            // Timing is mapped only for a PASS or FAIL verdict. It spans from the
                            // first collected assertion message to the last, which can go beyond
                            // the two graded ones.
                            if (itest3.TestResult == TestResult.PASS || itest3.TestResult == TestResult.FAIL)
                            {
                                ModuleHelperTPR.Map_TestResult_Timing(itest3, System.Linq.Enumerable.First(assersionMsgs).dStartTime, System.Linq.Enumerable.Last(assersionMsgs).dStopTime);
                            }
                        }
                        testobj.AddTest(itest3, true);

                        // The signature comparison runs only when exactly two Certificate_Auth
                        // messages exist; with one, three or more, itest5 is never added.
                        List<AuthMsg> listAuthmsgs = ObjComm.m_StrmSrv.AuthMsgList.FindAll(msg => msg.AuthMsgType == AuthenticationMsgType.Certificate_Auth);

                        if (listAuthmsgs.Count == 2)
                        {
                            // The r component is taken from each response, and the s component is
                            // taken the same way after the r comparison.
                            List<Byte> payload1 = listAuthmsgs[0].msgElements.GetMsgElement(MsgDecodedEnum.MPP_XC_Auth_Resp_r).PayloadBytes;
                            List<Byte> payload2 = listAuthmsgs[1].msgElements.GetMsgElement(MsgDecodedEnum.MPP_XC_Auth_Resp_r).PayloadBytes;

                            bool isRPayloadsEqual = true, isSPayloadsEqual = true;

                            // r and s are each compared into itest5; a FAIL from r is kept, since
                            // a FAIL verdict is not overwritten.
                            isRPayloadsEqual = CompareSignatures(payload1, payload2, "signature 'r'", itest5);

                            payload1 = listAuthmsgs[0].msgElements.GetMsgElement(MsgDecodedEnum.MPP_XC_Auth_Resp_s).PayloadBytes;
                            payload2 = listAuthmsgs[1].msgElements.GetMsgElement(MsgDecodedEnum.MPP_XC_Auth_Resp_s).PayloadBytes;

                            isSPayloadsEqual = CompareSignatures(payload1, payload2, "signature 's'", itest5);

                            // The summary description is written only while the verdict is still
                            // PASS; otherwise the description from the failing comparison stays.
                            if (itest5.TestResult == TestResult.PASS)
                                itest5.UpdateTestDesc("Signatures contained in the two Challenge Auth responses are different.", -1);
                            testobj.AddTest(itest5, true);

                        }
                    }
                    else
                    {
                        // itest2 was already added after the flow checks; here it is updated to
                        // FAIL and passed to AddTest again.
                        itest2.UpdateTestDesc("Challenge Auth response is not found in the protocol sequence", -1);
                        itest2.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(itest2, true);
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Error);
                    // When the phase is missing, this is the only sub-result reported.
                    itest1.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                    testobj.AddTest(itest1, true);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateSubTest1()" + ex);
            }
            return retval;
        }

        /// <summary>
        /// Builds a status message with one element for the tester-to-BSUT
        /// communication-established indication, each with received and not-received texts. The
        /// StatusMessage is constructed with 3 as its second argument.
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

        /// <summary>
        /// Lengths are checked before contents. Different lengths give Error and false; equal
        /// contents give FAIL and false; differing contents of the same length give PASS and true.
        /// Example: {1,2,3} vs {1,2,4} gives PASS, {1,2,3} vs {1,2,3} gives FAIL, and {1,2} vs
        /// {1,2,3} gives Error.
        /// </summary>
        private bool CompareSignatures(List<byte> payload1, List<byte> payload2, string signatureType, QITestResult itest6)
        {
            if (payload1.Count.Equals(payload2.Count))
            {

                if (payload1.SequenceEqual(payload2))
                {
                    itest6.UpdateTestResult(TestResult.FAIL);
                    itest6.UpdateTestDesc("The " + signatureType + " payload in the challenge authentication responses is matching.", -1);

                    return false;
                }
                else
                {
                    itest6.UpdateTestResult(TestResult.PASS);
                    return true;
                }
            } else
            {
                itest6.UpdateTestResult(TestResult.Error);
                itest6.UpdateTestDesc("The " + signatureType + " payload count does not match. Verify the setup and rerun.", -1);
            }
            return false;
        }

    }
}

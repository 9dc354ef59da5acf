/*
 * Runs and judges a transmitter authentication test: the tester drives a power-transfer session,
 * and the transmitter's two Challenge Auth responses are checked. ExecuteTestcase first decides
 * whether authentication applies, using the ESDF configuration or an operator prompt. It then
 * captures traffic between Start_Service and Stop_Service and stores it as a QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest runs afterwards, reads that list and hands its first entry to
 * ValidateSubTest, which builds separate sub-results for power phase, message flow, response
 * presence, signature validity and signature difference and attaches them to the test result.
 * Exceptions during validation are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;
using LordeLix;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_CHA_NDS_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Has no body, so nothing is prepared before ExecuteTestcase runs.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // blResult is never assigned, so ExecuteTestcase returns false on every path; the
            // outcome is carried by testCase.TestResultObject and by the helper added to
            // qIvalidationhelpers.
            bool blResult = false;
            // When the ESDF declares authentication the operator is not asked; otherwise the
            // operator's answer decides, and only Yes lets the capture run.
            var esdf_auth = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AUTHENTICATION);
            DialogResult _auth = DialogResult.None;
            if (!esdf_auth)
            {
                _auth = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (_auth == DialogResult.Yes)
                    esdf_auth = true;
            }
            if (esdf_auth)
            {
                #region 9.2.8 (Testcase Transmitter)
                // Start_Service and Stop_Service bracket the capture with the same test id, and
                // Stop_Service runs whether or not the test is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                // An unselected test adds no helper here, so ValidateTest can report
                // Tester_Problem for it unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode runs on Coil_1 and waits with an empty StatusMessage built with 0,
                    // while the other path uses Coil_B and the status built by AddStatusMsgs.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType _coilType = CoilType.Coil_1;
                        ObjComm.startTestCase_MPP(2, _coilType, MPP_TestCase_Phase.PTx_APWR_TR_1);
                        ObjComm.Pol_UserInteractions(TestAction.UserActionMessage, CoilType.FOD, true);
                        ObjComm.Pol_UserInteractions(TestAction.Analog_Ping, _coilType, true);
                        // The 30 and 300 arguments are passed as they stand; the non-MPP path
                        // replaces 300 with the 10-minute delay from QITimingParameters.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Messages for validation come from Getupdatedmsgs here, but from
                        // m_StrmSrv.AllQImsgs on the non-MPP path.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestMode1, _coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {

                        // Coil_B is selected before StartTestCase_V_1_3 so the session starts on
                        // that coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_B, false, true);
                        ObjComm.StartTestCase_V_1_3(7, CoilType.Coil_B, SectionID.Section_11, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.UserActionMessage, CoilType.FOD, true);
                        ObjComm.Pol_UserInteractions(TestAction.Analog_Ping, CoilType.Coil_B, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs, ComplianceSubtestEnum.TestMode1, CoilType.Coil_B));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);

                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
                #endregion
            }
            else
            {
                // Without authentication support the test is marked FAIL before any capture, and
                // ValidateTest keeps that FAIL because no helper is added on this path.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return blResult;
        }

        public override bool ValidateTest()
        {
            bool blResult = false;
            try
            {
                // A stored helper means a session was captured; only the first entry is validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult qITestResult = testCase.TestResultObject;
                    // A result still at QINotEntered becomes BSUT_Not_Supported, and sub-test
                    // validation is skipped.
                    if (qITestResult.TestResult == TestResult.QINotEntered)
                        qITestResult.TestResult = TestResult.BSUT_Not_Supported;
                    else
                        ValidateSubTest(qITestResult, qIvalidationhelpers[0]);
                }
                else
                {
                    // This check stops the not-applicable FAIL set by ExecuteTestcase from being
                    // replaced by Tester_Problem.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Problem);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from ValidateSubTest, ends validation here and is
                // only logged; sub-results already added stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateTest()" + ex);
            }
            return blResult;
        }

        /// <summary>
        /// Returns false on every path; all reporting is done by adding sub-results to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blResult = false;
            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            QITestResult qITestResult9221 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult qITestResult9222 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Simple flow sequence", 2);
            QITestResult qITestResult9223 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge Auth Responses", 4);
            QITestResult qITestResult922Sig = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Signature in Challenge Auth Responses", 3);
            QITestResult qITestResult9242 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Signature in Challenge Auth Responses are different", 6);

            try
            {
                #region Step 9.2.2.1
                // MPP mode looks for its own power-transfer phase type. A null phase means the
                // session never reached power transfer, and then only qITestResult9221 is
                // reported, as Tester_Problem.
                Phase_Type phase_Type = Phase_Type.Power_transfer_Phase;
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    phase_Type = Phase_Type.MPP_Power_transfer_phase;
                QIPhaseControl onPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase_Type);
                if (onPhase != null)
                {
                    #region Step 9.2.2.2
                    // The Capabilities response and CHALLENGE checks write into qITestResult9222,
                    // which is added to testobj just below. The three calls that follow pass a
                    // fresh QITestResult, so only the messages they return are used.
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9222, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Capabilities_Response, 0, true);
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(qITestResult9222, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE);
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Response_NRG, 0, true);
                    AuthMsg fwmsg_AuthChallengeRespChecked = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Response);
                    // Differs from the call above only by the argument 1; the message it returns
                    // is reported as response sequence 2.
                    AuthMsg fwmsg_AuthChallengeRespChecked_2 = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Response, 1);

                    testobj.AddTest(qITestResult9222, true);


                    // Each response updates qITestResult9223 in turn, so the updates for sequence
                    // 2 are applied after those for sequence 1.
                    if (fwmsg_AuthChallengeRespChecked != null)
                    {
                        qITestResult9223.UpdateTestResult(TestResult.PASS);
                        qITestResult9223.UpdateTestDesc("Challenge Auth response sequence 1 found at " + StaticHelpers.FormatTime(fwmsg_AuthChallengeRespChecked.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        qITestResult9223.UpdateTestResult(TestResult.Tester_Problem);
                        qITestResult9223.UpdateTestDesc("Challenge Auth response sequence 1 was not found.");
                    }
                    if (fwmsg_AuthChallengeRespChecked_2 != null)
                    {
                        qITestResult9223.UpdateTestResult(TestResult.PASS);
                        qITestResult9223.UpdateTestDesc("Challenge Auth response sequence 2 found at " + StaticHelpers.FormatTime(fwmsg_AuthChallengeRespChecked_2.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        qITestResult9223.UpdateTestResult(TestResult.Tester_Problem);
                        qITestResult9223.UpdateTestDesc("Challenge Auth response sequence 2 was not found.");
                    }

                    // Timing runs from the first packet start of response 1 to the first packet
                    // stop of response 2, and falls back to the other response when one is
                    // missing. For example, if only response 2 is found, both ends come from
                    // response 2.
                    if (fwmsg_AuthChallengeRespChecked != null || fwmsg_AuthChallengeRespChecked_2 != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Timing(qITestResult9223, (fwmsg_AuthChallengeRespChecked != null) ? fwmsg_AuthChallengeRespChecked.QiMsgs.First().dStartTime : fwmsg_AuthChallengeRespChecked_2.QiMsgs.First().dStartTime, (fwmsg_AuthChallengeRespChecked_2 != null) ? fwmsg_AuthChallengeRespChecked_2.QiMsgs.First().dStopTime : fwmsg_AuthChallengeRespChecked.QiMsgs.First().dStopTime);
                    }


                    testobj.AddTest(qITestResult9223, true);

                    #region Step 9.2.2.3

                    List<AssersionMsg> QIAuthChallengeResponsesDetected = new List<AssersionMsg>();
                    // Reads the same helper that ValidateTest passed in as qIvalidationhelper and
                    // keeps only assertions typed Challenge_Auth_Response, in capture order.
                    for (int i = 0; i < qIvalidationhelpers[0].FWassersionMsgs.Count; i++)
                    {
                        if (qIvalidationhelpers[0].FWassersionMsgs[i].AuthPktType == Auth_Pkt_Type.Challenge_Auth_Response)
                            QIAuthChallengeResponsesDetected.Add(qIvalidationhelpers[0].FWassersionMsgs[i]);
                    }

                    // With no such assertion, qITestResult9222 is set to FAIL and added to
                    // testobj, and no signature sub-results are reported.
                    if (QIAuthChallengeResponsesDetected.Count > 0)
                    {

                        #region Step 9.2.2.3.1

                        // At least two assertions are required; with exactly one, the signature
                        // sub-result becomes Tester_Problem. With three or more, entries after the
                        // first two are not judged, but the last one still sets the end of the
                        // timing.
                        if (QIAuthChallengeResponsesDetected.Count > 1)
                        {

                            int totalCharCount = 0;
                            for (int i = 0; i < QIAuthChallengeResponsesDetected.Count; i++)
                            {
                                
                                // Only entries 0 and 1 are judged, as responses 1 and 2. A FAIL
                                // from either is kept.
                                if (i < 2)
                                {
                                    // Numbering in the message counts judged responses: entry 0 is
                                    // reported as 1 and entry 1 as 2.
                                    totalCharCount++;
                                    if (QIAuthChallengeResponsesDetected[i].AuthStat == Auth_Status.Authentiation_Passed)
                                    {
                                        qITestResult922Sig.UpdateTestResult(TestResult.PASS);
                                        qITestResult922Sig.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is valid in protocol sequence", totalCharCount));
                                    }

                                    else
                                    {
                                        qITestResult922Sig.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is not valid in protocol sequence", totalCharCount));
                                        qITestResult922Sig.UpdateTestResult(TestResult.FAIL);
                                    }

                                }
                            }


                            // Timing is mapped only when a PASS or FAIL verdict was reached.
                            if (qITestResult922Sig.TestResult == TestResult.PASS || qITestResult922Sig.TestResult == TestResult.FAIL)
                            {
                                ModuleHelperTPR.Map_TestResult_Timing(qITestResult922Sig, QIAuthChallengeResponsesDetected.First().dStartTime, QIAuthChallengeResponsesDetected.Last().dStopTime);
                            }
                        }
                        else
                        {
                            qITestResult922Sig.UpdateTestResult(TestResult.Tester_Problem);
                            qITestResult922Sig.UpdateTestDesc("Challenge Auth response was not observed two times, Verify the setup and rerun.");

                        }
                        #endregion
                        testobj.AddTest(qITestResult922Sig, true);

                        #region Step 9.2.2.3.2
                        // The comparison needs exactly two Challenge_Auth_Response messages in
                        // AuthMsgList; with any other count, qITestResult9242 is not added to
                        // testobj.
                        List<AuthMsg> _signMsgs = ObjComm.m_StrmSrv.AuthMsgList.FindAll(msg => msg.AuthMsgType == AuthenticationMsgType.Challenge_Auth_Response);
                        if (_signMsgs.Count == 2)
                        {
                            var _sign1 = _signMsgs[0].msgElements.GetMsgElement(MsgDecodedEnum.SIGNATURE_AUTH_MSG).PayloadBytes;
                            var _sign2 = _signMsgs[1].msgElements.GetMsgElement(MsgDecodedEnum.SIGNATURE_AUTH_MSG).PayloadBytes;
                            var _r_challenge1 = _signMsgs[0].msgElements.GetMsgElement(MsgDecodedEnum.CHALLENGE_RESPONSE_R).PayloadBytes;
                            var _r_challenge2 = _signMsgs[1].msgElements.GetMsgElement(MsgDecodedEnum.CHALLENGE_RESPONSE_R).PayloadBytes;
                            bool _isDifferentR = ObjComm.objhelper.CompareSignatures(_sign1, _sign2, "signature 'r'", qITestResult9242);
                            bool _isDifferentS = ObjComm.objhelper.CompareSignatures(_r_challenge1, _r_challenge2, "signature 's'", qITestResult9242);

                            // CompareSignatures writes its verdict into qITestResult9242, and the
                            // description is replaced only when that verdict is PASS.
                            if (qITestResult9242.TestResult == TestResult.PASS)
                                qITestResult9242.UpdateTestDesc("Signatures contained in the two Challenge Auth responses are different.");
                            testobj.AddTest(qITestResult9242, true);
                        }



                        #endregion
                    }
                    else
                    {
                        qITestResult9222.UpdateTestDesc("Challenge Auth response is not found in the protocol sequence");
                        qITestResult9222.UpdateTestResult(TestResult.FAIL);
                        testobj.AddTest(qITestResult9222, true);
                    }
                    #endregion
                    #endregion
                }
                else
                {
                    qITestResult9221.UpdateTestResult(TestResult.Tester_Problem);
                    qITestResult9221.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                    testobj.AddTest(qITestResult9221, true);
                }
                #endregion

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TD_9_2_2_TEST_PTX_APX_CHA_NDS_001-> ValidateSubTest1()" + ex);
            }

            return blResult;
        }
        /// <summary>
        /// Builds the status passed to waitforvalidMsgs on the non-MPP path: a single Not_Regulated
        /// element carrying the operator texts for communication established and not yet
        /// established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> l_strmElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Not_Regulated, false, 1);
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l_strmElements.Add(statusMessageElement);
            return new StatusMessage(l_strmElements, 3);
        }
    }

}

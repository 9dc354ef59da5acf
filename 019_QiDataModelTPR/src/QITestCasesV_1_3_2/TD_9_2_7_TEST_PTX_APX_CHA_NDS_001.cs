/*
 * Runs and judges an authentication test that looks for two Challenge Auth responses from a power
 * transmitter. ExecuteTestcase confirms authentication support from configuration or an operator
 * prompt. It then drives coil selection, the UUT swap and a message wait, and stores the whole
 * message stream as one QIvalidationhelper. ValidateTest, called afterwards, turns MANUAL into
 * SKIPPED or passes that entry to its two-argument overload. The overload checks the simple flow,
 * looks up two Challenge Auth responses and judges the signatures of the first two challenge
 * assertions. The qIvalidationhelpers list and the tester communication object carry state between
 * the calls.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataModelTPR.QITestCases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_9_2_7_TEST_PTX_APX_CHA_NDS_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// Filled by ExecuteTestcase and read at index 0 by both validation methods; an empty list
        /// means nothing was captured.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_9_2_7_TEST_PTX_APX_CHA_NDS_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool aRetVal = false;
            // The operator is asked only when configuration says no, and a Yes answer applies to
            // this run only.
            bool CheckifAuthSupported = QIHelper.qIConfiguration.pRx_authSupport;

            DialogResult sleeping = DialogResult.None;
            if (!CheckifAuthSupported)
            {
                sleeping = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?");
                if (sleeping == DialogResult.Yes)
                    CheckifAuthSupported = true;
            }

            if (CheckifAuthSupported)
            {
                // The service is started and stopped around the run even when the test is not
                // selected; in that case the list stays empty.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APPLE_GRL_APX_UUT, false);
                    // The setup matches the other authentication cases except for the first
                    // argument 7, and no caching is switched on here.
                    ObjComm.StartTestCase_V_1_3(7, CoilType.APPLE_GRL_APX_UUT, SectionID.A11, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.RemoveUUT, CoilType.APEPP_COIL_A1);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceUUT, CoilType.APPLE_GRL_APX_UUT);
                    // Waits against AddStatusMsgs with 30 and the ten-minute delay, twice the
                    // limit used for the caching case.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Stores the full AllQImsgs stream rather than only the updated messages.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.m_StrmSrv.AllQImsgs, ComplianceSubtestEnum.NONE, CoilType.APPLE_GRL_APX_UUT));

                    // Challenge-first mode is switched off once the capture is stored; this method
                    // never switches it on.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);

                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without authentication support the result is FAIL and no capture is made, so
                // ValidateTest keeps the FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return aRetVal;
        }
        public bool ValidateTest()
        {
            bool aRetVal = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    if (testResult.TestResult == TestResult.MANUAL)
                        testResult.TestResult = TestResult.SKIPPED;
                    else
                        ValidateTest(testResult, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the caller sees a normal return.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_5_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex);
            }
            return aRetVal;
        }

        /// <summary>
        /// Builds four sub-results numbered as passed. PwrTransfer is added only when no
        /// power-transfer phase is found. Otherwise SimpleFlow and ChallangeAuthSequenceFound are
        /// added, plus the signature check when challenge assertions exist.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool Aretval = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult PwrTransfer = new QITestResult("TD 9_2_7 : Validate Power transfer phase", 1);
            QITestResult SimpleFlow = new QITestResult("TD 9_2_7 : Validate Simple flow sequence", 2);

            QITestResult ChallangeAuthSequenceFound = new QITestResult("TD 9_2_7 : Validate Challenge Auth Responses", 4);
            QITestResult ChallengeAuthResponseSignatureCheck = new QITestResult("TD 9_2_7 : Validate Signature in Challenge Auth Responses", 3);

            QIPhaseControl qIPhase_PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (qIPhase_PowerTransfer != null)
            {
                // Ping_Req and Certificate_Res report into SimpleFlow. The Challenge lookups each
                // get a fresh QITestResult that is never stored, so only their returned messages
                // matter.
                ObjComm.objhelper.ValidateAuthExpectedMsgs(SimpleFlow, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Ping_Req, 0, true);

                ObjComm.objhelper.ValidateAuthExpectedMsgs(SimpleFlow, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Res, 0, false);

                ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Req, 0, true);

                AuthMsg challengeauthreschallenge1 = ObjComm.objhelper.ValidateAuthExpectedMsgs(
                   new QITestResult(),
                    ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Res, 0, false);


                // Index 0 asks for the first Challenge_Auth_Res and index 1 for the second, under
                // the helper's own indexing.
                AuthMsg challengeauthreschallenge2 = ObjComm.objhelper.ValidateAuthExpectedMsgs(
                  new QITestResult(),
                    ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Res, 1, false);


                testobj.AddTest(SimpleFlow);

            // Both lookups write to ChallangeAuthSequenceFound in order, sequence 1 and then
            // sequence 2, with times formatted in Units.MICRO.
            if (challengeauthreschallenge1 != null)
                {
                ChallangeAuthSequenceFound.UpdateTestResult(TestResult.Info);
                ChallangeAuthSequenceFound.UpdateTestDesc("Challenge Auth response sequence 1 found at "
                                                            + StaticHelpers.FormatTime(challengeauthreschallenge1.dStartTime, Units.MICRO));
                }
                else
                {
                    ChallangeAuthSequenceFound.UpdateTestResult(TestResult.NotTested);
                    ChallangeAuthSequenceFound.UpdateTestDesc("Challenge Auth response sequence 1 was not found.");
                }

                if (challengeauthreschallenge2 != null)
                {
                ChallangeAuthSequenceFound.UpdateTestResult(TestResult.Info);
                ChallangeAuthSequenceFound.UpdateTestDesc("Challenge Auth response sequence 2 found at "
                                                            + StaticHelpers.FormatTime(challengeauthreschallenge2.dStartTime, Units.MICRO));
                }
                else
                {
                    ChallangeAuthSequenceFound.UpdateTestResult(TestResult.NotTested);
                    ChallangeAuthSequenceFound.UpdateTestDesc("Challenge Auth response sequence 2 was not found.");
                }
                testobj.AddTest(ChallangeAuthSequenceFound);

                List<AssersionMsg> iChallangeAuthMsgs = new List<AssersionMsg>();

                // Collects ChallengeRes assertions from the first stored helper, keeping their
                // list order.
                for (int i = 0; i < qIvalidationhelpers[0].FWassersionMsgs.Count; i++)
                {
                    if (qIvalidationhelpers[0].FWassersionMsgs[i].AuthPktType == Auth_Pkt_Type.ChallengeRes)
                        iChallangeAuthMsgs.Add(qIvalidationhelpers[0].FWassersionMsgs[i]);
                }
                if (iChallangeAuthMsgs.Count > 0)
                {
                    // Exactly one assertion is reported NotTested because the check needs two. For
                    // example, statuses OKPASS then any other value give Info for response 1 and
                    // then FAIL for response 2.
                    if (iChallangeAuthMsgs.Count > 1)
                    {
                        // Counts the judged entries, so the messages name responses 1 and 2.
                        int index = 0;

                        for (int i = 0; i < iChallangeAuthMsgs.Count; i++)
                        {
                            // Only entries 0 and 1 are judged, reported as responses 1 and 2. A
                            // FAIL from either entry is kept.
                            if (i < 2)
                            {
                                index = index + 1;
                                if (iChallangeAuthMsgs[i].AuthStat == Auth_Status.OKPASS)
                                {
                                    ChallengeAuthResponseSignatureCheck.UpdateTestResult(TestResult.Info);
                                    ChallengeAuthResponseSignatureCheck.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is valid in protocol sequence", index));
                                   
                                }
                                else
                                {
                                    ChallengeAuthResponseSignatureCheck.UpdateTestDesc(string.Format("Observed signature in Challenge Auth response {0} is not valid in protocol sequence", index));
                                    ChallengeAuthResponseSignatureCheck.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                        }
                    }
                    else
                    {
                        ChallengeAuthResponseSignatureCheck.UpdateTestResult(TestResult.NotTested);
                        ChallengeAuthResponseSignatureCheck.UpdateTestDesc("Challenge Auth response was not observed two times, Verify the setup and rerun.");
                    }
                    testobj.AddTest(ChallengeAuthResponseSignatureCheck);
                }
                else
                {
                    // With no ChallengeRes assertion at all, SimpleFlow, which was already added
                    // above, is set to FAIL and passed to AddTest again.
                    SimpleFlow.UpdateTestDesc("Challenge Auth response is not found in the protocol sequence");
                    SimpleFlow.UpdateTestResult(TestResult.FAIL);

                    testobj.AddTest(SimpleFlow);


            }

            }
            else
            {
                // A missing power-transfer phase gives NotTested, and none of the authentication
                // lookups run.
                PwrTransfer.UpdateTestResult(TestResult.NotTested);
                PwrTransfer.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(PwrTransfer);
            }


            return Aretval;
        }
        /// <summary>
        /// Builds the same single Auth_Ping_Req expectation used to decide when communication with
        /// the BSUT has been established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement receivedmsg = new StatusMessageElement(MsgType.Auth_Msg, false, 1, MsgDecodedEnum.Auth_Ping_Req, null);
            receivedmsg.strReceivedExpData = "Tester established Communication with BSUT.";
            receivedmsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(receivedmsg);
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 3);
            return statusMessage;
        }
    }
}

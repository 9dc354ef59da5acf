/*
 * Runs a transmitter authentication test that captures the flow with tester caching on and grades
 * the DIGESTS response. ExecuteTestcase asks whether authentication applies, using the
 * configuration flag or an operator prompt. It then starts the service, runs the MPP or WPC flow
 * with caching enabled, and appends one QIvalidationhelper of captured messages. After capture,
 * ValidateTest passes the first helper to ValidateSubTest1. That method confirms the expected
 * phase was reached, walks the digests, certificate and challenge request/response pairs in
 * AuthMsgList, and checks that the DIGESTS response reports authentication protocol version 1.
 * GetDiegestMessageFromList separately scans a phase's message list for the first authentication
 * message that carries a transaction ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_2_0_1;
using AppFrameWork;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_9_3_1_TEST_PTX_APX_DIG_APV_001 : iTestCase
    {
        #region testcase properties
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {

                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        /// <summary>
        /// ExecuteTestcase appends one entry per run that reaches capture, and ValidateTest reads
        /// only the entry at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion
        #region private declarations
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion



        /// <summary>
        /// The empty list lets ValidateTest tell that nothing was captured through Count instead of
        /// failing on null.
        /// </summary>
        public TD_9_3_1_TEST_PTX_APX_DIG_APV_001()
        {


            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }



        public bool ExecuteTestcase()
        {
            bool status = false;

            bool isAuthenticationSupports = QIHelper.qIConfiguration.pRx_authSupport;

            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            // The operator's Yes changes only the local flag, so the configuration value is
            // unaffected for later runs.
            if (!isAuthenticationSupports)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false);

                if (result == System.Windows.Forms.DialogResult.Yes)
                    isAuthenticationSupports = true;
            }
            // On the unsupported path the service never starts and FAIL is recorded. ValidateTest
            // keeps that FAIL because its INCOMPLETE branch skips results already marked FAIL.
            if (isAuthenticationSupports)
            {
                this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // With the case unselected, nothing is captured and caching is never toggled, but
                // Stop_Service below still runs.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPPQI)
                    {
                        #region MPP flow
                        CoilType ctype = CoilType.TPT_MPP;
                        // Caching is switched on only after the MPP test case has started, before
                        // the coil placement prompts and the message wait.
                        ObjComm.startTestCase_MPP(1, ctype, MPP_TestCase_Phase.FOD_Analog_Ping, true);
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);


                        ObjComm.Pol_UserInteractions(TestAction.ManuallyPlaceCoil, CoilType.APR_15mm, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.MoveFODAwayFromCoil, ctype);

                        // Unlike the WPC wait, this one passes an empty status message list.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, ctype));

                        #endregion

                    }
                    else
                    {
                        #region WPC flow
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APR_5mm);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.APR_5mm, SectionID._4_1_PT_Power_Transfer);
                        // The WPC branch likewise enables caching after StartTestCase_V_1_3, so
                        // the cached flow is what gets captured. The wait uses the five-minute
                        // timing parameter and the scan-complete status from AddStatusMsgs.
                        this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.ManuallyPlaceCoil, CoilType.APR_15mm, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.MoveFODAwayFromCoil, CoilType.APR_5mm, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.APR_5mm));
                        #endregion

                    }

                    // Caching is turned off after either branch, before the service stops.
                    this.ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);

            }

            return status;

        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {



                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult QTRrslts = testCase.TestResultObject;
                    // An aborted run is relabelled NotImplemented and none of the sub-tests are
                    // evaluated.
                    if (QTRrslts.TestResult == TestResult.Aborted)
                        QTRrslts.TestResult = TestResult.NotImplemented;

                    else
                        ValidateSubTest1(QTRrslts, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty helper list becomes INCOMPLETE with a setup hint, unless an earlier
                    // FAIL already explains why nothing was captured.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }



            }
            catch (Exception ex)
            {
                // Errors are written to the debug log and not rethrown, so the caller always gets
                // the value of result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }
            return result;
        }




        /// <summary>
        /// Creates three numbered sub-results and attaches only those reached. A null phase lookup
        /// adds sub-result 1 alone, marked INCOMPLETE.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult Test_PowertransferPhase = new QITestResult("TD 9_3_1 : Validate Power transfer phase", 1);
            QITestResult Test_Flow1 = new QITestResult("TD 9_3_1 : Validate Flow with caching", 2);
            QITestResult Test_Flow2 = new QITestResult("TD 9_3_1 : Validate Authentication Protocol Version", 3);

            try
            {
                AuthenticationHelper objAuthHelper = new AuthenticationHelper();
                // MPP mode expects the CPMD_Calibration phase, and every other mode expects
                // NegoAndCntrct.
                Phase_Type pType = Phase_Type.NegoAndCntrct;
                if (FWAppObj.FWHost.AppMode == AppModule.MPPQI)
                    pType = Phase_Type.CPMD_Calibration;
                var obj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, pType);


                if (obj != null)
                {

                    // Everything else depends on the digests request: if it is missing, only the
                    // slot mask update and Test_Flow1 follow. Request lookups pass true as the
                    // last argument and response lookups pass false, and all of them record into
                    // Test_Flow1.
                    var digestsReqMsg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetDigestsMsgs, 0, true);

                    if (digestsReqMsg != null)
                    {
                        // The DIGESTS response is kept for the version check below. The
                        // certificate and challenge pairs are checked only for what they record in
                        // Test_Flow1, and each response check is skipped when its request is
                        // missing.
                        AuthMsg aMSg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DigestsResponseMsg, 0, false);

                        var certificateReqMsg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetCertificateMsgs, 0, true);
                        if (certificateReqMsg != null)
                            this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CertificateResponseMsg, 0, false);

                        var challengeReqMsg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetChallengeMsgs, 0, true);
                        if (challengeReqMsg != null)
                            this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.ChallengeResponseMsg, 0, false);

                        if (aMSg != null)
                        {
                            // The version passes only when the decoded
                            // Authentication_Protocol_Version element is present and its
                            // ParamValue is 1. For example, a value of 2 or a missing element both
                            // lead to FAIL.
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(aMSg.msgElements, MsgDecodedEnum.Authentication_Protocol_Version_Auth_Rsp_Q_N);
                            if (element != null && element.ParamValue == 1)
                            {
                                Test_Flow2.UpdateTestResult(TestResult.PASS);
                                Test_Flow2.UpdateTestDesc("Authentication Protocol version is updated as 1 in DIGESTS response.");
                            }
                            else
                            {
                                Test_Flow2.UpdateTestResult(TestResult.FAIL);
                                Test_Flow2.UpdateTestDesc("Authentication Protocol version is not updated as 1 in DIGESTS response.");
                            }
                            // The timing spans from the first packet of the DIGESTS response to
                            // its last; it is skipped when there are no packets.
                            if (aMSg.QiMsgs != null && aMSg.QiMsgs.Any())
                                ModuleHelperTPR.Map_TestResult_Timing(Test_Flow2, aMSg.QiMsgs.First().dStartTime, aMSg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(Test_Flow2);
                        }
                        else
                        {
                            // When no DIGESTS response was found, the version sub-test is never
                            // added, and Test_Flow1 carries the failure instead.
                            Test_Flow1.UpdateTestResult(TestResult.FAIL);
                            Test_Flow1.UpdateTestDesc("DIGESTS response was not found in protocol.");
                            testobj.AddTest(Test_Flow1);
                        }
                    }


                    // Runs over the full AuthMsgList once the checks are done, and precedes the
                    // addition of Test_Flow1.
                    this.ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(Test_Flow1);
                }
                else
                {
                    Test_PowertransferPhase.UpdateTestResult(TestResult.INCOMPLETE);
                    Test_PowertransferPhase.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(Test_PowertransferPhase);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }
            return result;
        }





        /// <summary>
        /// Returns the first message in the phase that has an authentication or error type and also
        /// decodes a Transaction_ID element, or null when none matches or the list is empty. For
        /// example, given a GET_DIGESTS without an ID followed by a DIGESTS_Response with one, the
        /// first is matched and then discarded, and the second is returned.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg MsgFromDiegets = null;
            for (int count = 0; count < qIPhase.qIMsgs.Count; count++)
            {
                // ERROR_Request counts on its type alone, while ERROR_Response counts only when
                // its category is Command.
                if (qIPhase.qIMsgs[count].msgType == MsgType.GET_CHALLENGE ||
                    qIPhase.qIMsgs[count].msgType == MsgType.GET_CHALLENGE_AUTH ||
                    qIPhase.qIMsgs[count].msgType == MsgType.DIGESTS_Response ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CERTIFICATE_Response ||
                    qIPhase.qIMsgs[count].msgType == MsgType.DIGESTS_Request ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CERTIFICATE_Request ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CHALLENGE_Request ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CHALLENGE_Response ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CHALLENGE_AUTH_Request ||
                    qIPhase.qIMsgs[count].msgType == MsgType.CHALLENGE_AUTH_Response ||
                    qIPhase.qIMsgs[count].msgType == MsgType.GET_DIGESTS ||
                    qIPhase.qIMsgs[count].msgType == MsgType.GET_CERTIFICATE ||
                    qIPhase.qIMsgs[count].msgType == MsgType.ERROR_Request ||
                    (qIPhase.qIMsgs[count].msgType == AppFrameWork.MsgType.ERROR_Response && qIPhase.qIMsgs[count].msgCategory == MsgCategory.Command))
                {
                    // The candidate is held only if it has a Transaction_ID; otherwise it is
                    // cleared and the scan continues, so a match without an ID is never returned.
                    MsgFromDiegets = qIPhase.qIMsgs[count];
                    AppFrameWork.QIMsgElement trnstnID = this.ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[count].iMsgElements, MsgDecodedEnum.Transaction_ID);
                    if (trnstnID != null)
                    {
                        break;
                    }
                    MsgFromDiegets = null;
                }
            }
            return MsgFromDiegets;
        }

        /// <summary>
        /// Gives the WPC wait one expected scan-complete command element, with the texts to show
        /// when communication with the unit is established and when it is not yet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();
            StatusMessageElement temp = new StatusMessageElement(MsgType.FAPP_CMD, false, 1, MsgDecodedEnum.FAPP_SCAN_COMPLETE_MSG);
            temp.strReceivedExpData = "Tester established Communication with BSUT.";
            temp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessages.Add(temp);
            return new StatusMessage(statusMessages, 3);
        }
    }
}

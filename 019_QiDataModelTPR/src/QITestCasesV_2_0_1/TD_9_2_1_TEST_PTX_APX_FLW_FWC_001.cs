/*
 * Runs an authentication flow with caching enabled on the tester, then grades the captured
 * sequence. Execution mirrors the challenge-first case, except that EnableCaching is turned on
 * during the coil swap and off after capture. The capture is stored as a single
 * QIvalidationhelper. ValidateTest feeds the first helper to ValidateSubTest1. That method walks
 * the stream service's AuthMsgList through GetCert/Cert, GET_DIGESTS/DIGESTS and
 * CHALLENGE_AUTH/Authsig pairs, checks the first signature assertion, and updates the slot mask
 * from the digests. ExecuteTestcase must populate the list before ValidateTest runs.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using AuthenticationHelper = ElteNor.AuthenticationHelper;


namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    internal class TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }

        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }

        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        private List<QIvalidationhelper> _qivalidation = null;
        private TestCaseDetails testObj = null;
        
        /// <summary>
        /// The helper list starts empty, which is what ValidateTest checks to decide whether
        /// anything was captured.
        /// </summary>
        public TD_9_2_1_TEST_PTX_APX_FLW_FWC_001()
         {
             m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
             _qivalidation = new List<QIvalidationhelper>();
         }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // The user is prompted only when the configured flag is false. Declining leads to the
            // FAIL branch.
            bool supportsAuthenticationFlag = QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            if (supportsAuthenticationFlag == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (result == System.Windows.Forms.DialogResult.Yes) supportsAuthenticationFlag = true;
            }
            
            if (supportsAuthenticationFlag == true)
            {
                // The capture session is bracketed by Start_Service and Stop_Service keyed on the
                // TestId. Stop_Service runs even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
            
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // MPP mode uses the MPP coil and a handshaking-phase start. Other modes select
                    // PRC_Auth and start through StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType CoilID = CoilType.MPP;
                        ObjComm.startTestCase_MPP(1, CoilID, MPP_TestCase_Phase.HandshakingPhase,true);
                        // Caching is enabled before the user removes and re-places the coil, so
                        // the whole captured exchange runs with it. It is disabled once messages
                        // are gathered.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.UD_OUT_USER, CoilType.PRC);
                        //ComSupport: ReplaceCoil
                        ObjComm.Pol_UserInteractions(TestAction.UD_IN_USER, CoilID);
                        // The MPP wait gets an empty StatusMessage. The non-MPP wait gets
                        // AddStatusMsgs' power-transfer-phase expectation and a longer timing
                        // parameter.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilID));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PRC_Auth, false);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.PRC_Auth, SectionID.Digital_Ping_null, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.UD_OUT_USER, CoilType.PRC);
                        ObjComm.Pol_UserInteractions(TestAction.UD_IN_USER, CoilType.PRC_Auth);
                       
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.PRC_Auth));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
        else
            {
                // This FAIL is kept by ValidateTest, because its empty-list branch leaves a FAIL
                // result untouched.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            try {
                // Only the first captured helper is validated. A TestNotSupported result becomes
                // NA with no sub-tests.
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    if (testobj.TestResult == TestResult.TestNotSupported) testobj.TestResult = TestResult.NA;
                    else ValidateSubTest1(testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    // The empty-capture case becomes NOT_EXECUTED only when no FAIL was already
                    // recorded.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Error level and swallowed, so the result keeps whatever
                // was set before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001-> ValidateTest()" + ex?.ToString());
            }
            return ret;

        }
        
        /// <summary>
        /// Every flow check writes into the single TestSubResult2. When the power transfer phase is
        /// missing, only sub-result 1 is added, as NOT_EXECUTED.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            AuthenticationHelper objAuthHelper = new AuthenticationHelper();
            QITestResult TestSubResult1 = new QITestResult("TD 9_2_1_FWC : Validate Power transfer phase", 1);
            QITestResult TestSubResult2 = new QITestResult("TD 9_2_1_FWC : Validate Flow with caching", 2);
            QITestResult CHALLNG_AUTHSIGstatus = new QITestResult("TD 9_2_1_FWC : Validate Challenge_Auth Signature", 3);
            try
            {
                Phase_Type phase = Phase_Type.Power_transfer_Phase;
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR) phase = Phase_Type.MPP_Power_transfer_phase;
                QIPhaseControl PtPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase);
                if (PtPhase != null)
                {
                    // A non-null GetCert result gates the rest of the chain. Without it, Cert,
                    // digests, challenge and signature are not examined, but the slot mask update
                    // and TestSubResult2 still follow.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetCert) != null)  // if test is executed further
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Cert, 0, false);
                        // DIGESTS is checked only after GET_DIGESTS is found. Both checks record
                        // into TestSubResult2.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS) != null) ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS, 0, false);
                        // Authsig is checked only when CHALLENGE_AUTH is found, with the same 0
                        // and false extra arguments as the Cert check.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH) != null) ObjComm.objhelper.ValidateAuthExpectedMsgs(TestSubResult2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Authsig, 0, false);
                        // Find returns the first CHALLNG_AUTHSIG assertion, so an earlier
                        // signature decides the result even if later ones exist.
                        var _msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.CHALLNG_AUTHSIG);
                        if (_msg != null)
                        {
                            if (_msg.AuthStat == Auth_Status.Valid) CHALLNG_AUTHSIGstatus.UpdateTestResult(TestResult.PASS);
                            else CHALLNG_AUTHSIGstatus.UpdateTestResult(TestResult.FAIL);
                            CHALLNG_AUTHSIGstatus.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", _msg.AuthStat));
                            // The signature result carries the start and stop times of that
                            // assertion.
                            ModuleHelperTPR.Map_TestResult_Timing(CHALLNG_AUTHSIGstatus, _msg.dStartTime, _msg.dStopTime);
                            testobj.AddTest(CHALLNG_AUTHSIGstatus);
                        }
                        else
                        {
                            CHALLNG_AUTHSIGstatus.UpdateTestResult(TestResult.FAIL);
                            CHALLNG_AUTHSIGstatus.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(CHALLNG_AUTHSIGstatus);
                        }
                    }
                    // The slot mask is updated from the digest messages whenever the phase was
                    // found, including when GetCert was absent.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(TestSubResult2);
                }
                else
                {
                    TestSubResult1.UpdateTestResult(TestResult.NOT_EXECUTED);
                    TestSubResult1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(TestSubResult1);
                }

                

            }
            catch (Exception ex)
            {

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppSupportFile, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001 --> ValidateSubtest()" + ex?.ToString());

            }
            return ret;
        }
        /// <summary>
        /// The returned StatusMessage holds one PTU element for PWR_TRANS_PHASE_SELECTED, paired
        /// with received and not-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement qi_CommunicationStatus = new StatusMessageElement(MsgType.PTU, false, 1, MsgDecodedEnum.PWR_TRANS_PHASE_SELECTED);
            qi_CommunicationStatus.strReceivedExpData = "Tester established Communication with BSUT.";
            qi_CommunicationStatus.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(qi_CommunicationStatus);
            return new StatusMessage(list, 3);
        }
    }
}

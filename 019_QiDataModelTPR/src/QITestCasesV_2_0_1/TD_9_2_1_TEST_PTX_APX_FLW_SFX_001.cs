/*
 * Runs a transmitter authentication test in two stages, capture and then grading. ExecuteTestcase
 * first decides whether authentication applies, from the configuration flag or from an operator
 * Yes/No prompt. If it does, the method starts the tester service and drives either the MPP or the
 * WPC flow. It then waits for messages and appends one QIvalidationhelper holding the captured
 * traffic. ValidateTest must run afterwards; it hands the first helper to ValidateSubTest1. That
 * method checks that the expected phase was reached, walks the certificate and challenge
 * request/response pairs in the stream server's AuthMsgList, and grades the Challenge_Auth
 * signature status.
 */
using System;
using System.Collections.Generic;
using LordeLix;
using QiDataResultsModel;
using QiDataModelTPR.QITestCasesV_2_0_1;
using AppFrameWork;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_9_2_1_TEST_PTX_APX_FLW_SFX_001 : iTestCase
    {
        #region testcase properties
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject from it, and every sub-result is attached to its TestResultObject.
        /// </summary>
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
        /// Each run that reaches the capture step appends one entry. ValidateTest reads only index
        /// 0, so later entries are ignored.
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

        #region authentication Variables

        /// <summary>
        /// ValidateSubTest1 declares a local of the same name, which shadows this field inside that
        /// method.
        /// </summary>
        public AuthenticationHelper objAuthHelper = new AuthenticationHelper();
        #endregion 

        /// <summary>
        /// The list starts empty rather than null, so ValidateTest can take its Count even when no
        /// capture happened. The comm object is obtained through GetTesterCommCfgObject, not
        /// constructed here.
        /// </summary>
        public TD_9_2_1_TEST_PTX_APX_FLW_SFX_001()
        {


            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }



        public bool ExecuteTestcase()
        {
            bool status = false;
            // A Yes from the operator overrides a false configuration flag for this run only,
            // because only the local variable changes.
            bool isAuthenticationSupports = QIHelper.qIConfiguration.pRx_authSupport;
            System.Windows.Forms.DialogResult result = System.Windows.Forms.DialogResult.None;
            if (!isAuthenticationSupports)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false);

                if (result == System.Windows.Forms.DialogResult.Yes)
                    isAuthenticationSupports = true;
            }
            // When the answer is no, the service is never started and the result is set to FAIL.
            // ValidateTest then finds an empty list and keeps FAIL, because it sets INCOMPLETE
            // only when the result is not already FAIL.
            if (isAuthenticationSupports)
            {
                // This call is paired with Stop_Service below, which runs whether or not the case
                // is selected.
                this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // An unselected case captures nothing, so the helper list stays empty and
                // ValidateTest reports INCOMPLETE.
                if (this.testCase.TestResultObject.m_IsSelected)
                {


                    if (FWAppObj.FWHost.AppMode == AppModule.MPPQI)
                    {
                        #region MPP flow
                        CoilType ctype = CoilType.TPT_MPP;

                        // The MPP case starts at the FOD analog ping phase on the TPT_MPP coil.
                        // The operator is then asked to place the APR_15mm coil and to move the
                        // FOD away.
                        ObjComm.startTestCase_MPP(1, ctype, MPP_TestCase_Phase.FOD_Analog_Ping, true);

                        ObjComm.Pol_UserInteractions(TestAction.ManuallyPlaceCoil, CoilType.APR_15mm, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.MoveFODAwayFromCoil, ctype);

                        // This wait passes an empty status message list, while the WPC branch
                        // passes the scan-complete element from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, ctype));

                        #endregion
                    }
                    else
                    {

                        #region WPC flow
                        // The APR_5mm coil is selected before the test case starts in the power
                        // transfer section. The wait below uses the tester's five-minute timing
                        // parameter instead of a literal.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APR_5mm);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.APR_5mm, SectionID._4_1_PT_Power_Transfer);
                        ObjComm.Pol_UserInteractions(TestAction.ManuallyPlaceCoil, CoilType.APR_15mm, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.MoveFODAwayFromCoil, CoilType.APR_5mm, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, CoilType.APR_5mm));
                        #endregion

                    }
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
                    // An aborted capture is relabelled NotImplemented and no sub-tests are
                    // evaluated.
                    if (QTRrslts.TestResult == TestResult.Aborted)
                        QTRrslts.TestResult = TestResult.NotImplemented;

                    else
                        ValidateSubTest1(QTRrslts, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }



            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure inside validation leaves
                // whatever sub-results were already added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Builds up to three numbered sub-results, and only the ones actually reached are added to
        /// testobj. For example, if the phase lookup returns null, only sub-result 1 (INCOMPLETE)
        /// is added.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult Test_PowertransferPhase = new QITestResult("TD 9_2_1_SFX : Validate Power transfer phase", 1);
            QITestResult Test_Flow1 = new QITestResult("TD 9_2_1_SFX : Validate Simple-flow", 2);
            QITestResult Test_Flow2 = new QITestResult("TD 9_2_1_SFX : Validate Challenge_Auth Signature", 3);
            try
            {
                AuthenticationHelper objAuthHelper = new AuthenticationHelper();
                // The phase that must have been reached depends on the mode: NegoAndCntrct for WPC
                // and CPMD_Calibration for MPP.
                Phase_Type NegoCntrctPhaseType = Phase_Type.NegoAndCntrct;
                if (FWAppObj.FWHost.AppMode == AppModule.MPPQI)
                    NegoCntrctPhaseType = Phase_Type.CPMD_Calibration;
                var obj = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, NegoCntrctPhaseType);


                if (obj != null)
                {
                    // Request lookups pass true as the last argument and response lookups pass
                    // false. All of them record into Test_Flow1, and a missing request skips the
                    // check of its response.
                    var certificateReqMsg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetCertificateMsgs, 0, true);
                    if (certificateReqMsg != null)
                    {
                        this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CertificateResponseMsg, 0, false);

                        var challngReqMsg = this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GetChallengeMsgs, 0, true);
                        if (challngReqMsg != null)
                            this.ObjComm.objhelper.ValidateAuthExpectedMsgs(Test_Flow1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.ChallengeResponseMsg, 0, false);

                        // The Challenge_Auth check is reached only when the certificate request
                        // was found; otherwise Test_Flow2 is never added. Find returns the first
                        // Challenge_Auth packet among the helper's assertion messages.
                        var challngAuthMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);
                        if (challngAuthMsg != null)
                        {

                            // Only Auth_Status.Valid passes, and any other status fails. The
                            // description reports the status either way, and the timing comes from
                            // that packet's start and stop times.
                            if (challngAuthMsg.AuthStat == Auth_Status.Valid)
                                Test_Flow2.UpdateTestResult(TestResult.PASS);
                            else
                                Test_Flow2.UpdateTestResult(TestResult.FAIL);
                            Test_Flow2.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", challngAuthMsg.AuthStat));
                            ModuleHelperTPR.Map_TestResult_Timing(Test_Flow2, challngAuthMsg.dStartTime, challngAuthMsg.dStopTime);
                            testobj.AddTest(Test_Flow2);

                        }
                        else
                        {

                            Test_Flow2.UpdateTestResult(TestResult.FAIL);
                            Test_Flow2.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(Test_Flow2);
                        }
                    }




                    // Runs over the whole AuthMsgList after the checks. Test_Flow1 is added last,
                    // after Test_Flow2, whenever the phase was reached.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateSubTest1()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Supplies the WPC wait with a single expected element for the scan-complete command,
        /// carrying the text shown while communication with the unit is or is not yet established.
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

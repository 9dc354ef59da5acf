/*
 * Runs an authentication test in which the tester sets slot mask 15 (0xF), then checks that the
 * transmitter's returned mask equals its populated mask. ExecuteTestcase takes authentication
 * support from configuration or the operator. It then starts the service, enables caching, sets
 * the slot mask and drives a digital ping with a coil setup chosen by application mode. It
 * finishes by storing one validation helper built from the captured messages. ValidateTest, run
 * afterwards, passes the first helper to ValidateSubTest1. That method verifies that the Slot_Mask
 * seen in the CertificateSignature check is 15, walks the authentication flow and compares the two
 * masks from the AC5Challenge check, adding numbered sub-results to the test case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_9_3_3_TEST_PTX_APX_DIG_SRM_002 : iTestCase
    {
        #region Test Variables Section   
        /// <summary>
        /// Tester communication object obtained in the constructor through
        /// QI_TesterCommCfg.GetTesterCommCfgObject(false); every tester, service and helper call
        /// goes through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Test case record set by the caller and dereferenced without a null check, so it must be
        /// assigned before ExecuteTestcase or ValidateTest runs.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// One captured message set per executed run; only index 0 is validated, and an empty list
        /// means no capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Test Functions Section
        public TD_9_3_3_TEST_PTX_APX_DIG_SRM_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list keeps the Count check in ValidateTest valid when no
            // capture happened.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; outcomes are written to the test result or to
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSupported = false;
            //First condition to perform testcase
            isSupported = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            var userResult = System.Windows.Forms.DialogResult.None;
            // The operator is asked only when the configuration flag is false; Yes enables the
            // test for this run only.
            if (!isSupported)
            {
                userResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (userResult == System.Windows.Forms.DialogResult.Yes)
                    isSupported = true;
            }
            if (isSupported)
            {
                // The service is started and stopped around the run even when the test is not
                // selected, in which case no helper is stored.
                m_ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TPP mode uses the WPC_APX coil with the MPP start in the Digital_Ping_SRM
                    // phase; other modes select their coil and use the V_1_3 start in the power
                    // transfer section.
                    if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.TPP)
                    {
                        var CoilID = AppFrameWork.CoilType.WPC_APX;
                        //Start the MPP testCase
                        m_ObjComm.startTestCase_MPP(1, CoilID, AppFrameWork.MPP_TestCase_Phase.Digital_Ping_SRM);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The slot mask is set after caching is enabled and before the ping and
                        // start actions, so the captured exchange carries it; the value 15 must
                        // match the check in ValidateSubTest1.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Digital_Ping, AppFrameWork.CoilType.WPC);
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartTest, CoilID);
                        //waiting for valid messages by passing timeout period and number of updated message
                        m_ObjComm.waitforvalidMsgs(30, 300, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.MessageValidation, CoilID));
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.Apple, false);
                        //Start the TD
                        m_ObjComm.StartTestCase_V_1_3(1, AppFrameWork.CoilType.Apple, AppFrameWork.SectionID.Power_Transfer_Phase);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Digital_Ping, AppFrameWork.CoilType.WPC);
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartTest, AppFrameWork.CoilType.Apple);
                        //waiting for valid messages by passing timeout period and number of updated message
                        m_ObjComm.waitforvalidMsgs(30, m_ObjComm.QITimingParameters._5_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.MessageValidation, AppFrameWork.CoilType.Apple));
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);               
                    }
                }
                m_ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // With no service started and no helper stored, ValidateTest later keeps this FAIL
                // instead of writing Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            }
            return false;
        }
        /// <summary>
        /// Returns false on every path; exceptions are logged to the debug logger, not rethrown.
        /// </summary>
        public bool ValidateTest()
        {
            bool val = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult testObj = testCase.TestResultObject;
                    // A MANUAL_PASS result is reset to MANUAL without validation; anything else
                    // sends helper 0 through ValidateSubTest1.
                    if (testObj.TestResult == AppFrameWork.TestResult.MANUAL_PASS)
                        testObj.TestResult = AppFrameWork.TestResult.MANUAL;
                    else
                        ValidateSubTest1(testObj, qIvalidationhelpers[0]);
                }
                else
                    if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.FAIL)
                {
                    // Written only when nothing was captured and the result is not already FAIL.
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);
            }
            return val;
        }
        /// <summary>
        /// Creates three numbered sub-results (power transfer, authentication flow, mask
        /// comparison) and adds those that apply to testobj; the return value is false on every
        /// path.
        /// </summary>
        public bool ValidateSubTest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool istatus = false;
            #region Test Case Variable Section        
            ElteNor.AuthenticationHelper m_authhelper = new ElteNor.AuthenticationHelper();
            var m_TestResult = new QiDataResultsModel.QITestResult("TD 9_3_3 : Validate Power transfer phase", 1);
            var m_AuthResult = new QiDataResultsModel.QITestResult("TD 9_3_3 : Validate Flow with caching", 2);
            var m_DigestResult = new QiDataResultsModel.QITestResult("TD 9_3_3 : Compare Slot Returned Mask and Slot Populated Mask", 3);
            #endregion
            try
            {
                #region Protocol Validation Section
                // The expected phase matches the branch ExecuteTestcase took: MPP under TPP, SRM
                // otherwise.
                AppFrameWork.Phase_Type ptxPhase = AppFrameWork.Phase_Type.Power_transfer_SRM;
                if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.TPP)
                    ptxPhase = AppFrameWork.Phase_Type.Power_transfer_MPP;

                // When the power transfer phase is absent, only sub-result 1 is added, as Error,
                // and the authentication checks are skipped.
                var phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, ptxPhase, 0, 0);
                if (phasecontrol != null)
                {
                    #region auth-flow
                    // Every authentication check reads the stream service's AuthMsgList and
                    // records into m_AuthResult; the CertificateSignature check gates all of them.
                    var result = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.CertificateSignature);
                    if (result != null)
                    {
                        // The CertificateSignature lookup is repeated with this blank scratch
                        // result, so reaching its elements leaves m_AuthResult untouched.
                        QiDataResultsModel.QITestResult subResult = new QiDataResultsModel.QITestResult("", 2);
                        var getdigestresult = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(subResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.CertificateSignature);
                        if (getdigestresult != null)
                        {
                            var slotReturnedmask = m_ObjComm.objhelper.GetQIdecodedElement(getdigestresult.msgElements, AppFrameWork.MsgDecodedEnum.Slot_Mask);
                            // A missing Slot_Mask or any value but 15 marks m_AuthResult Error and
                            // adds it at once; it is added again after the remaining checks.
                            // Example: 7 takes this path, 15 does not.
                            if(slotReturnedmask == null || slotReturnedmask.ParamValue != 15)
                            {
                                m_AuthResult.UpdateTestResult(AppFrameWork.TestResult.Error);
                                m_AuthResult.UpdateTestDesc($"Slot Mask in GET_DIEGESTS is not set to 0xF");
                                testobj.AddTest(m_AuthResult);
                            }
                        }
                        // PowerControlHold_Off is checked only when AC7Challenge returned a
                        // result, and LowPowerMode only when LF_Msg did.
                        var challengeResult = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.AC5Challenge, 0, false);
                        var ac9result = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.AC7Challenge);
                        if (ac9result != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.PowerControlHold_Off, 0, false);
                        var ac23result = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList,
                            AppFrameWork.AuthenticationMsgType.LF_Msg);
                        if (ac23result != null)
                            m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.LowPowerMode, 0, false);

                        if (challengeResult != null)
                        {
                            #region validation of structure of Setup message elements 
                            var slotReturnedmask = m_ObjComm.objhelper.GetQIdecodedElement(challengeResult.msgElements, AppFrameWork.MsgDecodedEnum.SlotReturnedMask);
                            var slotPopulatedMask = m_ObjComm.objhelper.GetQIdecodedElement(challengeResult.msgElements, AppFrameWork.MsgDecodedEnum.SlotPopulatedMask);
                            // Both masks must decode before they are compared; when either is
                            // missing, m_DigestResult is still added, but with no verdict or
                            // timing.
                            if (slotReturnedmask != null && slotPopulatedMask != null)
                            {
                                // Example: populated 0x3 with returned 0x3 writes PASS; populated
                                // 0x3 with returned 0x1 writes FAIL and puts both values in the
                                // description.
                                if (slotReturnedmask.ParamValue == slotPopulatedMask.ParamValue)
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    m_DigestResult.UpdateTestDesc($"Observed value in Slot Returned Mask and Slot Populated Mask are equal");
                                }
                                else
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    m_DigestResult.UpdateTestDesc($"Observed value in Slot Returned Mask and Slot Populated Mask are mismatching, " +
                                        $"obtained value in Slot Populdated mask: {slotPopulatedMask.ParamValue}, obtained value in Slot Returned mask: {slotReturnedmask.ParamValue}");
                                }
                                // Timing runs from the first challenge message's start to the last
                                // one's stop; an empty QiMsgs throws here and the catch only logs
                                // it.
                                ModuleHelperTPR.Map_TestResult_Timing(m_DigestResult, new List<AppFrameWork.QIMsg>(challengeResult.QiMsgs).First().dStartTime, new List<AppFrameWork.QIMsg>(challengeResult.QiMsgs).Last().dStopTime);
                            }
                            testobj.AddTest(m_DigestResult);
                            #endregion
                        }
                    }
                    //update slot mask value in case of APX, to check further command read type
                    m_ObjComm.objhelper.UpdateSlotMaskFromDigest(m_ObjComm.m_StrmSrv.AuthMsgList);
                    #region Final results 
                    // m_AuthResult is added after all checks, so every authentication check's
                    // outcome lands in this one sub-result.
                    testobj.AddTest(m_AuthResult);
                    #endregion
                    #endregion
                    #endregion
                }
                else
                if (phasecontrol == null)
                {
                    m_TestResult.UpdateTestResult(AppFrameWork.TestResult.Error);
                    m_TestResult.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(m_TestResult);
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);
            }
            return istatus;
        }

        /// <summary>
        /// Builds the status list used by the non-TPP wait: one Online_Status element keyed on
        /// SRQEEnable with operator texts for communication received and not yet received, wrapped
        /// in a StatusMessage with count 3.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgEles = new List<StatusMessageElement>();
            StatusMessageElement onlineStatus = new StatusMessageElement(AppFrameWork.MsgType.Online_Status, false, 1,
                                                                     AppFrameWork.MsgDecodedEnum.SRQEEnable);

            onlineStatus.strReceivedExpData = "Tester established Communication with BSUT.";
            onlineStatus.strNotreceivedExpData =
                "Tester yet to establish Communication with BSUT, please adjust the coil!";

            statusMsgEles.Add(onlineStatus);

            return new StatusMessage(statusMsgEles, 3);
        }
        #endregion
    }
}

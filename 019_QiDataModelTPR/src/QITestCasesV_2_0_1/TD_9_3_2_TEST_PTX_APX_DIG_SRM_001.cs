/*
 * Runs one authentication test against a power transmitter and then grades the captured traffic.
 * ExecuteTestcase takes authentication support from the configuration flag, or from the operator
 * when the flag is off. If support is denied, it marks the test FAIL without starting the tester.
 * Otherwise it starts the service and drives a digital-ping session with caching enabled, in one
 * of two setups chosen by application mode. It then waits for messages and stores one validation
 * helper built from the updated messages. ValidateTest must run afterwards: it hands that first
 * helper to ValidateSubTest1, which checks the authentication flow and the slot masks decoded from
 * the AC5Challenge check, adding numbered sub-results to the test case result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_9_3_2_TEST_PTX_APX_DIG_SRM_001 : iTestCase
    {
        #region Test Variables Section   
        /// <summary>
        /// Tester communication object obtained in the constructor through
        /// QI_TesterCommCfg.GetTesterCommCfgObject(false); every tester, service and helper call in
        /// this class goes through it, so assigning ObjComm redirects all of them.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Test case record set by the caller; ExecuteTestcase and ValidateTest dereference it
        /// without a null check, so it must be assigned before either runs.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        /// <summary>
        /// Captured message sets, one appended per executed run; ValidateTest reads only index 0,
        /// and an empty list means nothing was captured.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Test Functions Section
        public TD_9_3_2_TEST_PTX_APX_DIG_SRM_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty rather than null so the Count check in ValidateTest works even
            // when ExecuteTestcase captured nothing.
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; the real outcome goes into testCase.TestResultObject or
        /// into qIvalidationhelpers for ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isSupported = false;
            //First condition to perform testcase
            isSupported = LordeLix.QIHelper.qIConfiguration.pRx_authSupport;
            var userResult = System.Windows.Forms.DialogResult.None;
            // The operator is asked only when the configuration flag is false, and answering Yes
            // enables the test for this run only.
            if (!isSupported)
            {
                userResult = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (userResult == System.Windows.Forms.DialogResult.Yes)
                    isSupported = true;
            }
            if (isSupported)
            {
                // Start_Service and Stop_Service bracket the run with the test id; they also run
                // when the test is not selected, in which case nothing is captured and the helper
                // list stays empty.
                m_ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TPP mode drives the WPC_APX coil through the MPP start routine in the
                    // Digital_Ping_SRM phase; any other mode selects its coil and uses the V_1_3
                    // start in the power transfer section.
                    if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.TPP)
                    {
                        var CoilID = AppFrameWork.CoilType.WPC_APX;
                        //Start the MPP testCase
                        m_ObjComm.startTestCase_MPP(1, CoilID, AppFrameWork.MPP_TestCase_Phase.Digital_Ping_SRM);
                        // Caching is enabled before the ping and start actions and disabled only
                        // after the messages are collected, so the whole captured exchange runs
                        // with caching on.
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The digital ping request always uses the plain WPC coil type, while
                        // StartTest uses the coil chosen for the branch.
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.Digital_Ping, AppFrameWork.CoilType.WPC);
                        m_ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.StartTest, CoilID);
                        //waiting for valid messages by passing timeout period and number of updated message
                        m_ObjComm.waitforvalidMsgs(30, 300, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Only one helper is added per run, tagged as message validation with the
                        // coil that was used.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.MessageValidation, CoilID));
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(AppFrameWork.CoilType.Apple, false);
                        //Start the TD
                        m_ObjComm.StartTestCase_V_1_3(1, AppFrameWork.CoilType.Apple, AppFrameWork.SectionID.Power_Transfer_Phase);
                        m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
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
                // The FAIL set here starts no service and adds no helper, so ValidateTest later
                // finds an empty list and, because the result is already FAIL, leaves it
                // unchanged.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            }
            return false;
        }
        /// <summary>
        /// Returns false on every path and logs, rather than rethrows, any exception.
        /// </summary>
        public bool ValidateTest()
        {
            bool val = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult testObj = testCase.TestResultObject;
                    // A result already set to MANUAL_PASS is reset to MANUAL instead of being
                    // validated; any other result sends helper 0 through ValidateSubTest1.
                    if (testObj.TestResult == AppFrameWork.TestResult.MANUAL_PASS)
                        testObj.TestResult = AppFrameWork.TestResult.MANUAL;
                    else
                        ValidateSubTest1(testObj, qIvalidationhelpers[0]);
                }
                else
                    if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.FAIL)
                {
                    // Error is written only when nothing was captured and no earlier FAIL exists,
                    // so the unsupported-authentication FAIL from ExecuteTestcase survives.
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);
            }
            return val;
        }
        /// <summary>
        /// Creates three numbered sub-results (power transfer, authentication flow, slot mask) and
        /// attaches those that apply to testobj; the boolean return is false on every path.
        /// </summary>
        public bool ValidateSubTest1(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool istatus = false;
            #region Test Case Variable Section        
            ElteNor.AuthenticationHelper m_authhelper = new ElteNor.AuthenticationHelper();
            var m_TestResult = new QiDataResultsModel.QITestResult("TD 9_3_2 : Validate Power transfer phase", 1);
            var m_AuthResult = new QiDataResultsModel.QITestResult("TD 9_3_2 : Validate Flow with caching", 2);
            var m_DigestResult = new QiDataResultsModel.QITestResult("TD 9_3_2 : Validate Slot Returned Mask", 3);
            #endregion
            try
            {
                #region Protocol Validation Section
                // The expected phase follows the app mode, matching the branch ExecuteTestcase
                // ran: SRM by default, MPP under TPP.
                AppFrameWork.Phase_Type ptxPhase = AppFrameWork.Phase_Type.Power_transfer_SRM;
                if (AppFrameWork.FWAppObj.FWHost.AppMode == AppFrameWork.AppModule.TPP)
                    ptxPhase = AppFrameWork.Phase_Type.Power_transfer_MPP;

                // A null phase means the power transfer phase was not found in the capture; only
                // then is sub-result 1 added, as Error, and every authentication check is skipped.
                var phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, ptxPhase, 0, 0);
                if (phasecontrol != null)
                {
                    #region auth-flow
                    // All authentication checks read the stream service's AuthMsgList, not the
                    // helper's phase messages, and record into the one m_AuthResult; the
                    // CertificateSignature check gates the rest.
                    var result = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.CertificateSignature);
                    if (result != null)
                    {
                        var challengeResult = m_ObjComm.objhelper.ValidateAuthExpectedMsgs(m_AuthResult, m_ObjComm.m_StrmSrv.AuthMsgList, AppFrameWork.AuthenticationMsgType.AC5Challenge, 0, false);
                        // PowerControlHold_Off is checked only when the AC7Challenge check
                        // returned a result, and LowPowerMode only when the LF_Msg check did.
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
                            // Both masks are decoded from the elements returned by the
                            // AC5Challenge check; a mask that does not decode skips its own check
                            // instead of failing it.
                            var slotReturnedmask = m_ObjComm.objhelper.GetQIdecodedElement(challengeResult.msgElements, AppFrameWork.MsgDecodedEnum.SlotReturnedMask);
                            var slotPopulatedMask = m_ObjComm.objhelper.GetQIdecodedElement(challengeResult.msgElements, AppFrameWork.MsgDecodedEnum.SlotPopulatedMask);
                            if (slotReturnedmask != null)
                            {
                                // Example: a returned mask of 1 writes PASS; 0 or 3 writes FAIL.
                                if (slotReturnedmask.ParamValue == 1)
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    m_DigestResult.UpdateTestDesc($"Slot Returned Mask in DIGESTS message is updated as 1");
                                }
                                else
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    m_DigestResult.UpdateTestDesc($"Slot Returned Mask in DIGESTS message is not updated as 1");
                                }
                            }
                            // This check runs after the returned mask check. A FAIL set there
                            // stays, because UpdateTestResult keeps FAIL, and each check adds its
                            // own line to the description.
                            if (slotPopulatedMask != null)
                            {
                                //checking bit 0 value is 1
                                if ((slotPopulatedMask.ParamValue & 0x01) == 0x01)
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.PASS);
                                    m_DigestResult.UpdateTestDesc($"Slot Populated Mask[Bit-4] in DIGESTS message is updated as 1");
                                }
                                else
                                {
                                    m_DigestResult.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                                    m_DigestResult.UpdateTestDesc($"Slot Populated Mask[Bit-4] in DIGESTS message is not updated as 1");
                                }
                            }
                            // The sub-result's timing spans from the first challenge message's
                            // start time to the last one's stop time; an empty QiMsgs throws here,
                            // and the catch then logs it with neither the digest nor the auth
                            // result added.
                            ModuleHelperTPR.Map_TestResult_Timing(m_DigestResult, new List<AppFrameWork.QIMsg>(challengeResult.QiMsgs).First().dStartTime, new List<AppFrameWork.QIMsg>(challengeResult.QiMsgs).Last().dStopTime);
                            // The slot mask sub-result is added unless it ended as MANUAL.
                            if (m_DigestResult.TestResult != AppFrameWork.TestResult.MANUAL)
                                testobj.AddTest(m_DigestResult);
                            #endregion
                        }
                    }
                    //update slot mask value in case of APX, to check further command read type
                    m_ObjComm.objhelper.UpdateSlotMaskFromDigest(m_ObjComm.m_StrmSrv.AuthMsgList);
                    #region Final results 
                    // m_AuthResult is added once, after all checks, so every authentication
                    // check's outcome lands in this single sub-result.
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
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, "TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);
            }
            return istatus;
        }
        /// <summary>
        /// Walks the phase messages in order, looking at digest-type, certificate and
        /// authentication COM messages. It returns the first of them whose elements decode a
        /// Slot_Mask; matches without one are passed over. It returns null when none qualifies or
        /// the list is empty.
        /// </summary>
        public AppFrameWork.QIMsg GetDiegestMessageFromList(AppFrameWork.QIPhaseControl qIPhase)
        {
            AppFrameWork.QIMsg digestMsg = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                if (qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.GET_DIGESTS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.DIGESTS ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.MPP_GET_DIGETS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.MPP_DIGETS ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.SRMPP_GET_DIGESTS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.SRMPP_DIGEST ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.FPP_GET_DIGETS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.FPP_DIGETS ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.Java_GET_DIGESTS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.Java_DIGESTS ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.EPP_GET_DIGESTS ||
                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.EPP_DIGESTS ||

                    qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.power_transmitter_certificate ||
                    (qIPhase.qIMsgs[i].msgType == AppFrameWork.MsgType.COM && qIPhase.qIMsgs[i].msgCategory == AppFrameWork.MsgCategory.Authentication))
                {
                    digestMsg = qIPhase.qIMsgs[i];
                    var listmsgele = m_ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, AppFrameWork.MsgDecodedEnum.Slot_Mask);
                    if (listmsgele != null)
                    {
                        break;
                    }
                    else
                        digestMsg = null;
                }
            }
            return digestMsg;
        }

        /// <summary>
        /// Builds the status list for the non-TPP wait: one Online_Status element keyed on
        /// SRQEEnable, carrying the operator texts for communication received and not yet received,
        /// wrapped in a StatusMessage with count 3.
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

/*
 * Runs a Qi authentication test that checks the Slot Returned Mask and Slot Populated Mask
 * reported in the DIGESTS response of a cached authentication exchange. ExecuteTestcase decides
 * whether the test applies, using the ESDF flag or a Yes/No prompt. It captures messages between
 * Start_Service and Stop_Service with caching on and stores one QIvalidationhelper; no slot mask
 * is changed before capture. ValidateTest passes the first helper to ValidateSubTest, which checks
 * the expected phase, walks the authentication message list in ObjComm.m_StrmSrv and attaches
 * sub-results to the test's result object. GetDiegestMessageFromList searches a phase for a digest
 * message that has a slot element, and AddStatusMsgs builds the waiting prompt.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// Validation depends on ExecuteTestcase having run first, since it reads only the helpers
    /// added to qIvalidationhelpers during execution.
    /// </summary>
    class TEST_PTX_APX_DIG_SRM_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Decides whether the test applies, then runs one capture with caching enabled and records
        /// it for validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRes = false;
            // A false ESDF flag only leads to asking the operator, so a Yes answer also makes the
            // test applicable.
            bool cond_AuthSupport = AppController.projectConfiguration.EsdfConfigurationModel
                .TryExtractEsdfValue<bool>(ESDFElement.BSUT_Qi_handling_authentication_as_master, null);

            System.Windows.Forms.DialogResult eRes = System.Windows.Forms.DialogResult.None;
            if (!cond_AuthSupport)
            {
                eRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk,
                            System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (eRes == System.Windows.Forms.DialogResult.Yes)
                    cond_AuthSupport = true;
            }
            // Without confirmed support, the test is marked FAIL and no tester service is started.
            // ValidateTest then leaves that FAIL in place.
            if (cond_AuthSupport)
            {
                // Stop_Service is reached whether or not the test is selected, so the service is
                // always closed once started.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Test_Tx_Limit mode only enables caching before the reset and power transfer
                    // with the power class 4 slot coil, and calls no start-sequence method first.
                    // The other branch selects Mid_Pwr_Fod and runs StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.Test_Tx_Limit)
                    {
                        CoilType TestXlim_Coil = CoilType.PC4_Slot;//powerclass-4
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        //World-Wide Reset to establish communication
                        ObjComm.Pol_UserInteractions(TestAction.WorldWideReset, CoilType.Mid_Slot, true, true, false);
                        //In AFA user has to initiate PowerTransfer phase forcefully.
                        ObjComm.Pol_UserInteractions(TestAction.Power_transfer_Phase, TestXlim_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                        // The capture is stored as one General_TC helper tagged with the coil
                        // used. Caching is switched off only after this.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.General_TC, TestXlim_Coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Mid_Pwr_Fod, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Mid_Pwr_Fod, SectionID.PCH_req_a_Sta_and_sWPT_Samp, false, true, null, false, -1, true, 0,
                         false, false, -1, QISpecVersion.V_2_0_0);
                        //World-Wide Reset to establish communication
                        ObjComm.Pol_UserInteractions(TestAction.WorldWideReset, CoilType.Mid_Slot, true, true, false);
                        //In AFA user has to initiate PowerTransfer phase forcefully.
                        ObjComm.Pol_UserInteractions(TestAction.Power_transfer_Phase, CoilType.Mid_Pwr_Fod, true, true, false);
                        // This branch waits with the coil-placement prompt from AddStatusMsgs; the
                        // Test_Tx_Limit branch passes an empty status message instead.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.General_TC, CoilType.Mid_Pwr_Fod));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return blRes;
        }
        /// <summary>
        /// Validates only qIvalidationhelpers[0]. With nothing captured, a non-FAIL result becomes
        /// NA, and exceptions are logged rather than rethrown.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blRes = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    var testResult = testCase.TestResultObject;
                    //if Simulator mode, do not validate protocol messages.
                    if (testResult.TestResult == TestResult.Info)
                        testResult.TestResult = TestResult.Done;
                    else
                        ValidateSubTest(testResult, qIvalidationhelpers[0]);

                }
                else if(testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + e);
            }
            return blRes;
        }
        /// <summary>
        /// Checks the expected phase, then the cached flow and the two masks of the DIGESTS
        /// response, and attaches each sub-result to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blRes = false;
            AuthenticationHelper objauthhelper = new AuthenticationHelper();
            QITestResult testPwrTransPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult testCaching = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            QITestResult testSlotReturnedMask = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Slot Returned Mask", 3);

            try
            {
                // Phase_4 is expected normally and Phase_9 in Test_Tx_Limit mode. A missing phase
                // yields only the NA power-transfer sub-result.
                Phase_Type phase = Phase_Type.Phase_4;
                if (FWAppObj.FWHost.AppMode == AppModule.Test_Tx_Limit)
                    phase = Phase_Type.Phase_9;
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase, 0, 0, MsgType.Unknown);
                if (qIPhase != null)
                {
                    // Everything in this block depends on a CHALLENGE_AUTH_RESP being present in
                    // AuthMsgList.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH_RESP, 0, true) != null)
                    {
                        //-----Caching-1.Starts-----
                        var get_DigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, false);
                        // CERTIFICATE and CTL responses are looked up only when their requests,
                        // GET_CERTIFICATE and SET_CERTIFICATE_CTL, were found. GET_DIGESTS is
                        // looked up regardless.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.SET_CERTIFICATE_CTL, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CTL, 0, false);
                        //-----Caching-1.Ends-----
                        if (get_DigestMsg != null)
                        {
                            //Validate Slot Returned Mask
                            var SlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(get_DigestMsg.msgElements, MsgDecodedEnum.AUTHENTICATION_SLOT_RETURN_MASK);
                            var SlotPopulatedMask = ObjComm.objhelper.GetQIdecodedElement(get_DigestMsg.msgElements, MsgDecodedEnum.AUTHENTICATION_SLOT_POPULATED_MASK);
                            // A missing returned mask gives no verdict from this check. Only a
                            // value of exactly 1 passes, so a mask of 3 with two slots fails.
                            if (SlotReturnedMask != null)
                            {
                                if (SlotReturnedMask.ParamValue == 1)
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.PASS);
                                    testSlotReturnedMask.UpdateTestDesc("Slot Returned Mask in DIGESTS message is updated as 1", -1);
                                }
                                else
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.FAIL);
                                    testSlotReturnedMask.UpdateTestDesc("Slot Returned Mask in DIGESTS message is not updated as 1", -1);
                                }
                            }
                            // This check writes to the same testSlotReturnedMask and runs second.
                            // It tests only bit 0 through ParamValue & 0x01, so 0x11 passes and
                            // 0x10 fails.
                            if (SlotPopulatedMask != null)
                            {
                                if ((SlotPopulatedMask.ParamValue & 0x01) == 1)
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.PASS);
                                    testSlotReturnedMask.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is updated as 1", -1);
                                }
                                else
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.FAIL);
                                    testSlotReturnedMask.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is not updated as 1", -1);
                                }
                            }
                            // The sub-result is timed from the first message start to the last
                            // message stop of the DIGESTS exchange. An empty QiMsgs makes First
                            // throw, which the catch logs.
                            ModuleHelperTPR.Map_TestResult_Timing(testSlotReturnedMask, get_DigestMsg.QiMsgs.First().dStartTime, get_DigestMsg.QiMsgs.Last().dStopTime);
                            // The sub-result is attached only once its TestResult no longer reads
                            // Done.
                            if (testSlotReturnedMask.TestResult != TestResult.Done)
                                testobj.AddTest(testSlotReturnedMask, true);
                        }
                    }
                    // UpdateSlotMaskFromDigest runs whenever the phase was found, even without a
                    // CHALLENGE_AUTH_RESP, and testCaching is attached in both cases.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(testCaching, true);
                }
                else
                {
                    testPwrTransPhase.UpdateTestResult(TestResult.NA);
                    testPwrTransPhase.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.", -1);
                    testobj.AddTest(testPwrTransPhase, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + e);
            }
            return blRes;
        }
        /// <summary>
        /// Scans qIPhase.qIMsgs in order and returns the first message that has a decoded
        /// CCH_MSG_DM_SLOT element and is CCH_DIGEST1 to CCH_DIGEST13, or CCH_DIGEST14 in the
        /// CCH_MSG category. It returns null if no message qualifies, and throws if qIPhase is
        /// null.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg QImsg = null;
            for (int msgCount = 0; msgCount < qIPhase.qIMsgs.Count; msgCount++)
            {
                // By operator precedence, the msgCategory test binds only to CCH_DIGEST14. Digest
                // types 1 to 13 match in any category.
                if (qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST1 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST2 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST3 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST4 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST5 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST6 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST7 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST8 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST9 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST10 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST11 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST12 ||
                    qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST13 ||
                    (qIPhase.qIMsgs[msgCount].msgType == MsgType.CCH_DIGEST14 && qIPhase.qIMsgs[msgCount].msgCategory == MsgCategory.CCH_MSG))
                {
                    QImsg = qIPhase.qIMsgs[msgCount];
                    // A matching type is not enough on its own: the message also needs a decoded
                    // slot element before the loop stops.
                    var CCHslot = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[msgCount].iMsgElements, MsgDecodedEnum.CCH_MSG_DM_SLOT);
                    if (CCHslot != null)
                    {
                        break;
                    }
                    // Resetting to null keeps a digest without a slot element from being returned
                    // when the loop ends without a full match.
                    QImsg = null;
                }
            }
            return QImsg;
        }
        /// <summary>
        /// Builds the waiting prompt: a single Test_Status element that carries the
        /// USER_PLACE_COIL_AND_PRESS_OK instruction, with texts for established and
        /// not-yet-established communication.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Test_Status, false, (uint)TEST_INSTRUCTION.USER_PLACE_COIL_AND_PRESS_OK,
                MsgDecodedEnum.TEST_STATUS_CODE);
            //strReceivedExpData is used to display successful receiving message data in StataMessage WPF.
            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            //strNotreceivedExpData is used to display not receiving message data in StataMessage WPF.
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            // The single-element list is wrapped together with the value 3 in the StatusMessage
            // handed to waitforvalidMsgs.
            StatusMessage StatusMessage = new StatusMessage(statusMessageElements, 3);
            return StatusMessage;
        }
    }
}

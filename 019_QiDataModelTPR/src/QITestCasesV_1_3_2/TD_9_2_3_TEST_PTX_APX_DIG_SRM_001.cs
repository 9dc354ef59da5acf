/*
 * Runs and judges an authentication test against a power transmitter in two calls that must come
 * in order. ExecuteTestcase first settles whether authentication is supported, from configuration
 * or by asking the operator. It then drives the tester through coil selection, caching on, the UUT
 * swap and a message wait, and stores the captured messages as one QIvalidationhelper.
 * ValidateTest reads that stored entry and hands it to ValidateSubTest1. ValidateSubTest1 checks
 * the authentication flow in the stream service's AuthMsgList and adds sub-results to the test's
 * result object. State between the two calls lives in the qIvalidationhelpers list and in the
 * tester communication object fetched in the constructor.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// One instance carries the captured messages from execution to validation, so both iTestCase
    /// calls must be made on the same object.
    /// </summary>
    class TD_9_2_3_TEST_PTX_APX_DIG_SRM_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm =null;
        private TestCaseDetails testObj =null;

        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }

        /// <summary>
        /// ExecuteTestcase appends one entry per selected run; ValidateTest reads only index 0 and
        /// treats an empty list as a failed capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_9_2_3_TEST_PTX_APX_DIG_SRM_001()
        {
            // The communication object comes from a factory method rather than being built here,
            // and every tester call below goes through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool aRetVal = false;
            // The configuration flag is checked first, and the operator is asked only when it is
            // false. A Yes answer changes only this local copy, so it holds for this run and
            // leaves the configuration unchanged.
            bool CheckifAuthSupported =QIHelper.qIConfiguration.pRx_authSupport;

            DialogResult sleeping = DialogResult.None;
            if(!CheckifAuthSupported)
            {
                sleeping = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?");
                if (sleeping == DialogResult.Yes)
                    CheckifAuthSupported = true;
            }

            if (CheckifAuthSupported)
            {
                // Start_Service and Stop_Service bracket the run with the test id, and
                // Stop_Service is reached even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                // An unselected test skips every hardware step and leaves qIvalidationhelpers
                // empty, so ValidateTest later reports NotTested unless the result is already
                // FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.APPLE_GRL_APX_UUT, false);
                    ObjComm.StartTestCase_V_1_3(1, CoilType.APPLE_GRL_APX_UUT, SectionID.A11, false, true);
                    // Caching is switched on before the UUT swap so that the exchange which
                    // follows is captured with caching active. It is switched off again once the
                    // messages are stored.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    ObjComm.Pol_UserInteractions(TestAction.RemoveUUT, CoilType.APEPP_COIL_A1);
                    ObjComm.Pol_UserInteractions(TestAction.PlaceUUT, CoilType.APPLE_GRL_APX_UUT);
                    // Waits against the expectations built by AddStatusMsgs, passing 30 and the
                    // five-minute delay as given; the messages are stored after this call whatever
                    // its outcome.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Messages are taken through Getupdatedmsgs with no compliance subtest, and
                    // this entry is the one ValidateTest later checks.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.APPLE_GRL_APX_UUT));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without authentication support the test is marked FAIL here and nothing is
                // captured. ValidateTest then finds an empty list and leaves the FAIL in place.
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
                // A non-empty list means execution captured messages. A MANUAL result becomes
                // SKIPPED instead of being validated.
                if(qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResult = testCase.TestResultObject;
                    if (testResult.TestResult == TestResult.MANUAL)
                        testResult.TestResult = TestResult.SKIPPED;
                    else
                        ValidateSubTest1(testResult, qIvalidationhelpers[0]);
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
                // Exceptions are logged and not rethrown, so validation errors never reach the
                // caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_2_3_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);
            }
            return aRetVal;
        }

        /// <summary>
        /// Builds three sub-results numbered 1 to 3 but adds only those that apply. PwrTransfer is
        /// added when the power-transfer phase is missing. Otherwise FLowWithCachingResult is
        /// always added, and SlotReturnedMaskResult is added when a Ping response was found.
        /// </summary>
        public bool ValidateSubTest1(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool Aretval = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult PwrTransfer = new QITestResult("TD 9_2_3 : Validate Power transfer phase", 1);

            QITestResult FLowWithCachingResult = new QITestResult("TD 9_2_3 : Validate Flow with caching", 2);
            QITestResult SlotReturnedMaskResult = new QITestResult("TD 9_2_3 : Validate Slot Returned Mask", 3);
            QIPhaseControl qIPhase_PowerTransfer = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (qIPhase_PowerTransfer != null)
            {
                // Auth_Req must be present before the rest of the flow is examined. Each lookup is
                // given FLowWithCachingResult to report into and returns the matching message or
                // null.
                if (
                 ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Auth_Req, 0, true) != null)
                {
                    // The Ping response found here is the message whose decoded elements are
                    // checked below. It is looked up before the Ping_Req check, so a missing
                    // Ping_Req does not block the mask checks.
                    AuthMsg DigestAuthMsgTo_PowerTransfer = ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Ping_Res, 0, false);
                    // Certificate_Res is examined only after a Ping_Req is found, and
                    // Challenge_Auth_Res only after a Challenge_Req.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Ping_Req, 0, true) != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Certificate_Res, 0, false);
                    }

                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Req, 0, true) != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(FLowWithCachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_Auth_Res, 0, false);
                    }
                    if (DigestAuthMsgTo_PowerTransfer != null)
                    {
                        
                        QIMsgElement DigestCapability = ObjComm.objhelper.GetQIdecodedElement(DigestAuthMsgTo_PowerTransfer.msgElements,
                            MsgDecodedEnum.DigestCapability);
                        QIMsgElement SlotPopulatedMask = ObjComm.objhelper.GetQIdecodedElement(DigestAuthMsgTo_PowerTransfer.msgElements,
                        MsgDecodedEnum.SlotPopulatedMask);
                        // Both element checks write to SlotReturnedMaskResult, DigestCapability
                        // first and SlotPopulatedMask second. For example, DigestCapability 1 with
                        // SlotPopulatedMask 6 gives Info and then FAIL, because 6 & 1 is 0.
                        if (DigestCapability != null)
                        {
                            if (DigestCapability.ParamValue == 1)
                            {
                                SlotReturnedMaskResult.UpdateTestResult(TestResult.Info);
                                SlotReturnedMaskResult.UpdateTestDesc("Slot Returned Mask in DIGESTS message is updated as 1");
                            }
                            else
                            {
                                SlotReturnedMaskResult.UpdateTestResult(TestResult.FAIL);
                                SlotReturnedMaskResult.UpdateTestDesc("Slot Returned Mask in DIGESTS message is not updated as 1");

                            }

                        }
                        if(SlotPopulatedMask!=null)
                        {
                            // Only the lowest bit is tested, so 5 passes (5 & 1 = 1) and 4 does
                            // not.
                            if((SlotPopulatedMask.ParamValue & 1)==1)
                            {
                                SlotReturnedMaskResult.UpdateTestResult(TestResult.Info);
                                SlotReturnedMaskResult.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is updated as 1");
                            }
                            else
                            {
                                SlotReturnedMaskResult.UpdateTestResult(TestResult.FAIL);
                                SlotReturnedMaskResult.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is not updated as 1");

                            }
                        }
                        // The mask result is added only when its result is something other than
                        // SKIPPED.
                        if (SlotReturnedMaskResult.TestResult != TestResult.SKIPPED)
                            testobj.AddTest(SlotReturnedMaskResult);
                    }
                }
                // Runs whether or not Auth_Req was found, and FLowWithCachingResult is added in
                // both cases.
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                testobj.AddTest(FLowWithCachingResult);
            }
            else
            {
                // A missing power-transfer phase is reported as NotTested rather than FAIL, and
                // none of the authentication checks run.
                PwrTransfer.UpdateTestResult(TestResult.NotTested);
                PwrTransfer.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(PwrTransfer);
            }

            return Aretval;
        }

        /// <summary>
        /// Scans the phase's messages in order and returns the first one of the listed types that
        /// carries a decoded DeviceConfig0 element, or null. The PRx category condition applies
        /// only to Rx_Status_short, because &amp;&amp; binds tighter than ||.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg returndigestmsg = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                if (qIPhase.qIMsgs[i].msgType == MsgType.Ping ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Ping_short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Digest ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Digest_short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.C_flow ||
                    qIPhase.qIMsgs[i].msgType == MsgType.C_flow_Short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer_short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer_long ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer_long_short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer_longest ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Power_Transfer_longest_short ||
                    qIPhase.qIMsgs[i].msgType == MsgType.Rx_Status ||
                    (qIPhase.qIMsgs[i].msgType == MsgType.Rx_Status_short &&
                    qIPhase.qIMsgs[i].msgCategory == MsgCategory.PRx))
                {
                    returndigestmsg = qIPhase.qIMsgs[i];
                    QIMsgElement deviceconfig0 = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.DeviceConfig0);
                    if (deviceconfig0 != null)
                    {
                        break;
                    }
                    // A message of a matching type without DeviceConfig0 is cleared here so the
                    // scan continues with the next message.
                    returndigestmsg = null;
                }
            }
            return returndigestmsg;
        }

        /// <summary>
        /// Expects one Auth_Msg decoded as Auth_Ping_Req; the two strings are the texts shown when
        /// it has or has not been received. The 3 and the other constructor arguments are passed as
        /// given.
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

/*
 * Runs and judges an authentication test on an MPP power transmitter, checking the slot masks in
 * its DIGESTS reply. ExecuteTestcase takes the same path as the other authentication tests here:
 * it works out whether authentication applies, captures one power transfer session and stores it
 * in qIvalidationhelpers. ValidateTest passes that capture to ValidateSubTest. ValidateSubTest
 * looks for GET_DIGESTS and DIGESTS in the streamed authentication list, then reads the Slot
 * Returned Mask and Slot Populated Mask into one shared result. That result is added only when at
 * least one mask check has given it a verdict.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static QiDataModelTPR.ModuleHelperTPR;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    /// <summary>
    /// The fields and helpers used below come from TCExecutionAbstract or from the static
    /// ModuleHelperTPR import, not from this class.
    /// </summary>
    class TEST_PTX_APX_DIG_SRM_001_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Empty; this test needs no setup before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always true, so the precheck never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Stays false, so the method's return value never reports success; results go through
            // the test result object and the capture list.
            bool executeExitFlag = false;
            //TEST_PTX_APX_DIG_SRM_001
            bool isAuthSupported = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TP_39_PTX_CONFIG, null);
            DialogResult userResponse = DialogResult.None;
            // If the configuration flag says no, the operator decides: Yes enables the test, and
            // No or a closed dialog leaves it disabled.
            if (!isAuthSupported)
            {
                // Pop-up
                userResponse = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?",  "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (userResponse == DialogResult.Yes)
                    isAuthSupported = true;
            }
            // Start_Service and Stop_Service bracket the run for this test id. Stop_Service runs
            // even when the case is not selected and nothing was captured.
            if (isAuthSupported)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // One coil type is shared by the phase start, the coil placement prompt and
                    // the stored capture.
                    CoilType coilType = CoilType.MPP_TX_R11D;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PTx_PwrTransferPhase);
                    //Adding Caching functionality
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    // The load is placed first and then the test coil, both inside the window
                    // where caching is switched on.
                    ObjComm.Pol_UserInteractions(TestAction.WPC_Place, CoilType.ELOAD, true);
                    ObjComm.Pol_UserInteractions(TestAction.ForeignObjectCoil_Place, coilType, true);

                    // The wait gets an empty status element list, so it does not use the Auth
                    // element from AddStatusMsgs.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // One capture per run is stored, and ValidateTest reads only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                    //enabling live communication after status message
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // When authentication is not supported the case is failed here and no capture is
                // stored. ValidateTest sees the empty list and leaves this FAIL in place.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return executeExitFlag;
        }

        public override bool ValidateTest()
        {
            // Never set to true, so ValidateTest returns false in every path.
            bool validationExitFlag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // Aborted runs become NA and no slot mask checks are made.
                    if (testobj.TestResult == TestResult.Aborted)
                        testobj.TestResult = TestResult.NA;
                    else
                        ValidateSubTest(testobj, qIvalidationhelpers[0]);

                }
                else
                {
                    // A FAIL from ExecuteTestcase survives. Any other result without a capture
                    // becomes Error, for example when the case was not selected.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so ValidateTest returns normally and the test result
                // keeps whatever was set before the exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);

            }
            return validationExitFlag;
        }



        /// <summary>
        /// test1 is added only when the power transfer phase is missing. test2 is added whenever
        /// the phase is found. validateslotMaskTest is added only after DIGESTS is found and a mask
        /// check has set its result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool validExitFlag = false;
            //TEST_PTX_APX_DIG_SRM_001
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_DIGESTS and DIGESTS", 2);
            // Both mask checks write to this one result object, so the later check decides its
            // final verdict and description.
            QITestResult validateslotMaskTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Slot Returned Mask", 3);
            try
            {

                Phase_Type phaseType = Phase_Type.Power_transfer_Phase;

                // The zeros are passed to GetExpectedQIphase as they stand. A null return means
                // the capture has no power transfer phase.
                QIPhaseControl powertransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phaseType, 0, 0);

                if (powertransferphase != null)
                {
                    // Digest messages come from ObjComm.m_StrmSrv.AuthMsgList rather than from the
                    // capture passed in. test2 receives whatever both lookups record.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, true) != null)
                    {
                        var DigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS, 0);
                        if (DigestMsg != null)
                        {
                            // Either mask may be missing from the decoded elements, so each is
                            // null-checked on its own below.
                            var auth_SlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(DigestMsg.msgElements, MsgDecodedEnum.auth_SlotReturnedMask);
                            var auth_SlotPopulatedMask = ObjComm.objhelper.GetQIdecodedElement(DigestMsg.msgElements, MsgDecodedEnum.auth_SlotPopulatedMask);
                            if (auth_SlotReturnedMask != null)
                            {
                                // The returned mask must equal 1 exactly: 0x01 passes, while 0x03
                                // fails.
                                if (auth_SlotReturnedMask.ParamValue == 1)
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.PASS);
                                    validateslotMaskTest.UpdateTestDesc("Slot Returned Mask in DIGESTS message is updated as 1");
                                }
                                else
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.FAIL);
                                    validateslotMaskTest.UpdateTestDesc("Slot Returned Mask in DIGESTS message is not updated as 1");
                                }
                            }
                            // When both masks are present, this check runs second and overwrites
                            // the returned-mask verdict and text. A returned-mask FAIL can
                            // therefore end up as PASS.
                            if (auth_SlotPopulatedMask != null)
                            {
                                // Only bit 0 of the populated mask decides. For example, 0x0F &
                                // 0x01 = 1 passes, while 0x0E & 0x01 = 0 fails.
                                if ((auth_SlotPopulatedMask.ParamValue & 0x01) == 1)
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.PASS);
                                    validateslotMaskTest.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is updated as 1");
                                }
                                else
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.FAIL);
                                    validateslotMaskTest.UpdateTestDesc("Slot Populated Mask[Bit-4] in DIGESTS message is not updated as 1");
                                }

                            }
                            // First and Last throw when QiMsgs is null or empty. That exception
                            // lands in the catch below, so neither validateslotMaskTest nor test2
                            // is then added.
                            Map_TestResult_Timing(validateslotMaskTest, DigestMsg.QiMsgs.First().dStartTime, DigestMsg.QiMsgs.Last().dStopTime);
                            // Skipped while the result is still NA, which is the case when neither
                            // mask element was decoded.
                            if (validateslotMaskTest.TestResult != TestResult.NA)
                                testobj.AddTest(validateslotMaskTest);

                        }
                    }
                    // Runs whenever the phase was found, even if GET_DIGESTS or DIGESTS was
                    // missing.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(test2);

                }
                else
                {
                  
                    // A missing phase gives Error, and the description sends the operator back to
                    // the setup.
                    test1.UpdateTestResult(TestResult.Error);
                    
                    test1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(test1);
                }

            }
            catch (Exception ex)
            {
                // Logs and swallows any exception, so the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_2_TEST_PTX_APX_DIG_SRM_001-> ValidateTest()" + ex);

            }
            return validExitFlag;
        }

        /// <summary>
        /// Scans the phase's messages in order and returns the first one of a listed type that
        /// decodes an auth_MsgType element. It returns null when none does.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg msg = null;
            for (int Iterator = 0; Iterator < qIPhase.qIMsgs.Count; Iterator++)
            {
                // && binds tighter than ||, so only ADT_Tx must also be in the Auth category. The
                // other thirteen listed types match on type alone.
                if (qIPhase.qIMsgs[Iterator].msgType == MsgType.ACK_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ACK_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.AlertMessage_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.AlertMessage_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.EPT_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.EPT_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.NAK_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.NAK_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.Negotiable_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.Negotiable_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.None_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.None_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ADT_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ADT_Tx && qIPhase.qIMsgs[Iterator].msgCategory == MsgCategory.Auth
                    )
                {
                    msg = qIPhase.qIMsgs[Iterator];
                    // Reads the element from the candidate's iMsgElements. A null element discards
                    // the candidate and the scan continues.
                    var element = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[Iterator].iMsgElements, MsgDecodedEnum.auth_MsgType);
                    if (element != null)
                        break;
                    else
                        msg = null;
                }

            }
            return msg;
        }



        /// <summary>
        /// Returns a status expectation holding one Auth element with operator messages for when
        /// communication with the BSUT is seen and when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statusMessageList = new List<StatusMessageElement>();
            var element = new StatusMessageElement(MsgType.Auth, false, 1, MsgDecodedEnum.Status);
            element.strReceivedExpData = "Tester established Communication with BSUT.";
            element.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageList.Add(element);
            return new StatusMessage(statusMessageList, 3);
        }

    }
}

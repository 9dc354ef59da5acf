/*
 * Runs a follow-on authentication test that reuses a slot mask recorded earlier in the static
 * QIHelper. Execution follows the same pattern as the companion digest test: an applicability
 * check, the authentication service, caching and the coil swap. It captures only when
 * QIHelper.IsSlotMaskUpdated is set, and writes the value GetSlotMaskOnesComplement returns for
 * iSlotMaskVal as the slot mask. Otherwise it asks the operator to run a test that produces a
 * DIGESTS response first. ValidateSubTest walks the same authentication message flow and checks
 * that the payload of the Send_Challenge message has exactly two bytes. GetDiegestMessageFromList
 * scans a phase for a digest request that carries a write mask.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_DIG_SRM_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty override: no setup is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always returns true, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            // StopResult is never changed, so ExecuteTestcase returns false on every path.
            bool StopResult = false;

            // Check here if Authentication is supported by PTX
            var bAuthenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel
                .TryExtractEsdfValue<bool>(ESDFElement.Base_AuthenticationDuration);
            // As in the companion test, only a Yes answer turns support on when the configuration
            // value is false.
            DialogResult result = DialogResult.None;
            if (!bAuthenticationSupported)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                if (result == DialogResult.Yes)
                    bAuthenticationSupported = true;
            }
            if (bAuthenticationSupported)
            {
                // All tester traffic sits between Start_Service and Stop_Service for the
                // authentication service.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)QI_CommandIDService.AUTHENTICATION_SERVICE);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // With no recorded mask nothing is captured, qIvalidationhelpers stays empty,
                    // and ValidateTest reports Error because the result is not NA.
                    if (LordeLix.QIHelper.IsSlotMaskUpdated)
                    {
                        if (FWAppObj.FWHost.AppMode == AppModule.TestFramework)
                        {
                            //2.	Place the Test Tx on the Test Coil (smaller coil).
                            var newCoilDetail = CoilType.L12H_IND_80_50X50_06k;
                            //enable caching
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                            // The slot mask written here is derived from the recorded
                            // iSlotMaskVal, not the fixed 0b1111 used by the companion test.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(ObjComm.objhelper.GetSlotMaskOnesComplement(LordeLix.QIHelper.iSlotMaskVal));

                            // Same coil as newCoilDetail; the MPP test case is started with phase
                            // PHASE_SRMtoPT before the coil prompts.
                            var coilSelected = CoilType.L12H_IND_80_50X50_06k;
                            //3.	Send commands via the Communications Interface or serial port to make the Test Tx transition to Power Transfer state.
                            ObjComm.startTestCase_MPP(1, coilSelected, MPP_TestCase_Phase.PHASE_SRMtoPT, true, true, null, 0, 0, false, true, -1);
                            ObjComm.Pol_UserInteractions(TestAction.coilremove, CoilType.H1_IND_50_115x65_1k8, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.coiladd, CoilType.L12H_IND_80_50X50_06k, true, true, false);
                            //4.	Tester shall record all the messages exchanged between PTx and Tester, including the Authentication Messages.

                            ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                            // The capture is stored as subtest A; ValidateTest reads only the
                            // first helper.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, newCoilDetail));
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        }
                        else
                        {
                            //2.	Place the Test Tx on the Test Coil (smaller coil).
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TestPTx1_IND_50_65_12v, false);
                            //enable caching
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                            // Caching is enabled before the derived mask is written, in the same
                            // order as the TestFramework branch.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(ObjComm.objhelper.GetSlotMaskOnesComplement(LordeLix.QIHelper.iSlotMaskVal));

                            //3.	Send commands via the Communications Interface or serial port to make the Test Tx transition to Power Transfer state.
                            ObjComm.StartTestCase_V_1_3(1, CoilType.TestPTx1_IND_50_65_12v, SectionID.SECTSRM);
                            ObjComm.Pol_UserInteractions(TestAction.coilremove, CoilType.H1_IND_50_115x65_1k8, true, true, false);
                            ObjComm.Pol_UserInteractions(TestAction.coiladd, CoilType.TestPTx1_IND_50_65_12v, true, true, false);
                            //4.	Tester shall record all the messages exchanged between PTx and Tester, including the Authentication Messages.

                            ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // The wait allows up to five minutes for the data link status built by
                            // AddStatusMsgs.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.TestPTx1_IND_50_65_12v));
                            // Caching is enabled only for the span of the capture.
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        }
                    }
                    else
                    {
                        // Shows a message only; no test result is set here, so the empty capture
                        // list decides the outcome in ValidateTest.
                        FWAppObj.FWHost.ShowMessage($"Slot Mask was not recorded, Please run any other test case which gives DIGEST response to record slot mask[Eg:9.3.3] then execute TD 9.3.4 test case", null,  MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                    }
                }

                // Reached whether or not a capture happened, so the service is always stopped once
                // it has been started.
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // This NA result is what ValidateTest checks so that it does not overwrite it with
                // Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);

            }

            return StopResult;
        }

        public override bool ValidateTest()
        {
            bool StopResult = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    var TestObj = testCase.TestResultObject;
                    // A NotSelected test becomes NOT_EXECUTED instead of being judged.
                    if (TestObj.TestResult == TestResult.NotSelected)
                        TestObj.TestResult = TestResult.NOT_EXECUTED;
                    else
                        ValidateSubTest(TestObj, qIvalidationhelpers[0]);
                    
                }
                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    // No capture and no NA result is reported as a setup error.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; any results already set stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }


            return StopResult;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            // status is never changed, so ValidateSubTest always returns false.
            bool status = false;
            AuthenticationHelper _authhelper = new AuthenticationHelper();
            // A is added only when the phase is missing, B collects the flow and C holds the byte
            // count check.
            QITestResult PTxPhaseValidation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", Convert.ToInt32(ComplianceSubtestEnum.A));
            QITestResult flowvalidation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", Convert.ToInt32(ComplianceSubtestEnum.B));
            QITestResult digestbytevalidate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Digest Byte Count", Convert.ToInt32(ComplianceSubtestEnum.C));
            
            try
            {
                // TestFramework captures label the power transfer stage as ActivePhase, so the
                // phase looked up depends on the mode.
                Phase_Type PowerTransferphaseType = Phase_Type.Power_transfer_Phase;
                if (FWAppObj.FWHost.AppMode == AppModule.TestFramework)
                    PowerTransferphaseType = Phase_Type.ActivePhase;
                var _QIPowerTransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, PowerTransferphaseType);
                if (_QIPowerTransferphase != null)
                {
                    // Finding GET_DIGESTS gates every later flow check; without it only
                    // flowvalidation is added, at the end.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS) != null)
                    {

                        // _obtaineddigestmsg holds the message returned for Send_Challenge; its
                        // payload is what gets counted below.
                        var _obtaineddigestmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Send_Challenge);

                        // Challenge_response is checked only when VERIFY_RESPONSE was found, and
                        // Get_Result only after Result.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.VERIFY_RESPONSE) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_response);


                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Result) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Result);

                        if (_obtaineddigestmsg != null)
                        {
                            var payloadcount = _obtaineddigestmsg.Payload.Count;
                            // Exactly two payload bytes pass; any other count, for example 3,
                            // gives NA with the text "DIGESTS response is having 3 Bytes", never
                            // Error.
                            if (payloadcount == 2)
                            {
                                digestbytevalidate.UpdateTestResult(TestResult.PASS);
                                digestbytevalidate.UpdateTestDesc("DIGESTS response is having 2 Bytes");
                            }
                            else
                            {
                                digestbytevalidate.UpdateTestResult(TestResult.NA);
                                digestbytevalidate.UpdateTestDesc($"DIGESTS response is having {payloadcount} Bytes");
                            }
                            // The timing spans the first message's start to the last message's
                            // stop; an empty QiMsgs would make First throw, which the catch below
                            // logs.
                            ModuleHelperTPR.Map_TestResult_Timing(digestbytevalidate, _obtaineddigestmsg.QiMsgs.First().dStartTime, _obtaineddigestmsg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(digestbytevalidate, true);
                        }
                    }
                    // Added whenever the phase was found, whether or not GET_DIGESTS was present.
                    testobj.AddTest(flowvalidation, true);
                }
                else
                {
                    // A null phase means power transfer was never reached, and only subresult A
                    // with Error is added.
                    PTxPhaseValidation.UpdateTestResult(TestResult.Error);
                    PTxPhaseValidation.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(PTxPhaseValidation, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "TD_9_3_4_TEST_PTX_APX_DIG_SRM_003-> ValidateTest()" + ex);
            }

            return status;
        }
        /// <summary>
        /// Walks qIPhase.qIMsgs in order and returns the first message of a listed digest request
        /// type that also carries a DigestRequest_Write_Mask element; it returns null if there is
        /// none.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg DigestMessage = null;
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                // Because && binds tighter than ||, the ExtendedPowerProfile category condition
                // applies only to Get_MSGDigestRequest_ExtMPP_00_34; every other listed type
                // matches on type alone.
                if (qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_DIGEST_REQUEST_MPP_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_40_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSGDigestRequest_MPP_51_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSGDigest_Request_MPP_58_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_68_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_75_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_86_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_93_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_103_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_110_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_120_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_Digest_Request_MPP_127_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSG_DIGEST_REQUEST_ExtMPP_34
               || qIPhase.qIMsgs[i].msgType == MsgType.Get_MSGDigestRequest_ExtMPP_00_34 && qIPhase.qIMsgs[i].msgCategory == MsgCategory.ExtendedPowerProfile)
                {
                    DigestMessage = qIPhase.qIMsgs[i];
                    // A type match without a write mask element is reset to null and the scan
                    // continues with the next message.
                    var quiele_writemask = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[i].iMsgElements, MsgDecodedEnum.DigestRequest_Write_Mask);
                    if (quiele_writemask != null)
                    {
                        break;
                    }
                    else
                        DigestMessage = null;
                }
            }
            return DigestMessage;
        }
        /// <summary>
        /// Builds the one-element status message used for the non-TestFramework wait; it watches
        /// for DataLinkEstablishedPt and carries the operator texts for the received and
        /// not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusmessageelements = new List<StatusMessageElement>();
            StatusMessageElement _statusmessagele = new StatusMessageElement(MsgType.DataLinkEstablishedPt, false, 1, MsgDecodedEnum.DataLinkEstablishedPT);
            _statusmessagele.strReceivedExpData = "Tester established Communication with BSUT.";
            _statusmessagele.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _statusmessageelements.Add(_statusmessagele);
            var StatusMsg = new StatusMessage(_statusmessageelements, 3);
            return StatusMsg;
        }

    }
}

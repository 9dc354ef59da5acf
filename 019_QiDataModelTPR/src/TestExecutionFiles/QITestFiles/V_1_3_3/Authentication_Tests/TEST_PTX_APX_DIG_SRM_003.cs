/*
 * Runs and judges an authentication test that needs a slot mask already recorded in QIHelper.
 * ExecuteTestcase captures one power transfer session only when QIHelper.IsSlotMaskUpdated is set.
 * For that session it sets the tester slot mask to GetSlotMaskOnesComplement of
 * QIHelper.iSlotMaskVal, with caching on. ValidateTest passes the first captured helper to
 * ValidateSubTest. ValidateSubTest walks the authentication request/response pairs and passes only
 * if the DIGESTS payload is exactly 2 bytes. GetDiegestMessageFromList separately searches one
 * phase for the first digests-type message that has a decoded DigestsMode element.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    class TEST_PTX_APX_DIG_SRM_003 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false on every path. The outcome lives in testCase.TestResultObject and in the
        /// helper stored for ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool res = false;
            bool AUTHEN_ExtractEsdfvalue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AUTHEN_SUPPORTED);
            DialogResult showuserDialog = DialogResult.None;
            // A false ESDF flag is not final: the user is asked, and only a Yes answer marks
            // authentication as supported.
            if (!AUTHEN_ExtractEsdfvalue)
            {
                showuserDialog = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (showuserDialog == DialogResult.Yes)
                    AUTHEN_ExtractEsdfvalue = true;
            }
            if (AUTHEN_ExtractEsdfvalue)
            {
                ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // This test needs a mask recorded by an earlier test. Without one, only a
                    // message is shown and no helper is stored, so ValidateTest later reports
                    // Error.
                    if (QIHelper.IsSlotMaskUpdated)
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.NORMAL, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Applies the value that GetSlotMaskOnesComplement derives from the
                        // recorded QIHelper.iSlotMaskVal, instead of the fixed 15 used by the
                        // companion digest test.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(ObjComm.objhelper.GetSlotMaskOnesComplement(QIHelper.iSlotMaskVal));
                        ObjComm.StartTestCase_V_1_3(1, CoilType.NORMAL, SectionID.SEC11);
                        ObjComm.Pol_UserInteractions(TestAction.START_1, CoilType.FULLYALIGN);
                        ObjComm.Pol_UserInteractions(TestAction.EXIT_2, CoilType.NORMAL);
                        // The status from AddStatusMsgs tells the operator whether the BSUT has
                        // sent Identification during the wait.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores a snapshot of the updated messages. ValidateTest reads only index
                        // 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.NORMAL));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                        FWAppObj.FWHost.ShowMessage("Slot Mask was not recorded, Please run any other test case which gives DIGEST response to record slot mask then execute 9.2.5 test case");
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // No helper is stored on this path, so ValidateTest keeps NOTSELECTED instead of
                // turning it into Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NOTSELECTED);
            }
            return res;
        }

        /// <summary>
        /// With no stored helper, the result becomes Error unless it was already NOTSELECTED. An
        /// Info result becomes INFO_SKIPPED without any sub-validation.
        /// </summary>
        public override bool ValidateTest()
        {
            bool res = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    var testresult = testCase.TestResultObject;
                    if (testresult.TestResult == TestResult.Info)
                        testresult.TestResult = TestResult.INFO_SKIPPED;
                    else
                        ValidateSubTest(testresult, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.NOTSELECTED)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the test result keeps whatever was set before the
                // throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "TD_9_2_5_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex);
            }
            return res;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult cmdPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            QITestResult cmdListPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching", 2);
            QITestResult cmdDigestCount = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Digest Byte Count", 3);
            // Without a captured power transfer phase, only cmdPT (Error) is added to testobj.
            QIPhaseControl QIPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (QIPT != null)
            {
                // Nothing below is checked unless a GET_DIGESTS message is present in the
                // authentication list.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS) != null)
                {
                    // Gets the DIGEST response. CHALLENGE_RESPONSE and CERTIFICATE are only looked
                    // up when their requests are present.
                    AuthMsg DIGEST = ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGEST, 0, false);
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE) != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_RESPONSE, 0, false);
                    }
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE) != null)
                    {
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);
                    }
                    if (DIGEST != null)
                    {
                        int iDigestsDataLen = DIGEST.Payload.Count;
                        // Passes only at exactly 2 bytes. This is the count the companion digest
                        // test's formula gives when no slot bit is set: 0 × 32 + 2.
                        if (iDigestsDataLen == 2)
                        {
                            cmdDigestCount.UpdateTestResult(TestResult.PASS);
                            cmdDigestCount.UpdateTestDesc("DIGESTS response is having 2 Bytes");
                            testobj.AddTest(cmdDigestCount, true);
                        }
                        else
                        {
                            cmdDigestCount.UpdateTestResult(TestResult.FAIL);
                            cmdDigestCount.UpdateTestDesc(string.Format("DIGESTS response is having {0} Bytes", iDigestsDataLen));
                            testobj.AddTest(cmdDigestCount, true);
                        }
                    }
                }
                // cmdListPT is added after every lookup above has used it. This happens whether or
                // not GET_DIGESTS was found.
                testobj.AddTest(cmdListPT, true);
            }
            else
            {
                cmdPT.UpdateTestResult(TestResult.Error);
                cmdPT.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(cmdPT, true);
            };
            return res;
        }
        /// <summary>
        /// Scans messages in order. A message matches if it is one of the thirteen service-specific
        /// digests modes, or the relay-extension type in the Qi data class category.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg DigestReply = null;
            for (int j = 0; j < qIPhase.qIMsgs.Count; j++)
            {
                if (qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode1 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode2
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode3 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode4
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode5 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode6
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode7 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode8
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode9 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode10
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode11 || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode12
                    || qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcMode13
                    ||( qIPhase.qIMsgs[j].msgType == MsgType.DigestsSrvcSpcfcRlyExt && qIPhase.qIMsgs[j].msgCategory == MsgCategory.QiDataClass ))
                {
                    DigestReply = qIPhase.qIMsgs[j];
                    // A matching message is kept only if a DigestsMode element decodes from it.
                    // Otherwise the result is cleared and the scan goes on, so null means no match
                    // had that element.
                    QIMsgElement ModeElement = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[j].iMsgElements, MsgDecodedEnum.DigestsMode);
                    if (ModeElement != null)
                    {
                        break;
                    }
                    else
                        DigestReply = null;
                }
            }
            return DigestReply;
        }

        /// <summary>
        /// Builds the waiting-status message: a single Identification element from the BSUT, with
        /// text for both the received and the not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MessageElements = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Identification, false, (int)DataDecoding.MsgDirection.MSG_FROMBSUT, MsgDecodedEnum.Dynamic) { strReceivedExpData = "Tester established Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" };
            MessageElements.Add(element1);
            StatusMessage SMessage = new StatusMessage(MessageElements, (int)StatusMessgageType.ForQITestCase);
            return SMessage;

        }

    }
}

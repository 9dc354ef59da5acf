/*
 * Runs and judges a PTx authentication digest test. ExecuteTestcase takes authentication support
 * from the ESDF setting or from the user, then records one power transfer session with caching on
 * and slot mask 15. It stores the captured messages in qIvalidationhelpers, so it must run before
 * ValidateTest, which passes the first stored helper to ValidateSubTest. ValidateSubTest checks
 * that GET_DIGESTS carries mask 15 and walks the request/response pairs in
 * ObjComm.m_StrmSrv.AuthMsgList. It then compares the DIGESTS payload length with the number of
 * set bits in that response's Slot Returned Mask, and passes the message list to
 * ObjComm.objhelper.UpdateSlotMaskFromDigest.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    class TEST_PTX_APX_DIG_DRX_001 : TCExecutionAbstract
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
            // A false ESDF flag is not final: the user is asked, and only a Yes answer marks the
            // PTx as supporting authentication.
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
                    
                    // The order is coil, then caching on, then slot mask 15 (binary 1111), all
                    // before the test case starts. ValidateSubTest later expects this same value
                    // 15 in GET_DIGESTS.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.NORMAL, false, true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                    ObjComm.StartTestCase_V_1_3(1, CoilType.NORMAL, SectionID.SEC11);
                    // The operator actions run in this order: start with a fully aligned coil,
                    // then exit with the normal coil.
                    ObjComm.Pol_UserInteractions(TestAction.START_1, CoilType.FULLYALIGN);
                    ObjComm.Pol_UserInteractions(TestAction.EXIT_2, CoilType.NORMAL);
                    // While it waits, it shows the status built by AddStatusMsgs, which tells the
                    // operator whether an Identification message from the BSUT has been seen.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores a snapshot of the updated messages. ValidateTest reads only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.NORMAL));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // No helper is stored on this path. ValidateTest then sees an empty list and keeps
                // NOTSELECTED instead of turning it into Error.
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

        /// <summary>
        /// Builds the sub-results that are shown and adds them to testobj. If no power transfer
        /// phase was captured, only cmdPT (Error) is added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult cmdPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            QITestResult cmdListPT = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching", 2);
            QITestResult SlotMask = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Slot Returned Mask and Digest Byte Count", 3);
            QITestResult cmdPTCacheFlow = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching sequence", 4);
            QIPhaseControl QIPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (QIPT != null)
            {
                // Nothing below is checked unless a GET_DIGESTS message is found in the
                // authentication list.
                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListPT, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS) != null)
                {
                    // Repeats the lookup with a nameless scratch record, so the outcome of this
                    // second call is not written to cmdListPT. Only the returned message is used.
                    QITestResult cmdListtest = new QITestResult("",2);
                    AuthMsg DIGEST_Msg = ObjComm.objhelper.ValidateAuthExpectedMsgs(cmdListtest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS);
                    if (DIGEST_Msg != null)
                    {
                        QIMsgElement element_Mode = ObjComm.objhelper.GetQIdecodedElement(DIGEST_Msg.msgElements, MsgDecodedEnum.DigestsSlotMask);
                        // A missing slot mask element is treated the same as a value other than
                        // 15. Both mark cmdListPT as Error.
                        if (element_Mode != null? element_Mode.ParamValue != 15:true)
                        {
                            cmdListPT.UpdateTestResult(TestResult.Error);
                            cmdListPT.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF");
                            testobj.AddTest(cmdListPT, true);
                        }
                    }
                    // Gets the DIGEST response. CHALLENGE_RESPONSE and CERTIFICATE are only looked
                    // up when their requests, CHALLENGE and GET_CERTIFICATE, are present.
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
                        int nooofbits = 0;
                        QIMsgElement element_slotmask = ObjComm.objhelper.GetQIdecodedElement(DIGEST.msgElements, MsgDecodedEnum.DigestsSlotReturnedMask);
                        if (element_slotmask != null)
                        {
                            nooofbits = element_slotmask.ParamValue;
                            if (nooofbits == 0)
                            {
                                SlotMask.UpdateTestResult(TestResult.FAIL);
                                SlotMask.UpdateTestDesc("Slot Returned Mask in DIGESTS is not set to ONE");
                                testobj.AddTest(SlotMask, true);
                            }
                            else
                            {
                                // Counts the set bits of the mask. For example, 0x5 becomes "101",
                                // which has 2 ones.
                                var binary = Convert.ToString(nooofbits, 2);
                                if(binary != "")
                                    nooofbits = binary.ToCharArray().Count(x => x == '1');
                            }
                        }
                        else
                        {
                            SlotMask.UpdateTestResult(TestResult.FAIL);
                            SlotMask.UpdateTestDesc("Slot Returned Mask is not found in DIGESTS response");
                            testobj.AddTest(SlotMask, true);
                        }                       
                        if (element_slotmask != null? element_slotmask.ParamValue > 0:false)
                        {
                            // Expected payload length is ones × 32 + 2. For example, 2 set bits
                            // give 66 bytes and mask 0xF (4 bits) gives 130.
                            nooofbits = (nooofbits * 32) + 2;
                            if (nooofbits == iDigestsDataLen)
                            {
                                SlotMask.UpdateTestResult(TestResult.PASS);
                                SlotMask.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is matching with Slot Returned Mask [{1}]", iDigestsDataLen, nooofbits));
                                testobj.AddTest(SlotMask, true);
                            }
                            else
                            {
                                SlotMask.UpdateTestResult(TestResult.FAIL);
                                SlotMask.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is not matching with Slot Returned Mask [{1}]", iDigestsDataLen, nooofbits));
                                testobj.AddTest(SlotMask, true);
                            }
                        }                        
                        
                    }
                }
                // Runs whenever the power transfer phase was found, even if no GET_DIGESTS was
                // seen.
                ObjComm.objhelper.UpdateSlotMaskFromDigest( ObjComm.m_StrmSrv.AuthMsgList);
                // cmdListPT is added last, after every lookup above has used it.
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

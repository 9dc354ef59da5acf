/*
 * Runs a Qi authentication test that drives a power transmitter through a cached authentication
 * exchange and checks that the DIGESTS response is as long as its Slot Returned Mask implies.
 * ExecuteTestcase decides whether the test applies, using the ESDF flag or a Yes/No prompt. It
 * then captures messages between Start_Service and Stop_Service, with caching on and the slot mask
 * set to 15, and stores one QIvalidationhelper. ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest checks the expected phase, walks the authentication message
 * list held in ObjComm.m_StrmSrv and attaches sub-results to the test's result object.
 * AddStatusMsgs supplies the prompt shown while waiting for messages.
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
    /// ExecuteTestcase has to run before ValidateTest, because validation reads only the helpers
    /// that ExecuteTestcase adds to qIvalidationhelpers.
    /// </summary>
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
        /// Decides whether the test applies, then runs one capture on the tester and records it for
        /// later validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blRes = false;
            // The ESDF flag is read first. A false value only leads to asking the operator, so
            // either the configuration or a Yes answer makes the test applicable.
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
            // If neither source confirms support, the result is set to FAIL with an explanation
            // and no tester service is started. ValidateTest keeps this FAIL, because it
            // downgrades to NA only results that are not already FAIL.
            if (cond_AuthSupport)
            {
                // The capture is bracketed by Start_Service and Stop_Service for this test id.
                // Stop_Service is also reached when the test is not selected and nothing is
                // captured.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Test_Tx_Limit mode drives the power class 4 slot coil through the MPP start
                    // sequence and waits with an empty status message. Other modes select the
                    // Mid_Pwr_Fod coil, start the V_2_0_0 sequence and wait with the prompt from
                    // AddStatusMsgs.
                    if (FWAppObj.FWHost.AppMode == AppModule.Test_Tx_Limit)
                    {
                        CoilType TestXlim_Coil = CoilType.PC4_Slot;//powerclass-4
                        ObjComm.startTestCase_MPP(1, TestXlim_Coil, MPP_TestCase_Phase.TestXlimit_Flow, true, true);
                        // Caching is switched on before the reset and power transfer so that the
                        // exchange runs with it. It is switched off again only after the captured
                        // messages have been stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The slot mask 15 is 0xF, the value that ValidateSubTest later requires
                        // in the slot mask of the CHALLENGE_AUTH response.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                        //World-Wide Reset to establish communication
                        ObjComm.Pol_UserInteractions(TestAction.WorldWideReset, CoilType.Mid_Slot, true, true, false);
                        //In AFA user has to initiate PowerTransfer phase forcefully.
                        ObjComm.Pol_UserInteractions(TestAction.Power_transfer_Phase, TestXlim_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>()));
                        // The captured messages are wrapped in one QIvalidationhelper tagged
                        // General_TC with the coil used. ValidateTest reads only the first helper
                        // in the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.General_TC, TestXlim_Coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        // In this branch, coil selection comes before caching, the slot mask and
                        // StartTestCase_V_1_3. The Test_Tx_Limit branch instead goes straight to
                        // startTestCase_MPP.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Mid_Pwr_Fod, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15);
                        ObjComm.StartTestCase_V_1_3(1, CoilType.Mid_Pwr_Fod, SectionID.PCH_req_a_Sta_and_sWPT_Samp, false, true, null, false, -1, true, 0,
                        false, false, -1, QISpecVersion.V_2_0_0);
                        //World-Wide Reset to establish communication
                        ObjComm.Pol_UserInteractions(TestAction.WorldWideReset, CoilType.Mid_Slot, true, true, false);
                        //In AFA user has to initiate PowerTransfer phase forcefully.
                        ObjComm.Pol_UserInteractions(TestAction.Power_transfer_Phase, CoilType.Mid_Pwr_Fod, true, true, false);
                        // The five-minute delay parameter is passed together with the
                        // coil-placement prompt from AddStatusMsgs, so the operator sees whether
                        // communication has been established.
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
        /// Validates only qIvalidationhelpers[0]. When nothing was captured, a result already set
        /// to FAIL by ExecuteTestcase is left as it is and any other result becomes NA. Exceptions
        /// are written to the debug logger and not rethrown.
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + e);
            }
            return blRes;
        }
        /// <summary>
        /// Builds numbered sub-results, checks that the capture reached the expected phase, then
        /// checks the cached authentication flow and the DIGESTS length. Each sub-result is
        /// attached to testobj with AddTest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blRes = false;
            AuthenticationHelper objauthhelper = new AuthenticationHelper();
            QITestResult testPwrTransPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult testCaching = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            QITestResult testSlotReturnedMask = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Slot Returned Mask and Digest Byte Count", 3);
            QITestResult testSolutionError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching sequence", 4);

            try
            {
                // Phase_4 is expected normally and Phase_9 in Test_Tx_Limit mode. If
                // GetExpectedQIphase finds no such phase, only the power-transfer sub-result is
                // reported, as NA.
                Phase_Type phase = Phase_Type.Phase_4;
                if (FWAppObj.FWHost.AppMode == AppModule.Test_Tx_Limit)
                    phase = Phase_Type.Phase_9;
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phase, 0, 0, MsgType.Unknown);
                if (qIPhase != null)
                {
                    // The caching and digest checks run only when a CHALLENGE_AUTH_RESP is found
                    // in AuthMsgList.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH_RESP, 0, true) != null)
                    {
                        QITestResult tempRes = new QITestResult("", 2);
                        // The same message is fetched again, this time passing the scratch result
                        // tempRes instead of testCaching, so that its decoded elements can be
                        // read.
                        var challengeAuthMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(tempRes, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH_RESP, 0, true);
                        if (challengeAuthMsg != null)
                        {
                            var slotReturnedMaskChall = ObjComm.objhelper.GetQIdecodedElement(challengeAuthMsg.msgElements, MsgDecodedEnum.AUTHENTICATION_SLOT_MASK);
                            // A missing slot mask, or any value other than 0xF, marks the caching
                            // sub-result NA and attaches it to testobj here.
                            if (slotReturnedMaskChall == null || slotReturnedMaskChall.ParamValue != 0xF)
                            {
                                testCaching.UpdateTestResult(TestResult.NA);
                                testCaching.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF", -1);
                                testobj.AddTest(testCaching, true);
                            }
                        }
                        //-----Caching-1.Starts-----
                        var get_DigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, false);
                        // GET_DIGESTS is looked up unconditionally. The CERTIFICATE and CTL
                        // responses are looked up only when their requests, GET_CERTIFICATE and
                        // SET_CERTIFICATE_CTL, were found.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.SET_CERTIFICATE_CTL, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(testCaching, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CTL, 0, false);
                        //-----Caching-1.Ends-----
                        if (get_DigestMsg != null)
                        {
                            // The payload byte count of the DIGESTS message is what the length
                            // check below compares against the mask.
                            var digestPayloadCount = get_DigestMsg.Payload.Count;
                            //Validate Slot Returned Mask
                            var SlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(get_DigestMsg.msgElements, MsgDecodedEnum.AUTHENTICATION_SLOT_RETURN_MASK);
                            // slotReturnCount starts as the raw mask value and is then replaced by
                            // the number of set bits. For example, a mask of 5 gives binary 101
                            // and a count of 2.
                            int slotReturnCount = 0;
                            if (SlotReturnedMask != null)
                            {
                                slotReturnCount = SlotReturnedMask.ParamValue;
                                if (SlotReturnedMask.ParamValue == 0)
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.FAIL);
                                    testSlotReturnedMask.UpdateTestDesc("Slot Returned Mask in DIGESTS is not set to ONE", -1);
                                }
                                else
                                {
                                    string binarystring = Convert.ToString(slotReturnCount, 2);
                                    if (!string.IsNullOrEmpty(binarystring))
                                        slotReturnCount = binarystring.ToCharArray().Count(x => x == '1');
                                }
                            }
                            else
                            {
                                testSlotReturnedMask.UpdateTestResult(TestResult.FAIL);
                                testSlotReturnedMask.UpdateTestDesc("Slot Returned Mask is not found in DIGESTS response", -1);
                            }
                            // The length check runs only when the mask is present and positive, so
                            // a missing or zero mask leaves the sub-result at FAIL.
                            if (SlotReturnedMask != null && SlotReturnedMask.ParamValue > 0)
                            {
                                // Each returned slot adds 32 bytes, plus 2 header bytes. With 2
                                // slots set, the expected payload is 2 * 32 + 2 = 66, and any
                                // other payload count fails.
                                slotReturnCount = slotReturnCount * 32 + 2;//Extra 2 bytes for control header
                                if (slotReturnCount == digestPayloadCount)
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.PASS);
                                    testSlotReturnedMask.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is matching with Slot Returned Mask [{1}]", digestPayloadCount, slotReturnCount), -1);
                                }
                                else
                                {
                                    testSlotReturnedMask.UpdateTestResult(TestResult.FAIL);
                                    testSlotReturnedMask.UpdateTestDesc(string.Format("Number of bytes in DIGESTS response [{0}] is not matching with Slot Returned Mask [{1}]", digestPayloadCount, slotReturnCount), -1);
                                }
                            }
                            // The sub-result is timed from the start of the first message to the
                            // stop of the last message of the DIGESTS exchange. First and Last
                            // throw on an empty QiMsgs, and the catch below logs that.
                            ModuleHelperTPR.Map_TestResult_Timing(testSlotReturnedMask, get_DigestMsg.QiMsgs.First().dStartTime, get_DigestMsg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(testSlotReturnedMask, true);
                        }
                    }
                    // UpdateSlotMaskFromDigest runs whenever the phase was found, even if no
                    // CHALLENGE_AUTH_RESP was present, and testCaching is attached in either case.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(testCaching, true);
                }
                else
                {
                    testPwrTransPhase.UpdateTestResult(TestResult.NA);
                    testPwrTransPhase.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.", -1);
                    testobj.AddTest(testPwrTransPhase, true);
                }
            }
            catch (Exception e)
            {
                // Any exception in the sub-test checks ends validation at that point. Only the
                // sub-results attached before it remain on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_9_3_6_TEST_PTX_APX_DIG_DRX_001-> ValidateTest()" + e);
            }
            return blRes;
        }
        /// <summary>
        /// Builds the prompt passed to waitforvalidMsgs: one Test_Status element that carries the
        /// USER_PLACE_COIL_AND_PRESS_OK instruction, with texts for received and not-yet-received
        /// communication.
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
            // The list holds exactly one element, built above, and is wrapped together with the
            // value 3 in the returned StatusMessage.
            StatusMessage StatusMessage = new StatusMessage(statusMessageElements, 3);
            return StatusMessage;
        }
    }
}

/*
 * Runs and judges an authentication test on an MPP power transmitter that compares the Slot
 * Returned Mask with the Slot Populated Mask in its DIGESTS reply. ExecuteTestcase works out
 * whether authentication applies, sets the tester's slot mask to 15 and captures one power
 * transfer session into qIvalidationhelpers. ValidateTest sends that capture to ValidateSubTest.
 * ValidateSubTest checks that GET_DIGESTS carried slot mask 0xF, then compares the two DIGESTS
 * masks. The slot mask set during execution is the value that the GET_DIGESTS check expects.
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
    /// Uses the base class's testCase, ObjComm and qIvalidationhelpers, and Map_TestResult_Timing
    /// from the base class or the static import.
    /// </summary>
    class TEST_PTX_APX_DIG_SRM_002_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Empty; no pre-execution work for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always true, so the precheck never stops validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Never changed, so ExecuteTestcase always returns false.
            bool executeExitFlag = false;
            //TEST_PTX_APX_DIG_SRM_002
            bool isAuthSupported = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TP_39_PTX_CONFIG, null);
            DialogResult userResponse = DialogResult.None;
            // A false configuration flag can be overridden by the operator answering Yes.
            if (!isAuthSupported)
            {
                // Pop-up
                userResponse = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (userResponse == DialogResult.Yes)
                    isAuthSupported = true;
            }

            if (isAuthSupported)
            {
                // The service is started and stopped for this test id even when the case is not
                // selected. In that case no capture is stored and ValidateTest reports Error.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPP_TX_R11D;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PTx_PwrTransferPhase);
                    //Adding Caching functionality
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    // 15 is 0xF, the four low bits set. ValidateSubTest requires exactly this
                    // value in the GET_DIGESTS slot mask.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(15); //ForDigest Recieved event Support

                    // The load is placed before the test coil, and both prompts run after caching
                    // is switched on.
                    ObjComm.Pol_UserInteractions(TestAction.WPC_Place, CoilType.ELOAD, true);
                    ObjComm.Pol_UserInteractions(TestAction.ForeignObjectCoil_Place, coilType, true);

                    // Passes an empty status element list to the wait. The numeric arguments are
                    // passed as they stand.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // One capture per run, read later at index 0 only.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                    //enabling live communication after status message
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // No authentication support fails the case without capturing, and ValidateTest
                // keeps this FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return executeExitFlag;
        }

        public override bool ValidateTest()
        {
            // Never changed, so ValidateTest always returns false.
            bool validationExitFlag = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // An aborted run is reported as NA without validating.
                    if (testobj.TestResult == TestResult.Aborted)
                        testobj.TestResult = TestResult.NA;
                    else
                        ValidateSubTest(testobj, qIvalidationhelpers[0]);

                }
                else
                {
                    // Keeps a FAIL from ExecuteTestcase; any other result with no capture is
                    // turned into Error.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);

            }
            return validationExitFlag;
        }


        /// <summary>
        /// test1 appears only when the power transfer phase is missing. Otherwise test2 is added,
        /// and validateslotMaskTest is added whenever DIGESTS is found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool validExitFlag = false;
            //TEST_PTX_APX_DIG_SRM_002
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_DIGESTS and DIGESTS", 2);
            QITestResult validateslotMaskTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Compare Slot Returned Mask and Slot Populated Mask", 3);
            try
            {
                Phase_Type phaseType = Phase_Type.Power_transfer_Phase;

                // The zeros are passed as they stand; null means no power transfer phase in the
                // capture.
                QIPhaseControl powertransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phaseType, 0, 0);

                if (powertransferphase != null)
                {
                    // GET_DIGESTS is first looked up with test2, so that lookup's record lands on
                    // test2.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, true) != null)
                    {
                        // A separate result object receives whatever the repeated GET_DIGESTS
                        // lookup records. It is never added to testobj, so test2 is not touched by
                        // this second lookup.
                        QITestResult mainQiTest2 = new QITestResult("", 2);
                        var getDigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(mainQiTest2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0,true);
                        if (getDigestMsg != null)
                        {
                            var SlotMask = ObjComm.objhelper.GetQIdecodedElement(getDigestMsg.msgElements, MsgDecodedEnum.auth_SlotMask);
                            // A missing slot mask, or any value other than 0xF such as 0x7, marks
                            // test2 as Error. The DIGESTS check below still runs.
                            if (SlotMask == null || SlotMask.ParamValue != 0xF)
                            {
                                test2.UpdateTestResult(TestResult.Error);
                                test2.UpdateTestDesc("Slot Mask in GET_DIGESTS is not set to 0xF");
                                testobj.AddTest(test2);
                            }
                        }
                        var DigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS, 0);
                        if (DigestMsg != null)
                        {
                            var auth_SlotReturnedMask = ObjComm.objhelper.GetQIdecodedElement(DigestMsg.msgElements, MsgDecodedEnum.auth_SlotReturnedMask);
                            var auth_SlotPopulatedMask = ObjComm.objhelper.GetQIdecodedElement(DigestMsg.msgElements, MsgDecodedEnum.auth_SlotPopulatedMask);
                            // Needs both masks. If either is missing, validateslotMaskTest is
                            // added below with no verdict set here and no timing.
                            if (auth_SlotReturnedMask != null && auth_SlotPopulatedMask != null)
                            {
                                // A plain equality test: populated 0x3 and returned 0x3 pass,
                                // while populated 0x3 and returned 0x1 fail, and the description
                                // shows both values.
                                if (auth_SlotReturnedMask.ParamValue == auth_SlotPopulatedMask.ParamValue)
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.PASS);
                                    validateslotMaskTest.UpdateTestDesc("Observed value in Slot Returned Mask and Slot Populated Mask are equal");
                                }
                                else
                                {
                                    validateslotMaskTest.UpdateTestResult(TestResult.FAIL);
                                    validateslotMaskTest.UpdateTestDesc(string.Format("Observed value in Slot Returned Mask and Slot Populated Mask are mismatching, obtained value in Slot Populdated mask: {0}, obtained value in Slot Returned mask: {1}", auth_SlotPopulatedMask.ParamValue, auth_SlotReturnedMask.ParamValue));
                                }
                                // Throws when QiMsgs is null or empty; the catch then logs it and
                                // neither this result nor test2 is added.
                                Map_TestResult_Timing(validateslotMaskTest, DigestMsg.QiMsgs.First().dStartTime, DigestMsg.QiMsgs.Last().dStopTime);
                            }

                            testobj.AddTest(validateslotMaskTest);

                        }
                    }
                    // Runs for any run that reached the power transfer phase, whether or not the
                    // digest messages were found.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(test2);

                }
                else
                {
                    // Reported as Error, with a description asking the operator to check the setup
                    // and run again.
                    test1.UpdateTestResult(TestResult.Error);
                    test1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(test1);
                }

            }
            catch (Exception ex)
            {
                // Logs any exception, and the method continues to return false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);

            }
            return validExitFlag;
        }


        /// <summary>
        /// Builds one Auth status element with operator messages for communication with the BSUT
        /// seen or not seen, wrapped with the value 3 as it stands.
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

/*
 * Checks that when the tester's UnpopulatedSlot authentication field names an empty slot, the
 * transmitter replies to the first CHALLENGE with an ERROR whose code is 0x01. It differs from the
 * slot-2 variant only in slot choice: the default is 3, and 2 is used when the DUT is in slot 8.
 * ExecuteTestcase configures the slot and captures messages over a remove-and-place cycle, and
 * ValidateTest passes the first helper to ValidateSubTest. With all four slots populated, the test
 * is NA and isExecutionskipped preserves that result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CRT_IRE_CHA_002_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Marks an early NA exit so that ValidateTest does not replace it with Inconclusive.
        /// </summary>
        private bool isExecutionskipped = false;

        public PTX_APX_CRT_IRE_CHA_002_MPP()
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Authentication support must come from the ESDF or from the operator's Yes; otherwise the
        /// test is marked FAIL with no capture. The return value is false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            bool authenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupported, null);
            DialogResult answer = DialogResult.None;
            if (!authenticationSupported)
            {
                answer = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (answer == DialogResult.Yes)
                    authenticationSupported = true;
            }

            if (authenticationSupported)
            {
                if (testCase.TestResultObject.m_IsSelected)
                {
                    int slot = 3;
                    List<string> populatedSlots;
                    // A populated list of exactly four entries means there is no free slot, so the
                    // test is NA and returns before Start_Service.
                    if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.PopulatedSlots, out populatedSlots, null) && populatedSlots.Count == 4)
                    {
                        testCase.TestResultObject.UpdateTestDesc("Power Transmitter has all slots populated", -1);
                        testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                        isExecutionskipped = true;
                        return false;
                    }

                    // With known unpopulated slots, the helper chooses one at random from the
                    // populated list and the default 3. Without them, slot 3 is used unless the
                    // DUT is in slot 8, in which case slot 2 is used.
                    if (QIHelper.unpopulatedSlotnumbers.Count > 0)
                    {
                        slot = ObjComm.objhelper.GetRandomUnpopSlot_Auth_9_6_9(populatedSlots, slot);
                    }
                    else
                    {
                        slot = 3;
                        if (QIHelper.DUTslotNumber == 8)
                            slot = 2;
                    }

                    ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                    CoilType coilType = CoilType.MPP_TPR;
                    ObjComm.startTestCase_MPP(15, coilType, MPP_TestCase_Phase.Authentication, true, true, null, 0, 0, false, true, -1);
                    // The slot is written into the tester after startTestCase_MPP and before the
                    // coil is removed and placed.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.UnpopulatedSlot, slot);
                    if (QIHelper.QIAppmode == QIAppMode.Ethernet)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);
                    // The StatusMessage passed here is built inline, with no elements and the
                    // value 0.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return result;
        }

        /// <summary>
        /// The first captured helper is validated and its result re-applied. With no helper, a FAIL
        /// or a skipped NA is kept; anything else becomes Inconclusive.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL && !isExecutionskipped)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return result;
        }

        /// <summary>
        /// Uses only the first CHALLENGE in the unfiltered AuthMsgList and the reply
        /// GetAuthMsgResponse pairs with it. A missing CHALLENGE gives Inconclusive. A missing or
        /// non-ERROR reply gives Fail. An ERROR reply adds a second result for the error code.
        /// Exceptions are logged, and any result already added stays.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult responseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Response of CHALLENGE", 1);
            QITestResult errorCodeResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify ERROR CODE", 2);
            try
            {
                List<AuthMsg> authMessages = ObjComm.m_StrmSrv.AuthMsgList;
                AuthMsg challenge = authMessages.Find(x => x.AuthMsgType == AuthenticationMsgType.CHALLENGE);
                if (challenge != null)
                {
                    AuthMsg response = ObjComm.objhelper.GetAuthMsgResponse(authMessages, challenge);
                    if (response != null)
                    {
                        if (response.AuthMsgType == AuthenticationMsgType.ERROR)
                        {
                            responseResult.UpdateTestResult(TestResult.PASS);
                            responseResult.UpdateTestDesc("PTx initiated Error response for CHALLENGE", -1);
                            qITest.AddTest(responseResult, true);
                            errorCodeResult.UpdateTestResult(TestResult.PASS);
                            // Only an Error_Code that decodes to exactly 1 passes. The FAIL is set
                            // through the property, so the PASS description below is skipped.
                            if (ExtensionMethods.GetMsgElement(response.msgElements, MsgDecodedEnum.Error_Code).DecodedVal != 1d)
                            {
                                errorCodeResult.TestResult = TestResult.FAIL;
                                errorCodeResult.UpdateTestDesc("Error code not set to 0x01", -1);
                            }
                            if (errorCodeResult.TestResult == TestResult.PASS)
                                errorCodeResult.UpdateTestDesc("Error code set to 0x01", -1);
                            qITest.AddTest(errorCodeResult, true);
                        }
                        else
                        {
                            responseResult.UpdateTestResult(TestResult.FAIL);
                            responseResult.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                            qITest.AddTest(responseResult, true);
                        }
                    }
                    else
                    {
                        responseResult.UpdateTestResult(TestResult.FAIL);
                        responseResult.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
                        qITest.AddTest(responseResult, true);
                    }
                }
                else
                {
                    responseResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                    responseResult.UpdateTestDesc("Challenge request sequence was not found", -1);
                    qITest.AddTest(responseResult, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns a status message with no elements and the value 1. ExecuteTestcase here passes
        /// its own message with 0 instead.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            return new StatusMessage(statusElements, 1);
        }
    }
}

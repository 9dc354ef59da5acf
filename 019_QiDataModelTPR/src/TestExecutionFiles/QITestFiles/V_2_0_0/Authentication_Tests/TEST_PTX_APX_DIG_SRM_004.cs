/*
 * Checks that a power transmitter answers a GET_DIGESTS authentication request with a DIGESTS
 * reply whose payload is exactly two bytes. ExecuteTestcase decides whether the test applies,
 * using the ESDF authentication-support flag or, failing that, a Yes/No prompt. It then starts the
 * service, runs the tester with caching on along either the MPP or the mid-power coil path, and
 * stores one QIvalidationhelper built from the captured messages. ValidateTest must run
 * afterwards, because it depends on that stored helper. ValidateSubTest itself reads the
 * authentication message list from the stream service.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.Timers;
using AppFrameWork;
using System.Windows.Forms;
#endregion

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class TEST_PTX_APX_DIG_SRM_004 : TCExecutionAbstract
    {
        #region TCExecutionAbstract Members

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Changed as per new spec for 98-41726   (6-V0) //
            bool TestcaseExecutionStatus = false;
            // A false value, whatever its cause, sends the run to the operator prompt below; only
            // true skips the prompt.
            bool flag = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EPP7_AuthenticationSupport);
            DialogResult result = DialogResult.None;
            if (!flag) // if there is no ESDF Value
            {
                // Only a Yes answer makes the test applicable. Any other dialog result leaves flag
                // false, and the test is marked FAIL in the else branch.
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (result == DialogResult.Yes)
                    flag = true;
            }
            if (flag) // then it is EPP Mode
            {
                // Start_Service and Stop_Service bracket the run under this test's id.
                // Stop_Service runs even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                // When the test is not selected, no helper is added, so ValidateTest later reports
                // Error unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses the MPP mid-power coil with the MPP start routine. Other modes
                    // select the TPR mid-power coil and use the version 1.3 start routine.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_39x) // #4731 MPP
                    {
                        CoilType MPPCoil = CoilType.GRLMPPMidPowerCoil_24;
                        ObjComm.startTestCase_MPP(1, MPPCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                        // Caching is switched on before initialization and insertion and switched
                        // off after capture, so only this capture runs with it.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0x00);
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, MPPCoil, true, true);
                        // Waits with an empty status list, while the non-MPP path passes the list
                        // from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // ValidateTest checks for the helper built here, and only the first helper
                        // in the list is validated.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, MPPCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPRMidPowerCoil, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0x00);
                        ObjComm.StartTestCase_V_1_3(14, CoilType.TPRMidPowerCoil, SectionID._11, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        // This pause between initialization and forced insertion exists only on
                        // the non-MPP path.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, CoilType.TPRMidPowerCoil, true, true);
                        // Waits up to the ten-minute delay parameter, against the fixed 300 passed
                        // on the MPP path.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.TPRMidPowerCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // The result is set to FAIL here, so the no-helper branch of ValidateTest keeps it
                // instead of replacing it with Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return TestcaseExecutionStatus;
        }

        public override bool ValidateTest()
        {
            bool TestcaseStatus = false;
            if (qIvalidationhelpers.Count > 0)
            {
                //Validate CIP messgaes for the testcase
                TestcaseStatus = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-test, the test object's current result
                // is passed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                //Add an error test
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    // A FAIL recorded during execution (test not applicable) is kept. Any other
                    // result becomes Error, with a hint to check the setup.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return TestcaseStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnvalidation_rslt = false;
            // A single numbered sub-test named from the spec test id. Each branch that completes
            // writes PASS, FAIL or Error to it and adds it to qITest.
            QITestResult testobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DIGESTS response", 1);
            try
            {
                // Messages are taken from the stream service's authentication list, not from the
                // helper argument.
                var AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                // Find returns the earliest GET_DIGESTS, so when there are repeated requests only
                // the first is checked.
                AuthMsg GetDigest = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGESTS);
                if (GetDigest != null)
                {
                    // GetAuthMsgResponse looks up the reply to this request in the list. A null
                    // reply, or one that is not DIGESTS, is reported as Error rather than FAIL.
                    AuthMsg msg = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, GetDigest);
                    if ((msg != null) && (msg.AuthMsgType == AuthenticationMsgType.DIGESTS))
                    {
                        // Example: a payload with 2 entries passes; a payload with 1 or 3 entries
                        // fails.
                        if (msg.Payload.Count == 2)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("DIGESTS authentication response consists of two bytes only");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("DIGESTS authentication response does not consists of two bytes");
                        }
                        // Timing runs from the start of the reply's first Qi message to the stop
                        // of its last one.
                        ModuleHelperTPR.Map_TestResult_Timing(testobj, msg.QiMsgs.First().dStartTime, msg.QiMsgs.Last().dStopTime);
                        qITest.AddTest(testobj);
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.Error);
                        testobj.UpdateTestDesc("PTx failed to initiate DIGESTS");
                        // With no DIGESTS reply, timing is taken from the GET_DIGESTS request's
                        // own messages.
                        ModuleHelperTPR.Map_TestResult_Timing(testobj, GetDigest.QiMsgs.First().dStartTime, GetDigest.QiMsgs.Last().dStopTime);
                        qITest.AddTest(testobj);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Error);
                    testobj.UpdateTestDesc("Tester unable to initiate GET_DIGEST");
                    qITest.AddTest(testobj);
                }
            }
            catch (Exception ex)
            {
                // An exception, such as First() on an empty QiMsgs list, is only logged, and the
                // sub-test may then never be added to qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return blnvalidation_rslt;
        }

        /// <summary>
        /// Builds a status message with no expected elements and the value 1. In this class only
        /// the non-MPP wait uses it.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var msglist = new List<StatusMessageElement>();
            return new StatusMessage(msglist, 1);
        }

        #endregion
    }
}

/*
 * Checks the challenge-first authentication flow: the tester is put into challenge-first mode, the
 * device is inserted, and messages are captured into one QIvalidationhelper. Applicability comes
 * from the ESDF flag or an operator prompt, and a non-applicable device is marked FAIL.
 * ValidateTest turns a Review result into Invalid; otherwise it calls ValidateSubTest.
 * ValidateSubTest confirms the power transfer phase, then checks the certificate exchange, the
 * CHALLENGE message, and the signature status of the last challenge-first assertion. It reads
 * messages from the stream service list and the helper's assertion list, so ExecuteTestcase must
 * run first.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_FLW_CFF_001 : TCExecutionAbstract
    {
        #region "Properties"

        public ElteNor.AuthenticationHelper objAuthHelper = new ElteNor.AuthenticationHelper();

        #endregion "Properties"

        #region "Methods"

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Changed as per new spec for 98-41726      (6-V0)        //
            bool TestcaseExecutionStatus = false;
            // A false value, whatever its cause, leads to the operator prompt below.
            bool flag = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EPP7_AuthenticationSupport);
            DialogResult result = DialogResult.None;
            if (!flag) // if there is no ESDF Value
            {
                // Only a Yes answer sets flag. Any other answer leaves the test not applicable,
                // and it is marked FAIL further down.
                result = (DialogResult)FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (result == DialogResult.Yes)
                    flag = true;
            }
            if (flag) // then it is EPP Mode
            {
                // The service stays open for the whole run and is stopped even when the test is
                // not selected; in that case no helper is stored.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses the MPP mid-power coil and a fixed 300 wait. Other modes
                    // select the TPR mid-power coil and wait up to the five-minute delay
                    // parameter.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_39x) // #4731 MPP
                    {
                        CoilType MPPCoil = CoilType.GRLMPPMidPowerCoil_24;
                        ObjComm.startTestCase_MPP(1, MPPCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true);
                        // Challenge-first mode is enabled before initialization and insertion and
                        // disabled once capture is done, so it applies only to this capture.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(true);
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, MPPCoil, true, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, MPPCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPRMidPowerCoil, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(true);
                        // The null is cast to MatchExecutionUsecase so the call resolves to the
                        // overload that takes that parameter.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.TPRMidPowerCoil, SectionID._11, false, true, (MatchExecutionUsecase)null);
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, CoilType.TPRMidPowerCoil, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // This helper is the one ValidateTest requires. Without it, the run is
                        // reported as Error.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.TPRMidPowerCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return TestcaseExecutionStatus;
        }

        public override bool ValidateTest()
        {
            bool TestcaseStatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    //Validate CIP messgaes for the testcase
                    QITestResult testObj = testCase.TestResultObject;
                    // A Review result from execution is set directly to Invalid and the sub-tests
                    // are skipped. Every other result, including FAIL, goes on to ValidateSubTest.
                    if (testObj.TestResult == TestResult.Review)
                        testObj.TestResult = TestResult.Invalid;
                    else
                        ValidateSubTest(testObj, this.qIvalidationhelpers[0]);
                }
                else
                {
                    //Add an error test
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        // A FAIL from a non-applicable device is kept; any other result becomes
                        // Error.
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001" + @"-> " + "ValidateTest()" + ex);
            }
            return TestcaseStatus;
        }

        public StatusMessage AddStatusMsgs()
        {
            var msglist = new List<StatusMessageElement>();
            // One expected element: an RX_IDT message decoded as RX_IDT_010_00. The two strings
            // are what the operator sees once it has been received or while it is still awaited.
            StatusMessageElement msg = new StatusMessageElement(MsgType.RX_IDT, false, 1, MsgDecodedEnum.RX_IDT_010_00, null);
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msglist.Add(msg);
            // The status id is the RX_IDT message type converted to int.
            return new StatusMessage(msglist, (int)MsgType.RX_IDT);
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blnvalidation_rslt = false;
            // Four sub-tests, numbered 1 to 4. Only those reached below are added to testobj:
            // either the phase Error alone, or the flow sub-test plus, depending on the checks,
            // the certificate and signature sub-tests.
            QITestResult phase_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult flow_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge First Flow", 2);
            QITestResult sign_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge_Auth Signature", 3);
            QITestResult certtestobj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Get_Certificate and Certificate Sequence", 4);
            try
            {
                Phase_Type power_transferphase_enum = Phase_Type.Power_transfer_Phase;
                // In MPP mode the power transfer phase being looked for is the multi-port variant.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_39x)
                    power_transferphase_enum = Phase_Type.MultiPortPowerTransferPhase;
                // Searches the captured phase data for the expected power transfer phase with a
                // TX_ID message. A null result means the phase was never reached, and only the
                // phase Error sub-test is added.
                QIPhaseControl powerphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, power_transferphase_enum, 0, 0, MsgType.TX_ID);
                if (powerphase != null)
                {
                    //Check for GET_CERTIFICATE
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(certtestobj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true);

                    //Check for CERTIFICATE
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(certtestobj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);
                    // Both certificate checks write into certtestobj, which is attached only when
                    // it ended as FAIL or Error, so a passing certificate sequence adds no line to
                    // the report.
                    if ((certtestobj.TestResult == TestResult.FAIL) || (certtestobj.TestResult == TestResult.Error))
                        testobj.AddTest(certtestobj);

                    //check for CHALLENGE
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flow_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, true) != null)
                    {
                        // FindAll followed by Last means the most recent challenge-first assertion
                        // decides the signature result.
                        var items = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.AuthPktType == Auth_Pkt_Type.ChallangeFirst_AUTH);
                        if (items.Count > 0)
                        {
                            // Only the AuthYES_Signature status passes; every other status fails.
                            if (items.Last().AuthStat == Auth_Status.AuthYES_Signature)
                                sign_testObj.UpdateTestResult(TestResult.PASS);
                            else
                                sign_testObj.UpdateTestResult(TestResult.FAIL);
                            // The description shows the status of that last assertion, and its
                            // start and stop times give the timing.
                            sign_testObj.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", items.Last().AuthStat));
                            ModuleHelperTPR.Map_TestResult_Timing(sign_testObj, items.Last().dStartTime, items.Last().dStopTime);
                            testobj.AddTest(sign_testObj);
                        }
                        else
                        {
                            // A CHALLENGE with no challenge-first assertion at all counts as a
                            // signature FAIL.
                            sign_testObj.UpdateTestResult(TestResult.FAIL);
                            sign_testObj.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(sign_testObj);
                        }
                    }
                    // The flow sub-test is added whether or not CHALLENGE was found, holding
                    // whatever ValidateAuthExpectedMsgs wrote to it.
                    testobj.AddTest(flow_testObj);
                }
                else
                {
                    phase_testObj.UpdateTestResult(TestResult.Error);
                    phase_testObj.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(phase_testObj);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and sub-tests not yet added stay out of testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001" + @" --> " + "ValidateSubtest()" + ex);
            }
            return blnvalidation_rslt;
        }

        #endregion "Methods"
    }
}

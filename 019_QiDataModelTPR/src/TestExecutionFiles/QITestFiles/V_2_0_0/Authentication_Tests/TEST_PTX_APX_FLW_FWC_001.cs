/*
 * Checks the full authentication message flow with caching enabled on the tester. ExecuteTestcase
 * decides applicability from the ESDF flag or an operator prompt, runs the MPP or mid-power coil
 * path with caching on, and stores one QIvalidationhelper. ValidateTest turns a Review result into
 * Invalid and otherwise calls ValidateSubTest. ValidateSubTest confirms the power transfer phase,
 * checks each request/response pair in the stream service list, and judges the signature of the
 * first challenge-first assertion. It then passes the same list to UpdateSlotMaskFromDigest.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    class TEST_PTX_APX_FLW_FWC_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Changed as per new spec for 98-41726       (6-V0)       //
            bool TestcaseExecutionStatus = false;
            // A false value, whatever its cause, leads to the operator prompt below.
            bool flag = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.EPP7_AuthenticationSupport);
            DialogResult result = DialogResult.None;
            if (!flag) // if there is no ESDF Value
            {
                // Only a Yes answer makes the test applicable. Otherwise the else branch marks it
                // FAIL with a description.
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (result == DialogResult.Yes)
                    flag = true;
            }
            if (flag) // then it is EPP Mode
            {
                // The service is stopped even when the test is not selected; in that case no
                // helper is stored, and ValidateTest reports Error.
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
                        // Caching is on from before initialization and insertion until capture
                        // ends, so the captured flow is the one run with caching.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, MPPCoil, true, true);
                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, MPPCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPRMidPowerCoil, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The version 1.3 start routine runs after coil selection and caching, and
                        // before the operator interaction steps.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.TPRMidPowerCoil, SectionID._11, false, true);                        
                        ObjComm.Pol_UserInteractions(TestAction.TestIntailization, CoilType.TPRUniversalChargingCoil_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.ForceInsertion, CoilType.TPRMidPowerCoil, true, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The first helper in the list is the one ValidateTest passes on for
                        // validation.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.TPRMidPowerCoil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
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
                    // A Review result is set directly to Invalid and the sub-tests are skipped;
                    // every other result is validated.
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
                        // Error with a hint to check the setup.
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.EXCEPTION, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001" + @"-> " + "ValidateTest()" + ex);
            }
            return TestcaseStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool blnvalidation_rslt = false;
            // Three numbered sub-tests. Either the phase Error sub-test alone is added, or the
            // caching-flow sub-test is added, with the signature sub-test too when GET_CERTIFICATE
            // was found.
            QITestResult phase_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            QITestResult cash_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", 2);
            QITestResult sign_testObj = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Challenge_Auth Signature", 3);
            try
            {
                Phase_Type power_transferphase_enum = Phase_Type.Power_transfer_Phase;
                // In MPP mode the expected power transfer phase is the multi-port variant.
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_39x)
                    power_transferphase_enum = Phase_Type.MultiPortPowerTransferPhase;
                // A null phase means the power transfer phase with a TX_ID message was never
                // captured, and only the Error sub-test is reported.
                QIPhaseControl powerphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, power_transferphase_enum, 0, 0, MsgType.TX_ID);
                // GET_CERTIFICATE gates the rest. Without it, the certificate, digest, challenge
                // and signature checks are all skipped. Each response check runs only when its
                // request was found, and all of them write into cash_testObj.
                if (powerphase != null)
                {
                    // check for get_certificate message
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE, 0, true) != null)
                    {
                        // check for certificate message
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                        // check for digests message if get_digests exists
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS, 0, false);

                        // check for challenge_auth message if challenge exists //
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE, 0, true) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(cash_testObj, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH , 0, false);

                        // Find takes the first matching assertion, whereas the challenge-first
                        // test judges the last one.
                        var autmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.ChallangeFirst_AUTH);
                        if (autmsg != null)
                        {
                            // Only the AuthYES_Signature status passes. The description then
                            // reports the status, and the timing uses that assertion's start and
                            // stop.
                            if (autmsg.AuthStat == Auth_Status.AuthYES_Signature)
                                sign_testObj.UpdateTestResult(TestResult.PASS);
                            else
                                sign_testObj.UpdateTestResult(TestResult.FAIL);
                            sign_testObj.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", autmsg.AuthStat));
                            ModuleHelperTPR.Map_TestResult_Timing(sign_testObj, autmsg.dStartTime, autmsg.dStopTime);
                            testobj.AddTest(sign_testObj);
                        }
                        else
                        {
                            // A flow with GET_CERTIFICATE but no challenge-first assertion is a
                            // signature FAIL.
                            sign_testObj.UpdateTestResult(TestResult.FAIL);
                            sign_testObj.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(sign_testObj);
                        }
                    }

                    // Runs whenever the power phase was found, even if GET_CERTIFICATE was
                    // missing, and receives the same stream service list used for the checks.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);

                    // The caching-flow sub-test is added last, carrying every result written to it
                    // by the checks above.
                    testobj.AddTest(cash_testObj);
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
                // Exceptions are only logged, so sub-tests not yet added, and the slot mask update
                // if the exception came earlier, are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001" + @" --> " + "ValidateSubtest()" + ex);
            }
            return blnvalidation_rslt;
        }

        public StatusMessage AddStatusMsgs()
        {
            var msglist = new List<StatusMessageElement>();
            // One expected element, an RX_IDT message decoded as RX_IDT_010_00, with operator text
            // for the received and still-awaited states.
            StatusMessageElement msg = new StatusMessageElement(MsgType.RX_IDT, false, 1, MsgDecodedEnum.RX_IDT_010_00, null);
            msg.strReceivedExpData = "Tester established Communication with BSUT.";
            msg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msglist.Add(msg);
            // The status id is the RX_IDT message type converted to int; only the non-MPP wait
            // passes this status message.
            return new StatusMessage(msglist, (int)MsgType.RX_IDT);
        }
    }
}

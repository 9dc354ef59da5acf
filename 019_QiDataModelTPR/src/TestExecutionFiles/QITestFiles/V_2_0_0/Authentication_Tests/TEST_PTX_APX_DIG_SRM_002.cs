/*
 * Runs an authentication compliance test against a power transmitter and then judges the captured
 * traffic. ExecuteTestcase decides whether authentication applies, from a configuration value or
 * an operator Yes/No prompt. It then opens the authentication service, enables caching with slot
 * mask 0b1111, walks the operator through the coil swap, waits for messages and stores the capture
 * as a QIvalidationhelper. ValidateTest runs afterwards and hands the first stored helper to
 * ValidateSubTest. ValidateSubTest checks that power transfer was reached, walks the expected
 * authentication messages in AuthMsgList, requires the GET_DIGESTS write mask to be 15 and
 * compares the two slot masks carried with the Send_Challenge message. The inherited
 * qIvalidationhelpers list is the only link between the two stages, so nothing can be validated
 * unless execution added a helper.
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
    class TEST_PTX_APX_DIG_SRM_002 : TCExecutionAbstract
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
            // If the configuration value is false the operator is asked; only a Yes answer turns
            // support on, so No leaves it false and the test is marked NA below.
            DialogResult result = DialogResult.None;
            if (!bAuthenticationSupported)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                if(result==DialogResult.Yes)
                    bAuthenticationSupported = true;

            }


            // All tester traffic sits between Start_Service and Stop_Service for the
            // authentication service.
            if (bAuthenticationSupported)
            {
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)QI_CommandIDService.AUTHENTICATION_SERVICE);
                // When the test case is not selected the service is still started and stopped, but
                // nothing is captured, so qIvalidationhelpers stays empty.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // TestFramework mode uses the small test coil, a 300 wait and an empty status
                    // message; the other mode selects the medium coil, starts the section SRM
                    // test, and waits up to five minutes for a data link status.
                    if (FWAppObj.FWHost.AppMode == AppModule.TestFramework)
                    {
                        //2.	Place the Test Tx on the Test Coil (smaller coil).
                        var newCoilDetail = CoilType.L12H_IND_80_50X50_06k;
                        //enable caching
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // 0b1111 is 15, the exact value ValidateSubTest later requires in the
                        // RequestedSlotMaskWrite element of GET_DIGESTS.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0b1111);
                        //3.	Send commands via the Communications Interface or serial port to make the Test Tx transition to Power Transfer state.
                        ObjComm.Pol_UserInteractions(TestAction.coilremove, CoilType.H1_IND_50_115x65_1k8, true, true, false);
                        // The remove prompt for the H1 coil comes first, so the operator takes
                        // that coil off before placing the test coil.
                        ObjComm.Pol_UserInteractions(TestAction.coiladd, newCoilDetail, true, true, false);
                        //4.	Tester shall record all the messages exchanged between PTx and Tester, including the Authentication Messages.

                        ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // The messages returned by Getupdatedmsgs after the wait are tagged as
                        // subtest A with the coil used; ValidateTest reads only the first helper
                        // in the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, newCoilDetail));
                        // Caching is enabled only for the span of the capture.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        //2.	Place the Test Tx on the Medium Test Coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TestPTx1_IND_50_65_12v, false);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ChangeSlotMask(0b1111);
                        //3.	Send commands via the Communications Interface or serial port to make the Test Tx transition to Power Transfer state.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.TestPTx1_IND_50_65_12v, SectionID.SECTSRM);
                        ObjComm.Pol_UserInteractions(TestAction.coilremove, CoilType.H1_IND_50_115x65_1k8, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.coiladd, CoilType.TestPTx1_IND_50_65_12v, true, true, false);
                        //4.	Tester shall record all the messages exchanged between PTx and Tester, including the Authentication Messages.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.TestPTx1_IND_50_65_12v));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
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
                // A non-empty list means execution captured messages for this run.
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
                    // No capture and no NA result, for example a selected test whose wait produced
                    // nothing, is reported as a setup error.
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; any results already set stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);
            }


            return StopResult;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            // status is never changed, so ValidateSubTest always returns false.
            bool status = false;
            AuthenticationHelper _authhelper = new AuthenticationHelper();
            // Three sub-results are prepared: A is added only when the power transfer phase is
            // missing, B collects the message flow and C the slot mask comparison.
            QITestResult PTxPhaseValidation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", Convert.ToInt32(ComplianceSubtestEnum.A));
            QITestResult flowvalidation = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Flow with caching", Convert.ToInt32(ComplianceSubtestEnum.B));
            QITestResult slotmaskmsgvalidate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Compare Slot Returned Mask and Slot Populated Mask", Convert.ToInt32(ComplianceSubtestEnum.C));

            try
            {
                // TestFramework captures label the power transfer stage as ActivePhase, so the
                // phase looked up depends on the mode.
                Phase_Type PowerTransferphaseType = Phase_Type.Power_transfer_Phase;
                if (FWAppObj.FWHost.AppMode == AppModule.TestFramework)
                    PowerTransferphaseType = Phase_Type.ActivePhase;
                var _QIPowerTransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, PowerTransferphaseType);
                // A null phase means power transfer was never reached, and only subresult A with
                // Error is added.
                if (_QIPowerTransferphase != null)
                {
                    // Finding GET_DIGESTS gates every later flow check; without it only
                    // flowvalidation is added, at the end.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS) != null)
                    {
                        // The second GET_DIGESTS lookup records into digestslotresult, which is
                        // never added to testobj; only the returned message is used.
                        QITestResult digestslotresult = new QITestResult("", Convert.ToInt32(ComplianceSubtestEnum.B));
                        var _obtaineddigestmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(digestslotresult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS);

                        if (_obtaineddigestmsg != null)
                        {
                            var _quiEle = ObjComm.objhelper.GetQIdecodedElement(_obtaineddigestmsg.msgElements, MsgDecodedEnum.RequestedSlotMaskWrite);
                            // A missing write mask element, or any value other than the 15 written
                            // during execution, marks the flow as Error and adds flowvalidation at
                            // once.
                            if (_quiEle == null || _quiEle.ParamValue != 15)
                            {
                                flowvalidation.UpdateTestResult(TestResult.Error);
                                flowvalidation.UpdateTestDesc("Slot Mask in GET_DIEGESTS is not set to 0xF");
                                testobj.AddTest(flowvalidation, true);
                            }


                        }

                        // The Send_Challenge message is kept for the slot mask comparison below.
                        var sendchallenge = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Send_Challenge);


                        // Challenge_response is checked only when VERIFY_RESPONSE was found, and
                        // Get_Result only after Result, in the same way.
                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.VERIFY_RESPONSE) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Challenge_response);


                        if (ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Result) != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(flowvalidation, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Result);

                        if (sendchallenge!=null)
                        {
                            var slotreturnedmask = ObjComm.objhelper.GetQIdecodedElement(sendchallenge.msgElements, MsgDecodedEnum.Slot_Returned_Mask);
                            var slotpopulatedmask = ObjComm.objhelper.GetQIdecodedElement(sendchallenge.msgElements, MsgDecodedEnum.Slot_Populated_Mask);
                            if (slotreturnedmask != null && slotpopulatedmask != null)
                            {
                                // Equal masks pass, for example 3 and 3; unequal masks give NA,
                                // not Error.
                                if (slotreturnedmask.ParamValue == slotpopulatedmask.ParamValue)
                                {
                                    slotmaskmsgvalidate.UpdateTestResult(TestResult.PASS);
                                    slotmaskmsgvalidate.UpdateTestDesc("Observed value in Slot Returned Mask and Slot Populated Mask are equal");
                                }
                                else
                                {
                                    slotmaskmsgvalidate.UpdateTestResult(TestResult.NA);
                                    slotmaskmsgvalidate.UpdateTestDesc($"Observed value in Slot Returned Mask and Slot Populated Mask are mismatching, obtained value in Slot Populdated mask: {slotreturnedmask.ParamValue}, obtained value in Slot Returned mask: {slotpopulatedmask.ParamValue}");
                                }
                                // The timing spans the first message's start to the last message's
                                // stop; an empty QiMsgs would make First throw, which the catch
                                // below logs.
                                ModuleHelperTPR.Map_TestResult_Timing(slotmaskmsgvalidate, sendchallenge.QiMsgs.First().dStartTime, sendchallenge.QiMsgs.Last().dStopTime);
                            }
                            // Added even when either mask element is missing, in which case no
                            // result was set on it.
                            testobj.AddTest(slotmaskmsgvalidate, true);
                        }
                    }
                    // Runs whenever the phase was found, whether or not GET_DIGESTS was present.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(flowvalidation, true);
                }
                else
                {
                    PTxPhaseValidation.UpdateTestResult(TestResult.Error);
                    PTxPhaseValidation.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(PTxPhaseValidation, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, "TD_9_3_3_TEST_PTX_APX_DIG_SRM_002-> ValidateTest()" + ex);
            }

            return status;
        }
        /// <summary>
        /// Builds the one-element status message used for the non-TestFramework wait; it watches
        /// for DataLinkEstablishedPt and carries the operator texts shown when it is received or
        /// not yet received.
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

/*
 * Runs an authentication test on a power transmitter and grades the Authentication Protocol
 * Version it reports. ExecuteTestcase decides whether the test applies, from the ESDF setting or
 * the operator's Yes/No answer. When it applies, ExecuteTestcase starts the service, enables
 * caching on the tester, guides the operator into the power transfer phase and stores the captured
 * messages in qIvalidationhelpers. ValidateTest then hands the first stored helper to
 * ValidateSubTest, which checks the authentication message flow in ObjComm.m_StrmSrv.AuthMsgList
 * and adds sub results to the test result object. ExecuteTestcase must run first; otherwise the
 * list is empty and the test is marked NotTested.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    class TEST_PTX_APX_DIG_APV_001 : TCExecutionAbstract
    {
        /// <summary>
        /// TD_9_2_2_TEST_PTX_APX_DIG_APV_001
        /// </summary>
        public TEST_PTX_APX_DIG_APV_001() : base()
        {
        }
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool status = false;
            var result = DialogResult.None;
            // A false flag is not final: the operator is asked next, and only a Yes answer lets
            // the test run.
            bool IsPTxSupportAuthentication = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Authentication);
            if (!IsPTxSupportAuthentication)
            {
                result = AppFrameWork.FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Information);
                if (result == DialogResult.Yes)
                    IsPTxSupportAuthentication = true;
            }
            if (IsPTxSupportAuthentication)
            {
                // The service starts before the selection check, so the matching Stop_Service call
                // runs whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // Only a selected test case drives the tester and captures messages; an unselected
                // one leaves qIvalidationhelpers empty.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TEN_COIL);
                    // Caching stays on for the whole capture and is turned off only after the
                    // messages have been collected.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    ObjComm.StartTestCase_V_1_3();
                    // The operator places the detection coil first, then adjusts the PTx on the
                    // TEN coil chosen above until it reaches power transfer.
                    ObjComm.Pol_UserInteractions(TestAction.Place_coil, CoilType.DETECTION_COIL);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_PTxToGetIntoPower_Transfer_Phase, CoilType.TEN_COIL);
                    
                    // Waits for message updates while showing the status built by AddStatusMsgs,
                    // bounded by the five minute delay.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Takes the messages captured so far into a new helper; ValidateTest reads
                    // only the first entry of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            else
            {
                // ValidateTest keeps this verdict, because it writes NotTested only when the
                // result is not already Does_Not_Meet.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
            }
            // status is never set, so this returns false on every path; the outcome lives in the
            // test result object.
            return status;
        }

        public override bool ValidateTest()
        {
            bool status = false;
            try
            {
                // An empty list means nothing was captured, either because the test case was
                // unselected or because authentication support was denied.
                if (qIvalidationhelpers.Count > 0)
                {
                    var Testobj = testCase.TestResultObject;
                    // An aborted run becomes Exit and skips validation.
                    if (Testobj.TestResult == TestResult.Aborted)
                        Testobj.TestResult = TestResult.Exit;
                    else
                        ValidateSubTest(Testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    if (testCase.TestResultObject.TestResult != TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria)
                    {
                        this.testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                        this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged to the developer log and not rethrown, so the method still
                // returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.DEVELOPER, "TD_9_2_2_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);
            }
            return status;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            // Three sub results are created up front with indexes 1 to 3, but only the ones a path
            // fills are added to testobj.
            QiDataResultsModel.QITestResult SubTestResArray = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            QiDataResultsModel.QITestResult SubTestResArray1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching", 2);
            QiDataResultsModel.QITestResult SubTestResArray2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Authentication Protocol Version", 3);
            AuthenticationHelper helper = new AuthenticationHelper();
            // Without a power transfer phase in the captured phase control, no authentication
            // message is checked.
            var PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
            if (PowerTransferPhase != null)
            {
                // Responses are looked up with the last argument true and requests with false, and
                // every lookup writes its findings to the flow result SubTestResArray1.
                var digestmessageresponse = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS_11, 0, true);
                if (digestmessageresponse != null)
                {
                    // The GET_DIGESTS message is kept because the protocol version is read from it
                    // below.
                    var getdigestmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS_9, 0, false);
                    var Certificatesmsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATES_10, 0, true);
                    // A request is checked only when its response exists: GET_CERTIFICATES after
                    // CERTIFICATES, and CHALLENGE after CHALLENGE_RESPONSE.
                    if (Certificatesmsg != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATES_8, 0, false);
                    var ChallengeResponsemsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_RESPONSE_12, 0, true);
                    if (ChallengeResponsemsg != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(SubTestResArray1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_7, 0, false);
                    if(getdigestmsg != null)
                    {
                        var ProtocolVersion= ObjComm.objhelper.GetQIdecodedElement(getdigestmsg.msgElements, MsgDecodedEnum.Protocol_Version);
                        // Passes only when the Protocol_Version element exists and equals 1; a
                        // missing element, or a value such as 0 or 2, fails.
                        if (ProtocolVersion != null && ProtocolVersion.ParamValue == 1)
                        {
                            SubTestResArray2.UpdateTestResult(TestResult.Test_BSUT_Meets_Spec_Criteria);
                            SubTestResArray2.UpdateTestDesc("Authentication Protocol version is updated as 1 in DIGESTS response.");
                            testobj.AddTest(SubTestResArray2);
                        }
                        else
                        {
                            SubTestResArray2.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
                            SubTestResArray2.UpdateTestDesc("Authentication Protocol version is not updated as 1 in DIGESTS response.");
                            testobj.AddTest(SubTestResArray2);
                        }
                    }
                    else
                    {
                        // With no GET_DIGESTS message there is no version to read, so the failure
                        // goes on the flow result, not the version result.
                        SubTestResArray1.UpdateTestResult(TestResult.Test_BSUT_Does_Not_Meet_Spec_Criteria);
                        SubTestResArray1.UpdateTestDesc("DIGESTS response was not found in protocol.");
                        testobj.AddTest(SubTestResArray1);
                    }
                }
                // Runs whenever the power transfer phase exists, even if no DIGESTS response was
                // found.
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                // The flow result is added last so it carries every finding the lookups above
                // wrote to it.
                testobj.AddTest(SubTestResArray1);
            }
            else
            {
                SubTestResArray.UpdateTestResult(TestResult.NotTested);
                SubTestResArray.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(SubTestResArray);
            }
            return status;
        }

        /// <summary>
        /// Scans the phase's messages in order and returns the first whose type is in the ADT set
        /// and which carries an AUTH_PROTOCOL_VERSION element. Matches without that element are
        /// skipped, and null is returned when none qualifies. By C# operator precedence, the EPP
        /// category test applies only to ADT_77.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg getDigest = null;
            for (int index = 0; index < qIPhase.qIMsgs.Count; index++)
            {
                if (qIPhase.qIMsgs[index].msgType == MsgType.ADT_16 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_17 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_26 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_27 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_36 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_37 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_46 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_47 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_56 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_57 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_66 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_67 ||
                                    qIPhase.qIMsgs[index].msgType == MsgType.ADT_76 || qIPhase.qIMsgs[index].msgType == MsgType.ADT_77 && qIPhase.qIMsgs[index].msgCategory == MsgCategory.MSG_CAT_EPP)
                {
                    getDigest = qIPhase.qIMsgs[index];
                    //For BPP, Protocol version will be zero
                    QIMsgElement msgElem = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[index].iMsgElements, MsgDecodedEnum.AUTH_PROTOCOL_VERSION);
                    if (msgElem != null)
                        break;
                    getDigest = null;
                    continue;
                }
            }
            return getDigest;
        }
        /// <summary>
        /// Builds the status watched during waitforvalidMsgs: a single element on CCD_SENT with
        /// BSP_PTX_ID, whose two texts tell the operator whether communication with the BSUT is
        /// established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement TxState1 = new StatusMessageElement(MsgType.CCD_SENT, false, 1, MsgDecodedEnum.BSP_PTX_ID);
            TxState1.strReceivedExpData = "Tester established Communication with BSUT.";
            TxState1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgElements.Add(TxState1);
            StatusMessage stsMsg = new StatusMessage(StatusMsgElements, 3);
            return stsMsg;
        }
    }
}

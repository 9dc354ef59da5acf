/*
 * Runs and judges an authentication test on an MPP power transmitter, checking the authentication
 * protocol version that the transmitter reports in its DIGESTS reply. ExecuteTestcase decides
 * whether the test applies, using the configuration flag or else a Yes/No prompt. It then brings
 * the tester into the power transfer phase while the operator places the load and the coil, and
 * stores one message capture in qIvalidationhelpers. ValidateTest hands that capture to
 * ValidateSubTest, which confirms the phase and then looks for GET_DIGESTS followed by DIGESTS.
 * ExecuteTestcase must run first, because validation reads the capture list it fills and the FAIL
 * it may set.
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
    /// testCase, ObjComm, qIvalidationhelpers and Map_TestResult_Timing are not declared in this
    /// class; they come from TCExecutionAbstract or from the static ModuleHelperTPR import.
    /// </summary>
    class TEST_PTX_APX_DIG_APV_001_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Empty, so no setup runs before ExecuteTestcase for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Always true, so this test never holds back validation at the precheck stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // This flag is never changed, so ExecuteTestcase always returns false. The real
            // outcome travels through testCase.TestResultObject and qIvalidationhelpers.
            bool executeExitFlag = false;
            //TEST_PTX_APX_DIG_APV_001
            bool isAuthSupported = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TP_39_PTX_CONFIG, null);
            DialogResult userResponse = DialogResult.None;
            // A false configuration flag is not final. The operator is asked, and only a Yes
            // answer switches the test on.
            if (!isAuthSupported)
            {
                // Pop-up
                userResponse = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?",  "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (userResponse == DialogResult.Yes)
                    isAuthSupported = true;
            }

            // When the test applies, the service runs between Start_Service and Stop_Service even
            // if the case is not selected. In that case nothing is captured, and ValidateTest
            // later turns the empty list into Error.
            if (isAuthSupported)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The same coil type goes to startTestCase_MPP, the coil placement prompt and
                    // the stored capture, so all three refer to one coil.
                    CoilType coilType = CoilType.MPP_TX_R11D;
                    ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.PTx_PwrTransferPhase);
                    //Adding Caching functionality
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    // The electronic load is placed before the test coil. Both prompts run while
                    // caching is switched on.
                    ObjComm.Pol_UserInteractions(TestAction.WPC_Place, CoilType.ELOAD, true);
                    ObjComm.Pol_UserInteractions(TestAction.ForeignObjectCoil_Place, coilType, true);

                    // The wait is given an empty status element list rather than the Auth element
                    // that AddStatusMsgs builds. The numeric arguments are passed as they stand.
                    ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    // Only one capture is stored per run, and ValidateTest reads only index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coilType));
                    //enabling live communication after status message
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // With no authentication support the case fails at once and nothing is captured.
                // ValidateTest then finds an empty list and keeps this FAIL instead of replacing
                // it with Error.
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
                    // An aborted run is reported as NA, and none of the sub-checks run.
                    if (testobj.TestResult == TestResult.Aborted)
                        testobj.TestResult = TestResult.NA;
                    else
                        ValidateSubTest(testobj, qIvalidationhelpers[0]);
                    
                }
                else
                {
                    // This keeps the FAIL set by ExecuteTestcase for a transmitter without
                    // authentication. Any other result with no capture becomes Error.
                    if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the result keeps whatever state it had
                // reached when the exception was thrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);

            }
            return validationExitFlag;
        }



        /// <summary>
        /// Adds child results to testobj. test1 is added only when the power transfer phase is
        /// missing, test2 covers the digest exchange, and validateAuthProtocolVer is added once
        /// DIGESTS is found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool validExitFlag = false;
            //TEST_PTX_APX_DIG_APV_001
            QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Power transfer phase", 1);
            // test2 is passed to both ValidateAuthExpectedMsgs lookups, so whatever those calls
            // record on it builds up in one result.
            QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate GET_DIGESTS and DIGESTS", 2);
            QITestResult validateAuthProtocolVer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Validate Authentication Protocol Version", 3);
            try
            {
                AuthenticationHelper authenticationHelper = new AuthenticationHelper();
                Phase_Type phaseType = Phase_Type.Power_transfer_Phase;

                // Searches the captured phases for the power transfer phase; the two zeros are
                // passed as they stand. A null result means the capture never showed that phase.
                QIPhaseControl powertransferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, phaseType, 0, 0);

                if (powertransferphase != null)
                {

                    // The authentication messages are read from ObjComm.m_StrmSrv.AuthMsgList, not
                    // from the qIvalidationhelper capture. The phase check and the message checks
                    // therefore read different sources.
                    if (ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_DIGESTS, 0, true) != null)
                    {
                        // DIGESTS is searched only after GET_DIGESTS is found. If GET_DIGESTS is
                        // missing, test2 is still added further down with whatever the lookup
                        // recorded.
                        var DigestMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(test2, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.DIGESTS, 0);
                        if (DigestMsg != null)
                        {
                            var authProtocolVersion = ObjComm.objhelper.GetQIdecodedElement(DigestMsg.msgElements, MsgDecodedEnum.auth_ProtocolVersion);
                            // This is an exact match. A version of 1 passes, while a missing field
                            // or any other value, for example 2, fails.
                            if (authProtocolVersion != null && authProtocolVersion.ParamValue == 1)
                            {
                                validateAuthProtocolVer.UpdateTestResult(TestResult.PASS);
                                validateAuthProtocolVer.UpdateTestDesc("Authentication Protocol version is updated as 1 in DIGESTS response.");
                            }
                            else
                            {
                                validateAuthProtocolVer.UpdateTestResult(TestResult.FAIL);
                                validateAuthProtocolVer.UpdateTestDesc("Authentication Protocol version is not updated as 1 in DIGESTS response.");
                            }
                            // Timing spans from the first to the last raw message of the DIGESTS
                            // reply; it is skipped when there are no raw messages.
                            if (DigestMsg.QiMsgs != null && DigestMsg.QiMsgs.Any())
                                Map_TestResult_Timing(validateAuthProtocolVer, DigestMsg.QiMsgs.First().dStartTime, DigestMsg.QiMsgs.Last().dStopTime);
                            testobj.AddTest(validateAuthProtocolVer);
                        }
                        else
                        {
                            test2.UpdateTestResult(TestResult.FAIL);
                            test2.UpdateTestDesc("DIGESTS response was not found in protocol.");
                            testobj.AddTest(test2);
                        }
                    }
                    // Runs whenever the phase was found, whether or not either digest message
                    // turned up.
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);
                    testobj.AddTest(test2);

                }
                else
                {
                    

                    // A missing phase is reported as Error rather than FAIL, which matches the
                    // description asking the operator to check the setup.
                    test1.UpdateTestResult(TestResult.Error);
                   
                    test1.UpdateTestDesc("BSUT could not enter into Power Transfer phase, Verify the setup and rerun.");
                    testobj.AddTest(test1);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"TD_9_3_1_TEST_PTX_APX_DIG_APV_001-> ValidateTest()" + ex);

            }
            return validExitFlag;
        }

        /// <summary>
        /// Returns the first message in the phase whose type is one of those listed and whose
        /// decoded elements include auth_MsgType. A message of a listed type without that element
        /// is skipped, and null is returned when no message qualifies.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(QIPhaseControl qIPhase)
        {
            QIMsg msg = null;
            for (int Iterator = 0; Iterator < qIPhase.qIMsgs.Count; Iterator++)
            {
                // Because && binds tighter than ||, the Auth category test applies only to ADT_Tx.
                // Every other listed type matches whatever its category.
                if (qIPhase.qIMsgs[Iterator].msgType == MsgType.ACK_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ACK_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.AlertMessage_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.AlertMessage_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.EPT_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.EPT_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.NAK_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.NAK_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.Negotiable_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.Negotiable_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.None_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.None_Tx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ADT_Rx ||
                    qIPhase.qIMsgs[Iterator].msgType == MsgType.ADT_Tx && qIPhase.qIMsgs[Iterator].msgCategory == MsgCategory.Auth
                    )
                {
                    msg = qIPhase.qIMsgs[Iterator];
                    var element = ObjComm.objhelper.GetQIdecodedElement(qIPhase.qIMsgs[Iterator].iMsgElements, MsgDecodedEnum.auth_MsgType);
                    if (element != null)
                        break;
                    else
                        msg = null;
                }

            }
            return msg;
        }



        /// <summary>
        /// Builds a one-element Auth status expectation whose two texts tell the operator whether
        /// the tester has reached the BSUT. The values 1 and 3 are passed as they stand.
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

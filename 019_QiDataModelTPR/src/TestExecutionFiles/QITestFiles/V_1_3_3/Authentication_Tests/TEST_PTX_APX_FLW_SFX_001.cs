/*
 * Runs the simple authentication flow test against a PTx, with neither challenge-first mode nor
 * caching enabled on the tester, and grades the captured exchange. ExecuteTestcase gates on
 * authentication support, using the configuration flag or else an operator prompt. It runs one
 * power-signal session on the ePD100_TPR coil and stores the capture as a single
 * QIvalidationhelper. ValidateTest passes that helper to ValidateSubTest, which checks the
 * certificate and challenge messages into one flow sub-result, grades the Challenge_Auth signature
 * and updates the slot mask.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

    // TD_9_2_1_TEST_PTX_APX_FLW_SFX_001_Rev_1 - 1.3.2.1
    // TDC_103414 - 1.3.3

    /// <summary>
    /// TD_9_2_1_TEST_PTX_APX_FLW_SFX_001_R1 - 1.3.2.1
    /// TDC_103414 - 1.3.3
    /// </summary>
    internal class TEST_PTX_APX_FLW_SFX_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            return;
        }

        public override bool PreValidationCheck()
        {
            return true;

        }

        public override bool ExecuteTestcase()
        {
            bool _status = false;


            // The configured value is read first; only when it is false is the operator asked, and
            // a Yes answer overrides it for this run alone.
            var _isAuthenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);

            DialogResult result = DialogResult.None;

            if (!_isAuthenticationSupported)
            {

                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (result == DialogResult.Yes)
                    _isAuthenticationSupported = true;
            }

            if (_isAuthenticationSupported)
            {
                // Start_Service and Stop_Service bracket the run under the test id, and both are
                // called whether or not the test is selected.
                ObjComm.Start_Service(this.testCase.TestId.ToString());

                // An unselected test adds no helper, so ValidateTest records an execution error
                // unless the result is NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ePD100_TPR, false, true);

                    ObjComm.StartTestCase_V_1_3(1, CoilType.ePD100_TPR, SectionID.ID_D_1);
                    ObjComm.Pol_UserInteractions(TestAction.eStart, CoilType.ePD100_TPR, true, true , false);
                    ObjComm.Pol_UserInteractions(TestAction.eStop, CoilType.ePD100_TPR, true, true);
                    // Waits on the POL condition from AddStatusMsgs, with the five-minute timing
                    // parameter, before the capture is read.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // This helper is the only one stored, and ValidateTest reads it back as
                    // qIvalidationhelpers[0].
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), coil: CoilType.ePD100_TPR));
                }

                ObjComm.Stop_Service(this.testCase.TestId.ToString());
            }
            else
            {
                // The NA set here stops ValidateTest from reporting the missing capture as an
                // execution error.
                this.testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return _status;
        }

        public override bool ValidateTest()
        {
            bool _status = false;

            try
            {

                // A run already marked FAIL becomes TC_FAIL and skips sub-validation; otherwise
                // the captured run is graded, and a run with no capture that is not NA gets an
                // execution error.
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult qITestResult = testCase.TestResultObject;

                    if (qITestResult.TestResult == TestResult.FAIL)
                        qITestResult.TestResult = TestResult.TC_FAIL;

                    else
                        ValidateSubTest(testobj: qITestResult, qIvalidationhelpers[0]);
                }

                else if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.eTCExecutionError);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged under the test's tag, and results written before the
                // throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateTest()" + ex.ToString());
            }

            return _status;
        }

        /// <summary>
        /// Without a power transfer phase, only mainResult is added, as an execution error.
        /// Otherwise the signature result is added when GET_CERTIFICATE returned a list, and
        /// flowResult is always added last.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool _status = false;

            // Exceptions in the grading are caught and logged here, so any sub-results added to
            // testobj before the throw stay in the report.
            try
            {
                AuthenticationHelper authenticationHelper = new AuthenticationHelper();

                var mainResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
                var flowResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Simple-flow", 2);
                var signatureResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Challenge_Auth Signature", 3);

                var PTphaseSeq = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

                if (PTphaseSeq != null)
                {
                    // Each message check in this branch records into flowResult; the certificate
                    // and challenge checks below run only when this GET_CERTIFICATE check returns
                    // a list.
                    var authlist = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE);

                    if (authlist != null)
                    {
                        // validate certificate should be sent
                        var challgAuthList = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                        // check if received challenge, then validate challenge_auth
                        var exGetDigList = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE);

                        if (exGetDigList != null)
                            ObjComm.objhelper.ValidateAuthExpectedMsgs(flowResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);

                        // check signature received and validated or not
                        var challgAuthSignature = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);

                        // The first Challenge_Auth assertion decides the grade: Fail gives
                        // Warning, and any other status gives PASS.
                        if (challgAuthSignature != null)
                        {
                            if (challgAuthSignature.AuthStat == Auth_Status.Fail)
                                signatureResult.UpdateTestResult(TestResult.Warning);

                            else
                                signatureResult.UpdateTestResult(TestResult.PASS);

                            signatureResult.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", challgAuthSignature.AuthStat));
                            testobj.AddTest(signatureResult);
                        }
                        else
                        {
                            // A missing Challenge_Auth assertion still gives PASS, with a
                            // description saying the signature was not found.
                            signatureResult.UpdateTestResult(TestResult.PASS);
                            signatureResult.UpdateTestDesc("Challenge_Auth signature was not found");
                            testobj.AddTest(signatureResult);
                        }
                    }

                    // update SlotMask for successful iterations
                    ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);

                    // The slot mask update above runs whenever the power transfer phase was found,
                    // whatever the GET_CERTIFICATE check returned.
                    testobj.AddTest(flowResult);
                }
                else
                {
                    mainResult.UpdateTestResult(TestResult.eTCExecutionError);
                    mainResult.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                    testobj.AddTest(mainResult);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "TD_9_2_1_TEST_PTX_APX_FLW_SFX_001-> ValidateSubTest1()" + ex.ToString());
            }

            return _status;
        }


        /// <summary>
        /// Builds the one-element condition passed to waitforvalidMsgs: a POL message of type
        /// POL_ePonsignalr, with texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement list1 = new StatusMessageElement(MsgType.ePOL, false, 1, MsgDecodedEnum.POL_ePonsignalr, null);

            list1.strReceivedExpData = "Tester established Communication with BSUT.";
            list1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(list1);

            StatusMessage sts = new StatusMessage(elements, 3);
            return sts;
        }
    }
}

/*
 * Runs one authentication test against a PTx with the tester's challenge-first mode switched on,
 * then grades the captured traffic. ExecuteTestcase decides whether authentication applies, using
 * the configuration flag or else an operator Yes/No prompt. It then drives one power-signal
 * session on the ePD100_TPR coil and stores the capture as a single QIvalidationhelper in
 * qIvalidationhelpers. ValidateTest reads that list and lets ValidateSubTest check the power
 * transfer phase, the certificate exchange, the challenge flow and the Challenge_Auth signature,
 * each as a sub-result of the test's result object.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Authentication_Tests
{
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
using AuthenticationHelper = ElteNor.AuthenticationHelper;

    // TD_9_2_1_TEST_PTX_APX_FLW_CFF_001_Rev_1 - 1.3.2.1
    // TDC_103414 - 1.3.3

    /// <summary>
    /// TD_9_2_1_TEST_PTX_APX_FLW_CFF_001_R1 - 1.3.2.1
    /// TDC_103414 - 1.3.3
    /// </summary>
    internal class TEST_PTX_APX_FLW_CFF_001 : TCExecutionAbstract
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
                // called even when the test is not selected.
                ObjComm.Start_Service(this.testCase.TestId.ToString());

                // An unselected test captures nothing and leaves qIvalidationhelpers empty, so
                // ValidateTest records an execution error for it unless its result is already NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ePD100_TPR, false, true);
                    // Challenge-first mode is set on the tester before the session starts so that
                    // the captured exchange uses it, and it is switched off again after the
                    // capture.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(true);

                    ObjComm.StartTestCase_V_1_3(1, CoilType.ePD100_TPR, SectionID.ID_D_1);
                    ObjComm.Pol_UserInteractions(TestAction.eStart, CoilType.ePD100_TPR, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.eStop, CoilType.ePD100_TPR, true, true);
                    // Waits on the message condition built by AddStatusMsgs, with the five-minute
                    // timing parameter, before the captured messages are read below.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),  coil: CoilType.ePD100_TPR));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableChallangeFirst(false);

                }

                ObjComm.Stop_Service(this.testCase.TestId.ToString());
            }
            else
            {
                // This path captures nothing; ValidateTest leaves the NA result set here
                // untouched.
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

                // There are three outcomes: a run already marked FAIL becomes TC_FAIL with no
                // sub-validation, any other captured run is graded from its first helper, and a
                // run with no capture gets an execution error unless it is NA.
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
                // An exception is only logged under the test's tag, and the result object keeps
                // whatever was written before the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "TD_9_2_1_TEST_PTX_APX_FLW_CFF_001-> ValidateTest()" + ex.ToString());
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
        /// <summary>
        /// If no power transfer phase is found, only mainResult is added, as an execution error.
        /// Otherwise sub-results are added in this order: the certificate check if it qualifies,
        /// the signature check if a challenge was found, and the challenge flow check in every
        /// case.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool _status = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();

            var mainResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            var flowResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Challenge First Flow", 2);
            var signatureResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Challenge_Auth Signature", 3);
            var challgTrueResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Get_Certificate and Ceritificate Sequence", 4);

            var PTphaseSeq = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (PTphaseSeq != null)
            {
                // Both the GET_CERTIFICATE and CERTIFICATE checks write into challgTrueResult, and
                // the return value of the CERTIFICATE call is discarded.
                var authlist = ObjComm.objhelper.ValidateAuthExpectedMsgs(challgTrueResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE);
                _ = ObjComm.objhelper.ValidateAuthExpectedMsgs(challgTrueResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                // The certificate sub-result is reported only when it passed or hit an execution
                // error; any other outcome is left out of the report.
                if (challgTrueResult.TestResult == TestResult.PASS || challgTrueResult.TestResult == TestResult.eTCExecutionError)
                    testobj.AddTest(challgTrueResult);

                // The signature is graded only when this CHALLENGE check returns a list; a null
                // return skips it, but flowResult is still added below.
                var challngTrueList = ObjComm.objhelper.ValidateAuthExpectedMsgs(flowResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE);

                if (challngTrueList != null)
                {
                    // All Challenge_Auth assertions are collected and the last one decides the
                    // grade: assertions Fail then Pass give PASS, and Pass then Fail give Warning.
                    var challgAuthList = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);

                    if (challgAuthList.Count > 0)
                    {
                        if (challgAuthList.Last().AuthStat == Auth_Status.Fail)
                            signatureResult.UpdateTestResult(TestResult.Warning);

                        else
                            signatureResult.UpdateTestResult(TestResult.PASS);

                        signatureResult.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", challgAuthList.Last().AuthStat));
                        testobj.AddTest(signatureResult);
                    }
                    else
                    {
                        // A missing Challenge_Auth signature gives a warning, as a failed one
                        // does.
                        signatureResult.UpdateTestResult(TestResult.Warning);
                        signatureResult.UpdateTestDesc("Challenge_Auth signature was not found");
                        testobj.AddTest(signatureResult);
                    }
                }
                testobj.AddTest(flowResult);
            }
            else
            {
                mainResult.UpdateTestResult(TestResult.eTCExecutionError);
                mainResult.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(mainResult);
            }

            return _status;
        }
    }
}

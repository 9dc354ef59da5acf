/*
 * Runs one authentication test against a PTx with caching enabled on the tester, then grades the
 * captured authentication exchange. ExecuteTestcase gates on authentication support, using the
 * configuration flag or else an operator prompt. It runs one power-signal session on the
 * ePD100_TPR coil between EnableCaching(true) and EnableCaching(false) and stores the capture as a
 * single QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest, which walks the
 * certificate, digest and challenge messages into one caching sub-result, grades the
 * Challenge_Auth signature and updates the slot mask from the authentication messages.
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

    // TD_9_2_1_TEST_PTX_APX_FLW_FWC_001_Rev_1 - 1.3.2.1
    // TDC_103414 - 1.3.3

    /// <summary>
    /// TD_9_2_1_TEST_PTX_APX_FLW_FWC_001_R1 - 1.3.2.1
    /// TDC_103414 - 1.3.3
    /// </summary>
    internal class TEST_PTX_APX_FLW_FWC_001 : TCExecutionAbstract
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

                // When the test is not selected, no helper is added, and ValidateTest turns that
                // into an execution error unless the result is NA.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ePD100_TPR, false, true);
                    // Caching is enabled before the session starts so that the captured exchange
                    // runs with it, and it is disabled again once the messages are taken.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    ObjComm.StartTestCase_V_1_3(1, CoilType.ePD100_TPR, SectionID.ID_D_1);
                    ObjComm.Pol_UserInteractions(TestAction.eStart, CoilType.ePD100_TPR, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.eStop, CoilType.ePD100_TPR, true, true);
                    // Waits on the POL condition from AddStatusMsgs, with the five-minute timing
                    // parameter, before Getupdatedmsgs reads the capture.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), coil: CoilType.ePD100_TPR));
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                }

                ObjComm.Stop_Service(this.testCase.TestId.ToString());
            }
            else
            {
                // The NA set here is what keeps ValidateTest from reporting the missing capture as
                // an execution error.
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

                // A run already marked FAIL becomes TC_FAIL and is not sub-validated; any other
                // captured run is graded from qIvalidationhelpers[0].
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.eError, "TD_9_2_1_TEST_PTX_APX_FLW_FWC_001-> ValidateTest()" + ex.ToString());
            }

            return _status;
        }

        /// <summary>
        /// Without a power transfer phase, only mainResult is added, as an execution error.
        /// Otherwise the optional signature result is added first and cachingResult is always added
        /// last.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper qIvalidationhelper)
        {
            bool _status = false;
            AuthenticationHelper authenticationHelper = new AuthenticationHelper();

            var mainResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Power transfer phase", 1);
            var cachingResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Flow with caching", 2);
            var signatureResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Validate Challenge_Auth Signature", 3);

            var PTphaseSeq = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (PTphaseSeq != null)
            {
                // Every message check in this branch records into cachingResult, and the
                // certificate, digest and challenge checks below run only if this GET_CERTIFICATE
                // check returns a list.
                var authlist = ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.GET_CERTIFICATE);

                if (authlist != null)  
                {
                    // validate certificate should be sent
                    ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CERTIFICATE, 0, false);

                    //  validate get_digest
                    var exDigList = ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Get_Digest);

                    // validate digest from PTx
                    if (exDigList != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Digest, 0, false);

                    // check if received challenge, then validate challenge_auth
                    var exGetDigList = ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE);

                    if (exGetDigList != null)
                        ObjComm.objhelper.ValidateAuthExpectedMsgs(cachingResult, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.CHALLENGE_AUTH, 0, false);

                    // check signature received and validated or not
                    var challgAuthList = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Challenge_Auth);

                    // The first Challenge_Auth assertion decides the grade: Fail gives Warning,
                    // and any other status gives PASS.
                    if (challgAuthList != null)
                    {
                        if (challgAuthList.AuthStat == Auth_Status.Fail)
                            signatureResult.UpdateTestResult(TestResult.Warning);

                        else
                            signatureResult.UpdateTestResult(TestResult.PASS);

                        signatureResult.UpdateTestDesc(string.Format("Signature contained in Challenge_Auth is {0}", challgAuthList.AuthStat));
                        testobj.AddTest(signatureResult);
                    }
                    else
                    {
                        // With no Challenge_Auth assertion, the signature sub-result is still
                        // PASS, with a description saying the signature was not found.
                        signatureResult.UpdateTestResult(TestResult.PASS);
                        signatureResult.UpdateTestDesc("Challenge_Auth signature was not found");
                        testobj.AddTest(signatureResult);
                    }
                }
                // update SlotMask for successful iterations
                ObjComm.objhelper.UpdateSlotMaskFromDigest(ObjComm.m_StrmSrv.AuthMsgList);

                // The slot mask update above runs whenever the power transfer phase was found,
                // even when no GET_CERTIFICATE list was returned.
                testobj.AddTest(cachingResult);
            }
            else
            {
                mainResult.UpdateTestResult(TestResult.eTCExecutionError);
                mainResult.UpdateTestDesc("BSUT could not enter into Power Trasfer phase, Verify the setup and rerun.");
                testobj.AddTest(mainResult);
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

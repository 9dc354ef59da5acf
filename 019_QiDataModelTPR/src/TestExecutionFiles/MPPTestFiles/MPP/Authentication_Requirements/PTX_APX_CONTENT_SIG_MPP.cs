/*
 * Runs the same authentication capture as the certificate chain test, then checks up to two
 * certificate messages. For each message, it decodes the manufacturer CA payload and leaf
 * signature elements into certificate objects and runs the shared field validation on them. It
 * then moves forward through the tester's Certificate_Chain assertion messages in time order, one
 * per certificate. An assertion with error status fails that certificate. A subtest that no check
 * touched is marked PASS, and one subtest per certificate is added to the test result.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    //Compute a SHA256 hash of the CERTIFICATE and CERTIFICATE_SIGNATURE sub-packets of the CHALLENGE_RESPONSE.
    public class PTX_APX_CONTENT_SIG_MPP : TCExecutionAbstract
    {
        #region Declarations

        #endregion
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this class never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Consent comes from the configured value, or otherwise from the operator's Yes to the
            // prompt below.
            bool empConsent = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.QITestSuiteTclAuthAPImodel, null);
            DialogResult dlgRes = DialogResult.None;
            if (!empConsent)
            {
                dlgRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (dlgRes == DialogResult.Yes)
                    empConsent = true;

            }
            if (empConsent)
            {
                // The service is started and stopped around the run under the test id, even when
                // the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType ptCoil = CoilType.PTU_A11;

                    // Uses the same coil, phase and constants as the chain test, so both
                    // validations work from the same kind of capture.
                    ObjComm.startTestCase_MPP(7, ptCoil, MPP_TestCase_Phase.Phase3_2_4_Power_Tx_Supporting_Authentication_5W, true, true);

                    // Caching doesn't work in collect data scenario. The same start packet messages are sent to Apx
                    if (QIHelper.QIAppmode == QIAppMode.Rec_WatchAndSave_mode)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    //wait till user places APx on the PTx
                    ObjComm.Pol_UserInteractions(TestAction.Trigger_UserAction, CoilType.PRU_Base, true, true);
                    // place the APX on to Coil A11.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_UserAction, ptCoil, true, true);
                    // Waits for messages with the ten-minute delay and the empty status list from
                    // AddStatusMsgs, then stores the capture for validation.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    //compile  all the msgs of test execution for Validation 
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.异Milli_Sec, ptCoil));
                    // Caching is enabled and disabled only in record mode, around the user actions
                    // and the wait.
                    if (QIHelper.QIAppmode == QIAppMode.Rec_WatchAndSave_mode)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without consent, the test is FAIL, and ValidateTest keeps that FAIL since no
                // helper exists.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return status;
        }

        public override bool ValidateTest()
        {
            {
                bool status = false;


                // Only the first helper is validated. With none, the result becomes
                // TestNotSupported unless it is already FAIL.
                if (qIvalidationhelpers.Count > 0)
                {
                    status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
                return status;
            }
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate Chain 1", 2);
            QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Root Certificate Hash", 2);

            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Manufacturer Certificate 1", 3);
            QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Product Unit Certificate 1", 4);

            try
            {
                //for sub test step 4
                int ChainId = 0;
                List<AuthMsg> authMessages = ObjComm.m_StrmSrv.AuthMsgList;
                authMessages = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, authMessages);
                var allCertificates = authMessages.FindAll(x => x.AuthMsgType == AuthenticationMsgType.SNDN_AUTH_CERTIFICATE);
                // Keeps only certificate messages after the helper's final execution count that
                // GetValidCertificates accepts.
                allCertificates = ObjComm.objhelper.GetValidCertificates(allCertificates);

                // Acts as a cursor into the assertion messages. Its start time is the lower bound
                // for the next Certificate_Chain search.
                AssersionMsg certificateChain = new AssersionMsg();


                // Fewer than two certificates marks the test TestNotSupported, but any
                // certificates found are still checked.
                if (allCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.TestNotSupported);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun", -1);
                }

                foreach (var certificateData in allCertificates)
                {
                    ChainId++;
                    // The subtest number follows ChainId, so the first certificate's subtest is 1
                    // and the second is 2.
                    QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Certificate {ChainId}", ChainId);
                    // A third certificate stops the loop, so at most two are checked.
                    if (ChainId > 2)
                    {
                        break;
                    }
                    if (certificateData != null)
                    {
                        var signingCertificate = ObjComm.objhelper.GetQIdecodedElement(certificateData.msgElements, MsgDecodedEnum.MFG_CA_PAYLOAD);
                        ManufacturerCACert manufacturerCertificateData = new ManufacturerCACert();
                        // If the element is missing, the certificate object is left without
                        // fields, and the field validation still runs on it.
                        if (signingCertificate != null)
                            manufacturerCertificateData.UpdateCertificateFields(signingCertificate.PayloadBytes);
                        var signaturefield = ObjComm.objhelper.GetQIdecodedElement(certificateData.msgElements, MsgDecodedEnum.LEAF_CERT_SIG);
                        ProductCACert productCertificateData = new ProductCACert();
                        if (signaturefield != null)
                            productCertificateData.UpdateCertificateFields(signaturefield.PayloadBytes);

                        // The shared field check writes its outcome into itest2 before the
                        // assertion is consulted.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(itest2, manufacturerCertificateData, productCertificateData);
                        // Each pass moves to the next CertificateChain assertion after the
                        // previous one, pairing assertions with chains in order; if none is found,
                        // the certificate is judged by its fields alone.
                        AssersionMsg nextChain = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Certificate_Chain && x.dStartTime > certificateChain.dStartTime);
                        // The cursor moves only when a later assertion exists, so the next
                        // certificate searches after the one just used.
                        certificateChain = nextChain ?? certificateChain;
                        // An error status on the paired assertion overrides the field check with
                        // FAIL and two failure descriptions.
                        if(nextChain != null && nextChain.AuthStat == Auth_Status.Error)
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            itest2.UpdateTestDesc("Failed to validate manufacturer certificate against WPC production root CA certificate",-1);
                             itest2.UpdateTestDesc("Failed to validate leaf certificate against manufacturer certificate",-1);
                        }
                    }
                    else
                    {
                        // A null certificate gets TestNotSupported on its own subtest rather than
                        // on the whole test.
                        itest2.UpdateTestResult(TestResult.TestNotSupported);
                        itest2.UpdateTestDesc($"Tester unable to find Certificate {ChainId}", -1);
                    }
                    // PASS is the default: a subtest that no check changed is marked PASS with
                    // both success descriptions.
                    if (itest2.TestResult == TestResult.NOT_EXECUTED)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc("Validated manufacturer certificate against WPC production root CA certificate",-1);
                        itest2.UpdateTestDesc("Validated leaf certificate against manufacturer certificate",-1);
                    }
                        // Every certificate's subtest is added, including ones for null entries.
                        qITest.AddTest(itest2);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, and the test result keeps whatever state it had
                // reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }

        #region Execution Phase wait time period
        /// <summary>
        /// Builds the status message for waitforvalidMsgs: an empty element list with the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> waitUntilStatusMsgs = new List<StatusMessageElement>();
            StatusMessage outMsg = new StatusMessage(waitUntilStatusMsgs, 1);
            return outMsg;
        }
        #endregion
    }
}

/*
 * Runs and checks a Qi MPP authentication test that captures certificate messages from two power
 * transmitter products and compares the ECC public keys in their leaf certificates.
 * ExecuteTestcase confirms authentication support from the ESDF configuration, or by asking the
 * user, and then drives the tester. It stores the captured messages in qIvalidationhelpers.
 * ValidateTest later passes the first stored helper to ValidateSubTest, which filters the streamed
 * authentication messages and decodes at most two certificates. ValidateSubTest then adds one
 * result per certificate, plus a key comparison, under the test case's result object.
 * ExecuteTestcase must run before ValidateTest, because ValidateTest has nothing to read until a
 * helper has been added.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static LordeLix.QIHelper;
using static ElteNor.QIHelper;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP
{
    namespace Authentication_Requirements
    {
        public class PTX_APX_CONTENT_KEY_MPP : TCExecutionAbstract
        {

            /// <summary>
            /// No preparation is needed before execution for this test case.
            /// </summary>
            public override void PreExecutionCheck()
            {
               
            }

            /// <summary>
            /// Always reports that validation may proceed.
            /// </summary>
            public override bool PreValidationCheck()
            {
                bool result = true;
                return result;
            }

            public override bool ExecuteTestcase()
            {

                bool result = false;

                // The configured flag is read first, and the user is asked only when it is false,
                // so a true value here skips the dialog.
                bool ptxSupportsAuthentication = AppController.projectConfiguration
                    .EsdfConfigurationModel
                    .TryExtractEsdfValue<bool>(ESDFElement.IsPTxDUTSupportsAuthentication, null);


                DialogResult authenticationmessageresult = DialogResult.None;

                if (!ptxSupportsAuthentication)
                {
                    // Only a Yes answer turns authentication support on; any other answer leads to
                    // the NA branch below.
                    authenticationmessageresult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?",
                                "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                  MessageBoxOptions.DefaultDesktopOnly, true);

                    if (authenticationmessageresult == DialogResult.Yes)
                        ptxSupportsAuthentication = true;

                }

                if (ptxSupportsAuthentication)
                {

                    // The service starts before the selection check, and Stop_Service below runs
                    // whenever this branch is taken, so the service is stopped even when the test
                    // case is not selected.
                    ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (uint)(ushort)VendorSpecificCmd.SystemSettingsChange);

                    if (testCase.TestResultObject.m_IsSelected)
                    {

                        CoilType coilselection = CoilType.AirGap;
                        // Starts the MPP capture phase for the product-unique RSID and ECC public
                        // key on the air-gap coil; ValidateSubTest later reads certificates from
                        // the messages this phase produces.
                        ObjComm.startTestCase_MPP(7, coilselection, MPP_TestCase_Phase.PTADRXProductUniqueRSIDandECCPublicKey, true, true);

                        // Caching is enabled only in automatic mode and disabled after the capture
                        // under the same mode check, so the two calls stay paired.
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Auto)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        // The user sees a popup for the PowerBuddy coil and then confirms setup
                        // readiness on the air-gap coil before any messages are collected.
                        ObjComm.Pol_UserInteractions(TestAction.TestcaseSuccessPopup, CoilType.PowerBuddy);

                        ObjComm.Pol_UserInteractions(TestAction.TestSetupReady, coilselection, true, true);

                        // Blocks with the ten-minute delay parameter and the status message from
                        // AddStatusMsgs, and only then are the updated messages read.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,
                                                            this.AddStatusMsgs());

                        // ValidateTest reads the helper stored here as qIvalidationhelpers[0];
                        // without it, validation reports the capture as incomplete.
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Nosubtest, coilselection));

                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Auto)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }

                    ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

                }
                else
                {

                    testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                    testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                }


                // result is never set to true, so this method returns false in every path;
                // outcomes are recorded on TestResultObject instead.
                return result;
            }


            public override bool ValidateTest()
            {
                bool result = false;

                // Only the first captured helper is validated. When nothing was captured, a test
                // already marked NA keeps that result, and any other state becomes Abortbyuser.
                if (qIvalidationhelpers.Count > 0)
                {
                    result = ValidateSubTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                    // After the subtests are attached, the object's current result is passed back
                    // to UpdateTestResult.
                    this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
                }
                else if (this.testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.Abortbyuser);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

                return result;
            }


            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool result = false;

                QITestResult qiTest_ValidCert = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Product Unit Certificate", (int)MPPAuthenticationTestcases.ProductCertificateExist);

                QITestResult qiTest_SubjectKeyINfo = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate SubjectPublicKeyInfo",
                                                      (int)MPPAuthenticationTestcases.SubjectPublicKeyInfoUnique);

                QITestResult qiTest_S2UKey = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate is EC Compressed or Uncompressed",
                                                      (int)MPPAuthenticationTestcases.S2UKey);


                try
                {
                    int certificateCount = 0;
                    // The streamed authentication messages are narrowed in three steps: first to
                    // those after this helper's final execution count, then to CERTIFICATE
                    // messages, then to those GetValidCertificates keeps.
                    var authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                    authMsgList = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, authMsgList);

                    List<AuthMsg> AuthMessages = authMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                    AuthMessages = ObjComm.objhelper.GetValidCertificates(AuthMessages);

                    // When there are fewer than two valid certificates, the parent result is
                    // marked Abortbyuser, but the loop and the comparison still run and add their
                    // own results.
                    if (AuthMessages?.Count < 2)
                    {
                        qITest.UpdateTestResult(TestResult.Abortbyuser);
                        qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting" +
                       " Authentication from the same manufacturer, verify setup and rerun");

                    }

                    string firstLeafPublicKey = "";
                    string secondLeafPublicKey = "";

                    foreach (var authMsg in AuthMessages)
                    {

                        // The counter rises before the limit check, so a third certificate creates
                        // a result that is never added; with three valid certificates, results 1
                        // and 2 are added and the loop exits on the third.
                        certificateCount++;

                        QITestResult test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", certificateCount),
                                                     certificateCount);

                        CertificateFieldElement leafFieldElement = new CertificateFieldElement();

                        if (certificateCount > 2)
                            break;

                        if (authMsg != null)
                        {
                            // Field1 is decoded into a manufacturer CA certificate and Field2 into
                            // a product CA certificate; a missing field leaves the matching object
                            // unfilled.
                            var payload = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements,
                                                              MsgDecodedEnum.ProductCACert_Field1);

                            ManufacturerCACert manCertChainObj = new ManufacturerCACert();

                            if (payload != null)
                                manCertChainObj.UpdateCertificateFields(payload.PayloadBytes);

                            var chainPayload = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements,
                                                                      MsgDecodedEnum.ProductCACert_Field2);


                            ProductCACert certchainobj = new ProductCACert();

                            if (chainPayload != null)
                                certchainobj.UpdateCertificateFields(chainPayload.PayloadBytes);

                            // Only the leaf SubjectPublicKeyInfo field is checked, and the check
                            // writes its outcome into this certificate's result.
                            List<MsgDecodedEnum> cerFields = new List<MsgDecodedEnum>() { MsgDecodedEnum.Product_leafCert_SubjectPublicKeyInfo };

                            ObjComm.objhelper.validateAuthenticationCertificateFields(test, manCertChainObj, certchainobj
                                                                                              ,cerFields);


                            // Find returns null when the field was not decoded; the key is then
                            // left empty.
                            leafFieldElement = certchainobj.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.Product_leafCert_SubjectPublicKeyInfo);

                            // The first certificate's key goes to firstLeafPublicKey and the
                            // second's to secondLeafPublicKey; the comparison below uses only
                            // these two strings.
                            if (certificateCount > 1)
                                secondLeafPublicKey =  leafFieldElement?.DecodedData ?? "";
                            else
                                firstLeafPublicKey = leafFieldElement?.DecodedData ?? "";

                        }
                        else
                        {
                            test.UpdateTestResult(TestResult.Abortbyuser);
                            test.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificateCount));
                        }

                        // A passing certificate check is reported as Comment with a note, not as
                        // PASS.
                        if(test.TestResult == TestResult.PASS)
                        {
                            test.UpdateTestResult(TestResult.Comment);
                            test.UpdateTestDesc("Leaf certificate contains an unique and valid ECC public key value.");
                        }

                        qITest.AddTest(test);
                    }


                    // With two or more certificates, equal keys mark the comparison NA and
                    // different keys mark it Comment; both keys are then appended to its
                    // description.
                    if (AuthMessages?.Count > 1)
                    {
                        if (firstLeafPublicKey == secondLeafPublicKey)
                        {
                            qiTest_SubjectKeyINfo.UpdateTestResult(TestResult.NA);
                            qiTest_SubjectKeyINfo.UpdateTestDesc("PublicKeyInfo of Leafs are same");

                        }
                        else
                        {
                            qiTest_SubjectKeyINfo.UpdateTestResult(TestResult.Comment);
                            qiTest_SubjectKeyINfo.UpdateTestDesc("PublicKeyInfo of Leafs are Unique");
                        }

                        qiTest_SubjectKeyINfo.UpdateTestDesc("Certificate Chain 1 public key: " + firstLeafPublicKey);
                        qiTest_SubjectKeyINfo.UpdateTestDesc("Certificate Chain 2 public key: " + secondLeafPublicKey);
                    }
                    else
                    {
                        // With at most one certificate, no comparison is made and the subtest is
                        // marked Abortbyuser.
                        qiTest_SubjectKeyINfo.UpdateTestResult(TestResult.Abortbyuser);
                        qiTest_SubjectKeyINfo.UpdateTestDesc("Two Certificates were not located as expected");
                    }

                    qITest.AddTest(qiTest_SubjectKeyINfo);


                }
                catch (Exception e)
                {
                    // An exception is only logged. Results already added to qITest stay attached,
                    // and the key comparison is not added.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
                }

                // Stays false in every path; results are carried by qITest.
                return result;
            }
            /// <summary>
            /// Builds the status message passed to waitforvalidMsgs, with an empty element list and
            /// the value 1.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {

                List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

                return new StatusMessage(statusMessageElements, 1);

            }


        }

    }
}

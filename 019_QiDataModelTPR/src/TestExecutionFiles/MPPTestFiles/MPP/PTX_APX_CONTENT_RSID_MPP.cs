/*
 * Runs and checks a Qi MPP authentication test that captures certificate messages from two power
 * transmitter products and compares the serial-number field of their leaf certificates, which is
 * reported as the RSID. ExecuteTestcase confirms authentication support from the ESDF
 * configuration or by a Yes/No prompt, and then runs the tester capture. It stores the captured
 * messages in qIvalidationhelpers. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest filters the streamed authentication messages, records a result for each of at
 * most two certificates, and adds an RSID comparison. ExecuteTestcase must run first, since
 * validation with no stored helper reports an incomplete capture.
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
        public class PTX_APX_CONTENT_RSID_MPP : TCExecutionAbstract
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

                // The user is asked only when this configured flag is false; a true value goes
                // straight to the capture.
                bool ptxSupportsAuthentication = AppController.projectConfiguration
                    .EsdfConfigurationModel
                    .TryExtractEsdfValue<bool>(ESDFElement.IsPTxDUTSupportsAuthentication, null);

                 DialogResult authenticationmessageresult = DialogResult.None;

                if (!ptxSupportsAuthentication)
                {
                    authenticationmessageresult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?",
                                "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                                  MessageBoxOptions.DefaultDesktopOnly,true);

                    // Only a Yes answer enables the capture; otherwise the test case is marked NA
                    // below.
                    if (authenticationmessageresult == DialogResult.Yes)
                        ptxSupportsAuthentication = true;

                }

                if (ptxSupportsAuthentication)
                {

                    // Stop_Service is called at the end of this branch whether or not the test
                    // case is selected, so the start and stop stay paired.
                    ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, (uint)(ushort)VendorSpecificCmd.SystemSettingsChange);

                    if (testCase.TestResultObject.m_IsSelected)
                    {

                        CoilType coilselection = CoilType.AirGap;
                        // Starts the capture phase for the product-unique RSID and ECC public key
                        // on the air-gap coil, and ValidateSubTest reads the certificates from it.
                        ObjComm.startTestCase_MPP(7, coilselection, MPP_TestCase_Phase.PTADRXProductUniqueRSIDandECCPublicKey, true, true);

                        // Caching is enabled only in automatic mode and disabled again under the
                        // same check after the capture.
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.Auto)
                            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);


                        // The PowerBuddy popup and the air-gap setup confirmation both come before
                        // waiting for messages.
                        ObjComm.Pol_UserInteractions(TestAction.TestcaseSuccessPopup, CoilType.PowerBuddy);

                        ObjComm.Pol_UserInteractions(TestAction.TestSetupReady, coilselection, true, true);

                        // Waits using the ten-minute delay parameter and the status message built
                        // by AddStatusMsgs before the updated messages are read.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount,
                                                            this.AddStatusMsgs());

                        // ValidateTest reads this helper as qIvalidationhelpers[0].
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

                // result is never set to true, so the return is false in every path; outcomes are
                // held on TestResultObject.
                return result;
            }


            public override bool ValidateTest()
            {
                bool result = false;

                // Only the first helper is validated. Without one, an NA result stays NA, and any
                // other result becomes Abortbyuser.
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

                QITestResult qiTest_Length = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Length of RSID", (int)MPPAuthenticationTestcases.RSIDLength);

                QITestResult qiTest_RSIDCompare = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Compare RSID of Leafs",
                                                      (int)MPPAuthenticationTestcases.RSIDNotEqual);


                try
                {
                    int certificateCount = 0;
                    // The message list is cut to those after this helper's final execution count,
                    // then to CERTIFICATE messages, then to those GetValidCertificates keeps.
                    var authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                    authMsgList = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, authMsgList);

                    List<AuthMsg> AuthMessages = authMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                    AuthMessages = ObjComm.objhelper.GetValidCertificates(AuthMessages);

                    // When there are fewer than two valid certificates, the parent is marked
                    // Abortbyuser, but processing continues and the comparison records its own
                    // outcome.
                    if (AuthMessages?.Count < 2)
                    {
                        qITest.UpdateTestResult(TestResult.Abortbyuser);
                        qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting" +
                       " Authentication from the same manufacturer, verify setup and rerun");

                    }

                    string firstLeafRSID = "";
                    string secondLeafRSID = "";

                    foreach (var authMsg in AuthMessages)
                    {

                        // The counter rises before the limit check, so with three certificates the
                        // third creates a result that is never added, and only results 1 and 2
                        // reach qITest.
                        certificateCount++;

                        QITestResult test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", certificateCount),
                                                     certificateCount);

                        CertificateFieldElement leafFieldElement = new CertificateFieldElement();

                        if (certificateCount > 2)
                            break;

                        if (authMsg != null)
                        {
                            // Field1 fills a manufacturer CA certificate and Field2 a product CA
                            // certificate; a field that is absent leaves its object unfilled.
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

                            // Only the leaf serial-number field is validated, and its outcome is
                            // written into this certificate's result.
                            List<MsgDecodedEnum> cerFields = new List<MsgDecodedEnum>() { MsgDecodedEnum.Product_leafCert_SerialNumber };

                            ObjComm.objhelper.validateAuthenticationCertificateFields(test, manCertChainObj, certchainobj
                                                                                              , cerFields);


                            // A missing serial field makes Find return null. The following
                            // DecodedData access then throws into the catch, which records the
                            // RSID comparison as not done.
                            leafFieldElement = certchainobj.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.Product_leafCert_SerialNumber);

                            // Certificate 1 fills firstLeafRSID and certificate 2 fills
                            // secondLeafRSID.
                            if (certificateCount > 1)
                                secondLeafRSID = leafFieldElement.DecodedData;
                            else
                                firstLeafRSID = leafFieldElement.DecodedData;

                        }
                        else
                        {
                            test.UpdateTestResult(TestResult.Abortbyuser);
                            test.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificateCount));
                        }

                        // A passing certificate is reported as Comment with the decoded RSID text
                        // from this iteration's field.
                        if (test.TestResult == TestResult.PASS)
                        {
                            test.UpdateTestResult(TestResult.Comment);
                            test.UpdateTestDesc("RSID value is " + leafFieldElement.DecodedData);
                        }

                        qITest.AddTest(test);
                    }


                    // With two or more certificates, equal RSIDs mark the comparison NA and
                    // different ones mark it Comment.
                    if (AuthMessages?.Count > 1)
                    {
                        if (firstLeafRSID == secondLeafRSID)
                        {
                            qiTest_RSIDCompare.UpdateTestResult(TestResult.NA);
                            qiTest_RSIDCompare.UpdateTestDesc("RSID of Leafs are same");

                        }
                        else
                        {
                            qiTest_RSIDCompare.UpdateTestResult(TestResult.Comment);
                            qiTest_RSIDCompare.UpdateTestDesc("RSID of Leafs are Unique");
                        }

                    }
                    else
                    {
                        // With at most one certificate, no comparison is made and the result is
                        // Abortbyuser.
                        qiTest_RSIDCompare.UpdateTestResult(TestResult.Abortbyuser);
                        qiTest_RSIDCompare.UpdateTestDesc("Two Certificates were not located as expected");
                    }

                    qITest.AddTest(qiTest_RSIDCompare);


                }
                catch (Exception e)
                {
                    // The error is logged and the RSID comparison is added as not done. Partial
                    // results already added stay attached to qITest.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
                    qiTest_RSIDCompare.UpdateTestResult(TestResult.Abortbyuser);
                    qiTest_RSIDCompare.UpdateTestDesc("Tester unable to read RSID of Leafs");
                    qITest.AddTest(qiTest_RSIDCompare);
                }

                // Stays false in every path; outcomes are carried by qITest.
                return result;
            }
            /// <summary>
            /// Builds the status message for waitforvalidMsgs, with an empty element list and the
            /// value 1.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {

                List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

                return new StatusMessage(statusMessageElements, 1);

            }


        }

    }
}

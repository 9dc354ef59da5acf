/*
 * Checks that the leaf certificates an MPP power transmitter sends during authentication carry the
 * subject common name, TAFI and user ID attributes. ExecuteTestcase checks for authentication
 * support through the ESDF configuration or a Yes/No prompt, captures negotiation-phase traffic
 * and stores a validation helper. ValidateTest then hands the first helper to ValidateSubTest.
 * That method narrows the stream service's authentication messages to valid certificate chain
 * messages after the helper's final execution count, and records one child result per certificate,
 * for at most two.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QiDataResultsModel;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CONTENT_SUBJECT_MPP : TCExecutionAbstract
    {

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The prompt below is a fallback used only when the ESDF configuration does not report
            // authentication support.
            bool Authpresent = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            DialogResult result = DialogResult.None;
            if (!Authpresent)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);
                if (result == DialogResult.Yes)
                    Authpresent = true;
            }
            if (Authpresent)
            {
                // Paired with Stop_Service below, which runs whether or not the test case is
                // selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // An unselected test case stores no helper, which ValidateTest reports as FAIL.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    var CoilMode = CoilType.TxLoadingCoil;
                    ObjComm.startTestCase_MPP(7, CoilMode, MPP_TestCase_Phase.Negotiation_Phase);
                    // Metrics mode caches only during the capture steps, and caching is turned off
                    // after the helper is stored.
                    if (QIHelper.QIAppmode == QIAppMode.Metrics)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    //Step3
                    ObjComm.Pol_UserInteractions(TestAction.ApplyCOMMTXOnly, CoilType.TxChargingCoil);
                    //Step4
                    ObjComm.Pol_UserInteractions(TestAction.ApplySKFWithoutM0TM1, CoilMode);
                    //Step5
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The stored helper carries the captured messages, SubTestA and the loading
                    // coil, even though the communication step above used the charging coil.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTestA, CoilMode));
                    if (QIHelper.QIAppmode == QIAppMode.Metrics)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }

            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            // ret is never changed, so the verdict is read from the test result object, not from
            // this return value.
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result ValidateSubTest left on the test result object.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // An NA from the unsupported-authentication path is kept; any other state without
                // a helper becomes FAIL.
                if (this.testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return ret;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            QITestResult certTest = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Product Unit Certificate"), 1);
            QITestResult leafTestCN = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate SubjectAttribute1"), 2);
            QITestResult leafTestTAFI = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate SubjectAttribute2"), 3);
            QITestResult leafTestUID = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate SubjectAttribute3"), 4);
            try
            {
                int CertCount = 0;
                List<AuthMsg> AuthCertificateData = ObjComm.m_StrmSrv.AuthMsgList;  //get  Auth decoded Message
                // Drops authentication messages recorded before this run's final execution count,
                // so that earlier runs are not validated.
                AuthCertificateData = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, AuthCertificateData);
                List<AuthMsg> validCertificates = AuthCertificateData.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateChainMessage);
                //Get valid certificates which contain decoded fields
                validCertificates = ObjComm.objhelper.GetValidCertificates(validCertificates);

                // With fewer than two certificates the parent is marked FAIL, but any certificate
                // present is still evaluated below.
                if (validCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (AuthMsg msg in validCertificates)
                {
                    CertCount++;
                    // Built before the count check, so the result for a third certificate is
                    // dropped by the break.
                    var CertificateXX = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", CertCount)), CertCount);
                    if (CertCount > 2)
                        break;
                    else if (msg != null)
                    {
                        #region Decode Certificates
                        var MCcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.Manufacturer_CA_Certificate);
                        var ManufacturerCert = new ManufacturerCACert();
                        // If either decoded element is missing, an unfilled certificate object is
                        // passed to the validation.
                        if (MCcert != null)
                            ManufacturerCert.UpdateCertificateFields(MCcert.PayloadBytes);

                        var PTcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.ProductCACertificate);
                        var Certificate = new ProductCACert();
                        if (PTcert != null)
                            Certificate.UpdateCertificateFields(PTcert.PayloadBytes);
                        #endregion

                        // The shared helper checks these three subject fields of the product
                        // certificate and writes its verdict onto CertificateXX.
                        List<MsgDecodedEnum> FieldsToVerify = new List<MsgDecodedEnum>()
                        { MsgDecodedEnum.CommonName, MsgDecodedEnum.TAFI, MsgDecodedEnum.UserID};

                        ObjComm.objhelper.validateAuthenticationCertificateFields(CertificateXX, ManufacturerCert, Certificate, FieldsToVerify);
                    }
                    else
                    {
                        CertificateXX.UpdateTestResult(TestResult.FAIL);
                        CertificateXX.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", CertCount));
                    }
                    // A PASS from the helper is relabeled SubTestA with a description of the
                    // subject attributes that were found.
                    if (CertificateXX.TestResult == TestResult.PASS)
                    {
                        CertificateXX.UpdateTestResult(TestResult.SubTestA);
                        CertificateXX.UpdateTestDesc("Leaf Certificate subject DN contains X.500 common name attribute, X.500 tagAfi attribute and LDAP userID attribute");
                    }
                    qITest.AddTest(CertificateXX);
                }

            }
            catch (Exception ex)
            {
                // An exception ends validation; it is logged under the ValidateTest label and ret
                // stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationDebug, (testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString()));
            }
            return ret;
        }

        /// <summary>
        /// Supplies waitforvalidMsgs with an empty expected-element list and a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> messagesExpected = new List<StatusMessageElement>();

            StatusMessage statusMessage = new StatusMessage(messagesExpected, 1);

            return statusMessage;
        }

    }
}

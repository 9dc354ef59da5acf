/*
 * Runs an authentication compliance check on an MPP power transmitter. It confirms that
 * authentication is supported, drives the tester through the negotiation phase to capture
 * certificate chain messages, then checks the signature, ECC public key and version fields of up
 * to two leaf certificates. ExecuteTestcase captures the traffic and stores a validation helper in
 * qIvalidationhelpers. ValidateTest must run afterwards and hands the first stored helper to
 * ValidateSubTest. If the test was not selected or nothing was captured, that list stays empty and
 * ValidateTest marks FAIL, unless ExecuteTestcase already set NA; verdicts live on QITestResult
 * objects and the boolean returns stay false.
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
    public class PTX_APX_CONTENT_ATTR_001_MPP : TCExecutionAbstract
    {

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // The ESDF configuration is read first, and the dialog below opens only when it does
            // not report authentication support, so a project configured for authentication skips
            // the prompt.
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
                // The tester service is started for this test id, and Stop_Service below pairs
                // with it whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                // When the test case is not selected, no helper is stored, and ValidateTest later
                // turns that into a FAIL.
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    var CoilMode = CoilType.TxLoadingCoil;
                    ObjComm.startTestCase_MPP(7, CoilMode, MPP_TestCase_Phase.Negotiation_Phase);
                    // In Metrics mode, caching is switched on only around the capture steps and
                    // switched off again after the helper is stored.
                    if (QIHelper.QIAppmode == QIAppMode.Metrics)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    //Step3
                    ObjComm.Pol_UserInteractions(TestAction.ApplyCOMMTXOnly, CoilType.TxChargingCoil);
                    //Step4
                    ObjComm.Pol_UserInteractions(TestAction.ApplySKFWithoutM0TM1, CoilMode);
                    //Step5
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // The helper snapshots the messages gathered by waitforvalidMsgs, tagged with
                    // SubTestA and the loading coil, so validation can later trim the message
                    // stream to this run.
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

            // ret is never assigned, so this method returns false on every path and outcomes are
            // read from the test result object instead.
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            // Only the first helper is validated, and ExecuteTestcase adds at most one per run.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubTest left on the test result object.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // NA here means ExecuteTestcase found no authentication support, so that verdict
                // is kept rather than overwritten with FAIL.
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
            QITestResult leafTestA = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate Signature"), 2);
            QITestResult leafTestB = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate ECC Public Key"), 3);
            QITestResult leafTestC = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate Version"), 4);
            try
            {
                int CertCount = 0;
                List<AuthMsg> AuthCertificateData = ObjComm.m_StrmSrv.AuthMsgList;  //get  Auth decoded Message
                // The stream service holds every decoded authentication message, and this narrows
                // the list to messages after the helper's final execution count so that earlier
                // runs are not validated.
                AuthCertificateData = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, AuthCertificateData);

                List<AuthMsg> validCertificates = AuthCertificateData.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateChainMessage);
                //Get valid certificates which contain decoded fields
                validCertificates = ObjComm.objhelper.GetValidCertificates(validCertificates);

                // With fewer than two certificates the parent result is marked FAIL, but the loop
                // still evaluates whatever certificates the list holds.
                if (validCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg msg in validCertificates)
                {
                    CertCount++;
                    // The per-certificate result is built before the count check, so for a third
                    // certificate it is created and then dropped by the break; only certificates 1
                    // and 2 are reported.
                    var CertificateXX = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", CertCount)), CertCount);
                    if (CertCount > 2)
                        break;
                    else if (msg != null)
                    {
                        var MCcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.Manufacturer_CA_Certificate);
                        var ManufacturerCert = new ManufacturerCACert();
                        // A missing decoded element leaves the newly constructed certificate
                        // object unfilled, and that object is still passed to the field
                        // validation.
                        if (MCcert != null)
                            ManufacturerCert.UpdateCertificateFields(MCcert.PayloadBytes);

                        var PTcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.ProductCACertificate);
                        var Certificate = new ProductCACert();
                        if (PTcert != null)
                            Certificate.UpdateCertificateFields(PTcert.PayloadBytes);

                        // The shared helper checks these three product certificate fields with the
                        // manufacturer certificate also supplied, and writes its verdict onto
                        // CertificateXX.
                        List<MsgDecodedEnum> FieldsToVerify = new List<MsgDecodedEnum>()
                        { MsgDecodedEnum.CertificateSignature, MsgDecodedEnum.ECCPublicKey, MsgDecodedEnum.Version};

                        ObjComm.objhelper.validateAuthenticationCertificateFields(CertificateXX, ManufacturerCert, Certificate, FieldsToVerify);
                    }
                    else
                    {
                        CertificateXX.UpdateTestResult(TestResult.FAIL);
                        CertificateXX.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", CertCount));
                    }
                    // A PASS from the helper is relabeled SubTestA and given one description for
                    // each verified field.
                    if (CertificateXX.TestResult == TestResult.PASS)
                    {
                        CertificateXX.UpdateTestResult(TestResult.SubTestA);
                        CertificateXX.UpdateTestDesc("Leaf Certificates Signature is ECDSA-SHA256");
                        CertificateXX.UpdateTestDesc("Leaf Certificates ECC public key specified with NISTp256");
                        CertificateXX.UpdateTestDesc("Leaf Certificates specifier for X.509version 3 certificate");
                    }
                    qITest.AddTest(CertificateXX);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation early; it is logged under the ValidateTest label
                // and ret stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ApplicationDebug, (testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString()));
            }
            return ret;
        }

        /// <summary>
        /// Builds the expected-status argument for waitforvalidMsgs from an empty expected-element
        /// list and a count of 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> messagesExpected = new List<StatusMessageElement>();

            StatusMessage statusMessage = new StatusMessage(messagesExpected, 1);

            return statusMessage;
        }

        /// <summary>
        /// Returns exactly totalDequebytes bytes from the front of the queue, or an empty list with
        /// the queue untouched when fewer bytes are queued. For example, with 5 bytes queued, a
        /// request for 3 returns the first three and leaves two, while a request for 6 returns
        /// nothing and removes nothing.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> returnstream = new List<byte>();

            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    returnstream.Add(QueRawdata.Dequeue());
                }
            }
            return returnstream;
        }
    }
}

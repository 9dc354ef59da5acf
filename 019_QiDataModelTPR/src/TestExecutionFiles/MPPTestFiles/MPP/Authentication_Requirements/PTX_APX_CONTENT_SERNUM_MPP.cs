/*
 * Checks the serial numbers of the leaf certificates an MPP power transmitter sends during
 * authentication. Each of up to two certificates must carry a positive serial number, and the two
 * numbers must differ. ExecuteTestcase confirms authentication support, runs the negotiation-phase
 * capture and stores one validation helper. ValidateTest passes the first helper to
 * ValidateSubTest, which evaluates the certificate chain messages recorded after that helper's
 * final execution count. Each certificate gets its own child result, followed by a comparison
 * result; positive outcomes are recorded as SubTestA and values that cannot be verified as NA.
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
    public class PTX_APX_CONTENT_SERNUM_MPP : TCExecutionAbstract
    {

        public override void PreExecutionCheck() { }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Support is taken from the ESDF configuration; the user is asked only when it is not
            // reported, and answering Yes runs the test anyway.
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
                // Started for this test id, and Stop_Service below pairs with it even when the
                // test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    // Capture sequence: start the MPP negotiation phase on the loading coil, apply
                    // communication on the charging coil, apply the loading coil step, then wait
                    // up to the ten-minute timing parameter for messages.
                    var CoilMode = CoilType.TxLoadingCoil;
                    ObjComm.startTestCase_MPP(7, CoilMode, MPP_TestCase_Phase.Negotiation_Phase);
                    if (QIHelper.QIAppmode == QIAppMode.Metrics)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                    //Step3
                    ObjComm.Pol_UserInteractions(TestAction.ApplyCOMMTXOnly, CoilType.TxChargingCoil);
                    //Step4
                    ObjComm.Pol_UserInteractions(TestAction.ApplySKFWithoutM0TM1, CoilMode);
                    //Step5
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the captured messages, and ValidateSubTest relies on this helper to
                    // discard authentication messages from earlier runs.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTestA, CoilMode));
                    if (QIHelper.QIAppmode == QIAppMode.Metrics)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }

            else
            {
                // The NA set here is what ValidateTest checks so that an inapplicable test is not
                // turned into a FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }
            return ret;
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            // An empty helper list means no capture took place, which is recorded as FAIL unless
            // NA was already set.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(this.testCase.TestResultObject, qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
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
            QITestResult leafTest = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Verify Leaf Certificate Serial Number"), 2);
            QITestResult othertest = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + "Compare Leaf Certificate Serial Numbers"), 2);
            try
            {
                // These hold the decoded serial strings of certificates 1 and 2 for the comparison
                // after the loop; both start as empty strings.
                string certificateSerialNumberFirst = "";
                string certificateSerialNumberSecond = "";
                int CertCount = 0;
                List<AuthMsg> AuthCertificateData = ObjComm.m_StrmSrv.AuthMsgList;  //get  Auth decoded Message
                AuthCertificateData = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, AuthCertificateData);
                List<AuthMsg> validCertificates = AuthCertificateData.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateChainMessage);
                //Get valid certificates which contain decoded fields
                validCertificates = ObjComm.objhelper.GetValidCertificates(validCertificates);

                // With fewer than two certificates the parent is marked FAIL, while the loop still
                // reports each certificate that is present.
                if (validCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (AuthMsg msg in validCertificates)
                {
                    CertCount++;
                    // The result is created before the break, so the result for a third
                    // certificate is discarded and never added.
                    var CertificateXX = new QITestResult((testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", CertCount)), CertCount);
                    if (CertCount > 2)
                        break;
                    else if (msg != null)
                    {
                        #region Decode Certificates
                        var MCcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.Manufacturer_CA_Certificate);
                        var ManufacturerCert = new ManufacturerCACert();
                        if (MCcert != null)
                            ManufacturerCert.UpdateCertificateFields(MCcert.PayloadBytes);

                        var PTcert = ObjComm.objhelper.GetQIdecodedElement(msg.msgElements, MsgDecodedEnum.ProductCACertificate);
                        var Certificate = new ProductCACert();
                        if (PTcert != null)
                            Certificate.UpdateCertificateFields(PTcert.PayloadBytes);
                        #endregion

                        List<MsgDecodedEnum> FieldsToVerify = new List<MsgDecodedEnum>()
                        { MsgDecodedEnum.CertificateSerialNumber};

                        ObjComm.objhelper.validateAuthenticationCertificateFields(CertificateXX, ManufacturerCert, Certificate, FieldsToVerify);
                        // DecodedData is the decoded text form of the serial, and the Value read
                        // below holds its raw bytes.
                        var CertificateSerialNumber = Certificate.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.CertificateSerialNumber).DecodedData;
                        // Certificate 1 fills certificateSerialNumberFirst and certificate 2 fills
                        // certificateSerialNumberSecond; the break on the third stops any later
                        // overwrite.
                        if (CertCount > 1)
                            certificateSerialNumberSecond = CertificateSerialNumber;
                        else
                            certificateSerialNumberFirst = CertificateSerialNumber;

                        // A decoded serial that contains a hyphen is reported as NA with its text,
                        // without parsing it or checking its raw bytes.
                        if (!(CertificateSerialNumber.Contains('-')))
                        {
                            if (!String.IsNullOrEmpty(CertificateSerialNumber))
                            {
                                try
                                {
                                    var certificateSerialNumberToBeVerified = Certificate.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.CertificateSerialNumber).Value;

                                    // decimal.Parse throws on text that is not a number, and the
                                    // inner catch records that as FAIL with "Invalid Serial
                                    // number".
                                    decimal certificateSerialNumber = decimal.Parse(CertificateSerialNumber);
                                    // Raw serial bytes equal to this nine-byte list are reported
                                    // as NA rather than SubTestA.
                                    List<byte> doNotVerifyByte = new List<byte>() { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

                                    // SubTestA needs both a parsed value of at least 1 and raw
                                    // bytes that differ from the list, so a parsed 0 or a match
                                    // with the list falls through to NA.
                                    if (certificateSerialNumber >= 1 && !certificateSerialNumberToBeVerified.SequenceEqual(doNotVerifyByte))
                                    {
                                        CertificateXX.UpdateTestResult(TestResult.SubTestA);

                                        // BitConverter.ToString joins the bytes as
                                        // hyphen-separated hex pairs and Replace removes the
                                        // hyphens. For example, bytes 0x01 and 0x2F become
                                        // "01-2F", then "012F", and are shown as 0x012F.
                                        string certificateSerialNumberFormatted = BitConverter.ToString(certificateSerialNumberToBeVerified.ToArray(), 0, certificateSerialNumberToBeVerified.Count);
                                        certificateSerialNumberFormatted = certificateSerialNumberFormatted.Replace("-", "");

                                        CertificateXX.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + certificateSerialNumberFormatted);
                                    }
                                    else
                                    {
                                        CertificateXX.UpdateTestResult(TestResult.NA);

                                        string certificateSerialNumberFormatted = BitConverter.ToString(certificateSerialNumberToBeVerified.ToArray(), 0, certificateSerialNumberToBeVerified.Count);
                                        certificateSerialNumberFormatted = certificateSerialNumberFormatted.Replace("-", "");

                                        CertificateXX.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + certificateSerialNumberFormatted);
                                    }
                                }
                                catch (Exception)
                                {
                                    CertificateXX.UpdateTestResult(TestResult.FAIL);
                                    CertificateXX.UpdateTestDesc("Invalid Serial number");
                                }

                            }
                            else
                            {
                                // An empty decoded serial means no usable value was read from the
                                // certificate.
                                CertificateXX.UpdateTestResult(TestResult.FAIL);
                                CertificateXX.UpdateTestDesc("Received improper Leaf Certificate");
                            }
                        }
                        else
                        {
                            CertificateXX.UpdateTestResult(TestResult.NA);
                            CertificateXX.UpdateTestDesc("Received Leaf Certificate's Serial Number is " + CertificateSerialNumber);

                        }
                    }
                    else
                    {
                        CertificateXX.UpdateTestResult(TestResult.FAIL);
                        CertificateXX.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", CertCount));
                    }
                    // Only a PASS left by the field validation is relabeled here; a result already
                    // set to SubTestA, NA or FAIL above keeps its value.
                    if (CertificateXX.TestResult == TestResult.PASS)
                    {
                        CertificateXX.UpdateTestResult(TestResult.SubTestA);
                        CertificateXX.UpdateTestDesc("Leaf certificate Serial Number is positive");
                    }
                    qITest.AddTest(CertificateXX);
                }
                // The comparison needs more than one valid certificate; with only one, it is
                // skipped and FAIL is recorded instead.
                if (validCertificates?.Count > 1)
                {
                    // The two decoded strings are compared as text, and equal serials give NA
                    // rather than FAIL.
                    if (certificateSerialNumberFirst != certificateSerialNumberSecond)
                    {
                        othertest.UpdateTestResult(TestResult.SubTestA);
                        othertest.UpdateTestDesc("Serial Numbers in certificates are different");
                    }
                    else
                    {
                        othertest.UpdateTestResult(TestResult.NA);
                        othertest.UpdateTestDesc("Serial Numbers in Certificates are same");
                    }
                }
                else
                {
                    othertest.UpdateTestResult(TestResult.FAIL);
                    othertest.UpdateTestDesc("Two Certificates were not located as expected");
                }
                qITest.AddTest(othertest);
                // The parent is relabeled SubTestA only when the aggregated result is PASS.
                if (qITest.TestResult == TestResult.PASS)
                {
                    qITest.UpdateTestResult(TestResult.SubTestA);
                    qITest.UpdateTestDesc("Leaf certificates Serial numbers are unique and positive");
                }


            }
            catch (Exception ex)
            {
                // An exception outside the inner parse block stops the loop early and is logged
                // under the ValidateTest label, and ret stays false.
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

/*
 * Runs an MPP authentication test that captures a transmitter's certificates and checks the first
 * two of them: the field check, the PTMC (the first four bytes of the IssuerName) and the Qi-ID
 * (the first six characters of the SubjectName). The constructor caches the Qi-ID from the ESDF.
 * ExecuteTestcase confirms authentication support, drives the tester through a remove-and-place
 * cycle and stores the captured messages as a validation helper. ValidateTest then passes the
 * first helper to ValidateSubTest, which adds a certificate, PTMC and Qi-ID result per certificate
 * to the test result. ExecuteTestcase must run first, because validation only has data once a
 * helper has been added.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    public class PTX_APX_CONTENT_SUB_REG_MPP : TCExecutionAbstract
    {
        /// <summary>
        /// Qi-ID text read from the ESDF when the object is built. ValidateSubTest parses it as
        /// hexadecimal and compares it with each leaf's subject. If it is null or not hex, every
        /// Qi-ID result is Inconclusive.
        /// </summary>
        private string qiID;

        public PTX_APX_CONTENT_SUB_REG_MPP()
        {
            qiID = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.QIID, null);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Authentication support comes from the ESDF, or from the operator answering Yes when the
        /// ESDF says no. Without either, the test is marked FAIL and nothing is captured. The
        /// method returns false on every path, so callers read the outcome from the test result and
        /// the helper list.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            bool authenticationSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupported, null);
            DialogResult answer = DialogResult.None;
            if (!authenticationSupported)
            {
                answer = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
                if (answer == DialogResult.Yes)
                    authenticationSupported = true;
            }

            if (authenticationSupported)
            {
                // The service is started and stopped whether or not the test is selected. Only the
                // capture in between depends on m_IsSelected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coilType = CoilType.MPP_TPR;
                    ObjComm.startTestCase_MPP(7, coilType, MPP_TestCase_Phase.Authentication, true, true, null, 0, 0, false, true, -1);
                    // In Ethernet mode, caching is switched on only around the remove, place and
                    // wait sequence. It is turned off again after the messages are stored.
                    if (QIHelper.QIAppmode == QIAppMode.Ethernet)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    // The operator removes whatever is on the pad and then places the MPP test
                    // coil, so the messages that are waited for come from a fresh placement.
                    ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores a snapshot of the messages captured so far. ValidateTest reads only
                    // the first helper in the list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                    if (QIHelper.QIAppmode == QIAppMode.Ethernet)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return result;
        }

        /// <summary>
        /// With a captured helper, the first one is validated and the result object's current
        /// result is re-applied through UpdateTestResult. With no helper, an earlier FAIL
        /// (authentication not supported) is kept, and any other state becomes Inconclusive.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return result;
        }

        /// <summary>
        /// Takes the authentication messages that GetAuthMessageAfterFinalExeCount keeps from the
        /// stream list, selects the CERTIFICATE ones and filters them through GetValidCertificates.
        /// Any exception is logged and ends the loop, so results already added remain and later
        /// certificates get none. The return value stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                int certificateIndex = 0;
                List<AuthMsg> authMessages = ObjComm.m_StrmSrv.AuthMsgList;
                authMessages = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, authMessages);
                List<AuthMsg> certificates = authMessages.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                certificates = ObjComm.objhelper.GetValidCertificates(certificates);
                // Fewer than two certificates only marks the parent Inconclusive. The loop still
                // checks a single certificate if one was found.
                if (certificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun", -1);
                }

                foreach (AuthMsg certificate in certificates)
                {
                    // The index starts at 1 and names the results, e.g. "Verify Certificate 2".
                    // The results are created before the break test, so a third certificate gets
                    // objects that are never added.
                    certificateIndex++;
                    QITestResult ptmcResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify PTMC of Leaf {0}", certificateIndex), 1);
                    QITestResult qiIdResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Qi-ID of Leaf {0}", certificateIndex), 2);
                    QITestResult certificateResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + string.Format("Verify Certificate {0}", certificateIndex), certificateIndex);
                    if (certificateIndex > 2)
                        break;

                    if (certificate != null)
                    {
                        // The manufacturer and product CA certificates are decoded from the
                        // message elements. If an element is missing, the field check receives a
                        // newly constructed certificate whose fields were never filled.
                        QIMsgElement manufacturerElement = ObjComm.objhelper.GetQIdecodedElement(certificate.msgElements, MsgDecodedEnum.ManufacturerCACert);
                        ManufacturerCACert manufacturerCert = new ManufacturerCACert();
                        if (manufacturerElement != null)
                            manufacturerCert.UpdateCertificateFields(manufacturerElement.PayloadBytes, null, 0);

                        QIMsgElement productElement = ObjComm.objhelper.GetQIdecodedElement(certificate.msgElements, MsgDecodedEnum.ProductCACert);
                        ProductCACert productCert = new ProductCACert();
                        if (productElement != null)
                            productCert.UpdateCertificateFields(productElement.PayloadBytes, null, 0);

                        // SubjectName is left out of the generic field check. The Qi-ID part of
                        // the subject is compared on its own further down.
                        List<MsgDecodedEnum> excludedFields = new List<MsgDecodedEnum>() { MsgDecodedEnum.SubjectName };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certificateResult, manufacturerCert, productCert, excludedFields);

                        // The leaf PTMC is the first four bytes of the product certificate's
                        // IssuerName, read as UTF-8. The name must be longer than four bytes; four
                        // or fewer gives Inconclusive. For example, issuer bytes spelling "004A…"
                        // give leafPtmc "004A".
                        CertificateFieldElement issuerField = productCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.IssuerName);
                        List<byte> ptmcBytes = new List<byte>();
                        if (issuerField != null && issuerField.Value.Count > 4)
                        {
                            ptmcBytes.AddRange(issuerField.Value);
                            ptmcBytes.RemoveRange(4, ptmcBytes.Count - 4);
                            string leafPtmc = Encoding.UTF8.GetString(ptmcBytes.ToArray());
                            string expectedPtmc = "";
                            QIMsg identificationMsg = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.Identification, MsgDecodedEnum.Manufacturer_Code, -1d);
                            if (identificationMsg != null)
                            {
                                QIMsgElement manufacturerCode = ExtensionMethods.GetMsgElement(identificationMsg.iMsgElements, MsgDecodedEnum.Manufacturer_Code);
                                // The expected PTMC comes from the Identification packet: the
                                // manufacturer code is formatted as uppercase hex and left-padded
                                // to four digits, so 0x4A becomes "004A". Both sides are compared
                                // as integers, so a leaf value of "004a" still matches.
                                expectedPtmc = manufacturerCode.ParamValue.ToString("X").PadLeft(4, '0');
                                int ptxPtmcValue = Convert.ToInt32(expectedPtmc, 16);
                                // If the four issuer bytes are not hex, the PTMC is marked
                                // Inconclusive and the remaining certificates are still checked.
                                int leafPtmcValue;
                                if (!int.TryParse(leafPtmc, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out leafPtmcValue))
                                {
                                    ptmcResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ptmcResult.UpdateTestDesc("PTMC value from Leaf Issuer field is improper", -1);
                                }
                                else if (ptxPtmcValue == leafPtmcValue)
                                {
                                    ptmcResult.UpdateTestResult(TestResult.PASS);
                                    ptmcResult.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + leafPtmc + ") matches with PTx's PTMC (0x" + expectedPtmc + ")", -1);
                                }
                                else
                                {
                                    ptmcResult.UpdateTestResult(TestResult.FAIL);
                                    ptmcResult.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + leafPtmc + ") doesn't match with PTx's PTMC (0x" + expectedPtmc + ")", -1);
                                }
                            }
                            else
                            {
                                // Without an Identification packet, the PTMC from the ESDF is used
                                // instead.
                                string sdfPtmc = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTMC, null);
                                // Needs more than two characters, so a bare "0x" is rejected. A
                                // null value is rejected as well.
                                if (!string.IsNullOrEmpty(sdfPtmc) && sdfPtmc.Length > 2)
                                {
                                    // If the value contains "0x", its first two characters are
                                    // removed, so "0x004A" becomes "004A". Convert.ToInt32 throws
                                    // on a remainder that is not hex. The outer catch logs it, and
                                    // this certificate and any later ones get no results.
                                    if (sdfPtmc.Contains("0x"))
                                        sdfPtmc = sdfPtmc.Remove(0, 2);
                                    expectedPtmc = sdfPtmc;
                                    int sdfPtmcValue = Convert.ToInt32(expectedPtmc, 16);
                                    int leafPtmcValue;
                                    if (!int.TryParse(leafPtmc, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out leafPtmcValue))
                                    {
                                        ptmcResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        ptmcResult.UpdateTestDesc("PTMC value from Leaf Issuer field is improper", -1);
                                    }
                                    else if (sdfPtmcValue == leafPtmcValue)
                                    {
                                        ptmcResult.UpdateTestResult(TestResult.PASS);
                                        ptmcResult.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + leafPtmc + ") matches with SDF PTMC (0x" + expectedPtmc + ")", -1);
                                    }
                                    else
                                    {
                                        ptmcResult.UpdateTestResult(TestResult.FAIL);
                                        ptmcResult.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + leafPtmc + ") doesn't match with SDF PTMC (0x" + expectedPtmc + ")", -1);
                                    }
                                }
                                else
                                {
                                    ptmcResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ptmcResult.UpdateTestDesc("Tester failed to receive PTMC from Power Transmitter Identification packet/SDF", -1);
                                }
                            }
                        }
                        else
                        {
                            // IssuerName is missing or is four bytes or shorter.
                            ptmcResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            ptmcResult.UpdateTestDesc("PTMC value from Leaf Issuer field is improper", -1);
                        }

                        CertificateFieldElement subjectField = productCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.SubjectName);
                        List<byte> subjectBytes = new List<byte>();
                        string leafSubject = "";
                        // A missing SubjectName leaves the subject empty, so the Qi-ID check is
                        // marked Inconclusive.
                        if (subjectField != null && subjectField.Value != null)
                            subjectBytes.AddRange(subjectField.Value);
                        leafSubject = Encoding.UTF8.GetString(subjectBytes.ToArray());
                        string leafQiId = "";
                        try
                        {
                            char[] leadingZeros = new char[] { '0' };
                            // The Qi-ID candidate is the first six characters of the subject with
                            // leading zeros trimmed, so "001234…" gives "1234". An all-zero prefix
                            // such as "000000" trims to an empty string, which fails hex parsing
                            // and gives Inconclusive.
                            if (leafSubject.Length > 6)
                            {
                                leafQiId = leafSubject.Remove(6, leafSubject.Length - 6);
                                leafQiId = leafQiId.TrimStart(leadingZeros);
                            }
                            else
                            {
                                leafQiId = leafSubject.TrimStart(leadingZeros);
                            }
                        }
                        catch (Exception ex)
                        {
                            // If taking the prefix throws, the whole subject is used as the Qi-ID
                            // candidate.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + "QIID - Error" + ex.ToString());
                            leafQiId = leafSubject;
                        }

                        int sdfQiId;
                        int leafQiIdValue;
                        // Both Qi-IDs are parsed as hex and compared as numbers, so "01234" and
                        // "1234" are equal. The ESDF value is checked first; if it is not hex, the
                        // leaf value is never examined.
                        if (int.TryParse(qiID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out sdfQiId))
                        {
                            if (int.TryParse(leafQiId, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out leafQiIdValue))
                            {
                                if (sdfQiId == leafQiIdValue)
                                {
                                    qiIdResult.UpdateTestResult(TestResult.PASS);
                                    qiIdResult.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + leafQiId + ") matches with Qi-ID in SDF (" + qiID + ")", -1);
                                }
                                else
                                {
                                    qiIdResult.UpdateTestResult(TestResult.FAIL);
                                    qiIdResult.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + leafQiId + ") doesn't match with Qi-ID in SDF (" + qiID + ")", -1);
                                }
                            }
                            else
                            {
                                qiIdResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qiIdResult.UpdateTestDesc("The Leaf SubjectDN value is not in a valid format", -1);
                            }
                        }
                        else
                        {
                            qiIdResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                            qiIdResult.UpdateTestDesc("The given Qi-ID in the ESDF is not in a valid format", -1);
                        }
                    }
                    else
                    {
                        // A null entry in the certificate list marks only the certificate result.
                        // Its PTMC and Qi-ID results are still added exactly as they were
                        // constructed.
                        certificateResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        certificateResult.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificateIndex), -1);
                    }

                    // NA here means neither the field validation nor the null branch set a result,
                    // and the code records that as PASS.
                    if (certificateResult.TestResult == TestResult.NA)
                    {
                        certificateResult.UpdateTestResult(TestResult.PASS);
                        certificateResult.UpdateTestDesc("PTMC and QI-ID are present in WPC Qi product registration form.", -1);
                    }
                    // The three sub-results are attached in a fixed order: certificate, PTMC,
                    // Qi-ID.
                    qITest.AddTest(certificateResult, true);
                    qITest.AddTest(ptmcResult, true);
                    qITest.AddTest(qiIdResult, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs in ExecuteTestcase: an empty
        /// element list with the value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusElements = new List<StatusMessageElement>();
            return new StatusMessage(statusElements, 1);
        }
    }
}

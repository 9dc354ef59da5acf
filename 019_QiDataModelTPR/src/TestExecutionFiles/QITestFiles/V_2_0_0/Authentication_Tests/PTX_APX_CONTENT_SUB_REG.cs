/*
 * Runs an authentication compliance check that compares the leaf certificate sent by a power
 * transmitter with the manufacturer code and Qi-ID expected for it. ExecuteTestcase decides
 * applicability from the ESDF or an operator prompt, drives the MPP or standard coil sequence, and
 * stores one validation helper. ValidateTest then hands that helper to ValidateSubTest. For each
 * of up to two certificate responses, ValidateSubTest adds three sub-results: a subject field
 * check, a PTMC check against the Power Transmitter Identification packet or the ESDF, and a Qi-ID
 * check against the ESDF value read once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// The intent of this test case is to validate the
    /// PTX_APX: Content-Subject - Reg-ID / Qi-ID during the authentication phase of an Extended Power Transfer.
    /// </summary>
    public class PTX_APX_CONTENT_SUB_REG : TCExecutionAbstract
    {
        /// <summary>
        /// Set only in the constructor, so a later change to the ESDF is not seen by
        /// ValidateSubTest.
        /// </summary>
        private string qiID;
        public PTX_APX_CONTENT_SUB_REG()
        {
            qiID = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.QIID);
        }
        /// <summary>
        /// This function contains ordered list of instructions that will be executed before starting the test. i.e. Whatever needs to be performed before the setup of test
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// This function performs the validation check for the test.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This function contains ordered list of instructions that is required to conduct the test
        /// </summary>
        /// <returns>Return false if you don't want to capture the data in .pkt file</returns>
        public override bool ExecuteTestcase()
        {
            // No statement changes this flag, so the method returns false on every path.
            bool @continue = false;
            // A false ESDF value can still be overridden by the operator prompt below.
            bool Auth_supported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTX_SUPPORTS_AUTHENTICATION);
            DialogResult dr = DialogResult.None;
            if (!Auth_supported)
            {
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                // Only Yes makes the test applicable. Anything else leads to the FAIL branch.
                if (dr == DialogResult.Yes)
                    Auth_supported = true;
            }
            if (Auth_supported)
            {
                // The service starts whether or not the case is selected, and it is stopped after
                // the selection block.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);

                // When the case is not selected, no helper is stored, so ValidateTest later
                // reports Blocked unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coil = CoilType.DUT_MPP_GF;
                        ObjComm.startTestCase_MPP(14, coil, MPP_TestCase_Phase.New_Testcases_without_connect, true, true, null);
                        // Caching stays on from before the attach step until after the captured
                        // messages are stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_Attach_Coil_2, CoilType.A11_GF, true, true, false); // new added step for MPP
                        ObjComm.Pol_UserInteractions(TestAction.Issue_PlaceDevice, coil, true, true, false);
                        // Waits for valid messages, bounded by the ten-minute delay parameter,
                        // using the empty status list from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The PTMC check later searches these stored messages for Power
                        // Transmitter Identification packets.
                        base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Value1, coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A4WP, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.A4WP, SectionID._1_0_V_2_0_Mandatory_Tests, false, true, null);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_Attach_Coil_2, CoilType.Dut_NearTable, true, true);
                        // Waits between attaching the near-table coil and the placement prompt.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_PlaceDevice, CoilType.A4WP, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores the snapshot with the A4WP coil for ValidateTest.
                        base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Value1, CoilType.A4WP));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // This FAIL survives ValidateTest, which sets Blocked only when the result is not
                // already FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return @continue;
        }

        /// <summary>
        /// This function performs the validation check on the data captured in the test.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            var status = false;
            if (base.qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed on, since at most one is stored.
                status = ValidateSubTest(testCase.TestResultObject, base.qIvalidationhelpers[0]);
                // Writes the current overall result back through UpdateTestResult after the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return status;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            // Declared outside the loop, so the identification packet kept for certificate 1 is
            // still known when certificate 2 searches for a later one.
            QIMsg _1stPTxID = null;
            try
            {
                int certificate_count = 0;
                // Certificates come from the stream service's authentication list. Only the
                // identification packets come from the helper.
                List<AuthMsg> PTxAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> productAuthMsgList = PTxAuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.Certificate_Response);//for PTx only

                // Too few certificates blocks the overall result, but the loop still checks
                // whatever responses exist.
                if (productAuthMsgList?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Blocked);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg authMsg in productAuthMsgList)
                {
                    certificate_count++;
                    // The PTMC and Qi-ID sub-results are numbered 1 and 2, while the certificate
                    // sub-result uses the certificate count.
                    QITestResult manufacturerCode_forLatestCertificate_num = new QITestResult(string.Format("Verify PTMC of Leaf {0}", certificate_count), 1);
                    QITestResult iD_forLatestCertificate_num = new QITestResult(string.Format("Verify Qi-ID of Leaf {0}", certificate_count), 2);
                    QITestResult latestCertificate_num = new QITestResult(string.Format("Verify Certificate {0}", certificate_count), certificate_count);
                    // The three sub-results for a third certificate are created but never added,
                    // so at most six sub-results are recorded.
                    if (certificate_count > 2)
                        break;
                    if (authMsg != null)
                    {
                        #region Subject DN validation
                        QIMsgElement crtfct1 = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.RawManufacturerCACert);//certificate from Pwr Txr
                        ManufacturerCACert rawcrtificate1 = new ManufacturerCACert();
                        if (crtfct1 != null) rawcrtificate1.UpdateCertificateFields(crtfct1.PayloadBytes);

                        QIMsgElement crtfct2 = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.RawProductCACert);//certificate from Pwr Txr
                        ProductCACert rawcrtificate2 = new ProductCACert();
                        if (crtfct2 != null) rawcrtificate2.UpdateCertificateFields(crtfct2.PayloadBytes);
                        List<MsgDecodedEnum> certificatefield_names = new List<MsgDecodedEnum>()
                                                                                        {
                                                                                            MsgDecodedEnum.LeafCertificateSubject
                                                                                        };
                        // Only the subject field is checked here. Its verdict feeds the decision
                        // near the end of the loop.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(latestCertificate_num, rawcrtificate1, rawcrtificate2, certificatefield_names);
                        #endregion Subject DN validation

                        #region PTMC validation
                        // The PTMC comes from the Issuer field of the product certificate, not
                        // from its subject.
                        CertificateFieldElement leafCert_subject = rawcrtificate2.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.LeafCertificateIssuer);
                        List<byte> Certificate_ptmc = new List<byte>();
                        QIMsg _3rdPTxID = null;

                        // The Issuer value needs more than four bytes. A shorter or missing field
                        // leaves the PTMC sub-result Blocked.
                        if (leafCert_subject?.Value.Count > 4)
                        {
                            Certificate_ptmc.AddRange(leafCert_subject.Value);
                            // Keeps only the first four bytes. For example, an Issuer starting
                            // "00AB-" becomes "00AB" after UTF-8 decoding.
                            Certificate_ptmc.RemoveRange(4, Certificate_ptmc.Count - 4);
                            string certPTMC = System.Text.Encoding.UTF8.GetString(Certificate_ptmc.ToArray());

                            string reqPTMC = "";
                            if (certificate_count == 1)
                            {
                                // The first certificate is matched against the first
                                // identification packet in the capture, which is remembered for
                                // the second certificate.
                                _3rdPTxID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PwrTxIdentification);
                                if (_3rdPTxID != null)
                                {
                                    _1stPTxID = _3rdPTxID;
                                    // Bytes 2 and 3 of the packet are formatted as two-digit hex.
                                    // For example, 0x00 and 0xAB give "00AB".
                                    byte[] PTx3_ptmc = new byte[] { _1stPTxID.PktByteList[2], _1stPTxID.PktByteList[3] };
                                    reqPTMC = string.Concat(PTx3_ptmc.Select(b => b.ToString("X2")));
                                }
                                else
                                {
                                    // The ESDF code is used as a fallback and must be longer than
                                    // two characters.
                                    string manufacturerCode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.MANUFACTURERCODE_SDF);
                                    if (!string.IsNullOrEmpty(manufacturerCode) && manufacturerCode.Length > 2)
                                    {
                                        // Text containing "0x" loses its first two characters. For
                                        // example, "0x00AB" becomes "00AB".
                                        if (manufacturerCode.Contains("0x")) manufacturerCode = manufacturerCode.Remove(0, 2);
                                        reqPTMC = manufacturerCode;
                                    }
                                    else
                                    {
                                        // reqPTMC stays empty here, so the comparison below is
                                        // skipped and Blocked stands.
                                        manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                                        manufacturerCode_forLatestCertificate_num.UpdateTestDesc("Tester failed to receive PTMC from Power Transmitter Identification packet/SDF");
                                    }
                                }
                            }
                            else
                            {
                                // The second certificate uses the first identification packet that
                                // starts after the one kept for certificate 1. If none was kept,
                                // the comparison with null is false, no packet matches, and the
                                // ESDF fallback applies.
                                _3rdPTxID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PwrTxIdentification && x.dStartTime > _1stPTxID?.dStartTime);
                                if (_3rdPTxID != null)
                                {
                                    byte[] PTx3_ptmc = new byte[] { _3rdPTxID.PktByteList[2], _3rdPTxID.PktByteList[3] };
                                    reqPTMC = string.Concat(PTx3_ptmc.Select(b => b.ToString("X2")));
                                }
                                else
                                {
                                    string manufacturerCode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.MANUFACTURERCODE_SDF);
                                    if (!string.IsNullOrEmpty(manufacturerCode) && manufacturerCode.Length > 2)
                                    {
                                        if (manufacturerCode.Contains("0x")) manufacturerCode = manufacturerCode.Remove(0, 2);
                                        reqPTMC = manufacturerCode;
                                    }
                                    else
                                    {
                                        manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                                        manufacturerCode_forLatestCertificate_num.UpdateTestDesc("Tester failed to receive PTMC from Power Transmitter Identification packet/SDF");
                                    }
                                }
                            }

                            // An empty code keeps the Blocked verdict already set. A non-empty
                            // code that is not hex makes Convert.ToInt32 throw, and the outer
                            // catch then ends validation of all certificates.
                            if (!string.IsNullOrEmpty(reqPTMC))
                            {
                                // The values are compared as numbers, so case and leading zeros do
                                // not matter: "00AB" equals "ab". Leaf text that is not hex leaves
                                // this sub-result Blocked.
                                int reqPTMC_num = Convert.ToInt32(reqPTMC, 16);
                                if (!int.TryParse(certPTMC, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var certPTMC_num))
                                {
                                    manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                                    manufacturerCode_forLatestCertificate_num.UpdateTestDesc("PTMC value from Leaf Issuer field is improper");
                                }
                                else if (reqPTMC_num == certPTMC_num)
                                {
                                    manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.PASS);
                                    // The description shows both codes as received, so a pass can
                                    // read "0x00ab" beside "0x00AB".
                                    manufacturerCode_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + certPTMC + ") matches with PTx's PTMC (0x" + reqPTMC + ")");
                                }
                                else
                                {
                                    manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.FAIL);
                                    manufacturerCode_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("PTMC value from Leaf Issuer field (0x" + certPTMC + ") doesn't match with PTx's PTMC (0x" + reqPTMC + ")");
                                }
                            }
                        }
                        else
                        {
                            // Reached when the Issuer field is missing or has four bytes or fewer.
                            manufacturerCode_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                            manufacturerCode_forLatestCertificate_num.UpdateTestDesc("PTMC value from Leaf Issuer field is improper");
                        }
                        #endregion PTMC validation

                        #region QI-ID Validation
                        // If the subject field is missing, the Qi-ID is empty and is reported as
                        // not in a valid format.
                        CertificateFieldElement leafCert_Qiid = rawcrtificate2.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.LeafCertificateSubject);
                        List<byte> Certificate_qiid = new List<byte>();
                        string certSubjectDN = "";
                        if (leafCert_Qiid != null)
                            Certificate_qiid.AddRange(leafCert_Qiid.Value);
                        // Decodes the subject bytes as UTF-8. The Qi-ID is taken from its first
                        // six characters.
                        certSubjectDN = System.Text.Encoding.UTF8.GetString(Certificate_qiid.ToArray());
                        var appendedQIID = "";
                        try
                        {
                            var trimchar = new char[] { '0' };
                            // Subjects longer than six characters are cut to six and then stripped
                            // of leading zeros. For example, "001234ABC" becomes "001234" and then
                            // "1234". A shorter subject is only trimmed, so "0000" becomes "".
                            if (certSubjectDN.Length > 6)
                            {
                                appendedQIID = certSubjectDN.Remove(6, certSubjectDN.Length - 6);
                                appendedQIID = appendedQIID.TrimStart(trimchar);
                            }
                            else
                            {
                                appendedQIID = certSubjectDN.TrimStart(trimchar);
                            }
                        }
                        catch (Exception ex)
                        {
                            // On an error the untrimmed subject is used for the comparison
                            // instead.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + "QIID - Error" + ex);
                            appendedQIID = certSubjectDN;
                        }

                        // The ESDF Qi-ID is read as hex, so "1234" becomes 4660. An empty or
                        // non-hex value leaves the Qi-ID sub-result Blocked.
                        if (int.TryParse(qiID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var qid))
                        {
                            // A subject prefix that is not hex, or an empty one, leaves this
                            // sub-result Blocked.
                            if (!int.TryParse(appendedQIID, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var cert_qiid))
                            {
                                iD_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                                iD_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("The Leaf SubjectDN value is not in a valid format.");
                            }
                            else if (cert_qiid == qid)
                            {
                                iD_forLatestCertificate_num.UpdateTestResult(TestResult.PASS);
                                iD_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + appendedQIID + ") matches with Qi-ID in SDF (" + qiID + ")");
                            }
                            else
                            {
                                iD_forLatestCertificate_num.UpdateTestResult(TestResult.FAIL);
                                iD_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + appendedQIID + ") doesn't matches with Qi-ID in SDF (" + qiID + ")");
                            }
                        }
                        else
                        {
                            // The certificate sub-result below still reports only whether the ESDF
                            // value is present, not whether it parsed.
                            iD_forLatestCertificate_num.UpdateTestResult(TestResult.Blocked);
                            iD_forLatestCertificate_num.UpdateTestDescWithoutDecimalRounding("The given Qi-ID in the ESDF is not in a valid format.");
                        }
                        #endregion QI-ID Validation

                    }
                    else
                    {
                        latestCertificate_num.UpdateTestResult(TestResult.Blocked);
                        latestCertificate_num.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificate_count));
                    }

                    // If the subject check left no verdict, the outcome depends only on whether
                    // the ESDF Qi-ID is non-empty. A non-hex value therefore passes here while its
                    // Qi-ID sub-result is Blocked.
                    if (latestCertificate_num.TestResult == TestResult.NotTested)
                    {
                        if (!string.IsNullOrEmpty(qiID))
                        {
                            latestCertificate_num.UpdateTestResult(TestResult.PASS);
                            latestCertificate_num.UpdateTestDesc("QI-ID is present in the ESDF.");
                        }
                        else
                        {
                            latestCertificate_num.UpdateTestResult(TestResult.Blocked);
                            latestCertificate_num.UpdateTestDesc("QI-ID is not present in the ESDF.");
                        }
                    }
                    // Each certificate contributes its subject, PTMC and Qi-ID sub-results in that
                    // order.
                    qITest.AddTest(latestCertificate_num);
                    qITest.AddTest(manufacturerCode_forLatestCertificate_num);
                    qITest.AddTest(iD_forLatestCertificate_num);
                }

            }
            catch (Exception ex)
            {
                // An exception ends validation. Sub-results for earlier certificates remain, the
                // three being built for the current one are lost, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with a status message whose element list is empty.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageList = new List<StatusMessageElement>();
            return new StatusMessage(StatusMessageList, 1);
        }
        /// <summary>
        /// Copies one certificate, header included, out of the queue and records on qITest whether
        /// the header is valid. With two or fewer queued bytes it returns an empty list and leaves
        /// qITest unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> payloadBytes = new List<byte>();
            //First 2 bytes(0x30 0x82) represents length of raw certificate
            if (CertRawdata.Count > 2)
            {
                int byte_1 = CertRawdata.Dequeue();
                payloadBytes.Add((byte)byte_1);
                int byte_2 = CertRawdata.Dequeue();
                payloadBytes.Add((byte)byte_2);
                bool is_len_present = false;
                // A first byte other than 0x30 or 0x31 is reported as FAIL after two bytes have
                // been consumed.
                if (byte_1 == 0x30 || byte_1 == 0x31)
                {
                    if (byte_2 == 0x82)
                    {
                        is_len_present = true;
                        byte length_1 = CertRawdata.Dequeue();
                        byte length_2 = CertRawdata.Dequeue();
                        payloadBytes.Add(length_1);
                        payloadBytes.Add(length_2);
                        // The two length bytes are combined big-endian. For example, 0x02 and 0x00
                        // give a 512-byte body.
                        int certificate_len = (length_1 << 8) | length_2;
                        payloadBytes.AddRange(DequeCertainBytes(CertRawdata, certificate_len));
                    }
                    else if (byte_2 == 0x81)
                    {
                        // With 0x81, one length byte gives the body size. For example, 0x40 means
                        // 64 bytes.
                        is_len_present = true;
                        byte length = CertRawdata.Dequeue();
                        payloadBytes.Add(length);
                        payloadBytes.AddRange(DequeCertainBytes(CertRawdata, length));
                    }
                    // Any other second byte is a FAIL, and only the two header bytes are returned.
                    if (!is_len_present)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + byte_1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + byte_2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return payloadBytes;
        }
        /// <summary>
        /// Dequeues exactly the requested count, or nothing when fewer bytes remain. In that case
        /// the returned list is empty and the queue is untouched.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> payloadBytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    payloadBytes.Add(QueRawdata.Dequeue());
                }
            }
            return payloadBytes;
        }
    }
}

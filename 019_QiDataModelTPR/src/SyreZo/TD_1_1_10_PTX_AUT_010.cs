/*
 * Runs one authentication test against a power transmitter, then checks the certificates the
 * transmitter sent. ExecuteTestcase starts the tester service and has the operator place and
 * remove the device on the Subset 0 coil. It then waits for messages and stores the captured set
 * as a QIvalidationhelper. ValidateTest reads the authentication messages held by the stream
 * service on ObjComm. For up to two CERTIFICATE messages, it compares the leaf issuer's PTMC with
 * the code the transmitter reported, and the leaf Qi-ID with the configured one. ExecuteTestcase
 * must run first, because validation only happens once a helper has been stored.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    #region REQ_1_1_10_PTx_AUT_010
    public class TD_1_1_10_PTX_AUT_010 : iTestCase
    {
        #region Public
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion
        #region private

        /// <summary>
        /// Both ExecuteTestcase and ValidateTest dereference testCase without a null check, so the
        /// caller has to assign it before either runs.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        public TD_1_1_10_PTX_AUT_010()
        {
            // The stream service and helper object that ValidateTest reads later both come from
            // the object returned here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service and Stop_Service are both keyed by the test id, and Stop_Service runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region A.1.10 REQ_1_1_10_PTx_AUT_010
           
            // When the case is not selected, no helper is stored, so ValidateTest falls back to
            // its NotVerified branch unless the result is already PASS.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region Step 1
                //Step 1: Configure BSS to transmit a signal to the Authentication receiver
                //Generate Subset0 Power Signals or Baseline Power Signals
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Subset_0_Coil);
                ObjComm.StartTestCase_V_1_3(3, CoilType.Subset_0_Coil, SectionID._1_1);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.AnyCoil);
                ObjComm.WaitFor(500);
                #endregion //Step 1

                #region Step 2
                //Step 2: Validate Authentication response from PTx Receiver
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Subset_0_Coil);
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages gathered so far; ValidateTest only ever passes the first
                // element of this list on.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UNDEFINED, CoilType.Subset_0_Coil));
                #endregion Step 2
            }
            #endregion
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        public bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result held on the object once the sub-results have been added to
                // it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var retVal = false;
            try
            {
                int certificateIndex = 0;
                // The certificates come from the stream service's AuthMsgList, not from the
                // helper; the helper only supplies the identification packet used for the PTMC.
                List<AuthMsg> authMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                // FindAll keeps list order, so certificateIndex numbers the certificates 1, 2, 3
                // in the order they were received.
                var certificateMsgs = authMsgList.FindAll(x => (x.AuthMsgType == AuthenticationMsgType.CERTIFICATE));
                foreach (AuthMsg certificateMsg in certificateMsgs)
                {
                    certificateIndex++;
                    // A fresh set of three results is created per certificate message so each leaf gets its
                    // own numbered entries.
                    QITestResult PTMC_Verification = new QITestResult(string.Format("Verify PTMC of Leaf {0}", certificateIndex), 1);
                    QITestResult QiID_Verification = new QITestResult(string.Format("Verify Qi-ID of Leaf {0}", certificateIndex), 2);
                    // Unlike the other two results, this one's number follows certificateIndex, so
                    // the second certificate's entry is numbered 2.
                    QITestResult Certificate_Verification = new QITestResult(string.Format("Verify Certificate {0}", certificateIndex), certificateIndex);
                    // Only the first two certificate messages are checked; the third creates its results and
                    // then leaves the loop before adding them.
                    if (certificateIndex > 2)
                    {
                        break;
                    }
                    // A null entry gets a NotTested certificate result, and its PTMC and Qi-ID
                    // results are added without being graded.
                    if (certificateMsg != null)
                    {
                        var manufacturerCertElement = ObjComm.objhelper.GetQIdecodedElement(certificateMsg.msgElements, MsgDecodedEnum.AUTH_MANUFACTURER_CERTIFICATE);
                        ManufacturerCACert manufacturerCert = new ManufacturerCACert();
                        // When the element is absent, the certificate object is still passed on,
                        // but UpdateCertificateFields has not been called on it.
                        if (manufacturerCertElement != null) manufacturerCert.UpdateCertificateFields(manufacturerCertElement.PayloadBytes, null, 0);

                        var productCertElement = ObjComm.objhelper.GetQIdecodedElement(certificateMsg.msgElements, MsgDecodedEnum.AUTH_PRODUCT_UNIT_CERTIFICATE);
                        ProductCACert productCert = new ProductCACert();
                        if (productCertElement != null) productCert.UpdateCertificateFields(productCertElement.PayloadBytes, null, 0);

                        List<MsgDecodedEnum> fieldsToValidate = new List<MsgDecodedEnum>() { MsgDecodedEnum.AUTH_CERT_SUBJECT_QI_ID };
                        // Only the subject Qi-ID field is checked here; the outcome goes into
                        // Certificate_Verification, which is turned into PASS further down if it
                        // is still INCOMPLETE.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(Certificate_Verification, manufacturerCert, productCert, fieldsToValidate);

                        //Leaf Issuer field carries the PTMC in its first 4 bytes
                        var issuerField = productCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.AUTH_CERT_ISSUER);
                        List<byte> issuerBytes = new List<byte>();
                        // If the product certificate has no issuer field, Find returns null and
                        // reading Value throws; the catch logs it, and results from earlier loop
                        // passes stay added.
                        issuerBytes.AddRange(issuerField.Value);
                        // Keeps bytes 0 to 3; for example, a 10-byte issuer has 6 bytes removed
                        // from index 4. An issuer shorter than four bytes gives a negative count,
                        // so RemoveRange throws into the catch.
                        issuerBytes.RemoveRange(4, issuerBytes.Count - 4);
                        string leafPTMC = Encoding.UTF8.GetString(issuerBytes.ToArray());
                        string ptxPTMC = "";

                        var idMsg = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.Identification, MsgDecodedEnum.Manufacturer_Code, -1);
                        if (idMsg != null)
                        {
                            // Bytes 2 and 3 of the ID packet hold the code; they are written as
                            // four hex digits to match the four-character leaf side.
                            byte[] ptmcBytes = new byte[] { idMsg.PktByteList[2], idMsg.PktByteList[3] };
                            // Bytes 0x00 and 0x5A give "005A"; X2 writes uppercase, so the leaf
                            // text must match in uppercase too.
                            ptxPTMC = string.Concat(ptmcBytes.Select(b => b.ToString("X2")));
                        }
                        else if (QIHelper.IsGetCapsValUpdated)
                        {
                            // Drops the first two characters of the GetCaps manufacturer code, so
                            // "0x005A" would become "005A".
                            ptxPTMC = QIHelper.objgetCap.manufacturerCode.Remove(0, 2);
                        }

                        // Plain ordinal string equality, so case and length must match exactly.
                        if (ptxPTMC == leafPTMC)
                        {
                            PTMC_Verification.UpdateTestResult(TestResult.PASS);
                            PTMC_Verification.UpdateTestDesc("PTMC value from Leaf Issuer field matches with PTx's PTMC");
                        }
                        else
                        {
                            PTMC_Verification.UpdateTestResult(TestResult.FAIL);
                            PTMC_Verification.UpdateTestDesc("PTMC value from Leaf Issuer field doesn't match with PTx's PTMC");
                        }

                        //Leaf SubjectDN field carries the Qi-ID
                        var qiIdField = productCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.AUTH_CERT_SUBJECT_QI_ID);
                        List<byte> qiIdBytes = new List<byte>();
                        string leafQiID = "";
                        qiIdBytes.AddRange(qiIdField.Value);
                        // The whole field value is decoded as UTF-8 and compared with the
                        // configured qiID without trimming; a missing field throws on Value the
                        // same way the issuer does.
                        leafQiID = Encoding.UTF8.GetString(qiIdBytes.ToArray());
                        if (leafQiID == QIHelper.qIConfiguration.qiID)
                        {
                            QiID_Verification.UpdateTestResult(TestResult.PASS);
                            QiID_Verification.UpdateTestDesc("Qi-ID value from Leaf SubjectDN field matches with Qi-ID in SDF");
                        }
                        else
                        {
                            QiID_Verification.UpdateTestResult(TestResult.FAIL);
                            QiID_Verification.UpdateTestDesc("Qi-ID value from Leaf SubjectDN field doesn't matches with Qi-ID in SDF");
                        }
                    }
                    else
                    {
                        Certificate_Verification.UpdateTestResult(TestResult.NotTested);
                        Certificate_Verification.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificateIndex));
                    }

                    // A certificate result that nothing moved off INCOMPLETE is reported as PASS,
                    // while a null certificate stays NotTested.
                    if (Certificate_Verification.TestResult == TestResult.INCOMPLETE)
                    {
                        Certificate_Verification.UpdateTestResult(TestResult.PASS);
                        Certificate_Verification.UpdateTestDesc("PTMC and QI-ID are present in WPC Qi product registration form.");
                    }
                    qITest.AddTest(Certificate_Verification);
                    qITest.AddTest(PTMC_Verification);
                    qITest.AddTest(QiID_Verification);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop; results already added to qITest are kept, and the
                // error goes to the debug log under the test case name.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Any, testCase.TestCaseEnum.ToString() + $" --> {nameof(ValidateTest)}()" + ex?.ToString());
            }
            return retVal;
        }

        /// <summary>
        /// Builds a status message with no elements, which ExecuteTestcase hands to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElement = new List<StatusMessageElement>();
            StatusMessage message = new StatusMessage(statusMessageElement, 1);
            return message;
        }

        /// <summary>
        /// Reads one length-prefixed block from the front of CertRawdata and grades its first two
        /// bytes into qITest. A first byte of 0x30 or 0x31 is required, and any second byte other
        /// than 0x81 or 0x82 is a FAIL. The list returned holds the header bytes plus the body when
        /// enough bytes remain. With two or fewer bytes queued, nothing is dequeued and the list is
        /// empty.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> Certificatebytes = new List<byte>();
            // With only three bytes queued and a 0x82 header, the fourth Dequeue finds the queue
            // empty and throws InvalidOperationException.
            if (CertRawdata.Count > 2)
            {
                //Verifying 1 and 2 Byte of Certificate raw data
                int CertificatebyteValue = CertRawdata.Dequeue();
                Certificatebytes.Add((byte)CertificatebyteValue);

                int CertificateNextbyteValue = CertRawdata.Dequeue();
                Certificatebytes.Add((byte)CertificateNextbyteValue);

                bool isHeadBytesCorrected = false;

                if (CertificatebyteValue == 0x30 || CertificatebyteValue == 0x31)
                {
                    if (CertificateNextbyteValue == 0x82)
                    {
                        isHeadBytesCorrected = true;
                        //0x82: the length is held in the next two bytes, high byte first
                        var byte3 = CertRawdata.Dequeue();
                        var byte4 = CertRawdata.Dequeue();
                        Certificatebytes.Add(byte3);
                        Certificatebytes.Add(byte4);
                        // Shifts bind tighter than the OR, so bytes 0x01 and 0x2C give 0x012C, and
                        // 300 body bytes are requested.
                        var Totalbyte = byte3 << 8 | byte4;
                        Certificatebytes.AddRange(DequeCertainBytes(CertRawdata, Totalbyte));
                    }
                    else if (CertificateNextbyteValue == 0x81)
                    {
                        isHeadBytesCorrected = true;
                        var byte3 = CertRawdata.Dequeue();
                        Certificatebytes.Add(byte3);
                        // A single length byte limits the body to at most 255 bytes.
                        Certificatebytes.AddRange(DequeCertainBytes(CertRawdata, byte3));
                    }

                    if (!isHeadBytesCorrected)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        // Each header byte is written as two uppercase hex digits, for example
                        // "0x30, 0x82".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + CertificatebyteValue.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + CertificateNextbyteValue.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            // Header bytes are consumed even on FAIL, so the caller's queue is left just past
            // them.
            return Certificatebytes;
        }
        /// <summary>
        /// Dequeue Certain bytes
        /// </summary>
        /// <param name="QueRawdata"></param>
        /// <param name="totalDequebytes"></param>
        /// <returns>list of bytes which is dequed</returns>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> CertificateCodeByte = new List<byte>();

            if (!(QueRawdata.Count < totalDequebytes))
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    CertificateCodeByte.Add(QueRawdata.Dequeue());
                }
            }
            return CertificateCodeByte;

        }
    }
    #endregion
}

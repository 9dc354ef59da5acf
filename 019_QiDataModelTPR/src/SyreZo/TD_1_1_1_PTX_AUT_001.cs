/*
 * Captures the certificate responses sent during authentication and checks the layout of up to two
 * certificate chains against a reference root certificate file. ExecuteTestcase drives the tester
 * through the DIGESTS request on coil L19 and stores one validation helper. The parameterless
 * ValidateTest needs that helper and then calls the two-argument overload. The overload copies
 * each CERTIFICATES_RESP payload into a byte queue and consumes it strictly in order: a reserved
 * byte, two length bytes, a 32-byte root hash, the manufacturer certificate and then the product
 * unit certificate. The last two are read by GetCertificateRawData through DequeCertainBytes.
 * Every read removes bytes from that one queue, so changing the order of the calls shifts every
 * later field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTraTPR;
using QiDataResultsModel;
using QiDataModelTPR;
using AppFrameWork;
using System.Collections;
using LordeLix;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_1_PTX_AUT_001 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Constructor
        /// </summary>
        public TD_1_1_1_PTX_AUT_001()
        {
            // Both fields are filled here. The caller must still assign testCase before
            // ExecuteTestcase or ValidateTest runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service is started on every call, and the Stop_Service call after the selected
            // block always balances it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Set local digest to test case coil so that the correct message is expected during DIGESTS process
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.CoilL19, false);

                // Start Test Case
                ObjComm.StartTestCase_V_1_3((int)TestCaseList.ComplianceOf_PTx_AUT_001, CoilType.CoilL19, SectionID.P1_1_1);
                
                // Turm on Tester
                ObjComm.Pol_UserInteractions(TestAction.TesterON, CoilType.CoilL15);

                // Wait for steady state
                ObjComm.WaitFor(500); 
                
                // Request Authentication
                ObjComm.Pol_UserInteractions(TestAction.DigestsInit, CoilType.CoilL19);

                // Unlike the other two cases in this folder, this sequence does not toggle
                // caching. The wait uses the same ten-minute limit and the empty status message
                // from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // prepare the validation helper
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest133, CoilType.CoilL19));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        //Verify the Test
        public bool ValidateTest()
        {
            bool result = false;
            // The helper exists only if the selected path of ExecuteTestcase ran, and only its
            // first entry is passed on.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the test result object already holds, after the overload
                // has added its sub tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A result already at PASS is kept. Anything else becomes TEST_EXCEPTION with a
                // rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TEST_EXCEPTION);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                // Incremented at the top of each pass, so it reads 1 for the first message. It
                // numbers the sub test names and ends the loop after the second message.
                int ActualCertificateCount = 0;

                // Process Authentication Request Message
                // Verify that certificate chain contains 2 certificates
                List<AuthMsg> m_AuthMessages = ObjComm.m_StrmSrv.AuthMsgList; 
                // Collects every certificate response, not only the first one.
                var CertificateMessages = m_AuthMessages.FindAll(msg => msg.AuthMsgType == AuthenticationMsgType.CERTIFICATES_RESP);

                // With no responses, the overall result is FAIL and the loop below runs zero
                // times.
                if (CertificateMessages.Count == 0)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("No Certificates sent by BSUT");
                }

                foreach (var Cert in CertificateMessages)
                {
                    ActualCertificateCount++;

                    // These four sub tests are built before the limit check, so a third message
                    // builds them and then discards them at the break.
                    QITestResult qiSubTest0 = new QITestResult(string.Format("Verify Certificate {0} Chain length", ActualCertificateCount), 1);
                    QITestResult qiSubTest1 = new QITestResult(string.Format("Verify Root Certificate Hash {0}", ActualCertificateCount), 2);
                    QITestResult qiSubTest2 = new QITestResult(string.Format("Verify Manufacturer CA {0}", ActualCertificateCount), 3);
                    QITestResult qiSubTest3 = new QITestResult(string.Format("Verify Product Unit Certificate {0}", ActualCertificateCount), 4);

                    // Only the first two CERTIFICATES_RESP messages are checked. The third one
                    // triggers the break.
                    if (ActualCertificateCount > 2)
                        break;

                    if (Cert != null)
                    {
                        QITestResult qiSubTest4 = new QITestResult(string.Format("Verify Certificate {0}", ActualCertificateCount), 0);

                        QIMsgElement GetCertificateChain = ObjComm.objhelper.GetQIdecodedElement(Cert.msgElements, MsgDecodedEnum.CertificateChainLength);

                        Queue<byte> CertRawdata = new Queue<byte>();

                        // Copies the payload into a queue so that each later step consumes the
                        // bytes following the ones the previous step took.
                        foreach (byte VARIABLE in Cert.Payload)
                        {
                            CertRawdata.Enqueue(VARIABLE);
                        }


                        //Eat first Reserve byte;
                        CertRawdata.Dequeue();

                        // The reference root is loaded from the application data folder on every
                        // pass. A missing or unreadable file throws, and the catch below marks the
                        // whole test TEST_EXCEPTION.
                        X509Certificate2 RootCertificateAuthority = new X509Certificate2(FWAppObj.FWHost.AppDataFolder + "\\SampleFiles\\Authentication\\TestCA.pem");

                        // Payload[0] is the reserved byte, so bytes 1 and 2 form a big-endian
                        // length that must equal the rest of the payload. For example, a 501-byte
                        // payload needs 0x01, 0xF4, which is 500.
                        int CertificateChain = (Cert.Payload[1] << 8) | (Cert.Payload[2]);

                        //Certificate Chain length amtches with first 2 bytes
                        if (CertificateChain == (Cert.Payload.Count - 1))
                        {
                            qiSubTest0.UpdateTestResult(TestResult.PASS);
                            qiSubTest0.UpdateTestDesc("Certificate Chain length[" + (Cert.Payload.Count - 1).ToString() + "] matches with first 2 bytes[" + CertificateChain.ToString() + "]");
                        }
                        else
                        {
                            qiSubTest0.UpdateTestResult(TestResult.FAIL);
                            qiSubTest0.UpdateTestDesc("Certificate Chain length[" + (Cert.Payload.Count - 1).ToString() + "] not matched with first 2 bytes[" + CertificateChain.ToString() + "]");
                        }

                        //Eat 2 bytes of Certificate Chain Length
                        CertRawdata.Dequeue();
                        // After these two reads the queue starts at the root hash.
                        CertRawdata.Dequeue();

                        // Takes the next 32 bytes. If fewer remain, the list comes back empty and
                        // compareRootHash throws on its first index, which the outer catch reports
                        // as TEST_EXCEPTION.
                        List<byte> ChainRootHash = DequeCertainBytes(CertRawdata, 32);

                        var sha256 = SHA256.Create();
                        // SHA-256 over the raw DER bytes of the reference certificate always
                        // yields 32 bytes, matching the length taken from the chain.
                        byte[] hashValue = sha256.ComputeHash(RootCertificateAuthority.GetRawCertData());

                        compareRootHash(qiSubTest1, ChainRootHash, hashValue.ToList());

                        ManufacturerCACert Device_manufacturerCaCert = new ManufacturerCACert();
                        // The manufacturer certificate is read first. GetCertificateRawData
                        // records its header check in qiSubTest2 and returns the certificate
                        // bytes.
                        Device_manufacturerCaCert.UpdateCertificateFields(GetCertificateRawData(qiSubTest2, CertRawdata), null);

                        ProductCACert ProductUnitCert = new ProductCACert();
                        // The product unit certificate is taken from the bytes that directly
                        // follow the manufacturer certificate in the queue.
                        ProductUnitCert.UpdateCertificateFields(GetCertificateRawData(qiSubTest3, CertRawdata), null);

                        // Field validation of both parsed certificates is recorded in qiSubTest4.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(qiSubTest4, Device_manufacturerCaCert, ProductUnitCert);

                        // Sub test 4 is reported only when the field validation gave it a result
                        // other than NA.
                        if(qiSubTest4.TestResult != TestResult.NA)
                            qITest.AddTest(qiSubTest4, true);

                        // The remaining sub tests are always added in this fixed order: chain
                        // length, root hash, manufacturer CA, then product unit certificate.
                        qITest.AddTest(qiSubTest0, true);
                        qITest.AddTest(qiSubTest1, true);
                        qITest.AddTest(qiSubTest2, true);
                        qITest.AddTest(qiSubTest3, true);
                    }
                    else
                    {
                        // A null entry fails the overall result, and the loop continues with the
                        // next message.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc(string.Format("Tester unable to find Certificate{0}", ActualCertificateCount));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugError, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex.ToString());
                // Unlike the other validators here, an exception also sets the overall result to
                // TEST_EXCEPTION, carrying the exception message.
                qITest.UpdateTestResult(TestResult.TEST_EXCEPTION);
                qITest.UpdateTestDesc("Certificate validation could not be completed: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Compares byte by byte over the length of RootCA. It marks PASS after each matching byte,
        /// and at the first mismatch it marks FAIL with a reason and stops. The PASS description is
        /// written only when no mismatch occurred. A ChainRootHash shorter than RootCA throws on
        /// indexing, and the caller's catch handles it.
        /// </summary>
        private void compareRootHash(QITestResult qitest, List<byte> ChainRootHash, List<byte> RootCA)
        {
            for (int i = 0; i < RootCA.Count; i++)
            {
                if (ChainRootHash[i] != RootCA[i])
                {
                    qitest.UpdateTestResult(TestResult.FAIL);
                    qitest.UpdateTestDesc("Root CA Certificate is different from Root Certificate Hash");
                    break;
                }
                qitest.UpdateTestResult(TestResult.PASS);
            }
            if (qitest.TestResult == TestResult.PASS)
                qitest.UpdateTestDesc("Root CA Certificate and Root Certificate Hash are equal");
        }

        /// <summary>
        /// Reads one DER-encoded certificate off the queue and returns its bytes, header included.
        /// For example, a queue starting 0x30, 0x82, 0x01, 0x2C gives a length of 300, so 4 + 300 =
        /// 304 bytes are removed and returned. With two or fewer bytes queued, nothing is read, an
        /// empty list is returned and qITest is left unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> FirstCert = new List<byte>();

            if (CertRawdata.Count > 2)
            {
                //read first 16bits for 0x30, 0x82 validation
                int Sequence = CertRawdata.Dequeue();
                FirstCert.Add((byte)Sequence);
                int Base = CertRawdata.Dequeue();
                FirstCert.Add((byte)Base);

                bool is82 = false;

                // 48 and 49 are 0x30 and 0x31, and either is accepted as the first byte. Only a
                // second byte of 130 (0x82) leads to reading the two-byte length.
                if (Sequence == 48 || Sequence == 49)
                {
                    if (Base == 130)
                    {
                        is82 = true;                         
                        
                        byte b1 = CertRawdata.Dequeue();
                        byte b2 = CertRawdata.Dequeue();

                        FirstCert.Add(b1);
                        FirstCert.Add(b2);

                        // Big-endian two-byte length of the certificate body that follows.
                        int intF = b1 << 8 | b2;

                        // If fewer than intF bytes remain, DequeCertainBytes removes none, so the
                        // returned list holds only the four header bytes.
                        FirstCert.AddRange(DequeCertainBytes(CertRawdata, intF));
                    }
                    // When the first byte is valid but the second is not 130, only those two
                    // header bytes are returned and the sub test fails.
                    if (!is82)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + Sequence.ToString("X").PadLeft(2,'0').ToUpper() + ", 0x" + Base.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }

            return FirstCert;
        }

        /// <summary>
        /// All-or-nothing read. It removes exactly totalDequebytes bytes when that many are queued,
        /// and otherwise removes none and returns an empty list. A count of zero or less also
        /// returns an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> FirstCert = new List<byte>(); 
            
            try
            {
                if (QueRawdata.Count >= totalDequebytes)
                {
                    //colllect rawdata
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        FirstCert.Add(QueRawdata.Dequeue());
                    }
                }
            }
            catch (Exception)
            {

            }

            return FirstCert;
        }

        /// <summary>
        /// Add new messages here so itwill disp;ay the user to ai=ct upon
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The element list is empty, so waitforvalidMsgs receives a status message with no
            // elements.
            List<StatusMessageElement> _statusMessageElement = new List<StatusMessageElement>();
            return new StatusMessage(_statusMessageElement, 1);
        }

    }
}

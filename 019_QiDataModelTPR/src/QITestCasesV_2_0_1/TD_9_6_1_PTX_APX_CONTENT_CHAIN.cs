/*
 * Runs a Qi authentication test in which the transmitter delivers certificate chains, then checks
 * the captured GET_CERTIFICATE responses byte by byte. ExecuteTestcase first settles whether
 * authentication is supported, either from configuration or from a Yes/No prompt. It then runs
 * either the MPP or the protocol 1.3 capture sequence between Start_Service and Stop_Service and
 * stores the captured messages as one QIvalidationhelper. ValidateTest reads the stream server's
 * AuthMsgList and, for at most two certificate messages, checks the chain length field, the root
 * hash against rootCertHash_Cts and the DER headers of the manufacturer and product certificates.
 * The private helpers all consume one shared queue of payload bytes, so they must run in the order
 * the chain is laid out.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    ///<summary>
    ///This class contains Behavior of  TestCase-TD.9.6.1
    ///</summary>
    public class TD_9_6_1_PTX_APX_CONTENT_CHAIN : iTestCase
    {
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

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The constructor creates the validation list so that ValidateTest can test its Count
        /// without a null check.
        /// </summary>
        public TD_9_6_1_PTX_APX_CONTENT_CHAIN()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Holds the expected 32-byte root certificate hash. Its length sets how many bytes
        /// compareRootHash compares against the start of the chain.
        /// </summary>
        public readonly byte[] rootCertHash_Cts = new byte[] { 0xa1, 0x75, 0x9e, 0xcc, 0xa0, 0xbe, 0x3b, 0x85, 0x01, 0x18, 0x18, 0x3e, 0xd6, 0xcd, 0xd6, 0xd4, 0xa5, 0xdb, 0x7d, 0x83, 0xe6, 0xfd, 0x0e, 0x6f, 0x47, 0x5c, 0xe4, 0xbb, 0x6e, 0xa0, 0x14, 0x24 };
        /// <summary>
        /// Returns false on every path. The real outcome is written to testCase.TestResultObject
        /// here and in ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retResult = false;

            // A false configuration flag is not final: answering Yes to the prompt enables the
            // test for this run only, because only the local copy changes.
            bool bSelectedAnsByUser = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult response = DialogResult.None;
            if (bSelectedAnsByUser == false)
            {
                response = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (response == DialogResult.Yes) bSelectedAnsByUser = true;
            }
            if (bSelectedAnsByUser == true)
            {
                // Start_Service and Stop_Service bracket the whole run, even when the test case is
                // not selected and nothing is captured.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // AppMode _313 takes the MPP sequence on coil Primary_A13. Any other mode runs
                    // the protocol 1.3 section on Primary_A1.
                    if (FWAppObj.FWHost.AppMode == AppFrameWork.AppModule._313)
                    {

                        CoilType ctCoilType = CoilType.Primary_A13;
                        ObjComm.startTestCase_MPP(7,
                               ctCoilType,
                               MPP_TestCase_Phase.QI_APP_MPP926_PTx_APx_Content,
                               true,
                               true, null,
                               0, 0,
                               false, true, -1);
                        // Caching is on only while the messages are collected, and it is switched
                        // off again right after the helper is stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The operator removes the A4 coil before placing the coil under test, so
                        // the capture starts from a fresh placement.
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Primary_A4);
                        ObjComm.Pol_UserInteractions(TestAction.Place, ctCoilType);
                        // Waits for valid messages using the ten-minute timing parameter. The
                        // status filter comes from AddStatusMsgs, which supplies an empty element
                        // list.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                        // Only one helper is added per run, so ValidateTest only ever reads index
                        // 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, ctCoilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Primary_A1, false);
                        ObjComm.StartTestCase_V_1_3((int)QIProtocolNo.Protocol_1_3,
                               CoilType.Primary_A1,
                               SectionID.QI_APP_133_PTx_APx_Content_Chain,
                               false,
                               true, null,
                               false, -1,
                               true, 0, false, false, -1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Primary_A4);
                        // Only this path pauses for 500 between the removal and the placement.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Primary_A1);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Primary_A1));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without authentication support nothing is captured. The test is marked FAIL
                // here, and ValidateTest then keeps that FAIL instead of turning it into
                // Tool_Error.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return retResult;

        }
        public bool ValidateTest()
        {
            bool retResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current verdict back through UpdateTestResult
                // after the detailed validation has set it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retResult;
        }
        /// <summary>
        /// Description of TD.9.6.1 Validations
        /// 1. Capture the Auth Messages from the FW
        /// 2. Validate the auth. Msg 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Stays false. The subtests added to qITest carry the outcome instead.
            bool retResult = false;
            try
            {
                int lastIndex = 0;

                // The certificates are read from the stream server's list, not from the
                // qIvalidationhelper argument.
                List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> qICertMsg = AuthMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                // FindAll returns a list, so this is a plain count check. With fewer than two
                // messages the test becomes Tool_Error, yet the loop still validates any single
                // message that is present.
                if ((qICertMsg?.Count) < 2)
                {
                    qITest.UpdateTestResult(TestResult.Tool_Error);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg qICertificateMsg in qICertMsg)
                {
                    lastIndex++;
                    // The four subtests are created before the index check, so a third message
                    // builds them and then leaves the loop without adding them.
                    QITestResult subtest_9_6_2_1 = new QITestResult($"Verify Certificate {lastIndex} Chain length", 1);
                    QITestResult subtest_9_6_2_2 = new QITestResult($"Verify Root Certificate Hash {lastIndex}", 2);
                    QITestResult subtest_9_6_2_3 = new QITestResult($"Verify Manufacturer CA {lastIndex}", 3);
                    QITestResult subtest_9_6_2_4 = new QITestResult($"Verify Product Unit Certificate {lastIndex}", 4);

                    if (lastIndex > 2) break;
                    if (qICertificateMsg != null)
                    {
                        // Collects the field checks from validateAuthenticationCertificateFields.
                        // It is added to the result only if those checks moved it off
                        // PassCriteriaNotMet.
                        QITestResult certificateChain = new QITestResult(string.Format($"Verify Certificate {lastIndex}", lastIndex), 0);

                        QIMsgElement ptxCert = ObjComm.objhelper.GetQIdecodedElement(qICertificateMsg.msgElements, MsgDecodedEnum.Get_Certificate_Response);
                        // Copying the payload into a queue lets the following steps consume the
                        // chain in order. Byte 0 is the message header.
                        Queue<byte> ptx_certRawdata = new Queue<byte>();
                        foreach (var byt in qICertificateMsg.Payload) { ptx_certRawdata.Enqueue(byt); }
                        ptx_certRawdata.Dequeue(); //Msg Hdr
                        // Reads bytes 1 and 2 big-endian, so 0x01, 0x2C gives 300. That passes
                        // only for a 301-byte payload, which means the value must count the two
                        // length bytes themselves plus everything after them.
                        int certLength = (qICertificateMsg.Payload[1] << 8) | qICertificateMsg.Payload[2];//Certificate_Chain_Length
                        if (certLength == qICertificateMsg.Payload.Count - 1)
                        {
                            subtest_9_6_2_1.UpdateTestResult(TestResult.PASS);
                            subtest_9_6_2_1.UpdateTestDesc($"Certificate Chain length[{ qICertificateMsg.Payload.Count - 1}] matches with first 2 bytes[{certLength}]");
                        }
                        else
                        {
                            subtest_9_6_2_1.UpdateTestResult(TestResult.FAIL);
                            subtest_9_6_2_1.UpdateTestDesc($"Certificate Chain length[{ qICertificateMsg.Payload.Count - 1}] not matched with first 2 bytes[{certLength}]");
                        }
                        // Dropping the two length bytes leaves the queue positioned at the root
                        // hash.
                        ptx_certRawdata.Dequeue();
                        ptx_certRawdata.Dequeue();
                        // Returns an empty list if fewer than 32 bytes remain, which
                        // compareRootHash reports as FAIL.
                        List<byte> ptx_CertChainRootHash = DequeCertainBytes(ptx_certRawdata, 32);
                        SHA256 sha256 = SHA256.Create();
                        // A chain hash that matches in its first 32 bytes passes. Only a shorter
                        // or differing hash fails.
                        compareRootHash(subtest_9_6_2_2, ptx_CertChainRootHash, rootCertHash_Cts.ToList());

                        ManufacturerCACert ptx_ManuCA = new ManufacturerCACert();
                        // Consumes the manufacturer certificate from the queue and records its DER
                        // header verdict on subtest 3. The product certificate is read only after
                        // it, from whatever bytes remain.
                        List<byte> ManuCertRawdata = GetCertificateRawData(subtest_9_6_2_3, ptx_certRawdata);
                        ptx_ManuCA.UpdateCertificateFields(ManuCertRawdata);

                        ProductCACert ptx_ProdCA = new ProductCACert();
                        List<byte> ProdCertRawdata = GetCertificateRawData(subtest_9_6_2_4, ptx_certRawdata);
                        ptx_ProdCA.UpdateCertificateFields(ProdCertRawdata);

                        // Field-level checks on both parsed certificates are written into
                        // certificateChain, not into the four byte-level subtests.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certificateChain, ptx_ManuCA, ptx_ProdCA);

                        if (certificateChain.TestResult != TestResult.PassCriteriaNotMet)
                            qITest.AddTest(certificateChain);
                        qITest.AddTest(subtest_9_6_2_1);
                        qITest.AddTest(subtest_9_6_2_2);
                        qITest.AddTest(subtest_9_6_2_3);
                        qITest.AddTest(subtest_9_6_2_4);

                    }
                    else
                    {
                        // A null entry fails the whole test rather than a single subtest.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc(string.Format($"Tester unable to find Certificate{lastIndex}", lastIndex));
                    }
                }

            }
            catch (Exception upex)
            {
                // Any exception, for example Dequeue on an empty queue or indexing a payload
                // shorter than three bytes, is logged and turns the whole test into FAIL.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogUIMsgs, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + upex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Certificate chain could not be parsed, the downloaded content is incomplete or malformed");

            }
            return retResult;
        }

        /// <summary>
        /// Compares only the first RootCA.Count bytes, so extra bytes in ChainRootHash are ignored.
        /// Each matching byte sets PASS, and the first mismatch sets FAIL and stops the loop, which
        /// keeps that FAIL.
        /// </summary>
        private void compareRootHash(QITestResult qitest, List<byte> ChainRootHash, List<byte> RootCA)
        {
            if (ChainRootHash.Count < RootCA.Count)
            {
                qitest.UpdateTestResult(TestResult.FAIL);
                qitest.UpdateTestDesc("Root Certificate Hash in the chain is shorter than expected");
                return;
            }
            for (int i = 0; i < RootCA.Count; i++)
            {
                if (ChainRootHash[i] != RootCA[i])
                {
                    qitest.UpdateTestResult(TestResult.FAIL);
                    qitest.UpdateTestDesc("Root CA Certificate is different from Root Certificate Hash");
                    break;
                }
                else
                    qitest.UpdateTestResult(TestResult.PASS);
            }
            // The PASS description is written once after the loop rather than for each matching
            // byte.
            if (qitest.TestResult == TestResult.PASS)
                qitest.UpdateTestDesc("Root CA Certificate and Root Certificate Hash are equal");
        }

        /// <summary>
        /// Returns the certificate's header bytes plus its content bytes. With two or fewer bytes
        /// left it returns an empty list and leaves qITest unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certBytes = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                int byte1 = CertRawdata.Dequeue();
                certBytes.Add((byte)byte1);
                int byte2 = CertRawdata.Dequeue();
                certBytes.Add((byte)byte2);

                bool isValid = false;
                // DER SEQUENCE (0x30) or SET (0x31) tag. The 0x82 long form has two length bytes,
                // so 0x30 0x82 0x01 0x2C carries 300 content bytes; 0x81 has one length byte.
                if (byte1 == 0x30 || byte1 == 0x31)
                {
                    // Two length bytes are read from the queue and added to certBytes before the
                    // content itself.
                    if (byte2 == 0x82)
                    {
                        isValid = true;
                        byte byte3 = CertRawdata.Dequeue();
                        byte byte4 = CertRawdata.Dequeue();
                        certBytes.Add(byte3);
                        certBytes.Add(byte4);
                        int length = (byte3 << 8) + byte4;
                        certBytes.AddRange(DequeCertainBytes(CertRawdata, length));
                    }
                    else if (byte2 == 0x81)
                    {
                        isValid = true;
                        byte byte3 = CertRawdata.Dequeue();
                        certBytes.Add(byte3);
                        // If fewer content bytes remain than the length asks for,
                        // DequeCertainBytes returns nothing. The result then holds only the
                        // header, while the verdict below is still PASS.
                        certBytes.AddRange(DequeCertainBytes(CertRawdata, byte3));
                    }
                    // A tag of 0x30 or 0x31 with any other second byte, such as the short form
                    // 0x30 0x45, ends here as FAIL, and no content is taken from the queue.
                    if (!isValid)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + byte1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + byte2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }

            }
            return certBytes;
        }

        /// <summary>
        /// Works all-or-nothing: it either removes exactly totalDequebytes bytes or removes none
        /// and returns an empty list, leaving the queue untouched. A zero or negative count also
        /// returns an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> byteStreams = new List<byte>();
            try
            {
                if (QueRawdata.Count >= totalDequebytes)
                {
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        byteStreams.Add(QueRawdata.Dequeue());
                    }
                }
            }
            catch (Exception) { }
            return byteStreams;
        }

        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs, with an empty element list and the
        /// count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElement = new List<StatusMessageElement>();
            return new StatusMessage(lstStatusMessageElement, 1);
        }
    }
}

/*
 * Checks that each leaf (product unit) certificate's subject carries three required attributes.
 * ExecuteTestcase runs a capture session with the tester and stores one message helper.
 * ValidateTest then reads PRODUCT_UNIT_CERTIFICATE messages from the shared
 * ObjComm.m_StrmSrv.AuthMsgList, decodes the manufacturer and product certificates of up to two
 * messages, and has objhelper validate SubjAttribute1 to SubjAttribute3 into one sub-result per
 * certificate. GetCertificateRawData and DequeCertainBytes split a queued byte stream into one
 * tag, length and body record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using WelriNo;
using PacketModuleLib;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_6_PTX_AUT_006 : iTestCase
    {
        #region Properties
        /// <summary>
        /// Store and return current test case
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        /// <summary>
        /// get or set Communication Configuration
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        //CertificateValidation helpers
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion Properties

        #region Private Members

        /// <summary>
        /// Refernce of Communication 
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;

        //Certificate parsing helpers
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Private Members
        /// <summary>
        /// Constructor of class, Reference will be copied
        /// </summary>
        public TD_1_1_6_PTX_AUT_006()
        {
            // The helper list begins empty, which is what ValidateTest tests to decide whether a
            // capture happened.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRet = false;
            // Session start keyed by test id. The Stop_Service below runs for both selected and
            // unselected cases.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Only a selected case drives the tester and adds a helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A6_COIL, false);
                ObjComm.StartTestCase_V_1_3(3, CoilType.A6_COIL, SectionID.PROP_TESTER, false, true, null, false, -1, true, (uint)(PowerSourceType.WPC_BPP), false, false, (int)(PTMode.NONE));

                ObjComm.Pol_UserInteractions(TestAction.CONTINUE, CoilType.P9_COIL, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DELAY, CoilType.A6_COIL);

                // Waits for valid messages using the AddStatusMsgs filter, with
                // QITimingParameters._10_MinutesDelay as the wait limit.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Appends one helper per run, and ValidateTest uses only the first.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT, CoilType.A6_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // bRet is not changed after it is set to false. Results are carried by
            // testCase.TestResultObject.
            return bRet;
        }
        /// <summary>
        /// to validate test case using message helper
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool val = false;

            if (qIvalidationhelpers.Count > 0)
            {
                val = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps a prior PASS. Anything else becomes NotAvailable with a rerun hint.
                if (testCase.TestResultObject.TestResult != TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NotAvailable);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return val;
        }
        /// <summary>
        /// to validate test case using helper
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Reads the shared stream list rather than the helper argument. Outcomes reach the
            // caller only as sub-results on qITest, and val stays false.
            bool val = false;

            QITestResult challengeTest = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult mandateTestAttribute1SubjectDN = new QITestResult("Verify Leaf Certificate SubjectAttribute1", 2);
            QITestResult mandateTestAttribute2SubjectDN = new QITestResult("Verify Leaf Certificate SubjectAttribute2", 3);
            QITestResult mandateTestAttribute3SubjectDN = new QITestResult("Verify Leaf Certificate SubjectAttribute3", 4);

            

            try
            {

              
                int certCount = 0;
                List<AuthMsg> authobj = ObjComm.m_StrmSrv.AuthMsgList;

                // FindAll keeps arrival order, so the first two received certificates are the ones
                // examined.
                List<AuthMsg> authgetCOmsgs = authobj.FindAll(x => (AuthenticationMsgType)x.AuthMsgType == (AuthenticationMsgType)(AuthenticationMsgType.PRODUCT_UNIT_CERTIFICATE));

                foreach (AuthMsg authgetCOmsg in authgetCOmsgs)
                {
                    // Increments and builds the result before the limit check, so a third message
                    // builds a result and then breaks. At most two certificate results are ever
                    // added.
                    certCount++;
                    QITestResult certificateTest = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);

                    if (certCount > 2)
                        break;

                    // A null list entry yields an INCOMPLETE result naming the certificate number.
                    if (authgetCOmsg != null)
                    {
                        // A missing element leaves the certificate object unfilled, and it is
                        // still passed to validation.
                        var prodcert_bytes = ObjComm.objhelper.GetQIdecodedElement(authgetCOmsg.msgElements, MsgDecodedEnum.ManufacturerCert);
                        ElteNor.ManufacturerCACert manfCert = new ManufacturerCACert();
                        if(prodcert_bytes != null)
                        manfCert.UpdateCertificateFields(prodcert_bytes.PayloadBytes);
                        var prodCert_bytes = ObjComm.objhelper.GetQIdecodedElement(authgetCOmsg.msgElements, MsgDecodedEnum.ProductCert);

                        ElteNor.ProductCACert ProdCert = new ProductCACert();
                        if (prodCert_bytes != null)
                            ProdCert.UpdateCertificateFields(prodCert_bytes.PayloadBytes);


                        List<MsgDecodedEnum> fieldsToValidate = new List<MsgDecodedEnum>() { MsgDecodedEnum.SubjAttribute1, MsgDecodedEnum.SubjAttribute2, MsgDecodedEnum.SubjAttribute3 };
                        // objhelper writes the verdict for all three subject attributes into
                        // certificateTest. No other check in this file sets that result.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certificateTest, manfCert, ProdCert, fieldsToValidate);

                    }
                    else
                    {
                        certificateTest.UpdateTestResult(TestResult.INCOMPLETE);
                        certificateTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }

                    // A validation that ends in Completed is promoted to PASS with a message
                    // naming the three attributes.
                    if (certificateTest.TestResult == TestResult.Completed)
                    {
                        certificateTest.UpdateTestResult(TestResult.PASS);
                        certificateTest.UpdateTestDesc("Leaf Certificate subject DN contains X.500 common name attribute, X.500 tagAfi attribute and LDAP userID attribute");
                    }

                    // Each processed certificate adds exactly one sub-result, so one message
                    // yields one result and two or more yield two.
                    qITest.AddTest(certificateTest);
                }
            }
            catch (Exception ex)
            {
                // Only logs the error. Results already added remain, and the overall qITest result
                // is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return val;
        }
        /// <summary>
        /// add status
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The status message has an empty element list and the value 1, used by
            // waitforvalidMsgs.
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            return new StatusMessage(statusMessageElements, 1);

        }
        /// <summary>
        /// collect certificate rawdata 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="CertRawdata"></param>
        /// <returns></returns>
        List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
           
            // Returned with the consumed header and body bytes. It stays empty, with qITest
            // untouched, when the queue holds two bytes or fewer.
            List<byte> tempbuffer = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                
                // Both header bytes are removed from the queue before validity is known.
                int first = CertRawdata.Dequeue();
                tempbuffer.Add((byte)first);
                int second = CertRawdata.Dequeue();
                tempbuffer.Add((byte)second);

                bool valid = false;
                if (first == 0x30 || first == 0x31)
                {
                    if (second == 0x82)
                    {
                        valid = true;
                        // Two big-endian length bytes follow 0x82. For example, 0x01 and 0x00 mean
                        // 256 body bytes. With only three bytes queued, this second Dequeue throws
                        // InvalidOperationException.
                        byte first_byte_length = CertRawdata.Dequeue();
                        byte second_byte_length = CertRawdata.Dequeue();
                        tempbuffer.Add(first_byte_length);
                        tempbuffer.Add(second_byte_length);
                        int total_bytes = (first_byte_length << 8) | second_byte_length;
                        // When fewer than total_bytes remain, no body is taken, but the result is
                        // still PASS.
                        tempbuffer.AddRange(DequeCertainBytes(CertRawdata, total_bytes));
                    }
                    else if (second == 0x81)
                    {
                        valid = true;
                        // After 0x81 a single length byte follows. For example, 0x20 asks for 32
                        // body bytes.
                        byte first_byte_length = CertRawdata.Dequeue();
                        tempbuffer.Add(first_byte_length);
                        tempbuffer.AddRange(DequeCertainBytes(CertRawdata, first_byte_length));
                    }

                    // A correct first byte with any second byte other than 0x81 or 0x82 fails,
                    // leaving only the two header bytes buffered.
                    if (!valid)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + first.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + second.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    // Any first byte other than 0x30 or 0x31 fails, with the two consumed bytes
                    // left in the buffer.
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }

            }
            return tempbuffer;
        }
        /// <summary>
        /// deque bytes from queue
        /// </summary>
        /// <param name="QueRawdata"></param>
        /// <param name="totalDequebytes"></param>
        /// <returns></returns>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            // All-or-nothing: a request larger than the queue returns an empty list and leaves the
            // queue as it was.
            List<byte> dequeued_bytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    dequeued_bytes.Add(QueRawdata.Dequeue());
                }
            }
            return dequeued_bytes;
        }

    }
}

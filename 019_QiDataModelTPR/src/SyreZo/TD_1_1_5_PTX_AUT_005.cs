/*
 * Checks that leaf (product unit) certificate serial numbers are positive and unique.
 * ExecuteTestcase drives a capture session and stores one message helper. ValidateTest then scans
 * the shared ObjComm.m_StrmSrv.AuthMsgList for PRODUCT_UNIT_CERTIFICATE messages, decodes up to
 * two certificates, validates each leaf serial number through objhelper, checks that it parses to
 * a nonzero unsigned value, and compares the two serials. Sub-results go into the QITestResult
 * passed in, and exceptions are only logged. GetCertificateRawData and DequeCertainBytes split a
 * queued byte stream into one tag, length and body record.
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
    public class TD_1_1_5_PTX_AUT_005 : iTestCase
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
        public TD_1_1_5_PTX_AUT_005()
        {
            // Starts with an empty helper list, so ValidateTest reports a missing capture until
            // ExecuteTestcase has run.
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
            // Opens the session keyed by test id. Stop_Service below closes it for selected and
            // unselected cases alike.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // Unselected cases skip the tester steps and add no helper.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A6_COIL, false);
                ObjComm.StartTestCase_V_1_3(3, CoilType.A6_COIL, SectionID.PROP_TESTER, false, true, null, false, -1, true, (uint)(PowerSourceType.WPC_BPP), false, false, (int)(PTMode.NONE));

                ObjComm.Pol_UserInteractions(TestAction.CONTINUE, CoilType.P9_COIL, true, true);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.DELAY, CoilType.A6_COIL);

                // Waits for valid messages with the filter from AddStatusMsgs, with
                // QITimingParameters._10_MinutesDelay as the wait limit.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper is appended per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DEFAULT, CoilType.A6_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // bRet is not changed after it is set to false. The outcome is carried by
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
                // Re-applies the overall result after the overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A PASS already recorded survives. Any other result becomes NotAvailable with a
                // rerun hint.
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
            // Works from the shared stream list, not from the helper argument. Results reach the
            // caller only through qITest, and val stays false.
            bool val = false;

            QITestResult challengeTest = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult certificateSerialNumber = new QITestResult("Verify Leaf Certificate Serial Number", 2);
            QITestResult compareCertificateSerialNumber = new QITestResult("Compare Leaf Certificate Serial Numbers", 2);

            try
            {

                string LeafSerialNumber1 = "";
                string LeafSerialNumber2 = "";
                int certCount = 0;
                List<AuthMsg> authobj = ObjComm.m_StrmSrv.AuthMsgList;

                // FindAll keeps arrival order, so the first and second certificates here are the
                // first two received.
                List<AuthMsg> authgetCOmsgs = authobj.FindAll(x => (AuthenticationMsgType)x.AuthMsgType == (AuthenticationMsgType)(AuthenticationMsgType.PRODUCT_UNIT_CERTIFICATE));

                foreach (AuthMsg authgetCOmsg in authgetCOmsgs)
                {
                    // The counter rises and a result object is built before the limit check. A
                    // third message therefore builds a result and then breaks out, so only two are
                    // ever processed and added.
                    certCount++;
                    QITestResult certificateTest = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);
                    if (certCount > 2)
                        break;

                    // A null entry in the list is recorded as INCOMPLETE for that certificate
                    // number.
                    if (authgetCOmsg != null)
                    {
                        // If the element is absent, the certificate object stays unfilled and is
                        // still handed to the field validation.
                        var prodcert_bytes = ObjComm.objhelper.GetQIdecodedElement(authgetCOmsg.msgElements, MsgDecodedEnum.ManufacturerCert);
                        ElteNor.ManufacturerCACert manfCert = new ManufacturerCACert();
                        if (prodcert_bytes != null)
                            manfCert.UpdateCertificateFields(prodcert_bytes.PayloadBytes);
                        var prodCert_bytes = ObjComm.objhelper.GetQIdecodedElement(authgetCOmsg.msgElements, MsgDecodedEnum.ProductCert);

                        ElteNor.ProductCACert ProdCert = new ProductCACert();
                        if (prodCert_bytes != null)
                            ProdCert.UpdateCertificateFields(prodCert_bytes.PayloadBytes);

                        List<MsgDecodedEnum> fieldsToValidate = new List<MsgDecodedEnum>() { MsgDecodedEnum.LeafSerialnumber };
                        // Validates only the LeafSerialnumber field, writing its verdict into
                        // certificateTest before the local checks below overwrite it.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certificateTest, manfCert, ProdCert, fieldsToValidate);

                        // If no LeafSerialnumber field exists, Find returns null and the member
                        // access throws. The catch then logs, and this certificate's result and
                        // the comparison are never added.
                        var decodedLeafSerialnumber = ProdCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.LeafSerialnumber).DecodedData;

                        // The first certificate's serial goes to LeafSerialNumber1 and the
                        // second's to LeafSerialNumber2, for the comparison after the loop.
                        if (certCount > 1)
                            LeafSerialNumber2 = decodedLeafSerialnumber;
                        else
                            LeafSerialNumber1 = decodedLeafSerialnumber;
                        // A '-' in the decoded text marks a negative serial, which fails and is
                        // shown as the raw text.
                        if (!decodedLeafSerialnumber.Contains('-'))
                        {
                            // Text that is not a plain unsigned number, or exceeds ulong, makes
                            // Parse throw. The catch logs it, and later sub-results are not added.
                            ulong decodedLeafSerialNumberInt = ulong.Parse(decodedLeafSerialnumber);
                            // Every ulong is within the upper bound, so this passes exactly when
                            // the value is nonzero. For example, "0" fails, while "255" passes and
                            // is shown as 0xFF.
                            if (decodedLeafSerialNumberInt >= 1 && decodedLeafSerialNumberInt <= UInt64.MaxValue)
                            {
                                certificateTest.UpdateTestResult(TestResult.PASS);
                                certificateTest.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + decodedLeafSerialNumberInt.ToString("X"));
                            }
                            else
                            {
                                certificateTest.UpdateTestResult(TestResult.FAIL);
                                certificateTest.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + decodedLeafSerialNumberInt.ToString("X"));
                            }
                        }
                        else
                        {
                            certificateTest.UpdateTestResult(TestResult.FAIL);
                            certificateTest.UpdateTestDesc("Received Leaf Certificate's Serial Number is " + decodedLeafSerialnumber);
                        }



                    }
                    else
                    {
                        certificateTest.UpdateTestResult(TestResult.INCOMPLETE);
                        certificateTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }

                    // A result still in the Completed state is turned into PASS with a
                    // positive-serial message.
                    if (certificateTest.TestResult == TestResult.Completed)
                    {
                        certificateTest.UpdateTestResult(TestResult.PASS);
                        certificateTest.UpdateTestDesc("Leaf certificate Serial Number is positive");
                    }

                    qITest.AddTest(certificateTest);
                }

                // Counts all messages found, not just the two processed. With zero or one message,
                // the comparison is INCOMPLETE.
                if (authgetCOmsgs.Count > 1)
                {
                    // Ordinal string comparison, so two certificates both decoding to "4660" fail
                    // as duplicates.
                    if (LeafSerialNumber1 != LeafSerialNumber2)
                    {
                        compareCertificateSerialNumber.UpdateTestResult(TestResult.PASS);
                        compareCertificateSerialNumber.UpdateTestDesc("Serial Numbers in certificates are different");
                    }
                    else
                    {
                        compareCertificateSerialNumber.UpdateTestResult(TestResult.FAIL);
                        compareCertificateSerialNumber.UpdateTestDesc("Serial Numbers in Certificates are same");
                    }
                }
                else
                {
                    compareCertificateSerialNumber.UpdateTestResult(TestResult.INCOMPLETE);
                    compareCertificateSerialNumber.UpdateTestDesc("Tester unable to find two Certificates");
                }
                qITest.AddTest(compareCertificateSerialNumber);
                // Promotes an overall Completed result to PASS once every sub-result has been
                // added.
                if (qITest.TestResult == TestResult.Completed)
                {
                    qITest.UpdateTestResult(TestResult.PASS);
                    qITest.UpdateTestDesc("Leaf certificates Serial numbers are unique and positive");
                }
            }
            catch (Exception ex)
            {
                // Only logs, with the test case enum. Sub-results added before the exception
                // remain, and later ones are missing.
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
            // The status message has no elements and the value 1. It is passed to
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
        List<byte> GetCertificateRawData( QITestResult qITest, Queue<byte> CertRawdata)
        {
           
            // Collects the record's header and body bytes in order. It stays empty when the queue
            // holds two bytes or fewer, and in that case qITest is not touched.
            List<byte> tempbuffer = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                // The first two bytes are consumed and kept even when they turn out to be invalid.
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
                        // Reads two big-endian length bytes, as in ASN.1 DER long-form lengths.
                        // For example, 0x03 and 0x1A give (3 << 8) | 26 = 794 body bytes. With
                        // exactly three bytes queued, the second Dequeue throws
                        // InvalidOperationException.
                        byte first_byte_length = CertRawdata.Dequeue();
                        byte second_byte_length = CertRawdata.Dequeue();
                        tempbuffer.Add(first_byte_length);
                        tempbuffer.Add(second_byte_length);
                        int total_bytes = (first_byte_length << 8) | second_byte_length;
                        // If fewer than total_bytes remain, nothing more is taken. The buffer then
                        // holds only the header, yet the result below is still PASS.
                        tempbuffer.AddRange(DequeCertainBytes(CertRawdata, total_bytes));
                    }
                    else if (second == 0x81)
                    {
                        // 0x81 means a single length byte follows. For example, 0x40 requests 64
                        // body bytes.
                        valid = true;
                        byte first_byte_length = CertRawdata.Dequeue();
                        tempbuffer.Add(first_byte_length);
                        tempbuffer.AddRange(DequeCertainBytes(CertRawdata, first_byte_length));
                    }

                    // A valid first byte followed by anything other than 0x81 or 0x82 fails, with
                    // only the two header bytes in the buffer.
                    if (!valid)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        // The X format and PadLeft give two hex digits, so a byte 0x5 would print
                        // as 05.
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + first.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + second.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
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
            // Takes all of the requested bytes or none. For example, asking for 8 bytes from a
            // 5-byte queue returns an empty list and leaves the queue unchanged, and asking for 0
            // bytes returns an empty list.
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

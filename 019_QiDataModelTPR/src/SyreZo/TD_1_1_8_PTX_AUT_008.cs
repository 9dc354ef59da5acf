/*
 * Drives a certificate capture on the primary coil and then checks the EC public keys of up to two
 * captured certificates. ExecuteTestcase runs the tester sequence and stores a QIvalidationhelper
 * as a signal that a capture happened. ValidateTest grades each CertificateStrings message from
 * the stream service with an ECPublicKeyValue field check and keeps the decoded key of the first
 * and second certificates. It then adds a final result stating whether the two keys differ.
 * Outcomes live in testCase.TestResultObject, which must be assigned before either public method
 * runs.
 */
using TelroTraTPR;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using TelbeTix;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_8_PTX_AUT_008 : iTestCase
    {
        /// <summary>
        /// Null until the caller sets it; both ExecuteTestcase and ValidateTest dereference it
        /// without a check.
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

        /// <summary>
        /// Holds at most one helper per selected run; ValidateTest uses its count to choose between
        /// grading and reporting INVALID_SETUP.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }

        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// The helper list starts empty, so ValidateTest before a selected run reports a setup
        /// problem unless the result is already PASS.
        /// </summary>
        public TD_1_1_8_PTX_AUT_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            bool retval = false;


            // Started before the selection check and stopped after it, so a deselected test still
            // opens and closes the service but records no helper.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)GetMessages.PRU_TCert_Info_MSG4);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The steps run in a fixed order: coil chosen, test case started, power-up with no
                // coil, a pause, then the test load on the primary coil, and only then the wait
                // for messages.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.primary_coil);
                ObjComm.StartTestCase_V_1_3((int)WPCVersion.VERSION_12, CoilType.primary_coil, SectionID.Section_T_1_1_7);
                ObjComm.Pol_UserInteractions(TestAction.PowerUp, CoilType.no_coil);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPRUTestLoad, CoilType.primary_coil);
                // The wait uses the _10_MinutesDelay timing parameter with an empty status message
                // set; the messages gathered by then are wrapped into the helper that ValidateTest
                // checks for.
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ValidateCertificateMsgForPU, CoilType.primary_coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return retval;
        }

        public Boolean ValidateTest()
        {
            bool retval = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed on. Afterwards the result object's current
                // TestResult is re-applied through UpdateTestResult, once all child results have
                // been added.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Only when no capture exists and the result is not already PASS is it changed to
                // INVALID_SETUP with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_SETUP);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return retval;
        }

        /// <summary>
        /// Reads CertificateStrings messages from ObjComm.m_StrmSrv.AuthMsgList, grades at most the
        /// first two with an ECPublicKeyValue check, and stores each decoded key. After the
        /// per-certificate results, a uniqueness result is added that compares the two keys.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            QITestResult pux = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult leaf1 = new QITestResult("Verify Leaf Certificate SubjectPublicKeyInfo", 2);
            QITestResult leafkey = new QITestResult("Verify Leaf Certificate is EC Compressed or Uncompressed", 3);

            try
            {
                int certCount = 0;
                List<AuthMsg> issuereq = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> filteredissueReq = issuereq.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateStrings);
                string serviceleafpublickey1 = "";
                string serviceleafpublickey2 = "";
                foreach (AuthMsg authReq in filteredissueReq)
                {
                    // Incremented before the limit check, so a third message creates a result
                    // object that is dropped at the break and never added.
                    certCount++;
                    QITestResult certTest = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);
                    CertificateFieldElement certfieldTest = new CertificateFieldElement();
                    if (certCount > 2)
                    {
                        break;
                    }
                    if (authReq != null)
                    {
                        var Qimsgcert133pmsg0 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUTestCertificate);
                        // If either decode returns null, the certificate object stays freshly
                        // constructed with no fields loaded, and the key lookup below runs against
                        // it anyway.
                        ManufacturerCACert pr_zerocount = new ManufacturerCACert();
                        if (Qimsgcert133pmsg0 != null)
                            pr_zerocount.UpdateCertificateFields(Qimsgcert133pmsg0.PayloadBytes);
                        ///product unit
                        var Qimsgcert133pmsg1 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUIntermediateCertificate);
                        ProductCACert pr_onecount = new ProductCACert();
                        if (Qimsgcert133pmsg1 != null)
                            pr_onecount.UpdateCertificateFields(Qimsgcert133pmsg1.PayloadBytes);

                        List<MsgDecodedEnum> certfieldTofind = new List<MsgDecodedEnum>() { MsgDecodedEnum.ECPublicKeyValue };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certTest, pr_zerocount, pr_onecount, certfieldTofind);

                        // If the field is absent, Find returns null and the next line throws. The
                        // catch below then ends the loop and adds the uniqueness result as Fail1.
                        CertificateFieldElement ecPublicKey = pr_onecount.certificateFields.Find(x=>x.FieldName == MsgDecodedEnum.ECPublicKeyValue);
                        // The first certificate's key fills serviceleafpublickey1 and the second
                        // fills serviceleafpublickey2; a third never gets here because of the
                        // break.
                        if (certCount > 1)
                            serviceleafpublickey2 = ecPublicKey.DecodedData;
                        else
                            serviceleafpublickey1 = ecPublicKey.DecodedData;

                    }
                    else
                    {
                        certTest.UpdateTestResult(TestResult.NA_ForCOMP);
                        certTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }
                    // The helper only ever sets FAIL, so a result it left unset is reported as
                    // PASS with this description; other results are kept.
                    if (certTest.TestResult == TestResult.Invalid)
                    {
                        certTest.UpdateTestResult(TestResult.PASS);
                        certTest.UpdateTestDesc("Leaf certificate contains an unique and valid ECC public key value.");
                    }
                    // Added whatever its outcome, before the uniqueness result, so per-certificate
                    // results come first in qITest.
                    qITest.AddTest(certTest, true);
                }

                // Uses the count of all CertificateStrings messages rather than how many the loop
                // handled, so three or more messages still compare just the first two keys.
                if (filteredissueReq.Count > 1)
                {
                    // String == compares the decoded text ordinally and case-sensitively.
                    // Identical text for both keys gives Fail1; any difference gives PASS.
                    if (serviceleafpublickey1 == serviceleafpublickey2)
                    {
                        leaf1.UpdateTestResult(TestResult.Fail1);
                        leaf1.UpdateTestDesc("PublicKeyInfo of Leafs are same");
                    }
                    else
                    {
                        leaf1.UpdateTestResult(TestResult.PASS);
                        leaf1.UpdateTestDesc("PublicKeyInfo of Leafs are Unique");
                    }
                }
                else
                {
                    // With zero or one CertificateStrings message there is nothing to compare, so
                    // the uniqueness result is NA_ForCOMP rather than a failure.
                    leaf1.UpdateTestResult(TestResult.NA_ForCOMP);
                    leaf1.UpdateTestDesc("Tester unable to find two Certificates");
                }

                qITest.AddTest(leaf1, true);
            }
            catch (Exception ex)
            {
                // Logged, and the uniqueness result is added as Fail1. Partial results stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                leaf1.UpdateTestResult(TestResult.Fail1);
                leaf1.UpdateTestDesc("Tester unable to read PublicKeyInfo of Leafs");
                qITest.AddTest(leaf1, true);
            }
            return retval;
        }
        /// <summary>
        /// Gives waitforvalidMsgs a StatusMessage with no elements; each call returns a new
        /// instance.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> strb = new List<StatusMessageElement>();
            return new StatusMessage(strb);

        }

        /// <summary>
        /// Reads one DER header: tag 0x30 (SEQUENCE) or 0x31 (SET), then 0x82 with two length bytes
        /// or 0x81 with one, and copies the element body after it. Example: 31 81 40 yields length
        /// 0x40 = 64, so 64 bytes are dequeued and 67 returned; 30 82 02 00 asks for 512 bytes.
        /// qITest gets PASS or Fail1 from the header check.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certificateRawData = new List<byte>();
            // With two or fewer bytes queued nothing is read, qITest is left unchanged and the
            // list comes back empty. The 0x82 branch reads a fourth byte, and Queue.Dequeue throws
            // InvalidOperationException if the queue is empty.
            if (CertRawdata.Count > 2)
            {
                int firstByte = CertRawdata.Dequeue();
                certificateRawData.Add((byte)firstByte);

                int secondByte = CertRawdata.Dequeue();
                certificateRawData.Add((byte)secondByte);
                bool sequenceData = false;

                if (firstByte == 0x30 || firstByte == 0x31)
                {
                    if (secondByte == 0x82)
                    {
                        sequenceData = true;
                        byte firstLenByte = CertRawdata.Dequeue();
                        byte secondLenByte = CertRawdata.Dequeue();
                        certificateRawData.Add((byte)firstLenByte);
                        certificateRawData.Add((byte)secondLenByte);
                        // The two length bytes form a big-endian value: 0x01, 0x2C gives 256 + 44
                        // = 300.
                        int TotalDequeBytes = ((firstLenByte << 8) | secondLenByte);
                        certificateRawData.AddRange(DequeCertainBytes(CertRawdata, TotalDequeBytes));
                    }
                    else if (secondByte == 0x81)
                    {
                        sequenceData = true;
                        byte firstLenByte = CertRawdata.Dequeue();
                        certificateRawData.Add((byte)firstLenByte);
                        certificateRawData.AddRange(DequeCertainBytes(CertRawdata, firstLenByte));
                    }

                    // sequenceData remains false for any second byte other than 0x81 or 0x82, for
                    // example a short-form length below 0x80.
                    if (!sequenceData)
                    {
                        qITest.UpdateTestResult(TestResult.Fail1);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + firstByte.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + secondByte.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.Fail1);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                    // Returns only the two bytes read so far; the rest of the queue is not
                    // consumed.
                    return certificateRawData;
                }

            }
            return certificateRawData;
        }

        /// <summary>
        /// Returns exactly totalDequebytes bytes in queue order, or an empty list with the queue
        /// untouched when fewer are queued. In the empty case the caller keeps only the header
        /// bytes, while its header-check result still stands. Zero gives an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> totalByteList = new List<byte>();
            if (!(QueRawdata.Count < totalDequebytes))
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    totalByteList.Add(QueRawdata.Dequeue());
                }
            }
            return totalByteList;
        }
    }
}

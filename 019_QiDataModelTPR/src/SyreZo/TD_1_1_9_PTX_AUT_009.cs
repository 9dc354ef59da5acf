/*
 * Drives a certificate capture on the primary coil and then checks the RSID field of up to two
 * captured certificates. ExecuteTestcase runs the tester sequence between Start_Service and
 * Stop_Service and stores one QIvalidationhelper when the test is selected. ValidateTest grades
 * each CertificateStrings message from the stream service with an RSID field check, reports each
 * decoded RSID, and adds a final result stating whether the first two RSIDs differ. Outcomes are
 * written to testCase.TestResultObject, which must be set before either public method is called.
 */
using TelroTraTPR;
using TelbeTix;
using LordeLix;
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_9_PTX_AUT_009 : iTestCase
    {
        /// <summary>
        /// Starts null; the caller must assign it before ExecuteTestcase or ValidateTest, which
        /// both read from it directly.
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
        /// Receives one helper per selected run; ValidateTest only looks at whether it is empty
        /// and, if not, at its first entry.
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
        /// With the helper list empty at construction, ValidateTest before a selected run falls
        /// into the no-capture branch.
        /// </summary>
        public TD_1_1_9_PTX_AUT_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            bool retval = false;

            // Opened before the selection check and closed after it, so a deselected test still
            // starts and stops the service without storing a helper.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)GetMessages.PRU_TCert_Info_MSG4);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Fixed order: coil selected, test case started, power-up with no coil, a pause,
                // then the test load on the primary coil before the message wait.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.primary_coil);
                ObjComm.StartTestCase_V_1_3((int)WPCVersion.VERSION_12, CoilType.primary_coil, SectionID.Section_T_1_1_7);
                ObjComm.Pol_UserInteractions(TestAction.PowerUp, CoilType.no_coil);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPRUTestLoad, CoilType.primary_coil);
                // Waits using the _10_MinutesDelay timing parameter and an empty status message
                // set, then captures the updated messages into the helper that ValidateTest
                // requires.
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
                // Only the first helper is passed on. Once the child results are added, the result
                // object's own current TestResult is passed back through UpdateTestResult.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Taken only when nothing was captured: a PASS already present is kept, and
                // anything else becomes INVALID_SETUP with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_SETUP);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return retval;
        }

        /// <summary>
        /// Grades at most the first two CertificateStrings messages from
        /// ObjComm.m_StrmSrv.AuthMsgList with an RSID field check, stores each decoded RSID by
        /// position, and adds one result per certificate. It then adds a result comparing the two
        /// RSIDs.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            QITestResult pux = new QITestResult("Verify Length of RSID", 1);
            QITestResult leaf1 = new QITestResult("Compare RSID of Leafs", 2);

            try
            {
                int certCount = 0;
                List<AuthMsg> issuereq = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> filteredissueReq = issuereq.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateStrings);
                string serviceleafRSID1 = "";
                string serviceleafRSID2 = "";
                foreach (AuthMsg authReq in filteredissueReq)
                {
                    // Advanced before the limit check, so a third message builds a result object
                    // that is discarded at the break and never added.
                    certCount++;
                    QITestResult certTest = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);
                    // This default instance is replaced by the Find result below when an RSID is
                    // found. It matters only when authReq is null or no RSID is found, in which
                    // case line 661 is not reached with a decoded value.
                    CertificateFieldElement certfieldTest = new CertificateFieldElement();
                    if (certCount > 2)
                    {
                        break;
                    }
                    if (authReq != null)
                    {
                        var Qimsgcert133pmsg0 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUTestCertificate);
                        // A null decode leaves the certificate object freshly constructed with no
                        // fields loaded; the RSID check and lookup still run on it.
                        ManufacturerCACert pr_zerocount = new ManufacturerCACert();
                        if (Qimsgcert133pmsg0 != null)
                            pr_zerocount.UpdateCertificateFields(Qimsgcert133pmsg0.PayloadBytes);
                        ///product unit
                        var Qimsgcert133pmsg1 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUIntermediateCertificate);
                        ProductCACert pr_onecount = new ProductCACert();
                        if (Qimsgcert133pmsg1 != null)
                            pr_onecount.UpdateCertificateFields(Qimsgcert133pmsg1.PayloadBytes);

                        List<MsgDecodedEnum> certfieldTofind = new List<MsgDecodedEnum>() { MsgDecodedEnum.RSID };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certTest, pr_zerocount, pr_onecount, certfieldTofind);

                        // A missing RSID makes Find return null, so the default instance is kept.
                        certfieldTest = pr_onecount.certificateFields.Find(x=>x.FieldName == MsgDecodedEnum.RSID) ?? certfieldTest;
                        // The first certificate's RSID is stored in serviceleafRSID1 and the
                        // second's in serviceleafRSID2; the break keeps a third from overwriting
                        // either.
                        if (certCount > 1)
                            serviceleafRSID2 = certfieldTest.DecodedData;
                        else
                            serviceleafRSID1 = certfieldTest.DecodedData;

                    }
                    else
                    {
                        certTest.UpdateTestResult(TestResult.NA_ForCOMP);
                        certTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }
                    // The helper only ever sets FAIL, so a result it left unset is reported as
                    // PASS with the decoded RSID in the description; other results are kept.
                    if (certTest.TestResult == TestResult.Invalid)
                    {
                        certTest.UpdateTestResult(TestResult.PASS);
                        certTest.UpdateTestDesc("RSID value is " + certfieldTest.DecodedData);
                    }
                    // Added whatever its outcome, so the per-certificate results precede the
                    // comparison result in qITest.
                    qITest.AddTest(certTest, true);
                }

                // Counts every CertificateStrings message, not just the two handled, so three or
                // more messages still compare only the first two RSIDs.
                if (filteredissueReq.Count > 1)
                {
                    // String == compares the decoded text ordinally and case-sensitively. The same
                    // text for both leaves gives Fail1; any difference gives PASS.
                    if (serviceleafRSID1 == serviceleafRSID2)
                    {
                        leaf1.UpdateTestResult(TestResult.Fail1);
                        leaf1.UpdateTestDesc("RSID of Leafs are same");
                    }
                    else
                    {
                        leaf1.UpdateTestResult(TestResult.PASS);
                        leaf1.UpdateTestDesc("RSID of Leafs are Unique");
                    }
                }
                else
                {
                    // With fewer than two messages there is no pair to compare, so the result is
                    // NA_ForCOMP instead of a failure.
                    leaf1.UpdateTestResult(TestResult.NA_ForCOMP);
                    leaf1.UpdateTestDesc("Tester unable to find two Certificates");
                }

                qITest.AddTest(leaf1, true);
            }
            catch (Exception ex)
            {
                // Only logged: the comparison result is not added on an exception, so qITest keeps
                // just the per-certificate results added before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return retval;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with a StatusMessage that has no elements; a fresh instance is
        /// built on each call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> strb = new List<StatusMessageElement>();
            return new StatusMessage(strb);

        }

        /// <summary>
        /// Reads one DER header and copies the element body. The tag must be 0x30 (SEQUENCE) or
        /// 0x31 (SET), and the next byte must be 0x82 (two length bytes) or 0x81 (one length byte).
        /// Example: 30 81 20 gives length 32, so 35 bytes are returned; 30 82 01 00 asks for 256
        /// more. qITest receives PASS or Fail1 from the header check.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certificateRawData = new List<byte>();
            // Fewer than three queued bytes means nothing is read, qITest is untouched and an
            // empty list is returned. The 0x82 branch needs a fourth byte, and Queue.Dequeue
            // throws InvalidOperationException on an empty queue.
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
                        // Big-endian: 0x02, 0x10 gives (2 << 8) | 16 = 528.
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

                    // Any second byte besides 0x81 or 0x82, including a short-form length below
                    // 0x80, leaves sequenceData false.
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
                    // Only the two bytes already read are returned; the rest of the queue is left
                    // unconsumed.
                    return certificateRawData;
                }

            }
            return certificateRawData;
        }

        /// <summary>
        /// Either dequeues exactly totalDequebytes bytes in order, or, when fewer are queued,
        /// returns an empty list and leaves the queue unchanged. The caller then returns only
        /// header bytes while its header-check result still stands. Zero returns an empty list.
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

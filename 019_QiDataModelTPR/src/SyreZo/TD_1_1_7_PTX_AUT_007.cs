/*
 * Drives a certificate capture on the primary coil and grades the certificate messages it
 * collects. ExecuteTestcase starts the tester service, takes the unit through power-up and test
 * load, waits for messages and stores one QIvalidationhelper. ValidateTest then checks that a
 * helper was stored and grades the CertificateStrings authentication messages held by the stream
 * service, adding one child result per certificate to the test case result. Outcomes are carried
 * in testCase.TestResultObject, not in the Boolean return values. testCase must be assigned before
 * either method runs, since both dereference it.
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
    public class TD_1_1_7_PTX_AUT_007 : iTestCase
    {
        /// <summary>
        /// The backing field starts null and the caller must set it before ExecuteTestcase or
        /// ValidateTest, which read TestId, TestResultObject and TestCaseEnum from it.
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
        /// ExecuteTestcase adds one helper per selected run; ValidateTest only checks that the list
        /// is non-empty and passes its first entry on.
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
        /// Starts with an empty helper list, so calling ValidateTest before any selected run takes
        /// its no-capture branch.
        /// </summary>
        public TD_1_1_7_PTX_AUT_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public Boolean ExecuteTestcase()
        {
            bool retval = false;

            // The service is opened before the selection check and closed after it, so a
            // deselected test still starts and stops the service but adds no helper.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, (int)GetMessages.PRU_TCert_Info_MSG4);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Order matters: coil selected, test case started, unit powered with no coil, a
                // pause, then the test load applied on the primary coil before any messages are
                // awaited.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.primary_coil);
                ObjComm.StartTestCase_V_1_3((int)WPCVersion.VERSION_12, CoilType.primary_coil, SectionID.Section_T_1_1_7);
                ObjComm.Pol_UserInteractions(TestAction.PowerUp, CoilType.no_coil);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPRUTestLoad, CoilType.primary_coil);
                // Waits using the _10_MinutesDelay timing parameter and an empty status message
                // from AddStatusMsgs, then snapshots the updated messages into the helper that
                // ValidateTest looks for.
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
                // Only the first helper is used. After the child results are added, the result
                // object's own current TestResult is passed back through UpdateTestResult.
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Reached only when nothing was captured: an existing PASS is left alone, and any
                // other result becomes INVALID_SETUP with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INVALID_SETUP);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }


            return retval;
        }

        /// <summary>
        /// Grades up to two CertificateStrings messages read from ObjComm.m_StrmSrv.AuthMsgList.
        /// For each message it decodes the PU test certificate into a ManufacturerCACert and the
        /// intermediate certificate into a ProductCACert. It then has the helper check SubjectDN,
        /// extnIDs, critical and RSID on them, and adds the child result to qITest.
        /// </summary>
        public Boolean ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            QITestResult pux = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult leaf1 = new QITestResult("Verify Leaf Certificate Subject DN", 2);
            QITestResult leafextnID = new QITestResult("Verify Leaf Certificate extnID", 3);
            QITestResult leafCrit = new QITestResult("Verify Leaf Certificate critical", 4);
            QITestResult leafextnValue = new QITestResult("Verify Leaf Certificate extnValue", 5);

            try
            {
                int certCount = 0;
                List<AuthMsg> issuereq = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> filteredissueReq = issuereq.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertificateStrings);
                foreach (AuthMsg authReq in filteredissueReq)
                {
                    // The counter advances before the limit check, so with three messages the
                    // third builds a result object that is dropped at the break; only the first
                    // two reach qITest.
                    certCount++;
                    QITestResult leafTest = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);
                    if (certCount > 2)
                    {
                        break;
                    }
                    if (authReq != null)
                    {
                        var Qimsgcert133pmsg0 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUTestCertificate);
                        // When a decode returns null, the matching certificate object stays
                        // freshly constructed with no fields loaded, and validation still runs
                        // against it.
                        ManufacturerCACert pr_zerocount = new ManufacturerCACert();
                        if (Qimsgcert133pmsg0 != null)
                            pr_zerocount.UpdateCertificateFields(Qimsgcert133pmsg0.PayloadBytes);
                        ///product unit
                        var Qimsgcert133pmsg1 = ObjComm.objhelper.GetQIdecodedElement(authReq.msgElements, MsgDecodedEnum.PUIntermediateCertificate);
                        ProductCACert pr_onecount = new ProductCACert();
                        if (Qimsgcert133pmsg1 != null)
                            pr_onecount.UpdateCertificateFields(Qimsgcert133pmsg1.PayloadBytes);

                        List<MsgDecodedEnum> certfieldTofind = new List<MsgDecodedEnum>() { MsgDecodedEnum.SubjectDN, MsgDecodedEnum.extnIDs, MsgDecodedEnum.critical, MsgDecodedEnum.RSID };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(leafTest, pr_zerocount, pr_onecount, certfieldTofind);

                    }
                    else
                    {
                        leafTest.UpdateTestResult(TestResult.NA_ForCOMP);
                        leafTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }
                    // The helper only ever sets FAIL, so a result it left unset means no field
                    // failed and is reported as PASS with this fixed description. Every other
                    // result, including FAIL and NA_ForCOMP, is kept as is.
                    if (leafTest.TestResult == TestResult.Invalid)
                    {
                        leafTest.UpdateTestResult(TestResult.PASS);
                        leafTest.UpdateTestDesc("Leaf certificate contains SubjectDN with x.500 common name attribute and RSID extension is a DER encoded OCTET STRING");
                    }
                    // Each child result is added whatever its outcome, FAIL and NA_ForCOMP
                    // included.
                    qITest.AddTest(leafTest, true);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop. Children already added stay in qITest, and nothing
                // beyond this log entry is recorded.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return retval;
        }
        /// <summary>
        /// Gives waitforvalidMsgs a StatusMessage holding no elements; a new instance is built on
        /// every call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> strb = new List<StatusMessageElement>();
            return new StatusMessage(strb);

        }

        /// <summary>
        /// Reads one DER element header from the queue and copies out the whole element. The tag
        /// must be 0x30 (SEQUENCE) or 0x31 (SET), and the next byte 0x82 (two length bytes follow)
        /// or 0x81 (one follows). Example: 30 82 01 2C gives length 0x012C = 300, so 300 more bytes
        /// are dequeued and 304 returned; 30 81 A0 returns 163. qITest gets PASS or Fail1 from the
        /// header check.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certificateRawData = new List<byte>();
            // Needs at least three queued bytes; with two or fewer nothing is dequeued, qITest is
            // untouched and an empty list is returned. The 0x82 path reads a fourth byte, and
            // Queue.Dequeue throws InvalidOperationException on an empty queue.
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
                        // Big-endian length: the high byte is shifted left eight bits and OR-ed
                        // with the low byte.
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

                    // sequenceData stays false when the second byte is anything other than 0x81 or
                    // 0x82, such as a short-form length below 0x80.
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
                    // On a wrong tag only the two bytes already read are returned, and the rest of
                    // the queue stays in place.
                    return certificateRawData;
                }

            }
            return certificateRawData;
        }

        /// <summary>
        /// All-or-nothing: returns exactly totalDequebytes bytes in queue order, or an empty list
        /// with the queue unchanged when fewer are queued. A short queue therefore leaves
        /// GetCertificateRawData with only the header bytes, while qITest still holds the
        /// header-check result. A count of zero yields an empty list.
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

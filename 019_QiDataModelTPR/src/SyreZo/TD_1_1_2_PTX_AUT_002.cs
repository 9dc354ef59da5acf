/*
 * Runs one authentication capture and then grades up to two captured CERTIFICATE messages.
 * ExecuteTestcase opens the tester service, drives the coil sequence, waits for messages and
 * stores a QIvalidationhelper snapshot. ValidateTest must run afterwards and reads only the first
 * stored snapshot. Certificates are taken from ObjComm.m_StrmSrv.AuthMsgList. The GEN_AUTH_STATUS
 * messages that can downgrade a certificate come from the snapshot's FWassersionMsgs. Each graded
 * certificate becomes a child result on the test case's TestResultObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using AppFrameWork;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    public class TD_1_1_2_PTX_AUT_002 : iTestCase
    {
        /// <summary>
        /// Obtained in the constructor and shared by both phases; ValidateTest reads certificates
        /// through it, so replacing it between ExecuteTestcase and ValidateTest changes which
        /// stream is graded.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one snapshot for each selected run, but ValidateTest only ever
        /// reads index 0, so snapshots from later runs on the same instance are not graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_1_1_2_PTX_AUT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        /// <summary>
        /// Execuetes the Testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRes = false;
            // Start_Service runs before the selection check and Stop_Service runs on both paths,
            // so an unselected case still opens and closes the service without capturing anything.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The steps run strictly in this order: select the coil, start the authentication
                // section, place the PTx on the Float coil, pause 500, raise the margin on the
                // BSense coil, then wait for messages.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.BSenseCoil);

                ObjComm.StartTestCase_V_1_3(3, CoilType.BSenseCoil, SectionID.Authentication, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.PlacePTx, CoilType.Float, true);

                ObjComm.WaitFor(500);

                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.RiseMargin2AllVoltage, CoilType.BSenseCoil, true);

                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());

                // Getupdatedmsgs is read once, only after waitforvalidMsgs returns, so the
                // snapshot holds whatever arrived by then; it is stored with a default subtest
                // value.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(AppFrameWork.ComplianceSubtestEnum), CoilType.BSenseCoil));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            // The outcome is recorded on testCase.TestResultObject during validation, so this flag
            // is never set and stays false.
            return bRes;
        }

        /// <summary>
        /// Validates the Test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRes = false;
            // With a snapshot, certificates are graded against the first one. Without one, a
            // result already at PASS is left alone and any other result becomes Tool_Error with a
            // rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != AppFrameWork.TestResult.PASS)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Tool_Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRes;
        }

        /// <summary>
        /// Validates the test
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            QiDataResultsModel.QITestResult Certificate = new QiDataResultsModel.QITestResult("Verify Certificate Chain 1", 2);
            QiDataResultsModel.QITestResult Root = new QiDataResultsModel.QITestResult("Verify Root Certificate Hash", 2);
            QiDataResultsModel.QITestResult ManufacturerCertificate = new QiDataResultsModel.QITestResult("Verify Manufacturer Certificate 1", 3);
            QiDataResultsModel.QITestResult ProductUnitCertificate = new QiDataResultsModel.QITestResult("Verify Product Unit Certificate 1", 4);
            try
            {

                var AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                int total_Certificates = 0;
                // FindAll keeps capture order, so "Certificate 1" is the first CERTIFICATE message
                // in the stream.
                var certificates = AuthMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                AssersionMsg GenAuthStatus = new AssersionMsg();
                foreach (var item in certificates)
                {
                    // The counter advances before the limit check. On a third message it reaches 3
                    // and the loop breaks before that result is added, so at most two results,
                    // with IDs 1 and 2, are reported.
                    total_Certificates++;
                    var CertificateTest = new QiDataResultsModel.QITestResult(string.Format("Verify Certificate {0}", total_Certificates), total_Certificates);
                    if (total_Certificates > 2)
                    {
                        break;
                    }
                    if (item != null)
                    {
                        // If the ManufacturerCACert or ProductUnitCACert element is missing, a
                        // freshly constructed certificate object with no fields loaded is still
                        // handed to the field validation below.
                        var manufacturerCert_msg = ObjComm.objhelper.GetQIdecodedElement(item.msgElements, MsgDecodedEnum.ManufacturerCACert);
                        ElteNor.ManufacturerCACert manufacturerCert_tpr = new ElteNor.ManufacturerCACert();
                        if (manufacturerCert_msg != null)
                            manufacturerCert_tpr.UpdateCertificateFields(manufacturerCert_msg.PayloadBytes, null);
                        var productUnitCert_msg = ObjComm.objhelper.GetQIdecodedElement(item.msgElements, MsgDecodedEnum.ProductUnitCACert);
                        ElteNor.ProductCACert productUnitCert_tpr = new ElteNor.ProductCACert();
                        if (productUnitCert_msg != null)
                            productUnitCert_tpr.UpdateCertificateFields(productUnitCert_msg.PayloadBytes, null);

                        // The field check records its verdict on CertificateTest; a FAILURE status
                        // found for this certificate below overrides that verdict with FAIL.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(CertificateTest, manufacturerCert_tpr, productUnitCert_tpr,null);
                        // Each pass looks for the first GEN_AUTH_STATUS that starts after the
                        // previous match, which pairs the n-th certificate with the n-th status.
                        // If no later status exists, the certificate is graded on its fields alone
                        // and the previous match is kept.
                        var nextGenAuthStatus = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.FWAUTH_GEN_AUTH_STATUS && x.dStartTime > GenAuthStatus.dStartTime);
                        if (nextGenAuthStatus != null)
                            GenAuthStatus = nextGenAuthStatus;
                        // The null test stops a stale match from failing a later certificate. When
                        // no newer status exists, GenAuthStatus still holds the previous
                        // certificate's status, which could be FAILURE.
                        if(nextGenAuthStatus != null && GenAuthStatus.AuthStat == Auth_Status.FAILURE)
                        {
                            CertificateTest.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                            CertificateTest.UpdateTestDesc(string.Format("Failed to validate manufacturer certificate against WPC production root CA certificate"));
                            CertificateTest.UpdateTestDesc(string.Format("Failed to validate leaf certificate against manufacturer certificate"));
                        }
                    }
                    else
                    {
                        CertificateTest.UpdateTestResult(AppFrameWork.TestResult.Review);
                        CertificateTest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", total_Certificates));
                    }
                    // Only a result still reading INCONCLUSIVE is promoted to PASS; a FAIL or
                    // Review set above is kept as it is.
                    if (CertificateTest.TestResult == AppFrameWork.TestResult.INCONCLUSIVE)
                    {
                        CertificateTest.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        CertificateTest.UpdateTestDesc(string.Format("Validated manufacturer certificate against WPC production root CA certificate"));
                        CertificateTest.UpdateTestDesc(string.Format("Validated leaf certificate against manufacturer certificate"));
                    }
                    // This line is reached for null entries too, so a missing certificate is
                    // reported as Review rather than skipped.
                    qITest.AddTest(CertificateTest, true);
                }
                    
            }
            catch (Exception Ex)
            {
                // An exception stops grading. Results already added to qITest stay in place, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + Ex);
            }
            return bRes;
        }
        /// <summary>
        /// Adds Status Message
        /// </summary>
        /// <returns></returns>
        public QiDataModelTPR.StatusMessage AddStatusMsgs()
        {
            // The list is left empty, so waitforvalidMsgs receives a QIReceived-mode status
            // message with no elements.
            List<StatusMessageElement> StatusMsg = new List<StatusMessageElement>();
            return new QiDataModelTPR.StatusMessage(StatusMsg, TesterMode.QIReceived);
        }

        /// <summary>
        /// Reads the raw bytes of one certificate from the queue
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="CertRawdata"></param>
        /// <returns></returns>
        private List<byte> GetCertificateRawData(QiDataResultsModel.QITestResult qITest, Queue<byte> CertRawdata)
        {
            // Takes one length-prefixed certificate from the front of the queue and records on
            // qITest whether its first two bytes form an accepted header. With three or fewer
            // bytes queued, it returns an empty list and leaves qITest untouched. After 0x30 or
            // 0x31, a second byte of 0x82 means a two-byte big-endian length follows, and 0x81
            // means a one-byte length follows. Example: 0x30 0x82 0x01 0x2C gives a length of 300,
            // so up to 300 more bytes are taken, 304 bytes in all.
            List<byte> bytes = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                var first = CertRawdata.Dequeue();
                bytes.Add((byte)first);
                var Sec = CertRawdata.Dequeue();
                bytes.Add((byte)Sec);
                bool Correct = false;
                if (first == 0x30 || first == 0x31)
                {
                    if (Sec == 0x82)
                    {
                        Correct = true;
                        var l1 = CertRawdata.Dequeue();
                        var l2 = CertRawdata.Dequeue();
                        bytes.Add(l1);
                        bytes.Add(l2);
                        // Shift binds tighter than |, so this evaluates as (l1 << 8) | l2: for
                        // 0x01 and 0x2C that is 256 | 44 = 300.
                        int dequelength = l1 << 8 | l2;
                        bytes.AddRange(DequeCertainBytes(CertRawdata, dequelength));
                    }
                    else if (Sec == 0x81)
                    {
                        Correct = true;
                        var l1 = CertRawdata.Dequeue();
                        bytes.Add(l1);
                        bytes.AddRange(DequeCertainBytes(CertRawdata, l1));
                    }
                    // Correct is false here only when the second byte is neither 0x82 nor 0x81;
                    // both header bytes have already been dequeued either way.
                    if (Correct == false)
                    {
                        qITest.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + first.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + Sec.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(AppFrameWork.TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return bytes;
        }
        /// <summary>
        /// Method for Deque
        /// </summary>
        /// <param name="QueRawdata"></param>
        /// <param name="totalDequebytes"></param>
        /// <returns></returns>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            // All or nothing: when fewer than totalDequebytes remain, nothing is dequeued and an
            // empty list is returned, so the caller's list then holds only the header bytes. A
            // count of zero also yields an empty list.
            List<byte> bytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    bytes.Add(QueRawdata.Dequeue());
                }
            }
            return bytes;
        }


    }


}

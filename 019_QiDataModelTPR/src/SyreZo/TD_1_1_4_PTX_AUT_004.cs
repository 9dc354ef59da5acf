/*
 * Checks the certificates the power transmitter returns during authentication against expected
 * signature, public key and version fields. ExecuteTestcase starts the case on the primary coil,
 * waits for application mode and authentication, then stores the captured messages as a helper.
 * ValidateTest() hands the first helper to the overload. The overload takes the first two RESPONSE
 * messages from the stream's authentication list and builds manufacturer and product certificate
 * objects from their payloads. It lets the shared helper validate three fields and adds one step
 * per certificate. The private byte-queue routines read a certificate header and body from a
 * queue.
 */
using AppFrameWork;               
using TelroTraTPR;      
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.SyreZo
{
    /// <summary>
    /// Along with the usual test case members, it holds two private byte-queue helpers that parse a
    /// certificate header and copy its body bytes.
    /// </summary>
    public class TD_1_1_4_PTX_AUT_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private QiDataResultsModel.TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;


        #region Public Props

        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }


        #endregion

        #region Public methods

        public TD_1_1_4_PTX_AUT_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool r = false;
            // The service is opened before the selection check and closed at the end in every
            // case.
            ObjComm.Start_Service(testCase.TestId.ToString());
            #region TD_1_1_4_PTX_AUT_004            
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.PrimaryCoil);
                // Starts under a case ID that groups several timing items, using the primary coil
                // selected just before.
                ObjComm.StartTestCase_V_1_3((int)TPRTestCaseIDs.TD_1_1_4_PTX_AUT_TIM_004_AUT_TIM_011_AUT_TIM_017, CoilType.PrimaryCoil);

                ObjComm.Pol_UserInteractions(TestAction.WaitforPowerTxInApplicationMode, CoilType.ReferenceCoil);

                ObjComm.WaitFor(500);

                //delay to intiate the authentication of and ACTIVE COMPONENT                
                ObjComm.Pol_UserInteractions(TestAction.Wait_in_PTU_Authentication, CoilType.PrimaryCoil);

                // Captures until the wait criteria are met, then wraps the result as the helper
                // read by ValidateTest().
                ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PowerTransmitter, CoilType.PrimaryCoil));
            }
            #endregion

            ObjComm.Stop_Service(testCase.TestId.ToString());
            return r;
        }

        public bool ValidateTest()
        {
            bool r = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is used; afterwards the overall result is re-applied.
                r = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                // Without a capture, any non-PASS result becomes INCONCLUSIVE with a rerun hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return r;
        }

        /// <summary>
        /// One step named "Verify Certificate n" is added for each examined RESPONSE message. The
        /// result of each step is set by validateAuthenticationCertificateFields and then adjusted
        /// below.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool r = false;
            QiDataResultsModel.QITestResult stepResultA = new QiDataResultsModel.QITestResult("Verify Product Unit Certificate", 1);
            QiDataResultsModel.QITestResult stepResultB = new QiDataResultsModel.QITestResult("Verify Leaf Certificate Signature", 2);
            QiDataResultsModel.QITestResult stepResultC = new QiDataResultsModel.QITestResult("Verify Leaf Certificate ECC Public Key", 3);
            QiDataResultsModel.QITestResult stepResultD = new QiDataResultsModel.QITestResult("Verify Leaf Certificate Version", 4);

            try
            {
                int count = 0;
                var _QiAuthMsg = m_ObjComm.m_StrmSrv.AuthMsgList;
                // All RESPONSE messages are collected in list order; none may exist, in which case
                // no step is added.
                var CertMsgs = _QiAuthMsg.FindAll(x => x.AuthMsgType == AuthenticationMsgType._0x002__RESPONSE);
                foreach (AuthMsg Msg in CertMsgs)
                {
                    // count is increased before the limit check. The third message gets count 3,
                    // builds a step and then breaks, so at most two steps are ever added.
                    count++;
                    QiDataResultsModel.QITestResult stepResult = new QiDataResultsModel.QITestResult($"Verify Certificate {count}", count);
                    if (count > 2)
                        break;
                    if (Msg != null)
                    {
                        var QICE = m_ObjComm.objhelper.GetQIdecodedElement(Msg.msgElements, MsgDecodedEnum.Authentication_MANFAUTER_CERT);
                        // The certificate object is created even when the element is missing, so
                        // the validator then receives an unfilled certificate.
                        ElteNor.ManufacturerCACert ManufactCert = new ElteNor.ManufacturerCACert();
                        if (QICE != null)
                            ManufactCert.UpdateCertificateFields(QICE.PayloadBytes);

                        var QICE1 = m_ObjComm.objhelper.GetQIdecodedElement(Msg.msgElements, MsgDecodedEnum.Authentication_PRODUCT_CERT);
                        ProductCACert ProdCert = new ProductCACert();
                        if (QICE1 != null)
                            ProdCert.UpdateCertificateFields(QICE1.PayloadBytes);

                        // Public key algorithm, signature value and version are the three fields
                        // compared for each certificate.
                        var Eles = new List<MsgDecodedEnum>() { MsgDecodedEnum.PubKey_AlgorithmIdentifier_RawData, MsgDecodedEnum.SignatureValue_RawData, MsgDecodedEnum.Version_RawData };
                        // The helper writes its verdict and descriptions into stepResult, which
                        // decides the handling below.
                        m_ObjComm.objhelper.validateAuthenticationCertificateFields(stepResult, ManufactCert, ProdCert, Eles);
                    }
                    else
                    {
                        stepResult.UpdateTestResult(TestResult.NOT_EXECUTED);
                        stepResult.UpdateTestDesc($"Tester unable to find Certificate {count}");
                    }
                    // A result left at CompliantResultsNotVerified is turned into PASS and given
                    // three descriptions, one per checked field; FAIL and other results are kept.
                    if (stepResult.TestResult == TestResult.CompliantResultsNotVerified)
                    {
                        stepResult.UpdateTestResult(TestResult.PASS);
                        stepResult.UpdateTestDesc("Leaf Certificates Signature is ECDSA-SHA256");
                        stepResult.UpdateTestDesc("Leaf Certificates ECC public key specified with NISTp256");
                        stepResult.UpdateTestDesc("Leaf Certificates specifier for X.509version 3 certificate");
                    }
                    // Each examined message adds its step here, whatever the outcome.
                    qITest.AddTest(stepResult, true);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the case name; steps already added stay.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return r;
        }
        /// <summary>
        /// The empty status list with 1 is passed to the capture wait in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>()
                {
                };
            return new StatusMessage(statusMessageElements, 1);
        }

        #endregion


        #region Privatemethod
        /// <summary>
        /// Reads a certificate from the queue. The first byte must be 0x30 or 0x31 and the second
        /// gives the length form: 0x82 means two length bytes follow, and 0x81 means one. The
        /// header and body bytes are returned in order, and the verdict is written to qITest.
        /// </summary>
        List<byte> GetCertificateRawData(QiDataResultsModel.QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> RawBytes = new List<byte>();
            // With two or fewer bytes queued, the method returns an empty list and leaves qITest
            // unchanged.
            if (CertRawdata.Count > 2)
            {
                int b0 = CertRawdata.Dequeue();
                RawBytes.Add((byte)b0);
                int b1 = CertRawdata.Dequeue();
                RawBytes.Add((byte)b1);

                bool PassResult = false;
                // Any other first byte fails immediately, after only the first two bytes have been
                // consumed.
                if (b0 == 0x30 || b0 == 0x31)
                {
                    if (b1 == 0x82)
                    {
                        PassResult = true;
                        byte byte1, byte0;
                        byte1 = CertRawdata.Dequeue();
                        byte0 = CertRawdata.Dequeue();
                        RawBytes.Add(byte1);
                        RawBytes.Add(byte0);
                        // Big-endian length. For example, length bytes 0x01 0x2C give 300 body
                        // bytes to copy.
                        int bodylen = byte1 << 8 | byte0;
                        RawBytes.AddRange(DequeCertainBytes(CertRawdata, bodylen));
                    }
                    else if (b1 == 0x81)
                    {
                        PassResult = true;
                        byte byte0;
                        byte0 = CertRawdata.Dequeue();
                        RawBytes.Add(byte0);
                        // The single length byte is the body size. For example, 0x7F copies 127
                        // bytes.
                        RawBytes.AddRange(DequeCertainBytes(CertRawdata, byte0));
                    }
                    // PassResult stays false only when the first byte is valid but the second is
                    // neither 0x82 nor 0x81.
                    if (!PassResult)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        // Bytes are shown as two-digit upper-case hex, so 0x31 and 0x82 appear as
                        // "0x31, 0x82".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + b0.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + b1.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return RawBytes;
        }

        /// <summary>
        /// Copies the requested number of bytes, all or nothing. If fewer bytes are queued than
        /// asked for, it returns an empty list and the queue is left untouched, so the returned
        /// body may be shorter than the stated length.
        /// </summary>
        List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            var decodedbytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    decodedbytes.Add(QueRawdata.Dequeue());
                }
            }
            return decodedbytes;
        }
        #endregion
    }
}

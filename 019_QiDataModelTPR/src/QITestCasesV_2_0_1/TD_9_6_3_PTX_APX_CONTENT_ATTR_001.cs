/*
 * Runs an authentication certificate-content test on a power transmitter and checks the signature,
 * ECC public key and version fields of up to two leaf certificates. ExecuteTestcase first confirms
 * authentication support, from configuration or by asking the operator. It then drives the tester
 * through a ping on either the MPP path or the default coil path, waits for messages and stores
 * one captured message set in qIvalidationhelpers. ValidateTest has to run after that, because an
 * empty list makes it report INCOMPLETE; the certificates themselves come from the shared stream
 * service's authentication message list. Outcomes go into the test result objects, and the boolean
 * returns stay false. GetCertificateRawData and DequeCertainBytes split one length-prefixed
 * certificate off the front of a byte queue.
 */
namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    using AppFrameWork;
    using TelbeTix;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;
    public class TD_9_6_3_PTX_APX_CONTENT_ATTR_001 : iTestCase 
    {
        #region Multipart Variables
        /// <summary>
        /// Set by the constructor from GetTesterCommCfgObject(bReset: false). Every tester action
        /// and the authentication message list read during validation go through this object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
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
        /// Gets one captured message set each time ExecuteTestcase runs a selected test.
        /// ValidateTest checks whether the list is empty and only ever passes element 0 on.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        #endregion

    #region Constructor
    public TD_9_6_3_PTX_APX_CONTENT_ATTR_001()
    {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(bReset: false);           
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Test Case Execution        

        /// <summary>
        /// Returns false on every path. A verdict is written here only when authentication is
        /// unsupported; otherwise ValidateTest sets it later.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            bool bAuthsupport = QIHelper.qIConfiguration.pRx_authSupport;
            // A false configuration flag is not final: if the operator answers Yes, the test still
            // runs.
            if (!bAuthsupport)
            {
                var ret = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (ret == DialogResult.Yes)
                    bAuthsupport = true;
            }
            if (bAuthsupport)
            {
                // Start_Service and Stop_Service are paired by the same test id string.
                // Stop_Service runs even when the test is not selected, so the service never stays
                // started.
                ObjComm.Start_Service(this.testCase.TestId.ToString());
                // When the test is not selected, nothing is captured, the helper list stays empty,
                // and ValidateTest reports INCOMPLETE unless the result is already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coil = CoilType.M1;
                        ObjComm.startTestCase_MPP(7, coil, MPP_TestCase_Phase.PTU);
                        // Caching is switched on before collection and ping, and switched off only
                        // after Getupdatedmsgs has taken the snapshot. The snapshot therefore
                        // covers this window.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.ENABLE_COLLECT, CoilType.Charging);
                        ObjComm.Pol_UserInteractions(TestAction.PERFORM_PING, coil);
                        // Waits with the ten-minute delay from QITimingParameters. AddStatusMsgs
                        // supplies an empty status message with count 1.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.HPP, coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        // The non-MPP path selects coil ThreeA before starting, and the same coil
                        // is later pinged and recorded with the snapshot.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.ThreeA, false);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.ThreeA, SectionID.HPP19, false, true, null, false, -1, true, 0, false, false, -1);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.ENABLE_COLLECT, CoilType.Charging);
                        // Added wait to allow the test case to proceed.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.PERFORM_PING, CoilType.ThreeA);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.HPP, CoilType.ThreeA));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(this.testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // A transmitter without authentication fails outright. ValidateTest keeps this
                // FAIL because its else branch never overwrites FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return retVal;
        }

        #endregion

        #region Validation
        /// <summary>
        /// Validate the test case.
        /// </summary>
        /// <returns>true, if test case pass</returns>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured set is passed on. The overload reads certificates from
                // the stream service's AuthMsgList, so its pass or fail shows up in
                // TestResultObject rather than in bRetVal.
                bRetVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps an earlier FAIL, such as the one set when authentication is unsupported,
                // instead of downgrading it to INCOMPLETE.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRetVal;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            QITestResult PUCtest = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult ActualLeafCertSerialnumber = new QITestResult("Verify Leaf Certificate Signature", 2);
            QITestResult ActualLeafCertEccPublicKey = new QITestResult("Verify Leaf Certificate ECC Public Key", 3);
            QITestResult ActualLeafCertYear = new QITestResult("Verify Leaf Certificate Version", 4);

            try
            {
                int Certcount = 0;
                var authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Keeps only the digital-certificate responses. Their order in AuthMsgList decides
                // which one becomes Certificate 1 and which Certificate 2.
                var certlist = authMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.GET_DIGCERT_RESPONSE);

                // Fewer than two responses marks the parent INCOMPLETE, but the loop still runs,
                // so a single response still gets its own "Verify Certificate 1" subtest.
                if (certlist?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");

                }
                foreach (var item in certlist)
                {
                    Certcount++;
                    var certtest = new QITestResult(string.Format("Verify Certificate {0}", Certcount), Certcount);
                    // Certcount is raised before this check. A third response builds a result and
                    // then breaks without adding it, so at most two subtests are attached.
                    if (Certcount > 2)
                    {
                        break;
                    }
                    if (item != null)
                    {
                        // The product unit certificate is decoded into ManufacturerCACert and the
                        // leaf into ProductCACert. A missing element leaves that object as
                        // constructed, and the field validation sees it that way.
                        var PUCmsg = ObjComm.objhelper.GetQIdecodedElement(item.msgElements, MsgDecodedEnum.PRODUCT_UNIT_CERTIFICATE);
                        var PUC = new ManufacturerCACert();
                        if (PUCmsg != null)
                            PUC.UpdateCertificateFields(PUCmsg.PayloadBytes);

                        var LeafCertmsg = ObjComm.objhelper.GetQIdecodedElement(item.msgElements, MsgDecodedEnum.LEAF_CERTIFICATE);
                        var LeafCert = new ProductCACert();
                        if (LeafCertmsg != null)
                            LeafCert.UpdateCertificateFields(LeafCertmsg.PayloadBytes);

                        // Only the signature, ECC public key and version fields are checked for
                        // this test. The helper writes its verdict into certtest.
                        List<MsgDecodedEnum> Lstcert = new List<MsgDecodedEnum>() { MsgDecodedEnum.signature, MsgDecodedEnum.ECC_PUBLIC_KEY, MsgDecodedEnum.Version };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(certtest, PUC, LeafCert, Lstcert);
                    }
                    else
                    {
                        certtest.UpdateTestResult(TestResult.INCOMPLETE);
                        certtest.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", Certcount));
                    }
                    // A plain PASS is turned into INFORMATIVE_PASS, with one description line for
                    // each checked field.
                    if (certtest.TestResult == TestResult.PASS)
                    {
                        certtest.UpdateTestResult(TestResult.INFORMATIVE_PASS);
                        certtest.UpdateTestDesc("Leaf Certificates Signature is ECDSA-SHA256");
                        certtest.UpdateTestDesc("Leaf Certificates ECC public key specified with NISTp256");
                        certtest.UpdateTestDesc("Leaf Certificates specifier for X.509version 3 certificate");
                    }
                    // Attaches the subtest to the parent result, whether it passed or failed.
                    qITest.AddTest(certtest, true);

                }



            }
            catch (Exception ex)
            {
                // An exception stops the remaining certificates. Whatever was already written to
                // qITest stays as is, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds a status message with no elements and count 1 as the wait condition for
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();
            StatusMessage statusMessage = new StatusMessage(messageElements, 1);
            return (statusMessage);
        }
        #region Private Helper Methods
        
        /// <summary>
        /// Reads a first byte, which must be 0x30 or 0x31, and a length-form byte. It then takes
        /// that many content bytes and returns header plus content in order. Verdicts go into
        /// qITest. A queue of two bytes or fewer returns an empty list and leaves the queue and
        /// qITest untouched.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> RawdataList = new List<byte>();
            if(CertRawdata.Count > 2)
            {
                int byte1 = CertRawdata.Dequeue();
                RawdataList.Add((byte)byte1);
                int byte2 = CertRawdata.Dequeue();
                RawdataList.Add((byte)byte2);

                bool bvalidBytes = false;
                if (byte1 == 0x30 || byte1 == 0x31)
                {
                    // 0x82 means two length bytes follow, most significant first. This branch
                    // needs at least four bytes queued, because Queue.Dequeue throws
                    // InvalidOperationException on an empty queue.
                    if (byte2 == 0x82)
                    {
                        bvalidBytes = true;
                        byte byte3 = CertRawdata.Dequeue();
                        byte byte4 = CertRawdata.Dequeue();

                        RawdataList.Add(byte3);
                        RawdataList.Add(byte4);
                        // Example: byte3 0x01 and byte4 0x2C give (1 << 8) | 44 = 300 content
                        // bytes.
                        int totalBytes = ((byte3 << 8) | byte4);

                        RawdataList.AddRange(DequeCertainBytes(CertRawdata, totalBytes));
                    }
                    else if (byte2 == 0x81)
                    {
                        bvalidBytes = true;
                        byte byte3 = CertRawdata.Dequeue();
                        RawdataList.Add(byte3);                        
                        // 0x81 means a single length byte, so byte3 0x80 asks for 128 content
                        // bytes.
                        RawdataList.AddRange(DequeCertainBytes(CertRawdata, byte3));
                    }
                    if (!bvalidBytes)
                    {
                        // Any other second byte after 0x30 or 0x31 fails. The returned list then
                        // holds only the two bytes already dequeued.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.INFORMATIVE_PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x"+ byte1.ToString("X").PadLeft(2,'0').ToUpper() + ", 0x" + byte2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    // A wrong first byte fails too. Its two dequeued bytes are still returned and
                    // are not put back on the queue.
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }


            }

            return RawdataList;
        }

        /// <summary>
        /// All-or-nothing: if fewer than totalDequebytes remain, it returns an empty list and
        /// dequeues nothing. The header bytes from GetCertificateRawData are then returned without
        /// content.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata ,int totalDequebytes)
        {
            List<byte> RawdataList = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    RawdataList.Add(QueRawdata.Dequeue());
                }
            }
            return RawdataList;
        }
        #endregion
        #endregion
    }
}

/*
 * Captures certificate traffic with the same sequence as TD.9.6.1, then judges each certificate by
 * its decoded manufacturer and product certificates and by the tester firmware's own assertion.
 * For each of at most two GET_CERTIFICATE messages, it parses the Manufacturer_CA and
 * Product_Unit_CA elements and runs the shared field validation. It also looks up the next
 * firmware assertion of packet type _128 that starts after the previously matched one. The
 * certificateChain variable carries that time cursor from one message to the next, so assertions
 * pair with certificates in time order. A subtest that nothing marked stays at PassCriteriaNotMet
 * and is promoted to PASS at the end.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// This class contains Behavior of  TestCase-TD.9.6.2
    /// </summary>
    public class TD_9_6_2_PTX_APX_CONTENT_SIG : iTestCase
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
        /// The constructor creates the validation list so that ValidateTest can check Count without
        /// a null check.
        /// </summary>
        public TD_9_6_2_PTX_APX_CONTENT_SIG()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Uses the same phase, section and coil steps as TD.9.6.1. Only the validation differs,
        /// and the method returns false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retResult = false;

            // When the configuration flag is false, a Yes answer to the prompt enables
            // authentication for this run only.
            bool bSelectedAnsByUser = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult response = DialogResult.None;
            if (bSelectedAnsByUser == false)
            {
                response = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (response == DialogResult.Yes) bSelectedAnsByUser = true;
            }
            if (bSelectedAnsByUser == true)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // AppMode _313 runs the MPP sequence on Primary_A13. Other modes run the
                    // protocol 1.3 section on Primary_A1.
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
                        // Caching stays on only for the capture window and is switched off once
                        // the helper is stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Primary_A4);
                        ObjComm.Pol_UserInteractions(TestAction.Place, ctCoilType);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, this.AddStatusMsgs());
                        // A single helper is stored, which is the one ValidateTest passes on as
                        // index 0.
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
                // This FAIL survives ValidateTest, which only sets Tool_Error on tests that are
                // not already FAIL.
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
                // Passes the verdict left by the detailed validation back through
                // UpdateTestResult.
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
        /// Description of TD.9.6.2 Validations
        /// 1. Capture the Auth Messages from the FW
        /// 2. Validate the auth. Msg 
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Stays false. The per-certificate subtests added to qITest carry the outcome.
            bool retResult = false;
            QITestResult TD_9_6_2_1 = new QITestResult($"Verify Certificate Chain 1", 2);
            QITestResult TD_9_6_2_2 = new QITestResult($"Verify Root Certificate Hash", 2);
            QITestResult TD_9_6_2_3 = new QITestResult($"Verify Manufacturer Certificate 1", 3);
            QITestResult TD_9_6_2_4 = new QITestResult($"Verify Product Unit Certificate 1", 4);
            try
            {
                int lastIndex = 0;

                // Certificates come from the stream server's list, while assertions come from the
                // helper argument.
                List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;

                List<AuthMsg> qICertMsg = AuthMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.GET_CERTIFICATE);
                // A freshly built AssersionMsg serves as the starting time cursor for the
                // assertion search, and each match moves the cursor forward.
                AssersionMsg certificateChain = new AssersionMsg();
                // Fewer than two certificates sets Tool_Error, but the loop still validates any
                // single message that is present.
                if ((qICertMsg?.Count) < 2)
                {
                    qITest.UpdateTestResult(TestResult.Tool_Error);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg qICertificateMsg in qICertMsg)
                {
                    lastIndex++;
                    // Each certificate gets its own subtest numbered by lastIndex. A third message
                    // creates one and then breaks before it is added.
                    QITestResult subtest_9_6_2_1 = new QITestResult($"Verify Certificate {lastIndex}", lastIndex);
                    if (lastIndex > 2) break;
                    if (qICertificateMsg != null)
                    {

                        QIMsgElement ptxManuCert = ObjComm.objhelper.GetQIdecodedElement(qICertificateMsg.msgElements, MsgDecodedEnum.Manufacturer_CA);
                        ManufacturerCACert ptx_ManuCA = new ManufacturerCACert();
                        // A missing decoded element leaves the certificate object unfilled, and it
                        // is validated in that state.
                        if (ptxManuCert != null)
                            ptx_ManuCA.UpdateCertificateFields(ptxManuCert.PayloadBytes);

                        QIMsgElement ptxProdCert = ObjComm.objhelper.GetQIdecodedElement(qICertificateMsg.msgElements, MsgDecodedEnum.Product_Unit_CA);
                        ProductCACert ptx_ProdCA = new ProductCACert();
                        if (ptxProdCert != null)
                            ptx_ProdCA.UpdateCertificateFields(ptxProdCert.PayloadBytes);

                        // The field checks write straight into the per-certificate subtest and may
                        // leave it at PassCriteriaNotMet.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(subtest_9_6_2_1, ptx_ManuCA, ptx_ProdCA);
                        //Get_Certificate assersion msg info
                        AssersionMsg nextChain = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type._128 && x.dStartTime > certificateChain.dStartTime);
                        // The cursor moves only on a match, so the next certificate searches after
                        // the assertion just paired with this one.
                        if (nextChain != null) certificateChain = nextChain;

                        // Only an explicit Fail status overrides the result. A missing assertion
                        // or any other status leaves the field validation verdict as it is.
                        if (nextChain?.AuthStat == Auth_Status.Fail)
                        {
                            subtest_9_6_2_1.UpdateTestResult(TestResult.FAIL);
                            subtest_9_6_2_1.UpdateTestDesc("Failed to validate manufacturer certificate against WPC production root CA certificate");
                            subtest_9_6_2_1.UpdateTestDesc("Failed to validate leaf certificate against manufacturer certificate");
                        }
                    }
                    else
                    {
                        // A null message is reported as a tool problem on that subtest instead of
                        // failing the whole test.
                        subtest_9_6_2_1.UpdateTestResult(TestResult.Tool_Error);
                        subtest_9_6_2_1.UpdateTestDesc(string.Format($"Tester unable to find Certificate {lastIndex}", lastIndex));
                    }
                    // PassCriteriaNotMet here means neither the field checks nor the assertion
                    // marked the subtest, so it is promoted to PASS.
                    if (subtest_9_6_2_1.TestResult == TestResult.PassCriteriaNotMet)
                    {
                        subtest_9_6_2_1.UpdateTestResult(TestResult.PASS);
                        subtest_9_6_2_1.UpdateTestDesc("Validated manufacturer certificate against WPC production root CA certificate");
                        subtest_9_6_2_1.UpdateTestDesc("Validated leaf certificate against manufacturer certificate");
                    }
                    // Every certificate that reaches this point is added, whatever its verdict.
                    qITest.AddTest(subtest_9_6_2_1);
                }

            }
            catch (Exception upex)
            {
                // The exception is only logged. Subtests already added keep their results, and the
                // overall result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogUIMsgs, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + upex);

            }
            return retResult;
        }
        /// <summary>
        /// Supplies an empty element list with the count 1 to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElement = new List<StatusMessageElement>();


            return new StatusMessage(lstStatusMessageElement, 1);

        }

        /// <summary>
        /// Returns the DER header plus content from the queue. A 0x82 form reads two length bytes
        /// and a 0x81 form reads one. Any other second byte is recorded as FAIL, and with two or
        /// fewer bytes left it returns an empty list with qITest unchanged.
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
                if (byte1 == 0x30 || byte1 == 0x31)
                {
                    if (byte2 == 0x82)
                    {
                        isValid = true;
                        byte byte3 = CertRawdata.Dequeue();
                        byte byte4 = CertRawdata.Dequeue();
                        certBytes.Add(byte3);
                        certBytes.Add(byte4);
                        // For example, 0x01, 0x2C gives 300 content bytes, which are taken only if
                        // that many remain.
                        int length = (byte3 << 8) + byte4;
                        certBytes.AddRange(DequeCertainBytes(CertRawdata, length));
                    }
                    else if (byte2 == 0x81)
                    {
                        isValid = true;
                        byte byte3 = CertRawdata.Dequeue();
                        certBytes.Add(byte3);
                        certBytes.AddRange(DequeCertainBytes(CertRawdata, byte3));

                    }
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
        /// Works all-or-nothing: it either takes exactly totalDequebytes bytes or returns an empty
        /// list and leaves the queue as it was.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> byteStreams = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    byteStreams.Add(QueRawdata.Dequeue());
                }
            }
            return byteStreams;
        }
    }
}

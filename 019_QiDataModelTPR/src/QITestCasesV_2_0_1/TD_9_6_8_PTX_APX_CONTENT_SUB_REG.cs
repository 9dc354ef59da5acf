/********************************************************************************************
 * Name of module    : <<QITestcases.dll>> V_2_0_1/ P_Test_Case_232_ValidatePTxProductCertificateRSIDFormat.cs       *
 *                                                                                          *
 * This module supports the validation of:                                                  *
 *   Intermediate CA Certificate and leaf certificate RSID format validation verification   *
 * It supports tests: 9.6.8 PTx Authentication Content-Subject regulations                  *
 ********************************************************************************************/

using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// This Testcase class contains the implementation of interface classes and methods. This class covers the Testcase 9.6.8 PTx Authentication Content-Subject
    /// </summary>
    public class TD_9_6_8_PTX_APX_CONTENT_SUB_REG : iTestCase
    {
        // Interface property to hold the testcase details, which is being used by Qi Tester
        // Implements the setter and getter property to hold the testcase ID, name and other expected parameters
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Shared tester communication object, taken from QI_TesterCommCfg.GetTesterCommCfgObject.
        /// ExecuteTestcase drives the hardware through it, and ValidateTest reads the captured
        /// authentication messages from its stream service.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the capture sets that ExecuteTestcase fills and ValidateTest reads.
        /// ExecuteTestcase must therefore run first; otherwise validation finds the list empty and
        /// reports a tool error.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        //Get the Singleton object instances for Host config and PowerStage objects
        /// <summary>
        /// Constructor of a class
        /// </summary> 
        public TD_9_6_8_PTX_APX_CONTENT_SUB_REG()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, so ValidateTest can tell from its count whether any capture took
            // place.
            _qivalidation = new List<QIvalidationhelper>();
        }

        //Interface property to hold the PowerStage Comm Configuration object
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        // interface property to hold the validation helper object       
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
        /// <summary>
        /// Executes the testcase and stores the result inside testcase
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Authentication support is read from the configuration first. The operator is asked
            // only when that value is false, and a Yes answer enables the test for this run.
            bool authSupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult Open;
            if (!authSupport)
            {
                Open = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (Open == DialogResult.Yes)
                    authSupport = true;
            }
            // If neither the configuration nor the operator confirms authentication, nothing is
            // sent to the tester and the else branch below marks the test FAIL.
            if (authSupport)
            {

                // Start_Service and Stop_Service bracket the run with the same test ID.
                // Stop_Service runs even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                //Do the following actions when testcase is selected for execution
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    //Information: Device Should Success the Authentication.
                    //check for the Coils supported by the pmu Powerstage processing of the MPP is available or not,
                    //if it is available then it should go with the MPP section else APX section is selected based on the Section ID
                    if (FWAppObj.FWHost.AppMode == AppModule.APX_TestbedMode)
                    {
                        // The testbed branch transfers energy on the Coil2_Mini coil. The other
                        // branch uses Coil3_Custom.
                        CoilType coilType = CoilType.Coil2_Mini;
                        //In MPP profile1 test start pmc
                        ObjComm.startTestCase_MPP((int)ObjComm.Pmc_Test_Cases.n7, coilType, MPP_TestCase_Phase.PHASE_N_14, true, true, null, 0, 0, false, true, -1);

                        // Caching is on only for the capture window. It is switched off after the
                        // captured messages are stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Power is allowed on Coil1_MPP before energy transfer starts on the coil
                        // chosen for this branch.
                        ObjComm.Pol_UserInteractions(TestAction.SendAllowPower, CoilType.Coil1_MPP);
                        ObjComm.Pol_UserInteractions(TestAction.StartEnergyTransfer, coilType);
                        // Waits for the expected message updates, bounded by the ten-minute timing
                        // parameter. The status message passed in comes from AddStatusMsgs and has
                        // no elements.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The captured messages become a validation helper. ValidateTest reads
                        // only the helper at index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRIMARY, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        // Outside the testbed mode, the custom coil is selected before the APX
                        // test start so that the test starts on that coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil3_Custom);
                        //In APX test start pmc
                        ObjComm.StartTestCase_V_1_3((int)ObjComm.Pmc_Test_Cases.n3, CoilType.Coil3_Custom, SectionID.TestStartAPX);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.SendAllowPower, CoilType.Coil1_MPP);
                        // Short pause between allowing power and starting energy transfer.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.StartEnergyTransfer, CoilType.Coil3_Custom);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRIMARY, CoilType.Coil3_Custom));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                // The FAIL set here is kept by ValidateTest, which reports a tool error only when
                // the result is not already FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // The return value stays false; the outcome is carried in TestResultObject.
            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // The detailed checks run only if ExecuteTestcase stored at least one capture.
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the detailed checks left on the test result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if ((int)testCase.TestResultObject.TestResult != (int)TestResult.FAIL)
            {
                // A missing capture becomes a tool error, unless an earlier step already set FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }
        /// <summary>
        /// This function is used to validate the received message
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                /*
                 * 1.	Verify the PTMC present in the Leaf Issuer field of the leaf certificates is Vendor ID (VID) assigned to 
                 * PTx manufacturer in the WPC Qi and PTx release form.
                 * 2.	Verify the Qi-ID present leaf certificate is same as that present in the signed release form.
                 */

                int nCertCount = 0;

                // Certificates come from every authentication message the stream service recorded,
                // not from the helper passed in. The helper is used only to look up the BASIC_ID
                // response.
                List<AuthMsg> authReceived = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> CertAuthMsgList = authReceived.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                // With fewer than two certificates the parent result is marked Tool_Error. Any
                // certificate that did arrive is still checked below.
                if (CertAuthMsgList?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Tool_Error);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");

                }
                foreach (AuthMsg certMsg in CertAuthMsgList)
                {
                    nCertCount++;
                    // Each certificate gets three sub-results: PTMC, Qi-ID and format check. All
                    // three are added to the parent at the end of the iteration.
                    QITestResult qITestPMTC = new QITestResult(string.Format("Verify PTMC of Leaf {0}", nCertCount), 1);
                    QITestResult qITestQi_ID = new QITestResult(string.Format("Verify Qi-ID of Leaf {0}", nCertCount), 2);
                    QITestResult qICertificateFormatCheck = new QITestResult(string.Format("Verify Certificate {0}", nCertCount), nCertCount);

                    // Only the first two certificates are checked. A third ends the loop before
                    // any of its sub-results are added.
                    if (nCertCount > 2)
                        break;

                    if (certMsg != null)
                    {
                        // The leaf DER bytes fill ManufacturerCACert and the second intermediate
                        // DER bytes fill ProductCACert. An absent element leaves that object
                        // without parsed fields.
                        QIMsgElement manuElement = ObjComm.objhelper.GetQIdecodedElement(certMsg.msgElements, MsgDecodedEnum.CERT_LEAF_DER);
                        ManufacturerCACert manuObj = new ManufacturerCACert();
                        if (manuElement != null)
                            manuObj.UpdateCertificateFields(manuElement.PayloadBytes);

                        QIMsgElement productElement = ObjComm.objhelper.GetQIdecodedElement(certMsg.msgElements, MsgDecodedEnum.CERT_INTERMEDIATE_2_DER);
                        ProductCACert prodObj = new ProductCACert();
                        if (productElement != null)
                            prodObj.UpdateCertificateFields(productElement.PayloadBytes);

                        // Only AUTH_QI_ID is handed to the shared field validator, which records
                        // its outcome in qICertificateFormatCheck.
                        List<MsgDecodedEnum> enumList = new List<MsgDecodedEnum> { MsgDecodedEnum.AUTH_QI_ID };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(qICertificateFormatCheck, manuObj, prodObj, enumList);
                        //Validate the Field One by One                
                        CertificateFieldElement prodcertElement = prodObj.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.ISSUER_ORGANIZATION_NAME);
                        // The leaf PTMC is taken from the issuer organization name field of
                        // ProductCACert.
                        List<byte> PTMCCertData = new List<byte>();

                        // The field must hold more than four bytes. Only the first four are kept
                        // and read as UTF-8, which gives a four-character PTMC string.
                        if (prodcertElement?.Value.Count > 4)
                        {
                            PTMCCertData.AddRange(prodcertElement.Value);
                            // For a seven-byte value, RemoveRange(4, 3) drops bytes 4 to 6 and
                            // leaves bytes 0 to 3.
                            PTMCCertData.RemoveRange(4, (PTMCCertData.Count - 4));

                            string leafPTMC = System.Text.Encoding.UTF8.GetString(PTMCCertData.ToArray());
                            string pTMCintestcase = "";
                            // The expected PTMC comes first from the captured BASIC_ID response.
                            // If that is absent, it comes from the Get Capabilities values, but
                            // only when those were updated.
                            QIMsg QIdata = ObjComm.objhelper.GetExpectedQIMessage(qIvalidationhelper.qIMsgs, MsgType.Get_Request | MsgType.BASIC_ID, MsgDecodedEnum.Protocol_Version, -1);

                            if(QIdata != null)
                            {
                                // These two raw bytes are written as four hexadecimal characters,
                                // the same form as the four-character leafPTMC.
                                byte[] PTMC = { QIdata.PktByteList[2], QIdata.PktByteList[3] };
                                // Each byte becomes two uppercase hex digits with zero padding.
                                // For example, bytes 0x00 and 0x4A give "004A".
                                pTMCintestcase = PTMC[0].ToString("X2") + PTMC[1].ToString("X2");
                            }
                            else if (QIHelper.IsGetCapsValUpdated)
                            {
                                // The configured manufacturer code has its first two characters
                                // dropped before the comparison.
                                if (QIHelper.objgetCap.manufacturerCode != "")
                                    pTMCintestcase = QIHelper.objgetCap.manufacturerCode.Remove(0, 2);
                                else
                                {
                                    qITestPMTC.UpdateTestResult(TestResult.Tool_Error);
                                    qITestPMTC.UpdateTestDesc("PTMC field is empty in SDF, Verify and Rerun testcase");
                                }
                            }

                            // If neither source gave a value, pTMCintestcase stays empty and
                            // cannot equal the four-character leaf PTMC, so this branch records
                            // FAIL. The comparison also runs after the empty-code Tool_Error
                            // above.
                            if (pTMCintestcase == leafPTMC)
                            {
                                qITestPMTC.UpdateTestResult(TestResult.Review);
                                qITestPMTC.UpdateTestDesc("PTMC value from Leaf Issuer field matches with PTx's PTMC");
                            }
                            else
                            {
                                qITestPMTC.UpdateTestResult(TestResult.FAIL);
                                qITestPMTC.UpdateTestDesc("PTMC value from Leaf Issuer field doesn't match with PTx's PTMC");
                            }
                        }
                        else
                        {
                            qITestPMTC.UpdateTestResult(TestResult.Tool_Error);
                            qITestPMTC.UpdateTestDesc("PTMC value from Leaf Issuer field is improper");
                        }

                        // The Qi-ID is read from the AUTH_QI_ID field of ProductCACert. If Find
                        // returns null, reading Value throws. The outer catch then logs it, and no
                        // further certificates are processed.
                        CertificateFieldElement prodCertElement = prodObj.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.AUTH_QI_ID);
                        
                        List<byte> QIIDCertData = new List<byte>();
                        string QIIDCert = "";
                        QIIDCertData.AddRange(prodCertElement.Value);
                        QIIDCert = System.Text.Encoding.UTF8.GetString(QIIDCertData.ToArray());
                        string decodedLeafQiId = "";
                        try
                        {
                            char[] trimchar = { '0' };
                            // At most the first six characters are kept, and then leading zeros
                            // are trimmed. For example, "0001234567" becomes "000123", then "123".
                            if (QIIDCert.Length > 6)
                            {
                                decodedLeafQiId = QIIDCert.Remove(6, (QIIDCert.Length - 6));
                                decodedLeafQiId  = decodedLeafQiId.TrimStart(trimchar);
                            }
                            else
                            {
                                decodedLeafQiId = QIIDCert.TrimStart(trimchar);
                            }
                        }
                        catch(Exception e)
                        {
                            // If trimming throws, the untrimmed certificate string is compared
                            // instead.
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogMsgBox, testCase.TestCaseEnum.ToString() + "QIID - Error" + e);
                            decodedLeafQiId = QIIDCert;
                        }
                        // This is exact string equality. The configured Qi-ID must be written
                        // without leading zeros to match the trimmed value.
                        if (decodedLeafQiId == QIHelper.qIConfiguration.qiID)
                        {
                            qITestQi_ID.UpdateTestResult(TestResult.Review);
                            qITestQi_ID.UpdateTestDesc("Qi-ID value from Leaf SubjectDN field (" + QIIDCert + ") matches with Qi-ID in SDF (" + QIHelper.qIConfiguration.qiID + ")");
                        }
                        else
                        {
                            qITestQi_ID.UpdateTestResult(TestResult.FAIL);
                            qITestQi_ID.UpdateTestDesc("Qi-ID value from Leaf SubjectDN field (" + QIIDCert + ") doesn't matches with Qi-ID in SDF (" + QIHelper.qIConfiguration.qiID + ")");
                        }
                    }
                    else
                    {
                        qICertificateFormatCheck.UpdateTestResult(TestResult.Tool_Error);
                        qICertificateFormatCheck.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", nCertCount));
                    }
                    // A PASS from the field validator is turned into Review, with a note for the
                    // operator to confirm manually.
                    if (qICertificateFormatCheck.TestResult == TestResult.PASS)
                    {
                        qICertificateFormatCheck.UpdateTestResult(TestResult.Review);
                        qICertificateFormatCheck.UpdateTestDesc("PTMC and QI-ID are present in WPC Qi product registration form.");
                    }
                    // The sub-results are added in this order on every checked iteration. When the
                    // certificate entry is null, the PTMC and Qi-ID results are added in their
                    // initial state.
                    qITest.AddTest(qICertificateFormatCheck, true);
                    qITest.AddTest(qITestPMTC, true);
                    qITest.AddTest(qITestQi_ID, true);

                }


            }
            catch (Exception e)
            {
                // The exception is only logged. Sub-results added before it stay on the parent.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogMsgBox, testCase.TestCaseEnum +" --> ValidateTest()" + e);
            }
            return ret;
        }

        /// <summary>
        /// Add status messages that will be sent to Power Mgmt Controller
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds an empty element list, so the status message passed to waitforvalidMsgs has
            // no elements.
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessage statusMsgs = new StatusMessage(lstStatusMsgs);
            return statusMsgs;
        }

        /// <summary>
        /// Reads one DER item from the front of the queue and returns its header plus its content
        /// bytes. The tag must be 0x30 (SEQUENCE) or 0x31 (SET). A length byte of 0x81 means one
        /// length byte follows; 0x82 means two, in big-endian order.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certData = new List<byte>();
            // Needs more than two queued bytes before it reads a header; otherwise it returns an
            // empty list and leaves the queue untouched.
            if (CertRawdata.Count > 2)
            {
                int len1 = CertRawdata.Dequeue();
                certData.Add((byte)len1);
                int len2 = CertRawdata.Dequeue();
                certData.Add((byte)len2);
                bool isDequed = false;
                if (len1 == 0x30 || len1 == 0x31)
                {
                    if (len2 == 0x82)
                    {
                        isDequed = true;
                        byte byte3 = CertRawdata.Dequeue();
                        byte byte4 = CertRawdata.Dequeue();
                        certData.Add(byte3);
                        certData.Add(byte4);
                        // Example: 30 82 01 F4 gives (0x01 << 8) | 0xF4 = 500 content bytes.
                        int totalDequebytes = (byte3 << 8) | byte4;
                        certData.AddRange(DequeCertainBytes(CertRawdata, totalDequebytes));
                    }
                    else if (len2 == 0x81)
                    {
                        isDequed = true;
                        byte byte3 = CertRawdata.Dequeue();
                        certData.Add(byte3);
                        // Example: 30 81 7F gives 127 content bytes.
                        certData.AddRange(DequeCertainBytes(CertRawdata, byte3));
                    }
                    // Any other length form marks FAIL. The two header bytes have already been
                    // taken from the queue at this point.
                    if (!isDequed)
                    {
                        //1.The first two bytes of the certificate message field contains 30 82 or 31 82 
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        //1.The first two bytes of the certificate message field contains 30 82 or 31 82 
                        qITest.UpdateTestResult(TestResult.Review);
                        // Shows each header byte as two uppercase hex digits, for example "0x30,
                        // 0x82".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + len1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + len2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    //1.The first two bytes of the certificate message field contains 30 82 or 31 82 
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return certData;
        }

        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> DequedBytes = new List<byte>();
            // Bytes are taken only if the queue holds at least the requested count. Otherwise it
            // returns an empty list and leaves the queue unchanged. For example, with 10 bytes
            // queued and 12 requested, the result is empty.
            if (!(QueRawdata.Count < totalDequebytes))
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    DequedBytes.Add(QueRawdata.Dequeue());
                }
            }
            return DequedBytes;
        }
    }
}

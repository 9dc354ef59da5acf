/********************************************************************************************
 * Name of module    : <<QITestcases.dll>> P_Test_Case_231_ValidatePTxLeafCertificateRSID.cs*
 *                                                                                          *
 * This module supports the validation of:                                                  *
 *  1.Verify the RSID contained in the first certificate received from the PTx.             *
 *  2.Verify the RSID contained in the second certificate received from the PTx.            *
 * It supports tests: 9.6.7 PTx Authentication Content-RSID                                 *
 ********************************************************************************************/

using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    /// <summary>
    /// This Testcase base class contains implementation of interface methods that are need for each individual testcases
    /// It inherits the iTestcase interface. During test execution, each test cases class objects are queued and executed automatically by Qi Tester
    /// </summary>
    public class TD_9_6_7_PTX_APX_CONTENT_RSID : iTestCase
    {
        // Interface property to hold the testcase details, which is being used by Qi Tester
        // Implements the setter and getter property to hold the testcase ID, name and other expected parameters
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        //Get the Singleton object instances for Host config and PowerStage objects
        /// <summary>
        /// Constructor of a class
        /// </summary> 
        public TD_9_6_7_PTX_APX_CONTENT_RSID()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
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
            bool authSupport = QIHelper.qIConfiguration.pRx_authSupport;
            DialogResult Open;
            if (!authSupport)
            {
                Open = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo);
                if (Open == DialogResult.Yes)
                    authSupport = true;
            }
            if (authSupport)
            {
                // Start_Service and the Stop_Service call below are paired around the whole run,
                // so the service stops even when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                //Do the following actions when testcase is selected for execution
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    //check for the Coils supported by the pmu Powerstage processing of the MPP is available or not,
                    //if it is available then it should go with the MPP section else APX section is selected based on the Section ID
                    if (FWAppObj.FWHost.AppMode == AppModule.APX_TestbedMode)
                    {
                        CoilType coilType = CoilType.Coil2_Mini;
                        //In MPP profile1 test start pmc
                        ObjComm.startTestCase_MPP((int)ObjComm.Pmc_Test_Cases.n7, coilType, MPP_TestCase_Phase.PHASE_N_14, true, true, null, 0, 0, false,true,-1);

                        // Caching is enabled only around the power-up and message wait, and
                        // disabled right after the captured messages are stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Allow-power is sent on Coil1_MPP in both branches, even though energy
                        // transfer then starts on the coil chosen for the branch.
                        ObjComm.Pol_UserInteractions(TestAction.SendAllowPower, CoilType.Coil1_MPP);
                        ObjComm.Pol_UserInteractions(TestAction.StartEnergyTransfer, coilType);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Only one helper is added per run; ValidateTest reads index 0 only, so a
                        // second entry added to this list would be ignored.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRIMARY, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        // The custom coil is selected before the test start, and that same coil is
                        // used for energy transfer and in the stored helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil3_Custom);
                        //In APX test start pmc
                        ObjComm.StartTestCase_V_1_3((int)ObjComm.Pmc_Test_Cases.n3, CoilType.Coil3_Custom, SectionID.TestStartAPX);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.SendAllowPower, CoilType.Coil1_MPP);
                        // A fixed 500 ms pause separates allow-power from the start of energy
                        // transfer in this branch only.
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
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }      
            // This always returns false; the outcome is carried in testCase.TestResultObject, not
            // in the return value.
            return ret;
        }

        /// <summary>
        /// Runs the certificate checks on the first captured helper; with nothing captured,
        /// TOOL_ERROR is set unless ExecuteTestcase already marked FAIL.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result is written back with its current value, so the sub-results added
                // during validation are reflected in the test result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if((int)testCase.TestResultObject.TestResult != (int)TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun" );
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
            QITestResult CmpRSID = new QITestResult("Compare RSID of Leafs", 2);
            try
            {
                int nCertCount = 0;

                List<AuthMsg> authReceived = ObjComm.m_StrmSrv.AuthMsgList;
                // Only CERTIFICATE messages are kept, and their order in the list decides which
                // one is "first" and which is "second".
                List<AuthMsg> CertAuthMsgList = authReceived.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                //6.6.2.1	The RSID must be unique per WPC registered PTx product.
                //6.6.2.2	The PTx shall provide the correct RSID as defined in the Qi Specification Booklet Part 3.
                if (CertAuthMsgList?.Count < 2)
                {
                    // Fewer than two certificates does not return here; the loop still reports
                    // each one, and the compare step below repeats the TOOL_ERROR.
                    qITest.UpdateTestResult(TestResult.Tool_Error);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");

                }
                string RSIDofFirstCert = "";
                string RSIDofSecCert = "";
                foreach (AuthMsg certMsg in CertAuthMsgList)
                {
                    nCertCount++;
                    QITestResult qICertificateFormatCheck = new QITestResult(string.Format("Verify Certificate {0}", nCertCount), nCertCount);
                    CertificateFieldElement certElement = new CertificateFieldElement();
                    // The break comes after the counter and result object are created, so a third
                    // certificate adds nothing to the report.
                    if (nCertCount > 2)
                        break;

                    if (certMsg != null)
                    {
                        // The CERT_LEAF_DER element feeds ManufacturerCACert and
                        // CERT_INTERMEDIATE_2_DER feeds ProductCACert; a missing element leaves
                        // that object with no fields parsed.
                        QIMsgElement manuElement = ObjComm.objhelper.GetQIdecodedElement(certMsg.msgElements, MsgDecodedEnum.CERT_LEAF_DER);
                        ManufacturerCACert manuObj = new ManufacturerCACert();
                        if (manuElement != null)
                            manuObj.UpdateCertificateFields(manuElement.PayloadBytes);

                        QIMsgElement productElement = ObjComm.objhelper.GetQIdecodedElement(certMsg.msgElements, MsgDecodedEnum.CERT_INTERMEDIATE_2_DER);
                        ProductCACert prodObj = new ProductCACert();
                        if (productElement != null)
                            prodObj.UpdateCertificateFields(productElement.PayloadBytes);

                        //Get RSID from both Certificates & Compare the RSIDs are unique for two firmwares from same manufacturer
                        List<MsgDecodedEnum> enumList = new List<MsgDecodedEnum> { MsgDecodedEnum.SUBJECT_COMMON_NAME };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(qICertificateFormatCheck, manuObj, prodObj, enumList);
                        //The leaf certificate includes an RSID in CN field as specified in Qi Spec part 2.

                        certElement = prodObj.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.SUBJECT_COMMON_NAME);

                        // Certificate 1 fills RSIDofFirstCert and certificate 2 fills
                        // RSIDofSecCert; two empty strings compare equal and would report FAIL.
                        if (nCertCount > 1)
                            RSIDofSecCert = certElement.DecodedData;
                        else
                            RSIDofFirstCert = certElement.DecodedData;
                    }
                    else
                    {
                        qICertificateFormatCheck.UpdateTestResult(TestResult.Tool_Error);
                        qICertificateFormatCheck.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", nCertCount));
                    }

                    // A PASS from the field validation is downgraded to REVIEW so that the
                    // operator confirms the RSID value shown.
                    if (qICertificateFormatCheck.TestResult == TestResult.PASS)
                    {
                        qICertificateFormatCheck.UpdateTestResult(TestResult.Review);
                        qICertificateFormatCheck.UpdateTestDesc(string.Format("RSID value is {0}", certElement.DecodedData));
                    }
                    qITest.AddTest(qICertificateFormatCheck, true);
                }               

                // The index 2 is fixed, and the comparison runs only when at least two certificate
                // messages were found.
                if (CertAuthMsgList?.Count > 1)
                {
                    // Uniqueness is an ordinal string compare; different RSIDs give REVIEW, not
                    // PASS, so they still need manual confirmation.
                    if (RSIDofFirstCert == RSIDofSecCert)
                    {
                        CmpRSID.UpdateTestResult(TestResult.FAIL);
                        CmpRSID.UpdateTestDesc("RSID of Leafs are same");
                    }
                    else
                    {
                        CmpRSID.UpdateTestResult(TestResult.Review);
                        CmpRSID.UpdateTestDesc("RSID of Leafs are Unique");
                    }
                }
                else
                {
                    CmpRSID.UpdateTestResult(TestResult.Tool_Error);
                    CmpRSID.UpdateTestDesc("Tester unable to find two Certificates");
                }
                qITest.AddTest(CmpRSID, true);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LogMsgBox, testCase.TestCaseEnum +" --> ValidateTest()" + e);
                CmpRSID.UpdateTestResult(TestResult.Tool_Error);
                CmpRSID.UpdateTestDesc("Tester unable to read RSID of Leafs");
                qITest.AddTest(CmpRSID, true);
            }
            // This always returns false; the findings are only the sub-tests added to qITest.
            return ret;
        }

        /// <summary>
        /// Add status messages that will be sent to Power Mgmt Controller
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();

            StatusMessage statusMsgs = new StatusMessage(lstStatusMsgs);
            return statusMsgs;
        }

        /// <summary>
        /// Reads one DER SEQUENCE (0x30) or SET (0x31) header from the queue and dequeues the
        /// content whose length the header states. For example, 30 82 01 2C means 0x012C = 300
        /// content bytes.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> certData = new List<byte>();
            // At least three bytes are required, yet the 0x82 form dequeues four; a queue of
            // exactly three with 0x82 throws on the fourth Dequeue.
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
                        int totalDequebytes = (byte3 << 8) | byte4;
                        // The two-byte big-endian length supports content of up to 65535 bytes.
                        certData.AddRange(DequeCertainBytes(CertRawdata, totalDequebytes));
                    }
                    else if (len2 == 0x81)
                    {
                        isDequed = true;
                        byte byte3 = CertRawdata.Dequeue();
                        certData.Add(byte3);
                        // The one-byte long form covers lengths 128 to 255; a short-form length
                        // below 0x80 is not accepted and is reported as FAIL.
                        certData.AddRange(DequeCertainBytes(CertRawdata, byte3));
                    }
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
            // If fewer bytes are queued than requested, nothing is dequeued and an empty list is
            // returned, so truncated content is silently dropped.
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

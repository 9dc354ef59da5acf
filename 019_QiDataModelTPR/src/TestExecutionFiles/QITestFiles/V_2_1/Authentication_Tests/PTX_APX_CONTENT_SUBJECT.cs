/*
 * Runs an authentication content test on a power transmitter and checks three subject attributes
 * in the leaf certificates it sends. The ESDF configuration or a Yes/No prompt decides whether the
 * test runs. If it does, ExecuteTestcase captures messages in MPP or non-MPP mode and stores them
 * in qIvalidationhelpers. ValidateTest needs that stored helper: ValidateSubTest reads certificate
 * messages from ObjComm.m_StrmSrv.AuthMsgList and checks OID attributes 1 to 3 on the first two
 * certificates. It adds one child result per certificate. GetCertificateRawData and
 * DequeCertainBytes split one DER element off a byte queue.
 */
using System.Collections.Generic;
using LordeLix;
using AppFrameWork;
using QiDataResultsModel;
using System.Linq;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    /// <summary>
    /// Execution and validation share state only through the qIvalidationhelpers list and the
    /// testCase result object.
    /// </summary>
    public class PTX_APX_CONTENT_SUBJECT : TCExecutionAbstract
    {
        #region Public Functions
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, so nothing is checked before validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool TestCaseRes = false;
            // A true ESDF flag skips the operator prompt entirely.
            bool AppModeSelection = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.E_SDF_DEVICE_SUPPORT_AUTH);
            System.Windows.Forms.DialogResult UserReply = System.Windows.Forms.DialogResult.None;
            // Only a Yes reply enables the test; any other reply leads to an NA result.
            if (AppModeSelection == false)
            {
                UserReply = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (UserReply == System.Windows.Forms.DialogResult.Yes)
                    AppModeSelection = true;
            }
            if (AppModeSelection == true)
            {
                // Start_Service here and Stop_Service below wrap the run and are keyed by the test
                // id string. Stop runs even when nothing was selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
                // When the test case is not selected nothing is captured, and ValidateTest later
                // reports NOT_EXECUTED.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses coil A11, injected after ID is sent and before configuration
                    // is received. Other modes use V1 coil 01 through the V1.3 start routine.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType TestCoilType = CoilType.QiV2CoilA11;
                        ObjComm.startTestCase_MPP(7, TestCoilType, MPP_TestCase_Phase.E_MPP_TESTCASE_INJECT_AFTER_ID_SENT_BEFORE_CFG_RCVD_01, true, true);
                        // Caching covers only the MPP capture window and is disabled once the
                        // messages have been read.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.None);
                        ObjComm.Pol_UserInteractions(TestAction.SetupProntoAndStartTest, TestCoilType);
                        // Waits up to ten minutes for valid messages, using the empty
                        // StatusMessage from AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // One helper is added per run; ValidateTest uses only the helper at index
                        // 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Others, TestCoilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QiV1COil01, false, true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.QiV1COil01, SectionID.Section11, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.E_22);

                        ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.None);
                        // This path waits between reset and setup, whereas the MPP path does not.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.SetupProntoAndStartTest, CoilType.QiV1COil01);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Others, CoilType.QiV1COil01));
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // Unsupported devices get NA and a reason, without starting any service.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            // TestCaseRes is never reassigned, so false is returned; the result object carries the
            // outcome.
            return TestCaseRes;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // A helper exists only when the selected test case captured messages.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // NA from ExecuteTestcase is kept; a missing capture otherwise becomes
                // NOT_EXECUTED.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            QITestResult TestRes1 = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult TestRes2 = new QITestResult("Verify Leaf Certificate SubjectAttribute1", 2);
            QITestResult TestRes3 = new QITestResult("Verify Leaf Certificate SubjectAttribute2", 3);
            QITestResult TestRes4 = new QITestResult("Verify Leaf Certificate SubjectAttribute3", 4);

            try
            {
                int inc = 0;
                // Certificates come from the stream service's shared list, not from the helper
                // parameter.
                List<AuthMsg> lstAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // FindAll returns a new list of certificate messages only, kept in list order.
                var SortedAuthMesg = lstAuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertMsg);
                // The parent becomes NOT_EXECUTED with fewer than two certificates, but the loop
                // still checks any certificate found.
                if (SortedAuthMesg?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (AuthMsg itrAuthMsg in SortedAuthMesg)
                {
                    inc = inc + 1;
                    // Child results are numbered from 1 following the certificate order.
                    QITestResult TestRes = new QITestResult(string.Format("Verify Certificate {0}", inc), inc);
                    // On the third certificate the loop exits before adding its result, so at most
                    // two children are added.
                    if (inc > 2)
                        break;

                    if (itrAuthMsg != null)
                    {
                        // A missing manufacturer or product element leaves that certificate object
                        // with no decoded fields.
                        QIMsgElement Manufacturerelementresult = ObjComm.objhelper.GetQIdecodedElement(itrAuthMsg.msgElements, MsgDecodedEnum.AuthenticationManufacturerCACert);
                        ManufacturerCACert objMyManufacturerCert = new ManufacturerCACert();
                        if (Manufacturerelementresult != null)
                            objMyManufacturerCert.UpdateCertificateFields(Manufacturerelementresult.PayloadBytes);
                        QIMsgElement Productelementresult = ObjComm.objhelper.GetQIdecodedElement(itrAuthMsg.msgElements, MsgDecodedEnum.AuthenticationProductCACert);
                        ProductCACert objMyProductCert = new ProductCACert();
                        if (Productelementresult != null) 
                            objMyProductCert.UpdateCertificateFields(Productelementresult.PayloadBytes);
                        // The three subject attribute fields are checked together, and the helper
                        // writes one verdict into TestRes.
                        List<MsgDecodedEnum> listMsgDecodedEnums = new List<MsgDecodedEnum> { MsgDecodedEnum.AuthenticationOIDAttribute1, MsgDecodedEnum.AuthenticationOIDAttribute2, MsgDecodedEnum.AuthenticationOIDAttribute3 };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(TestRes, objMyManufacturerCert, objMyProductCert, listMsgDecodedEnums);
                    }
                    else
                    {
                        TestRes.UpdateTestResult(TestResult.NOT_EXECUTED);
                        TestRes.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", inc));
                    }
                    // A FAIL is reported as MessageException, with a description of the attributes
                    // the leaf subject DN should contain.
                    if (TestRes.TestResult == TestResult.FAIL)
                    {
                        TestRes.UpdateTestResult(TestResult.MessageException);
                        TestRes.UpdateTestDesc("Leaf Certificate subject DN contains X.500 common name attribute, X.500 tagAfi attribute and LDAP userID attribute");
                    }

                    // Each checked certificate adds exactly one child to qITest.
                    qITest.AddTest(TestRes);
                }
            }

            catch (System.Exception ex)
            {
                // The exception is logged with the test case name and not rethrown, so children
                // added before it remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.datacollector_run, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
            }
            // result is never reassigned, so false is returned; the verdicts are kept in qITest.
            return result;
        }
        /// <summary>
        /// Function to Add StatusMessage
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Every call wraps a new empty element list in a new StatusMessage.
            List<StatusMessageElement> _statusMessageElementList = new List<StatusMessageElement>();
            return new StatusMessage(_statusMessageElementList);
        }

        #endregion

        #region private Function

        /// <summary>
        /// Dequeues one DER element header and content from the queue front, records the header
        /// check on qITest and returns the removed bytes. The queue must hold more than two bytes;
        /// otherwise nothing is removed.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> TempCertificateArray = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                int first = CertRawdata.Dequeue();
                TempCertificateArray.Add((byte)first);
                int second = CertRawdata.Dequeue();
                TempCertificateArray.Add((byte)second);
                bool Valid = false;
                // 0x30 and 0x31 are the DER SEQUENCE and SET tags.
                if (first == 0x30 || first == 0x31)
                {
                    // 0x82 means two big-endian length bytes follow.
                    if (second == 0x82)
                    {
                        Valid = true;
                        byte by1 = CertRawdata.Dequeue();
                        byte by2 = CertRawdata.Dequeue();
                        TempCertificateArray.Add(by1);
                        TempCertificateArray.Add(by2);
                        // For example, by1 0x02 and by2 0x00 give 0x0200, which is 512 content
                        // bytes.
                        int intelemtLength = by1 << 8 | by2;
                        TempCertificateArray.AddRange(DequeCertainBytes(CertRawdata, intelemtLength));
                    }
                    else if (second == 0x81)
                    {
                        Valid = true;
                        byte by1 = CertRawdata.Dequeue();
                        TempCertificateArray.Add(by1);
                        TempCertificateArray.AddRange(DequeCertainBytes(CertRawdata, by1));
                    }
                    // A SEQUENCE or SET tag with another length form gives NA; a recognised header
                    // gives MessageException with the two bytes in hex.
                    if (!Valid)
                    {
                        qITest.UpdateTestResult(TestResult.NA);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.MessageException);
                        // PadLeft keeps two hex digits; 0x0A would print as "0A".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + first.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + second.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.NA);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return TempCertificateArray;
        }
        /// <summary>
        /// Removes exactly totalDequebytes bytes, or none when fewer are queued, so a short queue
        /// yields an empty list.
        /// </summary>
        List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> TempCertificateArray = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    TempCertificateArray.Add(QueRawdata.Dequeue());
                }
            }
            return TempCertificateArray;
        }
        #endregion
    }
}

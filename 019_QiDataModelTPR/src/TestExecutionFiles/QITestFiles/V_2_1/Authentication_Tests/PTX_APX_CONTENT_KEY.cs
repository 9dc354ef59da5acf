/*
 * Runs an authentication content test on a power transmitter and checks the public key in the leaf
 * certificates it sends. The ESDF configuration or, failing that, a Yes/No prompt decides whether
 * the test runs. If it does, ExecuteTestcase drives the tester in MPP or non-MPP mode and stores
 * the captured messages in qIvalidationhelpers. ValidateTest depends on that stored helper: when
 * one exists, ValidateSubTest reads the certificate messages from ObjComm.m_StrmSrv.AuthMsgList.
 * It checks SubjectPublicKeyInfo on the first two certificates and compares their two keys, adding
 * one child result per certificate and one for the comparison. GetCertificateRawData and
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
    /// Passes state from execution to validation only through the qIvalidationhelpers list and the
    /// result object on testCase.
    /// </summary>
    public class PTX_APX_CONTENT_KEY : TCExecutionAbstract
    {
        #region Functions
        /// <summary>
        /// Nothing has to be prepared before execution, so this override is empty.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, so validation is never blocked at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool TestCaseRes = false;
            // When the configuration already marks the device as supporting authentication, no
            // prompt is shown.
            bool AppModeSelection = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.E_SDF_DEVICE_SUPPORT_AUTH);
            System.Windows.Forms.DialogResult UserReply = System.Windows.Forms.DialogResult.None;
            // The operator is asked only when the configuration does not claim support. A Yes
            // answer enables the test; any other reply leads to the NA branch.
            if (AppModeSelection == false)
            {
                UserReply = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
                if (UserReply == System.Windows.Forms.DialogResult.Yes)
                    AppModeSelection = true;
            }
            if (AppModeSelection == true)
            {
                // Start_Service and the Stop_Service call below wrap the capture and are keyed by
                // the test id string. Stop runs even when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0xDF);
                // An unselected test case starts and stops the service without capturing anything,
                // so ValidateTest finds no helper.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP mode uses coil A11 and the phase after ID is sent and before
                    // configuration is received. Other modes use V1 coil 01 through the V1.3 start
                    // routine.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType TestCoilType = CoilType.QiV2CoilA11;
                        ObjComm.startTestCase_MPP(7, TestCoilType, MPP_TestCase_Phase.E_MPP_TESTCASE_INJECT_AFTER_ID_SENT_BEFORE_CFG_RCVD_01, true, true);
                        // Caching is enabled only around the MPP capture and switched off again
                        // once the messages have been taken.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Reset comes before setup-and-start so that the capture begins from a
                        // fresh run.
                        ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.None);
                        ObjComm.Pol_UserInteractions(TestAction.SetupProntoAndStartTest, TestCoilType);
                        // Waits up to the ten-minute limit for valid messages, passing the empty
                        // StatusMessage built by AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Only one helper is added per run, and ValidateTest reads only the first
                        // helper.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Others, TestCoilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.QiV1COil01, false, true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.QiV1COil01, SectionID.Section11, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.E_22);

                        ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.None);
                        // This path pauses between reset and setup; the MPP path does not.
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
                // Unsupported devices end as NA with an explanation, and no service is started for
                // them.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            // TestCaseRes is never reassigned, so this returns false on every path; the outcome is
            // carried by testCase.TestResultObject.
            return TestCaseRes;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // A helper exists only if the selected test case actually captured messages.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An NA set by ExecuteTestcase is kept. Any other state with no capture becomes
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
            // TestRes2 receives the outcome of comparing the two leaf public keys and is added
            // after the per-certificate results.
            QITestResult TestRes2 = new QITestResult("Verify Leaf Certificate SubjectPublicKeyInfo", 2);
            QITestResult TestRes3 = new QITestResult("Verify Leaf Certificate is EC Compressed or Uncompressed", 3);

            try
            {
                int inc = 0;
                // Certificates come from the stream service's shared authentication message list,
                // not from the helper passed in.
                List<AuthMsg> lstAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // FindAll returns a new list holding only the certificate messages, in list order.
                var SortedAuthMesg = lstAuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CertMsg);
                // With fewer than two certificates the parent is marked NOT_EXECUTED, but the loop
                // still checks whatever certificates exist.
                if (SortedAuthMesg?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                // Both keys start empty, so a certificate that never fills its key compares as an
                // empty string.
                string PubShareKey1 = "";
                string PubShareKey2 = "";
                foreach (AuthMsg itrAuthMsg in SortedAuthMesg)
                {
                    inc = inc + 1;
                    // Child results are numbered from 1 in the order of the certificate messages.
                    QITestResult TestRes = new QITestResult(string.Format("Verify Certificate {0}", inc), inc);
                    CertificateFieldElement temp = new CertificateFieldElement();
                    // Stops on the third certificate before its child result is added, so at most
                    // two children come from this loop.
                    if (inc > 2)
                        break;

                    if (itrAuthMsg != null)
                    {
                        // A missing manufacturer or product element leaves the corresponding
                        // certificate object without decoded fields.
                        QIMsgElement Manufacturerelementresult = ObjComm.objhelper.GetQIdecodedElement(itrAuthMsg.msgElements, MsgDecodedEnum.AuthenticationManufacturerCACert);
                        ManufacturerCACert objMyManufacturerCert = new ManufacturerCACert();
                        if (Manufacturerelementresult != null)
                            objMyManufacturerCert.UpdateCertificateFields(Manufacturerelementresult.PayloadBytes);
                        QIMsgElement Productelementresult = ObjComm.objhelper.GetQIdecodedElement(itrAuthMsg.msgElements, MsgDecodedEnum.AuthenticationProductCACert);
                        ProductCACert objMyProductCert = new ProductCACert();
                        if (Productelementresult != null)
                            objMyProductCert.UpdateCertificateFields(Productelementresult.PayloadBytes);
                        List<MsgDecodedEnum> listMsgDecodedEnums = new List<MsgDecodedEnum> { MsgDecodedEnum.AuthenticationSubjectPublicKeyInfo };
                        // Only SubjectPublicKeyInfo is requested; the helper records its verdict
                        // in TestRes.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(TestRes, objMyManufacturerCert, objMyProductCert, listMsgDecodedEnums);
                        // Find returns null when the product certificate has no
                        // SubjectPublicKeyInfo field; the key is then left empty.
                        temp = objMyProductCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.AuthenticationSubjectPublicKeyInfo);
                        // The first certificate's key goes to PubShareKey2 and the second's to
                        // PubShareKey1. Only their equality is used later.
                        if (inc > 1)
                            PubShareKey1 = temp?.DecodedData ?? "";
                        else
                            PubShareKey2 = temp?.DecodedData ?? "";
                    }
                    else
                    {
                        TestRes.UpdateTestResult(TestResult.NOT_EXECUTED);
                        TestRes.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", inc));
                    }
                    // A FAIL from the field check is reported as MessageException, together with a
                    // description of the expected leaf key.
                    if (TestRes.TestResult == TestResult.FAIL)
                    {
                        TestRes.UpdateTestResult(TestResult.MessageException);
                        TestRes.UpdateTestDesc("Leaf certificate contains an unique and valid ECC public key value.");
                    }
                    qITest.AddTest(TestRes);
                }
                // The keys are compared only when there are at least two certificates. Equal
                // strings give NA and different strings give MessageException.
                if (SortedAuthMesg?.Count > 1)
                {
                    if (PubShareKey1 == PubShareKey2)
                    {
                        TestRes2.UpdateTestResult(TestResult.NA);
                        TestRes2.UpdateTestDesc("PublicKeyInfo of Leafs are same");
                    }
                    else
                    {
                        TestRes2.UpdateTestResult(TestResult.MessageException);
                        TestRes2.UpdateTestDesc("PublicKeyInfo of Leafs are Unique");
                    }
                }
                else
                {
                    TestRes2.UpdateTestResult(TestResult.NOT_EXECUTED);
                    TestRes2.UpdateTestDesc("Tester unable to find two Certificates");
                }
                // TestRes2 is added after the loop, so it follows the per-certificate children in
                // qITest.
                qITest.AddTest(TestRes2);
            }

            catch (System.Exception ex)
            {
                // The exception is logged with the test case name and swallowed. Children added
                // before the throw stay in qITest, and TestRes2 is skipped if the throw came
                // earlier.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.datacollector_run, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
            }
            // result is never reassigned, so false is returned; the verdicts live in qITest.
            return result;
        }
        /// <summary>
        /// Function to Add StatusMessage
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // Each call builds a new StatusMessage around an empty element list.
            List<StatusMessageElement> _statusMessageElementList = new List<StatusMessageElement>();
            return new StatusMessage(_statusMessageElementList);
        }
        #endregion

        #region private Functions

        /// <summary>
        /// Removes one DER element from the front of the queue, records the header check on qITest
        /// and returns the bytes removed. A queue of two bytes or fewer is left as it is and an
        /// empty list is returned.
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
                // 0x30 and 0x31 are the DER tags for SEQUENCE and SET.
                if (first == 0x30 || first == 0x31)
                {
                    // 0x82 marks the long length form with two big-endian length bytes following.
                    if (second == 0x82)
                    {
                        Valid = true;
                        byte by1 = CertRawdata.Dequeue();
                        byte by2 = CertRawdata.Dequeue();
                        TempCertificateArray.Add(by1);
                        TempCertificateArray.Add(by2);
                        // For example, by1 0x01 and by2 0x2C give 0x012C, which is 300 content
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
                    // A SEQUENCE or SET tag with another length form gives NA. A recognised header
                    // gives MessageException naming the two bytes.
                    if (!Valid)
                    {
                        qITest.UpdateTestResult(TestResult.NA);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.MessageException);
                        // For 0x30, ToString("X") gives "30"; PadLeft keeps two digits for values
                        // below 0x10.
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
        /// Takes exactly totalDequebytes bytes, or none if the queue is shorter. A truncated
        /// element therefore leaves the remaining bytes queued and adds nothing.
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

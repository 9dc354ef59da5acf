/*
 * Runs the same authentication capture as the serial-number test, then checks the first two
 * certificates the transmitter sent. Each is checked by the shared certificate validator and
 * against the tester's chain assertion. ExecuteTestcase fills qIvalidationhelpers, and
 * ValidateTest passes the first helper to ValidateSubTest. ValidateSubTest reads certificates from
 * ObjComm.m_StrmSrv.AuthMsgList but takes chain assertions from the helper's FWassersionMsgs.
 * Certificates and assertions are paired in time order, and an assertion reporting
 * STATUS_INVALID_CERT forces that certificate's child to FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using AppFrameWork;
using TelroTra;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// ValidateTest reads the helpers that ExecuteTestcase stores in qIvalidationhelpers, so
    /// execution must come first.
    /// </summary>
    public class PTX_APX_CONTENT_SIG : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false on every path. Results are written to testCase.TestResultObject.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            bool bPTxSupportAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.None;
            // If configuration says no, the operator decides. Yes continues as if authentication
            // support were configured.
            if (!bPTxSupportAuthentication)
            {
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    bPTxSupportAuthentication = true;
            }

            if (bPTxSupportAuthentication)
            {
                // The service runs whether or not the test case is selected, and it is stopped
                // after the selection block.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // MPP_MOD captures on the Communication coil. Any other mode selects Main_Coil
                    // and uses StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_MOD)
                    {
                        CoilType coilType = CoilType.Communication;
                        ObjComm.startTestCase_MPP(7, coilType, (MPP_TestCase_Phase)TestStepGroup.CC_1_PCE_2_NEG, true, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);
                        // The helper built from this snapshot supplies the FWassersionMsgs that
                        // ValidateSubTest pairs with certificates.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Main_Coil);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.Main_Coil, SectionID.Authentication, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                        // Only this path pauses between removal and placement.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Main_Coil, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Main_Coil));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // This FAIL survives ValidateTest, which only sets Invalid when the result is not
                // already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ret;
        }

        /// <summary>
        /// Uses only the first helper. With none, a result that is not FAIL becomes Invalid, and
        /// the returned flag is false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Certificates come from the shared stream-service list, while chain assertions come from
        /// the helper argument. No parent-level summary is written; the parent only receives
        /// per-certificate children.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            // Only qITest4 is filled and added. It is replaced for each certificate inside the
            // loop.
            QiDataResultsModel.QITestResult qITest1 = new QiDataResultsModel.QITestResult("Verify Certificate Chain 1", 2);
            QiDataResultsModel.QITestResult qITest2 = new QiDataResultsModel.QITestResult("Verify Root Certificate Hash", 2);
            QiDataResultsModel.QITestResult qITest3 = new QiDataResultsModel.QITestResult("Verify Manufacturer Certificate 1", 3);
            QiDataResultsModel.QITestResult qITest4 = new QiDataResultsModel.QITestResult("Verify Product Unit Certificate 1", 4);

            try
            {
                int l = 0;
                List<AuthMsg> lstAuthmsgs = ObjComm.m_StrmSrv.AuthMsgList;
                var lstAuthCertificates = lstAuthmsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                // Starts as a fresh assertion whose start time bounds the first search. After that
                // it tracks the last assertion matched.
                AssersionMsg certificateChain = new AssersionMsg();
                // Too few certificates marks the parent Invalid, but the loop still judges
                // whatever certificates exist.
                if (lstAuthCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Invalid);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");

                }
                foreach (AuthMsg auth in lstAuthCertificates)
                {
                    // Incrementing before the limit check means the first two certificates are
                    // judged. A third only creates a child that is never added.
                    l++;
                    qITest4 = new QiDataResultsModel.QITestResult(String.Format("Verify Certificate {0}", l), l);
                    if (l > 2)
                    {
                        break;
                    }
                    if (auth != null)
                    {
                        QIMsgElement ManufacturerElement = ObjComm.objhelper.GetQIdecodedElement(auth.msgElements, MsgDecodedEnum.MANUFACTURER_CERT_RAW_DATA);
                        ManufacturerCACert manufacturerCACert = new ManufacturerCACert();
                        if (ManufacturerElement != null)
                            manufacturerCACert.UpdateCertificateFields(ManufacturerElement.PayloadBytes);
                        QIMsgElement ProductElement = ObjComm.objhelper.GetQIdecodedElement(auth.msgElements, MsgDecodedEnum.PRODUCT_UNIT_CERT_RAW_DATA);
                        ProductCACert productCACert = new ProductCACert();
                        if (ProductElement != null)
                            productCACert.UpdateCertificateFields(ProductElement.PayloadBytes);


                        // Without a rule list, the validator sets qITest4 from the certificate
                        // fields. The assertion check below can only move that verdict to FAIL.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(qITest4, manufacturerCACert, productCACert);
                        // This picks the first chain assertion newer than the previous one, so
                        // certificates pair with assertions in time order. Find returns null when
                        // none is newer; the certificate is then judged by its fields alone.
                        AssersionMsg nextChain = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.CERT_CHAIN && x.dStartTime > certificateChain.dStartTime);
                        // When no newer assertion exists the previous one is kept. The next
                        // certificate then searches from the same time and also finds none.
                        certificateChain = nextChain ?? certificateChain;
                        // Only STATUS_INVALID_CERT overrides the validator's verdict. Any other
                        // status, or no matching assertion, leaves it unchanged.
                        if (nextChain != null && nextChain.AuthStat == Auth_Status.STATUS_INVALID_CERT)
                        {
                            qITest4.UpdateTestResult(TestResult.FAIL);
                            qITest4.UpdateTestDesc("Failed to validate manufacturer certificate against WPC production root CA certificate");
                            qITest4.UpdateTestDesc("Failed to validate leaf certificate against manufacturer certificate");
                        }                        

                    }
                    else

                    {
                        qITest4.UpdateTestResult(TestResult.Invalid);
                        qITest4.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", l));
                    }
                    // This runs for every child, but only changes one still at PASS by adding the
                    // two validated descriptions.
                    if (qITest4.TestResult == TestResult.PASS)
                    {
                        qITest4.UpdateTestResult(TestResult.PASS);
                        qITest4.UpdateTestDesc("Validated manufacturer certificate against WPC production root CA certificate");
                        qITest4.UpdateTestDesc("Validated leaf certificate against manufacturer certificate");
                    }
                    // Each processed certificate adds one child, including null or failing ones.
                    qITest.AddTest(qITest4);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop and is only logged. Children added before it stay on
                // the parent.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.RunTime, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// A status message with no elements, passed to waitforvalidMsgs in both capture paths.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
        /// <summary>
        /// Splits one certificate block off the front of the queue. The block has a first byte of
        /// 0x30 or 0x31, a length header (0x82 followed by two bytes, or 0x81 followed by one
        /// byte), and then the content. The header verdict goes into qITest.
        /// </summary>
        List<byte> GetCertificateRawData(QiDataResultsModel.QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> CertBytes = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                int val_1 = CertRawdata.Dequeue();
                CertBytes.Add((byte)val_1);
                int val_2 = CertRawdata.Dequeue();
                CertBytes.Add((byte)val_2);
                bool matchFound = false;
                // Other first bytes, or a second byte other than 0x81 or 0x82, fail and return
                // only the two bytes already taken.
                if (val_1 == 0x30 || val_1 == 0x31)
                {
                    if (val_2 == 0x82)
                    {
                        matchFound = true;
                        byte byte_1 = CertRawdata.Dequeue();
                        byte byte_2 = CertRawdata.Dequeue();
                        CertBytes.Add(byte_1);
                        CertBytes.Add(byte_2);
                        // Big-endian length: 0x02 and 0x00 give 512 content bytes.
                        int totalBytes = byte_1 << 8 | byte_2;
                        CertBytes.AddRange(DequeCertainBytes(CertRawdata, totalBytes));

                    }
                    else if (val_2 == 0x81)
                    {
                        matchFound = true;
                        byte byte_1 = CertRawdata.Dequeue();
                        CertBytes.Add(byte_1);
                        // A single length byte, e.g. 0x90, asks for 144 content bytes.
                        CertBytes.AddRange(DequeCertainBytes(CertRawdata, byte_1));
                    }
                    if (!matchFound)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + val_1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + val_2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }

            }
            return CertBytes;
        }
        /// <summary>
        /// Removes exactly totalDequebytes bytes, or nothing if the queue is shorter. In the
        /// shorter case the queue is unchanged and an empty list is returned.
        /// </summary>
        List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> aByte = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    aByte.Add(QueRawdata.Dequeue());
                }
            }
            return aByte;
        }
    }
}

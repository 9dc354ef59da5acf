/*
 * Checks that two Power Transmitter products send leaf certificates with different RSID values.
 * ExecuteTestcase settles whether authentication applies, opens the stream service and runs either
 * the MPP or the Coil1 capture sequence. It keeps the captured messages as a QIvalidationhelper,
 * and ValidateTest only validates when one was stored. ValidateSubTest then decodes the RSID from
 * the product unit certificate of each of the first two CERTIFICATE messages and compares them.
 * GetCertificateRawData and DequeCertainBytes split a DER-style tag, length and body off a byte
 * queue.
 */
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using ProductCACert = ElteNor.ProductCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CONTENT_RSID : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return (true);
        }

        /// <summary>
        /// This method is used to run the test case, which captures the authentication certificates sent by the PTx.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retvalue = false;
            // This value is read first. If it is false, the Yes/No prompt below can still enable
            // the test, and only this local variable changes.
            bool authSupported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Ext_PTx_Authentication_Supported, null);            
            DialogResult result = System.Windows.Forms.DialogResult.None;

            // Any result other than Yes keeps the test from running and sends it to the Warning
            // branch.
            if (authSupported == false)
            {
                result = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                if (result == DialogResult.Yes)
                    authSupported = true;
            }
            if (authSupported)
            {
                // Opened with the test id and closed after the selection check, so an unselected
                // test still gets its Stop_Service.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // In MPP_TPR mode the MPP coil is used with the Authentication phase start.
                    // Otherwise Coil1 is selected and started through the V_1_3 call.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType mppCoil = CoilType.MPPCoil;
                        ObjComm.startTestCase_MPP(7, mppCoil, MPP_TestCase_Phase.Authentication, true, true, null, 0, 0, false, true, -1);
                        // Unlike the MPP path of the key test, caching is enabled here before the
                        // user interactions and disabled after the capture is stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // The deassert on the Default coil must come before the assert on the coil
                        // under test; the wait below gathers the messages that follow.
                        ObjComm.Pol_UserInteractions(TestAction.Deasserting, CoilType.Default);
                        ObjComm.Pol_UserInteractions(TestAction.Asserting, mppCoil);
                        // The wait takes the _10_MinutesDelay timing parameter, iFWmsupdateCount
                        // and the empty StatusMessage from AddStatusMsgs; Getupdatedmsgs then
                        // takes the messages gathered so far.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // The coil is stored with the messages; ValidateTest reads only index 0 of
                        // this list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotAssigned, mppCoil));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil1, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.Coil1);
                        ObjComm.Pol_UserInteractions(TestAction.Deasserting, CoilType.Default);
                        // Pause between the deassert and assert prompts, present only on the Coil1
                        // path.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Asserting, CoilType.Coil1);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotAssigned, CoilType.Coil1));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // Marks the case as not applicable, and ValidateTest preserves this Warning when
                // no messages were captured.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
            }
            // retvalue is never reassigned, so false comes back on every path; the verdict lives
            // in TestResultObject.
            return retvalue;
        }

        /// <summary>
        /// This method is used to validate the test.it will fill UI with appropriate values.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRet = false;
            // Nonzero only when ExecuteTestcase captured messages, which needs authentication to
            // apply and the test to be selected.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result ValidateSubTest left on the test object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps the not-applicable Warning and otherwise reports FAIL with a setup hint.
                if (testCase.TestResultObject.TestResult != TestResult.Warning)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
            }
            return bRet;
        }
        /// <summary>
        /// Reads certificates from the stream service's AuthMsgList, not from the helper passed in.
        /// An exception is logged and fails the RSID comparison, and the method always returns
        /// false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            QITestResult testResult1 = new QITestResult("Verify Length of RSID", 1);
            QITestResult testResult2 = new QITestResult("Compare RSID of Leafs", 2);

            try
            {
                int i = 0;

                List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> certificates = authMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                // Too few certificates fails the parent immediately, but execution continues: the
                // loop reports what exists and testResult2 then also fails.
                if (certificates?.Count < 2) 
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                
                }
                string rsid = "";
                string rsid2 = "";
                // Example: with messages A, B and C, A sets rsid, B sets rsid2, and C breaks the
                // loop before its child result is added.
                foreach (AuthMsg authMsg in certificates)
                {
                    i++;
                    QITestResult testCertificate = new QITestResult(string.Format("Verify Certificate {0}", i), i);
                    CertificateFieldElement CertificateFields = new CertificateFieldElement();
                    
                    if (i > 2)
                    {
                        break;
                    }

                    if (authMsg != null)
                    {
                        // Both certificates come from the same message, and a missing element
                        // leaves its certificate object with no decoded fields.
                        QIMsgElement Man_Cert_elements = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.Certificate);
                        ManufacturerCACert ManufacturerCACert = new ManufacturerCACert();
                        if (Man_Cert_elements != null)
                            ManufacturerCACert.UpdateCertificateFields(Man_Cert_elements.PayloadBytes);

                        QIMsgElement Prd_Cert_elements = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.ProductUnitCert);
                        ProductCACert productUnitCert = new ProductCACert();
                        if (Prd_Cert_elements != null)
                            productUnitCert.UpdateCertificateFields(Prd_Cert_elements.PayloadBytes);

                        // Only the RSID field is checked; the verdict goes into testCertificate.
                        List<MsgDecodedEnum> testCases = new List<MsgDecodedEnum>() { MsgDecodedEnum.RSID };

                        ObjComm.objhelper.validateAuthenticationCertificateFields(testCertificate, ManufacturerCACert, productUnitCert, testCases);

                        // List.Find yields null when no RSID field was decoded. The DecodedData
                        // reads below then throw, and control jumps to the catch, which fails
                        // testResult2.
                        CertificateFields = productUnitCert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.RSID);

                        // The first certificate fills rsid and the second fills rsid2.
                        if (i > 1)
                            rsid2 = CertificateFields.DecodedData;
                        else
                            rsid = CertificateFields.DecodedData;
                    }
                    else 
                    {
                        testCertificate.UpdateTestResult(TestResult.FAIL);
                        testCertificate.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", i));
                    }

                    // A PASS is reported as Info carrying the decoded RSID text; other verdicts
                    // keep their own description.
                    if (testCertificate.TestResult == TestResult.PASS)
                    {
                        testCertificate.UpdateTestResult(TestResult.Info);
                        testCertificate.UpdateTestDesc("RSID value is " + CertificateFields.DecodedData);
                    }

                    qITest.AddTest(testCertificate);
                }

                // Based on the filtered message count, so the comparison runs whenever at least
                // two CERTIFICATE messages were listed.
                if (certificates?.Count > 1)
                {
                    // Ordinal string equality; identical RSIDs give a Warning and differing ones
                    // give Info.
                    if (rsid == rsid2)
                    {
                        testResult2.UpdateTestResult(TestResult.Warning);
                        testResult2.UpdateTestDesc("RSID of Leafs are same");
                    }
                    else
                    {
                        testResult2.UpdateTestResult(TestResult.Info);
                        testResult2.UpdateTestDesc("RSID of Leafs are Unique");
                    }
                }
                else
                {
                    testResult2.UpdateTestResult(TestResult.FAIL);
                    testResult2.UpdateTestDesc("Tester unable to find two Certificates");
                }

                qITest.AddTest(testResult2);
            }
            catch (Exception ex)
            {
                // The exception text is written to the debug log under the test case enum with a
                // ValidateTest tag.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FH, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                testResult2.UpdateTestResult(TestResult.FAIL);
                testResult2.UpdateTestDesc("Tester unable to read RSID of Leafs");
                // testResult2 is added here only on the exception path; on the normal path it was
                // added at the end of the try, which is its last statement, so it is never added
                // twice.
                qITest.AddTest(testResult2);
            }
            return (bRet);
        }

        /// <summary>
        /// An empty element list with a second argument of 1; the result is what waitforvalidMsgs
        /// receives as its status message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementList = new List<StatusMessageElement>();

            return new StatusMessage(statusMessageElementList, 1);
        }

        /// <summary>
        /// Reads one tag-length-body element from the queue front into a list, dequeuing as it
        /// goes, and sets qITest to Info or Warning by the header bytes. With two bytes or fewer
        /// queued, it returns an empty list and sets nothing.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> CertRawdataList = new List<byte>();

            if (CertRawdata.Count > 2)
            {
                int i = CertRawdata.Dequeue();
                CertRawdataList.Add((byte)i);
                int j = CertRawdata.Dequeue();
                CertRawdataList.Add((byte)j);

                bool valid = false;

                // Accepts the ASN.1 SEQUENCE (0x30) and SET (0x31) tags; other tags give a Warning
                // and keep just the two bytes read.
                if (i == 0x30 || i == 0x31)
                {
                    if (j == 0x82)
                    {
                        valid = true;
                        var arrayLength = CertRawdata.Dequeue();
                        var arrayLength2 = CertRawdata.Dequeue();
                        CertRawdataList.Add(arrayLength);
                        CertRawdataList.Add(arrayLength2);

                        // Big-endian two-byte length: 30 82 02 00 gives 0x02 << 8 | 0x00 = 512
                        // body bytes requested.
                        int iarrayLength = arrayLength << 8 | arrayLength2;

                        CertRawdataList.AddRange(DequeCertainBytes(CertRawdata, iarrayLength));
                    }
                    else if (j == 0x81)
                    {
                        // Single-byte length form: 31 81 20 requests 32 body bytes. A second byte
                        // other than 0x81 or 0x82 leaves valid false.
                        valid = true;
                        var arrayLength = CertRawdata.Dequeue();
                        CertRawdataList.Add(arrayLength);

                        CertRawdataList.AddRange(DequeCertainBytes(CertRawdata, arrayLength));
                    }
                    if (valid == false)
                    {
                        qITest.UpdateTestResult(TestResult.Warning);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.Info);
                        // Formats each header byte as two uppercase hex digits, so 0x31 and 0x81
                        // read "0x31, 0x81".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + i.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + j.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.Warning);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }

            return CertRawdataList;
        }

        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> certData = new List<byte>();
            // Nothing is dequeued unless the full count is available, so a truncated body yields
            // an empty list and the queue keeps its bytes.
            if (!(QueRawdata.Count < totalDequebytes))
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    certData.Add(QueRawdata.Dequeue());
                }
            }
            return certData;
        }
    }
}

/*
 * Runs an authentication compliance case that captures certificate messages from a power
 * transmitter and then checks fields in up to two of the received certificates. ExecuteTestcase
 * decides whether the case applies, using the ESDF Authentication flag or a Yes/No prompt. It then
 * drives the tester through either the MPP review flow or the EPP flow between Start_Service and
 * Stop_Service, and stores the capture as a QIvalidationhelper. ValidateTest runs later and needs
 * that helper; without one it only adjusts the overall result. ValidateSubTest decodes the
 * manufacturer and product CA certificates of each certificate message and has the shared helper
 * check the signature algorithm, public key and version. The last two methods read a DER tag and
 * long-form length from a byte queue and take the content bytes that follow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

using AppFrameWork;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    /// <summary>
    /// testCase and qIvalidationhelpers come from TCExecutionAbstract, so the execution and
    /// validation overrides share them; validation finds data only if ExecuteTestcase added a
    /// helper.
    /// </summary>
    public class PTX_APX_CONTENT_ATTR_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        
        public override bool PreValidationCheck()
        {
           
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            // Only a false ESDF value leads to the operator prompt, so a configured true skips the
            // dialog entirely.
            bool applicable = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Authentication);
            DialogResult diloag = DialogResult.None;
            if (!applicable)
            {
                diloag = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (diloag == DialogResult.Yes)
                    applicable = true;
            }
            // If the case is still not applicable it is marked NO_OP instead of run, and
            // ValidateTest then leaves that result alone.
            if (applicable)
            {
                // Start_Service and Stop_Service bracket the capture with the test id, and
                // Stop_Service runs even when the case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP review mode captures with the APX impedance coil and records subtest
                    // _926; any other mode uses the EPP coil and records subtest _133.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Review)
                    {
                        CoilType coil = CoilType.Coil_APX_Impedance; ;

                        ObjComm.startTestCase_MPP(7, coil, MPP_TestCase_Phase.MPP_TestCase_Phase15, true, true);
                        // Caching is switched on only for the MPP capture and switched off again
                        // after the helper has taken the updated messages.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);


                        // PrepareForTest names the INUT coil, while beginTest names the coil under
                        // test.
                        ObjComm.Pol_UserInteractions(TestAction.PrepareForTest, CoilType.Coil_INUT, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.beginTest, coil, true, true);

                        // This call must come before the helper below, which takes its messages
                        // from Getupdatedmsgs; the filter passed here is the empty one from
                        // AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._926, coil));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_EPP, false, true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.Coil_EPP, SectionID.Section_7_2, false, true);

                        ObjComm.Pol_UserInteractions(TestAction.PrepareForTest, CoilType.Coil_INUT, true, true);
                        ObjComm.WaitFor(500);

                        ObjComm.Pol_UserInteractions(TestAction.beginTest, CoilType.Coil_EPP, true, true);

                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._133, CoilType.Coil_EPP));

                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString());

            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
				testCase.TestResultObject.UpdateTestResult(TestResult.NO_OP);
            }
            // ret is never reassigned, so the outcome is carried in the test result object and not
            // in the return value.
            return ret;
        }

        
        public override bool ValidateTest()
        {
            bool ret = false;

            // With no captured helper, a result that has already moved away from NotTested, other
            // than NO_OP, is marked NotAccessible.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed on. ValidateSubTest takes its certificates from
                // ObjComm.m_StrmSrv.AuthMsgList and not from the helper's messages.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result that ValidateSubTest left on the object through
                // UpdateTestResult once more.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NotTested && testCase.TestResultObject.TestResult != TestResult.NO_OP)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotAccessible);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return ret;
        }


        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            QITestResult testCase_132 = new QITestResult("Verify Product Unit Certificate", 1);
            QITestResult testCase_133 = new QITestResult("Verify Leaf Certificate Signature", 2);
            QITestResult testCase_134 = new QITestResult("Verify Leaf Certificate ECC Public Key", 3);
            QITestResult testCase_135 = new QITestResult("Verify Leaf Certificate Version", 4);
            int count = 0;

            try
            {
                // Every authentication message held by the stream service is filtered down to the
                // certificate messages of type 1266.
                List<AppFrameWork.AuthMsg> _1267Payload = ObjComm.m_StrmSrv.AuthMsgList;
                List<AppFrameWork.AuthMsg> _1266Payload = _1267Payload.FindAll(x => x.AuthMsgType == AuthenticationMsgType.AuthMsg_Cert_1266);

                // Fewer than two certificates marks the parent NotAccessible, but the loop below
                // still checks a single certificate if one arrived.
                if (_1266Payload?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.NotAccessible);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg cert in _1266Payload)
                {
                    count = count + 1;
                    QITestResult testCase = new QITestResult($"Verify Certificate {count}", count);
                    // The counter is raised and a result is built before this check, so a third
                    // certificate ends the loop without adding a sub-result; at most two are
                    // recorded.
                    if (count > 2)
                    {
                        break;
                    }
                    if (cert != null)
                    {
                        // If either certificate element is missing, its object is passed to the
                        // validator without UpdateCertificateFields having run on it.
                        QIMsgElement ManufacturerRawCert = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.Manufacturer_CA_Certificate);
                        ElteNor.ManufacturerCACert manufacturercert = new ElteNor.ManufacturerCACert();
                        if (ManufacturerRawCert != null) manufacturercert.UpdateCertificateFields(ManufacturerRawCert.PayloadBytes,null);

                        QIMsgElement ProductRawCert = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.PRODUCT_CA_CERTIFICATE);
                        ElteNor.ProductCACert productcert = new ElteNor.ProductCACert();
                        if (ProductRawCert != null) productcert.UpdateCertificateFields(ProductRawCert.PayloadBytes,null);



                        // validateAuthenticationCertificateFields checks these three fields and
                        // sets the sub-result that the next check reads.
                        var certificateFieldsToValidate = new List<MsgDecodedEnum>
                        {
                            MsgDecodedEnum.signature_algorithm,
                            MsgDecodedEnum.SUBJECT_PUBLIC_KEY,
                            MsgDecodedEnum.CERTIFICATE_VERSION
                        };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(testCase, manufacturercert, productcert, certificateFieldsToValidate);
                    }
                    else
                    {
                        testCase.UpdateTestResult(TestResult.NotAccessible);
                        testCase.UpdateTestDesc($"Tester unable to find Certificate {count}");
                    }

                    // Only a plain PASS from the validator is rewritten to WorksAsExpected with
                    // three descriptions; any other outcome is kept as the validator set it.
                    if (testCase.TestResult == TestResult.PASS)
                    {
                        testCase.UpdateTestResult(TestResult.WorksAsExpected);
                        testCase.UpdateTestDesc("Leaf Certificates Signature is ECDSA-SHA256");
                        testCase.UpdateTestDesc("Leaf Certificates ECC public key specified with NISTp256");
                        testCase.UpdateTestDesc("Leaf Certificates specifier for X.509version 3 certificate");
                    }

                    qITest.AddTest(testCase);
                }
            }
            catch (Exception ex)
            {
                // The loop's testCase is out of scope here, so this logs the inherited test case.
                // An exception ends the loop, and sub-results already added stay in place.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleAndFile, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Builds the status filter for waitforvalidMsgs from an empty element list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgEle = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgEle, 1);
        }

        /// <summary>
        /// Reads one DER header from the front of the queue: a tag of 0x30 (SEQUENCE) or 0x31
        /// (SET), then a long-form length of one (0x81) or two (0x82) octets, then that many
        /// content bytes. The verdict goes into qITest, and the consumed bytes are returned in
        /// order.
        /// </summary>
        private List<byte> GetCertificateRawData(QiDataResultsModel.QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> rawData = new List<byte>();
            // With two or fewer bytes nothing is dequeued, qITest is left unchanged and an empty
            // list is returned. The check covers the tag, the first length byte and one more byte;
            // the 0x82 branch needs a fourth byte for its second Dequeue.
            if (CertRawdata.Count > 2)
            {
                int element1 = CertRawdata.Dequeue();
                rawData.Add((byte)element1);

                int element2 = CertRawdata.Dequeue();
                rawData.Add((byte)element2);

                bool isValid = false;
                if (element1 == 0x30 || element1 == 0x31)
                {
                    //TotalLength encoded using more than one octet; first octet equal to 0x82. If the length is 0x9A5.  01 82 09 A5
                    if (element2 == 0x82)
                    {
                        isValid = true;

                        byte byteCount1 = CertRawdata.Dequeue();
                        byte byteCount2 = CertRawdata.Dequeue();
                        rawData.Add(byteCount1);
                        rawData.Add(byteCount2);

                        // Shift binds tighter than OR, so this is (byteCount1 << 8) | byteCount2;
                        // for 0x01 0x2C it gives 256 + 44 = 300 content bytes.
                        int byteToDeque = byteCount1 << 8 | byteCount2;
                        rawData.AddRange(DequeCertainBytes(CertRawdata, byteToDeque));
                    }
                    //TotalLength encoded using more than one octet; first octet equal to 0x81
                    else if (element2 == 0x81)
                    {
                        isValid = true;

                        byte byteCount = CertRawdata.Dequeue();

                        rawData.Add(byteCount);
                        // For example, 0x30 0x81 0x40 asks for 64 content bytes; one length octet
                        // allows at most 255.
                        rawData.AddRange(DequeCertainBytes(CertRawdata, byteCount));
                    }

                    // A valid tag with a short-form length byte (below 0x80), or with a long form
                    // other than 0x81 or 0x82, lands here after both header bytes have been
                    // consumed.
                    if (isValid == false)
                    {
                        qITest.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.WorksAsExpected);
                        // Each byte is printed as two upper-case hex digits, so 0x30 and 0x82 read
                        // "0x30, 0x82".
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + element1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + element2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return rawData;
        }

        /// <summary>
        /// Takes exactly totalDequebytes bytes only when that many are queued; otherwise it returns
        /// an empty list and leaves the queue as it was, so a truncated certificate yields only its
        /// header bytes.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> dequeBytes = new List<byte>();

            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int iLoop = 0; iLoop < totalDequebytes; iLoop++)
                {
                    dequeBytes.Add(QueRawdata.Dequeue());
                }
            }
            return dequeBytes;
        }
    }
}

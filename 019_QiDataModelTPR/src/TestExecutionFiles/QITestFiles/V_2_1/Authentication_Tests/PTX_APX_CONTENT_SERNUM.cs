/*
 * Runs an authentication compliance case that captures certificate messages from a power
 * transmitter and checks the serial numbers in up to two product certificates. ExecuteTestcase
 * decides whether the case applies, using the ESDF Authentication flag or a Yes/No prompt. It runs
 * the MPP review or EPP capture between Start_Service and Stop_Service and stores a
 * QIvalidationhelper, which ValidateTest needs before it will validate. ValidateSubTest requires
 * each serial number to be a positive decimal whose raw bytes are not nine 0xFF bytes. It then
 * compares the first two serial strings and requires them to differ. ExecuteV repeats the EPP
 * capture with caching switched on around it, and the last two methods read a DER tag and
 * long-form length block from a byte queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    /// <summary>
    /// testCase and qIvalidationhelpers come from TCExecutionAbstract and are shared between the
    /// execution and validation overrides, so ValidateTest has data only after ExecuteTestcase
    /// added a helper.
    /// </summary>
    public class PTX_APX_CONTENT_SERNUM : TCExecutionAbstract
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
            // The operator is asked only when the ESDF Authentication value is false; a Yes answer
            // is treated the same as a configured true.
            bool applicable = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.Authentication);
            DialogResult diloag = DialogResult.None;
            if (!applicable)
            {
                diloag = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
                if (diloag == DialogResult.Yes)
                    applicable = true;
            }
            // If the case is still not applicable it becomes NO_OP, which ValidateTest leaves
            // unchanged.
            if (applicable)
            {
                // The service is started and stopped with the test id, and Stop_Service runs
                // whether or not the case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // MPP review mode captures with the APX impedance coil under subtest _926; any
                    // other mode uses the EPP coil under subtest _133.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_Review)
                    {
                        CoilType coil = CoilType.Coil_APX_Impedance; ;

                        ObjComm.startTestCase_MPP(7, coil, MPP_TestCase_Phase.MPP_TestCase_Phase15, true, true);
                        // Caching is enabled only around the MPP capture and turned off after the
                        // helper has collected the updated messages.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);


                        // Preparation always names the INUT coil; beginTest names the coil under
                        // test.
                        ObjComm.Pol_UserInteractions(TestAction.PrepareForTest, CoilType.Coil_INUT, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.beginTest, coil, true, true);

                        // This must come before the helper is built, because the helper takes its
                        // messages from Getupdatedmsgs; the status filter is the empty one from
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
            // ret is never reassigned, so callers read the outcome from the test result object.
            return ret;
        }

        /// <summary>
        /// Runs the same EPP capture as the non-MPP branch of ExecuteTestcase, but enables caching
        /// before PrepareForTest and disables it after the helper has taken the messages. It
        /// neither starts nor stops the service, so the caller has to bracket it with Start_Service
        /// and Stop_Service.
        /// </summary>
        private void ExecuteV()
        {
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Coil_EPP, false, true);
            ObjComm.StartTestCase_V_1_3(3, CoilType.Coil_EPP, SectionID.Section_7_2, false, true);

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

            ObjComm.Pol_UserInteractions(TestAction.PrepareForTest, CoilType.Coil_INUT, true, true);
            ObjComm.WaitFor(500);

            ObjComm.Pol_UserInteractions(TestAction.beginTest, CoilType.Coil_EPP, true, true);

            ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._133, CoilType.Coil_EPP));

            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
        }

        public override bool ValidateTest()
        {
            bool ret = false;

            // Without a helper, a result that has moved away from NotTested and is not NO_OP is
            // turned into NotAccessible with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is passed on; ValidateSubTest takes its certificates from
                // ObjComm.m_StrmSrv.AuthMsgList.
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the result that ValidateSubTest left on the object through
                // UpdateTestResult again.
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
            QITestResult testCase_133 = new QITestResult("Verify Leaf Certificate Serial Number", 2);
            QITestResult testCase_134 = new QITestResult("Compare Leaf Certificate Serial Numbers", 2);

            string SerialNumber1 = "";
            string SerialNumber12 = "";

            int count = 0;


            try
            {
                List<AppFrameWork.AuthMsg> _1267Payload = ObjComm.m_StrmSrv.AuthMsgList;
                // All authentication messages held by the stream service are narrowed to the type
                // 1266 certificate messages.
                List<AppFrameWork.AuthMsg> _1266Payload = _1267Payload.FindAll(x => x.AuthMsgType == AuthenticationMsgType.AuthMsg_Cert_1266);

                // Fewer than two certificates marks the parent NotAccessible, yet the loop still
                // checks any single certificate that arrived.
                if (_1266Payload?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.NotAccessible);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AppFrameWork.AuthMsg cert in _1266Payload)
                {
                    count = count + 1;
                    QITestResult testCase = new QITestResult($"Verify Certificate {count}", count);
                    // The counter and a new result come before this check, so a third certificate
                    // stops the loop without adding a sub-result.
                    if (count > 2)
                    {
                        break;
                    }
                    if (cert != null)
                    {
                        // A missing manufacturer or product element leaves that certificate object
                        // without UpdateCertificateFields having run on it.
                        QIMsgElement ManufacturerRawCert = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.Manufacturer_CA_Certificate);
                        ElteNor.ManufacturerCACert manufacturercert = new ElteNor.ManufacturerCACert();
                        if (ManufacturerRawCert != null) manufacturercert.UpdateCertificateFields(ManufacturerRawCert.PayloadBytes, null);

                        QIMsgElement ProductRawCert = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.PRODUCT_CA_CERTIFICATE);
                        ElteNor.ProductCACert productcert = new ElteNor.ProductCACert();
                        if (ProductRawCert != null) productcert.UpdateCertificateFields(ProductRawCert.PayloadBytes, null);

                        // Only the serial number field goes to the shared validator; the checks
                        // below then overwrite its verdict in most branches.
                        var certificateFieldsToValidate = new List<MsgDecodedEnum>
                        {
                             MsgDecodedEnum.SERIAL_NO,
                        };
                        ObjComm.objhelper.validateAuthenticationCertificateFields(testCase, manufacturercert, productcert, certificateFieldsToValidate);

                        // The serial is read as a decoded string from the product certificate. The
                        // first certificate's serial goes to SerialNumber1 and the second's to
                        // SerialNumber12 for the comparison after the loop.
                        string SerialNumber = productcert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.SERIAL_NO).DecodedData;

                        if (count > 1) SerialNumber12 = SerialNumber;
                        else SerialNumber1 = SerialNumber;

                        // A decoded string containing '-' fails at once and is reported exactly as
                        // received.
                        if (!SerialNumber.Contains('-'))
                        {
                            if (!String.IsNullOrEmpty(SerialNumber))
                            {
                                try
                                {
                                    var SerialNumberinbytes = productcert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.SERIAL_NO).Value;
                                    // decimal.Parse throws on a non-numeric string or on a value
                                    // beyond decimal range (about 29 digits), and the catch below
                                    // turns that into NotAccessible with "Invalid Serial number".
                                    decimal value = decimal.Parse(SerialNumber);
                                    var iniSerNumList = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                                    // Passes only if the parsed value is at least 1 and the raw
                                    // bytes are not nine 0xFF bytes; "0" fails here, and so does
                                    // the all-0xFF pattern whatever number it parses to.
                                    if (value >= 1 && !SerialNumberinbytes.SequenceEqual(iniSerNumList))
                                    {
                                        testCase.UpdateTestResult(TestResult.WorksAsExpected);
                                        // BitConverter joins bytes with dashes, so {0x01, 0x2A}
                                        // becomes "01-2A"; after Replace the description reads
                                        // "0x012A".
                                        var serialNumberString = BitConverter.ToString(SerialNumberinbytes.ToArray(), 0, SerialNumberinbytes.Count);
                                        serialNumberString = serialNumberString.Replace("-", "");
                                        testCase.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + serialNumberString);
                                    }
                                    else
                                    {
                                        testCase.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                                        var serialNumberString = BitConverter.ToString(SerialNumberinbytes.ToArray(), 0, SerialNumberinbytes.Count);
                                        serialNumberString = serialNumberString.Replace("-", "");
                                        testCase.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + serialNumberString);
                                    }

                                }
                                catch (Exception)
                                {
                                    testCase.UpdateTestResult(TestResult.NotAccessible);
                                    testCase.UpdateTestDesc("Invalid Serial number");
                                }
                            }
                            else
                            {
                                // An empty decoded serial is reported as an improper certificate,
                                // not as a failed check.
                                testCase.UpdateTestResult(TestResult.NotAccessible);
                                testCase.UpdateTestDesc("Received improper Leaf Certificate");
                            }
                        }
                        else
                        {
                            testCase.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                            testCase.UpdateTestDesc("Received Leaf Certificate's Serial Number is " + SerialNumber);
                        }
                    }
                    else
                    {
                        testCase.UpdateTestResult(TestResult.NotAccessible);
                        testCase.UpdateTestDesc($"Tester unable to find Certificate {count}");
                    }
                    // A PASS survives only when none of the branches above overwrote the
                    // validator's verdict; it is then rewritten to WorksAsExpected.
                    if (testCase.TestResult == TestResult.PASS)
                    {
                        testCase.UpdateTestResult(TestResult.WorksAsExpected);
                        testCase.UpdateTestDesc("Leaf certificate Serial Number is positive");
                    }

                    qITest.AddTest(testCase);

                }
                // The comparison runs only when at least two certificate messages were received. A
                // certificate that was null leaves its slot at the initial empty string, so two
                // null certificates compare equal and fail.
                if (_1266Payload?.Count > 1)
                {
                    // String inequality is ordinal and exact, so "0123" and "123" count as
                    // different serial numbers here.
                    if (SerialNumber1 != SerialNumber12)
                    {
                        testCase_134.UpdateTestResult(TestResult.WorksAsExpected);
                        testCase_134.UpdateTestDesc("Serial Numbers in certificates are different");
                    }
                    else
                    {
                        testCase_134.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                        testCase_134.UpdateTestDesc("Serial Numbers in Certificates are same");
                    }
                }
                else
                {
                    testCase_134.UpdateTestResult(TestResult.NotAccessible);
                    testCase_134.UpdateTestDesc("Tester unable to find two Certificates");
                }

                // testCase_134 is added whichever branch set it, so the comparison always appears
                // among the sub-results.
                qITest.AddTest(testCase_134);
                // If the parent still reads PASS after the sub-results are added, it is rewritten
                // to WorksAsExpected with a summary.
                if (qITest.TestResult == TestResult.PASS)
                {
                    qITest.UpdateTestResult(TestResult.WorksAsExpected);
                    qITest.UpdateTestDesc("Leaf certificates Serial numbers are unique and positive");
                }
            }
            catch (Exception ex)
            {
                // The loop's testCase is out of scope here, so the inherited test case is logged.
                // An exception stops further checks and skips the serial comparison, but
                // sub-results already added remain.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ConsoleAndFile, $"{testCase.TestCaseEnum.ToString()} --> ValidateTest()" + ex.ToString());
            }

            return ret;
        }
        /// <summary>
        /// Supplies waitforvalidMsgs with a status filter built from an empty element list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgEle = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgEle, 1);
        }

        /// <summary>
        /// Reads a DER header from the queue: tag 0x30 or 0x31, then a long-form length of one
        /// (0x81) or two (0x82) octets, then that many content bytes. The verdict goes into qITest,
        /// and every consumed byte is returned in order.
        /// </summary>
        private List<byte> GetCertificateRawData(QiDataResultsModel.QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> rawData = new List<byte>();
            // Two or fewer queued bytes return an empty list and leave qITest unchanged. The 0x82
            // branch dequeues two length bytes, so it needs at least four bytes in total.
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

                        // This evaluates as (byteCount1 << 8) | byteCount2; for 0x01 0x2C that is
                        // 256 + 44 = 300 content bytes.
                        int byteToDeque = byteCount1 << 8 | byteCount2;
                        rawData.AddRange(DequeCertainBytes(CertRawdata, byteToDeque));
                    }
                    //TotalLength encoded using more than one octet; first octet equal to 0x81
                    else if (element2 == 0x81)
                    {
                        isValid = true;

                        byte byteCount = CertRawdata.Dequeue();

                        rawData.Add(byteCount);
                        // A single length octet such as 0x40 requests 64 content bytes; this form
                        // can express at most 255.
                        rawData.AddRange(DequeCertainBytes(CertRawdata, byteCount));
                    }

                    // A valid tag with a short-form length (below 0x80), or with any long form
                    // other than 0x81 or 0x82, ends here after both header bytes were consumed.
                    if (isValid == false)
                    {
                        qITest.UpdateTestResult(TestResult.DoesNotWorkAsExpected);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.WorksAsExpected);
                        // Each byte is formatted as two upper-case hex digits, so 0x31 and 0x81
                        // read "0x31, 0x81".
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
        /// Takes exactly totalDequebytes bytes when at least that many are queued; otherwise it
        /// returns an empty list and leaves the queue as it was, so a truncated certificate yields
        /// only its header bytes.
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

/*
 * Runs an authentication capture against a power transmitter, then checks the leaf serial number
 * in each of the first two certificates it sent. ExecuteTestcase confirms authentication support
 * from configuration or from the operator, drives a remove-and-place cycle with caching on, and
 * stores the captured messages in qIvalidationhelpers. ValidateTest passes the first stored helper
 * to ValidateSubTest. ValidateSubTest reads certificate messages from
 * ObjComm.m_StrmSrv.AuthMsgList and adds one child result per certificate, plus one result that
 * compares the two serials. The last two methods read a length-prefixed certificate block off a
 * byte queue.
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
    /// ExecuteTestcase fills qIvalidationhelpers, which this class shares with its base type, and
    /// ValidateTest reads from that list. The two must therefore run in that order.
    /// </summary>
    public class PTX_APX_CONTENT_SERNUM : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Validation is never blocked here. Whether there is any captured data to check is decided
        /// in ValidateTest.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false on every path. The outcome is recorded on testCase.TestResultObject here
        /// and later by ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ret = false;
            bool bPTxSupportAuthentication = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AuthenticationSupport);
            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.None;
            // A false configuration value does not end the test. The operator is asked, and
            // answering Yes proceeds exactly as if support were configured.
            if (!bPTxSupportAuthentication)
            {
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                    bPTxSupportAuthentication = true;
            }
            if (bPTxSupportAuthentication)
            {
                // The service starts before the selection check and stops after it. It therefore
                // runs even when the test case is not selected and nothing is captured.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    // There are two capture paths. MPP_MOD uses the Communication coil with
                    // startTestCase_MPP; any other mode first selects Main_Coil and uses
                    // StartTestCase_V_1_3.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_MOD)
                    {
                        CoilType coilType = CoilType.Communication;
                        ObjComm.startTestCase_MPP(7, coilType, (MPP_TestCase_Phase)TestStepGroup.CC_1_PCE_2_NEG, true, true);
                        // Caching stays on only from before the remove/place cycle until the
                        // message snapshot has been stored in a helper.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        // Remove comes before Place. The wait that follows then collects messages
                        // from the new placement.
                        ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Default, true, true, false);
                        ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true, false);
                        // Waits, bounded by the ten-minute delay, for valid messages.
                        // Getupdatedmsgs then snapshots them into a helper tagged with the coil
                        // used; ValidateTest reads only the first helper.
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
                        // This path alone pauses between removal and placement.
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
                // Without authentication support the result is FAIL. ValidateTest keeps that FAIL
                // because no helper was stored.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return ret;
        }

        /// <summary>
        /// With no captured helper, a result that is not already FAIL becomes Invalid, while a FAIL
        /// set by ExecuteTestcase is kept. The returned flag comes from ValidateSubTest, which
        /// returns false on every path.
        /// </summary>
        public override bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if(testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return ret;
        }

        /// <summary>
        /// Ignores the helper argument and reads certificates from the stream service's shared
        /// AuthMsgList. Children are appended to qITest as each is finished, so if an exception is
        /// thrown, the children added before it remain.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            // This first instance is replaced inside the loop before it is used. qITest3 carries
            // the comparison of the two serials.
            QiDataResultsModel.QITestResult qITest1 = new QiDataResultsModel.QITestResult("Verify Product Unit Certificate", 1);
            QiDataResultsModel.QITestResult qITest2 = new QiDataResultsModel.QITestResult("Verify Leaf Certificate Serial Number", 2);
            QiDataResultsModel.QITestResult qITest3 = new QiDataResultsModel.QITestResult("Compare Leaf Certificate Serial Numbers", 2);

            try
            {
                // Both start empty. If a certificate message is null its slot stays empty, and two
                // empty slots compare equal in the check after the loop.
                string LeafCertificateSerialNum1 = "", LeafCertificateSerialNum2 = "";
                int l = 0;
                List<AuthMsg> lstAuthmsgs = ObjComm.m_StrmSrv.AuthMsgList;
                var lstAuthCertificates = lstAuthmsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                // Fewer than two certificates marks the parent Invalid but does not stop the loop,
                // so a single certificate still gets its own child result.
                if (lstAuthCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Invalid);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");

                }
                foreach (AuthMsg auth in lstAuthCertificates)
                {
                    // l is incremented before the limit check. As a result only the first two
                    // certificates are judged, and on a third the loop exits after creating a
                    // child that is never added.
                    l++;
                    qITest1 = new QiDataResultsModel.QITestResult(String.Format("Verify Certificate {0}", l), l);
                    if (l > 2)
                    {
                        break;
                    }
                    if (auth != null)
                    {
                        // Each certificate message may carry raw manufacturer and product-unit
                        // certificate bytes. A missing element leaves the matching certificate
                        // object as freshly constructed.
                        QIMsgElement ManufacturerElement = ObjComm.objhelper.GetQIdecodedElement(auth.msgElements, MsgDecodedEnum.MANUFACTURER_CERT_RAW_DATA);
                        ManufacturerCACert manufacturerCACert = new ManufacturerCACert();
                        if (ManufacturerElement != null)
                            manufacturerCACert.UpdateCertificateFields(ManufacturerElement.PayloadBytes);
                        QIMsgElement ProductElement = ObjComm.objhelper.GetQIdecodedElement(auth.msgElements, MsgDecodedEnum.PRODUCT_UNIT_CERT_RAW_DATA);
                        ProductCACert productCACert = new ProductCACert();
                        if (ProductElement != null)
                            productCACert.UpdateCertificateFields(ProductElement.PayloadBytes);

                        List<MsgDecodedEnum> lstRuleDecodedMsgs = new List<MsgDecodedEnum>
                        {
                            MsgDecodedEnum.LEAF_CERT_SERIAL_NUMBER
                        };
                        // Every branch below sets qITest1's result. Whenever SerialNum is read,
                        // the serial checks therefore decide this child's final result, not this
                        // call.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(qITest1, manufacturerCACert, productCACert, lstRuleDecodedMsgs);


                        string SerialNum = productCACert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.LEAF_CERT_SERIAL_NUMBER).DecodedData;
                        // The first certificate fills slot 1 and the second fills slot 2, since l
                        // never exceeds 2 at this point.
                        if (l > 1)
                            LeafCertificateSerialNum2 = SerialNum;
                        else
                            LeafCertificateSerialNum1 = SerialNum;

                        // A minus sign in the decoded text means a negative serial, which fails
                        // with the text shown. For example, "-5" fails here, "0" gets past this
                        // check but fails the at-least-one check below, and "17" passes.
                        if (!SerialNum.Contains('-'))
                        {
                            if (!string.IsNullOrEmpty(SerialNum))
                            {
                                try
                                {
                                    List<byte> SerialNumByteVal = productCACert.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.LEAF_CERT_SERIAL_NUMBER).Value;
                                    // decimal.Parse throws on text that is not a number or lies
                                    // beyond decimal's range. The catch below turns that into
                                    // Invalid for this child only, so the loop goes on.
                                    decimal SerialNumVal = decimal.Parse(SerialNum);
                                    List<byte> InvalidSerialNum = new List<byte> { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
                                    // The value must be at least one to pass. Either way, the
                                    // description shows the raw serial bytes as hex: bytes 01 2C
                                    // print as "01-2C" from BitConverter.ToString and become
                                    // "0x012C" once the dashes are removed.
                                    if (SerialNumVal >= decimal.One && SerialNumByteVal != InvalidSerialNum)
                                    {

                                        qITest1.UpdateTestResult(TestResult.PASS);
                                        string HexValue = BitConverter.ToString(SerialNumByteVal.ToArray(), 0, SerialNumByteVal.Count);
                                        HexValue = HexValue.Replace("-", "");
                                        qITest1.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + HexValue);
                                    }
                                    else
                                    {
                                        qITest1.UpdateTestResult(TestResult.FAIL);
                                        string HexValue = BitConverter.ToString(SerialNumByteVal.ToArray(), 0, SerialNumByteVal.Count);
                                        HexValue = HexValue.Replace("-", "");
                                        qITest1.UpdateTestDesc("Received Leaf Certificate's Serial Number is 0x" + HexValue);
                                    }
                                }
                                catch (Exception)
                                {
                                    qITest1.UpdateTestResult(TestResult.Invalid);
                                    qITest1.UpdateTestDesc("Invalid Serial number");
                                }

                            }
                            else
                            {
                                qITest1.UpdateTestResult(TestResult.Invalid);
                                qITest1.UpdateTestDesc("Received improper Leaf Certificate");
                            }
                        }
                        else
                        {
                            qITest1.UpdateTestResult(TestResult.FAIL);
                            qITest1.UpdateTestDesc("Received Leaf Certificate's Serial Number is " + SerialNum);
                        }

                    }
                    else

                    {
                        qITest1.UpdateTestResult(TestResult.Invalid);
                        qITest1.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", l));

                    }
                    // A passing child gets a summary description added after the hex one.
                    if (qITest1.TestResult == TestResult.PASS)
                    {
                        qITest1.UpdateTestResult(TestResult.PASS);
                        qITest1.UpdateTestDesc("Leaf certificate Serial Number is positive");
                    }
                    // Each processed certificate contributes one child, including ones left
                    // Invalid or FAIL.
                    qITest.AddTest(qITest1);
                }

                // The comparison needs at least two certificate messages. Different serial texts
                // pass and equal texts fail, which includes two empty slots.
                if (lstAuthCertificates?.Count > 1)
                {
                    if (LeafCertificateSerialNum1 != LeafCertificateSerialNum2)
                    {
                        qITest3.UpdateTestResult(TestResult.PASS);
                        qITest3.UpdateTestDesc("Serial Numbers in certificates are different");

                    }
                    else
                    {
                        qITest3.UpdateTestResult(TestResult.FAIL);
                        qITest3.UpdateTestDesc("Serial Numbers in Certificates are same");
                    }
                }
                else
                {
                    qITest3.UpdateTestResult(TestResult.Invalid);
                    qITest3.UpdateTestDesc("Tester unable to find two Certificates");
                }
                qITest.AddTest(qITest3);

                // The summary text is written only when the parent already reads PASS after its
                // children were added. How the children feed that result is decided inside
                // QITestResult.
                if (qITest.TestResult == TestResult.PASS)
                {
                    qITest.UpdateTestResult(TestResult.PASS);
                    qITest.UpdateTestDesc("Leaf certificates Serial numbers are unique and positive");
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation early and is only logged. The parent keeps whatever
                // children were added before it.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.RunTime, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return ret;
        }
        /// <summary>
        /// Builds a status message with no elements. Both capture paths hand it to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            return new StatusMessage(statusMessageElements, 1);
        }
        /// <summary>
        /// Reads one certificate block from the front of the queue. The first byte must be 0x30 or
        /// 0x31. It is followed by 0x82 and a two-byte length, or by 0x81 and a one-byte length,
        /// and then that many content bytes. The returned list holds the header plus content, and
        /// the verdict on the header is written into qITest.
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
                // Any other first byte fails and returns only the two header bytes already taken.
                if (val_1 == 0x30 || val_1 == 0x31)
                {
                    if (val_2 == 0x82)
                    {
                        matchFound = true;
                        byte byte_1 = CertRawdata.Dequeue();
                        byte byte_2 = CertRawdata.Dequeue();
                        CertBytes.Add(byte_1);
                        CertBytes.Add(byte_2);
                        // The two length bytes are big-endian: 0x01 and 0x2C give 256 + 44 = 300
                        // content bytes.
                        int totalBytes = byte_1 << 8 | byte_2;
                        CertBytes.AddRange(DequeCertainBytes(CertRawdata, totalBytes));

                    }
                    else if (val_2 == 0x81)
                    {
                        matchFound = true;
                        byte byte_1 = CertRawdata.Dequeue();
                        CertBytes.Add(byte_1);
                        CertBytes.AddRange(DequeCertainBytes(CertRawdata, byte_1));
                    }
                    // A second byte other than 0x81 or 0x82 reaches here with no length read and
                    // fails, returning just the two header bytes.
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
        /// Takes exactly totalDequebytes bytes from the front of the queue, or none at all if it
        /// holds fewer. In that case the queue is left untouched and the caller's list holds only
        /// the header.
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

/*
 * Checks the structure of the certificate chain a power transmitter sends during authentication.
 * ExecuteTestcase captures traffic the same way as the attribute test, and ValidateTest then calls
 * ValidateSubTest on the recorded CERTIFICATE messages. For each of at most two messages,
 * ValidateSubTest copies the payload into a queue and drops the opcode. It checks a two-byte
 * length field, compares the next 32 bytes with a fixed root hash, then reads a manufacturer CA
 * and a product unit certificate in that order. Each step consumes bytes from the same queue, so
 * the order of these reads decides where every later read begins.
 */
using AppFrameWork;
using TelroTra;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Security.Cryptography;
using PacketModuleLib;
using LordeLix;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// Produces up to five sub-results per certificate: chain length, root hash, manufacturer CA
    /// header, product certificate header, and a field check listed only when it does not pass.
    /// </summary>
    public class PTX_APX_CONTENT_CHAIN : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            return;
        }

        /// <summary>
        /// Fixed 32-byte reference compared byte for byte with the root hash at the start of each
        /// chain.
        /// </summary>
        public readonly byte[] rootCertHash_Cts = new byte[32]
        {
          161,
          117,
          158,
          204,
          160,
          190,
          59,
          133,
          1,
          24,
          24,
          62,
          214,
          205,
          214,
          212,
          165,
          219,
          125,
          131,
          230,
          253,
          14,
          111,
          71,
          92,
          228,
          187,
          110,
          160,
          20,
          36
        };

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            var res = false;
            bool Supports_Authentication = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Supports_Authentication);

            DialogResult dialogRes = DialogResult.None;

            if (!Supports_Authentication)
            {
                dialogRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dialogRes == DialogResult.Yes)
                    Supports_Authentication = true;
            }

            // The capture sequence matches the attribute test: MPP uses coil G in the
            // error-response phase, and other modes use coil F with caching on for the capture.
            if (Supports_Authentication)
            {
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coilType = CoilType.COIL_G;
                        ObjComm.startTestCase_MPP((int)MPP_System_Mode.MPP_mode_GPP_WPTTR, coilType, MPP_TestCase_Phase.MPPFSK_PTxErrorResponse, true);

                        ObjComm.Pol_UserInteractions(TestAction.place, CoilType.COIL_A, true);
                        ObjComm.Pol_UserInteractions(TestAction.remove, coilType, true);

                        // Waits up to the ten-minute timing parameter; the stored helper is what
                        // lets ValidateTest tell a finished capture from a missing one.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL_F);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        ObjComm.StartTestCase_V_1_3(3, CoilType.COIL_F, SectionID.FSKCommunications, false);
                        ObjComm.Pol_UserInteractions(TestAction.place, CoilType.COIL_A, true);
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.COIL_F, true);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL_F));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // The NotSelected result set here keeps ValidateTest from reporting a FAIL when
                // nothing was captured.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }
            return res;
        }

        public override bool ValidateTest()
        {
            var vRes = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is used, and ValidateSubTest takes its messages from the
                // stream service's authentication list.
                vRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return vRes;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var vRes = false;
            try
            {
                int i = 0;
                var cmsgs = ObjComm.m_StrmSrv.AuthMsgList;

                var certMsgs = cmsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);
                // Too few certificates fails the overall test, but any certificates that are
                // present are still parsed below.
                if (certMsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (var qimsg in certMsgs)
                {
                    i++;
                    // The four sub-results get fixed ordinals 1 to 4 for every certificate, and
                    // they are created before the limit check, so a third message stops the loop.
                    var vResult = new QITestResult($"Verify Certificate {i} Chain length", 1);
                    var vResult1 = new QITestResult($"Verify Root Certificate Hash {i}", 2);
                    var vResult2 = new QITestResult($"Verify Manufacturer CA {i}", 3);
                    var vResult3 = new QITestResult($"Verify Product Unit Certificate {i}", 4);
                    if (i > 2)
                        break;
                    if (qimsg != null)
                    {
                        // Ordinal 0; this result is added only when the field check does not pass.
                        var vResult4 = new QITestResult($"Verify Certificate {i}", 0);

                        var logMsgElement = ObjComm.objhelper.GetQIdecodedElement(qimsg.msgElements, MsgDecodedEnum.Update_Control_Data);
                        // The queue lets the helper methods below consume the chain in order,
                        // leaving the payload list itself unchanged.
                        var tempQueue = new Queue<byte>();
                        foreach (var bt in qimsg.Payload)
                        {
                            tempQueue.Enqueue(bt);
                        }
                        // Remove Op_Code
                        tempQueue.Dequeue();
                        // Example: with payload bytes 1 and 2 equal to 0x01 0x2C, Cal is 300,
                        // which matches only a 301-byte payload; every byte after the opcode
                        // counts, including these two length bytes.
                        int Cal = (qimsg.Payload[1] << 8) | qimsg.Payload[2];
                        if (Cal == (qimsg.Payload.Count - 1))
                        {
                            vResult.UpdateTestResult(TestResult.Info);
                            vResult.UpdateTestDesc("Certificate Chain length[" + (qimsg.Payload.Count - 1) + "] matches with first 2 bytes[" + Cal + "]");
                        }
                        else
                        {
                            // A length mismatch is recorded as NotSelected, but parsing continues
                            // with the same queue.
                            vResult.UpdateTestResult(TestResult.NotSelected);
                            vResult.UpdateTestDesc("Certificate Chain length[" + (qimsg.Payload.Count - 1) + "] not matched with first 2 bytes[" + Cal + "]");
                        }

                        // Remove 2 bytes
                        tempQueue.Dequeue();
                        tempQueue.Dequeue();

                        // Here we have Certificates..
                        var rootCertHash = DequeCertainBytes(tempQueue, 32);
                        SHA256 sha256Hash = SHA256.Create();
                        // When fewer than 32 bytes remain, rootCertHash is empty, which
                        // compareRootHash reports as a mismatch.
                        compareRootHash(vResult1, rootCertHash, this.rootCertHash_Cts.ToList());

                        // The manufacturer CA is read first and the product certificate from the
                        // bytes left after it. If the first header is rejected only two bytes are
                        // consumed, so the second read starts inside the first certificate.
                        var mfrCaCert = new ManufacturerCACert();
                        mfrCaCert.UpdateCertificateFields(GetCertificateRawData(vResult2, tempQueue));
                        var productCaCert = new ProductCACert();
                        productCaCert.UpdateCertificateFields(GetCertificateRawData(vResult3, tempQueue));

                        // Called without a field list, unlike the attribute test, which restricts
                        // the check to three fields.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(vResult4, mfrCaCert, productCaCert);

                        if (!(vResult4.TestResult == TestResult.PASS))
                            qITest.AddTest(vResult4);

                        // Sub-results are always added in this order: length, root hash,
                        // manufacturer CA, product certificate.
                        qITest.AddTest(vResult);
                        qITest.AddTest(vResult1);
                        qITest.AddTest(vResult2);
                        qITest.AddTest(vResult3);
                    }
                    else
                    {
                        // A null message marks the whole test NotSelected instead of adding
                        // sub-results.
                        qITest.UpdateTestResult(TestResult.NotSelected);
                        qITest.UpdateTestDesc($"Tester unable to find Certificate{i}");
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " --> ValidateTest()" + e);
                // Unlike the attribute test, a parse exception also fails the overall test.
                // Example: a queue holding 30 82 01 passes the length check, but the fourth
                // Dequeue throws on the empty queue and control lands here.
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Certificate chain could not be parsed, the downloaded content is incomplete or malformed");
            }
            return vRes;
        }
        /// <summary>
        /// Any mismatch, or a chain hash shorter than RootCA, marks the result Not_Selected and
        /// stops the comparison. The equality description is added only when every byte matched.
        /// </summary>
        private void compareRootHash(QITestResult qitest, List<byte> ChainRootHash, List<byte> RootCA)
        {
            if (ChainRootHash.Count < RootCA.Count)
            {
                qitest.UpdateTestResult(TestResult.NotSelected);
                qitest.UpdateTestDesc("Root Certificate Hash in the chain is shorter than expected");
                return;
            }
            // Each matching byte sets Info; a mismatch overwrites it with NotSelected and stops,
            // so the result after the loop shows whether the whole hash matched.
            for (int i = 0; i < RootCA.Count; i++)
            {
                if (ChainRootHash[i] != RootCA[i])
                {
                    qitest.UpdateTestResult(TestResult.NotSelected);
                    qitest.UpdateTestDesc("Root CA Certificate is different from Root Certificate Hash");
                    break;
                }
                else
                {
                    qitest.UpdateTestResult(TestResult.Info);
                }
            }

            if (qitest.TestResult == TestResult.Info)
                qitest.UpdateTestDesc("Root CA Certificate and Root Certificate Hash are equal");
        }

        /// <summary>
        /// Same DER header handling as the attribute test. Example: 30 81 40 takes 64 body bytes
        /// and returns 67 in all; 30 82 01 F4 takes 500 and returns 504. A queue of three bytes or
        /// fewer returns an empty list and leaves the result untouched.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            var listBytes = new List<byte>();

            // As in the attribute test, the 0x81 and 0x82 long-form lengths are accepted.
            if (CertRawdata.Count > 2)
            {
                var bt1 = CertRawdata.Dequeue();
                listBytes.Add(bt1);
                var bt2 = CertRawdata.Dequeue();
                listBytes.Add(bt2);
                var validCertificate = false;
                // A rejected header still consumes its two bytes, which shifts where the next
                // certificate read starts.
                if (bt1 == 0x30 || bt1 == 0x31)
                {
                    if (bt2 == 0x82)
                    {
                        validCertificate = true;
                        var bt3 = CertRawdata.Dequeue();
                        var bt4 = CertRawdata.Dequeue();
                        listBytes.Add(bt3);
                        listBytes.Add(bt4);
                        var firstBytes = (bt3 << 8) | bt4;
                        listBytes.AddRange(DequeCertainBytes(CertRawdata, firstBytes));
                    }
                    else if (bt2 == 0x81)
                    {
                        validCertificate = true;
                        var bt3 = CertRawdata.Dequeue();
                        listBytes.Add(bt3);
                        listBytes.AddRange(DequeCertainBytes(CertRawdata, bt3));
                    }
                    if (!validCertificate)
                    {
                        qITest.UpdateTestResult(TestResult.NotSelected);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.Info);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + bt1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + bt2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.NotSelected);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return listBytes;
        }

        /// <summary>
        /// Returns the requested bytes only when enough remain; otherwise it returns an empty list
        /// without dequeuing. This is why a short root hash reaches compareRootHash empty.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            var extractCertificateBytes = new List<byte>();
            try
            {
                if (QueRawdata.Count >= totalDequebytes)
                {
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        extractCertificateBytes.Add(QueRawdata.Dequeue());
                    }
                }
            }
            catch (Exception)
            {
            }
            return extractCertificateBytes;
        }

        /// <summary>
        /// Passed to waitforvalidMsgs during capture; the status message is built with no elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tmpMessageElements = new List<StatusMessageElement>();

            StatusMessage sm = new StatusMessage(tmpMessageElements, 1);
            return sm;
        }
    }
}

using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    /// <summary>
    /// Test case that captures the certificate chain downloads and checks, for up to two of them,
    /// the chain length, the root hash and the manufacturer and product certificates.
    /// </summary>
    public class PTX_APX_CONTENT_CHAIN : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            // optional api which user can override. If required, can write any pre-execution code right here like making sure to set the required optional FW commands etc.
        }

        public override bool PreValidationCheck()
        {
            // not required to override

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;

            // The configuration value decides applicability; the operator is only asked when it is
            // false.
            var PropTestsupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.DeviceSupportsAuthentication);
            DialogResult dgRes = DialogResult.None;
            if (!PropTestsupport)
            {
                dgRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?",
                                                                                             "",
                                                                                             MessageBoxButtons.YesNo,
                                                                                             MessageBoxIcon.Asterisk
                                                                                             );
                if (dgRes == DialogResult.Yes) PropTestsupport = true;
            }


            // When neither the configuration nor the operator confirms support, no capture runs
            // and the case is marked FAIL.
            if (PropTestsupport)
            {


                #region SETUP
                

                ObjComm.Start_Service(testCase.TestId.ToString());

              

                #endregion SETUP

                #region RUN



                // Capture only runs for a selected case, but the service is still started and
                // stopped either way.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        //FC.03  X+ * MPP
                        //FC.03  XA * MPP
                        //FC.03  XB * MPP

                        CoilType coilType = CoilType.coilX1;

                       //Configure Product to run MPP926 Power Transfer Phase
                        ObjComm.startTestCase_MPP(7, coilType: coilType, enPhase: MPP_TestCase_Phase.MPP926_PowerTransferPhase, sendDefaultReport: true, continuousSS : true, null, 0, 0, false, true, -1);

                        // Caching stays enabled for the whole MPP capture window and is turned off
                        // again once the messages are collected.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.DisconnectLoad, CoilType.coilL);
                        ObjComm.Pol_UserInteractions(TestAction.RemoveObject, coilType);

                        //Get All the relavant packets
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Only one helper is added per run, and ValidateTest reads index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.normal,  coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                    }
                    else
                    {
                        // The non-MPP path always uses coil X0 for selection, test start and
                        // object removal.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.coilX0);
                        ObjComm.StartTestCase_V_1_3(3, coilType: CoilType.coilX0, ID: SectionID._4_3_2);
                        ObjComm.Pol_UserInteractions(TestAction.DisconnectLoad, CoilType.coilL);
                        // A 500 ms pause separates disconnecting the load from removing the
                        // object.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.RemoveObject, CoilType.coilX0);

                        //Get All the relavant packets
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.normal, CoilType.coilX0));
                    }
                }
                

                #endregion RUN

                #region COMMON FUNCTIONS
                #endregion COMMON FUNCTIONS

                #region CLEANUP

                ObjComm.Stop_Service(testCase.TestId.ToString());

                
                #endregion CLEANUP

            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return bRetVal;
        }

        /// <summary>
        /// With no captured helper, the result becomes INCOMPLETE unless ExecuteTestcase already
        /// set FAIL.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;
            #region VALIDATION

            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest always returns false, so the outcome lives in the result object,
                // not in bRetVal.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            #endregion VALIDATION

            return bRetVal;
        }

        /// <summary>
        /// The certificates are read from the stream service's AuthMsgList, not from the passed
        /// helper.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                int certCount = 0;
                List<AuthMsg> allMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Only ContentDownload messages are kept; FindAll returns an empty list rather
                // than null.
                List<AuthMsg> authmsgs = allMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.ContentDownload );

                //if even one cert sent is not received by the tester fail this test case and atleast 2 cert needs to be sent by 2 different WPC approved PTx products from same manufacturer are needed
                if (authmsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (var cert in authmsgs)
                {
                    // Counting and building the results happen before the limit check, so a third
                    // certificate only creates results that are thrown away.
                    certCount++;
                    QITestResult testResult = new QITestResult(string.Format("Verify Certificate {0} Chain length", certCount), 1);
                    QITestResult roothash = new QITestResult(string.Format("Verify Root Certificate Hash {0}", certCount), 2);
                    QITestResult Manufac = new QITestResult(string.Format("Verify Manufacturer CA {0}", certCount), 3);
                    QITestResult ProductRsp = new QITestResult(string.Format("Verify Product Unit Certificate {0}", certCount), 4);

                    //Validate only two certificates sent to the tester 
                    if (certCount > 2) break;

                    if (cert != null)
                    {
                        QITestResult AuthCert = new QITestResult(string.Format("Verify Certificate {0}", certCount));
                        //Tag70_Authentication_Content_Download_TagData
                        var validMsgs = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.Authentication_Content_Download_TagData);
                        //Decode the Certificate sent from Tester(PTx Product).Remove the 1st byte is used to identify that the certificate is sent in chunks and is not needed.
                        Queue<byte> CertRawdata = new Queue<byte>();
                        
                        // Payload layout: tag byte, two length bytes, a 32-byte root hash, then
                        // the manufacturer and product certificates.
                        foreach (byte rawByte in cert.Payload)
                        {
                            CertRawdata.Enqueue(rawByte);
                        }

                        //Remove Tag byte
                        CertRawdata.Dequeue();

                        //Take the Length bytes Certificate[1] ---> Certificate[2]
                        int certificateLength = (cert.Payload[1] << 8) | (cert.Payload[2]);

                        if (certificateLength == cert.Payload.Count - 1)
                        {
                            testResult.UpdateTestResult(TestResult.PASS);
                            testResult.UpdateTestDesc("Certificate Chain length[" + (cert.Payload.Count - 1).ToString() + "] matches with first 2 bytes[" + certificateLength.ToString() + "]");
                        }
                        else
                        {
                            testResult.UpdateTestResult(TestResult.FAIL);
                            testResult.UpdateTestDesc("Certificate Chain length[" + (cert.Payload.Count - 1).ToString() + "] not matched with first 2 bytes[" + certificateLength.ToString() + "]");
                        }

                        //Remove Length bytes
                        CertRawdata.Dequeue(); CertRawdata.Dequeue();

                        //Extract Root Cert Hash
                        List<byte> ChainRootHash = DequeCertainBytes(CertRawdata, 32);

                        //Validate Root Cert Hash with the Hash of cts RootCA Certificate
                        compareRootHash(roothash, ChainRootHash, rootCertHash_Cts.ToList());

                        //Check for Manufacturer CA
                        ManufacturerCACert manufacturerCACert = new ManufacturerCACert();
                        // Both certificates are read from the same queue in order, so the
                        // manufacturer certificate must be consumed before the product
                        // certificate.
                        manufacturerCACert.UpdateCertificateFields(GetCertificateRawData(Manufac, CertRawdata), null);

                        //Check for Product Certificate/Unit
                        ProductCACert productCert = new ProductCACert();
                        productCert.UpdateCertificateFields(GetCertificateRawData(ProductRsp, CertRawdata), null);

                        //Decode you certificate validation. All Are mandatory fields.
                         ObjComm.objhelper.validateAuthenticationCertificateFields( AuthCert, manufacturerCACert, productCert);
                        // The combined field check is reported only when it actually set a result.
                        if (AuthCert.TestResult != TestResult.NA)
                            qITest.AddTest(AuthCert);
                        qITest.AddTest(testResult);
                        qITest.AddTest(roothash);
                        qITest.AddTest(Manufac);
                        qITest.AddTest(ProductRsp);
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc(string.Format("Tester unable to find Certificate{0}", certCount));
                    }
                }


            }
            catch (Exception e)
            {
                // Any parse failure, such as dequeuing from an empty queue on a short payload, is
                // logged and marks the test FAIL; results already added stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ENABLED, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Certificate chain could not be parsed, the downloaded content is incomplete or malformed");

            }

            return bRetVal;
        }

        /// <summary>
        /// Compares over the length of RootCA and indexes ChainRootHash at each position; a
        /// short chain hash is reported as FAIL.
        /// </summary>
        private void compareRootHash(QITestResult qitest, List<byte> ChainRootHash, List<byte> RootCA)
        {
            if (ChainRootHash.Count < RootCA.Count)
            {
                qitest.UpdateTestResult(TestResult.FAIL);
                qitest.UpdateTestDesc("Root Certificate Hash in the chain is shorter than expected");
                return;
            }
            for (int i = 0; i < RootCA.Count; i++)
            {
                if (ChainRootHash[i] != RootCA[i])
                {
                    qitest.UpdateTestResult(TestResult.FAIL);
                    qitest.UpdateTestDesc("Root CA Certificate is different from Root Certificate Hash");
                    break;
                }
                // PASS is set again on every matching byte, so it stands only when no byte
                // differed.
                qitest.UpdateTestResult(TestResult.PASS);
            }
            if (qitest.TestResult == TestResult.PASS)
                qitest.UpdateTestDesc("Root CA Certificate and Root Certificate Hash are equal");
        }


        /// <summary>
        /// Reads one DER element: a SEQUENCE or SET tag, 0x81 or 0x82, and a one- or two-byte
        /// length; the element bytes are returned with their header bytes included.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> CaeritifcateData = new List<byte>();
            // With two or fewer bytes left, nothing is read, an empty list is returned and the
            // result is left unchanged.
            if (CertRawdata.Count > 2)
            {
                //Take the first two bytes 48  or 49, 82 As per ITU if not terminate the test.
                //As per ITU first byte--> b00110000 or b00110001 . 7th bit-->1 Indefinite Length, 8th bit-->1 Length >127 bytes
                //The Second byte is is number of bytes taken to identify the length of the certificable
                //If not reamining bytes of the length. In our second case 2(Length Bytes)+(8Bytes Content length)=10
                //Manuf.crt 268 ,prducertCert--> 233 bytes Hexa(0x109) =268
                //Prod.crt  (0xe9)
                int Len1 = CertRawdata.Dequeue();
                CaeritifcateData.Add((byte)Len1);

                int Len2 = CertRawdata.Dequeue();
                CaeritifcateData.Add((byte)Len2);
                bool bRetvalForLen = false;

                // 0x30 is a DER SEQUENCE and 0x31 a SET.
                if (Len1 == 0x30 || Len1 == 0x31)
                {
                    //Check if the second byte represents the length of remaining certificate under one length byte
                    if (Len2 == 0x82)
                    {
                        bRetvalForLen = true;
                        //Two length bytes
                        var CertLength1 = CertRawdata.Dequeue();
                        var CertLength2 = CertRawdata.Dequeue();
                        CaeritifcateData.Add(CertLength1);
                        CaeritifcateData.Add(CertLength2);

                        //Certificate chain Length Top 2 bytes
                        int CertRemdataLen = (CertLength1 << 8) | (CertLength2);

                        //Extract certificates based on certificate chain length
                        CaeritifcateData.AddRange(DequeCertainBytes(CertRawdata, CertRemdataLen));
                    }
                    else if (Len2 == 0x81)
                    {
                        bRetvalForLen = true;
                        //One length byte
                        var CertLength1 = CertRawdata.Dequeue();
                        CaeritifcateData.Add(CertLength1);

                        //Extract certificates based on certificate length
                        CaeritifcateData.AddRange(DequeCertainBytes(CertRawdata, CertLength1));
                    }
                    if (bRetvalForLen == false)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc(string.Format("The first two bytes of Certificate contain {0}", "0x" + Len1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + Len2.ToString("X").PadLeft(2, '0').ToUpper()));
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }

            }

            return CaeritifcateData;
        }

        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> Certificate = new List<byte>();
            try
            {
                // The request is all or nothing: either every requested byte is dequeued or none
                // is.
                if (QueRawdata.Count >= totalDequebytes)
                {
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        Certificate.Add(QueRawdata.Dequeue());
                    }
                }
            }
            catch (Exception) { }

            return Certificate;
        }


        /// <summary>
        /// A status message with no optional elements; it is passed to the capture wait call.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> optionalMsgs = new List<StatusMessageElement>();
            StatusMessage stsMsg = new StatusMessage(optionalMsgs, 1);

            return stsMsg;
        }

        /// <summary>
        /// Expected 32-byte root hash that every downloaded chain must match.
        /// </summary>
        public readonly byte[] rootCertHash_Cts = { 0xA1, 0x75, 0x9E, 0xCC, 0xA0, 0xBE, 0x3B, 0x85, 0x01, 0x18, 0x18, 0x3E, 0xD6, 0xCD, 0xD6, 0xD4, 0xA5, 0xDB, 0x7D, 0x83, 0xE6, 0xFD, 0x0E, 0x6F, 0x47, 0x5C, 0xE4, 0xBB, 0x6E, 0xA0, 0x14, 0x24 };
    }

}

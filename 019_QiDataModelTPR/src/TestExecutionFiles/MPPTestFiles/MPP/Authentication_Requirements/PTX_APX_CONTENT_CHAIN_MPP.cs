/*
 * Runs one authentication capture on a power transmitter and then checks the certificate chains it
 * sent. ExecuteTestcase gets consent from configuration or from a Yes/No prompt, and then drives
 * an MPP test case on coil PTU_A11. It waits for the operator and the messages, and stores the
 * captured messages as a QIvalidationhelper. ValidateTest passes the first helper to
 * ValidateSubTest. For up to two certificate messages, ValidateSubTest reads the payload through
 * one shared byte queue in a fixed order: header byte, two length bytes, the 32-byte root hash,
 * the manufacturer certificate, then the product certificate. Compare_ManufacturerCA_Data then
 * checks that the manufacturer CA payloads of the first two certificates match.
 */
using AppFrameWork;
using LordeLix;
using JSONMapperEngine;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements
{
    //The PTx transmits the CERTIFICATE sub-packets during Authentication Phase.
    public class PTX_APX_CONTENT_CHAIN_MPP : TCExecutionAbstract
    {
        #region Declarations
        /// <summary>
        /// Expected 32 bytes that compareRootHash checks against the 32 bytes that follow the
        /// header and length bytes of each certificate chain payload. The same array is used for
        /// every chain.
        /// </summary>
        public readonly byte[] rootCertHash_Cts = new byte[32] { 0XA1, 0X75, 0X9E, 0XCC, 0XA0, 0XBE
                                                                , 0X3B, 0X85, 0X01, 0X18, 0X18, 0X3E
                                                                , 0XD6, 0XCD, 0XD6, 0XD4, 0XA5, 0XDB
                                                                , 0X7D, 0X83, 0XE6, 0XFD, 0X0E, 0X6F
                                                                , 0X47, 0X5C, 0XE4, 0XBB, 0X6E, 0XA0
                                                                , 0X14, 0X24 };
        #endregion
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this class never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execute test case
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // The configured value decides consent first; the operator is asked only when it comes
            // back false.
            bool empConsent = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.QITestSuiteTclAuthAPImodel, null);
            DialogResult dlgRes = DialogResult.None;
            if (!empConsent)
            {
                // Only a Yes answer sets consent. Any other answer skips the run, and the test is
                // marked FAIL with an applicability note.
                dlgRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false);
                if (dlgRes == DialogResult.Yes)
                    empConsent = true;

            }
            if (empConsent)
            {
                // Start_Service and Stop_Service bracket the run under the test id. Stop_Service
                // runs even when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                // Only a selected test case drives the hardware and adds a validation helper. If
                // nothing is added, ValidateTest reports TestNotSupported unless the result is
                // already FAIL.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType ptCoil = CoilType.PTU_A11;

                    // Starts the 5W authentication phase on coil PTU_A11 with the constants and
                    // flags shown. The same coil value is later stored in the validation helper.
                    ObjComm.startTestCase_MPP(7, ptCoil, MPP_TestCase_Phase.Phase3_2_4_Power_Tx_Supporting_Authentication_5W, true, true);

                    // Caching doesn't work in collect data scenario. The same start packet messages are sent to Apx
                    if (QIHelper.QIAppmode == QIAppMode.Rec_WatchAndSave_mode)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                    //wait till user places APx on the PTx
                    ObjComm.Pol_UserInteractions(TestAction.Trigger_UserAction, CoilType.PRU_Base, true, true);
                    // place the APX on to Coil A11.
                    ObjComm.Pol_UserInteractions(TestAction.Remove_UserAction, ptCoil, true, true);
                    // Waits for valid messages using the ten-minute delay, the current firmware
                    // message update count, and the status message from AddStatusMsgs, whose
                    // element list is empty.
                    ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    //compile  all the msgs of test execution for Validation 
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.异Milli_Sec, ptCoil));

                    // Turns caching back off after collection in record mode, matching the enable
                    // call made before the user actions.
                    if (QIHelper.QIAppmode == QIAppMode.Rec_WatchAndSave_mode)
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            else
            {
                // Without consent, the result is FAIL here. ValidateTest keeps that FAIL because
                // no helper was added.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            return status;
        }

        public override bool ValidateTest()
        {
            {
                bool status = false;


                // Only the first stored helper is validated. Each selected run of ExecuteTestcase
                // adds one.
                if (qIvalidationhelpers.Count > 0)
                {
                    status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Re-applies, through UpdateTestResult, whatever result ValidateSubTest left
                    // on the same result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.TestNotSupported);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }
                return status;
            }
        }

        /// <summary>
        /// <para>Test Number TestStep TS Section 2.1.3.1</para>
        /// <para>Test Variable:</para>
        /// <para>Pass Criterion <br> 2. The Product-Unit id in the certificates from the two Power Transmitter Products supporting Authentication from the same manufacturer must be different. </br></para>
        /// <para>Special Remarks: Prerequisites</para>
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            // itest5 holds the cross-chain manufacturer comparison. It is added to the result only
            // when it ends as PASS or FAIL.
            QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Compare Manufacturer certificate in first and second chain", 5);

            try
            {
                //for sub test step 4
                int ChainId = 0;
                // Starts from every captured authentication message and keeps those after the
                // helper's final execution count. It then keeps only certificate messages that
                // GetValidCertificates accepts.
                List<AuthMsg> authMessages = ObjComm.m_StrmSrv.AuthMsgList;
                authMessages = ObjComm.obj_MPPhelper.GetAuthMessageAfterFinalExeCount(qIvalidationhelper, authMessages);
                var allCertificates = authMessages.FindAll(x => x.AuthMsgType == AuthenticationMsgType.SNDN_AUTH_CERTIFICATE);
                allCertificates = ObjComm.objhelper.GetValidCertificates(allCertificates);

                // With fewer than two certificates, the whole test is marked TestNotSupported, but
                // any certificate found is still checked below.
                if (allCertificates?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.TestNotSupported);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun", -1);
                }

                foreach (var certificateData in allCertificates)
                {
                    // ChainId counts from 1. The third certificate creates its subtest objects and
                    // then breaks out, so at most two chains are checked.
                    ChainId++;
                    QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Certificate {ChainId} Chain length", 1);
                    QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Root Certificate Hash {ChainId}", 2);
                    QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Manufacturer CA {ChainId}", 3);
                    QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Product Unit Certificate {ChainId}", 4);
                    if (ChainId > 2)
                    {
                        break;
                    }
                    if (certificateData != null)
                    {
                        // itest0 receives the certificate format check and is added only if that
                        // check gave it a result.
                        QITestResult itest0 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $"Verify Certificate {ChainId}", 0);

                        //step 1:The CERTIFICATE_CHAIN_LENGTH field must reflect the length of the certificate chains beginning with the appropriate Root Certificate.
                        var wpcPtxCertificateChain = ObjComm.objhelper.GetQIdecodedElement(certificateData.msgElements, MsgDecodedEnum.CERTIFICATE_CHAIN);
                        // The payload is copied into a queue so that each later step consumes its
                        // own bytes in order. Step order therefore matters.
                        Queue<byte> wpcPtxCertificateChainbytes = new Queue<byte>();
                        foreach (var b in certificateData.Payload) { wpcPtxCertificateChainbytes.Enqueue(b); }
                        // Drops the first payload byte, the chain header, before the length is
                        // checked.
                        wpcPtxCertificateChainbytes.Dequeue();//0x84 for Cert_Chain header

                        // The chain length is big-endian in payload bytes 1 and 2. For example,
                        // 0x01 then 0x2C gives 300, which passes only if the payload holds 301
                        // bytes: the header byte plus 300 bytes, including the two length bytes.
                        int certificateChainLength = (certificateData.Payload[1] << 8) | certificateData.Payload[2];
                        //need to consider only -> Certificate_chain_length bytes(from 3rd byte)
                        if (certificateChainLength == certificateData.Payload.Count - 1)
                        {
                            // Both descriptions show the compared numbers so a mismatch can be
                            // read directly from the result.
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc($"Certificate Chain length[" + (certificateData.Payload.Count - 1) +
                                $"] matches with first 2 bytes[" + certificateChainLength + "]", -1);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.FAIL);
                            itest1.UpdateTestDesc($"Certificate Chain length[" + (certificateData.Payload.Count - 1) +
                                $"] not matched with first 2 bytes[" + certificateChainLength + "]", -1);
                        }

                        //step 2:The PTx shall transmit the Root Certificate used to generate the Root Certificate Hash.
                        //Remove the first 2 bytes[84 XX] from the chain
                        wpcPtxCertificateChainbytes.Dequeue();
                        // After this second removal, the queue starts at the root certificate
                        // hash.
                        wpcPtxCertificateChainbytes.Dequeue();
                        // If fewer than 32 bytes remain, an empty list is returned, which
                        // compareRootHash reports as FAIL.
                        List<byte> rootHashOfChainZero = DequeCertainBytes(wpcPtxCertificateChainbytes, 32);

                        SHA256 Srootcert = SHA256.Create();
                        // Compares the 32 bytes just removed with rootCertHash_Cts. From here the
                        // queue starts at the manufacturer certificate.
                        compareRootHash(itest2, rootHashOfChainZero, rootCertHash_Cts.ToList());

                        //step 3:The Root CA must contain an ECDSA public key on the NIST P-256 curve formatted as defined by IEEE P1363-2000.
                        ManufacturerCACert manufacturerCertificateData = new ManufacturerCACert();
                        // The manufacturer certificate must be read before the product
                        // certificate, because both come off the same queue. Each read records its
                        // header check in its own subtest.
                        manufacturerCertificateData.UpdateCertificateFields(GetCertificateRawData(itest3, wpcPtxCertificateChainbytes));
                        ProductCACert productCertificateData = new ProductCACert();
                        productCertificateData.UpdateCertificateFields(GetCertificateRawData(itest4, wpcPtxCertificateChainbytes));

                        //step 4:The certificate format shall comply with Table 30 - Certificate Format.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(itest0, manufacturerCertificateData, productCertificateData);
                        // A format subtest that was never evaluated is left out, so only real
                        // checks reach the report.
                        if (itest0.TestResult != TestResult.NOT_EXECUTED)
                            qITest.AddTest(itest0);
                        // The chain length, root hash and both certificate subtests are added for
                        // every non-null certificate, whatever their results.
                        qITest.AddTest(itest1);
                        qITest.AddTest(itest2);
                        qITest.AddTest(itest3);
                        qITest.AddTest(itest4);
                    }
                    else
                    {
                        // A null certificate entry marks the whole test FAIL instead of adding
                        // per-chain subtests.
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc($"Tester unable to find Certificate{ChainId}", -1);
                    }
                }
                // Runs after the loop over the full filtered list. With fewer than two
                // certificates, itest5 is untouched and is therefore not added.
                Compare_ManufacturerCA_Data(itest5, allCertificates);
                if (itest5.TestResult == TestResult.PASS || itest5.TestResult == TestResult.FAIL) qITest.AddTest(itest5);

            }
            catch (Exception ex)
            {
                // Any exception while parsing is logged, and the whole test fails with a
                // malformed-content note. This includes dequeuing from an emptied queue or
                // indexing a short payload.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Certificate chain could not be parsed, the downloaded content is incomplete or malformed", -1);
            }
            return status;
        }

        /// <summary>
        /// Compares only the MFG_CA_PAYLOAD elements of the first two certificates. A missing
        /// element on either side gives TestNotSupported.
        /// </summary>
        private void Compare_ManufacturerCA_Data(QITestResult itest5, List<AuthMsg> allCertificates)
        {
            if (allCertificates.Count > 1)
            {
                QIMsgElement manufacturerChain1 = allCertificates[0].msgElements.GetMsgElement(MsgDecodedEnum.MFG_CA_PAYLOAD);

                QIMsgElement manufacturerChain2 = allCertificates[1].msgElements.GetMsgElement(MsgDecodedEnum.MFG_CA_PAYLOAD);
                if (manufacturerChain1 != null && manufacturerChain2 != null)
                {
                    // Lengths must match before bytes are compared. For example, 300 against 301
                    // bytes fails at once.
                    if (manufacturerChain1.PayloadBytes.Count == manufacturerChain2.PayloadBytes.Count)
                    {
                        for (int i = 0; i < manufacturerChain1.PayloadBytes.Count; i++)
                        {
                            // Each matching byte sets PASS again, and the first mismatch sets FAIL
                            // and stops. So PASS remains only when every byte matches, and two
                            // empty payloads leave itest5 unset.
                            if (manufacturerChain1.PayloadBytes[i] == manufacturerChain2.PayloadBytes[i])
                                itest5.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                itest5.UpdateTestResult(TestResult.FAIL);
                                itest5.UpdateTestDesc("The manufacturer certificate payload in the certificate chains was mismatching", -1);
                                break;
                            }
                        }
                    }
                    else
                    {
                        itest5.UpdateTestResult(TestResult.FAIL);
                        itest5.UpdateTestDesc("The manufacturer certificate payload size in the certificate chains was mismatching", -1);
                    }
                }
                else
                {
                    itest5.UpdateTestResult(TestResult.TestNotSupported);
                    itest5.UpdateTestDesc("Manufacturer CA data was not found, Verify setup and rerun.", -1);
                }
                // The pass description is written once after the loop rather than on each matching
                // byte.
                if (itest5.TestResult == TestResult.PASS)
                    itest5.UpdateTestDesc("Manufacturer CA in both certificates are matching", -1);
            }
        }
        /// <summary>
        /// Compares byte by byte over the length of RootCA; a shorter ChainRootHash or the
        /// first mismatch fails the test.
        /// </summary>
        private void compareRootHash(QITestResult qitest, List<byte> ChainRootHash, List<byte> RootCA)
        {
            // An empty list from DequeCertainBytes, which it returns when too few bytes remain,
            // lands here and fails the test.
            if (ChainRootHash.Count < RootCA.Count)
            {
                qitest.UpdateTestResult(TestResult.FAIL);
                qitest.UpdateTestDesc("Root Certificate Hash in the chain is shorter than expected", -1);
                return;
            }
            //compare ChainRootHash and RootCA
            for (int i = 0; i < RootCA.Count; i++)
            {
                if (ChainRootHash[i] != RootCA[i])
                {
                    qitest.UpdateTestResult(TestResult.FAIL);
                    qitest.UpdateTestDesc("Root CA Certificate is different from Root Certificate Hash", -1);
                    break;
                }
                else
                    qitest.UpdateTestResult(TestResult.PASS);

            }
            // As with the loop, PASS holds only if no byte differed. The description is added once
            // at the end.
            if (qitest.TestResult == TestResult.PASS)
                qitest.UpdateTestDesc("Root CA Certificate and Root Certificate Hash are equal", -1);
        }

        /// <summary>
        /// Reads one DER-style certificate from the queue: a tag of 0x30 or 0x31, then 0x82 and a
        /// two-byte big-endian length, or 0x81 and a one-byte length, and that many bytes.
        /// </summary>
        List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> rawData = new List<byte>();
            // With two or fewer bytes left, nothing is read, qITest keeps its result, and an empty
            // list is returned.
            if (CertRawdata.Count > 2)
            {
                //Dequeue the first 2 bytes of Certificate chain i.e 0x30,0x82 or 0x31,0x82
                int FirstByte = CertRawdata.Dequeue();
                // The tag and length bytes are kept in rawData, so the returned list is the whole
                // encoded certificate passed to UpdateCertificateFields.
                rawData.Add((byte)FirstByte);
                int SecondByte = CertRawdata.Dequeue();
                rawData.Add((byte)SecondByte);
                bool firstBytevalid = false;
                if (FirstByte == 0x30 || FirstByte == 0x31)
                {
                    //the first byte of the certificate message should be 0x30 or 0x31
                    if (SecondByte == 0x82)
                    {
                        firstBytevalid = true;
                        // Two more bytes are dequeued here. With exactly three bytes in the queue,
                        // the second Dequeue throws and ValidateSubTest's catch fails the test.
                        var ByteCount = CertRawdata.Dequeue();
                        var remByteCount = CertRawdata.Dequeue();
                        rawData.Add(ByteCount);
                        rawData.Add(remByteCount);
                        // For example, length bytes 0x01 and 0x2C give a 300-byte body. If fewer
                        // bytes remain, DequeCertainBytes returns nothing and leaves the queue
                        // unchanged.
                        int certificatedatalength = (ByteCount << 8) | remByteCount;
                        rawData.AddRange(DequeCertainBytes(CertRawdata, certificatedatalength));
                    }
                    else if (SecondByte == 0x81)
                    {
                        firstBytevalid = true;
                        var ByteCount = CertRawdata.Dequeue();
                        rawData.Add(ByteCount);
                        // In the one-byte length form, the body holds 0 to 255 bytes.
                        rawData.AddRange(DequeCertainBytes(CertRawdata, ByteCount));
                    }
                    // When the tag is right but the second byte is neither 0x82 nor 0x81, the two
                    // bytes are consumed and the test fails without reading the body.
                    if (!firstBytevalid)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82", -1);
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc($"The first two bytes of Certificate contain {"0x" + FirstByte.ToString("X").PadLeft(2, '0').ToUpper()}, {"0x" + SecondByte.ToString("X").PadLeft(2, '0').ToUpper()}", -1);

                    }
                }
                else
                {
                    // A wrong tag still consumes the two bytes read, and the returned list holds
                    // just those two bytes.
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31", -1);
                }
            }
            return rawData;
        }
        /// <summary>
        /// All or nothing: it removes and returns exactly totalDequebytes bytes from the front, or
        /// returns an empty list with the queue unchanged when fewer are available. Zero returns an
        /// empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<Byte> returnbytes = new List<byte>();
            try
            {
                if (QueRawdata.Count >= totalDequebytes)
                {
                    for (int i = 0; i < totalDequebytes; i++)
                    {
                        returnbytes.Add(QueRawdata.Dequeue());
                    }
                }
            }
            catch (Exception) { }
            return returnbytes;
        }
        #region Execution Phase wait time period
        /// <summary>
        /// Builds the status message that waitforvalidMsgs receives: an empty element list with the
        /// value 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> waitUntilStatusMsgs = new List<StatusMessageElement>();
            StatusMessage outMsg = new StatusMessage(waitUntilStatusMsgs, 1);
            return outMsg;
        }
        #endregion
    }
}

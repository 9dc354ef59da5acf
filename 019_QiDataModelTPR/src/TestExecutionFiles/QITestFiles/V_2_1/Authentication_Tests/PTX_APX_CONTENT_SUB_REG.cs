/*
 * Runs an authentication test that captures certificate messages from a power transmitter and
 * checks up to two certificates it reports as leafs. For each one, it checks that the manufacturer
 * code in the certificate matches the transmitter's PTMC, and that the Qi-ID in the subject common
 * name matches the Qi-ID configured in the ESDF. The constructor reads the configured Qi-ID once.
 * ExecuteTestcase confirms authentication support, drives the MPP or WPC 1.3 capture and stores
 * the messages in a validation helper. ValidateTest hands the first helper to ValidateSubTest.
 * That method takes certificates from the stream service's AuthMsgList, and takes reference PTMC
 * values from the helper's Power Transmitter Identification packets, falling back to the ESDF
 * PTMC. Each leaf adds three sub-results to the overall test.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    public class PTX_APX_CONTENT_SUB_REG : TCExecutionAbstract
    {
        #region Local Variables - User

        /// <summary>
        /// The configured Qi-ID text is read once, when the object is constructed, and is parsed as
        /// hex each time a leaf is checked; a change to the ESDF afterwards is not seen by this
        /// instance.
        /// </summary>
        private string qiID;

        #endregion

        #region constructor
        public PTX_APX_CONTENT_SUB_REG()
        {
            qiID = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.QIID);
        }
        #endregion

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bRes = false;

            // The ESDF flag is only the first check; when it is false, the operator is asked, and
            // answering Yes still runs the capture.
            bool certAuthSupport = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.CertificatesBeingSentPTx);


            # region if the PTx supports Authentication
            DialogResult yesNoDialogResult = DialogResult.None;
            if (!certAuthSupport)
            {
                yesNoDialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo,
                 MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null, false);
                if (yesNoDialogResult == DialogResult.Yes)
                    certAuthSupport = true;
            }


            if (certAuthSupport)
            {
                # region start packet Decode Service 
                // The decode service is keyed by the test ID string; the same key stops it after
                // the capture.
                ObjComm.Start_Service(testCase.TestId.ToString());
                #endregion

                // When the test case is not selected, the service is started and stopped with no
                // capture, and ValidateTest then reports Undefined because no helper exists.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        var certLeafRSIDCoil = CoilType.MPP;
                        // This MPP start call passes a different number from the WPC 1.3 start
                        // call below; both values are used as given.
                        ObjComm.startTestCase_MPP(14, certLeafRSIDCoil);

                        // Caching is turned on only for the MPP capture and turned off again after
                        // the helper is stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        #region user inputs 

                        // A single poll with the WPC 1.0 coil comes first, then a continuous poll
                        // with the branch's coil.
                        ObjComm.Pol_UserInteractions(TestAction.POLLONCE, CoilType.WPC_1_0, true);
                        ObjComm.Pol_UserInteractions(TestAction.POLL, certLeafRSIDCoil, true);

                        // AddStatusMsgs supplies an empty status message list, so the wait is
                        // bounded by the count and the ten-minute limit.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA1131, certLeafRSIDCoil));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        #endregion
                    }
                    else
                    {

                        #region older than 1.3

                        var certLeafRSIDCoil = CoilType.WPC_1_3;
                        // The coil is selected before the 1.3 start sequence is called, so the
                        // sequence runs on it.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(certLeafRSIDCoil);
                        ObjComm.StartTestCase_V_1_3(3, certLeafRSIDCoil, SectionID.SECTION_10_9, false, true, SpecVer: QISpecVersion.V_1_3);


                        #region user inputs 

                        ObjComm.Pol_UserInteractions(TestAction.POLLONCE, CoilType.WPC_1_0, true);
                        // Only this branch waits 500 between the single and the continuous poll.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.POLL, certLeafRSIDCoil, true);

                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA1131, certLeafRSIDCoil));


                        #endregion
                        #endregion

                    }
                }

                # region Stop Packet Decode Service 
                // The service is stopped whether or not a capture took place, which balances the
                // unconditional start.
                ObjComm.Stop_Service(testCase.TestId.ToString());
                #endregion
            }
            else
            {
                // An unsupported PTx is set to FAIL here. With no helper stored, ValidateTest
                // keeps that FAIL rather than changing it to Undefined.
                testCase.TestResultObject.UpdateTestDesc($"Testcase is applicable to PTx's supporting Authentication", TestResultID.CUSTOM_1000);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            #endregion

            // Always false; the verdict lives in TestResultObject.
            return bRes;
        }

        public override bool ValidateTest()
        {
            bool bRes = false;

            # region Validation
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The parent result is passed back through UpdateTestResult once the sub-results
                // from ValidateSubTest are in place.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Only a result that is not already FAIL becomes Undefined, which preserves the
                // not-applicable verdict set during execution.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", TestResultID.CUSTOM_1000);
                }
            }
            #endregion

            return bRes;
        }


        /** <summary>
         * 1. Compare PTMC value from Issuer field with that of PTMC of Power Transmitter's Identification message or in case of configure-only response in reported parameter. 
         * 2. PTx QiiD Present in the SN field matches with QiID configured by the Integrator.
         * </summary>
         * qITest - saves the final result  
         */
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;
            // Declared outside the loop so that the second leaf can look for an Identification
            // packet that started after the one used for the first leaf.
            QIMsg _1stPTxID = null;

            try
            {
                int i = 0;

                List<AuthMsg> AuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                // Certificates are taken from the stream service's list, not from the helper
                // passed in, and only messages of type CERTIFICATES are kept.
                List<AuthMsg> validAuthMsgs = AuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATES);

                // Fewer than two certificates marks the parent Undefined, but the loop still
                // checks whatever certificates were captured.
                if (validAuthMsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Undefined);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun", TestResultID.CUSTOM_1000);

                }

                foreach (AuthMsg validAuthMsg in validAuthMsgs)
                {
                    i++;

                    QITestResult testA = new QITestResult($"Verify PTMC of Leaf {i}", 1);
                    QITestResult testB = new QITestResult($"Verify Qi-ID of Leaf {i}", 2);
                    // All three results are created before the limit check, so on a third
                    // certificate they are discarded by the break and never added.
                    QITestResult test = new QITestResult($"Verify Certificate {i}", i);


                    if (i > 2)
                    {
                        break;
                    }

                    if (validAuthMsg != null)
                    {

                        // The issuer and subject elements are decoded into separate certificate
                        // objects; a missing element leaves that object without fields, and the
                        // later lookups then find nothing.
                        QIMsgElement PTMCMsgElement = ObjComm.objhelper.GetQIdecodedElement(validAuthMsg.msgElements, MsgDecodedEnum.OID_ISSUER_NAME);
                        ManufacturerCACert certificateISN = new ManufacturerCACert();
                        if (PTMCMsgElement != null)
                            certificateISN.UpdateCertificateFields(PTMCMsgElement.PayloadBytes, null);

                        QIMsgElement QID = ObjComm.objhelper.GetQIdecodedElement(validAuthMsg.msgElements, MsgDecodedEnum.OID_SUBJECT_NAME);
                        ProductCACert certificateSN = new ProductCACert();

                        if (QID != null)
                            certificateSN.UpdateCertificateFields(QID.PayloadBytes, null);



                        List<MsgDecodedEnum> receivedparameters = new List<MsgDecodedEnum>
                        {
                            MsgDecodedEnum.SUBJECT_COMMON_NAME
                        };


                        // Field validation asks only for the subject common name, and it records
                        // its verdict in test.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(test, certificateISN, certificateSN, receivedparameters);

                        // The manufacturing ID is looked up in the fields decoded from the subject
                        // element, not in the issuer object.
                        CertificateFieldElement PTMC = certificateSN.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.Issuer_MANUFACTURING_ID);



                        #region Validating PTMC
                        // The field needs more than four bytes; a missing field or a field of four
                        // bytes or fewer makes testA Undefined.
                        if ((PTMC?.Value.Count) > 4)
                        {
                            List<byte> PTMCbytearray = new List<byte>();
                            PTMCbytearray.AddRange(PTMC.Value);


                            // Only the first four bytes are kept and read as UTF-8 text. For
                            // example, the bytes for "00AB" followed by further text give "00AB".
                            PTMCbytearray.RemoveRange(4, PTMCbytearray.Count - 4);


                            string PTMCfromLeaf = Encoding.UTF8.GetString(PTMCbytearray.ToArray());
                            string PTMCPTX = "";


                            #region Compare PTMC
                            if (i == 1)
                            {
                                _1stPTxID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Power_Tx_Identification);

                                if (_1stPTxID != null)
                                {
                                    // Bytes 2 and 3 of the Identification packet are written as
                                    // two-digit hex. For example, 0x00 and 0xAB give "00AB".
                                    byte[] temp1stPTxIDArray = new byte[] { _1stPTxID.PktByteList[2], _1stPTxID.PktByteList[3] };

                                    PTMCPTX = string.Concat(temp1stPTxIDArray.Select(b => b.ToString("X2")));
                                }
                                else
                                {
                                    var ptmcValue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTMCValue);
                                    if (!string.IsNullOrEmpty(ptmcValue) && ptmcValue.Length > 2)
                                    {
                                        // When the ESDF text contains "0x", its first two
                                        // characters are removed. For example, "0x00AB" becomes
                                        // "00AB". Values of two characters or fewer count as
                                        // missing.
                                        if (ptmcValue.Contains("0x"))
                                            ptmcValue = ptmcValue.Remove(0, 2);

                                        PTMCPTX = ptmcValue;
                                    }
                                    else
                                    {
                                        testA.UpdateTestResult(TestResult.Undefined);
                                        testA.UpdateTestDesc($"Tester failed to receive PTMC from Power Transmitter Identification packet/SDF", TestResultID.CUSTOM_1000);

                                    }
                                }

                            }
                            else
                            {
                                // The second leaf uses the first Identification packet that
                                // started after the one found for leaf 1. If leaf 1 found none,
                                // the comparison with a null start time is false, so leaf 2 also
                                // falls back to the ESDF value. If only one packet was captured,
                                // leaf 2 likewise falls back to the ESDF.
                                _1stPTxID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Power_Tx_Identification && x.dStartTime > _1stPTxID?.dStartTime);

                                if (_1stPTxID != null)
                                {
                                    byte[] temp1stPTxIDArray = new byte[] { _1stPTxID.PktByteList[2], _1stPTxID.PktByteList[3] };

                                    PTMCPTX = string.Concat(temp1stPTxIDArray.Select(b => b.ToString("X2")));
                                }
                                else
                                {
                                    var ptmcValue = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<string>(ESDFElement.PTMCValue);
                                    if (!string.IsNullOrEmpty(ptmcValue) && ptmcValue.Length > 2)
                                    {
                                        if (ptmcValue.Contains("0x"))
                                            ptmcValue = ptmcValue.Remove(0, 2);

                                        PTMCPTX = ptmcValue;
                                    }
                                    else
                                    {
                                        testA.UpdateTestResult(TestResult.Undefined);
                                        testA.UpdateTestDesc($"Tester failed to receive PTMC from Power Transmitter Identification packet/SDF", TestResultID.CUSTOM_1000);

                                    }
                                }

                            }



                            // An empty reference PTMC leaves testA with the Undefined already set
                            // above, and no comparison is made.
                            if (!string.IsNullOrEmpty(PTMCPTX))
                            {
                                // Both sides are compared as hex numbers, so leading zeros and
                                // letter case do not matter: "00AB" equals "ab". Leaf text that is
                                // not hex gives UNDEFINED.
                                int PTMCLeafI32 = Convert.ToInt32(PTMCPTX, 16);

                                // The leaf text is parsed with the invariant culture, so the
                                // result does not depend on the machine's locale.
                                if (!int.TryParse(PTMCfromLeaf, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out int PTMCLeafI32_1))
                                {
                                    testA.UpdateTestResult(TestResult.Undefined);
                                    testA.UpdateTestDesc($"PTMC value from Leaf Issuer field is improper", TestResultID.CUSTOM_1000);
                                }
                                else if (PTMCLeafI32 == PTMCLeafI32_1)
                                {
                                    testA.UpdateTestResult(TestResult.PASS);
                                    testA.UpdateTestDescWithoutDecimalRounding($"PTMC value from Leaf Issuer field (0x{PTMCfromLeaf}) matches with PTx's PTMC (0x{PTMCPTX})", TestResultID.CUSTOM_1000);
                                }
                                else
                                {
                                    testA.UpdateTestResult(TestResult.FAIL);
                                    testA.UpdateTestDescWithoutDecimalRounding($"PTMC value from Leaf Issuer field (0x{PTMCfromLeaf}) doesn't match with PTx's PTMC (0x{PTMCPTX})", TestResultID.CUSTOM_1000);
                                }
                            }
                            #endregion

                        }
                        else
                        {
                            testA.UpdateTestResult(TestResult.Undefined);
                            testA.UpdateTestDesc($"PTMC value from Leaf Issuer field is improper", TestResultID.CUSTOM_1000);
                        }
                        #endregion

                        #region Validating QI-ID
                        // A subject lacking a common name leaves the Qi-ID empty, which is then
                        // reported as not in a valid format.
                        CertificateFieldElement QIID = certificateSN.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.SUBJECT_COMMON_NAME);
                        List<byte> QIIDbytearray = new List<byte>();
                        string QIIDL = "";
                        // A missing common-name field leaves the byte list empty, so QIIDL becomes
                        // an empty string instead of null.
                        if (QIID != null)
                            QIIDbytearray.AddRange(QIID.Value);

                        QIIDL = System.Text.Encoding.UTF8.GetString(QIIDbytearray.ToArray());

                        string QIIDmain = "";

                        try
                        {
                            char[] charsToTrim = { '0' };
                            // Only the first six characters of the common name are kept, then
                            // leading zeros are stripped. For example "0012AB-xyz" gives "12AB".
                            // An all-zero prefix leaves an empty string, which is reported as not
                            // in a valid format.
                            if (QIIDL.Length > 6)
                            {
                                QIIDmain = QIIDL.Remove(6, QIIDL.Length - 6);
                                QIIDmain = QIIDmain.TrimStart(charsToTrim);
                            }
                            else
                            {
                                QIIDmain = QIIDL.TrimStart(charsToTrim);
                            }
                        }
                        catch (Exception ex)
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + "QIID - Error" + ex);
                            // If trimming fails, the untrimmed common name is used as it stands
                            // for the hex comparison.
                            QIIDmain = QIIDL;
                        }
                        // Both Qi-IDs are compared as hex integers. For example, ESDF "12AB" and
                        // leaf "12AB" both give 4779 and PASS; ESDF "12AB" and leaf "12AC" give
                        // FAIL.
                        if (int.TryParse(qiID, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out int result))
                        {
                            if (!int.TryParse(QIIDmain, NumberStyles.HexNumber, CultureInfo.InvariantCulture.NumberFormat, out int QIIDasDec))
                            {
                                testB.UpdateTestResult(TestResult.Undefined);
                                testB.UpdateTestDescWithoutDecimalRounding("The Leaf SubjectDN value is not in a valid format.", TestResultID.CUSTOM_1000);
                            }
                            else if (QIIDasDec == result)
                            {

                                testB.UpdateTestResult(TestResult.PASS);
                                testB.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + QIIDmain + ") matches with Qi-ID in SDF (" + qiID + ")", TestResultID.CUSTOM_1000);
                            }
                            else
                            {
                                testB.UpdateTestResult(TestResult.FAIL);
                                testB.UpdateTestDescWithoutDecimalRounding("Qi-ID value from Leaf SubjectDN field (" + QIIDmain + ") doesn't matches with Qi-ID in SDF (" + qiID + ")", TestResultID.CUSTOM_1000);
                            }

                        }
                        else
                        {
                            // A configured Qi-ID that is empty or not hex makes testB Undefined
                            // for every leaf, whatever the certificate holds.
                            testB.UpdateTestResult(TestResult.Undefined);
                            testB.UpdateTestDescWithoutDecimalRounding("The given Qi-ID in the ESDF is not in a valid format.", TestResultID.CUSTOM_1000);
                        }


                        #endregion

                    }
                    else
                    {
                        test.UpdateTestResult(TestResult.Undefined);
                        test.UpdateTestDesc($"Tester unable to find Certificate {i}", TestResultID.CUSTOM_1000);
                    }

                    // When field validation leaves the certificate result at Info, it passes only
                    // if the ESDF holds a Qi-ID; otherwise it becomes Undefined.
                    if (test.TestResult == TestResult.Info)
                    {
                        if (!string.IsNullOrEmpty(qiID))
                        {
                            test.UpdateTestResult(TestResult.PASS);
                            test.UpdateTestDesc("QI-ID is present in the ESDF.", TestResultID.CUSTOM_1000);
                        }
                        else
                        {
                            test.UpdateTestResult(TestResult.Undefined);
                            test.UpdateTestDesc("QI-ID is not present in the ESDF.", TestResultID.CUSTOM_1000);
                        }
                    }
                    // Each leaf adds its certificate, PTMC and Qi-ID results in that order, so two
                    // leafs add six sub-results.
                    qITest.AddTest(test, true);
                    qITest.AddTest(testA, true);
                    qITest.AddTest(testB, true);
                }

            }
            catch (Exception ex)
            {
                // An exception only logs with the test case name; no result is added for the leaf
                // that was in progress or for any leaf after it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }

            return bRes;

        }

        /// <summary>
        /// Builds a status message with no elements, so waitforvalidMsgs waits for no particular
        /// status packets.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs);
        }



        /// <summary>
        /// Takes one DER element header and body off the queue and records on qITest whether the
        /// header has a form handled here. A queue of two bytes or fewer gives an empty list and
        /// leaves qITest unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> rawcert = new List<byte>();
            if (CertRawdata.Count > 2)
            {


                //seq -0x30
                int certseq = CertRawdata.Dequeue();
                rawcert.Add((byte)certseq);

                // size
                int certsize = CertRawdata.Dequeue();
                rawcert.Add((byte)certsize);


                bool setrawdata = false;
                // 48 (0x30) is the DER SEQUENCE tag and 49 (0x31) the SET tag; anything else is a
                // FAIL.
                if (certseq == 48 || certseq == 49)
                {
                    // 130 (0x82) says two big-endian length bytes follow. For example, 30 82 02 00
                    // gives (0x02 << 8) | 0x00 = 512 body bytes.
                    if (certsize == 130)
                    {
                        setrawdata = true;

                        byte certhSize = CertRawdata.Dequeue();
                        byte certlSize = CertRawdata.Dequeue();

                        rawcert.Add(certhSize);
                        rawcert.Add(certlSize);

                        int actsize = (certhSize << 8) | certlSize;

                        rawcert.AddRange(DequeCertainBytes(CertRawdata, actsize));
                    }
                    else if (certsize == 129)
                    {
                        setrawdata = true;
                        // 129 (0x81) says a single length byte follows. For example, 31 81 40
                        // gives 64 body bytes.
                        byte certSize = CertRawdata.Dequeue();
                        rawcert.Add(certSize);
                        rawcert.AddRange(DequeCertainBytes(CertRawdata, certSize));
                    }
                    // Any other length form, including the one-byte short form, leaves setrawdata
                    // false and is reported as FAIL.
                    if (!setrawdata)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82", TestResultID.CUSTOM_1000);
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc($"The first two bytes of Certificate contain 0x" + certseq.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + certsize.ToString("X").PadLeft(2, '0').ToUpper(), TestResultID.CUSTOM_1000);
                    }

                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31", TestResultID.CUSTOM_1000);
                }
            }

            return rawcert;
        }

        /// <summary>
        /// Dequeues exactly totalDequebytes bytes in order, or none at all when the queue is
        /// shorter than that; a count of zero or less returns an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> rawdata = new List<byte>();
            if (!(QueRawdata.Count < totalDequebytes))
                for (int i = 0; i < (totalDequebytes); i++)
                {
                    rawdata.Add(QueRawdata.Dequeue());

                }
            return rawdata;

        }
    }
}

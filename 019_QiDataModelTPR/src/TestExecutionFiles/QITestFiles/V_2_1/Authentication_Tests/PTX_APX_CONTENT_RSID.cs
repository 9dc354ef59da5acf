/*
 * Runs an authentication test that captures certificate messages from a power transmitter and
 * checks that the two certificates it reports as leafs carry different serial numbers (RSIDs).
 * ExecuteTestcase confirms authentication support, either from the ESDF or from a yes/no prompt.
 * It then starts the packet decode service, drives the tester through the MPP or WPC 1.3 start
 * sequence, waits for messages and stores them in a validation helper. ValidateTest passes the
 * first helper to ValidateSubTest, which reads certificates from the stream service's AuthMsgList
 * rather than from the helper, validates up to two of them and compares their serial numbers.
 * ExecuteTestcase has to run before ValidateTest, because an empty helper list makes ValidateTest
 * report Undefined.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Authentication_Tests
{
    public class PTX_APX_CONTENT_RSID : TCExecutionAbstract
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
            bool bRes = false;

            // The ESDF flag is only the first check; when it is false, the operator is asked, and
            // answering Yes still lets the capture run.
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
                // The decode service is keyed by the test ID string, and the same key is used to
                // stop it after the capture, so both calls must use the same ID.
                ObjComm.Start_Service(testCase.TestId.ToString());
                #endregion

                // When the test case is not selected, the service is still started and stopped but
                // nothing is captured. No helper is added, so ValidateTest reports Undefined.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType ptxversion = CoilType.MPP;
                        // The number passed here is used as given; the WPC 1.3 branch below passes
                        // its own value to a different start routine.
                        ObjComm.startTestCase_MPP(7, ptxversion);

                        // Caching is switched on only for the MPP capture and switched off again
                        // once the messages have been stored.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        #region user inputs 

                        // Polling always happens in two steps: first a single poll with the WPC
                        // 1.0 coil, then a continuous poll with the coil chosen for this branch.
                        ObjComm.Pol_UserInteractions(TestAction.POLLONCE, CoilType.WPC_1_0, true);

                        #region Pol_ConfigureOnce
                        ObjComm.Pol_UserInteractions(TestAction.POLL, ptxversion, true);
                        #endregion EndConfigure

                        #region all messages dont use timeout logic

                        // The wait uses an empty status message list from AddStatusMsgs, so only
                        // the count and the ten-minute limit bound it.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                        //Add the Test results to the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA1131, ptxversion));
                        #endregion

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                        #endregion
                    }
                    else
                    {

                        #region older than 1.3

                        CoilType ptxversion = CoilType.WPC_1_3;
                        // The coil must be selected before StartTestCase_V_1_3 is called, because
                        // the start sequence runs on the selected coil.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(ptxversion);
                        ObjComm.StartTestCase_V_1_3(3, ptxversion, SectionID.SECTION_10_9, false, true, SpecVer: QISpecVersion.V_1_3);


                        #region user inputs 

                        ObjComm.Pol_UserInteractions(TestAction.POLLONCE, CoilType.WPC_1_0, true);

                        // This branch pauses 500 between the single poll and the continuous poll;
                        // the MPP branch goes straight on.
                        ObjComm.WaitFor(500);

                        #region Pol_ConfigureOnce
                        ObjComm.Pol_UserInteractions(TestAction.POLL, ptxversion, true);

                        #endregion EndConfigure

                        #region all messages dont use timeout logic

                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        #endregion

                        //Add the Test results to the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA1131, ptxversion));
                        #endregion
                        #endregion
                    }

                }

                # region Stop Packet Decode Service 
                // The service is stopped even when the test case was not selected, matching the
                // unconditional start above.
                ObjComm.Stop_Service(testCase.TestId.ToString());
                #endregion

            }
            else
            {
                // Without authentication support the result is set to FAIL here. Because no helper
                // was added, ValidateTest sees the FAIL and leaves it in place instead of
                // overwriting it with Undefined.
                testCase.TestResultObject.UpdateTestDesc($"Testcase is applicable to PTx's supporting Authentication", TestResultID.CUSTOM_1000);
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            #endregion

            // The return value stays false; the verdict is carried by TestResultObject.
            return bRes;
        }

        public override bool ValidateTest()
        {
            bool bRes = false;

            # region Validation
            if (qIvalidationhelpers.Count > 0)
            {
                bRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The overall result is written back through UpdateTestResult, after
                // ValidateSubTest has added its sub-results, so that the update step runs on the
                // final value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Only a result that is not already FAIL is changed to Undefined, which keeps the
                // not-applicable FAIL set during execution.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                    testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", TestResultID.CUSTOM_1000);
                }
            }
            #endregion

            return bRes;
        }



        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRes = false;

            QITestResult testA = new QITestResult("Verify Length of RSID", 1);
            QITestResult testB = new QITestResult("Compare RSID of Leafs", 2);

            try
            {
                int i = 0;

                // Certificates come from the stream service's list, not from the helper that was
                // passed in; only messages of type CERTIFICATES are kept.
                List<AuthMsg> AuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> validAuthMsgs = AuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATES);

                // Too few certificates marks the parent Undefined, but the loop and the comparison
                // below still run, so any single certificate is still reported.
                if (validAuthMsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Undefined);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun", TestResultID.CUSTOM_1000);

                }


                string rsidA = "";
                string rsidB = "";

                // A result named "Verify Certificate n" is created before the limit check, so on
                // the third certificate one is created and then dropped by the break without being
                // added.
                foreach (AuthMsg validAuthMsg in validAuthMsgs)
                {
                    i++;
                    QITestResult test = new QITestResult($"Verify Certificate {i}", i);
                    CertificateFieldElement messageContent = new CertificateFieldElement();
                    if (i > 2)
                    {
                        break;
                    }

                    if (validAuthMsg != null)
                    {

                        // The issuer and subject elements are decoded into separate certificate
                        // objects; a missing element leaves that object with no fields.
                        QIMsgElement UTCTIME = ObjComm.objhelper.GetQIdecodedElement(validAuthMsg.msgElements, MsgDecodedEnum.OID_ISSUER_NAME);
                        ManufacturerCACert certificateISN = new ManufacturerCACert();
                        if (UTCTIME != null)
                            certificateISN.UpdateCertificateFields(UTCTIME.PayloadBytes, null);

                        QIMsgElement Generalizedtime = ObjComm.objhelper.GetQIdecodedElement(validAuthMsg.msgElements, MsgDecodedEnum.OID_SUBJECT_NAME);
                        ProductCACert certificateSN = new ProductCACert();
                        if (Generalizedtime != null)
                            certificateSN.UpdateCertificateFields(Generalizedtime.PayloadBytes, null);


                        List<MsgDecodedEnum> receivedparameters = new List<MsgDecodedEnum>()
                        {
                           MsgDecodedEnum.OID_CERT_SERIAL_NUMBER
                        };

                        // Field validation asks only for the certificate serial number, and it
                        // writes its verdict into test.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(test, certificateISN, certificateSN, receivedparameters);


                        // Find returns null when the subject lacks the serial number field.
                        // DecodedData then throws, and the catch below records testB as
                        // Undefined.
                        messageContent = certificateSN.certificateFields.Find(x => x.FieldName == MsgDecodedEnum.OID_CERT_SERIAL_NUMBER);

                        // The first certificate's serial goes into rsidA and the second into
                        // rsidB; both start as empty strings.
                        if (i > 1)
                            rsidB = messageContent.DecodedData;
                        else
                            rsidA = messageContent.DecodedData;

                    }
                    else
                    {
                        test.UpdateTestResult(TestResult.Undefined);
                        test.UpdateTestDesc($"Tester unable to find Certificate {i}", TestResultID.CUSTOM_1000);
                    }

                    // A result still at Info after field validation is promoted to PASS, with the
                    // serial number shown in its description.
                    if (test.TestResult == TestResult.Info)
                    {
                        test.UpdateTestResult(TestResult.PASS);
                        test.UpdateTestDesc($"RSID value is {messageContent.DecodedData}", TestResultID.CUSTOM_1000);
                    }
                    qITest.AddTest(test, true);
                }

                if (validAuthMsgs?.Count > 1)
                {
                    // The serials are compared as plain strings, so the check depends on exact
                    // character equality. For example, "01A2" and "01A2" give FAIL, and "01A2" and
                    // "01A3" give PASS.
                    if (rsidA == rsidB)
                    {
                        testB.UpdateTestResult(TestResult.FAIL);
                        testB.UpdateTestDesc("RSID of Leafs are same", TestResultID.CUSTOM_1000);
                    }
                    else
                    {
                        testB.UpdateTestResult(TestResult.PASS);
                        testB.UpdateTestDesc("RSID of Leafs are Unique", TestResultID.CUSTOM_1000);

                    }
                }
                else
                {
                    // With one certificate or none, the comparison cannot be made and is reported
                    // as Undefined.
                    testB.UpdateTestResult(TestResult.Undefined);
                    testB.UpdateTestDesc("Tester unable to find two Certificates", TestResultID.CUSTOM_1000);
                }

                qITest.AddTest(testB, true);

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test case name, and the comparison result is
                // recorded as Undefined so that the test still reports it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                testB.UpdateTestResult(TestResult.Undefined);
                testB.UpdateTestDesc("Tester unable to read RSID of Leafs", TestResultID.CUSTOM_1000);
                qITest.AddTest(testB, true);
            }

            return bRes;

        }

        /// <summary>
        /// Returns a status message with no elements, so waitforvalidMsgs is given no status
        /// packets to look for.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs);
        }


        /// <summary>
        /// Reads one DER element off the front of the queue into a list and records on qITest
        /// whether its header is in a form this method handles. The queue must hold more than two
        /// bytes, or an empty list is returned and qITest is left untouched.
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
                // 0x30 (48) is a DER SEQUENCE tag and 0x31 (49) a SET tag; any other first byte is
                // reported as FAIL.
                if (certseq == 48 || certseq == 49)
                {
                    // A length byte of 0x82 means the next two bytes hold a big-endian length. For
                    // example, 30 82 01 F4 gives (0x01 << 8) | 0xF4 = 500 content bytes.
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
                        // A length byte of 0x81 means a single length byte follows. For example,
                        // 30 81 C8 gives 200 content bytes.
                        byte certSize = CertRawdata.Dequeue();
                        rawcert.Add(certSize);
                        rawcert.AddRange(DequeCertainBytes(CertRawdata, certSize));
                    }
                    // Short-form lengths and any other long form leave setrawdata false, which is
                    // reported as FAIL even though the tag was accepted.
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
        /// Removes exactly totalDequebytes bytes from the queue and returns them in order. If the
        /// queue holds fewer, nothing is removed and an empty list is returned; a count of zero or
        /// less also returns an empty list.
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

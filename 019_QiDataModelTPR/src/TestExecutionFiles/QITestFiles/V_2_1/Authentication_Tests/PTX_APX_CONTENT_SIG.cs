/*
 * Runs an authentication compliance case that captures content-download messages from a power
 * transmitter and checks the manufacturer and product certificates they carry. ExecuteTestcase
 * confirms authentication support from the project configuration or by asking the operator. It
 * then starts the service, drives one of two setup sequences depending on the application mode,
 * waits for messages and stores a validation helper. ValidateTest hands the first stored helper to
 * ValidateSubTest, so it depends on ExecuteTestcase having filled that list first. ValidateSubTest
 * decodes the certificates of the first two content-download messages, runs the shared field
 * validation and pairs each with a later challenge-response record.
 */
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
    public class PTX_APX_CONTENT_SIG : TCExecutionAbstract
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
            // Support is read from the ESDF configuration; when it reads false, the operator's Yes
            // overrides it for this run only, because the flag is a local variable.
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


            // An unsupported device gets no service start, run or stop; the case is closed as FAIL
            // here, and ValidateTest's INCOMPLETE branch skips a result that is already FAIL.
            if (PropTestsupport)
            {



                #region SETUP


                ObjComm.Start_Service(testCase.TestId.ToString());



                #endregion SETUP

                #region RUN



                // If the case is not selected, the service still starts and stops but no helper is
                // added for this run.
                if (testCase.TestResultObject.m_IsSelected)
                {

                    // MPP mode runs coil X1 in the MPP926 power transfer phase with caching around
                    // the capture; the other path selects coil X0 itself and starts through the
                    // V1.3 entry point.
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        //FC.03  X+ * MPP
                        //FC.03  XA * MPP
                        //FC.03  XB * MPP

                        CoilType coilType = CoilType.coilX1;

                        //Configure Product to run MPP926 Power Transfer Phase
                        ObjComm.startTestCase_MPP(7,
                                                                coilType: coilType,
                                                                enPhase: MPP_TestCase_Phase.MPP926_PowerTransferPhase,
                                                                sendDefaultReport: true,
                                                                continuousSS: true, null, 0, 0, false, true, -1);

                        // Caching is switched on before the operator steps and switched off only
                        // after Getupdatedmsgs has been read, so the cached window brackets the
                        // whole disconnect and remove sequence.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        ObjComm.Pol_UserInteractions(TestAction.DisconnectLoad, CoilType.coilL);
                        ObjComm.Pol_UserInteractions(TestAction.RemoveObject, coilType);


                        // Waits for valid messages using the ten-minute timing parameter, the
                        // firmware update count and the status criteria built by AddStatusMsgs.
                        ObjComm.waitforvalidMsgs(30,
                            ObjComm.QITimingParameters._10_MinutesDelay,
                            ObjComm.iFWmsupdateCount,
                            AddStatusMsgs());

                        // The helper snapshots the updated messages for coil X1; ValidateTest
                        // reads only the first helper in the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.normal, coilType));

                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);

                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.coilX0);
                        ObjComm.StartTestCase_V_1_3(3, coilType: CoilType.coilX0, ID: SectionID._4_3_2);
                        ObjComm.Pol_UserInteractions(TestAction.DisconnectLoad, CoilType.coilL);
                        // A 500 wait separates disconnecting the load from removing the object.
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

                // Pairs with Start_Service on the same test id and runs whether or not the case
                // was selected.
                ObjComm.Stop_Service(testCase.TestId.ToString());


                #endregion CLEANUP

            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }
            // Always false; the verdict is carried in TestResultObject.
            return bRetVal;
        }

        public override bool ValidateTest()
        {
            bool bRetVal = false;
            #region VALIDATION

            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, and ValidateSubTest always returns false, so
                // the outcome is read from TestResultObject rather than from bRetVal.
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result ValidateSubTest left on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                // Reached only when no helper exists and no earlier step set FAIL, so the
                // unsupported-device verdict is kept.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            #endregion VALIDATION

            return bRetVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetVal = false;
            try
            {
                int certCount = 0;
                // Certificates come from the stream server's authentication message list, not from
                // the helper's captured messages; the helper supplies only the challenge-response
                // records.
                List<AuthMsg> allMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> authmsgs = allMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.ContentDownload);
                // A fresh AssersionMsg whose start time is the lower bound for the first challenge
                // search; it moves forward each time a later response is found.
                AssersionMsg assertionChallenge = new AssersionMsg();
                
                // Fewer than two messages mark INCOMPLETE, but the loop still validates whatever
                // did arrive; with one message, one sub-result is added next to that INCOMPLETE.
                if (authmsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (var cert in authmsgs)
                {
                    certCount++;
                    // Built before the count check, so a third message creates a result that is
                    // dropped at the break; only entries 1 and 2 are ever added.
                    QITestResult AuthCert = new QITestResult(string.Format("Verify Certificate {0}", certCount), certCount);

                    //Validate only two certificates sent to the tester 
                    if (certCount > 2) break;

                    if (cert != null)
                    {
                        // Tag 73 carries the manufacturer certificate; when the element is
                        // missing, the object keeps its default fields and still goes to the field
                        // validation.
                        var ManufCertValidMsgs = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.Auth_ManufacturerCert_Tag73);

                        ManufacturerCACert manufacturerCACert = new ManufacturerCACert();

                        if (ManufCertValidMsgs != null) manufacturerCACert.UpdateCertificateFields(ManufCertValidMsgs.PayloadBytes, null);
                        // Tag 74 carries the product certificate, handled the same way as tag 73.
                        var ProdCertValidMsgs = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.Auth_ProductCert_Tag74);

                        ProductCACert productCert = new ProductCACert();

                        if (ProdCertValidMsgs != null) productCert.UpdateCertificateFields(ProdCertValidMsgs.PayloadBytes, null);

                        //Decode you certificate validation.  
                        ObjComm.objhelper.validateAuthenticationCertificateFields(AuthCert, manufacturerCACert, productCert);

                        // Find returns the first match in list order, not the earliest by time.
                        // With responses listed at t=5 then t=9, certificate 1 pairs with 5 and
                        // certificate 2 with 9. Listed as 9 then 5, certificate 1 takes 9 and
                        // certificate 2 finds nothing later.
                        var nextChallenge = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.ChallengeResp && x.dStartTime > assertionChallenge.dStartTime);
                        if (nextChallenge != null) assertionChallenge = nextChallenge;

                        // If no later response exists, the challenge status is not checked for
                        // this certificate.
                        if (nextChallenge != null && nextChallenge.AuthStat == Auth_Status.Failed)
                        {
                            // A failed challenge response overrides any earlier result with FAIL
                            // and adds both failure descriptions.
                            AuthCert.UpdateTestResult(TestResult.FAIL);
                            AuthCert.UpdateTestDesc("Failed to validate manufacturer certificate against WPC production root CA certificate");
                            AuthCert.UpdateTestDesc("Failed to validate leaf certificate against manufacturer certificate");
                        }
                    }
                    else
                    {
                        AuthCert.UpdateTestResult(TestResult.INCOMPLETE);
                        AuthCert.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certCount));
                    }
                    // When neither the field validation nor the challenge check moved AuthCert off
                    // NA, it is marked PASS with both success descriptions.
                    if (AuthCert.TestResult == TestResult.NA)
                    {
                        AuthCert.UpdateTestResult(TestResult.PASS);
                        AuthCert.UpdateTestDesc("Validated manufacturer certificate against WPC production root CA certificate");
                        AuthCert.UpdateTestDesc("Validated leaf certificate against manufacturer certificate");
                    }
                    qITest.AddTest(AuthCert); ;
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged; qITest keeps the sub-results added before the throw
                // and its overall result is left as it was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ENABLED, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + e);

            }

            return bRetVal;
        }

        /// <summary>
        /// Builds the status criteria for waitforvalidMsgs from an empty optional-element list, so
        /// no optional status elements are added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> optionalMsgs = new List<StatusMessageElement>();
            StatusMessage stsMsg = new StatusMessage(optionalMsgs, 1);

            return stsMsg;
        }

        /// <summary>
        /// Reads one DER element header and its content. For example, 0x30 0x82 0x01 0x09 gives a
        /// content length of 0x0109 = 265, so 4 header bytes plus 265 content bytes are returned.
        /// For 0x30 0x81 0xE9, 3 header bytes plus 233 content bytes are returned.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> CaeritifcateData = new List<byte>();
            // The guard ensures only three bytes are present; a 0x82 header needs four, and
            // Queue.Dequeue throws InvalidOperationException on an empty queue.
            if (CertRawdata.Count > 2)
            {
                //Take the first two bytes 48 or 82 As per ITU if not terminate the test.
                //As per ITU first byte--> b00110000. 7th bit-->1 Indefinite Length, 8th bit-->1 Length >127 bytes
                //The Second byte is is number of bytes taken to identify the length of the certificable
                //If not reamining bytes of the length. In our second case 2(Length Bytes)+(8Bytes Content length)=10
                //Manuf.crt 268 ,prducertCert--> 233 bytes Hexa(0x109) =268
                //Prod.crt  (0xe9)
                int Len1 = CertRawdata.Dequeue();
                CaeritifcateData.Add((byte)Len1);

                int Len2 = CertRawdata.Dequeue();
                CaeritifcateData.Add((byte)Len2);
                bool bRetvalForLen = false;

                // Only a SEQUENCE (0x30) or SET (0x31) first byte is accepted; under those, any
                // length-form byte other than 0x82 or 0x81 leaves bRetvalForLen false and gives
                // FAIL.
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
                    //According to ITU if length is too small.Check for 1 Length Byte Check only in the case of issue in tester
                    else if (Len2 == 0x81)
                    {
                        bRetvalForLen = true;
                        //One length bytes
                        var CertLength1 = CertRawdata.Dequeue();

                        // The single length byte limits the content to at most 255 bytes.
                        CaeritifcateData.Add(CertLength1);

                        //Extract certificates based on certificate chain length
                        CaeritifcateData.AddRange(DequeCertainBytes(CertRawdata, CertLength1));
                    }
                    if (bRetvalForLen == false)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        // PASS reflects only the header bytes. If fewer content bytes remain than
                        // the length states, DequeCertainBytes returns nothing and the list holds
                        // just the header.
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + Len1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" +Len2.ToString("X").PadLeft(2, '0').ToUpper());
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

        /// <summary>
        /// All or nothing: with at least totalDequebytes queued, exactly that many are removed in
        /// order. Otherwise an empty list is returned and the queue is untouched; zero or a
        /// negative count also yields an empty list.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> Certificate = new List<byte>();

            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    Certificate.Add(QueRawdata.Dequeue());
                }
            }
            return Certificate;
        }
    }
}

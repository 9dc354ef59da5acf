/*
 * Runs a compliance check on the leaf certificate subject that a power transmitter sends during
 * authentication. ExecuteTestcase first decides whether the transmitter supports authentication,
 * using the ESDF or by asking the operator. It then starts the tester service, drives either the
 * MPP or the standard coil sequence, and stores the captured messages in a validation helper.
 * ValidateTest must run after that capture. It passes the stored helper to ValidateSubTest, which
 * reads certificate responses from the stream service's authentication list and adds one
 * sub-result for each of up to two certificates. GetCertificateRawData and DequeCertainBytes split
 * a queued certificate by its length header.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    /// <summary>
    /// The intent of this test case is to validate the PTX_APX: Content-Subject during the authentication phase of an Extended Power Transfer.
    /// </summary>
    public class PTX_APX_CONTENT_SUBJECT : TCExecutionAbstract
    {
        /// <summary>
        /// This function contains ordered list of instructions that will be executed before starting the test. i.e. Whatever needs to be performed before the setup of test
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// This function performs the validation check for the test.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// This function contains ordered list of instructions that is required to conduct the test
        /// </summary>
        /// <returns>Return false if you don't want to capture the data in .pkt file</returns>
        public override bool ExecuteTestcase()
        {
            // Nothing assigns this flag again, so the method returns false on every path.
            bool @continue = false;
            // An ESDF value of false is not final, because the operator prompt below can still
            // make the test applicable.
            bool Auth_supported = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTX_SUPPORTS_AUTHENTICATION);
            DialogResult dr = DialogResult.None;
            if (!Auth_supported)
            {
                // Only a Yes answer enables the test. Any other answer leaves it unsupported and
                // leads to the FAIL branch.
                dr = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
                if (dr == DialogResult.Yes)
                    Auth_supported = true;
            }
            if (Auth_supported)
            {
                // The service is started before the selection check and stopped after it, so it
                // runs even when the test case is not selected.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);

                // Only a selected test drives the coil sequence and stores a validation helper. An
                // unselected one leaves the helper list empty, and ValidateTest then reports it as
                // Blocked.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        // The same DUT coil is used for the placement step and is recorded with
                        // the captured messages.
                        CoilType coil = CoilType.DUT_MPP_GF;
                        ObjComm.startTestCase_MPP(7, coil, MPP_TestCase_Phase.New_Testcases_without_connect, true, true, null);
                        // Caching is turned on before the operator steps and off only after the
                        // messages are stored, so the capture spans the whole attach-and-place
                        // sequence.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_Attach_Coil_2, CoilType.A11_GF, true, true, false); // new added step for MPP
                        ObjComm.Pol_UserInteractions(TestAction.Issue_PlaceDevice, coil, true, true, false);
                        // Waits for valid messages, bounded by the ten-minute delay parameter.
                        // AddStatusMsgs supplies an empty status message list.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Snapshots the messages collected so far, together with the coil, for
                        // ValidateTest to read later.
                        base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Value1, coil));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.A4WP, false, true);
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
                        ObjComm.StartTestCase_V_1_3(3, CoilType.A4WP, SectionID._1_0_V_2_0_Mandatory_Tests, false, true, null);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_Attach_Coil_2, CoilType.Dut_NearTable, true, true);
                        // Waits between attaching the near-table coil and asking for the device to
                        // be placed.
                        ObjComm.WaitFor(500);
                        ObjComm.Pol_UserInteractions(TestAction.Issue_PlaceDevice, CoilType.A4WP, true, true, false);
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        base.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Value1, CoilType.A4WP));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            }
            else
            {
                // ValidateTest keeps this FAIL, because it only sets Blocked when the result is
                // not already FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
            }

            return @continue;
        }

        /// <summary>
        /// This function performs the validation check on the data captured in the test.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            var status = false;
            // Only the first helper is validated, since ExecuteTestcase stores at most one per
            // run.
            if (base.qIvalidationhelpers.Count > 0)
            {
                status = ValidateSubTest(testCase.TestResultObject, base.qIvalidationhelpers[0]);
                // Writes the current overall result back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.FAIL)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                int certificate_count = 0;
                // Certificates are taken from the stream service's authentication message list,
                // not from the messages stored in the helper.
                List<AuthMsg> PTxAuthMsgs = ObjComm.m_StrmSrv.AuthMsgList;
                List<AuthMsg> productAuthMsgList = PTxAuthMsgs.FindAll(x => x.AuthMsgType == AuthenticationMsgType.Certificate_Response);//for PTx only
                // Too few certificates only blocks the overall result. The loop still checks
                // whatever responses exist, and with none it adds no sub-results.
                if (productAuthMsgList?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.Blocked);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }

                foreach (AuthMsg authMsg in productAuthMsgList)
                {
                    certificate_count++;
                    // Each certificate gets its own numbered sub-result, created before the limit
                    // check below.
                    QITestResult latestCertificate_num = new QITestResult(string.Format("Verify Certificate {0}", certificate_count), certificate_count);
                    // Responses beyond the second stop the loop. For example, five responses yield
                    // sub-results for certificates 1 and 2 only.
                    if (certificate_count > 2)//we need to send only 2 certificates per manufacturer in real-time Auth, so validate only 2.
                        break;
                    if (authMsg != null)
                    {
                        // A missing element leaves the matching certificate object empty, and the
                        // field check then runs against those empty fields.
                        QIMsgElement crtfct1 = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.RawManufacturerCACert);//certificate from Pwr Txr
                        ManufacturerCACert rawcrtificate1 = new ManufacturerCACert();
                        if (crtfct1 != null) rawcrtificate1.UpdateCertificateFields(crtfct1.PayloadBytes);

                        QIMsgElement crtfct2 = ObjComm.objhelper.GetQIdecodedElement(authMsg.msgElements, MsgDecodedEnum.RawProductCACert);//certificate from Pwr Txr
                        ProductCACert rawcrtificate2 = new ProductCACert();
                        if (crtfct2 != null) rawcrtificate2.UpdateCertificateFields(crtfct2.PayloadBytes);
                        List<MsgDecodedEnum> certificatefield_names = new List<MsgDecodedEnum>()
                                                                                        {
                                                                                            MsgDecodedEnum.LeafCertificateSubject,
                                                                                            MsgDecodedEnum.LeafCertificateSubjectAttribute1,
                                                                                            MsgDecodedEnum.LeafCertificateSubjectAttribute2
                                                                                        };
                        // Checks the subject and its two attributes listed above, recording any
                        // verdict on this certificate's sub-result.
                        ObjComm.objhelper.validateAuthenticationCertificateFields(latestCertificate_num, rawcrtificate1, rawcrtificate2, certificatefield_names);
                    }
                    else
                    {
                        latestCertificate_num.UpdateTestResult(TestResult.Blocked);
                        latestCertificate_num.UpdateTestDesc(string.Format("Tester unable to find Certificate {0}", certificate_count));
                    }

                    //Result for subject DN generation for a given leaf certificate
                    if (latestCertificate_num.TestResult == TestResult.NotTested)
                    {
                        // Reached only when the field check left the sub-result NotTested, which
                        // this test treats as a pass.
                        latestCertificate_num.UpdateTestResult(TestResult.PASS);
                        latestCertificate_num.UpdateTestDesc("Leaf Certificate subject DN contains X.500 common name attribute, X.500 tagAfi attribute and LDAP userID attribute");
                    }
                    qITest.AddTest(latestCertificate_num);
                }

            }
            catch (Exception ex)
            {
                // Any exception ends validation. Sub-results added before it stay in place, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }
        /// <summary>
        /// Builds the status message passed to waitforvalidMsgs, with an empty element list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageList = new List<StatusMessageElement>();
            return new StatusMessage(StatusMessageList, 1);
        }
        /// <summary>
        /// Copies one certificate, header included, from the queue into a byte list and records on
        /// qITest whether the header is valid. It needs more than two queued bytes; otherwise it
        /// returns an empty list and leaves qITest unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            List<byte> payloadBytes = new List<byte>();
            //First 2 bytes(0x30 0x82) represents length of raw certificate
            if (CertRawdata.Count > 2)
            {
                int byte_1 = CertRawdata.Dequeue();
                payloadBytes.Add((byte)byte_1);
                int byte_2 = CertRawdata.Dequeue();
                payloadBytes.Add((byte)byte_2);
                bool is_len_present = false;
                // The first byte must be 0x30 or 0x31. The second byte then says how the length is
                // encoded.
                if (byte_1 == 0x30 || byte_1 == 0x31)
                {
                    if (byte_2 == 0x82)
                    {
                        is_len_present = true;
                        byte length_1 = CertRawdata.Dequeue();
                        byte length_2 = CertRawdata.Dequeue();
                        payloadBytes.Add(length_1);
                        payloadBytes.Add(length_2);
                        // The two length bytes are read big-endian. For example, 0x01 and 0x2C
                        // give a 300-byte body.
                        int certificate_len = (length_1 << 8) | length_2;
                        payloadBytes.AddRange(DequeCertainBytes(CertRawdata, certificate_len));
                    }
                    else if (byte_2 == 0x81)
                    {
                        // With 0x81, a single length byte follows. For example, 0x7F gives a
                        // 127-byte body.
                        is_len_present = true;
                        byte length = CertRawdata.Dequeue();
                        payloadBytes.Add(length);
                        payloadBytes.AddRange(DequeCertainBytes(CertRawdata, length));
                    }
                    // Any other second byte is reported as FAIL, and only the two header bytes are
                    // returned.
                    if (!is_len_present)
                    {
                        qITest.UpdateTestResult(TestResult.FAIL);
                        qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30, 0x82");
                    }
                    else
                    {
                        qITest.UpdateTestResult(TestResult.PASS);
                        qITest.UpdateTestDesc("The first two bytes of Certificate contain 0x" + byte_1.ToString("X").PadLeft(2, '0').ToUpper() + ", 0x" + byte_2.ToString("X").PadLeft(2, '0').ToUpper());
                    }
                }
                else
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("The first two bytes of Certificate does not contain 0x30 or 0x31");
                }
            }
            return payloadBytes;
        }
        /// <summary>
        /// Dequeues exactly totalDequebytes bytes in order, or none when fewer remain. A short
        /// queue therefore yields an empty list and stays intact.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            List<byte> payloadBytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    payloadBytes.Add(QueRawdata.Dequeue());
                }
            }
            return payloadBytes;
        }
    }
}

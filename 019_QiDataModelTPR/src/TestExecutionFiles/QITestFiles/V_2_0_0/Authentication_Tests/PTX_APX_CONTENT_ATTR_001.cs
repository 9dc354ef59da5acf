/*
 * Checks selected attribute fields of the certificates a power transmitter sends during
 * authentication. ExecuteTestcase confirms authentication support from the ESDF configuration, or
 * by asking the operator, then runs a capture on the tester (MPP mode on coil G, otherwise coil
 * F). It waits for messages and stores one validation helper. ValidateTest must run afterwards: it
 * treats that helper as proof the capture finished and calls ValidateSubTest. ValidateSubTest
 * reads CERTIFICATE messages from the stream service's shared authentication list and checks at
 * most two certificates. The byte-queue helpers at the end cut one DER-encoded element, header and
 * body, off the front of a queue.
 */
using AppFrameWork;
using TelroTra;
using LordeLix;
using PacketModuleLib;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ProductCACert = ElteNor.ProductCACert;
using ManufacturerCACert = ElteNor.ManufacturerCACert;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Authentication_Tests
{
    public class PTX_APX_CONTENT_ATTR_001 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

            return;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            var res = false;
            // When the configuration reports false, the operator is asked instead, so a Yes
            // overrides it; a No sends the test to the not-applicable branch below.
            bool Supports_Authentication = AppFrameWork.AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.PTx_Supports_Authentication);

            DialogResult dialogRes = DialogResult.None;

            if (!Supports_Authentication)
            {
                dialogRes = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                if (dialogRes == DialogResult.Yes)
                    Supports_Authentication = true;
            }

            if (Supports_Authentication)
            {
                // The service is started and stopped with the same test id, and Stop_Service runs
                // whether or not the test case is selected.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
                    {
                        CoilType coilType = CoilType.COIL_G;
                        // The MPP path starts on coil G in the PTx error-response phase, then asks
                        // the operator to place coil A and remove coil G.
                        ObjComm.startTestCase_MPP((int)MPP_System_Mode.MPP_mode_GPP_WPTTR, coilType, MPP_TestCase_Phase.MPPFSK_PTxErrorResponse, true);

                        ObjComm.Pol_UserInteractions(TestAction.place, CoilType.COIL_A, true);
                        ObjComm.Pol_UserInteractions(TestAction.remove, coilType, true);

                        // Blocks until valid messages arrive or the ten-minute timing parameter
                        // runs out; AddStatusMsgs supplies a status message with an empty element
                        // list.
                        ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // ValidateTest needs this entry: with an empty helper list it fails the
                        // test as an incomplete capture.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
                    }
                    else
                    {
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.COIL_F);
                        // Caching is switched on before this capture starts and switched off again
                        // once the messages have been collected.
                        ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);

                        ObjComm.StartTestCase_V_1_3(3, CoilType.COIL_F, SectionID.FSKCommunications, false);
                        ObjComm.Pol_UserInteractions(TestAction.place, CoilType.COIL_A, true);
                        // Pauses between the place and remove prompts so the two interactions do
                        // not run back to back.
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
                // Marks the case NotSelected; ValidateTest checks for that result so it does not
                // turn it into a FAIL.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication");
                testCase.TestResultObject.UpdateTestResult(TestResult.NotSelected);
            }

            return res;
        }

        public override bool ValidateTest()
        {
            var vRes = false;

            // Only the first helper is passed on, and ValidateSubTest reads messages from the
            // stream service rather than from the helper, so the helper mainly decides whether
            // validation runs at all.
            if (qIvalidationhelpers.Count > 0)
            {
                vRes = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever overall result ValidateSubTest left on the test result
                // object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NotSelected)
            {
                // Reached when nothing was captured for a test that is still selected and
                // applicable.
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
                // Fewer than two certificates fails the whole test, yet the loop below still
                // checks any certificate that was found; with one message the outcome is FAIL plus
                // one sub-result.
                if (certMsgs?.Count < 2)
                {
                    qITest.UpdateTestResult(TestResult.FAIL);
                    qITest.UpdateTestDesc("Sufficient number of Certificates were not sent by two different Power Transmitter Products supporting Authentication from the same manufacturer, verify setup and rerun");
                }
                foreach (var qimsg in certMsgs)
                {
                    i++;
                    // The counter is incremented and the result built before the limit check, so a
                    // third message stops the loop and the results are numbered 1 and 2.
                    var vResult = new QITestResult($"Verify Certificate {i}", i);
                    if (i > 2)
                        break;
                    if (qimsg != null)
                    {
                        // The Certificate element fills the manufacturer CA object and the
                        // Certificate_Chain element fills the product CA object; a missing element
                        // leaves that object freshly constructed.
                        var logMsgElement = ObjComm.objhelper.GetQIdecodedElement(qimsg.msgElements, MsgDecodedEnum.Certificate);
                        var mfrCert = new ManufacturerCACert();
                        if (logMsgElement != null)
                            mfrCert.UpdateCertificateFields(logMsgElement.PayloadBytes);
                        var logMsgElement1 = ObjComm.objhelper.GetQIdecodedElement(qimsg.msgElements, MsgDecodedEnum.Certificate_Chain);
                        var productCACert = new ProductCACert();
                        if (logMsgElement1 != null)
                            productCACert.UpdateCertificateFields(logMsgElement1.PayloadBytes);

                        // Only these three decoded fields are passed to the shared field
                        // validator.
                        var certElementFields = new List<MsgDecodedEnum>()
                        {
                            MsgDecodedEnum.Sig_AlgID_OID ,
                            MsgDecodedEnum.Public_Key_X,
                            MsgDecodedEnum.Version,
                        };

                        ObjComm.objhelper.validateAuthenticationCertificateFields(vResult, mfrCert, productCACert, certElementFields);
                    }
                    else
                    {
                        vResult.UpdateTestResult(TestResult.FAIL);
                        vResult.UpdateTestDesc($"Tester unable to find Certificate {i}");
                    }

                    // A PASS is reported as Info with three descriptive lines; any other result
                    // stays as the validator set it.
                    if (vResult.TestResult == TestResult.PASS)
                    {
                        vResult.UpdateTestResult(TestResult.Info);
                        vResult.UpdateTestDesc("Leaf Certificates Signature is ECDSA-SHA256");
                        vResult.UpdateTestDesc("Leaf Certificates ECC public key specified with NISTp256");
                        vResult.UpdateTestDesc("Leaf Certificates specifier for X.509version 3 certificate");
                    }

                    qITest.AddTest(vResult);
                }
            }
            catch (Exception e)
            {
                // The exception is only logged, so sub-results added before it remain and the
                // overall result is not changed here.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " --> ValidateTest()" + e);
            }
            return vRes;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tmpMessageElements = new List<StatusMessageElement>();


            StatusMessage sm = new StatusMessage(tmpMessageElements, 1);
            return sm;
        }

        /// <summary>
        /// Reads one DER element from the queue head. Example: 30 82 01 F4 gives length (0x01
        /// &lt;&lt; 8) | 0xF4 = 500, so 500 more bytes are taken and the list holds 504. With 30 81
        /// 40 it takes 64 and holds 67. With three bytes or fewer nothing is consumed, and the
        /// result is left unchanged.
        /// </summary>
        private List<byte> GetCertificateRawData(QITestResult qITest, Queue<byte> CertRawdata)
        {
            var listBytes = new List<byte>();
            if (CertRawdata.Count > 2)
            {
                var bt1 = CertRawdata.Dequeue();
                listBytes.Add(bt1);
                var bt2 = CertRawdata.Dequeue();
                listBytes.Add(bt2);
                var validCertificate = false;
                // Any other first byte or unknown length byte still consumes the two header bytes,
                // so a following read starts two bytes further on.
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
        /// All or nothing: when fewer than the requested bytes remain, an empty list is returned
        /// and the queue is left untouched.
        /// </summary>
        private List<byte> DequeCertainBytes(Queue<byte> QueRawdata, int totalDequebytes)
        {
            var extractCertificateBytes = new List<byte>();
            if (QueRawdata.Count >= totalDequebytes)
            {
                for (int i = 0; i < totalDequebytes; i++)
                {
                    extractCertificateBytes.Add(QueRawdata.Dequeue());
                }
            }
            return extractCertificateBytes;
        }
    }
}

/*
 * Checks the certificate responses in a captured authentication exchange. For each CERTIFICATE_GET
 * request it finds the matching response, checks two decoded header fields and measures the length
 * of that chain segment. It then compares the root-certificate hash in the first valid chain
 * certificate with a fixed byte table. Results go to the caller's QITestResult as numbered
 * sub-results: 1 for the header, 2 for the length and 3 for the chain. ObjComm must be set before
 * ValidateSubTest runs, because every step reads the message list and helpers from it. The length
 * check keeps a running previousLength, so responses must be handled in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    
    public class PTX_APX_CRT_LEN_004_MPP_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        /// <summary>
        /// When expectedCertificateLength is -1, the payload count of the first non-null response
        /// becomes the limit for every response. For example, a first response of 200 bytes sets
        /// the limit to 200. Exceptions are logged, and any sub-results already added stay in
        /// qITest.
        /// </summary>
        public bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, TestCaseDetails testCase, int expectedCertificateLength = -1)
        {
            bool returnResult = false;
            // All three results are created here so the early-exit paths have results to report;
            // the loop replaces results 1 and 2 for each response.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate header", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate length", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate chain validated correctly", 3);

            try
            {


                // The list is read once and used both for the chain certificates and for the
                // request search below.
                var authMsgList = ObjComm.m_StrmSrv.AuthMsgList;
                var validchaincertList = ObjComm.objhelper.GetValidCertificates(authMsgList);

                // FindAll returns an empty list when nothing matches, so the Count test below is
                // what detects that no certificate was requested.
                var Certificates = (authMsgList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE_GET));

                bool headerResult = false;
                bool lengthResult = false;
                int previousLength = 0;
                // With no requests, the header and length results are both marked
                // Warning_Investigate and the chain check is skipped.
                if (Certificates == null || Certificates.Count == 0)
                {
                    itest1.UpdateTestResult(TestResult.Warning_Investigate);
                    itest2.UpdateTestResult(TestResult.Warning_Investigate);
                    itest1.UpdateTestDesc("BSUT failed to send Certificate", -1);
                    itest2.UpdateTestDesc("BSUT failed to send Certificate", -1);
                    qITest.AddTest(itest1, true);
                    qITest.AddTest(itest2, true);
                    return returnResult;
                }
                foreach (var item in Certificates)
                {
                    // Get Authentication Message
                    var certificate = ObjComm.objhelper.GetAuthMsgResponse(authMsgList, item);
                    if (expectedCertificateLength == -1 && certificate != null) expectedCertificateLength = certificate.Payload.Count;
                    if (certificate != null)
                    {
                        // A fresh result object for each response gives every response its own
                        // header and length entry in qITest.
                        itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate header", 1);
                        headerResult = ValidateCertificateHeader(qITest, itest1, certificate);
                        itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate length", 2);
                        // previousLength is passed by ref, so this call moves it to the current
                        // response's last payload index, ready for the next response.
                        lengthResult = ValidateCertLength(expectedCertificateLength, qITest, itest2, certificate, ref previousLength);

                    }
                    else
                    {
                        // A missing response ends the loop. Results for earlier responses remain,
                        // and the chain check below still runs.
                        itest1.UpdateTestResult(TestResult.Warning_Investigate);
                        itest1.UpdateTestDesc("PTx DUT failed to send valid Certificate", -1);
                        qITest.AddTest(itest1, true);
                        break;
                    }

                }
                // Result 3 is added only when valid chain certificates exist; otherwise qITest has
                // no chain entry.
                if (validchaincertList != null && validchaincertList.Count > 0)
                {
                    VerifyCertificationChain(itest3, validchaincertList);
                    qITest.AddTest(itest3, true);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeCommonHardware, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
                return returnResult;
            }

            return returnResult;
        }

        /// <summary>
        /// Fills itest3 without adding it, leaving that to the caller. It reads only the
        /// Root_Cert_Hash element of the first certificate in the list. A missing element gives
        /// Warning_Investigate, a byte-for-byte match gives PASS and anything else gives FAIL.
        /// </summary>
        private static void VerifyCertificationChain(QITestResult itest3, List<AuthMsg> Certificates)
        {

            try
            {

                //WPC root hash as per spec
                byte[] WPCroothash = new byte[] { 0xA1, 0x75, 0x9E, 0xCC, 0xA0, 0xBE, 0x3B, 0x85, 0x01, 0x18, 0x18, 0x3E, 0xD6, 0xCD, 0xD6, 0xD4, 0xA5, 0xDB, 0x7D, 0x83, 0xE6, 0xFD, 0x0E, 0x6F, 0x47, 0x5C,
                                        0xE4, 0xBB, 0x6E, 0xA0, 0x14, 0x24 };
                QIMsgElement RootCertificateHash = Certificates[0].msgElements.GetMsgElement(MsgDecodedEnum.Root_Cert_Hash);
                if (RootCertificateHash == null)
                {
                    itest3.UpdateTestResult(TestResult.Warning_Investigate);
                    itest3.UpdateTestDesc("Root Certificate Hash element not found.", -1);
                    return;
                }
                byte[] RootCertHashforManuCert = RootCertificateHash.PayloadBytes.ToArray();

                //Compare Root Hash with WPC roothash
                bool result = WPCroothash.SequenceEqual(RootCertHashforManuCert);
                if (result)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("Certificate chain signed by WPC root certificate key", -1);
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc("Certificate chain not signed by WPC root certificate key", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeCommonHardware, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// The segment length is the last payload index minus the previous response's last index.
        /// For example, a 120-byte response gives cur 119 and length 119 − 0 = 119. A following
        /// 240-byte response gives cur 239 and length 239 − 119 = 120. The check passes when the
        /// length is above 1 and at most the limit.
        /// </summary>
        private bool ValidateCertLength(int expectedCertificateLength, QITestResult qITest, QITestResult itest2, AuthMsg certificate, ref int previousLength)
        {
            bool returnResult = false;
            try
            {
                int cur = certificate.Payload.Count - 1;
                if (certificate.Payload != null && certificate.Payload.Count > 1)
                {

                    int currentLength = cur - previousLength;
                    // A payload of one byte or less skips this block, so itest2 is added below
                    // without a result or a packet mapping.
                    if (currentLength > 1 && currentLength <= expectedCertificateLength)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                    }
                    else
                    {
                        returnResult = true;
                        itest2.UpdateTestResult(TestResult.FAIL);
                    }


                    // Links the result to the first packet's index and to the start times of the
                    // first and last Qi packets, with the measured length and the limit in the
                    // text.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, certificate.QiMsgs.FirstOrDefault().GlobalPktIndex, certificate.QiMsgs.FirstOrDefault().dStartTime, certificate.QiMsgs.LastOrDefault().dStartTime, $"Length of Certificate Chain Segment: {currentLength}, Limit[ 1 ~ {expectedCertificateLength}]");
                    // previousLength moves forward only when a length was measured.
                    previousLength = cur;
                }
                qITest.AddTest(itest2, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeCommonHardware, MethodBase.GetCurrentMethod().Name + ex);
            }
            return returnResult;
        }

        private bool ValidateCertificateHeader(QITestResult qITest, QITestResult itest1, AuthMsg certificate)
        {
            bool returnResult = false;
            try
            {

                var CertHeader = ObjComm.objhelper.GetQIdecodedElement(certificate.msgElements, MsgDecodedEnum.CERTIFICATE_LEN);
                var CertMsghdr = ObjComm.objhelper.GetQIdecodedElement(certificate.msgElements, MsgDecodedEnum.Msg_Hdr);
                // Passes only when the decoded CERTIFICATE_LEN value is 1 and the Msg_Hdr value is
                // 2. Both outcomes map the result to the response's packets and add itest1.
                if (CertHeader.ParamValue == 1 && CertMsghdr.ParamValue == 2)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, certificate.QiMsgs.FirstOrDefault().GlobalPktIndex, certificate.QiMsgs.FirstOrDefault().dStartTime, certificate.QiMsgs.LastOrDefault().dStartTime, "Certificate response starts with header 0x12");
                }
                else
                {
                    returnResult = true;
                    itest1.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, certificate.QiMsgs.FirstOrDefault().GlobalPktIndex, certificate.QiMsgs.FirstOrDefault().dStartTime, certificate.QiMsgs.LastOrDefault().dStartTime, "Certificate response does not starts with header 0x12");
                }
                qITest.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeCommonHardware, MethodBase.GetCurrentMethod().Name + ex);
            }
            return returnResult;
        }
    }
}

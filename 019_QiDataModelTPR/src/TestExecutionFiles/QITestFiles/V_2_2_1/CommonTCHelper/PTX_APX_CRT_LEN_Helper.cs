/*
 * Validates certificate responses captured from the tester stream. ValidateSubTest takes the
 * CERTIFICATE messages from ObjComm.m_StrmSrv.AuthMsgList and pairs each one with its response
 * through ObjComm.objhelper. Each response gets a header check and a segment-length check, and a
 * running cumulative length is carried from one response to the next. Afterwards, the hash of the
 * first certificate returned by GetValidCertificates is compared against a fixed byte table. Every
 * check adds its QITestResult to the passed qITest, and ObjComm must be set before ValidateSubTest
 * is called.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Power_Transfer_Phase_Tests;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.CommonTCHelper
{
    public class PTX_APX_CRT_LEN_Helper
    {

        public QI_TesterCommCfg ObjComm { get; set; }

        /// <summary>
        /// Package received by the Tester/Power Encoder
        /// </summary>
        public QIvalidationhelper QiPktData { get; set; }

        /// <summary>
        /// When expectedCertLength is left at -1, the limit becomes the payload count of the first
        /// valid response and is reused for every later segment.
        /// </summary>
        public bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, TestCaseDetails testCase, int expectedCertLength = -1)
        {
            bool FailFlag = false;
            try
            {
                #region Test Details
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate header", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate length", 2);
                #endregion
                // Get all messages....
                List<AuthMsg> messageList = ObjComm.m_StrmSrv.AuthMsgList;
                // With no certificate requests, both checks become INCOMPLETE and the method
                // returns early, so the chain-hash check is not run.
                List<AuthMsg> Certificates_List = messageList.FindAll(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE);

                var _isHeader = false;
                bool _validLength = false;
                // previousLength starts at 0, so the first segment's length is its payload count
                // minus one.
                int previousLength = 0;
                if (Certificates_List == null || Certificates_List.Count == 0)
                {
                    itest1.UpdateTestResult( TestResult.INCOMPLETE);
                    itest2.UpdateTestResult( TestResult.INCOMPLETE);

                    itest1.UpdateTestDesc("BSUT failed to send Certificate");
                    itest2.UpdateTestDesc("BSUT failed to send Certificate");

                    qITest.AddTest(itest1, true);
                    qITest.AddTest(itest2, true);


                    return FailFlag;
                }

                // Iterate over CertFragments....
                foreach (AuthMsg cert in Certificates_List)
                {
                    // Pairs each request with its response from the full message list. When no
                    // response is found, only itest1 is marked INCOMPLETE and added, and
                    // previousLength stays unchanged.
                    AuthMsg validCert = ObjComm.objhelper.GetAuthMsgResponse(messageList, cert);
                    #region Do the validations

                    if (validCert != null)
                    {
                        if (expectedCertLength == -1)
                            expectedCertLength = validCert.Payload.Count;
                        // Certificate Header Validation
                        itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate header", 1);
                        // Fresh result objects are created for each response, so every certificate
                        // segment gets its own header and length entries in qITest.
                        _isHeader = ValidateCertificateHeader(qITest, itest1, validCert);

                        //Certificate Length Validation
                        itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate length", 2);
                        _validLength = ValidateCertLength(qITest, expectedCertLength, itest2, validCert, ref previousLength);

                    }
                    else
                    {
                        itest1.UpdateTestResult( TestResult.INCOMPLETE);
                        itest1.UpdateTestDesc("PTx DUT failed to send valid Certificate");
                        qITest.AddTest(itest1, true);

                    }

                    #endregion

                }


                #region 2.3.4.5.7	Checks
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + "Verify Certificate chain validated correctly", 3);


                // A null list adds no chain result at all. An empty list passes null to
                // VerifyCertChainhash, which records a FAIL.
                List<AuthMsg> FindValidCerts = ObjComm.objhelper.GetValidCertificates(messageList);
                if (FindValidCerts != null)
                    VerifyCertChainhash(qITest, itest3, FindValidCerts.FirstOrDefault());
                #endregion




            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return FailFlag;
        }

        /// <summary>
        /// Returns true when the hashes do not match. A missing certificate, hash element or
        /// payload counts as a mismatch.
        /// </summary>
        private bool VerifyCertChainhash(QITestResult qITest, QITestResult itest3, AuthMsg cert)
        {
            bool FailFlag = false;
            byte[] SHD_hashValue = { 0xa1, 0x75, 0x9e, 0xcc, 0xa0, 0xbe, 0x3b, 0x85,
        0x01, 0x18, 0x18, 0x3e, 0xd6, 0xcd, 0xd6, 0xd4,
        0xa5, 0xdb, 0x7d, 0x83, 0xe6, 0xfd, 0x0e, 0x6f,
        0x47, 0x5c, 0xe4, 0xbb, 0x6e, 0xa0, 0x14, 0x24
        };

            // Every step in this chain is null-conditional, so any missing link leaves _Hash_val
            // null instead of throwing.
            byte[] _Hash_val = cert?.msgElements?.GetMsgElement(MsgDecodedEnum.CertHash_HashResp)?.PayloadBytes?.ToArray();
            bool cmpRes = false;
            if (_Hash_val != null)
                cmpRes = SHD_hashValue.SequenceEqual(_Hash_val);
            if (cmpRes)
            {
                itest3.UpdateTestResult( TestResult.PASS);
                itest3.UpdateTestDesc("Certificate chain signed by WPC root certificate key");
            }
            else
            {
                FailFlag = true;
                itest3.UpdateTestResult( TestResult.FAIL);
                itest3.UpdateTestDesc("Certificate chain not signed by WPC root certificate key");
            }

            qITest.AddTest(itest3, true);
            return FailFlag;
        }

        /// <summary>
        /// Verify Certificate length
        /// </summary>
        /// <param name="expectedCertLength"></param>
        /// <param name="itest2"></param>
        /// <param name="cert"></param>
        /// <returns></returns>
        private bool ValidateCertLength(QITestResult qITest, int expectedCertLength, QITestResult itest2, AuthMsg cert, ref int previousLength)
        {
            bool FailFlag = false;
            try
            {
                // Payloads of zero or one byte leave itest2 with no result and previousLength
                // unchanged, but itest2 is still added below.
                if (cert?.Payload != null && cert.Payload.Count > 1)
                {

                    // Current Cert Length
                    var currentlength = cert.Payload.Count - 1;
                    // consider the previous length when validating Cert Length
                    var LengthValue = currentlength - previousLength;

                    // A segment passes when its length is from 2 up to expectedCertLength. For
                    // example, with previousLength 0, a payload of 33 gives currentlength 32 and
                    // LengthValue 32, which passes when the limit is 33. A next payload of 65
                    // gives 64 - 32 = 32.
                    if (LengthValue > 1 && !(LengthValue > expectedCertLength))
                    {
                        itest2.UpdateTestResult( TestResult.PASS);
                    }
                    else
                    {
                        FailFlag = true;
                        itest2.UpdateTestResult( TestResult.FAIL);
                    }

                    // Maps the result to the first packet's index and to the time span from the
                    // first to the last packet of this response.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, cert.QiMsgs.FirstOrDefault().GlobalPktIndex, cert.QiMsgs.FirstOrDefault().dStartTime, cert.QiMsgs.LastOrDefault().dStartTime, $"Length of Certificate Chain Segment: {LengthValue}, Limit[ 1 ~ {expectedCertLength}]");
                    // Updated only for payloads that were evaluated, so the next response's length
                    // is measured from this cumulative value.
                    previousLength = currentlength;

                }
                qITest.AddTest(itest2, true);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + "" + ex?.ToString());
            }
            return FailFlag;
        }

        /// <summary>
        /// Verify Certificate header
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="itest1"></param>
        /// <param name="cert"></param>
        private bool ValidateCertificateHeader(QITestResult qITest, QITestResult itest1, AuthMsg cert)
        {
            bool FailFlag = false;
            try
            {
                QIMsgElement expectedheaderQiElement = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.CertHeaderResponse);
                QIMsgElement expectedtotalLenElement = ObjComm.objhelper.GetQIdecodedElement(cert.msgElements, MsgDecodedEnum.CertLength_Resp);

                // Passes only when both decoded elements exist and carry ParamValue 1 and 2
                // respectively. Any other case, including a missing element, is a FAIL.
                if (expectedheaderQiElement != null && expectedtotalLenElement != null && expectedheaderQiElement.ParamValue == 1 && expectedtotalLenElement.ParamValue == 2)
                {
                    itest1.UpdateTestResult( TestResult.PASS);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cert.QiMsgs.FirstOrDefault().GlobalPktIndex, cert.QiMsgs.FirstOrDefault().dStartTime, cert.QiMsgs.LastOrDefault().dStartTime, "Certificate response starts with header 0x12");

                }
                else
                {
                    FailFlag = true;
                    itest1.UpdateTestResult( TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, cert.QiMsgs.FirstOrDefault().GlobalPktIndex, cert.QiMsgs.FirstOrDefault().dStartTime, cert.QiMsgs.LastOrDefault().dStartTime, "Certificate response does not starts with header 0x12");

                }
                qITest.AddTest(itest1, true);
            }
            catch (Exception ex)
            {
                // Logs the current method's name followed by the exception text, then returns
                // FailFlag unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + "" + ex?.ToString());
            }
            return FailFlag;
        }
    }
}

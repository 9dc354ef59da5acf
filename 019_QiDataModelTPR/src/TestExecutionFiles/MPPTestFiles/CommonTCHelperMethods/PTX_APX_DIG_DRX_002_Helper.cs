/*
 * Checks that a device returns the same digest in five coil-removal-to-placement sequences, and
 * that the first digest equals the SHA-256 hash of the first certificate response. ValidateSubTest
 * splits the captured packets into sequences and picks out each sequence's authentication
 * messages. It checks the DIGEST_GET/DIGESTS pair in every sequence and the
 * CERTIFICATE_GET/CERTIFICATES pair only in the first. It then passes the collected digests and
 * certificate bytes to ValidateDigestsAndHash. An early failure adds only the failing sub-result
 * and returns. Sub-result 1 covers digest consistency and 2 covers the hash comparison, and both
 * need ObjComm to be set first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class PTX_APX_DIG_DRX_002_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }

        /// <summary>
        /// Needs exactly five sequences; any other count, or null, marks result 1 as
        /// Warning_Investigate.
        /// </summary>
        public bool ValidateSubTest(QITestResult testobj, QIvalidationhelper qIvalidationhelper, TestCaseDetails testCase)
        {
            bool returnResult = false;
            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Digest_1 response with other DIGEST", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Validate Digest_1 with SHA-256 digest of Certificate_1", 2);
            try
            {
                List<List<iMsg>> packetsequences = null;
                packetsequences = ObjComm.objhelper.GetCoilRemovetoNextCoilPlace(qIvalidationhelper.allmgs);
                if (packetsequences != null && packetsequences.Count == 5)
                {
                    var digestList = new List<AuthMsg>();
                    byte[] certificateData = null;
                    AuthMsg firstCertMsg = null;
                    // Each pass adds at most one digest, so with five sequences the loop visits
                    // all of them unless a check returns early.
                    for (int seqIndex = 0; seqIndex < packetsequences.Count && digestList.Count < 5; seqIndex++)
                    {
                        var seq = packetsequences[seqIndex];
                        int seqNum = seqIndex + 1;
                        // A message belongs to a sequence when any of its Qi packets is in that
                        // sequence, so a message whose packets span two sequences is counted in
                        // both.
                        List<AuthMsg> authMsgs = ObjComm.m_StrmSrv.AuthMsgList.Where(x =>
                                            x.QiMsgs.Any(y => seq.Contains(y))
                                        ).ToList();

                        if (authMsgs == null || authMsgs.Count == 0)
                        {
                            itest1.UpdateTestResult(TestResult.Warning_Investigate);
                            itest1.UpdateTestDesc($"Authentication messages are not found in sequence {seqNum}, Verify the setup and rerun");
                            testobj.AddTest(itest1, true);
                            return returnResult;
                        }

                        // Takes the last DIGEST_GET and DIGESTS in the sequence and checks them as
                        // a request-response pair; the response becomes this sequence's digest.
                        if (!ValidateDigestFlow(itest1, authMsgs, seqNum, out AuthMsg msgDigest))
                        {
                            testobj.AddTest(itest1, true);
                            return returnResult;
                        }

                        // Only the first sequence is checked for a certificate, and its bytes
                        // become Certificate_1 for the hash comparison.
                        if (seqNum == 1)
                        {
                            if (!ValidateCertificateFlow(itest2, authMsgs, seqNum, out AuthMsg msgCert))
                            {
                                testobj.AddTest(itest2, true);
                                return returnResult;
                            }

                            // The return value is not used. If the response is null or incomplete,
                            // certificateData stays null and result 2 later becomes
                            // Warning_Investigate.
                            TryExtractCertificateData(msgCert, out firstCertMsg, out certificateData);
                        }

                        // A digest must carry at least 32 bytes before it is collected, so later
                        // comparisons never see a short payload.
                        if (!ValidateDigestPayloadCount(itest1, msgDigest.msgElements.FirstOrDefault(x => x.msgDecoded == MsgDecodedEnum.Digest), seqNum))
                        {
                            testobj.AddTest(itest1, true);
                            return returnResult;
                        }

                        digestList.Add(msgDigest);
                    }

                    if (digestList.Count < 5)
                    {
                        itest1.UpdateTestResult(TestResult.Warning_Investigate);
                        itest1.UpdateTestDesc("PTx could not send five valid DIGEST responses");
                        testobj.AddTest(itest1, true);
                        return returnResult;
                    }

                    // Sets both results, which are then added in order: 1, then 2.
                    ValidateDigestsAndHash(itest1, itest2, digestList, certificateData, firstCertMsg);
                    testobj.AddTest(itest1, true);
                    testobj.AddTest(itest2, true);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.Warning_Investigate);
                    itest1.UpdateTestDesc("Could not capture complete test sequence. Verify setup and rerun.");
                    testobj.AddTest(itest1, true);
                    return returnResult;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }
            return returnResult;
        }

        /// <summary>
        /// Copies the certificate payload and drops a leading 0x12 byte, so the hash covers only
        /// the remaining bytes. For example, [0x12, A, B] becomes [A, B]. Returns false only for a
        /// null or incomplete message; otherwise it returns true, even after a logged exception.
        /// </summary>
        private bool TryExtractCertificateData(AuthMsg msgCert, out AuthMsg firstCertMsg, out byte[] certificateData)
        {
            firstCertMsg = null;
            certificateData = null;

            try
            {
                if (msgCert == null || !msgCert.IsCompleteCertificate) return false;

                // The new list is a copy, so removing its first byte leaves msgCert.Payload
                // unchanged.
                var tempList = new List<byte>(msgCert.Payload);
                if (tempList != null && tempList.Count > 0 && tempList[0] == 0x12)
                    tempList.RemoveAt(0);

                certificateData = tempList.ToArray();
                firstCertMsg = msgCert;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }            
            return true;
        }

        /// <summary>
        /// Sets result 1 from a comparison of all digests and result 2 from the SHA-256 check, and
        /// maps each result to packet timings.
        /// </summary>
        private void ValidateDigestsAndHash(QITestResult itest1, QITestResult itest2, List<AuthMsg> digestList, byte[] certificateData, AuthMsg firstCertMsg)
        {
            try
            {
                //Validation Start

                //Step 1 : Validate all 5 DIGEST messages
                bool allMatch = CheckAllDigestsMatch(digestList, out List<int> mismatchSeq);
                if (allMatch)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("Digest_1 = Digest_2\r\nDigest_1 = Digest_3\r\nDigest_1 = Digest_4\r\nDigest_1 = Digest_5");
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("Digests mismatch across runs.\r\nDigest_1 does not match with " + string.Join(", ", mismatchSeq.Select(x => $"Digest_{x}")) + "\r\n");
                }

                // The mapping for result 1 runs from the first packet of the first digest to the
                // stop time of the last packet of the last digest.
                var firstDigestMsg = digestList.FirstOrDefault();
                var gpIndex1 = firstDigestMsg?.QiMsgs?.FirstOrDefault();
                var lastDigestMsg = digestList.LastOrDefault();
                var gplastIndex1 = lastDigestMsg?.QiMsgs?.LastOrDefault();
                if (gpIndex1 != null && gplastIndex1 != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, gpIndex1.GlobalPktIndex, gpIndex1.dStartTime, gplastIndex1.dStopTime);
                }

                //Step 2 : Validate Digest_1 with the SHA-256 digest of Certificate_1 and if else display Digest_1 and the SHA-256 digest of Certificate_1
                if (certificateData == null)
                {
                    // A null certificateData leaves result 2 as Warning_Investigate and skips its
                    // packet mapping.
                    itest2.UpdateTestResult(TestResult.Warning_Investigate);
                    itest2.UpdateTestDesc("Certificate response not found, Verify the setup and rerun");
                    return;
                }

                bool digestMatchesHash = CheckDigestMatchesHash(digestList.FirstOrDefault(), certificateData);
                if (digestMatchesHash)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    itest2.UpdateTestDesc("Digest_1 = the 32-byte SHA-256 digest of Certificate_1");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    // On a mismatch the hash is computed again, so the text can show both values
                    // in hex next to each other.
                    var rxDigest = GetDigestPayload(digestList.FirstOrDefault());

                    using (SHA256 sha256 = SHA256.Create())
                    {
                        byte[] computedHash = sha256.ComputeHash(certificateData);
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("Digest_1 != the 32-byte SHA-256 digest of Certificate_1\n" + "Received Value of Digest_1: " + ToHexWithPrefix(rxDigest)
                            + "\nReceived Value of SHA-256 digest of Certificate_1: " + ToHexWithPrefix(computedHash));
                    }
                }

                // Result 2 uses the certificate's last packet for its index and stop time, but the
                // start time of the first digest packet.
                var gpIndex2 = firstDigestMsg?.QiMsgs?.FirstOrDefault();
                var gpIndex21 = firstCertMsg?.QiMsgs?.LastOrDefault();
                if (gpIndex2 != null && gpIndex21 != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, gpIndex21.GlobalPktIndex, gpIndex2.dStartTime, gpIndex21.dStopTime);
                }
                //Validation End
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Compares each digest's first 32 bytes with Digest_1 and collects 1-based positions of
        /// mismatches or missing payloads. For example, if the third and fifth digests differ,
        /// mismatchSeq is [3, 5], which the caller shows as "Digest_3, Digest_5". Position 1 is
        /// compared with itself.
        /// </summary>
        private bool CheckAllDigestsMatch(List<AuthMsg> digestList, out List<int> mismatchSeq)
        {            
            byte[] Digest_1 = GetDigestPayload(digestList.FirstOrDefault());

            mismatchSeq = digestList.Select((msg, index) => new { payload = GetDigestPayload(msg), index })
            .Where(x => x.payload == null || !x.payload.SequenceEqual(Digest_1))
            .Select(x => x.index + 1)
            .ToList();

            return !mismatchSeq.Any();
        }

        private bool CheckDigestMatchesHash(AuthMsg firstDigestMsg, byte[] certificateData)
        {
            // Returns false when either side is missing. Otherwise the digest's first 32 bytes
            // must equal the 32-byte SHA-256 hash exactly.
            byte[] firstDigest = GetDigestPayload(firstDigestMsg);
            if (firstDigest == null || certificateData == null) return false;

            using (SHA256 sha256 = SHA256.Create())
            {
                byte[] hash = sha256.ComputeHash(certificateData);
                return firstDigest.SequenceEqual(hash);
            }
        }

        /// <summary>
        /// Finds the last DIGEST_GET, then the last DIGESTS, and hands the request to
        /// ValidateAuthMessage along with the response. seqIndex carries the 1-based sequence
        /// number for messages. msgDigest is set even when its check fails, but the caller stops on
        /// false.
        /// </summary>
        private bool ValidateDigestFlow(QITestResult itest1, List<AuthMsg> authMsgs, int seqIndex, out AuthMsg msgDigest)
        {
            msgDigest = null;
            bool hasErrors = false;

            try
            {
                // A failed request check returns at once, leaving msgDigest null.
                AuthMsg msgDigestGet = authMsgs.FindLast(x => x.AuthMsgType == AuthenticationMsgType.DIGEST_GET);
                if (!ObjComm.objhelper.ValidateAuthMessage(itest1, msgDigestGet, AuthenticationMsgType.DIGEST_GET.ToString(), seqIndex))
                    return false;

                msgDigest = authMsgs.FindLast(x => x.AuthMsgType == AuthenticationMsgType.DIGESTS);
                if (!ObjComm.objhelper.ValidateAuthMessage(itest1, msgDigest, AuthenticationMsgType.DIGESTS.ToString(), seqIndex, msgDigestGet))
                    hasErrors = true;
            }
            catch (Exception ex)
            {
                hasErrors = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }

            return !hasErrors;
        }

        /// <summary>
        /// Works like ValidateDigestFlow, but for CERTIFICATE_GET and CERTIFICATES, and records
        /// problems on result 2.
        /// </summary>
        private bool ValidateCertificateFlow(QITestResult itest2, List<AuthMsg> authMsgs, int seqIndex, out AuthMsg msgCert)
        {
            msgCert = null;
            bool hasErrors = false;

            try
            {
                AuthMsg msgCertGet = authMsgs.FindLast(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATE_GET);
                if (!ObjComm.objhelper.ValidateAuthMessage(itest2, msgCertGet, AuthenticationMsgType.CERTIFICATE_GET.ToString(), seqIndex))
                    return false;

                msgCert = authMsgs.FindLast(x => x.AuthMsgType == AuthenticationMsgType.CERTIFICATES);
                if (!ObjComm.objhelper.ValidateAuthMessage(itest2, msgCert, AuthenticationMsgType.CERTIFICATES.ToString(), seqIndex, msgCertGet))
                    hasErrors = true;
            }
            catch (Exception ex)
            {
                hasErrors = true;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }

            return !hasErrors;
        }

        private byte[] GetDigestPayload(AuthMsg msg)
        {
            // Returns the first 32 bytes of the first Digest element, or null if the message,
            // element or bytes are missing. Bytes past 32 are ignored in every comparison.
            return msg?.msgElements.FirstOrDefault(x => x.msgDecoded == MsgDecodedEnum.Digest)?.PayloadBytes?.Take(32).ToArray();
        }

        private bool ValidateDigestPayloadCount(QITestResult itest1, QIMsgElement msgDigestElement, int seqIndex)
        {            
            try
            {
                // Fewer than 32 bytes, or none, marks result 1 as Warning_Investigate and stops
                // the caller's loop.
                if (msgDigestElement?.PayloadBytes == null || msgDigestElement.PayloadBytes.Count < 32)
                {
                    itest1.UpdateTestDesc($"Expected Number of bytes in DIGESTS response is not found");
                    itest1.UpdateTestResult(TestResult.Warning_Investigate);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MSGModeTestCase, MethodBase.GetCurrentMethod().Name + ex);
            }

            return false;
        }

        /// <summary>
        /// Formats bytes as a hex prefix and space-separated pairs; for example, [0xAB, 0x01] gives
        /// "0xAB 01". Null or empty input gives "0x".
        /// </summary>
        string ToHexWithPrefix(byte[] data)
        {
            if (data == null || data.Length == 0) return "0x";
            return "0x" + string.Join(" ", data.Select(b => b.ToString("X2")));
        }
    }
}

/*
 * Grades captured Qi packet traces by searching message lists and protocol phases for expected
 * packets, then setting PASS, FAIL or INCONCLUSIVE with a description and packet timing on
 * QITestResult objects. The first group checks packet timing, power transfer phase duration and
 * identification and configuration content; GetRequiredPhaseEndData yields the two end messages
 * that Validate_PT_Phase_Durations compares. The authentication group finds decoded authentication
 * messages by type and occurrence, confirms an end-of-sequence marker through VerifyEndOfSeqeunce,
 * and walks ADT request and response packets for digest, certificate and certificate-chain
 * sequences. UpdateSlotMaskFromDigest copies a slot mask from the first suitable GotHash message
 * into QIHelper. Methods with a try block send exceptions to the framework debug logger instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using LordeLix;
using QiDataResultsModel;
using AppFrameWork;
using System.Reflection;
using QiDataModelTPR;
using System.Security.Cryptography.X509Certificates;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        #region BSC Functions
        /// <summary>
        /// Checks timing from the last DAT8SL packet before the first msgType packet to that
        /// packet, and checks the manufacturer code in the last IDH packet. itest1 is added only
        /// when both timing packets exist; itest2 is added only when it no longer holds
        /// TestResult.NA.
        /// </summary>
        public void Validate8_2_21_VMC_EPPTestcase(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper,
                                        QITestResult itest1, QITestResult itest2, int expectedtimediff, uint manCode, 
                                        Phase_Type expected_phase_Type, MsgType msgType = MsgType._24_bit_Received_Power)
        {
            // The label is used only in the itest1 and itest2 descriptions; EPP_RP selects "RP8"
            // and any other msgType keeps "RP".
            string rp = "RP";
            if (msgType == MsgType.EPP_RP)
                rp = "RP8";
            //Validate if sent Proprietary ID packet for EPP Test. Find ID packet to check Valid MC
            QIMsg RPDatapkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == msgType);
            // The RP packet above is the first msgType packet in the trace, but the ID packet is
            // the last IDH one, so when several IDH packets exist the latest in list order is
            // checked.
            QIMsg Idpacket = qIvalidationhelper.qIMsgs.FindLast(x => x.msgType == MsgType.IDH);

            if (Idpacket != null)
            {
                // itest2 reaches VerifyManufacturerCode only when an IDH packet exists, and that
                // result is overwritten with FAIL further down when no RP packet is found.
                VerifyManufacturerCode(itest2, manCode, Idpacket);
            }

            if (RPDatapkt != null)
            {
                // Only DAT8SL packets that start strictly before the RP packet count, and the
                // latest of them is taken; with none, itest1 is neither graded nor added.
                QIMsg SubDatapkt = qIvalidationhelper.qIMsgs.FindLast(x => x.msgType == MsgType.DAT8SL && x.dStartTime < RPDatapkt.dStartTime);
                if (SubDatapkt != null)
                {
                    double TimeDiff = RPDatapkt.dStartTime - SubDatapkt.dStartTime;
                    // The limit is strict: with RP at 3.2 s, DAT8SL at 1.5 s and expectedtimediff
                    // 2, TimeDiff is 1.7 and itest1 passes, while a gap of exactly 2.0 fails.
                    if (TimeDiff < expectedtimediff)
                        itest1.UpdateTestResult(TestResult.PASS);
                    else
                        itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc(String.Format("Received {0} data packet at {1} sec from the digital ping, Limit [< {2} sec from digital ping]",
                        rp, TimeDiff, expectedtimediff));

                    // The timing stored on itest1 points at the RP packet, not at the DAT8SL
                    // packet the gap was measured from.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, RPDatapkt.GlobalPktIndex, RPDatapkt.dStartTime, RPDatapkt.dStopTime);
                    qITest.AddTest(itest1);
                }

            }
            else
            {
                if (Idpacket != null)
                {
                    // Reached only when no msgType packet exists; FAIL replaces whatever
                    // VerifyManufacturerCode set, and the timing points at the ID packet.
                    itest2.UpdateTestResult(TestResult.FAIL);
                    itest2.UpdateTestDesc("TPR sent ID data packet but was unable to send "+ rp +" data packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest2, Idpacket.GlobalPktIndex, Idpacket.dStartTime, Idpacket.dStopTime);
                }
                else
                {
                    // With neither an RP nor an ID packet, the result is INCONCLUSIVE rather than
                    // FAIL.
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc("BSUT detached before the tester could send the ID packet");
                }

            }
            // When the RP packet exists and VerifyManufacturerCode was skipped or left itest2 at
            // NA, itest2 is not reported.
            if (itest2.TestResult != TestResult.NA)
                qITest.AddTest(itest2);
        }

        public void GetRequiredPhaseEndData(QIvalidationhelper qIvalidationhelper, out QIMsg ConfigPhaseEnd, out QIMsg PTPhaseEnd)
        {
            // Both outputs start null. An exception after the first assignment leaves
            // ConfigPhaseEnd set and PTPhaseEnd null.
            ConfigPhaseEnd = null;
            PTPhaseEnd = null;
            try
            {
                // The identification and configuration phase is looked up first; without it the
                // method returns with both outputs null and makes no power transfer search.
                QIPhaseControl cfg_phase = GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Control_Error);
                // ConfigPhaseEnd is the last message of that phase, or null when the phase holds
                // no messages.
                if (cfg_phase != null)
                    ConfigPhaseEnd = cfg_phase.qIMsgs.LastOrDefault();
                else return;

                // The power transfer lookup receives the configuration phase's index and is
                // skipped when that index is negative, which leaves PTPhaseEnd null.
                if (cfg_phase != null && cfg_phase.index >= 0)
                {
                    QIPhaseControl pt_phase_cloned = GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                    Phase_Type.Power_transfer_Phase, cfg_phase.index, 0, MsgType.SRP);
                    // The null-conditional chain turns a missing phase or message list into a null
                    // PTPhaseEnd instead of an exception.
                    PTPhaseEnd = pt_phase_cloned?.qIMsgs?.LastOrDefault();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General,
                                                   MethodBase.GetCurrentMethod().Name + ex);
            }
        }

        /// <summary>
        /// Cfg_end and PTEnd match the two outputs of GetRequiredPhaseEndData, and requiredDuration
        /// is compared directly with a difference of dStopTime values.
        /// </summary>
        public void Validate_PT_Phase_Durations(QITestResult itest3, QIMsg Cfg_end, QIMsg PTEnd, double requiredDuration = 5)
        {
            try
            {
                // The null checks return early, so an INCONCLUSIVE itest3 carries no packet
                // timing; only graded results get timing below.
                if (Cfg_end == null)
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("BSUT detached before proceeding to the configuration phase.");
                    return;
                }

                if (PTEnd == null)
                {
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest3.UpdateTestDesc("BSUT detached before proceeding to the power transfer phase.");
                    return;
                }

                // The duration runs from the stop of the configuration phase's last message to the
                // stop of the power transfer phase's last message: 6.1 s and 12.4 s give 6.3 s,
                // which passes the default 5, and exactly 5 also passes because the test is >=.
                double PTDuration = PTEnd.dStopTime - Cfg_end.dStopTime;
                if (PTDuration >= requiredDuration)
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc(string.Format("BSUT stayed in the PT Phase for {0:0.##} seconds",
                                                        PTDuration));
                }
                else
                {
                    itest3.UpdateTestResult(TestResult.FAIL);
                    itest3.UpdateTestDesc(string.Format("BSUT stayed in the PT Phase for only {0:0.##} seconds, which is less than the required {1:0.##} seconds",
                                                        PTDuration, requiredDuration));
                }

                // The mapped span covers the whole measured interval and uses the packet index of
                // the power transfer end message.
                ModuleHelperTPR.Map_TestResult_Index_Timing(itest3, PTEnd.GlobalPktIndex,
                                                            Cfg_end.dStopTime, PTEnd.dStopTime);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, " --> Validate_PT_Phase_Durations()" + ex);
            }
        }

        /// <summary>
        /// mancode defaults to 0, which is in the INCONCLUSIVE set below, so itest3 passes only
        /// when a caller supplies another value.
        /// </summary>
        public void Validate825VMCTestCase(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper,
                                    QITestResult itest1, QITestResult itest2, QITestResult itest3,
                                    int majorver, int minorver, uint mancode = 0)
        {
            //Get expected phase
            QIPhaseControl expected_phase = GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                                                        Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.ALL);
            // Without the identification and configuration phase, only itest1 is graded (FAIL) and
            // added; itest2 and itest3 are not reported.
            if (expected_phase != null)
            {
                //Check for Valid Proprietary Configuration
                QIMsg ConfigPkt = GetExpectedPacketfromPhase(expected_phase, MsgType.Control_Error, 1);
                // itest1 is added in both branches, but packet timing is mapped only when the
                // Control_Error packet exists.
                if (ConfigPkt != null)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, ConfigPkt.GlobalPktIndex, ConfigPkt.dStartTime, ConfigPkt.dStopTime);
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("Tester sent Configuration packet at " +
                                               StaticHelpers.FormatTime(ConfigPkt.dStartTime, Units.SECONDS));
                    qITest.AddTest(itest1);
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc("Tester failed to send Configuration packet");
                    qITest.AddTest(itest1);
                }

                //Check for Valid Proprietary ID packet
                QIMsg IdPacket = GetExpectedPacketfromPhase(expected_phase, MsgType.IDH, 1);
                // itest3 is graded only when an ID packet exists; otherwise only itest1 and an
                // INCONCLUSIVE itest2 are reported.
                if (IdPacket != null)
                {
                    // The version arguments go to VerifyIdentificationPacket as minorver and then
                    // majorver.
                    VerifyIdentificationPacket(itest2, IdPacket, -1, minorver, majorver);
                    qITest.AddTest(itest2);

                    // itest3 depends on the mancode argument, not on a field read from IdPacket.
                    // 0, 36, 51914 and ushort.MaxValue give INCONCLUSIVE, and any other value
                    // gives PASS.
                    if (mancode == 0 || mancode == 36 || mancode == 51914 || mancode == ushort.MaxValue)
                        itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                    else
                        itest3.UpdateTestResult(TestResult.PASS);

                    // Padding is done by prefix alone: mancode 5 gives "0x005", 26 gives "0x001A"
                    // and 300 gives "0x12C".
                    if (mancode > 255)
                        itest3.UpdateTestDesc("Tester set PRMC field is 0x" +
                            mancode.ToString("X").ToUpper());
                    else
                        itest3.UpdateTestDesc("Tester set PRMC field is 0x00" +
                            mancode.ToString("X").ToUpper());

                    qITest.AddTest(itest3);
                }
                else
                {
                    // A missing ID packet is INCONCLUSIVE rather than FAIL, and itest3 is then
                    // left unreported.
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                    qITest.AddTest(itest2);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                qITest.AddTest(itest1);
            }
        }
        #endregion

        #region Qi Authentication 

        /// <summary>
        /// Validate expected Auth messages in fet sequence
        /// </summary>
        public AuthMsg ValidateAuthExpectedMsgs(QITestResult qITest,List <AuthMsg> authmsglist, AuthenticationMsgType expectedmsg, int icount = 0,bool IstesterInitiatedMsg=false)
        {
            // Holds the match, which is returned even when the end-of-sequence check fails, so
            // callers receive the message whatever the grade.
            AuthMsg async_resonse = null;
            for (int iIndex = 0; iIndex < authmsglist.Count; iIndex++)
            {
                // icount skips earlier matches: icount 0 takes the first expectedmsg and icount 2
                // the third; with fewer matches than that, the result stays null.
                if (authmsglist[iIndex].AuthMsgType == expectedmsg)
                {
                    if (icount > 0)
                        icount--;
                    else
                    {
                        async_resonse = authmsglist[iIndex];
                        break;
                    }
                }

            }
            if (async_resonse != null)
            {
               
                // VerifyEndOfSeqeunce sets PASS or INCONCLUSIVE with its own description; this
                // method adds its own description and timing only when a marker was found.
                bool isEOSfound = VerifyEndOfSeqeunce(qITest, async_resonse, expectedmsg);
                if (isEOSfound)
                {
                    qITest.UpdateTestDesc(string.Format( "{0} message found in protocol sequence at {1}", expectedmsg, StaticHelpers.FormatTime(async_resonse.dStartTime, Units.AUTO)));
                    // First() and Last() have elements here because the marker came from QiMsgs;
                    // the span runs from the first packet's start to the last packet's stop.
                    ModuleHelperTPR.Map_TestResult_Timing(qITest, async_resonse.QiMsgs.First().dStartTime, async_resonse.QiMsgs.Last().dStopTime);
                qITest.UpdateTestResult(TestResult.PASS);
                }
            }
            else
            {
                qITest.UpdateTestDesc(string.Format("{0} message is not found in protocol sequence", expectedmsg));
                // A missing tester-initiated message gives INCONCLUSIVE, and any other missing
                // message gives FAIL.
                if (IstesterInitiatedMsg)
                    qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                else
                    qITest.UpdateTestResult(TestResult.FAIL);
            }
            return async_resonse;
        }
        /// <summary>
        /// Each segment begins at an OUT_OF_COIL test action and ends at an INTO_COIL action, both
        /// included. A count mismatch or a caught exception returns an empty or partly filled list.
        /// </summary>
        public List<List<iMsg>> GetCoilRemovetoNextCoilPlace(List<iMsg> msgs)
        {
            List<List<iMsg>> coilList = new List<List<iMsg>>();

            try
            {
                // Each index list comes from one ordered pass over msgs, so both lists ascend and
                // index into msgs directly.
                List<int> detachIndexes = msgs
                  .Select((m, i) => new { m, i })
                  .Where(x => x.m.msgCategory == MsgCategory.TEST_ACTION && x.m.MsgDesc == TestAction.OUT_OF_COIL.ToString())
                  .Select(x => x.i).ToList();

                List<int> attachIndexes = msgs
                   .Select((m, i) => new { m, i })
                   .Where(x => x.m.msgCategory == MsgCategory.TEST_ACTION && x.m.MsgDesc == TestAction.INTO_COIL.ToString())
                      .Select(x => x.i).ToList();

                // Only proceed when exactly five detach and five attach actions are present
                if (detachIndexes.Count== 5 && attachIndexes.Count == 5)
                {
                    for (int i = 0; i < detachIndexes.Count; i++)
                    {
                        // Segment i ends at attach index i + 1, so attach[0] is never an end.
                        // Detach [2,8,14,20,26], attach [5,11,17,23,29] and 32 messages give
                        // 2..11, 8..17, 14..23, 20..29 and, for the last segment, 26..31.
                        int start = detachIndexes[i];
                        // Use next attach as end, or end of msgs if not available
                        int end = (i + 1 < attachIndexes.Count) ? attachIndexes[i + 1] : msgs.Count - 1;

                        // GetRange takes a count, so end - start + 1 keeps the end message; a
                        // negative count throws, and the catch then returns the segments added so
                        // far.
                        coilList.Add(msgs.GetRange(start, end - start + 1));
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PacketHandlers,
                                                   MethodBase.GetCurrentMethod().Name + ex);
            }
            return coilList;
        }

        /// <summary>
        /// Returns true and leaves itest untouched when msg exists; otherwise it grades
        /// INCONCLUSIVE and returns false.
        /// </summary>
        public bool ValidateAuthMessage(QITestResult itest, AuthMsg msg, string msgName, int seqIndex, AuthMsg GETRequestMsg = null)
        {

            //Check if Get_Hash sequence is present in protocol, if not , just exit

            if (msg == null)
            {
                //Get hash packet is not found
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                // seqIndex is appended directly after "protocol sequence" in the description.
                itest.UpdateTestDesc(string.Format("{0} message is not found in protocol sequence {1}", msgName,seqIndex));
                if (GETRequestMsg != null)
                {
                    // Timing points at the first packet of the supplied request message, but only
                    // when that request and its packets exist.
                    QIMsg Qimsg = GETRequestMsg.QiMsgs?.FirstOrDefault();

                    if (Qimsg != null)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest, Qimsg.GlobalPktIndex, Qimsg.dStartTime, Qimsg.dStopTime);
                }

                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false and leaves _qITest unchanged when _authmsg is null; otherwise it grades
        /// PASS or INCONCLUSIVE from the DTO and DTH packets in the message.
        /// </summary>
        public bool VerifyEndOfSeqeunce(QITestResult _qITest, AuthMsg _authmsg, AuthenticationMsgType authMsgTyp)
        {
            bool isEOSfound = false;
            if (_authmsg != null)
            {
                List<QIMsg> eoslst = _authmsg.QiMsgs.FindAll(x => x.msgType == MsgType.DTO || x.msgType == MsgType.DTH);
                if (eoslst != null)
                {
                    for (int index = 0; index < eoslst.Count; index++)
                    {
                        QIMsgElement dst_EOSelement = eoslst[index].iMsgElements.GetMsgElement(MsgDecodedEnum.DAT_STATE_END_OF_SEQUENCE);
                        // The expected end-of-sequence value is 0 by default and 3 when the host
                        // runs in RX mode; the first DTO or DTH packet whose element equals it
                        // ends the search.
                        int ActiveTx = 0;
                        if (FWAppObj.FWHost.AppMode == AppModule.RX)
                            ActiveTx = 3;
                        // Packets without the end-of-sequence element are skipped rather than
                        // failing the check.
                        if (dst_EOSelement != null)
                        {
                            if (dst_EOSelement.ParamValue == ActiveTx)
                            {
                                isEOSfound = true;
                                break;
                            }
                        }
                    }
                    if (isEOSfound)
                        _qITest.UpdateTestResult(TestResult.PASS);
                    else
                    {
                        // No matching marker, including no DTO or DTH packets at all, gives
                        // INCONCLUSIVE with a description naming the sequence type.
                        _qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                        _qITest.UpdateTestDesc(string.Format("Complete {0} sequence was not found, Verify setup and rerun", authMsgTyp));
                    }
                    
                }
                else
                {
                    _qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    _qITest.UpdateTestDesc(string.Format("Complete {0} sequence was not found, Verify setup and rerun", authMsgTyp));
                }
                  
                

            }

            return isEOSfound;

        }
        /// <summary>
        /// Only the first GotHash message that carries a slot mask element is used. Later ones are
        /// not read, and when none has one the QIHelper values stay as they were.
        /// </summary>
        public void UpdateSlotMaskFromDigest(List<AuthMsg> authmsglist)
        {
            for (int iIndex = 0; iIndex < authmsglist.Count; iIndex++)
            {
                if (authmsglist[iIndex].AuthMsgType == AuthenticationMsgType.GotHash)
                {
                    QIMsgElement Slot_Mask = GetQIdecodedElement(authmsglist[iIndex].msgElements, MsgDecodedEnum.ADT_DIGEST_SLOTMASK);
                    if (Slot_Mask != null)
                    {
                        // The flag is set together with the value, so code reading QIHelper can
                        // tell that a mask was taken from a digest.
                        QIHelper.iSlotMaskVal = Slot_Mask.ParamValue;
                        QIHelper.IsSlotMaskUpdated = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Adding 16 to the bitwise complement equals 15 - slotmask: slotmask 5 gives ~5 = -6 and
        /// 16 + -6 = 10, which is 1010, the low four bits of 0101 inverted; inputs outside 0..15
        /// give results outside that range.
        /// </summary>
        public int GetSlotMaskOnesComplement(int slotmask)
        {
            int OnesCompliment = 0;
            int complement = ~slotmask;
            OnesCompliment = 16 + complement;
            return OnesCompliment;
        }
        /// <summary>
        /// Every path inside the ADL branch ends in break, so only the first ADL packet of category
        /// CMD_Set in the phase is evaluated; with none, the final start-not-found FAIL applies.
        /// </summary>
        public bool Validate_FWC_GetCertificateSequence( QITestResult qITest,QIPhaseControl qIPhase,bool isCacheEnabled)
        {
            // Once this is set true it is never reset, so a found digest response keeps the return
            // value true even if a later certificate check fails.
            bool isGetCertValidationSucessful = false;
            try
            {
                bool query_digest = false;
                int End_of_Seqeunce = 0;
                for ( int iIndex = 0; iIndex < qIPhase.qIMsgs.Count; iIndex++)
                {
                    if (qIPhase.qIMsgs[iIndex].msgType == MsgType.ADL && qIPhase.qIMsgs[iIndex].msgCategory == MsgCategory.CMD_Set)
                    {
                        // With caching enabled, a Get_Digest exchange is checked first; the Find
                        // returns the same first ADL CMD_Set packet the outer loop stopped on.
                        if (isCacheEnabled == true)
                        {
                            QIMsg ADT_getDigest = qIPhase.qIMsgs.Find(x => x.msgType == MsgType.ADL && x.msgCategory == MsgCategory.CMD_Set);
                            if (ADT_getDigest != null)
                            {
                                QIMsgElement ActionType = GetQIdecodedElement(ADT_getDigest.iMsgElements, MsgDecodedEnum.ADT_DIGEST_ACTION_TYPE);
                                if (ActionType != null)
                                {
                                    // The decoded action type is compared with the GET_DIGESTS
                                    // enum value cast to int.
                                    if (ActionType.ParamValue == (int)AuthenticationMsgType.GET_DIGESTS)
                                    {
                                        qITest.UpdateTestDesc("Get_Digest sequence found in protocol.");
                                        qITest.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        qITest.UpdateTestDesc(string.Format("First Request doesn't contains Get_Digest parameter in {0} packet", ADT_getDigest.msgType));
                                        qITest.UpdateTestResult(TestResult.FAIL);
                                    }
                                    // The response is matched on a combined type, RSP_ADT shifted
                                    // left 16 bits and OR-ed with GET_DIGESTS; only a packet whose
                                    // msgType equals that combination qualifies.
                                    QIMsg ADT_ResponseForgetDigest = qIPhase.qIMsgs.Find(x => (int)x.msgType == ((int)MsgType.RSP_ADT << 16 | (int)AuthenticationMsgType.GET_DIGESTS));
                                    if (ADT_ResponseForgetDigest != null)
                                    {
                                        // End_of_Seqeunce records the global packet index of the
                                        // digest response.
                                        End_of_Seqeunce = ADT_ResponseForgetDigest.GlobalPktIndex;
                                        qITest.UpdateTestDesc("Get_Digest sequence End found in protocol");
                                        qITest.UpdateTestResult(TestResult.PASS);
                                        isGetCertValidationSucessful = true;
                                    }
                                    else
                                    {
                                        qITest.UpdateTestDesc("Get_Digest sequence End is not found in protocol");
                                        qITest.UpdateTestResult(TestResult.FAIL);
                                        break;
                                    }
                                }
                                else
                                {
                                    qITest.UpdateTestDesc("First ADT message is not GET_DIEGEST in protocol sequence");
                                    qITest.UpdateTestResult(TestResult.FAIL);
                                    break;
                                }
                            }
                            else
                            {
                                qITest.UpdateTestDesc("Get_Digest sequence End is not found");
                                qITest.UpdateTestResult(TestResult.FAIL);
                                break;
                            }
                        }
                        int startvalueofGetCertificate = qIPhase.qIMsgs[iIndex].GlobalPktIndex;
                        QIMsg ADT_getCert = null;
                        if (isCacheEnabled == true)
                            startvalueofGetCertificate = End_of_Seqeunce;
                        // The scan starts at the beginning of the phase and takes the first ADT
                        // query, deny, lock, write, unlock, erase or status packet that decodes an
                        // ADT_ACTION_TYPE element; listed packets without that element are passed
                        // over.
                        for (int index = 0; index < qIPhase.qIMsgs.Count; index++)
                        {
                            if (qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_QUERY_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_QUERY_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_DENY_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_DENY_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_LOCK_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_LOCK_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_WRITE_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_WRITE_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_UNLOCK_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_UNLOCK_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_ERASE_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_ERASE_ACK
                                || qIPhase.qIMsgs[index].msgType == MsgType.CMD_ADT_STATUS_REQ
                                || qIPhase.qIMsgs[index].msgType == MsgType.RSP_ADT_STATUS_ACK
                                )
                            {

                                ADT_getCert = qIPhase.qIMsgs[index];
                                QIMsgElement ActionType = GetQIdecodedElement(qIPhase.qIMsgs[index].iMsgElements, MsgDecodedEnum.ADT_ACTION_TYPE);
                                if (ActionType != null)
                                    break;
                                else
                                    ADT_getCert = null;
                            }
                        }
                        if (ADT_getCert != null)
                        {
                            // query_digest marks that a certificate request was found; if it stays
                            // false, including after an early break in the digest checks, the
                            // check after the loop reports FAIL.
                            query_digest = true;

                            QIMsgElement ActionType = GetQIdecodedElement(ADT_getCert.iMsgElements, MsgDecodedEnum.ADT_ACTION_TYPE);
                            // Only a GET_CERTIFICATE action type passes; any other value ends the
                            // method with FAIL before any response is searched for.
                            if (ActionType != null && ActionType.ParamValue == (int)AuthenticationMsgType.GET_CERTIFICATE)
                            {
                                qITest.UpdateTestDesc("Get_Certificate sequence was found in protocol");
                                qITest.UpdateTestResult(TestResult.PASS);
                                isGetCertValidationSucessful = true;
                            }
                            else
                            {
                                qITest.UpdateTestDesc(string.Format("First Request doesn't contains Get_Certificate parameter in {0} packet", ADT_getCert.msgType));
                                qITest.UpdateTestResult(TestResult.FAIL);
                                break;
                            }
                            // Any query, deny, lock, read or unlock acknowledgement anywhere in
                            // the phase counts as the end; the search is not tied to the request's
                            // position or index.
                            QIMsg ADT_ResponseForgetCert = qIPhase.qIMsgs.Find(x => x.msgType == MsgType.RSP_ADT_QUERY_ACK
                                                                                || x.msgType == MsgType.RSP_ADT_DENY_ACK
                                                                                || x.msgType == MsgType.RSP_ADT_LOCK_ACK
                                                                                || x.msgType == MsgType.RSP_ADT_READ_ACK
                                                                                || x.msgType == MsgType.RSP_ADT_UNLOCK_ACK);

                            if (ADT_ResponseForgetCert != null)
                            {
                                qITest.UpdateTestDesc("Get_Certificate sequence End was found in protocol");
                                qITest.UpdateTestResult(TestResult.PASS);
                                isGetCertValidationSucessful = true;
                                break;
                            }
                            else
                            {
                                qITest.UpdateTestDesc("Get_Certificate sequence End is not found");
                                qITest.UpdateTestResult(TestResult.FAIL);
                                break;
                            }

                        }
                        else
                        {
                            qITest.UpdateTestDesc(string.Format("Get_Certificate sequence is not found after {0} packet", qIPhase.qIMsgs[iIndex].msgType));
                            qITest.UpdateTestResult(TestResult.FAIL);
                            break;
                        }
                    }
                }
                if (!query_digest)
                {
                    qITest.UpdateTestDesc("Start of Get_Certificate sequence is not found");
                    qITest.UpdateTestResult(TestResult.FAIL);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PacketHandlers, "QIHelper-> ValidateGetCertificateSequence()" + ex);
            }
            return isGetCertValidationSucessful;
        }
        /// <summary>
        /// Returns true only when a read request after the opening one has a decoded value of 0xff
        /// and draws an RSP_ADT_READ_ACK response.
        /// </summary>
        public bool ValidateCertificateChain( QITestResult qITest, QIPhaseControl qIPhase)
        {
            bool isCertificateChainValidate = false;
            try
            {
                bool first_request_Found = false;


                for (int iIndex = 0; iIndex < qIPhase.qIMsgs.Count; iIndex++)
                {
                    // Read requests before the first one whose ADT_CMD is 0x33 are passed over;
                    // that request opens the chain, and every later read request is checked as a
                    // continuation.
                    if (qIPhase.qIMsgs[iIndex].msgType == MsgType.CMD_ADT_READ_REQ)
                    {
                        if (!first_request_Found)
                        {
                            QIMsgElement ADT_CMD = GetQIdecodedElement(qIPhase.qIMsgs[iIndex].iMsgElements, MsgDecodedEnum.ADT_CMD);

                            if (ADT_CMD.ParamValue == 0x33)// Read command
                            {
                                first_request_Found = true;
                                qITest.UpdateTestDesc("Start of Certification chain found in protocol");
                                qITest.UpdateTestResult(TestResult.PASS);

                                // The response is looked up from the request's message type and
                                // global packet index.
                                QIMsg ADT_Response = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[iIndex].msgType, qIPhase.qIMsgs[iIndex].GlobalPktIndex);
                                if (ADT_Response != null)
                                {
                                    // The total is read from the request packet, not the response,
                                    // and shown in the description next to the response's packet
                                    // index.
                                    QIMsgElement ADT_Total = GetQIdecodedElement(qIPhase.qIMsgs[iIndex].iMsgElements, MsgDecodedEnum.ADT_TOTAL);
                                    qITest.UpdateTestDesc(String.Format("Received DSR/Poll response at {0}, obtained total byte value is: {1}", ADT_Response.GlobalPktIndex, ADT_Total.ParamValue));
                                    qITest.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    qITest.UpdateTestDesc(String.Format("Response message for DSR/Poll was not found at packet index {0}", qIPhase.qIMsgs[iIndex].GlobalPktIndex));
                                    qITest.UpdateTestResult(TestResult.FAIL);
                                }
                            }


                        }
                        else
                        {
                            if (qIPhase.qIMsgs[iIndex].msgType == MsgType.CMD_ADT_READ_REQ)
                            {                            
                                QIMsgElement ADT_Offset= GetQIdecodedElement(qIPhase.qIMsgs[iIndex].iMsgElements, MsgDecodedEnum.ADT_TOTAL);

                                // A continuation request passes this test only when the element
                                // decodes to 0xff; any other value, or a missing element, grades
                                // FAIL for that packet, and later packets can grade again.
                                if (ADT_Offset != null && ADT_Offset.ParamValue == 0xff)
                                {
                                    // This overload finds the response from the request message
                                    // and the ADT_OFFSET element; only an RSP_ADT_READ_ACK reply
                                    // marks the chain end, and any other reply leaves the grade as
                                    // it was.
                                    QIMsg ADT_ResponseForgetCert = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[iIndex], MsgDecodedEnum.ADT_OFFSET);
                                    if (ADT_ResponseForgetCert != null)
                                    {
                                        if (ADT_ResponseForgetCert.msgType == MsgType.RSP_ADT_READ_ACK)
                                        {
                                            qITest.UpdateTestDesc(String.Format("End of Certificate chain observed at packet index {0}", ADT_ResponseForgetCert.GlobalPktIndex));
                                            qITest.UpdateTestResult(TestResult.PASS);
                                            // isCertificateChainValidate is never cleared, so a
                                            // FAIL graded for a later request does not change the
                                            // return value.
                                            isCertificateChainValidate = true;
                                        }
                                    }
                                }
                                else
                                {
                                    qITest.UpdateTestDesc(String.Format("Observed unexpected DSR packets in Certificate chain at packet index {0}", qIPhase.qIMsgs[iIndex].GlobalPktIndex));
                                    qITest.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.PacketHandlers, "QIHelper-> ValidateCertificateChain()" + ex);
            }
            return isCertificateChainValidate;
        }
        /// <summary>
        /// Returns the first packet of the listed ADT types that decodes an ADT_DIGEST_Response
        /// element, or null when none does.
        /// </summary>
        public QIMsg GetDiegestMessageFromList(List<QIMsg> qIMsgs)
        {
            QIMsg Message = null;
            for (int iIndex = 0; iIndex < qIMsgs.Count; iIndex++)
            {
                // Because of the parentheses, the CMD_Set category test applies only to
                // RSP_ADT_STATUS_ACK; every other listed type matches on type alone.
                if (qIMsgs[iIndex].msgType == MsgType.CMD_ADT_QUERY_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_QUERY_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_DENY_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_DENY_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_LOCK_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_LOCK_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_UNLOCK_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_UNLOCK_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_WRITE_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_WRITE_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_ERASE_REQ ||
                    qIMsgs[iIndex].msgType == MsgType.RSP_ADT_ERASE_ACK ||
                    qIMsgs[iIndex].msgType == MsgType.CMD_ADT_STATUS_REQ ||
                    (qIMsgs[iIndex].msgType == MsgType.RSP_ADT_STATUS_ACK && qIMsgs[iIndex].msgCategory == MsgCategory.CMD_Set))
                {
                    Message = qIMsgs[iIndex];
                        QIMsgElement DigestResponse = GetQIdecodedElement(qIMsgs[iIndex].iMsgElements, MsgDecodedEnum.ADT_DIGEST_Response);
                        if (DigestResponse != null)
                        {                           
                            break;
                        }
                        // Message is cleared when the element is missing, so a matching packet
                        // without a digest response never becomes the result.
                        Message = null;
                }
            }
            return Message;
        }
        #endregion

    }
}

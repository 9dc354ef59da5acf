/*
 * Turns decoded protocol traffic into grouped sequences and scores authentication and packet
 * checks on QITestResult objects. GetMppCompleteMsgsequences walks the phases with a set of flags
 * to pair a 128k part with the 360k part after it, cutting raw messages out of allmsgs by
 * GlobalPktIndex range. GetAttachToShutdownGroups and Get360KhzExpectedphase do similar
 * single-pass scans. The four certificate and challenge validators each hand the search to
 * ValidateAuthExpectedMsgs, which calls VerifyEndOfSeqeunce; each validator then adds a
 * slot-number check and a time mapping on the same test object. The remaining helpers filter
 * message lists by type or time and record pass, warning or fail outcomes with descriptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using AppFrameWork;

using System.Xml.Serialization;
using static AppFrameWork.StaticHelpers;
using QiDataResultsModel;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {                                                                                

        /// <summary>
        /// Builds MPPSequence objects in one pass over the phases, using two modes. In 128 mode
        /// (is128SequenceStarted), phases go to _128kPhaseSequence; in open-loop mode, they go to
        /// _360kPhaseSequence. A sequence is added to the result when its 360k part reaches an RX
        /// transport block configuration phase, or at the end of input if a part was left open.
        /// Message lists are filled with every allmsgs entry whose GlobalPktIndex lies in an
        /// inclusive start–stop range.
        /// </summary>
        public List<MPPSequence> GetMppCompleteMsgsequences(List<QIPhaseControl> completeMsgs, List<iMsg> allmsgs)
        {
            List<MPPSequence> lstCompleteMsgs = new List<MPPSequence>();
            // The same instance stays current across the mode switch, so a 360k part is written
            // into the sequence whose 128k part came before it. Only a 128 attach phase seen in
            // 128 mode replaces it.
            MPPSequence newseq = new MPPSequence();

            // is128SequenceStarted and openloopsequence act as the mode pair and are flipped
            // together. The other four flags track whether the current 128k or 360k range has a
            // start and whether it has been closed.
            bool is128SequenceStarted = true, messageSequenceStarted = false, openloopsequence = false, is360Sequence = false, started128seq = false, completed360seq = false;

            // Start and stop are GlobalPktIndex values, not list positions; a phase with no
            // messages yields 0.
            int startindex = 0,stopIndex=0;

            try
            {
                for (int i = 0; i < completeMsgs.Count; i++)
                {

                    // A 128 attach phase in 128 mode opens a fresh sequence and records its first
                    // packet index as the start of the 128k range.
                    if (completeMsgs[i].PhaseType == Phase_Type.QCPE_128_ATTACH_PHASE && is128SequenceStarted)
                    {
                        newseq = new MPPSequence();
                        startindex= (completeMsgs[i].qIMsgs.Count > 0) ? completeMsgs[i].qIMsgs.First().GlobalPktIndex : 0;
                        is360Sequence = false;
                        messageSequenceStarted = true;
                        started128seq = false;
                    }
                    // The first TX transport blocks phase after the start closes the 128k range.
                    // Example: a start of 120 and a last packet of 180 in this phase copy every
                    // message with index 120 through 180. started128seq then triggers the mode
                    // switch below in the same iteration.
                    if (completeMsgs[i].PhaseType == Phase_Type.QCTE_TX_TRANSPORT_BLOCKS_PHASE && is128SequenceStarted && messageSequenceStarted)
                    {
                       
                        stopIndex = (completeMsgs[i].qIMsgs.Count > 0) ? completeMsgs[i].qIMsgs.Last().GlobalPktIndex : 0;

                        var collectedmsgs = allmsgs.FindAll(x => x.GlobalPktIndex >= startindex && x.GlobalPktIndex <= stopIndex);

                        if (collectedmsgs.Count > 0)
                            newseq._128kMsgSequence.AddRange(collectedmsgs);

                        started128seq = true;
                    }

                    // In open-loop mode, a 128 attach phase starts the 360k range instead.
                    // Clearing messageSequenceStarted keeps the end-of-input 128k fallback from
                    // firing for this sequence.
                    if (completeMsgs[i].PhaseType == Phase_Type.QCPE_128_ATTACH_PHASE && openloopsequence)
                    {
                        messageSequenceStarted = false;
                        is360Sequence = true;
                        startindex = (completeMsgs[i].qIMsgs.Count > 0) ? completeMsgs[i].qIMsgs.First().GlobalPktIndex : 0;
                        completed360seq = false;

                    }

                    // An RX transport block configuration phase closes the 360k range and is the
                    // normal point where the sequence is added to the result.
                    if (completeMsgs[i].PhaseType == Phase_Type.QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE && openloopsequence && is360Sequence)
                    {
                        stopIndex = (completeMsgs[i].qIMsgs.Count > 0) ? completeMsgs[i].qIMsgs.Last().GlobalPktIndex : 0;

                        var collectedmsgs = allmsgs.FindAll(x => x.GlobalPktIndex >= startindex && x.GlobalPktIndex <= stopIndex);

                        if (collectedmsgs.Count > 0)
                            newseq._360kMsgSequence.AddRange(collectedmsgs);

                        completed360seq = true;

                        lstCompleteMsgs.Add(newseq);
                    }
                    // The mode flags change only here, after the range checks. A phase that opens
                    // or closes a range is therefore recorded in the phase list of the mode that
                    // was active when the iteration began.
                    if (is128SequenceStarted && !openloopsequence)
                    {

                        newseq._128kPhaseSequence.Add(completeMsgs[i]);

                        if (started128seq)
                        {
                            // When the 128k range has just closed, an immediately following RX
                            // transport block configuration phase is pulled into the 128k phase
                            // list and skipped with i++, so the 360k checks never see it.
                            if (completeMsgs.Count > i + 1)
                            {
                                if (completeMsgs[i + 1].PhaseType == Phase_Type.QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE)
                                {
                                    newseq._128kPhaseSequence.Add(completeMsgs[i + 1]); i++;
                                }
                            }

                            // Switches to open-loop mode; started128seq stays true until the next
                            // 128 attach phase in 128 mode.
                            is128SequenceStarted = false;
                            openloopsequence = true;
                        }
                    }
                    else if (openloopsequence && !is128SequenceStarted)
                    {
                        newseq._360kPhaseSequence.Add(completeMsgs[i]);

                        // Once the 360k range has closed, the next phase is handled in 128 mode
                        // again, where a 128 attach phase begins a new sequence.
                        if (completed360seq)
                        {
                            openloopsequence = false;
                            is128SequenceStarted = true;
                        }
                    }
                }
                // End-of-input fallback for a 128k range that never reached a TX transport blocks
                // phase: the range runs to the last packet of the last phase, and the partial
                // sequence is added. A 128k part that did close but had no following 360k attach
                // is not added by either fallback.
                if (messageSequenceStarted && !started128seq)
                {
                    if (completeMsgs.Count > 0)
                    {
                        stopIndex = (completeMsgs.Last().qIMsgs.Count > 0) ? completeMsgs.Last().qIMsgs.Last().GlobalPktIndex : 0;
                        var collectedmsgs = allmsgs.FindAll(x => x.GlobalPktIndex >= startindex && x.GlobalPktIndex <= stopIndex);

                        if (collectedmsgs.Count > 0)
                            newseq._128kMsgSequence.AddRange(collectedmsgs);

                        lstCompleteMsgs.Add(newseq);
                    }
                }
                // Same fallback for a 360k range still open at the end, again ending at the last
                // packet of the last phase.
                if (is360Sequence && !completed360seq)
                {
                    if (completeMsgs.Count > 0)
                    {
                        stopIndex = (completeMsgs.Last().qIMsgs.Count > 0) ? completeMsgs.Last().qIMsgs.Last().GlobalPktIndex : 0;
                        
                        var collectedmsgs = allmsgs.FindAll(x => x.GlobalPktIndex >= startindex && x.GlobalPktIndex <= stopIndex);

                        if (collectedmsgs.Count > 0)
                            newseq._360kMsgSequence.AddRange(collectedmsgs);

                        lstCompleteMsgs.Add(newseq);
                    }
                }
            }
            catch (Exception e)
            {

            }
            // Any exception inside the loop ends the scan; the sequences collected up to that
            // point are still returned.
            return lstCompleteMsgs;
        }

        /// <summary>
        /// Splits the message stream into groups that start at a 0x0FE1 message and end with a
        /// 0x0FE2 message, both included. Messages outside a group are dropped, and a repeated
        /// 0x0FE1 inside a group does not start a new one. Example: A, 0FE1, B, 0FE2, C, 0FE1, D
        /// yields [0FE1, B, 0FE2] and [0FE1, D].
        /// </summary>
        public List<List<iMsg>> GetAttachToShutdownGroups(List<iMsg> listallmsgs)
        {
            List<List<iMsg>> attachToShutdown = new List<List<iMsg>>();
            List<iMsg> attachToShutdownGroup = new List<iMsg>();
            bool attachToShutdownOn = false;
            for (int i = 0; i < listallmsgs.Count; i++)
            {
                if ((int)listallmsgs[i].msgType == 0x0FE1)//Attach msg
                {
                    attachToShutdownOn = true;
                }
                if (attachToShutdownOn)
                {
                    attachToShutdownGroup.Add(listallmsgs[i]);
                }
                // A 0x0FE2 closes the current list even when no group is open. So a 0x0FE2 before
                // any 0x0FE1, or two 0x0FE2 messages in a row, adds an empty group.
                if ((int)listallmsgs[i].msgType == 0x0FE2)//Shutdown msg
                {
                    attachToShutdownOn = false;
                    attachToShutdown.Add(attachToShutdownGroup);
                    attachToShutdownGroup = new List<iMsg>();
                }
            }
            if (attachToShutdownGroup.Count > 0)
            { //The last attachToShutdown Group can be without shutdown. In this case add it to list. 
                attachToShutdown.Add(attachToShutdownGroup);
            }
            return attachToShutdown;
        }

        /// <summary>
        /// Returns the first phase of the requested type that follows a phase holding a
        /// QC_128K_MSBP_MSG, or null if there is none. The window opened by that phase ends at an
        /// RX transport block configuration phase, after which the search for the marker resumes.
        /// </summary>
        public QIPhaseControl Get360KhzExpectedphase(List<QIPhaseControl> completeMsgs, Phase_Type Phase_Type)
        {
            QIPhaseControl selectedphase = null;

            bool is360phaseStarted = false;

            for (int i = 0; i <completeMsgs.Count; i++)
            {
                QIMsg currentMsg = null;
                // While a window is open the marker search is skipped, so currentMsg stays null
                // and control falls to the window branch.
                if (!is360phaseStarted)
                     currentMsg = completeMsgs[i].qIMsgs.Find(x => x.msgType == MsgType.QC_128K_MSBP_MSG);
                if (currentMsg != null)
                {
                    is360phaseStarted = true;
                    // Together with the loop increment, this skips the phase right after the
                    // marker phase, so that phase is never matched. Example: a marker at position
                    // 0 means phase 1 is skipped and checking resumes at phase 2.
                    i++;
                    continue;
                }
                else if (is360phaseStarted)
                {
                    // The window is closed before the type test, so an RX transport block
                    // configuration phase can still be returned when it is the requested type.
                    if (completeMsgs[i].PhaseType == Phase_Type.QCTE_RX_TRANSPORT_BLOCK_CONFIGURATION_PHASE)
                        is360phaseStarted = false;

                    if(completeMsgs[i].PhaseType == Phase_Type)
                    {
                        selectedphase = completeMsgs[i];
                        break;
                    }
                }



            }

            return selectedphase;

        }

        /// <summary>
        /// Looks up the GET_CERTIFICATE sequence from the start of the list and treats its absence
        /// as a warning, since it is passed as tester-initiated. A slot of -1 skips the slot
        /// comparison. Otherwise the decoded ELEMENT_CERTIFICATE_SLOT_NUMBER must equal the slot,
        /// or a warning is recorded. The matched sequence is returned, or null.
        /// </summary>
        public AuthMsg validateGet_Certificate(List<AuthMsg> AuthMsgList, QITestResult qITest1_GET_CERTIFICATE, int slot_GET_CERTIFICATE = -1, bool testerACKInGetCertificate = false)
        {
            AuthMsg auth_cetificate = null;
            if (qITest1_GET_CERTIFICATE != null)
            {
                auth_cetificate = ValidateAuthExpectedMsgs(qITest1_GET_CERTIFICATE, AuthMsgList, AuthenticationMsgType.QCPE_GET_CERTIFICATE_SEQUENCE, 0, true, 0, testerACKInGetCertificate);
                if (auth_cetificate != null)
                {
                    if (slot_GET_CERTIFICATE != -1)
                    {
                        if (auth_cetificate.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER) != null)
                        {
                            int slot_GET_CERTIFICATE1 = (int)auth_cetificate.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER).DecodedVal;
                            if (slot_GET_CERTIFICATE1 != slot_GET_CERTIFICATE)
                            {
                                qITest1_GET_CERTIFICATE.UpdateTestResult(TestResult.Warning);
                                qITest1_GET_CERTIFICATE.UpdateTestDesc(string.Format("GET_CERTIFICATE Slot number was not set to {0}", slot_GET_CERTIFICATE));
                            }
                            else
                                qITest1_GET_CERTIFICATE.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qITest1_GET_CERTIFICATE.UpdateTestResult(TestResult.Warning);
                            qITest1_GET_CERTIFICATE.UpdateTestDesc("Slot Number data was not found in  Get Certificate sequence");
                        }
                    }
                    else
                        qITest1_GET_CERTIFICATE.UpdateTestResult(TestResult.PASS);
                    // Maps the test to the first packet. Unlike the other three validators, the
                    // end time here is the last message's dStartTime. First and Last throw if
                    // QiMsgs is empty.
                    UpdateTestResultswithMapping(qITest1_GET_CERTIFICATE, auth_cetificate.QiMsgs.First().GlobalPktIndex, 
                        auth_cetificate.QiMsgs.First().dStartTime, auth_cetificate.QiMsgs.Last().dStartTime);
                }
            }
            return auth_cetificate;
        }

        /// <summary>
        /// Same flow as validateGet_Certificate for the CERTIFICATE sequence, except that the
        /// search begins at beforeAuth_Msg_Index and a missing sequence records FAIL. With no test
        /// object, nothing is checked and null is returned.
        /// </summary>
        public AuthMsg validate_Certificate(List<AuthMsg> AuthMsgList, QITestResult qITest2_CERTIFICATE = null, int slot_CERTIFICATE = -1, bool testerACKInCertificate = false, int beforeAuth_Msg_Index = 0)
        {
            AuthMsg auth_cetificate = null;
            if (qITest2_CERTIFICATE != null)
            {
                auth_cetificate = ValidateAuthExpectedMsgs(qITest2_CERTIFICATE, AuthMsgList, AuthenticationMsgType.QCPE_CERTIFICATE_SEQUENCE, 0, false, beforeAuth_Msg_Index, testerACKInCertificate);
                if (auth_cetificate != null)
                {
                    if (slot_CERTIFICATE != -1)
                    {
                        if (auth_cetificate.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER) != null)
                        {
                            int slot_CERTIFICATE1 = (int)auth_cetificate.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER).DecodedVal;
                            if (slot_CERTIFICATE1 != slot_CERTIFICATE)
                            {
                                qITest2_CERTIFICATE.UpdateTestResult(TestResult.Warning);
                                qITest2_CERTIFICATE.UpdateTestDesc(string.Format("CERTIFICATE Slot number was not set to {0}", slot_CERTIFICATE));
                            }
                            else
                                qITest2_CERTIFICATE.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qITest2_CERTIFICATE.UpdateTestResult(TestResult.Warning);
                            qITest2_CERTIFICATE.UpdateTestDesc("Slot Number data was not found in Certificate sequence");
                        }
                    }
                    else
                        qITest2_CERTIFICATE.UpdateTestResult(TestResult.PASS);
                    // The mapped time span runs from the first message's start to the last
                    // message's stop.
                    UpdateTestResultswithMapping(qITest2_CERTIFICATE, auth_cetificate.QiMsgs.First().GlobalPktIndex,
                        auth_cetificate.QiMsgs.First().dStartTime, auth_cetificate.QiMsgs.Last().dStopTime);

                }
            }
            return auth_cetificate;
        }

        /// <summary>
        /// CHALLENGE variant: the search starts at beforeAuth_Msg_Index and, as for
        /// GET_CERTIFICATE, a missing sequence is only a warning.
        /// </summary>
        public AuthMsg validate_Challenge(List<AuthMsg> AuthMsgList, QITestResult qITest3_CHALLENGE = null, int slot_CHALLENGE = -1, bool testerACKInChallenge = false, int beforeAuth_Msg_Index = 0)
        {
            AuthMsg auth_Challenge = null;
            if (qITest3_CHALLENGE != null)
            {
                auth_Challenge = ValidateAuthExpectedMsgs(qITest3_CHALLENGE, AuthMsgList, AuthenticationMsgType.QCPE_CHALLENGE_SEQUENCE, 0, true, beforeAuth_Msg_Index, testerACKInChallenge);
                if (auth_Challenge != null)
                {
                    if (slot_CHALLENGE != -1)
                    {
                        if (auth_Challenge.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER) != null)
                        {
                            int slot_CHALLENGE1 = (int)auth_Challenge.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER).DecodedVal;
                            if (slot_CHALLENGE1 != slot_CHALLENGE)
                            {
                                qITest3_CHALLENGE.UpdateTestResult(TestResult.Warning);
                                qITest3_CHALLENGE.UpdateTestDesc(string.Format("CHALLENGE Slot number was not set to {0}", slot_CHALLENGE));
                            }
                            else
                                qITest3_CHALLENGE.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qITest3_CHALLENGE.UpdateTestResult(TestResult.Warning);
                            qITest3_CHALLENGE.UpdateTestDesc("Slot Number data was not found in Challenge sequence");
                        }
                    }
                    else
                        qITest3_CHALLENGE.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(qITest3_CHALLENGE, auth_Challenge.QiMsgs.First().GlobalPktIndex, auth_Challenge.QiMsgs.First().dStartTime, auth_Challenge.QiMsgs.Last().dStopTime);

                }
            }
            return auth_Challenge;
        }

        /// <summary>
        /// CHALLENGE_AUTH variant: the search starts at beforeAuth_Msg_Index and a missing sequence
        /// is a FAIL. The slot value is read from the same certificate slot element the other three
        /// validators use.
        /// </summary>
        public AuthMsg validate_Auth_Challenge(List<AuthMsg> AuthMsgList, QITestResult qITest4_CHALLENGE_AUTH = null, int slotCHALLENGE_AUTH = -1, bool testerACKInChallengeAuth = false, int beforeAuth_Msg_Index = 0)
        {
            AuthMsg auth_ChallengeAuth = null;
            if (qITest4_CHALLENGE_AUTH != null)
            {
                auth_ChallengeAuth = ValidateAuthExpectedMsgs(qITest4_CHALLENGE_AUTH, AuthMsgList, AuthenticationMsgType.QCPE_CHALLENGE_AUTH_SEQUENCE
                    , 0, false, beforeAuth_Msg_Index, testerACKInChallengeAuth);
                if (auth_ChallengeAuth != null)
                {
                    if (slotCHALLENGE_AUTH != -1)
                    {
                        if (auth_ChallengeAuth.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER) != null)
                        {
                            int slotCHALLENGE_AUTH1 = (int)auth_ChallengeAuth.msgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_CERTIFICATE_SLOT_NUMBER).DecodedVal;
                            if (slotCHALLENGE_AUTH1 != slotCHALLENGE_AUTH)
                            {
                                qITest4_CHALLENGE_AUTH.UpdateTestResult(TestResult.Warning);
                                qITest4_CHALLENGE_AUTH.UpdateTestDesc(string.Format("CHALLENGE AUTH Slot number was not set to {0}", slotCHALLENGE_AUTH));
                            }
                            else
                                qITest4_CHALLENGE_AUTH.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qITest4_CHALLENGE_AUTH.UpdateTestResult(TestResult.Warning);
                            qITest4_CHALLENGE_AUTH.UpdateTestDesc("Slot Number data was not found in Challenge Auth sequence");
                        }
                    }
                    else
                        qITest4_CHALLENGE_AUTH.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(qITest4_CHALLENGE_AUTH, auth_ChallengeAuth.QiMsgs.First().GlobalPktIndex, auth_ChallengeAuth.QiMsgs.First().dStartTime, auth_ChallengeAuth.QiMsgs.Last().dStopTime);
                }
            }
            return auth_ChallengeAuth;
        }

        /// <summary>
        /// Selects messages whose type is one of twelve fixed codes. The flags decide whether one
        /// caller-given type is also included. The first flag alone adds message_2, and the second
        /// flag alone adds message_1. Any other combination, including both true, adds neither.
        /// </summary>
        public List<QIMsg> filterQimsgWithSADT(List<QIMsg> qimgs, MsgType message_1, MsgType message_2, bool isFirstDatatransportMessage = false, bool isSecondDatatransportMessage = false)
        {
            List<QIMsg> result = new List<QIMsg>();

            if (isFirstDatatransportMessage && !isSecondDatatransportMessage)
            {
                result = qimgs.FindAll(x => ((int)x.msgType == 0xff2600
                      || (int)x.msgType == 0xff2700
                      || (int)x.msgType == 0xff3600
                      || (int)x.msgType == 0xff3700
                      || (int)x.msgType == 0xff4600
                      || (int)x.msgType == 0xff4700
                      || (int)x.msgType == 0xff5600
                      || (int)x.msgType == 0xff5700
                      || (int)x.msgType == 0xff6600
                      || (int)x.msgType == 0xff6700
                      || (int)x.msgType == 0xff7600
                      || (int)x.msgType == 0xff7700) || (x.msgType == message_2));
            }
            else if (!isFirstDatatransportMessage && isSecondDatatransportMessage)
            {
                result = qimgs.FindAll(x => ((x.msgType == message_1)
                     || (int)x.msgType == 0xff2600
                     || (int)x.msgType == 0xff2700
                     || (int)x.msgType == 0xff3600
                     || (int)x.msgType == 0xff3700
                     || (int)x.msgType == 0xff4600
                     || (int)x.msgType == 0xff4700
                     || (int)x.msgType == 0xff5600
                     || (int)x.msgType == 0xff5700
                     || (int)x.msgType == 0xff6600
                     || (int)x.msgType == 0xff6700
                     || (int)x.msgType == 0xff7600) || (int)x.msgType == 0xff7700);
            }
            else
            {
                result = qimgs.FindAll(x => ((int)x.msgType == 0xff2600
                      || (int)x.msgType == 0xff2700
                      || (int)x.msgType == 0xff3600
                      || (int)x.msgType == 0xff3700
                      || (int)x.msgType == 0xff4600
                      || (int)x.msgType == 0xff4700
                      || (int)x.msgType == 0xff5600
                      || (int)x.msgType == 0xff5700
                      || (int)x.msgType == 0xff6600
                      || (int)x.msgType == 0xff6700
                      || (int)x.msgType == 0xff7600) || (int)x.msgType == 0xff7700);
            }

            return result;
        }

        /// <summary>
        /// Finds the expected authentication sequence and records the outcome on qITest. The search
        /// starts at list position iIndex and skips icount earlier matches, so an icount of 1
        /// returns the second match. If iIndex is at or past the end, nothing is found; a negative
        /// iIndex makes the list indexer throw.
        /// </summary>
        public AuthMsg ValidateAuthExpectedMsgs(QITestResult qITest, List<AuthMsg> authmsglist, AuthenticationMsgType expectedmsg, int icount=0, 
            bool IstesterInitiatedMsg = false, int iIndex=0, bool testerACKResponseCheck = false)
        {
            AuthMsg target = null;
            for (int i = iIndex; i < authmsglist.Count; i++)
            {
                if (authmsglist[i].AuthMsgType == expectedmsg)
                {
                    if (icount > 0)
                    {
                        icount--;
                        continue;
                    }

                    target = authmsglist[i];
                    break;
                }
            }

            if (target != null)
            {
                // VerifyEndOfSeqeunce records its own result on the test. When it returns false,
                // nothing more is written here, and target is still returned.
                bool isVerifyEOS = VerifyEndOfSeqeunce(qITest, target, expectedmsg);

                //1. Verify If sequence was attempted or not?
                if (isVerifyEOS)
                {
                    if (!testerACKResponseCheck)
                    {
                        qITest.UpdateTestDesc(string.Format("{0} sequence found in protocol at {1}", expectedmsg, StaticHelpers.FormatTime(target.dStartTime)));
                        qITest.UpdateTestResult(TestResult.PASS);
                    }else
                    {
                        // As grouped, the predicate matches a tester message of type ACK, any
                        // message of type NACK, or any message of type 0xAAFF. The first such
                        // match turns the outcome into a warning that names that message type.
                        QIMsg tester_isAck = target.QiMsgs.Find(x => (x.IsTesterMsg && ( x.msgType == MsgType.QC_AUTH_MSG_RESPONSE_ACK) || (x.msgType == MsgType.QC_AUTH_MSG_RESPONSE_NACK ) || (int)x.msgType == 0xAAFF));

                        if (tester_isAck == null)
                        {
                            qITest.UpdateTestDesc(string.Format("{0} sequence found in protocol at {1}", expectedmsg, StaticHelpers.FormatTime(target.dStartTime)));
                            qITest.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            qITest.UpdateTestDesc(string.Format("{0} is observed  {1}", tester_isAck.msgType, StaticHelpers.FormatTime(target.dStartTime)));
                            qITest.UpdateTestResult(TestResult.Warning);
                        }
                    }
                }

            }
            else
            {               
                // Not found: tester-initiated sequences get a warning and all others get a FAIL.
                qITest.UpdateTestDesc(string.Format("{0} sequence was not found in protocol", expectedmsg));
                if(IstesterInitiatedMsg)                
                    qITest.UpdateTestResult(TestResult.Warning);                
                else
                    qITest.UpdateTestResult(TestResult.FAIL);                
            }
            return target;
        }

        /// <summary>
        /// Keeps only the authentication sequences that start at or after the last
        /// QC_ASSERTION_EXEC_COUNT assertion. With no such assertion, the input list itself is
        /// returned rather than a copy, so later changes to one affect the other.
        /// </summary>
        public List<AuthMsg> filterAuthMssgs(List<AssersionMsg> assersions, List<AuthMsg> authmssgs)
        {
            List<AuthMsg> newmssgs = new List<AuthMsg>();
            var execount = assersions.FindLast(x => x.msgType == MsgType.QC_ASSERTION_EXEC_COUNT);

            if(execount != null)           
                newmssgs.AddRange(authmssgs.FindAll(x=> x.dStartTime >= execount.dStartTime));
            else
                newmssgs = authmssgs;

            return newmssgs;
        }

        /// <summary>
        /// Succeeds when the sequence holds a 0xff4800 message whose ELEMENT_AUTHENTICATION_STATUS
        /// ParamValue is 2 or 3; the first such message gets the test mapping. A null sequence
        /// returns false without touching the test. No 0xff4800 message, or none with a matching
        /// status, gives a warning.
        /// </summary>
        public bool VerifyEndOfSeqeunce(QITestResult _qITest, AuthMsg _authmsg, AuthenticationMsgType authMsgTyp)
        {
            bool result = false;
            QIMsg targetQimsg = null;
            if (_authmsg != null)
            {
                List<QIMsg> csf = _authmsg.QiMsgs.FindAll(x => (int)x.msgType == 0xff4800);
                if (csf.Count > 0)
                {
                    for (int i = 0; i < csf.Count; i++)
                    {
                        QIMsgElement msg = csf[i].iMsgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_AUTHENTICATION_STATUS);
                        if (msg != null)
                        {
                            if (msg.ParamValue == 2 || msg.ParamValue == 3)
                            {
                                result = true;
                                targetQimsg = csf[i];
                                break;
                            }
                        }
                    }

                    if (result)
                    {
                        _qITest.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(_qITest, targetQimsg, "");
                    }
                    else
                    {
                        _qITest.UpdateTestResult(TestResult.Warning);
                        _qITest.UpdateTestDesc(string.Format("Complete {0} sequence was not found, Verify setup and rerun", authMsgTyp));
                    }
                }
                else
                {
                    _qITest.UpdateTestResult(TestResult.Warning);
                    _qITest.UpdateTestDesc(string.Format("Complete {0} sequence was not found, Verify setup and rerun", authMsgTyp));
                }

            }
            return result;
        }

        /// <summary>
        /// Returns true only when the first TRANSPORT or INFO message, in list order, that starts
        /// after currQimsg stops exists and is not of type 0x0FE2. It returns false when there is
        /// no such message or it is 0x0FE2.
        /// </summary>
        public bool verifyTimingsBeforeShutdown(List<QIMsg> allMsgs, QIMsg currQimsg, double reqMeasureingTime)
        {
            bool isSufficientTime = false;
            
            try
            {                
                QIMsg shutdownMsg = allMsgs.Find(x => (x.msgCategory == MsgCategory.TRANSPORT || x.msgCategory == MsgCategory.INFO) && x.dStartTime > currQimsg.dStopTime);
               
                if (shutdownMsg != null)
                    if ((int)shutdownMsg.msgType != 0x0FE2)
                        return true;     
            }
            catch (Exception e)
            {               
                // Any exception, for example from a null list or message, is logged with the
                // method name and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugDisplay, MethodBase.GetCurrentMethod().Name + e?.ToString());                
            }

            return isSufficientTime;
        }

        /// <summary>
        /// Passes the phase, message type, element and expected value to GetExpectedQIMessage. If a
        /// message comes back, it records PASS with a description and mapping; otherwise it records
        /// FAIL or a warning according to isfail. Returns the found message or null.
        /// </summary>
        public QIMsg verifyExpectedPacketWithUpdateItest(QITestResult itest, List<QIMsg> phase, MsgType expectedMsg
            , MsgDecodedEnum msgdecode, double expectedValue, bool isfail = false, string Temp_descr = "")
        {          
            QIMsg qimsg = null;           

            QIMsg expQimsg = GetExpectedQIMessage(phase, expectedMsg, msgdecode, expectedValue);
            if (expQimsg != null)
            {
                // Assumes the returned message carries the msgdecode element; a null from
                // GetMsgElement here would throw.
                string itestecs = expQimsg.iMsgElements.GetMsgElement(msgdecode).ElementDes;
                //update test results
                itest.UpdateTestResult(TestResult.PASS);
                // An empty Temp_descr builds "<type description> packet- <element description>
                // found". Otherwise Temp_descr is appended directly after the type description
                // with no separator, so it must carry its own leading space.
                if(Temp_descr=="")
                    itest.UpdateTestDesc(expQimsg.msgType.GetEnumDescription() + " packet- " + itestecs + " found");                
                else
                    itest.UpdateTestDesc(expQimsg.msgType.GetEnumDescription() + Temp_descr);
                
                UpdateTestResultswithMapping(itest, expQimsg, "");
                qimsg = expQimsg;
            }
            else
            {                
                itest.UpdateTestResult(isfail ? TestResult.FAIL : TestResult.Warning);
                // Example of the default text: an expected value of 5 gives "<type description>
                // [<element name>= 5] not found".
                if(Temp_descr == "")
                    itest.UpdateTestDesc(string.Format("{0} [{1}= {2}] not found", expectedMsg.GetEnumDescription(), msgdecode.ToString(), expectedValue));
                else
                    itest.UpdateTestDesc(expectedMsg.GetEnumDescription() + Temp_descr + " not found");
            }

            return qimsg;
        }
    }   
    
}

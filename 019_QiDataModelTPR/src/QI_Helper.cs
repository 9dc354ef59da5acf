/*
 * Searches the lists of decoded Qi messages and firmware assertion messages captured during a
 * test, and picks out the entry that matches a message type, category, load value, position or
 * decoded field. Most searches walk the list in order and return the first match, or null when
 * nothing matches. Several can skip a given number of matches, or can start from the entry whose
 * iMsgInd equals a given index. GetNextMsg links GetImmediateQImsg with GetQImessageResponse and
 * writes a pass or fail result and a description to the QITestResult it is given. The constructor
 * builds two empty lookup tables and only then calls UpdateTransmitterData.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// Public and null at declaration; the constructor gives it an empty dictionary, so it is
        /// non-null after construction unless a caller later sets it back to null.
        /// </summary>
        public Dictionary<TransmitterType, TransmitterData> TrasnmitterLookupTable = null;
        /// <summary>
        /// Maps each CoilType to an int. Like the transmitter table, it is created empty in the
        /// constructor.
        /// </summary>
        public Dictionary<CoilType, int> Qfactorelookuptable = null;
        public QI_Helper()
        {
            // Both tables are created before UpdateTransmitterData is called, so they already
            // exist when that call runs.
            TrasnmitterLookupTable = new Dictionary<TransmitterType, TransmitterData>();
            Qfactorelookuptable = new Dictionary<CoilType, int>();
            UpdateTransmitterData();
        }
        /// <summary>
        /// Returns the first FW_Assertion message whose testAction equals action. An empty list
        /// gives null, and a null list throws because nothing here catches it.
        /// </summary>
        public AssersionMsg GetFWAssertionMsg(List<AssersionMsg> imsglist, TestAction action)
        {

            AssersionMsg returnMsg = null;

            // The scan stops at the first match, so later duplicates with the same action are
            // never returned.
            for (int i = 0; i < imsglist.Count; i++)
            {
                if (imsglist[i].msgCategory == MsgCategory.FW_Assertion)
                {
                    if (imsglist[i].testAction == action)
                    {
                        returnMsg = imsglist[i];
                        break;
                    }
                }
            }

            return returnMsg;
        }

        /// <summary>
        /// Matching happens in two stages. The scan first waits for an FW_Assertion in eloadMode
        /// whose EloadValue equals previousloadValue, and only then accepts an entry equal to
        /// dload. Example with previous 100 and dload 200 over values 200, 100, 150, 200: the first
        /// 200 is passed over, 100 switches the target to 200, and the entry at position 3 is
        /// returned. Comparisons use exact double equality.
        /// </summary>
        public AssersionMsg GetloadMessage(List<AssersionMsg> imsglist, double dload,
            EloadMode eloadMode, double previousloadValue = -1d)
        {
            AssersionMsg returnMsg = null;

            // The default of -1, or any value of zero or below, makes both stages look for dload,
            // so the first entry equal to dload is returned.
            if (previousloadValue <= 0)
                previousloadValue = dload;
            for (int i = 0; i < imsglist.Count; i++)
            {
                if (imsglist[i].msgCategory == MsgCategory.FW_Assertion)
                {
                    if (imsglist[i].eloadMode == eloadMode)
                    {
                        if (imsglist[i].EloadValue == previousloadValue)
                        {
                            // From this point on, every later entry is compared against dload,
                            // because the previous-load stage has been satisfied.
                            previousloadValue = dload;
                            if (imsglist[i].EloadValue == dload)
                            {
                                returnMsg = imsglist[i];
                                break;
                            }

                        }
                    }
                }
            }

            return returnMsg;
        }


        /// <summary>
        /// Returns the first FW_Assertion in eloadMode whose EloadValue lies inside the inclusive
        /// range from startload_mA to endload_mA. For example, with 90 to 110, an entry of 100 or
        /// 110 matches and 89.9 does not.
        /// </summary>
        public AssersionMsg GetloadMessageIn_mA(List<AssersionMsg> imsglist, double startload_mA, double endload_mA,
           EloadMode eloadMode = EloadMode.CC_Mode, int stopInd = -1)
        {
            AssersionMsg returnMsg = null;
            try
            {
                int end = imsglist.Count;
                // A positive stopInd limits the scan to positions below stopInd, and zero or a
                // negative value scans the whole list. A stopInd above Count reaches an index past
                // the end when nothing matched earlier, and the catch below handles that.
                if (stopInd > 0)
                    end = stopInd;
                for (int i = 0; i < end; i++)
                {
                    if (imsglist[i].msgCategory == MsgCategory.FW_Assertion)
                    {
                        if (imsglist[i].eloadMode == eloadMode)
                        {

                            if ((imsglist[i].EloadValue >= startload_mA) && (imsglist[i].EloadValue <= endload_mA))
                            {
                                returnMsg = imsglist[i];
                                break;
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a null list or an index past the end, is logged at DEBUG
                // level, and the method then returns whatever was found before it, which here is
                // null.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GetloadMessageIn_mA() " + e);
            }


            return returnMsg;
        }

        /// <summary>
        /// Finds an FW_Assertion in eloadMode with EloadValue exactly equal to load_mA, skipping
        /// the first msgOccurenceInd matches. For example, with occurrence 1 and matches at
        /// positions 3 and 7, position 3 is counted and skipped and position 7 is returned.
        /// </summary>
        public AssersionMsg Get_ExactloadMessageIn_mA(List<AssersionMsg> imsglist, double load_mA,
          EloadMode eloadMode = EloadMode.CC_Mode, int stopInd = -1, int msgOccurenceInd = 0)
        {
            AssersionMsg returnMsg = null;

            try
            {
                int msgOccurenceCnt = 0;

                int end = imsglist.Count;
                if (stopInd > 0)
                    end = stopInd;
                for (int i = 0; i < end; i++)
                {
                    if (imsglist[i].msgCategory == MsgCategory.FW_Assertion)
                    {
                        if (imsglist[i].eloadMode == eloadMode)
                        {

                            if (imsglist[i].EloadValue == load_mA)
                            {
                                // The match is stored before the occurrence check. If fewer
                                // matches exist than requested, the last match seen is returned
                                // rather than null; with occurrence 1 and a single match at
                                // position 3, position 3 is returned.
                                returnMsg = imsglist[i];

                                if (msgOccurenceCnt < msgOccurenceInd)
                                {
                                    msgOccurenceCnt = msgOccurenceCnt + 1;
                                    continue;
                                }
                                else
                                {
                                    break;
                                }

                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {

                // A null list, or a stopInd past the end of the list, lands here. It is logged,
                // and the last stored match or null is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Get_ExactloadMessageIn_mA() " + e);
            }
            return returnMsg;
        }

        /// <summary>
        /// Works like the AssersionMsg overload, but over a list of the iMsg type. It uses the same
        /// two-stage match on previousloadValue and then dload.
        /// </summary>
        public AssersionMsg GetloadMessage(List<iMsg> imsglist, double dload,
            EloadMode eloadMode, double previousloadValue = -1d)
        {

            AssersionMsg returnMsg = null;

            if (previousloadValue <= 0)
                previousloadValue = dload;
            for (int i = 0; i < imsglist.Count; i++)
            {
                if (imsglist[i].msgCategory == MsgCategory.FW_Assertion)
                {
                    // The cast happens only after the category is found to be FW_Assertion. An
                    // entry with that category that is not an AssersionMsg throws
                    // InvalidCastException, which is not caught here.
                    AssersionMsg msg = (AssersionMsg)imsglist[i];
                    if (msg.eloadMode == eloadMode)
                    {
                        if (msg.EloadValue == previousloadValue)
                        {
                            previousloadValue = dload;
                            if (msg.EloadValue == dload)
                            {
                                returnMsg = msg;
                                break;
                            }

                        }
                    }
                }
            }

            return returnMsg;
        }

        /// <summary>
        /// istartind is an iMsgInd, and 0 means the start of the list. The first icount matches are
        /// skipped, so icount 2 returns the third match. Without a category, any category matches.
        /// </summary>
        public QIMsg GetQImessage(List<QIMsg> msgList, bool Istestermsg, MsgType msgType, MsgCategory? msgCategory = null, int icount = 0, int istartind = 0)
        {
            QIMsg returnMsg = null;

            int ind = 0;
            // A nonzero istartind is turned from an iMsgInd into a list position. FindIndex gives
            // -1 when no entry has that iMsgInd, and the check below then returns null.
            if (istartind != 0)
                istartind = msgList.FindIndex(x => x.iMsgInd == istartind);
            if (istartind < 0)
                return returnMsg;
            // The scan starts at the start entry itself, so that entry can be counted or returned
            // if it matches.
            for (int i = istartind; i < msgList.Count; i++)
            {
                if (msgCategory == null || msgList[i].msgCategory == msgCategory)
                {
                    if (msgList[i].msgType == msgType)
                    {

                        if (ind < icount)
                        {
                            // increasing the cout tilli requrired
                            ind++;

                        }
                        else
                        {
                            returnMsg = msgList[i];
                            break;
                        }


                    }
                }
            }

            return returnMsg;
        }

        /// <summary>
        /// Returns the first message of msgType. The sentinel ExpectedValue of -1 accepts any
        /// message of that type and ignores msgDecodedEnum, so a real decoded value of -1 cannot be
        /// searched for.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1)
        {
            QIMsg returnQImsg = null;

            foreach (QIMsg msg in qIMsgs)
            {
                if (msg.msgType == msgType)
                {
                    if (ExpectedValue == -1)
                    {
                        returnQImsg = msg;
                        break;
                    }

                    else
                    {
                        QIMsgElement e = GetQIdecodedElement(msg.iMsgElements, msgDecodedEnum);

                        // If the message has no element for msgDecodedEnum, e is null and the
                        // lifted comparison is false, so that message is skipped.
                        if (e?.DecodedVal == ExpectedValue)
                        {
                            returnQImsg = msg;
                            break;

                        }

                    }

                }


            }

            return returnQImsg;
        }
        /// <summary>
        /// Finds the last message of a run: a message of msgType whose decoded ParamValue equals
        /// ExpectedValue, where the next entry is not the same type with the same value. For
        /// example, values 5, 5, 5, 3 of one type with ExpectedValue 5 return the third entry. When
        /// index is not -1, only messages with iMsgInd above index are considered. Here -1 is
        /// compared literally and is not a wildcard.
        /// </summary>
        public QIMsg GetExpectedLastQIMessage(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1, int index=-1)
        {
            QIMsg returnQImsg = null;

            if (index != -1)
            {
                for (int i = 0; i < qIMsgs.Count; i++)
                {
                    if (qIMsgs[i].iMsgInd > index)
                        if (qIMsgs[i].msgType == msgType)
                        {
                            // ParamValue is a nullable int, widened to double for the comparison.
                            // A missing element gives null, which never equals ExpectedValue.
                            int? end = qIMsgs[i].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum)?.ParamValue;
                            double? startVal = end ?? null;
                            var exp = ExpectedValue;
                            if (startVal == exp)
                            {
                                // A match that is the last entry in the list ends its run by
                                // definition and is returned.
                                if (qIMsgs.Count > i+1)
                                {
                                    // The run ends as soon as the next entry has a different type.
                                    // A later repeat after an unrelated message does not extend
                                    // the run.
                                    if (qIMsgs[i + 1].msgType == msgType)
                                    {
                                        int? ind = qIMsgs[i + 1].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum)?.ParamValue;
                                        double? val = ind ?? null;
                                        var exp1 = ExpectedValue;
                                        if (val == exp1)
                                        {
                                        }
                                        else
                                        {
                                            returnQImsg = qIMsgs[i];
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        returnQImsg = qIMsgs[i];
                                        break;
                                    }
                                }
                                else
                                {
                                    returnQImsg = qIMsgs[i];
                                    break;
                                    
                                }
                                
                            }


                        }

                }

                return returnQImsg;
            }
            else
            {
                // Same run-end search as above, but over the whole list with no iMsgInd lower
                // bound.
                for (int i = 0; i < qIMsgs.Count; i++)
                {
                    if (qIMsgs[i].msgType == msgType)
                    {
                        int? end = qIMsgs[i].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum)?.ParamValue;
                        double? startVal = end ?? null;
                        var exp = ExpectedValue;
                        if (startVal == exp)
                        {
                            if (qIMsgs.Count > i + 1)
                            {
                                if (qIMsgs[i + 1].msgType == msgType)
                                {
                                    int? ind = qIMsgs[i + 1].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum)?.ParamValue;
                                    double? val = ind ?? null;
                                    var exp1 = ExpectedValue;
                                    if (val == exp1)
                                    {
                                    }
                                    else
                                    {
                                        returnQImsg = qIMsgs[i];
                                        break;
                                    }
                                }
                                else
                                {
                                    returnQImsg = qIMsgs[i];
                                    break;
                                }
                            }
                            else
                            {
                                returnQImsg = qIMsgs[i];
                                break;
                            }

                        }


                    }

                }

                return returnQImsg;
            }
            
                
        }


        /// <summary>
        /// Looks at no more than three candidates of ExpectedMsgtype whose GlobalPktIndex lies
        /// strictly between startInd and EndInd. It returns the first candidate whose decoded
        /// ParamValue equals expectedVal and whose response, found by PACKET_CODE, is in the CEP
        /// category. It returns null when none of the three qualifies.
        /// </summary>
        public QIMsg GetExpetedLastAuthQiMessage(List<QIMsg> QiMsgList, MsgType ExpectedMsgtype, MsgDecodedEnum msgDecodedEnum, double expectedVal, double startInd, double EndInd)
        {
            QIMsg msgDSR = null; QIMsg retCP = null;

            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    // The lambda reads msgDSR before this assignment replaces it, so each new
                    // candidate is the first in list order that starts later than the previous
                    // candidate.
                    msgDSR = QiMsgList.Find(x => x.msgType == ExpectedMsgtype &&
                    x.GlobalPktIndex > startInd && x.GlobalPktIndex < EndInd && x.dStartTime > msgDSR.dStartTime);
                }
                else
                {
                    msgDSR = QiMsgList.Find(x => x.msgType == ExpectedMsgtype &&
                    (x.GlobalPktIndex > startInd && x.GlobalPktIndex < EndInd));

                }


                if (msgDSR != null)
                {
                    QIMsgElement param = msgDSR.iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);
                    if (param?.ParamValue == expectedVal)
                    {
                        // A candidate with the right value is accepted only when its response is a
                        // CEP message; otherwise the loop moves on to the next later candidate.
                        var retMsg = GetQImessageResponse(QiMsgList, msgDSR, MsgDecodedEnum.PACKET_CODE);

                        if (retMsg?.msgCategory == MsgCategory.CEP)
                        {
                            retCP = msgDSR; break;

                        }
                        else
                        { continue; }

                    }
                    else { continue; }

                }

            }
            return retCP;

        }




        /// <summary>
        /// Returns the message that follows startmsg, in one of three modes. Without ignoreResponse
        /// it is simply the next list entry. With ignoreResponse it is the first following entry
        /// that is not in the CEP category. With ignoreResponse and a decoded field other than
        /// PACKET_CODE, that first non-CEP entry is returned only when its decoded value differs
        /// from startmsg's.
        /// </summary>
        public QIMsg GetImmediateQImsg(List<QIMsg> msgList, QIMsg startmsg, bool ignoreResponse = false,
            MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.PACKET_CODE)
        {
            QIMsg returnQImsg = null;
            // The position is found by iMsgInd. The loops below also require the entry at that
            // position to equal startmsg, and otherwise stop without a result.
            int startindex = msgList.FindIndex(x => x.iMsgInd == startmsg.iMsgInd);
            if (ignoreResponse && (msgDecodedEnum != MsgDecodedEnum.PACKET_CODE))
            {
                List<QIMsg> qIMsgs = msgList;
                QIMsgElement param = GetQIdecodedElement(startmsg.iMsgElements, msgDecodedEnum);
                // Both loops stop one short of the end because they read i + 1, so a startmsg in
                // the last position yields null. After the inner search, the next j is not
                // startmsg, and the outer loop ends there.
                for (int j = startindex; j < qIMsgs.Count - 1; j++)
                {
                    bool refmsgFound = false;
                    if (qIMsgs[j] == startmsg)
                    {
                        for (int i = j; i < qIMsgs.Count - 1; i++)
                        {

                            // Example: startmsg has value 4. A CEP entry and then an entry with
                            // value 6 return the 6 entry. An entry with value 4 instead ends the
                            // search with null, and two missing elements also count as equal.
                            QIMsgElement results = GetQIdecodedElement(qIMsgs[i + 1].iMsgElements, msgDecodedEnum);
                            if (qIMsgs[i + 1].msgCategory == MsgCategory.CEP)
                            {
                                continue;
                            }
                            else if (results?.DecodedVal == param?.DecodedVal && refmsgFound)
                            {
                                returnQImsg = qIMsgs[i + 1];
                                break;
                            }
                            else if (results?.DecodedVal != param?.DecodedVal)
                            {
                                returnQImsg = qIMsgs[i + 1];
                                break;
                            }
                            else
                            {
                                break;
                            }

                        }
                    }
                    else
                    {
                        break;
                    }
                }


            }
            else if (ignoreResponse)
            {
                // CEP-category entries directly after startmsg are skipped, and the first entry of
                // any other category is returned. An unbroken run of CEP entries to the end of the
                // list gives null.
                List<QIMsg> qIMsgs = msgList;
                for (int j = startindex; j < qIMsgs.Count - 1; j++)
                {
                    if (qIMsgs[j] == startmsg)
                    {
                        for (int i = j; i < qIMsgs.Count - 1; i++)
                        {
                            if (qIMsgs[i + 1].msgCategory == MsgCategory.CEP)
                            {
                                continue;
                            }
                            else
                            {
                                returnQImsg = qIMsgs[i + 1];
                                break;
                            }
                        }
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // Plain mode: the entry right after the first entry equal to startmsg. It returns
                // null when startmsg is last or is not found.
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i] == startmsg)
                    {
                        if (i + 1 < msgList.Count)
                        {
                            returnQImsg = msgList[i + 1];
                            break;
                        }
                    }
                }
            }
            return returnQImsg;
        }


        /// <summary>
        /// Collects the messages that fall strictly between StartMsg and StopMsg, compared by
        /// dStartTime or, when requested, by iMsgInd, and keeps list order. Both bounds are
        /// exclusive. A StartMsg at or after StopMsg gives an empty list.
        /// </summary>
        public List<QIMsg> GetQIMsgsbetweenTime(List<QIMsg> qIMsgs, QIMsg StartMsg, QIMsg StopMsg, bool isbasedOnMsgindex = false)
        {
            List<QIMsg> results = new List<QIMsg>();
            if (isbasedOnMsgindex)
            {
                for (int i = 0; i < qIMsgs.Count; i++)
                {
                    if (qIMsgs[i].iMsgInd > StartMsg.iMsgInd && qIMsgs[i].iMsgInd < StopMsg.iMsgInd)
                        results.Add(qIMsgs[i]);
                }
            }
            else
            {
                for (int i = 0; i < qIMsgs.Count; i++)
                {
                    if (qIMsgs[i].dStartTime > StartMsg.dStartTime && qIMsgs[i].dStartTime < StopMsg.dStartTime)
                        results.Add(qIMsgs[i]);
                }
            }

            return results;
        }

        /// <summary>
        /// Walks forward from Current_Msg and treats each entry as an anchor. For each anchor it
        /// finds the first non-CEP message after it, and stops at the first one of msgType whose
        /// decoded element equals value. It then writes a pass or fail result and a description to
        /// itest. With a non-empty response list, the match must also have a CEP response whose
        /// type is in that list. It returns null with no result written when no anchor produces a
        /// match.
        /// </summary>
        public QIMsg GetNextMsg(QITestResult itest, List<QIMsg> qIMsgs, QIMsg Current_Msg,
            MsgType msgType, MsgDecodedEnum msgDecodedEnum, double value,
            List<MsgType> response = null, bool Check_T_response = false)
        {


            QIMsg returnQImsg = null;
            // Supplies the t_Response_min and t_Response_max limits used for the optional timing
            // check.
            var t = new QIProtocolTimeParams();

            // The bound i + 1 < Count means the last entry is never an anchor, because every check
            // below reads the following entry.
            for (int i = 0; i + 1 < qIMsgs.Count; i++)
            {
                // The start is chosen by comparing iMsgInd values, not by list position, so
                // entries with a lower index are skipped even if they appear later in the list.
                if (qIMsgs[i].iMsgInd < Current_Msg.iMsgInd) continue;

                if ((qIMsgs.Count > i + 1))
                {
                    // When the next entry repeats this one's type and decoded value, this anchor
                    // is skipped, so a run of repeats is tested only from its last copy.
                    if (qIMsgs[i + 1].msgType == qIMsgs[i].msgType)
                    {
                        if (GetQIdecodedElement(qIMsgs[i + 1].iMsgElements, msgDecodedEnum)?.DecodedVal ==
                            GetQIdecodedElement(qIMsgs[i].iMsgElements, msgDecodedEnum)?.DecodedVal) continue;
                    } // Ignore message Dublicate Messages
                }

                QIMsg retMsg = GetImmediateQImsg(qIMsgs, qIMsgs[i], true);

                if (retMsg?.msgType == msgType)
                {
                    var resultelement = GetQIdecodedElement(retMsg.iMsgElements, msgDecodedEnum);
                    if (resultelement?.DecodedVal == value)
                    {
                        if (response?.Count >= 1)
                        {
                            QIMsg resp = GetQImessageResponse(qIMsgs, retMsg);
                            // A missing or non-CEP response does not fail the test; the loop just
                            // moves on to the next anchor.
                            if (resp?.msgCategory == MsgCategory.CEP)
                            {
                                // List.Find returns default(MsgType) when resp's type is not in
                                // the list, and the zero check below relies on that to tell listed
                                // types from unlisted ones.
                                var RealrespType = (response.Find(x => x == resp.msgType));

                                if (RealrespType != 0)
                                {
                                    if (Check_T_response)
                                    {
                                        // T_response is measured from the stop time of the anchor
                                        // to the start time of the entry right after it, which
                                        // need not be retMsg if CEP entries lie between them. It
                                        // passes when it falls inside the inclusive limits.
                                        double t_res = qIMsgs[i + 1].dStartTime - qIMsgs[i].dStopTime;
                                        if (t_res >= t.t_Response_min && t_res <= t.t_Response_max)
                                            itest.UpdateTestResult(TestResult.PASS);
                                        else
                                        {
                                            itest.UpdateTestResult(TestResult.FAIL);
                                        }
                                        itest.UpdateTestDesc($"Measured T_response is {StaticHelpers.FormatTime(t_res, Units.SECONDS)}");

                                    }
                                    returnQImsg = retMsg;
                                    itest.UpdateTestResult(TestResult.PASS);
                                    itest.UpdateTestDesc($"Response Observed for {returnQImsg.msgType.ToString()} at " +
                                        $"{StaticHelpers.FormatTime(returnQImsg.dStartTime, Units.SECONDS)} is {(RealrespType).ToString()}");
                                    break;
                                }
                                else
                                {
                                    // The expected response was not observed, so the test is
                                    // marked FAIL, and the matched message is still returned.
                                    returnQImsg = retMsg;
                                    itest.UpdateTestResult(TestResult.FAIL);
                                    itest.UpdateTestDesc($"Expected Response is not Observed for {returnQImsg.msgType.ToString()} at " +
                                        $"{StaticHelpers.FormatTime(returnQImsg.dStartTime, Units.SECONDS)}");
                                    break;
                                }
                            }

                        }
                        else
                        {
                            // Without a response list, the anchor that comes before the matching
                            // message is returned and described, not the match itself.
                            returnQImsg = qIMsgs[i];
                            itest.UpdateTestResult(TestResult.PASS);
                            itest.UpdateTestDesc($"{returnQImsg.msgType.ToString()} is observed at" +
                                $" {StaticHelpers.FormatTime(returnQImsg.dStartTime, Units.SECONDS)}");
                            break;

                        }

                    }

                }

            }

            return returnQImsg;


        }


        /// <summary>
        /// Walks backward from the entry just before the one whose iMsgInd equals istartind, and
        /// skips the first icount entries that match both msgCategory and msgType. For example,
        /// icount 1 returns the second-nearest earlier match.
        /// </summary>
        public QIMsg GetPrevQImessage(List<QIMsg> msgList, bool Istestermsg, MsgType msgType, MsgCategory msgCategory, int icount, int istartind)
        {


            QIMsg returnMsg = null;
            try
            {
                int ind = 0;

                int endpt = istartind - 1;

                // An unknown istartind gives -2, and a start entry at position 0 gives -1. Both
                // are raised to 0 below, so only position 0 is examined, and in the second case
                // that is the start entry itself.
                endpt = msgList.FindIndex(x => x.iMsgInd == istartind) - 1;

                if (endpt < 0)
                    endpt = 0;

                for (int i = endpt; i >= 0; i--)
                {
                    if (msgList[i].msgCategory == msgCategory)
                    {
                        if (msgList[i].msgType == msgType)
                        {

                            if (ind < icount)
                            {
                                // increasing the cout tilli requrired
                                ind++;

                            }
                            else
                            {
                                returnMsg = msgList[i];
                                break;
                            }


                        }
                    }
                }
            }
            catch (Exception e)
            {
                // An empty list reaches here through msgList[0], and a null list through
                // FindIndex. Both are logged, and null is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GetPrevQImessage() " + e);
            }
            return returnMsg;
        }

        /// <summary>As the search above, with the nearest earlier match (icount 0).</summary>
        public QIMsg GetPrevQImessage(List<QIMsg> msgList, bool Istestermsg, MsgType msgType, MsgCategory msgCategory, int istartind) => GetPrevQImessage(msgList, Istestermsg, msgType, msgCategory, 0, istartind);

        /// <summary>
        /// Returns the entry just before qIMsg. The loop does not stop at a match, so with repeated
        /// entries the entry before the last copy wins. When qIMsg sits at position 0, the loop
        /// stops and null is returned.
        /// </summary>
        public QIMsg GetPrevQImessage(List<QIMsg> msgList, QIMsg qIMsg)
        {
            QIMsg returnMsg = null;
            try
            {
                // With a null list the lifted comparison is false, so the loop does not run and
                // null is returned.
                for (int i = 0; i < msgList?.Count; i++)
                {
                    if (msgList[i] == qIMsg)
                    {
                        if (i - 1 < 0)
                            break;
                        returnMsg = msgList[i - 1];
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "GetPrevQImessage1() " + e);
            }
            return returnMsg;
        }


        /// <summary>
        /// Walks forward starting at the entry whose iMsgInd equals istartind, so that entry itself
        /// can match. It skips the first icount matches of msgCategory and msgType, and returns
        /// null when istartind is not found.
        /// </summary>
        public QIMsg GetNextQImessage(List<QIMsg> msgList, bool Istestermsg, MsgType msgType, MsgCategory msgCategory, int icount, int istartind)
        {


            QIMsg returnMsg = null;

            int ind = 0;

            int endpt = msgList.FindIndex(x => x.iMsgInd == istartind); // this current message
            if (endpt < 0)
                return returnMsg;


            for (int i = endpt; i < msgList.Count; i++)
            {
                if (msgList[i].msgCategory == msgCategory)
                {
                    if (msgList[i].msgType == msgType)
                    {
                        if (ind < icount)
                        {
                            // increasing the cout tilli requrired
                            ind++;
                        }
                        else
                        {
                            returnMsg = msgList[i];
                            break;
                        }
                    }
                }
            }
            return returnMsg;
        }

        /// <summary>
        /// Here istartind is a list position, not an iMsgInd. Working backward, each entry with
        /// EloadValue equal to previousLoad starts an inner backward search for the nearest earlier
        /// entry near retLoad. A tol above 0 widens that to plus or minus tol percent; for example,
        /// retLoad 500 with tol 10 accepts 450 to 550.
        /// </summary>
        public AssersionMsg GetPrevAssertionMessage(List<AssersionMsg> msgList, int istartind, double previousLoad, double retLoad, int tol = 0)
        {

            AssersionMsg returnMsg = null;
            int ind = 0;
            for (int i = istartind - 1; i >= 0; i--)
            {

                // The outer loop keeps going after a hit, so matches found lower in the list
                // replace earlier ones. For example, with loads 500, 200, 500, 200, previousLoad
                // 200 and retLoad 500, position 0 is returned, not position 2.
                if (msgList[i].EloadValue == previousLoad)
                {
                    // A previousLoad entry at position 0 has nothing before it, so the search
                    // ends.
                    if (i - 1 < 0)
                        break;

                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (tol == 0)
                        {
                            if (msgList[j].EloadValue == retLoad)
                            {
                                returnMsg = msgList[j];
                                break;
                            }
                        }
                        else
                        {
                            if (msgList[j].EloadValue >= retLoad - (retLoad * tol) / 100 && msgList[j].EloadValue <= retLoad + (retLoad * tol) / 100)
                            {
                                returnMsg = msgList[j];
                                break;
                            }
                        }

                    }

                }
            }


            return returnMsg;
        }
    }
}

/*
 * Checks captured packet traffic from a test run. It searches the message and phase lists held in
 * QIvalidationhelper objects, measures the time between packets, compares decoded fields with
 * expected values, and records outcomes on QITestResult objects and optional Measurement lists.
 * Search helpers such as phase walks, message matching, request–response pairing and sequence
 * matching feed the validators; for example, VerifyPTphase calls GetMaxPhaseMsgs and then
 * GetPreviousQIPhase, and FilterRP0ResponsePattern calls GetQImessageResponse. The only instance
 * state is the two lookup dictionaries built in the constructor; the other members work on their
 * arguments and on application-wide objects such as FWAppObj.FWHost and AppController. Most
 * failures are caught and logged, so callers get null, empty lists or partly filled results rather
 * than exceptions.
 */
using AppFrameWork;
using AppFrameWork.MOIConfiguration;
using ElteNor;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra
{
    public class QI_Helper
    {
        /// <summary>
        /// Public and replaceable: UpdateTransmitterData assigns a new dictionary to this field, so
        /// any reference a caller kept to the old instance stops reflecting the current table.
        /// </summary>
        public Dictionary<TransmitterType, TransmitterData> TrasnmitterLookupTable = null;
        /// <summary>
        /// Created empty by the constructor; the shown methods add no entries to it.
        /// </summary>
        public Dictionary<CoilType, int> Qfactorelookuptable = null;
        public QI_Helper()
        {
            TrasnmitterLookupTable = new Dictionary<TransmitterType, TransmitterData>();
            Qfactorelookuptable = new Dictionary<CoilType, int>();
            // The constructor builds the transmitter table at once, so a new QI_Helper can answer
            // lookups without any further call.
            UpdateTransmitterData();
        }

        /// <summary>
        /// Rebuilds the transmitter table from fixed literals, one TransmitterData of three numbers
        /// per TransmitterType key. A fresh dictionary is allocated first, so calling this again
        /// drops any entries a caller added or changed. Dictionary.Add throws on a duplicate key,
        /// so each key may appear only once in this list.
        /// </summary>
        public void UpdateTransmitterData()
        {
            TrasnmitterLookupTable = new Dictionary<TransmitterType, TransmitterData>();
            TrasnmitterLookupTable.Add(TransmitterType.TX05, new TransmitterData(172, 175, 178));
            TrasnmitterLookupTable.Add(TransmitterType.TX06, new TransmitterData(137, 140, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TX07, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TX08, new TransmitterData(127, -1, 133));
            TrasnmitterLookupTable.Add(TransmitterType.TX09, new TransmitterData(172, 175, 178));
            TrasnmitterLookupTable.Add(TransmitterType.TX10, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX11, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TX12, new TransmitterData(120, -1, 140));
            TrasnmitterLookupTable.Add(TransmitterType.TX13, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TX14, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX15, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX16, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TX17, new TransmitterData(160, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX18, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TX19, new TransmitterData(132, 142, 152));
            TrasnmitterLookupTable.Add(TransmitterType.TX20, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TX21, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX22, new TransmitterData(110, 111, 116));
            TrasnmitterLookupTable.Add(TransmitterType.TX23, new TransmitterData(102, -1, 143));
            TrasnmitterLookupTable.Add(TransmitterType.TX24, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX25, new TransmitterData(88, 98, 108));
            TrasnmitterLookupTable.Add(TransmitterType.TX26, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX27, new TransmitterData(115, 125, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TX28, new TransmitterData(103, 108, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TX29, new TransmitterData(140, 155, 170));
            TrasnmitterLookupTable.Add(TransmitterType.TX30, new TransmitterData(140, 155, 170));
            TrasnmitterLookupTable.Add(TransmitterType.TX31, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX32, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TX33, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX34, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TX35, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TX36, new TransmitterData(126.1, 130, 133.9));
            TrasnmitterLookupTable.Add(TransmitterType.TX37, new TransmitterData(120, 130, 140));
            TrasnmitterLookupTable.Add(TransmitterType.TX38, new TransmitterData(88, 98, 108));
            TrasnmitterLookupTable.Add(TransmitterType.TX39, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TX40, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX41, new TransmitterData(105, 110, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TX42, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX43, new TransmitterData(145, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TX44, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX45, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX46, new TransmitterData(110, 127.7, 145));
            TrasnmitterLookupTable.Add(TransmitterType.TX47, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TX48, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TX49, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TX50, new TransmitterData(105, 110, 113));
            TrasnmitterLookupTable.Add(TransmitterType.TX51, new TransmitterData(94, 96, 98));
            TrasnmitterLookupTable.Add(TransmitterType.TX52, new TransmitterData(125, 130, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TX53, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TX54, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TX55, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX56, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX57, new TransmitterData(135, 140, 145));
            TrasnmitterLookupTable.Add(TransmitterType.TX58, new TransmitterData(160, 170, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX59, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX60, new TransmitterData(126.1, 130, 133.9));
            TrasnmitterLookupTable.Add(TransmitterType.TX61, new TransmitterData(140, 145, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TX62, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX63, new TransmitterData(170, 175, 180));
            TrasnmitterLookupTable.Add(TransmitterType.TX64, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX65, new TransmitterData(155, 163, 171));
            TrasnmitterLookupTable.Add(TransmitterType.TX66, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX67, new TransmitterData(108, 111, 114));
            TrasnmitterLookupTable.Add(TransmitterType.TX68, new TransmitterData(108, 111, 115));
            TrasnmitterLookupTable.Add(TransmitterType.TX69, new TransmitterData(112, 120, 128));
            TrasnmitterLookupTable.Add(TransmitterType.TX70, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TX71, new TransmitterData(120, 128, 136));
            TrasnmitterLookupTable.Add(TransmitterType.TX72, new TransmitterData(145.5, 148.5, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TX73, new TransmitterData(145.5, 148.5, 150));
            TrasnmitterLookupTable.Add(TransmitterType.TX74, new TransmitterData(142.2, 145.2, 148.2));
            TrasnmitterLookupTable.Add(TransmitterType.TX75, new TransmitterData(136.1, 139.1, 142.1));
            TrasnmitterLookupTable.Add(TransmitterType.TX76, new TransmitterData(131.2, 134.2, 137.2));
            TrasnmitterLookupTable.Add(TransmitterType.TX77, new TransmitterData(129, 132, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TX78, new TransmitterData(123, 126, 129));
            TrasnmitterLookupTable.Add(TransmitterType.TX79, new TransmitterData(116.2, 119.2, 122.2));
            TrasnmitterLookupTable.Add(TransmitterType.TX80, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX81, new TransmitterData(116, 128, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX82, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TX83, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX84, new TransmitterData(118, 128, 138));
            TrasnmitterLookupTable.Add(TransmitterType.TX85, new TransmitterData(144, 146, 148));
            TrasnmitterLookupTable.Add(TransmitterType.TX86, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX87, new TransmitterData(122, 127, 132));
            TrasnmitterLookupTable.Add(TransmitterType.TX88, new TransmitterData(123, 128, 133));
            TrasnmitterLookupTable.Add(TransmitterType.TX89, new TransmitterData(125, 127.5, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX90, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX91, new TransmitterData(120, 125, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX92, new TransmitterData(120, 127.7, 135));
            TrasnmitterLookupTable.Add(TransmitterType.TX93, new TransmitterData(115, 127.5, 130));
            TrasnmitterLookupTable.Add(TransmitterType.TX99, new TransmitterData(110, 115, 120));
            TrasnmitterLookupTable.Add(TransmitterType.TX0, new TransmitterData(100, 150, 200));
        }

        /// <summary>
        /// Walks backward from the phase whose index field equals iIndex and returns the nearest
        /// phase of expectedPhase, including the starting phase itself. The walk stops at a
        /// Shutdown phase, so a match from an earlier power-up session is never returned. If no
        /// phase carries iIndex, FindIndex gives -1, the loop body never runs, and null comes back.
        /// </summary>
        public QIPhaseControl GetPreviousQIPhase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0)
        {
            QIPhaseControl prevqIPhase = null;
            try
            {
                // The lookup is by the phase's own index field, not by position in the list, so
                // the two may differ.
                var currIndex = qIPhases.FindIndex(x => x.index == iIndex);
                for (int i = currIndex; i >= 0; i--)
                {
                    var currAskPhase = qIPhases[i];

                    if (currAskPhase.PhaseType == expectedPhase)
                    {
                        prevqIPhase = currAskPhase;
                        break;
                    }

                    // The expected-type test runs before this one, so asking for
                    // Phase_Type.Shutdown still returns the Shutdown phase rather than stopping
                    // short of it.
                    if (currAskPhase.PhaseType == Phase_Type.Shutdown)
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GetPreviousQIPhase : {ex}");
            }
            return prevqIPhase;
        }

        /// <summary>
        /// Returns the phase whose index field is one greater than the current phase's index. It
        /// returns null when the phase list or the current phase is null, or when no phase has that
        /// index. Lookup errors are swallowed and also give null.
        /// </summary>
        public QIPhaseControl GetNextPhase(QIvalidationhelper CaptureData, QIPhaseControl currQiPhase)
        {
            QIPhaseControl nextQIPhase = null;

            var qIPhases = CaptureData.QIPhaseControl;

            if (qIPhases != null && currQiPhase != null)
            {
                try
                {
                    // Find matches on the index value, so a gap in the numbering (for example 3
                    // followed by 5) yields null even if more phases follow in the list.
                    nextQIPhase = qIPhases.Find(m => m.index == currQiPhase.index + 1);
                }
                catch (Exception ex) { }

            }
            return nextQIPhase;
        }

        /// <summary>
        /// Returns the first message of msgType in the half-open range [StInd, SpInd) of
        /// CaptureData.qIMsgs, or null. A value of -1 for either bound means the start or the end
        /// of the list. For example, StInd 3 and SpInd 5 inspect only positions 3 and 4.
        /// </summary>
        public QIMsg GetExpectedQIMessage(QIvalidationhelper CaptureData, MsgType msgType, int StInd = -1, int SpInd = -1)
        {
            if (StInd == -1)
                StInd = 0;

            if (SpInd == -1)
                SpInd = CaptureData.qIMsgs.Count;

            QIMsg rqQIMsg = null;

            // No bounds are clamped here; a stop index larger than the list count throws from the
            // indexer.
            for (int j = StInd; j < SpInd; j++)
            {
                var currQIMsg = CaptureData.qIMsgs[j];

                if (currQIMsg.msgType == msgType)
                {
                    rqQIMsg = currQIMsg;
                    break;

                }
            }

            return rqQIMsg;

        }
        /// <summary>
        /// Returns the first message of msgType, optionally also requiring its msgDecodedEnum
        /// element to decode to ExpectedValue. An ExpectedValue of -1 means "any value", so this
        /// overload cannot search for an element whose decoded value is exactly -1.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1)
        {

            QIMsg rqQIMsg = null;

            foreach (var item in qIMsgs)
            {
                if (item.msgType == msgType)
                {
                    if (ExpectedValue == -1)
                    {
                        rqQIMsg = item;
                        break;
                    }

                    var curqQIElem = GetQIdecodedElement(item.iMsgElements, msgDecodedEnum);

                    // A message without the requested element gives null here, and null never
                    // equals a double, so such messages are skipped rather than matched.
                    if (curqQIElem?.DecodedVal == ExpectedValue)
                    {
                        rqQIMsg = item;
                        break;
                    }

                }
            }

            return rqQIMsg;

        }
        /// <summary>
        /// Finds the Response-category message that answers qIMsg by scanning forward from it,
        /// skipping repeats of the same request. With the default PTRx_Message_ID_field mode, a
        /// repeat is a same-type message with the same element count and equal ParamValue in every
        /// element. In other modes, a repeat is a same-type message whose chosen element decodes to
        /// the same value as the original's. The first message that is not a repeat ends the
        /// search: it is returned if it is a Response, otherwise null. For example, [SRQ, identical
        /// SRQ, ACK(Response)] returns the ACK.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, QIMsg qIMsg, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.PTRx_Message_ID_field)
        {
            QIMsg rqQIMsg = null;

            var currentQIMsgElem = GetQIdecodedElement(qIMsg.iMsgElements, msgDecodedEnum);

            // Position is found by iMsgInd, so qIMsg must be present in qIMsgs for the scan to
            // start at the right place.
            var currIndex = qIMsgs.FindIndex(x => x.iMsgInd == qIMsg.iMsgInd);


            // The bound is Count - 1 because each step looks at the pair (i, i + 1); a request
            // that is last in the list has no response and yields null.
            for (int i = currIndex; i < qIMsgs.Count - 1; i++)
            {
                if (msgDecodedEnum == MsgDecodedEnum.PTRx_Message_ID_field)
                {
                    // A same-type neighbour whose element count or any ParamValue differs is a new
                    // request rather than a repeat, so the search ends with no response.
                    if (qIMsgs[i + 1].msgType == qIMsgs[i].msgType)
                    {
                        if (qIMsgs[i + 1].iMsgElements.Count == qIMsgs[i].iMsgElements.Count)
                        {
                            bool isParamDiff = false;
                            for (int j = 0; j < qIMsgs[i + 1].iMsgElements.Count; j++)
                            {
                                if (qIMsgs[i + 1].iMsgElements[j].ParamValue != qIMsgs[i].iMsgElements[j].ParamValue)
                                {
                                    isParamDiff = true;
                                    break;
                                }
                            }

                            // Identical repeats are skipped so the response that follows a burst
                            // of retransmissions is still paired with the first request.
                            if (!isParamDiff)
                                continue;

                        }

                        break;

                    }
                    if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                    {
                        rqQIMsg = qIMsgs[i + 1];
                        break;
                    }
                    break;
                }

                // In this mode, repeats are recognized only by the chosen element's decoded value,
                // so other fields may differ between the skipped messages.
                var qIMsgElem = GetQIdecodedElement(qIMsgs[i + 1].iMsgElements, msgDecodedEnum);

                if (qIMsgs[i + 1].msgType == qIMsgs[i].msgType && currentQIMsgElem?.DecodedVal == qIMsgElem?.DecodedVal)
                {
                    continue;
                }

                if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                {
                    rqQIMsg = qIMsgs[i + 1];
                    break;
                }
                break;

            }

            return rqQIMsg;

        }
        /// <summary>
        /// Picks the message set for one phase type, in one of two ways. With
        /// getAllPktsTillShutdown false, it returns the existing phase of that type holding the
        /// most messages; when type is not Default, only phases containing a message of that type
        /// count. With true, it builds a new QIPhaseControl that merges the messages of a matching
        /// phase and of every phase after it, up to and including the next Shutdown phase. The type
        /// argument has no effect in that second mode.
        /// </summary>
        public QIPhaseControl GetMaxPhaseMsgs(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, MsgType type = MsgType.Default, bool getAllPktsTillShutdown = true)
        {
            QIPhaseControl maxpktList = null;
            try
            {


                if (!getAllPktsTillShutdown)
                {
                    var filteredqIPhases = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == phase_Type);

                    foreach (var qIPhase in filteredqIPhases)
                    {
                        if (type != MsgType.Default)
                        {
                            if (qIPhase.qIMsgs.Find(x => x.msgType == type) != null)
                            {
                                if (maxpktList == null)
                                    maxpktList = qIPhase;
                                // The comparison is strict, so when two phases tie on message
                                // count the earlier one is kept.
                                if (qIPhase.qIMsgs.Count > maxpktList.qIMsgs.Count)
                                    maxpktList = qIPhase;

                            }

                        }
                        else
                        {
                            if (maxpktList == null)
                                maxpktList = qIPhase;
                            if (qIPhase.qIMsgs.Count > maxpktList.qIMsgs.Count)
                                maxpktList = qIPhase;
                        }




                    }
                }
                else
                {
                    // The flag means accumulation has started at a matching phase; it stays set
                    // until a Shutdown phase ends the merge.
                    bool isPackethaveSelf = false;
                    List<QIMsg> filteredQIMsgs = null;

                    foreach (var item in qIvalidationhelper.QIPhaseControl)
                    {
                        filteredQIMsgs = new List<QIMsg>();
                        // The Shutdown phase's own messages are appended before stopping, so the
                        // merged set ends with the shutdown traffic.
                        if (isPackethaveSelf && item.PhaseType == Phase_Type.Shutdown)
                        {
                            maxpktList.qIMsgs.AddRange(item.qIMsgs);
                            isPackethaveSelf = false;
                            break;
                        }
                        // Each further matching phase replaces the merged object and restarts
                        // collection, so the result begins at the last matching phase seen before
                        // the first qualifying Shutdown. If no Shutdown follows, collection runs
                        // to the end of the list.
                        if (item.PhaseType == phase_Type)
                        {
                            maxpktList = new QIPhaseControl();
                            maxpktList.PhaseType = phase_Type;
                            maxpktList.index = item.index;
                            isPackethaveSelf = true;
                        }

                        if (isPackethaveSelf)
                            filteredQIMsgs.AddRange(item.qIMsgs);

                        if (filteredQIMsgs.Count > 0)
                            maxpktList.qIMsgs.AddRange(filteredQIMsgs);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GetMaxPhaseMsgs :: {ex}");
            }
            finally
            {
                // Runs whether or not an exception occurred, and logs the GlobalPktIndex of the
                // first and last merged message only when the result holds any messages.
                if (maxpktList?.qIMsgs.Count > 0)
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"GetMaxPhaseMsgs :: Start ind: {maxpktList?.qIMsgs?.First().GlobalPktIndex}, Stop ind:{maxpktList?.qIMsgs?.Last().GlobalPktIndex}");
            }
            return maxpktList;
        }

        /// <summary>
        /// Looks for Qimsgtype as a run of consecutive messages in the given order and returns the
        /// matched run, or an empty list. iOccur counts complete matches to skip, so 0 returns the
        /// first match and 1 the second. missingmsgTypes receives the pattern types still unmatched
        /// in the last window examined. The input list is copied first, so the caller's list is not
        /// modified.
        /// </summary>
        public List<QIMsg> GetQImsgSequencefromList(List<QIMsg> qIMsgslist, List<MsgType> Qimsgtype, out List<MsgType> missingmsgTypes, int iOccur = 0, bool ignoreResponse = false)
        {
            List<QIMsg> QimsgList = new List<QIMsg>();
            missingmsgTypes = new List<MsgType>();
            List<QIMsg> resQIMsgsList = new List<QIMsg>();
            List<QIMsg> filteredqIMsgsList = new List<QIMsg>();
            try
            {
                filteredqIMsgsList.AddRange(qIMsgslist);
                if (Qimsgtype.Count > 0)
                {

                    // Despite the flag's name, this removes Request-category messages and keeps
                    // the rest, so matching then runs on responses and other categories only.
                    if (ignoreResponse)
                        filteredqIMsgsList.RemoveAll(x => x.msgCategory == MsgCategory.Request);

                    int iOccurcnt = 0;
                    for (int i = 0; i < filteredqIMsgsList.Count;)
                    {
                        missingmsgTypes.AddRange(Qimsgtype);
                        // The search for the pattern's first type starts at i; when no further
                        // occurrence exists, the loop ends, with missingmsgTypes still holding the
                        // whole pattern from the AddRange just above.
                        int aux = filteredqIMsgsList.FindIndex(i, x => x.msgType == Qimsgtype[0]);
                        if (aux < 0)
                            break;
                        if (filteredqIMsgsList.Count >= Qimsgtype.Count)
                        {
                            int TypeCnt = Qimsgtype.Count;

                            // A full-length window is available from aux; otherwise the
                            // tail-of-list branch below handles a truncated run.
                            if (filteredqIMsgsList.Count >= aux + Qimsgtype.Count)
                            {
                                QimsgList = filteredqIMsgsList.GetRange(aux, Qimsgtype.Count);
                                for (int j = 0; j < Qimsgtype.Count; j++)
                                {
                                    if (QimsgList[j].msgType == Qimsgtype[j])
                                    {
                                        // List.Remove drops only the first equal entry, so a
                                        // pattern that repeats a type needs one matching message
                                        // per occurrence.
                                        missingmsgTypes.Remove(Qimsgtype[j]);
                                    }
                                }

                                if (missingmsgTypes.Count == 0)
                                {
                                    i = aux + Qimsgtype.Count;
                                    // A complete match is skipped while fewer than iOccur matches
                                    // have been passed; the search then resumes just after the
                                    // skipped run.
                                    if (iOccurcnt < iOccur)
                                    {
                                        iOccurcnt++;
                                        missingmsgTypes.Clear();
                                        continue;
                                    }
                                    else
                                    {
                                        resQIMsgsList.AddRange(QimsgList);
                                        break;
                                    }
                                }
                                else
                                {
                                    // On a mismatch, the search start moves on by one from i, not
                                    // from aux, so the same aux can be found again until i passes
                                    // it.
                                    i++;
                                }
                            }
                            else
                            {
                                // When the list ends inside the pattern, the remaining tail is
                                // compared with the pattern's leading types. For example, pattern
                                // [A, B, C] over [X, A, B] takes tail [A, B]; both match, so [A,
                                // B] is returned and missingmsgTypes holds [C].
                                QimsgList = filteredqIMsgsList.GetRange(aux, filteredqIMsgsList.Count - aux);
                                bool isSeqBreak = true;
                                for (int j = 0; j < QimsgList.Count; j++)
                                {
                                    if (QimsgList[j].msgType == Qimsgtype[j])
                                    {
                                        missingmsgTypes.Remove(Qimsgtype[j]);
                                    }
                                    else
                                        isSeqBreak = false;
                                }

                                if (isSeqBreak)
                                {
                                    resQIMsgsList.AddRange(QimsgList);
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

                        missingmsgTypes.Clear();
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, $"QIHelper-> GetQImsgSequencefromList(){ex}");

            }
            return resQIMsgsList;
        }

        /// <summary>
        /// Appends msgDesc when it is non-empty and maps the result to the message's packet index
        /// and start and stop times. A null msg still lets the description be added.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, QIMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            if (msg != null)
                ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
        }

        /// <summary>
        /// Same behaviour as the QIMsg overload, for an assertion message.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, AssersionMsg msg, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            if (msg != null)
                ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
        }

        /// <summary>
        /// Maps the result to a time span only, without a packet index.
        /// </summary>
        public void UpdateTestResultswithTimeMapping(QITestResult testRes, double dstartTime, double dstopTime, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            ModuleHelperTPT.Map_TestResult_Timing(testRes, dstartTime, dstopTime);
        }
        /// <summary>
        /// Maps the result to an explicit packet index and time span, for callers that work out the
        /// bounds themselves, such as an interval between two packets.
        /// </summary>
        public void UpdateTestResultswithMapping(QITestResult testRes, int index, double dstartTime, double dstopTime, string msgDesc = "")
        {
            if (msgDesc != "")
                testRes.UpdateTestDesc(msgDesc);
            ModuleHelperTPT.Map_TestResult_Index_Timing(testRes, index, dstartTime, dstopTime);
        }

        /// <summary>
        /// Linear search for the first element of the given decoded kind; returns null when none
        /// exists. A null list throws here, and the exception is not caught.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, MsgDecodedEnum msgDecodedEnum)
        {
            QIMsgElement rqQIMsgElement = null;

            for (int i = 0; i < qIMsgElements.Count; i++)
            {
                if (qIMsgElements[i].msgDecoded == msgDecodedEnum)
                {
                    rqQIMsgElement = qIMsgElements[i];
                    break;
                }
            }
            return rqQIMsgElement;
        }
        /// <summary>
        /// Matches on decoded kind, byte index and bit order index together, so two elements of the
        /// same kind at different positions in a packet stay distinct. Exceptions, such as a null
        /// expected element, are logged and give null.
        /// </summary>
        public QIMsgElement GetQIdecodedElement(List<QIMsgElement> qIMsgElements, QIMsgElement expectedQIMsgEle)
        {
            QIMsgElement rqQIMsgElement = null;

            try
            {
                for (int i = 0; i < qIMsgElements.Count; i++)
                {
                    if (qIMsgElements[i].msgDecoded == expectedQIMsgEle.msgDecoded && qIMsgElements[i].ByteIndex == expectedQIMsgEle.ByteIndex && qIMsgElements[i].bitOrderIndex == expectedQIMsgEle.bitOrderIndex)
                    {
                        rqQIMsgElement = qIMsgElements[i];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"QIHelper-> GetQIdecodedElement(){ex}");

            }
            return rqQIMsgElement;
        }

        /// <summary>
        /// Checks an identification packet field by field: each check runs only when its expected
        /// argument is enabled (non-negative for the X, minor and major fields, non-zero for the
        /// PRMC code). A null packet marks the result RERUN instead. The integer return value is
        /// not changed by any branch. Results and descriptions go onto tempTest, and the test is
        /// mapped to the packet's index and timing first.
        /// </summary>
        public int VerifyIdentificationPacket(QITestResult tempTest, QIMsg qIMsg, int Extfield = -1, int MinorVersionField = -1,
            int MajorVersionField = -1, uint uiPRMCcode = 0, bool fromSdf = false, List<Measurement> measurementObj = null)
        {
            int retVal = -1;
            if (qIMsg != null)
            {
                CommonHelper.Map_TestResult_Index_Timing(tempTest, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                // A missing element counts as a failure, the same as a mismatched value.
                if (Extfield >= 0)
                {
                    QIMsgElement currQIMsgElem = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.X_field);
                    if ((currQIMsgElem != null) && (currQIMsgElem.ParamValue == Extfield))
                        tempTest.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest.UpdateTestResult(TestResult.FAIL);

                    // A missing field leaves the received value blank in the description; the
                    // same applies to the other field checks.
                    tempTest.UpdateTestDesc("TPT received Extension field as " + currQIMsgElem?.ParamValue + ", expected : " + Extfield);
                }
                if (MinorVersionField >= 0)
                {

                    QIMsgElement currQIMsgElem = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Minor_Version_Number_3_field);
                    if ((currQIMsgElem != null) && (currQIMsgElem.ParamValue == MinorVersionField))
                        tempTest.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest.UpdateTestResult(TestResult.FAIL);

                    tempTest.UpdateTestDesc("TPT received Minor version field as " + currQIMsgElem?.ParamValue + ", expected : " + MinorVersionField);


                }
                if (MajorVersionField >= 0)
                {
                    QIMsgElement currQIMsgElem = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Major_Version_Number_3_field);
                    if ((currQIMsgElem != null) && (currQIMsgElem.ParamValue == MajorVersionField))
                        tempTest.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest.UpdateTestResult(TestResult.FAIL);

                    tempTest.UpdateTestDesc("TPT received Major version field as " + currQIMsgElem?.ParamValue + ", expected : " + MajorVersionField);


                }
                // The PRMC comparison uses a lifted nullable comparison, so a missing element
                // compares false and the check fails.
                if (uiPRMCcode != 0)
                {
                    QIMsgElement currQIMsgElem = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PRMC_Code);
                    if ((currQIMsgElem?.ParamValue) == uiPRMCcode)
                        tempTest.UpdateTestResult(TestResult.PASS);
                    else
                        tempTest.UpdateTestResult(TestResult.FAIL);

                    // Codes above 255 are formatted through a 16-bit conversion, which throws
                    // OverflowException for values beyond 65535.
                    string strVal = uiPRMCcode.ToString("X").ToUpper();
                    if (uiPRMCcode > 255)
                        strVal = Convert.ToUInt16(uiPRMCcode).ToString("X").ToUpper();
                    string temp = "expected";
                    if (fromSdf)
                    {
                        temp = "PRMC in SDF ";
                    }
                    // Small values get a literal "00" prefix so both forms print four hex digits
                    // where the value fits in a byte. For example, 0x3A prints as 0x003A, and
                    // 0x1234 prints as 0x1234.
                    if (currQIMsgElem?.ParamValue > 255)
                        tempTest.UpdateTestDesc("TPT received PRMC field as 0x" + Convert.ToUInt16(currQIMsgElem.ParamValue).ToString("X").ToUpper() + ", " + temp + " : 0x" + strVal);
                    else
                        tempTest.UpdateTestDesc("TPT received PRMC field as 0x00" + currQIMsgElem?.ParamValue.ToString("X").ToUpper() + ", " + temp + " : 0x00" + strVal);

                    // When the expected code comes from the self-declaration form, an extra line
                    // states the outcome in those terms, based on the result just set.
                    if (fromSdf)
                    {
                        if (tempTest.TestResult == TestResult.PASS)
                            tempTest.UpdateTestDesc("PRMC is set to the value in the Self-Declaration Form");
                        else
                            tempTest.UpdateTestDesc("PRMC is not set to the value in the Self-Declaration Form");
                    }
                    // The measurement records the raw PRMC value and is added only when the
                    // element was present and a measurement list was supplied.
                    if(currQIMsgElem!=null)
                    measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Version_Number, qIMsg.dStartTime,
                            currQIMsgElem.ParamValue, Measurement_Unit.Number, Measurement_Unit_Prefix.None));
                }
            }
            else
            {
                tempTest.UpdateTestResult(TestResult.RERUN);
                tempTest.UpdateTestDesc("TPT failed to receive identification packet, verify setup and rerun.");
            }

            return retVal;
        }

        /// <summary>
        /// Collects one ETPV assertion per Received_Power_Packet in the phase. Only assertions that
        /// start between the phase's first message start and last message stop are considered. The
        /// phase must hold at least one message, since First and Last throw on an empty list. One
        /// ETPV can appear several times in the result when it precedes several power packets.
        /// </summary>
        public List<AssersionMsg> getETPVFromPhase(QIvalidationhelper QiPktData, QIPhaseControl ptPhase)
        {
            List<AssersionMsg> lstETPV = new List<AssersionMsg>();
            List<AssersionMsg> lstETPV_ALL = QiPktData.FWassersionMsgs.FindAll(x=>x.dStartTime>=ptPhase.qIMsgs.First().dStartTime && x.dStartTime <= ptPhase.qIMsgs.Last().dStopTime);
            AssersionMsg matchingETPV = null;

            if (lstETPV_ALL.Count > 0)
            {
                foreach (QIMsg item in ptPhase.qIMsgs)
                {
                    if (item.msgType == MsgType.Received_Power_Packet)
                    {
                            // For each received power packet, the last ETPV that starts before it
                            // within the phase window is taken; an RP with no such ETPV is
                            // skipped.
                            matchingETPV = lstETPV_ALL.FindAll(x => x.dStartTime < item.dStartTime)?.LastOrDefault();

                            if (matchingETPV != null)
                            {
                                lstETPV.Add(matchingETPV);
                            }
                            else
                            { }
                    }
                }

            }
          return lstETPV;

        }

        /// <summary>
        /// Splits a message list into renegotiation sequences. A sequence opens at a
        /// PT_Capability_Packet that is directly followed by a Response, and it includes that
        /// capability packet. It closes either at a Control_Error, which is left out of the
        /// sequence, or at a Specific_Request whose description contains "End Negotiation", which
        /// is kept together with a directly following Response. Received power (RP) and SDF packets
        /// are left out of every sequence.
        /// </summary>
        public List<List<QIMsg>> GetRenegotiateSequence(List<QIMsg> QimsgList)
        {
            List<List<QIMsg>> resumeList = new List<List<QIMsg>>();
            List<QIMsg> sequenceList = new List<QIMsg>();
            bool isSRQpktFound = false;
            try
            {
                for (int i = 0; i < QimsgList.Count; i++)
                {
                    if (QimsgList[i].msgType == MsgType.PT_Capability_Packet)
                    {
                        if (i + 1 < QimsgList.Count)
                        {
                            if (QimsgList[i + 1].msgCategory == MsgCategory.Response)
                            {
                                isSRQpktFound = true;

                            }
                        }
                    }

                    if (isSRQpktFound)
                    {
                        // This check runs before the add below, so the Control_Error that closes a
                        // sequence is not added to it.
                        if (QimsgList[i].msgType == MsgType.Control_Error)
                        {
                            resumeList.Add(sequenceList);
                            isSRQpktFound = false;
                            sequenceList = new List<QIMsg>();
                        }
                    }

                    if (isSRQpktFound)
                    {
                        if (QimsgList[i].msgType != MsgType.Received_Power_Packet_RP && QimsgList[i].msgType != MsgType.SDF_Packet)
                            sequenceList.Add(QimsgList[i]);

                    }
                    // A null MsgDesc on a Specific_Request would throw here; the exception is
                    // swallowed and the sequences collected so far are returned.
                    if (isSRQpktFound && (QimsgList[i].msgType == MsgType.Specific_Request && QimsgList[i].MsgDesc.Contains("End Negotiation")))
                    {
                        if (i + 1 < QimsgList.Count)
                        {
                            if (QimsgList[i + 1].msgCategory == MsgCategory.Response)
                            {
                                sequenceList.Add(QimsgList[i + 1]);

                            }
                        }
                        // The sequence is stored even when no Response follows the end request.
                        resumeList.Add(sequenceList);
                        sequenceList = new List<QIMsg>();
                        isSRQpktFound = false;
                    }

                }

            }
            catch (Exception) { }

            return resumeList;

        }

        /// <summary>
        /// Returns the message directly after each PT_Capability_Packet, once messages whose types
        /// are listed in CommonHelper.allPropMsgTypes have been removed. isNEGOPacketFound is true
        /// whenever any capability packet is found, even if it is the last message and so
        /// contributes nothing to the list.
        /// </summary>
        public List<QIMsg> GetDataPacketNextToNEGO(List<QIMsg> askList, out bool isNEGOPacketFound)
        {
            List<QIMsg> dataPktList = new List<QIMsg>();
            isNEGOPacketFound = false;
            // Filtering happens before the scan, so "next message" means the next one that remains
            // after filtering, not the next one in askList.
            List<QIMsg> filteredList = askList.FindAll(v => !CommonHelper.allPropMsgTypes.Contains(v.msgType));

            try
            {
                for (int i = 0; i < filteredList.Count; i++)
                {
                    if (filteredList[i].msgType == MsgType.PT_Capability_Packet)
                    {
                        isNEGOPacketFound = true;

                        if (i + 1 < filteredList.Count)
                        {
                            dataPktList.Add(filteredList[i + 1]);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return dataPktList;



        }



        /// <summary>
        /// Pulls three channels out of the host's DMA3 chunk list for the window [startTime,
        /// stopTime] and also writes each channel to a CSV file. Each returned list is the
        /// concatenation, in chunk order, of the decoded samples from the matching chunks.
        /// </summary>
        public (List<double> vctx, List<double> coilmag,List<double> coilphase) ExtractDataFromDma3(double startTime, double stopTime)
        {
            List<double> vcrsExtracted = new List<double>();
            List<double> coilMagnExtracted = new List<double>();
            List<double> coilPhaseExtracted = new List<double>();
            List<RTDataChunk> tempChunk = new List<RTDataChunk>();
            // Copies the chunk references into a local list, so the scan runs over the collection
            // as it was at this moment.
            tempChunk.AddRange(FWAppObj.FWHost.RTDataManager.RTDataChunk_MPP_TPT_DMA3);
            try
            {
                for (int i = 0; i < tempChunk.Count; i++)
                {
                    if (stopTime < tempChunk[i].TimeStamp)
                    {
                        break;
                    }
                    // A chunk is taken only when its timestamp is at or after startTime and at or
                    // before stopTime; chunks after stopTime end the scan because the list is read
                    // in time order.
                    if (startTime <= tempChunk[i].TimeStamp)
                    {
                        // The keys are tested in the order 6, 15, 16 with else-if, so a chunk
                        // holding more than one of them contributes only to the first matching
                        // list.
                        if (tempChunk[i].ChannelInfo.ContainsKey(6))
                        {
                            vcrsExtracted.AddRange(tempChunk[i].ChannelInfo[6].DecodeData);
                        }
                        else if (tempChunk[i].ChannelInfo.ContainsKey(15))
                        {
                            coilMagnExtracted.AddRange(tempChunk[i].ChannelInfo[15].DecodeData);
                        }
                        else if (tempChunk[i].ChannelInfo.ContainsKey(16))
                        {
                            coilPhaseExtracted.AddRange(tempChunk[i].ChannelInfo[16].DecodeData);
                        }
                        else
                        {
                        }

                    }
                }


                // The flag is set to true just above, so the three CSV files under
                // AppDataFolder\LogFiles are rewritten on every call, one sample per line,
                // replacing the previous contents. An error while writing, such as a missing
                // folder, is logged, and the lists collected so far are still returned.
                bool isdebuwriteData = true;

                if (isdebuwriteData)
                {

                    using (StreamWriter outputFile = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"\LogFiles\" + "VCTX.csv"))
                    {
                        for (int i = 0; i < vcrsExtracted.Count; i++)
                        {
                            outputFile.WriteLine(vcrsExtracted[i]);
                        }
                    }

                    using (StreamWriter outputFile = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"\LogFiles\" + "CoilMagnitude.csv"))
                    {
                        for (int i = 0; i < coilMagnExtracted.Count; i++)
                        {
                            outputFile.WriteLine(coilMagnExtracted[i]);
                        }
                    }

                    using (StreamWriter outputFile = new StreamWriter(FWAppObj.FWHost.AppDataFolder + @"\LogFiles\" + "CoilPhase.csv"))
                    {
                        for (int i = 0; i < coilPhaseExtracted.Count; i++)
                        {
                            outputFile.WriteLine(coilPhaseExtracted[i]);
                        }
                    }


                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);

            }

            return (vcrsExtracted, coilMagnExtracted, coilPhaseExtracted);
        }

        /// <summary>
        /// Decides whether execution may go ahead at the current coil position. It returns true
        /// when the optimum-coil feature is off. When the feature is on and stored optimum
        /// positions exist, a given testcase must have its coil type and position among them, while
        /// a null testcase is accepted. It returns false when no optimum positions are stored or
        /// when an exception occurs.
        /// </summary>
        public bool ValidateOptimumCoilCheckForExecution(QITestResult testcase=null, string currentCoilPos="")
        {
            var isOptimum = false;
            try
            {
                if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                {
                    var isMPPCheckForCertification = StaticHelpers.VerifyMPPCertification(QIHelper._dutProfileTPT, QIHelper.QIAppmodeTPT, DutProfile.MP_MPPTx, QIAppMode.MP3_MPPTx_QiExtProt, CoilType.MP1, CoilType.MP1);

                    // Under the MPP certification profile, only the Z1 and Z2 axis positions need
                    // a stored optimum position; any other position passes directly.
                    if (isMPPCheckForCertification)
                    {
                        // Positions are compared with Trim applied to the caller's string against
                        // the enum descriptions, so surrounding whitespace does not prevent a
                        // match.
                        if (currentCoilPos.Trim() == CoilPositionField.Z1_Axis.GetEnumDescription() || currentCoilPos.Trim() == CoilPositionField.Z2_Axis.GetEnumDescription())
                        {
                            if (AppController.CoilOptimumPosition.Count > 0 && testcase!=null)
                                isOptimum = AppController.CoilOptimumPosition.CheckCoilOptimumPositionExists(testcase.TestCoilType, currentCoilPos);
                            else if (AppController.CoilOptimumPosition.Count > 0 && testcase==null)
                                isOptimum = true;
                        }
                        else
                            isOptimum = true;
                    }
                    else
                    {
                        // Outside the MPP certification profile, every position goes through the
                        // stored-position check.
                        if (AppController.CoilOptimumPosition.Count > 0 && testcase != null)
                            isOptimum = AppController.CoilOptimumPosition.CheckCoilOptimumPositionExists(testcase.TestCoilType, currentCoilPos);
                        else if (AppController.CoilOptimumPosition.Count > 0 && testcase == null)
                            isOptimum = true;
                    }

                }
                else
                    isOptimum = true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, StaticHelpers.GetCurrentClassMethodName(ex));
            }

            return isOptimum;



        }

        /// <summary>
        /// Checks the strongest logged signal-strength value against the current test case's
        /// optimum coil position value. Outcomes are added as QITestResult entries to
        /// testcase.TestResultObject: Info when the feature is off, FAIL when outside ±5%, RERUN
        /// when no signal-strength packet exists. Nothing is added when the test enum does not call
        /// for the check, when no OCP entry is current, or when the value is in range.
        /// </summary>
        public bool ValidateSSCheck(TestCaseDetails testcase, List<QIvalidationhelper> qIvalidationhelpers)
        {

            bool isSS = false;
            try
            {
                var testenum = testcase.TestCaseEnum;
                var currentCoilPos = string.Empty;
                if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPT)
                    currentCoilPos = CommonHelper.GetPositionInfo_MPP(CommonHelper.PresentExecuTestEnum);
                else
                    currentCoilPos = EnumHelper.GetCoilPositionFromEnum(testenum);

                var isSSCheckNeeded = EnumHelper.GetSSCheckfromEnum(testenum);
                double SSVal = -1;
                string msg = "";
                QITestResult itest = new QITestResult("", 0);
                if (!AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                {
                    msg = $"Note : Optimum coil positioning check was not enabled";
                    itest = new QITestResult(msg);
                    itest.UpdateTestResult(TestResult.Info);
                    testcase.TestResultObject.AddTest(itest);

                }
                else
                {
                    if (isSSCheckNeeded)
                    {
                        if (AppController.currentTestcaseOCP != null)
                        {
                            if (qIvalidationhelpers.Count > 0)
                            {
                                // Only the first validation helper's messages are searched.
                                var packets = qIvalidationhelpers[0].qIMsgs.FindAll(x => x.msgType == MsgType.Signal_Strength);
                                if (packets.Count > 0)
                                {
                                    foreach (var item in packets)
                                    {
                                        // The largest value wins, and it is truncated to an
                                        // integer before comparison; an element missing from a
                                        // packet throws and is caught by the outer handler.
                                        var val = item.iMsgElements.GetMsgElement(MsgDecodedEnum.Signal_Strength).DecodedVal;
                                        if (val > SSVal)
                                            SSVal = (int)val;
                                    }
                                }

                                if (SSVal != -1)
                                {
                                    // The window is ±5% of the OCP value. For example, a value of
                                    // 100 accepts signal strengths from 95 to 105, and 94 or 106
                                    // fails.
                                    if (SSVal < (AppController.currentTestcaseOCP.value - (AppController.currentTestcaseOCP.value * 0.05)) || SSVal > (AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.05)))
                                    {

                                        if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
                                        {
                                            msg = string.Format($"SS Value is not within 5% of SSVMAX({AppController.currentTestcaseOCP.value})");
                                            itest = new QITestResult(msg);
                                            itest.UpdateTestResult(TestResult.FAIL);
                                            testcase.TestResultObject.AddTest(itest);
                                        }
                                        else
                                        {
                                            msg = string.Format($"Note : SS Value is not within 5% of SSVMAX({AppController.currentTestcaseOCP.value})");
                                            itest = new QITestResult(msg);
                                            itest.UpdateTestResult(TestResult.Info);
                                            testcase.TestResultObject.AddTest(itest);
                                        }
                                    }
                                }
                                else
                                {
                                    // SSVal still holds its -1 starting value, meaning no
                                    // signal-strength packet was logged or none decoded above -1.
                                    msg = $"PRx unable to send Signal strength packet";
                                    itest = new QITestResult(msg);
                                    itest.UpdateTestResult(TestResult.RERUN);
                                    testcase.TestResultObject.AddTest(itest);

                                }
                            }


                        }
                    }

                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }

            return isSS;



        }

        /// <summary>
        /// Returns the first message whose type is in Constants_TPT.PTphasePkts, taken as proof
        /// that power transfer began, or null. On success, itest1 passes and is mapped to that
        /// message. On absence, UpdateFailStatus chooses between FAIL and RERUN.
        /// </summary>
        public QIMsg VerifyPRxPTPhase(QIvalidationhelper QiPktData, QITestResult itest1, bool UpdateFailStatus = false)
        {
            bool retVal = false;
            QIMsg ack_Response = null;
            try
            {
                ack_Response = QiPktData.qIMsgs.Find(x => Constants_TPT.PTphasePkts.Contains(x.msgType));
                if (ack_Response != null)
                {
                    retVal = true;
                    itest1.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest1, ack_Response, "PRx entered power transfer phase at " + StaticHelpers.FormatTime(ack_Response.dStartTime, Units.SECONDS));
                }
                else
                {
                    if (UpdateFailStatus)
                        itest1.UpdateTestResult(TestResult.FAIL);
                    else
                        itest1.UpdateTestResult(TestResult.RERUN);

                    itest1.UpdateTestDesc("PRx failed to entered power transfer phase");
                }



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex);
            }
            return ack_Response;
        }

        /// <summary>
        /// Appends each sub-result to the main result in list order.
        /// </summary>
        public void UpdateMainTestRes(QITestResult mainTestRes, List<QITestResult> lstTestRes)
        {

            foreach (var item in lstTestRes)
            {
                mainTestRes.AddTest(item);
            }
        }

        /// <summary>
        /// Bitwise CRC-16 over data, most significant bit first, with the given polynomial and
        /// start value. An empty array returns the start value unchanged. For a first byte of 0x80
        /// with the defaults: crc becomes 0x1D0F ^ 0x8000 = 0x9D0F; the top bit is set, so the
        /// first bit step gives (0x9D0F &lt;&lt; 1) truncated to 0x3A1E, then ^ 0x1021 = 0x2A3F.
        /// </summary>
        public ushort ComputeChecksum(byte[] data, ushort polynomial = 0x1021, ushort initialValue = 0x1D0F)
        {
            ushort crc = initialValue;
            foreach (var b in data)
            {
                // Each byte enters the top eight bits of the register, so the eight shifts below
                // push it out through bit 15.
                crc ^= (ushort)(b << 8);
                for (int i = 0; i < 8; i++)
                {
                    // When bit 15 is set, the bit shifted out is cancelled by XOR with the
                    // polynomial; the ushort cast drops the carry beyond 16 bits.
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (ushort)((crc << 1) ^ polynomial);
                    }
                    else
                    {
                        crc <<= 1;
                    }
                }
            }
            return crc;
        }

        /// <summary>
        /// Collects the transmitter's Power_Control_Hold_off replies to RP packets in mode 0; these
        /// replies form the ATN response pattern. An RP/0 packet without a paired response (see
        /// GetQImessageResponse) is skipped. If no hold-off reply is found, itest is marked RERUN
        /// and an empty list is returned.
        /// </summary>
        public List<QIMsg> FilterRP0ResponsePattern(List<QIMsg> messages, QITestResult itest)
        {

            List<QIMsg> respMessages = new List<QIMsg>();

            // The mode test uses a nullable comparison, so RP packets lacking the mode element are
            // excluded rather than causing an exception.
            var filteredPktList = messages.FindAll(x => x.msgType == MsgType.Received_Power_Packet_RP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Received_Power_Mode_field)?.DecodedVal == 0);

            if (filteredPktList == null)
            {
                itest.UpdateTestResult(TestResult.RERUN);
                itest.UpdateTestDesc("TPT failed to log RP/0 data packets");
                return respMessages;
            }

            int respCounter = 0;

            foreach (var item in filteredPktList)
            {
                // Each lookup scans the full message list from the packet's position, so the cost
                // grows with both the number of RP/0 packets and the list length.
                QIMsg rspMsg = GetQImessageResponse(messages, item);

                if (rspMsg == null)
                    continue;
                {
                    respCounter++;

                    // Responses of any other type are passed over; only hold-off replies count
                    // toward the pattern.
                    if (rspMsg.msgType == MsgType.Power_Control_Hold_off)
                    {
                        respCounter = 0;
                        respMessages.Add(rspMsg);

                    }

                }
            }

            if (respMessages.Count == 0)
            {
                itest.UpdateTestResult(TestResult.RERUN);
                itest.UpdateTestDesc("TPT failed to transmit ATN response pattern");
            }

            return respMessages;

        }

        /// <summary>
        /// Returns true only when the largest negotiation phase holds a Specific_Request with
        /// R_field equal to 1 whose Enhanced_Power_Class decodes strictly above
        /// GuarantedLoadPowerLevel. Every other outcome marks itest RERUN with a reason, except
        /// exceptions, which are logged and give false.
        /// </summary>
        public bool CheckGLPApplicability(QIvalidationhelper QiPktData, QITestResult itest, int GuarantedLoadPowerLevel)
        {
            bool isGLPApplicable = false;
            try
            {
                var maxPhaseMsg = GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, getAllPktsTillShutdown: false);
                if (maxPhaseMsg != null)
                {
                    // GetMsgElement is dereferenced without a null check here, so a
                    // Specific_Request lacking R_field throws and ends in the catch with false.
                    var GLP = maxPhaseMsg.qIMsgs.Find(item => (item.msgType == MsgType.Specific_Request) && item.iMsgElements.GetMsgElement(MsgDecodedEnum.R_field).DecodedVal == 1);
                    if (GLP != null)
                    {
                        var enhancePrpl = GLP?.iMsgElements.GetMsgElement(MsgDecodedEnum.Enhanced_Power_Class);
                        // The comparison is strict. For example, a level of 5 with a decoded class
                        // of 5 is not applicable and leads to RERUN, while 6 passes.
                        if (enhancePrpl?.DecodedVal > GuarantedLoadPowerLevel)
                        {
                            isGLPApplicable = true;
                        }
                        else
                        {
                            itest.UpdateTestResult(TestResult.RERUN);
                            itest.UpdateTestDesc($"PRx doesn't support power level greater than {GuarantedLoadPowerLevel}W");
                        }

                    }
                    else
                    {
                        itest.UpdateTestResult(TestResult.RERUN);
                        itest.UpdateTestDesc("TPT failed to log SRQ/GP data packet");
                    }

                }
                else
                {
                    itest.UpdateTestResult(TestResult.RERUN);
                    itest.UpdateTestDesc("Tester failed to enter negotiation phase, verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, $"{StaticHelpers.GetCurrentClassMethodName(ex)}");
            }
            return isGLPApplicable;
        }

        /// <summary>
        /// Locates the first NEGO (PT_Capability_Packet) and the first Specific_Request after it
        /// with R_field 0, then delegates the timing check to CalculateTimeinterval_8441_8442. When
        /// either packet is missing, itest1 becomes RERUN. It is mapped to the span of the ATN
        /// response list when that list is non-empty, and its description notes whether
        /// WaitresPatternCnt patterns were already sent.
        /// </summary>
        public void ValidateNEGO_8441_8442(QITestResult itest1, double Expectedtinterval, int WaitresPatternCnt, List<QIMsg> allQimsgs, List<QIMsg> ATNResPatList, MsgType expectedMsgtype, MeasurementType_TPT measurementType = MeasurementType_TPT.tWindow, List<Measurement> measurementObj = null)
        {
            bool isNEGOPktFound = false;
            if (allQimsgs?.Count > 0)
            {
                var NEGO = allQimsgs.Find(x => x.msgType == MsgType.PT_Capability_Packet);
                if (NEGO != null)
                {
                    // The request must start after the NEGO, so an earlier end-negotiation request
                    // from a previous exchange is not picked.
                    var SRQ_EN = allQimsgs.Find(x => x.msgType == MsgType.Specific_Request && x.dStartTime > NEGO.dStartTime && x.iMsgElements.GetMsgElement(MsgDecodedEnum.R_field)?.DecodedVal == 0);
                    if (SRQ_EN != null)
                    {
                        isNEGOPktFound = true;
                        CalculateTimeinterval_8441_8442(itest1, Expectedtinterval, allQimsgs, NEGO, SRQ_EN, expectedMsgtype, measurementType, measurementObj);
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.RERUN);
                        itest1.UpdateTestDesc("TPT failed to log SRQ/en after data packet");
                    }
                }
            }

            // This block also runs after the SRQ/en branch above has failed, so in that case both
            // reason lines end up in the description.
            if (!isNEGOPktFound)
            {
                itest1.UpdateTestResult(TestResult.RERUN);
                if (ATNResPatList.Count > 0)
                    UpdateTestResultswithMapping(itest1, ATNResPatList.Last().GlobalPktIndex, ATNResPatList.First().dStartTime, ATNResPatList.Last().dStopTime);
                if (ATNResPatList.Count >= WaitresPatternCnt)
                {
                    itest1.UpdateTestDesc($"TPT has not received a NEGO data packet after sending {WaitresPatternCnt} ATN Response Patterns");
                }
                else
                    itest1.UpdateTestDesc("TPT has not logged NEGO data packet");
            }
        }


        /// <summary>
        /// Measures the gap around a renegotiation. The start is the last expectedMsgytype packet
        /// that ends before the NEGO starts; the end is the first one that starts after SRQ/en
        /// stops. The gap is taken start-to-start in milliseconds and passes when it is at or below
        /// ExpectedInterval. A measurement is added to measurementObj when a list is supplied.
        /// </summary>
        void CalculateTimeinterval_8441_8442(QITestResult itest1, double ExpectedInterval, List<QIMsg> allQimsgs, QIMsg NEGO, QIMsg SRQ_EN, MsgType expectedMsgytype, MeasurementType_TPT measurementType = MeasurementType_TPT.tWindow, List<Measurement> measurementObj = null)
        {
            var twindow_Start = allQimsgs.FindLast(x => x.msgType == expectedMsgytype && x.dStopTime < NEGO.dStartTime);
            var twindow_end = allQimsgs.Find(y => y.msgType == expectedMsgytype && y.dStartTime > SRQ_EN.dStopTime);
            if (twindow_Start != null && twindow_end != null)
            {
                UpdateTestResultswithMapping(itest1, twindow_Start.GlobalPktIndex, twindow_Start.dStartTime, twindow_end.dStartTime);

                // Times are multiplied by 1000 to give milliseconds. For example, a start at
                // 10.000 and an end at 10.250 give 250 ms, which passes against an
                // ExpectedInterval of 300 and fails against 200.
                var interval = (twindow_end.dStartTime - twindow_Start.dStartTime) * 1000;
                measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(measurementType,
                    twindow_Start.dStartTime, interval, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                itest1.UpdateTestDesc($"{(expectedMsgytype == MsgType.Control_Error ? "tinterval" : "treceived")}: {interval}ms");

                if (interval <= ExpectedInterval)
                {
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc($"PRx follows the {expectedMsgytype} transmission rate during renegotiation phase");

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.FAIL);
                    itest1.UpdateTestDesc($"PRx failed to follow the {expectedMsgytype} transmission rate during renegotiation phase");
                }


            }
            else
            {

                itest1.UpdateTestResult(TestResult.RERUN);
                // The message names whichever bound is missing, checking the start first.
                itest1.UpdateTestDesc(twindow_Start == null ? $"PRx failed to log {expectedMsgytype} data packet before NEGO" : $"PRx failed to log {expectedMsgytype} data packet after SRQ/en");



            }


        }

        /// <summary>
        /// Passes when the last message of the power transfer phase stops more than a set time
        /// after the acknowledgement that opened it. The limit is one minute, or two minutes for
        /// the three listed MPP app modes. Otherwise the result is RERUN. In both cases the result
        /// is mapped to that time span.
        /// </summary>
        public static void ValidatePowerTransferPhaseDuration(QITestResult itest1, QIPhaseControl ptPhase, QIMsg ACK_Response)
        {
            try
            {
                double defaultTimeCheck = 1;
                if (QIHelper.QIAppmodeTPT == QIAppMode.MP1_MPPTx_QiExtProt || QIHelper.QIAppmodeTPT == QIAppMode.MP2_MPPTx_QiDefaultProt ||
                    QIHelper.QIAppmodeTPT == QIAppMode.MP3_MPPTx_QiDefaultProt)
                {
                    defaultTimeCheck = 2;
                }
                // Minutes are converted to the seconds used by the packet timestamps. For example,
                // an ACK stop at 20 s and a last stop at 150 s give 130 s, which exceeds both 60
                // and 120.
                var timeCheck = defaultTimeCheck * 60;
                if ((ptPhase.qIMsgs.Last().dStopTime - ACK_Response.dStopTime) > timeCheck)
                {
                    itest1.UpdateTestDesc($"PRx stayed in Power Transfer Phase for atleast {defaultTimeCheck}min");
                    itest1.UpdateTestResult(TestResult.PASS);

                }
                else
                {
                    itest1.UpdateTestDesc($"PRx failed to stay Power Transfer Phase for atleast {defaultTimeCheck}min");
                    itest1.UpdateTestResult(TestResult.RERUN);
                }

                ModuleHelperTPT.Map_TestResult_Timing(itest1, ACK_Response.dStopTime, ptPhase.qIMsgs.Last().dStopTime);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }

        }

        /// <summary>
        /// Compares each received-power packet's Pr with the Pt of the next ETPV assertion and
        /// checks Pt ≤ Pr ≤ Pt + delta, where delta depends on the power band (see
        /// Update_deltaValue). itest2, itest3 and itest4 report the 0.35, 0.5 and 0.75 bands. A
        /// band fails on its first violation and passes only when it had in-range packets and no
        /// violation. A band with neither gets no sub-result added.
        /// </summary>
        public static void VerifyEstimatedPR_Pt(TestCaseDetails testCase, QIvalidationhelper QiPktData, QITestResult itest2, QITestResult itest3, QITestResult itest4, QIPhaseControl expectedphases, List<Measurement> measurementObj = null)
        {

            // Read once; it controls whether the offset CSV is written at the end.
            bool isPktoffsetSaved = (bool)FWAppObj.FWHost.PropertyBag.GetPropertyValue(PropertyItem.IsPktoffsetSaved);

            QITestResult testobj = testCase.TestResultObject;

            List<AssersionMsg> allEtpv = QiPktData.FWassersionMsgs.FindAll(x => x.msgType == MsgType.ETPV_Packet);
            List<iMsg> lessThanPr_Pt_35 = new List<iMsg>();
            List<iMsg> lessThanPr_Pt_5 = new List<iMsg>();
            List<iMsg> lessThanPr_Pt_75 = new List<iMsg>();
            StringBuilder offset = new StringBuilder();
            AssersionMsg currEtpv = null;
            AssersionMsg pr_Pt_35 = null;
            AssersionMsg pr_Pt_5 = null;
            AssersionMsg pr_Pt_75 = null;
            double deltaPr_1 = 0;
            double Pr = 0;
            double Pt = 0;
            double delta_1 = 0;
            double Pr_1 = 0;
            double Pt_1 = 0;
            double delta_2 = 0;
            double Pr_2 = 0;
            double Pt_2 = 0;
            double delta_3 = 0;
            double Pr_3 = 0;
            double Pt_3 = 0;
            int fiveWatts = 5;
            int tenwatts = 10;
            bool isFirstFail = false;
            bool isSecondFail = false;
            bool isThirdFail = false;

            // First pass only builds the offset text, one "Pr,Pt,delta" row per power packet that
            // has a following ETPV; judging happens in the second pass.
            foreach (var item in QiPktData.allmgs)
            {
                if (item.msgType == MsgType.Received_Power_Packet_RP || item.msgType == MsgType.Received_Power_Packet)
                {
                    Values(testCase, allEtpv, out currEtpv, out deltaPr_1, out Pr, out Pt, fiveWatts, tenwatts, item);
                    if (currEtpv == null)
                        continue;
                    offset.Append($"{Pr},{Pt},{deltaPr_1}\n");
                }
            }

            foreach (var item in QiPktData.allmgs)
            {

                if (item.msgType == MsgType.Received_Power_Packet_RP || item.msgType == MsgType.Received_Power_Packet)
                {
                    Values(testCase, allEtpv, out currEtpv, out deltaPr_1, out Pr, out Pt, fiveWatts, tenwatts, item);
                    if (currEtpv == null)
                        continue;
                    double Pt_Plus_Delta = Pt + deltaPr_1;

                    // For example, Pt 7.0 with delta 0.5 accepts Pr from 7.0 to 7.5; Pr 7.2 is in
                    // range, and both Pr 6.9 and Pr 7.6 fail.
                    if (!(Pr >= Pt && Pr <= Pt_Plus_Delta))
                    {
                        // Scanning stops once all three bands have failed, because no later packet
                        // can change any result.
                        if (isFirstFail && isSecondFail && isThirdFail)
                            break;

                        // Exact equality on delta is reliable here because delta_Pr always comes
                        // from one of the literals in Update_deltaValue.
                        if (deltaPr_1 == 0.35 && !isFirstFail)
                            isFirstFail = Updatetestobj_Fail(testobj, itest2, deltaPr_1, Pr, Pt, item, currEtpv);

                        else if (deltaPr_1 == 0.5 && !isSecondFail)
                            isSecondFail = Updatetestobj_Fail(testobj, itest3, deltaPr_1, Pr, Pt, item, currEtpv);
                        else if (deltaPr_1 == 0.75 && !isThirdFail)
                            isThirdFail = Updatetestobj_Fail(testobj, itest4, deltaPr_1, Pr, Pt, item, currEtpv);

                    }
                    else
                    {
                        if (deltaPr_1 == 0.35)
                        {
                            lessThanPr_Pt_35.Add(item);
                            // Count is 1 only right after the first in-range packet of the band,
                            // so the values shown in the pass text come from that first packet.
                            if (lessThanPr_Pt_35.Count < 2)
                            {
                                delta_1 = deltaPr_1;
                                Pr_1 = Pr;
                                Pt_1 = Pt;
                                pr_Pt_35 = currEtpv;
                            }
                        }
                        else if (deltaPr_1 == 0.5)
                        {
                            lessThanPr_Pt_5.Add(item);
                            if (lessThanPr_Pt_5.Count < 2)
                            {
                                delta_2 = deltaPr_1;
                                Pr_2 = Pr;
                                Pt_2 = Pt;
                                pr_Pt_5 = currEtpv;
                            }
                        }
                        else if (deltaPr_1 == 0.75)
                        {
                            lessThanPr_Pt_75.Add(item);
                            if (lessThanPr_Pt_75.Count < 2)
                            {
                                delta_3 = deltaPr_1;
                                Pr_3 = Pr;
                                Pt_3 = Pt;
                                pr_Pt_75 = currEtpv;
                            }
                        }
                    }
                }

            }
            // The measurement is added only when ETPV packets were logged.
            if (allEtpv.Count > 0)
            measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.Estimated_Transmit_Power, allEtpv.LastOrDefault().dStartTime,
                allEtpv.LastOrDefault().EstimatedPowerTxVal * 1000, Measurement_Unit.Watt, Measurement_Unit_Prefix.Milli));

            // A failed band's result is added directly here, because Updatetestobj_Fail only sets
            // it up; a passing band is added inside UpdateTestObj_Pass.
            if (!isFirstFail)
            {
                if (lessThanPr_Pt_35.Count > 0)
                {
                    UpdateTestObj_Pass(lessThanPr_Pt_35, itest2, testobj, Pt_1, Pr_1, delta_1, pr_Pt_35);
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest2, lessThanPr_Pt_35.First().GlobalPktIndex, lessThanPr_Pt_35.First().dStartTime, lessThanPr_Pt_35.Last().dStopTime);
                }
            }
            else
            {
                testobj.AddTest(itest2);
            }

            if (!isSecondFail)
            {
                if (lessThanPr_Pt_5.Count > 0)
                {
                    UpdateTestObj_Pass(lessThanPr_Pt_5, itest3, testobj, Pt_2, Pr_2, delta_2, pr_Pt_5);
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest3, lessThanPr_Pt_5.First().GlobalPktIndex, lessThanPr_Pt_5.First().dStartTime, lessThanPr_Pt_5.Last().dStopTime);
                }
            }
            else
            {
                testobj.AddTest(itest3);
            }

            if (!isThirdFail)
            {
                if (lessThanPr_Pt_75.Count > 0)
                {
                    UpdateTestObj_Pass(lessThanPr_Pt_75, itest4, testobj, Pt_3, Pr_3, delta_3, pr_Pt_75);
                    ModuleHelperTPT.Map_TestResult_Index_Timing(itest4, lessThanPr_Pt_75.First().GlobalPktIndex, lessThanPr_Pt_75.First().dStartTime, lessThanPr_Pt_75.Last().dStopTime);
                }
            }
            else
            {
                testobj.AddTest(itest4);
            }

            // The CSV goes to DirTempreport\ReferenceData\<test short name>_Offset.csv with a
            // header line, followed by the rows from the first pass.
            if (isPktoffsetSaved)
            {
                ComplianceTestEnum currentTestCase = testCase.TestCaseEnum;
                string offsetfile = $"{FWAppObj.FWHost.DirTempreport}\\ReferenceData\\{EnumHelper.GetTestCaseShortNameFromEnum(currentTestCase)}_Offset.csv";
                using (StreamWriter outputFile = new StreamWriter(offsetfile))
                {
                    outputFile.WriteLine("Estimated Received Power, Estimated Transmitted Power, Offset");
                    outputFile.WriteLine(offset);
                }
            }


        }

        /// <summary>
        /// Marks itest FAIL and describes which side of the range Pr fell on, with delta shown in
        /// mW (0.35 gives 350 mW). It maps the result from the ETPV start to the power packet's
        /// stop. It returns true only when testobj is non-null; otherwise it changes nothing.
        /// </summary>
        static bool Updatetestobj_Fail(QITestResult testobj, QITestResult itest, double delta_Pr, double Pr, double Pt, iMsg item, AssersionMsg currEtpv = null)
        {
            bool isFail = false;
            if (testobj != null)
            {
                itest.UpdateTestResult(TestResult.FAIL);
                if (Pr < Pt)
                {
                    itest.UpdateTestDesc($"Logged Estimated Transmitter Power and Estimated Received Power levels satisfied the relation of :\n Pr({Pr}W) < Pt({Pt}W) at {StaticHelpers.FormatTime(currEtpv.dStartTime, Units.SECONDS)}");
                }
                else
                {
                    itest.UpdateTestDesc($"Logged Estimated Transmitter Power and Estimated Received Power levels satisfied the relation of :\n Pr({Pr}W) > Pt({Pt}W) + {(delta_Pr) * 1000}mW at {StaticHelpers.FormatTime(currEtpv.dStartTime, Units.SECONDS)}");
                }
                ModuleHelperTPT.Map_TestResult_Index_Timing(itest, currEtpv.GlobalPktIndex, currEtpv.dStartTime, item.dStopTime);
                isFail = true;
            }

            return isFail;
        }

        /// <summary>
        /// Collects the values for one power packet: the matching ETPV, Pr from the packet's
        /// Power_Received element, and Pt from that ETPV (0 when there is none), each rounded to
        /// four decimals. It also derives the allowed delta from the rounded Pr.
        /// </summary>
        static void Values(TestCaseDetails testCase, List<AssersionMsg> allEtpv, out AssersionMsg currEtpv, out double delta_Pr, out double Pr, out double Pt, int fiveWatts, int tenwatts, iMsg item)
        {
            // The matching ETPV is the first assertion starting after the received power packet;
            // currEtpv is null when none follows, and the caller skips that packet.
            currEtpv = allEtpv.FindAll(x => x.dStartTime > item.dStartTime)?.FirstOrDefault();

            // The cast assumes item is a QIMsg; the callers pass only Received_Power_Packet and
            // Received_Power_Packet_RP entries from allmgs.
            Pr = ((QIMsg)item).iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Received).DecodedVal;
            Pt = currEtpv?.EstimatedPowerTxVal ?? 0;

            Pr = Math.Round(Pr, 4);
            Pt = Math.Round(Pt, 4);

            ComplianceTestEnum currentTestCase = testCase.TestCaseEnum;

            delta_Pr = Update_deltaValue(Pr, fiveWatts, tenwatts, currentTestCase);
        }

        /// <summary>
        /// Marks the band PASS and adds it to testobj, but only when an ETPV was recorded for the
        /// band's first in-range packet.
        /// </summary>
        static void UpdateTestObj_Pass(List<iMsg> DeltaList, QITestResult itest, QITestResult testobj, double Pt, double Pr, double delta_Pr, AssersionMsg currEtpv = null)
        {
            if (currEtpv != null)
            {
                itest.UpdateTestResult(TestResult.PASS);
                itest.UpdateTestDesc($"Logged Estimated Transmitted Power and Estimated Received Power levels satisfied the relation of :\n Pt ≤ Pr ≤ Pt + {(delta_Pr) * 1000}mW");

                testobj.AddTest(itest);
            }
        }

        /// <summary>
        /// Returns the allowed Pr − Pt margin in watts. For the five listed test cases it is 0.35
        /// up to 5 W, 0.5 above 5 W up to 10 W, and 0.75 above 10 W; every other test case uses
        /// 0.35. For example, Pr 7.2 in Tpt_2710_pos gives 0.5, and Pr 10.0 gives 0.5 because the
        /// upper test is strictly greater.
        /// </summary>
        static double Update_deltaValue(double Pr, int fiveWatts, int tenwatts, ComplianceTestEnum testEnum)
        {
            double delta_deltaValue = 0.35;
            if (testEnum == ComplianceTestEnum.Tpt_2710_pos || testEnum == ComplianceTestEnum.Tpt_2712_pos || testEnum == ComplianceTestEnum.Tpt_2714_pos || testEnum == ComplianceTestEnum.Tpt_2711_pos || testEnum == ComplianceTestEnum.Tpt_2713_pos)
            {
                if (Pr <= fiveWatts)
                {
                    delta_deltaValue = 0.35;
                }
                else if (Pr > tenwatts)
                {
                    delta_deltaValue = 0.75;
                }
                else
                {
                    delta_deltaValue = 0.5;
                }

            }

            return delta_deltaValue;
        }

        /// <summary>
        /// Takes the merged power transfer phase, then walks back from its index for calibration,
        /// negotiation, and identification/configuration phases in that order. Each backward walk
        /// stops at a Shutdown phase, so all three must belong to the same session. The first one
        /// missing sets RERUN; a missing power transfer phase sets FAIL. itest1 is added to testobj
        /// in every branch.
        /// </summary>
        public void VerifyPTphase(QITestResult testobj, QIvalidationhelper QiPktData, QITestResult itest1)
        {
            var ptPhase = GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_transfer_Phase);
            if (ptPhase != null)
            {

                var calphase = GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Calibration_Phase, ptPhase.index);
                if (calphase != null)
                {
                    var Negophase = GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ptPhase.index);
                    if (Negophase != null)
                    {
                        var Confphase = GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptPhase.index);
                        if (Confphase != null)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc($"TPT proceeds to the power transfer phase of the Extended Protocol");
                            // The pass is mapped to the first message of the power transfer phase
                            // only.
                            ModuleHelperTPT.Map_TestResult_Index_Timing(itest1, ptPhase.qIMsgs[0].GlobalPktIndex, ptPhase.qIMsgs[0].dStartTime, ptPhase.qIMsgs[0].dStopTime);
                            testobj.AddTest(itest1);
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.RERUN);
                            itest1.UpdateTestDesc($"TPT does not proceeds to the Configuration Phase");
                            testobj.AddTest(itest1);
                        }

                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.RERUN);
                        itest1.UpdateTestDesc($"TPT does not proceeds to the Negotiation Phase");
                        testobj.AddTest(itest1);
                    }

                }
                else
                {
                    itest1.UpdateTestResult(TestResult.RERUN);
                    itest1.UpdateTestDesc($"TPT does not proceeds to the Calibration Phase");
                    testobj.AddTest(itest1);
                }

            }
            else
            {
                itest1.UpdateTestResult(TestResult.FAIL);
                itest1.UpdateTestDesc($"TPT does not proceeds to the power transfer phase of the Extended Protocol");
                testobj.AddTest(itest1);
            }
        }

        /// <summary>
        /// Pairs consecutive Control_Error packets by header start time, up to reqCECount pairs,
        /// and passes when at least 95% of the gaps are at or below reqTimingInterval milliseconds.
        /// It also reports the smallest and largest gaps and records the pass percentage as a
        /// measurement.
        /// </summary>
        public void ValidateCEDataPacketRate(QITestResult itest2, List<iMsg> lsQIMsg, int reqTimingInterval, int reqCECount, List<Measurement> measurementObj = null)
        {
            try
            {
                // This counts all supplied messages, not just Control_Error ones; too few
                // Control_Error packets are caught later by the cnt check.
                if (lsQIMsg == null || lsQIMsg.Count < 2)
                {
                    itest2.UpdateTestResult(TestResult.RERUN);
                    itest2.UpdateTestDesc("Insufficient Control error packets for measuring tinterval");
                    return;
                }
                int passCount = 0;
                int count = 0;
                iMsg item = null;
                List<iMsg> minPair = new List<iMsg>();
                List<iMsg> maxPair = new List<iMsg>();

                double minTinterval = -1;
                double maxTinterval = -1;
                StringBuilder tmeasuredFile = new StringBuilder();

                int cnt = 0;
                List<iMsg> controllerrList = lsQIMsg.FindAll(y => y.msgType == MsgType.Control_Error);
                // Zip with Skip(1) yields adjacent pairs (CE0, CE1), (CE1, CE2) and so on; n
                // packets give n − 1 pairs.
                foreach (var (Current, Next) in controllerrList.Zip(controllerrList.Skip(1), (Current, Next) => (Current, Next)))
                {
                    cnt++;
                    item = Next;

                    // Header start times are used, so packet length does not affect the measured
                    // gap.
                    double twindow_Rec = (Next.dStartheaderTime - Current.dStartheaderTime) * 1000;
                    if (twindow_Rec > reqTimingInterval)
                    {
                        count++;
                    }
                    else
                    {
                        passCount++;
                    }
                    tmeasuredFile.Append($"{Current.dStartheaderTime},{Next.dStartheaderTime},{twindow_Rec}\n");
                    if (cnt == 1)
                    {
                        minTinterval = twindow_Rec;
                        maxTinterval = twindow_Rec;
                    }
                    // Using ≤ and ≥ means that on ties the later pair replaces the stored one; the
                    // stored pair is ordered Next first, so the reported time is that of the later
                    // packet.
                    if (twindow_Rec <= minTinterval)
                    {
                        minTinterval = Math.Min(minTinterval, twindow_Rec);
                        minPair = new List<iMsg> { Next, Current };
                    }
                    if (twindow_Rec >= maxTinterval)
                    {
                        maxTinterval = Math.Max(maxTinterval, twindow_Rec);
                        maxPair = new List<iMsg> { Next, Current };
                    }
                    if (cnt >= reqCECount)
                    {
                        break;
                    }
                }

                if (cnt > 0)
                {
                    // Integer division truncates before the value becomes a double. For example,
                    // 19 of 20 gives 95 and passes, while 18 of 19 gives 94 (not 94.7) and fails.
                    double passPercentage = (passCount * 100) / cnt;
                    if (passPercentage >= 95)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        itest2.UpdateTestDesc($"More than 95% of the measured time intervals satisfy tinterval ≤ {reqTimingInterval} ms");

                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc($"More than 5% of the measured time intervals satisfy tinterval > {reqTimingInterval} ms");

                    }
                    if (minTinterval > -1)
                    {
                        itest2.UpdateTestDesc("Measured Min tinterval is " + StaticHelpers.FormatTime((minTinterval / 1000), Units.SECONDS) + "  at " + StaticHelpers.FormatTime(minPair.First().dStartTime, Units.SECONDS));
                    }
                    if (maxTinterval > -1)
                    {
                        itest2.UpdateTestDesc("Measured Max tinterval is " + StaticHelpers.FormatTime((maxTinterval / 1000), Units.SECONDS) + " at " + StaticHelpers.FormatTime(maxPair.First().dStartTime, Units.SECONDS));

                    }
                    // The mapping spans all Control_Error packets in the list, even when fewer
                    // were paired because of reqCECount.
                    UpdateTestResultswithMapping(itest2, controllerrList.First().GlobalPktIndex, controllerrList.First().dStartheaderTime, controllerrList.Last().dStartheaderTime);
                    measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.CE_Data_Packet_Rate, 0, passPercentage, Measurement_Unit.Number, Measurement_Unit_Prefix.None));
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.RERUN);
                    itest2.UpdateTestDesc("Insufficient Control error packets for measuring tinterval");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        /// <summary>
        /// For each Control_Error packet in CEPkts (the last one excluded by the loop bound), finds
        /// the first ask packet starting after it stops and requires that gap in seconds to be at
        /// least tdelay/1000 + 0.024. The first violation marks FAIL and stops the scan. The
        /// smallest and largest gaps become measurements. isAllPktsInTimeInterval is a copy, so it
        /// must come in as true for a PASS to be written.
        /// </summary>
        public void UpdateTdelay_MinMAx(QITestResult itest1, List<iMsg> CEPkts, List<iMsg> askList, double tdelay, bool isAllPktsInTimeInterval, List<Measurement> measurementObj = null)
        {
            List<iMsg> maxPair = new List<iMsg>();
            List<iMsg> minPair = new List<iMsg>();
            StringBuilder tmeasuredFile = new StringBuilder();

            double minTsilent = 0;
            double maxTsilent = 0;
            for (int i = 0; i < CEPkts.Count - 1; i++)
            {
                // The next ask packet is searched before the type check, so the search also runs
                // for entries of CEPkts that are not Control_Error.
                var nextaskPkt = askList.Find(x => x.dStartTime > CEPkts[i].dStopTime);
                if ((CEPkts[i].msgType == MsgType.Control_Error) && (nextaskPkt != null))
                {
                    double currCETime = CEPkts[i].dStopTime;
                    double curAltrPkt = nextaskPkt.dStartTime;
                    double deltaTime = curAltrPkt - currCETime;

                    tmeasuredFile.Append($"{CEPkts[i].dStopTime},{nextaskPkt.dStartTime},{deltaTime}\n");

                    if (i == 0)
                    {
                        minTsilent = deltaTime;
                        maxTsilent = deltaTime;
                    }
                    if (deltaTime <= minTsilent)
                    {
                        minTsilent = Math.Min(minTsilent, deltaTime);
                        minPair = new List<iMsg> { CEPkts[i], nextaskPkt };
                    }
                    if (deltaTime >= maxTsilent)
                    {
                        maxTsilent = Math.Max(maxTsilent, deltaTime);
                        maxPair = new List<iMsg> { CEPkts[i], nextaskPkt };
                    }
                    // tdelay arrives in milliseconds. For example, tdelay 5 gives 0.005 + 0.024 =
                    // 0.029 s, so a gap of 0.028 s fails and 0.030 s passes.
                    double Tdelay_S = tdelay / 1000;
                    double tdelayPlus25 = Tdelay_S + 0.024;
                    if (deltaTime < tdelayPlus25)
                    {
                        isAllPktsInTimeInterval = false;
                        itest1.UpdateTestResult(TestResult.FAIL);
                        itest1.UpdateTestDesc($"Measured time interval doesn't satisfy (tdelay + tcontrol){deltaTime} ms ≥ (tdelay({Tdelay_S} ms) + 24ms){tdelayPlus25} ms");
                        itest1.UpdateTestDesc($"Measured tdelay is {tdelay.ToString("0.###")}ms");
                        ModuleHelperTPT.Map_TestResult_Index_Timing(itest1, CEPkts[i].GlobalPktIndex, CEPkts[i].dStopTime, nextaskPkt.dStartTime);
                        break;
                    }

                }
            }
            // Gaps are stored as milliseconds; with no measured gap, the time stamp falls back to
            // 0 through the null-conditional operators.
            measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.TDelay_CE, minPair.FirstOrDefault()?.dStopTime ?? 0, minTsilent*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
            measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.TDelay_DP, maxPair.FirstOrDefault()?.dStopTime ?? 0, maxTsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));

            if (isAllPktsInTimeInterval)
            {
                itest1.UpdateTestResult(TestResult.PASS);
                itest1.UpdateTestDesc("All Measured time interval satisfies (tdelay + tcontrol) ≥ (tdelay + 24) ms");
                itest1.UpdateTestDesc($"Measured tdelay is {tdelay.ToString("0.###")}ms");
                // A zero minimum or maximum is taken as "not measured" and is left out of the
                // description.
                if (minTsilent != 0)
                    itest1.UpdateTestDesc("Measured Min Time interval is " + StaticHelpers.FormatTime(minTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(minPair.First().dStartTime, Units.SECONDS));
                if (maxTsilent != 0)
                    itest1.UpdateTestDesc("Measured Max Time interval is " + StaticHelpers.FormatTime(maxTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(maxPair.First().dStartTime, Units.SECONDS));
                UpdateTestResultswithMapping(itest1, minPair?.FirstOrDefault()?.GlobalPktIndex ?? 0, minPair?.FirstOrDefault()?.dStopTime ?? 0, maxPair?.LastOrDefault()?.dStartTime ?? 0);
            }

        }
        /// <summary>
        /// For each minimum-RP8 packet, finds the last ask packet starting before it and measures
        /// the time from that ask's stop to the header start of the RP8 packet at the same index in
        /// rp8Pkt. When the ask is a Control_Error, cond1 needs at least tDelay + tWindow + tOffset
        /// + 24 ms; otherwise cond2 needs at least tWindow + tOffset + 6 ms. The first failure
        /// stops the scan. cond1 and maxMinMapping are added to testobj; cond2 is not.
        /// </summary>
        public void ValidateTmeasured_MInMax(QITestResult cond1, QITestResult cond2, QITestResult maxMinMapping, QITestResult testobj, List<iMsg> askList, double tWindow, double tOffset, double tDelay, StringBuilder tmeasuredstring, List<iMsg> minRp8Packets,
            List<iMsg> rp8Pkt, List<Measurement> measurementObj = null)
        {

            bool Condtion1NotPass = false;

            List<iMsg> maxPair = new List<iMsg>();
            List<iMsg> minPair = new List<iMsg>();
            double minTsilent = 0;
            double maxTsilent = 0;
            try
            {
                if (minRp8Packets.Count > 0)
                {


                    for (int i = 0; i < minRp8Packets.Count; i++)
                    {
                        // Last throws when no ask packet precedes the RP8 packet; the outer catch
                        // logs it and skips all remaining reporting.
                        var currAskpkt = askList.FindAll(x => x.dStartTime < minRp8Packets[i].dStartTime).Last();
                        // rp8Pkt is indexed in step with minRp8Packets, so it must be at least as
                        // long and hold the corresponding packet at each index.
                        double deltaTime = rp8Pkt[i].dStartheaderTime - currAskpkt.dStopTime;

                        tmeasuredstring.Append($"{currAskpkt.dStopTime},{minRp8Packets[i].dStartheaderTime},{deltaTime}\n");
                        if (i == 0)
                        {
                            minTsilent = deltaTime;
                            maxTsilent = deltaTime;
                        }
                        if (deltaTime <= minTsilent)
                        {
                            minTsilent = Math.Min(minTsilent, deltaTime);
                            minPair = new List<iMsg> { currAskpkt, minRp8Packets[i] };
                        }
                        if (deltaTime >= maxTsilent)
                        {
                            maxTsilent = Math.Max(maxTsilent, deltaTime);
                            maxPair = new List<iMsg> { currAskpkt, minRp8Packets[i] };
                        }


                        // Limits are in milliseconds. For example, tDelay 5, tWindow 8 and tOffset
                        // 2 give 39 ms after a Control_Error and 16 ms after any other packet.
                        var mianTestCondition = tDelay + tWindow + tOffset + 24;
                        double deltaTime_MS = deltaTime * 1000;

                        var dataPacketcheck = tWindow + tOffset + 6;


                        // Once cond1 has failed, later Control_Error-preceded packets would fall
                        // to the cond2 branch, but the break on failure ends the loop first.
                        if (currAskpkt.msgType == MsgType.Control_Error && cond1.TestResult != TestResult.FAIL)
                        {
                            if (deltaTime_MS >= mianTestCondition)
                                cond1.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                cond1.UpdateTestResult(TestResult.FAIL);
                                UpdateTestResultswithMapping(cond1, rp8Pkt[i]?.GlobalPktIndex ?? 0, currAskpkt?.dStopTime ?? 0, rp8Pkt[i]?.dStartheaderTime ?? 0, $"The directly preceding data packet is a CE data packet and tmeasured({StaticHelpers.FormatTime(deltaTime, Units.SECONDS)}) < (tdelay + twindow + toffset + 24){mianTestCondition} ms");
                                break;
                            }

                        }
                        else
                        {
                            Condtion1NotPass = true;
                            if (deltaTime_MS >= dataPacketcheck)
                                cond2.UpdateTestResult(TestResult.PASS);
                            else
                            {
                                cond2.UpdateTestResult(TestResult.FAIL);
                                UpdateTestResultswithMapping(cond2, rp8Pkt[i]?.GlobalPktIndex ?? 0, currAskpkt?.dStopTime ?? 0, rp8Pkt[i]?.dStartheaderTime ?? 0, $"The directly preceding data packet is not a CE data packet and tmeasured({StaticHelpers.FormatTime(deltaTime, Units.SECONDS)}) < (twindow + toffset + 6{dataPacketcheck}ms");
                                break;
                            }
                        }


                    }
                    measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tMeasured_Min, minPair?.FirstOrDefault()?.dStopTime ?? 0, minTsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                    measurementObj?.Add(ModuleHelperTPT.UpdateMeasurementObj(MeasurementType_TPT.tMeasured_Max, maxPair?.FirstOrDefault()?.dStopTime ?? 0, maxTsilent * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));

                    if (cond1.TestResult == TestResult.PASS)
                    {
                        cond1.UpdateTestDesc($"All the directly preceding data packet if they are CE data packet Satisfied tmeasured ≥ (tdelay + twindow + toffset) + 24 ms");
                        UpdateTestResultswithMapping(cond1, minRp8Packets?.FirstOrDefault()?.GlobalPktIndex ?? 0, minRp8Packets?.FirstOrDefault()?.dStartTime ?? 0, minRp8Packets?.LastOrDefault()?.dStopTime ?? 0);
                    }

                    testobj.AddTest(cond1);


                    if (minTsilent != 0)
                        maxMinMapping.UpdateTestDesc("Measured Min tmeasured is " + StaticHelpers.FormatTime(minTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(minPair.First().dStartTime, Units.SECONDS));
                    if (maxTsilent != 0)
                        maxMinMapping.UpdateTestDesc("Measured Max tmeasured is " + StaticHelpers.FormatTime(maxTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(maxPair.First().dStartTime, Units.SECONDS));
                    ModuleHelperTPT.Map_TestResult_Index_Timing(maxMinMapping, minRp8Packets.First().GlobalPktIndex, minRp8Packets.First().dStartTime, minRp8Packets.Last().dStopTime);
                    // maxMinMapping takes its overall result from cond1 and cond2 before it is
                    // added.
                    updatetMeasuredresult(cond1, cond2, maxMinMapping);

                    testobj.AddTest(maxMinMapping);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }

        /// <summary>
        /// Merges two condition results: cond2 wins when it is set, then cond1, and PASS when both
        /// are still BLANK. For example, cond1 PASS with cond2 FAIL gives FAIL, and cond1 FAIL with
        /// cond2 BLANK gives FAIL.
        /// </summary>
        void updatetMeasuredresult(QITestResult cond1, QITestResult cond2, QITestResult maxMinMapping)
        {
            maxMinMapping.TestResult = cond1.TestResult != TestResult.BLANK ? cond1.TestResult : TestResult.PASS;
            maxMinMapping.TestResult = cond2.TestResult != TestResult.BLANK ? cond2.TestResult : maxMinMapping.TestResult;
        }

        /// <summary>
        /// Writes the pass percentage and the smallest and largest treceived values with their
        /// times. The interval list and both pair lists must be non-empty, because Min, Max and
        /// First throw on empty sequences.
        /// </summary>
        public void Treceived_MinMax(QITestResult testobj, List<double> TreceivedIntervallst, double PassPercent, List<QIMsg> minPair, List<QIMsg> maxPair)
        {
            testobj.UpdateTestDesc($"Pass percentage: {PassPercent}% \n" +
                "Measured Min treceived: " + StaticHelpers.FormatTime(TreceivedIntervallst.Min(), Units.SECONDS) + " at " + StaticHelpers.FormatTime(minPair.First().dStartTime, Units.SECONDS) +
                " \nMeasured Max treceived: " + StaticHelpers.FormatTime(TreceivedIntervallst.Max(), Units.SECONDS) + " at " + StaticHelpers.FormatTime(maxPair.First().dStartTime, Units.SECONDS));

        }
        /// <summary>
        /// A zero value is taken as "not measured", so that line is left out; any non-zero value
        /// needs a non-empty pair list for its time stamp.
        /// </summary>
        public void Tsilent_MinMax(QITestResult itest, double minTsilent, double maxTsilent, List<QIMsg> minPair, List<QIMsg> maxPair)
        {
            if (minTsilent != 0)
            {
                itest.UpdateTestDesc("Measured Min tsilent is " + StaticHelpers.FormatTime(minTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(minPair.First().dStartTime, Units.SECONDS));
            }
            if (maxTsilent != 0)
            {
                itest.UpdateTestDesc("Measured Max tsilent is " + StaticHelpers.FormatTime(maxTsilent, Units.SECONDS) + " at " + StaticHelpers.FormatTime(maxPair.First().dStartTime, Units.SECONDS));
            }
        }


        /// <summary>
        /// Returns the message type that callers use for "no packet available".
        /// </summary>
        public MsgType GetNullPkt()
        {
            return MsgType.Power_Transmitter_Data_Not_Available;
        }

    }



}

/*
 * Searches lists of captured QIMsg messages for ordered runs of message types or phases, picks one
 * run among several candidates by timing or by a sampled value, checks the gap between two
 * messages against a limit, and finds CTRLREQ requests by decoded error code.
 * GetQImsgSequencefromList is the central matcher. The list-building and selection methods call it
 * repeatedly with occurrence numbers 0, 1, 2 and so on, and each call rescans the list from the
 * start. Pass or fail results and their text are written to a QITestResult through
 * UpdateTestResult and UpdateTestDesc. Several methods catch exceptions, log them through
 * FWAppObj.FWHost, and return an empty or partial result.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing.Imaging;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml.Linq;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
using LordeLix;
using WelriNo;
using System.Net.Sockets;
using TelroTra;
using TelroTraTPR;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {

        /// <summary>
        /// Compares the gap between two messages with desiredval_sec ± tol and records PASS or FAIL
        /// plus a description on Qitestobj. It then maps the result to startMsg's packet index and
        /// to the start and stop times that were used. It returns true only on PASS; null messages
        /// or a caught exception return false.
        /// </summary>
        public bool validateTimingbetweenMsgs(QITestResult Qitestobj, QIMsg startMsg, QIMsg stopMsg, double desiredval_sec, bool bheaderstarttime = true, double tol = 0.00025, bool isTinterval = false)
        {
            bool bretval = false;
            try
            {
                if (startMsg != null && stopMsg != null)
                {
                    double dvalstarttime = 0.0;
                    double dvalstoptime = 0.0;
                    double diffat = 0.0;
                    // isTinterval measures from start to start. Otherwise the gap runs from the
                    // end of startMsg to the start of stopMsg.
                    if (isTinterval)
                    {
                        diffat = Math.Abs(stopMsg.dStartTime - startMsg.dStartTime);
                        dvalstarttime = startMsg.dStartTime;
                        dvalstoptime = stopMsg.dStartTime;
                    }
                    else
                    {
                        diffat = Math.Abs(stopMsg.dStartTime - startMsg.dStopTime);
                        dvalstarttime = startMsg.dStopTime;
                        dvalstoptime = stopMsg.dStartTime;
                    }

                    // The check uses the gap rounded to four decimals, while the description
                    // prints the unrounded gap. Example: desired 0.005 with tol 0.00025 gives
                    // limits 0.00475 to 0.00525. A gap of 0.00512 rounds to 0.0051 and passes,
                    // while 0.00526 rounds to 0.0053 and fails.
                    double TIMINGROUNDED = Math.Round(diffat, 4);
                    // bheaderstarttime defaults to true. When set, it replaces the values just
                    // computed: stopMsg's header start time is used instead of its start time, and
                    // in interval mode startMsg's header start time is used as well.
                    if (bheaderstarttime)
                    {
                        if (isTinterval)
                        {
                            diffat = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStartheaderTime);
                            dvalstarttime = startMsg.dStartheaderTime;
                            dvalstoptime = stopMsg.dStartheaderTime;
                        }
                        else
                        {
                            diffat = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStopTime);
                            dvalstarttime = startMsg.dStopTime;
                            dvalstoptime = stopMsg.dStartheaderTime;
                        }

                        TIMINGROUNDED = Math.Round(diffat, 4);
                    }
                    // Both limits are inclusive, so a rounded gap equal to either bound passes.
                    if (TIMINGROUNDED < desiredval_sec - tol || TIMINGROUNDED > desiredval_sec + tol)
                    {
                        Qitestobj.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        bretval = true;
                        Qitestobj.UpdateTestResult(TestResult.PASS);
                    }
                    // The "at" time in the description is always startMsg.dStartTime, whichever
                    // start point the measurement used.
                    Qitestobj.UpdateTestDesc("TPR set timing in between " + startMsg.msgType.ToString() + " and " + stopMsg.msgType.ToString() + " data packets is " + StaticHelpers.FormatTime(diffat, Units.FormatMS) + " at " + StaticHelpers.FormatTime(startMsg.dStartTime, Units.FormatMS)
                                             + $", Limit: [{StaticHelpers.FormatTime(desiredval_sec - tol, Units.FormatMS)}~{StaticHelpers.FormatTime(desiredval_sec + tol, Units.FormatMS)}]");
                    CommonHelper.Map_TestResult_Index_Timing(Qitestobj, startMsg.GlobalPktIndex, dvalstarttime, dvalstoptime);


                }
                else
                {
                    // If either message is null, the test fails with a fixed description and no
                    // timing map is written.
                    Qitestobj.UpdateTestResult(TestResult.FAIL);
                    Qitestobj.UpdateTestDesc("TPR unable to send Expected messages, verify capture and re-run if required");
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> validateTimingbetweenMsgs()" + e); }



            return bretval;
        }
        /// <summary>
        /// This function returns the first sequence of QI Msgs in the given sequence
        /// </summary>
        /// <param name="qIMsgslist">List of QIMsgs to check</param>
        /// <param name="Qimsgtype">The sequences of QIMsgs required</param>
        /// <param name="iOccur">Nth Occurance of the required</param>
        /// <returns>list of QiMsgs</returns>
        public List<QIMsg> GetQImsgSequencefromList(List<QIMsg> qIMsgslist, List<MsgType> Qimsgtype, out List<MsgType> missingmsgTypes, int iOccur = 0, bool ignoreResponse = false)
        {
            // Finds a window whose types equal Qimsgtype position by position, counts
            // non-overlapping full matches from 0, and returns the one numbered iOccur. Example:
            // for types A,B,C,A,B,C,A,B and pattern A,B,C, iOccur 1 returns positions 3 to 5. With
            // iOccur 2 the search reaches the final A,B, which matches the pattern's prefix, so
            // that two-element list is returned. Callers that need a full match compare Count with
            // the pattern's count.
            List<QIMsg> temList = new List<QIMsg>();
            missingmsgTypes = new List<MsgType>();
            List<QIMsg> templistIMsg = new List<QIMsg>();
            List<QIMsg> retList = new List<QIMsg>();

            try
            {
                // Works on a copy, so removing responses below leaves the caller's list unchanged.
                // An empty pattern skips the loop and returns an empty list.
                templistIMsg.AddRange(qIMsgslist);
                if (Qimsgtype.Count > 0)
                {
                    // With ignoreResponse, PDUResponse messages are dropped before matching, so a
                    // pattern can span responses that sit between requests.
                    if (ignoreResponse) templistIMsg.RemoveAll(x => x.msgCategory == MsgCategory.PDUResponse);
                    int Nthoccur = 0;
                    for (int i = 0; i < templistIMsg.Count; i++)
                    {
                        // missingmsgTypes is refilled on every pass, and each matching position
                        // removes one entry, so duplicate types in the pattern are counted
                        // separately. On the early returns it holds the unmatched types, or the
                        // whole pattern when the first type is not found. After a full match, or
                        // when the loop simply runs out, it is empty.
                        missingmsgTypes.AddRange(Qimsgtype);
                        // The search starts at i, so a mismatching window is found again on later
                        // passes until i moves past its start. If the first type is not found at
                        // all, the search ends with an empty result.
                        int index = templistIMsg.FindIndex(i, x => x.msgType == Qimsgtype[0]);//Finding the required element in the list
                        if (index >= 0)
                        {
                            if (templistIMsg.Count >= Qimsgtype.Count)
                            {
                                // Only a window that fits entirely inside the list is compared
                                // here; a shorter tail goes to the else branch.
                                if (templistIMsg.Count >= index + Qimsgtype.Count)
                                {
                                    temList = templistIMsg.GetRange(index, Qimsgtype.Count);

                                    for (int j = 0; j < Qimsgtype.Count; j++)
                                    {
                                        if (temList[j].msgType == Qimsgtype[j])
                                        {
                                            missingmsgTypes.Remove(Qimsgtype[j]);
                                        }
                                    }
                                    // The count reaches zero only if every position matched,
                                    // because each position removes at most one entry.
                                    if (missingmsgTypes.Count == 0)
                                    {
                                        // After the loop's i++, the next search starts right after
                                        // the matched window, so counted occurrences never
                                        // overlap.
                                        i = index + Qimsgtype.Count - 1;//Not to lose the looping sequence after proper element is found
                                        // Earlier full matches are counted and skipped until the
                                        // requested occurrence number is reached.
                                        if (Nthoccur < iOccur)
                                        {
                                            Nthoccur++;
                                            missingmsgTypes.Clear();
                                            continue;
                                        }
                                        else
                                        {
                                            retList.AddRange(temList);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        missingmsgTypes.Clear();
                                    }

                                }
                                else //No further elements present to check, done with list validation
                                {
                                    // The remaining messages are compared with the start of the
                                    // pattern, whatever occurrence was requested, so the result
                                    // can be shorter than the pattern. Any mismatch in this tail
                                    // returns an empty list.
                                    temList = templistIMsg.GetRange(index, templistIMsg.Count - index);
                                    bool flag = true;
                                    for (int i1 = 0; i1 < temList.Count; i1++)
                                    {
                                        if (temList[i1].msgType == Qimsgtype[i1])
                                        {
                                            missingmsgTypes.Remove(Qimsgtype[i1]);
                                        }
                                        else flag = false;
                                    }
                                    if (flag)
                                    {
                                        retList.AddRange(temList);
                                        return retList;
                                    }
                                    else
                                    {
                                        return retList;
                                    }

                                }
                            }
                            else //No further elements present to check, done with list validation
                            {
                                return retList;
                            }
                        }
                        else //No further elements present to check, done with list validation
                        {
                            return retList;
                        }
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetQImsgSequencefromList()" + e); }

            return retList;
        }
        /// <summary>
        /// This function returns the renegotiation sequences found in the given QI Msgs
        /// </summary>
        /// <param name="QimsgList">List of QIMsgs to check</param>
        /// <returns>list of QiMsg sequences</returns>
        public List<List<QIMsg>> GetRenegotiateSequence(List<QIMsg> QimsgList)
        {
            // Collects sequences that begin at an E2ESETUPRESP immediately followed by a
            // PDUResponse. A sequence ends at an "End Negotiation" EVT_NOTIFICATION, together with
            // the PDUResponse that follows it, or just before the next CTRLREQ. PP_Message and
            // PPBS_Message are never collected.
            List<List<QIMsg>> listemsgs = new List<List<QIMsg>>();
            List<QIMsg> templist = new List<QIMsg>();
            // True while a sequence is open. Another qualifying E2ESETUPRESP sets it again, which
            // just keeps the current sequence going.
            bool bstretesehrt = false;
            try
            {

                for (int i = 0; i < QimsgList.Count; i++)
                {
                    // The flag is set before the add step below, so the E2ESETUPRESP itself
                    // becomes the first message of the sequence.
                    if (QimsgList[i].msgType == MsgType.E2ESETUPRESP)
                    {
                        if (i + 1 < QimsgList.Count)
                        {
                            if (QimsgList[i + 1].msgCategory == MsgCategory.PDUResponse)
                            {
                                bstretesehrt = true;
                            }
                        }
                    }
                    // This check runs before the add step and clears the flag, so the CTRLREQ is
                    // not part of the closed sequence.
                    if (bstretesehrt && (QimsgList[i].msgType == MsgType.CTRLREQ))
                    {
                        listemsgs.Add(templist);
                        templist = new List<QIMsg>();
                        bstretesehrt = false;//start new
                    }
                    if (bstretesehrt && (QimsgList[i].msgType != MsgType.PP_Message && QimsgList[i].msgType != MsgType.PPBS_Message))
                        templist.Add(QimsgList[i]);

                    // The sequence closes after this message has been added. The response that
                    // follows is appended here, and because the flag is then false it is not added
                    // again on the next pass.
                    if (bstretesehrt && QimsgList[i].msgType == MsgType.EVT_NOTIFICATION && QimsgList[i].MsgDesc.Contains("End Negotiation"))
                    {
                        if (i + 1 < QimsgList.Count)
                        {
                            if (QimsgList[i + 1].msgCategory == MsgCategory.PDUResponse)
                            {
                                templist.Add(QimsgList[i + 1]);
                            }
                        }

                        // A sequence still open when the list ends is not returned.
                        listemsgs.Add(templist);
                        templist = new List<QIMsg>();
                        bstretesehrt = false;//end
                    }

                }
            }
            catch (Exception) { }

            // Any exception ends the scan without logging and returns the sequences closed so far.
            return listemsgs;

        }
        /// <summary>
        /// Collects full occurrences of msgTypes by calling GetQImsgSequencefromList with
        /// occurrence numbers 0, 1, 2 and so on. Each call rescans from the start, and the Count
        /// check drops short tail matches and empty results.
        /// </summary>
        public List<List<QIMsg>> GetListOfQImsgSequencefromList(List<QIMsg> qIMsgs, List<MsgType> msgTypes, int UptoElementsInLists = -1, bool ignoreResponse = false)
        {
            List<List<QIMsg>> qIMsgslist = new List<List<QIMsg>>();
            List<MsgType> missedMsg = new List<MsgType>();
            // A negative limit tries every occurrence number up to qIMsgs.Count - msgTypes.Count,
            // which is more than non-overlapping matches can need. Example: 10 messages with a
            // 3-type pattern try numbers 0 to 7 and yield at most 3 full matches.
            if (UptoElementsInLists < 0)
            {
                for (int i = 0; i <= (qIMsgs.Count - msgTypes.Count); i++)
                {
                    List<QIMsg> templistqimsgs = GetQImsgSequencefromList(qIMsgs, msgTypes, out missedMsg, i, ignoreResponse);//Finding the required element in the list

                    if (templistqimsgs.Count == msgTypes.Count) qIMsgslist.Add(templistqimsgs);
                }
            }
            else
            {
                // Otherwise only occurrence numbers 0 to UptoElementsInLists - 1 are tried, so at
                // most that many lists come back.
                for (int i = 0; i < UptoElementsInLists; i++)
                {
                    List<QIMsg> templistqimsgs = GetQImsgSequencefromList(qIMsgs, msgTypes, out missedMsg, i, ignoreResponse);//Finding the required element in the list

                    if (templistqimsgs.Count == msgTypes.Count) qIMsgslist.Add(templistqimsgs);
                }
            }
            return qIMsgslist;
        }
        /// <summary>
        /// Groups the messages of qIvalidationhelper.allmgs. Each message of the first type starts
        /// a new group and drops any unfinished one. Later messages whose type is in msgTypes are
        /// appended, and messages of other types are skipped.
        /// </summary>
        public List<List<iMsg>> GetListOfImsgSequencefromList(QIvalidationhelper qIvalidationhelper, List<MsgType> msgTypes)
        {
            List<List<iMsg>> rlist = new List<List<iMsg>>();
            List<iMsg> ilist = new();
            try
            {
                bool msgfound = false;
                for (int i = 0; i < qIvalidationhelper.allmgs.Count; i++)
                {
                    if (qIvalidationhelper.allmgs[i].msgType == msgTypes.First()) msgfound = true;
                    else msgfound = false;

                    if (msgfound)
                    {
                        ilist = new();
                        ilist.Add(qIvalidationhelper.allmgs[i]);
                        continue;
                    }
                    if (msgTypes.Contains(qIvalidationhelper.allmgs[i].msgType))
                    {
                        ilist.Add(qIvalidationhelper.allmgs[i]);
                        // When a message of the last type is appended, the group is kept if it
                        // holds every listed type at least once; order and repeats are not
                        // checked. Example: for A,B,C the run A,C,B,C fails the check at the first
                        // C and is kept at the second.
                        if (qIvalidationhelper.allmgs[i].msgType == msgTypes.Last())
                        {
                            List<MsgType> templistMsgtypes = ilist.Select(x => x.msgType).ToList();
                            bool b = msgTypes.All(x => templistMsgtypes.Any(y => y == x));
                            if (b) rlist.Add(ilist);

                        }
                    }
                }

            }
            catch (Exception e)
            {
                // With messages present, an empty msgTypes makes First() throw, so the exception
                // is logged here and the lists found so far are returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodInfo.GetCurrentMethod().Name + e);
            }
            return rlist;
        }
        /// <summary>
        /// Looks for Qimsgtype as a contiguous run in qIMsgslist and returns the first complete
        /// run. It compares message objects with ==, not their types.
        /// </summary>
        public List<QIMsg> GetSequencedQIMsgsfromList(List<QIMsg> qIMsgslist, List<QIMsg> Qimsgtype)
        {
            List<QIMsg> retList = new List<QIMsg>();
            int icount = Qimsgtype.Count;
            try
            {
                // An empty pattern returns an empty list.
                if (Qimsgtype.Count > 0)
                {
                    for (int i = 0, j = 0; i < qIMsgslist.Count; i++)
                    {
                        // The scan stops when exactly Qimsgtype.Count positions remain from i
                        // onward, before they are checked, so a run that starts there is never
                        // found. When it stops, any partial run collected so far is returned.
                        if (i == (qIMsgslist.Count - (Qimsgtype.Count)))
                        {
                            return retList;
                        }
                        // On a mismatch the partial run is dropped and matching restarts at the
                        // first pattern element from the next position. The mismatched message
                        // itself is not tested as a new start.
                        if (qIMsgslist[i] == Qimsgtype[j])
                        {
                            retList.Add(qIMsgslist[i]);
                            j++;
                            icount--;
                            if (icount == 0) return retList;
                            continue;
                        }
                        else
                        {
                            retList.Clear();
                            icount = Qimsgtype.Count;
                            j = 0;
                        }
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetSequencedQIMsgsfromList()" + e); }

            return retList;
        }
        /// <summary>
        /// Returns the first DPING and DPINGRESPONSE pair, or in MinClickInductive mode also a
        /// DPING, Ping, DPINGRESPONSE triple. The search starts at the first message whose
        /// GlobalPktIndex exceeds iindex. An empty list means nothing qualified.
        /// </summary>
        public List<QIMsg> GetAttachDetach(List<QIMsg> qIMsgslist, int iindex = -1)
        {
            List<QIMsg> retList = new List<QIMsg>();
            double timing = 0.0;
            try
            {
                int iNthoccur = 0;
                int i = 0;
                // Only a positive iindex moves the start. If no message lies beyond it, iNthoccur
                // stays 0 and the search covers the whole list.
                if (iindex > 0)
                {
                    for (i = 0; i < qIMsgslist.Count; i++)
                    {
                        if (qIMsgslist[i].GlobalPktIndex > iindex)
                        {
                            iNthoccur = i;
                            break;
                        }
                    }
                }


                for (i = iNthoccur; i < qIMsgslist?.Count; i++)
                {
                    if (QIHelper.QIAppmode == QIAppMode.MinClickInductive)
                    {

                        // This mode needs two messages after i, so a pair in the last two
                        // positions is not checked.
                        if (i + 2 < qIMsgslist?.Count)
                        {
                            // The two-message form is tested first, so a DPING directly followed
                            // by DPINGRESPONSE is taken before the three-message form at the same
                            // position.
                            if (qIMsgslist[i].msgType == MsgType.DPING && qIMsgslist[i + 1].msgType == MsgType.DPINGRESPONSE)
                            {
                                retList.Add(qIMsgslist[i]);
                                retList.Add(qIMsgslist[i + 1]);
                                return retList;
                            }
                            else if (qIMsgslist[i].msgType == MsgType.DPING && qIMsgslist[i + 1].msgType == MsgType.Ping && qIMsgslist[i + 2].msgType == MsgType.DPINGRESPONSE)
                            {
                                retList.Add(qIMsgslist[i]);
                                retList.Add(qIMsgslist[i + 1]);
                                retList.Add(qIMsgslist[i + 2]);
                                return retList;
                            }
                        }
                    }
                    else
                    {
                        // Outside that mode, a DPING qualifies only if
                        // RTDataManager.GetAverageValue(2, its start time, 0.01) exceeds 3.0 and a
                        // DPINGRESPONSE follows it directly.
                        if (qIMsgslist[i].msgType == MsgType.DPING && FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgslist[i].dStartTime, 0.01) > 3.0 && qIMsgslist[i + 1].msgType == MsgType.DPINGRESPONSE)
                        {
                            // The gap runs from DPING's stop to the response's start and must be
                            // at least 0.04 s. Example: a stop at 1.200 and a start at 1.245 give
                            // 0.045 and are returned, while a 0.030 gap lets the search continue.
                            timing = qIMsgslist[i + 1].dStartTime - qIMsgslist[i].dStopTime;
                            if (timing >= 0.04)
                            {
                                retList.Add(qIMsgslist[i]);
                                retList.Add(qIMsgslist[i + 1]);
                                return retList;
                            }
                        }
                    }
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetAttachDetach()" + e); }

            return retList;
        }
        /// <summary>
        /// Takes occurrences 0, 1 and 2 of expectedmsgs and returns the one whose second message
        /// has the highest GetAverageValue(2, header start time, 0.01). It returns an empty list
        /// when no full occurrence exists.
        /// </summary>
        public List<QIMsg> GetAttachSignalStrengthDetach(List<QIMsg> qIMsgslist, List<MsgType> expectedmsgs)
        {
            List<QIMsg> retList = new List<QIMsg>();
            List<QIMsg> tempList = new List<QIMsg>();

            try
            {
                int i = 0;
                List<List<QIMsg>> lists = new List<List<QIMsg>>();

                do
                {
                    List<MsgType> missingmsgs = new();
                    tempList = GetQImsgSequencefromList(qIMsgslist, expectedmsgs, out missingmsgs, i);//Finding the required element in the list
                    i++;
                    // Only full occurrences are kept; a shorter tail match at the end of the
                    // list is skipped, so every kept list has the [1] element read below.
                    if (tempList.Count == expectedmsgs.Count) lists.Add(tempList);

                } while (i <= 2);
                // Comparisons are strict, so ties go to the later occurrence; values 5, 7, 7
                // select lists[2]. expectedmsgs needs at least two types, because [1] is read.
                if (lists.Count > 2)
                {
                    double list1amp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lists[0][1].dStartheaderTime, 0.01);
                    double list2amp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lists[1][1].dStartheaderTime, 0.01);
                    double list3amp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lists[2][1].dStartheaderTime, 0.01);
                    retList = (list1amp > list2amp) ? (list1amp > list3amp ? lists[0] : lists[2]) : (list2amp > list3amp ? lists[1] : lists[2]);
                }
                else
                {
                    // With two occurrences the higher value wins, and a tie goes to the second; a
                    // single occurrence is returned as is.
                    if (lists.Count > 1)
                    {
                        double list1amp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lists[0][1].dStartheaderTime, 0.01);
                        double list2amp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, lists[1][1].dStartheaderTime, 0.01);
                        retList = (list1amp > list2amp ? lists[0] : lists[1]);
                    }
                    else if (lists.Count > 0) retList = lists[0];
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetAttachSignalStrengthDetach()" + e); }

            return retList;
        }
        /// <summary>
        /// Takes occurrences 0 to 2 of expectedmsgs, including a shorter tail match, and returns
        /// the one with the longest time from its first message's start to its last message's
        /// start.
        /// </summary>
        public List<QIMsg> GetProperPing(List<QIMsg> qIMsgslist, List<MsgType> expectedmsgs)
        {
            List<QIMsg> retList = new List<QIMsg>();
            List<QIMsg> tempList = new List<QIMsg>();
            try
            {
                int i = 0;
                List<List<QIMsg>> lists = new List<List<QIMsg>>();

                do
                {
                    List<MsgType> missingmsgs = new();
                    tempList = GetQImsgSequencefromList(qIMsgslist, expectedmsgs, out missingmsgs, i);//Finding the required element in the list
                    i++;
                    // A tail match returned for occurrence 1 is returned again for occurrence 2,
                    // so the same messages can be added twice; both copies span the same time.
                    if (tempList.Count > 0) lists.Add(tempList);

                } while (i <= 2);
                if (lists.Count > 2)
                {
                    // Each occurrence is indexed by its own last element, so a shorter tail match
                    // is measured over the messages it holds.
                    double list1penu = lists[0][lists[0].Count - 1].dStartTime - lists[0][0].dStartTime;
                    double list2penu = lists[1][lists[1].Count - 1].dStartTime - lists[1][0].dStartTime;
                    double list3penu = lists[2][lists[2].Count - 1].dStartTime - lists[2][0].dStartTime;
                    // Strict comparisons send ties to the later list; spans 0.2, 0.5, 0.5 pick
                    // lists[2].
                    retList = (list1penu > list2penu) ? (list1penu > list3penu ? lists[0] : lists[2]) : (list2penu > list3penu ? lists[1] : lists[2]);
                }
                else
                {
                    if (lists.Count > 1)
                    {
                        double list1penu = lists[0][lists[0].Count - 1].dStartTime - lists[0][0].dStartTime;
                        double list2penu = lists[1][lists[1].Count - 1].dStartTime - lists[1][0].dStartTime;
                        retList = (list1penu > list2penu ? lists[0] : lists[1]);
                    }
                    else if (lists.Count > 0) retList = lists[0];
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetProperPing()" + e); }

            return retList;
        }
        /// <summary>
        /// Takes full occurrences 0 to 2 and returns the one with the longest gap between the start
        /// times of its last two messages. expectedmsgs needs at least two types.
        /// </summary>
        public List<QIMsg> GetDetachtoPreviousMsg(List<QIMsg> qIMsgslist, List<MsgType> expectedmsgs)
        {
            List<QIMsg> retList = new List<QIMsg>();
            List<QIMsg> tempList = new List<QIMsg>();
            try
            {
                int i = 0;
                List<List<QIMsg>> lists = new List<List<QIMsg>>();

                do
                {
                    List<MsgType> missingmsgs = new();
                    tempList = GetQImsgSequencefromList(qIMsgslist, expectedmsgs, out missingmsgs, i);//Finding the required element in the list
                    i++;
                    if (tempList.Count == expectedmsgs.Count) lists.Add(tempList);

                } while (i <= 2);
                if (lists.Count > 2)
                {
                    double list1penu = lists[0][expectedmsgs.Count - 1].dStartTime - lists[0][expectedmsgs.Count - 2].dStartTime;
                    double list2penu = lists[1][expectedmsgs.Count - 1].dStartTime - lists[1][expectedmsgs.Count - 2].dStartTime;
                    double list3penu = lists[2][expectedmsgs.Count - 1].dStartTime - lists[2][expectedmsgs.Count - 2].dStartTime;
                    // Example: gaps 0.10, 0.30 and 0.20 make list1penu > list2penu false, then
                    // 0.30 > 0.20 holds, so lists[1] is returned.
                    retList = (list1penu > list2penu) ? (list1penu > list3penu ? lists[0] : lists[2]) : (list2penu > list3penu ? lists[1] : lists[2]);
                }
                else
                {
                    if (lists.Count > 1)
                    {
                        double list1penu = lists[0][expectedmsgs.Count - 1].dStartTime - lists[0][expectedmsgs.Count - 2].dStartTime;
                        double list2penu = lists[1][expectedmsgs.Count - 1].dStartTime - lists[1][expectedmsgs.Count - 2].dStartTime;
                        retList = (list1penu > list2penu ? lists[0] : lists[1]);
                    }
                    else if (lists.Count > 0) retList = lists[0];
                }
            }
            catch (Exception e) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> GetDetachtoPreviousMsg()" + e); }

            return retList;
        }
        /// <summary>
        /// Marks the test FAIL once and adds one description line per type in msgTypes. An empty
        /// list still leaves the result FAIL, with no description.
        /// </summary>
        public void Updatemissingpackettotestcase(QITestResult QitestObj, List<MsgType> msgTypes)
        {

            QitestObj.UpdateTestResult(TestResult.FAIL);
            for (int i1 = 0; i1 < msgTypes.Count; i1++)
            {
                QitestObj.UpdateTestDesc("Tester failed to send " + $"{msgTypes[i1]}" + ", Verify setup and re-run again.");
            }
        }
        /// <summary>
        /// Returns the first CTRLREQ request at or after list position istartind whose decoded
        /// error code, cast to byte and passed through ConvertTwosComplementByteToInteger, equals
        /// 0; otherwise it returns null. Here istartind is a list position, unlike the iMsgInd
        /// comparison used in the methods below.
        /// </summary>
        public QIMsg GetControlErrormsgwithvalue0(List<iMsg> msgs, int istartind)
        {
            QIMsg retmsg = null;
            for (int i = istartind; i < msgs.Count; i++)
            {
                QIMsg msg = null;
                if (msgs[i].msgCategory == MsgCategory.PDURequest)
                {
                    msg = (QIMsg)msgs[i];
                    if (msg.msgType == MsgType.CTRLREQ)
                    {
                        // Messages without a decoded error-code element are skipped.
                        QIMsgElement qIMsgElement12 = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.enumDECODED_ERRORCODE);
                        if (qIMsgElement12 != null)
                        {
                            var v = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement12.ParamValue);
                            if (v == 0)
                            {
                                retmsg = msg;
                                break;

                            }
                        }
                    }
                }
            }
            return retmsg;
        }
        /// <summary>
        /// Scans the whole list but considers only messages whose iMsgInd is greater than
        /// istartind. A CTRLREQ request matches when its converted error code is in CEValues.
        /// </summary>
        public QIMsg GetCEMsgwithExpectedValues(List<iMsg> msgs, int istartind, List<int> CEValues)
        {
            QIMsg retmsg = null;
            for (int i = 0; i < msgs.Count; i++)
            {
                if (msgs[i].iMsgInd > istartind)
                {
                    QIMsg msg = null;
                    if (msgs[i].msgCategory == MsgCategory.PDURequest)
                    {
                        msg = (QIMsg)msgs[i];
                        if (msg.msgType == MsgType.CTRLREQ)
                        {
                            QIMsgElement qIMsgElement12 = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.enumDECODED_ERRORCODE);
                            if (qIMsgElement12 != null)
                            {
                                var RetVal = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement12.ParamValue);
                                foreach (var item in CEValues)
                                {
                                    // The break leaves only the foreach, so the scan continues and
                                    // a later match replaces retmsg. The last matching message is
                                    // returned, or null if none matches.
                                    if (RetVal == item)
                                    {
                                        retmsg = msg;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retmsg;

        }
        /// <summary>
        /// Runs the same search as the iMsg overload but takes QIMsg items directly, so no cast is
        /// needed. It also returns the last match.
        /// </summary>
        public QIMsg GetCEMsgwithExpectedValues(List<QIMsg> msgs, int istartind, List<int> CEValues)
        {
            QIMsg retmsg = null;
            for (int i = 0; i < msgs.Count; i++)
            {
                if (msgs[i].iMsgInd > istartind)
                {
                    QIMsg msg = null;
                    if (msgs[i].msgCategory == MsgCategory.PDURequest)
                    {
                        msg = msgs[i];
                        if (msg.msgType == MsgType.CTRLREQ)
                        {
                            QIMsgElement qIMsgElement12 = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.enumDECODED_ERRORCODE);
                            if (qIMsgElement12 != null)
                            {
                                var RetVal = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement12.ParamValue);
                                foreach (var item in CEValues)
                                {
                                    if (RetVal == item)
                                    {
                                        retmsg = msg;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retmsg;

        }
        /// <summary>
        /// Collects every matching CTRLREQ request after istartind, in list order. An
        /// ElementsToBeInList above zero stops once that many are found; zero or less means no
        /// limit.
        /// </summary>
        public List<QIMsg> GetCEMsgswithExpectedValues(List<QIMsg> msgs, int istartind, List<int> CEValues, int ElementsToBeInList)
        {
            List<QIMsg> retmsgs = new List<QIMsg>();
            for (int i = 0; i < msgs.Count; i++)
            {
                if (msgs[i].iMsgInd > istartind)
                {
                    if (msgs[i].msgCategory == MsgCategory.PDURequest)
                    {
                        if (msgs[i].msgType == MsgType.CTRLREQ)
                        {
                            QIMsgElement qIMsgElement12 = GetQIdecodedElement(msgs[i].iMsgElements, MsgDecodedEnum.enumDECODED_ERRORCODE);
                            if (qIMsgElement12 != null)
                            {
                                var RetVal = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement12.ParamValue);
                                foreach (var item in CEValues)
                                {
                                    if (RetVal == item)
                                    {
                                        retmsgs.Add(msgs[i]);
                                        if (ElementsToBeInList > 0 && retmsgs.Count >= ElementsToBeInList) return retmsgs;
                                        // Leaving the foreach here keeps a message from being
                                        // added twice when CEValues repeats a value.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return retmsgs;

        }
        /// <summary>
        /// Returns the messages at the first place where consecutive phases equal expectedPhases in
        /// order. Example: for phases X,A,A,B with A,B expected, X resets, the first A matches, and
        /// the second A fails against B but restarts the run. B then completes it, so the last two
        /// are returned.
        /// </summary>
        public List<QIMsg> GetExpectedPhaselist(List<QIMsg> qIPhases_All, List<Phase_Type> expectedPhases)
        {
            List<QIMsg> tempPhaselist = new();
            for (int i = 0, j = 0; i < qIPhases_All.Count && j < expectedPhases.Count; i++, j++)
            {
                if (qIPhases_All[i].phaseType == expectedPhases[j])
                {
                    tempPhaselist.Add(qIPhases_All[i]);
                    if (tempPhaselist.Count == expectedPhases.Count)
                        return tempPhaselist;
                }
                else
                {
                    // Setting -1 lets the loop's j++ restart matching at 0. The mismatched phase
                    // is retried as the start of a new run.
                    j = -1;
                    tempPhaselist.Clear();
                    if (qIPhases_All[i].phaseType == expectedPhases[0])
                    {
                        tempPhaselist.Add(qIPhases_All[i]);
                        j = 0;
                        if (tempPhaselist.Count == expectedPhases.Count)
                            return tempPhaselist;
                    }
                }
            }
            // Without a full run, whatever partial run reached the end of the list is returned, so
            // a result shorter than expectedPhases means no full run was found. An empty
            // expectedPhases returns an empty list.
            return tempPhaselist;
        }

    }
}

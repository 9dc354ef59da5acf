/*
 * Checks captured QI message lists for expected request and response packets and records the
 * outcome on QITestResult objects. The negotiation and digital ping checks call the private
 * ValidateReqWithOrWithoutResPkt overloads once per expected packet. Each call writes its own PASS
 * or INCOMPLETE and a description, and its found flag is folded into one verdict with
 * UpdateAllPktsFnd. That overall verdict is written after all the per-packet calls. Other helpers
 * pick QIPhaseControl entries by type, frequency, status or position, find a neighbouring message,
 * parse display names, measure a wake time, and collect control error extremes. The 128kHz and
 * 360kHz assertion packets are located in that order.
 */
using AppFrameWork;
using CalibLibrary;
using ElteNor;
using Microsoft.AspNetCore.Http.Features;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using static AppFrameWork.StaticHelpers;



namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Returns the fields of the bracketed group that starts at the first '(' in DisplayName,
        /// or null. Example: "X(1,2,3)" gives "(1,2,3)", which is seven characters long and splits
        /// into "(1", "2", "3)"; the result is ["(1", "2", "3"], and the first entry keeps its '('.
        /// </summary>
        public string[] rfoPlacePositionPopup(string DisplayName)
        {
            var isExists = DisplayName.Contains("(");
            if (isExists)
            {
                var datalist = DisplayName.ToString();
                // The substring runs to the end of the name, so any text after the bracket lands
                // in the last split entry. "X(1,2,3)abc" still gives "3" because the third field
                // is cut at its ')'.
                var reqdata = datalist.Substring(datalist.IndexOf('('));
                if (reqdata != null)
                {
                    // A group longer than 6 characters with fewer than two commas, or with no
                    // closing bracket after the second comma, gives null.
                    if (reqdata.Length > 6)
                    {
                        string[] words = reqdata.Split(',');
                        // Only the third field is checked. "(1,2,3,4)" returns null because "3"
                        // has no ')', while any fields after the third are returned unchanged.
                        if (words.Length < 3 || words[2].IndexOf(')') < 0)
                            return null;
                        words[2] = words[2].Remove(words[2].IndexOf(')'));
                        return words;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// True when the text between the first "RFO" and the next '(' contains a '3'.
        /// </summary>
        public bool isRFO_3(QITestResult itest, string DisplayName)
        {
            var isExists = DisplayName.Contains("RFO");
            
            if (isExists)
            {
                var datalist = DisplayName.Substring(DisplayName.IndexOf("RFO"));
                if (datalist != null)
                {
                    var result = datalist.Split('(');
                    // The '3' may appear anywhere in that part. "RFO3(1,2)" and "RFO13(1,2)" both
                    // give true, while "RFO1(3,2)" gives false, because the bracket contents are
                    // ignored.
                    return result[0].Contains("3");
                }
            }
            // Reached only when the name has no "RFO". A name that has RFO but no 3 returns false
            // without writing a description.
            itest.UpdateTestDesc("RFO value was not found!");
            return false;
        }

        /// <summary>
        /// Among phases of the given type, picks the one with the most messages. When a type other
        /// than Any is given, only phases that hold at least one message of that type can win. The
        /// comparison is strict, so on a tie the earliest phase is kept. When no phase qualifies,
        /// the fresh QIPhaseControl created here is returned instead of null.
        /// </summary>
        public QIPhaseControl GetMaxPhaseMsgs(QIvalidationhelper qIvalidationhelper, Phase_Type phase_Type, MsgType type = MsgType.Any)
        {
            QIPhaseControl qIPhaseControl = new QIPhaseControl();
            List<QIPhaseControl> qIPhaseControls = qIvalidationhelper.QIPhaseControl.FindAll(x => x.PhaseType == phase_Type);
            foreach (QIPhaseControl iPhase in qIPhaseControls)
            {
                if (type != MsgType.Any)
                {
                    if (iPhase.qIMsgs.Find(x => x.msgType == type) != null)
                        if (iPhase.qIMsgs.Count > qIPhaseControl.qIMsgs.Count)
                            qIPhaseControl = iPhase;
                }
                else
                {
                    if (iPhase.qIMsgs.Count > qIPhaseControl.qIMsgs.Count)
                        qIPhaseControl = iPhase;
                }

            }
            return qIPhaseControl;
        }

        /// <summary>
        /// Scans backwards from the entry just before iIndex and returns the nearest earlier phase
        /// of expectedPhase, or null. With the default iIndex of 0 the loop never runs. An index
        /// past the list end throws, and the empty catch turns that into null.
        /// </summary>
        public QIPhaseControl GetPreviousQIPhase(List<QIPhaseControl> qIPhases ,Phase_Type expectedPhase ,int iIndex = 0)
        {
            QIPhaseControl qIPhaseControl = null;
            try
            {
                for (int i = (iIndex - 1); i >= 0; i--)
                {
                    // An Incomplete phase met first ends the search with null, so a match further
                    // back is never reached. This test runs before the type test, so asking for
                    // Incomplete itself also gives null.
                    if (qIPhases[i].PhaseType == Phase_Type.Incomplete)
                    {
                        return qIPhaseControl;
                       
                    }
                    if (qIPhases[i].PhaseType == expectedPhase)
                    {
                        qIPhaseControl = qIPhases[i];
                        break;
                    }
                }
            }
            catch (Exception err)
            {

            }
            return qIPhaseControl;
        }

        /// <summary>
        /// Returns the message that follows startmsg in msgList, in one of three ways. With
        /// ignoreResponse false, it is the next list entry. With ignoreResponse alone, response
        /// packets are skipped. With ignoreResponse and a decoded element, the decoded values are
        /// compared as well. It returns null when startmsg is last or nothing qualifies.
        /// </summary>
        public QIMsg GetImmediateQImsg( List<QIMsg> msgList, QIMsg startmsg, bool ignoreResponse = false, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.NONE)
        {
            QIMsg Resmsg = null;
            // The two ignoreResponse branches start their outer loops at the index whose iMsgInd
            // matches startmsg. The outer loop runs only while that entry is the same object as
            // startmsg, and it stops at the next entry.
            int startindex = msgList.FindIndex(x=> x.iMsgInd == startmsg.iMsgInd);
            if (ignoreResponse && msgDecodedEnum!= MsgDecodedEnum.NONE)
            {
                List<QIMsg> LstQimsg = msgList;
                QIMsgElement gIDmsg = GetQIdecodedElement(startmsg.iMsgElements, msgDecodedEnum);
                // The bound is Count - 1 because the inner loop reads a + 1. A startmsg in the
                // last position therefore yields null.
                for (int i = startindex; i < LstQimsg.Count - 1; i++)
                {
                    bool found = false;
                    if (LstQimsg[i] == startmsg)
                    {

                        for (int a = i; a < LstQimsg.Count - 1; a++)
                        {
                            QIMsgElement AuxDataGIDelement = GetQIdecodedElement(LstQimsg[a + 1].iMsgElements, msgDecodedEnum);
                            // Response packets are stepped over, so only the first non-response
                            // packet after startmsg is judged.
                            if (LstQimsg[a + 1].msgCategory == MsgCategory.ResPkt)
                                continue;
                            // found is never set to true in this method, so this branch is not
                            // taken. The packet is returned only when its decoded value differs
                            // from startmsg's. Equal values, or both elements missing, end the
                            // search with null.
                            if ((AuxDataGIDelement?.DecodedVal == gIDmsg?.DecodedVal) && found)
                            {
                                Resmsg = LstQimsg[a + 1];
                                break;
                            }
                            else if ((AuxDataGIDelement?.DecodedVal != gIDmsg?.DecodedVal))
                            {

                                Resmsg = LstQimsg[a + 1];
                                break;
                            }
                            break;
                        }
                    }
                    else
                        break;
                }
            }
            else if (ignoreResponse)
            {
                List<QIMsg> LstQimsg = msgList;
                for (int i = startindex; i < LstQimsg.Count - 1; i++)
                {

                    if (LstQimsg[i] == startmsg)
                    {

                        for (int a = i; a < LstQimsg.Count - 1; a++)
                        {
                            if (LstQimsg[a + 1].msgCategory == MsgCategory.ResPkt)
                                continue;
                            else
                            {
                                Resmsg = LstQimsg[a + 1];
                                break;
                            }
                        }
                    }
                    else
                        break;
                }
            }
            else
            {
                // Matches by object identity and ignores iMsgInd. When startmsg is last there is
                // no next entry, and the loop keeps scanning to the end before returning null.
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i] == startmsg)
                    {   
                        if(i+1 < msgList.Count)
                        {
                        Resmsg = msgList[i + 1];
                        break;
                        }
                    }
                }
            }
            return Resmsg;
        }

        /// <summary>
        /// Runs the ordered packet checks for the chosen frequency on the negotiation messages.
        /// Optional checks run only when IsOptionalPktchkReq is set. It returns true only when
        /// every check found its packet and response. Every check runs even after one fails, so
        /// each missing packet leaves its own description on testobj.
        /// </summary>
        public bool ValidateNegotiationflowCheck(QITestResult testobj,List<QIMsg> NegPhaseQimsgs ,bool Is128kHz = false,bool IsOptionalPktchkReq = false)
        {   
            bool status = true;
            try
            {
                bool IsPktfnd = false;
               
                // A null or empty list skips all checks and is marked FAIL. The digital ping check
                // marks this same case INCOMPLETE.
                if(NegPhaseQimsgs?.Count>0)
                {
                    // For 128kHz
                    if (Is128kHz)
                    {
                        // Each call looks for a request whose decoded element equals the given
                        // number, and then checks that the next non-response-filtered message has
                        // the expected type.
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Req_FSK_Packet,MsgType.Configuration,MsgDecodedEnum.Next_Transition_time,240, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Req_FSK_Packet, MsgType.Configuration, MsgDecodedEnum.Next_Transition_time, 0, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);

                        if (IsOptionalPktchkReq)
                        {
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Latch_Packet, MsgType.Modulation_Start, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Any_Ask_Packet, MsgType.Next_ping, MsgDecodedEnum.ping_mode, 0, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Req_FSK_Packet, MsgType.Configuration, MsgDecodedEnum.Next_Transition_time, 5, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                        }
                        // The overall PASS or INCOMPLETE is written after all per-check results.
                        // INCOMPLETE means at least one expected request or response was not
                        // captured.
                        if (status)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Verified 128kHz Negotiation flow");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.INCOMPLETE);
                            testobj.UpdateTestDesc("Unable to verify 128kHz Negotiation flow, verify setup and rerun");
                        }
                    }
                    else
                    {
                        // For non 128kHz
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Negotiation_Request, MsgType.Configuration, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Any_Ask_Packet, MsgType.Next_ping_Response, MsgDecodedEnum.ping_mode, 4, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Any_Ask_Packet, MsgType.Ext_Configuration, MsgDecodedEnum.ping_mode, 3, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Ext_Configuration, MsgType.Configuration, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Req_FSK_Packet, MsgType.Configuration, MsgDecodedEnum.Next_Transition_time, 0, out IsPktfnd);
                        UpdateAllPktsFnd(ref status, IsPktfnd);
                        if (IsOptionalPktchkReq)
                        {
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Any_Ask_Packet, MsgType.Next_ping, MsgDecodedEnum.ping_mode, 0, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Req_FSK_Packet, MsgType.Configuration, MsgDecodedEnum.Next_Transition_time, 243, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                            ValidateReqWithOrWithoutResPkt(testobj, NegPhaseQimsgs, MsgType.Any_Fsk_Packet, MsgType.Any_Fsk_Packet, out IsPktfnd);
                            UpdateAllPktsFnd(ref status, IsPktfnd);
                        }
                        if (status)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Verified 360kHz Negotiation flow");
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.INCOMPLETE);
                            testobj.UpdateTestDesc("Unable to verify 360kHz Negotiation flow, verify setup and rerun");
                        }
                    }
                }
                else
                {
                    status = false;
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Couldn't captute negotiation phase packets");
                }
            }
            catch (Exception ex)
            {
                // An exception returns false after logging, and no overall verdict is written.
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, " --> ValidateNegotiationflowCheck()"+ ex?.ToString());
            }

            return status;
        }

        /// <summary>
        /// A one-way latch: once allPktFnd is false it stays false. Starting from true, the found
        /// flags true, false, true leave it false.
        /// </summary>
        public void UpdateAllPktsFnd(ref bool allPktFnd, bool pktFnd)
        {
            if(allPktFnd)
                allPktFnd = pktFnd;
        }

        /// <summary>
        /// Requires three request packets in the digital ping list: Signal_Strength, Identification
        /// and Ext_Identification. Only their presence is checked, not any response. It returns
        /// true only when all three are found.
        /// </summary>
        public bool ValidateDigitalPingflowCheck(QITestResult testobj, List<QIMsg> digitalpingPktList)
        {
            bool status = true;
            try
            {
                bool ispktfnd = false;
                if (digitalpingPktList?.Count > 0)
                {
                    ValidateReqWithOrWithoutResPkt(testobj, digitalpingPktList, MsgType.Signal_Strength, out ispktfnd);
                    UpdateAllPktsFnd(ref status, ispktfnd);
                    ValidateReqWithOrWithoutResPkt(testobj, digitalpingPktList, MsgType.Identification,out ispktfnd );
                    UpdateAllPktsFnd(ref status, ispktfnd);
                    ValidateReqWithOrWithoutResPkt(testobj, digitalpingPktList, MsgType.Ext_Identification,out ispktfnd);
                    UpdateAllPktsFnd(ref status, ispktfnd);

                    if (status)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("Verified digital ping flow");
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc("[INC]:Unable to verify digital ping, verify setup and rerun");
                    }
                }
                else
                {
                    // An empty or null list returns false and is marked INCOMPLETE, not FAIL.
                    status = false;
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("[INC]:Couldn't capture digital ping phase packets");
                }
            }
            catch (Exception ex)
            {
                status = false;
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, " --> ValidateNegotiationflowCheck()" + ex?.ToString());
            }
            return status;
        }

        /// <summary>
        /// Finds the first request packet of recevierMsgType and checks that the response
        /// GetQImessageResponse pairs with it has type transmitterMsgType. The return value and
        /// pktFnd are always equal.
        /// </summary>
        private bool ValidateReqWithOrWithoutResPkt(QITestResult testobj,List<QIMsg> NegPhaseQimsgs, MsgType recevierMsgType, MsgType transmitterMsgType,out bool pktFnd)
        {
            pktFnd = false;
            try
            {
                QIMsg RxPkt = NegPhaseQimsgs.Find(x => (x.msgType == recevierMsgType) && x.msgCategory == MsgCategory.ReqPkt);
                if (RxPkt != null)
                {
                    // The response lookup uses no decoded-element filters and MsgType.Any, so the
                    // type is checked only afterwards. A response of another type counts as
                    // missing.
                    QIMsg TxPkt = GetQImessageResponse(NegPhaseQimsgs, RxPkt, MsgDecodedEnum.NONE, MsgDecodedEnum.NONE, -1, MsgType.Any);
                    // The request is recorded as found even when its response then fails the
                    // check.
                    UpdateTestResultswithMapping(testobj,RxPkt, $"PRx {recevierMsgType}" + $" mesage found at "+StaticHelpers.FormatTime(RxPkt.dStartTime)+" ");
                    if (TxPkt != null && TxPkt.msgType == transmitterMsgType)
                    {
                        pktFnd = true;
                        testobj.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(testobj,TxPkt, $"PTx {transmitterMsgType} response found at " + StaticHelpers.FormatTime(TxPkt.dStartTime));
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc($"[INC]:Couldn't capture response for PRx {recevierMsgType} packet initiated " + $"at {RxPkt.dStartTime}");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc($"[INC]:Couldn't capture PRx {recevierMsgType} packet");
                }
            }
            catch (Exception err)
            {
                // A caught exception is only logged. pktFnd stays false, and the test result is
                // left as it was at the point of the throw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, $"{this.GetType().Name} : ValidateReqWithOrWithoutResPkt() -> ", err);
            }
            return pktFnd;
        }

        /// <summary>
        /// Like the request-and-response overload, but the request is chosen by msgType and an
        /// exact decoded value instead of by category. It also accepts response-category messages
        /// of that type.
        /// </summary>
        private bool ValidateReqWithOrWithoutResPkt(QITestResult testobj, List<QIMsg> NegPhaseQimsgs, MsgType recevierMsgType, MsgType transmitterMsgType, MsgDecodedEnum msgDecEnum,double decodeVal, out bool pktFnd)
        {
            pktFnd = false;
            try
            {
                // The decoded value is compared with == on doubles, so only an exact value
                // matches. An exception raised while this predicate is evaluated is caught below
                // and leaves pktFnd false.
                QIMsg RxPkt = NegPhaseQimsgs.Find(x => x.msgType == recevierMsgType && (x.iMsgElements.GetMsgElement(msgDecEnum).DecodedVal == decodeVal));
                if (RxPkt != null)
                {
                    UpdateTestResultswithMapping(testobj, RxPkt, $"PRx {recevierMsgType} with {msgDecEnum}={decodeVal}" + $" mesage found at "+StaticHelpers.FormatTime(RxPkt.dStartTime) + " ");
                    QIMsg TxPkt =  GetQImessageResponse(NegPhaseQimsgs, RxPkt, MsgDecodedEnum.NONE, MsgDecodedEnum.NONE, -1, MsgType.Any);
                    if (TxPkt != null && TxPkt.msgType == transmitterMsgType)
                    {
                        pktFnd = true;
                        testobj.UpdateTestResult(TestResult.PASS);
                        UpdateTestResultswithMapping(testobj, TxPkt, $"PTx {transmitterMsgType} response" +" found at "+StaticHelpers.FormatTime(TxPkt.dStartTime));
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.UpdateTestDesc($"[INC]:Couldn't capture response for PRx {recevierMsgType} "+$"with {msgDecEnum}={decodeVal} packet initiated "+$"at {RxPkt.dStartTime}");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc($"[INC]:Couldn't capture PRx {recevierMsgType} packet");
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, $"{this.GetType().Name} : ValidateReqWithOrWithoutResPkt() -> ", err);
            }
            return pktFnd;
        }

        /// <summary>
        /// Presence-only check: the first request packet of recevierMsgType is enough to pass. The
        /// type is written using its enum description.
        /// </summary>
        private bool ValidateReqWithOrWithoutResPkt(QITestResult testobj, List<QIMsg> NegPhaseQimsgs, MsgType recevierMsgType, out bool pktFnd)
        {
            pktFnd = false;
            try
            {
                QIMsg RxPkt = NegPhaseQimsgs.Find(x => x.msgType == recevierMsgType && x.msgCategory == MsgCategory.ReqPkt);
                if (RxPkt != null)
                {
                    pktFnd = true;
                    testobj.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(testobj, RxPkt, "PRx " + EnumHelper.GetEnumDescription(recevierMsgType, true) + " message found at " + StaticHelpers.FormatTime(RxPkt.dStartTime));
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.UpdateTestDesc("[INC]:Couldn't capture PRx " + EnumHelper.GetEnumDescription(recevierMsgType, true) + " packet");
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, $"{this.GetType().Name} : ValidateReqWithOrWithoutResPkt() -> ", err);
            }
            return pktFnd;
        }

        /// <summary>
        /// Counts messages that carry a Control_Error_Value, in list order, until noOfCEPkts of
        /// them are seen. It tracks the largest and smallest absolute values among them. Example:
        /// with noOfCEPkts 3 and values 3, -7, 5, maxVal is 7, minVal is 3 and the result is true.
        /// The counted messages need not be adjacent, because messages without the element are
        /// skipped.
        /// </summary>
        public bool GetMaxAbsValueOfConsecutiveXCE(List<QIMsg> LstXCEPkt, int noOfCEPkts, QITestResult testResult, out double maxVal,out double minVal)
        {
            // The starting values mean that, when no element is found, maxVal stays
            // Double.MinValue and minVal stays Double.MaxValue. If the target count is not
            // reached, the two hold the extremes of the packets seen so far.
            maxVal = Double.MinValue;
            minVal = Double.MaxValue;
            int count = 0;
            bool bPktfnd = false;
            try
            {
                // This checks only the list length. A list long enough, but with too few decoded
                // values, is caught by the bPktfnd test after the loop.
                if (LstXCEPkt != null && LstXCEPkt.Count < noOfCEPkts)
                {
                    testResult.UpdateTestResult(TestResult.INCOMPLETE);
                    testResult.UpdateTestDesc($"[INC]:{noOfCEPkts} Extended control error packet was not found");
                }
                else
                {
                    
                    QIMsg XceMsg = LstXCEPkt.First();
                    // The first message is mapped as the start of the window whether or not it
                    // carries the control error element.
                    UpdateTestResultswithMapping(testResult, XceMsg);

                    testResult.UpdateTestDesc("1st XCE packet found at "+StaticHelpers.FormatTime(XceMsg.dStartTime));

                    foreach (QIMsg msg in LstXCEPkt)
                    {
                        var temp = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                        if (temp != null)
                        {
                            maxVal = Math.Max(maxVal, Math.Abs(temp.DecodedVal));
                            minVal = Math.Min(minVal, Math.Abs(temp.DecodedVal));
                            count++;
                        }
                        // The test runs on every message, so the loop stops right at the message
                        // that completes the count and maps it as the window end.
                        if (count == noOfCEPkts)
                        {
                            UpdateTestResultswithMapping(testResult,msg);
                            testResult.UpdateTestDesc($"{noOfCEPkts}th XCE packet found at {StaticHelpers.FormatTime(msg.dStartTime)}");

                            bPktfnd = true;
                            break;
                        }

                    }
                    if (!bPktfnd)
                    {
                        testResult.UpdateTestResult(TestResult.INCOMPLETE);
                        testResult.UpdateTestDesc($"[INC]:{noOfCEPkts} Extended control error with "+$"Control_Error_Value packet was not found");
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{System.Reflection.MethodBase.GetCurrentMethod().Name}-{ex}");
            }
            return bPktfnd;
        }

        /// <summary>
        /// Twake is the start-time difference between the ping detect message and the next message.
        /// It passes only strictly inside 0.019 to 0.064. Example: start times of 1.000 and 1.030
        /// give 0.030 and PASS; exactly 0.064, or a negative gap, gives FAIL.
        /// </summary>
        public void VerifyTwake(QITestResult testobj, QIMsg pingdetect,QIMsg nextMsg)
        {
            
            double Twake = nextMsg.dStartTime - pingdetect.dStartTime;
            if (Twake > 0.019 && Twake < 0.064)//19ms<Twake<64ms
                testobj.UpdateTestResult(TestResult.PASS);
            else
                testobj.UpdateTestResult(TestResult.FAIL);

            UpdateTestResultswithMapping(testobj,
                                pingdetect.GlobalPktIndex,
                                pingdetect.dStartTime,
                                nextMsg.dStartTime,
                                $"Measured twake is " + StaticHelpers.FormatTime(Twake));
        }

        /// <summary>
        /// Prefers a Completed phase with the given frequency and type, and sets hasValidPkts only
        /// in that case. Otherwise it falls back to the first phase with the same frequency and
        /// type, or null, with hasValidPkts false.
        /// </summary>
        public QIPhaseControl GetExpectedQiPhase(List<QIPhaseControl> phaseControlList,Phase_Type phaseType,OperatingFrequency opFreq, out bool hasValidPkts)
        {
            hasValidPkts = false;
            QIPhaseControl qIPhase = null;

            qIPhase = phaseControlList.Find(x => x.operatingFreq == opFreq && x.PhaseType == phaseType && x.status == Status.Completed);

            if (qIPhase != null)
                hasValidPkts = true;
            else
                qIPhase = phaseControlList.Find(x => x.operatingFreq == opFreq && x.PhaseType == phaseType);

            return qIPhase;
        }

        /// <summary>
        /// Searches the packet list for the expected packet and updates the test result.
        /// </summary>
        /// <param name="PktList">List of packet to be parsed</param>
        /// <param name="ExpMsgType">Expected message type</param>
        /// <param name="ExpPldParam">Expected payload parameter</param>
        /// <param name="ExpPldValue">Expected payload value</param>
        /// <param name="ExpTestRes">Variable to be updated</param>
        /// <param name="startIndex">start index wrt PktList index</param>
        /// <param name="stopIndex">stop index wrt PktList</param>
        /// <param name="PktFnd">status - default as false</param>
        /// <param name="addtionalDesc">Any description which needs to be added</param>
        /// <param name="isLast">To start searching reverse from stopIncex</param>
        /// <returns>QIMsg packet which has satisfied the condition else null</returns>
        public QIMsg ValidatePacket(List<iMsg> PktList, MsgType ExpMsgType, MsgDecodedEnum ExpPldParam, int ExpPldValue,
           QITestResult ExpTestRes, int startIndex, int stopIndex, out bool PktFnd,string addtionalDesc ="",bool isLast = true, MsgCategory msgCategory = MsgCategory.Any)
        {
            PktFnd = false;
            QIMsg pktToFnd = null;
            string sMessage = $"{ExpMsgType}";
            // With a payload parameter the search is made by value and isLast is not used, because
            // the call passes false. Without one, only the type is matched and isLast is passed
            // on.
            if (ExpPldParam != MsgDecodedEnum.NONE)
            {
                QIMsgElement msgElementGotback;
                pktToFnd = GetExpectedQIMessage(PktList, ExpMsgType, ExpPldParam, ExpPldValue, out msgElementGotback, startIndex, stopIndex, false, msgCategory);
                // The expected value is shown in hex, so 10 appears as "0xA".
                sMessage = $"{ExpMsgType} with {ExpPldParam}=0x" + ExpPldValue.ToString("X");
            }
            else
            {
                pktToFnd = GetExpectedQIMessage(PktList, ExpMsgType, startIndex, stopIndex, isLast, msgCategory);
            }
            if (pktToFnd != null)
            {
                ExpTestRes.UpdateTestResult(TestResult.PASS);
                PktFnd = true;
                // The found time is written as raw seconds here, not through FormatTime as in the
                // other checks.
                UpdateTestResultswithMapping(ExpTestRes, pktToFnd, sMessage + " " + addtionalDesc + " packet found" + $" at {pktToFnd.dStartTime} s");
            }
            else
            {
                ExpTestRes.UpdateTestResult(TestResult.INCOMPLETE);
                ExpTestRes.UpdateTestDesc("[INC]:" + sMessage + " packet is missing");
            }
            return pktToFnd;
        }

        /// <summary>
        /// Both overloads set the outs to null first. The 360kHz packet stays null unless a 128kHz
        /// packet is found, because it is searched only after one.
        /// </summary>
        public void UpdateAssertionMsg(QIvalidationhelper QiPktData,out AssersionMsg _128kHzAssertion,out AssersionMsg _360kHzAssertion)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            List<iMsg> TotalMsgList = QiPktData.allmgs;
            _128kHzAssertion = GetRequiredPackets(TotalMsgList, ref _360kHzAssertion);
        }

        public void UpdateAssertionMsg(List<iMsg> totalMsgLst, out AssersionMsg _128kHzAssertion, out AssersionMsg _360kHzAssertion)
        {
            _128kHzAssertion = null;
            _360kHzAssertion = null;
            List<iMsg> TotalMsgList = totalMsgLst;
            _128kHzAssertion = GetRequiredPackets(TotalMsgList, ref _360kHzAssertion);
        }

        /// <summary>
        /// Looks for the 128kHz Mode_Control_Packet across the whole list. When one is found, it
        /// looks for the 360kHz one starting from that packet's iMsgInd and returns the 128kHz
        /// result.
        /// </summary>
        private AssersionMsg GetRequiredPackets(List<iMsg> TotalMsgList,ref AssersionMsg _360kHzAssertion)
        {
            
            AssersionMsg _128kHzAss = null;
           
            int startIndex = 0;
            int stopIndex = TotalMsgList.Count;
            _128kHzAss = GetOpFreqAssertionMsg(TotalMsgList, MsgType.Mode_Control_Packet, OperatingFrequency.OP_Freq_128kHz, startIndex, stopIndex, true);
            if (_128kHzAss != null)
            {
                // The 128kHz packet's iMsgInd is passed as the start index, so the 360kHz search
                // is limited to messages from that point on.
                startIndex = _128kHzAss.iMsgInd;
                _360kHzAssertion = GetOpFreqAssertionMsg(TotalMsgList, MsgType.Mode_Control_Packet, OperatingFrequency.OP_Freq_360kHz, startIndex, stopIndex, true);
            }
            return _128kHzAss;
        }
    }
}

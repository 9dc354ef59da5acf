/*
 * Validation helpers that check captured Qi message traces, recording each verdict on a
 * QITestResult. They sort message types, time device messages against the next reply, and find
 * runs of stable XCE readings. They also locate electronic-load steps and their XCE assertions,
 * walk the cloak enter and exit exchanges, and search lists for ordered runs of message types or
 * for the phase that holds an assertion. The methods share no fields. They read the message, phase
 * and assertion lists they are given, plus the QIvalidationhelper. GetListOfQImsgSequencefromList
 * builds its result by calling GetQImsgSequencefromList once per wanted occurrence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Returns true for exactly twelve message types, grouped in pairs by test family. Every
        /// other MsgType gives false.
        /// </summary>
        public bool isS_ADT(MsgType S_ADT)
        {
            switch (S_ADT)
            {
                case MsgType.CommTestADTs:
                case MsgType.CommTestADTtp:

                case MsgType.ExtTestADTpc:
                case MsgType.ExtTestADTc:

                case MsgType.CapTestADTs:
                case MsgType.CapTestADTp:

                case MsgType.RCC_ADT1:
                case MsgType.RCC_ADT30:

                case MsgType.OCM_dut_Cooling:
                case MsgType.OCM_Receiver_Cooling:

                case MsgType.Generic_Packet1:
                case MsgType.Generic_Packet2:

                    return true;
            }
            return false;
        }


        public bool Verify_EDS_Ttds(QITestResult test, List<QIMsg> qiMsg)
        {
            bool result = false;
            try
            {
                int i = 0;
                while (i < qiMsg.Count)
                {
                    i++;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,  System.Reflection.MethodBase.GetCurrentMethod().Name+ex);
            }

            return result;

        }

        /// <summary>
        /// A null SADT2 is reported as MissingMessage before the header is looked at. Otherwise the
        /// verdict depends only on whether Header equals 0x12. Any exception is logged, and the
        /// test result is left as it was.
        /// </summary>
        public void ValidateCertificateHeader(QITestResult itest2, byte Header, QIMsg SADT2)
        {
            try
            {
                if (SADT2 == null)
                {
                    itest2.UpdateTestResult(TestResult.MissingMessage);
                    itest2.UpdateTestDesc("SADT packet not found in CERTIFICATE sequence");
                    return;
                }
                if (Header == 0x12)
                {
                    itest2.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest2, SADT2, "Certificate response starts with header 0x12");
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.FAIL);
                    UpdateTestResultswithMapping(itest2, SADT2, "Certificate response does not starts with header 0x12");
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    StaticHelpers.GetCurrentClassMethodName(null) + ex);
            }
        }

        /// <summary>
        /// Walks the packet list, pairing each non-tester message with the next non-tester reply,
        /// and adds one "verify Tdts sequence" sub-test to test for each pair. A pair passes when
        /// the start-time gap is below 5. The itest argument is replaced by a new QITestResult for
        /// each pair.
        /// </summary>
        public bool verifyEDSTdts(QITestResult test, QITestResult itest, List<QIMsg> EDSPacket)
        {
            bool result = false;
            int i = 0;
            int responseIndx = 0;


            while (i < EDSPacket.Count)
            {
                // Tester messages never start a pair, so the scan moves past them.
                if (EDSPacket[i].IsTesterMsg)
                {
                    i++;
                    continue;
                }

                //handle Power Control Hold Off

                if (i + 1 < EDSPacket.Count && !EDSPacket[i + 1].IsTesterMsg
                    && EDSPacket[i + 1].msgType != MsgType.Power_Control_Hold_off
                    && !(EDSPacket[i + 1].msgType == MsgType.Power_Control))
                {
                    responseIndx = i + 1;
                }
                else if (i + 2 < EDSPacket.Count && !EDSPacket[i + 2].IsTesterMsg &&
                         EDSPacket[i + 1].msgType != MsgType.Power_Control_Hold_off && !(EDSPacket[i+1].msgType==MsgType.Power_Control))
                {
                        responseIndx = i + 2;
                }
                else
                {
                    i++;
                    continue;
                }
                
                var measured = EDSPacket[responseIndx].dStartTime - EDSPacket[i].dStartTime;
                itest = new QITestResult("verify Tdts sequence");
                itest.UpdateTestResult(measured< 5? TestResult.PASS : TestResult.FAIL);
                UpdateTestResultswithMapping(itest, EDSPacket[i].GlobalPktIndex, EDSPacket[i].dStartTime, EDSPacket[responseIndx].dStartTime,
                        $"{EDSPacket[i].msgType} - {EDSPacket[responseIndx].msgType} Measured Tdts= {StaticHelpers.FormatTime(measured, Units.SECONDS)} ");
                test.AddTest(itest);
                // The reply becomes the next request. With device messages A, B, C in a row, the
                // pairs checked are A-B, then B-C.
                i = responseIndx;
            }
            return result;
        }

        /// <summary>
        /// Finds the first run of consecutiveUpTo XCE messages whose XsquiggleDisplacement lies
        /// within plus or minus lessOrEqualValue. It returns the iMsgInd of the run's last message
        /// and sets start and end to the run's ends. For example, with a limit of 3, a run of 3 and
        /// displacements 5, 2, -3, 1, 4, the run is entries 1 to 3, so entry 3's iMsgInd is
        /// returned. If no run is found it returns -1, and marks itest MissingMessage only when
        /// UpdateItest is true.
        /// </summary>
        public int IsconsecutiveXCE(QITestResult itest, out QIMsg start, out QIMsg end, List<QIMsg> XceList,int lessOrEqualValue, int consecutiveUpTo, bool UpdateItest = true)
        {
            start = null;
            end = null;
            if (XceList != null && XceList.Count >= consecutiveUpTo)
            {
                // The upper bound leaves room for a full window, so the index p never passes the
                // end of the list.
                for (int i = 0; i <= XceList.Count - consecutiveUpTo; i++)
                {
                    if (XceList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.XsquiggleDisplacement).DecodedVal <= lessOrEqualValue &&
                        XceList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.XsquiggleDisplacement).DecodedVal >= lessOrEqualValue * -1)
                    {
                        start = XceList[i];
                        for (int p = i + 1; p < i + consecutiveUpTo; p++)
                        {
                            if (XceList[p].iMsgElements.GetMsgElement(MsgDecodedEnum.XsquiggleDisplacement).DecodedVal > lessOrEqualValue ||
                                XceList[p].iMsgElements.GetMsgElement(MsgDecodedEnum.XsquiggleDisplacement).DecodedVal < lessOrEqualValue * -1)
                            {
                                break;
                            }
                            else if (p == i + (consecutiveUpTo - 1))
                            {
                                end= XceList[p];
                                return XceList[p].iMsgInd;
                            }
                        }

                    }
                }
                if (UpdateItest)
                {
                    itest.UpdateTestResult(TestResult.MissingMessage);
                    itest.UpdateTestDesc($@"{consecutiveUpTo} stable XCE packets were not found");
                }
                
                return -1;
            }
            else
            {
                // A null list, or one shorter than the wanted run, gets a different message from
                // the case where a long enough list has no stable run.
                if (UpdateItest)
                {
                    itest.UpdateTestResult(TestResult.MissingMessage);
                    itest.UpdateTestDesc("Stable XCE packet's were not found");
                }
                return -1;
            }
        }
        
        
        /// <summary>
        /// Counts Signal messages whose iMsgInd is lower than the given signal's. The result is
        /// true when there are two or more such earlier signals.
        /// </summary>
        public bool isSecondPing(QIvalidationhelper QIPktData, QIMsg signal)
        {
            AssersionMsg CoilPlacement =
                QIPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.DisplaceCoil);
            List<QIMsg> signalList = QIPktData.qIMsgs.FindAll(x => x.msgType == MsgType.Signal && x.iMsgInd < signal.iMsgInd);
            if (signalList.Count >= 2)
                return true;

            return false;
        }

        /// <summary>
        /// Asks GetExpectedQIphase for the ExtTest_exit_EOC phase with a PowerTransferRequest. In
        /// that phase it looks for a receiver-response PowerTransferRequest, not from the tester,
        /// whose Control element has ParamValue 0. On PASS it returns the phase, and on either
        /// failure it returns null.
        /// </summary>
        public QIPhaseControl verifyPtxEOPCLoak(QITestResult itest, QIvalidationhelper QiPktData)
        {
            var cloakPhase = GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ExtTest_exit_EOC, 0, 0,
                MsgType.PowerTransferRequest, 0);

            if (cloakPhase != null)
            {
                var eop = cloakPhase.qIMsgs.Find(x => x.msgType == MsgType.PowerTransferRequest &&
                                                                                     x.IsTesterMsg == false && x.msgCategory ==MsgCategory.ReceiverResponse &&
                                                                                     x.iMsgElements.GetMsgElement( MsgDecodedEnum.Control).ParamValue == 0);
                    
                if (eop != null)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    return cloakPhase;
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("PTX sent EOP/Cloak packet was not found, verify & rerun");
                    return null;
                }
            }
            else
            {
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("PTX sent cloak phase was not found, verify & rerun");
                return null;
            }
        }


        /// <summary>
        /// Each phase must contain a PowerTransferRequest whose Control value is 6 and a PTx
        /// response pattern after it. The first phase that breaks either rule ends the check with
        /// FAIL or MissingMessage.
        /// </summary>
        public bool verify_5CloakPhaseEnter(QITestResult itest, List<QIPhaseControl> pRXCLoakPhases,
            bool isInconclusive = false)
        {
            QIMsg  PRX_ASK = null, responsePattern = null;
            foreach (var phase in pRXCLoakPhases)
            {
              PRX_ASK = GetExpectedQIMessage(phase.qIMsgs, MsgType.PowerTransferRequest, MsgDecodedEnum.Control);
                if (PRX_ASK != null && PRX_ASK.iMsgElements.GetMsgElement(MsgDecodedEnum.Control).ParamValue == 6)
                {
                    responsePattern = getPTXResponsePattern(phase.qIMsgs, PRX_ASK);
                    if (responsePattern == null)
                    {
                        itest.UpdateTestResult(TestResult.FAIL);
                        UpdateTestResultswithMapping(itest,responsePattern,"Response for Cloak packet was not found"+ StaticHelpers.FormatTime(PRX_ASK.dStartTime, Units.SECONDS));
                        return false;
                    }
                }
                else
                {
                    itest.UpdateTestResult(TestResult.MissingMessage);
                    itest.UpdateTestDesc("ASK CLOAK packet was not found, verify setup and rerun");
                    return false;
                }
            }
            // A FAIL already on itest, even one set by an earlier check, blocks the PASS here. In
            // that case the method returns false.
            if (itest.TestResult != TestResult.FAIL)
            {
                itest.UpdateTestResult(TestResult.PASS);
                // The pass is mapped to the last response pattern found. If there is none, it
                // falls back to the last ASK packet, then to the first message of the first phase.
                UpdateTestResultswithMapping(itest, responsePattern?? PRX_ASK ?? pRXCLoakPhases[0].qIMsgs.First(), "PTx Responded for ASK CLOAK");
                return true; ;
            }
            return false;
        }

        /// <summary>
        /// Takes the PowerTransferRequest found by GetExpectedQIMessage in the exit phase and
        /// requires its category to be PowerElement. It then passes only if GetQImessageResponse
        /// finds a PowerCommand reply, which is mapped as the evidence.
        /// </summary>
        public bool verify_PtxCloakPhaseExitByresponse(QITestResult itest, QIPhaseControl exitCloakPhase)
        {
            var eop = GetExpectedQIMessage(exitCloakPhase.qIMsgs, MsgType.PowerTransferRequest,
                MsgDecodedEnum.Control);
            if (eop != null && eop.msgCategory == MsgCategory.PowerElement)
            {
                var atn = GetQImessageResponse(exitCloakPhase.qIMsgs, MsgType.PowerCommand, 0);
                if (atn != null)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                    UpdateTestResultswithMapping(itest, atn, "ATN response for EOP Packet found");
                    return true;
                }
                else
                {
                    itest.UpdateTestDesc("Ack response for EOP Packet was not found");
                    itest.UpdateTestResult(TestResult.MissingMessage);
                    return false;
                }
            }
            else
            {
                itest.UpdateTestDesc("EOP/cloak was not found , verify & rerun");
                itest.UpdateTestResult(TestResult.MissingMessage);
                return false;
            }
        }

        /// <summary>
        /// Checks a four-step chain inside the exit phase, and each step depends on the one before
        /// it. A Report with RequestedVal 2 must get an ACK/NAK reply. A Get_Request with
        /// RequestParam 0 must then get a reply of type PTXid. The first missing link sets
        /// MissingMessage with its own description. Only a complete chain gives PASS.
        /// </summary>
        public bool verify_CloakPhaseExitSequence(QITestResult itest, QIPhaseControl exitCloakPhase)
        {
            var peripheralID_4 = GetExpectedQIMessage(exitCloakPhase.qIMsgs,
                MsgType.Report, MsgDecodedEnum.RequestedVal, 2);
            if (peripheralID_4 != null)
            {
                var ack_peripheral_id_4 = GetQImessageResponse(exitCloakPhase.qIMsgs, peripheralID_4,MsgDecodedEnum.ACKNAK);
                if (ack_peripheral_id_4 != null)
                {
                    var etcGetRequest =
                        GetExpectedQIMessage(exitCloakPhase.qIMsgs, MsgType.Get_Request,
                            MsgDecodedEnum.RequestParam, 0);
                    if (etcGetRequest != null)
                    {
                        var response_GetPTXID_Request = GetQImessageResponse(exitCloakPhase.qIMsgs, etcGetRequest,
                              MsgDecodedEnum.ACKNAK);

                        // The reply must be of type PTXid. Any other type of reply counts the same
                        // as no reply.
                        if (response_GetPTXID_Request != null && response_GetPTXID_Request.msgType == MsgType.PTXid)
                        {
                            itest.UpdateTestResult(TestResult.PASS);

                            return true;
                        }
                        else
                        {
                            itest.UpdateTestDesc(
                                "PTX_XID response for GetRequest PTX_XID packet was not found, verify & rerun");
                            itest.UpdateTestResult(TestResult.MissingMessage);
                            return false;
                        }
                    }
                    else
                    {
                        itest.UpdateTestDesc("GetRequest for PTXID packet was not fond, verify & rerun");
                        itest.UpdateTestResult(TestResult.MissingMessage);
                        return false;
                    }
                }
                else
                {
                    itest.UpdateTestDesc("ACk respons for PRX report message is missing, verify & rerun");
                    itest.UpdateTestResult(TestResult.MissingMessage);
                    return false;
                }
            }
            else
            {
                itest.UpdateTestDesc("Report packet was not found. verify & rerun");
                itest.UpdateTestResult(TestResult.MissingMessage);
                return false;
            }
        }

        /// <summary>
        /// Returns the ICount-th message of the given type in the phase, counting from 1. If there
        /// are fewer matches, it returns the last match. For example, with ICount 2 and three
        /// matches, the first match raises returnCount to 2 and the second match stops the loop. A
        /// null phase or no match gives null.
        /// </summary>
        public QIMsg GetExpectedPacketfromPhase(QIPhaseControl qIPhase, MsgType expectedMsg, int ICount = 1)
        {
            int returnCount = 1;
            QIMsg returnMessage = null;
            if (qIPhase != null)
            {
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == expectedMsg)
                    {
                        returnMessage = qIPhase.qIMsgs[i];

                        if (ICount > returnCount)
                        { returnCount++; }
                        else
                        {
                            break;
                        }
                    }
                }
            }

            return returnMessage;
        }

        

        /// <summary>
        /// Finds the last ETest assertion in expectedMode whose EloadValue equals LoadVal, and
        /// returns an XCE assertion (XsquiggleX or XsquiggleXY) next to that load step. With
        /// isPrecheck set, it returns the last XCE before the step. Otherwise it returns the first
        /// XCE after it. Any exception is swallowed and gives null.
        /// </summary>
        public AssersionMsg getXceStableOrXceTimeoutOnLoad(List<AssersionMsg> filterAssersionAfterExecount,
           
            EloadMode expectedMode,  int  LoadVal = -1,bool isPrecheck =false)
        {
            AssersionMsg expectedLoad = null;
            AssersionMsg returnedAssr= null;

            Func<AssersionMsg, bool> isExpectedCondition = x => x.msgCategory == MsgCategory.ETest
                                                                  && x.eloadMode ==
                                                                  expectedMode; 

            Func<AssersionMsg, bool> isExpectedCondition_2 = x =>
                x.msgType== MsgType.XsquiggleX || x.msgType == MsgType.XsquiggleXY;

            try
            {
                expectedLoad = filterAssersionAfterExecount.FindLast(x =>
                    isExpectedCondition(x) && x.EloadValue == LoadVal);
                if (expectedLoad != null)
                {
                    if (isPrecheck)
                    {

                       // The precheck window starts at the latest earlier load step with a
                       // different value. This keeps readings from older load levels out of the
                       // result.
                       var beforeExpectedLoad = filterAssersionAfterExecount.FindLast(x =>
                            isExpectedCondition(x) && x.iMsgInd < expectedLoad.iMsgInd && x.EloadValue!=LoadVal);
                        
                        if (beforeExpectedLoad != null)
                           returnedAssr = filterAssersionAfterExecount.FindLast(x =>
                                isExpectedCondition_2(x) && x.iMsgInd> beforeExpectedLoad.iMsgInd && x.iMsgInd<expectedLoad.iMsgInd);
                        else
                            returnedAssr = filterAssersionAfterExecount.FindLast(x =>
                                isExpectedCondition_2(x) && x.iMsgInd < expectedLoad.iMsgInd);
                    }
                    else
                    {
                        // After the step, the search stops at the next ETest assertion with a
                        // different load value. An XCE logged under the following load level is
                        // therefore not returned.
                        var afterExpectedLoad = filterAssersionAfterExecount.Find(x =>
                            isExpectedCondition(x) && x.iMsgInd > expectedLoad.iMsgInd && x.EloadValue != LoadVal);
                        
                        if(afterExpectedLoad!= null)
                            returnedAssr =filterAssersionAfterExecount.Find(x =>
                                isExpectedCondition_2(x) && x.iMsgInd > expectedLoad.iMsgInd && x.iMsgInd < afterExpectedLoad.iMsgInd);
                        else
                            returnedAssr = filterAssersionAfterExecount.Find(x =>
                                isExpectedCondition_2(x) && x.iMsgInd > expectedLoad.iMsgInd);
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnedAssr;
        }

        /// <summary>
        /// Scans ETest assertions in the given mode for an EloadValue exactly equal to load_mA, as
        /// a double equality. It returns the match with zero-based occurrence msgOccurenceInd, or
        /// the last match if there are fewer. A positive stopInd limits the scan to the indices
        /// below it. Zero or a negative value scans the whole list.
        /// </summary>
        public AssersionMsg Get_ExactloadMessageIn_mA(List<AssersionMsg> imsglist, double load_mA, EloadMode eloadMode = EloadMode.CC_Mode,
            int stopInd = -1, int msgOccurenceInd=0)
        {
            AssersionMsg returnedvar = null;
            try
            {
                int count = 0;
                int tempInd = imsglist.Count;
                if (stopInd > 0) tempInd = stopInd;
                for (int i = 0; i < tempInd; i++)
                {
                    if (imsglist[i].msgCategory == MsgCategory.ETest)
                    {
                        if (imsglist[i].eloadMode == eloadMode)
                        {
                            if (imsglist[i].EloadValue == load_mA)
                            {
                                returnedvar = imsglist[i];
                                // Earlier matches are kept in returnedvar while counting. That is
                                // why a too-high msgOccurenceInd still yields the final match
                                // instead of null.
                                if (count < msgOccurenceInd)
                                {
                                    count++;
                                    continue;
                                }

                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,"Get_ExactloadMessageIn_mA() " + e);

            }

            return returnedvar;
        }
        /// <summary>
        /// Builds a list of ping phases, each followed by its Qi network phase, from the phases
        /// after a starting point. Without is360, the start is the first phase holding a Signal
        /// message after the coil-displacement assertion. With is360, it is the ID_Auth phase that
        /// GetExpectedQIphase returns. A missing coil assertion only updates the description, and
        /// the result is then empty.
        /// </summary>
        public List<QIPhaseControl> SortingPingAndDetach_QiMssg(QITestResult testobj, QIvalidationhelper QIPktData,bool is360=false)
        {
            AssersionMsg placeCoil =
                QIPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.DisplaceCoil);
            List<QIPhaseControl> returnList = new List<QIPhaseControl>();
            List<QIPhaseControl> newlist = new List<QIPhaseControl>();
           
            if (is360 ==false)
            {
                if (placeCoil != null)
                {
                    foreach (var phase in QIPktData.QIPhaseControl)
                    {
                        var signal = phase.qIMsgs.Find(x =>
                            x.iMsgInd > placeCoil.iMsgInd && x.msgType == MsgType.Signal);

                        if (signal != null)
                        {
                            newlist = QIPktData.QIPhaseControl.FindAll(x =>
                                x.index > phase.index && (x.PhaseType==Phase_Type.PhysicalPing || x.PhaseType==Phase_Type.QiNetwork));
                            break;
                        }        
                    }
                }
                else
                    testobj.UpdateTestDesc("Coil place assertion was not found, verify setup and rerun");
            }
            else
            {
                var ID_128Phase = GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.ID_Auth);
                if (ID_128Phase != null)
                    newlist = QIPktData.QIPhaseControl.FindAll(x =>
                        x.index > ID_128Phase.index && (x.PhaseType == Phase_Type.PhysicalPing || x.PhaseType == Phase_Type.QiNetwork));
            }

            // A QiNetwork phase at the head of the list has no ping before it, so it is dropped
            // and the list starts on a PhysicalPing.
            if (newlist.Count > 0)
                if (newlist[0].PhaseType == Phase_Type.QiNetwork)
                    newlist.RemoveRange(0, 1);

            // The extra i++ makes the loop advance two entries per pass. Each pass therefore takes
            // one ping and, when the very next entry is QiNetwork, that network phase too.
            for (int i = 0; i < newlist.Count; i++)
            {
                if (newlist[i] != null && newlist[i].PhaseType == Phase_Type.PhysicalPing)
                {
                    returnList.Add(newlist[i]);
                    if((i+1) < newlist.Count && newlist[i+1].PhaseType == Phase_Type.QiNetwork)
                        returnList.Add(newlist[i+1]);
                }
                i++;
            }

            return returnList;
        }

        /// <summary>
        /// Returns the iOccur-th (zero-based) run of consecutive messages whose types match
        /// Qimsgtype in order, searching a copy so the caller's list is unchanged. Matched runs do
        /// not overlap. For example, with types [A,B], the list [A,C,A,B,A,B] and iOccur 1, the
        /// window at 0 fails, the run at 2 is skipped as occurrence 0, and the run at 4 is
        /// returned. If nothing is found, an empty list is returned.
        /// </summary>
        public List<QIMsg> GetQImsgSequencefromList(List<QIMsg> qIMsgslist, List<MsgType> Qimsgtype,out List<MsgType> missingmsgTypes, int iOccur = 0, bool ignoreResponse = false)
        {
            List<QIMsg> resultList = new List<QIMsg>();
            missingmsgTypes = new List<MsgType>();
            List<QIMsg> cloned = new List<QIMsg>();
            List<QIMsg> tempresultList = new List<QIMsg>();
            try
            {
                cloned.AddRange(qIMsgslist);
                //QIMsg sequence
                if (Qimsgtype.Count > 0)
                {
                    // Dropping receiver responses first lets a request sequence match even when
                    // replies sit between its messages.
                    if (ignoreResponse)
                        cloned.RemoveAll(x => x.msgCategory == MsgCategory.ReceiverResponse);
                    var occurence = 0;
                    int i = 0;
                    while (i < cloned.Count)
                    {
                        // missingmsgTypes is refilled with every wanted type on each pass. Matched
                        // types are then removed, so after a failed window it holds the types that
                        // did not line up.
                        missingmsgTypes.AddRange(Qimsgtype);
                        //find the first message in qimsgtypes.
                        int j = cloned.FindIndex(i, x => x.msgType == Qimsgtype[0]);

                        if (j >= 0)
                        {
                            //compare the index count with qi
                            if (cloned.Count >= Qimsgtype.Count)
                            {
                                // When the run would go past the end of the list, only the tail is
                                // compared. The tail is returned, shorter than Qimsgtype, if every
                                // message in it matches. Otherwise an empty list is returned.
                                // Callers that need a full run must check the count.
                                if (cloned.Count < j + Qimsgtype.Count)
                                {
                                    resultList = cloned.GetRange(j, (cloned.Count - j));
                                    bool isEntireresultListFound = true;
                                    for (int l = 0; l < resultList.Count; l++)
                                    {
                                        if (resultList[l].msgType == Qimsgtype[l])
                                        {
                                            missingmsgTypes.Remove(Qimsgtype[l]);
                                        }
                                        else
                                            isEntireresultListFound = false;
                                    }

                                    if (isEntireresultListFound)
                                    {
                                        tempresultList.AddRange(resultList);
                                        return tempresultList;

                                    }
                                    else
                                        return tempresultList;
                                }
                                else
                                {
                                    resultList = cloned.GetRange(j, Qimsgtype.Count);

                                    for (int k = 0; k < Qimsgtype.Count; k++)
                                    {
                                        if (resultList[k].msgType == Qimsgtype[k])
                                        {
                                            missingmsgTypes.Remove(Qimsgtype[k]);
                                        }
                                    }
                                    if (missingmsgTypes.Count == 0)
                                    {
                                        // Scanning resumes after the matched run, so the next
                                        // occurrence cannot share messages with this one.
                                        i = j + Qimsgtype.Count;
                                        if (occurence < iOccur)
                                        {
                                            occurence++;
                                            missingmsgTypes.Clear();
                                            continue;
                                        }
                                        else
                                        {
                                            tempresultList.AddRange(resultList);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        i++;
                                        missingmsgTypes.Clear();
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Warning, "QIHelper-> GetQImsgSequencefromList()" + ex);
            }

            return tempresultList;
        }
        /// <summary>
        /// Collects full-length matching runs by calling GetQImsgSequencefromList with iOccur set
        /// to 0, 1, 2 and so on. Runs shorter than msgTypes are discarded. A negative
        /// UptoElementsInLists tries as many occurrences as could fit in the list. Otherwise it
        /// tries exactly that many. Each call searches again from the start of the list.
        /// </summary>
        public List<List<QIMsg>> GetListOfQImsgSequencefromList(List<QIMsg> qIMsgs, List<MsgType> msgTypes, int UptoElementsInLists = -1, bool ignoreResponse = false)
        {
            List<List<QIMsg>> listOfListQimsg = new List<List<QIMsg>>();
            List<MsgType> missingmsgTypes = new List<MsgType>();
            if (UptoElementsInLists < 0)
            {
                for (int i = 0; i <= qIMsgs.Count - msgTypes.Count; i++)
                {
                    var returnList = GetQImsgSequencefromList(qIMsgs, msgTypes, out missingmsgTypes, i, ignoreResponse);
                    if (returnList.Count == msgTypes.Count)
                        listOfListQimsg.Add(returnList);
                }
            }
            else
            {
                for (int i = 0; i < UptoElementsInLists; i++)
                {
                    var returnList = GetQImsgSequencefromList(qIMsgs, msgTypes, out missingmsgTypes, i, ignoreResponse);
                    if (returnList.Count == msgTypes.Count)
                        listOfListQimsg.Add(returnList);
                }
            }

            return listOfListQimsg;
        }

        /// <summary>
        /// Returns the phase of type expPhase whose message index range, from its first to its last
        /// message, contains the assertion's iMsgInd. Among the phases that are not last, matches
        /// are counted, and only the expAssertionOccurence-th one (zero-based) is returned. Every
        /// phase checked must have at least one message.
        /// </summary>
        public QIPhaseControl  GetPhasewithExpectedAssertions(List<QIPhaseControl> QIPhaseControl, AssersionMsg Exp_Assert_msgList,
           Phase_Type expPhase, int expAssertionOccurence=0)
        {
            QIPhaseControl returned = null;
            int assertOccurence = 0;

            for (int i = 0; i < QIPhaseControl.Count; i++)
            {
                if (QIPhaseControl[i].PhaseType == expPhase)
                {
                    // The list's last phase also accepts an assertion that comes after its last
                    // message, because no later phase exists to hold it. This case ignores the
                    // occurrence count.
                    if (QIPhaseControl[i].index == QIPhaseControl.Last().index)
                    {
                        if (Exp_Assert_msgList.iMsgInd >= QIPhaseControl[i].qIMsgs.Last().iMsgInd)
                        {
                            returned = QIPhaseControl[i];
                            break;
                        }

                        if (Exp_Assert_msgList.iMsgInd >= QIPhaseControl[i].qIMsgs.First().iMsgInd &&
                            Exp_Assert_msgList.iMsgInd <= QIPhaseControl[i].qIMsgs.Last().iMsgInd)
                        {
                            returned = QIPhaseControl[i];
                            break;
                        }
                    }
                    else
                    {
                        if (Exp_Assert_msgList.iMsgInd >= QIPhaseControl[i].qIMsgs.First().iMsgInd &&
                            Exp_Assert_msgList.iMsgInd <= QIPhaseControl[i].qIMsgs.Last().iMsgInd)
                        {
                            if ( assertOccurence == expAssertionOccurence)
                            {
                                returned = QIPhaseControl[i];
                                break;
                            }
                            else
                                assertOccurence++;
                        }

                    }
                }

            }

            return returned;
        }
    }
}

/*
 * Checks decoded Qi message logs for ECAP load-power values, potential power, reserved FSK bits
 * and packet types, and ASK preamble length. Each check adds a failing or warning sub-result to a
 * parent test result. The file also supplies lookup helpers that search message and assertion
 * lists by message index or time. Most checks read only the first validation helper's message list
 * and record each finding through UpdateTestResultswithMapping. Separate helpers trim the raw log
 * to the latest run, which starts at the ping near the last retry-count assertion. Others
 * restructure phase lists by folding renegotiation-related phases into a preceding power-hold-off
 * phase and then renumbering phase indices so they run consecutively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR {

    public partial class MPP_Helper
    {
        /// <summary>
        /// At most one ECAP error response is judged. The loop stops at the first BPP-transition
        /// response that carries both the potential and the negotiable load-power elements,
        /// whatever the outcome. The sub-result is attached to testObj only when it ends up as
        /// FAIL.
        /// </summary>
        public void ValidateECAP_Parameters(QITestResult testObj, List<QIvalidationhelper> qIvalidationhelpers, bool isAfterDploss)
        {

            try
            {
                QITestResult ecapCheck = new QITestResult("Verify ECAP Load power level parameters");
                if (qIvalidationhelpers.Count > 0)
                {

                    List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
                    if (qIMsgs.Count > 0)
                    {
                        List<QIMsg> errorResp = new List<QIMsg>();
                        if (isAfterDploss)
                        {

                            // With isAfterDploss set, responses are checked only when an active
                            // dploss status assertion exists. Without one, errorResp stays empty
                            // and nothing is reported.
                            AssersionMsg dplossStat = qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.msgType == MsgType.Assertion_Dploss_Status);
                            if (dplossStat != null && dplossStat.assertionMsgElements.GetMsgElement(MsgDecodedEnum.Dploss_Status).ParamValue == (int)Setbit_DplossState.Dploss_Active)
                            {

                                // Only responses whose message index lies after the dploss
                                // assertion are kept.
                                errorResp = qIMsgs.FindAll(x => x.msgType == MsgType.ECAP_Load_Power_Parameters_A && x.msgCategory == MsgCategory.ErrorResponse && x.iMsgInd > dplossStat.iMsgInd);

                            }
                        }
                        else
                            errorResp = qIMsgs.FindAll(x => x.msgType == MsgType.ECAP_Load_Power_Parameters_A && x.msgCategory == MsgCategory.ErrorResponse);

                        // Only the first renegotiation request in the list is considered.
                        QIMsg msgReneg = qIMsgs.Find(x => x.msgType == MsgType.Renegotiation_Request);

                        for (int i = 0; i < errorResp.Count; i++)
                        {
                            QIMsg msg = errorResp[i];
                            if (msg.phaseType != Phase_Type.BPPTransition)
                                continue;
                            // A response that follows the renegotiation request counts only if a
                            // detach event lies strictly between the two indices. Otherwise it is
                            // skipped and the next response is tried.
                            if (msgReneg != null && msgReneg.iMsgInd < msg.iMsgInd)
                            {
                                QIMsg renego_SetNego = qIMsgs.Find(x => x.msgType == MsgType.Detach_Event && x.iMsgInd > msgReneg.iMsgInd && x.iMsgInd < msg.iMsgInd);
                                if (renego_SetNego == null)
                                    continue;
                            }
                            QIMsgElement ele_potentialLoadPow = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);
                            QIMsgElement ele_NegoLoadPow = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Negotiable_Load_Power);

                            if ((ele_potentialLoadPow != null) && (ele_NegoLoadPow != null))
                            {

                                // Example: negotiable 10 W against potential 15 W records FAIL
                                // here. The 15 W ceiling is then also checked before the result is
                                // attached.
                                if (ele_NegoLoadPow.DecodedVal < ele_potentialLoadPow.DecodedVal)
                                {
                                    ecapCheck.UpdateTestResult(TestResult.FAIL);
                                    UpdateTestResultswithMapping(ecapCheck, msg, $"Observed Negotiable load power {ele_NegoLoadPow.DecodedVal}W is less than Potential load power {ele_potentialLoadPow.DecodedVal}W");
                                    VerifyLoadPowerisAboveThreshold(ecapCheck, msg, ele_NegoLoadPow); 
                                    testObj.AddTest(ecapCheck, true);
                                    break;
                                }
                                else
                                {
                                    // Negotiable is at least potential here, so only the fixed
                                    // ceiling can fail. For example, 20 W against potential 15 W
                                    // fails because 20 > 15.
                                    VerifyLoadPowerisAboveThreshold(ecapCheck, msg, ele_NegoLoadPow);
                                    if (ecapCheck.TestResult == TestResult.FAIL)
                                        testObj.AddTest(ecapCheck, true);
                                    break;
                                }
                             

                            }


                        }


                    }

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a partial result may already have been
                // attached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "ValidateECAP_Parameters() " + ex?.ToString());

            }
        }

        /// <summary>
        /// The expected value defaults to 15 W. In TPR_2_1 or MPP_2_0 mode it is read from the ESDF
        /// setting instead. Every ECAP error response is checked, with no phase or dploss
        /// filtering. The first mismatch records FAIL and ends the scan, so at most one entry is
        /// added.
        /// </summary>
        public void Validate_PotentialPower_15W(QITestResult testObj, List<QIvalidationhelper> qIvalidationhelpers)

        {

            try
            {
                int potentialPower = 15;
                QIAppMode testerOpMode = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<QIAppMode>(ESDFElement.QITestAppSelect);
                DutProfile dutPorfile = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<DutProfile>(ESDFElement.DutProfile);
                if ( testerOpMode== QIAppMode.TPR_2_1 || testerOpMode == QIAppMode.MPP_2_0)                
                    potentialPower =   AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<int>(ESDFElement.QI_2p0_Potential_Raw_Power_W_15);
                
                QITestResult potentialpwrCheck = new QITestResult($"Verify Potential power is {potentialPower}W");
                //checking potential power value
                if (qIvalidationhelpers.Count > 0)
                {

                    List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
                    if (qIMsgs.Count > 0)
                    {
                        List<QIMsg> dataResp = qIMsgs.FindAll(x => x.msgType == MsgType.ECAP_Load_Power_Parameters_A && x.msgCategory == MsgCategory.ErrorResponse);
                        for (int i = 0; i < dataResp.Count; i++)
                        {
                            QIMsg msg = dataResp[i];                           
                            QIMsgElement ele = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Load_Power);
                            if (ele != null)
                            {

                                // Example: ESDF value 15 and an observed element of 12 gives FAIL
                                // with both values in the message. A response without the element
                                // is passed over.
                                if (ele.DecodedVal != potentialPower)
                                {
                                    potentialpwrCheck.UpdateTestResult(TestResult.FAIL);
                                    UpdateTestResultswithMapping(potentialpwrCheck, msg, $"Observed Potential Load Power : {ele.DecodedVal}W. Potential Power in ESDF : [{potentialPower}W]");
                                    testObj.AddTest(potentialpwrCheck, true);
                                    break;
                                }

                            }
                        }


                        

                        
                       

                    }

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "Validate_PotentialPower_15W() " + ex?.ToString());

            }
        }

        /// <summary>
        /// The ceiling is fixed at 15 W regardless of the ESDF potential power. The comparison is
        /// strict, so exactly 15 passes.
        /// </summary>
        void VerifyLoadPowerisAboveThreshold(QITestResult ecapCheck, QIMsg msg, QIMsgElement ele_NegoLoadPow)
        {
            //15W
            if (ele_NegoLoadPow.DecodedVal > 15)
            {
                ecapCheck.UpdateTestResult(TestResult.FAIL);
                UpdateTestResultswithMapping(ecapCheck, msg, $"Observed Negotiable load power is more than 15W, Observed value: {ele_NegoLoadPow.DecodedVal}W");
            }
        }

        /// <summary>
        /// Visits every non-tester ErrorResponse message whose type is not in the PTx error-pattern
        /// set and runs two independent checks on it. Each check's sub-result is attached at most
        /// once, after the loop, and only if that check flagged something.
        /// </summary>
        public void Verify_FSK_reservedValue(QITestResult testObj, List<QIvalidationhelper> qIvalidationhelpers, params HashSet<MsgType>[] powerTransmitterDataPktsSets)
        {
            try
            {
                if (qIvalidationhelpers == null || qIvalidationhelpers.Count == 0)
                    return;
                List<QIMsg> qIMsgs = qIvalidationhelpers[0].qIMsgs;
                if (qIMsgs == null || qIMsgs.Count == 0)
                    return;
                QITestResult reservedBit = new QITestResult("Verify power transmitter reserved bits not set to 1");
                QITestResult reservedPkt = new QITestResult("Verify power transmitter data packets listed as Reserved", 1);
                bool isFailupdated = false;
                bool isPktFailUpdated = false;
                foreach (QIMsg msgTemp in qIMsgs)
                {
                    // Tester-originated messages are not power transmitter packets, so they are
                    // excluded.
                    if (msgTemp.IsTesterMsg)
                        continue;
                    if (msgTemp.msgCategory != MsgCategory.ErrorResponse)
                        continue;

                    if (QIHelper.PTx_ResponsePatterns_Errors.Contains(msgTemp.msgType))
                        continue;
                    // The flags are passed in and returned, so once a message flags them they stay
                    // true for the rest of the loop.
                    isPktFailUpdated = ValidateFSKDataPkt_Reserved(reservedPkt, isPktFailUpdated, msgTemp, powerTransmitterDataPktsSets);
                    isFailupdated = ValidateFSKPkyPayload_Reserved(reservedBit, isFailupdated, msgTemp);

                }
                if (isPktFailUpdated == true)
                    testObj.AddTest(reservedPkt, true);
                if (isFailupdated == true)
                    testObj.AddTest(reservedBit, true);
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, StaticHelpers.GetCurrentClassMethodName(ex)); }
        }
        /// <summary>
        /// Each Reserved element with a nonzero value adds its own Warning entry, so one message
        /// can add several. When nothing is found, the incoming flag is returned unchanged.
        /// </summary>
        bool ValidateFSKPkyPayload_Reserved(QITestResult FSK_reservedCheck, bool isFailupdated, QIMsg msgTemp)
        {
            List<QIMsgElement> msgEle = msgTemp.iMsgElements;
            for (int i = 0; i < msgEle.Count; i++)
            {
                QIMsgElement ele = msgEle[i];
                if (ele.msgDecoded == MsgDecodedEnum.Reserved && ele.ParamValue > 0)
                {
                    isFailupdated = true;
                    FSK_reservedCheck.UpdateTestResult(TestResult.Warning);
                    UpdateTestResultswithMapping(FSK_reservedCheck, msgTemp, msgTemp.msgType.GetPacketShortForm() + ": Reserve bit was set to 1 at " + msgTemp.dStartTime.FormatTime(Units.MilliSec));
                }
            }
            return isFailupdated;
        }
        /// <summary>
        /// A message type that appears in none of the supplied sets is treated as reserved. With no
        /// sets passed, Any returns false and every visited message is flagged.
        /// </summary>
        bool ValidateFSKDataPkt_Reserved(QITestResult FSK_reservedPkt, bool isPktFailUpdated, QIMsg msgTemp, params HashSet<MsgType>[] powerTransmitterDataPktsSets)
        {
            bool matchMsg(MsgType msgType)
            {
                return powerTransmitterDataPktsSets.Any(pktSet => pktSet.Contains(msgType));
            }

            if (!matchMsg(msgTemp.msgType))
            {
                isPktFailUpdated = true;
                FSK_reservedPkt.UpdateTestResult(TestResult.Warning);
                UpdateTestResultswithMapping(FSK_reservedPkt, msgTemp, "Received Power Transmitter data packets that is listed as Reserved at " + msgTemp.dStartTime.FormatTime(Units.MilliSec));
            }

            return isPktFailUpdated;
        }




        /// <summary>
        /// Returns the first assertion in list order that is a peak-to-peak voltage assertion, lies
        /// after msgInd (IsNextPkt) or before it, and has a regulation voltage at or below the
        /// expected value (lesser) or at or above it. The bounds are inclusive. In the "before"
        /// direction this is the earliest match, not the nearest one. Example: msgInd 50, expected
        /// 5000 mV, lesser and next gives the first entry with index above 50 and at most 5000 mV.
        /// It returns null if none.
        /// </summary>
        public AssersionMsg GetCoilpktopk_Assertion(int msgInd, int expectedVolt_mV, bool IsVolt_lesserthanExpectedVolt, bool IsNextPkt, List<AssersionMsg> msglist)
        {
            AssersionMsg CoilVolt = null;
            if (IsNextPkt)
            {
                if (IsVolt_lesserthanExpectedVolt)
                    CoilVolt = msglist.Find(x => x.msgType == MsgType.Assertion_Volt_Op_Peak_To_Peak && x.iMsgInd > msgInd && x.voltRegulationVal_mV <= expectedVolt_mV);
                else CoilVolt = msglist.Find(x => x.msgType == MsgType.Assertion_Volt_Op_Peak_To_Peak && x.iMsgInd > msgInd && x.voltRegulationVal_mV >= expectedVolt_mV);

            }
            else
            {
                if (IsVolt_lesserthanExpectedVolt)
                    CoilVolt = msglist.Find(x => x.msgType == MsgType.Assertion_Volt_Op_Peak_To_Peak && x.iMsgInd < msgInd && x.voltRegulationVal_mV <= expectedVolt_mV);
                else CoilVolt = msglist.Find(x => x.msgType == MsgType.Assertion_Volt_Op_Peak_To_Peak && x.iMsgInd < msgInd && x.voltRegulationVal_mV >= expectedVolt_mV);
            }


            return CoilVolt;
        }
        /// <summary>
        /// Each listed parameter measures from the end of startPkt to the start of endPkt; -1 is
        /// returned for any other parameter.
        /// </summary>
        public double VerifyTimingParams(QIMsg startPkt, QIMsg endPkt, MPP_TimingParam timingParam)
        {
            // The value stays -1 for parameters without a case. Every listed case uses the same
            // gap formula. Example: start stops at 1.2 and end starts at 1.5, giving 0.3 in the
            // time fields' units. Overlapping packets give a negative value.
            double durationTemp = -1;
            switch (timingParam)
            {
                case MPP_TimingParam.Tspc2:
                    double Tpowerdip = endPkt.dStartTime - startPkt.dStopTime;
                    durationTemp = Tpowerdip;
                    break;
                case MPP_TimingParam.Ting:
                    double Ting = endPkt.dStartTime - startPkt.dStopTime;
                    durationTemp = Ting;
                    break;
                case MPP_TimingParam.Tinflee:
                    double Tinflee = endPkt.dStartTime - startPkt.dStopTime;
                    durationTemp = Tinflee;
                    break;
                case MPP_TimingParam.tReping:
                case MPP_TimingParam.tNopower:
                case MPP_TimingParam.TCESS:
                case MPP_TimingParam.tT_Terminate:
                    durationTemp = endPkt.dStartTime - startPkt.dStopTime;
                    break;
            }
            return durationTemp;

        }
        /// <summary>
        /// Replaces the test's description text so the report states that the coil voltage limit is
        /// out of range.
        /// </summary>
        public void updateNoPK_pkDescription(QITestResult testobj)
        {
            testobj.UpdateTestDesc("coil voltage Uro limit is not in expected range", -1);
        }

        /// <summary>
        /// FindLast yields the extended control error packet closest before the assertion in list
        /// order, or null when none precedes it.
        /// </summary>
        public QIMsg Get_XCEpkt_before_xcevIdealAssertion(List<QIMsg> msglist, AssersionMsg XCE_Ideal)
        {
            QIMsg XCE_PktSent = null;
            XCE_PktSent = msglist.FindLast(x => x.msgType == MsgType.Extended_Control_Error && x.iMsgInd < XCE_Ideal.iMsgInd);
            return XCE_PktSent;
        }
        /// <summary>
        /// Same search as the method above, but for plain Control_Error packets.
        /// </summary>
        public QIMsg Get_CEpkt_before_xcevIdealAssertion(List<QIMsg> msglist, AssersionMsg XCE_Ideal)
        {
            QIMsg XCE_PktSent = null;
            XCE_PktSent = msglist.FindLast(x => x.msgType == MsgType.Control_Error && x.iMsgInd < XCE_Ideal.iMsgInd);
            return XCE_PktSent;
        }

        /// <summary>
        /// Considers analog pings that start after the illegal packet stops, in list order. A ping
        /// is accepted when the first later detach event is at least pingIntervalInms after it, or
        /// when the message right after it is a power-control hold-off. Example: ping at 100,
        /// detach at 170, interval 70 gives acceptance, since the check is inclusive. It returns
        /// null if no ping qualifies.
        /// </summary>
        public QIMsg GetNextValidPingWithPingIntervalduration(List<QIMsg> qIMsgs, QIMsg illegal_Pkt, double pingIntervalInms)
        {
            QIMsg finalPing = null;
            List<QIMsg> allPingResponses = qIMsgs.FindAll(x => x.msgType == MsgType.Ping_Analog && x.dStartTime > illegal_Pkt.dStopTime);
            foreach (QIMsg pingDetected in allPingResponses)
            {
                QIMsg closedetach = qIMsgs.Find(x => x.msgType == MsgType.Detach_Event && x.dStartTime > pingDetected.dStartTime);
                if (closedetach != null && IsDetachTimeValid(pingDetected.dStartTime, closedetach.dStartTime, pingIntervalInms))
                {
                    finalPing = pingDetected;
                    break;
                }
                QIMsg immidatepkt = GetImmediateQImsg(qIMsgs, pingDetected);
                if (immidatepkt != null && immidatepkt.msgType == MsgType.Power_Control_Hold_off)
                {
                    finalPing = pingDetected;
                    break;
                }
            }
            return finalPing;

        }
        #region Methods
        /// <summary>
        /// Works in three modes. By default it returns the entry right after startmsg, matched by
        /// reference, or null if startmsg is last. With ignoreResponse, it skips ErrorResponse
        /// entries and returns the next other message. With a decoded element as well, that next
        /// non-response message is returned only if its element value differs from startmsg's.
        /// Example: both values 3, or both elements missing, gives null.
        /// </summary>
        public QIMsg GetImmediateQImsg(List<QIMsg> msgList, QIMsg startmsg, bool ignoreResponse = false, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.NONE)
        {
            QIMsg retMsg = null;            
          
            // The position is found by iMsgInd, but both ignoreResponse loops then require the
            // entry at that position to be startmsg itself. If it is not, they break at once and
            // return null.
            int indx = msgList.FindIndex(x => x.iMsgInd == startmsg.iMsgInd); 
            if (ignoreResponse && msgDecodedEnum != MsgDecodedEnum.NONE)
            {
                List<QIMsg> qIAllMsgs = msgList;
                QIMsgElement startDecoded = GetQIdecodedElement(startmsg.iMsgElements, msgDecodedEnum);
                for (int i = indx; i < qIAllMsgs.Count - 1; i++)
                {
                    bool isStartFound = false;
                    if (qIAllMsgs[i] == startmsg)
                    {
                        for (int j = i; j < qIAllMsgs.Count - 1; j++)
                        {

                            QIMsgElement compareDecoded = GetQIdecodedElement(qIAllMsgs[j + 1].iMsgElements, msgDecodedEnum);
                            if (qIAllMsgs[j + 1].msgCategory == MsgCategory.ErrorResponse)
                                continue;
                            // isStartFound is reset to false on every outer pass and nothing sets
                            // it, so only the inequality branch below can return a message.
                            if (compareDecoded?.DecodedVal == startDecoded?.DecodedVal && isStartFound)
                            {
                                retMsg = qIAllMsgs[j + 1];
                                break;
                            }
                            else
                            {
                                if (compareDecoded?.DecodedVal != startDecoded?.DecodedVal)
                                {
                                    retMsg = qIAllMsgs[j + 1];
                                    break;
                                }
                            }
                            // Only the first non-response message after startmsg is examined.
                            // After that the inner loop ends, and the outer loop breaks on its
                            // next pass.
                            break;
                        }

                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if(ignoreResponse)
            {
                List<QIMsg> qIAllMsgs = msgList;
                for (int i = indx; i < qIAllMsgs.Count - 1; i++)
                {
                    if (qIAllMsgs[i] == startmsg)
                    {
                        for (int j = i; j < qIAllMsgs.Count - 1; j++)
                        {

                            if (qIAllMsgs[j + 1].msgCategory == MsgCategory.ErrorResponse)
                                continue;
                            retMsg = qIAllMsgs[j + 1];
                            break;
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
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i] == startmsg)
                    {
                        if (i + 1 < msgList.Count)
                        {
                            retMsg = msgList[i + 1];
                            break;
                        }
                    }
                }
            }
            return retMsg;

        }

        private bool IsDetachTimeValid(double currentTime, double detachTime, double pingIntervalInms)
        {

            // The check is inclusive: a detach exactly one ping interval after the ping counts as
            // valid.
            return (detachTime - currentTime) >= pingIntervalInms;
        }

        /// <summary>
        /// Returns the slice of the log from the start point to the first Start_Msg status at or
        /// after it, inclusive, or to the end of the log. Example: start at 40 and Start_Msg at 55
        /// gives GetRange(40, 16), covering entries 40 through 55. When no start point is found,
        /// the slice runs from AllmsgCount to the end. A forced stop returns an empty list.
        /// </summary>
        public List<iMsg> Getupdatedmsgs_MPP_TPR(List<iMsg> all_Imgs, int AllmsgCount)
        {
            List<iMsg> all_Imgs_pi = new List<iMsg>();
            try
            {
                if (CommonHelper.ForceStoptestCase == true)
                    return all_Imgs_pi;
                int _stratingPointMsg = GetStartMsgInd(all_Imgs, AllmsgCount);
                int _endpointMsg = -1;
                if (_stratingPointMsg >= 0 && _stratingPointMsg < all_Imgs.Count)
                {
                    _endpointMsg = all_Imgs.FindIndex(_stratingPointMsg, x => x.msgCategory == MsgCategory.Status && x.MsgDesc == nameof(TestStatus.Start_Msg));
                    if (_endpointMsg > 0 && _endpointMsg < all_Imgs.Count)
                    {
                        all_Imgs_pi = all_Imgs.GetRange(_stratingPointMsg, (_endpointMsg - _stratingPointMsg) + 1);
                    }
                    else
                        all_Imgs_pi = all_Imgs.GetRange(_stratingPointMsg, all_Imgs.Count - _stratingPointMsg);
                }
                else
                    all_Imgs_pi = all_Imgs.GetRange(AllmsgCount, all_Imgs.Count - AllmsgCount);
                // The skip flag is cleared only on the normal path. After an exception it keeps
                // its previous value, and the list is returned empty.
                CommonHelper.IsSkip_testCase = false;
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QI_TesterCommCfg-> Getupdatedmsgs_MPP_TPR()" + ex?.ToString()); }
            return all_Imgs_pi;
        }



        /// <summary>
        /// Finds the first FOP assertion strictly between the FSK packet and a bound. Without
        /// nextPhase, the bound is the next non-tester message in phaseList, or else its last
        /// message. With nextPhase, the bound is the first message of that phase after the FSK,
        /// tester messages included, or else that phase's last message.
        /// </summary>
        public AssersionMsg GetFOP_msgAfterFSK_Packet(QIMsg msgFSK, List<AssersionMsg> msglist, List<QIMsg> phaseList, QIPhaseControl nextPhase = null)
        {
            AssersionMsg fopmsg = null;
            if (nextPhase == null)
            {
                QIMsg nextFSK = phaseList.Find(x => x.iMsgInd > msgFSK.iMsgInd && !x.IsTesterMsg);
                fopmsg = msglist.Find(x => x.msgType == MsgType.Assertion_FOP && x.iMsgInd > msgFSK.iMsgInd && x.iMsgInd < (nextFSK?.iMsgInd ?? phaseList.Last().iMsgInd));
            }
            else
            {
                QIMsg nextFSK_nextphase = nextPhase.qIMsgs.Find(x => x.iMsgInd > msgFSK.iMsgInd);
                fopmsg = msglist.Find(x => x.msgType == MsgType.Assertion_FOP && x.iMsgInd > msgFSK.iMsgInd && x.iMsgInd < (nextFSK_nextphase?.iMsgInd ?? nextPhase.qIMsgs.Last().iMsgInd));
            }
            return fopmsg;

        }
        /// <summary>
        /// Anchors the run at the last retry-count assertion. It returns -1 when there is none or
        /// when the ping lookup throws, and that -1 sends the caller to the AllmsgCount fallback.
        /// </summary>
        int GetStartMsgInd(List<iMsg> all_Imgs, int AllmsgCount)
        {
            int _stratingPointMsg = -1;
            try
            {
                iMsg startingExecutionCount = all_Imgs.FindLast(x => x.msgType == MsgType.Assertion_RxCommErrCount);
                if (startingExecutionCount != null)
                    _stratingPointMsg = GetPreviousMsgTOExecutionInd(startingExecutionCount, all_Imgs);
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QI_TesterCommCfg-> Getupdatedmsgs()Retry count was not added");
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + "." + ex.Message); }
            return _stratingPointMsg;
        }

        /// <summary>
        /// Takes the first analog ping starting no earlier than 0.05 before the assertion's start,
        /// then returns the last list position with that ping's iMsgInd. Example: an assertion at
        /// 10.00 accepts pings from 9.95 on. With no such ping, msgPing is null and the access
        /// throws, which GetStartMsgInd catches.
        /// </summary>
        public int GetPreviousMsgTOExecutionInd(iMsg executionCOUntmsg, List<iMsg> allmsgs)
        {
            int currentMsg = -1;
            double startime = executionCOUntmsg.dStartTime - 0.05;
            iMsg msgPing = allmsgs.Find(x => x.dStartTime >= startime && x.msgType == MsgType.Ping_Analog);
            currentMsg = allmsgs.FindLastIndex(allmsgs.Count - 1, x => x.iMsgInd == msgPing.iMsgInd);
            return currentMsg;
        }

        /// <summary>
        /// Gives a symmetric band around the load power. Example: 10 W with 5 gives 9.5 to 10.5.
        /// Because loadPow is a double, the integer percent is not truncated by integer division.
        /// </summary>
        public void GetMin_Max_PowerTolerance(double loadPow, int tolPercent, out double minTol, out double maxTol)
        {
            minTol = loadPow - loadPow * tolPercent / 100;
            maxTol = loadPow + loadPow * tolPercent / 100;
        }
        public void GetMin_Max_PowerTolerance(double loadPow, double tolPercent, out double minTol, out double maxTol)
        {
            minTol = loadPow - loadPow * tolPercent / 100;
            maxTol = loadPow + loadPow * tolPercent / 100;
        }
        #endregion


        /// <summary>
        /// Only PRU-category messages are compared. The first mismatch records FAIL and stops the
        /// scan. PASS is recorded only when at least one PRU message was seen and none mismatched.
        /// A list with no PRU messages returns false and records nothing.
        /// </summary>
        public bool Verify_ASKPreambleLength(List<QIMsg> msgList, QITestResult testres, int preambleCount)
        {
            bool isValid = false;
            try
            {
                for (int i = 0; i < msgList.Count; i++)
                {
                    if (msgList[i].msgCategory == MsgCategory.PRU)
                    {

                        if (msgList[i].PreambleCount == preambleCount)
                            isValid = true;
                        else
                        {
                            isValid = false;
                            testres.UpdateTestResult(TestResult.FAIL);
                            UpdateTestResultswithMapping(testres, msgList[i], string.Format("Preamble bit length for ASK packet {0} is not set to {1} bits at {2}", msgList[i].msgType, preambleCount, msgList[i].dStartTime.FormatTime(Units.MilliSec)));
                            break;
                        }
                    }
                }
                if (isValid)
                {
                    testres.UpdateTestResult(TestResult.PASS);
                    // The PASS entry spans from the first to the last message of the whole list,
                    // not just the PRU messages.
                    UpdateTestResultswithMapping(testres, msgList.First().GlobalPktIndex, msgList.First().dStartTime, msgList.Last().dStartTime, string.Format("All ASK Packets's Preamble length is set to {0}", preambleCount));
                }



            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name);
                isValid = false;
            }
            return isValid;
        }


        /// <summary>
        /// Builds a list of distinct byte values. A repeated draw decrements i, so the same slot is
        /// drawn again until a new value appears.
        /// </summary>
        public List<byte> getrandomData(int numofElementsTobeinList)
        {
            List<byte> NAK_Data = new List<byte>();
            for (int i = 0; i < numofElementsTobeinList; i++)
            {
                int num = FWAppObj.FWHost.randomWithSeed.Next(0, 255);


                if (NAK_Data.Contains((byte)num))
                    i--;
                else
                    NAK_Data.Add((byte)num);
            }
            return NAK_Data;
        }
        public bool isRenegotiateObserved(List<QIPhaseControl> totalPhases)
        {
            bool isFail = false;
            try
            {
                // The result is true only when a renegotiation phase exists and no power transfer
                // phase does. An empty list gives false.
                isFail = totalPhases.Any(x => x.PhaseType == Phase_Type.Renegotiation_phase) && totalPhases.All(x => x.PhaseType != Phase_Type.Power_transfer_Phase);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex);
                isFail = false;
            }

            return isFail;
        }

        /// <summary>
        /// For each power-hold-off phase directly followed by a renegotiation phase, it appends the
        /// messages of every following phase to the hold-off phase and removes those phases. This
        /// stops at a SubScriberDataTx or WaitForHost_Req phase, or at the end of the list.
        /// Example: [HoldOff 3, Reneg 4, PT 5, SubData 6] becomes [HoldOff 3, SubData 4] after
        /// renumbering.
        /// </summary>
        public void mergeRenegoPhaseWithPTphase(List<QIPhaseControl> totalPhases)
        {
            try
            {
                if (totalPhases.Count > 1)
                {
                    for (int i = 0; i < totalPhases.Count; i++)
                    {
                        if (totalPhases[i].PhaseType == Phase_Type.Power_Hold_Off && i + 1 < totalPhases.Count && totalPhases[i + 1].PhaseType == Phase_Type.Renegotiation_phase)
                        {
                            int j = i + 1; ;
                            while (j < totalPhases.Count
                                && (totalPhases[j].PhaseType != Phase_Type.SubScriberDataTx && totalPhases[j].PhaseType != Phase_Type.WaitForHost_Req
                                ))
                            {
                                // When a merge is refused (for example, a phase with no messages),
                                // that phase stays in the list and j moves past it. Otherwise the
                                // removal shifts the next phase into slot j.
                                if (mergePhase(totalPhases[i], totalPhases[j])) //merge the second phase with the power hold off phase
                                    totalPhases.RemoveAt(j); //removing the second phase
                                else
                                    j++;
                            }
                        }
                    }
                    // Renumbering runs after all merges, so the indices close the gaps left by
                    // removed phases.
                    updateIndexASCOrder(totalPhases);

                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
        }

        /// <summary>
        /// Appends the second phase's messages to the end of the first phase's list without
        /// sorting. The second phase is left as it is; the caller removes it. It refuses, returning
        /// false, when either phase is null or empty or when isResToFullMode is set.
        /// </summary>
        public bool mergePhase(QIPhaseControl firstPhase, QIPhaseControl secondPhase, bool isResToFullMode = false)
        {
            try
            {
                if (firstPhase != null && firstPhase.qIMsgs.Count > 0 && secondPhase != null && secondPhase.qIMsgs.Count > 0 && isResToFullMode == false)
                {

                    firstPhase.qIMsgs.AddRange(secondPhase.qIMsgs);
                    return true;
                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
            return false;
        }

        /// <summary>
        /// Keeps the first phase's index and sets each later one to its predecessor plus one.
        /// Example: indices [3, 7, 8] become [3, 4, 5].
        /// </summary>
        public void updateIndexASCOrder(List<QIPhaseControl> totalPhases)
        {
            try
            {
                for (int i = 0; i < totalPhases.Count; i++)
                {
                    if (i + 1 < totalPhases.Count && totalPhases[i + 1].index != totalPhases[i].index + 1)
                    {
                        totalPhases[i + 1].index = totalPhases[i].index + 1;
                    }
                }
            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name, ex); }
        }

    }
}

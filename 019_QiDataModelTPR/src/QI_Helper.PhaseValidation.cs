/*
 * Helpers that inspect a decoded Qi session and record verdicts on QITestResult objects. The
 * session is a list of QIPhaseControl phases, each holding its QIMsg packets. Lookup methods walk
 * these lists in order and return the first match, or null or -1 when nothing fits. The Validate
 * methods combine those lookups, write PASS, FAIL or SKIPPED with a description, and map the
 * verdict to a packet index and time window through ModuleHelperTPR or CommonHelper. Timing checks
 * subtract packet start and stop times in seconds and compare or report them in milliseconds. Some
 * checks also read live channels from FWAppObj.FWHost.RTDataManager and settings from
 * AppController and QIHelper, so their results depend on that shared state when they are called.
 */
using AppFrameWork;
using PelvoTec;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        /// <summary>
        /// To Get the qi phase for expected phase type
        /// </summary>
        /// <param name="qIPhases">qiphases list</param>
        /// <param name="phase_Type"> expected phase type</param>
        /// <returns></returns>
        public QIPhaseControl GetExpectedQIPhaseWithExpectedMsg(List<QIPhaseControl> qIPhases, Phase_Type phase_Type, MsgType msgType, int paramValue = -1, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.NONE, bool isResponseForExpectedPacket = false)
        {
            QIPhaseControl qIPhase = null;
            List<QIPhaseControl> temp = new List<QIPhaseControl>();
            // Only phases of the requested type are searched, in list order, so the first
            // qualifying phase wins and later ones are never looked at.
            temp = qIPhases.FindAll(x => x.PhaseType == phase_Type);
            if (temp.Count > 0)
            {
                for (int i = 0; i < temp.Count; i++)
                {
                    // A phase with no messages is skipped by this loop in both search modes, so it
                    // can never be returned.
                    for (int count = 0; count < temp[i].qIMsgs.Count; count++)
                    {
                        // The decoded-value search runs only when both paramValue and
                        // msgDecodedEnum are given. If only one of them is set, the simpler "any
                        // message of msgType" search below is used instead.
                        if ((paramValue != -1) && (msgDecodedEnum != MsgDecodedEnum.NONE))
                        {
                            if (temp[i].qIMsgs[count].msgType == msgType)
                            {
                                QIMsgElement qIdecodedElement = GetQIdecodedElement(temp[i].qIMsgs[count].iMsgElements, msgDecodedEnum);
                                // A missing element gives a null ParamValue here, and null never
                                // equals an int, so a message without the decoded field does not
                                // match. Example: paramValue 3 matches only a msgType packet whose
                                // msgDecodedEnum element has ParamValue 3.
                                if (qIdecodedElement?.ParamValue == paramValue)
                                {
                                    if (isResponseForExpectedPacket)
                                    {
                                        // When isResponseForExpectedPacket is set, a value match
                                        // alone is not enough. GetQImessageResponse must also find
                                        // a reply to this packet within the same phase's message
                                        // list before the phase is returned.
                                        if (GetQImessageResponse(temp[i].qIMsgs, temp[i].qIMsgs[count], MsgDecodedEnum.NONE) != null)
                                        {
                                            qIPhase = temp[i];
                                            return qIPhase;
                                        }
                                    }
                                    else
                                    {
                                        qIPhase = temp[i];
                                        return qIPhase;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // This branch ignores the current message index and checks the whole
                            // phase for any packet of msgType. The first phase that has one is
                            // returned.
                            QIMsg qIMsgobj = temp[i].qIMsgs.Find(x => x.msgType == msgType);
                            if (qIMsgobj != null)
                            {
                                qIPhase = temp[i];
                                return qIPhase;
                            }
                        }
                    }
                }
            }
            // Reached only when no phase matched, so the result is null.
            return qIPhase;
        }
        /// <summary>
        /// This method is to Verify Control error
        /// </summary>
        /// <param name="qImsg"></param>
        /// <param name="ival"></param>
        /// <returns></returns>
        public bool VerifyControlErrorExpectedValue(QIMsg qImsg, int ival)
        {
            bool status = false;
            // Unlike GetControlErrormsgwithvalue, this compares the element's DecodedVal, not its
            // raw ParamValue. A message without a Control_Error element yields null, and the
            // method returns false.
            QIMsgElement qIMsgElement = GetQIdecodedElement(qImsg.iMsgElements, MsgDecodedEnum.Control_Error);
            if (qIMsgElement?.DecodedVal == ival)
                status = true;
            return status;
        }
        /// <summary>
        /// This method is to get the control error message to the limit error index 
        /// </summary>
        /// <param name="msgs"></param>
        /// <param name="istartind"></param>
        /// <param name="IerrorValue"></param>
        /// <returns></returns>
        public QIMsg GetControlErrormsgwithvalue(List<QIMsg> msgs, int istartind, int IerrorValue)
        {
            QIMsg qIMsg = null;
            for (int i = 0; i < msgs.Count; i++)
            {
                QIMsg qIMsg1 = msgs[i];
                // Messages whose iMsgInd is below istartind are skipped, but the loop still walks
                // the whole list. The list therefore does not need to be sorted by index.
                if (qIMsg1.iMsgInd < istartind)
                    continue;
                // Only received packets of type QI_CTL_RRX are considered, so control errors in
                // packets of other categories are ignored.
                if (qIMsg1.msgCategory == MsgCategory.QiMsgRx)
                {
                    if (qIMsg1.msgType == MsgType.QI_CTL_RRX)
                    {
                        QIMsgElement qIMsgElement = GetQIdecodedElement(qIMsg1.iMsgElements, MsgDecodedEnum.Control_Error);
                        if (qIMsgElement != null)
                        {
                            // The (byte) cast keeps only the low 8 bits of ParamValue, so 0x1FE is
                            // treated as 0xFE. IerrorValue must be given in the form
                            // StaticHelpers.ConvertTwosComplementByteToInteger returns for that
                            // byte.
                            int s8_ctrlerr = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement.ParamValue);
                            if (s8_ctrlerr == IerrorValue)
                            {
                                qIMsg = qIMsg1;
                                break;
                            }
                        }
                    }
                }
            }
            // Returns the first match at or after istartind, or null if there is none.
            return qIMsg;
        }
        /// <summary>
        /// This method is to get the sub range of qi msgs list from the message index
        /// </summary>
        /// <param name="qimsgs"></param>
        /// <param name="imsgindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public List<QIMsg> GetQImsgsfromMsgIndex(List<QIMsg> qimsgs, int imsgindex, int count)
        {
            List<QIMsg> temp = new List<QIMsg>();
            for (int i = 0; i < qimsgs.Count; i++)
            {
                // Matching is on the message's own iMsgInd, not its list position. The matching
                // message itself is left out of the result.
                if (qimsgs[i].iMsgInd == imsgindex)
                {
                    // GetRange returns a new shallow list, so the RemoveRange below trims only the
                    // copy and leaves qimsgs unchanged. Example: indices 10,11,12,13, imsgindex 11
                    // and count 1 give GetRange(2,2) = [12,13], then RemoveRange(1,1) leaves [12].
                    temp = qimsgs.GetRange(i + 1, qimsgs.Count - i - 1);
                    // A count of -1 keeps every following message. Any other count must not exceed
                    // the number of messages after the match, otherwise RemoveRange gets a
                    // negative length.
                    if (count != -1)
                        temp.RemoveRange(count, temp.Count - count);
                    return temp;
                }
            }
            // If no message has imsgindex, the result is an empty list, never null.
            return temp;
        }
        /// <summary>
        /// This method is to verify the PRMC field set by the tester
        /// </summary>
        /// <param name="itest1"></param>
        /// <param name="mancode"></param>
        /// <param name="qImsgobj"></param>
        public void VerifyManufacturerCode(QITestResult itest1, uint mancode, QIMsg qImsgobj)
        {
            // These codes are reported as SKIPPED, and any other code as PASS. The list is rebuilt
            // on every call, so the optional extra code below never carries over to another call.
            List<uint> validPRMC = [0x0000, 0x0024, 0xCACA, 0xFFFF];
            // && binds tighter than ||. The extra code is accepted in controller or all-message
            // mode, or in simulator mode when valmedex PRMC_270 is active.
            if (!(LordeLix.QIHelper.QIAppmode != QIAppMode.QI_CONTROLLER && LordeLix.QIHelper.QIAppmode != QIAppMode.QIALLMSG) || LordeLix.QIHelper.QIAppmode == QIAppMode.SIMULATOR && AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.PRMC_270, out Notals not1) && not1.isActive)
                validPRMC.Add(0x010E);
            // Example: mancode 0x0024 is in the list, so the result is SKIPPED and the description
            // reads "0x24", because the "X" format drops leading zeros.
            if (validPRMC.Contains(mancode))
                itest1.UpdateTestResult(TestResult.SKIPPED);
            else
                itest1.UpdateTestResult(TestResult.PASS);
            itest1.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X").ToUpper(), -1);
            // The verdict is tied to the packet that carried the code and to its start and stop
            // times.
            ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, qImsgobj.GlobalPktIndex, qImsgobj.dStartTime, qImsgobj.dStopTime);
        }
        /// <summary>
        /// This method is to get same type of messages in a phase
        /// </summary>
        /// <param name="qIMsgs"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public List<QIMsg> GetListOfSimilarPacketsinPhase(List<QIMsg> qIMsgs, MsgType msgType)
        {
            List<QIMsg> temp_qiechopkts = new List<QIMsg>();
            foreach (var item in qIMsgs)
                if (item.msgType == msgType)
                    temp_qiechopkts.Add(item);
            return temp_qiechopkts;
        }
        /// <summary>
        /// This method is to calculate the terminate time
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="Detach"></param>
        /// <param name="Illegal_pkt"></param>
        /// <param name="Measurement_obj"></param>
        /// <returns></returns>
        public double GetT_terminate(QITestResult qITest, QIMsg Detach, QIMsg Illegal_pkt, List<Measurement> Measurement_obj = null)
        {
            double dT_terminate = 0.0F;
            // Both times are in seconds, so the 0.028 limit below is 28 ms. Example: Detach starts
            // at 1.020 and the illegal packet stops at 1.000, giving 0.020, which passes directly.
            dT_terminate = Detach.dStartTime - Illegal_pkt.dStopTime;
            if (dT_terminate <= 0.028)
            {
                qITest.UpdateTestDesc("Measured " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true) + " is " + UnitFormatter.FormatValue(Math.Round(dT_terminate * 1000, 3), Measurement_Unit.us) + " [Limit ≤ 28ms]", -1);
                qITest.UpdateTestResult(TestResult.PASS);
                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest, Illegal_pkt.GlobalPktIndex, Detach.dStartTime, Illegal_pkt.dStopTime);
                Measurement_obj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStartTime.ToString(), dT_terminate * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
            }
            else
            {
                // When the direct gap is over 28 ms, the coil voltage is sampled right after the
                // illegal packet ends. A positive reading means power was still on at that point,
                // so the end is taken from the peak-to-peak crossover time instead of the Detach
                // packet.
                double dCoilvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Coil_Voltage, Illegal_pkt.dStopTime, (1.0F / FWAppObj.FWHost.RTDataManager.iSamplingRate), "");
                double dp2pcrossovertime = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)MeasurementChannels.Coil_Voltage, Illegal_pkt.dStopTime, 0.2, 1);
                if (dCoilvoltage > 0)
                {
                    // Example: the illegal packet stops at 1.000, Detach starts at 1.050 and the
                    // crossover is at 1.020. The 0.020 result replaces the 0.050 gap and the test
                    // passes.
                    dT_terminate = dp2pcrossovertime - Illegal_pkt.dStopTime;
                    if (dT_terminate >= 0)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest, Illegal_pkt.GlobalPktIndex, Detach.dStartTime, Illegal_pkt.dStopTime);
                        Measurement_obj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStartTime.ToString(), dT_terminate * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
                    }
                    else
                    {
                        // A crossover found before the illegal packet ended gives a negative
                        // value, so the Detach gap is used again. In the example above that is
                        // 0.050, which then fails the 28 ms check below.
                        dT_terminate = Detach.dStartTime - Illegal_pkt.dStopTime;
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest, Illegal_pkt.GlobalPktIndex, Detach.dStartTime, Illegal_pkt.dStopTime);
                        Measurement_obj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStartTime.ToString(), dT_terminate * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
                    }
                    if (dT_terminate > 0.028)
                    {
                        qITest.UpdateTestDesc("Measured  " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true) + " is " + UnitFormatter.FormatValue(Math.Round(dT_terminate * 1000, 3), Measurement_Unit.us) + " [Limit ≤ 28ms]", -1);
                        qITest.UpdateTestResult(TestResult.FAIL);
                    }
                    else
                    {
                        qITest.UpdateTestDesc("Measured " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true) + " is " + UnitFormatter.FormatValue(Math.Round(dT_terminate * 1000, 3), Measurement_Unit.us) + " [Limit ≤ 28ms]", -1);
                        qITest.UpdateTestResult(TestResult.PASS);
                    }
                }
                else
                {
                    // A coil voltage of zero or below right after the packet is treated as power
                    // already removed. T_terminate is reported as 0 and no measurement is added in
                    // this branch.
                    dT_terminate = 0;
                    qITest.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet", -1);
                    qITest.UpdateTestResult(TestResult.PASS);
                }
            }
            return dT_terminate;
        }
        /// <summary>
        /// 8.1.x illegal-packet check: finds the packet of msgType the tester sent (decoded element
        /// MsgResults_x equal to actualvalue; -1 takes the first of that type) and judges T_terminate
        /// from its end up to the next digital ping. ObjComm is the measurement list or the
        /// QI_TesterCommCfg whose measurement list takes the reading.
        /// </summary>
        public void Validate812(QIvalidationhelper qIvalidationhelper, QITestResult qITest, MsgType msgType, int actualvalue, MsgDecodedEnum MsgResults_x = MsgDecodedEnum.NONE, object ObjComm = null)
        {
            // ObjComm may be either the measurement list itself or a QI_TesterCommCfg. Any other
            // type, or null, leaves measurements null, and GetT_terminate then records no
            // measurement.
            List<Measurement> measurements = ObjComm as List<Measurement> ?? (ObjComm as QI_TesterCommCfg)?.m_MeasurementObj;
            QIMsg illegalPkt = GetExpectedQIMessage(qIvalidationhelper.qIMsgs, msgType, MsgResults_x, actualvalue);
            // The next DPING is the first one in list order that starts after the illegal packet
            // has stopped. It is passed to GetT_terminate as the Detach packet, so its start marks
            // the end of T_terminate.
            QIMsg nextPing = illegalPkt == null ? null : qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.DPING && x.dStartTime > illegalPkt.dStopTime);
            if (nextPing == null)
            {
                qITest.UpdateTestResult(TestResult.FAIL);
                // The description tells the two failures apart: no illegal packet was found at
                // all, or no ping followed it.
                qITest.UpdateTestDesc(illegalPkt == null ? "Tester unable to send Expected Message." : "Power Transmitter did not remove the power signal after the illegal packet", -1);
                return;
            }
            GetT_terminate(qITest, nextPing, illegalPkt, measurements);
        }
        /// <summary>
        /// This method is to calculate the terminate time from coil voltage assertion
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="coilvtgpkpk"></param>
        /// <param name="Illegal_pkt"></param>
        /// <param name="Measurement_obj"></param>
        /// <returns></returns>
        public double GetT_terminatefromCoilVtg(QITestResult qITest, AssersionMsg coilvtgpkpk, QIMsg Illegal_pkt, List<Measurement> Measurement_obj = null)
        {
            double dT_terminate = 0.0F;
            // The assertion time and the packet stop are both in seconds. Example: an assertion at
            // 1.015 after a stop at 1.000 gives 0.015, which passes the 28 ms limit.
            dT_terminate = coilvtgpkpk.dStartTime - Illegal_pkt.dStopTime;
            // A negative gap means the voltage had already dropped before the illegal packet
            // ended. It counts as a pass with T_terminate forced to 0, and no index or timing is
            // mapped.
            if (dT_terminate < 0)
            {
                dT_terminate = 0.0F;
                qITest.UpdateTestResult(TestResult.PASS);
                qITest.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet, T_terminate = 0ms", -1);
            }
            else
            {
                if (dT_terminate <= 0.028)
                    qITest.UpdateTestResult(TestResult.PASS);
                else
                    qITest.UpdateTestResult(TestResult.FAIL);
                qITest.UpdateTestDesc("Measured " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true) + " is " + UnitFormatter.FormatValue(Math.Round(dT_terminate * 1000, 3), Measurement_Unit.us) + " [Limit ≤ 28ms]", -1);
                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest, Illegal_pkt.GlobalPktIndex, coilvtgpkpk.dStartTime, Illegal_pkt.dStopTime);
            }
            // The measurement is added in both branches, so a 0 ms reading is also recorded when a
            // list is given.
            Measurement_obj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_terminate, Illegal_pkt?.dStartTime.ToString(), dT_terminate * 1000, Measurement_Unit.ms, Measurement_Unit_Prefix.m));
            return dT_terminate;
        }

        public QIMsg GetRPMsg(List<QIMsg> qIMsgs, int iMode)
        {
            QIMsg rPMsg = null;
            for (int i = 0; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == MsgType.QI_RP)
                {
                    // A QI_RP packet counts only when its Operating_Mode element has a raw
                    // ParamValue equal to iMode. The first such packet is returned, or null if
                    // none matches.
                    QIMsgElement element = GetQIdecodedElement(qIMsgs[i].iMsgElements, MsgDecodedEnum.Operating_Mode);
                    if (element?.ParamValue == iMode)
                    {
                        rPMsg = qIMsgs[i];
                        break;
                    }
                }
            }
            return rPMsg;
        }
        /// <summary>
        /// This method is to Validate BSUT_PTC packet. ctrlErr validation is mandatory to verify.
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIphases"></param>
        /// <param name="drectifiedVolt"></param>
        /// <param name="iTolerancePercentage"></param>
        /// <param name="isEPP"></param>
        /// <returns></returns>
        public bool ValidateBSUT_PTC(QITestResult Qitestobj, List<QIPhaseControl> qIphases, double drectifiedVolt, int iTolerancePercentage = 2, bool isEPP = false, bool isCE101required = false)
        {
            bool iStatus = false;
            // find the idx of PTC in all the qiphases
            int iPTCindx = GetBSUT_PTC_index(qIphases, drectifiedVolt, isEPP);
            if (iPTCindx >= 0)
            {
                QIPhaseControl qIPhase = qIphases[iPTCindx];
                if (qIPhase != null)
                {
                    // The Power Transfer phase is found by searching forward from that Selection
                    // index. Example: with phases [Selection, Ping, Power Transfer], index 0 leads
                    // here to the phase at index 2.
                    qIPhase = GetExpectedQIphase(qIphases, Phase_Type.Power_transfer_Phase, iPTCindx);
                    if (qIPhase != null)
                    {
                        // verify Control error value
                        iStatus = ValidateControlErrormsg(Qitestobj, qIPhase.qIMsgs, drectifiedVolt, 0, iTolerancePercentage, isEPP, isCE101required);
                    }
                }
            }
            else
            {
                // When no sequence matched, Get_PTC_Failure writes the reason to the test, and
                // this method returns false.
                Get_PTC_Failure(Qitestobj, qIphases, isEPP);
            }
            return iStatus;
        }
        /// <summary>
        /// This method is to validate VR expected packets
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIMsgs"></param>
        /// <param name="vr"></param>
        /// <param name="tol"></param>
        /// <param name="isEPP"></param>
        /// <returns></returns>
        public bool validateVR(QITestResult qITest, List<QIMsg> qIMsgs, double vr, int tol = 0, bool isEPP = false)
        {
            bool iStatus = false;
            // vr is passed as the target voltage and tol as the tolerance percentage. The verdict
            // is written to qITest by ValidateControlErrormsg.
            ValidateControlErrormsg(qITest, qIMsgs, vr, 0, tol, isEPP);
            return iStatus;
        }
        /// <summary>
        /// This method is to validate ping phase packets
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIPhase"></param>
        /// <param name="twakeTime_ms"></param>
        /// <param name="itol"></param>
        /// <returns></returns>
        public bool ValidatepingPhase(QITestResult Qitestobj, QIPhaseControl qIPhase, double twakeTime_ms = 40, double itol = 0.25)
        {
            bool iStatus = false;
            if (qIPhase != null)
            {
                // At least two messages are needed, because the first must be the ping and the
                // second the Signal Strength packet.
                if (qIPhase.qIMsgs?.Count >= 2)
                {
                    // The two position checks below can each record SKIPPED. When either one
                    // fails, the combined check also records "BSUT is not detected."
                    if (qIPhase.qIMsgs[0].msgType != MsgType.QI_ANALOACQTNPLGPM_PING)
                    {
                        Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                        Qitestobj.UpdateTestDesc("Tester failed to send Digital Ping", -1);
                    }
                    if (qIPhase.qIMsgs[1].msgType != MsgType.QI_SIG)
                    {
                        Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                        Qitestobj.UpdateTestDesc("Tester failed to send Signal Strength", -1);
                    }
                    if ((qIPhase.qIMsgs[1].msgType == MsgType.QI_SIG) && (qIPhase.qIMsgs[0].msgType == MsgType.QI_ANALOACQTNPLGPM_PING))
                    {
                        // The gap is measured from the end of the ping to the header start of the
                        // Signal Strength packet, converted to milliseconds.
                        double dtimediff = Math.Abs(qIPhase.qIMsgs[1].dStartheaderTime - qIPhase.qIMsgs[0].dStopTime) * 1000;
                        // Both bounds are strict. With the defaults 40 and 0.25, 40.1 ms passes,
                        // while exactly 40.25 ms or 39.75 ms does not.
                        if ((dtimediff > (twakeTime_ms - itol)) && (dtimediff < (twakeTime_ms + itol)))
                        {
                            Qitestobj.UpdateTestResult(TestResult.PASS);
                            // The ± tolerance is shown in the description only when itol differs
                            // from its default of 0.25.
                            if (itol != 0.25)
                                Qitestobj.UpdateTestDesc($"Tester sent Signal Strength packet in Twake time interval, measured time is  {StaticHelpers.FormatTime(dtimediff / 1000, Units.MICRO)} Limit : [{twakeTime_ms.ToString()} ± {itol}]ms.", -1);
                            else
                                Qitestobj.UpdateTestDesc("Tester sent Signal Strength packet in Twake time interval, measured time is  :" + StaticHelpers.FormatTime(dtimediff / 1000, Units.MICRO) + " Limit :" + twakeTime_ms.ToString() + "ms.", -1);
                            iStatus = true;
                        }
                        else
                        {
                            Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                            Qitestobj.UpdateTestDesc("Tester failed to send Signal Strength packet with in Twake time interval, measured time is  :" + StaticHelpers.FormatTime(dtimediff / 1000, Units.MICRO) + " Expected is :" + twakeTime_ms.ToString() + "ms.", -1);
                        }
                        // The result is mapped to the Signal Strength packet, using the window
                        // from the ping's end to the Signal Strength header start.
                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj, qIPhase.qIMsgs[1].GlobalPktIndex, qIPhase.qIMsgs[0].dStopTime, qIPhase.qIMsgs[1].dStartheaderTime);
                    }
                    else
                    {
                        Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                        Qitestobj.UpdateTestDesc("BSUT is not detected.", -1);
                    }
                }
                else
                {
                    Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                    Qitestobj.UpdateTestDesc("Insufficient messages in ping phase.", -1);
                    Qitestobj.UpdateTestDesc("BSUT could not enter into ping phase.", -1);
                }
            }
            else
            {
                Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                Qitestobj.UpdateTestDesc("BSUT could not enter into ping phase.", -1);
            }
            return iStatus;
        }
        /// <summary>
        /// This method is to vaidate the preamble in packet.
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIPhase"></param>
        /// <param name="preamblebits"></param>
        /// <returns></returns>
        public bool ValidatePreamble(QITestResult Qitestobj, QIPhaseControl qIPhase, int preamblebits = 11)
        {
            bool iStatus = false;
            // Ping and CI packets are skipped. The first other packet alone decides the verdict,
            // because both branches break out of the loop.
            for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
            {
                if ((qIPhase.qIMsgs[i].msgType != MsgType.QI_ANALOACQTNPLGPM_PING) && (qIPhase.qIMsgs[i].msgType != MsgType.QI_CI))
                {
                    if (qIPhase.qIMsgs[i].PreambleCount != preamblebits)
                    {
                        Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                        Qitestobj.UpdateTestDesc("Message preamble count is not matching, sent preamble count is :" + qIPhase.qIMsgs[i].PreambleCount.ToString() +$" Expected count is {preamblebits.ToString()}", -1);
                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj, qIPhase.qIMsgs[i].GlobalPktIndex, qIPhase.qIMsgs[i].dStartTime, qIPhase.qIMsgs[i].dStopTime);
                        break;
                    }
                    else
                    {
                        Qitestobj.UpdateTestResult(TestResult.PASS);
                        Qitestobj.UpdateTestDesc("Message Preamble Count is :" + qIPhase.qIMsgs[i].PreambleCount.ToString() + $" Expected count is {preamblebits.ToString()}", -1);
                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj, qIPhase.qIMsgs[i].GlobalPktIndex, qIPhase.qIMsgs[i].dStartTime, qIPhase.qIMsgs[i].dStopTime);
                        iStatus = true;
                        break;
                    }
                }
            }
            // If the phase holds only ping and CI packets, no result is written and the method
            // returns false.
            return iStatus;
        }
        /// <summary>
        /// This method is to Validate Identification and configuration Phase of the given qiphase
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIPhase"></param>
        /// <param name="expectedmsgs"></param>
        /// <param name="dTsilentorTstart_ms"></param>
        /// <param name="IstSilent"></param>
        /// <param name="tol_ms"></param>
        /// <returns></returns>
        public bool ValidateIdentificationAndConfigurationPhase(QITestResult Qitestobj, QIPhaseControl qIPhase, List<MsgType> expectedmsgs, double dTsilentorTstart_ms = 14, bool IstSilent = false, double tol_ms = 0.250)
        {
            bool iStatus = false;
            if (qIPhase.qIMsgs.Count > 0)
            {
                // k is the position in expectedmsgs of the next message type to match. msg1 is the
                // previous packet, used as the start of each timing check.
                int k = 0;
                QIMsg msg1 = qIPhase.qIMsgs[0];
                // If the first packet is not expectedmsgs[0], k stays 0, and the second packet is
                // then checked against expectedmsgs[0]. The first packet still serves as the
                // timing reference.
                if (msg1.msgType == expectedmsgs[k])
                    k = 1;
                for (int j = 1; j < qIPhase.qIMsgs.Count; j++)
                {
                    if (qIPhase.qIMsgs[j].msgType == expectedmsgs[k])
                    {
                        // The milliseconds are turned into seconds, so the defaults 14 and 0.25
                        // become 0.014 s and 0.00025 s. The final status is the result of the last
                        // timing check that ran.
                        iStatus = validateTimingbetweenMsgs(Qitestobj, msg1, qIPhase.qIMsgs[j], dTsilentorTstart_ms / 1000.0F, !IstSilent, tol_ms / 1000.0F);
                        k++;
                        // Example: expected [A,B,C] and packets A,B,C. A sets k to 1, B is timed
                        // from A, C is timed from B, k reaches 3 and the result is mapped to C.
                        if (k == expectedmsgs.Count)
                        {
                            CommonHelper.Map_TestResult_Index_Timing(Qitestobj, qIPhase.qIMsgs[j].GlobalPktIndex, qIPhase.qIMsgs[j].dStartTime, qIPhase.qIMsgs[j].dStopTime);
                            break;
                        }
                        else { msg1 = qIPhase.qIMsgs[j]; }
                    }
                    else
                    {
                        // Any packet out of the expected order stops the walk. The status keeps
                        // the result of the last timing check, or false if there was none.
                        Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                        Qitestobj.UpdateTestDesc("Tester Sent Unexpected message :" + qIPhase.qIMsgs[j].msgType.ToString() + ", expected message is :" + expectedmsgs[k].ToString(), -1);
                        CommonHelper.Map_TestResult_Index_Timing(Qitestobj, qIPhase.qIMsgs[j].GlobalPktIndex, qIPhase.qIMsgs[j].dStartTime, qIPhase.qIMsgs[j].dStopTime);
                        break;
                    }
                }
            }
            else
            {
                Qitestobj.UpdateTestResult(TestResult.FAIL);
                Qitestobj.UpdateTestDesc("BSUT could not enter into Idenification and configuration phase", -1);
            }
            return iStatus;
        }
        /// <summary>
        /// This method is to validate the tester behaviour in power transfer phase
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIPhase"></param>
        /// <param name="dRectifedVoltage"></param>
        /// <param name="iTolerancePercentage"></param>
        /// <param name="iSEPP"></param>
        /// <returns></returns>
        public bool ValidatePowerTransferPhase(QITestResult Qitestobj, QIPhaseControl qIPhase, double dRectifedVoltage, int iTolerancePercentage = 2, bool iSEPP = true)
        {
            bool iStatus = true;
            // The verdict is written by ValidateControlErrormsg, using dRectifedVoltage as the
            // target and iTolerancePercentage as the tolerance.
            ValidateControlErrormsg(Qitestobj, qIPhase.qIMsgs, dRectifedVoltage, 0, iTolerancePercentage, iSEPP);
            return iStatus;
        }
        /// <summary>
        /// This method is to validate the tester behaviour on negotiation phase
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="qIPhase"></param>
        /// <returns></returns>
        public bool ValidateNegotiationPhase(QITestResult Qitestobj, QIPhaseControl qIPhase)
        {
            bool iStatus = true;
            return iStatus;
        }

        public bool Get_PTC_Failure(QITestResult Qitestobj, List<QIPhaseControl> qIphases, bool isEPP = false)
        {
            bool status = false;
            // The first Power Transfer phase in the list is the one whose preceding phases are
            // checked.
            int iPTCstartindex = qIphases.FindIndex(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
            List<Phase_Type> PhaseTypes = new List<Phase_Type> { Phase_Type.Selection_Phase, Phase_Type.Ping_Phase, Phase_Type.Power_transfer_Phase };
            // The single & always evaluates VerifyBPPProfileForC3TPR. The five-phase sequence is
            // expected only for EPP runs whose profile is not BPP-like. All other cases expect
            // Selection, Ping and Power Transfer.
            if (!VerifyBPPProfileForC3TPR() & isEPP)
                PhaseTypes = [Phase_Type.Selection_Phase, Phase_Type.Ping_Phase, Phase_Type.Identification_And_Configuration_Phase, Phase_Type.Negotiation_phase, Phase_Type.Power_transfer_Phase];
            int ikind = 0;
            if (iPTCstartindex >= 0)
            {
                // The first Power Transfer index must leave room for all the expected phases
                // before it, so a sequence that starts at index 0 is accepted.
                if (0 <= (iPTCstartindex + 1 - PhaseTypes.Count) && ((iPTCstartindex - PhaseTypes.Count) < qIphases.Count))
                {
                    // The walk runs backwards from the Power Transfer phase and compares each
                    // phase with the expected list read from its end; index 0 is included.
                    for (int i = iPTCstartindex; i >= 0; i--)
                    {
                        // Example: for [Selection, Ping, Power Transfer], ikind 1, 2 and 3 compare
                        // the phases at indices 2, 1 and 0 with the last, middle and first
                        // expected types. No result is written when all of them match.
                        ikind++;
                        if (qIphases[i].PhaseType != PhaseTypes[PhaseTypes.Count - ikind])
                        {
                            Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                            // The description names the expected phase type that was missing at
                            // that position.
                            Qitestobj.UpdateTestDesc("BSUT entered into Power transfer Phase with out, " + PhaseTypes[PhaseTypes.Count - ikind].ToString(), -1);
                            break;
                        }
                        else if (ikind == PhaseTypes.Count)
                            break;
                    }
                }
                else
                {
                    Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                    Qitestobj.UpdateTestDesc("BSUT entered power transfer message with improper Phase sequence.", -1);
                }
            }
            else
            {
                Qitestobj.UpdateTestResult(TestResult.SKIPPED);
                Qitestobj.UpdateTestDesc("BSUT could not enter into Power transfer Phase.", -1);

            }
            return status;
        }
        /// <summary>
        /// This method is to find the index of PTC phase
        /// </summary>
        /// <param name="qIphases"></param>
        /// <param name="drectifedVoltage"></param>
        /// <param name="isEPP"></param>
        /// <returns></returns>
        public int GetBSUT_PTC_index(List<QIPhaseControl> qIphases, double drectifedVoltage = 0, bool isEPP = false)
        {
            int PTCindex = -1;
            // The expected order is the same as in Get_PTC_Failure: three phases, or five for EPP
            // runs on a profile that is not BPP-like.
            List<Phase_Type> PhaseTypes = new List<Phase_Type> { Phase_Type.Selection_Phase, Phase_Type.Ping_Phase, Phase_Type.Power_transfer_Phase };
            if (!VerifyBPPProfileForC3TPR() & isEPP)
                PhaseTypes = [Phase_Type.Selection_Phase, Phase_Type.Ping_Phase, Phase_Type.Identification_And_Configuration_Phase, Phase_Type.Negotiation_phase, Phase_Type.Power_transfer_Phase];
            int PhaseIndex = 0;
            for (int i = 0; i < qIphases?.Count; i++)
            {
                // Every Selection phase becomes the candidate start, whether or not it fits the
                // current position in the sequence.
                if (qIphases[i].PhaseType == Phase_Type.Selection_Phase)
                    PTCindex = i;
                if (qIphases[i].PhaseType == PhaseTypes[PhaseIndex])
                {
                    PhaseIndex++;
                    if (qIphases[i].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        for (int j = 0; j < qIphases[i].qIMsgs.Count; j++)
                        {
                            // The reset runs for every message, so the sequence stays complete
                            // only if a qualifying control error packet triggers the break below.
                            PhaseIndex = 0;
                            if (qIphases[i].qIMsgs[j].msgType == MsgType.QI_CTL_RRX)
                            {
                                QIMsgElement qIMsgElement = GetQIdecodedElement(qIphases[i].qIMsgs[j].iMsgElements, MsgDecodedEnum.Control_Error);
                                if (qIMsgElement != null)
                                {
                                    int s8_ctrlerr = StaticHelpers.ConvertTwosComplementByteToInteger((byte)qIMsgElement.ParamValue);
                                    // Only a signed control error of -1, 0 or 1 qualifies.
                                    if (s8_ctrlerr == 1 || s8_ctrlerr == 0 || s8_ctrlerr == -1)
                                    {
                                        // The rectified voltage is read from the average taken
                                        // 0.02 s after the packet ends. It must be within ±0.1 V
                                        // of drectifedVoltage; example: a target of 5.0 accepts
                                        // 4.9 to 5.1.
                                        double dVtg = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIphases[i].qIMsgs[j].dStopTime + 0.02, 0.001, "");

                                        if ((dVtg >= (drectifedVoltage - 0.1)) && (dVtg <= (drectifedVoltage + 0.1)))
                                        {
                                            PhaseIndex = PhaseTypes.Count;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Once the full sequence and a settled voltage are found, the search stops,
                    // and PTCindex holds that sequence's Selection phase index.
                    if (PhaseIndex == PhaseTypes.Count)
                        break;
                }
                else if (qIphases[i].PhaseType == Phase_Type.Selection_Phase)
                {
                    // A Selection phase out of order starts a new match at once.
                    PhaseIndex = 1;
                }
                else
                {
                    // Any other phase out of the expected order discards the partial match.
                    PhaseIndex = 0;
                    // The candidate start is dropped, so only a later Selection phase can set a
                    // new one.
                    PTCindex = -1;
                }
            }
            return PTCindex;
        }
        /// <summary>
        /// This method is to verify bpp profile for c3 module
        /// </summary>
        /// <returns></returns>
        public bool VerifyBPPProfileForC3TPR()
        {
            bool returnVal = false;
            // extchk is the ExtendedTesterCapabilities flag read from the ESDF configuration. It
            // is passed to the MPP check below.
            bool extchk = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.TesterEXTCapabilities, ESDFComboBoxEntries.ExtendedTesterCapabilities);
            // The DUT counts as BPP-like when its profile is MPP_BPP, or when it is one of the
            // listed MPP profiles and the extended tester capability is off.
            if (DutProfile.MPP_BPP == QIHelper._dutProfile || VerifyMPPProfileForC3TPR(extchk))
            {
                returnVal = true;
            }

            return returnVal;
        }
        /// <summary>
        /// This method is to verify MPP profile for C3 module.
        /// </summary>
        /// <param name="extchk"></param>
        /// <returns></returns>
        private bool VerifyMPPProfileForC3TPR(bool extchk)
        {
            // True only if the global DUT profile is one of these six MPP variants and extchk is
            // false.
            return (DutProfile.MPP_UNENC_KDET_EXLD == QIHelper._dutProfile || DutProfile.MPP_ENC == QIHelper._dutProfile || DutProfile.MPP_EPT == QIHelper._dutProfile || DutProfile.MPP_UNENC == QIHelper._dutProfile
                || DutProfile.MPP_ENC_CPM == QIHelper._dutProfile || DutProfile.MPP_ENC_CPM_EPT == QIHelper._dutProfile) && extchk == false;
        }

        /// <summary>
        /// This method is to get the expected qi phase from the qiphases in a session
        /// </summary>
        /// <param name="qIPhases">expected qi phases list</param>
        /// <param name="expectedPhase">expected qi phase</param>
        /// <param name="iIndex"> iIndex = 0, default:- This index is to specify the position / index to start the search in qiPhases list ;</param>
        /// <param name="expectednumberofPackets">expectednumberofPackets = 0, default:- This is to specify the expected packets that should be in the qi phase ;</param>
        /// <param name="ExpectedmsginPhase">This is to specify the expected packets that should be in the qi phase and it is optional</param>
        /// <returns>returns the Qi Phase that exactly matches the expected phase</returns>
        public QIPhaseControl GetExpectedQIphase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0, int expectednumberofPackets = 0, MsgType ExpectedmsginPhase = MsgType.NONE)
        {
            QIPhaseControl qIPhase = null;
            // A null list gives null without entering the try block.
            if (qIPhases == null)
                return qIPhase;
            try
            {
                // The search starts at iIndex. An index at or past the end gives null. A negative
                // index makes the list access throw, which the catch below absorbs, so the result
                // is null.
                for (int phasecount = iIndex; phasecount < qIPhases.Count; phasecount++)
                {
                    if (qIPhases[phasecount].PhaseType == expectedPhase)
                    {
                        // A positive expectednumberofPackets requires at least that many messages
                        // in the phase. A value of zero or less skips this check.
                        if (expectednumberofPackets > 0)
                        {
                            if (qIPhases[phasecount].qIMsgs.Count >= expectednumberofPackets)
                            {
                                // When ExpectedmsginPhase is set, the phase must also contain at
                                // least one message of that type. Phases that fail either filter
                                // are passed over, and the search continues with the next phase.
                                if (ExpectedmsginPhase != MsgType.NONE)
                                {
                                    QIMsg qIMsg = qIPhases[phasecount].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                    if (qIMsg != null)
                                    {
                                        qIPhase = qIPhases[phasecount];
                                        break;
                                    }
                                }
                                else
                                {
                                    qIPhase = qIPhases[phasecount];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            if (ExpectedmsginPhase != MsgType.NONE)
                            {
                                QIMsg qIMsg = qIPhases[phasecount].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                if (qIMsg != null)
                                {
                                    qIPhase = qIPhases[phasecount];
                                    break;
                                }
                            }
                            else
                            {
                                qIPhase = qIPhases[phasecount];
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Returns the first phase at or after iIndex that passes every requested filter, or
            // null when none does.
            return qIPhase;
        }
    }
}

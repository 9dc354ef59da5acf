/*
 * Validation helpers that walk a phase's ordered list of decoded QI messages and pair them with
 * samples from the real-time data manager to judge tester and BSUT behaviour. Most methods scan
 * qIMsgs by index and treat the message right after a match as its response when that message's
 * category is Response; the PPDE variant looks two messages ahead instead. Voltage checks read
 * averages, maxima or cross-over results over a time window anchored on a message's start or stop
 * time. Verdicts go into the QITestResult passed in, through UpdateTestResult, UpdateTestDesc and
 * index/timing mapping. The return value carries the message found or a flag for the caller.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using System.Windows.Forms;
using static AppFrameWork.Constants;

namespace QiDataModelTPR
{
    public partial class QI_Helper
    {
        #region FOD


        /// <summary>
        /// Measures peak rectified voltage in the gap between the end of the shutdown event and the
        /// start of the next packet. The result is PASS when the peak is at or below limit and FAIL
        /// above it. Returns true whenever a measurement was made, even on FAIL. False means the
        /// test was set to NA for a missing packet or shutdown, or an exception was logged.
        /// </summary>
        public bool VerifyVrectMax(QIvalidationhelper qIvalidationhelper, QITestResult itest, QIMsg nextDataPacket, out double maxVrect, dynamic Shutdown, MsgType Illegalpktname = MsgType.SigStr, List<Measurement> measurementobj = null, bool skipMapping = false, double limit = 19, double tolerance = 0.011)
        {
            // maxVrect must be assigned before any return, so it stays 0 on the NA paths.
            maxVrect = 0;
            try
            {

                // The packet type name is used only in the NA descriptions below.
                string exceptedtype = Illegalpktname == MsgType.SigStr ? EnumHelper.GetEnumDescription(MsgType.SigStr, true) : EnumHelper.GetEnumDescription(Illegalpktname, true);
                if (nextDataPacket == null)
                {
                    itest.UpdateTestDesc("Tester did not send the next " + exceptedtype + " data packet, unable to measure VRECT", -1);
                    itest.UpdateTestResult(TestResult.NA);
                    return false;
                }

                if (Shutdown == null)
                {
                    itest.UpdateTestDesc("BSUT did not remove power signal before sending " + exceptedtype + " data packet", -1);
                    itest.UpdateTestResult(TestResult.NA);
                    return false;
                }

                // dStopTime is read from the dynamic Shutdown object and cast at run time; a
                // missing member or non-numeric value throws into the catch below.
                double test_start_time = (double)Shutdown.dStopTime;
                // The window ends tolerance before the next packet starts, so the packet itself is
                // not sampled. Example: stop 1.200, next start 1.500 and tolerance 0.011 give an
                // end of 1.489 and a duration of 0.289.
                double test_end_time = nextDataPacket.dStartTime - tolerance;
                double duration = test_end_time - test_start_time;
                // The first out value is discarded, and the second is taken as the maximum over
                // the window.
                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, test_start_time, duration, out _, out maxVrect);
                // The boundary is inclusive: with the default limit of 19, a reading of exactly 19
                // passes.
                if (maxVrect <= limit)
                {
                    itest.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                }

                // The description is written after the verdict, with the reading shown to three
                // decimals.
                itest.UpdateTestDesc(string.Format("Measured maximum VRECT is {0:F3}V [Limit ≤ {1}V]", maxVrect, limit), -1);
                // With skipMapping true, the result is not tied to the packet index and window
                // times here.
                if (skipMapping == false)
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest, nextDataPacket.GlobalPktIndex, test_start_time, test_end_time);
                // When no measurement list is given, the null-conditional call records nothing;
                // the start time is stored in its string form.
                measurementobj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VRECT_MAX, test_start_time.ToString(), maxVrect, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));

                return true;
            }
            catch (Exception e)
            {
                // Exceptions are only logged; any verdict already written to itest stays as it
                // was.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MAIN, MethodBase.GetCurrentMethod().Name + e);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when the WPID element equals expectedWpidValue and the packet's
        /// PING_CRC_EPP element holds the fixed checksum. It writes two description lines but never
        /// sets a verdict on itest1, so the caller must act on the returned flag.
        /// </summary>
        public bool ValidateWpidPacket(QITestResult itest1, QIMsg illegalPkt, QIMsgElement wpidElement, int expectedWpidValue)
        {

            try
            {
                var crcVal = GetQIdecodedElement(illegalPkt.iMsgElements, MsgDecodedEnum.PING_CRC_EPP);

                // A missing CRC element makes crcVal null; the lifted comparison then yields false
                // instead of throwing.
                bool crcStatus = crcVal?.ParamValue == 0x53C6; //CRC checksum value should be 0x53C6

                bool wpidStatus = wpidElement.ParamValue == expectedWpidValue; //WPID Value validation

                bool final = (wpidStatus) && (crcStatus);

                // Both descriptions are written whatever the outcome, so a failing packet still
                // has its values logged.
                itest1.UpdateTestDesc(string.Format("Tester sent WPID data packet is 0x{0:X} at {1}",
                                                     wpidElement.ParamValue,
                                                     illegalPkt.dStartTime.FormatTime(Units.MILLI))
                                                     , -1);

                // With no CRC element, the interpolation prints nothing after the 0x prefix.
                itest1.UpdateTestDesc($"Tester sent WPID data packet With CRC value 0x{crcVal?.ParamValue:X}", -1);
                return final;
            }
            catch (Exception e)
            {
                // A null wpidElement throws on ParamValue and ends up here, returning false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MAIN, MethodBase.GetCurrentMethod().Name + e);
                return false;
            }
        }


        /// <summary>
        /// Returns the ICount-th message of type expectedMsg in the phase. When dExpectedvolt is
        /// positive, only messages that also pass the voltage test are counted. Example: with
        /// ICount 2, the first qualifying message raises count to 2 and is discarded, and the
        /// second is returned. If fewer than ICount messages qualify, or qIPhase is null, the
        /// result is null.
        /// </summary>
        public QIMsg GetExpectedPacketfromPhaseWithCrossOverVotlage(QIPhaseControl qIPhase, MsgType expectedMsg, int ICount = 1, double ivoltmeasuretime = 0d, double dExpectedvolt = -1, MeasurementChannels reqChannel = MeasurementChannels.Rectified_Voltage)
        {

            // count is 1-based: it is the position, among qualifying messages, of the one being
            // examined.
            int count = 1;
            QIMsg Iexpectedpkt = null;

            if (qIPhase != null)
            {
                for (int i1x = 0; i1x < qIPhase.qIMsgs.Count; i1x++)
                {
                    if (qIPhase.qIMsgs[i1x].msgType == expectedMsg)
                    {


                        // A non-positive dExpectedvolt turns the voltage check off, and every
                        // message of the type qualifies.
                        if (dExpectedvolt > 0)
                        {
                            double avgval = -1;
                            // Only two channels are handled; with any other reqChannel and a
                            // positive dExpectedvolt, no message qualifies and null is returned.
                            if (reqChannel == MeasurementChannels.Rectified_Voltage)
                            {
                                double Max;
                                // Averages the channel over 0.005 starting ivoltmeasuretime after
                                // the message start, and compares that average with dExpectedvolt.
                                avgval = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)reqChannel, qIPhase.qIMsgs[i1x].dStartTime + ivoltmeasuretime, 0.005, out _, out Max);
                                if (avgval > dExpectedvolt)
                                {
                                    Iexpectedpkt = qIPhase.qIMsgs[i1x];
                                    if (ICount > count)
                                    {
                                        count++;
                                        // Clearing the candidate means that if the list runs out
                                        // before the ICount-th match, null is returned rather than
                                        // an earlier match.
                                        Iexpectedpkt = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            else if (reqChannel == MeasurementChannels.MEASUREMENT_CHANNEL_VRECT_IN)
                            {
                                double thr, x_ax;
                                // For VRECT_IN, a message qualifies when GetCrossOverValue reports
                                // true for dExpectedvolt over the same 0.005 window.
                                if (FWAppObj.FWHost.RTDataManager.GetCrossOverValue((int)reqChannel, qIPhase.qIMsgs[i1x].dStartTime + ivoltmeasuretime, 0.005, dExpectedvolt, out thr, out x_ax))
                                {
                                    Iexpectedpkt = qIPhase.qIMsgs[i1x];
                                    if (ICount > count)
                                    {
                                        count++;
                                        Iexpectedpkt = null;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                        }
                        else
                        {
                            Iexpectedpkt = qIPhase.qIMsgs[i1x];
                            if (ICount > count)
                            {
                                count++;
                                Iexpectedpkt = null;
                            }
                            else
                            {
                                break;
                            }
                        }

                    }
                }
            }

            return Iexpectedpkt;
        }


        /// <summary>
        /// Finds the first NegoReq in the phase and takes its response through the EXT_ID overload
        /// of GetQImessageResponse. The result is PASS if the response type is in expectedresp and
        /// FAIL if not. It is NA when no NegoReq or no response exists. A null qIPhase leaves
        /// testobj untouched.
        /// </summary>
        public bool ValidateRenegotiationPhase(
        QIPhaseControl qIPhase, QITestResult testobj, List<MsgType> expectedresp)
        {

            bool addional_test_result = false;
            if (qIPhase != null)
            {
                QIMsg qIMsg = null;
                QIMsg qIMsg1 = null;
                for (int i = 0; i < qIPhase.qIMsgs.Count; i++)
                {
                    if (qIPhase.qIMsgs[i].msgType == MsgType.NegoReq)
                    {
                        qIMsg1 = qIPhase.qIMsgs[i];
                        break;
                    }
                }

                if (qIMsg1 != null)
                {
                    // Identical repeats of the request are skipped before the following message is
                    // checked for being a Response.
                    qIMsg = GetQImessageResponse(qIPhase.qIMsgs, qIMsg1, MsgDecodedEnum.EXT_ID);
                    if (qIMsg != null)
                    {
                        if (expectedresp.Contains(qIMsg.msgType))
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Received expected message, Sent message : " + qIMsg1.msgType.ToString()
                                + ", received message : " + qIMsg.msgType.ToString(), -1);

                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            // string.Join lists every accepted type, so two types print as "first
                            // or second".
                            testobj.UpdateTestDesc("Received un-expected message for " + qIMsg1.msgType.ToString() + ", received response is "
                                + qIMsg.msgType.ToString() + " not matches with Expected Response as per spec: "
                                + string.Join(" or ", expectedresp), -1);
                        }
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NA);
                        testobj.UpdateTestDesc("No Response received for " + qIMsg1.msgType.ToString(), -1);
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.NA);
                    testobj.UpdateTestDesc("Tester could not initiate Renegotiation phase", -1);
                }
            }

            return addional_test_result;
        }



        /// <summary>
        /// Scans from the start of the list for each message of msgType and returns the message
        /// right after it if that one is a Response. Otherwise the scan moves on to the next
        /// message of that type, and null is returned when no pair is found.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, MsgType msgType, int istartind = 0)
        {
            QIMsg qirepMsg = null;

            for (int i = 0; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == msgType)
                {
                    // A match in the last slot has no follower and is passed over.
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                        {
                            qirepMsg = qIMsgs[i + 1];
                            break;
                        }
                    }

                }
            }

            return qirepMsg;
        }

        /// <summary>
        /// Works like the overload above, but the scan begins at istartind. A message of msgType
        /// counts only if its msgDecodedEnum element exists and its DecodedVal equals
        /// DecodeEnumpayload. Example: GetReceivedPowerPacket1_WithResponse passes PWR_STATIC and
        /// 1, so only received-power packets decoding to 1 are paired.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, MsgType msgType, MsgDecodedEnum msgDecodedEnum, int DecodeEnumpayload, int istartind = 0)
        {

            QIMsg qirepMsg = null;
            for (int i = istartind; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == msgType)
                {
                    var ele = qIMsgs[i].iMsgElements.GetMsgElement(msgDecodedEnum);
                    // Messages without the element are skipped rather than ending the search.
                    if (ele != null)
                    {
                        if (ele.DecodedVal == DecodeEnumpayload)
                        {
                            if (i + 1 < qIMsgs.Count)
                            {
                                if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                                {
                                    qirepMsg = qIMsgs[i + 1];
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return qirepMsg;
        }

        /// <summary>
        /// Starts at qIMsg's position, located by iMsgInd. For each message of msgType it returns
        /// the message two positions later when that one is a Response; the message directly after
        /// is not examined.
        /// </summary>
        public QIMsg GetQImessageResponse_PPDE(List<QIMsg> qIMsgs, MsgType msgType, QIMsg qIMsg)
        {
            QIMsg qirepMsg = null;
            int start_index = qIMsgs.FindIndex(x => x.iMsgInd == qIMsg.iMsgInd);
            for (int i = start_index; i < qIMsgs.Count; i++)
            {
                if (qIMsgs[i].msgType == msgType)
                {

                    // i + 2 must be inside the list, so matches in the last two slots are skipped.
                    if (i + 2 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 2].msgCategory == MsgCategory.Response)
                        {
                            qirepMsg = qIMsgs[i + 2];
                            break;
                        }
                    }
                }
            }

            return qirepMsg;
        }

        /// <summary>
        /// To get the GSXXXX from the qimsg after the time threshold from QiMsg list
        /// </summary>
        /// <param name="qIMsgs">List QiMsg to search from</param>
        /// <param name="thresholdStartTime">after this time </param>
        /// <returns>GSXXXX qimsg</returns>
        public QIMsg GetValidNextPing(List<QIMsg> qIMsgs, double thresholdStartTime, MeasurementChannels channel = MeasurementChannels.Rectified_Voltage, double difftime = 0.005, double expectedVolt = 0, bool Is19mscheck = true)
        {
            // Holds the first GSXXXX after thresholdStartTime that passes the channel check; it
            // stays null if none does or an exception is logged.
            QIMsg gSXXXX = null;
            try
            {
                double avgval = -1;
                for (int index = 0; index < qIMsgs.Count; index++)
                {
                    if (qIMsgs[index].dStartTime > thresholdStartTime)
                    {

                        if (qIMsgs[index].msgType == MsgType.GSXXXX)
                        {
                            if (channel == MeasurementChannels.Rectified_Voltage)
                            {
                                // Rectified channel: the average over 0.005, starting 0.02 after
                                // the ping, must exceed 2.8. expectedVolt, difftime and
                                // Is19mscheck play no part on this path.
                                avgval = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[index].dStartTime + 0.02, 0.005);
                                if (avgval > 2.8)
                                {
                                    gSXXXX = qIMsgs[index];
                                    break;
                                }
                            }
                            else if (channel == MeasurementChannels.MEASUREMENT_CHANNEL_VRECT_IN)
                            {
                                // VRECT_IN channel: the window is difftime from the ping start,
                                // and the summed magnitudes of the two out values are compared
                                // with expectedVolt. With the default expectedVolt of 0, every
                                // ping passes this step.
                                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channel, qIMsgs[index].dStartTime, difftime, out double maxin, out double minin);
                                if (Math.Abs(minin) + Math.Abs(maxin) >= expectedVolt)
                                {
                                    if (Is19mscheck)
                                    {
                                        // Find returns the first EndPwrTx in list order that
                                        // starts after this ping.
                                        var detachTime = qIMsgs.Find(x => x.msgType == MsgType.EndPwrTx && x.dStartTime > qIMsgs[index].dStartTime);
                                        // The ping is accepted when that EndPwrTx comes at least
                                        // 0.019 after the ping start; otherwise the
                                        // signal-strength route below gets a chance.
                                        if (detachTime != null && IsDetachTimeValid(qIMsgs[index].dStartTime, detachTime.dStartTime))
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, "Next ping is valid with detach time as :" + detachTime.dStartTime.ToString() + " and ping detect as: " + qIMsgs[index].dStartTime.ToString());
                                            gSXXXX = qIMsgs[index];
                                            break;
                                        }

                                        // Second route: the ping is accepted when
                                        // GetImmediateQImsg returns a SigStr for it. If both
                                        // routes fail, the loop moves on to the next GSXXXX.
                                        var sigStrInRenegotationSet = GetImmediateQImsg(qIMsgs, qIMsgs[index], false);
                                        if (sigStrInRenegotationSet != null && sigStrInRenegotationSet.msgType == MsgType.SigStr)
                                        {
                                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, "Next ping is valid with Signal strength as :" + sigStrInRenegotationSet.dStartTime.ToString());
                                            gSXXXX = qIMsgs[index];
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // Without the timing check, any ping that passes the
                                        // voltage test is taken.
                                        gSXXXX = qIMsgs[index];
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Each assignment is followed at once by break, so an exception can only come
                // before a ping is chosen, and null is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MAIN, MethodBase.GetCurrentMethod().Name + e);
            }
            return gSXXXX;
        }
        /// <summary>
        /// Runs the same search as GetValidNextPing with three differences. Is19mscheck defaults to
        /// false, nothing is logged on acceptance, and the second route accepts any non-null
        /// message from GetImmediateQImsg, not only SigStr.
        /// </summary>
        public QIMsg GetValidNextPingWithQImsg(List<QIMsg> qIMsgs, double thresholdStartTime, MeasurementChannels channel = MeasurementChannels.Rectified_Voltage, double difftime = 0.005, double expectedVolt = 0, bool Is19mscheck = false)
        {
            QIMsg gSXXXX = null;
            try
            {
                double avgval = -1;
                for (int index = 0; index < qIMsgs.Count; index++)
                {
                    if (qIMsgs[index].dStartTime > thresholdStartTime)
                    {

                        if (qIMsgs[index].msgType == MsgType.GSXXXX)
                        {
                            if (channel == MeasurementChannels.Rectified_Voltage)
                            {
                                avgval = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[index].dStartTime + 0.02, 0.005);
                                if (avgval > 2.8)
                                {
                                    gSXXXX = qIMsgs[index];
                                    break;
                                }
                            }
                            else if (channel == MeasurementChannels.MEASUREMENT_CHANNEL_VRECT_IN)
                            {
                                FWAppObj.FWHost.RTDataManager.GetAverageValue((int)channel, qIMsgs[index].dStartTime, difftime, out double maxin, out double minin);
                                if (Math.Abs(minin) + Math.Abs(maxin) >= expectedVolt)
                                {
                                    if (Is19mscheck)
                                    {
                                        var detachTime = qIMsgs.Find(x => x.msgType == MsgType.EndPwrTx && x.dStartTime > qIMsgs[index].dStartTime);
                                        if (detachTime != null && IsDetachTimeValid(qIMsgs[index].dStartTime, detachTime.dStartTime))
                                        {
                                            gSXXXX = qIMsgs[index];
                                            break;
                                        }

                                        var sigStrInRenegotationSet = GetImmediateQImsg(qIMsgs, qIMsgs[index], false);
                                        // Any message type satisfies this route here.
                                        if (sigStrInRenegotationSet != null)
                                        {
                                            gSXXXX = qIMsgs[index];
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        gSXXXX = qIMsgs[index];
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MAIN, MethodBase.GetCurrentMethod().Name + e);
            }
            return gSXXXX;
        }

        /// <summary>
        /// True when detachTime is at least 0.019 after currentTime, in the time units of
        /// dStartTime. Example: a ping at 0.000 with a detach at 0.020 passes, and a detach at
        /// 0.010 fails. A detach before the ping gives a negative gap and fails.
        /// </summary>
        private bool IsDetachTimeValid(double currentTime, double detachTime)
        {
            return detachTime - currentTime >= 0.019;
        }

        /// <summary>
        /// Checks one decoded element of msg against fixed accepted values, chosen by the numeric
        /// value of responseMsg; any other responseMsg never matches. A match gives PASS. A
        /// mismatch gives FAIL when updateTestResultFail is set and NA when it is not. Both
        /// outcomes map msg's index and times and write a description with the start time in
        /// microseconds.
        /// </summary>
        public bool Verify_PPDE_2_0_Response(QIMsg msg, MsgType responseMsg, QITestResult testResult, bool updateTestResultFail = false)
        {
            bool match = false;

            if ((int)responseMsg == 0xFF01)
            {
                var element = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.DEVICE_TYPE);
                // Either of two DEVICE_TYPE values counts as a match; a missing element is a
                // mismatch.
                if (element != null && (element.ParamValue == 0xB0 || element.ParamValue == 0xA1))
                {
                    match = true;
                }
            }
            else if ((int)responseMsg == 0xFF0A)
            {
                var element = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.ID);
                // Either of two ID values counts as a match.
                if (element != null && (element.ParamValue == 0x4B || element.ParamValue == 0x96))
                {
                    match = true;
                }
            }
            else if ((int)responseMsg == 0xFF02)
            {
                var element = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Status);
                // Only a Status value of 1 counts as a match.
                if (element != null && element.ParamValue == 0x01)
                {
                    match = true;
                }
            }

            if (match)
            {
                testResult.UpdateTestResult(TestResult.PASS);
                CommonHelper.Map_TestResult_Index_Timing(testResult, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                testResult.UpdateTestDesc(string.Format("Response message {0} found at {1}", responseMsg, StaticHelpers.FormatTime(msg.dStartTime, Units.MICRO)), -1);
            }
            else
            {
                if (updateTestResultFail)
                    testResult.UpdateTestResult(TestResult.FAIL);
                else
                    testResult.UpdateTestResult(TestResult.NA);

                CommonHelper.Map_TestResult_Index_Timing(testResult, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                testResult.UpdateTestDesc(string.Format("Response message {0} found with unknown type at {1}", responseMsg, StaticHelpers.FormatTime(msg.dStartTime, Units.MICRO)), -1);
                return match;
            }

            return match;
        }

        /// <summary>
        /// Returns the response that follows a ReceivedPwr packet whose PWR_STATIC decodes to 1. It
        /// also outputs the last ReceivedPwr packet in list order that stops before that response
        /// stops.
        /// </summary>
        public QIMsg GetReceivedPowerPacket1_WithResponse(List<QIMsg> phaseMessages, out QIMsg receivedPowerPacket)
        {

            // When no response is found, the out parameter is a freshly built QIMsg rather than
            // null, so callers must test the return value to detect failure.
            receivedPowerPacket = new QIMsg();
            QIMsg responseMessage = GetQImessageResponse(phaseMessages, MsgType.ReceivedPwr, MsgDecodedEnum.PWR_STATIC, 1);
            if (responseMessage != null)
            {
                // LastOrDefault takes the final match in list order; it is null only when no
                // ReceivedPwr stops before the response.
                QIMsg maxValReceivedPowerPacket = phaseMessages.Where(msg => msg.msgType == MsgType.ReceivedPwr && msg.dStopTime < responseMessage.dStopTime).LastOrDefault();
                receivedPowerPacket = maxValReceivedPowerPacket;
            }

            return responseMessage;
        }
        #endregion


        #region WP1 New getMessages
        /// <summary>
        /// Starting at qIMsg's position, skips back-to-back repeats of the same request and returns
        /// the Response that directly follows the run. Any other follower ends the search with
        /// null. With EXT_ID, a repeat must have the same type and position-by-position equal
        /// ParamValues; with other enums, it needs the same type and equal DecodedVal. Example:
        /// request, identical request, Response returns that Response.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, QIMsg qIMsg, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.EXT_ID)
        {
            QIMsg qirepMsg = null;
            // Decoded value of the starting message, compared with each follower in the non-EXT_ID
            // branch.
            QIMsgElement msgchk1 = GetQIdecodedElement(qIMsg.iMsgElements, msgDecodedEnum);
            var start_index = (qIMsgs.FindIndex(x => x.iMsgInd == qIMsg.iMsgInd));
            // The bound Count - 1 keeps i + 1 in range, so a start at the last element returns
            // null at once.
            for (int i = start_index; i < qIMsgs.Count - 1; i++)
            {
                QIMsgElement msgchk2 = null;
                if (msgDecodedEnum == MsgDecodedEnum.EXT_ID)
                {
                    //This is special condition for End of PTU qimsg
                    if (qIMsgs[i + 1].msgType == qIMsgs[i].msgType)
                    {
                        if (qIMsgs[i + 1].iMsgElements.Count == qIMsgs[i].iMsgElements.Count)
                        {
                            bool isDiffMsgElements = false;
                            for (int j = 0; j < qIMsgs[i + 1].iMsgElements.Count; j++)
                            {
                                if (qIMsgs[i + 1].iMsgElements[j].ParamValue != qIMsgs[i].iMsgElements[j].ParamValue)
                                {
                                    isDiffMsgElements = true;
                                    break;
                                }
                            }
                            // An identical copy is a repeat: move on and test what follows it.
                            if (isDiffMsgElements == false)
                            {
                                continue;
                            }
                        }
                        // Same type but a different element count or any differing value: the
                        // search stops with null.
                        break;
                    }
                    else if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                    {
                        qirepMsg = qIMsgs[i + 1];
                        break;
                    }
                    // The follower is neither a repeat nor a Response, so there is no direct
                    // response.
                    break;
                }
                else
                {
                    msgchk2 = GetQIdecodedElement(qIMsgs[i + 1].iMsgElements, msgDecodedEnum);

                    // The null-conditional comparison treats two missing elements as equal, so
                    // same-type messages that both lack the element count as repeats.
                    if (qIMsgs[i + 1].msgType == qIMsgs[i].msgType && msgchk2?.DecodedVal == msgchk1?.DecodedVal)
                    {
                        continue;
                    }
                    else if (qIMsgs[i + 1].msgCategory == MsgCategory.Response)
                    {
                        qirepMsg = qIMsgs[i + 1];
                        break;
                    }

                    break;
                }
            }
            return qirepMsg;
        }
        #endregion


        #region check load
        /// <summary>
        /// Tester send simulated resister to BPP at many intervals        
        /// </summary>
        public AssersionMsg ValidateLoad(QITestResult qITest, List<iMsg> QiPktData, double startload, double stopload = -1, CoilType coil = CoilType.ESUT_COIL_1)
        {
            // Looks for a simulated-load message at startload in NPT mode. When found, the test is
            // PASS with mapped timing; when not, it is NA. If stopload is positive, a second
            // message at that value is required too. Its absence downgrades the result to NA, but
            // the first message is still returned.
            AssersionMsg aPPSimLoadQImsg10OHM = null;
            // Get Any Simuted load 15ohm
            var aPPSimLoadQImsg15OHM = GetloadMessage(QiPktData, startload, EloadMode.NPT, -1);

            if (aPPSimLoadQImsg15OHM != null)
            {
                aPPSimLoadQImsg10OHM = aPPSimLoadQImsg15OHM;
                // update Result
                qITest.UpdateTestResult(TestResult.PASS);
                CommonHelper.Map_TestResult_Index_Timing(qITest, aPPSimLoadQImsg15OHM.GlobalPktIndex,
                                                aPPSimLoadQImsg15OHM.dStartTime,
                                                aPPSimLoadQImsg15OHM.dStopTime);
                qITest.UpdateTestDesc("Tester sent " + startload + " Ohms, at " +
                                      aPPSimLoadQImsg15OHM.dStartTime.FormatTime(Units.MILLI), -1);

                // stopload defaults to -1, so this step is skipped unless a positive value is
                // given.
                if (stopload > 0)
                {
                    var check9or10Ohm = GetloadMessage(QiPktData, stopload, EloadMode.NPT, -1);
                    if (check9or10Ohm != null)
                    {
                        // When the second load is found, the verdict stays PASS and no extra
                        // description is written.
                        qITest.UpdateTestResult(TestResult.PASS);

                    }
                    else
                    {
                        // update Result
                        qITest.UpdateTestResult(TestResult.NA);
                        qITest.UpdateTestDesc("Tester failed to send " + stopload + " Ohms", -1);

                    }
                }
            }
            else
            {
                // update Result
                qITest.UpdateTestResult(TestResult.NA);
                qITest.UpdateTestDesc("Tester failed to send " + startload + " Ohms", -1);
            }

            // The result is null exactly when no startload message was found.
            return aPPSimLoadQImsg10OHM;

        }

        #endregion
    }
}

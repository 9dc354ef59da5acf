/*
 * Checks captured protocol packets against expected timing and field values and records each
 * outcome on a QITestResult through UpdateTestResult, UpdateTestDesc and the mapping helpers.
 * Timing checks subtract the start, stop or header-start timestamps of two messages and compare
 * the gap with a target window. Field checks find decoded elements of one message, either by
 * decoded kind or by header byte index, and compare them to expected values with exact double
 * equality. Optional double parameters default to -1, and any negative value switches that field
 * check off, so a caller runs only the checks it passes values for. Phase lookup and CE-list
 * trimming pick the captured data the checks run on, and two numeric helpers scale raw coil
 * values.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Used to validate time difference between packets and update the test object with results
        /// </summary>
        /// <param name="Qitestobj"></param>
        /// <param name="startMsg"></param>
        /// <param name="stopMsg"></param>
        /// <param name="desiredval_sec"></param>
        /// <param name="bheaderstarttime"></param>
        /// <param name="tol"></param>
        /// <param name="isTinterval"></param>
        /// <returns></returns>
        public bool validateTimingbetweenMsgs(QITestResult Qitestobj, QIMsg startMsg, QIMsg stopMsg
           , double desiredval_sec, bool bheaderstarttime = true, double tol = 0.00025, bool isTinterval = false)
        {
            // Stays false unless the measured gap lands inside the window, and also when either
            // message is null or an exception is caught, so the caller's branch on the return
            // value matches the PASS path only.
            bool bstatus = false;
            // Any exception, including one raised by the result, description or mapping calls, is
            // logged and swallowed, and the method then returns whatever bstatus held at that
            // point.
            try
            {
                // Both messages are needed to form a gap; a missing one falls to the NOT_RUN
                // branch below rather than failing the test.
                if (startMsg != null && stopMsg != null)
                {
                    // msg1_index and msg2_index hold the two timestamps the gap was measured
                    // between, so the mapping call can mark that span on the test result.
                    double msg1_index;
                    double msg2_index = 0;
                    double timeTaken = 0;
                    // T-interval mode measures start to start; otherwise the gap runs from the end
                    // of the first message to the start of the second.
                    if (isTinterval)  //T-Interval
                    {
                        // Math.Abs makes the order of the two messages irrelevant to the size of
                        // the gap, so a stop message captured before the start message still
                        // yields a positive value.
                        timeTaken = Math.Abs(stopMsg.dStartTime - startMsg.dStartTime);
                        msg1_index = startMsg.dStartTime;
                        msg2_index = stopMsg.dStartTime;
                    }
                    else     //end of msg to start 
                    {
                        // End-to-start gap: the first message's stop time against the second
                        // message's start time, so the first message's own length is excluded.
                        timeTaken = Math.Abs(stopMsg.dStartTime - startMsg.dStopTime);
                        msg1_index = startMsg.dStopTime;
                        msg2_index = stopMsg.dStartTime;
                    }
                    // Rounding to four decimals gives the comparison a resolution of 0.1 ms when
                    // times are in seconds; for example 0.005123 becomes 0.0051.
                    var rounded_Timetaken = Math.Round(timeTaken, 4);

                    //check start header time
                    if (bheaderstarttime)
                    {
                        // With bheaderstarttime set, which is the default, the header start time
                        // of the stop message replaces its plain start time and the values worked
                        // out above are overwritten.
                        if (isTinterval) //T-Interval
                        {
                            // Header-to-header gap for T-interval mode: both ends use
                            // dStartheaderTime, so any delay before each header does not enter the
                            // measurement.
                            timeTaken = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStartheaderTime);
                            msg1_index = startMsg.dStartheaderTime;
                            msg2_index = stopMsg.dStartheaderTime;
                        }
                        else     //end of msg to start 
                        {
                            // The first message still contributes its stop time here; only the
                            // second end moves to the header start.
                            timeTaken = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStopTime);
                            msg1_index = startMsg.dStopTime;
                            msg2_index = stopMsg.dStartheaderTime;
                        }
                        // Rounded again because timeTaken was replaced; the description below
                        // still prints the unrounded timeTaken.
                        rounded_Timetaken = Math.Round(timeTaken, 4);
                    }

                    // Window check on the rounded gap. With desiredval_sec 0.005 and tol 0.00025
                    // the window is 0.00475 to 0.00525, so 0.0051 passes and 0.0053 does not. With
                    // tol 0 the rounded gap must equal the target exactly. A gap outside the
                    // window is recorded as NOT_RUN, not FAIL.
                    if (rounded_Timetaken < (desiredval_sec - tol) || rounded_Timetaken > (desiredval_sec + tol))
                    { Qitestobj.UpdateTestResult(TestResult.NOT_RUN); }
                    else
                    {
                        bstatus = true;
                        Qitestobj.UpdateTestResult(TestResult.PASS);
                    }
                    // A non-zero tolerance is reported as a Limit range and a zero tolerance as a
                    // single Target value; the "at" time is always the first message's plain start
                    // time, whichever timestamps were measured.
                    if (tol != 0.0)
                        Qitestobj.UpdateTestDesc("TPR set timing in between " + startMsg.msgType.ToString() + " and " + stopMsg.msgType.ToString() + " data packets is " + StaticHelpers.FormatTime(timeTaken) + " at " + StaticHelpers.FormatTime(startMsg.dStartTime)
                            + ", Limit: [" + StaticHelpers.FormatTime(desiredval_sec - tol) + "~" + StaticHelpers.FormatTime(desiredval_sec + tol) + "]");
                    else
                        Qitestobj.UpdateTestDesc("TPR set timing in between " + startMsg.msgType.ToString() + " and " + stopMsg.msgType.ToString() + " data packets is " + StaticHelpers.FormatTime(timeTaken) + " at " + StaticHelpers.FormatTime(startMsg.dStartTime)
                            + ", Target: [" + StaticHelpers.FormatTime(desiredval_sec) + "]");

                    // Ties the result to the first message's global packet index and to the two
                    // timestamps actually used, so the header or non-header choice above shows up
                    // in the mapping.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Qitestobj, startMsg.GlobalPktIndex, msg1_index, msg2_index);//Map the data packets 
                }
                else
                {
                    // Missing messages give NOT_RUN with a capture hint, and nothing is mapped
                    // because there are no packets to point to.
                    Qitestobj.UpdateTestResult(TestResult.NOT_RUN);
                    Qitestobj.UpdateTestDesc("TPR unable to send Expected messages, verify capture and re-run if required");
                }
            }
            catch (Exception ex)
            {
                // Errors go only to the debug logger; the test result is left as it was before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> validateTimingbetweenMsgs()" + ex);
            }

            return bstatus;
        }

        /// <summary>
        /// Used to validate time difference between -1 ping measured
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="Shutdown"></param>
        /// <param name="ping"></param>
        /// <returns></returns>
        public bool Verify_t_nopower(QITestResult testobj, AssersionMsg Shutdown, AssersionMsg ping)
        {
            // bstatus is never assigned after this line, so the return value does not reflect PASS
            // or FAIL; callers read the outcome from testobj.
            bool bstatus = false;
            // The gap is measured from the shutdown message's start time, despite the variable
            // name, to the ping's stop time; there is no null check or try block, so a null
            // argument throws to the caller.
            double shut_stop = Shutdown.dStartTime;
            double BPP_stop = ping.dStopTime;
            // Example: a shutdown start of 1.200 and a ping stop of 1.240 give 0.040, which is
            // below 0.05 and FAILs; a ping stop of 1.260 gives 0.060 and PASSes.
            double ping_Time_Delta = BPP_stop - shut_stop;

            // The threshold is a minimum only, 0.05 of the same time unit, which is 50 ms when
            // timestamps are in seconds; there is no upper limit.
            if (ping_Time_Delta < 0.05)
                testobj.UpdateTestResult(TestResult.FAIL);
            else testobj.UpdateTestResult(TestResult.PASS);

            // Maps the shutdown packet index with the two timestamps used and prints the gap in
            // milliseconds.
            UpdateTestResultswithMapping(testobj, Shutdown.GlobalPktIndex, shut_stop, BPP_stop, "Measured t_nopower between two pings is " + StaticHelpers.FormatTime(ping_Time_Delta, Units.MILLI));
            return bstatus;
        }

        /// <summary>
        /// Used to verify MPP response packet
        /// </summary>
        /// <param name="AllMsg"></param>
        /// <param name="CE_Msg"></param>
        /// <param name="testobj"></param>
        /// <returns></returns>
        public QIMsg Verify_All_CE_Response(List<QIMsg> AllMsg, List<QIMsg> CE_Msg, QITestResult testobj)
        {
            // response is never reassigned, so the method returns null whatever the outcome; the
            // verdict lives in testobj.
            var response = (QIMsg)null;
            // Cleared on the first problem, and it is what lets the all-packets PASS below be
            // written.
            bool bCheckAllResponse = true;
            // Walks the CE messages in list order and stops at the first one that lacks a proper
            // reply, so only that packet's problem is recorded.
            for (int i = 0; i < CE_Msg.Count; i++)
            {
                // Asks the response lookup for the reply to this CE message, passing MPP_ACK as
                // the expected decoded kind; the reply's actual type is still checked below.
                var MPPResponse = GetQImessageResponse(AllMsg, CE_Msg[i], MsgDecodedEnum.MPP_ACK);
                if (MPPResponse != null)
                {
                    // A reply of any other message type counts as a wrong answer and gives FAIL,
                    // as opposed to no reply at all.
                    if (MPPResponse.msgType != MsgType.MPP_ACK)
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        UpdateTestResultswithMapping(testobj, CE_Msg[i], string.Format("PTx initiated {0} response for {1} packet", MPPResponse.msgType, CE_Msg[i].msgType));
                        bCheckAllResponse = false;
                        break;
                    }
                }
                else
                {
                    // No reply found gives NOT_RUN rather than FAIL, matching the missing-data
                    // handling elsewhere in this class.
                    testobj.UpdateTestResult(TestResult.NOT_RUN);
                    UpdateTestResultswithMapping(testobj, CE_Msg[i], string.Format("PTx failed to initiated MPP ACK response for {0} packet", CE_Msg[i].msgType));
                    bCheckAllResponse = false;
                    break;
                }
            }

            // The Count check means an empty CE list updates nothing at all on testobj, neither
            // PASS nor NOT_RUN.
            if (bCheckAllResponse && CE_Msg.Count > 0)
            {
                testobj.UpdateTestResult(TestResult.PASS);
                // PASS is mapped over the span from the first CE message's start to the last one's
                // stop, indexed by the first message.
                UpdateTestResultswithMapping(testobj, CE_Msg.First().GlobalPktIndex, CE_Msg.First().dStartTime, CE_Msg.Last().dStopTime,
                                            string.Format("PTx initiated MPP ACK response for all Control error packet"));
            }

            return response;
        }

        /// <summary>
        /// used to validate PLAPX packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msg"></param>
        /// <param name="UpdateTestResultFail"></param>
        public int Verify_PLAPX_PacketResponse(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false,
            double Reserved_B0 = -1, double g_coil_Rx = -1, double Reserved_B3_B4 = -1)
        {
            // retval is returned unchanged as -1 on every path; results are carried only by
            // testobj.
            int retval = -1;

            // A null msg skips every check and leaves testobj untouched.
            if (msg != null)
            {
                // Each field check below is independent and runs only when its expected value is
                // zero or more. All enabled checks call UpdateTestResult and UpdateTestDesc in
                // turn, so how several outcomes combine depends on QITestResult.
                if (Reserved_B0>=0)
                {
                    // The reserved field is read from the element decoded as Header, as returned
                    // by GetQIdecodedElement.
                    var obj = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Header);

                    // Exact double equality: the decoded value must match bit for bit, so an
                    // expected value with a fraction part only matches an identical decoded value.
                    if (obj != null && obj.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in PLAPX packet :" + obj.ParamValue.ToString() +" Expected :"+Reserved_B0.ToString());
                    }
                    else
                    {
                        // UpdateTestResultFail chooses whether a mismatch or a missing element
                        // counts as FAIL or only as NOT_RUN; the description is written the same
                        // way in both cases.
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field, Expected :" + Reserved_B0.ToString());
                    }
                }


                // g_coil_Rx is compared on its raw ParamValue, not on a scaled value, so the
                // expected value must be given in the same raw units.
                if (g_coil_Rx >= 0)
                {
                    var obj = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.g_coil_Rx);

                    if (obj != null && obj.ParamValue == g_coil_Rx)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set g_coil_Rx field in PLAPX packet :" + obj.ParamValue.ToString() + " Expected :" + g_coil_Rx.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid g_coil_Rx field, Expected :" + g_coil_Rx.ToString());
                    }
                }

                // Same pattern for the Reserved_B3_B4 decoded element: a missing element and a
                // wrong value share one branch and one message.
                if (Reserved_B3_B4 >= 0)
                {
                    var obj = GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Reserved_B3_B4);

                    if (obj != null && obj.ParamValue == Reserved_B3_B4)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved_B3_B4 field in PLAPX packet :" + obj.ParamValue.ToString() + " Expected :" + Reserved_B3_B4.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved_B3_B4 field, Expected :" + Reserved_B3_B4.ToString());
                    }
                }
            }
            return retval;
        }

        /// <summary>
        /// used to validate Extended Capabilities packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msg"></param>
        /// <param name="UpdateTestResultFail"></param>
        public int Verify_XCAP_PacketResponse(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false,
           double Reserved_B0 = -1, double Reserved_B1 = -1, double Reserved_B3 = -1, double Reserved_B5 = -1,
            double Reserved_B6 = -1, double Reserved_B7 = -1, double Reserved_B7_B8 = -1, double Potential_Load_Power = -1,
             double Negotiable_Load_power = -1, double Battery = -1, double Dual_Role = -1, double Tether = -1, double Power_Limit_Reason = -1, double Buffer_Size = -1)
        {
            // retval is returned unchanged as -1 on every path; the checks below report only
            // through testobj.
            int retval = -1;

            // A null msg skips every check. Checks run in the order written, each only when its
            // expected value is zero or more, and each one writes its own result and description.
            if (msg != null)
            {
                if (Reserved_B0 >= 0)
                {
                    // Reserved bytes are found by the Header element whose ByteIndex matches, and
                    // the parameter's byte number is one below the ByteInd searched: Reserved_B0
                    // reads ByteInd.B1, Reserved_B1 reads B2, Reserved_B3 reads B4, Reserved_B5
                    // reads B6 and Reserved_B6 reads B7.
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded ==  MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B1);

                    // List.Find returns the first match, or null when no element has that kind and
                    // byte index, and null is handled as a mismatch.
                    if (obj != null && obj.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B0 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B0.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B0 Byte of ECAP packet, Expected :" + Reserved_B0.ToString());
                    }
                }

                // Reserved_B1 check, read from the Header element at ByteInd.B2 with the same pass
                // and mismatch handling.
                if (Reserved_B1 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B2);

                    if (obj != null && obj.ParamValue == Reserved_B1)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B1 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B1.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B1 Byte of ECAP packet, Expected :" + Reserved_B1.ToString());
                    }
                }
                // Reserved_B3 check, read from the Header element at ByteInd.B4.
                if (Reserved_B3 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B4);

                    if (obj != null && obj.ParamValue == Reserved_B3)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B3 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B3.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B3 Byte of ECAP packet, Expected :" + Reserved_B3.ToString());
                    }
                }
                // Reserved_B5 check, read from the Header element at ByteInd.B6.
                if (Reserved_B5 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B6);

                    if (obj != null && obj.ParamValue == Reserved_B5)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B5 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B5.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B5 Byte of ECAP packet, Expected :" + Reserved_B5.ToString());
                    }
                }
                // Reserved_B6 check, read from the Header element at ByteInd.B7.
                if (Reserved_B6 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B7);

                    if (obj != null && obj.ParamValue == Reserved_B6)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B6 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B6.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B6 Byte of ECAP packet, Expected :" + Reserved_B6.ToString());
                    }
                }
                // The two-byte reserved field is read from the Header element tagged
                // ByteInd.Byte_41, not from a B-numbered index.
                if (Reserved_B7_B8 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.Byte_41);

                    if (obj != null && obj.ParamValue == Reserved_B7_B8)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in B7_B8 Byte of ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B7_B8.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in B7_B8 Byte of ECAP packet, Expected :" + Reserved_B7_B8.ToString());
                    }
                }
                // The two load-power fields are compared on DecodedVal, the decoded value, whereas
                // every other check in this method compares ParamValue, so their expected values
                // must be given in decoded units.
                if (Potential_Load_Power >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Version_Potential_Load_Power);

                    if (obj != null && obj.DecodedVal == Potential_Load_Power)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Potential Load Power field in ECAP packet :" + obj.DecodedVal.ToString() + ", Expected :" + Potential_Load_Power.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Potential Load Power field in ECAP packet, Expected :" + Potential_Load_Power.ToString());
                    }
                }
                // Negotiable load power check, also compared on DecodedVal.
                if (Negotiable_Load_power >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Version_Negotiable_Load_power);

                    if (obj != null && obj.DecodedVal == Negotiable_Load_power)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Negotiable Load Power field in ECAP packet :" + obj.DecodedVal.ToString() + ", Expected : " + Negotiable_Load_power.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Negotiable Load Power field in ECAP packet, Expected :" + Negotiable_Load_power.ToString());
                    }
                }
                // The last three checks, dual role, battery and tether, use GetMsgElement by
                // decoded kind and compare ParamValue with exact equality.
                if (Dual_Role >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Version_dualRole);

                    if (obj != null && obj.ParamValue == Dual_Role)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Dual Role field in ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Dual_Role.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Dual Role field in ECAP packet, Expected :" + Dual_Role.ToString());
                    }
                }
                // Battery field check, compared on ParamValue like the dual role check above it.
                if (Battery >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Version_Battery);

                    if (obj != null && obj.ParamValue == Battery)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Battery field in ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Battery.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Battery field in ECAP packet, Expected :" + Battery.ToString());
                    }
                }
                // Tether field check, looked up through the ECAP_Version_Tethered decoded kind and
                // compared on ParamValue.
                if (Tether >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Version_Tethered);

                    if (obj != null && obj.ParamValue == Tether)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Tether field in ECAP packet :" + obj.ParamValue.ToString() + "Expected :" + Tether.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Tether field in ECAP packet, Expected :" + Tether.ToString());
                    }
                }

            }
            return retval;
        }

        /// <summary>
        /// used to validate Xid packet Packet
        /// </summary>
        /// <param name="testobj"></param>
        /// <param name="msg"></param>
        /// <param name="UpdateTestResultFail"></param>
        public int Verify_ExtendedPowerTransmitter_IdentificationPacket(QITestResult testobj, QIMsg msg, bool UpdateTestResultFail = false,
            double Family_Collection = -1, double Reference_Design = -1, double DeviceIdentifier = -1,
            double Mfg_Rsvd = -1, double Reserved_B0 = -1, double Reserved_B2_B3 = -1)
        {
            // retval is returned unchanged as -1 on every path.
            int retval = -1;

            // A null msg skips every check. The first three fields are found by decoded kind, and
            // the reserved and manufacturer fields by Header byte index.
            if (msg != null)
            {
                // Family, reference design and device identifier are each compared on ParamValue
                // with exact double equality, and each runs only when its expected value is zero
                // or more.
                if (Family_Collection >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Family_Collection);

                    if (obj != null && obj.ParamValue == Family_Collection)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Family Collection field of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + Family_Collection.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Family Collection field of PTx XID packet, Expected :" + Family_Collection.ToString());
                    }
                }

                if (Reference_Design >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Reference_Design);

                    if (obj != null && obj.ParamValue == Reference_Design)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reference Design field of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + Reference_Design.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reference Design field field of PTx XID packet, Expected :" + Reference_Design.ToString());
                    }
                }

                if (DeviceIdentifier >= 0)
                {
                    var obj = msg.iMsgElements.GetMsgElement(MsgDecodedEnum.Device_Identifier);

                    if (obj != null && obj.ParamValue == DeviceIdentifier)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Device Identifier field of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + DeviceIdentifier.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Device Identifier field of PTx XID packet, Expected :" + DeviceIdentifier.ToString());
                    }
                }

                // The manufacturer-reserved field is the Header element tagged ByteInd.Byte_40.
                if (Mfg_Rsvd >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.Byte_40);

                    if (obj != null && obj.ParamValue == Mfg_Rsvd)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Mfg Rsvd field of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + Mfg_Rsvd.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Mfg Rsvd field of PTx XID packet, Expected :" + Mfg_Rsvd.ToString());
                    }
                }
                // The B2 and B3 reserved pair is the Header element tagged ByteInd.Byte_29,
                // checked as one value.
                if (Reserved_B2_B3 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.Byte_29);

                    if (obj != null && obj.ParamValue == Reserved_B2_B3)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in Byte B2 and B3 of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B2_B3.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in Byte B2 and B3 of PTx XID packet, Expected :" + Reserved_B2_B3.ToString());
                    }
                }
                // Reserved_B0 runs last and reads ByteInd.B1, the same byte-number-plus-one
                // mapping used in the XCAP checks above.
                if (Reserved_B0 >= 0)
                {
                    var obj = msg.iMsgElements.Find(x => x.msgDecoded == MsgDecodedEnum.Header && x.ByteIndex == ByteInd.B1);

                    if (obj != null && obj.ParamValue == Reserved_B0)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc("PTx set Reserved field in Byte B0 of PTx XID packet :" + obj.ParamValue.ToString() + "Expected :" + Reserved_B0.ToString());
                    }
                    else
                    {
                        if (UpdateTestResultFail)
                            testobj.UpdateTestResult(TestResult.FAIL);
                        else
                            testobj.UpdateTestResult(TestResult.NOT_RUN);

                        testobj.UpdateTestDesc("PTx initiated invalid Reserved field in Byte B0 of PTx XID packet, Expected :" + Reserved_B0.ToString());
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Uses Expected Phase, packets, and iMsgs to collect Expected phase data
        /// </summary>
        /// <param name="qIPhases"></param>
        /// <param name="expectedPhase"></param>
        /// <param name="iIndex"></param>
        /// <param name="expectednumberofPackets"></param>
        /// <param name="ExpectedmsginPhase"></param>
        /// <param name="expectedOccurence"></param>
        /// <returns></returns> 
        public QIPhaseControl GetExpectedQIphase(List<QIPhaseControl> qIPhases, Phase_Type expectedPhase, int iIndex = 0, int expectednumberofPackets = 0, MsgType ExpectedmsginPhase = MsgType.MsgInvalidMsg, int expectedOccurence = 0)
        {
            // Returns null when the list is null, when no phase qualifies, or when an exception is
            // swallowed below.
            var qiPhase = (QIPhaseControl)null;
            // phaseocc counts the qualifying phases already passed over, so expectedOccurence is
            // zero-based: 0 returns the first qualifying phase and 1 the second.
            var phaseocc = 0;
            // Any exception, for example from a negative iIndex or a phase whose qIMsgs is null,
            // is swallowed, and the method returns whatever was found before it, which is null
            // because every match breaks out at once.
            try
            {
                if (qIPhases != null)
                {
                    // The scan starts at iIndex, so a caller can continue past an earlier phase.
                    // Example: with phases [A, B, A, A], expectedPhase A, iIndex 1 and
                    // expectedOccurence 1, the one at position 2 is skipped and the one at
                    // position 3 is returned.
                    for (int iPhase = iIndex; iPhase < qIPhases.Count; iPhase++)
                    {
                        if (qIPhases[iPhase].PhaseType == expectedPhase)
                        {
                            // A positive expectednumberofPackets requires at least that many
                            // messages in the phase; 0 switches the size check off. Phases that
                            // fail a filter are not counted toward the occurrence.
                            if (expectednumberofPackets > 0)
                            {
                                if (qIPhases[iPhase].qIMsgs.Count >= expectednumberofPackets)
                                {
                                    // MsgInvalidMsg means no required message type; any other
                                    // value requires at least one message of that type in the
                                    // phase.
                                    if (ExpectedmsginPhase != MsgType.MsgInvalidMsg)
                                    {
                                        var msg = qIPhases[iPhase].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                        if (msg != null)
                                        {
                                            // Only a phase passing every enabled filter reaches
                                            // this occurrence test, and the matching one ends the
                                            // loop.
                                            if (phaseocc == expectedOccurence)
                                            {
                                                qiPhase = qIPhases[iPhase];
                                                break;
                                            }
                                            else
                                            {
                                                phaseocc++;
                                            }

                                        }
                                    }
                                    else
                                    {
                                        if (phaseocc == expectedOccurence)
                                        {
                                            qiPhase = qIPhases[iPhase];
                                            break;
                                        }
                                        else
                                        {
                                            phaseocc++;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                //without number of packets in eligible strings
                                if (ExpectedmsginPhase != MsgType.MsgInvalidMsg)
                                {
                                    // Same message-type filter without the packet-count
                                    // requirement.
                                    var msg = qIPhases[iPhase].qIMsgs.Find(x => x.msgType == ExpectedmsginPhase);
                                    if (msg != null)
                                    {
                                        if (phaseocc == expectedOccurence)
                                        {
                                            qiPhase = qIPhases[iPhase];
                                            break;
                                        }
                                        else
                                        {
                                            phaseocc++;
                                        }
                                    }
                                }
                                else
                                {
                                    // No filters apart from the phase type: every phase of that
                                    // type counts toward the occurrence.
                                    if (phaseocc == expectedOccurence)
                                    {
                                        qiPhase = qIPhases[iPhase];
                                        break;
                                    }
                                    else
                                    {
                                        phaseocc++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return qiPhase;
        }

        /// <summary>
        /// This API returns until XCEValue = 3
        /// </summary>
        /// <param name="CEMsgList"></param>
        public List<QIMsg> GetCE_Msgs_until_XCEvalue_3(List<QIMsg> CEMsgList)
        {
            // A new list is built and returned on every call, so the input list is not changed; an
            // empty input gives an empty result, and a null input throws because there is no
            // guard.
            var qimsgs = new List<QIMsg>();

            for (int i = 0; i < CEMsgList.Count; i++)
            {
                // Messages of any type other than Control_Error are skipped without ending the
                // scan, and they are never added to the result.
                if (CEMsgList[i].msgType == MsgType.Control_Error)
                {
                    // The collected prefix runs only while XCE_Value is strictly greater than 3,
                    // despite the method name. The first Control_Error message whose value is 3 or
                    // less, or that has no XCE_Value element, ends the scan. Example: values 7, 5,
                    // 3, 9 return the first two messages.
                    var dObj = CEMsgList[i].iMsgElements.GetMsgElement(MsgDecodedEnum.XCE_Value);
                    if (dObj != null && dObj.ParamValue > 3)
                        qimsgs.Add(CEMsgList[i]);
                    else
                        break;
                }
            }

            return qimsgs;
        }

        /// <summary>
        /// GetCoil value in PLAPx
        /// default ~11(B) from GasPump after Calibration
        /// </summary>
        /// <param name="coilDefaultValue"></param>
        /// <returns></returns>
        public int getCoilValueInPLAPPacket(int coilDefaultValue)
        {
            //Apply 20% offset on fixed value, since GasPump provides Default value 
            //i.e. 80% of actual value
            int iOffset_value_80percent = 0xFFFF & (int)(coilDefaultValue * 0.8);
            // The product is truncated toward zero by the int cast and then masked to 16 bits.
            // Example: 1000 gives 800, 11 gives 8.8 and then 8, and -10 gives -8, which the mask
            // turns into 65528.
            return iOffset_value_80percent;
        }

        /// <summary>
        /// Provide G_coil_Rx multiplied by parameters
        /// </summary>
        /// <param name="inVal"></param>
        /// <param name="msgDecodedEnum"></param>
        /// <returns></returns>
        public double EcoSystemParameterAlphaFMDC_GcoilRxTx(int inVal, MsgDecodedEnum msgDecodedEnum)
        {
            // -1 is returned only if an exception is caught; an enum value not listed in the
            // switch leaves the scale at 0.0, so the result is 0.
            double dkFactor = -1;
            double decoded_Val = 0.0;
            try
            {
                // Picks the scale per field: 0.0005 for both SR acknowledgement g_coil_Rx kinds,
                // and 0.0001 for g_coil_Rx and the EU Tx g_coil_Tx acknowledgement.
                switch (msgDecodedEnum)
                {
                    case MsgDecodedEnum.Ack_G_coil_Rx_SR_USA:
                        decoded_Val = 500e-6;
                        break; //0.0005             
                    case MsgDecodedEnum.Ack_G_coil_Rx_SR_EU_Tx:
                        decoded_Val = 500e-6;
                        break; //0.0005
                    case MsgDecodedEnum.g_coil_Rx:
                        decoded_Val = 0.0001;
                        break; //0.0001
                    case MsgDecodedEnum.Ack_G_coil_Tx_SR_EU_Tx:
                        decoded_Val = 0.0001;
                        break;
                }
                // The cast to short keeps the low 16 bits as a signed value in the default
                // unchecked context, so raw 16-bit two's-complement values turn negative. Example:
                // 5000 with g_coil_Rx gives 0.5, while 65535 becomes -1 and gives -0.0001.
                dkFactor = (short)inVal * decoded_Val;
            }
            catch (Exception)
            {
            }
            // The caller gets the scaled value, 0 for an unlisted kind, or -1 after an exception.
            return dkFactor;
        }

    }
};

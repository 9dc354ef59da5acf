/*
 * Looks up request and response packets in decoded lists of QIMsg and grades the timing between
 * them against fixed windows. The search helpers (GetExpectedQIMessage, GetExpectedLastQIMessage,
 * GetQImessageResponse, getPTXResponsePattern, GetUroAssertions) locate a packet by type, decoded
 * value, list position or time window. The Verify_* and GetT_terminate methods then subtract start
 * or stop times in seconds and compare the result with a limit. They record PASS, FAIL or Info on
 * the QITestResult passed in, write a description, and can append a millisecond Measurement. The
 * test result object is the only state these methods change, so the caller must create it
 * beforehand and read it afterwards.
 */
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using AppFrameWork;
using msg_type = AppFrameWork.MsgType;
using MsgDecodedEnum = AppFrameWork.MsgDecodedEnum;
using System.Linq;
using PacketModuleLib;
using TelroTraTPR;
using System.Collections.Concurrent;

using Pen = System.Drawing.Pen;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Color = System.Drawing.Color;
using DashStyle = System.Drawing.Drawing2D.DashStyle;
using TabControl = System.Windows.Forms.TabControl;
using TabPage = System.Windows.Forms.TabPage;
using Brushes = System.Drawing.Brushes;
using WelriNo;
using System.Diagnostics.Eventing.Reader;
using MsgType = AppFrameWork.MsgType;
namespace QiDataModelTPR
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Returns the first packet of msgType in list order, or null. With the default
        /// ExpectedValue of -1 the type alone decides. Otherwise the packet's element for
        /// msgDecodedEnum must decode to exactly ExpectedValue; when that element is absent,
        /// el?.DecodedVal is null and the lifted comparison is false, so the packet is skipped.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum = AppFrameWork.MsgDecodedEnum.NONE, double ExpectedValue = -1)
        {
            QIMsg qmsg = null;

            foreach (QIMsg msg in qIMsgs)
            {
                if (msg.msgType == msgType)
                {
                    if (ExpectedValue == -1)
                    {
                        qmsg = msg;
                        break;
                    }

                    var el = GetQIdecodedElement(msg.iMsgElements, msgDecodedEnum);

                    if (el?.DecodedVal == ExpectedValue)
                    {
                        qmsg = msg;
                        break;
                    }
                }

            }

            return qmsg;

        }
        /// <summary>
        /// Same search as the overload above, but the decoded value is tested with the operator
        /// chosen by comparisonTypeValue. For example, GreaterThan with ExpectedValue 5 accepts a
        /// decoded 6 and rejects 5. A ComparisonType not named in the condition never matches, so
        /// the result is null unless ExpectedValue is -1.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<QIMsg> qIMsgs, MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum, ComparisonType comparisonTypeValue, double ExpectedValue = -1)
        {
            QIMsg qmsg = null;

            foreach (QIMsg msg in qIMsgs)
            {
                if (msg.msgType == msgType)
                {
                    if (ExpectedValue == -1)
                    {
                        qmsg = msg;
                        break;
                    }

                    var el = GetQIdecodedElement(msg.iMsgElements, msgDecodedEnum);

                    // Each clause pairs one operator with one comparison type, so only the clause
                    // for comparisonTypeValue can be true; a null element makes all of them false.
                    if (el?.DecodedVal == ExpectedValue && comparisonTypeValue == ComparisonType.EQUAL ||
                        el?.DecodedVal > ExpectedValue && comparisonTypeValue == ComparisonType.GreaterThan ||
                        el?.DecodedVal < ExpectedValue && comparisonTypeValue == ComparisonType.LESSERTHAN ||
                        el?.DecodedVal >= ExpectedValue && comparisonTypeValue == ComparisonType.GREATERTHANOREQUAL ||
                        el?.DecodedVal <= ExpectedValue && comparisonTypeValue == ComparisonType.LESSERTHANOREQUAL)
                    {
                        qmsg = msg;
                        break;
                    }
                }

            }

            return qmsg;

        }
        /// <summary>
        /// QDef_Error is shown as "Error"; every other type is formatted through string.Format,
        /// which prints the enum member name.
        /// </summary>
        public string displayMsgType(QIMsg mssg)
        {
            if (mssg.msgType == MsgType.QDef_Error)
                return "Error";
            else
                return string.Format("{0}", mssg.msgType);
        }
        /// <summary>
        /// True for exactly the seven error types listed below and false for every other MsgType.
        /// </summary>
        public bool isFSKError(MsgType mssg)
        {
            switch (mssg)
            {
                case MsgType.QDef_Error:
                case MsgType.ERROR_INVALID_RPP:
                case MsgType.ERROR_TIMEOUT:
                case MsgType.ERROR_NOT_SUPPORTED:
                case MsgType.ERROR_UNKNOWN:
                case MsgType.ERROR_UNEXPECTED:
                case MsgType.ERROR_OUT_OF_RANGE:
                    {
                        return true;
                    }
                default:
                    return false;
            }

        }
        /// <summary>
        /// Finds last message with expected value
        /// </summary>
        /// <param name="qIMsgs"></param>
        /// <param name="msgType"></param>
        /// <param name="msgDecodedEnum"></param>
        /// <param name="ExpectedValue"></param>
        /// <returns></returns>
        public QIMsg GetExpectedLastQIMessage(List<QIMsg> qIMsgs, MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1, int index = -1)
        {
            // Unlike the GetExpectedQIMessage overloads, -1 is not a wildcard here: ExpectedValue
            // is compared literally with the element's ParamValue, not DecodedVal. The result is
            // the last packet of the first run of matching packets, not the last match in the
            // whole list.
            QIMsg qmsg = null;

            // When index is given, only packets whose iMsgInd is greater than index are
            // considered. In this branch a matching packet is chosen when its run of equal values
            // ends, including at the end of the list.
            if (index != -1)
            {
                // Example with index -1 not given: packets A(5), A(5), A(7) and ExpectedValue 5.
                // Packet 0 matches and the next A also holds 5, so the loop continues; packet 1
                // matches and the next holds 7, so packet 1 is returned.
                for (int ind = 0; ind < qIMsgs.Count; ind++)
                {
                    if (qIMsgs[ind].iMsgInd > index)
                        if (qIMsgs[ind].msgType == msgType)
                        {
                            var el = qIMsgs[ind].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);
                            if (el?.ParamValue == ExpectedValue)
                            {
                                // A match is taken when the list ends after it, when the next
                                // packet has another type, or when the next packet's value
                                // differs; only a next packet of the same type with the same value
                                // moves the search on.
                                if (qIMsgs.Count > ind + 1)
                                {
                                    if (qIMsgs[ind + 1].msgType == msgType)
                                    {
                                        var el1 = qIMsgs[ind + 1].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);
                                        if (el1?.ParamValue == ExpectedValue)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            qmsg = qIMsgs[ind];
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        qmsg = qIMsgs[ind];
                                        break;
                                    }
                                }
                                else
                                {
                                    qmsg = qIMsgs[ind];
                                    break;
                                }
                            }
                        }
                }
            }
            else
            {
                // Same run-end rule as the index branch, applied to the whole list with no iMsgInd
                // filter.
                for (int el_ind = 0; el_ind < qIMsgs.Count; el_ind++)
                {
                    if (qIMsgs[el_ind].msgType == msgType)
                    {
                        var el = qIMsgs[el_ind].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);
                        if (el?.ParamValue == ExpectedValue)
                        {
                            if (qIMsgs.Count > el_ind + 1)
                            {
                                if (qIMsgs[el_ind + 1].msgType == msgType)
                                {
                                    var el1 = qIMsgs[el_ind + 1].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);
                                    if (el1?.ParamValue == ExpectedValue)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        qmsg = qIMsgs[el_ind];
                                        break;
                                    }
                                }
                                else
                                {
                                    qmsg = qIMsgs[el_ind];
                                    break;
                                }
                            }
                            else
                            {
                                qmsg = qIMsgs[el_ind];
                                return qmsg;
                            }
                        }
                    }
                }
            }
            return qmsg;

        }
        public QIMsg getEDSQImedsageResponse(List<QIMsg> qIMsgs, QIMsg qIMsg)
        {
            QIMsg responseMsg = null;

            // Takes the first non-tester Enabled_Data_Streams packet up to three indices after the
            // request. For iMsgInd 10, indices 11, 12 and 13 qualify and 10 or 14 do not.
            responseMsg = qIMsgs.Find(x => x.iMsgInd > qIMsg.iMsgInd && !x.IsTesterMsg && x.iMsgInd <= qIMsg.iMsgInd + 3 && x.msgType == MsgType.Enabled_Data_Streams);
            return responseMsg;

        }
        /// <summary>
        /// Walks forward from the request packet over repeats of it and returns the packet right
        /// after the run only if its msgCategory is RESPONSE. Any other packet ends the search with
        /// null, as does reaching the last element.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, QIMsg qIMsg, MsgDecodedEnum msgDecodedEnum = MsgDecodedEnum.PARAM_SeqNumValue)
        {
            QIMsg qmsg = null;

            var el = GetQIdecodedElement(qIMsg.iMsgElements, msgDecodedEnum);

            // The search starts at the list position of the packet whose iMsgInd equals the
            // request's, so the request must be in qIMsgs.
            var start = qIMsgs.FindIndex(x => x.iMsgInd == qIMsg.iMsgInd);

            for (int msgInList = start; msgInList < qIMsgs.Count - 1; msgInList++)
            {
                // For PARAM_SeqNumValue, a repeat is a next packet of the same type with the same
                // element count and equal ParamValue at every position. Every path in this block
                // either continues or breaks, so the decoded-value test below runs only for other
                // elements.
                if (msgDecodedEnum == MsgDecodedEnum.PARAM_SeqNumValue)
                {
                    if (qIMsgs[msgInList + 1].msgType == qIMsgs[msgInList].msgType)
                    {
                        if (qIMsgs[msgInList + 1].iMsgElements.Count == qIMsgs[msgInList].iMsgElements.Count)
                        {
                            bool check = false;

                            for (int paramIndex = 0; paramIndex < qIMsgs[msgInList + 1].iMsgElements.Count; paramIndex++)
                            {
                                if (qIMsgs[msgInList + 1].iMsgElements[paramIndex].ParamValue != qIMsgs[msgInList].iMsgElements[paramIndex].ParamValue)
                                {
                                    check = true;
                                    break;
                                }
                            }

                            // No differing parameter means an exact repeat, so the scan moves on;
                            // a difference ends the search with null.
                            if (!check) continue;
                            else break;
                        }
                        else break;
                    }
                    else if (qIMsgs[msgInList + 1].msgCategory == MsgCategory.RESPONSE)
                    {
                        qmsg = qIMsgs[msgInList + 1];
                        break;
                    }
                    else break;
                }

                // For other elements, a repeat is the same type with an equal decoded value. If
                // neither packet has the element, both sides are null and the lifted equality is
                // true, so the packet still counts as a repeat.
                var el1 = GetQIdecodedElement(qIMsgs[msgInList + 1].iMsgElements, msgDecodedEnum);

                if (qIMsgs[msgInList + 1].msgType == qIMsgs[msgInList].msgType && el1?.DecodedVal == el?.DecodedVal)
                {
                    continue;
                }

                if (qIMsgs[msgInList + 1].msgCategory == MsgCategory.RESPONSE)
                {
                    qmsg = qIMsgs[msgInList + 1];
                    break;
                }
                else break;
            }

            return qmsg;

        }

        /// <summary>
        /// Returns the packet right after the first msgType packet whose follower has category
        /// RESPONSE. A msgType packet followed by anything else does not stop the scan; the search
        /// continues with later packets of that type.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, MsgType msgType, int istartind = 0)
        {
            QIMsg qmsg = null;

            for (int index = 0; index < qIMsgs.Count; index++)
            {
                if (qIMsgs[index].msgType == msgType)
                {
                    if (index + 1 < qIMsgs.Count)
                        if (qIMsgs[index + 1].msgCategory == MsgCategory.RESPONSE)
                        {
                            qmsg = qIMsgs[index + 1];
                            break;
                        }
                }
            }

            return qmsg;
        }


        /// <summary>
        /// tillegal_pkt_TX, which is defined as the time between PRX transmission of the illegal packet and
        /// PTx detachment.
        /// </summary>
        public double GetT_terminate(QITestResult qITest, QIMsg Detach, QIMsg Illegal_pkt, List<Measurement> m_MeasurementObj = null, bool isFail = true)
        {
            // Both times are in seconds and are taken from packet ends. For example, a Detach stop
            // of 5.030 and an illegal packet stop of 5.010 give 0.020 s, which is 20 ms and within
            // the 28 ms limit.
            double t_terminate = Detach.dStopTime - Illegal_pkt.dStopTime;

            // At or under 28 ms is PASS. Over it is FAIL, or Info when isFail is false, so the
            // caller can report the value without failing the test.
            if (t_terminate * 1000 <= 28)
                qITest.UpdateTestResult(TestResult.PASS);
            else
                qITest.UpdateTestResult(isFail ? TestResult.FAIL : TestResult.Info);

            UpdateTestResultswithMapping(qITest, Detach.GlobalPktIndex, Detach.dStopTime, Illegal_pkt.dStopTime, "Measured " + EnumHelper.GetEnumDescription(MeasurmentType.Duration, true) + $" (t1) {StaticHelpers.FormatTime(t_terminate)}, Limit[ {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true)} ≤ 28ms] ");

            // The measurement stores the duration converted to milliseconds and keyed by the
            // illegal packet's stop time; it is skipped when no list is passed.
            m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.TPR_SECS, Illegal_pkt.dStopTime.ToString(), t_terminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));

            return t_terminate;
        }
        /// <summary>
        /// tillegal_pkt_TX, which is defined as the time between PRX transmission of the illegal packet and
        /// PTx detachment.
        /// </summary>
        public double GetT_terminate(QITestResult qITest, AssersionMsg Detach, QIMsg Illegal_pkt, List<Measurement> m_MeasurementObj = null, bool isFail = true)
        {
            // Same calculation and 28 ms limit as the QIMsg overload, with the detachment taken
            // from an assertion message.
            double t_terminate = Detach.dStopTime - Illegal_pkt.dStopTime;

            if (t_terminate * 1000 <= 28)
                qITest.UpdateTestResult(TestResult.PASS);
            else
                qITest.UpdateTestResult(isFail ? TestResult.FAIL : TestResult.Info);

            UpdateTestResultswithMapping(qITest, Detach.GlobalPktIndex, Detach.dStopTime, Illegal_pkt.dStopTime, "Measured " + EnumHelper.GetEnumDescription(MeasurmentType.Duration, true) + $" (t1) {StaticHelpers.FormatTime(t_terminate)}, Limit[ {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true)} ≤ 28ms] ");

            m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.TPR_SECS, Illegal_pkt.dStopTime.ToString(), t_terminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));

            return t_terminate;
        }

        /// <summary>
        /// Finds the AR message whose start lies in a window of ±dtolerance around a point dtime
        /// away from expectedmsg. When several match, the last in list order wins. Before the
        /// packet the window is centred dtime before its start; after it, the window is centred
        /// dtime after its stop. Example: start 10.0, dtime 0.5, dtolerance 0.05 and IsbeforePacket
        /// true accept AR starts from 9.45 to 9.55.
        /// </summary>
        public AssersionMsg GetUroAssertions(List<iMsg> allmsgs, QIMsg expectedmsg, double dtime, double dtolerance, bool IsbeforePacket)
        {
            AssersionMsg resultmsg = new AssersionMsg();
            iMsg msg = new AssersionMsg();

            if (IsbeforePacket)
                msg = allmsgs.FindLast(x => x.msgType == MsgType.AR && (x.dStartTime >= (expectedmsg.dStartTime - dtime - dtolerance) && x.dStartTime <= (expectedmsg.dStartTime - dtime + dtolerance)));
            else
                msg = allmsgs.FindLast(x => x.msgType == MsgType.AR && (x.dStartTime >= (expectedmsg.dStopTime + dtime - dtolerance) && x.dStartTime <= (expectedmsg.dStopTime + dtime + dtolerance)));

            // FindLast yields null when nothing falls in the window, and the cast of null returns
            // null.
            return (AssersionMsg)msg;
        }
        /// <summary>
        /// Examines only the packet immediately after PRX_Msg, because every path inside the loop
        /// returns. It is returned when it is not a tester packet and either no type was requested
        /// (NONE) or its type matches; otherwise the result is null. If PRX_Msg is not in the list,
        /// FindIndex gives -1 and the first element is the one examined.
        /// </summary>
        public QIMsg getPTXResponsePattern(List<QIMsg> msgList, QIMsg PRX_Msg, MsgType expectedResponeMsgtype = MsgType.NONE)
        {
            QIMsg nextItem = null;
            var ind = msgList.FindIndex(x => x.iMsgInd == PRX_Msg.iMsgInd);
            for (; ind < msgList.Count; ind++)
            {
                if (ind + 1 < msgList.Count)
                    if (!msgList[ind + 1].IsTesterMsg)
                    {
                        if (expectedResponeMsgtype == MsgType.NONE)
                        {
                            nextItem = msgList[ind + 1];
                            return nextItem;
                        }
                        else if (expectedResponeMsgtype == msgList[ind + 1].msgType)
                        {
                            nextItem = msgList[ind + 1];
                            return nextItem;
                        }
                        else
                            return nextItem;
                    }
                    else
                        return nextItem;
            }


            return nextItem;
        }
        /// <summary>
        /// tResponse
        /// –
        /// time from the end of the packet transmitted by PRx
        /// until the beginning of the packet signal transmitted
        /// by PTx.
        /// </summary>
        public List<double> Verify_tResponse_XCE_HANDLING(List<QIMsg> qIMsgs, QIMsg msg, bool isDataPacket, MsgType expectedResponeMsgtype = MsgType.NONE)
        {
            // Result slots: [0] is 1 when a response was found, [1] is 1 when the time is within
            // the window, and [2] is the time in seconds. All three stay -1 when there is no
            // response.
            List<double> result = new List<double> { -1, -1, -1 };

            var nextItem = getPTXResponsePattern(qIMsgs, msg, expectedResponeMsgtype);

            if (nextItem != null)
            {
                double prevTime = msg.dStopTime; //tends to PRX end time 
                double tempcurrTime = 0;
                // For data packets the response time runs to the start of the PTx header instead
                // of the packet start.
                if (isDataPacket)
                    tempcurrTime = nextItem.dStartheaderTime;
                else
                    tempcurrTime = nextItem.dStartTime;//tends to PTX start time

                double tresponsetime = tempcurrTime - prevTime;
                result[0] = 1;
                // The window is 3 ms to 10 ms inclusive. For example, 0.005 s gives [1, 1, 0.005]
                // and 0.012 s gives [1, -1, 0.012].
                result[1] = ((tresponsetime >= 0.003) && (tresponsetime <= 0.010)) ? 1 : -1;
                result[2] = tresponsetime;
                return result;
            }
            else
            {
                return result;
            }
        }

        public QIMsg Verify_tResponse(List<QIMsg> qIMsgs, QITestResult testobj, QIMsg msg, AppFrameWork.MsgDecodedEnum enElement, bool isDataPacket = false, List<Measurement> m_MeasurementObj = null)
        {
            // The response is the RESPONSE packet that follows the request and its repeats, as
            // found by GetQImessageResponse.
            var response = GetQImessageResponse(qIMsgs, msg, enElement);

            if (response != null)
            {
                double prevTime = msg.dStopTime; //tends to PRX end time 
                double currTime = 0;
                if (isDataPacket)
                    currTime = response.dStartheaderTime;
                else
                    currTime = response.dStartTime;//tends to PTX start time

                double tresponsetime = currTime - prevTime;
                // Same 3 to 10 ms inclusive window as Verify_tResponse_XCE_HANDLING, applied from
                // the PRx packet end to the PTx start (or header start for data packets).
                if ((tresponsetime >= 0.003) && (tresponsetime <= 0.01))
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                UpdateTestResultswithMapping(testobj, msg.GlobalPktIndex, prevTime, currTime, string.Format("Measured T_response time between {0} {1} and {2} is {3}", msg.msgType, msg.MsgDesc.Replace('{', '[').Replace('}', ']'), response.msgType, StaticHelpers.FormatTime(tresponsetime)));

                m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(AppFrameWork.MeasurmentType.TestTime, prevTime.ToString(), tresponsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
            }
            else
            {
                // A missing response is recorded as Info rather than FAIL, with a description
                // naming the request type.
                testobj.UpdateTestResult(TestResult.Info);
                testobj.UpdateTestDesc(string.Format("PTx failed to send response to {0} packet", msg.msgType), -1);
            }

            return response;
        }

        public QIMsg Verify_tXCE_Response_timeout(QITestResult testobj, QIMsg msg, QIMsg response)
        {
            QIMsg Holdd = null;

            // Measures from the end of the PRx packet to the end of the response, not its start.
            double prevTime = msg.dStopTime; //tends to PRX end time 
            double currTime = response.dStopTime;

            var tresponsetime = currTime - prevTime;
            // Passes only when the time rounded to three decimals equals 0.020 s. For example,
            // 0.0196 s rounds to 0.020 and passes, while 0.0216 s rounds to 0.022 and fails.
            if (Math.Round(tresponsetime, 3) == 0.02) //XCE_Final_State_Timeout //xce_dataxfer_rx_data_timeout
                testobj.UpdateTestResult(TestResult.PASS);
            else
                testobj.UpdateTestResult(TestResult.FAIL);

            // The verdict and description are written to testobj, and the method returns null.
            testobj.UpdateTestDesc(string.Format("Measured tXCE_Response_timeout between {0} and {1} is {2}", msg.msgType, response.msgType, StaticHelpers.FormatTime(tresponsetime)), -1);

            return Holdd;
        }

        /// <summary>
        /// Grades the time from the request end to the end of its response against an upper bound
        /// of 21 ms inclusive; no response is recorded as Info.
        /// </summary>
        public QIMsg Verify_tCE_Response_timeout(List<QIMsg> qIMsgs, QITestResult testobj, QIMsg msg, AppFrameWork.MsgDecodedEnum enElement)
        {
            var response = GetQImessageResponse(qIMsgs, msg, enElement);
            if (response != null)
            {
                QIMsg Holdd = null;
                double prevTime = msg.dStopTime; //tends to PRX end time 
                double currTime = response.dStopTime;

                var tresponsetime = currTime - prevTime;

                if (tresponsetime <= 0.021)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                testobj.UpdateTestDesc(string.Format("Measured tCE_Response_timeout between {0} and {1} is {2}", msg.msgType, response.msgType, StaticHelpers.FormatTime(tresponsetime, Units.SECONDS)), -1);

                return Holdd;
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Info);
                testobj.UpdateTestDesc(string.Format("PTx failed to send response to {0} packet", msg.msgType), -1);
                return null;
            }
        }

        public QIMsg Verify_tResponse_timeout(List<QIMsg> qIMsgs, QITestResult testobj, QIMsg msg, AppFrameWork.MsgDecodedEnum enElement, List<Measurement> m_MeasurementObj = null, string desc = "")
        {
            var response = GetQImessageResponse(qIMsgs, msg, enElement);
            // Upper bound in seconds: 15 ms measured from the PRx packet end to the PTx packet
            // start, with no lower bound.
            double timeout = 0.015;

            if (response != null)
            {
                QIMsg Holdd = null;

                double prevTime = msg.dStopTime; //tends to PRX end time 
                double currTime = response.dStartTime;//tends to PTX start time

                var tresponsetime = currTime - prevTime;
                if (tresponsetime <= timeout)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                // desc is appended only when non-empty, so callers can add context to the message
                // without changing the default text.
                UpdateTestResultswithMapping(testobj, msg.GlobalPktIndex, prevTime, currTime, $"Measured T_response time between {msg.msgType} {msg.MsgDesc.Replace('{', '[').Replace('}', ']')} and {response.msgType} {(desc != "" ? desc : "")} is {StaticHelpers.FormatTime(tresponsetime)}");

                m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.TestTime, prevTime.ToString(), tresponsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
                return Holdd;
            }
            else
            {
                testobj.UpdateTestResult(TestResult.Info);
                testobj.UpdateTestDesc(string.Format("PTx failed to send response to {0} packet", msg.msgType), -1);
                return null;
            }
        }


        /// <summary>
        /// Measures start to start. In exceed mode, 2.1 s or more passes; otherwise the time must
        /// lie from 2.0 s to 2.1 s inclusive, so 2.05 s passes and 2.15 s fails. The return value
        /// is always the mode flag passed in, not the verdict.
        /// </summary>
        public bool verify_tTimeout(QITestResult testobj, QIMsg msg, QIMsg Shutdown, bool UpdatePass_ExceedMax)
        {
            double prevTime = msg.dStartTime;
            double currTime = Shutdown.dStartTime;//tends to PTX start time

            var tresponsetime = currTime - prevTime;

            if (UpdatePass_ExceedMax)
            {
                if (tresponsetime >= 2.1)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(tresponsetime)), -1);
            }
            else
            {
                if (tresponsetime >= 2.0 && tresponsetime <= 2.100)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(tresponsetime)), -1);
            }

            return UpdatePass_ExceedMax;
        }

        /// <summary>
        /// Measures stop to stop against 2.128 s. In exceed mode the time must reach the limit;
        /// otherwise it must not pass it, so 2.128 s passes in either mode. The duration is
        /// recorded in milliseconds when a measurement list is given.
        /// </summary>
        public bool verify_tTimeout_ParyBits_testcase(QITestResult testobj, QIMsg msg, QIMsg Shutdown, bool UpdatePass_ExceedMax, List<Measurement> m_MeasurementObj = null)
        {
            double prevTime = msg.dStopTime;
            double currTime = Shutdown.dStopTime;

            var tresponsetime = currTime - prevTime;

            double MAX_TX_TIMEOUT = 2.128;
            if (UpdatePass_ExceedMax)
            {
                if ((tresponsetime >= MAX_TX_TIMEOUT))
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                UpdateTestResultswithMapping(testobj, msg.GlobalPktIndex, prevTime, currTime, $"Measured Ttimeout between {msg.msgType} and {Shutdown.msgType} is {StaticHelpers.FormatTime(tresponsetime)}, Limit [txce_timeout + tterminate >= 2128ms]");
            }
            else
            {
                if (tresponsetime <= MAX_TX_TIMEOUT)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                UpdateTestResultswithMapping(testobj, msg.GlobalPktIndex, prevTime, currTime, $"Measured Ttimeout between {msg.msgType} and {Shutdown.msgType} is {StaticHelpers.FormatTime(tresponsetime)}, Limit [txce_timeout + tterminate ≤ 2128ms]");
            }

            m_MeasurementObj?.Add(UpdateMeasurementObj_MPP(MeasurmentType.Timeout, prevTime.ToString(), tresponsetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.MILLI));
            return UpdatePass_ExceedMax;
        }

        /// <summary>
        /// Measures from the packet start to the assertion end against the same 2.128 s limit. In
        /// exceed mode only a description is written, whereas the other mode also maps the result
        /// to the packet through UpdateTestResultswithMapping.
        /// </summary>
        public bool verify_tTimeout_ParyBits_testcase(QITestResult testobj, QIMsg msg, AssersionMsg Shutdown, bool UpdatePass_ExceedMax)
        {
            double prevTime = msg.dStartTime;
            double currTime = Shutdown.dStopTime;

            var tresponsetime = currTime - prevTime;

            if (UpdatePass_ExceedMax)
            {
                if ((tresponsetime >= 2.128))
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                testobj.UpdateTestDesc("Measured Ttimeout is " + StaticHelpers.FormatTime(tresponsetime) + $", Limit [txce_timeout >= 2128ms]", -1);
            }
            else
            {
                if (tresponsetime <= 2.128)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);

                UpdateTestResultswithMapping(testobj, msg.GlobalPktIndex, prevTime, currTime, "Measured Ttimeout is " + StaticHelpers.FormatTime(tresponsetime) + $", Limit [txce_timeout ≤ 2128ms]");
            }

            return UpdatePass_ExceedMax;
        }

        /// <summary>
        /// Maps the response type that served as the illegal packet to the phase expected at that
        /// point; any type not listed yields Phase_Type.Unknown.
        /// </summary>
        public Phase_Type expectedPhaseBasedOnIllegal(MsgType msg_type)
        {
            if (msg_type == MsgType.MFGCAPABILITY_RESP)       //IllegalPkt----Wrong Phase failiure
                return Phase_Type.CommonMode_Phase;
            else
           if ((msg_type == MsgType.COILOWVALUE_RESP) || (msg_type == MsgType.CROSSCUR_RESP) || (msg_type == MsgType.COILLOFFSET_RESP) || (msg_type == (MsgType.FODTAGOFF_RESP)) || (msg_type == MsgType.COILHIGHVALUE_RESP))
                return Phase_Type.Identification_And_Configuration_Phase;
            else
            if ((msg_type == MsgType.SPP_RESP_2NDSET) || (msg_type == MsgType.SPP_RESP) || (msg_type == MsgType.SPP_RESP_3RDSET))
                return Phase_Type.Negotiation_phase;
            else
            if (msg_type == MsgType.ECHO)
                return Phase_Type.Power_TX_Phase;
            else
           if ((msg_type == MsgType.NEG_RESP_4TH_SET) || (msg_type == MsgType.NEG_RESP_GPPm) || (msg_type == MsgType.NEG_RESP_2ND_SET) || (msg_type == MsgType.NEG_RESP) || (msg_type == MsgType.NEG_RESP_3RD_SET))
                return Phase_Type.Selection_Phase;
            else
            if (msg_type == MsgType.RPT || msg_type == MsgType.XCT)
                return Phase_Type.Closure_Phase;
            else
                return Phase_Type.Unknown;
        }
    }
}

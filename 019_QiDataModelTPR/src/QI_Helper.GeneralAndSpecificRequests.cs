/*
 * Checks recorded message exchanges from a charging phase against expected protocol behaviour and
 * writes a PASS, FAIL or SKIPPED verdict plus a description into a QITestResult. Two scanners walk
 * a phase's message list. One looks for General_Request messages and the other for
 * Specific_Request messages. Each scanner picks the request whose decoded field matches a wanted
 * value, optionally skipping the first icount matches. It then looks up the reply with
 * GetQImessageResponse and compares the reply type with what is expected. A third method inspects
 * the fields of a single already-chosen SRQ message. All three map packet index and timing onto
 * the test object through CommonHelper before or while recording a verdict.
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
        #region Gerneral methods

        /// <summary>
        /// Finds the General_Request whose GaneralRequestParam equals iRequestField, skipping the
        /// first icount such requests, and checks that its reply has type expectedresp. Only
        /// requests whose reply is PowerIn, PowerOut or PowerControlHold can be selected; requests
        /// with any other reply or with no reply are passed over. When IsGPValidate is set and the
        /// reply is PowerOut, it also compares two power fields of the reply. If qIPhase is null,
        /// nothing is written to testobj. Otherwise the verdict and description are written there.
        /// </summary>
        public bool ValidateGeneralRequest(QIPhaseControl qIPhase, QITestResult testobj, MsgType expectedresp, int iRequestField,
                                    int icount = 0, bool IsGPValidate = false)
        {
            bool bResult = false;
            // Counts the matching requests skipped so far, so that the icount-th match
            // (zero-based) becomes the one tested.
            int k = 0;
            if (qIPhase != null)
            {
                // qIMsg holds the latest matching request seen, including ones skipped by icount.
                // qIMsgresp holds the reply of the request currently being examined.
                QIMsg qIMsg = null, qIMsgresp = null;
                for (int n = 0; n < qIPhase.qIMsgs.Count; n++)
                {
                    if (qIPhase.qIMsgs[n].msgType == MsgType.General_Request)
                    {
                        // The reply is looked up for every General_Request. Its type decides which
                        // of the three blocks below may take this request. The blocks are mutually
                        // exclusive because qIMsgresp keeps this reply unless a block breaks out
                        // of the loop.
                        qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIPhase.qIMsgs[n], MsgDecodedEnum.RequestPower);

                        if (qIMsgresp != null && qIMsgresp.msgType == MsgType.PowerIn)
                        {
                            QIMsgElement element = GetQIdecodedElement(qIPhase.qIMsgs[n].iMsgElements, MsgDecodedEnum.GaneralRequestParam);

                            if (element != null)
                            {
                                if (element.ParamValue == iRequestField)
                                {
                                    qIMsg = qIPhase.qIMsgs[n];

                                    // A match at the very last message is kept in qIMsg but does
                                    // not end the loop. The request is still validated after the
                                    // loop.
                                    if (n + 1 < qIPhase.qIMsgs.Count)
                                    {
                                        // With icount = 1 and matching requests at indices 3 and
                                        // 7: at index 3 k goes from 0 to 1 and the scan continues;
                                        // at index 7 k is no longer less than 1, so index 7 is
                                        // selected.
                                        if (k < icount)
                                        {
                                            k++;
                                            continue;
                                        }

                                        // Re-reads the reply of the selected request before
                                        // leaving the loop.
                                        qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIMsg, MsgDecodedEnum.RequestPower);

                                        break;
                                    }
                                }
                            }
                        }

                        // Same selection as the PowerIn block, applied when the request's reply is
                        // PowerOut.
                        if (qIMsgresp != null && qIMsgresp.msgType == MsgType.PowerOut)
                        {
                            QIMsgElement element = GetQIdecodedElement(qIPhase.qIMsgs[n].iMsgElements, MsgDecodedEnum.GaneralRequestParam);

                            if (element != null)
                            {
                                if (element.ParamValue == iRequestField)
                                {
                                    qIMsg = qIPhase.qIMsgs[n];

                                    if (n + 1 < qIPhase.qIMsgs.Count)
                                    {
                                        if (k < icount)
                                        {
                                            k++;
                                            continue;
                                        }

                                        qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIMsg, MsgDecodedEnum.RequestPower);
                                        break;
                                    }
                                }
                            }
                        }

                        // Same selection for a PowerControlHold reply. The if/else here has the
                        // same effect as continue, because nothing follows in the loop body.
                        if (qIMsgresp != null && qIMsgresp.msgType == MsgType.PowerControlHold)
                        {
                            QIMsgElement element = GetQIdecodedElement(qIPhase.qIMsgs[n].iMsgElements, MsgDecodedEnum.GaneralRequestParam);

                            if (element != null)
                            {
                                if (element.ParamValue == iRequestField)
                                {
                                    qIMsg = qIPhase.qIMsgs[n];

                                    if (n + 1 < qIPhase.qIMsgs.Count)
                                    {
                                        // Skips this occurrence while fewer than icount matches
                                        // have been passed over.
                                        if (k < icount)
                                        {
                                            k++;
                                        }
                                        else
                                        {
                                            qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIMsg, MsgDecodedEnum.RequestPower);

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // If there are fewer than icount + 1 matches, qIMsg is the last skipped match
                // rather than being null, so that request is validated.
                if (qIMsg != null)
                {
                    // The reply is fetched again whatever path left the loop, so a match found at
                    // the last index or kept only through skipping still gets its reply looked up.
                    qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIMsg, MsgDecodedEnum.RequestPower);
                    if (qIMsgresp != null)
                    {
                        // Index and timing are taken from the reply, not the request, whenever a
                        // reply exists.
                        CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsgresp.GlobalPktIndex, qIMsgresp.dStartTime, qIMsgresp.dStopTime);

                        // Only an exact type match passes; any other reply type is a FAIL.
                        if (qIMsgresp.msgType == expectedresp)
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Received expected message" +
                                ", Sent message : " + qIMsg.msgType + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING) +
                                ", received message : " + expectedresp,-1);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("Received un-expected message for " + qIMsg.msgType + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING) +
                                ", received response is " + qIMsgresp.msgType + " not matches with Expected Response as per spec: " + expectedresp,-1);
                        }

                        // This second check runs after the type verdict has been recorded and
                        // calls UpdateTestResult again. It applies only to a PowerOut reply and
                        // only when IsGPValidate is true.
                        if ((qIMsgresp.msgType == MsgType.PowerOut) && IsGPValidate)
                        {
                            QIMsgElement ptElement = GetQIdecodedElement(qIMsgresp.iMsgElements, MsgDecodedEnum.PotentialPower);
                            QIMsgElement gtElement = GetQIdecodedElement(qIMsgresp.iMsgElements, MsgDecodedEnum.PowerValueOfPvbex);

                            // Both raw values are halved before comparing and are shown in W. For
                            // example, PotentialPower 30 and PowerValueOfPvbex 20 give 15 >= 10,
                            // which is PASS. Equal values also pass.
                            if (ptElement.ParamValue / 2 >= gtElement.ParamValue / 2)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Potential Power Value : "+(ptElement.ParamValue / 2)+ " W, greater than Guaranteed power value: "+(gtElement.ParamValue / 2)+"W",-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Potential Power Value : " + (ptElement.ParamValue / 2) + " W, lesser than Guaranteed power value: "+ (gtElement.ParamValue / 2) + "W" ,-1);
                            }
                        }
                    }
                    else
                    {
                        // With no reply, the request's own index and timing are mapped so the
                        // report still points at the sent packet.
                        CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);

                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc("BSUT could not sent the response for " + qIMsg.msgType + " message at " +
                            StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                    }
                }
                else
                {
                    // No General_Request carried iRequestField with a reply of one of the three
                    // accepted types.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester could not initiate General Request message with " + iRequestField,-1);
                }
            }

            return bResult;
        }

        #endregion

        #region Specific methods

        /// <summary>
        /// Finds the Specific_Request whose requestField element equals iRequestVal, skipping the
        /// first icount matches, and checks that its reply type is in expectedresps. expectedresps
        /// must not be null because Contains and Count are called on it whenever a reply is found.
        /// isnorespPass chooses whether a missing reply counts as PASS or FAIL. If qIPhase is null,
        /// nothing is written to testobj.
        /// </summary>
        public bool ValidateSpecificRequest(QIPhaseControl qIPhase, QITestResult testobj, List<MsgType> expectedresps, MsgDecodedEnum requestField, int iRequestVal,
                                      bool isnorespPass = false, int icount = 0)
        {
            bool bResult = false;
            int k = 0;
            if (qIPhase != null)
            {
                QIMsg qIMsg = null, qIMsgresp = null;

                for (int n = 0; n < qIPhase.qIMsgs.Count; n++)
                {
                    if (qIPhase.qIMsgs[n].msgType == MsgType.Specific_Request)
                    {
                        // In a run of back-to-back Specific_Requests carrying the same value, only
                        // the last one in the run is examined. For SRQs at 4, 5 and 6 all holding
                        // iRequestVal, 4 and 5 are skipped and 6 is used. These skips do not
                        // advance k.
                        if (n + 1 < qIPhase.qIMsgs.Count)
                        {
                            if (qIPhase.qIMsgs[n + 1].msgType == MsgType.Specific_Request)
                            {
                                var xElement = GetQIdecodedElement(qIPhase.qIMsgs[n + 1].iMsgElements, requestField);

                                if (xElement != null)
                                {
                                    if (xElement.ParamValue == iRequestVal)
                                        continue;
                                }
                            }
                        }

                        // The request must contain the requestField element with exactly
                        // iRequestVal; requests lacking the element are ignored.
                        QIMsgElement element = GetQIdecodedElement(qIPhase.qIMsgs[n].iMsgElements, requestField);

                        if (element != null)
                        {
                            if (element.ParamValue == iRequestVal)
                            {
                                qIMsg = qIPhase.qIMsgs[n];

                                // A match at the last message sets qIMsg but never fetches a
                                // reply. The same happens to a match skipped by icount with no
                                // later match. Both cases fall into the no-reply branch below.
                                if (n + 1 < qIPhase.qIMsgs.Count)
                                {
                                    // Skips matches until icount of them have been passed over, as
                                    // in the general scanner.
                                    if (k < icount)
                                    {
                                        k++;
                                        continue;
                                    }

                                    // The reply lookup uses requestField here, whereas the general
                                    // scanner always uses RequestPower.
                                    qIMsgresp = GetQImessageResponse(qIPhase.qIMsgs, qIMsg, requestField);

                                    break;
                                }
                            }
                        }
                    }
                }

                if (qIMsg != null)
                {
                    // Unlike the general scanner, the reply is not looked up again after the loop,
                    // so qIMsgresp is non-null only when the loop broke on a selected request.
                    if (qIMsgresp != null)
                    {
                        CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsgresp.GlobalPktIndex, qIMsgresp.dStartTime, qIMsgresp.dStopTime); ;

                        // Any one of the listed types is enough to pass.
                        if (expectedresps.Contains(qIMsgresp.msgType))
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("Received expected message, Sent message : " + qIMsg.msgType + " at " +
                                StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING) + ", received Response is : " + qIMsgresp.msgType,-1);
                        }
                        else
                        {
                            // An empty expectedresps list turns any reply into a PASS. The
                            // description still reads as if no reply had arrived.
                            if (expectedresps.Count == 0)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("No Response for Sent message : " + qIMsg.msgType + " at " +
                                StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                // A reply outside a non-empty expected list is reported as SKIPPED
                                // rather than FAIL. The expected types are listed joined by " or
                                // ".
                                testobj.UpdateTestResult(TestResult.SKIPPED);
                                testobj.UpdateTestDesc("Received un-expected message for " + qIMsg.msgType + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING) +
                                    ", received response is " + qIMsgresp.msgType + " not matches with Expected Response as per spec: " + string.Join(" or ", expectedresps),-1);
                            }
                        }
                    }
                    else
                    {
                        // No index or timing is mapped in this branch. Only the verdict differs
                        // with isnorespPass; the description text is the same either way.
                        if (!isnorespPass)
                        {
                            testobj.UpdateTestResult(TestResult.FAIL);
                            testobj.UpdateTestDesc("BSUT could not sent the response for " + qIMsg.msgType + " message at " +
                               StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                        }
                        else
                        {
                            testobj.UpdateTestResult(TestResult.PASS);
                            testobj.UpdateTestDesc("BSUT could not sent the response for " + qIMsg.msgType + " message at " +
                               StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                        }
                    }
                }
                else
                {
                    // No Specific_Request carried iRequestVal in requestField.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester could not initiate Specific Request message with " + requestField,-1);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Validation function of SRQ packet in v2.1 spec
        /// </summary>
        public int VerifySpecificRequest_V2_1(QITestResult testobj, QIMsg qIMsg, int Request, int field_1 = -1, int field_2 = -1, int field_3 = -1, int field_4 = -1)
        {
            // Returns this value (-1) on every path; the verdict goes to testobj. The
            // SpecificRequestParam element must equal Request, and its DecodedVal then selects
            // which of field_1 to field_4 are compared with which decoded elements. A field left
            // at its default of -1, or any negative value, is not checked. Each checked field
            // calls UpdateTestResult in turn, so one call can record several verdicts.
            int test = -1;
            if (qIMsg != null)
            {
                // Timing is mapped from the SRQ itself before any field is checked, including the
                // case where the Request value does not match.
                CommonHelper.Map_TestResult_Index_Timing(testobj, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                QIMsgElement RequestElement = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.SpecificRequestParam);
                // Field checks run only when the decoded request type equals the Request argument.
                // Otherwise the FAIL branch at the end of this block is taken.
                if (RequestElement != null && RequestElement.DecodedVal == Request)
                {
                    // Request type 0: field_1 is compared with the Count element.
                    if (RequestElement != null && RequestElement.DecodedVal == 00)
                    {
                        int count_;
                        count_ = field_1;
                        // A negative expected value switches this check off.
                        if (count_ >= 0)
                        {
                            var CRC_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Count);
                            if (CRC_Element != null && CRC_Element.ParamValue == count_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Change count field , Tester set field :" + CRC_Element.ParamValue + " Expected : " + count_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                // The null-conditional leaves the "set field" part empty when the
                                // element was not decoded, and the check is a FAIL.
                                testobj.UpdateTestDesc("Tester initiated Change count field, Tester set field :" + CRC_Element?.ParamValue + " Expected:" + count_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }
                    // Request type 1: field_1 is checked against Reserved, then field_2 against
                    // PowerValueOfPvbex.
                    if (RequestElement != null && RequestElement.DecodedVal == 01)
                    {
                        int Reserved_, PlimitVbofex_;
                        Reserved_ = field_1;
                        PlimitVbofex_ = field_2;
                        if (Reserved_ >= 0)
                        {
                            var Count_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Count_Element != null && Count_Element.ParamValue == Reserved_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Count_Element.ParamValue + " Expected : " + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Count_Element?.ParamValue + " Expected:" + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }

                        // Checked independently of the Reserved result, so both verdicts are
                        // recorded.
                        if (PlimitVbofex_ >= 0)
                        {
                            var PvbexLevel_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PowerValueOfPvbex);
                            if (PvbexLevel_Element != null && PvbexLevel_Element.ParamValue == PlimitVbofex_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field , Tester set field :" + PvbexLevel_Element.ParamValue + " Expected : " + PlimitVbofex_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Requested Load Power field, Tester set field :" + PvbexLevel_Element?.ParamValue + " Expected:" + PlimitVbofex_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 2: field_1, held in a variable named reservedField_, is
                    // compared with the Received_Power_Value element.
                    if (RequestElement != null && RequestElement.DecodedVal == 02)
                    {
                        int reservedField_;
                        reservedField_ = field_1;
                        if (reservedField_ >= 0)
                        {
                            var PLoad_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Received_Power_Value);
                            if (PLoad_Element != null && PLoad_Element.ParamValue == reservedField_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Received Power field , Tester set field :" + PLoad_Element.ParamValue + " Expected : " + reservedField_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Received Power field, Tester set field :" + PLoad_Element?.ParamValue + " Expected:" + reservedField_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 3: up to four checks run in order, for Reserved,
                    // N_No_of_cycles, PolarityOfmodulation and LimitPeriod, taken from field_1 to
                    // field_4.
                    if (RequestElement != null && RequestElement.DecodedVal == 03)
                    {
                        int Reserved_, N_No_of_cycles, polarity, limitPeriod;
                        Reserved_ = field_1;
                        N_No_of_cycles = field_2;
                        polarity = field_3;
                        limitPeriod = field_4;

                        if (Reserved_ >= 0)
                        {
                            var Reserved_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Reserved_Element != null && Reserved_Element.ParamValue == Reserved_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Reserved_Element.ParamValue + " Expected : " + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Reserved_Element?.ParamValue + " Expected:" + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                        if (N_No_of_cycles >= 0)
                        {
                            var N_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.N_No_of_cycles);
                            if (N_Element != null && N_Element.ParamValue == N_No_of_cycles)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Ncycles field , Tester set field :" + N_Element.ParamValue + " Expected : " + N_No_of_cycles.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Ncycles field, Tester set field :" + N_Element?.ParamValue + " Expected:" + N_No_of_cycles.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                        if (polarity >= 0)
                        {
                            var Polarity_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.PolarityOfmodulation);
                            if (Polarity_Element != null && Polarity_Element.ParamValue == polarity)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated polarity field , Tester set field :" + Polarity_Element.ParamValue + " Expected : " + polarity.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated polarity field, Tester set field :" + Polarity_Element?.ParamValue + " Expected:" + polarity.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }

                        // The LimitPeriod element is reported under the label "depth" in the
                        // description.
                        if (limitPeriod >= 0)
                        {
                            var LimitPeriod_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.LimitPeriod);
                            if (LimitPeriod_Element != null && LimitPeriod_Element.ParamValue == limitPeriod)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated depth field , Tester set field :" + LimitPeriod_Element.ParamValue + " Expected : " + limitPeriod.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated depth field, Tester set field :" + LimitPeriod_Element?.ParamValue + " Expected:" + limitPeriod.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 4: field_1 is checked against Reserved and field_2 against
                    // NewReferencePower.
                    if (RequestElement != null && RequestElement.DecodedVal == 04)
                    {
                        int Reserved_, NewReference_;
                        Reserved_ = field_1;
                        NewReference_ = field_2;
                        if (Reserved_ >= 0)
                        {
                            var Reserved_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Reserved_Element != null && Reserved_Element.ParamValue == Reserved_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Reserved_Element.ParamValue + " Expected : " + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Reserved_Element?.ParamValue + " Expected:" + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                        if (NewReference_ >= 0)
                        {
                            // The variable name is reused from the Reserved check, but this lookup
                            // reads NewReferencePower.
                            var Reserved_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.NewReferencePower);
                            if (Reserved_Element != null && Reserved_Element.ParamValue == NewReference_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field , Tester set field :" + Reserved_Element.ParamValue + " Expected : " + NewReference_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated New Reference Power field, Tester set field :" + Reserved_Element?.ParamValue + " Expected:" + NewReference_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 5: field_1, named N_NewReference_, is compared with the
                    // Reserved element, and field_2 with RePing.
                    if (RequestElement != null && RequestElement.DecodedVal == 05)
                    {
                        int N_NewReference_, RePing_;
                        N_NewReference_ = field_1;
                        RePing_ = field_2;
                        if (N_NewReference_ >= 0)
                        {
                            var Reserved_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Reserved_Element != null && Reserved_Element.ParamValue == N_NewReference_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Reserved_Element.ParamValue + " Expected : " + N_NewReference_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Reserved_Element?.ParamValue + " Expected:" + N_NewReference_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }

                        if (RePing_ >= 0)
                        {
                            var RePingBit_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RePing);
                            if (RePingBit_Element != null && RePingBit_Element.ParamValue == RePing_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field , Tester set field :" + RePingBit_Element.ParamValue + " Expected : " + RePing_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Re-Ping field, Tester set field :" + RePingBit_Element?.ParamValue + " Expected:" + RePing_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 6: only field_1 against Reserved.
                    if (RequestElement != null && RequestElement.DecodedVal == 6)
                    {
                        int void_;
                        void_ = field_1;
                        if (void_ >= 0)
                        {
                            var Reserved_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Reserved_Element != null && Reserved_Element.ParamValue == void_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Reserved_Element.ParamValue + " Expected : " + void_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Reserved_Element?.ParamValue + " Expected:" + void_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request type 7: field_1 is compared with the Power_Control_Hold_Off_Time
                    // element.
                    if (RequestElement != null && RequestElement.DecodedVal == 07)
                    {
                        int Power_Control_Hold_Off_Time_;
                        Power_Control_Hold_Off_Time_ = field_1;
                        if (Power_Control_Hold_Off_Time_ >= 0)
                        {
                            var TSRQstillValid_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Power_Control_Hold_Off_Time);
                            if (TSRQstillValid_Element != null && TSRQstillValid_Element.ParamValue == Power_Control_Hold_Off_Time_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Power_Control_Hold_Off_Time field , Tester set field :" + TSRQstillValid_Element.ParamValue + " Expected : " + Power_Control_Hold_Off_Time_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Power_Control_Hold_Off_Time field, Tester set field :" + TSRQstillValid_Element?.ParamValue + " Expected :" + Power_Control_Hold_Off_Time_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request types 8 through 239 share a single check of field_1 against the
                    // Reserved element.
                    if (RequestElement != null && RequestElement.DecodedVal > 7 && RequestElement.DecodedVal < 240)
                    {
                        int Reserved_;
                        Reserved_ = field_1;
                        if (Reserved_ >= 0)
                        {
                            var Reserved256_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Reserved);
                            if (Reserved256_Element != null && Reserved256_Element.ParamValue == Reserved_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Reserved field , Tester set field :" + Reserved256_Element.ParamValue + " Expected : " + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Reserved field, Tester set field :" + Reserved256_Element?.ParamValue + " Expected:" + Reserved_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }

                    // Request types 240 through 255 compare field_1 with the Proprietary element.
                    // A request type outside 0 to 255 matches no branch and records nothing beyond
                    // the timing.
                    if (RequestElement != null && RequestElement.DecodedVal >= 240 && RequestElement.DecodedVal <= 255)
                    {
                        int Proprietary_;
                        Proprietary_ = field_1;
                        if (Proprietary_ >= 0)
                        {
                            var Proprietary_Element = GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Proprietary);
                            if (Proprietary_Element != null && Proprietary_Element.ParamValue == Proprietary_)
                            {
                                testobj.UpdateTestResult(TestResult.PASS);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field , Tester set field :" + Proprietary_Element.ParamValue + " Expected : " + Proprietary_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                            else
                            {
                                testobj.UpdateTestResult(TestResult.FAIL);
                                testobj.UpdateTestDesc("Tester initiated Proprietary field, Tester set field :" + Proprietary_Element?.ParamValue + " Expected:" + Proprietary_.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.STRING),-1);
                            }
                        }
                    }
                }

                else
                {
                    // Reached when the SRQ has no SpecificRequestParam element or its value
                    // differs from Request.
                    testobj.UpdateTestResult(TestResult.FAIL);
                    testobj.UpdateTestDesc("Tester failed to send SRQ Packet with Request field " + Request + " , verify setup and rerun.",-1);
                }
            }
            else
            {
                // A null message means no SRQ was captured, so no timing is mapped.
                testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc("Tester failed to send SRQ Packet , verify setup and rerun.",-1);
            }

            // Callers must read the outcome from testobj; this value is -1 on every path.
            return test;
        }

        #endregion
    }
}

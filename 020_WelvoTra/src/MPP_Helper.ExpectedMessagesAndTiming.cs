/*
 * Finds expected messages in a decoded capture list and checks their content and timing against
 * limits, writing PASS, FAIL or INCONCLUSIVE and a description into a QITestResult. The searches
 * share a forward scan: they step through list positions, move the loop index to the iMsgInd of
 * each hit, and either stop at the first match or, with isLast, keep going so that the last match
 * wins. Response lookups walk forward from a request, skip repeats of that request, and stop at
 * the first response or at any other request. Timing checks subtract stored start, header-start or
 * stop times and compare the gap with fixed windows. Most methods catch exceptions, log them and
 * return whatever result they had reached.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
namespace WelvoTra
{
    public partial class MPP_Helper
    {
        /// <summary>
        /// Finds a message of msgType between StInd and SpInd that carries the decoded element
        /// msgDecodedEnum, returns it and passes the element out. A value of -1 for either bound
        /// means the start or the end of the list, and a stop index past the end is clamped to the
        /// last position. With isLast false the first hit is returned; with isLast true the scan
        /// continues and each later hit overwrites the earlier one.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<iMsg> qIMsgs, AppFrameWork.MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum, out QIMsgElement qIMsgElement, int StInd = -1, int SpInd = -1, bool isLast = false, AppFrameWork.MsgCategory msgCategory = AppFrameWork.MsgCategory.ALL)
        {
            QIMsg qim = null;
            qIMsgElement = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;
                // An empty list gives SpInd -1, so the loop body never runs and null is returned
                // with a null element.
                if (SpInd == -1 || SpInd >= qIMsgs.Count)
                    SpInd = qIMsgs.Count - 1;

                for (int i = StInd; i <= SpInd; i++)
                {
                    // The position-based overload returns the next message of msgType from i up to
                    // SpInd; null means none is left, and the else branch then ends the scan.
                    var iMsg = GetExpectedQIMessage(qIMsgs, msgType, i, SpInd, false, msgCategory);

                    if (iMsg != null)
                    {
                        // Moving i to the hit's iMsgInd makes the loop's i++ resume just after
                        // that message, so a message of the right type without the element is
                        // passed over rather than found again; this treats iMsgInd as the
                        // message's position in qIMsgs.
                        i = iMsg.iMsgInd;
                        QIMsgElement msgEle = GetQIdecodedElement(iMsg.iMsgElements, msgDecodedEnum);

                        if (msgEle != null)
                        {
                            qIMsgElement = msgEle;
                            qim = iMsg;
                            if (isLast)
                                continue;
                            break;
                        }
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors such as a null qIMsgs are logged here, and any match found before the
                // failure is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QIHelper-> GetQIdecodedElement()" + ex);
            }
            return qim;
        }

        /// <summary>
        /// Works like the overload above, but a hit also needs the element's DecodedVal to equal
        /// ExpectedValue exactly. Each step calls the element-based overload, so messages of the
        /// right type that lack the element are skipped inside that call. Example: successive hits
        /// with values 3, 5, 5 and ExpectedValue 5 return the first 5, or the second 5 when isLast
        /// is set.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<iMsg> qIMsgs, AppFrameWork.MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum, double ExpectedValue, out QIMsgElement qIMsgElement, int StInd = -1, int SpInd = -1, bool isLast = false, AppFrameWork.MsgCategory msgCategory = AppFrameWork.MsgCategory.ALL)
        {
            QIMsg qim = null;
            qIMsgElement = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;
                if (SpInd == -1 || SpInd >= qIMsgs.Count)
                    SpInd = qIMsgs.Count - 1;

                for (int i = StInd; i <= SpInd; i++)
                {
                    QIMsg iMsg = null;
                    QIMsgElement msgEle = null;
                    // The inner call is given isLast false so that it returns the first qualifying
                    // message from i onward; its value is tested here, and on a mismatch the loop
                    // moves past that message.
                    iMsg = GetExpectedQIMessage(qIMsgs, msgType, msgDecodedEnum, out msgEle, i, SpInd, false, msgCategory);

                    if (iMsg != null)
                    {
                        i = iMsg.iMsgInd;
                        // msgEle is non-null here, because the inner lookup only returns a
                        // message after finding the element.
                        if (msgEle.DecodedVal == ExpectedValue)
                        {
                            qIMsgElement = msgEle;
                            qim = iMsg;
                            if (isLast)
                                continue;
                            break;
                        }
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QIHelper-> GetQIdecodedElement()" + ex);
            }
            return qim;
        }
        /// <summary>
        /// Returns a message of msgType whose elements include every entry of lstOfExpectedMsgEle
        /// with an equal DecodedVal; a null list accepts the first message of the type. Element
        /// counts are not compared, so extra elements in the message do not prevent a match. The
        /// range defaults and isLast behave as in the overloads above.
        /// </summary>
        public QIMsg GetExpectedQIMessage(List<iMsg> qIMsgs, AppFrameWork.MsgType msgType, List<QIMsgElement> lstOfExpectedMsgEle, int StInd = -1, int SpInd = -1, bool isLast = false, AppFrameWork.MsgCategory msgCategory = AppFrameWork.MsgCategory.ALL)
        {
            QIMsg qim = null;
            try
            {
                if (StInd == -1)
                    StInd = 0;
                if (SpInd == -1 || SpInd >= qIMsgs.Count)
                    SpInd = qIMsgs.Count - 1;

                for (int i = StInd; i <= SpInd; i++)
                {
                    QIMsg iMsg = null;
                    iMsg = GetExpectedQIMessage(qIMsgs, msgType, i, SpInd, false,msgCategory);

                    if (iMsg != null)
                    {
                        i = iMsg.iMsgInd;
                        if (lstOfExpectedMsgEle != null)
                        {
                            bool isexists = checkIfExpMsgEleExistInObtQiMsg(lstOfExpectedMsgEle, iMsg);
                            if (isexists)
                            {
                                qim = iMsg;
                            }
                        }
                        else
                        {
                            qim = iMsg;
                        }

                        // qim stays set once found, so with isLast true a later message of the
                        // type that does not match cannot clear the earlier hit; the scan just
                        // continues, and only a later match replaces it.
                        if (qim != null)
                        {
                            if (isLast)
                                continue;
                            break;
                        }
                    }
                    else
                        break;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QIHelper-> GetQIdecodedElement()" + ex);
            }
            return qim;
        }

        /// <summary>
        /// Reports whether each expected element is present in qimsg with an equal DecodedVal,
        /// walking the expected list in order and stopping at the first miss. A missing element
        /// yields a null value, which does not equal a non-null expected value, so it counts as a
        /// miss. An empty expected list gives true, unless checkForCnt also requires qimsg to have
        /// no elements. Exceptions are logged and give false.
        /// </summary>
        public bool checkIfExpMsgEleExistInObtQiMsg(List<QIMsgElement> lstOfExpectedMsgEle, QIMsg qimsg,bool checkForCnt= false)
        {
            bool bfound = false;
            int eleFndcount = 0;
            try
            {
                // With checkForCnt the element counts must match before any values are compared,
                // which lets the response searches recognise an exact repeat of a request.
                if (checkForCnt)
                {
                    if (lstOfExpectedMsgEle.Count != qimsg.iMsgElements.Count)
                        return bfound;
                }
                for (int i=0;i< lstOfExpectedMsgEle.Count;i++)
                {
                    QIMsgElement expMsgele = lstOfExpectedMsgEle[i];
                    double? value = GetQIdecodedElement(qimsg.iMsgElements, expMsgele)?.DecodedVal;
                    if (value == expMsgele.DecodedVal)
                    {
                        eleFndcount++;
                    }
                    else
                    {
                        // Breaking early leaves eleFndcount below the list count, so a single miss
                        // is enough for false.
                        break;
                    }
                }
                if(eleFndcount == lstOfExpectedMsgEle.Count)
                {
                    bfound = true;
                }

            }catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "MPPHelper-> checkIfExpMsgEleExistInObtQiMsg()" + ex);
            }
            return bfound; 
        }
        public List<QIPhaseControl> DesiredQIPhasePretainingToCorrectSequence(Phase_Type phase, out QIPhaseControl qi_phase, int start_index = -1, int stop_index = -1)
        {
            
            List<QIPhaseControl> lstPhase = new List<QIPhaseControl>();
            qi_phase = null;

            return lstPhase;
        }
        /// <summary>
        /// Turns a located packet into a verdict: valid when the packet exists and, unless
        /// msg_decoded_enum is DEF, carries that element, with ParamValue equal to param_value
        /// whenever param_value is 0 or more. A valid packet gives PASS; otherwise the result is
        /// FAIL when isFailPass is set and INCONCLUSIVE when it is not. Example: param_value 3
        /// against an element whose ParamValue is 2 writes the "parameter was not found" text and
        /// returns false.
        /// </summary>
        public bool ValidateDesiredPacket(QIMsg expected_packet, QITestResult testobj, bool isFailPass, AppFrameWork.MsgDecodedEnum msg_decoded_enum, int param_value = -1)
        {
            bool isValid = false;
            try
            {
                if (expected_packet != null)
                {
                    // The packet is mapped into the test result before any check, so the mapping
                    // is kept even when the verdict later fails.
                    UpdateTestResultswithMapping(testobj, expected_packet, "");
                    if (msg_decoded_enum != MsgDecodedEnum.DEF)
                    {
                        QIMsgElement msge = GetQIdecodedElement(expected_packet.iMsgElements, msg_decoded_enum);

                        if (msge != null)
                        {
                            // The default param_value of -1 switches the parameter comparison off,
                            // so the presence of the element alone is enough.
                            if (param_value > -1)
                            {
                                if (msge.ParamValue == param_value)
                                {
                                    isValid = true;
                                    testobj.UpdateTestDesc(string.Format("{0} with required element and parameter was found", expected_packet.msgType), -1);
                                }
                                else
                                {
                                    testobj.UpdateTestDesc(string.Format("{0} with required parameter was not found", expected_packet.msgType), -1);
                                }
                            }
                            else
                            {
                                isValid = true;
                                testobj.UpdateTestDesc(string.Format("{0} with required element and parameter was found", expected_packet.msgType), -1);
                            }
                        }
                        else
                        {
                            testobj.UpdateTestDesc(string.Format("{0} with required element was not found", expected_packet.msgType), -1);
                        }

                    }
                    else
                    {
                        isValid = true;
                        testobj.UpdateTestDesc(string.Format("{0} was found", expected_packet.msgType), -1);
                    }

                }
                else
                {
                    // expected_packet is null on this branch, so the null-conditional yields null
                    // and the text begins with an empty type name.
                    testobj.UpdateTestDesc(string.Format("{0} was not found", expected_packet?.msgType), -1);
                }

                if (isValid)
                {
                    testobj.UpdateTestResult(TestResult.PASS);
                }
                else
                {
                    if (isFailPass)
                        testobj.UpdateTestResult(TestResult.FAIL);
                    else
                        testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "QIHelper-> GetQIdecodedElement()" + ex);
            }
            return isValid;
        }
        /// <summary>
        ///  Returns the very last expected packet based on msgtype 
        /// </summary>
        /// <param name="qIMsgs">the complete capture file</param>
        /// <param name="msgType">Expected message type</param>
        /// <param name="msgDecodedEnum">Expected message Element</param>
        /// <returns> returns last packet for the expected message type  </returns>
        public QIMsg GetExpectedLastQIMessage(List<QIMsg> qIMsgs, AppFrameWork.MsgType msgType, AppFrameWork.MsgDecodedEnum msgDecodedEnum, double ExpectedValue = -1, int stIndex = -1)
        {
            QIMsg lstMsg = null;
            int iStart = 0;
            if (stIndex != -1)
            {
                iStart = stIndex;
            }

            for (int j = iStart; j < qIMsgs.Count; j++)
            {
                // This filter compares against the raw stIndex rather than iStart, so with the
                // default -1 every message whose iMsgInd is 0 or more passes.
                if (qIMsgs[j].iMsgInd > stIndex)
                if (qIMsgs[j].msgType == msgType)
                {
                    QIMsgElement msge = qIMsgs[j].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);

                        // A missing element gives null, which never equals the non-nullable
                        // ExpectedValue, so such messages are passed over.
                        if (msge?.ParamValue == ExpectedValue)
                        {
                            if (qIMsgs.Count > j + 1)
                            {
                                if (qIMsgs[j + 1].msgType == msgType)
                                {
                                    QIMsgElement msgeNxt = qIMsgs[j + 1].iMsgElements.Find(x => x.msgDecoded == msgDecodedEnum);

                                    if (msgeNxt?.ParamValue == ExpectedValue)
                                    {
                                        // continue moves j on to the next message, which also
                                        // matches, so the run is followed until a message of
                                        // another type or with another value ends it.
                                        continue;
                                    }
                                    else
                                    {
                                        lstMsg = qIMsgs[j];
                                        break;
                                    }
                                }
                                else
                                {
                                    lstMsg = qIMsgs[j];
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                }
            }
            return lstMsg;
        }

        /// <summary>
        /// Finds the response to qIMsg by scanning forward from its position in qIMsgs. The first
        /// response of msgType, or of any type when msgType is DEF, ends the search. A request of
        /// the same type is treated as a repeat of qIMsg and skipped when it matches; any other
        /// request ends the search with no response. Messages of other categories are stepped over.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, QIMsg qIMsg, AppFrameWork.MsgDecodedEnum msgDecodedEnum = AppFrameWork.MsgDecodedEnum.DEF, AppFrameWork.MsgDecodedEnum resMsgDecodedEnum = AppFrameWork.MsgDecodedEnum.DEF, double resDecodeVal = -1, AppFrameWork.MsgType msgType = MsgType.DEF)
        {
            QIMsg responseMsg = null;
            try
            {
                // FindIndex gives -1 when no entry has qIMsg's iMsgInd, and the scan then starts
                // at position 0.
                int srno = qIMsgs.FindIndex(x => x.iMsgInd == qIMsg.iMsgInd);
                for (int j = srno+1; j < qIMsgs.Count; j++)
                {
                    QIMsg msg = qIMsgs[j];
                    var msgType_1 = msgType;
                    if (msgType_1 == MsgType.DEF)
                        msgType_1 = msg.msgType;
                    if (msg.msgCategory == MsgCategory.RES && msg.msgType == msgType_1)
                    {
                        // The first response found always ends the search; if it lacks
                        // resMsgDecodedEnum, or the given value when resDecodeVal is not -1, null
                        // is returned and no later response is tried.
                        if (resMsgDecodedEnum != MsgDecodedEnum.DEF)
                        {
                            QIMsgElement msge = null;
                            if (resDecodeVal == -1)
                                msge = msg.iMsgElements.Find(x => x.msgDecoded == resMsgDecodedEnum);
                            else
                                msge = msg.iMsgElements.Find(x => x.msgDecoded == resMsgDecodedEnum && x.DecodedVal == resDecodeVal);

                            if (msge != null)
                            {
                                responseMsg = msg;
                            }
                        }
                        else
                        {
                            responseMsg = msg;
                        }
                        break;
                    }
                    else if (msg.msgCategory == MsgCategory.REQ)
                    {

                        // A repeat is skipped only when it matches qIMsg, either on all elements
                        // or on the msgDecodedEnum element; a request that differs ends the
                        // exchange without a response.
                        if (msg.msgType == qIMsg.msgType)
                        {
                            if (msgDecodedEnum == MsgDecodedEnum.DEF)
                            {
                                // With no key element, the repeat must carry exactly the same
                                // number of elements and the same values as qIMsg.
                                bool isexists = checkIfExpMsgEleExistInObtQiMsg(qIMsg.iMsgElements, msg, true);
                                if (isexists)
                                {
                                    continue;
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // Otherwise only the msgDecodedEnum element is compared; if both
                            // messages lack it, both values are null and compare equal, so the
                            // request is still skipped.
                            var decodVal_11 = GetQIdecodedElement(msg.iMsgElements, msgDecodedEnum);
                            var decodVal_12 = GetQIdecodedElement(qIMsg.iMsgElements, msgDecodedEnum);
                            double? msgval1 = (decodVal_11 != null) ? decodVal_11.DecodedVal : null;
                            double? msgval2 = (decodVal_12 != null) ? decodVal_12.DecodedVal : null;
                            if (msgval1 == msgval2)
                            {
                                continue;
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "MPP_Helper --> GetQImessageResponse()" + ex);
            }
            return responseMsg;
        }

        /// <summary>
        /// Does the same search over a full message list, starting right after qIMsg.iMsgInd and
        /// using that index directly as a position in allMsgs. Responses can be filtered by an
        /// expected element set, repeats of the request can be matched against reqMsgEle, and with
        /// isRetry false the first request of any kind ends the search. Messages are cast to QIMsg
        /// for the element checks.
        /// </summary>
        public QIMsg GetQImessageResponse(List<iMsg> allMsgs, QIMsg qIMsg, List<QIMsgElement> reqMsgEle = null, List<QIMsgElement> responseMsgEle = null, AppFrameWork.MsgType msgType = MsgType.DEF,bool isRetry = true)
        {
            QIMsg ResMsg = null;
            try
            {
                // The bound Count - 1 leaves the final entry of allMsgs unexamined.
                for (int j = qIMsg.iMsgInd+1; j < allMsgs.Count - 1; j++)
                {
                    iMsg msg = allMsgs[j];
                    var msgType_1 = msgType;
                    if (msgType_1 == MsgType.DEF)
                        msgType_1 = msg.msgType;
                    if (msg.msgCategory == MsgCategory.RES && msg.msgType == msgType_1)
                    {
                        // A response without the expected elements still ends the search, so null
                        // is returned in that case.
                        if (responseMsgEle != null)
                        {
                            bool isexists = checkIfExpMsgEleExistInObtQiMsg(responseMsgEle, (QIMsg)msg);
                            if (isexists)
                            {
                                ResMsg = (QIMsg)msg;
                            }
                        }
                        else
                        {
                            ResMsg = (QIMsg)msg;
                        }
                        break;
                    }
                    else if (msg.msgCategory == MsgCategory.REQ)
                    {
                        if (!isRetry)
                            break;

                        if (msg.msgType == qIMsg.msgType)
                        {
                            bool isdefChk = false;
                            // With no reqMsgEle, the request's own elements are used and the count
                            // check is switched on, so only an exact repeat of qIMsg is skipped.
                            if (reqMsgEle == null)
                            {
                                reqMsgEle = qIMsg.iMsgElements;
                                isdefChk = true;
                            }
                            bool isexists = checkIfExpMsgEleExistInObtQiMsg(reqMsgEle, (QIMsg)msg, isdefChk);
                            if (isexists)
                            {
                                continue;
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
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, "MPP_Helper --> GetQImessageResponse()" + ex);
            }
            return ResMsg;
        }

        /// <summary>
        /// Returns the message right after the first message of msgType whose next entry is a
        /// request; the search runs from the start of the list and gives null if no message of the
        /// type is followed by a request.
        /// </summary>
        public QIMsg GetQImessageResponse(List<QIMsg> qIMsgs, MsgType msgType, int istartind = 0)
        {
            QIMsg responseMsg = null;
            for (int j = 0; j < qIMsgs.Count; j++)
            {
                if (qIMsgs[j].msgType == msgType)
                {
                    if ((j + 1) < qIMsgs.Count)
                    {
                        if(qIMsgs[j + 1].msgCategory == MsgCategory.REQ)
                        {
                            responseMsg = qIMsgs[j + 1];
                            break;
                        }
                    }
                }
            }
            return responseMsg;
        }
        /// <summary>
        /// Measures the gap from the end of msg to the start of its response, or to the response's
        /// header start when isDataPacket is set, and passes it when it lies between 0.003 and
        /// 0.010 inclusive. Example: a stop at 1.000 and a response start at 1.006 give 0.006 and
        /// PASS; 1.012 gives 0.012 and FAIL. The response comes from the first GetQImessageResponse
        /// overload, with enElement as the key for skipping repeats; if none is found the result is
        /// INCONCLUSIVE.
        /// </summary>
        public QIMsg Verify_tResponse(List<QIMsg> qIMsgs, QITestResult testobj, QIMsg msg, AppFrameWork.MsgDecodedEnum enElement, bool isDataPacket)
        {
            QIMsg res = GetQImessageResponse(qIMsgs, msg, enElement);
            if (res != null)
            {
                double timestamp = msg.dStopTime;
                double tResponse = 0;

                if (isDataPacket)
                    tResponse = res.dStartheaderTime;
                else
                    tResponse = res.dStartTime;


                double tResponsetime = tResponse - timestamp;
                if (tResponsetime >= 0.003 && tResponsetime <= 0.010)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured T_response time between {0} {1} and {2} is {3}", msg.msgType, msg.MsgDesc, res.msgType, StaticHelpers.FormatTime(tResponsetime, Units.MILLI)), -1);
               
            }
            else
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.UpdateTestDesc(string.Format("PTx failed to send response to {0} packet", msg.msgType), -1);
            }
            return res;
        }
        /// <summary>
        /// Passes when the stop-to-stop gap between msg and response, rounded to three decimals,
        /// equals 0.020. Example: 0.0204 rounds to 0.020 and passes; 0.0206 rounds to 0.021 and
        /// fails. response is read directly, so it must not be null.
        /// </summary>
        public QIMsg Verify_tXCE_Response_timeout(QITestResult testobj, QIMsg msg, QIMsg response)
        {
            QIMsg res = null;
            double timestamp = msg.dStopTime;
            double hv = response.dStopTime;
            double actual = hv - timestamp;
            if (Math.Round(actual, 3) == 0.020)
                testobj.UpdateTestResult(TestResult.PASS);
            else
                testobj.UpdateTestResult(TestResult.FAIL);
            testobj.UpdateTestDesc(string.Format("Measured tXCE_Response_timeout between {0} and {1} is {2}", msg.msgType, response.msgType, StaticHelpers.FormatTime(actual, Units.MILLI)),-1);
            return res;
        }
        /// <summary>
        /// Finds msg's response the same way Verify_tResponse does, then passes when the
        /// stop-to-stop gap is at most 0.021, with no lower limit. A missing response gives
        /// INCONCLUSIVE with a description naming msg's type.
        /// </summary>
        public QIMsg Verify_tCE_Response_timeout(List<QIMsg> qIMsgs, QITestResult testobj, QIMsg msg, AppFrameWork.MsgDecodedEnum enElement)
        {
            QIMsg res = GetQImessageResponse(qIMsgs, msg, enElement);
            if (res != null)
            {
                QIMsg res_1 = null;
                double timestamp = msg.dStopTime;
                double timetoResponse = res.dStopTime - timestamp;
                if (timetoResponse <= 0.021)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured tCE_Response_timeout between {0} and {1} is {2}", msg.msgType, res.msgType, StaticHelpers.FormatTime(timetoResponse, Units.MILLI)), -1);
                return res_1;
            }
            else
            {
                testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.UpdateTestDesc(string.Format("PTx failed to send response to {0} packet", msg.msgType), -1);
                return null;
            }
        }

        /// <summary>
        /// Measures start to start from msg to Shutdown. With UpdatePass_ExceedMax the gap must be
        /// at least 2.1 to pass; otherwise it must lie between 2 and 2.1 inclusive. Example: 2.05
        /// passes only in the second mode and 2.3 only in the first. The flag is returned
        /// unchanged, not the verdict.
        /// </summary>
        public bool verify_tTimeout(QITestResult testobj, QIMsg msg, QIMsg Shutdown, bool UpdatePass_ExceedMax)
        {
            double timestamp = msg.dStartTime;
            double tTimeout = Shutdown.dStartTime;
            double actual = tTimeout - timestamp;
            if (UpdatePass_ExceedMax)
            {
                if (actual >= 2.1)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(actual, Units.MILLI)), -1);

            }
            else
            {
                if (actual >= 2 && actual <= 2.1)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(actual, Units.MILLI)), -1);

            }
            return UpdatePass_ExceedMax;
        }
        /// <summary>
        /// Same as verify_tTimeout, except that without UpdatePass_ExceedMax there is no lower
        /// limit, so any gap up to 2.1, such as 1.5, passes.
        /// </summary>
        public bool verify_tTimeout_ParyBits_testcase(QITestResult testobj, QIMsg msg, QIMsg Shutdown, bool UpdatePass_ExceedMax)
        {
            double timestamp = msg.dStartTime;
            double tTimeout = Shutdown.dStartTime;
            double actual = tTimeout - timestamp;
            if (UpdatePass_ExceedMax)
            {
                if (actual >= 2.1)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(actual, Units.MILLI)), -1);
            }
            else
            {
                if (actual <= 2.1)
                    testobj.UpdateTestResult(TestResult.PASS);
                else
                    testobj.UpdateTestResult(TestResult.FAIL);
                testobj.UpdateTestDesc(string.Format("Measured Ttimeout between {0} and {1} is {2}", msg.msgType, Shutdown.msgType, StaticHelpers.FormatTime(actual, Units.MILLI)), -1);
            }
            return UpdatePass_ExceedMax;
        }
        /// <summary>
        /// Checks that the gap between two messages lies within desiredval_sec plus or minus tol,
        /// writes PASS or INCONCLUSIVE with a description that gives the limits, and maps the
        /// timestamps used into the result. When either message is null it writes INCONCLUSIVE and
        /// returns false.
        /// </summary>
        public bool validateTimingbetweenMsgs(QITestResult Qitestobj, QIMsg startMsg, QIMsg stopMsg, double desiredval_sec,bool bheaderstarttime = true, double tol = 0.00025,bool isTinterval = false)
        {
            bool bis_ok = false;
            try
            {
                if (startMsg != null && stopMsg != null)
                {
                    double tstampBegin;
                    double tstampEnd = 0;
                    double stampDiff = 0;
                    // isTinterval measures from start to start; otherwise the gap runs from the
                    // end of startMsg to the start of stopMsg.
                    if (isTinterval)
                    {
                        stampDiff = Math.Abs(stopMsg.dStartTime - startMsg.dStartTime);
                        tstampBegin = startMsg.dStartTime;
                        tstampEnd = stopMsg.dStartTime;
                    }
                    else {
                        stampDiff = Math.Abs(stopMsg.dStartTime - startMsg.dStopTime);
                        tstampBegin = startMsg.dStopTime;
                        tstampEnd = stopMsg.dStartTime;
                    }
                    // Rounding to four decimals happens before the limit test: with desired 0.005
                    // and tol 0.00025, a gap of 0.005249 rounds to 0.0052 and passes.
                    double time_period_sec = Math.Round(stampDiff, 4);
                    // bheaderstarttime, on by default, replaces the first result with one that
                    // uses header start times: stopMsg's always, and startMsg's as well for
                    // isTinterval.
                    if (bheaderstarttime)
                    {
                        if (isTinterval)
                        {
                            stampDiff = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStartheaderTime);
                            tstampBegin = startMsg.dStartheaderTime;
                            tstampEnd = stopMsg.dStartheaderTime;
                        }
                        else {
                            stampDiff = Math.Abs(stopMsg.dStartheaderTime - startMsg.dStopTime);
                            tstampBegin = startMsg.dStopTime;
                            tstampEnd = stopMsg.dStartheaderTime;
                        }
                        time_period_sec = Math.Round(stampDiff, 4);
                    }
                    // A gap outside the window gives INCONCLUSIVE, not FAIL. Example: desired
                    // 0.005 and tol 0.00025 give limits of 0.00475 to 0.00525.
                    if (time_period_sec < (desiredval_sec - tol) || time_period_sec > (desiredval_sec + tol) )
                    {
                        Qitestobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    }
                    else
                    {
                        bis_ok = true;
                        Qitestobj.UpdateTestResult(TestResult.PASS);
                    }
                    // The description reports the unrounded difference, so it can show more digits
                    // than the value that was tested.
                    Qitestobj.UpdateTestDesc("TPR set timing in between " + startMsg.msgType.ToString() 
                                            + " and " + stopMsg.msgType.ToString() + " data packets is " 
                                            + StaticHelpers.FormatTime(stampDiff, Units.MICRO)
                                            + " at " + StaticHelpers.FormatTime(startMsg.dStartTime, Units.MICRO)
                                            +", Limit: [" + StaticHelpers.FormatTime((desiredval_sec - tol), Units.MICRO) 
                                            + "~" + StaticHelpers.FormatTime((desiredval_sec + tol), Units.MICRO) + "]", -1);
                    // Records startMsg's global packet index together with the two timestamps
                    // actually used, so the result can be tied back to the capture.
                    ModuleHelperTPT.Map_TestResult_Index_Timing(Qitestobj, startMsg.GlobalPktIndex, tstampBegin, tstampEnd);
                }
                else
                {
                    Qitestobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    Qitestobj.UpdateTestDesc("TPR unable to send Expected messages, verify capture and re-run if required", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "QIHelper-> validateTimingbetweenMsgs()" + ex);
            }
            return bis_ok;
        }
        /// <summary>
        /// Passes when the gap from the end of qIMsg to the start of nextMsg is 0.050 or more, then
        /// maps qIMsg into the result with the measured gap as its description.
        /// </summary>
        public bool Verify_t_nopower(QITestResult testobj, QIMsg qIMsg, QIMsg nextMsg)
        {
            bool pass = false;
            double timestamp = qIMsg.dStopTime;
            double nextmsg_timeStamp = nextMsg.dStartTime;
            double actual = nextmsg_timeStamp - timestamp;
            if (actual >= 0.050)
                testobj.UpdateTestResult(TestResult.PASS);
            else
                testobj.UpdateTestResult(TestResult.FAIL);

            UpdateTestResultswithMapping(testobj, qIMsg, "Measured t_nopower between two pings is " + StaticHelpers.FormatTime(actual, Units.MILLI));
            

            return pass;
        }

        /// <summary>
        /// Checks that each message in CE_Msg gets an MPP_ACK response, using the first response
        /// overload with its defaults, so any response type is taken and a repeat of a request is
        /// skipped only when all its elements match. The first response of another type gives FAIL
        /// and the first missing response gives INCONCLUSIVE; either one stops the loop. An empty
        /// CE_Msg writes no result, since MPPACK stays false.
        /// </summary>
        public QIMsg Verify_All_CE_Response(List<QIMsg> AllMsg, List<QIMsg> CE_Msg, QITestResult testobj)
        {
            QIMsg res = null;
            bool MPPACK = false;
            for (int i = 0; i < CE_Msg.Count; i++)
            {
                QIMsg res1 = GetQImessageResponse(AllMsg, CE_Msg[i]);
                if (res1 != null)
                {
                    if (res1.msgType == MsgType.MPP_ACK)
                        MPPACK = true;
                    else
                    {
                        testobj.UpdateTestResult(TestResult.FAIL);
                        testobj.UpdateTestDesc(string.Format("PTx initiated {0} response for {1} packet", res1.msgType, CE_Msg[i].msgType),-1);
                        MPPACK = false;
                        break;
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.UpdateTestDesc(string.Format("PTx failed to initiated MPP ACK response for {0} packet", CE_Msg[i].msgType), -1);
                    MPPACK = false;
                    break;
                }
            }
            // PASS is written only when every CE packet was answered with an MPP_ACK and no
            // FAIL or INCONCLUSIVE was recorded in the loop.
            if (MPPACK)
            {
                testobj.UpdateTestResult(TestResult.PASS);
                testobj.UpdateTestDesc("PTx initiated MPP ACK response for all Control error packet",-1);
            }
            return res;
        }

    }


}

/*
 * Runs a negotiation-phase compliance check on a BPP coil. ExecuteTestcase starts the service,
 * triggers section 1 of the negotiation phase, waits for messages, stores the capture as one
 * validation helper and stops the service. ValidateTest then takes the first stored helper and
 * picks the FOD field, expected response and decoded value for the current test case enum. It
 * passes these to Neg_8_3_1, which finds the power-control phase with the most RP8 packets and
 * looks back to the negotiation phase before it. There it checks the responses to the matching FOD
 * packets, then the packets logged up to the second RP8 packet, and adds sub-results to the test's
 * result object.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// The captured messages live in the qIvalidationhelpers list: ExecuteTestcase fills it and
    /// ValidateTest reads only its first entry, so validation depends on execution having run
    /// first.
    /// </summary>
    public class PRX_CPX_NEG_S07_BPX_001 : TCExecutionAbstract
    {
        public PRX_CPX_NEG_S07_BPX_001()
        {
            // Sets the MPP_Helper flag when the object is built, so it is in place before
            // ExecuteTestcase runs.
            MPP_Helper.isMultipleCondition = true;
        }

        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // The service is started and stopped whether or not the test is selected; only a
            // selected test triggers the section and captures messages.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // Starts section 1 of the negotiation phase for the current MPP_Helper sub-test,
                // with a BPP coil.
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 1, MPP_Helper.subTestId, CoilType.BPP);
                // The timeout grows with the number of selected test cases: the five-minute delay
                // times noOfTestCaseSel, so with 3 selected cases it waits up to 15 minutes. The
                // status message passed in has no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps all updated messages in a single helper with no compliance subtest, tagged
                // with the coil type of the result object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, this.testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);

            // Returns false on every path; the outcome is carried by the result object, not by the
            // return value.
            return retval;
        }

        public override bool ValidateTest()
        {
            bool retval = false;
            try
            {
                // An empty list means nothing was captured, for example when the test was not
                // selected. This is reported as FAIL with a hint to check the setup.
                if (qIvalidationhelpers.Count > 0)
                {
                    ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Writes the result object's current result back after the sub-checks have
                    // updated it.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged with the method name and then swallowed, so the result
                // stays as the sub-checks last set it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }

            return retval;
        }
        /// <summary>
        /// Unpacks the tuple for the current test case and hands its three values to Neg_8_3_1. Any
        /// exception is logged at production level, and the method returns false.
        /// </summary>
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool retval = false;
            try
            {
                var requestFielRespond = GetRespectiveRequestField(this.testCase.TestCaseEnum);
                string FODField = requestFielRespond.Item1;
                MsgType ExpectedResponse = requestFielRespond.Item2;
                int FODValue = requestFielRespond.Item3;
                Neg_8_3_1(testobj, QiPktData, FODField, ExpectedResponse, FODValue);
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Production, StaticHelpers.GetCurrentClassMethodName(e));
            }
            return retval;
        }

        /// <summary>
        /// Maps the six s7 cases in two groups. s7_1 to s7_3 use FOD/qf with value 0 and expect
        /// NAK, SK and ACK in turn, and s7_4 to s7_6 use FOD/rf with value 1 and the same three
        /// responses. Any other enum gives an empty field name, response 0 and value -1.
        /// </summary>
        private ValueTuple<string, MsgType, int> GetRespectiveRequestField(ComplianceTestEnum testEnum)
        {
            string FODField = string.Empty;
            MsgType ExpectedResponse = 0;
            int FODValue = -1;
            switch (testEnum)
            {
                case ComplianceTestEnum.PRx_CPx_NEG_s7_1:
                    {
                        FODField = "FOD/qf";
                        ExpectedResponse = MsgType.NAK;
                        FODValue = 0;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s7_2:
                    {
                        FODField = "FOD/qf";
                        ExpectedResponse = MsgType.SK;
                        FODValue = 0;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s7_3:
                    {
                        FODField = "FOD/qf";
                        ExpectedResponse = MsgType.ACK;
                        FODValue = 0;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s7_4:
                    {
                        FODField = "FOD/rf";
                        ExpectedResponse = MsgType.NAK;
                        FODValue = 1;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s7_5:
                    {
                        FODField = "FOD/rf";
                        ExpectedResponse = MsgType.SK;
                        FODValue = 1;
                    }
                    break;
                case ComplianceTestEnum.PRx_CPx_NEG_s7_6:
                    {
                        FODField = "FOD/rf";
                        ExpectedResponse = MsgType.ACK;
                        FODValue = 1;
                    }
                    break;
            }
            return new ValueTuple<string, MsgType, int>(FODField, ExpectedResponse, FODValue);

        }


        private void Neg_8_3_1(QITestResult testobj, QIvalidationhelper QiPktData, string FODField, MsgType ExpectedResponse, int FODValue)
        {
            // Packet types accepted between the FOD packet and the second RP8 packet; proprietary
            // types are accepted separately through CommonHelper.allPropMsgTypes.
            List<MsgType> ExpPktTypes = new List<MsgType>() { MsgType.Charge_Status, MsgType.Control_Error, MsgType.End_Power_Transfer, MsgType._8_bit_Received_Power, MsgType.FOD_Status };

            // Four sub-results cover field presence, responses, packets up to the second RP8, and
            // FOD ordering. Each is added to testobj only on the branches that reach it.
            var T1_6 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {FODField} data packet", (int)eTestClassifier.Validation);
            var T1_7 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Respond with {ExpectedResponse} for all {FODField} data packets", (int)eTestClassifier.Negotiation);
            var T1_8 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Log data packets upto second RP8 data packet", 3);
            var T1_9 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify FOD data packet and following data packet", 4);
            try
            {
                // Picks the power-control phase holding the most RP8 packets; its index is then
                // used to find the negotiation phase just before it.
                var QiPhasePktdata = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Power_Control, MsgType._8_bit_Received_Power);
                if (QiPhasePktdata is null == false)
                {
                    var lst = QiPhasePktdata.qIMsgs.FindAll(x => x.msgType == MsgType._8_bit_Received_Power);
                    // lst holds that phase's RP8 packets in order. The second one, if there is
                    // one, ends the window checked further down.
                    if (lst?.Count>0)
                    {
                        var negQIphase = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotitation, QiPhasePktdata.index);
                        if (negQIphase is null == false)
                        {
                            // Keeps only FOD status packets whose decoded value equals FODValue,
                            // such as value 1 for the FOD/rf cases, so FOD packets of the other
                            // kind are ignored.
                            var Fodfields = negQIphase.qIMsgs.FindAll(x => x.msgType == MsgType.FOD_Status && x.iMsgElements.GetMsgElement(MsgDecodedEnum.DecodedVal).DecodedVal == FODValue);
                            if (Fodfields.Count > 0)
                            {
                                // Each matching FOD packet must get the expected response. The
                                // first wrong or missing response fails T1_7, maps it to the
                                // offending packet, adds it and ends the loop.
                                foreach (var fodpkt in Fodfields)
                                {
                                    var resp = ObjComm.objhelper.GetQImessageResponse(negQIphase.qIMsgs, fodpkt);
                                    if (resp is null == false)
                                    {
                                        if (resp.msgType == ExpectedResponse)
                                            T1_7.UpdateTestResult(TestResult.PASS);
                                        else
                                        {
                                            T1_7.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(T1_7, resp, "TPT responded with " + EnumHelper.GetEnumDescription(resp.msgType) + " for " + FODField + " packet");
                                            testobj.AddTest(T1_7);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        T1_7.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T1_7, fodpkt, "TPT failed to transmit response for " + FODField + " packet");
                                        testobj.AddTest(T1_7);
                                        break;
                                    }
                                    if (T1_7.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T1_7, Fodfields.First().GlobalPktIndex, Fodfields.First().dStartTime, Fodfields.Last().dStopTime, $"TPT responded with {ExpectedResponse} for all received {FODField} packets");
                                        testobj.AddTest(T1_7);
                                    }
                                }
                                // Sets the window end. It defaults to the last message of the
                                // whole capture and is replaced by the second RP8 packet when the
                                // phase has two or more. With RP8 packets at t=5 and t=9, the end
                                // is t=9.
                                var _2ndRPOrLastMsg = QiPktData.allmgs.Last();
                                if (lst.Count > 1)
                                    _2ndRPOrLastMsg = lst[1];
                                // Collects Qi packets from the whole capture that start strictly
                                // after the first matching FOD packet and strictly before the
                                // window end, so neither boundary packet is included.
                                var _2ndRP_or_lastMsgs = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.QI_Packet && x.dStartTime > Fodfields[0].dStartTime && x.dStartTime < _2ndRPOrLastMsg.dStartTime);
                                if (_2ndRP_or_lastMsgs.Count > 0)
                                {
                                    foreach (var msg in _2ndRP_or_lastMsgs)
                                    {
                                        // Each packet in the window must be CE, CHS, EPT, RP8, FOD
                                        // or proprietary. The first one outside that set gives a
                                        // Warning, not a FAIL, and ends the scan.
                                        if (ExpPktTypes.Contains(msg.msgType) || CommonHelper.allPropMsgTypes.Contains(msg.msgType))
                                        {
                                            T1_8.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            T1_8.UpdateTestResult(TestResult.Warning);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(T1_8, msg, "TPT logged " + EnumHelper.GetEnumDescription(msg.msgType) + " packet which is not in set of (CE, CHS, EPT, FOD, PROP, RP8)");
                                            testobj.AddTest(T1_8);
                                            break;
                                        }
                                    }
                                    // T1_8 gets a pass mapping over the whole window only when no
                                    // packet stopped the scan.
                                    if (T1_8.TestResult == TestResult.PASS)
                                    {
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T1_8, _2ndRP_or_lastMsgs.First().GlobalPktIndex, _2ndRP_or_lastMsgs.First().dStartTime, _2ndRP_or_lastMsgs.Last().dStopTime, $"All logged data packet consists of a sequence of zero or more FOD data packets followed by a sequence of one or more data packets are in set of (CE, CHS, EPT, PROP, RP8)");
                                        testobj.AddTest(T1_8);
                                    }

                                    // Takes the FOD packets inside the window so that the packet
                                    // before each one can be checked.
                                    var FODpktsCount = _2ndRP_or_lastMsgs.FindAll(x => x.msgType == MsgType.FOD_Status);
                                    QIMsg previousNonFODPkt = null;
                                    if (FODpktsCount?.Count > 0)
                                    {
                                        foreach (var item in FODpktsCount)
                                        {
                                            // Takes the packet in the window directly before this
                                            // FOD, or null when the FOD is the first one.
                                            var msgbefore = _2ndRP_or_lastMsgs.FindAll(x => x.dStartTime < item.dStartTime && item.dStartTime < _2ndRPOrLastMsg.dStartTime)?.LastOrDefault();
                                            previousNonFODPkt = msgbefore;
                                            if (previousNonFODPkt is null == false)
                                            {
                                                // A FOD packet preceded by a packet of another type
                                                // sets T1_9 to Warning and ends the loop. The
                                                // mapping runs from that FOD packet to the packet
                                                // before it.
                                                if (previousNonFODPkt.msgType != MsgType.FOD_Status)
                                                {
                                                    T1_9.UpdateTestResult(TestResult.Warning);
                                                    ObjComm.objhelper.UpdateTestResultswithMapping(T1_9, item.GlobalPktIndex, item.dStartTime, previousNonFODPkt.dStartTime, $"Logged FOD data packet follows directly after a logged data packet that is an FOD data packet");
                                                    break;
                                                }
                                            }
                                        }
                                        // T1_9 is added whether it passed or warned; on a pass,
                                        // the mapping spans the whole window.
                                        if (T1_9.TestResult == TestResult.PASS)
                                        {

                                            ObjComm.objhelper.UpdateTestResultswithMapping(T1_9, _2ndRP_or_lastMsgs.First().GlobalPktIndex, _2ndRP_or_lastMsgs.First().dStartTime, _2ndRP_or_lastMsgs.Last().dStopTime, $"All logged FOD data packet follows directly after a logged data packet that is not an FOD data packet");
                                        }
                                        testobj.AddTest(T1_9);
                                    }
                                    else
                                    {
                                        // With no FOD packet in the window, T1_9 is mapped to the
                                        // first matching FOD packet and set to PASS, but is not
                                        // added to testobj.
                                        ObjComm.objhelper.UpdateTestResultswithMapping(T1_9, Fodfields[0], "TPT failed to log FOD packet after logging " + FODField + " packet");
                                        T1_9.UpdateTestResult(TestResult.PASS);
                                    }
                                }
                                else
                                {
                                    // An empty window fails T1_8 and skips the FOD ordering check
                                    // entirely. The mapping spans from the first matching FOD
                                    // packet to the window end.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(T1_8, Fodfields[0].GlobalPktIndex, Fodfields[0].dStartTime, _2ndRPOrLastMsg.dStartTime, "TPT failed to log packets between " + FODField + " and 2nd RP8 data packet");
                                    T1_8.UpdateTestResult(TestResult.FAIL);
                                    testobj.AddTest(T1_8);
                                }

                            }
                            else
                            {
                                // When no FOD packet in the negotiation phase has the required
                                // value, T1_6 fails, mapped over the phase's first to last packet.
                                ObjComm.objhelper.UpdateTestResultswithMapping(T1_6, negQIphase.qIMsgs.First().GlobalPktIndex, negQIphase.qIMsgs.First().dStartTime, negQIphase.qIMsgs.Last().dStopTime, "TPT failed to log " + FODField + " packet");
                                T1_6.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(T1_6);
                            }
                        }
                        else
                        {
                            // Reached when no negotiation phase comes before the chosen
                            // power-control phase.
                            T1_6.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                            T1_6.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(T1_6);
                        }
                    }
                    else
                    {
                        // Failures here and below set the overall result and description directly
                        // instead of a sub-result.
                        testobj.UpdateTestDesc("TPT didn't logged RP packet");
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // Reached when no power-control phase with RP8 packets was found in the
                    // capture.
                    testobj.UpdateTestDesc("TPT didn't logged RP8 packet");
                    testobj.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as First or Last on an empty list, are logged and swallowed;
                // sub-results added before the throw stay in testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e));
            }

        }

        /// <summary>
        /// Builds a status message with no elements and no text; ExecuteTestcase passes it to
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessage objStatusMessage = new StatusMessage(statusMessageElements, EnterTextClassIfier.notext);
            return objStatusMessage;
        }
        /// <summary>
        /// These base-class hooks do nothing here, or just return true.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }

        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}

/*
 * Runs one compliance test in which the tester negotiates on the hero coil with a defined list
 * ending in an SRQ/rep request, then loops an EPR packet carrying 0x0c. ExecuteTestcase sets up
 * both, runs detect and remove, waits for the messages from AddStatusMsgs and stores the capture.
 * ValidateSubTest finds the power transfer phase holding an EPR and walks back to the negotiation
 * and calibration phases before it. It then grades up to six sub-results: EPR seen, SRQ/rep, its
 * response, SRQ/en, EPR payload and timing, and T_nextping. Without that phase, it instead
 * searches negotiation phases for an acknowledged SRQ/rep.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using JSONMapperEngine;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_REP_002 : TCExecutionAbstract
    {
        public override Boolean ExecuteTestcase()
        {
            Boolean retval = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> decignatednegotiationslist = new List<byte>();
                // The list starts from the decoded defined-negotiation bytes and gets 0x05 and
                // 0x3e appended. ValidateSubTest later requires the last SRQ/rep to decode with
                // RequestParameters 0x05 and Resend 0x3e, so these bytes and that check must
                // change together.
                decignatednegotiationslist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SET_DEFNEG_SRQEN_REP);
                decignatednegotiationslist.Add(0x05);
                decignatednegotiationslist.Add(0x3e);
                List<QiPacket> Packets = new List<QiPacket>();
                // The payload byte 0x0c is the value the EPR check in ValidateSubTest compares
                // EndofChargeRequest against. It is also the value AddStatusMsgs waits for.
                QiPacket epp_p1 = new QiPacket(5, 0, (byte)0x02, 0, false, false);
                epp_p1.payload = new List<byte> { 0x0c };
                epp_p1.PreambleCount = 0;
                Packets.Add(epp_p1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NONE, Packets);
                // Negotiation runs on the HERO coil, and detection in the next step is prompted
                // on the same coil.
                ObjComm.StartTestCase_V_1_3((int)ComplianceSubtestEnum.SUBTEST_1f, CoilType.COIL_HERO, SectionID.SECTION_11, definedNeg: true , listOfbytes: decignatednegotiationslist);
                ObjComm.Pol_UserInteractions(TestAction.DETECT, CoilType.COIL_HERO);
                ObjComm.Pol_UserInteractions(TestAction.REMOVE, CoilType.COIL_HERO);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The updated messages are stored as the single helper, and ValidateTest reads it
                // back with First().
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SUBTEST_0, CoilType.COIL_HERO));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retval;
        }

        /// <summary>
        /// With no stored capture, the whole test is marked incorrect with a re-run hint. Otherwise
        /// the first capture is graded and the result object's current TestResult is re-applied.
        /// </summary>
        public override Boolean ValidateTest()
        {
            Boolean retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers.First());
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retval;
        }

        public override Boolean ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean retval = false;
            #region Test results
            // Sub-results are numbered 1 to 6. Only those reached by the branches below are added
            // to qITest, so a failure at an early step reports fewer.
            QITestResult _qIEPPRecieveTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT packet", 1);
            QITestResult _qIRepTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/rep packet", 2);
            QITestResult _qIRepResponseTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify response of SRQ/rep packet", 3);
            QITestResult _qISRQenPacketTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/en packet", 4);

            QITestResult _qITESTSRQepresponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/rep packet", 5);
            QITestResult _qINextPingTest = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_nextping", 6);
            #endregion
            // An exception is written to the debug logger with the test id and goes no further;
            // sub-results already added to qITest stay, and later ones are not reported.
            try
            {
                // This looks for a power transfer phase containing an EPR, searching from phase
                // index 0. A null result sends control to the fallback search at the end of the
                // method.
                QIPhaseControl _qIEPPPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.EPR);
                if (_qIEPPPhase != null)
                {
                    _qIEPPRecieveTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                    qITest.AddTest(_qIEPPRecieveTest);

                    QIMsg _qIEPPStartandEndTime = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIEPPPhase, MsgType.Control_Error, 1);
                    // The negotiation phase is searched backward from the EPR phase's index, so it
                    // is the one that led into this power transfer.
                    QIPhaseControl _qINegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, _qIEPPPhase.index);
                    if (_qINegotiationPhase != null)
                    {
                        QIMsg _qIRepMsg = null, _qIRepLastMsg = null, _qISRQ_enmsg = null, responsemsg = null;

                        // The first SRQ_iD whose RequestParameters decodes as 0x02 only gates the
                        // SRQ/rep checks. The packet actually graded is the last SRQ_iD whose
                        // RequestParameters is 5.
                        _qIRepMsg = ObjComm.objhelper.GetExpectedQIMessage(_qINegotiationPhase.qIMsgs, MsgType.SRQ_iD, MsgDecodedEnum.RequestParameters, 0x02);
                        if (_qIRepMsg != null)
                        {
                            _qIRepLastMsg = ObjComm.objhelper.GetExpectedLastQIMessage(_qINegotiationPhase.qIMsgs, MsgType.SRQ_iD, MsgDecodedEnum.RequestParameters, 5);
                            if (_qIRepLastMsg != null)
                            {
                                QIMsgElement _qIReqMsgElement = ObjComm.objhelper.GetQIdecodedElement(_qIRepLastMsg.iMsgElements, MsgDecodedEnum.RequestParameters);
                                QIMsgElement _qIRePingElement = ObjComm.objhelper.GetQIdecodedElement(_qIRepLastMsg.iMsgElements, MsgDecodedEnum.Resend);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(_qIRepTest, _qIRepLastMsg.GlobalPktIndex, _qIRepLastMsg.dStartTime, _qIRepLastMsg.dStartTime);

                                // The sub-result passes only when both elements decode and match
                                // the two bytes appended to the negotiation list. A missing or
                                // different element fails it without a description.
                                if (_qIReqMsgElement != null && _qIReqMsgElement.DecodedVal == 0x05 && _qIRePingElement != null && _qIRePingElement.DecodedVal == 0x3e)
                                {
                                    _qIRepTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                                    _qIRepTest.UpdateTestDesc($"Tester sent SRQ/rep data packet request is " + _qIReqMsgElement.ParamValue.ToString() + " with re-ping value " + _qIRePingElement.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(_qIRepLastMsg.dStartTime, Units.mSec));
                                }
                                else
                                {
                                    _qIRepTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                                }
                                qITest.AddTest(_qIRepTest);


                                // The reply is looked up across the whole capture, not only the
                                // negotiation phase. An SRQ_iD_ACK passes, any other reply type is
                                // marked not tested, and no reply fails.
                                QIMsg _qIRepResponseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, _qIRepLastMsg);
                                if (_qIRepResponseMsg != null)
                                {
                                    if (_qIRepResponseMsg.msgType == MsgType.SRQ_iD_ACK)
                                        _qIRepResponseTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                                    else
                                        _qIRepResponseTest.UpdateTestResult(TestResult.COMPLETE_NOT_TESTED);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(_qIRepResponseTest, _qIRepResponseMsg.GlobalPktIndex, _qIRepResponseMsg.dStartTime, _qIRepResponseMsg.dStartTime);

                                    _qIRepResponseTest.UpdateTestDesc("Response generated for SRQ/rep is " + _qIRepResponseMsg.msgType.ToString());

                                }
                                else
                                {
                                    _qIRepResponseTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                                    _qIRepResponseTest.UpdateTestDesc("No response is observed for SRQ/rep data packet");
                                }
                                qITest.AddTest(_qIRepResponseTest);
                            }
                            else
                            {
                                _qIRepTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                                _qIRepTest.UpdateTestDesc("Tester failed to send SRQ/rep packet.");
                                qITest.AddTest(_qIRepTest);
                            }
                        }
                        else
                        {
                            _qIRepTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            _qIRepTest.UpdateTestDesc("Tester unable to send SRQ/rep packet.");
                            qITest.AddTest(_qIRepTest);
                        }
                        #region SRQ_ENResponse

                        // SRQ/en check 
                        _qISRQ_enmsg = ObjComm.objhelper.GetExpectedQIMessage(_qINegotiationPhase.qIMsgs, MsgType.SRQ_iD, MsgDecodedEnum.Negotiationending, 0x02);
                        if (_qISRQ_enmsg != null)
                        {
                            _qISRQenPacketTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                            _qISRQenPacketTest.UpdateTestDesc("Tester sent SRQ/en data packet , observed at " + StaticHelpers.FormatTime(_qISRQ_enmsg.dStartTime, Units.mSec));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qISRQenPacketTest, _qISRQ_enmsg.GlobalPktIndex, _qISRQ_enmsg.dStartTime, _qISRQ_enmsg.dStartTime);
                        }
                        else
                        {
                            _qISRQenPacketTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            _qISRQenPacketTest.UpdateTestDesc("Tester unable to send SRQ/en packet with end negotiation value as 2.");
                        }
                        qITest.AddTest(_qISRQenPacketTest);
                        #endregion
                        #region EPP/rep response
                        // This takes the first EPR of the power transfer phase; it is graded for
                        // payload and timing. Later, the variable is replaced by the last EPR
                        // found in the calibration-to-En window.
                        QIMsg EPP = ObjComm.objhelper.GetExpectedPacketfromPhase(_qIEPPPhase, MsgType.EPR, 1);
                        if (EPP != null)
                        {
                            QIMsgElement _qiEPP_rep = ObjComm.objhelper.GetQIdecodedElement(EPP.iMsgElements, MsgDecodedEnum.EndofChargeRequest);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qITESTSRQepresponse, EPP.GlobalPktIndex, EPP.dStartTime, EPP.dStartTime);

                            if (_qiEPP_rep != null && _qiEPP_rep.ParamValue == 0x0c)
                            {
                                _qITESTSRQepresponse.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                                _qITESTSRQepresponse.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(EPP.dStartTime, Units.mSec));
                            }
                            else
                            {
                                _qITESTSRQepresponse.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                                _qITESTSRQepresponse.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(EPP.dStartTime, Units.mSec));
                            }

                            // The calibration phase before the EPR phase supplies the first
                            // Control Error, which anchors the 2-to-8 window.
                            QIPhaseControl qIPhaseCal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, _qIEPPPhase.index);
                            var _qIEPPright = qIPhaseCal.qIMsgs.Find(x => x.msgType == MsgType.Control_Error);
                            // Both bounds are exclusive: with that Control Error at 10.0, an EPR
                            // at 16.5 passes, while one at 12.0 or 18.0 fails. This result is
                            // applied to the same sub-result after the payload check above.
                            if (EPP.dStartTime < _qIEPPright.dStartTime + 8 && EPP.dStartTime > _qIEPPright.dStartTime + 2)
                                _qITESTSRQepresponse.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                            else
                                _qITESTSRQepresponse.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            // This is the elapsed time shown in the description; with the numbers
                            // above it is 6.5.
                            double _time = EPP.dStartTime - _qIEPPright.dStartTime;
                            _qITESTSRQepresponse.UpdateTestDesc("Tester sent EPT/rep packet at " + StaticHelpers.FormatTime(EPP.dStartTime, Units.mSec) + " and " + StaticHelpers.FormatTime(_time, Units.mSec) + " after first CE data packet, Limit is [5 ± 3]Sec");

                            // The window ends at the first En after the calibration phase starts.
                            // If there is none, the capture's last message is used, and because
                            // the upper bound below is exclusive, that last message is itself left
                            // out.
                            QIMsg stopMsg = qIvalidationhelper.qIMsgs.Find(x => x.dStartTime > qIPhaseCal.qIMsgs.First().dStartTime && x.msgType == MsgType.En);
                            if (stopMsg == null)
                            {
                                stopMsg = qIvalidationhelper.qIMsgs.Last();
                            }
                            var _qIEPPResponses = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhaseCal.qIMsgs.First().dStartTime && x.dStartTime < stopMsg?.dStartTime);

                            // These are all EPR messages in the window. The last one becomes EPP,
                            // or EPP is null when the list is empty.
                            var cnt = _qIEPPResponses.FindAll(x => x.msgType == MsgType.EPR);
                            if (cnt.Count > 0)
                                EPP = cnt.Last();
                            else
                                EPP = null;
                            // The description and consecutive-timing helpers receive the whole EPR
                            // list, with 5000 and 3000 passed to the timing helper.
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(_qITESTSRQepresponse, cnt);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(_qITESTSRQepresponse, cnt, 5000, 3000);

                            qITest.AddTest(_qITESTSRQepresponse);

                            double limit = 0;
                            //T_nextping check
                            QIMsg _qInext_ping = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, EPP.dStopTime, 0, 0.07, 4, true);
                            if (_qInext_ping != null)
                            {
                                // T_nextping runs from the stop time of the first En after that
                                // EPR to the ping's start.
                                var _qIEPPCeRight = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.En && x.dStartTime > EPP.dStartTime);

                                limit = _qInext_ping.dStartTime - _qIEPPCeRight.dStopTime;
                                // The range is inclusive: an En stopping at 20.0 and a ping at
                                // 32.0 give 12.0, which passes. Values such as 9.8 or 15.0 are
                                // marked not tested rather than failed.
                                if (limit >= 9.9 && limit <= 14.9)
                                    _qINextPingTest.UpdateTestResult(TestResult.COMPLETE_CORRECT);
                                else
                                    _qINextPingTest.UpdateTestResult(TestResult.COMPLETE_NOT_TESTED);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(_qINextPingTest, _qInext_ping.GlobalPktIndex, _qInext_ping.dStartTime, _qInext_ping.dStartTime);
                                _qINextPingTest.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(limit, Units.mSec) + " Limts[9.9 Sec ~ 14.9 Sec]");
                                // The measured value is stored times 1000 with the milli prefix,
                                // so 12.0 becomes 12000. The En start time is stored as text, or
                                // null when no En was found.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Time_next_ping, (_qIEPPCeRight != null) ? _qIEPPCeRight.dStartTime.ToString() : null, limit * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                            }
                            else
                            {
                                _qINextPingTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                                _qINextPingTest.UpdateTestDesc("BSUT could not attach after EPT packet.");
                            }
                            qITest.AddTest(_qINextPingTest);

                        }
                        else
                        {
                            _qITESTSRQepresponse.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            _qITESTSRQepresponse.UpdateTestDesc("Tester unable to send EPT packet..");
                            qITest.AddTest(_qITESTSRQepresponse);
                        }
                        #endregion
                    }
                    else
                    {
                        _qIEPPRecieveTest.UpdateTestDesc("BSUT could not enter into Negotiation phase..");
                        _qIEPPRecieveTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                        qITest.AddTest(_qIEPPRecieveTest);
                    }
                }
                else
                {
                    // This is the fallback when no power transfer phase with an EPR exists. Each
                    // pass looks for a negotiation phase with SRQ_iD from lastsrqindex on, takes
                    // its last SRQ_iD with RequestParameters 5 and the message right after it, and
                    // stops once that reply is in the ACK category. The loop runs at most once per
                    // phase in the capture.
                    int lastsrqindex = 0;
                    QIMsg SRQmsg = null, SRQmsgres = null;
                    for (int i = 0; i < qIvalidationhelper.QIPhaseControl.Count; i++)
                    {
                        _qIEPPPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, lastsrqindex, 0, MsgType.SRQ_iD);
                        if (_qIEPPPhase != null)
                        {
                            SRQmsg = ObjComm.objhelper.GetExpectedLastQIMessage(_qIEPPPhase.qIMsgs, MsgType.SRQ_iD, MsgDecodedEnum.RequestParameters, 5);
                            if (SRQmsg != null)
                            {
                                SRQmsgres = ObjComm.objhelper.GetImmediateQImsg(_qIEPPPhase.qIMsgs, SRQmsg);
                                if (SRQmsgres?.msgCategory == MsgCategory.ACK)
                                {
                                    break;
                                }
                                // The start index moves to this phase for the next pass. SRQmsg
                                // and SRQmsgres keep the values from the last phase examined.
                                lastsrqindex = _qIEPPPhase.index;
                            }
                            else
                            {
                                lastsrqindex = _qIEPPPhase.index;
                            }
                        }
                    }
                    // A reply of any type other than SRQ_iD_ACK is reported as not tested, naming
                    // that type. An SRQ_iD_ACK reply with no EPR phase after it fails, and finding
                    // no SRQ/rep or no reply also fails.
                    if (SRQmsg != null && SRQmsgres != null)
                    {
                        if (SRQmsgres.msgType != MsgType.SRQ_iD_ACK)
                        {
                            _qIEPPRecieveTest.UpdateTestDesc($"Transmitter sent {SRQmsgres.msgType} response for SRQ/rep data packet.");
                            _qIEPPRecieveTest.UpdateTestResult(TestResult.COMPLETE_NOT_TESTED);
                            qITest.AddTest(_qIEPPRecieveTest);
                        }
                        else
                        {
                            _qIEPPRecieveTest.UpdateTestDesc("Tester unable to send EPT/rep data packet with SRQ/Rep - ACK response.");
                            _qIEPPRecieveTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                            qITest.AddTest(_qIEPPRecieveTest);
                        }
                    }
                    else
                    {
                        _qIEPPRecieveTest.UpdateTestDesc("Tester unable to send EPT/rep data packet..");
                        _qIEPPRecieveTest.UpdateTestResult(TestResult.COMPLETE_INCORRECT);
                        qITest.AddTest(_qIEPPRecieveTest);
                    }

                }

            }
            catch (Exception ex) { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex); }

            return retval;
        }

        /// <summary>
        /// There are three wait entries, in order: the Control Error that shows communication,
        /// SRQ_iD with RequestParameters 0x05, and EPR with EndofChargeRequest 0x0c. The last two
        /// match the bytes ExecuteTestcase sets up for negotiation and for the looped packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.SignalStrength);
            element.strReceivedExpData = $"Tester establishes Communication with BSUT.";
            element.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(element);

            StatusMessageElement _tester_srqrep = new StatusMessageElement(MsgType.SRQ_iD, false, 2, MsgDecodedEnum.RequestParameters, 0x05);
            _tester_srqrep.strReceivedExpData = $"Tester sent SRQ/rep data packet.";
            _tester_srqrep.strNotreceivedExpData = $"Tester yet to send SRQ/rep data packet, please adjust the coil!";
            list.Add(_tester_srqrep);

            StatusMessageElement _tester_EPT_rep = new StatusMessageElement(MsgType.EPR, false, 3, MsgDecodedEnum.EndofChargeRequest, 0x0c);
            _tester_EPT_rep.strReceivedExpData = $"Tester sent EPT/rep data packet.";
            _tester_EPT_rep.strNotreceivedExpData = $"Tester yet to send EPT/rep data packet, please adjust the coil!";
            list.Add(_tester_EPT_rep);

            StatusMessage _statusDisp = new StatusMessage(list, list.Count);
            return _statusDisp;
        }
    }
}

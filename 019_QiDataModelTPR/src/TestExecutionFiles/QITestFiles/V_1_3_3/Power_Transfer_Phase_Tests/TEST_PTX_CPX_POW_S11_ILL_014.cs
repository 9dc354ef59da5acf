/*
 * Runs one Qi compliance case in which the tester loops an Auxiliary_Data_Transport_1_Odd packet
 * with a random payload, then grades how the base station under test reacts. ExecuteTestcase arms
 * the packet loop, starts the case, performs the two authentication interactions, waits for
 * traffic and stores the captured messages in qIvalidationhelpers. ValidateTest then passes the
 * first stored helper to ValidateSubTest. ValidateSubTest finds the negotiation phase and checks
 * three things: the first Control_Error, the timing of the looped packets, and how power is ended.
 * Findings go onto the case result as up to three numbered sub-results. AddStatusMsgs supplies the
 * live prompts shown while waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_014 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns the local result, which is never changed from false here; the outcome travels
        /// through qIvalidationhelpers to ValidateTest. Stop_Service runs whether or not the case
        /// is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var result = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<QiPacket> LoopindefinitelyPackets = new List<QiPacket>();
                QiPacket ADTpacket = new QiPacket(5.0, 0, (byte)MsgType.Auxiliary_Data_Transport_1_Odd, 0);

                // The payload is seeded from the helper's bytes for this message type, and random
                // payload is then enabled on the same packet.
                ADTpacket.payload = new List<byte>();
                ADTpacket.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.Auxiliary_Data_Transport_1_Odd));

                ADTpacket.PreambleCount = 0;

                ADTpacket.enableRandomPayload = true;

                // The loop list holds this single packet.
                LoopindefinitelyPackets.Add(ADTpacket);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The loop is registered before StartTestCase_V_1_3, so it is already in place
                // when the case starts.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.EnableAll, LoopindefinitelyPackets);

                ObjComm.StartTestCase_V_1_3(5, CoilType.Main, SectionID.QI_Test_v_1_4);

                // The failing authentication interaction comes before the passing one, and both
                // happen before the wait, so the capture below covers the whole sequence.
                ObjComm.Pol_UserInteractions(TestAction.AUTH_FAIL);

                ObjComm.Pol_UserInteractions(TestAction.AUTH_PASS);

                // Waits for the messages described by AddStatusMsgs, bounded by the three-minute
                // delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is added per run, and ValidateTest reads only index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiAllTestCodes, CoilType.Main));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// When nothing was captured, the case becomes ConfigErr with a setup hint and false is
        /// returned.
        /// </summary>
        public override bool ValidateTest()
        {
            var result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's current TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ConfigErr);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            var result = false;
            try
            {
                // Sub-results are numbered 1 to 3, and on every path each one is added to qITest
                // at most once.
                QITestResult nresult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult Result1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1o packet", 2);
                QITestResult Result2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                double ADT_ACK_Interval = 0.0;

                // All packet searches below are made inside this negotiation phase. If it is
                // missing, only sub-result 1 is recorded, as ConfigErr.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 20, MsgType.COM);

                if (qIPhaseControl != null)
                {
                    QIMsg QImsgCE = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Control_Error, 1);

                    if (QImsgCE != null)
                    {
                        // The same start time is passed as both timing marks, because a single
                        // packet is referenced.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(nresult, QImsgCE.GlobalPktIndex, QImsgCE.dStartTime, QImsgCE.dStartTime);
                        nresult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(nresult);

                        //Verify ADT/1o packet
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Auxiliary_Data_Transport_1_Odd, 1);

                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Result1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // Both bounds are exclusive. With a Control_Error start of 10.0, a
                            // packet at 14.5 passes because 12.0 < 14.5 < 18.0. A packet at
                            // exactly 12.0 or 18.0 fails.
                            if (Illegal_pkt.dStartTime < QImsgCE.dStartTime + 8.0 && Illegal_pkt.dStartTime > QImsgCE.dStartTime + 2.0)
                                Result1.UpdateTestResult(TestResult.PASS);
                            else
                                Result1.UpdateTestResult(TestResult.FAIL);

                            Result1.UpdateTestDesc($"Tester sent ADT/1o packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime)} Limits[ {StaticHelpers.FormatTime(QImsgCE.dStartTime + 2.0)}~{StaticHelpers.FormatTime(QImsgCE.dStartTime + 8.0)} ]");

                            // Illegal_pkt is switched from the first matching packet to the last
                            // one of this type in the phase. The detach and voltage searches and
                            // the T-terminate helpers below measure from that last packet.
                            var Illegalpackets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_1_Odd);

                            if (Illegalpackets.Count > 0)
                                Illegal_pkt = Illegalpackets.Last();
                            else
                                Illegal_pkt = null;

                            Result1.UpdateTestDesc($"Tester sent {Illegalpackets.Count.ToString()} consecutive ADT/1o packets.");

                            // Checks spacing across the whole list with the limits 5000.0 and
                            // 3000.0, after the single-packet window verdict above has been set on
                            // Result1.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Result1, Illegalpackets, 5000.0, 3000.0);

                            qITest.AddTest(Result1);

                            //Find Detach Message and FWVoltage assertion
                            QIMsg detachMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COMStopMsg && x.dStartTime > Illegal_pkt.dStartTime);

                            AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BRCHGvoltage && x.dStartTime > Illegal_pkt.dStartTime);

                            // Only a COMStopMsg or BRCHGvoltage assertion later than the last
                            // looped packet is considered. When such an assertion exists,
                            // T-terminate is taken from coil voltage; otherwise it is taken from
                            // the detach message.
                            if (detachMsg != null)
                            {
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Result2, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(Result2, detachMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }

                                // Uses the BPP_BCH_Selection message that GetPrevQImessage returns
                                // for the position of detachMsg as the start of the detach
                                // interval.
                                var PreviousSignal = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BPP_BCH_Selection, MsgCategory.BPPttribute, 0, detachMsg.iMsgInd);

                                // This is nullable subtraction: with no such message the
                                // difference is null, the comparison below is false, and Result2
                                // keeps the verdict set by the T-terminate helper.
                                double? BSUTDectachtime = detachMsg.dStartTime - PreviousSignal?.dStartTime;

                                // Example: a selection at 100.0 and a detach at 175.0 give 75.0,
                                // which is over 60, so Result2 becomes FAIL whatever the helper
                                // set.
                                if (BSUTDectachtime > 60)
                                {
                                    Result2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Result2.UpdateTestResult(TestResult.FAIL);
                                    if (PreviousSignal != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Result2, detachMsg.GlobalPktIndex, detachMsg.dStartTime, PreviousSignal.dStartTime);
                                }
                                qITest.AddTest(Result2);
                            }
                            else
                            {
                                // Without a COMStopMsg after the last packet, power was never seen
                                // to stop, so T-terminate fails directly.
                                Result2.UpdateTestDesc("BSUT didn't removed power signal");
                                Result2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Result2);
                            }
                        }
                        else
                        {
                            // Fallback when no looped packet is found in the phase: the phase's
                            // final message becomes the reference, and the check moves to the ACK
                            // phase that follows this negotiation phase.
                            QIMsg PPMessages = qIPhaseControl.qIMsgs.Last(); // Usually Illegal packets will BE at end of PT.

                            QIPhaseControl ack_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ACK_PHASE, qIPhaseControl.index, 1, MsgType.COM);

                            if (ack_phase != null)
                            {
                                //Message received from BSUT after illegal Packet
                                QIMsg expectedmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(ack_phase, MsgType.COMStopMsg, 1);
                                // Termination is graded from that final message to the ACK phase's
                                // COMStopMsg, using the ADT/1o message length from EnumHelper.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Result2, PPMessages, expectedmsg, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_1_Odd));
                            }
                            else
                            {
                                Result2.UpdateTestDesc("BSUT didn't removed power signal");
                                Result2.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Result2);
                        }
                    }
                    else
                    {
                        // Reached when the phase has no Control_Error. The setup problem is
                        // reported under sub-result 2 as ConfigErr.
                        Result1.UpdateTestDesc("BSUT could not enter into Negotiation after Power Transfer phase,Verify the setup and re run");
                        Result1.UpdateTestResult(TestResult.ConfigErr);
                        qITest.AddTest(Result1);
                    }
                }
                else
                {
                    // No negotiation phase was found, so the case stops at sub-result 1 with
                    // ConfigErr.
                    nresult.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                    nresult.UpdateTestResult(TestResult.ConfigErr);
                    qITest.AddTest(nresult);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Sub-results already added stay on
                // qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        #region StatusMessages
        /// <summary>
        /// Builds two prompts in order: Control_Error first, then ADT/1o. Each carries one text for
        /// when the message is received and one for when it has not been seen yet. The 2 passed to
        /// StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // status message to display on the free range adjust
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement stsMsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NC, null);
            stsMsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(stsMsg1);

            StatusMessageElement stsMsg2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_1_Odd, false, 2, MsgDecodedEnum.NC, null);
            stsMsg2.strReceivedExpData = "Tester sent ADT/1o data packet.";
            stsMsg2.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            StatusMsgs.Add(stsMsg2);

            return new StatusMessage(StatusMsgs, 2);
        }
        #endregion
    }
}

/*
 * Runs one Qi compliance case in which the tester loops an Auxiliary_Data_Control packet with a
 * fixed two-byte payload, then grades the base station under test's reaction. ExecuteTestcase arms
 * the loop, starts the case, performs a failing and then a passing authentication interaction,
 * waits for traffic and stores the capture as one validation helper. ValidateTest passes that
 * helper to ValidateSubTest. ValidateSubTest checks the first Control_Error of the negotiation
 * phase, the window and spacing of the looped packets, and how power is ended. Results become up
 * to three numbered sub-results, and AddStatusMsgs supplies the prompts shown while waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_015 : TCExecutionAbstract
    {
        /// <summary>
        /// The returned value is the untouched local false; the captured data reaches ValidateTest
        /// through qIvalidationhelpers. Stop_Service runs even when the case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            var result = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<QiPacket> LoopindefinitelyPackets = new List<QiPacket>();
                QiPacket aDCPackt = new QiPacket(5.0, 0, (byte)MsgType.Auxiliary_Data_Control, 0);

                // Random payload is not enabled on this packet, so every looped packet carries
                // these same two bytes.
                aDCPackt.payload = new List<byte>() { 0x10, 0x10 };

                aDCPackt.PreambleCount = 0;


                LoopindefinitelyPackets.Add(aDCPackt);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The one-packet loop is registered before StartTestCase_V_1_3, so it is in place
                // when the case starts.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.EnableAll, LoopindefinitelyPackets);

                ObjComm.StartTestCase_V_1_3(5, CoilType.Main, SectionID.QI_Test_v_1_4);

                // Failing authentication comes first and passing second, both before the wait, so
                // the capture includes the whole sequence.
                ObjComm.Pol_UserInteractions(TestAction.AUTH_FAIL);

                ObjComm.Pol_UserInteractions(TestAction.AUTH_PASS);

                // Waits for the messages described by AddStatusMsgs, bounded by the three-minute
                // delay parameter.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper is added per run, and ValidateTest reads only index 0.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.QiAllTestCodes, CoilType.Main));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        /// <summary>
        /// With no helper captured, the case becomes ConfigErr with a setup hint and false is
        /// returned.
        /// </summary>
        public override bool ValidateTest()
        {
            var result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back to UpdateTestResult once
                // ValidateSubTest has added the sub-results.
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
                // Sub-results are numbered 1 to 3, and on any path each is added to qITest at most
                // once.
                QITestResult nresult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult Result1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC packet", 2);
                QITestResult Result2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                double ADT_ACK_Interval = 0.0;

                // All packet searches below are limited to this negotiation phase. Without it,
                // only sub-result 1 is recorded, as ConfigErr.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 20, MsgType.COM);

                if (qIPhaseControl != null)
                {
                    QIMsg QImsgCE = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Control_Error, 1);

                    if (QImsgCE != null)
                    {
                        // The Control_Error start time is passed as both timing marks, since only
                        // one packet is referenced.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(nresult, QImsgCE.GlobalPktIndex, QImsgCE.dStartTime, QImsgCE.dStartTime);
                        nresult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(nresult);

                        //Verify ADC packet
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Auxiliary_Data_Control, 1);

                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Result1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // The window is open at both ends. With a Control_Error at 20.0, an
                            // ADC packet at 23.0 passes because 22.0 < 23.0 < 28.0. One at 28.0
                            // fails.
                            if (Illegal_pkt.dStartTime < QImsgCE.dStartTime + 8.0 && Illegal_pkt.dStartTime > QImsgCE.dStartTime + 2.0)
                                Result1.UpdateTestResult(TestResult.PASS);
                            else
                                Result1.UpdateTestResult(TestResult.FAIL);

                            Result1.UpdateTestDesc($"Tester sent ADC packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime)} Limits[ {StaticHelpers.FormatTime(QImsgCE.dStartTime + 2.0)}~{StaticHelpers.FormatTime(QImsgCE.dStartTime + 8.0)} ]");

                            // Illegal_pkt is replaced by the last ADC packet in the phase. The
                            // detach and voltage searches and the T-terminate helpers below count
                            // from it.
                            var Illegalpackets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Control);

                            if (Illegalpackets.Count > 0)
                                Illegal_pkt = Illegalpackets.Last();
                            else
                                Illegal_pkt = null;

                            Result1.UpdateTestDesc($"Tester sent {Illegalpackets.Count.ToString()} consecutive ADC packets.");
                            // Checks spacing across all ADC packets found, with the limits 5000.0
                            // and 3000.0, after the window verdict has been set on Result1.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Result1, Illegalpackets, 5000.0, 3000.0);

                            qITest.AddTest(Result1);

                            //Find Detach Message and FWVoltage assertion
                            QIMsg detachMsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.COMStopMsg && x.dStartTime > Illegal_pkt.dStartTime);

                            AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BRCHGvoltage && x.dStartTime > Illegal_pkt.dStartTime);

                            // Only a COMStopMsg or BRCHGvoltage assertion later than the last ADC
                            // packet counts. T-terminate comes from coil voltage when such an
                            // assertion exists, and otherwise from the detach message.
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

                                // The BPP_BCH_Selection message that GetPrevQImessage returns for
                                // detachMsg's position marks the start of the detach interval.
                                var PreviousSignal = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BPP_BCH_Selection, MsgCategory.BPPttribute, 0, detachMsg.iMsgInd);

                                // If no selection message is found, the nullable difference is
                                // null, the test below is false, and the T-terminate helper's
                                // verdict stands.
                                double? BSUTDectachtime = detachMsg.dStartTime - PreviousSignal?.dStartTime;

                                // Example: a selection at 40.0 and a detach at 130.0 give 90.0,
                                // which is over 60, so Result2 is forced to FAIL regardless of the
                                // helper.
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
                                // No COMStopMsg after the last ADC packet means power was never
                                // seen to stop, so T-terminate fails directly.
                                Result2.UpdateTestDesc("BSUT didn't removed power signal");
                                Result2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Result2);
                            }
                        }
                        else
                        {
                            // Fallback when no ADC packet is found in the phase: the phase's final
                            // message is the reference, and the termination check uses the ACK
                            // phase after this negotiation phase.
                            QIMsg PPMessages = qIPhaseControl.qIMsgs.Last(); // Usually Illegal packets will BE at end of PT.

                            QIPhaseControl ack_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ACK_PHASE, qIPhaseControl.index, 1, MsgType.COM);

                            if (ack_phase != null)
                            {
                                //Message received from BSUT after illegal Packet
                                QIMsg expectedmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(ack_phase, MsgType.COMStopMsg, 1);
                                // Graded from that final message to the ACK phase's COMStopMsg,
                                // using the ADC message length from EnumHelper.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Result2, PPMessages, expectedmsg, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Control));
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
                        // The negotiation phase holds no Control_Error, so sub-result 1 is
                        // reported as ConfigErr.
                        nresult.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        nresult.UpdateTestResult(TestResult.ConfigErr);
                        qITest.AddTest(nresult);
                    }
                }
                else
                {
                    // No negotiation phase was found, so sub-result 1 carries the ConfigErr and no
                    // further checks run.
                    nresult.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADC packet,Verify the setup and re run");
                    nresult.UpdateTestResult(TestResult.ConfigErr);
                    qITest.AddTest(nresult);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id. Sub-results added before the failure
                // remain on qITest, and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return result;
        }

        #region StatusMessages
        /// <summary>
        /// Builds two prompts in order: Control_Error first, then ADC. Each has a received text and
        /// a not-yet-received text. The 2 passed to StatusMessage equals the list size.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // status message to display on the free range adjust
            List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();

            StatusMessageElement stsMsg1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NC, null);
            stsMsg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            stsMsg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgs.Add(stsMsg1);

            StatusMessageElement stsMsg7 = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2, MsgDecodedEnum.NC, null);
            stsMsg7.strReceivedExpData = "Tester sent ADC/auth data packet.";
            stsMsg7.strNotreceivedExpData = "Tester yet to send ADC/auth data packet, please adjust the coil!";
            StatusMsgs.Add(stsMsg7);

            return new StatusMessage(StatusMsgs, 2);
        }
        #endregion
    }
}

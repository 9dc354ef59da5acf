/*
 * Runs one compliance case in which the tester loops an ADT data packet with a randomized payload
 * and then judges the base station's response. ExecuteTestcase arms the loop, drives the capture
 * and stores one QIvalidationhelper. ValidateTest hands that helper to ValidateSubTest, which adds
 * up to three child results: the Signal packet in a negotiation phase, the timing and count of the
 * ADT packets, and T-terminate. Here T-terminate takes its ping from the power-transfer phase
 * found after the negotiation phase, not from the full message list. Validation needs a stored
 * helper, so ExecuteTestcase must run first.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_013 : TCExecutionAbstract
    {
        /// <summary>
        /// The method never changes its false result. Success or failure is decided later from the
        /// stored helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // Stop_Service at the end runs whether or not the case is selected, pairing with this
            // start.
            ObjComm.Start_Service(testCase.TestId, null, default, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> SendingPackets = new List<QiPacket>();

                // BC2 (Required to enter into ADT/1e data packet)
                QiPacket cPacket = new QiPacket(5, 0x00, (byte)MsgType.ADT, 0x00, false, false);
                cPacket.payload = new List<byte>();

                // The payload bytes come from UpdatePayload for the ADT message type rather than
                // from a fixed byte. enableRandomPayload is then set on the same packet.
                cPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.ADT));

                cPacket.PreambleCount = 0;
                cPacket.enableRandomPayload = true;
                SendingPackets.Add(cPacket);

                //Send ADT/1e packet continuously.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The ADT loop is armed before StartTestCase_V_1_3, so it is in place when the
                // session begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_9, SendingPackets);

                ObjComm.StartTestCase_V_1_3(5);
                ObjComm.Pol_UserInteractions(TestAction.WaitforApiAction, CoilType.AC1Coil);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.AC1Coil);
                // Waits for messages using the Signal and ADT prompts from AddStatusMsgs. The wait
                // is bounded by the timing parameter named for three minutes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest uses only the first stored helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.AC1Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }


        public override bool ValidateTest()
        {

            //Start Test
            bool bRetVal = false;

            // No stored helper means no capture took place, and the case fails with a setup
            // message.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result the object holds once the child results are in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.F);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRetVal;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            //Start Test
            bool bRetVal = false;
            // An exception is written to the debug logger with the test id. The method still
            // returns false, and earlier child results remain on qITest.
            try
            {
                QITestResult CE3_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult Illegal_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/1e packet", 2);
                QITestResult Tterminate_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);


                // Without this negotiation-phase block nothing else is checked, and only the first
                // child result is added, as a failure.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.NegioationPhase, 0, 20);
                if (qIPhaseControl != null)
                {
                    QIMsg Control_Error = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Signal, 1);
                    if (Control_Error != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE3_test, Control_Error.GlobalPktIndex, Control_Error.dStartTime, Control_Error.dStartTime);
                        CE3_test.UpdateTestResult(TestResult.P);
                        qITest.AddTest(CE3_test);
                        // The first ADT packet is timed against the Signal packet. If it is
                        // missing, control goes to the fallback that measures termination from the
                        // phase's last message.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ADT, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The window is open at both ends. With the Signal at 50, an ADT start
                            // of 52.5 passes, while a start of exactly 52 or 58 gives FAIL.
                            if (Illegal_pkt.dStartTime < Control_Error.dStartTime + 8 && Illegal_pkt.dStartTime > Control_Error.dStartTime + 2)
                                Illegal_test.UpdateTestResult(TestResult.P);
                            else Illegal_test.UpdateTestResult(TestResult.FAIL);
                            Illegal_test.UpdateTestDesc("Tester sent ADT/1e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO) + " Limits[ " + StaticHelpers.FormatTime(Control_Error.dStartTime + 2, Units.MICRO) + "~" + StaticHelpers.FormatTime(Control_Error.dStartTime + 8, Units.MICRO) + " ]");

                            // Illegal_pkt is reassigned to the last ADT packet, which is the
                            // reference for every T-terminate lookup below.
                            List<QIMsg> illeal_Packets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.ADT);
                            if (illeal_Packets.Count > 0)
                                Illegal_pkt = illeal_Packets.Last();
                            else
                                Illegal_pkt = null;

                            Illegal_test.UpdateTestDesc("Tester sent " + illeal_Packets.Count + " consecutive ADT/1e packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Illegal_test, illeal_Packets);
                            qITest.AddTest(Illegal_test);


                            #region Verify T-terminate
                            // T-terminate needs a power-transfer phase after this negotiation
                            // phase. If there is none, the result fails as power not removed.
                            QIPhaseControl qIpTOControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index, 1);
                            if (qIpTOControl != null)
                            {
                                QIMsg pingpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIpTOControl, MsgType.Ping, 1);
                                // The RefPwrCnfg assertion is searched for from after the last ADT
                                // packet. When one is found, T-terminate comes from coil voltage;
                                // otherwise it comes from the phase's ping.
                                AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.RefPwrCnfg && x.dStartTime > Illegal_pkt.dStartTime);
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate_test, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(Tterminate_test, pingpkt, Illegal_pkt, testCase.m_MeasurementObj);
                                }

                                //Test t_Termiate should less than 60sec here from ping pkt.
                                QIMsg ccMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.ReceivedPkt, 0, pingpkt.iMsgInd);
                                // A null ccMsg makes the lifted comparison false, which leaves the
                                // helper's T-terminate verdict in place. A ping at 200 with
                                // Charge_Status at 120 gives a gap of 80, above 60, and fails the
                                // result.
                                if (pingpkt.dStartTime - ccMsg?.dStartTime > 60)
                                {
                                    Tterminate_test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Tterminate_test.UpdateTestResult(TestResult.F);
                                    if (ccMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate_test, pingpkt.GlobalPktIndex, pingpkt.dStartTime, ccMsg.dStartTime);
                                }
                                qITest.AddTest(Tterminate_test);
                            }
                            else
                            {
                                Tterminate_test.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate_test.UpdateTestResult(TestResult.F);
                                qITest.AddTest(Tterminate_test);
                            }

                            #endregion
                        }
                        else
                        {
                            // With no ADT packet found, the last message of the negotiation phase
                            // becomes the reference. The termination check is given the ADT
                            // message length from EnumHelper.
                            Control_Error = qIPhaseControl.qIMsgs.Last();
                            QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index, 1);
                            if (phaseControl != null)
                            {
                                QIMsg rpcpursPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.Ping, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Tterminate_test, Control_Error, rpcpursPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT));
                            }
                            else
                            {
                                Tterminate_test.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate_test.UpdateTestResult(TestResult.F);
                            }
                            // The T-terminate result is recorded whichever way the phase check
                            // goes.
                            qITest.AddTest(Tterminate_test);
                        }

                    }
                    else
                    {
                        CE3_test.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE3_test.UpdateTestResult(TestResult.F);
                        qITest.AddTest(CE3_test);
                    }

                }
                else
                {
                    CE3_test.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/1e,Verify the setup and re run");
                    CE3_test.UpdateTestResult(TestResult.F);
                    qITest.AddTest(CE3_test);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DSB, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the two progress prompts for the capture wait, one for the Signal packet and one
        /// for the ADT packet, each with received and not-yet-received text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageList = new List<StatusMessageElement>();
            StatusMessageElement d1 = new StatusMessageElement(MsgType.Signal, false, 1, MsgDecodedEnum.NotApplicable)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            statusMessageList.Add(d1);
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.ADT, false, 2, MsgDecodedEnum.NotApplicable)
            {
                strReceivedExpData = "Tester sent ADT/1e data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/1e data packet, please adjust the coil!"
            };
            statusMessageList.Add(statusMessageElement1);
            StatusMessage statusMessage = new StatusMessage(statusMessageList, 2);
            return statusMessage;
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Always returns false, with no checks made.
            return false;
        }
    }
}

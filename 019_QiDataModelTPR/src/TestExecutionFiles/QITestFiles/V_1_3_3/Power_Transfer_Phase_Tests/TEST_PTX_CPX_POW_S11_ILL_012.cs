/*
 * Runs one compliance case in which the tester keeps sending a DSR data packet and then judges how
 * the base station under test reacts. ExecuteTestcase arms a looping DSR packet, drives the
 * capture and stores one QIvalidationhelper holding the collected messages. ValidateTest passes
 * that helper to ValidateSubTest, which adds up to three child results to the case's result
 * object: the Signal packet found in a negotiation phase, the timing and count of the DSR packets,
 * and the T-terminate measurement. ExecuteTestcase must run first, because without a stored helper
 * validation reports a failure with a setup message.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_012 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns the initial false on every path. The outcome is carried by the helper added to
        /// qIvalidationhelpers, which validation reads later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            // The service is started before the selection check and stopped after it, so an
            // unselected case still opens and closes the service but stores no captured data.
            ObjComm.Start_Service(testCase.TestId, null, default, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> SendingPackets = new List<QiPacket>();

                // BC2 (Required to enter into DSR data packet)
                QiPacket cPacket = new QiPacket(5, 0x00, (byte)MsgType.Data_Stream_Response, 0x00, false, false);
                // A single 0xFF byte is the whole payload of the looped DSR packet.
                cPacket.payload = new List<byte>() { 0xFF };
                cPacket.PreambleCount = 0;

                SendingPackets.Add(cPacket);

                //Send DSR packet continuously.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The loop is armed before StartTestCase_V_1_3, so the DSR packet list is in place
                // when the session begins.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_9, SendingPackets);

                ObjComm.StartTestCase_V_1_3(5);
                ObjComm.Pol_UserInteractions(TestAction.WaitforApiAction, CoilType.AC1Coil);
                ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.AC1Coil);
                // Blocks while messages are collected, using the Signal and DSR prompts from
                // AddStatusMsgs to report progress. The wait is bounded by the timing parameter
                // named for three minutes.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one helper is stored per run, and ValidateTest reads just the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPX, CoilType.AC1Coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bRetVal;
        }


        public override bool ValidateTest()
        {

            //Start Test
            bool bRetVal = false;

            // An empty list means ExecuteTestcase stored nothing, for example when the case was
            // not selected, so the case fails with a prompt to check the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                bRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the object already holds, after ValidateSubTest has
                // added its child results.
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
            // Any exception inside is logged and the method still returns false. Child results
            // added before the exception stay on qITest.
            try
            {
                QITestResult CE2_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult Illegal_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify DSR packet", 2);
                QITestResult Tterminate_test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);


                // Every later lookup depends on this negotiation-phase block. If none is found,
                // only the first child result is recorded, as a failure.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.NegioationPhase, 0, 20);
                if (qIPhaseControl != null)
                {
                    QIMsg Control_Error = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Signal, 1);
                    if (Control_Error != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE2_test, Control_Error.GlobalPktIndex, Control_Error.dStartTime, Control_Error.dStartTime);
                        CE2_test.UpdateTestResult(TestResult.P);
                        qITest.AddTest(CE2_test);
                        // When no DSR packet is found in the phase, the else branch below measures
                        // termination from the phase's last message instead.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.Data_Stream_Response, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_test, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Both bounds are strict offsets from the Signal packet's start. With
                            // the Signal at 100, a DSR starting at 105 passes, while one starting
                            // at exactly 102 or 108 is recorded as FAIL.
                            if (Illegal_pkt.dStartTime < Control_Error.dStartTime + 8 && Illegal_pkt.dStartTime > Control_Error.dStartTime + 2)
                                Illegal_test.UpdateTestResult(TestResult.P);
                            else Illegal_test.UpdateTestResult(TestResult.FAIL);
                            Illegal_test.UpdateTestDesc("Tester sent DSR packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MICRO) + " Limits[ " + StaticHelpers.FormatTime(Control_Error.dStartTime + 2, Units.MICRO) + "~" + StaticHelpers.FormatTime(Control_Error.dStartTime + 8, Units.MICRO) + " ]");

                            // From here on Illegal_pkt is the last DSR packet of the phase, so the
                            // T-terminate lookups below measure from the end of the DSR stream
                            // rather than from its first packet.
                            List<QIMsg> illeal_Packets = qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Data_Stream_Response);
                            if (illeal_Packets.Count > 0)
                                Illegal_pkt = illeal_Packets.Last();
                            else
                                Illegal_pkt = null;

                            Illegal_test.UpdateTestDesc("Tester sent " + illeal_Packets.Count + " consecutive DSR packets.");
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Illegal_test, illeal_Packets);
                            qITest.AddTest(Illegal_test);


                            #region Verify T-terminate
                            // Both searches take the first matching entry that starts after the
                            // last DSR packet. When a RefPwrCnfg assertion is present, T-terminate
                            // comes from coil voltage; otherwise the ping is used.
                            QIMsg pingpkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Ping && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.RefPwrCnfg && x.dStartTime > Illegal_pkt.dStartTime);
                            if (pingpkt != null)
                            {
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate_test, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else ObjComm.objhelper.GetT_terminate(Tterminate_test, pingpkt, Illegal_pkt, testCase.m_MeasurementObj);

                                //Test t_Termiate should less than 60sec here from ping pkt.
                                QIMsg ccMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.ReceivedPkt, 0, pingpkt.iMsgInd);
                                // If no Charge_Status message precedes the ping, ccMsg is null,
                                // the lifted comparison is false, and the result from the
                                // T-terminate helper stands. With a ping at 130 and Charge_Status
                                // at 60, the gap of 70 exceeds 60 and the case fails.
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
                                // A missing ping after the DSR stream is reported as power never
                                // being removed.
                                Tterminate_test.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate_test.UpdateTestResult(TestResult.F);
                                qITest.AddTest(Tterminate_test);
                            }

                            #endregion
                        }
                        else
                        {
                            // The last message of the negotiation phase stands in as the reference
                            // point. The termination helper receives the DSR message length from
                            // EnumHelper.
                            Control_Error = qIPhaseControl.qIMsgs.Last();
                            QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qIPhaseControl.index, 1);
                            if (phaseControl != null)
                            {
                                QIMsg rpcpursPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phaseControl, MsgType.Ping, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Tterminate_test, Control_Error, rpcpursPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Data_Stream_Response));
                            }
                            else
                            {
                                Tterminate_test.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate_test.UpdateTestResult(TestResult.F);
                            }
                            // The T-terminate result is added whether or not a following
                            // power-transfer phase was found.
                            qITest.AddTest(Tterminate_test);

                        }

                    }
                    else
                    {
                        CE2_test.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE2_test.UpdateTestResult(TestResult.F);
                        qITest.AddTest(CE2_test);
                    }

                }
                else
                {
                    CE2_test.UpdateTestDesc("BSUT could not enter into Power Transfer phase with DSR/ack,Verify the setup and re run");
                    CE2_test.UpdateTestResult(TestResult.F);
                    qITest.AddTest(CE2_test);
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DSB, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds the progress prompts that waitforvalidMsgs shows: one for a Signal packet and one
        /// for a DSR packet, each with text for the received and not-yet-received states.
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
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Data_Stream_Response, false, 2, MsgDecodedEnum.NotApplicable)
            {
                strReceivedExpData = "Tester sent DSR/ack data packet.",
                strNotreceivedExpData = "Tester yet to send DSR/ack data packet, please adjust the coil!"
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
            // Always returns false.
            return false;
        }
    }
}

/*
 * Runs and checks a test in which the tester injects an End_Power_Transfer packet with payload
 * byte 1 during power transfer and then evaluates the base station's response. ExecuteTestcase
 * sets up that packet, steps the session through digital ping and normal power transfer, waits for
 * the messages in AddStatusMsgs and saves the capture in qIvalidationhelpers. ValidateTest hands
 * the first saved capture to ValidateSubTest. ValidateSubTest records the EPT value check, the
 * T-terminate check and the EPT repetition timing as numbered sub-results of the test result.
 * Validation relies on ExecuteTestcase having stored a capture beforehand.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_EPT_002 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is started and stopped on every call; packet injection, the session steps
        /// and the capture happen only when the test case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                System.Collections.Generic.List<QiPacket> Pkts = new System.Collections.Generic.List<QiPacket>();
                // The single payload byte 1 here is what ValidateSubTest later requires as the
                // decoded END_EPT value.
                QiPacket tmpPKT = new QiPacket(5, 0x00, (byte)MsgType.End_Power_Transfer, 0x0, false, false);
                tmpPKT.payload = new System.Collections.Generic.List<byte> { 0x01 };
                tmpPKT.PreambleCount = 0;
                Pkts.Add(tmpPKT);

                // The earlier test state is cleared and the packet list loaded before
                // StartTestCase_V_1_3, so the injected packet is in place before the ping and
                // power-transfer interactions.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Modify_ValueType, Pkts);
                
                ObjComm.StartTestCase_V_1_3(4, CoilType.PRMTXV2, SectionID.SID10);

                ObjComm.Pol_UserInteractions(TestAction.DigPing, CoilType.PRMTXV2);

                ObjComm.Pol_UserInteractions(TestAction.Normal_PT, CoilType.PRMTXV2);

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture pairs the updated messages with the Default subtest and PRMTXV2
                // coil; only the first entry is used during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, CoilType.PRMTXV2));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }


        /// <summary>
        /// An empty qIvalidationhelpers list marks the whole test as FAIL with a setup hint instead
        /// of running the sub-checks.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }


        /// <summary>
        /// Each lookup depends on the one before it: the PWTX phase with QiPacket messages, then an
        /// SSPing packet, then the injected QiPacket. Any missing level adds only sub-result 1, as
        /// FAIL. Exceptions are logged and not rethrown, so the returned result remains false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult qi_t = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify EPT/CC packet", 1);
                QITestResult t_terminate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify T-terminate", 2);
                QITestResult Illegal_t = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure timing of EPT/CC packet", 3);
                double Act_Time = 0;
                var EPTPhctrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PWTX, 0, 5, MsgType.QiPacket);
                if (EPTPhctrl != null)
                {
                    var PKT = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhctrl, MsgType.SSPing, 1);
                    if (PKT != null)
                    {
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhctrl, MsgType.QiPacket);
                        if (Illegal_pkt != null)
                        {
                            var pktElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.END_EPT);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_t, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // Sub-result 1 passes only when the decoded END_EPT value equals 1,
                            // the byte injected in ExecuteTestcase; 0 or any other value fails it.
                            if (pktElement.ParamValue == 1)
                            {
                                qi_t.UpdateTestResult(TestResult.PASS);
                                qi_t.UpdateTestDesc("Tester sent EPT/CC data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                qi_t.UpdateTestResult(TestResult.FAIL);
                                qi_t.UpdateTestDesc("Tester unable to send EPT/CC data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            qITest.AddTest(qi_t);
                            // Illegal_pkt is replaced by the last QiPacket of the phase so that
                            // T-terminate is measured from the final repetition. With packets at
                            // 4.0, 4.5 and 5.0, the reference becomes 5.0.
                            var EPT_pkts = EPTPhctrl.qIMsgs.FindAll(x => x.msgType == MsgType.QiPacket);
                            if (EPT_pkts.Count > 0) { Illegal_pkt = EPT_pkts.Last<QIMsg>(); } else { Illegal_pkt = null; }
                            Illegal_t.UpdateTestDesc("Tester sent " + EPT_pkts.Count.ToString() + " consecutive EPT packets.");
                            // Sub-result 3 is anchored at the first EPT packet before the 5000 and
                            // 3000 limits are applied by ValidateConsecutivePacketTiming.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_t, EPT_pkts.First().GlobalPktIndex, EPT_pkts.First().dStartTime, EPT_pkts.First().dStopTime);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(Illegal_t, EPT_pkts, 5000, 3000);
                            qITest.AddTest(Illegal_t);

                            // A SELC phase with an Assersion message, located with the EPT phase's
                            // index, must exist for T-terminate to be measured; otherwise
                            // sub-result 2 fails as power not removed.
                            var t_terminatephctrl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SELC, EPTPhctrl.index, 1, MsgType.Assersion);
                            if (t_terminatephctrl != null)
                            {
                                // Only markers starting after the last EPT packet qualify. A
                                // COIL_VTG assertion message takes priority for T-terminate, with
                                // the first later CMND packet as the fallback. The CMND packet is
                                // also the basis of the elapsed-time check.
                                var send_data_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CMND && x.dStartTime > Illegal_pkt.dStartTime);

                                var CoilVtgMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COIL_VTG && x.dStartTime > Illegal_pkt.dStartTime);
                                if(CoilVtgMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(t_terminate, CoilVtgMsg, Illegal_pkt, testCase.m_MeasurementObj); 
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(t_terminate, send_data_pkt, Illegal_pkt, testCase.m_MeasurementObj);
                                }

                                // Looks back from the CMND packet's message index for an earlier
                                // PWTX message of category SingleV2; without a CMND packet, no
                                // search is made.
                                var T_terminateMsg = send_data_pkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PWTX, MsgCategory.SingleV2, 0, send_data_pkt.iMsgInd);

                                // If either message is missing, the nullable subtraction yields
                                // null and then NaN, so the limit check is skipped. Example: a
                                // CMND start of 90 and a PWTX start of 20 give 70, which is above
                                // Max 60 and sets FAIL; a difference of 30 keeps the helper's
                                // result.
                                Act_Time = send_data_pkt?.dStartTime - T_terminateMsg?.dStartTime ?? double.NaN;

                                double Max = 60;
                                if ((Act_Time > Max) && !double.IsNaN(Act_Time))
                                {
                                    t_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    t_terminate.UpdateTestResult(TestResult.FAIL);
                                    if (T_terminateMsg != null) ModuleHelperTPR.Map_TestResult_Index_Timing(t_terminate, send_data_pkt.GlobalPktIndex, send_data_pkt.dStartTime, T_terminateMsg.dStartTime);
                                }
                                qITest.AddTest(t_terminate);
                            }
                            else
                            {
                                t_terminate.UpdateTestDesc("BSUT didn't removed power signal");
                                t_terminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(t_terminate);
                            }
                        }
                        else
                        {
                            qi_t.UpdateTestResult(TestResult.FAIL);
                            qi_t.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qi_t);
                        }
                    }
                    else
                    {
                        qi_t.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                        qi_t.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qi_t);
                    }
                }
                else
                {
                    qi_t.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    qi_t.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qi_t);
                }
            }
            catch (Exception ex)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + ex); }
            return result;
        }
        /// <summary>
        /// Builds the expected-message list for the wait: an SSPing entry and an End_Power_Transfer
        /// entry, each with its received and still-missing text.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var mFs_status = new System.Collections.Generic.List<StatusMessageElement>();
            StatusMessageElement pt_phase = new StatusMessageElement(MsgType.SSPing, false, 1, MsgDecodedEnum.ResetCnt, null);
            pt_phase.strReceivedExpData = "Tester establishes Communication with BSUT.";
            pt_phase.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            mFs_status.Add(pt_phase);

            StatusMessageElement EPT_pkt = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.ResetCnt, null);
            EPT_pkt.strReceivedExpData = "Tester sent EPT/CC data packet.";
            EPT_pkt.strNotreceivedExpData = "Tester yet to send EPT/CC, please adjust the coil!";
            mFs_status.Add(EPT_pkt);
            return new StatusMessage(mFs_status, 2);
        }
    }
}

/*
 * Drives and judges a test in which the tester loops an Illegal-type packet and then checks that
 * the BSUT stops the power transfer. ExecuteTestcase hands the packet to the tester and runs the
 * session through the TestAction.Pol and TestAction.UnPol prompts. It then waits for the messages
 * listed by AddStatusMsgs and stores the captured trace as a QIvalidationhelper in the shared
 * qIvalidationhelpers list. ValidateTest must run after it, because it reads the first entry of
 * that list and passes it to ValidateSubTest. ValidateSubTest fills up to three numbered
 * sub-results: the first Control Error, the timing of the Illegal packets in the power transfer
 * phase, and T-terminate.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_028 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool functionStatus = false;

            // Start_Service is paired with Stop_Service at the end of the method, which runs
            // whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223); 

            // An unselected test sends nothing and adds no entry to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qipacketList = new List<QiPacket>();

                // The list holds a single packet of the Illegal message type. Its payload starts
                // from UpdatePayload for that type, enableRandomPayload is set on top of it, and
                // PreambleCount is 0.
                QiPacket qiPacket = new QiPacket(Convert.ToDouble(5), 0, (byte)MsgType.Illegal, 0);
                qiPacket.payload = new List<byte>();
                qiPacket.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Illegal));
                qiPacket.PreambleCount = 0;
                qiPacket.enableRandomPayload = true;
                qipacketList.Add(qiPacket);

                // Clearing comes before LoopPacketwithTimer, so the packet list is loaded onto a
                // cleared tester before the session starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);                
                // The list is handed over in NEGOTIATION mode, yet the validation below looks for
                // the Illegal packets inside the power transfer phase of the trace.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NEGOTIATION, qipacketList);
                ObjComm.StartTestCase_V_1_3(5, CoilType.StdPower, SectionID.V12_PhaseTest_MID,
                            false, false, null, false, -1, true, 0,
                            false, false, -1,
                            QISpecVersion.V1_3_3_ALL);

                // The Pol interaction runs before UnPol, both for the StdPower coil, and the
                // message wait only starts after both have returned.
                ObjComm.Pol_UserInteractions(TestAction.Pol, CoilType.StdPower, true, true);
                ObjComm.Pol_UserInteractions(TestAction.UnPol, CoilType.StdPower, true, true);
                // The wait starts from message index iFWmsupdateCount and uses the three-minute
                // timing parameter. AddStatusMsgs supplies the Control Error and Illegal entries
                // it watches for. Getupdatedmsgs then yields the captured messages that the helper
                // stores.
                ObjComm.waitforvalidMsgs(ObjComm.QITimingParameters._3_MinutesDelay, iPrevIndex: ObjComm.iFWmsupdateCount, statusmsgdatalst: AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.V12_OPT,CoilType.StdPower));

            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return functionStatus;
        }
        public override bool ValidateTest()
        {
            bool functionStatus = false;
            // An empty list means no trace was captured. The test is then failed with a setup
            // message and ValidateSubTest is never called.
            if (qIvalidationhelpers.Count > 0)
            {
                functionStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
           
            return functionStatus;
        }

        public override bool ValidateSubTest(QITestResult qITest, QiDataModelTPR.QIvalidationhelper qIvalidationhelper)
        {
            bool functionStatus = false;
          
            try
            {

                // The three sub-results share the test ID prefix and are numbered 1 to 3. Each is
                // added to qITest only on the paths below that reach it, so a run can report fewer
                // than three.
                QITestResult VerifyexpectedCE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult verifyIllegalpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7o packet", 2);
                QITestResult TerminatesWithin1min = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);


                double termination_time = 0;              
                // A null phase means the trace never reached power transfer. In that case only
                // sub-result 1 is reported, carrying that failure text.
                QIPhaseControl PT_qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20, MsgType.NONE);
                if (PT_qIPhaseControl != null)
                {
                    // The first Control Error in the phase is the time reference for the
                    // Illegal-packet window below.
                    QIMsg ExpectedCE = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Control_Error, 1);
                    if (ExpectedCE != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(VerifyexpectedCE, ExpectedCE.GlobalPktIndex, ExpectedCE.dStartTime, ExpectedCE.dStartTime);
                        VerifyexpectedCE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(VerifyexpectedCE, true);
                        // This is the first Illegal packet in the phase. When it is absent, the
                        // last else branch judges termination from the last phase message instead.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PT_qIPhaseControl, MsgType.Illegal, 1);
                        if (Illegal_pkt != null)
                        {
                             ModuleHelperTPR.Map_TestResult_Index_Timing(verifyIllegalpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                           // The window is exclusive on both ends. With the Control Error at 10.0,
                           // a packet starting at 12.5 passes, while one at 12.0 or at 18.0 fails.
                           if(Illegal_pkt.dStartTime<(ExpectedCE.dStartTime+8) && Illegal_pkt.dStartTime > ExpectedCE.dStartTime + 2)
                              verifyIllegalpacket.UpdateTestResult(TestResult.PASS);
                           else
                                verifyIllegalpacket.UpdateTestResult(TestResult.FAIL);
                            verifyIllegalpacket.UpdateTestDesc("Tester sent ADT/7o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 2) + "~" + StaticHelpers.FormatTime(ExpectedCE.dStartTime + 8) + " ]");
                            // All Illegal packets in the phase are gathered so their spacing can
                            // be checked. The last of them becomes the reference time for the
                            // termination search below.
                            List<QIMsg> ConIllegalPackets = PT_qIPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Illegal);

                            if (ConIllegalPackets.Count > 0)
                                Illegal_pkt = ConIllegalPackets.Last();
                            else
                                Illegal_pkt = null;
                            verifyIllegalpacket.UpdateTestDesc("Tester sent " + ConIllegalPackets.Count + " consecutive ADT/7o packets.");
                            //Validate tx timing
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(verifyIllegalpacket, ConIllegalPackets, 5000,3000);
                            // Sub-result 2 is added only after both the window check and the
                            // consecutive-timing check have updated it.
                            qITest.AddTest(verifyIllegalpacket, true);

                            //Terminate packet check
                            QIMsg TerminatePkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CommunicationTerminated && x.dStartTime > Illegal_pkt.dStartTime);
                            // Both the Communication Terminated packet and any firmware assertion
                            // are searched only after the last Illegal packet's start time, so
                            // earlier events are ignored.
                            AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Assersion && x.dStartTime > Illegal_pkt.dStartTime);
                            // Without a later Communication Terminated packet, sub-result 3 fails
                            // as power not removed.
                            if (TerminatePkt != null)
                            {
                                // When an assertion message exists, GetT_terminatefromCoilVtg
                                // receives it. Otherwise GetT_terminate receives the termination
                                // packet. Both get the last Illegal packet and
                                // testCase.m_MeasurementObj to fill sub-result 3.
                                if (assersionMsg != null)
                                {
                                     ObjComm.objhelper.GetT_terminatefromCoilVtg(TerminatesWithin1min, assersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(TerminatesWithin1min, TerminatePkt, Illegal_pkt, testCase.m_MeasurementObj);
                                double tNegoRestart = TerminatePkt.dStartTime;
                                // GetPrevQImessage is given the termination packet's iMsgInd and
                                // MsgType.Configuration. The start of that Configuration packet
                                // begins the one-minute check.
                                QIMsg prevPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration,
                                    MsgCategory.Data, 0, TerminatePkt.iMsgInd);
                                double? dtDiffCfg = prevPkt?.dStartTime;
                                // This check overrides the T-terminate result. With Configuration
                                // at 100.0 and termination at 165.0, the gap is 65 > 60 and the
                                // result fails. With no Configuration packet, dtDiffCfg is null,
                                // the lifted subtraction gives null and the comparison is false,
                                // so the earlier result stands.
                                if ((tNegoRestart - dtDiffCfg) > 60 && dtDiffCfg.HasValue)
                                {
                                    TerminatesWithin1min.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    TerminatesWithin1min.UpdateTestResult(TestResult.FAIL);
                                    if (prevPkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TerminatesWithin1min, TerminatePkt.GlobalPktIndex, TerminatePkt.dStartTime, prevPkt.dStartTime);
                                }
                               
                                qITest.AddTest(TerminatesWithin1min, true);
                            }
                            else
                            {
                                TerminatesWithin1min.UpdateTestDesc("BSUT didn't removed power signal");
                                TerminatesWithin1min.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(TerminatesWithin1min, true);
                            }
                        }
                        else
                        {
                           
                            // With no Illegal packet found, the last message in the power transfer
                            // phase becomes the reference passed on as ExpectedCE.
                            ExpectedCE = PT_qIPhaseControl.qIMsgs.Last();
                            double dCE = ExpectedCE.dStartTime;
                            // The negotiation phase is searched from the power transfer phase's
                            // index. Its first Communication Terminated packet goes, with the
                            // Illegal message length, to ValidateIllegalPacketsTermination_PT,
                            // which fills sub-result 3.
                            QIPhaseControl Neg_qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PT_qIPhaseControl.index, 1, MsgType.NONE);
                            if (Neg_qIPhaseControl != null)
                            {
                                QIMsg ConstantPwdpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Neg_qIPhaseControl, MsgType.CommunicationTerminated, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TerminatesWithin1min, ExpectedCE,
                                    ConstantPwdpkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Illegal));
                            }
                            else
                            {
                                TerminatesWithin1min.UpdateTestDesc("BSUT didn't removed power signal");
                                TerminatesWithin1min.UpdateTestResult(TestResult.FAIL);
                            }
                            // Only sub-result 3 is added on this path; sub-result 2 is not
                            // reported.
                            qITest.AddTest(TerminatesWithin1min, true);
                        }
                    }
                    else
                    {
                        // A phase without a Control Error reports sub-result 1 as failed and skips
                        // every other check.
                        VerifyexpectedCE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        VerifyexpectedCE.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(VerifyexpectedCE, true);
                    }
                }
                else
                {
                    VerifyexpectedCE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/7o,Verify the setup and re run");
                    VerifyexpectedCE.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(VerifyexpectedCE, true);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation with a debug log entry. Sub-results already added
                // to qITest remain in it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }


            return functionStatus;
        }
        /// <summary>
        /// Builds the watch list for waitforvalidMsgs, Control Error first and then Illegal. Each
        /// element pairs a message type and order number with the operator text for when it has and
        /// has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Illegal, false, 2);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/7o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);

            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 2);
            return statusMessage;
        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Drives one compliance run in which the tester loops a single Power_Control_Hold_off packet
 * carrying 0x0A while the BSUT is in power transfer on the MPP coil, then grades what was
 * captured. ExecuteTestcase must run first, because it fills the shared qIvalidationhelpers list
 * that ValidateTest reads. ValidateTest hands the first captured helper to ValidateSubTest, which
 * records three numbered sub-results on the case's result object: a Control Error in the power
 * transfer phase, the timing, count and value of the hold-off packets, and how the BSUT terminates
 * power afterwards. AddStatusMsgs supplies the two messages the capture wait reports on.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Capturing only happens when the case is selected. Otherwise nothing is added to
        /// qIvalidationhelpers, so ValidateTest takes its FailFinal branch. Stop_Service runs on
        /// both paths, so every Start_Service here is paired with a stop.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retvalue = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //PCH packet
                List<QiPacket> cfgpkts = new List<QiPacket>();
                // The single payload byte 0x0A is the same value ValidateSubTest expects when it
                // decodes the last captured hold-off packet, so the two must be changed together.
                QiPacket CFGpkt = new QiPacket(5, 0, (byte)MsgType.Power_Control_Hold_off, 0);
                CFGpkt.payload = new List<byte>()
                {
                    0x0A,
                };
                CFGpkt.PreambleCount = 0;
                cfgpkts.Add(CFGpkt);
                // The tester is cleared and its packet loop is armed before StartTestCase_V_1_3
                // runs, so the looped packet list is already in place when the session begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.SinglePkt, cfgpkts);

                // The session is started on the MPP coil in the Power_Transfer_Phase section,
                // followed by the two user interactions in a fixed order: NFCTagDetected, then
                // DataRetreived.
                ObjComm.StartTestCase_V_1_3(5, CoilType.MPP, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.NFCTagDetected, CoilType.MPP);
                ObjComm.Pol_UserInteractions(TestAction.DataRetreived, CoilType.MPP);

                // Blocks, bounded by the three-minute timing parameter, while showing the status
                // elements from AddStatusMsgs. The messages gathered by then are read through
                // Getupdatedmsgs and wrapped in one helper, which becomes element 0 for
                // ValidateTest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.MPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retvalue;
        }

        /// <summary>
        /// When nothing was captured, the case is marked FailFinal with a setup hint and false is
        /// returned. Otherwise only the first helper is validated and ValidateSubTest's return
        /// value is passed on.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retvalue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retvalue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult, after
                // ValidateSubTest has added its sub-results to the same object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FailFinal);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                return false;
            }
            return retvalue;
        }

        /// <summary>
        /// Sub-results are numbered 1 to 3 (Control Error, hold-off packet, T-terminate) and are
        /// added to qITest only as each branch settles them. The Control Error's start time anchors
        /// both the packet window and the search for consecutive packets. An exception is written
        /// to the debug logger, and sub-results already added stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;
            try
            {
                QITestResult Verify_ControlError = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                QITestResult Verify_PCH_Pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Control Hold off packet", 2);
                QITestResult Verify_Tter = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // When no power transfer phase is found, only sub-result 1 is added, as FailFinal,
                // from the final else branch.
                QIPhaseControl PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (PT != null)
                {
                    // The first Control_Error in the power transfer phase is the anchor. Finding
                    // it is enough for sub-result 1 to pass, and its timing is mapped to that
                    // packet alone.
                    QIMsg actualCE = ObjComm.objhelper.GetExpectedPacketfromPhase(PT, MsgType.Control_Error, 1);
                    if (actualCE != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_ControlError, actualCE.GlobalPktIndex, actualCE.dStartTime, actualCE.dStartTime);

                        Verify_ControlError.UpdateTestResult(TestResult.PassFinal);
                        qITest.AddTest(Verify_ControlError);

                        // The negotiation phase is searched from PT.index onward. When it is
                        // missing, the final else branch grades termination using the last message
                        // of the power transfer phase.
                        QIPhaseControl phase_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PT.index, 0);
                        if (phase_2 != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_2, MsgType.Power_Control_Hold_off, 1);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_PCH_Pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // Both bounds are exclusive and offset from the Control Error's
                                // start. With the Control Error at 10.0, a packet at 12.5 or 17.9
                                // passes, while one at 12.0 or 18.0 gets FAIL. The window is
                                // written into the description in milli units.
                                if (Illegal_pkt.dStartTime < (actualCE.dStartTime + 8) && Illegal_pkt.dStartTime > (actualCE.dStartTime + 2))
                                    Verify_PCH_Pkt.UpdateTestResult(TestResult.PassFinal);
                                else
                                    Verify_PCH_Pkt.UpdateTestResult(TestResult.FAIL);

                                Verify_PCH_Pkt.UpdateTestDesc("Power Control Hold off packet is observed at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (actualCE.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (actualCE.dStartTime + 8).FormatTime(Units.MILLI) + " ]");

                                //this test case is tester is expected to transmit 5 consecutive PCH pkts, so check them all
                                List<QIMsg> consecMsgs = new List<QIMsg>();
                                // Collects every message of the hold-off packet's type that starts
                                // after the Control Error, and stops at the first End_Of_Charge
                                // after it. For example, with the Control Error at 10, hold-off
                                // packets at 13, 14 and 15, End_Of_Charge at 16 and another
                                // hold-off packet at 17, three packets are collected and the one
                                // at 17 is not.
                                foreach (var qimsg in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (qimsg.dStartTime > actualCE.dStartTime)
                                    {
                                        if (qimsg.msgType == MsgType.End_Of_Charge)
                                            break;
                                        if (qimsg.msgType == Illegal_pkt.msgType)
                                            consecMsgs.Add(qimsg);
                                    }
                                }
                                // From here on, the last collected packet is the reference for the
                                // value check and for T-terminate. With nothing collected the
                                // packet found in the negotiation phase stays the reference.
                                if (consecMsgs.Count > 0)
                                    Illegal_pkt = consecMsgs.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_2, MsgType.Power_Control_Hold_off, 1);

                                // The count in the description is the collected count and can be
                                // 0. ValidateConsecutivePacketTiming then receives that same list,
                                // even when it is empty.
                                Verify_PCH_Pkt.UpdateTestDesc("Tester sent " + consecMsgs.Count + " consecutive PCH packets.");

                                ObjComm.objhelper.ValidateConsecutivePacketTiming(Verify_PCH_Pkt, consecMsgs); //5 secs

                                // Only the last packet's value is checked. A failure set above
                                // is kept; a matching value does not turn it into a pass.
                                QIMsgElement decodedele_err = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Power_Control_Hold_Off_DataPacket);
                                // ParamValue is printed in decimal, so a correct packet reads
                                // "10". A value of 11 gives FailFinal with "11" in the
                                // description.
                                if (decodedele_err.ParamValue == 0x0A)
                                {
                                    Verify_PCH_Pkt.UpdateTestResult(TestResult.PassFinal);
                                    Verify_PCH_Pkt.UpdateTestDesc("Received Power Control Hold off data packet is " + decodedele_err.ParamValue.ToString());
                                }
                                else
                                {
                                    Verify_PCH_Pkt.UpdateTestResult(TestResult.FailFinal);
                                    Verify_PCH_Pkt.UpdateTestDesc("Received Power Control Hold off data packet is " + decodedele_err.ParamValue.ToString());
                                }
                                qITest.AddTest(Verify_PCH_Pkt);

                                //eoc
                                QIMsg actual_Eoc = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Of_Charge && x.dStartTime > Illegal_pkt.dStartTime);
                                var phs_summary = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Phase_Summary && x.dStartTime > Illegal_pkt.dStartTime);
                                if (actual_Eoc != null)
                                {
                                    if (phs_summary != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(Verify_Tter, phs_summary, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(Verify_Tter, actual_Eoc, Illegal_pkt, testCase.m_MeasurementObj);

                                    // If the End_Of_Charge starts more than 60 after the message
                                    // GetPrevQImessage returns, FailFinal replaces the T-terminate
                                    // verdict. For example, 100.0 and 161.5 give 61.5, which
                                    // fails. A null prevnxt makes the lifted subtraction null, the
                                    // comparison false, and the check is skipped.
                                    var prevnxt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.xEnd_Of_Charge, MsgCategory.Packet, 0, actual_Eoc.iMsgInd);
                                    if (actual_Eoc.dStartTime - prevnxt?.dStartTime > 60d)
                                    {
                                        Verify_Tter.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        Verify_Tter.UpdateTestResult(TestResult.FailFinal);
                                        if (prevnxt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Tter, actual_Eoc.GlobalPktIndex, actual_Eoc.dStartTime, prevnxt.dStartTime);
                                    }
                                    qITest.AddTest(Verify_Tter);
                                }
                                else //fail if missing
                                {
                                    // With no End_Of_Charge after the reference packet,
                                    // T-terminate is FailFinal, even when a phase summary was
                                    // found.
                                    Verify_Tter.UpdateTestDesc("BSUT didn't removed power signal");
                                    Verify_Tter.UpdateTestResult(TestResult.FailFinal);
                                    qITest.AddTest(Verify_Tter); //Fail if not send EOC timeout 1min
                                }
                            }
                            else
                            {
                                // No hold-off packet in the negotiation phase: the last message of
                                // the power transfer phase becomes the reference. The
                                // power_removed phase is searched from PT.index, and its
                                // End_Of_Charge is graded along with the hold-off packet's message
                                // length.
                                QIMsg lastpkt = PT.qIMsgs.Last<QIMsg>();
                                QIPhaseControl ph3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.power_removed, PT.index, 1);
                                if (ph3 != null)
                                {
                                    QIMsg eoc = ObjComm.objhelper.GetExpectedPacketfromPhase(ph3, MsgType.End_Of_Charge, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Verify_Tter, lastpkt, eoc, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off));
                                }
                                else
                                {
                                    Verify_Tter.UpdateTestDesc("BSUT didn't removed power signal");
                                    Verify_Tter.UpdateTestResult(TestResult.FailFinal);
                                }
                                qITest.AddTest(Verify_Tter);
                            }
                        }
                        else
                        {
                            // No negotiation phase at all: termination is graded exactly as in the
                            // branch above. The reference is the last power transfer message, and
                            // the End_Of_Charge comes from the power_removed phase.
                            QIMsg lastpkt = PT.qIMsgs.Last<QIMsg>();
                            var phs_3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.power_removed, PT.index, 1);
                            if (phs_3 != null)
                            {
                                var eoc = ObjComm.objhelper.GetExpectedPacketfromPhase(phs_3, MsgType.End_Of_Charge, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Verify_Tter, lastpkt, eoc, EnumHelper.GetMsgLengthfromEnum(MsgType.Power_Control_Hold_off)); //eoc
                            }
                            else
                            {
                                Verify_Tter.UpdateTestDesc("BSUT didn't removed power signal");
                                Verify_Tter.UpdateTestResult(TestResult.FailFinal);
                            }
                            qITest.AddTest(Verify_Tter);
                        }
                    }
                    else
                    {
                        // The missing Control Error is reported on sub-result 2, and it is the
                        // only sub-result added on this path.
                        Verify_PCH_Pkt.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        Verify_PCH_Pkt.UpdateTestResult(TestResult.FailFinal);
                        qITest.AddTest(Verify_PCH_Pkt);
                    }
                }
                else
                {
                    Verify_ControlError.UpdateTestDesc("BSUT could not enter into power transfer with PCH packet,Verify the setup and re run");
                    Verify_ControlError.UpdateTestResult(TestResult.FailFinal);
                    qITest.AddTest(Verify_ControlError);
                }
            }
            catch (Exception ex)
            {
                // The exception text is logged with the test id, and the method still returns
                // retvalue.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retvalue;
        }

        /// <summary>
        /// Builds the two elements the capture wait reports on, in order: Control_Error, then
        /// Power_Control_Hold_off. Each has a message for received and for not yet received. The
        /// second element's type matches the packet looped in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();

            StatusMessageElement WaitForTesterComMsgEle = new StatusMessageElement(MsgType.Control_Error, false, 1);
            WaitForTesterComMsgEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            WaitForTesterComMsgEle.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(WaitForTesterComMsgEle);

            StatusMessageElement WaitForDataMsgEle = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2);
            WaitForDataMsgEle.strReceivedExpData = "Tester sent PCH data packet.";
            WaitForDataMsgEle.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            msgElements.Add(WaitForDataMsgEle);

            StatusMessage EnumerateMsgs = new StatusMessage(msgElements, 2);
            return EnumerateMsgs;
        }
    }
}

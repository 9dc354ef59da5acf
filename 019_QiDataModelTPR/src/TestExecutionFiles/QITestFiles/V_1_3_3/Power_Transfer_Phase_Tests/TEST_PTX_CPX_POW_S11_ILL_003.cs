/*
 * Drives one compliance run in which the tester loops a single SinglePkt_General_Request packet
 * carrying 0x31 while the BSUT is in power transfer on the MPP coil, then grades the capture.
 * ExecuteTestcase must run first, because it fills qIvalidationhelpers, the list ValidateTest
 * reads. ValidateTest passes the first helper to ValidateSubTest. That method records a Control
 * Error sub-result, then the request's timing, count and value, then the BSUT's power termination,
 * all on the case's result object. AddStatusMsgs supplies the two messages shown while the capture
 * waits.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_003 : TCExecutionAbstract
    {
        /// <summary>
        /// An unselected case captures nothing, which leaves qIvalidationhelpers empty and sends
        /// ValidateTest to its FailFinal branch. Start_Service and Stop_Service bracket both paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retvalue = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                //GRQ packet
                List<QiPacket> grqpkts = new List<QiPacket>();
                // The payload byte 0x31 is the value ValidateSubTest later compares against the
                // last captured request, so both places must agree.
                QiPacket GRQpkt = new QiPacket(5, 0, (byte)MsgType.SinglePkt_General_Request, 0);
                GRQpkt.payload = new List<byte>()
                {
                    0x31,
                };
                GRQpkt.PreambleCount = 0;
                grqpkts.Add(GRQpkt);
                // Clearing and arming the packet loop comes before StartTestCase_V_1_3, so the
                // looped request is configured before the session starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.SinglePkt, grqpkts);

                // The session starts in the Power_Transfer_Phase section on the MPP coil. The
                // NFCTagDetected and DataRetreived interactions follow in that order.
                ObjComm.StartTestCase_V_1_3(5, CoilType.MPP, SectionID.Power_Transfer_Phase, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.NFCTagDetected, CoilType.MPP);
                ObjComm.Pol_UserInteractions(TestAction.DataRetreived, CoilType.MPP);

                // Waits up to the three-minute timing parameter, reporting on AddStatusMsgs'
                // elements. Whatever Getupdatedmsgs then returns becomes the single helper stored
                // at index 0.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.MPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retvalue;
        }

        /// <summary>
        /// An empty helper list gives FailFinal with a setup message and returns false. Otherwise
        /// the first helper alone is validated and ValidateSubTest's return value is returned.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retvalue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retvalue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has added its sub-results, the object's own TestResult is
                // passed back through UpdateTestResult.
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
        /// Sub-results 1 to 3 cover the Control Error, the General Request and T-terminate, and
        /// each is added once its branch decides it. The first Control Error in power transfer
        /// anchors the timing window and the packet collection. Exceptions are only written to the
        /// debug logger, so sub-results added before the throw remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;
            try
            {
                QITestResult Verify_Curr_control = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult Verify_DR_pkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify General Request packet", 2);
                QITestResult Verify_Tter = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // Without a power transfer phase, the last else branch records sub-result 1 as
                // FailFinal and nothing else.
                QIPhaseControl PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (PT != null)
                {
                    // Sub-result 1 passes as soon as a Control_Error exists in the power transfer
                    // phase. Its timing points at that one packet.
                    QIMsg actualCE = ObjComm.objhelper.GetExpectedPacketfromPhase(PT, MsgType.Control_Error, 1);
                    if (actualCE != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_Curr_control, actualCE.GlobalPktIndex, actualCE.dStartTime, actualCE.dStartTime);
                        Verify_Curr_control.UpdateTestResult(TestResult.PassFinal);
                        qITest.AddTest(Verify_Curr_control);

                        // The renegotiation phase is looked up from PT.index. If none is found,
                        // the final else branch grades termination from the last power transfer
                        // message instead.
                        QIPhaseControl phase_2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, PT.index, 1);
                        if (phase_2 != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_2, MsgType.SinglePkt_General_Request, 1);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Verify_DR_pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                                // The request must start strictly between 2 and 8 after the
                                // Control Error. With the Control Error at 4.0, a start of 6.1
                                // passes, while 6.0 or 12.0 gets FAIL. The window bounds are shown
                                // in milli units in the description.
                                if (Illegal_pkt.dStartTime < (actualCE.dStartTime + 8) && Illegal_pkt.dStartTime > (actualCE.dStartTime + 2))
                                    Verify_DR_pkt.UpdateTestResult(TestResult.PassFinal);
                                else
                                    Verify_DR_pkt.UpdateTestResult(TestResult.FAIL);

                                Verify_DR_pkt.UpdateTestDesc("General Request packet is observed at " + Illegal_pkt.dStartTime.FormatTime(Units.MILLI) + " Limits[ " + (actualCE.dStartTime + 2).FormatTime(Units.MILLI) + "~" + (actualCE.dStartTime + 8).FormatTime(Units.MILLI) + " ]");

                                //this test case is tester is expected to transmit 5 consecutive GRQ pkts, so check them all
                                List<QIMsg> consecMsgs = new List<QIMsg>();
                                // Gathers each message of the request's type that starts after the
                                // Control Error, up to the first End_Of_Charge after it. For
                                // example, with the Control Error at 4, requests at 7, 8, 9, 10
                                // and 11, and End_Of_Charge at 12, five requests are gathered. A
                                // request after 12 would be ignored.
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
                                // The last collected request becomes the reference for the value
                                // check and for T-terminate. When none is found the request found
                                // in the renegotiation phase stays the reference.
                                if (consecMsgs.Count > 0)
                                    Illegal_pkt = consecMsgs.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(phase_2, MsgType.SinglePkt_General_Request, 1);

                                // The description reports how many requests were gathered, which
                                // can be 0. The same list goes to ValidateConsecutivePacketTiming.
                                Verify_DR_pkt.UpdateTestDesc("Tester sent " + consecMsgs.Count + " consecutive GRQ packets.");
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(Verify_DR_pkt, consecMsgs); //5 secs

                                // The value is read from the last request's decoded element. A
                                // correct value keeps any failing verdict set above.
                                QIMsgElement decodedele_err = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.End_of_Charge);
                                // The value is printed in hex after "0x", so a matching request
                                // reads "0x31" and a value of 0x30 reads "0x30" with FailFinal.
                                if (decodedele_err.ParamValue == 0x31)
                                {
                                    Verify_DR_pkt.UpdateTestResult(TestResult.PassFinal);
                                    Verify_DR_pkt.UpdateTestDesc("Tester sent General Request data packet as 0x" + decodedele_err.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    Verify_DR_pkt.UpdateTestResult(TestResult.FailFinal);
                                    Verify_DR_pkt.UpdateTestDesc("Tester sent General Request data packet as 0x" + decodedele_err.ParamValue.ToString("X"));
                                }
                                qITest.AddTest(Verify_DR_pkt);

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

                                    // A gap of more than 60 between the End_Of_Charge and the
                                    // message from GetPrevQImessage forces FailFinal. For example,
                                    // 20.0 and 85.0 give 65.0. When prevnxt is null, the lifted
                                    // difference is null and the comparison is false, so the
                                    // verdict from above stands.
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
                                    // If no End_Of_Charge follows the reference request,
                                    // T-terminate fails regardless of any phase summary.
                                    Verify_Tter.UpdateTestDesc("BSUT didn't removed power signal");
                                    Verify_Tter.UpdateTestResult(TestResult.FailFinal);
                                    qITest.AddTest(Verify_Tter); //Fail if not send EOC timeout 1min
                                }

                            }
                            else
                            {
                                // No request in the renegotiation phase: the last power transfer
                                // message is the reference. The End_Of_Charge of the power_removed
                                // phase, searched from PT.index, is graded with the request's
                                // message length.
                                QIMsg lastpkt = PT.qIMsgs.Last<QIMsg>();
                                var ph3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.power_removed, PT.index, 1);
                                if (ph3 != null)
                                {
                                    var eoc = ObjComm.objhelper.GetExpectedPacketfromPhase(ph3, MsgType.End_Of_Charge, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Verify_Tter, lastpkt, eoc, EnumHelper.GetMsgLengthfromEnum(MsgType.SinglePkt_General_Request)); //eoc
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
                            // No renegotiation phase at all: termination is graded the same way as
                            // in the branch above, from the last power transfer message and the
                            // End_Of_Charge of the power_removed phase.
                            QIMsg lastpkt = PT.qIMsgs.Last<QIMsg>();
                            var phs_3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.power_removed, PT.index, 1);
                            if (phs_3 != null)
                            {
                                var eoc = ObjComm.objhelper.GetExpectedPacketfromPhase(phs_3, MsgType.End_Of_Charge, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Verify_Tter, lastpkt, eoc, EnumHelper.GetMsgLengthfromEnum(MsgType.SinglePkt_General_Request)); //eoc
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
                        // A missing Control Error is recorded on sub-result 1 as FailFinal, and
                        // the later sub-results are not added.
                        Verify_Curr_control.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        Verify_Curr_control.UpdateTestResult(TestResult.FailFinal);
                        qITest.AddTest(Verify_Curr_control);
                    }
                }
                else
                {
                    Verify_Curr_control.UpdateTestDesc("BSUT could not enter into Power Transfer phase with GRQ/Cap packet,Verify the setup and re run");
                    Verify_Curr_control.UpdateTestResult(TestResult.FailFinal);
                    qITest.AddTest(Verify_Curr_control);
                }
            }
            catch (Exception ex)
            {
                // Only the test id and exception text are logged. The method then returns retvalue
                // as usual.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retvalue;
        }

        /// <summary>
        /// Lists the two messages the capture wait tracks, in order: Control_Error, then
        /// SinglePkt_General_Request. Each has text for received and for not yet received. The
        /// second element's type matches the request looped in ExecuteTestcase.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgElements = new List<StatusMessageElement>();

            StatusMessageElement WaitForTesterComMsgEle = new StatusMessageElement(MsgType.Control_Error, false, 1);
            WaitForTesterComMsgEle.strReceivedExpData = "Tester establishes Communication with BSUT.";
            WaitForTesterComMsgEle.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgElements.Add(WaitForTesterComMsgEle);

            StatusMessageElement WaitForDataMsgEle = new StatusMessageElement(MsgType.SinglePkt_General_Request, false, 2);
            WaitForDataMsgEle.strReceivedExpData = "Tester sent GRQ data packet.";
            WaitForDataMsgEle.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            msgElements.Add(WaitForDataMsgEle);

            StatusMessage EnumerateMsgs = new StatusMessage(msgElements, 2);
            return EnumerateMsgs;
        }
    }
}

/*
 * Runs one End_Power_Transfer compliance case in which the tester sends an EPT packet carrying a
 * random byte. The case then checks how the device under test stops power. ExecuteTestcase draws
 * the byte into the eptRandom field and queues a one-packet loop on the tester. It then starts the
 * EPT case, prompts coil removal and replacement, waits for the status elements from
 * AddStatusMsgs, and stores the capture. ValidateTest must run afterwards on the same instance,
 * because ValidateSubTest compares the decoded EPT payload with eptRandom and reads the stored
 * capture. It then records three sub-results: the payload match, the timing between consecutive
 * EPT packets, and the t-terminate measurement with a 60-unit limit from the CFG packet to the
 * PropChange packet.
 */
using AppFrameWork;
using Microsoft.Win32;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_EPT_015 : TCExecutionAbstract
    {
        // Custom EPT random payload
        byte eptRandom = 0;
        /// <summary>
        /// Because eptRandom is set here, a fresh instance that skips this method validates against
        /// the default 0.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool reply = false;

            // Paired with Stop_Service at the end of the method, which runs for unselected cases
            // too.
            ObjComm.Start_Service(testCase.TestId, null);


            if (testCase.TestResultObject.m_IsSelected == true)
            {

                // Kept in the field so ValidateSubTest can compare the decoded Reserved element of
                // the EPT packet with this byte.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();

                // this is to avoid null packet repetations sent by TESTER
                List<QiPacket> packetlist = new List<QiPacket>();
                QiPacket qIpacket_at_8KHz_and_half_duty_cycle = new QiPacket(5);
                // The packet carries only the random byte as its payload.
                qIpacket_at_8KHz_and_half_duty_cycle.payload = new List<byte> { eptRandom };
                // No preamble count is set for the looped packet.
                qIpacket_at_8KHz_and_half_duty_cycle.PreambleCount = 0;
                packetlist.Add(qIpacket_at_8KHz_and_half_duty_cycle);

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                // The one-packet list is loaded into the tester loop in the HalfDutyCycle_At_8KHz
                // mode before StartTestCase_V_1_3 runs.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.HalfDutyCycle_At_8KHz, packetlist);

               // BSUT should remove power signal
                ObjComm.StartTestCase_V_1_3(MessageCommands.EPT, CoilType.Type1_A1, SectionID.OPT, false, false, null, false, -1, true, 0, false);

                // Remove and continue prompts follow each other directly here, with no WaitFor
                // between them.
                ObjComm.Pol_UserInteractions(TestAction.Remove_User_Adjust, CoilType.Type1_A1, true, true, false);

                ObjComm.Pol_UserInteractions(TestAction.Continue_User_Adjust, CoilType.Type1_A1, true, true, false);

                // lets wait until BSUT sends PCH pkt

                ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper per run; ValidateTest reads index 0 only.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._Default, CoilType.Type1_A1));

            }

            // Closes the service opened at the start, for selected and unselected cases alike.
            ObjComm.Stop_Service(testCase.TestId);


            return reply;
        }

        public override bool ValidateTest()
        {
            bool reply = false;

            // With nothing captured, the case is marked Invalid with a re-run message instead of
            // being validated.
            if (qIvalidationhelpers.Count > 0)
            {
                reply = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Passes the object's current TestResult back through UpdateTestResult after the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }

            return reply;
        }

        /// <summary>
        /// Sub-results are numbered 1 to 3. Number 1 is the payload check, number 3 is the
        /// consecutive EPT timing, and number 2 is t-terminate. Number 2 is added after number 3.
        /// Every failure branch before the EPT packet is found adds only sub-result 1, as Invalid.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool reply = false;

            try
            {

                // verify whether tester has sent EPT packet with the expected payload
                QITestResult qITestresult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/resreved packet", 1);

                QITestResult qITestresult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);

                QITestResult qITestresult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/resreved packet", 3);


                double illegal_packetgap = 0;

                // Finds the power transfer phase keyed on End_Power_Transfer; its index anchors
                // the later search for the PMR_SC phase.
                QIPhaseControl qIPhaseControl_PT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_Power_Transfer, 0, 5, MsgType.End_Power_Transfer);

                if (qIPhaseControl_PT != null)
                {

                    // A CD_Monitoring packet must be present in the phase before the EPT packet is
                    // looked at; without it sub-result 1 is Invalid.
                    QIMsg qIMsg_Ping_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PT, MsgType.CD_Monitoring, 1);

                    if (qIMsg_Ping_pkt != null)
                    {

                        QIMsg qIMsg_EPT_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl_PT, MsgType.End_Power_Transfer, 0);

                        // Without an EPT packet in the phase, sub-result 1 is Invalid and no
                        // timing or t-terminate result is added.
                        if (qIMsg_EPT_pkt != null)
                        {
                            // Verifying EPT payload
                            QIMsgElement qIMsgElement_getvalue = ObjComm.objhelper.GetQIdecodedElement(qIMsg_EPT_pkt.iMsgElements, MsgDecodedEnum.Reserved);
                            // Timing is mapped before the payload comparison, so it is recorded
                            // whether the payload matches or not.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult, qIMsg_EPT_pkt.GlobalPktIndex, qIMsg_EPT_pkt.dStartTime, qIMsg_EPT_pkt.dStopTime);
                            // Only an exact match with the stored byte passes. For example, a
                            // stored 0x2A passes only if the decoded Reserved value is also 0x2A.
                            if (qIMsgElement_getvalue.ParamValue == eptRandom)
                            {

                                qITestresult.UpdateTestResult(TestResult.PASS);

                                // The start time is printed in milliseconds through
                                // StaticHelpers.FormatTime.
                                qITestresult.UpdateTestDesc("Tester sent EPT/resreved data packet at " + StaticHelpers.FormatTime(qIMsg_EPT_pkt.dStartTime, Units._Time_Milli_seconds));

                            }
                            else
                            {
                                qITestresult.UpdateTestResult(TestResult.Invalid);

                                qITestresult.UpdateTestDesc("Tester unable to send EPT/resreved data packet at " + StaticHelpers.FormatTime(qIMsg_EPT_pkt.dStartTime, Units._Time_Milli_seconds));
                            }

                            // Sub-result 1 is added here, before the timing and t-terminate
                            // checks.
                            qITest.AddTest(qITestresult);

                            // verify the consecutive time gap
                            List<QIMsg> Illegalpackets = qIPhaseControl_PT.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);

                            // updating the last EPT packet as a illegal packet and continue the below test procedure using that packet
                            if (Illegalpackets.Count > 0)
                                qIMsg_EPT_pkt = Illegalpackets.Last();
                            else
                                qIMsg_EPT_pkt = null;


                            // By now qIMsg_EPT_pkt holds the last EPT packet of the phase, not the
                            // one matched above, so the PCH and Vrect searches below look for
                            // events after the final EPT.
                            qITestresult2.UpdateTestDesc("Tester sent " + Illegalpackets.Count + " consecutive EPT packets.");

                            // The helper sets sub-result 3 from the list of all EPT packets in the
                            // phase, using the limits 5000 and 3000.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestresult2, Illegalpackets, 5000, 3000);

                            qITest.AddTest(qITestresult2);

                            // Need to verify t-terminate timing
                            QIPhaseControl qIPhaseControl_SC = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.QIphase_PMR_SC, qIPhaseControl_PT.index, 1);

                            // The PMR_SC phase is looked for after the power transfer phase's
                            // index; if it is absent, t-terminate is marked Invalid with a
                            // power-not-removed message.
                            if (qIPhaseControl_SC != null)
                            {


                                // Need to verify whether it has removed the signal immediately after the EPT packet
                                QIMsg qIMsg_PCH_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PropChange && x.dStartTime > qIMsg_EPT_pkt.dStartTime);

                                // Like the PCH search above, this Find returns the first match
                                // whose start time is after the last EPT packet; either result may
                                // be null.
                                AssersionMsg qIMsg_Volt_chng = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Vrect_Change && x.dStartTime > qIMsg_EPT_pkt.dStartTime);

                                // lets check whether there is any change in Vrect before PCH packet
                                if (qIMsg_Volt_chng != null)
                                {
                                    // this function gets the last Assersion messages from detphase to min_t_terminate and calcualte the  T terminate 
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestresult1, qIMsg_Volt_chng, qIMsg_EPT_pkt, testCase.m_MeasurementObj);

                                }
                                else
                                {
                                    // let me check  this is fail case (whether it has sent PCH at t_terminate sent packet)
                                    ObjComm.objhelper.GetT_terminate(qITestresult1, qIMsg_PCH_pkt, qIMsg_EPT_pkt, testCase.m_MeasurementObj);
                                }


                                // Need to verify whether power transmission has ended within t-permitted i.e 1min from the sart of CFG packet
                                QIMsg cfg_pack = qIMsg_PCH_pkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType._CFG_1_, MsgCategory._Reserved, 0, qIMsg_PCH_pkt.iMsgInd);

                                // cfg_pack is the CFG packet found before the PCH packet's message
                                // index, or null when there is no PCH. The null-conditional reads
                                // keep X and Y null in those cases.
                                var X = qIMsg_PCH_pkt?.dStartTime;

                                var Y = cfg_pack?.dStartTime;

                                // Nullable subtraction: if X or Y is null, Z is null. For example,
                                // PCH at 75.0 and CFG at 10.0 give Z = 65.
                                double? Z = X - Y;

                                // The limit of 60 matches the 1min in the failure text below.
                                double W = 60;

                                // A lifted comparison with a null Z is false, so the limit check
                                // applies only when both times exist; Z = 65 exceeds 60 and marks
                                // Invalid.
                                if (Z > W && Z != null)
                                {
                                    qITestresult1.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestresult1.UpdateTestResult(TestResult.Invalid);

                                    // The PCH start and the CFG start are mapped as the span of
                                    // this result.
                                    if(cfg_pack != null)
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestresult1, qIMsg_PCH_pkt.GlobalPktIndex, qIMsg_PCH_pkt.dStartTime, cfg_pack.dStartTime);
                                }


                                // Sub-result 2 is added after sub-result 3, whichever t-terminate
                                // path ran.
                                qITest.AddTest(qITestresult1);

                            }

                            else
                            {
                                // No PMR_SC phase after the power transfer phase, so t-terminate
                                // cannot be measured.
                                qITestresult1.UpdateTestDesc("BSUT didn't removed power signal");

                                qITestresult1.UpdateTestResult(TestResult.Invalid);

                                qITest.AddTest(qITestresult1);
                            }

                        }
                        else
                        {
                            // The phase had a CD_Monitoring packet but no EPT packet.
                            qITestresult.UpdateTestResult(TestResult.Invalid);
                            qITestresult.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qITestresult);
                        }
                    }
                    else
                    {
                        // No CD_Monitoring packet in the power transfer phase; the same setup
                        // message as the missing-EPT case is used.
                        qITestresult.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                        qITestresult.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(qITestresult);
                    }
                }
                else
                {
                    // No power transfer phase with an EPT packet was found; only sub-result 1 is
                    // recorded.
                    qITestresult.UpdateTestDesc("BSUT could not enter into Power Transfer phase,Verify the setup and re run");
                    qITestresult.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qITestresult);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are only logged; sub-results added before the throw remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return reply;


        }

        /// <summary>
        /// Builds the two elements waitforvalidMsgs waits on: CD_Monitoring given 1, then
        /// End_Power_Transfer given 2, both with the same decoded value, wrapped in a StatusMessage
        /// given 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            List<StatusMessageElement> lstElements = new List<StatusMessageElement>();

            // Communcation established
            StatusMessageElement PingresponseElement = new StatusMessageElement(MsgType.CD_Monitoring, false, 1, MsgDecodedEnum._CD_Monitoring_STATUS_2298);
            // Operator texts: one for once communication is seen, one asking for coil adjustment
            // while it is awaited.
            PingresponseElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            PingresponseElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";


            lstElements.Add(PingresponseElement);

            // EPT packet sent
            StatusMessageElement packetsendElement = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum._CD_Monitoring_STATUS_2298);

            // The texts refer to EPT/null, although the looped packet carries the random byte.
            packetsendElement.strReceivedExpData = "Tester sent EPT/null data packet.";
            packetsendElement.strNotreceivedExpData = "Tester yet to send EPT/null, please adjust the coil!";

            lstElements.Add(packetsendElement);

            // The list order is CD_Monitoring first, then End_Power_Transfer.
            return new StatusMessage(lstElements, 2);


        }

        /// <summary>
        /// No checks are made before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

/*
 * Runs and checks one negotiation-phase illegal-packet test in which the tester injects
 * illegalType_6e packets. ExecuteTestcase sets the tester's extra bytes and packet spacing,
 * prompts the operator to remove and replace the BSUT, waits for the expected packet, and stores
 * the captured messages as one QIvalidationhelper. ValidateTest must run afterwards. It passes
 * that first helper to ValidateSubTest, which finds the 6e packets in the test-step phase and adds
 * sub-results for the packet's presence, the spacing of repeated packets, T_terminate, and the
 * absence of an SRQ/GP packet. AddStatusMsgs supplies the wait condition used during capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Declares no fields of its own; state passes between ExecuteTestcase and ValidateTest through
    /// the inherited qIvalidationhelpers list and testCase object.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_018  : TCExecutionAbstract
    {
        /// <summary>
        /// Implements TRD_PTX_CPX_V1.3.3 | 4.2.7.(NEG)-ILL-018: Aux Data Transport/6e Timing (with GUI phase interaction)
        /// </summary>
        public override bool ExecuteTestcase()
        {
            Boolean bTestcaseResult = false;

            // Start_Service and Stop_Service bracket the run under the test id, and Stop_Service
            // is reached whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the test is not selected, nothing is captured and nothing is added to
            // qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // These extra bytes are passed to StartTestCase_V_1_3: the byte 0x66, followed by
                // whatever UpdatePayload returns for the illegalType_6e message type.
                List<byte> additionalBytes = new List<byte>() { 0x66 };
                additionalBytes.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.illegalType_6e));


                // This runs first so that the timing and start calls below apply to a tester
                // cleared of the previous test.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The packet-to-packet timing is 78 minus the configured ADT packet length, so a
                // longer packet gives a smaller setting; a length of 20 would give 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_6_Pkt_length);
                // Starts the illegal-packet section of the negotiation phase on the BSUT coil with
                // the extra bytes above; the remaining flags and -1 are passed as they stand.
                ObjComm.StartTestCase_V_1_3(WPC_Phase.Negotiation, CoilType.BSUT, SectionID.S7_x_IllegalPackets,
                    false, royalte: false, additionalBytes, false, -1);
                //USER ACTION - Polling Form - None
                ObjComm.Pol_UserInteractions(TestAction.Remove_BSUT, CoilType.Tester, true, true);
                // Placement is prompted only after removal, so the capture below starts after the
                // BSUT has been put back.
                ObjComm.Pol_UserInteractions(TestAction.Place_BSUT, CoilType.BSUT);

                // Waits for the packet named in AddStatusMsgs, bounded by the one-minute delay
                // parameter, before the captured messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add the test for Validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.BSUT));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bTestcaseResult;
        }

        /// <summary>
        /// Implements TRD_PTX_CPX_V1.3.3 | 4.2.7.(NEG)-ILL-018: Aux Data Transport/6e Timing (with GUI phase interaction)
        /// </summary>
        public override bool ValidateTest()
        {
            Boolean bValidationresult = false;

            // Only the first helper is validated; each run of ExecuteTestcase adds one.
            if (qIvalidationhelpers.Count > 0)
            {
                bValidationresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase captured nothing, for example because the
                // test was not selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bValidationresult;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean bValidationresult = false;
            try
            {

                // All four sub-results are created up front, but each is added to qITest only on
                // the branch that fills it, so a run can report fewer than four.
                QITestResult dataSquence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Auxiliary Data Transport/6e packet", 1);
                QITestResult Tterminate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_terminate", 2);

                QITestResult SRQ = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/GP packet", 3);
                QITestResult consecutivePackets = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify timing of consecutive ADT packets", 4);

                // Locates the test-step phase that holds the injected packets; if none is found,
                // only the failed packet sub-result is reported.
                QIPhaseControl objAuxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PhaseTestStep, 0, 0, MsgType.Undefined_0x00);

                if (objAuxPhase != null)
                {

                    // Whether a 6e packet is present in that phase alone decides whether the
                    // packet sub-result passes.
                    QIMsg testGenIllPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(objAuxPhase, MsgType.illegalType_6e, 1);

                    if (testGenIllPacket != null)
                    {
                        dataSquence.UpdateTestResult(TestResult.PASS);
                        dataSquence.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(testGenIllPacket.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(dataSquence, testGenIllPacket.GlobalPktIndex, testGenIllPacket.dStartTime, testGenIllPacket.dStopTime);
                        qITest.AddTest(dataSquence);


                        // Collects every 6e packet in the phase in list order; the reported window
                        // runs from the first packet's start to the last packet's stop.
                        var consecutivePacketsSeq = objAuxPhase.qIMsgs.FindAll(x => x.msgType == MsgType.illegalType_6e);

                        if (consecutivePacketsSeq.Count > 0)
                        {
                            // From here on, the last 6e packet, not the first one found, is the
                            // reference point for the T_terminate searches.
                            testGenIllPacket = consecutivePacketsSeq.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(consecutivePackets, consecutivePacketsSeq.First().GlobalPktIndex, consecutivePacketsSeq.First().dStartTime, consecutivePacketsSeq.Last().dStopTime);
                        }
                        else
                            testGenIllPacket = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(consecutivePackets, consecutivePacketsSeq);
                        // The helper checks the sequence's timing with the arguments 60 and 20,
                        // and the sub-result is added even when the sequence is empty.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(consecutivePackets, consecutivePacketsSeq, 60, 20);
                        qITest.AddTest(consecutivePackets);



                        //check for adt_6e processing
                        QIPhaseControl objPTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TestProcessing, objAuxPhase.index, 1);

                        // If no processing phase follows the test-step phase, T_terminate is
                        // reported as a Warning instead of being measured.
                        if (objPTphase != null)
                        {
                            // If no CFG packet follows the illegal packet, cfgmsg is null and the
                            // ping tag lookup and the detach gap check below are skipped.
                            QIMsg cfgmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CFG_PACKET_Chirp && x.dStartTime > testGenIllPacket.dStartTime);
                            // Each search takes the first match after the reference packet's
                            // start. A coil-voltage assertion takes precedence over the CFG packet
                            // as the end point of T_terminate.
                            AssersionMsg coilvg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.None_1009 && x.dStartTime > testGenIllPacket.dStartTime);
                            if (coilvg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, coilvg, testGenIllPacket, testCase.m_MeasurementObj);
                            }
                            else if (cfgmsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Tterminate, cfgmsg, testGenIllPacket, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither end point found, T_terminate cannot be measured and
                                // fails.
                                Tterminate.UpdateTestDesc("Could not find CFG packet after ADT/6e packet, verify setup and re-run");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }

                            // Searches back from the CFG packet's message index for the last ping
                            // tag before it.
                            QIMsg taglast = cfgmsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Tag_0x51, MsgCategory.QiPing, 0, cfgmsg.iMsgInd);

                            // For example, a CFG packet starting at 75 with the last ping tag at
                            // 10 gives a gap of 65. That is above 60, so T_terminate is
                            // overwritten with FAIL even if the measurement passed; the message
                            // treats 60 as one minute.
                            if (cfgmsg != null && cfgmsg.dStartTime - taglast?.dStartTime > 60)
                            {
                                Tterminate.UpdateTestDesc($"BSUT failed to detach within 1min after the start of CFG packet");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, cfgmsg.GlobalPktIndex, cfgmsg.dStartTime, taglast.dStartTime);

                            }
                            qITest.AddTest(Tterminate);
                        }
                        else
                        {
                            Tterminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            Tterminate.UpdateTestResult(TestResult.Warning);

                            qITest.AddTest(Tterminate);
                        }



                    }
                    else
                    {
                        // If no 6e packet is found, the timing and T_terminate sub-results are
                        // skipped, but the SRQ/GP check below still runs.
                        dataSquence.UpdateTestResult(TestResult.FAIL);
                        dataSquence.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(dataSquence);
                    }

                    // Candidates come from the helper's full message list, not only from the
                    // test-step phase.
                    var allillistpacket = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.None_20);
                    QIMsg TesterIlWait = null;

                    foreach (var item in allillistpacket)
                    {
                        QIMsgElement btest = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Qi_Ext_ID_00);
                        // An extended ID of 1 marks the packet as an SRQ, and the first such
                        // packet ends the scan.
                        if (btest.DecodedVal == 1)
                        {
                            // checking for SRQ in extended ID
                            TesterIlWait = item;
                            SRQ.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(TesterIlWait.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ, TesterIlWait.GlobalPktIndex, TesterIlWait.dStartTime, TesterIlWait.dStopTime);

                            break;
                        }
                    }

                    // This is fail case 
                    if (TesterIlWait != null)
                        SRQ.UpdateTestResult(TestResult.FAIL);


                    // This is pass case 
                    else
                    {
                        // If no SRQ packet appears anywhere in the capture, the ADT packets took
                        // its place, which is the expected outcome.
                        SRQ.UpdateTestResult(TestResult.PASS);
                        SRQ.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(SRQ);




                }
                else
                {
                    dataSquence.UpdateTestResult(TestResult.FAIL);
                    dataSquence.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/6e packet ,Verify the setup and rerun");
                    qITest.AddTest(dataSquence);
                }

            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id and stack trace. Sub-results already
                // added stay in qITest, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, testCase.TestId.ToString() + "--> " + "ValidateTest()" + ex?.ToString());
            }
            return bValidationresult;
        }

        /// <summary>
        /// Builds the wait condition for waitforvalidMsgs: a single element watching for
        /// illegalType_6e, with texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement;
            statusMessageElement = new StatusMessageElement(MsgType.illegalType_6e, false, msgDecodedEnum: MsgDecodedEnum.Qi_Min_Power_Level_8);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/6e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements);
        }
    }
}

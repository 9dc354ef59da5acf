/*
 * Runs and checks one negotiation-phase illegal-packet test in which the tester injects
 * illegalType_6o packets. ExecuteTestcase sets the extra bytes and packet spacing, prompts the
 * operator to remove and replace the BSUT, waits for the expected packet, and keeps the captured
 * messages in one QIvalidationhelper. ValidateTest has to follow: it hands that first helper to
 * ValidateSubTest, which finds the 6o packets in the test-step phase and adds sub-results for
 * packet presence, repeated-packet spacing, T_terminate, and the absence of an SRQ/GP packet.
 * AddStatusMsgs provides the wait condition used during capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Declares no fields; ExecuteTestcase and ValidateTest share data only through the inherited
    /// qIvalidationhelpers list and testCase object.
    /// </summary>
    class TEST_PTX_CPX_NEG_S07_ILL_019  : TCExecutionAbstract
    {
        /// <summary>
        /// Implements TRD_PTX_CPX_V1.3.3 | 4.2.7.(NEG)-ILL-019: Aux Data Transport/6o Timing (with GUI phase interaction)
        /// </summary>
        public override bool ExecuteTestcase()
        {
            Boolean bTestcaseResult = false;

            // The service is started and stopped under the test id, and the stop call runs even
            // when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected test captures nothing and adds no helper for validation.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The bytes sent with the test start are the byte 0x67, followed by the
                // UpdatePayload output for illegalType_6o.
                List<byte> additionalBytes = new List<byte>() { 0x67 };

                additionalBytes.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.illegalType_6o));

                // This runs before the timing and start calls so that they act on a tester cleared
                // of the previous test.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The setting is 78 minus the configured ADT packet length; a length of 20, for
                // example, would give 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_6_Pkt_length);
                // Starts the illegal-packet section on the BSUT coil with the bytes above; the
                // other flags and -1 are passed unchanged.
                ObjComm.StartTestCase_V_1_3(WPC_Phase.Negotiation, CoilType.BSUT, SectionID.S7_x_IllegalPackets,
                    false, royalte: false, additionalBytes, false, -1);
                //USER ACTION - Polling Form - None
                ObjComm.Pol_UserInteractions(TestAction.Remove_BSUT, CoilType.Tester, true, true);
                // The operator is asked to place the BSUT only after removing it, so the capture
                // covers the re-placement.
                ObjComm.Pol_UserInteractions(TestAction.Place_BSUT, CoilType.BSUT);

                // Waits for the packet described by AddStatusMsgs, bounded by the one-minute delay
                // parameter, before the messages are collected.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Add the test for Validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.ALL, CoilType.BSUT));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return bTestcaseResult;
        }

        /// <summary>
        /// Implements TRD_PTX_CPX_V1.3.3 | 4.2.7.(NEG)-ILL-019: Aux Data Transport/6o Timing (with GUI phase interaction)
        /// </summary>
        public override bool ValidateTest()
        {
            Boolean bValidationresult = false;

            // Only the first stored helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                bValidationresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Nothing was captured, for instance because the test was not selected.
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

                // Each sub-result reaches qITest only on the branch that fills it, so fewer than
                // four may be reported.
                QITestResult dataSquence = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Auxiliary Data Transport/6o packet", 1);
                QITestResult Tterminate = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure T_terminate", 2);

                QITestResult SRQ = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/GP packet", 3);
                QITestResult consecutivePackets = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify timing of consecutive ADT packets", 4);

                // Finds the test-step phase with the injected packets; without it, only the failed
                // packet sub-result is added.
                QIPhaseControl objAuxPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PhaseTestStep, 0, 0, MsgType.Undefined_0x00);

                if (objAuxPhase != null)
                {

                    // Finding a 6o packet in the phase is all that is needed for the packet
                    // sub-result to pass.
                    QIMsg testGenIllPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(objAuxPhase, MsgType.illegalType_6o, 1);

                    if (testGenIllPacket != null)
                    {
                        dataSquence.UpdateTestResult(TestResult.PASS);
                        dataSquence.UpdateTestDesc("Tester sent ADT/6o packet at " + StaticHelpers.FormatTime(testGenIllPacket.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(dataSquence, testGenIllPacket.GlobalPktIndex, testGenIllPacket.dStartTime, testGenIllPacket.dStopTime);
                        qITest.AddTest(dataSquence);


                        // Gathers every 6o packet in the phase; the reported window spans from the
                        // first packet's start to the last packet's stop.
                        var consecutivePacketsSeq = objAuxPhase.qIMsgs.FindAll(x => x.msgType == MsgType.illegalType_6o);

                        if (consecutivePacketsSeq.Count > 0)
                        {
                            // The last 6o packet replaces the first one found as the reference for
                            // the searches below.
                            testGenIllPacket = consecutivePacketsSeq.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(consecutivePackets, consecutivePacketsSeq.First().GlobalPktIndex, consecutivePacketsSeq.First().dStartTime, consecutivePacketsSeq.Last().dStopTime);
                        }
                        else
                            testGenIllPacket = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(consecutivePackets, consecutivePacketsSeq);
                        // The helper checks the spacing with the arguments 60 and 20, and the
                        // sub-result is added even when no packets were collected.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(consecutivePackets, consecutivePacketsSeq, 60, 20);
                        qITest.AddTest(consecutivePackets);



                        //check for adt_6o processing
                        QIPhaseControl objPTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TestProcessing, objAuxPhase.index, 1);

                        // If no processing phase follows, T_terminate becomes a Warning without
                        // being measured.
                        if (objPTphase != null)
                        {
                            // If no CFG packet follows, cfgmsg is null and the CFG gap check
                            // below is skipped.
                            QIMsg cfgmsg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CFG_PACKET_Chirp && x.dStartTime > testGenIllPacket.dStartTime);
                            // Each search takes the first match after the reference start; the
                            // coil-voltage assertion is preferred over the CFG packet as the end
                            // point of T_terminate.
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
                                // With no end point found, T_terminate fails.
                                Tterminate.UpdateTestDesc("Could not find CFG packet after ADT/6o packet, verify setup and re-run");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }

                            // Walks back from the CFG packet's message index to the last ping tag
                            // before it.
                            QIMsg taglast = cfgmsg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Tag_0x51, MsgCategory.QiPing, 0, cfgmsg.iMsgInd);

                            // This is a lifted comparison: if cfgmsg or taglast is null, the
                            // difference is null and the test is false. Otherwise a CFG packet at
                            // 80 after a ping tag at 15 gives 65, above 60, so T_terminate is
                            // forced to FAIL.
                            if (cfgmsg?.dStartTime - taglast?.dStartTime > 60)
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
                        // If no 6o packet is found, the timing and T_terminate sub-results are
                        // skipped, while the SRQ/GP check still runs.
                        dataSquence.UpdateTestResult(TestResult.FAIL);
                        dataSquence.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(dataSquence);
                    }

                    // Searches the helper's whole message list, not just the test-step phase.
                    var allillistpacket = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.None_20);
                    QIMsg TesterIlWait = null;

                    foreach (var item in allillistpacket)
                    {
                        QIMsgElement btest = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.Qi_Ext_ID_00);
                        // An extended ID value of 1 identifies an SRQ, and the first one found
                        // stops the loop.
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
                        // With no SRQ in the capture, the ADT packets replaced it as expected.
                        SRQ.UpdateTestResult(TestResult.PASS);
                        SRQ.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(SRQ);




                }
                else
                {
                    dataSquence.UpdateTestResult(TestResult.FAIL);
                    dataSquence.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/6o packet ,Verify the setup and rerun");
                    qITest.AddTest(dataSquence);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and stack trace; sub-results already
                // added remain, and the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.StackTrace, testCase.TestId.ToString() + "--> " + "ValidateTest()" + ex?.ToString());
            }
            return bValidationresult;
        }


        /// <summary>
        /// Builds a single-element wait condition for illegalType_6o, with texts for the received
        /// and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement;
            statusMessageElement = new StatusMessageElement(MsgType.illegalType_6o, false, msgDecodedEnum: MsgDecodedEnum.Qi_Min_Power_Level_8);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/6o data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);
            return new StatusMessage(statusMessageElements);
        }
    }
}

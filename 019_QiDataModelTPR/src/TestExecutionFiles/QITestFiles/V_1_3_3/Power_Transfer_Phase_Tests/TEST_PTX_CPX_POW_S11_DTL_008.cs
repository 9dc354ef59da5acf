/*
 * Runs a power transfer test that inserts an ADC/reserved packet, then grades the capture in four
 * rounds of the RP, CE, ADC pattern. ExecuteTestcase builds the payload (0x25, a shifted reserved
 * header, one random byte), starts coil 6, waits for a CE and an ADC, and stores the capture.
 * ValidateTest then gives the first stored helper to ValidateSubTest, which adds a phase result,
 * an ADC result and two results per round. Each round checks that RP carried reserved value 0,
 * that the pattern matched cleanly, and that the BSUT replied to the ADC with DID or CR.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using AppFrameWork;
    using System;
    using TelroTra;
    using QiDataResultsModel;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Keeps the chosen reserved header in a field; the communication object, testCase and helper
    /// list are inherited.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_008 : TCExecutionAbstract
    {
        //Defining list to store Reserved Headers of ADC Data packets
        List<byte> adcReservedHeader = new List<byte>();

        /// <summary>
        /// The returned flag is false on every path; results flow through qIvalidationhelpers
        /// instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool expectedResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, Stop_Service still runs but no capture is stored for
            // validation.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // To get Reserved Header from 0 to 7
                adcReservedHeader = ObjComm.objhelper.getrandomADCReserved(1);

                //2. Defining random data as part of ADC/DID
                List<byte> listSpData = new List<byte> { 0x25 };

                // 3. Construct ADC/reserved data packet message
                byte dataHeader = (byte)(adcReservedHeader.First() << 3 | 0x00);
                List<byte> sp = ObjComm.objhelper.getrandomData(1);
                // The header byte holds the reserved value shifted left three: for example 3 << 3
                // = 24, so bits 0 to 2 stay clear.
                listSpData.Add(dataHeader);
                listSpData.AddRange(sp);

                CoilType coil = CoilType.COIL_6;
                // The list built above becomes the inserted payload for the PowerPhaseInserts
                // section under spec 1.3.3; the remaining positional arguments are passed as they
                // stand.
                ObjComm.StartTestCase_V_1_3(
                    3,
                    coil,
                    SectionID.PowerPhaseInserts,
                    true,
                    true,
                    listSpData,
                    false,
                    -1,
                    true,
                    0,
                    false,
                    false,
                    -1,
                    QISpecVersion.QISpec_1_3_3);

                ObjComm.Pol_UserInteractions(TestAction.WaitTestMonitoring, CoilType.COIL_1);
                // The start prompt comes before the message wait, and both use coil 6; the prior
                // monitoring prompt names coil 1.
                ObjComm.Pol_UserInteractions(TestAction.ClickStartButton, coil);
                // The wait is bounded by the two-minute delay and watches the elements returned by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only entry 0 of qIvalidationhelpers is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.UABSGntestSpec109, coil));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return expectedResult;
        }

        public override bool ValidateTest()
        {
            bool validationResult = false;
            // If no capture was stored, the test is marked unable to complete and the tester is
            // told to verify the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                // The verdict lives in TestResultObject after this call; the returned flag is
                // always false.
                validationResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return validationResult;
        }

        /// <summary>
        /// Each failed stage adds its own unable-to-complete result and stops. A full pass through
        /// all stages adds ten results: phase, ADC, then a sequence and response pair for each of
        /// four rounds.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool validationResult = false;

            try
            {
                QITestResult PowerTransfer = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult sendADC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADC/reserved Packet", 2);
                // These two are placeholders; each loop round builds fresh results 3 and 4 with
                // ordinal names like "first" and "second".
                QITestResult wPT_RP_0_CE_ADC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult ADC_Desc = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADC/reserved Packet", 4);

                // Requires a power transfer phase with a received ADC. After that, all power
                // transfer messages are gathered into one phase, and the later lookups read from
                // it.
                QIPhaseControl iQipc = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control, -1, MsgDecodedEnum.Rcvd);

                if (iQipc != null)
                {
                    //-- get all PT phase messages into one list
                    iQipc = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);

                    PowerTransfer.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowerTransfer);

                    // The first ADC packet in the merged phase supplies the time shown in result
                    // 2.
                    QIMsg iQImsg = ObjComm.objhelper.GetExpectedPacketfromPhase(iQipc, MsgType.Auxiliary_Data_Control, 1);

                    if (iQImsg != null)
                    {
                        sendADC.UpdateTestResult(TestResult.PASS);
                        sendADC.UpdateTestDesc("Tester sent ADC/reserved packet at " + StaticHelpers.FormatTime(iQImsg.dStartTime, Units.mS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sendADC, iQImsg.GlobalPktIndex, iQImsg.dStartTime, iQImsg.dStopTime);
                        qITest.AddTest(sendADC);

                        List<MsgType> messagesPatternToVerify = new List<MsgType>() { MsgType.RPT_MSG, MsgType.Control_Error, MsgType.Auxiliary_Data_Control };
                        List<MsgType> ulist = null;

                        //Verifying whole sequence i.e, RP/0 CE ADC for 4 times
                        for (int i = 0; i < 4; i++)
                        {
                            // Round i asks for the i-th occurrence of RP, CE, ADC; ulist comes
                            // back with it for the check below.
                            List<QIMsg> sequenceOfPackets = ObjComm.objhelper.GetQImsgSequencefromList(iQipc.qIMsgs, messagesPatternToVerify, out ulist, i, true);

                            //Creating newOb for next instance
                            wPT_RP_0_CE_ADC = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            ADC_Desc = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADC Packet", 4);

                            // A null or wrong-length sequence goes to the else branch; exactly
                            // three packets are needed to index into the list.
                            if (sequenceOfPackets?.Count == messagesPatternToVerify.Count)
                            {
                                //Reserved bits has to be a constant value RFU(1,2,3) of RP Message, so fetching bits between 7 to 4 = 0
                                if (sequenceOfPackets[0].msgType == MsgType.RPT_MSG)
                                {
                                    // The RP message's reserved bits must decode to 0; if not, the
                                    // decoded value is named in the text and the round cannot
                                    // complete.
                                    var VerifyReserved = ObjComm.objhelper.GetQIdecodedElement(sequenceOfPackets[0].iMsgElements, MsgDecodedEnum.ReservedBit);

                                    // The first packet's timing is attached here, and the pass
                                    // branch below attaches it again after setting its verdict.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(wPT_RP_0_CE_ADC, sequenceOfPackets[0].GlobalPktIndex, sequenceOfPackets[0].dStartTime, sequenceOfPackets[0].dStopTime);

                                    if (VerifyReserved.ParamValue == 0)
                                    {
                                        wPT_RP_0_CE_ADC.UpdateTestResult(TestResult.PASS);
                                        wPT_RP_0_CE_ADC.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(sequenceOfPackets.First().dStartTime, Units.mS));
                                    }
                                    else
                                    {
                                        wPT_RP_0_CE_ADC.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                                        wPT_RP_0_CE_ADC.UpdateTestDesc("Tester sent RP/" + VerifyReserved.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(sequenceOfPackets.First().dStartTime, Units.mS));
                                    }
                                }

                                // More than one ulist entry overrides the RP/0 verdict set just
                                // above; a pass does not replace an RP value other than 0.
                                if (ulist.Count > 1)
                                {
                                    wPT_RP_0_CE_ADC.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                                    wPT_RP_0_CE_ADC.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC");
                                }
                                else if (wPT_RP_0_CE_ADC.TestResult != TestResult.TEST_CANT_COMPLETE)
                                {
                                    wPT_RP_0_CE_ADC.UpdateTestResult(TestResult.PASS);
                                    wPT_RP_0_CE_ADC.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC at " + StaticHelpers.FormatTime(sequenceOfPackets.First().dStartTime, Units.mS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(wPT_RP_0_CE_ADC, sequenceOfPackets.First().GlobalPktIndex, sequenceOfPackets.First().dStartTime, sequenceOfPackets.First().dStopTime);
                                }

                                // The ADC packet of this round is the one whose reply is looked up
                                // in the whole merged phase.
                                var VerifyADC = sequenceOfPackets.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                if (VerifyADC != null)
                                {
                                    var iValidtMsg = ObjComm.objhelper.GetQImessageResponse(iQipc.qIMsgs, VerifyADC, MsgDecodedEnum.Rcvd);

                                    if (iValidtMsg != null)
                                    {
                                        // Only DID or CR counts as a correct reply; any other type
                                        // is a fail, reported with its name and time.
                                        if (iValidtMsg.msgType == MsgType.DID_MSG || iValidtMsg.msgType == MsgType.CR_MSG)
                                            ADC_Desc.UpdateTestResult(TestResult.PASS);
                                        else
                                            ADC_Desc.UpdateTestResult(TestResult.FAIL);

                                        ADC_Desc.UpdateTestDesc("BSUT generated " + iValidtMsg.msgType.ToString() + " response for ADC packet at " + StaticHelpers.FormatTime(iValidtMsg.dStartTime, Units.mS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADC_Desc, iValidtMsg.GlobalPktIndex, iValidtMsg.dStartTime, iValidtMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // If no reply is found, the text uses the ADC's own start
                                        // time.
                                        ADC_Desc.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                                        ADC_Desc.UpdateTestDesc("No Response is observed for ADC packet at " + StaticHelpers.FormatTime(VerifyADC.dStartTime, Units.mS));
                                    }
                                }
                            }
                            else
                            {
                                // A short or missing sequence leaves the response result unable to
                                // complete without its own text.
                                wPT_RP_0_CE_ADC.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                                wPT_RP_0_CE_ADC.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC for " + StaticHelpers.nthDescription(i + 1) + " time.");

                                ADC_Desc.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                            }
                            // Two results are added per round regardless of outcome, so four
                            // rounds add eight.
                            qITest.AddTest(wPT_RP_0_CE_ADC);
                            qITest.AddTest(ADC_Desc);
                        }
                    }
                    else
                    {
                        // With no ADC packet present, the rounds are skipped and only result 2
                        // records it.
                        sendADC.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                        sendADC.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                        qITest.AddTest(sendADC);
                    }
                }
                else
                {
                    // With no matching phase, result 1 is the only entry, worded as a missing ADC
                    // packet.
                    PowerTransfer.UpdateTestResult(TestResult.TEST_CANT_COMPLETE);
                    PowerTransfer.UpdateTestDesc("Tester unable to send ADC/reserved data packet.");
                    qITest.AddTest(PowerTransfer);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id; earlier results stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return validationResult;
        }

        /// <summary>
        /// Builds the wait list for ExecuteTestcase: CE at position 1 and ADC at position 2, each
        /// with prompts for arrived and not yet arrived.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement mestab2 = new StatusMessageElement(MsgType.Control_Error, false, 1);
            mestab2.strReceivedExpData = "Tester establishes Communication with BSUT.";
            mestab2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgs.Add(mestab2);

            StatusMessageElement mestab1 = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, 2);
            mestab1.strReceivedExpData = "Tester sent ADC data packet.";
            mestab1.strNotreceivedExpData = "Tester yet to send ADC, please adjust the coil!";
            msgs.Add(mestab1);

            // The 2 passed here equals the number of elements in the list.
            return new StatusMessage(msgs, 2);

        }
    }
}

/*
 * Drives the tester on the AA coil with custom data that includes a byte marked RP3. It then
 * checks the change to RP/3 in the Power Transfer phase and the BSUT's replies. ExecuteTestcase
 * builds the custom bytes, starts the run and stores one capture. ValidateSubTest requires a Power
 * Transfer phase with an RP/3 packet and swaps in the phase GetMaxPhaseMsgs picks for PropRP
 * packets. It then adds a phase row, an RP/0-to-RP/3 transition row from ReplacementOfRPPacket,
 * and a row rating replies to the last five RP/3 packets, newest first.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using TelbeTix;
    using System;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// This Test procedure verifies RPP packet in Power Transfer Phase
    /// </summary>
    class TEST_PTX_CPX_POW_S13_RPX_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> customData = new List<byte>();
                // The list created above is replaced by the bytes EnumDecodeV_1_3 returns for this
                // test id, and the RP3 byte and further data are appended to it in that order.
                customData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_POW_S13_RPX_001, -1);
                customData.Add(0x03);                       //RP3
                // The output of getrandomData(2) goes after the RP3 byte.
                customData.AddRange(ObjComm.objhelper.getrandomData(2));
                CoilType coilap = CoilType.AA;
                // The custom byte list is passed in this slot, where the RP/1 and RP/2 tests pass
                // null.
                ObjComm.StartTestCase_V_1_3(31, coilap, SectionID.Power_Transfer_Phase, false, true, customData, false, -1, true, 0, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ResetBSult, CoilType.TPR_1A, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.StartTest, coilap, true, true, false);
                // Waits on the status list that expects an RP/3 PropRP packet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MainTestCase, coilap));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnRetVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                QITestResult qITest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Power Transfer Phase", (int)TreeLevel.Level_1);
                QITestResult qITest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP/3 packet", (int)TreeLevel.Level_2);
                QITestResult qITest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify Response of RP/3 packets", (int)TreeLevel.Level_3);
                // A null means there is no Power Transfer phase with at least one PropRP packet
                // decoding to 3. The phase row is then Not Tested and nothing else is checked.
                QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.PropRP, 3, MsgDecodedEnum.ReceivedPowerModes, false);
                if (qIPhase != null)
                {
                    // The phase just checked is replaced by the one GetMaxPhaseMsgs picks for
                    // PropRP packets. Every later check, including the reply lookup, works on this
                    // phase.
                    qIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.PropRP);
                    qITest1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest1, true);
                    // Adds one Level_2 row, checking for an RP/0 followed by
                    // an RP/3.
                    ReplacementOfRPPacket(qITest2, qIPhase, 0, 3, qITest);
                    // Collects RP/3 packets in capture order. A packet with no ReceivedPowerModes
                    // element is skipped by the check below.
                    List<QIMsg> msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.PropRP);
                    List<QIMsg> similarMsgs = new List<QIMsg>();
                    foreach (QIMsg item in msgs)
                    {
                        QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.ReceivedPowerModes);
                        if (element != null && element.DecodedVal == 3)
                            similarMsgs.Add(item);
                    }
                    //below we are verifying only last 5 RPP.
                    if (similarMsgs.Count >= 5)
                    {
                        // Walks backwards over the last five RP/3 packets. For example, with 7
                        // packets j runs 7, 6, 5, 4, 3 and reads indexes 6 down to 2, so the
                        // newest packet is checked first.
                        for (int j = similarMsgs.Count; j > similarMsgs.Count - 5; j--)
                        {
                            // Replies are searched within the chosen phase only, whereas the RP/1
                            // and RP/2 tests search the whole capture.
                            QIMsg respMsg = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, similarMsgs[j - 1], MsgDecodedEnum.Type);
                            if (respMsg != null)
                            {
                                // Any reply type other than ACK or Unknown counts as Fail here,
                                // including types the other tests leave unrated.
                                if (respMsg?.msgType == MsgType.ACK || respMsg?.msgType == MsgType.Unknown)
                                    qITest3.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest3.UpdateTestResult(TestResult.FAIL);

                                // This text shows the reply's time, while the no-reply text below
                                // shows the RP/3 packet's time.
                                qITest3.UpdateTestDesc($"Response observed for RP/3 packet at {StaticHelpers.FormatTime(respMsg.dStartTime, Units.SECONDS)} is {respMsg.msgType.ToString()}", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest3, respMsg.GlobalPktIndex, respMsg.dStartTime, respMsg.dStopTime);
                            }
                            else
                            {
                                // The walk stops at the first packet that does not pass, so this
                                // result replaces any Pass of a newer packet and is kept.
                                qITest3.TestResult = TestResult.NotTested;
                                qITest3.UpdateTestDesc($"BSUT failed to send response for RP/3 packet at {StaticHelpers.FormatTime(similarMsgs[j - 1].dStartTime, Units.SECONDS)}", -1);
                            }
                            // If all five pass, the row's text and timing come from the oldest of
                            // the five, since it is updated last.
                            if (qITest3.TestResult != TestResult.PASS) break;
                        }
                    }
                    else
                    {
                        // Fewer than five RP/3 packets gives Not Tested without checking any
                        // reply, even if some were answered.
                        qITest3.UpdateTestResult(TestResult.NotTested);
                        qITest3.UpdateTestDesc("Tester failed to send atleast 5 RP/3 data packets.", -1);
                    }
                    // The reply row is added in both branches, so a found phase always ends with
                    // three rows when ReplacementOfRPPacket adds its own.
                    qITest.AddTest(qITest3, true);
                }
                else
                {
                    qITest1.UpdateTestResult(TestResult.NotTested);
                    qITest1.UpdateTestDesc($"BSUT could not enter into Power Transfer Phase with atleast one RP/3 packet.", -1);
                    qITest.AddTest(qITest1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and rows added before the throw stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DB_Host2Fw, $"{testCase.TestId}--> ValidateTest(){ex}");
            }
            return retVal;
        }

        /// <summary>
        /// Steps through adjacent PropRP pairs looking for First_Mode followed by Second_Mode,
        /// adding one result row for the first match or the last pair; the flag is always false.
        /// </summary>
        public bool ReplacementOfRPPacket(QITestResult testobj, QIPhaseControl qIPhase, int First_Mode, int Second_Mode, QITestResult mainTestRes)
        {
            bool retVal = false;
            // Uses every PropRP packet of the phase, whatever its mode. Pairs are therefore
            // adjacent in the PropRP sequence, not in the full message list.
            List<QIMsg> msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.PropRP);
            // Stops one short because each step also reads msgs[i + 1]. With fewer than two PropRP
            // packets the loop never runs and no row is added.
            for (int i = 0; i < msgs.Count - 1; i++)
            {
                // The testobj parameter is replaced on each step, so the row passed in is never
                // added; only the row of the last step reached is.
                testobj = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify RP/3 packet", (int)TreeLevel.Level_2);
                var decodedValue1 = ObjComm.objhelper.GetQIdecodedElement(msgs[i].iMsgElements, MsgDecodedEnum.ReceivedPowerModes);
                // When decodedValue1 is null, the ?. comparison is false, so a packet without the
                // element counts as a non-First_Mode packet.
                if (decodedValue1?.DecodedVal == First_Mode)
                {
                    var decodedValue2 = ObjComm.objhelper.GetQIdecodedElement(msgs[i + 1].iMsgElements, MsgDecodedEnum.ReceivedPowerModes);
                    if (decodedValue2?.DecodedVal == Second_Mode)
                    {
                        testobj.UpdateTestResult(TestResult.PASS);
                        testobj.UpdateTestDesc($"Tester sent RP/{Second_Mode} at {StaticHelpers.FormatTime(msgs[i + 1].dStartTime, Units.SECONDS)}", -1);
                        // The index comes from the First_Mode packet, while the timing comes from
                        // the following Second_Mode packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testobj, msgs[i].GlobalPktIndex, msgs[i + 1].dStartTime, msgs[i + 1].dStopTime);
                        // Stops at the first matched pair.
                        break;
                    }
                    else
                    {
                        testobj.UpdateTestResult(TestResult.NotTested);
                        testobj.UpdateTestDesc($"Tester failed to send RP/{Second_Mode} packet, Verify the set up and rerun.", -1);
                    }
                }
                else
                {
                    // Without a match, each step overwrites the row. For example, with modes 0, 3
                    // wanted and packets 0, 1, 2, the last pair (1, 2) leaves "failed to send
                    // RP/0".
                    testobj.UpdateTestResult(TestResult.NotTested);
                    testobj.UpdateTestDesc($"Tester failed to send RP/{First_Mode} packet, Verify the set up and rerun.", -1);
                }
            }
            // Mirrors the loop bound: two or more packets means at least one step ran and testobj
            // holds a new row.
            if (msgs.Count > 1)
                mainTestRes.AddTest(testobj, true);
            return retVal;
        }
        public StatusMessage AddStatusMsgs()
        {
            // Same two-element status list as the other RP tests, except that the PropRP element
            // expects ReceivedPowerModes 3.
            List<StatusMessageElement> lst = new List<StatusMessageElement>
            {
                new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Type, null){strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"},
                new StatusMessageElement(MsgType.PropRP, false, 2, MsgDecodedEnum.ReceivedPowerModes, 3) {strReceivedExpData = "Tester sent RP/3 data packet.", strNotreceivedExpData = "Tester yet to send RP/3 data packet, please adjust the coil!"},
            };
            StatusMessage sMsg = new StatusMessage(lst, 2);
            return sMsg;
        }
    }
}

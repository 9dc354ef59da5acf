/*
 * Runs and grades a power transfer check in which the tester must send high-resolution received
 * power (RP) packets whose HI_DONE_POWER_TRANSFER field decodes to 6. ExecuteTestcase starts the
 * service and sends the setup bytes. It then prompts for a power cycle and coil placement, waits
 * for the messages from AddStatusMsgs, and stores the capture in a validation helper. ValidateTest
 * hands the first stored helper to ValidateSubTest. That method adds up to three sub-results:
 * whether the power transfer phase held a mode 6 packet, whether a mode 0 packet was directly
 * followed by a mode 6 packet (via ReplacementOfRPPacket), and whether the last five mode 6
 * packets were acknowledged. ExecuteTestcase must run before ValidateTest, because in this class
 * it is what fills qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataModelTPR;

//CPX_POW_S13_RPX_003
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_RPX_003 : TCExecutionAbstract
    {
        /// <summary>
        /// To Excute the test case 
        /// </summary>
        /// <returns>Always returns false</returns>
        public override bool ExecuteTestcase()
        {
            bool bExcuteTc = false;
            // The service is started and later stopped even when the case is not selected. In that
            // case nothing is added to qIvalidationhelpers here.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region write testscript
                List<byte> lstEnumbytes = new List<byte>();
                // The setup list is the encoded restart-power request followed by one fixed byte
                // and two random bytes. It is handed in that order to StartTestCase_V_1_3.
                lstEnumbytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RestartPower_Before_Pmc_Ext_Min_255);
                lstEnumbytes.Add(0X06);
                lstEnumbytes.AddRange(ObjComm.objhelper.getrandomData(2));
                // This coil type drives the case start, the placement prompt and the tag on the
                // captured messages, so changing it affects all three.
                CoilType coilType = CoilType.ThirdParty_PMC_Coil;
                ObjComm.StartTestCase_V_1_3(31, coilType, SectionID.Power_Transfer_Phase, false, true, lstEnumbytes);
                //execution guidelines
                ObjComm.Pol_UserInteractions(TestAction.Power_Off_Power_on, CoilType.TPMU_RTS_Coil, true);
                ObjComm.Pol_UserInteractions(TestAction.Adjust_Coil_PosOVP, coilType, true);
                // Waits with the two-minute delay parameter for the two messages from
                // AddStatusMsgs. The gathered messages are then read with Getupdatedmsgs and
                // wrapped in a single helper that has no compliance subtest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bExcuteTc;
        }
        /// <summary>
        /// To Validate the test case 
        /// </summary>
        /// <returns>Return true when validation is successful </returns>
        public override bool ValidateTest()
        {
            bool bValC = false;
            // Only the first helper is checked. An empty list is reported as Not Tested with a
            // hint to verify the setup.
            if (qIvalidationhelpers.Count > 0)
            {
                bValC = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Runs once ValidateSubTest has added its sub-results, and feeds the object's
                // current TestResult back into it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Not_Tested_NT);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bValC;
        }
        /// <summary>
        /// Validate the Sub Test message (RP/6 Data packet)
        /// </summary>
        /// <param name="qITest"> qi result object</param>
        /// <param name="qIvalidationhelper"> validation helper </param>
        /// <returns></returns>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blValid = false;
            try
            {
                // Sub-results 1 to 3 cover phase entry, the change from mode 0 to mode 6, and the
                // responses to the last five mode 6 packets. Sub-result 1 is added on both
                // branches below, sub-result 3 only after the phase check passes.
                QiDataResultsModel.QITestResult qiResult = new QiDataResultsModel.QITestResult
                    (testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult qiResulti = new QiDataResultsModel.QITestResult
                   (testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/6 packet", 2);
                QiDataResultsModel.QITestResult qiResultj = new QiDataResultsModel.QITestResult
                   (testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of RP/6 packets", 3);
                // Serves only as a presence check: non-null means the power transfer phase holds
                // an RP packet decoding to 6. The phase is then swapped for the one
                // GetMaxPhaseMsgs returns, and all later checks read its messages.
                QIPhaseControl _QIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg
                    (qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP, 6, MsgDecodedEnum.HI_DONE_POWER_TRANSFER, false);
                if (_QIPhase != null)
                {
                    _QIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP);
                    qiResult.UpdateTestResult(TestResult.Passed_PA);
                    qITest.AddTest(qiResult);
                    // Records one sub-result for the RP list, expecting a mode 0
                    // packet followed directly by a mode 6 packet.
                    ReplacementOfRPPacket(qiResulti, _QIPhase, 0, 6, qITest);
                    //1. RP6 packet validate
                    List<QIMsg> ListofRP6packets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_QIPhase.qIMsgs, MsgType.HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP);
                    // Filters the RP packets down to those whose HI_DONE_POWER_TRANSFER value
                    // decodes to 6, keeping list order. Packets without that element are left out.
                    List<QIMsg> Lstpackets = new List<QIMsg>();
                    foreach (QIMsg rp6packets in ListofRP6packets)
                    {
                        QIMsgElement expectedValue = ObjComm.objhelper.GetQIdecodedElement(rp6packets.iMsgElements, MsgDecodedEnum.HI_DONE_POWER_TRANSFER);
                        if (expectedValue != null && expectedValue.DecodedVal == 6)
                            Lstpackets.Add(rp6packets);
                    }
                    // Fewer than five mode 6 packets means no response walk, and sub-result 3 is
                    // marked Not Tested.
                    if (Lstpackets.Count >= 5)
                    {
                        //Responnse For Last 5 pcakets
                        for (int j = Lstpackets.Count; j > Lstpackets.Count - 5; j--)
                        {
                            // Checks the last five mode 6 packets, newest first. For 6 packets, j
                            // goes 6, 5, 4, 3, 2, so indices 5 down to 1 are examined.
                            QIMsg rp6_response = ObjComm.objhelper.GetQImessageResponse(_QIPhase.qIMsgs, Lstpackets[j - 1], MsgDecodedEnum.SystemManagment_InnterfaceDecode);
                            if (rp6_response != null)
                            {
                                // An ACK of either kind counts as a pass and any other response is
                                // a critical failure. The walk stops at the first packet that does
                                // not pass, so its result is kept.
                                if (rp6_response != null && (rp6_response.msgType == MsgType.NEGOTIOATION_PHASE_ACK || rp6_response.msgType == MsgType.Config_Phase_Acknowledgement))
                                    qiResultj.UpdateTestResult(TestResult.Passed_PA);
                                else
                                    qiResultj.UpdateTestResult(TestResult.FailedCritical_FC);
                                // The text and timing refer to the response packet rather than to
                                // the RP packet it answers.
                                qiResultj.UpdateTestDesc("Response observed for RP/6 packet at " + StaticHelpers.FormatTime(rp6_response.dStartTime, Units.abYYToLast) + " is " + rp6_response.msgType);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiResultj, rp6_response.GlobalPktIndex, rp6_response.dStartTime, rp6_response.dStopTime);
                            }
                            else
                            {
                                // No response gives Not Tested, not a failure, and the break below
                                // stops the walk at this packet.
                                qiResultj.UpdateTestResult(TestResult.Not_Tested_NT);
                                qiResultj.UpdateTestDesc("BSUT failed to send response for RP/6 packet at " + StaticHelpers.FormatTime(Lstpackets[j - 1].dStartTime,Units.abYYToLast  ));

                            }
                            // The same result is overwritten on every step. When all five pass, it
                            // ends up describing the oldest of the five, which is checked last.
                            if (qiResultj.TestResult != TestResult.Passed_PA) break;
                        }
                    }
                    else
                    {
                        qiResultj.UpdateTestResult(TestResult.Not_Tested_NT);
                        qiResultj.UpdateTestDesc("Tester failed to send atleast 5 RP/6 data packets.");
                    }
                    // Sub-result 3 is added regardless of its outcome.
                    qITest.AddTest(qiResultj);
                }
                else
                {
                    // With no mode 6 packet in the phase, only sub-result 1 is added, as Not
                    // Tested, and the other two checks do not run.
                    qiResult.UpdateTestResult(TestResult.Not_Tested_NT);
                    qiResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with atleast one RP/6 packet.");
                    qITest.AddTest(qiResult);
                }

            }
            catch (Exception ex)
            {
                // An exception is only written to the debug log. Sub-results added before it
                // remain on qITest, and the method returns its initial value.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return blValid;
        }
        /// <summary>
        ///  Verifies the replacement of RP packets
        /// </summary>
        /// <param name="testobj"> test object</param>
        /// <param name="qIPhase"> qi phase</param>
        /// <param name="First_Mode"> first power mode</param>
        /// <param name="Second_Mode"> second power mode</param>
        /// <param name="mainObj"> main test object </param>
        /// <returns></returns>
        public bool ReplacementOfRPPacket(QiDataResultsModel.QITestResult testobj, QIPhaseControl qIPhase, int First_Mode, int Second_Mode, QiDataResultsModel.QITestResult mainObj)
        {
            bool status = false;
            // Takes every RP packet of the phase, of any mode, so neighbours can be compared. The
            // bound stops one short of the end because each step also reads element i + 1.
            List<QIMsg> listofRPPacket = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP);
            for (int i = 0; i < listofRPPacket.Count - 1; i++)
            {
                QIMsgElement isFirstPacket = ObjComm.objhelper.GetQIdecodedElement(listofRPPacket[i].iMsgElements, MsgDecodedEnum.HI_DONE_POWER_TRANSFER);
                // Each step builds a fresh result, and only the last one built reaches the main
                // result.
                testobj = new QiDataResultsModel.QITestResult
                     (testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/6 packet", 2);
                // Example with modes 0, 6, 6 and a second mode of 6. At i = 0 the pair 0, 6
                // matches, so the result passes and the loop breaks before i = 1.
                if (isFirstPacket != null && isFirstPacket.DecodedVal == First_Mode)
                {
                    QIMsgElement isSecondPacket = ObjComm.objhelper.GetQIdecodedElement(listofRPPacket[i + 1].iMsgElements, MsgDecodedEnum.HI_DONE_POWER_TRANSFER);
                    if (isSecondPacket != null && isSecondPacket.DecodedVal == Second_Mode)
                    {
                        testobj.UpdateTestResult(TestResult.Passed_PA);
                        testobj.UpdateTestDesc("Tester sent RP/" + Second_Mode + " at " + StaticHelpers.FormatTime(listofRPPacket[i + 1].dStartTime, Units.abYYToLast));
                        // The index, start and stop times all come from the second packet of the
                        // pair.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testobj, listofRPPacket[i + 1].GlobalPktIndex, listofRPPacket[i + 1].dStartTime, listofRPPacket[i + 1].dStopTime);
                        // Stops at the first matched pair.
                        break;
                    }
                    else
                    {
                        // If no pair ever matches, the result added is the one from the last pair
                        // checked (i = Count - 2). Its text depends on which mode was wrong there.
                        testobj.UpdateTestResult(TestResult.Not_Tested_NT);
                        testobj.UpdateTestDesc("Tester failed to send RP/" + Second_Mode + " packet, Verify the set up and rerun.");
                    }
                }
                else
                {
                    testobj.UpdateTestResult(TestResult.Not_Tested_NT);
                    testobj.UpdateTestDesc("Tester failed to send RP/" + First_Mode + " packet, Verify the set up and rerun.");
                }
            }
            // With zero or one RP packet the loop body never runs and no sub-result 2 is added.
            if (listofRPPacket.Count > 1)
                mainObj.AddTest(testobj);
            return status;
        }
        /// <summary>
        /// To add the status message 
        /// </summary>
        /// <returns> list of status messages</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the two messages the wait in ExecuteTestcase looks for: the link being set
            // up, then an RP packet whose HI_DONE_POWER_TRANSFER field decodes to 6. Each has one
            // text for when it is seen and one for when it is still missing.
            List<StatusMessageElement> listStatusMessageElement = new List<StatusMessageElement>();
            StatusMessageElement Msg2 = new StatusMessageElement(MsgType.PING_PHASE_OR_NEGOTIATION_PHASE, false, 1, MsgDecodedEnum.SystemManagment_InnterfaceDecode);
            Msg2.strReceivedExpData = "Tester establishes Communication with BSUT.";
            Msg2.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listStatusMessageElement.Add(Msg2);
            StatusMessageElement Msg3 = new StatusMessageElement(MsgType.HI_RESOLUTION_RECEIVED_POWER_PACKET_RPP, false, 2, MsgDecodedEnum.HI_DONE_POWER_TRANSFER, 6);
            Msg3.strReceivedExpData = "Tester sent RP/6 data packet.";
            Msg3.strNotreceivedExpData = "Tester yet to send RP/6 data packet, please adjust the coil!";
            listStatusMessageElement.Add(Msg3);
            StatusMessage statusMessage = new StatusMessage(listStatusMessageElement, 2);
            return statusMessage;
        }
    }
}

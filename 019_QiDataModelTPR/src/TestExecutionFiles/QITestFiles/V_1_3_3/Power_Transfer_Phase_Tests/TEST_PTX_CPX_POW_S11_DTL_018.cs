/*
 * Runs one Qi power-transfer test case in which the tester injects an ADT/5o data packet, then
 * grades the captured messages. ExecuteTestcase brackets the run with Start_Service and
 * Stop_Service. In between it passes the packet bytes to the start call, prompts communication
 * start and an API request, waits for messages and stores the capture as a QIvalidationhelper.
 * ValidateTest passes the first stored helper to ValidateSubTest. That method grades phase
 * presence and packet presence, then four rounds of the RP, CE, ADT/5o sequence with the BSUT
 * reply to each ADT/5o. Validation depends on execution having filled qIvalidationhelpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Linq.Expressions;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ObjComm, testCase, qIvalidationhelpers and Map_TestResult_Index_Timing are used without
    /// being declared here, so they come from TCExecutionAbstract.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_018 : TCExecutionAbstract
    {
        /// <summary>
        /// Set from UpdatePayload in ExecuteTestcase; starts as an empty list so it is never null
        /// before then.
        /// </summary>
        List<byte> payload = new List<byte>();
        #region Public Methods
        /// <summary>
        /// The capture step runs only when the test is selected. The service is started and stopped
        /// in both cases.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // UpdatePayload is given the ADT/5o type byte, the same value placed at the head
                // of the packet.
                payload = ObjComm.objhelper.UpdatePayload((byte)MsgType.ADTFive_ero_Packet);

                List<byte> ADTPacket = new List<byte>();
                // Byte 0 is the ADT/5o message type and the payload bytes follow. The list is
                // handed to StartTestCase_V_1_3 as the packet to send.
                ADTPacket.Add((byte)MsgType.ADTFive_ero_Packet);
                ADTPacket.AddRange(payload);

                // One coil value is reused by the start call, the API-request prompt and the
                // stored helper, keeping the capture tied to the coil under test.
                CoilType tarCoil = CoilType.DefaultProductionCoilInUnitUnderTest;

                //To Start the test case
                ObjComm.StartTestCase_V_1_3(3, tarCoil,
                                     SectionID.B_Power_Transfer_Phase_Packets, true, true, ADTPacket,
                                     false, -1, true, 0, false, false, -1);
                // Communication start is prompted with the reference-coil type before the API
                // request on the target coil. AddStatusMsgs tracks these same two steps as
                // progress conditions.
                ObjComm.Pol_UserInteractions(TestAction.CommunicationStart, CoilType.SameProductionCoilasReferenceCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.APiRequest, tarCoil, true, true);

                //Waiting for  qi messages 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The capture is taken after waitforvalidMsgs returns, so it holds what arrived
                // within that wait. default(ComplianceSubtestEnum) means no particular subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), tarCoil));
            }
            //To Stop the test case
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;

        }
        public override bool ValidateTest()
        {
            bool retVal = false;

            // Only index 0 is validated. An empty list skips ValidateSubTest and marks the case
            // Invalid with a re-run message.
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }
        /// <summary>
        /// Each sub-result is added to qITest as it is graded. A missing phase adds only sub-test
        /// 1, and a missing ADT/5o packet adds sub-tests 1 and 2 only.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;

            try
            {
                // Titles start with the spec test ID so each sub-result can be traced to this
                // case.
                QITestResult qITestSub1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult qITestSub2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5o Packet", 2);
                QITestResult qITestSub3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Inserted Packet sequence", 3);
                QITestResult qITestSub4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/5o Packet", 4);

                //Get Selected Coil Phase data

                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl,
                Phase_Type.Step_11__Power_Transfer, MsgType.ADTFive_ero_Packet, -1, MsgDecodedEnum.PacketCode);

                //if Power Transfer Phase has reached
                if (qIPhaseControl != null)
                {
                    // After the first lookup confirms the phase holds the packet, the phase
                    // GetMaxPhaseMsgs returns replaces it. All later searches use that phase's
                    // messages.
                    qIPhaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Step_11__Power_Transfer, MsgType.ADTFive_ero_Packet);

                    // Sub-test 1 depends only on the phase being found; later checks never regrade
                    // it.
                    qITestSub1.UpdateTestResult(TestResult.PASS);
                    
                    qITest.AddTest(qITestSub1);

                    //checking if expected packet is observed or not within Power Transfer Phase
                    QIMsg qIMsgExp = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.ADTFive_ero_Packet, 1);

                    // No ADT/5o packet in the phase grades sub-test 2 Invalid and skips the loop,
                    // so sub-tests 3 and 4 are not added.
                    if (qIMsgExp != null)
                    {
                        qITestSub2.UpdateTestResult(TestResult.PASS);
                        qITestSub2.UpdateTestDesc("Tester sent ADT/5o packet at " +StaticHelpers.FormatTime(qIMsgExp.dStartTime, Units.mSec),-1);
                        // Links sub-test 2 to the packet's global index and its start and stop
                        // times.
                        Map_TestResult_Index_Timing(qITestSub2, qIMsgExp.GlobalPktIndex, qIMsgExp.dStartTime,
                                                            qIMsgExp.dStopTime);

                        qITest.AddTest(qITestSub2);
                        // A round is treated as found only when the search returns three messages,
                        // one per entry here: RP response, Control Error, ADT/5o.
                        List<MsgType> tarPktseq = new List<MsgType>() {
                                    MsgType.LRPDataLayer_PacketResponse_Erp_Packet,
                                    MsgType.Control_Error,
                                    MsgType.ADTFive_ero_Packet
                                    };
                        // Receives, per search call, the packet types not found in that round. It
                        // is only inspected when all three were returned.
                        List<MsgType> checkMissingPkts = null;
                        // Four rounds, i = 0 to 3. The search gets i, and nthDescription gets i +
                        // 1, so i = 0 yields the first ordinal and i = 3 the fourth. Each round
                        // adds one sub-test 3 and one sub-test 4, eight in all.
                        for (int i = 0; i < 4; i++)
                        {
                            List<QIMsg> tarMsgs_ADT = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, tarPktseq, out checkMissingPkts, i, true);

                            // New sub-results are made every round so grades from an earlier round
                            // cannot leak into a later one.
                            qITestSub3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(i + 1) + " Inserted Packet sequence", 3);
                            qITestSub4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(i + 1) + " ADT/5o Packet", 4);

                            //If all the 3 packets are recived in the corresponding sequence, 
                            if (tarMsgs_ADT?.Count == tarPktseq.Count)
                            {
                                // If the first match is the RP response, its decoded ID gives the
                                // first grade. NoErrorRepeated means PASS noted as RP/0; any other
                                // ID means Invalid with the decoded value in the text.
                                if (tarMsgs_ADT[0].msgType == MsgType.LRPDataLayer_PacketResponse_Erp_Packet)
                                {
                                    QIMsgElement idElement = ObjComm.objhelper.GetQIdecodedElement(tarMsgs_ADT[0].iMsgElements, MsgDecodedEnum.ID);

                                    //Map the packet sent to the test result index. 
                                    //Should be used in the creation of test visualizer to highlight the packet. 
                                    Map_TestResult_Index_Timing(qITestSub3, tarMsgs_ADT[0].GlobalPktIndex,
                                                                             tarMsgs_ADT[0].dStartTime,
                                                                             tarMsgs_ADT[0].dStopTime);
                                    if (idElement.ParamValue == (byte)ErrorResponseValue.NoErrorRepeated)
                                    {                                        
                                        qITestSub3.UpdateTestResult(TestResult.PASS);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " +
                                                                           StaticHelpers.FormatTime(tarMsgs_ADT.First().dStartTime, Units.mSec), -1);
                                    }
                                    else
                                    {
                                        qITestSub3.UpdateTestResult(TestResult.Invalid);
                                        qITestSub3.UpdateTestDesc("Tester sent RP/" + idElement.DecodedVal+ " in the sequence, at " +
                                                                           StaticHelpers.FormatTime(tarMsgs_ADT.First().dStartTime, Units.mSec), -1);

                                    }
                                    
                                }
                                // Runs after the RP check. More than one missing packet type gives
                                // INVALID, otherwise PASS unless the RP grade was INVALID.
                                if (checkMissingPkts.Count > 1)
                                {
                                    qITestSub3.UpdateTestResult(TestResult.Invalid);
                                    qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5o", -1);
                                }

                                else if (qITestSub3.TestResult != TestResult.Invalid)
                                {
                                    // Example: RP ID NoErrorRepeated with no missing types keeps
                                    // PASS but replaces the RP description and mapping with the
                                    // whole-sequence ones. A wrong RP ID with no missing types
                                    // skips this branch, so the Invalid grade and its text remain.
                                    qITestSub3.UpdateTestResult(TestResult.PASS);
                                    qITestSub3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADT/5o at " +                                                                       
                                                                       StaticHelpers.FormatTime(tarMsgs_ADT.First().dStartTime, Units.mSec), -1);

                                    //Map the packet sent to the test result index. 
                                    //Should be used in the creation of test visualizer to highlight the packet. 
                                    Map_TestResult_Index_Timing(qITestSub3, tarMsgs_ADT.First().GlobalPktIndex,
                                                                       tarMsgs_ADT.First().dStartTime,
                                                                       tarMsgs_ADT.First().dStopTime);


                                }

                                // The ADT/5o packet is taken from the three matches by type. The
                                // reply search then runs over every message in the phase.
                                QIMsg qIMsgADT = tarMsgs_ADT.Find(x => x.msgType == MsgType.ADTFive_ero_Packet);

                                if (qIMsgADT != null)
                                {
                                    var result = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, qIMsgADT, MsgDecodedEnum.PacketCode);

                                    if (result != null)
                                    {
                                        // An ACK of either variant gives PASS, and a NACK of
                                        // either variant gives FAIL. Any other reply type keeps
                                        // the grade from creation, though the reply is still
                                        // described and mapped below.
                                        if (result.msgType == MsgType.ContinueACKDataLayer_Packet ||
                                                                result.msgType == MsgType.ContinueACKDataLayer_Packet_alt)
                                            qITestSub4.UpdateTestResult(TestResult.PASS);
                                        else if (result.msgType == MsgType.ContinueNACKDataLayer_Packet ||
                                                                result.msgType == MsgType.ContinueNACKDataLayer_AltPkt)
                                            qITestSub4.UpdateTestResult(TestResult.FAIL);

                                        qITestSub4.UpdateTestDesc("BSUT generated " + result.msgType + " response for ADT/5o packet at" +
                                                                            (StaticHelpers.FormatTime(result.dStartTime, Units.mSec)), -1);

                                        Map_TestResult_Index_Timing(qITestSub4, result.GlobalPktIndex,
                                                                                result.dStartTime, result.dStopTime);
                                    }
                                    else
                                    {
                                        // A matched ADT/5o packet that gets no reply is Invalid,
                                        // reported at the packet's start time.
                                        qITestSub4.UpdateTestResult(TestResult.Invalid);
                                        qITestSub4.UpdateTestDesc("No Response is observed for ADT/5o packet at " +
                                                                           (StaticHelpers.FormatTime(qIMsgADT.dStartTime,Units.mSec)),-1);
                                    }
                                }
                            }
                            else
                            {
                                // A null result or a count other than three lands here (?. turns a
                                // null into a false comparison). Both sub-tests become Invalid;
                                // only sub-test 3 is given text.
                                qITestSub3.UpdateTestResult(TestResult.Invalid);
                                qITestSub3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADT/5o for " + StaticHelpers.nthDescription(i + 1) +
                                             " time.", -1);

                                qITestSub4.UpdateTestResult(TestResult.Invalid);
                            }

                            // Added on every path, so each round contributes exactly two results.
                            qITest.AddTest(qITestSub3);
                            qITest.AddTest(qITestSub4);

                        }

                    }
                    else
                    {
                        qITestSub2.UpdateTestResult(TestResult.Invalid);
                        qITestSub2.UpdateTestDesc("Tester unable to send ADT/5o data packet.", -1);

                        qITest.AddTest(qITestSub2);
                    }
                }
                else
                {
                    qITestSub1.UpdateTestResult(TestResult.Invalid);
                    qITestSub1.UpdateTestDesc("Tester unable to send ADT/5o data packet.", -1);

                    qITest.AddTest(qITestSub1);
                }
               
            }
          
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID and swallowed. Results added before the
                // throw are kept, and retVal is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{testCase.TestId}--> ValidateTest()" + ex);

            }
            return retVal;
        }

        /// <summary>
        /// Supplies the two progress conditions waitforvalidMsgs watches in ExecuteTestcase. A
        /// Control Error packet shows communication has started, and an ADT/5o packet shows the
        /// tester sent it; each carries a seen and a not-yet-seen message.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // To send this status message to Update the Required conditions in the progress bar 

            List<StatusMessageElement> sME = new List<StatusMessageElement>();

            StatusMessageElement sM_CommStart1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PacketCode);
            sM_CommStart1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sM_CommStart1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            sME.Add(sM_CommStart1);

            StatusMessageElement sM_APIreq2 = new StatusMessageElement(MsgType.ADTFive_ero_Packet, false, 2, MsgDecodedEnum.PacketCode);
            sM_APIreq2.strReceivedExpData = "Tester sent ADT/5o data packet.";
            sM_APIreq2.strNotreceivedExpData = "Tester yet to send ADT/5o, please adjust the coil!";
            sME.Add(sM_APIreq2);


            // The list keeps build order: the communication condition first, then the ADT/5o
            // condition.
            return new StatusMessage(sME, 2);
        }
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }
        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
        #endregion
    }

}

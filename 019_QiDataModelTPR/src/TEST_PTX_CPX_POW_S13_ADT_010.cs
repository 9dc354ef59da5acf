/*
 * Runs the power-transfer-phase check for the ADT/5o packet, built on MsgType.AirTestResult_Odd.
 * ExecuteTestcase starts the tester looping that packet with a random payload, prompts for coil
 * placement, waits on the status list from AddStatusMsgs, and appends the captured messages to
 * qIvalidationhelpers. ValidateTest validates only the first capture, through ValidateSubTest,
 * which adds indexed sub-results to the test case's result object. The two calls share state only
 * through that list, so validation depends on a prior execution. If the test case is not selected,
 * nothing is captured and the result is NOT_PERFORMED.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
    {
        class TEST_PTX_CPX_POW_S13_ADT_010 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool result = false;

                // Stop_Service at the end runs whether or not the selection check below passes, so
                // the service is always stopped again.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<QiPacket> listofPackets = new List<QiPacket>();
                    //Change the msg type according to the requirement
                    QiPacket PktToSend_1 = new QiPacket(3, 0x0, 0x57);
                    // The value 0x57 given to UpdatePayload is the same one given to the packet
                    // constructor, and the two must stay in step.
                    PktToSend_1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x57));
                    PktToSend_1.PreambleCount = 0;
                    PktToSend_1.enableRandomPayload = true;
                    listofPackets.Add(PktToSend_1);

                    CoilType coilTypeUnderTest = CoilType.ExportCoil;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    //Start the loop in Neg Phase
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.NumeratedMode, listofPackets);
                    // The test is started after the loop is configured. The first prompt then
                    // names the import coil and the second names the export coil under test.
                    ObjComm.StartTestCase_V_1_3(24, coilTypeUnderTest);
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Rx_Skip_Ping, CoilType.ImportCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_Rx_In_Tx, coilTypeUnderTest);

                    // Getupdatedmsgs is read only after this wait ends, so the capture reflects
                    // what arrived while it ran.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Only element 0 of qIvalidationhelpers is ever validated, so adding more
                    // captures here changes nothing downstream.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoTest, coilTypeUnderTest));
                }
                ObjComm.Stop_Service(testCase.TestId);
                return result;
            }

            public override bool ValidateTest()
            {
                bool result = false;

                // Zero captures means ExecuteTestcase stored nothing, so the test is marked
                // NOT_PERFORMED with a setup hint instead of being validated.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Sub-results from the first capture go into the test case's own
                    // TestResultObject. Its current TestResult is then passed back into
                    // UpdateTestResult.
                    result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }

                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_PERFORMED);
                    testCase.TestResultObject.UpdateTestDesc(@"Could not capture complete messages, verify setup and re-run");
                }
                return result;
            }

            /// <summary>
            /// Checks run in a fixed sequence: power transfer, then the first ADT/5o packet's
            /// timing against EPT, then each packet's reply, then the reply window. Each missing
            /// prerequisite adds a single NOT_PERFORMED entry and stops the deeper checks. An
            /// exception is logged and swallowed, and sub-results added before it remain in qITest.
            /// </summary>
            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool result = false;
                try
                {
                    // Sub-result indices are 1 for power transfer, 2 for the packet check, 3 for
                    // each reply and 4 for the reply window.
                    QITestResult PowerTrfResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                    QITestResult ProprietaryDataResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5o packet", 2);
                    QITestResult ResponseResult = null;
                    QITestResult ResponseTimingResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5o response packets timing", 4);

                    // This result serves only as an existence check. It is overwritten by
                    // GetMaxPhaseMsgs on the next line, and that phase's messages feed everything
                    // below.
                    QIPhaseControl PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.AirTestResult_Odd);
                    if (PTPhase != null)
                    {
                        PTPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.AirTestResult_Odd);

                        PowerTrfResult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(PowerTrfResult);


                        //To verift 1s timing between RP0 and expected packet
                        QIMsg EPT = ObjComm.objhelper.GetExpectedQIMessage(PTPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.PowerTransfer);

                        if (EPT != null)
                        {
                            //Verifying the time limit between RP0 and received packet
                            QIMsg msg_Rx_4 = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.AirTestResult_Odd, MsgCategory.TestCommand, 0, EPT.iMsgInd);

                            // msg_Rx_4 was looked up across the whole capture, not only the phase,
                            // with EPT's iMsgInd passed to anchor the search.
                            if (msg_Rx_4 != null)
                            {
                                // Strict comparisons on both sides: with EPT at 20.0 s, a packet
                                // at 23.5 s passes, while one at exactly 21.0 s or 25.0 s is
                                // NOT_PERFORMED rather than FAIL.
                                if (msg_Rx_4.dStartTime < EPT.dStartTime + 5 && msg_Rx_4.dStartTime > EPT.dStartTime + 1)
                                    ProprietaryDataResult.UpdateTestResult(TestResult.PASS);
                                else
                                    ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ProprietaryDataResult.UpdateTestDesc("ADT/5o packet is sent at " + StaticHelpers.FormatTime(msg_Rx_4.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(EPT.dStartTime + 1, Units.SECONDS) + "~" + StaticHelpers.FormatTime(EPT.dStartTime + 5, Units.SECONDS) + " ]");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ProprietaryDataResult, msg_Rx_4.GlobalPktIndex, msg_Rx_4.dStartTime, msg_Rx_4.dStopTime);
                                qITest.AddTest(ProprietaryDataResult);
                            }
                            else
                            {
                                ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ProprietaryDataResult.UpdateTestDesc("Tester failed to send ADT/5o data packet.");
                                qITest.AddTest(ProprietaryDataResult);
                            }

                            // These packets come from the phase messages only. Five are required
                            // because the loop reads msgs[0] to msgs[4].
                            List<QIMsg> msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhase.qIMsgs, MsgType.AirTestResult_Odd);
                            if (msgs.Count >= 5)
                            {
                                int msgi = 1;
                                //To verify 3s exactly for each ADT is not expected hence considering 2s as approximate

                                for (int cc = 0; cc < 5; cc++)
                                {
                                    // Skipping cc == 4 limits the gap checks to pairs 0-1, 1-2,
                                    // 2-3 and 3-4, so exactly five packets never index msgs[5].
                                    // ProprietaryDataResult is the result passed to each check.
                                    if (cc != 4)
                                        ObjComm.objhelper.validateTimingbetweenMsgs(ProprietaryDataResult, msgs[cc], msgs[cc + 1], 3, false, 2);

                                    //to capture the response (NAK/ACK) generation of ADT packet

                                    ResponseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/5o packet", 3);

                                    // ResponseResult is rebuilt on each pass, so each of the five
                                    // packets adds its own index-3 entry. The reply search covers
                                    // the phase messages.
                                    QIMsg resMsg = ObjComm.objhelper.GetQImessageResponse(PTPhase.qIMsgs, msgs[cc], MsgDecodedEnum.RecievedPropietaryData);
                                    if (resMsg != null)
                                    {
                                        // Because && binds tighter than ||, an ACK or an ADT_ACK
                                        // reply passes, and any other type is a FAIL.
                                        if (resMsg != null && resMsg.msgType == MsgType.ACK || resMsg != null && resMsg.msgType == MsgType.ADT_ACK)
                                            ResponseResult.UpdateTestResult(TestResult.PASS);
                                        else
                                            ResponseResult.UpdateTestResult(TestResult.FAIL);

                                        ResponseResult.UpdateTestDesc("Response generated for ADT/5o data packet is " + resMsg.msgType + " at " + StaticHelpers.FormatTime(resMsg.dStartTime, Units.SECONDS));

                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ResponseResult, resMsg.GlobalPktIndex, resMsg.dStartTime, resMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // Without a reply the entry is NOT_PERFORMED, and the
                                        // packet's own start time is reported since no reply time
                                        // exists.
                                        ResponseResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        ResponseResult.UpdateTestDesc("No response is generated for ADT/5o data packet at " + StaticHelpers.FormatTime(msgs[cc].dStartTime, Units.SECONDS));
                                    }
                                    qITest.AddTest(ResponseResult);
                                }

                                List<QIMsg> AckTime = new List<QIMsg>();
                                #region To verify the timing of 5 responses for odd packet is less than 60 seconds
                                foreach (QIMsg msg in msgs)
                                {
                                    // Every packet in msgs is checked here, not just the first
                                    // five, and replies are searched in the whole capture rather
                                    // than the phase.
                                    QIMsg resMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.RecievedPropietaryData);
                                    if (resMsg != null)
                                        AckTime.Add(resMsg);
                                }
                                if (AckTime.Count >= 5)
                                {
                                    // The span runs from the first reply found to the fifth. With
                                    // replies at 5.0 s and 64.0 s the 59.0 s span is under 60 and
                                    // no index-4 entry is added. With replies at 5.0 s and 65.0 s
                                    // the span is 60, so NOT_PERFORMED is added.
                                    if ((AckTime[4].dStartTime - AckTime[0].dStartTime) < 60)
                                    {
                                    }
                                    else
                                    {
                                        ResponseTimingResult.UpdateTestDesc("5 responses not received within 60 sec");
                                        ResponseTimingResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        qITest.AddTest(ResponseTimingResult);
                                    }
                                }
                                else
                                {
                                    // Fewer than five replies in the capture gives the same
                                    // NOT_PERFORMED entry as a span of 60 s or more.
                                    ResponseTimingResult.UpdateTestDesc("5 responses not received within 60 sec");
                                    ResponseTimingResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    qITest.AddTest(ResponseTimingResult);
                                }
                                #endregion
                            }
                            else
                            {
                                // Fewer than five packets means no per-packet checks ran, so one
                                // index-3 NOT_PERFORMED entry is added in their place.
                                ResponseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/5o packet", 3);
                                ResponseResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ResponseResult.UpdateTestDesc("Tester unable to send atleast 5 ADT/5o packets");
                                qITest.AddTest(ResponseResult);
                            }
                        }
                        else
                        {
                            // No EPT message means no reference time, so packet timing, replies
                            // and the reply window all go unchecked.
                            ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                            ProprietaryDataResult.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                            qITest.AddTest(ProprietaryDataResult);
                        }
                    }
                    else
                    {
                        // This is the sole entry added when no power-transfer phase carrying
                        // AirTestResult_Odd is found.
                        PowerTrfResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                        PowerTrfResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/5o packets.");
                        qITest.AddTest(PowerTrfResult);
                    }



                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
                }
                return result;
            }

            /// <summary>
            /// Builds the status list passed to waitforvalidMsgs in ExecuteTestcase:
            /// CommandComplete first, then AirTestResult_Odd. Each element carries text for the
            /// received case and the not-yet-received case.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> MsgsElmnt = new List<StatusMessageElement>();
                StatusMessageElement Rx_3 = new StatusMessageElement(MsgType.CommandComplete, false, 1);

                Rx_3.strReceivedExpData = "Tester establishes Communication with BSUT.";
                Rx_3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

                MsgsElmnt.Add(Rx_3);

                StatusMessageElement Rx_4 = new StatusMessageElement(MsgType.AirTestResult_Odd, false, 2);

                Rx_4.strReceivedExpData = "Tester sent ADT/5o data packet.";
                Rx_4.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";
                MsgsElmnt.Add(Rx_4);
                return new StatusMessage(MsgsElmnt, 2);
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
}

/*
 * Checks one power-transfer-phase scenario for the ADT/5e packet. ExecuteTestcase has the tester
 * loop an AirTestResult packet, guides coil placement, waits for the status messages from
 * AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest then passes the first
 * stored capture to ValidateSubTest, which appends numbered sub-results to the test case's result
 * object. ExecuteTestcase must run first. An unselected run leaves the list empty, and validation
 * then reports NOT_PERFORMED.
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
        class TEST_PTX_CPX_POW_S13_ADT_009 : TCExecutionAbstract
        {
            public override bool ExecuteTestcase()
            {
                bool result = false;

                // Paired with the Stop_Service call at the end of the method, which runs even when
                // the test case is not selected.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<QiPacket> listofPackets = new List<QiPacket>();
                    //Change the msg type according to the requirement
                    QiPacket PktToSend_1 = new QiPacket(3, 0x0, 0x56);
                    // The constructor and UpdatePayload get the same 0x56 value, so change them
                    // together.
                    PktToSend_1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x56));
                    PktToSend_1.PreambleCount = 0;
                    PktToSend_1.enableRandomPayload = true;
                    listofPackets.Add(PktToSend_1);

                    CoilType coilTypeUnderTest = CoilType.ExportCoil;
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                    //Start the loop in Neg Phase
                    ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.NumeratedMode, listofPackets);
                    // The test starts only after the packet loop is armed. The next two prompts
                    // use the import coil first, then the export coil under test.
                    ObjComm.StartTestCase_V_1_3(24, coilTypeUnderTest);
                    ObjComm.Pol_UserInteractions(TestAction.Remove_Rx_Skip_Ping, CoilType.ImportCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Adjust_Rx_In_Tx, coilTypeUnderTest);

                    // Messages are fetched only after this wait returns, so the capture holds
                    // whatever arrived during it.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // ValidateTest reads only index 0 of this list, so any further entries would
                    // be ignored.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NoTest, coilTypeUnderTest));
                }
                ObjComm.Stop_Service(testCase.TestId);
                return result;
            }

            public override bool ValidateTest()
            {
                bool result = false;

                // An empty list means ExecuteTestcase captured nothing, so validation is reported
                // as NOT_PERFORMED instead of being attempted.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Only the first capture is validated. Afterwards the object's own current
                    // TestResult is passed back through UpdateTestResult.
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
            /// Sub-results are added in a fixed order: power transfer, then first-packet timing
            /// against EPT, then per-packet responses, then the response window. An early miss adds
            /// one NOT_PERFORMED entry and skips the later checks. Exceptions are logged and
            /// swallowed, and any sub-results already added to qITest stay there.
            /// </summary>
            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {
                bool result = false;
                try
                {
                    // The second argument is the sub-result index: 1 here, 2 for the packet check,
                    // 3 for each response and 4 for the response window.
                    QITestResult PowerTrfResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                    QITestResult ProprietaryDataResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5e packet", 2);
                    QITestResult ResponseResult = null;
                    QITestResult ResponseTimingResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5e response packets timing", 4);

                    // This lookup only tests that such a phase exists. The next line replaces it
                    // with the GetMaxPhaseMsgs phase, whose messages drive every later check.
                    QIPhaseControl PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.AirTestResult);
                    if (PTPhase != null)
                    {
                        PTPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.AirTestResult);

                        PowerTrfResult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(PowerTrfResult);


                        //To verift 1s timing between RP0 and expected packet
                        QIMsg EPT = ObjComm.objhelper.GetExpectedQIMessage(PTPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.PowerTransfer);

                        if (EPT != null)
                        {
                            //Verifying the time limit between RP0 and received packet
                            QIMsg msg_Rx_4 = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.AirTestResult, MsgCategory.TestCommand, 0, EPT.iMsgInd);

                            // msg_Rx_4 was searched in the whole capture, not just the phase, with
                            // EPT's iMsgInd passed to tie the lookup to that message.
                            if (msg_Rx_4 != null)
                            {
                                // Both limits are exclusive. With EPT at 10.0 s, a packet at 12.3
                                // s passes, but one at exactly 11.0 s or 15.0 s is NOT_PERFORMED,
                                // not FAIL.
                                if (msg_Rx_4.dStartTime < EPT.dStartTime + 5 && msg_Rx_4.dStartTime > EPT.dStartTime + 1)
                                    ProprietaryDataResult.UpdateTestResult(TestResult.PASS);
                                else
                                    ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ProprietaryDataResult.UpdateTestDesc("ADT/5e packet is sent at " + StaticHelpers.FormatTime(msg_Rx_4.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(EPT.dStartTime + 1, Units.SECONDS) + "~" + StaticHelpers.FormatTime(EPT.dStartTime + 5, Units.SECONDS) + " ]");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(ProprietaryDataResult, msg_Rx_4.GlobalPktIndex, msg_Rx_4.dStartTime, msg_Rx_4.dStopTime);
                                qITest.AddTest(ProprietaryDataResult);
                            }
                            else
                            {
                                ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ProprietaryDataResult.UpdateTestDesc("Tester failed to send ADT/5e data packet.");
                                qITest.AddTest(ProprietaryDataResult);
                            }

                            // This list is taken from the phase only. Five packets are needed
                            // because the loop below reads msgs[0] through msgs[4].
                            List<QIMsg> msgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTPhase.qIMsgs, MsgType.AirTestResult);
                            if (msgs.Count >= 5)
                            {
                                int msgi = 1;
                                //To verify 3s exactly for each ADT is not expected hence considering 2s as approximate

                                for (int cc = 0; cc < 5; cc++)
                                {
                                    // The cc != 4 guard checks four gaps (0-1 through 3-4) and
                                    // never reads msgs[5], so a list of exactly five is enough.
                                    // ProprietaryDataResult is the result object passed in.
                                    if (cc != 4)
                                        ObjComm.objhelper.validateTimingbetweenMsgs(ProprietaryDataResult, msgs[cc], msgs[cc + 1], 3, false, 2);

                                    //to capture the response (NAK/ACK) generation of ADT packet

                                    ResponseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/5e packet", 3);

                                    // A fresh ResponseResult on each pass gives every one of the
                                    // five packets its own index-3 entry. The reply is looked up
                                    // within the phase messages.
                                    QIMsg resMsg = ObjComm.objhelper.GetQImessageResponse(PTPhase.qIMsgs, msgs[cc], MsgDecodedEnum.RecievedPropietaryData);
                                    if (resMsg != null)
                                    {
                                        // && binds tighter than ||, so either ACK or ADT_ACK
                                        // passes, and any other response type fails.
                                        if (resMsg != null && resMsg.msgType == MsgType.ACK || resMsg != null && resMsg.msgType == MsgType.ADT_ACK)
                                            ResponseResult.UpdateTestResult(TestResult.PASS);
                                        else
                                            ResponseResult.UpdateTestResult(TestResult.FAIL);

                                        ResponseResult.UpdateTestDesc("Response generated for ADT/5e data packet is " + resMsg.msgType + " at " + StaticHelpers.FormatTime(resMsg.dStartTime, Units.SECONDS));

                                        ModuleHelperTPR.Map_TestResult_Index_Timing(ResponseResult, resMsg.GlobalPktIndex, resMsg.dStartTime, resMsg.dStopTime);
                                    }
                                    else
                                    {
                                        // A missing reply is NOT_PERFORMED, and the description
                                        // uses the packet's own start time because there is no
                                        // reply time to show.
                                        ResponseResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                        ResponseResult.UpdateTestDesc("No response is generated for ADT/5e data packet at " + StaticHelpers.FormatTime(msgs[cc].dStartTime, Units.SECONDS));
                                    }
                                    qITest.AddTest(ResponseResult);
                                }

                                List<QIMsg> AckTime = new List<QIMsg>();
                                #region To verify the timing of 5 responses for odd packet is less than 60 seconds
                                foreach (QIMsg msg in msgs)
                                {
                                    // This pass covers every packet in msgs, not only the first
                                    // five, and looks for replies in the whole capture rather than
                                    // the phase.
                                    QIMsg resMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.RecievedPropietaryData);
                                    if (resMsg != null)
                                        AckTime.Add(resMsg);
                                }
                                if (AckTime.Count >= 5)
                                {
                                    // AckTime[0] and AckTime[4] are the first and fifth replies
                                    // found. At 2.0 s and 61.5 s the 59.5 s span is under 60, so
                                    // no index-4 entry is added. At 2.0 s and 62.0 s the span is
                                    // 60, so a NOT_PERFORMED entry is added.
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
                                    // Fewer than five replies in the whole capture is reported the
                                    // same way as a span of 60 s or more.
                                    ResponseTimingResult.UpdateTestDesc("5 responses not received within 60 sec");
                                    ResponseTimingResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                    qITest.AddTest(ResponseTimingResult);
                                }
                                #endregion
                            }
                            else
                            {
                                // With fewer than five packets no per-packet checks run, and one
                                // index-3 NOT_PERFORMED entry is added in their place.
                                ResponseResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/5e packet", 3);
                                ResponseResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                                ResponseResult.UpdateTestDesc("Tester unable to send atleast 5 ADT/5e packets");
                                qITest.AddTest(ResponseResult);
                            }
                        }
                        else
                        {
                            // Without EPT there is no reference time, so packet timing, responses
                            // and the response window are all skipped.
                            ProprietaryDataResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                            ProprietaryDataResult.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                            qITest.AddTest(ProprietaryDataResult);
                        }
                    }
                    else
                    {
                        // This is the only entry added when no power-transfer phase with
                        // AirTestResult is found.
                        PowerTrfResult.UpdateTestResult(TestResult.NOT_PERFORMED);
                        PowerTrfResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/5e packets.");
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
            /// Builds the list given to waitforvalidMsgs in ExecuteTestcase: a CommandComplete
            /// element followed by an AirTestResult element. Each element has text for when it has
            /// been received and for when it has not yet been received.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> MsgsElmnt = new List<StatusMessageElement>();
                StatusMessageElement Rx_3 = new StatusMessageElement(MsgType.CommandComplete, false, 1);

                Rx_3.strReceivedExpData = "Tester establishes Communication with BSUT.";
                Rx_3.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

                MsgsElmnt.Add(Rx_3);

                StatusMessageElement Rx_4 = new StatusMessageElement(MsgType.AirTestResult, false, 2);

                Rx_4.strReceivedExpData = "Tester sent ADT/5e data packet.";
                Rx_4.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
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

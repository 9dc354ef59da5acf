/*
 * Runs a power-transfer test in which the tester loops an ADT/2e packet (message 0x26) with a
 * random payload, then grades how the BSUT handles it from the captured traffic. ExecuteTestcase
 * does the capture. It starts the service, arms the looping packet, walks the operator through
 * coil placement, waits for the conditions built by AddStatusMsgs, and stores the captured
 * messages as a QIvalidationhelper. ValidateTest must run after that, because it passes the first
 * stored helper to ValidateSubTest. ValidateSubTest then checks, in order, entry into the phase,
 * the first ADT/2e's delay after the RP packet, the spacing of and responses to the first five
 * ADT/2e packets, and how quickly five responses arrived.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S13_ADT_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Fills qIvalidationhelpers for ValidateTest to read. The returned flag stays false, and
        /// the outcome is recorded on TestResultObject during validation.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool IstestPassed = false;

            // Starting the service.
            ObjComm.Start_Service(testCase.TestId, null);

            // When the test is not selected, nothing is added to qIvalidationhelpers here, and
            // ValidateTest then has no capture of this run to check.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listofpkts = new List<QiPacket>();
                QiPacket pkt = new QiPacket(3, 0, 0x26, 0);//(msgFieldValue<<8)+ msgnumber;
                pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x26));
                pkt.PreambleCount = 0;
                pkt.enableRandomPayload = true;
                listofpkts.Add(pkt);
                CoilType coiltype = CoilType.Center;
                // Previous test-case state is cleared before the new packet loop is armed and
                // before StartTestCase_V_1_3 begins the session.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // The one-packet list is handed over with the timer loop enabled, so the tester
                // keeps repeating the ADT/2e packet instead of sending it once.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.None, listofpkts);
                ObjComm.StartTestCase_V_1_3(24, coiltype, SectionID.One, true, false, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3);

                // The operator first adjusts the coil with no coil type given, then verifies and
                // runs with the Center coil used for the whole test.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_COIL, CoilType.NONE, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.VERIFY_AND_RUN, coiltype, true, true, false);
                // Waits, using the two-minute delay parameter, for traffic that meets the two ACK
                // conditions from AddStatusMsgs, whose texts tell the operator to adjust the coil
                // while they are unmet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshot of the captured messages, tagged with the coil type; ValidateTest reads
                // only the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coiltype));

            }
            // Stop_Service runs whether or not the test was selected, so every start is paired
            // with a stop.
            ObjComm.Stop_Service(testCase.TestId, null);
            return IstestPassed;
        }

        /// <summary>
        /// With no stored capture, the test fails with a setup message and no sub-checks run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IstestPassed = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-checks attach their results to TestResultObject, and the next line
                // re-applies its current TestResult. The flag returned here comes from
                // ValidateSubTest, which returns false.
                IstestPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return IstestPassed;

        }

        /// <summary>
        /// Adds one QITestResult to qITest for each check made. An exception is logged and not
        /// rethrown, so results added before it stay. The method returns false on every path.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IsSubtestpassed = false;
            try
            {
                QiDataResultsModel.QITestResult enterpt = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", TestResultdataTss.Power_Transfer_Manuf_Proprieatry);
                // Test_RPMsgs holds the result of the RP-to-ADT/2e delay check and also receives
                // the packet-spacing checks further down.
                QiDataResultsModel.QITestResult Test_RPMsgs = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e packet", TestResultdataTss.ValidatemsgType);
                QiDataResultsModel.QITestResult Test_msgResponse = null;
                // Test_Responses is added to qITest only when the five-response check fails.
                QiDataResultsModel.QITestResult Test_Responses = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/2e response packets timing", TestResultdataTss.ValidatePreamble);

                // Looks for a power transfer phase holding ADT/2e traffic. When none exists, the
                // only entry added is a failing phase-entry result.
                QIPhaseControl powertranferphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_2_Even);
                if (powertranferphase != null)
                {
                    // The phase picked by GetMaxPhaseMsgs for ADT/2e replaces the one found above,
                    // and every later phase lookup reads its messages.
                    powertranferphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_2_Even);
                    enterpt.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(enterpt);

                    // The RP packet found here anchors the first ADT/2e check, through its iMsgInd
                    // and dStartTime.
                    QIMsg entertpt = ObjComm.objhelper.GetExpectedQIMessage(powertranferphase.qIMsgs, MsgType.UndefinedForGlobalUse, MsgDecodedEnum.RP, 0);
                    if (entertpt != null)
                    {
                        // Searches the whole capture, not only the phase, for a tester-sent
                        // ADT/2e, with the RP's iMsgInd as the last argument.
                        QIMsg qIMsg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_2_Even, MsgCategory.Tester, 0, entertpt.iMsgInd);
                        if (qIMsg != null)
                        {
                            // Both bounds are exclusive. With the RP starting at 10, a start of
                            // 12.5 passes, while a start of exactly 11 or exactly 15 fails.
                            if (qIMsg.dStartTime < (entertpt.dStartTime + 5) && qIMsg.dStartTime > (entertpt.dStartTime + 1))
                                Test_RPMsgs.UpdateTestResult(TestResult.PASS);
                            else
                                Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                            Test_RPMsgs.UpdateTestDesc("ADT/2e packet is sent at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.MicroSecond) + " Limits[ " + StaticHelpers.FormatTime((entertpt.dStartTime + 1), Units.MicroSecond) + "~" +
                            StaticHelpers.FormatTime((entertpt.dStartTime + 5), Units.MicroSecond) + " ]");
                            // Links this result to the ADT/2e packet's global index and its start
                            // and stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_RPMsgs, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                            qITest.AddTest(Test_RPMsgs);
                        }
                        else
                        {
                            Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                            Test_RPMsgs.UpdateTestDesc("Tester failed to send ADT/2e data packet.");
                            qITest.AddTest(Test_RPMsgs);
                            // Fail case
                        }

                        // All ADT/2e packets in the chosen phase. The spacing and response checks
                        // below need at least five of them.
                        List<QIMsg> qiMsg_ = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powertranferphase.qIMsgs, MsgType.Auxiliary_Data_Transport_2_Even);

                        // checking for 5 pkts
                        if (qiMsg_.Count >= 5)
                        {
                            int pktCnt = 1;
                            // check ADT/2e packet timing limits
                            for (int k = 0; k < 5; k++)
                            {
                                // Only the pairs 0-1 through 3-4 are spaced, so k equal to 4 is
                                // skipped to keep k + 1 within the first five. These results go
                                // onto Test_RPMsgs, which may already be in qITest.
                                if (k != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(Test_RPMsgs, qiMsg_[k], qiMsg_[(k + 1)], 3, false, 2, false);
                                // A new result is built on each pass, so five response entries are
                                // added to qITest.
                                Test_msgResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/2e packet", TestResultdataTss.ValidatemsgType);
                                // Looks for the ACK-decoded response to this packet within the
                                // chosen phase only.
                                QIMsg msgResponse = ObjComm.objhelper.GetQImessageResponse(powertranferphase.qIMsgs, qiMsg_[k], MsgDecodedEnum.ACK);
                                if (msgResponse != null)
                                {
                                    // A DEND or CEP response passes and any other response type
                                    // gives a Warning. When there is no response at all, the else
                                    // branch records a FAIL.
                                    if ((msgResponse != null && msgResponse.msgType == MsgType.DEND) || (msgResponse != null && msgResponse.msgType == MsgType.CEP))
                                        Test_msgResponse.UpdateTestResult(TestResult.PASS);
                                    else
                                        Test_msgResponse.UpdateTestResult(TestResult.Warning);

                                    Test_msgResponse.UpdateTestDesc("Response generated for ADT/2e data packet is " + msgResponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(msgResponse.dStartTime, Units.MicroSecond));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_msgResponse, msgResponse.GlobalPktIndex, msgResponse.dStartTime, msgResponse.dStopTime);
                                    // success case
                                }
                                else
                                {
                                    Test_msgResponse.UpdateTestResult(TestResult.FAIL);
                                    Test_msgResponse.UpdateTestDesc("No response is generated for ADT/2e data packet at " + StaticHelpers.FormatTime(qiMsg_[k].dStartTime, Units.MicroSecond));
                                    // fail case
                                }
                                qITest.AddTest(Test_msgResponse);
                            }

                            //check for 5 pkts response in 60 secs 
                            List<QIMsg> temp_qiMsg_ = new List<QIMsg>();

                            // This pass covers every ADT/2e in the phase, not only the first five,
                            // and searches the whole capture for responses. Missing responses are
                            // dropped, so list positions need not match packet positions.
                            foreach (QIMsg msg in qiMsg_)
                            {
                                QIMsg pkt_ = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg, MsgDecodedEnum.ACK);
                                if (pkt_ != null)
                                    temp_qiMsg_.Add(pkt_);
                            }

                            if (temp_qiMsg_.Count >= 5)
                            {
                                // Measures from the first found response to the fifth. Responses
                                // at 2 and 50 give 48, which is under 60, so no entry is added. A
                                // passing check adds nothing to qITest.
                                if ((temp_qiMsg_[4].dStartTime - temp_qiMsg_[0].dStartTime) < 60)
                                {
                                    // Success
                                }
                                else
                                {
                                    Test_Responses.UpdateTestDesc("5 responses not received within 60 sec");
                                    Test_Responses.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(Test_Responses);
                                }
                            }
                            else
                            {
                                // fail
                                Test_Responses.UpdateTestDesc("5 responses not received within 60 sec");
                                // Fewer than five responses is reported with the same text as five
                                // that came too slowly.
                                Test_Responses.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Test_Responses);
                            }
                        }
                        else
                        {
                            // With fewer than five ADT/2e packets, no spacing or response checks
                            // run, and one failing response entry is added instead.
                            Test_msgResponse = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/2e packet", TestResultdataTss.ValidatemsgType);
                            Test_msgResponse.UpdateTestResult(TestResult.FAIL);
                            Test_msgResponse.UpdateTestDesc("Tester unable to send atleast 5 ADT/2e packets");
                            qITest.AddTest(Test_msgResponse);
                        }
                    }
                    else
                    {
                        // No RP packet was found in the phase, so only this failure is recorded
                        // and every ADT/2e check is skipped.
                        Test_RPMsgs.UpdateTestResult(TestResult.FAIL);
                        Test_RPMsgs.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(Test_RPMsgs);
                        // fail case
                    }
                }
                else
                {
                    enterpt.UpdateTestResult(TestResult.FAIL);
                    enterpt.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/2e packets.");
                    qITest.AddTest(enterpt);
                }

            }
            catch (Exception ex)
            {
                // The exception is written to the debug log with the test id and is not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AppFWErrors, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return IsSubtestpassed;

        }

        /// <summary>
        /// Builds the conditions ExecuteTestcase passes to waitforvalidMsgs: an ACK to a
        /// Specific_Request, then an ACK to ADT/2e. Each condition carries the text shown to the
        /// operator when it is received and when it is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.ACK);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement);

            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_2_Even, false, 2, MsgDecodedEnum.ACK);
            statusMessageElement1.strReceivedExpData = "Tester sent ADT/2e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/2e data packet, please adjust the coil!";
            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}

/*
 * Runs one power transfer test in which the tester repeatedly sends ADT/4e packets on an
 * MPP_GPP_TYPE1 coil and then grades the captured traffic. ExecuteTestcase sets up the looping
 * packet, starts the run, asks the operator to swap the coil, waits for the status messages from
 * AddStatusMsgs and stores the captured messages in a validation helper. ValidateTest passes the
 * first stored helper to ValidateSubTest. That method adds sub-results for phase entry, ADT/4e
 * send timing, the response to each of the first five packets and the spread of their responses.
 * ExecuteTestcase must run before ValidateTest, because the helper list is what links the two.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are not declared here; they come from the base
    /// class. The qIvalidationhelpers list carries the captured data from execution to validation.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_007 : TCExecutionAbstract
    {
        /// <summary>
        /// The capture is configured and run only when the test is selected, but the service is
        /// started and stopped on both paths.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bReturnVal = false;

            // Started before any tester call and paired with Stop_Service below, which runs
            // whether or not the test was selected.
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, no helper is added, so ValidateTest later reports NA
            // with the "Could not capture" text.
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                List<QiPacket> qIpackets = new List<QiPacket>();
                // First load each packet to objUIPtoQIP abjarct
                QiPacket packet = new QiPacket(3, 0, (byte)MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E);
                // The payload is filled from the helper for the ADT/4e message type before the
                // packet is queued for the loop.
                packet.payload.AddRange(ObjComm.objhelper.UpdatePayload((int)MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E));
                packet.PreambleCount = 0;
                packet.enableRandomPayload = true;
                qIpackets.Add(packet);

                // The same coil type goes to the start call, the placement prompt and the
                // validation helper, so changing it here changes all three together.
                CoilType coilType = CoilType.MPP_GPP_TYPE1;

                // The previous test case is cleared before this run's loop packets are loaded and
                // the test is started.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Loads the ADT/4e packet list into the tester's timed loop in flexible protocol
                // mode; this happens before the test case is started.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.FlexibleProtocol, qIpackets);
                // Starts the run with the chosen coil type and the QI_TEST_SPEC_V1_4_MOCK spec
                // version; the other positional arguments are fixed values.
                ObjComm.StartTestCase_V_1_3(24, coilType, SectionID.Control, true, false, null, false, -1, true, 0,
                                  false, false, -1, QISpecVersion.QI_TEST_SPEC_V1_4_MOCK);

                // The operator is asked to remove the coil and then to place one compatible with
                // coilType, so capture follows a fresh placement.
                ObjComm.Pol_UserInteractions( TestAction.Remove_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Place_Compatible_CoilType, coilType);

                // Waits for the status messages built by AddStatusMsgs under the given timeout
                // values. The captured messages are read only after this returns.
                ObjComm.waitforvalidMsgs(TimeoutDuration._10_Sec_Timeout, ObjComm.QITimingParameters._2_MinutesDelay,
                     ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Get the expected messages based on test criteria
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Base, coilType));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return bReturnVal;
        }
        /// <summary>
        /// Only the first helper is validated. An empty list means no capture happened, and the
        /// whole test becomes NA.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bReturnVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // The sub-test writes its results into the test's own result object, which is then
                // read back for the overall result below.
                bReturnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Test result will be updated based on sub result status.  FAIL and NA validations will not report
                // as test fail but the complete test will be marked as failed- calculated within
                // property TestResult within QITest
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bReturnVal;
        }

        /// <summary>
        /// Builds up to four kinds of sub-result and adds each one to qITest as soon as it is
        /// decided. Test 1 passes when a power transfer phase with ADT/4e is found. Test 2 grades
        /// when the tester's ADT/4e follows the Q-value message. Test 3 is added once per packet
        /// for the first five ADT/4e packets. Test 4 is added only when their responses span 60 s
        /// or more, or fewer than five are found. Any exception is logged, and results added before
        /// it stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturnVal = false;

            try
            {
                #region Get Tests

                //        REQ BPP     BPP_GPP     MPP_GPP     Comment
                //3       ADT/4E      N / A       M           SubSection_A
                //4       ADT/4O      N / A       M           SubSection_A

                //3       TPR / 13.2.2 - ADT/4e packet
                //        Verify Power Transfer Phase
                //        Verify ADT / 4e packet
                //        Verify ADT / 4e response packets timing   
                QITestResult test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                // Besides the send-time grade, test_2 also receives the four inter-packet timing
                // checks made in the loop below.
                QITestResult test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e packet", 2);
                // Created fresh for each packet in the loop, or once in the too-few-packets case,
                // so it stays null until one of those paths runs.
                QITestResult test_3 = null;
                QITestResult test_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e response packets timing", 4);

                // Returns null when no power transfer phase containing ADT/4e is found; in that
                // case test 1 is marked NA and nothing else is checked.
                QIPhaseControl phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, 
                    Phase_Type.Power_transfer_Phase, 0, 0,
                    MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E);
                if (phaseControl is null)
                {
                    test_1.UpdateTestResult(TestResult.NA);
                    test_1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/4e packets.", -1);
                    qITest.AddTest(test_1);
                }
                else
                {
                    // Replaces phaseControl with the result of GetMaxPhaseMsgs, and every later
                    // phase lookup uses it. A null here would make phaseControl.qIMsgs throw into
                    // the catch below.
                    phaseControl = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, 
                        Phase_Type.Power_transfer_Phase,
                        MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E);
                    test_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(test_1);
                    // The internally measured Q-value message in the phase is the time reference
                    // for the ADT/4e send window, and its message index is passed to the ADT/4e
                    // lookup.
                    AppFrameWork.QIMsg adt_4q_sent_msg = ObjComm.objhelper.GetExpectedQIMessage(phaseControl.qIMsgs, 
                        MsgType.ITX_QVALUE_MEASURED_INTERNALLY, MsgDecodedEnum.ITX_QVALUE_MEASURED, 0);
                    // Without the reference message, no ADT/4e checks run and test 2 is marked NA
                    // with the text below.
                    if (adt_4q_sent_msg != null)
                    {
                        // Check for the ADT / 4e message is transmitted by tester or not
                        AppFrameWork.QIMsg adt_4e_tester_msg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true,
                            MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E, MsgCategory.Rx, 0,
                            adt_4q_sent_msg.iMsgInd);
                        // The tester's ADT/4e is looked up in the whole capture, not just the
                        // phase, as an Rx message using the reference message's index. Null means
                        // none was found.
                        if (adt_4e_tester_msg != null)
                        {
                            //        Check that the tester sent a valid ADT / 4e packet 1s – 5s after the sentence
                            //        Pass if tester sent a valid ADT / 4e packet in the given time window
                            //        NA if otherwise
                            if (adt_4e_tester_msg.dStartTime < (adt_4q_sent_msg.dStartTime + TimeoutDuration._5_SecsTimeout) &&
                                adt_4e_tester_msg.dStartTime > (adt_4q_sent_msg.dStartTime + TimeoutDuration._1_SecTimeout))
                                test_2.UpdateTestResult(TestResult.PASS);
                            else
                                test_2.UpdateTestResult(TestResult.NA);
                            // Both bounds are strict. With the reference at 10 s the window is (11
                            // s, 15 s): a packet at 12.3 s passes, while one at exactly 11 s or 15
                            // s is NA. The description prints the packet time and both limits
                            // either way.
                            test_2.UpdateTestDesc("ADT/4e packet is sent at " + StaticHelpers.FormatTime(adt_4e_tester_msg.dStartTime)
                                + " Limits[ " + StaticHelpers.FormatTime(adt_4q_sent_msg.dStartTime + TimeoutDuration._1_SecTimeout)
                                + "~" + StaticHelpers.FormatTime(adt_4q_sent_msg.dStartTime + TimeoutDuration._5_SecsTimeout) + " ]", -1);
                            // Attaches the packet's global index and start/stop times to test 2 so
                            // the result can be traced to the captured packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test_2, adt_4e_tester_msg.GlobalPktIndex, 
                                adt_4e_tester_msg.dStartTime, adt_4e_tester_msg.dStopTime);
                            qITest.AddTest(test_2);
                        }
                        else
                        {
                            test_2.UpdateTestResult(TestResult.NA);
                            test_2.UpdateTestDesc("Tester failed to send ADT/4e data packet.", -1);
                            qITest.AddTest(test_2);
                        }

                        // Get only the corresponding ADT/ 4e packets
                        List<AppFrameWork.QIMsg> mpp_gpp_init_tPrs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(
                            phaseControl.qIMsgs, MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E);
                        // At least five packets are needed because the loop reads indexes 0 to 4,
                        // and index i + 1 for the gap check.
                        if (mpp_gpp_init_tPrs.Count >= 5)
                        {
                            // Only the first five packets are graded, even when more were
                            // captured.
                            for (int i = 0; i < 5; i++)
                            {
                                // Checks the gaps 0-1, 1-2, 2-3 and 3-4 against _3_SecsTimeout and
                                // records the outcome in test 2. i = 4 is skipped because the
                                // fifth packet has no successor among the five.
                                if (i != 4)
                                    ObjComm.objhelper.validateTimingbetweenMsgs(test_2, mpp_gpp_init_tPrs[i], mpp_gpp_init_tPrs[i + 1],
                                    TimeoutDuration._3_SecsTimeout, false, 2, false);

                                // A new test 3 is created for each packet, so five separate
                                // response results are added.
                                test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/4e packet",
                                    3);
                                // The response is searched for only among the phase messages, for
                                // this one packet.
                                AppFrameWork.QIMsg response_msg = 
                                    ObjComm.objhelper.GetQImessageResponse(phaseControl.qIMsgs, 
                                    mpp_gpp_init_tPrs[i], 
                                    MsgDecodedEnum.QI_4_BSA_GENERIC);
                                if (response_msg != null)
                                {
                                    // PASS only when the response's message type equals one of the
                                    // two fixed codes. Any other response type is FAIL, and no
                                    // response at all is NA below.
                                    if ((response_msg != null && (int)response_msg.msgType == 0xAAFF)
                                        || (response_msg != null && (int)response_msg.msgType == 0xAAE9))
                                        test_3.UpdateTestResult(TestResult.PASS);
                                    else
                                        test_3.UpdateTestResult(TestResult.FAIL);

                                    test_3.UpdateTestDesc("Response generated for ADT/4e data packet is " + response_msg.msgType.ToString()
                                        + " at " + StaticHelpers.FormatTime(response_msg.dStartTime), -1);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(test_3, response_msg.GlobalPktIndex,
                                        response_msg.dStartTime, response_msg.dStopTime);
                                }
                                else
                                {
                                    test_3.UpdateTestResult(TestResult.NA);
                                    test_3.UpdateTestDesc("No response is generated for ADT/4e data packet at " + StaticHelpers.FormatTime(mpp_gpp_init_tPrs[i].dStartTime), -1);
                                }
                                qITest.AddTest(test_3);


                            }
                            // Responses are gathered from the whole capture for every ADT/4e
                            // packet in the phase, not only the first five. Packets without a
                            // response are skipped, so ack indexes need not match packet indexes.
                            List<AppFrameWork.QIMsg> ack =new List<AppFrameWork.QIMsg>();

                            foreach (AppFrameWork.QIMsg data in mpp_gpp_init_tPrs)
                            {
                                AppFrameWork.QIMsg response_msg = 
                                    ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, 
                                    data, 
                                    MsgDecodedEnum.QI_4_BSA_GENERIC);
                                if (response_msg != null)
                                {
                                    ack.Add(response_msg);
                                }
                            }
                            if (ack.Count >= 5)
                            {
                                // Measures the span from the first to the fifth collected
                                // response. For example, responses at 20 s and 85 s give 65 s,
                                // which is not under _60_Sec_Timeout, so test 4 is added as NA. A
                                // span under the limit adds nothing for test 4.
                                if (!(ack[4].dStartTime - ack[0].dStartTime < TimeoutDuration._60_Sec_Timeout))
                                {
                                    test_4.UpdateTestDesc("5 responses not received within 60 sec" , -1);
                                    test_4.UpdateTestResult(TestResult.NA);
                                    qITest.AddTest(test_4);
                                }
                            }
                            else
                            {
                                // Fewer than five responses gives the same NA text as a span that
                                // is too long.
                                test_4.UpdateTestDesc("5 responses not received within 60 sec", -1);
                                test_4.UpdateTestResult(TestResult.NA);
                                qITest.AddTest(test_4);
                            }



                        }
                        else
                        {
                            // With fewer than five packets, a single test 3 marked NA is added,
                            // and neither the gap checks nor test 4 run.
                            test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/4e packet", 3);
                            test_3.UpdateTestResult(TestResult.NA);
                            test_3.UpdateTestDesc("Tester unable to send atleast 5 ADT/4e packets", -1);
                            qITest.AddTest(test_3);
                        }

                    }
                    else
                    {
                        // Reached when the Q-value reference message is missing; test 2 is NA and
                        // no packet or response checks run.
                        test_2.UpdateTestResult(TestResult.NA);
                        test_2.UpdateTestDesc("Tester failed to send RP/0 data packet.", -1);
                        qITest.AddTest(test_2);
                    }
                }
                #endregion
            }
            catch (Exception e)
            {
                // Logs the exception with the test id. Results already added to qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.LogOnly,
                            testCase.TestId + "--> ValidateTest()" + e);
            }

            return bReturnVal;
        }

        /// <summary>
        /// Builds the two expected-message entries that waitforvalidMsgs watches: first the
        /// preamble ping, then the ADT/4e packet. Each entry has one text for when it is received
        /// and one for when it is not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            statusMessageElements.Add(new StatusMessageElement(MsgType.PreamblePing,
                    false, 1, MsgDecodedEnum.QI_4_BSA_GENERIC)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            });

            statusMessageElements.Add(new StatusMessageElement(MsgType.TPR_NEGOTIATED_POWER_CONTRACT_ADT_4E, 
                    false, 2, MsgDecodedEnum.QI_4_BSA_GENERIC)
            {
                strReceivedExpData = "Tester sent ADT/4e data packet.",
                strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!"
            });
            return new StatusMessage(statusMessageElements, 2);

        }
    }
}

/*
 * Runs and judges a Qi Power Transfer phase case in which the tester keeps looping an ADT/7e
 * packet. ExecuteTestcase builds the looped packet, starts the environment, issues the Dig Ping
 * and Go interactions, waits for the capture and stores it as one QIvalidationhelper. ValidateTest
 * passes the first stored capture to ValidateSubTest. ValidateSubTest checks, in order: phase
 * entry, the timing of the first ADT/7e packet after the response-delay message, the gaps and
 * responses of the first five ADT/7e packets, and how widely their responses are spread.
 * AddStatusMsgs supplies the progress prompts used while waiting for the capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// The three bool overrides return false on every path, so the outcome is read from the result
    /// objects that ValidateSubTest fills, not from the return values.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_013 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool TestCaseRun = false;
            // The service is started before the selection check and stopped before returning, so
            // an unselected case still opens and closes it.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            // When the case is not selected, this run adds no capture, and ValidateTest takes its
            // INCONCLUSIVE branch if no earlier capture is held.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send ADT/7e packet 
                List<QiPacket> loopPkts = new List<QiPacket>();
                // The same header value is handed to UpdatePayload on the next line, so the header
                // and the payload are built for one packet type.
                QiPacket adtpkt = new QiPacket(3, 0x00, 0x76, 0x00);
                adtpkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x76));
                adtpkt.PreambleCount = 0;
                // Random payload is enabled, and ValidateSubTest checks only packet type, timing
                // and responses, never payload content.
                adtpkt.enableRandomPayload = true;
                loopPkts.Add(adtpkt);
                CoilType coil = CoilType.TypeA17;

                // Clearing the previous case comes before the loop list is set, and both come
                // before StartTestCase_V_1_3 and Go, so the loop is in place when the session
                // starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Idle, loopPkts);

                //Set the Environment
                ObjComm.StartTestCase_V_1_3(
                    24,
                    coil,
                    SectionID.Power_Transfer_Phase,
                    true,
                    false);

                // Dig Ping uses IDAConsistentTestCoil, while Go uses the TypeA17 coil held in
                // coil, which is also the coil recorded with the capture.
                ObjComm.Pol_UserInteractions(TestAction.DigPingPing, CoilType.IDAConsistentTestCoil, true, true, false);
                //Press go
                ObjComm.Pol_UserInteractions(TestAction.Go, coil, true, true, false);
                // Waits with the prompts from AddStatusMsgs and the two-minute delay parameter;
                // the messages read on the next line are whatever the capture holds when this
                // returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
            }           

            ObjComm.Stop_Service(this.testCase.TestId, null);
            return TestCaseRun;
        }
        /// <summary>
        /// Only the first capture is validated; its sub-results are added under
        /// testCase.TestResultObject, whose current TestResult is then passed back to
        /// UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool TestCaseRun = false;
            if (qIvalidationhelpers.Count > 0)
            {
                TestCaseRun = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, ValidateSubTest is never called and the whole case is marked
                // INCONCLUSIVE with a request to re-run.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return TestCaseRun;
        }
        /// <summary>
        /// Each result is added to qITest as soon as it is decided. A missing step becomes a Fail
        /// or INCONCLUSIVE result rather than an exception, and later checks are skipped only where
        /// they need that step's data.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool TestCaseRun = false;
            try
            {
                QITestResult PTX_ENTRY_101 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult PTX_CEP_INTER_021 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7e packet", 2);
                // Left null here; a new object is created for each checked ADT/7e packet, or once
                // for the INCONCLUSIVE case, so each is a separate entry in qITest.
                QITestResult PTX_CEP_INTER_021_adt7e = null;
                // This id 4 result is added to qITest only when the response-spread check fails; a
                // passing spread adds nothing for it.
                QITestResult PTX_CEP_INTER_021_adt7eTimings = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7e response packets timing", 4);

                QIPhaseControl expectedphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0x0, MsgType.Auxiliary_Data_Transport_7_Even);

                // A null phase means no Power Transfer phase with ADT/7e messages was found; only
                // a failed entry result is then recorded.
                if (expectedphase != null)
                {
                    //GI.IV 121321 - recheck the Power Transfer packet at the end of the phase
                    expectedphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Even);

                    PTX_ENTRY_101.UpdateTestResult(TestResult.Explicit_Pass);
                    qITest.AddTest(PTX_ENTRY_101);

                    
                        //Check if RP packet is sent in response
                        QIMsg potRPPromise = ObjComm.objhelper.GetExpectedQIMessage(expectedphase.qIMsgs, MsgType.Any, MsgDecodedEnum.AdPingResponseDelay_U8Val, 0);

                        // Without the response-delay message there is no reference time, so every
                        // ADT/7e check is skipped and the ADT result fails with the RP/0 text.
                        if (potRPPromise != null)
                        {
                            // Searches the whole capture, not only the phase, for a
                            // charger-to-device ADT/7e message, passing the delay message's
                            // iMsgInd as the last argument.
                            QIMsg adt7eRP = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_7_Even, MsgCategory.INTF_ChargerToDevice, 0, potRPPromise.iMsgInd);
                            if (adt7eRP != null)
                            {
                                // The window is open at both ends. With the delay message at 10.0,
                                // starts of 11.0 and 15.0 fail and 12.5 passes; the description
                                // prints the start and both limits.
                                if (adt7eRP.dStartTime < potRPPromise.dStartTime + 5 && adt7eRP.dStartTime > potRPPromise.dStartTime + 1)
                                    PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Pass);
                                else
                                    PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Fail);
                                PTX_CEP_INTER_021.UpdateTestDesc("ADT/7e packet is sent at " + StaticHelpers.FormatTime(adt7eRP.dStartTime) + " Limits[ " +
                                    StaticHelpers.FormatTime(potRPPromise.dStartTime + 1) + "~" + StaticHelpers.FormatTime(potRPPromise.dStartTime + 5) + " ]");
                                // Tags the result with the ADT/7e packet's global index and its
                                // start and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CEP_INTER_021, adt7eRP.GlobalPktIndex, adt7eRP.dStartTime, adt7eRP.dStopTime);
                                qITest.AddTest(PTX_CEP_INTER_021);
                            }
                            else
                            {
                                PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Fail);
                                PTX_CEP_INTER_021.UpdateTestDesc("Tester failed to send ADT/7e data packet.");
                                qITest.AddTest(PTX_CEP_INTER_021);
                            }

                            // This list holds only phase messages; only its first five entries are
                            // checked one by one below.
                            List<QIMsg> adt7elist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expectedphase.qIMsgs, MsgType.Auxiliary_Data_Transport_7_Even);
                            
                            // With four or fewer ADT/7e packets, none of the gap, response or
                            // spread checks run, and one INCONCLUSIVE result is added instead.
                            if (adt7elist.Count >= 5)
                            {

                            //Check timings between the 5 msgs sent by tester
                            for(int i=0;i<5;i++)
                                {
                                    // Pairs 0-1, 1-2, 2-3 and 3-4 are timed, giving four gaps
                                    // among five packets; each call is given the ADT result that
                                    // was already added above on both of its paths.
                                    if(i!=4)
                                        ObjComm.objhelper.validateTimingbetweenMsgs(PTX_CEP_INTER_021, adt7elist[i], adt7elist[i+1], 3, false, 2, false); 
                                        
                                    // A new object per iteration gives five response results, one
                                    // for each checked packet.
                                    PTX_CEP_INTER_021_adt7e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/7e packet", 3);                                

                                    // The response to packet i is looked up among the phase
                                    // messages only.
                                    QIMsg potadt7eresponse = ObjComm.objhelper.GetQImessageResponse(expectedphase.qIMsgs, adt7elist[i], MsgDecodedEnum.Unspecified_);

                                    if (potadt7eresponse != null)
                                        {  
                                            // An RP0 or RP1 reply gives Explicit_Pass; any other
                                            // message type found as the response gives MANUAL_PASS
                                            // rather than a Fail.
                                            if (potadt7eresponse != null && potadt7eresponse.msgType == MsgType.RP0 || potadt7eresponse != null && potadt7eresponse.msgType == MsgType.RP1)
                                                PTX_CEP_INTER_021_adt7e.UpdateTestResult(TestResult.Explicit_Pass);
                                            else
                                                PTX_CEP_INTER_021_adt7e.UpdateTestResult(TestResult.MANUAL_PASS);
                                            PTX_CEP_INTER_021_adt7e.UpdateTestDesc("Response generated for ADT/7e data packet is " + potadt7eresponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(potadt7eresponse.dStartTime));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CEP_INTER_021_adt7e, potadt7eresponse.GlobalPktIndex, potadt7eresponse.dStartTime, potadt7eresponse.dStopTime);
                                        }
                                        else
                                        {
                                            // Without a response, the result gets only a text
                                            // carrying the ADT/7e packet's own start time; no
                                            // index or timing is mapped.
                                            PTX_CEP_INTER_021_adt7e.UpdateTestResult(TestResult.Explicit_Fail);
                                            PTX_CEP_INTER_021_adt7e.UpdateTestDesc("No response is generated for ADT/7e data packet at " + StaticHelpers.FormatTime(adt7elist[i].dStartTime));
                                        }
                                        qITest.AddTest(PTX_CEP_INTER_021_adt7e);

                                    }

                                    // Unlike the loop above, this pass covers every ADT/7e packet
                                    // in the list and searches the whole capture. Packets with no
                                    // response are dropped, so later responses move to lower
                                    // positions.
                                    List<QIMsg> potadt7eresponseslist = new List<QIMsg>();
                                    foreach (var adt7e in adt7elist)
                                    {

                                        QIMsg responses = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt7e, MsgDecodedEnum.Unspecified_);
                                        if (responses != null)
                                            potadt7eresponseslist.Add(responses);

                                    }

                                    if (potadt7eresponseslist.Count >= 5)
                                    {

                                        // Compares the fifth collected response with the first.
                                        // For example, starts of 5.0 and 70.0 differ by 65, which
                                        // is not under 60, so the failed timing result is added; a
                                        // difference under 60 adds no result.
                                        if (potadt7eresponseslist[4].dStartTime - potadt7eresponseslist[0].dStartTime < 60)
                                        {
                                        }
                                        else
                                        {
                                            PTX_CEP_INTER_021_adt7eTimings.UpdateTestDesc("5 responses not received within 60 sec");
                                            PTX_CEP_INTER_021_adt7eTimings.UpdateTestResult(TestResult.Explicit_Fail);
                                            qITest.AddTest(PTX_CEP_INTER_021_adt7eTimings);
                                        }
                                    }

                                    else
                                    {
                                        // Fewer than five responses found in the whole capture
                                        // also fails, with the same text as the 60-second case.
                                        PTX_CEP_INTER_021_adt7eTimings.UpdateTestDesc("5 responses not received within 60 sec");
                                        PTX_CEP_INTER_021_adt7eTimings.UpdateTestResult(TestResult.Explicit_Fail);
                                        qITest.AddTest(PTX_CEP_INTER_021_adt7eTimings);
                                    }
                                }
                                else
                                {
                                    PTX_CEP_INTER_021_adt7e = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/7e packet", 3);
                                    PTX_CEP_INTER_021_adt7e.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    PTX_CEP_INTER_021_adt7e.UpdateTestDesc("Tester unable to send atleast 5 ADT/7e packets");
                                    qITest.AddTest(PTX_CEP_INTER_021_adt7e);
                                }
                        }
                        else
                        {
                            PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Fail);
                            PTX_CEP_INTER_021.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                            qITest.AddTest(PTX_CEP_INTER_021);
                        }

                }
                else
                { PTX_ENTRY_101.UpdateTestResult(TestResult.Explicit_Fail);
                    PTX_ENTRY_101.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/7e packets.");
                    qITest.AddTest(PTX_ENTRY_101); }
            }

            catch (Exception ex)
                {
                    // An exception ends validation early. Results already added to qITest remain,
                    // the error is written to the debug log with the test id, and false is
                    // returned.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
                }
                return TestCaseRun;
            }

        /// <summary>
        /// Builds two status elements, communication with third argument 1 and the ADT/7e packet
        /// with third argument 2. Each element carries the text for the item being seen or not yet
        /// seen, and the set is handed to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iFWstatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement establishcomm = new StatusMessageElement(MsgType.Comm, false, 1);
            StatusMessageElement strcomdigdetact = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Even, false, 2);

            establishcomm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            establishcomm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            iFWstatusMsgElements.Add(establishcomm);

            strcomdigdetact.strReceivedExpData = "Tester sent ADT/7e data packet.";
            strcomdigdetact.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            iFWstatusMsgElements.Add(strcomdigdetact);

            return new StatusMessage(iFWstatusMsgElements, 2);
        }
    }

    

    }

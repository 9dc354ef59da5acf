/*
 * Runs and judges a Qi Power Transfer phase case in which the tester keeps looping an ADT/7o
 * packet. ExecuteTestcase builds the looped packet, starts the environment, issues the Dig Ping
 * and Go interactions, waits for the capture and stores it as one QIvalidationhelper. ValidateTest
 * hands the first stored capture to ValidateSubTest. ValidateSubTest checks, in order: phase
 * entry, the timing of the first ADT/7o packet after the response-delay message, the gaps and
 * responses of the first five ADT/7o packets, and the spread of their responses. AddStatusMsgs
 * supplies the prompts shown while waiting.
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
    /// The three bool overrides return false on every path; pass or fail is carried by the result
    /// objects that ValidateSubTest fills.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_ADT_014 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool TestCaseRun = false;
            // The service is started before the selection check and stopped before returning, so
            // it is opened and closed whether or not the case is selected.
            ObjComm.Start_Service(this.testCase.TestId, null, false, 223);

            // An unselected case adds no capture in this run, which leads ValidateTest to
            // INCONCLUSIVE unless an earlier capture is held.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Send ADT/7o packet 
                List<QiPacket> loopPkts = new List<QiPacket>();
                // The header value here is the same one handed to UpdatePayload on the next line,
                // keeping the header and the payload on one packet type.
                QiPacket adtpkt = new QiPacket(3, 0x00, 0x77, 0x00);
                adtpkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x77));
                adtpkt.PreambleCount = 0;
                // Random payload is enabled; validation below looks only at packet type, timing
                // and responses, never at payload bytes.
                adtpkt.enableRandomPayload = true;
                loopPkts.Add(adtpkt);
                CoilType coil = CoilType.TypeA17;

                // The previous case is cleared and the loop list is set before StartTestCase_V_1_3
                // and Go, so the loop already runs when the session begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Idle, loopPkts);

                //Set the Environment
                ObjComm.StartTestCase_V_1_3(
                    24,
                    coil,
                    SectionID.Power_Transfer_Phase,
                    true,
                    false);

                // Dig Ping is issued with IDAConsistentTestCoil; Go and the stored capture both
                // use the TypeA17 coil held in coil.
                ObjComm.Pol_UserInteractions(TestAction.DigPingPing, CoilType.IDAConsistentTestCoil, true, true, false);
                //Press go
                ObjComm.Pol_UserInteractions(TestAction.Go, coil, true, true, false);
                // Waits with the AddStatusMsgs prompts and the two-minute delay parameter; the
                // next line stores whatever has been captured by then.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture per run; ValidateTest uses only the entry at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coil));
            }           

            ObjComm.Stop_Service(this.testCase.TestId, null);
            return TestCaseRun;
        }
        /// <summary>
        /// Validates only the first capture; sub-results land under testCase.TestResultObject,
        /// whose current TestResult is then passed back to UpdateTestResult.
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
                // No capture means ValidateSubTest is not called, and the case is marked
                // INCONCLUSIVE with a re-run request.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return TestCaseRun;
        }
        /// <summary>
        /// Results are added to qITest as each is decided. A missing step yields a Fail or
        /// INCONCLUSIVE result instead of an exception, and only the checks that need that step's
        /// data are skipped.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool TestCaseRun = false;
            try
            {
                QITestResult PTX_ENTRY_101 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult PTX_CEP_INTER_021 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7o packet", 2);
                // Stays null until a fresh object is made for each checked ADT/7o packet, or once
                // for the INCONCLUSIVE case.
                QITestResult PTX_CEP_INTER_021_adt7o = null;
                // This id 4 result reaches qITest only when the response-spread check fails.
                QITestResult PTX_CEP_INTER_021_adt7oTimings = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7o response packets timing", 4);

                QIPhaseControl expectedphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0x0, MsgType.Auxiliary_Data_Transport_7_Odd);

                // A null phase means no Power Transfer phase containing ADT/7o messages was found,
                // and only a failed entry result is added.
                if (expectedphase != null)
                {
                    //GI.IV 121321 - recheck the Power Transfer packet at the end of the phase
                    expectedphase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Odd);

                    PTX_ENTRY_101.UpdateTestResult(TestResult.Explicit_Pass);
                    qITest.AddTest(PTX_ENTRY_101);

                    
                        //Check if RP packet is sent in response
                        QIMsg potRPPromise = ObjComm.objhelper.GetExpectedQIMessage(expectedphase.qIMsgs, MsgType.Any, MsgDecodedEnum.AdPingResponseDelay_U8Val, 0);

                        // The response-delay message is the time reference; without it every
                        // ADT/7o check is skipped and the ADT result fails with the RP/0 text.
                        if (potRPPromise != null)
                        {
                            // Looks in the whole capture for a charger-to-device ADT/7o message,
                            // passing the delay message's iMsgInd as the last argument.
                            QIMsg adt7oRP = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_7_Odd, MsgCategory.INTF_ChargerToDevice, 0, potRPPromise.iMsgInd);
                            if (adt7oRP != null)
                            {
                                // The window excludes both ends. For a delay message at 20.0,
                                // starts of 21.0 and 25.0 fail and 23.0 passes; the description
                                // shows the start and both limits.
                                if (adt7oRP.dStartTime < potRPPromise.dStartTime + 5 && adt7oRP.dStartTime > potRPPromise.dStartTime + 1)
                                    PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Pass);
                                else
                                    PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Fail);
                                PTX_CEP_INTER_021.UpdateTestDesc("ADT/7o packet is sent at " + StaticHelpers.FormatTime(adt7oRP.dStartTime) + " Limits[ " +
                                    StaticHelpers.FormatTime(potRPPromise.dStartTime + 1) + "~" + StaticHelpers.FormatTime(potRPPromise.dStartTime + 5) + " ]");
                                // Maps the ADT/7o packet's global index and its start and stop
                                // times onto the result.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CEP_INTER_021, adt7oRP.GlobalPktIndex, adt7oRP.dStartTime, adt7oRP.dStopTime);
                                qITest.AddTest(PTX_CEP_INTER_021);
                            }
                            else
                            {
                                PTX_CEP_INTER_021.UpdateTestResult(TestResult.Explicit_Fail);
                                PTX_CEP_INTER_021.UpdateTestDesc("Tester failed to send ADT/7o data packet.");
                                qITest.AddTest(PTX_CEP_INTER_021);
                            }

                            // Built from phase messages only; the per-packet checks below use just
                            // its first five entries.
                            List<QIMsg> adt7olist = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(expectedphase.qIMsgs, MsgType.Auxiliary_Data_Transport_7_Odd);
                            
                            // Four or fewer ADT/7o packets skip the gap, response and spread
                            // checks and add one INCONCLUSIVE result instead.
                            if (adt7olist.Count >= 5)
                            {

                            //Check timings between the 5 msgs sent by tester
                            for(int i=0;i<5;i++)
                                {
                                    // Times the four gaps 0-1, 1-2, 2-3 and 3-4, each against the
                                    // ADT result that was already added above on both of its
                                    // paths.
                                    if(i!=4)
                                        ObjComm.objhelper.validateTimingbetweenMsgs(PTX_CEP_INTER_021, adt7olist[i], adt7olist[i+1], 3, false, 2, false); 
                                        
                                    // Each iteration makes its own object, so five response
                                    // results are added, one per packet.
                                    PTX_CEP_INTER_021_adt7o = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/7o packet", 3);                                

                                    // The response to packet i is searched for only among phase
                                    // messages.
                                    QIMsg potadt7oresponse = ObjComm.objhelper.GetQImessageResponse(expectedphase.qIMsgs, adt7olist[i], MsgDecodedEnum.Unspecified_);

                                    if (potadt7oresponse != null)
                                        {  
                                            // An RP0 or RP1 reply gives Explicit_Pass; any other
                                            // type found as the response gives MANUAL_PASS, not a
                                            // Fail.
                                            if (potadt7oresponse != null && potadt7oresponse.msgType == MsgType.RP0 || potadt7oresponse != null && potadt7oresponse.msgType == MsgType.RP1)
                                                PTX_CEP_INTER_021_adt7o.UpdateTestResult(TestResult.Explicit_Pass);
                                            else
                                                PTX_CEP_INTER_021_adt7o.UpdateTestResult(TestResult.MANUAL_PASS);
                                            PTX_CEP_INTER_021_adt7o.UpdateTestDesc("Response generated for ADT/7o data packet is " + potadt7oresponse.msgType.ToString() + " at " + StaticHelpers.FormatTime(potadt7oresponse.dStartTime));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(PTX_CEP_INTER_021_adt7o, potadt7oresponse.GlobalPktIndex, potadt7oresponse.dStartTime, potadt7oresponse.dStopTime);
                                        }
                                        else
                                        {
                                            // With no response, only a text with the packet's own
                                            // start time is set; no index or timing is mapped.
                                            PTX_CEP_INTER_021_adt7o.UpdateTestResult(TestResult.Explicit_Fail);
                                            PTX_CEP_INTER_021_adt7o.UpdateTestDesc("No response is generated for ADT/7o data packet at " + StaticHelpers.FormatTime(adt7olist[i].dStartTime));
                                        }
                                        qITest.AddTest(PTX_CEP_INTER_021_adt7o);

                                    }

                                    // This pass covers every ADT/7o packet and searches the whole
                                    // capture; packets without a response are skipped, so the list
                                    // can be shorter than adt7olist.
                                    List<QIMsg> potadt7oresponseslist = new List<QIMsg>();
                                    foreach (var adt7o in adt7olist)
                                    {

                                        QIMsg responses = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, adt7o, MsgDecodedEnum.Unspecified_);
                                        if (responses != null)
                                            potadt7oresponseslist.Add(responses);

                                    }

                                    if (potadt7oresponseslist.Count >= 5)
                                    {

                                        // The fifth collected response is compared with the first.
                                        // For example, 8.0 and 60.0 differ by 52, which is under
                                        // 60, so nothing is added; a difference of 60 or more adds
                                        // the failed timing result.
                                        if (potadt7oresponseslist[4].dStartTime - potadt7oresponseslist[0].dStartTime < 60)
                                        {
                                        }
                                        else
                                        {
                                            PTX_CEP_INTER_021_adt7oTimings.UpdateTestDesc("5 responses not received within 60 sec");
                                            PTX_CEP_INTER_021_adt7oTimings.UpdateTestResult(TestResult.Explicit_Fail);
                                            qITest.AddTest(PTX_CEP_INTER_021_adt7oTimings);
                                        }
                                    }

                                    else
                                    {
                                        // Fewer than five responses in the whole capture fails
                                        // with the same 60-second text.
                                        PTX_CEP_INTER_021_adt7oTimings.UpdateTestDesc("5 responses not received within 60 sec");
                                        PTX_CEP_INTER_021_adt7oTimings.UpdateTestResult(TestResult.Explicit_Fail);
                                        qITest.AddTest(PTX_CEP_INTER_021_adt7oTimings);
                                    }
                                }
                                else
                                {
                                    PTX_CEP_INTER_021_adt7o = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of ADT/7o packet", 3);
                                    PTX_CEP_INTER_021_adt7o.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    PTX_CEP_INTER_021_adt7o.UpdateTestDesc("Tester unable to send atleast 5 ADT/7o packets");
                                    qITest.AddTest(PTX_CEP_INTER_021_adt7o);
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
                    PTX_ENTRY_101.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/7o packets.");
                    qITest.AddTest(PTX_ENTRY_101); }
            }

            catch (Exception ex)
                {
                    // On an exception, results already in qITest stay, the error is logged with
                    // the test id, and false is returned.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
                }
                return TestCaseRun;
            }

        /// <summary>
        /// Two status elements are built: communication with third argument 1 and the ADT/7o packet
        /// with third argument 2. Each carries the text for seen and not yet seen, and the set is
        /// handed to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> iFWstatusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement establishcomm = new StatusMessageElement(MsgType.Comm, false, 1);
            StatusMessageElement strcomdigdetact = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Odd, false, 2);

            establishcomm.strReceivedExpData = "Tester establishes Communication with BSUT.";
            establishcomm.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            iFWstatusMsgElements.Add(establishcomm);

            strcomdigdetact.strReceivedExpData = "Tester sent ADT/7o data packet.";
            strcomdigdetact.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            iFWstatusMsgElements.Add(strcomdigdetact);

            return new StatusMessage(iFWstatusMsgElements, 2);
        }
    }

    

    }

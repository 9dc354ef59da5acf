/*
 * Runs one power-transfer test in which the tester loops an ADT/6e packet at the BSUT, then grades
 * the captured traffic. ExecuteTestcase starts the service, loads the looping packet, runs the
 * start and stop prompts, waits for the expectations from AddStatusMsgs and stores the capture as
 * a QIvalidationhelper before stopping the service. ValidateTest grades the first stored helper
 * through its overload, which adds sub-results for power-transfer entry, first-packet timing, an
 * ACK response for each of five packets and the spread of five responses. ExecuteTestcase must
 * precede ValidateTest, since validation reads only what execution stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
 using LordeLix;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// A caller assigns testCase, and may replace ObjComm, before calling ExecuteTestcase and then
    /// ValidateTest.
    /// </summary>
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_011 : iTestCase
    {

        #region Object creation
        /// <summary>
        /// Tester communication object set by the constructor; all tester calls in both phases use
        /// it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }


        /// <summary>
        /// Starts null, so testCase must be assigned before ExecuteTestcase or ValidateTest, which
        /// both dereference it.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Empty until ExecuteTestcase captures; an unselected test leaves it empty and
            // ValidateTest then reports FAIL.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            #region Control parameters and Variable declaration
            bool br = false;
            #endregion

            #region  Execute TestCase

            // The service is started whether or not the test is selected, and Stop_Service runs
            // after the block in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstSendPkts = new List<QiPacket>();
                // The only looped packet: ADT/6e with its payload from UpdatePayload, random
                // payload on and preamble count zero.
                QiPacket AdtQiPkt = new QiPacket(3, 0, (byte)MsgType.Auxiliary_Data_Transport_6_Even, 0, false, false);
                AdtQiPkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_6_Even));
                AdtQiPkt.PreambleCount = 0;
                AdtQiPkt.enableRandomPayload = true;                    
                lstSendPkts.Add(AdtQiPkt);
                CoilType csttype = CoilType.Coil_3;
                // Clearing the previous test case and loading the loop list both happen before
                // StartTestCase_V_1_3 starts the test.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, default(ModeFieldValues), lstSendPkts);
                ObjComm.StartTestCase_V_1_3(24,csttype, SectionID.sPOWTRANS, true);
                // Start and stop prompts use the same coil as the test, and both finish before the
                // capture wait.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, csttype, true);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, csttype, true);
                // Waits using AddStatusMsgs' expectations and the two-minute delay from
                // QITimingParameters; only then are messages read with Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());                    
                // fetching the messages
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, csttype));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            #endregion Execute Test Case
            return br;
        }
        public bool ValidateTest()
        {
            #region Control parameters and Variable declaration 
            bool br = false;
            #endregion

            #region Validate Test

            // Only the first helper is graded; an empty list gives FAIL with a hint to check the
            // setup and re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                
                br = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the sub-results are in, the object's current TestResult is passed back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            #endregion
            return br;
        }
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            #region Control parameters and Variable declaration
            bool br = false;
            #endregion
            #region Validate Test
            try
            {
                // Titles default to TD_8_4_24; tcres3 is recreated per packet so each response
                // gets its own entry.
                QITestResult tcres1 = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult tcres2 = new QITestResult("TD_8_4_24 : Verify ADT/6e packet", 2);
                QITestResult tcres3 = null;
                QITestResult tcres4 = new QITestResult("TD_8_4_24 : Verify ADT/6e response packets timing", 4);
                // Inductive-only and combo app modes use TD_8_4_25 titles for the same checks.
                if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                {
                    tcres1 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    tcres2 = new QITestResult("TD_8_4_25 : Verify ADT/6e packet", 2);
                    tcres3 = null;
                    tcres4 = new QITestResult("TD_8_4_25 : Verify ADT/6e response packets timing", 4);
                }

                // Requires a power-transfer phase containing ADT/6e; once found, MainQIPhase
                // becomes GetMaxPhaseMsgs' result and later phase searches use its messages.
                QIPhaseControl MainQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,0,0,MsgType.Auxiliary_Data_Transport_6_Even);
                if (MainQIPhase != null)
                {
                    MainQIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Even);
                    tcres1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tcres1, true);

                   

                    // The QI_EVT Msg_Cmp_Ended message is the reference point; without it tcres2
                    // fails and the packet and response checks do not run.
                    QIMsg DigPingmsg = ObjComm.objhelper.GetExpectedQIMessage(MainQIPhase.qIMsgs, MsgType.QI_EVT, MsgDecodedEnum.Msg_Cmp_Ended, 0);
                    if (DigPingmsg != null)
                    {
                        // The first ADT/6e is looked up in the whole capture, starting from the
                        // reference message's iMsgInd.
                        QIMsg msg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_6_Even, MsgCategory.MS_IB, 0, DigPingmsg.iMsgInd);
                        if (msg != null)
                        {
                            // Strict window: reference at 20.0 means the packet must start after
                            // 21.0 and before 25.0; a start at 25.0 fails.
                            if (msg.dStartTime < (DigPingmsg.dStartTime + 5) && msg.dStartTime > (DigPingmsg.dStartTime + 1))
                                tcres2.UpdateTestResult(TestResult.PASS);
                            else
                                tcres2.UpdateTestResult(TestResult.FAIL);
                            tcres2.UpdateTestDesc("ADT/6e packet is sent at " + StaticHelpers.FormatTime(msg.dStartTime) +  " Limits[ "+ StaticHelpers.FormatTime(DigPingmsg.dStartTime + 1) + "~" +StaticHelpers.FormatTime(DigPingmsg.dStartTime + 5) + " ]");
                            // Ties the sub-result to the packet's global index and start and stop
                            // times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tcres2, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(tcres2, true);
                        }
                        else
                        {
                            tcres2.UpdateTestResult(TestResult.FAIL);
                            tcres2.UpdateTestDesc("Tester failed to send ADT/6e data packet.");
                            qITest.AddTest(tcres2, true);
                        }
                        // Needs at least five ADT/6e packets in the phase; otherwise one FAIL
                        // response entry is added and the timing and 60-second checks are skipped.
                        List<QIMsg> lstADT = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(MainQIPhase.qIMsgs, MsgType.Auxiliary_Data_Transport_6_Even);
                        if (lstADT.Count >= 5)
                        {
                            
                           
                            // Five passes check responses for packets 0 to 4; the timing check is
                            // skipped on the last pass because lstADT[ch+1] would then reach a
                            // sixth packet, so only pairs 0-1 through 3-4 are timed.
                            for (int ch = 0; ch < 5; ch++)
                            {
                                // 2. Check that sufficient data packets to send to meet the QI_TAVG of 1 sec and QI_TMAX of 3 seconds, 
                                //Verify that BSUT to Respond with  ACK/FF for atleast 5 times
                                if (ch != 4)
                                  ObjComm.objhelper.validateTimingbetweenMsgs(tcres2, lstADT[ch], lstADT[ch+1], 3, false, 2, false);

                                // verify response messages from Power transmitter to for the previous sent messages
                                tcres3 =new QITestResult( "TD_8_4_24 : Verify Response of ADT/6e packet",3);
                                if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                                    tcres3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/6e packet", 3);
                                // Response search is limited to the phase messages.
                                QIMsg ackmsg = ObjComm.objhelper.GetQImessageResponse(MainQIPhase.qIMsgs, lstADT[ch], MsgDecodedEnum.ACK_FF);
                                if (ackmsg != null)
                                {
                                        // ACK_FF or Ack_03 passes and any other response type is
                                        // Info; a missing response is FAIL, reported with the
                                        // packet's start time.
                                        if (ackmsg != null && ackmsg.msgType == MsgType.Msg_ACK_FF || (ackmsg != null && ackmsg.msgType == MsgType.Msg_Ack_03))
                                            tcres3.UpdateTestResult(TestResult.PASS);
                                        else
                                            tcres3.UpdateTestResult(TestResult.Info);

                                        tcres3.UpdateTestDesc("Response generated for ADT/6e data packet is " + ackmsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(ackmsg.dStartTime));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(tcres3, ackmsg.GlobalPktIndex, ackmsg.dStartTime, ackmsg.dStopTime);
                                 
                                }
                                else
                                {
                                    tcres3.UpdateTestResult(TestResult.FAIL);
                                    tcres3.UpdateTestDesc("No response is generated for ADT/6e data packet at " + StaticHelpers.FormatTime(lstADT[ch].dStartTime));
                                    
                                }
                                // One response entry per pass, five in all.
                                qITest.AddTest(tcres3, true);
                            }


                            // result for sending 5 packets with in 1 minute check
                            List<QIMsg> lstColADT = new List<QIMsg>();
                            // A second collection searches the whole capture for every packet in
                            // lstADT, keeping only packets that have a response.
                            foreach (QIMsg eachmsg in lstADT)
                            {
                                QIMsg ackmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, eachmsg, MsgDecodedEnum.ACK_FF);
                                if (ackmsg != null)
                                    lstColADT.Add(ackmsg);
                            }

                            if (lstColADT.Count >= 5)
                            {
                                // First response at 5.0 and fifth at 64.0 gives 59.0, under 60,
                                // and tcres4 is not added; fifth at 66.0 gives 61.0 and tcres4 is
                                // added as FAIL, the description calling the unit seconds.
                                if (lstColADT[4].dStartTime - lstColADT[0].dStartTime < 60)
                                {
                                }
                                else
                                {
                                    tcres4.UpdateTestDesc("5 responses not received within 60 sec");
                                    tcres4.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(tcres4, true);
                                }
                            }
                            else
                            {
                                // Fewer than five responses fails the same check with the same
                                // text.
                                tcres4.UpdateTestDesc("5 responses not received within 60 sec");
                                tcres4.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(tcres4, true);
                            }
                        }
                        else
                        {
                            // Created here since the per-packet loop, which normally builds
                            // tcres3, was skipped.
                            tcres3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/6e packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                                tcres3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/6e packet", 3);


                            tcres3.UpdateTestResult(TestResult.FAIL);
                            tcres3.UpdateTestDesc("Tester unable to send atleast 5 ADT/6e packets");
                            qITest.AddTest(tcres3, true);
                        }
                                              
                    }
                    else
                    {
                        // Reached when the reference message is missing; only tcres2 is added, as
                        // FAIL.
                        tcres2.UpdateTestResult(TestResult.FAIL);
                        tcres2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(tcres2, true);
                    }                  
                }
                else
                {
                    // No power-transfer phase with ADT/6e: tcres1 alone is added, as FAIL.
                    tcres1.UpdateTestResult(TestResult.FAIL);
                    tcres1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/6e packets.");
                    qITest.AddTest(tcres1, true);
                }

            }


            catch (Exception ex)
            {
                // An exception stops grading; entries already added to qITest remain and the error
                // goes to the debug log with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, (testCase.TestId + "--> ValidateTest()" + ex));
            }


            #endregion
            return br;
        }

        /// <summary>
        /// Expectations for waitforvalidMsgs: a Ping answered with ACK_FF, then the ADT/6e packet,
        /// each with text for when it has and has not been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatsMssg = new List<StatusMessageElement>();
            StatusMessageElement status1 = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.ACK_FF, null);
            status1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            status1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatsMssg.Add(status1);

            StatusMessageElement status2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Even, false, 2, MsgDecodedEnum.ACK_FF, null);
            status2.strReceivedExpData = "Tester sent ADT/6e data packet.";
            status2.strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!";

            lstStatsMssg.Add(status2);
            StatusMessage stsmsg = new StatusMessage(lstStatsMssg, 2);
            return stsmsg;
        }
        #endregion
    }
}

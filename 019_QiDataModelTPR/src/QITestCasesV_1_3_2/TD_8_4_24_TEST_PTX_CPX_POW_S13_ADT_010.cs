/*
 * Runs one power-transfer test in which the tester loops an ADT/5o packet at the BSUT, then grades
 * the captured traffic. ExecuteTestcase starts the service, loads the looping packet, runs the
 * start and stop prompts, waits for the expectations built by AddStatusMsgs and stores the capture
 * as a QIvalidationhelper before stopping the service. ValidateTest takes the first stored helper,
 * and its overload adds sub-results to the test's result object for power-transfer entry,
 * first-packet timing, one ACK response per packet and the spread of five responses.
 * ExecuteTestcase must run before ValidateTest, since validation reads only what execution stored.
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
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_010 : iTestCase
    {

        #region Object creation
        /// <summary>
        /// Tester communication object set by the constructor; every tester call in both phases
        /// goes through it.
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
        /// Starts null, so testCase must be assigned before ExecuteTestcase or ValidateTest, both
        /// of which dereference it.
        /// </summary>
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // The list starts empty and stays empty when the test is not selected, which
            // ValidateTest then reports as FAIL.
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            #region Control parameters and Variable declaration
            bool br = false;
            #endregion

            #region  Execute TestCase

            // The service is started whether or not the test is selected, and Stop_Service below
            // runs in both cases.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lstSendPkts = new List<QiPacket>();
                // Builds the only packet the tester loops: its payload comes from UpdatePayload
                // for the ADT/5o type, random payload is on and the preamble count is zero.
                QiPacket AdtQiPkt = new QiPacket(3, 0, (byte)MsgType.Auxiliary_Data_Transport_5_Odd, 0, false, false);
                AdtQiPkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_5_Odd));
                AdtQiPkt.PreambleCount = 0;
                AdtQiPkt.enableRandomPayload = true;                    
                lstSendPkts.Add(AdtQiPkt);
                CoilType csttype = CoilType.Coil_3;
                // The previous test case is cleared and the loop list loaded before
                // StartTestCase_V_1_3, so the packet is set up when the test starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, default(ModeFieldValues), lstSendPkts);
                ObjComm.StartTestCase_V_1_3(24,csttype, SectionID.sPOWTRANS, true);
                // Start and stop both use the test's coil; both user prompts must complete before
                // the capture wait below.
                ObjComm.Pol_UserInteractions(TestAction.StartTest, csttype, true);
                ObjComm.Pol_UserInteractions(TestAction.StopTest, csttype, true);
                // Waits for the capture against AddStatusMsgs' expectations, using the two-minute
                // delay from QITimingParameters; only after this are the messages read with
                // Getupdatedmsgs.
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

            // Only the first stored helper is graded; an empty list means nothing was captured and
            // gives FAIL with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                
                br = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the overload has added its sub-results, the object's current TestResult is
                // passed back through UpdateTestResult.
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
                // Titles default to TD_8_4_24; tcres3 is built fresh inside the loop because one
                // response entry is added per packet checked.
                QITestResult tcres1 = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult tcres2 = new QITestResult("TD_8_4_24 : Verify ADT/5o packet", 2);
                QITestResult tcres3 = null;
                QITestResult tcres4 = new QITestResult("TD_8_4_24 : Verify ADT/5o response packets timing", 4);
                // In inductive-only or combo app mode the same sub-results are titled TD_8_4_25.
                if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                {
                    tcres1 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    tcres2 = new QITestResult("TD_8_4_25 : Verify ADT/5o packet", 2);
                    tcres3 = null;
                    tcres4 = new QITestResult("TD_8_4_25 : Verify ADT/5o response packets timing", 4);
                }

                // Looks for a power-transfer phase containing ADT/5o; when found, MainQIPhase is
                // replaced by GetMaxPhaseMsgs' result and all later phase searches use its
                // messages.
                QIPhaseControl MainQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase,0,0,MsgType.Auxiliary_Data_Transport_5_Odd);
                if (MainQIPhase != null)
                {
                    MainQIPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_5_Odd);
                    tcres1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(tcres1, true);

                   

                    // The QI_EVT Msg_Cmp_Ended message in the phase is the reference for
                    // first-packet timing; without it the packet and response checks are skipped.
                    QIMsg DigPingmsg = ObjComm.objhelper.GetExpectedQIMessage(MainQIPhase.qIMsgs, MsgType.QI_EVT, MsgDecodedEnum.Msg_Cmp_Ended, 0);
                    if (DigPingmsg != null)
                    {
                        // The first ADT/5o is searched in the whole capture,
                        // qIvalidationhelper.qIMsgs, starting from the reference message's
                        // iMsgInd.
                        QIMsg msg = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_5_Odd, MsgCategory.MS_IB, 0, DigPingmsg.iMsgInd);
                        if (msg != null)
                        {
                            // Both bounds are strict: with the reference at 10.0 the packet must
                            // start after 11.0 and before 15.0, so exactly 11.0 or 15.0 fails.
                            if (msg.dStartTime < (DigPingmsg.dStartTime + 5) && msg.dStartTime > (DigPingmsg.dStartTime + 1))
                                tcres2.UpdateTestResult(TestResult.PASS);
                            else
                                tcres2.UpdateTestResult(TestResult.FAIL);
                            tcres2.UpdateTestDesc("ADT/5o packet is sent at " + StaticHelpers.FormatTime(msg.dStartTime) +  " Limits[ "+ StaticHelpers.FormatTime(DigPingmsg.dStartTime + 1) + "~" +StaticHelpers.FormatTime(DigPingmsg.dStartTime + 5) + " ]");
                            // Links the sub-result to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tcres2, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                            qITest.AddTest(tcres2, true);
                        }
                        else
                        {
                            tcres2.UpdateTestResult(TestResult.FAIL);
                            tcres2.UpdateTestDesc("Tester failed to send ADT/5o data packet.");
                            qITest.AddTest(tcres2, true);
                        }
                        // At least five ADT/5o packets in the phase are required; fewer adds one
                        // FAIL response entry and skips the timing and 60-second checks.
                        List<QIMsg> lstADT = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(MainQIPhase.qIMsgs, MsgType.Auxiliary_Data_Transport_5_Odd);
                        if (lstADT.Count >= 5)
                        {                                                     
                            // Pairs packets 0-1, 1-2, 2-3 and 3-4 for the timing check on tcres2;
                            // the response check in this loop covers packets 0 to 3, so the fifth
                            // packet's response is only seen in the collection below.
                            for (int ch = 0; ch < 4; ch++)
                            {
                               // 2. Check that sufficient data packets to send to meet the QI_TAVG of 1 sec and QI_TMAX of 3 seconds, 
                                //Verify that BSUT to Respond with  ACK/FF for atleast 5 times
                                
                                ObjComm.objhelper.validateTimingbetweenMsgs(tcres2, lstADT[ch], lstADT[ch + 1],3, false, 2, false);
               

                                // verify response messages from Power transmitter to for the previous sent messages
                                tcres3 =new QITestResult( "TD_8_4_24 : Verify Response of ADT/5o packet",3);
                                if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                             tcres3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/5o packet", 3);
                                // The response is searched only among the phase messages.
                                QIMsg ackmsg = ObjComm.objhelper.GetQImessageResponse(MainQIPhase.qIMsgs, lstADT[ch], MsgDecodedEnum.ACK_FF);
                                if (ackmsg != null)
                                {
                                    
                                    // ACK_FF or Ack_03 passes and any other response type is
                                    // recorded as Info; no response at all is FAIL, reported with
                                    // the packet's start time.
                                    if (ackmsg != null && ackmsg.msgType == MsgType.Msg_ACK_FF || (ackmsg != null && ackmsg.msgType == MsgType.Msg_Ack_03))
                                        tcres3.UpdateTestResult(TestResult.PASS);
                                    else
                                        tcres3.UpdateTestResult(TestResult.Info);
                                    
                                    tcres3.UpdateTestDesc("Response generated for ADT/5o data packet is " +ackmsg.msgType.ToString()+" at "+StaticHelpers.FormatTime(ackmsg.dStartTime));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(tcres3, ackmsg.GlobalPktIndex, ackmsg.dStartTime, ackmsg.dStopTime);
                                }
                                else
                                {
                                    tcres3.UpdateTestResult(TestResult.FAIL);
                                    tcres3.UpdateTestDesc("No response is generated for ADT/5o data packet at " + StaticHelpers.FormatTime(lstADT[ch].dStartTime));
                                    
                                }
                                // One response entry is added per pass, four in all.
                                qITest.AddTest(tcres3, true);
                            }


                            // result for sending 5 packets with in 1 minute check
                            List<QIMsg> lstColADT = new List<QIMsg>();
                            // Responses are collected again from the whole capture, for every
                            // packet in lstADT; packets without one are skipped.
                            foreach(QIMsg eachmsg in lstADT)
                            {
                                QIMsg ackmsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, eachmsg, MsgDecodedEnum.ACK_FF);
                                if (ackmsg != null)
                                    lstColADT.Add(ackmsg);
                            }

                            if (lstColADT.Count >= 5 )
                            {
                                // First to fifth collected response: first at 12.0 and fifth at
                                // 70.5 gives 58.5, under the limit, so tcres4 is not added; fifth
                                // at 73.0 gives 61.0 and tcres4 is added as FAIL, the description
                                // calling the unit seconds.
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
                                // description.
                                tcres4.UpdateTestDesc("5 responses not received within 60 sec");
                                tcres4.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(tcres4, true);
                            }
                        }                        
                        else
                        {
                            // Built here because the loop that normally creates tcres3 did not
                            // run.
                            tcres3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/5o packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.QIAppInductiveOnly || QIHelper.QIAppmode == QIAppMode.QIAppCombo)
                                tcres3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/5o packet", 3);


                            tcres3.UpdateTestResult(TestResult.FAIL);
                            tcres3.UpdateTestDesc("Tester unable to send atleast 5 ADT/5o packets");
                            qITest.AddTest(tcres3, true);
                        }
                                              
                    }
                    else
                    {
                        // Reached when the reference message is missing; tcres2 is failed and no
                        // packet or response checks run.
                        tcres2.UpdateTestResult(TestResult.FAIL);
                        tcres2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(tcres2, true);
                    }                  
                }
                else
                {
                    // No power-transfer phase with ADT/5o: only tcres1 is added, as FAIL.
                    tcres1.UpdateTestResult(TestResult.FAIL);
                    tcres1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/5o packets.");
                    qITest.AddTest(tcres1, true);
                }

            }


            catch (Exception ex)
            {
                // Any exception ends grading; sub-results already added to qITest stay, and the
                // error is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugModeError, (testCase.TestId + "--> ValidateTest()" + ex));
            }


            #endregion
            return br;
        }

        /// <summary>
        /// Builds the expectations passed to waitforvalidMsgs: a Ping answered with ACK_FF, then
        /// the ADT/5o packet, each with text for when it has and has not yet been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatsMssg = new List<StatusMessageElement>();
            StatusMessageElement status1 = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.ACK_FF, null);
            status1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            status1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatsMssg.Add(status1);

            StatusMessageElement status2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Odd, false, 2, MsgDecodedEnum.ACK_FF, null);
            status2.strReceivedExpData = "Tester sent ADT/5o data packet.";
            status2.strNotreceivedExpData = "Tester yet to send ADT/5o data packet, please adjust the coil!";


            lstStatsMssg.Add(status2);
            StatusMessage stsmsg = new StatusMessage(lstStatsMssg, 2);
            return stsmsg;
        }
        #endregion
    }
}

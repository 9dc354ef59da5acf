/*
 * Runs one powered-mode transmitter compliance case and grades the packets it captures.
 * ExecuteTestcase starts the tester service and, if the case is selected, loops a one-byte packet
 * in Negotiation mode. It then starts the case with an extra command of 5 and 62, guides the
 * operator, and waits for the messages described by AddStatusMsgs. The capture is stored in
 * qIvalidationhelpers, so ExecuteTestcase must run before ValidateTest, which grades only the
 * first stored capture. The overloaded ValidateTest adds up to six numbered sub-results covering
 * the SRQ/rep, its response, SRQ/en, EPT timing and T_nextping, labelled TD_8_4_7 or TD_8_4_8
 * depending on the application mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppFrameWork;

using QiDataResultsModel;
using LordeLix;

using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Test case object exposing the iTestCase members: it holds the test details, the shared
    /// tester communication object and the captured messages that link execution to validation.
    /// </summary>
    class TD_8_4_7_TEST_PTX_CPX_POW_S11_REP_002 : iTestCase
    {
        #region Data Memebers
        #region Properties
        /// <summary>
        /// This poperty is to have all test case details.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// This property gives access to the communication interfaces.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// This property holds the captured messages used for validation.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            // ExecuteTestcase appends one entry per selected run, and ValidateTest reads only
            // index 0, so later captures on the same instance are not graded.
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Private
        /// <summary>
        /// This member contains communication interfaces.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// This member contains individual test case data. 
        /// This member will be used to Add, Modify, Update and Delete test cases from results data model. 
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Created empty by the constructor; an empty list makes ValidateTest report the case as
        /// not run.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #endregion

        #region Public Methods
        /// <summary> 
        ///  Constructor of Test Case Class. This will get the communication detail object QI_TesterCommCfg and assigns it to m_ObjComm member.
        /// The object of QI_TesterCommCfg class has all communication handles and used in all individual test cases to send test command to the DUT.
        /// </summary>
        public TD_8_4_7_TEST_PTX_CPX_POW_S11_REP_002()
        {
            // Takes the communication object from GetTesterCommCfgObject instead of creating one,
            // so every call made on m_ObjComm goes through that returned instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This method has logic to select and unselect followed by execute test case.
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public bool ExecuteTestcase()
        {
            bool bStatus = false;

            // Start_Service is paired with Stop_Service at the end of the method, and both run
            // whether or not the case is selected.
            m_ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> commpro = new List<byte>();
                // Command bytes come from the test case enum, and 5 and 62 are appended;
                // validation later requires the SRQ/rep PowPPMins and Alt_Rep elements to decode
                // to exactly these two values.
                commpro = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._8_4_7_POWER_POINT_S11_REP_002);
                commpro.Add(5); commpro.Add(62);

                List<QiPacket> plList = new List<QiPacket>() ;
                QiPacket p = new QiPacket(5, 0, 2, 0, false, false);
                // This single payload byte 0x0C (12) is the value validation expects in the EPT
                // PowerEPTRsn element and the value the third status element waits for.
                p.payload = new List<byte>() { 0x0C };
                p.PreambleCount = 0;
                plList.Add(p);

                // Clears state left by the previous test case before the packet list is handed to
                // the loop, so the new loop starts from this case's list alone.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Loops the one-packet list in Negotiation mode; the loop is set up before
                // StartTestCase_V_1_3 so it is in place when the test case begins.
                m_ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Negotiation, plList);

                // Starts the case on the card PTX coil in the testing-service control sequence
                // section, passing the command bytes built above.
                m_ObjComm.StartTestCase_V_1_3(7, CoilType.Coil_Card_PTX, SectionID.ID_TESTINGSERVICE_CONTROL_SEQ, true, false, commpro, false);
                // Operator steps run in this order: first wait for DUT control on the reference
                // PRX coil, then place the unit at the test position on the card PTX coil.
                m_ObjComm.Pol_UserInteractions(TestAction.Wait_for_DUT_Control, CoilType.Coil_Reference_PRX);
                m_ObjComm.Pol_UserInteractions(TestAction.Place_Unit_At_Test_Position, CoilType.Coil_Card_PTX);
                // Blocks until the message sequence from AddStatusMsgs is seen or the wait ends;
                // the update count is passed so progress is measured from the current message
                // count.
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the updated messages with the 1.3 compliance subtest and the card PTX
                // coil; this is the entry ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._1_3_COMPLIANCE, CoilType.Coil_Card_PTX));
            }
            m_ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }

        /// <summary>
        /// This method has logic to Validate Test. This method calls another overloaded ValidateTest method followed by sends result to main application.
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public bool ValidateTest()
        {
            bool bStatus = false;

            // With no capture, nothing is graded; the case is marked not run with a setup hint,
            // and the description is written at index -1.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds its sub-results to the test's result object; the next line
                // re-submits that object's current result through UpdateTestResult.
                bStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Test_Was_Not_Run);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bStatus;
        }

        /// <summary>
        /// This method has logic to Validate Test with test result object as the parameter.
        /// </summary>
        /// <param name="qITest"> Object of QiTestResult holds any individual test result </param>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            try
            {
                // Each sub-check gets a distinct number from 1 to 6 as its second argument; the
                // declaration order here differs from that numbering.
                QITestResult k1_EPT_2s_Test = new QITestResult("TD_8_4_7 : Verify EPT packet", 1);
                QITestResult k1_SRQ_rep_2s_Test = new QITestResult("TD_8_4_7 : Verify SRQ/rep packet", 2);
                QITestResult k2_EPT_5s_Test = new QITestResult("TD_8_4_7 : Verify EPT/rep packet", 5);
                QITestResult K2_ACK_Response_Test = new QITestResult("TD_8_4_7 : Verify response of SRQ/rep packet", 3);
                QITestResult k2_SRQ_en_Test = new QITestResult("TD_8_4_7 : Verify SRQ/en packet", 4);
                QITestResult k2_next_ping_Test = new QITestResult("TD_8_4_7 : Measure T_nextping" ,6);


                // In either powered CPX mode, USB or not, the six sub-checks are recreated with
                // TD_8_4_8 labels and keep the same numbers, so only the label text changes.
                if ((LordeLix.QIHelper.QIAppmode == AppFrameWork.QIAppMode.TPT_PTx_CPX_POWERED_MODE) || (QIHelper.QIAppmode == AppFrameWork.QIAppMode.TPT_PTx_CPX_POWERED_MODE_USB))
                {
                    k1_SRQ_rep_2s_Test = new QITestResult("TD_8_4_8 : Verify SRQ/rep packet", 2);
                    k1_EPT_2s_Test = new QITestResult("TD_8_4_8 : Verify EPT packet", 1);
                    K2_ACK_Response_Test = new QITestResult("TD_8_4_8 : Verify response of SRQ/rep packet", 3);
                    k2_SRQ_en_Test = new QITestResult("TD_8_4_8 : Verify SRQ/en packet", 4);
                    k2_EPT_5s_Test = new QITestResult("TD_8_4_8 : Verify EPT/rep packet", 5);
                    k2_next_ping_Test = new QITestResult("TD_8_4_8 : Measure T_nextping", 6);
                }

                // Finds a packet-hop phase that contains an End_Power_Transfer. Its presence
                // decides which of the two grading paths runs.
                QIPhaseControl ReceivedPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Packet_Hop_Phase, 0, 0, MsgType.End_Power_Transfer);

                if (ReceivedPhase != null)
                {
                    // Finding the hop phase is enough to pass sub-check 1 on this path.
                    k1_EPT_2s_Test.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(k1_EPT_2s_Test);

                    QIMsg firstCE = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ReceivedPhase, MsgType.Control_Error, 1);

                    // Looks up a power-transfer phase relative to the hop phase's index; all
                    // SRQ/rep and SRQ/en checks read only that phase's messages.
                    QIPhaseControl QiphasetoReview = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ReceivedPhase.index);
                    if (QiphasetoReview != null)
                    {
                        //Rep_request_2s_Test
                        QIMsg Repreq2s = null;
                        QIMsg Repreqlasmsg = null;
                        QIMsg repreqEndService=null;
                        QIMsg repreqackresponse = null;

                        Repreq2s = m_ObjComm.objhelper.GetExpectedQIMessage(QiphasetoReview.qIMsgs, MsgType.Alt_Rep, MsgDecodedEnum.PowPPMins, 2);
                        if (Repreq2s != null)
                        {
                            // The first lookup only confirms that an SRQ/rep exists, while this
                            // one fetches the last matching message, which is the one graded.
                            Repreqlasmsg = m_ObjComm.objhelper.GetExpectedLastQIMessage(QiphasetoReview.qIMsgs, MsgType.Alt_Rep, MsgDecodedEnum.PowPPMins, 5);
                            if (Repreqlasmsg != null)
                            {
                                QIMsgElement PPmins = m_ObjComm.objhelper.GetQIdecodedElement(Repreqlasmsg.iMsgElements, MsgDecodedEnum.PowPPMins);
                                QIMsgElement RePing = m_ObjComm.objhelper.GetQIdecodedElement(Repreqlasmsg.iMsgElements, MsgDecodedEnum.Alt_Rep);
                                // Index and timing are mapped before the verdict, so the sub-check
                                // points at the packet even when it ends up not run.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(k1_SRQ_rep_2s_Test, Repreqlasmsg.GlobalPktIndex, Repreqlasmsg.dStartTime, Repreqlasmsg.dStartTime);
                                // Both elements must exist and decode to 5 and 62, the bytes
                                // appended to the start command. Any mismatch gives
                                // Test_Was_Not_Run rather than FAIL.
                                if ((PPmins != null) && (PPmins.DecodedVal == 5) && (RePing != null) && (RePing.DecodedVal == 62))
                                {
                                    k1_SRQ_rep_2s_Test.UpdateTestResult(TestResult.PASS);
                                    k1_SRQ_rep_2s_Test.UpdateTestDesc("Tester sent SRQ/rep data packet request is " + PPmins.ParamValue.ToString() + " with re-ping value " + RePing.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(Repreqlasmsg.dStartTime));
                                }
                                else { k1_SRQ_rep_2s_Test.UpdateTestResult(AppFrameWork.TestResult.Test_Was_Not_Run); }

                                qITest.AddTest(k1_SRQ_rep_2s_Test);

                                // The response is searched in the whole capture rather than only
                                // the power-transfer phase, so a reply that falls outside that
                                // phase is still found.
                                repreqackresponse = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Repreqlasmsg, MsgDecodedEnum.AckGrlQiStrp);
                                if (repreqackresponse != null)
                                {
                                    // Only the Alt_Rep_Ack_GrQiStrp type passes; any other
                                    // response type fails, and no response at all marks the
                                    // sub-check not run.
                                    if (repreqackresponse.msgType == MsgType.Alt_Rep_Ack_GrQiStrp)
                                        K2_ACK_Response_Test.UpdateTestResult(TestResult.PASS);

                                    else
                                        K2_ACK_Response_Test.UpdateTestResult(TestResult.FAIL);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(K2_ACK_Response_Test, repreqackresponse.GlobalPktIndex, repreqackresponse.dStartTime, repreqackresponse.dStartTime);
                                    K2_ACK_Response_Test.UpdateTestDesc("Response generated for SRQ/rep is " + repreqackresponse.msgType.ToString());
                                }
                                else
                                {
                                    K2_ACK_Response_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                                    K2_ACK_Response_Test.UpdateTestDesc("No response is observed for SRQ/rep data packet");
                                }

                                qITest.AddTest(K2_ACK_Response_Test);
                            }
                            else
                            {
                                // When no last SRQ/rep is found, only the SRQ/rep sub-check is
                                // reported; the response sub-check is not added to the result.
                                k1_SRQ_rep_2s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                                k1_SRQ_rep_2s_Test.UpdateTestDesc("Tester failed to send SRQ/rep packet.");
                                qITest.AddTest(k1_SRQ_rep_2s_Test);
                            }
                        }
                        else
                        {
                            k1_SRQ_rep_2s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                            k1_SRQ_rep_2s_Test.UpdateTestDesc("Tester unable to send SRQ/rep packet.");
                            qITest.AddTest(k1_SRQ_rep_2s_Test);
                        }

                        //SRQ/en packet
                        repreqEndService = m_ObjComm.objhelper.GetExpectedQIMessage(QiphasetoReview.qIMsgs, MsgType.Alt_Rep, MsgDecodedEnum.PowEndNegotiation, 2);
                        // SRQ/en is checked whether or not the SRQ/rep checks passed; it needs
                        // only the power-transfer phase to exist.
                        if (repreqEndService != null)
                        {
                            k2_SRQ_en_Test.UpdateTestResult(TestResult.PASS);
                            k2_SRQ_en_Test.UpdateTestDesc("Tester sent SRQ/en data packet , observed at " + StaticHelpers.FormatTime(repreqEndService.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(k2_SRQ_en_Test, repreqEndService.GlobalPktIndex, repreqEndService.dStartTime, repreqEndService.dStartTime);
                        }
                        else
                        {
                            k2_SRQ_en_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                            k2_SRQ_en_Test.UpdateTestDesc("Tester unable to send SRQ/en packet with end negotiation value as 2.");
                        }
                        qITest.AddTest(k2_SRQ_en_Test);


                        // EPT generation
                        QIMsg EPT = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ReceivedPhase, MsgType.End_Power_Transfer, 1);
                        if (EPT != null)
                        {
                            QIMsgElement Reason = m_ObjComm.objhelper.GetQIdecodedElement(EPT.iMsgElements, MsgDecodedEnum.PowerEPTRsn);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(k2_EPT_5s_Test, EPT.GlobalPktIndex, EPT.dStartTime, EPT.dStartTime);
                            // The reason must equal 12, the same value as the 0x0C looped payload.
                            // This sets a first verdict, which the timing window below replaces.
                            if ((Reason != null) && (Reason.ParamValue == 12))
                            {
                                k2_EPT_5s_Test.UpdateTestResult(TestResult.PASS);
                                k2_EPT_5s_Test.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime));
                            }
                            else
                            {
                                k2_EPT_5s_Test.UpdateTestResult(AppFrameWork.TestResult.Test_Was_Not_Run);
                                k2_EPT_5s_Test.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime));
                            }
                            // The first Control_Error of the repower phase, looked up relative to
                            // the hop index, is the reference point for the 5 ± 3 window.
                            QIPhaseControl qIPhaseCal = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.RePower_Phase, ReceivedPhase.index);

                            QIMsg msg = qIPhaseCal.qIMsgs.Find(x => x.msgType == MsgType.Control_Error);
                            // Both bounds are exclusive. Example: CE at 10.0 and EPT at 15.0 gives
                            // 15 < 18 and 15 > 12, so PASS; an EPT at exactly 12.0 is marked not
                            // run.
                            if ((EPT.dStartTime < (msg.dStartTime + 8)) && (EPT.dStartTime > (msg.dStartTime + 2))) k2_EPT_5s_Test.UpdateTestResult(TestResult.PASS);
                            else k2_EPT_5s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);

                            // The measured delay shown to the user; with the example above it is
                            // 15.0 − 10.0 = 5.0.
                            double time = EPT.dStartTime - msg.dStartTime;
                            k2_EPT_5s_Test.UpdateTestDesc("Tester sent EPT/rep packet at "+StaticHelpers.FormatTime(EPT.dStartTime)+" and " + StaticHelpers.FormatTime(time) + " after first CE data packet, Limit is [5 ± 3]Sec");

                            // The window ends at the first EndNegotitation after the repower phase
                            // begins. If there is none, the last captured message is used, and the
                            // strict less-than below then leaves that message out.
                            QIMsg stopMsg = qIvalidationhelper.qIMsgs.Find(x => x.dStartTime > qIPhaseCal.qIMsgs.First().dStartTime && x.msgType == MsgType.EndNegotitation);
                            if (stopMsg == null)
                            {
                                stopMsg = qIvalidationhelper.qIMsgs.Last();
                            }

                            List<QIMsg> list1 =  qIvalidationhelper.qIMsgs.FindAll(x => (x.dStartTime >= qIPhaseCal.qIMsgs.First().dStartTime) && (x.dStartTime < stopMsg?.dStartTime));
                            // Collects every EPT in the window and keeps the last one as EPT,
                            // whose stop time starts the next-ping search.
                            List<QIMsg> plist = list1.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (plist.Count > 0) EPT = plist.Last();
                            else EPT = null;

                            m_ObjComm.objhelper.UpdateConsecutivePacketsDescription(k2_EPT_5s_Test, plist);
                            // Checks the spacing of the collected EPT packets using the figures
                            // 5000 and 3000, after their description has been written on the line
                            // above.
                            m_ObjComm.objhelper.ValidateConsecutivePacketTiming(k2_EPT_5s_Test, plist,5000, 3000);


                            qITest.AddTest(k2_EPT_5s_Test);

                            double TimeT_NextPing = 0.0;
                            // Searches the whole capture on the APBS channel for a valid ping
                            // after the selected EPT ends.
                            QIMsg msg1 = m_ObjComm.objhelper.GetValidNextPing(qIvalidationhelper.qIMsgs, EPT.dStopTime, MeasurementChannels.APBS, 0.07, 4);

                            if (msg1 != null)
                            {
                                var EndNegotiation =
                                    qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndNegotitation && x.dStartTime > EPT.dStartTime);

                                // T_nextping runs from the end of the first EndNegotitation after
                                // the EPT to the start of the ping. Example: end at 20.0 and ping
                                // at 31.5 gives 11.5, which passes.
                                TimeT_NextPing = msg1.dStartTime - EndNegotiation.dStopTime;
                                // Both limits are inclusive: 9.9 and 14.9 pass, while 15.0 fails.
                                if (TimeT_NextPing >= 9.9 && TimeT_NextPing <= 14.9) k2_next_ping_Test.UpdateTestResult(TestResult.PASS);
                                else k2_next_ping_Test.UpdateTestResult(TestResult.FAIL);

                                ModuleHelperTPR.Map_TestResult_Index_Timing(k2_next_ping_Test, msg1.GlobalPktIndex, msg1.dStartTime, msg1.dStartTime);
                                k2_next_ping_Test.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(TimeT_NextPing) + " Limts[9.9 Sec ~ 14.9 Sec]");
                            }
                            else
                            {
                                k2_next_ping_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                                k2_next_ping_Test.UpdateTestDesc("BSUT could not attach after EPT packet.");
                            }
                            qITest.AddTest(k2_next_ping_Test);
                        }
                        else
                        {
                            k2_EPT_5s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                            k2_EPT_5s_Test.UpdateTestDesc("Tester unable to send EPT packet..");
                            qITest.AddTest(k2_EPT_5s_Test);
                        }
                    }
                    else
                    {
                        // With no power-transfer phase before the hop, the EPT sub-check is marked
                        // not run and nothing else is graded.
                        k1_EPT_2s_Test.UpdateTestDesc("BSUT could not enter into Negotiation phase..");

                        k1_EPT_2s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                        qITest.AddTest(k1_EPT_2s_Test);
                    }
                }
                else
                {
                    int iQIPhaseIndex = 0;
                    QIMsg msg = null;

                    QIMsg SRQ_Response = null;
                    QIPhaseControl current = null;
                    // Runs at most once per phase. Each miss advances iQIPhaseIndex to the phase
                    // just examined, and the loop breaks once an SRQ/rep has an immediate response
                    // in the RESERVED_AND_SPECIFICATION category.
                    for (int ipIndex = 0; ipIndex < qIvalidationhelper.QIPhaseControl.Count; ipIndex++)
                    {
                        current = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, iQIPhaseIndex, 0, MsgType.Alt_Rep);
                        if (current != null)
                        {
                           // Finds the last SRQ/rep with PowPPMins in the current phase; a phase
                           // without one only moves the search index forward.
                           msg = m_ObjComm.objhelper.GetExpectedLastQIMessage(current.qIMsgs, MsgType.Alt_Rep, MsgDecodedEnum.PowPPMins,5,-1);
                            if (msg != null)
                            {
                                SRQ_Response = m_ObjComm.objhelper.GetImmediateQImsg(current.qIMsgs, msg, false, MsgDecodedEnum.AckGrlQiStrp);
                                if ((SRQ_Response != null) && (SRQ_Response.msgCategory== MsgCategory.RESERVED_AND_SPECIFICATION))
                                {
                                    break;
                                }
                                else
                                {
                                    iQIPhaseIndex = current.index;
                                }
                            }
                            else
                                iQIPhaseIndex = current.index;
                        }
                    }

                    // EPT generation
                    if ((msg != null) && (SRQ_Response != null))
                    {

                      
                        // With no hop phase found, only sub-check 1 is reported: FAIL for a
                        // non-ACK response to SRQ/rep, and not run when the ACK arrived but no EPT
                        // followed.
                        if (SRQ_Response.msgType != MsgType.Alt_Rep_Ack_GrQiStrp)
                        {
                            k1_EPT_2s_Test.UpdateTestDesc(String.Format("Transmitter sent {0} response for SRQ/rep data packet.", SRQ_Response.msgType));
                            k1_EPT_2s_Test.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(k1_EPT_2s_Test);
                        }
                        else
                        {
                            k1_EPT_2s_Test.UpdateTestDesc("Tester unable to send EPT/rep data packet with SRQ/Rep - ACK response.");
                            k1_EPT_2s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                            qITest.AddTest(k1_EPT_2s_Test);
                        }

                    }
                    else
                    {
                        // No SRQ/rep or no response was found in any phase, so only sub-check 1 is
                        // reported, as not run.
                        k1_EPT_2s_Test.UpdateTestDesc("Tester unable to send EPT/rep data packet..");
                        k1_EPT_2s_Test.UpdateTestResult(TestResult.Test_Was_Not_Run);
                        qITest.AddTest(k1_EPT_2s_Test);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends grading and is logged with the test id. Sub-results already
                // added to qITest stay there, and the method still returns bStatus.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.External, this.testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bStatus;
        }
        /// <summary>
        /// Builds the three-step message sequence that waitforvalidMsgs watches during execution.
        /// Each step carries a message for the operator when it has been seen and another for when
        /// it has not yet been seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessageelements = new List<StatusMessageElement>();
            // Step 1 is a Control_Error with a null expected value, so only the message type and
            // element are given for matching.
            StatusMessageElement handshakeelement = new StatusMessageElement(MsgType.Control_Error, false,1, MsgDecodedEnum.AckGrlQiStrp, null);
            handshakeelement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            handshakeelement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmessageelements.Add(handshakeelement);

            // Step 2 expects an Alt_Rep whose PowPPMins value is 5, the first byte appended to the
            // start command.
            StatusMessageElement firstinstanceTestcase = new StatusMessageElement(MsgType.Alt_Rep, false,2, MsgDecodedEnum.PowPPMins, 0x5);
            firstinstanceTestcase.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            firstinstanceTestcase.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            statusmessageelements.Add(firstinstanceTestcase);

            // Step 3 expects an EPT reason of 0x0C, the payload of the looped packet.
            StatusMessageElement secondinstanceTestcase = new StatusMessageElement(MsgType.End_Power_Transfer, false,3, MsgDecodedEnum.PowerEPTRsn, 0x0C);
            secondinstanceTestcase.strReceivedExpData = "Tester sent EPT/rep data packet.";
            secondinstanceTestcase.strNotreceivedExpData = "Tester yet to send EPT/rep data packet, please adjust the coil!";
            statusmessageelements.Add(secondinstanceTestcase);

            // The count passed here, 3, matches the number of elements added above.
            return new StatusMessage(statusmessageelements, 3);
        }
        #endregion
    }
}

/*
 * Defines two negotiation-phase test cases that capture a power transfer session and then check
 * the packets logged from the start of the negotiation phase up to the first SRQ whose Power_Class
 * element decodes to 0. ExecuteTestcase starts the service, runs a BPP section on an MP1 coil when
 * the case is selected, waits for messages and stores them in qIvalidationhelpers. ValidateTest
 * later reads the first stored helper and hands it to ValidateSubtest. Both classes grade the CAP
 * reply to a GRQ with parameter 0x31 by its WPID bit and check the replies to WPID/hi and WPID/lo
 * packets. They grade WPID presence in opposite ways: WID_001 passes sub-test 2 only when both
 * kinds are present, while WID_002 passes it only when neither is.
 */
namespace WelvoTra.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using AppFrameWork;

    /// <summary>
    /// WPID/hi/lo data packet is logged in Negotiation phase only
    /// </summary>
    public class PRX_CPX_NEG_S07_WID_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Setting negPhaseCheck on the ModuleHelperTPT phase-check object happens at construction,
        /// so it is in place before ExecuteTestcase runs; nothing in this class sets it back.
        /// </summary>
        public PRX_CPX_NEG_S07_WID_001() : base() { ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true; }
        /// <summary>
        /// Runs the capture. The service is started and stopped on every call, but the BPP section
        /// is run and a validation helper is stored only when the test case is selected, so an
        /// unselected case adds nothing to qIvalidationhelpers. Returns false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false,isubsample: 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPP, 15, 1, CoilType.TPT_MP1);
                // Waits, bounded by the five-minute timing parameter and the current
                // iFWmsupdateCount, passing the element-free status message built by
                // AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages gathered during the wait are wrapped with the default subtest enum and
                // the result object's coil type; ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            // Stop_Service sits outside the selection check, so the service started above is
            // stopped whether or not the case ran.
            ObjComm.Stop_Service(testCase.TestId, null);
            return bRetVal;
        }

        /// <summary>
        /// Grades the run from the first stored helper. With no helper, for example when the case
        /// was not selected, the whole test fails with a setup message. Exceptions are written to
        /// the debug log and not rethrown, and the method returns false either way.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                   
                    // ValidateSubtest writes its sub-results into testCase.TestResultObject; its
                    // return value is not used here.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Passes the result object's current TestResult back into UpdateTestResult
                    // once the sub-tests have been added.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                } 
            }
            catch (Exception e)
            {
                // The exception is logged with the method name and not rethrown, so the result
                // object keeps whatever state it had reached.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bRetval;
        }
        /// <summary>
        /// Runs three sub-checks on the negotiation-phase packets and adds them to testobj. Test_1
        /// and Test_2 are added whenever the window holds packets; Test_3 is added only when both
        /// WPID/hi and WPID/lo packets are present. If no negotiation phase or no packets are
        /// found, testobj itself is failed and no sub-test is added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QITestResult Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify WPID bit in CAP data packet", 1);
            QITestResult Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify WPID/hi and WPID/lo data packet in logged sequence", 1);
            QITestResult Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Respond with ACK for all WPID data packets", 2);
            try
            {
                // Picks the negotiation phase from the captured data with GetMaxPhaseMsgs, passing
                // MsgType.ANY_RX; a null result means no negotiation phase was found.
                QIPhaseControl NegPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.ANY_RX, false);
                if (NegPhase != null)
                {
                    // Find returns the first match in list order, so only the earliest SRQ with
                    // Power_Class 0 ends the window.
                    QIMsg srq_en = NegPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Class).DecodedVal == 0); // SRQ,en,0x00 
                    // To Capture all the messages between CFG &SRQ,en,0x00
                    List<QIMsg> NegPhaseMsgs = srq_en != null ? NegPhase.qIMsgs.FindAll(x => x.dStartTime <= srq_en.dStartTime) : NegPhase.qIMsgs;
                    // The window holds every phase message whose start time is at or before that
                    // SRQ's start, including the SRQ itself; without such an SRQ it is the whole
                    // phase list. Example: with the SRQ starting at 500, messages starting at 100,
                    // 300 and 500 are kept and one at 700 is dropped.
                    if (NegPhaseMsgs.Count > 0)
                    {
                        // The first General_Request in the window whose parameter decodes to 0x31
                        // is taken as the GRQ/PTxCAP request.
                        QIMsg grq_ptxcap = NegPhaseMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.parameter).DecodedVal == 0x31); // GRQ,dq,0x31
                        if (grq_ptxcap != null)
                        {
                            // GetQImessageResponse looks up the reply to that request within the
                            // window, passing the DATA_SIZE element.
                            QIMsg cap = ObjComm.objhelper.GetQImessageResponse(NegPhaseMsgs, grq_ptxcap, MsgDecodedEnum.DATA_SIZE); // CAP
                            if(cap != null)
                            {
                                // A CAP reply is logged with msgType BPP; any other type fails
                                // Test_1, and that type's description goes into the result text.
                                if (cap.msgType == MsgType.BPP) // BPP
                                {
                                    QIMsgElement wpid = cap.iMsgElements.GetMsgElement(MsgDecodedEnum.WPID);
                                    // Only a decoded WPID value of exactly 1 passes; 0 or any
                                    // other value fails.
                                    if(wpid.DecodedVal == 1)
                                    {
                                        Test_1.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        Test_1.UpdateTestResult(TestResult.FAIL);
                                    }
                                    // The same mapping text is attached for pass and fail, tying
                                    // the result to the CAP packet.
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, cap, "TPT logged CAP data packet with WPID bit set to 0x01");
                                    testobj.AddTest(Test_1,true);
                                }
                                else
                                {
                                    Test_1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, cap, "TPT responded with "+cap.msgType.GetEnumDescription()+ " for GRQ/PTxCAP data packet");
                                    testobj.AddTest(Test_1,true);
                                }
                            }
                            else
                            {
                                // With no reply found, the failure is mapped to the GRQ packet
                                // itself, so the log points at the unanswered request.
                                Test_1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, grq_ptxcap, "CAP data packet was not found");
                                testobj.AddTest(Test_1,true);
                            }

                        }
                        else
                        {
                            Test_1.UpdateTestResult(TestResult.FAIL);
                            Test_1.UpdateTestDesc("TPT failed to log GRQ/PTxcap packet");
                            // With no GRQ/PTxCAP, the failure is mapped across the whole window,
                            // from the first message's index and start time to the last message's
                            // stop time; the count check above keeps the list non-empty here.
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, NegPhaseMsgs.First().GlobalPktIndex, NegPhaseMsgs.First().dStartTime, NegPhaseMsgs.Last().dStopTime);
                            testobj.AddTest(Test_1,true);
                        }
                        
                        // WPID packets are searched in the same window whether or not the CAP
                        // checks above passed.
                        List<QIMsg> wpid_hi = NegPhaseMsgs.FindAll(y => y.msgType == MsgType.WPID_HI);
                        List<QIMsg> wpid_lo = NegPhaseMsgs.FindAll(y => y.msgType == MsgType.WPID_LO);
                        if (wpid_hi.Count > 0)
                        {
                            // Test_2 passes only when at least one WPID/hi and at least one
                            // WPID/lo are present. A missing kind sets it to NA rather than FAIL,
                            // and Test_3 is then neither run nor added.
                            if (wpid_lo.Count > 0)
                            {
                                Test_2.UpdateTestResult(TestResult.PASS);
                                Test_2.UpdateTestDesc(string.Format("TPT logged {0} WPID/hi data packets and {1} WPID/lo data packets", wpid_hi.Count, wpid_lo.Count));
                                // The list holds all hi packets followed by all lo packets, not in
                                // time order, so the mapped range runs from the first hi packet's
                                // start to the last lo packet's stop. Example: hi at 10 and 30 and
                                // lo at 20 give a range from the start of hi@10 to the stop of
                                // lo@20.
                                List<QIMsg> wpid = wpid_hi.Concat(wpid_lo).ToList();
                                ObjComm.objhelper.UpdateTestResultswithMapping(Test_3, wpid.First().GlobalPktIndex, wpid.First().dStartTime, wpid.Last().dStopTime);
                                foreach (QIMsg wpidmsg in wpid)
                                {
                                    // Each WPID packet's reply is looked up within the window.
                                    QIMsg response = ObjComm.objhelper.GetQImessageResponse(NegPhaseMsgs, wpidmsg, MsgDecodedEnum.DATA_SIZE); // Ack
                                    if(response != null)
                                    {
                                        if(response.msgType == MsgType.ACK)
                                        {
                                            Test_3.UpdateTestResult(TestResult.PASS);
                                        }
                                        else
                                        {
                                            Test_3.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_3, response, "TPT responded with " + response.msgType.GetEnumDescription()+ " for WPID packet");
                                            // A reply of any other type fails Test_3, maps the
                                            // result to that reply and ends the loop, so later
                                            // WPID packets are not checked.
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        Test_3.UpdateTestResult(TestResult.FAIL);
                                        // A missing reply sets FAIL with the packet's start time
                                        // in the description, and the loop moves on to the next
                                        // packet.
                                        Test_3.UpdateTestDesc("TPT didn't respond for WPID data packet at logged at "+ wpidmsg.dStartTime.FormatTime());
                                    }
                                }
                                // The summary text is written only when the result is PASS after
                                // the loop; otherwise the text set inside the loop stays.
                                if(Test_3.TestResult == TestResult.PASS)
                                {
                                    Test_3.UpdateTestDesc("TPT responded with ACK response for all WPID data packets");
                                }
                                testobj.AddTest(Test_3,true);
                            }
                            else
                            {
                                Test_2.UpdateTestResult(TestResult.NA);
                                Test_2.UpdateTestDesc("TPT failed to log a WPID/lo data packet");
                            }
                        }
                        else
                        {
                            Test_2.UpdateTestResult(TestResult.NA);
                            Test_2.UpdateTestDesc("TPT failed to log a WPID/hi data packet");
                        }
                        // Test_2 is added in every branch that reached the window checks.
                        testobj.AddTest(Test_2,true);
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets between the CFG and SRQ/en data packet");
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // A null phase fails the parent result directly, with no sub-tests added.
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception e)
            {
                // Errors inside the sub-checks are logged; sub-tests already added to testobj
                // remain there.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Builds a status message with an empty element list for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elementList = new List<StatusMessageElement>();
            return new StatusMessage(elementList);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// C# names are case-sensitive, so this override is a separate method from ValidateSubtest
        /// above; it does no checks and returns true.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        /// <summary>
        /// Leaves the grouped helper list unchanged.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }


    /// <summary>
    /// WPID/hi/lo data packet is logged in Negotiation phase only
    /// </summary>
    public class PRX_CPX_NEG_S07_WID_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Sets the same negotiation-phase flag as WID_001 at construction.
        /// </summary>
        public PRX_CPX_NEG_S07_WID_002() : base() { ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true; }
        /// <summary>
        /// Capture steps match WID_001: the same section, coil and wait are used, and Stop_Service
        /// runs whether or not the case is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, isubsample: 223);            
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.BPP, 15, 1, CoilType.TPT_MP1);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return bRetVal;
        }

        /// <summary>
        /// Fails the test with a setup message when nothing was captured; otherwise grades the
        /// first helper. Logged exceptions are swallowed, and the return value is false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {                    
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, e));
            }
            return bRetval;
        }
        /// <summary>
        /// Shares the window and CAP checks with WID_001 but grades WPID presence the other way:
        /// Test_2 passes only when the window has no WPID/hi and no WPID/lo packet, and Test_3 runs
        /// when either kind is present.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
            QITestResult Test_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID bit in CAP data packet", 1);
            QITestResult Test_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID/hi and WPID/lo data packet in logged sequence", 2);
            QITestResult Test_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Respond with ACK for all WPID data packets", 3);
            try
            {
                QIPhaseControl NegPhase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.Negotiation_phase, MsgType.ANY_RX, false);
                if (NegPhase != null)
                {
                    // Only the first SRQ in the phase with Power_Class 0 ends the window.
                    QIMsg srq_en = NegPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Power_Class).DecodedVal == 0); // SRQ,en,0x00 
                    // To Capture all the messages between CFG &SRQ,en,0x00
                    List<QIMsg> NegPhaseMsgs = srq_en != null ? NegPhase.qIMsgs.FindAll(x => x.dStartTime <= srq_en.dStartTime) : NegPhase.qIMsgs;
                    // The window keeps messages starting at or before that SRQ, or the whole phase
                    // when there is none. An empty window fails testobj with no sub-tests added.
                    if (NegPhaseMsgs.Count > 0)
                    {
                        // A GRQ with parameter 0x31 requests the CAP packet, and the first such
                        // request in the window is used.
                        QIMsg grq_ptxcap = NegPhaseMsgs.Find(x => x.msgType == MsgType.General_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.parameter).DecodedVal == 0x31); // GRQ,dq,0x31
                        if (grq_ptxcap != null)
                        {
                            QIMsg cap = ObjComm.objhelper.GetQImessageResponse(NegPhaseMsgs, grq_ptxcap, MsgDecodedEnum.DATA_SIZE); // CAP
                            if (cap != null)
                            {
                                // A BPP-type reply is read as the CAP packet; Test_1 depends on
                                // its WPID element decoding to 1.
                                if (cap.msgType == MsgType.BPP) // BPP
                                {
                                    QIMsgElement wpid = cap.iMsgElements.GetMsgElement(MsgDecodedEnum.WPID);
                                    if (wpid.DecodedVal == 1)
                                    {
                                        Test_1.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        Test_1.UpdateTestResult(TestResult.FAIL);
                                    }
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, cap, "TPT has transmitted CAP data packet with WPID bit set to 0x01");
                                    testobj.AddTest(Test_1,true);
                                }
                                else
                                {
                                    Test_1.UpdateTestResult(TestResult.FAIL);
                                    ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, cap, "TPT responded with " + cap.msgType.GetEnumDescription() + " for GRQ/PTxCAP data packet");
                                    testobj.AddTest(Test_1,true);
                                }
                            }
                            else
                            {
                                Test_1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, grq_ptxcap, "CAP data packet was not found");
                                testobj.AddTest(Test_1,true);
                            }
                        }
                        else
                        {
                            // A missing GRQ maps the failure across the window, from its first
                            // message to its last.
                            Test_1.UpdateTestResult(TestResult.FAIL);
                            Test_1.UpdateTestDesc("TPT failed to log GRQ/ptXcap packet");
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_1, NegPhaseMsgs.First().GlobalPktIndex, NegPhaseMsgs.First().dStartTime, NegPhaseMsgs.Last().dStopTime);
                            testobj.AddTest(Test_1,true);
                        }
                        
                        List<QIMsg> wpid_hi = NegPhaseMsgs.FindAll(y => y.msgType == MsgType.WPID_HI);
                        List<QIMsg> wpid_lo = NegPhaseMsgs.FindAll(y => y.msgType == MsgType.WPID_LO);
                        // Either kind of WPID packet is enough to run the ACK check, whereas
                        // WID_001 needs both.
                        if (wpid_hi.Count > 0 ||wpid_lo.Count >0)
                        {
                            // If only lo packets exist, the hi list is empty, so First and Last
                            // both come from the lo list; the range still runs from the first
                            // element's start to the last element's stop.
                            List<QIMsg> wpid = wpid_hi.Concat(wpid_lo).ToList();
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_3, wpid.First().GlobalPktIndex, wpid.First().dStartTime, wpid.Last().dStopTime);
                            foreach (QIMsg wpidmsg in wpid)
                            {
                                QIMsg response = ObjComm.objhelper.GetQImessageResponse(NegPhaseMsgs, wpidmsg, MsgDecodedEnum.DATA_SIZE); // Ack
                                if (response != null)
                                {
                                    // An ACK sets PASS; any other reply type fails, is mapped to
                                    // that reply and ends the loop early.
                                    if (response.msgType == MsgType.ACK)
                                    {
                                        Test_3.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        Test_3.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.objhelper.UpdateTestResultswithMapping(Test_3, response, "TPT responded with " + response.msgType.GetEnumDescription() + " for WPID packet");
                                        break;
                                    }
                                }
                                else
                                {
                                    // With no reply, the result is FAIL with the packet's start
                                    // time in the text, and the loop carries on.
                                    Test_3.UpdateTestResult(TestResult.FAIL);
                                    Test_3.UpdateTestDesc("TPT didn't respond for WPID data packet at logged at "+ wpidmsg.dStartTime.FormatTime());
                                }
                            }
                            if (Test_3.TestResult == TestResult.PASS)
                            {
                                Test_3.UpdateTestDesc("TPT responded with ACK response for all WPID data packets");
                            }
                            // Test_3 is added before Test_2 here, and only in this branch.
                            testobj.AddTest(Test_3,true);
                            // The presence of WPID packets sets Test_2 to NA, with the count of
                            // each kind in the text, for example 2 hi and 0 lo.
                            Test_2.UpdateTestResult(TestResult.NA);                        
                            Test_2.UpdateTestDesc(string.Format("The TPT has logged {0} WPID/hi data packet and {1} WPID/lo data packet", wpid_hi.Count, wpid_lo.Count));
                        }
                        else
                        {
                            // No WPID packet of either kind is the passing case for Test_2.
                            Test_2.UpdateTestResult(TestResult.PASS);
                            Test_2.UpdateTestDesc("The TPT has not logged a WPID/hi and/or a WPID/lo data packet");
                            // Maps Test_2 across the whole window; each ?? falls back to 0 if the
                            // list or an end message is null.
                            ObjComm.objhelper.UpdateTestResultswithMapping(Test_2, NegPhaseMsgs?.FirstOrDefault()?.GlobalPktIndex??0, NegPhaseMsgs?.FirstOrDefault()?.dStartTime ?? 0, NegPhaseMsgs?.LastOrDefault()?.dStopTime ?? 0);
                        }                    
                        testobj.AddTest(Test_2,true);
                    }
                    else
                    {
                        testobj.UpdateTestDesc("TPT failed to log data packets between the CFG and SRQ/en data packet");
                        testobj.UpdateTestResult(TestResult.FAIL);
                    }
                }
                else
                {
                    // When there is no negotiation phase, testobj fails with a setup message.
                    testobj.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.UpdateTestResult(TestResult.FAIL);
                }
            }
            catch (Exception e)
            {
                // Exceptions in the sub-checks are logged, and sub-tests already added remain in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + e);
            }
            return bRetVal;
        }

        /// <summary>
        /// Returns a status message with no elements for use in the wait.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elementList = new List<StatusMessageElement>();
            return new StatusMessage(elementList);
        }
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Separate from ValidateSubtest because the names differ in case; it does no checks.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return true;
        }
        /// <summary>
        /// Does nothing with the grouped helpers.
        /// </summary>
        public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
        {
        }
    }
}

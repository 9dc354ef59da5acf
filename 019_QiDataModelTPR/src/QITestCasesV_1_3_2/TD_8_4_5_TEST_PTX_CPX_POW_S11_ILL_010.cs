/*
 * Runs one test case in which the tester, once communication with the BSUT is established, sends
 * extended identification (XID) packets, and then judges how the BSUT reacts. ExecuteTestcase
 * drives the tester hardware and stores the captured message log in qIvalidationhelpers.
 * ValidateTest() later reads the first captured entry and fills three sub-results: control error
 * packet seen, XID packet timing and count, and the time the BSUT takes to end power transfer.
 * Unlike the PRMC case, the payload comes from a helper with random payload enabled, so no value
 * is carried from execution to validation. AddStatusMsgs supplies the operator prompts used while
 * waiting for messages.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// The caller must set testCase before use, because ExecuteTestcase and both ValidateTest
    /// overloads read its TestId and TestResultObject without a null check.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_010 : iTestCase
    {
        /// <summary>
        /// Shared tester connection obtained in the constructor; every hardware call and every
        /// message-analysis helper below goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// local object for  TestResult.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// local object for Expected Waveform
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;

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
        /// Fills ObjComm and creates an empty capture list, so ValidateTest() can check the list
        /// count even when ExecuteTestcase captured nothing.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_010()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Starts the service on every call, but builds, sends and captures packets only when the
        /// case is selected; Stop_Service runs on both paths. The return value is not derived from
        /// the run, because validation decides the result.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bTestResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> illegalpackets = new List<QiPacket>();

                QiPacket illegalpacket = new QiPacket(5d, 0, (byte)MsgType.ILLEGAL_PTx_TO_PTx_XID, 0, false, false);
                // The payload is copied from the helper's UpdatePayload result for 0x81 into a new
                // list. Random payload is then enabled on the packet, so the bytes that were sent
                // are not kept here for validation.
                illegalpacket.payload = new List<byte>(ObjComm.objhelper.UpdatePayload(0x81));
                illegalpacket.PreambleCount = 0;
                illegalpacket.enableRandomPayload = true;
                illegalpackets.Add(illegalpacket);

                // The previous test case is cleared first, then the packet loop is loaded, and
                // only then is the run started, so the run begins after this case's packet has
                // been handed to the tester.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.NONE, illegalpackets);
                ObjComm.StartTestCase_V_1_3(5, (int)CoilType.PTX_60,
                            (int)SectionID.ILLEGALPACKETSECTIONID, false, false, null, false, -1, true);
                // Two operator prompts in a fixed order for the PTX_60 coil: first adjust the
                // BSUT, then restore its load, before message capture starts.
                ObjComm.Pol_UserInteractions(TestAction.ADJUST_BSUT, CoilType.PTX_60, true, true);
                ObjComm.Pol_UserInteractions(TestAction.RESTORE_BSUT_LOAD, CoilType.PTX_60, true, true);

                // Waits for messages, using the timeout from _3_MinutesDelay and the prompts from
                // AddStatusMsgs. The capture is then wrapped in one QIvalidationhelper, which
                // ValidateTest() reads as entry 0.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay,
                    ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PTX_60));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bTestResult;
        }
        /// <summary>
        /// With at least one capture, this validates entry 0 and re-applies the overall result left
        /// on TestResultObject. With an empty list the whole case fails with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool bTestResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bTestResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bTestResult;
        }

        /// <summary>
        /// Works through the captured phases in order: the control error phase, then the XID phase
        /// after it, then the XID timing and count, and finally the BSUT's end of power. Each
        /// failure branch records FAIL and a description on the sub-result it reaches. Any
        /// exception is logged, and the sub-results already added stay.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bTestResult = false;
            try
            {
                // Three sub-results, numbered 1 to 3: control error, XID packet and T-terminate.
                // Each is added to qITest only on the branches that reach it.
                QITestResult testResult = new QITestResult("TD_8_4_5 : Verify Control error packet", 0x01);
                QITestResult xidtestResult = new QITestResult("TD_8_4_5 : Verify Extended Identification packet", 0x02);
                QITestResult testResult1 = new QITestResult("TD_8_4_5 : Verify T-terminate", 0x03);

                //Control Error pkt debounce
                var iExpectedCE = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)MsgType.Control_Error, 0, 20);
                // A null here means no control error phase was found from phase index 0, and this
                // is reported as the BSUT not entering power transfer with the XID packet.
                if (iExpectedCE != null)
                {
                    QIMsg expectedCE = ObjComm.objhelper.GetExpectedPacketfromPhase(iExpectedCE, (MsgType)MsgType.Control_Error);
                    if (expectedCE != null)
                    {
                        // Updating Test Result
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testResult,
                                expectedCE.GlobalPktIndex, expectedCE.dStartTime, expectedCE.dStartTime);
                        // Finding a control error packet is enough for sub-result 1 to pass; its
                        // index and start time are recorded first.
                        testResult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(testResult, true);
                        // for getting timing parameter
                        var iIllegalPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ILLEGAL_PTx_TO_PTx_XID1,
                            iExpectedCE.index, 1);
                        // If no XID phase follows the control error phase, the case falls through
                        // to the termination check on the control error phase.
                        if (iIllegalPhase != null)
                        {
                            QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iIllegalPhase, (MsgType)MsgType.ILLEGAL_PTx_TO_PTx_XID);

                            if (Illegal_pkt != null)
                            {
                                // Updating Test Result
                                ModuleHelperTPR.Map_TestResult_Index_Timing(xidtestResult,
                                    Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                                // The window is exclusive at both ends and counted in seconds from
                                // the control error start. With control error at 10.0 s the XID
                                // packet must start after 12.0 s and before 18.0 s, so a packet at
                                // 18.0 s fails.
                                if (Illegal_pkt.dStartTime < expectedCE.dStartTime + 8 && Illegal_pkt.dStartTime > expectedCE.dStartTime + 2)
                                {
                                    xidtestResult.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    xidtestResult.UpdateTestResult(TestResult.FAIL);
                                }

                                xidtestResult.UpdateTestDesc("Tester sent Extended Identification packet at " +
                                    StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " Limits[ " +
                                    StaticHelpers.FormatTime(expectedCE.dStartTime + 2, Units.SECONDS) + "~" +
                                    StaticHelpers.FormatTime(expectedCE.dStartTime + 8, Units.SECONDS) + " ]", -1);

                                // Collects every captured packet of the XID type that starts after
                                // the control error packet, stopping at the first T_TERMINATE. The
                                // loop reads entry 0 of the capture list, which is the same helper
                                // when called from ValidateTest().
                                List<QIMsg> pingPackets = new List<QIMsg>();
                                foreach (var item in qIvalidationhelpers[0].qIMsgs)
                                {
                                    if (item.dStartTime > expectedCE.dStartTime)
                                    {
                                        if ((int)item.msgType == (int)MsgType.T_TERMINATE)
                                        {
                                            break;
                                        }
                                        if (item.msgType == Illegal_pkt.msgType)
                                        {
                                            pingPackets.Add(item);
                                        }
                                    }
                                }
                                // The last collected XID packet becomes the reference for the
                                // T-terminate and assertion searches below, which read its start
                                // time.
                                if (pingPackets.Count > 0)
                                {
                                    Illegal_pkt = pingPackets.Last();
                                }
                                else
                                {
                                    Illegal_pkt = null;
                                }
                                xidtestResult.UpdateTestDesc("Tester sent " + pingPackets.Count.ToString() + " consecutive XID packets."
                                , -1);
                                // The collected list goes to the helper's consecutive-timing check
                                // with the limits 5000 and 3000 as given. The XID sub-result is
                                // added only after that check.
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(xidtestResult, pingPackets, 5000, 3000);
                                qITest.AddTest(xidtestResult, true);
                                //Verify T-terminate
                                var pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.T_TERMINATE && x.dStartTime > Illegal_pkt.dStartTime);

                                // A power-signal-missing assertion after the reference packet is
                                // looked up separately from the T_TERMINATE message, and it is
                                // used only when a T_TERMINATE exists.
                                var assersion = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.powersignalmissing && x.dStartTime > Illegal_pkt.dStartTime);
                                if (pkt != null)
                                {
                                    // When the assertion exists, T-terminate is taken from coil
                                    // voltage with that assertion; otherwise it is taken from the
                                    // T_TERMINATE packet.
                                    if (assersion != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(testResult1, assersion, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        ObjComm.objhelper.GetT_terminate(testResult1, pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    //verify removal of Tx Power in < 1min
                                    var pktCfg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,
                                        false, (MsgType)MsgType.RX_CONFIGURATION, qIvalidationhelper.qIMsgs[0].category, 0, pkt.iMsgInd);
                                    // pktCfg?.dStartTime makes the difference a nullable double,
                                    // so when no configuration packet is found the comparison is
                                    // false and the 60 s rule is skipped. For example,
                                    // configuration at 5 s and termination at 70 s gives 65 s,
                                    // which fails.
                                    if (pkt.dStartTime - pktCfg?.dStartTime > 60)
                                    {
                                        testResult1.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                        testResult1.UpdateTestResult(TestResult.FAIL);
                                        if (pktCfg != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(testResult1,
                                            pkt.GlobalPktIndex, pkt.dStartTime, pktCfg.dStartTime);
                                    }
                                    qITest.AddTest(testResult1, true);
                                }
                                else
                                {
                                    // No T_TERMINATE after the last XID packet means the BSUT is
                                    // judged not to have removed power.
                                    testResult1.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                    testResult1.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(testResult1, true);
                                }
                            }
                            else
                            {
                                // With no XID packet in the phase, the last message of the control
                                // error phase becomes the reference. Last() throws on an empty
                                // list, and the outer catch logs that.
                                expectedCE = iExpectedCE.qIMsgs.Last();
                                // for getting termination packet phase
                                var iBackToPrevPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)MsgType.Terminationpkt,
                                    iExpectedCE.index, 1);
                                if (iBackToPrevPhase != null)
                                {
                                    QIMsg TerminationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iBackToPrevPhase, (MsgType)MsgType.T_TERMINATE);
                                    // The termination check gets the reference packet, the
                                    // T_TERMINATE found in the phase (which may be null) and the
                                    // message length of the XID type from EnumHelper.
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(testResult1, expectedCE, TerminationPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLEGAL_PTx_TO_PTx_XID));
                                }
                                else
                                {
                                    testResult1.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                    testResult1.UpdateTestResult(TestResult.FAIL);
                                }

                                qITest.AddTest(testResult1, true);
                            }
                        }
                        else
                        {
                            // This is the same termination check as when the phase has no XID
                            // packet, here because no XID phase follows control error.
                            expectedCE = iExpectedCE.qIMsgs.Last();
                            var iBackToPrevPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, (Phase_Type)MsgType.Terminationpkt,
                                iExpectedCE.index, 1);
                            if (iBackToPrevPhase != null)
                            {
                                QIMsg TerminationPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(iBackToPrevPhase, (MsgType)MsgType.T_TERMINATE);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(testResult1, expectedCE, TerminationPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.ILLEGAL_PTx_TO_PTx_XID));
                            }
                            else
                            {
                                testResult1.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                testResult1.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(testResult1, true);
                        }
                    }
                    else
                    {
                        // A control error phase was found but it has no control error packet, so
                        // sub-result 1 fails and no further sub-results are added.
                        testResult.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run", -1);
                        testResult.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(testResult, true);
                    }
                }
                else
                {
                    testResult.UpdateTestDesc("BSUT could not able to enter into power transfer with Extended Identification packet,Verify the setup and re run", -1);
                    testResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(testResult, true);
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation early: sub-results already added stay, the rest are
                // never added, and only a debug log entry records the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.iError, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bTestResult;
        }

        /// <summary>
        /// Builds the two waiting prompts for waitforvalidMsgs: first the control error packet,
        /// then the XID packet, numbered 1 and 2 in that order.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {

            var statusMessages = new List<StatusMessageElement>();

            var statusMsg = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statusMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";


            statusMessages.Add(statusMsg);
            statusMsg = new StatusMessageElement(MsgType.ILLEGAL_PTx_TO_PTx_XID, false, 2);
            statusMsg.strReceivedExpData = "Tester sent XID data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
            statusMessages.Add(statusMsg);
            // The count passed with the list is 2, which matches the two elements added above.
            return new StatusMessage(statusMessages, 1 + 1);
        }


    }
}

/*
 * Runs one power-transfer compliance case in which the tester loops a single packet built from
 * header value 0x67 and expects Auxiliary_Data_Transport_6_Odd traffic, then grades what was
 * captured. ExecuteTestcase starts the service and sets up the looping packet. It then has the
 * operator remove and re-place the coil, waits using the status entries from AddStatusMsgs, and
 * stores the captured messages as one QIvalidationhelper. ValidateTest must run after that: it
 * reads only the first stored helper and adds numbered sub-results 1 to 4 to the case's
 * QITestResult. The two methods share state only through qIvalidationhelpers, ObjComm and
 * testCase.
 */
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR;
using TelroTraTPR;
using QiDataResultsModel;
using LordeLix;
using System;
using TelroTra;



namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_012 : iTestCase
    {
        #region properties
        /// <summary>
        /// Tester communication object behind every service, packet and capture call; the
        /// constructor fills it and the ObjComm property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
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
        #endregion

        /// <summary>
        /// Backing field for testCase; it stays null until the caller assigns it, and both
        /// ExecuteTestcase and ValidateTest dereference it.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starting with an empty list lets ValidateTest report NotDetected when
            // ExecuteTestcase captured nothing, instead of hitting a null list.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns retrn, which this method never changes, so callers get false here; the captured
        /// data goes into qIvalidationhelpers instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retrn = false;
            // Start_Service and the Stop_Service call below run whether or not the case is
            // selected; an unselected case only skips the capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listPackets = new List<QiPacket>();
                // Single packet for the loop; the header argument 0x67 is also the value handed to
                // UpdatePayload, and enableRandomPayload is set after the payload is added.
                QiPacket pkt1 = new QiPacket(3, 0x00, 0x67, 0x00, false, false);
                pkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x67));
                pkt1.PreambleCount = 0;
                pkt1.enableRandomPayload = true;
                listPackets.Add(pkt1);
                CoilType coiltype = CoilType.PT;
                // Called before LoopPacketwithTimer and StartTestCase_V_1_3, so whatever it resets
                // is done before this run's packet loop is configured.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0, listPackets);

                // The section is QI_POWR_8_4_24 in every app mode; only the result titles in
                // ValidateTest switch to TD_8_4_25 for L2 modes.
                ObjComm.StartTestCase_V_1_3(24, coiltype, SectionID.QI_POWR_8_4_24);

                // The operator removes the coil and then places the PT coil again; waiting for
                // messages starts only after both prompts return.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, coiltype);

                // Waits with 10 and the two-minute delay from QITimingParameters, tracking
                // progress against the two status entries from AddStatusMsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a helper tagged COMPLIANCE and the PT coil;
                // ValidateTest later uses only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE, coiltype));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retrn;
        }

        public bool ValidateTest()
        {
            bool retrn = false;
            // With no capture the whole case is marked NotDetected with a setup hint, and none of
            // the detailed checks run.
            if (qIvalidationhelpers.Count > 0)
            {
                retrn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after the overload has added its
                // sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotDetected);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retrn;
        }
        /// <summary>
        /// Adds up to four kinds of sub-result to qITest: 1 phase entry, 2 first packet timing plus
        /// gaps between packets, 3 one response check per packet, 4 spread of five responses. Each
        /// failure path stops at the first missing piece, so later sub-results are absent rather
        /// than failed; with no power transfer phase only sub-result 1 is added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retrn = false;
            try
            {
                QITestResult qt1 = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult qt2 = new QITestResult("TD_8_4_24 : Verify ADT/6o packet", 2);
                QITestResult qt3 = null;
                QITestResult qt4 = new QITestResult("TD_8_4_24 : Verify ADT/6o response packets timing", 4);
                // In L2 and L2_EPP app modes the same checks carry TD_8_4_25 titles; qt3 is
                // created later, once per packet.
                if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                {
                    qt1 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    qt2 = new QITestResult("TD_8_4_25 : Verify ADT/6o packet", 2);
                    qt3 = null;
                    qt4 = new QITestResult("TD_8_4_25 : Verify ADT/6o response packets timing", 4);
                }

                // First confirms a power transfer phase with Auxiliary_Data_Transport_6_Odd
                // messages exists, then replaces qITmp with the result of GetMaxPhaseMsgs, whose
                // qIMsgs feed the phase-level searches below.
                QIPhaseControl qITmp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_6_Odd);
                if (qITmp != null)
                {
                   
                    qITmp = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_6_Odd);
                    qt1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qt1);
                    // The QI_POWR_Entry message decoded as DATA_COLLECTED_EPP5 anchors the timing
                    // window, and its iMsgInd is passed to GetQImessage for the TX packet search
                    // over the whole capture.
                    QIMsg qm = ObjComm.objhelper.GetExpectedQIMessage(qITmp.qIMsgs,
                        MsgType.QI_POWR_Entry, MsgDecodedEnum.DATA_COLLECTED_EPP5);
                    if (qm != null)
                    {
                        QIMsg qmt = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_6_Odd, MsgCategory.TX, 0, qm.iMsgInd);

                        if (qmt != null)
                        {
                            // Both bounds are strict: with the entry message at 10.0 s a packet at
                            // 12.5 s passes, while one at 11.0 s or 15.0 s is NotDetected.
                            if ((qmt.dStartTime < (qm.dStartTime + 5)) && (qmt.dStartTime > (qm.dStartTime + 1)))
                                qt2.UpdateTestResult(TestResult.PASS);
                            else
                                qt2.UpdateTestResult(TestResult.NotDetected);
                            qt2.UpdateTestDesc("ADT/6o packet is sent at " + StaticHelpers.FormatTime(qmt.dStartTime, Units.SECONDS) +
                        " Limits[ " + StaticHelpers.FormatTime(qm.dStartTime + 1, Units.SECONDS)
                        + "~" + StaticHelpers.FormatTime(qm.dStartTime + 5, Units.SECONDS) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qt2, qmt.GlobalPktIndex, qmt.dStartTime, qmt.dStopTime);
                            qITest.AddTest(qt2);
                        }
                        else
                        {
                            qt2.UpdateTestResult(TestResult.NotDetected);
                            qt2.UpdateTestDesc("Tester failed to send ADT/6o data packet.");
                            qITest.AddTest(qt2);
                        }

                        // At least five matching packets are required because the loop below reads
                        // indices 0 to 4.
                        List<QIMsg> qTmp = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qITmp.qIMsgs, MsgType.Auxiliary_Data_Transport_6_Odd);
                        if (qTmp.Count >= 5)
                        {
                            int temp;
                            // Five passes over the first five packets: temp 1 to 4 record the gap
                            // between packets temp-1 and temp into qt2, and temp 5 skips it
                            // because qTmp[5] need not exist when exactly five were found. Each
                            // pass adds its own qt3, giving five response sub-results.
                            for (temp = 1; temp < 6; temp++)
                            {
                                if(temp!=5)
                                ObjComm.objhelper.validateTimingbetweenMsgs(qt2, qTmp[temp - 1], qTmp[temp], 3, false, 2, false);
                                qt3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/6o packet", 3);
                                if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                                    qt3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/6o packet ", 3);
                                QIMsg qmTmp = ObjComm.objhelper.GetQImessageResponse(qITmp.qIMsgs, qTmp[temp - 1],
                                MsgDecodedEnum.RX_RESPONSE);
                                if (qmTmp != null)
                                {
                                    // Only the message-type codes 0xAAFF and 0xAAE9 count as PASS;
                                    // any other response type is FAIL, and no response at all is
                                    // NotDetected.
                                    if (qmTmp != null && ((int)qmTmp.msgType == 0xAAFF || (int)qmTmp.msgType == 0xAAE9))
                                        qt3.UpdateTestResult(TestResult.PASS);
                                    else
                                        qt3.UpdateTestResult(TestResult.FAIL);
                                    qt3.UpdateTestDesc("Response generated for ADT/6o data packet is "
                                        + qmTmp.msgType.ToString() + " at " + StaticHelpers.FormatTime(qmTmp.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt3, qmTmp.GlobalPktIndex, qmTmp.dStartTime, qmTmp.dStopTime);
                                }
                                else
                                {
                                    qt3.UpdateTestResult(TestResult.NotDetected);
                                    qt3.UpdateTestDesc("No response is generated for ADT/6o data packet at " + StaticHelpers.FormatTime(qTmp[temp - 1].dStartTime, Units.SECONDS));
                                }
                                qITest.AddTest(qt3);
                            }

                            // Responses are looked up again, this time in the whole capture rather
                            // than only the phase messages, and packets without a response are
                            // left out of resTm.
                            List<QIMsg> resTm = new List<QIMsg>();
                            foreach (QIMsg pkt in qTmp)
                            {
                                QIMsg qmTmp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, pkt,
                                    MsgDecodedEnum.RX_RESPONSE);
                                if (qmTmp != null)
                                    resTm.Add(qmTmp);
                            }

                            // qt4 is added only on failure: fewer than five responses, or the
                            // fifth starting 60 s or more after the first, e.g. 3.0 s and 63.0 s
                            // gives 60 and is NotDetected. Within 60 s nothing is added for
                            // sub-result 4.
                            if (resTm.Count >= 5)
                            {
                                if ((resTm[4].dStartTime - resTm[0].dStartTime) >= 60)
                                {
                                    qt4.UpdateTestDesc("5 responses not received within 60 sec");
                                    qt4.UpdateTestResult(TestResult.NotDetected);
                                    qITest.AddTest(qt4);
                                }
                            }
                            else
                            {

                                qt4.UpdateTestDesc("5 responses not received within 60 sec");
                                qt4.UpdateTestResult(TestResult.NotDetected);
                                qITest.AddTest(qt4);
                            }
                        }
                        else
                        {
                            // Fewer than five packets give a single NotDetected sub-result 3, and
                            // sub-result 4 is never evaluated.
                            qt3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/6o packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                                qt3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/6o packet", 3);
                            qt3.UpdateTestResult(TestResult.NotDetected);
                            qt3.UpdateTestDesc("Tester unable to send atleast 5 ADT/6o packets");
                            qITest.AddTest(qt3);
                        }
                    }
                    else
                    {
                        qt2.UpdateTestResult(TestResult.NotDetected);
                        qt2.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qt2);
                    } 
                }
                else
                {
                    // Without the phase, sub-results 2 to 4 are never added.
                    qt1.UpdateTestResult(TestResult.NotDetected);
                    qt1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/6o packets.");
                    qITest.AddTest(qt1);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the checks early; it is logged with the test id, and
                // sub-results already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retrn;
        }

        /// <summary>
        /// Builds the two progress entries passed to waitforvalidMsgs: Control_Error as item 1 and
        /// Auxiliary_Data_Transport_6_Odd as item 2, both RX_RESPONSE, each with texts for the seen
        /// and not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();

            StatusMessageElement ms1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.RX_RESPONSE);
            ms1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            ms1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            slist.Add(ms1);

            StatusMessageElement ms2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_6_Odd, false, 2, MsgDecodedEnum.RX_RESPONSE);
            ms2.strReceivedExpData = "Tester sent ADT/6o data packet.";
            ms2.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            slist.Add(ms2);

            

            // slist.Count, here 2, is passed as the number of status entries.
            StatusMessage obj = new StatusMessage(slist, slist.Count);
            return obj;
        }
    }
}

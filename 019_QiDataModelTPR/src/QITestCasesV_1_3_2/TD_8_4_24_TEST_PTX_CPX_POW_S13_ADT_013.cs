/*
 * Runs one power-transfer compliance case in which the tester loops a single packet built from
 * header value 0x76 and expects Auxiliary_Data_Transport_7_Even traffic, then grades the capture.
 * ExecuteTestcase starts the service, configures the looping packet, prompts the operator to
 * remove and re-place the coil, waits using AddStatusMsgs, and stores the captured messages as one
 * QIvalidationhelper. ValidateTest has to follow it, reading only the first stored helper and
 * adding numbered sub-results 1 to 4 to the case's QITestResult. Shared state is limited to
 * qIvalidationhelpers, ObjComm and testCase.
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
    class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_013 : iTestCase
    {
        #region properties
        /// <summary>
        /// Tester communication object used for every service, packet and capture call; filled by
        /// the constructor and replaceable through ObjComm.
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
        /// Backing field for testCase; null until the caller assigns it, yet dereferenced by both
        /// ExecuteTestcase and ValidateTest.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_013()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list here lets ValidateTest fall into its NotDetected branch when no
            // capture was stored.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// retrn is never changed, so this method returns false; results flow through
        /// qIvalidationhelpers instead.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retrn = false;
            // Service start and the Stop_Service call below happen even for an unselected case;
            // only the capture block is skipped.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listPackets = new List<QiPacket>();
                // The looped packet uses 0x76 both as its header argument and as the value given
                // to UpdatePayload; enableRandomPayload is set after the payload is filled.
                QiPacket pkt1 = new QiPacket(3, 0x00, 0x76, 0x00, false, false);
                pkt1.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x76));
                pkt1.PreambleCount = 0;
                pkt1.enableRandomPayload = true;
                listPackets.Add(pkt1);
                CoilType coiltype = CoilType.PT;
                // Runs before the packet loop and StartTestCase_V_1_3, so any reset it does
                // precedes this run's setup.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();

                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, 0, listPackets);

                // Section QI_POWR_8_4_24 is used in every app mode; only the ValidateTest titles
                // change for L2 modes.
                ObjComm.StartTestCase_V_1_3(24, coiltype, SectionID.QI_POWR_8_4_24);

                // Remove and then place the PT coil; the wait below begins only once both operator
                // prompts have returned.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL);

                ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, coiltype);

                // Uses 10 and the two-minute delay from QITimingParameters, with the two status
                // entries from AddStatusMsgs as progress targets.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One helper per run, tagged COMPLIANCE and PT; only index 0 is ever validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE, coiltype));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return retrn;
        }

        public bool ValidateTest()
        {
            bool retrn = false;
            // No stored capture marks the whole case NotDetected with a setup hint and skips every
            // detailed check.
            if (qIvalidationhelpers.Count > 0)
            {
                retrn = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's TestResult once the overload has added its
                // sub-results.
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
        /// Adds sub-results to qITest: 1 phase entry, 2 first packet timing and gaps between
        /// packets, 3 a response check per packet, 4 spread of five responses. Each branch stops at
        /// the first missing piece, so later sub-results are simply absent; a missing entry
        /// message, for instance, leaves only sub-results 1 and 2.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retrn = false;
            try
            {
                QITestResult qt1 = new QITestResult("TD_8_4_24 : Verify Power Transfer Phase", 1);
                QITestResult qt2 = new QITestResult("TD_8_4_24 : Verify ADT/7e packet", 2);
                QITestResult qt3 = null;
                QITestResult qt4 = new QITestResult("TD_8_4_24 : Verify ADT/7e response packets timing", 4);
                // L2 and L2_EPP modes swap the TD_8_4_24 titles for TD_8_4_25; qt3 is built per
                // packet further down.
                if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                {
                    qt1 = new QITestResult("TD_8_4_25 : Verify Power Transfer Phase", 1);
                    qt2 = new QITestResult("TD_8_4_25 : Verify ADT/7e packet", 2);
                    qt3 = null;
                    qt4 = new QITestResult("TD_8_4_25 : Verify ADT/7e response packets timing", 4);
                }
                // Checks that a power transfer phase with Auxiliary_Data_Transport_7_Even messages
                // exists, then swaps qITmp for the GetMaxPhaseMsgs result, whose qIMsgs serve the
                // phase-level searches.
                QIPhaseControl qITmp = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,
                    Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Auxiliary_Data_Transport_7_Even);
                if (qITmp != null)
                {
                    qITmp = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Transport_7_Even);
                    qt1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qt1);
                    // The QI_POWR_Entry message decoded as DATA_COLLECTED_EPP5 sets the timing
                    // anchor; its iMsgInd is passed to GetQImessage, which searches the whole
                    // capture for the TX packet.
                    QIMsg qm = ObjComm.objhelper.GetExpectedQIMessage(qITmp.qIMsgs,
                        MsgType.QI_POWR_Entry, MsgDecodedEnum.DATA_COLLECTED_EPP5);
                    if (qm != null)
                    {
                        QIMsg qmt = ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.Auxiliary_Data_Transport_7_Even, MsgCategory.TX, 0, qm.iMsgInd);

                        if (qmt != null)
                        {
                            // Strict window: entry at 20.0 s accepts a packet at 23.0 s but
                            // rejects 21.0 s or 25.0 s as NotDetected.
                            if ((qmt.dStartTime < (qm.dStartTime + 5)) && (qmt.dStartTime > (qm.dStartTime + 1)))
                                qt2.UpdateTestResult(TestResult.PASS);
                            else
                                qt2.UpdateTestResult(TestResult.NotDetected);
                            qt2.UpdateTestDesc("ADT/7e packet is sent at " + StaticHelpers.FormatTime(qmt.dStartTime, Units.SECONDS) +
                        " Limits[ " + StaticHelpers.FormatTime(qm.dStartTime + 1, Units.SECONDS)
                        + "~" + StaticHelpers.FormatTime(qm.dStartTime + 5, Units.SECONDS) + " ]");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qt2, qmt.GlobalPktIndex, qmt.dStartTime, qmt.dStopTime);
                            qITest.AddTest(qt2);
                        }
                        else
                        {
                            qt2.UpdateTestResult(TestResult.NotDetected);
                            qt2.UpdateTestDesc("Tester failed to send ADT/7e data packet.");
                            qITest.AddTest(qt2);
                        }

                        // Five or more matching packets are needed since the loop reads indices 0
                        // to 4.
                        List<QIMsg> qTmp = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qITmp.qIMsgs, MsgType.Auxiliary_Data_Transport_7_Even);
                        if (qTmp.Count >= 5)
                        {
                            int temp;
                            // Covers the first five packets: passes 1 to 4 time the gap between
                            // packets temp-1 and temp into qt2, and pass 5 skips it because index
                            // 5 need not exist with exactly five packets. A fresh qt3 per pass
                            // yields five response sub-results.
                            for (temp = 1; temp < 6; temp++)
                            {
                                if(temp!=5)
                                ObjComm.objhelper.validateTimingbetweenMsgs(qt2, qTmp[temp - 1], qTmp[temp], 3, false, 2, false);
                                qt3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/7e packet", 3);
                                if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                                    qt3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/7e packet ", 3);
                                QIMsg qmTmp = ObjComm.objhelper.GetQImessageResponse(qITmp.qIMsgs, qTmp[temp - 1],
                                MsgDecodedEnum.RX_RESPONSE);
                                if (qmTmp != null)
                                {
                                    // PASS only for message-type codes 0xAAFF or 0xAAE9; another
                                    // response type is FAIL, and a missing response is
                                    // NotDetected.
                                    if (qmTmp != null && ((int)qmTmp.msgType == 0xAAFF || (int)qmTmp.msgType == 0xAAE9))
                                        qt3.UpdateTestResult(TestResult.PASS);
                                    else
                                        qt3.UpdateTestResult(TestResult.FAIL);
                                    qt3.UpdateTestDesc("Response generated for ADT/7e data packet is "
                                        + qmTmp.msgType.ToString() + " at " + StaticHelpers.FormatTime(qmTmp.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qt3, qmTmp.GlobalPktIndex, qmTmp.dStartTime, qmTmp.dStopTime);
                                }
                                else
                                {
                                    qt3.UpdateTestResult(TestResult.NotDetected);
                                    qt3.UpdateTestDesc("No response is generated for ADT/7e data packet at " + StaticHelpers.FormatTime(qTmp[temp - 1].dStartTime, Units.SECONDS));
                                }
                                qITest.AddTest(qt3);
                            }

                            // This second lookup searches the whole capture, not just the phase
                            // messages, and drops packets that got no response.
                            List<QIMsg> resTm = new List<QIMsg>();
                            foreach (QIMsg pkt in qTmp)
                            {
                                QIMsg qmTmp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, pkt,
                                    MsgDecodedEnum.RX_RESPONSE);
                                if (qmTmp != null)
                                    resTm.Add(qmTmp);
                            }

                            // qt4 is recorded only on failure: under five responses, or the fifth
                            // starting 60 s or more after the first, e.g. 5.0 s and 66.0 s gives
                            // 61 and is NotDetected. A spread under 60 s adds nothing for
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
                            // With fewer than five packets there is one NotDetected sub-result 3
                            // and no sub-result 4 at all.
                            qt3 = new QITestResult("TD_8_4_24 : Verify Response of ADT/7e packet", 3);
                            if (QIHelper.QIAppmode == QIAppMode.QI_L2 || QIHelper.QIAppmode == QIAppMode.QI_L2_EPP)
                                qt3 = new QITestResult("TD_8_4_25 : Verify Response of ADT/7e packet", 3);
                            qt3.UpdateTestResult(TestResult.NotDetected);
                            qt3.UpdateTestDesc("Tester unable to send atleast 5 ADT/7e packets");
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
                    qt1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/7e packets.");
                    qITest.AddTest(qt1);
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining checks; it is logged with the test id and
                // sub-results already in qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retrn;
        }

        /// <summary>
        /// Returns the two progress entries for waitforvalidMsgs: Control_Error as item 1 and
        /// Auxiliary_Data_Transport_7_Even as item 2, both RX_RESPONSE, with texts for seen and
        /// not-yet-seen states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> slist = new List<StatusMessageElement>();

            StatusMessageElement ms1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.RX_RESPONSE);
            ms1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            ms1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            slist.Add(ms1);

            StatusMessageElement ms2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Even, false, 2, MsgDecodedEnum.RX_RESPONSE);
            ms2.strReceivedExpData = "Tester sent ADT/7e data packet.";
            ms2.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            slist.Add(ms2);



            // The count passed is slist.Count, which is 2 here.
            StatusMessage obj = new StatusMessage(slist, slist.Count);
            return obj;
        }
    }
}

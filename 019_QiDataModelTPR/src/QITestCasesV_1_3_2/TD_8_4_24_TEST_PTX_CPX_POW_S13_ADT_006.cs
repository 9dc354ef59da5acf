/*
 * Runs and judges a power-transfer test in which the tester loops an ADT/3o data packet on an S13
 * coil and checks how the BSUT replies. ExecuteTestcase starts the service, queues the looping
 * packet, walks the operator through placement, waits for the messages listed by AddStatusMsgs and
 * appends one QIvalidationhelper capture to qIvalidationhelpers. ValidateTest() has to run after
 * that. It hands the first capture to ValidateTest(QITestResult, QIvalidationhelper), which adds
 * sub-results to the case's result object for phase entry, packet timing, per-packet SST replies
 * and the spread of five replies. In two GAT app modes every sub-result uses the matching
 * TD_8_4_25 ID instead of the TD_8_4_24 one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using LordeLix;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_4_24: POWER TRANSFER PHASE TESTS on S13 instance: ADT/3o DATA PACKET of Qi Spec v1.3.2.
    /// </summary>
    /// <remarks>
    /// References - WPC_TD_Qi_v1.3.2_CB_003_20201229. Updated to V_006_20210212 After 1.3.2 Doc Update Call (12-02-2021)
    /// Qi Part1 v1.3.2 References - Section 8.5.2, Figure 88. 
    /// </remarks>
    /// <version>Version 6.8 22/08/2025</version>
    internal class TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_006 : iTestCase
    {
        #region DataMembers
        /// <summary>
        /// QI_TesterCommCfg comm member.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// TetsCase Object.
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// QiValidator List.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties

        /// <summary>
        /// Testcase property.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// ObjComm property.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Validationhelper List Property
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            // ValidateTest() reads only element 0 of this list, so a replacement list must hold
            // the capture of interest first; an empty list makes the result INCOMPLETE.
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Default Constructor.
        /// </summary>
        public TD_8_4_24_TEST_PTX_CPX_POW_S13_ADT_006()
        {
            // The list starts empty so that ValidateTest() can make its Count check even before
            // ExecuteTestcase has stored a capture.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Execute Steps for this test case.
        /// </summary>
        /// <returns> return true on success OR False on Failure.</returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // The service starts before the selection check, and Stop_Service below runs whether
            // the case is selected or not, so each start is paired with a stop.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // When the case is not selected, no capture is stored and a later ValidateTest() call
            // reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Add packet to queue being looping to bring COUPLED Phase
                List<QiPacket> ADTQipacketsList = new List<QiPacket>();
                // A single packet built with the value 0x37, which also goes to UpdatePayload to
                // fill its payload; PreambleCount is zeroed and random payload is enabled before
                // the packet is queued.
                QiPacket adtpacket = new QiPacket(3, 0, 0x37, 0, false, false);
                adtpacket.payload.AddRange(m_ObjComm.objhelper.UpdatePayload(0x37));
                adtpacket.PreambleCount = 0;
                adtpacket.enableRandomPayload = true;
                ADTQipacketsList.Add(adtpacket);

                CoilType ePTUCoiltype = CoilType.S13_Coil;

                // Earlier test-case state is cleared, then the loop is armed, then
                // StartTestCase_V_1_3 runs, so the ADT/3o packet is already queued when the test
                // begins.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                m_ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.Rp0_RP0_WithCRC_Packets_continuously, ADTQipacketsList);
                m_ObjComm.StartTestCase_V_1_3(24, ePTUCoiltype, SectionID.Section8542, true, false, null, false, -1, true, 0, false, false, -1);
                // The operator is asked to place the standard PTX coil first and then to remove
                // the S13 coil.
                m_ObjComm.Pol_UserInteractions(TestAction.Place, QITestSuiteFrmwrkHelper.ePTX_StandardCoil, true, true, false);
                m_ObjComm.Pol_UserInteractions(TestAction.Remove, ePTUCoiltype, true, true, false);
                // Waits for the messages described by AddStatusMsgs, bounded by the two-minute
                // delay from QITimingParameters; the capture taken next is what validation later
                // reads at index 0.
                m_ObjComm.waitforvalidMsgs(10, m_ObjComm.QITimingParameters._2_MinutesDelay, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, ePTUCoiltype));
            }
            m_ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Handles Validation of Test Results.
        /// </summary>
        /// <returns>Returns TRUE if Passed, else returns FALSE.</returns>
        public bool ValidateTest()
        {
            bool result = false;
            // Only the first stored capture is validated; any later entries in the list are
            // ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back to UpdateTestResult once the
                // sub-results have been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Having no capture at all counts as a run that could not be judged, so it is
                // reported as INCOMPLETE rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        /// <summary>
        /// Validation method for TD_8_4_24.
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;
            try
            {
                /*--------------------------------QITestResult1---------------------------------------*/
                /*Verify Power Transfer Phase*/
                QITestResult qITestResulttd24_1 = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_1,
                       (int)QiValidationIDs_V_1_3_2.Result_ID4);
                // qITestResult starts as the packet-timing sub-result (_3); further down, the same
                // variable is reused for the reply (_4) and reply-spread (_5) sub-results.
                QITestResult qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_3,
                       (int)QiValidationIDs_V_1_3_2.Result_ID4);

                // In either GAT mode the sub-result is rebuilt with the TD_8_4_25 ID of the same
                // number; every sub-result created below repeats this swap.
                if ((QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT) || (QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithFeedbackSIT_1_3_GAT))
                {
                    /*--------------------------------QITestResult1---------------------------------------*/
                    /*Verify Power Transfer Phase*/
                    qITestResulttd24_1 = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_1,
                       (int)QiValidationIDs_V_1_3_2.Result_ID4);
                    qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_3,
                       (int)QiValidationIDs_V_1_3_2.Result_ID4);

                }
                /*Get captured PowerTransferPhase messages list from Tpr Controller*/
                QIPhaseControl qIPhase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Int_PowerTransfer_ID, 0, 0, MsgType.ADTResponse);
                // The first lookup only tests whether a power-transfer phase with ADT/3o responses
                // exists; the phase actually used is then replaced by the one GetMaxPhaseMsgs
                // returns.
                if (qIPhase != null)
                {
                    //Get Phase with Max packets in GATPR14.1 based on Max Doc pkts received.
                    qIPhase = m_ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Int_PowerTransfer_ID, MsgType.ADTResponse);

                    // Phase entry passes as soon as such a phase exists; every check after this
                    // reads the messages of the replacement phase.
                    qITestResulttd24_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestResulttd24_1);
                    // The INCOMPLETE message anchors the timing window; if it is missing, the
                    // phase sub-result is turned into a failure about the RP/0 packet.
                    QIMsg incompletelowerbound = m_ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.INCOMPLETE, MsgDecodedEnum.INCOMPLETE);
                    if (incompletelowerbound != null)
                    {
                        // The packet is searched for in the whole capture, not only in the chosen
                        // phase, and the index of the INCOMPLETE message is passed to the search.
                        QIMsg RPPacket = m_ObjComm.objhelper.GetQImessage(qIvalidationhelper.qIMsgs, true, MsgType.ADTResponse, MsgCategory.DataPacket, 0, incompletelowerbound.iMsgInd);
                        if (RPPacket != null)
                        {
                            // Both bounds are exclusive and sit 1 and 5 after the INCOMPLETE
                            // start: with INCOMPLETE at 10.0, a packet at 12.3 passes, while
                            // packets at 11.0 or 15.0 fail.
                            if (RPPacket.dStartTime < incompletelowerbound.dStartTime + 5 && RPPacket.dStartTime > incompletelowerbound.dStartTime + 1)
                                qITestResult.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult.UpdateTestResult(TestResult.FAIL);

                            qITestResult.UpdateTestDesc("ADT/3o packet is sent at " + StaticHelpers.FormatTime(RPPacket.dStartTime) + " Limits[ " +
                                StaticHelpers.FormatTime((incompletelowerbound.dStartTime + 1)) + "~" + StaticHelpers.FormatTime((incompletelowerbound.dStartTime + 5)) + " ]");

                            //To map validated testcase result with the stop packets index in the log file
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, RPPacket.GlobalPktIndex, RPPacket.dStartTime, RPPacket.dStopTime);

                            // The timing sub-result is added only when the packet was found, after
                            // its log index and times have been mapped.
                            qITest.AddTest(qITestResult);
                        }
                        else
                        {
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Tester failed to send ADT/3o data packet.");
                        }
                        // The reply checks need at least five ADT/3o packets from the chosen
                        // phase; fewer than five yields one failed _4 sub-result instead.
                        List<QIMsg> qIadt = m_ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.ADTResponse);
                        if (qIadt.Count >= 5)
                        {
                            /*Get captured responses after ADT/3o packet sent from Gat PPR 1.3.1*/
                            QITestResult qITestResultTiming = qITestResult;

                            for (int j = 0; j < 5; j++)
                            {
                                // Spacing is checked for the pairs (0,1), (1,2), (2,3) and (3,4),
                                // four checks in all; at j = 4 there is no next packet among the
                                // first five.
                                if (j != 4)
                                    m_ObjComm.objhelper.validateTimingbetweenMsgs(qITestResultTiming, qIadt[j], qIadt[j + 1], 3, false, 2);

                                // Spacing and index mapping attach to the timing sub-result on
                                // every pass.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResultTiming, qIadt[j].GlobalPktIndex, qIadt[j].dStartTime, qIadt[j].dStopTime);

                                /* --------------------------------QITestResult3---------------------------------------*/
                                /*Verify Response of ADT/3o data packet */
                                qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_4,
                                      (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                if ((QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT) || (QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithFeedbackSIT_1_3_GAT))
                                {
                                    /* --------------------------------QITestResult3---------------------------------------*/
                                    /*Verify Response of ADT/3o data packet */
                                    qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_4,
                                          (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                }
                                /*Check for Renegotiation*/
                                QIMsg qiSSTRENresp = m_ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, qIadt[j], MsgDecodedEnum.SST);
                                // The reply to packet j is looked up within the chosen phase. An
                                // SST or CE_SST command passes, any other reply type is marked
                                // NotSelected, and no reply fails.
                                if (qiSSTRENresp != null)
                                {

                                    if (qiSSTRENresp?.msgType == MsgType.CommandSST || qiSSTRENresp?.msgType == MsgType.CommandCE_SST)
                                        qITestResult.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITestResult.UpdateTestResult(TestResult.NotSelected);

                                    // The description names the reply type and its time whatever
                                    // the verdict is.
                                    qITestResult.UpdateTestDesc("Response generated for ADT/3o data packet is " + qiSSTRENresp.msgType.ToString() + " at " + StaticHelpers.FormatTime(qiSSTRENresp.dStartTime));
                                    /*To map validated testcase result with the Received messages packets index in the log file*/
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult, qiSSTRENresp.GlobalPktIndex, qiSSTRENresp.dStartTime, qiSSTRENresp.dStopTime);

                                }
                                else
                                {
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITestResult.UpdateTestDesc("No response is generated for ADT/3o data packet at " + StaticHelpers.FormatTime((qIadt[j].dStartTime))); ;
                                }
                                // Added inside the loop, so qITest receives one reply sub-result
                                // for each of the five packets, five in all.
                                qITest.AddTest(qITestResult);
                            }
                            List<QIMsg> qiADTL = new List<QIMsg>();
                            // This pass covers every ADT/3o packet in the phase, not only the
                            // first five, searches replies in the whole capture and keeps only the
                            // packets that got one.
                            foreach (QIMsg qIMsg in qIadt)
                            {
                                QIMsg temp = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.SST);
                                if (temp != null)
                                    qiADTL.Add(temp);
                            }
                            // With five or more replies, the first and fifth start times must be
                            // less than 60 apart, a unit the description text calls seconds.
                            // Replies at 100 and 150 span 50 and add nothing; replies at 100 and
                            // 170 span 70 and add a failed _5 sub-result.
                            if (qiADTL.Count >= 5)
                            {
                                if ((qiADTL[4].dStartTime - qiADTL[0].dStartTime) < 60)
                                {
                                    // valid resps
                                }
                                else
                                {
                                    /* --------------------------------QITestResult4---------------------------------------*/
                                    /* Verify SST Response Packets Timing */
                                    qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_5,
                                        (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                    if ((QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT) || (QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithFeedbackSIT_1_3_GAT))
                                    {
                                        /* --------------------------------QITestResult4---------------------------------------*/
                                        /* Verify SST Response Packets Timing */
                                        qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_5,
                                            (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                    }

                                    qITestResult.UpdateTestDesc("5 responses not received within 60 sec");
                                    qITestResult.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qITestResult);
                                }
                            }
                            else
                            {
                                /* --------------------------------QITestResult4---------------------------------------*/
                                /* Verify SST Response Packets Timing */
                                qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_5,
                                    (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                // Fewer than five replies fails _5 with the same text as a spread
                                // that is too slow.
                                if ((QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT) || (QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithFeedbackSIT_1_3_GAT))
                                {
                                    /* --------------------------------QITestResult4---------------------------------------*/
                                    /* Verify SST Response Packets Timing */
                                    qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_5,
                                        (int)QiValidationIDs_V_1_3_2.Result_ID4);

                                }

                                qITestResult.UpdateTestDesc("5 responses not received within 60 sec");
                                qITestResult.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestResult);
                            }
                        }
                        else
                        {
                            /* --------------------------------QITestResult3---------------------------------------*/
                            /*Verify Response of ADT/3o data packet */
                            qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_24_4,
                                  (int)QiValidationIDs_V_1_3_2.Result_ID4);

                            // When fewer than five packets were captured, this one failed _4
                            // sub-result stands in for all the per-packet reply checks.
                            if ((QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithoutFeedbackSIT_Wo_PowEstAlgo_1_3_GAT) || (QIHelper.QIAppmode == QIAppMode.PTX_CPX_WithFeedbackSIT_1_3_GAT))
                            {
                                /* --------------------------------QITestResult3---------------------------------------*/
                                /*Verify Response of ADT/3o data packet */
                                qITestResult = new QITestResult(QiDataResultsModel.TestIDCollectionNew.TD_8_4_25_4,
                                      (int)QiValidationIDs_V_1_3_2.Result_ID4);

                            }
                            qITestResult.UpdateTestResult(TestResult.FAIL);
                            qITestResult.UpdateTestDesc("Tester unable to send atleast 5 ADT/3o packets");
                            qITest.AddTest(qITestResult);
                        }
                    }
                    else
                    {
                        // Without an INCOMPLETE message, the phase sub-result that was marked PASS
                        // above is set to FAIL with a note about the RP/0 packet.
                        qITestResulttd24_1.UpdateTestResult(TestResult.FAIL);
                        qITestResulttd24_1.UpdateTestDesc("Tester failed to send RP/0 data packet.");
                        qITest.AddTest(qITestResulttd24_1);
                    }
                }
                else
                {
                    // If no matching power-transfer phase exists, the phase sub-result fails and
                    // every later check is skipped.
                    qITestResulttd24_1.UpdateTestResult(TestResult.FAIL);
                    qITestResulttd24_1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with ADT/3o packets.");
                    qITest.AddTest(qITestResulttd24_1);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test ID and then swallowed; sub-results added
                // before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.IPCLogger, testCase.TestId + $"--> ValidateTest()" + ex);
            }
            return ret;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Helper mehtod to add status messages.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the expected-message list that waitforvalidMsgs watches. Each element pairs a
            // message type with the operator text shown when it has been received or is still
            // missing.
            List<StatusMessageElement> completemsgs = new List<StatusMessageElement>();
            // First expected item: an SST response, showing that communication with the BSUT is
            // up.
            StatusMessageElement status = new StatusMessageElement(MsgType.SSTResponse, false, 1, MsgDecodedEnum.SST);
            status.strReceivedExpData = "Tester establishes Communication with BSUT.";
            status.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";

            completemsgs.Add(status);

            // Second item: the looped ADT/3o packet, matched through MsgDecodedEnum.SST just like
            // the first.
            StatusMessageElement ADTPacket = new StatusMessageElement(MsgType.ADTResponse, false, 2, MsgDecodedEnum.SST);
            ADTPacket.strReceivedExpData = "Tester sent ADT/3o data packet.";
            ADTPacket.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            completemsgs.Add(ADTPacket);

            return new StatusMessage(completemsgs, 2);
        }
        #endregion
    }
}

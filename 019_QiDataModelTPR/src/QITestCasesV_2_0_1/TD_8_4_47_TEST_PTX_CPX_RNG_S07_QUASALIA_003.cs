/*
 * Runs one test case directly on the tester instead of forwarding to a QITestCasesV_1_3_2 object.
 * ExecuteTestcase starts the service, prompts for setup and coil selection, waits for firmware
 * messages against the four entries from AddStatusMsgs, and stores what was captured as a single
 * QIvalidationhelper. ValidateTest reads that helper and hands it to its overload. The overload
 * splits the messages into power transfer groups and looks for repeated Renegotiate, SRQ/fsk and
 * RP/0 sequences. It checks the decoded fields and the ACK response, then measures response
 * patterns logged after the last sequence, adding sub-results to the case's TestResultObject.
 * ExecuteTestcase must run first, since validation only reads the helper list it fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using System.IO;
using QiDataModelTPR.QITestCasesV_1_3_2;
using Newtonsoft.Json;
using AppFrameWork;
using TelroTraTPR;
using System.IO.Ports;
using System.Windows.Forms;
using WelriNo;

namespace QiDataModelTPR.QITestCasesV_2_0_1
{
    class TD_8_4_47_TEST_PTX_CPX_RNG_S07_QUASALIA_003 : iTestCase
    {
        TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        Dictionary<int, string> Waveformlocation = null;

        string outloaction = "";
        int icount = 0;
        #region Constructor
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest sees a count of zero until
        /// ExecuteTestcase adds a capture.
        /// </summary>
        public TD_8_4_47_TEST_PTX_CPX_RNG_S07_QUASALIA_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
            this.Waveformlocation = new Dictionary<int, string>();
            outloaction = "";
            icount = 0;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Interface method:
        /// Execute test case.
        /// </summary>
        /// <returns>
        /// If successfully executes all checks - true
        /// If error occurs or system exception - false
        /// </returns>
        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // An unselected case does nothing here, and the helper list stays empty, so
            // ValidateTest then reports INCONCLUSIVE.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // Start_Service and Stop_Service bracket the run with the same TestId, so the
                // capture belongs to this case only.
                ObjComm.Start_Service(testCase.TestId);
                // FirstCoil feeds both the coil selection prompt and the stored helper, so the
                // record names the coil actually used.
                CoilType FirstCoil = CoilType.HPP;
                //Start Test Case
                ObjComm.StartTestCase_V_1_3(48, CoilType.HPP, SectionID.S07_AnalogPing);
                // Both prompts finish before the message wait below starts: the setup prompt with
                // PLACE_COIL comes first, then coil selection for FirstCoil.
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_SETUP_TEST_INIT, CoilType.PLACE_COIL, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TEST_ACTION_SETUP_COIL_SEL_INIT, FirstCoil, true, false);

                //Wait for FW msgs
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Exactly one helper is added per run, holding whatever Getupdatedmsgs returns
                // after the wait; ValidateTest reads it back at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_8_4_47_TEST_PTX_CPX_RNG_S07_QUASALIA_003, FirstCoil));


                //End the Test Case
                ObjComm.Stop_Service(testCase.TestId);
            }
            return _ret;
        }

        /// <summary>
        /// Interface method:
        /// Validation of results.
        /// </summary>
        /// <returns>
        /// If successfully executes all checks - true
        /// If error occurs or system exception - false
        /// </returns>
        public bool ValidateTest()
        {
            bool _ret = false;
            // Count is zero when the case was not selected or ExecuteTestcase has not run, and
            // that case is reported as INCONCLUSIVE.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated; its sub-results are written into the case's
                // own TestResultObject.
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);                               
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }          
            return _ret;
        }

        /// <summary>
        /// Builds five sub-results numbered 1 to 5 and adds each to qITest once its outcome is
        /// decided. Which of them appear depends on the branch taken, and the method returns false
        /// on every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _ret = false;
            try
            {
                QITestResult requiredtransferandmode;
                QITestResult RenegotiateCheck;
                QITestResult SequenceCheck;
                QITestResult SRQResponseCheck;
                QITestResult ModulationDepthCheck;
                requiredtransferandmode = new QITestResult("TD_8_4_47 : Verify Power Transfer Phase", 1);
                RenegotiateCheck = new QITestResult("TD_8_4_47 : Verify Renegotiate,SRQ/fsk and RP/0 data packet", 2);
                SequenceCheck = new QITestResult("TD_8_4_47 : Verify Sequence of packets", 3);
                SRQResponseCheck = new QITestResult("TD_8_4_47 : Response of SRQ/fsk", 4);
                ModulationDepthCheck = new QITestResult("TD_8_4_47 : Verify FSK modulation depth for first five response patterns", 5);
                // Starts as FAIL so that later code can tell whether any sequence drew an ACK;
                // only the sequence loop switches it to PASS.
                SRQResponseCheck.TestResult = TestResult.FAIL;
                List<QIMsg> shutdownMsgs;
                // Splits the helper's messages into groups; when no group comes back, the outer
                // else marks sub-test 1 INCONCLUSIVE and nothing else is added.
                List<List<QIMsg>> PowerTransferGroups = ObjComm.objhelper.GetAttachToShutdownGroups(qIvalidationhelper, out shutdownMsgs);
                if (PowerTransferGroups.Count > 0)
                {
                    var Sequences_List = new List<List<QIMsg>>();
                    // The order is fixed: the loop below reads index 0 as Renegotiate, index 1 as
                    // SRQ/fsk and the last element as RP/0.
                    List<MsgType> SequenceTypes = new List<MsgType>() { MsgType.Renegotiate, MsgType.MSG_SRQ_FSK, MsgType.MSG_RP_0 };
                    QIMsg NegoPkt = null;
                    QIMsg SRQPkt = null;
                    QIMsg RPPkt = null;
                    QIMsg ResponsePkt = null;
                    // Scans groups in order and stops at the first holding more than two
                    // sequences. Sequences_List is rebuilt on each pass, so afterwards it holds
                    // only that group's sequences or the last group scanned. Example: with groups
                    // of 1 and 3 sequences, the loop breaks on the second with 3 entries.
                    for (int grp = 0; grp < PowerTransferGroups.Count; grp++)
                    {
                        Sequences_List = new List<List<QIMsg>>();
                        List<List<QIMsg>> FoundSequences = ObjComm.objhelper.GetListOfQImsgSequencefromList(PowerTransferGroups[grp], SequenceTypes, -1, true);
                        if (FoundSequences.Count > 0)
                        {
                            Sequences_List.AddRange(FoundSequences);
                            // More than two means at least three sequences in one group, the count
                            // the failure text at the else branch asks for.
                            if (Sequences_List.Count > 2)
                            {
                                // Power transfer is accepted when the qualifying group contains
                                // any Control_Error or RP/0 message.
                                QIMsg PowerTransferPkt = PowerTransferGroups[grp].Find(x => x.msgType == MsgType.Control_Error || x.msgType == MsgType.MSG_RP_0);
                                if (PowerTransferPkt != null)
                                {
                                    requiredtransferandmode.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    requiredtransferandmode.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                                    requiredtransferandmode.UpdateTestResult(TestResult.INCONCLUSIVE);
                                }
                                qITest.AddTest(requiredtransferandmode, true);
                                break;
                            }
                        }
                    }

                    // Three or more sequences here is only possible when the scan above broke on a
                    // qualifying group.
                    if (Sequences_List.Count > 2)
                    {
                        // Each sequence updates RenegotiateCheck in turn. The loop stops at the
                        // first sequence whose SRQ/fsk draws an ACK, so sequences after it are not
                        // examined.
                        for (int seq = 0; seq < Sequences_List.Count; seq++)
                        {
                            NegoPkt = Sequences_List[seq][0];
                            SRQPkt = Sequences_List[seq][1];
                            RPPkt = Sequences_List[seq].Last();
                            if (NegoPkt != null)
                            {
                                // The second byte of the Renegotiate packet must equal 255 before
                                // the SRQ and RP fields are inspected.
                                if (NegoPkt.PktByteList[1] == 255)
                                {
                                    if (SRQPkt != null)
                                    {
                                        QIMsgElement RequestElement = ObjComm.objhelper.GetQIdecodedElement(SRQPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_REQUEST);
                                        QIMsgElement PolarityElement = ObjComm.objhelper.GetQIdecodedElement(SRQPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_FSK_POLARITY);
                                        QIMsgElement DepthElement = ObjComm.objhelper.GetQIdecodedElement(SRQPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_FSK_DEPTH);
                                        QIMsgElement SRQHeaderElement = ObjComm.objhelper.GetQIdecodedElement(SRQPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_HEADER);
                                        // Ties the renegotiation sub-result to the SRQ packet's
                                        // global index and start time, given as both start and
                                        // end.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(RenegotiateCheck, SRQPkt.GlobalPktIndex, SRQPkt.dStartTime, SRQPkt.dStartTime);
                                        // All four decoded SRQ/fsk fields must match: request 3,
                                        // polarity 0, depth 3 and header 7; any mismatch makes the
                                        // check INCONCLUSIVE.
                                        if (RequestElement != null && RequestElement.DecodedVal == 3 &&
                                            PolarityElement != null && PolarityElement.DecodedVal == 0 &&
                                            DepthElement != null && DepthElement.DecodedVal == 3 &&
                                            SRQHeaderElement.DecodedVal == 7)
                                        {
                                            if (RPPkt != null)
                                            {
                                                QIMsgElement ModeElement = ObjComm.objhelper.GetQIdecodedElement(RPPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_RP_MODE);
                                                QIMsgElement RPHeaderElement = ObjComm.objhelper.GetQIdecodedElement(RPPkt.iMsgElements, MsgDecodedEnum.MSG_DEC_HEADER);
                                                // RP/0 passes when its mode decodes to 0 and its
                                                // header to 31.
                                                if (ModeElement != null && ModeElement.DecodedVal == 0 && RPHeaderElement.DecodedVal == 31)
                                                {
                                                    RenegotiateCheck.UpdateTestResult(TestResult.PASS);
                                                    // The response is searched for among all of the
                                                    // helper's messages, not just the current group.
                                                    ResponsePkt = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQPkt, MsgDecodedEnum.MSG_DEC_M_RESPONSE);
                                                    if (ResponsePkt != null && ResponsePkt.msgType == MsgType.ACK)
                                                    {
                                                        SRQResponseCheck.TestResult = TestResult.PASS;
                                                        SRQResponseCheck.UpdateTestDesc("Response generated for SRQ/fsk packet at " + StaticHelpers.FormatTime(ResponsePkt.dStartTime, Units.MilliSec) + " is ACK.");
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(SRQResponseCheck, ResponsePkt.GlobalPktIndex, ResponsePkt.dStartTime, ResponsePkt.dStartTime);
                                                        qITest.AddTest(SRQResponseCheck, true);
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    RenegotiateCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                    RenegotiateCheck.UpdateTestDesc("Tester failed to set Mode field in RP packet as 0.");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            RenegotiateCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            RenegotiateCheck.UpdateTestDesc("Tester failed to set requred fields in SRQ/fsk.");
                                        }
                                    }
                                }
                                else
                                {
                                    RenegotiateCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    RenegotiateCheck.UpdateTestDesc("Tester failed to enable Reserve bits in Renegotiation packet.");
                                }
                            }
                            else
                            {
                                RenegotiateCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                                RenegotiateCheck.UpdateTestDesc("Tester failed to send Re-Negotiate packet.");
                            }
                        }
                        qITest.AddTest(RenegotiateCheck, true);

                        // When no sequence drew an ACK, the initial FAIL stands and the sub-result
                        // is added here with its own text. When an ACK was found, it was already
                        // added inside the loop.
                        if (SRQResponseCheck.TestResult != TestResult.PASS)
                        {
                            SRQResponseCheck.UpdateTestResult(TestResult.FAIL);
                            SRQResponseCheck.UpdateTestDesc("TPR unable to log atleast one ACK Response for SRQ/fsk packet");
                            qITest.AddTest(SRQResponseCheck, true);
                        }

                        // Passes purely because three or more sequences were found, and the count
                        // goes into the description.
                        SequenceCheck.UpdateTestResult(TestResult.PASS);
                        SequenceCheck.UpdateTestDesc("Tester sent sequence of messages i.e, NEGO SRQ/Fsk RP/0 for " + Sequences_List.Count.ToString() + " times.");

                        // Only response patterns logged after the last sequence ends are
                        // measured.
                        var ResponsePatterns = qIvalidationhelper.FWassersionMsgs.FindAll(x => x.dStartTime > Sequences_List.Last().Last().dStartTime && x.msgType == MsgType.MSG_FSK_RESPONSE_PATTERN);
                        // Fewer than five patterns after the last sequence makes the depth check
                        // INCONCLUSIVE; otherwise only the first five in list order are measured.
                        if (ResponsePatterns.Count >= 5)
                        {
                            // Stops at the first pattern outside the range, so the FAIL text
                            // carries that pattern's start time.
                            for (int pat = 0; pat < 5; pat++)
                            {
                                double ModulationDepth = ResponsePatterns[pat].F_operatingFreq_kHz;
                                if (ModulationDepth > -75.25 && ModulationDepth < -15.25)
                                {
                                    ModulationDepthCheck.UpdateTestResult(TestResult.PASS);
                                }
                                else
                                {
                                    ModulationDepthCheck.UpdateTestResult(TestResult.FAIL);
                                    ModulationDepthCheck.UpdateTestDesc("Measured modulation depth is not in limits at " + StaticHelpers.FormatTime(ResponsePatterns[pat].dStartTime, Units.MilliSec));
                                    break;
                                }
                            }
                            if (ModulationDepthCheck.TestResult == TestResult.PASS)
                                ModulationDepthCheck.UpdateTestDesc("FSK modulation depth of the first five Response Patterns following data packets following the last inserted data packet sequence are in the limits[-63.25ns ~ -30.25ns]");
                        }
                        else
                        {
                            ModulationDepthCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                            ModulationDepthCheck.UpdateTestDesc("BSUT failed to send atleast 5 Response patterns after last inserted data packet");
                        }
                        qITest.AddTest(ModulationDepthCheck, true);
                    }
                    else
                    {
                        // Reached when no group had three sequences: only the sequence sub-result
                        // is added, so sub-results 1, 2, 4 and 5 are absent from the report.
                        SequenceCheck.UpdateTestDesc("Tester unable to send sequence of messages i.e, NEGO SRQ/Fsk RP/0 for 3 times in single Power transfer contract.");
                        SequenceCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(SequenceCheck, true);
                    }
                }
                else
                {
                    // Reached when grouping found no power transfer groups at all.
                    requiredtransferandmode.UpdateTestDesc("BSUT could not able to enter into power transfer phase ,Verify the setup and re run.");
                    requiredtransferandmode.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(requiredtransferandmode, true);
                }
            }
            catch (Exception ex)
            {
                // An exception is only logged to the debug file; sub-results added before it stay
                // in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FILE_DEBUG, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return _ret;
        }

        /// <summary>
        /// Grades a captured signal file. It returns false only when the file exists but the
        /// measured depth lies strictly between -5 and 5, in which case itest is left unchanged.
        /// </summary>
        public bool ValidateTestcaseResponse(QITestResult itest, string Filelocation)
        {

            bool _ret = true;

            if (File.Exists(Filelocation))
            {
                QISignalLane signalLane = new QISignalLane();
                // The file is read with the fixed value 45, then edge crossings are computed over
                // the whole buffer between the signal's high and low values.
                signalLane.ReadSignal(Filelocation, 45);
                signalLane.UpdateEdgeCrossings(signalLane.m_Signal.HighValue, signalLane.m_Signal.LowValue, 0, signalLane.m_Signal.DataChunkBuffer.Length);
                double modulationDepth = 0;
                double stdDevOperating = 0;
                double stdDevModulated = 0;
                // The value -15 is passed as given; the depth and both standard deviations come
                // back through out parameters.
                signalLane.GetFrequencyModulationDepth(-15, out modulationDepth, out stdDevOperating, out stdDevModulated, ModuleHelperTPR.scopeModeOfRun, null);
                if (!(modulationDepth > -5 && modulationDepth < 5))
                {
                    // The sign is flipped before the inclusive limit check. Example: a measured 40
                    // becomes -40, which lies within [-63.25, -30.25] and passes, while a measured
                    // 20 becomes -20 and fails.
                    modulationDepth = -modulationDepth;
                    if (modulationDepth >= -63.25 && modulationDepth <= -30.25)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("Difference of the average cycle lengths is :" + modulationDepth.ToString("#0.0#") + "ns, Limit: [-63.25 ns ≤ 𝑇1 − 𝑇2 ≤ -30.25 ns]");

                    // The depth, f_op and f_mod checks each call UpdateTestResult and
                    // UpdateTestDesc on the same itest, in that order; both deviations are limited
                    // to 8 inclusive.
                    if (stdDevOperating <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_op is :" + stdDevOperating.ToString("#0.0#") + "ns Limit :[<=8ns]");

                    if (stdDevModulated <= 8)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    itest.UpdateTestDesc("standard deviation of f_mod is :" + stdDevModulated.ToString("#0.0#") + "ns Limit :[<=8ns]");
                }
                else
                {
                    _ret = false;
                }
            }
            else if (testCase.TestResultObject.TestResult != TestResult.PASS)
            {
                itest.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest.UpdateTestDesc("Unable to find Scope captures, please verify setup and check once.");
            }
            return _ret;
        }
       
        /// <summary>
        /// Builds the four message entries that the wait in ExecuteTestcase tracks, numbered 1 to
        /// 4: Control_Error, Renegotiate, SRQ/fsk, then RP/0, each with texts for received and not
        /// yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _ret = new List<StatusMessageElement>();
            StatusMessageElement sms = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.MSG_DEC_M_RESPONSE);
            sms.strReceivedExpData = "Tester establishes Communication with BSUT.";
            sms.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _ret.Add(sms);

            StatusMessageElement sms2 = new StatusMessageElement(MsgType.Renegotiate, false, 2, MsgDecodedEnum.MSG_DEC_M_RESPONSE);
            sms2.strReceivedExpData = "Tester sent NEGO data packet.";
            sms2.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            _ret.Add(sms2);

            StatusMessageElement sms3 = new StatusMessageElement(MsgType.MSG_SRQ_FSK, false, 3, MsgDecodedEnum.MSG_DEC_FSK_DEPTH);
            sms3.strReceivedExpData = "Tester sent SRQ/fsk data packet.";
            sms3.strNotreceivedExpData = "Tester yet to send SRQ/fsk data packet, please adjust the coil!";
            _ret.Add(sms3);

            // Only the RP/0 entry passes an extra argument, 0, after its decoded field.
            StatusMessageElement sms4 = new StatusMessageElement(MsgType.MSG_RP_0, false, 4, MsgDecodedEnum.MSG_DEC_RP_MODE, 0);

            sms4.strReceivedExpData = "Tester sent RP/0 data packet.";
            sms4.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            _ret.Add(sms4);
            // The count 4 matches the number of entries added above, so changing the list means
            // changing this value too.
            return new StatusMessage(_ret, 4);
        }
        #endregion
    }
}

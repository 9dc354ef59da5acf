/*
 * Runs a 128kHz negotiation-phase test and checks three things: the PRx's SRQ/freqsel packet is
 * acknowledged, the TPT then drops power and pings again, and the PRx goes on through
 * configuration to Control Error packets. ExecuteTestcase starts the service, runs the test, waits
 * for messages and stores one captured message set in qIvalidationhelpers. ValidateTest hands the
 * first stored set to ValidateSubtest. ValidateSubtest walks the capture with a moving start index
 * through VerifySRQfreqPktRec, VerifyTPTRePings and VerifyCFGPktRec, so each step is sought after
 * the packets the earlier one found. Two step results are handed to UpdateMainTestRes in finally.
 */
namespace WelvoTra.MPP_Development.MPPTestcases.Communication_Protocol_requirements.Negotiation_Phase_Test
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// This class implements the validation steps for
    /// TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET test case.
    /// </summary>
    public class TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET : iTestCase
    {
        /// <summary>
        /// Tester communication configuration.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Backing field for testCase. It must be set before ExecuteTestcase or ValidateTest,
        /// because both read its TestId and TestResultObject.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds captured message sets, one added per ExecuteTestcase run in which the test is
        /// selected. ValidateTest only reads the entry at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Copied from the captured set's tcParams by ValidateSubtest. The start assertion gives
        /// the first search index and the stop assertion, when present, the last.
        /// </summary>
        private AssersionMsg testStartAss = null;
        private AssersionMsg testStopAssertion = null;

        /// <summary>
        /// Gets or sets the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Gets or sets the m_ObjComm.
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// gets or sets the QIvalidationhelper class.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET"/> class.
        /// </summary>
        public TD_1_10_2_4_MPP_PRX_CPX_NEG_FSK_SWITCHING_RESET()
        {
            // The comm object must exist before the phase parameters below are pushed to its
            // obj_MPPhelper. validateSeqFlow is a static member of MPP_Helper, so clearing it here
            // changes it for every reader, not only this test; the TC1 and TC2 classes leave it
            // unchanged.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            MPP_Helper.validateSeqFlow = false;
            // The 128kHz negotiation expected-packet list is built first and passed to
            // UpdatePhaseSeqParams with the 128kHz frequency and the Negotiation_Test phase.
            List<PacketDataModel> exppktlst = ModuleHelperTPT.phaseValidationHelper.AddExpPktLstForNegPhase_128kHz(false);
            m_ObjComm.obj_MPPhelper.UpdatePhaseSeqParams(OperatingFrequency.Frequency_128k, Phase_Type.Negotiation_Test, exppktlst, true);
        }

        /// <summary>
        /// Executes the test case.
        /// </summary>
        /// <returns>true/false based on the command execution.</returns>
        public bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service bracket the run, and Stop_Service is reached whether
            // or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // The wait limit grows with the number of selected test cases: a per-case constant of
            // 20 with 3 cases selected gives 60.
            int Timetowait = Constants_MPP_TPT.TEST_CASE_WAIT_TIME_FOR_XCE_NOT_STABILIZED_IN_SEC * MPP_Helper.noOfTestCaseSel;


            // When the test is not selected nothing is stored, qIvalidationhelpers stays empty and
            // ValidateTest later reports INCONCLUSIVE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType couilType = CoilType.Coil_A5;
                ObjComm.startTestCase_MPP(4, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.Negotiation_Phase, true, 0);
                // Waits with Timetowait and iFWmsupdateCount as arguments, then wraps the updated
                // message list with the Negotiation_Phase_Test subtest and coil A5 for later
                // validation.
                ObjComm.waitforvalidMsgs(10, Timetowait, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negotiation_Phase_Test, couilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Validates the test.
        /// </summary>
        /// <returns>true/false based on the validation.</returns>
        public bool ValidateTest()
        {
            bool result = false;
            // ValidateSubtest records its step results through UpdateMainTestRes. The result then
            // held in TestResultObject.TestResult is applied again through UpdateTestResult.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list means ExecuteTestcase stored nothing, so the whole test is
                // INCONCLUSIVE rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return result;
        }

        /// <summary>
        /// Implements validation steps for the subtest.
        /// </summary>
        /// <param name="testobj">Instance of the subtest to which the test results should be updated.</param>
        /// <param name="QiPktData">Instance of the QIvalidationhelper class contains the sequence of packets for the test case.</param>
        /// <returns>true/false based on the validation.</returns>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            // Step result 1 covers the SRQ/freqsel exchange and the re-ping; step result 2 covers
            // configuration through Control Error. Both are created before try, so finally reports
            // them on every path, including the early return and any exception.
            QITestResult itest1 = new QITestResult("Verify TPT re-enters Ping phase after replying to SRQ/freqsel packet", 1);
            QITestResult itest2 = new QITestResult("Verify the Power Receiver Product enters BPP Mode", 2);

            try
            {
                testStartAss = QiPktData.tcParams.TestStartAssertion;
                testStopAssertion = QiPktData.tcParams.TestStopAssertion;

                // With no start assertion no step runs. The return sits inside try, so finally
                // still passes both step results, untouched, to UpdateMainTestRes.
                if (testStartAss == null)
                {
                    return result;
                }

                int stInd = testStartAss.iMsgInd;
                // Without a stop assertion the search runs to the end of the capture: for 500
                // captured messages spInd is 500.
                int spInd = QiPktData.allmgs.Count;

                // stInd is passed by ref through all three steps, so each step starts from the
                // last packet the previous one found. The re-ping check runs only if the
                // SRQ/freqsel was acknowledged. The configuration check runs regardless and starts
                // from wherever stInd was left.
                if (testStopAssertion != null)
                    spInd = testStopAssertion.iMsgInd;
                //Step 12
                bool bRes = VerifySRQfreqPktRec(QiPktData, itest1, ref stInd, spInd, testobj);

                //Step 13
                if (bRes)
                    bRes = VerifyTPTRePings(QiPktData, itest1, ref stInd, spInd);


                //Step 16
                VerifyCFGPktRec(QiPktData, itest2, ref stInd, spInd);


            }
            catch (Exception e)
            {
                // Exceptions from the helpers are logged with the test id and not rethrown;
                // finally still reports both step results.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }
            finally
            {
                //Update the result array
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult> { itest1, itest2 });
            }
            return result;
        }

        /// <summary>
        /// Step 16: from stInd, finds a Configuration packet, then the TPT's MPP ACK using 128
        /// switching cycles in response to it, then a Control Error packet before spInd. PASS needs
        /// all three. A missing Control Error packet is a FAIL; a missing configuration packet or
        /// ACK is INCONCLUSIVE. stInd moves to each found packet, so the Control Error search
        /// begins at the ACK.
        /// </summary>
        private void VerifyCFGPktRec(QIvalidationhelper qiPktData, QITestResult itest2, ref int stInd, int spInd)
        {
            // Step-16:			PTx begins the configuration phase
            /* Step-16.a:			PTx starts sending CFG/3 packets approx. 80ms after the negotiation phase has been terminated.
             * Step-16.b:			After PTx has transmitted the CFG/3 packet, it returns to the low-power state.
             * Step-16.c:			PTx transmits the Power Control Hold-Off value using the CFG/2 packets.
             * Step-16.d:			PTx fills in the Window Size in the CFG/4 packet to communicate the size of the Control Error packet.
             * Step16.e:			PTx enables retransmission of Control Error and received power packets(Add Configuration value (CFG 4: Byte 2: type
             * 									3 support) for types).
             * Step-16.f:			After PTx has transmitted the configuration packets, it enters selected operating mode and enables power transfer
             */

            QIMsg ConfigPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.Configuration, stInd, spInd, false, MsgCategory.FullCoilDetection);
            if (ConfigPkt != null)
            {
                stInd = ConfigPkt.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ConfigPkt, "Received configuration packet at " + StaticHelpers.FormatTime(ConfigPkt.dStartTime, Units.MILLI));
                QIMsg mppackpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPktData.allmgs, ConfigPkt, null, null, (MsgType)MppMsgType.MPP_ACK_USING_128HZ, true);


                if (mppackpkt != null)
                {
                    stInd = mppackpkt.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, mppackpkt, "TPT sends MPP ACK using 128 switching cycle at " + StaticHelpers.FormatTime(mppackpkt.dStartTime, Units.MILLI));
                    QIMsg ControlErrorPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qiPktData.allmgs, MsgType.Control_Error, stInd, spInd, false, MsgCategory.FullCoilDetection);
                    if (ControlErrorPkt != null)
                    {
                        itest2.UpdateTestResult(TestResult.PASS);
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest2, ControlErrorPkt, "PRx enters BBP mode. Received CE packet at " + StaticHelpers.FormatTime(ControlErrorPkt.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.FAIL);
                        itest2.UpdateTestDesc("[FAIL]:PRx failed to enter BBP mode.Couldn't capture control error packet", -1);
                    }
                }
                else
                {
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest2.UpdateTestDesc("[INC]:PTx failed to respond MPP ACK using 128 switching cycle", -1);

                }
            }
            else
            {
                itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest2.UpdateTestDesc("[INC]:PRx failed to send configration packet", -1);
            }
        }

        /// <summary>
        /// Step 12: from StInd, finds the 128kHz operating-frequency assertion, then an SRQ/freqsel
        /// packet with ReqLimReq 240, then the ASK ACK responding to it. Returns true only when the
        /// ACK is found. It never sets PASS, which is left to VerifyTPTRePings; each miss sets
        /// itest1 INCONCLUSIVE and returns false.
        /// </summary>
        private bool VerifySRQfreqPktRec(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, int SpInd, QITestResult testobj)
        {
            bool result = false;
            AssersionMsg OpFreqAss = ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.FC_Assert_Pot_128kHz, OperatingFrequency.Frequency_128k, StInd, SpInd, false);
            if (OpFreqAss != null)
            {
                StInd = OpFreqAss.iMsgInd;
                // tcParams receives the assertion and a stop index before ValComCheckForRepeatTC
                // is given QiPktData. TestStopInd starts at SpInd and is pulled in to a
                // Ping_Phase_Completed assertion found in range: SpInd 500 and a completed-ping
                // assertion at 320 leave it at 320.
                QiPktData.tcParams._128kHzAssertion = OpFreqAss;
                QiPktData.tcParams.TestStopInd = SpInd;
                AssersionMsg PingPhaseCompAss = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Ping_Phase_Completed, StInd, SpInd, false, true);
                if (PingPhaseCompAss != null)
                {
                    QiPktData.tcParams.TestStopInd = PingPhaseCompAss.iMsgInd;
                }
                ObjComm.obj_MPPhelper.ValComCheckForRepeatTC(QiPktData, testobj, testCase, false);
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, OpFreqAss, "Received 128kHz ping detected at " + StaticHelpers.FormatTime(OpFreqAss.dStartTime, Units.MILLI));
                QIMsgElement SrqFreqPktMsgElem;
                // The search starts at the 128kHz assertion. StInd then moves to the packet and
                // then to the ACK, so the re-ping check looks only after the acknowledged request.
                QIMsg SrqFreqPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(QiPktData.allmgs,
                                       MsgType.SRQ_FreqSel, MsgDecodedEnum.ReqLimReq, 240, out SrqFreqPktMsgElem, StInd, SpInd, true, MsgCategory.FullCoilDetection);

                if (SrqFreqPkt != null)
                {
                    StInd = SrqFreqPkt.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, SrqFreqPkt, "PRx sent SRQ/freqsel packet at " + StaticHelpers.FormatTime(SrqFreqPkt.dStartTime, Units.MILLI));
                    QIMsg ACKTo_SRQ = ObjComm.obj_MPPhelper.GetQImessageResponse(QiPktData.allmgs, SrqFreqPkt, null, null, (MsgType)MppMsgType.MPP_ACK_USING_ASK, true);
                    if (ACKTo_SRQ != null)
                    {
                        result = true;
                        StInd = ACKTo_SRQ.iMsgInd;
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, ACKTo_SRQ, "PTx reponds ACK for SRQ/freqsel at " + StaticHelpers.FormatTime(ACKTo_SRQ.dStartTime, Units.MILLI));
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                        itest1.UpdateTestDesc("[INC]:PTx failed to send ACK to SRQ/freqsel packet", -1);
                    }
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:PRx failed to send SRQ/freqsel packet", -1);
                }
            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:PTx failed to send 128kHz ping detected assertion", -1);
            }
            return result;
        }
        /// <summary>
        /// Step 13: after the ACK, looks for a Ping_Phase_Completed assertion, reported as the TPT
        /// removing power, and then a new 128kHz assertion. Only both together give itest1 PASS and
        /// a true return; either miss sets INCONCLUSIVE.
        /// </summary>
        private bool VerifyTPTRePings(QIvalidationhelper QiPktData, QITestResult itest1, ref int StInd, int SpInd)
        {
            bool result = false;
            AssersionMsg PRxRemovePwrSigRec = ObjComm.obj_MPPhelper.GetExpectedAssertionMsg(QiPktData.allmgs, MsgType.Ping_Phase_Completed, StInd, SpInd, false, true);
            if (PRxRemovePwrSigRec != null)
            {
                StInd = PRxRemovePwrSigRec.iMsgInd;
                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, PRxRemovePwrSigRec, "TPT removes power signal at " + StaticHelpers.FormatTime(PRxRemovePwrSigRec.dStartTime, Units.MILLI));
                // Starting at the power-removal assertion keeps the 128kHz assertion already
                // matched in Step 12 from being counted as the re-ping.
                AssersionMsg OpFreqAss = ObjComm.obj_MPPhelper.GetOpFreqAssertionMsg(QiPktData.allmgs, MsgType.FC_Assert_Pot_128kHz, OperatingFrequency.Frequency_128k, StInd, SpInd, false);
                if (OpFreqAss != null)
                {
                    result = true;
                    itest1.UpdateTestResult(TestResult.PASS);
                    StInd = OpFreqAss.iMsgInd;
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest1, OpFreqAss, "TPT re-enters ping phase at " + StaticHelpers.FormatTime(OpFreqAss.dStartTime, Units.MILLI));
                }
                else
                {
                    itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    itest1.UpdateTestDesc("[INC]:TPT failed to re-enter ping phase", -1);
                }

            }
            else
            {
                itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                itest1.UpdateTestDesc("[INC]:TPT failed to remove power signal", -1);
            }
            return result;
        }



    }
}

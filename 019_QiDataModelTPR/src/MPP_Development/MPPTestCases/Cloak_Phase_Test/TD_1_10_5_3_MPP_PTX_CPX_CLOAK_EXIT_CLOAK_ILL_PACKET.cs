/*
 * Runs a wireless-power cloak test in which the tester sends an illegal packet during the cloak
 * phase, then checks from the captured traffic how the transmitter under test exits cloak.
 * ExecuteTestcase picks the packet type from the sub-test ID, configures the tester, runs the MPP
 * sequence and stores the captured messages in qIvalidationhelpers. ValidateTest then passes the
 * first stored capture to ValidateSubtest. ValidateSubtest walks the expected phases in order:
 * power transfer, cloak, the phase holding the illegal packet, a FOD status ping, then a 128 kHz
 * operating-frequency phase. Each step adds a result to the test only when the previous step was
 * found, so ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_10_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET : iTestCase
    {
        /// <summary>
        /// Shared tester communication object, fetched in the constructor; every tester call in
        /// this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per run; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }



        public TD_1_10_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns the initial false in every path; the outcome is carried by the captured messages
        /// and by the result object, not by the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            // Runs only when the configured cloaking list contains "PRx Initiated"; a null or
            // empty list goes to the Info branch.
            if (QIHelper.qIConfiguration.cloaking?.Count > 0 && QIHelper.qIConfiguration.cloaking.Contains("PRx Initiated"))
            {
                // Start_Service and the Stop_Service below bracket the run, and Stop_Service is
                // reached even when the test is not selected.
                ObjComm.Start_Service(testCase.TestId, null, false);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType testcoil = CoilType.WPC_ENHANCED;
                    // Starts the MPP sequence at PHASE3 with the enhanced coil, which is also the
                    // coil recorded with the capture.
                    ObjComm.startTestCase_MPP(3, testcoil, MPP_TestCase_Phase.PHASE3, true, true, null);
                    // Maps the sub-test number to the packet type the tester will inject, e.g.
                    // sub-test 5 gives Data_Stream_Response; an unknown number gives NONE.
                    MsgType msgType = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    ObjComm.objTester.ObjTesterAPI.setIllegalPacketForCloaking(msgType);
                    // APPTEST_START uses the CPX coil, while APPTEST_NEXT uses the enhanced coil
                    // chosen above.
                    ObjComm.Pol_UserInteractions(TestAction.APPTEST_START, CoilType.CPX, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.APPTEST_NEXT, testcoil, true, true);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
                    // The snapshot is taken only after the wait returns, so it holds whatever the
                    // tester recorded up to that point.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, testcoil));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
            }
            else
            {
                // No capture is stored on this path, so ValidateTest finds an empty list and adds
                // nothing.
                testObj.TestResultObject.UpdateTestDesc("This test case requires the DUT to be capable of supporting cloak when the tester initiates it. Please update the self-declaration form and rerun", -1);
                testObj.TestResultObject.UpdateTestResult(TestResult.Info);
            }
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;
            // With no capture, nothing is validated and no sub-result is added.
            if (qIvalidationhelpers.Count > 0)
                this.ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return status;
        }




        /// <summary>
        /// Each check searches the phase list from the index of the previous match, so the order is
        /// enforced as well as the presence. A missing step stops the chain and reports a single
        /// Info or FAIL result for that step. Returns the initial false in every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool iresult = false;
            try
            {
                // Recomputed from the same enum as in ExecuteTestcase, so both see the same
                // packet; NONE skips validation entirely.
                MsgType illegal_packet = this.illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                if (illegal_packet != MsgType.NONE)
                {
                    // The number passed with each name orders the sub-results; a result is added
                    // to testobj only when its step is reached.
                    QITestResult sequencetest = new QITestResult("TD_1_10_5_3 : Verify Power Transfer Phase", 1);
                    QITestResult cloakstest = new QITestResult("TD_1_10_5_3 : Verify Cloak Phase", 2);
                    QITestResult iLLpacketstest = new QITestResult(string.Format("TD_1_10_5_3 : Verify Illegal Packet- {0}", illegal_packet), 3);
                    QITestResult tterminatetest = new QITestResult("TD_1_10_5_3 : Verify tTerminate", 4);
                    QITestResult pingtest = new QITestResult("TD_1_10_5_3 : Verify 128KHz ping phase after Ttermintae", 5);
                    QITestResult fopRangetest = new QITestResult("TD_1_10_5_3 : Verify FOP Range", 6);
                    // Decides which phase type should hold the illegal packet after cloak, e.g.
                    // Signal_Strength gives PHASE7.
                    Phase_Type phase = PhaseBasedOnIllegalPacket(illegal_packet);

                    // The power transfer sequence must contain an Identification packet in PHASE2,
                    // searched from the start of the capture.
                    if (ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE2, 0, 0, MsgType.Identification, 0) != null)
                    {
                        // The cloak phase is the PHASE3 entry holding the extended FOD message
                        // type, also searched from the start.
                        QIPhaseControl cloakPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE3, 0, 0, (MsgType)ExtendedMsgType.FOD, 0);
                        if (cloakPhase != null)
                        {
                            cloakstest.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(cloakstest, true);
                            // The search starts at the cloak phase index, so an illegal packet of
                            // the same type seen before cloak is not matched.
                            QIPhaseControl cloakExitPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, phase, cloakPhase.index, 0, illegal_packet, 0);
                            // The CPC assertion is searched over the whole capture; it gates the
                            // tTerminate check and is the lower bound for the later FOP search.
                            AssersionMsg msgClk_Exit = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.CPC);
                            if (cloakExitPhase != null)
                            {
                                // All occurrences are kept: the first one is checked and mapped,
                                // and the last one is the start point for tTerminate.
                                List<QIMsg> qIMsgs = cloakExitPhase.qIMsgs.FindAll(x => x.msgType == illegal_packet);
                                if (qIMsgs.Count > 0)
                                {
                                    if (qIMsgs[0].msgType == MsgType.Data_Stream_Response)
                                    {
                                        // A Data_Stream_Response passes only when its decoded ACK
                                        // mask equals 0xff; every other packet type passes on
                                        // presence alone.
                                        if (qIMsgs[0].iMsgElements.GetMsgElement(MsgDecodedEnum.ACK_MASK_VAL).DecodedVal != 0xff)
                                        {
                                            iLLpacketstest.UpdateTestDesc("Illegal packet DSR not configured with ack", -1);
                                            iLLpacketstest.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                            iLLpacketstest.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                        iLLpacketstest.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iLLpacketstest, qIMsgs[0], string.Format("{0} at {1}", qIMsgs[0].msgType, StaticHelpers.FormatTime(qIMsgs[0].dStartTime, Units.MILLI)));
                                    testobj.AddTest(iLLpacketstest, true);
                                    if (msgClk_Exit != null)
                                    {
                                        // The detach ping is the first PHASE1 entry with
                                        // FOD_Status after the phase that held the illegal packet.
                                        QIPhaseControl FODPing = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE1, cloakExitPhase.index, 0, MsgType.FOD_Status, 0);
                                        if (FODPing != null)
                                        {
                                            QIMsg FODMsg = FODPing.qIMsgs.Find(x => x.msgType == MsgType.FOD_Status);
                                            // The time from the end of the last illegal packet to
                                            // the end of FOD_Status, in seconds; e.g. 1.020 -
                                            // 1.000 = 0.020.
                                            double t_Terminate = FODMsg.dStopTime - qIMsgs.Last().dStopTime;
                                            // The limit is 0.028 s and is inclusive, so 0.020
                                            // passes and 0.0281 fails.
                                            if (t_Terminate <= (0.014 * 2))
                                            {
                                                tterminatetest.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tterminatetest, FODMsg.GlobalPktIndex, FODMsg.dStopTime, qIMsgs.Last().dStopTime, "Measured tTerminate is " + StaticHelpers.FormatTime(t_Terminate, Units.MILLI) + " within limit[<28ms], Measured at " + StaticHelpers.FormatTime(qIMsgs.Last().dStopTime, Units.MILLI));
                                                testobj.AddTest(tterminatetest, true);
                                            }
                                            else
                                            {
                                                tterminatetest.UpdateTestResult(TestResult.FAIL);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(tterminatetest, FODMsg.GlobalPktIndex, FODMsg.dStopTime, qIMsgs.Last().dStopTime, "Measured tTerminate is " + StaticHelpers.FormatTime(t_Terminate, Units.MILLI) + " not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(qIMsgs.Last().dStopTime, Units.MILLI));
                                                testobj.AddTest(tterminatetest, true);
                                            }
                                            // The 128 kHz ping is a PHASE6 entry holding the
                                            // extended operating-frequency type, searched from the
                                            // FOD ping index.
                                            QIPhaseControl ping_128khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PHASE6, FODPing.index, 0, (MsgType)ExtendedMsgType.OperatingFreq, 0);
                                            if (ping_128khz != null)
                                            {
                                                pingtest.UpdateTestResult(TestResult.PASS);
                                                // The mapping points at the first message of the
                                                // ping phase.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pingtest, ping_128khz.qIMsgs.First(), "");
                                                testobj.AddTest(pingtest, true);
                                                // Only operating-frequency assertions with an index
                                                // after the CPC assertion count, so readings from
                                                // before cloak exit are ignored.
                                                AssersionMsg msg_FOP = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > msgClk_Exit.iMsgInd && x.msgType == MsgType.OperatingFreq);
                                                if (msg_FOP != null)
                                                {
                                                    // Rounding to one decimal decides edge cases: 127.54
                                                    // rounds to 127.5 and fails the strict lower bound,
                                                    // while 128.04 rounds to 128.0 and passes.
                                                    double freq = Math.Round(msg_FOP.F_operatingFreq_kHz, 1);
                                                    fopRangetest.UpdateTestResult((freq > 127.5 && freq < 128.5) ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(fopRangetest, msg_FOP, string.Format("Measured FOP {0}KHz Expected limit[127.5 < FOP < 128.5]KHz", freq));
                                                }
                                                else
                                                {
                                                    // A missing frequency reading is reported as Info
                                                    // rather than FAIL.
                                                    fopRangetest.UpdateTestResult(TestResult.Info);
                                                    fopRangetest.UpdateTestDesc("Frequency data not found, verify the setup and rerun", -1);
                                                }
                                                testobj.AddTest(fopRangetest, true);
                                            }
                                            else
                                            {
                                                pingtest.UpdateTestDesc("Ping phase after Tterminate was not found", -1);
                                                pingtest.UpdateTestResult(TestResult.FAIL);
                                                testobj.AddTest(pingtest, true);
                                            }
                                        }
                                        else
                                        {
                                            // Having no FOD ping after the illegal packet is a
                                            // FAIL, and the ping and FOP checks are never reached.
                                            tterminatetest.UpdateTestResult(TestResult.FAIL);
                                            tterminatetest.UpdateTestDesc("PTx failed to detach after sending Illegal packet", -1);
                                            testobj.AddTest(tterminatetest, true);
                                        }
                                    }
                                    else
                                    {
                                        // When no CPC assertion was captured, the failure is
                                        // written to the cloak result object, which was already
                                        // added as PASS above.
                                        cloakstest.UpdateTestResult(TestResult.FAIL);
                                        cloakstest.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet", -1);
                                        testobj.AddTest(cloakstest, true);
                                    }
                                }
                                else
                                {
                                    // The illegal packet phase was found, but it holds no message
                                    // of the expected type.
                                    iLLpacketstest.UpdateTestResult(TestResult.Info);
                                    iLLpacketstest.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, verify setup and rerun", -1);
                                    testobj.AddTest(iLLpacketstest, true);
                                }
                            }
                            else
                            {
                                // Same Info text as the empty-match case above, so the two cases
                                // cannot be told apart from the report.
                                iLLpacketstest.UpdateTestResult(TestResult.Info);
                                iLLpacketstest.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, verify setup and rerun", -1);
                                testobj.AddTest(iLLpacketstest, true);
                            }
                        }
                        else
                        {
                            // Without a cloak phase the chain stops here as Info, and no illegal
                            // packet, tTerminate or ping result is added.
                            cloakstest.UpdateTestResult(TestResult.Info);
                            cloakstest.UpdateTestDesc("Cloak phase sequence was not found, verify setup and rerun", -1);
                            testobj.AddTest(cloakstest, true);
                        }

                    }
                    else
                    {
                        // Only this path adds the sequence result, and it is added as Info.
                        sequencetest.UpdateTestResult(TestResult.Info);
                        sequencetest.UpdateTestDesc("360KHz sequence PTphase was not found, verify setup and rerun", -1);
                        testobj.AddTest(sequencetest, true);
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception is only logged; results added before it stay on testobj and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FUNCTIONALFLOW, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex);
            }
            return iresult;
        }

        /// <summary>
        /// Get Packet Type basedon On TC ID
        /// </summary>
        /// <param name="testCaseID"></param>
        /// <returns></returns>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            // Sub-tests 1 and 10 both give Identification and sub-tests 4 and 9 both give
            // Renegotiate, so each pair searches the same packet in the same phase; any number
            // outside 1 to 13 gives NONE.
            switch (testCaseID)
            {
                case 1:
                    return MsgType.Identification;
                case 2:
                    return MsgType.Charge_Status; //0x05
                case 3:
                    return MsgType.Control_Error; //0x06
                case 4:
                    return MsgType.Renegotiate; //0x09
                case 5:
                    return MsgType.Data_Stream_Response; //0x15
                case 6:
                    return MsgType.PNR;
                case 7:
                    return MsgType.RX_READY;
                case 8:
                    return MsgType.LI_QX;
                case 9:
                    return MsgType.Renegotiate; //0x51
                case 10:
                    return MsgType.Identification; //0x71
                case 11:
                    return MsgType.End_Power_Transfer;
                case 12:
                    return MsgType.Signal_Strength; //0x03
                case 13:
                    return MsgType.POWER_CAP;
                default:
                    return MsgType.NONE;
            }
        }

        /// <summary>
        /// Get Commandphase for packet enter into the cloak exit phase
        /// </summary>
        /// <param name="illegalPacket"></param>
        /// <returns></returns>
        private Phase_Type PhaseBasedOnIllegalPacket(MsgType illegalPacket)
        {
            // Tests run top to bottom and the first match wins. Identification,
            // Data_Stream_Response, Charge_Status, PNR, READY, RX_READY, LI_QX and POWER_CAP give
            // PHASE2. Signal_Strength gives PHASE7. Control_Error, Renegotiate and
            // End_Power_Transfer give PHASE8. Any other type, including NONE, gives PHASE4.
            if (illegalPacket == MsgType.Identification || illegalPacket == MsgType.Data_Stream_Response || illegalPacket == MsgType.Charge_Status
                || illegalPacket == MsgType.PNR || illegalPacket == MsgType.READY || illegalPacket == MsgType.RX_READY
                || illegalPacket == MsgType.LI_QX || illegalPacket == MsgType.POWER_CAP)
                return Phase_Type.PHASE2;
            else if (illegalPacket == MsgType.Signal_Strength)
                return Phase_Type.PHASE7;
            else if (illegalPacket == MsgType.Control_Error || illegalPacket == MsgType.Renegotiate || illegalPacket == MsgType.Identification
                || illegalPacket == MsgType.End_Power_Transfer)
                return Phase_Type.PHASE8;
            else if (illegalPacket == MsgType.Renegotiate)
                return Phase_Type.PHASE5;
            else
                return Phase_Type.PHASE4;
        }
    }
}

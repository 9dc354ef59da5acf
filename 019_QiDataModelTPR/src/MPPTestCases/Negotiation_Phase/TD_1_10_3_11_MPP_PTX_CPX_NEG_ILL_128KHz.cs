/*
 * Runs a tester session that injects an illegal packet chosen by the sub-test ID, then checks that
 * the PTx removes power and returns to ping within 28 ms. ExecuteTestcase maps the sub-test to a
 * MsgType, builds its byte list, and passes both into test case 11 before driving analog
 * communication and activation and storing the capture. ValidateTest then calls ValidateSubtest,
 * which derives the same MsgType again and asks the helper which phase should hold the packet.
 * ValidateSubtest then locates that packet and the ping packet after it, and times the gap between
 * them. Any End Power Transfer phase in the capture turns the termination check into a FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// TD_1_10_3_11 - MPP Conformance of PTx in Power Transfer Mode while Holding Power Constraint After Data
    /// Transaction – Illegal Packet
    /// </summary>
    public class TD_1_10_3_11_MPP_PTX_CPX_NEG_ILL_128KHz : iTestCase
    {
        /// <summary>
        /// Testcase details object from run table
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        /// <summary>
        /// Tester communication config
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Filled by ExecuteTestcase and read at index 0 by ValidateTest; it is created empty in
        /// the constructor.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        //Local private variables
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_10_3_11_MPP_PTX_CPX_NEG_ILL_128KHz()
        {
            // The communication object and its obj_MPPhelper are shared by execution and
            // validation.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool ret = false;

            // The service is started regardless of selection and stopped at the end, so the pair
            // always runs together.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType qi_coiltype = CoilType.MPP_60_100_Enhanced;
                // ValidateSubtest calls illegalPacketBasedOnEnum with the same sub-test ID, so
                // injection and grading refer to the same packet type.
                MsgType testmsg = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // An unmapped sub-test yields NONE here and falls through to the default two-byte
                // list in IllegaByteList.
                List<byte> illegalbytelist = IllegaByteList(testmsg);
                // Unlike TD_1_10_3_10, the illegal byte list is supplied and the sub-test argument
                // is passed as 0.
                ObjComm.startTestCase_MPP(11, qi_coiltype, MPP_TestCase_Phase.ProprietaryPDT_ResPower, true, true, illegalbytelist, 0, 0, false, true, -1);
                ObjComm.Pol_UserInteractions(TestAction.COMM_ANALOG, CoilType.MPP_87_205, true, true, false);
                // Analog communication runs on the MPP_87_205 coil first; activation then uses
                // qi_coiltype.
                ObjComm.Pol_UserInteractions(TestAction.ACTIVATE, qi_coiltype, true, true, false);

                // The wait must finish before Getupdatedmsgs so that the stored helper holds the
                // capture from this session.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, qi_coiltype));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);

            return ret;
        }

        public bool ValidateTest()
        {
            bool ret = false;
            // No stored helper, for example after an unselected run, makes the whole case
            // Indeterminate with a rerun hint.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubtest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Indeterminate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return ret;
        }

        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool ret = false;
            try
            {
                // A NONE result skips every check, so no sub-result is added for an unmapped
                // sub-test.
                MsgType IllegalPacket = illegalPacketBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                if (IllegalPacket != MsgType.NONE)
                {
                    // Sub-results numbered 1 to 3; enterNegResult is added only when no power
                    // transfer phase exists.
                    QITestResult enterNegResult = new QITestResult("TD_1_10_3_11 : Verify PTx entering negotiation phase", 1);
                    QITestResult illegalpktResult = new QITestResult(string.Format("TD_1_10_3_11 : Verify illegal packet-{0}",IllegalPacket), 2);
                    QITestResult terminatepwr = new QITestResult("TD_1_10_3_11 : PTx removed power signal and proceed to ping phase", 3);

                    // The helper decides in which phase the illegal packet should appear; when
                    // that is Negotiation_phase, nothing is evaluated or added.
                    Phase_Type expectedsequence = ObjComm.obj_MPPhelper.expectedPhaseBasedOnIllegal(IllegalPacket);
                    if (expectedsequence != Phase_Type.Negotiation_phase)
                    {
                        //Identify Power transfer start phase
                        QIPhaseControl ExpPowXferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.NONE, 0);
                        if (ExpPowXferPhase != null)
                        {
                            // Chooses the start index for the illegal-packet phase search. Power
                            // transfer restarts from 0. Communication phases start at the last
                            // power transfer phase that contains the illegal packet, or stay at
                            // the first one if none does. Example: power transfer phases at 2 and
                            // 5 with the packet only in 5 → start at 5.
                            int powerphaseindex = ExpPowXferPhase.index;
                            if (expectedsequence == Phase_Type.Power_transfer_Phase)
                                powerphaseindex = 0;
                            else if (expectedsequence == Phase_Type.CommunicationAnalog || expectedsequence == Phase_Type.Communication)
                            {
                                var prevcomm = QIPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Power_transfer_Phase && x.qIMsgs.Find(y => y.msgType == IllegalPacket) != null);
                                if (prevcomm != null)
                                    powerphaseindex = prevcomm.index;
                            }
                            //Identify expected communication start phase
                            QIPhaseControl ExpCommAnalogPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, expectedsequence, powerphaseindex, 0, IllegalPacket, 0);

                            // Without a phase containing the illegal packet, the packet result is
                            // Indeterminate and no termination result is added.
                            if (ExpCommAnalogPhase != null)
                            {
                                QIMsg Illegal_Pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ExpCommAnalogPhase, IllegalPacket, 1);
                                // Marked PASS once the expected phase is found; the packet fetched
                                // above supplies the time reported in the message.
                                illegalpktResult.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(illegalpktResult, Illegal_Pkt, "Tester initiated illegal packet at " + StaticHelpers.FormatTime(Illegal_Pkt.dStartTime) + ".");
                                testobj.AddTest(illegalpktResult, true);
                                //Find next ping packet after the illegal packet
                                QIPhaseControl ExpPingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, ExpPowXferPhase.index, 0, MsgType.Shutdown, 0);

                                // The ping phase is searched from the first power transfer phase's
                                // index, filtered on a Shutdown message.
                                if (ExpPingPhase != null)
                                {
                                    // The ping packet must follow the illegal packet by message
                                    // index and match raw type value 0x0FE2.
                                    var pingpkt = ExpPingPhase.qIMsgs.Find(x => x.iMsgInd > Illegal_Pkt.iMsgInd && (int)x.msgType == 0x0FE2);
                                    // Measures the TCESS interval from the illegal packet to that
                                    // ping packet; -1 means no measurement was obtained.
                                    double termTime = ObjComm.obj_MPPhelper.VerifyTimingParams(Illegal_Pkt, pingpkt, MPP_TimingParam.TCESS);

                                    if (termTime != -1)
                                    {
                                        //Find  EPT which may come in between
                                        QIPhaseControl ExpPowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.EndPowerTransfer, 0, 0, MsgType.End_Power_Transfer, 0);

                                        if (ExpPowerPhase == null)
                                        {
                                            // termTime is in seconds with the limit exclusive of 0
                                            // and inclusive of 28 ms: 0.021 → PASS, 0.028 → PASS,
                                            // 0.030 or 0 → FAIL.
                                            terminatepwr.UpdateTestResult((termTime > 0) && (termTime <= 0.028) ? TestResult.PASS : TestResult.FAIL);
                                            // Maps the result to the illegal packet's global
                                            // index, using the ping start and the illegal packet's
                                            // stop times for the reported span.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(terminatepwr, Illegal_Pkt.GlobalPktIndex, pingpkt.dStartTime, Illegal_Pkt.dStopTime, string.Format("Measured T_terminate is {0}, limit [<=28ms].", StaticHelpers.FormatTime(termTime, Units.milli_sec)));
                                        }
                                        else
                                        {
                                            // Fails even when the measured time is within 28 ms,
                                            // because power ended through End Power Transfer
                                            // instead.
                                            terminatepwr.UpdateTestResult(TestResult.FAIL);
                                            terminatepwr.UpdateTestDesc(string.Format("Power transmitter failed to detach after illegal packet: {0}.", IllegalPacket), -1);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(terminatepwr, Illegal_Pkt.GlobalPktIndex, pingpkt.dStartTime, Illegal_Pkt.dStopTime, string.Format("Measured T_terminate is {0}, limit [<=28ms].", StaticHelpers.FormatTime(termTime, Units.milli_sec)));
                                        }
                                    }
                                    else
                                    {
                                        // A failed timing measurement (-1) counts as the power
                                        // signal not being removed.
                                        terminatepwr.UpdateTestResult(TestResult.FAIL);
                                        terminatepwr.UpdateTestDesc("BSUT did not remove the power signal after an illegal packet", -1);
                                    }
                                }
                                else
                                {
                                    terminatepwr.UpdateTestResult(TestResult.FAIL);
                                    terminatepwr.UpdateTestDesc("BSUT did not remove the power signal after an illegal packet", -1);
                                }
                                // Once the illegal packet's phase is found, terminatepwr is added
                                // on every branch, pass or fail.
                                testobj.AddTest(terminatepwr, true);
                            }
                            else
                            {
                                illegalpktResult.UpdateTestResult(TestResult.Indeterminate);
                                illegalpktResult.UpdateTestDesc("Illegal data packet was not found. Verify setup and rerun.", -1);
                                testobj.AddTest(illegalpktResult, true);
                            }
                        }
                        else
                        {
                            // No power transfer phase at all is reported against sub-result 1 as
                            // Indeterminate.
                            enterNegResult.UpdateTestResult(TestResult.Indeterminate);
                            enterNegResult.UpdateTestDesc("Negotiation phase sequence was not found. Verify setup and rerun.", -1);
                            testobj.AddTest(enterNegResult, true);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Exceptions are only logged; sub-results added before the throw remain and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return (ret);
        }

        /// <summary>
        /// Sub-tests 0 to 13 each map to one packet type; any other ID returns NONE, which disables
        /// grading and selects the default byte list.
        /// </summary>
        private MsgType illegalPacketBasedOnEnum(int testCaseID)
        {
            switch (testCaseID)
            {
                //NoResponseCode
                case 0:
                    return MsgType.NoResponse_0x01;
                //ConfigCode
                case 1:
                    return MsgType.Config_0x05;
                //FOD
                case 2:
                    return MsgType.FodStatus_0x06;
                //EPTCode
                case 3:
                    return MsgType.EPT_0x09;
                //ControlErrCode
                case 4:
                    return MsgType.ControlErr_0x15;
                //ControlErrXCode
                case 5:
                    return MsgType.ControlErrX_0xFFB4;
                //ControlErrECode 
                case 6:
                    return MsgType.ControlErrE_0xFF84;
                //Neg_powerPreferences
                case 7:
                    return MsgType.Neg_PP_0x50;
                //MPP_power
                case 8:
                    return MsgType.MPP_PP_0x70;
                //MPP_Identification
                case 9:
                    return MsgType.ID_DATA_MPP_0x81;
                //MPP_PTx_Profile
                case 10:
                    return MsgType.MPP_PTXP_0xFF47;
                //DocA_applicationCode
                case 11:
                    return MsgType.DOCA_WPC_appcode_0xFF41;
                // Power Profile Negotiation
                case 12:
                    return MsgType.Power_Profile_Negotiation_0x03;
                // MPP_Capability
                case 13:
                    return MsgType.MPP_Capability_0xFF81;
                default:
                    return MsgType.NONE;
            }
        }


        //prepare the byte list to send to FW
        private List<byte> IllegaByteList(MsgType illegalMsgType)
        {
            // Each branch appends a fixed sequence for its packet type, from two to nine bytes
            // long.
            List<byte> bytelist = new List<byte>();
            //if illegal packet type is XID
            if (illegalMsgType == MsgType.NoResponse_0x01)
            {
                bytelist.Add(0x01);
                bytelist.Add(0x09);
            }
            //if illegal packet type is Config packet
            else if (illegalMsgType == MsgType.Config_0x05)
            {
                bytelist.Add(0x05);
                bytelist.Add(0x10);
            }
            //if illegal packet type is FOD packet
            else if (illegalMsgType == MsgType.FodStatus_0x06)
            {
                bytelist.Add(0x06);
                bytelist.Add(0x10);
            }
            //if illegal packet type is EPT byte
            else if (illegalMsgType == MsgType.EPT_0x09)
            {
                bytelist.Add(0x09);
                bytelist.Add(0x10);
            }
            //if illegal packet type is ControlErr packet
            else if (illegalMsgType == MsgType.ControlErr_0x15)
            {
                bytelist.Add(0x15);
                bytelist.Add(0xFF);
            }
            //ControlErrX
            else if (illegalMsgType == MsgType.ControlErrX_0xFFB4)
            {
                bytelist.Add(0x48);// MsgID & Tag - 2Bytes
                bytelist.Add(0x08);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x09);// B1 - 1Byte
                bytelist.Add(0xFF);// B2 - 1Byte
                bytelist.Add(0xFF);// B3 - 1Byte
            }
            //ControlErrE
            else if (illegalMsgType == MsgType.ControlErrE_0xFF84)
            {
                bytelist.Add(0x38);// MsgID & Tag - 2Bytes
                bytelist.Add(0x01);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x09);// B1 - 1Byte
                bytelist.Add(0x04);// B2 - 1Byte
            }
            //Neg_PP
            else if (illegalMsgType == MsgType.Neg_PP_0x50)
            {
                bytelist.Add(0x26);// MsgID & Tag - 2Bytes
                bytelist.Add(0x10);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0xFF);// B1 - 1Byte
            }
            //MPP_PP
            else if (illegalMsgType == MsgType.MPP_PP_0x70)
            {
                bytelist.Add(0x51);// MsgID & Tag - 2Bytes
                bytelist.Add(0x10);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x10);// B1 - 1Byte
                bytelist.Add(0x10);// B2 - 1Byte
                bytelist.Add(0x10);// B3 - 1Byte
                bytelist.Add(0x10);// B4 - 1Byte
            }
            //ID_DATA_MPP
            else if (illegalMsgType == MsgType.ID_DATA_MPP_0x81)
            {
                bytelist.Add(0x71);// MsgID & Tag - 2Bytes
                bytelist.Add(0x10);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x10);// B1 - 1Byte
                bytelist.Add(0x10);// B2 - 1Byte
                bytelist.Add(0x10);// B3 - 1Byte
                bytelist.Add(0x10);// B4 - 1Byte
                bytelist.Add(0x10);// B5 - 1Byte
                bytelist.Add(0x10);// B6 - 1Byte
            }
            //MPP_PTX_PROFILE
            else if (illegalMsgType == MsgType.MPP_PTXP_0xFF47)
            {
                bytelist.Add(0x81);// MsgID & Tag - 2Bytes
                bytelist.Add(0xFE);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x10);// B1 - 1Byte
                bytelist.Add(0x10);// B2 - 1Byte
                bytelist.Add(0x10);// B3 - 1Byte
                bytelist.Add(0x10);// B4 - 1Byte
                bytelist.Add(0x10);// B5 - 1Byte
                bytelist.Add(0x10);// B6 - 1Byte
                bytelist.Add(0x10);// B7 - 1Byte
            }
            //DOCA WPC APPCODE
            else if (illegalMsgType == MsgType.DOCA_WPC_appcode_0xFF41)
            {
                bytelist.Add(0x19);// MsgID & Tag - 2Bytes
                bytelist.Add(0x09);// IGrp1/2/3 & Length - 1Byte
            }
            // Power_Profile_Negotiation_0x03
            else if (illegalMsgType == MsgType.Power_Profile_Negotiation_0x03)
            {
                bytelist.Add(0x03);// MsgID & Tag - 2Bytes
                bytelist.Add(0x09);// IGrp1/2/3 & Length - 1Byte
            }
            // MPP_Capability
            else if (illegalMsgType == MsgType.MPP_Capability_0xFF81)
            {
                bytelist.Add(0x58);// MsgID & Tag - 2Bytes
                bytelist.Add(0x20);// IGrp1/2/3 & Length - 1Byte
                bytelist.Add(0x10);// B1 - 1Byte
                bytelist.Add(0x10);// B2 - 1Byte
                bytelist.Add(0x10);// B3 - 1Byte
                bytelist.Add(0x10);// B4 - 1Byte
            }
            else
            {
                // Used for NONE and any type without its own branch.
                bytelist.Add(0xFF);
                bytelist.Add(0xFF);
            }
            // ExecuteTestcase passes this list unchanged into startTestCase_MPP.
            return bytelist;
        }      
    }
}

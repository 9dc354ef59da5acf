/*
 * Runs and grades one MPP negotiation test in which the tester does a first identification and
 * negotiation round and then a second round at 360 kHz. ExecuteTestcase drives the tester through
 * the shared communication object, prompts the user to swap coils, waits for traffic and stores
 * the captured messages in a QIvalidationhelper list. ValidateTest passes the first stored batch
 * to ValidateSubtest. ValidateSubtest walks the captured phases in order and adds up to eight
 * numbered subtests to the caller's result object. ExecuteTestcase must run first on the same
 * instance, because ValidateTest reads the list it fills; an empty list is reported as Error with
 * a rerun message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.MPPTestCases;
using System.Windows.Forms;
namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both
    /// dereference it without a null check.
    /// </summary>
    public class TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3 : iTestCase
    {
        /// <summary>
        /// Every tester command, coil prompt, message capture and MPP packet lookup in this class
        /// goes through this object. The constructor fills it, and the ObjComm setter can replace
        /// it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Supplies TestId for starting, stopping and logging, and the TestResultObject that holds
        /// the selection flag and receives all results. It stays null until set through testCase.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds captured-message batches. Each selected run of ExecuteTestcase appends one, and
        /// ValidateTest grades only the batch at index 0, so batches from later runs on the same
        /// instance are not graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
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
        /// <summary>
        /// Exposes the same list as _qivalidation. ExecuteTestcase appends through this property
        /// while ValidateTest counts through the field, so a list assigned through the setter is
        /// seen by both.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        /// <summary>
        /// Takes the communication object from GetTesterCommCfgObject with false and starts with an
        /// empty capture list, so calling ValidateTest on a fresh instance takes its Error branch.
        /// </summary>
        public TD_1_11_13_1_MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Drives the live test. The service is started and stopped around the run for
        /// testCase.TestId, and the stimulus and capture only happen when the test is selected. A
        /// selected run adds one QIvalidationhelper; an unselected run adds nothing, which
        /// ValidateTest later reports as Error.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _result = false;

            // Started before the selection check, so the Stop_Service call at the end pairs with
            // it whether or not the test body runs.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // One coil type feeds the test-case start, the insert prompt and the stored
                // helper, so changing it here changes all three together.
                CoilType maxoperatingFrequency = CoilType.MPP_TX_360KHZ;

                // Called before the coil prompts, so the tester's MPP test case is already started
                // when the user swaps coils.
                ObjComm.startTestCase_MPP(9, maxoperatingFrequency, MPP_TestCase_Phase.PTX_IDENTIFIED);

                // The prompts run in this order: the TX42_RX42 coil is removed first, then a coil
                // of the chosen MPP type is inserted.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_TXCOIL, CoilType.TX42_RX42);
                ObjComm.Pol_UserInteractions(TestAction.INSERT_TXCOIL, maxoperatingFrequency);

                // Getupdatedmsgs on the next line is read only after this wait returns. The wait
                // receives the current iFWmsupdateCount and an empty StatusMessage.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The batch is stored with ComplianceSubtestEnum.NONE and the same coil type.
                // ValidateSubtest later searches this helper's QIPhaseControl for every phase it
                // needs.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, maxoperatingFrequency));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return _result;
        }
        /// <summary>
        /// Grades the first captured batch, or marks the whole test Error when nothing was
        /// captured, for example when the test was unselected or ExecuteTestcase never ran.
        /// </summary>
        public bool ValidateTest()
        {
            bool _result = false;
            // Count is checked rather than null because the constructor always creates the list.
            if (_qivalidation.Count > 0)
            {
                // The subtests are added to testCase.TestResultObject, the same object updated on
                // the next line.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the result object's own current TestResult after ValidateSubtest has
                // added its subtests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No subtests are added in this branch; the single Error with a setup message is
                // the whole outcome.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return _result;
        }

        /// <summary>
        /// Checks the captured phases as one dependency chain. Each subtest is tried only when the
        /// item it builds on was found. The first missing or wrong item records Error or FAIL on
        /// that step and ends the chain, so later subtests are never added. For example, if the PTx
        /// answers the frequency-select SRQ with anything but MSG_REQ_ACK, step 4 is added as FAIL
        /// and steps 5 to 8 never appear in testobj.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool _result = false;
            try
            {
                // All eight result objects are created up front, but a result reaches testobj only
                // through AddTest. The second constructor argument runs 1 to 8 in step order.
                QITestResult td_1_11_13_1 = new QITestResult("TD_1_11_13_1 : Verify Tester ID Packet", 1);
                QITestResult td_1_11_13_2 = new QITestResult("TD_1_11_13_1 : Verify Tester XID Request", 2);
                QITestResult td_1_11_13_3 = new QITestResult("TD_1_11_13_1 : Verify in 128khz, Tester sending 360khz request in Freq/sel packet", 3);
                QITestResult td_1_11_13_4 = new QITestResult("TD_1_11_13_1 : Verify After PTx ACK, verify SRQ/en & EPT/re are sent from tester", 4);
                QITestResult td_1_11_13_5 = new QITestResult("TD_1_11_13_1 : verify SRQ/en & EPT/re are sent from tester", 5);
                QITestResult td_1_11_13_6 = new QITestResult("TD_1_11_13_1 : Verify in 360khz ID Packet", 6);
                QITestResult td_1_11_13_7 = new QITestResult("TD_1_11_13_1 : Verify in 360khz Extended_ID Packet", 7);
                QITestResult td_1_11_13_8 = new QITestResult("TD_1_11_13_1 : In 360khz MPP negotiation, verify tester is sending Get_request PLAP & its response", 8);

                /// Getting the ID & Config Phase
                var NegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Identification, 0);
                // A null phase means no ID & Config phase was found. Step 1 is then Error and
                // nothing else is checked.
                if (NegotiationPhase != null)
                {
                    // Step 1 is set to PASS on the phase alone, but it is added only once the ID
                    // packet is also found. The branch for a missing packet overwrites this PASS
                    // with Error.
                    td_1_11_13_1.UpdateTestResult(TestResult.PASS);
                    td_1_11_13_1.UpdateTestDesc("Tester entered ID & Config phase Phase");

                    ///Getting the ID packet
                    var LastIDPacketWrtNegoPhase = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.DEC_ID, -1);
                    // The search covers only this phase's messages, so an ID packet outside the ID
                    // & Config phase does not count.
                    if (LastIDPacketWrtNegoPhase != null)
                    {
                        // Step 1's result object is handed to the verify helper with the packet
                        // and the field arguments, and it is added straight after, so whatever the
                        // helper records is what testobj keeps.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(td_1_11_13_1, LastIDPacketWrtNegoPhase, 2, 0, -1, 1, -1, -1);
                        testobj.AddTest(td_1_11_13_1);

                        //Getting the EID packet in the ID & Config phase
                        var EIDinID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.MSG_EX_IDENTIFICATION, MsgDecodedEnum.DEC_EID, -1);
                        if (EIDinID != null)
                        {
                            // Step 2 gets no explicit PASS; its outcome is left to
                            // Verify_MPP_ExtendedIdentificationPacket, which is called on
                            // objhelper rather than obj_MPPhelper.
                            ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(td_1_11_13_2, EIDinID, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            testobj.AddTest(td_1_11_13_2);

                            ///Getting the power negotation
                            var PTXCapabilitiesNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_SYSTEM_COMMAND, 0);
                            // The conditional makes the SRQ lookup return null when the
                            // negotiation phase is missing, instead of dereferencing a null phase.
                            // The ifs below then report which of the two was absent, each with its
                            // own message.
                            var lastSRQFreqWrtNegoPhase = PTXCapabilitiesNegotiation != null ? ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTXCapabilitiesNegotiation.qIMsgs, MsgType.MSG_STATUS_QUERY, MsgDecodedEnum.DEC_SRQ_FREQ, 240, -1) : null;
                            if (PTXCapabilitiesNegotiation != null)
                            {
                                if (lastSRQFreqWrtNegoPhase != null)
                                {
                                    // The operating-frequency element of the last frequency-select
                                    // SRQ decides step 3. Only ParamValue 1 passes; any other
                                    // value records FAIL and ends the chain. If GetMsgElement
                                    // returned null, reading ParamValue would throw and the catch
                                    // block would end validation.
                                    var FrequencyData = lastSRQFreqWrtNegoPhase.iMsgElements.GetMsgElement(MsgDecodedEnum.DEC_SRQ_OP_FRQ);
                                    if (FrequencyData.ParamValue == 1)
                                    {
                                        td_1_11_13_3.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(td_1_11_13_3, lastSRQFreqWrtNegoPhase, "Tester sent SRQ/freqsel set to 360khz  at " + StaticHelpers.FormatTime(lastSRQFreqWrtNegoPhase.dStartTime));
                                        testobj.AddTest(td_1_11_13_3);

                                        ///Extract PTx response for SRQ_FREQ_NEGO
                                        var PTXSRQAckWrtSRQFrequency = ObjComm.obj_MPPhelper.GetQImessageResponse(PTXCapabilitiesNegotiation.qIMsgs, lastSRQFreqWrtNegoPhase, MsgDecodedEnum.DEC_FOD_ACK);

                                        // The reply to this SRQ is searched within the same
                                        // negotiation phase. A null reply gives step 4 Error,
                                        // while a reply of any type other than MSG_REQ_ACK gives
                                        // FAIL.
                                        if (PTXSRQAckWrtSRQFrequency != null)
                                        {
                                            if (PTXSRQAckWrtSRQFrequency.msgType == MsgType.MSG_REQ_ACK)
                                            {
                                                td_1_11_13_4.UpdateTestResult(TestResult.PASS);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(td_1_11_13_4, PTXSRQAckWrtSRQFrequency, String.Format("PTx sent {0} at {1}", PTXSRQAckWrtSRQFrequency.msgType, StaticHelpers.FormatTime(PTXSRQAckWrtSRQFrequency.dStartTime)));
                                                testobj.AddTest(td_1_11_13_4);

                                                // Get the SRQ_OP_FRQ_SEL packet 
                                                var lastSRQOperatingFrequency = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTXCapabilitiesNegotiation.qIMsgs, MsgType.MSG_STATUS_QUERY, MsgDecodedEnum.DEC_SRQ_FREQ, 0);
                                                // This second SRQ lookup differs from step 3's: it
                                                // uses GetExpectedQIMessage with a final argument of
                                                // 0, not GetExpectedLastQIMessage. Step 5's messages
                                                // refer to this packet as SRQ/EndNeg.
                                                if (lastSRQOperatingFrequency != null)
                                                {
                                                    var ENDPTXNEGWRTlastSRQOperatingFrequency = ObjComm.obj_MPPhelper.GetQImessageResponse(PTXCapabilitiesNegotiation.qIMsgs, lastSRQOperatingFrequency, MsgDecodedEnum.DEC_FOD_ACK);
                                                    if (ENDPTXNEGWRTlastSRQOperatingFrequency != null)
                                                    {
                                                        // Both a missing reply and a non-ACK reply to this
                                                        // SRQ give step 5 Error, unlike step 4, where a
                                                        // non-ACK reply is FAIL.
                                                        if (ENDPTXNEGWRTlastSRQOperatingFrequency.msgType == MsgType.MSG_REQ_ACK)
                                                        {
                                                            var PTXstarttime = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWER, 0, 0, MsgType.MSG_SYSTEM_COMMAND, 0);
                                                            // Without a power phase, step 5 is Error. With one,
                                                            // the EPT search below decides between PASS and
                                                            // FAIL, and a missing EPT counts as FAIL rather than
                                                            // Error.
                                                            if (PTXstarttime != null)
                                                            {
                                                                /// Getting the end power transfer packet
                                                                var get_PLAPX = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTXstarttime.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.DEC_EPT, 12);
                                                                if (get_PLAPX != null)
                                                                {
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(td_1_11_13_5, get_PLAPX, String.Format("Tester sent {0} packet at {1}", get_PLAPX.msgType, StaticHelpers.FormatTime(get_PLAPX.dStartTime)));
                                                                    td_1_11_13_5.UpdateTestResult(TestResult.PASS);
                                                                    testobj.AddTest(td_1_11_13_5);

                                                                    // Uses the same phase type as step 1 but with a
                                                                    // final argument of 1 instead of 0. Step 6's
                                                                    // messages treat this as the ID & Config phase at
                                                                    // 360 kHz that follows the EPT.
                                                                    var PING_ID_PktInPow_Ph = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.MSG_SYSTEM_COMMAND, 1);
                                                                    if (PING_ID_PktInPow_Ph != null)
                                                                    {
                                                                        //Getting the ID packet
                                                                        var NewID_Pkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PING_ID_PktInPow_Ph.qIMsgs, MsgType.Identification, MsgDecodedEnum.DEC_ID, -1);
                                                                        // A missing ID packet and a missing phase both give
                                                                        // step 6 Error, each with its own message, and
                                                                        // either one ends the chain.
                                                                        if (NewID_Pkt != null)
                                                                        {
                                                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(td_1_11_13_6, NewID_Pkt, 2, 0, -1, 1, -1, -1);
                                                                            td_1_11_13_6.UpdateTestResult(TestResult.PASS);
                                                                            testobj.AddTest(td_1_11_13_6);

                                                                            /// Getting the Extended ID packet
                                                                            var EIDinIDinpowerPhase = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PING_ID_PktInPow_Ph.qIMsgs, MsgType.MSG_EX_IDENTIFICATION, MsgDecodedEnum.DEC_EID, -1);
                                                                            if (EIDinIDinpowerPhase != null)
                                                                            {
                                                                                // Uses the same argument set as step 2, applied to
                                                                                // the extended ID packet of the second ID & Config
                                                                                // phase.
                                                                                ObjComm.objhelper.Verify_MPP_ExtendedIdentificationPacket(td_1_11_13_7, EIDinIDinpowerPhase, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                                                                                testobj.AddTest(td_1_11_13_7);

                                                                                /// Getting the 360khz negotiation phase
                                                                                var CFGinNegotiation = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.MSG_SYSTEM_COMMAND, 1);
                                                                                // The second negotiation phase is found by a final
                                                                                // argument of 1, as for step 6. If it is missing,
                                                                                // step 8 is Error.
                                                                                if (CFGinNegotiation != null)
                                                                                {
                                                                                    // Only the last GET_PLAPX request in that phase is
                                                                                    // graded, through the reply found for it below.
                                                                                    var LastGET_PLAPWrtNEgoPhase = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(CFGinNegotiation.qIMsgs, MsgType.MSG_GET_PLAPX, MsgDecodedEnum.sys_GET_PLAPx, 3, -1);
                                                                                    if (LastGET_PLAPWrtNEgoPhase != null)
                                                                                    {
                                                                                        /// Getting the PTX response wrt get_plap packet
                                                                                        var PTX_PLAPRespWrtGetPLAPpacket = ObjComm.obj_MPPhelper.GetQImessageResponse(CFGinNegotiation.qIMsgs, LastGET_PLAPWrtNEgoPhase, MsgDecodedEnum.DEC_FOD_ACK);
                                                                                        // Null means the PTx sent no reply to the GET_PLAPX
                                                                                        // request, which gives Error rather than FAIL.
                                                                                        if (PTX_PLAPRespWrtGetPLAPpacket != null)
                                                                                        {

                                                                                            // A reply of type MSG_PLAPX goes through
                                                                                            // Verify_PLAPX_PacketResponse and then the mapping;
                                                                                            // any other reply type is FAIL. Step 8 is added in
                                                                                            // both cases.
                                                                                            if (PTX_PLAPRespWrtGetPLAPpacket.msgType == MsgType.MSG_PLAPX)
                                                                                            {
                                                                                                ObjComm.obj_MPPhelper.Verify_PLAPX_PacketResponse(td_1_11_13_8, PTX_PLAPRespWrtGetPLAPpacket, true);
                                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(td_1_11_13_8, PTX_PLAPRespWrtGetPLAPpacket, String.Format("PTX sent {0} at {1} ", PTX_PLAPRespWrtGetPLAPpacket.msgType, StaticHelpers.FormatTime(PTX_PLAPRespWrtGetPLAPpacket.dStartTime)));
                                                                                            }
                                                                                            else
                                                                                                td_1_11_13_8.UpdateTestResult(TestResult.FAIL);
                                                                                            testobj.AddTest(td_1_11_13_8);
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            td_1_11_13_8.UpdateTestResult(TestResult.Error);
                                                                                            td_1_11_13_8.UpdateTestDesc("PTX failed to send response for GET_PLAPX Packet");
                                                                                            testobj.AddTest(td_1_11_13_8);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        td_1_11_13_8.UpdateTestResult(TestResult.Error);
                                                                                        td_1_11_13_8.UpdateTestDesc("GET_PLAPX Packet was not found, verify & rerun");
                                                                                        testobj.AddTest(td_1_11_13_8);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    td_1_11_13_8.UpdateTestResult(TestResult.Error);
                                                                                    td_1_11_13_8.UpdateTestDesc("360KHZ Negotiation is missing, verify setup & rerun");
                                                                                    testobj.AddTest(td_1_11_13_8);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                td_1_11_13_7.UpdateTestResult(TestResult.Error);
                                                                                td_1_11_13_7.UpdateTestDesc("Extended id packet missing in 360khz MPP Power Negotiation");
                                                                                testobj.AddTest(td_1_11_13_7);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            td_1_11_13_6.UpdateTestResult(TestResult.Error);
                                                                            td_1_11_13_6.UpdateTestDesc("ID packet missing in 360khz MPP Power Negotiation");
                                                                            testobj.AddTest(td_1_11_13_6);
                                                                        }


                                                                    }
                                                                    else
                                                                    {
                                                                        td_1_11_13_6.UpdateTestResult(TestResult.Error);
                                                                        td_1_11_13_6.UpdateTestDesc("Identification & configuration phase is missing in 360KHZ ");
                                                                        testobj.AddTest(td_1_11_13_6);
                                                                    }



                                                                }
                                                                else
                                                                {
                                                                    td_1_11_13_5.UpdateTestResult(TestResult.FAIL);
                                                                    td_1_11_13_5.UpdateTestDesc("EPT/rep packet was not found");
                                                                    testobj.AddTest(td_1_11_13_5);
                                                                }

                                                            }
                                                            else
                                                            {
                                                                td_1_11_13_5.UpdateTestResult(TestResult.Error);
                                                                td_1_11_13_5.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                                                testobj.AddTest(td_1_11_13_5);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            td_1_11_13_5.UpdateTestResult(TestResult.Error);
                                                            td_1_11_13_5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg Packet packet");
                                                            testobj.AddTest(td_1_11_13_5);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        td_1_11_13_5.UpdateTestResult(TestResult.Error);
                                                        td_1_11_13_5.UpdateTestDesc("PTx failed to respond ACK for SRQ/EndNeg packet");
                                                        testobj.AddTest(td_1_11_13_5);
                                                    }
                                                }
                                                else
                                                {
                                                    td_1_11_13_5.UpdateTestResult(TestResult.Error);
                                                    td_1_11_13_5.UpdateTestDesc("SRQ/EndNeg Packet was not found, verify setup and rerun");
                                                    testobj.AddTest(td_1_11_13_5);
                                                }
                                            }
                                            else
                                            {
                                                td_1_11_13_4.UpdateTestResult(TestResult.FAIL);
                                                td_1_11_13_4.UpdateTestDesc("PTx failed to respond ACK for SRQ/Freqsel packet");
                                                testobj.AddTest(td_1_11_13_4);
                                            }
                                        }
                                        else
                                        {
                                            td_1_11_13_4.UpdateTestResult(TestResult.Error);
                                            td_1_11_13_4.UpdateTestDesc("PTx failed to respond for SRQ/Freqsel packet");
                                            testobj.AddTest(td_1_11_13_4);
                                        }
                                    }
                                    else
                                    {
                                        td_1_11_13_3.UpdateTestResult(TestResult.FAIL);
                                        td_1_11_13_3.UpdateTestDesc("Preferred frequency not set to 360khz in SRQ/freqsel packet");
                                        testobj.AddTest(td_1_11_13_3);
                                    }
                                }
                                else
                                {
                                    td_1_11_13_3.UpdateTestResult(TestResult.Error);
                                    td_1_11_13_3.UpdateTestDesc("SRQ/FreqSelection packet was not found");
                                    testobj.AddTest(td_1_11_13_3);
                                }

                            }
                            else
                            {
                                td_1_11_13_3.UpdateTestResult(TestResult.Error);
                                td_1_11_13_3.UpdateTestDesc("Negotiation phase was not found, Verify the setup & rerun ");
                                testobj.AddTest(td_1_11_13_3);
                            }

                        }
                        else
                        {
                            td_1_11_13_2.UpdateTestResult(TestResult.Error);
                            td_1_11_13_2.UpdateTestDesc("XID packet not found in ID & CFG, verify setup and rerun");
                            testobj.AddTest(td_1_11_13_2);
                        }
                    }
                    else
                    {
                        // Reached when the ID & Config phase exists but holds no ID packet; the
                        // PASS set on step 1 earlier is replaced here with Error.
                        td_1_11_13_1.UpdateTestResult(TestResult.Error);
                        td_1_11_13_1.UpdateTestDesc("Identification and Configuration Phase was not found, verify setup and rerun");
                        testobj.AddTest(td_1_11_13_1);

                    }


                }
                else
                {
                    td_1_11_13_1.UpdateTestResult(TestResult.Error);
                    td_1_11_13_1.UpdateTestDesc("Tester failed to enter Identification and Configuration Phase, verify setup and rerun");
                    testobj.AddTest(td_1_11_13_1);
                }

            }
            catch (Exception ex)
            {
                // Any exception inside the chain is only logged with the TestId and method name.
                // Subtests already added to testobj stay, later ones are never added, and the step
                // that threw gets no result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return _result;
        }
    }
}

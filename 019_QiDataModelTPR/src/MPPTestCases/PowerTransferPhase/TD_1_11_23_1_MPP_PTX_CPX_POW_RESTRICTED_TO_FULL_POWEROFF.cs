/*
 * Runs and grades one MPP power-transfer compliance scenario on the reference transmitter coil.
 * ExecuteTestcase drives the tester through a start, a receiver removal and placement, and a
 * message capture, then appends that capture to qIvalidationhelpers. ValidateTest later grades the
 * first stored capture through ValidateSubtest. ValidateSubtest walks the captured phases in
 * order: a restricted phase, the analog ping right after it, an identification phase, a second
 * restricted phase holding a hold-off packet, a power transfer phase with control-error packets,
 * an MPP power transfer phase with an EPT/RST packet, and finally a re-ping. ExecuteTestcase has
 * to run before ValidateTest, because validation reads only what execution appended to the shared
 * list. The walk stops at the first missing piece and records Error or FAIL on the sub-result it
 * reached.
 */
using AppFrameWork;
using TelroTra;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.PowerTransferPhase
{
    /// <summary>
    /// Both public methods dereference testCase, so it has to be assigned before either of them
    /// runs.
    /// </summary>
    public class TD_1_11_23_1_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF : iTestCase
    {
        #region Private Variables

        /// <summary>
        /// This is the shared tester communication object. The constructor fills it from the static
        /// accessor, and the ObjComm setter can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase run on a selected test appends one capture here. ValidateTest reads
        /// only index 0, so later captures are never graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region iTestCasePublicVariables
        /// <summary>
        /// This structure contains test information for test launch
        /// </summary>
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




        #endregion
        /// <summary>
        /// Because the capture list starts empty, calling ValidateTest without a selected
        /// ExecuteTestcase run takes the Error branch.
        /// </summary>
        public TD_1_11_23_1_MPP_PTX_CPX_POW_RESTRICTED_TO_FULL_POWEROFF()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }


        #region PublicMethods
        /// <summary>
        /// Start_Service and Stop_Service wrap the run whether or not the test is selected. An
        /// unselected test captures nothing. The local status is returned unchanged, and the
        /// outcome is reported only through the result objects.
        /// </summary>
        public Boolean ExecuteTestcase()
        {
            Boolean status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same reference coil is used to start the run, in the placement prompt and as
                // the tag on the stored capture.
                CoilType lstrReferenceCoil = CoilType.RefMPP_PTX_Coil;
                ObjComm.startTestCase_MPP((uint)11, lstrReferenceCoil, MPP_TestCase_Phase.Power_Transfer_Phase, true, true, null);
                // The user is asked to remove the receiver from the MPP PRX coil first and then to
                // place it on the reference coil. Only after both prompts does the wait for
                // messages begin.
                ObjComm.Pol_UserInteractions(TestAction.RemovePRU, CoilType.MPP_PRX_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PlacePRU, lstrReferenceCoil, true, true);
                // The wait starts from the current iFWmsupdateCount and uses an empty status
                // message. Getupdatedmsgs then collects whatever arrived in that window.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is stored with subtest NA and the coil it was taken on. This entry
                // is what ValidateTest passes to ValidateSubtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, lstrReferenceCoil));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return status;
        }
        /// <summary>
        /// After ValidateSubtest has added its sub-results, the result object's own current
        /// TestResult is written back through UpdateTestResult.
        /// </summary>
        public Boolean ValidateTest()
        {
            Boolean status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture, the overall result is Error, and the description tells the
                // operator to check the setup and rerun.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return status;
        }
        /// <summary>
        /// Each lookup below starts from the index of a phase found in an earlier step, so the
        /// phases must appear in this order in the capture. Any exception is caught and logged.
        /// Sub-results already added to testobj stay, and the one in progress is dropped.
        /// </summary>
        public Boolean ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean status = false;
            // These are sub-results 1 to 5. Only those the walk reaches are added to testobj, so a
            // run that stops early shows fewer entries.
            QITestResult TestRes1 = new QITestResult("TD_1_11_23_1 : Verify Restricted mode at 128kHz", 1);
            QITestResult TestRes2 = new QITestResult("TD_1_11_23_1 : Verify Reping at 360kHz", 2);
            QITestResult TestRes3 = new QITestResult("TD_1_11_23_1 : Verify PTphase MPP_ACK response", 3);
            QITestResult TestRes4 = new QITestResult("TD_1_11_23_1 : Verify EPT/RST Packet", 4);
            QITestResult TestRes5 = new QITestResult("TD_1_11_23_1 : Verify Removing power signal & reping", 5);
            try
            {
                // The search for the first restricted phase keyed on a Configuration_16 packet
                // starts at phase index 0.
                QIPhaseControl PT_Hold_Off_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Restricted, 0, 0, MsgType.Configuration_16);
                if (PT_Hold_Off_phase != null)
                {
                    // The lookup passes -1 as the expected Device_Type value. The TD_1_11_24 case
                    // passes 2 here.
                    QIMsg IDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Hold_Off_phase.qIMsgs, MsgType.Identification_1, MsgDecodedEnum.Device_Type, -1);
                    if (IDPkt != null)
                    {
                        // Both verify calls write their checks into TestRes1 using the literal
                        // expectations passed here.
                        ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestRes1, IDPkt, 2, 0, -1, 1, -1, -1);
                        QIMsg XIDPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PT_Hold_Off_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_Protocol_Major_Version, -1);
                        if (XIDPkt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestRes1, XIDPkt, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
                            // TestRes1 is marked PASS and added only after both the ID and the XID
                            // packets have been found and passed to their verify calls.
                            TestRes1.UpdateTestResult(TestResult.PASS);
                            testobj.AddTest(TestRes1);
                            // The ping must sit at exactly the next index. For example, a
                            // restricted phase at index 4 needs an AnalogPing at index 5. Any
                            // other layout takes the branch at 274.
                            QIPhaseControl ReversePower_phase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.AnalogPing && x.index == PT_Hold_Off_phase.index + 1);
                            if (ReversePower_phase != null)
                            {
                                // The search for the identification phase starts from the first
                                // restricted phase's index, not from the ping's index.
                                QIPhaseControl IDCFG_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Identification, PT_Hold_Off_phase.index, 0, MsgType.Configuration_16);
                                if (IDCFG_phase != null)
                                {
                                    // Searching from the ping's index skips the first restricted
                                    // phase. With the restricted phase at 4 and the ping at 5, the
                                    // search starts at 5, so only a later restricted phase can
                                    // match.
                                    QIPhaseControl MPP_PT_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Restricted, ReversePower_phase.index, 0, MsgType.Configuration_16);
                                    if (MPP_PT_phase != null)
                                    {
                                        QIMsg IDPkt2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_PT_phase.qIMsgs, MsgType.Identification_1, MsgDecodedEnum.Device_Type, -1);
                                        if (IDPkt2 != null)
                                        {
                                            // This check is passed IDPkt2 from the second phase, so
                                            // the second identification packet's content is
                                            // checked.
                                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(TestRes2, IDPkt2, 2, 0, -1, 1, -1, -1);
                                            // TestRes2 is set to PASS here, but the hold-off check
                                            // below can still overwrite it with Error.
                                            TestRes2.UpdateTestResult(TestResult.PASS);
                                            QIMsg XIDPkt2 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(MPP_PT_phase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.MPP_Protocol_Major_Version, -1);
                                            if (XIDPkt2 != null)
                                            {
                                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(TestRes2, XIDPkt2, 254, 1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);

                                                // The iMsgInd of this hold-off packet later marks
                                                // the lower bound of the control-error window.
                                                QIMsg PowerControlHoldoff_1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(MPP_PT_phase, MsgType.Power_Control_Hold_off_6, 1);
                                                if (PowerControlHoldoff_1 != null)
                                                {
                                                    var PowerControlHoldOff_value = PowerControlHoldoff_1.iMsgElements.GetMsgElement(MsgDecodedEnum.PH_Count);
                                                    // The hold-off count must decode to exactly 20. Any
                                                    // other value records Error rather than FAIL. In
                                                    // both cases the decoded value is added to the
                                                    // description, formatted in milliseconds.
                                                    if (PowerControlHoldOff_value.DecodedVal == 20)
                                                        TestRes2.UpdateTestResult(TestResult.PASS);
                                                    else
                                                        TestRes2.UpdateTestResult(TestResult.Error);
                                                    TestRes2.UpdateTestDesc(" PRX PowerControlHoldoff value" + StaticHelpers.FormatTime(PowerControlHoldOff_value.DecodedVal, Units.MILLI), -1);
                                                    testobj.AddTest(TestRes2);
                                                    // The search for this power transfer phase starts at
                                                    // index 0, independent of the phases found above.
                                                    QIPhaseControl PT_AckPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Configuration_16);
                                                    if (PT_AckPhase != null)
                                                    {
                                                        // This picks the first CE_3 packet whose control
                                                        // error is between -3 and 3. For example, with CE
                                                        // values 12, 7, 2, 1, the packet carrying 2 is
                                                        // chosen.
                                                        QIMsg LastCEV_Packet = PT_AckPhase.qIMsgs.Find(x => x.msgType == MsgType.CE_3 && Math.Abs(x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE).DecodedVal) <= 3 && Math.Abs(x.iMsgElements.GetMsgElement(MsgDecodedEnum.CE).DecodedVal) >= -3);
                                                        if (LastCEV_Packet != null)
                                                        {
                                                            // The window takes CE_3 packets after the hold-off
                                                            // packet and up to and including the chosen one. For
                                                            // example, with the hold-off packet at index 40 and
                                                            // the chosen CE packet at 55, every CE_3 packet from
                                                            // index 41 to 55 is included.
                                                            List<QIMsg> listofCEPackets = PT_AckPhase.qIMsgs.FindAll(x => x.msgType == MsgType.CE_3 && x.iMsgInd > PowerControlHoldoff_1.iMsgInd && x.iMsgInd <= LastCEV_Packet.iMsgInd);
                                                            if (listofCEPackets != null)
                                                            {
                                                                // The selected CE packets are checked against the
                                                                // phase's full message list, and the outcome is
                                                                // written into TestRes3.
                                                                ObjComm.obj_MPPhelper.Verify_All_CE_Response(PT_AckPhase.qIMsgs, listofCEPackets, TestRes3);
                                                                testobj.AddTest(TestRes3);
                                                                // The MPP power transfer phase is looked up from the
                                                                // power transfer phase's index onward.
                                                                QIPhaseControl PT_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_Power_transfer_phase, PT_AckPhase.index, 0, MsgType.Configuration_16);
                                                                if (PT_Phase != null)
                                                                {

                                                                    // The EPT/RST packet must come after the chosen CE
                                                                    // packet and carry reason code 0x0B. A packet found
                                                                    // with any other code takes the same Error branch at
                                                                    // 207 as a missing packet.
                                                                    QIMsg EPT_Packet = PT_Phase.qIMsgs.Find(x => x.iMsgInd > LastCEV_Packet.iMsgInd && x.msgType == MsgType.EPT_RST_2);
                                                                    if (EPT_Packet != null && EPT_Packet.iMsgElements.GetMsgElement(MsgDecodedEnum.Reason_Code).DecodedVal == 0x0B)
                                                                    {
                                                                        TestRes4.UpdateTestResult(TestResult.PASS);
                                                                        TestRes4.UpdateTestDesc("EPT/RST Packet sent");
                                                                        testobj.AddTest(TestRes4);


                                                                        // Unlike the check at 126, this AnalogPing phase can
                                                                        // be any phase after the EPT phase, not just the
                                                                        // adjacent one.
                                                                        QIPhaseControl MPPPowerTransferEntry = QiPktData.QIPhaseControl.Find(x => x.index > PT_Phase.index && x.PhaseType == Phase_Type.AnalogPing);
                                                                        if (MPPPowerTransferEntry != null)
                                                                        {
                                                                            // The re-ping identification phase is searched from
                                                                            // the EPT phase's index onward, keyed on a Replay_d7
                                                                            // packet.
                                                                            QIPhaseControl Reping_Phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.QI_Identification, PT_Phase.index, 0, MsgType.Replay_d7);
                                                                            if (Reping_Phase != null)
                                                                            {
                                                                                QIMsg Reply_D7 = Reping_Phase.qIMsgs.Find(x => x.msgType == MsgType.Replay_d7);
                                                                                // The gap is measured from the start of the EPT
                                                                                // packet's header to the start of the Replay_d7
                                                                                // packet.
                                                                                var Time_Diff = Reply_D7.dStartTime - EPT_Packet.dStartheaderTime;
                                                                                // The boundary value passes. For example, a gap of
                                                                                // 0.025 passes, 0.028 passes and 0.030 fails.
                                                                                TestRes5.UpdateTestResult(Time_Diff <= 0.028 ? TestResult.PASS : TestResult.FAIL);
                                                                                // The EPT packet's global index and both timestamps
                                                                                // are recorded alongside the result so the
                                                                                // measurement can be traced back to the capture.
                                                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TestRes5, EPT_Packet.GlobalPktIndex, EPT_Packet.dStartheaderTime, Reply_D7.dStartTime, "Measured timing between EPT/RST & Re_ping is " + StaticHelpers.FormatTime(Time_Diff, Units.MILLI));
                                                                            }
                                                                            else
                                                                            {
                                                                                TestRes5.UpdateTestResult(TestResult.FAIL);
                                                                                TestRes5.UpdateTestDesc("PTX not attempted to Re-Ping after EPT/RST packet");
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            TestRes5.UpdateTestResult(TestResult.FAIL);
                                                                            TestRes5.UpdateTestDesc("EPT/RST Packet was not found, verify setup & rerun");
                                                                        }
                                                                        // TestRes5 is added whichever of its three outcomes
                                                                        // was recorded.
                                                                        testobj.AddTest(TestRes5);
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing or mismatched EPT/RST packet is reported
                                                                        // as Error, not FAIL, and TestRes5 is never added in
                                                                        // that case.
                                                                        TestRes4.UpdateTestResult(TestResult.Error);
                                                                        TestRes4.UpdateTestDesc("EPT/RST Packet was not found, verify setup & rerun");
                                                                        testobj.AddTest(TestRes4);
                                                                    }

                                                                }
                                                                else
                                                                {
                                                                    TestRes4.UpdateTestResult(TestResult.Error);
                                                                    TestRes4.UpdateTestDesc("PT phase with EPT Packet was not found,,verify setup & rerun ");
                                                                    testobj.AddTest(TestRes4);
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            TestRes3.UpdateTestResult(TestResult.Error);
                                                            TestRes3.UpdateTestDesc("CEV execution not up to + or - 1 value");
                                                            testobj.AddTest(TestRes3);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        TestRes3.UpdateTestResult(TestResult.Error);
                                                        TestRes3.UpdateTestDesc("Tester is failed to enter-Power Transfer Phase");
                                                        testobj.AddTest(TestRes3);
                                                    }

                                                }
                                                else
                                                {
                                                    TestRes2.UpdateTestResult(TestResult.Error);
                                                    TestRes2.UpdateTestDesc("PRx failed to send Power_Control_Hold_off packet, verify setup and rerun");
                                                    testobj.AddTest(TestRes2);
                                                }

                                            }
                                            else
                                            {
                                                TestRes2.UpdateTestResult(TestResult.Error);
                                                TestRes2.UpdateTestDesc(" Extended Identification packet was not found, verify & rerun");
                                                testobj.AddTest(TestRes2);
                                            }
                                        }
                                        else
                                        {
                                            TestRes2.UpdateTestResult(TestResult.Error);
                                            TestRes2.UpdateTestDesc("Identification packet was not found, verify & rerun");
                                            testobj.AddTest(TestRes2);
                                        }
                                    }
                                    else
                                    {
                                        TestRes2.UpdateTestResult(TestResult.Error);
                                        TestRes2.UpdateTestDesc("360KHZ Identification phase is missing");
                                        testobj.AddTest(TestRes2);
                                    }
                                }
                                else
                                {
                                    TestRes2.UpdateTestResult(TestResult.Error);
                                    TestRes2.UpdateTestDesc("PTX failed to Re-ping,after removing power signal");
                                    testobj.AddTest(TestRes2);
                                }
                            }
                            else
                            {
                                TestRes2.UpdateTestResult(TestResult.Error);
                                TestRes2.UpdateTestDesc("PTx failed to remove power signal, verify setup and rerun");
                                testobj.AddTest(TestRes2);
                            }



                        }
                        else
                        {
                            TestRes1.UpdateTestResult(TestResult.Error);
                            TestRes1.UpdateTestDesc("PRx failed to send XID packet");
                            testobj.AddTest(TestRes1);
                        }
                    }
                    else
                    {
                        TestRes1.UpdateTestResult(TestResult.Error);
                        TestRes1.UpdateTestDesc("PRx failed to send ID packet");
                        testobj.AddTest(TestRes1);
                    }
                }
                else
                {
                    TestRes1.UpdateTestResult(TestResult.Error);
                    TestRes1.UpdateTestDesc("Identification phase is missing, verify setup and rerun");
                    testobj.AddTest(TestRes1);
                }
            }
            catch (Exception ex)
            {
                // The log entry carries the test id and the method name together with the
                // exception text.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return status;
        }
        #endregion
    }
}

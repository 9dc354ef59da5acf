/*
 * Runs one compliance case against a base station and then grades what was captured.
 * ExecuteTestcase queues a single crafted packet on the tester and starts the firmware sequence.
 * It then prompts the operator to remove and re-place the device, waits for messages, and stores a
 * snapshot of them in a validation helper. ValidateTest reads that helper and records up to three
 * sub-results: the Signal Strength packet in the ce message-exchange phase, the timing and spacing
 * of the msgIllegal_6B packets (reported as DSR), and how the base station terminated afterwards.
 * ExecuteTestcase must run first, because the helper list it fills is the only state ValidateTest
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;


using AppFrameWork;
using TelroTra;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the tester comm object, the test case details set by the caller, and the validation
    /// helpers gathered during execution.
    /// </summary>
    class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_012 : iTestCase
    {
        #region Variables
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Gets at most one helper per ExecuteTestcase call, and ValidateTest reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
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
        #endregion

        /// <summary>
        /// Takes the comm object from GetTesterCommCfgObject and starts with an empty helper list,
        /// so calling ValidateTest before any execution takes its failure branch.
        /// </summary>
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_012()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Steps run in a fixed order: start the service, queue the packet, start the firmware
        /// case, prompt the operator, wait, then snapshot. Stop_Service runs whether or not the
        /// case is selected, but an unselected case adds no helper, so its validation fails.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region TestSequenceVariables
                List<QiPacket> _PacketsGenerated = new List<QiPacket>();
                #endregion

                #region Requesting Illegal pkt 
                // This is the one packet the tester will loop. The preamble count is set to 0
                // explicitly after construction.
                QiPacket _Illegal_Packet = new QiPacket(5, 0, 0x15, 0, false, false);
                _Illegal_Packet.payload = new List<byte> { 0xFF};
                _Illegal_Packet.PreambleCount = 0;
                _PacketsGenerated.Add(_Illegal_Packet);

                // State from a previous case is cleared before the new list, which holds only this
                // packet, is handed to LoopPacketwithTimer.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false,0, _PacketsGenerated);
                #endregion

                #region FWwait
                // Starts the firmware side on tx_Secandary_ErrorCalibrationCoil under the section
                // for illegal and reserved packets, only after the packet loop is armed.
                ObjComm.StartTestCase_V_1_3(5, CoilType.tx_Secandary_ErrorCalibrationCoil, SectionID.D_81_Illegal_Packets_Type_a_and_other_MPP_reserved_packets, false, false, null, false, -1, true, 0, false, false, -1);
                #endregion

                // Remove is prompted before place, so the device has just been placed on the same
                // coil when the message wait begins.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_DEVICE, CoilType.tx_Secandary_ErrorCalibrationCoil,  true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_DEVICE, CoilType.tx_Secandary_ErrorCalibrationCoil , true, true, false);

                #region new validation 
                // Waits, using the three-minute delay from QITimingParameters, for the messages
                // described by AddStatusMsgs. The collected messages are then wrapped in a new
                // helper marked not applicable for compliance subtests and kept for ValidateTest.
                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                //wait for 3 Minutes;
                //Conditions to be checked and updated to TestResultObject
                QIvalidationhelper QIvalidation = new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CompSubTest_NotApplicable, CoilType.tx_Secandary_ErrorCalibrationCoil);
                qIvalidationhelpers.Add(QIvalidation);
                #endregion
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retVal;
        }

        /// <summary>
        /// Validates only the first helper. After the inner call fills the sub-results, the
        /// parent's rolled-up TestResult is applied to it once more. With no helper, the whole case
        /// fails with a setup message.
        /// </summary>
        public bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);//Final Rollup 
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        /// <summary>
        /// Fails the Control Error entry if the ce_MessageExchange phase or its Signal Strength
        /// packet is missing; otherwise passes it and looks for the illegal packet. When that
        /// packet is found, its timing, count and spacing are graded and termination after the last
        /// one is checked. When it is not found, termination is judged from the following
        /// ce_Termination phase. Exceptions are logged and swallowed, so entries added before the
        /// throw stay on qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // The three entries are numbered 1 to 3, and each is added to qITest only on the
                // paths that reach it.
                QITestResult QITest_ControlError = new QITestResult($"TD_8_4_5 : Verify Control Error packet",1);
                QITestResult QITest_Illegal_Packet = new QITestResult($"TD_8_4_5 : Verify DSR packet", 2);
                QITestResult Tracker_T_terminate = new QITestResult($"TD_8_4_5 : Verify T-terminate", 3);
                #region Illegal pkt rresolution
                // Takes the ce_MessageExchange phase by passing 0. The packet lookups below search
                // only within this phase.
                QIPhaseControl ce_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.ce_MessageExchange, 0);

                if (ce_phase != null)
                {
                    // The Signal Strength packet is the time reference for the illegal-packet
                    // window, and finding it is enough to pass the Control Error entry.
                    var signalstrength_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ce_phase, MsgType.Signal_Strength,1);
                    if (signalstrength_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_ControlError, signalstrength_pkt.GlobalPktIndex, signalstrength_pkt.dStartTime, signalstrength_pkt.dStartTime);
                        QITest_ControlError.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(QITest_ControlError,true);

                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ce_phase, MsgType.msgIllegal_6B,1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Illegal_Packet, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // Both bounds of the window are exclusive. For example, with Signal
                            // Strength at 10.0, a packet at 15.0 passes, while one at exactly 12.0
                            // or 18.0 fails. The offsets are in the same units as dStartTime.
                            if (Illegal_pkt.dStartTime < (signalstrength_pkt.dStartTime + 8) && Illegal_pkt.dStartTime > (signalstrength_pkt.dStartTime + 2))
                                QITest_Illegal_Packet.UpdateTestResult(TestResult.PASS);
                            else
                                QITest_Illegal_Packet.UpdateTestResult(TestResult.FAIL);
                            
                            QITest_Illegal_Packet.UpdateTestDesc(  "Tester sent DSR packet at " + Illegal_pkt.dStartTime.FormatTime(Units.mSec) +" Limits[ " + (signalstrength_pkt.dStartTime + 2).FormatTime(Units.mSec) + "~" + (signalstrength_pkt.dStartTime + 8).FormatTime(Units.mSec)+" ]", -1);

                            // The first matched packet set the window. All msgIllegal_6B packets
                            // in the phase are now gathered, and the last one becomes the
                            // reference for termination. For example, packets at 5, 10 and 15
                            // leave Illegal_pkt at 15.
                            var Illegal_Pkt_Group = ce_phase.qIMsgs.FindAll(x => x.msgType == MsgType.msgIllegal_6B);
                            if (Illegal_Pkt_Group.Count > 0)
                                Illegal_pkt = Illegal_Pkt_Group.Last();
                            else
                                Illegal_pkt = null;

                            QITest_Illegal_Packet.UpdateTestDesc("Tester sent "+ Illegal_Pkt_Group.Count.ToString() +" consecutive DSR packets.", -1);

                            // Spacing between consecutive packets in the group is checked against
                            // the limits 5000 and 3000, with the results going into the same DSR
                            // entry.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(QITest_Illegal_Packet, Illegal_Pkt_Group, 5000, 3000);
                            
                            qITest.AddTest(QITest_Illegal_Packet, true);
                            // Both searches cover all captured messages rather than just the ce
                            // phase, and they take the first Termination packet and the first
                            // coil-termination assertion that start strictly after the last
                            // illegal packet.
                            var Expected_End_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Termination && x.dStartTime > Illegal_pkt.dStartTime);
                            var assersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.CoilTerminationDetctMsg && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Expected_End_pkt != null)
                            {
                                // With an assertion message, T-terminate is measured from the coil
                                // voltage; otherwise it is measured from the Termination packet.
                                // The else covers only the next call, so the CFG check below runs
                                // in both cases.
                                if (assersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tracker_T_terminate, assersionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                //Case 1: T-terminate: Expected followed by CFG packet, where Expected_End_pkt<=1min
                                ObjComm.objhelper.GetT_terminate(Tracker_T_terminate, Expected_End_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);

                                #region Assertion msg
                                // Finds the msgtReadingLInkAccessControlConfigure TX packet before
                                // the Termination packet's index. Delta is the Termination start
                                // minus that packet's start. For example, CFG at 100 and
                                // Termination at 170 give 70, which is over 60 and fails. If no
                                // CFG packet is found, delta is null, null compared with 60 is
                                // false, and no failure is added.
                                var QIMsg_99_2 = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.msgtReadingLInkAccessControlConfigure, MsgCategory.TX_PACKET, 0, Expected_End_pkt.iMsgInd);
                                var _TestendTimestamp = Expected_End_pkt.dStartTime;
                                var _TestStartTimestamp_99_1 = QIMsg_99_2?.dStartTime;
                                double? delta = _TestendTimestamp - _TestStartTimestamp_99_1;
                                double t_max = 60;
                                if (delta > t_max)
                                {
                                    Tracker_T_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet", -1);
                                    Tracker_T_terminate.UpdateTestResult(TestResult.FAIL);
                                    if (QIMsg_99_2 != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tracker_T_terminate, Expected_End_pkt.GlobalPktIndex, Expected_End_pkt.dStartTime, QIMsg_99_2.dStartTime);
                                }


                                #endregion
                                qITest.AddTest(Tracker_T_terminate, true);
                            }
                            else
                            {
                                Tracker_T_terminate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                Tracker_T_terminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Tracker_T_terminate, true);
                            }
                        }
                        else
                        {
                            // With no illegal packet in the ce phase,
                            // ValidateIllegalPacketsTermination_PT decides T-terminate. It
                            // receives the phase's last packet, the Termination packet of the
                            // ce_Termination phase found after ce_phase.index, and the
                            // msgIllegal_6B length.
                            var last_ce_phase_pkt = ce_phase.qIMsgs.Last();
                            QIPhaseControl QIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, 
                                Phase_Type.ce_Termination, ce_phase.index,1);
                            if (QIPhase != null)
                            {
                              var  Illegal_pkt_HOST = ObjComm.objhelper.GetExpectedPacketfromPhase(QIPhase, MsgType.Termination, 1);
                              ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Tracker_T_terminate, last_ce_phase_pkt, Illegal_pkt_HOST,
                                  EnumHelper.GetMsgLengthfromEnum(MsgType.msgIllegal_6B));
                            }
                            else
                            {
                                Tracker_T_terminate.UpdateTestDesc("BSUT didn't removed power signal", -1);
                                Tracker_T_terminate.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(Tracker_T_terminate, true);
                        }

                    }
                    else
                    {
                        // The phase was found but had no Signal Strength packet, so only the
                        // Control Error entry is added, as a FAIL.
                        QITest_ControlError.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run", -1);
                        QITest_ControlError.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(QITest_ControlError, true);
                    }
                }
                else
                {
                    // No ce_MessageExchange phase was captured, which gives the same single FAIL
                    // entry with a power-transfer message.
                    QITest_ControlError.UpdateTestDesc("BSUT could not enter into Power Transfer phase with DSR/ack,Verify the setup and re run", -1);
                    QITest_ControlError.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(QITest_ControlError, true);
                }
                #endregion

            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and not rethrown, so the caller's final
                // rollup still runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Describes the two messages the wait looks for, Signal Strength first and msgIllegal_6B
        /// second, each with operator text for received and not-yet-received. The StatusMessage is
        /// built with the count 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement;

            statusMessageElement = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.Decoded_0_20_128, null);
            statusMessageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listStatusMessageElements.Add(statusMessageElement);

            statusMessageElement = new StatusMessageElement(MsgType.msgIllegal_6B, false, 2, MsgDecodedEnum.Decoded_0_20_128, null);
            statusMessageElement.strReceivedExpData = "Tester sent DSR/ack data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send DSR/ack data packet, please adjust the coil!";
            listStatusMessageElements.Add(statusMessageElement);

            return new StatusMessage(listStatusMessageElements,2);

        }
    }
}

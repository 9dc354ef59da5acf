/*
 * Runs one MPP restricted-coil capture and grades the recorded Qi traffic. ExecuteTestcase drives
 * the tester through the shared QI_TesterCommCfg: it switches to the restricted coil, waits for
 * messages and stores the capture in qIvalidationhelpers. ValidateTest then passes the first
 * stored capture to ValidateSubtest. ValidateSubtest finds two identification/configuration
 * sequences and the power transfer phase in it. It fills up to seven QITestResult entries and adds
 * each to the case result with AddTest. ExecuteTestcase must run before ValidateTest, because
 * validation reads only what that run stored.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    public class TD_1_10_4_8_MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY : iTestCase
    {
        /// <summary>
        /// Set from QI_TesterCommCfg.GetTesterCommCfgObject() in the constructor, so every tester
        /// call in this class goes through that shared object.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Each ExecuteTestcase call appends one capture, but ValidateTest reads only element 0.
        /// Two runs on the same instance would therefore validate only the first capture.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        public TD_1_10_4_8_MPP_PTX_CPX_POW_RESTRICTED_MODE_ONLY()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service bracket the capture for every call, even when the case is
        /// not selected. The result is carried in qIvalidationhelpers, and the returned flag is
        /// left false.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is captured and the helper list stays empty.
            // ValidateTest then reports NA.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType actutual_Coilused = CoilType.RESTRICTEDCOIL;
                // The first argument (8) and the phase value select the MPP scenario inside the
                // tester helper. The coil passed here is the one that is later switched on and
                // recorded with the capture.
                ObjComm.startTestCase_MPP(8, actutual_Coilused, MPP_TestCase_Phase.XCE_Pkt_Validation, true, true);
                // The coil is switched off before the restricted coil is switched on, so only one
                // coil is active during the capture.
                ObjComm.Pol_UserInteractions(TestAction.Activate_OFF, CoilType.WPC_BASE_85mm, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Activate_ON, actutual_Coilused, true, true);
                // Waits for the tester's message stream, starting from the current
                // iFWmsupdateCount. An empty StatusMessage is passed as the status to wait
                // against.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is taken only after the wait, so Getupdatedmsgs returns the messages
                // gathered while the restricted coil was active. It is tagged as SubTest_1.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_1, actutual_Coilused));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }
        /// <summary>
        /// Turns the stored capture into graded results. With no capture, the case is marked NA
        /// with a retry hint. Otherwise the case result is updated again with the value it holds
        /// after ValidateSubtest has added its entries.
        /// </summary>
        public bool ValidateTest()
        {
            bool status = false;

            // An empty list means ExecuteTestcase either did not run or ran with the case
            // unselected.
            if (qIvalidationhelpers.Count > 0)
            {
                // Checking for Subtest_1 which is not skipped by evaluating through the list of qivalidationhelpers
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

                //Update test status for the testObj
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }


            return status;
        }

        /// <summary>
        /// Each result object is graded only when the phases before it in the chain were found. For
        /// example, the load, frequency and FSK checks run only after a power transfer phase with a
        /// load-ramp end and an ideal-XCE assertion. Any exception is logged, and any results not
        /// yet added are lost.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;
            //Creating QITestResult objects based on number of tests supported for the testcase
            QITestResult result = new QITestResult("TD_1_10_4_8 : Verify ID and XID packets at 128kHz sequence", 1);
            QITestResult result2 = new QITestResult("TD_1_10_4_8 : Verify ID and XID packets at 360kHz sequence", 2);
            QITestResult result3 = new QITestResult("TD_1_10_4_8 : Verify PTX remove power signal and reping at 360KHz", 2);
            QITestResult result4 = new QITestResult("TD_1_10_4_8 : Verify power transfer phase stability", 3);
            QITestResult result5 = new QITestResult("TD_1_10_4_8 : Verify target load", 7);
            QITestResult result6 = new QITestResult("TD_1_10_4_8 : Verify Fop range ", 5);
            QITestResult result7 = new QITestResult("TD_1_10_4_8 : Verify MPP FSK Pattern after CE packet", 6);
            // Lookups such as First() and Last() on an empty message list throw. They end
            // validation here, and the catch below only writes a debug log.
            try
            {
                // With no phases at all, only the first result is added, as NA.
                if (QiPktData.QIPhaseControl.Count > 0)
                {
                    int sec128Index = 0;

                    var PT_Phase_1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Control_Error, 0);
                    // When no power transfer phase is found, the last phase's index is used. The
                    // identification searches below then cover the whole capture instead of
                    // stopping at power transfer.
                    int ptPhase_index = PT_Phase_1 != null ? PT_Phase_1.index : QiPktData.QIPhaseControl.Last().index;

                    // Picks the latest identification/configuration phase that contains an MPP_XID
                    // packet and is at or before the power transfer phase. This is the sequence
                    // just before power transfer.
                    var sec_360_nearestPT = QiPktData.QIPhaseControl.FindLast(x => x.index <= ptPhase_index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MPP_XID) != null);
                    sec128Index = sec_360_nearestPT != null ? sec_360_nearestPT.index : QiPktData.QIPhaseControl.Last().index;


                    // Picks the next earlier identification phase with an XID, strictly before the
                    // one above. For example, XID phases at indexes 3 and 9 with power transfer at
                    // 12 give 9 here, then 3.
                    var sec360_phase_idconfig = QiPktData.QIPhaseControl.FindLast(x => x.index < sec128Index && x.PhaseType == Phase_Type.Identification_And_Configuration_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MPP_XID) != null);
                    // When only one XID phase exists, it is moved into the earlier slot and the
                    // later slot is cleared. Results 1 and 3 are graded from it, and result 2
                    // becomes NA.
                    if (sec360_phase_idconfig == null)
                    {
                        sec360_phase_idconfig = sec_360_nearestPT;
                        sec_360_nearestPT = null;
                    }


                    // The earlier sequence feeds result 1 (ID and XID packets) and result 3 (power
                    // removal and re-ping).
                    if (sec360_phase_idconfig != null)
                    {
                        //ID Packet
                        var idPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sec360_phase_idconfig.qIMsgs, MsgType.MPP_IDENTIFICATION, MsgDecodedEnum.DeviceType);
                        if (idPkt != null)
                        {
                            // A failed ID check can still be overwritten by the XID verification
                            // that follows, since both write to the same result object.
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(result, idPkt, 2, 0, -1, 1);
                            var xidpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sec360_phase_idconfig.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.RespondsToPUREPKT, 1);
                            if (xidpkt != null)
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(result, xidpkt, 254, 1);
                            else
                            {
                                result.UpdateTestResult(TestResult.NA);
                                result.UpdateTestDesc("Tester did not send XID packet, verify setup and rerun.", -1);
                            }
                        }
                        else
                        {
                            result.UpdateTestResult(TestResult.NA);
                            result.UpdateTestDesc("Tester did not send identification packet, verify setup and rerun.", -1);
                        }
                        // Maps result 1 to the whole phase, from its first packet's start time to
                        // its last packet's stop time. The phase was found by its XID packet, so
                        // its message list is not empty.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result, sec360_phase_idconfig.qIMsgs.First().GlobalPktIndex, sec360_phase_idconfig.qIMsgs.First().dStartTime, sec360_phase_idconfig.qIMsgs.Last().dStopTime);
                        testobj.AddTest(result, true);


                        //Power removal phase
                        var sec360PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_Removal, sec360_phase_idconfig.index, 0, MsgType.Mpp_ReP1, 0);
                        // Result 3 passes only if a Power_Removal phase with Mpp_ReP1 is found and
                        // then an End_Power_Transfer phase with MPP_Reping after it. Each lookup
                        // is given the previous phase's index.
                        if (sec360PTPhase != null)
                        {
                            var sec360_bstphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.End_Power_Transfer, sec360PTPhase.index, 0, MsgType.MPP_Reping, 0);
                            if (sec360_bstphase != null)
                            {
                                result3.UpdateTestResult(TestResult.PASS);
                                result3.UpdateTestDesc("PTx removed Power signal and reping at 360KHz", -1);
                                // The evidence span runs from the start of the removal phase to
                                // the stop of the first packet of the re-ping phase.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result3, sec360PTPhase.qIMsgs.First().GlobalPktIndex, sec360PTPhase.qIMsgs.First().dStartTime, sec360_bstphase.qIMsgs.First().dStopTime);
                            }
                            else
                            {
                                result3.UpdateTestDesc("PTx is failed to reping in 360KHz, verify setup and rerun", -1);
                                result3.UpdateTestResult(TestResult.NA);
                            }
                        }
                        else
                        {
                            result3.UpdateTestDesc("PTx is failed to remove Power signal, verify setup and rerun", -1);
                            result3.UpdateTestResult(TestResult.NA);
                        }
                        testobj.AddTest(result3, true);
                    }
                    else
                    {
                        result.UpdateTestResult(TestResult.NA);
                        result.UpdateTestDesc("BSUT did not enter identification and configuration phase, verify setup and rerun.", -1);
                        testobj.AddTest(result, true);
                    }

                    // The later sequence, just before power transfer, feeds result 2. Its ID, XID
                    // and power-control-hold-off packets are checked in that order, and a missing
                    // packet stops the chain with NA.
                    if (sec_360_nearestPT != null)
                    {
                        //360k packets
                        var sixPKt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sec_360_nearestPT.qIMsgs, MsgType.MPP_IDENTIFICATION, MsgDecodedEnum.DeviceType);
                        if (sixPKt != null)
                        {
                            ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(result2, sixPKt, 2, 0, -1, 1);
                            var xidpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sec_360_nearestPT.qIMsgs, MsgType.MPP_XID, MsgDecodedEnum.RespondsToPUREPKT, 1);
                            if (xidpkt != null)
                            {
                                ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(result2, xidpkt, 254, 1);
                                // Looks for the Power_Control_Hold_off packet inside the sequence,
                                // using the same phase object as the other lookups.
                                var pchpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(sec_360_nearestPT, MsgType.Power_Control_Hold_off, 1);
                                if (pchpkt != null)
                                {
                                    var pchval = pchpkt.iMsgElements.GetMsgElement(MsgDecodedEnum.PCH_PTM_END_OFFSET);
                                    if (pchval != null)
                                    {
                                        // Only a decoded PCH_PTM_END_OFFSET of exactly 15 passes;
                                        // for example, 14 gives NA. The description reports the
                                        // value in ms either way. When the element is missing,
                                        // result 2 keeps whatever the ID and XID checks wrote.
                                        if (pchval.DecodedVal == 15)
                                            result2.UpdateTestResult(TestResult.PASS);
                                        else
                                            result2.UpdateTestResult(TestResult.NA);
                                        result2.UpdateTestDesc(string.Format(" PRX PCH off value {0}ms.", pchval.DecodedVal), -1);
                                    }

                                    // Repeats the identification lookup used above, with the same
                                    // message type and element. Only its absence changes result 2.
                                    var configpkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(sec_360_nearestPT.qIMsgs, MsgType.MPP_IDENTIFICATION, MsgDecodedEnum.DeviceType);
                                    if (configpkt == null)
                                    {
                                        result2.UpdateTestResult(TestResult.NA);
                                        result2.UpdateTestDesc("Configuration packet was not found, verify setup and rerun.", -1);
                                    }
                                }
                                else
                                {
                                    result2.UpdateTestResult(TestResult.NA);
                                    result2.UpdateTestDesc("PCH packet was not sent in Identification phase, verify setup and rerun.", -1);
                                }
                            }
                            else
                            {
                                result2.UpdateTestResult(TestResult.NA);
                                result2.UpdateTestDesc("XID packet was not found in 360kHz sequence, verify setup and rerun.", -1);
                            }
                        }
                        else
                        {
                            result2.UpdateTestResult(TestResult.NA);
                            result2.UpdateTestDesc("Identification packet was not found in 360kHz sequence, verify setup and rerun.", -1);
                        }
                        // Maps result 2 to the first and last packets of the later sequence,
                        // whichever branch was taken above.
                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result2, sec_360_nearestPT.qIMsgs.First().GlobalPktIndex, sec_360_nearestPT.qIMsgs.First().dStartTime, sec_360_nearestPT.qIMsgs.Last().dStopTime);
                        testobj.AddTest(result2, true);
                    }
                    else
                    {
                        result2.UpdateTestResult(TestResult.NA);
                        result2.UpdateTestDesc("Identification phase in 360kHz sequence was not found, verify setup and rerun.", -1);
                        testobj.AddTest(result2, true);
                    }


                    // Results 4 to 7 depend on the power transfer phase found by its Control_Error
                    // packet. Without that phase, only result 4 is added, as NA.
                    if (PT_Phase_1 != null)
                    {
                        // Finds the last load-ramp-end firmware assertion whose message index
                        // falls strictly inside the power transfer phase, between its first and
                        // last packets.
                        var loadRampEnd = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > PT_Phase_1.qIMsgs.First().iMsgInd && x.msgType == MsgType.MPP_PTX_LOAD_RAMP_END && x.iMsgInd < PT_Phase_1.qIMsgs.Last().iMsgInd);
                        if (loadRampEnd != null)
                        {
                            // Power transfer counts as stable at the first ideal-XCE assertion
                            // after the load-ramp end. Its time is given in the result 4
                            // description.
                            var ce_ideal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > loadRampEnd.iMsgInd && x.msgType == MsgType.MPP_FWASSERTION_XCEPKT_SENT_IDEAL);
                            if (ce_ideal != null)
                            {
                                result4.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result4, ce_ideal, "Power transfer stabilized at " + StaticHelpers.FormatTime(ce_ideal.dStartTime, Units.MilliSeconds) + ".");
                                testobj.AddTest(result4, true);

                                // The CE packet that precedes the ideal assertion is the reference
                                // point for the load measurement.
                                var cepkt = ObjComm.obj_MPPhelper.Get_CEpkt_before_xcevIdealAssertion(PT_Phase_1.qIMsgs, ce_ideal);

                                if (cepkt != null)
                                {
                                    double avgVout = 0, measurementTimeStart = 0;
                                    double avgIout;
                                    double rectifiedVoltagetolerance;
                                    double rmsRxCoilCurrent;
                                    // Reads the averaged rectified values measured around the CE
                                    // packet's start time. Only the tolerance, measurement start
                                    // and rmsRxCoilCurrent outputs are used below.
                                    ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(cepkt.dStartTime, out avgIout, out avgVout, out rectifiedVoltagetolerance, out measurementTimeStart, out rmsRxCoilCurrent);
                                    double min_power, max_power;


                                    // Gets a min/max pair from the helper for the arguments 5 and
                                    // 5. Only min_power is used: result 5 passes when the
                                    // tolerance value is strictly above it, and otherwise becomes
                                    // NA, not FAIL.
                                    ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out min_power, out max_power);

                                    result5.UpdateTestResult((rectifiedVoltagetolerance> min_power) ? TestResult.PASS : TestResult.NA);
                                    // Maps result 5 to the CE packet, with its span starting at
                                    // measurementTimeStart. The text states whether the target
                                    // load was reached and when.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result5, cepkt.GlobalPktIndex, measurementTimeStart, measurementTimeStart + rmsRxCoilCurrent, (result5.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(measurementTimeStart, Units.MilliSeconds));
                                }
                                else
                                {
                                    result5.UpdateTestDesc("CE packet was not found before Power stabilises", -1);
                                    result5.UpdateTestResult(TestResult.NA);
                                }
                                
                                testobj.AddTest(result5, true);

                                // The operating frequency is the first frequency assertion after
                                // the ideal-XCE assertion. Without it, results 6 and 7 are not
                                // graded, and only result 6 is added, as NA.
                                var fop = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > ce_ideal.iMsgInd && x.msgType == MsgType.MPP_FWASSERTION_OPERATING_FREQ);
                                if (fop != null)
                                {
                                    var freq = Math.Round(fop.F_operatingFreq_kHz, 2);
                                    // The inclusive window is 360 kHz ± 0.54 kHz, which is ±0.15%.
                                    // The unrounded value is compared: 360.544 is shown as 360.54
                                    // yet fails, while 359.46 passes.
                                    if (fop.F_operatingFreq_kHz >= 359.46 && fop.F_operatingFreq_kHz <= 360.54)
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result6, fop, $"Measured operating frequency is {freq}kHz, expected Range (359.46KHz to 360.54KHz).");
                                        result6.UpdateTestResult(TestResult.PASS);
                                    }
                                    else
                                    {
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result6, fop, $"Measured operating frequency  {freq}kHz,  is not in expected Range (359.46KHz to 360.54KHz).");
                                        result6.UpdateTestResult(TestResult.FAIL);
                                    }
                                    testobj.AddTest(result6, true);

                                    // Result 7 passes only if no MPP_PTx_CE_MPP_FSKPkt appears
                                    // anywhere in the power transfer phase. The first such packet
                                    // found is mapped as the FAIL evidence.
                                    var mppfsk_afterxce = PT_Phase_1.qIMsgs.Find(x => x.msgType == MsgType.MPP_PTx_CE_MPP_FSKPkt);
                                    if (mppfsk_afterxce == null)
                                    {
                                        result7.UpdateTestResult(TestResult.PASS);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result7, PT_Phase_1.qIMsgs.First());
                                        result7.UpdateTestDesc("MPP FSK pattern not observed after CE packets.", -1);
                                    }
                                    else
                                    {
                                        result7.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result7, mppfsk_afterxce);
                                        result7.UpdateTestDesc("MPP FSK pattern observed after CE packets", -1);
                                    }
                                    testobj.AddTest(result7, true);
                                }
                                else
                                {
                                    result6.UpdateTestResult(TestResult.NA);
                                    result6.UpdateTestDesc("FOP packet was not found, verify and rerun", -1);
                                    testobj.AddTest(result6, true);
                                }
                            }
                            else
                            {
                                result4.UpdateTestResult(TestResult.NA);
                                result4.UpdateTestDesc("Power transfer did not stabilize, Verify setup and rerun", -1);
                                testobj.AddTest(result4, true);
                            }
                        }
                        else
                        {
                            result4.UpdateTestResult(TestResult.NA);
                            result4.UpdateTestDesc("Target load was not reached, verify setup and rerun.", -1);
                            testobj.AddTest(result4, true);
                        }
                    }
                    else
                    {
                        result4.UpdateTestResult(TestResult.NA);
                        result4.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun.", -1);
                        testobj.AddTest(result4, true);
                    }
                }
                else
                {
                    result.UpdateTestResult(TestResult.NA);
                    result.UpdateTestDesc("Expected packets were not found, verify setup and rerun", -1);
                    testobj.AddTest(result, true);
                }
            }
            catch (Exception ex)
            {
                // Logs the test id with the exception. No result is added for the step that threw.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + "ValidateSubtest()" + ex);
            }

            // The returned flag is never changed; outcomes are recorded only through
            // testobj.AddTest.
            return status;
        }
    }

}

/*
 * Checks a recorded wireless power test capture for how the transmitter (PTx) reacts to a power
 * adjustment inserted during 360 kHz power transfer. ValidateSubTest first finds the 360 kHz power
 * phase, the negotiation phase before it, a capabilities packet and the end of the load ramp. It
 * then checks the rectified voltage once control settles. After that it either walks the PLAP
 * packets and their NAK/ACK responses to judge throttling and the new safe power level, or, if the
 * PTx ended power transfer, times that shutdown through verify_PTx_Disconnects. Each outcome is a
 * QITestResult passed to _testobj, so the four internal properties must be set before
 * ValidateSubTest is called.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    /// <summary>
    /// Keeps no analysis state between calls: apart from the fixed vrectString label, everything it
    /// reads comes from the properties set by the caller, and ValidateSubTest uses them directly,
    /// so a null property ends up in the logging catch block.
    /// </summary>
    class MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper
    {
        /// <summary>
        /// Supplies obj_MPPhelper, which does the phase lookups, response matching, rectified-value
        /// sampling and result-to-packet mapping used throughout.
        /// </summary>
        internal QI_TesterCommCfg ObjComm { get; set; }
        /// <summary>
        /// The decoded capture: phase list, QI messages and assertion messages (FWassersionMsgs)
        /// that mark tester actions such as load changes.
        /// </summary>
        internal QIvalidationhelper QIPktData { get; set; }
        /// <summary>
        /// Gives the test ID used in result names and log lines, and receives the measurement
        /// entries added during throttling checks.
        /// </summary>
        internal QiDataResultsModel.TestCaseDetails _testCase { get; set; }
        /// <summary>
        /// Collects each finished result through AddTest; results never passed to it do not appear
        /// in the report.
        /// </summary>
        internal  QITestResult _testobj { get; set; }
        /// <summary>
        /// Label placed in every description that mentions the measured rectified voltage.
        /// </summary>
        private string vrectString = "VRECT";
        /// <summary>
        /// Chooses the pass rule in ValidateVrect: false means any positive level passes, true
        /// means the level must fall within the limits fetched there.
        /// </summary>
        internal bool is5W_testcase { get; set; } = false;

        /// <summary>
        /// Works through a chain of guarded lookups, and the first missing item records a
        /// NOT_EXECUTED result with its reason. The method returns false on every path, so callers
        /// see the outcome only through the results added to _testobj.
        /// </summary>
        public bool ValidateSubTest( )
        {
            try
            {

                // All six results are created up front, but only those reached by the path taken
                // through the capture are added to _testobj.
                QITestResult MPP_443 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with PTx", 1);

                QITestResult MPP_445_Vrect = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Load Ramp upto max power Capability of the PTx", 6);

                QITestResult MPP_445_PT = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PLAP response", 2);

                QITestResult MPP_446_NAK_disconnect = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx Disconnects power delivery", 3);
                QITestResult MPP_445_VSafe = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify VSafe after NAK response", 4);
                QITestResult MPP_446_power_Throttling = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx power throttling after NAK response", 5);

                //----------------------------------------------//
                QIPhaseControl iPhase_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.RxPower360, 0, 0, MsgType.Extended_Control_Error, 0);
                // Everything after this point is anchored to this 360 kHz power phase: its index
                // bounds the phase searches and its first message's start time bounds the load
                // ramp search.
                if (iPhase_PT_360 != null)
                {
                    // The negotiation phase must come before the power phase, so the search runs
                    // backwards from its index.
                    QIPhaseControl iPhase_Negotiation_360 = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type.TxNegotiatePower360, iPhase_PT_360.index);

                    if (iPhase_Negotiation_360 != null)
                    {
                        // Only the first capabilities packet in the negotiation phase is used.
                        QIMsg ecap = iPhase_Negotiation_360.qIMsgs.Find(x => x.msgType == MsgType.Extended_Power_Receiver_Capabilities);

                        if (ecap != null)
                        {
                            // Read from the capabilities packet, but nothing below uses this
                            // value.
                            double Precv_max = ecap.iMsgElements.GetMsgElement(MsgDecodedEnum.ECAP_Power_Available_UPTO).DecodedVal;// Load ECAP Power
                            // The load ramp counts as finished at the first LOAD_CHANGE assertion
                            // that starts after the power phase's first message.
                            AssersionMsg msgLoad_rampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.LOAD_CHANGE && x.dStartTime > iPhase_PT_360.qIMsgs.First().dStartTime);
                            if (msgLoad_rampEnd != null)
                            {
                                // The first XCE_VALUES assertion after the ramp marks the point
                                // where control has settled.
                                AssersionMsg XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.XCE_VALUES);
                                if (XCE_Ideal == null)
                                {
                                    MPP_445_Vrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    MPP_445_Vrect.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun", -1);
                                    _testobj.AddTest(MPP_445_Vrect, true);

                                    return false;
                                }

                                // Takes the last control error packet before settling; e.g.
                                // packets at 1.0, 1.2 and 1.4 s with settling at 1.3 s select the
                                // 1.2 s packet.
                                QIMsg xce = iPhase_PT_360.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Control_Error && x.dStartTime < XCE_Ideal.dStartTime).Last();

                                // The voltage result is added whether it passed or not.
                                ValidateVrect(MPP_445_Vrect, xce, is5W_testcase);
                                _testobj.AddTest(MPP_445_Vrect, true);

                                // Start values of -1 that the sampler's out parameters overwrite.
                                double MinXC3 = -1;
                                double MinXC4 = -1;
                                double MinXC5 = -1;
                                double MaxXC3 = -1;
                                double MaxXC4 = -1;
                                double MaxXC5 = -1;

                                //----------------------------------------//
                                List<QIMsg> qIMsg_PLA = iPhase_PT_360.qIMsgs.FindAll(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.OID_PLAP);
                                if (qIMsg_PLA.Count > 0)
                                {

                                    // A following confirmation phase containing End_Power_Transfer
                                    // means the PTx ended power, so the disconnect timing check
                                    // replaces the throttling analysis.
                                    QIPhaseControl nextPhase_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.RxPowerConfirmation360, iPhase_PT_360.index, 0, MsgType.End_Power_Transfer, 0);
                                    if (nextPhase_360 == null)
                                    {
                                        // nakfound is set by the first NAK, and VrectDrop marks an
                                        // ACK seen after that NAK.
                                        bool nakfound = false, VrectDrop = false;
                                        // Holds the largest drop seen; it starts at -1, so any
                                        // drop greater than -1 V replaces it.
                                        double max_Vrect_drop = -1;
                                        // nakPLA_Power_Throttle keeps the first PLAP that drew a
                                        // NAK, and newPowerDrop keeps the PLAP with the largest
                                        // drop.
                                        QIMsg newPowerDrop = null, nakPLA_Power_Throttle = null;
                                        QIMsg Power_Cap_During_During_PTx = null;
                                        QIMsg newSafePower = null;

                                        // A NAK counts only if it comes strictly before the
                                        // phase's final message.
                                        int last_index = iPhase_PT_360.qIMsgs.LastOrDefault().iMsgInd;
                                        for (int i = 0; i < qIMsg_PLA.Count; i++)
                                        {
                                            // VRECT is measured during PTx throttling + 24 msec to prvent issue with transition in Vrect
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(qIMsg_PLA[i].dStopTime, 0.024, 0.003, out MinXC3, out MinXC4, out MinXC5);

                                            // Pairs this PLAP with its response using the PLA_Mode
                                            // field; when none is found, the packet is skipped
                                            // without taking the later voltage sample.
                                            QIMsg respacket1 = ObjComm.obj_MPPhelper.GetQImessageResponse(iPhase_PT_360.qIMsgs, qIMsg_PLA[i], MsgDecodedEnum.PLA_Mode);

                                            if (respacket1 != null)
                                            {
                                                // VRECT is measured during PTx throttling + 47 msec to prvent issue with transition in Vrect
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(qIMsg_PLA[i].dStopTime, 0.047, 0.003, out MaxXC3, out MaxXC4, out MaxXC5);

                                                //----------------------------------//
                                                //NAK
                                                if (respacket1.msgType == MsgType.NAK && respacket1.iMsgInd < last_index)
                                                {
                                                    nakfound = true;//check for first occurrence for NAK after RFO
                                                    // Only the first NAKed PLAP is kept, because it is
                                                    // the lower bound for the later safe-power search.
                                                    if (nakPLA_Power_Throttle == null)
                                                        nakPLA_Power_Throttle = qIMsg_PLA[i];

                                                    // Once throttling has failed, later NAKs no longer
                                                    // update the largest-drop tracking.
                                                    if (MPP_446_power_Throttling.TestResult != TestResult.FAIL)
                                                    {
                                                        // Earlier sample (+24 ms) minus later sample (+47
                                                        // ms), so a positive value means the voltage fell:
                                                        // 12.4 V then 11.9 V gives 0.5 V, while 12.4 V then
                                                        // 11.2 V gives 1.2 V.
                                                        double Vrect_Drop = MinXC3 - MaxXC3;

                                                        // Remembers the PLAP and response with the largest
                                                        // drop so the summary below can map its result to
                                                        // them.
                                                        if (Vrect_Drop > max_Vrect_drop)
                                                        {
                                                            newPowerDrop = qIMsg_PLA[i];
                                                            max_Vrect_drop = Vrect_Drop;
                                                            Power_Cap_During_During_PTx= respacket1;

                                                        }
                                                        // A drop of 1 V or more fails at once; the FAIL
                                                        // result is added here, which stops the summary
                                                        // below from reporting it again.
                                                        if (MinXC3 - MaxXC3 >= 1)
                                                        {

                                                            MPP_446_power_Throttling.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_446_power_Throttling, respacket1.GlobalPktIndex, (qIMsg_PLA[i].dStopTime + 0.024),
                                                                (qIMsg_PLA[i].dStopTime + 0.047), ("Measured " + vrectString + " drop is " + Math.Abs(MinXC3 - MaxXC3).ToString("##.###") + "V, Limit : " + vrectString + " drop < 1V"));
                                                            _testobj.AddTest(MPP_446_power_Throttling, true);

                                                            // Records the drop value with the +24 ms time as its
                                                            // timestamp.
                                                            _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Xc32v1u32_stable, (qIMsg_PLA[i].dStopTime + 0.024).ToString(), Vrect_Drop, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                                                        }
                                                    }

                                                }
                                                //ACK
                                                else if (respacket1.msgType == MsgType.ACK & nakfound)
                                                {

                                                    VrectDrop = true;
                                                    // The new safe power level must be announced by a
                                                    // capabilities packet sent between the first NAKed
                                                    // PLAP and this ACK.
                                                    newSafePower = iPhase_PT_360.qIMsgs.FindLast(x => x.iMsgInd > nakPLA_Power_Throttle.iMsgInd && x.msgType == MsgType.Extended_Power_Receiver_Capabilities && x.iMsgInd < respacket1.iMsgInd);
                                                    if (newSafePower != null)
                                                    {
                                                        // Looks for the last XC_VECV2U16 packet after that
                                                        // capabilities packet, with no upper bound within
                                                        // the phase.
                                                        QIMsg xcV_eventaul = iPhase_PT_360.qIMsgs.FindLast(x => x.iMsgInd > newSafePower.iMsgInd && x.msgType == MsgType.XC_VECV2U16);
                                                        if (xcV_eventaul != null)
                                                        {
                                                            // PASS, with the mapped span running from the
                                                            // capabilities packet to the XC_VECV2U16 packet.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_445_VSafe, newSafePower.GlobalPktIndex, newSafePower.dStartTime, xcV_eventaul.dStartTime, "New safe power level reached at " + StaticHelpers.FormatTime(xcV_eventaul.dStartTime, Units.SECONDS));
                                                            MPP_445_VSafe.UpdateTestResult(TestResult.PASS);
                                                        }
                                                        else
                                                        {
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_445_VSafe, newSafePower.GlobalPktIndex,
                                                                respacket1.dStartTime,
                                                                newSafePower.dStopTime,
                                                              "New safe power level not reached");
                                                            MPP_445_VSafe.UpdateTestResult(TestResult.FAIL);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // An ACK with no capabilities packet since the NAK
                                                        // means the PTx accepted power again before reaching
                                                        // a safe level.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_445_VSafe, respacket1,
                                                            "ACK response is observed after RFO introduction and before reaching New safe power level");
                                                        MPP_445_VSafe.UpdateTestResult(TestResult.FAIL);
                                                    }
                                                    _testobj.AddTest(MPP_445_VSafe, true);
                                                    // The first ACK after a NAK ends the scan, so later
                                                    // PLAP packets are not examined.
                                                    break;

                                                }

                                            } // end of respacket1 != null
                                        }//end of loop PLAP.Count;
                                        // Summary after the scan: with a NAK, judge the safe level
                                        // and throttling; without one, the PTx did not react.
                                        if (nakfound) //check if NAK was found
                                        {
                                            // The scan ended without any ACK after the NAK, so no
                                            // safe level was confirmed.
                                            if (!VrectDrop) //check for the new Safe vrect level
                                            {
                                                MPP_445_VSafe.UpdateTestDesc("New safe power was not reached after NAK response", -1);
                                                MPP_445_VSafe.UpdateTestResult(TestResult.FAIL);
                                                _testobj.AddTest(MPP_445_VSafe, true);
                                            }
                                            //update power throttling result when no Vrect drop failure was observed
                                            if (MPP_446_power_Throttling.TestResult != TestResult.FAIL)
                                            {
                                                MPP_446_power_Throttling.UpdateTestResult(TestResult.PASS);
                                                // Because the drop starts at -1, this else branch
                                                // runs only when every NAK-time drop was -1 V or
                                                // less, meaning the voltage rose by at least 1 V
                                                // each time.
                                                if (max_Vrect_drop > -1)
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MPP_446_power_Throttling, Power_Cap_During_During_PTx.GlobalPktIndex,
                                                        (newPowerDrop.dStopTime + 0.024),
                                                        (newPowerDrop.dStopTime + 0.047),
                                                        String.Format("During PTx power throttling, maximum TPR {0} drop is {1} V, Limit < 1V", vrectString, max_Vrect_drop));

                                                else
                                                {
                                                    MPP_446_power_Throttling.UpdateTestDesc("No PTx power throttling, maximum TPR " + vrectString + " drop always < 1V", -1);
                                                    MPP_446_power_Throttling.UpdateTestResult(TestResult.NOT_EXECUTED);
                                                }
                                                _testobj.AddTest(MPP_446_power_Throttling, true);
                                            }
                                        }
                                        else
                                        {
                                            // No counted NAK to any PLAP after the ramp is
                                            // reported as the PTx not detecting the change.
                                            MPP_445_PT.UpdateTestResult(TestResult.FAIL);
                                            MPP_445_PT.UpdateTestDesc("PTx failed to detect RFO(NAK not observed after RFO insertion)", -1);
                                            _testobj.AddTest(MPP_445_PT, true);
                                        }

                                    }
                                    else
                                    {
                                        // Times the shutdown inside the later phase; only the
                                        // disconnect result is added on this path.
                                        verify_PTx_Disconnects(QIPktData, MPP_446_NAK_disconnect, nextPhase_360);
                                        _testobj.AddTest(MPP_446_NAK_disconnect, true);
                                    }
                                }
                                else
                                {
                                    // No PLAP packets after the ramp means there was nothing to
                                    // respond to.
                                    MPP_445_PT.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    MPP_445_PT.UpdateTestDesc("PTx detached before sending PLA packets.", -1);
                                    _testobj.AddTest(MPP_445_PT, true);
                                }
                                //----------------------------------------//
                            }
                            else
                            {
                                // These NOT_EXECUTED branches report the first missing
                                // prerequisite in the chain, innermost to outermost: load ramp,
                                // capabilities packet, negotiation phase, power phase.
                                MPP_445_Vrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                                MPP_445_Vrect.UpdateTestDesc("Tester unable to ramp upto Target Load, verify setup and rerun", -1);
                                _testobj.AddTest(MPP_445_Vrect, true);
                            }
                        }
                        else
                        {
                            MPP_445_Vrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                            MPP_445_Vrect.UpdateTestDesc("Tester unable to send ECAP packet", -1);
                            _testobj.AddTest(MPP_445_Vrect, true);
                        }
                    }
                    else
                    {
                        MPP_445_Vrect.UpdateTestResult(TestResult.NOT_EXECUTED);
                        MPP_445_Vrect.UpdateTestDesc("PTx failed to enter 360kHz Negotiation phase", -1);
                        _testobj.AddTest(MPP_445_Vrect, true);
                    }
                }
                else
                {
                    MPP_443.UpdateTestResult(TestResult.NOT_EXECUTED);
                    MPP_443.UpdateTestDesc("PTx failed to enter 360kHz Power Transfer Phase, verify setup and rerun", -1);
                    _testobj.AddTest(MPP_443, true);
                }
                //----------------------------------------------//
            }
            catch (Exception ex)
            {
                // Results added before the exception stay in _testobj; the error is only logged
                // with the test ID.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodCall, _testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return false;
        }

        /// <summary>
        /// Validate VRECT
        /// </summary>
        /// <param name="iTest6"></param>
        /// <param name="xce"></param>
        private void ValidateVrect(QITestResult iTest6, QIMsg xce, bool is5W_testcase)
        {
            try
            {
                // MaxXC5 is not requested from this sampler.
                double MinXC3 = -1, MinXC4 = -1, MinXC5 = -1, MaxXC3 = -1, MaxXC4 = -1;
                // Samples the rectified values around the start time of the chosen control error
                // packet.
                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce.dStartTime, out MinXC3, out MinXC4, out MinXC5, out MaxXC3, out MaxXC4, "");
                // Rounded to three decimals before it is compared against the limits.
                MinXC3 = Math.Round(MinXC3, 3);
                double min_Rectvotage_limit, max_Rectvotage_limit = 0;
                // The limits for the argument 12 are fetched on every call but used only in the 5W
                // case.
                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out min_Rectvotage_limit, out max_Rectvotage_limit);
                bool pass = false;
                // Outside the 5W case, any positive reading passes; inside it, both bounds are
                // inclusive.
                if (!is5W_testcase && MinXC3 > 0)
                    pass = true;
                else if (is5W_testcase && (MinXC3 >= min_Rectvotage_limit && MinXC3 <= max_Rectvotage_limit))
                    pass = true;
                // The reported time is 8 ms before the control error packet's start.
                string desc = string.Format("Measured {0} is {1:##.###}V at {2}", vrectString, MinXC3, StaticHelpers.FormatTime(xce.dStartTime - 0.008, Units.MilliSeconds));
                // A reading that fails is reported as NOT_EXECUTED, not FAIL; MaxXC3 and MaxXC3 +
                // MaxXC4 are passed as the span arguments of the mapping.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(iTest6, pass ? TestResult.PASS : TestResult.NOT_EXECUTED, desc, xce, MaxXC3, MaxXC3 + MaxXC4);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodCall, _testCase.TestId + " --> ValidateVrect()" + ex);
            }

        }

        /// <summary>
        /// Measures how long the PTx takes to send End Power Transfer after a reference point: the
        /// first NAK to a PLAP after the startapis assertion, or that assertion itself when no such
        /// NAK exists.
        /// </summary>
        private void verify_PTx_Disconnects(QIvalidationhelper QIPktData, QITestResult itest3, QIPhaseControl qi_Phase_detach)
        {
            try
            {
                // The first startapis assertion marks when the adjustment was introduced; without
                // it the shutdown cannot be tied to the test action.
                AssersionMsg msgFODpopup = QIPktData.FWassersionMsgs.Find(x => x.testAction == TestAction.startapis);
                if (msgFODpopup != null)
                {
                    // Messages after the assertion, searched for PLAP packets answered with NAK.
                    List<QIMsg> QiMim_NT_360 = new List<QIMsg>();
                    List<QIMsg> qIMsgsOfexpectedpktsAfterFODPopup = new List<QIMsg>();

                    // START QIEL-10540 NAK observed
                    iMsg Resposnse = msgFODpopup;
                    // find all iMsgs after fod popup
                    QiMim_NT_360 = QIPktData.qIMsgs.FindAll(x => x.dStartTime > (msgFODpopup.dStartTime));

                    // With no later messages, the reference stays at the assertion.
                    if (QiMim_NT_360.Count > 0)
                    {
                        // Collects the NAK responses to PLAP packets, matched on PLA_Mode.
                        qIMsgsOfexpectedpktsAfterFODPopup = ObjComm.obj_MPPhelper.TakeAllExpectedresponseForExpectedPackets(QiMim_NT_360, (MsgType.OID_PLAP), new List<MsgType> { MsgType.NAK }, 0, 0, MsgDecodedEnum.PLA_Mode);

                        // The first match becomes the reference point.
                        if (qIMsgsOfexpectedpktsAfterFODPopup.Count > 0)
                            Resposnse = qIMsgsOfexpectedpktsAfterFODPopup.FirstOrDefault();
                    }
                    // END QIEL-10540 NAK observed

                    QIMsg EPTpacket = qi_Phase_detach.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer);
                    // Absolute gap between the two stop times in seconds; e.g. an EPT stop at 5.3
                    // s and a NAK stop at 2.1 s gives 3.2 s.
                    double timeT = Math.Abs(EPTpacket.dStopTime - Resposnse.dStopTime);

                    // Passes when the gap is above zero and at most 8 s, so 3.2 s passes while 0
                    // or 9 s fails.
                    itest3.UpdateTestResult(timeT > 0 && timeT <= 8 ? TestResult.PASS : TestResult.FAIL);

                    // The wording states which reference point was used for the timing.
                    string InternalDesc = qIMsgsOfexpectedpktsAfterFODPopup != null && qIMsgsOfexpectedpktsAfterFODPopup.Count > 0 ?
                        "PTx took " + StaticHelpers.FormatTime(timeT, Units.MilliSeconds) + " to Shutdown, after receving NAK response for PLA, Limit: 8Sec" : "PTx took " + StaticHelpers.FormatTime(timeT, Units.MilliSeconds) + " to Shutdown, after introducing the RFO, Limit: 8Sec";
                    // Maps the result to the EPT packet over the span from the reference to the
                    // EPT.
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest3, EPTpacket.GlobalPktIndex, Resposnse.dStopTime, EPTpacket.dStopTime, InternalDesc);
                }
                else
                {
                    // A shutdown with no startapis assertion cannot be timed against the
                    // adjustment.
                    itest3.UpdateTestResult(TestResult.NOT_EXECUTED);
                    itest3.UpdateTestDesc("Observed shutdown without RFO adjustment. Verify setup and rerun.", -1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MethodCall, _testCase.TestId + " --> ValidateVrect()" + ex);
            }
        }
    }
}

/*
 * Runs a connected-load power-control test on the MP1 coil and grades how the rectified voltage
 * responds after one Control Error message whose decoded Exponent equals -60. ExecuteTestcase
 * starts the service, prompts the operator, waits until AddStatusMsgs' condition shows
 * power-transfer traffic, and stores the captured messages as a QIvalidationhelper. ValidateTest
 * must run after that: it hands the first stored helper to ValidateSubTest. ValidateSubTest checks
 * the ping and identification/configuration phases, finds the -60 Control Error framed by
 * zero-valued Control Errors, and samples channel 2 at fixed offsets after it. Each check becomes
 * a numbered child result with limits, timing and measurements attached.
 */
using AppFrameWork;
using System.Collections.Generic;
using System.Linq;
using QiDataModelTPR;
using System;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// The base class TCExecutionAbstract supplies ObjComm, testCase, qIvalidationhelpers and
    /// FWAppObj. ExecuteTestcase fills the helper list that ValidateTest later reads.
    /// </summary>
    internal class MP_TX_SYSCTRL_POWXFER_LDSTP_TC2b_Power_Control : TCExecutionAbstract
    {
        /// <summary>
        /// Empty body, so nothing is prepared or checked before ExecuteTestcase runs.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }


        /// <summary>
        /// Returns true unconditionally, so pre-validation never blocks this test.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }


        /// <summary>
        /// Captured data reaches validation only through qIvalidationhelpers. The returned flag is
        /// false on every path.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool res = false;
           
            // Paired with Stop_Service below, which runs whether or not the test case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // When the test case is not selected, this run adds no helper, so ValidateTest takes
            // its else branch for an empty list.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coil = CoilType.TPR_MP1;
                // Starts capture for the MP1 coil in the Load_Step_Response_Test section under
                // spec V_1_3_3. The remaining arguments are passed through as given.
                ObjComm.StartTestCase_V_1_3(6, coil, SectionID.Load_Step_Response_Test, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);

                // The operator prompts run in order: placement uses CoilType.GND, then the brief
                // check uses the MP1 coil.
                ObjComm.Pol_UserInteractions(TestAction.PlaceEUT, CoilType.GND, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Briefcheck, coil, true, true);
                // The capture is read at the next line, so it reflects only what arrived before
                // this wait returned.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Tags the snapshot with ComplianceSubtestEnum.NONE and the MP1 coil. ValidateTest
                // reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // Only the first helper is validated, even if several are present.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits whatever TestResult ValidateSubTest left on the object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Admin_Stop)
            {
                // Reached when nothing was captured. An Admin_Stop result is deliberately left as
                // it is rather than overwritten with Tool_Error.
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return res;
        }


        /// <summary>
        /// Builds twelve child results numbered 1 to 12 and adds only those reached on the path
        /// taken, so testobj may hold anywhere from one to twelve of them.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool res = false;
            QITestResult tr1bsut = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with BSUT to a rectified voltage Vr=12V.", 1);
            QITestResult tr_SigStr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal strength packet", 2);
            QITestResult tr_id = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 3);
            QITestResult tr_hldoff = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold off Packet", 4);
            QITestResult tr_cfg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 5);
            QITestResult tr_Tstart = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tstart = 15ms", 6);
            QITestResult tr_V1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V1", 7);
            QITestResult tr_V2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V2", 8);
            QITestResult tr_V3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V3", 9);
            QITestResult tr_Vmin = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmin", 10);
            QITestResult tr_Vmax = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmax", 11);
            QITestResult tr_CE60 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE -60 packet", 12);
            // Each packet stays null if its phase or message type is not found.
            QIMsg sigpkt = null; QIMsg idpkt = null; QIMsg cfgpkt = null; QIMsg holdoff = null;

            // Finds the power-transfer phase that contains a Control Error with Exponent -60. A
            // null result sends control to the final else branch, which reports only tr1bsut.
            QIPhaseControl powtrnsphs = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl,
                Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.Exponent, false);
            if (powtrnsphs != null)
            {
                // The signal strength packet is taken from the ping phase that precedes the
                // power-transfer phase's index.
                QIPhaseControl prevPhs = ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, powtrnsphs.index);

                sigpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(prevPhs, MsgType.SigStrength, 1);

                // A failed BSUT check is reported as Tool_Error, not FAIL, because it concerns the
                // tester reaching 12 V rather than the device.
                if (ObjComm.objhelper.ValidateBSUT_PTC(tr1bsut, QipktData.QIPhaseControl, 12, 0, true, false))
                    tr1bsut.UpdateTestResult(TestResult.PASS);
                else tr1bsut.UpdateTestResult(TestResult.Tool_Error);
                testobj.AddTest(tr1bsut);

                // A missing signal strength packet is likewise reported as Tool_Error.
                if (sigpkt != null)
                {
                    tr_SigStr.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_SigStr, sigpkt.GlobalPktIndex, sigpkt.dStartTime, sigpkt.dStopTime);
                }
                else
                {
                    tr_SigStr.UpdateTestResult(TestResult.Tool_Error);
                    tr_SigStr.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }
                testobj.AddTest(tr_SigStr);


                // The identification/configuration phase is searched from the ping phase's index
                // onward.
                QIPhaseControl idconfigphase = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, prevPhs.index, 0);
                List<MsgType> lstMsg = new List<MsgType> { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration };
                // tr_Tstart carries the 15 ms start-time check and is always added. The
                // identification, hold-off and configuration results are added only when this call
                // returns true, and they are added in the order of their numbers 3, 4 and 5.
                if (ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(tr_Tstart, idconfigphase, lstMsg, 15, false, 0.25))
                {
                    idpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idconfigphase, MsgType.Identification, 1);
                    cfgpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(idconfigphase, MsgType.Configuration, 1);
                    holdoff = ObjComm.objhelper.GetExpectedPacketfromPhase(idconfigphase, MsgType.Power_Control_Hold_off, 1);
                    ObjComm.objhelper.VerifyIdentificationPacket(tr_id, idpkt, 0);
                    ObjComm.objhelper.VerifyConfigurationPacket(tr_cfg, cfgpkt, 1);
                    ObjComm.objhelper.VerifyPowerControlHoldOffPacket(tr_hldoff, holdoff, 50);
                    testobj.AddTest(tr_id);
                    testobj.AddTest(tr_hldoff);
                    testobj.AddTest(tr_cfg);
                }
                testobj.AddTest(tr_Tstart);

                #region "Get Control Error"
                // Linear scan for the first Control Error at -60 that qualifies. The first match
                // ends the loop with break.
                QIMsg ss = null; QIMsg minusSixtyCEPacket = null;
                for (int ind_ce = 0; ind_ce < powtrnsphs.qIMsgs.Count; ind_ce++)
                {
                    if (powtrnsphs.qIMsgs[ind_ce].msgType == MsgType.Control_Error)
                    {
                        QIMsgElement el = ObjComm.objhelper.GetQIdecodedElement(powtrnsphs.qIMsgs[ind_ce].iMsgElements, MsgDecodedEnum.Exponent);
                        // Messages whose Exponent element is missing or is not -60 are skipped.
                        if (el != null && el.ParamValue == -60)
                        {

                            // Finds the Control Error before this message, searching from this
                            // message's iMsgInd.
                            QIMsg prevMsgweres = ObjComm.objhelper.GetPrevQImessage(powtrnsphs.qIMsgs, false, MsgType.Control_Error, MsgCategory.Control, 0, powtrnsphs.qIMsgs[ind_ce].iMsgInd);
                            QIMsg prev8control = ObjComm.objhelper.GetImmediateQImsg(powtrnsphs.qIMsgs, powtrnsphs.qIMsgs[ind_ce], false, MsgDecodedEnum.Received_Power_Value);
                            // The candidate is rejected if GetImmediateQImsg returns a
                            // ReceivePower, LdStep or CommandPayload message for it. Any other
                            // message type, or null, lets the candidate proceed.
                            if (!(prev8control != null && (prev8control.msgType == MsgType.ReceivePower || prev8control.msgType == MsgType.LdStep || prev8control.msgType == MsgType.CommandPayload)))
                            {
                                // Bounds guard for the ind_ce + 1 access. A -60 Control Error that
                                // is the last message in the phase can never qualify.
                                if (ind_ce + 1 < powtrnsphs.qIMsgs.Count)
                                {
                                    // The search for the following Control Error starts at the
                                    // next message's iMsgInd.
                                    QIMsg nextMsgweres = ObjComm.objhelper.GetNextQImessage(powtrnsphs.qIMsgs, false, MsgType.Control_Error, MsgCategory.Control, 0, powtrnsphs.qIMsgs[ind_ce + 1].iMsgInd);

                                    if (prevMsgweres != null && nextMsgweres != null)
                                    {
                                        // Both neighbouring Control Errors must carry the expected
                                        // value 0. If either is missing or differs, the scan moves
                                        // on to the next candidate.
                                        if (ObjComm.objhelper.VerifyControlErrorExpectedValue(prevMsgweres, 0) && ObjComm.objhelper.VerifyControlErrorExpectedValue(nextMsgweres, 0))
                                        {
                                            ss = nextMsgweres;
                                            minusSixtyCEPacket = powtrnsphs.qIMsgs[ind_ce];
                                            break;
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
                #endregion


                if (minusSixtyCEPacket != null)
                {
                    tr_CE60.UpdateTestResult(TestResult.PASS);
                    tr_CE60.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at " + StaticHelpers.FormatTime(minusSixtyCEPacket.dStartTime, Units.MICRO));
                    testobj.AddTest(tr_CE60);
                    double MinV = 0;
                    double MaxV = 0;
                    // These initial values are overwritten by the out parameters of the min/max
                    // call below.
                    double TborderMax = minusSixtyCEPacket.dStopTime;
                    double TborderMin = minusSixtyCEPacket.dStopTime;
                    // Each voltage is a channel-2 average over a 0.002 s window at a fixed delay
                    // after the -60 packet ends. For example, if dStopTime is 1.500 s, V1, V2 and
                    // V3 are taken at 1.544, 1.574 and 1.604 s.
                    double v1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, minusSixtyCEPacket.dStopTime + 44 * 0.001, 0.002);
                    double v2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, minusSixtyCEPacket.dStopTime + 74 * 0.001, 0.002);
                    double v3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, minusSixtyCEPacket.dStopTime + 104 * 0.001, 0.002);
                    // Min and max are taken over 0.03 s from the same +44 ms point. The returned
                    // times are reported as Vmin at TborderMax and Vmax at TborderMin.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, minusSixtyCEPacket.dStopTime + 44 * 0.001, 0.03, out MinV, out MaxV, out TborderMax, out TborderMin);
                    // Rounds to two decimals with ties away from zero, so 9.125 becomes 9.13. All
                    // limit comparisons use these rounded values.
                    v1 = Math.Round(v1, 2, MidpointRounding.AwayFromZero);
                    v2 = Math.Round(v2, 2, MidpointRounding.AwayFromZero);
                    v3 = Math.Round(v3, 2, MidpointRounding.AwayFromZero);

                    // V3 must lie within ±2% of V2. For example, v2 = 9.00 gives a range of 8.82
                    // to 9.18.
                    double v3_low = Math.Round(v2 - v2 * 0.02, 2, MidpointRounding.AwayFromZero);
                    double v3_high = Math.Round(v2 + v2 * 0.02, 2, MidpointRounding.AwayFromZero);
                    MinV = Math.Round(MinV, 2, MidpointRounding.AwayFromZero);
                    MaxV = Math.Round(MaxV, 2, MidpointRounding.AwayFromZero);

                    // With v1 = 12.00 and v2 = 9.00, MinLimit = 9 - 3/4 = 8.25 and MaxLimit =
                    // 12.24. Vmin must then fall in [8.25, 9.00] and Vmax in [9.00, 12.24].
                    double MinLimit = Math.Round(v2 - (v1 - v2) / 4, 2, MidpointRounding.AwayFromZero);
                    double MaxLimit = Math.Round(v1 + v1 * 0.02, 2, MidpointRounding.AwayFromZero);

                    // V1 is held to 12 V ±2% (11.76 to 12.24) and V2 to a fixed 7 V to 11 V. The
                    // comparisons are strict, so values exactly on a limit pass.
                    if (v1 < 11.76 || v1 > 12.24) tr_V1.UpdateTestResult(TestResult.FAIL);
                    else tr_V1.UpdateTestResult(TestResult.PASS);
                    if (v2 < 7 || v2 > 11) tr_V2.UpdateTestResult(TestResult.FAIL);
                    else tr_V2.UpdateTestResult(TestResult.PASS);
                    if (v3 < v3_low || v3 > v3_high) tr_V3.UpdateTestResult(TestResult.FAIL);
                    else tr_V3.UpdateTestResult(TestResult.PASS);
                    if (MinV < MinLimit || MinV > v2) tr_Vmin.UpdateTestResult(TestResult.FAIL);
                    else tr_Vmin.UpdateTestResult(TestResult.PASS);
                    if (MaxV < v2 || MaxV > MaxLimit) tr_Vmax.UpdateTestResult(TestResult.FAIL);
                    else tr_Vmax.UpdateTestResult(TestResult.PASS);

                    // The "##.#####" format has no required digits, so a time below 1 s prints
                    // without a leading zero. For example, 0.5 prints as ".5".
                    tr_V1.UpdateTestDesc(string.Format(@"Measured Rectified Voltage V1 is {0}V at {1}S , Limits: [11.76V ~ 12.24V]", v1, (minusSixtyCEPacket.dStopTime + 44 * 0.001).ToString("##.#####")));
                    tr_V2.UpdateTestDesc(string.Format(@"Measured Rectified Voltage V2 is {0}V at {1}S , Limits: [7V ~ 11V]", v2, (minusSixtyCEPacket.dStopTime + 74 * 0.001).ToString("##.#####")));
                    tr_V3.UpdateTestDesc(string.Format(@"Measured Rectified Voltage V3 is {0}V at {1}S , Limits: [{2}V ~ {3}V]", v3, (minusSixtyCEPacket.dStopTime + 104 * 0.001).ToString("##.#####"), v3_low, v3_high));
                    tr_Vmin.UpdateTestDesc(string.Format(@"Measured Rectified Voltage Vmin is {0}V at {1}S , Limits: [{2}V ~ {3}V]", MinV, TborderMax.ToString("##.####"), MinLimit, v2));
                    tr_Vmax.UpdateTestDesc(string.Format(@"Measured Rectified Voltage Vmax is {0}V at {1}S , Limits: [{2}V ~ {3}V]", MaxV, TborderMin.ToString("##.####"), v2, MaxLimit));

                    // Measurement timestamps use the default ToString, unlike the fixed-format
                    // times in the descriptions above.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltReduction1_minus60CE, (minusSixtyCEPacket.dStopTime + 44 * 0.001).ToString(), v1, Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltReduction2_minus60CE, (minusSixtyCEPacket.dStopTime + 74 * 0.001).ToString(), v2, Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltReduction3_minus60CE, (minusSixtyCEPacket.dStopTime + 104 * 0.001).ToString(), v3, Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltReductionMin_minus60CE, TborderMax.ToString(), MinV, Measurement_Unit.Volt));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltReductionMax_minus60CE, TborderMin.ToString(), MaxV, Measurement_Unit.Volt));


                    // Each voltage result is linked to the -60 packet's global index, with start
                    // and stop both set to the sampling instant.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_V1, minusSixtyCEPacket.GlobalPktIndex, minusSixtyCEPacket.dStopTime + 44 * 0.001, minusSixtyCEPacket.dStopTime + 44 * 0.001);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_V2, minusSixtyCEPacket.GlobalPktIndex, minusSixtyCEPacket.dStopTime + 74 * 0.001, minusSixtyCEPacket.dStopTime + 74 * 0.001);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_V3, minusSixtyCEPacket.GlobalPktIndex, minusSixtyCEPacket.dStopTime + 104 * 0.001, minusSixtyCEPacket.dStopTime + 104 * 0.001);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_Vmin, minusSixtyCEPacket.GlobalPktIndex, TborderMax, TborderMax);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(tr_Vmax, minusSixtyCEPacket.GlobalPktIndex, TborderMin, TborderMin);

                    // Added after tr_CE60 (number 12), in the order of their numbers 7 to 11.
                    testobj.AddTest(tr_V1);
                    testobj.AddTest(tr_V2);
                    testobj.AddTest(tr_V3);
                    testobj.AddTest(tr_Vmin);
                    testobj.AddTest(tr_Vmax);
                }
                else
                {
                    // When no qualifying -60 Control Error is found, none of the voltage results
                    // (7 to 11) is added.
                    tr_CE60.UpdateTestResult(TestResult.Tool_Error);
                    tr_CE60.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value -60.");
                    testobj.AddTest(tr_CE60);
                }
            }
            else
            {
                // Only tr1bsut is reported on this path; the other eleven child results are never
                // added.
                tr1bsut.UpdateTestResult(TestResult.Tool_Error);
                tr1bsut.UpdateTestDesc("Power Transmitter not entered into power transfer phase with Control Error value -60.");
                testobj.AddTest(tr1bsut);
            }

            return res;
        }

        /// <summary>
        /// Builds the condition that the wait in ExecuteTestcase polls. It has one element that
        /// watches for Control_Error together with Received_Power_Value and supplies the operator
        /// text shown before and after that traffic appears.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessageElement element = new StatusMessageElement(MsgType.Control_Error, false, 3, MsgDecodedEnum.Received_Power_Value, null)
            {
                strReceivedExpData = "Tester entered Power Transfer Phase",
                strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !"
            };
            return new StatusMessage(new List<StatusMessageElement>() { element }, 4);
        }

    }

}

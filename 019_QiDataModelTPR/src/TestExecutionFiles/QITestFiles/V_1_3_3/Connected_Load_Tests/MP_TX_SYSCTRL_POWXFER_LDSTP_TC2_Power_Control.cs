/*
 * Runs a Qi connected-load test on the LPTWTX coil, then grades the captured packet log and
 * rectified-voltage samples into twelve numbered sub-results. ExecuteTestcase drives the tester
 * and stores the captured messages in qIvalidationhelpers, and ValidateTest reads only the first
 * entry of that list, so ExecuteTestcase must run first. ValidateSubTest finds the power transfer
 * phase holding a Control Error packet decoded as -60, checks the ping and
 * identification/configuration phases before it, and then finds one -60 packet that has a
 * zero-valued Control Error on each side. The voltages are read at fixed offsets after that
 * packet's stop time and judged against fixed limits or limits derived from the second reading.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Test case whose execution and grading steps are supplied as overrides of
    /// TCExecutionAbstract.
    /// </summary>
    class MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control : TCExecutionAbstract
    {

        public MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control()
        { }


        public override void PreExecutionCheck()
        { }
        /// <summary>
        /// No precondition is checked here, so validation is never blocked by this step.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool ret = false;


            // Start_Service and Stop_Service bracket the run with the same test id, and the stop
            // call runs even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the test is not selected, nothing is added to qIvalidationhelpers, so
            // ValidateTest later takes its NOT_EXECUTED branch.
            if (testCase.TestResultObject.m_IsSelected)
            {

                CoilType coilType = CoilType.LPTWTX;
                // The coil type chosen here is used for the placement step and is also stored with
                // the captured data.
                ObjComm.StartTestCase_V_1_3(5, coilType);
                // The reset and the placement must come before the wait, because the wait only
                // ends once the messages described by AddStatusMsgs arrive or its limits run out.
                ObjComm.Pol_UserInteractions(TestAction.Reset, CoilType.PC, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, coilType, true, true);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever was captured is wrapped with the ping-phase subtest tag and coil type,
                // and this becomes the single entry that ValidateTest consumes.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.P_TX_Ping_Phase, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());

            return ret;
        }
        public override bool ValidateTest()
        {
            bool ret = false;

            // Only the first helper is graded, and any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // By this point ValidateSubTest has added its sub-results to the result object,
                // and the object is then given its own current TestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return ret;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool ret = false;
            // The second constructor argument numbers the sub-results from 1 to 12, and they are
            // appended to testobj in the order the checks below run, not in numeric order.
            QITestResult Test_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);

            QITestResult Signalstrengthverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Signal strength packet", 2);
            QITestResult Identificationverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Identification packet", 3);
            QITestResult PowerControlverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold off Packet", 4);
            QITestResult Configurationverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 5);
            QITestResult Tstartverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tstart = 15ms", 6);
            QITestResult PowerTransVoltageMeasurement = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V1", 7);
            QITestResult PowerTransVoltageMeasurementAt50ms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V2", 8);
            QITestResult PowerTransVoltageMeasurementAt80ms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage V3", 9);
            QITestResult PowerTransVoltageMeasurementMinAt50ms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmin", 10);
            QITestResult PowerTransVoltageMeasurementMaxAt50ms = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vmax", 11);
            QITestResult Configurationperiodverify = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CE -60 packet", 12);

            QIMsg SignalStrengthQimsg = null;
            QIMsg IdentQimsg = null;
            QIMsg configurationQimsg = null;
            QIMsg powercontrolQimsg = null;
            // Looks for the power transfer phase containing a Control Error packet decoded as -60.
            // Without one, none of the later checks run and only the else branch at the end
            // records a result.
            QIPhaseControl TransferQiphase = this.ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Control_Error, -60, MsgDecodedEnum.CePktsdecoded);
            if (TransferQiphase != null)
            {
                // The ping phase is searched backwards from the transfer phase index, so it is the
                // ping phase that led into this transfer.
                QIPhaseControl PingQiphase = this.ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, TransferQiphase.index);
                SignalStrengthQimsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(PingQiphase, MsgType.Signal_Strength, 1);

                // The rectified-voltage setup check uses the target of 7 V. A failure is recorded
                // as NOT_EXECUTED, not as a failed test, and the sub-result is added either way.
                if (this.ObjComm.objhelper.ValidateBSUT_PTC(Test_Result, QipktData.QIPhaseControl, 7))
                    Test_Result.UpdateTestResult(TestResult.TestExecutedandPassed);
                else
                    Test_Result.UpdateTestResult(TestResult.NOT_EXECUTED);
                testobj.AddTest(Test_Result);

                if (SignalStrengthQimsg != null)
                {
                    Signalstrengthverify.UpdateTestResult(TestResult.TestExecutedandPassed);
                    // Links the sub-result to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Signalstrengthverify, SignalStrengthQimsg.GlobalPktIndex, SignalStrengthQimsg.dStartTime, SignalStrengthQimsg.dStopTime);
                }
                else
                {
                    Signalstrengthverify.UpdateTestResult(TestResult.NOT_EXECUTED);
                    Signalstrengthverify.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                }
                testobj.AddTest(Signalstrengthverify);


                // The identification and configuration phase is searched starting from the ping
                // phase index, so it is taken from the same connection attempt.
                QIPhaseControl IdentConfigQiphase = this.ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Power_Transfer_Control_Phase, PingQiphase.index, 0);
                // These are the three packets expected in that phase; this list is passed to the
                // phase check along with the 15 ms Tstart.
                List<MsgType> Identconfig = new List<MsgType>() { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration };
                // The three packet checks run and are recorded only when this phase validates with
                // a 15 ms Tstart. Tstartverify is added in either case.
                if (this.ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(Tstartverify, IdentConfigQiphase, Identconfig, 15))
                {

                    IdentQimsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(IdentConfigQiphase, MsgType.Identification);
                    configurationQimsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(IdentConfigQiphase, MsgType.Configuration);
                    powercontrolQimsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(IdentConfigQiphase, MsgType.Power_Control_Hold_off);
                    this.ObjComm.objhelper.VerifyIdentificationPacket(Identificationverify, IdentQimsg);
                    this.ObjComm.objhelper.VerifyConfigurationPacket(Configurationverify, configurationQimsg, 1);
                    this.ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PowerControlverify, powercontrolQimsg, 50);
                    testobj.AddTest(Identificationverify);
                    testobj.AddTest(PowerControlverify);
                    testobj.AddTest(Configurationverify);
                }
                testobj.AddTest(Tstartverify);


                // maxQimsg ends up holding the qualifying CE -60 packet, and minQimsg holds the
                // zero-valued Control Error after it; only maxQimsg is used later.
                QIMsg maxQimsg = null, minQimsg = null;
                for (int j = 0; j < TransferQiphase.qIMsgs.Count; j++) // For ten CE/0 sent before CE/ -60
                {
                    // Only Control Error packets whose decoded CE value is exactly -60 are
                    // considered.
                    if (TransferQiphase.qIMsgs[j].msgType == MsgType.Control_Error)
                    {
                        QIMsgElement cecount = this.ObjComm.objhelper.GetQIdecodedElement(TransferQiphase.qIMsgs[j].iMsgElements, MsgDecodedEnum.CePktsdecoded);
                        if (cecount != null && cecount.ParamValue == -60)
                        {
                            // Finds the nearest received Control Error before this packet's
                            // message index.
                            QIMsg prev = this.ObjComm.objhelper.GetPrevQImessage(TransferQiphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Rx, 0, TransferQiphase.qIMsgs[j].iMsgInd);
                            QIMsg immaiate = this.ObjComm.objhelper.GetImmediateQImsg(TransferQiphase.qIMsgs, TransferQiphase.qIMsgs[j], false, MsgDecodedEnum.OperatingFrequencydecodedrange);
                            // A -60 packet is skipped when the message next to it is EPT_CC,
                            // EPT_RO or EPTCOILFHOD, so the loop moves on to a later -60.
                            if (immaiate != null && ((immaiate.msgType == MsgType.EPT_CC) || (immaiate.msgType == MsgType.EPT_RO) || (int)immaiate.msgType == (int)(MsgType.EPTCOILFHOD)))
                                continue;
                            // A -60 packet in the last position has nothing after it, so it can
                            // never qualify.
                            if (j + 1 < TransferQiphase.qIMsgs.Count)
                            {
                                // The search for the following Control Error starts at the next
                                // message's index, so the -60 packet itself is not matched again.
                                QIMsg nextQimsg = this.ObjComm.objhelper.GetNextQImessage(TransferQiphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.Rx, 0, TransferQiphase.qIMsgs[j + 1].iMsgInd);
                                if (prev != null && nextQimsg != null)
                                {
                                    if (this.ObjComm.objhelper.VerifyControlErrorExpectedValue(prev, 0) && this.ObjComm.objhelper.VerifyControlErrorExpectedValue(nextQimsg, 0))
                                    {
                                        minQimsg = nextQimsg;
                                        maxQimsg = TransferQiphase.qIMsgs[j];
                                        // The first -60 packet with zero-valued Control Errors on
                                        // both sides wins, and any later ones are not examined.
                                        break; // To verify send -60 only once
                                    }
                                }
                            }
                        }

                    }

                }
                // maxQimsg is null when no -60 packet qualified. In that case the five voltage
                // sub-results are never created in testobj, and only sub-result 12 is recorded.
                if (maxQimsg != null)
                {
                    Configurationperiodverify.UpdateTestResult(TestResult.TestExecutedandPassed);
                    Configurationperiodverify.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at " + StaticHelpers.FormatTime(maxQimsg.dStartTime));
                    testobj.AddTest(Configurationperiodverify);

                    // max and min start at the packet stop time but are replaced through the out
                    // parameters of the call below.
                    double avgval = 0.0, StdDev = 0.0, max = maxQimsg.dStopTime, min = maxQimsg.dStopTime;
                    // The three point readings are taken 44, 74 and 104 ms after the CE -60 stop
                    // time, and all three use the same arguments otherwise.
                    double powerTransvalue_20ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, maxQimsg.dStopTime + 0.044, 0.002, "");
                    double powerTransvalue_50ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, maxQimsg.dStopTime + 0.074, 0.002, "");
                    double powerTransvalue_80ms = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, maxQimsg.dStopTime + 0.104, 0.002, "");

                    // This overload returns several statistics at once, taken over a 0.03 span
                    // that starts at the first reading's time.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, maxQimsg.dStopTime + 0.044, 0.03, out avgval, out StdDev, out max, out min, 10);
                    // All values are rounded to two decimals with midpoints going away from zero,
                    // before any comparison is made.
                    powerTransvalue_20ms = Math.Round(powerTransvalue_20ms, 2, MidpointRounding.AwayFromZero);
                    powerTransvalue_50ms = Math.Round(powerTransvalue_50ms, 2, MidpointRounding.AwayFromZero);
                    powerTransvalue_80ms = Math.Round(powerTransvalue_80ms, 2, MidpointRounding.AwayFromZero);
                    // V3 limits are V2 plus or minus 2 percent. For example, V2 = 6.00 gives 5.88
                    // to 6.12.
                    double minVal = Math.Round(powerTransvalue_50ms - powerTransvalue_50ms * 0.02, 2, MidpointRounding.AwayFromZero);
                    double maxVal = Math.Round(powerTransvalue_50ms + powerTransvalue_50ms * 0.02, 2, MidpointRounding.AwayFromZero);
                    avgval = Math.Round(avgval, 2, MidpointRounding.AwayFromZero);
                    StdDev = Math.Round(StdDev, 2, MidpointRounding.AwayFromZero);
                    // Worked example: V1 = 7.00 and V2 = 6.00 give 6.00 - 1.00/4 = 5.75.
                    double minVal_1 = Math.Round(powerTransvalue_50ms - ((powerTransvalue_20ms - powerTransvalue_50ms) / 4), 2, MidpointRounding.AwayFromZero);
                    // V1 plus 2 percent; V1 = 7.00 gives 7.14.
                    double maxVal_1 = Math.Round(powerTransvalue_20ms + powerTransvalue_20ms * 0.02, 2, MidpointRounding.AwayFromZero);
                    // The fixed V1 window is 7 V plus or minus 2 percent, 6.86 to 7.14, with both
                    // ends counted as a pass.
                    if (powerTransvalue_20ms < 6.86 || powerTransvalue_20ms > 7.14)
                    {
                        PowerTransVoltageMeasurement.UpdateTestResult(TestResult.TestExecutedandFailed);
                    }
                    else
                        PowerTransVoltageMeasurement.UpdateTestResult(TestResult.TestExecutedandPassed);

                    // V2 passes anywhere from 5.0 to 6.8 V inclusive.
                    if (powerTransvalue_50ms < 5 || powerTransvalue_50ms > 6.8)
                    {
                        PowerTransVoltageMeasurementAt50ms.UpdateTestResult(TestResult.TestExecutedandFailed);
                    }
                    else
                        PowerTransVoltageMeasurementAt50ms.UpdateTestResult(TestResult.TestExecutedandPassed);

                    // V3 must stay within the 2 percent band around V2 computed above, and a
                    // reading exactly on a bound counts as a pass.
                    if (powerTransvalue_80ms < minVal || powerTransvalue_80ms > maxVal)
                    {
                        PowerTransVoltageMeasurementAt80ms.UpdateTestResult(TestResult.TestExecutedandFailed);
                    }
                    else
                        PowerTransVoltageMeasurementAt80ms.UpdateTestResult(TestResult.TestExecutedandPassed);

                    if (avgval < minVal_1 || avgval > (powerTransvalue_50ms))
                    {
                        PowerTransVoltageMeasurementMinAt50ms.UpdateTestResult(TestResult.TestExecutedandFailed);
                    }
                    else
                        PowerTransVoltageMeasurementMinAt50ms.UpdateTestResult(TestResult.TestExecutedandPassed);

                    if (StdDev < (powerTransvalue_50ms) || StdDev > (maxVal_1))
                    {
                        PowerTransVoltageMeasurementMaxAt50ms.UpdateTestResult(TestResult.TestExecutedandFailed);
                    }
                    else
                        PowerTransVoltageMeasurementMaxAt50ms.UpdateTestResult(TestResult.TestExecutedandPassed);

                    // The times in these descriptions use the format "##.####", which prints at
                    // most four decimals.
                    PowerTransVoltageMeasurement.UpdateTestDesc("Measured Rectified Voltage V1 is " + powerTransvalue_20ms + "V at " + (maxQimsg.dStopTime + 0.044).ToString("##.####") + "S , Limits: [6.86V ~ 7.14V]");
                    PowerTransVoltageMeasurementAt50ms.UpdateTestDesc("Measured Rectified Voltage V2 is " + powerTransvalue_50ms + "V at " + (maxQimsg.dStopTime + 0.074).ToString("##.####") + "S , Limits: [5.0V ~ 6.8V]");
                    PowerTransVoltageMeasurementAt80ms.UpdateTestDesc("Measured Rectified Voltage V3 is " + powerTransvalue_80ms + "V at " + (maxQimsg.dStopTime + 0.104).ToString("##.####") + "S , Limits: [" + minVal + "V ~ " + maxVal + "V]");
                    PowerTransVoltageMeasurementMinAt50ms.UpdateTestDesc("Measured Rectified Voltage Vmin is " + avgval + "V at " + max.ToString("##.####") + "S , Limits: [" + minVal_1 + "V ~ " + powerTransvalue_50ms + "V]");
                    PowerTransVoltageMeasurementMaxAt50ms.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StdDev + "V at " + min.ToString("##.####") + "S , Limits: [" + (powerTransvalue_50ms) + "V ~ " + maxVal_1 + "V]");

                    // The five measurements are keyed by the reading time converted to a string,
                    // and the last three reuse the 44 ms offset time.
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltage_InCE_20ms, (maxQimsg.dStopTime + 0.044).ToString(), powerTransvalue_20ms, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltage_InCE_50ms, (maxQimsg.dStopTime + 0.074).ToString(), powerTransvalue_50ms, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltage_InCE_80ms, (maxQimsg.dStopTime + 0.104).ToString(), powerTransvalue_80ms, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltage_InCE_Minimum, (maxQimsg.dStopTime + 0.044).ToString(), avgval, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltage_InCE_Maximum, (maxQimsg.dStopTime + 0.044).ToString(), StdDev, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));

                    // Every voltage sub-result is linked to the CE -60 packet's global index, with
                    // a single time point used as both its start and its stop.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(PowerTransVoltageMeasurement, maxQimsg.GlobalPktIndex, (maxQimsg.dStopTime + 0.044), maxQimsg.dStopTime + 0.044);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(PowerTransVoltageMeasurementAt50ms, maxQimsg.GlobalPktIndex, maxQimsg.dStopTime + 0.074, maxQimsg.dStopTime + 0.074);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(PowerTransVoltageMeasurementAt80ms, maxQimsg.GlobalPktIndex, maxQimsg.dStopTime + 0.104, maxQimsg.dStopTime + 0.104);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(PowerTransVoltageMeasurementMinAt50ms, maxQimsg.GlobalPktIndex, max, max);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(PowerTransVoltageMeasurementMaxAt50ms, maxQimsg.GlobalPktIndex, min, min);

                    // The voltage results are appended after sub-result 12, and only on this
                    // branch.
                    testobj.AddTest(PowerTransVoltageMeasurement);
                    testobj.AddTest(PowerTransVoltageMeasurementAt50ms);
                    testobj.AddTest(PowerTransVoltageMeasurementAt80ms);
                    testobj.AddTest(PowerTransVoltageMeasurementMinAt50ms);
                    testobj.AddTest(PowerTransVoltageMeasurementMaxAt50ms);

                }
                else
                {
                    Configurationperiodverify.UpdateTestResult(TestResult.NOT_EXECUTED);
                    Configurationperiodverify.UpdateTestDesc("Tester could send Control Error Message with Control Error value -60.");
                    testobj.AddTest(Configurationperiodverify);
                }
            }
            else
            {
                // In this case the ping, Tstart, packet and voltage checks never run, so the test
                // result holds this one sub-result.
                Test_Result.UpdateTestResult(TestResult.NOT_EXECUTED);
                Test_Result.UpdateTestDesc("Power Transmitter not entered into power transfer phase with Control Error value -60.");
                testobj.AddTest(Test_Result);
            }
            return ret;
        }

        /// <summary>
        /// Describes the message that the wait in ExecuteTestcase looks for: a Control Error with
        /// an operating-frequency decoded range.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> ElementsList = new List<StatusMessageElement>();
            StatusMessageElement PingFreqPacket = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.OperatingFrequencydecodedrange);
            // These two texts report to the operator whether the expected packet has arrived, and
            // the second asks them to adjust the coil.
            PingFreqPacket.strReceivedExpData = "Tester entered Power Transfer Phase";
            PingFreqPacket.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            ElementsList.Add(PingFreqPacket);
            // The single-element list is wrapped in a StatusMessage that is handed straight to
            // waitforvalidMsgs.
            StatusMessage expStatusMsg = new StatusMessage(ElementsList, 4);

            return expStatusMsg;
        }

    }
}

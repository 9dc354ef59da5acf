/*
 * Checks over-voltage protection with a connected load. The capture switches a TPR load first to a
 * resistance derived from the reported potential power, then to 2.4K ohms. Validation judges the
 * rectified voltage and the control errors around that switch. ExecuteTestcase records messages
 * into qIvalidationhelpers, and ValidateTest hands the first entry to ValidateSubTest. Each
 * sub-result there is evaluated only when the event before it was found. AddStatusMsgs describes
 * the three events the wait looks for, and its first-load value comes from the
 * FirstLoad_Status_Msg field, which ValidateSubTest also assigns.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Connected_Load_Tests
{
    class PTX_POW_OVP_EPP_2_OverVoltage_Protection : TCExecutionAbstract
    {
        /// <summary>
        /// Load in ohms shown in the second status element. It keeps its initializer value until
        /// ValidateSubTest assigns the computed first load.
        /// </summary>
        private double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue;
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // No payload is passed here, unlike the configuration test, which sends its own
                // bytes.
                ObjComm.StartTestCase_V_1_3(21, CoilType.LDC2, SectionID._13_753, true, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_0);
                ObjComm.Pol_UserInteractions(TestAction.DRV_ON, CoilType.BCV, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.INT_MID, CoilType.LDC2, true, true, false);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.LDC2));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }
        public override bool ValidateTest()
        {
            bool result = false;
            // Only the first captured helper is validated; the result of ValidateSubTest is not
            // used.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.Exclude)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            QITestResult qITestResults = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult QiResult_5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets ", 2);
            QITestResult QiResult_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to First load", 3);
            QITestResult QiResult_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Rectfied Voltage through out the recording", 4);
            QITestResult QiResult_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 2.4K ohm Load", 5);
            QITestResult QiResult_6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Rectfied Voltage After switching load", 6);
            QITestResult QiResult_7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Switch 2.4K ohm within 1ms", 7);
            QITestResult QiResult_8 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure Rectified voltage before and after the 2.4K ohm load", 8);


            // Requires a Power transfer phase associated with the 2400 ohm load. Without it, only
            // the phase sub-result is added, as Inconclusive.
            var QiStartPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 2400);
            if (QiStartPhase != null)
            {
                qITestResults.UpdateTestResult(TestResult.PASS);

                testobj.AddTest(qITestResults, true);
                // Default used when no Negotiation phase or Charge_Status packet is found before
                // the power transfer phase.
                double qIPowerValue = LordeLix.QIHelper.PotentialPowerValue;
                QIPhaseControl qIphase25W = ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, QiStartPhase.index);
                if (qIphase25W != null)
                {

                    // The first Charge_Status packet in that Negotiation phase supplies the
                    // decoded RPP potential power.
                    var RPP = qIphase25W.qIMsgs.Find(x => x.msgType == MsgType.Charge_Status);
                    if (RPP != null)
                    {
                        qIPowerValue = ObjComm.objhelper.GetQIdecodedElement(RPP.iMsgElements, MsgDecodedEnum.RPP_PotentialPower).DecodedVal;
                    }

                }

                // The first load is 100 divided by the potential power, with a minimum of 11. For
                // example, 5 gives 20 ohms, while 10 gives 10, which is raised to 11.
                if (100.0 / qIPowerValue < 11)
                    qIPowerValue = 11;
                else
                    qIPowerValue = ObjComm.objhelper.getUptoNvaluesInDouble(100.0 / qIPowerValue, 3);

                FirstLoad_Status_Msg = qIPowerValue;
                // Looks up the assertion for the first load. The later 2400 ohm lookup passes this
                // first-load value as its last argument, where this call passes -1.
                AssersionMsg asrohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, qIPowerValue, EloadMode.Manuala, -1);
                if (asrohms != null)
                {
                    QiResult_2.UpdateTestResult(TestResult.PASS);
                    QiResult_2.UpdateTestDesc("TPR_MP1A Switched its load to " + qIPowerValue + " ohms. observed at " + StaticHelpers.FormatTime(asrohms.dStartTime, Units.MILLI));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(QiResult_2, asrohms.GlobalPktIndex, asrohms.dStartTime, asrohms.dStartTime);
                    testobj.AddTest(QiResult_2, true);

                    AssersionMsg asr2400ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400, EloadMode.Manuala, qIPowerValue);
                    if (asr2400ohms != null)
                    {
                        QiResult_3.UpdateTestResult(TestResult.PASS);
                        QiResult_3.UpdateTestDesc("TPR_MP1A Switched its load to 2.4Kohms. Observed at " + StaticHelpers.FormatTime(asr2400ohms.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QiResult_3, asr2400ohms.GlobalPktIndex, asr2400ohms.dStartTime, asr2400ohms.dStartTime);
                        testobj.AddTest(QiResult_3, true);

                        double min, max;
                        // Only max is used. The span starts one time unit before the 2.4K switch.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr2400ohms.dStartTime - 1, 2, out min, out max);
                        // A maximum of 20 V or more fails; anything below passes.
                        if (max >= 20)
                        {
                            QiResult_4.UpdateTestResult(TestResult.FAIL);
                            QiResult_4.UpdateTestDesc("TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(max, Units.VOLTS));
                        }
                        else
                        {
                            QiResult_4.UpdateTestResult(TestResult.PASS);
                            QiResult_4.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [20V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(max, Units.VOLTS));
                        }

                        // Stores the maximum, stamped one time unit before the switch, as the
                        // before-switching measurement.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltMeasBeforeSwitchingLoad, (asr2400ohms?.dStartTime - 1).ToString(), max));
                        testobj.AddTest(QiResult_4, true);


                        double Vr = 0.0;
                        // Keeps Control_Error packets from the Power transfer phase that fall
                        // strictly between the first-load switch and the 2.4K switch.
                        var qIMsges = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Control_Error);
                        qIMsges = qIMsges.FindAll(x => x.dStartTime < asr2400ohms.dStartTime);
                        qIMsges = qIMsges.FindAll(x => x.dStartTime > asrohms.dStartTime);
                        qIMsges = qIMsges.FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase);
                        int RPPMsgsCount = 0;
                        foreach (var CE in qIMsges)
                        {
                            if (CE.dStartTime > asrohms.dStartTime & CE.dStartTime < asr2400ohms.dStartTime)
                            {
                                var CEStrength = ObjComm.objhelper.GetQIdecodedElement(CE.iMsgElements, MsgDecodedEnum.CE_ControlError);
                                // Only control errors decoded as -1, 0 or 1 are counted.
                                if (CEStrength.DecodedVal == 1 || CEStrength.DecodedVal == 0 || CEStrength.DecodedVal == -1)
                                    RPPMsgsCount = RPPMsgsCount + 1;
                            }
                        }

                        // Ten or more such packets pass. Fewer give Inconclusive rather than FAIL.
                        // For example, 12 packets in the window of which 9 qualify give
                        // Inconclusive.
                        if (RPPMsgsCount >= 10)
                        {
                            QiResult_5.UpdateTestResult(TestResult.PASS);
                        }
                        else
                        {
                            QiResult_5.UpdateTestResult(TestResult.INCONCLUSIVE);
                        }
                        QiResult_5.UpdateTestDesc("Tester sent " + RPPMsgsCount + " CE's with -1,0 and 1 CE values before applying 2.4K ohm.");

                        testobj.AddTest(QiResult_5, true);


                        Vr = 0;

                        // The first message after the switch decides the path. If it is
                        // DataReceived, the case is treated as detached and passes without a
                        // voltage scan.
                        var qIphase2FordPower = QiPktData.qIMsgs.Find(x => x.dStartTime > asr2400ohms.dStartTime);
                        if (qIphase2FordPower == null || qIphase2FordPower.msgType != MsgType.DataReceived)
                        {
                            // Scans only from 0.5 to 1 after the switch and stops at the first
                            // DataReceived after the switch. With dStartTime in seconds, this is a window from 500
                            // ms to 1 s.
                            foreach (var MsgData in QiPktData.qIMsgs)
                            {
                                if (MsgData.msgType == MsgType.DataReceived && MsgData.dStartTime > asr2400ohms.dStartTime) { break; }
                                if (MsgData.dStartTime >= (asr2400ohms.dStartTime + 1)) { break; }
                                if (MsgData.dStartTime > (asr2400ohms.dStartTime + 0.5))
                                {
                                    // Averages over 0.1 starting 0.03 after each message's start
                                    // time.
                                    Vr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (MsgData.dStartTime + 0.03), 0.1);

                                    // The first reading above 16 V fails the sub-result, records
                                    // the measurement, and ends the scan.
                                    if (Vr > 16)
                                    {
                                        QiResult_6.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + StaticHelpers.FormatVolt(Vr, Units.VOLTS) + " at " + StaticHelpers.FormatTime(MsgData.dStartTime + 0.01, Units.MILLI));
                                        QiResult_6.UpdateTestResult(TestResult.FAIL);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QiResult_6, MsgData.GlobalPktIndex, MsgData.dStartTime, MsgData.dStartTime);

                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.VoltMeasBeforeSwitchingLoad, MsgData?.dStartTime.ToString(), Vr));

                                        break;
                                    }
                                }
                            }
                            // Only the scan above sets FAIL on this object, so any other state
                            // here becomes PASS.
                            if (QiResult_6.TestResult != TestResult.FAIL)
                            {
                                QiResult_6.UpdateTestResult(TestResult.PASS);
                                QiResult_6.UpdateTestDesc("Load voltage doesnot exceed 16V at any time in between data packets from 500 ms after switching to 2.4Kohms");
                            }
                        }
                        else
                        {
                            // Passes without any voltage measurement on this path.
                            QiResult_6.UpdateTestResult(TestResult.PASS);
                            QiResult_6.UpdateTestDesc("BSUT detached after applying 2.4K ohm.");
                        }

                        testobj.AddTest(QiResult_6, true);

                    }
                    else
                    {
                        // A missing 2.4K switch is reported on the QiResult_4 entry. QiResult_3, 5
                        // and 6 are not added on this path.
                        QiResult_4.UpdateTestResult(TestResult.INCONCLUSIVE);
                        QiResult_4.UpdateTestDesc("TPR_MP1A could not switched its load to 2400 ohms.verify setup and re-run.");
                        testobj.AddTest(QiResult_4, true);
                    }
                }
                else
                {
                    // Without the first-load switch, none of the later sub-results are added.
                    QiResult_2.UpdateTestResult(TestResult.INCONCLUSIVE);
                    QiResult_2.UpdateTestDesc("Tester failed to apply  " + qIPowerValue + " ohm.verify setup and re-run.");
                    testobj.AddTest(QiResult_2, true);
                }
            }
            else
            {
                qITestResults.UpdateTestDesc("Power Transmitter failed to enter Power transfer phase with load of 2400 ohms.");
                qITestResults.UpdateTestResult(TestResult.INCONCLUSIVE);
                testobj.AddTest(qITestResults, true);
            }
            return result;
        }
        /// <summary>
        /// Builds three elements with indexes 1 to 3: communication established, then the first
        /// load, then the 2400 ohm load. The status message is created with a count of 3.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsnoload = new List<StatusMessageElement>();
            StatusMessageElement sme = new StatusMessageElement(MsgType.Control_Error, false, 1);
            sme.strReceivedExpData = "Tester established Communication with BSUT.";
            sme.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElementsnoload.Add(sme);

            StatusMessageElement smeFirstLoad = new StatusMessageElement(MsgType.MeasuredDataTprOne, true, 2);
            // Reads the field at call time, so the first load it shows depends on whether
            // ValidateSubTest has run yet.
            smeFirstLoad.EloadinOhms = FirstLoad_Status_Msg;
            smeFirstLoad.strReceivedExpData = "Tester draws Load of " + FirstLoad_Status_Msg + " ohms.";
            statusMessageElementsnoload.Add(smeFirstLoad);

            StatusMessageElement smel = new StatusMessageElement(MsgType.MeasuredDataTprOne, true, 3);
            smel.EloadinOhms = 2400;
            smel.strReceivedExpData = "Tester draws Load of 2400 ohms.";
            statusMessageElementsnoload.Add(smel);

            return new StatusMessage(statusMessageElementsnoload, 3);
        }
    }
}

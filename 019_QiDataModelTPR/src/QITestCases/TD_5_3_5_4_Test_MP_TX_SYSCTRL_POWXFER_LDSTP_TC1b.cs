/*
 * Runs and grades a power-transfer test for a wireless source whose potential power is at least 15
 * W. ExecuteTestcase drives the tester into power transfer and waits for a Control Error message,
 * as described by AddStatusMsgsTC2a. It then stores the captured messages as a QIvalidationhelper
 * in qIvalidationhelpers. ValidateTest reads only the first stored helper and hands it to
 * ValidateSubtestEPP2, which finds a +60 Control Error in a communications phase, checks the ping
 * and power transfer packets, and samples rectified voltage at fixed delays after that packet.
 * Each check becomes a numbered subtest (1 to 12) on the test result, so ExecuteTestcase must run
 * before ValidateTest.
 */
using AppFrameWork;
using TelroTra;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCases
{


    /// <summary>
    /// One test case object serves both the capture step (ExecuteTestcase) and the grading step
    /// (ValidateTest); state passes between them only through the fields below.
    /// </summary>
    public class TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1b : iTestCase
    {
        #region Propeties
        /// <summary>
        /// Tester communication object used for every tester call; the ObjComm property reads and
        /// writes this same field.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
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
        /// Backing field of testCase; the code uses testObj and testCase as the same object.
        /// </summary>
        TestCaseDetails testObj = null;

        /// <summary>
        /// Filled with one entry per successful capture in ExecuteTestcase; ValidateTest treats an
        /// empty list as "nothing captured".
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        #region Methods
        public TD_5_3_5_4_Test_MP_TX_SYSCTRL_POWXFER_LDSTP_TC1b()
        {
            // The comm object is fetched and the validation list is created here, so neither is
            // null until a caller replaces them through the properties.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Returns false on every path; the outcome is reported through testCase.TestResultObject
        /// and the helper added to qIvalidationhelpers, not through the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool qiStatus = false;

            // Both conditions must hold to run. For example, a Wireless_Source profile reporting
            // 10 W, or any other profile at 20 W, is marked NA and returns before the service is
            // started.
            if (QIHelper._dutProfile != AppFrameWork.DutProfile.Wireless_Source || QIHelper.PotentialPowerValue < 15)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("This test case is applicable only to EPP's with Potential Power >=15W.", -1);
                return qiStatus;
            }

            // Start_Service is paired with Stop_Service further down, which runs whether or not
            // the case is selected.
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            AppFrameWork.CoilType coil = CoilType.LightLoad;
            // coil ends up as NoLoad. That value goes to StartTestCase, to the alignment step and
            // to the validation helper, while the discontinue_power step passes LightLoad
            // explicitly.
            coil = CoilType.NoLoad;

            // Nothing is captured when the case is not selected, so no helper is added and
            // ValidateTest later reports Missing unless the result is already NA.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                #region Starting the testcase
                ObjComm.StartTestCase(CapacityTestId.Capacity_BSUT, QiData.MaxPowerMode.Mode5, coil, true, true, true);
                // Power is discontinued before the user is asked to align to the new position, so
                // the tester starts power transfer again from the NoLoad coil.
                ObjComm.Pol_UserInteractions(TestAction.discontinue_power, CoilType.LightLoad, true);
                ObjComm.Pol_UserInteractions(TestAction.align_to_new_position, coil, true);

                // Blocks until the status message from AddStatusMsgsTC2a is satisfied or the delay
                // passes; the messages gathered meanwhile are read back by Getupdatedmsgs below.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgsTC2a());
                // A skipped case still reaches the Add below, so ValidateTest finds a helper, sees
                // SKIPPED and turns the result into NA instead of grading it.
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                }
                _qivalidation.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMMON_ENTER_POWERTRANSFER, coil));
                #endregion
            }
            ObjComm.Stop_Service(testObj.TestId, null);
            return qiStatus;
        }

        /// <summary>
        /// Grades what ExecuteTestcase captured and returns false in every case. Exceptions thrown
        /// during grading are logged to the debug logger and not rethrown, so the test result keeps
        /// whatever subtests were added before the failure.
        /// </summary>
        public bool ValidateTest()
        {
            bool qiStatus = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;
                    // SKIPPED is overwritten with NA by direct assignment, and no subtests are
                    // added.
                    if (testobj.TestResult == AppFrameWork.TestResult.SKIPPED)
                    {
                        testobj.TestResult = AppFrameWork.TestResult.NA;
                        return qiStatus;
                    }
                    // Only the first helper is graded; any further entries are ignored.
                    ValidateSubtestEPP2(testobj, qIvalidationhelpers[0]);
                }
                else
                {
                    // An empty list with a result that is already NA (wrong profile or power below
                    // 15 W) keeps that NA instead of becoming Missing.
                    if (testCase.TestResultObject.TestResult != TestResult.NA)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Missing);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + e);
            }

            return qiStatus;
        }

        /// <summary>
        /// Builds twelve subtests and adds to testobj only those the reached branch decides. If no
        /// +60 phase is found, only subtest 1 is added. If one is found, subtests 1, 2, 6 and 12
        /// are always added, 3 to 5 only when the identification/configuration check passes, and 7
        /// to 11 only when a qualifying +60 packet is located. Returns false on every path.
        /// </summary>
        public bool ValidateSubtestEPP2(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool qiStatus = false;
            // The second constructor argument is the subtest number, and the trailing //N markers
            // on the AddTest calls below refer to these numbers.
            QITestResult SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC = new QITestResult("TD 5_3_5_4 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult SubTest_Verify_Pckt_SignalStrength = new QITestResult("TD 5_3_5_4 : Verify Signal strength packet", 2);
            QITestResult SubTest_Verify_Pckt_IdentificationPkt = new QITestResult("TD 5_3_5_4 : Verify Identification packet", 3);
            QITestResult SubTest_Verify_Pckt_PowerControlHoldOff = new QITestResult("TD 5_3_5_4 : Verify Power control hold off Packet", 4);
            QITestResult SubTest_Verify_Pckt_ConfigurationPkt = new QITestResult("TD 5_3_5_4 : Verify Configuration Packet", 5);
            QITestResult SubTest_Verify_Pckt_Verify_Tstart15ms = new QITestResult("TD 5_3_5_4 : Verify Tstart = 15ms", 6);
            QITestResult SubTest_VerifyRectifiedVoltage_V1 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V1", 7);
            QITestResult SubTest_VerifyRectifiedVoltage_V2 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V2", 8);
            QITestResult SubTest_VerifyRectifiedVoltage_V3 = new QITestResult("TD 5_3_5_4 : Measure rectified voltage V3", 9);
            QITestResult SubTest_VerifyRectifiedVoltage_Vmin = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmin", 10);
            QITestResult SubTest_VerifyRectifiedVoltage_Vmax = new QITestResult("TD 5_3_5_4 : Measure rectified voltage Vmax", 11);
            QITestResult Subtest_Verify_PWCTRLError = new QITestResult("TD 5_3_5_4 : Verify CE +60 packet", 12);

            QIMsg mSrQIPacket = null;
            QIMsg mIdQIPacket = null;
            QIMsg mCgQIPacket = null;
            QIMsg mPwQIPacket = null;

            // ExecuteTestcase already makes this same check. If power is below 15 W here, only
            // subtest 1 is added, as PASS, with the reported power in its description.
            if (QIHelper.PotentialPowerValue >= 15)
            {

                #region Enter Power transfer phase
                // Looks for a communications phase whose messages include a Control Error with
                // decoded value 60. Every later lookup in this branch is anchored to the phase
                // found here.
                QIPhaseControl optCIC = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.COMMUNICATIONS, MsgType.Control_Error, 60, MsgDecodedEnum.Control_Error_Value);

                if (optCIC != null)
                {
                    // The ping phase is searched before optCIC's index, and its index then anchors
                    // the power transfer phase lookup.
                    QIPhaseControl SelQIPhase = ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Ping_Phase, optCIC.index);
                    mSrQIPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(SelQIPhase, MsgType.SIGNAL_STRENTH_PACKET, 1);

                    // Subtest 1 is Missing rather than FAIL when this check does not pass.
                    if (ObjComm.objhelper.ValidateBSUT_PTC(SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC, QipktData.QIPhaseControl, 12, 0))
                        SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    else
                        SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestResult(AppFrameWork.TestResult.Missing);
                    testobj.AddTest(SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC, true);//1

                    // Subtest 2 only checks that a signal strength packet exists in the ping
                    // phase; its content is not examined.
                    if (mSrQIPacket != null)
                        SubTest_Verify_Pckt_SignalStrength.UpdateTestResult(AppFrameWork.TestResult.PASS);
                    else
                    {
                        SubTest_Verify_Pckt_SignalStrength.UpdateTestResult(AppFrameWork.TestResult.Missing);
                        SubTest_Verify_Pckt_SignalStrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                    }
                    testobj.AddTest(SubTest_Verify_Pckt_SignalStrength, true);//2

                    #region POWER PHASE SECTION VERIFICATION

                    // Uses SelQIPhase's index, the ping phase, not optCIC's, to locate the power
                    // transfer phase whose packets are checked next.
                    QIPhaseControl SelQIphase = ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, SelQIPhase.index);
                    // These three message types, with the 15 passed below, go to
                    // ValidateIdentificationAndConfigurationPhase, and that call records its
                    // outcome on subtest 6.
                    var QiMsgTypeCodes = new List<MsgType>()
                    {
                        MsgType.Identification,
                        MsgType.Power_Control_Hold_off,
                        MsgType.Configuration
                    };
                    // Only when the phase check passes are the packets fetched, verified, and
                    // added in the order identification, hold-off, configuration. The subtest
                    // numbers 3, 4 and 5 follow that order, not the order of the Verify calls.
                    if (ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(SubTest_Verify_Pckt_Verify_Tstart15ms, SelQIphase, QiMsgTypeCodes, 15))
                    {
                        mIdQIPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(SelQIphase, MsgType.Identification, 1);
                        mCgQIPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(SelQIphase, MsgType.Configuration, 1);
                        mPwQIPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(SelQIphase, MsgType.Power_Control_Hold_off, 1);
                        ObjComm.objhelper.VerifyIdentificationPacket(SubTest_Verify_Pckt_IdentificationPkt, mIdQIPacket);
                        ObjComm.objhelper.VerifyConfigurationPacket(SubTest_Verify_Pckt_ConfigurationPkt, mCgQIPacket);
                        ObjComm.objhelper.VerifyPowerControlHoldOffPacket(SubTest_Verify_Pckt_PowerControlHoldOff, mPwQIPacket, 50);
                        testobj.AddTest(SubTest_Verify_Pckt_IdentificationPkt, true);//3
                        testobj.AddTest(SubTest_Verify_Pckt_PowerControlHoldOff, true);//4
                        testobj.AddTest(SubTest_Verify_Pckt_ConfigurationPkt, true);//5
                    }
                    // Subtest 6 is added whether or not the phase check passed.
                    testobj.AddTest(SubTest_Verify_Pckt_Verify_Tstart15ms, true);//6
                    #endregion

                    #region Find CE=+60 and Measure Rectified Voltage
                    // Looking for Last CE Value +60 message
                    QIMsg lstCE60 = null;
                    QIMsg desiredQIMsg = null;

                    // Scans optCIC's messages in order and stops at the first +60 that qualifies.
                    // For example, CE 0, CE +60, CE 0 qualifies, while CE 5, CE +60, CE 0 does
                    // not.
                    for (int x = 0; x < optCIC.qIMsgs.Count; x++)
                    {
                        // The null-conditional turns a Control Error without a decoded value
                        // element into null, which never equals 60, so that message is passed
                        // over.
                        if ((optCIC.qIMsgs[x].msgType == MsgType.Control_Error) && (ObjComm.objhelper.GetQIdecodedElement(optCIC.qIMsgs[x].iMsgElements, MsgDecodedEnum.Control_Error_Value)?.ParamValue == 60))
                        {
                            // Finds the Control Error before this +60, searching back from the
                            // message's own index.
                            QIMsg PrevCEPkt = ObjComm.objhelper.GetPrevQImessage(optCIC.qIMsgs, false, MsgType.Control_Error, MsgCategory.Any, 0, optCIC.qIMsgs[x].iMsgInd);
                            QIMsg Next2301 = ObjComm.objhelper.GetImmediateQImsg(optCIC.qIMsgs, optCIC.qIMsgs[x], false, MsgDecodedEnum.NEXT_2301_CHECKSUM);
                            // A +60 followed by an EPT power loss, configuration window,
                            // capability confirmation or wake ack message is passed over; the
                            // empty block leaves the scan to continue.
                            if ((Next2301?.msgType == MsgType.TPR_EPT_POWER_LOSS) || (Next2301?.msgType == MsgType.CONFIGURATION_WINDOW_MSG) || (Next2301?.msgType == MsgType.TPR_CAPABILITY_CONFIRMATION_PACKET) || (Next2301?.msgType == MsgType.TPR_WAKE_ACK_PACKET))
                            { }
                            else
                            {
                                // Guards the x + 1 index below, so a +60 that is the last message
                                // in the phase is never accepted.
                                if (x + 1 < optCIC.qIMsgs.Count)
                                {
                                    // The next Control Error is searched from the following
                                    // message's index, so the +60 itself is not picked up as its
                                    // own successor.
                                    QIMsg NextCEPkt = ObjComm.objhelper.GetNextQImessage(optCIC.qIMsgs, false, MsgType.Control_Error, MsgCategory.Any, 0, optCIC.qIMsgs[x + 1].iMsgInd);
                                    if ((PrevCEPkt != null) && (NextCEPkt != null))
                                    {
                                        // Both the Control Error before and the one after must
                                        // carry the value 0. If either is missing or non-zero, the
                                        // scan moves on.
                                        if ((ObjComm.objhelper.VerifyControlErrorExpectedValue(PrevCEPkt, 0)) && (ObjComm.objhelper.VerifyControlErrorExpectedValue(NextCEPkt, 0)))
                                        {
                                            // lstCE60 holds the following 0-valued packet, not a
                                            // +60; subtest 12 reports its start time as the value
                                            // 0 time.
                                            lstCE60 = NextCEPkt;
                                            desiredQIMsg = optCIC.qIMsgs[x];
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The V1 to Vmax subtests are added only when a qualifying +60 was found.
                    // Subtest 12 is added in both cases, as Pass or as Missing.
                    if (desiredQIMsg != null)
                    {
                        // Subtest 12 records two start times: the +60 packet's and that of the 0
                        // packet after it.
                        Subtest_Verify_PWCTRLError.UpdateTestResult(AppFrameWork.TestResult.PASS);
                        Subtest_Verify_PWCTRLError.UpdateTestDesc("Control error packet with value +60 is measured at : " + StaticHelpers.FormatTime(desiredQIMsg.dStartTime), -1);
                        Subtest_Verify_PWCTRLError.UpdateTestDesc("Control error packet with value 0 is measured at : " + StaticHelpers.FormatTime(lstCE60.dStartTime), -1);

                        double min = 0;
                        double max = 0;
                        double maxtime = desiredQIMsg.dStopTime;
                        // These initial values never survive: min, max, mintime and maxtime are
                        // out arguments, so the averaging call below must assign them.
                        double mintime = desiredQIMsg.dStopTime;

                        // Each spot value is averaged over 0.002 around a fixed delay after the
                        // +60 packet's stop time. In seconds, as the "S" in the descriptions
                        // shows, V1 is at +25 ms, V2 at +73 ms and V3 at +173 ms.
                        double v1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, desiredQIMsg.dStopTime + 0.025, 0.002, "");
                        double v2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, desiredQIMsg.dStopTime + 0.073, 0.002, "");
                        double v3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, desiredQIMsg.dStopTime + 0.173, 0.002, "");
                        // The min/max window starts at +0.025 and spans 0.048, ending at +0.073,
                        // so it covers exactly the stretch from the V1 point to the V2 point.
                        FWAppObj.FWHost.RTDataManager.GetAverageValue(2, desiredQIMsg.dStopTime + 0.025, 0.048, out min, out max, out mintime, out maxtime, 10);

                        // Inclusive range: 11.4 V and 12.6 V both pass, while 11.39 V fails.
                        if (v1 < 11.4 || v1 > 12.6)
                            SubTest_VerifyRectifiedVoltage_V1.UpdateTestResult(TestResult.FAIL);
                        else
                            SubTest_VerifyRectifiedVoltage_V1.UpdateTestResult(TestResult.PASS);

                        // Inclusive range of 13 V to 16 V, matching the limit text written into
                        // V2's description.
                        if (v2 < 13 || v2 > 16)
                            SubTest_VerifyRectifiedVoltage_V2.UpdateTestResult(TestResult.FAIL);
                        else
                            SubTest_VerifyRectifiedVoltage_V2.UpdateTestResult(TestResult.PASS);

                        // V3 must be within 2% of V2. With V2 = 15 V, the pass band is 14.7 V to
                        // 15.3 V.
                        if (v3 < (v2 - v2 * 0.02) || (v3 > (v2 + v2 * 0.02)))
                            SubTest_VerifyRectifiedVoltage_V3.UpdateTestResult(TestResult.FAIL);
                        else
                            SubTest_VerifyRectifiedVoltage_V3.UpdateTestResult(TestResult.PASS);

                        // The lowest value between the V1 and V2 points must not dip below V1;
                        // equality passes.
                        if (min < v1)
                            SubTest_VerifyRectifiedVoltage_Vmin.UpdateTestResult(TestResult.FAIL);
                        else
                            SubTest_VerifyRectifiedVoltage_Vmin.UpdateTestResult(TestResult.PASS);

                        // The peak must reach V2 and not overshoot by more than a quarter of the
                        // V2 - V1 rise. With V1 = 12 V and V2 = 15 V, it must be between 15 V and
                        // 15.75 V.
                        if ((max < v2) || (max > (v2 + (v2 - v1) / 4)))
                            SubTest_VerifyRectifiedVoltage_Vmax.UpdateTestResult(TestResult.FAIL);
                        else
                            SubTest_VerifyRectifiedVoltage_Vmax.UpdateTestResult(TestResult.PASS);

                        // The limits printed in these descriptions are recomputed with the same
                        // expressions as the checks above, so both must be changed together.
                        SubTest_VerifyRectifiedVoltage_V1.UpdateTestDesc("Measured Rectified Voltage V1 is " + StaticHelpers.FormatVolt(v1, Units.VOLTS_mV) + " at " + (desiredQIMsg.dStopTime + 0.025).ToString("##.####") + "S , Limits: [11.4V ~ 12.6V]", -1);
                        SubTest_VerifyRectifiedVoltage_V2.UpdateTestDesc("Measured Rectified Voltage V2 is " + StaticHelpers.FormatVolt(v2, Units.VOLTS_mV) + " at " + (desiredQIMsg.dStopTime + 0.073).ToString("##.####") + "S , Limits: [13.0V ~ 16.0V]", -1);
                        SubTest_VerifyRectifiedVoltage_V3.UpdateTestDesc("Measured Rectified Voltage V3 is " + StaticHelpers.FormatVolt(v3, Units.VOLTS_mV) + " at " + (desiredQIMsg.dStopTime + 0.173).ToString("##.####") + "S , Limits: [" + (v2 - v2 * 0.02).ToString("##.####") + "V ~ " + (v2 + v2 * 0.02).ToString("##.####") + "V]", -1);
                        SubTest_VerifyRectifiedVoltage_Vmin.UpdateTestDesc("Measured Rectified Voltage Vmin is " + StaticHelpers.FormatVolt(min, Units.VOLTS_mV) + " at " + mintime.ToString("##.####") + "S , Limits: [>=" + v1.ToString("##.####") + "V]", -1);
                        SubTest_VerifyRectifiedVoltage_Vmax.UpdateTestDesc("Measured Rectified Voltage Vmax is " + StaticHelpers.FormatVolt(max, Units.VOLTS_mV) + " at " + maxtime.ToString("##.####") + "S , Limits: [" + v2.ToString("##.####") + "V ~" + (v2 + (v2 - v1) / 4).ToString("##.####") + "V]", -1);

                        // Each voltage is also stored as a measurement, with its time and value
                        // written as strings.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (desiredQIMsg.dStopTime + 0.025).ToString(), v1.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (desiredQIMsg.dStopTime + 0.073).ToString(), v2.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (desiredQIMsg.dStopTime + 0.173).ToString(), v3.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", mintime.ToString(), min.ToString(), Measurement_Unit.Volt, "None"));
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", maxtime.ToString(), max.ToString(), Measurement_Unit.Volt, "None"));

                        // Each voltage subtest is tied to the +60 packet's global index. V1 to V3
                        // use their sample time as both start and end, and Vmin and Vmax use the
                        // time the extreme was found.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest_VerifyRectifiedVoltage_V1, desiredQIMsg.GlobalPktIndex, desiredQIMsg.dStopTime + 0.025, desiredQIMsg.dStopTime + 0.025);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest_VerifyRectifiedVoltage_V2, desiredQIMsg.GlobalPktIndex, desiredQIMsg.dStopTime + 0.073, desiredQIMsg.dStopTime + 0.073);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest_VerifyRectifiedVoltage_V3, desiredQIMsg.GlobalPktIndex, desiredQIMsg.dStopTime + 0.173, desiredQIMsg.dStopTime + 0.173);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest_VerifyRectifiedVoltage_Vmin, desiredQIMsg.GlobalPktIndex, mintime, mintime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SubTest_VerifyRectifiedVoltage_Vmax, desiredQIMsg.GlobalPktIndex, maxtime, maxtime);

                        // The +60 subtest is added last, after the five voltage subtests, even
                        // though it is numbered 12.
                        testobj.AddTest(SubTest_VerifyRectifiedVoltage_V1, true);//7
                        testobj.AddTest(SubTest_VerifyRectifiedVoltage_V2, true);//8
                        testobj.AddTest(SubTest_VerifyRectifiedVoltage_V3, true);//9
                        testobj.AddTest(SubTest_VerifyRectifiedVoltage_Vmin, true);//10
                        testobj.AddTest(SubTest_VerifyRectifiedVoltage_Vmax, true);//11
                        testobj.AddTest(Subtest_Verify_PWCTRLError, true);//12
                    }
                    else
                    {
                        // Without a qualifying +60, only subtest 12 is added, as Missing, and no
                        // voltages are sampled or stored.
                        Subtest_Verify_PWCTRLError.UpdateTestResult(AppFrameWork.TestResult.Missing);
                        Subtest_Verify_PWCTRLError.UpdateTestDesc("Tester unable to send Control Error Message with Control Error value 60.", -1);
                        testobj.AddTest(Subtest_Verify_PWCTRLError, true);//12
                    }
                    #endregion
                }
                else
                {
                    // When no communications phase with a +60 Control Error exists, subtest 1 is
                    // the only subtest added.
                    SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestResult(AppFrameWork.TestResult.Missing);
                    SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestDesc("Tester could not establish connection to power transfer phase with Control Error value 60,Verify setup and re-run again.", -1);
                    testobj.AddTest(SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC, true);//1
                }
                #endregion

                return qiStatus;
            }
            else
            {
                // The description is set before the result; subtest 1 is recorded as PASS with the
                // reported power noted.
                SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestDesc("Potential Power value should be greater than or equal to 15W, Reported Potential Power is: " + QIHelper.PotentialPowerValue.ToString() + "W", -1);
                SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC.UpdateTestResult(AppFrameWork.TestResult.PASS);

                testobj.AddTest(SubTest_TX_SYSCTRL_POWXFER_LDSTP_TC1b_CIC, true);//1
                return qiStatus;
            }
        }
        /// <summary>
        /// Describes what waitforvalidMsgs in ExecuteTestcase waits for: a single Control Error
        /// element. The two strings are the messages shown to the user once the tester has or has
        /// not entered power transfer.
        /// </summary>
        public StatusMessage AddStatusMsgsTC2a()
        {
            List<StatusMessageElement> arrStatus = new List<StatusMessageElement>();
            // The element watches Control_Error messages; the other constructor arguments are
            // passed as given.
            StatusMessageElement IdStatusElement = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NEXT_2301_CHECKSUM);
            IdStatusElement.strReceivedExpData = "Tester entered Power Transfer Phase";
            IdStatusElement.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            arrStatus.Add(IdStatusElement);

            // The list holds the single element built above; the 4 is passed to StatusMessage as
            // given.
            return new StatusMessage(arrStatus, 4);
        }
        #endregion
    }
}

/*
 * Runs a stepped-load test against a BSUT and then grades the captured packets. The load goes from
 * 240 down to 12 ohms through the shared QI_TesterCommCfg object. ExecuteTestcase does the capture
 * and stores the received messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest
 * must run after it, because it grades only the first stored helper, through ValidateSubtestEPP3.
 * That method cuts the capture down to one EPP phase with GetAppropiatePhasepackets, confirms each
 * load switch from assertion messages, checks control error packets between consecutive loads, and
 * samples the rectified voltage after the final 12 ohm step. AddStatusMsgs_MP1C builds the message
 * sequence the capture waits for, in the same load order the validation later searches.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Per-run state lives in three fields: the comm object, the caller's test details and the list
    /// of captured packet sets. ExecuteTestcase appends to the list and ValidateTest reads only its
    /// first entry, so only the first capture an instance makes is ever graded.
    /// </summary>
    class TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1 : iTestCase
    {
        /// <summary>
        /// Comm object from QI_TesterCommCfg.GetTesterCommCfgObject. The validation code also
        /// reaches objhelper, the timing parameters and m_MeasurementObj through it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Set by the caller through testCase before ExecuteTestcase runs. That method reads TestId
        /// and TestResultObject from it with no null check.
        /// </summary>
        TestCaseDetails testObj = null;
        /// <summary>
        /// Starts empty. ValidateTest reads an empty list as a run that captured nothing, unless
        /// the result was already SKIPPED.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public TD_6_2_16_MP_TX_PERF_POWGUARANT_12W_TC1()
        {
            // Comm object and an empty capture list are set up here, so the properties below never
            // return null until a caller assigns null.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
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

        /// <summary>
        /// Two gates run before any hardware is touched: the DUT profile must be
        /// PROPRIETARY_PROFILE and the potential power must be at least 5 after truncation to int.
        /// Either failure marks the result SKIPPED with a reason, and the capture list stays empty.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool bRetVal = false;
            if (QIHelper._dutProfile == DutProfile.PROPRIETARY_PROFILE)
            {
                // The int cast truncates, so a potential power of 4.9 becomes 4 and the test is
                // skipped, while 5.0 runs.
                if ((int)CommonHelper.potentialPower >= 5)
                {
                    // Start_Service and Stop_Service bracket the run. Stop_Service is reached
                    // whether or not the test case is selected, so an unselected case still opens
                    // and closes the service without capturing.
                    ObjComm.Start_Service(testObj.TestId, null);
                    // This coil type is passed both to StartTestCase_V_1_3 and to the stored
                    // QIvalidationhelper, so the run and its graded data stay tied to the same
                    // coil.
                    CoilType cType = CoilType.WPC_Certification_A11;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts sequence 16 on the primary section; the remaining positional
                        // arguments go to the comm object unchanged.
                        ObjComm.StartTestCase_V_1_3(16, cType, SectionID.Primary, true, true, null, false, -1, true, 0, false, false, -1);
                        // Both operator prompts are issued before the wait below starts collecting
                        // messages.
                        ObjComm.Pol_UserInteractions(TestAction.MOVE_COIL, CoilType.WPC_Certification_A1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.APPLY_LOAD, CoilType.WPC_Certification_A11, true, true);
                        // Passes 10, the five-minute timing value, the firmware update count and
                        // the status sequence. The 10 equals the number of elements
                        // AddStatusMsgs_MP1C builds.
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1C());
                        // Snapshots the received messages with the coil type. This is the only
                        // place a helper is added, and ValidateTest reads index 0.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, cType));
                    }

                    ObjComm.Stop_Service(testObj.TestId, null);
                }
                else
                {
                    // Reached for a proprietary-profile BSUT whose truncated potential power is
                    // below 5.
                    testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testObj.TestResultObject.UpdateTestDesc("Testcase is applicable to BSUT's with Potential Power greater than or equal to 12W");

                }
            }
            else
            {
                // Any profile other than PROPRIETARY_PROFILE lands here, so no service is started.
                testObj.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Base Power Profile BSUT's.");

            }

            return bRetVal;
        }

        /// <summary>
        /// Depends on ExecuteTestcase having run first. With a capture, ValidateSubtestEPP3 adds
        /// all subtests to the result object; without one, a non-skipped run becomes Error.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is graded, even if more than one was added.
                ValidateSubtestEPP3(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the subtests are added, the object's own current result is passed back
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.SKIPPED)
            {
                // Reached when ExecuteTestcase captured nothing. A SKIPPED result set by the gates
                // is kept because the else-if checks for it first.
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");

            }
            return bRetVal;
        }
        /// <summary>
        /// Builds 21 numbered subtest results, each with an index fixed at construction. It fills
        /// them in load order, 240, 120, 82, 42, 27, 20, 16, 14.4 and then 12 ohms, and adds them
        /// to testobj. How far it gets depends on two early gates: phase control validation at 12
        /// V, and a non-empty phase window. Each missing load switch makes its own step and both
        /// neighbouring control error checks Error, and later steps still run.
        /// </summary>
        public bool ValidateSubtestEPP3(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;

            // Indices 1 to 21 follow the test steps. The AddTest order differs: each load step is
            // added right after it is checked, the control error checks follow in one block, and
            // FinalMonitors1 and RectivierVoltage come last.
            QITestResult InitialResToBSUT = new QITestResult("TD 6_2_16 : Establish_Communication_with_BSUT_and_Regulate_Vr(12V) ", 1);
            QITestResult SetTPRLoad240ohms = new QITestResult("TD 6_2_16 : Set TPR to 240ohms Load ", 2);
            QITestResult SetTPRLoad120ohms = new QITestResult("TD 6_2_16 : Set TPR to 120ohms Load", 3);
            QITestResult SetTPRLoad82ohms = new QITestResult("TD 6_2_16 : Set TPR to 82ohms Load", 4);
            QITestResult SetTPRLoad42ohms = new QITestResult("TD 6_2_16 : Set TPR to 42ohms Load", 5);
            QITestResult SetTPRLoad27ohms = new QITestResult("TD 6_2_16 : Set TPR to 27ohms Load", 6);
            QITestResult SetTPRLoad20ohms = new QITestResult("TD 6_2_16 : Set TPR to 20ohms Load", 7);
            QITestResult SetTPRLoad16ohms = new QITestResult("TD 6_2_16 : Set TPR to 16ohms Load", 8);
            QITestResult SetTPRLoad14dot4ohms = new QITestResult("TD 6_2_16 : Set TPR to 14.4ohms Load", 9);
            QITestResult SetTPRLoad12ohms = new QITestResult("TD 6_2_16 : Set TPR to 12ohms Load", 10);

            QITestResult RectivierVoltage = new QITestResult("TD 6_2_16 : Measure rectified voltage Vr", 11);

            // BSUT_Monitors through BSUT_Monitors7 each grade one pair of consecutive loads, from
            // 240→120 up to 14.4→12, in that order.
            QITestResult BSUT_Monitors = new QITestResult("TD 6_2_16 :Verify control error packets", 12);
            QITestResult BSUT_Monitors1 = new QITestResult("TD 6_2_16 :Verify control error packets", 13);
            QITestResult BSUT_Monitors2 = new QITestResult("TD 6_2_16 :Verify control error packets", 14);
            QITestResult BSUT_Monitors3 = new QITestResult("TD 6_2_16 :Verify control error packets", 15);
            QITestResult BSUT_Monitors4 = new QITestResult("TD 6_2_16 :Verify control error packets", 16);
            QITestResult BSUT_Monitors5 = new QITestResult("TD 6_2_16 :Verify control error packets", 17);
            QITestResult BSUT_Monitors6 = new QITestResult("TD 6_2_16 :Verify control error packets", 18);
            QITestResult BSUT_Monitors7 = new QITestResult("TD 6_2_16 :Verify control error packets", 19);

            // FinalMonitors1 grades the control error run after the 12 ohm switch. FinalMonitors
            // grades the span from the message found by GetPrevAssertionMessage to the 240 ohm
            // switch.
            QITestResult FinalMonitors1 = new QITestResult("TD 6_2_16 :Verify control error packets after applying 12 ohms", 20);
            QITestResult FinalMonitors = new QITestResult("TD 6_2_16 :Verify control error packets before applying 240 ohms", 21);


            // Validates the phase controls against 12.0 V, passing 5 and true. If this fails, only
            // InitialResToBSUT is reported, as Error, and none of the other 20 subtests are added.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(InitialResToBSUT, QiPktData.QIPhaseControl, 12.0, 5, true))
            {
                testobj.AddTest(InitialResToBSUT, true);
                // The window is the EPP phase that runs past the 12 ohm assertion; 30 is passed as
                // dmonitortime.
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 12, 30);

                // An empty window reports only SetTPRLoad12ohms, as Error, and skips every load
                // and control error check.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Only air-gap packets, cast to QIMsg, go into this list; every BSUT_Monitors
                    // pair check reads it.
                    var Tx_Monitor_Msgs = new List<QIMsg>();
                    foreach (var TxMsgs in qigarenteedpowermsgs)
                       if ( TxMsgs.msgCategory == MsgCategory.QI_AIRGAP_MSG)
                        Tx_Monitor_Msgs.Add((QIMsg)TxMsgs);



                    // Assertion messages from the same window. Each load lookup below searches
                    // only this windowed list, not the full FWassersionMsgs.
                    var assersionmgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.ASSERTION).Cast<AssersionMsg>().ToList();
                    // Apply 240ohms


                    AssersionMsg m_240ohms = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 240, EloadMode.RESISTIVE);

                    // A found 240 ohm assertion gives PASS with its start time, maps the subtest
                    // to the packet index and start and stop times, and logs a Load Resistance
                    // measurement at that start time. Every later load step repeats this pattern.
                    if (m_240ohms != null)
                    {
                        double dVoltage_240ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_240ohms.dStartTime + 1, 0.5);
                        double dCurrent_240ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_240ohms.dStartTime + 1, 0.5);
                        SetTPRLoad240ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad240ohms.UpdateTestDesc("TPR_MP1C Switched its load to 240ohms at: " + StaticHelpers.FormatTime(m_240ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad240ohms, m_240ohms.GlobalPktIndex, m_240ohms.dStartTime, m_240ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_240ohms.dStartTime.ToString(), "240", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        // Only this step becomes Error. Later steps still run, but the checks that
                        // need the 240 ohm switch report it as not applied.
                        SetTPRLoad240ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad240ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 240ohms." + "verify setup and re-run.");
                    }
                    // Added right after its own check and before the control error block that
                    // depends on it.
                    testobj.AddTest(SetTPRLoad240ohms, true);

                    // Value passed to GetPrevAssertionMessage. It stays 12 unless a packet of type
                    // 0xFF31 is found and half its decoded reading is below 12.
                    double dopfrequency = 12;
                    // Takes the first QI message in the capture whose type code casts to 0xFF31.
                    QIMsg OpfreqMsg = QiPktData.qIMsgs.Find(x => (ushort)x.msgType == 0xFF31);
                    if (OpfreqMsg != null)
                    {
                        double dopfrequency1 = m_ObjComm.objhelper.GetQIdecodedElement(OpfreqMsg.iMsgElements, MsgDecodedEnum.QI_MSG_OP_FREQ_READING).DecodedVal;

                        // Example: a decoded reading of 20 halves to 10, which is below 12, so the
                        // value becomes the squared coil voltage that EnumHelper returns for A11,
                        // divided by 10. A reading of 24 or more halves to at least 12 and leaves
                        // the value at 12.
                        if ((dopfrequency1 / 2) < 12)
                        {
                            // double.Parse runs on the string from EnumHelper, so that string must
                            // be numeric for this branch to complete.
                            dopfrequency = Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.WPC_Certification_A11)), 2) / (dopfrequency1 / 2);
                        }

                    }

                    // Searches the full FWassersionMsgs list rather than the phase window, passing
                    // its count, the 240 ohm load, the value above and 2.
                    var RecMessage = m_ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 240, dopfrequency, 2);

                    if (RecMessage != null)
                    {
                        if (m_240ohms != null)
                        {
                            // This check reads every QI message in the capture, not the windowed
                            // air-gap list used by the pair checks, from RecMessage to the 240 ohm
                            // switch.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(FinalMonitors, QiPktData.qIMsgs, RecMessage, m_240ohms);
                        }
                        else
                        {
                            // A found message but a missing 240 ohm switch is Error, with the load
                            // named as missing.
                            FinalMonitors.UpdateTestDesc("Load 240ohms was not applied");
                            FinalMonitors.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        // When no message is found, this check is Error whatever happened at 240
                        // ohms.
                        FinalMonitors.UpdateTestDesc("Calibration load was not applied");
                        FinalMonitors.UpdateTestResult(TestResult.Error);
                    }



                    // m_100ohms holds the 120 ohm step, and 240 is passed as the load expected
                    // before it. Each later lookup passes the previous step's load in the same
                    // way.
                    AssersionMsg m_100ohms = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 120, EloadMode.RESISTIVE, 240);

                    if (m_100ohms != null)
                    {
                        double dVoltage_120ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_100ohms.dStartTime + 1, 0.5);
                        double dCurrent_120ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_100ohms.dStartTime + 1, 0.5);

                        SetTPRLoad120ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad120ohms.UpdateTestDesc("TPR_MP1C Switched its load to 120ohms at: " + StaticHelpers.FormatTime(m_100ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad120ohms, m_100ohms.GlobalPktIndex, m_100ohms.dStartTime, m_100ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_100ohms.dStartTime.ToString(), "120", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad120ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad120ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 120ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad120ohms, true);

                    // The pair check needs both switches. The earlier load is tested first, so
                    // when both are missing the message names the earlier load.
                    if (m_240ohms != null)
                    {
                        if (m_100ohms != null)
                        {
                            // Grades the control error packets in Tx_Monitor_Msgs between the 240
                            // and 120 ohm switches.
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors, Tx_Monitor_Msgs, m_240ohms, m_100ohms);
                        }
                        else
                        {
                            BSUT_Monitors.UpdateTestDesc("Load 120ohms was not applied");
                            BSUT_Monitors.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        BSUT_Monitors.UpdateTestDesc("Load 240ohms was not applied");
                        BSUT_Monitors.UpdateTestResult(TestResult.Error);
                    }



                    // m_80ohms holds the 82 ohm step and expects 120 before it.
                    AssersionMsg m_80ohms = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 82, EloadMode.RESISTIVE, 120);

                    if (m_80ohms != null)
                    {
                        double dVoltage_82ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_80ohms.dStartTime + 1, 0.5);
                        double dCurrent_82ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_80ohms.dStartTime + 1, 0.5);
                        SetTPRLoad82ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad82ohms.UpdateTestDesc("TPR_MP1C Switched its load to 82ohms at: " + StaticHelpers.FormatTime(m_80ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad82ohms, m_80ohms.GlobalPktIndex, m_80ohms.dStartTime, m_80ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_80ohms.dStartTime.ToString(), "82", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad82ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad82ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 82ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad82ohms, true);

                    // Pairs the 120 and 82 ohm switches with the same earlier-first rule.
                    if (m_100ohms != null)
                    {
                        if (m_80ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors1, Tx_Monitor_Msgs, m_100ohms, m_80ohms);
                        }
                        else
                        {
                            BSUT_Monitors1.UpdateTestDesc("Load 82ohms was not applied");
                            BSUT_Monitors1.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        BSUT_Monitors1.UpdateTestDesc("Load 120ohms was not applied");
                        BSUT_Monitors1.UpdateTestResult(TestResult.Error);
                    }


                    // m_40ohms holds the 42 ohm step and expects 82 before it.
                    AssersionMsg m_40ohms = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 42, EloadMode.RESISTIVE, 82);

                    if (m_40ohms != null)
                    {
                        double dVoltage_42ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_40ohms.dStartTime + 1, 0.5);
                        double dCurrent_42ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_40ohms.dStartTime + 1, 0.5);

                        SetTPRLoad42ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad42ohms.UpdateTestDesc("TPR_MP1C Switched its load to 42ohms at: " + StaticHelpers.FormatTime(m_40ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad42ohms, m_40ohms.GlobalPktIndex, m_40ohms.dStartTime, m_40ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_40ohms.dStartTime.ToString(), "42", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad42ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad42ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 42ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad42ohms, true);

                    // Pairs the 82 and 42 ohm switches.
                    if (m_80ohms != null)
                    {
                        if (m_40ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors2, Tx_Monitor_Msgs, m_80ohms, m_40ohms);
                        }
                        else
                        {
                            BSUT_Monitors2.UpdateTestDesc("Load 42ohms was not applied");
                            BSUT_Monitors2.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors2.UpdateTestDesc("Load 82ohms was not applied");
                        BSUT_Monitors2.UpdateTestResult(TestResult.Error);
                    }



                    // 27 ohm step, with 42 expected before it.
                    AssersionMsg m_Load27 = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 27, EloadMode.RESISTIVE, 42);

                    if (m_Load27 != null)
                    {
                        double dVoltage_27ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_Load27.dStartTime + 1, 0.5);
                        double dCurrent_27ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_Load27.dStartTime + 1, 0.5);

                        SetTPRLoad27ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad27ohms.UpdateTestDesc("TPR_MP1C Switched its load to 27ohms at: " + StaticHelpers.FormatTime(m_Load27.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad27ohms, m_Load27.GlobalPktIndex, m_Load27.dStartTime, m_Load27.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_Load27.dStartTime.ToString(), "27", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad27ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad27ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 27ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad27ohms, true);

                    // Pairs the 42 and 27 ohm switches.
                    if (m_40ohms != null)
                    {
                        if (m_Load27 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors3, Tx_Monitor_Msgs, m_40ohms, m_Load27);
                        }
                        else
                        {
                            BSUT_Monitors3.UpdateTestDesc("Load 27ohms was not applied");
                            BSUT_Monitors3.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors3.UpdateTestDesc("Load 42ohms was not applied");
                        BSUT_Monitors3.UpdateTestResult(TestResult.Error);
                    }


                    // 20 ohm step, with 27 expected before it.
                    AssersionMsg m_Load20 = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 20, EloadMode.RESISTIVE, 27);

                    if (m_Load20 != null)
                    {

                        double dVoltage_20ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_Load20.dStartTime + 1, 0.5);
                        double dCurrent_20ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_Load20.dStartTime + 1, 0.5);
                        SetTPRLoad20ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad20ohms.UpdateTestDesc("TPR_MP1C Switched its load to 20ohms at: " + StaticHelpers.FormatTime(m_Load20.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad20ohms, m_Load20.GlobalPktIndex, m_Load20.dStartTime, m_Load20.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_Load20.dStartTime.ToString(), "20", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad20ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad20ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 20ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad20ohms, true);

                    // Pairs the 27 and 20 ohm switches.
                    if (m_Load27 != null)
                    {
                        if (m_Load20 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors4, Tx_Monitor_Msgs, m_Load27, m_Load20);
                        }
                        else
                        {
                            BSUT_Monitors4.UpdateTestDesc("Load 20ohms was not applied");
                            BSUT_Monitors4.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors4.UpdateTestDesc("Load 27ohms was not applied");
                        BSUT_Monitors4.UpdateTestResult(TestResult.Error);
                    }



                    // 16 ohm step, with 20 expected before it.
                    AssersionMsg m_Load16 = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 16, EloadMode.RESISTIVE, 20);

                    if (m_Load16 != null)
                    {
                        double dVoltage_16ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_Load16.dStartTime + 1, 0.5);
                        double dCurrent_16ohms = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_Load16.dStartTime + 1, 0.5);
                        SetTPRLoad16ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad16ohms.UpdateTestDesc("TPR_MP1C Switched its load to 16ohms at: " + StaticHelpers.FormatTime(m_Load16.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad16ohms, m_Load16.GlobalPktIndex, m_Load16.dStartTime, m_Load16.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_Load16.dStartTime.ToString(), "16", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad16ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad16ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 16ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad16ohms, true);

                    // Pairs the 20 and 16 ohm switches.
                    if (m_Load20 != null)
                    {
                        if (m_Load16 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors5, Tx_Monitor_Msgs, m_Load20, m_Load16);
                        }
                        else
                        {
                            BSUT_Monitors5.UpdateTestDesc("Load 16ohms was not applied");
                            BSUT_Monitors5.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors5.UpdateTestDesc("Load 20ohms was not applied");
                        BSUT_Monitors5.UpdateTestResult(TestResult.Error);
                    }

                    // 14.4 ohm step, with 16 expected before it. The measurement value is written
                    // as the string "14.4".
                    AssersionMsg m_Load14dot4 = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 14.4, EloadMode.RESISTIVE, 16);

                    if (m_Load14dot4 != null)
                    {
                        double dVoltage_14p4 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_Load14dot4.dStartTime + 1, 0.5);
                        double dCurrent_14p4 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_Load14dot4.dStartTime + 1, 0.5);
                        SetTPRLoad14dot4ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad14dot4ohms.UpdateTestDesc("TPR_MP1C Switched its load to 14.4ohms at: " + StaticHelpers.FormatTime(m_Load14dot4.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad14dot4ohms, m_Load14dot4.GlobalPktIndex, m_Load14dot4.dStartTime, m_Load14dot4.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_Load14dot4.dStartTime.ToString(), "14.4", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad14dot4ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad14dot4ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 14.4ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad14dot4ohms, true);

                    // Pairs the 16 and 14.4 ohm switches.
                    if (m_Load16 != null)
                    {
                        if (m_Load14dot4 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors6, Tx_Monitor_Msgs, m_Load16, m_Load14dot4);
                        }
                        else
                        {
                            BSUT_Monitors6.UpdateTestDesc("Load 14.4ohms was not applied");
                            BSUT_Monitors6.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors6.UpdateTestDesc("Load 16ohms was not applied");
                        BSUT_Monitors6.UpdateTestResult(TestResult.Error);
                    }

                    // Final 12 ohm step, with 14.4 expected before it. The window from
                    // GetAppropiatePhasepackets was found with the same two loads.
                    AssersionMsg m_load12 = m_ObjComm.objhelper.GetloadMessage(assersionmgs, 12, EloadMode.RESISTIVE, 14.4);

                    if (m_load12 != null)
                    {
                        double dVoltage_12 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, m_load12.dStartTime + 1, 0.5);
                        double dCurrent_12 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Current, m_load12.dStartTime + 1, 0.5);

                        SetTPRLoad12ohms.UpdateTestResult(TestResult.PASS);
                        SetTPRLoad12ohms.UpdateTestDesc("TPR_MP1C Switched its load to 12ohms at: " + StaticHelpers.FormatTime(m_load12.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRLoad12ohms, m_load12.GlobalPktIndex, m_load12.dStartTime, m_load12.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", m_load12.dStartTime.ToString(), "12", Measurement_Unit.Ohm));
                    }
                    else
                    {
                        SetTPRLoad12ohms.UpdateTestResult(TestResult.Error);
                        SetTPRLoad12ohms.UpdateTestDesc("TPR_MP1C could not switched its load to 12ohms." + "verify setup and re-run.");
                    }
                    testobj.AddTest(SetTPRLoad12ohms, true);

                    // Pairs the 14.4 and 12 ohm switches, the last pair check.
                    if (m_Load14dot4 != null)
                    {
                        if (m_load12 != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(BSUT_Monitors7, Tx_Monitor_Msgs, m_Load14dot4, m_load12);
                        }
                        else
                        {
                            BSUT_Monitors7.UpdateTestDesc("Load 12ohms was not applied");
                            BSUT_Monitors7.UpdateTestResult(TestResult.Error);
                        }

                    }
                    else
                    {
                        BSUT_Monitors7.UpdateTestDesc("Load 14.4ohms was not applied");
                        BSUT_Monitors7.UpdateTestResult(TestResult.Error);
                    }

                    // All control error results are added in one block, FinalMonitors first, so
                    // the report lists them after every load step.
                    testobj.AddTest(FinalMonitors, true);
                    testobj.AddTest(BSUT_Monitors, true);
                    testobj.AddTest(BSUT_Monitors1, true);
                    testobj.AddTest(BSUT_Monitors2, true);
                    testobj.AddTest(BSUT_Monitors3, true);
                    testobj.AddTest(BSUT_Monitors4, true);
                    testobj.AddTest(BSUT_Monitors5, true);
                    testobj.AddTest(BSUT_Monitors6, true);
                    testobj.AddTest(BSUT_Monitors7, true);



                    // The final-load checks run only when the 12 ohm switch was found; otherwise
                    // FinalMonitors1 is Error.
                    if (m_load12 != null)
                    {
                        // Keeps air-gap packets that start after the 12 ohm switch and before the
                        // last windowed packet's stop time, and only those of type Control_Error.
                        // Both comparisons are strict, so a packet starting exactly on either
                        // bound is excluded.
                        var TXrecivedmsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI_AIRGAP_MSG && x.dStartTime > m_load12.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                        // Fewer than 10 control error packets fails before any search for a run.
                        if (TXrecivedmsgs.Count >= 10)
                        {
                            // Looks for a run of 10 consecutive control error values drawn from
                            // -1, 0 and +1. A null or shorter result gives the same FAIL text.
                            var CEmessage = m_ObjComm.objhelper.GetMaxConsitiveCEVal(TXrecivedmsgs, 10, new List<double>() { -1, 0, 1 });
                            if (CEmessage != null)
                            {
                                // PASS needs at least 10 packets in the returned run; only then is
                                // the rectified voltage sampled.
                                if (CEmessage.Count >= 10)
                                {

                                    FinalMonitors1.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 12ohm");
                                    FinalMonitors1.UpdateTestResult(TestResult.PASS);

                                    double dvrecq = 0;
                                    if (m_load12 != null)
                                    {
                                        // The last packet of the run is the anchor for the voltage
                                        // sample.
                                        QIMsg CEmess = CEmessage.Last();
                                        if (CEmess != null)
                                        {
                                            // Averages 0.01 s of data starting 0.04 s before that
                                            // packet, and this reads the rectified voltage channel.
                                            // The 11.4 to 12.6 window is 12 V ± 5%, for example 12
                                            // × 0.95 = 11.4.
                                            dvrecq = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, CEmess.dStartTime - 0.04, 0.01);

                                            // Out-of-range values are marked FAIL.
                                            // The recorded time is the packet start, while the
                                            // description and mapping use the start minus 0.04 s.
                                            if (dvrecq < 11.4 || dvrecq > 12.6)
                                                RectivierVoltage.UpdateTestResult(TestResult.FAIL);
                                            else
                                                RectivierVoltage.UpdateTestResult(TestResult.PASS);
                                            RectivierVoltage.UpdateTestDesc("Measured voltage is " + StaticHelpers.FormatVolt(dvrecq) + " ,at " + StaticHelpers.FormatTime(CEmess.dStartTime - 0.04) + " Limits[11.4v ~ 12.6v]");
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(RectivierVoltage, CEmess.GlobalPktIndex, CEmess.dStartTime - 0.04, CEmess.dStopTime - 0.04);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", CEmess.dStartTime.ToString(), dvrecq.ToString(), Measurement_Unit.Volt));
                                        }
                                        else
                                        {
                                            // Reached only when the run's last element is null;
                                            // the voltage check is then Error.
                                            RectivierVoltage.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            RectivierVoltage.UpdateTestResult(TestResult.Error);
                                        }
                                    }
                                }
                                else
                                {

                                    // A run shorter than 10 is a FAIL, not an Error, because
                                    // packets were received.
                                    FinalMonitors1.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                                    FinalMonitors1.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {

                                FinalMonitors1.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                                FinalMonitors1.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else
                        {

                            // Too few control error packets after the switch gives the same FAIL
                            // text as a too-short run.
                            FinalMonitors1.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 12ohm");
                            FinalMonitors1.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // A missing 12 ohm switch makes this check Error rather than FAIL.
                        FinalMonitors1.UpdateTestDesc("Tester failed to apply 12ohm");
                        FinalMonitors1.UpdateTestResult(TestResult.Error);
                    }
                    testobj.AddTest(FinalMonitors1, true);
                    // RectivierVoltage is updated only on the path where the control error run
                    // passes. In every other path it is added as constructed.
                    testobj.AddTest(RectivierVoltage, true);
                }
                else
                {
                    SetTPRLoad12ohms.UpdateTestResult(TestResult.Error);
                    // SetTPRLoad12ohms is the only subtest added on this path, so the report has
                    // just two entries.
                    SetTPRLoad12ohms.UpdateTestDesc("BSUT removed power signal before applying final 12 ohms load");
                    testobj.AddTest(SetTPRLoad12ohms, true);
                }
            }
            else
            {
                // Only the first subtest is reported when the initial phase control validation
                // fails.
                InitialResToBSUT.UpdateTestResult(TestResult.Error);
                InitialResToBSUT.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 12V ");
                testobj.AddTest(InitialResToBSUT, true);
            }

            return bRetVal;
        }

        /// <summary>
        /// Returns every message in allmgs whose GlobalPktIndex lies within the first QI_EPP_3
        /// phase that has a packet after the Endload assertion. Returns an empty list when that
        /// assertion or such a phase is not found. dmonitortime is not read.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> lMsgs = new List<iMsg>();
            int iStartPkt = 0, iEndPkt = 0;
            // Searches the full FWassersionMsgs list. The previous load is fixed at 14.4 whatever
            // Endload is passed.
            AssersionMsg assStartmsg = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.RESISTIVE, 14.4);
            if (assStartmsg != null)
            {

                // Phases are scanned in list order, and the loop stops at the first EPP3 phase
                // holding any packet later than the assertion.
                for (int p = 0; p < QiPktData.QIPhaseControl.Count; p++)
                {
                    if (QiPktData.QIPhaseControl[p].PhaseType == Phase_Type.QI_EPP_3)
                    {
                        // Find only tests whether the phase reaches past the assertion. The window
                        // below still covers the whole phase, including packets before the switch.
                        QIMsg qIMsg = QiPktData.QIPhaseControl[p].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qIMsg != null)
                        {
                            // First and Last are reached only after Find returned a packet, so the
                            // phase's list is non-empty here.
                            iStartPkt = QiPktData.QIPhaseControl[p].qIMsgs.First().GlobalPktIndex;
                            iEndPkt = QiPktData.QIPhaseControl[p].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }

                // Zero means no phase matched. A phase whose first or last packet index is 0 is
                // treated the same way and gives an empty list.
                if (iStartPkt > 0 && iEndPkt > 0)
                {
                    // The range is inclusive at both ends: with start 100 and end 250, packets 100
                    // and 250 are both kept, in allmgs order.
                    for (int l = 0; l < QiPktData.allmgs.Count; l++)
                    {
                        if (QiPktData.allmgs[l].GlobalPktIndex >= iStartPkt && QiPktData.allmgs[l].GlobalPktIndex <= iEndPkt)
                            lMsgs.Add(QiPktData.allmgs[l]);
                    }

                }
            }
            return lMsgs;
        }
        /// <summary>
        /// Builds the ten-element sequence that waitforvalidMsgs waits on during ExecuteTestcase.
        /// It has one Control_Error element for establishing communication, then nine LOAD_REPLY
        /// elements numbered 2 to 10. Their loads run 240, 120, 82, 42, 27, 20, 16, 14.4 and 12
        /// ohms, the same order ValidateSubtestEPP3 later searches for load switches.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1C()
        {
            // Only the first element defines text for the not-received case; it is also the only
            // one constructed with false as its second argument. Each LOAD_REPLY element carries
            // its load in EloadinOhms and a received message.
            List<StatusMessageElement> s_statmsgelements = new List<StatusMessageElement>() {
                 new StatusMessageElement(AppFrameWork.MsgType.Control_Error, false, 1) { strReceivedExpData ="Tester established Communication with BSUT.", strNotreceivedExpData ="Tester yet to establish Communication with BSUT, please adjust the coil!" },
                new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 2){ EloadinOhms =240, strReceivedExpData ="Tester draws Load of 240 ohms."},
                  new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 3){ EloadinOhms =120, strReceivedExpData ="Tester draws Load of 120 ohms."},
                   new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 4){ EloadinOhms =82, strReceivedExpData ="Tester draws Load of 82 ohms."},
                   new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 5){ EloadinOhms =42, strReceivedExpData ="Tester draws Load of 42 ohms."},
                     new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 6){ EloadinOhms =27, strReceivedExpData ="Tester draws Load of 27 ohms."},
                    new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 7){ EloadinOhms =20, strReceivedExpData ="Tester draws Load of 20 ohms."},
                   new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 8){ EloadinOhms =16, strReceivedExpData ="Tester draws Load of 16 ohms."},
                   new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 9){ EloadinOhms =14.4, strReceivedExpData ="Tester draws Load of 14.4 ohms."},
                    new StatusMessageElement(AppFrameWork.MsgType.LOAD_REPLY, true, 10){ EloadinOhms =12,strReceivedExpData ="Tester draws Load of 12 ohms, Monitor power signal for 120S."},



            };

            // The 10 passed here equals the number of elements in the list above.
            return new StatusMessage(s_statmsgelements, 10);
        }

    }
}

/*
 * Runs and scores a connected-load test for an MP1A coil under spec version v1_3_3.
 * ExecuteTestcase starts the service, drives the tester through a capture and stores what was
 * captured as a QIvalidationhelper. ValidateTest later scores the first stored helper through
 * ValidateSubTest. That method confirms communication with regulation at 5.8, narrows the capture
 * to one calibration-phase window with GetAppropiatePhasepackets, and walks seven pulse-load
 * assertions from 84 down to 4.2 ohms, checking control error packets between neighbouring steps.
 * It ends by requiring ten consecutive control error values in {-1, 0, +1} and a voltage between
 * 5.51 and 6.09. ExecuteTestcase must run first, because ValidateTest reads only the
 * qIvalidationhelpers list it fills.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Shares qIvalidationhelpers between ExecuteTestcase, which appends to it, and ValidateTest,
    /// which reads only its first entry.
    /// </summary>
    internal class MP_TX_PERF_POWGUARANT_8W_TC1 : TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is needed before execution, so the body is empty.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Never blocks execution, because it returns true without checking anything.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // Stays false on every path. The outcome of the run is carried by
            // testCase.TestResultObject and the stored helper, not by this return value.
            bool retVal = false;

            /// Configure Accesssories
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected case is driven. An unselected case still passes through the
            // Start_Service and Stop_Service pair but adds no helper, so ValidateTest finds the
            // list empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the tester on the MP1A coil in section 4A with spec version v1_3_3. The
                // remaining positional arguments are fixed for this case.
                ObjComm.StartTestCase_V_1_3(14, CoilType.MP1A, SectionID.Section_4A, true, true, null, false, -1, true, 0,
                    false, false, -1, QISpecVersion.v1_3_3);

                // Reports the start on the BSUT coil and then the coil replacement, in this order,
                // before any waiting begins.
                ObjComm.Pol_UserInteractions(TestAction.started, CoilType.MP1A_BSUT);
                ObjComm.Pol_UserInteractions(TestAction.Coilreplaced, CoilType.MP1A);
                // Waits on the section 4A monitor interface for the status sequence built by
                // AddStatusMsgs_MP1A, which runs from communication through 84 ohms down to 4.2
                // ohms. The wait is bounded by the five-minute timing parameter.
                ObjComm.waitforvalidMsgs(SectionID.Section_4A_Monitor_Interface, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_MP1A());

                // Stores everything captured as an MP compliance helper for MP1A. ValidateTest
                // scores only the first helper in the list, even if more than one was added.
                qIvalidationhelpers.Add(item: new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MP, CoilType.MP1A));

            }

            // Runs whether or not the case was selected, closing the service opened at the start
            // of the method.
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;

            // An empty list means ExecuteTestcase stored nothing, for example because the case was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest appends its sub-results directly onto TestResultObject.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result left on TestResultObject after the sub-tests back through
                // UpdateTestResult, using its own current value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                // A case that ran but left no helper is reported as NotValidated with a rerun
                // hint. A NOT_EXECUTED case is left untouched.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotValidated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return retVal;
        }

        /// <summary>
        /// Scores one captured run into seventeen numbered sub-results added to testcase. Each load
        /// step is located as a pulse assertion whose previous load is the step before it. Because
        /// of this chaining, a missing step also makes the control error checks on both sides of it
        /// NotValidated. Results are added in this order: communication, the seven load steps, the
        /// seven control error checks, the post-4.2 ohm check, and then the final voltage.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testcase, QIvalidationhelper QiPktData)
        {
            bool retVal = false;
            // The numbers passed as the second constructor argument run from 1 to 17, but the
            // order of AddTest calls differs. For example, cpe84 (17) is added before cpe5p51
            // (10), and sP424Ohm7 (9) is added last.
            QiDataResultsModel.QITestResult soc = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish_Communication_with_BSUT_and_Regulate_Vr(5.8V) ", 1);
            QiDataResultsModel.QITestResult sP424Ohm = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 84ohms Load ", 2);
            QiDataResultsModel.QITestResult sP424Ohm1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 42ohms Load", 3);
            QiDataResultsModel.QITestResult sP424Ohm2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 24ohms Load", 4);
            QiDataResultsModel.QITestResult sP424Ohm3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 11ohms Load", 5);
            QiDataResultsModel.QITestResult sP424Ohm4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 6.8ohms Load", 6);
            QiDataResultsModel.QITestResult sP424Ohm5 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 5.1ohms Load", 7);
            QiDataResultsModel.QITestResult sP424Ohm6 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 4.2ohms Load", 8);
            QiDataResultsModel.QITestResult sP424Ohm7 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measured rectified voltage Vr", 9);

            // These six control error checks share one label and are told apart only by their
            // numbers, 10 to 15. Each covers the interval between two neighbouring load steps,
            // from cpe5p51 (84 to 42 ohms) through cpe427 (5.1 to 4.2 ohms).
            QiDataResultsModel.QITestResult cpe5p51 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 10);
            QiDataResultsModel.QITestResult cpe11p35 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 11);
            QiDataResultsModel.QITestResult cpe2424 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 12);
            QiDataResultsModel.QITestResult cpe8433 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 13);
            QiDataResultsModel.QITestResult cpe5861 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 14);
            QiDataResultsModel.QITestResult cpe427 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets", 15);

            // cpe427a scores the packets after the last load step. cpe84 scores the packets
            // between the calibration assertion and the 84 ohm step.
            QiDataResultsModel.QITestResult cpe427a = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets after applying 4.2 ohms", 16);
            QiDataResultsModel.QITestResult cpe84 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify control error packets before applying 84 ohms", 17);

            // This is the gate for everything else: load steps are examined only if the
            // phase-control data confirm communication with regulation at 5.8. Otherwise soc alone
            // is added, as NotValidated.
            if (ObjComm.objhelper.ValidateBSUT_PTC(soc, QiPktData.QIPhaseControl, 5.8, 5, true, true))
            {
                testcase.AddTest(soc);
                // Limits the rest of the checks to the messages of the first calibration phase
                // that holds a message after the 4.2 ohm assertion (see
                // GetAppropiatePhasepackets).
                List<iMsg> qigarenteedpowermsgs = GetAppropiatePhasepackets(QiPktData, 4.2, dmonitortime: 30);

                // An empty window means no 4.2 ohm assertion following 5.1 ohms was found, or no
                // calibration phase matched. In that case only sP424Ohm6 is added, as
                // NotValidated.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // qiallmsgs holds the QI messages of the window and feeds the control error
                    // checks between neighbouring load steps.
                    List<QIMsg> qiallmsgs = new List<QIMsg>();
                    foreach (var item in qigarenteedpowermsgs)
                        if (item.msgCategory == MsgCategory.QI)
                            qiallmsgs.Add(item as QIMsg);



                    // Holds the assertion messages of the same window, which are searched for each
                    // load step below.
                    List<AssersionMsg> qigarenteedpowermsgs_Assm = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();

                    ///Apply 84ohm load

                    AssersionMsg asr84ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 84.0, EloadMode.Pulse, -1);
                    double dvrMsrd84, drxvoutmsrd84;
                    // The 84 ohm step is looked up with previous load -1, since no step precedes
                    // it. A null result leaves this step NotValidated and also makes cpe84 and
                    // cpe5p51 NotValidated.
                    if (asr84ohms != null)
                    {
                        // Averages real-time data channels 3 and 2 starting at the assertion start
                        // plus 1, with span 0.5. The same offset and span repeat at every later
                        // step.
                        dvrMsrd84 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr84ohms.dStartTime + 1, 0.5);
                        drxvoutmsrd84 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr84ohms.dStartTime + 1, 0.5);
                        // Finding the assertion is enough to pass a load step. The averages read
                        // just above are not compared to any limit.
                        sP424Ohm.UpdateTestResult(TestResult.PASS);
                        sP424Ohm.UpdateTestDesc($"TPR_MP1A Switched its load to 84ohms at: {StaticHelpers.FormatTime(asr84ohms.dStartTime)}");
                        // Links the sub-result to the assertion's global packet index and to its
                        // start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm, asr84ohms.GlobalPktIndex, asr84ohms.dStartTime, asr84ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm.UpdateTestDesc("TPR_MP1A could not switched its load to 84ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm);
                    ///Cal qi
                    double acloadvalue = 4.205;
                    // acloadvalue keeps its default of 4.205 unless a receiver AC calibration
                    // message exists and its decoded percentage is below 8.
                    QIMsg QiWithAc = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.RXACCal);
                    if (QiWithAc != null)
                    {
                        double dac = ObjComm.objhelper.GetQIdecodedElement(QiWithAc.iMsgElements, MsgDecodedEnum.D428_RxACcontrolerror_Percentage_4Q).DecodedVal;
                        if (dac < 8)
                        {
                            // Derives the calibration load as the square of the MP1A coil voltage
                            // divided by the decoded value. For example, a voltage string of 12
                            // and a decoded value of 4 give 144 / 4 = 36.
                            acloadvalue = (Math.Pow(double.Parse(EnumHelper.GetCoilVoltageFromEnum(CoilType.MP1A)), 2) / dac);
                        }
                    }
                    // Looks up a preceding assertion in the helper's full firmware assertion list,
                    // passing the list's count as the position together with 84.0 and acloadvalue.
                    // A null result makes cpe84 NotValidated with the calibration-load
                    // description.
                    AssersionMsg qi427a = ObjComm.objhelper.GetPrevAssertionMessage(QiPktData.FWassersionMsgs, QiPktData.FWassersionMsgs.Count, 84.0, acloadvalue, 2);
                    if (qi427a != null)
                    {
                        // cpe84 is checked against QiPktData.qIMsgs, the helper's full QI list,
                        // while the later checks use the window list qiallmsgs.
                        if (asr84ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe84, QiPktData.qIMsgs, qi427a, asr84ohms);
                        else
                        {
                            cpe84.UpdateTestDesc("Load 84 ohms was not applied");
                            cpe84.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe84.UpdateTestDesc("Calibration load was not applied");
                        cpe84.UpdateTestResult(TestResult.NotValidated);
                    }

                    ///Apply 42.8ohm load

                    AssersionMsg asr42p8ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 42, EloadMode.Pulse, 84);
                    // Each later step passes the previous step's load, so 42 ohms is found only as
                    // a pulse that follows 84 ohms. The same chaining links 24 to 42, 11 to 24,
                    // 6.8 to 11, 5.1 to 6.8 and 4.2 to 5.1.
                    if (asr42p8ohms != null)
                    {
                        double dvrMsrd42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr42p8ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd42 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr42p8ohms.dStartTime + 1, 0.5);
                        sP424Ohm1.UpdateTestResult(TestResult.PASS);
                        sP424Ohm1.UpdateTestDesc($"TPR_MP1A Switched its load to 42ohms at:{StaticHelpers.FormatTime(asr42p8ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm1, asr42p8ohms.GlobalPktIndex, asr42p8ohms.dStartTime, asr42p8ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm1.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm1.UpdateTestDesc("TPR_MP1A could not switched its load to 42ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm1);
                    // Each control error check needs both neighbouring steps. When both are
                    // missing, the description names the earlier load, because the earlier step is
                    // tested first.
                    if (asr84ohms != null)
                    {
                        if (asr42p8ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe5p51, qiallmsgs, asr84ohms, asr42p8ohms);
                        else
                        {
                            cpe5p51.UpdateTestDesc("Load 42ohms was not applied");
                            cpe5p51.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe5p51.UpdateTestDesc("Load 84ohms was not applied");
                        cpe5p51.UpdateTestResult(TestResult.NotValidated);
                    }

                    ///Apply 24ohm load

                    AssersionMsg asr24ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 24, EloadMode.Pulse, 42.0);
                    // Follows the same pattern as the earlier steps: the step passes when its
                    // assertion is found and is NotValidated otherwise.
                    if (asr24ohms != null)
                    {
                        double dvrMsrd24 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr24ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd24 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr24ohms.dStartTime + 1, 0.5);
                        sP424Ohm2.UpdateTestResult(TestResult.PASS);
                        sP424Ohm2.UpdateTestDesc($"TPR_MP1A Switched its load to 24ohms at:{StaticHelpers.FormatTime(asr24ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm2, asr24ohms.GlobalPktIndex, asr24ohms.dStartTime, asr24ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm2.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm2.UpdateTestDesc("TPR_MP1A could not switched its load to 24ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm2);
                    // cpe11p35 covers the interval from the 42 ohm assertion to the 24 ohm
                    // assertion.
                    if (asr42p8ohms != null)
                    {
                        if (asr24ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe11p35, qiallmsgs, asr42p8ohms, asr24ohms);
                        else
                        {
                            cpe11p35.UpdateTestDesc("Load 24ohms was not applied");
                            cpe11p35.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe11p35.UpdateTestDesc("Load 42ohms was not applied");
                        cpe11p35.UpdateTestResult(TestResult.NotValidated);
                    }

                    ///Apply 11ohm load

                    AssersionMsg asr11ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 11, EloadMode.Pulse, 24.0);
                    if (asr11ohms != null)
                    {
                        double dvrMsrd11 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr11ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd11 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr11ohms.dStartTime + 1, 0.5);
                        sP424Ohm3.UpdateTestResult(TestResult.PASS);
                        sP424Ohm3.UpdateTestDesc($"TPR_MP1A Switched its load to 11ohms at:{StaticHelpers.FormatTime(asr11ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm3, asr11ohms.GlobalPktIndex, asr11ohms.dStartTime, asr11ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm3.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm3.UpdateTestDesc("TPR_MP1A could not switched its load to 11ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm3);
                    // cpe2424 covers the interval from the 24 ohm assertion to the 11 ohm
                    // assertion.
                    if (asr24ohms != null)
                    {
                        if (asr11ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe2424, qiallmsgs, asr24ohms, asr11ohms);
                        else
                        {
                            cpe2424.UpdateTestDesc("Load 11ohms was not applied");
                            cpe2424.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe2424.UpdateTestDesc("Load 24ohms was not applied");
                        cpe2424.UpdateTestResult(TestResult.NotValidated);
                    }

                    ///Apply 6.8ohm load

                    AssersionMsg asr6p8ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 6.8, EloadMode.Pulse, 11.0);
                    if (asr6p8ohms != null)
                    {
                        double dvrMsrd6p8 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr6p8ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd6p8 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr6p8ohms.dStartTime + 1, 0.5);
                        sP424Ohm4.UpdateTestResult(TestResult.PASS);
                        sP424Ohm4.UpdateTestDesc($"TPR_MP1A Switched its load to 6.8ohms at:{StaticHelpers.FormatTime(asr6p8ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm4, asr6p8ohms.GlobalPktIndex, asr6p8ohms.dStartTime, asr6p8ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm4.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm4.UpdateTestDesc("TPR_MP1A could not switched its load to 6.8ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm4);
                    // cpe8433 covers the interval from the 11 ohm assertion to the 6.8 ohm
                    // assertion.
                    if (asr11ohms != null)
                    {
                        if (asr6p8ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe8433, qiallmsgs, asr11ohms, asr6p8ohms);
                        else
                        {
                            cpe8433.UpdateTestDesc("Load 6.8ohms was not applied");
                            cpe8433.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe8433.UpdateTestDesc("Load 11ohms was not applied");
                        cpe8433.UpdateTestResult(TestResult.NotValidated);
                    }
                    ///Apply 5.1ohm load

                    AssersionMsg asr5p1ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 5.1, EloadMode.Pulse, 6.8);
                    if (asr5p1ohms != null)
                    {
                        double dvrMsrd5p1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr5p1ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd5p1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr5p1ohms.dStartTime + 1, 0.5);
                        sP424Ohm5.UpdateTestResult(TestResult.PASS);
                        sP424Ohm5.UpdateTestDesc($"TPR_MP1A Switched its load to 5.1ohms at:{StaticHelpers.FormatTime(asr5p1ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm5, asr5p1ohms.GlobalPktIndex, asr5p1ohms.dStartTime, asr5p1ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm5.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm5.UpdateTestDesc("TPR_MP1A could not switched its load to 5.1ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm5);
                    // cpe5861 covers the interval from the 6.8 ohm assertion to the 5.1 ohm
                    // assertion.
                    if (asr6p8ohms != null)
                    {
                        if (asr5p1ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe5861, qiallmsgs, asr6p8ohms, asr5p1ohms);
                        else
                        {
                            cpe5861.UpdateTestDesc("Load 5.1ohms was not applied");
                            cpe5861.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe5861.UpdateTestDesc("Load 6.8ohms was not applied");
                        cpe5861.UpdateTestResult(TestResult.NotValidated);
                    }

                    ///Apply 4.2ohm load

                    AssersionMsg asr402ohms = ObjComm.objhelper.GetloadMessage(qigarenteedpowermsgs_Assm, 4.2, EloadMode.Pulse, 5.1);
                    // Uses the same target and previous load that GetAppropiatePhasepackets used
                    // on the full assertion list, but here the search covers only the window's
                    // assertions.
                    if (asr402ohms != null)
                    {
                        double dvrMsrd402 = FWAppObj.FWHost.RTDataManager.GetAverageValue(3, asr402ohms.dStartTime + 1, 0.5);
                        double drxvoutmsrd402 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr402ohms.dStartTime + 1, 0.5);
                        sP424Ohm6.UpdateTestResult(TestResult.PASS);
                        sP424Ohm6.UpdateTestDesc($"TPR_MP1A Switched its load to 4.2ohms at:{StaticHelpers.FormatTime(asr402ohms.dStartTime)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm6, asr402ohms.GlobalPktIndex, asr402ohms.dStartTime, asr402ohms.dStopTime);
                    }
                    else
                    {
                        sP424Ohm6.UpdateTestResult(TestResult.NotValidated);
                        sP424Ohm6.UpdateTestDesc("TPR_MP1A could not switched its load to 4.2ohms.verify setup and re-run.");
                    }
                    testcase.AddTest(sP424Ohm6);
                    // cpe427 covers the interval from the 5.1 ohm assertion to the 4.2 ohm
                    // assertion.
                    if (asr5p1ohms != null)
                    {
                        if (asr402ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(cpe427, qiallmsgs, asr5p1ohms, asr402ohms);
                        else
                        {
                            cpe427.UpdateTestDesc("Load 4.2 ohms was not applied");
                            cpe427.UpdateTestResult(TestResult.NotValidated);
                        }
                    }
                    else
                    {
                        cpe427.UpdateTestDesc("Load 5.1ohms was not applied");
                        cpe427.UpdateTestResult(TestResult.NotValidated);
                    }


                    ///Test Result 

                    testcase.AddTest(cpe84);
                    // The seven control error results are added together after all the load steps,
                    // in the order of the intervals they cover, starting with cpe84.
                    testcase.AddTest(cpe5p51);
                    testcase.AddTest(cpe11p35);
                    testcase.AddTest(cpe2424);
                    testcase.AddTest(cpe8433);
                    testcase.AddTest(cpe5861);
                    testcase.AddTest(cpe427);
                    // Without a 4.2 ohm assertion, cpe427a is set to NotValidated, and sP424Ohm7
                    // is still added below without being updated here.
                    if (asr402ohms != null)
                    {
                        // Keeps QI messages that start after the 4.2 ohm assertion and before the
                        // stop time of the window's last message, then keeps only control error
                        // packets. Fewer than 10 such packets fail cpe427a without any search.
                        List<QIMsg> qigarenteedpowermsgs427 = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > asr402ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.CEP);
                        if (qigarenteedpowermsgs427.Count >= 10)
                        {
                            List<double> ced = new List<double> { -1, 0, 1 };
                            // Requests a run of 10 consecutive control error packets whose values
                            // are -1, 0 or +1. A null result, or one with fewer than 10 packets,
                            // fails cpe427a.
                            List<QIMsg> passlist = ObjComm.objhelper.GetMaxConsitiveCEVal(qigarenteedpowermsgs427, 10, ced);
                            if (passlist != null)
                            {
                                if (passlist.Count >= 10)
                                {
                                    // The timing spans from the first to the last packet of the
                                    // run, indexed by the last packet.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(cpe427a, passlist.Last().GlobalPktIndex, passlist.First().dStartTime, passlist.Last().dStopTime);
                                    cpe427a.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 4.2ohm");
                                    cpe427a.UpdateTestResult(TestResult.PASS);
                                    double dmvrmsrd = 0;
                                    if (asr402ohms != null)
                                    {
                                        QIMsg QImswthge = passlist.Last();
                                        if (QImswthge != null)
                                        {
                                            // Averages channel 2 over a 0.01 span that starts
                                            // 0.040 before the last packet of the run.
                                            dmvrmsrd = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QImswthge.dStartTime - 0.040, 0.01);
                                            // The limits are 5.8 plus or minus 5 percent: 5.8 ×
                                            // 0.95 = 5.51 and 5.8 × 1.05 = 6.09. A reading of 5.50
                                            // falls outside and gives NotValidated rather than
                                            // FAIL.
                                            if (dmvrmsrd < (5.51 - 0.0) || dmvrmsrd > (6.09 - 0.0))
                                                sP424Ohm7.UpdateTestResult(TestResult.NotValidated);
                                            else
                                                sP424Ohm7.UpdateTestResult(TestResult.PASS);

                                            sP424Ohm7.UpdateTestDesc(strTesDesc: $"Measured voltage is {StaticHelpers.FormatVolt(dmvrmsrd)} ,at {StaticHelpers.FormatTime(QImswthge.dStartTime - 0.040)} Limits[5.51v ~ 6.09v]");
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(sP424Ohm7, QImswthge.GlobalPktIndex, QImswthge.dStartTime - 0.040, QImswthge.dStopTime - 0.040);
                                            // Records the reading as a rectifier voltage
                                            // measurement, keyed by the last packet's start time.
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Vrectifier, QImswthge?.dStartTime.ToString(), dmvrmsrd, Measurement_Unit.Volt));
                                        }
                                        else
                                        {
                                            sP424Ohm7.UpdateTestDesc("BSUT could not regulate voltage at Final load");
                                            sP424Ohm7.UpdateTestResult(TestResult.NotValidated);
                                        }
                                    }
                                }
                                else
                                {
                                    // This description is shared with the null-result and
                                    // fewer-than-10-packets cases, so the report cannot tell the
                                    // three apart.
                                    cpe427a.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm");
                                    cpe427a.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                cpe427a.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm");
                                cpe427a.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            cpe427a.UpdateTestDesc("Tester failed to send 10 Control Error packets with -1, 0, +1 after applying 4.2ohm");
                            cpe427a.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        cpe427a.UpdateTestDesc("Tester failed to apply 4.2ohm");
                        cpe427a.UpdateTestResult(TestResult.NotValidated);
                    }
                    testcase.AddTest(cpe427a);
                    // sP424Ohm7 is added in every branch below the window check, including those
                    // where cpe427a failed and sP424Ohm7 was never updated.
                    testcase.AddTest(sP424Ohm7);
                }
                else
                {
                    // Empty window: only the 4.2 ohm step result is added, after soc.
                    sP424Ohm6.UpdateTestResult(TestResult.NotValidated);
                    sP424Ohm6.UpdateTestDesc($"BSUT removed power signal before applying final 4.2 ohms load");
                    testcase.AddTest(sP424Ohm6);
                }
            }
            else
            {
                soc.UpdateTestResult(TestResult.NotValidated);
                soc.UpdateTestDesc($"Tester could not establish communication with BSUT with Vr= 5.8V ");
                testcase.AddTest(soc);
            }

            return retVal;
        }

        /// <summary>
        /// Selects the messages of one calibration phase. It finds the Endload pulse assertion
        /// whose previous load is 5.1, takes the first calibration phase holding a QI message with
        /// a higher global packet index, and returns every message in allmgs whose index lies
        /// between that phase's first and last indices, inclusive. For example, an assertion at
        /// index 500 and a phase covering 420 to 900 that holds 510 return all messages indexed 420
        /// to 900. The list is empty when nothing matches.
        /// </summary>
        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            List<iMsg> retvalue = new List<iMsg>();
            int nStartindex = 0, nEndindex = 0;
            List<AssersionMsg> FwassMsgs = QiPktData.FWassersionMsgs;
            AssersionMsg assStartmsg = ObjComm.objhelper.GetloadMessage(FwassMsgs, Endload, EloadMode.Pulse, 5.1);

            if (assStartmsg != null)
            {
                for (int i = 0; i < QiPktData.QIPhaseControl.Count; i++)
                {
                    if (QiPktData.QIPhaseControl[i].PhaseType == Phase_Type.Calibration_Phase)
                    {
                        // A non-null Find proves the phase's list is non-empty, so First and Last
                        // below have elements to return. The first matching phase wins.
                        QIMsg qiendcal = QiPktData.QIPhaseControl[i].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (qiendcal != null)
                        {
                            nStartindex = QiPktData.QIPhaseControl[i].qIMsgs.First().GlobalPktIndex;
                            nEndindex = QiPktData.QIPhaseControl[i].qIMsgs.Last().GlobalPktIndex;
                            break;
                        }
                    }
                }
                // Zero bounds mean no phase matched. A phase whose first message has global index
                // 0 is also treated as no match.
                if (nStartindex > 0 && nEndindex > 0)
                {
                    // Scans all messages rather than only the phase's QI list, so assertion
                    // messages in the index range are included too. ValidateSubTest needs them to
                    // locate each load step.
                    for (int i = 0; i < QiPktData.allmgs.Count; i++)
                    {
                        if (QiPktData.allmgs[i].GlobalPktIndex >= nStartindex && QiPktData.allmgs[i].GlobalPktIndex <= nEndindex)
                            retvalue.Add(QiPktData.allmgs[i]);

                    }
                }
            }
            return retvalue;
        }
        /// <summary>
        /// Builds the ordered expectations that ExecuteTestcase waits on: first a control error
        /// packet for established communication, then seven load assertions stepping through 84,
        /// 42, 24, 11, 6.8, 5.1 and 4.2 ohms, numbered 1 to 8. Each entry carries the text shown
        /// when it is received, and only the first also has text for when it is not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs_MP1A()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();


            StatusMessageElement element0 = new StatusMessageElement(MsgType.CEP, false, 1, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                strReceivedExpData = "Tester established Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            list.Add(element0);


            // Each load entry sets EloadinOhms to the step's resistance, matching the targets that
            // ValidateSubTest later searches for.
            StatusMessageElement element1 = new StatusMessageElement(MsgType.ASR, true, 2, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 84,
                strReceivedExpData = "Tester draws Load of 84 ohms."
            };
            list.Add(element1);

            StatusMessageElement element2 = new StatusMessageElement(MsgType.ASR, true, 3, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 42,
                strReceivedExpData = "Tester draws Load of 42 ohms."
            };
            list.Add(element2);

            StatusMessageElement element3 = new StatusMessageElement(MsgType.ASR, true, 4, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 24,
                strReceivedExpData = "Tester draws Load of 24 ohms."
            };
            list.Add(element3);

            StatusMessageElement element4 = new StatusMessageElement(MsgType.ASR, true, 5, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 11,
                strReceivedExpData = "Tester draws Load of 11 ohms."
            };
            list.Add(element4);

            StatusMessageElement element5 = new StatusMessageElement(MsgType.ASR, true, 6, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 6.8,
                strReceivedExpData = "Tester draws Load of 6.8 ohms."
            };
            list.Add(element5);

            StatusMessageElement element6 = new StatusMessageElement(MsgType.ASR, true, 7, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 5.1,
                strReceivedExpData = "Tester draws Load of 5.1 ohms."
            };
            list.Add(element6);
            // The final entry's text asks to monitor the power signal for 120 S. ValidateSubTest's
            // post-4.2 ohm check examines the packets that follow this step.
            StatusMessageElement element7 = new StatusMessageElement(MsgType.ASR, true, 8, MsgDecodedEnum.DB26_MajorVersion_1L)
            {
                EloadinOhms = 4.2,
                strReceivedExpData = "Tester draws Load of 4.2 ohms, Monitor power signal for 120S."
            };
            list.Add(element7);

            // The count 8 matches the eight elements added above, so adding or removing a step
            // means updating both.
            return new StatusMessage(list, 8);

        }
    }
}

/*
 * Runs one tester session against the BSUT with the TPR coil selected and a status display for an
 * 820 ohm load, then grades the captured Qi packets. ExecuteTestcase calls RUN_6_2_18, which can
 * restart itself and stores one QIvalidationhelper per attempt. The icount field ties each attempt
 * to its own capture service name, and the stop and rename calls rely on it. ValidateTest runs
 * afterwards and passes the first stored helper to ValidateSubTest. ValidateSubTest fills numbered
 * sub-results: power transfer reached, 820 ohm load switch found, Vr up to 11 V before the switch,
 * positive control error count after it, and Vr up to 14 V after it.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using AppFrameWork;
    using QiDataResultsModel;

    internal class PTX_POW_OVP_BPP_Maximum_Power : TCExecutionAbstract
    {
        /// <summary>
        /// Only ever incremented in the shown code, so each run and each retry gets a distinct
        /// suffix on the service and capture name.
        /// </summary>
        private int icount = 0;

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return (true);
        }

        /// <summary>
        /// Returns false on every path; the outcome is carried by testCase.TestResultObject
        /// instead.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retType = (false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                RUN_6_2_18();

                if (CommonHelper.IsSkip_testCase)
                {
                    CommonHelper.IsTestcasesavin = false;
                    // A skipped run also turns off the fixed slow increment that RUN_6_2_18 turned
                    // on.
                    ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(false, false);
                }

                // icount now holds the value from the last retry, so only that attempt's service
                // name is stopped here.
                ObjComm.Stop_Service(testCase.TestId + icount.ToString());
            }

            return (retType);
        }

        public override bool ValidateTest()
        {
            bool retType = (false);

            // Must use the same icount as ExecuteTestcase so the capture it renames to the plain
            // TestId is the one just stopped.
            ObjComm.ChangeLastSignalCapturename(testCase.TestId + icount.ToString(), testCase.TestId);

            // Helpers are added only by RUN_6_2_18; with none, any result other than NOT_EXECUTED
            // is turned into Error.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testcase = testCase.TestResultObject;

                // A user skip is reported as NOT_EXECUTED and the packets are not graded.
                if (testcase.TestResult == TestResult.TEST_RESULT_USER_SKIP)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                    testCase.TestResultObject.UpdateTestDesc("User Skipped the Testcase.");
                }
                else
                    ValidateSubTest(testcase, qIvalidationhelpers[0]);
            }
            else if (testCase.TestResultObject.TestResult != TestResult.NOT_EXECUTED)
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return (retType);
        }

        public override bool ValidateSubTest(QITestResult testcase, QIvalidationhelper QiPktData)
        {
            bool retType = (false);

            // Sub-results are numbered 1 to 5 and each is added with AddTest only once it gets an
            // outcome, so steps after a missing phase or load switch never appear.
            QITestResult testResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
            QITestResult testResult2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 820_Ohms Load", 2);
            QITestResult testResult3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vr while applying 820Ohm load", 3);
            QITestResult testResult4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error Packets", 4);
            QITestResult testResult5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Monitor Vr while adjusting coil", 5);

            QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);

            if (PowerTransferPhase != null)
            {
                testResult1.UpdateTestResult(TestResult.PASS);
                testcase.AddTest(testResult1, true);

                //Load switch msgs of 820Ohm
                AssersionMsg loadSwitchMsgs = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820.0);

                if (loadSwitchMsgs != null)
                {
                    double dlatestVr = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                3,
                                                loadSwitchMsgs.dStartTime + 1, 0.5);
                    double dlatestVp = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                                2,
                                                loadSwitchMsgs.dStartTime + 1, 0.5);

                    // Ties sub-result 2 to the load switch packet's index and time span so the
                    // report can point at it.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testResult2, loadSwitchMsgs.GlobalPktIndex, loadSwitchMsgs.dStartTime, loadSwitchMsgs.dStopTime);
                    testResult2.UpdateTestResult(TestResult.PASS);
                    testcase.AddTest(testResult2, true);

                    #region check for Vr after loadswitching to 820Ohm
                    double dlatestVrafterswitch = 0;
                    QITestResult testResultdummy = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : dummy", 6);
                    // Finds the next SPP after the first packet of the phase, stopping at
                    // End_Power_Transfer; its start time is the lower bound of the Vr window
                    // below.
                    QIMsg TenmsafteroneSPP = ObjComm.objhelper.GetNextMsg(testResultdummy, PowerTransferPhase.qIMsgs, PowerTransferPhase.qIMsgs.First(),
                                                                          MsgType.SPP, MsgDecodedEnum.SPP_BYTE0, 2, new List<MsgType> { MsgType.End_Power_Transfer });
                    // Despite its name, this list holds the phase's REC packets.
                    List<QIMsg> SPPmsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PowerTransferPhase.qIMsgs, MsgType.REC);

                    foreach (QIMsg msg in SPPmsgs)
                    {
                        // Only REC packets between that SPP and the load switch are checked. If no
                        // SPP was found, comparing with a null time is false, so no packet is
                        // checked and sub-result 3 passes.
                        if (msg.dStartTime < loadSwitchMsgs.dStartTime && msg.dStartTime > TenmsafteroneSPP?.dStartTime)
                        {
                            // Samples channel 2 over 0.01 starting 0.1 after the packet ends; this
                            // value is not rounded, so 11.001 already counts as over 11.
                            dlatestVrafterswitch =
                                FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg.dStopTime + 0.1, 0.01);
                            if (dlatestVrafterswitch > 11.0)
                            {
                                testResult3.UpdateTestDesc(string.Format("BSUT exceeded 11V measured Vr is {0} at {1}",
                                    dlatestVrafterswitch.FormatVolt(), (msg.dStartTime + 0.01).FormatTime()));
                                testResult3.UpdateTestResult(TestResult.Error);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testResult3, loadSwitchMsgs.GlobalPktIndex, msg.dStartTime, msg.dStartTime);

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MAX_VRECT_SPP,
                                        $"{msg?.dStartTime}", dlatestVrafterswitch, Measurement_Unit.Volt, Measurement_Unit_Prefix.BASE));

                                testcase.AddTest(testResult3, true);
                                break;
                            }
                        }
                    }

                    // Error can only have been set by the loop's break path, so any other state
                    // means no sample went over 11.
                    if (testResult3.TestResult != TestResult.Error)
                    {
                        testResult3.UpdateTestResult(TestResult.PASS);
                        testResult3.UpdateTestDesc("BSUT doesnot exceeded 11V while switching to 820Ohm.");
                        testcase.AddTest(testResult3, true);
                    }
                    #endregion

                    #region check for Control Error packets
                    //Checking for Control error packets after 820ohn loadswitching
                    List<QIMsg> RECErrormsgs = PowerTransferPhase.qIMsgs.FindAll(x => x.msgType == MsgType.REC);
                    List<QIMsg> positiveErrormsgs = new List<QIMsg>();
                    List<QIMsg> PowerTransferPhasemsgs = PowerTransferPhase.qIMsgs;

                    foreach (QIMsg msg in RECErrormsgs)
                    {
                        // Uses packet order rather than time, so only REC packets logged after the
                        // load switch packet are counted.
                        if (msg.iMsgInd > loadSwitchMsgs.iMsgInd)
                        {
                            var ControlError = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.REC_CT_BYTE0);
                            // A missing decoded element counts as not positive.
                            bool isPositive = ControlError?.DecodedVal > 0;
                            if (isPositive)
                                positiveErrormsgs.Add(msg);
                        }
                    }

                    // For example, 600 positive packets pass and 599 give Error; negative or zero
                    // control errors never count.
                    if (positiveErrormsgs.Count >= 600)
                        testResult4.UpdateTestResult(TestResult.PASS);
                    else
                        testResult4.UpdateTestResult(TestResult.Error);

                    testResult4.UpdateTestDesc("Tester sent " + positiveErrormsgs.Count + " Positive valued Control error packets");
                    testcase.AddTest(testResult4, true);
                    #endregion

                    #region Check for Vr after adjusting coil

                    // Every packet type after the switch is sampled here, not only REC packets,
                    // and the first reading over 14 V ends the scan.
                    foreach (QIMsg msg in PowerTransferPhasemsgs)
                    {
                        if (msg.dStartTime > loadSwitchMsgs.dStartTime)
                        {
                            dlatestVrafterswitch =
                             FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg.dStopTime + 0.1, 0.01);
                            // Rounding to two places means 14.004 becomes 14.00 and passes, while
                            // 14.006 becomes 14.01 and fails.
                            dlatestVrafterswitch = Math.Round(dlatestVrafterswitch, 2);

                            if (dlatestVrafterswitch > 14.0)
                            {
                                testResult5.UpdateTestDesc(string.Format("BSUT exceeded 14V measured Vr is {0} at {1}",
                                    dlatestVrafterswitch.FormatVolt(), (msg.dStartTime + 0.01).FormatTime()));
                                testResult5.UpdateTestResult(TestResult.FAIL);
                                testcase.AddTest(testResult5, true);

                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MAX_VRECT_SPP,
                                        $"{msg?.dStopTime + 0.1}", dlatestVrafterswitch, Measurement_Unit.Volt, Measurement_Unit_Prefix.BASE));
                                break;
                            }
                        }
                    }

                    // FAIL is set only in the loop above, so reaching here with any other state
                    // means every sample stayed at or under 14 V.
                    if (testResult5.TestResult != TestResult.FAIL)
                    {
                        testResult5.UpdateTestResult(TestResult.PASS);
                        testResult5.UpdateTestDesc("BSUT doesnot exceeded 14V through out the test.");
                        testcase.AddTest(testResult5, true);
                    }

                    #endregion
                }
                else
                {
                    // Without the load switch packet, sub-results 3 to 5 are never added.
                    testResult2.UpdateTestResult(TestResult.Error);
                    testResult2.UpdateTestDesc("TPR_1E could not switched its load to 820 ohms.verify setup and re-run.");
                    testcase.AddTest(testResult2, true);
                }
            }
            else
            {
                // Used when no power transfer phase was found in the usual way; it looks for one
                // tied to the 820 ohm load, passing 0 and 10 as given.
                PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 10, 820.0);
                if (PowerTransferPhase != null)
                {
                    // Samples channel 2 over 0.01 starting 0.02 before the last packet of that
                    // phase.
                    double dlatestVrafterswitch = FWAppObj.FWHost.RTDataManager.GetAverageValue(2,
                                                                                                PowerTransferPhase.qIMsgs.Last().dStartTime - 0.02, 0.01);
                    dlatestVrafterswitch = Math.Round(dlatestVrafterswitch, 2);
                    if (dlatestVrafterswitch > 14.0)
                    {
                        testResult1.UpdateTestDesc(string.Format("BSUT exceeded 14V measured Vr is {0} at {1}",
                                      dlatestVrafterswitch.FormatVolt(), (PowerTransferPhase.qIMsgs.Last().dStartTime - 0.01).FormatTime()));
                        testResult1.UpdateTestResult(TestResult.FAIL);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MAX_VRECT_SPP,
                                        $"{PowerTransferPhase?.qIMsgs?.Last()?.dStartTime - 0.02}", dlatestVrafterswitch, Measurement_Unit.Volt, Measurement_Unit_Prefix.BASE));
                    }
                    else
                    {
                        // In this path a reading at or below 14 V is reported as Error, not PASS.
                        testResult1.UpdateTestResult(TestResult.Error);
                        testResult1.UpdateTestDesc("Tester unable to send 600 Control error packets in final step");
                    }
                }
                else
                {
                    // Two descriptions are set in a row; what the report keeps depends on
                    // UpdateTestDesc.
                    testResult1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with 600 Control error packets");
                    testResult1.UpdateTestDesc("TPR failed to switch 820 Ohm");
                    testResult1.UpdateTestResult(TestResult.Error);
                }
                // Every fallback outcome is reported only through sub-result 1.
                testcase.AddTest(testResult1, true);
            }
            return retType;
        }

        /// <summary>
        /// Builds the status display used while waiting for packets: a REC entry with texts for
        /// received and not yet received, and an entry that shows the 820 ohm load once reached.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> list = new List<StatusMessageElement>();

            StatusMessageElement ping = new StatusMessageElement(MsgType.REC, false, 1);
            ping.strReceivedExpData = "Tester established Communication with BSUT.";
            ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            list.Add(ping);

            StatusMessageElement Load = new StatusMessageElement(MsgType.UNDEF, true, 2);
            Load.EloadinOhms = 820.0;
            Load.strReceivedExpData = "Tester draws Load of 820 ohms.";
            list.Add(Load);

            return (new StatusMessage(list, 3));
        }

        /// <summary>
        /// Starts a fresh capture service for this attempt, resets the tester, selects the TPR
        /// coil, enables the fixed slow increment and prompts the coil swap before waiting for
        /// packets.
        /// </summary>
        public bool RUN_6_2_18()
        {
            bool retType = (false);
            // Incremented before Start_Service, so the first attempt uses suffix 1.
            icount += 1;

            ObjComm.Start_Service(testCase.TestId + icount.ToString());
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TPR, true, true);
            ObjComm.objTester.ObjTesterAPI.CEFixedSlowIncreamenetEnable(true, false);

            ObjComm.StartTestCase_V_1_3(18);

            ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CoilType.GUT, true, true);
            ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.TPR, true, true);

            // A true result restarts the whole sequence recursively, which increments icount and
            // opens a new service each time.
            if (ObjComm.waitforvalidMsgs_5_4_10(10, ObjComm.QITimingParameters._5_MinutesDelay,
                ObjComm.iFWmsupdateCount, 600, AddStatusMsgs(), testCase.TestId, icount))
                RUN_6_2_18();

            // Runs after any recursive call returns, so the innermost (last) attempt adds its
            // helper first and becomes index 0, which ValidateTest grades. Each outer attempt
            // appends its own helper afterwards.
            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.TPR));

            return (retType);
        }
    }
}

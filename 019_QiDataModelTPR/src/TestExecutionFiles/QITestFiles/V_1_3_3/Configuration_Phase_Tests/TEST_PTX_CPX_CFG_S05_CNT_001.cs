/*
 * Runs one configuration-phase test case on the SXT coil and grades how the BSUT reacts after the
 * tester sends a configuration packet. ExecuteTestcase drives the tester, waits for messages and
 * stores the capture as a QIvalidationhelper in qIvalidationhelpers. ValidateTest then passes the
 * first stored helper to ValidateSubTest, so ExecuteTestcase must run first. ValidateSubTest
 * checks the configuration packet and then measures T_terminate against a 28 ms limit. That gap
 * runs from the end of the configuration packet to a later Ctrl_12 packet, a Ctrl_05 packet in a
 * following recognition phase, or a coil-voltage crossover. Its outcomes go into the case's result
 * object as child tests, and the measured times go into m_MeasurementObj.
 */
using AppFrameWork;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Test case class whose methods the framework calls in turn: the pre-checks, then execution,
    /// then validation.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_CNT_001 : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// Always returns true, so validation is never skipped by this check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Starts the service for this test id and stops it again whether or not the case is
        /// selected; only a selected case captures messages.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool ExecutionDone = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected case adds no helper, so ValidateTest later finds an empty list and
            // reports Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(AddToList, CoilType.SXT, SectionID.Configuration_and_Measurement);
                // Polling on the SXT coil is broken and then started again before the wait for
                // messages begins.
                ObjComm.Pol_UserInteractions(TestAction.BreakPolling, CoilType.SXT);
                ObjComm.Pol_UserInteractions(TestAction.StartPolling, CoilType.SXT);
                // Passes the status messages from AddStatusMsgs, so the operator sees whether the
                // tester has sent the configuration packet yet.
                ObjComm.waitforvalidMsgs(0x0A, 0xb4, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated message snapshot as a single helper; validation reads only
                // index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.SXT));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return ExecutionDone;
        }

        public override bool ValidateTest()
        {
            bool retstatus = false;
            // An empty list means nothing was captured, so the result becomes Error with a setup
            // hint instead of a pass or fail.
            if (qIvalidationhelpers.Count > 0)
            {
                retstatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the result object's current TestResult after ValidateSubTest has added
                // its child tests.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retstatus;
        }
        /// <summary>
        /// Each branch adds ConfigurationTest, Tterminate or both to qITest, so the case's result
        /// holds whatever this method managed to grade.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testresult = false;
            try
            {
                QITestResult ConfigurationTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double termintetime = 0;
                // A null phase means the BSUT never reached the identification and configuration
                // phase, which is reported as Error rather than FAIL.
                QIPhaseControl BSUT_Configuration_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (BSUT_Configuration_phase != null)
                {
                    QIMsg CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(BSUT_Configuration_phase, MsgType.Configuration);
                    if (CFG != null)
                    {
                        // The verification writes its outcome into ConfigurationTest, which is
                        // added to the case before any timing is checked.
                        ObjComm.objhelper.VerifyConfigurationPacket(ConfigurationTest, CFG, 1);

                        qITest.AddTest(ConfigurationTest, true);
                        // Takes the first Ctrl_12 message that starts after the configuration
                        // packet starts. Example: CFG stops at 1.000 s and Ctrl_12 starts at 1.020
                        // s, so T_terminate is 0.020 s (20 ms), which passes.
                        AssersionMsg QT_12_PKT = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Ctrl_12 && x.dStartTime > CFG.dStartTime); // Ctrl_12
                        if (QT_12_PKT != null)
                        {
                            termintetime = QT_12_PKT.dStartTime - CFG.dStopTime;
                            // Times are in seconds and the limit is inclusive, so exactly 0.028 s
                            // passes.
                            if (termintetime <= 0.028)
                            {
                                Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(termintetime, Units.mS) + " Limit is <=28 mS");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, QT_12_PKT.GlobalPktIndex, QT_12_PKT.dStartTime, CFG.dStopTime);
                                // The value is stored in milliseconds (seconds × 1000 with the
                                // milli prefix), stamped with the Ctrl_12 start time.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPTerminate, QT_12_PKT?.dStartTime.ToString(), termintetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                Tterminate.UpdateTestResult(TestResult.PASS);
                                qITest.AddTest(Tterminate, true);

                            }
                            else
                            {

                                // With the Ctrl_12 reply too late, the packet time is discarded
                                // and T_terminate is taken from the coil-voltage channel from
                                // CFG.dStopTime onward.
                                double avg = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)ChannelType.CoilVoltage, CFG.dStopTime, 0.00001,"");
                                double crossingtime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((uint)ChannelType.CoilVoltage, CFG.dStopTime, 0.2, 1,false);
                                // A positive average means the coil voltage is still present at
                                // the end of the packet, so the crossover time gives T_terminate.
                                // Example: a crossover at 1.035 s after a stop at 1.000 s gives 35
                                // ms, which fails.
                                if (avg > 0)
                                {
                                    termintetime = crossingtime - CFG.dStopTime;
                                    // The measurement is recorded before the pass/fail decision,
                                    // so both outcomes log it.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPTerminate, CFG?.dStopTime.ToString(), termintetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                    if (termintetime > 0.028)
                                    {
                                        Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(termintetime, Units.mS) + " Limit is <=28 mS");
                                        Tterminate.UpdateTestResult(TestResult.FAIL);
                                      
                                    }
                                    else
                                    {
                                        Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(termintetime, Units.mS) + " Limit is <=28 mS");
                                        Tterminate.UpdateTestResult(TestResult.PASS);
                                    }
                                    // No reply packet marks the end here, so the result is mapped
                                    // to the configuration packet's index and the crossover time.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, CFG.GlobalPktIndex, crossingtime, CFG.dStopTime);
                                    qITest.AddTest(Tterminate, true);
                                }
                                else
                                {
                                    // A non-positive average is graded PASS with T_terminate set
                                    // to zero, as the description says the coil voltage had
                                    // already dropped below 200mV.
                                    termintetime = 0;
                                    Tterminate.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                    Tterminate.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(Tterminate, true);

                                }
                            }
                        }
                        else
                        {

                            // Without any Ctrl_12, looks for a recognition phase following the
                            // configuration phase, using its index as the starting point.
                            QIPhaseControl BSUT_Recognition_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Recognition, BSUT_Configuration_phase.index, 1);
                            if (BSUT_Recognition_phase != null)
                            {

                                QIMsg QT05PKT = ObjComm.objhelper.GetExpectedPacketfromPhase(BSUT_Recognition_phase, MsgType.Ctrl_05);
                                // When no Ctrl_05 packet is found, T_terminate is measured from
                                // coil voltage in the branch below.
                                termintetime = QT05PKT != null ? QT05PKT.dStartTime - CFG.dStopTime : 0;
                                // Only a Ctrl_05 no later than 28 ms passes on its packet time; a
                                // late Ctrl_05 also falls through to the coil-voltage measurement
                                // below.
                                if (QT05PKT != null && (termintetime) <= 0.028)
                                {
                                    Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime((termintetime), Units.mS) + " Limit is <=28 mS");
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, QT05PKT.GlobalPktIndex, QT05PKT.dStartTime, CFG.dStopTime);
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPTerminate, QT05PKT?.dStartTime.ToString(), termintetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                    Tterminate.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(Tterminate, true);

                                }
                                else
                                {

                                    double avg = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)ChannelType.CoilVoltage, CFG.dStopTime, 0.00001, "");
                                    double crossingtime = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((uint)ChannelType.CoilVoltage, CFG.dStopTime, 0.2, 1, false);
                                    if (avg > 0)
                                    {
                                        // Same grading as the Ctrl_12 fallback: crossover time
                                        // minus the packet stop time, compared with 0.028 s.
                                        termintetime = crossingtime - CFG.dStopTime;
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.TPTerminate, CFG?.dStopTime.ToString(), termintetime * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                        if (termintetime > 0.028)
                                        {
                                            Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(termintetime, Units.mS) + " Limit is <=28 mS");
                                            Tterminate.UpdateTestResult(TestResult.FAIL);
                                        }
                                        else
                                        {
                                            Tterminate.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(termintetime, Units.mS) + " Limit is <=28 mS");
                                            Tterminate.UpdateTestResult(TestResult.PASS);
                                        }
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, CFG.GlobalPktIndex, crossingtime, CFG.dStopTime);
                                        qITest.AddTest(Tterminate, true);
                                    }
                                    else
                                    {
                                        // As in the Ctrl_12 fallback, a non-positive average
                                        // passes with a zero time.
                                        termintetime = 0;
                                        Tterminate.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                        Tterminate.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(Tterminate, true);

                                    }

                                }


                            }
                            else
                            {
                                // With neither a Ctrl_12 nor a later recognition phase, the BSUT
                                // is treated as not having detached, which is a FAIL.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Tterminate, true);

                            }


                        }


                    }
                    else
                    {

                        // A missing configuration packet is blamed on the tester or setup, so it
                        // is Error rather than FAIL and no timing is attempted.
                        ConfigurationTest.UpdateTestResult(TestResult.Error);
                        ConfigurationTest.UpdateTestDesc("Tester unable to send configuration packet ,Verify the setup and re run");
                        qITest.AddTest(ConfigurationTest, true);

                    }


                }
                else
                {
                    ConfigurationTest.UpdateTestResult(TestResult.Error);
                    ConfigurationTest.UpdateTestDesc("BSUT unable to enter into configuration phase,verify the set up and rerun");
                    qITest.AddTest(ConfigurationTest, true);
                }

            }
            catch (Exception ex)
            {

                // Exceptions are only logged, so child tests added before the failure stay in the
                // result.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Test_Debug, testCase.TestId + "--> ValidateTest()" + ex);

            }
            return testresult;
        }



        /// <summary>
        /// Builds the single status entry shown while waiting. It reports either that the tester
        /// sent the configuration packet or that the coil should be adjusted until it does.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> status = new List<StatusMessageElement>();
            StatusMessageElement cfgElement = new StatusMessageElement(AppFrameWork.MsgType.Configuration, false, 1, MsgDecodedEnum.SendCFGPacket);
            cfgElement.strReceivedExpData = "Tester sent Configuration packet.";
            cfgElement.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            status.Add(cfgElement);
            return new StatusMessage(status, 1);
        }

    }

}

/*
 * Runs a Power Control Hold-off check on an Alliance coil and grades the capture afterwards.
 * ExecuteTestcase starts the service, prompts the user to start and capture, and waits for the
 * status expectations built by AddStatusMsgs. It then stores the captured messages as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest, which finds the Power Control Hold-off packet in a transfer phase and adds up
 * to three sub-results: the packet check, T_terminate against a 28 ms limit, and the configuration
 * packet check. ExecuteTestcase must run first, because an empty helper list makes ValidateTest
 * report Could not evaluate.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Driven through the TCExecutionAbstract hooks overridden below, using the inherited ObjComm,
    /// testCase and qIvalidationhelpers members.
    /// </summary>
    class TEST_PTX_CPX_CFG_S04_PCH_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing needs preparing before execution for this test, so the hook is empty.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked; validation may always proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            // Stays false; the run is judged later in ValidateTest from what was added to
            // qIvalidationhelpers, not from this return value.
            bool retStatus = false;
            // The service is started before the selection check, so the Stop_Service call below
            // runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // An unselected test skips capture, which leaves qIvalidationhelpers empty so that
            // ValidateTest reports Could not evaluate.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Prepares the tester for this PTx test on the Alliance coil before the user is
                // prompted to start and then to capture.
                ObjComm.StartTestCase_V_1_3(10, CoilType.Alliance, SectionID.PTx, false, true);
                ObjComm.Pol_UserInteractions(TestAction.StartTestCase, CoilType.Alliance);
                ObjComm.Pol_UserInteractions(TestAction.CaptureData, CoilType.Alliance);
                // Waits, bounded by the one-minute timing parameter, for the expectations from
                // AddStatusMsgs (configuration entered, then a PCH packet sent), so the user can
                // be shown which one is still missing.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the captured messages with no specific compliance subtest attached;
                // ValidateTest reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.Alliance));
            }
            // Paired with Start_Service above and called with the same test id.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retStatus;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty list means no capture was stored for this run.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to the shared TestResultObject; its current
                // TestResult is then passed back through UpdateTestResult.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Only this message is reported when there was nothing to validate.
                testCase.TestResultObject.UpdateTestResult(TestResult.CouldnotEvaluate);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Grades one capture against the transfer phase that holds a Power Control Hold-off
        /// packet. Each step creates its own QITestResult and adds it to qITest. If the phase or
        /// the packet is missing, only a Could not evaluate PCH sub-result is reported. Any
        /// exception is logged, and sub-results added before it remain.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // Sub-results are numbered 1 to 3 and titled with the spec test id. They are
                // created up front, but only those passed to qITest.AddTest appear in the report.
                QITestResult PCHpacketsubtestCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power control hold off packet", 1);
                QITestResult Tterminatesubtestcase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult Configsubtestcase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration packet", 3);

                // Kept in seconds: the limit 0.028 is 28 ms, and the value is multiplied by 1000
                // when recorded as a millisecond measurement.
                double tterminate = 0;
                // Searches from phase index 0 for a transfer phase carrying a Power Control
                // Hold-off message; its index is reused below to look for a later configuration
                // phase.
                QIPhaseControl PTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TransferPhase, 0, 2, MsgType.Power_Control_Hold_off);
                if (PTPhase != null)
                {
                    // The first PCH packet of that phase; its stop time is the reference point for
                    // every T_terminate measurement below.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTPhase, MsgType.Power_Control_Hold_off, 1);
                    if (Illegal_pkt != null)
                    {
                        #region 1 PCH validation
                        // The packet contents are checked into the first sub-result before it is
                        // added to qITest.
                        ObjComm.objhelper.VerifyPowerControlHoldOffPacket(PCHpacketsubtestCase, Illegal_pkt, 4);
                        qITest.AddTest(PCHpacketsubtestCase);
                        #endregion

                        #region 2.1   Tterminate For optimized application
                        // First choice of end point: the first firmware End_Power_Transfer
                        // assertion in list order whose start is later than the PCH packet's
                        // start.
                        AssersionMsg AssertMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime));
                        if (AssertMsg != null)
                        {
                            // Example: PCH stop at 1.200 s and End_Power_Transfer at 1.215 s give
                            // 0.015 s, recorded as 15 ms and within the 28 ms limit.
                            tterminate = AssertMsg.dStartTime - Illegal_pkt.dStopTime;
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_End_Power_Transfer, (AssertMsg != null) ? AssertMsg.dStartTime.ToString() : null, tterminate*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                            if (tterminate <= 0.028)
                            {
                                Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                // Links the sub-result to the assertion's packet index and to the
                                // span from the PCH stop to the assertion start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminatesubtestcase, AssertMsg.GlobalPktIndex, AssertMsg.dStartTime, Illegal_pkt.dStopTime);
                                qITest.AddTest(Tterminatesubtestcase);
                            }

                            //2.2 -- T terminate for Baseline section as per spec
                            else
                            {
                                // When the assertion came later than 28 ms, termination is timed
                                // from the signal instead: an average value just after the PCH
                                // stop, and the time the peak-to-peak signal crosses the 0.2
                                // threshold.
                                double recvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Illegal_pkt.dStopTime, 0.00001);
                                double coilvoltcrossing = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, Illegal_pkt.dStopTime, 0.2, 1, false);
                                // A non-positive average at the PCH stop goes to the else branch,
                                // which passes with T_terminate 0 and reports that the coil
                                // voltage had already dropped.
                                if (recvolt > 0)
                                {
                                    // Example: a crossing at 1.225 s after a PCH stop at 1.200 s
                                    // gives 0.025 s and passes; a crossing at 1.240 s gives 0.040
                                    // s and fails.
                                    tterminate = coilvoltcrossing - Illegal_pkt.dStopTime;
                                    if (tterminate > 0.028)
                                    {
                                        Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                        Tterminatesubtestcase.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(Tterminatesubtestcase);
                                    }
                                    else
                                    {
                                        Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                        Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(Tterminatesubtestcase);
                                    }
                                    // In this fallback the measurement is stamped with the PCH
                                    // packet's start time, not the assertion time used in the
                                    // first branch.
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_End_Power_Transfer, (Illegal_pkt != null) ? Illegal_pkt.dStartTime.ToString() : null, tterminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                                    // The timing span here ends at the voltage crossing, not at
                                    // the assertion.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminatesubtestcase, AssertMsg.GlobalPktIndex, coilvoltcrossing, Illegal_pkt.dStopTime);
                                }
                                else
                                {
                                    tterminate = 0;
                                    Tterminatesubtestcase.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                    Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(Tterminatesubtestcase);
                                }
                            }
                        }
                        else
                        {
                            // Without an End_Power_Transfer assertion, the code looks for an
                            // Identification and Configuration phase beginning with a StartBit
                            // after the transfer phase's index.
                            QIPhaseControl PCHresp_Confphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, PTPhase.index, 1, MsgType.StartBit);
                            if (PCHresp_Confphase != null)
                            {
                                QIMsg resppkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PCHresp_Confphase, MsgType.EndOfData, 1);
                                // T_terminate is the start of the first EndOfData packet in that
                                // phase minus the PCH stop time.
                                tterminate = resppkt.dStartTime - Illegal_pkt.dStopTime;
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_End_Power_Transfer, (resppkt != null) ? resppkt.dStartTime.ToString() : null, tterminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));

                                // The same 28 ms limit applies; beyond it, the same
                                // voltage-crossing fallback as the first branch is used.
                                if (tterminate <= 0.028)
                                {
                                    Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                    Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminatesubtestcase, resppkt.GlobalPktIndex, resppkt.dStartTime, Illegal_pkt.dStopTime);
                                    qITest.AddTest(Tterminatesubtestcase);
                                }
                                else
                                {
                                    //2.2 -- T terminate at settling point
                                    double recvolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Illegal_pkt.dStopTime, 0.00001);
                                    // Same crossing measurement as the first branch, taken from
                                    // the PCH stop time.
                                    double coilvoltcrossing = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, Illegal_pkt.dStopTime, 0.2, 1, false);
                                    if (recvolt > 0)
                                    {
                                        // Example: a crossing 0.020 s after the PCH stop passes,
                                        // and 0.030 s fails.
                                        tterminate = coilvoltcrossing - Illegal_pkt.dStopTime;
                                        if (tterminate > 0.028)
                                        {
                                            Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                            Tterminatesubtestcase.UpdateTestResult(TestResult.FAIL);
                                            qITest.AddTest(Tterminatesubtestcase);
                                        }
                                        else
                                        {
                                            Tterminatesubtestcase.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(tterminate, Units.mS) + " Limit is <=28 mS");
                                            Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                            qITest.AddTest(Tterminatesubtestcase);
                                        }
                                        // Links the sub-result to the response packet index and to
                                        // the span up to the voltage crossing.
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminatesubtestcase, resppkt.GlobalPktIndex, coilvoltcrossing, Illegal_pkt.dStopTime);
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_End_Power_Transfer, (Illegal_pkt != null) ? Illegal_pkt.dStartTime.ToString() : null, tterminate * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.Milli));
                                    }
                                    else
                                    {
                                        // As in the first branch, a non-positive average is
                                        // reported as a pass with T_terminate 0.
                                        tterminate = 0;
                                        Tterminatesubtestcase.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet");
                                        Tterminatesubtestcase.UpdateTestResult(TestResult.PASS);
                                        qITest.AddTest(Tterminatesubtestcase);
                                    }
                                }
                            }
                            else
                            {
                                // With neither an End_Power_Transfer assertion nor a later
                                // configuration phase, the timing step fails with the message
                                // below.
                                Tterminatesubtestcase.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminatesubtestcase.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Tterminatesubtestcase);
                            }

                        }




                        #endregion

                        #region 3 Configuration packet response verification
                        // The configuration check looks for a ConfigurationReceived message inside
                        // the same transfer phase as the PCH packet.
                        QIMsg pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTPhase, MsgType.ConfigurationReceived, 1);

                        // Both outcomes start as a pass: a found packet is then verified in detail
                        // by VerifyConfigurationPacket, and its absence is reported as the BSUT
                        // having detached.
                        if (pkt != null)
                        {
                            Configsubtestcase.UpdateTestDesc("Tester sent Configuration packet");
                            Configsubtestcase.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.VerifyConfigurationPacket(Configsubtestcase, pkt, 1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Configsubtestcase, pkt.GlobalPktIndex, pkt.dStartTime, pkt.dStopTime);
                        }
                        else
                        {
                            Configsubtestcase.UpdateTestResult(TestResult.PASS);
                            Configsubtestcase.UpdateTestDesc("BSUT detached after sending PCH data packet with low value");
                        }

                        // Added in both cases, so a run that reaches this point always reports the
                        // configuration sub-result.
                        qITest.AddTest(Configsubtestcase);

                        #endregion
                    }
                    else
                    {
                        // No PCH packet in the phase: only the first sub-result is reported, and
                        // the timing and configuration steps are skipped.
                        PCHpacketsubtestCase.UpdateTestDesc("Tester unable to send Power Control Hold-off packet");
                        PCHpacketsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                        qITest.AddTest(PCHpacketsubtestCase);
                    }
                }
                else
                {
                    // No matching transfer phase: reported the same way as a missing PCH packet.
                    PCHpacketsubtestCase.UpdateTestDesc("Tester unable to send Power Control Hold-off packet");
                    PCHpacketsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                    qITest.AddTest(PCHpacketsubtestCase);
                }

            }
            catch (Exception ex)
            {
                // Logged with the test id; the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIControl, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the two expectations that waitforvalidMsgs watches during capture: a
        /// ConfigurationReceived assertion numbered 1 and a Power Control Hold-off assertion
        /// numbered 2. Each carries the text shown to the user when it is received or still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement statusMsgEle = new StatusMessageElement(MsgType.ConfigurationReceived, false, 1, MsgDecodedEnum.FWAssertion, null);
            statusMsgEle.strReceivedExpData = "Tester entered configuration phase with BSUT.";
            statusMsgEle.strNotreceivedExpData = "Tester yet to enter Configuration with BSUT, please adjust the coil!";
            statusMsg.Add(statusMsgEle);

            StatusMessageElement statusMsgEle1 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2, MsgDecodedEnum.FWAssertion, null);
            statusMsgEle1.strReceivedExpData = "Tester sent PCH data packet.";
            statusMsgEle1.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            statusMsg.Add(statusMsgEle1);

            // Constructed with the list and the count 2, equal to the number of elements added
            // above.
            return new StatusMessage(statusMsg, 2);
        }
    }
}

/*
 * Same flow as TD_8_2_10, on a PTx_Coil_V1 coil. ExecuteTestcase captures the negotiation with a
 * PCH packet after one minute of waiting, and ValidateTest judges the PCH packet, T_terminate
 * against 28 ms, and the Configuration packet from the first stored capture. The differences are
 * in validation. The PCH check gets 101 as its last argument. T_terminate is recorded only on the
 * passing timing paths and on the coil-signal fallback. The ping-phase fallback checks that the
 * ping packet exists before using it. testCase must be set, and ExecuteTestcase must run, before
 * ValidateTest.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
///<summary>
///TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002
///</summary>
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Holds the tester link, the case details and the captures shared between ExecuteTestcase and
    /// ValidateTest.
    /// </summary>
    class TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002 : iTestCase
    {
        /// <summary>
        /// Tester link from the constructor; used for every tester call and for the
        /// m_MeasurementObj list.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Case details; TestId and TestResultObject are read by both methods, so they must be set
        /// first.
        /// </summary>
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get
            {
                return this.testObj;
            }
            set
            {
                this.testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return this.m_ObjComm;
            }
            set
            {
                this.m_ObjComm = value;
            }
        }
        /// <summary>
        /// One capture per selected run of ExecuteTestcase; only index 0 is validated, and an empty
        /// list leads to Tester_NotTested.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return this._qivalidation;
            }
            set
            {
                this._qivalidation = value;
            }
        }

        /// <summary>
        /// Starts with an empty capture list, so validating before a selected run reports
        /// Tester_NotTested.
        /// </summary>
        public TD_8_2_11_TEST_PTX_CPX_CFG_S04_PCH_002()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            this._qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// The service is started and stopped on every call; coil actions and capture happen only
        /// when m_IsSelected is true.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retvalue = false;
            this.ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(11, CoilType.PTx_Coil_V1, SectionID.Section_8, false, true, null, false, -1, true, 0, false, false, -1);
                // Perform Alignment
                ObjComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.PTx_Coil_V1, true, true);// Perform Alignment
                // Provide Power
                ObjComm.Pol_UserInteractions(TestAction.PowerCoil, CoilType.PTx_Coil_V1, true, true);// Provide Power

                // Wait for 10 messages 
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the messages held after the wait, whether or not every status element was
                // seen.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTx_Coil_V1));
            }
            
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retvalue;
        }

        /// <summary>
        /// Validates only the first capture into the case's own result, then reapplies its
        /// TestResult; with no capture it asks for a re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (this.qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Tester_NotTested);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);

            }
            return retValue;

        }

        /// <summary>
        /// Adds the PCH child, then the timing child when a PCH packet exists, then the
        /// Configuration child whenever the negotiation phase exists. Any exception is logged, and
        /// children added before it remain in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QITestResult childtestResult_QIpkt = new QITestResult("TD_8_2_11 : Verify Power control hold off packet", 1);
                QITestResult childtestResult_Timing = new QITestResult("TD_8_2_11 : Measure T_terminate", 2);
                QITestResult childtestResult_QIpkt2 = new QITestResult("TD_8_2_11 : Verify Configuration packet", 3);

                // Seconds; 0.028 is the 28 ms limit.
                double parameters_measured = 0.0;

                // A null negotiation phase means the PCH exchange never happened, and the case is
                // Tester_NotTested.
                QIPhaseControl expqi_NegoPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 2, MsgType.Power_Control_Hold_off);
                if (expqi_NegoPhase != null)
                {
                    //2. Verify PCH Packet
                    QIMsg expqi_Transpkt_Illegal_Pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expqi_NegoPhase, MsgType.Power_Control_Hold_off);
                    if (expqi_Transpkt_Illegal_Pkt != null)
                    {
                        // Same packet check as TD_8_2_10, but with 101 as the last argument.
                        ObjComm.objhelper.VerifyPowerControlHoldOffPacket(childtestResult_QIpkt, expqi_Transpkt_Illegal_Pkt, 101);
                        qITest.AddTest(childtestResult_QIpkt, true);

                        // Verify T_Terminate
                        AssersionMsg power_Off_Illegal_State = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.Power_off && x.dStartTime > expqi_Transpkt_Illegal_Pkt.dStartTime);
                        // The Find above picks the first Power_off assertion that starts after the
                        // PCH start; null switches to the ping-phase path.
                        if (power_Off_Illegal_State != null)
                        {
                            // Example: PCH ending at 2.000 s and Power_off starting at 2.010 s
                            // gives 0.010 s, a pass.
                            parameters_measured = power_Off_Illegal_State.dStartTime - expqi_Transpkt_Illegal_Pkt.dStopTime;
                            if (parameters_measured <= 0.028)
                            {
                                childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured,Units.mSec), -1);
                                childtestResult_Timing.UpdateTestResult(TestResult.PASS);
                                // Recorded only when the limit is met; an assertion-based value
                                // over 0.028 is not added to the list.
                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(ParameterName.T_terminate.ToString(), power_Off_Illegal_State.dStartTime.ToString(), parameters_measured.ToString(), Measurement_Unit._ms, Bench.None.ToString()));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_Timing, power_Off_Illegal_State.GlobalPktIndex,
                                                                   power_Off_Illegal_State.dStartTime,
                                                                   expqi_Transpkt_Illegal_Pkt.dStopTime);
                                qITest.AddTest(childtestResult_Timing, true);
                            }
                            else
                            {
                                // Over the limit, a positive average after the PCH end means
                                // timing is taken from the crossover time; otherwise the child
                                // passes with the voltage-drop text.
                                double avgvlimit = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, expqi_Transpkt_Illegal_Pkt.dStopTime, 0.00001);
                                double peaktoCrossovertime = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, expqi_Transpkt_Illegal_Pkt.dStopTime, 0.2, 1, false);

                                if (avgvlimit > 0)
                                {
                                    parameters_measured = peaktoCrossovertime - expqi_Transpkt_Illegal_Pkt.dStopTime;
                                    // Here the time field is the PCH end rather than the end
                                    // point, and the value is recorded before its own limit check.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(ParameterName.T_terminate.ToString(), expqi_Transpkt_Illegal_Pkt.dStopTime.ToString(), parameters_measured.ToString(), Measurement_Unit._ms, Bench.None.ToString()));
                                    // Mapped before AddTest, with the crossover time as the end
                                    // point and the Power_off assertion's index.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_Timing, power_Off_Illegal_State.GlobalPktIndex,
                                                                        peaktoCrossovertime,
                                                                        expqi_Transpkt_Illegal_Pkt.dStopTime);

                                    // Example: a crossover at 2.030 s after a PCH end at 2.000 s
                                    // gives 0.030 s, which is over the limit and fails.
                                    if (parameters_measured > 0.028)
                                    {
                                        childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured, Units.mSec), -1);
                                        childtestResult_Timing.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(childtestResult_Timing, true);
                                    }
                                    else
                                    {
                                        childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured,Units.mSec), -1);
                                        childtestResult_Timing.UpdateTestResult(TestResult.PASS);                                            
                                        qITest.AddTest(childtestResult_Timing, true);                                            
                                    }
                                }
                                else
                                {
                                    // Reset and not recorded; the child passes.
                                    parameters_measured = 0.0;
                                    childtestResult_Timing.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet", -1);
                                    childtestResult_Timing.UpdateTestResult(TestResult.PASS);                                        
                                    qITest.AddTest(childtestResult_Timing, true);
                                }
                            }
                        }
                        else
                        {
                            // Looks for a ping phase after the negotiation phase's index.
                            QIPhaseControl expqi_PingPhase1 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, expqi_NegoPhase.index, 1);
                            // The ping packet lookup runs only when that phase exists, so a
                            // missing phase and a missing Ping_CE packet both lead to the failing
                            // branch below.
                            QIMsg expqi_PingpktFirst = expqi_PingPhase1 != null ? ObjComm.objhelper.GetExpectedPacketfromPhase(expqi_PingPhase1, MsgType.Ping_CE) : null;
                            if (expqi_PingpktFirst != null)
                            {
                                // Example: a ping at 2.020 s after a PCH end at 2.000 s gives
                                // 0.020 s, a pass.
                                parameters_measured = expqi_PingpktFirst.dStartTime - expqi_Transpkt_Illegal_Pkt.dStopTime;
                                if (parameters_measured <= 0.028)
                                {
                                    childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured,Units.mSec), -1);
                                    childtestResult_Timing.UpdateTestResult(TestResult.PASS);                                       
                                    // As in the Power_off branch, recorded only on a pass, with
                                    // the ping start as the time.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(ParameterName.T_terminate.ToString(), expqi_PingpktFirst.dStartTime.ToString(), parameters_measured.ToString(), Measurement_Unit._ms, Bench.None.ToString()));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_Timing, expqi_PingpktFirst.GlobalPktIndex,
                                                                       expqi_PingpktFirst.dStartTime,
                                                                       expqi_Transpkt_Illegal_Pkt.dStopTime);
                                    qITest.AddTest(childtestResult_Timing, true);
                                }
                                else
                                {
                                    // The same coil-signal fallback as in the Power_off branch,
                                    // using the ping packet's index for mapping.
                                    double avgvlimit = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, expqi_Transpkt_Illegal_Pkt.dStopTime, 0.00001);
                                    double peaktoCrossovertime = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime(2, expqi_Transpkt_Illegal_Pkt.dStopTime, 0.2, 1, false);
                                    if (avgvlimit > 0)
                                    {
                                        parameters_measured = peaktoCrossovertime - expqi_Transpkt_Illegal_Pkt.dStopTime;
                                        // Recorded before the limit check, with the PCH end as the
                                        // time field.
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(ParameterName.T_terminate.ToString(), expqi_Transpkt_Illegal_Pkt.dStopTime.ToString(), parameters_measured.ToString(), Measurement_Unit._ms, Bench.None.ToString()));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_Timing, expqi_PingpktFirst.GlobalPktIndex,
                                                                           peaktoCrossovertime,
                                                                           expqi_Transpkt_Illegal_Pkt.dStopTime);
                                        if (parameters_measured > 0.028)
                                        {
                                            childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured, Units.mSec), -1);
                                            childtestResult_Timing.UpdateTestResult(TestResult.FAIL);                                                
                                            qITest.AddTest(childtestResult_Timing, true);
                                        }
                                        else
                                        {
                                            childtestResult_Timing.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(parameters_measured, Units.mSec), -1);
                                            childtestResult_Timing.UpdateTestResult(TestResult.PASS);                                               
                                            qITest.AddTest(childtestResult_Timing, true);
                                        }
                                    }
                                    else
                                    {
                                        // Reset and not recorded; the child passes with the
                                        // voltage-drop text.
                                        parameters_measured = 0.0;
                                        childtestResult_Timing.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet", -1);
                                        childtestResult_Timing.UpdateTestResult(TestResult.PASS);                                            
                                        qITest.AddTest(childtestResult_Timing, true);
                                    }
                                }

                            }
                            else
                            {
                                // With neither a Power_off assertion nor a Ping_CE packet in a
                                // later ping phase, the charger never stopped power, so the case fails.
                                childtestResult_Timing.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                childtestResult_Timing.UpdateTestResult(TestResult.FAIL);                                    
                                qITest.AddTest(childtestResult_Timing, true);
                            }
                        }

                    }
                    else
                    {
                        // A missing PCH packet is charged to the tester; the Configuration check
                        // still runs below.
                        childtestResult_QIpkt.UpdateTestResult(TestResult.Tester_NotTested);
                        childtestResult_QIpkt.UpdateTestDesc("Tester unable to send Power Control Hold-off packet", -1);
                        qITest.AddTest(childtestResult_QIpkt, true);
                    }


                    // Searches the same negotiation phase, whether or not the PCH packet was
                    // found.
                    QIMsg expqi_Configpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(expqi_NegoPhase, MsgType.Configuration);
                    if (expqi_Configpkt != null)
                    {
                        // PASS is set before VerifyConfigurationPacket, so anything that call
                        // records comes after it.
                        childtestResult_QIpkt2.UpdateTestDesc("Tester sent Configuration packet", -1);
                        childtestResult_QIpkt2.UpdateTestResult(TestResult.PASS);                        
                        ObjComm.objhelper.VerifyConfigurationPacket(childtestResult_QIpkt2, expqi_Configpkt);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(childtestResult_QIpkt2, expqi_Configpkt.GlobalPktIndex,
                                                                           expqi_Configpkt.dStartTime,
                                                                           expqi_Configpkt.dStopTime);
                    }
                    else
                    {
                        // No Configuration packet passes too, reported as the BSUT detaching after
                        // the PCH packet.
                        childtestResult_QIpkt2.UpdateTestResult(TestResult.PASS);                        
                        childtestResult_QIpkt2.UpdateTestDesc("BSUT detached after sending PCH data packet with high value", -1);
                    }
                    qITest.AddTest(childtestResult_QIpkt2, true);
                }
                else
                {
                    // Only child 1 is added when there is no negotiation phase.
                    childtestResult_QIpkt.UpdateTestDesc("Tester unable to send Power Control Hold-off packet", -1);
                    childtestResult_QIpkt.UpdateTestResult(TestResult.Tester_NotTested);
                    qITest.AddTest(childtestResult_QIpkt, true);
                }

            }
            catch (Exception ex)
            {
                // Logs the exception with the test id and returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, this.testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retValue;

        }
        /// <summary>
        /// Status list for waitforvalidMsgs: Configuration, then PCH, each with its seen and
        /// not-seen text; the 2 passed to StatusMessage equals the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> m_Ste = new List<StatusMessageElement>();
            StatusMessageElement objsme_Config = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum._CE, null);
            objsme_Config.strReceivedExpData = "Tester entered configuration phase with BSUT.";
            objsme_Config.strNotreceivedExpData = "Tester yet to enter Configuration with BSUT, please adjust the coil!";
            m_Ste.Add(objsme_Config);//1

            StatusMessageElement objsme_PCH = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 2, MsgDecodedEnum._CE, null);
            objsme_PCH.strReceivedExpData = "Tester sent PCH data packet.";
            objsme_PCH.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            m_Ste.Add(objsme_PCH);//2
            return new StatusMessage(m_Ste, 2);
        }

    }
}

/*
 * Runs a Signal Strength compliance check in two stages. ExecuteTestcase drives the tester through
 * ping and detection, waits for the messages listed by AddStatusMsgs, and stores what was captured
 * as a QIvalidationhelper. ValidateTest reads the first stored helper and hands it to the
 * four-argument overload. That overload finds the Identification and Configuration phase and the
 * Ping phase before it. From those it checks SS-to-acknowledgement timing, the operating frequency
 * and rectified voltage at an assertion message, and the delay from the SS packet to that message.
 * ExecuteTestcase must run first, because validation only has data when execution left a helper
 * behind.
 */
using AppFrameWork;
using TelroTra;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Disconnected_Load_Tests
{
    public class Signal_Strength_5 : TCExecutionAbstract
    {

        /// <summary>
        /// Returns false in every path; pass or fail travels through the test result objects and
        /// the stored helper, not through the return value. Any exception is logged with the test
        /// id and swallowed, so validation then sees whatever helpers were stored before the throw.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            try
            {
                bool bBSUT_Reportedrectified_Voltage_and_modulation_frequency = false;
                bool bMeas_Reportedrectified_Voltage_and_modulation_frequency = false;
                /* ***** CASE 1 -- START ****** */
                CoilType coilType = CoilType.BaselinePowerCoil;

                // Paired with Stop_Service below, which sits outside the selection check, so the
                // service is stopped whether or not the case ran.
                this.ObjComm.Start_Service(this.testCase.TestId.ToString(), null, false, 100);
                if (this.testCase.TestResultObject.m_IsSelected)
                {
                    string UIMessage = "Monitor Picoscope application for Rectified Voltage and Operating Frequency exactly after 10ms of Signal Strength Packet.," + Environment.NewLine + "Update Measured values.";
                    string UIMessageMeas = "Update Measured Rectified Voltage values ";
                    double dOpepFeq = 0;// Not Required
                    double dTrans_Eff = 0; //Not required
                    double dRectVolt = 0;
                    // status message to be sent in the BSUT ping phase
                    if (this.testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up the tester with the baseline power coil and the high-power
                        // section before the StartPing and StartDetection operator actions issued
                        // next.
                        this.ObjComm.StartTestCase_V_1_3(2, coilType, SectionID.ID_V1_High_Power_Area_20, false, true);
                        this.ObjComm.Pol_UserInteractions(TestAction.StartPing, CoilType.BaselinePowerCoil, true, true, false);
                        this.ObjComm.Pol_UserInteractions(TestAction.StartDetection, CoilType.BaselinePowerCoil, true, true, false);
                        // Waits for the message types named in AddStatusMsgs, then wraps whatever
                        // Getupdatedmsgs returns with the coil type so ValidateTest can search it
                        // as qIvalidationhelpers[0].
                        this.ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        this.qIvalidationhelpers.Add(new QIvalidationhelper(this.ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._default, coilType));
                    }
                    else
                    {
                        this.testCase.TestResultObject.TestList[1].UpdateTestResult(TestResult.NA);
                        this.testCase.TestResultObject.TestList[1].UpdateTestDesc("Test case is Applicable to All Power Profile BSUT's.");

                    }
                }


                this.ObjComm.Stop_Service(this.testCase.TestId.ToString(), null, false);


            }
            catch (Exception msg)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId.ToString() + " -> ExecuteTestcase()" + msg);
            }
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty helper list means execution stored nothing, which becomes PartiallyPass
            // with a rerun hint unless the result is already NA from an applicability check. Only
            // the first helper is validated.
            if (this.qIvalidationhelpers.Count > 0)
            {
                retVal = this.ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);

                // Passes the result the overload left on the object back through UpdateTestResult.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                //don't update in case of applicable check.
                if(this.testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    this.testCase.TestResultObject.UpdateTestResult(TestResult.PartiallyPass);
                    this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return retVal;
        }
        /// <summary>
        /// Fills four numbered sub-tests in order: T_start timing, operating frequency, rectified
        /// voltage and frequency-packet delay. The measured values come from the captured messages
        /// and live data. A missing phase or a missing frequency ends early with a PartiallyPass
        /// sub-result, and exceptions are logged. Returns false in every path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1, double dRectVolt = -1)
        {
            bool retVal = false;
            try
            {
               QITestResult subTestResult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_start ", 1);
               QITestResult subtestResult1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 2);
               QITestResult subTestResult2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal ", 3);
               QITestResult subTestResult3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measurement of Frequency packet", 4);

                QIMsg ssMSg = null;
                
                // The Ping phase is searched backwards from this phase's index, so the SS packet
                // used is the one preceding this configuration.
                QIPhaseControl qiPhaseControl = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.Invalid);
                if (qiPhaseControl != null)
                {
                    QIPhaseControl qiPhaseControl_PingPhase = this.ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, qiPhaseControl.index);
                    if (qiPhaseControl_PingPhase != null)
                    {
                        AssersionMsg m_assermsg = null;
                        // The SS ping packet is the time reference both for the T_start check
                        // against the RP unique acknowledgement and for the later frequency-packet
                        // delay.
                        ssMSg = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl_PingPhase, MsgType.SSPing, 1);
                        QIMsg qIMsg_RpAck = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.RPUniqueAck, 1);
                        this.ObjComm.objhelper.validateTimingbetweenMsgs(subTestResult, ssMSg, qIMsg_RpAck, 0.018, true, 0.001, false);

                        // Also checks that the configuration phase carries RPUniqueAck and
                        // RPFlashingStart, writing into the same T_start sub-test before it is
                        // added.
                        this.ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(subTestResult, qiPhaseControl, new List<MsgType>() { MsgType.RPUniqueAck, MsgType.RPFlashingStart }, 18, false, 1);

                        qITest.AddTest(subTestResult, true);

                        double _TimeDiff_FMOP_kHz = -1;
                        double _FMOP_kHz = -1;
                        double _dRctVolt = -1;


                        // Looks up the assertion message carrying the frequency, searching from
                        // the SS packet's message index. A null result or a frequency of -1 sets
                        // the frequency sub-test to PartiallyPass and stops validation before the
                        // voltage and timing sub-tests.
                        m_assermsg = this.ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, ssMSg.iMsgInd, out _TimeDiff_FMOP_kHz, MsgType.AssersionMsg);
                        if (m_assermsg == null)
                        {
                            subtestResult1.UpdateTestResult(TestResult.PartiallyPass);
                            subtestResult1.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(subtestResult1, true);
                            return false;
                        }

                        _FMOP_kHz = m_assermsg.F_operatingFreq_kHz;

                        if (_FMOP_kHz == -1)//cross validation if failed to measure values
                        {
                            subtestResult1.UpdateTestResult(TestResult.PartiallyPass);
                            subtestResult1.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(subtestResult1, true);
                            return false;
                        }

                        // Only a positive frequency is judged. For example, 127.5 kHz lies in [87,
                        // 205] and passes, while 210 kHz fails. Zero, or a negative other than -1,
                        // skips this sub-test but still lets the voltage and timing checks run.
                        if (_FMOP_kHz > 0)
                        {
                            if (_FMOP_kHz >= 87 && _FMOP_kHz <= 205)
                            {
                                subtestResult1.UpdateTestResult(TestResult.PASS);
                            }
                            else
                                subtestResult1.UpdateTestResult(TestResult.FAIL);

                            subtestResult1.UpdateTestDesc("Transmitter Operating Frequency is : " + _FMOP_kHz.ToString("###.##") + "kHz, Limit[ 87 kHz ~ 205 kHz]. Measured at " + StaticHelpers.FormatTime(m_assermsg.dStartTime));

                            // Records the frequency in kilohertz with the KILO prefix, stamped
                            // with the assertion message's start time.
                            testCase.m_MeasurementObj.Add (ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.OperatingFrequency, m_assermsg != null ? m_assermsg.dStartTime.ToString() : null, _FMOP_kHz, Measurement_Unit.FREQUENCY, Measurement_Unit_Prefix.KILO));

                            qITest.AddTest(subtestResult1, true);
                        }


                        //validation of Vr voltage
                        double _RecitVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, m_assermsg.dStartTime, 0.0001, "");

                        // The voltage is averaged from the real-time data manager at the assertion
                        // message's start time. Both limits are inclusive, so 3.0 V and 9.0 V pass
                        // while 9.1 V fails.
                        if (_RecitVolt < 3 || _RecitVolt > 9)
                        {
                            subTestResult2.UpdateTestResult(TestResult.FAIL);
                            subTestResult2.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(_RecitVolt, AppFrameWork.Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(m_assermsg.dStartTime));
                        }
                        else
                        {
                            subTestResult2.UpdateTestResult(TestResult.PASS);
                            subTestResult2.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(_RecitVolt, AppFrameWork.Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(m_assermsg.dStartTime));
                        }
                        // Links the voltage sub-test to the assertion packet's global index and
                        // its start and stop times.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(subTestResult2, m_assermsg.GlobalPktIndex, m_assermsg.dStartTime, m_assermsg.dStopTime);
                        // The value is read in volts and recorded in millivolts with the MILLI prefix.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Rectified_Voltage_Vr, m_assermsg != null ? m_assermsg.dStartTime.ToString() : null, _RecitVolt * 1000, Measurement_Unit.VOLTAGE, Measurement_Unit_Prefix.MILLI));
                        qITest.AddTest(subTestResult2, true);

                        QIMsg _qiMsg = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl_PingPhase, MsgType.SSPing, 1);
                        // Delay from the end of the SS packet to the start of the frequency
                        // assertion; the window [0.009, 0.011] brackets the 10 ms named in the
                        // operator prompt. For example, SS stop 1.2500 and assertion start 1.2605
                        // give 0.0105, which passes, while 0.0120 fails.
                        double diff = m_assermsg.dStartTime - ssMSg.dStopTime;
                        if (diff >= 0.009 && diff <= 0.011)
                            subTestResult3.UpdateTestResult(TestResult.PASS);
                        else
                            subTestResult3.UpdateTestResult(TestResult.FAIL);
                        subTestResult3.UpdateTestDesc("Tester sent Freq packet at "+StaticHelpers.FormatTime(diff) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(ssMSg.dStopTime));
                        qITest.AddTest(subTestResult3, true);


                    }
                    else
                    {
                        // Reached when a configuration phase exists but no Ping phase precedes it;
                        // the outcome is reported on the frequency sub-test.
                        subtestResult1.UpdateTestResult(TestResult.PartiallyPass);
                        subtestResult1.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(subtestResult1, true);
                    }
                }
                else
                {
                    subTestResult.UpdateTestResult(TestResult.PartiallyPass);
                    subTestResult.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(subTestResult, true);
                }
            }
            catch (Exception msg)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId.ToString() + " -> ValidateTest() " + msg);
            }
            return retVal;
        }
        //this method for creating status msg, which holds required packet infomation and its status as received. 
        public StatusMessage AddStatusMsgs()
        {
            // Lists the two message types ExecuteTestcase waits for, each with operator texts for
            // the received and not-yet-received states.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            ///Example for identification message as a status message
            StatusMessageElement e1 = new StatusMessageElement(MsgType.RPUniqueAck, false);
            e1.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            e1.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusMsgs.Add(e1);

            ///example for 0x01 assertion message
            StatusMessageElement e2 = new StatusMessageElement(MsgType.AssersionMsg, true);
            e2.strReceivedExpData = "Tester measured Operating Frequency.";
            e2.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMsgs.Add(e2);

            StatusMessage m_statusmsgs = new StatusMessage(statusMsgs,2);

            return m_statusmsgs;
        }

    }
}

/*
 * Runs one Qi tester scenario on the Rx5W coil, captures the exchanged packets, and then checks
 * the Identification and Configuration sequence and the rectified voltage against fixed limits.
 * ExecuteTestcase drives the tester between Start_Service and Stop_Service and stores the captured
 * messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest runs later and reads that
 * list: it maps a skipped run to SKIPPED, reports Error when nothing was captured, and otherwise
 * hands the first helper to ValidateSubtest1. ValidateSubtest1 walks the recorded phases in order
 * and adds each sub-result to the test result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_3_1_Test8a : iTestCase
    {
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// Set in the constructor from QI_TesterCommCfg.GetTesterCommCfgObject; every tester call
        /// and objhelper lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends at most one helper per run, and ValidateTest reads only index 0,
        /// so ExecuteTestcase must run first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        public TD_5_3_3_1_Test8a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            try
            {
                // The service opened here is closed at the end of the method, after the try/catch,
                // so Stop_Service still runs when a step inside the try throws.
                ObjComm.Start_Service(testObj.TestId, null, false, 0x00DF);
                string Testinstuction = "Monitor Picoscope application and measure Rectified Voltages Vr1 and Vr2 after transmitting of stop bit of Signal strength and Configuration Packet respectively" + Environment.NewLine +
                                       "Updated Measured Values" + Environment.NewLine;
                string rectfiedvoltage = "Updated measured Rectified Voltages Vr1 " + Environment.NewLine;
                string rectfiedvoltage2 = "Updated measured Rectified Voltages Vr2 " + Environment.NewLine;
                double Vr1 = 0.0;
                double Vr2 = 0.0;
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The tester is started, the START interaction is sent, then after a 500 wait
                    // the STOP interaction is sent. waitforvalidMsgs receives the Configuration
                    // status message from AddStatusMsgs8a and the two-minute timing parameter.
                    ObjComm.StartTestCase(10, 1, CoilType.Rx5W, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.START, CoilType.Rx5W, true, true);
                    ObjComm.WaitFor(500, null, false, 0, null, false);
                    ObjComm.Pol_UserInteractions(TestAction.STOP, CoilType.Rx5W, true, true);
                    ObjComm.waitforvalidMsgs(10, (ObjComm.QITimingParameters._2_MinutesDelay), ObjComm.iFWmsupdateCount, AddStatusMsgs8a());

                    // A skip is recorded as NOT_EXECUTED, and ValidateTest later turns it into
                    // SKIPPED. The helper below is still added, so the list is not empty.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                    }

                    // Captures the updated message list under subtest Test_1 for the Rx5W coil;
                    // ValidateSubtest1 reads both its phases and its messages.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Test_1, CoilType.Rx5W));
                }
            }
            catch (Exception ex)
            {

                // An exception thrown before the helper is added leaves qIvalidationhelpers empty,
                // which ValidateTest reports as Error.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ExecutetestCase" + ex);
            }
            ObjComm.Stop_Service(testObj.TestId);
            return retValue;
        }

        public bool ValidateTest()
        {
            bool retValue = false;

            // An empty list means ExecuteTestcase captured nothing, or the test case was not
            // selected.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult testResult = testCase.TestResultObject;
                if (testResult.TestResult == TestResult.NOT_EXECUTED)
                    testResult.TestResult = TestResult.SKIPPED;
                else
                    ValidateSubtest1(testResult, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }

        /// <summary>
        /// Passes only when every element's ParamValue is 0. A message with no elements passes,
        /// because the flag starts as true.
        /// </summary>
        public void ValidateProprietaryPacket(QIMsg qIMsg, QITestResult qITest)
        {
            bool val = true;
            for (int i = 0; i < qIMsg.iMsgElements.Count; i++)
            {
                if (qIMsg.iMsgElements[i].ParamValue != 0)
                    val = false;
            }
            if (val)
            {
                qITest.UpdateTestResult(TestResult.PASS);
            }
            else
            {
                qITest.UpdateTestResult(TestResult.Error);
                qITest.UpdateTestDesc("Tester failed to set Proprietary Packets message bytes to 0x00.");
            }
        }

        /// <summary>
        /// Builds nine sub-results and fills them as the phase chain is walked. It finds an
        /// Identification_And_Configuration phase, steps back to the Ping_Phase before it, and
        /// validates the ping and the Signal_Strength packet. It then moves forward to the next
        /// Identification_And_Configuration phase to check the preamble, the packet group and each
        /// packet. The Vr1 and Vr2 parameters are overwritten with the measured values before they
        /// are reported.
        /// </summary>
        public bool ValidateSubtest1(QITestResult testobj, QIvalidationhelper qiPktdata, double Vr1 = -1, double Vr2 = -1)
        {
            bool retValue = false;
            QITestResult TPR_res1 = new QITestResult("5.3.3.1_#8a(1.a) : Initiate Tester message at 40mS after BSUT initiate Digital Ping", 1);
            QITestResult UUT_66_67 = new QITestResult("5.3.3.1_#8a(1.b): 11 bit Preamble checking", 2);
            QITestResult TPR_res1b = new QITestResult("5.3.3.1_#8a(1.c): Signal strength packet as first packet", 3);
            QITestResult TPR_res2 = new QITestResult("5.3.3.1_#8a(1.d) : Verify identification packet", 4);
            QITestResult TPR_res2b = new QITestResult("5.3.3.1_#8a(1.e) : Verify Extended identification packet", 5);
            QITestResult TPR_res2c = new QITestResult("5.3.3.1_#8a(1.f) : Verify Power control hold off", 6);
            QITestResult TPR_res2d = new QITestResult("5.3.3.1_#8a(1.g) : Verify configuration packet", 7);
            QITestResult TPR_res2b2c2d = new QITestResult("5.3.3.1_#8a(1.h) : Verify Time Tstart", 8);
            QITestResult Rectifiedvoltage = new QITestResult("5.3.3.1_#8a(3) : Measure rectified voltage of the DC signal ", 9);
            // The first lookup only decides whether the phase was reached at all. If it returns
            // null, the only result added is an Error on TPR_res1.
            QIPhaseControl phasecontrol = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl,
                Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.Reserved);

            if (phasecontrol != null)
            {
                QIPhaseControl phasecontrol1 = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl,
                    Phase_Type.Identification_And_Configuration_Phase, 0, 4, MsgType.Reserved);
                QIMsg IdenPhaseMessage = null;
                QIMsg StrengthPhaseMessage = null;
                if (phasecontrol1 != null)
                {
                    // Moves back from the found phase to the Ping_Phase before it. The ping, the
                    // Signal_Strength packet and the 40.0 timing check all come from that ping
                    // phase.
                    phasecontrol1 = m_ObjComm.objhelper.GetPreviousQIPhase(qiPktdata.QIPhaseControl, Phase_Type.Ping_Phase, phasecontrol1.index);
                    StrengthPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Signal_Strength, 1);
                    m_ObjComm.objhelper.ValidatepingPhase(TPR_res1, phasecontrol1, 40.0);
                    testobj.AddTest(TPR_res1, true);
                    if (StrengthPhaseMessage != null)
                    {
                        TPR_res1b.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TPR_res1b, StrengthPhaseMessage.GlobalPktIndex, StrengthPhaseMessage.dStartTime, StrengthPhaseMessage.dStopTime);
                    }
                    else
                    {
                        TPR_res1b.UpdateTestResult(TestResult.Error);
                        TPR_res1b.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.");
                    }

                    // Searches forward from the ping phase index, so the preamble and packet
                    // checks use the first Identification_And_Configuration phase after the ping.
                    phasecontrol1 = m_ObjComm.objhelper.GetExpectedQIphase(qiPktdata.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, phasecontrol1.index, 0, MsgType.Reserved);
                    m_ObjComm.objhelper.ValidatePreamble(UUT_66_67, phasecontrol1, 11);
                    testobj.AddTest(UUT_66_67, true);
                    // Sub-results are added in this order: ping, preamble, signal strength, then
                    // the identification group.
                    testobj.AddTest(TPR_res1b, true);

                    List<MsgType> msgtypes = new List<MsgType>
                {
                    MsgType.Identification, MsgType.Extended_Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration
                };

                    // Checks that the phase holds the four listed packet types, with 19 passed as
                    // the timing argument and written to TPR_res2b2c2d. On failure, only TPR_res2
                    // and TPR_res2b2c2d are added, and the rectified voltage result is never
                    // added.
                    if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(TPR_res2b2c2d, phasecontrol1, msgtypes, 19, false))
                    {
                        IdenPhaseMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Identification, 1);
                        m_ObjComm.objhelper.VerifyIdentificationPacket(TPR_res2, IdenPhaseMessage, 1, -1, -1, 0);
                        m_ObjComm.objhelper.VerifyExtendedIdentificationPacket(TPR_res2b, ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Extended_Identification, 1));
                        m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(TPR_res2c, ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Power_Control_Hold_off, 1), 5);
                        m_ObjComm.objhelper.VerifyConfigurationPacket(TPR_res2d, ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Configuration, 1), 1, 0, -1, -1, -1, -1, -1, -1);
                        testobj.AddTest(TPR_res2, true);
                        testobj.AddTest(TPR_res2b, true);
                        testobj.AddTest(TPR_res2c, true);
                        testobj.AddTest(TPR_res2d, true);
                        testobj.AddTest(TPR_res2b2c2d, true);
                        QIMsg UUT_Confmsg = ObjComm.objhelper.GetExpectedPacketfromPhase(phasecontrol1, MsgType.Configuration, 1);
                        if ((StrengthPhaseMessage != null) && (UUT_Confmsg != null))
                        {
                            // Vrec2 is read 0.005 after the Signal_Strength stop time, and Vrec1
                            // is read 0.03 after the Configuration stop time. For example, 5.10
                            // and 4.95 give avgVrect 0.15, which is within the 0.2 limit and so
                            // passes. Vr1 reports Vrec2 and Vr2 reports Vrec1.
                            double avgVrect = 0; double Vrec2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, StrengthPhaseMessage.dStopTime + 0.005, 0.005);
                            double Vrec1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, UUT_Confmsg.dStopTime + 0.03, 0.005);
                            avgVrect = Vrec2 - Vrec1;
                            Vr1 = Vrec2;
                            Vr2 = Vrec1;

                            // The sign of the difference is ignored, and exactly 0.2 still passes.
                            if (Math.Abs(avgVrect) <= 0.2)
                                Rectifiedvoltage.UpdateTestResult(TestResult.PASS);
                            else Rectifiedvoltage.UpdateTestResult(TestResult.FAIL);
                            Rectifiedvoltage.UpdateTestDesc("Measured Rectified voltage of DC signal is V1: " + StaticHelpers.FormatVolt(Math.Abs(Vr1), Units.m_Volt, 3) + ", V2 :" + StaticHelpers.FormatVolt(Math.Abs(Vr2), Units.m_Volt, 3) +
                                ", Difference [V1~V2]:" + StaticHelpers.FormatVolt(Math.Abs(avgVrect), Units.m_Volt, 3) + "Limit: [200mV], Measured Timing at" + StrengthPhaseMessage.dStopTime.ToString() + "S and " + (UUT_Confmsg.dStopTime + 0.03).ToString() + "S.");
                            // The sum of both stop times plus 0.03 is passed as both timing values
                            // of the mapping below.
                            double Timingref = StrengthPhaseMessage.dStopTime + UUT_Confmsg.dStopTime + 0.03;
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", StrengthPhaseMessage.dStopTime.ToString(), avgVrect.ToString(), Measurement_Unit.VOLTAGE_V, "None"));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Rectifiedvoltage, StrengthPhaseMessage.GlobalPktIndex, Timingref, Timingref);
                        }
                        else
                        {
                            Rectifiedvoltage.UpdateTestDesc("TPR unable to send Signal Strength or configuration packet");
                            Rectifiedvoltage.UpdateTestResult(TestResult.Error);
                        }
                        testobj.AddTest(Rectifiedvoltage, true);
                    }
                    else
                    {
                        TPR_res2.UpdateTestResult(TestResult.Error);
                        TPR_res2.UpdateTestDesc("TPR failed to initiate Identificaiton packet.");
                        testobj.AddTest(TPR_res2, true);
                        testobj.AddTest(TPR_res2b2c2d, true);
                    }
                }
                else
                {
                    // The phase was reached, but the second lookup found no matching
                    // Identification_And_Configuration phase. The method returns early with only
                    // TPR_res1 added.
                    TPR_res1.UpdateTestResult(TestResult.Error);
                    TPR_res1.UpdateTestDesc("Tester failed to initiate the group of Identification, Extended Identification, power control hold off and configuration packet Sequence, verify setup and re-run");
                    testobj.AddTest(TPR_res1, true);
                    return retValue;
                }
            }
            else
            {
                TPR_res1.UpdateTestResult(TestResult.Error);
                TPR_res1.UpdateTestDesc("Tester Could not enter into Identificaiton and Configuration Phase, verify setup and re-run");
                testobj.AddTest(TPR_res1, true);
                return retValue;
            }
            return retValue;
        }

        /// <summary>
        /// Builds one status element that waits for a Configuration packet, with the text to show
        /// when it is received and when it is not. ExecuteTestcase passes it to waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs8a()
        {
            List<StatusMessageElement> statusmessageElements = new List<StatusMessageElement>();
            StatusMessageElement temp = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.iFBLibraryEnumsNone);
            temp.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            temp.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusmessageElements.Add(temp);
            return new StatusMessage(statusmessageElements, STATUS_UPDATE.FIRSTCOMINGPKT);
        }
    }
}

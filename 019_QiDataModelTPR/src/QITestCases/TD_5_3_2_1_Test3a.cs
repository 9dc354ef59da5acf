/*
 * Measures the transmitter's operating frequency and the rectified voltage after a BSUT digital
 * ping, with a capture on the Tx_1 coil. Execution starts the service and the tester sequence,
 * repeats the operator action and waits for a frequency measurement. If GetFrequencymsg finds none
 * in the stream's message list, the operator is asked to re-place the coil and the wait is
 * repeated once. The capture is then stored as a QIvalidationhelper. ValidateTest passes the first
 * stored capture to ValidateSubtest. That method adds a frequency subtest checked against the
 * transmitter lookup table and a voltage subtest checked against 3V to 9V.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataResultsModel;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_3_2_1_Test3a : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;//Changed to QI_TesterCommCfg from iTesterCommCfg
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_5_3_2_1_Test3a()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region iTestCase Members
        /// <summary>
        /// Unlike the repeated-run cases, a skip does not end execution early. Exceptions are
        /// logged, and Stop_Service still runs after the try in every case.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;
            try
            {
                ObjComm.Start_Service(testObj.TestId, null, false, (int)CommonMsgs.MsgType.M_SSAGMT_OP);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    string msgCaption = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + System.Environment.NewLine
                                       + "Update Measured values." + System.Environment.NewLine;
                    string promptUsermsgVr = "Update Measured Rectified Voltage values ";
                    double dRefVolt = 0;
                    double doperFreq = 0;
                    double dMeasuredTime = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        ObjComm.StartTestCase(6, 1, CoilType.Tx_1, false, true, true);//--Dig Ping
                        ObjComm.Pol_UserInteractions(TestAction.PROCEED, CoilType.Tx_1, true, true, false);
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount, null, false);
                        ObjComm.Pol_UserInteractions(TestAction.REPEAT, CoilType.Tx_1, true, true, false);
                        ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // need to wait till message received
                        if (m_ObjComm.objhelper.GetFrequencymsg(m_ObjComm.m_StrmSrv.FWAserMsgList, 0, out dMeasuredTime, MsgType.M_A4WP_AC_MEASUREMENT_STARTED) == null)
                        {
                            // Reached when GetFrequencymsg returns null for the stream's message
                            // list. The coil is re-placed and the wait is run a second and final
                            // time.
                            FWAppObj.FWHost.ShowMessage("Please remove the coil and wait for 5 sec and Place the coil then click OK.", FWAppObj.FWHost.AppDisplayName);
                            ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        }
                        // A skip only marks the result. The capture below is still stored, and
                        // ValidateTest later turns SKIPPED into Empty.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }
                        // ValidateTest passes this helper's coilType_TPR on to ValidateSubtest,
                        // where the voltage verdict is given only for Tx_1.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.subtest1, CoilType.Tx_1));
                    }
                    ObjComm.WaitFor(500, null, false, 0, null, false);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, testObj.TestId + " -> ExecuteTestcase () :  _ " + ex);
            }
            ObjComm.Stop_Service(testObj.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Only the first capture is checked. With no capture, the case is NA with a re-run hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;
            #region TestCase_Validation
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult qITest = testCase.TestResultObject;
                if (qITest.TestResult == TestResult.SKIPPED)
                    qITest.TestResult = TestResult.Empty;
                else
                {
                    ValidateSubtest(qITest, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                    testCase.TestResultObject.UpdateTestResult(qITest.TestResult);
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
            }
            #endregion

            return result;
        }
        /// <summary>
        /// Builds subtest C01 for frequency and C02 for voltage and adds them to qITestResult.
        /// Every path that gives up early adds only C01, marked NA. C02 is added only after a
        /// frequency result has been recorded.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool result = false;
            try
            {
                QITestResult testFreqMeasurement = new QITestResult("5.3.2.1_Test3a : Measure F(op) of AC signal ", (int)TestCollInd.C01);
                QITestResult qiRectvolatge = new QITestResult("5.3.2.1_Test3a : Measure V(r) of DC signal #" + coilType.ToString(), (int)TestCollInd.C02);
                List<QIMsg> packets = QIpacketcollector.qIMsgs;
                List<AssersionMsg> amsgs = QIpacketcollector.FWassersionMsgs;

                // Everything is anchored on the digital-ping message received from the BSUT.
                // Without it, only an NA frequency subtest is added.
                QIMsg qImsg_DigiPingSent = m_ObjComm.objhelper.GetQImessage(packets, true, MsgType.M_A4WP_DIGITAL_PING_SENT, MsgCategory.MC_RECVD);// from BSUT
                if (qImsg_DigiPingSent != null)
                {
                    double dVr = -1;
                    AssersionMsg amsg_Frequency = null;
                    double dfrequency = -1;
                    // The initial frequency candidate is searched with the ping message's index.
                    // It can be replaced below by the message of the best voltage sample.
                    amsg_Frequency = m_ObjComm.objhelper.GetFrequencymsg(amsgs, qImsg_DigiPingSent.iMsgInd, out dfrequency, MsgType.M_A4WP_AC_MEASUREMENT_STARTED);
                    // Voltage samples come from the first stored capture, which is also the helper
                    // that ValidateTest passes in as QIpacketcollector.
                    List<AssersionMsg> tempList = qIvalidationhelpers[0].FWassersionMsgs.FindAll(X => X.msgType == MsgType.M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE);
                    List<Tuple<double, double, AssersionMsg>> vrtimeList = new List<Tuple<double, double, AssersionMsg>>();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i].msgType == MsgType.M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE)//M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE
                        {
                            // The rectified-voltage channel is averaged at each sample message's
                            // start time, with 0.0001 as the window argument.
                            double dval_vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, tempList[i].dStartTime, 0.0001);
                            vrtimeList.Add(new Tuple<double, double, AssersionMsg>(dval_vr, tempList[i].dStartTime, tempList[i]));
                        }
                    }
                    Tuple<double, double, AssersionMsg> tp_mVR = null;
                    double tvr = 0;
                    // Keeps the sample with the highest average, and only averages above 0 qualify
                    // because the comparison is strict against a start of 0. For example, averages
                    // 4.2, 5.1 and 4.8 select 5.1. The winning sample's message also replaces
                    // amsg_Frequency, so the frequency is then read from that same message.
                    for (int i = 0; i < vrtimeList.Count; i++)
                    {
                        if (vrtimeList[i].Item1 > tvr)
                        {
                            tp_mVR = vrtimeList[i];
                            tvr = vrtimeList[i].Item1;
                            amsg_Frequency = vrtimeList[i].Item3;
                        }
                    }
                    // Used when no sample qualified. The voltage is then averaged at the frequency
                    // message's start time instead.
                    if (tp_mVR == null && amsg_Frequency != null)
                    {
                        double dval_vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, amsg_Frequency.dStartTime, 0.0001);
                        tp_mVR = new Tuple<double, double, AssersionMsg>(dval_vr, amsg_Frequency.dStartTime, amsg_Frequency);
                    }
                    // If a voltage sample had been chosen, amsg_Frequency would already be set. So
                    // reaching this branch means neither quantity can be judged, and only an NA
                    // frequency subtest is added.
                    if (amsg_Frequency == null)
                    {
                        testFreqMeasurement.UpdateTestResult(TestResult.NA);
                        testFreqMeasurement.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                        qITestResult.AddTest(testFreqMeasurement, true);
                        return result;
                    }
                    double dMeasuredFrequency = amsg_Frequency.F_operatingFreq_kHz;
                    // -1 marks a frequency that was not measured.
                    if (dMeasuredFrequency == -1)
                    {
                        testFreqMeasurement.UpdateTestResult(TestResult.NA);
                        testFreqMeasurement.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                        qITestResult.AddTest(testFreqMeasurement, true);
                        return result;
                    }
                    // Both limits are exclusive. With a table entry of 100 to 200 kHz, 100.0 fails
                    // and 150.3 passes.
                    if (dMeasuredFrequency > m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dMeasuredFrequency < m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                        testFreqMeasurement.UpdateTestResult(TestResult.PASS);
                    else
                        testFreqMeasurement.UpdateTestResult(TestResult.FAIL);
                    // The "###.##" format prints at most two decimals, so 127.456 shows as 127.46
                    // and 127.5 as 127.5.
                    testFreqMeasurement.UpdateTestDesc("Transmitter Operating Frequency is : " + dMeasuredFrequency.ToString("###.##") + "kHz, Limit[" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(amsg_Frequency.dStartTime, Units.SECONDS), (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                    // Links the subtest to the measurement message's packet index and its start
                    // and stop times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(testFreqMeasurement, amsg_Frequency.GlobalPktIndex, amsg_Frequency.dStartTime, amsg_Frequency.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", amsg_Frequency.dStartTime.ToString(), dMeasuredFrequency.ToString(), Measurement_Unit.KHz, "K"));
                    qITestResult.AddTest(testFreqMeasurement, true);

                    if (tp_mVR != null)
                    {
                        double prefvol = -1;
                        prefvol = tp_mVR.Item1;
                        if (coilType == CoilType.Tx_1)
                        {
                            // The range is inclusive, so 3.0 and 9.0 pass and 9.01 fails.
                            if (prefvol < 3 || prefvol > 9)
                            {
                                qiRectvolatge.UpdateTestResult(TestResult.FAIL);
                                qiRectvolatge.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(prefvol, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(tp_mVR.Item2, Units.SECONDS), (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                            }
                            else
                            {
                                qiRectvolatge.UpdateTestResult(TestResult.PASS);
                                qiRectvolatge.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(prefvol, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(tp_mVR.Item2, Units.SECONDS), (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                            }
                            // The voltage is recorded as a measurement at its sample time,
                            // alongside the frequency measurement added earlier.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", tp_mVR.Item2.ToString(), prefvol.ToString(), Measurement_Unit.Volt, "None"));
                            ModuleHelperTPR.Map_TestResult_Timing(qiRectvolatge, tp_mVR.Item2, tp_mVR.Item2);
                        }
                    }
                    qITestResult.AddTest(qiRectvolatge, true);
                }
                else
                {
                    testFreqMeasurement.UpdateTestResult(TestResult.NA);
                    testFreqMeasurement.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", (int)CommonHelper.TestDescResultIndex.FREE_TEXT);
                    qITestResult.AddTest(testFreqMeasurement, true);
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR_LOGGING, testCase.TestId + " -> ValidateSubtest () : " + coilType.ToString() + " _ " + Ex);
            }
            return result;
        }

        /// <summary>
        /// Scans for a digital-ping message followed directly by a transmitter-ID message whose
        /// stop time is at least 0.042 after the ping's start. The first such pair gives the
        /// rectified voltage averaged 0.04 after the ping's stop, and that time is returned through
        /// dmeasuredTime. For example, ping start 1.000, ping stop 1.010 and ID stop 1.050 give a
        /// 0.050 gap, so the voltage is read at 1.050. With no such pair, the method returns -1
        /// with a time of 0.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double result = -1;
            dmeasuredTime = 0;
            // The loop stops one element short of the end because each ping is paired with the
            // message that follows it.
            for (int i = 0; i < (qIMsgs.Count - 1); i++)
            {
                if (qIMsgs[i].msgType == MsgType.M_A4WP_DIGITAL_PING_SENT)
                {
                    if ((i + 1) < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.M_A4WP_TRANSMITTER_ID_RECEIVED)
                        {
                            double dTimeDiff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            if (dTimeDiff >= 0.042)
                            {
                                result = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[i].dStopTime + 0.04, 0.001);
                                dmeasuredTime = (qIMsgs[i].dStopTime + 0.04);
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Defines the message that the waits in ExecuteTestcase watch for: a received
        /// single-sample rectified-voltage message decoded as a frequency measurement. The texts
        /// set below are shown to the operator while it is missing and once it arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> mlist1 = new List<StatusMessageElement>();
            StatusMessageElement msg1 = new StatusMessageElement(MsgType.M_SINGLE_SAMPLE_RECTIFIED_VOLTAGE, true, (int)MsgCategory.MC_RECVD, MsgDecodedEnum.FreqMeasurementMsg);
            msg1.strReceivedExpData = "Tester measured Operating Frequency.";
            msg1.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            mlist1.Add(msg1);
            return new StatusMessage(mlist1, (int)MsgCategory.MC_RECVD);
        }

    }
}

/*
 * Runs a power-signal test on the receiver and judges two subtests from the capture: the
 * transmitter's operating frequency and the rectified voltage. ExecuteTestcase drives the tester
 * through the ST1 coil, waits until an operating-frequency status is seen, and stores the captured
 * messages as a QIvalidationhelper. ValidateTest must run afterwards and reads only the first
 * stored helper. Validation has up to three stages: ValidateSubtest uses OperatingFrequency
 * assertion messages, ReValidateSubtest retries with PowerSignalFrequency messages, and
 * ValidateUsingDMAData measures frequency from raw coil samples. Each later stage runs only when
 * the earlier one marked the frequency subtest FAIL, and each stage adds its measurements to the
 * shared tester object's m_MeasurementObj.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using WinForms = System.Windows.Forms;

using TelroTra;
using AppFrameWork;
using QiDataResultsModel;
using System.Runtime.CompilerServices;
using LordeLix;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest is called, since both
    /// dereference it without a null check.
    /// </summary>
    public class TD_6_1_1_Test_3a_Power_Signal_Characteristics : iTestCase
    {
        #region TD_6_1_1_Test_3a_Power_Signal_Characteristics Execute Steps
        #region testCase
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        #endregion Properties

        #region Local vars
        /// <summary>
        /// Tester object from the constructor. Its objhelper locates messages and its
        /// m_MeasurementObj collects the reported measurements for every validation stage.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captures are appended by ExecuteTestcase and never cleared. ValidateTest reads only
        /// index 0, so on a reused instance the oldest capture is the one validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion Local vars

        #region QI_TesterCommCfg
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        #endregion

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        #region Initialize
        public TD_6_1_1_Test_3a_Power_Signal_Characteristics()
        {
            // Both fields are ready at construction, so ExecuteTestcase can use ObjComm and add to
            // the list without null checks.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        } 
        #endregion Initialize

        #region ExecuteTestcase
        public bool ExecuteTestcase()
        {
            bool bRetStatus = false;

            try
            {
                // The service is started for this test id before anything else. It is stopped at
                // the end whether or not the test is selected, provided nothing throws first.
                ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 100);

                if (testCase.TestResultObject.m_IsSelected)
                {
                    string message = "Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine +
                                   "Update Measured values.";

                    string title = "Update Measured Rectified Voltage values ";

                    double dRefVolt = 0;
                    double doperFreq = 0;
                    double powerLevel = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // The capture is taken on coil ST1. The same coil is stored with the
                        // messages below, so validation reports against it.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.ST1, SectionID.Section_A6, false, true, null, false, -1, true, 0);

                        ObjComm.Pol_UserInteractions(TestAction.PowerControl, CoilType.ST1, true, true);
                        ObjComm.Pol_UserInteractions(TestAction.StartPower, CoilType.ST1, true, true);
                        // Waits on the tester using the criteria built by AddStatusMsgs, which
                        // expect an operating-frequency measurement. The collected messages are
                        // then read with Getupdatedmsgs.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Ties the message snapshot to the subtest enum and coil, so ValidateTest
                        // can pass coilType_TPR back into ValidateSubtest.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.ST1));

                    }
                }

                ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and swallowed. ValidateTest then decides
                // the outcome from whatever captures were stored.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId.ToString() + ex);
            }
            return bRetStatus;
        }
        #endregion Test Method Definition

        #region ValidateTest()
        public bool ValidateTest()
        {
            bool bRetStatus = false;

            // An empty list means nothing was stored: either the test was not selected or
            // ExecuteTestcase threw before the Add.
            if (qIvalidationhelpers.Count > 0)
            {
                QITestResult TestResult = testCase.TestResultObject;

                // Only the first capture is validated. ValidateSubtest adds its subtests to
                // TestResult and may hand off to the later stages itself.
                ValidateSubtest(TestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                testCase.TestResultObject.UpdateTestResult(TestResult.TestResult); //This has been added in order to show either PASS or FAIL in UI
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }

            return bRetStatus;
        } 
        #endregion
        /// <summary>
        /// Second validation stage, reached from ValidateSubtest after a frequency FAIL. It works
        /// like ValidateSubtest but takes PowerSignalFrequency assertion messages as candidates,
        /// falling back to OperatingFrequency ones when there are none. If the frequency still
        /// fails, it hands over to ValidateUsingDMAData.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetStatus = false;
            try
            {
                QITestResult operFreq = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                QITestResult refVolt = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> data = QIpacketcollector.qIMsgs;
                List<AssersionMsg> fsnMsgs = QIpacketcollector.FWassersionMsgs;

                // The first DataSignalStrength message serves as the digital ping. Without one, no
                // measurement is attempted and the frequency subtest becomes Error.
                QIMsg digitalPing = m_ObjComm.objhelper.GetQImessage(data, true, MsgType.DataSignalStrength);

                if (digitalPing != null)
                {
                    double dOpfreq = -1;
                    AssersionMsg freqMsg = null;
                    double measuredTime = -1;

                    // Initial candidate, located from the ping's message index. It survives only
                    // if no collected candidate wins the highest-average selection below.
                    freqMsg = m_ObjComm.objhelper.GetFrequencymsg(fsnMsgs, digitalPing.iMsgInd, out measuredTime, MsgType.PowerSignalFrequency);

                    var filteredmsg = fsnMsgs.FindAll(x => x.msgType == MsgType.PowerSignalFrequency);

                    List<Tuple<double, double, AssersionMsg>> collectedval = new List<Tuple<double, double, AssersionMsg>>();
                    if (filteredmsg.Count > 0)
                    {
                        for (int i = 0; i < filteredmsg.Count; i++)
                        {
                            if (filteredmsg[i].msgType == MsgType.PowerSignalFrequency)
                            {
                                // Each candidate is paired with the average value read at its
                                // start time, plus that start time and the message. The average is
                                // what later selects the candidate.
                                double refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredmsg[i].dStartTime, 0.0001);

                                collectedval.Add(new Tuple<double, double, AssersionMsg>(refVoltage, filteredmsg[i].dStartTime, filteredmsg[i]));
                            }
                        }
                    }
                    else
                    {
                        // There are no PowerSignalFrequency messages at all, so OperatingFrequency
                        // messages are collected the same way instead.
                        filteredmsg = fsnMsgs.FindAll(x => x.msgType == MsgType.OperatingFrequency);
                        for (int i = 0; i < filteredmsg.Count; i++)
                        {
                            if (filteredmsg[i].msgType == MsgType.OperatingFrequency)
                            {
                                double refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredmsg[i].dStartTime, 0.0001);

                                collectedval.Add(new Tuple<double, double, AssersionMsg>(refVoltage, filteredmsg[i].dStartTime, filteredmsg[i]));

                            }
                        }

                    }
                    // Picks the candidate with the highest average, and that candidate replaces
                    // freqMsg; for averages 4.2, 6.8 and 5.1 the second wins. The running maximum
                    // starts at 0, so averages at or below zero never win.
                    Tuple<double, double, AssersionMsg> maxtuple = null;
                    double maxValue = 0;
                    for (int i = 0; i < collectedval.Count; i++)
                    {
                        if (collectedval[i].Item1 > maxValue)
                        {
                            maxtuple = collectedval[i];
                            maxValue = collectedval[i].Item1;

                            freqMsg = collectedval[i].Item3;
                        }
                    }
                    // If no candidate won, the located message is used with its own average, so
                    // maxtuple is set whenever freqMsg is.
                    if (maxtuple == null && freqMsg != null)
                    {
                        double refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, freqMsg.dStartTime, 0.0001);

                        maxtuple = new Tuple<double, double, AssersionMsg>(refVoltage, freqMsg.dStartTime, freqMsg);
                    }
                    // Without a frequency message the subtest is Error and the method returns at
                    // once. This skips the voltage subtest and the FAIL hand-off below.
                    if (freqMsg == null)
                    {
                        operFreq.UpdateTestResult(TestResult.Error);
                        operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(operFreq, true);
                        bRetStatus = false;
                        return bRetStatus;
                    }
                    else
                    {
                        dOpfreq = freqMsg.F_operatingFreq_kHz;
                        ModuleHelperTPR.Map_TestResult_Index_Timing(operFreq, freqMsg.GlobalPktIndex, freqMsg.dStartTime, freqMsg.dStartTime);
                    }

                    // -1 marks a message that carries no frequency value.
                    if (dOpfreq == -1)
                    {
                        operFreq.UpdateTestResult(TestResult.Error);
                        operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(operFreq, true);
                        bRetStatus = false;
                        return bRetStatus;
                    }

                    // In WPC mode the limits are a fixed inclusive 87 to 205 kHz, so 205.0 passes
                    // and 205.01 fails. In other modes the inclusive min and max come from the
                    // lookup table entry for CommonHelper.transmitterType.
                    if (QIHelper.QIAppmode == QIAppMode.WPC)
                    {

                        if (dOpfreq >= 87 && dOpfreq <= 205)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpfreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);

                    }
                    else
                    {
                        if (dOpfreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOpfreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpfreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);
                    }

                    // The frequency is recorded as a measurement whether it passed or failed.
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", freqMsg.dStartTime.ToString(), dOpfreq.ToString(), Measurement_Unit.Frequency, "K"));

                    qITestResult.AddTest(operFreq, true);
                    if (maxtuple != null)
                    {
                        double minmmrefVoltage = -1;

                        minmmrefVoltage = maxtuple.Item1;

                        // Voltage passes from 3 to 9 inclusive: 3.0 and 9.0 pass, 2.99 and 9.01
                        // fail. It is the average tied to the chosen frequency message, so both
                        // subtests refer to the same moment.
                        if (minmmrefVoltage < 3 || minmmrefVoltage > 9)
                        {
                            refVolt.UpdateTestResult(TestResult.FAIL);
                            refVolt.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);
                        }
                        else
                        {
                            refVolt.UpdateTestResult(TestResult.PASS);
                            refVolt.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);
                        }


                        ModuleHelperTPR.Map_TestResult_Index_Timing(refVolt, freqMsg.GlobalPktIndex, freqMsg.dStartTime, freqMsg.dStartTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", freqMsg.dStartTime.ToString(), minmmrefVoltage.ToString(), Measurement_Unit.Voltage, "None"));

                    }

                    qITestResult.AddTest(refVolt, true);
                }
                else
                {
                    // With no ping, only the Error frequency subtest is added and no voltage
                    // subtest.
                    operFreq.UpdateTestResult(TestResult.Error);
                    operFreq.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(operFreq, true);
                }

                // Only a FAIL reaches the DMA stage. Error results from a missing ping or
                // frequency stop at this stage.
                if (operFreq.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends this stage with only a log entry. Subtests added before it
                // remain, and no later stage runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
            }
            return bRetStatus;
        }

        #region ValidateUsingDMAData
        /// <summary>
        /// Last stage: measures frequency from raw coil-voltage samples instead of tester messages.
        /// Each captured sequence of DataSignalStrength, PowerSignalFrequency and OperFreqPing
        /// gives one frequency, keyed by the sequence's second message. The key with the highest
        /// average value at its start time decides both subtests.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetStatus = false;

            QITestResult operFreq = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
            QITestResult refVolt = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);

            try
            {
                DataStreamService _objData = DataStreamService.getDatastreamerServiceObj(false);
                double dOpfreq = -1;
                double refVoltage = -1;
                AssersionMsg freqMsg = null;
                QISignalLane dmaData = new QISignalLane();
                Dictionary<iMsg, double> freqdict = new Dictionary<iMsg, double>();

                // Each inner list is a message sequence matching these types. The code uses its
                // first, second and last entries, so each sequence needs at least two.
                List<List<iMsg>> fopmsgs = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.DataSignalStrength, MsgType.PowerSignalFrequency, MsgType.OperFreqPing });
                foreach (var item in fopmsgs)
                {
                    FSKEyeData testQAccept_FskEyedata = new FSKEyeData();
                    // The sample window runs from the end of the first message to the start of the
                    // last, so only the samples between them are analysed.
                    _objData.FormatFSKEyeData(item.First().dStopTime, item.Last().dStartTime, out testQAccept_FskEyedata);


                    if (testQAccept_FskEyedata != null)
                    {
                        // Coil voltage samples are cast to ushort and decoded as 12-bit ADC values
                        // before analysis.
                        List<double> DmaCollection = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, testQAccept_FskEyedata.CoilVoltage.ConvertAll(x => (ushort)x));

                        // One signal lane is reused for every sequence. Its buffer, limits and
                        // indexes are rewritten below before each measurement.
                        dmaData.ReadSignal();

                        if (DmaCollection.Count > 0)
                        {
                            dmaData.m_Signal.DataChunkBuffer = DmaCollection.ToArray();
                            dmaData.m_Signal.MaxValue = DmaCollection.Max();
                            dmaData.m_Signal.MinValue = DmaCollection.Min();
                            dmaData.m_Signal.RecordLength = DmaCollection.Count();
                            dmaData.m_Signal.SampleRate = 2.4e-07;
                            dmaData.m_Signal.ChunkEndIndex = DmaCollection.Count();
                            dmaData.m_Signal.ChunkStartIndex = 0;
                            // Edge crossings over the whole buffer, bounded by the measured max
                            // and min, give the power-cycle periods used for the frequency.
                            dmaData.UpdateEdgeCrossings(dmaData.m_Signal.MaxValue, dmaData.m_Signal.MinValue, 0, dmaData.m_Signal.DataChunkBuffer.Length);
                            dmaData.m_Signal.ChunkStartIndex = 0;
                            dmaData.m_Signal.ChunkEndIndex = DmaCollection.Count;
                            List<PowerCycleTimeperiod> periods = dmaData.GetTimePeriods();
                            // Frequency is 1,000,000 divided by the result of GetoperatingFreq: a
                            // result of 8000 gives 125, which is then compared against the kHz
                            // limits.
                            dOpfreq = 1000000 / dmaData.GetoperatingFreq(periods);
                            // A repeated key would make Dictionary.Add throw, ending the stage in
                            // the catch below.
                            freqdict.Add(item[1], dOpfreq);
                        }
                    }
                    else
                    {
                        // A sequence without eye data adds an Error frequency subtest, but the
                        // loop goes on with the remaining sequences.
                        operFreq.UpdateTestResult(TestResult.Error);
                        operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(operFreq, true);
                    }

                }

                if (freqdict.Count > 0)
                {
                    iMsg measuredpingmsg = null;
                    double measureperc = 0;
                    // Same selection rule as the message stages: the key with the highest average
                    // above zero wins, so averages 5.5 and 7.0 pick the second.
                    foreach (var item in freqdict)
                    {
                        refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, item.Key.dStartTime, 0.0001);
                        if (refVoltage > measureperc)
                        {
                            measureperc = refVoltage;
                            measuredpingmsg = item.Key;
                        }

                    }


                    bool donottake = true;
                    // Same inclusive limits as the message stages: a fixed 87 to 205 kHz in WPC
                    // mode, otherwise the lookup table entry for the transmitter type.
                    if (QIHelper.QIAppmode == QIAppMode.WPC)
                    {
                        if (freqdict[measuredpingmsg] >= 87 && freqdict[measuredpingmsg] <= 205)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + freqdict[measuredpingmsg].ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(measuredpingmsg.dStartTime, Units.SECONDS), -1);


                    }

                    else
                    {
                        if (freqdict[measuredpingmsg] >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && freqdict[measuredpingmsg] <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + freqdict[measuredpingmsg].ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]  Measured at " + StaticHelpers.FormatTime(measuredpingmsg.dStartTime, Units.SECONDS), -1);
                    }
                    qITestResult.AddTest(operFreq, true);
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", measuredpingmsg.dStartTime.ToString(), freqdict[measuredpingmsg].ToString(), Measurement_Unit.Frequency, "K"));
                    double minmmrefVoltage = -1;
                    // Read again with the same arguments used for the selection, so it equals the
                    // winning average.
                    minmmrefVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, measuredpingmsg.dStartTime, 0.0001);

                    if (minmmrefVoltage < 3 || minmmrefVoltage > 9)
                    {
                        refVolt.UpdateTestResult(TestResult.FAIL);
                        refVolt.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(measuredpingmsg.dStartTime, Units.SECONDS), -1);
                    }
                    else
                    {
                        refVolt.UpdateTestResult(TestResult.PASS);
                        refVolt.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(measuredpingmsg.dStartTime, Units.SECONDS), -1);
                    }
                    qITestResult.AddTest(refVolt, true);
                }
                else
                {
                    operFreq.UpdateTestResult(TestResult.Error);
                    operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and subtests already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);

            }
        }
        #endregion ValidateUsingDMAData

        #region ValidateSubtest
        /// <summary>
        /// First validation stage. It anchors on the first digital-ping message and chooses, among
        /// all OperatingFrequency assertion messages, the one whose average value at its start time
        /// is highest. It then judges that message's frequency against the limits and the same
        /// average against 3 to 9 V. On a frequency FAIL it hands over to ReValidateSubtest, which
        /// may go on to ValidateUsingDMAData.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool bRetStatus = false;

            try
            {
                QITestResult operFreq = new QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                QITestResult refVolt = new QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                List<QIMsg> data = QIpacketcollector.qIMsgs;
                List<AssersionMsg> fsnMsgs = QIpacketcollector.FWassersionMsgs;

                QIMsg digitalPing = m_ObjComm.objhelper.GetQImessage(data, true, MsgType.DataSignalStrength);

                if (digitalPing != null)
                {
                    double dOpfreq = -1;
                    double refVoltage = -1;
                    AssersionMsg freqMsg = null;
                    double measureDelayping = -1;

                    // Initial candidate, located from the ping's message index. It is used only if
                    // no collected message has an average above zero.
                    freqMsg = m_ObjComm.objhelper.GetFrequencymsg(fsnMsgs, digitalPing.iMsgInd, out measureDelayping, MsgType.OperatingFrequency);
                    var filteredmsg = fsnMsgs.FindAll(x => x.msgType == MsgType.OperatingFrequency);

                    List<Tuple<double, double, AssersionMsg>> collectedval = new List<Tuple<double, double, AssersionMsg>>();
                    filteredmsg = fsnMsgs.FindAll(x => x.msgType == MsgType.OperatingFrequency);
                    for (int i = 0; i < filteredmsg.Count; i++)
                    {
                        if (filteredmsg[i].msgType == MsgType.OperatingFrequency)
                        {

                            // Each OperatingFrequency message is scored by the average value read
                            // at its start time.
                            refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, filteredmsg[i].dStartTime, 0.0001);

                            collectedval.Add(new Tuple<double, double, AssersionMsg>(refVoltage, filteredmsg[i].dStartTime, filteredmsg[i]));

                        }
                    }

                    Tuple<double, double, AssersionMsg> maxtuple = null;
                    double maxValue = 0;
                    // Highest average wins and replaces freqMsg; for 4.2, 6.8 and 5.1 the second
                    // message is chosen.
                    for (int i = 0; i < collectedval.Count; i++)
                    {
                        if (collectedval[i].Item1 > maxValue)
                        {
                            maxtuple = collectedval[i];
                            maxValue = collectedval[i].Item1;

                            freqMsg = collectedval[i].Item3;
                        }
                    }
                    // With no winner, the located message is used with its own average, so
                    // maxtuple is set whenever freqMsg is.
                    if (maxtuple == null && freqMsg != null)
                    {
                        refVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, freqMsg.dStartTime, 0.0001);

                        maxtuple = new Tuple<double, double, AssersionMsg>(refVoltage, freqMsg.dStartTime, freqMsg);
                    }


                    // A missing frequency message returns early with Error, so neither the voltage
                    // subtest nor the FAIL hand-off runs.
                    if (freqMsg == null)
                    {
                        operFreq.UpdateTestResult(TestResult.Error);
                        operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(operFreq, true);
                        bRetStatus = false;
                        return bRetStatus;
                    }
                    else
                    {
                        dOpfreq = freqMsg.F_operatingFreq_kHz;
                        ModuleHelperTPR.Map_TestResult_Index_Timing(operFreq, freqMsg.GlobalPktIndex, freqMsg.dStartTime, freqMsg.dStartTime);
                    }

                    if (dOpfreq == -1)
                    {
                        operFreq.UpdateTestResult(TestResult.Error);
                        operFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(operFreq, true);
                        bRetStatus = false;
                        return bRetStatus;
                    }

                    // Inclusive limits: 87 to 205 kHz in WPC mode, otherwise the lookup table min
                    // and max for CommonHelper.transmitterType.
                    if (QIHelper.QIAppmode == QIAppMode.WPC)
                    {
                        if (dOpfreq >= 87 && dOpfreq <= 205)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpfreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);

                    }
                    else
                    {
                        if (dOpfreq >= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOpfreq <= ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            operFreq.UpdateTestResult(TestResult.PASS);
                        else
                            operFreq.UpdateTestResult(TestResult.FAIL);

                        operFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOpfreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);

                    }

                    // Maps the frequency subtest again, this time spanning the message's start to
                    // stop time, after the start-only mapping above.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(operFreq, freqMsg.GlobalPktIndex, freqMsg.dStartTime, freqMsg.dStopTime);

                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", freqMsg.dStartTime.ToString(), dOpfreq.ToString(), Measurement_Unit.Frequency, "K"));

                    qITestResult.AddTest(operFreq, true);
                    if (maxtuple != null)
                    {

                        double minmmrefVoltage = -1;

                        minmmrefVoltage = maxtuple.Item1;

                        // Passes only from 3 to 9 inclusive, using the winning average, so 9.0
                        // passes and 9.01 fails.
                        if (minmmrefVoltage < 3 || minmmrefVoltage > 9)
                        {
                            refVolt.UpdateTestResult(TestResult.FAIL);
                            refVolt.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);
                        }
                        else
                        {
                            refVolt.UpdateTestResult(TestResult.PASS);
                            refVolt.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(minmmrefVoltage, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(freqMsg.dStartTime, Units.SECONDS), -1);
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(refVolt, freqMsg.GlobalPktIndex, freqMsg.dStartTime, freqMsg.dStartTime);

                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", freqMsg.dStartTime.ToString(), minmmrefVoltage.ToString(), Measurement_Unit.Voltage, "None"));

                    }

                    qITestResult.AddTest(refVolt, true);
                }
                else
                {
                    operFreq.UpdateTestResult(TestResult.Error);
                    operFreq.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(operFreq, true);
                }

                // Only a FAIL leads to the retry with PowerSignalFrequency messages; an Error
                // result ends validation here.
                if (operFreq.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ReValidateSubtest(qITestResult, QIpacketcollector, coilType);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with test id and coil. Subtests already added stay, and no
                // retry runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);

            }
            return bRetStatus;
        }
        #endregion

        #region ValidateRectifiedVoltage
        /// <summary>
        /// Finds the first DataSignalStrength message followed directly by OperFreqPing where the
        /// span from the first's start to the second's stop is at least 0.042. It then reads the
        /// average value 0.04 after the first message's stop. For start 1.000 and next stop 1.050
        /// the span is 0.050, so the reading is taken at stop plus 0.04, and that time is returned
        /// through dmeasuredTime. Returns -1 with time 0 when no pair qualifies.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double retvalue = -1;

            dmeasuredTime = 0;
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.DataSignalStrength)
                {
                    if (i + 1 < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.OperFreqPing)
                        {

                            double delta = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;

                            if (delta >= 0.042)
                            {
                                retvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qIMsgs[i].dStopTime + 0.04, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                break;
                            }
                        }
                    }
                }
            }

            return retvalue;
        }
        #endregion
        /// <summary>
        /// Builds the wait criteria for ExecuteTestcase: one element expecting an
        /// OperatingFrequency status, with the texts to show once it has been received and while it
        /// has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElementsList = new List<StatusMessageElement>();

            StatusMessageElement statusMessageElements = new StatusMessageElement(MsgType.OperatingFrequency, true, 1, MsgDecodedEnum.STATUS_Bits);
            statusMessageElements.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMessageElements.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMessageElementsList.Add(statusMessageElements);

            return new StatusMessage(statusMessageElementsList, 1);
        }
        #endregion TD_6_1_1_Test_3a_Power_Signal_Characteristics Execute Steps
    }
}

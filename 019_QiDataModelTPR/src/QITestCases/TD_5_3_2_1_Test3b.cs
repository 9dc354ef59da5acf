/*
 * Runs one test-coil capture against the transmitter and then grades it in two subtests: operating
 * frequency and rectified voltage. ExecuteTestcase starts the tester service, drives the coil
 * placement and waits for an oscillator-frequency status. It then stores the captured messages as
 * a QIvalidationhelper in qIvalidationhelpers. ValidateTest must run after that: it passes the
 * first stored helper to ValidateSubtest, which adds child results to the case's TestResultObject
 * and measurement entries to testCase.m_MeasurementObj. The testCase property has to be set before
 * either call, because both dereference it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;
using AppFrameWork;
using static QiDataResultsModel.CommonHelper;
using static QiDataModelTPR.ModuleHelperTPR;
using System.Windows;
using static AppFrameWork.StaticHelpers;
using static AppFrameWork.FWAppObj;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCases
{
    /// <summary>
    /// Test case for the TestCoil variant; TD_5_3_2_1_Test3c repeats the same flow for TestCoil2
    /// with a wider voltage window.
    /// </summary>
    public class TD_5_3_2_1_Test3b : iTestCase
    {
        #region [Constructors]
        public TD_5_3_2_1_Test3b()
        {
            // The tester communication object comes from QI_TesterCommCfg.GetTesterCommCfgObject
            // rather than being passed in; the ObjComm setter can replace it afterwards.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // Starts empty. ExecuteTestcase appends one helper per selected run, and ValidateTest
            // reports Error while the list is still empty.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Null until set. ExecuteTestcase, ValidateTest and ValidateSubtest all read TestId,
        /// TestResultObject or m_MeasurementObj from it.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }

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
        #endregion

        #region [Private members]
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region [Methods]
        /// <summary>
        /// Returns false on every path; the outcome is recorded through TestResultObject and the
        /// collected helpers instead. Any exception in the try block is written to the debug log,
        /// and Stop_Service still runs afterwards because it sits outside the try.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retStatus = false;
            try
            {
               
                // The service is started before any coil interaction and stopped at the end of the
                // method, so the two calls bracket the whole capture.
                ObjComm.Start_Service(testObj.TestId, null, false);

                #region [Skip subtest]
                // When the case is not selected, nothing is captured and no helper is added, so a
                // later ValidateTest reports Error.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    double dActiveReportTime = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Sets up the run for the test coil; the same coil type is sent with the
                        // Start interaction and stored with the helper below.
                        ObjComm.StartTestCase(6, 1, CoilType.TestCoil, false, true, true);

                        // The Pol action with NoCoil goes first, then a 500 ms wait, before Start
                        // is sent with the test coil.
                        ObjComm.Pol_UserInteractions(TestAction.Pol, CoilType.NoCoil);
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TestCoil);

                        // Waits for the status built by AddStatusMsgs, an oscillator output
                        // frequency from the tester, bounded by the two-minute timing parameter.
                        ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                        // If no Eval_Analog_Metrics message is found from index 0 in the stream's
                        // assertion list, the user is asked to re-seat the coil and the wait is
                        // repeated once; the result of the second wait is not checked again.
                        if (m_ObjComm.objhelper.GetFrequencymsg(m_ObjComm.m_StrmSrv.FWAserMsgList, 0, out dActiveReportTime, MsgType.Eval_Analog_Metrics) == null)
                        {
                            FWAppObj.FWHost.ShowMessage("Please remove the coil and wait for 5 sec and Place the coil then click OK.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                            ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        }


                        // A global skip flag marks the result SKIPPED here. The captured messages
                        // are still stored, and ValidateTest turns SKIPPED into
                        // NotTested_NotSelected.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }

                        // Snapshots the messages gathered so far with the coil type; ValidateTest
                        // only reads the first helper in the list.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, CoilType.TestCoil));
                    }

                    ObjComm.WaitFor(500);
                }
                #endregion

            }
            catch (Exception e)
            {
                // The log line carries the TestId and the exception text so a failure in the
                // interaction steps can be traced to this case.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testObj.TestId + " -> ExecuteTestcase () :  _ " + e);
            }

            ObjComm.Stop_Service(testObj.TestId, null, false);
            return retStatus;
        }

        /// <summary>
        /// Returns false on every path. With no captured helper it sets Error; with a SKIPPED
        /// result it changes it to NotTested_NotSelected without validating; otherwise it validates
        /// the first helper using the coil type stored in that helper.
        /// </summary>
        public bool ValidateTest()
        {
            bool retStatus = false;

            if (qIvalidationhelpers.Count > 0)
            {

                QITestResult qITestResult = testCase.TestResultObject;

                if (qITestResult.TestResult == TestResult.SKIPPED)
                    qITestResult.TestResult = TestResult.NotTested_NotSelected;
                else
                {
                    ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                    // Writes back, through UpdateTestResult, the overall result that
                    // ValidateSubtest left on the same object.
                    testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
                }
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retStatus;
        }

        /// <summary>
        /// Adds up to two child results to qITestResult: operating frequency (index 1) and
        /// rectified voltage (index 2). An early return after a frequency Error leaves out the
        /// voltage child. An exception is logged, and the method still returns false.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool retStatus = false;


            try
            {
                #region [Declaration]
                QiDataResultsModel.QITestResult qITestResult_m_OperatingFreq = new QiDataResultsModel.QITestResult("5.3.2.1_Test3b : Measure F(op) of AC signal ", 1);
                QiDataResultsModel.QITestResult qITestResult_m_RctVoltage = new QiDataResultsModel.QITestResult("5.3.2.1_Test3b : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                #endregion


                // QImsgs holds decoded packets and assersionMsgs the tester's assertion messages.
                // The active ping is searched for in QImsgs, and its iMsgInd is the start index
                // used in assersionMsgs.
                var QImsgs = QIpacketcollector.qIMsgs;
                var assersionMsgs = QIpacketcollector.FWassersionMsgs;
                var ActivePing = ObjComm.objhelper.GetQImessage(QImsgs, true, MsgType.Eval_Ping_Active, MsgCategory.ActivePing_Received);
                // Without a received active ping, only an Error frequency child is added and no
                // voltage child is created.
                if (ActivePing != null)
                {
                    #region [_Measure Operating Frequency]

                    double dOperfreq = -1;
                    AssersionMsg ackMsg = null;
                    double refVltime = -1;
                    // refVltime receives the Ack message's timestamp; ackMsg may be replaced below.
                    ackMsg = m_ObjComm.objhelper.GetFrequencymsg(assersionMsgs, ActivePing.iMsgInd, out refVltime, MsgType.ACK);


                    // Oscillator frequency messages are taken from the first stored helper, not
                    // from the QIpacketcollector argument; the type check inside the loop repeats
                    // the FindAll filter.
                    var dRefVolt_List = qIvalidationhelpers[0].FWassersionMsgs.FindAll(x => (int)x.msgType == (int)MsgType.OscillatorOutputFrequency);
                    List<Tuple<double, double, AssersionMsg>> RefVoltList = new List<Tuple<double, double, AssersionMsg>>();

                    for (int subfreqind = 0; subfreqind < dRefVolt_List.Count; subfreqind++)
                    {
                        if ((int)dRefVolt_List[subfreqind].msgType == (int)MsgType.OscillatorOutputFrequency)
                        {
                            // Averages the voltage channel over a 0.0001 s window at each
                            // message's start time. Item1 is that average, Item2 the start time
                            // and Item3 the message.
                            double Valdatimevol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage,
                                                        dRefVolt_List[subfreqind].dStartTime, 0.0001, "");

                            RefVoltList.Add(new Tuple<double, double, AssersionMsg>(Valdatimevol, dRefVolt_List[subfreqind].dStartTime, dRefVolt_List[subfreqind]));
                        }
                    }


                    Tuple<double, double, AssersionMsg> SampledRefVoltage = null;

                    // Starting at 0 means only strictly positive averages can be picked, and a tie
                    // keeps the earlier entry. Example: averages 0, 4.2, 4.2 select the second
                    // entry, and ackMsg becomes that oscillator message instead of the Ack.
                    double dmax = 0.0;

                    for (int voltts = 0; voltts < RefVoltList.Count; voltts++)
                    {
                        if (RefVoltList[voltts].Item1 > dmax)
                        {
                            SampledRefVoltage = RefVoltList[voltts];
                            dmax = RefVoltList[voltts].Item1;
                            ackMsg = RefVoltList[voltts].Item3;
                        }
                    }

                    // When no positive average exists, the sample time falls back to the Ack
                    // message's start time. If no Ack was found either, SampledRefVoltage stays
                    // null.
                    if (SampledRefVoltage == null && ackMsg != null)
                    {
                        double Valdatimevol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage,
                                                                            ackMsg.dStartTime, 0.0001, "");

                        SampledRefVoltage = new Tuple<double, double, AssersionMsg>(Valdatimevol, ackMsg.dStartTime, ackMsg);
                    }


                    if (ackMsg != null)
                    {
                        // The frequency comes from whichever message ended up in ackMsg, so it can
                        // be the selected oscillator message rather than the Ack.
                        dOperfreq = ackMsg.F_operatingFreq_kHz;

                        // -1 is treated as a failed measurement: Error is recorded and the method
                        // returns before any voltage child is added.
                        if (dOperfreq == -1)
                        {
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.Error);
                            qITestResult_m_OperatingFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                            qITestResult.AddTest(qITestResult_m_OperatingFreq, true);
                            return false;
                        }

                        // Both limits are exclusive, so a frequency exactly equal to dMinvalue or
                        // dmaxvalue fails. The limits are looked up by
                        // CommonHelper.transmitterType.
                        if (dOperfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOperfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.PASS);

                        else
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.FAIL);

                        // The format "###.##" keeps up to two decimals, so 127.456 is shown as
                        // 127.46.
                        qITestResult_m_OperatingFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperfreq.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", ackMsg.dStartTime.ToString(), dOperfreq.ToString(), Measurement_Unit.frequency, "K"));
                        // Links the child result to the message's global packet index and its
                        // start and stop times.
                        Map_TestResult_Index_Timing(qITestResult_m_OperatingFreq, ackMsg.GlobalPktIndex, ackMsg.dStartTime, ackMsg.dStopTime);

                        qITestResult.AddTest(qITestResult_m_OperatingFreq, true);
                    }
                    else
                    {
                        qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.Error);
                        qITestResult_m_OperatingFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                        qITestResult.AddTest(qITestResult_m_OperatingFreq, true);
                        return false;
                    }

                    if (SampledRefVoltage != null)
                    {
                        //Validate Rectified Voltage
                        double vr = -1;
                        // Vr is averaged over 0.01 s at SampledRefVoltage's time, which is the
                        // start time of the chosen ackMsg quoted in the report text.
                        vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage, SampledRefVoltage.Item2, 0.01, "");

                        #region [4.4.10.1_Test:	Rectified voltage during matching]

                        // The pass window is inclusive, 3 V to 9 V: 3.0 passes and 9.01 fails. For
                        // any other coil type no verdict, measurement entry or timing map is set,
                        // but the child is still added below.
                        if (coilType == CoilType.TestCoil)
                        {
                            if (vr < 3 || vr > 9)
                            {

                                qITestResult_m_RctVoltage.UpdateTestResult(TestResult.FAIL);
                                qITestResult_m_RctVoltage.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vr, Units.Voltage, 3) + "Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {

                                qITestResult_m_RctVoltage.UpdateTestResult(TestResult.PASS);
                                qITestResult_m_RctVoltage.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vr, Units.Voltage, 3) + "Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);
                            }

                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", ackMsg.dStartTime.ToString(), vr.ToString(), Measurement_Unit.volatage_measurement));
                            Map_TestResult_Index_Timing(qITestResult_m_RctVoltage, ackMsg.GlobalPktIndex, ackMsg.dStartTime, ackMsg.dStopTime);
                        }
                        #endregion
                    }
                    // Added whenever the frequency step completed, even when SampledRefVoltage was
                    // null.
                    qITestResult.AddTest(qITestResult_m_RctVoltage, true);
                    #endregion

                }
                else
                {
                    qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.Error);
                    qITestResult_m_OperatingFreq.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.", -1);
                    qITestResult.AddTest(qITestResult_m_OperatingFreq, true);
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testCase.TestId + " -> ValidateSubtest () : " + coilType.ToString() + " _ " + e);
            }

            return retStatus;
        }

        /// <summary>
        /// Finds the first Eval_Ping_Active that is directly followed by Eval_Ping_Digital, where
        /// the time from the active start to the digital stop is at least 0.042 s. It then averages
        /// voltage over 0.001 s, starting 0.04 s after the active ping stops. Example: active
        /// 1.000–1.010 s and digital stop 1.050 s give 0.050 s, so the sample is taken at 1.050 s.
        /// If no pair qualifies, including empty or one-element lists, it returns -1 with
        /// dmeasuredTime 0.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double drectVolt = -1;
            dmeasuredTime = 0;

            // Stopping at Count - 1 keeps qIMsgs[i + 1] in range.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if ((int)qIMsgs[i].msgType == (int)MsgType.Eval_Ping_Active)
                {
                    if ((i + 1) < qIMsgs.Count)
                    {
                        if ((int)qIMsgs[i + 1].msgType == (int)MsgType.Eval_Ping_Digital)
                        {
                            var Diff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            if (Diff >= 0.042)
                            {

                                drectVolt = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage, qIMsgs[i].dStopTime + 0.04, 0.001, "");

                                dmeasuredTime = qIMsgs[i].dStopTime + 0.04;
                                break;
                            }
                        }
                    }
                }
            }

            return drectVolt;
        }

        /// <summary>
        /// Builds the single-element status passed to waitforvalidMsgs. It watches for
        /// OscillatorOutputFrequency and supplies the texts for the received and not-yet-received
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            var statusMsgElements = new List<StatusMessageElement>();

            var statusMsgTemp = new StatusMessageElement(MsgType.OscillatorOutputFrequency,
                                                         true, (int)Units.SECONDS, MsgDecodedEnum.raw_bytes, null);
            statusMsgTemp.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMsgTemp.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMsgElements.Add(statusMsgTemp);

            return new StatusMessage(statusMsgElements, (int)Units.SECONDS);
        }
        #endregion
    }
}

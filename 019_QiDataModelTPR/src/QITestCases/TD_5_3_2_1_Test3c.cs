/*
 * Runs one TestCoil2 capture against the transmitter and then grades operating frequency and
 * rectified voltage. ExecuteTestcase brackets coil placement between Start_Service and
 * Stop_Service, waits for an oscillator-frequency status, and appends the captured messages as a
 * QIvalidationhelper. ValidateTest, called afterwards, validates only the first stored helper
 * through ValidateSubtest. ValidateSubtest records two child results plus measurement entries on
 * the shared testCase. The testCase property must be set before these calls.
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
    /// Same flow as TD_5_3_2_1_Test3b, but for TestCoil2, with a 3 V to 15 V rectified-voltage
    /// window.
    /// </summary>
    public class TD_5_3_2_1_Test3c : iTestCase
    {
        #region [Constructors]
        public TD_5_3_2_1_Test3c()
        {
            // Taken from QI_TesterCommCfg.GetTesterCommCfgObject; the ObjComm setter can swap it
            // later.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            // ExecuteTestcase appends to this list; an empty list makes ValidateTest report Error.
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region [Properties]
        /// <summary>
        /// Null until assigned; every method below dereferences it for TestId, TestResultObject or
        /// m_MeasurementObj.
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
        /// Always returns false. An exception in the try block is logged with the TestId, and
        /// because Stop_Service sits after the catch, the service is stopped on both paths.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retStatus = false;
            try
            {

                ObjComm.Start_Service(testObj.TestId, null, false);

                #region [Skip subtest]
                // An unselected case captures nothing, which later yields an Error result from
                // ValidateTest.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    double dActiveReportTime = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Configures the run for TestCoil2, the coil type also used for the Start
                        // interaction and the stored helper.
                        ObjComm.StartTestCase(6, 1, CoilType.TestCoil2, false, true, true);

                        // Pol is sent with NoCoil and followed by a 500 ms wait before Start is
                        // sent with TestCoil2.
                        ObjComm.Pol_UserInteractions(TestAction.Pol, CoilType.NoCoil);
                        ObjComm.WaitFor(500, null, false, ObjComm.iFWmsupdateCount);
                        ObjComm.Pol_UserInteractions(TestAction.Start, CoilType.TestCoil2);

                        // Blocks until the oscillator output frequency status from AddStatusMsgs
                        // is seen or the two-minute timing parameter runs out.
                        ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                        // When no Eval_Analog_Metrics message exists from index 0 of the stream
                        // list, the user is prompted to re-seat the coil and one further wait
                        // follows.
                        if (m_ObjComm.objhelper.GetFrequencymsg(m_ObjComm.m_StrmSrv.FWAserMsgList, 0, out dActiveReportTime, MsgType.Eval_Analog_Metrics) == null)
                        {
                            FWAppObj.FWHost.ShowMessage("Please remove the coil and wait for 5 sec and Place the coil then click OK.", FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
                            ObjComm.waitforvalidMsgs(10, (int)ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        }


                        // With the global skip flag set, the result becomes SKIPPED, yet the
                        // helper below is still added; ValidateTest maps SKIPPED to
                        // NotTested_NotSelected.
                        if (CommonHelper.IsSkip_testCase)
                        {
                            testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                            testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", 1);
                        }

                        // Stores a snapshot of the messages collected so far; only index 0 is
                        // validated later.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCase, CoilType.TestCoil2));
                    }

                    ObjComm.WaitFor(500);
                }
                #endregion

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.File, testObj.TestId + " -> ExecuteTestcase () :  _ " + e);
            }

            ObjComm.Stop_Service(testObj.TestId, null, false);
            return retStatus;
        }

        /// <summary>
        /// Returns false on every path. It sets Error when nothing was captured, replaces SKIPPED
        /// with NotTested_NotSelected, and otherwise validates helper 0 with its stored coil type.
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
                    // Re-applies the overall result left on the same object by ValidateSubtest.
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
        /// Adds a frequency child (index 1) and, when the frequency step completes, a
        /// rectified-voltage child (index 2). Returns false on all paths, and exceptions are logged
        /// with the coil type.
        /// </summary>
        public bool ValidateSubtest(QiDataResultsModel.QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool retStatus = false;


            try
            {
                #region [Declaration]
                QiDataResultsModel.QITestResult qITestResult_m_OperatingFreq = new QiDataResultsModel.QITestResult("5.3.2.1_Test3c : Measure F(op) of AC signal ", 1);
                QiDataResultsModel.QITestResult qITestResult_m_RctVoltage = new QiDataResultsModel.QITestResult("5.3.2.1_Test3c : Measure V(r) of DC signal #" + coilType.ToString(), 2);

                #endregion


                // The active ping found in QImsgs supplies iMsgInd, the start index used in the
                // assertion list.
                var QImsgs = QIpacketcollector.qIMsgs;
                var assersionMsgs = QIpacketcollector.FWassersionMsgs;
                var ActivePing = ObjComm.objhelper.GetQImessage(QImsgs, true, MsgType.Eval_Ping_Active, MsgCategory.ActivePing_Received);
                // If no active ping was received, only an Error frequency child is added.
                if (ActivePing != null)
                {
                    #region [_Measure Operating Frequency]

                    double dOperfreq = -1;
                    AssersionMsg ackMsg = null;
                    double refVltime = -1;
                    // refVltime holds the Ack timestamp; Vr is sampled at the selected message's
                    // time.
                    ackMsg = m_ObjComm.objhelper.GetFrequencymsg(assersionMsgs, ActivePing.iMsgInd, out refVltime, MsgType.ACK);


                    // The candidate list comes from helper 0 in qIvalidationhelpers, not from the
                    // QIpacketcollector parameter.
                    var dRefVolt_List = qIvalidationhelpers[0].FWassersionMsgs.FindAll(x => (int)x.msgType == (int)MsgType.OscillatorOutputFrequency);
                    List<Tuple<double, double, AssersionMsg>> RefVoltList = new List<Tuple<double, double, AssersionMsg>>();

                    for (int subfreqind = 0; subfreqind < dRefVolt_List.Count; subfreqind++)
                    {
                        if ((int)dRefVolt_List[subfreqind].msgType == (int)MsgType.OscillatorOutputFrequency)
                        {
                            // Each candidate gets a 0.0001 s voltage average at its start time,
                            // stored as (average, start time, message).
                            double Valdatimevol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage,
                                                        dRefVolt_List[subfreqind].dStartTime, 0.0001, "");

                            RefVoltList.Add(new Tuple<double, double, AssersionMsg>(Valdatimevol, dRefVolt_List[subfreqind].dStartTime, dRefVolt_List[subfreqind]));
                        }
                    }


                    Tuple<double, double, AssersionMsg> SampledRefVoltage = null;

                    // Only strictly positive averages can win, and equal maxima keep the first one
                    // found. Example: averages 5.1, 6.0, 6.0 select the second entry and make it
                    // ackMsg.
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

                    // With no positive average, the Ack message's start time is used instead; with
                    // no Ack as well, no voltage sample time exists.
                    if (SampledRefVoltage == null && ackMsg != null)
                    {
                        double Valdatimevol = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage,
                                                                            ackMsg.dStartTime, 0.0001, "");

                        SampledRefVoltage = new Tuple<double, double, AssersionMsg>(Valdatimevol, ackMsg.dStartTime, ackMsg);
                    }


                    if (ackMsg != null)
                    {
                        // Read from whichever message ackMsg now points to: a selected oscillator
                        // message or the original Ack.
                        dOperfreq = ackMsg.F_operatingFreq_kHz;

                        // A value of -1 marks a failed measurement, so Error is recorded and the
                        // method returns without a voltage child.
                        if (dOperfreq == -1)
                        {
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.Error);
                            qITestResult_m_OperatingFreq.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required", -1);
                            qITestResult.AddTest(qITestResult_m_OperatingFreq, true);
                            return false;
                        }

                        // Strict comparisons make both lookup-table limits fail when hit exactly.
                        if (dOperfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dOperfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.PASS);

                        else
                            qITestResult_m_OperatingFreq.UpdateTestResult(TestResult.FAIL);

                        // "###.##" rounds to two decimals, so 127.456 is shown as 127.46.
                        qITestResult_m_OperatingFreq.UpdateTestDesc("Transmitter Operating Frequency is : " + dOperfreq.ToString("###.##") + "kHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);

                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", ackMsg.dStartTime.ToString(), dOperfreq.ToString(), Measurement_Unit.frequency, "K"));
                        // Ties the frequency child to the message's global packet index and its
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
                        // Averages over 0.01 s, longer than the 0.0001 s window used to pick the
                        // candidate, starting at the chosen sample time.
                        vr = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)FWPropertyEnumList.Converter_TypeEnum.Voltage, SampledRefVoltage.Item2, 0.01, "");

                        #region [4.4.10.1_Test:	Rectified voltage during matching]

                        if (coilType == CoilType.TestCoil2)
                        {
                            // Inclusive window from 3 V to 15 V: 15.0 passes and 15.01 fails;
                            // other coil types get no verdict here.
                            if (vr < 3 || vr > 15)
                            {

                                qITestResult_m_RctVoltage.UpdateTestResult(TestResult.FAIL);
                                qITestResult_m_RctVoltage.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vr, Units.Voltage, 3) + "Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);
                            }
                            else
                            {

                                qITestResult_m_RctVoltage.UpdateTestResult(TestResult.PASS);
                                qITestResult_m_RctVoltage.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vr, Units.Voltage, 3) + "Measured at " + StaticHelpers.FormatTime(ackMsg.dStartTime, Units.SECONDS), -1);
                            }
                        }


                        // Unlike the verdict above, the measurement entry and timing map are added
                        // for any coil type once a sample time exists.
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", ackMsg.dStartTime.ToString(), vr.ToString(), Measurement_Unit.volatage_measurement));
                        Map_TestResult_Index_Timing(qITestResult_m_RctVoltage, ackMsg.GlobalPktIndex, ackMsg.dStartTime, ackMsg.dStopTime);
                        #endregion

                    }

                    // Added even when no sample time was found, in which case the child carries no
                    // verdict.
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
        /// Looks for the first active ping directly followed by a digital ping, where the active
        /// start to digital stop spans at least 0.042 s. It returns the 0.001 s voltage average
        /// taken 0.04 s after the active ping's stop. Example: active stop 2.300 s gives a sample
        /// at 2.340 s. Without a match it returns -1 and dmeasuredTime 0.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double drectVolt = -1;
            dmeasuredTime = 0;

            // The bound Count - 1 keeps the look-ahead qIMsgs[i + 1] valid.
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
        /// Returns one status element for OscillatorOutputFrequency, with the texts for the
        /// received and not-received states used while waitforvalidMsgs runs.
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

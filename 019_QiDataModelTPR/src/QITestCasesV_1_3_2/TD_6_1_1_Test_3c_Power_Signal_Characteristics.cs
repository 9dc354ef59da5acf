/*
 * Runs one test step for a receiver coil and checks two things in the captured traffic: the
 * transmitter's operating frequency and the rectified voltage. ExecuteTestcase starts the service,
 * switches from work coil 1 to the primary coil, and waits for an operating-frequency assertion.
 * It then stores the captured messages in the qIvalidationhelpers list, which ValidateTest reads
 * later, so ExecuteTestcase must run first. Validation makes up to three passes. ValidateSubtest
 * works from operating-frequency assertions. If that frequency result is FAIL, the results are
 * reset and ReValidateSubtest tries again with messages from the BSUT. If that also fails,
 * ValidateUsingDMAData measures the frequency from raw coil samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PacketModuleLib;
using LordeLix;
using System.Windows.Forms;
using TelroTra;
using AppFrameWork;
using QiDataResultsModel;
using PelvoTec;

using static AppFrameWork.FWAppObj;

#pragma warning disable CS1591
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// A test case driven through iTestCase. testCase and ObjComm must both be set before
    /// ExecuteTestcase or ValidateTest is called.
    /// </summary>
    public class TD_6_1_1_Test_3c_Power_Signal_Characteristics : iTestCase
    {
        #region Private variables
        /// <summary>
        /// Tester communication object taken from GetTesterCommCfgObject. Every capture, wait and
        /// measurement call goes through it, as does the list of reported measurements.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// One entry is added per completed capture. ValidateTest only reads entry 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion
        /// <summary>
        /// Starts with an empty capture list, so ValidateTest reports a manual check until
        /// ExecuteTestcase has stored a capture.
        /// </summary>
        public TD_6_1_1_Test_3c_Power_Signal_Characteristics()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #region Inherited methods
        /// <summary>
        /// The capture step. Validation happens separately in ValidateTest.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool blnRetVal = false;

            try
            {
                // Started with the test id as its key. Stop_Service at the end of the try uses the
                // same key, but an exception skips it.
                ObjComm.Start_Service(testCase.TestId.ToString());
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strmsg = string.Concat("Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.,", Environment.NewLine, "Update Measured values.");
                    string strmsg2 = "Update Measured Rectified Voltage values ";
                    double dinputvalue1 = 0;
                    double dinputvalue2 = 0;
                    double dDetectedValue1 = -1;
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        // Starts the test on the primary coil before any coil switching. The 500
                        // wait that follows lets it settle before the switch.
                        ObjComm.StartTestCase_V_1_3(1, CoilType.TX_PRMRY_COIL, SectionID.Data_comm, false, true);
                        ObjComm.WaitFor(500);
                        // Work coil 1 is disconnected before the primary coil is connected, so
                        // only the primary coil is active while messages are collected.
                        ObjComm.Pol_UserInteractions(TestAction.Disconnect, CoilType.TX_WORK_COIL1, true);
                        ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.TX_PRMRY_COIL);
                        // Blocks until the status message from AddStatusMsgs is satisfied or the
                        // limits given here run out. Whatever was collected is then read back by
                        // Getupdatedmsgs.
                        ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        // Stores the captured QI and assertion messages together with the subtest
                        // and coil. ValidateTest later passes the coil back through coilType_TPR.
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testObj.TestResultObject.m_SubtestEnum, CoilType.TX_PRMRY_COIL));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the test id and not rethrown. In that case no
                // capture is added, and ValidateTest falls to its manual-check branch.
                FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Concat(testCase.TestId.ToString(), " :  _ ", Convert.ToString(ex)));
            }
            return blnRetVal;
        }
        /// <summary>
        /// Writes the verdict into testCase.TestResultObject, using the first stored capture only.
        /// </summary>
        public bool ValidateTest()
        {
            bool blnRetVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // testResult1 refers to the same object as testCase.TestResultObject.
                // ValidateSubtest adds its child results to it, and the next line sets the overall
                // result from those children.
                QITestResult testResult1 = testCase.TestResultObject;
                ValidateSubtest(testResult1, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                testCase.TestResultObject.UpdateTestResult(testResult1.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, either because the test was not
                // selected or because it threw.
                testCase.TestResultObject.UpdateTestResult(TestResult.Check_Manually);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return blnRetVal;
        }
        #endregion

        #region private intenals
        /// <summary>
        /// Second pass, called from ValidateSubtest when that pass's frequency result is FAIL. It
        /// repeats the same checks, but it looks for FSK_From_BSUT assertions instead of
        /// operating-frequency assertions. If no FSK_From_BSUT assertions exist, it falls back to
        /// the operating-frequency ones. If its own frequency result is FAIL, it resets the results
        /// and hands over to ValidateUsingDMAData.
        /// </summary>
        public bool ReValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool blnRetVal = false;

            try
            {
                // Child result 1 holds the frequency and child result 2 holds the voltage. Both
                // are built up front so that every exit path can add whichever applies.
                QITestResult _qiFreqval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure F(op) of AC signal "), 1);

                QITestResult _qiVolatgeval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure V(r) of DC signal #", coilType.ToString()), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;
                // The search is anchored on the first FSKCommSig message. Without one, none of the
                // checks run, and only the manual-check frequency result in the else branch is
                // added.
                QIMsg FreqreqMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.FSKCommSig);
                if (FreqreqMsg != null)
                {
                    double dfreq = -1;
                    AssersionMsg objAssersionMsg1;

                    double diMsg_freq;
                    objAssersionMsg1 = null;
                    //Frequency validation
                    objAssersionMsg1 = m_ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, FreqreqMsg.iMsgInd, out diMsg_freq, MsgType.FSK_From_BSUT);
                    // Each candidate assertion gets the average Rectified_Voltage at its start
                    // time over a 0.0001 window. The tuple holds voltage, time and message in that
                    // order.
                    var getmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FSK_From_BSUT);
                    List<Tuple<double, double, AssersionMsg>> _listofVoltages = new List<Tuple<double, double, AssersionMsg>>();


                    if (getmsgs.Count > 0)
                    {
                        for (int i = 0; i < getmsgs.Count; i++)
                        {
                            if (getmsgs[i].msgType== MsgType.FSK_From_BSUT)
                            {
                                var value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, getmsgs[i].dStartTime, 0.0001);
                                _listofVoltages.Add(new Tuple<double, double, AssersionMsg>(value, getmsgs[i].dStartTime, getmsgs[i]));
                            }
                        }
                    }
                    else
                    {
                        // Fallback path, reached only when the capture has no FSK_From_BSUT
                        // assertions at all.
                        getmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FSKOperatingFreqMsg);
                        for (int i = 0; i < getmsgs.Count; i++)
                        {
                            if (getmsgs[i].msgType == MsgType.FSKOperatingFreqMsg)
                            {
                                var value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, getmsgs[i].dStartTime, 0.0001);
                                _listofVoltages.Add(new Tuple<double, double, AssersionMsg>(value, getmsgs[i].dStartTime, getmsgs[i]));
                            }
                        }
                    }

                    Tuple<double, double, AssersionMsg> ValidatedVoltage = null;
                    double dCurrevntvalue = 0;
                    // Chooses the candidate with the highest voltage, which also replaces the
                    // assertion found by GetFrequencymsg. Only values strictly above 0 can win,
                    // and on a tie the earlier one stays. For example, voltages 4.9, 5.2 and 5.2
                    // pick the first 5.2.
                    for (int i = 0; i < _listofVoltages.Count; i++)
                    {
                        if (_listofVoltages[i].Item1 > dCurrevntvalue)
                        {
                            ValidatedVoltage = _listofVoltages[i];
                            dCurrevntvalue = _listofVoltages[i].Item1;
                            objAssersionMsg1 = _listofVoltages[i].Item3;
                        }
                    }

                    // Used when no candidate was above 0 but GetFrequencymsg found an assertion.
                    // The voltage is then sampled at that assertion's start instead.
                    if ((ValidatedVoltage == null) && (objAssersionMsg1 != null))
                    {
                        var value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, objAssersionMsg1.dStartTime, 0.0001);
                        ValidatedVoltage = new Tuple<double, double, AssersionMsg>(value, objAssersionMsg1.dStartTime, objAssersionMsg1);
                    }



                    // No assertion from either source means the frequency was never measured. The
                    // method returns before the voltage check and before the FAIL fallback.
                    if (objAssersionMsg1 == null)
                    {
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc(string.Concat("Tester Failed to measure Frequency, Verify signal and re-run if required"));
                        qITestResult.AddTest(_qiFreqval1);
                        return false;
                    }

                    dfreq = (objAssersionMsg1).F_operatingFreq_kHz;

                    // An F_operatingFreq_kHz of -1 is treated as not measured, with the same early
                    // return and no fallback.
                    if (dfreq == -1)
                    {
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_qiFreqval1);
                        return false;

                    }



                    // In WPCTesting mode the limits are fixed at 87 to 205 kHz, both ends
                    // inclusive. For example, 205 passes and 205.01 fails. Other modes use the min
                    // and max entries for the current transmitter type from
                    // TrasnmitterLookupTable.
                    if (QIHelper.QIAppmode == QIAppMode.WPCTesting)
                    {
                        if ((dfreq >= 87) && (dfreq <= 205))
                            _qiFreqval1.UpdateTestResult(TestResult.PASS);
                        else
                            _qiFreqval1.UpdateTestResult(TestResult.FAIL);


                        _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime));
                    }
                    else
                    {
                        if ((dfreq >= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue) && (dfreq <= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                            _qiFreqval1.UpdateTestResult(TestResult.PASS);
                        else
                            _qiFreqval1.UpdateTestResult(TestResult.FAIL);

                        _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreq.ToString("###.##") + "KHz, Limit[" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime));
                    }



                    // Ties the frequency result to the packet index and the start and stop times
                    // of the chosen assertion. It then records the frequency as a measurement.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(_qiFreqval1, objAssersionMsg1.GlobalPktIndex, objAssersionMsg1.dStartTime, objAssersionMsg1.dStopTime);

                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", objAssersionMsg1.dStartTime.ToString(), dfreq.ToString(), Measurement_Unit.Frequency, "K"));


                    qITestResult.AddTest(_qiFreqval1);
                    #region Extract the voltage
                    // The voltage is accepted from 3 to 15 V inclusive, measured at the same
                    // assertion the frequency came from.
                    if (ValidatedVoltage != null)
                    {
                        double voltage = ValidatedVoltage.Item1;
                        if ((voltage < 3) || (voltage > 15))
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.FAIL);
                            _qiVolatgeval1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(voltage, Units.Base, 3) + "Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime, Units.Base));
                        }
                        else
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.PASS);
                            _qiVolatgeval1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(voltage, Units.Base, 3) + "Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime, Units.Base));
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qiVolatgeval1, objAssersionMsg1.GlobalPktIndex, objAssersionMsg1.dStartTime, objAssersionMsg1.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", objAssersionMsg1.dStartTime.ToString(), voltage.ToString(), Measurement_Unit.Voltage, "None"));
                    }
                    // Added even when no voltage was found. In that case it carries whatever state
                    // it was created with.
                    qITestResult.AddTest(_qiVolatgeval1);
                    #endregion
                }
                else
                {
                    _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                    _qiFreqval1.UpdateTestDesc(string.Concat("BSUT could not initiated Digital Ping, verify capture and re-run if required."));
                    qITestResult.AddTest(_qiFreqval1);
                }

                // Only FAIL triggers the next pass. Check_Manually results and early returns are
                // kept as they are.
                if (_qiFreqval1.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Concat(testCase.TestId.ToString(), coilType.ToString(), " _ ", ex.ToString()));
            }

            return blnRetVal;
        }

        /// <summary>
        /// First pass, called from ValidateTest. GetFrequencymsg and the voltage candidates both
        /// use FSKOperatingFreqMsg assertions. Picking the highest voltage, the limits and the
        /// order of results are the same as in ReValidateSubtest. A FAIL frequency result resets
        /// the results and runs ReValidateSubtest. The chain only moves forward, so it never loops
        /// back.
        /// </summary>
        public bool ValidateSubtest(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            bool blnRetVal = false;

            try
            {
                QITestResult _qiFreqval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure F(op) of AC signal "), 1);

                QITestResult _qiVolatgeval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure V(r) of DC signal #", coilType.ToString()), 2);

                List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                List<AssersionMsg> FWassersionMsgs = QIpacketcollector.FWassersionMsgs;
                QIMsg FreqreqMsg = ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.FSKCommSig);
                if (FreqreqMsg != null)
                {
                    double dfreq = -1;
                    AssersionMsg objAssersionMsg1;

                    double diMsg_freq;
                    objAssersionMsg1 = null;
                    //Frequency validation
                    objAssersionMsg1 = m_ObjComm.objhelper.GetFrequencymsg(FWassersionMsgs, FreqreqMsg.iMsgInd, out diMsg_freq, MsgType.FSKOperatingFreqMsg);
                    // Every operating-frequency assertion becomes a candidate. The filter is
                    // applied a second time below, with the same outcome.
                    var getmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FSKOperatingFreqMsg);
                    List<Tuple<double, double, AssersionMsg>> _listofVoltages = new List<Tuple<double, double, AssersionMsg>>();
                    getmsgs = FWassersionMsgs.FindAll(x => x.msgType == MsgType.FSKOperatingFreqMsg);
                    for (int i = 0; i < getmsgs.Count; i++)
                    {
                        if (getmsgs[i].msgType == MsgType.FSKOperatingFreqMsg)
                        {
                            var value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, getmsgs[i].dStartTime, 0.0001);
                            _listofVoltages.Add(new Tuple<double, double, AssersionMsg>(value, getmsgs[i].dStartTime, getmsgs[i]));
                        }
                    }


                    Tuple<double, double, AssersionMsg> ValidatedVoltage = null;
                    double dCurrevntvalue = 0;
                    // Keeps the highest voltage strictly above 0, and that assertion then supplies
                    // the frequency as well. If no voltage is positive, the assertion from
                    // GetFrequencymsg stays.
                    for (int i = 0; i < _listofVoltages.Count; i++)
                    {
                        if (_listofVoltages[i].Item1 > dCurrevntvalue)
                        {
                            ValidatedVoltage = _listofVoltages[i];
                            dCurrevntvalue = _listofVoltages[i].Item1;
                            objAssersionMsg1 = _listofVoltages[i].Item3;
                        }
                    }

                    if ((ValidatedVoltage == null) && (objAssersionMsg1 != null))
                    {
                        var value = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, objAssersionMsg1.dStartTime, 0.0001);
                        ValidatedVoltage = new Tuple<double, double, AssersionMsg>(value, objAssersionMsg1.dStartTime, objAssersionMsg1);
                    }



                    // Returns with Check_Manually when neither source produced an assertion.
                    // ReValidateSubtest is not tried in that case.
                    if (objAssersionMsg1 == null)
                    {
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc(string.Concat("Tester Failed to measure Frequency, Verify signal and re-run if required"));
                        qITestResult.AddTest(_qiFreqval1);
                        return false;
                    }

                    dfreq = (objAssersionMsg1).F_operatingFreq_kHz;

                    if (dfreq == -1)
                    {
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(_qiFreqval1);
                        return false;

                    }



                    // The same frequency limits as the second pass: 87 to 205 kHz inclusive in
                    // WPCTesting mode, otherwise the lookup table entry for the current
                    // transmitter type.
                    if (QIHelper.QIAppmode == QIAppMode.WPCTesting)
                    {
                        if ((dfreq >= 87) && (dfreq <= 205))
                            _qiFreqval1.UpdateTestResult(TestResult.PASS);
                        else
                            _qiFreqval1.UpdateTestResult(TestResult.FAIL);


                        _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime));
                    }
                    else
                    {
                        if ((dfreq >= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue) && (dfreq <= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                            _qiFreqval1.UpdateTestResult(TestResult.PASS);
                        else
                            _qiFreqval1.UpdateTestResult(TestResult.FAIL);

                        _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreq.ToString("###.##") + "KHz, Limit[" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime));
                    }



                    ModuleHelperTPR.Map_TestResult_Index_Timing(_qiFreqval1, objAssersionMsg1.GlobalPktIndex, objAssersionMsg1.dStartTime, objAssersionMsg1.dStopTime);

                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", objAssersionMsg1.dStartTime.ToString(), dfreq.ToString(), Measurement_Unit.Frequency, "K"));


                    qITestResult.AddTest(_qiFreqval1);
                    #region Extract the voltage
                    if (ValidatedVoltage != null)
                    {
                        double voltage = ValidatedVoltage.Item1;
                        // Voltage passes between 3 and 15 V inclusive. For example, 15.0 passes
                        // and 15.001 fails.
                        if ((voltage < 3) || (voltage > 15))
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.FAIL);
                            _qiVolatgeval1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(voltage, Units.Base, 3) + "Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime, Units.Base));
                        }
                        else
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.PASS);
                            _qiVolatgeval1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 15V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(voltage, Units.Base, 3) + "Measured at " + StaticHelpers.FormatTime(objAssersionMsg1.dStartTime, Units.Base));
                        }

                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qiVolatgeval1, objAssersionMsg1.GlobalPktIndex, objAssersionMsg1.dStartTime, objAssersionMsg1.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", objAssersionMsg1.dStartTime.ToString(), voltage.ToString(), Measurement_Unit.Voltage, "None"));
                    }
                    // The voltage result is added after the frequency result, so child 1 comes
                    // before child 2 in the parent.
                    qITestResult.AddTest(_qiVolatgeval1);
                    #endregion
                }
                else
                {
                    _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                    _qiFreqval1.UpdateTestDesc(string.Concat("BSUT could not initiated Digital Ping, verify capture and re-run if required."));
                    qITestResult.AddTest(_qiFreqval1);
                }

                // The reset clears what this pass added before ReValidateSubtest writes into the
                // same parent result.
                if (_qiFreqval1.TestResult == TestResult.FAIL)
                {
                    qITestResult.ResetTestResults();
                    ReValidateSubtest(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Concat(testCase.TestId.ToString(), coilType.ToString(), " _ ", ex.ToString()));
            }

            return blnRetVal;
        }
        /// <summary>
        /// Last pass. It measures the frequency from raw coil samples instead of using reported
        /// assertions. Any exception, including a repeated dictionary key or a block shorter than
        /// two messages, ends the method in the empty catch. Results already added stay as they
        /// are.
        /// </summary>
        private void ValidateUsingDMAData(QITestResult qITestResult, QIvalidationhelper QIpacketcollector, CoilType coilType, double dRefVolt = -1, double doperFreq = -1)
        {
            double VoltageValidated = -1;

            bool blnRetVal = false;
            QITestResult _qiFreqval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure F(op) of AC signal "), 1);

            QITestResult _qiVolatgeval1 = new QITestResult(string.Concat("TD_6_1_1 : Measure V(r) of DC signal #", coilType.ToString()), 2);
            try
            {

                // The data stream service supplies the FSK eye data for each time window.
                var instance = TelroTra.DataStreamService.getDatastreamerServiceObj();
                double result1 = -1;
                AssersionMsg objAssersionMsg1 = null;
                QISignalLane m_signalLane1 = new QISignalLane();
                Dictionary<iMsg, double> lstofoperatingfreqs = new Dictionary<iMsg, double>();

                // Splits the capture into message sequences built from FSKCommSig, FSK_From_BSUT
                // and FSK_To_BSUT messages. Each block is then measured separately.
                List<List<iMsg>> OpFreqMsgsSequencblocks = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType>() { MsgType.FSKCommSig, MsgType.FSK_From_BSUT, MsgType.FSK_To_BSUT });

                foreach (var block in OpFreqMsgsSequencblocks)
                {
                    FSKEyeData objQFSKEyeData = new FSKEyeData();
                    // The window runs from the stop of the first message in the block to the start
                    // of the last one, so it covers the gap between them.
                    instance.FormatFSKEyeData(block.First().dStopTime, block.Last().dStartTime, out objQFSKEyeData);
                    if (objQFSKEyeData != null)
                    {
                        // Decodes the coil-voltage samples as 12-bit ADC values on channel 0. An
                        // empty decode skips the block without recording anything.
                        List<double> ModProf = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue(0, objQFSKEyeData.CoilVoltage.ConvertAll(x => (ushort)x));
                        m_signalLane1.ReadSignal();
                        if (ModProf.Count > 0)
                        {
                            m_signalLane1.m_Signal.DataChunkBuffer = ModProf.ToArray();
                            m_signalLane1.m_Signal.MaxValue = ModProf.Max();
                            m_signalLane1.m_Signal.MinValue = ModProf.Min();
                            m_signalLane1.m_Signal.RecordLength = ModProf.Count();
                            m_signalLane1.m_Signal.SampleRate = 2.4e-07;
                            m_signalLane1.m_Signal.ChunkEndIndex = ModProf.Count();
                            m_signalLane1.m_Signal.ChunkStartIndex = 0;

                            // Edge crossings are found between the signal's own max and min over
                            // the whole buffer. The chunk indices are set again before the periods
                            // are read.
                            m_signalLane1.UpdateEdgeCrossings(m_signalLane1.m_Signal.MaxValue, m_signalLane1.m_Signal.MinValue, 0, m_signalLane1.m_Signal.DataChunkBuffer.Length);
                            m_signalLane1.m_Signal.ChunkStartIndex = 0;
                            m_signalLane1.m_Signal.ChunkEndIndex = ModProf.Count();
                            List<PowerCycleTimeperiod> _lstoftimeperids = m_signalLane1.GetTimePeriods();
                            result1 = m_signalLane1.GetoperatingFreq(_lstoftimeperids);
                            // Inverts the value from GetoperatingFreq. For example, 7500 becomes
                            // 1e6 / 7500 = 133.33, which the 87 to 205 range passes.
                            result1 = 1e6 / result1;
                            // The frequency is stored under the block's second message. Its start
                            // time is where the voltage is sampled below.
                            lstofoperatingfreqs.Add(block[1], result1);
                        }
                    }
                    else
                    {
                        // A block with no eye data marks the frequency result for a manual check
                        // and adds it. Later blocks are still processed.
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc(string.Concat("Tester Failed to measure Frequency, Verify signal and re-run if required"));
                        qITestResult.AddTest(_qiFreqval1);
                    }
                }

                if (lstofoperatingfreqs.Count > 0)
                {
                    iMsg emsgs = null;
                    double distance = 0;
                    // Picks the message with the highest average rectified voltage at its start
                    // time. A message is only chosen if its voltage is above 0, so with all
                    // voltages at or below 0, emsgs stays null.
                    foreach (var itr in lstofoperatingfreqs)
                    {
                        VoltageValidated = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, itr.Key.dStartTime, 0.0001);
                        if (distance < VoltageValidated)
                        {
                            distance = VoltageValidated;
                            emsgs = itr.Key;
                        }
                    }


                    #region Calculate Frequency
                    if (emsgs != null)
                    {
                        if (QIHelper.QIAppmode == QIAppMode.WPCTesting)
                        {
                            // Same frequency limits as the earlier passes, applied to the
                            // DMA-derived value of the chosen message.
                            if ((lstofoperatingfreqs[emsgs] >= 87) && (lstofoperatingfreqs[emsgs] <= 205))
                                _qiFreqval1.UpdateTestResult(TestResult.PASS);
                            else
                                _qiFreqval1.UpdateTestResult(TestResult.FAIL);


                            _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + lstofoperatingfreqs[emsgs].ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(emsgs.dStartTime));
                        }
                        else
                        {
                            if ((lstofoperatingfreqs[emsgs] >= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue) && (lstofoperatingfreqs[emsgs] <= m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue))
                                _qiFreqval1.UpdateTestResult(TestResult.PASS);
                            else
                                _qiFreqval1.UpdateTestResult(TestResult.FAIL);

                            _qiFreqval1.UpdateTestDesc("Transmitter Operating Frequency is : " + lstofoperatingfreqs[emsgs].ToString("###.##") + "KHz, Limit[" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + m_ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]  Measured at " + StaticHelpers.FormatTime(emsgs.dStartTime));
                        }
                        qITestResult.AddTest(_qiFreqval1);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", emsgs.dStartTime.ToString(), lstofoperatingfreqs[emsgs].ToString(), Measurement_Unit.Frequency, "K"));
                        // The voltage is read again at the chosen message rather than reused from
                        // the selection loop. This pass accepts 3 to 9 V, not 3 to 15 V, and
                        // records only the frequency as a measurement.
                        double VoltageRegulated = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, emsgs.dStartTime, 0.0001);
                        if ((VoltageRegulated < 3) || (VoltageRegulated > 9))
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.FAIL);
                            _qiVolatgeval1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(VoltageRegulated, Units.Base, 3) + " Measured at " + StaticHelpers.FormatTime(emsgs.dStartTime, Units.Base));
                        }
                        else
                        {
                            _qiVolatgeval1.UpdateTestResult(TestResult.PASS);
                            _qiVolatgeval1.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(VoltageRegulated, Units.Base, 3) + " Measured at " + StaticHelpers.FormatTime(emsgs.dStartTime, Units.Base));
                        }
                        qITestResult.AddTest(_qiVolatgeval1);


                    }
                    else
                    {
                        _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                        _qiFreqval1.UpdateTestDesc(string.Concat("Tester Failed to measure Frequency, Verify signal and re-run if required"));
                        qITestResult.AddTest(_qiFreqval1);
                    }
                    #endregion
                }
                else
                {
                    _qiFreqval1.UpdateTestResult(TestResult.Check_Manually);
                    _qiFreqval1.UpdateTestDesc(string.Concat("Tester Failed to measure Frequency, Verify signal and re-run if required"));
                    qITestResult.AddTest(_qiFreqval1);
                }
            }



            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Finds the first FSKCommSig that is directly followed by FSK_To_BSUT, where the follower
        /// stops at least 0.042 after the FSKCommSig starts. It returns the average
        /// Rectified_Voltage 40e-3 after the FSKCommSig stops, over a 0.001 window, and sets
        /// dmeasuredTime to that moment.
        /// </summary>
        private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs, out double dmeasuredTime)
        {
            double dRetValue = -1;
            dmeasuredTime = 0;
            // The loop stops one short of the end because each step also reads the next message.
            // An empty or single-message list returns -1 with dmeasuredTime set to 0.
            for (int i = 0; i < qIMsgs.Count - 1; i++)
            {
                if (qIMsgs[i].msgType == MsgType.FSKCommSig)
                {
                    if ((i + 1) < qIMsgs.Count)
                    {
                        if (qIMsgs[i + 1].msgType == MsgType.FSK_To_BSUT)
                        {
                            var timediff = qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime;
                            // For example, an FSKCommSig from 1.000 to 1.010 followed by a stop at
                            // 1.050 gives 0.050. That qualifies, and the voltage is sampled at
                            // 1.050.
                            if (timediff >= 0.042)
                            {
                                dRetValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[i].dStopTime + (double)40e-3, 0.001);
                                dmeasuredTime = qIMsgs[i].dStopTime + (double)40e-3;
                                break;
                            }
                        }
                    }
                }
            }
            return dRetValue;
        }


        #region Status Messages
        /// <summary>
        /// Builds the condition that waitforvalidMsgs waits on in ExecuteTestcase: a single
        /// operating-frequency assertion.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgs = new List<StatusMessageElement>();
            
            // The two strings are the texts shown once the message has arrived and while it has
            // not yet arrived.
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.FSKOperatingFreqMsg, true, 1, MsgDecodedEnum.voltage);
            statusMessageElement.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            lstStatusMsgs.Add(statusMessageElement);


            return new StatusMessage(lstStatusMsgs, 1);
        }
        #endregion
        #endregion
    }
}
#pragma warning restore CS1591

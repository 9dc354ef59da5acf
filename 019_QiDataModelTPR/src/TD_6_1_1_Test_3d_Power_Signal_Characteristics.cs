/*
 * Runs and judges a wireless-power test that measures the transmitter's operating frequency and
 * the rectified voltage during power transfer. ExecuteTestcase drives the tester through a load
 * sequence and stores the captured messages in a QIvalidationhelper, and ValidateTest then grades
 * the first stored capture. Grading runs as a chain: ValidateSubtest uses F_OP_V2 frequency
 * messages, and on a frequency FAIL it calls ReValidateSubtest, which prefers F_OP_M_V2 messages.
 * A FAIL there calls ValidateUsingDMAData, which derives the frequency from raw coil-voltage
 * samples. Every step records its PASS, FAIL or SKIPPED results as sub-tests on the shared
 * QITestResult and adds its readings to the tester's measurement list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using AppFrameWork;

namespace QiDataModelTPR
{
    namespace QITestCasesV_1_3_2
    {
        /// <summary>
        /// this test checks the operating frequency and the rectified voltage of the power signal
        /// </summary>
        public class TD_6_1_1_Test_3d_Power_Signal_Characteristics : iTestCase
        {
            /// <summary>
            /// Test case descriptor, backed by testObj; ExecuteTestcase and ValidateTest read its
            /// TestId and TestResultObject, so it must be assigned before either runs.
            /// </summary>
            public QiDataResultsModel.TestCaseDetails testCase
            {
                get { return testObj; }
                set { testObj = value; }
            }
            #region "Access Control"
            /// <summary>
            /// Tester communication object; the constructor fills it from
            /// GetTesterCommCfgObject(false), and every tester action, message helper and
            /// measurement list in this class goes through it.
            /// </summary>
            private QI_TesterCommCfg m_ObjComm = null;
            /// <summary>
            /// Backing field for testCase; it stays null until the property is set.
            /// </summary>
            private QiDataResultsModel.TestCaseDetails testObj = null;

            /// <summary>
            /// Exposes the tester communication object so it can be replaced after construction;
            /// all methods read it through either this property or the field, which refer to the
            /// same object.
            /// </summary>
            public QI_TesterCommCfg ObjComm
            {
                get { return m_ObjComm; }
                set { m_ObjComm = value; }
            }
            #endregion
            /// <summary>
            /// validation helper
            /// </summary>
            public List<QIvalidationhelper> qIvalidationhelpers
            {
                get { return _qivalidation; }
                set { _qivalidation = value; }
            }
            /// <summary>
            /// Captures collected by ExecuteTestcase; each run adds one entry and ValidateTest
            /// reads only index 0, the earliest entry added.
            /// </summary>
            private List<QIvalidationhelper> _qivalidation = null;

            /// <summary>
            /// Gets the tester communication object and starts with an empty capture list, so
            /// ValidateTest reports SKIPPED until a capture has been added.
            /// </summary>
            public TD_6_1_1_Test_3d_Power_Signal_Characteristics()
            {
                m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
                _qivalidation = new List<QIvalidationhelper>();
            }
            /// <summary>
            /// exectures the test
            /// </summary>
            /// <returns></returns>
            public bool ExecuteTestcase()
            {
                // No branch sets this flag to true; the test outcome is carried by
                // testCase.TestResultObject, not by the return value.
                bool blStatus = false;
                try
                {
                    // The service is started and stopped with the test id as the key; an exception
                    // thrown between the two calls jumps to the catch, so Stop_Service is not
                    // called on that path.
                    ObjComm.Start_Service(this.testCase.TestId.ToString());
                    // Only a selected test drives the hardware; otherwise the method just stops
                    // the service and returns, leaving the capture list unchanged.
                    if (testCase.TestResultObject.m_IsSelected == true)
                    {
                        string strTempVoltage = @"Monitor Picoscope application for Rectified Voltage and Operating Frequency excatly after 40ms of BSUT Digital Ping.," + Environment.NewLine
                           + "Update Measured values.";
                        string strTemp = "Update Measured Rectified Voltage values ";
                        double dRefVolt = 0;
                        double doperFreq = 0;
                        double doperPeriod = -1;
                        // The same selection flag is checked a second time here, so this block
                        // runs under the same condition as the outer one.
                        if (testCase.TestResultObject.m_IsSelected == true)
                        {
                            // Begins the tester sequence on the PRU_BASE coil in the global
                            // section; the remaining arguments are passed as fixed values.
                            ObjComm.StartTestCase_V_1_3(1, CoilType.PRU_BASE, SectionID.GLOBAL_SEQ, false,
                            true, null, false);
                            ////Remove Load
                            ObjComm.Pol_UserInteractions(TestAction.REMOVE_LOAD, CoilType.ANY_COIL, true, true);
                            // After the load is removed, waits 500 with the frequency status
                            // message shown, so the tester can report progress on the F_OP_V2
                            // measurement while it waits.
                            ObjComm.WaitFor(500, AddStatusMsgs(), iframwork_updatecount: ObjComm.iFWmsupdateCount);
                            ////Load On
                            ObjComm.Pol_UserInteractions(TestAction.LOAD_ON, CoilType.PRU_BASE, true, true);
                            // wait for packets
                            ObjComm.waitforvalidMsgs(10, 60, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                            // The messages gathered since the load was switched on are wrapped
                            // with the subtest enum and coil type; ValidateTest later hands this
                            // helper, with its coil type, to ValidateSubtest.
                            qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), testCase.TestResultObject.m_SubtestEnum, CoilType.PRU_BASE));
                        }
                    }
                    // Reached only when no exception was thrown in the steps above.
                    ObjComm.Stop_Service(this.testCase.TestId.ToString());
                }
                catch (Exception ex)
                {
                    // Failures are only logged at DETAILED level with the test id; the exception
                    // is not rethrown and the method still returns false.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, this.testCase.TestId.ToString() + " :  _ " + ex);
                }
                return blStatus;
            }

            /// <summary>
            /// Grades the first capture by passing the test's own result object to ValidateSubtest,
            /// so all sub-results are added directly to testCase.TestResultObject.
            /// </summary>
            public bool ValidateTest()
            {
                bool blStatus = false;
                // An empty list means ExecuteTestcase never captured anything, for example because
                // the test was not selected or an exception stopped it early.
                if (qIvalidationhelpers.Count > 0)
                {
                    QiDataResultsModel.QITestResult qITestResult = this.testCase.TestResultObject;
                    // Only the first helper is graded, using the coil type stored with it;
                    // dRefVolt and doperFreq keep their -1 defaults.
                    ValidateSubtest(qITestResult, qIvalidationhelpers[0], qIvalidationhelpers[0].coilType_TPR);
                    // qITestResult and TestResultObject are the same object, so this reapplies the
                    // overall result that the sub-tests left on it.
                    testCase.TestResultObject.UpdateTestResult(qITestResult.TestResult);
                }
                else
                {
                    // With no capture, the whole test is marked SKIPPED with a setup hint instead
                    // of being graded.
                    testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
                return blStatus;
            }
            /// <summary>
            /// used from subtest in case of test fail
            /// </summary>
            /// <param name="qITestResult"></param>
            /// <param name="QIpacketcollector"></param>
            /// <param name="coilType"></param>
            /// <returns></returns>
            public bool ReValidateSubtest(
    QiDataResultsModel.QITestResult qITestResult,
    QIvalidationhelper QIpacketcollector,
    CoilType coilType,
    double dRefVolt = -1,
    double doperFreq = -1)
            {
                // Second grading pass, called by ValidateSubtest after a frequency FAIL; it
                // differs from that method by trying F_OP_M_V2 messages first and by falling back
                // to ValidateUsingDMAData. The returned flag stays false, and results are recorded
                // on qITestResult.
                bool blstatus = false;
                try
                {
                    // Sub-test 1 holds the frequency verdict and sub-test 2 the rectified-voltage
                    // verdict; the coil type is added to the voltage title so captures from
                    // different coils stay apart.
                    QiDataResultsModel.QITestResult OperatingFreqtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                    QiDataResultsModel.QITestResult RectifiedVtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                    List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                    List<AssersionMsg> lstMsgs = QIpacketcollector.FWassersionMsgs;
                    // Everything below depends on a PC_V2 response message being found in the
                    // capture; without one the frequency sub-test is SKIPPED with a digital-ping
                    // hint.
                    QIMsg qiMsg_DPrecv = this.ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PC_V2, MsgCategory.RESPONSE);
                    if (qiMsg_DPrecv != null)
                    {
                        double OperatingFreq = -1d;
                        AssersionMsg mostDominantOperatingFrequencymsg = null;
                        double OperatingPeriod = -1d;

                        // GetFrequencymsg picks a default F_OP_M_V2 message using the PC_V2
                        // message index; the out period is not used later. The voltage-based
                        // selection below replaces this choice whenever it finds a positive
                        // reading.
                        mostDominantOperatingFrequencymsg = m_ObjComm.objhelper.GetFrequencymsg(lstMsgs, qiMsg_DPrecv.iMsgInd, out OperatingPeriod, MsgType.F_OP_M_V2);
                        // F_OP_M_V2 messages are preferred; only when none exist does the else
                        // branch switch to F_OP_V2 messages.
                        List<AssersionMsg> lstfreqMsgs = lstMsgs.FindAll(x => x.msgType == MsgType.F_OP_M_V2);
                        List<Tuple<double, double, AssersionMsg>> listOfDecodedength = new List<Tuple<double, double, AssersionMsg>>();
                        // Each candidate is stored as (power-lane reading, start time, message),
                        // using the average from GetAverageValue at the message start with window
                        // 0.0001.
                        if (lstfreqMsgs.Count > 0)
                        {
                            for (int indx = 0; indx < lstfreqMsgs.Count; indx++)
                            {
                                if (lstfreqMsgs[indx].msgType == MsgType.F_OP_M_V2)
                                {
                                    // The msgType check repeats the FindAll filter, so every
                                    // filtered message gets an entry.
                                    double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, lstfreqMsgs[indx].dStartTime, 0.0001);

                                    listOfDecodedength.Add(new Tuple<double, double, AssersionMsg>(delta, lstfreqMsgs[indx].dStartTime, lstfreqMsgs[indx]));
                                }

                            }
                        }
                        else
                        {
                            // Fallback source when no F_OP_M_V2 message exists; the tuples are
                            // built in the same way as above.
                            lstfreqMsgs = lstMsgs.FindAll(x => x.msgType == MsgType.F_OP_V2);
                            for (int indx = 0; indx < lstfreqMsgs.Count; indx++)
                            {
                                if (lstfreqMsgs[indx].msgType == MsgType.F_OP_V2)
                                {
                                    double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, lstfreqMsgs[indx].dStartTime, 0.0001);

                                    listOfDecodedength.Add(new Tuple<double, double, AssersionMsg>(delta, lstfreqMsgs[indx].dStartTime, lstfreqMsgs[indx]));
                                }
                            }
                        }

                        // Selects the candidate with the largest power-lane reading. Because
                        // prevval starts at 0, only readings above 0 can win. For example,
                        // readings 4.2, 5.1 and 4.8 select the 5.1 entry, and a later equal value
                        // does not replace an earlier one.
                        Tuple<double, double, AssersionMsg> mostlenthymsg = null;
                        double prevval = 0;
                        for (int indx = 0; indx < listOfDecodedength.Count; indx++)
                        {
                            // Strictly greater-than, so on ties the first candidate in list order
                            // is kept.
                            if (prevval < (listOfDecodedength[indx].Item1))
                            {
                                mostlenthymsg = listOfDecodedength[indx];
                                prevval = listOfDecodedength[indx].Item1;
                                mostDominantOperatingFrequencymsg = listOfDecodedength[indx].Item3;
                            }
                        }
                        // If no reading was above 0 but GetFrequencymsg supplied a message, that
                        // message's own power-lane reading is used, so the voltage check still has
                        // a value to grade.
                        if (mostlenthymsg == null && mostDominantOperatingFrequencymsg != null)
                        {
                            double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, mostDominantOperatingFrequencymsg.dStartTime, 0.0001);
                            mostlenthymsg = new Tuple<double, double, AssersionMsg>(delta, mostDominantOperatingFrequencymsg.dStartTime, mostDominantOperatingFrequencymsg);
                        }
                        // No frequency message from either source: frequency is SKIPPED, the
                        // voltage sub-test is never added, and the method returns without the DMA
                        // fallback.
                        if (mostDominantOperatingFrequencymsg == null)
                        {
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                            return blstatus;
                        }
                        // -1 in F_operatingFreq_kHz is treated as "not measured" and also ends the
                        // method early with a SKIPPED frequency sub-test.
                        OperatingFreq = mostDominantOperatingFrequencymsg.F_operatingFreq_kHz;
                        if (OperatingFreq == -1)
                        {
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                            return blstatus;
                        }
                        // EPP mode uses fixed limits of 87 to 205 kHz with both ends inclusive, so
                        // 87 and 205 pass and 86.9 fails. Other modes take their inclusive min and
                        // max from TrasnmitterLookupTable for the current transmitterType.
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.EPP)
                        {
                            if (OperatingFreq >= 87 && OperatingFreq <= 205)
                                OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                            else
                                OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                            OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " + OperatingFreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                        }
                        else
                        {
                            // The lookup table is indexed by CommonHelper.transmitterType in every
                            // comparison, and the same entry supplies the limits quoted in the
                            // description.
                            if (OperatingFreq >= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue
                                && OperatingFreq <= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue)

                                OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                            else
                                OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                            OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " + OperatingFreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                        }
                        // Links the frequency verdict to the packet index and time span of the
                        // chosen message so the report can point at it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(OperatingFreqtestresult, mostDominantOperatingFrequencymsg.GlobalPktIndex,
                            mostDominantOperatingFrequencymsg.dStartTime,
                              mostDominantOperatingFrequencymsg.dStopTime);
                        // Records the frequency reading, time-stamped with the chosen message's
                        // start time, in the tester's measurement list; this happens for both PASS
                        // and FAIL.
                        this.m_ObjComm.m_MeasurementObj.Add(
                            ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", mostDominantOperatingFrequencymsg.dStartTime.ToString(), OperatingFreq.ToString(), Measurement_Unit.FREQUENCY, "K"));
                        qITestResult.AddTest(OperatingFreqtestresult);

                        // mostlenthymsg can still be null here only if no candidate reading was
                        // above 0 and no default message existed, and that case already returned
                        // above.
                        if (mostlenthymsg != null)
                        {
                            double Rectifiedv = -1;
                            // Item1 is the power-lane reading of the chosen candidate. Values from
                            // 3 to 9 inclusive pass, so 5.0 passes and 9.2 or 2.9 fail; the time
                            // shown is the start of the frequency message.
                            Rectifiedv = mostlenthymsg.Item1;
                            //The transmitter shall be able to exercise its control over Vr to regulate the voltage in the range
                            //Vr(min) = 3.0 V < Vr< Vr(max) = 9.0V.
                            if ((Rectifiedv < 3) || Rectifiedv > 9)
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.FAIL);
                                RectifiedVtestresult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedv, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                            }
                            else
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.PASS);
                                RectifiedVtestresult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedv, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                            }

                            ModuleHelperTPR.Map_TestResult_Index_Timing(RectifiedVtestresult, mostDominantOperatingFrequencymsg.GlobalPktIndex,
                            mostDominantOperatingFrequencymsg.dStartTime,
                              mostDominantOperatingFrequencymsg.dStopTime);
                            this.m_ObjComm.m_MeasurementObj.Add(
                                ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage",
                                mostDominantOperatingFrequencymsg.dStartTime.ToString(),
                                Rectifiedv.ToString(),
                                Measurement_Unit.Volt, "None"));
                        }

                        // The voltage sub-test is added even when mostlenthymsg is null, in which
                        // case it goes in with no verdict set by this method.
                        qITestResult.AddTest(RectifiedVtestresult);
                    }
                    else
                    {
                        // Reached when the capture has no PC_V2 response, so neither measurement
                        // can be anchored.
                        OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                        OperatingFreqtestresult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                        qITestResult.AddTest(OperatingFreqtestresult);
                    }
                    // A frequency FAIL is the only trigger for the DMA fallback; a voltage FAIL
                    // alone leaves the results as they are.
                    if (OperatingFreqtestresult.TestResult == TestResult.FAIL)
                    {
                        // The parent result is reset before the fallback so that
                        // ValidateUsingDMAData adds its sub-tests to a cleared result.
                        qITestResult.ResetTestResults();
                        ValidateUsingDMAData(qITestResult, QIpacketcollector, coilType,dRefVolt, doperFreq);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, this.testCase.TestId.ToString() + coilType.ToString() + " _ " + ex);
                }

                return blstatus;
            }
            /// <summary>
            /// common validate function
            /// </summary>
            /// <param name="qITestResult"></param>
            /// <param name="QIpacketcollector"></param>
            /// <param name="coilType"></param>
            /// <returns></returns>
            public bool ValidateSubtest(
            QiDataResultsModel.QITestResult qITestResult,
            QIvalidationhelper QIpacketcollector,
            CoilType coilType,
            double dRefVolt = -1,
            double doperFreq = -1)
            {
                // First grading pass and entry point from ValidateTest. It uses only F_OP_V2
                // messages, applies the same selection and limits as ReValidateSubtest, and on a
                // frequency FAIL resets the result and hands over to that method.
                bool blstatus = false;
                try
                {
                    QiDataResultsModel.QITestResult OperatingFreqtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                    QiDataResultsModel.QITestResult RectifiedVtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                    List<QIMsg> qIMsgs = QIpacketcollector.qIMsgs;
                    List<AssersionMsg> lstMsgs = QIpacketcollector.FWassersionMsgs;
                    // Requires a PC_V2 response in the capture; if none is found, the frequency
                    // sub-test is SKIPPED and the follow-up passes are not triggered.
                    QIMsg qiMsg_DPrecv = this.ObjComm.objhelper.GetQImessage(qIMsgs, true, MsgType.PC_V2, MsgCategory.RESPONSE);
                    if (qiMsg_DPrecv != null)
                    {
                        double OperatingFreq = -1d;
                        AssersionMsg mostDominantOperatingFrequencymsg = null;
                        double OperatingPeriod = -1d;

                        // The default frequency message from GetFrequencymsg is used only if no
                        // F_OP_V2 candidate gives a power-lane reading above 0.
                        mostDominantOperatingFrequencymsg = m_ObjComm.objhelper.GetFrequencymsg(lstMsgs, qiMsg_DPrecv.iMsgInd, out OperatingPeriod, MsgType.F_OP_V2);
                        List<AssersionMsg> lstfreqMsgs = lstMsgs.FindAll(x => x.msgType == MsgType.F_OP_V2);
                        List<Tuple<double, double, AssersionMsg>> listOfDecodedength = new List<Tuple<double, double, AssersionMsg>>();

                            // Builds one (power-lane reading, start time, message) candidate per
                            // F_OP_V2 message; an empty list leaves the default from
                            // GetFrequencymsg in place.
                            lstfreqMsgs = lstMsgs.FindAll(x => x.msgType == MsgType.F_OP_V2);
                            for (int indx = 0; indx < lstfreqMsgs.Count; indx++)
                            {
                                if (lstfreqMsgs[indx].msgType == MsgType.F_OP_V2)
                                {
                                    double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, lstfreqMsgs[indx].dStartTime, 0.0001);

                                    listOfDecodedength.Add(new Tuple<double, double, AssersionMsg>(delta, lstfreqMsgs[indx].dStartTime, lstfreqMsgs[indx]));
                                }
                            }


                        // Picks the candidate with the highest reading above 0, keeping the first
                        // on ties, and makes its message the one that is graded.
                        Tuple<double, double, AssersionMsg> mostlenthymsg = null;
                        double prevval = 0;
                        for (int indx = 0; indx < listOfDecodedength.Count; indx++)
                        {
                            if (prevval < (listOfDecodedength[indx].Item1))
                            {
                                mostlenthymsg = listOfDecodedength[indx];
                                prevval = listOfDecodedength[indx].Item1;
                                mostDominantOperatingFrequencymsg = listOfDecodedength[indx].Item3;
                            }
                        }
                        // Gives the default message its own power-lane reading so the voltage
                        // check has a value when no candidate won.
                        if (mostlenthymsg == null && mostDominantOperatingFrequencymsg != null)
                        {
                            double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, mostDominantOperatingFrequencymsg.dStartTime, 0.0001);
                            mostlenthymsg = new Tuple<double, double, AssersionMsg>(delta, mostDominantOperatingFrequencymsg.dStartTime, mostDominantOperatingFrequencymsg);
                        }
                        // With no usable message, only a SKIPPED frequency sub-test is added and
                        // no retry runs.
                        if (mostDominantOperatingFrequencymsg == null)
                        {
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                            return blstatus;
                        }
                        OperatingFreq = mostDominantOperatingFrequencymsg.F_operatingFreq_kHz;
                        // The -1 sentinel ends grading with SKIPPED; ReValidateSubtest is not
                        // tried in that case.
                        if (OperatingFreq == -1)
                        {
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                            return blstatus;
                        }
                        // Frequency limits: 87 to 205 kHz inclusive in EPP mode, otherwise the
                        // transmitter-type entry of TrasnmitterLookupTable.
                        if (LordeLix.QIHelper.QIAppmode == QIAppMode.EPP)
                        {
                            if (OperatingFreq >= 87 && OperatingFreq <= 205)
                                OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                            else
                                OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                            OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " + OperatingFreq.ToString("###.##") + "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                        }
                        else
                        {
                            if (OperatingFreq >= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue
                                && OperatingFreq <= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue)

                                OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                            else
                                OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                            OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " + OperatingFreq.ToString("###.##") + "KHz, Limit[" + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue.ToString() + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue.ToString() + " KHz]. Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(OperatingFreqtestresult, mostDominantOperatingFrequencymsg.GlobalPktIndex,
                            mostDominantOperatingFrequencymsg.dStartTime,
                              mostDominantOperatingFrequencymsg.dStopTime);
                        this.m_ObjComm.m_MeasurementObj.Add(
                            ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", mostDominantOperatingFrequencymsg.dStartTime.ToString(), OperatingFreq.ToString(), Measurement_Unit.FREQUENCY, "K"));
                        // The frequency sub-test is added before the voltage check so it is always
                        // sub-test 1 in the result.
                        qITestResult.AddTest(OperatingFreqtestresult);

                        // Voltage grading: the chosen candidate's power-lane reading must lie in 3
                        // to 9 inclusive to pass.
                        if (mostlenthymsg != null)
                        {
                            double Rectifiedv = -1;
                            Rectifiedv = mostlenthymsg.Item1;
                            //The transmitter shall be able to exercise its control over Vr to regulate the voltage in the range
                            //Vr(min) = 3.0 V < Vr< Vr(max) = 9.0V.
                            if ((Rectifiedv < 3) || Rectifiedv > 9)
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.FAIL);
                                RectifiedVtestresult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedv, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                            }
                            else
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.PASS);
                                RectifiedVtestresult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rectifiedv, Units.VOLTS, 3) + "Measured at " + StaticHelpers.FormatTime(mostDominantOperatingFrequencymsg.dStartTime));
                            }

                            ModuleHelperTPR.Map_TestResult_Index_Timing(RectifiedVtestresult, mostDominantOperatingFrequencymsg.GlobalPktIndex,
                            mostDominantOperatingFrequencymsg.dStartTime,
                              mostDominantOperatingFrequencymsg.dStopTime);
                            this.m_ObjComm.m_MeasurementObj.Add(
                                ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage",
                                mostDominantOperatingFrequencymsg.dStartTime.ToString(),
                                Rectifiedv.ToString(),
                                Measurement_Unit.Volt, "None"));
                        }
                        // The voltage sub-test is added here for both the PASS and FAIL branches
                        // above.
                        qITestResult.AddTest(RectifiedVtestresult);
                    }
                    else
                    {
                        OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                        OperatingFreqtestresult.UpdateTestDesc("BSUT could not initiated Digital Ping, verify capture and re-run if required.");
                        qITestResult.AddTest(OperatingFreqtestresult);
                    }
                    // After a frequency FAIL, the result is cleared and regraded from F_OP_M_V2
                    // messages. If that pass also fails on frequency, it continues to the
                    // DMA-based measurement.
                    if (OperatingFreqtestresult.TestResult == TestResult.FAIL)
                    {
                        qITestResult.ResetTestResults();
                        ReValidateSubtest(qITestResult, QIpacketcollector, coilType, dRefVolt, doperFreq);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DETAILED, this.testCase.TestId.ToString()
                        + coilType.ToString() + " _ " + ex);
                }

                return blstatus;
            }

            /// <summary>
            /// Last fallback. For each captured PC_V2, F_OP_M_V2, F_OP_T_V2 sequence it measures
            /// the frequency from demodulated coil-voltage samples, picks the sequence whose second
            /// message has the highest power-lane reading, and grades frequency and voltage from
            /// that. Any exception is swallowed, leaving whatever sub-tests were already added.
            /// </summary>
            private void ValidateUsingDMAData(
    QiDataResultsModel.QITestResult qITestResult,
    QIvalidationhelper QIpacketcollector,
    CoilType coilType,
    double dRefVolt = -1,
    double doperFreq = -1)
            {
                bool blstatus = false;
                QiDataResultsModel.QITestResult OperatingFreqtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure F(op) of AC signal ", 1);
                QiDataResultsModel.QITestResult RectifiedVtestresult = new QiDataResultsModel.QITestResult("TD_6_1_1 : Measure V(r) of DC signal #" + coilType.ToString(), 2);
                try
                {
                    // Obtains the data stream service object with the false flag; it supplies the
                    // FSK eye data for each message sequence.
                    TelroTra.DataStreamService datastreamservice = TelroTra.DataStreamService.getDatastreamerServiceObj(false);
                    double Rectifiedv = -1;
                    double OperatingFreq = -1;
                    AssersionMsg mostDominantOperatingFrequencymsg = null;
                    // One signal lane is reused for every sequence; its buffer and indices are
                    // overwritten on each pass.
                    QISignalLane qISignalLane = new QISignalLane();
                    // Maps the second message of each sequence to its computed frequency; Add
                    // throws on a duplicate key, and the empty catch then ends the whole method.
                    Dictionary<iMsg, double> listOfFreqandCorrespondingMsg = new Dictionary<iMsg, double>();
                    // Groups the capture into sequences of the three listed message types; each
                    // sequence must hold at least two messages, because index 1 is read below.
                    List<List<iMsg>> lstofseq = ObjComm.objhelper.GetListOfImsgSequencefromList(QIpacketcollector, new List<MsgType> { MsgType.PC_V2, MsgType.F_OP_M_V2, MsgType.F_OP_T_V2 });

                    foreach (List<iMsg> lstofmsgs in lstofseq)
                    {
                        TelroTra.FSKEyeData qIEye = new TelroTra.FSKEyeData();
                        // Eye data is taken from the stop time of the first message to the start
                        // time of the last, which is the stretch between the messages of the
                        // sequence.
                        datastreamservice.FormatFSKEyeData(lstofmsgs.First().dStopTime,
                       lstofmsgs.Last().dStartTime, out qIEye);
                        if (qIEye != null)
                        {
                            // The coil-voltage samples are cast to ushort and decoded as 12-bit
                            // ADC values from the FSK demodulation source; an empty result skips
                            // this sequence without marking anything.
                            List<double> vol = FWAppObj.FWHost.RTDataManager.Decode12BitADCValue((int)AcquisitionSource.POWER_FSK_DEMODULATION,
                                        qIEye.CoilVoltage.ConvertAll<ushort>(x => (ushort)x));
                            // ReadSignal is called before the fields are set, so the values
                            // written below replace whatever it loaded.
                            qISignalLane.ReadSignal();
                            if (vol.Count > 0)
                            {
                                qISignalLane.m_Signal.DataChunkBuffer = vol.ToArray();
                                qISignalLane.m_Signal.MaxValue = vol.Max();
                                qISignalLane.m_Signal.MinValue = vol.Min();
                                qISignalLane.m_Signal.RecordLength = vol.Count();
                                // The sample rate is set to this fixed value before the edge and
                                // period steps that read the signal.
                                qISignalLane.m_Signal.SampleRate = 0.24 / 1000000;
                                qISignalLane.m_Signal.ChunkEndIndex = vol.Count();
                                qISignalLane.m_Signal.ChunkStartIndex = 0;
                                // Edge crossings are found between the buffer's own max and min
                                // over the full buffer length.
                                qISignalLane.UpdateEdgeCrossings(qISignalLane.m_Signal.MaxValue, qISignalLane.m_Signal.MinValue, 0, qISignalLane.m_Signal.DataChunkBuffer.Length);
                                // The chunk range is set again to 0 through Count after the edge
                                // pass, so GetTimePeriods works on the full buffer.
                                qISignalLane.m_Signal.ChunkStartIndex = (long)0;
                                qISignalLane.m_Signal.ChunkEndIndex = vol.Count();
                                List<PowerCycleTimeperiod> timeperiods = qISignalLane.GetTimePeriods();
                                // The frequency is 1,000,000 divided by the value GetoperatingFreq
                                // derives from the periods; it is compared against the same kHz
                                // limits as in the other passes.
                                OperatingFreq = 1000000 / qISignalLane.GetoperatingFreq(timeperiods);
                               
                                listOfFreqandCorrespondingMsg.Add(lstofmsgs[1], OperatingFreq);
                            }
                        }
                        else
                        {
                            // A null eye adds a SKIPPED frequency sub-test but does not stop the
                            // loop, so later sequences can still add their own results.
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                        }
                    }
                    // Only sequences that gave a frequency take part; if there are none, one
                    // SKIPPED frequency sub-test is added.
                    if (listOfFreqandCorrespondingMsg.Count > 0)
                    {
                        iMsg mylongestMsg = null;
                        double prevlength = 0;
                        foreach(var item in listOfFreqandCorrespondingMsg)
                        {
                           // Selects the key message with the highest power-lane reading at its
                           // start (window 0.0001), strictly above the running maximum that starts
                           // at 0, so at least one positive reading is needed.
                           double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, item.Key.dStartTime, 0.0001);
                            if (delta > prevlength)
                            {
                                prevlength = delta;
                                mylongestMsg = item.Key;
                            }
                        }
                        // A null choice means every reading was 0 or below, and frequency is
                        // reported as SKIPPED.
                        if (mylongestMsg != null)
                        {
                            if (LordeLix.QIHelper.QIAppmode == QIAppMode.EPP)
                            {
                                // Same frequency rule as the message-based passes: 87 to 205
                                // inclusive in EPP mode, otherwise the lookup-table limits for the
                                // transmitter type.
                                if (listOfFreqandCorrespondingMsg[mylongestMsg] >= 87 && listOfFreqandCorrespondingMsg[mylongestMsg] <= 205)
                                    OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                                else
                                    OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                                OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " +
                                    listOfFreqandCorrespondingMsg[mylongestMsg].ToString("###.##") +
                                    "KHz, Limit[ 87 KHz ~ 205 KHz]. Measured at " + StaticHelpers.FormatTime(mylongestMsg.dStartTime));
                            }
                            else
                            {
                                if (listOfFreqandCorrespondingMsg[mylongestMsg] >= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue
                                    && listOfFreqandCorrespondingMsg[mylongestMsg] <= ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue)

                                    OperatingFreqtestresult.UpdateTestResult(TestResult.PASS);
                                else
                                    OperatingFreqtestresult.UpdateTestResult(TestResult.FAIL);

                                OperatingFreqtestresult.UpdateTestDesc("Transmitter Operating Frequency is : " 
                                    + listOfFreqandCorrespondingMsg[mylongestMsg].ToString("###.##") + "KHz, Limit[" 
                                    + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dMinvalue.ToString() 
                                    + " KHz ~" + ObjComm.objhelper.TrasnmitterLookupTable[QiDataResultsModel.CommonHelper.transmitterType].dmaxvalue.ToString() 
                                    + " KHz]  Measured at " + StaticHelpers.FormatTime(mylongestMsg.dStartTime));
                            }
                            // Unlike the message-based passes, no packet index or timing is mapped
                            // here; the frequency is only added to the result and to the
                            // measurement list.
                            qITestResult.AddTest(OperatingFreqtestresult);
                            this.m_ObjComm.m_MeasurementObj.Add(
                                ModuleHelperTPR.UpdateMeasurementObj("Operating Frequency", mylongestMsg.dStartTime.ToString(),
                                listOfFreqandCorrespondingMsg[mylongestMsg].ToString(), Measurement_Unit.FREQUENCY, "K"));
                            // The power-lane reading is taken again at the chosen message's start
                            // with the same window, and that value is graded as the rectified
                            // voltage.
                            double delta = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AcquisitionSource.POWER_LANE_SOURCE, mylongestMsg.dStartTime, 0.0001);
                            // Voltages from 3 to 9 inclusive pass; for example, 3.0 passes and
                            // 9.01 fails. No measurement entry is added for the voltage in this
                            // pass.
                            if (delta < 3 || delta > 9)
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.FAIL);
                                RectifiedVtestresult.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(delta, Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(mylongestMsg.dStartTime));
                            }
                            else
                            {
                                RectifiedVtestresult.UpdateTestResult(TestResult.PASS);
                                RectifiedVtestresult.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(delta, Units.VOLTS, 3) + " Measured at " + StaticHelpers.FormatTime(mylongestMsg.dStartTime));
                            }
                            qITestResult.AddTest(RectifiedVtestresult);
                        }
                        else
                        {
                            OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                            OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                            qITestResult.AddTest(OperatingFreqtestresult);
                        }
                    }
                    else
                    {
                        // Reached when no sequence produced a frequency, including when the
                        // capture has no matching sequences at all.
                        OperatingFreqtestresult.UpdateTestResult(TestResult.SKIPPED);
                        OperatingFreqtestresult.UpdateTestDesc("Tester Failed to measure Frequency, Verify signal and re-run if required");
                        qITestResult.AddTest(OperatingFreqtestresult);
                    }

                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Finds the first PC_V2 message that is directly followed by F_OP_T_V2 and returns the
            /// power-lane reading taken 0.040 after the PC_V2 stop, with window 0.001. It returns
            /// -1 with time 0 if no pair qualifies.
            /// </summary>
            private double dValidateRectifiedVoltage(List<QIMsg> qIMsgs,out double dmeasuredTime)
            {
                double dvoltage = -1d;
                dmeasuredTime = 0d;
                // Stops one short of the end, so every i has a following message at i + 1.
                for (int i = 0; i < qIMsgs.Count - 1; i++)
                {
                    if (qIMsgs[i].msgType == MsgType.PC_V2)
                    {
                        if (i + 1 < qIMsgs.Count)
                        {
                            if (qIMsgs[i+1].msgType == MsgType.F_OP_T_V2)
                            {
                                // The span is measured from the PC_V2 start to the F_OP_T_V2 stop.
                                // For example, a start at 1.000 and a stop at 1.050 give 0.050,
                                // which reaches the 0.042 minimum and qualifies.
                                double dtimedelta = (qIMsgs[i + 1].dStopTime - qIMsgs[i].dStartTime);
                                if (dtimedelta >= 0.042)
                                {
                                    // The sample point is PC_V2 stop + 0.040, so with a stop at
                                    // 1.010 the reading and the returned time are both at 1.050.
                                    // The loop breaks, so only the first qualifying pair counts.
                                    dvoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                        (int)AcquisitionSource.POWER_LANE_SOURCE,
                                        qIMsgs[i].dStopTime + 0.040,
                                        0.001);
                                    dmeasuredTime = qIMsgs[i].dStopTime + 0.040;
                                    break;
                                }
                            }
                        }
                    }
                }
                return dvoltage;
            }
            /// <summary>
            /// Builds the status message shown while ExecuteTestcase waits: one element that
            /// expects an F_OP_V2 operating-frequency message, with separate texts for received and
            /// not yet received.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
                // The element watches for F_OP_V2 and decodes its frequency field; the other
                // constructor arguments are passed as fixed values.
                StatusMessageElement element = new StatusMessageElement(MsgType.F_OP_V2, true,
                    1, MsgDecodedEnum.sFreq_F_OP);
                element.strReceivedExpData = "Tester measured Operating Frequency.";
                element.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
                statusMessageElements.Add(element);
                return new StatusMessage(statusMessageElements, 1);
            }
        }


    }
}

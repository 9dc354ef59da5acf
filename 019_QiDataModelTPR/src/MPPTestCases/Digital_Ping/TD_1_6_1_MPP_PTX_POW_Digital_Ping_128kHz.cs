/*
 * Runs and judges an MPP digital-ping check at 128 kHz. ExecuteTestcase drives the tester through
 * a TP360 power-transfer run on the MPP coil and stores the captured firmware messages as one
 * QIvalidationhelper. ValidateTest then hands that capture to ValidateSubtest. ValidateSubtest
 * finds the last ping phase before the identification phase, checks the operating frequency
 * reported before that ping's signal-strength packet, and averages the rectified-voltage channel
 * just before that packet and before a later ping's packet. Each check becomes a numbered
 * sub-result added to the test's result object, so ExecuteTestcase has to run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Linq;
using AppFrameWork;

namespace QiDataModelTPR.MPPTestCases.Digital_Ping
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest is called, since both read its
    /// TestId and TestResultObject.
    /// </summary>
    public class TD_1_6_1_MPP_PTX_POW_Digital_Ping_128kHz : iTestCase
    {
        #region PTT Module Members
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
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
        #endregion

        #region TestCase Module Members
        /// <summary>
        /// Holds the captures made by ExecuteTestcase; only the first entry is validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        #endregion TestCase Module Members

        /// <summary>
        /// Gets the tester communication object and starts with an empty capture list, so
        /// ValidateTest reports INCONCLUSIVE if no run was captured.
        /// </summary>
        public TD_1_6_1_MPP_PTX_POW_Digital_Ping_128kHz()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool ret = false;
            // Start_Service and Stop_Service bracket the run and are called even when the test is
            // not selected; only the tester sequence is skipped.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType PTx = CoilType.MPP;
                // Starts the MPP test case with phase TP360_POW, then moves the tester on from
                // detection and issues a NONE action for the MPP coil.
                ObjComm.startTestCase_MPP(1, PTx, MPP_TestCase_Phase.TP360_POW, true);
                ObjComm.Pol_UserInteractions(TestAction.MoveOnFromDetectionPhase, CoilType.None, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.NONE, PTx, true, true, false);
                // Waits for firmware messages counted from iFWmsupdateCount; the updated messages
                // are then wrapped as a CommandComplete capture for the MPP coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommandComplete, PTx));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return ret;
        }

        /// <summary>
        /// Validates the first capture if there is one, then passes the overall result back through
        /// UpdateTestResult with its current value once the sub-results are added.
        /// </summary>
        public bool ValidateTest()
        {
            bool ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the whole test is INCONCLUSIVE and ValidateSubtest is not
                // called.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return ret;
        }

        /// <summary>
        /// Adds sub-results in order. phaseRes (1) is added only when a prerequisite is missing;
        /// otherwise frequency (2), Vrect_ping1 (3) and Vrect_pingX (4) are added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool ret = false;
            QITestResult phaseRes = new QITestResult("TD_1_6_1 : Verify ping phase", 1);
            QITestResult OpFreq = new QITestResult("TD_1_6_1 : Verify operating frequency", 2);
            QITestResult rectVolt1 = new QITestResult("TD_1_6_1 : Verify peak rectifier voltage(Vrect_ping1)", 3);
            QITestResult rectVoltX = new QITestResult("TD_1_6_1 : Verify Vrect_pingX", 4);
          
            try
            {
                #region Sequence
                // The identification phase anchors the search: the ping checked is the last
                // Ping_Phase whose index lies before it.
                QIPhaseControl ID_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (ID_phase != null)
                {
                    var ping_phase = QiPktData.QIPhaseControl.FindLast(x => x.index < ID_phase.index && x.PhaseType == Phase_Type.Ping_Phase);
                    if (ping_phase != null)
                    {
                        QIMsg signal_strength = null;
                        AssersionMsg Fop = null;
                        double readingPing1_VRect=-1;

                        // The signal-strength packet of that ping is the time reference for the
                        // first voltage window.
                        signal_strength = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ping_phase, MsgType.Signal_Strength);
                        if (signal_strength != null)
                        {
                            // Uses the first operating-frequency assertion whose message index
                            // comes before the signal-strength packet.
                            Fop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Operating_frequency && x.iMsgInd < signal_strength.iMsgInd );
                            if (Fop != null)
                            {
                                // The value is rounded to 0.1 kHz before the exclusive limits are
                                // applied, so 128.46 rounds to 128.5 and fails, while 128.44
                                // rounds to 128.4 and passes.
                                double Frequency = Math.Round(Fop.F_operatingFreq_kHz, 1);
                                OpFreq.UpdateTestResult((Frequency > 127.5 && Frequency < 128.5) ? TestResult.PASS : TestResult.FAIL);
                                if (OpFreq.TestResult == TestResult.PASS)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(OpFreq, Fop, string.Format("Measured operating frequency: {0}kHz and limit [127.5kHz ~ 128.5kHz].", Frequency));
                                else
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(OpFreq, Fop, string.Format("Measured operating frequency is not in expected range {0}kHz, limit [127.5kHz ~ 128.5kHz].", Frequency));

                                testobj.AddTest(OpFreq);

                                // The averaging window starts 0.011 s before the packet start plus
                                // 0.0001 s and lasts 0.002 s. For a packet at 5.000 s, the average
                                // covers 4.9891 to 4.9911 s, while the mapping records 4.989 to
                                // 4.991 s.
                                var seconds = signal_strength.dStartTime-0.011;
                                var TimeToConsider = 0.002;
                                readingPing1_VRect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, seconds+0.0001, TimeToConsider);
                                // Both limits are exclusive, so exactly 4 V or 8.5 V fails.
                                if (readingPing1_VRect > 4 && readingPing1_VRect < 8.5)
                                    rectVolt1.UpdateTestResult(TestResult.PASS);
                                else
                                    rectVolt1.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(rectVolt1, signal_strength.GlobalPktIndex, seconds, seconds + TimeToConsider, "Measured Vrect_ping1 is " + readingPing1_VRect.ToString("##.###") + "V, Limit [4V ~ 8.5V].");
                                testobj.AddTest(rectVolt1);

                                double readingPingsX_VRect = -1;
                                // Fop_360 is the first operating-frequency assertion after Fop
                                // above 150 kHz. When it exists, Fop_2 becomes the first frequency
                                // assertion between Fop and Fop_360; otherwise Fop_2 stays the
                                // last frequency assertion in the capture.
                                var Fop_360 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Operating_frequency && x.iMsgInd > Fop.iMsgInd && x.F_operatingFreq_kHz > 150);
                                var Fop_2 = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.Operating_frequency);
                                if (Fop_360 != null)
                                    Fop_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Fop.iMsgInd && x.msgType == MsgType.Operating_frequency && x.iMsgInd < Fop_360.iMsgInd);

                                QIPhaseControl ping1_phase = null;
                                // Picks the first Ping_Phase after identification that holds a
                                // signal-strength packet and any message indexed before Fop_2;
                                // with no Fop_2, the first ping is reused.
                                if (Fop_2 != null)
                                    ping1_phase = QiPktData.QIPhaseControl.Find(x => x.index > ID_phase.index && x.PhaseType == Phase_Type.Ping_Phase && x.qIMsgs.Any(y => y.msgType == MsgType.Signal_Strength) && x.qIMsgs.Find(y => y.iMsgInd < Fop_2.iMsgInd) != null);
                                else
                                    ping1_phase = ping_phase;

                                if (ping1_phase != null)
                                {
                                    var pingx_msg = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ping1_phase, MsgType.Signal_Strength);
                                    // A later ping is measured with the same window offsets. When
                                    // the packet found is the first ping's own packet, the
                                    // Vrect_ping1 reading is reused instead.
                                    if (!(pingx_msg?.iMsgInd == signal_strength.iMsgInd))
                                    {
                                        seconds = pingx_msg.dStartTime - 0.011;
                                        TimeToConsider = 0.002;
                                        readingPingsX_VRect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, seconds+0.0001, TimeToConsider);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(rectVoltX, pingx_msg.GlobalPktIndex, seconds, seconds + TimeToConsider, "Measured Vrect_pingX is " + readingPingsX_VRect.ToString("##.###") + "V, Limit [4V ~ 13V].");

                                    }
                                    else
                                    {
                                        rectVoltX.UpdateTestDesc("Vrect_pingx is equal to Vrect_ping1 voltage, limit [4V ~ 13V].");
                                        readingPingsX_VRect = readingPing1_VRect;

                                    }
                                }
                                else
                                {
                                    rectVoltX.UpdateTestDesc("Vrect_pingx is equal to Vrect_ping1 voltage, limit [4V ~ 13V].");
                                    readingPingsX_VRect = readingPing1_VRect;
                                }
                                // The pingX limits are also exclusive, 4 V to 13 V, so a reused
                                // Vrect_ping1 that passed its own check also passes here.
                                if (readingPingsX_VRect > 4 && readingPingsX_VRect < 13)
                                    rectVoltX.UpdateTestResult(TestResult.PASS);
                                else
                                    rectVoltX.UpdateTestResult(TestResult.FAIL);
                                testobj.AddTest(rectVoltX);
                            }
                            else
                            {
                                // Without a frequency assertion neither voltage is measured, and
                                // only the INCONCLUSIVE frequency sub-result is added.
                                OpFreq.UpdateTestResult(TestResult.INCONCLUSIVE);
                                OpFreq.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.");
                                testobj.AddTest(OpFreq);
                            }
                        }
                        else
                        {
                            phaseRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                            phaseRes.UpdateTestDesc("Data packet was not found. Verify setup and rerun.");
                            testobj.AddTest(phaseRes);
                        }
                    }
                    else
                    {
                        phaseRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                        phaseRes.UpdateTestDesc("Ping phase protocol sequence was not found. Verify setup and rerun.");
                        testobj.AddTest(phaseRes);
                    }
                }
                else
                {
                    phaseRes.UpdateTestResult(TestResult.INCONCLUSIVE);
                    phaseRes.UpdateTestDesc("Identification phase protocol sequence was not found. Verify setup and rerun.");
                    testobj.AddTest(phaseRes);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; sub-results already added stay in
                // testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubTest()" + ex?.ToString());
            }
            return ret;
        }
    }
}

/*
 * Grades a run in which the tester sends RP and RP8 packets on the MAT_D_TX_VALIDATION_COIL. It
 * checks that they form groups of three RP followed by one RP8, then measures T_terminate from the
 * last RP8 until power is removed. ExecuteTestcase stores one capture for a selected case, and
 * ValidateTest must follow, grading only the first capture. The overload joins calibration and
 * power-transfer packets and scans them for the pattern. The last matched RP8 then feeds the
 * timing step, which ends at a field-detect ping assertion or else at a power-signal-end packet,
 * with a 28 ms limit and a coil-voltage recheck.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_4_17_TEST_PTX_CPX_POW_S11_RP8_004 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backs testCase; ExecuteTestcase and ValidateTest dereference it directly, so it must be
        /// set before either is called.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            set { m_ObjComm = value; }
            get { return m_ObjComm; }
        }

        /// <summary>
        /// Collects one helper per selected run, starting empty; only element 0 is graded.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_8_4_17_TEST_PTX_CPX_POW_S11_RP8_004()
        {
            // The comm object comes from the static factory and can be replaced through ObjComm
            // before a run.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();

            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            Boolean bResult = false;
            // The service is started and stopped even for an unselected case, which then adds no
            // helper.
            m_ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                m_ObjComm.StartTestCase_V_1_3(17,CoilType.MAT_D_TX_VALIDATION_COIL,SectionID.POWER_SIGNAL_11,false,true);
                // The coil is switched off as RXD_COIL but switched back on as
                // MAT_D_TX_VALIDATION_COIL, the same coil given to StartTestCase_V_1_3 and stored
                // with the helper.
                m_ObjComm.Pol_UserInteractions(TestAction.TEST_COIL_OFF, CoilType.RXD_COIL, true, true);
                m_ObjComm.Pol_UserInteractions(TestAction.TEST_COIL_ON, CoilType.MAT_D_TX_VALIDATION_COIL, true, true);
                // Whatever Getupdatedmsgs returns after this wait is stored, whether or not all
                // three status messages were seen.
                m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx, CoilType.MAT_D_TX_VALIDATION_COIL));
            }
            m_ObjComm.Stop_Service(testCase.TestId, null);

            return bResult;
        }
        public bool ValidateTest()
        {
            bool bResult = false;
            // No stored helper marks the whole case QI_INVALID with a setup hint instead of
            // grading.
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.QI_INVALID);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bResult;
        }
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean bResult = false;

            try
            {
                QiDataResultsModel.QITestResult PT_PHASE_TEST = new QiDataResultsModel.QITestResult("TD_8_4_17 : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult SENT_RP8_TEST = new QiDataResultsModel.QITestResult("TD_8_4_17 : Verify RP8 packet", 2);
                QiDataResultsModel.QITestResult MEAS_TTERMINATE = new QiDataResultsModel.QITestResult("TD_8_4_17 : Measure T_terminate", 3);

                // Both the 1.0 and 1.3 Ext modes relabel all three checks as TD_8_4_18, keeping
                // ids 1 to 3.
                if (QIHelper.QIAppmode == QIAppMode.QIMode_1_0_Ext || QIHelper.QIAppmode == QIAppMode.QIMode_1_3_Ext)
                {
                    PT_PHASE_TEST = new QiDataResultsModel.QITestResult("TD_8_4_18 : Verify Power Transfer Phase", 1);
                    SENT_RP8_TEST = new QiDataResultsModel.QITestResult("TD_8_4_18 : Verify RP8 packet", 2);
                    MEAS_TTERMINATE = new QiDataResultsModel.QITestResult("TD_8_4_18 : Measure T_terminate", 3);
                }

                // Unlike the plain lookup, this call also passes 0, 1 and RP8. A null result ends
                // grading with only the phase entry, marked QI_INVALID.
                QIPhaseControl PTphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TX_PT, 0, 1, MsgType.QIMSG_1_0_RP8);
                
                if (PTphase != null)
                {
                    PT_PHASE_TEST.UpdateTestResult(TestResult.QI_PASS);
                    qITest.AddTest(PT_PHASE_TEST);
                    // Searches back from PTphase.index for a calibration phase, whose packets are
                    // placed first so the scan sees calibration and power-transfer packets as one
                    // sequence.
                    QIPhaseControl CalibrationPhase = m_ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.TX_CALIBRATION, PTphase.index);
                    if (CalibrationPhase != null)
                    {
                        List<QIMsg> msglist = new List<QIMsg>();
                        for (int i = 0; i < CalibrationPhase.qIMsgs.Count; i++)
                        {
                            // From calibration, an RP is kept only when the next message has
                            // category QI_OOB, while every RP8 is kept. The i + 1 bound stops the
                            // look-ahead at the last message, so an RP in that position is
                            // dropped.
                            if (((CalibrationPhase.qIMsgs[i].msgType == MsgType.QIMSG_1_0_RP) && (i + 1 < CalibrationPhase.qIMsgs.Count) && (CalibrationPhase.qIMsgs[i + 1].msgCategory == MsgCategory.QI_OOB)) || (CalibrationPhase.qIMsgs[i].msgType == MsgType.QIMSG_1_0_RP8))
                                msglist.Add(CalibrationPhase.qIMsgs[i]);
                        }
                        // All RP and RP8 packets of the power-transfer phase are appended in list
                        // order after the calibration ones.
                        msglist.AddRange(PTphase.qIMsgs.FindAll(x => (x.msgType == MsgType.QIMSG_1_0_RP) || (x.msgType == MsgType.QIMSG_1_0_RP8)));
                        List<QIMsg> CurruptedPackets = new List<QIMsg>();
                        CurruptedPackets.AddRange(msglist);
                        // Four packets are the minimum for one RP-RP-RP-RP8 group; fewer marks the
                        // RP8 entry QI_INVALID and skips the timing step.
                        if (CurruptedPackets.Count >= 4)
                        {
                            // Holds the RP8 that closed the most recent matched group; it stays
                            // null when no group matches, and every timing step below depends on
                            // it.
                            QIMsg Last_RP8 = null;
                            // The scan alignment depends on the first packet. When it is RP,
                            // groups start at i; otherwise they start at i + 1, so the leading
                            // packet is skipped.
                            if (CurruptedPackets[0].msgType == MsgType.QIMSG_1_0_RP)
                            {
                                // The bound Count - 3 keeps i + 3 in range, and packets at i that
                                // are not RP are stepped over. Each full match passes and
                                // continues, while any broken sequence sets a failing result and
                                // stops. For example, RP RP RP RP8 RP RP RP RP8 RP RP matches at 0
                                // and 4 and leaves Last_RP8 at index 7. The trailing RP RP is
                                // never checked because i then passes the bound.
                                for (int i = 0; i < CurruptedPackets.Count-3; i++)
                                {
                                    if (CurruptedPackets[i].msgType == MsgType.QIMSG_1_0_RP)
                                    {
                                        if (CurruptedPackets[i + 1].msgType == MsgType.QIMSG_1_0_RP)
                                        {
                                            if (CurruptedPackets[i + 2].msgType == MsgType.QIMSG_1_0_RP)
                                            {
                                                if (CurruptedPackets[i + 3].msgType == MsgType.QIMSG_1_0_RP8)
                                                {
                                                    Last_RP8 = CurruptedPackets[i + 3];
                                                    SENT_RP8_TEST.UpdateTestResult(TestResult.QI_PASS);
                                                    SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP8, at " + StaticHelpers.FormatTime(CurruptedPackets[i].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i].GlobalPktIndex,CurruptedPackets[i].dStartTime, CurruptedPackets[i].dStopTime);
                                                    // Adding 3 plus the loop increment moves i past this
                                                    // RP8 to the first packet of the next group.
                                                    i = i + 3;
                                                }
                                                else
                                                {
                                                    // Four RP in a row is graded QiFail, while the
                                                    // shorter broken sequences below are graded
                                                    // QI_INVALID; UpdateTestDesc is called twice here.
                                                    SENT_RP8_TEST.UpdateTestResult(TestResult.QiFail);
                                                    SENT_RP8_TEST.UpdateTestDesc("RP8 packet is not inserted in place of fourth RP packet");
                                                    SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP, at " + StaticHelpers.FormatTime(CurruptedPackets[i].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i].GlobalPktIndex, CurruptedPackets[i].dStartTime, CurruptedPackets[i].dStopTime);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                                SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP8, at " + StaticHelpers.FormatTime(CurruptedPackets[i].dStartTime, Units.SECONDS));
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i].GlobalPktIndex, CurruptedPackets[i].dStartTime, CurruptedPackets[i].dStopTime);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // An RP followed directly by a non-RP packet is graded
                                            // QI_INVALID and ends the scan.
                                            SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                            SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP8, at " + StaticHelpers.FormatTime(CurruptedPackets[i].dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i].GlobalPktIndex, CurruptedPackets[i].dStartTime, CurruptedPackets[i].dStopTime);
                                            break;
                                        }
                                    }
                                }
                            }
                            else 
                            {
                                // The bound Count - 4 keeps i + 4 in range, and the packet at i
                                // itself is not tested. With exactly four packets the body never
                                // runs, so SENT_RP8_TEST gets no result and Last_RP8 stays null.
                                // For example, RP8 RP RP RP RP8 gives one window at i = 0, which
                                // matches and sets Last_RP8 to index 4.
                                for (int i = 0; i < CurruptedPackets.Count-4; i++)
                                {
                                    if (CurruptedPackets[i+1].msgType == MsgType.QIMSG_1_0_RP)
                                    {
                                        if (CurruptedPackets[i + 2].msgType == MsgType.QIMSG_1_0_RP)
                                        {
                                            if (CurruptedPackets[i + 3].msgType == MsgType.QIMSG_1_0_RP)
                                            {
                                                if (CurruptedPackets[i + 4].msgType == MsgType.QIMSG_1_0_RP8)
                                                {
                                                    Last_RP8 = CurruptedPackets[i + 4];
                                                    SENT_RP8_TEST.UpdateTestResult(TestResult.QI_PASS);
                                                    SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP8 at " + StaticHelpers.FormatTime(CurruptedPackets[i + 1].dStartTime, Units.SECONDS));
                                                    // After i = i + 3 and the loop increment, i lands on
                                                    // the matched RP8, so the next window again begins
                                                    // with the packet that follows it.
                                                    i = i + 3;
                                                }
                                                else
                                                {
                                                    SENT_RP8_TEST.UpdateTestResult(TestResult.QiFail);
                                                    SENT_RP8_TEST.UpdateTestDesc("RP8 packet is not inserted in place of fourth RP packet");
                                                    SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence is RP-RP-RP-RP, at " + StaticHelpers.FormatTime(CurruptedPackets[i + 1].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i+1].GlobalPktIndex, CurruptedPackets[i+1].dStartTime, CurruptedPackets[i+1].dStopTime);
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                                SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP, at " + StaticHelpers.FormatTime(CurruptedPackets[i+1].dStartTime, Units.SECONDS));
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST,CurruptedPackets[i+1].GlobalPktIndex, CurruptedPackets[i+1].dStartTime, CurruptedPackets[i+1].dStopTime);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                            SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP-RP8, at " + StaticHelpers.FormatTime(CurruptedPackets[i + 1].dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i + 1].GlobalPktIndex, CurruptedPackets[i + 1].dStartTime, CurruptedPackets[i + 1].dStopTime);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                        SENT_RP8_TEST.UpdateTestDesc("Tester sent sequence of RP-RP8, at " + StaticHelpers.FormatTime(CurruptedPackets[i + 1].dStartTime, Units.SECONDS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(SENT_RP8_TEST, CurruptedPackets[i + 1].GlobalPktIndex, CurruptedPackets[i + 1].dStartTime, CurruptedPackets[i + 1].dStopTime);
                                        break;
                                    }
                                }
                            }
                            // SENT_RP8_TEST is added before timing; the 60-second checks below can
                            // still change its result.
                            qITest.AddTest(SENT_RP8_TEST);
                            // Find returns the first field-detect ping assertion, in list order,
                            // that starts after the last matched RP8's start. When Last_RP8 is
                            // null the predicate is false for every element, so control goes to
                            // the power-signal-end branch.
                            AssersionMsg TerminatePingLast = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.QIFW_MSG_ASSERT_FIELD_DET_PING && Last_RP8 != null && x.dStartTime > Last_RP8.dStartTime);
                            if (TerminatePingLast != null)
                            {
                                double Tterminate = 0;
                                if (Last_RP8 != null)
                                {
                                    // T_terminate runs from the RP8's stop to the ping's start.
                                    // For example, a stop at 5.000 s and a ping at 5.020 s give
                                    // 0.020 s, within 28 * 0.001 = 0.028 s.
                                    Tterminate = TerminatePingLast.dStartTime - Last_RP8.dStopTime;

                                    // The ping-based value is recorded before the limit check, so
                                    // it is stored even when the coil-voltage path below replaces
                                    // Tterminate.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", TerminatePingLast.dStartTime.ToString(), Tterminate.ToString(), Measurement_Unit.Second, "None"));

                                    if (Tterminate <= 28 * 0.001)
                                    {
                                        MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                        MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, TerminatePingLast.GlobalPktIndex, TerminatePingLast.dStartTime, Last_RP8.dStopTime);
                                    }
                                    else
                                    {
                                        double MM_PostAvgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Coil_Voltage, Last_RP8.dStopTime, 10.0 / 1e6);
                                        // Over the limit, the crossing time on the coil-voltage
                                        // channel is found, searching from the RP8 stop with
                                        // threshold 0.200, which the descriptions call 200 mV. For
                                        // example, a ping at 5.050 s gives 0.050 s, but a crossing
                                        // at 5.021 s gives 0.021 s and QI_PASS.
                                        double MM_Cross = FWAppObj.FWHost.RTDataManager.GetCrossOverTime((int)MeasurementChannels.Coil_Voltage, Last_RP8.dStopTime, 0.200, 1,false);

                                        if (Last_RP8.dStopTime < MM_Cross)
                                        {
                                            Tterminate = MM_Cross - Last_RP8.dStopTime;
                                            if (Tterminate > 28 * 0.001)
                                            {
                                                MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                                MEAS_TTERMINATE.UpdateTestResult(TestResult.QiFail);
                                            }
                                            else
                                            {
                                                MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                                MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                            }
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, TerminatePingLast.GlobalPktIndex, TerminatePingLast.dStartTime, Last_RP8.dStopTime);
                                        }
                                        else
                                        {
                                            // A crossing at or before the RP8 stop is treated as
                                            // power already gone and graded QI_PASS with
                                            // Tterminate set to 0.
                                            Tterminate = 0;
                                            MEAS_TTERMINATE.UpdateTestDesc("Coil Voltage dropped to < 200mV before transmitting Last RP8 packet");
                                            MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                        }
                                    }
                                    // A ping more than 60 s after the RP8 start downgrades
                                    // SENT_RP8_TEST to QI_INVALID, and MEAS_TTERMINATE is mapped
                                    // between the ping and the RP8 start.
                                    if (TerminatePingLast.dStartTime - Last_RP8?.dStartTime > 60)
                                    {
                                        SENT_RP8_TEST.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                        if (Last_RP8 != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, TerminatePingLast.GlobalPktIndex, TerminatePingLast.dStartTime,Last_RP8.dStartTime);
                                    }
                                }
                                else
                                {
                                    MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_INVALID);
                                    MEAS_TTERMINATE.UpdateTestDesc("Tester unable to send RP8 packet.");
                                }
                                qITest.AddTest(MEAS_TTERMINATE);
                            }
                            else
                            {
                                // Without a ping, the end point comes from a signal-response phase
                                // searched from PTphase.index, using its power-signal-end packet.
                                QIPhaseControl sqkkphase = m_ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.BX_SIGNAL_RESPONSES, PTphase.index, 0, MsgType.QIMSG_NONE);
                                if (sqkkphase != null)
                                {
                                    QIMsg DetPackets = m_ObjComm.objhelper.GetExpectedPacketfromPhase(sqkkphase, MsgType.QIMSG_POL_SIGNAL_END, 1);
                                    double Tterminate = 0;
                                    // A missing power-signal-end packet is graded QI_INVALID
                                    // before Last_RP8 is considered; a null Last_RP8 is graded
                                    // separately below.
                                    if (DetPackets == null)
                                    {
                                        MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_INVALID);
                                        MEAS_TTERMINATE.UpdateTestDesc("BSUT didn't removed power signal");
                                    }
                                    else if (Last_RP8 != null)
                                    {
                                        // DetPackets is known to be present here, so the
                                        // T_terminate measurement is always added below.
                                        Tterminate = DetPackets.dStartTime - Last_RP8.dStopTime;

                                        // As in the ping branch, the raw value is stored before
                                        // any coil-voltage recheck.
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", DetPackets.dStartTime.ToString(), Tterminate.ToString(), Measurement_Unit.Second, "None"));

                                        if (Tterminate <= 28 * 0.001)
                                        {
                                            MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                            MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, DetPackets.GlobalPktIndex, DetPackets.dStartTime, Last_RP8.dStopTime);
                                        }
                                        else
                                        {
                                            double MM_PostAvgValue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Coil_Voltage, Last_RP8.dStopTime, 10.0 / 1e6);
                                            // Same coil-voltage recheck as the ping branch,
                                            // searched from the same RP8 stop.
                                            double MM_Cross = FWAppObj.FWHost.RTDataManager.GetCrossOverTime((int)MeasurementChannels.Coil_Voltage, Last_RP8.dStopTime, 0.200, 1,false);

                                            if (Last_RP8.dStopTime < MM_Cross)
                                            {
                                                Tterminate = MM_Cross - Last_RP8.dStopTime;
                                                if (Tterminate > 28 * 0.001)
                                                {
                                                    MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                                    MEAS_TTERMINATE.UpdateTestResult(TestResult.QiFail);
                                                }
                                                else
                                                {
                                                    MEAS_TTERMINATE.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tterminate, Units.SECONDS) + " Limit is <=28 mS");
                                                    MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                                }
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, DetPackets.GlobalPktIndex, DetPackets.dStartTime, Last_RP8.dStopTime);
                                            }
                                            else
                                            {
                                                Tterminate = 0;
                                                MEAS_TTERMINATE.UpdateTestDesc("Coil Voltage dropped to < 200mV before transmitting Last RP8 packet");
                                                MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_PASS);
                                            }
                                        }
                                        // Same 60-second check as the ping branch, measured from
                                        // the power-signal-end packet.
                                        if (DetPackets.dStartTime - Last_RP8?.dStartTime > 60)
                                        {
                                            SENT_RP8_TEST.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                            SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                                            if (Last_RP8 != null)
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(MEAS_TTERMINATE, DetPackets.GlobalPktIndex, DetPackets.dStartTime, Last_RP8.dStartTime);
                                        }
                                    }
                                    else
                                    {
                                        MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_INVALID);
                                        MEAS_TTERMINATE.UpdateTestDesc("Tester unable to send RP8 packet.");
                                    }
                                    qITest.AddTest(MEAS_TTERMINATE);
                                }
                                else
                                {
                                    // No signal-response phase after power transfer means no end
                                    // point exists, so T_terminate is graded QI_INVALID.
                                    MEAS_TTERMINATE.UpdateTestResult(TestResult.QI_INVALID);
                                    MEAS_TTERMINATE.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest.AddTest(MEAS_TTERMINATE);
                                }
                            }
                        }
                        else
                        {
                            SENT_RP8_TEST.UpdateTestResult(TestResult.QI_INVALID);
                            SENT_RP8_TEST.UpdateTestDesc("Tester couldnot able to send atleast 4 RP packets.");
                            qITest.AddTest(SENT_RP8_TEST);
                        }
                    }
                    else
                    {
                        // A missing calibration phase sets the phase entry, already marked QI_PASS
                        // above, to QI_INVALID.
                        PT_PHASE_TEST.UpdateTestDesc("BSUT could not able to enter into Calibration phase before Power transfer phase..");
                        PT_PHASE_TEST.UpdateTestResult(TestResult.QI_INVALID);
                        qITest.AddTest(PT_PHASE_TEST);
                    }
                }
                else
                {
                    PT_PHASE_TEST.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast four RP packets..");
                    PT_PHASE_TEST.UpdateTestResult(TestResult.QI_INVALID);
                    qITest.AddTest(PT_PHASE_TEST);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; entries already added stay in qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_ERROR, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return bResult;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgs = new List<StatusMessageElement>();
            StatusMessageElement CommuncationMsg = new StatusMessageElement(MsgType.QIFW_CURRENT_COMM_STATE_MESSAGE, false, 1);
            CommuncationMsg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            CommuncationMsg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listMsgs.Add(CommuncationMsg);

            StatusMessageElement SentRP8Pkt = new StatusMessageElement(MsgType.QIMSG_1_0_RP8, false, 2);
            SentRP8Pkt.strReceivedExpData = "Tester sent RP8 data packet.";
            SentRP8Pkt.strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!";
            listMsgs.Add(SentRP8Pkt);

            // The third element waits for RP packets and, unlike the first two, also carries
            // MsgDecodedEnum.RPP and 4; the count 3 passed to StatusMessage equals the list
            // length.
            StatusMessageElement SentRPPkt = new StatusMessageElement(MsgType.QIMSG_1_0_RP, false, 3, MsgDecodedEnum.RPP, 4);
            SentRPPkt.strReceivedExpData = "Tester sent RP data packet.";
            SentRPPkt.strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!";
            listMsgs.Add(SentRPPkt);

            return new StatusMessage(listMsgs, 3);
        }
    }
}

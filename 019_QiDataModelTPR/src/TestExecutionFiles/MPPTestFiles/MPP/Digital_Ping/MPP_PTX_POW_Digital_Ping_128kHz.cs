/*
 * Runs one capture sequence and then checks the last ping phase before the identification phase
 * for an operating frequency near 128 kHz and a rectifier voltage of 4–8.5 V, and checks a later
 * ping for 4–13 V. ExecuteTestcase starts the service, runs MPP sequence 1, issues two user
 * interactions, waits for messages and stores one QIvalidationhelper in qIvalidationhelpers.
 * ValidateTest must run afterwards, because it reads only the first stored helper and passes it to
 * ValidateSubTest. Each check becomes a sub-result on the test result object. The measured values
 * are also appended to m_MeasurementObj, except a second ping voltage that is reused from the
 * first.
 */
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping
{
    /// <summary>
    /// WPC 1.2.4 TP/PTx/MPP.5_TC.2335/MPP.digital_ping.pow.1 - Digital Ping Detection(128kHz).
    /// </summary>

    public class MPP_PTX_POW_Digital_Ping_128kHz : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }

        //## <PTM> - MUST be implemented if needed for execution
        public override bool ExecuteTestcase()
        {
            // Never set to true, so ExecuteTestcase always returns false; the captured data
            // reaches validation through qIvalidationhelpers instead.
            bool bpacketreceived = false;
            ObjComm.Start_Service(testCase.TestId);
            // An unselected test runs nothing and adds no helper, so ValidateTest later takes its
            // INCOMPLETE branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selectedCoil = CoilType.MPP_EPP360_EPT_580_kHz;
                ObjComm.startTestCase_MPP(1, selectedCoil, MPP_TestCase_Phase.Full_Execution_Mode, true, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.USER_INTERACTION_TYPE_START_POWER_TRANSFER, CoilType.Baseline, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.USER_INTERACTION_TYPE_IPDET_REMOVED, selectedCoil);
                // This wait has to finish before Getupdatedmsgs is read on the next line, because
                // the helper is built from whatever messages that call returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOT_APPLICABLE, selectedCoil));
            }
            // Runs whether or not the test was selected, so every Start_Service above is matched
            // by a stop.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return bpacketreceived;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ValidateTest()
        {
            bool bpacketreceived = false;
            // Only the first helper is validated, even if more than one was stored.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies the overall result already held by the object, after ValidateSubTest
                // has added its sub-results to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bpacketreceived;
        }

        /// <summary>
        /// Walks a chain of lookups (identification phase, then the ping before it, then its first
        /// Data packet, then the frequency reading before that packet), and each lookup depends on
        /// the one before it. The first lookup that fails adds an INCOMPLETE sub-result and stops
        /// the remaining checks. The method returns false on every path, and the outcome is carried
        /// only by the sub-results added to testobj.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bpacketreceived = false;
            // All four sub-results are built up front, but each one is added to testobj only when
            // its branch is reached; the ping-phase entry appears only when a lookup fails.
            QITestResult testresPingphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ping phase", 1);
            QITestResult testresOpFreq = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify operating frequency", 2);
            QITestResult testresVmax = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify peak rectifier voltage(Vrect_ping1)", 3);
            QITestResult testresVping = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect_pingX", 4);
            try
            {
                //get identification phase
                QIPhaseControl ID_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (ID_phase != null)
                {
                    //select ping phase before identification phase
                    QIPhaseControl ping_phase = QiPktData.QIPhaseControl.FindLast(x => x.index < ID_phase.index && x.PhaseType == Phase_Type.Ping_Phase);
                    if (ping_phase != null)
                    {
                        QIMsg SignalStrength_1 = null;
                        AssersionMsg Fop = null;
                        double vmax1 = -1;

                        SignalStrength_1 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ping_phase, MsgType.Data, 1);
                        if (SignalStrength_1 != null)
                        {
                            // Takes the latest assessment message logged before the Data packet,
                            // which is the frequency reading closest ahead of it.
                            Fop = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MSG_CALC_ASSESMENT_DATA && x.iMsgInd < SignalStrength_1.iMsgInd);
                            if (Fop != null)
                            {
                                double od = Math.Round(Fop.F_operatingFreq_kHz, 1);
                                // The frequency is rounded to one decimal before the strict
                                // comparison. For example, 127.54 rounds to 127.5 and fails
                                // because 127.5 is not greater than 127.5, while 127.56 rounds to
                                // 127.6 and passes.
                                testresOpFreq.UpdateTestResult((od > Convert.ToDouble(127.5) && od < Convert.ToDouble(128.5)) ? TestResult.PASS : TestResult.FAIL);
                                if (testresOpFreq.TestResult == TestResult.PASS)
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresOpFreq, Fop, "Measured operating frequency: " + od.ToString() + "kHz" + " and limit [127.5kHz ~ 128.5kHz].");
                                else
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresOpFreq, Fop, "Measured operating frequency is not in expected range " + od.ToString() + "kHz" + ", limit [127.5kHz ~ 128.5kHz].");

                                testobj.AddTest(testresOpFreq);
                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.OpFreq, (Fop.dStartTime.ToString()), od, Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));

                                // The window start is set back from the packet start. For example,
                                // a packet at 5.000 s gives vstartTime 4.989; averaging then
                                // begins at 4.9891 and lasts 0.002 s, while the mapping below
                                // reports 4.989–4.991.
                                double vstartTime = SignalStrength_1.dStartTime - 0.011;
                                double vduration = 0.002;
                                vmax1 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, vstartTime + 0.0001, vduration);
                                // Both bounds are strict, so a reading of exactly 4 V or 8.5 V
                                // fails.
                                if (vmax1 > 4 && vmax1 < 8.5)
                                    testresVmax.UpdateTestResult(TestResult.PASS);
                                else
                                    testresVmax.UpdateTestResult(TestResult.FAIL);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresVmax, SignalStrength_1.GlobalPktIndex, vstartTime, vstartTime + vduration, "Measured Vrect_ping1 is " + vmax1.ToString("##.###") + "V, Limit [4V ~ 8.5V].");
                                testobj.AddTest(testresVmax);

                                // The value is logged in millivolts with the Milli prefix, while
                                // the description reports it in volts.
                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vping1, vstartTime.ToString(), vmax1 * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));

                                double vmaxx = -1;
                                // Finds the first assessment message after Fop whose frequency is
                                // above 150 kHz, which marks where the low-frequency readings end.
                                AssersionMsg Fop_360 = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.MSG_CALC_ASSESMENT_DATA && x.iMsgInd > Fop.iMsgInd && x.F_operatingFreq_kHz > 150);
                                // Defaults to the last assessment message in the log. When Fop_360
                                // exists, it is replaced by the first assessment message between
                                // Fop and Fop_360, and that can be null if there is none.
                                AssersionMsg Fop_2 = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MSG_CALC_ASSESMENT_DATA);
                                if (Fop_360 != null)
                                    Fop_2 = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > Fop.iMsgInd && x.msgType == MsgType.MSG_CALC_ASSESMENT_DATA && x.iMsgInd < Fop_360.iMsgInd);

                                QIPhaseControl next_ping_phase = null;
                                // Selects the first ping phase after identification that contains
                                // a Data message and has at least one message logged before Fop_2.
                                if (Fop_2 != null)
                                    next_ping_phase = QiPktData.QIPhaseControl.Find(x => x.index > ID_phase.index && x.PhaseType == Phase_Type.Ping_Phase && x.qIMsgs.Any(y => y.msgType == MsgType.Data) && x.qIMsgs.Find(y => y.iMsgInd < Fop_2.iMsgInd) != null);
                                else
                                    next_ping_phase = ping_phase;
                                if (next_ping_phase != null)
                                {
                                    QIMsg SS_2 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(next_ping_phase, MsgType.Data, 1);
                                    // A different packet is measured with the same window offsets
                                    // as Vrect_ping1; if it is the same message as
                                    // SignalStrength_1, measuring it again would only repeat
                                    // vmax1.
                                    if (SS_2?.iMsgInd != SignalStrength_1.iMsgInd)
                                    {
                                        double vstartTimeX = SS_2.dStartTime - 0.011;
                                        double vdurationX = 0.002;
                                        vmaxx = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, vstartTimeX + 0.0001, vdurationX);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresVping, SS_2.GlobalPktIndex, vstartTimeX, vstartTimeX + vdurationX, "Measured Vrect_pingX is " + vmaxx.ToString("##.###") + "V, Limit [4V ~ 13V].");
                                        testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vping, vstartTimeX.ToString(), vmaxx * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                                    }
                                    else
                                    {
                                        testresVping.UpdateTestDesc("Vrect_pingx is equal to Vrect_ping1 voltage, limit [4V ~ 13V].");
                                        // The reused value is judged against the wider 4–13 V
                                        // limit, and no extra measurement entry is appended.
                                        vmaxx = vmax1;
                                    }
                                }
                                else
                                {
                                    testresVping.UpdateTestDesc("Vrect_pingx is equal to Vrect_ping1 voltage, limit [4V ~ 13V].");
                                    vmaxx = vmax1;
                                }
                                // The limits are strict, as above: exactly 4 V or 13 V fails.
                                testresVping.UpdateTestResult((vmaxx > Convert.ToDouble(4) && vmaxx < Convert.ToDouble(13)) ? TestResult.PASS : TestResult.FAIL);
                                testobj.AddTest(testresVping);
                            }
                            else
                            {
                                // Without a frequency reading, the Vrect_ping1 and Vrect_pingX
                                // checks are never run or added.
                                testresOpFreq.UpdateTestResult(TestResult.INCOMPLETE);
                                testresOpFreq.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.");
                                testobj.AddTest(testresOpFreq);
                            }
                        }
                        else
                        {
                            testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                            testresPingphase.UpdateTestDesc("Data packet was not found. Verify setup and rerun.");
                            testobj.AddTest(testresPingphase);
                        }
                    }
                    else
                    {
                        testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                        testresPingphase.UpdateTestDesc("Ping phase protocol sequence was not found. Verify setup and rerun.");
                        testobj.AddTest(testresPingphase);
                    }
                }
                else
                {
                    testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                    testresPingphase.UpdateTestDesc("Identification phase protocol sequence was not found. Verify setup and rerun.");
                    testobj.AddTest(testresPingphase);
                }

            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed; any sub-results already added to testobj
                // stay there, and the method returns false.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance_Error_Log, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            return bpacketreceived;
        }


    }

}

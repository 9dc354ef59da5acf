/*
 * Runs the same capture steps as the 128 kHz test but with MPP sequence 2. It then checks the
 * first Data packet of the ping phase found from the EPP restart phase for an operating frequency
 * near 360 kHz and a rectifier voltage of 7–13 V. ExecuteTestcase must run before ValidateTest,
 * which reads the first stored QIvalidationhelper and passes it to ValidateSubTest. Checks are
 * recorded as sub-results on the test result object, and the frequency and voltage are also
 * appended to m_MeasurementObj.
 */
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles;
using System;
using System.Collections.Generic;
using AppFrameWork;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Digital_Ping
{
    /// <summary>
    /// WPC 1.2.4 TP/PTx/MPP.5_TC.2335/MPP.digital_ping.pow.2 - Digital Ping Detection(360kHz).
    /// </summary>

    public class MPP_PTX_POW_Digital_Ping_360kHz : TCExecutionAbstract
    {
        public override void PreExecutionCheck() { }

        //## <PTM> - MUST be implemented if needed for execution
        public override bool ExecuteTestcase()
        {
            // Never set to true; the captured messages reach validation through
            // qIvalidationhelpers rather than this return value.
            bool bpacketreceived = false;
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, no helper is stored, so ValidateTest reports
            // INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType selectedCoil = CoilType.MPP_EPP360_EPT_580_kHz;
                ObjComm.startTestCase_MPP(2, selectedCoil, MPP_TestCase_Phase.Full_Execution_Mode, true, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.USER_INTERACTION_TYPE_START_POWER_TRANSFER, CoilType.Baseline, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.USER_INTERACTION_TYPE_IPDET_REMOVED, selectedCoil);
                // Has to return before Getupdatedmsgs is read, because the stored helper holds
                // only the messages that call returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOT_APPLICABLE, selectedCoil));
            }
            // Called whether or not the test ran, matching Start_Service above.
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
            // Only the first stored helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// Looks up the EPP restart phase, then a ping phase using the restart phase's index, then
        /// that phase's first Data packet. A missing link adds an INCOMPLETE ping-phase sub-result
        /// and ends the checks. Once the packet is found, the voltage is checked even when the
        /// frequency reading is missing. The method always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bpacketreceived = false;
            // Sub-results are created in advance and added to testobj only when their branch runs.
            QITestResult testresPingphase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ping phase", 1);
            QITestResult testresOpFreqen = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify 360kHz operating Frequency", 2);
            QITestResult testresVoltage = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify peak rectifier voltage(Vrect_ping360)", 3);
            try
            {
                //get EPP restart phase
                QIPhaseControl EPprestart_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.EPP_restart_phase);
                if (EPprestart_phase != null)//#1 - not null
                {
                    // Passes the restart phase's index as the extra argument, so the ping phase is
                    // located relative to that restart phase.
                    QIPhaseControl EPPping_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, EPprestart_phase.index);
                    if (EPPping_phase != null)
                    {
                        QIMsg msgSS = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(EPPping_phase, MsgType.Data, 1);
                        if (msgSS != null)
                        {
                            // The window starts before the packet. For example, a packet at 3.000
                            // s gives startTime 2.989; averaging begins at 2.9891 for 0.002 s,
                            // while the mapping reports 2.989–2.991.
                            double startTime = msgSS.dStartTime - 0.011;
                            double vduration = 0.002;

                            // Takes the latest assessment message logged before the Data packet.
                            AssersionMsg Fop = QiPktData.FWassersionMsgs.FindLast(x => x.msgType == MsgType.MSG_CALC_ASSESMENT_DATA && x.iMsgInd < msgSS.iMsgInd);
                            if (Fop != null)
                            {
                                // Rounded to two decimals before the strict comparison. For
                                // example, 359.461 rounds to 359.46 and fails, while 359.466
                                // rounds to 359.47 and passes.
                                double od = Math.Round(Fop.F_operatingFreq_kHz, 2);
                                testresOpFreqen.UpdateTestResult((od > Convert.ToDouble(359.46) && od < Convert.ToDouble(360.54)) ? TestResult.PASS : TestResult.FAIL);
                                // One description is used for both pass and fail; it states the
                                // measured value and the limit.
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresOpFreqen, Fop, "Measured operating frequency: " + od.ToString() + "kHz, limit [359.46kHz ~ 360.54kHz].");
                                testobj.AddTest(testresOpFreqen);

                                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.OpFreq, (Fop.dStartTime.ToString()), od, Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));
                            }
                            else
                            {
                                testresOpFreqen.UpdateTestResult(TestResult.INCOMPLETE);
                                testresOpFreqen.UpdateTestDesc("Operating frequency measurement data was not found. Verify setup and rerun.");
                                testobj.AddTest(testresOpFreqen);
                            }

                            // Runs whether or not Fop was found, so a missing frequency reading
                            // does not stop the voltage check.
                            double vmax2 = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime + 0.0001, vduration);
                            // Strict bounds: exactly 7 V or 13 V fails.
                            if (vmax2 > 7 && vmax2 < 13)
                                testresVoltage.UpdateTestResult(TestResult.PASS);
                            else
                                testresVoltage.UpdateTestResult(TestResult.FAIL);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testresVoltage, msgSS.GlobalPktIndex, startTime, startTime + vduration, "Measured Vrect_ping360 voltage: " + vmax2.ToString("##.###") + "V, limit [7V ~ 13V].");
                            testobj.AddTest(testresVoltage);

                            // The value is converted to millivolts to match the Milli prefix
                            // while the description reports volts.
                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vping360, startTime.ToString(), vmax2 * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.Milli));
                        }
                        else
                        {
                            testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                            testresPingphase.UpdateTestDesc("Data packet was not found in 360kHz sequence. Verify setup and rerun.");
                            testobj.AddTest(testresPingphase);
                        }
                    }
                    else
                    {
                        testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                        testresPingphase.UpdateTestDesc("Ping phase packets were not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(testresPingphase);
                    }
                }
                else
                {
                    // A missing restart phase means neither the frequency nor the voltage is
                    // checked.
                    testresPingphase.UpdateTestResult(TestResult.INCOMPLETE);
                    testresPingphase.UpdateTestDesc("Tester unable to complete 128kHz Sequence. Verify setup and rerun.");
                    testobj.AddTest(testresPingphase);
                }

            }//#0-try
            catch (Exception ex)
            {
                // Logs and swallows the exception; sub-results added before the throw remain on
                // testobj.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Compliance_Error_Log, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return bpacketreceived;
        }


    }

}

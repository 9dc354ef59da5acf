/*
 * Runs a 360 kHz digital ping test and checks three values: the rectifier voltage during the ping,
 * the reported operating frequency and the ramp time t_ramp. PreExecutionCheck reads a power mode
 * label, and ExecuteTestcase turns it into the byte passed to the test start, so PreExecutionCheck
 * has to run first. ValidateTest hands the first captured helper to ValidateSubTest, which creates
 * three results. TR1_2_3_4_Helper then locates the 128 kHz phase, the 360 kHz phase after it and
 * the frequency assertion, and runs one check per result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{
    public class MPP_PTX_POW_Digital_Ping_360 : TCExecutionAbstract
    {
        /// <summary>
        /// Starts empty. If PreExecutionCheck has not run first,
        /// powerModeAPISupportBasedOnTestcaseEnum maps the empty label to 0.
        /// </summary>
        string powerMode = String.Empty;
        public override void PreExecutionCheck()
        {
            powerMode = (string)testCase.TestCaseEnum.GetDBInfoFromEnum(TestCaseAttributes.LilTestListLabel);
        }

        public override bool PreValidationCheck() { return true; }

        public override bool ExecuteTestcase()
        {
            bool isexecuted = false;
            ObjComm.Start_Service(testCase.TestId, null, false,10);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _pCoiltype = CoilType.MultiCoil;
                byte PowerModeSupportForTestCase = powerModeAPISupportBasedOnTestcaseEnum(powerMode);
                ObjComm.startTestCase_MPP_25W(PowerModeSupportForTestCase, _pCoiltype, MPP_TestCase_Phase_25W.TXPhase, true,P3102Config:true,TestCaseId: null, SubTestId: testCase.TestCaseEnum.GetSubTestIDFromENUM(),UsePPM:false, useLoadMismatchSettings:true);
                ObjComm.Pol_UserInteractions(TestAction.ConfigureCoil, CoilType.TexasCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.UserInput, _pCoiltype, true, true, false);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement> { }, 0));
                // Each run adds one helper, and only the first helper is validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Tremin, _pCoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return isexecuted;
        }

        public override bool ValidateTest()
        {
            bool valStatus = false;
            // No helper means the capture did not run, so the whole test is reported Blocked.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return valStatus;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect_ping360", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify fop ", 2);
            QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Calculate t_ramp", 3);
            try
            {
                TR1_2_3_4_Helper(QiPktData, itest1, itest2, itest3, QiPktData.FWassersionMsgs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // This runs in finally, so all three results are attached even after an exception.
                // Only the exception's message is logged.
                testobj.AddTest(new List<QITestResult>() { itest1, itest2, itest3 }, true);
            }
            return false;
        }

        private void TR1_2_3_4_Helper(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, QITestResult itest3, List<AssersionMsg> filteredAssersions)
        {

            QIPhaseControl phase128khz, phase360KHz;
            AssersionMsg FOPassersion = null;
            QIMsg SignalPacket = null, PacketAtFopAssersion = null;
            // The 128 kHz analog ping phase is found first. The 360 kHz cloak config phase is then
            // searched from that phase's index, so a 360 kHz phase earlier in the log is not
            // picked.
            phase128khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.AnalogPingPhase, 0, 0, MsgType.comPRU_STATUSMSG);
            
            if (phase128khz != null)
                phase360KHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping360CloakConfigPhase, phase128khz.index, 0, MsgType.comUnknownMsg);
            else
                phase360KHz = null;
            if (phase360KHz?.qIMsgs?.Count > 0)
            {
                // The first data packet marks where t_ramp starts. The first unknown-type message
                // is the signal packet that TR1 and the frequency window measure from.
                PacketAtFopAssersion = phase360KHz.qIMsgs.Find(x => x.msgType == MsgType.comDATA);
                SignalPacket = phase360KHz.qIMsgs.Find(x => x.msgType == MsgType.comUnknownMsg);
                // Keeps the last frequency assertion that starts between 11 ms and 9 ms before the
                // signal packet. With the signal at 2.000 s, starts from 1.989 s to 1.991 s are
                // accepted. If none falls in that window, the ping is reported as not lasting 10±1
                // ms.
                FOPassersion = filteredAssersions.FindLast(x => x.dStartTime >= SignalPacket.dStartTime - 0.011 && x.dStartTime <= SignalPacket.dStartTime - 0.009 && x.msgType == MsgType.ReportedFreqOPPacket);
            } 
            // The Blocked branches are checked in phase order, so the earliest missing step sets
            // the text for all three results.
            if (phase128khz == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"TPR failed to finish 128kHz sequnce");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Blocked, $"TPR failed to finish 128kHz sequnce");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Blocked, $"TPR failed to finish 128kHz sequnce");
            }
            else if (phase360KHz == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"TPR failed to detect 360kHz Ping with data packet");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Blocked, $"TPR failed to detect 360kHz Ping with data packet");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Blocked, $"TPR failed to detect 360kHz Ping with data packet");
            }
            else if (FOPassersion == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Blocked, $"TPR failed to withstand 360kHz ping for 10±1ms");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Blocked, $"TPR fail to measure fop");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Blocked, $"TPR failed to withstand 360kHz ping for 10±1ms");
            }
            else
            {
                Validate_TR1(itest1, SignalPacket);
                Validate_TR2(itest2, FOPassersion);
                Validate_TR3_4(itest3, PacketAtFopAssersion, SignalPacket);
            }
        }
        private void Validate_TR3_4(QITestResult itestA, QIMsg pingPacket, QIMsg ssPacket)
        {
            if (pingPacket != null && ssPacket != null)
            {
                String limit = ", Limit[t_ramp ≤ 12ms]";
                //TR3
                double xValue, yValue, M;
                double maxTime = 0;
                // The returned average is only logged. The yValue from the window between the data
                // packet and the signal packet is used as Vrect_peak, and t_ramp ends where the
                // signal first reaches 95% of it.
                double V_rect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingPacket.dStartTime, ssPacket.dStartTime - pingPacket.dStartTime, out xValue, out yValue, out M, out maxTime);
                //TR4
                //t-ramp ends when 95% of Vrect_peak is reached
                double TRampEndTime = FWAppObj.FWHost.RTDataManager.GetCrossOverTime(2, pingPacket.dStartTime, yValue * 0.95, 0, true);
                //Tramp = TRampEndTime - StartTime
                double TRampmeasuredVal = (TRampEndTime - pingPacket.dStartTime) * 1000;

                string reportstoptime = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(pingPacket.dStartTime, TRampEndTime);
                // For example, a 10 V peak gives a 9.5 V threshold. A crossing at 1.0075 s after a
                // start at 1.0000 s gives 7.5 ms, which passes, and exactly 12 ms still passes.
                if (TRampmeasuredVal <= 12)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, $"t_ramp: {TRampmeasuredVal}ms" + limit + reportstoptime, pingPacket, pingPacket.dStartTime, TRampEndTime);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, $"t_ramp: {TRampmeasuredVal}ms" + limit + reportstoptime, pingPacket, pingPacket.dStartTime, TRampEndTime);

                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, $"Vrect_peak:{yValue}, maxTime={maxTime}, 95% of Vrect_peak: {yValue * 0.95}, startTime: {pingPacket.dStartTime}, StopTime: {TRampEndTime}, t_ramp={TRampmeasuredVal}");
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.t_ramp, pingPacket.dStartTime.ToString(), TRampmeasuredVal, Measurement_Unit.TIME, Measurement_Unit_Prefix.milli));
            }
            else
            {
                // Reached when either the data packet or the signal packet is null, which leaves
                // no window to measure.
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itestA, TestResult.Blocked, $"t_ramp calculation could not be completed due to insufficient data.");
            }
        }
        private void Validate_TR2(QITestResult itest, AssersionMsg FOPassersion)
        {
            // Rounding to one decimal happens before the exclusive range test, so in effect 359.5
            // to 360.5 kHz pass. For example, 359.44 rounds to 359.4 and fails.
            double measuredVal = Math.Round(FOPassersion.F_operatingFreq_kHz, 1);
            if (measuredVal > 359.46 && measuredVal < 360.54)
                itest.UpdateTestResult(TestResult.PASS);
            else itest.UpdateTestResult(TestResult.FAIL);

            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, FOPassersion, $"Measured fop: {measuredVal}kHz and limit [359.46kHz ~ 360.54kHz].");
            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.f_op, FOPassersion.dStartTime.ToString(), measuredVal, Measurement_Unit.FREQ, Measurement_Unit_Prefix.kilo));
        }
        private void Validate_TR1(QITestResult itest, QIMsg ssPacket)
        {
            // The window starts 11 ms before the signal packet, and the average covers 2 ms
            // starting 0.1 ms later. With the signal at 2.000 s, this averages 1.9891 s to 1.9911
            // s.
            double startTime = ssPacket.dStartTime - 0.011;
            double timeDurationToMeasure = 0.002;

            //measureRECTV from starttime→ get rectV value for (0 to 2ms average)
            double measuredVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, startTime + 0.0001, timeDurationToMeasure, "");

            // Both bounds are exclusive, so exactly 4 V or 19 V fails.
            if (measuredVal > 4 && measuredVal < 19)
                itest.UpdateTestResult(TestResult.PASS);
            else itest.UpdateTestResult(TestResult.FAIL);

            // In that example the reported window is 1.989 s to 1.991 s, without the 0.1 ms offset
            // used for averaging.
            string reportstoptime = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(startTime, startTime + 0.002);

            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ssPacket.GlobalPktIndex, startTime, startTime + timeDurationToMeasure, $"Measured Vrect_ping360 is {measuredVal.ToString("##.###")}V, Limit [{4}V ~ {19}V]" + reportstoptime);
            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_Ping360, startTime.ToString(), measuredVal, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
        }


        /// <summary>
        /// Maps the label to the byte passed as the first argument of startTestCase_MPP_25W. Any
        /// other label, including an empty one, gives 0.
        /// </summary>
        public byte powerModeAPISupportBasedOnTestcaseEnum(string powerMode)
        {
            switch (powerMode)
            {
                case "LPM":
                    return 9;
                case "NPM":
                    return 10;
                case "HPM":
                    return 11;
                case "CPM":
                    return 12;
                default:
                    return 0x00;
            }
        }
    }
}

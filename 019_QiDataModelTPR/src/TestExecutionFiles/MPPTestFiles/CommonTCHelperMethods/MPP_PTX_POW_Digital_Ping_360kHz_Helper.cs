/*
 * Grades three 360 kHz digital-ping results from one captured sequence: Vrect_ping360 averaged
 * about 11 ms before the signal-strength packet, the operating frequency from a firmware assertion
 * 9 to 11 ms before that packet, and t_ramp from the communication packet to Vrect reaching 95% of
 * its peak. validateSubTest creates the three results, and TR1_2_3_4_Helper finds the power
 * transfer phase, the digital ping phase after it and the packets inside that ping. Each Validate_
 * method then grades one result and appends a measurement to _testCase. When the search fails, the
 * first missing item decides one Invalid message per result.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_POW_Digital_Ping_360kHz_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        /// <summary>
        /// The parent result that receives the three sub-results in the finally block of
        /// validateSubTest.
        /// </summary>
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// An exception in the helper is only logged, and the finally block still attaches all
        /// three results in whatever state they reached.
        /// </summary>
        public bool validateSubTest()
        {
            var status = false;
            QITestResult itest1 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify Vrect_ping360", 1);
            QITestResult itest2 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Verify fop ", 2);
            QITestResult itest3 = new QITestResult($"{_testCase.TestDetailsfromSpecVersion._testID} : Calculate t_ramp", 3);
            //TR 1-4 depends on a common phase sequence and similar Msgs, hence helper is created to accomodate all 4 TLs in one method
            try
            {
                TR1_2_3_4_Helper(QiPktData, itest1, itest2, itest3, QiPktData.FWassersionMsgs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{MethodBase.GetCurrentMethod().Name} : {ex.Message}");
            }
            finally
            {
                _testobj.AddTest(new List<QITestResult>() { itest1, itest2, itest3 }, true);
            }
            return status;
        }



        /// <summary>
        /// The ping phase is searched starting from the power transfer phase's index, so it has to
        /// come after that phase. If it is not found, the packet search is skipped and the if-else
        /// chain below reports why.
        /// </summary>
        private void TR1_2_3_4_Helper(QIvalidationhelper QiPktData, QITestResult itest1, QITestResult itest2, QITestResult itest3, List<AssersionMsg> filteredAssersions)
        {
            QIPhaseControl cp360digitalpg = null, cp7504 = null;
            AssersionMsg FOPassersionMsg = null;
            QIMsg SignalPacket = null;
            QIMsg DataPkt = null;

            cp360digitalpg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ext_PT, 0, 0, MsgType.End_Power_Transfer, 0);

            if (cp360digitalpg != null)
                cp7504 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Digital_Ping, cp360digitalpg.index, 0, MsgType.SIG_STR);

            // The ?. operators make a null phase or an empty message list skip the packet search,
            // which leaves FOPassersionMsg null.
            if (cp7504?.qIMsgs?.Count > 0) // if sequence was detected
            {
                DataPkt = cp7504.qIMsgs.Find(x => x.msgType == MsgType.COMMUNICATION);
                SignalPacket = cp7504.qIMsgs.Find(x => x.msgType == MsgType.SIG_STR);

                // If SIG_STR starts at 2.500 s, this accepts EXTPLT360_SS assertions that start
                // between 2.489 s and 2.491 s, a ping begun 10±1 ms earlier. FindLast takes the
                // latest one in that window.
                FOPassersionMsg = filteredAssersions.FindLast(x => x.dStartTime >= SignalPacket.dStartTime - 0.011 && x.dStartTime <= SignalPacket.dStartTime - 0.009 && x.msgType == MsgType.EXTPLT360_SS);


            }
            // Branch order matters: a missing power transfer phase is reported before a missing
            // ping, and a missing frequency assertion before any measurement, so each result gets
            // exactly one Invalid reason.
            if (cp360digitalpg == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, $"TPR failed to finish 128kHz sequnce");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, $"TPR failed to finish 128kHz sequnce");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Invalid, $"TPR failed to finish 128kHz sequnce");
            }
            else if (cp7504 == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, $"TPR failed to detect 360kHz Ping with data packet");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, $"TPR failed to detect 360kHz Ping with data packet");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Invalid, $"TPR failed to detect 360kHz Ping with data packet");
            }
            else if (FOPassersionMsg == null)
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.Invalid, $"TPR failed to withstand 360kHz ping for 10±1ms");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Invalid, $"TPR fail to measure fop");
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Invalid, $"TPR failed to withstand 360kHz ping for 10±1ms");
            }
            else
            {
                Validate_TR1(itest1, SignalPacket);
                Validate_TR2(itest2, FOPassersionMsg);
                Validate_TR3_4(itest3, DataPkt, SignalPacket);
            }

        }

        /// <summary>
        /// Measures t_ramp from the COMMUNICATION packet start to the first time Rectified_Voltage
        /// reaches 95% of the peak seen between that packet and the SIG_STR packet. A missing
        /// communication packet gives Invalid.
        /// </summary>
        private void Validate_TR3_4(QITestResult itestA, QIMsg pingPacket, QIMsg ssPacket)
        {
            if (pingPacket != null && ssPacket != null)
            {
                string strLimit = ", Limit[t_ramp ≤ 12ms]";
                double avgVrect, minLimit, vrectHigh, maxTime;
                // vrectHigh, the peak in the window, is the value used below, and maxTime only
                // goes to the log.
                avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, pingPacket.dStartTime, ssPacket.dStartTime - pingPacket.dStartTime, out minLimit, out vrectHigh, out _, out maxTime);
                /* Take the FIRST crossing over point, because we need to consider the first instance
                 * where it crosses the vrect_peak x 0.95 and not when it's staying at that level for
                 * t_ramp measurement. */
                var Vrect_avgStartTime = FWAppObj.FWHost.RTDataManager.GetCrossOverTime((int)MeasurementChannels.Rectified_Voltage, pingPacket.dStartTime, vrectHigh * 0.95, 0, true);
                // Converts seconds to milliseconds: a crossing at 1.0085 s after a packet at
                // 1.0000 s gives 8.5 ms, which passes the 12 ms limit.
                double t_rampresult = (Vrect_avgStartTime - pingPacket.dStartTime) * 1000;

                string t_ramp_Extended_details = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(pingPacket.dStartTime, Vrect_avgStartTime);
                if (t_rampresult <= 12)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, $"t_ramp: {t_rampresult}ms{strLimit}{t_ramp_Extended_details}", pingPacket, pingPacket.dStartTime, Vrect_avgStartTime);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, $"t_ramp: {t_rampresult}ms{strLimit}{t_ramp_Extended_details}", pingPacket, pingPacket.dStartTime, Vrect_avgStartTime);
                // Logged at Error level, this line records the peak, the 95% threshold and the
                // times behind each t_ramp result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Vrect_peak:{vrectHigh}, maxTime={maxTime}, 95% of Vrect_peak: {vrectHigh * 0.95}, startTime: {pingPacket.dStartTime}, StopTime: {Vrect_avgStartTime}, t_ramp={t_rampresult}");

                // The value is stored in milliseconds, expressed as Second with the MILI prefix.
                this._testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP360KhzPingT_Ramp, pingPacket.dStartTime.ToString(), t_rampresult, Measurement_Unit.Second, Measurement_Unit_Prefix.MILI));
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itestA, TestResult.Invalid, $"t_ramp calculation could not be completed due to insufficient data.");
            }
        }

        /// <summary>
        /// Rounding to one decimal first means the strict bounds in effect accept 359.5 to 360.5
        /// kHz. A raw 359.46 rounds to 359.5 and passes, while 359.44 rounds to 359.4 and fails.
        /// </summary>
        private void Validate_TR2(QITestResult itest, AssersionMsg FOPassersion)
        {
            double foperProp = Math.Round(FOPassersion.F_operatingFreq_kHz, 1); //Round of to 1.

            itest.UpdateTestResult(foperProp > 359.46 && foperProp < 360.54 ? TestResult.PASS : TestResult.FAIL);
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, FOPassersion, $"Measured fop: {foperProp}kHz and limit [359.46kHz ~ 360.54kHz].");
            this._testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPPPingFrequency, FOPassersion.dStartTime.ToString(), foperProp, Measurement_Unit.Hz, Measurement_Unit_Prefix.KILO));
        }

        /// <summary>
        /// Averages Rectified_Voltage over 2 ms, starting 0.1 ms after the point 11 ms before
        /// SIG_STR. For SIG_STR at 2.500 s, that window is 2.4891 s to 2.4911 s. PASS needs
        /// strictly more than 4 V and less than 19 V.
        /// </summary>
        private void Validate_TR1(QITestResult itest, QIMsg ssPacket)
        {
            var pingLimit = 0.011;
            var AvgRange = 0.002; //2ms
            var startTime = ssPacket.dStartTime - pingLimit;

            double avgVrect = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, startTime + 0.0001, AvgRange); //2ms

            if (avgVrect > 4 && avgVrect < 19)
                itest.UpdateTestResult(TestResult.PASS);
            else
                itest.UpdateTestResult(TestResult.FAIL);

            string t_ramp_Extended_details = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(startTime, startTime + 0.002);

            // The mapped window is reported from startTime itself, without the 0.1 ms offset used
            // for the average.
            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, ssPacket.GlobalPktIndex, startTime, startTime + AvgRange,
                $"Measured Vrect_ping360 is {avgVrect.ToString("##.###")}V, Limit [{4}V ~ {19}V]{t_ramp_Extended_details}");
            this._testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.MPP360KhzPingVrect_ping360, startTime.ToString(), avgVrect, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
        }
    }
}

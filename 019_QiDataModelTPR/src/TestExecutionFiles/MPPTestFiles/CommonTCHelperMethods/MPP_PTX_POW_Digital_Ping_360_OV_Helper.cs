/*
 * Checks the rectified peak voltage measured while a 360 kHz digital ping with data packet is
 * active. ValidateSubTest creates one result entry and runs TR1_Helper. TR1_Helper finds three
 * things in turn: the 360 kHz power-transfer phase tied to ShutdownEOP, then the 360 kHz ping
 * phase holding the data packet, then the following charge-monitoring phase holding CPS2SPPRDPkt.
 * The start times of the ping packet and the CPS2 packet bound the window that Validate_vrectPeak
 * averages over. The result entry is added to _testobj whatever happens.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_POW_Digital_Ping_360_OV_Helper
    {
        /// <summary>
        /// These members must be set by the caller before ValidateSubTest runs: ObjComm supplies
        /// the phase lookups and result formatting, and QiPktData supplies the decoded phases and
        /// assertions.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get; set; }
        public QIvalidationhelper QiPktData { get; set; }
        public TestCaseDetails _testCase { get; set; }
        public QITestResult _testobj { get; set; }
        /// <summary>
        /// The returned value stays false in every path. The verdict is carried by itest1, which
        /// the finally block adds to _testobj even when TR1_Helper throws and the exception is only
        /// logged.
        /// </summary>
        public bool ValidateSubTest()
        {
            bool result = false;
            QITestResult itest1 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Measure Vrect_peak", 4);
            try
            {
                TR1_Helper(QiPktData, itest1, QiPktData.FWassersionMsgs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                _testobj.AddTest(itest1, true);
            }
            return result;
        }
        void TR1_Helper(QIvalidationhelper QiPktData, QITestResult itest1, List<AssersionMsg> filteredAssersions)
        {
            // All four locals start null, and each lookup runs only when the one before it
            // succeeded.
            QIPhaseControl _360PingPhase = null;
            QIPhaseControl _360PingPhaseData = null;
            QIMsg PingPacket = null;
            QIMsg Shutdown = null;
            // The index of the power-transfer phase found here is passed to the ping-phase search,
            // so the ping lookup is skipped entirely if this one returns null.
            _360PingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type._360KhzPwrTransfer, 0, 0, MsgType.ShutdownEOP, 0);
            if (_360PingPhase != null)
                _360PingPhaseData = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type._360KhzPingNCompatibility, _360PingPhase.index, 0, MsgType.DigitalPingResponseDataPacket, 0);
            // update data packet and shutdown packet
            if (_360PingPhaseData?.qIMsgs?.Count > 0)
            {
                // PingPacket is null if the phase lacks the data packet, and Shutdown stays null
                // when no CPS2 phase follows. In either case Validate_vrectPeak reports INCOMPLETE
                // instead of measuring.
                PingPacket = _360PingPhaseData.qIMsgs.Find(x => x.msgType == MsgType.DigitalPingResponseDataPacket);
                // next phase CPS2
                QIPhaseControl cpsPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ChrgMntrgSpcShutdwnState, _360PingPhaseData.index,  0, MsgType.CPS2SPPRDPkt, 0);
                if (cpsPhase != null)
                    Shutdown = cpsPhase.qIMsgs.Find(x => x.msgType == MsgType.CPS2SPPRDPkt);
            }
            // Record measurements
            if (_360PingPhase == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCOMPLETE, "TPR failed to finish 128kHz sequnce");
            else if (_360PingPhaseData == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCOMPLETE, "TPR failed to detect 360kHz Ping with data packet");
            else
            {
                // Measure Vrect_peak
                Validate_vrectPeak(itest1, PingPacket, Shutdown);
            }

        }

        /// <summary>
        /// Both packets are required because the window runs from the ping packet start to the CPS2
        /// packet start. For example, starts of 1.20 and 1.45 give a duration of 0.25 passed to
        /// GetAverageValue.
        /// </summary>
        void Validate_vrectPeak(QITestResult itestA, QIMsg pingPacket, QIMsg shutDown)
        {
            if (pingPacket != null && shutDown != null)
            {
                String vrectPeakLimitMsg = ", Limit[Vrect_peak ≤ 22 V]";
                String usedBoundry = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(pingPacket.dStartTime, shutDown.dStartTime);
                double unusedValue;

                // get average measured Vrect
                FWAppObj.FWHost.RTDataManager.GetAverageValue(2, pingPacket.dStartTime, (shutDown.dStartTime - pingPacket.dStartTime), out unusedValue, out double vrectPeak, out double unused3, out double unused4);
                // vrectPeak is the second out value of GetAverageValue over that window; the
                // remaining outputs are discarded.
                string vrectp = StaticHelpers.FormatVolt(vrectPeak, Units.microVolt, 3);

                // The limit is inclusive, so 22.0 passes and 22.01 fails. Both branches map the
                // result to the ping packet and to the same window.
                if (vrectPeak <= 22.0)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, "Vrect_peak: " + vrectp + vrectPeakLimitMsg + usedBoundry, pingPacket,
                        pingPacket.dStartTime, shutDown.dStartTime);
                else ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, "Vrect_peak: " + vrectp + vrectPeakLimitMsg + usedBoundry + "}", pingPacket,
                        pingPacket.dStartTime, shutDown.dStartTime);

                // The raw vrectPeak is stored as a measurement keyed by the ping packet start
                // time, whatever the verdict.
                _testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_Peak, pingPacket.dStartTime.ToString(), vrectPeak, Measurement_Unit.Volt, Measurement_Unit_Prefix.micro));
            }
            else
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itestA, TestResult.INCOMPLETE, "Vrect_peak measurement could not be completed due to insufficient data.");
        }
    }
}

/*
 * Checks a PTx that is sent an illegal data packet after the 360kHz identification packet: it
 * should stop power, restart, and re-ping at 128kHz. ValidateSubTest finds, in order, the 360kHz
 * ping, a termination phase after it, a 128kHz ping after that, and the XID packet. It then
 * measures the termination timing, the restart time and VRECT against that point. A missing step
 * marks all three results NotDone with one shared reason and returns early. The finally block
 * hands the results to UpdateMainTestRes on every path, including exceptions.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
    public class MPP_PTX_CPX_PNG_ILL_Helper
    {
        public QI_TesterCommCfg ObjComm { get; set; }

        public QIvalidationhelper QiPktData { get; set; }

        public TestCaseDetails _testCase { get; set; }

        public QITestResult _testobj { get; set; }

        /// <summary>
        /// Nothing sets res to true, so the outcome is carried only by the three QITestResult
        /// objects. lsttres and the list in finally hold the same three instances, so NotDone
        /// updates made through lsttres are what gets reported.
        /// </summary>
        public bool ValidateSubTest()
        {
            bool res = false;
            QITestResult QITestTrestartAftIllegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify trestart_after_illegal", 1);
            QITestResult QITestVrectAftIllegal = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Vrect_ping128", 2);
            QITestResult QITestTerminatePower = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify " + MeasurementType_C3_TPR.TONLIMHOLD.GetEnumDescription(true), 3);
            List<QITestResult> lsttres = new List<QITestResult>(new QITestResult[] { QITestTrestartAftIllegal, QITestVrectAftIllegal, QITestTerminatePower });
            QIPhaseControl _128PingAftIllegal = null;
            QIPhaseControl negphase = null;
            QIMsg _360kHzXID = null;
            QIMsg pingAftIllegal = null; QIMsg SignalStrength = null; double VRECT = 19;
            double coilVoltagedrop = 200;
            double coilVoltageLimit = 7000;
            try
            {
                QIPhaseControl _360Ping = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QiPktData.QIPhaseControl, Phase_Type.Ping_128khz);
                if (_360Ping == null)
                {
                    foreach (QITestResult _qt in lsttres)
                    {
                        _qt.UpdateTestResult(TestResult.NotDone);
                        _qt.UpdateTestDesc("TPR unable to find 360kHz Digital Ping phase sequence");
                    }
                    return res;
                }
                // The assignment inside the condition keeps negphase for the 128kHz ping search
                // that follows.
                if((negphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.TerminatePT_ILL_CMDTimeOut, _360Ping.index)) == null)
                {
                    foreach (QITestResult _qt in lsttres)
                    {
                        _qt.UpdateTestResult(TestResult.NotDone);
                        _qt.UpdateTestDesc("VRECT drop not observed after Configuration data packet");
                    }
                    return res;
                }
                // Passes the termination phase, so the 128kHz ping must come after the power
                // removal.
                if((_128PingAftIllegal = GetExpectedPingPhase(negphase, QiPktData)) == null)
                {
                    foreach (QITestResult _qt in lsttres)
                    {
                        _qt.UpdateTestResult(TestResult.NotDone);
                        _qt.UpdateTestDesc("TPR unable to reping in 128kHz");
                    }
                    return res;
                }
                // Trestart_after_illegal
                _360kHzXID = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Idnetification_Packet && x.dStartTime > _360Ping.qIMsgs.First().dStartTime);
                if (_360kHzXID == null)
                {
                    foreach (QITestResult _qt in lsttres)
                    {
                        _qt.UpdateTestResult(TestResult.NotDone);
                        _qt.UpdateTestDesc("TPR unable to find 360kHz XID data packet");
                    }
                    return res;
                }

                // The earliest of these four packet types after the XID is taken as the illegal
                // packet. It serves as the start point for the termination timing.
                QIMsg badQfactorMsg = QiPktData.qIMsgs.FirstOrDefault(x => (x.msgType == MsgType.Signal_Strength ||
                x.msgType == MsgType.MSM_ServiceRequest || x.msgType == MsgType.Configuration_DataInRsp || x.msgType == MsgType.Press_Signal) && x.dStartTime > _360kHzXID.dStartTime);
                QIMsg coilTonLim = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Shutdown && x.dStartTime > _360kHzXID.dStartTime);
                QIMsg VoltageCoilPower = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.CoilPwr_VPeak && x.dStartTime > _360kHzXID.dStartTime);
                AssersionMsg coilVoltdrop = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Voltmatch_Started && x.dStartTime > _360kHzXID.dStopTime && x.voltRegulationVal_mV <= coilVoltagedrop);
                // Unlike coilVoltdrop, this finds the first assertion at or above 7000 mV. VRECT
                // is then measured against this assertion.
                AssersionMsg coilVoltWhenLP = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Voltmatch_Started && x.dStartTime > _360kHzXID.dStopTime && x.voltRegulationVal_mV >= coilVoltageLimit);

                if (coilTonLim != null)
                {
                    pingAftIllegal = ObjComm.obj_MPPhelper.GetNextValidPingWithPingIntervalduration(QiPktData.qIMsgs, coilTonLim, 0.019);
                    // Tterminate
                    ObjComm.obj_MPPhelper.Validate_Tterminate(QITestTerminatePower, _testCase.m_MeasurementObj, true, badQfactorMsg, coilVoltdrop, VoltageCoilPower, coilTonLim);

                    if (pingAftIllegal != null)
                    {
                        // The restart time is measured from the XID packet, not from the illegal
                        // packet found above.
                        ObjComm.obj_MPPhelper.Validate_tRestartAftIllegal(QiPktData.FWassersionMsgs, _360kHzXID, coilVoltagedrop, coilVoltageLimit, QITestTrestartAftIllegal, pingAftIllegal);
                        //vrect
                        SignalStrength = QiPktData.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > pingAftIllegal.dStartTime);
                        ObjComm.obj_MPPhelper.VrectMeasurementDuringRestart(coilVoltWhenLP, SignalStrength, QITestVrectAftIllegal, VRECT, 0.011);
                    }
                    else
                    {
                        foreach (QITestResult _qt in lsttres)
                        {
                            _qt.UpdateTestResult(TestResult.NotDone);
                            _qt.UpdateTestDesc("TPR unable to reping in 128kHz");
                        }
                        return res;
                    }
                }
                else
                {
                    foreach (QITestResult _qt in lsttres)
                    {
                        _qt.UpdateTestResult(TestResult.NotDone);
                        _qt.UpdateTestDesc("Failed to remove power signal after illegal data packet");
                    }
                    return res;
                }
            }
            catch (Exception ex)
            {
                // Logs only the method name and the exception message, without the stack trace.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.App, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }finally
            {
                ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, new List<QITestResult>() { QITestTrestartAftIllegal, QITestVrectAftIllegal, QITestTerminatePower });
            }
            return res;
        }


        /// <summary>
        /// Returns the first Ping_128khz phase after the given phase's index, or null. The caller
        /// passes the termination phase here.
        /// </summary>
        private QIPhaseControl GetExpectedPingPhase(QIPhaseControl _360Ping, QIvalidationhelper QiPktData)
        {
            QIPhaseControl _128ping = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_128khz, _360Ping.index, 0);
            return _128ping;
        }
    }
}

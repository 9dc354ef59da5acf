using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Cloak_Phase
{
    /// <summary>
    /// Test case for cloak sequence 1. It measures Tterminate (ACK to cloak, then shutdown) and
    /// TCloak-FOD (ACK to cloak, then the next digital ping) using the PTX_cloak_P940 coil.
    /// </summary>
    public class MPP_PTX_CPX_CLOAK_ENTER_CLOAK_TC6 : TCExecutionAbstract
    {
        /// <summary>
        /// This method will executed before test execution start
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }
        /// <summary>
        /// This method will execute while handshaking and start of test execution
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// This method will execute after test validation is over
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool termiantionflag = false;
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(1M * 223));
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilTobeUsed = CoilType.PTX_cloak_P940;
                // Sequence 1 in the cloak phase, where TC_3 uses 3.
                ObjComm.startTestCase_MPP_25W(1, coilTobeUsed, MPP_TestCase_Phase_25W.Power_Transfer_at_CPx_cloak_phase, true, true, null, 0, 0, false, true);

                //If Coil-B is used, Put RX back on TX
                ObjComm.Pol_UserInteractions(TestAction.Place_u_on_T, CoilType.Tester, true, true, false);

                //User places the coil
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_on_T, coilTobeUsed, true, true, false);

                //Waitfor Complete messages
                ObjComm.waitforvalidMsgs(10 * 60, 10, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTobeUsed));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return termiantionflag; 
        }
        /// <summary>
        /// This method will execute after test execution is over
        /// </summary>
        public override bool ValidateTest()
        {
            bool termiantionflag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return termiantionflag;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // Two results are reported together, and the null checks below decide how much of each
            // can be measured.
            QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Tterminate", 1);
            QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify TCloak-FOD", 1);
            // define all phase control used for validation 
            QIPhaseControl powerTransfer = null, Cloakphase = null, detachPhase = null, Aftercloak_pingPhase = null;
            // define all qimsg used for validation 
            QIMsg cloak = null, cloak_Response = null, detach = null, ping_detect = null;
            // The checks are ordered so that every later branch can rely on the objects tested
            // earlier being non-null.
            try
            {
                //initialize the phase and qimsgs for all required phase 
                updatePhasesForValidation(QiPktData, out powerTransfer, out Cloakphase, out detachPhase, out Aftercloak_pingPhase, out cloak, out cloak_Response, out detach, out ping_detect);

                //check for validation
                //if power transfer not found 
                if (powerTransfer == null)
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itest1, itest2 }, TestResult.NotVerified, "Power transfer phase not found. Verify setup and rerun");
                //if cloak phase not found 
                else if (Cloakphase == null || cloak == null)
                    ObjComm.obj_MPPhelper.UpdateSameTestResultsDescWithOutMapping(new List<QITestResult>() { itest1, itest2 }, TestResult.NotVerified, "Cloak phase not found. Verify setup and rerun");
                //if ack response not found for cloak 
                else if (cloak_Response == null)
                {
                    // Missing response to the cloak packet fails both results, because neither
                    // interval has a starting point.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.FAIL, "No response found for cloak", cloak);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.FAIL, "No response found for cloak", cloak);
                }
                //if detach not found 
                else if (detachPhase == null)
                {
                    // No shutdown after the cloak means neither interval can be measured, so both
                    // results are Not_Verified. Each maps the last cloak-phase message.
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest1, TestResult.NotVerified, "Power not terminated after cloak sequence", Cloakphase.qIMsgs.LastOrDefault());
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.NotVerified, "Power not terminated after cloak sequence", Cloakphase.qIMsgs.LastOrDefault());
                }
                //if any error in 2nd cloak pahse 
                else if (Aftercloak_pingPhase == null)
                {
                    // Tterminate can still be measured without the later ping. Only TCloak-FOD is
                    // marked Not_Verified.
                    measureTTerminate(itest1, cloak_Response, detach);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest2, TestResult.NotVerified, "Cloak ping not found after detach", Cloakphase.qIMsgs.LastOrDefault());
                }
                else
                {
                    measureTTerminate(itest1, cloak_Response, detach);
                    measureTcloak_FOD(itest2, cloak_Response, detach, ping_detect);
                }


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                // Both results are always attached, even after an exception. A result that was
                // never set keeps its initial state.
                testobj.AddTest(new List<QITestResult>() { itest1, itest2 }, true);
            }

            return false;
        }

        /// <summary>
        /// Every out value starts as null. If a lookup throws, the values already found are kept
        /// and the rest stay null, so the caller reports Not_Verified or Failed instead of
        /// crashing.
        /// </summary>
        private void updatePhasesForValidation(QIvalidationhelper QiPktData, out QIPhaseControl powerTransfer, out QIPhaseControl Cloakphase,
            out QIPhaseControl detachPhase, out QIPhaseControl Aftercloak_pingPhase, out QIMsg cloak, out QIMsg cloak_Response, out QIMsg detach, out QIMsg ping_detect)
        {
            //default initialization
            powerTransfer = Cloakphase = detachPhase = Aftercloak_pingPhase = null;
            cloak = cloak_Response = detach = ping_detect = null;
            try
            {
                //get power transfer phase
                powerTransfer = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Power_Control_Hold_off, 0);

                //if power transfer phase exist ,then get the cloak phase after power transfer phase 
                if (powerTransfer != null)
                    Cloakphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Calibration_NoPowerTransfer, powerTransfer.index, 0, MsgType.Signal_Strength, 0);

                // if cloak phase found get cloak qimsg phase 
                if (Cloakphase != null)
                {
                    //get cloak qi message 
                    cloak = Cloakphase.qIMsgs.FindLast(x => x.msgType == MsgType.Signal_Strength && x.IsTesterMsg);
                    //get response to cloak 
                    if (cloak != null)
                        cloak_Response = ObjComm.obj_MPPhelper.GetQImessageResponse(Cloakphase.qIMsgs, cloak, MsgDecodedEnum.Response_QI1p2);
                    //get the phase after cloak phase to check for detach phase  
                    detachPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Fod_and_Termination_check, Cloakphase.index, 0, MsgType.QDef_Error, 0);
                    //if detach phase exist 
                    if (detachPhase != null)
                    {
                        // get cloak termination check (detach) qi msg 
                        detach = detachPhase.qIMsgs.Find(x => x.msgType == MsgType.QDef_Error);
                        // look for 2nd cloak phase 
                        QIPhaseControl _2ndcloakPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Calibration_NoPowerTransfer, detachPhase.index, 0, MsgType.Signal_Strength, 0);
                        //if second cloak phase is preset look between detach -> 2nd cloak for first ping
                        if (_2ndcloakPhase != null)
                        {
                            int index_deatch = detachPhase.index;
                            // The ping must lie strictly between the detach phase and the second
                            // cloak phase. Find picks the earliest such ping, the first one
                            // after the detach. Without a second cloak phase, no ping is
                            // searched for.
                            Aftercloak_pingPhase = QiPktData.QIPhaseControl.Find(x => (x.index > index_deatch && x.PhaseType == Phase_Type.Qi_Ping_Phase && x.qIMsgs.Any(y => y.msgType == MsgType.Digital_Ping) && x.index < _2ndcloakPhase.index));
                            if (Aftercloak_pingPhase != null)
                                ping_detect = Aftercloak_pingPhase.qIMsgs.Find(x => x.msgType == MsgType.Digital_Ping);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Times are in seconds. The limit is inclusive at 0.525 s. For example, an ACK ending at
        /// 1.000 and a ping starting at 1.400 give 0.400 s, reported as 400 ms, which passes.
        /// </summary>
        private void measureTcloak_FOD(QITestResult itest, QIMsg cloak_Response, QIMsg detach, QIMsg ping_detect)
        {
            try
            {
                // Measured from the end of the ACK to the start of the ping.
                double diff = ping_detect.dStartTime - cloak_Response.dStopTime;
                if (cloak_Response.msgType != MsgType.ACK)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "ACK response not received for TPR's CLOAK data packet", cloak_Response);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,
                        diff <= 0.525 ? TestResult.PASS : TestResult.FAIL,
                        "TCloak-FOD: " + (diff).FormatTime(AppFrameWork.Units.MilliSec) + " measured between ACK to CLOAK ping, Limit[ TCloak-FOD <= 525ms]",
                        cloak_Response, cloak_Response.dStopTime, ping_detect.dStartTime);


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
        /// <summary>
        /// Measured from the end of the ACK to the end of the detach message. The limit is strict,
        /// so exactly 0.028 s fails. For example, 1.0215 minus 1.000 gives 21.5 ms, which passes.
        /// </summary>
        private void measureTTerminate(QITestResult itest, QIMsg cloak_Response, QIMsg detach)
        {
            try
            {
                double diff = detach.dStopTime - cloak_Response.dStopTime;
                if (cloak_Response.msgType != MsgType.ACK)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest, TestResult.FAIL, "ACK response not received for TPR's CLOAK data packet", cloak_Response);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itest,
                        diff < 0.028 ? TestResult.PASS : TestResult.FAIL,
                        "Tterminate: " + (diff).FormatTime(AppFrameWork.Units.MilliSec) + " measured between ACK to shutdown, Limit[ Tterminate < 28ms]",
                        cloak_Response, detach.dStopTime, cloak_Response.dStopTime);
                // The measurement is recorded in milliseconds (diff times 1000) even when the
                // response is not an ACK, keyed by the ACK stop time.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.TX_Phase_PingAndPowerXfer,
                               cloak_Response.dStopTime.ToString(), diff * 1000, Measurement_Unit.Ms, Measurement_Unit_Prefix.Milli));


            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Network, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
        }
    }
}

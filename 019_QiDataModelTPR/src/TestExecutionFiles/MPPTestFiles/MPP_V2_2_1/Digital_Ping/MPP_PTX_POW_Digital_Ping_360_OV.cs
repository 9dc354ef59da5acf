/*
 * Checks peak rectified voltage during a 360 kHz digital ping on a QA coil, run as case 13 with a
 * sub-test id read from the database. After the coil is removed and replaced, the captured phases
 * are walked in order: a checking phase, then a ping detection phase holding a qHBPE2 packet, then
 * a shutdown phase holding an ENDP packet. The maximum Vrect between the ping and shutdown packets
 * must not exceed 22 V, and any missing step gives INCON.
 */
using System.Collections.Generic;
using System;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{
    public class MPP_PTX_POW_Digital_Ping_360_OV : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType qa = CoilType.QA;
                ObjComm.startTestCase_MPP_25W(13, qa, MPP_TestCase_Phase_25W.PING,true,true, SubTestID: AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.SubTestID));
                ObjComm.Pol_UserInteractions(TestAction.UserRemoveCoil);
                ObjComm.Pol_UserInteractions(TestAction.UserRePlaceCoil, qa);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PING_128, qa));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        public override bool ValidateTest()
        {
            bool retVal = false;
            // ExecuteTestcase stores a helper only for a selected case, so an unselected case
            // reaches the INCON branch.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCON);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return retVal;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            
            // A single result with id 4 is attached in the finally block even when TR1_Helper
            // throws.
            QITestResult itest1 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure Vrect_peak", 4);
            try
            {
                TR1_Helper(QiPktData, itest1, QiPktData.FWassersionMsgs);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Normal, System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            finally
            {
                testobj.AddTest(itest1);
            }
            return false;
        }
        private void TR1_Helper(QIvalidationhelper QiPktData, QITestResult itest1, List<AssersionMsg> filteredAssersions)
        {
            QIPhaseControl checkingPhase = null;
            QIPhaseControl pingDetectionPhase = null;
            QIMsg ping_detected = null;
            QIMsg shutDown = null;
            // Each later lookup passes the previous phase's index, and is made only once that
            // earlier phase was found, with messages present for the shutdown lookup.
            checkingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_CHECKING_PHASE_PE1_HSPCP, 0, 0, MsgType.UNDF, 0);
            if(checkingPhase != null)
                pingDetectionPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_PING_DETECTION_PE2_FOD, checkingPhase.index, 0, MsgType.qHBPE2, 0);

            // A ping detection phase with no messages leaves ping_detected null, which
            // Validate_vrectPeak reports as insufficient data.
            if (pingDetectionPhase != null && pingDetectionPhase.qIMsgs?.Count > 0)
            {
                ping_detected = pingDetectionPhase.qIMsgs.Find(x=>x.msgType == MsgType.qHBPE2);
                var shutDownPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_PING_SHUTDOWN_PE4_FOD, pingDetectionPhase.index, 0, MsgType.ENDP, 0);
                if(shutDownPhase != null)
                    shutDown = shutDownPhase.qIMsgs.Find(x =>x.msgType == MsgType.ENDP) ;
            }

            // The earliest missing step sets the message, so a missing checking phase masks any
            // later gap.
            if (checkingPhase == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCON, "TPR failed to finish 128kHz sequnce");
            else if (pingDetectionPhase == null)
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest1, TestResult.INCON, "TPR failed to detect 360kHz Ping with data packet");
            else {
                
                Validate_vrectPeak(itest1, ping_detected, shutDown);
            }
        }
        /// <summary>
        /// Measures from the ping packet start to the shutdown packet start and grades the maximum,
        /// not the average.
        /// </summary>
        private void Validate_vrectPeak(QITestResult itestA, QIMsg pingPacket, QIMsg shutDown)
        {
            if(pingPacket != null && shutDown != null)
            {
                string limit = ", Limit[Vrect_peak ≤ 22 V]";
                string MeasurementDescription = ObjComm.obj_MPPhelper.updateMeasurementDescriptionStartAndEndTime(pingPacket.dStartTime, shutDown.dStartTime);
                // Worked example: a ping at 2.000 s and ENDP at 2.050 s give a 50 ms window
                // starting at 2.000 s.
                double avgVrectpk 
                    =FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, pingPacket.dStartTime, shutDown.dStartTime - pingPacket.dStartTime, out _, out double maxVrectpk, out _, out _);

               string Measured_Pk= StaticHelpers.FormatVolt(maxVrectpk);
                // The bound is inclusive: 22.0 V passes, 22.01 V fails.
                if (maxVrectpk <= 22)
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.PASS, "Vrect_peak: "+ Measured_Pk + limit+ MeasurementDescription, pingPacket, pingPacket.dStartTime, shutDown.dStartTime);
                else
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithMapping(itestA, TestResult.FAIL, "Vrect_peak: " + Measured_Pk + limit + MeasurementDescription, pingPacket, pingPacket.dStartTime, shutDown.dStartTime);
                // Recorded in millivolts, so 21.5 V is stored as 21500.
                testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.Vrect_Peak, pingPacket.dStartTime.ToString(), maxVrectpk * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.MILLI));
            }
            else
            {
                ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itestA, TestResult.INCON, "Vrect_peak measurement could not be completed due to insufficient data.");
            }
        }

    }
}

/*
 * Runs one calibration compliance capture against a PTx on the 25 W MPP coil and grades four
 * calibration checks from it. ExecuteTestcase starts the recorder service, starts the 25 W
 * power-transfer run, shows the power-on and coil-placement prompts, waits for messages and stores
 * one QIvalidationhelper in qIvalidationhelpers. The service is stopped whether or not the case is
 * selected. ValidateTest grades only the first stored helper through ValidateSubTest.
 * ValidateSubTest finds the negotiation phase, then the power-transfer phase after it, and passes
 * the capture and that phase to a CalibrationHelper that fills the four sub-results.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.PowerTransferHelper;
using System.Reflection;
using TelroTraTPR;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Transfer_Phase
{
    public class MPP_PTX_CPX_POW_Calibration_TC3 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {           
        return true;
        }
        /// <summary>
        /// Capture happens only when the case is selected. An unselected case still starts and
        /// stops the service but leaves qIvalidationhelpers empty, and ValidateTest then reports a
        /// Warning.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool errorsFound = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, (int)AppFrameWork.GUIBoardEnumTPR.Qi_Recorder_Analog);
            
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.MPP_25W_TPR;

ObjComm.startTestCase_MPP_25W(5, coilType, MPP_TestCase_Phase_25W.Power_Transfer, true, true, null, 0, 0, false, true);

// The two popups come after startTestCase_MPP_25W, so the operator powers on the PTx and places
// the coil only once the tester is set up for the power-transfer run.
ObjComm._25wCTSPowerOnPTX_Popup();
ObjComm._25wCTSPlaceCoilPTX_Popup(coilType);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Getupdatedmsgs is read after waitforvalidMsgs returns, so the helper holds the
                // messages captured up to that point.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));

            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return errorsFound;
        }
        public override bool ValidateTest()
        {
            bool errorsFound = false;
            // Only the first captured helper is graded. After the sub-tests are added, the result
            // is written back through UpdateTestResult with its own current value.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return errorsFound;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // Each check gets its own result object, created before the try so that the finally
            // block can attach all four even when a phase lookup fails or a check throws.
            QITestResult itest2, itest3, itest4, itest5;
            itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_CAPTURE_RSP", 1);
            itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_OP_RSP", 1);
            itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[ParameterA, ParameterB]", 1);
            itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_ENTER_RSP[Response]", 1);
            try
            {
                // The negotiation phase is found first because its index is the starting point for
                // the power-transfer search below. Without it, the later phase cannot be located.
                QIPhaseControl phasectrl2 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.RSP);

                if (phasectrl2 == null)
                {
                    string errormsg = "Negotiation phase not found, verify setup and rerun";
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest5, TestResult.Warning, errormsg);
                    return false;
                }

                // Searches from the negotiation phase index for the power-transfer phase that
                // holds a CAL_ENTER_RSP_V2 message, so a calibration exchange before negotiation
                // is not picked up.
                QIPhaseControl phasectrl = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, phasectrl2.index, 0, MsgType.CAL_ENTER_RSP_V2);
                if (phasectrl == null)
                {
                    string errormsg = "Power transfer phase not found, verify setup and rerun";
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest2, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest3, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest4, TestResult.Warning, errormsg);
                    ObjComm.obj_MPPhelper.UpdateTestResultDescWithOutMapping(itest5, TestResult.Warning, errormsg);
                    return false;
                }
                CalibrationHelper calHelper = new CalibrationHelper();
                calHelper.ObjComm = ObjComm;
                calHelper.QiPktData = QiPktData;
                // The four checks run in this order on the same phase. If one throws, the catch
                // logs only the method name, the remaining checks are skipped, and their results
                // stay as created.
                calHelper.verify_CAL_CAp_RSP_Status(itest2, phasectrl, true);


                calHelper.Validate__Delta_Ploss_CAL_Commit(phasectrl, itest3);
                calHelper.valdaite__CAl_Enter_RSP_ParamValue(itest4, phasectrl, true);
                calHelper.validate_CAL_Enter_RSP(QiPktData, itest5, phasectrl, true);
            }
            catch (Exception)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name);
            }
            finally
            {
                // Runs on every path, including the early Warning returns, so the parent result
                // always lists the four sub-results.
                testobj.AddTest(new List<QITestResult>() { itest2, itest3, itest4, itest5 });
            }
            return false;
        }
    }
}

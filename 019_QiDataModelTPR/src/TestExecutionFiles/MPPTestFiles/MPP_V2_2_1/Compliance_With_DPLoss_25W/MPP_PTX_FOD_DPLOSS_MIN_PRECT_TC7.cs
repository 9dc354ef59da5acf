/*
 * Runs an MPP 25W DPLOSS compliance case and checks that the PTx answers the calibration capture
 * request with status 2. ExecuteTestcase starts the sequence with the MPP_TX coil and
 * executeTillXPackets set, removes and replaces the coil, waits for traffic and stores one
 * validation helper. ValidateTest passes that helper to ValidateSubTest, which creates a single
 * sub-result, lets TR1_VerifyCalCaptureResponse fill it, and merges it into the main result in a
 * finally block. The check finds the first power transfer phase, the XCE_CAL request inside it and
 * the response to that request.
 */
using QiDataResultsModel;
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_DPLoss_25W
{
    using System.Security.Principal;
    using System.Windows.Forms;

    /// <summary>
    /// Execute all files for MPP_PTX_FOD_DPLOSS_MIN_PRECT_TC7 and control error (comm interface) file name: MPP_PTX_FOD_DPLOSS_MIN_PRECT_TC7.cs
    /// </summary>
    public class MPP_PTX_FOD_DPLOSS_MIN_PRECT_TC7 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            return;
        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool _isAbort = false;
            ObjComm.Start_Service(testCase.TestId);
            // Unselected cases capture nothing, and ValidateTest reports that as Tool_Error.
            if (testCase.TestResultObject.m_IsSelected)
            {

                #region "Prepare"
                var coilID = CoilType.MPP_TX;
                // Unlike the TC4 case, this call also sets executeTillXPackets; the first argument
                // matches the TC7 suffix of the class.
                ObjComm.startTestCase_MPP_25W(7, coilID, MPP_TestCase_Phase_25W.BEFORE_PTR_PP_DPLOSS, true, true, executeTillXPackets:true);
                ObjComm.Pol_UserInteractions(TestAction.REMOVECOIL, CoilType.DisaableCOIL);
                ObjComm.Pol_UserInteractions(TestAction.PLACECOIL, coilID);

                #endregion
                #region "Execute" 
                ObjComm.waitforvalidMsgs(10, 600,ObjComm.iFWmsupdateCount);
               #endregion
                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilID));

            }
            // Runs for selected and unselected cases alike and closes the service started above.
            ObjComm.Stop_Service(testCase.TestId);

            return _isAbort;
        }

        public override bool ValidateTest()
        {

            bool _isAbort = false;

            #region "Validate"
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the current TestResult after the sub-result has been merged in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Tool_Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            #endregion

            return _isAbort;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            #region"Test1 = TC_7 : Verify CAL_CAPTURE_RSP packet" 
            QITestResult TestOBJ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify CAL_CAPTURE_RSP packet", 1);
            #endregion
            try
            {
                TR1_VerifyCalCaptureResponse(QiPktData, TestOBJ);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLog, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);

            }
            finally
            {
                // The finally block merges TestOBJ into testobj even when the check throws, so a
                // partly filled sub-result is still reported.
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, new List<QITestResult>() { TestOBJ });
            }

            return false;
        }

        bool TR1_VerifyCalCaptureResponse(QIvalidationhelper QiPktData, QITestResult itest)
        {
            bool retVal = false;
            // This holds the first Power_transfer_Phase, and both the XCE_CAL request and its
            // response are searched only inside it.
            QIPhaseControl calibraitonPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
            QIMsg msgXCECal = null;
            QIMsg msgXCECalResponce = null;
            if (calibraitonPhase != null)
                msgXCECal = ObjComm.obj_MPPhelper.GetExpectedQIMessage(calibraitonPhase.qIMsgs,MsgType.XCE_CAL, MsgDecodedEnum.XCE_PERIOD);
            // msgXCECal is non-null only when the phase was found, so calibraitonPhase is never
            // null when this lookup runs.
            if (msgXCECal != null)
                msgXCECalResponce = ObjComm.obj_MPPhelper.GetQImessageResponse(calibraitonPhase.qIMsgs, msgXCECal, MsgDecodedEnum.CAP);

            // A missing phase also leaves msgXCECal null, so the phase test has to come first for
            // the right cause to be reported.
            if (calibraitonPhase == null)
            {
                itest.UpdateTestResult(TestResult.Tool_Error);
                itest.UpdateTestDesc("TPR unable to enter power transfer phase, verify setup and retry");
                
            }
            else if (msgXCECal == null)
            {
                itest.UpdateTestResult(TestResult.Tool_Error);
                itest.UpdateTestDesc("TPR unable to send CAL_CAPTURE ASK Message");
            }
            else if(msgXCECalResponce == null)
            {
                // A missing request is reported as Tool_Error, while a missing response is
                // reported as a PTx failure.
                itest.UpdateTestResult(TestResult.FAIL);
                itest.UpdateTestDesc("CAL_CAPTURE_RSP message was not received");
            }
            else
            {
                // The response lookup can return a message of another type; only XCE_CALRSP has
                // its Calibration_Status read, and any other type fails.
                if (msgXCECalResponce.msgType == MsgType.XCE_CALRSP)
                {
                    double iStatus = msgXCECalResponce.iMsgElements.GetMsgElement(MsgDecodedEnum.Calibration_Status).DecodedVal;
                    // This is an exact match: a status of 2 passes and any other value, such as 1
                    // or 3, fails; the observed status goes into the description.
                    if (iStatus == 2)
                        itest.UpdateTestResult(TestResult.PASS);
                    else
                        itest.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, msgXCECalResponce, string.Format("TPR received CAL_CAPTURE_RSP message with status {0}, expected: 2", iStatus));
                }
                else
                {
                    itest.UpdateTestResult(TestResult.FAIL);
                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, msgXCECalResponce, string.Format("Expected response was not received for CAL_CAPTURE"));

                }
            }
            // retVal is never changed, so the outcome is carried only by itest.
            return retVal;
        }
    }
}

/*
 * Runs one 25W MPP capture and grades two sub-results through the shared
 * MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper. ExecuteTestcase drives negotiation on a Flat_Z1 coil,
 * removes MP_A1, places Flat_Z1 and stores the capture, passing 1 as the seventh sequence
 * argument. ValidateTest hands the first capture to ValidateSubTest. There, Vrect is checked from
 * the first ControlError phase, and the power removal check runs with its flag set to true.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using System.Reflection;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.ProtocolHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Qi Spec V2.2.1 Version
    /// Test to retain the active power mode after Null packet response
    /// </summary>
    public class MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_TC3 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The capture runs only when the test case is selected. The service is started and stopped
        /// either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnReturnValue = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = CoilType.Flat_Z1;
                // Passes 7 as the first value and 1 as the seventh argument. Everything goes to
                // ObjComm as it is.
                ObjComm.startTestCase_MPP_25W(7, coilType, MPP_TestCase_Phase_25W.Negotiation, true, true, null, 1, 0);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOrlift_ploss, coilType);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.LOAD_STEPS, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnReturnValue;
        }

        public override bool ValidateTest()
        {
            bool blnReturnValue = false;
            // Only the first stored capture is graded. With none stored, the test is Invalid and
            // no sub-test runs.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages. Verify setup and rerun.");
            }
            return blnReturnValue;
        }

        /// <summary>
        /// Fills two numbered sub-results from the capture and merges them into testobj in the
        /// finally block, whatever happened before.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnReturnValue = false;

            QITestResult iTest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify rectified voltage (Vrect)", 1);
            QITestResult iTest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx to remove power signal to retain power mode", 2);

            try
            {
                // Neg128 is the first ControlError phase in the capture and is the starting point
                // for the Vrect check.
                QIPhaseControl Neg128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError);
                MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper.TR1_Validate_Vrect(ObjComm, QiPktData, iTest1, Neg128);
                // The last argument is true here. Any exception that reaches this block is logged,
                // and the finally block still merges both results.
                MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper.TR2_Validate_RemovePowSig(ObjComm, QiPktData, iTest2, true);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                // Both sub-results are added even if validation stopped early, so each one is
                // merged in the state it reached.
                List<QITestResult> resLists = new List<QITestResult>();
                resLists.Add(iTest1);
                resLists.Add(iTest2);
                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, resLists);

            }

            return blnReturnValue;
        }
    }
}

/*
 * Runs one 25W MPP capture and grades two sub-results from it through the shared
 * MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper. ExecuteTestcase drives negotiation on a Flat_Z1 coil,
 * removes MP_A1, places Flat_Z1 and stores the captured messages. ValidateTest then passes the
 * first capture to ValidateSubTest. The first sub-result checks Vrect starting from the first
 * ControlError phase. The second checks power removal, with the helper's flag set to false.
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
    public class MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_TC2 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The capture runs only for a selected test case, while Start_Service and Stop_Service run
        /// either way.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnReturnValue = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = CoilType.Flat_Z1;
                // Starts the 25W MPP sequence through Negotiation, with 7 as the first value and 0
                // as the seventh. All arguments are passed to ObjComm as they are.
                ObjComm.startTestCase_MPP_25W(7, coilType, MPP_TestCase_Phase_25W.Negotiation, true, true, null, 0, 0);
                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.MP_A1);
                ObjComm.Pol_UserInteractions(TestAction.PlaceOrlift_ploss, coilType);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Stores the snapshot for ValidateTest, which grades only the first stored helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.LOAD_STEPS, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return blnReturnValue;
        }

        /// <summary>
        /// Without a stored capture, the test is marked Invalid with a rerun hint and no sub-test
        /// runs.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnReturnValue = false;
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
        /// Both sub-results are merged into testobj in the finally block, even when an exception
        /// stops validation part way.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool blnReturnValue = false;

            QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify rectified voltage (Vrect)", 1);
            QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify PTx to remove power signal to retain power mode", 2);

            try
            {
                // Neg128 is the first ControlError phase. The helper is called through its type
                // name, so ObjComm is passed in explicitly.
                QIPhaseControl Neg128 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.ControlError);
                MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper.TR1_Validate_Vrect(ObjComm, QiPktData, itest1, Neg128);
                // An exception that reaches this block skips any remaining call, is logged below,
                // and leaves the sub-results as they stood.
                MPP_PTX_CPX_MISC_RETAIN_POWER_MODE_Helper.TR2_Validate_RemovePowSig(ObjComm, QiPktData, itest2, false);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
            }
            finally
            {
                List<QITestResult> resLists = new List<QITestResult>();
                resLists.Add(itest1);
                resLists.Add(itest2);

                ObjComm.obj_MPPhelper.UpdateMainTestRes(testobj, resLists);
            }
            return blnReturnValue;
        }
    }
}

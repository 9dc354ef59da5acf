/*
 * Checks guaranteed power in the power mode that the database links to this test case.
 * PreExecutionCheck fills powerMode from the enum's DocumentCrossRefIDForV3 attribute.
 * ExecuteTestcase opens the service, starts the MPP 25W sequence with the enum's subtest ID, runs
 * the removal and placement prompts, waits for messages and keeps them in qIvalidationhelpers
 * before closing the service. ValidateTest gives the first kept capture, together with powerMode,
 * to MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper, whose result lands on the test case's result
 * object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_HPM : TCExecutionAbstract
    {
        /// <summary>
      ///  Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - HPM_15W
        /// </summary>
        private string powerMode = string.Empty;

        /// <summary>
        /// powerMode is set nowhere else, so this must run before validation or the helper receives
        /// an empty mode.
        /// </summary>
        public override void PreExecutionCheck()
        {
            powerMode =  AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.DocumentCrossRefIDForV3);;
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool bExecutionStatus = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.HBW_VALDATION_PTU_STDONLY;
                // GetSubTestIDFromENUM ties the started sequence to this test case's subtest; the
                // coil type and every other argument stay fixed.
                ObjComm.startTestCase_MPP_25W(1, coilType, MPP_TestCase_Phase_25W.DEFAULT, true, true, null, AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum),0, false, true);
                ObjComm.Pol_UserInteractions((AppFrameWork.TestAction)((int)TestAction.RemoveFake), CoilType.HELPER_UNPOWERED, true, true);
                ObjComm.Pol_UserInteractions((AppFrameWork.TestAction)((int)TestAction.PlaceCoil), coilType, true, true);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bExecutionStatus;
        }

        public override bool ValidateTest()
        {
            bool OverallValidationResult = false;
            // Only the first capture is checked; an empty list, for instance when the case was not
            // selected, yields IDLE_VAL and a rerun hint instead.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.IDLE_VAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return OverallValidationResult;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // The helper reports through the result object; the value returned here is not derived
            // from it.
            bool IsComplianceTestPassed = false;
            try
            {
                MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper qitr = new MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper()
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = this.testCase,
                    _testobj = testobj,
                    powerMode=this.powerMode
                };

                qitr.validatesubtest();
            }
            catch (Exception ex)
            {
                // Any exception from validation is written to the debug log with the enum name and
                // is not rethrown.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }
            return IsComplianceTestPassed;
        }
    }
}

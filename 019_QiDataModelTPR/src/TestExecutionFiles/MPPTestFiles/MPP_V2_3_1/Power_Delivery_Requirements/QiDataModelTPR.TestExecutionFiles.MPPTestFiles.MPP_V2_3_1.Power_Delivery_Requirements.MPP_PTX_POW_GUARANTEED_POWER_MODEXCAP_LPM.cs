/*
 * Verifies guaranteed power for the power mode stored against this test case in the database.
 * PreExecutionCheck loads that mode into powerMode through the enum's DocumentCrossRefIDForV3
 * attribute. ExecuteTestcase starts the 25W sequence with the subtest ID drawn from the enum,
 * prompts for helper removal and coil placement, and stores the awaited messages in
 * qIvalidationhelpers. ValidateTest passes the first stored capture and powerMode to
 * MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper, which writes the outcome into the result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_LPM : TCExecutionAbstract
    {
        /// <summary>
      ///  Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - LPM_5W
        /// </summary>
        private string powerMode = string.Empty;

        /// <summary>
        /// The mode must be loaded here before ValidateSubTest runs, because this is the field's
        /// only assignment.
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
                // The subtest ID comes from the enum, and it is the only argument that varies with
                // the test case.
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
            // The first entry alone is validated; with nothing stored, as when the case is
            // unselected, the result is IDLE_VAL with a rerun message.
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
            // The outcome reaches the caller through the updated result object rather than through
            // this return value.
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
                // Exceptions are logged at Verb level, tagged with the test enum, and swallowed.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }
            return IsComplianceTestPassed;
        }
    }
}

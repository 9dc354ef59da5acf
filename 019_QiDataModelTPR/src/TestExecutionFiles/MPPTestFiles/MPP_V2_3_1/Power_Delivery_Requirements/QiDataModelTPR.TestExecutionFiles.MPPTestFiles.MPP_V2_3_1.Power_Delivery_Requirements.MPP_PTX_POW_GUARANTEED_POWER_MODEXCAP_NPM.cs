/*
 * Tests guaranteed power in the power mode named for this test case in the database.
 * PreExecutionCheck reads the mode text into powerMode from the DocumentCrossRefIDForV3 attribute.
 * ExecuteTestcase opens the service, starts the sequence with the enum's subtest ID, runs the
 * removal and placement prompts, and saves the awaited messages with the coil type in
 * qIvalidationhelpers. ValidateTest feeds the first saved capture and powerMode to
 * MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper, which sets the verdict on the result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_NPM: TCExecutionAbstract
    {
        /// <summary>
      ///  Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - NPM_5W
        /// </summary>
        private string powerMode = string.Empty;

        /// <summary>
        /// Nothing else assigns powerMode, so this step has to precede validation for the helper to
        /// get a mode.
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
                // The enum supplies the subtest ID, which selects the sequence for this case; the
                // other arguments are fixed.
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
            // Only the first saved capture is judged; if none exists, for example on an unselected
            // case, the result is IDLE_VAL and the description asks for a rerun.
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
            // The verdict lives on the result object the helper writes, not in this method's
            // return value.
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
                // A failure inside the helper is logged with the enum name at Verb level and does
                // not propagate.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }
            return IsComplianceTestPassed;
        }
        
    }
}

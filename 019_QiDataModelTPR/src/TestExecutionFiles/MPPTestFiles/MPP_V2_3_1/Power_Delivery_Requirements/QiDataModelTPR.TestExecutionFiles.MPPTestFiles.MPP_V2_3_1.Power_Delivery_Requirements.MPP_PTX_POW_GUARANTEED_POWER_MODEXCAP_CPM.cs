/*
 * Runs a guaranteed-power test for the power mode tied to this test case and validates the
 * captured messages. PreExecutionCheck reads the mode text from the enum's DocumentCrossRefIDForV3
 * database attribute into powerMode. ExecuteTestcase starts the sequence with the subtest ID taken
 * from the same enum, prompts for helper removal and coil placement, and stores the awaited
 * messages in qIvalidationhelpers. ValidateTest passes the first stored entry and powerMode to
 * MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_Helper, which records the verdict on the result object.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.Power_Delivery_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Power_Delivery_Requirements
{
    public class MPP_PTX_POW_GUARANTEED_POWER_MODEXCAP_CPM : TCExecutionAbstract
    {
        /// <summary>
        ///  Power Delivery requirements - PTx guaranteed power (.Req.POW.1.II-624) - DPM_5W
        /// </summary>
        private string powerMode = string.Empty;

        /// <summary>
        /// This is the only place powerMode is assigned, so it stays empty unless this runs before
        /// ValidateSubTest builds the helper.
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
                // The subtest ID derived from the enum is the argument that sets this run apart;
                // the other arguments match the other power-mode cases.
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
            // Only the first stored capture is judged; if none was stored, as for an unselected
            // case, the result becomes IDLE_VAL with a rerun hint.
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
            // The verdict is carried by the result object the helper updates, not by this return
            // value.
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
                // Exceptions from the helper are logged at Verb level with the test enum and are
                // not passed on to the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Verb, $"{testCase.TestCaseEnum} --> ValidateTest()" + ex);
            }
            return IsComplianceTestPassed;
        }
    }
}

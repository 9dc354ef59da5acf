/*
 * Runs a ping-phase MPP check with the L4 coil in two stages. ExecuteTestcase starts a 25W-mode
 * capture beginning with an identification request, places and sets the coils, waits for messages
 * and stores them in qIvalidationhelpers. ValidateTest then hands the stored capture to
 * MPP_PTX_CPX_PNG_ILL_Helper, which records the sub-results.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_ILL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the TCData string read for this test case enum; it stays empty until
        /// PreExecutionCheck runs.
        /// </summary>
        String powerMode = String.Empty;
        public override void PreExecutionCheck()
        {
            powerMode = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.TCData);
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool _ret = false;
            ObjComm.Start_Service(testCase.TestId); // Starting Winradio Service 
            // An unselected test stores no capture, and ValidateTest then reports CouldNotCapture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType L_CoilType = CoilType.L4;
                // The capture starts in the 25W ping phase with IdentificationRequest as the
                // message type.
                ObjComm.startTestCase_MPP_25W((int)MsgType.IdentificationRequest, L_CoilType, MPP_TestCase_Phase_25W.Ping, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.L1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Set, L_CoilType, true, true);
                // Get Ping Phase CFT QI data Pc_Ping
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // Only index 0 of this list is read during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Sixth, L_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);// Ending Winradio Service
            return _ret;
        }
        public override bool ValidateTest()
        {
            bool _ret = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result the helper left on TestResultObject is written back as the overall
                // result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.CouldNotCapture);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            /*	
             * Verification:  Auto
             */
            return _ret;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _ret = false;
            try
            {
                // The helper reads qIvalidationhelpers[0] and testCase.TestResultObject directly
                // rather than the parameters; ValidateTest passes those same objects, so the
                // results match.
                MPP_PTX_CPX_PNG_ILL_Helper hp = new MPP_PTX_CPX_PNG_ILL_Helper() { ObjComm = ObjComm, QiPktData = qIvalidationhelpers[0], _testCase = testCase, _testobj = testCase.TestResultObject };
                hp.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // Errors are logged rather than rethrown, leaving whatever results the helper had
                // already set.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return _ret;
        }
    }
}

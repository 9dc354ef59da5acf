/*
 * Runs an MPP ping-phase check with the L4 coil. ExecuteTestcase opens the service, starts a 25W
 * ping capture that begins with an identification request, places L1 and then sets L4, waits for
 * messages, and stores one capture. ValidateTest passes that capture to
 * MPP_PTX_CPX_PNG_ILL_Helper, which writes the sub-results onto the test case's result object.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Ping_and_Configuration_Phase
{
    public class MPP_PTX_CPX_PNG_ILL_002 : TCExecutionAbstract
    {
        /// <summary>
        /// Filled from the database entry for this test case enum by PreExecutionCheck; it is empty
        /// before that.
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
            // If the test is skipped, qIvalidationhelpers remains empty and validation reports
            // CouldNotCapture.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType L_CoilType = CoilType.L4;
                ObjComm.startTestCase_MPP_25W((int)MsgType.IdentificationRequest, L_CoilType, MPP_TestCase_Phase_25W.Ping, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.L1, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Set, L_CoilType, true, true);
                // Get Ping Phase CFT QI data Pc_Ping
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The capture is tagged as subtest Sixth with the L4 coil; validation uses only
                // the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Sixth, L_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);// Ending Winradio Service
            return _ret;
        }
        public override bool ValidateTest()
        {
            bool _ret = false;
            // The helper runs only when a capture exists; its outcome is then re-applied as the
            // overall result.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
                // Configured from fields rather than the method's parameters; the ValidateTest
                // call supplies these same objects.
                MPP_PTX_CPX_PNG_ILL_Helper hp = new MPP_PTX_CPX_PNG_ILL_Helper() { ObjComm = ObjComm, QiPktData = qIvalidationhelpers[0], _testCase = testCase, _testobj = testCase.TestResultObject };
                hp.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // A helper exception is logged and swallowed, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return _ret;
        }
    }
}

/*
 * Runs one compliance test against the unit under test and checks the result. ExecuteTestcase
 * opens the communication service, starts the setup phase, establishes the loads, waits for status
 * messages and stores them as a validation helper before stopping the service. ValidateTest must
 * run afterwards: it hands the first stored helper to the Cloak Ping 360 OV helper, which writes
 * the verdict into the test result object.
 */
using AppFrameWork;
using AppFrameWork.DataBaseInfo;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360_OV_CPM : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool result = false;

            // The service is opened before the selection check, so it is started and stopped even
            // when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.IUT; //hardcoded

                ObjComm.startTestCase_MPP_25W(14, coilType, MPP_TestCase_Phase_25W.Testsetup_Phase, true, true, SubTestID: DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.SubTestID));
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_PowTransfer, CoilType.RST, true, true, false);  //hardcoded RST as discussed
                ObjComm.Pol_UserInteractions(TestAction.Establish_Load_Initial, coilType, true, true, false);
                // Messages are read only after this wait, so the stored helper holds what arrived
                // once both load steps were done.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CPM_POWER_CONSUMPTION_MEASUREMENT, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }

        //--------------------Validate-------------------
        public override bool ValidateTest()
        {

            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The helper writes its verdict into this same result object, so this call
                // re-applies that stored result.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return result;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            try
            {
                QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360_OV_Helper testhelper = new CommonTCHelperMethods.MPP_PTX_POW_Cloak_Ping_360_OV_Helper
                {
                    ObjComm = this.ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                testhelper.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test case name and swallowed, leaving whatever
                // result the helper set before failing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }
            return result;
        }
    }
}

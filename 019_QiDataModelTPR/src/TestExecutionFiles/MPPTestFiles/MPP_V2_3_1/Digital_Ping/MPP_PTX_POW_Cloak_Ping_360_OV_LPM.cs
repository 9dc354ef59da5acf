/*
 * Runs a cloak-ping MPP test case and passes its validation to
 * MPP_PTX_POW_Cloak_Ping_360_OV_Helper. ExecuteTestcase starts the service and a 25W phase-1 run
 * with the cell phone coil and a sub-test ID read from the database. It requests the Place and
 * Launch interactions and stores the captured messages in qIvalidationhelpers. ValidateTest then
 * uses the first stored helper, or marks the case for admin review when nothing was captured.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Cloak_Ping_360_OV_LPM : TCExecutionAbstract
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
            bool status = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coiltype = CoilType.Coil_5_Cell_Phone_Coil;
                // The sub-test ID is looked up from the database entry for this test case enum
                // instead of being fixed here.
                ObjComm.startTestCase_MPP_25W(14, coiltype, MPP_TestCase_Phase_25W.Phase1_25W, true, true, SubTestID: AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.SubtestID));
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_19_MPP_65mm_Reference_PTx_Compliance_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Launch, coiltype);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                // Only one helper is added per run, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommonforallMapping, coiltype));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;

        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ADMIN_REVIEW);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return status;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool status = false;

            try
            {
                // The helper gets the communication object, the captured packets, the test case
                // and the result object. ValidateTest afterwards re-applies the result held on
                // testobj.
                MPP_PTX_POW_Cloak_Ping_360_OV_Helper MPP_PTX_POW_Cloak_Ping_360_OV_LPM = new MPP_PTX_POW_Cloak_Ping_360_OV_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };
                MPP_PTX_POW_Cloak_Ping_360_OV_LPM.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so ValidateTest still re-applies whatever
                // result the result object holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }
    }
}

/*
 * Runs the 360 OV digital-ping MPP test case in NPM and passes validation to
 * MPP_PTX_POW_Digital_Ping_360_OV_Helper, the same helper the LPM class uses. ExecuteTestcase
 * captures packets from a 25W phase-1 run with the cell phone coil and a sub-test ID read from the
 * database, and stores them as one validation helper. ValidateTest must run afterwards. It
 * validates that first helper, or sets admin review when nothing was stored.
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
    public class MPP_PTX_POW_Digital_Ping_360_OV_NPM : TCExecutionAbstract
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
                // The arguments match the LPM case. Only the database sub-test ID lookup varies
                // with the test case enum.
                ObjComm.startTestCase_MPP_25W(13, coiltype, MPP_TestCase_Phase_25W.Phase1_25W, true, true, SubTestID: AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.SubtestID));
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_19_MPP_65mm_Reference_PTx_Compliance_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Launch, coiltype);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommonforallMapping, coiltype));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;

        }

        public override bool ValidateTest()
        {
            bool status = false;
            // An empty list, such as when the case was not selected, leads to admin review below.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else {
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
                // The test case and result object passed here decide which case the helper's
                // checks and result belong to.
                MPP_PTX_POW_Digital_Ping_360_OV_Helper MPP_PTX_POW_Digital_Ping_360_OV_NPM = new MPP_PTX_POW_Digital_Ping_360_OV_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };
                MPP_PTX_POW_Digital_Ping_360_OV_NPM.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID and swallowed, and status stays false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            return status;
        }
    }
}

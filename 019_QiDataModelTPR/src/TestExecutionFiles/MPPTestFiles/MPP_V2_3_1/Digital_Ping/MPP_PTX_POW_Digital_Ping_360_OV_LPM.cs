/*
 * Runs the 360 OV digital-ping MPP test case in LPM and passes validation to
 * MPP_PTX_POW_Digital_Ping_360_OV_Helper. ExecuteTestcase captures packets from a 25W phase-1 run
 * with the cell phone coil and a database sub-test ID, and stores them as one validation helper.
 * ValidateTest must follow and reads only that first helper. The NPM class repeats these steps
 * with the same arguments and helper.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Linq;
using static AppFrameWork.EnumHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Digital_Ping
{
    public class MPP_PTX_POW_Digital_Ping_360_OV_LPM : TCExecutionAbstract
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
                // The first argument 13 and phase 1 match the NPM case. The sub-test ID depends on
                // this test case enum through the database lookup.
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
            // An empty list means nothing was stored, for example when the case was not selected,
            // and leads to admin review.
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
                // The helper gets this test case and its result object, so the checks and result
                // it sets apply to this case.
                MPP_PTX_POW_Digital_Ping_360_OV_Helper MPP_PTX_POW_Digital_Ping_360_OV_LPM= new MPP_PTX_POW_Digital_Ping_360_OV_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };
                MPP_PTX_POW_Digital_Ping_360_OV_LPM.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Logs with the test ID and does not rethrow, so ValidateTest still re-applies the
                // current result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestId + " --> ValidateSubTest()" + ex);
            }
            return status;
        }

    }
}

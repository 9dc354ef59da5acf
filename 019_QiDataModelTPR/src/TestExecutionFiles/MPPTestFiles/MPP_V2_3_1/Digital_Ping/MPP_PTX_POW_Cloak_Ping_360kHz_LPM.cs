/*
 * Runs the 360 kHz cloak-ping MPP test case and passes validation to
 * MPP_PTX_POW_Cloak_Ping_360kHz_Helper. The capture flow matches the other ping cases with three
 * differences: the service starts with a sub-sample argument of 10, the run starts with profile
 * value 5, and the sub-test ID comes from EnumHelper rather than the database. PreExecutionCheck
 * reads the power mode from the database into a field before execution.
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
    public class MPP_PTX_POW_Cloak_Ping_360kHz_LPM : TCExecutionAbstract
    {
        /// <summary>
        /// Stays empty until PreExecutionCheck fills it from the test case's PowerMode attribute.
        /// </summary>
        string powerMode = String.Empty;

        public override void PreExecutionCheck()
        {
            powerMode = AppFrameWork.DataBaseInfo.DBHelper.GetDBInfoFromEnum(testCase.TestCaseEnum, TestCaseAttributes.PowerMode);
        }

        public override bool PreValidationCheck()
        {
            return true;
        }


        public override bool ExecuteTestcase()
        {
            bool status = false;
            ObjComm.Start_Service(testCase.TestId, isubsample: 10);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int SubTestID = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                CoilType coiltype = CoilType.Coil_5_Cell_Phone_Coil;
                Byte BPP_Profile = 5;
                // Profile value 5 and phase 1 start the run. The sub-test ID is derived from the
                // test case enum.
                ObjComm.startTestCase_MPP_25W(BPP_Profile, coiltype, MPP_TestCase_Phase_25W.Phase1_25W, true, true, SubTestID: EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Coil_19_MPP_65mm_Reference_PTx_Compliance_Coil);
                ObjComm.Pol_UserInteractions(TestAction.Launch, coiltype);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CommonforallMapping, coiltype));
            }

            // Runs whether or not the case was selected, which pairs it with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return status;

        }

        public override bool ValidateTest()
        {
            bool status = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored nothing, for example when the case was not
                // selected.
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
                MPP_PTX_POW_Cloak_Ping_360kHz_Helper MPP_PTX_POW_Cloak_Ping_360kHz_LPM= new MPP_PTX_POW_Cloak_Ping_360kHz_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };
                MPP_PTX_POW_Cloak_Ping_360kHz_LPM.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Errors from the helper are logged and swallowed, so ValidateTest goes on to
                // re-apply the current result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.All, testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex);
            }
            return status;
        }
    }

}

/*
 * Runs one in-power-transfer test on a PTxDUT using the 25 W standard coil, then scores the
 * messages it captured. ExecuteTestcase prompts the operator and starts a phase 4 session with
 * calibration entry TPP0_75W2. It then applies a load percentage chosen from the test case enum,
 * runs identification and a no-response check, and stores the collected messages as one
 * QIvalidationhelper. ValidateTest hands that stored entry to
 * MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper. ExecuteTestcase must therefore run
 * first, or the result is recorded as NOT_EXECUTED.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using System.Linq.Expressions;
using System.IO.Ports;
using System.Windows.Forms.DataVisualization.Charting;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC11 : TCExecutionAbstract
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
            // RetValue is never reassigned, so this method returns false on every path. The
            // captured data travels on through qIvalidationhelpers instead.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);


            // When the test is not selected, only the service start and stop run and no helper is
            // added, so ValidateTest later records NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                // Both prompts come before the session starts: the PTxDUT is powered while unmated
                // and only then mated to the TPR.
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W2, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                int load;
                GetLoadPercnt(out load);
                // The load is set after the session starts and before identification, so the
                // chosen percentage is already applied when identification runs.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);

                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);

                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time
                // A selected run adds exactly one entry, tagged Normal with the active coil type,
                // and ValidateTest reads only element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, activeCoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return RetValue;
        }

        public override bool ValidateTest()
        {
            bool returnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the value the result object already holds, so whatever
                // ValidateSubTest left in TestResult is committed through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return returnValue;
        }

        /// <summary>
        /// Builds a fresh helper on every call and gives it the communication object, captured
        /// packets, test case and result object. When called from ValidateTest, testobj is
        /// testCase.TestResultObject, the very object ValidateTest reads back afterwards.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnValue = false;

            try
            {
                MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper objTestHelper = new MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper();
                objTestHelper.ObjComm = ObjComm;
                objTestHelper.QIPktData = QiPktData;
                objTestHelper._testCase = testCase;
                objTestHelper._testobj = testobj;
                objTestHelper.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level with the test ID and are not rethrown.
                // ValidateTest therefore still commits whatever the result object holds, and this
                // method returns false either way.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // The -1 never survives because the default branch assigns 0, so the output is always
            // 0, 25, 50, 75 or 100. Each TC25W member shares its value with its TEPP twin; for
            // example, MPP_FOD_MPLA2_PTX_TEPPPlus50Percent_NotThrottle yields 50.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25W_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPP_NotThrottle:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus25Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus25Percent_NotThrottle:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus50Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus50Percent_NotThrottle:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus75Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus75Percent_NotThrottle:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus100Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus100Percent_NotThrottle:
                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

/*
 * Runs the throttle variant of the MPP pre-power-transfer FOD cases, covering enum values ending
 * 3326 to 3339 across two classes. Both classes take the same steps as the not-throttle cases.
 * ExecuteTestcase prompts the operator and starts the MPP 25W case with 5 as its first argument.
 * It then sets the tester load from GetLoadPercnt, drives mating and coil placement, waits for
 * messages and stores the capture in qIvalidationhelpers. ValidateTest must follow and passes the
 * first capture through ValidateSubTest to the THROTTLE helper.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Pre_power_transfer_test
{
    using AppFrameWork;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
    using QiDataResultsModel;
    using System;
    using System.IO.Compression;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Handles enum values ending 3330 to 3339, two for each load step from 0 to 100 percent in
    /// steps of 25.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_TC25 : TCExecutionAbstract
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
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sysDefaultPTXCoilType = CoilType.MPP_Multiloop_Azimuth_SILTEC_Azimuth;
                // These prompts pass AppDisplayName as a second argument; the operator confirms
                // both before the case starts, so the device is mated while off and powered on
                // only afterwards.
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR", FWAppObj.FWHost.AppDisplayName);
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.", FWAppObj.FWHost.AppDisplayName);
                // The first argument is 5 here, where the not-throttle cases pass 4; the sub-test
                // ID again comes from the test case enum.
                ObjComm.startTestCase_MPP_25W(5, sysDefaultPTXCoilType, MPP_TestCase_Phase_25W.MPL_Send_Response_Validation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Load is configured after the case starts and before mating; for example, 3337
                // maps to 50 percent.
                GetLoadPercnt(out int IRQBL_Percent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(IRQBL_Percent);
                ObjComm.Pol_UserInteractions(TestAction.BPP_Mating, CoilType.MPP_SingleLoop_SILTEC_ACTIVE_110, true, true);
                ObjComm.Pol_UserInteractions(TestAction.EPP_MUT_COIL_PLACEMENT_INDUCE_FD, sysDefaultPTXCoilType);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount);
                // Stores the capture for ValidateTest, which reads only element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, sysDefaultPTXCoilType));
            }
            // Stop_Service runs whether or not the case was selected; an unselected case adds no
            // capture and is later reported as Aborted.
            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }

        /// <summary>
        /// 3330 and 3335 give 0, 3331 and 3336 give 25, 3332 and 3337 give 50, 3333 and 3338 give
        /// 75, and 3334 and 3339 give 100; unlisted values default to 0, the same as the 3330 and
        /// 3335 cases.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3330:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3335:

                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3331:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3336:

                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3332:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3337:

                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3333:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3338:

                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3334:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3339:

                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }

        /// <summary>
        /// With no capture the case is Aborted with a setup message. Otherwise the first capture is
        /// validated, and TestResult is then recorded as it stands after the helper has run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return result;
        }

        /// <summary>
        /// Builds a THROTTLE helper from this case's test case, the result object, ObjComm and the
        /// packets; exceptions are logged with the test ID and not rethrown, so ValidateTest still
        /// records a result.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testResult_b = false;

            try
            {
                var objValidationHelper = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_Helper()
                {
                    _testCase = testCase,
                    _testobj = testobj,
                    ObjComm = ObjComm,
                    QIPktData = QiPktData
                };
                objValidationHelper.ValidateSubTest();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + e);
            }

            return testResult_b;
        }
    }

    /// <summary>
    /// Same flow for enum values ending 3326 to 3329, which cover only the 75 and 100 percent load
    /// steps.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_TC21 : TCExecutionAbstract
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
            bool flag = false;
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sysDefaultPTXCoilType = CoilType.MPP_Multiloop_Azimuth_SILTEC_Azimuth;
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR", FWAppObj.FWHost.AppDisplayName);
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.", FWAppObj.FWHost.AppDisplayName);
                ObjComm.startTestCase_MPP_25W(5, sysDefaultPTXCoilType, MPP_TestCase_Phase_25W.MPL_Send_Response_Validation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                GetLoadPercnt(out int IRQBL_Percent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(IRQBL_Percent);
                ObjComm.Pol_UserInteractions(TestAction.BPP_Mating, CoilType.MPP_SingleLoop_SILTEC_ACTIVE_110, true, true);
                ObjComm.Pol_UserInteractions(TestAction.EPP_MUT_COIL_PLACEMENT_INDUCE_FD, sysDefaultPTXCoilType);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount);
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, sysDefaultPTXCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }

        /// <summary>
        /// 3326 and 3328 give 75, and 3327 and 3329 give 100; any other value falls to 0.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3326:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3328:

                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3327:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_3329:

                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated; UpdateTestResult below then reads
                // TestResult after the helper has run.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);

                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testResult_b = false;

            try
            {
                // The same THROTTLE helper validates both classes' captures, so they share
                // validation rules and differ in the loads they set.
                var objValidationHelper = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_THROTTLE_Helper()
                {
                    _testCase = testCase,
                    _testobj = testobj,
                    ObjComm = ObjComm,
                    QIPktData = QiPktData
                };
                objValidationHelper.ValidateSubTest();
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + e);
            }

            return testResult_b;
        }
    }

}

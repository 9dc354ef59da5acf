/*
 * Runs one family of MPP pre-power-transfer FOD compliance cases against a PTx device and checks
 * the messages captured during the run. Each of the three classes follows the same path.
 * ExecuteTestcase starts the service, prompts the operator and starts the MPP 25W case. It then
 * sets the tester load from GetLoadPercnt, drives mating and coil placement, waits for messages
 * and stores them in qIvalidationhelpers. ValidateTest must run afterwards and hands the first
 * stored capture through ValidateSubTest to the NOT_THROTTLE helper. The classes differ only in
 * which test case enum values GetLoadPercnt maps to which load percentage.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Pre_power_transfer_test
{
    using AppFrameWork;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
    using QiDataResultsModel;
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Handles the enum values ending 3340 to 3349, with two values for each load step of 0, 25,
    /// 50, 75 and 100 percent.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC1 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true with no checks, so validation is never held back at this stage.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool flag = false;
            // Start_Service comes before the selection check and Stop_Service after it, so the
            // service is started and stopped even when the case is not selected; such a run adds
            // nothing to qIvalidationhelpers and ValidateTest later reports Aborted.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This multiloop coil type is used to start the case, for coil placement and is
                // stored with the capture; mating below uses a different, single-loop coil type.
                CoilType sysDefaultPTXCoilType = CoilType.MPP_Multiloop_Azimuth_SILTEC_Azimuth;
                // Both prompts come before the case is started, so the PTx device is mated while
                // powered off and is only powered on once the operator confirms the second
                // message.
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR");
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.");
                // The sub-test ID is derived from the test case enum, so every enum value handled
                // by this class starts its own sub-test through the same method.
                ObjComm.startTestCase_MPP_25W(4, sysDefaultPTXCoilType, MPP_TestCase_Phase_25W.MPL_Send_Response_Validation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Load is set after the case is started and before mating and placement; for
                // example, the 3342 enum value gives 50 in GetLoadPercnt, and that 50 is passed
                // unchanged to configureMPP_LoadForPTXPotentialPower.
                GetLoadPercnt(out int IRQBL_Percent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(IRQBL_Percent);
                ObjComm.Pol_UserInteractions(TestAction.BPP_Mating, CoilType.MPP_SingleLoop_SILTEC_ACTIVE_110, true, true);
                ObjComm.Pol_UserInteractions(TestAction.EPP_MUT_COIL_PLACEMENT_INDUCE_FD, sysDefaultPTXCoilType);
                // The wait receives the update count as it stands after the interactions above;
                // Getupdatedmsgs is then read once and its result becomes this run's capture.
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount);
                // ValidateTest reads only element 0 of this list, so the capture from the first
                // run on this object is the one that is checked.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, sysDefaultPTXCoilType));   
            }            
            ObjComm.Stop_Service(testCase.TestId, null);
            return flag;
        }

        /// <summary>
        /// Maps the test case enum to a load percentage in steps of 25: 3340 and 3345 give 0, 3341
        /// and 3346 give 25, 3342 and 3347 give 50, 3343 and 3348 give 75, and 3344 and 3349 give
        /// 100.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3340:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3345:

                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3341:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3346:

                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3342:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3347:

                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3343:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3348:

                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3344:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3349:

                    loadPercent = 100;
                    break;
                // Any value not listed gets 0, the same as the 3340 and 3345 cases, so an
                // unmatched enum still runs at zero load instead of failing.
                default:
                    loadPercent = 0;
                    break;
            }
        }

        /// <summary>
        /// Depends on ExecuteTestcase having filled qIvalidationhelpers; with an empty list the
        /// case is marked Aborted, with a message asking the operator to verify the setup and
        /// rerun.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);                
                // Runs after ValidateSubTest, so it records TestResult as it stands once the
                // helper has run.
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
        /// Builds a NOT_THROTTLE helper from this case's test case, the given result object, the
        /// shared ObjComm and the captured packets, and runs its check.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool testResult_b = false;

            try
            {
                var objValidationHelper = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper()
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
                // An exception from the helper is logged with the test ID and not rethrown, so
                // ValidateTest still goes on to record a result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> " + "ValidateSubtest()" + e);
            }

            return testResult_b;
        }
    }

    /// <summary>
    /// Same flow as the first class, for enum values ending 3350 to 3359, again paired per load
    /// step.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC11 : TCExecutionAbstract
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
            ObjComm.Start_Service(testCase.TestId,null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType sysDefaultPTXCoilType = CoilType.MPP_Multiloop_Azimuth_SILTEC_Azimuth;
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR");
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.");
                ObjComm.startTestCase_MPP_25W(4, sysDefaultPTXCoilType, MPP_TestCase_Phase_25W.MPL_Send_Response_Validation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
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
        /// Same scheme shifted by ten: 3350 and 3355 give 0, 3351 and 3356 give 25, 3352 and 3357
        /// give 50, 3353 and 3358 give 75, and 3354 and 3359 give 100; anything else gets 0.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3350:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3355:

                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3351:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3356:

                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3352:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3357:

                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3353:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3358:

                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3354:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3359:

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
                var objValidationHelper = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper()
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
    /// Same flow for the enum values ending 3360 to 3363, which cover only the 75 and 100 percent
    /// load steps.
    /// </summary>
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC21 : TCExecutionAbstract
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
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR");
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.");
                ObjComm.startTestCase_MPP_25W(4, sysDefaultPTXCoilType, MPP_TestCase_Phase_25W.MPL_Send_Response_Validation, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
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
        /// Only two load levels here: 3360 and 3362 give 75, and 3361 and 3363 give 100; an
        /// unlisted value falls to 0, a load none of this class's listed cases use.
        /// </summary>
        private void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3360:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3362:

                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3361:
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_3363:
         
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
                // Validation passes the first capture to ValidateSubTest, as in the other two
                // classes.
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
                // Uses the same NOT_THROTTLE helper as the other two classes, so all three share
                // one set of validation rules and differ in load and sub-test ID.
                var objValidationHelper = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper()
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

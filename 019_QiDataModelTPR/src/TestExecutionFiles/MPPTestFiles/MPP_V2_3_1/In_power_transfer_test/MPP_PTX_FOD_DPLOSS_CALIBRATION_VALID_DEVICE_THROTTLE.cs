/*
 * Holds two calibration test classes for the transmitter under test that differ in where their
 * settings come from and how results are checked. The public class picks an offset and a load by
 * sub-test ID from a twelve-entry table, applies them, power-cycles the coils, stores the captured
 * messages and lets the same-named MPP_V2_2_1 class validate them. PreExecutionCheck has to run
 * first, so that this delegate shares the test's case, communication object and helper collection.
 * The _B class prompts the operator, chooses its settings with a switch and validates the first
 * captured message set through its own helper class.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using Newtonsoft.Json.Linq;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE : TCExecutionAbstract
    {
        /// <summary>
        /// The table is indexed by sub-test ID minus one. The first item feeds
        /// PutConfigure_25W_PrectOffset and the second feeds configureMPP_LoadForPTXPotentialPower.
        /// Entries 7 to 12 repeat entries 1 to 6, so ID 8 gives index 7 and (770, 80).
        /// </summary>
        static readonly ValueTuple<int, int>[] SubTestConfigurations = new[]
        {
            (  770, 100), (  770, 80), (  770, 60),
            ( -770, 100), ( -770, 80), ( -770, 60),
            (  770, 100), (  770, 80), (  770, 60),
            ( -770, 100), ( -770, 80), ( -770, 60)
        };

        QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test.MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE reflectionTestObj = null;
        public MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test.MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE();
        }

        public override void PreExecutionCheck()
        {
            reflectionTestObj.testCase = testCase;
            reflectionTestObj.ObjComm = ObjComm;
            reflectionTestObj.qIvalidationhelpers = qIvalidationhelpers;
        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            Boolean bRet = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _CoilTypeToFocusFinalApproachPT = CoilType.BothCoils;

                ObjComm.startTestCase_MPP_25W(2, _CoilTypeToFocusFinalApproachPT, MPP_TestCase_Phase_25W.Perform_Calibration_Or_Control_Error,
                    true, SubTestID: 0);

                GetOffsetandLoadPercnt(out int Offset, out int _LoadPercent);

                // Both settings are applied before the power source is removed and reapplied, so
                // the capture that follows runs under them.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(_LoadPercent);
                ObjComm.objTester.ObjTesterAPI.PutConfigure_25W_PrectOffset(Offset);

                ObjComm.Pol_UserInteractions(TestAction.RemovePowerSource, CoilType.RxCoil, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPowerSource, _CoilTypeToFocusFinalApproachPT, true, true, false);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negative, _CoilTypeToFocusFinalApproachPT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        private void GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent)
        {
            percentOfPP = 0;
            loadPercent = 0;
            // IDs of 0 or above 12 fall outside the table, and both outputs stay 0.
            int subIndex = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) - 1;
            if (subIndex >= 0 && subIndex < SubTestConfigurations.Length)
            {
                var cfg = SubTestConfigurations[subIndex];
                percentOfPP = cfg.Item1;
                loadPercent = cfg.Item2;
            }
        }
        public override bool ValidateTest()
        {
            var result = reflectionTestObj.ValidateTest();
            // Copies back the delegate's collection, so later reads on this object see what
            // validation left there.
            qIvalidationhelpers = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData) {
            return false;
        }
    }

    /// <summary>
    /// Unlike the class above, this class keeps no delegate and does its own validation, so
    /// PreExecutionCheck has nothing to set up.
    /// </summary>
    class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {
        }

        public override Boolean PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            Boolean bRet = false;
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType _CoilTypeToFocusFinalApproachPT = CoilType.BothCoils;

                // Both prompts come before the test case starts, so the operator powers the PTx
                // DUT with a clear surface and mates it only after confirming.
                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName);
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName);

                ObjComm.startTestCase_MPP_25W(11, _CoilTypeToFocusFinalApproachPT, MPP_TestCase_Phase_25W.Perform_Calibration_Or_Control_Error,
                    true, SubTestID: 0);

                GetOffsetandLoadPercnt(out int Offset, out int _LoadPercent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(_LoadPercent);
                ObjComm.objTester.ObjTesterAPI.PutConfigure_25W_PrectOffset(Offset);

                ObjComm.Pol_UserInteractions(TestAction.RemovePowerSource, CoilType.RxCoil);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPowerSource, _CoilTypeToFocusFinalApproachPT);
                // Messages are gathered only after this wait. The capture is tagged as a negative
                // compliance sub-test for both coils.
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs (), ComplianceSubtestEnum.Negative, _CoilTypeToFocusFinalApproachPT));
            }

            ObjComm.Stop_Service(testCase.TestId );
            return bRet;
        }

        public override bool ValidateTest()
        {
            Boolean bRet = false;
            // Only the first captured message set is checked. With none, the test is marked
            // skipped and the description tells the operator to rerun.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Reapplies the result that the sub-test checks left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bRet;

        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            Boolean bRet = false;

            try
            {
                // The helper gets the communication object, the captured packets and the test
                // case, and is given qITest to check against.
                MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B_Helper helper = new MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B_Helper()
                {
                    ObjComm = ObjComm,
                    QiPktData = qIvalidationhelper,
                    testCase = testCase
                };
                helper.ValidateThrottleBTestCase(qITest);
            }
            catch (Exception ex)
            {
                // Any exception from the helper is logged with the test ID and not rethrown, so
                // ValidateTest still updates the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateSubTest()" + ex);
            }

                return bRet;
        }

        private void GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent)
        {
            percentOfPP = 0;
            loadPercent = 0;

            // Unlike the public class, this switch maps only IDs 1 to 8, and each setting pair
            // serves two IDs: 1 and 5, 2 and 6, 3 and 7, 4 and 8. ID 6, for example, gives offset
            // 770 and load 60. Any other ID leaves both at 0.
            int iSubTestCaseId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
     
            switch (iSubTestCaseId)
            {
                case 1:
                case 5:
                    percentOfPP = 770;
                    loadPercent = 100;
                    break;

                case 2:
                case 6:
                   
                    percentOfPP = 770;
                    loadPercent = 60;

                    break;

                case 3:
                case 7:
                   
                    percentOfPP = -770;
                    loadPercent = 100;

                    break;

                case 4:
                case 8:
                   
                    percentOfPP = -770;
                    loadPercent = 60;

                    break;

            }

        }
    }
}

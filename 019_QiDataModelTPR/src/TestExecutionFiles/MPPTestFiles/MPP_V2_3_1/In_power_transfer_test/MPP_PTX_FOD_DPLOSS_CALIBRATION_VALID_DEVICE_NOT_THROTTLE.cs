/*
 * Sets up and runs one sub-test of a calibration test on the transmitter under test, then hands
 * result checking to the same-named test class in the MPP_V2_2_1 namespace. ExecuteTestcase starts
 * the service, picks an offset and a load from a fixed table by sub-test ID, applies them to the
 * tester, power-cycles the coils and stores the captured messages in qIvalidationhelpers.
 * PreExecutionCheck must run before ValidateTest, because it copies the test case, communication
 * object and helper collection into the delegate that ValidateTest calls.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_NOT_THROTTLE : TCExecutionAbstract
    {
        /// <summary>
        /// The table is indexed by sub-test ID minus one. The first item goes to the offset call
        /// and the second to the load call. Entries 7 to 12 repeat entries 1 to 6.
        /// </summary>
        static readonly ValueTuple<int, int>[] SubTestConfigurations = new []
        {
            (165, 100), (165, 80), (165, 60),
            (-165,100), (-165,80), (-165,60),
            (165, 100), (165, 80), (165, 60),
            (-165,100), (-165,80), (-165,60)
        };

        QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test.MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_NOT_THROTTLE reflectionTestObj = null;
        public MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_NOT_THROTTLE()
        {
            reflectionTestObj = new QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test.MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_NOT_THROTTLE();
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

                ObjComm.startTestCase_MPP_25W(1, _CoilTypeToFocusFinalApproachPT, MPP_TestCase_Phase_25W.Perform_Calibration_Or_Control_Error,
                    true, SubTestID: 0);

                GetOffsetandLoadPercnt(out int Offset,out int _LoadPercent);

                // Load and offset are set before the power source is removed and reapplied, so the
                // captured session runs with them in place.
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
            // Sub-test ID 4 gives index 3 and so (-165, 100). An ID of 0, or one above 12, falls
            // outside the table and leaves both outputs at 0.
            int subIndex = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum) - 1;
            if (subIndex >= 0 && subIndex < SubTestConfigurations.Length)
            {
                var cfg = SubTestConfigurations[subIndex];
                percentOfPP = cfg.Item1;
                loadPercent = cfg.Item2;
            }
        }

        public override bool ValidateTest() {
            var result = reflectionTestObj.ValidateTest();
            // Takes back the delegate's collection, so this object holds whatever the delegate
            // ended with.
            qIvalidationhelpers = reflectionTestObj.qIvalidationhelpers;
            return result;
        }

        public override bool ValidateSubTest (QITestResult testobj,QIvalidationhelper QiPktData) {
            return false;
        }
    }
}

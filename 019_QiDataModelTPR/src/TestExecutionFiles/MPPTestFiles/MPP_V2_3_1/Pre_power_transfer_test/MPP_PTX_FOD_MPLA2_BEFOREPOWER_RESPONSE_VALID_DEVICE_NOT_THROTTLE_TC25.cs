/*
 * Checks a PTx during FOD before power transfer against a device that does not throttle, at one of
 * five load levels. ExecuteTestcase shows two operator prompts, starts the 25 W FOD run with the
 * sub-test ID, sets the tester load from GetLoadPercnt, walks through mating and stores one
 * captured message set. ValidateTest grades only the first captured set. It hands that set, the
 * test case and the result object to the matching helper class.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Pre_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC25 : TCExecutionAbstract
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
            bool errorsFound = false;
            ObjComm.Start_Service(this.testCase.TestId, null, false, (int)AppFrameWork.GUIBoardEnumTPR.Qi_Recorder_Analog);
            // Both prompts are shown before startTestCase_MPP_25W is called. The PTx is mated
            // while off and is powered on only after the operator clicks OK.
            if (testCase.TestResultObject.m_IsSelected)
            {
                AppFrameWork.CoilType coilType = AppFrameWork.CoilType.MPP_25W_TPR;
                FWAppObj.FWHost.ShowMessage("Ensure the PTxDUT is powered off. Mate the PTxDUT and the TPR", null, MessageBoxButtons.OK, MessageBoxIcon.Information);
                FWAppObj.FWHost.ShowMessage("Click Ok, then power on the PTxDUT.", null, MessageBoxButtons.OK, MessageBoxIcon.Information);


                ObjComm.startTestCase_MPP_25W(4, coilType, MPP_TestCase_Phase_25W.FOD_Rx_Activation, true, true, null, testCase.TestCaseEnum.GetSubTestIDFromENUM(), 0, false, false);

                // The load is set after the run starts and before the mating prompts, so it is in
                // place before the PTx is confirmed as mated.
                GetLoadPercnt(out int loadPercent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercent);
                
                ObjComm.Pol_UserInteractions(TestAction.Mate_PTx_to_TPR, CoilType.TypeAA, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Confirm_PTx_Mated, coilType, true, true, true);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilType));
                

            }
            ObjComm.Stop_Service(this.testCase.TestId, null, false);
            return errorsFound;
        }
        /// <summary>
        /// Each load level has a 25 W enum and a 5W enum that share one value; for example, both
        /// 50PercLoad entries give 50. Any other enum gives 0, so the starting -1 never reaches the
        /// caller.
        /// </summary>
        void GetLoadPercnt(out int loadPercent)
        {
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_0Power_3364: //fall
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_0Power_5W_3369:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_25PercLoad_3365: //fall
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_25PercLoad_5W_3370:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_50PercLoad_3366: //fall
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_50PercLoad_5W_3371:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_75PercLoad_3367: //fall
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_75PercLoad_5W_3372:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_100PercLoad_3368: //fall
                case ComplianceTestEnum.MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_100PercLoad_5W_3373:
                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
        public override bool ValidateTest()
        {
            bool errorsFound = false;
            // With no capture the case becomes a Warning; otherwise the helper's sub-results
            // decide it.
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.", -1);
            }
            return errorsFound;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool errorsFound = false;
      
            try
            {
                // The helper reads ObjComm, the capture, the test case and the result object from
                // fields, so all four are set before ValidateSubTest. An exception from it is
                // logged with the test ID and not rethrown.
                MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper MPPLA2 = new MPP_PTX_FOD_MPLA2_BEFOREPOWER_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper();
                MPPLA2.ObjComm = ObjComm;
                MPPLA2.QIPktData = QiPktData;
                MPPLA2._testCase = testCase; MPPLA2._testobj = testobj;
                MPPLA2.ValidateSubTest();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId +" --> ValidateSubtest()" + ex);
            }
            // Returns false on every path; the outcome is carried in testobj.
            return errorsFound;
        }

    }
}

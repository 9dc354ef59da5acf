/*
 * Runs variant B of the DP loss calibration throttle test. Before starting the test case, it shows
 * two operator prompts: power on the PTx with the surface clear, then click OK and mate. It picks
 * an offset and load from the sub-test number, configures the tester, prompts the mating steps,
 * waits and stores the captured messages for ValidateTest. Validation is handed to a separate
 * helper object that receives this instance's communication object, the captured data and the test
 * case.
 */
using System.Collections.Generic;

using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.CommonTCHelper.InPowerHelper;
using AppFrameWork;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B : TCExecutionAbstract
    {


        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }
        #region TestCaseFlow
        public override bool ExecuteTestcase()
        {
            bool blnsavetocloud = false;
            //Initialize DLL with required registry Id
            ObjComm.Start_Service(testCase.TestId, null, false, 0xdf);

            //Execute TC if it is selected.
            if (testCase.TestResultObject.m_IsSelected)
            {


                CoilType Pcoiltype = CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil;

                // Both prompts come before startTestCase_MPP_25W, so the PTx is powered and mated
                // before the test case starts.
                FWAppObj.FWHost.ShowMessage("Power on the PTxDUT with the surface clear\r\n", FWAppObj.FWHost.AppDisplayName,
                                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                    MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);

                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the TPR and PTx DUT\r\n", FWAppObj.FWHost.AppDisplayName,
                                   MessageBoxButtons.OK, MessageBoxIcon.Asterisk,
                                   MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);


                // The first argument here is 11, where the non-B class passes 2.
                ObjComm.startTestCase_MPP_25W(11, Pcoiltype, MPP_TestCase_Phase_25W.In_Power_Transfer_Phase, true, true, null, 0, 0, false, true, -1, false);

                //apply offset and load
                int offset;
                int loadPercent;
                // Sub-test IDs outside 1 to 8 leave the offset and load at 0.
                GetOffsetandLoadPercnt(out offset, out loadPercent);
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(loadPercent);
                ObjComm.objTester.ObjTesterAPI.PutConfigure_25W_PrectOffset(offset);

                //show messages to set the PTx coil and mate with TPR coil for execution
                ObjComm.Pol_UserInteractions(TestAction.MATE_PTX_P9530_TPR_SENSOR_COIL, CoilType.Hague_29mm_805_Slc_Loosely_Coupled_Coil, true, true, true);
                // The last flag passed to these mating prompts is true here, where the non-B class
                // passes false.
                ObjComm.Pol_UserInteractions(TestAction.MATE_P9530_PORT_PRIMARY, Pcoiltype, true, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP, Pcoiltype));

            }

            //Stop DLL
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return blnsavetocloud;
        }


        /// <summary>
        /// Sub-tests 1 to 4 and 5 to 8 share the same four pairs: -770 with 100, -770 with 60, 770
        /// with 100, and 770 with 60. There is no 80 percent load in this variant. For example,
        /// sub-test 6 falls through to case 2 and gives -770 and 60.
        /// </summary>
        private void GetOffsetandLoadPercnt(out int percentOfPP, out int loadPercent)
        {
            percentOfPP = 0;
            loadPercent = 0;
            int TCEnum = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
            switch (TCEnum)
            {

                case 1:
                case 5:
                    //-770,100
                    percentOfPP = -770;
                    loadPercent = 100;

                    break;
                case 2:
                case 6:
                    //-770,60
                    percentOfPP = -770;
                    loadPercent = 60;

                    break;
                case 3:
                case 7:
                    //770,100
                    percentOfPP = 770;
                    loadPercent = 100;

                    break;
                case 4:
                case 8:
                    //770,60
                    percentOfPP = 770;
                    loadPercent = 60;

                    break;
                // Any other sub-test ID keeps offset and load at 0.
                default:
                    break;
            }
        }
        #endregion

        #region TestCaseValidation
        /// <summary>
        /// Always returns false. If nothing was captured, the test case fails; otherwise the
        /// helper's results are added and the object's current result is written back.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnValResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return blnValResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            // The helper's fields are set in the object initializer before
            // ValidateThrottleBTestCase is called. It needs the communication object, the packet
            // data and the test case to grade the run.
            MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B_Helper throttleBHelper = new MPP_PTX_FOD_DPLOSS_CALIBRATION_VALID_DEVICE_THROTTLE_B_Helper()
            {
                ObjComm = this.ObjComm,
                QiPktData = QiPktData,
                testCase = this.testCase
            };
            throttleBHelper.ValidateThrottleBTestCase(testobj,false, true);

           

            // The outcome is recorded on testobj by the helper, not through this return value.
            return false;

        }



        #endregion
    }
}

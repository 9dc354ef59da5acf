/*
 * Drives one in-power-transfer test on the 25 W standard coil and scores the messages it collects.
 * ExecuteTestcase prompts the operator, starts a phase 4 session with calibration entry TPP0_75W2
 * and applies a load percentage. It then runs identification and a no-response check and stores
 * the captured messages. ValidateTest passes that single stored entry to
 * MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper. Only the two GAN65 load levels get
 * a nonzero percentage here.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC21 : TCExecutionAbstract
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
            // Never reassigned, so false is returned on every path; the outcome is carried by
            // qIvalidationhelpers and the result object.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);


            // If the test is unselected, this block is skipped and nothing is stored, which makes
            // ValidateTest report NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W2, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                int load;
                GetLoadPercnt(out load);
                // The load is configured between session start and identification, so it is
                // already in place when the PTxDUT is identified.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);
                // Identification uses the FOD coil type, while the no-response check that follows
                // uses the active 25 W coil type.
                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);

                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time
                // One entry per selected run, tagged ComplianceSubtestEnum.Normal; ValidateTest
                // reads only element 0.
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
                // The helper receives testCase.TestResultObject, and the next line commits
                // whatever TestResult that object holds afterwards.
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return returnValue;
        }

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
                // Failures are only logged at Info level, not rethrown, so ValidateTest goes on
                // and commits whatever the result object holds.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // Only the 75 and 100 percent GAN65 members are listed, for TC25W and TEPP alike. For
            // example, MPP_FOD_MPLA2_PTX_TEPPPlus75Percent_GAN65_NotThrottle gives 75. Every other
            // member falls to default and gives 0, so this -1 is always overwritten.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus100Percent_GAN65_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus100Percent_GAN65_NotThrottle:
                    loadPercent = 100;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus75Percent_GAN65_NotThrottle:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus75Percent_GAN65_NotThrottle:
                    loadPercent = 75;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

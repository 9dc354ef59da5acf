/*
 * Drives one in-power-transfer test on the 25 W standard coil and validates what it captures with
 * MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper. ExecuteTestcase prompts the operator
 * and starts a phase 4 session with calibration entry TPP0_75W3. It then applies a load
 * percentage, runs identification and a no-response check, and stores the messages. ValidateTest
 * reads that single stored entry. Only the GAN65 75 and 100 percent members get a nonzero load.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_TC21 : TCExecutionAbstract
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
            // Returned unchanged, so the method yields false on every path; outcomes are carried
            // by qIvalidationhelpers instead.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test stores nothing here, which leads ValidateTest to the NOT_EXECUTED
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W3, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                int load;
                GetLoadPercnt(out load);
                // The load is applied between session start and identification, so the PTxDUT is
                // identified with it in place.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);

                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time

                // One Normal-tagged entry per selected run; only element 0 is validated.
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
                // Commits whatever TestResult the result object holds after the helper ran on that
                // same object.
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
                // A fresh helper per call receives the communication object, packets, test case
                // and result object before validating.
                MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper objTestHelper = new MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper();
                objTestHelper.ObjComm = ObjComm;
                objTestHelper.QIPktData = QiPktData;
                objTestHelper._testCase = testCase;
                objTestHelper._testobj = testobj;
                objTestHelper.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // Logged at Info level and not rethrown; the return value is false regardless.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // Only the GAN65 75 and 100 percent members are listed, TC25W and TEPP alike. For
            // example, MPP_FOD_MPLA2_PTX_TEPPPlus100Percent_GAN65 gives 100. Any other member
            // reaches default and gives 0, so this -1 never remains.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus100Percent_GAN65:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus100Percent_GAN65:
                    loadPercent = 100;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus75Percent_GAN65:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus75Percent_GAN65:
                    loadPercent = 75;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

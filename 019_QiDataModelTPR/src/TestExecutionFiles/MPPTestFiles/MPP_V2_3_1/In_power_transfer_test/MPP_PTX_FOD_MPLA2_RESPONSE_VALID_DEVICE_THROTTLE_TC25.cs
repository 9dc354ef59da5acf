/*
 * Runs one in-power-transfer test on a PTxDUT with the 25 W standard coil and hands the captured
 * messages to MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper. ExecuteTestcase prompts the
 * operator, starts a phase 4 session with calibration entry TPP0_75W3, and sets a load percentage
 * keyed on MPP_FoD_ enum members. It then runs identification and a no-response check and stores
 * one QIvalidationhelper. ValidateTest scores that entry, or marks the test NOT_EXECUTED with a
 * rerun message when none was stored.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_TC25 : TCExecutionAbstract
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
            // Never reassigned, so false comes back on every path; the result is carried by the
            // result object instead.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);

            // When the test is not selected, no entry is stored and ValidateTest falls to its
            // NOT_EXECUTED branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                // Started after both prompts, so the PTxDUT is powered unmated and then mated
                // before the phase 4 session begins.
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W3, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                int load;
                GetLoadPercnt(out load);
                // The load is set before identification, so identification runs with the chosen
                // percentage already applied.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);

                // Identification uses the FOD coil type; the no-response check after it uses the
                // active 25 W coil type.
                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time

                // Adds a single Normal-tagged entry for the active coil type; ValidateTest reads
                // only element 0.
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
                // Passes testCase.TestResultObject to the helper, then commits whatever TestResult
                // it holds afterwards.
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
                MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper objTestHelper = new MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper();
                objTestHelper.ObjComm = ObjComm;
                objTestHelper.QIPktData = QiPktData;
                objTestHelper._testCase = testCase;
                objTestHelper._testobj = testobj;
                objTestHelper.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // Exceptions are logged at Info level with the test ID and swallowed, so
                // ValidateTest continues with the result object as it is.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // Every path reassigns this, since default gives 0; outputs are 0, 25, 50, 75 or 100.
            // For example, MPP_FoD_MPLA2_PTX_TC25WPlus25Percent gives 25, and an unlisted member
            // gives 0, like the base TC25W and TEPP cases.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25W:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPP:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus25Percent:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus25Percent:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus50Percent:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus50Percent:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus75Percent:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus75Percent:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus100Percent:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus100Percent:
                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

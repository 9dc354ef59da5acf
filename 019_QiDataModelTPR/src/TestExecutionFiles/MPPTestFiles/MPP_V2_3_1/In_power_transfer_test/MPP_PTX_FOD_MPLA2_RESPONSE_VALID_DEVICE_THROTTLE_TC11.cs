/*
 * Runs one in-power-transfer test on a PTxDUT with the 25 W standard coil and scores the collected
 * messages with MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_Helper. ExecuteTestcase prompts
 * the operator, starts a phase 4 session with calibration entry TPP0_75W3, and sets a load
 * percentage from the test case enum. It then runs identification and a no-response check and
 * stores one QIvalidationhelper. ValidateTest consumes that entry afterwards, so the two methods
 * must run in that order.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_THROTTLE_TC11 : TCExecutionAbstract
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
            // Never changed, so the method reports false on every path; the captured data is
            // passed on through qIvalidationhelpers.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);

            // Skipped when the test is not selected; only the service start and stop then run, and
            // ValidateTest records NOT_EXECUTED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                // The session starts in phase 4 with TPP0_75W3, after the operator has powered the
                // PTxDUT unmated and then mated it.
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W3, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                int load;
                GetLoadPercnt(out load);
                // The load is applied after session start and before identification, so
                // identification sees the chosen percentage.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);

                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time

                // Stores exactly one Normal-tagged entry for the active coil type per selected
                // run; ValidateTest uses element 0.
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
                // Commits the TestResult already on the object, which is the value the helper left
                // after ValidateSubTest.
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
        /// The helper gets testobj, which from ValidateTest is testCase.TestResultObject, so
        /// anything it records there is what ValidateTest commits.
        /// </summary>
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
                // Exceptions are only logged at Info level with the test ID and are not rethrown,
                // so validation continues with the result object as it stands.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // The default branch assigns 0, so this -1 is always replaced; each TC25W member
            // shares its percentage with its TEPP twin. For example,
            // MPP_FOD_MPLA2_PTX_TEPPPlus100Percent gives 100, and an unlisted member gives 0.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25W:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPP:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus25Percent:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus25Percent:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus50Percent:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus50Percent:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus75Percent:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus75Percent:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TC25WPlus100Percent:
                case ComplianceTestEnum.MPP_FOD_MPLA2_PTX_TEPPPlus100Percent:
                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

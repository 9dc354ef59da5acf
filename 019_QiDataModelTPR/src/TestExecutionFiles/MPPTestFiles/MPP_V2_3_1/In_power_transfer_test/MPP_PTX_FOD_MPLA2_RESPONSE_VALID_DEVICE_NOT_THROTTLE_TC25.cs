/*
 * Runs one in-power-transfer test with the PTxDUT on the 25 W standard coil and hands the captured
 * messages to MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper for scoring.
 * ExecuteTestcase prompts the operator, starts a phase 4 session with calibration entry TPP0_75W2,
 * and sets a load percentage looked up from MPP_FoD_ enum members. It then runs identification and
 * a no-response check and stores one QIvalidationhelper. ValidateTest depends on that stored
 * entry; without it, the test is marked NOT_EXECUTED with a rerun message.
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
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC25 : TCExecutionAbstract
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
            // Stays false on every path; results flow through qIvalidationhelpers and the test
            // result object rather than this return value.
            bool RetValue = false;
            ObjComm.Start_Service(testCase.TestId);


            // An unselected test skips straight to Stop_Service, leaving qIvalidationhelpers
            // without a new entry.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType activeCoiltype = CoilType.PTX_25W_Std;
                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");
                // Starts the session only after both prompts, passing the subtest ID derived from
                // the test case enum as the last argument.
                ObjComm.startTestCase_MPP_25W((int)CalibrationList.calibrationlist.TPP0_75W2, activeCoiltype, MPP_TestCase_Phase_25W.Phase_Id_4, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                int load;
                GetLoadPercnt(out load);
                // The load goes on before identification, so the PTxDUT is identified while the
                // chosen percentage is applied.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(load);

                ObjComm.Pol_UserInteractions(TestAction.Identification, CoilType.FOD_coil, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.NoResponseCheck, activeCoiltype);

                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0)); // Modified time to have device which do not recover get more time
                // Captures the messages as a Normal subtest for the active coil type; at most one
                // entry is added per run.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, activeCoiltype));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return RetValue;
        }

        public override bool ValidateTest()
        {
            bool returnValue = false;
            // Zero entries means ExecuteTestcase stored nothing, for example because the test was
            // not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-submits the TestResult the helper may have set on the same object, committing
                // it through UpdateTestResult.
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
                // A new helper is created per call and given the communication object, packet
                // data, test case and result object before its ValidateSubTest runs.
                MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper objTestHelper = new MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper();
                objTestHelper.ObjComm = ObjComm;
                objTestHelper.QIPktData = QiPktData;
                objTestHelper._testCase = testCase;
                objTestHelper._testobj = testobj;
                objTestHelper.ValidateSubTest();

            }
            catch (Exception ex)
            {
                // Logged at Info level and swallowed; the method returns false whether or not an
                // exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Info, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return returnValue;
        }

        private void GetLoadPercnt(out int loadPercent)
        {
            // Replaced on every path, since default assigns 0; possible outputs are 0, 25, 50, 75
            // and 100. For example, MPP_FoD_MPLA2_PTX_TC25WPlus75Percent_NotThrottle gives 75, and
            // any unlisted member gives 0, the same as the base cases.
            loadPercent = -1;
            switch (testCase.TestCaseEnum)
            {
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25W_NotThrottle:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPP_NotThrottle:
                    loadPercent = 0;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus25Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus25Percent_NotThrottle:
                    loadPercent = 25;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus50Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus50Percent_NotThrottle:
                    loadPercent = 50;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus75Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus75Percent_NotThrottle:
                    loadPercent = 75;
                    break;
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TC25WPlus100Percent_NotThrottle:
                case ComplianceTestEnum.MPP_FoD_MPLA2_PTX_TEPPPlus100Percent_NotThrottle:
                    loadPercent = 100;
                    break;
                default:
                    loadPercent = 0;
                    break;
            }
        }
    }
}

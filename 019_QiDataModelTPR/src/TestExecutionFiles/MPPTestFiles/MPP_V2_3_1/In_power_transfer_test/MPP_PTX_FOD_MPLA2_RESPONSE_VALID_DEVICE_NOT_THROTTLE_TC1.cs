/*
 * Runs a power transfer sub-test on the transmitter under test at a load chosen from the test
 * case, then validates the captured messages through a helper class. ExecuteTestcase prompts the
 * operator and starts the test case with object line tagging and the sub-test ID. It then sets the
 * load, power-cycles the coils and stores one capture in qIvalidationhelpers. ValidateTest checks
 * only the first capture, and with none it marks the test skipped. The load level comes from
 * GetLoadPercnt, which reads testCase and so must run after testCase is set.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_TC1 : TCExecutionAbstract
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

                FWAppObj.FWHost.ShowMessage("With the PTxDUT unmated, power on the PTxDUT.");
                FWAppObj.FWHost.ShowMessage("Click Ok, then mate the PTxDUT to the TPR.");

                // Starts in the power transfer phase rather than calibration, and passes the
                // sub-test ID derived from the test case enum.
                ObjComm.startTestCase_MPP_25W(8, _CoilTypeToFocusFinalApproachPT, MPP_TestCase_Phase_25W.Perform_Power_Transfer,
                    true, bIsObjLineTaggingNeeded:true,SubTestId:EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                GetLoadPercnt(out int _LoadPercent);

                // The load is set before the power source is removed and reapplied, so the capture
                // runs at that load.
                ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(_LoadPercent);

                ObjComm.Pol_UserInteractions(TestAction.RemovePowerSource, CoilType.RxCoil);
                ObjComm.Pol_UserInteractions(TestAction.ApplyPowerSource, _CoilTypeToFocusFinalApproachPT);
                ObjComm.waitforvalidMsgs(2, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Negative, _CoilTypeToFocusFinalApproachPT));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }

        public override bool ValidateTest()
        {
            Boolean bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Reapplies whatever result the sub-test checks left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bRet;
        }

        #region Helper Methods
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            Boolean bRet = false;

            try
            {
                // The helper gets the communication object, captured packets, test case and result
                // object, and runs all checks through its ValidateSubTest.
                MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper helper = new MPP_PTX_FOD_MPLA2_RESPONSE_VALID_DEVICE_NOT_THROTTLE_Helper()
                {
                    ObjComm = ObjComm,
                    QIPktData = QiPktData,
                    _testCase = testCase,
                    _testobj = testobj
                };

                helper.ValidateSubTest();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test ID and not rethrown, so ValidateTest still
                // updates the result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }

            return bRet;

        }

        #endregion

        private void GetLoadPercnt(out int loadPercent)
        {
            // Every case, including default, assigns a value, so callers get one of 0, 25, 50, 75
            // or 100.
            loadPercent = -1;

            switch (testCase.TestCaseEnum)
            {
                // Each load level is shared by one MPPFC and one MPPMA4 enum value. For example,
                // PTX_FOD_NEG_MPPFC_LOAD_pn3417 and PTX_FOD_NEG_MPPMA4_Load_pn3422 both give 50.
                // Values not listed fall to default and get 0, the same as the first pair.
                case ComplianceTestEnum.PTX_FOD_NEG_MPPFC_LOAD_pn3415:
                case ComplianceTestEnum.PTX_FOD_NEG_MPPMA4_Load_pn3420:

                    loadPercent = 0;
                    break;

                case ComplianceTestEnum.PTX_FOD_NEG_MPPFC_LOAD_pn3416:
                case ComplianceTestEnum.PTX_FOD_NEG_MPPMA4_Load_pn3421:

                    loadPercent = 25;
                    break;

                case ComplianceTestEnum.PTX_FOD_NEG_MPPFC_LOAD_pn3417:
                case ComplianceTestEnum.PTX_FOD_NEG_MPPMA4_Load_pn3422:

                    loadPercent = 50;
                    break;

                case ComplianceTestEnum.PTX_FOD_NEG_MPPFC_LOAD_pn3418:
                case ComplianceTestEnum.PTX_FOD_NEG_MPPMA4_Load_pn3423:

                    loadPercent = 75;
                    break;

                case ComplianceTestEnum.PTX_FOD_NEG_MPPFC_LOAD_pn3419:
                case ComplianceTestEnum.PTX_FOD_NEG_MPPMA4_Load_pn3424:

                    loadPercent = 100;
                    break;

                default:
                    loadPercent = 0;
                    break;

            }
        }

    }

}

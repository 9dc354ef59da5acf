/*
 * Runs the 5 W FOD response test with a foreign object present. After a setup prompt, it starts
 * the MPP load phase with the RFO coil, registers the In_Power and FOD interactions, waits for
 * valid messages, and keeps the updated messages for validation. ValidateTest hands those messages
 * to MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper with is5W_testcase set. It marks the test INCONCLUSIVE
 * when no messages were captured.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.In_power_transfer_test
{
    #region USING DIRECTIVES

    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using AppFrameWork;
    using TelroTraTPR;
    using QiDataModelTPR;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
    using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
    using QiDataResultsModel;

    #endregion USING DIRECTIVES

    /// <summary>
    /// Test Execution Steps
    /// </summary>
    public class MPP_PTX_FOD_RESPONSE_FO_PRESENT_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Set when the message wait leaves an INCONCLUSIVE result. ValidateTest then skips the
        /// helper checks.
        /// </summary>
        private bool Is_testInconclusive_exec = false;
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            //Start Data Service
            this.ObjComm.Start_Service(testCase.TestId);
            // An unselected test adds no helper, so ValidateTest reports INCONCLUSIVE with the
            // capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType Selected_Coiltype = CoilType.RFO_MPP_360K; // Select RFO Coiltype
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \r\n1. Power off PTx \r\n2. Power on PTx with its surface clear from TPR or RFO#MPP.\r\n3. Lower the FO holder onto the PTx and Place Spacer thickness of z = 0.5 mm onto RFO[1] \r\nNote : Since RFO(1.5mm)\r\n               RFO should be placed at a Radial Offset of RFO = 45 mm away from the center  ");

                // Starts the MPP load phase with 5 and the RFO coil type. Unlike the heating test,
                // it has no heating-only flag.
                ObjComm.startTestCase_MPP(5, Selected_Coiltype, MPP_TestCase_Phase.Load, true, true);
                ObjComm.Pol_UserInteractions(TestAction.In_Power, CoilType.BPP_5W, true, true, true);
                ObjComm.Pol_UserInteractions(TestAction.FOD, Selected_Coiltype, true, true, true);
                FWAppObj.FWHost.ShowMessage("Please click OK, and then place the PTx on the TPR.");
                //Validate 360 Phase to reach load phase
                ObjComm.waitforvalidMsgs1_10_2_4(retryCount: 10, retryTimeout: 300, testCase, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // An INCONCLUSIVE result from the wait makes ValidateTest skip the subtests.
                if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    Is_testInconclusive_exec = true;

                //Validate Phase
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                    ComplianceSubtestEnum.NONE, Selected_Coiltype));
            }

            //Stop Data Service
            this.ObjComm.Stop_Service(testCase.TestId); ;
            return bResult;
        }
        public override bool ValidateTest()
        {
            bool bResult = false;
            //Validate Subtest refering common subtest 
            if (qIvalidationhelpers.Count > 0)
            {
                if (!Is_testInconclusive_exec)
                    ValidateSubTest(
                    testCase.TestResultObject,
                    qIvalidationhelpers[0]);
            }
            else
            {
                // Reached when ExecuteTestcase added no helper, for example when the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bResult = false;
            try
            {
                // All the checks are done by the shared helper. It receives the communication
                // object, the captured messages, the result object and the test case, and its
                // result object is read back afterwards.
                MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper objCommonTestCase = new CommonTCHelperMethods.MPP_PTX_FOD_RESPONSE_FO_PRESENT_Helper() { ObjComm = this.ObjComm, QIPktData = QIPktData, _testobj = testobj, _testCase = testCase, is5W_testcase = true };
                objCommonTestCase.ValidateSubTest();
                testobj = objCommonTestCase._testobj;
            }
            catch (Exception ex)
            {
                // Exceptions from the helper are only logged, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return bResult;
        }
    }
}

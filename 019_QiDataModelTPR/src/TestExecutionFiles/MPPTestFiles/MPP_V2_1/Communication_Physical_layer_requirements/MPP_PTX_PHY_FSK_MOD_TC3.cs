using QiDataResultsModel;
using TelroTraTPR;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QiDataModelTPR.TestExecutionFiles;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Communication_Physical_layer_requirements
{
    /// <summary>
    /// Automation class for test case MPP_PTX_PHY_FSK_MOD_TC3.
    /// </summary>
    ///  MPP_PTX_PHY_FSK_MOD_TC3 test case reference 
    /// <list type="bullet">
    /// <item>
    /// <description><b>specVersion:</b> V2_1</description>
    /// </item>
    /// <item>
    /// <description><b>PRU:</b> MPP_PTX_PHY_FSK_MOD_TC3</description>
    /// </item>
    /// </list>
    public class MPP_PTX_PHY_FSK_MOD_TC3 : TCExecutionAbstract
    {
        /// <inheritdoc/>
        public override void PreExecutionCheck()
        {
        }

        /// <inheritdoc/>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Execution steps specific to test case. Executes the test case MPP_PTX_PHY_FSK_MOD_TC3.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Always returns false; the outcome comes from the helper's validation.
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId, null);
		    if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilTypeToUse = CoilType.WPC_MPP;
                // The first argument 7 and the enum-derived sub-test ID are the only differences
                // from TC1's setup.
                ObjComm.startTestCase_MPP(7, coilTypeToUse, MPP_TestCase_Phase.MPPVerification_MPP6MW15, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, false);
                //Configure PRU plugin to select the MPP 2.1 PRU --6MW PRU,Configure DUT to provide 15W.
                ObjComm.Pol_UserInteractions(TestAction.Function, CoilType.DUTreportedMPP, true, true);
                //Place DUT on PTU and wait for complete occurance of Power transfer negotiation with PTU at 15W-Completion(approx 2 minutes).
                ObjComm.Pol_UserInteractions(TestAction.UserInput, coilTypeToUse);
                // Captured packets are collected even if the wait times out.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                //Get exchanged WPC packets from Tester between PRU and DUT.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_V2_1_COMM_P3_Sub, coilTypeToUse));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }

        /// <inheritdoc/>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            return retVal;
        }

        /// <inheritdoc/>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // Never set to true; the helper writes results to the test result object.
            bool retVal = false;

            try
            {
                //Pass the collected packets to the helper class for validation and UI MSG updates.
                MPP_PTX_PHY_FSK_MOD_TC3_Helper obj_MPP_PTX_PHY_FSK_MOD_TC3_Helper = new MPP_PTX_PHY_FSK_MOD_TC3_Helper() { ObjComm = ObjComm, QiPktData = qIvalidationhelpers[0], _testCase = testCase, _testobj = testCase.TestResultObject };
                obj_MPP_PTX_PHY_FSK_MOD_TC3_Helper.ValidateSubTest();
            }
            catch (System.Exception ex)
            {
                // Exceptions from the helper are only logged, and any partial results stay in
                // place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return retVal;
        }
    }
}

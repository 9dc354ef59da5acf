using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Cloak_Phase
{
    /// <summary>
    /// Test case that runs cloak-phase sequence 3 with the PTX_cloak_P940 coil and stores the
    /// captured messages. No sub-checks are defined for it.
    /// </summary>
    public class MPP_PTX_CPX_Cloak_25W_TC_3 : TCExecutionAbstract
    {
        /// <summary>
        /// This method will executed before test execution start
        /// </summary>
        public override void PreExecutionCheck()
        {
            return;
        }
        /// <summary>
        /// This method will execute while handshaking and start of test execution
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// This method will execute after test validation is over
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool termiantionflag = false;
            // The last argument evaluates to the decimal 223. Stop_Service below runs even when
            // the case is unselected.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(1M * 223));
            // If the case is not selected, the helper list stays empty, so ValidateTest reports
            // Not_Verified.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilTobeUsed = CoilType.PTX_cloak_P940;
                ObjComm.startTestCase_MPP_25W(3, coilTobeUsed, MPP_TestCase_Phase_25W.Power_Transfer_at_CPx_cloak_phase, true, true, null, 0, 0, false, true);

                //If Coil-B is used, Put RX back on TX
                ObjComm.Pol_UserInteractions(TestAction.Place_u_on_T, CoilType.Tester, true, true, false);

                //User places the coil
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_on_T, coilTobeUsed, true, true, false);

                //Waitfor Complete messages
                ObjComm.waitforvalidMsgs(10 * 60, 10, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                // Each run adds exactly one helper, and ValidateTest reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTobeUsed));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return termiantionflag; 
        }
        /// <summary>
        /// This method will execute after test execution is over
        /// </summary>
        public override bool ValidateTest()
        {
            bool termiantionflag = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Commits the result that ValidateSubTest left on the result object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotVerified);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return termiantionflag;
        }
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            // There are no sub-checks, so the top-level result is left as it is.
            return false;
        }
    }
}

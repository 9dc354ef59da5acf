using System.Collections.Generic;
using AppFrameWork;
using PacketModuleLib;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_CommProtocol_25W
{
    /// <summary>
    /// Test case that runs scripted sequence 9 with the PTX_P9025AC_REV1 coil in the BPP
    /// power-transfer phase and stores the captured messages. No sub-checks are defined for it.
    /// </summary>
    public class MPP_PTX_CPX_MISC_DPCALIB_TC1 : TCExecutionAbstract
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
            // The last argument evaluates to the decimal 223. Stop_Service runs at the end whether
            // or not the case is selected, so every Start_Service call has a matching stop.
            ObjComm.Start_Service(testCase.TestId, null, false, (int)(1M * 223));
            // If the case is not selected, the sequence is skipped and qIvalidationhelpers stays
            // empty, so ValidateTest reports Not_Verified.
            if (testCase.TestResultObject.m_IsSelected)
            {
                 CoilType coilTobeUsed = CoilType.PTX_P9025AC_REV1;
                ObjComm.startTestCase_MPP_25W(9, coilTobeUsed, MPP_TestCase_Phase_25W.Power_Transfer_at_BPP_Mode, true, true, null, 0, 0, false, true);

                //If Coil-B is used, Put RX back on TX
                ObjComm.Pol_UserInteractions(TestAction.Place_u_on_T, CoilType.Tester, true, true, false);

                //User places the coil
                ObjComm.Pol_UserInteractions(TestAction.Place_RX_on_T, coilTobeUsed, true, true, false);

                //Waitfor Complete messages
                ObjComm.waitforvalidMsgs(10 * 60, 10, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
              
                // Each run adds exactly one helper, and ValidateTest reads only index 0.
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
                // Writes the result again after sub-validation so that whatever ValidateSubTest
                // set on the result object is committed.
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
            // There are no sub-checks, so the top-level result stays as it was before this call.
            return false;
        }
    }
}

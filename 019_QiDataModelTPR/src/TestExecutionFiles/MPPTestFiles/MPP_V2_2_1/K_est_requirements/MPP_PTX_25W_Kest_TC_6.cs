/*
 * Runs negotiation-phase case 6 of the 25W MPP test on the Valmedex fixture, then grades what was
 * captured. ExecuteTestcase wraps its work in Start_Service and Stop_Service. Only when the result
 * object is selected does it start the case, prompt for placement and a coil change, wait for
 * messages and store one QIvalidationhelper in the shared qIvalidationhelpers list. ValidateTest
 * must run after that step, because it reads the first helper from that list.
 */
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.K_est_requirements
{
    /// <summary>
    /// Negotiation case 6 on the Valmedex fixture; it only captures messages, and its sub-test
    /// validation always returns false with no checks.
    /// </summary>
    public class MPP_PTX_25W_Kest_TC_6 : TCExecutionAbstract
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
            bool result = false;

            // Start_Service runs whether or not the case is selected, so the Stop_Service call
            // after the if block closes it on both paths.
            ObjComm.Start_Service(testCase.TestId, null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currentFixtureType = CoilType.Valmedex;
                ObjComm.startTestCase_MPP_25W(6, currentFixtureType, MPP_TestCase_Phase_25W.Negotiation, true, true, null, 0, 0, false, true);
                // Placement is prompted with the Valmedex_PTxInduction coil type; the coil change
                // then uses currentFixtureType, which is also the type stored with the captured
                // messages.
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Valmedex_PTxInduction, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Coil_Change, currentFixtureType, true, true);
                ObjComm.waitforvalidMsgs(10, CommonConstants.TEST_TIMEOUT_MILLISECONDS, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), vSubtestEnum, currentFixtureType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            // An empty list means ExecuteTestcase was skipped or stored nothing, so the test is
            // marked FAIL instead of being graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            return result;
        }
    }
}

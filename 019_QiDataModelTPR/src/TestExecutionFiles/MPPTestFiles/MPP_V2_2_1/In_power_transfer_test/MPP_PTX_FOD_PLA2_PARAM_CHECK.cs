/*
 * Captures an MPP power-transfer session with the RFD coil and stores the messages for validation.
 * ExecuteTestcase brackets the capture with Start_Service and Stop_Service and adds at most one
 * QIvalidationhelper. ValidateTest uses that helper or reports SKIPPED when none exists.
 */
using AppFrameWork;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.In_power_transfer_test
{
    public class MPP_PTX_FOD_PLA2_PARAM_CHECK : TCExecutionAbstract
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
            bool retsult = false;
            // Started before the selection check so that Stop_Service always pairs with it.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var c = CoilType.RFD;
                // Starts with the PowerTransferAndControlErrorPacket phase, unlike tests that
                // start at TestCaseStart.
                ObjComm.startTestCase_MPP_25W(7, c, MPP_TestCase_Phase_25W.PowerTransferAndControlErrorPacket);
                // The last argument here is false, which differs from the matching calls in the
                // MATEDQ calibration test.
                ObjComm.Pol_UserInteractions(TestAction.TxMated, CoilType.VOLTAGE_DET_PING, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PowerEfficiency, c, true, true, false);
                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unknown, c));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retsult;
        }

        public override bool ValidateTest()
        {
            bool fResult = false;
            // An unselected case adds no helper, so this branch fails and the result is SKIPPED.
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the result object holds after ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return fResult;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}

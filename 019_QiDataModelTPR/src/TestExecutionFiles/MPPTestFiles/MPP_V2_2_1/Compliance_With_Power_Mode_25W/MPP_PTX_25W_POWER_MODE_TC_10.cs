/*
 * Runs the 25W normal-operation sequence with count 10 on the DigitalPing_88mm coil and keeps the
 * captured messages in one QIvalidationhelper. ValidateTest needs that capture from
 * ExecuteTestcase and passes on only the first one. ValidateSubTest adds nothing and returns
 * false, so the final result is the existing TestResultObject result, or MethodError without a
 * capture.
 */
using System.Collections.Generic;
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Compliance_With_Power_Mode_25W
{
    public class MPP_PTX_25W_POWER_MODE_TC_10 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The stimulus comes on before PTx power. The service is stopped even for an unselected
        /// test, and false is always returned.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRes = false;
            ObjComm.Start_Service(testCase.TestId, null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                int iCnt = 10;
                CoilType currentStim = CoilType.DigitalPing_88mm;
                ObjComm.startTestCase_MPP_25W(iCnt, currentStim, MPP_TestCase_Phase_25W.Normal_Operation);

                ObjComm.Pol_UserInteractions(TestAction.StimulusON, CoilType.None, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PTX_PowerON, currentStim, true, true);

                ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PingPTx, currentStim));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return bRes;
        }

        /// <summary>
        /// A missing capture gives MethodError. Otherwise the current TestResult is fed back to
        /// UpdateTestResult. Always returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bTestPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0
                    ]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.
                    TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.
                    MethodError);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bTestPass;
        }

        /// <summary>
        /// Adds no subtest to testobj and always returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}

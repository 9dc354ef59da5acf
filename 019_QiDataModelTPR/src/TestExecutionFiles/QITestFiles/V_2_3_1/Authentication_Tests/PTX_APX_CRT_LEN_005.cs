/*
 * Runs the PTX_APX_CRT_LEN_005 check by handing execution to the V_2_2_1 driver of the same name
 * and validation to the shared PTX_APX_CRT_LEN_Helper, with a maximum packet length of 255.
 * ExecuteTestcase must run first, because ValidateTest reads the first entry of
 * qIvalidationhelpers.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Authentication_Tests
{
    public class PTX_APX_CRT_LEN_005 : TCExecutionAbstract
    {
        /// <summary>
        /// The earlier spec-version driver that performs the capture for this test case.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_005 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_005();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // The test case, communication object and helper list are assigned before the call,
            // because the older driver runs with whatever values it holds.
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }

        /// <summary>
        /// Validate the QiPktData and create a  test results.
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool retValue = false;
            // Only the first helper is validated. With none, a result already set to FAIL is kept
            // and any other result becomes inconclusive.
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateSubTest(testCase.TestResultObject,qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return retValue;
        }

        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper QiPktData)
        {
            bool retValue = false;
            // 255 is the length limit passed to the shared helper.
            int maximumPacketLngth = 255;
            var hlpr = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.CommonTCHelper.PTX_APX_CRT_LEN_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };
            // Helper exceptions are logged with the test case enum and method name and are not
            // rethrown.
            try
            {
                hlpr.ValidateSubTest(qITest, QiPktData, testCase, maximumPacketLngth);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestCaseEnum.ToString() + MethodBase.GetCurrentMethod().Name + ex);
            }
            return retValue;
        }

        /// <summary>
        /// Builds a StatusMessage over an empty element list.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            return new StatusMessage(statusMsgs, 1);
        }
    }
}

/*
 * Runs the PTX_APX_CRT_LEN_006 check by handing execution to the V_2_2_1 driver of the same name
 * and validation to the shared PTX_APX_CRT_LEN_Helper. It matches the 005 driver except that the
 * maximum packet length is 511. ExecuteTestcase must run before ValidateTest, which reads the
 * first entry of qIvalidationhelpers.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Reflection;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Authentication_Tests
{
    public class PTX_APX_CRT_LEN_006 : TCExecutionAbstract
    {
        /// <summary>
        /// The earlier spec-version driver that performs the capture for this test case.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_006 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_006();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            // These three values are set before delegating, because the older driver executes with
            // its own copies of the fields.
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
            // Only index 0 is validated. An empty list keeps an existing FAIL and marks anything
            // else inconclusive.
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
            // 511 is the length limit handed to the shared helper, in place of the 255 used by the
            // 005 driver.
            int maximumPacketLngth = 511;
            var hlpr = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.CommonTCHelper.PTX_APX_CRT_LEN_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };
            // Any exception from the helper is logged with the test case enum and method name and
            // is swallowed.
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
        /// Returns a StatusMessage with no elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            return new StatusMessage(statusMsgs, 1);
        }
    }
}

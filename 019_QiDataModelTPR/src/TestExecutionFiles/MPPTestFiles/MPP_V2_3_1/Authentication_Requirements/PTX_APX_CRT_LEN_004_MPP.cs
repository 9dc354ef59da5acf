/*
 * Runs a certificate-length authentication test by handing execution to a same-named test class
 * from the MPP namespace, then checking the captured packets with the shared
 * PTX_APX_CRT_LEN_004_MPP_Helper and a size value of 127. ValidateTest reads only the first entry
 * of qIvalidationhelpers and, when the list is empty, sets Error unless the result is already
 * FAIL.
 */
using AppFrameWork;
using System;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Authentication_Requirements
{
    public class PTX_APX_CRT_LEN_004_MPP : TCExecutionAbstract
    {

        #region Properties
        /// <summary>
        /// Inner test object that does the capture; ExecuteTestcase gives it this instance's test
        /// case, communication object and helper list before running it.
        /// </summary>
        QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements.PTX_APX_CRT_LEN_004_MPP testInstance = new QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Authentication_Requirements.PTX_APX_CRT_LEN_004_MPP();
        #endregion
        public PTX_APX_CRT_LEN_004_MPP()
        { }

        public override void PreExecutionCheck()
        {

        }
        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
           

            // Duplicate some properties to work around PTX_APX_CRT_LEN_004_MPP logic
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            testInstance.qIvalidationhelpers = qIvalidationhelpers;


            // The inner test's return value is passed back unchanged as this test's execution
            // status.
            return testInstance.ExecuteTestcase();
        }


        public override bool ValidateTest()
        {
            bool _validitystatus = false;

            // Only the first helper entry is validated; any further entries are ignored.
            if (qIvalidationhelpers.Count > 0)
            {
                _validitystatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies whatever result the sub-test left on the result object, committing it
                // through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An existing FAIL verdict is kept; any other state becomes Error with a rerun
                // message, because nothing was captured to judge.
                if (testCase.TestResultObject.TestResult != TestResult.FAIL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);

                }
            }

            return _validitystatus;
        }

        //multi coil
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool _validitystatus = false;

            // This size value is the only input that differs from the 005 and 006 classes, which
            // pass 255 and 511 to the same helper.
            int _authreqPayloadSize = 127;

            PTX_APX_CRT_LEN_004_MPP_Helper _apx_crt_len_mpp_Helper = new PTX_APX_CRT_LEN_004_MPP_Helper()
            {
                ObjComm = ObjComm,
                QiPktData = QiPktData
            };

            try
            {
                // The helper writes its verdicts through testobj and testCase; any value it
                // returns is not used here.
                _apx_crt_len_mpp_Helper.ValidateSubTest(testobj, QiPktData, testCase, _authreqPayloadSize);
            }
            catch (Exception ex)
            {
                // Exceptions from the helper are logged and swallowed, so testobj keeps whatever
                // the helper wrote before throwing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error,
                    testCase.TestCaseEnum.ToString() + " --> ValidateTest()" + ex?.ToString());
            }

            // Returns the initial false; the outcome is carried by the test result object, not by
            // this flag.
            return _validitystatus;
        }

    }
}

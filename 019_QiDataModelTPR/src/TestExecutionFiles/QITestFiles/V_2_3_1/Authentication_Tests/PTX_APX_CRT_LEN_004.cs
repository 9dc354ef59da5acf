/*
 * Runs the V_2_2_1 PTX_APX_CRT_LEN_004 test through a wrapped instance that receives this object's
 * test case, communication object and helper list. Validation then uses PTX_APX_CRT_LEN_Helper
 * with a timeout of 127.
 */
using System;
using AppFrameWork;
using System.Windows;
using System.Windows.Forms;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.CommonTCHelper;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Authentication_Tests
{
	public class PTX_APX_CRT_LEN_004 : TCExecutionAbstract
	{

		public override void PreExecutionCheck()
		{
		}

		public override bool PreValidationCheck()
		{
			//Pre validations. 
			//Add below return false when failed in any crucial steps
			//Add warning msg in the return object
			return true;            //All Validations succeeded!
		}

        /// <summary>
        /// The instance is created once per object, and its fields are reassigned on every
        /// ExecuteTestcase call, before the inner test runs.
        /// </summary>
        private QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_004 testInstance = new QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Authentication_Tests.PTX_APX_CRT_LEN_004();
        public override bool ExecuteTestcase()
        {
            testInstance.testCase = testCase;
            testInstance.ObjComm = ObjComm;
            // Handing over this object's list means helpers added by the inner run are the ones
            // ValidateTest reads afterwards.
            testInstance.qIvalidationhelpers = qIvalidationhelpers;
            return testInstance.ExecuteTestcase();
        }

		public override bool ValidateTest()
		{
			bool bRet = false;

			if (qIvalidationhelpers.Count > 0)
			{
				bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else if (testCase.TestResultObject.TestResult != TestResult.NotTested)
			{
				// RESERVED is set only for cases that ran; a NotTested result is left untouched.
				testCase.TestResultObject.UpdateTestResult(TestResult.RESERVED);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
			}
			return bRet;
		}

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
		{
			bool bRet = false;
			int ClockSequenceValidationTimeout = 127; 
			PTX_APX_CRT_LEN_Helper helper = new PTX_APX_CRT_LEN_Helper	
			{
				ObjComm = ObjComm,
				QiPktData = QiPktData
			};
			try
			{
				// The helper writes its checks into qITest itself; the method's own return value
				// stays false.
				helper.ValidateSubTest(qITest, QiPktData, testCase, ClockSequenceValidationTimeout);
			}
			catch (Exception ex)
			{
				// An exception is logged with the test enum and method name, and the partial
				// results remain.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Dump, testCase.TestCaseEnum + System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
			}

			return bRet;

		}
		//add status messages here 
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> status_list = new List<StatusMessageElement>();
			return new StatusMessage(status_list, 1);
		}


	}
}

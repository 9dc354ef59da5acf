/*
 * Runs an authentication test on an automotive coil with caching enabled only around the capture.
 * ExecuteTestcase selects the coil and starts the case. It then waits without user prompts and
 * stores messages from GetUpdatedMsgs_DRX002. Grading is passed to PTX_APX_DIG_DRX_002_Helper,
 * which writes straight into the case's top-level result object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Authentication_Tests
{
	internal class TEST_PTX_APX_DIG_DRX_002 : TCExecutionAbstract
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

		public override bool ExecuteTestcase()
		{
			bool bRet = false;
			ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

			if (testCase.TestResultObject.m_IsSelected)
			{
				// Coil selection and caching are set before StartTestCase_V_1_3, and caching is
				// switched off again only after the messages have been collected.
				ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.Automotive_WPC, false, true);
				ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
				ObjComm.StartTestCase_V_1_3(21, CoilType.Automotive_WPC, SectionID.Coil_Selection_Correct_Coil_Top, false, true, null, false, -1,
					true, 0, false, false, -1, QISpecVersion.v_2_2_3);
				// The empty StatusMessage means no packet prompts are shown during the
				// three-second wait.
				ObjComm.waitforvalidMsgs(3, 3000, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
				// Uses the DRX002-specific getter instead of the general Getupdatedmsgs.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.GetUpdatedMsgs_DRX002(), ComplianceSubtestEnum.NotSet, CoilType.Automotive_WPC));
				ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(false);
			}

			ObjComm.Stop_Service(testCase.TestId.ToString());
			return bRet;
		}

		public override bool ValidateTest()
		{
			bool bRet = false;
			try
			{
				if (qIvalidationhelpers.Count > 0)
				{
					// The top-level result is passed in directly, so the helper's checks attach to
					// it and not to a separate child node.
					QITestResult ndDRX002Result = testCase.TestResultObject;
					ValidateSubTest(ndDRX002Result, qIvalidationhelpers[0]);
				}
				else if (testCase.TestResultObject.TestResult != TestResult.NotTested)
				{
					// RESERVED is applied only when the case ran; unselected cases keep NotTested.
					testCase.TestResultObject.UpdateTestResult(TestResult.RESERVED);
					testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run",-1);

				}
			}
			catch (Exception ex)
			{
				// Failures here are logged at Error level, while ValidateSubTest logs at Dump
				// level.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
			}
			return bRet;
		}

		public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper QiPktData)
		{
			bool bRet = false;

			PTX_APX_DIG_DRX_002_Helper helper = new PTX_APX_DIG_DRX_002_Helper
			{
				ObjComm = ObjComm,
				QiPktData = QiPktData
			};
			try
			{
				
				// Any exception from the helper is caught below, so ValidateTest never sees it and
				// still returns false.
				helper.ValidateSubTest(qITest, QiPktData, testCase);
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Dump, testCase.TestCaseEnum + System.Reflection.MethodBase.GetCurrentMethod().Name + ex?.ToString());
			}

			return bRet;

		}
	}
}

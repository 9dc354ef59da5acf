/*
 * Runs 25 W MPP digital ping test case 7 on a QB coil. ExecuteTestcase starts the ping phase, has
 * the user remove and replace the coil, waits for messages and stores the capture as a validation
 * helper. ValidateTest then grades from the first stored helper, so the two must be called in that
 * order.
 */
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Digital_Ping
{	
	public class MPP_PTX_POW_25W_Digital_Ping_TC_7 : TCExecutionAbstract
	{
		public override void PreExecutionCheck ()
		{
			
		}
		
		public override bool PreValidationCheck ()
		{
			return true;
		}
		
		public override bool ExecuteTestcase ()
		{
			bool retVal =  false;
			ObjComm.Start_Service(testCase.TestId);
			
			// When the case is not selected nothing is captured, so ValidateTest takes its else
			// branch and reports INCON.
			if (testCase.TestResultObject.m_IsSelected) {
				AppFrameWork.CoilType qb = CoilType.QB;
				
				ObjComm.startTestCase_MPP_25W(7, qb, MPP_TestCase_Phase_25W.PING);
				ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UserRemoveCoil);
				ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.UserRePlaceCoil, qb);
				ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
				
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_PING_128, qb));
				
			}
			 ObjComm.Stop_Service(testCase.TestId);
			return retVal;
		}
		
		public override bool ValidateTest ()
		{
			bool retVal = false;	
			
			if (qIvalidationhelpers.Count > 0) {
				ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
			  testCase.TestResultObject.UpdateTestResult(TestResult.INCON);
			  testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
			}
			return retVal;
		}
		
		public override bool ValidateSubTest (QITestResult testobj,QIvalidationhelper QiPktData)
		{
			return false;
		}
	}
}

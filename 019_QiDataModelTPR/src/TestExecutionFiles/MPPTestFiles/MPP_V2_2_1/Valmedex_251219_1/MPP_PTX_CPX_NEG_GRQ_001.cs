/***
 *  @Description	:	Verify Power Transmitter ID data packet in 128kHz sequence and 360kHz sequence.
 * 	@Note			:	Replaces 180.1.5.2.1-NEGOTIATION-Power Request
 *	@Pre-Requisites	:	NA
*/

using System;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_2_1.Valmedex_251219_1
{
	/// <summary>
	/// Captures one negotiation run on the 25 W MPP path with a 529 mm transmitter coil and hands
	/// the version check to the shared helper, expecting major 2.0 and minor 2.0.
	/// </summary>
	public class MPP_PTX_CPX_NEG_GRQ_001 : TCExecutionAbstract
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
			bool blnReturn = false;
			// Stop_Service below runs whether or not the test is selected.
			ObjComm.Start_Service(testCase.TestId);

			if (testCase.TestResultObject.m_IsSelected)
			{
				CoilType coiltype = CoilType.TxCoil_529mm;
				// Setup 19 through startTestCase_MPP_25W with the extra true argument; the wait
				// below passes 600 as its second argument.
				ObjComm.startTestCase_MPP_25W(19, coiltype, MPP_TestCase_Phase_25W.Negotiation, true);
				ObjComm.Pol_UserInteractions(TestAction.MFGSelect, CoilType.RxCoil_529mm);
				ObjComm.Pol_UserInteractions(TestAction.PrimarySelect, coiltype);

				ObjComm.waitforvalidMsgs(10, 600, ObjComm.iFWmsupdateCount);
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coiltype));
			}

			ObjComm.Stop_Service(testCase.TestId);
			return blnReturn;
		}

		public override bool ValidateTest()
		{
			bool blnReturn = false;

			if (qIvalidationhelpers.Count > 0)
			{
				// Only the first stored capture is validated.
				ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
			}

			return blnReturn;
		}
		public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
		{
			bool blnReturn = false;

			try
			{
				// The helper compares the decoded versions for exact equality, so a packet that
				// reports 2.0 and 1.0 fails here.
				double expectedMajorVer = 2.0;
				double expectedMinorVer = 2.0;

				// The helper reads all six of these properties and adds both of its sub-results to
				// testobj itself.
				MPP_PTX_CPX_NEG_GRQ_001_Helper helper = new QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods.MPP_PTX_CPX_NEG_GRQ_001_Helper()
				{
					ObjComm = this.ObjComm,
					QIPktData = QiPktData,  
					_testobj = testobj,     
					_testCase = this.testCase,
					_expectedMajorVer = expectedMajorVer,
					_expectedMinorVer = expectedMinorVer
				};
				// The helper's boolean return is ignored, because its verdicts are already on
				// testobj.
				helper.ValidateSubTest();

				testobj = helper._testobj;

			}
			catch (Exception e)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + e);
			}


			return blnReturn;
		}
	}
}

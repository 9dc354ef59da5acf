/*
 * Checks the receiver's DSR replies to PTx_PowerCap packets during power transfer. ExecuteTestcase
 * stores one captured helper when the test is selected, and ValidateTest passes it to
 * ValidateSubtest, which delegates the packet checks to
 * ModuleHelperTPT.VerifyPowerReceiverResponse and adds the resulting subtest to the test's result
 * object.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;


namespace WelvoTra
{
	namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
	{
		public class PRX_CPX_POW_S11_DSR_035 : TCExecutionAbstract
		{
			public PRX_CPX_POW_S11_DSR_035()
			{

				ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
			}

			public override bool ExecuteTestcase()
			{
				bool returnValue = false;
				ObjComm.Start_Service(testCase.TestId);
				if (testCase.TestResultObject.m_IsSelected)
				{
					// Starts the power-transfer case with the arguments 18 and 1, then waits using
					// the ten-minute timing parameter.
					ObjComm.startTestCase_V201(SectionID_V201.S11_Power_Transfer, 18, 1);
					ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
					qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));
				}
				ObjComm.Stop_Service(testCase.TestId);
				return returnValue;
			}
			public override bool ValidateTest()
			{
				bool returnValue = false;
				try
				{
					// An empty list means nothing was captured, whether or not the test was
					// selected, and fails the test.
					if (qIvalidationhelpers.Count > 0)
					{
						ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);//This is just to get the validation message  
						testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
					}
					else
					{
						testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
						testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
					}
				}
				catch (Exception ex)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}",
											   MethodBase.GetCurrentMethod().Name, ex));
				}
				return returnValue;
			}

			/// <summary>
			/// Has no try block of its own: an exception thrown while verifying reaches the catch
			/// in ValidateTest, which logs it, and the subtest is then never added.
			/// </summary>
			public void ValidateSubtest(QITestResult testobj, QIvalidationhelper qiPktData)
			{
				QITestResult subtest_DSR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : verify DSR data packet For the first 10 Power Transmitter CAP data packets transmitted", 2);

				//Verify Power Receiver responds within 50ms from each Power Transmitter CAP data packet
				ModuleHelperTPT.VerifyPowerReceiverResponse(qiPktData, subtest_DSR, MsgType.PTx_PowerCap, MsgDecodedEnum.ADT_dataitem, 0, false, 50, 10, 0, MsgType.Renegotiate, DSR_Response.ACK);

				testCase.TestResultObject.AddTest(subtest_DSR);

			}

			public StatusMessage AddStatusMsgs()
			{
				List<StatusMessageElement> sub_Msgs = new List<StatusMessageElement>();
				return new StatusMessage(sub_Msgs, 1);
			}

			/// <summary>
			/// No pre-execution work; both checks report true and updateValidationHelper does
			/// nothing.
			/// </summary>
			public override void PreExecutionCheck()
			{
			}

			public override bool PreValidationCheck()
			{
				return true;
			}

			public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
			{
				return true;
			}

			public override void updateValidationHelper(List<QIvalidationhelper> grpMsgs)
			{
			}
		}
	}
}

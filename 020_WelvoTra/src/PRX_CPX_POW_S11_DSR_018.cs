/*
 * Checks the receiver's replies for one response pattern chosen by the test's enum value. The
 * constructor sets the phase flag and MPP_Helper.isMultipleCondition, ExecuteTestcase captures
 * messages for a window scaled by MPP_Helper.noOfTestCaseSel, and ValidateTest hands the captured
 * helper to ValidateSubtest. That method turns the enum value into a pattern number and an RP0
 * flag via GetRespectiveRequestField and passes both to
 * ModuleHelperTPT.VerifyPowerReceiverResponse.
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
		public class PRX_CPX_POW_S11_DSR_018 : TCExecutionAbstract
		{



			public PRX_CPX_POW_S11_DSR_018()
			{

				ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
				MPP_Helper.isMultipleCondition = true;
			}

			public override bool ExecuteTestcase()
			{
				bool returnValue = false;
				ObjComm.Start_Service(testCase.TestId);
				if (testCase.TestResultObject.m_IsSelected)
				{
					// Starts the power-transfer case with the argument 17 and
					// MPP_Helper.subTestId; with two selected cases the wait is twice the
					// ten-minute parameter.
					ObjComm.startTestCase_V201(SectionID_V201.S11_Power_Transfer, 17, MPP_Helper.subTestId);
					ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._10_MinutesDelay * MPP_Helper.noOfTestCaseSel, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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

			public StatusMessage AddStatusMsgs()
			{
				List<StatusMessageElement> sub_Msgs = new List<StatusMessageElement>();
				return new StatusMessage(sub_Msgs, 1);
			}

			/// <summary>
			/// The subtest goes onto testCase.TestResultObject, the same object ValidateTest passes
			/// as testobj; an exception is logged and leaves it unadded.
			/// </summary>
			void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
			{
				try
				{
					QITestResult subtest_DSR = new QITestResult(string.Format("{0} : Verify Power Receiver responds with a DSR/nd", testCase.TestDetailsfromSpecVersion._testID));

					var reqfield = GetRespectiveRequestField(testCase.TestCaseEnum);

					var rp = reqfield.Item1;
					var isRP0 = reqfield.Item2;

					// The pattern number and RP0 flag from the lookup are the only per-case
					// inputs; the other arguments are the same for every case.
					ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, subtest_DSR, MsgType.Response_Pattern, MsgDecodedEnum.SRQ_reqspec_ping, rp, isRP0, 50, 10);

					testCase.TestResultObject.AddTest(subtest_DSR);
				}
				catch (Exception ex)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}",
											   MethodBase.GetCurrentMethod().Name, ex));
				}
			}

			(int, bool) GetRespectiveRequestField(ComplianceTestEnum testEnum)
			{

				// An enum value with no matching case returns (0, false).
				var rp = 0;
				var isRP0 = false;

				// rp1 to rp3 map to 1, 3 and 4, and rp4 to rp13 map to 6 through 15 in order, so
				// rp7 gives 9; no case produces 2 or 5.
				switch (testEnum)
				{
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp1:
						rp = 1;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp2:
						rp = 3;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp3:
						rp = 4;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp4:
						rp = 6;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp5:
						rp = 7;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp6:
						rp = 8;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp7:
						rp = 9;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp8:
						rp = 10;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp9:
						rp = 11;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp10:
						rp = 12;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp11:
						rp = 13;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp12:
						rp = 14;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp13:
						rp = 15;
						break;

					// rp14 and the three rp0 variants leave the number at 0 and set only the RP0
					// flag.
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp14:
						isRP0 = true;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp0_NoSCPN_RCVD:
						isRP0 = true;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp0_UncoordinatedPower_RCVD:
						isRP0 = true;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_018_rp0_UncoordinatedTime_RCVD:
						isRP0 = true;
						break;

				}
				return (rp, isRP0);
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

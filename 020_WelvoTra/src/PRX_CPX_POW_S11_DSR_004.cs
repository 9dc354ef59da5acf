/*
 * Checks how the receiver answers the ADT packets of one request pattern chosen by the test's enum
 * value. The constructor sets two shared flags, ExecuteTestcase captures messages for a window
 * scaled by the number of selected cases, and ValidateTest passes the captured helper to
 * ValidateSubtest. That method maps the enum value to a message type through
 * GetRespectiveRequestField, leaves the packet checks to
 * ModuleHelperTPT.VerifyPowerReceiverResponse and then adds the resulting subtest.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.ExtensionMethods;
using static AppFrameWork.StaticHelpers;

namespace WelvoTra
{
	namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
	{
		public class PRX_CPX_POW_S11_DSR_004 : TCExecutionAbstract
		{
			public PRX_CPX_POW_S11_DSR_004()
			{
				ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
				// Sets MPP_Helper.isMultipleCondition alongside the phase flag; ExecuteTestcase
				// then reads MPP_Helper.subTestId and MPP_Helper.noOfTestCaseSel.
				MPP_Helper.isMultipleCondition = true;
			}

			public override bool ExecuteTestcase()
			{
				bool returnValue = false;
				ObjComm.Start_Service(testCase.TestId);
				if (testCase.TestResultObject.m_IsSelected)
				{
					ObjComm.startTestCase_V201(SectionID_V201.S11_Power_Transfer, 16, MPP_Helper.subTestId);
					// The wait grows with the number of selected cases: three selected cases give
					// three times the ten-minute parameter.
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
					// An empty list means no capture was stored, which is recorded as FAIL.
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
			/// ValidateTest passes testCase.TestResultObject as testobj, so adding the subtest
			/// straight to that object reaches the same result. The subtest is added whatever
			/// VerifyPowerReceiverResponse recorded; only an exception keeps it out.
			/// </summary>
			void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
			{
				try
				{
					QITestResult subtest_DSR = new QITestResult(string.Format("{0} : Verify Power Receiver responds with a DSR/nd", testCase.TestDetailsfromSpecVersion._testID));

					//Verify Power Receiver responds within 50ms from each ADT/xxx data packet

					var reqfield = GetRespectiveRequestField(testCase.TestCaseEnum);

					var rp = reqfield.Item1;
					var msgtype = reqfield.Item2;

					// The looked-up message type selects which packets are checked; the other
					// arguments are the same for every case.
					ModuleHelperTPT.VerifyPowerReceiverResponse(QiPktData, subtest_DSR, msgtype, MsgDecodedEnum.ADT_dataitem, 0, false, 50, 10);

					testCase.TestResultObject.AddTest(subtest_DSR);
				}
				catch (Exception ex)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}",
											   MethodBase.GetCurrentMethod().Name, ex));
				}
			}

			(string, MsgType) GetRespectiveRequestField(ComplianceTestEnum testEnum)
			{

				// Returned as they stand when the enum value matches no case: an empty label and
				// MsgType.Invalid.
				var rp = string.Empty;
				var msgtype = MsgType.Invalid;

				// Cases rp1 to rp14 pair with ADT_RP1 to ADT_RP14; odd rp numbers take an "e"
				// label and even ones an "o", with the digit rising every two cases, so rp5 gives
				// ADT/3e and rp6 gives ADT/3o.
				switch (testEnum)
				{
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp1: //ADT/1e	
						rp = "ADT/1e";
						msgtype = MsgType.ADT_RP1;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp2: //ADT/1o
						rp = "ADT/1o";
						msgtype = MsgType.ADT_RP2;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp3: //ADT/2e
						rp = "ADT/2e";
						msgtype = MsgType.ADT_RP3;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp4: //ADT/2o
						rp = "ADT/2o";
						msgtype = MsgType.ADT_RP4;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp5: //ADT/3e
						rp = "ADT/3e";
						msgtype = MsgType.ADT_RP5;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp6: //ADT/3o
						rp = "ADT/3o";
						msgtype = MsgType.ADT_RP6;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp7: //ADT/4e	
						rp = "ADT/4e";
						msgtype = MsgType.ADT_RP7;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp8: //ADT/4o
						rp = "ADT/4o";
						msgtype = MsgType.ADT_RP8;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp9: //ADT/5e
						rp = "ADT/5e";
						msgtype = MsgType.ADT_RP9;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp10: //ADT/5o
						rp = "ADT/5o";
						msgtype = MsgType.ADT_RP10;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp11: //ADT/6e
						rp = "ADT/6e";
						msgtype = MsgType.ADT_RP11;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp12: //ADT/6o
						rp = "ADT/6o";
						msgtype = MsgType.ADT_RP12;
						break;
					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp13: //ADT/7e
						rp = "ADT/7e";
						msgtype = MsgType.ADT_RP13;
						break;

					case ComplianceTestEnum.PRX_CPX_POW_S11_DSR_004_rp14: //ADT/7o
						rp = "ADT/7o";
						msgtype = MsgType.ADT_RP14;
						break;

				}
				return (rp, msgtype);
			}

			/// <summary>
			/// No pre-execution work; both checks report true and updateValidationHelper leaves the
			/// list as it is.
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

/*
 * Runs a second authentication challenge test that matches PTX_APX_CRT_IRE_CHA_001 step for step,
 * except for one argument passed to StartTestCase_V_1_3 in the non-MPP setup. ExecuteTestcase
 * confirms authentication support from the ESDF configuration or from an operator prompt, skips
 * with NA when four coil slots are listed, drives the tester, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest runs after it and grades the first stored helper.
 * ValidateSubTest expects the PTx to answer the tester's challenge with an ERROR message whose
 * error code is 1. The isExecutionskipped field carries the skip decision from execution into
 * validation.
 */
using System;
using System.Collections.Generic;

using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR
{
	namespace TestExecutionFiles
	{
		namespace QITestFiles.V_2_1.Authentication_Tests
		{
			public class PTX_APX_CRT_IRE_CHA_002 : TCExecutionAbstract
			{
				#region Execution
				public override void PreExecutionCheck()
				{

				}
				public override bool PreValidationCheck()
				{


					return true;
				}
				/// <summary>
				/// True only after the full-pad early return. It stops ValidateTest from turning
				/// that NA into Unable_to_Complete.
				/// </summary>
				bool isExecutionskipped = false;
				public override bool ExecuteTestcase()
				{
					bool status = false;
					// A true ESDF value runs the test without asking. Otherwise only a Yes from
					// the operator prompt lets it run.
					bool dialogresult = AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<bool>(ESDFElement.AUTH_AND_ENCRYPTION_SUPPORTED, null);
					System.Windows.Forms.DialogResult dialogstatus = System.Windows.Forms.DialogResult.None;
					if (!dialogresult)
					{
						dialogstatus = FWAppObj.FWHost.ShowMessage("Does PTx supports Authentication?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly, true, null, false, -1, false, "");
						if (dialogstatus == System.Windows.Forms.DialogResult.Yes)
							dialogresult = true;
					}
					if (dialogresult)
					{
						if (testCase.TestResultObject.m_IsSelected)
						{
							int pad_slot_index;
							List<string> populatedSlots = new List<string>();
							// With four slots listed, the case is marked NA and returns before any
							// service is started, so the later Stop_Service is also skipped.
							if (AppController.projectConfiguration.EsdfConfigurationModel.TryExtractEsdfValue<List<string>>(ESDFElement.ACTIVE_TX_COIL_SLOTS_AFTER_REMOVAL, out populatedSlots, null) && populatedSlots.Count == 4)
							{
								testCase.TestResultObject.UpdateTestDesc("Power Transmitter has all slots populated", -1);
								testCase.TestResultObject.UpdateTestResult(TestResult.NA);
								isExecutionskipped = true;
								return false;
							}
							// The slot chosen here is passed to the authentication field
							// configuration in both branches.
							pad_slot_index = ObjComm.objhelper.SelectUnpopulatedSlot();
							ObjComm.Start_Service(testCase.TestId, null, false, 223);
							// In MPP_TPR mode the MPP coil, the V2_0 field setup and caching are
							// used. Other modes select the Z1 coil and use the plain field setup.
							if (FWAppObj.FWHost.AppMode == AppModule.MPP_TPR)
							{
								CoilType mppCoilType = CoilType.MPP_POWER_CLASS_2AND3_COILB;
								ObjComm.startTestCase_MPP(15, mppCoilType, MPP_TestCase_Phase.CommunicationAndControl, true, true, null, 0, 0, false, true, -1);

								ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration_V2_0(MsgDecodedEnum.INCORRECT_PACKET_SIZE, pad_slot_index);
								ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.EnableCaching(true);
								// The operator first runs with the EPPa coil and is then asked to
								// adjust to the branch's coil. Messages are captured only after
								// both steps.
								ObjComm.Pol_UserInteractions(TestAction.RunTest, CoilType.TX_COIL_A4WP_X1_EPPa, true, true, false);
								ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, mppCoilType, true, true, false);
								// Builds its status message inline with an empty element list and
								// 0, instead of calling AddStatusMsgs.
								ObjComm.waitforvalidMsgs(30, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
								// ValidateTest grades only what is added here. An empty list leads
								// to Unable_to_Complete.
								qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, mppCoilType));
							}
							else
							{
								ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.CoilSelection(CoilType.TX_COIL_A4WP_Z1, false, true);
								ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.AuthenticationFieldsConfiguration(MsgDecodedEnum.RECEIVED_CONFIGURATION_PACKET_MANUFACTURER_CODE, pad_slot_index);
								// Passes 2 where PTX_APX_CRT_IRE_CHA_001 passes 1; every other
								// argument matches.
								ObjComm.StartTestCase_V_1_3(10, CoilType.TX_COIL_A4WP_Z1, SectionID.control, false, true, null, false, -1, true, 0, false, false, 2, QISpecVersion.V_2_1);
								ObjComm.Pol_UserInteractions(TestAction.RunTest, CoilType.TX_COIL_A4WP_X1_EPPa, true, true, false);
								ObjComm.WaitFor(500, null, false, 0, null, false);// delay to allow the DUT to open the control phase with EPP coil
								ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.TX_COIL_A4WP_Z1, true, true, false);
								// Waits up to the shared ten-minute timing value with the status
								// message from AddStatusMsgs.
								ObjComm.waitforvalidMsgs(30, ObjComm.QITimingParameters._10_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
								qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX_COIL_A4WP_Z1));
							}
						}

						// Stops the service after either branch, and also when the case is not
						// selected.
						ObjComm.Stop_Service(testCase.TestId, null, false);
					}
					else
					{
						// Reached when neither the ESDF value nor the operator confirmed support.
						// ValidateTest keeps this FAIL.
						testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to PTx's supporting Authentication", -1);
						testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
					}
					return status;
				}
				#endregion
				#region Validation
				public override bool ValidateTest()
				{
					bool status = false;
					// Grades the first stored helper only.
					if (qIvalidationhelpers.Count > 0)
					{
						status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
						// Re-applies the object's own result through UpdateTestResult once the
						// sub-results are in.
						testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
					}
					else if (testCase.TestResultObject.TestResult != TestResult.FAIL && isExecutionskipped == false)
					{
						// Applies only when nothing was captured, the result is not FAIL and the
						// run was not skipped, so earlier FAIL and NA outcomes remain.
						testCase.TestResultObject.UpdateTestResult(TestResult.Unable_to_Complete);
						testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
					}
					return status;
				}
				public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
				{
					bool status = false;
					QITestResult verifyChallenge = new QITestResult("Verify Response of CHALLENGE", 1);
					QITestResult verifyErrorCode = new QITestResult("Verify ERROR CODE", 2);
					try
					{
						// Reads the stream server's shared authentication list; the
						// qIvalidationhelper argument is not consulted.
						List<AuthMsg> AuthMsgList = ObjComm.m_StrmSrv.AuthMsgList;
						// Looks for the first message of type V1mAuthenticationChallenge, the same
						// type PTX_APX_CRT_IRE_CHA_001 looks for. Find yields null when none
						// exists.
						var objV2mAuthenticationChallenge = AuthMsgList.Find(x => x.AuthMsgType == AuthenticationMsgType.V1mAuthenticationChallenge);

						if (objV2mAuthenticationChallenge != null)
						{
							// A null reply or a reply of any type other than ERROR fails the
							// challenge check. Only an ERROR reply leads on to the error-code
							// check.
							var objerrResponse = ObjComm.objhelper.GetAuthMsgResponse(AuthMsgList, objV2mAuthenticationChallenge);
							if (objerrResponse != null)
							{
								if (objerrResponse.AuthMsgType == AuthenticationMsgType.ERROR)
								{
									verifyChallenge.UpdateTestResult(TestResult.PASS);
									verifyChallenge.UpdateTestDesc("PTx initiated Error response for CHALLENGE", -1);
									qITest.AddTest(verifyChallenge, true);
									verifyErrorCode.UpdateTestResult(TestResult.PASS);
									// Example: DecodedVal 1 leaves PASS and the "set to 0x01"
									// description. A value such as 0 sets FAIL with the "not set"
									// description.
									if (objerrResponse.msgElements.GetMsgElement(MsgDecodedEnum.Error_Code).DecodedVal != 1)
									{
										verifyErrorCode.TestResult = TestResult.FAIL;
										verifyErrorCode.UpdateTestDesc("Error code not set to 0x01", -1);
									}
									if (verifyErrorCode.TestResult == TestResult.PASS)
										verifyErrorCode.UpdateTestDesc("Error code set to 0x01", -1);
									qITest.AddTest(verifyErrorCode, true);
								}
								else
								{
									verifyChallenge.UpdateTestResult(TestResult.FAIL);
									verifyChallenge.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
									qITest.AddTest(verifyChallenge, true);
								}
							}

							else
							{
								verifyChallenge.UpdateTestResult(TestResult.FAIL);
								verifyChallenge.UpdateTestDesc("PTx unable to initiate Error response for CHALLENGE", -1);
								qITest.AddTest(verifyChallenge, true);
							}
						}
						else
						{
							// No challenge found gives Unable_to_Complete, not FAIL, because the
							// PTx was never challenged.
							verifyChallenge.UpdateTestResult(TestResult.Unable_to_Complete);
							verifyChallenge.UpdateTestDesc("Tester unable to initiate CHALLENGE", -1);
							qITest.AddTest(verifyChallenge, true);
						}

					}
					catch (Exception ex)
					{
						// Exceptions are only logged; results already added remain in qITest.
						AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum + " --> ValidateTest()" + ex);
					}
					return status;
				}
				/// <summary>
				/// Supplies the status message for the non-MPP wait: an empty element list and a
				/// value of 1.
				/// </summary>
				public StatusMessage AddStatusMsgs()
				{
					List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
					return new StatusMessage(statusMessageElements, 1);
				}
				#endregion

			}
		}
	}
}

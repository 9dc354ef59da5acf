/*
 * Runs one negotiation-phase test and grades the SRQ/rep values the tester logged. ExecuteTestcase
 * brackets a capture between Start_Service and Stop_Service and, only when the test is selected,
 * appends the decoded messages to qIvalidationhelpers as one QIvalidationhelper. ValidateTest
 * later reads element 0 of that list and passes it to the three-argument ValidateTest overload,
 * which adds at most one subtest to the test's result object. Execution must come first, since
 * validating an empty list records a FAIL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;


namespace WelvoTra
{
	namespace TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
	{
		public class PRX_CPX_NEG_S07_REP_001 : TCExecutionAbstract
		{
			public PRX_CPX_NEG_S07_REP_001()
			{


				// Sets ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck when the object is
				// constructed, before either execution or validation runs.
				ModuleHelperTPT.testSpecificPhaseCheck.negPhaseCheck = true;
			}

			public override bool ExecuteTestcase()
			{
				bool returnValue = false;
				// Stop_Service below runs whether or not the test is selected, so every start is
				// paired with a stop.
				ObjComm.Start_Service(testCase.TestId);
				if (testCase.TestResultObject.m_IsSelected)
				{
					ObjComm.startTestCase_V201(SectionID_V201.S2_Negotiation, 3, 1);

					ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

					//update the result helpers from modified msg field
					qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), testCase.TestResultObject.TestCoilType));


				}
				ObjComm.Stop_Service(testCase.TestId);
				// returnValue is never changed here; the outcome is passed on through
				// qIvalidationhelpers for ValidateTest.
				return returnValue;
			}

			public override bool ValidateTest()
			{
				bool returnValue = false;


				// An empty list means nothing was captured, which includes an unselected test, and
				// is recorded as FAIL with a setup hint.
				if (qIvalidationhelpers.Count > 0)
				{
					returnValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

					testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
				}
				else
				{
					testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
					testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
				}




				return returnValue;
			}

			/// <summary>
			/// Finds the first Specific_Request whose SRQ_reqspec_ping decodes to 5, takes the
			/// phase holding it and checks SRQ_rep_packet on the value-5 requests of that phase. No
			/// subtest is added when no phase holds that request or when the time filter leaves
			/// nothing; exceptions are logged and swallowed.
			/// </summary>
			public bool ValidateTest(QITestResult testobj, QIvalidationhelper QiPktData)
			{
				bool returnValue = false;
				QITestResult subtest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Re-ping Value in SRQ/rep data packet");

				try
				{


					var srq_rep = QiPktData.qIMsgs.Find(x => (x.msgType == MsgType.Specific_Request && ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.SRQ_reqspec_ping).DecodedVal == 5));

					if (srq_rep != null)
					{
						var qiphase = QiPktData.QIPhaseControl.FirstOrDefault(item => item.qIMsgs.Contains(srq_rep));
						if (qiphase != null)
						{

							// If the phase also has a request whose ping field decodes to 0, only
							// value-5 requests starting before the first such one in the list are
							// kept; with value-5 requests at 1 s, 2 s and 4 s and a value-0
							// request at 3 s, the first two remain.
							var srq_en = qiphase.qIMsgs.Find(x => (x.msgType == MsgType.Specific_Request && ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.SRQ_reqspec_ping).DecodedVal == 0));
							var srqs_rep = srq_en != null ?
										   qiphase.qIMsgs.FindAll(x => (x.msgType == MsgType.Specific_Request
																		&& ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.SRQ_reqspec_ping).DecodedVal == 5
																		&& x.dStartTime < srq_en.dStartTime))
										 : qiphase.qIMsgs.FindAll(x => (x.msgType == MsgType.Specific_Request
																		&& ExtensionMethods.GetMsgElement(x.iMsgElements, MsgDecodedEnum.SRQ_reqspec_ping).DecodedVal == 5));

							if (srqs_rep.Count > 0)
							{
								ObjComm.objhelper.UpdateTestResultswithMapping(subtest, srqs_rep.First().GlobalPktIndex, srqs_rep.First().dStartTime, srqs_rep.Last().dStopTick);

								foreach (var item in srqs_rep)
								{

									// The first request whose SRQ_rep_packet decodes to 0 turns
									// the subtest into a Warning, adds it and ends the loop; the
									// result is then not PASS, so the block after the loop does
									// not add it again.
									if (ExtensionMethods.GetMsgElement(item.iMsgElements, MsgDecodedEnum.SRQ_rep_packet).DecodedVal == 0)
									{
										subtest.UpdateTestResult(TestResult.Warning);
										ObjComm.objhelper.UpdateTestResultswithMapping(subtest, item, "TPT logged Re-ping value in SRQ/rep data packet as Zero");
										testobj.AddTest(subtest);
										break;
									}
									else
									{
										subtest.UpdateTestResult(TestResult.PASS);
									}

								}
								if (subtest.TestResult == TestResult.PASS)
								{
									subtest.UpdateTestDesc("TPT logged all Re-ping delay values of SRQ/rep data packets are 1 or higher");
									testobj.AddTest(subtest);
								}
							}
						}
					}
					else
					{
						// No value-5 request was logged at all: reaching a Power_transfer_Phase is
						// a PASS mapped across that phase's messages, while no such phase is a
						// FAIL.
						var sqq_rep = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Power_transfer_Phase);
						if (sqq_rep != null)
						{
							subtest.UpdateTestResult(TestResult.PASS);
							ObjComm.objhelper.UpdateTestResultswithMapping(subtest, sqq_rep.qIMsgs.First().GlobalPktIndex, sqq_rep.qIMsgs.First().dStartTime, sqq_rep.qIMsgs.Last().dStopTime, "The TPT has not logged an SRQ/rep data packet");
						}
						else
						{
							subtest.UpdateTestResult(TestResult.FAIL);
							subtest.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
						}
						testobj.AddTest(subtest);
					}
				}
				catch (Exception ex)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));


				}
				return returnValue;
			}

			public StatusMessage AddStatusMsgs()
			{
				List<StatusMessageElement> sub_Msgs = new List<StatusMessageElement>();
				return new StatusMessage(sub_Msgs, 1);
			}

			/// <summary>
			/// The remaining overrides do no test-specific work: both checks report true and
			/// updateValidationHelper leaves the list as it is.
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

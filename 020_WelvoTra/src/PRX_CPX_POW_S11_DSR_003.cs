/*
 * Runs a power-transfer test and grades the DSR data packets the receiver sent. ExecuteTestcase
 * captures messages between Start_Service and Stop_Service into qIvalidationhelpers, and
 * ValidateTest hands element 0 to ValidateSubtest. That method adds up to two subtests to the
 * result object: one on how many DSR packets were logged and one on the response value inside each
 * kept packet. An empty helper list, or no Control_Error packet in the capture, fails the whole
 * test instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;

namespace WelvoTra
{
	namespace TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
	{
		public class PRX_CPX_POW_S11_DSR_003 : TCExecutionAbstract
		{

			public PRX_CPX_POW_S11_DSR_003()
			{
				ModuleHelperTPT.testSpecificPhaseCheck.pTPhaseCheck = true;
			}

			public override bool ExecuteTestcase()
			{
				bool returnValue = false;
				ObjComm.Start_Service(testCase.TestId);
				if (testCase.TestResultObject.m_IsSelected)
				{
					// Starts the power-transfer case with the arguments 15 and 1, then waits using
					// the ten-minute timing parameter.
					ObjComm.startTestCase_V201(SectionID_V201.S11_Power_Transfer, 15, 1);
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

			public void ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
			{
				QITestResult subtest_DSR = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PRx sent 40 DSR data packets");
				QITestResult subtest_DSR_Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify DSR is in the set ( DSR/ack, DSR/nak, DSR/nd, DSR/poll )");

				try
				{
					// Thresholds: the first 40 DSR packets are graded, and more than 200 response
					// patterns without reaching 40 turns the shortfall from Warning into FAIL.
					int retryCount = 200;
					int nonresponsecount = 0;
					int noDSRtosendminimum = 40;
					// Without a Control_Error packet from GetExpectedQIMessage the parent test is
					// failed directly and no subtest is added.
					QIMsg Control_error = ObjComm.objhelper.GetExpectedQIMessage(QiPktData.qIMsgs, MsgType.Control_Error, MsgDecodedEnum.ChargeStatus, -1);
					if (Control_error != null)
					{

						// Cutoff for the DSR search: the start of the first firmware assertion
						// message with type code 4066 after that Control_Error packet, or, when
						// there is none, the stop time of the last captured message.
						iMsg ShutDown =QiPktData.FWassersionMsgs.Find(x=>(int)x.msgType==4066 && x.dStartTime >Control_error.dStartTime);
						
						// There is a possibility that the TPT doesn't log 40 DSR in the same section before UUT falls silently
						// so taking that as 40 from all the msgs present from this
						var dsrs = QiPktData.qIMsgs.FindAll(x => x.msgCategory == MsgCategory.Data && x.msgType == MsgType.Data_Stream_Response 
																	&& x.dStopTime <= (ShutDown == null ?  QiPktData.allmgs.Last().dStopTime :ShutDown.dStartTime)) ?? new List<QIMsg>();
						
						if (dsrs.Count > 0)
						{
							// With 40 or more packets only the first 40 are kept; with fewer the
							// verdict depends on the response-pattern count, so 35 DSRs with 250
							// patterns gives FAIL while 35 DSRs with 150 patterns gives Warning.
							if (dsrs.Count >= noDSRtosendminimum)
							{
								dsrs = dsrs.Take(noDSRtosendminimum).ToList();
								subtest_DSR.UpdateTestResult(TestResult.PASS);
							}
							else
							{
								var respattern = ObjComm.objhelper.FilterRP0ResponsePattern(QiPktData.qIMsgs, subtest_DSR);
								// A null pattern list makes this comparison false, so it falls to
								// the Warning branch.
								if (respattern?.Count > retryCount)
								{
									subtest_DSR.UpdateTestResult(TestResult.FAIL);
									subtest_DSR.UpdateTestDesc("TPT failed to log minimum of 40 DSR. \n " + string.Format("Even after waiting for more than {0} response patterns", retryCount));
								}
								else
								{
									subtest_DSR.UpdateTestResult(TestResult.Warning);
									subtest_DSR.UpdateTestDesc("TPT failed to log 40 DSR data packets");
								}
							}
							// Set in every branch, so the description also reports how many
							// packets were kept, at most 40.
							subtest_DSR.UpdateTestDesc(string.Format("TPT logged first {0} DSR data packets", dsrs.Count));
							ObjComm.objhelper.UpdateTestResultswithMapping(subtest_DSR, dsrs?.FirstOrDefault()?.GlobalPktIndex ?? 0, dsrs?.FirstOrDefault()?.dStartTime ?? 0, dsrs?.LastOrDefault()?.dStopTime ?? 0);

							testobj.AddTest(subtest_DSR);

							//To validate DSR responses

							foreach (QIMsg Qimg in dsrs)
							{
								// Packets without a DSR_response element are skipped and neither
								// pass nor add to the count.
								QIMsgElement iMsgElement = ExtensionMethods.GetMsgElement(Qimg.iMsgElements, MsgDecodedEnum.DSR_response);
								if (iMsgElement != null)
								{
									switch (iMsgElement.ParamValue)
									{
										case (int)DSRData.DSR_response.ack:
										case (int)DSRData.DSR_response.nak:
										case (int)DSRData.DSR_response.poll:
										case (int)DSRData.DSR_response.nd:
											subtest_DSR_Response.UpdateTestResult(TestResult.PASS);
											break;
										// Any other response value raises nonresponsecount and
										// maps a Warning to that packet, with its start time in
										// seconds.
										default:
										{
											nonresponsecount++;
											subtest_DSR_Response.UpdateTestResult(TestResult.Warning);
											ObjComm.objhelper.UpdateTestResultswithMapping(subtest_DSR_Response, Qimg, "UUT sent DSR/" + iMsgElement.ElementDes + " at " + StaticHelpers.FormatTime(Qimg.dStartTime, Units.SECONDS));
										}
										break;
									}
								}
							}
							// Only when no packet held an outside value is the subtest mapped as
							// PASS across the whole kept span.
							if (nonresponsecount == 0)
							{
								subtest_DSR_Response.UpdateTestResult(TestResult.PASS);
								ObjComm.objhelper.UpdateTestResultswithMapping(subtest_DSR_Response, dsrs.First().GlobalPktIndex, dsrs.First().dStartTime, dsrs.Last().dStopTime, "PRx sent DSR in a set of {DSR/poll, DSR/ack, DSR/nak, DSR/nd}");
							}
							testobj.AddTest(subtest_DSR_Response);
						}
						else
						{
							// No DSR packet ended by the cutoff, so only the count subtest is
							// added, as FAIL.
							subtest_DSR.UpdateTestResult(TestResult.FAIL);
							subtest_DSR.UpdateTestDesc("TPT failed to log DSR data packets");
							testobj.AddTest(subtest_DSR);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.FAIL);
						testobj.UpdateTestDesc("Tester failed to enter power transfer phase, verify the setup and rerun");
					}
				}
				catch (Exception ex)
				{
					// Errors are logged in Release mode and swallowed; subtests not yet added are
					// not recorded.
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, StaticHelpers.GetCurrentClassMethodName(ex));
				}


			}

			public StatusMessage AddStatusMsgs()
			{
				List<StatusMessageElement> sub_Msgs = new List<StatusMessageElement>();
				return new StatusMessage(sub_Msgs, 1);
			}

			/// <summary>
			/// Remaining overrides do no test-specific work.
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

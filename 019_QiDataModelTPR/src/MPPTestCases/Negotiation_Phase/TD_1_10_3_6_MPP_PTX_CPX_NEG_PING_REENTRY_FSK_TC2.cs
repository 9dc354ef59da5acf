/*
 * Runs one MPP negotiation-phase test on the PTX coil and then grades the captured traffic.
 * ExecuteTestcase starts the tester service and, if the test is selected, sets up test case 6,
 * removes the static PRU and applies the PTX coil. It then waits for messages and stores the
 * capture as one QIvalidationhelper. ValidateTest hands the first stored capture to
 * ValidateSubtest, which walks the phases in order: 128kHz power transfer, identification,
 * negotiation and a second identification phase. Each phase search starts from the index of the
 * phase found before it, so the first missing phase ends the chain with its reason recorded.
 * Outcomes live in TestResultObject, since every method here returns false.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{	
	public class TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC2 : iTestCase
	{
		public TestCaseDetails testCase { get => testObj; set => testObj = value; }		
		public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
		public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
		#region Variable Declaration
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		#endregion
		public TD_1_10_3_6_MPP_PTX_CPX_NEG_PING_REENTRY_FSK_TC2()
		{
			// The comm object comes from GetTesterCommCfgObject. The helper list starts empty, so
			// ValidateTest reports Unavailable unless ExecuteTestcase added a capture.
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}
		public bool ExecuteTestcase()
		{
			bool bRetVal = false;
			// Start_Service and Stop_Service run whether or not the test is selected. An
			// unselected test adds no capture, which sends ValidateTest to its Unavailable branch.
			ObjComm.Start_Service(testCase.TestId);
			if (testCase.TestResultObject.m_IsSelected)
			{
				var coil = CoilType.PTX;
				ObjComm.startTestCase_MPP(6, coil, MPP_TestCase_Phase.Negotiation_Phase);
				// 128kHz Power Transfer Phase
				ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PRU_Static, true, true, false);
				ObjComm.Pol_UserInteractions(TestAction.Apply, coil, true, true, false);
				// The capture is taken only after waitforvalidMsgs returns, so the helper holds
				// whatever Getupdatedmsgs reports at that point.
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
				
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.Default, coil));

			}

			ObjComm.Stop_Service(testCase.TestId);
			return bRetVal;
		}
		public bool ValidateTest()
		{
			bool bRetVal = false;

			if (_qivalidation.Count > 0)
			{
				// Only the first capture is graded. ValidateSubtest adds sub-results to
				// TestResultObject, and the next line then re-applies that object's current
				// result.
				ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

			}
			else
			{
				// With no capture, the whole test is marked Unavailable and ValidateSubtest is
				// never called.
				testCase.TestResultObject.UpdateTestResult(TestResult.Unavailable);

				testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify the setup and rerun.");
			}
			return bRetVal;
		}
		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool bRetVal = false;
			try
			{
				// result1 is added only when the opening power transfer phase is missing.
				var result1 = new QITestResult("TD_1_10_3_6 : Verify 128kHz power transfer phase", 1);
				var result2 = new QITestResult("TD_1_10_3_6 : Verify Major and Minor versions and Ext field", 1);
				var result3 = new QITestResult("TD_1_10_3_6 : Verify XID selector and restricted bits", 2);
				var result4 = new QITestResult("TD_1_10_3_6 : Verify GET request PTx XID and its response", 3);
				var result5 = new QITestResult("TD_1_10_3_6 : Verify BSUT entering 128kHz ping phase", 4);
				var result6 = new QITestResult("TD_1_10_3_6 : Verify BSUT entering 360kHz identification phase", 4);
				var result7 = new QITestResult("TD_1_10_3_6 : Verify MPP 512 cycle", 5);

				// Searches from the start of the capture for a power transfer phase tied to
				// End_Power_Transfer. Its index anchors every later phase search.
				QIPhaseControl iQIXPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer, 0);

				if (iQIXPhase != null)
				{
					// The identification phase must come after the power transfer phase, found by
					// searching from iQIXPhase.index.
					QIPhaseControl iQXPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, iQIXPhase.index);
					if (iQXPhase != null)
					{
						QIMsg ObjIDExtMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(iQXPhase.qIMsgs, MsgType.Identification, MsgDecodedEnum.ObjIDExtMsg);
						if (ObjIDExtMsg != null)
							ObjComm.obj_MPPhelper.Verify_MPP_IdentificationPacket(result2, ObjIDExtMsg, 2, 0, -1, 1, -1, -1);
						else
						{
							result2.UpdateTestResult(TestResult.Unavailable);
							result2.UpdateTestDesc("Identification packet was not found. Verify setup and rerun.");
						}
						// result2 and result3 are always added once the identification phase
						// exists. Each records either the verifier's outcome or Unavailable.
						testobj.AddTest(result2, true);

						QIMsg ObjExtendedIdMsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(iQXPhase.qIMsgs, MsgType.Extended_Identification, MsgDecodedEnum.ObjExtendedIDmsg);
						if (ObjExtendedIdMsg != null)
							ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(result3, ObjExtendedIdMsg, 254, 0, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1);
						else
						{
							result3.UpdateTestResult(TestResult.Unavailable);
							result3.UpdateTestDesc("XID packet was not sent. Verify setup and rerun.");
						}
						testobj.AddTest(result3, true);

						// The "failed to enter Negotiation Phase" outcome below is recorded under
						// result4, the GET step that needs that phase.
						var iQXPhaseNeg = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, iQXPhase.index);
						if (iQXPhaseNeg != null)
						{
							// Takes the last GetGeneral request in the negotiation phase, then
							// looks up the response to that request.
							var GetGetPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(iQXPhaseNeg.qIMsgs, MsgType.GetGeneral, MsgDecodedEnum.ObjGetReqMsg);
							if (GetGetPacket != null)
							{
								var PTxXidResponsepkt = ObjComm.obj_MPPhelper.GetQImessageResponse(iQXPhaseNeg.qIMsgs, GetGetPacket, MsgDecodedEnum.ObjCommonMsg);
								if (PTxXidResponsepkt != null)
								{
									// The GET step passes only if the response type is PRU_Data. A
									// response of any other type is recorded as Unavailable, with
									// the same text as a missing response.
									if (PTxXidResponsepkt.msgType == MsgType.PRU_Data)
									{
										result4.UpdateTestResult(TestResult.PASS);
										ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result4, PTxXidResponsepkt, $"Tester sent {PTxXidResponsepkt.msgType} at {StaticHelpers.FormatTime(PTxXidResponsepkt.dStartTime, Units.MILLI)}.");
										testobj.AddTest(result4, true);

										// Identification Phase
										QIPhaseControl qIPhase_128_ID = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, iQXPhaseNeg.index);
										if (qIPhase_128_ID != null)
										{
											result5.UpdateTestResult(TestResult.PASS);
											// First() throws on an empty message list. The
											// exception is caught and logged below, and
											// sub-results not yet added are left out.
											ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result5, qIPhase_128_ID.qIMsgs.First(), $"BSUT entered 128kHz identification phase at {StaticHelpers.FormatTime(qIPhase_128_ID.qIMsgs.First().dStartTime, Units.MILLI)}.");
											testobj.AddTest(result5, true);

											// Fetches the response to the Configuration packet in
											// the re-entered identification phase. It must be an
											// MPP_ACK before the FSK timing is checked.
											var MPPAckResp = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_128_ID.qIMsgs, MsgType.Configuration, MsgDecodedEnum.NONE);
											if (MPPAckResp != null)
											{
												if (MPPAckResp.msgType == MsgType.MPP_ACK)
												{
													// The MPP-ACK mapping is attached to result7 before
													// the timing outcome is known. A second mapping with
													// the verdict text follows if the FSK assertion is
													// found.
													ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result7, MPPAckResp, "PTx sent MPP-ACK response at "
																		+ StaticHelpers.FormatTime(MPPAckResp.dStartTime, Units.MICRO) + ".");
													// Find returns null when no phase has a higher
													// index. That null is passed on as the phase bound
													// for the FSK assertion search.
													QIPhaseControl nextPhase = QIPktData.QIPhaseControl.Find(x => x.index > qIPhase_128_ID.index);
													AssersionMsg fskAssertion = ObjComm.obj_MPPhelper.GetFOP_msgAfterFSK_Packet(MPPAckResp, QIPktData.FWassersionMsgs, qIPhase_128_ID.qIMsgs, nextPhase);
													if (fskAssertion != null)
													{
														// Only F_switchingCycle equal to 0 passes. For
														// example, a value of 3 gives FAIL and the "not in
														// 512 range" text.
														result7.UpdateTestResult(fskAssertion.F_switchingCycle == 0 ? TestResult.PASS : TestResult.FAIL);
														ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(result7, MPPAckResp, result7.TestResult == TestResult.PASS
																		? "Measured one bit length in the MPP-ACK response is in 512 range."
																		: "Measured one bit length in the MPP-ACK response is not in 512 range.");
													}
													else
													{
														result7.UpdateTestResult(TestResult.Unavailable);
														result7.UpdateTestDesc("Frequency data packet was not found in 360kHz sequence. Verify setup and rerun.");
													}
													testobj.AddTest(result7, true);
												}
												else
												{
													result7.UpdateTestResult(TestResult.Unavailable);
													result7.UpdateTestDesc("MPP-ACK response was not found. Verify setup and rerun.");
													testobj.AddTest(result7, true);
												}
											}
											else
											{
												result7.UpdateTestResult(TestResult.Unavailable);
												result7.UpdateTestDesc("MPP ACK FSK response was not found. Verify setup and rerun.");
												testobj.AddTest(result7, true);
											}
										}
										else
										{
											result5.UpdateTestResult(TestResult.FAIL);
											result5.UpdateTestDesc("BSUT did not enter identification phase at 128kHz operating frequency. Verify setup and rerun.");
											testobj.AddTest(result5, true);
										}
									}
									else
									{
										result4.UpdateTestResult(TestResult.Unavailable);
										result4.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
										testobj.AddTest(result4, true);
									}
								}
								else
								{
									result4.UpdateTestResult(TestResult.Unavailable);
									result4.UpdateTestDesc("PTx did not send response for GET request. Verify setup and rerun.");
									testobj.AddTest(result4, true);
								}
							}
							else
							{
								result4.UpdateTestResult(TestResult.Unavailable);
								result4.UpdateTestDesc("GET Request PTX XID packet was not found, verify setup and rerun");
								testobj.AddTest(result4, true);
							}

						}
						else
						{
							result4.UpdateTestResult(TestResult.Unavailable);
							result4.UpdateTestDesc("BSUT failed to enter Negotiation Phase, verify setup and rerun");
							testobj.AddTest(result4, true);
						}
					}
					else
					{
						result2.UpdateTestResult(TestResult.Unavailable);
						result2.UpdateTestDesc("Tester could not establish communication with BSUT");
						testobj.AddTest(result2, true);
					}
				}
				else
				{
					result1.UpdateTestResult(TestResult.Unavailable);
					result1.UpdateTestDesc("128KHz PT phase sequence was not found");
					testobj.AddTest(result1, true);
				}


			}
			catch (Exception e)
			{
				// Any exception is logged with the test id. Sub-results added before the throw
				// stay in place, and the method still returns false.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{this.testCase.TestId} --> ValidateSubtest()" + e);
			}

			return bRetVal;
		}
	}	
}

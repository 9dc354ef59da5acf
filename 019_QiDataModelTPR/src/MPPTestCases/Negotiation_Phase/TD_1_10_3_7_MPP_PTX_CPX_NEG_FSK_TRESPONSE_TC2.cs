/*
 * Runs MPP negotiation test case 7 on the PTX coil and checks tResponse timing of GET requests.
 * The capture is set up and stored the same way as for the ping re-entry test. ValidateSubtest
 * first finds the 128kHz power transfer phase tied to End_Power_Transfer, then the negotiation
 * phase after it that carries MPP_NegotiationRequest. Inside that phase it picks out several GET
 * requests and calls Verify_tResponse, which records each timing result. Each step depends on the
 * one before, so a missing request stops the chain with an Unavailable reason.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Negotiation_Phase
{	
	public class TD_1_10_3_7_MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC2 : iTestCase
	{
		
		public TestCaseDetails testCase { get => testObj; set => testObj = value; }
		
		public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
		public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
		#region Variable Declaration
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		private List<QIvalidationhelper> _qivalidation = null;
		#endregion
		public TD_1_10_3_7_MPP_PTX_CPX_NEG_FSK_TRESPONSE_TC2()
		{
			// The helper list starts empty, so ValidateTest can tell "nothing captured" from
			// "captured and graded".
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
			_qivalidation = new List<QIvalidationhelper>();
		}
		public bool ExecuteTestcase()
		{
			bool bRetVal = false;
			// The service is started and stopped even when the test is not selected; only the
			// capture and the coil actions are skipped.
			ObjComm.Start_Service(testCase.TestId);
			if (testCase.TestResultObject.m_IsSelected)
			{
				var coil = CoilType.PTX;
				ObjComm.startTestCase_MPP(7, coil, MPP_TestCase_Phase.Negotiation_Phase);
				// 128kHz Power Transfer Phase
				ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.PRU_Static, true, true, false);
				ObjComm.Pol_UserInteractions(TestAction.Apply, coil, true, true, false);
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coil));

			}

			ObjComm.Stop_Service(testCase.TestId);
			return bRetVal;
		}
		public bool ValidateTest()
		{
			bool bRetVal = false;

			if (_qivalidation.Count > 0)
			{
				// Only the first capture is graded, and the overall result is re-applied after the
				// sub-results are added.
				ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.Unavailable);

				testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
			}
			return bRetVal;
		}

		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool bRetVal = false;
			try
			{
				var result1 = new QITestResult("TD_1_10_3_7 : Verify BSUT enter negotiation phase", 1);
				var result2 = new QITestResult("TD_1_10_3_7 : Verify tResponse timing for Get request XID ", 2);
				var result3 = new QITestResult("TD_1_10_3_7 : Verify tResponse timing for Get request ECAP ", 3);
				var result4 = new QITestResult("TD_1_10_3_7 : Verify tResponse timing for Get request PLAP ", 4);

				var result5 = new QITestResult("TD_1_10_3_7 : Verify tResponse timing for Get request PTx Estimated K ", 4);

				// Searches from the start of the capture for a power transfer phase tied to
				// End_Power_Transfer. Its index is where the negotiation search begins.
				QIPhaseControl iQIPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer, 0);

				if (iQIPhase != null)
				{
					// The negotiation phase must follow the power transfer phase and be the one
					// tied to MPP_NegotiationRequest.
					QIPhaseControl iQXPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, iQIPhase.index, 0, MsgType.MPP_NegotiationRequest, 0);

					if (iQXPhase != null)
					{
						// This lookup passes no extra selector and takes the last GET request in
						// the phase. Its timing goes to result2.
						var GetGetECAPPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(iQXPhase.qIMsgs, MsgType.GetGeneral, MsgDecodedEnum.ObjGetReqMsg);
						if (GetGetECAPPacket != null)
						{
							// Verify_tResponse writes its outcome straight into result2, which is
							// then added.
							ObjComm.obj_MPPhelper.Verify_tResponse(iQXPhase.qIMsgs, result2, GetGetECAPPacket, MsgDecodedEnum.ObjGetReqMsg, false);

							testobj.AddTest(result2, true);
							// Later lookups pass a selector argument, 4 then 3, to pick particular
							// GET requests. Each timing goes to its own result.
							var GetGetPLAPPacket = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(iQXPhase.qIMsgs, MsgType.GetGeneral, MsgDecodedEnum.ObjGetReqMsg, 4);
							if (GetGetPLAPPacket != null)
							{
								ObjComm.obj_MPPhelper.Verify_tResponse(iQXPhase.qIMsgs, result3, GetGetPLAPPacket, MsgDecodedEnum.ObjGetReqMsg, false);

								testobj.AddTest(result3, true);

								var GetGetPLAPPackets = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(iQXPhase.qIMsgs, MsgType.GetGeneral, MsgDecodedEnum.ObjGetReqMsg, 3);
								// result4 and result5 are added whether or not their requests
								// exist. They are reached only if the result3 request was found.
								if (GetGetPLAPPackets != null)
									ObjComm.obj_MPPhelper.Verify_tResponse(iQXPhase.qIMsgs, result4, GetGetPLAPPackets, MsgDecodedEnum.ObjGetReqMsg, false);
								else
								{
									result4.UpdateTestResult(TestResult.Unavailable);
									result4.UpdateTestDesc("GET request PTx power loss accounting parameter packet was not found. Verify setup and rerun.");

								}
								testobj.AddTest(result4, true);
								// Unlike the lookups above, this one uses GetExpectedQIMessage
								// rather than the Last variant, with selector 7.
								var GetGetPLAPPackets1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(iQXPhase.qIMsgs, MsgType.GetGeneral, MsgDecodedEnum.ObjGetReqMsg, 7);
								if (GetGetPLAPPackets1 != null)
									ObjComm.obj_MPPhelper.Verify_tResponse(iQXPhase.qIMsgs, result5, GetGetPLAPPackets1, MsgDecodedEnum.ObjGetReqMsg, false);
								else
								{
									result5.UpdateTestResult(TestResult.Unavailable);
									result5.UpdateTestDesc("GET[PTx Estimated K] packet was not found, Verify setup and rerun");
								}

								testobj.AddTest(result5, true);
							}
							else
							{
								result3.UpdateTestResult(TestResult.Unavailable);
								result3.UpdateTestDesc("GET request PTx extended capabilities packet was not found. Verify setup and rerun.");
								testobj.AddTest(result3, true);
							}

						}
						else
						{
							result2.UpdateTestResult(TestResult.Unavailable);
							result2.UpdateTestDesc("GET request PTx extended identification packet was not found. Verify setup and rerun.");

							testobj.AddTest(result2, true);
						}
					}
					else
					{
						// result1 carries the reason when either the power transfer phase or the
						// negotiation phase is missing. No timing results are added in those
						// cases.
						result1.UpdateTestResult(TestResult.Unavailable);
						result1.UpdateTestDesc("BSUT did not enter negotiation phase at 360kHz operating frequency. Verify setup and rerun.");

						testobj.AddTest(result1, true);
					}

				}
				else
				{
					result1.UpdateTestDesc("Power transfer phase was not found at 128kHz operating frequency. Verify setup and rerun.");
					result1.UpdateTestResult(TestResult.Unavailable);
					testobj.AddTest(result1, true);

				}
			}
			catch (Exception e)
			{
				// Exceptions are logged with the test id, and sub-results already added are kept.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{this.testCase.TestId} --> ValidateSubtest()" + e);
			}
			return bRetVal;
		}

	}

}

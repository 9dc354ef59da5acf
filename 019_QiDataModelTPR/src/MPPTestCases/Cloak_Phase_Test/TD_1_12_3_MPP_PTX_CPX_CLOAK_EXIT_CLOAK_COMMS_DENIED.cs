/*
 * Grades a cloak-phase capture for an end-power packet and its response. ExecuteTestcase sends
 * nothing to the tester and adds no capture, so ValidateTest works on whatever list has been
 * placed in qIvalidationhelpers through its setter. ValidateSubtest finds the power transfer
 * phase, then the cloak phase, and reads the Q_ENDPWREASON element of the cloak phase's first
 * Q_CLOAKxx message. It passes Test2 when that value is 0 and then looks for a Q_ATNxxxxx
 * response.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_COMMS_DENIED : iTestCase
	{
		private QI_TesterCommCfg m_ObjComm = null;
		public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

		/// <summary>
		/// Empty after construction; nothing in this class adds to it.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

		public TD_1_12_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_COMMS_DENIED()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}


		/// <summary>
		/// Returns without starting the service or capturing messages.
		/// </summary>
		public bool ExecuteTestcase()
		{
			bool status = false;
			return status;
		}

		public bool ValidateTest()
		{
			bool status = false;
			// With an empty list this index throws, and the call is outside the try block.
			ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return status;
		}


		public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
		{
			bool status = false;
			var Test1 = new QiDataResultsModel.QITestResult("TD_1_12_3: Verify PTPhase", 1);
			var Test2 = new QiDataResultsModel.QITestResult("TD_1_12_3: Verify Cloak Phase EOP packet", 2);
			var Test3 = new QiDataResultsModel.QITestResult("TD_1_12_3: Verify EOP/Genric response", 2);
			try
			{
				// Check 360 Khz sequences
				var PTPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Q_SIGxxxx, 0);
				if (PTPhase1 != null)
				{
					var CPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CP, 0, 0, MsgType.Q_CLOAKxx, 0);
					if (CPhase != null)
					{
						// Takes the first Q_CLOAKxx message in the cloak phase; its Q_ENDPWREASON
						// element is the value checked below.
						var Ncostarttim = CPhase.qIMsgs.Find(x => x.msgType == MsgType.Q_CLOAKxx);
						var EOPmsg = Ncostarttim.iMsgElements.GetMsgElement(MsgDecodedEnum.Q_ENDPWREASON);
						if (EOPmsg != null)
						{
							// Only a parameter value of exactly 0 passes; any other value marks
							// Test2 ManualCheck with the message's start time.
							if (EOPmsg.ParamValue == 0)
							{
								Test2.UpdateTestResult(TestResult.PASS);
								ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test2, Ncostarttim, "EOP with Cloak reason/Genric was found at " + StaticHelpers.FormatTime(Ncostarttim.dStartTime));
								testobj.AddTest(Test2);
								// Searches only the cloak phase's messages. Test3 is added only
								// when no response is found or the response is not Q_ATNxxxxx, so
								// a correct response leaves no Test3 entry.
								var responsemessage = ObjComm.obj_MPPhelper.GetQImessageResponse(CPhase.qIMsgs, Ncostarttim, MsgDecodedEnum.Q_PRMDATACARD);
								if (responsemessage == null || responsemessage.msgType != MsgType.Q_ATNxxxxx)
								{
									Test3.UpdateTestResult(TestResult.ManualCheck);
									ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test3, Ncostarttim, "Expected response message ATN was not found for EOP/Genric packet " + StaticHelpers.FormatTime(Ncostarttim.dStartTime));
									testobj.AddTest(Test3);
								}
							}
							else
							{
								Test2.UpdateTestResult(TestResult.ManualCheck);
								ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test2, Ncostarttim, "EOP with Cloak reason/Genric was not found at " + StaticHelpers.FormatTime(Ncostarttim.dStartTime));
								testobj.AddTest(Test2);
							}
						}
						else
						{
							// Reached when the element lookup returns null.
							Test2.UpdateTestResult(TestResult.ManualCheck);
							Test2.UpdateTestDesc("EOP with cloak reason was not found, Verify setup and rerun");
							testobj.AddTest(Test2);
						}
					}
					else
					{
						Test2.UpdateTestResult(TestResult.ManualCheck);
						Test2.UpdateTestDesc("Cloak phase sequence was not found, Verify setup and rerun");
						testobj.AddTest(Test2);
					}
				}
				else
				{
					Test1.UpdateTestResult(TestResult.ManualCheck);
					Test1.UpdateTestDesc("360KHz sequence PTphase was not found, Verify setup and rerun");
					testobj.AddTest(Test1);
				}
			}
			catch (Exception ex)
			{
				// Logs only; entries added before the exception stay in testobj.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FATAL, "TD_1_8_5_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_COMMS_DENIED --> ValidateSubtest()" + ex);
			}
			return status;
		}
	}
}

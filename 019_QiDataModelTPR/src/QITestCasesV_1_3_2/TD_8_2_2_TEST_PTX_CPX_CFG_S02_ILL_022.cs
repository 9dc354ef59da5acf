/*
 * Runs and judges one illegal-packet case: the tester sends header byte 54 followed by the payload
 * from UpdatePayload, and the code measures the unit's T_terminate after that packet.
 * ExecuteTestcase starts the service, sends the list, prompts Address then Ping, waits for a
 * ptuData packet and stores the capture in qIvalidationhelpers. ValidateTest must run afterwards
 * and judges only the first capture, searching a Phase_3 NAK phase. The fields shared by both
 * methods are declared at the end of the class.
 */
using AppFrameWork;
using LordeLix;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
	internal class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022 : iTestCase
	{
		public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_022()
		{
			// The capture list starts empty so ValidateTest can report a missing capture as
			// Tester_Fail.
			this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			this._qivalidation = new List<QIvalidationhelper>();
		}

		public TestCaseDetails testCase
		{
			get
			{
				return this.testObj;
			}
			set
			{
				this.testObj = value;
			}
		}

		public QI_TesterCommCfg ObjComm
		{
			get
			{
				return this.m_ObjComm;
			}
			set
			{
				this.m_ObjComm = value;
			}
		}

		public List<QIvalidationhelper> qIvalidationhelpers
		{
			get
			{
				return this._qivalidation;
			}
			set
			{
				this._qivalidation = value;
			}
		}

		public bool ExecuteTestcase()
		{
			bool result = false;
			// Paired with Stop_Service below, which runs whether or not the case is selected.
			ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
			if (testCase.TestResultObject.m_IsSelected)
			{
				// The list sent is 54 followed by these bytes, one byte longer than the payload.
				payload = ObjComm.objhelper.UpdatePayload(54);
				List<byte> list = new List<byte>
				{
					54
				};
				list.AddRange(payload);
				ObjComm.StartTestCase_V_1_3(2, CoilType.Primary, SectionID.V1_3_Section8_Illegal, false, true, list, false, -1, true, 0, false, false, -1);
				ObjComm.Pol_UserInteractions(TestAction.Address, CoilType.Primary, true, true, false);
				ObjComm.Pol_UserInteractions(TestAction.Ping, CoilType.Primary, true, true, false);
				// Uses the same limits as the other cases: 10, the one-minute delay and the update
				// count from the tester, with prompts from AddStatusMsgs.
				ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				// Stored even when no ptuData packet arrived, and validation reports that case as
				// Tester_Fail.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.noAssertionSent, CoilType.Primary));
			}
			ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
			return result;
		}

		public bool ValidateTest()
		{
			bool result = false;
			// No capture means no run or an unselected case.
			if (qIvalidationhelpers.Count > 0)
			{
				result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult, -1);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.Tester_Fail, -1);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
			}
			return result;
		}

		public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
		{
			bool result = false;
			try
			{
				QITestResult qitestResult = new QITestResult("TD_8_2_2 : Verify ADT 3 Even packet", 1);
				QITestResult qitestResult2 = new QITestResult("TD_8_2_2 : Measure T_terminate", -1);
				// The call omits the trailing arguments that the other cases pass explicitly, and
				// a null result falls to the length-based check in the else branch.
				QIPhaseControl expectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase_3, 0, 0, MsgType.NAK);
				if (expectedQIphase != null)
				{
					// The first ptuData packet in the phase is judged, and its start time anchors
					// the searches below.
					QIMsg expectedPacketfromPhase = ObjComm.objhelper.GetExpectedPacketfromPhase(expectedQIphase, MsgType.ptuData, 0);
					if (expectedPacketfromPhase != null)
					{
						ModuleHelperTPR.Map_TestResult_Index_Timing(qitestResult, expectedPacketfromPhase.GlobalPktIndex, expectedPacketfromPhase.dStartTime, expectedPacketfromPhase.dStopTime);
						qitestResult.UpdateTestResult(TestResult.Informative, -1);
						qitestResult.UpdateTestDesc("Tester sent ADT/3e packet at " + StaticHelpers.FormatTime(expectedPacketfromPhase.dStartTime, Units.MilliSeconds_), -1);
						qITest.AddTest(qitestResult, true);
						// First Unmodulated assertion after the packet in list order; if found,
						// T_terminate comes from coil voltage, otherwise from the first later
						// Signal_Strength packet.
						AssersionMsg assersionMsg = qIvalidationhelper.FWassersionMsgs.Find((AssersionMsg x) => x.msgType == MsgType.Unmodulated && x.dStartTime > expectedPacketfromPhase.dStartTime);
						if (assersionMsg != null)
						{
							ObjComm.objhelper.GetT_terminatefromCoilVtg(qitestResult2, assersionMsg, expectedPacketfromPhase, ObjComm.m_MeasurementObj);
						}
						else
						{
							QIMsg qimsg = qIvalidationhelper.qIMsgs.Find((QIMsg x) => x.msgType == MsgType.Signal_Strength && x.dStartTime > expectedPacketfromPhase.dStartTime);
							if (qimsg != null)
							{
								ObjComm.objhelper.GetT_terminate(qitestResult2, qimsg, expectedPacketfromPhase, ObjComm.m_MeasurementObj);
							}
							else
							{
								// With neither end point, the timing sub-result fails with the 28
								// ms text.
								qitestResult2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
								qitestResult2.UpdateTestResult(TestResult.FAIL, -1);
							}
						}
						qITest.AddTest(qitestResult2, true);
					}
					else
					{
						// No packet means a tester or setup failure, and no timing sub-result is
						// added.
						qitestResult.UpdateTestResult(TestResult.Tester_Fail, -1);
						qitestResult.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun", -1);
						qITest.AddTest(qitestResult, true);
					}
				}
				else
				{
					ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitestResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ptuData));
					qITest.AddTest(qitestResult, true);
				}
			}
			catch (Exception ex)
			{
				// Logs the exception with the test id; sub-results added earlier remain in qITest.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERR_FOUND, testCase.TestId.ToString() + " --> ValidateTest()" + ((ex != null) ? ex.ToString() : null));
			}
			return result;
		}

		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> list = new List<StatusMessageElement>();
			StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ptuData, false, 1, MsgDecodedEnum.Payload, null);
			statusMessageElement.strReceivedExpData = "Tester sent ADT/3e data packet.";
			statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
			list.Add(statusMessageElement);
			return new StatusMessage(list, 1);
		}

		private QI_TesterCommCfg m_ObjComm = null;

		private TestCaseDetails testObj = null;

		private List<QIvalidationhelper> _qivalidation = null;

		/// <summary>
		/// Holds the last UpdatePayload(54) result; the sent list is built from it.
		/// </summary>
		private List<byte> payload = new List<byte>();
	}
}

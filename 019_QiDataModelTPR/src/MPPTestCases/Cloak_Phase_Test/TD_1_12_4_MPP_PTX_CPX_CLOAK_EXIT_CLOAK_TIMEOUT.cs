/*
 * Checks that a PTx leaves cloak after a timeout and returns to power transfer. ExecuteTestcase
 * follows the same capture flow as the other cloak tests but passes 5 to startTestCase_MPP.
 * ValidateSubtest anchors on the Q_CLOAKEXIT firmware assertion and takes the last Q_CLOAKSTART
 * and last Q_CLOAKSTOP before it. tCloakTimeout passes when the time between them is more than
 * 0.25. It then finds the phase holding that stop message and looks for a later power transfer
 * phase.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
	public class TD_1_12_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT : iTestCase
	{
		private QI_TesterCommCfg m_ObjComm = null;
		public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

		/// <summary>
		/// Filled by ExecuteTestcase; ValidateTest reads only its first entry.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

		public TD_1_12_4_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}


		public bool ExecuteTestcase()
		{
			bool status = false;
			// Service start and stop wrap the run with the same TestId; the stop runs even if the
			// subtest is not selected.
			ObjComm.Start_Service(testCase.TestId);
			bool subtestselected = testCase.TestResultObject.m_IsSelected;
			if (subtestselected)
			{
				CoilType SCpcTX = CoilType.SCPC_TX;
				ObjComm.startTestCase_MPP(5, SCpcTX, MPP_TestCase_Phase.CLOAK_EXIT_CLOAK_VALID);
				ObjComm.Pol_UserInteractions(TestAction.STP, CoilType.SPC_RX, true);
				ObjComm.Pol_UserInteractions(TestAction.Place_TX_SCPC_COIL, SCpcTX, true);
				// The capture is read only after this wait returns.
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Default, SCpcTX));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return status;
		}

		public bool ValidateTest()
		{
			bool status = false;
			// Throws on an empty list when no capture was stored; the call is outside a try block.
			ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return status;
		}


		public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
		{
			bool status = false;
			// Loacal Variables declarations
			var Test1 = new QiDataResultsModel.QITestResult("TD_1_12_4: Verify Cloak Phase", 1);
			var Test2 = new QiDataResultsModel.QITestResult("TD_1_12_4: Verify cloakphase with TPR ASK mute", 2);
			var Test3 = new QiDataResultsModel.QITestResult("TD_1_12_4: Verify tCloakTimeout", 3);
			var Test4 = new QiDataResultsModel.QITestResult("TD_1_12_4: Verify Ping Phase after CLoak Exit", 4);
			try
			{
				var CloakPhases = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.CP);
				if (CloakPhases != null)
				{
					// Without the Q_CLOAKEXIT assertion, no timing is done and only Test2 is
					// reported as ManualCheck.
					var cloakExit = QiPktData.FWassersionMsgs.Find(x => x.msgType == FWassersionMsgType.Q_CLOAKEXIT);
					if(cloakExit!=null)
					{
						QIMsg Cloaktmeout = null;
						// Both searches scan the whole capture, keep only messages whose iMsgInd
						// is below the assertion's, and take the last match, so the cycle nearest
						// the exit is used.
						var shutDown = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < cloakExit.iMsgInd && x.msgType == MsgType.Q_CLOAKSTOP);
						Cloaktmeout = QiPktData.qIMsgs.FindLast(x => x.iMsgInd < cloakExit.iMsgInd && x.msgType == MsgType.Q_CLOAKSTART);
						if (Cloaktmeout != null && shutDown!=null)
						{
							// Measured from the start message's start to the stop message's stop:
							// start 2.00 and stop 2.30 give 0.30, above 0.25, so PASS; exactly
							// 0.25 gives FAIL.
							double dur = shutDown.dStopTime - Cloaktmeout.dStartTime;
							if (dur > 0.25)
								Test3.UpdateTestResult(TestResult.PASS);
							else
								Test3.UpdateTestResult(TestResult.FAIL);
							// Mapped by the start message's global packet index, with both times
							// bounding the span.
							ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test3, Cloaktmeout.GlobalPktIndex, Cloaktmeout.dStartTime, shutDown.dStopTime, "tCLoackTimeout" + StaticHelpers.FormatTime(dur));
							testobj.AddTest(Test3);
							QIPhaseControl detachPhase = null;
							// Takes the first phase in list order that holds a message with the
							// stop's iMsgInd; if none does, detachPhase stays null and the next
							// lookup throws into the catch.
							foreach (QIPhaseControl qIPhaseControl in QiPktData.QIPhaseControl)
							{
								if (qIPhaseControl.qIMsgs.Find(x => x.iMsgInd == shutDown.iMsgInd) != null)
								{
									detachPhase = qIPhaseControl;
									break;
								}
							}
							// Returns the first power transfer phase, in list order, whose index
							// is above the detach phase's.
							var WC2phase = QiPktData.QIPhaseControl.Find(x => x.index > detachPhase.index && x.PhaseType == Phase_Type.Power_transfer_Phase);
							if (WC2phase == null)
							{
								Test4.UpdateTestDesc("PT phase was not found after Cloakexit sequence ");
								Test4.UpdateTestResult(TestResult.FAIL);
							}
							else
							{
								Test4.UpdateTestDesc("PT phase was found after Cloakexit sequence ");
								Test4.UpdateTestResult(TestResult.PASS);
							}

							testobj.AddTest(Test4);


						}
						else
						{
							// A missing start message selects the first description, even when the
							// stop is missing too.
							if (Cloaktmeout == null)
								Test3.UpdateTestDesc("Ping message was not found after EOP/cloak, verify & rerun");
							else
								Test3.UpdateTestDesc("shutdown message was not found after EOP/cloak, verify & rerun");

							Test3.UpdateTestResult(TestResult.ManualCheck);
							testobj.AddTest(Test3);
						}


					}
					else
					{
						Test2.UpdateTestResult(TestResult.ManualCheck);
						Test2.UpdateTestDesc("Cloak Exit sequence was not found, Verify setup and rerun");
						testobj.AddTest(Test2);
					}


				}
				else
				{
					Test1.UpdateTestResult(TestResult.ManualCheck);
					Test1.UpdateTestDesc("Cloak Phase sequence was not found, Verify setup and rerun");
					testobj.AddTest(Test1);
				}
			}
			catch (Exception ex)
			{
				// Logs only; entries already added to testobj remain.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FATAL, "TD_1_8_5_5_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_TIMEOUT --> ValidateSubtest()" + ex);
			}
			return status;
		}

	}
}

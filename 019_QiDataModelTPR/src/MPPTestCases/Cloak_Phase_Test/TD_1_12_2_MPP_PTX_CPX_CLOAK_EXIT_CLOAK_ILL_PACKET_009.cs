/*
 * Runs one MPP cloak-exit capture and then grades it. ExecuteTestcase opens the tester service.
 * When the subtest is selected, it starts the MPP sequence on the SCPC_TX coil, goes through the
 * operator steps, waits for message updates and stores the captured messages as one
 * QIvalidationhelper. ValidateTest has to run afterwards. It hands that first capture to
 * ValidateSubtest, which walks the phases in order: power transfer, then cloak, then the phase
 * holding the Q_UNRECPxx packets, then disconnect. ValidateSubtest adds a result entry to the
 * subtest's result object for each check it reaches.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_009 : iTestCase
	{
		/// <summary>
		/// Tester connection created in the constructor; every tester call in both execution and
		/// validation goes through it.
		/// </summary>
		private QI_TesterCommCfg m_ObjComm = null;
		public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
		private QiDataResultsModel.TestCaseDetails testObj = null;
		public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

		/// <summary>
		/// Captures added by ExecuteTestcase; ValidateTest reads only the first entry.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

		public TD_1_12_2_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET_009()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}


		public bool ExecuteTestcase()
		{
			bool status = false;
			// Start_Service and Stop_Service bracket the run with the same TestId, and the stop
			// runs even when the subtest is not selected.
			ObjComm.Start_Service(testCase.TestId);
			bool subtestselected = testCase.TestResultObject.m_IsSelected;
			if (subtestselected)
			{
				CoilType SCpcTX = CoilType.SCPC_TX;
				ObjComm.startTestCase_MPP(3, SCpcTX, MPP_TestCase_Phase.CLOAK_EXIT_CLOAK_VALID);
				ObjComm.Pol_UserInteractions(TestAction.STP, CoilType.SPC_RX, true);
				ObjComm.Pol_UserInteractions(TestAction.Place_TX_SCPC_COIL, SCpcTX, true);
				// Waits for valid messages before Getupdatedmsgs is read, so the stored capture
				// holds what arrived during the wait.
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Default, SCpcTX));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return status;
		}

		public bool ValidateTest()
		{
			bool status = false;
			// Needs a capture from ExecuteTestcase; with an empty list, indexing [0] throws here,
			// outside ValidateSubtest's try block.
			ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return status;
		}


		public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
		{
			bool status = false;
			try
			{
				var Test1 = new QiDataResultsModel.QITestResult("TD_1_12_2: Verify Power Transfer Phase", 1);
				var Test2 = new QiDataResultsModel.QITestResult("TD_1_12_2: Verify Cloak Phase", 2);
				var Test3 = new QiDataResultsModel.QITestResult("TD_1_12_2: Verify Illegal Packet", 3);
				var Test4 = new QiDataResultsModel.QITestResult("TD_1_12_2: Verify tTerminate", 3);
				// Every later lookup is nested under this one, so a missing power transfer phase
				// ends the checks with only Test1 reported as ManualCheck.
				var PTPhase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Q_SIGxxxx, 0);
				if (PTPhase1 != null)
				{
					var CPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CP, 0, 0, MsgType.Q_CLOAKxx, 0);
					if (CPhase != null)
					{
						Test2.UpdateTestResult(TestResult.PASS);
						testobj.AddTest(Test2);
						// The search is given the cloak phase's index, tying the packet phase to
						// the cloak phase found above.
						var Phase7 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Unknown, CPhase.index, 2, MsgType.Q_UNRECPxx, 0);
						var assersionmsg = QiPktData.FWassersionMsgs.Find(x => x.msgType == FWassersionMsgType.Q_CLOAKEXIT);
						if (Phase7 != null)
						{
							var illlegalpackets = Phase7.qIMsgs.FindAll(x => x.msgType == MsgType.Q_UNRECPxx);
							// Exactly two Q_UNRECPxx packets are required; one or three gives the
							// same ManualCheck as a missing phase.
							if (illlegalpackets.Count == 2)
							{
								// The Q_CLOAKEXIT firmware assertion found above must exist before
								// any timing is measured; without it Test2 is marked FAIL.
								if (assersionmsg != null)
								{
									var disconphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.disconnect_phase, Phase7.index, 0, MsgType.Q_CLOAKSTOP, 0);
									if (disconphase != null)
									{
										// tTerminate is the Q_CLOAKSTOP stop time minus the last
										// illegal packet's stop time, in seconds: 1.520 − 1.500 =
										// 0.020, within 0.028, so PASS. If the disconnect phase
										// holds no Q_CLOAKSTOP, Find returns null and this line
										// throws into the catch with no Test4 entry.
										double dur = disconphase.qIMsgs.Find(x => x.msgType == MsgType.Q_CLOAKSTOP).dStopTime - illlegalpackets.Last().dStopTime;
										if (dur <= 0.028)
										{
											Test4.UpdateTestResult(TestResult.PASS);
											// The result is mapped to the last illegal packet,
											// whose stop time is the one shown in the text.
											ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, illlegalpackets.Last(), "Measured tTerminate is within limit[<28ms], Measured at " + StaticHelpers.FormatTime(illlegalpackets.Last().dStopTime, Units.SECONDS));
											testobj.AddTest(Test4);
										}
										else
										{
											Test4.UpdateTestResult(TestResult.FAIL);
											ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(Test4, illlegalpackets.Last(), "Measured tTerminate is not within limit[<28ms], Measured at " + StaticHelpers.FormatTime(illlegalpackets.Last().dStopTime, Units.SECONDS));
											testobj.AddTest(Test4);
										}

									}
									else
									{
										Test4.UpdateTestResult(TestResult.FAIL);
										Test4.UpdateTestDesc("PTx failed to detach after sending Illegal packet");
										testobj.AddTest(Test4);
									}
								}
								else
								{
									Test2.UpdateTestResult(TestResult.FAIL);
									Test2.UpdateTestDesc("PTx is failed to enter into ping phase after sending Illegal packet");
									testobj.AddTest(Test2);
								}
							}
							else
							{
								Test3.UpdateTestResult(TestResult.ManualCheck);
								Test3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
								testobj.AddTest(Test3);
							}
						}
						else
						{
							Test3.UpdateTestResult(TestResult.ManualCheck);
							Test3.UpdateTestDesc("Illegal packet was not found after entering into cloak phase, Verify setup and rerun");
							testobj.AddTest(Test3);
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
				// Exceptions are only logged; entries already added to testobj stay, and later
				// checks are skipped.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FATAL, "TD_1_8_5_3_MPP_PTX_CPX_CLOAK_EXIT_CLOAK_ILL_PACKET --> ValidateSubtest()" + ex);
			}
			return status;
		}
	}
}

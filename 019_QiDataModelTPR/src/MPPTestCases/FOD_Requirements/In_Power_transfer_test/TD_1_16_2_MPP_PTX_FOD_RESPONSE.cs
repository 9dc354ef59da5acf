/*
 * Defines three in-power-transfer foreign object detection test cases. Each follows the same
 * two-stage flow through the shared tester communication object. ExecuteTestcase starts the
 * service, runs one MPP test case with user prompts, waits for messages and stores the captured
 * messages as a QIvalidationhelper. ValidateTest then hands the first stored helper to
 * ValidateSubtest. ValidateSubtest finds the power transfer phase, uses the End_Power_Transfer
 * assertion message as a reference point, and adds sub-results to the test's result object.
 * ExecuteTestcase has to run first, because validation reads what it stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
	/// <summary>
	/// Runs MPP test case 3 with 75 passed to the load setup. It then judges XCE regulation, the
	/// power preservation phase and PLA responses in the power transfer phase.
	/// </summary>
	public class TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_75 : iTestCase
	{
		/// <summary>
		/// Tester communication object returned by GetTesterCommCfgObject(false) in the
		/// constructor; every step below goes through it via the ObjComm property.
		/// </summary>
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		/// <summary>
		/// Holds captured message sets. ExecuteTestcase appends one per selected run, and
		/// ValidateTest reads only index 0.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

		public TD_1_16_2_3_MPP_PTX_FOD_RESPONSE_VALID_DEVICE_TC2_75()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool rc = false;
			// Started before the selection check and paired with Stop_Service at the end, so the
			// service is stopped whether or not the case is selected.
			ObjComm.Start_Service(testCase.TestId, null, false, 1000);
			if (testCase.TestResultObject.m_IsSelected == true)
			{
				CoilType txcoiltype = CoilType.AFreeMoveableTp3;
				// The load is configured with 75 before the MPP test case is started on the next
				// line.
				ObjComm.objTester.ObjTesterAPI.configureMPP_LoadForPTXPotentialPower(75);
				// Starts MPP test case number 3 in the FOD test phase on the given transmitter
				// coil type.
				ObjComm.startTestCase_MPP(3, txcoiltype, MPP_TestCase_Phase.FOD_Test_Phase, false, true);
				ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.WitricityForTesting, true, true);
				ObjComm.Pol_UserInteractions(TestAction.Attach, txcoiltype, true, true);
				// Waits using 10 and 180, with the current firmware message update count as the
				// baseline and an empty SUCCESS status message.
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount,
				                         new StatusMessage(new List<StatusMessageElement>(), StatusMessage.eStatusParsingResult.SUCCESS));
				// Snapshots the updated messages, tagged with the sub-test enum and coil type;
				// ValidateSubtest works only on this snapshot.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_MPP_FODResponse_ValidDevicewith175mW, txcoiltype));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return rc;
		}

		public bool ValidateTest()
		{
			bool rc = false;
			// Indexing outside ValidateSubtest's try block means an empty helper list throws
			// ArgumentOutOfRangeException to the caller.
			ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return rc;
		}

		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool rc = false;
			try
			{
				// All four sub-results are built up front, but only those reached by the branches
				// below are added to testobj; sub-test 1 is added only when setup data is missing.
				QITestResult _objsubTest1 = new QITestResult(@"TD_1_16_2_3 : Establish communication with BSUT", 1);
				QITestResult _objsubTest2 = new QITestResult(@"TD_1_16_2_3 : Verify Target load power", 2);
				QITestResult _objsubTest3 = new QITestResult(@"TD_1_16_2_3 : Verify power signal removal", 3);
				QITestResult _objsubTest4 = new QITestResult(@"TD_1_16_2_3 : Verify PLA response", 4);

				// Searches from index 0 for the power transfer phase holding
				// Extended_Control_Error messages; without it, the later checks have no message
				// list to use.
				QIPhaseControl qiPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error);
				if (qiPhase360 != null)
				{
					// The first End_Power_Transfer assertion marks the reference point; later
					// filters compare iMsgInd so only messages logged after it count.
					AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(item => item.msgType == MsgType.End_Power_Transfer);
					if (msgLOadEnd != null)
					{
						List<QIMsg> qimsg = qiPhase360.qIMsgs.FindAll(item => item.msgType == MsgType.Extended_Control_Error && item.iMsgInd > msgLOadEnd.iMsgInd);
						// A positive return from IsconsecutiveXCE with 3 and 5 over the
						// post-reference XCE list is taken as a pass; the two out values are
						// discarded.
						int result = ObjComm.obj_MPPhelper.IsconsecutiveXCE(_objsubTest2, out _, out _, qimsg, 3, 5);
						if (result > 0)
							_objsubTest2.UpdateTestResult(TestResult.PASS);
						testobj.AddTest(_objsubTest2);
						if (result > 0)
							_objsubTest2.UpdateTestResult(TestResult.PASS);
						testobj.AddTest(_objsubTest2);

						// Looks for a POWERPRESERVATION phase with FOD_Status messages, searching
						// from the transfer phase's index. Its first message supplies the detach
						// time shown in the result.
						QIPhaseControl qiPhasePP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWERPRESERVATION, qiPhase360.index, 0, MsgType.FOD_Status);
						if (qiPhasePP != null)
						{
							_objsubTest3.UpdateTestResult(TestResult.PASS);
							// First() throws InvalidOperationException if the phase has no
							// messages; the catch below logs it, and no later sub-test is added.
							ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest3, qiPhasePP.qIMsgs.First(), "Detach found at " + StaticHelpers.FormatTime(qiPhasePP.qIMsgs.First().dStartTime));
							testobj.AddTest(_objsubTest3);

						}
						else
						{
							_objsubTest3.UpdateTestResult(TestResult.FAIL);
							_objsubTest3.UpdateTestDesc("DUT failed to detach after applying offset");
							testobj.AddTest(_objsubTest3);
						}

						// Unlike the XCE list, this PLA list is taken from the whole transfer
						// phase, not only after the reference point.
						List<QIMsg> lstPLA = qiPhase360.qIMsgs.FindAll(item => item.msgType == MsgType.Power_Loss_Accounting);
						if (lstPLA != null)
						{
							QIMsg objresp = null;
							// Each PLA's response is decoded with CEBITSTRING. A PLAPPN or
							// PLAFence response fails and stops the loop, any other response
							// passes and continues, and a missing response is inconclusive and
							// stops. For example, responses PLAPPP, PLAPPP, PLAPPN give two
							// passes, then FAIL on the third.
							for (int i = 0; i < lstPLA.Count; i++)
							{
								objresp = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPhase360.qIMsgs, lstPLA[i], MsgDecodedEnum.CEBITSTRING);
								if (objresp != null)
								{
									if (objresp.msgType == MsgType.PLAPPN || objresp.msgType == MsgType.PLAFence)
									{
										_objsubTest4.UpdateTestResult(TestResult.FAIL);
										_objsubTest4.UpdateTestDesc(string.Format("{0} Response found for PLA packet at {1}", objresp.msgType, StaticHelpers.FormatTime(objresp.dStartTime)));
										break;
									}
									else
									{
										_objsubTest4.UpdateTestResult(TestResult.PASS);
									}
								}
								else
								{
									_objsubTest4.UpdateTestResult(TestResult.INCONCLUSIVE);
									_objsubTest4.UpdateTestDesc("Response message for PLA packet was not found, Verify sequence and rerun");
									break;
								}
							}
							// With an empty PLA list the loop never runs, so sub-test 4 is added
							// with no result set by this method.
							testobj.AddTest(_objsubTest4);
							// objresp is the last response examined; it is null when the loop
							// stopped on a missing response or never ran, and then no mapping is
							// added.
							if (objresp != null)
								ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest4, objresp.GlobalPktIndex, objresp.dStartTime, objresp.dStopTime);
						}
						else
						{
							_objsubTest4.UpdateTestResult(TestResult.INCONCLUSIVE);
							_objsubTest4.UpdateTestDesc("PLA packet was not found, Verify sequence and rerun");
							testobj.AddTest(_objsubTest4);
						}
					}
					else
					{
						_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
						_objsubTest1.UpdateTestDesc("Target load power was not regulated, Verify setup and rerun");
						testobj.AddTest(_objsubTest1);
					}
				}
				else
				{
					_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
					_objsubTest1.UpdateTestDesc("360KHz sequence Power transfer phase was not found verify setup and rerun");
					testobj.AddTest(_objsubTest1);
				}
			}
			catch (Exception excp)
			{
				// Exceptions are only logged with the test id; sub-tests already added to testobj
				// remain.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + excp);
			}
			return rc;
		}
	}

	/// <summary>
	/// Runs MPP test case 5 with maximum-temperature tracking on. It checks for an ACKed PLA
	/// followed by a NAK within a time window, or otherwise for a prompt move into power
	/// preservation.
	/// </summary>
	public class TD_1_16_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT : iTestCase
	{
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

		public TD_1_16_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool rc = false;
			ObjComm.Start_Service(testCase.TestId, null, false, 1000);
			if (testCase.TestResultObject.m_IsSelected == true)
			{
				CoilType txcoiltype = CoilType.AFreeMoveableTp3;
				// Turns on max-temperature tracking in the real-time data manager before the test
				// case starts.
				FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
				ObjComm.startTestCase_MPP(5, txcoiltype, MPP_TestCase_Phase.FOD_Test_Phase, true, true);
				ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.WitricityForTesting, true, true);
				ObjComm.Pol_UserInteractions(TestAction.Attach, txcoiltype, true, true);
				// Uses the waitforvalidMsgs1_10_2_4 variant with 10 and 300, which also takes the
				// test case details.
				ObjComm.waitforvalidMsgs1_10_2_4(10, 300, testCase, ObjComm.iFWmsupdateCount,
					                                 new StatusMessage(new List<StatusMessageElement>(), StatusMessage.eStatusParsingResult.SUCCESS));
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_MPP_FODResponse_ValidDevicewith175mW, txcoiltype));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return rc;
		}

		public bool ValidateTest()
		{
			bool rc = false;
			ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return rc;
		}

		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool rc = false;
			try
			{
				QITestResult _objsubTest1 = new QITestResult(@"TD_1_16_2_5 : Establish communication with BSUT", 1);
				QITestResult _objsubTest2 = new QITestResult(@"TD_1_16_2_5 : Verify TPR's PLAPX response", 2);
				QITestResult _objsubTest3 = new QITestResult(@"TD_1_16_2_5 : Verify power signal disconnect", 3);
				QITestResult _objsubTest4 = new QITestResult(@"TD_1_16_2_5 : Verify VSafe after NAK response", 3);

				QIPhaseControl qiPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error);
				if (qiPhase360 != null)
				{
					AssersionMsg msgLoad_rampEnd = QIPktData.FWassersionMsgs.Find(item => item.msgType == MsgType.End_Power_Transfer);
					if (msgLoad_rampEnd != null)
					{
						// The first PLA after the reference point is only an anchor; msgListPLA
						// holds the PLAs after it, and msgListPLA[0] is the timing origin for
						// sub-tests 3 and 4.
						QIMsg firstPla = qiPhase360.qIMsgs.Find(y => y.iMsgInd > msgLoad_rampEnd.iMsgInd && y.msgType == (MsgType)MsgType.Power_Loss_Accounting);
						if (firstPla != null)
						{
							List<QIMsg> msgListPLA = qiPhase360.qIMsgs.FindAll(x => x.iMsgInd > firstPla.iMsgInd && x.msgType == (MsgType)MsgType.Power_Loss_Accounting);
							// Walks the later PLAs until one gets a PLAPPP (ACK) response. Non-ACK
							// responses are skipped. Each PLA without a response updates sub-test
							// 1 as inconclusive and adds it again.
							for (int i = 0; i < msgListPLA.Count; i++)
							{
								QIMsg objResp = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPhase360.qIMsgs, msgListPLA[i], MsgDecodedEnum.CEBITSTRING);
								if (objResp != null)
								{
									if (objResp.msgType == MsgType.PLAPPP)//Ack
									{
										_objsubTest2.UpdateTestResult(TestResult.PASS);
										testobj.AddTest(_objsubTest2);
										// Only PLAs after the ACKed packet are checked for a
										// PLAPPN (NAK) response.
										List<QIMsg> lstPLa520 = qiPhase360.qIMsgs.FindAll(x => x.iMsgInd > msgListPLA[i].iMsgInd && x.msgType == (MsgType)MsgType.Power_Loss_Accounting);
										if (lstPLa520.Count > 0)
										{
											bool val1 = false;
											foreach (QIMsg plA in lstPLa520)
											{
												QIMsg plA520 = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPhase360.qIMsgs, plA, MsgDecodedEnum.CEBITSTRING);
												// Every NAK found re-decides sub-test 4 and adds it
												// again, so the verdict of the last NAK in the list
												// stands.
												if ((plA520 != null) && (plA520.msgType == (MsgType)MsgType.PLAPPN))//Nack
												{
													val1 = true;
													double diff = Math.Abs(msgListPLA[0].dStopTime - plA520.dStopTime);
													// The window is strict and measured from
													// msgListPLA[0], not from the ACKed packet. With an
													// origin stop time of 50.0, a NAK stopping at 57.9
													// passes and one at 58.0 fails.
													if ((msgListPLA[0].dStopTime + 8) > plA520.dStopTime)
													{
														ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest4, plA520.GlobalPktIndex, msgListPLA[0].dStopTime, plA520.dStopTime,
															                                  "New safe power was reached within Expected time after Inserting RFO is " + StaticHelpers.FormatTime(diff));
														_objsubTest4.UpdateTestResult(TestResult.PASS);
													}
													else
													{
														ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest4, plA520.GlobalPktIndex, msgListPLA[0].dStopTime, plA520.dStopTime,
															                                  "New safe power was not reached within Expected time after Inserting RFO is " + StaticHelpers.FormatTime(diff));
														_objsubTest4.UpdateTestResult(TestResult.FAIL);
													}
													testobj.AddTest(_objsubTest4);
												}
											}
											// When later PLAs exist but none got a NAK, sub-test 4
											// fails and is mapped to the ACK response.
											if (!val1)
											{
												ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest4, objResp, "New safe power was not reached after NAK response");
												_objsubTest4.UpdateTestResult(TestResult.FAIL);
												testobj.AddTest(_objsubTest4);
											}
										}
										else
										{
											_objsubTest4.UpdateTestDesc("New safe power was not reached after NAK response");
											_objsubTest4.UpdateTestResult(TestResult.FAIL);
											testobj.AddTest(_objsubTest4);
										}
										// Returning here means the detach check below runs only
										// when no ACK was found in the loop.
										return rc;
									}
								}
								else
								{
									_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
									ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest1, msgListPLA[i], "Response not found for the PLA packet at " + StaticHelpers.FormatTime(msgListPLA[i].dStartTime));
									testobj.AddTest(_objsubTest1);
								}
							}
							// The power preservation phase counts only if it is the very next
							// phase after the transfer phase; a later or missing one fails
							// sub-test 3.
							QIPhaseControl qiPhasePP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.POWERPRESERVATION, qiPhase360.index, 0, MsgType.FOD_Status);
							if ((qiPhasePP != null) && (qiPhasePP.index == (qiPhase360.index + 1)))
							{
								QIMsg fodPP = qiPhasePP.qIMsgs.Find(x => x.msgType == MsgType.FOD_Status);
								// With no PLA after the reference packet there is no timing
								// reference, so sub-test 3 is reported as Inconclusive.
								if (msgListPLA.Count == 0)
								{
									_objsubTest3.UpdateTestResult(TestResult.INCONCLUSIVE);
									_objsubTest3.UpdateTestDesc("PLA packet after loadRamp reference was not found, verify & rerun");
									testobj.AddTest(_objsubTest3);
									return rc;
								}
								double diff = Math.Abs(fodPP.dStopTime - msgListPLA[0].dStopTime);
								// This bound is inclusive, unlike sub-test 4's. With an origin of
								// 50.0, a FOD_Status stopping at 58.0 passes and one at 58.1
								// fails.
								if ((msgListPLA[0].dStopTime + 8) >= fodPP.dStopTime)
								{
									_objsubTest3.UpdateTestResult(TestResult.PASS);
									ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest3, fodPP.GlobalPktIndex, msgListPLA[0].dStopTime, fodPP.dStopTime,
									                                  "Detach was observed within Expected timing after Inserting RFO is " + StaticHelpers.FormatTime(diff));
								}
								else
								{
									_objsubTest3.UpdateTestResult(TestResult.FAIL);
									ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(_objsubTest3, fodPP.GlobalPktIndex, msgListPLA[0].dStopTime, fodPP.dStopTime,
									                                  "Detach was  not observed within Expected timing after Inserting RFO is " + StaticHelpers.FormatTime(diff));
								}
								testobj.AddTest(_objsubTest3);
							}
							else
							{
								// Reached when no power preservation phase exists or it does not
								// directly follow the transfer phase.
								_objsubTest3.UpdateTestResult(TestResult.FAIL);
								_objsubTest3.UpdateTestDesc("Detach was not observed after RFO Insertion, verify & rerun ");
								testobj.AddTest(_objsubTest3);
							}
						}
						else
						{
							_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
							_objsubTest1.UpdateTestDesc("After loadRamp, Plax packet was not found, verify & rerun");
							testobj.AddTest(_objsubTest1);
						}
					}
					else
					{
						_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
						_objsubTest1.UpdateTestDesc("Maximum power was not regulated, verify setup and rerun");
						testobj.AddTest(_objsubTest1);
					}
				}
				else
				{
					_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
					_objsubTest1.UpdateTestDesc("360Khz power transfer phase was not found, verify setup and rerun");
					testobj.AddTest(_objsubTest1);
				}
			}
			catch (Exception excp)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + excp);
			}
			return rc;
		}
	}

	/// <summary>
	/// Runs MPP test case 6 with four temperature channels and a user-positioned foreign object. It
	/// passes if the load reached its end marker and the peak temperature stayed at or below 85.
	/// </summary>
	public class TD_1_16_2_6_MPP_PTX_FOD_INPOWER_FO_HEATING_TC1 : iTestCase
	{
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
		public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
		private List<QIvalidationhelper> _qivalidation = null;
		public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

		public TD_1_16_2_6_MPP_PTX_FOD_INPOWER_FO_HEATING_TC1()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		public bool ExecuteTestcase()
		{
			bool rc = false;
			// Temp1 to Temp4 are the channels passed to Start_Service, so the thermocouple
			// readings feed the maximum-temperature value.
			List<MeasurementChannels> activeChannel = new List<MeasurementChannels>();
			activeChannel.Add(MeasurementChannels.Temp1);
			activeChannel.Add(MeasurementChannels.Temp2);
			activeChannel.Add(MeasurementChannels.Temp3);
			activeChannel.Add(MeasurementChannels.Temp4);
			ObjComm.Start_Service(testCase.TestId, activeChannel, true);
			if (testCase.TestResultObject.m_IsSelected == true)
			{
				CoilType txcoiltype = CoilType.AFreeMoveableTp3;
				FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable = true;
				// The thermo mux is configured only when temperature data is not already enabled.
				if (!FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
					ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ConfigureThermoMux(true);
				// When the stream flag and the data flag differ, the test does not run. A helper
				// is still captured, and the whole test is marked inconclusive.
				if (FWAppObj.FWHost.RTDataManager.TemperatureStreamEnable == FWAppObj.FWHost.RTDataManager.TemperatureDataEnabled)
				{
					FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
					ObjComm.startTestCase_MPP(6, txcoiltype, MPP_TestCase_Phase.FOD_Test_Phase, true, true);
					ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.WitricityForTesting, true, true);
					TelroTraTPR.TestExecutionStatus executionstatus = m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.GetTestStatus();
					// Positions come from the test case enum; if they or the popup text are null,
					// or the user does not press OK, no helper is added and ValidateTest then does
					// nothing.
					string[] Positions = EnumHelper.GetRFOPositionsFromENUM(testCase.TestCaseEnum);
					if (Positions != null)
					{
						string[] pos = ObjComm.obj_MPPhelper.positionPOPUPForINPower(Positions);
						if (pos != null)
						{
							// The prompt joins elements 1 and 3 of the popup array, so that array
							// needs at least four entries.
							DialogResult dr = FWAppObj.FWHost.ShowMessage(pos[1] + pos[3], FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.OK,
							                                              MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true, null);
							if (dr == DialogResult.OK)
							{
								ObjComm.Pol_UserInteractions(TestAction.Attach, txcoiltype, false, true);
								// Waits with 10 and 1800 and the chosen positions, using the same
								// message-count baseline and empty status message as the other
								// cases.
								ObjComm.waitforvalidTD_1_10_2_5_MPP_PTX_FOD_INPOWER_FO_HEATING(10, 1800, pos, ObjComm.iFWmsupdateCount,
				                                                                              new StatusMessage(new List<StatusMessageElement>(), StatusMessage.eStatusParsingResult.SUCCESS));
								// Tracking is turned off right after the wait; MaxTemperatureValue
								// is read later in ValidateSubtest.
								FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = false;
								qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_MPP_FODResponse_ValidDevicewith175mW, txcoiltype));
							}
						}
					}
				}
				else
				{
					// Adding a helper here too means ValidateTest still validates this run.
					qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_MPP_FODResponse_ValidDevicewith175mW, txcoiltype));
					testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
					testCase.TestResultObject.UpdateTestDesc("Unable to get Thermomux Data, Verfiy setup and re-run again.");
				}
			}
			ObjComm.Stop_Service(testCase.TestId);
			return rc;
		}

		public bool ValidateTest()
		{
			bool rc = false;
			// The count check lets a run that added no helper finish validation without an
			// exception.
			if (qIvalidationhelpers.Count > 0)
				ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
			return rc;
		}

		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool rc = false;
			try
			{
				QITestResult _objsubTest1 = new QITestResult(@"TD_1_16_2_6 : Establish communication with BSUT", 1);
				QITestResult _objsubTest2 = new QITestResult(@"TD_1_16_2_6 : Verify load power", 2);
				QITestResult _objsubTest3 = new QITestResult(@"TD_1_16_2_6 : Verify Max Temperature", 3);

				QIPhaseControl qiPhase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Extended_Control_Error);
				if (qiPhase360 != null)
				{
					AssersionMsg msgLOadEnd = QIPktData.FWassersionMsgs.Find(item => item.msgType == MsgType.End_Power_Transfer);
					if (msgLOadEnd != null)
					{
						// Load power passes only on the presence of the End_Power_Transfer marker;
						// no message content is inspected.
						_objsubTest2.UpdateTestResult(TestResult.PASS);
						testobj.AddTest(_objsubTest2);
						// The peak is read live from the data manager at validation time, not from
						// the captured helper; 85.0 passes, and anything above it fails.
						double val = FWAppObj.FWHost.RTDataManager.MaxTemperatureValue;
						if ((val) <= 85.0)
						{
							_objsubTest3.UpdateTestResult(TestResult.PASS);
							_objsubTest3.UpdateTestDesc("Measured temperature during the complete test run was not exceeded 85C");
							testobj.AddTest(_objsubTest3);
						}
						else
						{
							_objsubTest3.UpdateTestResult(TestResult.FAIL);
							_objsubTest3.UpdateTestDesc("Measured temperature during the complete test run was exceeded 85C");
							testobj.AddTest(_objsubTest3);
						}
					}
					else
					{
						_objsubTest2.UpdateTestResult(TestResult.INCONCLUSIVE);
						_objsubTest2.UpdateTestDesc("Final load was not found, verify setup and rerun");
						testobj.AddTest(_objsubTest2);
					}
				}
				else
				{
					_objsubTest1.UpdateTestResult(TestResult.INCONCLUSIVE);
					_objsubTest1.UpdateTestDesc("360Khz power transfer phase was not found, verify setup and rerun");
					testobj.AddTest(_objsubTest1);
				}
			}
			catch (Exception excp)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + excp);
			}
			return rc;
		}
	}
}

/*
 * Runs a power transfer test on an automotive coil and then grades the captured packets.
 * ExecuteTestcase prompts for data packets and power transfer, waits for messages and stores them
 * in qIvalidationhelpers. ValidateTest hands the first captured set to ValidateSubTest.
 * ValidateSubTest finds the power transfer phase entered with CE -60 and checks the mode select
 * request in the pre-regulation phase before it. It then finds the voltage regulation after the
 * 19.6 load step and measures Uro and Vro around up to five later CE -60 packets. Every check
 * becomes a child result added to the caller's result object, and AddStatusMsgs supplies the
 * prompt used while waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.QITestFiles;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Power_Transfer_Phase_Tests
{
	internal class TEST_PTX_CPX_POW_S12_PCH_003 : TCExecutionAbstract
	{

		public override void PreExecutionCheck()
		{

		}

		public override bool PreValidationCheck()
		{
			//Pre validations. 
			//Add below return false when failed in any crucial steps
			//Add warning msg in the return object
			return true;            //All Validations succeeded!
		}

		public override bool ExecuteTestcase()
		{
			bool bRet = false;
			// The service is started before the selection check, and Stop_Service below runs in
			// both cases, so start and stop always stay paired.
			ObjComm.Start_Service(testCase.TestId.ToString(), null, false);

			if (testCase.TestResultObject.m_IsSelected)
			{
				ObjComm.StartTestCase_V_1_3(54, CoilType.Automotive_WPC, SectionID.Foreign_Object_Detection, false, true, null, false, -1, 
					true, 0, false, false, 1, QISpecVersion.v_2_2_3);
				ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
				ObjComm.Pol_UserInteractions(TestAction.Start_data_pkts, CoilType.NotSet, true, true, false);
				ObjComm.Pol_UserInteractions(TestAction.Start_Power_Transfer, CoilType.Automotive_WPC, true, true, false);
				// AddStatusMsgs provides the on-screen prompt shown until a Control_Error packet
				// arrives, with the five-minute constant as the wait limit.
				ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				// Only one helper is added per run, and ValidateTest reads only index 0.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NotSet, CoilType.Automotive_WPC));
			}

			ObjComm.Stop_Service(testCase.TestId.ToString());
			return bRet;

		}

		public override bool ValidateTest()
		{
			bool bRet = false;

			// An empty list means no capture happened, for example when the case was not selected,
			// so the result is marked RESERVED instead of being graded.
			if (qIvalidationhelpers.Count > 0)
			{
				bRet = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.RESERVED);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
			}
			return bRet;
		}
		public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
		{
			bool bRet = false;
			try
			{
				// All five child results are built up front so that every failure branch below can
				// fill in and attach ndVoltageDiffResult without creating it.
				var ndVoltageDiffResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Power Transfer Phase", 1);
				var ndCeResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify CE/-60 Packets", 2);
				var ndPchdataResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify PCH packet", 5);
				var ndCongfigurationPckt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Configuration packet", 6);
				var ndTimeingTmCount = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Measure T_interval ", 7);

				//verify entry into power transfer phase with -60 ce data pkt value
				QIPhaseControl objPwrTnsPhs = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 
					MsgType.CE_Trem, -60, MsgDecodedEnum.Control_Error);

				// A null phase means no CE -60 was seen in power transfer, which ends validation
				// with a RESERVED result.
				if (objPwrTnsPhs != null)
				{
					//Getting Negotiation phase
					QIPhaseControl objNegotiationPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Pre_Regulation_Phase, objPwrTnsPhs.index);
					if (objNegotiationPhase != null)
					{
						// Takes the last Mode_Select_Request with RQ value 7 from the
						// pre-regulation phase found before the power transfer phase index.
						var MSGSRQval = ObjComm.objhelper.GetExpectedLastQIMessage(objNegotiationPhase.qIMsgs, MsgType.Mode_Select_Request, MsgDecodedEnum.RQ, 7);

						if (MSGSRQval != null)
						{
							// The PCH result is attached whether or not the request was found, so
							// a missing request shows up as RESERVED instead of being silently
							// dropped.
							ObjComm.objhelper.VerifySpecificRequest_V2_1(ndPchdataResult, MSGSRQval, 7);
							qITest.AddTest(ndPchdataResult, true);
						}
						else
						{
							ndPchdataResult.UpdateTestResult(TestResult.RESERVED);
							ndPchdataResult.UpdateTestDesc("Tester failed to send SRQ/pch data packet",-1);
							qITest.AddTest(ndPchdataResult, true);
						}
						// If no load assertion matches 19.6, the branch at the end marks the
						// voltage result RESERVED and no voltages are measured.
						AssersionMsg getEloadMessage = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 19.6, 2);
						// Starts as the full message list and is narrowed only when a voltage
						// regulation assertion is found after the load step.
						List<QIMsg> QIMsgToAnalyse = qIvalidationhelper.qIMsgs;
						if (getEloadMessage != null)
						{
							// Picks the first VoltageRegulation assertion that starts after the
							// load assertion, so only packets sent after regulation settled are
							// analysed.
							AssersionMsg VoltageRegulationAfter19_6R = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageRegulation && x.dStartTime > getEloadMessage.dStartTime);
							if (VoltageRegulationAfter19_6R != null)
							{
								QIMsgToAnalyse = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter19_6R.dStartTime);
								ndVoltageDiffResult.UpdateTestResult(TestResult.PASS);
								qITest.AddTest(ndVoltageDiffResult, true);

								List<QIMsg> CE_CE_Sequence = ObjComm.objhelper.GetQImsgSequencefromList(objPwrTnsPhs.qIMsgs,
									new List<MsgType> { MsgType.CE_Trem, MsgType.CE_Trem }, out _);
								// At least five CE packets carrying -60 are needed for PASS; the
								// timing map then spans from the first match to the last.
								var ceValuesMatch = ObjComm.objhelper.GetCEMsgswithExpectedValues(QIMsgToAnalyse, qIvalidationhelper.qIMsgs[0].iMsgInd, new List<int> { -60 }, 5);
								if (ceValuesMatch.Count >= 5)
								{
									ndCeResult.UpdateTestResult(TestResult.PASS);
									ndCeResult.Map_TestResult_Index_Timing(ceValuesMatch.First().GlobalPktIndex, ceValuesMatch.First().dStartTime, ceValuesMatch.Last().dStartTime);
								}
								else
								{
									ndCeResult.UpdateTestResult(TestResult.RESERVED);
								}
								ndCeResult.UpdateTestDesc("Tester sent " + ceValuesMatch.Count.ToString() + " CE packets with -60 value", -1);
								qITest.AddTest(ndCeResult, true);

								// Count numbers the measurements Uro1 to Uro5, and the loop ends
								// once five -60 packets have been measured.
								int Count = 0;
								for (int index = 0; index < QIMsgToAnalyse.Count; index++)
                                {
									if (Count == 5)
										break;

									var decodedItem = ObjComm.objhelper.GetQIdecodedElement(QIMsgToAnalyse[index].iMsgElements,
										MsgDecodedEnum.Control_Error);
									// Messages without a Control_Error element give null here,
									// which never equals -60, so they are skipped without
									// throwing.
									if (decodedItem?.DecodedVal == -60)
                                    {
										Count++;

										QITestResult ndUroResult = new QITestResult(string.Format("{0} : Measure Voltage Uro{1}", testCase.TestDetailsfromSpecVersion._testID, Count), 3);
										QITestResult ndDiffUroVroResult = new QITestResult(string.Format("{0} : Verify the Voltage difference Uro{1} - Vro{2}", testCase.TestDetailsfromSpecVersion._testID, Count, Count), 4);
										QITestResult ndVroResult = new QITestResult(string.Format("{0} : Measure Voltage Vro{1}", testCase.TestDetailsfromSpecVersion._testID, Count), 8);

										// Uro is sampled 10 ms before the CE packet starts and Vro
										// 99.5 ms after it stops; the two calls differ only in
										// time.
										double UroMeasurementVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMsgToAnalyse[index].dStartTime - 0.01, 0.0001, "");
										double VroMeasurementVal = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, QIMsgToAnalyse[index].dStopTime + 0.0995, 0.0001, "");

										ndUroResult.UpdateTestResult(TestResult.PASS);
										ndUroResult.UpdateTestDesc(string.Format("Measured Uro{0} is ",Count) + 
											StaticHelpers.FormatVolt(UroMeasurementVal, Units.VOLTS, 3) + " at " + StaticHelpers.FormatTime(QIMsgToAnalyse[index].dStartTime - 0.01, Units.SECONDS), -1);
										// The mapped window is the 1 ms from 10 ms to 9 ms before
										// the packet start.
										ndUroResult.Map_TestResult_Index_Timing(QIMsgToAnalyse[index].GlobalPktIndex, QIMsgToAnalyse[index].dStartTime - 0.01, QIMsgToAnalyse[index].dStartTime - 0.009);
										// Voltages are stored in millivolts, so the value is
										// multiplied by 1000 and tagged with the m prefix.
										testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.non_rectified_voltage, 
											(QIMsgToAnalyse[index]?.dStartTime - 0.01).ToString(), UroMeasurementVal * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.m));

										ndVroResult.UpdateTestResult(TestResult.PASS);
										ndVroResult.UpdateTestDesc(string.Format("Measured Vro{0} is ", Count) + 
											StaticHelpers.FormatVolt(VroMeasurementVal, Units.VOLTS, 3) + " at " + StaticHelpers.FormatTime(QIMsgToAnalyse[index].dStopTime + 0.0995, Units.SECONDS), -1);
										ndVroResult.Map_TestResult_Index_Timing(QIMsgToAnalyse[index].GlobalPktIndex, QIMsgToAnalyse[index].dStopTime + 0.0995, QIMsgToAnalyse[index].dStopTime + 0.0996);
										testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, 
											(QIMsgToAnalyse[index]?.dStartTime + 0.0995).ToString(), VroMeasurementVal * 1000, Measurement_Unit.Volt, Measurement_Unit_Prefix.m));

										//Verfiy the difference between the voltage values
										double cnt = Math.Abs((Math.Round(UroMeasurementVal, 3)) - (Math.Round(VroMeasurementVal, 3)));
                                        // Both voltages are rounded to three places first; for
                                        // example 5.1234 and 5.0004 become 5.123 and 5.000, and
                                        // their difference of 0.123 exceeds 0.1, giving FAIL.
                                        if (cnt > 0.1)
											ndDiffUroVroResult.UpdateTestResult(TestResult.FAIL);
                                        else
											ndDiffUroVroResult.UpdateTestResult(TestResult.PASS);
										// The difference is reported in mV, so 0.123 V appears as
										// 123.
										ndDiffUroVroResult.UpdateTestDesc(string.Format("Measured Voltage difference Uro{0} - Vro{1} is ", Count, Count) + StaticHelpers.FormatVolt(cnt * 1000, Units.mV, 3), -1);
										testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Diff_Uro_Vro, 
											(QIMsgToAnalyse[index]?.dStartTime + 0.0995).ToString(), (cnt * 1000), Measurement_Unit.Volt, Measurement_Unit_Prefix.m));

										//Update into main results.
										qITest.AddTest(ndUroResult, true);
										// Each of the five rounds adds three child results, so a
										// full run adds fifteen here.
										qITest.AddTest(ndVroResult, true);
										qITest.AddTest(ndDiffUroVroResult, true);
									}
								}
							}
							else
							{
								// The load step was found but no voltage regulation followed it.
								ndVoltageDiffResult.UpdateTestResult(TestResult.RESERVED);
								ndVoltageDiffResult.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.",-1);
								qITest.AddTest(ndVoltageDiffResult, true);
							}
						}
						else
						{
							ndVoltageDiffResult.UpdateTestResult(TestResult.RESERVED);
							ndVoltageDiffResult.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.",-1);
							qITest.AddTest(ndVoltageDiffResult, true);
						}
					}
					else
					{
						ndVoltageDiffResult.UpdateTestResult(TestResult.RESERVED);
						ndVoltageDiffResult.UpdateTestDesc("BSUT could not enter into Negotiation Phase, verify setup and rerun", -1);
						qITest.AddTest(ndVoltageDiffResult, true);
					}
				}
				else
				{
					ndVoltageDiffResult.UpdateTestResult(TestResult.RESERVED);
					ndVoltageDiffResult.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.",-1);
					qITest.AddTest(ndVoltageDiffResult, true);
				}
			}
			catch (Exception ex)
			{
				// An exception is only logged, and child results already added stay in qITest.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Dump, testCase.TestId + "--> ValidateTest()" + ex?.ToString());
			}
			return bRet;
		}

		//add status messages here 
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> status_list = new List<StatusMessageElement>();
			// The status waits for one Control_Error packet decoded as Control_Error_Value, with
			// one message shown before it arrives and another after.
			StatusMessageElement SED_Val = new StatusMessageElement(MsgType.Control_Error, false, 1,
						MsgDecodedEnum.Control_Error_Value)
			{
				strReceivedExpData = "Tester sent Control Error data packet.",
				strNotreceivedExpData = "Tester yet to send Control Error data packet, please adjust the coil!"
			};
			status_list.Add(SED_Val);
			return new StatusMessage(status_list, 1);
		}


	}
}

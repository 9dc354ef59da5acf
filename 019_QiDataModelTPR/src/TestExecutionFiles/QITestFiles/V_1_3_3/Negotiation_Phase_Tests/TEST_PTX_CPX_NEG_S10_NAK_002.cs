/*
 * Drives and checks a test in which the tester sends a chain of Specific Requests during
 * negotiation on the high-power coil, ending in SRQ/en, and the device is expected to answer
 * SRQ/en with NAK. ExecuteTestcase starts the tester with the SRQ-over-FSK identifier, guides coil
 * positioning, waits for Specific_Request traffic and stores the capture. ValidateSubTest has to
 * run after that, because it reads the stored capture. It finds the negotiation phase, walks the
 * request chain by resource code, and reports four sub-results: phase found, packet order, packet
 * contents, and the response to SRQ/en.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
	class TEST_PTX_CPX_NEG_S10_NAK_002 : TCExecutionAbstract
	{
		public override bool ExecuteTestcase()
		{
			bool ret = false;
			ObjComm.Start_Service(testCase.TestId);
			if (testCase.TestResultObject.m_IsSelected)
			{ 
				ObjComm.StartTestCase_V_1_3((int)QIMsgIdentifier_V_1_3.SRQ_Resource_SRQ_over_FSK, CoilType.HighPowerCoil, SectionID.Section_10_4, false, true, null, false);
				ObjComm.Pol_UserInteractions(TestAction.QiInitialpositioning, CoilType.DynamicCoil);
				ObjComm.Pol_UserInteractions(TestAction.QiPositioning, CoilType.HighPowerCoil);
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				// The capture is stored only for a selected case; otherwise ValidateTest finds an
				// empty list and reports SetupError.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.HighPowerCoil));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return ret;
		}
		public override bool ValidateTest()
		{
			bool ret = false;
			if (qIvalidationhelpers.Count > 0)
			{
				// Only the first helper is checked; one run of ExecuteTestcase adds at most one.
				ret = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.SetupError);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
			}
			return ret;
		}

		public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
		{
			bool ret = false;
			try
			{
				QITestResult test1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : "+ "Verify Negotiation phase",1);
				QITestResult test2_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : "+ "Verify Inserted Packet sequence",2);
				QITestResult test3_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : "+ "Validate Inserted Packets ",3);
				QITestResult test4_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : "+ "Verify the response of SRQ/en",4);

				if (QIHelper.QIAppmode == QIAppMode.E_WPT)
				{
					test1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Negotiation phase", 1);
					test2_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 2);
					test3_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Validate Inserted Packets ", 3);
					test4_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify the response of SRQ/en", 4);
				}

				QIPhaseControl negotiationphase = null;
				// The negotiation phase is the one preceding PTX_In_Use when that phase exists.
				// Otherwise it is searched for by a Specific_Request with resource code 0,
				// repeated with false as the final argument if the first search returns null.
				QIPhaseControl PTX_In_Use_ExpPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_In_Use);
				if (PTX_In_Use_ExpPhase != null)
					negotiationphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PTX_In_Use_ExpPhase.index);
				else
				{
					if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 0, MsgDecodedEnum.SRQ_Resourcecode_V_1_3) != null)
						negotiationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 0, MsgDecodedEnum.SRQ_Resourcecode_V_1_3);
					else
						negotiationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 0, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, false);
				}
				if (negotiationphase != null)
				{
					test1_1.UpdateTestResult(TestResult.Tested);
					qITest.AddTest(test1_1, true);

					List<QIMsg> SRQ_Pkts_in_Neg_phase = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(negotiationphase.qIMsgs, MsgType.Specific_Request);

					QIMsg fsk_pkt = null;
					QIMsg gp_pkt = null;
					QIMsg rep_pkt = null;
					QIMsg rp_pkt = null;
					QIMsg rpr_pkt = null;
					QIMsg en_pkt = null;

					// The chain is followed by resource code in this order: 3 (fsk), 1 (gp), 5
					// (rep), 4 (rp), 2 (rpr), 0 (en). Each later search passes the previous
					// packet's iMsgInd, which ties it to the packet found before it.
					fsk_pkt = ObjComm.objhelper.GetExpectedQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 3);
					if (fsk_pkt != null && fsk_pkt.msgType == MsgType.Specific_Request)
					{
						test2_2.UpdateTestResult(TestResult.Tested);
						test2_2.UpdateTestDesc("Tester sent SRQ/fsk at " + StaticHelpers.FormatTime(fsk_pkt.dStartTime));
						// Each verified packet adds its findings to sub-result 3 through
						// VerifySpecificRequest. The call gets the expected resource code plus
						// further arguments that differ per packet, for example 10 for gp and rp
						// and 62 for rep.
						ObjComm.objhelper.VerifySpecificRequest(test3_3, fsk_pkt, 3, -1, 0, 0);
						ModuleHelperTPR.Map_TestResult_Index_Timing(test2_2, fsk_pkt.GlobalPktIndex, fsk_pkt.dStartTime, fsk_pkt.dStopTime);
						ModuleHelperTPR.Map_TestResult_Index_Timing(test3_3, fsk_pkt.GlobalPktIndex, fsk_pkt.dStartTime, fsk_pkt.dStopTime);
						// Sub-result 2 becomes Tested as soon as fsk is found, and each later find
						// only adds a description. A broken chain therefore shows up in sub-result
						// 3 as SetupError, naming the first packet that is missing.
						gp_pkt = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 1, fsk_pkt.iMsgInd);
						if (gp_pkt != null)
						{
							test2_2.UpdateTestDesc("Tester sent SRQ/gp at " + StaticHelpers.FormatTime(gp_pkt.dStartTime));
							ObjComm.objhelper.VerifySpecificRequest(test3_3, gp_pkt, 1, -1, 10);
							rep_pkt = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 5, gp_pkt.iMsgInd);
							if (rep_pkt != null)
							{
								test2_2.UpdateTestDesc("Tester sent SRQ/rep at " + StaticHelpers.FormatTime(rep_pkt.dStartTime));
								ObjComm.objhelper.VerifySpecificRequest(test3_3, rep_pkt, 5, -1, 62);
								rp_pkt = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 4, rep_pkt.iMsgInd);
								if (rp_pkt != null)
								{
									test2_2.UpdateTestDesc("Tester sent SRQ/rp at " + StaticHelpers.FormatTime(rp_pkt.dStartTime));
									ObjComm.objhelper.VerifySpecificRequest(test3_3, rp_pkt, 4, -1, 10);
									rpr_pkt = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 2, rp_pkt.iMsgInd);
									if (rpr_pkt != null)
									{
										test2_2.UpdateTestDesc("Tester sent SRQ/rpr at " + StaticHelpers.FormatTime(rpr_pkt.dStartTime));
										// SRQ/en is the last link and the only one whose variable
										// is read after the chain. For example, if fsk, gp and rep
										// are found but rp is not, sub-result 3 names SRQ/rp,
										// en_pkt stays null, and sub-result 4 becomes SetupError.
										en_pkt = ObjComm.objhelper.GetExpectedLastQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 0, rpr_pkt.iMsgInd);
										if (en_pkt != null)
										{
											test2_2.UpdateTestDesc("Tester sent SRQ/en at " + StaticHelpers.FormatTime(en_pkt.dStartTime));
											test2_2.UpdateTestDesc("Tester sent expected packet sequence i.e, SRQ/fsk SRQ/gp SRQ/rep SRQ/rp SRQ/rpr SRQ/en ");
											ObjComm.objhelper.VerifySpecificRequest(test3_3, en_pkt, 0, 1, -1);
										}
										else
										{
											test3_3.UpdateTestResult(TestResult.SetupError);
											test3_3.UpdateTestDesc("Tester unable to send SRQ/en, Verify the setup and rerun");
										}
									}
									else
									{
										test3_3.UpdateTestResult(TestResult.SetupError);
										test3_3.UpdateTestDesc("Tester unable to send SRQ/rpr, Verify the setup and rerun");
									}
								}
								else
								{
									test3_3.UpdateTestResult(TestResult.SetupError);
									test3_3.UpdateTestDesc("Tester unable to send SRQ/rp, Verify the setup and rerun");
								}
							}
							else
							{
								test3_3.UpdateTestResult(TestResult.SetupError);
								test3_3.UpdateTestDesc("Tester unable to send SRQ/rep, Verify the setup and rerun");
							}
						}
						else
						{
							test3_3.UpdateTestResult(TestResult.SetupError);
							test3_3.UpdateTestDesc("Tester unable to send SRQ/gp, Verify the setup and rerun");
						}
					}
					else
					{
						test3_3.UpdateTestResult(TestResult.SetupError);
						test3_3.UpdateTestDesc("Tester unable to send SRQ/fsk, Verify the setup and rerun");
					}

					// Sub-results 2 and 3 are added whatever the chain produced, before the
					// response check.
					qITest.AddTest(test2_2, true);
					qITest.AddTest(test3_3, true);

					// Only a complete chain reaches the response check, because en_pkt is assigned
					// only at its end.
					if (en_pkt != null)
					{
						// The reply to SRQ/en is searched in the whole capture. NAK gives Tested,
						// any other packet type FAIL, and no reply SetupError; in each case the
						// SRQ/en packet's index and times are mapped onto sub-result 4.
						QIMsg en_response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, en_pkt, MsgDecodedEnum.Sub_ID);
						if (en_response != null)
						{
							if (en_response.msgType == MsgType.NAK)
								test4_4.UpdateTestResult(TestResult.Tested);
							else
								test4_4.UpdateTestResult(TestResult.FAIL);
							test4_4.UpdateTestDesc("Response obtained for SRQ/en data packet is " + en_response.msgType.ToString());
						}
						else
						{
							test4_4.UpdateTestResult(TestResult.SetupError);
							test4_4.UpdateTestDesc("No Response obtained for SRQ/en data packet");
						}
						ModuleHelperTPR.Map_TestResult_Index_Timing(test4_4, en_pkt.GlobalPktIndex, en_pkt.dStartTime, en_pkt.dStopTime);
					}
					else
					{
						test4_4.UpdateTestDesc("Tester unable to send SRQ/en packet, Verify the setup and rerun");
						test4_4.UpdateTestResult(TestResult.SetupError);
					}
					qITest.AddTest(test4_4, true);
				}
				else
				{
					// Without a negotiation phase, only sub-result 1 is reported.
					test1_1.UpdateTestResult(TestResult.SetupError);
					test1_1.UpdateTestDesc("BSUT couldnot enter into negotiation phase with SRQ/en packet, Verify the setup and rerun");
					qITest.AddTest(test1_1, true);
				}
			}
			catch (Exception ex)
			{
				// Sub-results added before an exception remain on qITest; the exception is only
				// logged.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
			}
			return ret;
		}
		/// <summary>
		/// A single-element status list: a Specific_Request matched on Sub_ID, with texts for
		/// whether the request sequence has arrived yet.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> list = new List<StatusMessageElement>();

			StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Sub_ID, null);
			statusMessageElement1.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
			statusMessageElement1.strNotreceivedExpData = "Tester yet to send sequence of SRQ packets, please adjust the coil!";

			list.Add(statusMessageElement1);

			StatusMessage statusMessage = new StatusMessage(list, 1);
			return statusMessage;
		}

		public override void PreExecutionCheck()
		{
			throw new NotImplementedException();
		}

		public override bool PreValidationCheck()
		{
			throw new NotImplementedException();
		}
	}
}

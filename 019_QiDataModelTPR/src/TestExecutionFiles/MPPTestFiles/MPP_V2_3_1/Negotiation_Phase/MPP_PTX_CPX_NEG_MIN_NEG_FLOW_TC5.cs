/*
 * Follows one MPP flow from 128 kHz down to a restart at 360 kHz and rates seven sub-results from
 * a single capture. The capture uses the non-25W start path with the design 40 coil type.
 * ValidateSubTest walks the captured phases in a nested chain. Most lookups start from the index
 * of the phase found before them, so the order of phases in the capture matters. When a required
 * phase or packet is missing, the sub-result at that point fails and the deeper sub-results are
 * never added to the main result.
 */
using AppFrameWork;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
	public class MPP_PTX_CPX_NEG_MIN_NEG_FLOW_TC5 : TCExecutionAbstract
	{
		public override void PreExecutionCheck()
		{
		}

		public override bool PreValidationCheck()
		{
			return true;
		}
		/// <summary>
		/// This waits with 180 where the 25W cases use 600, and it stops the service with extra
		/// arguments. Both calls bracket the capture whether or not the case is selected.
		/// </summary>
		public override bool ExecuteTestcase()
		{
			bool isExecuted_DuringExecution = false;

			ObjComm.Start_Service(testCase.TestId, null, false, 223);
			if (testCase.TestResultObject.m_IsSelected)
			{
				// Sub TC1.2
				CoilType coilType = CoilType.CoilDesignName40;
				// The packets are cleared here, so only messages from this mate and negotiation
				// onward reach validation.
				ObjComm.startTestCase_MPP(9, coilType, MPP_TestCase_Phase.Negotiation_Phase); //clear qi data pkts
				// Mate here 
				ObjComm.Pol_UserInteractions(TestAction.MateTest, CoilType.EPP_Coil, true, true, false);
				ObjComm.Pol_UserInteractions(TestAction.Negotiation, coilType, true, true, false);
				// wait for valid qi packets (rep == 0, not last pkt) to be captured for time out of 20 sec, this guarantee that data selector is in valid window. A (min/min) should be negotiated
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new System.Collections.Generic.List<StatusMessageElement>(), 0));//wait 20s for valid identification message
																																							// Update data collection
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest1, coilType));
			}
			ObjComm.Stop_Service(testCase.TestId, null, false);

			return isExecuted_DuringExecution;
		}
		/// <summary>
		/// Only the first stored helper is validated. If none was stored, the case fails at once.
		/// </summary>
		public override bool ValidateTest()
		{
			bool isBestSubtestErrorCode = false;
			if (qIvalidationhelpers.Count > 0)
			{
				ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");// Pre/post validation error
			}
			return isBestSubtestErrorCode;
		}

		/// <summary>
		/// All seven sub-results are created up front with indices 0 to 6. Each one is attached to
		/// testobj only when its branch is reached, so the number reported depends on how far the
		/// chain gets.
		/// </summary>
		public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool isBestSubtestErrorCode = false;
			try
			{
				QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 0);// 1.2.1
				QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", 1); // 1.2.2
				QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", 2); //1.2.3
				QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 3);//1.2.4
				QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", 4);//1.2.5
				QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 5);//1.2.6
				QITestResult itest7 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending General request for PTx ID and its response", 6);// 1.2.7

				// 1.2.1 Check Tester XID and finish reason
				QIPhaseControl identificationphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IdentificationNConfigPhase, 0, 0,
					MsgType.MPP_Extended_Identification, default(int));
				// Without an identification phase, no sub-result is added at all. The main result
				// itself is set to FAIL.
				if (identificationphase != null)
				{

					QIMsg xidmsg = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationphase.qIMsgs, MsgType.DigitalPingResponse, MsgDecodedEnum.MPP_Ext_ID_PDU_Header, -1);
					if (xidmsg != null)
					{
						// The XID is checked with 254 and 0 as passed. The result is added before
						// the negotiation phase is searched, so it is kept even if later steps
						// fail.
						ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest1, xidmsg, 254, 0);
						testobj.AddTest(itest1, true);

						// The negotiation search starts from the identification phase's index and
						// must contain a Received Power packet. This keeps it after the XID that
						// was just checked.
						QIPhaseControl negotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, identificationphase.index, 0, MsgType.ReceivedPowerPacket);
						if (negotiationPhase != null)// Validate 1.2.2 + 1.2.3
						{
							//1.2.2 frequency change req and ack response
							QIMsg freqPkt = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest2, negotiationPhase.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.Frequency_Control_Packet, 1,
								 MsgType.MPP_AcknowledgePacket, true, true);
							// The helper finds the frequency-control request and checks that an
							// MPP ACK follows it, and it writes the verdict into itest2. The
							// returned packet is not used further.
							testobj.AddTest(itest2, true);

							//1.2.3 SRQ/en ack
							QIMsg sleepPkt = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest3, negotiationPhase.qIMsgs, MsgType.ReceivedPowerPacket, MsgDecodedEnum.General_Request, 0,
								MsgType.MPP_AcknowledgePacket, true, true);
							// This is the same request-and-ACK check for the General Request
							// passed with 0. It runs on the same negotiation messages as the
							// frequency check.
							testobj.AddTest(itest3, true);

							//1.2.4 Check PTX End Power Transfer
							QIPhaseControl powertransferPhasept1_2_4 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase,
															0, 0);

							// The power transfer search starts at index 0, not after the
							// negotiation phase. So the first power transfer phase in the capture
							// is the one checked for End Power Transfer.
							if (powertransferPhasept1_2_4 != null)
							{
								// The EPT check passes 12 as the expected value. The helper writes
								// its verdict into itest4 before the sub-result is added.
								ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(
									itest4,
									powertransferPhasept1_2_4.qIMsgs,
									MsgType.End_Power_Transfer,
									MsgDecodedEnum.Power_Transfer_End, 12);
								testobj.AddTest(itest4, true);

								// The restart is judged in two steps. A digital ping phase must
								// follow power transfer, and then a selection phase must follow
								// that ping.
								QIPhaseControl digitalpingpkt_mppptransitionLoad = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.DigitalPing,
								powertransferPhasept1_2_4.index, 0);
								if (digitalpingpkt_mppptransitionLoad != null)// test 1.2.5
								{
									QIPhaseControl Selectionphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase,
									digitalpingpkt_mppptransitionLoad.index, 0);
									if (Selectionphase != null)
									{
										// PASS here rests only on a selection phase being present.
										// The first message of the selection phase is used for
										// mapping.
										itest5.UpdateTestResult(TestResult.PASS);
										ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest5, Selectionphase.qIMsgs.FirstOrDefault(), "Digital ping 360kHz was found");
									}
									else
									{
										itest5.UpdateTestResult(TestResult.FAIL);
										itest5.UpdateTestDesc("Digital ping 360kHz not found, verify setup and rerun");
									}
								}
								else
								{
									itest5.UpdateTestResult(TestResult.FAIL);
									itest5.UpdateTestDesc("Power signal not removed after EPT/rep");
								}
								// itest5 is added in every branch below power transfer, whether it
								// passed or failed.
								testobj.AddTest(itest5, true);

								// This second identification search starts from the power transfer
								// index, not from the digital ping. So it runs even when the
								// restart checks above failed.
								QIPhaseControl identificationphase1 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IdentificationNConfigPhase,
								powertransferPhasept1_2_4.index, 0);
								if (identificationphase1 != null)
								{
									QIMsg Xidpkt360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(identificationphase1.qIMsgs, MsgType.DigitalPingResponse, MsgDecodedEnum.MPP_Ext_ID_PDU_Header, -1);
									if (Xidpkt360 != null)// Validate test 1.2.6
									{

										ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(itest6, Xidpkt360, 254, 0);
										testobj.AddTest(itest6, true);

										// Check negotiation and PCH seq
										QIPhaseControl Negotiationphase360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase,
											identificationphase1.index, 0);
										if (Negotiationphase360 != null)
										{
											// 1.2.7            									
											QIMsg grqpktt360 = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(itest7, Negotiationphase360.qIMsgs, MsgType.MPP_NegotiationPowerPacket, MsgDecodedEnum.General_Request, 48,
								MsgType.MPP_GeneralRequestResponsePacket, true, true);
										}
										else
										{
											itest7.UpdateTestResult(TestResult.FAIL);
											itest7.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.");
										}
										// itest7 is added only when the 360 kHz XID was found. On
										// the XID failure paths below, only itest6 is reported.
										testobj.AddTest(itest7, true);
									}
									else
									{
										itest6.UpdateTestResult(TestResult.FAIL);
										itest6.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
										testobj.AddTest(itest6, true);
									}
								}
								else
								{
									itest6.UpdateTestResult(TestResult.FAIL);
									itest6.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.");
									testobj.AddTest(itest6, true);
								}

							}
							else
							{
								// When no power transfer phase exists, itest5 to itest7 are never
								// added, and only itest4 records the failure.
								itest4.UpdateTestResult(TestResult.FAIL);
								itest4.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
								testobj.AddTest(itest4, true);
							}
						}
						else
						{
							// Without a negotiation phase, only itest2 is reported. itest3 to
							// itest7 are left out of the result.
							itest2.UpdateTestResult(TestResult.FAIL);
							itest2.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
							testobj.AddTest(itest2, true);
						}
					}
					else
					{
						itest1.UpdateTestResult(TestResult.FAIL);
						itest1.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.");
						testobj.AddTest(itest1, true);
					}
				}
				else
				{
					// This failure uses the main result's description, because no sub-result has
					// been added yet.
					testobj.UpdateTestResult(TestResult.FAIL);
					testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
				}

			}
			catch (Exception ex)
			{
				// The whole exception is logged with the test ID. Sub-results already added stay
				// on testobj.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ToFile, testCase.TestId + " --> ValidateSubtest()" + ex);
			}

			// The return value is always false, whatever the sub-results show.
			return isBestSubtestErrorCode;
		}
	}
}

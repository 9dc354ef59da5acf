/*
 * Runs and judges a power transfer test in which the tester sends a proprietary 0xE2 packet and
 * the BSUT's handling of it is checked. ExecuteTestcase drives the tester and stores the captured
 * messages as a QIvalidationhelper in qIvalidationhelpers. ValidateTest then passes the first
 * stored helper to ValidateSubTest, which adds subtest results to the test's result object.
 * AddStatusMsgs supplies the progress prompts shown while messages are awaited. ValidateTest
 * depends on ExecuteTestcase having run first, because an empty helper list is reported as a
 * failed capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using ChartDataType = System.Collections.Generic.List<
    System.Collections.Generic.Dictionary<
        string, System.Collections.Generic.List<(double x, double y)>
    >
>;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <Summary> 
    ///  To determine whether the BSUT correctly responds to a CR over 0xE2 Proprietary Packet.
    /// (Tester must not timeout and BSUT must not Power Off)
    /// </Summary>
    internal class TEST_PTX_CPX_POW_S11_DTL_035 : TCExecutionAbstract
    {
		#region Functions

		#region Test Executions

		/// <summary>
		/// Capture happens only when the test case is selected. The service is started and stopped
		/// around it either way, so an unselected case leaves qIvalidationhelpers empty.
		/// </summary>
		public override bool ExecuteTestcase()
		{
			bool retVal = false;
			ObjComm.Start_Service(testCase.TestId);

			if (testCase.TestResultObject.m_IsSelected)
			{
				//Enumerate test with spec version
				List<byte> parameter = new List<byte>();
				// The parameters start with the bytes decoded for the 0xE2 proprietary packet
				// case. The loop below appends 20 zero bytes, so StartTestCase_V_1_3 receives the
				// decoded bytes followed by 20 zeros.
				parameter = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BSUT_to_EPP_Proprietary_Packet_0XE2, -1);

				var icoil = CoilType.WPC_Flat;
				for (int i = 0; i < 20; i++)
				{
					parameter.Add(0);
				}
				//to start test case and do pol interactive
				icoil = CoilType.WPC_Flat;
				// The tester is configured before the user is asked to power on and place the flat
				// coil. The message wait that follows then shows the prompts from AddStatusMsgs.
				ObjComm.StartTestCase_V_1_3(3, icoil, SectionID.Section15, true, true, parameter);
				ObjComm.Pol_UserInteractions(TestAction.Plood_on, CoilType.WPC_Any);
				ObjComm.Pol_UserInteractions(TestAction.Place_coil, icoil);

				//to collect the Test messages
				ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				// Only one helper is added per run, holding the updated messages for the flat
				// coil, and ValidateTest reads it at index 0.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_Test_XY, icoil));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return retVal;
		}

		public override bool ValidateTest()
		{
			bool retVal = false;
			// An empty helper list means nothing was captured, so the whole test fails with a
			// setup hint and no subtests are run.
			if (qIvalidationhelpers.Count > 0)
			{
				retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
			}
			return retVal;
		}

		/// <summary>
		/// The checks run as a chain: the power transfer phase must be found before the proprietary
		/// packet is looked for, and that packet must be found before the sequence checks run. Each
		/// failed link adds a FAIL subtest and skips the rest.
		/// </summary>
		public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)

		{
			bool retVal = false;
			try
			{
				QITestResult subqITest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
				QITestResult subqITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Proprietary 0xE2 Packet", 2);
				QITestResult subqITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);
				QITestResult subqITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xE2 Packet", 4);

				QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);

				if (qIPhase != null)
				{
					subqITest.UpdateTestResult(TestResult.PASS);
					qITest.AddTest(subqITest);

					// Looks up a Proprietary packet in the phase. When none is found, only subtest
					// 2 is reported, as a FAIL.
					QIMsg qIpropPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhase, MsgType.Proprietary, 1);

					if (qIpropPacket != null)
					{
						subqITest2.UpdateTestResult(TestResult.PASS);
						subqITest2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(qIpropPacket.dStartTime, Units.SECONDS));

						ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest2, qIpropPacket.GlobalPktIndex, qIpropPacket.dStartTime, qIpropPacket.dStopTime);

						qITest.AddTest(subqITest2);


						// The expected inserted sequence is Charge_Status (RP), CR and
						// Proprietary. It counts as complete only when the helper returns exactly
						// as many messages as this list holds, which is 3.
						List<MsgType> msgTypesExceptions = new List<MsgType>() { MsgType.Charge_Status, MsgType.CR, MsgType.Proprietary };
						List<MsgType> missedmsgExceptions = new List<MsgType>();
						// Four occurrences are checked, with ipackets 0 to 3 choosing which
						// sequence the helper returns. Each pass adds a subtest 3 and a subtest 4,
						// so a full run reports four of each.
						for (int ipackets = 0; ipackets < 4; ipackets++)
						{
							var msgSequence = ObjComm.objhelper.GetQImsgSequencefromList(qIPhase.qIMsgs, msgTypesExceptions, out missedmsgExceptions, ipackets, true);
							subqITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", 3);
							if (msgSequence?.Count == msgTypesExceptions.Count)
							{
								// When the sequence starts with Charge_Status, its RPP value must
								// be 0. For example, RP/0 passes, while RP/2 fails and puts the
								// decoded value in the description.
								if (msgSequence[0].msgType == MsgType.Charge_Status)
								{
									var rpp = ObjComm.objhelper.GetQIdecodedElement(msgSequence[0].iMsgElements, MsgDecodedEnum.RPP_Value);
									if (rpp.ParamValue == 0)
									{
										subqITest3.UpdateTestResult(TestResult.PASS);
										subqITest3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(msgSequence.First().dStartTime, Units.SECONDS));
										ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest3, msgSequence.First().GlobalPktIndex, msgSequence.First().dStartTime, msgSequence.First().dStopTime);
									}
									else
									{
										subqITest3.UpdateTestResult(TestResult.FAIL);
										subqITest3.UpdateTestDesc("Tester sent RP/" + rpp.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(msgSequence.First().dStartTime, Units.SECONDS));
									}
								}
								// The missed-message check runs after the RP check and sets
								// subtest 3 again. More than one entry in missedmsgExceptions
								// fails it, and zero or one passes it.
								if (missedmsgExceptions.Count > 1)
								{
									subqITest3.UpdateTestResult(TestResult.FAIL);
									subqITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
								}
								else
								{
									subqITest3.UpdateTestResult(TestResult.PASS);
									subqITest3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP for at " + StaticHelpers.FormatTime(msgSequence.First().dStartTime, Units.SECONDS));
									ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest3, msgSequence.First().GlobalPktIndex, msgSequence.First().dStartTime, msgSequence.First().dStopTime);
								}

								// The response to the sequence's Proprietary packet decides
								// subtest 4. ACK or Prop_Reply passes, and NAK or
								// AliasRejection_Prop is inconclusive. Any other response type
								// only gets a description, and no response fails.
								QIMsg CEprop = msgSequence.Find(x => x.msgType == MsgType.Proprietary);
								if (CEprop != null)
								{
									QIMsg CEpropresponse = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, CEprop, MsgDecodedEnum.qiPropOutOfGroup);
									subqITest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of Proprietary 0xE2 Packet", 4);
									if (CEpropresponse != null)
									{
										if (CEpropresponse.msgType == MsgType.ACK || CEpropresponse.msgType == MsgType.Prop_Reply)
											subqITest4.UpdateTestResult(TestResult.PASS);
										else if (CEpropresponse.msgType == MsgType.NAK || CEpropresponse.msgType == MsgType.AliasRejection_Prop)
											subqITest4.UpdateTestResult(TestResult.INCONCLUSIVE);

										subqITest4.UpdateTestDesc("BSUT generated " + CEpropresponse.msgType.ToString() + " response for PROP packet at " + StaticHelpers.FormatTime(CEpropresponse.dStartTime, Units.SECONDS));
										ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest4, CEpropresponse.GlobalPktIndex, CEpropresponse.dStartTime, CEpropresponse.dStopTime);
									}
									else
									{
										subqITest4.UpdateTestResult(TestResult.FAIL);
										subqITest4.UpdateTestDesc("No Response is observed for PROP packetat " + StaticHelpers.FormatTime(CEprop.dStartTime, Units.SECONDS));
									}
								}
							}
							else
							{
								subqITest3.UpdateTestResult(TestResult.FAIL);
								// The description numbers the occurrence from 1, so the pass with
								// ipackets 2 reports "3 time".
								subqITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (ipackets + 1).ToString() + " time.");
							}
							qITest.AddTest(subqITest3);
							qITest.AddTest(subqITest4);
						}

					}
					else
					{
						subqITest2.UpdateTestResult(TestResult.FAIL);
						subqITest2.UpdateTestDesc("Tester failed to send PROP packet.");
						qITest.AddTest(subqITest2);
					}
				}
				else
				{
					subqITest.UpdateTestResult(TestResult.FAIL);
					subqITest.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
					qITest.AddTest(subqITest);
				}
			}
			catch (Exception exception)
			{
				// Any exception ends validation with only the subtests added so far. It is written
				// to the debug logger rather than rethrown.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ((testCase.TestId) + ("--> ValidateTest()" + exception)));
			}
			return retVal;
		}

		/// <summary>
		/// Builds the prompts for the message wait. Order 1 expects Signal_Strength, meaning
		/// communication is established, and order 2 expects the Proprietary 0xE2 packet. Each has
		/// text for the received and not-yet-received states.
		/// </summary>
		public StatusMessage AddStatusMsgs()

		{
			List<StatusMessageElement> lst_status_messageelements = new List<StatusMessageElement>();
			StatusMessageElement lst_status_messageelement;
			lst_status_messageelement = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
			lst_status_messageelement.strReceivedExpData = "Tester establishes Communication with BSUT.";
			lst_status_messageelement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
			lst_status_messageelements.Add(lst_status_messageelement);
			lst_status_messageelement = new StatusMessageElement(MsgType.Proprietary, false, 2);
			lst_status_messageelement.strReceivedExpData = "Tester sent Prop 0xE2 data packet.";
			lst_status_messageelement.strNotreceivedExpData = "Tester yet to send Prop 0xE2, please adjust the coil!";
			lst_status_messageelements.Add(lst_status_messageelement);
			return new StatusMessage(lst_status_messageelements, 2);
		} 

		#endregion

		#endregion
	}
}

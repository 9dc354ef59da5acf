/*
 * Runs and judges a power transfer test in which the tester repeatedly sends a DSR/Poll packet
 * carrying 0x33 and the BSUT's replies are checked. ExecuteTestcase sets the tester to loop that
 * packet, starts the test case and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first stored helper to ValidateSubTest, which checks the phase, the DSR
 * timing and the response to each DSR/Poll packet. AddStatusMsgs supplies the prompts shown during
 * the message wait.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using AppFrameWork;
using QiDataResultsModel;
using ChartDataType = System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<(double x, double y)>>>;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <Summary> 
    /// To determine whether the BSUT blocks a Data Strength Request if sent at the incorrect time.
    /// To validate that the BSUT blocks the transmission of Data Strength Requests.
    /// </Summary>
    internal class TEST_PTX_CPX_POW_S15_DSR_001 : TCExecutionAbstract
    {
		#region Functions

		#region Test Executions

		/// <summary>
		/// Only a selected test case configures the tester and captures messages. The service start
		/// and stop run either way.
		/// </summary>
		public override bool ExecuteTestcase()
		{
			bool retVal = false;
			ObjComm.Start_Service(testCase.TestId);

			if (testCase.TestResultObject.m_IsSelected)
			{
				//configure PPP to loop DSR packets
				List<QiPacket> qiPackets = new List<QiPacket>();

				// One Poll_DataStrength_Request packet is queued, with a single payload byte 0x33
				// and PreambleCount 0. The value 0x33 is what ValidateSubTest later looks for in
				// the DSR.
				QiPacket qppPackets = new QiPacket(3d, 0x00, (byte)(MsgType.Poll_DataStrength_Request), 0, false);
				qppPackets.payload = new List<byte> { 0x33 };
				qppPackets.PreambleCount = 0;
				qiPackets.Add(qppPackets);		

				// Earlier test state is cleared before the loop is set, and the loop is set before
				// StartTestCase_V_1_3 runs. This way the looping packet is configured before the
				// test case starts.
				ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
				ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(true, ModeFieldValues.M_00, qiPackets);

				//to start test case and do pol interactive
				var icoil = CoilType.WPC_Flat;
				ObjComm.StartTestCase_V_1_3(40, icoil, SectionID.Section15, true, false, null);

				//take icoil placement from GUI
				ObjComm.Pol_UserInteractions(TestAction.Plood_on, CoilType.WPC_Any);
				ObjComm.Pol_UserInteractions(TestAction.Place_coil, icoil);

				//to collect the Test messages
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				// Only one helper is added per run, and ValidateTest reads it at index 0.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance_Test_XY, icoil));
			}
			ObjComm.Stop_Service(testCase.TestId);
			return retVal;
		}

		public override bool ValidateTest()
		{
			bool retVal = false;
			// With no captured helper, the test fails with a setup hint and no subtests are run.
			if (qIvalidationhelpers.Count>0)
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

		public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
		{
			bool retVal = false;
			try
			{
				QITestResult subqITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", 1);
				QITestResult subqITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify DSR/Poll packet", 2);
				QITestResult subqITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of DSR/Poll packet", 3);

				// Looks up the power transfer phase, passing 0 and 10 as extra arguments to the
				// helper. A missing phase fails subtest 1 and skips every other check.
				QIPhaseControl qIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);

				if (qIPhase != null)
				{
					subqITest1.UpdateTestResult(TestResult.PASS);
					qITest.AddTest(subqITest1);
					
					// The DSR timing check needs both an RP/0 Charge_Status and a DSR carrying
					// 0x33. The verdict is whether the DSR starts before the CE start plus 5,
					// while the description shows a window from CE+1 to CE+5. For example, with CE
					// at 12.0, a DSR at 15.5 passes (15.5 < 17.0) and a DSR at 17.2 fails.
					QIMsg qIMsgCE = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Charge_Status, MsgDecodedEnum.RPP_Value, 0);
					QIMsg qIMsgDSR = ObjComm.objhelper.GetExpectedQIMessage(qIPhase.qIMsgs, MsgType.Poll_DataStrength_Request, MsgDecodedEnum.QiDataStrengthRequest_Value, 0x33);

					if(qIMsgCE !=null)
					{
						if(qIMsgDSR!=null)
						{
							if (qIMsgDSR.dStartTime < qIMsgCE.dStartTime + 5)
							{
								subqITest2.UpdateTestResult(TestResult.PASS);
							}
							else
								subqITest2.UpdateTestResult(TestResult.FAIL);
							subqITest2.UpdateTestDesc("DSR packet is observed at " + StaticHelpers.FormatTime(qIMsgDSR.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime(qIMsgCE.dStartTime + 1, Units.SECONDS) + "~"+ StaticHelpers.FormatTime(qIMsgCE.dStartTime + 5, Units.SECONDS) + " ]");
							ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest2, qIMsgDSR.GlobalPktIndex, qIMsgDSR.dStartTime, qIMsgDSR.dStopTime);
						}
						else
						{
							subqITest2.UpdateTestResult(TestResult.FAIL);
							subqITest2.UpdateTestDesc("Tester unable to send DSR/Poll data packet .");
						}
					}
					else
					{
						subqITest2.UpdateTestResult(TestResult.FAIL);
						subqITest2.UpdateTestDesc("Tester unable to send RP/0 data packet .");
					}
					
					// All DSR/Poll packets in the phase are then checked for spacing with limits
					// 5000 and 1000, with results written into subtest 2. This runs even when the
					// CE or DSR lookup failed, and subtest 2 is added to the report only
					// afterwards.
					List<QIMsg> qIMsgs = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIPhase.qIMsgs, MsgType.Poll_DataStrength_Request);
					ObjComm.objhelper.ValidateConsecutivePacketTiming_UpperBound(subqITest2, qIMsgs,  5000, 1000);
					qITest.AddTest(subqITest2);
					// At least five DSR/Poll packets are needed. Each one then gets its own
					// subtest 3, so seven packets yield seven response entries.
					if (qIMsgs.Count>= 5)
					{
						for (int i = 0; i < qIMsgs.Count; i++)
						{
							subqITest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of DSR/Poll packet", 3);
							var qIMsg = ObjComm.objhelper.GetQImessageResponse(qIPhase.qIMsgs, qIMsgs[i], MsgDecodedEnum.qiPropOutOfGroup);
							if (qIMsg != null)
							{
								// An ACK, Prop_Reply, NAK or AliasRejection_Prop reply is marked
								// inconclusive, and any other reply type passes. No reply fails
								// and records the DSR packet's own index and timing.
								if (qIMsg.msgType == MsgType.ACK || qIMsg.msgType == MsgType.Prop_Reply || qIMsg.msgType == MsgType.NAK || qIMsg.msgType == MsgType.AliasRejection_Prop)
									subqITest3.UpdateTestResult(TestResult.INCONCLUSIVE);
								else
									subqITest3.UpdateTestResult(TestResult.PASS);

								subqITest3.UpdateTestDesc("Response generated for DSR/Poll data packet is " + qIMsg.msgType.ToString() + " at " + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
								ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest3, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
							}
							else
							{
								subqITest3.UpdateTestResult(TestResult.FAIL);
								subqITest3.UpdateTestDesc("No response is generated for DSR/Poll data packet at " + StaticHelpers.FormatTime(qIMsgs[i].dStartTime, Units.SECONDS));
								ModuleHelperTPR.Map_TestResult_Index_Timing(subqITest3, qIMsgs[i].GlobalPktIndex, qIMsgs[i].dStartTime, qIMsgs[i].dStopTime);
							}
							qITest.AddTest(subqITest3);
						}
					}
					else
					{
						subqITest3.UpdateTestResult(TestResult.FAIL);
						subqITest3.UpdateTestDesc("Tester failed to send atleast 5 DSR/Poll data packets");
						qITest.AddTest(subqITest3);
					}
				}
				else
				{
					subqITest1.UpdateTestResult(TestResult.FAIL);
					subqITest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
					qITest.AddTest(subqITest1);
				}
			}
			catch (Exception exception)
			{
				// Exceptions are logged to the debug logger and not rethrown, so only the subtests
				// added before the error remain.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, ((testCase.TestId) + ("--> ValidateTest()" + exception)));
			}
			return retVal;
		}

		/// <summary>
		/// Builds the prompts for the wait. Order 1 expects Signal_Strength to confirm
		/// communication, and order 2 confirms the tester has sent the DSR/Poll packet.
		/// </summary>
		public StatusMessage AddStatusMsgs()

		{
			List<StatusMessageElement> lst_status_messageelements = new List<StatusMessageElement>();
			StatusMessageElement lst_status_messageelement;
			lst_status_messageelement = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
			lst_status_messageelement.strReceivedExpData = "Tester establishes Communication with BSUT.";
			lst_status_messageelement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
			lst_status_messageelements.Add(lst_status_messageelement);
			lst_status_messageelement = new StatusMessageElement(MsgType.Poll_DataStrength_Request, false, 2);
			lst_status_messageelement.strReceivedExpData = "Tester sent DSR/poll data packet.";
			lst_status_messageelement.strNotreceivedExpData = "Tester yet to send DSR/poll data packet, please adjust the coil!";
			lst_status_messageelements.Add(lst_status_messageelement);
			return new StatusMessage(lst_status_messageelements, 2);
		}

		#endregion

		#endregion
	}
}

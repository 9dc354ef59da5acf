/*
 * Drives and checks a test in which the tester ends power transfer with an End Power Transfer
 * packet on the high-power coil. ExecuteTestcase configures the tester, guides the operator
 * through coil positioning, waits for EPT traffic and stores the capture in qIvalidationhelpers,
 * which ValidateTest reads afterwards. ValidateSubTest fills up to three sub-results on the case
 * result: the EPT reason value, the timing of consecutive EPT packets, and T-terminate, measured
 * from the last EPT to the removal of power.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
	class TEST_PTX_CPX_NEG_S07_EPT_001 : TCExecutionAbstract
	{
		public override bool ExecuteTestcase()
		{
			bool ret = false;
			ObjComm.Start_Service(testCase.TestId.ToString());
			if (testCase.TestResultObject.m_IsSelected)
			{
				List<byte> outbyte = new List<byte>();
				outbyte = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EPT);
				ObjComm.StartTestCase_V_1_3((int)(QIMsgIdentifier_V_1_3.EPT), CoilType.HighPowerCoil, 
					SectionID.Section_10_4, false, true, outbyte, false, -1, true, 0, false);
				ObjComm.Pol_UserInteractions(TestAction.QiInitialpositioning, CoilType.DynamicCoil);
				ObjComm.Pol_UserInteractions(TestAction.QiPositioning, CoilType.HighPowerCoil);
				// AddStatusMsgs names the EPT packet the wait watches for; the capture is stored
				// only for a selected case, so an unselected run leaves the list empty and
				// ValidateTest reports SetupError.
				ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Mandatory, CoilType.HighPowerCoil));
			}
			ObjComm.Stop_Service(testCase.TestId.ToString());
			return ret;
		}

		public override bool ValidateTest()
		{
			bool ret = false;
			if (qIvalidationhelpers.Count > 0)
			{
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
				QITestResult testcaseres1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify EPT/null packet", 1);
				QITestResult testcaseres2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 2);
				QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify consecutive EPT packets", 3);
				//Check if EPT packet has been sent by the tester
				QIPhaseControl ptx_inuse_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_In_Use);
				if (ptx_inuse_phase == null)
					ptx_inuse_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Select_Digital_Pings, 1);
				else
					ptx_inuse_phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Select_Digital_Pings, ptx_inuse_phase.index);

				if (ptx_inuse_phase != null)
				{
					// If no End_Power_Transfer packet is found in that phase, only sub-result 1 is
					// reported, as SetupError.
					QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(ptx_inuse_phase, MsgType.End_Power_Transfer, 0);
					if (Illegal_pkt != null)
					{
						QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.EPT_RSN);
						ModuleHelperTPR.Map_TestResult_Index_Timing(testcaseres1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
						// A reason value of 0 makes sub-result 1 Tested; any other value is
						// recorded as a setup problem, not a device failure.
						if (element.ParamValue == 0)
						{
							testcaseres1.UpdateTestResult(TestResult.Tested);
							testcaseres1.UpdateTestDesc("Tester sent EPT/null data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
						}
						else
						{
							testcaseres1.UpdateTestResult(TestResult.SetupError);
							testcaseres1.UpdateTestDesc("Tester unable to send EPT/null data packet.");
						}
						qITest.AddTest(testcaseres1, true);

						// Every EPT packet of the phase feeds the consecutive-timing check, with
						// 60 and 20 as its arguments. The last one becomes the reference for
						// T-terminate; with three EPTs, only the third is used.
						List<QIMsg> EPT_pkts_inptx_inuse = ptx_inuse_phase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
						if (EPT_pkts_inptx_inuse.Count > 0)
						{
							Illegal_pkt = EPT_pkts_inptx_inuse.Last();
						}
						else
							Illegal_pkt = null;
						ObjComm.objhelper.UpdateConsecutivePacketsDescription(test3, EPT_pkts_inptx_inuse);
						ObjComm.objhelper.ValidateConsecutivePacketTiming(test3, EPT_pkts_inptx_inuse, 60, 20);
						qITest.AddTest(test3, true);

						// T-terminate prefers a Coil_Vtg_Removed assertion that starts after the
						// reference EPT. Without one, it falls back to the first PTx_Power_Removed
						// message after it; with neither, sub-result 2 is FAIL.
						AssersionMsg coilVtgAssertion = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Coil_Vtg_Removed && x.dStartTime > Illegal_pkt.dStartTime);
						if (coilVtgAssertion != null)
						{
							ObjComm.objhelper.GetT_terminatefromCoilVtg(testcaseres2, coilVtgAssertion, Illegal_pkt, testCase.m_MeasurementObj);
						}
						else
						{
							QIMsg firstpostEPT_reply = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.PTx_Power_Removed && x.dStartTime > Illegal_pkt.dStartTime);
							if (firstpostEPT_reply != null)
							{
								ObjComm.objhelper.GetT_terminate(testcaseres2, firstpostEPT_reply, Illegal_pkt, testCase.m_MeasurementObj);
							}
							else
							{
								testcaseres2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
								testcaseres2.UpdateTestResult(TestResult.FAIL);
							}
						}
						qITest.AddTest(testcaseres2, true);
					}
					else
					{
						testcaseres1.UpdateTestResult(TestResult.SetupError);
						testcaseres1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
						qITest.AddTest(testcaseres1, true);
					}
				}
				else
				{
					testcaseres1.UpdateTestDesc("Tester failed to send EPT packet,Verify the setup and re run");
					testcaseres1.UpdateTestResult(TestResult.SetupError);
					qITest.AddTest(testcaseres1, true);
				}
			}
			catch (Exception ex)
			{
				// Sub-results added before an exception stay on qITest; the exception is only
				// logged.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + " --> ValidateTest()" + ex);
			}
			return ret;
		}

		/// <summary>
		/// A single-element status list: an End_Power_Transfer packet matched on Sub_ID, with texts
		/// for its received and not-yet-received states.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> list = new List<StatusMessageElement>();

			StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Sub_ID, null);
			statusMessageElement1.strReceivedExpData = "Tester sent EPT data packet.";
			statusMessageElement1.strNotreceivedExpData = "Tester yet to send EPT data packet, please adjust the coil!";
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

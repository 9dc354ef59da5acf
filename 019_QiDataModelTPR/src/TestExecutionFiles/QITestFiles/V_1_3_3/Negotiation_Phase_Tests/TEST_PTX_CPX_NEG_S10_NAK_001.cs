/*
 * Drives and checks a test in which the tester sends a Specific Request during negotiation on the
 * high-power coil, and the device is expected to answer it with NAK. ExecuteTestcase starts the
 * tester with the SRQ_REP identifier, guides coil positioning, waits for Specific_Request traffic
 * and stores the capture. ValidateSubTest then locates the negotiation phase and records two
 * results: whether the phase was found, and how the device responded to the request.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
	class TEST_PTX_CPX_NEG_S10_NAK_001 : TCExecutionAbstract
	{
		public override bool ExecuteTestcase()
		{
			bool ret = false;
			ObjComm.Start_Service(testCase.TestId);
			if (testCase.TestResultObject.m_IsSelected)
			{ 
				ObjComm.StartTestCase_V_1_3((int)QIMsgIdentifier_V_1_3.SRQ_REP, CoilType.HighPowerCoil, SectionID.Section_10_4, false, true, null, false);
				ObjComm.Pol_UserInteractions(TestAction.QiInitialpositioning, CoilType.DynamicCoil);
				ObjComm.Pol_UserInteractions(TestAction.QiPositioning, CoilType.HighPowerCoil);
				// The wait watches for the Specific_Request named in AddStatusMsgs; the capture is
				// stored only when the case is selected, otherwise ValidateTest reports
				// SetupError.
				ObjComm.waitforvalidMsgs(10,180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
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
				QITestResult test1_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Negotiation Phase",1);
				QITestResult test1_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of SRQ/en data packet", 2);

				QIPhaseControl negotiationphase = null;
				// The negotiation phase is the one preceding PTX_In_Use when that phase exists.
				// Otherwise it is searched for by a Specific_Request with SRQ_Item 3, first with
				// default settings and then with false as the last argument if the first search
				// returns null.
				QIPhaseControl PTX_In_Use_ExpPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PTX_In_Use);
				if (PTX_In_Use_ExpPhase != null)
					negotiationphase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PTX_In_Use_ExpPhase.index);
				else
				{
					if (ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 3, MsgDecodedEnum.SRQ_Item) != null)
						negotiationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 3, MsgDecodedEnum.SRQ_Item);
					else
						negotiationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, MsgType.Specific_Request, 3, MsgDecodedEnum.SRQ_Item, false);
				}
				if (negotiationphase != null)
				{
					test1_1.UpdateTestResult(TestResult.Tested);
					qITest.AddTest(test1_1, true);

					// The request is picked by resource code 0. Its SRQ_Item must decode to 3 for
					// sub-result 2 to be Tested at this step; a missing packet or element skips
					// this check.
					QIMsg largeSRQ_Pkt = ObjComm.objhelper.GetExpectedQIMessage(negotiationphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Resourcecode_V_1_3, 0);
					QIMsgElement SRQResourcelement = null;
					if (largeSRQ_Pkt != null)
						SRQResourcelement = ObjComm.objhelper.GetQIdecodedElement(largeSRQ_Pkt.iMsgElements, MsgDecodedEnum.SRQ_Item);

					if (SRQResourcelement != null)
					{
						if (SRQResourcelement.DecodedVal == 3)
							test1_2.UpdateTestResult(TestResult.Tested);
						else
							test1_2.UpdateTestResult(TestResult.FAIL);

						test1_2.UpdateTestDesc("Tester sent SRQ/en Parameter value is " + SRQResourcelement.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(largeSRQ_Pkt.dStartTime));
						ModuleHelperTPR.Map_TestResult_Index_Timing(test1_2, largeSRQ_Pkt.GlobalPktIndex, largeSRQ_Pkt.dStartTime, largeSRQ_Pkt.dStopTime);
					}

					if (largeSRQ_Pkt != null)
					{
						// The reply is searched in the whole capture, not only the phase. This
						// result is set after the SRQ_Item check: NAK gives Tested, any other type
						// FAIL, and no reply SetupError.
						QIMsg largesrq_response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, largeSRQ_Pkt,MsgDecodedEnum.Sub_ID);
						if (largesrq_response != null)
						{
							if (largesrq_response.msgType == MsgType.NAK)
								test1_2.UpdateTestResult(TestResult.Tested);
							else
								test1_2.UpdateTestResult(TestResult.FAIL);
							test1_2.UpdateTestDesc("Logged response for SRQ/en data packet is " + largesrq_response.msgType.ToString());
						}
						else
						{
							test1_2.UpdateTestResult(TestResult.SetupError);
							test1_2.UpdateTestDesc("No response is detected for SRQ/en data packet, Verify the set and rerun.");
						}
					}
					else
					{
						test1_2.UpdateTestResult(TestResult.SetupError);
						test1_2.UpdateTestDesc("Tester unable to send SRQ/en data packet, Verify the setup and rerun.");
					}
					qITest.AddTest(test1_2, true);
				}
				else
				{
					// Without a negotiation phase, only sub-result 1 is reported.
					test1_1.UpdateTestResult(TestResult.SetupError);
					test1_1.UpdateTestDesc("Could not find SRQ/en with parameter set to 3");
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
		/// A single-element status list: a Specific_Request matched on Sub_ID, with texts for its
		/// received and not-yet-received states.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> list = new List<StatusMessageElement>();

			StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.Sub_ID, null);
			statusMessageElement1.strReceivedExpData = "Tester sent SRQ/en data packet.";
			statusMessageElement1.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";
			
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

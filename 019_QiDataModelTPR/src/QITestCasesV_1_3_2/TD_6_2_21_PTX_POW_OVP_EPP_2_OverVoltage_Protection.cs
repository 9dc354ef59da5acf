/*
 * Runs and grades an overvoltage-protection check with an EPP2 coil and two load steps: a first
 * load derived from the negotiated power, then 2.4 kΩ. ExecuteTestcase must run first, and its
 * status list uses FirstLoad_Status_Msg as it stands then. ValidateTest grades the first capture
 * in qIvalidationhelpers. It checks for a power transfer phase with 2.4 kΩ and the assertions for
 * both loads. It also checks for 20 V near the 2.4 kΩ switch, counts the control-error packets
 * between the switches, and looks for a sample above 16 V from 0.5 s to 1 s after the 2.4 kΩ
 * switch.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using PacketModuleLib;
using System.Linq;
using System.Windows.Forms;
using TelbeTix;
using System.IO.Compression;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
	/// <summary>
	/// System Test Procedure: 6.2.21 PTx_POW_OVP_EPP_2_OverVoltage Protection
	/// </summary>
	class TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection : iTestCase
	{
		#region private data
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;        
		private List<QIvalidationhelper> _qivalidation = null;
		/// <summary>
		/// Holds QIHelper.PotentialPowerValue from construction until ValidateTest overwrites it
		/// with the computed first load. Until then, AddStatusMsgs reports the initial value.
		/// </summary>
		double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue;
        #endregion  private data
        #region public data;
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            }
        }
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }
        #endregion public data;
        #region constructor
        public TD_6_2_21_PTX_POW_OVP_EPP_2_OverVoltage_Protection()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();

		}
		#endregion
		#region public member functions
		public bool ExecuteTestcase()
		{
			bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(),null, false, 0x00DF);// 0x00DF is Decimal 223, which corresponds to ASCII Hex 'DF' flag.
            // Only a selected test talks to the tester, while Stop_Service below runs in both
            // cases.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3((int)QIConstantCodes.TD_6_2_21_EPP_2_Overvoltage_Protection, CoilType.EPP2, SectionID.Section6, true, true,null,false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitForUser, CoilType.Coil_A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.EPP2 , true, true);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with EPP2 and appended; ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.EPP2));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(),null, false);
			return retVal;
		}
		
		public bool ValidateTest()
		{
			bool retVal = false;
			// An empty list, because ExecuteTestcase did not run or the test was not selected,
			// makes the overall result NA.
			if (qIvalidationhelpers.Count > 0)
			{
				ValidateTest(testCase.TestResultObject,qIvalidationhelpers[0]);
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.OUTCOME_NA);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
			}
			return retVal;
		}
		/// <summary>
		/// Adds subtests to testobj in the order 1, 3, 5, 4, 2, 6, so list order differs from the
		/// subtest numbers.
		/// </summary>
		public bool ValidateTest(QITestResult testobj,QIvalidationhelper QiPktData)
        {
			bool retVal = false;

			QITestResult testCasetest_1 = new QITestResult("TD 6_2_21 : Verify Power Transfer Phase", 1);
			QITestResult testCasetest_2 = new QITestResult("TD 6_2_21 : Verify control error packets ", 2);
			QITestResult testCasetest_3 = new QITestResult("TD 6_2_21 : Set TPR to First load", 3);
			QITestResult testCasetest_4 = new QITestResult("TD 6_2_21 : Monitor Rectfied Voltage through out the recording", 4);
			QITestResult testCasetest_5 = new QITestResult("TD 6_2_21 : Set TPR to 2.4K ohm Load", 5);
			QITestResult testCasetest_6 = new QITestResult("TD 6_2_21 : Monitor Rectfied Voltage After switching load", 6);
			QITestResult testCasetest_7 = new QITestResult("TD 6_2_21 : Switch 2.4K ohm within 1ms", 7);
			QITestResult testCasetest_8 = new QITestResult("TD 6_2_21 : Measure Rectified voltage before and after the 2.4K ohm load", 8);
			// In Type 4 single mode the same checks run under 6_2_22 labels.
			if (QIHelper.QIAppmode == QIAppMode.Type4SingleMode)
			{
				testCasetest_1 = new QITestResult("TD 6_2_22 : Verify Power Transfer Phase", 1);
				testCasetest_2 = new QITestResult("TD 6_2_22 : Verify control error packets ", 2);
				testCasetest_3 = new QITestResult("TD 6_2_22 : Set TPR to First load", 3);
				testCasetest_4 = new QITestResult("TD 6_2_22 : Monitor Rectfied Voltage through out the recording", 4);
				testCasetest_5 = new QITestResult("TD 6_2_22 : Set TPR to 2.4K ohm Load", 5);
				testCasetest_6 = new QITestResult("TD 6_2_22 : Monitor Rectfied Voltage After switching load", 6);
				testCasetest_7 = new QITestResult("TD 6_2_22 : Switch 2.4K ohm within 1ms", 7);
				testCasetest_8 = new QITestResult("TD 6_2_22 : Measure Rectified voltage before and after the 2.4K ohm load", 8);

			}
			// Subtest 1 needs a power transfer phase that the helper ties to a 2400 Ω load.
			QIPhaseControl PTO_With_Given_Load = m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 2400);
			if (PTO_With_Given_Load != null)
			{
				testCasetest_1.UpdateTestResult(TestResult.OUTCOME_PASS);
				testobj.AddTest(testCasetest_1);
				// Starts as a power value. If the negotiation phase before this power transfer
				// phase holds a PROPRIETARY_24_11001000 packet, half of its decoded
				// Potential_Power replaces the default.
				double max_value = QIHelper.PotentialPowerValue;
				QIPhaseControl qIPhaseControl = m_ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PTO_With_Given_Load.index);
				if (qIPhaseControl != null)
				{
					QIMsg ReceivedPowerPkt = qIPhaseControl.qIMsgs.Find(x => x.msgType == MsgType.PROPRIETARY_24_11001000);
					if (ReceivedPowerPkt != null)
					{
						max_value = ObjComm.objhelper.GetQIdecodedElement(ReceivedPowerPkt.iMsgElements, MsgDecodedEnum.Potential_Power).DecodedVal / 2;
					}
				}
				// Turns power into the first load as 100 divided by it, with a floor of 11 Ω. For
				// example, a decoded 10 gives 5, and 100/5 = 20 goes through
				// getUptoNvaluesInDouble with 3. A decoded 30 gives 15, and 100/15 ≈ 6.67 is below
				// 11, so 11 is used.
				if ((100 / max_value) < 11)
					max_value = 11;
				else
					max_value = ObjComm.objhelper.getUptoNvaluesInDouble((100 / max_value), 3);
				// Stored so that later AddStatusMsgs calls on this instance expect the computed
				// load.
				FirstLoad_Status_Msg = max_value;
				// The time of this assertion is the lower bound for the control-error count.
				AssersionMsg asrohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, max_value, EloadMode.Resistive, -1);
				if (asrohms != null)
				{
					testCasetest_3.UpdateTestResult(TestResult.OUTCOME_PASS);
					testCasetest_3.UpdateTestDesc("TPR_MP1A Switched its load to " + max_value.ToString() + " ohms. observed at " + (StaticHelpers.FormatTime(asrohms.dStartTime, Units.UNIT_S)), -1);
					ModuleHelperTPR.Map_TestResult_Index_Timing(testCasetest_3,asrohms.GlobalPktIndex, asrohms.dStartTime, asrohms.dStartTime);
					m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asrohms.dStartTime.ToString(), max_value.ToString(), Measurement_Unit.Ohm, "None"));

					testobj.AddTest(testCasetest_3);
					// This lookup passes the first load as its last argument, where the first-load
					// lookup passes -1.
					AssersionMsg asr2400ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400, EloadMode.Resistive, max_value);
					if (asr2400ohms != null)
					{
						testCasetest_5.UpdateTestResult(TestResult.OUTCOME_PASS);
						testCasetest_5.UpdateTestDesc("TPR_MP1A Switched its load to 2.4Kohms. Observed at " + (StaticHelpers.FormatTime(asr2400ohms.dStartTime, Units.UNIT_S)), -1);
						ModuleHelperTPR.Map_TestResult_Index_Timing(testCasetest_5, asr2400ohms.GlobalPktIndex, asr2400ohms.dStartTime, asr2400ohms.dStartTime);
						m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr2400ohms.dStartTime.ToString(), "2400", Measurement_Unit.Ohm, "None"));
						testobj.AddTest(testCasetest_5);
						double val, Rvoltage;
						// Averages from 1 s before the 2.4 kΩ switch with a span of 2. Unlike the
						// BPP test, the value is logged whether subtest 4 passes or fails.
						FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)SignalCode.Rect_Volt_SIG, asr2400ohms.dStartTime - 1, 2, out val, out Rvoltage);
						if (Rvoltage >= 20)
						{
							testCasetest_4.UpdateTestResult(TestResult.OUTCOME_PASS);
							testCasetest_4.UpdateTestDesc("TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is " + (StaticHelpers.FormatVolt(Rvoltage, Units.UNIT_V, 3)), -1);
						}
						else
						{
							testCasetest_4.UpdateTestResult(TestResult.OUTCOME_FAIL);
							testCasetest_4.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [20V], Measured regulated Voltage is " + (StaticHelpers.FormatVolt(Rvoltage, Units.UNIT_V, 3)), -1);

						}
						m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (asr2400ohms.dStartTime - 1).ToString(), Rvoltage.ToString(), Measurement_Unit.Volt, "None"));

						testobj.AddTest(testCasetest_4);

						double Vr_Valuue = 0;
						// Keeps control-error packets only if they are strictly between the two
						// switches and in the power transfer phase. The check inside the loop
						// repeats the time bounds.
						List<QIMsg> Packets_similarPackets =ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Control_Error);
						Packets_similarPackets = Packets_similarPackets.FindAll(x => x.dStartTime < asr2400ohms.dStartTime);
						Packets_similarPackets = Packets_similarPackets.FindAll(x => x.dStartTime > asrohms.dStartTime);
						Packets_similarPackets = Packets_similarPackets.FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase);
						int control_error_count = 0;
						foreach (QIMsg data in Packets_similarPackets)
						{
							if (data.dStartTime > asrohms.dStartTime & data.dStartTime < asr2400ohms.dStartTime)
							{
								QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(data.iMsgElements, MsgDecodedEnum.Control_Error);
								// True exactly for decoded values -1, 0 and 1. For example, values
								// 0, 1, -1 and 5 count three.
								if (!(qIMsgElement.DecodedVal != 1 && qIMsgElement.DecodedVal != 0) || qIMsgElement.DecodedVal == -1)
									control_error_count++;
							}
						}
						// Ten or more such packets fail subtest 2, and fewer mark it NA rather
						// than PASS: 9 gives NA and 10 gives FAIL. The description carries the
						// count either way.
						if (control_error_count >= 10)
							testCasetest_2.UpdateTestResult(TestResult.OUTCOME_FAIL);
						else
							testCasetest_2.UpdateTestResult(TestResult.OUTCOME_NA);

						testCasetest_2.UpdateTestDesc("Tester sent " + control_error_count + " CE's with -1,0 and 1 CE values before applying 2.4K ohm.", -1);

						testobj.AddTest(testCasetest_2);


						Vr_Valuue = 0;
						// The first message after the 2.4 kΩ switch decides detachment. If it is
						// the 4066 error packet, subtest 6 fails without sampling.
						QIMsg BSUTdetached = QiPktData.qIMsgs.Find(x => x.dStartTime > asr2400ohms.dStartTime);
						if ((BSUTdetached == null) || (BSUTdetached.msgType != MsgType.SIG_STRGTH_COMM_ERR_PHSE_4066))
						{
							foreach (QIMsg data in QiPktData.qIMsgs)
							{

								// Any 4066 error packet after the switch ends the scan.
								if (data.msgType == MsgType.SIG_STRGTH_COMM_ERR_PHSE_4066 && data.dStartTime > asr2400ohms.dStartTime)
								{
									break;
								}
								// Only packets between 0.5 s and 1 s after the switch are sampled.
								// The scan stops at the first error packet after the switch or at the 1 s limit.
								if (data.dStartTime >= asr2400ohms.dStartTime + 1)
								{
									break;
								}

								// Packets up to the switch plus 0.5 s are skipped. Each later one
								// is sampled over 0.1 from 30 ms after its start. Example: with
								// the switch at 20.0 s, a packet at 20.4 s is skipped, one at 20.7
								// s is sampled from 20.73 s, and one at 21.0 s ends the loop.
								if (data.dStartTime > asr2400ohms.dStartTime + 0.5)
								{
									Vr_Valuue = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)SignalCode.Rect_Volt_SIG, (data.dStartTime + 0.03), 0.1, "");
								}
                                else
                                {
									continue;
                                }
								// The first sample above 16 V passes subtest 6 and ends the scan.
								// The reported time is the packet start plus 10 ms.
								if (Vr_Valuue > 16)
								{
									testCasetest_6.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + (StaticHelpers.FormatVolt(Vr_Valuue, Units.UNIT_V, 3)) + " at " + (StaticHelpers.FormatTime((data.dStartTime + 0.01), Units.UNIT_S)), -1);
									testCasetest_6.UpdateTestResult(TestResult.OUTCOME_PASS);
									ModuleHelperTPR.Map_TestResult_Index_Timing(testCasetest_6,data.GlobalPktIndex, data.dStartTime, data.dStartTime);
									m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", data.dStartTime.ToString(), Vr_Valuue.ToString(), Measurement_Unit.Volt, "None"));

									break;

								}


							}
							// If no sample set PASS, including when no packet fell in the window,
							// subtest 6 is marked FAIL.
							if (testCasetest_6.TestResult != TestResult.OUTCOME_PASS)
							{
								testCasetest_6.UpdateTestResult(TestResult.OUTCOME_FAIL);
								testCasetest_6.UpdateTestDesc("Load voltage doesnot exceed 16V at any time in between data packets from 500 ms after switching to 2.4Kohms", -1);
							}

						}
                        else
                        {
							testCasetest_6.UpdateTestResult(TestResult.OUTCOME_FAIL);
							testCasetest_6.UpdateTestDesc("BSUT detached after applying 2.4K ohm.", -1);
						}
						testobj.AddTest(testCasetest_6);
					}
					else
					{
						// Without the 2.4 kΩ assertion, the NA is recorded on subtest 4, and
						// subtests 5, 2 and 6 are not added.
						testCasetest_4.UpdateTestResult(TestResult.OUTCOME_NA);
						testCasetest_4.UpdateTestDesc("TPR_MP1A could not switched its load to 2400 ohms.verify setup and re-run.", -1);
						testobj.AddTest(testCasetest_4);

					}
				}
				else
				{
					// The message carries the computed first load, so the missing value is visible
					// in the report.
					testCasetest_3.UpdateTestResult(TestResult.OUTCOME_NA);
					testCasetest_3.UpdateTestDesc("Tester failed to apply  " + max_value.ToString() + " ohm.verify setup and re-run.", -1);
					testobj.AddTest(testCasetest_3);
				}
			}
			else
			{
				// Without a power transfer phase at 2400 Ω, subtest 1 is NA and grading ends.
				testCasetest_1.UpdateTestDesc("Power Transmitter failed to enter Power transfer phase with load of 2400 ohms.", -1);
				testCasetest_1.UpdateTestResult(TestResult.OUTCOME_NA);
				testobj.AddTest(testCasetest_1);
			}


			return retVal;
		}
		/// <summary>
		/// Builds three elements for waitforvalidMsgs: the digital ping, an assertion for
		/// FirstLoad_Status_Msg as it stands when called, and an assertion for 2400 Ω.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
			StatusMessageElement Msg_1 = new StatusMessageElement(MsgType.DIG_PING_MSG_3, false, 1);
			Msg_1.strReceivedExpData = "Tester established Communication with BSUT.";
			Msg_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
			StatusMsgs.Add(Msg_1);
			StatusMessageElement Msg_2 = new StatusMessageElement(MsgType.ASSERTION_MSG, true, 2);
			Msg_2.EloadinOhms = FirstLoad_Status_Msg;
			Msg_2.strReceivedExpData = "Tester draws Load of " + (FirstLoad_Status_Msg).ToString() + " ohms.";
			StatusMsgs.Add(Msg_2);
			StatusMessageElement Msg_3 = new StatusMessageElement(MsgType.ASSERTION_MSG, true, 3);
			Msg_3.EloadinOhms = 2400;
			Msg_3.strReceivedExpData = "Tester draws Load of 2400 ohms.";
			StatusMsgs.Add(Msg_3);
			return new StatusMessage(StatusMsgs, 3);
		}
		#endregion  public member functions
	}
}

/*
 * Runs and grades an overvoltage-protection check with a BPP2 coil and an 820 Ω load step.
 * ExecuteTestcase must run first: it drives the tester through start, a user wait and power-on,
 * waits on the status list from AddStatusMsgs, and appends the captured messages to
 * qIvalidationhelpers. ValidateTest grades only the first capture as a chain of four subtests: a
 * power transfer phase with 820 Ω, the firmware assertion of the 820 Ω switch, the averaged
 * rectified voltage near the switch reaching 20 V, and a sample above 16 V between 0.5 s and 1 s
 * after it.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using LordeLix;
using TelroTraTPR;
using QiDataResultsModel;
using PacketModuleLib;
using System.Linq;
using System.Windows.Forms;
using TelbeTix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
	/// <summary>
	/// System Test Procedure: 6.2.20 PTx_POW_OVP_BPP_2_OverVoltage Protection
	/// </summary>
	class TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection : iTestCase
	{
		#region private data
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		/// <summary>
		/// Filled by ExecuteTestcase, one entry per call; ValidateTest reads only index 0.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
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
        public TD_6_2_20_PTX_POW_OVP_BPP_2_OverVoltage_Protection()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();

		}
		#endregion
		#region public member functions
		public bool ExecuteTestcase()
		{
			bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 0x00DF);// 0x00DF is Decimal 223, which corresponds to ASCII Hex 'DF' flag.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Only a selected test talks to the tester, while Stop_Service below runs in both
                // cases.
                ObjComm.StartTestCase_V_1_3((int)QIConstantCodes.TD_6_2_20_BPP_2_Overvoltage_Protection, CoilType.BPP2, SectionID.Section6, false, true,null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.WaitForUser, CoilType.Coil_A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.PowerOn, CoilType.BPP2, true, true);
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with BPP2 and the default subtest value; this object is
                // what ValidateTest grades.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.BPP2));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
		}	
		public bool ValidateTest()
        {
			bool retVal = false;
			// An empty list means ExecuteTestcase did not run or the test was not selected, so the
			// overall result becomes NA with a re-run hint.
			if (qIvalidationhelpers.Count > 0)
			{
				ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				// Runs after the overload has added its subtests, passing the result object's
				// current result back to UpdateTestResult.
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.OUTCOME_NA);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
			}
			return retVal;
		}
		
		public bool ValidateTest(QITestResult testobj,QIvalidationhelper QiPktData)
		{
			bool retVal = false;

			QITestResult testCasetest_1 = new QITestResult("TD 6_2_20 : Verify Power Transfer Phase", 1);
			QITestResult testCasetest_2 = new QITestResult("TD 6_2_20 : Set TPR to 820Ohm Load", 2);
			QITestResult testCasetest_3 = new QITestResult("TD 6_2_20 : Measured Load Voltage through out the recording", 3);
			QITestResult testCasetest_4 = new QITestResult("TD 6_2_20 : Verify Load Voltage after switching to 820Ohm", 4);
			
			// In Type 4 single mode the same four checks run under 6_2_21 labels.
			if (QIHelper.QIAppmode == QIAppMode.Type4SingleMode)
			{
				testCasetest_1 = new QITestResult("TD 6_2_21 : Verify Power Transfer Phase", 1);
				testCasetest_2 = new QITestResult("TD 6_2_21 : Set TPR to 820Ohm Load", 2);
				testCasetest_3 = new QITestResult("TD 6_2_21 : Measured Load Voltage through out the recording", 3);
				testCasetest_4 = new QITestResult("TD 6_2_21 : Verify Load Voltage after switching to 820Ohm", 4);
			}
			// Subtest 1 needs a power transfer phase that the helper ties to an 820 Ω load.
			QIPhaseControl PTO_With_Given_Load = m_ObjComm.objhelper.GetExpectedQIphaseWithLoad(QiPktData, Phase_Type.Power_transfer_Phase, 0, 0, 820);
			if (PTO_With_Given_Load != null)
			{
				testCasetest_1.UpdateTestResult(TestResult.OUTCOME_PASS);
				testobj.AddTest(testCasetest_1);
				// The assertion's dStartTime anchors every later time window in this method.
				AssersionMsg asr820ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 820d, EloadMode.Resistive, -1);
				if (asr820ohms != null)
				{
					testCasetest_2.UpdateTestResult(TestResult.OUTCOME_PASS);
					testCasetest_2.UpdateTestDesc("TPR Switched its load to 820ohms. Observed at " + (StaticHelpers.FormatTime(asr820ohms.dStartTime, Units.UNIT_S)), -1);
					testobj.AddTest(testCasetest_2);
					ModuleHelperTPR.Map_TestResult_Index_Timing(testCasetest_2,asr820ohms.GlobalPktIndex, asr820ohms.dStartTime, asr820ohms.dStartTime);
					m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr820ohms.dStartTime.ToString(),"820",Measurement_Unit.Ohm, "None"));

					double val, Rcurrent;
					// Averages the rectified-voltage signal starting 1 s before the switch with a
					// span of 2; only the second out value is used.
					FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)SignalCode.Rect_Volt_SIG, asr820ohms.dStartTime - 1, 2, out val, out Rcurrent);
					// At 20 V or more subtest 3 passes and is logged at switch time minus 1 s. For
					// example, 20.4 V passes, while 19.8 V fails and logs nothing.
					if (Rcurrent >= 20)
					{
						testCasetest_3.UpdateTestResult(TestResult.OUTCOME_PASS);
						testCasetest_3.UpdateTestDesc("TPR regulated Rectified voltage Vr to [20V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(Rcurrent, Units.UNIT_V, 3), -1);
						m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (asr820ohms.dStartTime - 1).ToString(), Rcurrent.ToString(), Measurement_Unit.Volt,"None"));
					}
					else
					{
						testCasetest_3.UpdateTestResult(TestResult.OUTCOME_FAIL);
						testCasetest_3.UpdateTestDesc("Load voltage does not crossed 20V through out the recording", -1);
					}
					testobj.AddTest(testCasetest_3);
					double Rvalue = 0;
					// Find returns the first message in list order that is timed after the switch.
					// If that message is the 4066 error packet, subtest 4 fails as detached
					// without any sampling.
					QIMsg BSUTdetached = QiPktData.qIMsgs.Find(x => x.dStartTime > asr820ohms.dStartTime);
					if ((BSUTdetached == null) || (BSUTdetached.msgType != MsgType.SIG_STRGTH_COMM_ERR_PHSE_4066))
					{
						// Walks the whole capture from its start. Packets before the switch plus
						// 0.5 s fall through without sampling.
						foreach (QIMsg data in QiPktData.qIMsgs)
						{

							if (data.msgType == MsgType.SIG_STRGTH_COMM_ERR_PHSE_4066 && data.dStartTime > asr820ohms.dStartTime)
							{
								break;
							}
							// Only packets between 0.5 s and 1 s after the switch are sampled. The
							// scan stops at the first error packet after the switch or at the 1 s limit.
							if (data.dStartTime >= asr820ohms.dStartTime + 1)
							{
								break;
							}
							if (data.dStartTime > asr820ohms.dStartTime + 0.5)
							{
								// Each packet in the window is sampled over 0.1 starting 30 ms
								// after the packet start. Example: with the switch at 10.0 s and
								// packets at 10.3, 10.6 and 11.0 s, the 10.3 s packet is skipped,
								// the 10.6 s packet is sampled from 10.63 s, and 11.0 s ends the
								// loop.
								Rvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((uint)SignalCode.Rect_Volt_SIG, data.dStartTime + 0.03, 0.1, "");
								// The first sample above 16 V passes subtest 4 and ends the scan.
								// The reported time is the packet start plus 10 ms.
								if (Rvalue > 16)
								{
									testCasetest_4.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + (StaticHelpers.FormatVolt(Rvalue, Units.UNIT_V, 3)) + " at " + (StaticHelpers.FormatTime((data.dStartTime + 0.01), Units.UNIT_S)), -1);
									testCasetest_4.UpdateTestResult(TestResult.OUTCOME_PASS);
									ModuleHelperTPR.Map_TestResult_Index_Timing(testCasetest_4,data.GlobalPktIndex, data.dStartTime, data.dStartTime);
									m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", data.dStartTime.ToString(), Rvalue.ToString(), Measurement_Unit.Volt,"None"));

									break;

								}

							}
						}
						// If no sample set PASS, including when no packet fell in the window,
						// subtest 4 is marked FAIL.
						if (testCasetest_4.TestResult != TestResult.OUTCOME_PASS)
						{
							testCasetest_4.UpdateTestResult(TestResult.OUTCOME_FAIL);
							testCasetest_4.UpdateTestDesc("Load voltage doesnot exceed 16V at any time in between data packets from 500 ms after switching to 820ohms.", -1);
						}

					}
                    else
                    {
						testCasetest_4.UpdateTestResult(TestResult.OUTCOME_FAIL);
						testCasetest_4.UpdateTestDesc("BSUT detached after applying 820 ohm.", -1);
					}
					testobj.AddTest(testCasetest_4);
				}
				else
				{
					// Without the 820 Ω assertion, subtest 2 is NA and subtests 3 and 4 are not
					// added.
					testCasetest_2.UpdateTestResult(TestResult.OUTCOME_NA);
					testCasetest_2.UpdateTestDesc("TPR could not switched its load to 820ohms.verify setup and re-run.", -1);
					testobj.AddTest(testCasetest_2);
				}
			}
			else
			{
				testCasetest_1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with 820Ohm, Verify the setup and re-run again", -1);
				testCasetest_1.UpdateTestResult(TestResult.OUTCOME_NA);
				testobj.AddTest(testCasetest_1);
			}
			return retVal;
		}
		/// <summary>
		/// Builds the list handed to waitforvalidMsgs. Element 1 is the digital ping, with texts
		/// for both received and not received. Element 2 is an assertion expecting an 820 Ω load.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> StatusMsgs = new List<StatusMessageElement>();
			StatusMessageElement Msg_1 = new StatusMessageElement(MsgType.DIG_PING_MSG_3, false, 1);
			Msg_1.strReceivedExpData = "Tester established Communication with BSUT.";
			Msg_1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
			StatusMsgs.Add(Msg_1);
			StatusMessageElement Msg_2 = new StatusMessageElement(MsgType.ASSERTION_MSG, true, 2);
			Msg_2.EloadinOhms = 820;
			Msg_2.strReceivedExpData = "Tester draws Load of 820 ohms.";
			StatusMsgs.Add(Msg_2);
			return new StatusMessage(StatusMsgs, 3);
		}
		#endregion  public member functions
	}
}

/*
 * Captures one message exchange from the tester and grades it into a table of "value,Pass" or
 * "value,Fail" strings keyed by MPP_ReportDataFields. ExecuteTestcase starts the tester service.
 * For a selected test it saves the memory bank, starts the MPP test at its INIT phase, waits for
 * messages and wraps the captured messages in a QIvalidationhelper. ValidateTest must run
 * afterwards and grades only the first stored helper. ValidateSubtest walks the phase list in a
 * fixed order (ping, identification and configuration, negotiation, power transfer, then a second
 * ping, identification and configuration, negotiation and power transfer), and most later lookups
 * are given the index of the phase found before them. A missing phase ends grading early with
 * TR_UNKNOWN_ERR, while a missing packet only sets that result and grading continues into the
 * static QIHelper.MppReportDataFields.
 */
using AppFrameWork;
using ElteNor;
using WelvoTra.MPP_Development.MPPTestcases.Additional_Tests.PlugFest_1_Testcases;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace WelvoTra.MPP_Development.MPPTestcases.Additional_Tests.PlugFest_1_Testcases
{
	/// <summary>
	/// Test case behind the iTestCase interface. The caller must assign testCase before calling
	/// ExecuteTestcase and then ValidateTest, because both dereference testCase and its
	/// TestResultObject without null checks.
	/// </summary>
	public class MPP_FullMode : iTestCase
	{
		/// <summary>
		/// Tester communication object taken from QI_TesterCommCfg in the constructor. It starts
		/// and stops the service and supplies the MPP helper used for every phase and packet lookup
		/// in ValidateSubtest.
		/// </summary>
		private QI_TesterCommCfg m_ObjComm = null;
		private TestCaseDetails testObj = null;
		/// <summary>
		/// Gets one entry per capture added by ExecuteTestcase. ValidateTest reads only index 0, so
		/// a second run on the same instance appends an entry that this class never grades.
		/// </summary>
		private List<QIvalidationhelper> _qivalidation = null;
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
		/// <summary>
		/// ValidateSubtest and ExecuteTestcase go through this property, so an object assigned here
		/// replaces the one the constructor fetched.
		/// </summary>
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

		/// <summary>
		/// Fetches the comm config with GetTesterCommCfgObject(false) and starts with an empty
		/// capture list, so ValidateTest reports an error until ExecuteTestcase has added a
		/// capture.
		/// </summary>
		public MPP_FullMode()
		{
			m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
			_qivalidation = new List<QIvalidationhelper>();
		}

		/// <summary>
		/// Runs the capture: Start_Service, then the capture steps for a selected test, then
		/// Stop_Service whether or not the test was selected. It returns bRes, which no path
		/// changes, so the result is false. The captured data goes into qIvalidationhelpers and the
		/// outcome is decided later by ValidateTest.
		/// </summary>
		public bool ExecuteTestcase()
		{
			bool bRes = false;

			ObjComm.Start_Service(testCase.TestId, null, false, 223);
			// An unselected test skips the capture and leaves the helper list empty, and
			// ValidateTest then records TR_UNKNOWN_ERR.
			if (testCase.TestResultObject.m_IsSelected)
			{
				// Writes the memory bank contents to MemBankData.bin under DirSignalPath before
				// the capture is started.
				JSONSerializer.SerializeInBin(FWAppObj.FWHost.RTDataManager.m_MemBank_MPP, FWAppObj.FWHost.DirSignalPath + @"MemBankData.bin");
				ObjComm.startTestCase_MPP(0, MPP_Helper.subTestId, MPP_TestCase_Phase_TPT.INIT_MPP, false, 0);
				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
				// Getupdatedmsgs is read only after waitforvalidMsgs returns. The helper pairs
				// those messages with the MPP_IMPL_360_FULL_MODE subtest and this test's coil
				// type, and ValidateSubtest later reads its QIPhaseControl list.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.MPP_IMPL_360_FULL_MODE, testCase.TestResultObject.TestCoilType));
			}
			ObjComm.Stop_Service(testCase.TestId, null, false);
			return bRes;
		}

		/// <summary>
		/// Grades the capture into testCase.TestResultObject. Like ExecuteTestcase it returns bRes,
		/// which stays false, so callers read the result object instead of the return value.
		/// </summary>
		public bool ValidateTest()
		{
			bool bRes = false;
			if (_qivalidation.Count > 0)
			{
				// The bool returned by ValidateSubtest is ignored; the outcome is whatever result
				// and description it left on the result object.
				ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

				// Passes the result ValidateSubtest left in place, TS_ARTIFACT or TR_UNKNOWN_ERR,
				// back to UpdateTestResult once grading has finished.
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				// Reached when ExecuteTestcase was never run or the test was not selected, so no
				// capture exists.
				testCase.TestResultObject.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
			}
			return bRes;
		}
		/// <summary>
		/// Grades one capture phase by phase, each check adding one report field. For several
		/// sub-elements a missing value adds no field at all rather than a fail entry. On a missing
		/// phase it returns false at once; otherwise it returns bRes, which is never set, so every
		/// path gives false and the result object carries the outcome.
		/// </summary>
		public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
		{
			bool bRes = false;
			try
			{
				// A new static dictionary is created on each validation, so report fields from an
				// earlier run never remain. Any key added twice would throw ArgumentException, and
				// the catch would record it as an error result, ending validation.
				QIHelper.MppReportDataFields = new Dictionary<MPP_ReportDataFields, string>();
				// Sets the starting result to TS_ARTIFACT; it stays that way unless a missing
				// packet or phase, or an exception, replaces it with TR_UNKNOWN_ERR.
				testobj.UpdateTestResult(TestResult.TS_ARTIFACT);
				// Both suffixes start with a comma, so a field reads as value then verdict. For
				// example, a minor version of 1 becomes "1,Pass" and a missing NEI packet becomes
				// "N,Fail".
				string pass = ",Pass";
				string fail = ",Fail";

				double bpp = 0;

				/*CONFIGURATION PHASE*/
				QIPhaseControl cfgPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.DigitalPingFull, 0);
				// The first ping phase is searched from index 0 for a DigitalPingFull sequence.
				// Without it nothing else can be graded, so the method stops here.
				if (cfgPhase != null)
				{
					/*Check for NEI while in 128kHz Digital ping sequence*/
					QIMsg neiCFGsId = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(cfgPhase, MsgType.DigitalPingFull, 1);

					// Only the presence of the DigitalPingFull packet requested with argument 1
					// from this phase is graded; its contents are not read.
					if (neiCFGsId != null)
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_NEID_CHECK, "Y" + pass);
					else
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_NEID_CHECK, "N" + fail);

					// These three fields are written as plain "NA" with no verdict suffix, so the
					// report has entries for them although nothing is measured.
					QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_NEIC_CHECK, "NA");
					QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_NEI_DATALENGTH_CHECK, "NA");
					QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_CFGCMD_EMASK_DECODED, "NA");

				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("Full Mode Sequence not found, Verify Setup rerun", -1);
					//Overall Condition fail
					return false;
				}

				// Searched with the first ping phase's index, tying this configuration phase to
				// the ping just found.
				QIPhaseControl ConfigurationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, cfgPhase.index, 0, MsgType.DigitalPingExtended, 0);
				if (ConfigurationPhase != null)
				{
					QIMsg idPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ConfigurationPhase.qIMsgs, MsgType.IdPktnDynamicConfig, MsgDecodedEnum.ID_PKT_CONFIGURATION_SKU, 1);
					// A missing ID packet sets TR_UNKNOWN_ERR, but grading goes on with the XID
					// packet and the voltage checks.
					if (idPkt1 != null)
					{
						QIMsgElement msgElem1 = idPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.ID_PKT_MINOR_VERSION);
						QIMsgElement msgElem2 = idPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.ID_PKT_MAJOR_VERSION);
						QIMsgElement msgElem3 = idPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.ID_PKT_CONFIGURATION_SKU);
						// Minor and major version values are recorded as found, with ",Pass" and
						// no range check; only an absent element gives "N,Fail".
						if (msgElem1 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGCMD_CHECK, msgElem1.ParamValue.ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGCMD_CHECK, "N" + fail);

						if (msgElem2 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGLEN_CHECK, msgElem2.ParamValue.ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGLEN_CHECK, "N" + fail);

						if (msgElem3 != null)
						{
							// Uses an exact double comparison: a decoded SKU of 1 passes and any
							// other value, such as 2, fails. An absent SKU element adds no
							// CFG_CFGDATA_CHECK field at all.
							if (msgElem3.ParamValue == (double)1)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGDATA_CHECK, msgElem3.ParamValue.ToString() + pass);
							else
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CFGDATA_CHECK, msgElem3.ParamValue.ToString() + fail);

						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("ID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
					}

					QIMsg xidPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ConfigurationPhase.qIMsgs, MsgType.XidPktnDynamicConfigTsk, MsgDecodedEnum.XID_PKT_MINOR_VERSION, -1);
					// In this packet every present element is recorded with ",Pass" and no value
					// check. An absent element adds no field and no error, so the report can lack
					// some of these six keys.
					if (xidPkt1 != null)
					{
						QIMsgElement msgElem1 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MINOR_VERSION);
						if (msgElem1 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.EXT_CFGCMD_CHECK, msgElem1.ParamValue.ToString() + pass);

						QIMsgElement msgElem2 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MAJOR_VERSION);
						if (msgElem2 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.EXT_CFGLEN_CHECK, msgElem2.ParamValue.ToString() + pass);

						QIMsgElement msgElem3 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_AVAILABLE_TAB);
						if (msgElem3 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.EXT_CFG_CHECK, msgElem3.DecodedVal.ToString() + pass);

						QIMsgElement msgElem4 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_TAB);
						if (msgElem4 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CPM_CHECK, msgElem4.ParamValue.ToString() + pass);

						QIMsgElement msgElem5 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_POWER_MAX);
						if (msgElem5 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_CTX_CHECK, msgElem5.ParamValue.ToString() + pass);

						QIMsgElement msgElem6 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_POWER_STEP);
						if (msgElem6 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_STEP_CHECK, msgElem6.ParamValue.ToString() + pass);

					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("XID packet in 128kHz Sequence was not found, verify setup and rerun", -1);
					}

					// First throws on an empty message list, and the catch below turns that into
					// TR_UNKNOWN_ERR. The null check therefore covers only a null entry.
					QIMsg cfgPhaseStart = ConfigurationPhase.qIMsgs.First();

					if (cfgPhaseStart != null)
					{
						// The time passed is 0.002 before the first message's start. The average
						// passes when it lies within 4.0 to 20.4 inclusive, so 4.0 and 20.4 pass
						// and 20.41 fails.
						double val11 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, cfgPhaseStart.dStartTime - 0.002, 0.001);
						if (val11 >= 4.0 && val11 <= 20.4)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_VIN_START, StaticHelpers.FormatVolt(val11, Units.VOLTS, 3).ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_VIN_START, StaticHelpers.FormatVolt(val11, Units.VOLTS, 3).ToString() + fail);
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("Configuration phase Start message was not found, Verify setup and Rerun.", -1);
					}


					// Last also throws on an empty list. With a single message, the start and end
					// checks read the same message.
					QIMsg cfgPhaseEnd = ConfigurationPhase.qIMsgs.Last();

					if (cfgPhaseEnd != null)
					{
						// Here the time passed is 0.002 after the last message's start, with the
						// same 4.0 to 20.4 pass window as the start check.
						double val12 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, cfgPhaseEnd.dStartTime + 0.002, 0.002);
						if (val12 >= 4.0 && val12 <= 20.4)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VIN_STOP, StaticHelpers.FormatVolt(val12, Units.VOLTS, 3).ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.CFG_VIN_STOP, StaticHelpers.FormatVolt(val12, Units.VOLTS, 3).ToString() + fail);
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("Configuration phase Stop message was not found, Verify setup and Rerun.", -1);
					}

					// The DigitalPingExtended packet is fetched with default(MsgDecodedEnum) and
					// 0, and its reply decides the ACK/NAK field.
					QIMsg ExtdCfgCmd = ObjComm.obj_MPPhelper.GetExpectedQIMessage(ConfigurationPhase.qIMsgs, MsgType.DigitalPingExtended, default(MsgDecodedEnum), 0);
					if (ExtdCfgCmd != null)
					{

						QIMsg ExtdCfgCmdRes = ObjComm.obj_MPPhelper.GetQImessageResponse(ConfigurationPhase.qIMsgs, ExtdCfgCmd, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (ExtdCfgCmdRes != null)
						{
							// Only a reply of type MPP_ACK passes. Any other reply type, and a
							// missing reply, both give "N,Fail" without changing the test result.
							if ((int)ExtdCfgCmdRes.msgType == (int)MsgType.MPP_ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_ACK_NAK_CHECK, "Y" + pass);
							else
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_ACK_NAK_CHECK, "N" + fail);
						}
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_CFG_ACK_NAK_CHECK, "N" + fail);

					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("Configuration packet was not found, Verify setup and Rerun.", -1);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("Configuration Phase sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

				/*NEGOTIATE PHASE*/

				QIPhaseControl NegotiatePhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Get_Request, 0);

				// The first negotiation phase is searched from index 0 and keyed on a Get_Request,
				// rather than chained to the configuration phase's index.
				if (NegotiatePhase != null)
				{
					// Three SetRequest packets are picked out by their SRQ_PARAM_ID values 240, 5
					// and 0, and each one's reply is graded.
					QIMsg srqFreqSel = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiatePhase.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, 240, -1);
					if (srqFreqSel != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiatePhase.qIMsgs, srqFreqSel, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							// ACK passes and NACK fails. A reply of any other type adds no field
							// and leaves the result unchanged, and the same holds for each later
							// ACK/NACK check.
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_FREQSEL_SRQ_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_FREQSEL_SRQ_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/freqSel packet was not found, Verify setup and Rerun.", -1);
					}

					QIMsg srqReping = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiatePhase.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, 5, -1);
					if (srqReping != null)
					{
						QIMsgElement repingDelay = srqReping.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_REPING_DELAY);
						if (repingDelay != null)
						{
							bpp = repingDelay.ParamValue;
							// The reping delay passes within 0 to 12.6 inclusive, so 12.6 passes
							// and 12.7 fails. A missing delay element still lets the reply check
							// below run.
							if (repingDelay.ParamValue >= 0 && repingDelay.ParamValue <= 12.6)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_REPING_DELAY_VAL, repingDelay.ParamValue.ToString() + pass);
							else
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_REPING_DELAY_VAL, repingDelay.ParamValue.ToString() + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("reping delay value was not found, Verify setup and Rerun.", -1);
						}

						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiatePhase.qIMsgs, srqReping, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_REPING_SRQ_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_REPING_SRQ_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/rep packet was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/rep packet was not found, Verify setup and Rerun.", -1);
					}

					QIMsg srqEnable = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegotiatePhase.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, 0, -1);
					if (srqEnable != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiatePhase.qIMsgs, srqEnable, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_NEGO_EN_SRQ_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.F_NEGO_EN_SRQ_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/en packet was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/en packet was not found, Verify setup and Rerun.", -1);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("Negotiation Phase sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

				// Also searched from index 0, not from the negotiation phase's index.
				QIPhaseControl PTphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Transfer, 0);
				QIMsg eptReping = null;

				if (PTphase != null)
				{
					// Only the presence of a Transfer packet whose EPT_CODE is 12 is graded; the
					// literal strings have the same text as pass and fail.
					eptReping = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTphase.qIMsgs, MsgType.Transfer, MsgDecodedEnum.EPT_CODE, 12);
					if (eptReping != null)
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_DELAY_COUNT, "Y,Pass");
					else
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_DELAY_COUNT, "N,Fail");
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("PT Phase sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}


				// The second ping phase is looked up with the power transfer phase's index. Each
				// later phase lookup is likewise chained to the phase found just before it.
				QIPhaseControl digitalPingPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Ping_Phase, PTphase.index, 0, MsgType.DigitalPingFull, 0);

				if (digitalPingPhase != null)
				{
					QIMsg msg321 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(digitalPingPhase.qIMsgs, MsgType.DigitalPingFull, MsgDecodedEnum.VIN_VAL, -1);
					// One lookup feeds both the presence field and the voltage check, so a missing
					// packet gives "N,Fail" here and no REPING_VIN field.
					if (msg321 != null)
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_REPING_NEGO, "Y" + pass);
					else
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_REPING_NEGO, "N" + fail);

					if (msg321 != null)
					{
						// The time passed is the packet's own start, with 0.01 as the last
						// argument, and the pass window is again 4.0 to 20.4.
						double val4 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, msg321.dStartTime, 0.01);
						if (val4 >= 4.0 && val4 <= 20.4)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_VIN, StaticHelpers.FormatVolt(val4, Units.VOLTS, 3).ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_VIN, StaticHelpers.FormatVolt(val4, Units.VOLTS, 3).ToString() + fail);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("DP1 at 360kHz sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

				// Keyed on IdPktnDynamicConfig and chained to the second ping phase.
				QIPhaseControl IDCFGPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, digitalPingPhase.index, 0, MsgType.IdPktnDynamicConfig, 0);
				if (IDCFGPhase != null)
				{
					// The voltage check and the MPP_ACK check below both depend on this packet, so
					// without it neither NEGO_VIN nor NEGO_ECD_PKT is written.
					QIMsg eidPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDCFGPhase.qIMsgs, MsgType.DigitalPingExtended, MsgDecodedEnum.NEGO_VIN, -1);
					if (eidPkt != null)
					{
						double neg_vin_rp = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, eidPkt.dStartTime, 0.01);
						if (neg_vin_rp >= 4.0 && neg_vin_rp <= 20.4)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_VIN, StaticHelpers.FormatVolt(neg_vin_rp, Units.VOLTS, 3).ToString() + pass);
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_VIN, StaticHelpers.FormatVolt(neg_vin_rp, Units.VOLTS, 3).ToString() + fail);

						QIMsg eidPktRes = ObjComm.obj_MPPhelper.GetQImessageResponse(IDCFGPhase.qIMsgs, eidPkt, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (eidPktRes != null)
						{
							if ((int)eidPktRes.msgType == (int)MsgType.MPP_ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_ECD_PKT, "Y" + pass);
							else
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_ECD_PKT, "N" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("MPP ACK response not observed in 360kHz sequence, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("Configuration packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
					}

					// Uses the same element handling as the first XID packet but writes to the
					// NEGO_ keys, so both captures can appear side by side in the report.
					QIMsg xidPkt1 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDCFGPhase.qIMsgs, MsgType.XidPktnDynamicConfigTsk, MsgDecodedEnum.XID_PKT_MINOR_VERSION, -1);
					if (xidPkt1 != null)
					{
						QIMsgElement msgElem1 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MINOR_VERSION);
						if (msgElem1 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_EXT_CFG_CMD, msgElem1.ParamValue.ToString() + pass);

						QIMsgElement msgElem2 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MAJOR_VERSION);
						if (msgElem2 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_EXT_CFG_LENGTH, msgElem2.ParamValue.ToString() + pass);

						QIMsgElement msgElem3 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_AVAILABLE_TAB);
						if (msgElem3 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_EXT_CFG, msgElem3.DecodedVal.ToString() + pass);

						QIMsgElement msgElem4 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_TAB);
						if (msgElem4 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_CFG_MPP, msgElem4.ParamValue.ToString() + pass);

						QIMsgElement msgElem5 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_POWER_MAX);
						if (msgElem5 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_CFG_TX_POWER, msgElem5.ParamValue.ToString() + pass);

						QIMsgElement msgElem6 = xidPkt1.iMsgElements.GetMsgElement(MsgDecodedEnum.XID_PKT_MPP_POWER_STEP);
						if (msgElem6 != null)
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_CFG_MPP_STEP, msgElem6.ParamValue.ToString() + pass);
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("XID packet in 360kHz Sequence was not found, verify setup and rerun", -1);
					}

					// Unlike the XID elements, a missing calibration packet writes a fail field
					// and also sets TR_UNKNOWN_ERR.
					QIMsg msgID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(IDCFGPhase.qIMsgs, MsgType.CalPkt, MsgDecodedEnum.CP_UPDATED_CALIBRATION_PWR, -1);
					if (msgID != null)
					{
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_CG_PWR_CHECK, "Y" + pass);
					}
					else
					{
						QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_CG_PWR_CHECK, "N" + fail);
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("PCH packet in 360kHz sequence was not found, Verify setup and Rerun.", -1);
					}

				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("ID&CFG phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

				/*check for ExCA and SRQ responses in the neg phase*/

				QIPhaseControl negPhaseB = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IDCFGPhase.index, 0, default(MsgType), 0);
				// This lookup passes default(MsgType), the enum's zero value, as its message type,
				// as does the later power transfer lookup.
				if (negPhaseB != null)
				{
					// Each request below is graded by its reply. A missing request or reply sets
					// TR_UNKNOWN_ERR, and grading moves on to the next request.
					QIMsg XCAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.ReadRequest, MsgDecodedEnum.XCAP_PARAM_ID, -1);
					if (XCAP != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, XCAP, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_XCA_FLOW, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_XCA_FLOW, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("XCAP response in 360kHz sequence was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("XCAP in 360kHz sequence was not found, Verify setup and Rerun.", -1);
					}

					QIMsg rRQ_GetRequest = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.GRQ_PARAM_ID, 3);
					if (rRQ_GetRequest != null)
					{

						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, rRQ_GetRequest, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							// The reply's parameter element is graded within 5000 to 15000
							// inclusive, so 5000 passes and 4999 fails. A reply without it adds no
							// field and no error.
							QIMsgElement cmdParam = respMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.ELEMENT_IF_PARAM_ID);
							if (cmdParam != null)
							{
								if (cmdParam.ParamValue >= 5000 && cmdParam.ParamValue <= 15000)
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_TRACKING_TIME, cmdParam.ParamValue.ToString() + pass);
								else
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.REPING_TRACKING_TIME, cmdParam.ParamValue.ToString() + fail);
							}
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("GetRequest/PLAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}

					QIMsg rRQ_GetRequestPLAPresp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.PlapxRequest, MsgDecodedEnum.REPING_PARAM_ID, -1);
					if (rRQ_GetRequestPLAPresp != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, rRQ_GetRequestPLAPresp, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_PLAPX_RENG_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_PLAPX_RENG_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc(" Response for PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("PLAPX packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}

					QIMsg rRQ_GetRequestPPLPMaxPNegPwr = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.Get_Request, MsgDecodedEnum.GRQ_PARAM_ID, 4);
					if (rRQ_GetRequestPPLPMaxPNegPwr != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, rRQ_GetRequestPPLPMaxPNegPwr, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							// Both power values come from the same reply and are graded by
							// DecodedVal within 10.0 to 20.0 inclusive, so 20.0 passes and 20.5
							// fails. Each missing value sets its own error description.
							QIMsgElement engPwr = respMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.ENGPWR_VAL);
							QIMsgElement PLPMaxENGPwr = respMsg.iMsgElements.GetMsgElement(MsgDecodedEnum.PLPMaxENGpwr_VAL);
							if (engPwr != null)
							{
								if (engPwr.DecodedVal >= 10.0 && engPwr.DecodedVal <= 20.0)
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEighegg_PWR_VAL, engPwr.DecodedVal.ToString() + pass);
								else
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEighegg_PWR_VAL, engPwr.DecodedVal.ToString() + fail);
							}
							else
							{
								testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
								testobj.UpdateTestDesc("Potential Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
							}
							if (PLPMaxENGPwr != null)
							{
								if (PLPMaxENGPwr.DecodedVal >= 10.0 && PLPMaxENGPwr.DecodedVal <= 20.0)
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_POTENTIAL16_PWR, PLPMaxENGPwr.DecodedVal.ToString() + pass);
								else
									QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.MPP_POTENTIAL16_PWR, PLPMaxENGPwr.DecodedVal.ToString() + fail);
							}
							else
							{
								testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
								testobj.UpdateTestDesc("Negotiable Load power value was not found 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
							}
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response for GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("GetRequest/XCAP packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}

					// SetRequest packets here are picked by SRQ_PARAM_ID values 4, 243 and 0
					// through GetExpectedQIMessage, whereas the first negotiation phase used
					// GetExpectedLastQIMessage.
					QIMsg xrq_SRQrep = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, 4);
					if (xrq_SRQrep != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, xrq_SRQrep, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_SRQ_RP_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_SRQ_RP_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/rp packet at 360kHz was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/rp packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}

					QIMsg xrq_SRQGetLastPLAP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, 243);
					if (xrq_SRQGetLastPLAP != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, xrq_SRQGetLastPLAP, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_LASTPLAP_SRQ_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_LASTPLAP_SRQ_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/egpl packet at 360kHz was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/egpl packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}

					// .0 is the double zero, the same SRQ_PARAM_ID value passed for srqEnable in
					// the first negotiation phase.
					QIMsg xrq_Not_En = ObjComm.obj_MPPhelper.GetExpectedQIMessage(negPhaseB.qIMsgs, MsgType.SetRequest, MsgDecodedEnum.SRQ_PARAM_ID, .0);
					if (xrq_Not_En != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhaseB.qIMsgs, xrq_Not_En, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_En_SRQ_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.NEGO_En_SRQ_RES, "NAK" + fail);
						}
						else
						{
							testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
							testobj.UpdateTestDesc("Response message for SRQ/en packet at 360kHz was not found, Verify setup and Rerun.", -1);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("SRQ/en packet at 360kHz Neg phase sequence was not found, Verify setup and Rerun.", -1);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("Negotiation phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

				/*PT phase contd.. for XCE PLAX packets at 360kHz*/
				QIPhaseControl PTphaseB = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, negPhaseB.index, 0, default(MsgType), 0);
				// This power transfer phase follows the second negotiation phase and is graded on
				// an XCE proprietary packet, a PLAX request and the guaranteed power value.
				if (PTphaseB != null)
				{
					QIMsg PT_XCEResp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTphaseB.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.QI_XCE_MSG_ID, -1);
					if (PT_XCEResp != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(PTphaseB.qIMsgs, PT_XCEResp, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_XCE_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_XCE_RES, "NAK" + fail);
						}
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_XCE_RES, fail);
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("XCE packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
					}
					QIMsg PT_PLAXResp = ObjComm.obj_MPPhelper.GetExpectedQIMessage(PTphaseB.qIMsgs, MsgType.PlaxRequest, MsgDecodedEnum.PLAX_PARAM_ID, -1);
					if (PT_PLAXResp != null)
					{
						QIMsg respMsg = ObjComm.obj_MPPhelper.GetQImessageResponse(PTphaseB.qIMsgs, PT_PLAXResp, MsgDecodedEnum.QI_ACK_NAK, MsgDecodedEnum.QI_ACK_NAK);
						if (respMsg != null)
						{
							if ((int)respMsg.msgType == (int)MsgType.ACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_PLAX_RES, "ACK" + pass);
							else
								if ((int)respMsg.msgType == (int)MsgType.NACK)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_PLAX_RES, "NAK" + fail);
						}
						else
							QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_PLAX_RES, fail);

					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("PLAX packet was not found in 360kHz PTphase, Verify setup and Rerun.", -1);
					}

					// FindLast takes the last PlaxRequest in the phase whatever its parameter id.
					// That may be the same packet as the PLAX lookup above or a later one.
					QIMsg xrq_GuaranteedLoadPwrSrq = PTphaseB.qIMsgs.FindLast(msg => (int)msg.msgType == (int)MsgType.PlaxRequest);
					if (xrq_GuaranteedLoadPwrSrq != null)
					{
						QIMsgElement msgele = xrq_GuaranteedLoadPwrSrq.iMsgElements.GetMsgElement(MsgDecodedEnum.GUAR_PWR_VAL);
						if (msgele != null)
						{
							// Guaranteed power passes within 4.5 to 5.5 inclusive, so 5.0 passes
							// and 5.6 fails. A packet without the element adds no field and no
							// error.
							if (msgele.DecodedVal >= 4.5 && msgele.DecodedVal <= 5.5)
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_PLAX_GUAR_PWR, msgele.DecodedVal.ToString() + pass);
							else
								QIHelper.MppReportDataFields.Add(MPP_ReportDataFields.PT_PLAX_GUAR_PWR, msgele.DecodedVal.ToString() + fail);
						}
					}
					else
					{
						testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
						testobj.UpdateTestDesc("Guaranteed load power value was not found, Verify setup and Rerun.", -1);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
					testobj.UpdateTestDesc("PT phase at 360kHz sequence was not found, Verify setup and Rerun.", -1);
					//Overall Condition fail
					return false;
				}

			}
			catch (Exception)
			{
				// Besides a duplicate key, First or Last on an empty message list, or any
				// exception from the helper lookups or the average reads, ends grading here.
				testobj.UpdateTestResult(TestResult.TR_UNKNOWN_ERR);
				testobj.UpdateTestDesc("Validation could not be completed, Verify setup and Rerun.", -1);
			}
			// Reached after an exception too; a partial report may remain, with the result set
			// to TR_UNKNOWN_ERR by the catch.
			return bRes;
		}
	}
}

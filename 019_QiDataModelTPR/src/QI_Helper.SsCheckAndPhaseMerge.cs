using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using SQLiteORM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelroTraTPR;
using System.ComponentModel;
using TelroTra;

namespace QiDataModelTPR
{
	#region General Helper
	public partial class QI_Helper
	{
		/// <summary>
		/// This interface will validate challange sequence is present in protocol or not. If present then return true otherwise return false
		/// </summary>
		/// <param name="qITest"> It is QITestResult class contains test case data.</param>
		/// <param name="qIPhase"> It is the QIPhaseControl class contains all message packets.</param>
		/// <returns>This function returns boolean value for if Challenge sequence is present or not</returns>
		public bool ValidateChallangeFirstSequence(QITestResult qITest, QIPhaseControl qIPhase)
		{
			bool ispass = false;
			try
			{
				int duplicateCount = 0;
				while (duplicateCount < qIPhase.qIMsgs.Count())
				{

					if (qIPhase.qIMsgs[duplicateCount].msgType == MsgType.MsgType_ADT_V11 && qIPhase.qIMsgs[duplicateCount].msgCategory == MsgCategory.Category_TxPackets_NonEncode)
					{
						// The challenge is the first ADT packet of any type other than V11 in the
						// phase, searched from the start of the list each time, not relative to
						// the current V11 packet.
						var ADT_Challange = qIPhase.qIMsgs.Find(x =>x.msgType == MsgType.MsgType_ADT_V10 || x.msgType == MsgType.MsgType_ADT_V12 || x.msgType == MsgType.MsgType_ADT_V13 || x.msgType == MsgType.MsgType_ADT_V14 || x.msgType == MsgType.MsgType_ADT_V15 ||x.msgType == MsgType.MsgType_ADT_V16 ||x.msgType == MsgType.MsgType_ADT_V17 || x.msgType == MsgType.MsgType_ADT_V18 || x.msgType == MsgType.MsgType_ADT_V19  || x.msgType == MsgType.MsgType_ADT_V1A  || x.msgType == MsgType.MsgType_ADT_V1B  || x.msgType == MsgType.MsgType_ADT_V1C || x.msgType == MsgType.MsgType_ADT_V1D || x.msgType == MsgType.MsgType_ADT_V1E);
						if (ADT_Challange != null)
						{
							var challangedecodeelement = GetQIdecodedElement(ADT_Challange.iMsgElements, MsgDecodedEnum.Category);
							if (challangedecodeelement != null)
							{
								// Category value 9 marks a challenge; any other value is recorded
								// as an error but the search for the closing V11 still goes on.
								if (challangedecodeelement.ParamValue == 9)
								{
									qITest.UpdateTestDesc("Challange sequence found in protocol.", -1);
									qITest.UpdateTestResult(TestResult.Text_Success);
								}
								else
								{
									qITest.UpdateTestDesc($"First Request doesn't contains Challange parameter in {ADT_Challange.msgType} packet.", -1);
									qITest.UpdateTestResult(TestResult.Error_ErrorOccured);
								}
								// The closing packet must be a non-encoded Tx ADT_V11 with a
								// larger GlobalPktIndex than the challenge, so a V11 sent before
								// the challenge does not count.
								var ADT_Auth = qIPhase.qIMsgs.Find(x => x.msgType == MsgType.MsgType_ADT_V11 && x.GlobalPktIndex > ADT_Challange.GlobalPktIndex && x.msgCategory == MsgCategory.Category_TxPackets_NonEncode);
								if (ADT_Auth != null)
								{
									qITest.UpdateTestDesc("End of Challange sequence found in protocol", -1);
									qITest.UpdateTestResult(TestResult.Text_Success);
									ispass = true;
								}
								else
								{
									qITest.UpdateTestDesc("Challange sequence End is not found in protocol", -1);
									qITest.UpdateTestResult(TestResult.Error_ErrorOccured);
									// Stops scanning on the first missing end, so later V11
									// packets cannot overwrite this failure with a success.
									break;
								}
							}
							else
							{
								qITest.UpdateTestDesc("First ADT message is not CHALLANGE in protocol sequence", -1);
								qITest.UpdateTestResult(TestResult.Error_ErrorOccured);
								break;
							}
						}
						else
						{
							qITest.UpdateTestDesc("Challange sequence start is not found", -1);
							qITest.UpdateTestResult(TestResult.Error_ErrorOccured);
							// Unlike the other failures this does not break, so later V11 packets
							// repeat the same error entry.
							ispass = false;
						}
					}
					duplicateCount++;
				}
			}
			catch (Exception ex)
			{
				// Exceptions are only logged; the method then returns whatever ispass held when
				// the failure happened.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Information, "QIHelper-> ValidateChallangeFirstSequence()" + ex);
			}
			return ispass;
		}

		/// <summary>
		/// This method will return AuthMsg object based on input AuthMsg type
		/// </summary>
		/// <param name="authmsglist">contains all auth packets</param>
		/// <param name="responseForAuthMsg">next input AuthMessage type</param>
		/// <returns>This function will return AuthMsg object based on input AuthMsg type</returns>
		public AuthMsg GetAuthMsgResponse(List<AuthMsg> authmsglist, AuthMsg responseForAuthMsg)
		{
			AuthMsg rspAuthMsg = null;
			// A certificate request may be answered either by a generic AuthenticationResponse or
			// by its own response type; for any other request type only AuthenticationResponse is
			// accepted.
			AuthenticationMsgType invalidcertificiterspStatus = AuthenticationMsgType.AUTH_MSG_INVALID;
			if (responseForAuthMsg.AuthMsgType == AuthenticationMsgType.CertificateMessage)
				invalidcertificiterspStatus = AuthenticationMsgType.CertificateResponse;
			else if (responseForAuthMsg.AuthMsgType == AuthenticationMsgType.CertificateLength)
				invalidcertificiterspStatus = AuthenticationMsgType.CertificateLengthResponse;
			else if (responseForAuthMsg.AuthMsgType == AuthenticationMsgType.CertificateSubset)
				invalidcertificiterspStatus = AuthenticationMsgType.CertificateSubsetResponse;
			if (authmsglist.Count > 0)
			{
				for (int duplicateCount = 0; duplicateCount < authmsglist.Count; duplicateCount++)
				{
					// Matching is by reference, and the response must be the very next entry; a
					// request that is last in the list, or followed by anything else, yields null.
					if (authmsglist[duplicateCount] == responseForAuthMsg && (duplicateCount + 1 < authmsglist.Count) && (authmsglist[duplicateCount + 1].AuthMsgType == AuthenticationMsgType.AuthenticationResponse || authmsglist[duplicateCount + 1].AuthMsgType == invalidcertificiterspStatus))
					{
						return authmsglist[duplicateCount + 1];
					}
				}
			}
			return rspAuthMsg;
		}

		/// <summary>
		/// This method will return lists of AuthMsg that the certificate should be from a fully captured certificate.
		/// </summary>
		/// <param name="authmsglist">contains total auth packets</param>
		/// <returns> This function will return AuthMsg object based on input AuthMsg type</returns>
		public List<AuthMsg> GetValidCertificates(List<AuthMsg> authmsglist)
		{
			List<AuthMsg> certificates = new List<AuthMsg>();
			// Keeps only complete certificates; an empty input gives an empty list, never null.
			certificates.AddRange(authmsglist.FindAll(x => x.IsCompleteCertificate));
			return certificates;
		}
		/// <summary>
		/// This interface will compare signatures in challage response messages.
		/// </summary>
		/// <param name="payload1"> It is bytes list of challage response message.</param>
		/// <param name="payload2">It is the bytes list of next challage response messages.</param>
		/// <param name="signatureType">It is the signature type to validate.</param>
		/// <param name="qITest">It is QITestResult class contains test case data.</param>
		/// <returns> This function return true if signatures are different otherwise returns false.</returns>
		public bool CompareSignatures(List<byte> payload1, List<byte> payload2, string signatureType, QITestResult qITest)
		{
			try
			{
				// A length mismatch is treated as a setup problem and fails the test, rather than
				// counting as differing signatures.
				if (!payload1.Count.Equals(payload2.Count))
				{
					qITest.UpdateTestResult(TestResult.FAIL);
					qITest.UpdateTestDesc("The " + signatureType + " payload count does not match. Verify the setup and rerun.");
					return false;
				}
				// The check passes only when the signatures differ, for example two challenge
				// responses of equal length that differ in one byte; identical payloads mean the
				// responder reused its signature.
				if (!payload1.SequenceEqual(payload2))
				{
					qITest.UpdateTestResult(TestResult.Text_Success);
					return true;
				}
				else
				{
					qITest.UpdateTestResult(TestResult.Error_ErrorOccured);
					qITest.UpdateTestDesc("The " + signatureType + " payload in the challenge authentication responses is matching.");
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
			}
			return false;
		}
		/// <summary>
		/// To validate ss value is within 5% of SSVMAX(Without Cloak - COP Test Cases). 
		/// </summary>
		/// <param name="testcase">QITestResult data will be used to update the results</param>
		/// <param name="qIvalidationhelpers">QITestResult data contains all validation helper data</param>
		/// <returns>false; the outcome of the check is added to the test case</returns>
		public bool ValidateSSCheck(QITestResult testcase, List<QIvalidationhelper> qIvalidationhelpers)
		{
			bool ispass = false;
			try
			{
				// App modes numbered 37 and above skip the SS check entirely.
				if ((int)QIHelper.QIAppmode >= 37)
				{
					FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information, $"Skipping SSV check for V2.3.1 spec ver");
					return ispass;
				}
				// Tests listed in _TestNotreqSSCheck are skipped without recording anything on the
				// test case.
				bool ispresentinskip = QIHelper.brivatraTestDev_TPR._TestNotreqSSCheck.Contains(CommonHelper.PresentExecuTestEnum.ToString());
				string coilposition = EnumHelper.GetCoilPositionFromEnum(CommonHelper.PresentExecuTestEnum);
				double ssmax = -1, ssMin = -1;
				if (!ispresentinskip)
				{
					if (AppController.currentTestcaseOCP != null)
					{
						var ssAssersionMsgs = new List<AssersionMsg>();
						if (qIvalidationhelpers.Count > 0)
						{
							// Reads as: the mode is one of EPP, Rented, BackwardCompatible,
							// NegotiableEPT or TXBackwardCompatible; only then can the active
							// valmedex cancel the check.
							if (!(QIHelper.QIAppmode != QIAppMode.Res_EPP && QIHelper.QIAppmode != QIAppMode.Res_Rented && QIHelper.QIAppmode != QIAppMode.Res_BackwardCompatible && QIHelper.QIAppmode != QIAppMode.Res_NegotiableEPT) || QIHelper.QIAppmode == QIAppMode.Res_TXBackwardCompatible)
							{
								if (AppController.projectConfiguration.TesterConfigurationModel.valmedex != null)
								{
									if (AppController.projectConfiguration.TesterConfigurationModel.valmedex.TryGetValue(ValmedexNumber.Valmedex240627_1_cancel_ss_check_min, out var valmedex) && valmedex.isActive)
									{
										FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information, $"As per Valmedex 240627-1 skipping SSV check");
										return ispass;
									}
								}
							}
							// Only the single-coil lookup is used here; if it finds nothing ssmax
							// stays -1 and the range test below fails.
							CheckSSCheckIfSingleCoilTx(testcase, qIvalidationhelpers, ref ssmax, ref ssAssersionMsgs);

							QITestResult rslt = new QITestResult("", 0);
							string message = "";
							//continue an SS check (5% check) as before
							if (ssmax >= AppController.currentTestcaseOCP.value - (AppController.currentTestcaseOCP.value * 0.05) && ssmax <= AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.05))
							{

							}
							else if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
							{
								message = $"SS Value is not within 5% of SSVMAX({AppController.currentTestcaseOCP.value}) obtained SS value({ssmax})";
								rslt = new QITestResult(message != null ? message : "", 0);
								rslt.UpdateTestResult(TestResult.Error_ErrorOccured);
								testcase.AddTest(rslt, true);
							}
							else
							{
								message = $"Note : SS Value is not within 5% of SSVMAX({AppController.currentTestcaseOCP.value}) obtained SS value({ssmax})";
								rslt = new QITestResult(message != null ? message : "", 0);
								rslt.UpdateTestResult(TestResult.Info);
								testcase.AddTest(rslt, true);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
			}
			return ispass;
		}

		/// <summary>
		/// Gets the last SS value reported up to the start of the COP execution.
		/// </summary>
		/// <param name="testcase"></param>
		/// <param name="qIvalidationhelpers"></param>
		/// <param name="ssMax"></param>
		/// <param name="ssAssersionMsgs"></param>
		private static void CheckSSCheckIfMultiCoilTx(QITestResult testcase, List<QIvalidationhelper> qIvalidationhelpers, ref double ssMax, ref List<AssersionMsg> ssAssersionMsgs)
		{
			// A transmitter-level lookup across the whole stream: the last SS assertion at or
			// before the time COP execution started.
			var executionstarted = DataStreamService.getDatastreamerServiceObj(false)?.AllQImsgs
				?.Find(x => x.msgCategory == MsgCategory.Category_FWAssersion && x.MsgDesc == TestStatus.COPExecutionStarted.ToString());
			var tiemOfLastDigitalPing = DataStreamService.getDatastreamerServiceObj(false)?.AllQImsgs
			?.FindLast(x => x.msgType == MsgType.MsgType_qi_Paketmode && x.dStartTime <= executionstarted?.dStartTime);
			var ssMaxvalue = DataStreamService.getDatastreamerServiceObj(false)?.AllQImsgs
				?.FindLast(x => (int)x.msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1 && x.dStartTime <= executionstarted?.dStartTime);
			if (ssMaxvalue != null)
			{
				ssMax = (ssMaxvalue as AssersionMsg).RectVoltofSS;
			}
		}

		/// <summary>
		/// Gets the SS value found before the protocol capture index of the test, or else the one of the
		/// first SS message after the COP execution started.
		/// </summary>
		/// <param name="testcase"></param>
		/// <param name="qIvalidationhelpers"></param>
		/// <param name="ssMax"></param>
		/// <param name="ssAssersionMsgs"></param>
		private static void CheckSSCheckIfSingleCoilTx(QITestResult testcase, List<QIvalidationhelper> qIvalidationhelpers, ref double ssMax, ref List<AssersionMsg> ssAssersionMsgs)
		{
			var executionstarted = DataStreamService.getDatastreamerServiceObj(false)?.AllQImsgs?.Find(x => x.msgCategory == MsgCategory.Category_FWAssersion && x.MsgDesc == TestStatus.COPExecutionStarted.ToString());
			// First() throws if no SS assertion follows COP start, even when the loop below would
			// have found a value; the caller's catch then logs it and no result is added.
			var firstSSAssersionMsg = qIvalidationhelpers[0].FWassersionMsgs.FindAll(x => (int)x.msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1 && x.dStartTime > executionstarted?.dStartTime).First();
			if (testcase.TestList?.Count > 0)
			{
				// Uses the first sub-test with a positive capture index, which is not necessarily
				// the smallest index.
				var minItem = testcase.TestList.Find(x => x.ProtCaptureIndex > 0);
				if (minItem?.ProtCaptureIndex > 0)
				{
					// Scans backwards from that capture index and takes the nearest earlier SS
					// assertion; index 0 is never checked, and if none is found ssMax keeps its
					// incoming value.
					for (int i = minItem.ProtCaptureIndex; i > 0; i--)
					{
						if (qIvalidationhelpers[0].allmgs.Count > i)
							if (qIvalidationhelpers[0].allmgs[i].msgCategory == MsgCategory.Category_FWAssersion)
							{
								if ((int)(qIvalidationhelpers[0].allmgs[i] as AssersionMsg).msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1)
								{
									ssMax = (qIvalidationhelpers[0].allmgs[i] as AssersionMsg).RectVoltofSS;
									break;
								}
							}
					}
				}
				else
					ssMax = firstSSAssersionMsg.RectVoltofSS;
			}
			else
				ssMax = firstSSAssersionMsg.RectVoltofSS;
		}

		/// <summary>
		/// To validate ss value is within 1% of SSVMAX(With Cloak - COP Test Cases). 
		/// </summary>
		/// <param name="testcase">QITestResult data will be used to update the results</param>
		/// <param name="qIvalidationhelpers">QITestResult data contains all validation helper data</param>
		/// <returns>false; the outcome of the check is added to the test case</returns>
		public bool ValidateSSCheck_MPP(QITestResult testcase, List<QIvalidationhelper> qIvalidationhelpers, QI_TesterCommCfg obj)
		{
			bool ispass = false;
			try
			{
				ComplianceTestEnum complianceTest = EnumHelper.GetEnumBasedOnAttribute<ComplianceTestEnum>(testcase.TestName, TestCaseAttributes.TEST_NAME);
				// Here a true result means the test requires the SS check, the opposite sense of
				// the skip list used in ValidateSSCheck.
				bool ispresentinskip = EnumHelper.GetSSCheckfromEnum(complianceTest);
				double ssmax = -1, ssMin = -1;
				if (ispresentinskip)
				{
					if (qIvalidationhelpers.Count > 0)
					{
						if (AppController.currentTestcaseOCP != null)
						{
							// The filtered packet may be null; then ssmax stays -1 and the range
							// test fails with the no-valid-pings text.
							var ssAssersionMsgs = Filter128SSpackets(qIvalidationhelpers[0].FWassersionMsgs, testcase.TestCoilType, obj.m_StrmSrv.FWAserMsgList);
							if (ssAssersionMsgs != null)
								ssmax = ssAssersionMsgs.RectVoltofSS;

							QITestResult rslt = new QITestResult("", -1);
							string ss3 = "";
							// The band is plus or minus 1%; for a table value of 200 that is 198
							// to 202.
							if (ssmax >= AppController.currentTestcaseOCP.value - (AppController.currentTestcaseOCP.value * 0.01) && ssmax <= AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.01))
							{

							}
							else
							{
								if (AppController.projectConfiguration.TesterConfigurationModel.isOptimumCoilEnable)
								{
									if (ssAssersionMsgs != null)
									{
										ss3 = $"SS Value is not within 1% of SSVMAX({AppController.currentTestcaseOCP.value})";
										// A reading over 7% above the table value, such as above
										// 214 for 200, gets an extra hint to rerun.
										if (ssmax > AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.07))
											ss3 += $"\nNote: Please check if the test case was executed in Digital Ping 2. If so, please rerun it.";
									}
									else
										ss3 = "No valid pings are observed";
									FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"{ss3}RectVoltofSS: {ssAssersionMsgs?.RectVoltofSS}" +
										$"Value from table {AppController.currentTestcaseOCP.value}Message time {ssAssersionMsgs?.dStartTime}");
									rslt = new QITestResult(ss3 != null ? ss3 : "", (int)TestResult.FAIL);
									rslt.UpdateTestResult(TestResult.FAIL);
									testcase.AddTest(rslt, RunVal.Reversechk);
								}
								else
								{
									ss3 = $"Note : SS Value is not within 1% of SSVMAX({AppController.currentTestcaseOCP.value})";
									if (ssmax > AppController.currentTestcaseOCP.value + (AppController.currentTestcaseOCP.value * 0.07))
										ss3 += $"\nNote: Please check if the test case was executed in Digital Ping 2. If so, please rerun it.";
									// Created with the Fail code but then set to Information, so
									// the note does not fail the test.
									rslt = new QITestResult(ss3 != null ? ss3 : "", (int)TestResult.FAIL);
									rslt.UpdateTestResult(TestResult.Info);
									testcase.AddTest(rslt, RunVal.Reversechk);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
			}
			return ispass;
		}
		/// <summary>
		/// Filters SS packets based on coil type and driver events.
		/// </summary>
		/// <param name="allmsgs">All assertion messages.</param>
		/// <param name="coiltype">The type of coil.</param>
		/// <param name="ALL_FW_ASSERSIONS">All firmware assertion messages of the stream.</param>
		/// <returns>The filtered SS packet.</returns>
		private AssersionMsg Filter128SSpackets(List<AssersionMsg> allmsgs, CoilType coiltype, List<AssersionMsg> ALL_FW_ASSERSIONS)
		{
			AssersionMsg fwAssersionMsg = null;
			AssersionMsg execCntMax = null;

			// SS128 coils search the stream-wide assertion list using the first execution-count
			// marker; other coils use the test's own list and the last marker.
			if (coiltype == CoilType.SS128)
			{
				execCntMax = ALL_FW_ASSERSIONS
					.Find(x => (int)x.msgType == (int)MsgType.FWAssersion_ExecutionCnt + 1);
				if (execCntMax != null)
					fwAssersionMsg = ALL_FW_ASSERSIONS
					.Find(x => (int)x.msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1 && x.iMsgInd > execCntMax.iMsgInd);
			}
			else
			{
				execCntMax = allmsgs
					.FindLast(x => (int)x.msgType == (int)MsgType.FWAssersion_ExecutionCnt + 1);
				if (execCntMax != null)
					fwAssersionMsg = allmsgs
					.Find(x => (int)x.msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1 && x.iMsgInd > execCntMax.iMsgInd);
			}
			return fwAssersionMsg;
		}

		/// <summary>
		/// Concatenates Rennegotiate phase with the present phase.
		/// </summary>
		/// <param name="totalPhases">Total phases list.</param>
		public void mergeRenegoPhaseWithPTphase(List<QIPhaseControl> totalPhases)
		{
			try
			{
				// Fewer than two phases cannot hold a PT followed by a renegotiation, so nothing
				// is merged and indexes are not renumbered.
				if (totalPhases.Count > 1)
				{
					for (int index = 0; index < totalPhases.Count; index++)
					{
						if (totalPhases[index].PhaseType == Phase_Type.MPP_Power_transfer_phase &&
							index + 1 < totalPhases.Count &&
							totalPhases[index + 1].PhaseType == Phase_Type.Renegotiation_phase)
						{
							// Absorbs every following phase into the PT phase until an MPP_Nego
							// phase; the loop index only advances when a merge is refused, because
							// RemoveAt shifts the next phase into the same slot.
							for (int secondphaseItem = index + 1; secondphaseItem < totalPhases.Count && totalPhases[secondphaseItem].PhaseType != Phase_Type.MPP_Nego;)
							{
								if (mergePhase(totalPhases[index], totalPhases[secondphaseItem]))
									totalPhases.RemoveAt(secondphaseItem);
								else
									secondphaseItem++;
							}
						}
					}
					// Removing phases leaves gaps in index; renumbering keeps later phases
					// consecutive.
					updateIndexASCOrder(totalPhases);
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name ?? "", ex);
			}
		}

		/// <summary>
		/// To check Renegotiate phase is observed or not
		/// </summary>
		/// <param name="totalPhases">Total phases list.</param>
		public bool isRenegotiateObserved(List<QIPhaseControl> totalPhases)
		{
			try
			{
				// Reports renegotiation only when a Reneg phase exists and no MPP_TT phase is
				// present.
				return (totalPhases != null && totalPhases.Any(x => x.PhaseType == Phase_Type.Renegotiation_phase))
					&& totalPhases.All(x => x.PhaseType != Phase_Type.MPP_TT);
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name ?? "", ex);
			}
			return false;
		}

		/// <summary>
		/// Concatenates current phase with the previous phase.
		/// </summary>
		/// <param name="firstPhase">The first phase.</param>
		/// <param name="secondPhase">The second phase.</param>
		/// <returns>True if the phases are successfully merged; otherwise, false.</returns>
		public bool mergePhase(QIPhaseControl firstPhase, QIPhaseControl secondPhase, bool isResToFullMode = false)
		{
			try
			{
				// Merging needs both phases non-empty; messages are appended in order, and
				// isResToFullMode always blocks the merge.
				if (firstPhase != null && firstPhase.qIMsgs.Count > 0 &&
					secondPhase != null && secondPhase.qIMsgs.Count > 0 &&
					!isResToFullMode
					)
				{
					firstPhase.qIMsgs.AddRange(secondPhase.qIMsgs);
					return true;
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name ?? "", ex);
			}
			return false;
		}

		/// <summary>
		/// Checks whether a Rennegotiate phase directly follows the given MPP_PT phase.
		/// </summary>
		/// <param name="MPP_PT">The MPP_PT phase.</param>
		/// <param name="Phases">The list of phases.</param>
		/// <returns>True if a Rennegotiate phase follows; otherwise, false.</returns>
		public bool isRenegPhaseBetweenPTPhase(QIPhaseControl MPP_PT, List<QIPhaseControl> Phases)
		{
			// Relies on index being consecutive, as set by updateIndexASCOrder.
			var renegPhase = Phases.Find(x => x.index == MPP_PT.index + 1 && x.PhaseType == Phase_Type.Renegotiation_phase);
			return renegPhase != null ? true : false;
		}

		/// <summary>
		/// Finds and returns the MPP_PhasePT after Cloak or Rennegotiate phase.
		/// </summary>
		/// <param name="Phases">The list of phases.</param>
		/// <returns>The MPP_PhasePT if found; otherwise, null.</returns>
		public QIPhaseControl mpp_PtPhaseAfterCloakOrRenego(List<QIPhaseControl> Phases)
		{
			// If there is no MPP_PT phase, MPP_PT is null and the call below throws.
			var MPP_PT = Phases.Find(x => x.PhaseType == Phase_Type.MPP_Power_transfer_phase);
			QIPhaseControl Pt_Phase = null;
			//Check for Renegotiate phase
			if (isRenegPhaseBetweenPTPhase(MPP_PT, Phases))
			{
				//Renegotiate phase will be like PT Phases
				Pt_Phase = Phases.Find(x => x.index > MPP_PT.index && x.PhaseType == Phase_Type.MPP_Power_transfer_phase);
				if (Pt_Phase != null)
				{
					// A Cloak phase between the two PT phases means the later PT is not reported;
					// null is returned.
					if (Phases.Find(x => x.index > MPP_PT.index && x.index < Pt_Phase.index && x.PhaseType == Phase_Type.Cloak_Phase) != null)
					{
						return null;
					}
				}
			}

			return Pt_Phase;
		}

		/// <summary>
		/// Updates the index ascending order of phases based on time.
		/// </summary>
		/// <param name="totalPhases">The total phases.</param>
		public void updateIndexASCOrder(List<QIPhaseControl> totalPhases)
		{
			try
			{
				// Each phase takes its predecessor's index plus one; the first phase's index is
				// left as it is, so 3,7,8 becomes 3,4,5.
				for (int index = 0; index < totalPhases.Count; index++)
				{
					if (index + 1 < totalPhases.Count &&
						totalPhases[index + 1].index != totalPhases[index].index + 1)
					{
						totalPhases[index + 1].index = totalPhases[index].index + 1;
					}
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name ?? "", ex);
			}
		}
		/// <summary>
		/// To check digital ping observed or not, through multiLog assertion and SS>0
		/// </summary>
		/// <param name="testcase">Test case detail to update the fail if failed</param>
		/// <param name="qIvalidationhelpers">The list of phases.</param>
		public bool CheckPingInTrace(TestCaseDetails testcase, List<QIvalidationhelper> qIvalidationhelpers)
		{
			bool ispass = false;
			try
			{
				if (qIvalidationhelpers.Count > 0 && !QIHelper.brivatraTestDev_TPR._TestNotreqSSCheck.Contains(CommonHelper.PresentExecuTestEnum.ToString()))
				{
					// The packet-mode assertion type marks the start of a digital ping.
					if (qIvalidationhelpers[0].qIMsgs.Find(x => (int)x.msgType == (int)MsgType.MsgType_qi_Paketmode + 1) != null)
					{
						//Get rectified voltage of SS(to represent the power is transmitting) after start of digital ping
						if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.MsgType_FWAssersion_SS_Value + 1 && x.RectVoltofSS > 0) != null)
							ispass = true;
						else
						{
							testcase.m_TestResults.UpdateTestDesc("Power Transmitter does not withstand Digital Ping", -1);
							testcase.m_TestResults.UpdateTestResult(TestResult.FAIL);
							ispass = false;
						}
					}
					else
					{
						// When the thermomux data error is already reported the ping check is
						// bypassed and counted as passed.
						if (testcase.m_TestResults.TestDesc.Contains("Unable to get Thermomux Data"))
						{
							return true;
						}
						// Earlier results are cleared and forced to Fail unless the test is in
						// RunMustFollow, which keeps its prior description.
						if (testcase.m_TestResults.TestResult != TestResult.RunMustFollow)
						{
							testcase.m_TestResults.TestDesc = "";
							testcase.m_TestResults.TestResult = TestResult.FAIL;
						}
						testcase.m_TestResults.UpdateTestDesc("Power Transmitter does not initiate a Digital Ping", -1);
						testcase.m_TestResults.UpdateTestResult(TestResult.FAIL);
						ispass = false;
					}
				}
				else
				{
					// With no helpers, or a test exempt from the SS check, the ping check passes
					// by default.
					ispass = true;
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
			}
			return ispass;
		}
		/// <summary>
		/// To check whether the test was stopped because of an error reported in the trace
		/// </summary>
		/// <param name="testResult">Test case detail to update the fail if failed</param>
		/// <param name="qIvalidationhelpers">The list of phases.</param>
		public bool CheckTestHaltInTrace(QITestResult testResult, List<QIvalidationhelper> qIvalidationhelpers)
		{
			bool ispass = false;
			try
			{
				// Throws on an empty helper list; the catch logs it and false is returned.
				if (qIvalidationhelpers[0].FWassersionMsgs.Find(x => x.MsgDesc == TestStatus.ErrorOccuredStoppingTest.ToString()) != null)
				{
					testResult.UpdateTestResult(TestResult.FAIL);
					testResult.UpdateTestDesc("TPR cannot receive a complete data transport stream");
				}
				else
				{
					// Both outcomes return false; only the Fail entry on the test result tells
					// them apart.
					return ispass;
				}
			}
			catch (Exception ex)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex);
			}
			return ispass;
		}
	}
	#endregion
}

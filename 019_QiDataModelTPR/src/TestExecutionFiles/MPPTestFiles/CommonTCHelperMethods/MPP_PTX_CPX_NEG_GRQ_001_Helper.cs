 /*
  * Checks, for the 128 kHz capture and then the 360 kHz capture, that the tester's General Request
  * is answered by a Power Transmitter ID packet with the expected major and minor version. A
  * caller sets all six properties in an object initializer and then calls ValidateSubTest. That
  * method builds two sub-results and passes each one down the chain Validate_TR1,
  * GetGRQIDDatapacket, GetPtxIDDataPacket, ValidatePtxIDPacket, ValidateMajorMinorVer, where each
  * stage either stops with a verdict or hands on. A missing phase or request gives INCONCLUSIVE, a
  * missing or wrongly typed answer gives FAIL, and the version comparison gives PASS or FAIL.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.CommonTCHelperMethods
{
	internal class MPP_PTX_CPX_NEG_GRQ_001_Helper
	{
		/// <summary>
		/// Every lookup and result update in this class goes through its obj_MPPhelper, so it must
		/// be set before ValidateSubTest.
		/// </summary>
		internal QI_TesterCommCfg ObjComm { get; set; }
		/// <summary>
		/// Capture whose QIPhaseControl is searched twice, once for the 128 kHz negotiation phase
		/// and once for the 360 kHz one.
		/// </summary>
		internal QIvalidationhelper QIPktData { get; set; }
		internal TestCaseDetails _testCase { get; set; }
		/// <summary>
		/// Parent result that receives both sub-results in the finally block, even when a stage
		/// throws.
		/// </summary>
		internal QITestResult _testobj { get; set; }
		/// <summary>
		/// Compared by exact equality with the decoded MajorVer; the callers in this document pass
		/// 2.0, with a minor version of 1.0 or 2.0.
		/// </summary>
		internal double _expectedMajorVer { get; set; }
		internal double _expectedMinorVer { get; set; }

		public bool ValidateSubTest()
		{
			QITestResult iTest_01 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 128kHz sequence", 1);
			QITestResult iTest_02 = new QITestResult(_testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transmitter ID data packet in 360kHz sequence", 1);

			try
			{
				Validate_TR1(iTest_01, QIPktData);
				// If the 128 kHz call throws, this call is skipped and iTest_02 is still merged in
				// its initial state by the finally block.
				Validate_TR1(iTest_02, QIPktData, is360kHz: true);
			}
			catch (Exception e)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + e.Message);
			}
			finally
			{
				ObjComm.obj_MPPhelper.UpdateMainTestRes(_testobj, new List<QITestResult> { iTest_01, iTest_02 });
			}

			// The verdicts travel on _testobj; the return value is false on every path.
			return false;
		}
		/***
		 * @descriptiom	:	This method verifies Power Transmitter ID data packet and update into test result object of a test
		 * 
		*/
		private void Validate_TR1(QITestResult itest, QIvalidationhelper QIPktData, bool is360kHz = false)
		{
			string _sequence = is360kHz ? "360kHz" : "128kHz";

			// For 128 kHz the negotiation phase must hold a GeneralRequest_PTxID message; for 360
			// kHz this result is replaced on the next line by a lookup with no message filter.
			QIPhaseControl NegPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, ExpectedmsginPhase: MsgType.GeneralRequest_PTxID);
			if (is360kHz) { NegPhase = ObjComm.obj_MPPhelper.Get360KhzExpectedphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase); }

			QIMsg GrqID = null;
			if (NegPhase == null)
			{
				// A missing phase means the capture cannot be judged, so the result is
				// INCONCLUSIVE rather than FAIL.
				itest.UpdateTestResult(TestResult.INCONCLUSIVE);
				itest.UpdateTestDesc("TPR unable to find " + _sequence + " Negotiation phase sequence with Power Transmitter ID data packet");
				return;
			}
			else if ((GrqID = GetGRQIDDatapacket(NegPhase)) == null)
			{
				itest.UpdateTestResult(TestResult.INCONCLUSIVE);
				// FirstOrDefault maps the verdict to the phase's first message, or to null if the
				// phase holds no messages.
				ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, NegPhase.qIMsgs.FirstOrDefault(), "TPR unable to find General Request PTxID data packet in " + _sequence + " Negotiation phase");
				return;
			}
			else
			{
				GetPtxIDDataPacket(NegPhase, itest, GrqID, _expectedMajorVer, _expectedMinorVer, _sequence);
			}
		}
		/***
		 * @descriptiom	:	This method gets General Request Power Transmitter ID data packet pattern from given Negotiation Phase patterns
		 * 
		*/
		private QIMsg GetGRQIDDatapacket(QIPhaseControl NegPhase)
		{
			// Searches the phase for a General Request whose Cmd element decodes to 48; null sends
			// Validate_TR1 to INCONCLUSIVE.
			return ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(NegPhase.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Cmd, 48);
		}
		/***
		 * @descriptiom	:	This method gets Power Transmitter ID data packet in given Negotiation Phase patterns
		 * @note		:	Update the same to the test result object 
		 * 
		*/
		private void GetPtxIDDataPacket(QIPhaseControl NegPhase, QITestResult itest, QIMsg GrqID, double expectedMajorVer, double expectedMinorVer, string seqString)
		{
			// Looks in the same phase for the message answering GrqID, keyed on FID31; a missing
			// answer counts as FAIL because the request was seen.
			QIMsg PtxID = ObjComm.obj_MPPhelper.GetQImessageResponse(NegPhase.qIMsgs, GrqID, MsgDecodedEnum.FID31);
			if(PtxID == null)
			{
				itest.UpdateTestResult(TestResult.FAIL);
				ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, GrqID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");
				return;
			}

			ValidatePtxIDPacket(PtxID, itest, expectedMajorVer, expectedMinorVer, seqString);
		}

		/***
		 * @descriptiom	:	This method validates the provided Power Transmitter ID data packet pattern
		 * 
		*/
		private void ValidatePtxIDPacket(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer, string seqString)
		{
			// A response exists but has the wrong type, so it is mapped and failed without reading
			// any version fields.
			if(PtxID.msgType != MsgType.GeneralRequest_PTxID)
			{
				itest.UpdateTestResult(TestResult.FAIL);
				ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID, "TPR unable find Power Transmitter ID data packet in " + seqString + " Negotiation phase");
				return;
			}

			ValidateMajorMinorVer(PtxID, itest, expectedMajorVer, expectedMinorVer);
		}
		/***
		 * @descriptiom	:	This method validates the given Power Transmitter power extension Major Minor version
		 * @note		:	Validate Major Minor versions, update the passed iMsg pattern for validation in test result
		 * 
		*/
		private void ValidateMajorMinorVer(QIMsg PtxID, QITestResult itest, double expectedMajorVer, double expectedMinorVer)
		{
			// Reached only after the type check, so both elements are read from a
			// GeneralRequest_PTxID message.
			var majorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.MajorVer).DecodedVal;
			var minorVer = PtxID.iMsgElements.GetMsgElement(MsgDecodedEnum.MinorVer).DecodedVal;

			// Both values must match exactly: with 2.0 and 1.0 expected, Major 2 with Minor 1
			// passes, while Major 2 with Minor 2 fails.
			if (majorVer == expectedMajorVer && minorVer == expectedMinorVer)
			{ itest.UpdateTestResult(TestResult.PASS); }
			else
			{ itest.UpdateTestResult(TestResult.FAIL); }

			// Written on pass and fail alike, so the report always shows the decoded and expected
			// values side by side.
			ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(itest, PtxID,
				$"Logged Power Transmitter ID data packet with Major Version set to {majorVer}, Expected {expectedMajorVer}\n"
				+ $"Logged Power Transmitter ID data packet with Minor Version set to {minorVer}, Expected {expectedMinorVer}");
		}
	}
}

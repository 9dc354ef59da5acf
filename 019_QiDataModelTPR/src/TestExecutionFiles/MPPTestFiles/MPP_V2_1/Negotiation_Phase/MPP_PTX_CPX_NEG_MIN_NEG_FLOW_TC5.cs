/*
 * Captures one MPP negotiation run and then walks its phases in order, checking a minimal
 * negotiation flow at 128 kHz, its end by EPT, and a restart at 360 kHz. ExecuteTestcase starts
 * the service, sets up the test with a 120 mm transmitter coil, selects the coils, waits for
 * messages and stores one QIvalidationhelper; ValidateTest passes the first stored helper to
 * ValidateSubTest. ValidateSubTest fills seven sub-results through nested lookups, and most
 * lookups pass the index of an earlier phase. A failed lookup marks the matching sub-result
 * INCONCLUSIVE and adds it, and the deeper checks are never added, except that a missing power-off
 * or digital ping only affects iTest_05.
 */
using QiDataResultsModel;

using System;
using AppFrameWork;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Negotiation_Phase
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
		public override bool ExecuteTestcase()
		{
			bool blnReturn = false;
			// Stop_Service below runs whether or not the test is selected, so it always pairs with
			// this start.
			ObjComm.Start_Service(testCase.TestId, isubsample: 223);
			// An unselected test adds no capture to qIvalidationhelpers here.
			if (testCase.TestResultObject.m_IsSelected)
			{
				CoilType coiltype = CoilType.TxCoil_120mm;
				ObjComm.startTestCase_MPP(9, coiltype, MPP_TestCase_Phase.Negotiation_Phase);
				// The manufacturer selection uses the 529 mm receiver coil, while the primary
				// selection uses the 120 mm transmitter coil.
				ObjComm.Pol_UserInteractions(TestAction.MFGSelect, CoilType.RxCoil_529mm);
				ObjComm.Pol_UserInteractions(TestAction.PrimarySelect, coiltype);

				ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount);
				// Only index 0 of qIvalidationhelpers is validated later.
				qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, coiltype));
			}
			ObjComm.Stop_Service(testCase.TestId);
			// Outcomes are kept on TestResultObject, and the return value is false on every path.
			return blnReturn;
		}

		public override bool ValidateTest()
		{
			bool blnReturn = false;

			if (qIvalidationhelpers.Count > 0)
			{
				ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
				// Re-applies the overall result that ValidateSubTest left on the object after
				// adding its sub-results.
				testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
			}
			else
			{
				testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
				testCase.TestResultObject.UpdateTestDesc("Could not capture complete message. Verify setup and rerun.");
			}

			return blnReturn;

		}
		public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
		{
			bool blnReturn = false;

			try
			{
				// The second arguments run from 0 to 6 in the order the checks are made.
				QITestResult iTest_01 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify tester XID request", 0);
				QITestResult iTest_02 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/Freqsel packet and it's ACK response", 1);
				QITestResult iTest_03 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en data packet and it's ACK response", 2);
				QITestResult iTest_04 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep", 3);
				QITestResult iTest_05 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " :Verify PTxDUT removes the power signal and restarts the Digital Ping at 360 kHz", 4);
				QITestResult iTest_06 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify in 360kHz XID packet", 5);
				QITestResult iTest_07 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : In 360kHz MPP negotiation, verify tester is sending General request for PTx ID and its response", 6);

				// If there is no 128 kHz ID and config phase with an Extended_Identification
				// message, no sub-result is added and only testobj is marked INCONCLUSIVE.
				QIPhaseControl expected128kphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandConfig, ExpectedmsginPhase: MsgType.Extended_Identification);
				if (expected128kphase != null)
				{
					// The tester's XID shows up as a PseudoXID message that carries a PseudoXID_PL
					// element.
					QIMsg testerXID = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expected128kphase.qIMsgs, MsgType.PseudoXID, MsgDecodedEnum.PseudoXID_PL);

					if (testerXID != null)
					{
						ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(iTest_01, testerXID);
						testobj.AddTest(iTest_01);

						// Passes the ID and config phase's index and requires a Specific_Request
						// in the phase that is found.
						QIPhaseControl Negphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, expected128kphase.index, ExpectedmsginPhase: MsgType.Specific_Request);
						if (Negphase != null)
						{
							// Both Specific_Request checks expect an ARQ response: this one keys
							// on Ctrl equal to 1, and the next one on Cmd equal to 0.
							ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(iTest_02, Negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Ctrl, 1, MsgType.ARQ);
							testobj.AddTest(iTest_02);

							ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(iTest_03, Negphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Cmd, 0, MsgType.ARQ);
							testobj.AddTest(iTest_03);

							// Unlike the lookups around it, this one is made without a start
							// index.
							QIPhaseControl powertransferphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase);
							if (powertransferphase != null)
							{
								// Expects an End_Power_Transfer whose Reason element decodes to
								// 12.
								ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(iTest_04, powertransferphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.Reason, 12);
								testobj.AddTest(iTest_04);

								// The power-off phase is searched from the power transfer phase's
								// index, and the digital ping from the power-off phase's index.
								QIPhaseControl digitalpingphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.PowerSignalOff, powertransferphase.index);
								if (digitalpingphase != null)
								{
									QIPhaseControl digitalpingphase360Khz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.DigitalPing, digitalpingphase.index);
									if (digitalpingphase360Khz != null)
									{
										// Finding the ping phase is enough for PASS, and its first
										// message is mapped as evidence.
										iTest_05.UpdateTestResult(TestResult.PASS);
										ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(iTest_05, digitalpingphase360Khz.qIMsgs.FirstOrDefault(), "Digital ping 360kHz was found");
									}
									else
									{
										iTest_05.UpdateTestResult(TestResult.INCONCLUSIVE);
										iTest_05.UpdateTestDesc("Digital ping 360kHz not found, verify setup and rerun");
									}
								}
								else
								{
									iTest_05.UpdateTestResult(TestResult.INCONCLUSIVE);
									iTest_05.UpdateTestDesc("Power signal not removed after EPT/rep");
								}
								// iTest_05 is added in every branch, and the 360 kHz checks below
								// run even when it is INCONCLUSIVE.
								testobj.AddTest(iTest_05);

								// Starts from the power transfer phase's index, not from the
								// digital ping's.
								QIPhaseControl expected360kphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.IDandConfig, powertransferphase.index);
								if (expected360kphase != null)
								{
									QIMsg testerXID_360 = ObjComm.obj_MPPhelper.GetExpectedQIMessage(expected360kphase.qIMsgs, MsgType.PseudoXID, MsgDecodedEnum.PseudoXID_PL);
									if (testerXID_360 != null)
									{
										ObjComm.obj_MPPhelper.Verify_MPP_ExtendedIdentificationPacket(iTest_06, testerXID_360);
										testobj.AddTest(iTest_06);
										// Unlike the 128 kHz negotiation lookup, no expected
										// message is given here.
										QIPhaseControl Negphase_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, expected360kphase.index);
										if (Negphase_360 != null)
										{
											// Expects a General Request with Cmd 48 that is
											// answered by a GeneralRequest_PTxID; only iTest_07 is
											// updated, and the returned message is not used.
											QIMsg testerGeneralRequest = ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(iTest_07, Negphase_360.qIMsgs, MsgType.General_Request, MsgDecodedEnum.Cmd, 48, MsgType.GeneralRequest_PTxID);
										}
										else
										{
											iTest_07.UpdateTestResult(TestResult.INCONCLUSIVE);
											iTest_07.UpdateTestDesc("Negotiation phase at 360kHz operating frequency was not found. Verify setup and rerun.");
										}
										// iTest_07 is added whether or not the 360 kHz negotiation
										// phase was found.
										testobj.AddTest(iTest_07);
									}
									else
									{
										iTest_06.UpdateTestResult(TestResult.INCONCLUSIVE);
										iTest_06.UpdateTestDesc("XID packet was not found in negotiation phase at 360kHz operating frequency. Verify setup and rerun.");
										testobj.AddTest(iTest_06);
									}
								}
								else
								{
									iTest_06.UpdateTestResult(TestResult.INCONCLUSIVE);
									iTest_06.UpdateTestDesc("Identification and configuration phase at 360kHz operating frequency was not found. Verify setup and rerun.");
									testobj.AddTest(iTest_06);
								}
							}
							else
							{
								iTest_04.UpdateTestResult(TestResult.INCONCLUSIVE);
								iTest_04.UpdateTestDesc("Power transfer phase was not found. Verify setup and rerun.");
								testobj.AddTest(iTest_04);
							}
						}
						else
						{
							iTest_02.UpdateTestResult(TestResult.INCONCLUSIVE);
							iTest_02.UpdateTestDesc("Negotiation phase was not found. Verify the setup & rerun.");
							testobj.AddTest(iTest_02);
						}
					}
					else
					{
						iTest_01.UpdateTestResult(TestResult.INCONCLUSIVE);
						iTest_01.UpdateTestDesc("XID packet not found in identification and configuration phase. Verify setup and rerun.");
						testobj.AddTest(iTest_01);
					}
				}
				else
				{
					testobj.UpdateTestResult(TestResult.INCONCLUSIVE);
					testobj.UpdateTestDesc("Identification and configuration phase was not found. Verify setup and rerun.");
				}
			}
			catch (Exception e)
			{
				// An exception stops the chain, but sub-results added before it stay on testobj.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + " --> ValidateSubtest()" + e);
			}


			return blnReturn;

		}
	}
}

/*
 * Runs a configuration-phase test. The tester is started with a parameter list built from two
 * fixed bytes, a random 16-bit code and four random bytes, and the Configuration and
 * Identification packets captured afterwards are checked. ExecuteTestcase stores the code in
 * prmCode and the captured messages in a QIvalidationhelper. ValidateTest must run after it: it
 * grades the first helper through ValidateSubTest, or reports Unable_to_Complete when none was
 * stored. ValidateSubTest adds up to three sub-results, for the Configuration packet, the major
 * and minor version, and the manufacturer code taken from prmCode.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR
{
	namespace TestExecutionFiles
	{
		namespace QITestFiles.V_2_0_1.Configuration_Phase_Tests
		{
			class TEST_PTX_CPX_CFG_S02_VMC_006 : TCExecutionAbstract
			{
				#region Properties
				/// <summary>
				/// Drawn anew in each ExecuteTestcase and read back by ValidateSubTest, so
				/// validation reports the code from the most recent run.
				/// </summary>
				private uint prmCode = 0x00;
				List<byte> MajorMinor = new List<byte>();
				#endregion
				#region Execution
				public override void PreExecutionCheck() { }

				public override bool PreValidationCheck() { return true; }

				public override bool ExecuteTestcase()
				{
					bool status = false;
					#region POL Test

					// The service is started before the selection check and stopped after it, so
					// it runs even when the case is not selected.
					ObjComm.Start_Service(testCase.TestId, null, false, 223);
					if (testCase.TestResultObject.m_IsSelected)
					{
						// The list has a fixed order: two leading bytes, the code's high byte, its
						// low byte, then four random bytes. TEST_PTX_CPX_CFG_S02_VMC_007 differs
						// only in the second leading byte.
						List<byte> parameters = new List<byte> { 0x71, 0x21 };
						prmCode = ModuleHelperTPR.RandomValueWithinRange(1, 0xFFFE);
						// Example: a prmCode of 0x1234 appends 0x12 and then 0x34.
						parameters.Add((byte)((prmCode >> 8) & 0xFF));
						parameters.Add((byte)((prmCode) & 0xFF));
						List<byte> data = ObjComm.objhelper.getrandomData(4);
						// Clears the top bit of the first random byte, so 0xC5 becomes 0x45. The
						// other three bytes stay as drawn.
						data[0] = (byte)(data[0] & 0x7F);
						parameters.AddRange(data);
						ObjComm.StartTestCase_V_1_3(5, CoilType.TX_COIL_A4WP_X1_EPPa, SectionID.ID_Configuration, false, true, parameters, false, -1, true, 0, false, false, -1, QISpecVersion.V_2_1);
						ObjComm.Pol_UserInteractions(TestAction.RunTest, CoilType.TX_COIL_A4WP_X1_EPPa, true, true, false);
						ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.TX_COIL_A4WP_X1_EPPa, true, true, false);
						// Waits for the Configuration element described in AddStatusMsgs.
						ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
						qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.TX_COIL_A4WP_X1_EPPa));
					}
					ObjComm.Stop_Service(testCase.TestId, null, false);
					#endregion
					return status;
				}
				#endregion
				#region Validation
				public override bool ValidateTest()
				{
					bool status = false;

					if (qIvalidationhelpers.Count > 0)
					{
						status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
						testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
					}
					else
					{
						// Any run that stored no helper, including an unselected one, ends as
						// Unable_to_Complete.
						testCase.TestResultObject.UpdateTestResult(TestResult.Unable_to_Complete);
						testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
					}
					return status;
				}
				public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
				{
					bool status = false;
					try
					{
						QITestResult ConfigurationPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
						QITestResult MajorMinorVersion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify major and minor version", 2);
						QITestResult PRMCversion = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);
						// Returns the phase or null. A null phase fails the Configuration check
						// and skips both the version and the code checks.
						QIPhaseControl CFGphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 2, MsgType.QIP_Msg_associated_with_this_phase);
						if (CFGphase != null)
						{
							// The Configuration and Identification lookups are independent, so a
							// missing Configuration packet still lets the ID packet be checked.
							QIMsg CFGpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGphase, MsgType.Configuration, 1);
							if (CFGpkt != null)
							{
								// Links the result to the packet's global index and its start and
								// stop times before marking it PASS.
								ModuleHelperTPR.Map_TestResult_Index_Timing(ConfigurationPacket, CFGpkt.GlobalPktIndex, CFGpkt.dStartTime, CFGpkt.dStopTime);
								ConfigurationPacket.UpdateTestResult(TestResult.PASS);
								ConfigurationPacket.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(CFGpkt.dStartTime, Units.MilliSec), -1);
								qITest.AddTest(ConfigurationPacket, true);
							}
							else
							{
								ConfigurationPacket.UpdateTestResult(TestResult.FAIL);
								ConfigurationPacket.UpdateTestDesc("Tester failed to send Configuration packet", -1);
								qITest.AddTest(ConfigurationPacket, true);
							}
							QIMsg IDpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CFGphase, MsgType.Identification, 1);
							if (IDpkt != null)
							{
								// The argument 1 after -1 is where this check differs from
								// TEST_PTX_CPX_CFG_S02_VMC_007, which passes 2.
								ObjComm.objhelper.VerifyIdentificationPacket(MajorMinorVersion, IDpkt, -1, 1, 2, 0);
								qITest.AddTest(MajorMinorVersion, true);
								// The code is judged only against these four values, not against
								// any decoded packet. Any of them gives Unable_to_Complete;
								// anything else gives PASS.
								if (prmCode == 0X0000 || prmCode == 0X0024 || prmCode == 0Xcaca || prmCode == 0xFFFF)
									PRMCversion.UpdateTestResult(TestResult.Unable_to_Complete);
								else
									PRMCversion.UpdateTestResult(TestResult.PASS);
								// Codes up to 0xFF get two zeros prepended: 0xAB prints as 0x00AB,
								// while 0x1234 prints as 0x1234.
								if (prmCode > 0xFF)
									PRMCversion.UpdateTestDesc("Tester set PRMC field is 0x" + prmCode.ToString("X").ToUpper(), -1);
								else
									PRMCversion.UpdateTestDesc("Tester set PRMC field is 0x00" + prmCode.ToString("X").ToUpper(), -1);
								qITest.AddTest(PRMCversion, true);
							}
							else
							{
								// This result is added to qITest, so it appears in the report.
								MajorMinorVersion.UpdateTestResult(TestResult.Unable_to_Complete);
								MajorMinorVersion.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun", -1);
								qITest.AddTest(MajorMinorVersion, true);
							}
						}
						else
						{
							// When the phase is missing, this is the only sub-result added.
							ConfigurationPacket.UpdateTestResult(TestResult.FAIL);
							ConfigurationPacket.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun", -1);
							qITest.AddTest(ConfigurationPacket, true);
						}
						
					}
					catch (Exception ex)
					{
						// Exceptions are only logged; sub-results added so far remain in qITest.
						AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
					}
					return status;
				}
				public StatusMessage AddStatusMsgs()
				{
					List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement> { };
					// The wait in ExecuteTestcase watches this single element, tied to the
					// Configuration message and SENT_PROPRIETARY_MESSAGE_COUNT. The two texts
					// describe the received and not-yet-received states.
					StatusMessageElement objelement = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.SENT_PROPRIETARY_MESSAGE_COUNT, null);
					objelement.strReceivedExpData = "Tester sent Configuration data packet.";
					objelement.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
					statusMessageElements.Add(objelement);
					return new StatusMessage(statusMessageElements, 1);
				}

				#endregion

			}
		}
	}
}

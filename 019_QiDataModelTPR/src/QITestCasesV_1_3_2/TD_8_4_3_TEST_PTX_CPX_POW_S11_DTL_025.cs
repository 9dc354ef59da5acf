/*
 * Runs and judges a tester case that checks how the unit under test handles a proprietary 0x28
 * packet during power transfer. ExecuteTestcase starts the service, configures the tester from the
 * decoded 0x28 source value and prompts a coil swap. It then waits for Control Error and PROP_0x28
 * packets and stores the captured messages as the first qIvalidationhelpers entry. ValidateTest
 * turns that entry into sub-results for the power transfer phase, the PROP_0x28 packet, four
 * RP/CE/PROP_0x28 sequence passes and the unit's reply to each PROP_0x28. testCase must be set
 * first, and ExecuteTestcase must run before ValidateTest.
 */
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    // TD_8_4_3 - Verify Receive Proprietary 0x28
	internal class TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_025 : iTestCase
	{
        /// <summary>
        /// Both ExecuteTestcase and ValidateTest read TestId and TestResultObject from this, so it
        /// must be assigned before either is called.
        /// </summary>
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }
            set
            {
                testObj = value;
            } // save the test info -> testcase number & TestResult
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
            }// Communication object
        }
        /// <summary>
        /// Holds the helper built by ExecuteTestcase; validation uses only the entry at index 0.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }// to Validating QIMessages stored
        }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Creating the list here keeps the Count check in ValidateTest valid when no capture
        /// happened.
        /// </summary>
        public TD_8_4_3_TEST_PTX_CPX_POW_S11_DTL_025()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool _passTest = false;
            // Paired with Stop_Service at the end, which is reached whether or not the case is
            // selected.
            ObjComm.Start_Service(testCase.TestId);

            // Only a selected case captures messages. Otherwise the helper list stays empty and
            // ValidateTest records FAIL with a re-run hint.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> m_AdditionalTestcasesEnum_List_V_1_2 = new List<byte>();
                // The byte list decoded from the 0x28 source value is passed to
                // StartTestCase_V_1_3 together with 3, the coil type and the section ID.
                m_AdditionalTestcasesEnum_List_V_1_2 = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRC_0xFF28);
                CoilType selcoilType = MfcTestResult.GetSelectedCoilType;
                ObjComm.StartTestCase_V_1_3(3, selcoilType, SectionID.ID_PR7_S06_DTL_004, true, true, m_AdditionalTestcasesEnum_List_V_1_2);
                // The two prompts run in this order, removing the low power coil and then placing
                // the selected coil, before waiting starts.
                ObjComm.Pol_UserInteractions( TestAction.Remove , CoilType.Low_Power, true,true );
                ObjComm.Pol_UserInteractions(TestAction.Place, selcoilType ,true,true );
                // Waits until the status list from AddStatusMsgs is satisfied, passing 10, the
                // two-minute delay value and the firmware update count.
                ObjComm.waitforvalidMsgs(10,ObjComm.QITimingParameters._2_MinutesDelay,ObjComm.iFWmsupdateCount,AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), 0, selcoilType));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _passTest;
        }

        public bool ValidateTest()
        {
            bool _passTest = false;
            // Without a captured helper no sub-results are produced; only the overall FAIL and its
            // description are set.
            if (qIvalidationhelpers.Count > 0)
            {
                _passTest = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _passTest;
        }
        /// <summary>
        /// TD_8_4_3 - Evaluating the Validation helper
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
		{
			bool Result = false;
			try
			{
				QITestResult QITest1 = new QITestResult("TD_8_4_3 : Verify Power Transfer Phase", 1);
				QITestResult QITest2 = new QITestResult("TD_8_4_3 : Verify Proprietary 0x28 Packet", 2);
				QITestResult QITest3 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
				QITestResult QITest4 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x28 Packet", 4);

				//Validation 1 :
				//BSUT shall be in PTD phase
				QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
				// Later checks are nested here, so a missing power transfer phase yields a single
				// FAIL sub-result.
				if (qIPhaseControl != null)
				{
					QITest1.UpdateTestResult(TestResult.PASS);
					qITest.AddTest(QITest1);

                    //Validation 2 :
                    //Validate for Proprietary receive packet(0x28)
                    QIMsg ChkQImsg_1 = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.PROP_0x28, 1);
					if (ChkQImsg_1 != null)
					{
						QITest2.UpdateTestResult(TestResult.PASS);
						QITest2.UpdateTestDesc("Tester sent Proprietary packet at " + StaticHelpers.FormatTime(ChkQImsg_1.dStartTime));
						ModuleHelperTPR.Map_TestResult_Index_Timing(QITest2, ChkQImsg_1.GlobalPktIndex, ChkQImsg_1.dStartTime, ChkQImsg_1.dStopTime);
						qITest.AddTest(QITest2);

						//Validation 3 : Inserted packet sequence check
						List<MsgType> respectedPkts_3 = new List<MsgType> { MsgType._24_bit_Received_Power, MsgType.Control_Error, MsgType.PROP_0x28 };
						List<QIMsg> insertedPkts_3 = null;
						List<QIMsg> ChkQImsgs_3 = null;

						// Four passes, with occr from 0 to 3, each passing occr as the occurrence
						// argument. Each pass adds one sub-result 3 and one sub-result 4, so a
						// full run adds eight entries after sub-results 1 and 2.
						for (int occr = 0; occr < 4; occr++)
						{
							//Check for 4 occurences
							ChkQImsgs_3 = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, respectedPkts_3, out insertedPkts_3, occr, true);
							QITest3 = new QITestResult("TD_8_4_3 : Verify Inserted Packet sequence", 3);
							// A null match or one whose length differs from three fails and names
							// the pass, so occr 3 reports "4 time".
							if (ChkQImsgs_3 != null && ChkQImsgs_3.Count == respectedPkts_3.Count)
							{
								if (ChkQImsgs_3[0].msgType == MsgType._24_bit_Received_Power)
								{
									QIMsgElement qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(ChkQImsgs_3[0].iMsgElements, MsgDecodedEnum.m_RP_Val);
									// RP/0 needs a ParamValue of 0. For example, a nonzero value
									// gives FAIL with "RP/" followed by DecodedVal in the
									// description.
									if (qIdecodedElement.ParamValue == 0)
									{
										QITest3.UpdateTestResult(TestResult.PASS);
										QITest3.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(ChkQImsgs_3.First().dStartTime));
										ModuleHelperTPR.Map_TestResult_Index_Timing(QITest3, ChkQImsgs_3.First().GlobalPktIndex, ChkQImsgs_3.First().dStartTime, ChkQImsgs_3.First().dStopTime);
									}
									else
									{
										QITest3.UpdateTestResult(TestResult.FAIL);
										QITest3.UpdateTestDesc("Tester sent RP/" + qIdecodedElement.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(ChkQImsgs_3.First().dStartTime));
									}
								}
								// This check runs after the RP/0 check; a FAIL from it stays. Zero or
								// one inserted packet passes; two or more fail.
								if (insertedPkts_3.Count > 1)
								{
									QITest3.UpdateTestResult(TestResult.FAIL);
									QITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP");
								}
								else
								{
									QITest3.UpdateTestResult(TestResult.PASS);
									QITest3.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE PROP at " + StaticHelpers.FormatTime(ChkQImsgs_3.First().dStartTime));
									ModuleHelperTPR.Map_TestResult_Index_Timing(QITest3, ChkQImsgs_3.First().GlobalPktIndex, ChkQImsgs_3.First().dStartTime, ChkQImsgs_3.First().dStopTime);
								}
								// Takes the PROP_0x28 message out of the matched sequence; without
								// it, no new response result is built for this pass.
								QIMsg QImessage = ChkQImsgs_3.Find(x => x.msgType == MsgType.PROP_0x28);
								if (QImessage != null)
								{
									//Validation for RESP_0x28
									QIMsg qiMessageResponse = ObjComm.objhelper.GetQImessageResponse(qIPhaseControl.qIMsgs, QImessage, MsgDecodedEnum.NONE);
									QITest4 = new QITestResult("TD_8_4_3 : Verify Response of Proprietary 0x28 Packet", 4);
									if (qiMessageResponse != null)
									{
										if (qiMessageResponse.msgType == MsgType.RP_RESP || qiMessageResponse.msgType == MsgType.RPROP)
											QITest4.UpdateTestResult(TestResult.PASS);
										else if (qiMessageResponse.msgType == MsgType.ST || qiMessageResponse.msgType == MsgType.SPROP)
											QITest4.UpdateTestResult(TestResult.INCONCLUSIVE);
										QITest4.UpdateTestDesc("BSUT generated " + qiMessageResponse.msgType + " response for PROP packet at " + StaticHelpers.FormatTime(qiMessageResponse.dStartTime));
										ModuleHelperTPR.Map_TestResult_Index_Timing(QITest4, qiMessageResponse.GlobalPktIndex, qiMessageResponse.dStartTime, qiMessageResponse.dStopTime);
									}
									else
									{
										QITest4.UpdateTestResult(TestResult.FAIL);
										QITest4.UpdateTestDesc("No Response is observed for PROP packet at " + StaticHelpers.FormatTime(QImessage.dStartTime));
									}
								}
							}
							else
							{
								QITest3.UpdateTestResult(TestResult.FAIL);
								QITest3.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE PROP for " + (occr + 1).ToString() + " time.");
							}

							qITest.AddTest(QITest3);
							qITest.AddTest(QITest4);
						}
					}
					else
					{
						QITest2.UpdateTestResult(TestResult.FAIL);
						QITest2.UpdateTestDesc("Tester failed to send PROP packet.");
						qITest.AddTest(QITest2);
					}
				}
				else
				{
					QITest1.UpdateTestResult(TestResult.FAIL);
					QITest1.UpdateTestDesc("BSUT could not enter into Power Transfer Phase.");
					qITest.AddTest(QITest1);
				}
			}
			catch (System.Exception ex)
			{
				// Errors stop validation and go only to the debug log under this test's ID;
				// entries added before the error stay in qITest.
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCase, testCase.TestId + "--> ValidateTest()" + ex);

			}
			return Result;
		}

		/// <summary>
		/// Defines what waitforvalidMsgs waits for: Control Error as step 1 and PROP_0x28 as step
		/// 2. Each step carries the text shown on arrival or while it is still missing, and the
		/// StatusMessage is built with the count 2.
		/// </summary>
		public StatusMessage AddStatusMsgs()
		{
			List<StatusMessageElement> Statusmsgs = new List<StatusMessageElement>();
			StatusMessageElement msg1 = new StatusMessageElement(MsgType.Control_Error, false, 1);
			msg1.strReceivedExpData = "Tester establishes Communication with BSUT.";
			msg1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
			Statusmsgs.Add(msg1);
			StatusMessageElement msg2 = new StatusMessageElement(MsgType.PROP_0x28, false, 2);
			msg2.strReceivedExpData = "Tester sent Prop 0x28 data packet.";
			msg2.strNotreceivedExpData = "Tester yet to send Prop 0x28, please adjust the coil!";
			Statusmsgs.Add(msg2);

			return new StatusMessage(Statusmsgs, 2);
		}
	}
}

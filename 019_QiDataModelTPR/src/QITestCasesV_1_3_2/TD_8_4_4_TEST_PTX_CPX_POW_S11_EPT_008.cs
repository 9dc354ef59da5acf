/*
 * Runs one Qi compliance case in two stages. ExecuteTestcase makes the tester loop a single packet
 * with payload byte 0x08 and steps through the operator prompts. It then waits for the expected
 * SELECT and EPT traffic and stores the captured messages as a QIvalidationhelper. ValidateTest
 * grades that capture: it checks that the decoded EPT index equals the same 0x08 byte, measures
 * the spacing between consecutive EPT packets, and then measures termination after the last EPT.
 * ExecuteTestcase must run first, because the helper list it fills is the only input validation
 * reads.
 */
using AppFrameWork;

using QiDataResultsModel;

using System;
using System.Collections.Generic;

using System.Net.NetworkInformation;

using System.Linq;

using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
	/// <summary>
	/// TD_8_4_4 : Test-case sends PTx_CPx_POWER_S11_EPT_nr to BUT and verify BUT has provided corresponding Digital PING and then BUT will de attach the power signal.
	/// </summary>
	class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_008 : iTestCase
    {
        #region private vars

        QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest grades only the
        /// entry at index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        #endregion private vars
        #region public properties
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion public Properties
        #region constructor
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_008()
        {
            // Comm object taken from QI_TesterCommCfg; execution, the objhelper validation calls
            // and m_MeasurementObj are all reached through it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion constructor
        #region bool ExecuteTestcase()
        public bool ExecuteTestcase()
        {
            bool blnrtn = false;

            // Start_Service and Stop_Service bracket the run with the test id; when the case is
            // not selected only these two calls happen, the helper list stays empty and
            // ValidateTest reports Review.
            m_ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true )
            {
                List < QiPacket > qi_packet = new List < QiPacket >();
                // The one packet to loop, with PreambleCount set to 0; its payload byte 0x08 is
                // the value ValidateTest expects in the decoded INDEX element of the EPT packet,
                // so the two must change together.
                QiPacket Dig_Ping = new QiPacket(5, 0x00, 0x02, 0x00, false, false);
                Dig_Ping.payload = new List<byte>() { 0x08 };
                Dig_Ping.PreambleCount = 0;
                qi_packet.Add(Dig_Ping);
                // The previous test case is cleared before the packet loop is started and before
                // the compliance section is begun.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();              
                m_ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_4, qi_packet);

                this.m_ObjComm.StartTestCase_V_1_3(
                                      Protocol_Type._Compliance_CPC
                                      ,CoilType.PTX_CPX
                                      ,SectionID.PTx_CPx_POWER_S11_EPT_an);
                // The two operator interactions run in this order, both before the wait for
                // messages starts.
                this.m_ObjComm.Pol_UserInteractions(TestAction.PING_TA_USERCONFIRMATION, CoilType.PTX_CPX, true, true);
                this.m_ObjComm.Pol_UserInteractions(TestAction.START_FWUPDATE_SUCCESS_PASS_RESP, CoilType.PTX_CPX, true,true, false);
                // Waits for the messages listed by AddStatusMsgs, SELECT first and then EPT,
                // bounded by the one-minute delay parameter.
                m_ObjComm.waitforvalidMsgs(10,
                                                           m_ObjComm.QITimingParameters._1_MinutesDelay,
                                                           m_ObjComm.iFWmsupdateCount,
                                                           AddStatusMsgs());
                // Whatever Getupdatedmsgs returns is stored, whether or not the wait saw every
                // expected message, so the validation below must cope with partial captures.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PTX_CPX));

            }
            m_ObjComm.Stop_Service(this.testCase.TestId);
            return blnrtn;
        }
        #endregion bool ExecuteTestcase()
        #region bool ValidateTest()
        public bool ValidateTest()
        {
            bool blnRtn = false;
            // An empty list means ExecuteTestcase captured nothing, either because it was not run
            // or because the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                // The overload adds its substeps to TestResultObject, and the TestResult it then
                // holds is re-applied through UpdateTestResult.
                blnRtn = ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.Review);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return blnRtn;
        }
        #endregion bool ValidateTest()
        #region bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        /// <summary>
        /// Bench Test Step 20 - Test-case sends EPT_nr to BUT and verify BUT has provided corresponding Digital PING and then BUT will de attach the power signal
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRtn = false;
            try
            {
				QITestResult testSubstep1 = new QITestResult($"TD_8_4_4 : Verify EPT/nr packet", 1);
                QITestResult testSubstep2 = new QITestResult($"TD_8_4_4 : Verify T-terminate", 2);
                QITestResult testSubstep3 = new QITestResult($"TD_8_4_4 : Measure timing of EPT/nr packet", 3);

                // Searches the captured phases for a _07 phase that contains an EPT packet,
                // passing 0 and 5 to the search; with no such phase only substep 1 is reported, as
                // Review.
                QIPhaseControl qipahse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._07, 0, 5, MsgType.EPT_PACKET_PTX);
                if (qipahse != null)
                {
                    // The phase must also hold a SELECT packet before any EPT packet is examined;
                    // without one, substep 1 is Review with the setup message.
                    QIMsg targetpkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qipahse, MsgType.SELECT_PACKET_PTX, 1);
                    if (targetpkt != null)
                    {
                        QIMsg Illegal_pkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qipahse, MsgType.EPT_PACKET_PTX, 0);
                        if (Illegal_pkt != null)
                        {
							
                            // The INDEX element of the first EPT packet is compared with 0x08, the
                            // payload looped by ExecuteTestcase. Its index and timing are mapped
                            // onto substep 1 before the verdict either way. For example, a decoded
                            // index of 0x0A yields Review with the "unable to send" text.
                            QIMsgElement element = this.ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.INDEX);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testSubstep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (element.ParamValue == 0x08)
                            {
								testSubstep1.UpdateTestResult(TestResult.PASS);
                                testSubstep1.UpdateTestDesc($"Tester sent EPT/nr data packet at { StaticHelpers.FormatTime(Illegal_pkt.dStartTime,Units._mSecs)}");
                            }
                            else
                            {
								testSubstep1.UpdateTestResult(TestResult.Review);
                                testSubstep1.UpdateTestDesc($"Tester unable to send EPT/nr data packet at { StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units._mSecs)}");
                            }
							qITest.AddTest(testSubstep1, true);

							// All EPT packets in the phase feed the spacing check, and Illegal_pkt
							// moves from the first to the last of them. With EPT packets starting
							// at 100, 105 and 110, the later searches and the T-terminate
							// measurement start from 110.
							var qmsgs = qipahse.qIMsgs.FindAll(x => x.msgType == MsgType.EPT_PACKET_PTX);
                            if (qmsgs.Count > 0)
                                Illegal_pkt = qmsgs.Last();
                            else
                                Illegal_pkt = null;

							testSubstep3.UpdateTestDesc($"Tester sent {qmsgs.Count.ToString()} consecutive EPT packets.");
                            // The two limits passed to the timing check evaluate to 5000 and 3000;
                            // substep 3's description records how many EPT packets were counted.
                            this.ObjComm.objhelper.ValidateConsecutivePacketTiming(testSubstep3, qmsgs, 5 * 1000, 3 * 1000);
                            qITest.AddTest(testSubstep3, true);

                            //verify de stop packet on the same phase
                            QIPhaseControl qISCRpahse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._09, qipahse.index, 1);
                            if (qISCRpahse != null)
                            {    
                                // The first READ_STATUS_PTX after the last EPT is searched in the
                                // whole capture, not just the phase, and may be null.
                                QIMsg ChargeCompleteQIMsg = qIvalidationhelper.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.READ_STATUS_PTX && x.dStartTime>Illegal_pkt.dStartTime);
                                
                                AssersionMsg ChargeCompleteAssersionQIMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.BSC_HOST_CANCEL_CMD && x.dStartTime > Illegal_pkt.dStartTime);
                                // A BSC_HOST_CANCEL_CMD assertion after the last EPT takes
                                // precedence, and T-terminate is then taken from coil voltage.
                                // Otherwise it is taken from the status message found above, which
                                // may be null at this point.
                                if (ChargeCompleteAssersionQIMsg != null)
                                {
                                    this.ObjComm.objhelper.GetT_terminatefromCoilVtg(testSubstep2, ChargeCompleteAssersionQIMsg, Illegal_pkt, this.m_ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    this.ObjComm.objhelper.GetT_terminate(testSubstep2, ChargeCompleteQIMsg, Illegal_pkt, this.m_ObjComm.m_MeasurementObj);
                                }
                                if (ChargeCompleteQIMsg != null)
                                {
                                // Finds the previous FW peer message with the move-phase id,
                                // searched back from the status message's index.
                                var PrevQImessage = this.ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, msgID.QI_1_2_PROP_PMCPMOVEPHS, MsgCategory.FW_PEER_MSGS, 0, ChargeCompleteQIMsg.iMsgInd);
                                double success_pkt = ChargeCompleteQIMsg.dStartTime;
                                double? PrevQImessage_ = PrevQImessage?.dStartTime;
                                // With nullable arithmetic, a missing previous message makes the
                                // delay null, so the comparison below is false and substep 2 keeps
                                // what T-terminate set. Example: status at 75.0 and previous at
                                // 10.0 give 65.0, which exceeds 60.0 and turns substep 2 to
                                // Review.
                                double? Delay_duration = success_pkt - PrevQImessage_;
                                double Max_duration = 60.0;//sec

                                if (Delay_duration > Max_duration)
                                {
                                    testSubstep2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
									testSubstep2.UpdateTestResult(TestResult.Review);
                                    if(PrevQImessage!=null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testSubstep2, ChargeCompleteQIMsg.GlobalPktIndex, ChargeCompleteQIMsg.dStartTime, PrevQImessage.dStartTime);
                                }
                                }
                                // Substep 2 is added whether or not the delay check changed it.
                                qITest.AddTest(testSubstep2, true);
                            }
							else
							{
								testSubstep2.UpdateTestDesc("BSUT didn't removed power signal");
								testSubstep2.UpdateTestResult(TestResult.Review);
								qITest.AddTest(testSubstep2, true);
							}
						}
						else
						{
							testSubstep1.UpdateTestResult(TestResult.Review);
							testSubstep1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
							qITest.AddTest(testSubstep1, true);
						}
					}
					else
					{
						testSubstep1.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
						testSubstep1.UpdateTestResult(TestResult.Review);
						qITest.AddTest(testSubstep1, true);
					}
				}
				else
				{
					testSubstep1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
					testSubstep1.UpdateTestResult(TestResult.Review);
					qITest.AddTest(testSubstep1, true);
				}



			}
			catch (Exception ee)
            {
                // An exception stops the remaining substeps; those already added stay in qITest,
                // and the exception is logged with the test id.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, this.testCase.TestId + " --> ValidateTest()" + ee);
            }
            return blnRtn;
        }
        #endregion bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)

        /// <summary>
        /// add messages to be validated
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            // The expected traffic for the wait in ExecuteTestcase, in order: SELECT, then EPT,
            // each paired with a text for when it is received and one for when it is not.
            List<StatusMessageElement> testmessages = new List<StatusMessageElement>()
            {
                 new StatusMessageElement(MsgType.SELECT_PACKET_PTX,false,1,MsgDecodedEnum.ANY)
                {
                    strReceivedExpData ="Tester establishes Communication with BSUT.",
                    strNotreceivedExpData="Tester yet to establish Communication with BSUT, please adjust the coil!" 
                },

                 new StatusMessageElement(MsgType.EPT_PACKET_PTX,false,2,MsgDecodedEnum.ANY)
                 {strReceivedExpData ="Tester sent EPT/nr data packet.",
                 strNotreceivedExpData="Tester yet to send EPT/nr, please adjust the coil!"}
            };

            return new StatusMessage(testmessages, 2);
        }
    }
}

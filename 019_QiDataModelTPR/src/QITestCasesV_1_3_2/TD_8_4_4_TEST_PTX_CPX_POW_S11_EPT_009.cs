/*
 * Runs the same two-stage Qi compliance case as its EPT/nr sibling, but loops and checks payload
 * byte 0x0A. ExecuteTestcase loops that one packet, steps through the operator prompts, waits for
 * the SELECT and EPT traffic, and stores the capture as a QIvalidationhelper. ValidateTest then
 * grades the capture in three substeps: the EPT index value, the spacing of consecutive EPT
 * packets, and termination timing measured from the last EPT. Validation only sees what
 * ExecuteTestcase stored, so execution must come first.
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
    /// TD_8_4_4 : Test-case sends PTx_CPx_POWER_S11_EPT_an to BUT and verify BUT has provided corresponding Digital PING and then BUT will de attach the power signal.
    /// </summary>
    class TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_009 : iTestCase
    {
        #region private vars

        QI_TesterCommCfg m_ObjComm = null;

        TestCaseDetails testObj = null;
        /// <summary>
        /// Each selected execution appends one helper here; only the first is ever validated.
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
        public TD_8_4_4_TEST_PTX_CPX_POW_S11_EPT_009()
        {
            // Shared comm object from QI_TesterCommCfg, used for execution, the objhelper checks
            // and the measurement object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion constructor
        #region bool ExecuteTestcase()
        public bool ExecuteTestcase()
        {
            bool blnrtn = false;

            // Stop_Service below pairs with this call and runs even when the case is not selected,
            // in which case nothing is captured.
            m_ObjComm.Start_Service(this.testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected == true )
            {
                List < QiPacket > qi_packet = new List < QiPacket >();
                // Single looped packet with PreambleCount set to 0; payload 0x0A must match the
                // INDEX value ValidateTest accepts for substep 1.
                QiPacket Dig_Ping = new QiPacket(5, 0x00, 0x02, 0x00, false, false);
                Dig_Ping.payload = new List<byte>() { 0x0A };
                Dig_Ping.PreambleCount = 0;
                qi_packet.Add(Dig_Ping);
                // The previous test case is cleared before the loop is started and before the
                // compliance section begins.
                m_ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();              
                m_ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mode_4, qi_packet);

                this.m_ObjComm.StartTestCase_V_1_3(
                                      Protocol_Type._Compliance_CPC
                                      ,CoilType.PTX_CPX
                                      ,SectionID.PTx_CPx_POWER_S11_EPT_an);
                this.m_ObjComm.Pol_UserInteractions(TestAction.PING_TA_USERCONFIRMATION, CoilType.PTX_CPX, true, true);
                this.m_ObjComm.Pol_UserInteractions(TestAction.START_FWUPDATE_SUCCESS_PASS_RESP, CoilType.PTX_CPX, true,true, false);
                // Waits for the SELECT and EPT messages from AddStatusMsgs, bounded by the
                // one-minute delay parameter.
                m_ObjComm.waitforvalidMsgs(10,
                                                           m_ObjComm.QITimingParameters._1_MinutesDelay,
                                                           m_ObjComm.iFWmsupdateCount,
                                                           AddStatusMsgs());
                // The current message set is stored even if the wait ended without every expected
                // message.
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
            // An empty list means nothing was captured, so the whole case is Review with a re-run
            // message.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is graded; the result the overload leaves in
                // TestResultObject is then re-applied.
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
        /// Bench Test Step 20 - Test-case sends EPT_an to BUT and verify BUT has provided corresponding Digital PING and then BUT will de attach the power signal
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRtn = false;
            try
            {
				QITestResult testSubstep1 = new QITestResult($"TD_8_4_4 : Verify EPT/an packet", 1);
                QITestResult testSubstep2 = new QITestResult($"TD_8_4_4 : Verify T-terminate", 2);
                QITestResult testSubstep3 = new QITestResult($"TD_8_4_4 : Measure timing of EPT/an packet", 3);

                // Needs a _07 phase containing an EPT packet; a null result leaves only substep 1,
                // as Review.
                QIPhaseControl qipahse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._07, 0, 5, MsgType.EPT_PACKET_PTX);
                if (qipahse != null)
                {
                    // A SELECT packet must also be present in that phase before the EPT packet is
                    // examined.
                    QIMsg targetpkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qipahse, MsgType.SELECT_PACKET_PTX, 1);
                    if (targetpkt != null)
                    {
                        QIMsg Illegal_pkt = this.ObjComm.objhelper.GetExpectedPacketfromPhase(qipahse, MsgType.EPT_PACKET_PTX, 0);
                        if (Illegal_pkt != null)
                        {
							
                            // The decoded INDEX must equal 0x0A for PASS, and any other value
                            // gives Review. Either way, the packet's global index and start and
                            // stop times are mapped onto substep 1.
                            QIMsgElement element = this.ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.INDEX);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testSubstep1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            if (element.ParamValue == 0x0A)
                            {
								testSubstep1.UpdateTestResult(TestResult.PASS);
                                testSubstep1.UpdateTestDesc($"Tester sent EPT/an data packet at { StaticHelpers.FormatTime(Illegal_pkt.dStartTime,Units._mSecs)}");
                            }
                            else
                            {
								testSubstep1.UpdateTestResult(TestResult.Review);
                                testSubstep1.UpdateTestDesc($"Tester unable to send EPT/an data packet at { StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units._mSecs)}");
                            }
							qITest.AddTest(testSubstep1, true);

							// Illegal_pkt is replaced by the last EPT packet in the phase, so
							// termination is measured from the final EPT and not the first. The
							// full list is also what the spacing check receives.
							var qmsgs = qipahse.qIMsgs.FindAll(x => x.msgType == MsgType.EPT_PACKET_PTX);
                            if (qmsgs.Count > 0)
                                Illegal_pkt = qmsgs.Last();
                            else
                                Illegal_pkt = null;

							testSubstep3.UpdateTestDesc($"Tester sent {qmsgs.Count.ToString()} consecutive EPT packets.");
                            // Limits passed are 5000 and 3000; the count of EPT packets is written
                            // into substep 3's description beforehand.
                            this.ObjComm.objhelper.ValidateConsecutivePacketTiming(testSubstep3, qmsgs, 5 * 1000, 3 * 1000);
                            qITest.AddTest(testSubstep3, true);

                            //verify de stop packet on the same phase
                            QIPhaseControl qISCRpahse = this.ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._09, qipahse.index, 1);
                            if (qISCRpahse != null)
                            {

                                //check only for PTx_CPx_POWER_S11_EPT_9
                                QIMsg ChargeCompleteQIMsg = qIvalidationhelper.qIMsgs.Find(x => (MsgType)x.msgType == MsgType.READ_STATUS_PTX && x.dStartTime>Illegal_pkt.dStartTime);
                                
                                // A BSC_HOST_CANCEL_CMD assertion after the last EPT switches
                                // T-terminate to the coil-voltage measurement; otherwise the
                                // READ_STATUS_PTX message found above is used, and it may be null.
                                AssersionMsg ChargeCompleteAssersionQIMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (MsgType)x.msgType == MsgType.BSC_HOST_CANCEL_CMD && x.dStartTime > Illegal_pkt.dStartTime);
                                if (ChargeCompleteAssersionQIMsg != null)
                                {
                                    this.ObjComm.objhelper.GetT_terminatefromCoilVtg(testSubstep2, ChargeCompleteAssersionQIMsg, Illegal_pkt, this.m_ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    this.ObjComm.objhelper.GetT_terminate(testSubstep2, ChargeCompleteQIMsg, Illegal_pkt, this.m_ObjComm.m_MeasurementObj);
                                }
                                // The ternary skips the backward search when there is no status
                                // message, so PrevQImessage is null in that case.
                                var PrevQImessage = ChargeCompleteQIMsg == null ? null : this.ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, msgID.QI_1_2_PROP_PMCPMOVEPHS, MsgCategory.FW_PEER_MSGS, 0, ChargeCompleteQIMsg.iMsgInd);
                                double? success_pkt = ChargeCompleteQIMsg?.dStartTime;
                                double? PrevQImessage_ = PrevQImessage?.dStartTime;
                                // Null on either side makes the delay null and the comparison
                                // false, leaving substep 2 as T-terminate set it. Example: status
                                // at 80.0 and previous move-phase message at 15.0 give 65.0, which
                                // exceeds 60.0, so substep 2 becomes Review.
                                double? Delay_duration = success_pkt - PrevQImessage_;
                                double Max_duration = 60.0;//sec

                                if (Delay_duration > Max_duration)
                                {
                                    testSubstep2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
									testSubstep2.UpdateTestResult(TestResult.Review);
                                    if(PrevQImessage!=null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(testSubstep2, ChargeCompleteQIMsg.GlobalPktIndex, ChargeCompleteQIMsg.dStartTime, PrevQImessage.dStartTime);
                                }
                                // Substep 2 is added after the delay check, whatever its outcome.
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
                // An exception ends validation early; substeps already added remain, and the error
                // is logged with the test id.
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
            // Expected messages for the wait, SELECT first and then EPT, each with texts for when
            // it is received and when it is not.
            List<StatusMessageElement> testmessages = new List<StatusMessageElement>()
            {
                 new StatusMessageElement(MsgType.SELECT_PACKET_PTX,false,1,MsgDecodedEnum.ANY)
                {
                    strReceivedExpData ="Tester establishes Communication with BSUT.",
                    strNotreceivedExpData="Tester yet to establish Communication with BSUT, please adjust the coil!" 
                },

                 new StatusMessageElement(MsgType.EPT_PACKET_PTX,false,2,MsgDecodedEnum.ANY)
                 {strReceivedExpData ="Tester sent EPT/an data packet.",
                 strNotreceivedExpData="Tester yet to send EPT/an, please adjust the coil!"}
            };

            return new StatusMessage(testmessages, 2);
        }
    }
}

/*
 * Runs one illegal-packet case in the power transfer phase and then grades what was captured.
 * ExecuteTestcase has the tester loop a packet built with the value 102 and a random payload. It
 * then prompts the operator to adjust and then remove the coil, and stores the captured messages
 * in qIvalidationhelpers. ValidateTest has to run after that; it reads only the first stored
 * capture and adds up to three sub-results to the case's result object: that a Control Error
 * packet was seen, that an ADT/6e packet started 2 to 8 seconds after it, and how the BSUT ended
 * power transfer. This code itself sets only PASS or INCONCLUSIVE; any other grade can only come
 * from the objhelper checks it calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_025 : iTestCase
    {
        /// <summary>
        /// Tester link taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; every
        /// tester call, timing constant and objhelper check in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase with one entry per selected run; ValidateTest reads only index
        /// 0, so a second run that does not clear the list leaves the first capture as the one
        /// graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public TestCaseDetails testCase
        {
            set { testObj = value; }
            get { return testObj; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set
            { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set
            { _qivalidation = value; }
        }
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_025()
        {
            // Both are set here so the object works before a caller assigns anything; the public
            // setters replace these instances.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Starts the tester service, captures only when the case is selected, then stops the
        /// service. The returned value stays false on each path; the results reach ValidateTest
        /// through qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false);


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qiPackets = new List<QiPacket>();
                // The same value 102 feeds both this constructor and UpdatePayload on the next
                // lines, so the packet and its payload are built from one value.
                QiPacket IllegalRP_pkt = new QiPacket(5, 0x00, 102, 0, false, false);
                IllegalRP_pkt.payload = new List<byte>();
                IllegalRP_pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(102));
                IllegalRP_pkt.PreambleCount = 0;
                IllegalRP_pkt.enableRandomPayload = true;
                qiPackets.Add(IllegalRP_pkt);
                // Called before the transmit loop is armed, so the new capture starts after the
                // previous test case has been cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Arms the transmit loop with the one packet in qiPackets before
                // StartTestCase_V_1_3 begins the power transfer section.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Transmit, qiPackets);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary_Coil, SectionID.Power_Transfer_Phase, false);
                // Operator prompts run in order: first the coil is adjusted, which the status
                // texts ask for until communication starts, then it is removed; message collection
                // begins only after both return.
                ObjComm.Pol_UserInteractions(TestAction.Coil_Adjust, CoilType.Primary_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.Primary_Coil, true, true);
                // Collects messages using the three-minute delay from QITimingParameters and the
                // status list from AddStatusMsgs, which tracks Control Error and ADT/6e.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The snapshot from Getupdatedmsgs becomes this run's capture, tagged with no
                // compliance subtest and the primary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Primary_Coil));
            }// if (testobj)
            // Runs whether or not the case was selected, pairing with Start_Service above.
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        /// <summary>
        /// With a capture, the detailed overload fills the sub-results and the case's current
        /// TestResult is then applied again through UpdateTestResult; with no capture, the whole
        /// case becomes INCONCLUSIVE.
        /// </summary>
        public bool ValidateTest()
        {
            bool retValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retValue;
        }
        /// <summary>
        /// Each sub-result is added to qITest as soon as its branch decides it, so if an exception
        /// is caught below, the ones already added stay. Returns false on each path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                // Sub-results are numbered 1 to 3; only the ones reached by the branches below are
                // added.
                QITestResult TD_8_4_5_CE = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult TD_8_4_5_Pkt_validate = new QITestResult("TD_8_4_5 : Verify ADT/6e packet", 2);
                QITestResult TD_8_4_5_T_term = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double t_terminate = 0;
                // Looks up the power transfer phase in the capture, searching from index 0; null
                // means the BSUT never reached it.
                QIPhaseControl PTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (PTphase != null)
                {
                    QIMsg CEpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.Control_Error);
                    if (CEpkt != null)
                    {
                        // The CE sub-result gets the packet's global index, with its start time
                        // used for both timing values.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_4_5_CE, CEpkt.GlobalPktIndex, CEpkt.dStartTime, CEpkt.dStartTime);
                        TD_8_4_5_CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(TD_8_4_5_CE);
                        // If this packet never appears in the phase, the else branch skips
                        // sub-result 2 and grades only how power transfer ended.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.ADT_Packet_control_point_6e);
                        if (Illegal_pkt != null)
                        {
                            //timing should be between 2 to 8sec after the CE pkt start
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_4_5_Pkt_validate, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Both bounds are exclusive. Example: a CE start at 10.0 s gives the
                            // window 12.0 to 18.0; an ADT/6e start at 13.5 passes, while a start
                            // at exactly 12.0 or 18.0 gives INCONCLUSIVE.
                            if ((Illegal_pkt.dStartTime) < (CEpkt.dStartTime + 8) && (Illegal_pkt.dStartTime) > (CEpkt.dStartTime + 2))
                                TD_8_4_5_Pkt_validate.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_4_5_Pkt_validate.UpdateTestResult(TestResult.INCONCLUSIVE);

                            TD_8_4_5_Pkt_validate.UpdateTestDesc("Tester sent ADT/6e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CEpkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(CEpkt.dStartTime + 8) + " ]");
                            // From here on Illegal_pkt means the last ADT/6e packet of the phase,
                            // so termination is timed from the final illegal packet, not the
                            // first.
                            List<QIMsg> ADT = PTphase.qIMsgs.FindAll(x => x.msgType == MsgType.ADT_Packet_control_point_6e);
                            if (ADT.Count > 0)
                                Illegal_pkt = ADT.Last();
                            else
                                Illegal_pkt = null;
                            TD_8_4_5_Pkt_validate.UpdateTestDesc("Tester sent " + ADT.Count.ToString() + " consecutive ADT/6e packets.");
                            // Spacing of all collected ADT/6e packets is checked with 5000 and
                            // 3000, writing into the same sub-result after the window check.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TD_8_4_5_Pkt_validate, ADT, 5000, 3000);
                            qITest.AddTest(TD_8_4_5_Pkt_validate);
                            // Searches the whole capture, not only the phase, for the first
                            // end-of-power packet after the last ADT/6e start.
                            QIMsg PT_terminate = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer_0x6a && x.dStartTime > Illegal_pkt.dStartTime);
                            // When a VoltageReading assertion follows the last ADT/6e packet,
                            // T_terminate is taken from coil voltage instead of from the
                            // end-of-power packet.
                            AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageReading && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PT_terminate != null)
                            {
                                if (assertionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_4_5_T_term, assertionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(TD_8_4_5_T_term, PT_terminate, Illegal_pkt, ObjComm.m_MeasurementObj);
                                // The BPP_Packet data packet before PT_terminate, looked up from
                                // its message index iMsgInd.
                                var SS_dt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BPP_Packet, MsgCategory.DataPackets, 0, PT_terminate.iMsgInd);
                                // The lifted subtraction gives null when no such BPP packet
                                // exists, and the 60-second check below is then false. Example: a
                                // BPP at 100.0 s and an end packet at 175.0 s give 75.0, which is
                                // over 60 and makes the sub-result INCONCLUSIVE.
                                double? t_1 = PT_terminate?.dStartTime - SS_dt?.dStartTime;
                                double currentVal = 60; //1 min (60 sec)
                                if ((t_1 > currentVal) && t_1 != null)
                                {
                                    TD_8_4_5_T_term.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    TD_8_4_5_T_term.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    if (SS_dt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_4_5_T_term, PT_terminate.GlobalPktIndex, PT_terminate.dStartTime, SS_dt.dStartTime);
                                }

                                qITest.AddTest(TD_8_4_5_T_term);
                            }
                            else
                            {
                                TD_8_4_5_T_term.UpdateTestDesc("BSUT didn't removed power signal");
                                TD_8_4_5_T_term.UpdateTestResult(TestResult.INCONCLUSIVE);
                                qITest.AddTest(TD_8_4_5_T_term);
                            }
                        }
                        else
                        {
                            // With no ADT/6e packet, the last message of the power transfer phase
                            // is the reference for the termination check.
                            CEpkt = PTphase.qIMsgs.Last();
                            // The search starts from the power transfer phase's index rather than
                            // from 0.
                            QIPhaseControl TerminationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_Phase, PTphase.index);
                            if (TerminationPhase != null)
                            {
                                QIMsg End_PT_PCT0x07 = ObjComm.objhelper.GetExpectedPacketfromPhase(TerminationPhase, MsgType.End_Power_Transfer_0x6a);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TD_8_4_5_T_term, CEpkt, End_PT_PCT0x07, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT_Packet_control_point_6e));
                            }
                            else
                            {
                                TD_8_4_5_T_term.UpdateTestDesc("BSUT didn't removed power signal");
                                TD_8_4_5_T_term.UpdateTestResult(TestResult.INCONCLUSIVE);
                            }
                            qITest.AddTest(TD_8_4_5_T_term);
                        }

                    }
                    else //CE pkt not found
                    {
                        TD_8_4_5_CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        TD_8_4_5_CE.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(TD_8_4_5_CE);
                    }
                }
                else
                {
                    TD_8_4_5_CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/6e,Verify the setup and re run");
                    TD_8_4_5_CE.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(TD_8_4_5_CE);
                }
            }
            catch (Exception ex)
            {
                // Logs the error with the test id; qITest keeps the sub-results added before the
                // exception.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Excep_and_Err_Case, testCase.TestId + "--> " + "ValidateTest()" + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Status list for waitforvalidMsgs. Each element pairs an expected message type with texts
        /// for when it has and has not yet arrived, with Control Error first and ADT/6e second.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessageElement[] sm_lst = new StatusMessageElement[]
            {
            new StatusMessageElement(MsgType.Control_Error,false, 1){ strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" },
            new StatusMessageElement(MsgType.ADT_Packet_control_point_6e,false,2){ strReceivedExpData = "Tester sent ADT/6e data packet.", strNotreceivedExpData = "Tester yet to send ADT/6e data packet, please adjust the coil!" },
            };

            return new StatusMessage(sm_lst.ToList(), 2);
        }
    } // class
} // namespace

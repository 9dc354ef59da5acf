/*
 * Runs one illegal-packet case in the power transfer phase and grades the capture. ExecuteTestcase
 * has the tester loop a packet built with the value 103 and a random payload. It then prompts the
 * operator to adjust and then remove the coil, and stores the captured messages in
 * qIvalidationhelpers. ValidateTest must follow; it grades only the first stored capture and adds
 * up to three sub-results to the case's result object: that a Control Error packet was seen, that
 * an ADT/6o packet started 2 to 8 seconds after it, and how the BSUT ended power transfer. Only
 * PASS or INCONCLUSIVE are set here directly; other grades can only come from the objhelper checks
 * it calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    internal class TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_026 : iTestCase
    {
        /// <summary>
        /// Taken from QI_TesterCommCfg.GetTesterCommCfgObject in the constructor; all tester calls,
        /// timing constants and objhelper checks here use it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ExecuteTestcase appends one entry per selected run and ValidateTest uses only index 0,
        /// so later runs without clearing do not change what is graded.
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
        public TD_8_4_5_TEST_PTX_CPX_POW_S11_ILL_026()
        {
            // Set here so the object is usable before a caller assigns anything; the setters
            // replace these instances.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Starts the service, captures only for a selected case, then stops the service. The
        /// returned value stays false on each path; the capture is handed on through
        /// qIvalidationhelpers.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool retValue = false;
            ObjComm.Start_Service(testCase.TestId, null, false);


            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qiPackets = new List<QiPacket>();
                // The value 103 is used for both this constructor and UpdatePayload, so the packet
                // and payload come from one value.
                QiPacket IllegalRP_pkt = new QiPacket(5, 0x00, 103, 0, false, false);
                IllegalRP_pkt.payload = new List<byte>();
                IllegalRP_pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload(103));
                IllegalRP_pkt.PreambleCount = 0;
                IllegalRP_pkt.enableRandomPayload = true;
                qiPackets.Add(IllegalRP_pkt);
                // Done before the loop is armed, so the capture for this case starts after the
                // previous test case is cleared.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // The transmit loop holds only this one packet and is set up before
                // StartTestCase_V_1_3 starts the power transfer section.
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Transmit, qiPackets);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Primary_Coil, SectionID.Power_Transfer_Phase, false);
                // Adjust comes before remove; collection starts only after both prompts return.
                ObjComm.Pol_UserInteractions(TestAction.Coil_Adjust, CoilType.Primary_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Coil, CoilType.Primary_Coil, true, true);
                // Collection uses the three-minute delay and the status list from AddStatusMsgs,
                // which tracks Control Error and ADT/6o.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores this run's capture, tagged with no compliance subtest and the primary
                // coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Primary_Coil));
            }// if (testobj)
            // Runs on both selected and unselected paths, pairing with Start_Service.
            ObjComm.Stop_Service(testCase.TestId);
            return retValue;
        }
        /// <summary>
        /// With a capture, the overload grades it and the case's current TestResult is applied
        /// again; without one, the whole case becomes INCONCLUSIVE with a setup hint.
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
        /// Sub-results go into qITest as each branch decides them, so an exception caught below
        /// keeps earlier ones. Returns false on each path.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retValue = false;
            try
            {
                QITestResult TD_8_4_5_CE = new QITestResult("TD_8_4_5 : Verify Control Error packet", 1);
                QITestResult TD_8_4_5_Pkt_validate = new QITestResult("TD_8_4_5 : Verify ADT/6o packet", 2);
                QITestResult TD_8_4_5_T_term = new QITestResult("TD_8_4_5 : Verify T-terminate", 3);
                double t_terminate = 0;
                // Power transfer phase looked up from index 0; null means the BSUT did not reach
                // it.
                QIPhaseControl PTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (PTphase != null)
                {
                    QIMsg CEpkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.Control_Error);
                    if (CEpkt != null)
                    {
                        // The CE start time serves as both timing values, and the CE start is the
                        // base of the ADT/6o window below.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_4_5_CE, CEpkt.GlobalPktIndex, CEpkt.dStartTime, CEpkt.dStartTime);
                        TD_8_4_5_CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(TD_8_4_5_CE);
                        // If it is absent, the else branch skips sub-result 2 and grades only the
                        // end of power transfer.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.ADT_Packet_control_point_6o);
                        if (Illegal_pkt != null)
                        {
                            //timing should be between 2 to 8sec after the CE pkt start
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_4_5_Pkt_validate, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // Exclusive bounds. Example: a CE start at 20.0 s gives the window
                            // 22.0 to 28.0; 25.0 passes, while exactly 22.0 or 28.0 gives
                            // INCONCLUSIVE.
                            if ((Illegal_pkt.dStartTime) < (CEpkt.dStartTime + 8) && (Illegal_pkt.dStartTime) > (CEpkt.dStartTime + 2))
                                TD_8_4_5_Pkt_validate.UpdateTestResult(TestResult.PASS);
                            else
                                TD_8_4_5_Pkt_validate.UpdateTestResult(TestResult.INCONCLUSIVE);

                            TD_8_4_5_Pkt_validate.UpdateTestDesc("Tester sent ADT/6o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CEpkt.dStartTime + 2) + "~" + StaticHelpers.FormatTime(CEpkt.dStartTime + 8) + " ]");
                            // Illegal_pkt is rebound to the last ADT/6o packet of the phase, so
                            // the termination timing below starts from the final one.
                            List<QIMsg> ADT = PTphase.qIMsgs.FindAll(x => x.msgType == MsgType.ADT_Packet_control_point_6o);
                            if (ADT.Count > 0)
                                Illegal_pkt = ADT.Last();
                            else
                                Illegal_pkt = null;
                            TD_8_4_5_Pkt_validate.UpdateTestDesc("Tester sent " + ADT.Count.ToString() + " consecutive ADT/6o packets.");
                            // Spacing of all ADT/6o packets is checked with 5000 and 3000 into the
                            // same sub-result.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TD_8_4_5_Pkt_validate, ADT, 5000, 3000);
                            qITest.AddTest(TD_8_4_5_Pkt_validate);
                            // Searches the whole capture for the first end-of-power packet after
                            // the last ADT/6o start.
                            QIMsg PT_terminate = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer_0x6a && x.dStartTime > Illegal_pkt.dStartTime);
                            // If this VoltageReading assertion exists, T_terminate is taken from
                            // coil voltage; otherwise it comes from the end-of-power packet.
                            AssersionMsg assertionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageReading && x.dStartTime > Illegal_pkt.dStartTime);
                            if (PT_terminate != null)
                            {
                                if (assertionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_4_5_T_term, assertionMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(TD_8_4_5_T_term, PT_terminate, Illegal_pkt, ObjComm.m_MeasurementObj);
                                // Looked up backwards from PT_terminate's message index iMsgInd.
                                var SS_dt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.BPP_Packet, MsgCategory.DataPackets, 0, PT_terminate.iMsgInd);
                                // Null when no BPP packet is found, which leaves the check below
                                // false. Example: 40.0 s to 110.0 s gives 70.0, over 60, so the
                                // sub-result becomes INCONCLUSIVE.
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
                            // Without an ADT/6o packet, the phase's last message becomes the
                            // reference for termination.
                            CEpkt = PTphase.qIMsgs.Last();
                            // Searches from the power transfer phase's index, not from 0.
                            QIPhaseControl TerminationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Termination_Phase, PTphase.index);
                            if (TerminationPhase != null)
                            {
                                QIMsg End_PT_PCT0x07 = ObjComm.objhelper.GetExpectedPacketfromPhase(TerminationPhase, MsgType.End_Power_Transfer_0x6a);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(TD_8_4_5_T_term, CEpkt, End_PT_PCT0x07, EnumHelper.GetMsgLengthfromEnum(MsgType.ADT_Packet_control_point_6o));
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
                    TD_8_4_5_CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/60,Verify the setup and re run");
                    TD_8_4_5_CE.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(TD_8_4_5_CE);
                }
            }
            catch (Exception ex)
            {
                // Logs with the test id; sub-results added before the exception stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Excep_and_Err_Case, testCase.TestId + "--> " + "ValidateTest()" + ex);
            }
            return retValue;
        }
        /// <summary>
        /// Pairs Control Error and then ADT/6o with texts for when each has or has not arrived, for
        /// waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            StatusMessageElement[] sm_lst = new StatusMessageElement[]
            {
            new StatusMessageElement(MsgType.Control_Error,false, 1){ strReceivedExpData = "Tester establishes Communication with BSUT.", strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!" },
            new StatusMessageElement(MsgType.ADT_Packet_control_point_6o,false,2){ strReceivedExpData = "Tester sent ADT/6o data packet.", strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!" },
            };

            return new StatusMessage(sm_lst.ToList(), 2);
        }

    } // class
} // namespace

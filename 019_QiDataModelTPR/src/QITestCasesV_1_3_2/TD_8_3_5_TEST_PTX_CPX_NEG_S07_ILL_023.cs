/*
 * Runs a negotiation-phase test in which the tester sends an Extended Identification (XID) data
 * packet on Coil_2, then checks the device's response. ExecuteTestcase starts the service. For a
 * selected test it builds the XID bytes, clears earlier API data, configures the test, sets packet
 * spacing, performs the user interactions, waits on the AddStatusMsgs list and saves the captured
 * messages as a QIvalidationhelper. ValidateTest passes the first saved helper to its overload,
 * which picks the latest DataPhase_2/negotiation pair, finds the XID packet and fills up to four
 * numbered sub-results. Validation depends on a prior selected execution; otherwise it records
 * ValidationFail.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_023

    /// <summary>
    /// This testcase verify that BSUT correctly respond to illegal XID data packets
    /// </summary>
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_023 : iTestCase
    {
        /// <summary>
        /// Shared tester link created in the constructor; all tester, helper and timing calls use
        /// it, and the ObjComm property may swap it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// get/set testcase details reference
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Needs a value before either ExecuteTestcase or ValidateTest, since both read TestId and
        /// TestResultObject.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }

        /// <summary>
        /// Returns the object of Tester communication configuration 
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase adds one captured set per selected run; ValidateTest reads only the
        /// first.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Initialize local variables/objects
        /// </summary>
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_023()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // An empty list here makes ValidateTest report missing messages until an execution
            // stores a helper.
            this._qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// This method implements testcase execution sequence .
        /// </summary>
        /// <returns>execution status</returns>
        public bool ExecuteTestcase()
        {
            bool retVal = false;  // function return value

            // Start testcase execution sequence
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Unselected runs still start and stop the service but store nothing to validate.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The data packet is the 0x81 header followed by the payload bytes UpdatePayload
                // returns for that same value.
                List<byte> DataPacket = new List<byte>() { 0x81 };   //Extended ID data packet.
                DataPacket.AddRange(ObjComm.objhelper.UpdatePayload(0x81));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(); //clears XID test case data stored in API buffer for sanity purpose

                // Called after ClearPrevTestCase so the Coil_2 negotiation setup holds only this
                // XID DataPacket.
                ObjComm.StartTestCase_V_1_3(5, CoilType.Coil_2, SectionID.Negotiation_Phase,
                    false, false, DataPacket, false, -1, true, 0, false, false, -1);

                // The spacing passed is 78 minus the XID packet length from QITimingParameters; a
                // length of 18 would give 60.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78-(int)ObjComm.QITimingParameters.XID_Pkt_length);

                ObjComm.Pol_UserInteractions(TestAction.SendID, CoilType.Coil_1, true, true); //Tester should Idle until rest of the Negotiation phase
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Coil_2); //Sends ID request and Idletime

                // Waits using the XID status list, the one-minute delay value and the current
                // firmware message count before the captured messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Saved as the Normal subtest on Coil_2, which the overload relies on when
                // searching phases, messages and firmware assertions.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Normal, CoilType.Coil_2));
            }

            // Stop testcase execution sequence
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;  // function return value

            // Extra helpers, if any, are ignored; index 0 alone is validated.
            if (this.qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Pushes the object's current TestResult back through UpdateTestResult once the
                // overload has added its sub-results.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.ValidationFail);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

            }
            return retVal;
        }

        /// <summary>
        /// This method implements testcase validation sequence mentioned in QI specification.
        /// </summary>
        /// <returns>validation status</returns>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;  // function return value

            try
            {
                // Get test case result objects referenced
                QiDataResultsModel.QITestResult TD_8_3_5_2_1 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify Extended ID packet", 1);
                // Sub-results are numbered 1 to 4; the complete path adds all of them, and each
                // early exit adds only number 1.
                QiDataResultsModel.QITestResult TD_8_3_5_2_2 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Measure T_terminate", 2);
                QiDataResultsModel.QITestResult TD_8_3_5_2_3 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify SRQ/GP packet", 3);
                QiDataResultsModel.QITestResult TD_8_3_5_2_4 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify timing of consecutive XID packets", 4);
                double TerminateTime = 0;
                QIPhaseControl lastdata2_phase = null, lastdata3_phase = null;
                // Walks backward and keeps the newest negotiation phase preceded by DataPhase_2;
                // with such pairs starting at 3 and 7, the one at 7 is used.
                for (int index = qIvalidationhelper.QIPhaseControl.Count - 1; index > 0; index--)
                {
                    if (qIvalidationhelper.QIPhaseControl[index].PhaseType == Phase_Type.Negotiation_phase && ((
                        ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DataPhase_2, qIvalidationhelper.QIPhaseControl[index].index))?.PhaseType == Phase_Type.DataPhase_2))
                    {
                        // It is seen that two negotiation/data_2 phases , hence for this test it is considered only last phase is relevant
                        lastdata2_phase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.DataPhase_2, qIvalidationhelper.QIPhaseControl[index].index);
                        break;
                    }
                }
                if (lastdata2_phase != null)
                {
                    // Offset 0 asks for the negotiation phase directly following the chosen
                    // DataPhase_2.
                    lastdata3_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, lastdata2_phase.index, 0);
                    if (lastdata3_phase != null)
                    {
                        // No XID in that phase leads to the branch saying the tester could not
                        // send it.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(lastdata3_phase, MsgType.Extended_Identification, 1);   //illegal XID packet
                        if (Illegal_pkt != null)
                        {
                            // Finding the XID is enough to record FAIL with its start time; no
                            // payload field is decoded.
                            TD_8_3_5_2_1.UpdateTestResult(TestResult.FAIL);
                            TD_8_3_5_2_1.UpdateTestDesc("Tester sent XID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_2_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            qITest.AddTest(TD_8_3_5_2_1, true);

                            // Among all XIDs in the phase, the last becomes the reference for the
                            // CFG and COILVTG searches, and the first anchors sub-result 4.
                            List<QIMsg> XIDpkts = lastdata3_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Extended_Identification);       //check for other consecutive XID packets
                            if (XIDpkts.Count > 0)
                            {
                                Illegal_pkt = XIDpkts.Last();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_2_4, XIDpkts.First().GlobalPktIndex, XIDpkts.First().dStartTime, XIDpkts.First().dStartTime);
                            }
                            else Illegal_pkt = null;
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(TD_8_3_5_2_4, XIDpkts);
                            // Consecutive XID spacing is checked with the values 60 and 20, and
                            // the outcome goes into sub-result 4.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TD_8_3_5_2_4, XIDpkts, 60, 20);
                            qITest.AddTest(TD_8_3_5_2_4, true);

                            // Without a Validation phase at offset 1 after negotiation, sub-result
                            // 2 is recorded as PASS.
                            var data3_valphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Validation, lastdata3_phase.index, 1);
                            if (data3_valphase != null)
                            {
                                // Each search returns the first message after the last XID;
                                // T_terminate uses the COILVTG assertion when present, otherwise
                                // the CFG packet.
                                var startcmd = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CFG_PckComm && x.dStartTime > Illegal_pkt.dStartTime);
                                var assertend = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COILVTG && x.dStartTime > Illegal_pkt.dStartTime);

                                if (assertend != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_3_5_2_2, assertend, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else if (startcmd != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(TD_8_3_5_2_2, startcmd, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    TD_8_3_5_2_2.UpdateTestDesc("Could not find CFG packet after XID packet, unable to measure T_terminate");
                                    TD_8_3_5_2_2.UpdateTestResult(TestResult.ValidationFail);
                                }
                                // If the CFG or the preceding VID packet is absent, the nullable
                                // difference is null and the over-60 check does not fire.
                                var EPTmessage = startcmd == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.VID_Pkt, MsgCategory.ID_Category, 0, startcmd.iMsgInd);
                                // Example: CFG at 200.0 and VID at 120.0 differ by 80, so
                                // sub-result 2 is overridden with ValidationFail.
                                if ((startcmd?.dStartTime - EPTmessage?.dStartTime) > 60)
                                {
                                    TD_8_3_5_2_2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    TD_8_3_5_2_2.UpdateTestResult(TestResult.ValidationFail);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_2_2, startcmd.GlobalPktIndex, startcmd.dStartTime, EPTmessage.dStartTime);
                                }
                                qITest.AddTest(TD_8_3_5_2_2, true);
                            }
                            else
                            {
                                TD_8_3_5_2_2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                TD_8_3_5_2_2.UpdateTestResult(TestResult.PASS);
                                qITest.AddTest(TD_8_3_5_2_2, true);
                            }
                            // The first SRQ/GP packet with Group_Index 1 stops the loop and gives
                            // ValidationFail; when none is found, the sub-result is FAIL.
                            var SRQmsg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP_Pkt);

                            QIMsg qIMsgb = null;

                            foreach (QIMsg qIMsg in SRQmsg)
                            {
                                var GroupIndex = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Group_Index);
                                if (GroupIndex.DecodedVal == 1)//group ID 01 , out of scope
                                {
                                    qIMsgb = qIMsg;
                                    TD_8_3_5_2_3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(qIMsgb.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_2_3, qIMsgb.GlobalPktIndex, qIMsgb.dStartTime, qIMsgb.dStartTime);
                                    break;
                                }

                            }
                            if (qIMsgb == null)
                            {
                                TD_8_3_5_2_3.UpdateTestResult(TestResult.FAIL);
                                TD_8_3_5_2_3.UpdateTestDesc("SRQ/GP packet is replaced with XID packet");
                            }
                            else
                            {
                               TD_8_3_5_2_3.UpdateTestResult(TestResult.ValidationFail);
                            }
                                qITest.AddTest(TD_8_3_5_2_3, true);
                        }
                        else
                        {
                            TD_8_3_5_2_1.UpdateTestDesc("Tester unable to send XID packet , Verify the setup and rerun");
                            TD_8_3_5_2_1.UpdateTestResult(TestResult.ValidationFail);
                            qITest.AddTest(TD_8_3_5_2_1, true);
                        }
                    }
                    else
                    {
                        TD_8_3_5_2_1.UpdateTestResult(TestResult.ValidationFail);
                        TD_8_3_5_2_1.UpdateTestDesc("Tester unable to send XID packet in place of SRQ packet");
                        qITest.AddTest(TD_8_3_5_2_1, true);
                    }
                }
                else
                {
                    TD_8_3_5_2_1.UpdateTestResult(TestResult.ValidationFail);
                    TD_8_3_5_2_1.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun");
                    qITest.AddTest(TD_8_3_5_2_1, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown; sub-results added earlier remain, and retVal
                // is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return retVal;
        }
        /// <summary>
        /// Supplies the single XID element that ExecuteTestcase waits on, with messages for the
        /// received and pending states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _Statusmsgs = new List<StatusMessageElement>();

            StatusMessageElement cfg = new StatusMessageElement(MsgType.Extended_Identification, false);
            cfg.strReceivedExpData = "Tester sent XID data packet.";
            cfg.strNotreceivedExpData = "Tester yet to send XID data packet, please adjust the coil!";
            _Statusmsgs.Add(cfg);

            StatusMessage objmessage = new StatusMessage(_Statusmsgs, 1);
            return objmessage;
        }

    }
    #endregion

}

/*
 * Drives a negotiation-phase test in which the tester sends a Power Control Hold-off (PCH) packet
 * on Coil_2, then grades how the device under test reacted. ExecuteTestcase starts the service.
 * Only for a selected test does it clear prior API data, load the packet, set packet spacing, run
 * the user interactions, wait on the status list from AddStatusMsgs and store the captured
 * messages as a QIvalidationhelper. ValidateTest then hands the first stored helper to its
 * overload, which finds the last DataPhase_2/negotiation pair, locates the PCH packet and records
 * up to four numbered sub-results. ExecuteTestcase has to run first; with no stored helper the
 * whole result becomes ValidationFail.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    #region TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_003

    /// <summary>
    /// This testcase verify that BSUT correctly respond to Power control hold off
    /// </summary>
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_003 : iTestCase
    {
        /// <summary>
        /// Tester link fetched in the constructor; every tester, helper and timing call in the
        /// class goes through it, and the ObjComm property can replace it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// get/set testcase details reference
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest runs, since both read TestId and
        /// TestResultObject from it.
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
        /// Captured message sets: ExecuteTestcase appends one per selected run, and ValidateTest
        /// only ever reads element 0.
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
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_003()
        {
            this.m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty, so calling ValidateTest before any selected execution takes its
            // ValidationFail branch.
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

            // When the test is not selected, the service is still started and stopped but no
            // helper is stored, so validation later reports that messages could not be captured.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The empty list is replaced at once by the packet bytes EnumDecodeV_1_3 returns
                // for the PCH entry.
                List<byte> DataPacket = new List<byte>();
                //Configuration of Power control hold off packet
                DataPacket = ObjComm.EnumDecodeV_1_3(AppFrameWork.AdditionalTestcasesEnum_V_1_3.PowerControlReptecoil, -1);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(); //clears XID test case data stored in API buffer for sanity purpose

                // Runs after ClearPrevTestCase, so the Coil_2 negotiation setup carries only this
                // DataPacket.
                ObjComm.StartTestCase_V_1_3(5, CoilType.Coil_2, SectionID.Negotiation_Phase,
                    false, false, DataPacket, false, -1, true, 0, false, false, -1);

                // The gap argument is 78 minus the PCH packet length from QITimingParameters; for
                // a length of 20 the call receives 58.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78-(int)ObjComm.QITimingParameters.PCH_Pkt_length);

                ObjComm.Pol_UserInteractions(TestAction.SendID, CoilType.Coil_1, true, true); //Tester should Idle until rest of the Negotiation phase
                ObjComm.Pol_UserInteractions(TestAction.StartTest, CoilType.Coil_2); //Sends ID request and Idletime

                // Passes the PCH status list from AddStatusMsgs together with the one-minute delay
                // value and the current firmware message count; the messages stored next come from
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Tagged with the Normal subtest and Coil_2 so the overloaded ValidateTest can
                // search its phases, messages and firmware assertions.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.Normal, CoilType.Coil_2));
            }

            // Stop testcase execution sequence
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return retVal;
        }
        public bool ValidateTest()
        {
            bool retVal = false;  // function return value

            // Only the first helper is validated, even if several were added.
            if (this.qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateTest(testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Writes the object's own TestResult back through UpdateTestResult after the
                // overload has added its sub-results to it.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase stored no helper, for instance because the test was
                // not selected.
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
                QiDataResultsModel.QITestResult TD_8_3_5_1_1 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify Power Control Hold off packet", 1);
                // Numbers 1 to 4 order the sub-results; the full path adds all four to qITest,
                // while each early failure adds only number 1.
                QiDataResultsModel.QITestResult TD_8_3_5_1_2 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Measure T_terminate", 2);
                QiDataResultsModel.QITestResult TD_8_3_5_1_3 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify SRQ/GP packet", 3);
                QiDataResultsModel.QITestResult TD_8_3_5_1_4 = new QiDataResultsModel.QITestResult("TD_8_3_5" + " : " + "Verify timing of consecutive PCH packets", 4);
                double TerminateTime = 0;
                QIPhaseControl lastdata2_phase = null, lastdata3_phase = null;
                // Scans phases from the end toward the start and stops at the first negotiation
                // phase with a DataPhase_2 before it, so the latest pair wins; with DataPhase_2
                // phases at 5 and 9, each followed by negotiation, the one at 9 is kept.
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
                    // Looks for the negotiation phase that follows the chosen DataPhase_2, using
                    // offset 0 from its index.
                    lastdata3_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, lastdata2_phase.index, 0);
                    if (lastdata3_phase != null)
                    {
                        // A null result routes to the branch reporting that the tester could not
                        // send the PCH packet.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(lastdata3_phase, MsgType.Power_Control_Hold_off, 1);   //PCH packet
                        if (Illegal_pkt != null)
                        {
                            var PCHpayload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.PCH_Payload);
                            // Start and end times are both the packet start, marking a single
                            // point in the trace.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_1_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // A decoded payload of 0x0A yields FAIL with the raw payload shown in
                            // hex; any other value yields ValidationFail, since the tester did not
                            // send the packet as configured.
                            if (PCHpayload.DecodedVal == 0x0A)
                            {
                                TD_8_3_5_1_1.UpdateTestResult(TestResult.FAIL);
                                TD_8_3_5_1_1.UpdateTestDesc("Tester sent PCH data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " with payload as 0x"+PCHpayload.ParamValue.ToString("X"));
                            }
                            else
                            {
                                TD_8_3_5_1_1.UpdateTestResult(TestResult.ValidationFail);
                                TD_8_3_5_1_1.UpdateTestDesc("Tester unable to send PCH data packet with payload as 0x0A.");
                            }

                            qITest.AddTest(TD_8_3_5_1_1, true);

                            // Once the list is built, its last PCH becomes the reference for the
                            // later CFG and COILVTG searches, and its first anchors sub-result 4.
                            List<QIMsg> PCHpkts = lastdata3_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Power_Control_Hold_off);//check for other consecutive PCH packets
                            if(PCHpkts.Count > 0)
                            {
                                Illegal_pkt = PCHpkts.Last();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_1_4, PCHpkts.First().GlobalPktIndex, PCHpkts.First().dStartTime, PCHpkts.First().dStartTime);
                            }
                            else Illegal_pkt = null;
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(TD_8_3_5_1_4, PCHpkts);
                            // The timing of the consecutive PCH packets is checked with the values
                            // 60 and 20 and written into sub-result 4.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(TD_8_3_5_1_4, PCHpkts, 60, 20);
                            qITest.AddTest(TD_8_3_5_1_4, true);

                            // A Validation phase right after the negotiation phase (offset 1)
                            // means the device kept the link; without one, sub-result 2 is
                            // recorded as PASS.
                            var data3_valphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Validation, lastdata3_phase.index, 1);
                            if (data3_valphase != null)
                            {

                                // Both searches take the first matching message that starts after
                                // the last PCH; a COILVTG assertion is preferred over the CFG
                                // packet as the end point for T_terminate.
                                var startcmd = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CFG_PckComm && x.dStartTime > Illegal_pkt.dStartTime);
                                var assertend = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.COILVTG && x.dStartTime > Illegal_pkt.dStartTime);

                                if (assertend != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(TD_8_3_5_1_2, assertend, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else if (startcmd != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(TD_8_3_5_1_2, startcmd, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    TD_8_3_5_1_2.UpdateTestDesc("Could not find CFG packet after PCH packet, unable to measure T_terminate");
                                    TD_8_3_5_1_2.UpdateTestResult(TestResult.ValidationFail);
                                }
                                // Finds the ID-category VID packet before the CFG packet; if
                                // either message is missing, the nullable difference is null, the
                                // comparison is false and the check is skipped.
                                var EPTmessage = startcmd == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.VID_Pkt, MsgCategory.ID_Category, 0, startcmd.iMsgInd);
                                // Example: CFG at 130.0 and VID at 65.5 give 64.5, which exceeds
                                // 60 and overrides sub-result 2 with ValidationFail.
                                if ((startcmd?.dStartTime - EPTmessage?.dStartTime) > 60)
                                {
                                    TD_8_3_5_1_2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    TD_8_3_5_1_2.UpdateTestResult(TestResult.ValidationFail);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_1_2, startcmd.GlobalPktIndex, startcmd.dStartTime, EPTmessage.dStartTime);
                                }
                                qITest.AddTest(TD_8_3_5_1_2, true);
                            }
                            else
                            {
                                TD_8_3_5_1_2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                TD_8_3_5_1_2.UpdateTestResult(TestResult.PASS);
                                qITest.AddTest(TD_8_3_5_1_2, true);
                            }
                            // Only the first SRQ/GP packet whose Group_Index decodes to 1 counts;
                            // finding one gives ValidationFail with its time, and finding none
                            // gives FAIL.
                            var SRQmsg = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.SRQ_GP_Pkt);

                            QIMsg qIMsgb = null;

                            foreach (QIMsg qIMsg in SRQmsg)
                            {
                                var GroupIndex = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.Group_Index);
                                if (GroupIndex.DecodedVal == 1)//group ID 01 , out of scope
                                {
                                    qIMsgb = qIMsg;
                                    TD_8_3_5_1_3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(qIMsgb.dStartTime, Units.SECONDS));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TD_8_3_5_1_3, qIMsgb.GlobalPktIndex, qIMsgb.dStartTime, qIMsgb.dStartTime);
                                    break;
                                }

                            }
                            if (qIMsgb == null)
                            {
                                TD_8_3_5_1_3.UpdateTestResult(TestResult.FAIL);
                                TD_8_3_5_1_3.UpdateTestDesc("SRQ/GP packet is replaced with PCH packet");
                            }
                            else
                            {
                                TD_8_3_5_1_3.UpdateTestResult(TestResult.ValidationFail);
                            }
                                qITest.AddTest(TD_8_3_5_1_3, true);
                        }
                        else
                        {
                            TD_8_3_5_1_1.UpdateTestDesc("Tester unable to send PCH data packet , Verify the setup and rerun");
                            TD_8_3_5_1_1.UpdateTestResult(TestResult.ValidationFail);
                            qITest.AddTest(TD_8_3_5_1_1, true);
                        }
                    }
                    else
                    {
                        TD_8_3_5_1_1.UpdateTestResult(TestResult.ValidationFail);
                        TD_8_3_5_1_1.UpdateTestDesc("Tester unable to send PCH data packet in place of SRQ packet");
                        qITest.AddTest(TD_8_3_5_1_1, true);
                    }
                }
                else
                {
                    TD_8_3_5_1_1.UpdateTestResult(TestResult.ValidationFail);
                    TD_8_3_5_1_1.UpdateTestDesc("BSUT could not enter into Negotiation phase,Verify the setup and rerun");
                    qITest.AddTest(TD_8_3_5_1_1, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed; sub-results already added stay in qITest,
                // and the method still returns retVal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return retVal;
        }
        /// <summary>
        /// Builds the wait condition used by ExecuteTestcase: one element watching for the PCH
        /// packet, with texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _Statusmsgs = new List<StatusMessageElement>();

            StatusMessageElement cfg = new StatusMessageElement(MsgType.Power_Control_Hold_off, false);
            cfg.strReceivedExpData = "Tester sent PCH data packet.";
            cfg.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            _Statusmsgs.Add(cfg);

            StatusMessage objmessage = new StatusMessage(_Statusmsgs, 1);
            return objmessage;
        }
    }
    #endregion
}

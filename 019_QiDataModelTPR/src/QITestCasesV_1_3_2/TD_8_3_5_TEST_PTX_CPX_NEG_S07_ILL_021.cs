/*
 * Runs a negotiation-phase test in which the tester sends ADT/7e packets on the BSUT1 coil, then
 * judges the captured messages. ExecuteTestcase builds a payload from 0x76, starts the case, sets
 * the packet-to-packet gap, prompts the operator, waits for messages and stores the capture in
 * qIvalidationhelpers. ValidateTest must run after it. It reads the first stored capture and adds
 * up to four sub-results to the case's result object: the ADT/7e packet, the spacing of
 * consecutive ADT packets, T_terminate and the SRQ/GP packet. AddStatusMsgs supplies the texts
 * shown to the operator during the wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
   /// <summary>
   /// A caller sets testCase before ExecuteTestcase and ValidateTest run, since both methods read
   /// its TestId and TestResultObject.
   /// </summary>
   internal class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_021:iTestCase
    {

        #region "Data Members"

        /// <summary>
        /// Set from GetTesterCommCfgObject in the constructor; every tester call in this class goes
        /// through it by way of ObjComm.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        private TestCaseDetails testObj = null;


        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }



        /// <summary>
        /// ExecuteTestcase fills this list, one capture per selected run. ValidateTest reads only
        /// index 0 and turns the result into NA when the list is empty.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        #endregion


        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_021()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bretval = false;

            // The service starts before the selection check, so it is started and stopped even
            // when the case is not selected.
            ObjComm.Start_Service(this.testCase.TestId.ToString());

            if (this.testCase.TestResultObject.m_IsSelected== true)
            {

                // The payload begins with 0x76 and is extended by UpdatePayload given the same
                // byte; the whole list goes to StartTestCase_V_1_3.
                List<byte> PayLoad = new List<byte>() {0x76 };
                PayLoad.AddRange(ObjComm.objhelper.UpdatePayload(0x76));



                // Clears the tester's previous test case before this one starts in the
                // Negotiation_Phase section on the BSUT1 coil.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(5, CoilType.BSUT1_COIL, SectionID.Negotiation_Phase, false, false, PayLoad,false,-1);
                // The gap is 78 minus ADT_7_Pkt_length cast to int. A length of 30 gives 48, and a
                // length of 30.6 is cut to 30 before the subtraction.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_7_Pkt_length);

                // The operator prompts run in this order: standard charging on the TPR_1A coil
                // first, then the illegal-packet step on the BSUT1 coil.
                ObjComm.Pol_UserInteractions(TestAction.STD_CHARGING, CoilType.TPR_1A, true, true);
                ObjComm.Pol_UserInteractions(TestAction.ILLEGAL_PACKET, CoilType.BSUT1_COIL, true, true);

                // Waits for messages while the AddStatusMsgs texts tell the operator whether an
                // ADT/7e packet has been seen. Getupdatedmsgs then gives the capture that
                // ValidateTest will judge.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.StandAloneHPMode, CoilType.BSUT1_COIL));

            }

            ObjComm.Stop_Service(this.testCase.TestId.ToString());
            return bretval;
        }

        public bool ValidateTest()
        {

            bool b = false;
            // Entry point after ExecuteTestcase; only the first capture is judged.
            if (this.qIvalidationhelpers.Count > 0)
            {
                b = ValidateTest(this.testCase.TestResultObject, this.qIvalidationhelpers[0]);
                // Once the sub-results are added, the result object's own TestResult is passed
                // back to UpdateTestResult.
                this.testCase.TestResultObject.UpdateTestResult(this.testCase.TestResultObject.TestResult);

            }
            else
            {
                this.testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                this.testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return b;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool bretval = false;

            // The four sub-results carry the fixed order values 1 to 4. How far the checks below
            // get decides which of them are added.
            QITestResult QiTest_ILLPacket = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Transport/7e packet", (int)TestResultOrder.TestResultOrder_1);
            QITestResult QiTest_Tterminate = new QITestResult("TD_8_3_5 : Measure T_terminate", (int)TestResultOrder.TestResultOrder_2);
            QITestResult QiTest_SRQ_GP = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", (int)TestResultOrder.TestResultOrder_3);
            QITestResult QiTest_ConsecutiveADTpkt = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADT packets", (int)TestResultOrder.TestResultOrder_4);

            // An exception from any step is caught and logged with the test id. Sub-results added
            // before it stay on qITest.
            try
            {


                // Looks for the Phase3 block in the capture. Without it, only an NA packet result
                // is added and the SRQ/GP check is skipped.
                QIPhaseControl objRefPhs2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase3);
                if (objRefPhs2 != null)
                {
                    // Finding an ADT/7e packet in that phase gives Warning, not pass, with the
                    // packet's start time in the description.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objRefPhs2, MsgType.ILL_pkt_7e, 1);
                    if (Illegal_pkt != null)
                    {
                        QiTest_ILLPacket.UpdateTestResult(TestResult.Warning);
                        QiTest_ILLPacket.UpdateTestDesc("Tester sent ADT/7e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.BASE_UNIT));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(QiTest_ILLPacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(QiTest_ILLPacket);


                        // All ADT/7e packets in the phase, in capture order. Illegal_pkt moves to
                        // the last of them, so T_terminate is measured from the final packet. The
                        // timing result gets the first packet's index and its start time for both
                        // times.
                        List<QIMsg>Consecutive_pkts = objRefPhs2.qIMsgs.FindAll(x => (x.msgType == MsgType.ILL_pkt_7e));
                        if (Consecutive_pkts.Count > 0)
                        {
                            Illegal_pkt = Consecutive_pkts.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QiTest_ConsecutiveADTpkt, Consecutive_pkts.First().GlobalPktIndex, (Consecutive_pkts.First().dStartTime), (Consecutive_pkts.First().dStartTime));
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(QiTest_ConsecutiveADTpkt, Consecutive_pkts);
                        // The helper checks the spacing of these packets with the arguments 60 and
                        // 20, and the result is added whatever the outcome.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(QiTest_ConsecutiveADTpkt, Consecutive_pkts, 60, 20);
                        qITest.AddTest(QiTest_ConsecutiveADTpkt);

                        // Looks for a Phase4 block after the Phase3 block's index. If none is
                        // found, the detach counts as missing and T_terminate fails.
                        QIPhaseControl objRefPhs4 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Phase4, objRefPhs2.index, 1);
                        if (objRefPhs4 != null)
                        {
                            
                            // Verify T_Terminate 
                            QIMsg Temp = qIvalidationhelper.qIMsgs.Find(x => ((int)(x.msgType) == (int)(MsgType.BSUT_ID) && x.dStartTime > Illegal_pkt.dStartTime));
                            // Both lookups take the first match after the last ADT/7e packet: a
                            // BSUT_ID packet and a COIL_VOLTAGE assertion message. The
                            // coil-voltage message wins when both exist, and BSUT_ID is the
                            // fallback.
                            AssersionMsg FWMsg = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)(x.msgType) == (int)(MsgType.COIL_VOLTAGE) && x.dStartTime > Illegal_pkt.dStartTime));
                            if (FWMsg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(QiTest_Tterminate, FWMsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else if (Temp != null)
                            {
                                ObjComm.objhelper.GetT_terminate(QiTest_Tterminate, Temp, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                QiTest_Tterminate.UpdateTestDesc("Could not find BSUT_ID packet after ADT/7e packet, unable to measure T_terminate");
                                QiTest_Tterminate.UpdateTestResult(TestResult.NA);
                            }

                            // With no BSUT_ID after the packet, Temp is null and this check is
                            // skipped.
                            QIMsg ref_q = Temp == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.PWR_CTRL_81, MsgCategory.REQUEST, Temp.iMsgInd);
                            // Nullable arithmetic: a missing PWR_CTRL_81 request also makes the
                            // difference null, and null > 60 is false. For example, BSUT_ID at 75
                            // and the request at 10 give 65, which marks T_terminate NA and maps
                            // both times.
                            double? dTimeDiff = Temp?.dStartTime - (ref_q?.dStartTime);
                            if (dTimeDiff > 60)
                            {
                                QiTest_Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                QiTest_Tterminate.UpdateTestResult(TestResult.NA);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(QiTest_Tterminate, Temp.GlobalPktIndex, Temp.dStartTime, ref_q.dStartTime);
                            }
                            qITest.AddTest(QiTest_Tterminate);
                        }

                        else
                        {
                            //else the test will fail due to missing of detach 
                            QiTest_Tterminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            QiTest_Tterminate.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(QiTest_Tterminate);
                        }
                        
                    }
                    else
                    {
                        QiTest_ILLPacket.UpdateTestResult(TestResult.NA);
                        QiTest_ILLPacket.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(QiTest_ILLPacket);
                    }
                    //>SRQ/GP
                    List<QIMsg> lstCFGS = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.CFG_32);
                    QIMsg ActualMsg = null;
                    foreach (QIMsg msg in lstCFGS)
                    {
                        QIMsgElement objCFG_status = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.CFG_Status);
                        if (objCFG_status.DecodedVal == 1)
                        {
                            ActualMsg = msg;
                            QiTest_SRQ_GP.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(ActualMsg.dStartTime, Units.BASE_UNIT));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(QiTest_SRQ_GP, ActualMsg.GlobalPktIndex, ActualMsg.dStartTime, ActualMsg.dStartTime);
                            break;
                        }
                    }
                    // Finding that packet gives NA, and not finding it gives Warning with a note.
                    // Either way the result is added.
                    if (ActualMsg == null)
                    {
                        QiTest_SRQ_GP.UpdateTestResult(TestResult.Warning);
                        QiTest_SRQ_GP.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    else QiTest_SRQ_GP.UpdateTestResult(TestResult.NA);
                    qITest.AddTest(QiTest_SRQ_GP);

                }
                else
                {
                    QiTest_ILLPacket.UpdateTestResult(TestResult.NA);
                    QiTest_ILLPacket.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/7e packet ,Verify the setup and rerun");
                    qITest.AddTest(QiTest_ILLPacket);
                }
            }
            catch (Exception ex)
            {
                //write to debug
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }

            return bretval;
        }
        #region Status Message

        /// <summary>
        /// Builds the wait's status message: one element watching for ADT/7e, with texts for
        /// received and not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.ILL_pkt_7e, false);
            statusMessageElement.strReceivedExpData = "Tester sent ADT/7e data packet.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            lstStatusMessageElements.Add(statusMessageElement);

            StatusMessage statusMsg = new StatusMessage(lstStatusMessageElements);

            return statusMsg;
        }
        #endregion
    }
}

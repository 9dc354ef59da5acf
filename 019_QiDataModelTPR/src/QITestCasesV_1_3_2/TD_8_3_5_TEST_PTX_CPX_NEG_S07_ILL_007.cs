/*
 * Runs and judges one negative test built around ADT/1o data packets in the Resonance_Burst phase.
 * When the test is selected, ExecuteTestcase sets up the tester with a payload that starts with
 * 0x17, sets packet-to-packet timing and starts polling. It then waits for the status that
 * AddStatusMsgs defines and stores the captured messages as one QIvalidationhelper. ValidateTest
 * must run afterwards: it reads that helper and adds up to four sub-results to the test result
 * object, covering whether ADT/1o was sent, the timing of consecutive ADT packets, T_terminate and
 * SRQ/GP packets. If nothing was captured, the whole test is NotTested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_007:iTestCase
    {
        #region Private members

        /// <summary>
        /// Obj to Comm_Cfg
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        /// <summary>
        /// Object to testcase report
        /// </summary>
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Obj to store validation helper data
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region Public members

        /// <summary>
        /// Obj to CommCfg
        /// </summary>
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Test case details Object ,a copy of its from database
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// Prop get/ Set Validation helper Message Ojbect
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            // ExecuteTestcase fills this list with one helper holding the captured messages.
            // ValidateTest reads only element 0 and reports NotTested when the list is empty.
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Method to Create instances
        /// </summary>
        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The list starts empty so that ValidateTest's Count check sees zero, and marks the
            // run NotTested, when ExecuteTestcase skipped capture because the test was not
            // selected.
            _qivalidation = new List<QIvalidationhelper>();

        }
        #endregion

        #region public methods
        /// <summary>
        /// Method to execute test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool _isExecutedretval = false;
            // The service is started here and stopped further down for the test id whether or not
            // the test is selected; only the capture in between depends on the selection flag.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {

                // The payload begins with the byte 0x17 and continues with the bytes UpdatePayload
                // derives from the same value, so the leading byte and the generated tail come
                // from one input.
                List<byte> lstpayload = new List<byte>() { 0x17 };
                lstpayload.AddRange(ObjComm.objhelper.UpdatePayload(0x17));
                // Earlier test-case state on the tester is cleared before StartTestCase_V_1_3, so
                // the new setup (section SEC9, coil 2, initial settings enabled) is not mixed with
                // leftovers.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(5, CoilType.COIL2, SectionID.SEC9, false, lstpayload, testaction: -1, enableinitsettings: true);
                // The packet-to-packet timing is 78 minus the configured ADT/1o packet length cast
                // to int; for example, a length of 18 gives 60.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(78 - (int)ObjComm.QITimingParameters.ADT_1_Pkt_length);
                // Polling is started on coil 1 first, then the Resonance_Burst action is requested
                // with section data enabled; these two calls keep this order before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Start_polling_TxPTX_CPX, CoilType.COIL1);
                ObjComm.Pol_UserInteractions(expectedmsgs: TestAction.Resonance_Burst, enablesectiondata: true);
                //Communiction time out  to validate next case

                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // The messages gathered by the wait are wrapped into a single helper tagged for
                // coil 2 with no compliance subtest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COIL2));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return _isExecutedretval;
        }

        /// <summary>
        /// Method to validate test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool _isvalidatedretval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated. Sub-results are added to
                // testCase.TestResultObject, and the next line re-applies that object's own
                // current result.
                _isvalidatedretval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means there is nothing to judge, so the overall result is NotTested
                // rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _isvalidatedretval;
        }

        /// <summary>
        /// Method to validate test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Each sub-result is created up front and added to qITest only on the branch that
            // decides it. An exception anywhere in the try is logged, and the sub-results already
            // added stay in place.
            bool _isvalidatedretval = false;
            try
            {
                //1.Check if tester sent ADT/1o pkt
                QITestResult tc_AUXPKT1 = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Transport/1o packet");
                QITestResult tc_T_terminate1 = new QITestResult("TD_8_3_5 : Measure T_terminate");
                QITestResult tc_Check_SRQpkt = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet");
                QITestResult tc_Check_ADT_priority = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADT packets");

                //Get sec 9,phase index.3
                QIPhaseControl sec9 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Resonance_Burst);
                // Without a Resonance_Burst phase nothing else is checked, and only the ADT/1o
                // sub-result is reported, as NotTested.
                if (sec9 != null)
                {
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(sec9, MsgType.PTx_ADT_1o_data_pkt);
                    // Here an ADT/1o packet in the phase is the expected outcome, so its
                    // sub-result is Needs_Review rather than PASS, with the packet's index and
                    // start time mapped onto it.
                    if (Illegal_pkt != null)
                    {
                        //a) Check if tester sent ADT/1o pkt
                        tc_AUXPKT1.UpdateTestResult(TestResult.Needs_Review);
                        tc_AUXPKT1.UpdateTestDesc("Tester sent ADT/1o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tc_AUXPKT1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime);
                        qITest.AddTest(tc_AUXPKT1);

                        // All ADT/1o packets in the phase are gathered. The first one anchors the
                        // consecutive-timing sub-result, and the last one becomes the reference
                        // for T_terminate, so later searches look only after the final ADT/1o
                        // packet.
                        List<QIMsg> lstAuxPkt = sec9.qIMsgs.FindAll(x => x.msgType == MsgType.PTx_ADT_1o_data_pkt);
                        if (lstAuxPkt.Count > 0)
                        {
                            Illegal_pkt = lstAuxPkt.Last();
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tc_Check_ADT_priority, lstAuxPkt.First().GlobalPktIndex, lstAuxPkt.First().dStartTime);
                        }
                        else
                            Illegal_pkt = null;

                        //a).Check packet- packet timing
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(tc_Check_ADT_priority, lstAuxPkt);
                        // The timing of consecutive ADT/1o packets is checked over the whole list
                        // with the arguments 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(tc_Check_ADT_priority, lstAuxPkt, 60, 20);
                        qITest.AddTest(tc_Check_ADT_priority);

                        //Measure T_terminate
                        QIPhaseControl sec10 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.End_of_Activation_Phase, sec9.index, 1);
                        // An End_of_Activation_Phase found after the Resonance_Burst phase index
                        // lets T_terminate be measured; if none follows, the else branch records
                        // FAIL.
                        if (sec10 != null)
                        {
                            // Both searches take the first message after the last ADT/1o packet:
                            // cfg_pkt comes from the captured messages with type code 0x0FE2, and
                            // Coilvtg from FWassersionMsgs with type code 0x1009.
                            var cfg_pkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0x0FE2 && x.dStartTime > Illegal_pkt.dStartTime);
                            var Coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                            // A Coilvtg message takes precedence; cfg_pkt is used for T_terminate
                            // only when no Coilvtg follows the last ADT/1o packet.
                            if (Coilvtg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(tc_T_terminate1, Coilvtg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                ObjComm.objhelper.GetT_terminate(tc_T_terminate1, cfg_pkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }

                            // prev_sec11_pkt is the Results status message that GetPrevQImessage
                            // finds from cfg_pkt's message index, and it is null when cfg_pkt is
                            // null.
                            var prev_sec11_pkt = cfg_pkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Results, MsgCategory.Status, 0, cfg_pkt.iMsgInd);
                            double? disttfw = (cfg_pkt?.dStartTime - prev_sec11_pkt?.dStartTime);
                            double tt_limit = 60;
                            // disttfw is null when either packet is missing, and a lifted
                            // comparison with null is false, so the NotTested override applies
                            // only when both exist. For example, cfg_pkt at 130 and prev_sec11_pkt
                            // at 50 give 80, which is above the limit of 60.
                            if (disttfw > tt_limit)
                            {
                                tc_T_terminate1.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                tc_T_terminate1.UpdateTestResult(TestResult.NotTested);
                                // Both start times are recorded so the measured gap between
                                // cfg_pkt and prev_sec11_pkt can be traced from the sub-result.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tc_T_terminate1, cfg_pkt.GlobalPktIndex, cfg_pkt.dStartTime, prev_sec11_pkt.dStartTime);
                            }
                            qITest.AddTest(tc_T_terminate1);
                        }
                        else
                        {
                            //if BSUT fails to detach by start of Results phase,
                            tc_T_terminate1.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            // Reaching here means no End_of_Activation_Phase followed the
                            // Resonance_Burst phase, which is judged FAIL outright.
                            tc_T_terminate1.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(tc_T_terminate1);
                        }
                    }
                    else
                    {
                        // With no ADT/1o packet in the phase the setup condition was not met, so
                        // this sub-result is NotTested and the ADT timing and T_terminate
                        // sub-results are not reported.
                        tc_AUXPKT1.UpdateTestResult(TestResult.NotTested);
                        tc_AUXPKT1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(tc_AUXPKT1);
                    }
                    // The SRQ/GP check runs whenever the Resonance_Burst phase exists, even if no
                    // ADT/1o packet was found, and it is given the full captured message list
                    // rather than the phase's own messages.
                    var lstsameSRQpkt = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.PTx_SRQ_gp_pkt);
                    QIMsg ilegal_SRQgp_pkt = null;
                    foreach (var item in lstsameSRQpkt)
                    {
                        var SRQ_GP_decodedele = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.SRQ_GP);
                        // The loop stops at the first packet whose decoded SRQ_GP element equals
                        // 1; only that packet's time and index are reported.
                        if (SRQ_GP_decodedele.DecodedVal == 1)
                        {
                            ilegal_SRQgp_pkt = item;
                            tc_Check_SRQpkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(ilegal_SRQgp_pkt.dStartTime, Units.MILLI));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tc_Check_SRQpkt, ilegal_SRQgp_pkt.GlobalPktIndex, ilegal_SRQgp_pkt.dStartTime);
                            break;
                        }
                    }
                    // A matching SRQ/GP packet makes this sub-result NotTested. With none,
                    // Needs_Review is recorded along with the note that SRQ/GP was replaced by
                    // ADT.
                    if (ilegal_SRQgp_pkt != null)
                        tc_Check_SRQpkt.UpdateTestResult(TestResult.NotTested);
                    else
                    {
                        tc_Check_SRQpkt.UpdateTestResult(TestResult.Needs_Review);
                        tc_Check_SRQpkt.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(tc_Check_SRQpkt);
                }
                else
                {
                    tc_AUXPKT1.UpdateTestResult(TestResult.NotTested);
                    tc_AUXPKT1.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/1o packet ,Verify the setup and rerun");
                    qITest.AddTest(tc_AUXPKT1);
                }
            }
            catch (Exception ex)
            {
                // Only the error is logged; the method still returns normally, keeping the
                // sub-results added so far.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorOnly, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return _isvalidatedretval;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Builds the status expectation passed to waitforvalidMsgs: one element expecting an
        /// ADT/1o data packet, checked by Packet_Name, with the arguments false and 1, plus texts
        /// for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstfwassersions = new List<StatusMessageElement>();
            StatusMessageElement asserobj1 = new StatusMessageElement(
        MsgType.PTx_ADT_1o_data_pkt, false, 1, MsgDecodedEnum.Packet_Name);
            asserobj1.strReceivedExpData = "Tester sent ADT/1o data packet.";
            asserobj1.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            lstfwassersions.Add(asserobj1);

            return new StatusMessage(lstfwassersions, 1);
        }
        #endregion

    }
}

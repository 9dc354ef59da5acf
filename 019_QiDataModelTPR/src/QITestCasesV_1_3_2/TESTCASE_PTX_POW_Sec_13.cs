/*
 * Two tester test cases for a transmitter under test each run a capture session and then grade the
 * captured packet exchange against response-timing limits. Both classes use the same call order.
 * ExecuteTestcase opens the tester service, starts the scenario, prompts the operator, waits on
 * the expectations built by AddStatusMsgs, and stores the captured messages as a validation
 * helper. ValidateTest then reads the first stored helper and adds sub-results to the test case's
 * result object. The first class pairs power-control-hold packets with their replies and times
 * each reply; the second finds an end-power-transfer packet and times its reply.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

using PelvoTec;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Runs the TD_8_4_32 scenario and checks that the transmitter reaches power transfer and
    /// answers power-control-hold packets within the response window. Sub-result labels switch to
    /// TD_8_4_33 in the e_FC1_5 and e_FC2_5 application modes. Captured messages flow from
    /// ExecuteTestcase into qIvalidationhelpers, and ValidateTest reads only the first entry, so
    /// running ExecuteTestcase twice on one instance adds a helper that is never graded.
    /// </summary>
    class TD_8_4_32_TEST_PTX_CPX_POW_S13_TIM_001 : QiDataModelTPR.iTestCase
    {
        #region iTestCase

        /// <summary>
        /// Carries the test id, the selection flag and the result object; ExecuteTestcase and
        /// ValidateTest both dereference it, so it must be assigned before either is called.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        /// <summary>
        /// ExecuteTestcase adds one entry per selected run; an empty list makes ValidateTest report
        /// NotTested.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_32_TEST_PTX_CPX_POW_S13_TIM_001()
        {
            // The comm object is fetched here, but the public ObjComm setter lets a caller replace
            // it before execution.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            // Stays false on every path; the outcome is carried by testCase.TestResultObject.
            bool ReturnResult = false;
            // The service is started before the selection check and stopped after it, so a
            // deselected test still opens and closes the service but captures nothing.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // In e_FC1_5 mode the scenario starts with an extra payload: an enum-derived byte
                // list with two bytes appended. Other modes use the shorter StartTestCase_V_1_3
                // overload.
                if (QIHelper.QIAppmode == QIAppMode.e_FC1_5)
                {
                    List<byte> lstdata = new List<byte>();
                    lstdata = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ePTxCxPwDemRpD0ResWaitTimeXmitAgain,-1);
                    lstdata.Add(0x03);
                    lstdata.Add(0x00);                    
                    ObjComm.StartTestCase_V_1_3(32, CoilType.eTX_DUT, SectionID.E13_TIM_001, false, true, lstdata, false, -1, true);
                    // Two operator prompts run in this order before the wait: first the reply
                    // action on the BSUT coil, then the send action on the transmitter coil.
                    ObjComm.Pol_UserInteractions(TestAction.eTX_BSUT_Reply_Power_Packets, CoilType.eRX_BSUT, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.eRX_BSUT_Send_Power_packets, CoilType.eTX_DUT, true, true);
                    // Waits against the four expectations from AddStatusMsgs, using a timeout
                    // taken from QITimingParameters. The captured messages are then wrapped with
                    // the transmitter coil type for ValidateTest.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eNotDefined, CoilType.eTX_DUT));
                }
                else
                {                    
                    // Same sequence as the e_FC1_5 branch but without the extra payload, so a
                    // change to one branch usually has to be repeated here.
                    ObjComm.StartTestCase_V_1_3(32, CoilType.eTX_DUT, SectionID.E13_TIM_001, false, true);
                    ObjComm.Pol_UserInteractions(TestAction.eTX_BSUT_Reply_Power_Packets, CoilType.eRX_BSUT, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.eRX_BSUT_Send_Power_packets, CoilType.eTX_DUT, true, true);
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eNotDefined, CoilType.eTX_DUT));
                }
            }
            // Runs whether or not the test was selected, closing the service opened above.
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ReturnResult;
        }

        public bool ValidateTest()
        {
            bool ReturnResult = false; 
            #region V_1_3_2_changes
            // ExecuteTestcase adds a helper only when the test was selected, so a deselected or
            // unrun test falls into the else branch.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured run is graded; the overload appends its sub-results to
                // TestResultObject.
                ReturnResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back through UpdateTestResult after the
                // overload has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
                
            #endregion
            return ReturnResult;
        }

        /// <summary>
        /// Builds two sub-results, one for reaching power transfer and one for reply timing.
        /// Request/reply pairs are sorted into three lists by the decoded eWithResponse value: 0
        /// comes from the power transfer phase, and 1 and 2 come from the ping phase before it. The
        /// first pair of each list is timed, then a second pair taken from one of them. Any
        /// exception is logged and swallowed, and sub-results already added are kept.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnResult = false;
            try
            {
                // The numbers passed with the labels are kept as given; in the FC modes both
                // labels are replaced with TD_8_4_33 wording.
                QITestResult pres = new QITestResult("TD_8_4_32 : Verify Power Transfer Phase", 1);
                QITestResult RPReceived = new QITestResult("TD_8_4_32 : Verify Response of RP packets", 2);
                if (QIHelper.QIAppmode == QIAppMode.e_FC2_5 || QIHelper.QIAppmode == QIAppMode.e_FC1_5)
                {
                    pres = new QITestResult("TD_8_4_33 : Verify Power Transfer Phase", 1);
                    RPReceived = new QITestResult("TD_8_4_33 : Verify Response of RP packets", 2);
                }
                // Looks for a power transfer phase that contains a power-control-hold message. If
                // none is found, only the NotTested phase result is added and no timing is
                // checked.
                QIPhaseControl  findQIPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.ePowerControlHold);
                if(findQIPhase != null)
                {
                    pres.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(pres);
                    // PTx holds the power-control-hold packets of the power transfer phase, and
                    // PPh those of the ping phase that precedes it by index.
                    List<QIMsg>  PTx =  ObjComm.objhelper.GetListOfSimilarPacketsinPhase(findQIPhase.qIMsgs,MsgType.ePowerControlHold);
                    QIPhaseControl findPreviousQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, findQIPhase.index);
                    List<QIMsg> PPh = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(findPreviousQIPhase.qIMsgs, MsgType.ePowerControlHold);
                    List<List<QIMsg>> LDRPDataMsg = new List<List<QIMsg>>();
                    List<List<QIMsg>> MDRPDataMsg = new List<List<QIMsg>>();
                    List<List<QIMsg>> ADRPDataMsg = new List<List<QIMsg>>();
                    QIProtocolTimeParams QIProtocolTimeParams;

                    // Each stored entry is a two-element list, request first and reply second.
                    // Packets whose reply cannot be located are dropped instead of being stored
                    // with a gap.
                    foreach (var item in PTx)
                    {
                        List<QIMsg> sent_rsp = new List<QIMsg>();
                        QIMsgElement QIwith_Return = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.eWithResponse);
                        // Only packets whose eWithResponse field decodes to 0 are paired here;
                        // values 1 and 2 are drawn from the ping phase list below.
                        if (QIwith_Return.DecodedVal == 0)
                        {
                            QIMsg qIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item, MsgDecodedEnum.eNotApplicable);
                            if (qIMsg != null)
                            {
                                sent_rsp.Add(item);
                                sent_rsp.Add(qIMsg);
                                LDRPDataMsg.Add(sent_rsp);
                                sent_rsp = new List<QIMsg>();
                            }
                        }
                    }

                    // Two passes over PPh split the ping phase packets by decoded value: 1 goes
                    // into MDRPDataMsg and 2 into ADRPDataMsg. A packet with any other value lands
                    // in neither list.
                    foreach (var item in PPh)
                    {
                        QIMsgElement QIwithDiscounting = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.eWithResponse);
                        if (QIwithDiscounting.DecodedVal == 1)
                        {
                            List<QIMsg> sent_rsp1 = new List<QIMsg>();
                            QIMsg qIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item, MsgDecodedEnum.eNotApplicable);
                            if (qIMsg != null)
                            {
                                sent_rsp1.Add(item);
                                sent_rsp1.Add(qIMsg);
                                MDRPDataMsg.Add(sent_rsp1);
                                sent_rsp1 = new List<QIMsg>();
                            }
                        }
                    }

                    foreach (var item in PPh)
                    {
                        QIMsgElement QIwithDiscounting = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.eWithResponse);
                        if (QIwithDiscounting.DecodedVal == 2)
                        {
                            List<QIMsg> sent_rsp2 = new List<QIMsg>();
                            QIMsg qIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, item, MsgDecodedEnum.eNotApplicable);
                            if (qIMsg != null)
                            {
                                sent_rsp2.Add(item);
                                sent_rsp2.Add(qIMsg);
                                ADRPDataMsg.Add(sent_rsp2);
                                sent_rsp2 = new List<QIMsg>();
                            }
                        }
                    }
                    // The timing limits come from a freshly built QIProtocolTimeParams, and all
                    // four checks below reuse the same duration variable.
                    QIProtocolTimeParams = new QIProtocolTimeParams();
                    double duration = 0;
                    // Times the first RP/0 pair as reply start minus request stop. For example, a
                    // request ending at 2.500 and a reply starting at 2.508 give 0.008, which
                    // passes only if it lies between t_Response_min and t_Response_max inclusive.
                    if (LDRPDataMsg.Count > 0)
                    {
                        QIMsg RPDataRsp = LDRPDataMsg[0][1];
                        if(RPDataRsp != null)
                        {
                            duration = RPDataRsp.dStartTime - LDRPDataMsg[0][0].dStopTime;
                            if (duration <= QIProtocolTimeParams.t_Response_max && duration >= QIProtocolTimeParams.t_Response_min)
                                RPReceived.UpdateTestResult(TestResult.PASS);
                            else
                                RPReceived.UpdateTestResult(TestResult.FAIL);
                            RPReceived.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + duration.FormatTime(Units.MILLI) + " at " + LDRPDataMsg[0][0].dStopTime.FormatTime());
                            RPReceived.UpdateTestDesc("Response received for RP/0 packet is " + RPDataRsp.msgType.ToString() + " at " + RPDataRsp.dStartTime.FormatTime());

                            // Records the reply packet's global index and start and stop times
                            // against the sub-result.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RPReceived, RPDataRsp.GlobalPktIndex, RPDataRsp.dStartTime, RPDataRsp.dStopTime);
                        }
                        else
                        {
                            RPReceived.UpdateTestResult(TestResult.NotTested);
                            RPReceived.UpdateTestDesc("No response received for RP/0 packet at " + LDRPDataMsg[0][0].dStartTime.FormatTime());
                        }
                    }
                    else
                    {
                        RPReceived.UpdateTestResult(TestResult.NotTested);
                        RPReceived.UpdateTestDesc("No RP/0 packet is sent .");
                    }

                    // The RP/1 and RP/2 blocks repeat the RP/0 logic on their own lists and write
                    // to the same RPReceived object, so each block calls UpdateTestResult on it in
                    // turn.
                    if (MDRPDataMsg.Count > 0)
                    {
                        QIMsg RPDataRsp = MDRPDataMsg[0][1];
                        if(RPDataRsp != null)
                        {
                            duration = RPDataRsp.dStartTime - MDRPDataMsg[0][0].dStopTime;
                            if (duration <= QIProtocolTimeParams.t_Response_max && duration >= QIProtocolTimeParams.t_Response_min)
                                RPReceived.UpdateTestResult(TestResult.PASS);
                            else
                                RPReceived.UpdateTestResult(TestResult.FAIL);
                            RPReceived.UpdateTestDesc("Measured response for RP/1 packet is " + duration.FormatTime(Units.MILLI) + " at " + MDRPDataMsg[0][0].dStopTime.FormatTime());
                            RPReceived.UpdateTestDesc("Response received for RP/1 packet is " + RPDataRsp.msgType.ToString() + " at " + RPDataRsp.dStartTime.FormatTime());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RPReceived, RPDataRsp.GlobalPktIndex, RPDataRsp.dStartTime, RPDataRsp.dStopTime);
                        }
                        else
                        {
                            RPReceived.UpdateTestResult(TestResult.NotTested);
                            RPReceived.UpdateTestDesc("No response received for RP/1 packet at " + MDRPDataMsg[0][0].dStartTime.FormatTime());
                        }
                    }
                    else
                    {
                        RPReceived.UpdateTestResult(TestResult.NotTested);
                        RPReceived.UpdateTestDesc("No RP/1 packet is sent .");
                    }

                    if (ADRPDataMsg.Count > 0)
                    {
                        QIMsg RPDataRsp = ADRPDataMsg[0][1];
                        if(RPDataRsp != null)
                        {
                            duration = RPDataRsp.dStartTime - ADRPDataMsg[0][0].dStopTime;
                            if (duration <= QIProtocolTimeParams.t_Response_max && duration >= QIProtocolTimeParams.t_Response_min)
                                RPReceived.UpdateTestResult(TestResult.PASS);
                            else
                                RPReceived.UpdateTestResult(TestResult.FAIL);
                            RPReceived.UpdateTestDesc("Measured response for RP/2 packet is " + duration.FormatTime(Units.MILLI) + " at " + ADRPDataMsg[0][0].dStopTime.FormatTime());
                            RPReceived.UpdateTestDesc("Response received for RP/2 packet is " + RPDataRsp.msgType.ToString() + " at " + RPDataRsp.dStartTime.FormatTime());

                            ModuleHelperTPR.Map_TestResult_Index_Timing(RPReceived, RPDataRsp.GlobalPktIndex, RPDataRsp.dStartTime, RPDataRsp.dStopTime);
                        }
                        else
                        {
                            RPReceived.UpdateTestResult(TestResult.NotTested);
                            RPReceived.UpdateTestDesc("No response received for RP/2 packet at " + ADRPDataMsg[0][0].dStartTime.FormatTime());
                        }
                    }
                    else
                    {
                        RPReceived.UpdateTestResult(TestResult.NotTested);
                        RPReceived.UpdateTestDesc("No RP/2 packet is sent .");
                    }

                    // Picks a second pair to time, taking index 1 of MDRPDataMsg first, then of
                    // ADRPDataMsg, then of LDRPDataMsg. For example, with one RP/1 pair and two
                    // RP/2 pairs it takes ADRPDataMsg[1]. If no list holds two pairs, it gets an
                    // empty list and reports NotTested.
                    List<QIMsg> lstLDRPDataMsg = MDRPDataMsg.Count > 1 ? MDRPDataMsg[1] : ADRPDataMsg.Count > 1 ? ADRPDataMsg[1] : LDRPDataMsg.Count > 1 ? LDRPDataMsg[1] : new List<QIMsg>();
                    if (lstLDRPDataMsg.Count > 0)
                    {
                        // Index 0 is the request and index 1 the reply, matching how the pairs
                        // were built above.
                        QIMsg RPDataRsp = lstLDRPDataMsg[1];
                        if (RPDataRsp != null)
                        {
                            duration = RPDataRsp.dStartTime - lstLDRPDataMsg[0].dStopTime;
                            if (duration <= QIProtocolTimeParams.t_Response_max && duration >= QIProtocolTimeParams.t_Response_min)
                                RPReceived.UpdateTestResult(TestResult.PASS);
                            else
                                RPReceived.UpdateTestResult(TestResult.FAIL);
                            RPReceived.UpdateTestDesc("Measured response for RP/2 packet is " + duration.FormatTime(Units.MILLI) + " at " + lstLDRPDataMsg[0].dStopTime.FormatTime());
                            RPReceived.UpdateTestDesc("Response received for RP/2 packet is " + RPDataRsp.msgType.ToString() + " at " + RPDataRsp.dStartTime.FormatTime());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(RPReceived, RPDataRsp.GlobalPktIndex, RPDataRsp.dStartTime, RPDataRsp.dStopTime);
                        }
                        else
                        {
                            RPReceived.UpdateTestResult(TestResult.NotTested);
                            RPReceived.UpdateTestDesc("No response received for RP/2 packet at " + lstLDRPDataMsg[0].dStartTime.FormatTime());
                        }
                    }
                    else
                    {
                        RPReceived.UpdateTestResult(TestResult.NotTested);
                        RPReceived.UpdateTestDesc("No RP/2 packet is sent .");
                    }
                    // RPReceived is added only in this branch, after all four checks have updated
                    // it.
                    qITest.AddTest(RPReceived);
                }
                else
                {
                    // Without a matching power transfer phase, the RPReceived sub-result is
                    // created but never added to qITest.
                    pres.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    pres.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(pres);
                }
            }
            catch (Exception e)
            {
                // Logged with the test id and not rethrown, so the method still returns false and
                // keeps any sub-results added before the failure.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + e);
            }
            return ReturnResult;
        }

        /// <summary>
        /// Builds the expectations that waitforvalidMsgs watches for: communication with the BSUT,
        /// then power-control-hold packets whose eWithResponse field decodes to 1, 2 and 0. Each
        /// element carries one message for the received state and one for the not-yet-received
        /// state. The 4 passed to StatusMessage matches the four elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmessageelements = new List<StatusMessageElement>();
            StatusMessageElement elem = new StatusMessageElement(MsgType.eCommiOP, false, 1, MsgDecodedEnum.eNotApplicable);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lststatusmessageelements.Add(elem);


            StatusMessageElement elem1 = new StatusMessageElement(MsgType.ePowerControlHold, false, 2, MsgDecodedEnum.eWithResponse, 1);
            elem1.strReceivedExpData = "Tester sent RP/1 data packet.";
            elem1.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";
            lststatusmessageelements.Add(elem1);

            StatusMessageElement elem2 = new StatusMessageElement(MsgType.ePowerControlHold, false, 2, MsgDecodedEnum.eWithResponse, 2);
            elem2.strReceivedExpData = "Tester sent RP/2 data packet.";
            elem2.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            lststatusmessageelements.Add(elem2);

            StatusMessageElement elem3 = new StatusMessageElement(MsgType.ePowerControlHold, false, 2, MsgDecodedEnum.eWithResponse, 0);
            elem3.strReceivedExpData = "Tester sent RP/0 data packet.";
            elem3.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            lststatusmessageelements.Add(elem3);
            StatusMessage StatusMessageObj = new StatusMessage(lststatusmessageelements, 4);
            return StatusMessageObj;
        }

    }

    /// <summary>
    /// Runs the TD_8_4_34 scenario and checks that an End_Power_Transfer packet with eEPTReason 0
    /// is seen and answered within the response window. Labels switch to TD_8_4_35 in the e_FC1_5
    /// and e_FC2_5 modes. It follows the same capture and grading order as the class above but has
    /// no mode-specific start payload.
    /// </summary>
    class TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_017 : QiDataModelTPR.iTestCase
    {
        #region iTestCase

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }
        #endregion

        QI_TesterCommCfg m_ObjComm = null;
        QiDataResultsModel.TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        public TD_8_4_34_TEST_PTX_CPX_POW_S13_TIM_017()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Unlike the first class, this passes 180 directly as the wait argument and has no e_FC1_5
        /// branch.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool ReturnResult = false;
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(34, CoilType.eTX_DUT, SectionID.E13_TIM_001, false, true);
                ObjComm.Pol_UserInteractions(TestAction.eTX_BSUT_Reply_Power_Packets, CoilType.eRX_BSUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.eRX_BSUT_Send_Power_packets, CoilType.eTX_DUT, true, true);
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.eNotDefined, CoilType.eTX_DUT));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return ReturnResult;
        }

        public bool ValidateTest()
        {
            bool ReturnResult = false;
            #region V_1_3_2_changes
            // Same gating as the first class: with no captured helper the whole test is NotTested,
            // otherwise only the first helper is graded.
            if (qIvalidationhelpers.Count > 0)
            {
                ReturnResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NotTested);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            #endregion
            return ReturnResult;
        }

        /// <summary>
        /// Locates the reporting phase expected to hold the end-power-transfer packet, finds that
        /// packet, then times the first reply to it. The reply sub-result is added only when the
        /// packet is found; the packet sub-result is added on every path that completes the phase
        /// search.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnResult = false;
            try
            {

                QITestResult LPof = new QITestResult("TD_8_4_34 : Verify SRQ/en packet", 2);
                QITestResult PofLPof = new QITestResult("TD_8_4_34 : Verify Responses SRQ/en packets", 3);
                if (QIHelper.QIAppmode == QIAppMode.e_FC2_5 || QIHelper.QIAppmode == QIAppMode.e_FC1_5)
                {
                    LPof = new QITestResult("TD_8_4_35 : Verify SRQ/en packet", 2);
                    PofLPof = new QITestResult("TD_8_4_35 : Verify Responses SRQ/en packets", 3);
                }
                // Finds the phase one of two ways. If a ping phase containing an eUnlimitedSleep
                // message exists, it takes the ePower_Transfer_reporting_1 phase before it by
                // index. Otherwise it searches directly for a reporting phase holding an
                // End_Power_Transfer message with eEPTReason 0.
                QIPhaseControl findQIPhase = null;
                QIPhaseControl qIPhase =    ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.eUnlimitedSleep);
                if (qIPhase != null)
                    findQIPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ePower_Transfer_reporting_1, qIPhase.index);
                else
                    findQIPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.ePower_Transfer_reporting_1, MsgType.End_Power_Transfer, 0, MsgDecodedEnum.eEPTReason);
                if (findQIPhase != null)
                {
                    // Within that phase, the End_Power_Transfer message whose eEPTReason decodes
                    // to 0 is required; a phase without one yields NotTested.
                    QIMsg LPMsg = ObjComm.objhelper.GetExpectedQIMessage(findQIPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.eEPTReason, 0);
                    if (LPMsg != null)
                    {
                        LPof.UpdateTestResult(TestResult.PASS);
                        LPof.UpdateTestDesc("SRQ/en packet is observed at " + LPMsg.dStartTime.FormatTime());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(LPof, LPMsg.GlobalPktIndex, LPMsg.dStartTime, LPMsg.dStopTime);
                        double duration = 0;
                        QIProtocolTimeParams QIProtocolTimeParams = new QIProtocolTimeParams();
                        // The reply is searched across all captured messages, not only the phase.
                        // The duration is reply start minus packet stop, and it passes when inside
                        // t_Response_min to t_Response_max inclusive; for example, a stop at 5.000
                        // and a start at 5.006 give 0.006.
                        QIMsg qIMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, LPMsg, MsgDecodedEnum.eNotApplicable);
                        if (qIMsg != null)
                        {
                            duration = qIMsg.dStartTime - LPMsg.dStopTime;
                            if (duration <= QIProtocolTimeParams.t_Response_max && duration >= QIProtocolTimeParams.t_Response_min)
                                PofLPof.UpdateTestResult(TestResult.PASS);
                            else
                                PofLPof.UpdateTestResult(TestResult.FAIL);
                            PofLPof.UpdateTestDesc("Measured T_response for SRQ/en packet is " + duration.FormatTime(Units.MILLI));
                            PofLPof.UpdateTestDesc("Response observed for SRQ/en packet at " + LPMsg.dStartTime.FormatTime() + " is " + qIMsg.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(PofLPof, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        }
                        else
                        {
                            PofLPof.UpdateTestResult(TestResult.NotTested);
                            PofLPof.UpdateTestDesc("No response observed for SRQ/en packet at " + LPMsg.dStartTime.FormatTime());
                        }
                        // On this path PofLPof is added to qITest before LPof.
                        qITest.AddTest(PofLPof);
                    }
                    else
                    {
                        LPof.UpdateTestResult(TestResult.NotTested);
                        LPof.UpdateTestDesc("Tester unable to send SRQ/en packet.");
                    }
                    qITest.AddTest(LPof);
                }
                else
                {
                    LPof.UpdateTestDesc("Tester unable to send SRQ/en packet.");
                    LPof.UpdateTestResult(TestResult.NotTested);
                    qITest.AddTest(LPof);
                }
            }
            catch (Exception e)
            {
                // Logged and swallowed as in the first class, so sub-results already added remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + e);
            }
            return ReturnResult;
        }

        /// <summary>
        /// A single expectation: an End_Power_Transfer packet matched on its Data field. The count
        /// of 1 passed to StatusMessage matches that one element.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststatusmessageelements = new List<StatusMessageElement>();

            StatusMessageElement elem = new StatusMessageElement(MsgType.End_Power_Transfer, false, 1, MsgDecodedEnum.Data);
            elem.strReceivedExpData = "Tester sent SRQ/en data packet.";
            elem.strNotreceivedExpData = "Tester yet to send SRQ/en data packet, please adjust the coil!";           
            lststatusmessageelements.Add(elem);

            StatusMessage StatusMessageObj = new StatusMessage(lststatusmessageelements, 1);
            return StatusMessageObj;
        }

    }

}

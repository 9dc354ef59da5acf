/*
 * Runs one power-check compliance case on a tester, then grades the captured traffic into a tree
 * of subtest results. ExecuteTestcase starts the capture service. When the case is selected it
 * drives the coil and phase steps, waits for the expected messages and stores one snapshot of them
 * in qIvalidationhelpers, then stops the capture. ValidateTest hands the first stored snapshot to
 * ValidateTest1, which checks a fixed chain: 5.5 V regulation, 250 mA and 500 mA load steps,
 * proprietary request/response pairs, authentication, an 11 V check and a 1300 mA load step. Each
 * step is gated on an earlier one, so a missing event ends its branch with a Warning and the later
 * subtests in it are never added. ExecuteTestcase must run before ValidateTest, and testCase must
 * be set before either.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QuavilorPPDEV2._0.PowerCheck
{
    public class TD_10_6_Power_Check_TX_POW_CTRL_TC1 : iTestCase
    {
        #region Private members
        /// <summary>
        /// Tester communication object. Every capture, tester action and message-lookup helper call
        /// goes through it, so any replacement through ObjComm must happen before ExecuteTestcase.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Snapshots of captured messages. ExecuteTestcase appends at most one per run and
        /// ValidateTest only reads index 0, so an instance reused for a second run would still
        /// grade its first snapshot.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion

        #region public members        
        /// <summary>
        /// Must be assigned before ExecuteTestcase or ValidateTest, since both read TestId and
        /// TestResultObject from it without a null check.
        /// </summary>
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        public TD_10_6_Power_Check_TX_POW_CTRL_TC1()
        {
            // Gets the shared comm configuration through its static factory. The list starts empty
            // so that ValidateTest can tell when a run captured nothing.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the whole run under TestId, so capture is stopped
        /// even when the case is not selected. In the selected branch the snapshot is taken before
        /// Stop_Service.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool tcResult = false;

            //Start service to capture the comm.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // Only a selected case drives the tester: start the case on coil A11, move the coil,
            // wait 500, wait for the phase change, then wait for valid messages with the
            // AddStatusMsgs prompts, bounded by the five-minute delay. An unselected case adds no
            // snapshot, and ValidateTest then reports the incomplete-capture Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                #region procedure implementation
                //start test case.
                ObjComm.startTestCaseZaldeTec(6, (CoilType.PrimaryCoilA11), SectionID_PPDE_2_0.Section_5_12, true);

                //Adjust the coil for the detection to be all time fulfilled.
                ObjComm.Pol_UserInteractions(TestAction.move, CoilType.PrimaryCoilDefault);

                //Wait for a predefined time to allow TPR to detect the BSS.
                ObjComm.WaitFor(500);

                //Wait till phase changes
                ObjComm.Pol_UserInteractions(TestAction.wait_for_phase_change, CoilType.PrimaryCoilA11);

                //Wait for predefined valid messages to be sent over the air
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Wraps the messages gathered so far with a default subtest value and coil A11.
                // ValidateTest1 reads QIPhaseControl and FWassersionMsgs from this object.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), CoilType.PrimaryCoilA11));
                #endregion
            }

            //Stop service to stop capturing comm.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return tcResult;
        }
        public bool ValidateTest()
        {
            bool tcResult = false;
            // Only the first snapshot is graded, and the parent result is refreshed with its own
            // TestResult after ValidateTest1 has added subtests. With no snapshot the whole case
            // becomes a Warning with a re-run hint and no subtests are added.
            if (qIvalidationhelpers.Count > 0)
            {
                //Find the first tc related to execution result
                tcResult = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]); testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning); testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return tcResult;
        }
        /// <summary>
        /// Records subtests into qITest in the order the checks run, using one snapshot's phase
        /// messages and firmware assertion messages. A missing event gives a Warning rather than a
        /// FAIL. In this method a FAIL is set directly only by the chip-signature check, the
        /// authentication status and the TD_10_6_18 voltage window; other results come from the
        /// helper calls that set them.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper) {
            bool tcResult = false;
            try
            {
                //Create test sec for first part.
                QITestResult Test_TD_10_6_1 = new QITestResult("TD_10_6 : Regulate to 5.5V", 1);
                // Each subtest gets a title and a number, and the numbers do not follow the
                // variable suffixes (Test_TD_10_6_2 gets 17, Test_TD_10_6_4 gets 2). Refer to
                // subtests by variable, not by number.
                QITestResult Test_TD_10_6_2 = new QITestResult("TD_10_6 : Switch load current to 250mA", 17);
                QITestResult Test_TD_10_6_3 = new QITestResult("TD_10_6 : Verify 10 consequent control error packets between Load", 18);
                QITestResult Test_TD_10_6_4 = new QITestResult("TD_10_6 : Switch load current to 500mA", 2);
                QITestResult Test_TD_10_6_5 = new QITestResult("TD_10_6 : Verify 10 consequent control error packets", 3);
                QITestResult Test_TD_10_6_6 = new QITestResult("TD_10_6 : Verify Request_PP_TX(0x28 0x0C 0x00)", 4);
                QITestResult Test_TD_10_6_7 = new QITestResult("TD_10_6 : Verify PP_TX(0x02 0x01)", 5);
                QITestResult Test_TD_10_6_8 = new QITestResult("TD_10_6 : Verify 10 consequent control error packets", 6);
                QITestResult Test_TD_10_6_9 = new QITestResult("TD_10_6 : Verify Request_PP_ID(0x28 0x01 0x00)", 7);
                QITestResult Test_TD_10_6_10 = new QITestResult("TD_10_6 : Verify PP_ID(0x01 0xB0)", 8);
                QITestResult Test_TD_10_6_11 = new QITestResult("TD_10_6 : Verify Authentication", 15);
                QITestResult Test_TD_10_6_12 = new QITestResult("TD_10_6 : Verify Chip Signature", 16);
                QITestResult Test_TD_10_6_13 = new QITestResult("TD_10_6 : Verify Request_PP_SET(0x28 0x06 0x69)", 9);
                QITestResult Test_TD_10_6_14 = new QITestResult("TD_10_6 : Verify PP_SET(0x0A 0x96)", 10);
                QITestResult Test_TD_10_6_15 = new QITestResult("TD_10_6 : Verify Rectified Voltage(V1)", 11);
                QITestResult Test_TD_10_6_16 = new QITestResult("TD_10_6 : Switch load current to 1300mA", 12);
                QITestResult Test_TD_10_6_17 = new QITestResult("TD_10_6 : Verify 10 consequent control error packets", 13);
                QITestResult Test_TD_10_6_18 = new QITestResult("TD_10_6 : Record the Rectified Voltage before and after applying load", 14);

                //Get QIPhase for which SA is based.
                QIPhaseControl qiPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.CDP_delay, MsgType.Proprietary, 6, MsgDecodedEnum.Proprietary_Request, false);
                // The phase is the CDP_delay phase that holds a proprietary request matched by the
                // value 6, the same value used later to find Request_PP_SET. If there is none,
                // TD_10_6_1 is the only subtest recorded, as a Warning.
                if (qiPhase != null)
                {
                    #region TD_10_6_1
                    //TD_10_6_1  11.1.6.1
                    ObjComm.objhelper.validateVR(Test_TD_10_6_1, qiPhase.qIMsgs, 5.5);
                    qITest.AddTest(Test_TD_10_6_1, true);
                    // All later checks hang on this PASS. Any other result leaves TD_10_6_1 as the
                    // only subtest added.
                    if (Test_TD_10_6_1.TestResult == TestResult.PASS)
                    {
                        #region TD_10_6_2
                        //sent load current of 250mA
                        AssersionMsg asr250_add = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);
                        if (asr250_add != null) 
                        {
                            Test_TD_10_6_2.UpdateTestResult(TestResult.PASS);
                            Test_TD_10_6_2.UpdateTestDesc("Tester applied 250mA load current at " + asr250_add.dStartTime.FormatTime(), -1);
                            // Ties the subtest to the assertion's packet index and its start and
                            // stop times, so the result points at that packet.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_2, asr250_add.GlobalPktIndex, asr250_add.dStartTime, asr250_add.dStopTime);
                            qITest.AddTest(Test_TD_10_6_2, true);

                            #region TD_10_6_3
                            //sent load current of 500mA
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);
                            // The fallback passes the bounds 490 and 510, that is 500 ± 10. For
                            // example, a 505 mA step is picked up here when no exact 500 mA
                            // message exists.
                            if (asr500mA == null)
                                asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500 - 10, 500 + 10);
                            if (asr500mA != null)
                            {
                                Test_TD_10_6_4.UpdateTestResult(TestResult.PASS);
                                Test_TD_10_6_4.UpdateTestDesc("Tester applied 500mA load current at " + asr500mA.dStartTime.FormatTime(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_4, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(Test_TD_10_6_4, true);

                                // The window is inclusive on message start times: CtrlError
                                // messages starting from the 250 mA start up to the 500 mA start.
                                // Only the count is checked, and ten or more passes.
                                List<QIMsg> lstCntrlFlteddur250_500_Msgs = qiPhase.qIMsgs.FindAll(x => (x.dStartTime >= asr250_add.dStartTime && x.dStartTime <= asr500mA.dStartTime && x.msgType == MsgType.CtrlError));
                                if (lstCntrlFlteddur250_500_Msgs.Count >= 10)
                                {
                                    //Table 95. SA. TD_10_6_3
                                    Test_TD_10_6_3.UpdateTestResult(TestResult.PASS);
                                    Test_TD_10_6_3.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA", -1);
                                    // The mapped span runs from the first listed message's start
                                    // to the last one's stop. FindAll keeps list order, so these
                                    // are the first and last matches in the captured list.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_3, lstCntrlFlteddur250_500_Msgs.First().GlobalPktIndex, lstCntrlFlteddur250_500_Msgs.First().dStartTime, lstCntrlFlteddur250_500_Msgs.Last().dStopTime);
                                    qITest.AddTest(Test_TD_10_6_3, true);
                                }
                                else
                                {
                                    // A short count is a Warning, and no timing is mapped because
                                    // the list may be empty.
                                    Test_TD_10_6_3.UpdateTestResult(TestResult.Warning);
                                    Test_TD_10_6_3.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA", -1);
                                    qITest.AddTest(Test_TD_10_6_3, true);
                                }

                                #region TD_10_6_4
                                // Declared outside the if so it exists for the whole region. It
                                // stays null when the request is missing.
                                QIMsg QI_Msg_280C = null;
                                //Table 95. SA. TD_10_6_4
                                QIMsg Prop280C = ObjComm.objhelper.GetExpectedQIMessage(qiPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.Proprietary_Request, 12);
                                if (Prop280C != null)
                                {
                                    //control error packets between 500mA and PP_TX.
                                    List<QIMsg> lstCntrlFlteddur500_PPTx = qiPhase.qIMsgs.FindAll(x => (x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= Prop280C.dStartTime && x.msgType == MsgType.CtrlError));
                                    if (lstCntrlFlteddur500_PPTx.Count >= 10)
                                    {
                                        Test_TD_10_6_5.UpdateTestResult(TestResult.PASS);
                                        Test_TD_10_6_5.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PP_TX", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_5, lstCntrlFlteddur500_PPTx.First().GlobalPktIndex, lstCntrlFlteddur500_PPTx.First().dStartTime, lstCntrlFlteddur500_PPTx.Last().dStopTime);
                                        qITest.AddTest(Test_TD_10_6_5, true);
                                    }
                                    else
                                    {
                                        Test_TD_10_6_5.UpdateTestResult(TestResult.Warning);
                                        Test_TD_10_6_5.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PP_TX", -1);
                                        qITest.AddTest(Test_TD_10_6_5, true);
                                    }
                                    //Table 95 SA. ProprietaryRequest_PPTX received.
                                    Test_TD_10_6_6.UpdateTestResult(TestResult.PASS);
                                    Test_TD_10_6_6.UpdateTestDesc("Tester sent Request_PP_TX at " + Prop280C.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_6, Prop280C.GlobalPktIndex, Prop280C.dStartTime, Prop280C.dStopTime);
                                    qITest.AddTest(Test_TD_10_6_6, true);

                                    //Table 912. Step 5.4-5.5
                                    QI_Msg_280C = ObjComm.objhelper.GetQImessageResponse_PPDE(qiPhase.qIMsgs, MsgType.Proprietary, Prop280C);
                                    if (QI_Msg_280C != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(QI_Msg_280C, MsgType.PP_TX, Test_TD_10_6_7, false);
                                        qITest.AddTest(Test_TD_10_6_7, true);
                                    }
                                    else
                                    {
                                        Test_TD_10_6_7.UpdateTestDesc("Response message for Request_PPTX was not found.", -1);
                                        Test_TD_10_6_7.UpdateTestResult(TestResult.Warning);
                                        qITest.AddTest(Test_TD_10_6_7, true);
                                    }
                            
                                }
                                else
                                {
                                    // Without this request, TD_10_6_5 and TD_10_6_7 are never
                                    // added. The PP_ID part below still runs, because it sits
                                    // outside this if.
                                    Test_TD_10_6_6.UpdateTestResult(TestResult.Warning);
                                    Test_TD_10_6_6.UpdateTestDesc("Tester failed to Request_PP_TX packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(Test_TD_10_6_6, true);
                                }                                
                                #endregion

                                #region TD_10_6_8
                                QIMsg QI_Msg_2801 = null;
                                //Table 95. SA. TD_10_6_8
                                QIMsg Prop2801 = ObjComm.objhelper.GetExpectedQIMessage(qiPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.Proprietary_Request, 1);
                                if (Prop2801 != null)
                                {
                                    //control error packets between PP_TX and PP_ID.
                                    List<QIMsg> lstCntrlFlteddur_PPTX_PPID = Prop280C == null ? new List<QIMsg>() : qiPhase.qIMsgs.FindAll(x => (x.dStartTime >= Prop280C.dStartTime && x.dStartTime <= Prop2801.dStartTime && x.msgType == MsgType.CtrlError));
                                    if (lstCntrlFlteddur_PPTX_PPID.Count >= 10)
                                    {
                                        Test_TD_10_6_8.UpdateTestResult(TestResult.PASS);
                                        Test_TD_10_6_8.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_8, lstCntrlFlteddur_PPTX_PPID.First().GlobalPktIndex, lstCntrlFlteddur_PPTX_PPID.First().dStartTime, lstCntrlFlteddur_PPTX_PPID.Last().dStopTime);
                                        qITest.AddTest(Test_TD_10_6_8, true);
                                    }
                                    else
                                    {
                                        Test_TD_10_6_8.UpdateTestResult(TestResult.Warning);
                                        Test_TD_10_6_8.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                        qITest.AddTest(Test_TD_10_6_8, true);
                                    }

                                    //Table 95 SA. ProprietaryRequest_PPID
                                    Test_TD_10_6_9.UpdateTestResult(TestResult.PASS);
                                    Test_TD_10_6_9.UpdateTestDesc("Tester sent Request_PP_ID at " + Prop2801.dStartTime.FormatTime(), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_9, Prop2801.GlobalPktIndex, Prop2801.dStartTime, Prop2801.dStopTime);
                                    qITest.AddTest(Test_TD_10_6_9, true);

                                    // Same response lookup as for PP_TX. Verify_PPDE_2_0_Response
                                    // sets TD_10_6_10 for a PP_ID response.
                                    QI_Msg_2801 = ObjComm.objhelper.GetQImessageResponse_PPDE(qiPhase.qIMsgs, MsgType.Proprietary, Prop2801);
                                    if (QI_Msg_2801 != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(QI_Msg_2801, MsgType.PP_ID, Test_TD_10_6_10, false);
                                        qITest.AddTest(Test_TD_10_6_10, true);
                                    }
                                    else
                                    {
                                        Test_TD_10_6_10.UpdateTestDesc("Response message for Request_PPID was not found.", -1);
                                        Test_TD_10_6_10.UpdateTestResult(TestResult.Warning);
                                        qITest.AddTest(Test_TD_10_6_10, true);
                                    }

                                    #region Authentication Part
                                    //TD_10_6_12
                                    AuthMsg Key_Response_Msgs = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.KEY_RESPONSE, 0, false);
                                    if (Key_Response_Msgs != null)
                                    {
                                        CertificateEngine certificateEngine = new CertificateEngine();
                                        // A key response with no elements is a FAIL, not a
                                        // Warning, since the message itself was found.
                                        if (Key_Response_Msgs.msgElements.Count > 0)
                                        {
                                            // The chip signature is checked from three payloads of
                                            // the key response: key data, R and S. A false result
                                            // is a FAIL.
                                            if (certificateEngine.VerifyQuavilorChipSignature(Key_Response_Msgs.msgElements.GetMsgElement(MsgDecodedEnum.Auth_Key_Data).PayloadBytes,
                                                                                              Key_Response_Msgs.msgElements.GetMsgElement(MsgDecodedEnum.Chip_Signature_R).PayloadBytes,
                                                                                              Key_Response_Msgs.msgElements.GetMsgElement(MsgDecodedEnum.Chip_Signature_S).PayloadBytes))
                                            {
                                                Test_TD_10_6_12.UpdateTestResult(TestResult.PASS);
                                                // Timing is mapped to the first underlying message
                                                // of the key response only.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_12, Key_Response_Msgs.QiMsgs.First().GlobalPktIndex, Key_Response_Msgs.QiMsgs.First().dStartTime, Key_Response_Msgs.QiMsgs.First().dStopTime);
                                                Test_TD_10_6_12.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid", -1);
                                                qITest.AddTest(Test_TD_10_6_12, true);
                                            }
                                            else
                                            {
                                                Test_TD_10_6_12.UpdateTestResult(TestResult.FAIL);
                                                Test_TD_10_6_12.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                qITest.AddTest(Test_TD_10_6_12, true);
                                            }
                                        }
                                        else
                                        {
                                            Test_TD_10_6_12.UpdateTestResult(TestResult.FAIL);
                                            Test_TD_10_6_12.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                            qITest.AddTest(Test_TD_10_6_12, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_TD_10_6_12.UpdateTestResult(TestResult.Warning);
                                        Test_TD_10_6_12.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.", -1);
                                        qITest.AddTest(Test_TD_10_6_12, true);
                                    }

                                    //TD_10_6_11
                                    AssersionMsg cert_chg_rsp = qIvalidationhelper.FWassersionMsgs.Find(x => (x.AuthPktType == Auth_Pkt_Type.Cert_chlg_Rsp));
                                    if (cert_chg_rsp != null)
                                    {
                                        // The type test repeats the Find condition, so the outcome
                                        // rests on AuthStat: Authentication_Successful passes and
                                        // any other status fails.
                                        if (cert_chg_rsp.AuthPktType == Auth_Pkt_Type.Cert_chlg_Rsp &&
                                            cert_chg_rsp.AuthStat == Auth_Status.Authentication_Successful)
                                        {
                                            Test_TD_10_6_11.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_11, cert_chg_rsp.GlobalPktIndex, cert_chg_rsp.dStartTime, cert_chg_rsp.dStopTime);
                                            Test_TD_10_6_11.UpdateTestDesc("Signature found in the Authentication sequence was Valid", -1);
                                            qITest.AddTest(Test_TD_10_6_11, true);
                                        }
                                        else
                                        {
                                            Test_TD_10_6_11.UpdateTestResult(TestResult.FAIL);
                                            Test_TD_10_6_11.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.", -1);
                                            qITest.AddTest(Test_TD_10_6_11, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_TD_10_6_11.UpdateTestResult(TestResult.Warning);
                                        Test_TD_10_6_11.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun", -1);
                                        qITest.AddTest(Test_TD_10_6_11, true);
                                    }
                                    #endregion

                                    #region TD_10_6_14

                                    //Table 95. SA. TD_10_6_14
                                    QIMsg PP_SET_Resp_1206 = null;
                                    // Finds the request matched by 6, reported as Request_PP_SET.
                                    // Its time is formatted with Units.NANO here, unlike most
                                    // other steps.
                                    QIMsg PP_SET_Req_1206 = ObjComm.objhelper.GetExpectedQIMessage(qiPhase.qIMsgs, MsgType.Proprietary, MsgDecodedEnum.Proprietary_Request, 6);
                                    if (PP_SET_Req_1206 != null)
                                    {
                                        Test_TD_10_6_13.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_13, PP_SET_Req_1206.GlobalPktIndex, PP_SET_Req_1206.dStartTime, PP_SET_Req_1206.dStopTime);
                                        Test_TD_10_6_13.UpdateTestDesc("Tester sent Request_PP_SET message at " + PP_SET_Req_1206.dStartTime.FormatTime(Units.NANO), -1);
                                        qITest.AddTest(Test_TD_10_6_13, true);

                                        //Check for the response.
                                        PP_SET_Resp_1206 = ObjComm.objhelper.GetQImessageResponse_PPDE(qiPhase.qIMsgs, MsgType.Proprietary, PP_SET_Req_1206);
                                        if (PP_SET_Resp_1206 != null)
                                        {
                                            // Verify_PPDE_2_0_Response sets TD_10_6_14's result
                                            // for a PP_SET response. The 11 V and 1300 mA checks
                                            // run only when this response was found.
                                            ObjComm.objhelper.Verify_PPDE_2_0_Response(PP_SET_Resp_1206, MsgType.PP_SET, Test_TD_10_6_14, false);
                                            qITest.AddTest(Test_TD_10_6_14, true);

                                            //Table 95. SA. TD_10_6_15
                                            int expectedVolt_mv = 11000;
                                            // Takes the first assertion whose numeric type is 4091
                                            // and whose description contains "11000". Without one,
                                            // TD_10_6_15 is a Warning and the 1300 mA part is
                                            // skipped.
                                            AssersionMsg PTxPwrCtrlMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4091 && x.MsgDesc.Contains(expectedVolt_mv.ToString()));
                                            if (PTxPwrCtrlMsg != null)
                                            {
                                                #region TD_10_6_15
                                                // Averages recorded data with the arguments 2, start
                                                // + 0.100 and 2, and only reports the result.
                                                // TD_10_6_15 is a PASS once the assertion is found,
                                                // whatever value is measured.
                                                FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (PTxPwrCtrlMsg.dStartTime + 0.100), 2, out double startTime, out double avgRecoded_V1);
                                                Test_TD_10_6_15.UpdateTestResult(TestResult.PASS);
                                                Test_TD_10_6_15.UpdateTestDesc("TPR voltage is regulated to 11V, Measured value is: " + avgRecoded_V1.FormatVolt(Units.VOLTS, 3) + ", measured at: " + PTxPwrCtrlMsg.dStartTime.FormatTime(),-1);
                                                #endregion

                                                #region TD_10_6_16
                                                //Table 95. SA. TD_10_6_16
                                                AssersionMsg asr1300mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1300);
                                                // The fallback passes the bounds 1274 and 1326, that
                                                // is 1300 ± 26 (2 %). For example, a 1290 mA step is
                                                // picked up here.
                                                if (asr1300mA == null)
                                                    asr1300mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 1300 - 26, 1300 + 26);
                                                if (asr1300mA != null)
                                                {
                                                    Test_TD_10_6_16.UpdateTestDesc("Tester applied 1300mA load current at " + asr1300mA.dStartTime.FormatTime(), -1);
                                                    Test_TD_10_6_16.UpdateTestResult(TestResult.PASS);
                                                    qITest.AddTest(Test_TD_10_6_16, true);

                                                    //Table 95. SA. TD_10_6_17
                                                    //Control error packets after applying 1300mA.
                                                    List<QIMsg> lstCntrlFlteddur1300 = qiPhase.qIMsgs.FindAll(x => (x.dStartTime >= asr1300mA.dStartTime && x.msgType == MsgType.CtrlError));
                                                    // TD_10_6_18 is graded only when this count reaches
                                                    // ten. A short count adds TD_10_6_17 as a Warning
                                                    // and TD_10_6_18 is never added.
                                                    if (lstCntrlFlteddur1300.Count() >= 10)
                                                    {                                                        
                                                        Test_TD_10_6_17.UpdateTestResult(TestResult.PASS);
                                                        Test_TD_10_6_17.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PP_TX", -1);
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_TD_10_6_17, lstCntrlFlteddur1300.First().GlobalPktIndex, lstCntrlFlteddur1300.First().dStartTime, lstCntrlFlteddur1300.Last().dStopTime);
                                                        qITest.AddTest(Test_TD_10_6_17, true);

                                                        //Table 95. SA. TD_10_6_18
                                                        double avgRecoded_before_least_VMIN1_DELTA_TIME = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr1300mA.dStartTime - 10, 0.1, "");
                                                        double avgRecoded_after_least_VMIN1_DELTA_TIME = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, asr1300mA.dStartTime + 10, 0.1, "");
                                                        // Both readings must lie in 10.45..11.55 inclusive,
                                                        // that is 11 ± 0.55 (5 %). For example, before =
                                                        // 10.98 and after = 10.40 gives a FAIL, because the
                                                        // second reading is below 10.45.
                                                        if ((avgRecoded_before_least_VMIN1_DELTA_TIME >= 10.45 && avgRecoded_before_least_VMIN1_DELTA_TIME <= 11.55) && (avgRecoded_after_least_VMIN1_DELTA_TIME >= 10.45 && avgRecoded_after_least_VMIN1_DELTA_TIME <= 11.55))
                                                            Test_TD_10_6_18.UpdateTestResult(TestResult.PASS);
                                                        else
                                                            Test_TD_10_6_18.UpdateTestResult(TestResult.FAIL);

                                                        // Each description line reports one reading with its
                                                        // limit and its sample time, formatted with
                                                        // Units.NANO.
                                                        Test_TD_10_6_18.UpdateTestDesc("Recorded voltage 10s before applying 1300mA is = " + avgRecoded_before_least_VMIN1_DELTA_TIME.FormatVolt(Units.mV, 3) + "Limit[10.45V ~ 11.55V], Measured at " + (asr1300mA.dStartTime- 10).FormatTime(Units.NANO), -1);
                                                        Test_TD_10_6_18.UpdateTestDesc("Recorded voltage 10s after applying 1300mA is = " + avgRecoded_after_least_VMIN1_DELTA_TIME.FormatVolt(Units.mV, 3) + "Limit[10.45V ~ 11.55V], Measured at " + (asr1300mA.dStartTime + 10).FormatTime(Units.NANO), -1);
                                                        qITest.AddTest(Test_TD_10_6_18, true);
                                                    }
                                                    else
                                                    {
                                                        Test_TD_10_6_17.UpdateTestResult(TestResult.Warning);
                                                        Test_TD_10_6_17.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PP_TX", -1);
                                                        qITest.AddTest(Test_TD_10_6_17, true);
                                                    }
                                                }
                                                else
                                                {
                                                    Test_TD_10_6_16.UpdateTestDesc("Tester failed to apply 1300mA load current, verify the setup and rerun.", -1);
                                                    Test_TD_10_6_16.UpdateTestResult(TestResult.Warning);
                                                    qITest.AddTest(Test_TD_10_6_16, true);
                                                }
                                                #endregion
                                            }
                                            else
                                            {
                                                Test_TD_10_6_15.UpdateTestResult(TestResult.Warning);
                                                Test_TD_10_6_15.UpdateTestDesc("TPR voltage is not regulated to 11V, verify the setup and rerun.", -1);                                                
                                            }
                                            // TD_10_6_15 is added here, after the 1300 mA
                                            // subtests, so in qITest it follows TD_10_6_16 to
                                            // TD_10_6_18 whenever those ran.
                                            qITest.AddTest(Test_TD_10_6_15, true);
                                            
                                        }
                                        else
                                        {
                                            Test_TD_10_6_14.UpdateTestDesc("Response message PP_SET was not found.", -1);
                                            Test_TD_10_6_14.UpdateTestResult(TestResult.Warning);
                                            qITest.AddTest(Test_TD_10_6_14, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_TD_10_6_13.UpdateTestDesc("Tester failed to initiate Request_PP_SET.", -1);
                                        Test_TD_10_6_13.UpdateTestResult(TestResult.Warning);
                                        qITest.AddTest(Test_TD_10_6_13, true);
                                    }
                                    #endregion
                                }
                                else
                                {
                                    Test_TD_10_6_9.UpdateTestResult(TestResult.Warning);
                                    Test_TD_10_6_9.UpdateTestDesc("Tester failed to send Request_PP_ID packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(Test_TD_10_6_9, true);                                    
                                }                                
                                #endregion
                            }
                            else 
                            {
                                Test_TD_10_6_4.UpdateTestResult(TestResult.Warning);
                                Test_TD_10_6_4.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                                qITest.AddTest(Test_TD_10_6_4, true); 
                            }
                            #endregion
                        }
                        else
                        {
                            Test_TD_10_6_2.UpdateTestResult(TestResult.Warning);
                            Test_TD_10_6_2.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(Test_TD_10_6_2, true);
                        }
                        #endregion
                    }
                    #endregion
                }
                else
                {
                    Test_TD_10_6_1.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.", -1);
                    Test_TD_10_6_1.UpdateTestResult(TestResult.Warning);
                    qITest.AddTest(Test_TD_10_6_1, true);
                }
            }
            catch (Exception Ex)
            {
                // Any exception ends grading at that point. Subtests already added stay, later
                // ones are missing, the error is only logged with the test id, and tcResult stays
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex.ToString());
            }
            return tcResult;
        }
        #region Status Messages
        /// <summary>
        /// Builds the two prompts that waitforvalidMsgs shows while waiting: CtrlError first, then
        /// a proprietary message tagged 2, each with a received text and a not-received text. The
        /// StatusMessage is created from this list with 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> pendingMsgs = new List<StatusMessageElement>();

            StatusMessageElement pendingMsg = new StatusMessageElement(MsgType.CtrlError, false);
            pendingMsg.strReceivedExpData = "Tester established communication with BSUT.";
            pendingMsg.strNotreceivedExpData = "Tester yet to establish communication, please adjust the coil!";
            pendingMsgs.Add(pendingMsg);

            pendingMsg = new StatusMessageElement(MsgType.Proprietary, false, 2);
            pendingMsg.strReceivedExpData = "Tester sent Proprietary 0x28 data packet.";
            pendingMsg.strNotreceivedExpData = "Tester yet to send Proprietary 0x28 data packet, please adjust the coil!";
            pendingMsgs.Add(pendingMsg);

            return new StatusMessage(pendingMsgs, 2);

        }
        #endregion
    }
}

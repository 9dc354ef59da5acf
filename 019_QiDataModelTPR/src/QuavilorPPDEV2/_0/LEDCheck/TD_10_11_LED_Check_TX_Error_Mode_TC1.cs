/*
 * Runs one LED-check test case against a transmitter under test, then grades the captured traffic.
 * ExecuteTestcase asks the operator whether the transmitter has an LED indication. Only on Yes
 * does it start the tester session, update output voltage and load, wait for the message stream,
 * and store the captured messages as a single entry of qIvalidationhelpers. ValidateTest hands
 * that entry to ValidateTest1, which walks a chain of checks: voltage regulation, the 250mA and
 * 500mA load steps, control-error runs between events, three request/response pairs,
 * authentication, end of power transfer and the operator's LED answer. Most checks are nested
 * under an earlier message being found, so a missing event stops every sub-result below it from
 * being added.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.QuavilorPPDEV2._0.LEDCheck
{
    /// <summary>
    /// The engine creates this class through reflection by matching its name to the test's enum
    /// value, sets ObjComm and testCase, then calls ExecuteTestcase and ValidateTest on the same
    /// instance. The captured messages and resAfterEPT carry state from the first call to the
    /// second.
    /// </summary>
    public class TD_10_11_LED_Check_TX_Error_Mode_TC1 : iTestCase
    {
        /// <summary>
        /// Shared tester connection; the constructor fills it from GetTesterCommCfgObject, and the
        /// engine assigns it again through ObjComm before running.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase adds at most one entry per run, and ValidateTest
        /// reads only index 0.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>Sub-test indexes of this test's results, in the order ValidateTest1 reports them.</summary>
        enum TestList
        {
            /// <summary>
            /// Numbering starts at 1, so the sixteen values run from 1 to 16, and each is the index
            /// given to one QITestResult in ValidateTest1.
            /// </summary>
            Regulate_to_55V = 1, Switch_Load_Current_to_250mA, Verify_10_consequent_Control_error_packets_250_500,
            Switch_Load_Current_to_500mA, Verify_10_consequent_Control_error_packets, Verify_Request_PP_TX, Verify_PP_TX,
            Verify_10_consequent_Control_error_packets_, Verify_Request_PP_ID, Verify_PP_ID, Verify_Authentication,
            Verify_ChipSignature, Verify_PPSET, Verify_PP_SET, Verify_EPT_if, Verify_LED_Indication
        }
        /// <summary>
        /// Set only through the out parameter of waitforvalidMsgs_PPDE_2_0_TC5_10 in
        /// ExecuteTestcase. It stays None when the operator answers No to the first question,
        /// because the wait is then never called, and ValidateTest1 passes the LED sub-test only
        /// when it is Yes.
        /// </summary>
        public DialogResult resAfterEPT = DialogResult.None;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get => _qivalidation;
            set => _qivalidation = value;
        }

        public TD_10_11_LED_Check_TX_Error_Mode_TC1()
        {
            // The connection is fetched here so the object is usable even before the engine
            // assigns ObjComm.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Start_Service and Stop_Service bracket the run on every normal path, whether or not the
        /// test is selected or the operator answers Yes.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            // An unselected test captures nothing, so a later ValidateTest finds no captured set
            // and records FAIL.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The operator's answer gates the whole capture; on No, nothing is driven or
                // stored for this test.
                var res = FWAppObj.FWHost.ShowMessage("Does PTx has LED indication ?", "", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk, System.Windows.Forms.MessageBoxDefaultButton.Button1);
                if (res == DialogResult.Yes)
                {
                    // Two bytes, each 2, passed as the capability list with the
                    // SID_01_PowerSourceCapabilities section when the tester session starts.
                    List<byte> caps = new List<byte>();
                    caps.Add(2);
                    caps.Add(2);
                    ObjComm.startTestCaseZaldeTec(4, CoilType.Quavilor_3a, SectionID_PPDE_2_0.SID_01_PowerSourceCapabilities, true, true, true, caps);
                    ObjComm.Pol_UserInteractions(TestAction.Update_Vout, CoilType.WPC_V1_TX1, true, true);
                    // Pause between the voltage update and the load update so the two actions are
                    // not issued back to back.
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Update_Load, CoilType.Quavilor_3a, true, true);
                    // Waits for the message stream using the count 10, the _5_MinutesDelay timing
                    // value, the firmware update count and the signal-strength status built by
                    // AddStatusMsgs. The operator's answer after end of power transfer comes back
                    // in resAfterEPT.
                    ObjComm.waitforvalidMsgs_PPDE_2_0_TC5_10(10, ObjComm.QITimingParameters._5_MinutesDelay, out resAfterEPT, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Snapshots the captured messages into one helper with no compliance subtest;
                    // ValidateTest later reads it back as index 0.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Quavilor_3a));
                }
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bRet;
        }

        /// <summary>
        /// Only the first captured set is graded. After ValidateTest1 has added its sub-results,
        /// the result object's current TestResult is passed back through UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool bRet = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when nothing was captured (test not selected, operator answered No, or
                // ExecuteTestcase not run), and reported as FAIL with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return bRet;
        }

        /// <summary>
        /// All sixteen sub-results are built up front, but each is added to qITest only when the
        /// chain of checks reaches it, so unreached entries never appear. Any exception is logged
        /// by the catch below, and the sub-results added before it stay in place.
        /// </summary>
        public bool ValidateTest1(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {
                // Each sub-result carries display text and its TestList index; the text is only
                // shown and plays no part in matching messages.
                QiDataResultsModel.QITestResult Test_Regulate_To_55V = new QiDataResultsModel.QITestResult("TD_10_11 : Regulate to 5.5V", (int)TestList.Regulate_to_55V);
                QiDataResultsModel.QITestResult Test_Switch_Load_Current_250mA = new QiDataResultsModel.QITestResult("TD_10_11 : Switch load current to 250mA", (int)TestList.Switch_Load_Current_to_250mA);
                QITestResult Test_Verify_10_consequent_Control_error_packets_250_500 = new QITestResult("TD_10_11 : Verify 10 consequent control error packets between Load", (int)TestList.Verify_10_consequent_Control_error_packets_250_500);
                QiDataResultsModel.QITestResult Test_Switch_Load_Current_500mA = new QiDataResultsModel.QITestResult("TD_10_11 : Switch load current to 500mA", (int)TestList.Switch_Load_Current_to_500mA);

                QiDataResultsModel.QITestResult Test_Verify_10_consequent_Control_error_packets = new QiDataResultsModel.QITestResult("TD_10_11 : Verify 10 consequent control error packets", (int)TestList.Verify_10_consequent_Control_error_packets); ;
                QiDataResultsModel.QITestResult Test_Verify_Request_PP_TX = new QiDataResultsModel.QITestResult("TD_10_11 : Verify Request_PP_TX(0x28 0x0C 0x00)", (int)TestList.Verify_Request_PP_TX);
                QiDataResultsModel.QITestResult Test_Verify_PP_TX = new QiDataResultsModel.QITestResult("TD_10_11 : Verify PP_TX(0x02 0x01)", (int)TestList.Verify_PP_TX);

                QiDataResultsModel.QITestResult Test_Verify_10_consequent_Control_error_packets_ = new QiDataResultsModel.QITestResult("TD_10_11 : Verify 10 consequent control error packets", (int)TestList.Verify_10_consequent_Control_error_packets_);
                QiDataResultsModel.QITestResult Test_Verify_Request_PP_ID = new QiDataResultsModel.QITestResult("TD_10_11 : Verify Request_PP_ID(0x28 0x01 0x00)", (int)TestList.Verify_Request_PP_ID);
                QiDataResultsModel.QITestResult Test_Verify_PP_ID = new QiDataResultsModel.QITestResult("TD_10_11 : Verify PP_ID(0x01 0xB0)", (int)TestList.Verify_PP_ID);

                QITestResult Test_Verify_Authentication = new QITestResult("TD_10_11 : Verify Authentication", (int)TestList.Verify_Authentication);
                QITestResult Test_Verify_ChipSignature = new QITestResult("TD_10_11 : Verify Chip Signature", (int)TestList.Verify_ChipSignature);

                QiDataResultsModel.QITestResult Test_Verify_Request_PP_SET = new QiDataResultsModel.QITestResult("TD_10_11 : Verify Request_PP_SET(0x28 0x06 0x69)", (int)TestList.Verify_PPSET);
                QiDataResultsModel.QITestResult Test_Verify_PP_SET = new QiDataResultsModel.QITestResult("TD_10_11 : Verify PP_SET(0x0A 0x96)", (int)TestList.Verify_PP_SET);

                QITestResult Test_Verify_EPT_if = new QITestResult("TD_10_11 : Verify End_Power_Transfer/if packet", (int)TestList.Verify_EPT_if);
                QITestResult Test_Verify_LED_Indication = new QITestResult("TD_10_11 : Verify LED indication after sending EPT/if", (int)TestList.Verify_LED_Indication);

                // Finds the Identification and Configuration phase containing an FSK packet
                // decoded as Prop_30 with the argument 6, the same arguments later used to find
                // Request_PP_SET. Every later message search runs over this phase's qIMsgs.
                QIPhaseControl qIPhaseControl_ping = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, MsgType.FSK_Packet, 6, MsgDecodedEnum.Prop_30);

                if (qIPhaseControl_ping != null)
                {


                    // validateVR checks the phase's messages against 5.5 (with 5 and true as
                    // further arguments) and writes the outcome into the sub-result. The
                    // sub-result is added whatever that outcome is, but only PASS lets the load
                    // checks run.
                    ObjComm.objhelper.validateVR(Test_Regulate_To_55V, qIPhaseControl_ping.qIMsgs, 5.5, 5, true);
                    qITest.AddTest(Test_Regulate_To_55V, true);
                    if (Test_Regulate_To_55V.TestResult == TestResult.PASS)
                    {
                        // Needs a constant-mode load message at exactly 250mA; unlike the 500mA
                        // search below, there is no tolerance fallback.
                        AssersionMsg assertionMsg_250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250, EloadMode.Constant);
                        if (assertionMsg_250mA != null)
                        {
                            Test_Switch_Load_Current_250mA.UpdateTestResult(TestResult.PASS);
                            Test_Switch_Load_Current_250mA.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(assertionMsg_250mA.dStartTime), -1);
                            // Links the sub-result to the load message's packet index and its
                            // start and stop times, as every mapped sub-result below does with its
                            // own message.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Switch_Load_Current_250mA, assertionMsg_250mA.GlobalPktIndex, assertionMsg_250mA.dStartTime, assertionMsg_250mA.dStopTime);
                            qITest.AddTest(Test_Switch_Load_Current_250mA, true);

                            AssersionMsg assertionMsg_500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.Constant);
                            // Falls back to any constant-mode load between 490 and 510mA (500 - 10
                            // to 500 + 10) when no exact 500mA message exists.
                            if (assertionMsg_500mA == null)
                                assertionMsg_500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500 - 10, 500 + 10, EloadMode.Constant);
                            if (assertionMsg_500mA != null)
                            {
                                Test_Switch_Load_Current_500mA.UpdateTestResult(TestResult.PASS);
                                Test_Switch_Load_Current_500mA.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(assertionMsg_500mA.dStartTime), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Switch_Load_Current_500mA, assertionMsg_500mA.GlobalPktIndex, assertionMsg_500mA.dStartTime, assertionMsg_500mA.dStopTime);
                                qITest.AddTest(Test_Switch_Load_Current_500mA, true);

                                // First control-error window: Signal_Strength messages whose start
                                // lies between the 250mA and 500mA load starts, both ends
                                // inclusive.
                                List<QIMsg> controlerrormsgs = qIPhaseControl_ping.qIMsgs.FindAll(x => x.dStartTime >= assertionMsg_250mA.dStartTime && x.dStartTime <= assertionMsg_500mA.dStartTime && x.msgType == MsgType.Signal_Strength);
                                // The rule is a count of at least 10 in the window. For example,
                                // 12 matches pass, and the timing spans from the first match's
                                // start to the last match's stop.
                                if (controlerrormsgs.Count >= 10)
                                {
                                    Test_Verify_10_consequent_Control_error_packets_250_500.UpdateTestResult(TestResult.PASS);
                                    Test_Verify_10_consequent_Control_error_packets_250_500.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_10_consequent_Control_error_packets_250_500, controlerrormsgs.First().GlobalPktIndex, controlerrormsgs.First().dStartTime, controlerrormsgs.Last().dStopTime);
                                    qITest.AddTest(Test_Verify_10_consequent_Control_error_packets_250_500, true);
                                }
                                else
                                {
                                    // A failed count is still added, and the checks after it
                                    // continue.
                                    Test_Verify_10_consequent_Control_error_packets_250_500.UpdateTestResult(TestResult.FAIL);
                                    Test_Verify_10_consequent_Control_error_packets_250_500.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA", -1);
                                    qITest.AddTest(Test_Verify_10_consequent_Control_error_packets_250_500, true);
                                }
                                QIMsg ppTXMsg = null;
                                // Request_PP_TX is the FSK packet decoded as Prop_30 with the
                                // argument 12. ReqPPTX stays in scope because the third
                                // control-error window starts from it.
                                QIMsg ReqPPTX = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, MsgDecodedEnum.Prop_30, 12);
                                if (ReqPPTX != null)
                                {

                                    // Second window: from the 500mA load start up to the
                                    // Request_PP_TX start, both inclusive, again needing at least
                                    // 10 matches.
                                    List<QIMsg> controlerrormsgs1 = qIPhaseControl_ping.qIMsgs.FindAll(x => x.dStartTime >= assertionMsg_500mA.dStartTime && x.dStartTime <= ReqPPTX.dStartTime && x.msgType == MsgType.Signal_Strength);
                                    if (controlerrormsgs1.Count >= 10)
                                    {
                                        Test_Verify_10_consequent_Control_error_packets.UpdateTestResult(TestResult.PASS);
                                        Test_Verify_10_consequent_Control_error_packets.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Prop_28 0C", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_10_consequent_Control_error_packets, controlerrormsgs1.First().GlobalPktIndex, controlerrormsgs1.First().dStartTime, controlerrormsgs1.Last().dStopTime);
                                        qITest.AddTest(Test_Verify_10_consequent_Control_error_packets, true);
                                    }
                                    else
                                    {
                                        Test_Verify_10_consequent_Control_error_packets.UpdateTestResult(TestResult.FAIL);
                                        Test_Verify_10_consequent_Control_error_packets.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Prop_28 0C", -1);
                                        qITest.AddTest(Test_Verify_10_consequent_Control_error_packets, true);
                                    }

                                    // The request passes as soon as it is found, regardless of how
                                    // the control-error count before it fared.
                                    Test_Verify_Request_PP_TX.UpdateTestResult(TestResult.PASS);
                                    Test_Verify_Request_PP_TX.UpdateTestDesc("Tester sent Request_PP_TX at " + StaticHelpers.FormatTime(ReqPPTX.dStartTime), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_Request_PP_TX, ReqPPTX.GlobalPktIndex, ReqPPTX.dStartTime, ReqPPTX.dStopTime);
                                    qITest.AddTest(Test_Verify_Request_PP_TX, true);
                                    // The response is looked up from the request message, and
                                    // Verify_PPDE_2_0_Response writes the result, expecting the
                                    // SID_01 packet type.
                                    ppTXMsg = ObjComm.objhelper.GetQImessageResponse_PPDE(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, ReqPPTX);

                                    if (ppTXMsg != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(ppTXMsg, MsgType.QUAVILOR_SID_01_Packet, Test_Verify_PP_TX);
                                        qITest.AddTest(Test_Verify_PP_TX, true);
                                    }
                                    else
                                    {
                                        Test_Verify_PP_TX.UpdateTestDesc("Response message for Request_PP_TX was not found.", -1);
                                        Test_Verify_PP_TX.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(Test_Verify_PP_TX, true);
                                    }



                                }
                                else
                                {
                                    // A missing Request_PP_TX fails only that sub-result. The
                                    // second control-error run and the PP_TX response are then
                                    // never added, but the PP_ID checks still run.
                                    Test_Verify_Request_PP_TX.UpdateTestResult(TestResult.FAIL);
                                    Test_Verify_Request_PP_TX.UpdateTestDesc("Tester failed to Request_PP_TX packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(Test_Verify_Request_PP_TX, true);
                                }
                                QIMsg ppIDMsg = null;
                                // Request_PP_ID is found the same way as Request_PP_TX, with the
                                // argument 1.
                                QIMsg ReqPPID = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, MsgDecodedEnum.Prop_30, 1);
                                if (ReqPPID != null)
                                {
                                    // The third window starts at Request_PP_TX when it was found.
                                    // Otherwise it has no lower bound and counts every
                                    // Signal_Strength message up to Request_PP_ID.
                                    List<QIMsg> controlerrormsgs2 = qIPhaseControl_ping.qIMsgs.FindAll(x => (ReqPPTX == null || x.dStartTime >= ReqPPTX.dStartTime) && x.dStartTime <= ReqPPID.dStartTime && x.msgType == MsgType.Signal_Strength);
                                    if (controlerrormsgs2.Count >= 10)
                                    {
                                        Test_Verify_10_consequent_Control_error_packets_.UpdateTestResult(TestResult.PASS);
                                        Test_Verify_10_consequent_Control_error_packets_.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets", -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_10_consequent_Control_error_packets_, controlerrormsgs2.First().GlobalPktIndex, controlerrormsgs2.First().dStartTime, controlerrormsgs2.Last().dStopTime);
                                        qITest.AddTest(Test_Verify_10_consequent_Control_error_packets_, true);
                                    }
                                    else
                                    {
                                        Test_Verify_10_consequent_Control_error_packets_.UpdateTestResult(TestResult.FAIL);
                                        Test_Verify_10_consequent_Control_error_packets_.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets", -1);
                                        qITest.AddTest(Test_Verify_10_consequent_Control_error_packets_, true);

                                    }

                                    // Like Request_PP_TX, this passes as soon as the packet is
                                    // found.
                                    Test_Verify_Request_PP_ID.UpdateTestResult(TestResult.PASS);
                                    Test_Verify_Request_PP_ID.UpdateTestDesc("Tester sent Request_PP_ID at " + StaticHelpers.FormatTime(ReqPPID.dStartTime), -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_Request_PP_ID, ReqPPID.GlobalPktIndex, ReqPPID.dStartTime, ReqPPID.dStopTime);
                                    qITest.AddTest(Test_Verify_Request_PP_ID, true);
                                    ppIDMsg = ObjComm.objhelper.GetQImessageResponse_PPDE(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, ReqPPID);

                                    if (ppIDMsg != null)
                                    {
                                        // The PP_ID response is checked against the PP_ID message
                                        // type.
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(ppIDMsg, MsgType.PP_ID, Test_Verify_PP_ID);
                                        qITest.AddTest(Test_Verify_PP_ID, true);
                                    }
                                    else
                                    {
                                        Test_Verify_PP_ID.UpdateTestDesc("Response message PP_ID found", -1);
                                        Test_Verify_PP_ID.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(Test_Verify_PP_ID, true);
                                    }

                                    // Authentication is read from the stream service's AuthMsgList
                                    // rather than the captured phase. A fresh QITestResult is
                                    // passed to the lookup and then dropped, so nothing the lookup
                                    // records there reaches this test's results.
                                    AuthMsg AuthMsgs = ObjComm.objhelper.ValidateAuthExpectedMsgs(new QiDataResultsModel.QITestResult(), ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Message_242, 0, false);
                                    if (AuthMsgs != null)
                                    {
                                        // Created only when an authentication message exists, and
                                        // used once for the chip-signature check.
                                        CertificateEngine ce = new CertificateEngine();

                                        // An empty element list gives Not_Valid, the same outcome
                                        // as a failed signature. A missing authentication message
                                        // gives FAIL instead.
                                        if (AuthMsgs.msgElements.Count > 0)
                                        {
                                            // Verifies the chip-signature element against
                                            // certificate parts one and two taken from the same
                                            // authentication message.
                                            if (ce.VerifyQuavilorChipSignature(AuthMsgs.msgElements.GetMsgElement(MsgDecodedEnum.Prop_71_QuavilorChipSignature).PayloadBytes, AuthMsgs.msgElements.GetMsgElement(MsgDecodedEnum.Prop_4D_CertificatePart1).PayloadBytes, AuthMsgs.msgElements.GetMsgElement(MsgDecodedEnum.Prop_4E_CertificatePart2).PayloadBytes))
                                            {
                                                Test_Verify_ChipSignature.UpdateTestResult(TestResult.PASS);
                                                // Timing is mapped to the first captured message of
                                                // the authentication message.
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_ChipSignature, AuthMsgs.QiMsgs.First().GlobalPktIndex, AuthMsgs.QiMsgs.First().dStartTime, AuthMsgs.QiMsgs.First().dStopTime);
                                                Test_Verify_ChipSignature.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid", -1);
                                                qITest.AddTest(Test_Verify_ChipSignature, true);
                                            }
                                            else
                                            {
                                                Test_Verify_ChipSignature.UpdateTestResult(TestResult.Not_Valid);
                                                Test_Verify_ChipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                qITest.AddTest(Test_Verify_ChipSignature, true);
                                            }
                                        }
                                        else
                                        {
                                            Test_Verify_ChipSignature.UpdateTestResult(TestResult.Not_Valid);
                                            Test_Verify_ChipSignature.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                            qITest.AddTest(Test_Verify_ChipSignature, true);
                                        }
                                    }
                                    else
                                    {
                                        Test_Verify_ChipSignature.UpdateTestResult(TestResult.FAIL);
                                        Test_Verify_ChipSignature.UpdateTestDesc("Key Response is not found in protocol, Verify setup and rerun.", -1);
                                        qITest.AddTest(Test_Verify_ChipSignature, true);
                                    }

                                    // The authentication sub-result comes from the tester's own
                                    // assertion messages. The first one flagged as a Signature
                                    // packet decides it, and it passes only when its status is
                                    // Success.
                                    AssersionMsg assertion_Auth_Signature = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Signature);
                                    if (assertion_Auth_Signature != null)
                                    {
                                        if (assertion_Auth_Signature.AuthPktType == Auth_Pkt_Type.Signature && assertion_Auth_Signature.AuthStat == Auth_Status.Success)
                                        {
                                            Test_Verify_Authentication.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_Authentication, assertion_Auth_Signature.GlobalPktIndex, assertion_Auth_Signature.dStartTime, assertion_Auth_Signature.dStopTime);
                                            Test_Verify_Authentication.UpdateTestDesc("Signature found in the Authentication sequence was Valid", -1);
                                            qITest.AddTest(Test_Verify_Authentication, true);
                                        }
                                        else
                                        {
                                            Test_Verify_Authentication.UpdateTestResult(TestResult.Not_Valid);
                                            Test_Verify_Authentication.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.", -1);
                                            qITest.AddTest(Test_Verify_Authentication, true);
                                        }

                                    }
                                    else
                                    {
                                        // No signature assertion at all gives FAIL, while a
                                        // signature with any status other than Success gives
                                        // Not_Valid.
                                        Test_Verify_Authentication.UpdateTestResult(TestResult.FAIL);
                                        Test_Verify_Authentication.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun", -1);
                                        qITest.AddTest(Test_Verify_Authentication, true);
                                    }

                                    QIMsg ppSETMsg = null;
                                    // Request_PP_SET is the Prop_30 FSK packet with the argument
                                    // 6, the same arguments the phase lookup used.
                                    QIMsg ppSETMsgReq = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, MsgDecodedEnum.Prop_30, 6);
                                    if (ppSETMsgReq != null)
                                    {
                                        Test_Verify_Request_PP_SET.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_Request_PP_SET, ppSETMsgReq.GlobalPktIndex, ppSETMsgReq.dStartTime, ppSETMsgReq.dStopTime);
                                        // This description formats the time in microseconds,
                                        // whereas the Request_PP_TX and Request_PP_ID descriptions
                                        // use FormatTime's default unit.
                                        Test_Verify_Request_PP_SET.UpdateTestDesc($"Tester sent Request_PP_SET message at {StaticHelpers.FormatTime(ppSETMsgReq.dStartTime, Units.microSec)}", -1);
                                        qITest.AddTest(Test_Verify_Request_PP_SET, true);

                                        ppSETMsg = ObjComm.objhelper.GetQImessageResponse_PPDE(qIPhaseControl_ping.qIMsgs, MsgType.FSK_Packet, ppSETMsgReq);

                                        if (ppSETMsg != null)
                                        {
                                            ObjComm.objhelper.Verify_PPDE_2_0_Response(ppSETMsg, MsgType.PP_SET, Test_Verify_PP_SET);
                                            qITest.AddTest(Test_Verify_PP_SET, true);
                                            // End_Power_Transfer/if is searched only after a
                                            // PP_SET response is found, as a
                                            // Power_Transfer_Control_ID message decoded as EPT_if
                                            // with the argument 2.
                                            QIMsg qIMsg11_02 = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl_ping.qIMsgs, MsgType.Power_Transfer_Control_ID, MsgDecodedEnum.EPT_if, 2);
                                            if (qIMsg11_02 != null)
                                            {
                                                Test_Verify_EPT_if.UpdateTestDesc("Tester sent End_Power_Transfer/if packet at " + StaticHelpers.FormatTime(qIMsg11_02.dStartTime, Units.microSec), -1);
                                                Test_Verify_EPT_if.UpdateTestResult(TestResult.PASS);
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(Test_Verify_EPT_if, qIMsg11_02.GlobalPktIndex, qIMsg11_02.dStartTime, qIMsg11_02.dStopTime);
                                                // The LED sub-test depends only on the operator's
                                                // answer captured during ExecuteTestcase: Yes
                                                // passes, and No or None gives Not_Valid. It is
                                                // added only when the EPT packet was found, and
                                                // ahead of the EPT sub-result.
                                                if (resAfterEPT == DialogResult.Yes)
                                                {
                                                    Test_Verify_LED_Indication.UpdateTestResult(TestResult.PASS);
                                                }
                                                else
                                                    Test_Verify_LED_Indication.UpdateTestResult(TestResult.Not_Valid);
                                                qITest.AddTest(Test_Verify_LED_Indication, true);
                                            }
                                            else
                                            {
                                                // Without the EPT packet, the LED sub-test is never
                                                // added.
                                                Test_Verify_EPT_if.UpdateTestDesc("Tester failed to send End_Power_Transfer/if packet, Please verify setup once.", -1);
                                                Test_Verify_EPT_if.UpdateTestResult(TestResult.FAIL);
                                            }
                                            // Shared by both branches, so the EPT sub-result is
                                            // added exactly once either way.
                                            qITest.AddTest(Test_Verify_EPT_if, true);

                                        }

                                        else
                                        {
                                            // Without a PP_SET response, neither the EPT nor the
                                            // LED sub-result is added.
                                            Test_Verify_PP_SET.UpdateTestDesc("Response message PP_SET found.", -1);
                                            Test_Verify_PP_SET.UpdateTestResult(TestResult.FAIL);
                                            qITest.AddTest(Test_Verify_PP_SET, true);

                                        }

                                    }
                                    else
                                    {
                                        // A missing Request_PP_SET ends the chain, so PP_SET, EPT
                                        // and LED are all left out.
                                        Test_Verify_Request_PP_SET.UpdateTestDesc("Tester failed to initiate Request_PP_SET.", -1);
                                        Test_Verify_Request_PP_SET.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(Test_Verify_Request_PP_SET, true);
                                    }
                                }
                                else
                                {
                                    // Without Request_PP_ID, the third control-error run and the
                                    // authentication, chip signature, PP_SET, EPT and LED
                                    // sub-results are all left out.
                                    Test_Verify_Request_PP_ID.UpdateTestResult(TestResult.FAIL);
                                    Test_Verify_Request_PP_ID.UpdateTestDesc("Tester failed to Request_PP_ID packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(Test_Verify_Request_PP_ID, true);
                                }
                            }
                            else
                            {
                                // No 500mA load, even within the 490 to 510mA window, stops every
                                // later check.
                                Test_Switch_Load_Current_500mA.UpdateTestResult(TestResult.FAIL);
                                Test_Switch_Load_Current_500mA.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                                qITest.AddTest(Test_Switch_Load_Current_500mA, true);
                            }
                        }
                        else
                        {
                            // No exact 250mA load stops every check after the voltage regulation.
                            Test_Switch_Load_Current_250mA.UpdateTestResult(TestResult.FAIL);
                            Test_Switch_Load_Current_250mA.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(Test_Switch_Load_Current_250mA, true);
                        }
                    }
                }
                else
                {
                    // Reached when the phase lookup fails. The description names the PP_SET
                    // request because that lookup searched by the same Prop_30 argument 6 used for
                    // Request_PP_SET.
                    Test_Regulate_To_55V.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.", -1);
                    Test_Regulate_To_55V.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Test_Regulate_To_55V, true);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test ID, and the method still returns, so the engine
                // moves on to folding whatever sub-results were added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bRet;

        }

        /// <summary>
        /// Builds the status shown during the capture wait: one element watching for a
        /// Signal_Strength message decoded as SS, with one text for when communication is
        /// established and one for when it is not. The values false, 1 and 10 are passed through as
        /// given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statMsgList = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement = new StatusMessageElement(MsgType.Signal_Strength, false, 1, MsgDecodedEnum.SS);

            statusMessageElement.strReceivedExpData = "Tester established Communication with BSUT.";
            statusMessageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statMsgList.Add(statusMessageElement);
            return new StatusMessage(statMsgList, 10);
        }
    }
}

/*
 * Runs and scores an authentication test that checks the ADC data packets around an authentication
 * Key Request with the high power coil. ExecuteTestcase drives the tester through a coil swap,
 * waits for messages and stores one QIvalidationhelper snapshot. ValidateTest passes the first
 * snapshot to ValidateTest1. ValidateTest1 walks the captured trace in a fixed chain:
 * Request_PPSET phase and voltage, the 250mA and 500mA load steps, control error windows,
 * Request_PPTX and Request_PPID with their responses, the Key Request's ADC start and end packets,
 * the Key Response chip signature, and the Final Authentication Request. Each step adds its own
 * QITestResult, and a missing step usually leaves out the checks nested under it. ExecuteTestcase
 * must run before ValidateTest, or the snapshot list is empty and the test is reported Invalid.
 */
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.ZaldeTec.AuthenticationSequenceCheck
{
    /// <summary>
    /// testCase must be set before ExecuteTestcase or ValidateTest runs, since both dereference it
    /// without a null check.
    /// </summary>
    public class TD_10_4_ADC_Data_Packets_Check_PP_TC_AUTH_ADC : iTestCase
    {
        /// <summary>
        /// Tester communication object behind every tester command, wait and message lookup in this
        /// class; assigned in the constructor and replaceable through ObjComm.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Backing field for testCase. It holds the TestId used to start and stop the service and
        /// the TestResultObject that ValidateTest writes into.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;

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
        /// Captured message snapshots. ExecuteTestcase appends one entry per selected run and
        /// ValidateTest reads only index 0, so a second run on the same instance adds an entry that
        /// validation does not read.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Gets the communication object through the static GetTesterCommCfgObject and starts with
        /// an empty snapshot list, so calling ValidateTest before any run reports Invalid rather
        /// than throwing.
        /// </summary>
        public TD_10_4_ADC_Data_Packets_Check_PP_TC_AUTH_ADC()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Runs the capture sequence on the tester; the service is started and stopped with the
        /// same TestId string, and only the capture steps depend on selection.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            // Start_Service is called even when the test is not selected, pairing with the
            // Stop_Service call after the if block.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // m_IsSelected gates the whole capture; an unselected test leaves the snapshot list
            // untouched, which ValidateTest then reports as Invalid.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the ADC_Data_Packets_Check section with the high power coil; the 8 and
                // the three flags are passed to the called method as given.
                ObjComm.startTestCaseZaldeTec(8, CoilType.High_Power_Coil, SectionID_PPDE_2_0.ADC_Data_Packets_Check, true, true, true);
                
                // The operator is asked to remove the load coil first, so the later capture starts
                // only after the coil swap.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Load_Coil, true);

                ObjComm.WaitFor(500);

                // The high power coil is placed only after the WaitFor(500) pause, and it matches
                // the coil type given to the section start above.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.High_Power_Coil);

                // Waits for valid messages using the status message built by AddStatusMsgs and the
                // five minute timing parameter; 60 and iFWmsupdateCount are passed through
                // unchanged.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages collected so far into a helper tagged for AUTH and the
                // high power coil; this entry is what ValidateTest later scores.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.AUTH, AppFrameWork.CoilType.High_Power_Coil));

            }

            // Runs whether or not the test was selected, closing the service started above.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        /// <summary>
        /// Scores the first captured snapshot into testCase.TestResultObject. With no snapshot, for
        /// example when the test was not selected and ExecuteTestcase added nothing, the overall
        /// result is Invalid with a rerun hint.
        /// </summary>
        public bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateTest1 adds every sub-result to the same TestResultObject passed here.
                result = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult through UpdateTestResult after all
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }


        /// <summary>
        /// Builds one QITestResult per check and evaluates the checks in order against three
        /// sources: the snapshot's phase messages, its firmware assertion messages and the stream
        /// server's authentication list. Each evaluated result is added to qITest. An exception is
        /// logged and ends the remaining checks, but results added before it stay in qITest.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                #region Test case Declarations

                // Sub-results are added to qITest in the order the checks run, not in the order of
                // these hex codes; for example 0x002 (500mA) is added before 0x011 (control errors
                // between 250mA and 500mA).
                var qTdResult1 = new QITestResult("TD_10_4 : Regulate to 5.5V", 0x001);

                var qTdResult250mA = new QITestResult("TD_10_4 : Switch load current to 250mA", 0x010);

                var qTdResultEx10MsgsBwt250N500 = new QITestResult("TD_10_4 : Verify 10 consequent control error packets between Load", 0x011);

                var qTdResult500mA = new QITestResult("TD_10_4 : Switch load current to 500mA", 0x002);

                var qTdResultExpMsg10MsgsCons = new QITestResult("TD_10_4 : Verify 10 consequent control error packets", 0x003);

                var qTdResultExpMsgPPTX = new QITestResult("TD_10_4 : Verify Request_PPTX(0x28 0x0C 0x00)", 0x004);

                var qTdResultRspPPTX = new QITestResult("TD_10_4 : Verify PPTX(0x02 0x01)", 0x005);

                var qTdResultExpMsg10MsgsCons1 = new QITestResult("TD_10_4 : Verify 10 consequent control error packets", 0x006);

                var qTdResultExpMsgPPID = new QITestResult("TD_10_4 : Verify Request_PPID(0x28 0x01 0x00)", 0x007);

                var qTdResultRspPPID = new QITestResult("TD_10_4 : Verify PPID(0x01 0xB0)", 0x008);

                var qTdResultExpKeyRequest = new QITestResult("TD_10_4 : Verify Key Request", 0x009);

                var qTdResultRspKeyRsp = new QITestResult("TD_10_4 : Verify Key Response", 0x00A);

                var qTdResultExpFnlAuthRequest = new QITestResult("TD_10_4 : Verify Final Authentication Request", 0x00B);

                var qTdResultRspFAuthRsp = new QITestResult("TD_10_4 : Verify Final Authentication Response", 0x00C);

                var qTdResultRspFnlAuthRspValid = new QITestResult("TD_10_4 : Verify Signature is valid in the Response", 0x00D);

                var qTdResultADCataPkts = new QITestResult("TD_10_4 : Verify ADC/start Packet", 0x00E);

                var qTdResultADCataPkts1 = new QITestResult("TD_10_4 : Verify ADC/End Packet", 0x00F);

                var qTdResultMaxPwr = new QITestResult("TD_10_4 : Verify 10 consequent control error packets between PPSET", 0x013);

                var qTdResultRspFnlAuthRspValid1 = new QITestResult("TD_10_4 : Verify Chip Signature", 0x010);

                #endregion

                #region Request_PPSET

                // Expect QiPhase
                var expPhase53 = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.QCOM, MsgType.PPDE, 6, MsgDecodedEnum.Message_Type, false);
                // The QCOM phase holding a PPDE message whose Message_Type is 6 is the
                // Request_PPSET phase. Every later packet search is limited to this phase's
                // qIMsgs, and a missing phase makes the whole test Invalid.
                if (expPhase53 != null)
                {
                    // Checks the phase messages against the 5.5 target named in qTdResult1; the
                    // other arguments are passed to validateVR as given.
                    ObjComm.objhelper.validateVR(qTdResult1, expPhase53.qIMsgs, 5.5, 5, true);
                    // qTdResult1 is added before its verdict is tested, so a failed voltage check
                    // still appears in the report.
                    qITest.AddTest(qTdResult1);

                    #region Request_PPTX

                    // Only a PASS on the voltage check continues; otherwise qTdResult1 is the last
                    // sub-result added.
                    if (qTdResult1.TestResult == TestResult.PASS)
                    {
                        // 250 mA

                        AssersionMsg ass250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250);

                        // The 250mA step must match exactly; no tolerance range is tried, unlike
                        // the 500mA step below.
                        if (ass250mA != null)
                        {
                            qTdResult250mA.UpdateTestResult(TestResult.PASS);
                            qTdResult250mA.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(ass250mA.dStartTime));
                            // Map_TestResult_Index_Timing ties the sub-result to the assertion's
                            // packet index and its start and stop times; the same call follows
                            // each packet located below.
                            qTdResult250mA.Map_TestResult_Index_Timing(ass250mA.GlobalPktIndex, ass250mA.dStartTime, ass250mA.dStopTime);
                            qITest.AddTest(qTdResult250mA);

                            // 500mA

                            AssersionMsg ass500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500);
                            // When no exact 500mA assertion exists, a load message from 490 to 510
                            // mA is accepted instead, so a step logged at 495 mA still passes.
                            if (ass500mA == null)
                                ass500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510);
                            if (ass500mA != null)
                            {
                                qTdResult500mA.UpdateTestResult(TestResult.PASS);
                                qTdResult500mA.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(ass500mA.dStartTime));
                                qTdResult500mA.Map_TestResult_Index_Timing(ass500mA.GlobalPktIndex, ass500mA.dStartTime, ass500mA.dStopTime);
                                qITest.AddTest(qTdResult500mA);

                                // 10 CEP Between 250 and 500 mA
                                var exp10MsgsBwt250N500 = expPhase53.qIMsgs.FindAll(x => x.dStartTime >= ass250mA.dStartTime && x.dStartTime <= ass500mA.dStartTime && x.msgType == MsgType.Control_Error);
                                // Counts every Control_Error packet whose start lies in the
                                // inclusive window from the 250mA start to the 500mA start; the
                                // packets need not be adjacent. For example, 12 packets give PASS,
                                // mapped from the first packet's index and start to the last
                                // packet's stop, while 9 give Invalid, not FAIL.
                                if (exp10MsgsBwt250N500.Count >= 10)
                                {
                                    qTdResultEx10MsgsBwt250N500.UpdateTestResult(TestResult.PASS);
                                    qTdResultEx10MsgsBwt250N500.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA");
                                    qTdResultEx10MsgsBwt250N500.Map_TestResult_Index_Timing(exp10MsgsBwt250N500.First().GlobalPktIndex, exp10MsgsBwt250N500.First().dStartTime, exp10MsgsBwt250N500.Last().dStopTime);
                                    qITest.AddTest(qTdResultEx10MsgsBwt250N500);
                                }
                                else
                                {
                                    qTdResultEx10MsgsBwt250N500.UpdateTestResult(TestResult.Invalid);
                                    qTdResultEx10MsgsBwt250N500.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA");
                                    qITest.AddTest(qTdResultEx10MsgsBwt250N500);
                                }


                                QIMsg Out_expMsgPPTX = null;
                                // Message_Type 12 is 0x0C, the value in the Request_PPTX label; a
                                // null return means no such PPDE request was found in this phase.
                                var expMsgPPTX = ObjComm.objhelper.GetExpectedQIMessage(expPhase53.qIMsgs, MsgType.PPDE, MsgDecodedEnum.Message_Type, 12);
                                if (expMsgPPTX != null)
                                {
                                    #region 10 CEP

                                    // Same ten-or-more rule, over the window from the 500mA start
                                    // to the Request_PPTX start; this sub-result is only added
                                    // when Request_PPTX was found.
                                    var exp10MsgsCons = expPhase53.qIMsgs.FindAll(x => x.dStartTime >= ass500mA.dStartTime && x.dStartTime <= expMsgPPTX.dStartTime && x.msgType == MsgType.Control_Error);
                                    if (exp10MsgsCons.Count >= 10)
                                    {
                                        qTdResultExpMsg10MsgsCons.UpdateTestResult(TestResult.PASS);
                                        qTdResultExpMsg10MsgsCons.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PPTX");
                                        qTdResultExpMsg10MsgsCons.Map_TestResult_Index_Timing(exp10MsgsCons.First().GlobalPktIndex, exp10MsgsCons.First().dStartTime, exp10MsgsCons.Last().dStopTime);
                                        qITest.AddTest(qTdResultExpMsg10MsgsCons);
                                    }
                                    else
                                    {
                                        qTdResultExpMsg10MsgsCons.UpdateTestResult(TestResult.Invalid);
                                        qTdResultExpMsg10MsgsCons.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PPTX");
                                        qITest.AddTest(qTdResultExpMsg10MsgsCons);
                                    }

                                    #endregion

                                    // Request_PPTX passes just by being present; its content is
                                    // judged through the response check below.
                                    qTdResultExpMsgPPTX.UpdateTestResult(TestResult.PASS);
                                    qTdResultExpMsgPPTX.UpdateTestDesc("Tester sent Request_PPTX at " + StaticHelpers.FormatTime(expMsgPPTX.dStartTime));
                                    qTdResultExpMsgPPTX.Map_TestResult_Index_Timing(expMsgPPTX.GlobalPktIndex, expMsgPPTX.dStartTime, expMsgPPTX.dStopTime);
                                    qITest.AddTest(qTdResultExpMsgPPTX);

                                    // Looks up the PPDE response paired with this request within
                                    // the phase; Verify_PPDE_2_0_Response then sets
                                    // qTdResultRspPPTX for the PP_TX type before it is added.
                                    var rspPPTX = ObjComm.objhelper.GetQImessageResponse_PPDE(expPhase53.qIMsgs, MsgType.PPDE, expMsgPPTX);
                                    if (rspPPTX != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(rspPPTX, MsgType.PP_TX, qTdResultRspPPTX, false);
                                        qITest.AddTest(qTdResultRspPPTX);
                                        Out_expMsgPPTX = rspPPTX;
                                    }
                                    else
                                    {
                                        // A Request_PPTX without a paired response is Invalid, not
                                        // FAIL.
                                        qTdResultRspPPTX.UpdateTestDesc("Response message for Request_PPTX was not found.");
                                        qTdResultRspPPTX.UpdateTestResult(TestResult.Invalid);
                                        qITest.AddTest(qTdResultRspPPTX);
                                    }
                                }
                                else
                                {
                                    // A missing Request_PPTX does not stop the Request_PPID
                                    // checks, which sit outside this branch; it only leaves their
                                    // first control error window empty.
                                    qTdResultExpMsgPPTX.UpdateTestResult(TestResult.Invalid);
                                    qTdResultExpMsgPPTX.UpdateTestDesc("Tester failed to send Request_PPTX packet, verify the setup and rerun.");
                                    qITest.AddTest(qTdResultExpMsgPPTX);
                                }

                                #endregion


                                #region Request_PPID

                                QIMsg Out_expMsgPPID = null;
                                // Message_Type 1 matches the 0x01 in the Request_PPID label.
                                var expMsgPPID = ObjComm.objhelper.GetExpectedQIMessage(expPhase53.qIMsgs, MsgType.PPDE, MsgDecodedEnum.Message_Type, 1);
                                if (expMsgPPID != null)
                                {
                                    #region 10 CEP

                                    // This window runs from the Request_PPTX start to the
                                    // Request_PPID start. When Request_PPTX was not found the
                                    // window is empty, so the ten packets count as not sent.
                                    var exp10Msgs = expMsgPPTX == null ? new List<QIMsg>() : expPhase53.qIMsgs.FindAll(x => x.dStartTime >= expMsgPPTX.dStartTime && x.dStartTime <= expMsgPPID.dStartTime && x.msgType == MsgType.Control_Error);
                                    // Ten or more packets give PASS; nine or fewer, including the
                                    // empty window, give Invalid.
                                    if (exp10Msgs.Count >= 10)
                                    {
                                        qTdResultExpMsg10MsgsCons1.UpdateTestResult(TestResult.PASS);
                                        qTdResultExpMsg10MsgsCons1.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets");
                                        qTdResultExpMsg10MsgsCons1.Map_TestResult_Index_Timing(exp10Msgs.First().GlobalPktIndex, exp10Msgs.First().dStartTime, exp10Msgs.Last().dStopTime);
                                        qITest.AddTest(qTdResultExpMsg10MsgsCons1);
                                    }
                                    else
                                    {
                                        qTdResultExpMsg10MsgsCons1.UpdateTestResult(TestResult.Invalid);
                                        qTdResultExpMsg10MsgsCons1.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets");
                                        qITest.AddTest(qTdResultExpMsg10MsgsCons1);
                                    }

                                    #endregion

                                    // Request_PPID passes by presence, as Request_PPTX does.
                                    qTdResultExpMsgPPID.UpdateTestResult(TestResult.PASS);
                                    qTdResultExpMsgPPID.UpdateTestDesc("Tester sent Request_PPID at " + StaticHelpers.FormatTime(expMsgPPID.dStartTime));
                                    qTdResultExpMsgPPID.Map_TestResult_Index_Timing(expMsgPPID.GlobalPktIndex, expMsgPPID.dStartTime, expMsgPPID.dStopTime);
                                    qITest.AddTest(qTdResultExpMsgPPID);

                                    var rspPPID = ObjComm.objhelper.GetQImessageResponse_PPDE(expPhase53.qIMsgs, MsgType.PPDE, expMsgPPID);
                                    // Every check from the Key Request onward runs only when a
                                    // PPID response exists.
                                    if (rspPPID != null)
                                    {
                                        // PP_ID selects the expected response type for the same
                                        // verifier used for PPTX.
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(rspPPID, MsgType.PP_ID, qTdResultRspPPID, false);
                                        qITest.AddTest(qTdResultRspPPID);
                                        Out_expMsgPPID = rspPPID;

                                        // Searches the stream server's AuthMsgList, not the phase
                                        // snapshot, for the Key Request and lets the helper set
                                        // qTdResultExpKeyRequest; that result is added whether or
                                        // not the request is found.
                                        var AuthKeyReq = ObjComm.objhelper.ValidateAuthExpectedMsgs(qTdResultExpKeyRequest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Auth_Key_Request, 0, true);

                                        if (AuthKeyReq != null)
                                        {
                                            qITest.AddTest(qTdResultExpKeyRequest);

                                            // ADC/Start 
                                            // Get Key Request index 
                                            var KeyReqInd = AuthKeyReq.QiMsgs[0].iMsgInd;
                                            // KeyReqInd is the message index of the Key Request's
                                            // first message. Indexing [0] throws on an empty
                                            // QiMsgs list, and the catch then ends all remaining
                                            // checks. Find returns the first
                                            // Auxiliary_Data_Control packet in list order whose
                                            // index is smaller than KeyReqInd.
                                            var Request_PPTX_msg = expPhase53.qIMsgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Control && x.iMsgInd < KeyReqInd);
                                            if (Request_PPTX_msg != null)
                                            {
                                                // Byte 1 of the packet is checked, so at least two
                                                // bytes are needed; a shorter packet is reported as
                                                // Invalid rather than FAIL.
                                                if (Request_PPTX_msg.PktByteList.Count > 1)
                                                {
                                                    // Only 0x08 at byte 1 passes; any other value is
                                                    // FAIL and is still mapped to the packet's timing so
                                                    // the report points at it.
                                                    if (Request_PPTX_msg.PktByteList[1] == 0x08)
                                                    {
                                                        qTdResultADCataPkts.UpdateTestResult(TestResult.PASS);
                                                        qTdResultADCataPkts.Map_TestResult_Index_Timing(Request_PPTX_msg.GlobalPktIndex, Request_PPTX_msg.dStartTime, Request_PPTX_msg.dStopTime);
                                                        qTdResultADCataPkts.UpdateTestDesc("ADC/start in Key request contains 0x08");
                                                        qITest.AddTest(qTdResultADCataPkts);

                                                    }
                                                    else
                                                    {
                                                        qTdResultADCataPkts.UpdateTestResult(TestResult.FAIL);
                                                        qTdResultADCataPkts.Map_TestResult_Index_Timing(Request_PPTX_msg.GlobalPktIndex, Request_PPTX_msg.dStartTime, Request_PPTX_msg.dStopTime);
                                                        qTdResultADCataPkts.UpdateTestDesc("ADC/start in Key request not set to 0x08");
                                                        qITest.AddTest(qTdResultADCataPkts);
                                                    }
                                                }
                                                else
                                                {
                                                    qTdResultADCataPkts.UpdateTestResult(TestResult.Invalid);
                                                    qTdResultADCataPkts.UpdateTestDesc("ADC/start in Key request not found, Verify setup and rerun");
                                                    qITest.AddTest(qTdResultADCataPkts);
                                                }
                                            }
                                            else
                                            {
                                                // A missing packet gets the same Invalid text as a
                                                // packet that is too short.
                                                qTdResultADCataPkts.UpdateTestResult(TestResult.Invalid);
                                                qTdResultADCataPkts.UpdateTestDesc("ADC/start in Key request not found, Verify setup and rerun");
                                                qITest.AddTest(qTdResultADCataPkts);
                                            }

                                            // ADC/End
                                            // Verify occurence of expKEYREQ with '00' in StartEnd bool. 

                                            var AuthKeyReq1 = AuthKeyReq.QiMsgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);
                                            // ADC/End comes from the Key Request's own messages
                                            // rather than from the phase: the first
                                            // Auxiliary_Data_Control among them.
                                            if (AuthKeyReq1 != null)
                                            {
                                                // ADC/End is read from the decoded AuthType element,
                                                // not from a raw byte as ADC/start is.
                                                var adcEndElem = AuthKeyReq1.iMsgElements.GetMsgElement(MsgDecodedEnum.AuthType);
                                                // adcEndElem?.ParamValue is null when the AuthType
                                                // element is missing, and null == 0 is false. A
                                                // missing element is therefore FAIL and the
                                                // description prints an empty value. A ParamValue of
                                                // 0 is the only passing case.
                                                if (adcEndElem?.ParamValue == 0)
                                                    qTdResultADCataPkts1.UpdateTestResult(TestResult.PASS);
                                                else
                                                    qTdResultADCataPkts1.UpdateTestResult(TestResult.FAIL);
                                                // Timing is mapped on both PASS and FAIL.
                                                qTdResultADCataPkts1.Map_TestResult_Index_Timing(AuthKeyReq1.GlobalPktIndex, AuthKeyReq1.dStartTime, AuthKeyReq1.dStopTime);
                                                qTdResultADCataPkts1.UpdateTestDesc($"ADC/End in Key request contains {adcEndElem?.ParamValue}");
                                                qITest.AddTest(qTdResultADCataPkts1);
                                            }
                                            else
                                            {
                                                // A Key Request with no Auxiliary_Data_Control
                                                // message is FAIL here, whereas a missing ADC/start
                                                // packet above is Invalid.
                                                qTdResultADCataPkts1.UpdateTestResult(TestResult.FAIL);
                                                qTdResultADCataPkts1.UpdateTestDesc("ADC/End is not found in Key request");
                                                qITest.AddTest(qTdResultADCataPkts1);
                                            }

                                            // The Key Response result is added whatever the helper
                                            // returns; the chip signature and PPSET window checks
                                            // below need a non-null response.
                                            var AuthKeyRsp = ObjComm.objhelper.ValidateAuthExpectedMsgs(qTdResultRspKeyRsp, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Auth_Key_Response, 0);
                                            qITest.AddTest(qTdResultRspKeyRsp);

                                            // Response for Key Request - Verify Chip Signature
                                            if (AuthKeyRsp != null)
                                            {
                                                // CertificateEngine checks the chip signature
                                                // payload against the product ID and firmware
                                                // revision payloads taken from the response
                                                // elements.
                                                CertificateEngine PtCert = new CertificateEngine();
                                                // An empty element list is FAIL with the same text
                                                // as an invalid signature.
                                                if (AuthKeyRsp.msgElements.Count > 0)
                                                {
                                                    // GetMsgElement results are dereferenced without a
                                                    // null check. A response with elements but no
                                                    // ChipSignature, QuavilorProd_ID or QuavilorFW_Rev
                                                    // element throws and ends all remaining checks.
                                                    if (PtCert.VerifyQuavilorChipSignature(AuthKeyRsp.msgElements.GetMsgElement(MsgDecodedEnum.ChipSignature).PayloadBytes,
                                                        AuthKeyRsp.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorProd_ID).PayloadBytes, AuthKeyRsp.msgElements.GetMsgElement(MsgDecodedEnum.QuavilorFW_Rev).PayloadBytes) == true)
                                                    {
                                                        // Only the passing case maps timing, using the
                                                        // response's first message, so QiMsgs must be
                                                        // non-empty here.
                                                        qTdResultRspFnlAuthRspValid1.UpdateTestResult(TestResult.PASS);
                                                        qTdResultRspFnlAuthRspValid1.Map_TestResult_Index_Timing(AuthKeyRsp.QiMsgs.First().GlobalPktIndex, AuthKeyRsp.QiMsgs.First().dStartTime, AuthKeyRsp.QiMsgs.First().dStopTime);
                                                        qTdResultRspFnlAuthRspValid1.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid");
                                                        qITest.AddTest(qTdResultRspFnlAuthRspValid1);
                                                    }
                                                    else
                                                    {
                                                        qTdResultRspFnlAuthRspValid1.UpdateTestResult(TestResult.FAIL);
                                                        qTdResultRspFnlAuthRspValid1.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                        qITest.AddTest(qTdResultRspFnlAuthRspValid1);
                                                    }
                                                }
                                                else
                                                {
                                                    qTdResultRspFnlAuthRspValid1.UpdateTestResult(TestResult.FAIL);
                                                    qTdResultRspFnlAuthRspValid1.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.");
                                                    qITest.AddTest(qTdResultRspFnlAuthRspValid1);
                                                }

                                                // once the first Auth sequence is completed. Check for 10 CEP between VEIRFY_RESPONSE and Request PPSET

                                                if (AuthKeyRsp.QiMsgs.Count > 0)
                                                {
                                                    // The end of the first authentication sequence is
                                                    // taken as the start of the Key Response's last
                                                    // message; the next Request_PPSET is searched after
                                                    // it.
                                                    var Last_response = AuthKeyRsp.QiMsgs.Last();
                                                    if (Last_response != null)
                                                    {
                                                        // Prop Pkt 
                                                        var PropPPSET = expPhase53.qIMsgs.Find(x => x.dStartTime > Last_response.dStartTime && x.msgType == MsgType.PPDE && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Message_Type).DecodedVal == 0x06);
                                                        // PPSET is the first PPDE message starting strictly
                                                        // after that point whose Message_Type decodes to
                                                        // 0x06. The && order means only PPDE messages have
                                                        // that element looked up. Without such a message, no
                                                        // sub-result is added for this window.
                                                        if (PropPPSET != null)
                                                        {
                                                            // Reuses exp10Msgs for the inclusive window from the
                                                            // last response start to the PPSET start, with the
                                                            // same ten-or-more rule as the earlier windows.
                                                            exp10Msgs = expPhase53.qIMsgs.FindAll(x => x.dStartTime >= Last_response.dStartTime && x.dStartTime <= PropPPSET.dStartTime && x.msgType == MsgType.Control_Error);
                                                            if (exp10Msgs.Count >= 10)
                                                            {
                                                                qTdResultMaxPwr.UpdateTestResult(TestResult.PASS);
                                                                qTdResultMaxPwr.UpdateTestDesc("Tester sent 10 consequent control error packets between VERIFY_RESPONSE and Request PP_SET");
                                                                qTdResultMaxPwr.Map_TestResult_Index_Timing(exp10Msgs.First().GlobalPktIndex, exp10Msgs.First().dStartTime, exp10Msgs.Last().dStopTime);
                                                                qITest.AddTest(qTdResultMaxPwr);
                                                            }
                                                            else
                                                            {
                                                                qTdResultMaxPwr.UpdateTestResult(TestResult.Invalid);
                                                                qTdResultMaxPwr.UpdateTestDesc("Tester failed to send 10 consequent control error packets between VERIFY_RESPONSE and Request PP_SET");
                                                                qITest.AddTest(qTdResultMaxPwr);
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            // The Final Authentication Request is searched even
                                            // when the Key Response was not found, and its result
                                            // is added on both branches.
                                            var AuthFnlAuthReq = ObjComm.objhelper.ValidateAuthExpectedMsgs(qTdResultExpFnlAuthRequest, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.Auth_Final_Authentication_Request, 0, true);
                                            if (AuthFnlAuthReq != null)
                                            {
                                                qITest.AddTest(qTdResultExpFnlAuthRequest);
                                                // The signature verdict comes from the firmware
                                                // assertion list, from the first assertion whose
                                                // AuthPktType is Request_PwrTransferCap.
                                                var BSutAbv15W = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.Request_PwrTransferCap);
                                                if (BSutAbv15W != null)
                                                {
                                                    // The AuthPktType test repeats the Find condition,
                                                    // so AuthStat decides. Pass sets both the response
                                                    // and signature results to PASS; any other status
                                                    // sets both to FAIL.
                                                    if (BSutAbv15W.AuthPktType == Auth_Pkt_Type.Request_PwrTransferCap && BSutAbv15W.AuthStat == Auth_Status.Pass)
                                                    {
                                                        qTdResultRspFAuthRsp.UpdateTestResult(TestResult.PASS);
                                                        qITest.AddTest(qTdResultRspFAuthRsp);
                                                        qTdResultRspFnlAuthRspValid.UpdateTestResult(TestResult.PASS);
                                                        qTdResultRspFnlAuthRspValid.Map_TestResult_Index_Timing(BSutAbv15W.GlobalPktIndex, BSutAbv15W.dStartTime, BSutAbv15W.dStopTime);
                                                        qTdResultRspFnlAuthRspValid.UpdateTestDesc("Signature found in the Authentication sequence was Valid");
                                                        qITest.AddTest(qTdResultRspFnlAuthRspValid);
                                                    }
                                                    else
                                                    {
                                                        qTdResultRspFAuthRsp.UpdateTestResult(TestResult.FAIL);
                                                        qITest.AddTest(qTdResultRspFAuthRsp);
                                                        qTdResultRspFnlAuthRspValid.UpdateTestResult(TestResult.FAIL);
                                                        qTdResultRspFnlAuthRspValid.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.");
                                                        qITest.AddTest(qTdResultRspFnlAuthRspValid);
                                                    }
                                                }
                                                else
                                                {
                                                    // With no such assertion, only the signature result
                                                    // is added, as Invalid, and qTdResultRspFAuthRsp is
                                                    // left out of the report.
                                                    qTdResultRspFnlAuthRspValid.UpdateTestResult(TestResult.Invalid);
                                                    qTdResultRspFnlAuthRspValid.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun");
                                                    qITest.AddTest(qTdResultRspFnlAuthRspValid);
                                                }
                                            }
                                            else
                                                qITest.AddTest(qTdResultExpFnlAuthRequest);
                                        }
                                        else
                                            qITest.AddTest(qTdResultExpKeyRequest);
                                    }
                                    else
                                    {
                                        // A missing PPID response is FAIL, unlike the Invalid used
                                        // for a missing Request_PPID below.
                                        qTdResultRspPPID.UpdateTestDesc("Response message PPID not found, Verify the setup and rerun");
                                        qTdResultRspPPID.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(qTdResultRspPPID);
                                    }
                                }
                                else
                                {
                                    qTdResultExpMsgPPID.UpdateTestResult(TestResult.Invalid);
                                    qTdResultExpMsgPPID.UpdateTestDesc("Tester failed to send Request_PPID packet, verify the setup and rerun.");
                                    qITest.AddTest(qTdResultExpMsgPPID);
                                }
                                #endregion
                            }
                            else
                            {
                                // Without a 500mA step no later check runs, so the report ends
                                // with this Invalid result after the 250mA PASS.
                                qTdResult500mA.UpdateTestResult(TestResult.Invalid);
                                qTdResult500mA.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.");
                                qITest.AddTest(qTdResult500mA);
                            }
                        }
                        else
                        {
                            // Without the 250mA step, no load or packet checks follow the voltage
                            // result.
                            qTdResult250mA.UpdateTestResult(TestResult.Invalid);
                            qTdResult250mA.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.");
                            qITest.AddTest(qTdResult250mA);
                        }
                    }
                    #endregion
                }
                else
                {
                    // Without the Request_PPSET phase nothing else can be searched, so qTdResult1
                    // is the only sub-result reported.
                    qTdResult1.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.");
                    qTdResult1.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(qTdResult1);
                }

            }
            catch (Exception ex)
            {

                // Logs the exception with the class and method name; sub-results already in qITest
                // are kept and no later check runs.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.TestCase, $"TD_10_4_ADC_Data_Packets_Check_PP_TC_AUTH_ADC -> ValidateTest1()" + ex);
            }

            return result;
        }

        /// <summary>
        /// Builds the status message that ExecuteTestcase passes to waitforvalidMsgs: one
        /// Control_Error element keyed on the ID field, with texts for the received and
        /// not-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lst = new List<StatusMessageElement>()
            { 
                new StatusMessageElement(MsgType.Control_Error, false,1,MsgDecodedEnum.ID,null)
                {
                    strReceivedExpData = "Tester established Communication with BSUT.",
                    strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
                }
            };

            // The element list and the count 10 go into the StatusMessage constructor as given.
            return new StatusMessage(lst, 10);
        }
    }
}

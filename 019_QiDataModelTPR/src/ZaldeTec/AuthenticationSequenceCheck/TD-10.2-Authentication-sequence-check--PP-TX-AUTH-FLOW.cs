/*
 * Runs one tester case that drives a transmitter through load steps, proprietary packet requests
 * and an authentication exchange, then grades the captured trace. ExecuteTestcase brackets the run
 * with Start_Service and Stop_Service. When the case is selected, it also sets up the coil and
 * voltage, waits for status messages and stores a snapshot of the captured messages in
 * qIvalidationhelpers. ValidateTest takes the first stored snapshot and hands it to ValidateTest1,
 * which checks a chain of steps in order and adds one numbered QITestResult per step to the
 * caller's result. Most missing prerequisites abort their step and skip the checks nested under
 * it. ExecuteTestcase must run first, or the list is empty and the test is reported aborted.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.ZaldeTec.AuthenticationSequenceCheck
{
    /// <summary>
    /// Test case object driven through iTestCase. Its state is the shared tester connection and the
    /// list of captures that ExecuteTestcase fills and ValidateTest reads.
    /// </summary>
    public class TD_10_2_Authentication_sequence_check_PP_TX_AUTH_FLOW : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        /// <summary>
        /// Tester connection object, set in the constructor from
        /// QI_TesterCommCfg.GetTesterCommCfgObject and replaceable through ObjComm. Every hardware
        /// step and every helper lookup in ValidateTest1 goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds one QIvalidationhelper per selected run of ExecuteTestcase. ValidateTest reads
        /// only index 0, so if ExecuteTestcase runs twice on the same instance, only the first
        /// capture is graded.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        public TD_10_2_Authentication_sequence_check_PP_TX_AUTH_FLOW()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Start_Service and Stop_Service are called whether or not the case is selected. Only a
        /// selected case drives the hardware and adds a capture, so an unselected case leaves the
        /// list empty and ValidateTest later reports Aborted.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool result = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the ZaldeTec test sequence for the TPR_PP1A coil in the TX section. The
                // remaining arguments are passed through unchanged.
                ObjComm.startTestCaseZaldeTec(8, CoilType.TPR_PP1A, SectionID_PPDE_2_0.TX, true, true, true, null, false, -1);
                // Two user interaction steps follow: first the coil position, then, after a 500
                // wait, the supply voltage.
                ObjComm.Pol_UserInteractions(TestAction.SetCoilPosition, CoilType.QUAVILOR_RTX, true, true, false);
                ObjComm.WaitFor(500, null, false, 0, null, false);
                ObjComm.Pol_UserInteractions(TestAction.SetVoltage, CoilType.TPR_PP1A, true, true, false);
                // Blocks until the expected messages arrive or the five minute delay from
                // QITimingParameters runs out. The status definition built by AddStatusMsgs is
                // passed in so the wait can tell whether communication has started.
                ObjComm.waitforvalidMsgs(0x3c, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the messages collected so far into a helper tagged GENERIC and
                // TPR_PP1A. ValidateTest1 later reads its QIPhaseControl for packets and its
                // FWassersionMsgs for load steps and the authentication status.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GENERIC, CoilType.TPR_PP1A));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        /// <summary>
        /// Grades the stored capture and writes the outcome into testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool res = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is graded. ValidateTest1 adds its sub-results to the same
                // TestResultObject.
                res = ValidateTest1(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back to UpdateTestResult once every
                // sub-result has been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty capture list means ExecuteTestcase did not capture anything, for
                // example because the case was not selected. The test is then marked Aborted
                // instead of FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return res;
        }
        /// <summary>
        /// Walks the captured power transfer phase step by step and adds each sub-result to qITest
        /// as it is decided. Later steps sit inside the success branches of earlier ones, so a
        /// missing load step or request hides every check nested below it.
        /// </summary>
        public bool ValidateTest1(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnval = false;
            try
            {
                // All sub-results are created up front, each with a label and a number from 1 to
                // 16. The variable names do not follow those numbers: non11 carries 1, non15
                // carries 15, non2 carries 2 and non11p1 carries 11.
                QITestResult non11 = new QITestResult("TD_10_2 : Regulate to 5.5V", 1);
                QITestResult non15 = new QITestResult("TD_10_2 : Switch load current to 250mA", 15);
                QITestResult non16 = new QITestResult("TD_10_2 : Verify 10 consequent control error packets between Load", 16);
                QITestResult non2 = new QITestResult("TD_10_2 : Switch load current to 500mA", 2);
                QITestResult non3 = new QITestResult("TD_10_2 : Verify 10 consequent control error packets", 3);
                QITestResult non4 = new QITestResult("TD_10_2 : Verify Request_PPTX(0x28 0x0C 0x00)", 4);
                QITestResult non5 = new QITestResult("TD_10_2 : Verify PPTX(0x02 0x01)", 5);

                QITestResult non6 = new QITestResult("TD_10_2 : Verify 10 consequent control error packets", 6);
                QITestResult non7 = new QITestResult("TD_10_2 : Verify Request_PPID(0x28 0x01 0x00)", 7);
                QITestResult non8 = new QITestResult("TD_10_2 : Verify PPID(0x01 0xB0)", 8);

                QITestResult non9 = new QITestResult("TD_10_2 : Verify Key Request", 9);
                QITestResult non10 = new QITestResult("TD_10_2 : Verify Key Response", 10);
                QITestResult non11p1 = new QITestResult("TD_10_2 : Verify Final Authentication Request", 11);
                QITestResult non12 = new QITestResult("TD_10_2 : Verify Final Authentication Response", 12);

                QITestResult non13 = new QITestResult("TD_10_2 : Verify Signature is valid in the Response", 13);
                QITestResult non14 = new QITestResult("TD_10_2 : Verify Chip Signature", 14);


                // Looks for a power transfer phase that contains a QI_PROPRIETARY message decoded
                // as PP_SET and matched with 6. If there is none, only sub-result 1 is reported,
                // as Aborted, in the else branch at the end.
                QIPhaseControl phase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.QI_PROPRIETARY, 6, MsgDecodedEnum.PP_SET, false);
                if (phase != null)
                {
                    // Grades voltage regulation toward 5.5 V over the phase messages into non11.
                    // The other numeric arguments are passed as they stand.
                    ObjComm.objhelper.validateVR(non11, phase.qIMsgs, 5.5, 5, true);
                    qITest.AddTest(non11, true);

                    // Nothing further is checked or reported unless regulation passed. A FAIL here
                    // ends the method with only sub-result 1 added.
                    if (non11.TestResult == TestResult.PASS)
                    {
                        // The 250mA step must match exactly. Unlike the 500mA step below, it has
                        // no range fallback.
                        AssersionMsg asr250mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 250, EloadMode.None);
                        if (asr250mA != null)
                        {

                            non15.UpdateTestResult(TestResult.PASS);
                            non15.UpdateTestDesc("Tester applied 250mA load current at " + StaticHelpers.FormatTime(asr250mA.dStartTime, Units.NONE) + "", -1);
                            // Links the sub-result to the packet index and the start and stop
                            // times of the assertion message, so the report can point at that spot
                            // in the trace.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(non15, asr250mA.GlobalPktIndex, asr250mA.dStartTime, asr250mA.dStopTime);
                            qITest.AddTest(non15, true);

                            // The exact 500mA match is tried first. If that fails, any load step
                            // from 490 to 510mA is accepted; for example, a step logged at 498mA
                            // misses the exact search but is taken by the range search.
                            AssersionMsg asr500mA = ObjComm.objhelper.Get_ExactloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 500, EloadMode.None);

                            if (asr500mA == null)
                                asr500mA = ObjComm.objhelper.GetloadMessageIn_mA(qIvalidationhelper.FWassersionMsgs, 490, 510, EloadMode.None);
                            if (asr500mA != null)
                            {
                                non2.UpdateTestResult(TestResult.PASS);
                                non2.UpdateTestDesc("Tester applied 500mA load current at " + StaticHelpers.FormatTime(asr500mA.dStartTime, Units.NONE) + "", -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(non2, asr500mA.GlobalPktIndex, asr500mA.dStartTime, asr500mA.dStopTime);
                                qITest.AddTest(non2, true);
                                //******************verify 10 consequent control error packets between 250mA and 500mA*************************

                                List<QIMsg> control_error_250mAto500mA = phase.qIMsgs.FindAll(x =>
                                                                           x.dStartTime >= asr250mA.dStartTime && x.dStartTime <= asr500mA.dStartTime &&
                                                                           x.msgType == MsgType.Control_Error);
                                // The window runs from the 250mA step's start time to the 500mA
                                // step's start time, inclusive at both ends, and counts
                                // Control_Error packets only. Packets of other types in between
                                // are ignored, so the packets counted need not be back to back.
                                // With 12 found, the test passes and its timing spans the first
                                // packet's start to the last packet's stop. With 9 found, it is
                                // Aborted rather than FAIL, and the checks continue.
                                if (control_error_250mAto500mA.Count >= 10)
                                {
                                    non16.UpdateTestResult(TestResult.PASS);
                                    non16.UpdateTestDesc("Tester sent 10 consequent control error packets between 250mA and 500mA"
                                        , -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(non16, control_error_250mAto500mA.First().GlobalPktIndex, control_error_250mAto500mA.First().dStartTime
                                   , control_error_250mAto500mA.Last().dStopTime);
                                    qITest.AddTest(non16, true);
                                }
                                else
                                {
                                    non16.UpdateTestResult(TestResult.Aborted);
                                    non16.UpdateTestDesc("Tester failed to send 10 consequent control error packets between 250mA and 500mA"
                                        , -1);
                                    qITest.AddTest(non16, true);
                                }

                                // qIMsg is reused for the Request_PPTX response and then, after
                                // being cleared, for the Request_PPID response.
                                QIMsg qIMsg = null;
                                // Request_PPTX is located as a PP_SET proprietary message matched
                                // with 0x0c anywhere in the phase, not only after the 500mA step.
                                QIMsg opQIMsg = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.QI_PROPRIETARY, MsgDecodedEnum.PP_SET, 0x0c);
                                if (opQIMsg != null)
                                {
                                    List<QIMsg> control_error_500mAtill_Request_PPTX = phase.qIMsgs.FindAll(x =>
                                                    x.dStartTime >= asr500mA.dStartTime && x.dStartTime <= opQIMsg.dStartTime &&
                                                    x.msgType == MsgType.Control_Error);
                                    // This window runs from the 500mA step's start time up to the
                                    // Request_PPTX start time, with the same 10-packet threshold
                                    // and the same Aborted result on a shortfall.
                                    if (control_error_500mAtill_Request_PPTX.Count >= 10)
                                    {
                                        non3.UpdateTestResult(TestResult.PASS);
                                        non3.UpdateTestDesc("Tester sent 10 consequent control error packets before sending Request_PPTX"
                                        , -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(non3, control_error_500mAtill_Request_PPTX.First().GlobalPktIndex, control_error_500mAtill_Request_PPTX.First().dStartTime
                                        , control_error_500mAtill_Request_PPTX.Last().dStopTime);
                                        qITest.AddTest(non3, true);
                                    }
                                    else
                                    {
                                        non3.UpdateTestResult(TestResult.Aborted);
                                        non3.UpdateTestDesc("Tester failed to send 10 consequent control error packets before sending Request_PPTX"
                                        , -1);
                                        qITest.AddTest(non3, true);
                                    }
                                    // Sub-result 4 passes simply because the request was found. It
                                    // is added after sub-result 3, so the report lists the control
                                    // error check before the request.
                                    non4.UpdateTestResult(TestResult.PASS);
                                    non4.UpdateTestDesc("Tester sent Request_PPTX at " + StaticHelpers.FormatTime(opQIMsg.dStartTime, Units.NONE) + "", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(non4, opQIMsg.GlobalPktIndex, opQIMsg.dStartTime, opQIMsg.dStopTime);
                                    qITest.AddTest(non4, true);

                                    //*******************Verify PPTX*****************************************
                                    qIMsg = ObjComm.objhelper.GetQImessageResponse_PPDE(phase.qIMsgs, MsgType.QI_PROPRIETARY, opQIMsg);
                                    // The response is looked up relative to the request message.
                                    // Verify_PPDE_2_0_Response grades it as PP_TX and writes the
                                    // outcome into non5.
                                    if (qIMsg != null)
                                    {
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(qIMsg, MsgType.PP_TX, non5, false);
                                        qITest.AddTest(non5, true);
                                    }
                                    else
                                    {
                                        // A missing PPTX response is Aborted here, while a missing
                                        // PPID response further down is marked FAIL.
                                        non5.UpdateTestDesc("Response message for Request_PPTX was not found.", -1);
                                        non5.UpdateTestResult(TestResult.Aborted);

                                        qITest.AddTest(non5, true);
                                    }
                                }
                                else
                                {
                                    // Without Request_PPTX, neither sub-result 3 nor sub-result 5
                                    // is reported. The Request_PPID checks below still run.
                                    non4.UpdateTestResult(TestResult.Aborted);
                                    non4.UpdateTestDesc("Tester failed to send Request_PPTX packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(non4, true);
                                }
                                //*******************Request PPID*****************************************
                                qIMsg = null;
                                // The Request_PPID search does not depend on Request_PPTX having
                                // been found. Its control error window below starts at opQIMsg,
                                // the Request_PPTX message, and is empty when that was not found.
                                QIMsg opQImsg_PPID = ObjComm.objhelper.GetExpectedQIMessage(phase.qIMsgs, MsgType.QI_PROPRIETARY, MsgDecodedEnum.PP_SET, 0x01);
                                // Request_PPID is a PP_SET proprietary message matched with 0x01.
                                // If it is missing, sub-result 7 aborts and sub-results 6, 8 and
                                // all authentication results are left out.
                                if (opQImsg_PPID != null)
                                {
                                    List<QIMsg> control_error_pptxTillPPID = opQIMsg == null ? new List<QIMsg>() : phase.qIMsgs.FindAll(x =>
                                                    x.dStartTime >= opQIMsg.dStartTime && x.dStartTime <= opQImsg_PPID.dStartTime &&
                                                    x.msgType == MsgType.Control_Error);
                                    // This window is bounded by the Request_PPTX and Request_PPID
                                    // start times and counts Control_Error packets, with 10 or
                                    // more needed to pass.
                                    if (control_error_pptxTillPPID.Count >= 10)
                                    {
                                        non6.UpdateTestResult(TestResult.PASS);
                                        non6.UpdateTestDesc("Tester sent 10 consequent control error packets inbetween Proprietary packets"
                                        , -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(non6, control_error_pptxTillPPID.First().GlobalPktIndex, control_error_pptxTillPPID.First().dStartTime
                                        , control_error_pptxTillPPID.Last().dStopTime);
                                        qITest.AddTest(non6, true);
                                    }
                                    else
                                    {
                                        non6.UpdateTestResult(TestResult.Aborted);
                                        non6.UpdateTestDesc("Tester failed to send 10 consequent control error packets inbetween Proprietary packets"
                                        , -1);
                                        qITest.AddTest(non6, true);
                                    }

                                    // Like Request_PPTX, Request_PPID passes simply on being
                                    // found, and it is added after its control error check.
                                    non7.UpdateTestResult(TestResult.PASS);
                                    non7.UpdateTestDesc("Tester sent Request_PPID at " + StaticHelpers.FormatTime(opQImsg_PPID.dStartTime, Units.NONE) + "", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(non7, opQImsg_PPID.GlobalPktIndex, opQImsg_PPID.dStartTime, opQImsg_PPID.dStopTime);
                                    qITest.AddTest(non7, true);

                                    //*******************Verify PPID*****************************************
                                    qIMsg = ObjComm.objhelper.GetQImessageResponse_PPDE(phase.qIMsgs, MsgType.QI_PROPRIETARY, opQImsg_PPID);
                                    if (qIMsg != null)
                                    {
                                        // The PPID response is graded as PP_ID into non8.
                                        // Authentication is only checked when this response
                                        // exists.
                                        ObjComm.objhelper.Verify_PPDE_2_0_Response(qIMsg, MsgType.PP_ID, non8, false);
                                        qITest.AddTest(non8, true);

                                        //*****************Authentication****************
                                        {

                                            // The authentication messages come from
                                            // ObjComm.m_StrmSrv.AuthMsgList, the stream service's
                                            // list, not from the snapshot in qIvalidationhelper.
                                            // The helper writes its verdict into non9 and returns
                                            // the matched message. When that is null, the else
                                            // branch adds non9 and skips sub-results 10 to 14.
                                            if (ObjComm.objhelper.ValidateAuthExpectedMsgs(non9, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.AUTH_ACQ, 0, true) != null)
                                            {
                                                qITest.AddTest(non9, true);

                                                // The key response search fills non10, and non10 is
                                                // added whether or not a message matched. The
                                                // returned message is then reused for the chip
                                                // signature check.
                                                AuthMsg authMsg = ObjComm.objhelper.ValidateAuthExpectedMsgs(non10, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.AUTH_ACQ_RESP, 0, false);

                                                qITest.AddTest(non10, true);
                                                CertificateEngine objCertificate = new CertificateEngine();
                                                // The chip signature is checked against the
                                                // SIGNATURE, QUAVILOR_CHALLENGE and PPSPP_CHALLENGE
                                                // elements of the key response. A missing response,
                                                // or one with no elements, counts as an invalid
                                                // signature and fails, not aborts.
                                                if (authMsg != null && authMsg.msgElements.Count > 0)
                                                {
                                                    // All three payloads are taken from the same key
                                                    // response. A true result from
                                                    // VerifyQuavilorChipSignature is the only way
                                                    // sub-result 14 passes.
                                                    if (objCertificate.VerifyQuavilorChipSignature(authMsg.msgElements.GetMsgElement(MsgDecodedEnum.signature).PayloadBytes, authMsg.msgElements.GetMsgElement(MsgDecodedEnum.QUAVILOR_CHALLENGE).PayloadBytes
                                                        , authMsg.msgElements.GetMsgElement(MsgDecodedEnum.PPSPP_CHALLENGE).PayloadBytes) == true)
                                                    {
                                                        non14.UpdateTestResult(TestResult.PASS);
                                                        // Timing for the chip signature result is taken from
                                                        // the first QiMsg of the key response, using its
                                                        // start and stop.
                                                        ModuleHelperTPR.Map_TestResult_Index_Timing(non14, authMsg.QiMsgs.First().GlobalPktIndex, authMsg.QiMsgs.First().dStartTime
                                                        , authMsg.QiMsgs.First().dStopTime);
                                                        non14.UpdateTestDesc("Chip Signature found in the Authentication sequence was Valid", -1);
                                                        qITest.AddTest(non14, true);
                                                    }
                                                    else
                                                    {
                                                        // An invalid signature is a FAIL with no timing
                                                        // mapped, unlike the Aborted results used for
                                                        // missing packets.
                                                        non14.UpdateTestResult(TestResult.FAIL);
                                                        non14.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                        qITest.AddTest(non14, true);
                                                    }
                                                }
                                                else
                                                {
                                                    non14.UpdateTestResult(TestResult.FAIL);
                                                    non14.UpdateTestDesc("Chip Signature contained in the Authentication sequence was Not Valid.", -1);
                                                    qITest.AddTest(non14, true);
                                                }

                                                // The final authentication request is checked only
                                                // after the key request was found. The key response
                                                // and chip signature outcomes do not block it.
                                                if (ObjComm.objhelper.ValidateAuthExpectedMsgs(non11p1, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.AUTH_DATA, 0, true) != null)
                                                {
                                                    qITest.AddTest(non11p1, true);

                                                    // The final response search fills non12, which is
                                                    // added whether or not a response matched.
                                                    AuthMsg matchedFinalAut = ObjComm.objhelper.ValidateAuthExpectedMsgs(non12, ObjComm.m_StrmSrv.AuthMsgList, AuthenticationMsgType.AUTH_DATA_RESP, 0, false);

                                                    qITest.AddTest(non12, true);

                                                    // The validity of the final signature comes from the
                                                    // firmware assertion messages in the capture, not
                                                    // from the stream service list. The first assertion
                                                    // of type AUTH_DATA_RESPONSE is used.
                                                    AssersionMsg authMsg1 = qIvalidationhelper.FWassersionMsgs.Find(x => x.AuthPktType == Auth_Pkt_Type.AUTH_DATA_RESPONSE);

                                                    if (authMsg1 != null)
                                                    {
                                                        // Sub-result 13 passes only when that assertion's
                                                        // AuthStat is PASS. Any other status marks it FAIL.
                                                        if (authMsg1.AuthPktType == Auth_Pkt_Type.AUTH_DATA_RESPONSE && authMsg1.AuthStat == Auth_Status.PASS)
                                                        {
                                                            non13.UpdateTestResult(TestResult.PASS);
                                                            ModuleHelperTPR.Map_TestResult_Index_Timing(non13, authMsg1.GlobalPktIndex, authMsg1.dStartTime, authMsg1.dStopTime);
                                                            non13.UpdateTestDesc("Signature found in the Authentication sequence was Valid", -1);

                                                            qITest.AddTest(non13, true);
                                                        }
                                                        else
                                                        {
                                                            non13.UpdateTestResult(TestResult.FAIL);
                                                            non13.UpdateTestDesc("Signature contained in the Authentication sequence was Not Valid.", -1);
                                                            qITest.AddTest(non13, true);
                                                        }
                                                    }

                                                    else
                                                    {

                                                        // No AUTH_DATA_RESPONSE assertion at all means the
                                                        // signature could not be judged, so sub-result 13 is
                                                        // Aborted rather than FAIL.
                                                        non13.UpdateTestResult(TestResult.Aborted);
                                                        non13.UpdateTestDesc("Authentication Signature was not found, Verify the setup and rerun", -1);

                                                        qITest.AddTest(non13, true);
                                                    }

                                                }
                                                else
                                                    qITest.AddTest(non11p1, true);
                                            }
                                            else
                                                qITest.AddTest(non9, true);
                                        }
                                    }
                                    else
                                    {
                                        // A missing PPID response is marked FAIL, and the
                                        // authentication steps are not reported.
                                        non8.UpdateTestDesc("Response message PPID not found, Verify the setup and rerun", -1);
                                        non8.UpdateTestResult(TestResult.FAIL);
                                        qITest.AddTest(non8, true);
                                    }

                                }
                                else
                                {
                                    // Without Request_PPID, sub-results 6, 8 and 9 to 14 are left
                                    // out of the report.
                                    non7.UpdateTestResult(TestResult.Aborted);
                                    non7.UpdateTestDesc("Tester failed to Request_PPID packet, verify the setup and rerun.", -1);
                                    qITest.AddTest(non7, true);
                                }
                            }
                            else
                            {
                                // Without a load step from 490 to 510mA, only sub-results 1, 15
                                // and 2 are reported.
                                non2.UpdateTestResult(TestResult.Aborted);
                                non2.UpdateTestDesc("Tester failed to apply 500mA load current, Verify the setup and rerun.", -1);
                                qITest.AddTest(non2, true);
                            }
                        }
                        else
                        {
                            // Without the exact 250mA step, the 500mA step and everything after it
                            // are not checked.
                            non15.UpdateTestResult(TestResult.Aborted);
                            non15.UpdateTestDesc("Tester failed to apply 250mA load current, Verify the setup and rerun.", -1);
                            qITest.AddTest(non15, true);
                        }
                    }

                }
                else
                {
                    // The description is set before the result here. The message names
                    // Request_PPSET because the phase search above keys on a PP_SET message.
                    non11.UpdateTestDesc("Request_PPSET message was not found, Verify the setup and rerun.", -1);
                    non11.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(non11, true);
                }

            }
            catch (Exception ex)
            {
                // Any exception from the helpers is logged and marks the test aborted unless a
                // PASS or FAIL is already set. Sub-results already added to qITest stay in place,
                // and the rest are not reported.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_EXCEPTION, "TD_10_2_Authentication_sequence_check_PP_TX_AUTH_FLOW -> ValidateTest1()" + ex);
                qITest.UpdateTestResult(TestResult.Aborted);
            }
            return returnval;
        }

        /// <summary>
        /// Builds the status definition that waitforvalidMsgs uses while waiting. It holds one
        /// element, and that element's two texts describe whether communication with the BSUT was
        /// established.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstSM = new List<StatusMessageElement>() { };

            // Expects a Control_Error packet tied to PP_DSD. The other arguments and the 10 given
            // to StatusMessage are passed as they stand.
            StatusMessageElement sm5 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PP_DSD, null);
            sm5.strReceivedExpData = "Tester established Communication with BSUT.";
            sm5.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstSM.Add(sm5);

            return new StatusMessage(lstSM, 10);
        }
    }
}

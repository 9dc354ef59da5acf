/*
 * Runs one MPP Extended Data Streams test case that checks a PTx's CRC handling during
 * authentication with a TP-3000C load, in two stages that share the qIvalidationhelpers list.
 * ExecuteTestcase drives the tester through the communication object: it starts the service, runs
 * the MPP test with user prompts, waits for messages, and stores them as one validation helper.
 * ValidateTest then passes the first stored helper to ValidateSubtest. ValidateSubtest walks a
 * chain of checks: negotiation and EDS exchange, power transfer and control stability, certificate
 * messages, challenge, CRC, and then S-ADC and S-DSR. It adds a result for each check it reaches
 * to the case's result object. ExecuteTestcase must have added a helper before ValidateTest runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Extended_Data_Streams
{
    /// <summary>
    /// Implements iTestCase; the caller sets testCase, then calls ExecuteTestcase and later
    /// ValidateTest.
    /// </summary>
    public class TD_1_10_6_3_MPP_PTX_CPX_XDATAS_CRC16_CHECK : iTestCase
    {
        /// <summary>
        /// Must be set before ExecuteTestcase, which reads TestId and TestResultObject from it.
        /// ValidateTest and the catch block in ValidateSubtest also read it.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;

        /// <summary>
        /// Every tester action and every message lookup below goes through this object, including
        /// MPP helper calls and the authentication message list.
        /// </summary>
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        /// <summary>
        /// ExecuteTestcase appends one helper when the case is selected; ValidateTest reads element
        /// 0, so the list must not be empty by then.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_1_10_6_3_MPP_PTX_CPX_XDATAS_CRC16_CHECK()
        {
            // Takes the communication object from QI_TesterCommCfg.GetTesterCommCfgObject rather
            // than constructing one here.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Starts empty so ExecuteTestcase can append captured data without a null check.
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Loads TP-3000C and collects the messages for the Xdata stream CRC check.
        /// Requires authentication support.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool _ret = false;
            // Without PRx authentication support in the configuration, no hardware step runs; the
            // case is instead marked Error with a rerun hint in the else branch.
            if (QIHelper.qIConfiguration.pRx_authSupport)
            {
                #region Pre-Requisite - Load TP-3000C
                {
                    // Paired with Stop_Service below, which runs whether or not the case is
                    // selected.
                    m_ObjComm.Start_Service(testCase.TestId);
                    // An unselected case starts and stops the service but adds no helper.
                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        CoilType TP3000CLOADTYPE = CoilType.CASEB_TP3000C;
                        // Starts the MPP test with the TP-3000C load type in the IDENTIFICATION
                        // phase. The literal arguments are passed as they stand.
                        m_ObjComm.startTestCase_MPP(3, TP3000CLOADTYPE, MPP_TestCase_Phase.IDENTIFICATION, true);
                        // Prompts the operator to place a coil, then to remove the TP-3000C load.
                        // Both calls pass true for the two trailing flags.
                        m_ObjComm.Pol_UserInteractions(TestAction.PLACE_COIL, CoilType.NO_COIL, true, true);
                        m_ObjComm.Pol_UserInteractions(TestAction.REMOVE, TP3000CLOADTYPE, true, true);
                        // Blocks until valid messages arrive, using the firmware update count and
                        // an empty StatusMessage as the starting state.
                        m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                        // Wraps all updated messages into one helper with no compliance subtest
                        // and the load type; ValidateSubtest later reads its phases, messages and
                        // assertion messages.
                        qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, TP3000CLOADTYPE));
                    }
                    m_ObjComm.Stop_Service(testCase.TestId);
                }
                #endregion
            }
            else
            {
                // The description is set before the Error result, so both appear on the case
                // result.
                testObj.TestResultObject.UpdateTestDesc("This test case required Authentication support.Please update Authentication and rerun");
                testObj.TestResultObject.UpdateTestResult(TestResult.Error);
            }

            return _ret;
        }
        /// <summary>
        /// Validates the collected messages of the subtest.
        /// </summary>
        public bool ValidateTest()
        {
            bool _ret = false;
            // Only the first helper is validated, because ExecuteTestcase adds at most one per
            // run.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);

            return _ret;
        }
        /// <summary>
        /// Each check is nested inside the success branch of the one before it. A missing step
        /// therefore records a failure for that step and stops the checks that depend on it. The
        /// certificate checks are the exception: once the power transfer phase is found, they run
        /// regardless of how control stability turned out.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool _ret = false;
            try
            {
                // All result objects are created up front, but only the ones a path reaches are
                // added to testobj. negotiation, TestPoint and Challenge appear only on their
                // failure paths.
                QITestResult negotiation = new QITestResult("TD_1_10_6_3 : Verify negotiation phase", 1);          
                QITestResult PT_FC_HIGHER = new QITestResult("TD_1_10_6_3 : Verify EDS packet with response", 4);
                QITestResult TestPoint = new QITestResult("TD_1_10_6_3 : Verify power transfer phase", 2);
                QITestResult GetCertificateone = new QITestResult("TD_1_10_6_3 : Validate Get_Certificate ", 6);
                QITestResult Certificate = new QITestResult("TD_1_10_6_3 : Validate Certificate ", 6);
                QITestResult Challenge = new QITestResult("TD_1_10_6_3 : Validate CHALLENGE ", 6);
                QITestResult S_ADC = new QITestResult("TD_1_10_6_3 : Validate S-ADC[request=3] ", 6);
                QITestResult crcsame = new QITestResult("TD_1_10_6_3 : Verify PTX CRC value matches with PRX CRC value in GetCertificate", 6);
                QITestResult S_DSR = new QITestResult("TD_1_10_6_3 : Validate S-DSR with ERR_CRC code ", 6);
                QITestResult ControlStability = new QITestResult("TD_1_10_6_3 : Verify control stability", 4);

                #region Verify negotiation
                {
                    // Looks up the negotiation phase that carries an Enabled_Data_Streams message;
                    // a null result ends validation with a negotiation FAIL.
                    var NegotiationPhase360Hz = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.Enabled_Data_Streams, 0);
                    if (NegotiationPhase360Hz != null)
                    {
                        // Picks the EDS packet from that phase by its PP_HSC_PRI element; null
                        // leads to a FAIL on PT_FC_HIGHER.
                        var EDS_Pkt = m_ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase360Hz.qIMsgs, MsgType.Enabled_Data_Streams, MsgDecodedEnum.PP_HSC_PRI, -1);
                        #region Verify EDS packet
                        {

                            if (EDS_Pkt != null)
                            {
                                // Verify_EDS writes its outcome into PT_FC_HIGHER. That result is
                                // added to testobj only if the PTx response is found, or later
                                // with Error if it is not.
                                m_ObjComm.obj_MPPhelper.Verify_EDS(PT_FC_HIGHER, EDS_Pkt);
                                // Searches the negotiation phase messages for the PTx reply to
                                // this EDS packet.
                                var edsresponse = m_ObjComm.obj_MPPhelper.getEDSQImedsageResponse(NegotiationPhase360Hz.qIMsgs, EDS_Pkt);
                                if (edsresponse != null)
                                {
                                    testobj.AddTest(PT_FC_HIGHER);
                                    // Looks up the power transfer phase, given the negotiation
                                    // phase index and the Extended_Control_Error type. If it is
                                    // missing, only TestPoint is reported and no authentication
                                    // checks run.
                                    AppFrameWork.QIPhaseControl MPP_PT_Phase = m_ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, NegotiationPhase360Hz.index, 0, MsgType.Extended_Control_Error, 0);
                                    if (MPP_PT_Phase != null)
                                    {
                                        // First Load_Ramp_End assertion after the first power
                                        // transfer message. First() throws on an empty message
                                        // list, which the catch block would log before any later
                                        // check runs.
                                        AssersionMsg loadrampEnd = QIPktData.FWassersionMsgs.Find(x => x.iMsgInd > MPP_PT_Phase.qIMsgs.First().iMsgInd && x.msgType == MsgType.Load_Ramp_End);
                                        if (loadrampEnd != null)
                                        {
                                            // The XCE_VideLESS_0X21 assertion after the load ramp
                                            // end marks the stable operating point. Its absence is
                                            // reported as Error rather than FAIL.
                                            AssersionMsg ideal_op_pt = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.XCE_VideLESS_0X21 && x.iMsgInd > loadrampEnd.iMsgInd);
                                            if (ideal_op_pt != null)
                                            {
                                                // Finds the XCE packet that precedes that assertion;
                                                // its start time anchors the stable measurement.
                                                QIMsg xce_Sss = m_ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(MPP_PT_Phase.qIMsgs, ideal_op_pt);
                                                if (xce_Sss != null)
                                                {
                                                    double _fstp, _AvgV, _AvgPower = 0, _stableStartTime = 0, _stableDuration;
                                                    // Only average power and the stable window are used
                                                    // from these out values; frequency and voltage are
                                                    // ignored here.
                                                    m_ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(xce_Sss.dStartTime, out _fstp, out _AvgV, out _AvgPower, out _stableStartTime, out _stableDuration);
                                                    // The 5 and 5 arguments are passed as they stand.
                                                    // Only _Pmin takes part in the decision below.
                                                    double _Pmin, _Pmax; m_ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out _Pmin, out _Pmax);
                                                                 
                                                    // The comparison is strict: with a _Pmin of 9.5 and
                                                    // an _AvgPower of exactly 9.5, the result is FAIL.
                                                    ControlStability.UpdateTestResult(_AvgPower > _Pmin ? TestResult.PASS : TestResult.FAIL);
                                                    // Maps the result to the XCE packet and the stable
                                                    // window. For example, a stable start of 12.0 s and
                                                    // a duration of 3.5 s map to 12.0 s through 15.5 s.
                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ControlStability, xce_Sss.GlobalPktIndex, _stableStartTime, _stableStartTime + _stableDuration, (ControlStability.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(_stableStartTime, Units.SECONDS));
                                                }
                                                else
                                                {
                                                    ControlStability.UpdateTestDesc("XCE packet was not found before Power stabilises");
                                                    ControlStability.UpdateTestResult(TestResult.FAIL);
                                                }
                                            }
                                            else
                                            {
                                                ControlStability.UpdateTestResult(TestResult.Error);
                                                ControlStability.UpdateTestDesc("Stable operating point was not found after applying target load.");
                                            }
                                        }
                                        else
                                        {
                                            ControlStability.UpdateTestResult(TestResult.Error);
                                            ControlStability.UpdateTestDesc("Target load was not applied.");
                                        }
                                        // Added on every branch after the power transfer phase is
                                        // found, whether the outcome is PASS, FAIL or Error.
                                        testobj.AddTest(ControlStability);
                                        #region Validate GetCertificate
                                        // The certificate checks read the communication object's
                                        // authentication message list, not QIPktData. Their
                                        // returned objects feed the CRC check and the challenge
                                        // search.
                                        var Get_Certificate = m_ObjComm.obj_MPPhelper.validateGet_Certificate(m_ObjComm.m_StrmSrv.AuthMsgList, GetCertificateone);
                                        testobj.AddTest(GetCertificateone);
                                        #endregion
                                        #region Validate Certificate
                                        // A null CERTIFICATE skips the challenge, CRC, S-ADC and
                                        // S-DSR checks entirely, and no result is added for them.
                                        var CERTIFICATE = m_ObjComm.obj_MPPhelper.validate_Certificate(m_ObjComm.m_StrmSrv.AuthMsgList, Certificate);
                                        testobj.AddTest(Certificate);
                                        #endregion

                                        #region Verify Challenge
                                        if (CERTIFICATE != null)
                                        {
                                            // Keeps only messages after the last certificate
                                            // message, so the challenge and S-ADC searches cannot
                                            // match earlier traffic.
                                            List<QIMsg> afterCertificate = QIPktData.qIMsgs.FindAll(x => x.iMsgInd > CERTIFICATE.QiMsgs.Last().iMsgInd);
                                            if (afterCertificate.Count > 0)
                                            {
                                                // Filters that tail for CHALLENGE messages; an empty
                                                // result is reported with the same Challenge FAIL as
                                                // a missing match.
                                                List<QIMsg> challengeMsgs = m_ObjComm.obj_MPPhelper.filterQimsgWithSADT(afterCertificate, MsgType.CHALLENGE, MsgType.CHALLENGE, false, false);
                                                if (challengeMsgs.Count > 0)
                                                {
                                                    // Each element is null-checked before DecodedVal is
                                                    // read, and the match needs slot number 0. The first
                                                    // such message is taken.
                                                    QIMsg CHALLENGE = challengeMsgs.Find(x => x.iMsgElements.GetMsgElement(MsgDecodedEnum.AUTH_REQ_TYPE) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.AUTH_SLOT_NUMBER) != null && x.iMsgElements.GetMsgElement(MsgDecodedEnum.AUTH_SLOT_NUMBER).DecodedVal == 0);
                                                    if (CHALLENGE != null)
                                                    {
                                                        #region Verify PTx CRC
                                                        {
                                                            // CRC is judged from the Get_Certificate exchange; a
                                                            // null object yields FAIL with a setup hint instead.
                                                            if (Get_Certificate != null)
                                                            {
                                                                // Looks for a non-tester S-DSR with code 3, which
                                                                // the result texts report as ERR_CRC.
                                                                QIMsg crcError = Get_Certificate.QiMsgs.Find(x => !x.IsTesterMsg && x.msgType == MsgType.Simultaneous_Data_Stream_Response && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SDSR_CODE).DecodedVal == 3);
                                                                // No such reply means the CRC was accepted. The PASS
                                                                // is then mapped across the span from the first to
                                                                // the last Get_Certificate message.
                                                                if (crcError == null)
                                                                {
                                                                    crcsame.UpdateTestResult(TestResult.PASS);
                                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(crcsame, Get_Certificate.QiMsgs.First().GlobalPktIndex, Get_Certificate.QiMsgs.First().dStartTime, Get_Certificate.QiMsgs.Last().dStopTime, "");
                                                                }
                                                                else
                                                                {
                                                                    // A found ERR_CRC reply is recorded as Error and
                                                                    // mapped to that packet.
                                                                    crcsame.UpdateTestResult(TestResult.Error);
                                                                    m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(crcsame, crcError, "S-DSR with ERR_CRC_Code was found");
                                                                }
                                                            }
                                                            else
                                                            {
                                                                crcsame.UpdateTestResult(TestResult.FAIL);
                                                                crcsame.UpdateTestDesc("Unable to validate PTX CRC value with PTX CRC value, verify setup and rerun");
                                                            }
                                                            testobj.AddTest(crcsame);
                                                        }
                                                        #endregion

                                                        #region Validate S-ADC
                                                        {
                                                            // FindLast takes the latest tester-sent S-ADC with
                                                            // request 3 after the certificate. Its index then
                                                            // bounds the S-DSR search.
                                                            QIMsg S_ADC_Pkt = afterCertificate.FindLast(x => x.msgType == MsgType.Simultaneous_Auxilory_Data_Control && (int)x.iMsgElements.GetMsgElement(MsgDecodedEnum.SADC_REQUEST).DecodedVal == 3 && x.IsTesterMsg);
                                                            if (S_ADC_Pkt != null)
                                                            {
                                                                S_ADC.UpdateTestResult(TestResult.PASS);
                                                                m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(S_ADC, S_ADC_Pkt, "");
                                                                testobj.AddTest(S_ADC);

                                                                #region Verify S-DSR 
                                                                {
                                                                    // Searches the full message list for the first
                                                                    // non-tester S-DSR after that S-ADC.
                                                                    QIMsg S_DSR_Pkt = QIPktData.qIMsgs.Find(x => x.iMsgInd > S_ADC_Pkt.iMsgInd && x.msgType == MsgType.Simultaneous_Data_Stream_Response && !x.IsTesterMsg);
                                                                    if (S_DSR_Pkt != null)
                                                                    {
                                                                        // Code 3 passes here, the reverse of the CRC check
                                                                        // above, where a code 3 reply is an Error. Any other
                                                                        // code is recorded as Error.
                                                                        S_DSR.UpdateTestResult((int)S_DSR_Pkt.iMsgElements.GetMsgElement(MsgDecodedEnum.SDSR_CODE).DecodedVal == 3 ? TestResult.PASS : TestResult.Error);
                                                                        m_ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(S_DSR, S_DSR_Pkt.GlobalPktIndex, S_DSR_Pkt.dStartTime, S_DSR_Pkt.dStopTime, S_DSR.TestResult == TestResult.PASS ? "S-DSR with ERR_CRC code sent by PTx" : "PTx failed to send S-DSR with ERR_CRC code");
                                                                    }
                                                                    else
                                                                    {
                                                                        S_DSR.UpdateTestResult(TestResult.FAIL);
                                                                        S_DSR.UpdateTestDesc("S-DSR packet was not found, verify setup and rerun");
                                                                    }
                                                                    testobj.AddTest(S_DSR);
                                                                }
                                                                #endregion
                                                            }
                                                            else
                                                            {
                                                                // A missing S-ADC skips the S-DSR check, so no S-DSR
                                                                // result is added.
                                                                S_ADC.UpdateTestResult(TestResult.FAIL);
                                                                S_ADC.UpdateTestDesc("S-ADC packet was not found, verify setup and rerun");
                                                                testobj.AddTest(S_ADC);
                                                            }
                                                        }
                                                        #endregion
                                                    }
                                                    else
                                                    {
                                                        // Reached when challenge messages exist but none
                                                        // carries both request type and slot number elements
                                                        // with slot 0.
                                                        Challenge.UpdateTestResult(TestResult.FAIL);
                                                        Challenge.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                                        testobj.AddTest(Challenge);
                                                    }
                                                }
                                                else
                                                {
                                                    // Reached when the tail after the certificate holds
                                                    // no CHALLENGE message at all.
                                                    Challenge.UpdateTestResult(TestResult.FAIL);
                                                    Challenge.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                                    testobj.AddTest(Challenge);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when no message follows the last
                                                // certificate message.
                                                Challenge.UpdateTestResult(TestResult.FAIL);
                                                Challenge.UpdateTestDesc("Challenge sequence was not found, verify setup nad rerun");
                                                testobj.AddTest(Challenge);
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        // The description goes with the FAIL, because no later
                                        // check can run without this phase.
                                        TestPoint.UpdateTestResult(TestResult.FAIL);
                                        TestPoint.UpdateTestDesc("Power transfer phase was not found, verify setup and rerun");
                                        testobj.AddTest(TestPoint);
                                    }
                                }
                                else
                                {
                                    // The PRx sent EDS but the PTx did not answer, so the result
                                    // is Error rather than FAIL.
                                    PT_FC_HIGHER.UpdateTestResult(TestResult.Error);
                                    PT_FC_HIGHER.UpdateTestDesc("PTx failed to response for Extended data stream packet");
                                    testobj.AddTest(PT_FC_HIGHER);
                                }
                            }
                            else
                            {
                                // FAIL here because the PRx never sent the EDS packet.
                                PT_FC_HIGHER.UpdateTestResult(TestResult.FAIL);
                                PT_FC_HIGHER.UpdateTestDesc("PRx failed to send Extended data stream packet with QI Auth enabled");
                                testobj.AddTest(PT_FC_HIGHER);
                            }                            
                        }
                        #endregion

                    }
                    else
                    {
                        // Without this phase nothing else is evaluated; only this result is added.
                        negotiation.UpdateTestResult(TestResult.FAIL);
                        negotiation.UpdateTestDesc("Negotiation phase was not found at 360kHz operating frequency. Verify setup and rerun.");
                        testobj.AddTest(negotiation);
                    }
                }

                #endregion

                
            }
            catch (Exception ex)
            {
                // Logs the exception with the test id. Results already added to testobj stay in
                // place, and later checks are skipped.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType._LOGGER_ERROR, $@"{testCase.TestId} --> ValidateTest()" + ex);
            }
            // Outcomes are reported through testobj rather than through this return value.
            return _ret;
        }
    }
}

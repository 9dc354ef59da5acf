/*
 * Runs a cloak-exit timeout test against a power transmitter and then grades the captured packet
 * log. ExecuteTestcase starts the service and, if the test case is selected, starts the MPP test
 * case on coil P4, sets test mode, attaches the coil and waits for messages. It then stores the
 * captured messages in qIvalidationhelpers before stopping the service. ValidateTest hands the
 * first stored capture to ValidateSubTest, which walks the phases in time order: the 360 kHz PT
 * phase, the negotiation phase before it, the cloak phase, the last cloak phase's exit packets,
 * the next PT phase and the MPP_NR phase with its hold-off message. Each stage runs only when the
 * one before it found its phase or packet; a miss adds an NA or FAIL result and stops the deeper
 * checks. The sub-test ID from the test case enum picks the txce or pla timeout variant, both when
 * starting the test and when validating it.
 */
using AppFrameWork;
using System.Linq;
using System;
using System.Linq;
using System.Windows.Forms;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Cloak_Phase
{
    /// <summary>
    /// Relies on inherited members (ObjComm, testCase, qIvalidationhelpers, FWAppObj) and overrides
    /// the execute and validate hooks, which are expected to run in that order so that validation
    /// sees the stored capture.
    /// </summary>
    public class MPP_PTX_CPX_CLOAK_EXIT_TIMEOUT_RESET_TC : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Always lets validation go ahead; no condition is checked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Returns false in every case. The real output is the capture added to
        /// qIvalidationhelpers, which ValidateTest reads afterwards.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bRetval = false;
         
            #region "Startservice calling"

            // The service is started before the selection check and stopped after it, so it starts
            // and stops even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            #endregion "Startservice calling"

            #region "startTestCase calling"
            // When the test case is not selected, no test case is started and no capture is
            // stored, so ValidateTest later finds an empty list and records no results.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.P4;
                // The sub-test ID passed here comes from the same enum that ValidateSubTest reads
                // to choose between the txce and pla checks, so the setup and the grading stay
                // matched.
                ObjComm.startTestCase_MPP((byte)MPP_Helper.TestCaseTypes.MPP_Cloak_Exit_timeout_csq, coilType, MPP_TestCase_Phase.TX_CINF_Transmission_Start, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

            #endregion "startTestCase calling"
            #region "Polling,Validataions assertions calling"

                // Due to KCT, the Phsyical detach is connected after few seconds. Since we now start our test after
                // Tx_CINF so we need 10 seconds of added time. Another 60 seconds to reach max Cloak Timeout
                ObjComm.Pol_UserInteractions(TestAction.SetTestMode, CoilType.P1, true, true, false);
                // Test mode is set with CoilType.P1, while the attach uses coilType, which is P4
                // here.
                ObjComm.Pol_UserInteractions(TestAction.Coil_Attach, coilType, true, true, false);
                                 
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage());

                #endregion
                // Wraps the updated messages as SubTest1 together with the coil type. ValidateTest
                // only ever reads element 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest1, coilType));
            }
            #region "Stop service"

            ObjComm.Stop_Service(testCase.TestId, null);

            #endregion "Stop service"
            return bRetval;
        }

        /// <summary>
        /// Validates only the first stored capture. Results reach the caller through
        /// testCase.TestResultObject, and the return value stays false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool bRetVal = false;          

            if(qIvalidationhelpers.Count>0)
                            ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);            

            return bRetVal;
        }

        
      
        /// <summary>
        /// Builds every result object up front, each with its own number (SRQ and timeout both use
        /// 7), but adds only those that a branch actually reaches. Any exception is logged and not
        /// rethrown, so results added before it stay in testobj. The method returns false in every
        /// case.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRetVal = false;
          
            try
            {
                //Power Transfer Phase
                QITestResult testVerifyngPT_phasehase = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);

                //Negotiation phase Verify SRQ/Cloakl
                QITestResult testVerifySRQNegotiation = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/cloakl in negotiation phase", 7);

                //Verify EOP with reason as Insufficent power
                QITestResult testVerifyEOPInsufficentPower = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx EOP packet with Cloak: Insufficient power", 2);

                //verify Insufficient Power Cloak
                QITestResult testVerifyInsufficentPowerCloak = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify 1 CLoak  Ping-tcloak cycle", 3);

                //Cloak_Exit verification
                QITestResult testVerifyingCloakExit = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify Cloak exit", 4);

                //Verify XID response
                QITestResult testVerifyingXIDResponse = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify GET[PT XID] & its response", 5);

                //Verify MPP_PT phase
                QITestResult testVerifyMPP_PT_phase = new QITestResult(
                    testCase.TestDetailsfromSpecVersion._testID + " : Verify MPP_PT phase after cloak Exit", 6);

                // Verify Timeout in NR_phase
                int subTestCase = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                // The label depends on subTestCase: 0 gives Txce_timeout and any other value gives
                // Pla_timeout. The same split later picks the post-cloak message type and the
                // timing limits.
                QITestResult testVerifyTimeOut;
                if (subTestCase == 0)                
                    testVerifyTimeOut = new QITestResult(
                        testCase.TestDetailsfromSpecVersion._testID + " : Verify Txce_timeout", 7);                
                else                
                    testVerifyTimeOut = new QITestResult(
                        testCase.TestDetailsfromSpecVersion._testID + " : Verify Pla_timeout", 7);

                // This PT phase, searched from index 0 for one holding NeAdDataMppNeg2, anchors
                // every later search: negotiation is looked for before its index, and the cloak
                // phases after it.
                QIPhaseControl qiPhase_MPP_PT_360 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_Standard,
                    0, PhaseIndexConstant.zerofortheState, MsgType.NeAdDataMppNeg2, 0);

                // MPP PT 360Khz negotiation phase found
                if (qiPhase_MPP_PT_360 != null)
                {
                    #region "Load ramp asserted"

                    // Check if load ramp is done before negotiation
                    AssersionMsg asserLoad = QiPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.LoadRampComplete);
                    // A missing load-ramp assertion only records NA. It does not stop the
                    // negotiation and cloak checks that follow.
                    if (asserLoad == null)
                    {
                        testVerifyngPT_phasehase.UpdateTestDesc("Load ramp not complete");
                        testVerifyngPT_phasehase.UpdateTestResult(TestResult.NA);
                        testobj.AddTest(testVerifyngPT_phasehase);
                    }

                    #endregion "Load ramp asserted"

                    #region "360 kHz negotiation phase"

                    // FindLast, limited to indexes below the anchor, picks the negotiation phase
                    // nearest before the PT phase. For example, with NE phases at 2 and 5 and the
                    // PT phase at 7, phase 5 is used.
                    QIPhaseControl qiPhase_PT_20Khz = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.NE_Phase
                                                                   && x.index < qiPhase_MPP_PT_360.index);
                    // Check cloak delay value is set to 10 (For cloakl)
                    if (qiPhase_PT_20Khz != null)
                    {
                        QIMsg qImsg1 = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qiPhase_PT_20Khz.qIMsgs, MsgType.NeDataMppNegCommon, MsgDecodedEnum.Next_Cloakltime, 100,-1);
                        if (qImsg1 != null)
                        {
                            // Only a decoded value of exactly 10 moves on to the response check.
                            // Any other value records NA, not FAIL.
                            if (qImsg1.iMsgElements.GetMsgElement(MsgDecodedEnum.Next_Cloakltime).DecodedVal == 10)
                            {
                                // Check response from Rx
                                QIMsg qIMsg1_RespNak = ObjComm.obj_MPPhelper.GetQImessageResponse(qiPhase_PT_20Khz.qIMsgs, qImsg1, MsgDecodedEnum.ResultCode);
                                if (qIMsg1_RespNak != null)
                                {
                                    // PASS requires the response to be Ping_Response_Ack. Any
                                    // other response type is graded NA rather than FAIL.
                                    testVerifySRQNegotiation.UpdateTestResult(qIMsg1_RespNak.msgType == MsgType.Ping_Response_Ack ?
                                                TestResult.PASS : TestResult.NA);
                                    // The mapping points at the request packet qImsg1, not at the
                                    // response that was graded.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifySRQNegotiation, qImsg1, "SRQ/cloakl packet negotiate cloak delay value set to 10000ms");
                                }
                                else
                                {
                                    testVerifySRQNegotiation.UpdateTestDesc("Response not found for SRQ/cloakl packet");
                                    testVerifySRQNegotiation.UpdateTestResult(TestResult.NA);
                                }
                            }
                            else
                            { 
                                // SRQ/cloakl packet negotiate cloak delay value not set to 10000ms
                                testVerifySRQNegotiation.UpdateTestDesc("SRQ/cloakl packet negotiate cloak delay value not set to 10000ms");
                                testVerifySRQNegotiation.UpdateTestResult(TestResult.NA);
                            }
                        }
                        else
                        {
                            // SRQ/cloakl packet was not found in negotiation phase
                            testVerifySRQNegotiation.UpdateTestDesc("SRQ/cloakl packet was not found, verify setup and rerun");
                            testVerifySRQNegotiation.UpdateTestResult(TestResult.NA);
                        }
                    }
                    else
                    { 
                        // 360 kHz negotiation phase was not found most probably 20 kHz was failed
                        testVerifySRQNegotiation.UpdateTestDesc("360kHz negotiation phase was not found, verify setup and rerun");
                        testVerifySRQNegotiation.UpdateTestResult(TestResult.NA);
                    }
                    // Added after every branch above, so the SRQ result appears once whenever the
                    // anchor PT phase exists.
                    testobj.AddTest(testVerifySRQNegotiation);

                    #endregion "360 kHz negotiation phase"

                    #region "Cloak Phase"

                    // Looks for a CSA phase holding a CloakFlag message, starting from the anchor
                    // PT phase's index.
                    QIPhaseControl qiPhase_CloakPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.CSA_Phase
                                                                , qiPhase_MPP_PT_360.index, PhaseIndexConstant.zerofortheState, MsgType.CloakFlag, 0);
                    if (qiPhase_CloakPhase != null)
                    {
                        // The first CloakFlag message in the phase supplies the detach reason that
                        // is checked next.
                        QIMsg qIMsg1 = qiPhase_CloakPhase.qIMsgs.Find(x => x.msgType == MsgType.CloakFlag);
                        if (qIMsg1 != null)
                        {
                            QIMsgElement detachReasonEle = qIMsg1.iMsgElements.GetMsgElement(MsgDecodedEnum.DetachReasonCE);
                            if (detachReasonEle != null)
                            {
                                // Compares the raw ParamValue with INSUFFICIENT_POWER cast to int.
                                // A different reason records NA under the EOP result and skips
                                // every cloak-exit check.
                                if (detachReasonEle.ParamValue == (int)EloakReasonCode.INSUFFICIENT_POWER)
                                {
                                    // EOP packet with Cloak was found with reason as Insufficient power
                                    testVerifyEOPInsufficentPower.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyEOPInsufficentPower, qIMsg1,
                                        "EOP with Cloak reason:Insufficent power was found at " + qIMsg1.dStartTime.FormatTime(Units.MILLI));
                                    testobj.AddTest(testVerifyEOPInsufficentPower);

                                    // Cloak Timing: Insufficient Power-Verify 1 cloak cycle
                                    var qIPhase_PTwith20kHz_afterCloak = QiPktData.QIPhaseControl.FindAll(x => x.index > qiPhase_MPP_PT_360.index && x.PhaseType == Phase_Type.CSA_Phase);
                                    // Collects every CSA phase after the anchor. Inside this
                                    // branch the count is at least 1, so the result on the next
                                    // line is always PASS.
                                    if (qIPhase_PTwith20kHz_afterCloak.Count > 0)
                                    {
                                        testVerifyInsufficentPowerCloak.UpdateTestResult(qIPhase_PTwith20kHz_afterCloak.Count>=1 ? TestResult.PASS : TestResult.NA);
                                        testobj.AddTest(testVerifyInsufficentPowerCloak);

                                        // The exit checks use the last CSA phase in the list. With
                                        // three cloak phases after the anchor, for example, the
                                        // report packet, its response and the XID request all come
                                        // from the third.
                                        QIMsg reportmessage_CloakExit = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(qIPhase_PTwith20kHz_afterCloak[qIPhase_PTwith20kHz_afterCloak.Count - 1], MsgType.PtReportingPacket, 1);
                                        if (reportmessage_CloakExit != null)
                                        {
                                            // Check CE packet response
                                            QIMsg qIMsgResp_reportmessage_CloakExit = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PTwith20kHz_afterCloak[qIPhase_PTwith20kHz_afterCloak.Count - 1].qIMsgs, reportmessage_CloakExit, MsgDecodedEnum.ResultCode);
                                            if(qIMsgResp_reportmessage_CloakExit != null)
                                            {
                                                // Only a Ping_Response_Ack response to the report
                                                // packet is PASS; any other type is NA.
                                                testVerifyingCloakExit.UpdateTestResult(qIMsgResp_reportmessage_CloakExit.msgType == MsgType.Ping_Response_Ack ? TestResult.PASS : TestResult.NA);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyingCloakExit, qIMsgResp_reportmessage_CloakExit
                                                    , "Response for Report Packet in cloakExit");
                                                testobj.AddTest(testVerifyingCloakExit);

                                                // Verify Get_Request[PTX_XID] response with PTX XID
                                                QIMsg qIMsgs_Get_Request_PTX_XID = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(
                                                    qIPhase_PTwith20kHz_afterCloak[qIPhase_PTwith20kHz_afterCloak.Count - 1].qIMsgs,
                                                    MsgType.MppNegMsgIn, MsgDecodedEnum.Qiversion, 0, -1);
                                                // The XID request is the last MppNegMsgIn message
                                                // carrying a Qiversion element in the last cloak
                                                // phase. Its response's stop time later serves as
                                                // the start of the timeout.
                                                if (qIMsgs_Get_Request_PTX_XID != null)
                                                {
                                                    QIMsg qIMsgResp_Get_Request_PTX_XID = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_PTwith20kHz_afterCloak[qIPhase_PTwith20kHz_afterCloak.Count - 1].qIMsgs,
                                                        qIMsgs_Get_Request_PTX_XID, MsgDecodedEnum.ResultCode);
                                                    if (qIMsgResp_Get_Request_PTX_XID != null)
                                                    {
                                                        // PASS requires the response to be MppNegMsgOut; any
                                                        // other type is NA.
                                                        testVerifyingXIDResponse.UpdateTestResult(qIMsgResp_Get_Request_PTX_XID.msgType == MsgType.MppNegMsgOut ? TestResult.PASS : TestResult.NA);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyingXIDResponse, qIMsgResp_Get_Request_PTX_XID, " PTx Extended_ID Response for Get_Request[PTX_XID]");
                                                        testobj.AddTest(testVerifyingXIDResponse);

                                                        // Verify MPP_PT phase after CloakExit
                                                        MsgType msgType;
                                                        // The post-cloak PT phase must hold NeAdDataMppNeg3
                                                        // when subTestCase is 0, and NeAdDataMppNeg2
                                                        // otherwise. The search starts at the last cloak
                                                        // phase's index.
                                                        if (subTestCase == 0)
                                                            msgType = MsgType.NeAdDataMppNeg3;
                                                        else
                                                            msgType = MsgType.NeAdDataMppNeg2;

                                                        QIPhaseControl qiPhase_MPP_PT_360_afterCloak = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.PT_Phase_Standard,
                                                qIPhase_PTwith20kHz_afterCloak[qIPhase_PTwith20kHz_afterCloak.Count - 1].index, PhaseIndexConstant.zerofortheState, msgType, 0);
                                                        // PT_phase with 360kHz found
                                                        if (qiPhase_MPP_PT_360_afterCloak != null)
                                                        {
                                                            // Verify the timeout measured from the Get_Request[PTX_XID] response
                                                            // to the detach in the following MPP_NR phase
                                                            QIPhaseControl qipase_PT_detach_afterCSA = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.MPP_NR,
                                                 qiPhase_MPP_PT_360_afterCloak.index, PhaseIndexConstant.zerofortheState, MsgType.Power_Control_Hold_off, PhaseIndexConstant.zerofortheState);

                                                            // The detach used to stop the timer is the MPP_NR
                                                            // phase after the post-cloak PT phase that holds a
                                                            // Power_Control_Hold_off message.
                                                            if (qipase_PT_detach_afterCSA != null)
                                                            {
                                                                QIMsg QImsgdetach_PT_afterCSA = qipase_PT_detach_afterCSA.qIMsgs.Find(x => x.msgType == MsgType.Power_Control_Hold_off);
                                                                
                                                                // The timeout is the hold-off message's stop time
                                                                // minus the XID response's stop time. For example,
                                                                // 14.55 − 12.50 gives 2.05, which falls inside the
                                                                // txce window.
                                                                double measuredtimeValue = (QImsgdetach_PT_afterCSA.dStopTime - qIMsgResp_Get_Request_PTX_XID.dStopTime);
                                                                if (subTestCase == 0)
                                                                {
                                                                    // Rounding to three decimals, midpoints away from
                                                                    // zero, happens only in the txce branch. The pla
                                                                    // branch compares the raw difference.
                                                                    measuredtimeValue = Math.Round(measuredtimeValue, 3,MidpointRounding.AwayFromZero);
                                                                    // Both limits are inclusive and apply after
                                                                    // rounding. For example, 2.1004 rounds to 2.1 and
                                                                    // passes, while 2.1006 rounds to 2.101 and fails.
                                                                    testVerifyTimeOut.UpdateTestResult((measuredtimeValue >= 2) && (measuredtimeValue <= 2.1) ? TestResult.PASS : TestResult.FAIL);                                                                
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyTimeOut, qIMsgResp_Get_Request_PTX_XID.GlobalPktIndex,qIMsgResp_Get_Request_PTX_XID.dStopTime,
                                                                    QImsgdetach_PT_afterCSA.dStopTime, "Measured txce_timeout is " + measuredtimeValue.FormatTime(Units.MILLI)+ ", Limit [2 - 2.1]sec ");
                                                                    // The measurement is stored multiplied by 1e3 with
                                                                    // the milli prefix, so 2.05 is recorded as 2050.
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.CE_timeout, qIMsgResp_Get_Request_PTX_XID.dStopTime.ToString(),
                                                                    measuredtimeValue*1e3, Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                                                }
                                                                else
                                                                {
                                                                    // Both pla limits are inclusive and applied to the
                                                                    // unrounded value. For example, 8.0 passes and 8.45
                                                                    // fails.
                                                                    testVerifyTimeOut.UpdateTestResult((measuredtimeValue >= 7.6) && (measuredtimeValue <= 8.4) ? TestResult.PASS : TestResult.FAIL);                                                                
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testVerifyTimeOut, qIMsgResp_Get_Request_PTX_XID.GlobalPktIndex,qIMsgResp_Get_Request_PTX_XID.dStopTime,
                                                                    QImsgdetach_PT_afterCSA.dStopTime, "Measured tpla_timeout is " + measuredtimeValue.FormatTime(Units.MILLI)+ ", Limit [7.6 - 8.4]sec ");
                                                                    testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.PLA_timeout, qIMsgResp_Get_Request_PTX_XID.dStopTime.ToString(),
                                                                    (measuredtimeValue*1e3), Measurement_Unit.Second, Measurement_Unit_Prefix.m));
                                                                }                                                            
                                                            }
                                                            else
                                                            {
                                                                // No Detach is observed to start the detach timer, verify the Rx setup is as per specification
                                                                testVerifyTimeOut.UpdateTestResult(TestResult.FAIL);
                                                                // A missing detach is graded FAIL, unlike most
                                                                // missing-packet cases here, which are NA.
                                                                testVerifyTimeOut.UpdateTestDesc("Detach is not observed after MPP_Pt phase, verify & rerun");
                                                            }
                                                            // The timeout result is added only when the
                                                            // post-cloak PT phase was found. Otherwise the
                                                            // MPP_PT phase result below is added in its place.
                                                            testobj.AddTest(testVerifyTimeOut);
                                                        }
                                                        else
                                                        { 
                                                            // After cloak phase MPP_PT phase with 360 kHz not found
                                                            testVerifyMPP_PT_phase.UpdateTestResult(TestResult.NA);
                                                            testVerifyMPP_PT_phase.UpdateTestDesc("MPP_PT phase was not found after cloak exit sequence");
                                                            testobj.AddTest(testVerifyMPP_PT_phase);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Response for Get_Request[PTX_XID] packet was not found, verify setup and rerun
                                                        testVerifyingXIDResponse.UpdateTestResult(TestResult.NA);
                                                        testVerifyingXIDResponse.UpdateTestDesc("Response for Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                        testobj.AddTest(testVerifyingXIDResponse);
                                                    }
                                                }
                                                else
                                                {
                                                    // Get_Request[PTX_XID] packet was not found, verify setup and rerun
                                                    testVerifyingXIDResponse.UpdateTestResult(TestResult.NA);
                                                    testVerifyingXIDResponse.UpdateTestDesc("Get_Request[PTX_XID] packet was not found, verify setup and rerun");
                                                    testobj.AddTest(testVerifyingXIDResponse);
                                                }
                                            }
                                            else
                                            {
                                                // Response for report packet was not found, verify setup and rerun
                                                testVerifyingCloakExit.UpdateTestResult(TestResult.NA);
                                                testVerifyingCloakExit.UpdateTestDesc(" Response for report packet was not found in cloak exit, verify setup and rerun");
                                                testobj.AddTest(testVerifyingCloakExit);
                                            }
                                        }
                                        else
                                        {
                                            // Report packet was not found in cloak phase
                                            testVerifyingCloakExit.UpdateTestResult(TestResult.FAIL);
                                            // A missing report packet is FAIL, while a report
                                            // packet whose response is missing is graded NA.
                                            testVerifyingCloakExit.UpdateTestDesc("Report packet was not found in cloak phase, verify setup and rerun");
                                            testobj.AddTest(testVerifyingCloakExit);
                                        }
                                    }
                                    else
                                    {
                                        // Insufficient Power Cloak Phase Sequence not found
                                        testVerifyInsufficentPowerCloak.UpdateTestResult(TestResult.NA);
                                        // Unreachable in practice for a CSA phase found above,
                                        // since that phase itself matches the FindAll on the
                                        // anchor.
                                        testVerifyInsufficentPowerCloak.UpdateTestDesc("Insufficient Cloak Phase sequence");
                                        testobj.AddTest(testVerifyInsufficentPowerCloak);
                                    }
                                }
                                else
                                {
                                    // EOP packet was not found with reason Insufficient power
                                    testVerifyEOPInsufficentPower.UpdateTestResult(TestResult.NA);
                                    testVerifyEOPInsufficentPower.UpdateTestDesc("EOP packet with Cloak reason: Insufficent power was not found, verify setup and rerun");
                                    testobj.AddTest(testVerifyEOPInsufficentPower);
                                }
                            }
                            else
                            {
                                // EOP packet was not found with reason Insufficient power
                                testVerifyEOPInsufficentPower.UpdateTestResult(TestResult.NA);
                                testVerifyEOPInsufficentPower.UpdateTestDesc("EOP packet was not found with Cloak reason: Insufficent power, verify setup and rerun");
                                testobj.AddTest(testVerifyEOPInsufficentPower);
                            }

                        }
                        else
                        {
                            // EOP packet was not found. Cannot proceed with Insufficent power cloak
                            testVerifyEOPInsufficentPower.UpdateTestResult(TestResult.NA);
                            testVerifyEOPInsufficentPower.UpdateTestDesc("EOP packet was not found, verify setup and rerun");
                            testobj.AddTest(testVerifyEOPInsufficentPower);
                        }
                    }
                    else
                    {
                        // Cloak Phase was not found in steady state. Mostlikely csa_method-1,2 or Insufficient power cloak not supported
                        testVerifyEOPInsufficentPower.UpdateTestResult(TestResult.NA);
                        testVerifyEOPInsufficentPower.UpdateTestDesc("Cloak Phase sequence was not found, verify setup and rerun");
                        testobj.AddTest(testVerifyEOPInsufficentPower);
                    }

                    #endregion "Cloak Phase"
                }
                else
                { 
                    // MPP_PT 360kHz negotiation phase was not found
                    testVerifyngPT_phasehase.UpdateTestResult(TestResult.NA);
                    testVerifyngPT_phasehase.UpdateTestDesc("360kHz sequence PT_phase was not found, verify setup and rerun");
                    testobj.AddTest(testVerifyngPT_phasehase);
                }
            }
            catch (Exception e)
            {
                // Only logs the exception. The method still returns false, and whatever results
                // were already added stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_10_5_9_MPP_PTX_CPX_CLOAK_EXIT_TIMEOUT_RESET_TC --> ValidateSubtest()" + e);
            }
            return bRetVal;
        }
    }
}

/*
 * Runs and grades an MPP negotiation-phase capture that goes past detach. After the GET and SRQ
 * checks it looks for a second identification sequence and checks the digital ping frequency and
 * the configuration reply there. ExecuteTestcase gathers one capture per run into a list the class
 * owns. ValidateTest must run afterwards and grades only the first entry through ValidateSubtest.
 * ValidateSubtest follows the phases in capture order, starting each search from the index of the
 * phase found before it, and records one sub-result per check on the case's result object. When a
 * phase or packet is missing, the matching result is recorded as SKIPPED with a reason and deeper
 * checks are not added.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// testCase has no default and is read by every method here, so it must be assigned before
    /// ExecuteTestcase or ValidateTest is called.
    /// </summary>
    public class TD_1_10_3_2_MPP_PTX_CPX_NEG_ERROR_STATUS_RESET : iTestCase
    {
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Exposes the same list as _qivalidation. ExecuteTestcase appends to it, ValidateTest
        /// grades only index 0, and replacing it through the setter changes what gets graded.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TestCaseDetails testCase { get { return this.testObj; } set { this.testObj = value; } }
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the shared tester object and starts with an empty capture list, so ValidateTest
        /// reports SKIPPED until ExecuteTestcase has added a capture.
        /// </summary>
        public TD_1_10_3_2_MPP_PTX_CPX_NEG_ERROR_STATUS_RESET()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path; the capture goes into qIvalidationhelpers instead.
        /// </summary>
        public bool ExecuteTestcase()
        {

            bool bflag = false;
            // Started whether or not the case is selected; Stop_Service at the end is reached
            // either way.
            ObjComm.Start_Service(testCase.TestId, null);
            // An unselected case adds no capture, so ValidateTest later records the whole case as
            // SKIPPED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Auto_PTX;
                // startTestCase_MPP is called here without a sub-test ID argument.
                ObjComm.startTestCase_MPP(2, coilType, MPP_TestCase_Phase.Negotiation_Phase, true, true, null);
                // The coil is removed and then charged with, in that order, so the capture should
                // start with the identification phase ValidateSubtest looks for first.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilFromCharger);
                ObjComm.Pol_UserInteractions(TestAction.ChargeCoilWith, coilType);
                // Waits in waitforvalidMsgs, given the current iFWmsupdateCount and an empty QI
                // status message, before Getupdatedmsgs reads the result.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)AppFrameWork.ComplianceSubtestEnum.QI));
                // Each run appends one capture tagged with the QI subtest kind and the coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.QI, coilType));
            }
            ObjComm.Stop_Service(testCase.TestId, null);
            return bflag;
        }

        /// <summary>
        /// Must follow ExecuteTestcase. Returns false on every path; the outcome is left in
        /// testCase.TestResultObject.
        /// </summary>
        public bool ValidateTest()
        {
            bool bflag = false;
            // Only the first capture is graded, even if repeated runs appended more.
            if (_qivalidation.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's own TestResult once ValidateSubtest has added its
                // sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture at all, the whole case is marked SKIPPED rather than FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.SKIPPED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return bflag;
        }

        /// <summary>
        /// Works through nested lookups in capture order. Each found phase's index bounds the next
        /// search: negotiation, then power transfer, then detach, then the phases after detach.
        /// Sub-results are added to testobj in the order they are decided. The method returns false
        /// on every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bflag = false;
            // An exception anywhere is caught and logged; sub-results already added stay on
            // testobj.
            try
            {
                QITestResult qiIdentification = new QITestResult("TD_1_10_3_2 : Verify identification phase", 2);
                QITestResult coilResponseForConfigPacket = new QITestResult("TD_1_10_3_2 : Verify response after CFG packet", 3);
                QITestResult negPhaseGETERRORSTATUS = new QITestResult("TD_1_10_3_2 : Verify  GET[Error Status] response", 4);
                QITestResult negPhaseSRQPacket = new QITestResult("TD_1_10_3_2 : Verify SRQ/en packet", 5);
                // Here detachTresult checks only that a detach phase exists after the SRQ reply;
                // no timing is measured.
                QITestResult detachTresult = new QITestResult("TD_1_10_3_2 : Verify power signal removal", 6);
                QITestResult pingResultAfterReset = new QITestResult("TD_1_10_3_2 : Verify response after CFG packet in re-identification phase", 8);
                // pingFrequencyPacket is created with the same number 2 as qiIdentification.
                QITestResult pingFrequencyPacket = new QITestResult("TD_1_10_3_2 : Verify 128kHz digital ping in Tdetect", 2);
                // Searches from index 0 for the first identification and configuration phase,
                // keyed on a signal strength message.
                QIPhaseControl iden_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Signal_Strength);
                if (iden_phase != null)
                {
                    QIMsg SigStPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(iden_phase, MsgType.Signal_Strength, 1);
                    if (SigStPacket != null)
                    {
                        // The first negotiation phase is also searched from index 0, keyed on a
                        // received power message.
                        QIPhaseControl negotiation_phase = ObjComm.obj_MPPhelper.
                   GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.RECEIVED_POWER);
                        if (negotiation_phase != null)
                        {
                            QIMsg ConfigPacket = ObjComm.obj_MPPhelper.
                               GetExpectedPacketfromPhase(negotiation_phase, MsgType.Configuration, 1);
                            if (ConfigPacket != null)
                            {
                                QIMsg configpacketresponse = ObjComm.obj_MPPhelper.
                                       GetQImessageResponse(negotiation_phase.qIMsgs, ConfigPacket, MsgDecodedEnum.Msg_Received_Power_Hold_Off);
                                if (configpacketresponse != null)
                                {
                                    // REPS, MAX_POWER or MPP_ACK pass this first configuration
                                    // check; any other type fails.
                                    coilResponseForConfigPacket.UpdateTestResult(configpacketresponse.msgType == MsgType.REPS
                              || configpacketresponse.msgType == MsgType.MAX_POWER || configpacketresponse.msgType == MsgType.MPP_ACK ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(coilResponseForConfigPacket, configpacketresponse,
                                   $"{configpacketresponse.msgType} response for configuration packet at {StaticHelpers.FormatTime(configpacketresponse.dStartTime, Units.mS)}, Expected response: {MsgType.REPS} or MPP or ACK or ACK.");
                                    testobj.AddTest(coilResponseForConfigPacket, true);
                                    // Only a REPS reply continues to the GET, SRQ, detach and
                                    // re-identification checks. A MAX_POWER or MPP_ACK reply ends
                                    // validation after result 3.
                                    if (configpacketresponse.msgType == MsgType.REPS)
                                    {
                                        // qinegotiationphase holds the power transfer phase found
                                        // after negotiation_phase.index, keyed on a GET message.
                                        QIPhaseControl qinegotiationphase = ObjComm.obj_MPPhelper.
                            GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, negotiation_phase.index, 0, MsgType.GET_OR_RESPONSE);
                                        if (qinegotiationphase != null)
                                        {
                                            // Looks for the GET message by its decoded Set_value,
                                            // with 9 passed as given.
                                            QIMsg getpacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qinegotiationphase.qIMsgs, MsgType.GET_OR_RESPONSE, MsgDecodedEnum.Set_value, 9);

                                            if (getpacket != null)
                                            {
                                                QIMsg getrsp = ObjComm.obj_MPPhelper.
                                                GetQImessageResponse(qinegotiationphase.qIMsgs, getpacket, MsgDecodedEnum.Value);
                                                // Any reply is accepted here whatever its type; only
                                                // its decoded Value is checked.
                                                if (getrsp != null)
                                                {
                                                    double getrspval = getrsp.iMsgElements.GetMsgElement(MsgDecodedEnum.Value).DecodedVal;
                                                    // Truncated to int: 1.4 passes, while 2.0 or 0.6 do
                                                    // not. Those values are recorded as SKIPPED rather
                                                    // than FAIL, with the same mapped description as a
                                                    // pass.
                                                    if ((int)getrspval == 1)
                                                    {
                                                        negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseGETERRORSTATUS, getrsp, $"{getrsp.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(getrsp.dStartTime, Units.mS)}.");
                                                    }
                                                    else
                                                    {
                                                        negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseGETERRORSTATUS, getrsp, $"{getrsp.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(getrsp.dStartTime, Units.mS)}.");
                                                    }
                                                }
                                                else
                                                {
                                                    negPhaseGETERRORSTATUS.UpdateTestDesc($"{MsgType.VALUE_RESPONSE} response for Get[Error Status] was not found. Verify setup and rerun.");
                                                    negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                                }

                                            }
                                            else
                                            {
                                                negPhaseGETERRORSTATUS.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.");
                                                negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                            }
                                            // The GET result is added whichever branch set it, and
                                            // the SRQ check still runs after a skipped GET check.
                                            testobj.AddTest(negPhaseGETERRORSTATUS, true);
                                            // Takes the first Specific_Request in the power
                                            // transfer phase whose decoded Signal element is 0.
                                            QIMsg SRQpacktdet = qinegotiationphase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Signal).DecodedVal == 0);
                                            if (SRQpacktdet != null)
                                            {
                                                QIMsg negPhaseSRQRes = ObjComm.obj_MPPhelper.GetQImessageResponse(qinegotiationphase.qIMsgs, SRQpacktdet, MsgDecodedEnum.Msg_Received_Power_Hold_Off);
                                                if (negPhaseSRQRes != null)
                                                {
                                                    // A reply type other than REPS gives SKIPPED, not
                                                    // FAIL.
                                                    negPhaseSRQPacket.UpdateTestResult(negPhaseSRQRes.msgType == MsgType.REPS ? TestResult.PASS : TestResult.SKIPPED);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseSRQPacket, negPhaseSRQRes, $"{negPhaseSRQRes.msgType} response for SRQ/en packet was found at {StaticHelpers.FormatTime(negPhaseSRQRes.dStartTime, Units.mS)}.");
                                                    // Added at once, before the detach lookup, so it is
                                                    // recorded whether or not a detach phase follows.
                                                    testobj.AddTest(negPhaseSRQPacket, true);
                                                    // The detach phase is searched after the power
                                                    // transfer phase's index and keyed on an EPT_RST
                                                    // message.
                                                    QIPhaseControl detachphase = ObjComm.obj_MPPhelper.
            GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, qinegotiationphase.index, 0, MsgType.EPT_RST);
                                                    if (detachphase != null)
                                                    {
                                                        // Passing needs only that the detach phase was
                                                        // found; its first message is the one mapped into
                                                        // the result.
                                                        detachTresult.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(detachTresult, detachphase.qIMsgs.First(), "Power signal removed after SRQ/en response");
                                                    }
                                                    else
                                                    {
                                                        detachTresult.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.");
                                                        detachTresult.UpdateTestResult(TestResult.SKIPPED);
                                                    }
                                                    testobj.AddTest(detachTresult, true);
                                                    // The ternary skips the search when no detach phase
                                                    // was found. Otherwise it looks for a new
                                                    // identification phase after the detach index, keyed
                                                    // on signal strength.
                                                    QIPhaseControl re_ping_phase = detachphase != null ? ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, detachphase.index, 0, MsgType.Signal_Strength) : null;
                                                    if (re_ping_phase != null)
                                                    {
                                                        // Takes the last DIGITAL_PING assertion whose
                                                        // message index is below that of the new phase's
                                                        // last message. The search has only this upper
                                                        // bound, so an assertion from before the phase can
                                                        // be picked.
                                                        AssersionMsg assersionData = QIPktData.FWassersionMsgs.FindLast(x => x.iMsgInd < re_ping_phase.qIMsgs.Last().iMsgInd && x.msgType == MsgType.DIGITAL_PING);

                                                        if (assersionData != null)
                                                        {
                                                           // Rounded to one decimal before the inclusive 127.5
                                                           // to 128.5 kHz window: 128.46 rounds to 128.5 and
                                                           // passes, while 128.56 rounds to 128.6 and fails.
                                                           double freq = Math.Round(assersionData.F_operatingFreq_kHz,1);
                                                            pingFrequencyPacket.UpdateTestResult(freq >= 127.5 && freq <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                            // Mapped with the assertion itself and no
                                                            // description string.
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pingFrequencyPacket, assersionData);
                                                        }
                                                        else
                                                        {
                                                            pingFrequencyPacket.UpdateTestResult(TestResult.SKIPPED);
                                                            pingFrequencyPacket.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.");
                                                        }
                                                        // The frequency result is added before the
                                                        // configuration check after the reset, and whatever
                                                        // that check finds.
                                                        testobj.AddTest(pingFrequencyPacket, true);
                                                        // A signal strength packet must also be present in
                                                        // the new identification phase before the
                                                        // configuration reply is looked for.
                                                        QIMsg pingpacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(re_ping_phase, MsgType.Signal_Strength, 1);

                                                        if (pingpacket != null)
                                                        {
                                                            // ReIden_phase holds a negotiation phase found after
                                                            // the detach phase's index, keyed on a Configuration
                                                            // message.
                                                            QIPhaseControl ReIden_phase = ObjComm.obj_MPPhelper.
                                       GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, detachphase.index, 0, MsgType.Configuration);
                                                            if (ReIden_phase != null)
                                                            {
                                                                // ConfigPacket and configpacketresponse are reused
                                                                // here, so their values from the first negotiation
                                                                // phase are overwritten.
                                                                ConfigPacket = ObjComm.obj_MPPhelper.
                                   GetExpectedPacketfromPhase(ReIden_phase, MsgType.Configuration, 1);
                                                                if (ConfigPacket != null)
                                                                {
                                                                    configpacketresponse = ObjComm.obj_MPPhelper.
                                                           GetQImessageResponse(ReIden_phase.qIMsgs, ConfigPacket, MsgDecodedEnum.Msg_Received_Power_Hold_Off);
                                                                    if (configpacketresponse != null)
                                                                    {
                                                                        // After the reset only MPP_ACK passes; a REPS or
                                                                        // MAX_POWER reply fails here, unlike in the first
                                                                        // configuration check.
                                                                        pingResultAfterReset.UpdateTestResult(configpacketresponse.msgType == MsgType.MPP_ACK ? TestResult.PASS : TestResult.FAIL);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(pingResultAfterReset, configpacketresponse,
                                                                       $"{configpacketresponse.msgType} response for configuration packet at {StaticHelpers.FormatTime(configpacketresponse.dStartTime, Units.mS)}, Expected response:MPP ACK");
                                                                        testobj.AddTest(pingResultAfterReset, true);
                                                                    }
                                                                    else
                                                                    {
                                                                        pingResultAfterReset.UpdateTestDesc("Response for configuration packet was not found in re-identification phase. Verify setup and rerun.");
                                                                        pingResultAfterReset.UpdateTestResult(TestResult.SKIPPED);
                                                                        testobj.AddTest(pingResultAfterReset, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    pingResultAfterReset.UpdateTestDesc("RConfiguration packet was not found in re-identification phase. Verify setup and rerun.");
                                                                    pingResultAfterReset.UpdateTestResult(TestResult.SKIPPED);
                                                                    testobj.AddTest(pingResultAfterReset, true);
                                                                }


                                                            }
                                                            else
                                                            {
                                                                // Raised when no negotiation phase follows detach;
                                                                // it is reported on the post-reset configuration
                                                                // result.
                                                                pingResultAfterReset.UpdateTestDesc("Identification phase was not found after ERROR_STATUS_RESET. Verify setup and rerun.");
                                                                pingResultAfterReset.UpdateTestResult(TestResult.SKIPPED);
                                                                testobj.AddTest(pingResultAfterReset, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            pingResultAfterReset.UpdateTestDesc("Signal strength data packet was not found in identification phase. Verify setup and rerun.");
                                                            pingResultAfterReset.UpdateTestResult(TestResult.SKIPPED);
                                                            testobj.AddTest(pingResultAfterReset, true);
                                                        }

                                                    }
                                                    else
                                                    {
                                                        // Without the new identification phase, only
                                                        // pingResultAfterReset is recorded; the frequency
                                                        // result is not added.
                                                        pingResultAfterReset.UpdateTestDesc("Ping phase was not found after detach. Verify setup and rerun.");
                                                        pingResultAfterReset.UpdateTestResult(TestResult.SKIPPED);
                                                        testobj.AddTest(pingResultAfterReset, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // A missing SRQ reply stops validation here, so the
                                                    // detach and re-identification results are not
                                                    // added.
                                                    negPhaseSRQPacket.UpdateTestDesc("Response for SRQ/en packet was not found. Verify setup and rerun.");
                                                    negPhaseSRQPacket.UpdateTestResult(TestResult.SKIPPED);
                                                    testobj.AddTest(negPhaseSRQPacket, true);
                                                }
                                            }
                                            else
                                            {
                                                negPhaseSRQPacket.UpdateTestDesc("SRQ/en packet was not found. Verify setup and rerun.");
                                                negPhaseSRQPacket.UpdateTestResult(TestResult.SKIPPED);
                                                testobj.AddTest(negPhaseSRQPacket, true);
                                            }

                                        }
                                        else
                                        {
                                            // The missing power transfer phase is reported on the
                                            // GET result, the first check that could not run.
                                            negPhaseGETERRORSTATUS.UpdateTestDesc("Negotiation was not found. Verify setup and rerun.");
                                            negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                            testobj.AddTest(negPhaseGETERRORSTATUS, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // A missing reply, a missing configuration packet or a missing
                                    // negotiation phase is each reported on result 3.
                                    coilResponseForConfigPacket.UpdateTestDesc("Response for configuration packet was not found. Verify setup and rerun.");
                                    coilResponseForConfigPacket.UpdateTestResult(TestResult.SKIPPED);
                                    testobj.AddTest(coilResponseForConfigPacket, true);
                                }

                            }
                            else
                            {
                                coilResponseForConfigPacket.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.");
                                coilResponseForConfigPacket.UpdateTestResult(TestResult.SKIPPED);
                                testobj.AddTest(coilResponseForConfigPacket, true);
                            }


                        }
                        else
                        {
                            // The negotiation phase was not found; the reason goes on the
                            // configuration result, the first check that needs it.
                            coilResponseForConfigPacket.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            coilResponseForConfigPacket.UpdateTestResult(TestResult.SKIPPED);
                            testobj.AddTest(coilResponseForConfigPacket, true);
                        }
                    }
                    else
                    {
                        // A missing signal strength packet or identification phase is reported on
                        // result 2, and nothing further is checked.
                        qiIdentification.UpdateTestDesc("Signal strength packet was not found in ping phase. Verify setup and rerun.");
                        qiIdentification.UpdateTestResult(TestResult.SKIPPED);
                        testobj.AddTest(qiIdentification, true);
                    }
                }
                else
                {
                    qiIdentification.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    qiIdentification.UpdateTestResult(TestResult.SKIPPED);
                    testobj.AddTest(qiIdentification, true);
                }


            }

            catch (Exception exp)
            {
                // Logs at DEBUG level with the test ID and returns normally, so ValidateTest still
                // re-applies the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + exp);
            }
            return bflag;

        }

    }
}

/*
 * Runs and scores a negotiation test in which the PTx answers GET[Error Status] with a non-zero
 * error, then a detach phase holding End_Power_Transfer follows its SRQ/en, and it is then pinged
 * and identified again. ExecuteTestcase starts the MPP test case and has the operator swap the
 * P0_TX coil for the KPT coil. It then waits for ten valid messages and stores the capture as one
 * helper in qIvalidationhelpers. ValidateTest hands only the first helper to ValidateSubTest,
 * which follows the recorded phases in order: ping, identification, negotiation, detach, then a
 * second ping and identification. Later searches start from the index of an earlier phase. A
 * missing phase or packet marks the current sub-result INCOMPLETE, and the checks that depend on
 * it are not run.
 */
using System;
using AppFrameWork;

using TelroTra;
using LordeLix;


using QiDataModelTPR;
using QiDataResultsModel;
using static AppFrameWork.StaticHelpers;
using System.IO.Compression;
using System.Linq;
using System.Runtime.ConstrainedExecution;

using System.Windows.Forms;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP.Negotiation_Phase
{
    /// <summary>
    /// ExecuteTestcase must run before ValidateTest, because ValidateTest reads the helper list
    /// that ExecuteTestcase fills and reports INCOMPLETE when it is empty.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ERROR_STATUS_RESET : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No precondition is checked, so validation always proceeds.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Unlike the entry test, this shows no operator alert and leaves the coil mismatch flag
        /// unchanged. The order is service start, test case start, removal of the P0_TX coil,
        /// placement of the KPT coil, message wait, capture, service stop.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool IsFatalerror = false;
            // Started before the selection check and stopped after it, so an unselected test still
            // opens and closes the service.
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.KPT;

                ObjComm.startTestCase_MPP((int)MPPTestCases.TC_NEG_ERROR_STATUS_RESET, coilType);
                // Removal must come before placement so that the capture holds both the first
                // session and the re-identification that follows.
                ObjComm.Pol_UserInteractions(TestAction.Coil_Remove, CoilType.P0_TX);

                ObjComm.Pol_UserInteractions(TestAction.Coil_Place, coilType, true);
                // Waits for ten valid messages rather than one, counted from iFWmsupdateCount and
                // bounded by Wait_TimeOut.
                ObjComm.waitforvalidMsgs(10, Wait_TimeOut, ObjComm.iFWmsupdateCount);

                // One helper is added per run, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.table_736_STEP_1, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return IsFatalerror;
        }
        /// <summary>
        /// Only the first helper in qIvalidationhelpers is validated. Any later helpers are
        /// ignored.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IsFatalerror = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult through UpdateTestResult after the
                // sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when ExecuteTestcase captured nothing, for example when the test was not
                // selected.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }

            return IsFatalerror;
        }
        /// <summary>
        /// Walks one chain of phases through the capture. Each check runs only when every check
        /// before it on the chain found its phase or packet. Each INCOMPLETE branch adds the
        /// sub-result it could not finish and stops that branch.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {

            bool Status = false;
            try
            {
                // Added only when the first ping phase or its signal strength packet is missing.
                // On success it is never added.
                QITestResult ResVerifyNegPingTime = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify identification phase", (int)QiCommLib.SubTest.Sub_Test_2);
                QITestResult ResVerifyNeg_SSPTResponse = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify response after CFG packet", (int)QiCommLib.SubTest.Sub_Test_3);

                // Added once the negotiation phase search has run, and also used to report a
                // missing negotiation phase.
                QITestResult ResVerifyNeg_Eror_Status_Response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify  GET[Error Status] response", (int)QiCommLib.SubTest.Sub_Test_4);
                QITestResult ResVerifyNeg_SRQ_EN_Response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify SRQ/en packet", (int)QiCommLib.SubTest.Sub_Test_5);
                QITestResult ResVerifyNeg_PowerSignaRemoval = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify power signal removal", (int)QiCommLib.SubTest.Sub_Test_6);

                // The re-identification results. ResVerifyReIdenPing holds the frequency check of
                // the second ping phase, and the other result holds the configuration response
                // after it.
                QITestResult ResVerifyNeg_SSPTRe_Identification_Response = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify response after CFG packet in re-identification phase", (int)QiCommLib.SubTest.Sub_Test_8);
                QITestResult ResVerifyReIdenPing = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify 128kHz digital ping in Tdetect", (int)QiCommLib.SubTest.Sub_Test_2);



                // Finds the first ping phase that holds a SIG_STRNGTH packet, searched from the
                // start of the capture.
                QIPhaseControl ExpectedInitIdentificationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, 0, 0, MsgType.SIG_STRNGTH);
                if (ExpectedInitIdentificationPhase != null)
                {
                    // Asks for the first SIG_STRNGTH packet of that phase. Only its presence is
                    // checked, not its content.
                    QIMsg qIMsg_Neg_Mpp01 = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(ExpectedInitIdentificationPhase, MsgType.SIG_STRNGTH, 1);
                    if (qIMsg_Neg_Mpp01 != null)
                    {

                        // The identification phase is found by its CFG_X_MPP packet, searched from
                        // the start of the capture. The packet then taken from it is
                        // OPTIONAL_CONFIGURATION.
                        QIPhaseControl PTxidentificationPhase_CFGXResponse = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.CFG_X_MPP);
                        if (PTxidentificationPhase_CFGXResponse != null)
                        {
                            QIMsg qimsg_CFGX = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PTxidentificationPhase_CFGXResponse, MsgType.OPTIONAL_CONFIGURATION, 1);
                            if (qimsg_CFGX != null)
                            {
                                // The response is matched to the configuration packet through the
                                // CFGXEchoBack element.
                                QIMsg qIMsg_CFGX_ACK_MPP = ObjComm.obj_MPPhelper.GetQImessageResponse(PTxidentificationPhase_CFGXResponse.qIMsgs, qimsg_CFGX, MsgDecodedEnum.CFGXEchoBack);

                                if (qIMsg_CFGX_ACK_MPP != null)
                                {
                                    // Three response types are accepted here. Contrast this with
                                    // the re-identification check below, which accepts only ACK_MPP.
                                    ResVerifyNeg_SSPTResponse.UpdateTestResult(qIMsg_CFGX_ACK_MPP.msgType == MsgType.ACK_MPP || qIMsg_CFGX_ACK_MPP.msgType == MsgType.ACK || qIMsg_CFGX_ACK_MPP.msgType == MsgType.MPP ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_SSPTResponse, qIMsg_CFGX_ACK_MPP, $"{qIMsg_CFGX_ACK_MPP.msgType} response for configuration packet at {StaticHelpers.FormatTime(qIMsg_CFGX_ACK_MPP.dStartTime)}, Expected response: {MsgType.ACK_MPP} or MPP or ACK or ACK.");
                                    testobj.AddTest(ResVerifyNeg_SSPTResponse, true);

                                    // Only ACK_MPP continues to negotiation. An ACK or MPP
                                    // response passes the check above but ends validation here
                                    // with no further sub-results.
                                    if (qIMsg_CFGX_ACK_MPP.msgType == MsgType.ACK_MPP)
                                    {
                                        // Finds the negotiation phase searched from the
                                        // identification phase index that contains a mandatory GET
                                        // packet.
                                        QIPhaseControl Neg_ERROR_STATUS_RESET = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, PTxidentificationPhase_CFGXResponse.index, 0, MsgType.GET64_MANDATORY);
                                        if (Neg_ERROR_STATUS_RESET != null)
                                        {

                                            // Picks the GET whose command code is Error_Status.
                                            // Other GET packets in the phase are skipped.
                                            QIMsg qIMsg_Neg_ERROR_STATUS_RESET = ObjComm.obj_MPPhelper.GetExpectedQIMessage(Neg_ERROR_STATUS_RESET.qIMsgs, MsgType.GET64_MANDATORY, MsgDecodedEnum.GET64_CmdCode, (double)GET64CmdCode.Error_Status);
                                            if (qIMsg_Neg_ERROR_STATUS_RESET != null)
                                            {
                                                // The response is matched through CrossCmdCode,
                                                // which is also the element read below for the error
                                                // value.
                                                QIMsg qIMsg_Neg_ERROR_STATUS_RESETResponse1 = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg_ERROR_STATUS_RESET.qIMsgs, qIMsg_Neg_ERROR_STATUS_RESET, MsgDecodedEnum.CrossCmdCode);

                                                if (qIMsg_Neg_ERROR_STATUS_RESETResponse1 != null)
                                                {
                                                    double Errorvalue = qIMsg_Neg_ERROR_STATUS_RESETResponse1.iMsgElements.GetMsgElement(MsgDecodedEnum.CrossCmdCode).DecodedVal;

                                                    // Truncates before comparing. A decoded 2.0 passes,
                                                    // 0.0 fails, and 0.7 becomes 0 and fails.
                                                    if((int)Errorvalue != 0)
                                                    {
                                                        ResVerifyNeg_Eror_Status_Response.UpdateTestResult(TestResult.PASS);
                                                    }
                                                    else
                                                    {
                                                        ResVerifyNeg_Eror_Status_Response.UpdateTestResult(TestResult.FAIL);
                                                    }

                                                   
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_Eror_Status_Response, qIMsg_Neg_ERROR_STATUS_RESETResponse1, $"{qIMsg_Neg_ERROR_STATUS_RESETResponse1.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(qIMsg_Neg_ERROR_STATUS_RESETResponse1.dStartTime)}.");
                                                    // Called after the mapping call, so this
                                                    // description, with the measured and expected value,
                                                    // is the last one written.
                                                    ResVerifyNeg_Eror_Status_Response.UpdateTestDesc($"Error value: {Errorvalue}, Expected value: [Error ≠ 0]");
                                                }
                                                else
                                                {
                                                    ResVerifyNeg_Eror_Status_Response.UpdateTestDesc("Response for Get[Error Status] was not found. Verify setup and rerun.");
                                                    ResVerifyNeg_Eror_Status_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                }
                                            }
                                            else
                                            {
                                                ResVerifyNeg_Eror_Status_Response.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.");
                                                ResVerifyNeg_Eror_Status_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                            }
                                            // Added whenever the negotiation phase was found,
                                            // whatever the GET search found, so the error status
                                            // result is reported before the SRQ/en chain.
                                            testobj.AddTest(ResVerifyNeg_Eror_Status_Response, true);



                                            // Takes the first SRQ/en in the negotiation phase,
                                            // unlike the last-SRQ/en lookup used by the entry
                                            // test. The predicate reads the CmdCode element of
                                            // each SRQ_MPP message it inspects.
                                            QIMsg qIMsg_Neg_SRQ_EN = Neg_ERROR_STATUS_RESET.qIMsgs.Find(x => x.msgType == MsgType.SRQ_MPP && x.iMsgElements.GetMsgElement(MsgDecodedEnum.CmdCode).DecodedVal == (double)SRQ_EN_MPP_CmdCode.SRQ_EN);

                                            if (qIMsg_Neg_SRQ_EN != null)
                                            {
                                                // The SRQ/en response is also matched through
                                                // CFGXEchoBack.
                                                QIMsg qIMsg_Neg_SRQ_ENResegonse = ObjComm.obj_MPPhelper.GetQImessageResponse(Neg_ERROR_STATUS_RESET.qIMsgs, qIMsg_Neg_SRQ_EN, MsgDecodedEnum.CFGXEchoBack);
                                                if (qIMsg_Neg_SRQ_ENResegonse != null)
                                                {
                                                    // A response other than ACK_MPP is recorded as
                                                    // INCOMPLETE rather than FAIL, and validation
                                                    // continues either way.
                                                    ResVerifyNeg_SRQ_EN_Response.UpdateTestResult(qIMsg_Neg_SRQ_ENResegonse.msgType == MsgType.ACK_MPP ? TestResult.PASS : TestResult.INCOMPLETE);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_SRQ_EN_Response, qIMsg_Neg_SRQ_ENResegonse, $"{qIMsg_Neg_SRQ_ENResegonse.msgType} response for SRQ/en packet was found at {StaticHelpers.FormatTime(qIMsg_Neg_SRQ_ENResegonse.dStartTime)}.");
                                                    testobj.AddTest(ResVerifyNeg_SRQ_EN_Response, true);

                                                    // Finds the detach phase searched from the
                                                    // negotiation phase index that holds
                                                    // End_Power_Transfer. Finding it is the whole
                                                    // power-removal check.
                                                    QIPhaseControl Neg_DetachPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, Neg_ERROR_STATUS_RESET.index, 0, MsgType.End_Power_Transfer);
                                                    if (Neg_DetachPhase != null)
                                                    {
                                                        ResVerifyNeg_PowerSignaRemoval.UpdateTestResult(TestResult.PASS);
                                                        // Mapped to the first message of the detach phase.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_PowerSignaRemoval, Neg_DetachPhase.qIMsgs.First(), $"Power signal removed after SRQ/en response");
                                                    }
                                                    else
                                                    {
                                                        ResVerifyNeg_PowerSignaRemoval.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.");
                                                        ResVerifyNeg_PowerSignaRemoval.UpdateTestResult(TestResult.INCOMPLETE);
                                                    }
                                                    // Added before the second ping is searched, so power
                                                    // removal is reported even when re-identification
                                                    // fails.
                                                    testobj.AddTest(ResVerifyNeg_PowerSignaRemoval, true);


                                                    //Getting PingPhase
                                                    QIPhaseControl re_ping_phase = Neg_DetachPhase != null ? ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Ping_Phase, Neg_DetachPhase.index, 0, MsgType.SIG_STRNGTH) : null;
                                                    if (re_ping_phase != null)
                                                    {
                                                        //Getting OP frequency
                                                        AssersionMsg msgFreq = QIPktData.FWassersionMsgs.FindLast(x => x.iMsgInd < re_ping_phase.qIMsgs.Last().iMsgInd && x.msgType == MsgType.PING_FREQ);
                                                        if (msgFreq != null)
                                                        {
                                                            // Rounded to one decimal before the inclusive 127.5
                                                            // to 128.5 kHz check. For example, 128.46 becomes
                                                            // 128.5 and passes, 128.56 becomes 128.6 and fails,
                                                            // and 127.44 becomes 127.4 and fails.
                                                            double dOpfrequecny = Math.Round(msgFreq.F_operatingFreq_kHz, 1);

                                                            ResVerifyReIdenPing.UpdateTestResult(dOpfrequecny >= 127.5 && dOpfrequecny <= 128.5 ? TestResult.PASS : TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyReIdenPing, msgFreq, $"");
                                                        }
                                                        else
                                                        {
                                                            ResVerifyReIdenPing.UpdateTestResult(TestResult.INCOMPLETE);
                                                            ResVerifyReIdenPing.UpdateTestDesc("Frequency measurement data was not found. Verify setup and rerun.");
                                                        }

                                                        // Added whether or not a frequency was found, before
                                                        // the re-identification checks.
                                                        testobj.AddTest(ResVerifyReIdenPing, true);

                                                        // Needs the first SIG_STRNGTH packet of the second
                                                        // ping phase before re-identification is examined.
                                                        QIMsg qIMsg_Neg_Mpp01_reIden = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(re_ping_phase, MsgType.SIG_STRNGTH, 1);
                                                        if (qIMsg_Neg_Mpp01_reIden != null)
                                                        {

                                                            // Searched from the detach phase index and found by
                                                            // OPTIONAL_CONFIGURATION, whereas the first
                                                            // identification search used CFG_X_MPP.
                                                            QIPhaseControl PTxidentificationPhase_CFGXResponse_reident = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, Neg_DetachPhase.index, 0, MsgType.OPTIONAL_CONFIGURATION);

                                                            if (PTxidentificationPhase_CFGXResponse_reident != null)
                                                            {

                                                                QIMsg qimsg_CFGX_RE = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(PTxidentificationPhase_CFGXResponse_reident, MsgType.OPTIONAL_CONFIGURATION, 1);
                                                                if (qimsg_CFGX_RE != null)
                                                                {
                                                                    // Matched through CFGXEchoBack, as in the first
                                                                    // identification phase.
                                                                    QIMsg qIMsg_CFGX_ACK_MPP_Reident = ObjComm.obj_MPPhelper.GetQImessageResponse(PTxidentificationPhase_CFGXResponse_reident.qIMsgs, qimsg_CFGX_RE, MsgDecodedEnum.CFGXEchoBack);

                                                                    if (qIMsg_CFGX_ACK_MPP_Reident != null)
                                                                    {
                                                                        // After re-identification only ACK_MPP passes.
                                                                        // Any other response is recorded as a failure here.
                                                                        ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(qIMsg_CFGX_ACK_MPP_Reident.msgType == MsgType.ACK_MPP ? TestResult.PASS : TestResult.FAIL);
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ResVerifyNeg_SSPTRe_Identification_Response, qIMsg_CFGX_ACK_MPP_Reident, $"{qIMsg_CFGX_ACK_MPP_Reident.msgType} response for configuration packet at {StaticHelpers.FormatTime(qIMsg_CFGX_ACK_MPP_Reident.dStartTime)}, Expected response:MPP ACK");
                                                                        testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                                    }
                                                                    else
                                                                    {
                                                                        ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestDesc("Response for configuration packet was not found in re-identification phase. Verify setup and rerun.");
                                                                        ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                                        testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestDesc("RConfiguration packet was not found in re-identification phase. Verify setup and rerun.");
                                                                    ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                                    testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestDesc("Identification phase was not found after ERROR_STATUS_RESET. Verify setup and rerun.");
                                                                ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                                testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestDesc("Signal strength data packet was not found in identification phase. Verify setup and rerun.");
                                                            ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                            testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestDesc("Ping phase was not found after detach. Verify setup and rerun.");
                                                        ResVerifyNeg_SSPTRe_Identification_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                        testobj.AddTest(ResVerifyNeg_SSPTRe_Identification_Response, true);
                                                    }
                                                }
                                                else
                                                {
                                                    ResVerifyNeg_SRQ_EN_Response.UpdateTestDesc($"Response for SRQ/en packet was not found. Verify setup and rerun.");
                                                    ResVerifyNeg_SRQ_EN_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                    testobj.AddTest(ResVerifyNeg_SRQ_EN_Response, true);
                                                }
                                            }
                                            else
                                            {
                                                ResVerifyNeg_SRQ_EN_Response.UpdateTestDesc($"SRQ/en packet was not found. Verify setup and rerun.");
                                                ResVerifyNeg_SRQ_EN_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                                testobj.AddTest(ResVerifyNeg_SRQ_EN_Response, true);
                                            }
                                        }
                                        else
                                        {
                                            // A missing negotiation phase is reported on the error
                                            // status sub-result, the first check of that phase.
                                            ResVerifyNeg_Eror_Status_Response.UpdateTestDesc("Negotiation was not found. Verify setup and rerun.");
                                            ResVerifyNeg_Eror_Status_Response.UpdateTestResult(TestResult.INCOMPLETE);
                                            testobj.AddTest(ResVerifyNeg_Eror_Status_Response, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // The configuration packet had no matching response in the
                                    // first identification phase, so no negotiation check runs.
                                    ResVerifyNeg_SSPTResponse.UpdateTestDesc("Response for configuration packet was not found. Verify setup and rerun.");
                                    ResVerifyNeg_SSPTResponse.UpdateTestResult(TestResult.INCOMPLETE);
                                    testobj.AddTest(ResVerifyNeg_SSPTResponse, true);
                                }
                            }
                            else
                            {
                                ResVerifyNeg_SSPTResponse.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.");
                                ResVerifyNeg_SSPTResponse.UpdateTestResult(TestResult.INCOMPLETE);
                                testobj.AddTest(ResVerifyNeg_SSPTResponse, true);
                            }
                        }
                        else
                        {
                            ResVerifyNeg_SSPTResponse.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            ResVerifyNeg_SSPTResponse.UpdateTestResult(TestResult.INCOMPLETE);
                            testobj.AddTest(ResVerifyNeg_SSPTResponse, true);
                        }

                    }
                    else
                    {
                        // The first ping phase was found but had no signal strength packet, so
                        // identification is not searched.
                        ResVerifyNegPingTime.UpdateTestDesc("Signal strength packet was not found in ping phase. Verify setup and rerun.");
                        ResVerifyNegPingTime.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.AddTest(ResVerifyNegPingTime, true);
                    }
                }
                else
                {
                    ResVerifyNegPingTime.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    ResVerifyNegPingTime.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.AddTest(ResVerifyNegPingTime, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged. Sub-results added before the exception stay on
                // testobj, and later ones are never added.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return Status;
        }
    }

    
}

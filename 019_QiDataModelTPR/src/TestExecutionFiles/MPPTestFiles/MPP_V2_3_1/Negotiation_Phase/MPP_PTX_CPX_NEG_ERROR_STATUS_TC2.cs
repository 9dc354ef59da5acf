/*
 * Drives one negotiation-phase error-status test and grades the traffic it captures.
 * ExecuteTestcase starts the service, sets up the MPP test case with an FSS coil, starts the POL
 * interaction, places the coil and waits for messages, then stores the capture as one
 * QIvalidationhelper. ValidateTest reads that helper, so it has to run after ExecuteTestcase.
 * ValidateSubTest checks the capture as a nested chain: an identification phase with a signal
 * strength packet, then a negotiation phase with a configuration packet and its response, then a
 * GET[Error Status] exchange, an EPT/rst message and finally the detach timing. Most steps that
 * find no data record an INCOMPLETE sub-result and skip the steps nested under them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;

using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_3_1.Negotiation_Phase
{
    /// <summary>
    /// Keeps no fields of its own; it shares state with the base class through ObjComm, testCase
    /// and qIvalidationhelpers.
    /// </summary>
    public class MPP_PTX_CPX_NEG_ERROR_STATUS_TC2 : TCExecutionAbstract
    {
        /// <summary>
        /// Nothing has to be prepared before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// MPP_PTX_CPX_NEG_ERROR_STATUS_TC2
        /// This test checks that the PRU handles the detection of an SPP error in the negotiation phase.
        /// </summary> 
        public override bool PreValidationCheck()
        {
            // No precondition is checked, so this always lets validation go ahead.
            return true;
        }

        /// <summary>
        /// The return value stays false; the outcome travels through the helper added to
        /// qIvalidationhelpers, which ValidateTest later reads.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // Passed to waitforvalidMsgs as its first argument, together with 180; the capture
            // below is taken only after that wait returns.
            double startTime = 10;

            // Stop_Service at the end runs whether or not the test was selected, so every
            // Start_Service here is matched by a stop.
            ObjComm.Start_Service(testCase.TestId, null, false);

            // An unselected test skips the whole capture and adds no helper, so ValidateTest then
            // reports INCOMPLETE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType currCoil = CoilType.FSS;

                // The sub-test id comes from the test-case enum through EnumHelper, and null is
                // passed where a byte list could go.
                ObjComm.startTestCase_MPP(1, currCoil, MPP_TestCase_Phase.Negotiation_Phase, true, true, null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum), 0, false, false, -1);

                // Starts the POL interaction, passing HPP as the coil type, before the FSS coil
                // chosen above is placed on the base.
                ObjComm.Pol_UserInteractions(TestAction.STARTPOL, CoilType.HPP, true, true);
                //Place FSS coil on Base
                ObjComm.Pol_UserInteractions(TestAction.Place, currCoil, true, true);
                
                //Wait till valid messages are received
                ObjComm.waitforvalidMsgs(startTime, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The updated messages are read after the wait and wrapped with the coil that was
                // used; ValidateTest looks only at index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, currCoil));

                
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return retval;
        }

        /// <summary>
        /// When a helper exists, ValidateSubTest adds sub-results to TestResultObject, and the
        /// object's own TestResult is then passed back through UpdateTestResult. When none exists,
        /// for example because the test was not selected, the whole test is set to INCOMPLETE with
        /// a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                this.ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages. Verify setup and rerun.");
            }
            return retval;
        }

        /// <summary>
        /// Fills testobj with sub-results by walking the captured phases in QIPktData. Each result
        /// is added with AddTest as soon as its step is decided, so results added before an
        /// exception stay in place. Any exception is caught and logged with the test id, and the
        /// method returns false in every case.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool retval = false;

            try
            {
                // The sub-results are all created up front, but each one is added to testobj only
                // on a branch that decides it. idResult is added only when the identification data
                // is missing.
                QITestResult idResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify identification phase", 2);
                QITestResult configResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response after CFG packet", 3);
                QITestResult getErrResp_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify  GET[Error Status] response", 4);
                QITestResult EPT_Result = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify  EPT/rst", 4);
                QITestResult detachResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + MeasurmentType.tterminate.GetEnumDescription(true), 6);
                #region Identification phase
                // Finds the identification and configuration phase that holds a SSTRENGTH message;
                // null means no such phase was captured.
                QIPhaseControl idPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.SSTRENGTH);
                if (idPhase != null)
                {
                    #region Validate SigStrength
                    QIMsg sstrength = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(idPhase, MsgType.SSTRENGTH);
                    if (sstrength != null)
                    {
                        #region Negotiation Phase
                        // The negotiation phase is found by its PRUCompatibleMode message and is
                        // then searched for the configuration packet.
                        QIPhaseControl negPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.PRUCompatibleMode);
                        if (negPhase != null)
                        {
                            QIMsg cfgPkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negPhase, MsgType.Configuration);
                            if (cfgPkt != null)
                            {
                                // The reply to the configuration packet is taken from the same
                                // phase's message list and matched through WPT_RESPONSE_MSG_TYPE.
                                QIMsg cfgPktResp = ObjComm.obj_MPPhelper.GetQImessageResponse(negPhase.qIMsgs, cfgPkt, MsgDecodedEnum.WPT_RESPONSE_MSG_TYPE);
                                if (cfgPktResp != null )
                                {
                                    // ACK, MPP and NAK responses all pass, and any other type
                                    // fails. For example, a NAK reply gives PASS here, but because
                                    // it is not an ACK the checks below are skipped.
                                    configResult.UpdateTestResult((cfgPktResp.msgType == MsgType.ACKMSGID || cfgPktResp.msgType == MsgType.MPPMSGID || cfgPktResp.msgType == MsgType.NAKMSGID) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(configResult, cfgPktResp, string.Format("{0} Response (R1) for configuration packet at {1}, Expected response: {2} or MPP or ACK.",
                                            cfgPktResp.msgType, cfgPktResp.dStartTime.FormatTime(), MsgType.ACKMSGID));

                                    testobj.AddTest(configResult, true);
                                    // Only an ACK goes on to the error-status exchange. With an
                                    // MPP or NAK reply, configResult is the last result added.
                                    if (cfgPktResp.msgType == MsgType.ACKMSGID)
                                    {
                                        // The negotiation phase's index goes into the lookup, and
                                        // the phase found must contain a GetErr message.
                                        QIPhaseControl phase24 = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.COMMUNICATION, negPhase.index, 0,
                                                                  MsgType.GetErr);
                                        if (phase24 != null)
                                        {
                                           // GET[Error Status] packet
                                            QIMsg getErrPkt = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phase24.qIMsgs, MsgType.GetErr, MsgDecodedEnum.GET_CODE, 0x09);
                                            // getErrPkt is the GetErr message whose GET_CODE field
                                            // equals 0x09; it is null when no such request was
                                            // captured.
                                            if (getErrPkt != null)
                                            {
                                                // GET[Error Status] response
                                                QIMsg getErrResponse = ObjComm.obj_MPPhelper.GetQImessageResponse(phase24.qIMsgs, getErrPkt, MsgDecodedEnum.ERR_STATUS);
                                                // The response has to exist and be an ERRMSGID
                                                // message. A missing response or any other type
                                                // gives INCOMPLETE rather than FAIL.
                                                if ((getErrResponse != null) && (getErrResponse.msgType == MsgType.ERRMSGID))
                                                {
                                                    // Reads the ERR_STATUS field of the response as its
                                                    // decoded double value.
                                                    double SPP_error = getErrResponse.iMsgElements.GetMsgElement(MsgDecodedEnum.ERR_STATUS).DecodedVal;
                                                    // The value is cut down to an int before the
                                                    // comparison, so 1.0 and 1.9 both pass while 0.0 and
                                                    // 2.0 fail.
                                                    if((int)SPP_error == 1)
                                                    {
                                                        getErrResp_Result.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(getErrResp_Result, getErrResponse, string.Format("{0} response (E1) for Get[Error Status] at {1}.", getErrResponse.msgType, getErrResponse.dStartTime.FormatTime()));
                                                    }
                                                    else
                                                    {
                                                        getErrResp_Result.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(getErrResp_Result, getErrResponse, string.Format("{0} response (E1) for Get[Error Status] at {1}.", getErrResponse.msgType, getErrResponse.dStartTime.FormatTime()));
                                                    }
                                                               
                                                }
                                                else
                                                {
                                                    getErrResp_Result.UpdateTestDesc(string.Format("Expected response (E1) {0} for Get[Error Status] was not found. Verify setup and rerun.", MsgType.ERRMSGID));
                                                    getErrResp_Result.UpdateTestResult(TestResult.INCOMPLETE);
                                                }

                                            }
                                            else
                                            {
                                                getErrResp_Result.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.");
                                                getErrResp_Result.UpdateTestResult(TestResult.INCOMPLETE);
                                            }
                                            // Added whether the GET[Error Status] steps passed,
                                            // failed or came out incomplete, so the EPT check
                                            // below runs in every case.
                                            testobj.AddTest(getErrResp_Result, true);

                                            // Searches the same communication phase for an RST
                                            // message whose EPT_RESPONSE equals EPT_IO_LP_ERR; the
                                            // result is null if there is none.
                                            QIMsg ept_rst = ObjComm.obj_MPPhelper.GetExpectedQIMessage(phase24.qIMsgs, MsgType.RST, MsgDecodedEnum.EPT_RESPONSE, (double)WPT_EPT_STATUS_RESPONSE.EPT_IO_LP_ERR);
                                            // If no EPT/rst is found, the result is INCOMPLETE,
                                            // never FAIL.
                                            EPT_Result.UpdateTestResult(ept_rst != null ? TestResult.PASS : TestResult.INCOMPLETE);
                                            // With no EPT/rst, the last message of the phase is
                                            // used for the mapping, and Last() throws on an empty
                                            // list; the catch below logs that exception.
                                            // ept_rst.dStartTime is read only on PASS, which is
                                            // set only when ept_rst is not null.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(EPT_Result, ept_rst ?? phase24.qIMsgs.Last(), EPT_Result.TestResult == TestResult.PASS ? "EPT/rst is found at " + ept_rst.dStartTime.FormatTime() + " " : "EPT/rst was not found");
                                            testobj.AddTest(EPT_Result, true);

                                            //Validate detach
                                            if (ept_rst != null)
                                            {
                                                // Finds the selection phase that holds an IDT
                                                // message, with the communication phase's index
                                                // passed to the lookup.
                                                QIPhaseControl idphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Selection_Phase, phase24.index, 0, MsgType.IDT);
                                                // tcpkt is the first RXSTAT firmware assertion whose
                                                // message index is greater than the EPT/rst's index.
                                                // For example, if the EPT/rst has index 40, an
                                                // RXSTAT at index 38 is ignored and one at index 41
                                                // is chosen. Find returns null when no such
                                                // assertion exists.
                                                AssersionMsg tcpkt = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.RXSTAT && x.iMsgInd > ept_rst.iMsgInd);

                                                // Detach timing needs the selection phase. Without
                                                // it the result is INCOMPLETE even when tcpkt was
                                                // found.
                                                if (idphase != null)
                                                {
                                                    // Coil channel data is logged across the start and
                                                    // stop times of the first IDT message in the
                                                    // selection phase.
                                                    QIMsg detachPKT = idphase.qIMsgs.Find(x => x.msgType == MsgType.IDT);
                                                    ObjComm.obj_MPPhelper.LogCoilChnlData(detachPKT.dStartTime, detachPKT.dStopTime);
                                                    // When an RXSTAT assertion exists, it is the message
                                                    // passed to GetT_terminate with ept_rst. The IDT
                                                    // packet is used only when there is no such
                                                    // assertion.
                                                    if (tcpkt != null)
                                                    {
                                                        //Calculate Detach time
                                                        ObjComm.obj_MPPhelper.GetT_terminate(detachResult, tcpkt, ept_rst, testCase.m_MeasurementObj, true);
                                                        testobj.AddTest(detachResult, true);
                                                    }
                                                    else if (detachPKT != null)
                                                    {
                                                        ObjComm.obj_MPPhelper.GetT_terminate(detachResult, detachPKT, ept_rst, testCase.m_MeasurementObj, true);
                                                        testobj.AddTest(detachResult, true);
                                                    }
                                                    else
                                                    {
                                                        // Reached only when both the RXSTAT assertion and
                                                        // the IDT packet are missing.
                                                        detachResult.UpdateTestDesc("Detach was not found. Verify setup and rerun.");
                                                        detachResult.UpdateTestResult(TestResult.INCOMPLETE);
                                                        testobj.AddTest(detachResult, true);
                                                    }
                                                }
                                                else
                                                {
                                                    // The selection phase is missing, so no detach
                                                    // timing can be taken.
                                                    detachResult.UpdateTestDesc("Detach was not found. Verify setup and rerun.");
                                                    detachResult.UpdateTestResult(TestResult.INCOMPLETE);
                                                    testobj.AddTest(detachResult, true);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A missing communication phase is reported under
                                            // getErrResp_Result. On this path the EPT and detach
                                            // results are never added.
                                            getErrResp_Result.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
                                            getErrResp_Result.UpdateTestResult(TestResult.INCOMPLETE);
                                            testobj.AddTest(getErrResp_Result, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // Reached when the configuration packet exists but no reply to
                                    // it was matched.
                                    configResult.UpdateTestDesc("Response (R1) for configuration packet was not found. Verify setup and rerun.");
                                    configResult.UpdateTestResult(TestResult.INCOMPLETE);
                                    testobj.AddTest(configResult, true);
                                }
                            }
                            else
                            {
                                // Reached when the negotiation phase has no configuration packet.
                                configResult.UpdateTestDesc("Configuration packet was not found. Verify setup and rerun.");
                                configResult.UpdateTestResult(TestResult.INCOMPLETE);
                                testobj.AddTest(configResult, true);
                            }
                        }
                        else
                        {
                            // Reached when no phase holding PRUCompatibleMode was found. Although
                            // the text says identification phase, the result is recorded under
                            // configResult.
                            configResult.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            configResult.UpdateTestResult(TestResult.INCOMPLETE);
                            testobj.AddTest(configResult, true);
                        }
                        #endregion
                    }
                    else
                    {
                        // The identification phase exists but has no signal strength packet, so
                        // the negotiation checks never run.
                        idResult.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.");
                        idResult.UpdateTestResult(TestResult.INCOMPLETE);
                        testobj.AddTest(idResult, true);
                    }
                    #endregion
                }
                else
                {
                    // No identification phase with SSTRENGTH was found, so the chain stops before
                    // any other result is added.
                    idResult.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                    idResult.UpdateTestResult(TestResult.INCOMPLETE);
                    testobj.AddTest(idResult, true);
                }
                #endregion

                
            }
            catch (Exception exp)
            {
                // exp?.ToString() puts the exception type, message and stack trace into the debug
                // log.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Assert, testCase.TestId + " --> ValidateSubtest()" + exp?.ToString());
            }

            return retval;
        }
    }
}

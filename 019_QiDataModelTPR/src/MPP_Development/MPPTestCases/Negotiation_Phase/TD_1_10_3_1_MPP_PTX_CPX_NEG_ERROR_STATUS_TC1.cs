/*
 * Runs and then grades one capture for an MPP negotiation-phase test. ExecuteTestcase starts the
 * tester service, has the operator remove an Auto_PTX coil and charge with it again, waits for
 * messages, and stores them as one QIvalidationhelper in a list the class owns. ValidateTest must
 * run afterwards; it passes the first stored capture to ValidateSubtest. ValidateSubtest walks the
 * phases in order (identification, negotiation, power transfer, detach) and records one sub-result
 * per check on the case's result object. Each check runs only when the previous phase or packet
 * was found; the first missing item is recorded as SKIPPED with a reason, and deeper checks are
 * not added.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// testCase has no default and is read by every method here, so it must be assigned before
    /// ExecuteTestcase or ValidateTest is called.
    /// </summary>
    public class TD_1_10_3_1_MPP_PTX_CPX_NEG_ERROR_STATUS_TC1 : iTestCase
    {
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Exposes the same list as _qivalidation: ExecuteTestcase appends to it and ValidateTest
        /// reads only its first entry, so replacing it through the setter changes what gets graded.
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
        /// Takes the shared tester object from GetTesterCommCfgObject and starts with an empty
        /// capture list, so ValidateTest reports SKIPPED until ExecuteTestcase has added a capture.
        /// </summary>
        public TD_1_10_3_1_MPP_PTX_CPX_NEG_ERROR_STATUS_TC1()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path; the capture it gathers goes into qIvalidationhelpers, not
        /// into the return value.
        /// </summary>
        public bool ExecuteTestcase()
        {
         
            bool bflag = false;
            // The service is started even when the case is not selected, and the Stop_Service call
            // at the end is reached in both cases.
            ObjComm.Start_Service(testCase.TestId, null);
            // An unselected case adds no capture, which later makes ValidateTest record the whole
            // case as SKIPPED.
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.Auto_PTX;
                // Sets up the tester for the negotiation phase with this coil type and passes the
                // sub-test ID that EnumHelper looks up from the case's enum value.
                ObjComm.startTestCase_MPP(1, coilType,MPP_TestCase_Phase.Negotiation_Phase,true,true,null, EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The operator is asked to take the coil off and then charge with it, in that
                // order, so the capture that follows should begin with the identification phase
                // that ValidateSubtest looks for first.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilFromCharger);
                ObjComm.Pol_UserInteractions(TestAction.ChargeCoilWith, coilType);
                // Waits in waitforvalidMsgs, given the current iFWmsupdateCount and an empty QI
                // status message, before the updated messages are read on the next line.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), (int)AppFrameWork.ComplianceSubtestEnum.QI));
                // Wraps the messages from Getupdatedmsgs with the QI subtest kind and the coil
                // type; each run appends one entry.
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
                // sub-results to it.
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
        /// Works through a chain of nested lookups on the capture. The else branch at each level
        /// records a SKIPPED sub-result with a reason for the item that was missing. Sub-results
        /// are added to testobj in the order they are decided, and the method returns false on
        /// every path.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool bflag = false;
            // Any exception is caught and logged with the test ID; sub-results already added to
            // testobj stay there.
            try
            {
                // Five sub-results, numbered 2 to 6. Each one is added to testobj only on the
                // branch that decides it.
                QITestResult qiIdentification = new QITestResult("TD_1_10_3_1 : Verify identification phase", 2);
                QITestResult coilResponseForConfigPacket = new QITestResult("TD_1_10_3_1 : Verify response after CFG packet", 3);
                QITestResult negPhaseGETERRORSTATUS = new QITestResult("TD_1_10_3_1 : Verify GET[Error Status] response", 4);
                QITestResult negPhaseSRQPacket = new QITestResult("TD_1_10_3_1 : Verify SRQ/en packet", 5);
                QITestResult detachTresult = new QITestResult("TD_1_10_3_1 : Verify Tterminate", 6);

                // Searches from index 0 for the identification and configuration phase, keyed on a
                // signal strength message.
                QIPhaseControl iden_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0,0, MsgType.Signal_Strength);
                if(iden_phase != null)
                {
                    QIMsg SigStPacket = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(iden_phase, MsgType.Signal_Strength, 1);
                    if(SigStPacket != null)
                    {
                        // The negotiation phase is also searched from index 0, keyed on a received
                        // power message.
                        QIPhaseControl negotiation_phase = ObjComm.obj_MPPhelper.
                   GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, 0, 0, MsgType.RECEIVED_POWER);
                        if (negotiation_phase != null)
                        {
                            QIMsg ConfigPacket = ObjComm.obj_MPPhelper.
                               GetExpectedPacketfromPhase(negotiation_phase, MsgType.Configuration, 1);
                            if (ConfigPacket != null)
                            {
                                // Finds the coil's reply to the configuration packet among the
                                // negotiation-phase messages.
                                QIMsg configpacketresponse = ObjComm.obj_MPPhelper.
                                       GetQImessageResponse(negotiation_phase.qIMsgs, ConfigPacket, MsgDecodedEnum.Msg_Received_Power_Hold_Off);
                                if (configpacketresponse != null)
                                {
                                    // REPS, MAX_POWER or MPP_ACK all pass; any other reply type
                                    // fails.
                                    coilResponseForConfigPacket.UpdateTestResult(configpacketresponse.msgType == MsgType.REPS
                    || configpacketresponse.msgType == MsgType.MAX_POWER || configpacketresponse.msgType == MsgType.MPP_ACK ? TestResult.PASS: TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(coilResponseForConfigPacket, configpacketresponse, $"" +
                                        $"{configpacketresponse.msgType} response for configuration packet at {StaticHelpers.FormatTime(configpacketresponse.dStartTime, Units.mS)}, Expected response: {MsgType.REPS} or MPP or ACK.");
                                    testobj.AddTest(coilResponseForConfigPacket, true);
                                    // Only a REPS reply leads on to the GET, SRQ and detach
                                    // checks. A MAX_POWER or MPP_ACK reply passes result 3, but
                                    // validation stops there and results 4 to 6 are never added.
                                    if (configpacketresponse.msgType == MsgType.REPS)
                                    {
                                       // qinegotiationphase holds the power transfer phase,
                                       // searched from negotiation_phase.index onward and keyed on
                                       // a GET message.
                                       QIPhaseControl qinegotiationphase = ObjComm.obj_MPPhelper.
                           GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, negotiation_phase.index, 0, MsgType.GET_OR_RESPONSE);
                                        if (qinegotiationphase != null)
                                        {
                                            // Looks for a GET message in that phase by its decoded
                                            // Set_value, with 9 passed to GetExpectedQIMessage as
                                            // given.
                                            QIMsg getpacket = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qinegotiationphase.qIMsgs, MsgType.GET_OR_RESPONSE, MsgDecodedEnum.Set_value, 9);
                                            if (getpacket != null)
                                            {
                                                QIMsg getresponse = ObjComm.obj_MPPhelper.
                               GetQImessageResponse(qinegotiationphase.qIMsgs, getpacket, MsgDecodedEnum.Value);

                                                // A missing reply and a reply of another type are
                                                // both handled by the else branch, which reports not
                                                // found and SKIPPED.
                                                if (getresponse != null && getresponse.msgType == MsgType.VALUE_RESPONSE)
                                                {
                                                    double iMsgElement = getresponse.iMsgElements.GetMsgElement(MsgDecodedEnum.Value).DecodedVal;
                                                    // The decoded value is truncated to int before the
                                                    // compare: 1.0 or 1.7 pass, while 0.9 becomes 0 and
                                                    // fails.
                                                    if ((int)iMsgElement == 1)
                                                    {
                                                        negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseGETERRORSTATUS, getresponse, $"{getresponse.msgType} response for Get[Error Status] at {StaticHelpers.FormatTime(getresponse.dStartTime, Units.mS)}.");
                                                    }
                                                    else
                                                    {
                                                        negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.FAIL);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseGETERRORSTATUS, getresponse, $"{getresponse.msgType} response for Get[Error Status] value not set to 1 at {StaticHelpers.FormatTime(getresponse.dStartTime, Units.mS)}.");
                                                    }
                                                }
                                                else
                                                {
                                                    negPhaseGETERRORSTATUS.UpdateTestDesc($"Expected response " +
                                                        $"{MsgType.VALUE_RESPONSE} for Get[Error Status] was not found. Verify setup and rerun.");
                                                    negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                                }

                                            }
                                            else
                                            {
                                                negPhaseGETERRORSTATUS.UpdateTestDesc("Get[Error Status] packet was not found. Verify setup and rerun.");
                                                negPhaseGETERRORSTATUS.UpdateTestResult(TestResult.SKIPPED);
                                            }
                                            // The GET result is added here whichever branch set
                                            // it, and the SRQ check below still runs when the GET
                                            // check was skipped.
                                            testobj.AddTest(negPhaseGETERRORSTATUS, true);
                                            // Takes the first Specific_Request in the power
                                            // transfer phase whose decoded Signal element is 0.
                                            QIMsg SRQpacktdet = qinegotiationphase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Signal).DecodedVal == 0);
                                            if (SRQpacktdet != null)
                                            {
                                                QIMsg negPhaseSRQRes = ObjComm.obj_MPPhelper.GetQImessageResponse(qinegotiationphase.qIMsgs, SRQpacktdet, MsgDecodedEnum.Msg_Received_Power_Hold_Off);
                                                if (negPhaseSRQRes != null)
                                                {
                                                    // Only REPS passes. The SRQ result itself is added
                                                    // further down, either in the detach branch or in
                                                    // the not-found branches.
                                                    negPhaseSRQPacket.UpdateTestResult(negPhaseSRQRes.msgType == MsgType.REPS ? TestResult.PASS : TestResult.FAIL);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(negPhaseSRQPacket, negPhaseSRQRes, $"{negPhaseSRQRes.msgType} response for SRQ/en packet was found at {StaticHelpers.FormatTime(negPhaseSRQRes.dStartTime, Units.mS)}, expected response: {MsgType.REPS}.");
                                                    // The detach phase is searched after the power
                                                    // transfer phase's index and keyed on an EPT_RST
                                                    // message.
                                                    QIPhaseControl detachphase = ObjComm.obj_MPPhelper.
            GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Detach, qinegotiationphase.index, 0, MsgType.EPT_RST);
                                                    if (detachphase != null)
                                                    {
                                                        // The first EPT_RST in the detach phase sets the
                                                        // coil channel log window and is handed to
                                                        // GetT_terminate below.
                                                        QIMsg iDettachmsg = detachphase.qIMsgs.Find(x => x.msgType == MsgType.EPT_RST);
                                                        ObjComm.obj_MPPhelper.LogCoilChnlData(iDettachmsg.dStartTime, iDettachmsg.dStopTime);
                                                        // The second message given to GetT_terminate is the
                                                        // SRQ reply when that check passed; otherwise it is
                                                        // the last End_Power_Transfer message in the power
                                                        // transfer phase.
                                                        if (negPhaseSRQPacket.TestResult == TestResult.PASS)
                                                        {
                                                            // No other line on this path sets detachTresult, so
                                                            // its result comes from GetT_terminate.
                                                            ObjComm.obj_MPPhelper.GetT_terminate(detachTresult, iDettachmsg, negPhaseSRQRes);
                                                            testobj.AddTest(negPhaseSRQPacket, true);
                                                        }
                                                        else
                                                        {
                                                            testobj.AddTest(negPhaseSRQPacket, true);
                                                            // Falls back to the last End_Power_Transfer message
                                                            // found by Operating_Frequency, with 11 passed as
                                                            // given.
                                                            QIMsg powertransfer_lastmsg = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(qinegotiationphase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.Operating_Frequency, 11);
                                                            if (powertransfer_lastmsg != null)
                                                            {
                                                                ObjComm.obj_MPPhelper.GetT_terminate(detachTresult, iDettachmsg, powertransfer_lastmsg);
                                                            }
                                                            else
                                                            {
                                                                // Without that message the terminate check is
                                                                // skipped instead of measured.
                                                                detachTresult.UpdateTestDesc("EPT/rst packet was not found in power transfer phase. Verify setup and rerun.");
                                                                detachTresult.UpdateTestResult(TestResult.SKIPPED);
                                                            }

                                                        }

                                                        // Added once for both the SRQ-passed and the
                                                        // SRQ-failed path.
                                                        testobj.AddTest(detachTresult, true);
                                                    }
                                                    else
                                                    {
                                                        detachTresult.UpdateTestDesc("Detach phase was not found. Verify setup and rerun.");
                                                        detachTresult.UpdateTestResult(TestResult.SKIPPED);
                                                        testobj.AddTest(detachTresult, true);
                                                    }

                                                }
                                                else
                                                {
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
                                            // GET result, since that is the first check that could
                                            // not run.
                                            negPhaseGETERRORSTATUS.UpdateTestDesc("Negotiation phase was not found. Verify setup and rerun.");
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
                            // The negotiation phase was not found; the reason and SKIPPED go on
                            // the configuration result, the first check that needs that phase.
                            coilResponseForConfigPacket.UpdateTestDesc("Identification phase was not found. Verify setup and rerun.");
                            coilResponseForConfigPacket.UpdateTestResult(TestResult.SKIPPED);
                            testobj.AddTest(coilResponseForConfigPacket, true);
                        }
                    }
                    else
                    {
                        // A missing signal strength packet or a missing identification phase is
                        // reported on result 2, and nothing further is checked.
                        qiIdentification.UpdateTestDesc("Signal strength packet was not found in identification phase. Verify setup and rerun.");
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
                // Logs at DEBUG level with the test ID. The method then returns normally, so
                // ValidateTest still re-applies the overall result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateSubtest()" + exp);
            }
            return bflag;

        }

    }
}

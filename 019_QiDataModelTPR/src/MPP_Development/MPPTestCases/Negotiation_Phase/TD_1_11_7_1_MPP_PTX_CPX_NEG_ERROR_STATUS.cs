/*
 * Runs one wireless-power compliance test case against a receiver on a resistor coil, then grades
 * the captured message traffic. ExecuteTestcase starts the tester service, asks the operator to
 * remove and re-place the device, waits for messages, and stores them with the subtest id and coil
 * in the shared qIvalidationhelpers list. ValidateTest reads the first stored entry and hands it
 * to ValidateSubtest. ValidateSubtest walks the identification, negotiation and power-transfer
 * phases in order, adding a result entry per check to the test's result object. ExecuteTestcase
 * must run first, or validation finds an empty list and reports inconclusive.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.Negotiation_Phase
{
    /// <summary>
    /// Test case driven through the iTestCase members: the caller sets testCase, calls
    /// ExecuteTestcase to capture traffic, then ValidateTest to score it.
    /// </summary>
    public class TD_1_11_7_1_MPP_PTX_CPX_NEG_ERROR_STATUS : iTestCase
    {
        /// <summary>
        /// Tester communication object, taken from QI_TesterCommCfg.GetTesterCommCfgObject in the
        /// constructor, so the test never builds its own connection.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured message sets; ExecuteTestcase appends and ValidateTest reads index 0, so the
        /// list carries data between the two calls.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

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
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// The list is created here so ExecuteTestcase can Add to it without a null check; testCase
        /// is still null until the caller assigns it.
        /// </summary>
        public TD_1_11_7_1_MPP_PTX_CPX_NEG_ERROR_STATUS()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Stop_Service runs whether or not the test is selected, so every Start_Service is paired
        /// with a stop.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool flag1 = false;
            //***Start of the Test case***
            this.ObjComm.Start_Service(testCase.TestId, null, false, 223);

            // An unselected test skips capture entirely, leaving the list empty so ValidateTest
            // later reports inconclusive.
            if (this.testCase.TestResultObject.m_IsSelected)
            {
                // The local has the same name as its enum type, and C# still resolves
                // CoilType.ALIGNMENTCOIL below to the enum member, not to this variable.
                CoilType CoilType = CoilType.RESISTORCOIL;
                ObjComm.startTestCase_MPP((int)1, CoilType, MPP_TestCase_Phase.MPPTESTCASE_PTX_CPX_Neg, true, true);
                // The device is removed before being placed again, so the capture after placement
                // starts from a fresh approach of the receiver.
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_RX_DEVICE, CoilType.ALIGNMENTCOIL);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_RX_DEVICE_ON_TX, CoilType);

                // Blocks until the tester has collected messages, using the current firmware
                // update count and an empty status message as arguments.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                // The captured messages are bundled with the subtest id and coil, which is the
                // data ValidateSubtest later walks phase by phase.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TD_1_11_7_1_SUBTEST1, CoilType));
            }
            //***End of the Test case***
            this.ObjComm.Stop_Service(testCase.TestId, null, false);
            return flag1;
        }
        public bool ValidateTest()
        {
            bool blnfinalResult = false;
            // An empty list means ExecuteTestcase captured nothing or was skipped.
            if (_qivalidation.Count > 0)
            {
                // Only the first entry is checked because ExecuteTestcase adds at most one per
                // run.
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);//Resistive Coil
                // Passes the result object's own current result back to UpdateTestResult after
                // ValidateSubtest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured data the whole test is marked inconclusive, with a rerun
                // message, rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return blnfinalResult;
        }
        /// <summary>
        /// Each check runs only when the one before it found its packet, so a missing packet stops
        /// the chain and records one inconclusive entry naming what was missing. The results are
        /// written into testobj; any exception is logged and ends the checks early, keeping entries
        /// already added.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool blnacceptedcontrol = false;
            try
            {
                // The second constructor argument differs per entry and goes to QITestResult
                // unchanged.
                QITestResult identificationphase = new QITestResult("TD_1_11_7_1 : Verify Identification Phase", 2);
                QITestResult vrectpingvalue = new QITestResult("TD_1_11_7_1 : VrectPing2", 3);
                QITestResult ConfigurationPhaseGetError = new QITestResult("TD_1_11_7_1 : Vrect FSK-NAK after CFG Packet", 3);
                QITestResult MesaureGetErrorStatus = new QITestResult("TD_1_11_7_1 : Verify  GET[Error Status] response", 4);
                QITestResult MesaureNegotiationPhase = new QITestResult("TD_1_11_7_1 : Verify  NegPhase SRQ/en", 5);
                QITestResult Detachphase = new QITestResult("TD_1_11_7_1 : Verify Tterminate", 6);

                #region Identification Phase
                // Finds the identification and configuration phase ending in an Extended
                // Identification message, searching from the start of the captured phases.
                QIPhaseControl IdentificationSection = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 0, MsgType.Extended_Identification);
                if (IdentificationSection != null)
                {
                    // Takes the first Signal Strength packet of that phase; the voltage is sampled
                    // just before it.
                    QIMsg SignalStrengthpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(IdentificationSection, MsgType.Signal_Strength, 1);
                    if (SignalStrengthpkt != null)
                    {
                        // Averages channel 2 over a short window ending before the packet. The
                        // start is 0.01 before the packet start and the length 0.003, matching the
                        // mapping below: for a packet at 1.250 s the window runs from 1.240 to
                        // 1.243.
                        var readValue = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, (SignalStrengthpkt.dStartTime - 0.01), 0.003);
                        // Lower bound inclusive, upper exclusive: a reading of 8.5 passes, 13
                        // fails.
                        if (readValue >= 8.5 && readValue < 13)
                        {
                            vrectpingvalue.UpdateTestResult(TestResult.PASS);
                            // The pass entry is mapped to the same window that was averaged, so
                            // the report shows where the value came from.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrectpingvalue, SignalStrengthpkt.GlobalPktIndex, (SignalStrengthpkt.dStartTime - 0.01), (SignalStrengthpkt.dStartTime - 0.01) + 0.003, "Measured vrect_ping2 is " + StaticHelpers.FormatVolt(readValue,Units.mV_Unit,3));

                            #region MsgChecks
                            #region Unsupported Message-Configuration
                            // The configuration checks run only after the voltage passes; a
                            // failing voltage skips all later checks.
                            QIMsg configpkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(IdentificationSection, MsgType.Configuration, 1);
                            if (configpkt != null)
                            {
                                // Looks up the transmitter's reply to the configuration packet
                                // within the same phase.
                                QIMsg Responsecfgerror = ObjComm.obj_MPPhelper.GetQImessageResponse(IdentificationSection.qIMsgs, configpkt, MsgDecodedEnum.MSGPROCESSSTATUS);

                                if (Responsecfgerror != null)
                                {
                                    // Only an UNSUPPORTED reply to the configuration packet
                                    // passes; any other reply type fails.
                                    ConfigurationPhaseGetError.UpdateTestResult((Responsecfgerror.msgType == MsgType.UNSUPPORTED) ? TestResult.PASS : TestResult.FAIL);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(ConfigurationPhaseGetError, Responsecfgerror, "Response for Configuration packet at " + StaticHelpers.FormatTime(Responsecfgerror.dStartTime,Units.Secs_Unit));
                                    testobj.AddTest(ConfigurationPhaseGetError);


                                    // The negotiation phase is searched from the identification
                                    // phase's index, so an earlier negotiation phase in the
                                    // capture is not picked.
                                    QIPhaseControl NegotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Negotiation_phase, IdentificationSection.index, 0, MsgType.Renegotiate);
                                    if (NegotiationPhase != null)
                                    {
                                        // Finds the GET request in the negotiation phase whose
                                        // decoded request type is 9.
                                        QIMsg GetErrorStatus = ObjComm.obj_MPPhelper.GetExpectedQIMessage(NegotiationPhase.qIMsgs, MsgType.Renegotiate, 
                                            MsgDecodedEnum.GET_REQUEST_TYPE, 9);
                                        if (GetErrorStatus != null)
                                        {
                                            QIMsg ResponseGetErrorStatus = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, GetErrorStatus, MsgDecodedEnum.MSGPROCESSSTATUS);
                                            if (ResponseGetErrorStatus != null)
                                            {
                                                // Reads the response message type decoded from the
                                                // transmitter's reply to the GET request.
                                                var iresponse = ResponseGetErrorStatus.iMsgElements.GetMsgElement( MsgDecodedEnum.RESPONSE_MSG_TYPE).DecodedVal;
                                                // Only a decoded value of 1 passes; any other value
                                                // marks the entry inconclusive and skips the SRQ/en
                                                // and terminate checks.
                                                if ((int)iresponse == 1)
                                                {
                                                    MesaureGetErrorStatus.UpdateTestResult(TestResult.PASS);
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MesaureGetErrorStatus, ResponseGetErrorStatus, "response for Get[ErrorStatus] at " + StaticHelpers.FormatTime(ResponseGetErrorStatus.dStartTime, Units.Secs_Unit));
                                                    testobj.AddTest(MesaureGetErrorStatus);

                                                    // List.Find returns the first Specific Request whose
                                                    // decoded request type is 0, or null when none
                                                    // exists.
                                                    QIMsg SRQ_en_pkt = NegotiationPhase.qIMsgs.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.GetMsgElement(MsgDecodedEnum.SRQ_REQUEST_TYPE).DecodedVal == 0);
                                                    if (SRQ_en_pkt != null)
                                                    {
                                                        // The reply to SRQ/en is sought only among this
                                                        // negotiation phase's messages.
                                                        QIMsg ResponseSRQ_EN = ObjComm.obj_MPPhelper.GetQImessageResponse(NegotiationPhase.qIMsgs, SRQ_en_pkt, MsgDecodedEnum.MSGPROCESSSTATUS);
                                                        if (ResponseSRQ_EN != null)
                                                        {
                                                            // As with the configuration packet, only an
                                                            // UNSUPPORTED reply passes.
                                                            MesaureNegotiationPhase.UpdateTestResult((ResponseSRQ_EN.msgType == MsgType.UNSUPPORTED) ? TestResult.PASS : TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MesaureNegotiationPhase, ResponseSRQ_EN, "response for SRQ/en packet was found at " + StaticHelpers.FormatTime(ResponseSRQ_EN.dStartTime, Units.Secs_Unit));
                                                            testobj.AddTest(MesaureNegotiationPhase);

                                                            // Looks for the phase leading out of negotiation,
                                                            // ending in an End Power Transfer message, searched
                                                            // from the negotiation phase index.
                                                            QIPhaseControl negophase_to_next_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.NEG_TO_NEXT_PHASE, NegotiationPhase.index, 0, MsgType.End_Power_Transfer);
                                                            if (negophase_to_next_phase != null)
                                                            {
                                                                QIMsg EPT_rst_pkt = ObjComm.obj_MPPhelper.GetExpectedPacketfromPhase(negophase_to_next_phase, MsgType.End_Power_Transfer, 1);
                                                                // Also searched from the negotiation phase index,
                                                                // not from the index of the phase found just above.
                                                                QIPhaseControl PTPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, NegotiationPhase.index, 0, MsgType.End_Power_Transfer);
                                                                if (PTPhase != null)
                                                                {
                                                                    // Takes the last End Power Transfer in the
                                                                    // power-transfer phase whose decoded response code
                                                                    // is 11.
                                                                    QIMsg EPTpkt = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(PTPhase.qIMsgs, MsgType.End_Power_Transfer, MsgDecodedEnum.RESPONSE_CODE_DECODED, 11);
                                                                    if (EPTpkt != null)
                                                                    {
                                                                        // Times the termination between the End Power
                                                                        // Transfer leaving negotiation and the one found in
                                                                        // power transfer, writing the outcome into
                                                                        // Detachphase.
                                                                        ObjComm.obj_MPPhelper.GetT_terminate(Detachphase, EPT_rst_pkt, EPTpkt, isFail: true);
                                                                    }
                                                                    else
                                                                    {
                                                                        Detachphase.UpdateTestDesc("EPT/rst packet was not in PT phase", -1);
                                                                        Detachphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                        testobj.AddTest(Detachphase);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // With no power-transfer phase, the SRQ/en reply
                                                                    // takes the place of the second End Power Transfer
                                                                    // packet as the reference for the timing.
                                                                    ObjComm.obj_MPPhelper.GetT_terminate(Detachphase, EPT_rst_pkt, ResponseSRQ_EN, isFail: true);
                                                                }
                                                                testobj.AddTest(Detachphase);
                                                            }
                                                            else
                                                            {
                                                                Detachphase.UpdateTestDesc("Detach phase was not found", -1);
                                                                Detachphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                                testobj.AddTest(Detachphase);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            MesaureNegotiationPhase.UpdateTestDesc("Response for SRQ/en packet was not found", -1);
                                                            MesaureNegotiationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                            testobj.AddTest(MesaureNegotiationPhase);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MesaureNegotiationPhase.UpdateTestDesc("SRQ/en packet was not found", -1);
                                                        MesaureNegotiationPhase.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                        testobj.AddTest(MesaureNegotiationPhase);
                                                    }
                                                }
                                                else
                                                {
                                                    // The entry stays inconclusive but is still mapped
                                                    // to the reply below, so the report points at the
                                                    // message that was checked.
                                                    MesaureGetErrorStatus.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                }
                                                // Runs for both the pass and the inconclusive case
                                                // of the response check.
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(MesaureGetErrorStatus, ResponseGetErrorStatus, "response for Get[ErrorStatus] at " + StaticHelpers.FormatTime(ResponseGetErrorStatus.dStartTime, Units.Secs_Unit));
                                                testobj.AddTest(MesaureGetErrorStatus);
                                            }
                                            else
                                            {
                                                MesaureGetErrorStatus.UpdateTestDesc("response for Get[ErrorStatus] was not found , verify & rerun", -1);
                                                MesaureGetErrorStatus.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                testobj.AddTest(MesaureGetErrorStatus);
                                            }
                                        }
                                        else
                                        {
                                            MesaureGetErrorStatus.UpdateTestDesc("Get[ErrorStatus] packet was not found , verify & rerun", -1);
                                            MesaureGetErrorStatus.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            testobj.AddTest(MesaureGetErrorStatus);
                                        }
                                    }
                                    else
                                    {
                                        MesaureGetErrorStatus.UpdateTestDesc("negphase was not found , verify & rerun", -1);
                                        MesaureGetErrorStatus.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        testobj.AddTest(MesaureGetErrorStatus);
                                    }

                                }
                                else
                                {
                                    // A configuration packet without a reply ends the chain here,
                                    // so no negotiation checks are recorded.
                                    ConfigurationPhaseGetError.UpdateTestDesc("Response for Configuration packet was not found", -1);
                                    ConfigurationPhaseGetError.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    testobj.AddTest(ConfigurationPhaseGetError);
                                }
                            }
                            else
                            {
                                // Without a configuration packet, none of the configuration or
                                // negotiation checks can run.
                                ConfigurationPhaseGetError.UpdateTestDesc("configuration packet was not found, verify & rerun", -1);
                                ConfigurationPhaseGetError.UpdateTestResult(TestResult.INCONCLUSIVE);
                                testobj.AddTest(ConfigurationPhaseGetError);

                            }
                            #endregion
                        }
                        else
                        {
                            // The failing entry is mapped to the same averaging window as the pass
                            // case, so the report shows the measured value.
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vrectpingvalue, SignalStrengthpkt.GlobalPktIndex, (SignalStrengthpkt.dStartTime - 0.01), (SignalStrengthpkt.dStartTime - 0.01) + 0.003, "Measured vrect_ping2 is " + StaticHelpers.FormatVolt(readValue,Units.mV_Unit,3));
                            vrectpingvalue.UpdateTestResult(TestResult.FAIL);
                            testobj.AddTest(vrectpingvalue);
                        }
                    }
                    else
                    {
                        // Recorded against the identification entry because the voltage check
                        // could not start.
                        identificationphase.UpdateTestDesc("Signal Strength Packet was not found in ID Phase, verify & rerun", -1);
                        identificationphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                        testobj.AddTest(identificationphase);
                    }
                }
                else
                {
                    // No identification phase means no later phase can be anchored, since each
                    // later search starts from an earlier phase's index.
                    identificationphase.UpdateTestDesc("ID Phase was not found, verify & rerun", -1);
                    identificationphase.UpdateTestResult(TestResult.INCONCLUSIVE);
                    testobj.AddTest(identificationphase);
                }
                #endregion

                #endregion MsgChecks
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id; no result entry is added for it, so
                // the report lists only the checks completed before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, testCase.TestId + " --> ValidateSubtest()" + ex);
            }
            return blnacceptedcontrol;
        }
    }
}

/*
 * Runs a negotiation-phase test against a TPT coil and grades the logged packets in up to five
 * sub-results. ExecuteTestcase starts the service, and only for a selected test it starts the
 * negotiation section, waits for messages and stores a validation helper; the service is stopped
 * either way. ValidateTest passes the first stored helper to ValidateSubtest, which finds the
 * negotiation-phase messages and checks the power values in the CAP packet, the replies to SRQ/gp
 * and SRQ/rep requests, and the reply to SRQ/en. Each sub-result is added only when its branch is
 * reached, so a run can record fewer than five. Without a prior ExecuteTestcase the helper list is
 * empty and the test becomes Error.
 */
namespace WelvoTra.QI_Development.QITestCasesV_133.EPP.NegotiationPhase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using AppFrameWork;
    using static WelvoTra.ModuleHelperTPT;
    using QiDataResultsModel;

    public class TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002 : iTestCase
    {
        #region Local Variables

        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase; ValidateTest reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        #region Constructor

        public TD_8_3_4_TEST_PRX_CPX_NEG_S07_ENX_002()
        {
            ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
            // The flag is set on testSpecificPhaseCheck rather than on this instance, so
            // constructing the test turns the negotiation-phase check on.
            testSpecificPhaseCheck.negPhaseCheck = true;
        }

        #endregion

        #region Public Properties

        public TestCaseDetails testCase { get { return (testObj); } set { testObj = value; } }

        public QI_TesterCommCfg ObjComm { get { return (m_ObjComm); } set { m_ObjComm = value; } }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        #endregion

        #region Public Methods

        public bool ExecuteTestcase()
        {
            bool retval = false;
           
            ObjComm.Start_Service((int)testCase.TestId);
            // An unselected test stores no helper, which ValidateTest later reports as Error.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.startTestCase_V201(SectionID_V201.Negotiation_Phase, 4, 1, CoilType.TPT);
                // Waits with a count of 10, a five-minute timeout, the current update count and a
                // status message with no elements.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.defaultDirection_DisplayInMsg, testCase.TestResultObject.TestCoilType));
            }
            // Runs on both branches, so the service is stopped even for an unselected test.
            ObjComm.Stop_Service((int)testCase.TestId);
            return (retval);
        }

        public bool ValidateTest()
        {
            bool retval = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    // ValidateSubtest adds its sub-results to TestResultObject; the aggregate
                    // result is then written back through UpdateTestResult.
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with this method's name and swallowed, so the test
                // result keeps whatever state it had.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return (retval);
        }

        /// <summary>
        /// All five sub-results are created up front, but only those whose checks are reached are
        /// added to testobj. When the negotiation phase is missing, only itest1 is recorded; when
        /// CAP is missing, itest3 is never recorded.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool retval = false;
            var itest1 = new QITestResult("TD_8_3_4 : Verify logged SRQ/en packet elements changed is equal", 1);
            var itest2 = new QITestResult("TD_8_3_4 : Verify Potential Load Power", 2);
            var itest3 = new QITestResult("TD_8_3_4 : Verify Negotiable Load Power", 3);
            var itest4 = new QITestResult("TD_8_3_4 : Verify SRQ/gp data packets containing a Requested Load Power greater than 5 W", 4);
            var itest5 = new QITestResult("TD_8_3_4 : Verify SRQ/rep data packet containing a Re-ping Delay Value other than 12.6 seconds", 5);
            try
            {
                // Takes the phase-3 message group found via SendInformationDown; null sends
                // control to the final else, which records only an Error for itest1.
                var Negphase = ObjComm.objhelper.GetMaxPhaseMsgs(QiPktData, Phase_Type.QI_Processing_Phase_3, MsgType.SendInformationDown, false);

                if (Negphase != null)
                {
                    //TPT SHALL set Negotiable Load Power in the CAP packet to a value of 10 (= 5 W).
                    var cap = Negphase.qIMsgs.Find(x => x.msgType == MsgType.Power_Transmitter_Capability);
                    if (cap != null)
                    {
                        // itest2 checks the NegotiablePowerValue element of the first
                        // Power_Transmitter_Capability message against Negotiable_Load_Power_5W;
                        // any other value gives FAIL.
                        if (cap.iMsgElements.GetMsgElement(MsgDecodedEnum.NegotiablePowerValue).DecodedVal == (int)Negotiable_Load_Power.Negotiable_Load_Power_5W)
                        {
                            itest2.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, cap);
                            itest2.UpdateTestDesc("TPT set Negotiable Load Power in the CAP data packet with 10 (5W)");
                            testobj.AddTest(itest2, true);
                        }
                        else
                        {
                            itest2.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest2, cap);
                            itest2.UpdateTestDesc("TPT didn't set Negotiable Load Power in the CAP data packet with 10 (5W)");
                            testobj.AddTest(itest2, true);
                        }

                        // itest3 checks the Potential_Power_Value element against the same
                        // Negotiable_Load_Power_5W constant, passing only on an exact match.
                        if (cap.iMsgElements.GetMsgElement(MsgDecodedEnum.Potential_Power_Value).DecodedVal == (int)Negotiable_Load_Power.Negotiable_Load_Power_5W)
                        {
                            itest3.UpdateTestResult(TestResult.PASS);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, cap);
                            itest3.UpdateTestDesc("TPT set Potential Load Power in the CAP data packet with 10 (5W)");
                            testobj.AddTest(itest3, true);
                        }
                        else
                        {
                            itest3.UpdateTestResult(TestResult.FAIL);
                            ObjComm.objhelper.UpdateTestResultswithMapping(itest3, cap);
                            itest3.UpdateTestDesc("TPT didn't set Potential Load Power in the CAP data packet with 10 (5W)");
                            testobj.AddTest(itest3, true);
                        }
                    }
                    else
                    {
                        itest2.UpdateTestResult(TestResult.Error);
                        // With no CAP packet the Error is mapped to the index of the first phase
                        // message and the span from its start time to the last message's stop
                        // time.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest2, Negphase.qIMsgs.First().GlobalPktIndex, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log Power Transmitter Capability data packet");
                        testobj.AddTest(itest2, true);
                    }
                    //TPT SHALL send SRQ/gp only for Requested Load Power greater than 5 W
                    var srq_gp = Negphase.qIMsgs.Find(x => x.msgType == MsgType.SendRequestData && x.iMsgElements.GetMsgElement(MsgDecodedEnum.data_packet_ID).DecodedVal == (int)QITestScriptCommandTPT.Renegotiation_Request_Negotiable_Load_Power);
                    // With no SRQ/gp in the phase, itest4 is not recorded at all.
                    if (srq_gp != null)
                    {
                        // A Requested Load Power of 5 W or less adds no itest4 entry, so no pass
                        // or fail is recorded.
                        if (srq_gp.iMsgElements.GetMsgElement(MsgDecodedEnum.Negotiable_Load_Power).DecodedVal > (int)Negotiable_Load_Power.Negotiable_Load_Power_5W)
                        {
                            // The reply to SRQ/gp is located through its MsgAckRcvdTime element.
                            var srq_gpAckRcvdMsg = ObjComm.objhelper.GetQImessageResponse(Negphase.qIMsgs, srq_gp, MsgDecodedEnum.MsgAckRcvdTime);
                            // PASS needs a reply of type ReceiveSpecificAcknowledgement; a missing
                            // reply or any other type is a FAIL.
                            if (srq_gpAckRcvdMsg != null && srq_gpAckRcvdMsg.msgType == MsgType.ReceiveSpecificAcknowledgement)
                            {
                                itest4.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, srq_gp);
                                itest4.UpdateTestDesc("PRx responded NAK for SRQ/gp");
                                testobj.AddTest(itest4, true);
                            }
                            else
                            {
                                itest4.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest4, srq_gp);
                                itest4.UpdateTestDesc("PRx didn't respond NAK for SRQ/gp");
                                testobj.AddTest(itest4, true);
                            }
                        }
                    }
                    //TPT SHALL send SRQ/rep only for Guaranteed Ping Delay value other than 12.6 seconds
                    var srq_rep = Negphase.qIMsgs.Find(x => x.msgType == MsgType.SendRequestData && x.iMsgElements.GetMsgElement(MsgDecodedEnum.data_packet_ID).DecodedVal == (int)QITestScriptCommandTPT.Renegotiation_Request_RePingDelay);
                    if (srq_rep != null)
                    {
                        // A request carrying GuaranteedPingDelayValue_12_6sec is skipped, so
                        // itest5 is recorded only for other delay values.
                        if (srq_rep.iMsgElements.GetMsgElement(MsgDecodedEnum.GuaranteedPingDelayParam).DecodedVal != (int)GuaranteedPingDelayValue.GuaranteedPingDelayValue_12_6sec)
                        {
                            var srq_repAckRcvdMsg = ObjComm.objhelper.GetQImessageResponse(Negphase.qIMsgs, srq_rep, MsgDecodedEnum.MsgAckRcvdTime);
                            // As with SRQ/gp, itest5 passes when a NAK reply is found and fails
                            // otherwise.
                            if (srq_repAckRcvdMsg != null && srq_repAckRcvdMsg.msgType == MsgType.ReceiveSpecificAcknowledgement)
                            {
                                itest5.UpdateTestResult(TestResult.PASS);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest5, srq_rep);
                                itest5.UpdateTestDesc("PRx responded NAK for SRQ/rep");
                                testobj.AddTest(itest5, true);
                            }
                            else
                            {
                                itest5.UpdateTestResult(TestResult.FAIL);
                                ObjComm.objhelper.UpdateTestResultswithMapping(itest5, srq_rep);
                                itest5.UpdateTestDesc("PRx didn't respond NAK for SRQ/rep");
                                testobj.AddTest(itest5, true);
                            }
                        }
                    }

                    // SRQ/en is the SendRequestData message whose data packet ID equals
                    // End_Negotiation.
                    var en = ObjComm.objhelper.GetExpectedQIMessage(Negphase.qIMsgs, MsgType.SendRequestData, MsgDecodedEnum.data_packet_ID, (int)QITestScriptCommandTPT.End_Negotiation);
                    if (en != null)
                    {
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, en);
                        // The reply to SRQ/en is found through MsgAckRcvdTime; null means no reply
                        // was logged and gives Error.
                        var srq_ack = ObjComm.objhelper.GetQImessageResponse(Negphase.qIMsgs, en, MsgDecodedEnum.MsgAckRcvdTime);
                        if (srq_ack != null)
                        {
                            // ReceiveSignalStrengthAmbSignal gives PASS,
                            // ReceiveSpecificAcknowledgement gives FAIL, and any other reply type
                            // gives Error.
                            if (srq_ack.msgType == MsgType.ReceiveSignalStrengthAmbSignal)
                            {
                                itest1.UpdateTestResult(TestResult.PASS);
                                itest1.UpdateTestDesc("Logged SRQ/en data packet is equals the number Nchanged of elements changes in Power transfer contract");
                            }
                            else if (srq_ack.msgType == MsgType.ReceiveSpecificAcknowledgement)
                            {
                                itest1.UpdateTestResult(TestResult.FAIL);
                                itest1.UpdateTestDesc("Logged SRQ/en data packet is not equals the number Nchanged of elements changes in Power transfer contract");
                            }
                            else
                            {
                                itest1.UpdateTestResult(TestResult.Error);
                                itest1.UpdateTestDesc("Tester not able to Complete the Negotiation Phase");
                            }
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.Error);
                            itest1.UpdateTestDesc("TPT failed to transmit response for SRQ/en at "+StaticHelpers.FormatTime(en.dStartTime, Units.SECONDS));
                        }
                    }
                    else
                    {
                        itest1.UpdateTestResult(TestResult.Error);
                        // With no SRQ/en the Error is mapped to the first phase message's index
                        // and the span from its start time to the last message's stop time.
                        ObjComm.objhelper.UpdateTestResultswithMapping(itest1, Negphase.qIMsgs.First().GlobalPktIndex, Negphase.qIMsgs.First().dStartTime, Negphase.qIMsgs.Last().dStopTime, "TPT failed to log SRQ/en data packet");
                    }
                    // itest1 is added on each branch within the phase, unless an exception is
                    // thrown earlier in the block.
                    testobj.AddTest(itest1, true);
                }
                else
                {
                    // Without a negotiation phase, none of the CAP, SRQ/gp or SRQ/rep checks run
                    // and only itest1 is recorded.
                    itest1.UpdateTestResult(TestResult.Error);
                    itest1.UpdateTestDesc("PRx failed to enter negotiation phase, verify the setup and rerun");
                    testobj.AddTest(itest1, true);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, string.Format("{0} {1}", MethodBase.GetCurrentMethod().Name, ex));
            }
            return retval;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessages = new List<StatusMessageElement>();

            // An empty element list is passed with a count of 1.
            return new StatusMessage(statusMessages, 1);
        }
        #endregion

    }
}

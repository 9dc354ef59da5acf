/*
 * Runs one negative test and then judges it: the tester inserts an extra request packet during the
 * negotiation phase, and the device's reply is checked. ExecuteTestcase opens the service and
 * starts the test with extra data bytes. It then prompts the two user steps, waits for the
 * expected packets and stores the capture as one helper in qIvalidationhelpers. ValidateTest later
 * reads the first helper and writes numbered sub-results into the test case's own result object.
 * The comm object, test details and helper list are shared through properties, so ExecuteTestcase
 * must run before ValidateTest; otherwise the empty list makes validation report RETEST.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be assigned before ExecuteTestcase or ValidateTest runs, because both read
    /// testCase.TestId and testCase.TestResultObject without a null check.
    /// </summary>
    class TD_8_3_17_TEST_PTX_CPX_NEG_S08_GPX_002 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get
            {
                return testObj;
            }

            set
            {
                testObj = value;
            }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Receives one helper for each run in which the case was selected; validation reads only
        /// index 0, so a helper added by a later run is never validated.
        /// </summary>
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The comm object comes from the GetTesterCommCfgObject factory, and the helper list
        /// starts empty rather than null, so Count can be read before any run.
        /// </summary>
        public TD_8_3_17_TEST_PTX_CPX_NEG_S08_GPX_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        public bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service is paired with the Stop_Service call after the if block, which runs
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            // When the case is not selected, nothing is started or captured and the helper list
            // stays empty, so ValidateTest later marks the result RETEST.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> extData = new List<byte>();
               
                // The extra data begins with the bytes returned for this case's enum value, and
                // the two bytes appended next complete it before it goes to StartTestCase_V_1_3.
                extData =ObjComm.EnumDecodeV_1_3( AdditionalTestcasesEnum_V_1_3.CPX_NEG_S08_GPX_002,-1);
                extData.Add(0x01); //type of function
                extData.Add(0x06); //number of bytes
                ObjComm.StartTestCase_V_1_3(17,
                                CoilType.NormalPower, SectionID.NR_CPX_SUBPART3,
                                false, true, extData, false,-1, true);

                // The user is prompted first to enter the negotiation phase on the low-power coil
                // and then to perform the negative case on the normal-power coil; both prompts
                // come after the start call and before the wait.
                ObjComm.Pol_UserInteractions(TestAction.EnterNegPhase, CoilType.LowPower);
                ObjComm.Pol_UserInteractions(TestAction.PerformNegtestCase, CoilType.NormalPower);

                // The wait is given the three status messages built by AddStatusMsgs; afterwards,
                // the messages from Getupdatedmsgs become one new helper tagged with the general
                // compliance subtest and the normal-power coil.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),
                            ComplianceSubtestEnum.PTX_CPX_GENERAL,
                            CoilType.NormalPower));
            }
            ObjComm.Stop_Service(testCase.TestId);


           
            return retval;
        }

        /// <summary>
        /// Validates the first stored helper into the test case's result object, then passes that
        /// object's current TestResult back to UpdateTestResult.
        /// </summary>
        public bool ValidateTest()
        {
            bool retval = false;
            // An empty list means ExecuteTestcase captured nothing, for example because the case
            // was not selected, so the result is forced to RETEST with a rerun hint.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.RETEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return retval;
        }
        /// <summary>
        /// Builds up to three numbered sub-results under qITest: the negotiation phase, the
        /// inserted SRQ/GP packet and its response. Each check runs only when the previous one
        /// found its packet, and a missing packet yields RETEST with a setup hint.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {

                QITestResult NgotiationPhase = new QITestResult("TD_8_3_17 : Verify Negotiation Phase", 1);
                QITestResult GRQdataPkt = new QITestResult("TD_8_3_17 : Verify inserted SRQ/GP packet", 2);
                QITestResult GQRresp = new QITestResult("TD_8_3_17 : Verify the Response of SRQ/GP packet", 3);
                // The helper is asked for a negotiation phase that holds a Specific_Request
                // matched on value 0x03 of the GETDESCREPANCY_BMSB element. A null result adds
                // only the RETEST negotiation sub-result.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.PT_NEG, MsgType.Specific_Request, 0x03, MsgDecodedEnum.GETDESCREPANCY_BMSB);

                if (qIPhaseControl != null)
                {
                    NgotiationPhase.UpdateTestResult(TestResult.SELECTED);
                    qITest.AddTest(NgotiationPhase, true);
                    QIMsg SRQ_GPQimsg = null;
                    // Within that phase, the anchor is the General_Request whose MSGBYTE2 element
                    // equals 0x31; the packet judged next is the one right after it.
                    QIMsg GRQ_Capqimsg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseControl.qIMsgs, MsgType.General_Request, MsgDecodedEnum.MSGBYTE2, 0x31);
                    if (GRQ_Capqimsg != null)
                    {
                        // The following message must be a Specific_Request with MSGBYTE2 equal to
                        // 0x01. For example, a Specific_Request with MSGBYTE2 0x02 reaches the
                        // inner else branch and gives RETEST.
                        QIMsg qIMsgimm = ObjComm.objhelper.GetImmediateQImsg(qIPhaseControl.qIMsgs, GRQ_Capqimsg, true,
                                       MsgDecodedEnum.MSGBYTE2);
                        if ((qIMsgimm != null) && (qIMsgimm.msgType == MsgType.Specific_Request))
                        {
                            QIMsgElement msgele = ObjComm.objhelper.GetQIdecodedElement(qIMsgimm.iMsgElements, MsgDecodedEnum.MSGBYTE2);
                            if (msgele.DecodedVal == 0x01)
                            {
                                SRQ_GPQimsg = qIMsgimm;
                                // The ParamValue of the GETDESCREPANCY_BMSB element is reported as
                                // the received power value. The packet's global index and start
                                // and stop times are then mapped onto the sub-result.
                                QIMsgElement msgreceivedpwrele = ObjComm.objhelper.GetQIdecodedElement(SRQ_GPQimsg.iMsgElements, MsgDecodedEnum.GETDESCREPANCY_BMSB);
                                GRQdataPkt.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + msgreceivedpwrele.ParamValue
                                + " observed at " + StaticHelpers.FormatTime(SRQ_GPQimsg.dStartTime, Units.MILLI));

                                GRQdataPkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQ_GPQimsg.dStartTime, Units.MILLI));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(GRQdataPkt, qIMsgimm.GlobalPktIndex, qIMsgimm.dStartTime, qIMsgimm.dStopTime);
                                GRQdataPkt.UpdateTestResult(TestResult.SELECTED);
                                GRQdataPkt.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet");
                            }
                            else
                            {
                                GRQdataPkt.UpdateTestResult(TestResult.RETEST);
                                GRQdataPkt.UpdateTestDesc("SRQ/gp is not sent next immediate to GRQ/cap packet");
                            }
                        }
                        else
                        {
                            //failed for not sending SRQ msg Immediate
                            GRQdataPkt.UpdateTestResult(TestResult.RETEST);
                            // This branch is also taken when qIMsgimm is null, and
                            // that case is reported as no packet following the GRQ/cap packet.
                            GRQdataPkt.UpdateTestDesc("Tester sent " + (qIMsgimm != null ? qIMsgimm.msgType.ToString() : "no packet") + " as next immediate to GRQ/cap packet");
                        }
                        // The packet sub-result is added on every path inside this block, so the
                        // response sub-result always follows as the third entry, even when no
                        // SRQ/GP packet was found.
                        qITest.AddTest(GRQdataPkt, true);
                        if (SRQ_GPQimsg != null)
                        {
                            // The response is looked up in the helper's full message list, not
                            // only in the matched phase's list.
                            QIMsg responseMsg = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ_GPQimsg, MsgDecodedEnum.WIDORGETREQA1POR125);
                            if (responseMsg != null)
                            {
                                // AcknowledgeRenegotiation is the only passing reply. PT_NEG_OVER,
                                // POWER_TRANSFER and Configuration give NotSelected, while any
                                // other type leaves the sub-result's result unchanged but is still
                                // written into its description.
                                if (responseMsg.msgType == MsgType.AcknowledgeRenegotiation)
                                    GQRresp.UpdateTestResult(TestResult.SELECTED);
                                else if (responseMsg.msgType == MsgType.PT_NEG_OVER || responseMsg.msgType == MsgType.POWER_TRANSFER || responseMsg.msgType==MsgType.Configuration)
                                    GQRresp.UpdateTestResult(TestResult.NotSelected);

                                GQRresp.UpdateTestDesc("Response for SRQ/GP packet is " + responseMsg.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(GQRresp, responseMsg.GlobalPktIndex, responseMsg.dStartTime, responseMsg.dStopTime);
                            }
                            else
                            {
                                GQRresp.UpdateTestResult(TestResult.RETEST);
                                GQRresp.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            GQRresp.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun");
                            GQRresp.UpdateTestResult(TestResult.RETEST);
                        }
                        qITest.AddTest(GQRresp, true);
                    }
                    else
                    {
                        // Without the General_Request anchor, only the packet sub-result is added,
                        // as RETEST; no response sub-result is added at all.
                        GRQdataPkt.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun");
                        GRQdataPkt.UpdateTestResult(TestResult.RETEST);
                        qITest.AddTest(GRQdataPkt, true);
                    }
                }
                else
                {
                    NgotiationPhase.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets,Verify the setup and rerun");
                    NgotiationPhase.UpdateTestResult(TestResult.RETEST);
                    qITest.AddTest(NgotiationPhase, true);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged with the test id, and the sub-results added before
                // it stay as they are.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return retval;
        }
        /// <summary>
        /// Builds the status messages used during the wait: Renegotiate, then General_Request, then
        /// Specific_Request, numbered 1 to 3, each with a received text and a not-yet-received
        /// text. The count of 3 passed to StatusMessage matches the three elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> messageElements = new List<StatusMessageElement>();

            StatusMessageElement BSUT_enter_neg = new StatusMessageElement(MsgType.Renegotiate, false, 1, MsgDecodedEnum.WIDORGETREQA1POR125);
            BSUT_enter_neg.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            BSUT_enter_neg.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            messageElements.Add(BSUT_enter_neg);

            StatusMessageElement Tester_sent_GRQ = new StatusMessageElement(MsgType.General_Request, false, 2, MsgDecodedEnum.WIDORGETREQA1POR125);
            Tester_sent_GRQ.strReceivedExpData = "Tester sent GRQ data packet.";
            Tester_sent_GRQ.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            messageElements.Add(Tester_sent_GRQ);

            StatusMessageElement Tester_sent_SRQ = new StatusMessageElement(MsgType.Specific_Request, false, 3, MsgDecodedEnum.WIDORGETREQA1POR125);
            Tester_sent_SRQ.strReceivedExpData = "Tester sent SRQ data packet.";
            Tester_sent_SRQ.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            messageElements.Add(Tester_sent_SRQ);
            return new StatusMessage(messageElements, 3);
        }
    }
}

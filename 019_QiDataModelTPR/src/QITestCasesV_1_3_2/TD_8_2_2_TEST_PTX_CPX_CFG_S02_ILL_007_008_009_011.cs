using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using static QiDataModelTPR.ModuleHelperTPR;
namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /****

        TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_011: GRQ  Illegal Payload

        Bsut shall correctly detect the presence of a magnetically fully coupled receive coil on 
        the Primary charging surface by the correct transmission of three DIGPINGs at the end of Phase
        1, 6 msec to 10msec apart from each other , and then transition to Phase 4
        immediately after the third DIGPING. While polling the receive coil, the Tester shall
        transmit an illegal packet with MSGTYPE = GRQ using the Illegal Payload test case module - Payload = Random and contain an 
        Optional [0xFF] field

        Identification Phase should be aborted immediately. And after the transmission of a packet containing illegal payload, test iTester shall send an ‘Abort’ request if the negotiation fails or the Receive coil should be removed.
        BSUT shall not send any further request packets, as well as shall not respond to the unsolicited AD-Transport packet.  The BSUT shall correctly detach from the receive coil, using Sections 6.2.2.6.1, 6.2.2.6.2, and 6.2.2.6.3(1)/6.2.2.6.4(1)/6.2.2.6.5(1)/6.2.2.6.6(1).

        After Tester's identification failure, the BSUT may transition to the WPC NFC Selection Phase or it may not transition to any WPC NFC Phase.
        After BSUT detects that the Receive coil has been removed it stops transmitting the SSP and transitions to the STANDBY Phase. The BSUT shall correctly detach from the receive coil based on entire identification and negotiation phase as like LPP.
        After each iteration of the packet with illegal payload till the end of entire Identification & negotiation phase.
        BSUT shall not terminate the qi communication
        Tester shall encode the illegal unsolicited DSR packet with Optional [0xFF] field and identification and negotiation response packets as follows. The BSUT shall not respond to the illegal packet. After transmitting the Illegal packet; the Test Harness shall not transmit the iTester_Request/Termination packet

     * **/

    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_011 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null; //  overall json qi message details added to this list, each iteration of test, object will be created, 
        List<byte> payload = new List<byte>();

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_011()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;

            // The service is started before the selection check and stopped after it. An
            // unselected test still opens and closes the service, but records nothing.
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                
                // The same byte value is passed to the helper and also placed ahead of whatever
                // the helper returns. The list handed to the tester is therefore that byte
                // followed by the helper's bytes; if the helper returned two bytes, three bytes
                // would be sent.
                payload = ObjComm.objhelper.UpdatePayload(23);//GRQcap and ADT/1o packet set to 23
                List<byte> additional_payload = new List<byte>() { 23 };
                additional_payload.AddRange(payload);
                // The field keeps the helper's bytes only. The leading byte exists only in
                // additional_payload, so the field and the sent list differ by that one byte.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Large, SectionID.B, false, true, additional_payload);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Large,true,true,false);

                ObjComm.Pol_UserInteractions(TestAction.Wait_upto_1Min, CoilType.Large, true, true, false);
                // This waits up to one minute for the status messages below to be satisfied before
                // the capture is taken. If the tester never sends the packet, the wait ends and
                // whatever was captured is still stored.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is taken right after the wait. ValidateTest reads only this first
                // entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Large));
                    
            }

            // This runs whether or not the test was selected, so every Start_Service call is
            // paired with a stop.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bresult;
        }

        public bool ValidateTest()
        {
            bool result = false;

            // An empty list means ExecuteTestcase either was not selected or captured nothing. In
            // that case the overall result is a warning, not a pass or fail.
            if (qIvalidationhelpers.Count > 0)
            {
                //one list which contains multiple test iteration results
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); // first list of test iteration results

                // The result already set by the sub-tests is passed back in, so that
                // UpdateTestResult runs over the aggregated outcome.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }


            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {

                // The second argument marks this sub-test. The T_terminate result is created
                // without it.
                QITestResult qitx_4_1 = new QITestResult("TD_8_2_2 : Verify Auxiliary Data 1 Odd packet", 1);
                QITestResult qitx_3_5 = new QITestResult("TD_8_2_2 : Measure T_terminate");

                double dUsermanual = 0;
                // An occurrence index of 1 means the second phase 3 instance is searched, not the
                // first. If only one phase 3 was captured, the search returns null and validation
                // falls to the identification-phase branch.
                var Adpkt_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._3, 1); //GRQ_Auxiliary_AD packet present in ID Phase

                if (Adpkt_phase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Adpkt_phase, MsgType.TX_ADT_1_ODD);
                    if (Illegal_pkt != null)
                    {
                        // The index and timing are mapped before the result is set, so the report
                        // points at the illegal packet even when later steps throw.
                        Map_TestResult_Index_Timing(qitx_4_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                      
                        // Here, sending the ADT packet alone is a pass. Unlike the DSR, NEGO and
                        // GRQ cases, no payload field is checked.
                        qitx_4_1.UpdateTestResult(TestResult.PASS);
                        qitx_4_1.UpdateTestDesc("Tester sent ADT/1o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                        qITest.AddTest(qitx_4_1);

                        // The coil-voltage start assertion from the firmware is tried first. The
                        // COIL_VOLTAGE_STOP message is used only when no such assertion follows
                        // the illegal packet. Both searches accept only entries that start
                        // strictly after the illegal packet, so earlier power events from the same
                        // capture are ignored.
                        var FW_assertionmsgs_1 = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FWtoApp_CoilVoltage_Start
                            && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FW_assertionmsgs_1 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitx_3_5, FW_assertionmsgs_1, Illegal_pkt, ObjComm.m_MeasurementObj);

                        }
                        else
                        {
                            // This is the fallback timing source. It is reached only when the
                            // firmware reported no coil-voltage start after the illegal packet.
                            var Qimsg_1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.COIL_VOLTAGE_STOP
                            && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Qimsg_1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitx_3_5, Qimsg_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                // When neither a firmware assertion nor a coil-voltage stop is
                                // found after the illegal packet, the measurement is failed
                                // outright. No time is recorded for it.
                                qitx_3_5.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitx_3_5.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                    


                        // T_terminate is added only when the illegal packet was found. Without a
                        // packet there is no start time to measure from.
                        qITest.AddTest(qitx_3_5);
                    }
                    else //Illegal packet is missing.
                    {
                        // A missing illegal packet is a setup problem on the tester side, so it is
                        // a warning, not a BSUT failure.
                        qitx_4_1.UpdateTestResult(TestResult.Warning);
                        qitx_4_1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qitx_4_1);
                    }
                }
                else //NegotiationPhase_1
                {

                    // This runs when the expected phase was not found at all. The helper then
                    // judges termination during identification, using the ADT packet's length to
                    // recognise the illegal packet.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitx_4_1, qIvalidationhelper,
                        EnumHelper.GetMsgLengthfromEnum(MsgType.TX_ADT_1_ODD));
                    qITest.AddTest(qitx_4_1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgele = new List<StatusMessageElement>();
            // Exactly one ADT/1o packet is awaited. The status message says that one expected
            // element completes the wait.
            StatusMessageElement ele = new StatusMessageElement(MsgType.TX_ADT_1_ODD, false, 1, MsgDecodedEnum.NoDecodedVal);
            ele.strReceivedExpData = "Tester sent ADT/1o data packet.";
            // This text is shown while the packet is missing. It asks the operator to reposition
            // the coil, because the tester sends only once the coil is detected.
            ele.strNotreceivedExpData = "Tester yet to send ADT/1o data packet, please adjust the coil!";
            msgele.Add(ele);          

            return new StatusMessage(msgele, 1);
        }



    }


    /****

        TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009: DSR  OPTIONAL FEILD WITH 0XFF

        Bsut shall correctly detect the presence of a magnetically fully coupled receive coil on 
        the Primary charging surface by the correct transmission of three DIGPINGs at the end of Phase
        1, 6 msec to 10msec apart from each other , and then transition to Phase 4
        immediately after the third DIGPING. While polling the receive coil, the Tester shall encode the illegal
        DSR packet (Optional[0xFF] = 0xFF) Using Payload Test Case as 1025 (Send DSR with  opt filed as 255) and identification and negotiation response packets as normal and transmit
        the packets just after the DIGPING (for Step 1) / SERV (for Step 2). The Tester shall stop transmitting packets at the appropriate
        end of Identification Phase (depending upon whether iTester supports capability
        packet). No further packets shall be transmitted. The Test Harness shall transmit
        the QoT request at the appropriate end of Identification Phase (depending upon
        whether iTester supports capability packet). The BSUT shall transition to Phase
        6 (WPC NFC Discovery Phase) after transmission of the packet with Optional[0xFF] =
        0xFF.

        Expected: Identification and negotiation phase should be aborted immediately. And after the transmission of a packet containing illegal payload, test iTester shall send an ‘Abort’ request 
        if the negotiation fails or the Receive coil should be removed.
        BSUT shall not send any further request packets, as well as shall not respond to the unsolicited DSR packet. 
        The BSUT shall correctly detach from the receive coil, using Sections 6.2.2.6.1, 6.2.2.6.2, and 6.2.2.6.3(1)/6.2.2.6.4(1)/6.2.2.6.5(1)/6.2.2.6.6(1). 
        After Tester's identification failure, the BSUT may transition to the WPC NFC Selection Phase or it may not transition to any WPC NFC Phase. 
        After BSUT detects that the Receive coil has been removed it stops transmitting the SSP and transitions to the STANDBY Phase. The BSUT shall correctly 
        detach from the receive coil based on entire identification and negotiation phase as like LPP. After each iteration of the packet with illegal payload till the end of entire 
        Identification & negotiation phase. BSUT shall not terminate the qi communication Tester shall encode the illegal unsolicited DSR packet with Optional [0xFF] field and identification and negotiation response packets as follows. 
        The BSUT shall not respond to the illegal packet. After transmitting the Illegal packet; the Test Harness shall not transmit the iTester_Request/Termination packet
     * **/

    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null; //  overall json qi message details added to this list, each iteration of test, object will be created, 

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_009()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>(); //EVTlog - "DSR, Opt Fld= 0xFF"
                // The illegal payload comes from the enum decoder, so the initial empty list is
                // replaced.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DSR_Optional_fld_0xFF); 
                // The payload is passed unchanged, with no leading byte, unlike the ADT case.
                ObjComm.StartTestCase_V_1_3(2, CoilType.Large, SectionID.B, false, true, payload);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Large,true,true,false);

                ObjComm.Pol_UserInteractions(TestAction.Wait_upto_1Min, CoilType.Large, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Large));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bresult;
        }

        public bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                //one list which contains multiple test iteration results
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); // first list of test iteration results

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }


            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {
             
                QITestResult qitx_4_1 = new QITestResult("TD_8_2_2 : Verify DSR packet", 1);
                QITestResult qitx_3_5 = new QITestResult("TD_8_2_2 : Measure T_terminate");

                double dUsermanual = 0;
                // Occurrence 0 is the first phase 3. The DSR is expected in identification, so a
                // capture without phase 3 falls to the else branch.
                var DSRpkt_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._3, 0); //DSR packet present in ID Phase

                if (DSRpkt_phase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(DSRpkt_phase, MsgType.TX_DSR);
                    if (Illegal_pkt != null)
                    {
                        // The optional field is read before the timing is mapped. If the element
                        // is absent, the exception skips all later sub-tests.
                        var QIe_opt_field = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Opt_fld);

                        Map_TestResult_Index_Timing(qitx_4_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The optional field is read through ParamValue and compared with 255. The
                        // NEGO and GRQ cases instead read DecodedVal of payload1.
                        if (QIe_opt_field.ParamValue == 255)
                        {
                            qitx_4_1.UpdateTestResult(TestResult.PASS);
                            qitx_4_1.UpdateTestDesc("Tester sent DSR data packet with Type as 0xFF");

                            qITest.AddTest(qitx_4_1);
                        }
                        else
                        {
                            qitx_4_1.UpdateTestResult(TestResult.Warning);
                            // The hex text shows the value actually seen, so 0x10 would be
                            // reported against the expected 0xFF. A mismatch is only a warning,
                            // because the fault lies with the tester's encoding and not with the
                            // BSUT.
                            qitx_4_1.UpdateTestDesc("Tester sent DSR data packet with Type as 0x" + QIe_opt_field.ParamValue.ToString("X") +
                                                    "" +
                                                    ", expected is 0xFF");

                            qITest.AddTest(qitx_4_1);
                        }

                        // T_terminate is measured even when the optional field was wrong. The
                        // packet still went out, so the BSUT's reaction to it is still judged.
                        var FW_assertionmsgs_1 = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FWtoApp_CoilVoltage_Start
                            && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FW_assertionmsgs_1 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitx_3_5, FW_assertionmsgs_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            var Qimsg_1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.COIL_VOLTAGE_STOP
                            && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Qimsg_1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitx_3_5, Qimsg_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qitx_3_5.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitx_3_5.UpdateTestResult(TestResult.FAIL);
                            }
                        }

                        qITest.AddTest(qitx_3_5);
                    }
                    else //Illegal packet is missing.
                    {
                        qitx_4_1.UpdateTestResult(TestResult.Warning);
                        qitx_4_1.UpdateTestDesc("Tester failed to send DSR packet,Verify the setup and rerun");
                        qITest.AddTest(qitx_4_1);
                    }
                }
                else //Identification Phase
                {

                    // This is reached when no phase 3 was captured. Termination is judged by the
                    // identification-phase helper, with the DSR message length used to find the
                    // packet.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitx_4_1, qIvalidationhelper,
                        EnumHelper.GetMsgLengthfromEnum(MsgType.TX_DSR));
                    qITest.AddTest(qitx_4_1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgele = new List<StatusMessageElement>();
            // The wait completes on one DSR packet from the tester.
            StatusMessageElement ele = new StatusMessageElement(MsgType.TX_DSR, false, 1, MsgDecodedEnum.NoDecodedVal);
            ele.strReceivedExpData = "Tester sent DSR data packet.";
            ele.strNotreceivedExpData = "Tester yet to send DSR data packet, please adjust the coil!";
            msgele.Add(ele);          

            return new StatusMessage(msgele, 1);
        }



    }

    /****

        TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008: NEGO OPTIONAL FEILD WITH 0

        Bsut shall correctly detect the presence of a magnetically fully coupled receive coil on 
        the Primary charging surface by the correct transmission of three DIGPINGs at the end of Phase
        1, 6 msec to 10msec apart from each other , and then transition to Phase 4
        immediately after the third DIGPING. While polling the receive coil, the Tester shall encode the illegal
        NEGO packet with Opt_Fld as 0 Using Payload Test Case number as 256 (Send NEGO Packet with Opt_Fld as 0)and identification 
        and negotiation response packets as normal and transmit the packets just after the DIGPING (for Step 1) / SERV (for Step 2). 
        The Tester shall stop transmitting packets at the appropriate end of Identification Phase (depending upon whether iTester supports capability packet). No further packets shall be transmitted. 
        The Test Harness shall transmit the QoT request at the appropriate end of Identification Phase (depending upon whether iTester supports capability packet). 
        The BSUT shall transition to Phase 6 (WPC NFC Discovery Phase) after transmission of the packet with Optional[0xFF] = 0xFF.

        Expected: Identification and negotiation phase should be aborted immediately. And after the transmission of a packet containing illegal payload, test iTester shall send an ‘Abort’ request 
        if the negotiation fails or the Receive coil should be removed.
        BSUT shall not send any further request packets, as well as shall not respond to the unsolicited DSR packet. The BSUT shall correctly detach from the receive coil, using Sections 6.2.2.6.1, 6.2.2.6.2, and 6.2.2.6.3(1)/6.2.2.6.4(1)/6.2.2.6.5(1)/6.2.2.6.6(1). 
        After Tester's identification failure, the BSUT may transition to the WPC NFC Selection Phase or it may not transition to any WPC NFC Phase. 
        After BSUT detects that the Receive coil has been removed it stops transmitting the SSP and transitions to the STANDBY Phase. The BSUT shall correctly detach from the receive coil based on entire identification and negotiation phase as like LPP. 
        After each iteration of the packet with illegal payload till the end of entire Identification & negotiation phase. BSUT shall not terminate the qi communication Tester shall encode the illegal unsolicited NEGO packet with Optional [0xFF] field and identification and negotiation response packets as follows. The BSUT shall not respond to the illegal packet. After transmitting the Illegal packet; the Test Harness shall not transmit the iTester_Request/Termination packet

     * **/


    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null; //  overall json qi message details added to this list, each iteration of test, object will be created, 

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_008()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>();
                // The decoded payload for the NEGO test replaces the empty list. Its content is
                // defined by the enum entry, not here.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Zero_Reserved_Fld); //EVT log - "NEGO, Reserved Field invalid value 0"
                ObjComm.StartTestCase_V_1_3(2, CoilType.Large, SectionID.B, false, true, payload);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Large,true,true,false);

                ObjComm.Pol_UserInteractions(TestAction.Wait_upto_1Min, CoilType.Large, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Large));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bresult;
        }

        public bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                //one list which contains multiple test iteration results
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); // first list of test iteration results

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }


            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {

                QITestResult qitx_4_1 = new QITestResult("TD_8_2_2 : Verify NEGO packet", 1);
                QITestResult qitx_3_5 = new QITestResult("TD_8_2_2 : Measure T_terminate");

                double dUsermanual = 0;
                var Phase_NEGO = Phase_Type._3;
                // A non-zero DUT profile moves the expected home of the NEGO packet from phase 3
                // to phase 6. Profile 0 searches phase 3, and any other profile searches phase 6,
                // so a wrong profile value makes the search miss a packet the tester did send.
                if (QIHelper._dutProfile != 0)  Phase_NEGO = Phase_Type._6;
                // The last argument picks which occurrence of the phase to use: 0 here, the same
                // as the DSR case. The ADT case passes 1, so it skips the first matching phase 3.
                var NEGOpkt_Phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl,Phase_NEGO ,0); //NEGO packet present in ID Phase

                if (NEGOpkt_Phase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(NEGOpkt_Phase, MsgType.TX_NEGO);
                    if (Illegal_pkt != null)
                    {
                        // payload1 is the decoded field this test checks for the illegal zero
                        // value.
                        var QIe_opt_field = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.payload1);

                        Map_TestResult_Index_Timing(qitx_4_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // The check passes only when the first decoded payload value is exactly 0.
                        // Any other value means the illegal NEGO was not what the tester intended,
                        // and the result is a warning, not a failure.
                        if (QIe_opt_field.DecodedVal == 0)
                        {
                            qitx_4_1.UpdateTestResult(TestResult.PASS);

                            qitx_4_1.UpdateTestDesc("Tester sent NEGO data packet with payload as 0 at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            qITest.AddTest(qitx_4_1);
                        }
                        else
                        {
                            qitx_4_1.UpdateTestResult(TestResult.Warning);
                            qitx_4_1.UpdateTestDesc("Tester unable to sent NEGO data packet with payload as 0 at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            qITest.AddTest(qitx_4_1);
                        }

                        // As in the other cases, firmware timing is preferred and the coil-voltage
                        // stop message is the fallback.
                        var FW_assertionmsgs_1 = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FWtoApp_CoilVoltage_Start
                            && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FW_assertionmsgs_1 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitx_3_5, FW_assertionmsgs_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            var Qimsg_1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.COIL_VOLTAGE_STOP
                            && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Qimsg_1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitx_3_5, Qimsg_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qitx_3_5.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitx_3_5.UpdateTestResult(TestResult.FAIL);
                            }
                        }



                        qITest.AddTest(qitx_3_5);
                    }
                    else //Illegal packet is missing.
                    {
                        qitx_4_1.UpdateTestResult(TestResult.Warning);
                        qitx_4_1.UpdateTestDesc("Tester failed to send NEGO packet,Verify the setup and rerun");
                        qITest.AddTest(qitx_4_1);
                    }
                }
                else //Identification Phase
                {

                    // This is reached when the phase chosen above is absent. The NEGO length is
                    // used to identify the illegal packet among the captured traffic.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitx_4_1, qIvalidationhelper,
                        EnumHelper.GetMsgLengthfromEnum(MsgType.TX_NEGO));
                    qITest.AddTest(qitx_4_1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgele = new List<StatusMessageElement>();
            // The wait completes once one NEGO packet is seen.
            StatusMessageElement ele = new StatusMessageElement(MsgType.TX_NEGO, false, 1, MsgDecodedEnum.NoDecodedVal);
            ele.strReceivedExpData = "Tester sent NEGO data packet.";
            ele.strNotreceivedExpData = "Tester yet to send NEGO data packet, please adjust the coil!";
            msgele.Add(ele);          

            return new StatusMessage(msgele, 1);
        }



    }

    /****

        TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007: general request Generic Payload Feild with quantity > 48

        Bsut shall correctly detect the presence of a magnetically fully coupled receive coil on the Primary charging surface by the correct transmission of three
        DIGPINGs at the end of Phase 1, 6 msec to 10msec apart from each other , and then transition to Phase 4 immediately after the third DIGPING. While
        polling the receive coil, the Tester shall transmit an illegal packet with MSGTYPE = GRQ and GP(Generic Payload) field is  containing 05(opcode) 01(pattern_type)
        08(pattern_length) with value equal to 49 and with 8 byte value 0xFFFFFFFF FFFFFFFFFF, 

        After the transmission of the Illegal
        packet, the Receive Coil shall be removed, and it shall be placed again after the End of Transmission , the BSUT shall correctly
        detect the presence of a magnetically fully coupled receive coil on the Primary charging surface by the correct transmission of
        three DIGPINGs at the end of Phase 1, 6 msec to 10msec apart from each other , and then transition to Phase 4 immediately
        after the third DIGPING.

        Tester shall transmit an illegal packet with MSGTYPE = GRQ and GP(Generic Payload) field is  containing OPC 05(Get Control), PT 01(Generic_Pattern), 
        PL 08(Length in bytes) and 8 byte VALUE of HEX 00 0F 12 AB. Tester shall transmit the NEGO packet like normal operation  
        (i.e., encode the NEGO packet) and further tester shall transmit QES packet.

        6xEXPECTED:Identification and negotiation phase should be aborted immediately. After the transmission of a packet containing illegal payload, test iTester shall send an ‘Abort’ request if the negotiation fails or the Receive coil should be removed.
        BSUT shall not send any further request packets, as well as shall not respond to the unsolicited AD-Transport packet.  The BSUT shall correctly detach from the receive coil, using Sections 6.2.2.6.1, 6.2.2.6.2, and 6.2.2.6.3(1)/6.2.2.6.4(1)/6.2.2.6.5(1)/6.2.2.6.6(1). After Tester's identification failure, the BSUT may transition to the WPC NFC Selection Phase or it may not transition to any WPC NFC Phase. After BSUT detects that the Receive coil has been removed it stops transmitting the SSP and transitions to the STANDBY Phase. The BSUT shall correctly detach from the receive coil based on entire identification and negotiation phase as like LPP.
        7xEXPECTED:After each iteration of the packet with illegal payload till the end of entire Identification & negotiation phase, BSUT shall not terminate the qi communication    


        Expected: Identification and negotiation phase should be aborted immediately. And after the transmission of a packet containing illegal payload, test iTester shall send an ‘Abort’ request 
        if the negotiation fails or the Receive coil should be removed.
        BSUT shall not send any further request packets, as well as shall not respond to the unsolicited AD-Transport packet. 
        The BSUT shall correctly detach from the receive coil, using Sections 6.2.2.6.1, 6.2.2.6.2, and 6.2.2.6.3(1)/6.2.2.6.4(1)/6.2.2.6.5(1)/6.2.2.6.6(1). 
        After Tester's identification failure, the BSUT may transition to the WPC NFC Selection Phase or it may not transition to any WPC NFC Phase. 
        After BSUT detects that the Receive coil has been removed it stops transmitting the SSP and transitions to the STANDBY Phase. The BSUT shall correctly detach from 
        the receive coil based on entire identification and negotiation phase as like LPP. After each iteration of the packet with illegal payload till the end of entire Identification & 
        negotiation phase.BSUT shall not terminate the qi communication    
     * **/


    class TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007 : iTestCase
    {
        public TestCaseDetails testCase
        {
            get => testObj;
            set => testObj = value;
        }

        public QI_TesterCommCfg ObjComm
        {
            get => m_ObjComm;
            set => m_ObjComm = value;
        }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null; //  overall json qi message details added to this list, each iteration of test, object will be created, 

        public TD_8_2_2_TEST_PTX_CPX_CFG_S02_ILL_007()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();

        }

        public bool ExecuteTestcase()
        {
            bool bresult = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> payload = new List<byte>(); //"Invalid General Request.Number of GP > 48"
                // The General Request payload comes from the first generic-payload scenario in the
                // enum.
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.GenericPayload_Scenario1);
                ObjComm.StartTestCase_V_1_3(2, CoilType.Large, SectionID.B,false,true, payload);
                ObjComm.Pol_UserInteractions(TestAction.Place_Coil, CoilType.Large,true,true,false);

                ObjComm.Pol_UserInteractions(TestAction.Wait_upto_1Min, CoilType.Large, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Large));
                    
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bresult;
        }

        public bool ValidateTest()
        {
            bool result = false;

            if (qIvalidationhelpers.Count > 0)
            {
                //one list which contains multiple test iteration results
                result = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); // first list of test iteration results

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }


            return result;
        }

        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ret = false;

            try
            {
              
                QITestResult qitx_4_1 = new QITestResult("TD_8_2_2 : Verify General request packet",1);
                QITestResult qitx_3_5 = new QITestResult("TD_8_2_2 : Measure T_terminate");

                double dUsermanual = 0;
                // Unlike the other cases, the GRQ is looked for in phase 4, the first occurrence.
                var GRQpkt_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type._4, 0); //GRQ packet present in power transfer Phase

                if (GRQpkt_phase != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(GRQpkt_phase, MsgType.TX_GENERAL_REQUEST);
                    if (Illegal_pkt != null)
                    {
                        // payload1 carries the quantity that must exceed the legal limit.
                        var QIe_opt_field = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.payload1);

                        Map_TestResult_Index_Timing(qitx_4_1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                        // Exactly 49 is required: one more than the limit of 48 that makes this
                        // request illegal. A value of 48 or below would be a legal request, so it
                        // is reported as a warning.
                        if (QIe_opt_field.DecodedVal == 49)
                        {
                            qitx_4_1.UpdateTestResult(TestResult.PASS);
                            qitx_4_1.UpdateTestDesc("Tester sent GRQ/cap data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            qITest.AddTest(qitx_4_1);
                        }
                        else
                        {
                            qitx_4_1.UpdateTestResult(TestResult.Warning);
                            qitx_4_1.UpdateTestDesc("Tester unable to send GRQ/cap data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            qITest.AddTest(qitx_4_1);
                        }


                        // Termination timing is taken from the first power event after the illegal
                        // GRQ starts.
                        var FW_assertionmsgs_1 = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FWtoApp_CoilVoltage_Start
                            && x.dStartTime > Illegal_pkt.dStartTime);
                        if (FW_assertionmsgs_1 != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qitx_3_5, FW_assertionmsgs_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                        }
                        else
                        {
                            var Qimsg_1 = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.COIL_VOLTAGE_STOP
                            && x.dStartTime > Illegal_pkt.dStartTime);
                            if (Qimsg_1 != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qitx_3_5, Qimsg_1, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                qitx_3_5.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qitx_3_5.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                    


                        qITest.AddTest(qitx_3_5);
                    }
                    else //Illegal packet is missing.
                    {
                        qitx_4_1.UpdateTestResult(TestResult.Warning);
                        qitx_4_1.UpdateTestDesc("Tester unable to send General request packet,Verify the setup and rerun");
                        qITest.AddTest(qitx_4_1);
                    }
                }
                else //NegotiationPhase_1
                {

                    // This is reached when no phase 4 was captured. The identification-phase check
                    // is then applied, with the General Request's length used to pick out the
                    // packet.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qitx_4_1, qIvalidationhelper,
                        EnumHelper.GetMsgLengthfromEnum(MsgType.TX_GENERAL_REQUEST));
                    qITest.AddTest(qitx_4_1);

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> " + "ValidateTest()" + ex);
            }

            return ret;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgele = new List<StatusMessageElement>();
            // The wait completes on one General Request packet.
            StatusMessageElement ele = new StatusMessageElement(MsgType.TX_GENERAL_REQUEST, false, 1, MsgDecodedEnum.NoDecodedVal);
            ele.strReceivedExpData = "Tester sent GRQ data packet.";
            ele.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!"; 
            msgele.Add(ele);          

            return new StatusMessage(msgele, 1);
        }



    }
}

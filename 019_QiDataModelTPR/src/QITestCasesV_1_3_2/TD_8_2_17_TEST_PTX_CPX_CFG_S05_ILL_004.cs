/*
 * Runs one transmitter-side tester scenario built around a Specific Request packet and grades the
 * captured traffic. ExecuteTestcase opens the service, starts the case with the TD_8_2_12_IllTP_9
 * additional values, prompts the operator to initiate Qi and place the receiver, waits for the
 * packets listed by AddStatusMsgs and appends the capture as a QIvalidationhelper. ValidateTest
 * grades the first capture into up to three sub-results on the shared TestResultObject: the
 * request packet, T_terminate and the configuration packet. With no capture, the case is failed
 * outright.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_004 : iTestCase
    {
        /// <summary>
        /// Must be set before ExecuteTestcase or ValidateTest, because both read its TestId or
        /// TestResultObject.
        /// </summary>
        QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }
        
        private QI_TesterCommCfg m_ObjComm = null;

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

        /// <summary>
        /// Grows by one capture per selected run; only index 0 is ever validated.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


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

        public TD_8_2_17_TEST_PTX_CPX_CFG_S05_ILL_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// The service is started and stopped around the run regardless of selection, unless an
        /// exception escapes in between.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool executionResult = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var AdditionalValues = new List<byte>();
                // TD_8_2_12_IllTP_9 selects the additional values; every other StartTestCase_V_1_3
                // argument matches the GRQ and FOD cases.
                AdditionalValues = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TD_8_2_12_IllTP_9);
                ObjComm.StartTestCase_V_1_3(17, CoilType.TX, SectionID.Configuration_Phase, false, true, AdditionalValues);
                ObjComm.Pol_UserInteractions(TestAction.INTIATE_QI, CoilType.TX, true,true);
                ObjComm.Pol_UserInteractions(TestAction.PLACE_RX, CoilType.TX, true,true);
                // Waits for the Configuration and Specific Request packets from AddStatusMsgs,
                // with the one-minute delay parameter, before the capture is read and tagged
                // SubTest_1 on the TX coil.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SubTest_1, CoilType.TX));

            }
            ObjComm.Stop_Service(testCase.TestId);
            return executionResult;
        }

        /// <summary>
        /// Delegates to the overload with the first capture, or fails the case with a setup hint
        /// when nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool executionResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                executionResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return executionResult;
        }

        /// <summary>
        /// Each missing step (ping phase, request packet, Power_transfer_Phase, Configuration
        /// packet) ends the search with one recorded sub-result; only the full path adds
        /// sub-results 1, 2 and 3, in that order.
        /// </summary>
        public bool ValidateTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool executionResult = false;
            try
            {
                QiDataResultsModel.QITestResult qITestSRQ = new QiDataResultsModel.QITestResult("TD_8_2_17 : Verify SRQ/gp packet", 1);
                QiDataResultsModel.QITestResult qITesttermination = new QiDataResultsModel.QITestResult("TD_8_2_17 : Measure T_terminate", 2);
                QiDataResultsModel.QITestResult qITestconfigpkt = new QiDataResultsModel.QITestResult("TD_8_2_17 : Verify Configuration Packet", 3);

                // Without a Digital_Ping_Phase, the final else grades termination from the
                // Specific_Request message length instead of looking for the packet.
                var objPhase_communication = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Digital_Ping_Phase);
                if (objPhase_communication != null)
                {
                    var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(objPhase_communication, MsgType.Specific_Request);

                    if (Illegal_pkt != null)
                    {
                       
                        // The Power_transfer_Phase is looked up relative to the ping phase's
                        // index, and its Configuration packet anchors the adjacency check.
                        var objPhase_config = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, objPhase_communication.index);

                        if (objPhase_config != null)
                        {
                           
                            var objPkt_cfg = ObjComm.objhelper.GetExpectedPacketfromPhase(objPhase_config, MsgType.Configuration);

                            if (objPkt_cfg != null)
                            {
                                // The MessageInit element must decode to 1; the failure text
                                // prints ParamValue in hexadecimal, where 1 is also 1. A missing
                                // element leaves value null, so the check fails and the text shows
                                // no value.
                                var value = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.MessageInit);
                                if (value?.DecodedVal == 1)
                                {
                                    qITestSRQ.UpdateTestResult(TestResult.PASS);
                                    qITestSRQ.UpdateTestDesc("Tester sent SRQ data packet with request as " + value.ParamValue.ToString("X"));

                                }
                                else
                                {
                                    qITestSRQ.UpdateTestResult(TestResult.FAIL);
                                    qITestSRQ.UpdateTestDesc("Tester sent SRQ data packet with request as " + value?.ParamValue.ToString("X") + ", expected is 1");

                                }

                                // The message returned next to the Configuration packet must have
                                // the request packet's type; a null result is treated as not
                                // adjacent.
                                var Immediatemsg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, objPkt_cfg, true, MsgDecodedEnum.QiMsgRecord);
                                if (Immediatemsg?.msgType == Illegal_pkt.msgType)
                                {
                                    // The adjacency PASS text replaces the description only when
                                    // the decoded value was 1, so a FAIL from the value check is
                                    // kept; mapping to the adjacent message's index and timing
                                    // happens in both cases.
                                    if (value?.DecodedVal == 1)
                                    {
                                        qITestSRQ.UpdateTestResult(TestResult.PASS);
                                        qITestSRQ.UpdateTestDesc("SRQ packet is sent next immediate to CFG packet");
                                    }
                                    qITest.AddTest(qITestSRQ);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestSRQ, Immediatemsg.GlobalPktIndex, Immediatemsg.dStartTime, Immediatemsg.dStopTime);
                                }
                                else
                                {
                                    qITestSRQ.UpdateTestResult(TestResult.FAIL);
                                    qITestSRQ.UpdateTestDesc("SRQ packet is not sent next immediate to CFG packet, Verify the setup and rerun");
                                    qITest.AddTest(qITestSRQ);
                                }
                                // T_terminate is taken preferably from the first ASK, in list
                                // order, in FWassersionMsgs that starts after the request packet.
                                var objamsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.ASK && x.dStartTime > Illegal_pkt.dStartTime);
                                if (objamsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITesttermination, objamsg, Illegal_pkt, ObjComm.m_MeasurementObj);
                                }
                                else
                                {
                                    // With no such ASK, the first END in qIMsgs after the request
                                    // packet is measured by GetT_terminate.
                                    var objmessagePkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.END && x.dStartTime > Illegal_pkt.dStartTime);
                                    if (objmessagePkt != null)
                                    {
                                        ObjComm.objhelper.GetT_terminate(qITesttermination, objmessagePkt, Illegal_pkt, ObjComm.m_MeasurementObj);
                                    }
                                    else
                                    {
                                        // With neither an ASK nor an END after the illegal packet,
                                        // termination is reported as FAIL.
                                        qITesttermination.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                        qITesttermination.UpdateTestResult(TestResult.FAIL);
                                    }
                                }
                                qITest.AddTest(qITesttermination);
                                ObjComm.objhelper.VerifyConfigurationPacket(qITestconfigpkt, objPkt_cfg);
                                qITest.AddTest(qITestconfigpkt);
                            }
                            else
                            {
                                qITestconfigpkt.UpdateTestResult(TestResult.FAIL);
                                qITestconfigpkt.UpdateTestDesc("Tester unable to send CFG packet, verify the set up and rerun.");
                                qITest.AddTest(qITestconfigpkt);

                            }
                        }
                        else
                        {
                            qITestconfigpkt.UpdateTestResult(TestResult.FAIL);
                            qITestconfigpkt.UpdateTestDesc("BSUT unable to enter configuration phase, Verify the setup and rerun");
                            qITest.AddTest(qITestconfigpkt);
                        }
                    }
                    else
                    {
                        qITestSRQ.UpdateTestResult(TestResult.FAIL);
                        qITestSRQ.UpdateTestDesc("Tester unable to send SRQ/gp packet");
                        qITest.AddTest(qITestSRQ);
                    }
                }
                else
                {
                    // The request sub-result is graded by ValidateIllegalPacketsTermination with
                    // the Specific_Request message length from EnumHelper.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(qITestSRQ, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.Specific_Request));
                    qITest.AddTest(qITestSRQ);
                }
            }
            catch (System.Exception ex)
            {
               // An exception is only logged with the test id, so any sub-results not yet added
               // are silently missing from qITest.
               FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Recordings,testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }


            return executionResult;
        }

        /// <summary>
        /// Configuration is listed with 1 and Specific_Request with 2, each with received and
        /// not-yet-received prompts; the 2 passed to StatusMessage matches the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            var Elements = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.QiMsgRecord);
            Elements.strReceivedExpData = "Tester sent Configuration packet.";
            Elements.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMessageElements.Add(Elements);
            var ElementsSRQ = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.QiMsgRecord);
            ElementsSRQ.strReceivedExpData = "Tester sent Specific Request data packet.";
            ElementsSRQ.strNotreceivedExpData = "Tester yet to send Specific Request data packet, please adjust the coil!";
            statusMessageElements.Add(ElementsSRQ);
            return new StatusMessage(statusMessageElements, 2);
        }
    }
}

/*
 * Runs a Qi test in which the tester sends a WPID/lo packet with a correct CRC right after a
 * Specific Request, then grades the reply to it. ExecuteTestcase first decides whether the test
 * applies, from stored capability data or a Yes/No prompt. It then starts the tester service,
 * sends the extra byte sequence, prompts the coil moves, waits for traffic and stores the captured
 * messages as one validation helper. ValidateTest reads the first stored helper and builds up to
 * three child results: the phase was found, the packet was placed and valued as expected, and the
 * type of the reply. The two stages share state only through qIvalidationhelpers, so
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// TD_8_3_27_TEST_PTX_CPX_NEG WPID/lo packet with valid CRC sent after a Specific Request
    /// </summary>
    class TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_003 : iTestCase
    {
        /// <summary>
        /// Test case object
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Communication object for QI Tester
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// List of Input validation helpers
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;



        //***************************************************Get/Set for common objects****************************************//
        /// <summary>
        /// Get/set for Test case object
        /// </summary>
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

        /// <summary>
        /// Get/Sets QI Tester Communication object
        /// </summary>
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
        /// Gets/Sets List of required validationHelpers 
        /// </summary>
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
        //*****************************************************Get/Set Ends***************************************************//


        /// <summary>
        /// Constructor
        /// </summary>
        public TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_003()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Both fields are set here so ExecuteTestcase can add to the helper list without a
            // null check. ValidateTest can also read the list's Count even when nothing was
            // captured.
            _qivalidation = new List<QIvalidationhelper>();
        }


        /// <summary>
        /// Executes the test case
        /// </summary>
        /// <returns></returns>
        public bool ExecuteTestcase()
        {
            bool bRetValue = false;

            DialogResult stickyOptions = DialogResult.None;
            // An empty manufacturer code leads to asking the operator. Otherwise the stored wpid
            // flag gives the answer directly and no dialog is shown.
            if (QIHelper.objgetCap.manufacturerCode == "")
                stickyOptions = FWAppObj.FWHost.ShowMessage("Does PTx supports WPID functionality?",
                                        FWAppObj.FWHost.AppDisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk,
                                        MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly, true);
            else
            {
                if (QIHelper.objgetCap.wpid == true)
                    stickyOptions = DialogResult.Yes;
                else
                    stickyOptions = DialogResult.No;
            }

            // Any answer other than Yes, including the initial None, marks the test NA and never
            // touches the tester.
            if (stickyOptions == DialogResult.Yes)
            {
                // The service is started for every applicable run, selected or not, and the
                // Stop_Service call at the end of this branch always pairs with it.
                m_ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
                // Only a selected test sends traffic and records a helper. An unselected one
                // leaves the list empty, and ValidateTest turns an empty list into FAIL.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    //Additional enable
                    // 1.3 changes -> Few additional test cases will have direct WPID/lo testing.
                    // As the test tool needs to specific, providing the enum
                    List<byte> iAdditonalTestcase = new List<byte>();
                    // The list begins with the bytes returned for the WPID/lo filter-ID-skipping
                    // mode, and the five bytes below are appended after them in this order. Among
                    // those five, only the byte marked CRC differs from the invalid-CRC case that
                    // follows in this document.
                    iAdditonalTestcase = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_lo_filter_ID_Skipping);

                    iAdditonalTestcase.Add(0xEC);
                    iAdditonalTestcase.Add(0xA7);
                    iAdditonalTestcase.Add(0x32);
                    iAdditonalTestcase.Add(0x56);//-- CRC Value
                    iAdditonalTestcase.Add(0xA4);
                    // Starts test 27 on the second coil with no section and hands over the
                    // assembled byte list.
                    m_ObjComm.StartTestCase_V_1_3(27, CoilType.SECONDCOIL, SectionID.NotAvailable_N_A, false, true, iAdditonalTestcase);
                    // The operator is asked to couple the initial coil first and then remove the
                    // second coil. The capture that follows depends on this order of prompts.
                    m_ObjComm.Pol_UserInteractions(TestAction.COUPLE_COIL, CoilType.INITIALCOIL, true, true, false);
                    m_ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.SECONDCOIL, true, true, false);

                    /* Wait for EPT / sec timeout */
                    m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Call Validation function to push the data to validation helpers
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unsupported_Version, CoilType.SECONDCOIL));
                }
                // Reached whether or not the test was selected, so the service never stays running
                // after an applicable run.
                m_ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // The NA set here makes the parameterless ValidateTest keep NA instead of
                // recording FAIL for the empty helper list.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            // The outcome is recorded on TestResultObject. The returned flag keeps its initial
            // false.
            return bRetValue;
        }


        /// <summary>
        /// Validates the data of the test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetValue = false;
            // Only the first helper is checked. ExecuteTestcase adds at most one helper per call.
            if (0 < qIvalidationhelpers.Count)
            {
                // The test's own result object is passed as the parent, so the child results built
                // below attach to it.
                bRetValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); //-->Changed as per V01.03

                //To Update consolidated result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // With no captured data, an NA set during execution is kept and every other state
                // becomes FAIL with a setup hint.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return bRetValue;
        }


        /// <summary>
        /// Decodes/validates the individual validation helper, creates Test case hierarchy & updates the test case result set.
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns></returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRetValue = false;
            try
            {
                // The three children are numbered 1 to 3 and are added to qITest only when their
                // step is reached. A missing phase leaves only child 1. A missing Specific Request
                // leaves children 1 and 2. Otherwise all three are added.
                QITestResult qi_Negotiation = new QITestResult("TD_8_3_27 : Verify Negotiation Phase", 1);
                QITestResult qi_Insert_WPID_lo_packet = new QITestResult("TD_8_3_27 : Verify inserted WPID/lo packet", 2);
                QITestResult qi_Verify_WPID_lo_packet_Response = new QITestResult("TD_8_3_27 : Verify the Response of WPID/lo packet", 3);

                
                // Negotiation phase
                QIPhaseControl qi_PhaseControl_negotiation = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_TRANSFER_0, MsgType.WPIDlo, 15509298, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_CURRENT, false);
                // The lookup asks for a POWER_TRANSFER_0 phase holding a WPID/lo message whose
                // current-setpoint element is 15509298. A null result fails child 1 and ends
                // validation.
                if (qi_PhaseControl_negotiation != null)
                {
                    qi_Negotiation.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qi_Negotiation);

                    // Stays null unless the packet right after the Specific Request is WPID/lo.
                    // That null later selects the "unable to send" FAIL for the response step.
                    QIMsg qiPingPkt = null;
                    // The Specific Request is searched only among the messages of the matched
                    // phase, not the whole capture.
                    QIMsg qiSpecificReqpkt = m_ObjComm.objhelper.GetExpectedQIMessage(qi_PhaseControl_negotiation.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SENT_COMMAND_SPECIFIC_STATUS, 2);
                    if (qiSpecificReqpkt != null) //Specific request packet received
                    {
                        /* To check if WPID/lo packet is sent immediately after the Specific request packet */
                        QIMsg qiNextIMmediatePktsPkt = m_ObjComm.objhelper.GetImmediateQImsg(qi_PhaseControl_negotiation.qIMsgs, qiSpecificReqpkt, true, MsgDecodedEnum.SENT_COMMAND_SPECIFIC_STATUS);
                        // The null-conditional makes a missing next packet compare unequal, so it
                        // falls to the FAIL branch. There its type prints as an empty string.
                        if (qiNextIMmediatePktsPkt?.msgType == MsgType.WPIDlo)
                        {
                            qiPingPkt = qiNextIMmediatePktsPkt;
                            // The data word is read from the current-setpoint element and the CRC
                            // from the voltage-setpoint element of the same decoded packet.
                            QIMsgElement qi_data = m_ObjComm.objhelper.GetQIdecodedElement(qiPingPkt.iMsgElements, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_CURRENT);
                            QIMsgElement qi_CRC = m_ObjComm.objhelper.GetQIdecodedElement(qiPingPkt.iMsgElements, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_VOLTAGE);

                            // PASS needs both values: data 15509298 and CRC 22180. Either way,
                            // both are written in hex with the packet time, so a mismatch can be
                            // read straight from the report.
                            if (qi_data.ParamValue == 15509298 & qi_CRC.ParamValue == 22180)
                            {
                                qi_Insert_WPID_lo_packet.UpdateTestResult(TestResult.PASS);
                                qi_Insert_WPID_lo_packet.UpdateTestDesc($"Tester sent WPID/lo data packet is 0x{qi_data.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qiPingPkt.dStartTime, Units.SECONDS)}");
                                qi_Insert_WPID_lo_packet.UpdateTestDesc($"Tester sent WPID/lo packet With CRC value 0x{qi_CRC.ParamValue.ToString("X")}");
                            }
                            else
                            {
                                qi_Insert_WPID_lo_packet.UpdateTestResult(TestResult.FAIL);
                                qi_Insert_WPID_lo_packet.UpdateTestDesc($"Tester sent WPID/lo data packet is 0x{qi_data.ParamValue.ToString("X")} observed at {StaticHelpers.FormatTime(qiPingPkt.dStartTime, Units.SECONDS)}");
                                qi_Insert_WPID_lo_packet.UpdateTestDesc($"Tester sent WPID/lo packet With CRC value 0x{qi_CRC.ParamValue.ToString("X")}");
                            }
                            // Links the insert step to the packet's global index and start and
                            // stop times, so the report can point to it.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_Insert_WPID_lo_packet, qiPingPkt.GlobalPktIndex, qiPingPkt.dStartTime, qiPingPkt.dStopTime);
                            // This note is added whenever the next packet was WPID/lo, even when
                            // the value check above failed.
                            qi_Insert_WPID_lo_packet.UpdateTestDesc($"WPID/lo is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            qi_Insert_WPID_lo_packet.UpdateTestResult(TestResult.FAIL);
                            qi_Insert_WPID_lo_packet.UpdateTestDesc($"WPID/lo is not sent next immediate to SRQ/rpr packet");
                            qi_Insert_WPID_lo_packet.UpdateTestDesc($"Tester sent {qiNextIMmediatePktsPkt?.msgType.ToString()} as next immediate to SRQ/rpr packet");
                        }
                        qITest.AddTest(qi_Insert_WPID_lo_packet);

                        //PTu response
                        if (qiPingPkt != null)
                        {
                            // The reply is searched in the helper's full message list, starting
                            // from the WPID/lo packet, not only inside the negotiation phase.
                            QIMsg qiSRQ = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiPingPkt, MsgDecodedEnum.INTERRUPTED_COUNT);
                            if (qiSRQ != null)
                            {
                                // SSTATUSLO passes, while a Specific Request, PROP or invalid-CRC
                                // error only warns. Any other type sets no result here, but it
                                // still gets the description and timing below.
                                if (qiSRQ.msgType == MsgType.SSTATUSLO)
                                    qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.PASS);
                                else if (qiSRQ.msgType == MsgType.Specific_Request || qiSRQ.msgType == MsgType.PROP || qiSRQ.msgType == MsgType.ERRORPACKETRECEIVEDINVALIDCRC)
                                    qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.Warning);

                                qi_Verify_WPID_lo_packet_Response.UpdateTestDesc($"Response for WPID/lo packet is {qiSRQ.msgType.ToString()}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qi_Verify_WPID_lo_packet_Response, qiSRQ.GlobalPktIndex, qiSRQ.dStartTime, qiSRQ.dStopTime);
                            }
                            else
                            {
                                // No reply after the packet fails the response step.
                                qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.FAIL);
                                qi_Verify_WPID_lo_packet_Response.UpdateTestDesc($"No response was generated for WPID/lo packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the packet after the Specific Request was not WPID/lo.
                            // Here both the insert step and the response step are FAIL.
                            qi_Verify_WPID_lo_packet_Response.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(qi_Verify_WPID_lo_packet_Response);
                    }
                    else
                    {
                        // Without a Specific Request, child 2 fails and the response step is never
                        // added.
                        qi_Insert_WPID_lo_packet.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        qi_Insert_WPID_lo_packet.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qi_Insert_WPID_lo_packet);
                    }
                }
                else
                {
                    qi_Negotiation.UpdateTestDesc("Could not find expected WPID/lo packet");
                    qi_Negotiation.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qi_Negotiation);
                }
            }
            catch (Exception e)
            {
                // Any exception is only logged with the test id. Children added before it stay in
                // the tree, and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, $"{testCase.TestId} --> {nameof(ValidateTest)}()" + e);
            }
            return bRetValue;
        }

        /// <summary>
        /// Builds the waiting prompt passed to waitforvalidMsgs. It holds a single WPID/lo element
        /// with its received and not-received texts, wrapped in a StatusMessage with count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Step1. Wait for WPID/lo packet
            List<StatusMessageElement> stackedmsg = new List<StatusMessageElement>();
            StatusMessageElement specificerrorpktlo = new StatusMessageElement(MsgType.WPIDlo, false,1, MsgDecodedEnum.INTERRUPTED_COUNT);
            specificerrorpktlo.strReceivedExpData = "Tester sent WPID/lo data packet.";
            // Shown while the WPID/lo packet has not been seen, asking the operator to adjust the
            // coil.
            specificerrorpktlo.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            stackedmsg.Add(specificerrorpktlo);
            return new StatusMessage(stackedmsg, 1);
        }

    }
}

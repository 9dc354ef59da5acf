/*
 * Runs the same Qi test as the valid-CRC case, except that the injected WPID/lo packet carries a
 * deliberately different CRC byte and the grading expects a CRC error in reply. ExecuteTestcase
 * checks whether the test applies, starts the tester, sends the byte sequence, prompts the coil
 * moves and stores one validation helper from the captured messages. ValidateTest reads that first
 * helper and adds up to three child results: phase found, packet placed and valued as expected,
 * and reply type. ExecuteTestcase must run first, since the helper list is the only state passed
 * between the two.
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
    /// TD_8_3_27_TEST_PTX_CPX_NEG WPID/lo packet with CRC error sent after a Specific Request
    /// </summary>
    class TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_004 : iTestCase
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
        public TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_004()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // The helper list starts empty, not null, so ValidateTest's Count check works even
            // when nothing was captured.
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
            // An empty manufacturer code leads to a Yes/No prompt. Otherwise the stored wpid flag
            // decides without any dialog.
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

            // Only Yes runs the tester. No or None records NA below.
            if (stickyOptions == DialogResult.Yes)
            {
                // Started for every applicable run. The Stop_Service at the end of this branch
                // closes it whether or not the test was selected.
                m_ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);
                // An unselected test sends nothing and adds no helper, so later validation reports
                // FAIL unless the result is already NA.
                if (testCase.TestResultObject.m_IsSelected == true)
                {
                    //Additional enable
                    // 1.3 changes -> Few additional test cases will have direct WPID/lo testing.
                    // As the test tool needs to specific, providing the enum
                    List<byte> iAdditonalTestcase = new List<byte>();
                    // The mode bytes come first and the five bytes below follow in order. The CRC
                    // byte here is 0x76, where the valid-CRC case uses 0x56, and the other four
                    // bytes are the same.
                    iAdditonalTestcase = m_ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WPID_lo_filter_ID_Skipping);

                    iAdditonalTestcase.Add(0xEC);
                    iAdditonalTestcase.Add(0xA7);
                    iAdditonalTestcase.Add(0x32);
                    iAdditonalTestcase.Add(0x76);//-- CRC Value
                    iAdditonalTestcase.Add(0xA4);
                    // Starts test 27 on the second coil with no section and passes the byte list
                    // to inject.
                    m_ObjComm.StartTestCase_V_1_3(27, CoilType.SECONDCOIL, SectionID.NotAvailable_N_A, false, true, iAdditonalTestcase);
                    // Prompts coupling the initial coil and then removing the second coil, in that
                    // order, before the wait for messages.
                    m_ObjComm.Pol_UserInteractions(TestAction.COUPLE_COIL, CoilType.INITIALCOIL, true, true, false);
                    m_ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.SECONDCOIL, true, true, false);



                    /* Wait for EPT / sec timeout */
                    m_ObjComm.waitforvalidMsgs(10, 180, m_ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Call Validation function to push the data to validation helpers
                    qIvalidationhelpers.Add(new QIvalidationhelper(m_ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Unsupported_Version, CoilType.SECONDCOIL));
                }
                // Pairs with Start_Service above on both the selected and unselected paths.
                m_ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                // This NA is what stops the parameterless ValidateTest from turning the empty
                // helper list into FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            // Results go to TestResultObject. The returned flag is never changed from false.
            return bRetValue;
        }


        /// <summary>
        /// Validates the data of the test case
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRetValue = false;
            // Only the first helper is graded. Each ExecuteTestcase call adds at most one.
            if (0 < qIvalidationhelpers.Count)
            {
                // The child results are attached under the test's own result object.
                bRetValue = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]); //-->Changed as per V01.03

                //To Update consolidated result
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

            }
            else
            {
                // Keeps an NA from execution. Every other state without data becomes FAIL.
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
                // Children are added only as their step is reached. Missing phase adds child 1
                // only, missing Specific Request adds children 1 and 2, and otherwise all three
                // are added.
                QITestResult qi_Negotiation = new QITestResult("TD_8_3_27 : Verify Negotiation Phase", 1);
                QITestResult qi_Insert_WPID_lo_packet = new QITestResult("TD_8_3_27 : Verify inserted WPID/lo packet", 2);
                QITestResult qi_Verify_WPID_lo_packet_Response = new QITestResult("TD_8_3_27 : Verify the Response of WPID/lo packet", 3);

                
                // Negotiation phase
                QIPhaseControl qi_PhaseControl_negotiation = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.POWER_TRANSFER_0, MsgType.WPIDlo, 15509298, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_CURRENT, false);
                // Null means no POWER_TRANSFER_0 phase was found with a WPID/lo message whose
                // current-setpoint element equals 15509298. The same data value is checked again
                // below.
                if (qi_PhaseControl_negotiation != null)
                {
                    qi_Negotiation.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qi_Negotiation);

                    // Set only when the packet right after the Specific Request is WPID/lo. While
                    // null, it routes the response step to FAIL.
                    QIMsg qiPingPkt = null;
                    // Looks for the Specific Request only within the matched phase's messages.
                    QIMsg qiSpecificReqpkt = m_ObjComm.objhelper.GetExpectedQIMessage(qi_PhaseControl_negotiation.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SENT_COMMAND_SPECIFIC_STATUS, 2);
                    if (qiSpecificReqpkt != null) //Specific request packet received
                    {
                        /* To check if WPID/lo packet is sent immediately after the Specific request packet */
                        QIMsg qiNextIMmediatePktsPkt = m_ObjComm.objhelper.GetImmediateQImsg(qi_PhaseControl_negotiation.qIMsgs, qiSpecificReqpkt, true, MsgDecodedEnum.SENT_COMMAND_SPECIFIC_STATUS);
                        // A null next packet compares unequal here and reaches the FAIL branch
                        // with an empty type name in its description.
                        if (qiNextIMmediatePktsPkt?.msgType == MsgType.WPIDlo)
                        {
                            qiPingPkt = qiNextIMmediatePktsPkt;
                            // Data comes from the current-setpoint element and CRC from the
                            // voltage-setpoint element of the decoded packet.
                            QIMsgElement qi_data = m_ObjComm.objhelper.GetQIdecodedElement(qiPingPkt.iMsgElements, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_CURRENT);
                            QIMsgElement qi_CRC = m_ObjComm.objhelper.GetQIdecodedElement(qiPingPkt.iMsgElements, MsgDecodedEnum.SPECIFIED_OPERATING_POINT_SETPOINT_VOLTAGE);

                            // PASS requires data 15509298 and CRC 30372, the value this case
                            // expects for its altered CRC byte. Both branches log the values in
                            // hex with the packet time.
                            if (qi_data.ParamValue == 15509298 & qi_CRC.ParamValue == 30372)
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
                            // Added whenever the next packet was WPID/lo, regardless of the value
                            // check.
                            qi_Insert_WPID_lo_packet.UpdateTestDesc($"WPID/lo is sent next immediate to SRQ/rpr packet");
                            // Records the packet's global index and timing on the insert step.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qi_Insert_WPID_lo_packet, qiPingPkt.GlobalPktIndex, qiPingPkt.dStartTime, qiPingPkt.dStopTime);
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
                            // The reply is looked up across the helper's whole message list,
                            // starting from the WPID/lo packet.
                            QIMsg qiSRQ = m_ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qiPingPkt, MsgDecodedEnum.INTERRUPTED_COUNT);
                            if (qiSRQ != null)
                            {
                                // Here an invalid-CRC error passes, while a Specific Request, PROP
                                // or SSTATUSLO only warns. This is the reverse of the valid-CRC
                                // case. Any other type sets no result but is still described and
                                // timed.
                                if (qiSRQ.msgType == MsgType.ERRORPACKETRECEIVEDINVALIDCRC)
                                    qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.PASS);                                
                                else if (qiSRQ.msgType == MsgType.Specific_Request || qiSRQ.msgType == MsgType.PROP || qiSRQ.msgType == MsgType.SSTATUSLO)
                                    qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.Warning);

                                qi_Verify_WPID_lo_packet_Response.UpdateTestDesc($"Response for WPID/lo packet is {qiSRQ.msgType.ToString()}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qi_Verify_WPID_lo_packet_Response, qiSRQ.GlobalPktIndex, qiSRQ.dStartTime, qiSRQ.dStopTime);
                            }
                            else
                            {
                                // No reply to the WPID/lo packet fails the response step.
                                qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.FAIL);
                                qi_Verify_WPID_lo_packet_Response.UpdateTestDesc($"No response was generated for WPID/lo packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            // Reached when the packet after the Specific Request was not WPID/lo,
                            // so the insert and response steps both fail.
                            qi_Verify_WPID_lo_packet_Response.UpdateTestDesc("Tester unable to send WPID/lo packet ,Verify the setup and rerun");
                            qi_Verify_WPID_lo_packet_Response.UpdateTestResult(TestResult.FAIL);
                        }
                        qITest.AddTest(qi_Verify_WPID_lo_packet_Response);
                    }
                    else
                    {
                        // With no Specific Request, only child 2 fails and the response step is
                        // left out.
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
                // Exceptions are only logged with the test id. Any children already added remain,
                // and false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Enable, $"{testCase.TestId} --> {nameof(ValidateTest)}(){e}");
            }
            return bRetValue;
        }

        /// <summary>
        /// Supplies the single WPID/lo element that waitforvalidMsgs shows while waiting, wrapped
        /// in a StatusMessage with count 1.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Step1. Wait for WPID/lo packet
            List<StatusMessageElement> stackedmsg = new List<StatusMessageElement>();
            StatusMessageElement specificerrorpktlo = new StatusMessageElement(MsgType.WPIDlo, false, 1, MsgDecodedEnum.INTERRUPTED_COUNT);
            specificerrorpktlo.strReceivedExpData = "Tester sent WPID/lo data packet.";
            // This text is shown until the WPID/lo packet is seen and tells the operator to adjust
            // the coil.
            specificerrorpktlo.strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!";
            stackedmsg.Add(specificerrorpktlo);
            return new StatusMessage(stackedmsg,1);
        }

    }
}

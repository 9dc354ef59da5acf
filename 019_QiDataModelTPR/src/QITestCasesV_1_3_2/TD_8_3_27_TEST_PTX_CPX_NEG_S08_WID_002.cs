/*
 * Runs the same WPID negotiation test flow as TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_001, but with a
 * different final data byte and a different reply type graded PASS. ExecuteTestcase checks
 * applicability from the capability record or by asking the operator, marks the case NA if it does
 * not apply, and otherwise sends the WPID data. It then drives replacement and alignment, waits
 * for the packet and stores one QIvalidationhelper. ValidateTest reads that helper and adds up to
 * three sub-results: phase found, inserted packet checked, and reply graded. Here the expected CRC
 * value is 54739 and the only reply type graded PASS is 0xAAE8.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /*Negative - Invalidate Specific Request	: Ensure that the WPTm may still support other packets as required by the inserted packets.(WPID/hi)    SPEC:Sec 8.3.27	Test Objective : To test the negotiation section to ensure that the section is working as expected.WPID/hi specific Response is valid for an EPP PTx*/
    class TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_002 : iTestCase
    {
        #region member variables

        /// <summary>
        /// Shared tester link set in the constructor and used for every step of the run and the
        /// checks.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the single capture from ExecuteTestcase; stays empty when the case is NA or not
        /// selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        public TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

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
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public bool ExecuteTestcase()
        {
            bool returnStatus = false;

            // Show application form as dialog Box.
            System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.DialogResult.None;

            // An empty manufacturerCode in the capability record triggers the operator prompt;
            // otherwise the record's wpid flag decides without asking.
            if (QIHelper.objgetCap.manufacturerCode == "")
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports WPID functionality?", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
            else {
                if (QIHelper.objgetCap.wpid == true)
                    dialogResult = System.Windows.Forms.DialogResult.Yes;
                else
                    dialogResult = System.Windows.Forms.DialogResult.No;
            }
            // Only a Yes runs the test, and the service start and stop both sit inside this
            // branch.
            if (dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> TestData = new List<byte>();
                    // The appended bytes match the values ValidateTest checks: 0x4F, 0x72, 0x5C
                    // give 0x4F725C = 5206620 for WPID, and 0xD5, 0xD3 give 0xD5D3 = 54739 for
                    // wpidcrc.
                    TestData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.uWPIDdata);
                    TestData.Add(0x4F);//O:79
                    TestData.Add(0x72);//r:114
                    TestData.Add(0x5C);//\:92
                    TestData.Add(0xD5);//213
                    TestData.Add(0xD3);//211

                    // The 27 matches the TD_8_3_27 prefix of the result names.
                    ObjComm.StartTestCase_V_1_3(27, CoilType.Modulation4 | CoilType.NOLOAD, SectionID.Negotiation_Phase, false, true, TestData);

                    //Aline and remove
                    ObjComm.Pol_UserInteractions(TestAction.Replace, CoilType.WPTM, true, true, false);

                    // Alignment follows the WPTM replacement, and both come before the wait for
                    // the WPID_MSB expectation from AddStatusMsgs.
                    ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Modulation4 | CoilType.NOLOAD, true, true, false);
                    //waitforresult
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    //Extract the testcase results 
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.WSP, CoilType.Modulation4 | CoilType.NOLOAD));
                }
                // Stop Fw App
                ObjComm.Stop_Service(testCase.TestId);
            }
            else
            {
                // No helper is stored here, and ValidateTest's NA guard keeps this result.
                testCase.TestResultObject.UpdateTestDesc("Testcase is applicable to EPP5 & EPP PTx's supporting WPID functionality");
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
            }

            return returnStatus;
        }//close method ExecuteTestcase

        public bool ValidateTest()
        {
            bool returnStatus = false;

            // Proceed for validation only if QIMsgs exists.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are appended to the case's own result object, and its current
                // TestResult is then re-applied.
                returnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Keeps an NA from ExecuteTestcase instead of replacing it with NoResult.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Grades one capture in three gated stages: a phase holding the expected WPID packet, the
        /// packet right after the SRQ/rpr request, and the reply. Any exception is caught and
        /// logged, and already-added sub-results remain.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnStatus = false;

            try
            {
                #region Test Result Declaration

                // Test Result Object to check the Negotiation Phase
                QITestResult oQITestResult_Nego_Phase = new QITestResult("TD_8_3_27 : Verify Negotiation Phase", 1);

                // Test Result Object to check the inserted WPID/hi packet
                QITestResult oQITestResult_WPID_Packet = new QITestResult("TD_8_3_27 : Verify inserted WPID/hi packet", 2);

                // Test Result Object to check respopnse to WPID/hi packet
                QITestResult oQITestResult_WPID_Response = new QITestResult("TD_8_3_27 : Verify the Response of WPID/hi packet", 3);

                #endregion

                //Get the Ping Phase holding the expected WPID/hi packet
                QIPhaseControl ohandoffphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.WPID_MSB, 5206620, MsgDecodedEnum.WPID);

                // The phase lookup above needs a Ping_Phase with a WPID_MSB message whose WPID
                // value is 5206620; otherwise only the phase sub-result is added, as NoResult.
                if (ohandoffphase != null)
                {
                    //Add oQITestResult_Nego and Update Result as success.
                    oQITestResult_Nego_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(oQITestResult_Nego_Phase);

                    QIMsg oWPIDPacket = null;
                    QIMsg oReplyPackets = null;

                    #region Check Whether WPID/hi packet is sent next immediate to SRQ/rpr

                    // Locates the Specific_Request in this phase by its srqack element, passing
                    // 02; the WPID packet must follow it directly.
                    QIMsg pingrepmsg = ObjComm.objhelper.GetExpectedQIMessage(ohandoffphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.srqack, 02);
                    if (pingrepmsg != null)
                    {
                        //check for the WPID/hi packet next immediate to SRQ/rpr
                        QIMsg nextpackt = ObjComm.objhelper.GetImmediateQImsg(ohandoffphase.qIMsgs, pingrepmsg, true, MsgDecodedEnum.srqack);
                        // Any WPID_MSB in that position becomes oWPIDPacket before its values are
                        // checked, so the reply stage runs even when the values do not match.
                        if (nextpackt != null && nextpackt.msgType == MsgType.WPID_MSB)
                        {
                            oWPIDPacket = nextpackt;
                            //Get the WPID/hi data element
                            QIMsgElement dataelement = ObjComm.objhelper.GetQIdecodedElement(nextpackt.iMsgElements, MsgDecodedEnum.WPID);
                            //Get the WPID/hi crc element
                            QIMsgElement packetcrc = ObjComm.objhelper.GetQIdecodedElement(nextpackt.iMsgElements, MsgDecodedEnum.wpidcrc);
                            // Passes only when WPID is 5206620 and wpidcrc is 54739; for example,
                            // a wpidcrc of 54738 gives NoResult here, with both values still
                            // written in hex.
                            if ((dataelement.ParamValue == 5206620) && (packetcrc.ParamValue == 54739))
                            {
                                //Add oQITestResult_WPID_Packet and Update Result as success.
                                oQITestResult_WPID_Packet.UpdateTestResult(TestResult.PASS);
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent WPID/hi data packet is 0x" + dataelement.ParamValue.ToString("X") + " observed at " + (StaticHelpers.FormatTime(nextpackt.dStartTime, Units.SECONDS)));
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent WPID/hi packet With CRC value 0x" + packetcrc.ParamValue.ToString("X"));
                            }
                            else
                            {
                                oQITestResult_WPID_Packet.UpdateTestResult(TestResult.NoResult);
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent WPID/hi data packet is 0x" + dataelement.ParamValue.ToString("X") + " observed at " + (StaticHelpers.FormatTime(nextpackt.dStartTime, Units.SECONDS)));
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent WPID/hi packet With CRC value 0x" + packetcrc.ParamValue.ToString("X"));
                            }
                            // Ties the sub-result to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(oQITestResult_WPID_Packet, nextpackt.GlobalPktIndex, nextpackt.dStartTime, nextpackt.dStopTime);
                            oQITestResult_WPID_Packet.UpdateTestDesc("WPID_hi is sent next immediate to SRQ/rpr packet");
                        }
                        else
                        {
                            oQITestResult_WPID_Packet.UpdateTestResult(TestResult.NoResult);
                            oQITestResult_WPID_Packet.UpdateTestDesc("WPID/hi is not sent next immediate to SRQ/rpr packet");
                            // Reports the packet type that came instead, if any.
                            if (nextpackt != null)
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent " + nextpackt.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        qITest.AddTest(oQITestResult_WPID_Packet);

                        if (oWPIDPacket != null)
                        {
                            // The reply is searched for in the whole capture rather than only in
                            // the phase.
                            oReplyPackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, oWPIDPacket, MsgDecodedEnum.DataRepTimeResult);

                            if (oReplyPackets != null)
                            {
                                // Only 0xAAE8 passes here; 0xAAFF, 0xAAE9 and 0xAAE7 need review,
                                // and any other type leaves the result unset while its description
                                // and timing are still recorded.
                                if ((int)(oReplyPackets.msgType) == 0xAAE8)
                                {
                                    oQITestResult_WPID_Response.UpdateTestResult(TestResult.PASS);
                                }
                                else if ((int)(oReplyPackets.msgType) == 0xAAFF || (int)(oReplyPackets.msgType) == 0xAAE9 || (int)(oReplyPackets.msgType) == 0xAAE7)
                                {
                                    oQITestResult_WPID_Response.UpdateTestResult(TestResult.ReviewRequired);
                                }
                                oQITestResult_WPID_Response.UpdateTestDesc("Response for WPID/hi packet is " + oReplyPackets.msgType.ToString());
                                ModuleHelperTPR.Map_TestResult_Index_Timing(oQITestResult_WPID_Response, oReplyPackets.GlobalPktIndex, oReplyPackets.dStartTime, oReplyPackets.dStopTime);
                            }
                            else
                            {
                                oQITestResult_WPID_Response.UpdateTestResult(TestResult.NoResult);
                                oQITestResult_WPID_Response.UpdateTestDesc("No response was generated for WPID/hi packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            oQITestResult_WPID_Response.UpdateTestDesc("Tester unable to send WPID/hi packet ,Verify the setup and rerun");
                            oQITestResult_WPID_Response.UpdateTestResult(TestResult.NoResult);
                        }
                        // Without an exception, this completes three sub-results: phase, packet
                        // and response.
                        qITest.AddTest(oQITestResult_WPID_Response);
                    }
                    else
                    {
                        // With no SRQ/rpr request found, only the phase and packet sub-results are
                        // added.
                        oQITestResult_WPID_Packet.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        oQITestResult_WPID_Packet.UpdateTestResult(TestResult.NoResult);
                        qITest.AddTest(oQITestResult_WPID_Packet);
                    }
                    #endregion
                }
                else
                {
                    oQITestResult_Nego_Phase.UpdateTestDesc("Could not find expected WPID/hi packet");
                    oQITestResult_Nego_Phase.UpdateTestResult(TestResult.NoResult);
                    qITest.AddTest(oQITestResult_Nego_Phase);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; sub-results already in qITest are kept and false is
                // returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateTest()" + e);
            }

            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Builds the single WPID_MSB expectation, tied to DataRepTimeResult, that waitforvalidMsgs
        /// monitors, along with the prompts shown before and after the packet arrives.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();
            StatusMessageElement StatusEle1 = new StatusMessageElement(MsgType.WPID_MSB, false, 1, MsgDecodedEnum.DataRepTimeResult);
            StatusEle1.strReceivedExpData = "Tester sent WPID/hi data packet.";
            StatusEle1.strNotreceivedExpData = "Tester yet to send WPID/hi data packet, please adjust the coil!";
            temp.Add(StatusEle1);


            return new StatusMessage(temp, 1);
        }
    }
}

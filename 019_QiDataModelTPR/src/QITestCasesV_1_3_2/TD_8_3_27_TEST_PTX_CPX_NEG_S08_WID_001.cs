/*
 * Runs a negotiation-phase test for PTx units that support WPID: the tester inserts a WPID/hi
 * packet right after the SRQ/rpr request, and the PTx reply is graded. ExecuteTestcase first
 * decides whether the test applies, using the stored capability record or asking the operator when
 * that record's manufacturer code is empty. If it does not apply, the case is marked NA and the
 * service is never started. Otherwise the method sends the WPID data, drives replacement and
 * alignment, waits for the packet and stores one QIvalidationhelper. ValidateTest then reads that
 * helper and adds up to three sub-results, and the only reply type graded PASS is 0xAAE7.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
     /*Negative - Invalidate Specific Request	: Ensure that the WPTm may still support other packets as required by the inserted packets.(WPID/hi)    SPEC:Sec 8.3.27	Test Objective : To test the negotiation section to ensure that the section is working as expected.WPID/hi specific Response is not valid for an EPP PTx*/
    class TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_001 : iTestCase
    {
        #region member variables

        /// <summary>
        /// Shared tester link set in the constructor and used for every send, wait and lookup
        /// below.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Holds the single capture made by ExecuteTestcase; stays empty when the case is NA or not
        /// selected.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        public TD_8_3_27_TEST_PTX_CPX_NEG_S08_WID_001()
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

            // When the capability record's manufacturerCode is empty the operator is asked;
            // otherwise the record's wpid flag answers without any prompt.
            if (QIHelper.objgetCap.manufacturerCode == "")
                dialogResult = FWAppObj.FWHost.ShowMessage("Does PTx supports WPID functionality?", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk);
            else {
                if (QIHelper.objgetCap.wpid == true)
                    dialogResult = System.Windows.Forms.DialogResult.Yes;
                else
                    dialogResult = System.Windows.Forms.DialogResult.No;
            }

            // Only Yes, from either source, runs the test; No or any other dialog result leads to
            // the NA branch.
            if (dialogResult == System.Windows.Forms.DialogResult.Yes)
            {
                // Start_Service and Stop_Service are both inside the Yes branch, so the service is
                // never started for an NA case.
                ObjComm.Start_Service(testCase.TestId);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> TestData = new List<byte>();
                    // The appended bytes match the numbers checked in ValidateTest: 0x4F, 0x72,
                    // 0x5C read as one number give 0x4F725C = 5206620 for the WPID element, and
                    // 0xD5, 0xD2 give 0xD5D2 = 54738 for wpidcrc.
                    TestData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.uWPIDdata);
                    TestData.Add(0x4F);//O:79
                    TestData.Add(0x72);//r:114
                    TestData.Add(0x5C);//\:92
                    TestData.Add(0xD5);//213
                    TestData.Add(0xD2);//210

                    // The 27 matches the TD_8_3_27 prefix of the result names.
                    ObjComm.StartTestCase_V_1_3(27, CoilType.Modulation4 | CoilType.NOLOAD, SectionID.Negotiation_Phase, false, true, TestData);

                    //Aline and remove
                    ObjComm.Pol_UserInteractions(TestAction.Replace, CoilType.WPTM, true, true, false);

                    // The operator steps run before waitforvalidMsgs, which watches for the
                    // WPID_MSB expectation built by AddStatusMsgs.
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
                // No helper is stored on this path, so ValidateTest later leaves this NA in place.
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
                // Sub-results go into the case's own result object, whose current TestResult is
                // then passed back through UpdateTestResult.
                returnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // This guard keeps the NA set by ExecuteTestcase from being overwritten with
                // NoResult.
                if (testCase.TestResultObject.TestResult != TestResult.NA)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Grades one capture in three gated stages: a Ping_Phase containing the expected WPID
        /// packet, the packet right after the SRQ/rpr request, and the reply to it. Exceptions are
        /// caught and logged, and sub-results already added stay in qITest.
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

                // The phase lookup above only matches a Ping_Phase with a WPID_MSB message whose
                // WPID value is 5206620; without one, only the phase sub-result is reported.
                if (ohandoffphase != null)
                {
                    //Add oQITestResult_Nego and Update Result as success.
                    oQITestResult_Nego_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(oQITestResult_Nego_Phase);

                    QIMsg oWPIDPacket = null;
                    QIMsg oReplyPackets = null;

                    #region Check Whether WPID/hi packet is sent next immediate to SRQ/rpr

                    // Finds the Specific_Request in this phase by its srqack element, passing 02;
                    // the WPID packet must be the very next message.
                    QIMsg pingrepmsg = ObjComm.objhelper.GetExpectedQIMessage(ohandoffphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.srqack, 02);
                    if (pingrepmsg != null)
                    {
                        //check for the WPID/hi packet next immediate to SRQ/rpr
                        QIMsg nextpackt = ObjComm.objhelper.GetImmediateQImsg(ohandoffphase.qIMsgs, pingrepmsg, true, MsgDecodedEnum.srqack);
                        // Any WPID_MSB right after the request becomes oWPIDPacket, even if its
                        // values differ, so the reply is graded either way; the values only decide
                        // the packet sub-result.
                        if (nextpackt != null && nextpackt.msgType == MsgType.WPID_MSB)
                        {
                            oWPIDPacket = nextpackt;
                            //Get the WPID/hi data element
                            QIMsgElement dataelement = ObjComm.objhelper.GetQIdecodedElement(nextpackt.iMsgElements, MsgDecodedEnum.WPID);
                            //Get the WPID/hi crc element
                            QIMsgElement packetcrc = ObjComm.objhelper.GetQIdecodedElement(nextpackt.iMsgElements, MsgDecodedEnum.wpidcrc);
                            // Both values must match the bytes sent: 5206620 for WPID and 54738
                            // for wpidcrc. On a mismatch the result is NoResult, but the observed
                            // values are still written in hex.
                            if ((dataelement.ParamValue == 5206620) && (packetcrc.ParamValue == 54738))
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
                            oQITestResult_WPID_Packet.UpdateTestDesc("WPID/hi is sent next immediate to SRQ/rpr packet");
                            // Ties the sub-result to the packet's global index and its start and
                            // stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(oQITestResult_WPID_Packet, nextpackt.GlobalPktIndex, nextpackt.dStartTime, nextpackt.dStopTime);
                        }
                        else
                        {
                            oQITestResult_WPID_Packet.UpdateTestResult(TestResult.NoResult);
                            oQITestResult_WPID_Packet.UpdateTestDesc("WPID/hi is not sent next immediate to SRQ/rpr packet");
                            // Names the packet type that followed instead, when there was one.
                            if (nextpackt != null)
                                oQITestResult_WPID_Packet.UpdateTestDesc("Tester sent " + nextpackt.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        qITest.AddTest(oQITestResult_WPID_Packet);

                        if (oWPIDPacket != null)
                        {
                            // The reply is searched for across the whole capture, not only within
                            // the phase.
                            oReplyPackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, oWPIDPacket, MsgDecodedEnum.DataRepTimeResult);

                            if (oReplyPackets != null)
                            {
                                // Only 0xAAE7 passes here; 0xAAFF, 0xAAE9 and 0xAAE8 need review,
                                // and any other type leaves the result unset while the description
                                // and timing are still added.
                                if ((int)(oReplyPackets.msgType) == 0xAAE7)
                                {
                                    oQITestResult_WPID_Response.UpdateTestResult(TestResult.PASS);
                                }
                                else if ((int)(oReplyPackets.msgType) == 0xAAFF || (int)(oReplyPackets.msgType) == 0xAAE9 || (int)(oReplyPackets.msgType) == 0xAAE8)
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
                        // Without an exception, a found SRQ/rpr request always yields three
                        // sub-results: phase, packet and response.
                        qITest.AddTest(oQITestResult_WPID_Response);
                    }
                    else
                    {
                        // Without the request, only the phase and packet sub-results are reported
                        // and the response check is skipped.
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
                // Only logged, so the method still returns false and earlier sub-results remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateTest()" + e);
            }

            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Builds the single WPID_MSB expectation, tied to DataRepTimeResult, that waitforvalidMsgs
        /// watches, with the operator texts shown before and after it arrives.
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

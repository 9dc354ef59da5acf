/*
 * Runs a negotiation-phase test in which the tester inserts a Specific Request and the PTx's
 * answer to it is graded. ExecuteTestcase starts the service, sends the test data, takes the
 * operator through replacing the WPTM and aligning the coil, and waits for the packet. It then
 * stores one QIvalidationhelper with the captured messages, and it stops the service on every
 * path. ValidateTest must run afterwards: it reads the first stored helper and adds up to three
 * sub-results to the test case's result object, for the phase found, the inserted packet and the
 * response. Both methods return false on every path, so the outcome is carried only by the result
 * objects.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /*Negative - Invalidate Specific Request	: Send an invalid Specific Request packet.	SPEC:Sec 8.3.21	Test Objective : To test the negotiation section to ensure that the section is working as expected.
        SRQ/rep with reping value 0 is sent by the WPTM, then the response of the PTx is verified*/
    class TD_8_3_21_TEST_PTX_CPX_NEG_S08_REP_002 : iTestCase
    {
        #region member variables

        /// <summary>
        /// Shared tester link set in the constructor; every send, operator step, wait and message
        /// lookup in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which only ever looks at element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        #endregion

        public TD_8_3_21_TEST_PTX_CPX_NEG_S08_REP_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            // Starts empty so that ValidateTest can use Count == 0 to tell that nothing was
            // captured.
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

            // The service is started before the selection check, so the Stop_Service call below
            // runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> TestData = new List<byte>();
                // The test data is the code returned for uspecific with two bytes appended, 0x05
                // and 0x00; ValidateTest later expects the values 5 and 0 in the inserted packet's
                // srqack and uspecific elements.
                TestData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.uspecific);
                TestData.Add(0x05);
                TestData.Add(0x00);
                // The 21 matches the TD_8_3_21 prefix of the result names, and these coil flags
                // are the same ones stored with the helper below.
                ObjComm.StartTestCase_V_1_3(21, CoilType.Modulation4 | CoilType.NOLOAD, SectionID.Negotiation_Phase, false, true, TestData);

                //Aline and remove
                ObjComm.Pol_UserInteractions(TestAction.Replace, CoilType.WPTM, true, true, false);

                // Replacement and alignment run in this order, and both come before
                // waitforvalidMsgs, which watches for the expectation built by AddStatusMsgs.
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Modulation4 | CoilType.NOLOAD, true, true, false);
                //waitforresult
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                //Extract the testcase results 
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.WSP, CoilType.Modulation4 | CoilType.NOLOAD));
            }
            // Stop Fw App
            ObjComm.Stop_Service(testCase.TestId);

            return returnStatus;
        }//close method ExecuteTestcase

        public bool ValidateTest()
        {
            bool returnStatus = false;

            // Proceed for validation only if QIMsgs exists.
            if (qIvalidationhelpers.Count > 0)
            {
                // Sub-results are appended to the test case's own result object, and then its
                // current TestResult is passed back through UpdateTestResult.
                returnStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Reached when no helper was stored, for example when the case was not selected;
                // there is no NA guard here, so the case always ends as NoResult on this path.
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Grades one capture in three stages, each gated on the one before: a Ping_Phase holding a
        /// Specific_Request with a uspecific element, then the packet right after the SRQ/rpr
        /// request in that phase, then the reply to that packet. Any exception from the lookups is
        /// caught and logged, and sub-results added before it stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnStatus = false;

            try
            {
                #region Test Result Declaration

                // Test Result Object to check the Negotiation Phase
                QITestResult oQITestResult_Nego_Phase = new QITestResult("TD_8_3_21 : Verify Negotiation Phase", 1);

                // Test Result Object to check the inserted SRQ/rep packet
                QITestResult oQITestResult_SRQ_Packet = new QITestResult("TD_8_3_21 : Verify inserted SRQ/rep packet", 2);

                // Test Result Object to check respopnse to SRQ/rep packet
                QITestResult oQITestResult_SRQ_Response = new QITestResult("TD_8_3_21 : Verify the Response of SRQ/rep packet", 3);

                #endregion

                //Get the Ping Phase holding the expected SRQ/rep packet
                QIPhaseControl ohandoffphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, MsgType.Specific_Request, msgDecodedEnum: MsgDecodedEnum.uspecific);

                // If no phase matches, only the phase sub-result is reported, as NoResult; the
                // packet and response checks are never added.
                if (ohandoffphase != null)
                {
                    //Add oQITestResult_Nego and Update Result as success.
                    oQITestResult_Nego_Phase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(oQITestResult_Nego_Phase);

                    QIMsg oSRQPacket = null;
                    QIMsg oReplyPackets = null;

                    #region Check Whether SRQ/rep packet is sent next immediate to SRQ/rpr

                    // Finds the Specific_Request in this phase by its srqack element, passing 2;
                    // the packet under test must come immediately after this message.
                    QIMsg specificreqmsg = ObjComm.objhelper.GetExpectedQIMessage(ohandoffphase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.srqack, 2);
                    if (specificreqmsg != null)
                    {
                        //check for the SRQ/rep packet next immediate to SRQ/rpr
                        QIMsg nextpackt = ObjComm.objhelper.GetImmediateQImsg(ohandoffphase.qIMsgs, specificreqmsg, true, MsgDecodedEnum.srqack);
                        // The following packet must itself be a Specific_Request; otherwise the
                        // packet check is NoResult, and the type of any packet that did follow is
                        // written into the description.
                        if (nextpackt != null && nextpackt.msgType == MsgType.Specific_Request)
                        {
                            QIMsgElement revdusvalueele = ObjComm.objhelper.GetQIdecodedElement(nextpackt.iMsgElements, MsgDecodedEnum.srqack);
                            // Compares against the two bytes appended in ExecuteTestcase: srqack
                            // must read 5 here and uspecific must read 0 below.
                            if (revdusvalueele.DecodedVal == 05)
                            {
                                // Assigning oSRQPacket here is what lets the response stage run;
                                // when srqack is not 5 it stays null and the response is reported
                                // as not sent.
                                oSRQPacket = nextpackt;
                                QIMsgElement repingvalueele = ObjComm.objhelper.GetQIdecodedElement(oSRQPacket.iMsgElements, MsgDecodedEnum.uspecific);
                                if (repingvalueele.DecodedVal == 0)
                                {
                                    oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.PASS);
                                    oQITestResult_SRQ_Packet.UpdateTestDesc("Tester sent SRQ/rep reping value is " + repingvalueele.DecodedVal.ToString() + " observed at " + StaticHelpers.FormatTime(oSRQPacket.dStartTime, Units.SECONDS));
                                }
                                else
                                {
                                    oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.NoResult);
                                    oQITestResult_SRQ_Packet.UpdateTestDesc("Tester unable to set SRQ/rep reping value as 0 ,at " + StaticHelpers.FormatTime(oSRQPacket.dStartTime, Units.SECONDS));
                                }
                                oQITestResult_SRQ_Packet.UpdateTestDesc("Tester sent SRQ/rep data packet at " + StaticHelpers.FormatTime(oSRQPacket.dStartTime, Units.SECONDS));
                                // Ties the sub-result to the packet's global index and its start
                                // and stop times.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(oQITestResult_SRQ_Packet, oSRQPacket.GlobalPktIndex, oSRQPacket.dStartTime, oSRQPacket.dStopTime);
                                oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.PASS);
                                oQITestResult_SRQ_Packet.UpdateTestDesc("SRQ/rep is sent next immediate to SRQ/rpr packet");
                            }
                            else
                            {
                                oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.NoResult);
                                oQITestResult_SRQ_Packet.UpdateTestDesc("SRQ/rep is not sent next immediate to SRQ/rpr packet");
                            }
                        }
                        else
                        {
                            oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.NoResult);
                            if (nextpackt != null)
                                oQITestResult_SRQ_Packet.UpdateTestDesc("Tester sent " + nextpackt.msgType.ToString() + " as next immediate to SRQ/rpr packet");
                        }
                        // Added in every branch above, so a found SRQ/rpr request always yields a
                        // packet sub-result.
                        qITest.AddTest(oQITestResult_SRQ_Packet);

                        // The reply is then searched for in the whole capture
                        // (qIvalidationhelper.qIMsgs), not just in the phase.
                        if (oSRQPacket != null)
                        {
                            //Get the Response for SRQ/rep
                            oReplyPackets = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, oSRQPacket, MsgDecodedEnum.DataRepTimeResult);

                            if (oReplyPackets != null)
                            {
                                // Only message type 0xAAE8 passes; 0xAAFF, 0xAAE9 and 0xAAE7 need
                                // review, and any other type leaves the result unset while the
                                // description and timing are still recorded.
                                if ((int)(oReplyPackets.msgType) == 0xAAE8)
                                {
                                    oQITestResult_SRQ_Response.UpdateTestResult(TestResult.PASS);
                                }
                                else if ((int)(oReplyPackets.msgType) == 0xAAFF || (int)(oReplyPackets.msgType) == 0xAAE9 || (int)(oReplyPackets.msgType) == 0xAAE7)
                                {
                                    oQITestResult_SRQ_Response.UpdateTestResult(TestResult.ReviewRequired);
                                }

                                oQITestResult_SRQ_Response.UpdateTestDesc("Response for SRQ/rep packet is " + oReplyPackets.msgType.ToString());

                                ModuleHelperTPR.Map_TestResult_Index_Timing(oQITestResult_SRQ_Response, oReplyPackets.GlobalPktIndex, oReplyPackets.dStartTime, oReplyPackets.dStopTime);
                            }
                            else
                            {
                                oQITestResult_SRQ_Response.UpdateTestResult(TestResult.NoResult);
                                oQITestResult_SRQ_Response.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun");
                            }
                        }
                        else
                        {
                            oQITestResult_SRQ_Response.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun");
                            oQITestResult_SRQ_Response.UpdateTestResult(TestResult.NoResult);
                        }
                        // Without an exception, a found SRQ/rpr request gives three sub-results in
                        // all: phase, packet and response.
                        qITest.AddTest(oQITestResult_SRQ_Response);
                    }
                    else
                    {
                        // Without the SRQ/rpr request only the phase and packet sub-results are
                        // added, and the response check is skipped.
                        oQITestResult_SRQ_Packet.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun");
                        oQITestResult_SRQ_Packet.UpdateTestResult(TestResult.NoResult);
                        qITest.AddTest(oQITestResult_SRQ_Packet);
                    }
                    #endregion
                }
                else
                {
                    oQITestResult_Nego_Phase.UpdateTestDesc("Could not find SRQ/rep packet");
                    oQITestResult_Nego_Phase.UpdateTestResult(TestResult.NoResult);
                    qITest.AddTest(oQITestResult_Nego_Phase);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, so the result keeps whatever sub-results were already
                // added and the method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ErrorLogging, testCase.TestId + " --> ValidateTest()" + e);
            }

            return returnStatus;
        }//close method ValidateTest

        /// <summary>
        /// Builds the expectation that waitforvalidMsgs watches during capture. It is a single
        /// Specific_Request element tied to DataRepTimeResult, with the texts shown once the packet
        /// has arrived and while it is still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> temp = new List<StatusMessageElement>();
            StatusMessageElement StatusEle1 = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.DataRepTimeResult);

            StatusEle1.strReceivedExpData = "Tester sent SRQ/Rep data packet.";
            StatusEle1.strNotreceivedExpData = "Tester yet to send SRQ/Rep data packet, please adjust the coil!"; temp.Add(StatusEle1);


            return new StatusMessage(temp, 1);
        }
    }
}

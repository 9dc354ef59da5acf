/*
 * Runs and checks one negotiation-phase test in which the tester sends an SRQ application packet
 * and the transmitter's reply is judged. ExecuteTestcase starts the service. Only when the test is
 * selected does it build the payload, start the test on the common-mode coil, ask the user to
 * remove and re-apply the coil, wait for the packet described by AddStatusMsgs, and store the
 * captured messages as a QIvalidationhelper. ValidateTest needs that list to be filled first, and
 * it passes the list's first entry to ValidateSubTest. ValidateSubTest adds up to two sub-results
 * to the test's result object: one for the SRQ packet and where it sits after the configuration
 * packet, and one for the transmitter's response.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Negotiation phase test (Qi v1.3.3): the tester sends an SRQ/rep data packet right after the configuration packet
    /// and the response of the power transmitter is validated.
    /// </summary>
    internal class TEST_PTX_CPX_NEG_S07_SQX_006 : TCExecutionAbstract
    {
        /// <summary>
        /// Executes the test case of sending SRQ packet
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ExecuteTestcase()
        {
            // result is never changed, so ExecuteTestcase returns false whether or not the test
            // ran; the outcome is carried by qIvalidationhelpers instead.
            bool result = false;
            // send start service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // check if test case selected, execute test and add to list
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The new list is replaced on the next line by the bytes EnumDecodeV_1_3 returns
                // for SRQ.
                List<byte> payload = new List<byte>();
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                // The two appended bytes, 0x05 and then 0x01, are the same values ValidateSubTest
                // later expects in the decoded bit field and data length of the captured packet.
                payload.Add(0x05);
                payload.Add(0x01);
                // Passes the assembled payload to the test run together with the common-mode coil
                // and the SRQ section id; the other arguments are passed as fixed values.
                ObjComm.StartTestCase_V_1_3(9, CoilType.COMMON_MODE, SectionID._8_1_Qi_Command_Application_specific_Details_Bitwise_list_for_Command_0x38_SRQ_or_Request, false, true, payload, false);
                // interacting - remove the coil
                ObjComm.Pol_UserInteractions(TestAction.REMOVE_COIL, CoilType.PRU, true, true, false);
                //interacting - apply the coil to common
                ObjComm.Pol_UserInteractions(TestAction.APPLY_COIL, CoilType.COMMON_MODE, true, true, false);
                // wait for the status to update
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, 
                    AddStatusMsgs());
                // add messages to the list
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NOT_DEFINED, CoilType.COMMON_MODE));
            }
            // Reached whether or not the test was selected, so the Start_Service call above is
            // always followed by a stop.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return result;
        }

        /// <summary>
        /// Validates the captured messages
        /// </summary>
        /// <returns>Returns the validation result</returns>
        public override bool ValidateTest()
        {
            // Only ever changed to the return value of ValidateSubTest.
            bool result = false;
            // An empty list means ExecuteTestcase stored no capture, either because the test was
            // not selected or because it has not run yet.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is checked; ExecuteTestcase adds at most one per run.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's current TestResult after the sub-results have
                // been added to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no captured messages, the whole test is failed with a setup hint and no
                // sub-check runs.
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
            }
            return result;
        }

        /// <summary>
        /// Validates the SRQ/rep packet and the response of the transmitter
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Nothing assigns true to result, so this method returns false on every path,
            // including after a caught exception.
            bool result = false;
            try
            {
                // qi test object
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/rep packet", 1);
                // Sub-result 1 covers the SRQ packet itself and sub-result 2 the transmitter's
                // answer; each is added to qITest only on the branches below that reach AddTest.
                QITestResult qiTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/rep packet", 2);
                // get application packet
                QIMsg srqFrame = null;
                // FindAll keeps capture order, so the search below selects the earliest matching
                // application packet.
                var appFrame = qIvalidationhelper.qIMsgs.FindAll(x=>x.msgType==MsgType.type1WPT_ApplicationPkt);


                // A frame qualifies only if its bit field decodes to 0x05, its data length decodes
                // to 0x01, and the message GetPrevQImessage finds before it is a configuration
                // packet.
                foreach (QIMsg Frame in appFrame)
                {
                    // decode instance
                    QIMsgElement iDecode = ObjComm.objhelper.GetQIdecodedElement(Frame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    // extract length
                    QIMsgElement len = ObjComm.objhelper.GetQIdecodedElement(Frame.iMsgElements, MsgDecodedEnum.DECODED_Application_Datalength);
                    // For example, a packet with bit field 0x05 but length 0x02 is skipped even if
                    // it directly follows the configuration packet.
                    if (iDecode.DecodedVal == 0x05 && len.DecodedVal==0x01)
                    {
                        // check if previous Id - NEG packet
                        QIMsg prevEntry = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, Frame.iMsgInd);
                        // The null-conditional turns a missing previous message into a non-match
                        // instead of an exception.
                        if (prevEntry?.msgType == MsgType.type1WPT_ConfigurationPkt)
                        {
                            // break keeps the first qualifying frame and ignores later matches.
                            srqFrame = Frame;
                            break;
                        }
                    }
                }
                // When no frame qualified, only sub-result 1 is recorded, as FAIL, and the
                // response check is skipped.
                if (srqFrame != null)
                {
                    // The two elements are decoded again here because the loop's variables are
                    // scoped to the loop.
                    var iDecode = ObjComm.objhelper.GetQIdecodedElement(srqFrame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    var len = ObjComm.objhelper.GetQIdecodedElement(srqFrame.iMsgElements, MsgDecodedEnum.DECODED_Application_Datalength);
                    // On a match, PASS is set with a description giving the length value and the
                    // packet's start time formatted in microseconds.
                    if (iDecode.DecodedVal == 0x05 && len.DecodedVal==0x01)
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.PASS);
                        // The length element's ParamValue is printed with the X format after a
                        // literal 0x prefix.
                        qiTest1.UpdateTestDesc("Tester sent SRQ/rep data packet with payload as 0x"
                            + len.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(srqFrame.dStartTime, Units.uS), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    else
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.FAIL);
                        qiTest1.UpdateTestDesc("Tester unable to send SRQ/rep data packet.", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    // update index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest1, srqFrame.GlobalPktIndex, srqFrame.dStartTime, srqFrame.dStopTime);
                    // previous packet
                    // check if previous Id - NEG packet
                    var prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, srqFrame.iMsgInd);
                    // Adds a second description line saying whether the packet directly follows
                    // the configuration packet, using the same lookup as the search loop.
                    if (prev.msgType == MsgType.type1WPT_ConfigurationPkt)
                        qiTest1.UpdateTestDesc("SRQ/rep data packet is sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    else
                        qiTest1.UpdateTestDesc("SRQ/rep data packet is not sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    // add to list
                    qITest.AddTest(qiTest1, true);
                    // The response is looked up in the same capture by GetQImessageResponse, keyed
                    // on the SRQ frame and the transmitter command response decode.
                    if (srqFrame != null)
                    {
                        // get expected response
                        var adResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqFrame, MsgDecodedEnum.DECODED_Transmitter_Command_Response_Message);
                        // An ACK passes, a renegotiate or NACK is marked Not_Evaluated, and any
                        // other message type fails; the description names the type actually
                        // received.
                        if (adResponse != null)
                        {
                            // check if ack or nack received
                            if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_ACKPacket)
                                qiTest2.UpdateTestResult(TestResult.PASS);
                            else if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_RenegotiatePacket
                                || adResponse.msgType == MsgType.type1WPT_ServiceRequest_NACKPacket)
                                qiTest2.UpdateTestResult(TestResult.Not_Evaluated);
                            else
                                qiTest2.UpdateTestResult(TestResult.FAIL);
                            // The message type's enum name goes into the description as it is, for
                            // example type1WPT_ServiceRequest_ACKPacket.
                            qiTest2.UpdateTestDesc("Response for SRQ/rep packet is " + adResponse.msgType.ToString(), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                            // update index, start time and stop time
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest2, adResponse.GlobalPktIndex, adResponse.dStartTime, adResponse.dStopTime);
                        }
                        else
                        {
                            // update result for second test
                            qiTest2.UpdateTestResult(TestResult.FAIL);
                            // A missing response fails sub-result 2 and records no packet index or
                            // timing.
                            qiTest2.UpdateTestDesc("No response was generated for SRQ/rep packet, verify the setup and rerun", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                        }

                    }
                    else
                    {
                        qiTest2.UpdateTestDesc("Tester unable to send SRQ/rep packet ,Verify the setup and rerun", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                        qiTest2.UpdateTestResult(TestResult.FAIL);
                    }
                    // add to list
                    qITest.AddTest(qiTest2, true);
                }
                else
                {
                    // Covers both a capture with no packet carrying bit field 0x05 and length 0x01
                    // and one whose matching packets do not follow a configuration packet.
                    qiTest1.UpdateTestDesc("Tester unable to send SRQ/rep data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    qiTest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest1, true);
                }
            }
            catch (Exception e)
            {
                // An exception thrown inside the try, whether by a helper or a missing element, is
                // only written to the debug log with the test id; sub-results already added stay
                // on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// To generate SRQ/rep supervised message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single condition that waitforvalidMsgs waits for during capture.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // Waits for an application packet, with the data length decode as its element; the
            // false and 1 are passed as given.
            StatusMessageElement first = new StatusMessageElement(MsgType.type1WPT_ApplicationPkt, false, 1, MsgDecodedEnum.DECODED_Application_Datalength);
            // The two texts are stored on the element for the received and not-yet-received cases,
            // and the second asks the user to adjust the coil.
            first.strReceivedExpData = "Tester sent SRQ/RePing data packet.";
            first.strNotreceivedExpData = "Tester yet to send SRQ/RePing data packet, please adjust the coil!";
            statusMsgs.Add(first);                      
            return new StatusMessage(statusMsgs);
        }

        /// <summary>
        /// pre-execution check
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// pre-validation check
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool PreValidationCheck()
        {
            // Always returns false, and PreExecutionCheck above does nothing.
            return false;
        }
    }
}

/*
 * Runs and checks one negotiation-phase test in which the tester sends an SRQ application packet
 * carrying two random bytes and the transmitter's reply is judged. ExecuteTestcase draws the
 * random bytes, keeps them in the payload field, and appends them to the SRQ bytes. It then runs
 * the test on the common-mode coil with a remove-and-apply coil prompt and stores the captured
 * messages. ValidateTest hands the first capture to ValidateSubTest, which finds the earliest
 * application packet whose bit field equals the first random byte and which follows a
 * configuration packet. It then records sub-results for that packet and for the transmitter's
 * response. Validation depends on ExecuteTestcase having run on the same instance.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Negotiation phase test (Qi v1.3.3): the tester sends an SRQ data packet with a random request field right after
    /// the configuration packet and the response of the power transmitter is validated.
    /// </summary>
    internal class TEST_PTX_CPX_NEG_S07_SQX_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the two random bytes from the last ExecuteTestcase run; ValidateSubTest compares
        /// against the first byte.
        /// </summary>
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// This method is used to Execute the test case of sending SRQ packet
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ExecuteTestcase()
        {
            // Never changed, so ExecuteTestcase returns false on every path; the capture in
            // qIvalidationhelpers carries the outcome.
            bool result = false;
            // send start service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // check if test case selected, execute test and add to list
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This local hides the payload field, which is reached through this.payload.
                List<byte> payload = new List<byte>();
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                // getrandomData(2) supplies the two bytes kept in the field; they change on each
                // run, so only this instance knows the expected request field.
                this.payload = ObjComm.objhelper.getrandomData(2);
                // The packet sent is the SRQ bytes followed by the two random bytes, for example
                // the SRQ bytes then 0x3A and 0x07 if those were drawn.
                payload.AddRange(this.payload);
                // Starts the run on the common-mode coil with the SRQ section id and the combined
                // payload; the other arguments are fixed values.
                ObjComm.StartTestCase_V_1_3(9, CoilType.COMMON_MODE,
                                    SectionID._8_1_Qi_Command_Application_specific_Details_Bitwise_list_for_Command_0x38_SRQ_or_Request,
                                    false, true, payload, false);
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
            // Runs whether or not the test was selected, so the service is always stopped.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return result;
        }

        /// <summary>
        /// This method is used to Validates the test case
        /// </summary>
        /// <returns></returns>
        public override bool ValidateTest()
        {
            bool result = false;
            // Empty when ExecuteTestcase did not run or the test was not selected; the test is
            // then failed with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult once the sub-results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
            }
            return result;
        }

        /// <summary>
        /// This method is used to validate the SRQ packet and the response of the transmitter
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Never assigned true, so the method returns false on every path.
            bool result = false;
            try
            {
                // qi test object
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request packet", 1);
                QITestResult qiTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request packet", 2);
                // get application packet
                QIMsg srqFrame = null;
                // FindAll keeps capture order, so the earliest qualifying packet wins.
                var appFrame = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.type1WPT_ApplicationPkt);


                foreach (QIMsg Frame in appFrame)
                {
                    var iDecode = ObjComm.objhelper.GetQIdecodedElement(Frame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    // Only the bit field is compared, against the first random byte, and the
                    // second random byte is not examined. If this.payload is empty, the indexer
                    // throws ArgumentOutOfRangeException, which the catch below logs, and no
                    // sub-result is added.
                    if (iDecode.DecodedVal == this.payload[0])
                    {
                        // check if previous Id - NEG packet
                        var prevEntry = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, Frame.iMsgInd);
                        // The null-conditional treats a missing previous message as a non-match.
                        if (prevEntry?.msgType == MsgType.type1WPT_ConfigurationPkt)
                        {
                            srqFrame = Frame;
                            // Stops at the first frame that matches and follows a configuration
                            // packet.
                            break;
                        }
                    }
                }
                // Without a match, only sub-result 1 is recorded, as FAIL.
                if (srqFrame != null)
                {

                    // Decoded again because the loop's variable is scoped to the loop.
                    var iDecode = ObjComm.objhelper.GetQIdecodedElement(srqFrame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    if (iDecode.DecodedVal == this.payload[0])
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.PASS);
                        // The PASS description includes the request field's ParamValue and the
                        // packet's start time in microseconds.
                        qiTest1.UpdateTestDesc("Tester sent SRQ data packet with request field as "
                            + iDecode.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(srqFrame.dStartTime, Units.uS), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    else
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.FAIL);
                        qiTest1.UpdateTestDesc("Tester unable to send SRQ data packet ", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    // update index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest1, srqFrame.GlobalPktIndex, srqFrame.dStartTime, srqFrame.dStopTime);
                    // previous packet
                    // check if previous Id - NEG packet
                    var prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, srqFrame.iMsgInd);
                    // Adds a line saying whether the SRQ packet directly follows the configuration
                    // packet, using the same lookup as the loop.
                    if (prev.msgType == MsgType.type1WPT_ConfigurationPkt)
                        qiTest1.UpdateTestDesc("SRQ data packet is sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    else
                        qiTest1.UpdateTestDesc("SRQ data packet is not sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    // add to list
                    qITest.AddTest(qiTest1, true);
                    // The transmitter's answer is found in the same capture by
                    // GetQImessageResponse, keyed on the SRQ frame.
                    if (srqFrame != null)
                    {
                        // get expected response
                        var adResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqFrame, MsgDecodedEnum.DECODED_Transmitter_Command_Response_Message);
                        // Here a NACK passes, an ACK or renegotiate is marked Not_Evaluated, and
                        // any other type fails; for example, an ACK reply leaves sub-result 2
                        // Not_Evaluated.
                        if (adResponse != null)
                        {
                            // check if ack or nack received
                            if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_NACKPacket )
                                qiTest2.UpdateTestResult(TestResult.PASS);
                            else if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_ACKPacket
                                || adResponse.msgType == MsgType.type1WPT_ServiceRequest_RenegotiatePacket)
                                qiTest2.UpdateTestResult(TestResult.Not_Evaluated);
                            else
                                qiTest2.UpdateTestResult(TestResult.FAIL);
                            // The received type's enum name is written into the description.
                            qiTest2.UpdateTestDesc("Response for SRQ packet is " + adResponse.msgType.ToString(), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                            // update index, start time and stop time
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest2, adResponse.GlobalPktIndex, adResponse.dStartTime, adResponse.dStopTime);
                        }
                        else
                        {
                            // update result for second test
                            qiTest2.UpdateTestResult(TestResult.FAIL);
                            // No response fails sub-result 2 without recording an index or timing.
                            qiTest2.UpdateTestDesc("No response was generated for SRQ packet, verify the setup and rerun", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                        }

                    }
                    else
                    {
                        qiTest2.UpdateTestDesc("Tester unable to send SRQ packet ,Verify the setup and rerun", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                        qiTest2.UpdateTestResult(TestResult.FAIL);
                    }
                    // add to list
                    qITest.AddTest(qiTest2, true);
                }
                else
                {
                    // Covers both a capture with no packet carrying the expected request field and
                    // one whose matching packets do not follow a configuration packet.
                    qiTest1.UpdateTestDesc("Tester unable to send SRQ data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    qiTest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest1, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are only logged with the test id; sub-results added before the throw
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Exception, testCase.TestId + " --> ValidateTest()" + e);
            }
            return result;
        }

        /// <summary>
        /// To generate SRQ supervised message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Builds the single condition that waitforvalidMsgs waits for.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // Waits for an application packet, with the transmitter command response decode as its
            // element.
            StatusMessageElement first = new StatusMessageElement(MsgType.type1WPT_ApplicationPkt, false, 1, MsgDecodedEnum.DECODED_Transmitter_Command_Response_Message);
            // The two texts are stored for the received and not-yet-received cases, and the second
            // prompts the user to adjust the coil.
            first.strReceivedExpData = "Tester sent SRQ data packet.";
            first.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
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

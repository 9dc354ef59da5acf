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
    internal class TEST_PTX_CPX_NEG_S07_SQX_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the random request bytes from ExecuteTestcase so validation can match them; it
        /// stays empty until execution has run.
        /// </summary>
        private List<byte> payload = new List<byte>();
        /// <summary>
        /// This method is used to Execute the test case of sending SRQ packet
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // send start service
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            // check if test case selected, execute test and add to list
            if (testCase.TestResultObject.m_IsSelected)
            {
                // This local hides the payload field; the random bytes go into this.payload and
                // are then appended to this local list.
                List<byte> payload = new List<byte>();
                payload = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SRQ, -1);
                // Two random bytes are drawn per run, and payload[0] becomes the request field
                // searched for later.
                this.payload = ObjComm.objhelper.getrandomData(2);
                payload.AddRange(this.payload);
                // bWaitforResponse is false because sending depends on the coil re-apply that
                // follows.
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
            // An empty helper list means nothing was captured, so the case fails with a setup
            // hint.
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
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
        /// This method is used to validate the SRQ packet to the Tx and the response of the transmitter
        /// </summary>
        /// <returns>Returns false</returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // qi test object
                QITestResult qiTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request packet", 1);
                QITestResult qiTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request packet", 2);
                // get application packet
                QIMsg srqFrame = null;
                // Application packets are scanned in capture order for the random request field.
                var appFrame = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.type1WPT_ApplicationPkt);


                foreach (QIMsg Frame in appFrame)
                {
                    var iDecode = ObjComm.objhelper.GetQIdecodedElement(Frame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    // Only the first random byte is compared; an empty this.payload makes this
                    // throw, and the catch below logs it.
                    if (iDecode.DecodedVal == this.payload[0])
                    {
                        // check if previous Id - NEG packet
                        var prevEntry = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, Frame.iMsgInd);
                        // The null-conditional lets a frame with no earlier phase packet be
                        // skipped.
                        if (prevEntry?.msgType == MsgType.type1WPT_ConfigurationPkt)
                        {
                            srqFrame = Frame;
                            break;
                        }
                    }
                }
                if (srqFrame != null)
                {

                    var iDecode = ObjComm.objhelper.GetQIdecodedElement(srqFrame.iMsgElements, MsgDecodedEnum.DECODED_Application_BitField_Notatuion);
                    // This repeats the loop condition, so a chosen frame always takes the success
                    // branch.
                    if (iDecode.DecodedVal == this.payload[0])
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.PASS);
                        qiTest1.UpdateTestDesc("Tester sent SRQ data packet with request field as "
                            + iDecode.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(srqFrame.dStartTime, Units.uS), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    else
                    {
                        // update result for first test 
                        qiTest1.UpdateTestResult(TestResult.FAIL);
                        qiTest1.UpdateTestDesc("Tester unable to send SRQ data packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    }
                    // update index
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest1, srqFrame.GlobalPktIndex, srqFrame.dStartTime, srqFrame.dStopTime);
                    // previous packet
                    // check if previous Id - NEG packet
                    var prev = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.type1WPT_Id_Packet, MsgCategory.Phase, 0, srqFrame.iMsgInd);
                    // A configuration packet before this frame was already confirmed in the loop,
                    // so prev is not null here.
                    if (prev.msgType == MsgType.type1WPT_ConfigurationPkt)
                        qiTest1.UpdateTestDesc("SRQ data packet is sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    else
                        qiTest1.UpdateTestDesc("SRQ data packet is not sent next immediate to CFG/ep packet", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    // add to list
                    qITest.AddTest(qiTest1, true);
                    if (srqFrame != null)
                    {
                        // get expected response
                        var adResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, srqFrame, MsgDecodedEnum.DECODED_Transmitter_Command_Response_Message);
                        if (adResponse != null)
                        {
                            // check if ack or nack received
                            if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_RenegotiatePacket)
                                qiTest2.UpdateTestResult(TestResult.PASS);
                            else if (adResponse.msgType == MsgType.type1WPT_ServiceRequest_ACKPacket
                                || adResponse.msgType == MsgType.type1WPT_ServiceRequest_NACKPacket)
                                qiTest2.UpdateTestResult(TestResult.Not_Evaluated);
                            else
                                qiTest2.UpdateTestResult(TestResult.FAIL);
                            qiTest2.UpdateTestDesc("Response for SRQ packet is " + adResponse.msgType.ToString(), TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                            // update index, start time and stop time
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest2, adResponse.GlobalPktIndex, adResponse.dStartTime, adResponse.dStopTime);
                        }
                        else
                        {
                            // update result for second test
                            qiTest2.UpdateTestResult(TestResult.FAIL);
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
                    // When no qualifying frame is found, only the first subtest is reported.
                    qiTest1.UpdateTestDesc("Tester unable to send SRQ data packet next immediate to CFG/ep packet, Verfy the setup and rerun.", TCResultParamUpdateEnum.TT_TEST_RESULT_DESC);
                    qiTest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest1, true);
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged only; subtests added before the throw remain and the
                // return is false.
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
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // The prompt clears when an application packet with a transmitter response decode
            // shows up.
            StatusMessageElement first = new StatusMessageElement(MsgType.type1WPT_ApplicationPkt, false, 1, MsgDecodedEnum.DECODED_Transmitter_Command_Response_Message);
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
            return false;
        }
    }
}

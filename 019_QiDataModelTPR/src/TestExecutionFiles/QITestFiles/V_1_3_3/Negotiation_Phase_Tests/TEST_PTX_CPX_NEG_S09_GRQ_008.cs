/*
 * Runs and grades a negotiation-phase check in which the tester sends a GRQ data packet that names
 * a proprietary packet type the unit under test does not support, and the unit must not answer
 * with an ACK. ExecuteTestcase picks that unsupported byte and stores it in two fields, aborting
 * immediately if the byte is 0. Otherwise it configures the test with the byte appended, prompts
 * the operator, waits, and stores the captured messages. ValidateTest skips grading when execution
 * already aborted; ValidateSubTest uses the stored byte to find the GRQ and judge the reply.
 * ExecuteTestcase must set the fields before AddStatusMsgs or ValidateSubTest read them.
 */
using AppFrameWork;
using LordeLix;
using QiDataModelTPR.TestExecutionFiles;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S09_GRQ_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Message type derived from the chosen byte. It stays INVALID until ExecuteTestcase sets
        /// it, and it feeds the wait prompt and every description text.
        /// </summary>
        private MsgType unSupportedPropStatusMsg = MsgType.INVALID;
        /// <summary>
        /// Byte appended to the configuration and later matched against each GRQ's first element; 0
        /// means no unsupported byte was found.
        /// </summary>
        private byte executedUnsupportedPropByte = 0;
        /// <summary>
        /// Stop_Service runs on every path, including the early abort. The returned flag stays
        /// false; results travel through qIvalidationhelpers and the test result object.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool success = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                var getSupportedMsgs = QIHelper.supportedPTxProps;
                // A return of 0 is treated below as the unit supporting every proprietary packet.
                var getUnspportedByte = ObjComm.objhelper.getUnsupportedPTxPropPackets(getSupportedMsgs);
                executedUnsupportedPropByte = getUnspportedByte;
                unSupportedPropStatusMsg = CommonHelper.GetMsgTypeFromByte(getUnspportedByte);
                // This abort leaves qIvalidationhelpers empty, and ValidateTest then skips grading
                // because the result is Aborted, so this description remains the final outcome.
                if (getUnspportedByte == 0)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("BSUT Supports all Proprietary Packets");
                }
                else
                {
                    List<byte> adder = new List<byte>();
                    adder = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_Sends_Legacy_Alert_Packets);
                    // The same byte is kept in executedUnsupportedPropByte so that validation can
                    // pick out the GRQ that carries it.
                    adder.Add(getUnspportedByte);//Add extra byte for Selecting Message from Config file

                    //Testcase Information 
                    ObjComm.StartTestCase_V_1_3(30, CoilType.NegotiationCoil, SectionID.CPx_Sec_9, false, true, adder, false, -1, true, 0, false, false, -1, QISpecVersion.v1_4);

                    //Negotiation Configuration 
                    ObjComm.Pol_UserInteractions(TestAction.MSG_DETECTION_START, CoilType.PTMDisplayCoil, true, true, false);

                    // This prompt comes after MSG_DETECTION_START, so detection is already running
                    // when the SRQ packet is requested.
                    ObjComm.Pol_UserInteractions(TestAction.TESTER_SENDS_SRQ_DATA_PACKET, CoilType.NegotiationCoil, true, true);

                    // AddStatusMsgs reads unSupportedPropStatusMsg, which was set above, so the
                    // wait watches for the unsupported packet's type.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());


                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.DIGITALPING, CoilType.NegotiationCoil));
                }

            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return success;
        }
        public override bool ValidateTest()
        {
            bool status = false;

            // An abort recorded during execution is left as it is and false is returned without
            // grading. Otherwise an empty capture is marked Aborted with a setup hint.
            if (!(testCase.TestResultObject.TestResult == TestResult.Aborted))
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Aborted);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return status;
        }

        /// <summary>
        /// Sub-result 1 is added whenever the search finishes, and sub-result 2 only when a
        /// qualifying GRQ was found. The outcome lives in these sub-results, not in the returned
        /// flag. Exceptions are logged and swallowed, keeping any sub-result already added.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;


            try
            {
                //General Requirements Qi Spec R1.0:  1st Test
                QiDataResultsModel.QITestResult packetBasedTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + TestcaseMappingProperties.TestID_StartProcedure + TestcaseMappingProperties.TestID_PacketVerification, 1);

                //General Requirements Qi Spec R1.0:  2nd Test
                QiDataResultsModel.QITestResult responseBasedTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + TestcaseMappingProperties.TestID_StartProcedure + TestcaseMappingProperties.TestID_ResponseVerification, 2);
                // Reading element 0 assumes every General_Request has at least one element. An
                // empty element list throws inside FindAll, and the catch logs it before any
                // sub-result is added.
                var QIMsgs = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.General_Request && x.iMsgElements[0].ParamValue == executedUnsupportedPropByte);
                QIMsg generalRequestConfigMsg = null;
                foreach (var QIMsg in QIMsgs)
                {
                    // The nearest earlier SR data packet must exist and its ID selection must
                    // decode to 2. If either is missing, the candidate is rejected and the loop
                    // moves to the next one.
                    var prevDataMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SR, MsgCategory.DATA_PACKET, 0, QIMsg.iMsgInd);
                    if (prevDataMsg?.msgType == MsgType.SR)
                    {
                        var dataPktDecode = ObjComm.objhelper.GetQIdecodedElement(prevDataMsg.iMsgElements, MsgDecodedEnum.ID_SELECTION_DECODE);
                        if (dataPktDecode?.DecodedVal == 2)
                        {
                            generalRequestConfigMsg = QIMsg;
                            break;
                        }
                    }
                }

                // Example: with chosen byte b, a capture of SR (selection 2), then GRQ (first
                // element b), then NAK passes both sub-results, while an ACK reply fails
                // sub-result 2.
                if (generalRequestConfigMsg != null)
                {
                    packetBasedTest.UpdateTestResult(TestResult.PASS);
                    packetBasedTest.UpdateTestDesc($"Tester sent GRQ/{unSupportedPropStatusMsg.ToString()} data packet at {generalRequestConfigMsg.dStartTime.FormatTime()}");
                    var prevDataMsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.SR, MsgCategory.DATA_PACKET, 0, generalRequestConfigMsg.iMsgInd);
                    if (prevDataMsg.msgType == MsgType.SR)
                        packetBasedTest.UpdateTestDesc($"GRQ/{unSupportedPropStatusMsg.ToString()} data packet is sent next immediate to SRQ/rpr packet");
                    else
                        packetBasedTest.UpdateTestDesc($"GRQ/{unSupportedPropStatusMsg.ToString()} data packet is not sent next immediate to SRQ/rpr packet");
                    ModuleHelperTPR.Map_TestResult_Index_Timing(packetBasedTest, generalRequestConfigMsg.GlobalPktIndex, generalRequestConfigMsg.dStartTime, generalRequestConfigMsg.dStopTime);
                    qITest.AddTest(packetBasedTest);


                    if (generalRequestConfigMsg != null)
                    {
                        // The reply is found in the full capture using the ALERT_RESPONSE decode.
                        // Its index and timing are mapped onto sub-result 2 only when a reply
                        // exists.
                        var generalAlertResponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, generalRequestConfigMsg, MsgDecodedEnum.ALERT_RESPONSE);
                        if (generalAlertResponse != null)
                        {
                            // ACK fails, any other reply type passes, and no reply at all
                            // aborts.
                            if (generalAlertResponse.msgType != MsgType.ACK)
                                responseBasedTest.UpdateTestResult(TestResult.PASS);
                            else
                                responseBasedTest.UpdateTestResult(TestResult.FAIL);
                            responseBasedTest.UpdateTestDesc($"Response for GRQ/{unSupportedPropStatusMsg} packet is {generalAlertResponse.msgType}");
                            ModuleHelperTPR.Map_TestResult_Index_Timing(responseBasedTest, generalAlertResponse.GlobalPktIndex, generalAlertResponse.dStartTime, generalAlertResponse.dStopTime);
                        }
                        else
                        {
                            responseBasedTest.UpdateTestResult(TestResult.Aborted);
                            responseBasedTest.UpdateTestDesc($"No response was generated for GRQ/{unSupportedPropStatusMsg} packet");
                        }
                    }
                    else
                    {
                        responseBasedTest.UpdateTestDesc($"Tester unable to send GRQ/{unSupportedPropStatusMsg} packet ,Verify the setup and rerun");
                        responseBasedTest.UpdateTestResult(TestResult.Aborted);
                    }
                    qITest.AddTest(responseBasedTest);
                }
                else
                {
                    // With no qualifying GRQ, only sub-result 1 is recorded, as Aborted, and no
                    // reply lookup is attempted.
                    packetBasedTest.UpdateTestDesc($"Tester unable to send GRQ/{unSupportedPropStatusMsg} data packet next immediate to SRQ/rpr packet, Verfy the setup and rerun.");
                    packetBasedTest.UpdateTestResult(TestResult.Aborted);
                    qITest.AddTest(packetBasedTest);

                }




            }
            catch (Exception ex)
            {
                // The error is only logged, together with the test case name; the result state is
                // left as it was when the exception occurred.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestCaseEnum.ToString() + " --> " + "ValidateTest()" + ex.ToString());
            }
            return status;
        }

        /// <summary>
        /// Watches for a message of the unsupported packet's own type with the ALERT_RESPONSE
        /// decode. If this is called while the field is still INVALID, INVALID is what gets watched
        /// and printed.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMgs = new List<StatusMessageElement>();
            StatusMessageElement statusMg = new StatusMessageElement(unSupportedPropStatusMsg, false, 1, MsgDecodedEnum.ALERT_RESPONSE);
            statusMg.strReceivedExpData = "Tester sent " + unSupportedPropStatusMsg.ToString() + " data packet.";
            statusMg.strNotreceivedExpData = "Tester yet to send " + unSupportedPropStatusMsg.ToString() + " data packet, please adjust the coil!";
            statusMgs.Add(statusMg);
            return new StatusMessage(statusMgs, 1);
        }
        /// <summary>
        /// No setup runs before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false without performing any check.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

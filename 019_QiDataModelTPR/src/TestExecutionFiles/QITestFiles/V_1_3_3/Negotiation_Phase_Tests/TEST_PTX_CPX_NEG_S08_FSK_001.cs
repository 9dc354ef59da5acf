/*
 * Runs a test case in which the tester sends a specific request carrying FSK polarity and depth
 * fields right after another specific request, then grades that packet and the reply to it.
 * ExecuteTestcase builds extra action bytes, starts the test case, drives the coil interactions
 * and waits for the status entries from AddStatusMsgs. It then stores the captured messages before
 * stopping the service. ValidateTest then passes the first stored capture to ValidateSubTest,
 * which checks three things: that the phase was found, the inserted packet's position and fields,
 * and the reply.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using QiDataModelTPR;
using TelroTraTPR;
using System.Xml.Schema;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S08_FSK_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // Only the test id is passed here, while the other negotiation tests shown pass extra
            // null and false arguments.
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addlBytes = new List<byte>();
                // The extra bytes start with the PRC_VAL_ATN_SRQ encoding, then the power and
                // depth action bytes are appended; the list reaches StartTestCase_V_1_3 in the
                // order built.
                addlBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PRC_VAL_ATN_SRQ, -1);
                addlBytes.Add((byte)QIQ.Q_ACTION_POWERFIELD_FSK_SRQ); // POWER
                addlBytes.Add((byte)QIQ.Q_ACTION_DEPTHFIELD_FSK_SRQ); // DEPTH
                // Passes the value 16 with the three PTX coil flags and the extra bytes.
                ObjComm.StartTestCase_V_1_3(16, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, SectionID.NEGOTIATION_PROTOCOL, false, true, addlBytes);
                ObjComm.Pol_UserInteractions(TestAction.CTRLX, CoilType.PTO, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, true, true, false);
                // Waits using the two status entries built by AddStatusMsgs; the capture below is
                // taken after the wait returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0));

            }

            //title command This command will stop the service,please ensure service is right condition 
            ObjComm.Stop_Service(testCase.TestId);

            return retval;
        }
        public override bool ValidateTest()
        {
            bool retval = false;
            // An empty list means no capture was stored, including when the case was not selected.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after the sub-results have been appended.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return retval;
           
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                
                // Sub-results are numbered 1 to 3: the phase, the inserted SRQ/FSK packet, and its
                // response.
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);                
                QITestResult TestResultFskPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/FSK packet", 2);
                QITestResult TestResultsFskPktResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/FSK packet", 3);                

                #region ValidateNegPhase                              

                // Locates a power transfer phase holding a specific request matched on Q_SRQ_RPR
                // with the value 1; finding it passes sub-result 1 at once.
                var neqotationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Q_SPECIFIC_REQUEST, 1, MsgDecodedEnum.Q_SRQ_RPR, false);
                if (neqotationphase != null)
                {
                    TestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestResult1, true);

                    QIMsg Fpktmsg = null;
                    // A specific request with Q_SRQ_MESSAGE value 2 is the anchor; the packet
                    // right after it is the one under test.
                    QIMsg specificQIMsg = ObjComm.objhelper.GetExpectedQIMessage(neqotationphase.qIMsgs, MsgType.Q_SPECIFIC_REQUEST, MsgDecodedEnum.Q_SRQ_MESSAGE, 2);
                   if (specificQIMsg != null)
                    {
                        
                        // Takes the next message after the anchor within the phase, filtered by
                        // Q_SRQ_MESSAGE.
                        QIMsg nxtImdtmsg = ObjComm.objhelper.GetImmediateQImsg(neqotationphase.qIMsgs,specificQIMsg,true, MsgDecodedEnum.Q_SRQ_MESSAGE);

                        // The next packet must exist and be a specific request; otherwise the text
                        // names what came instead, or "no packet" when there was none.
                        if (nxtImdtmsg != null && nxtImdtmsg.msgType == MsgType.Q_SPECIFIC_REQUEST)
                        {
                            QIMsgElement rptrdecoded = ObjComm.objhelper.GetQIdecodedElement(nxtImdtmsg.iMsgElements, MsgDecodedEnum.Q_SRQ_MESSAGE);
                            // A decoded Q_SRQ_MESSAGE value of 3 is what this test takes as the
                            // FSK request.
                            if (rptrdecoded.DecodedVal == 3)
                            {
                                QIMsgElement pol = ObjComm.objhelper.GetQIdecodedElement(nxtImdtmsg.iMsgElements, MsgDecodedEnum.Q_POLARITY);
                                QIMsgElement depth = ObjComm.objhelper.GetQIdecodedElement(nxtImdtmsg.iMsgElements, MsgDecodedEnum.Q_DEPTH);
                                // Both the polarity and depth fields must match; only then is
                                // Fpktmsg set, which is what enables the response check below.
                                if (pol.ParamValue == (int)Q_POLARITY_TYPE.Q_POLARITY_POSITIVE_SELECT & depth.ParamValue == (int)Q_DEPTH_TYPE.Q_DEPTH_0_OR_4_BITS)
                                {
                                    Fpktmsg = nxtImdtmsg;
                                    TestResultFskPkt.UpdateTestResult(TestResult.PASS);
                                    // Each field value is logged with the packet start time
                                    // formatted in milliseconds.
                                    TestResultFskPkt.UpdateTestDesc("Tester sent SRQ/fsk data packet with polarity field is " + pol.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(Fpktmsg.dStartTime, Units.MILLI), -1);
                                    TestResultFskPkt.UpdateTestDesc("Tester sent SRQ/fsk data packet with depth field is " + depth.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(Fpktmsg.dStartTime, Units.MILLI), -1);
                                    TestResultFskPkt.UpdateTestDesc("Tester sent SRQ/FSK data packet is " + rptrdecoded.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(Fpktmsg.dStartTime, Units.MILLI), -1);
                                    TestResultFskPkt.UpdateTestDesc("SRQ/fsk is sent next immediate to SRQ/rpr packet", -1);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultFskPkt, Fpktmsg.GlobalPktIndex, Fpktmsg.dStartTime, Fpktmsg.dStopTime);
                            }

                            } 
                            else
                            {
                                TestResultFskPkt.UpdateTestResult(TestResult.Invalid);
                                TestResultFskPkt.UpdateTestDesc("SRQ/fsk is not sent next immediate to SRQ/rpr packet",-1);
                            }                            

                        }
                        else
                        {
                            TestResultFskPkt.UpdateTestResult(TestResult.Invalid);
                            TestResultFskPkt.UpdateTestDesc("Tester sent " + (nxtImdtmsg == null ? "no packet" : nxtImdtmsg.msgType.ToString()) + " as next immediate packet to SRQ/rpr packet",-1);
                        }

                        // Fpktmsg is non-null only when the position, type and field checks all
                        // passed; otherwise an extra Invalid note goes on sub-result 2.
                        if (Fpktmsg!=null)
                        {
                            //Check Response Message
                            QIMsg msgResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Fpktmsg, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);

                            // The response is searched in the whole capture, not just the phase.
                            // An acknowledgement passes, while a negotiation error, warning,
                            // timeout or another specific request fails.
                            if (msgResp != null)
                            {
                                if (msgResp.msgType == MsgType.Q_ACKNOWLEDGEMENT)
                                    TestResultsFskPktResp.UpdateTestResult(TestResult.PASS);
                                else if (msgResp.msgType == MsgType.Q_NEGOTIATION_ERROR || msgResp.msgType == MsgType.Q_NEGOTIATION_WARNING || msgResp.msgType == MsgType.Q_SPECIFIC_REQUEST || msgResp.msgType == MsgType.Q_NEGOTIATION_TIMEOUT)
                                    TestResultsFskPktResp.UpdateTestResult(TestResult.FAIL);                                

                                TestResultsFskPktResp.UpdateTestDesc("Response for SRQ/FSK packet is " + msgResp.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultsFskPktResp, msgResp.GlobalPktIndex, msgResp.dStartTime, msgResp.dStopTime);
                            }
                            else
                            {
                                TestResultsFskPktResp.UpdateTestResult(TestResult.Invalid);
                                TestResultsFskPktResp.UpdateTestDesc("No response was generated for SRQ/FSK packet, verify the setup and rerun",-1);
                            }
                        }
                        else
                        {
                            TestResultFskPkt.UpdateTestDesc("Tester unable to send SRQ/FSK packet ,Verify the setup and rerun", -1);
                            TestResultFskPkt.UpdateTestResult(TestResult.Invalid);
                        }
                        // Sub-results 2 and 3 are appended here, in that order, after every branch
                        // above.
                        qITest.AddTest(TestResultFskPkt,true);
                        qITest.AddTest(TestResultsFskPktResp, true);
                    }
                    else
                    {
                        // No anchor request was found, so only sub-result 2 is reported.
                        TestResultFskPkt.UpdateTestDesc("Tester unable to send Specific request packet,Verify the set up and rerun",-1);
                        TestResultFskPkt.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(TestResultFskPkt,true);
                    }
                }
                else
                {
                    // No matching phase was found, so only sub-result 1 is reported.
                    TestResult1.UpdateTestDesc("Tester unable to send SRQ/FSK data packet, Verify the setup and rerun",-1);
                    TestResult1.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(TestResult1, true);
                }
                
                #endregion                               
            
            }

            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; sub-results added before the throw
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return retval;
        }

        /// <summary>
        /// Builds two status entries for the wait: a foreign object detection entry whose texts
        /// report entry into negotiation, and a specific request entry. The count 2 matches the
        /// element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
                
            StatusMessageElement ele1 = new StatusMessageElement(MsgType.Q_FOREIGN_OBJECT_DETECTION, false, 1, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            ele1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            elements.Add(ele1);

            StatusMessageElement ele2 = new StatusMessageElement(MsgType.Q_SPECIFIC_REQUEST, false, 2, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele2.strReceivedExpData = "Tester sent SRQ data packet.";
            ele2.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            elements.Add(ele2);

            StatusMessage statusMessage = new StatusMessage(elements, 2);

            return statusMessage;

        }
        /// <summary>
        /// Nothing to check before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false with no checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

/*
 * Runs a test case in which the tester sends a guaranteed power specific request right after a
 * general request, then grades that packet and its reply. ExecuteTestcase builds extra action
 * bytes and starts the test case. It switches on negotiateGuarenteedPowerbasedonPotentialPower,
 * drives the coil interactions, waits, stores the capture, and switches the setting off again
 * before stopping the service. ValidateTest passes the first stored capture to ValidateSubTest.
 * That method checks the phase, the inserted packet's position and type, and the reply, and also
 * hands the phase to a guaranteed-power check.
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
    class TEST_PTX_CPX_NEG_S08_GPX_001 : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            bool retval = false;
            // Start_Service runs before the selection check, so Stop_Service below runs for every
            // case.
            ObjComm.Start_Service(testCase.TestId,null,false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addlBytes = new List<byte>();
                // The extra bytes begin with the PRC_VAL_ATN_SRQ encoding, followed by the
                // requestor and reason action bytes in that order.
                addlBytes = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PRC_VAL_ATN_SRQ, -1);
                addlBytes.Add((byte)QIQ.Q_ACTION_REQUESTORFIELD_GPX_SRQ);
                addlBytes.Add((byte)QIQ.Q_ACTION_REASONFIELD_GPX_SRQ);
                // Passes the value 17, the three PTX coil flags and the extra bytes.
                ObjComm.StartTestCase_V_1_3(17, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, SectionID.NEGOTIATION_PROTOCOL, false, true, addlBytes);
                // The setting is switched on before the interactions and the wait, and it is
                // switched off only after the capture has been stored.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(true);
                ObjComm.Pol_UserInteractions(TestAction.CTRLX, CoilType.PTO, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.PLACE, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0, true, true, false);
                // after putting the service in TC excuation state, wait for expected quiet packets for time_specified in TC file
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is taken after the wait, so it holds the messages gathered during
                // it.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.PTX2 | CoilType.PTX1 | CoilType.PTX0));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.negotiateGuarenteedPowerbasedonPotentialPower(false);
            }

            //title command This command will stop the service,please ensure service is right condition 
            ObjComm.Stop_Service(testCase.TestId, null, false);

            return retval;
        }
        public override bool ValidateTest()
        {
            bool retval = false;
            // An empty list means execution stored no capture.
            if (qIvalidationhelpers.Count > 0)
            {
                retval = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result after ValidateSubTest has appended its
                // sub-results.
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
                
                // Sub-results are numbered 1 to 3: the phase, the inserted SRQ/GP packet, and its
                // response.
                QITestResult TestResult1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);                
                QITestResult TestResultGPXPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/GP packet", 2);
                QITestResult TestResultsGPXPktResp = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of SRQ/GP packet", 3);                

                #region ValidateNegPhase                                

                // Locates a power transfer phase holding a specific request matched on Q_SRQ_RPR
                // with the value 1; finding it passes sub-result 1 at once.
                var neqotationphase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Q_SPECIFIC_REQUEST, 1, MsgDecodedEnum.Q_SRQ_RPR, false);
                if (neqotationphase != null)
                {
                    
                    TestResult1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(TestResult1, true);

                    QIMsg Gpktmsg = null;
                    // A general request with Q_SRQ_MESSAGE value 49 is the anchor, and the texts
                    // call it GRQ/cap.
                    QIMsg genralQIMsg = ObjComm.objhelper.GetExpectedQIMessage(neqotationphase.qIMsgs, MsgType.Q_GENERAL_REQUEST, MsgDecodedEnum.Q_SRQ_MESSAGE, 49);
                    if (genralQIMsg != null)
                    {

                        // Takes the message right after the anchor within the phase, filtered by
                        // Q_SRQ_MESSAGE.
                        QIMsg nxtImdtmsg = ObjComm.objhelper.GetImmediateQImsg(neqotationphase.qIMsgs,genralQIMsg,true,MsgDecodedEnum.Q_SRQ_MESSAGE);

                        // A missing next packet, or one that is not a specific request, marks
                        // sub-result 2 Invalid and names what was sent instead.
                        if (nxtImdtmsg != null && nxtImdtmsg.msgType == MsgType.Q_SPECIFIC_REQUEST)
                        {
                            QIMsgElement rptrdecoded = ObjComm.objhelper.GetQIdecodedElement(nxtImdtmsg.iMsgElements, MsgDecodedEnum.Q_SRQ_MESSAGE);
                            // A decoded Q_SRQ_MESSAGE value of 1 is what this test takes as the
                            // guaranteed power request.
                            if (rptrdecoded.DecodedVal==1)
                            {
                                Gpktmsg = nxtImdtmsg;
                                // The GPX field value is read only to be written into the
                                // description.
                                QIMsgElement powerrecvd = ObjComm.objhelper.GetQIdecodedElement(Gpktmsg.iMsgElements, MsgDecodedEnum.Q_SRQ_MESSAGE_GPXFIELD);
                                TestResultGPXPkt.UpdateTestDesc("Tester sent SRQ/gp data packet with Received power value is " + powerrecvd.ParamValue.ToString() + " observed at " + StaticHelpers.FormatTime(Gpktmsg.dStartTime, Units.MILLI), -1);
                                TestResultGPXPkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(Gpktmsg.dStartTime, Units.MILLI), -1);
                                TestResultGPXPkt.UpdateTestResult(TestResult.PASS);
                                TestResultGPXPkt.UpdateTestDesc("SRQ/gp is sent next immediate to GRQ/cap packet",-1);
                                // Passes the same sub-result and the phase, with true, to
                                // ValidateGuarenteedPowerNegotiatedtoPotentialPower after the PASS
                                // has been set.
                                ObjComm.objhelper.ValidateGuarenteedPowerNegotiatedtoPotentialPower(TestResultGPXPkt, neqotationphase, true);

                            }
                            else
                            {
                                TestResultGPXPkt.UpdateTestResult(TestResult.Invalid);
                                TestResultGPXPkt.UpdateTestDesc("SRQ/gp is not sent next immediate to GRQ/cap packet",-1);
                            }
                            // Unlike the FSK test, sub-result 2 is appended inside each branch
                            // here, before the response is checked.
                            qITest.AddTest(TestResultGPXPkt, true);
                        }
                        else
                        {
                            TestResultGPXPkt.UpdateTestResult(TestResult.Invalid);
                            TestResultGPXPkt.UpdateTestDesc("Tester sent " + (nxtImdtmsg == null ? "no packet" : nxtImdtmsg.msgType.ToString()) + " as next immediate to GRQ/cap packet",-1);
                            qITest.AddTest(TestResultGPXPkt, true);
                        }

                        // Gpktmsg is set only when the next packet was a specific request with
                        // decoded value 1.
                        if (Gpktmsg != null)
                        {
                            //Check Response Message
                            QIMsg msgResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, Gpktmsg, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);

                            // The response is searched in the whole capture. An acknowledgement
                            // passes, while a negotiation error, warning, timeout or another
                            // specific request fails.
                            if (msgResp != null )
                            {
                                if (msgResp.msgType == MsgType.Q_ACKNOWLEDGEMENT)
                                    TestResultsGPXPktResp.UpdateTestResult(TestResult.PASS);
                                else if (msgResp.msgType == MsgType.Q_NEGOTIATION_ERROR || msgResp.msgType == MsgType.Q_NEGOTIATION_WARNING || msgResp.msgType == MsgType.Q_SPECIFIC_REQUEST || msgResp.msgType == MsgType.Q_NEGOTIATION_TIMEOUT)
                                    TestResultsGPXPktResp.UpdateTestResult(TestResult.FAIL);                               

                                TestResultsGPXPktResp.UpdateTestDesc("Response for SRQ/GP packet is " + msgResp.msgType.ToString(), -1);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(TestResultsGPXPktResp, msgResp.GlobalPktIndex, msgResp.dStartTime, msgResp.dStopTime);
                            }
                            else
                            {
                                TestResultsGPXPktResp.UpdateTestResult(TestResult.Invalid);
                                TestResultsGPXPktResp.UpdateTestDesc("No response was generated for SRQ/GP packet, verify the setup and rerun",-1);
                            }
                        }
                        else
                        {
                            TestResultsGPXPktResp.UpdateTestDesc("Tester unable to send SRQ/GP packet ,Verify the setup and rerun", -1);
                            TestResultsGPXPktResp.UpdateTestResult(TestResult.Invalid);
                        }
                        // Sub-result 3 is appended whether or not the packet was found.
                        qITest.AddTest(TestResultsGPXPktResp, true);
                    }
                    else
                    {
                        // No anchor general request was found, so only sub-result 2 is reported.
                        TestResultGPXPkt.UpdateTestDesc("Tester unable to send General request packet,Verify the set up and rerun",-1);
                        TestResultGPXPkt.UpdateTestResult(TestResult.Invalid);
                        qITest.AddTest(TestResultGPXPkt,true);
                    }
                }
                else
                {
                    // No matching phase was found, so only sub-result 1 is reported.
                    TestResult1.UpdateTestDesc("BSUT could not enter into negotiation Phase with expected packets,Verify the setup and rerun", -1);
                    TestResult1.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(TestResult1, true);
                }
                #endregion               
            }

            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown; sub-results already added stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }

            return retval;
        }

        /// <summary>
        /// Builds three status entries for the wait: a foreign object detection entry whose texts
        /// report entry into negotiation, then a general request and a specific request. The count
        /// 3 matches the element count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();

            StatusMessageElement ele1 = new StatusMessageElement(MsgType.Q_FOREIGN_OBJECT_DETECTION, false, 1, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele1.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            ele1.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            elements.Add(ele1);

            StatusMessageElement ele2 = new StatusMessageElement(MsgType.Q_GENERAL_REQUEST, false, 2, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele2.strReceivedExpData = "Tester sent GRQ data packet.";
            ele2.strNotreceivedExpData = "Tester yet to send GRQ data packet, please adjust the coil!";
            elements.Add(ele2);

            StatusMessageElement ele3 = new StatusMessageElement(MsgType.Q_SPECIFIC_REQUEST, false, 3, MsgDecodedEnum.Q_GENERIC_NEG_RESPONSE_TYPE);
            ele3.strReceivedExpData = "Tester sent SRQ data packet.";
            ele3.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            elements.Add(ele3);

            StatusMessage statusMessage = new StatusMessage(elements, 3);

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

/*
 * Runs one Qi negotiation-phase check: it has the tester send a DataUp specific-request packet
 * built from the RP_S7SQX3 entry, then checks whether the DUT answered it with a power transfer
 * restore start. ExecuteTestcase configures the run, prompts the operator to swap coils, waits for
 * traffic and stores the captured messages as a QIvalidationhelper. ValidateTest later reads only
 * the first stored helper and passes it to ValidateSubTest. ValidateSubTest finds the request
 * packet, checks that a P_EPinfo message precedes it, classifies the reply and records two child
 * results under the test's result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Windows;



namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_SQX_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Must run before ValidateTest, because it is the only place in this class that fills
        /// qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnVal = false;

            // Start_Service and Stop_Service bracket the whole run with the test id, even when the
            // test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // An unselected test adds no helper, so ValidateTest takes its
            // Incomplete_Insuff_TestSteps branch.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                //Peripheral
                List<byte> itemData = new List<byte>();
                // The payload is the byte list decoded from RP_S7SQX3, with the two bytes below
                // appended in this order. The validation later looks for SRQID 0x02 and
                // RequestType 0x31, which match these two bytes.
                itemData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP_S7SQX3);
                itemData.Add(0x02);//Req type text
                itemData.Add(0x31);//data -1
                // Starts section 9 with the DUT coil type and the assembled payload; the two bool
                // flags are passed as they stand.
                ObjComm.StartTestCase_V_1_3(9, CoilType.DUT, SectionID.SECTION_9, false, true, itemData);

                // The operator is asked to remove the tester coil first and then place the DUT
                // coil, so traffic is captured against the DUT.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Tester);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT);

                // Blocks until the framework reports valid messages or the one-minute delay runs
                // out; AddStatusMsgs supplies the packet shown on the status display while it
                // waits.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                var updatedmsgs = ObjComm.Getupdatedmsgs();
                // Only element 0 of qIvalidationhelpers is validated, so a helper added later in
                // the list would not be read.
                qIvalidationhelpers.Add(new QIvalidationhelper(updatedmsgs, ComplianceSubtestEnum.NonComplaince, CoilType.DUT));

            }

            ObjComm.Stop_Service(testCase.TestId.ToString());
            // The result is false on every path; pass or fail is carried by
            // testCase.TestResultObject.
            return returnVal;

        }

        public override bool ValidateTest()
        {
            bool returnVal = false;

            // An empty list means ExecuteTestcase captured nothing, so the test is marked
            // Incomplete_Insuff_TestSteps with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                returnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own current TestResult is passed back through
                // UpdateTestResult after the child results have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return returnVal;
        }

        /// <summary>
        /// Adds child result 1 for the request packet and, only when that packet is found, child
        /// result 2 for the DUT's response.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {
                QITestResult TestSRQPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/rpr packet", 1);
                QITestResult TestSRQPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/rpr packet", 2);


                QIMsg ReqrprpacketSentbyTester = null;
                // Candidates are all DataUp messages, kept in the order of the captured list.
                var srqpackets = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.DataUp);

                foreach (var msg in srqpackets)
                {
                    var srqid = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.SRQID);
                    var reqtype = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RequestType);

                    // A message qualifies only when both decoded elements exist and SRQID is 0x02
                    // and RequestType is 0x31. A packet with SRQID 0x02 and RequestType 0x30, for
                    // example, is skipped.
                    if (srqid != null && srqid.DecodedVal == 0x02 && reqtype != null && reqtype.DecodedVal == 0x31)
                    {
                        // A qualifying packet is still rejected unless the lookup back from its
                        // iMsgInd returns a P_EPinfo message.
                        var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, msg.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.P_EPinfo)
                        {
                            ReqrprpacketSentbyTester = msg;
                            // The first qualifying packet in list order is used, and later matches
                            // are ignored.
                            break;
                        }

                    }
                }

                if (ReqrprpacketSentbyTester != null)
                {
                    var srqIDreqTxt = ObjComm.objhelper.GetQIdecodedElement(ReqrprpacketSentbyTester.iMsgElements, MsgDecodedEnum.SRQID);
                    var reqtypetext = ObjComm.objhelper.GetQIdecodedElement(ReqrprpacketSentbyTester.iMsgElements, MsgDecodedEnum.RequestType);


                    // The same two values are checked again on the chosen packet, and the pass
                    // description reports ParamValue in hexadecimal.
                    if (srqIDreqTxt != null && srqIDreqTxt.DecodedVal == 0x02 && reqtypetext != null && reqtypetext.DecodedVal == 0x31)
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.PApass);
                        TestSRQPacket.UpdateTestDesc("Tester sent SRQ/rpr data packet with payload as 0x" + reqtypetext.ParamValue.ToString("X") + " observed at " + StaticHelpers.FormatTime(ReqrprpacketSentbyTester.dStartTime));
                    }
                    else
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                        TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/rpr data packet." );
                    }
                    // Links child result 1 to the packet's global index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacket, ReqrprpacketSentbyTester.GlobalPktIndex, ReqrprpacketSentbyTester.dStartTime, ReqrprpacketSentbyTester.dStopTime);

                    //Check Request sent after EP info
                    var prepacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, ReqrprpacketSentbyTester.iMsgInd);
                    // This repeats the P_EPinfo lookup that the search loop already required, and
                    // only adds a description line to child result 1.
                    if (prepacket.msgType == MsgType.P_EPinfo)
                        TestSRQPacket.UpdateTestDesc("SRQ/rpr data packet is sent next immediate to CFG/ep packet");
                    else
                    {
                        TestSRQPacket.UpdateTestDesc("SRQ/rpr data packet is not sent next immediate to CFG/ep packet");
                    }
                    qITest.AddTest(TestSRQPacket);


                    if (ReqrprpacketSentbyTester != null)
                    {
                        // The reply is taken from the captured list for this packet, keyed on
                        // PowerTransferRestoreReq.
                        var Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ReqrprpacketSentbyTester, MsgDecodedEnum.PowerTransferRestoreReq);

                        if (Response != null)
                        {
                            // PowerTransferRestoreStart passes. NotAllowed, P_NegotiationCanceled
                            // or PowerTransferRestoreCanceled give Incorrect_Behaviour_Inferred,
                            // and any other message type gives Incomplete_Insuff_TestSteps.
                            if (Response.msgType == MsgType.PowerTransferRestoreStart)
                                TestSRQPacketResponse.UpdateTestResult(TestResult.PApass);
                            else if (Response.msgType == MsgType.PowerTransferRestoreNotAllowed ||Response.msgType ==MsgType.P_NegotiationCanceled || Response.msgType == MsgType.PowerTransferRestoreCanceled )
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incorrect_Behaviour_Inferred);
                            else
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);

                            // The description records the reply's actual message type whatever the
                            // verdict, and the timing map ties it to that reply packet.
                            TestSRQPacketResponse.UpdateTestDesc("Response for SRQ/rpr packet is " + Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacketResponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                        }
                        else
                        {
                            // No reply counts as a setup problem and is reported as
                            // Incomplete_Insuff_TestSteps, not as a failure.
                            TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                            TestSRQPacketResponse.UpdateTestDesc("No response was generated for SRQ/rpr packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TestSRQPacketResponse.UpdateTestDesc("Tester unable to send SRQ/rpr packet ,Verify the setup and rerun");
                        TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    }

                    qITest.AddTest(TestSRQPacketResponse);



                }
                else
                {
                    // With no qualifying packet, only child result 1 is added and the response
                    // check is not recorded.
                    TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/rpr data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    qITest.AddTest(TestSRQPacket);
                }
            }

            catch (Exception ex)
            {
                // Any exception is logged with the test id, and child results already added before
                // it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Selective, testCase.TestId + " --> ValidateTest()" + ex);

            }
            return returnVal;
        }







        /// <summary>
        /// Builds the status display for waitforvalidMsgs: one element watching DataUp messages for
        /// a decoded RequestType, with texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tmp1 = new List<StatusMessageElement>();

            StatusMessageElement srqidrqtext = new StatusMessageElement(AppFrameWork.MsgType.DataUp, false, 1, MsgDecodedEnum.RequestType);
            srqidrqtext.strReceivedExpData = "Tester sent SRQ/RPR data packet.";
            srqidrqtext.strNotreceivedExpData = "Tester yet to send SRQ/RPR data packet, please adjust the coil!";
            tmp1.Add(srqidrqtext);

            // The 1 passed here matches the single element in the list.
            return new StatusMessage(tmp1, 1);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No pre-validation condition is checked; false is returned.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

    }
}

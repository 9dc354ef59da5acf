/*
 * Runs one Qi negotiation-phase check: it has the tester send a DataUp specific-request packet
 * built from the RP_S7SQX4 entry, then checks the DUT's reply for a power transfer restore start.
 * ExecuteTestcase sets up section 9, asks the operator to move from the tester coil to the DUT
 * coil, waits for traffic and keeps the captured messages in a QIvalidationhelper. ValidateTest
 * reads the first stored helper only and passes it to ValidateSubTest. ValidateSubTest looks for
 * the request packet, requires a P_EPinfo message before it, classifies the DUT's response and
 * adds two numbered child results.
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
    class TEST_PTX_CPX_NEG_S07_SQX_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Fills qIvalidationhelpers, so it has to run before ValidateTest; nothing else in this
        /// class adds to that list.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnVal = false;

            // The service is started and stopped around the run with the test id whether or not
            // the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // When the test is not selected, no helper is stored and validation ends in
            // Incomplete_Insuff_TestSteps.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Peripheral
                List<byte> itemData = new List<byte>();

                // The bytes decoded from RP_S7SQX4 come first, followed by 0x03 and then 0x04. The
                // validation below looks for SRQID 0x03 with RestartSoftTimeout 0x01.
                itemData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP_S7SQX4);
                itemData.Add(0x03);//Req type text
                itemData.Add(0x04);//data -1
                // Section 9 is started for the DUT coil type with this payload; the two bool flags
                // are passed unchanged.
                ObjComm.StartTestCase_V_1_3(9, CoilType.DUT, SectionID.SECTION_9, false, true, itemData);

                // Removing the tester coil is prompted before placing the DUT coil, and that order
                // sets which coil the captured traffic comes from.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Tester);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT);

                // Waits for valid messages up to the one-minute delay and shows the AddStatusMsgs
                // display meanwhile.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                var updatedmsgs = ObjComm.Getupdatedmsgs();
                // ValidateTest reads only index 0, so this snapshot is the one judged.
                qIvalidationhelpers.Add(new QIvalidationhelper(updatedmsgs, ComplianceSubtestEnum.NonComplaince, CoilType.DUT));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Returns false on every path; the verdict lives in testCase.TestResultObject.
            return returnVal;
        }

        public override bool ValidateTest()
        {
            bool returnVal = false;

            // No stored helper means nothing was captured, and the test is marked
            // Incomplete_Insuff_TestSteps.
            if (qIvalidationhelpers.Count > 0)
            {
                returnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Once the child results exist, the result object's current TestResult is passed
                // back through UpdateTestResult.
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
        /// Child result 1 covers the request packet. Child result 2, for the response, is added
        /// only when that packet is found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {
                QITestResult TestSRQPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/fsk packet", 1);
                QITestResult TestSRQPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/fsk packet", 2);



                QIMsg ReqfskpacketSentbyTester = null;
                // All DataUp messages are candidates, in the order they appear in the captured
                // list.
                var srqpackets = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.DataUp);

                foreach (var msg in srqpackets)
                {
                    var srqid = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.SRQID);
                    var restsoftimeout = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.RestartSoftTimeout);

                    // Both elements must decode, with SRQID equal to 0x03 and RestartSoftTimeout
                    // equal to 0x01. SRQID 0x03 with RestartSoftTimeout 0x00, for example, does
                    // not qualify.
                    if (srqid != null && srqid.DecodedVal == 0x03 && restsoftimeout != null && restsoftimeout.DecodedVal == 0x01)
                    {
                        // The packet is also required to have a P_EPinfo message returned by the
                        // lookup back from its iMsgInd.
                        var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, msg.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.P_EPinfo)
                        {

                            ReqfskpacketSentbyTester = msg;
                            // Stops at the first qualifying packet, so later ones are not
                            // considered.
                            break;
                        }


                    }
                }

                if (ReqfskpacketSentbyTester != null)
                {
                    var srqIDreqTxt = ObjComm.objhelper.GetQIdecodedElement(ReqfskpacketSentbyTester.iMsgElements, MsgDecodedEnum.SRQID);
                    var reqtypetext = ObjComm.objhelper.GetQIdecodedElement(ReqfskpacketSentbyTester.iMsgElements, MsgDecodedEnum.RestartSoftTimeout);


                    // Repeats the loop's value test on the chosen packet; the pass text shows
                    // ParamValue in hexadecimal with the packet's start time.
                    if (srqIDreqTxt != null && srqIDreqTxt.DecodedVal == 0x03 && reqtypetext != null && reqtypetext.DecodedVal == 0x01)
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.PApass);
                        TestSRQPacket.UpdateTestDesc("Tester sent SRQ/fsk data packet with payload as 0x" + reqtypetext.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(ReqfskpacketSentbyTester.dStartTime));
                    }
                    else
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                        TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/fsk data packet");
                    }

                    // Attaches the packet's global index and start and stop times to child result
                    // 1.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacket, ReqfskpacketSentbyTester.GlobalPktIndex, ReqfskpacketSentbyTester.dStartTime, ReqfskpacketSentbyTester.dStopTime);

                    //Check Request sent after EP info
                    var prepacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, ReqfskpacketSentbyTester.iMsgInd);
                    // Runs the same P_EPinfo lookup the loop required and only adds a sentence to
                    // child result 1's description.
                    if (prepacket.msgType == MsgType.P_EPinfo)
                        TestSRQPacket.UpdateTestDesc("SRQ/fsk data packet is sent next immediate to CFG/ep packet");
                    else
                    {
                        TestSRQPacket.UpdateTestDesc("SRQ/fsk data packet is not sent next immediate to CFG/ep packet");
                    }

                    qITest.AddTest(TestSRQPacket);


                    if (ReqfskpacketSentbyTester != null)
                    {
                        // Looks up the DUT's reply to this packet in the captured list, keyed on
                        // PowerTransferRestoreReq.
                        var Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ReqfskpacketSentbyTester, MsgDecodedEnum.PowerTransferRestoreReq);

                        if (Response != null)
                        {
                            // A PowerTransferRestoreStart reply passes. A NotAllowed,
                            // P_NegotiationCanceled or PowerTransferRestoreCanceled reply gives
                            // Incorrect_Behaviour_Inferred, and any other message type gives
                            // Incomplete_Insuff_TestSteps.
                            if (Response.msgType == MsgType.PowerTransferRestoreStart)
                                TestSRQPacketResponse.UpdateTestResult(TestResult.PApass);
                            else if (Response.msgType == MsgType.PowerTransferRestoreNotAllowed || Response.msgType == MsgType.P_NegotiationCanceled || Response.msgType == MsgType.PowerTransferRestoreCanceled )
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incorrect_Behaviour_Inferred);
                            else
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);

                            // Whatever the verdict, the description names the reply's actual
                            // message type.
                            TestSRQPacketResponse.UpdateTestDesc("Response for SRQ/fsk packet is " + Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacketResponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                        }
                        else
                        {
                            // A missing reply is treated as a setup issue and recorded as
                            // incomplete, not as incorrect behaviour.
                            TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                            TestSRQPacketResponse.UpdateTestDesc("No response was generated for SRQ/fsk packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TestSRQPacketResponse.UpdateTestDesc("Tester unable to send SRQ/fsk packet ,Verify the setup and rerun");
                        TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    }

                    qITest.AddTest(TestSRQPacketResponse);



                }
                else
                {
                    // With no qualifying packet, only child result 1 is recorded, marked
                    // incomplete.
                    TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/fsk data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    qITest.AddTest(TestSRQPacket);
                }
            }

            catch (Exception ex)
            {
                // An exception is logged with the test id, and results added before it remain on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Selective, testCase.TestId + " --> ValidateTest()" + ex);

            }
            return returnVal;
        }




        /// <summary>
        /// Gives waitforvalidMsgs a single element that watches DataUp messages for a decoded
        /// RestartSoftTimeout, with texts for the received and awaiting states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tmp1 = new List<StatusMessageElement>();

            StatusMessageElement srqidrqtext = new StatusMessageElement(AppFrameWork.MsgType.DataUp, false, 1, MsgDecodedEnum.RestartSoftTimeout);
            srqidrqtext.strReceivedExpData = "Tester sent SRQ/FSK data packet.";
            srqidrqtext.strNotreceivedExpData = "Tester yet to send SRQ/FSK data packet, please adjust the coil!";
            tmp1.Add(srqidrqtext);

            // The count of 1 matches the one element added.
            return new StatusMessage(tmp1, 1);
        }
        public override void PreExecutionCheck()
        {
        }
        public override bool PreValidationCheck()
        {
            // No pre-validation condition is evaluated; false is returned.
            return false;
        }

    }
}

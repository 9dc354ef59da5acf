/*
 * Runs one Qi negotiation-phase check: it has the tester send a DataUp specific-request packet
 * built from the RP_S7SQX5 entry, then checks whether the DUT replies with a power transfer
 * restore start. ExecuteTestcase starts section 9, prompts the coil swap to the DUT, waits for
 * messages and stores them as a QIvalidationhelper. ValidateTest reads only the first stored
 * helper and passes it to ValidateSubTest. ValidateSubTest finds the request packet that follows a
 * P_EPinfo message, judges the reply and records two numbered child results on the test's result
 * object.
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
    class TEST_PTX_CPX_NEG_S07_SQX_005 : TCExecutionAbstract
    {
        /// <summary>
        /// This is the only place in the class that adds to qIvalidationhelpers, so it must run
        /// before ValidateTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnVal = false;

            // Start_Service and Stop_Service wrap the run with the test id even when the test is
            // skipped.
            ObjComm.Start_Service(testCase.TestId.ToString());

            // A test that is not selected stores no helper, which leads ValidateTest into its
            // incomplete branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Peripheral
                List<byte> itemData = new List<byte>();

                // The payload is the byte list decoded from RP_S7SQX5 with 0x04 and then 0x0A
                // appended. The validation checks SRQID 0x04 and NumberOfPowerTransferContracts
                // 0x05.
                itemData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RP_S7SQX5);
                itemData.Add(0x04);//Req type text
                itemData.Add(0x0A);//data -1

                // Starts section 9 for the DUT coil type with this payload; the bool flags are
                // passed as given.
                ObjComm.StartTestCase_V_1_3(9, CoilType.DUT, SectionID.SECTION_9, false, true, itemData);

                // The operator removes the tester coil before placing the DUT coil, so the traffic
                // that follows is the DUT's.
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoil, CoilType.Tester);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.DUT);

                // Waits up to the one-minute delay for valid messages while the AddStatusMsgs
                // display shows progress.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                var updatedmsgs = ObjComm.Getupdatedmsgs();
                // Only the helper at index 0 is validated later.
                qIvalidationhelpers.Add(new QIvalidationhelper(updatedmsgs, ComplianceSubtestEnum.NonComplaince, CoilType.DUT));

            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            // Returns false on every path; results are reported through testCase.TestResultObject.
            return returnVal;
        }

        public override bool ValidateTest()
        {
            bool returnVal = false;

            // An empty helper list leads to Incomplete_Insuff_TestSteps with a hint to check the
            // setup and re-run.
            if (qIvalidationhelpers.Count > 0)
            {
                returnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After the subtests are added, the result object's current TestResult is passed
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
        /// Child result 1 judges the request packet. Child result 2, for the DUT's response, exists
        /// only if the packet was found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool returnVal = false;
            try
            {
                QITestResult TestSRQPacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Specific Request/rp packet", 1);
                QITestResult TestSRQPacketResponse = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the Response of Specific Request/rp packet", 2);


                QIMsg ReqrppacketSentbyTester = null;
                // The search runs over the DataUp messages in captured-list order.
                var srqpackets = qIvalidationhelper.qIMsgs.FindAll(x => x.msgType == MsgType.DataUp);

                foreach (var msg in srqpackets)
                {
                    var srqid = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.SRQID);
                    var reqdata = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.NumberOfPowerTransferContracts);

                    // A packet matches only if SRQID decodes to 0x04 and
                    // NumberOfPowerTransferContracts decodes to 0x05; a missing element rules it
                    // out. A value of 0x04 in the second field, for example, would not match.
                    if (srqid != null && srqid.DecodedVal == 0x04 && reqdata != null && reqdata.DecodedVal == 0x05)
                    {
                        // A matching packet also needs the lookup back from its iMsgInd to return
                        // a P_EPinfo message.
                        var prevmsg = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, msg.iMsgInd);
                        if (prevmsg != null && prevmsg.msgType == MsgType.P_EPinfo)
                        {

                            ReqrppacketSentbyTester = msg;
                            // The earliest match in list order wins.
                            break;
                        }


                    }
                }

                if (ReqrppacketSentbyTester != null)
                {
                    var srqID = ObjComm.objhelper.GetQIdecodedElement(ReqrppacketSentbyTester.iMsgElements, MsgDecodedEnum.SRQID);
                    var reqData = ObjComm.objhelper.GetQIdecodedElement(ReqrppacketSentbyTester.iMsgElements, MsgDecodedEnum.NumberOfPowerTransferContracts);


                    // Checks the same values again on the chosen packet, and the pass text reports
                    // ParamValue in hexadecimal with the start time.
                    if (srqID != null && srqID.DecodedVal == 0x04 && reqData != null && reqData.DecodedVal == 0x05)
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.PApass);
                        TestSRQPacket.UpdateTestDesc("Tester sent SRQ/rp data packet with payload as 0x" + reqData.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(ReqrppacketSentbyTester.dStartTime));
                    }
                    else
                    {
                        TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                        TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/rp data packet");
                    }
                    // Ties child result 1 to the packet's global index and timing.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacket, ReqrppacketSentbyTester.GlobalPktIndex, ReqrppacketSentbyTester.dStartTime, ReqrppacketSentbyTester.dStopTime);

                    //Check Request sent after EP info
                    var prepacket = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.P_EPinfo, MsgCategory.Any, 0, ReqrppacketSentbyTester.iMsgInd);
                    // Repeats the P_EPinfo lookup from the loop and only adds a sentence to child
                    // result 1.
                    if (prepacket.msgType == MsgType.P_EPinfo)
                        TestSRQPacket.UpdateTestDesc("SRQ/rp data packet is sent next immediate to CFG/ep packet");
                    else
                    {
                        TestSRQPacket.UpdateTestDesc("SRQ/rp data packet is not sent next immediate to CFG/ep packet");
                    }
                    qITest.AddTest(TestSRQPacket);

                    if (ReqrppacketSentbyTester != null)
                    {
                        // Finds the DUT's reply to this packet in the captured list, keyed on
                        // PowerTransferRestoreReq.
                        var Response = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, ReqrppacketSentbyTester, MsgDecodedEnum.PowerTransferRestoreReq);

                        if (Response != null)
                        {
                            // PowerTransferRestoreStart means pass. NotAllowed,
                            // P_NegotiationCanceled or PowerTransferRestoreCanceled mean
                            // Incorrect_Behaviour_Inferred, and any other reply type means
                            // Incomplete_Insuff_TestSteps.
                            if (Response.msgType == MsgType.PowerTransferRestoreStart)
                                TestSRQPacketResponse.UpdateTestResult(TestResult.PApass);
                            else if (Response.msgType == MsgType.PowerTransferRestoreNotAllowed || Response.msgType == MsgType.P_NegotiationCanceled || Response.msgType == MsgType.PowerTransferRestoreCanceled )
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incorrect_Behaviour_Inferred);
                            else
                                TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);

                            // The reply's actual type goes into the description for every verdict.
                            TestSRQPacketResponse.UpdateTestDesc("Response for SRQ/rp packet is " + Response.msgType.ToString());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(TestSRQPacketResponse, Response.GlobalPktIndex, Response.dStartTime, Response.dStopTime);

                        }
                        else
                        {
                            // Without a reply, the subtest is marked incomplete and the operator
                            // is told to check the setup.
                            TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                            TestSRQPacketResponse.UpdateTestDesc("No response was generated for SRQ/rp packet, verify the setup and rerun");
                        }
                    }
                    else
                    {
                        TestSRQPacketResponse.UpdateTestDesc("Tester unable to send SRQ/rp packet ,Verify the setup and rerun");
                        TestSRQPacketResponse.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    }

                    qITest.AddTest(TestSRQPacketResponse);
                }
                else
                {
                    // If no packet matched, only child result 1 is added, marked incomplete.
                    TestSRQPacket.UpdateTestDesc("Tester unable to send SRQ/rp data packet next immediate to CFG/ep packet, Verfy the setup and rerun.");
                    TestSRQPacket.UpdateTestResult(TestResult.Incomplete_Insuff_TestSteps);
                    qITest.AddTest(TestSRQPacket);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged with the test id, and child results already added are
                // kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Selective, testCase.TestId + " --> ValidateTest()" + ex);

            }
            return returnVal;
        }

        /// <summary>
        /// Provides waitforvalidMsgs with one status element that watches DataUp messages for a
        /// decoded NumberOfPowerTransferContracts, with texts for the received and still-waiting
        /// states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> tmp1 = new List<StatusMessageElement>();

            StatusMessageElement srqidrqtext = new StatusMessageElement(AppFrameWork.MsgType.DataUp, false, 1, MsgDecodedEnum.NumberOfPowerTransferContracts);
            srqidrqtext.strReceivedExpData = "Tester sent SRQ/RP data packet.";
            srqidrqtext.strNotreceivedExpData = "Tester yet to send SRQ/RP data packet, please adjust the coil!";
            tmp1.Add(srqidrqtext);

            // The count of 1 matches the single element in the list.
            return new StatusMessage(tmp1, 1);
        }
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No pre-validation condition is evaluated; false is returned.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }

    }
}

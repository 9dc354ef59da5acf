/*
 * Runs one negotiation-phase check. The tester sends four SRQ packets with random request values
 * and two packets with SRQ_Prop values taken from getUnsupportedSRQPropPacketLists against the
 * supported-prop list, then grades how the BSUT replies to each. ExecuteTestcase builds the six
 * packets, runs the capture and stores one QIvalidationhelper holding the captured messages.
 * ValidateTest passes that helper to ValidateSubTest, which walks the packets in send order and
 * records four sub-results. The fields carry state between the two phases, so ExecuteTestcase must
 * run before ValidateTest on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    /// <summary>
    /// Test Case ID                : TEST_PTX_CPX_NEG_S08_SRP_007
    /// Test Case Name              : Negotiation Phase → Unrecognized SRQ and SRQ_Prop Packets → SRQ Variation 3
    /// Refer to section number     : 9.8.3.1, 9.8.3.2
    /// Test Purpose: To verify the BSUT behave and respond to Erroneous SRQ packets and Unrecognized and Erroneous SRQ_Prop packets
    /// </summary>
    class TEST_PTX_CPX_NEG_S08_SRP_007 : TCExecutionAbstract
    {
        /// <summary>
        /// Request bytes for the four SRQ packets. They are filled in ExecuteTestcase and reused in
        /// ValidateSubTest as lookup keys at indices 0 to 3. Both methods index it directly, so it
        /// must hold at least four entries.
        /// </summary>
        List<byte> randomSrqReservedHeaders = new List<byte>();
        /// <summary>
        /// Request bytes for the two SRQ_Prop packets, read at indices 0 and 1 in both methods.
        /// ExecuteTestcase only uses them after confirming the list holds more than one entry.
        /// </summary>
        List<byte> randomSrqPropHeaders = new List<byte>();
        /// <summary>
        /// Set when ExecuteTestcase blocks the test because too few SRQ_Prop values came back.
        /// ValidateTest then skips grading, so the Blocked result and its description stay as
        /// written.
        /// </summary>
        bool isprevalidationfail = false;
        /// <summary>
        /// Builds the packet list, runs the capture and stores the captured messages for
        /// ValidateTest. The pass or fail verdict is not decided here; ValidateSubTest writes it
        /// into the result objects later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool blnRetVal = false;
            // start service
            ObjComm.Start_Service(testCase.TestId);
            // The supported SRQ_Prop list is passed to the helper so that the two values it
            // returns are drawn against it.
            List<string> sprops = QIHelper.supportedSRQProps;

            // Asks for two values; the check below decides whether enough came back to build the
            // SRQ_Prop half of the sequence.
            randomSrqPropHeaders = ObjComm.objhelper.getUnsupportedSRQPropPacketLists(sprops, 2);

            // Requires at least two entries because indices 0 and 1 are read below and again
            // during validation. With zero or one entry the test is marked Blocked and nothing is
            // sent.
            if (randomSrqPropHeaders.Count > 1)
            {
                // Flat byte list of six four-byte packets, 24 bytes in all: the four SRQ packets
                // first, then the two SRQ_Prop packets. ValidateSubTest expects them in this
                // order.
                List<byte> srqheaders = new List<byte>();

                // Four random request values. Their order here fixes which captured packet
                // ValidateSubTest looks up as the second through fifth message.
                randomSrqReservedHeaders = ObjComm.objhelper.getRandomSrqRequest(4, true);

                // Each pass appends one packet: header 0x20, length 0x02, the chosen request byte,
                // then one random data byte. For example, a request byte of 0x10 with random byte
                // 0x3C gives 20 02 10 3C.
                for (int i = 0; i < 4; i++)
                {
                    srqheaders.Add(0x20); // header
                    srqheaders.Add(0x02); // length
                    srqheaders.Add(randomSrqReservedHeaders[i]);
                    // Random.Next(0, 255) excludes its upper bound, so the data byte lies in 0 to
                    // 254 and the cast to byte cannot overflow.
                    srqheaders.Add((byte)(FWAppObj.FWHost.randomWithSeed.Next(0, 255)));
                }

                // Appends the two SRQ_Prop packets after the four SRQ packets, using the same
                // four-byte layout.
                for (int i = 0; i < 2; i++)
                {
                    srqheaders.Add(0x20); // header
                    srqheaders.Add(0x02); // length
                    srqheaders.Add(randomSrqPropHeaders[i]);
                    srqheaders.Add((byte)(FWAppObj.FWHost.randomWithSeed.Next(0, 255)));
                }

                // The capture runs only for a selected test. Otherwise no QIvalidationhelper is
                // added, and ValidateTest later reports that messages could not be captured.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    // Starts the run with the 24-byte list. The literal 6 equals the number of
                    // four-byte packets built above.
                    ObjComm.StartTestCase_V_1_3(REPACKVAL.ILM_8Max, CoilType.CurrentCalibrationCoil, SectionID.DCN, false, true, srqheaders, true, 6, true, 0, false, false, -1);

                    // Issues Unselect for the test coil and then Select for the current
                    // calibration coil, in that order, before waiting for traffic.
                    ObjComm.Pol_UserInteractions(TestAction.Unselect, CoilType.TestCoil, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.Select, CoilType.CurrentCalibrationCoil, true, true, false);
                    // Waits for the tester traffic described by AddStatusMsgs. Its status text
                    // prompts the operator until the expected Specific_Request messages are seen.
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    // Stores the captured messages as one helper. ValidateTest reads only index 0
                    // of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
                }
            }
            else
            {
                // Blocked rather than failed, because the BSUT could not supply the two SRQ_Prop
                // values needed to build the sequence.
                testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                testCase.TestResultObject.UpdateTestDesc("BSUT does not supports atleast 2 SRQ/Prop packets");
                // Makes ValidateTest skip grading, so this Blocked result is kept.
                isprevalidationfail = true;
            }
            // Stop Service
            ObjComm.Stop_Service(testCase.TestId);

            return blnRetVal;

        }

        /// <summary>
        /// Decides the outcome from the stored capture, unless execution already blocked the test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool blnRetVal = false;
            if (!isprevalidationfail)
            {
                // An empty list means ExecuteTestcase never stored a capture, for example when the
                // test was not selected. The test is then blocked with a setup hint instead of
                // being graded.
                if (qIvalidationhelpers.Count > 0)
                {
                    // Grades only the first stored capture; the returned flag is passed back from
                    // here unchanged.
                    blnRetVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    // Reapplies the overall result that ValidateSubTest left on the result object.
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Blocked);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
                }
            }
            return blnRetVal;
        }

        /// <summary>
        /// Grades the capture as four numbered sub-results: the negotiation precondition, the
        /// packet sequence, the inserted packets and the BSUT responses. Each packet is looked up
        /// by the request byte chosen during execution, in send order. The first missing packet
        /// stops the walk and blocks the sequence checks.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool blnRetVal = false;


            try
            {


                // The number passed with each sub-result (1 to 4) numbers it within the report, in
                // the same order they are added at the end.
                QITestResult preconditionTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Negotiation Phase", 1);
                QITestResult PacketTestSRQ = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the packet sequence", 2);

                // Shared by all six inserted packets. Each packet overwrites its result and
                // description, so the last packet reached decides the recorded outcome.
                QITestResult PacketTest_S1_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the inserted packets ", 3);
                // Also shared by all six responses. An Error response sets PASS; a Caps, Carry_PT
                // or Negotiation_8_7 response sets FAIL; any other response type leaves the
                // previous value in place.
                QITestResult PacketTest_1S_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Responses of the inserted packets ", 4);

                // Selects the Phase_1 messages containing Specific_Request packets. If none exist,
                // only the precondition is reported, as Blocked.
                QIPhaseControl maxPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Phase_1, MsgType.Specific_Request);
                if (maxPhase != null)
                {
                    preconditionTest.UpdateTestResult(TestResult.PASS);

                    QIMsg FIRST_SRQ_S1 = null;
                    QIMsg SECOND_SRQ_S1 = null;
                    QIMsg THIRD_SRQ_S1 = null;
                    QIMsg FOURTH_SRQ_S1 = null;
                    QIMsg FIFTH_SRQ_S1 = null;
                    QIMsg SIXTH_SRQ_S1 = null;
                    QIMsg SEVENTH_SRQ_S1 = null;

                    // Acts only as a gate: if this lookup with 2 finds nothing, the whole sequence
                    // is treated as not sent.
                    FIRST_SRQ_S1 = ObjComm.objhelper.GetExpectedQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, 2);
                    if (FIRST_SRQ_S1 != null)
                    {
                        // Finds the last Specific_Request whose SRQ_Reserved field equals the
                        // first chosen request byte. The type check below guards against a
                        // different message type coming back.
                        SECOND_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqReservedHeaders[0]);
                        if (SECOND_SRQ_S1 != null && SECOND_SRQ_S1.msgType == MsgType.Specific_Request)
                        {
                            // The decoded field is read again from the found packet, so the range
                            // check grades what was actually sent on the wire.
                            QIMsgElement srqReserved = ObjComm.objhelper.GetQIdecodedElement(SECOND_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                            // Request values below 7 or above 239 mark the inserted-packet check
                            // Blocked rather than failed, since the tester sent an out-of-range
                            // packet. For example, 0x05 (5) is Blocked and 0x80 (128) passes.
                            if ((srqReserved.DecodedVal < 7) || (srqReserved.DecodedVal > 239))
                            {
                                PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                            }
                            else
                            {
                                PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                            }
                            

                            // ToString("X") prints uppercase hex without leading zeros, so a value
                            // of 10 appears as 0xA.
                            PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(SECOND_SRQ_S1.dStartTime));

                            // Searches the whole capture, not only the Phase_1 subset, for the
                            // message that answers this packet.
                            QIMsg objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SECOND_SRQ_S1);

                            // A missing response blocks the response check with a setup hint, but
                            // the walk continues to the next packet.
                            if (objresponse != null)
                            {
                                if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                    PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                    PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);

                                PacketTest_1S_2.UpdateTestDesc("Response for SRQ_1 packet is " + objresponse.msgType);
                            }
                            else
                            {
                                PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_1 packet, verify the setup and rerun");
                            }

                            // Same lookup for the second chosen request byte. If it is not found,
                            // every later packet is skipped and the sequence is marked Blocked.
                            THIRD_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqReservedHeaders[1]);
                            if (THIRD_SRQ_S1 != null && THIRD_SRQ_S1.msgType == MsgType.Specific_Request)
                            {
                                srqReserved = ObjComm.objhelper.GetQIdecodedElement(THIRD_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                                if ((srqReserved.DecodedVal < 7) || (srqReserved.DecodedVal > 239))
                                {
                                    PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                }
                                else
                                {
                                    PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                                }
                                PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(THIRD_SRQ_S1.dStartTime));

                                objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, THIRD_SRQ_S1);

                                if (objresponse != null)
                                {
                                    if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                        PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                    else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                        PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);
                                    PacketTest_1S_2.UpdateTestDesc("Response for SRQ_2 packet is " + objresponse.msgType);
                                    // Packet index and timing for the response check are mapped
                                    // only for this packet. Later responses change the result and
                                    // description but not this mapping.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PacketTest_1S_2, objresponse.GlobalPktIndex, objresponse.dStartTime, objresponse.dStopTime);
                                }
                                else
                                {
                                    PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                    PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_2 packet, verify the setup and rerun");
                                }


                                // Third SRQ packet, handled exactly like the previous two.
                                FOURTH_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqReservedHeaders[2]);
                                if (FOURTH_SRQ_S1 != null && FOURTH_SRQ_S1.msgType == MsgType.Specific_Request)
                                {
                                    srqReserved = ObjComm.objhelper.GetQIdecodedElement(FOURTH_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                                    if ((srqReserved.DecodedVal < 7) || (srqReserved.DecodedVal > 239))
                                    {
                                        PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                    }
                                    else
                                    {
                                        PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                                    }
                                    PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(FOURTH_SRQ_S1.dStartTime));

                                    objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FOURTH_SRQ_S1);

                                    if (objresponse != null)
                                    {
                                        if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                            PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                        else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                            PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);
                                        PacketTest_1S_2.UpdateTestDesc("Response for SRQ_3 packet is " + objresponse.msgType);
                                    }
                                    else
                                    {
                                        PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                        PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_3 packet, verify the setup and rerun");
                                    }


                                    // Fourth and last SRQ packet in the first group of the
                                    // sequence.
                                    FIFTH_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqReservedHeaders[3]);
                                    if (FIFTH_SRQ_S1 != null && FIFTH_SRQ_S1.msgType == MsgType.Specific_Request)
                                    {
                                        srqReserved = ObjComm.objhelper.GetQIdecodedElement(FIFTH_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                                        if ((srqReserved.DecodedVal < 7) || (srqReserved.DecodedVal > 239))
                                        {
                                            PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                        }
                                        else
                                        {
                                            PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                                        }
                                        PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(FIFTH_SRQ_S1.dStartTime));

                                        objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, FIFTH_SRQ_S1);

                                        if (objresponse != null)
                                        {
                                            if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                                PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                            else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                                PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);
                                            PacketTest_1S_2.UpdateTestDesc("Response for SRQ_4 packet is " + objresponse.msgType);
                                        }
                                        else
                                        {
                                            PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                            PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_4 packet, verify the setup and rerun");
                                        }

                                        // First SRQ_Prop packet. It is still found through the
                                        // SRQ_Reserved field, keyed by the first SRQ_Prop byte
                                        // chosen during execution.
                                        SIXTH_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqPropHeaders[0]);
                                        if (SIXTH_SRQ_S1 != null && SIXTH_SRQ_S1.msgType == MsgType.Specific_Request)
                                        {
                                            srqReserved = ObjComm.objhelper.GetQIdecodedElement(SIXTH_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                                            // SRQ_Prop packets use the range the SRQ packets
                                            // exclude: 240 to 255 passes. For example, 0xF3 (243)
                                            // passes and 0x80 (128) is Blocked.
                                            if (srqReserved.DecodedVal >= 240 && srqReserved.DecodedVal <= 255)
                                                PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                                            else
                                                PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);


                                            PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(SIXTH_SRQ_S1.dStartTime));

                                            objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SIXTH_SRQ_S1);

                                            if (objresponse != null)
                                            {
                                                if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                                    PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                                else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                                    PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);
                                                PacketTest_1S_2.UpdateTestDesc("Response for SRQ_5 packet is " + objresponse.msgType);
                                            }
                                            else
                                            {
                                                PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                                PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_5 packet, verify the setup and rerun");
                                            }


                                            // Last packet in the sequence; only here can the
                                            // sequence check pass.
                                            SEVENTH_SRQ_S1 = ObjComm.objhelper.GetExpectedLastQIMessage(maxPhase.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.SRQ_Reserved, randomSrqPropHeaders[1]);
                                            if (SEVENTH_SRQ_S1 != null && SEVENTH_SRQ_S1.msgType == MsgType.Specific_Request)
                                            {
                                                srqReserved = ObjComm.objhelper.GetQIdecodedElement(SEVENTH_SRQ_S1.iMsgElements, MsgDecodedEnum.SRQ_Reserved);
                                                // An in-range final packet passes both the sequence
                                                // check and the inserted-packet check. It also ties
                                                // both results to this packet's index and timing.
                                                if (srqReserved.DecodedVal >= 240 && srqReserved.DecodedVal <= 255)
                                                {
                                                    PacketTest_S1_2.UpdateTestResult(TestResult.PASS);
                                                    PacketTestSRQ.UpdateTestResult(TestResult.PASS);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PacketTestSRQ, SEVENTH_SRQ_S1.GlobalPktIndex, SEVENTH_SRQ_S1.dStartTime, SEVENTH_SRQ_S1.dStopTime);
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(PacketTest_S1_2, SEVENTH_SRQ_S1.GlobalPktIndex, SEVENTH_SRQ_S1.dStartTime, SEVENTH_SRQ_S1.dStopTime);
                                                }
                                                else
                                                    PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                                PacketTest_S1_2.UpdateTestDesc("Tester sent SRQ data packet with request field as 0x" + srqReserved.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(SEVENTH_SRQ_S1.dStartTime));

                                                objresponse = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SEVENTH_SRQ_S1);

                                                if (objresponse != null)
                                                {
                                                    if (objresponse.msgType == MsgType.Negotiation_8_Error)
                                                        PacketTest_1S_2.UpdateTestResult(TestResult.PASS);
                                                    else if (objresponse.msgType == MsgType.Negotiation_8_1_Caps || objresponse.msgType == MsgType.Negotiation_8_2_Carry_PT || objresponse.msgType == MsgType.Negotiation_8_7)
                                                        PacketTest_1S_2.UpdateTestResult(TestResult.FAIL);
                                                    PacketTest_1S_2.UpdateTestDesc("Response for SRQ_6 packet is " + objresponse.msgType);
                                                }
                                                else
                                                {
                                                    PacketTest_1S_2.UpdateTestResult(TestResult.Blocked);
                                                    PacketTest_1S_2.UpdateTestDesc("No response was generated for SRQ_6 packet, verify the setup and rerun");
                                                }
                                            }
                                            else
                                            {
                                                // The final packet was not found, so the sequence is
                                                // incomplete and both sequence checks are blocked.
                                                PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                                PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                                                PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the first SRQ_Prop packet is missing;
                                            // the same blocking applies at every earlier level of
                                            // the nesting.
                                            PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                                            PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                            PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                        }
                                    }
                                    else
                                    {
                                        PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                                        PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                        PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                    }
                                }
                                else
                                {
                                    PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                                    PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                    PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                                }
                            }
                            else
                            {
                                PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                                PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                                PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                            }
                        }
                        else
                        {
                            PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                            PacketTest_S1_2.UpdateTestResult(TestResult.Blocked);
                            PacketTest_S1_2.UpdateTestDesc("Tester unable to send sequence of messages, Verify the setup and rerun");
                        }
                    }
                    else
                    {
                        // The gate lookup failed, so only the sequence check carries a
                        // description; the inserted-packet and response checks fall to the
                        // defaulting below.
                        PacketTestSRQ.UpdateTestResult(TestResult.Blocked);
                        PacketTestSRQ.UpdateTestDesc("Tester unable to send SRQ/rpr packet, Verify the setup and rerun.");
                    }

                    // Any sub-result still NotTested after the walk is reported as Blocked, so the
                    // report never shows an ungraded step.
                    if (preconditionTest.TestResult == TestResult.NotTested)
                        preconditionTest.TestResult = TestResult.Blocked;
                    if (PacketTestSRQ.TestResult == TestResult.NotTested)
                        PacketTestSRQ.TestResult = TestResult.Blocked;

                    if (PacketTest_S1_2.TestResult == TestResult.NotTested)
                        PacketTest_S1_2.TestResult = TestResult.Blocked;
                    if (PacketTest_1S_2.TestResult == TestResult.NotTested)
                        PacketTest_1S_2.TestResult = TestResult.Blocked;

                    // Sub-results are added in their numbered order: precondition, sequence,
                    // inserted packets, responses.
                    qITest.AddTest(preconditionTest);
                    // test cases for sub tests

                    qITest.AddTest(PacketTestSRQ);
                    qITest.AddTest(PacketTest_S1_2);
                    qITest.AddTest(PacketTest_1S_2);
                }
                else
                {
                    // Without Phase_1 Specific_Request messages no packet can be checked, so only
                    // the precondition is reported.
                    preconditionTest.UpdateTestResult(TestResult.Blocked);
                    preconditionTest.UpdateTestDesc("BSUT could not able to enter into Negotiation phase with expected messages, Verify the setup and rerun.");
                    qITest.AddTest(preconditionTest);
                }


            }
            catch (Exception ex)
            {
                // An exception is logged and not rethrown. Sub-results not yet added to qITest are
                // lost, and the returned flag is unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugAssert, testCase.TestId + " --> ValidateTest()" + ex);
            }


            return blnRetVal;
        }

        /// <summary>
        /// Method to add custom Tester messages.
        /// </summary>
        /// <returns></returns>

        public StatusMessage AddStatusMsgs()
        {
            // Describes the traffic waitforvalidMsgs waits for: one Specific_Request element, plus
            // the status text shown to the operator before and after it arrives.
            List<StatusMessageElement> smeCustMsges = new List<StatusMessageElement>();
            StatusMessageElement sMessages = new StatusMessageElement(MsgType.Specific_Request, false, 1, MsgDecodedEnum.NONE);
            sMessages.strReceivedExpData = "Tester sent sequence of SRQ data packets.";
            // Shown while the expected packets have not yet been seen, prompting the operator to
            // reposition the coil.
            sMessages.strNotreceivedExpData = "Tester yet to send sequence of SRQ data packets, please adjust the coil!";
            smeCustMsges.Add(sMessages);
            // Wraps the single element; ExecuteTestcase passes this object straight to
            // waitforvalidMsgs.
            return new StatusMessage(smeCustMsges);
        }

        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Performs no pre-validation check of its own and returns false.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

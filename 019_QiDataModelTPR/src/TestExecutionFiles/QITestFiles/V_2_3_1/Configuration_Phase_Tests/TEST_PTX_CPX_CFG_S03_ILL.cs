/*
 * Runs one illegal-packet test in the Configuration phase on a TPR_1A coil, then checks how the
 * transmitter responds to that packet. ExecuteTestcase first calls
 * illegalMsgAndPacketConfigurationBasedOnEnum with the sub-test ID. That call builds the packet
 * bytes and sets the expectation fields that AddStatusMsgs and ValidateSubTest read later. The
 * packet is sent, the operator is prompted twice, and the captured messages are stored as one
 * validation helper. ValidateTest passes that helper to ValidateSubTest. ValidateSubTest finds the
 * illegal packet between the Executing and Test_Stop markers, checks its content, and then
 * measures termination time, restart time and coil voltage after it.
 */
using AppFrameWork;
using TelroTra;
using JSONMapperEngine;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    /// <summary>
    /// One test class serves every sub-test of this test ID. The per-run fields below are
    /// overwritten on each configuration call, so the instance can be reused across runs.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S03_ILL : TCExecutionAbstract
    {
        /// <summary>
        /// When non-empty, this text replaces the enum description of illegalPktType in the itest1
        /// descriptions. Only cases 45–48 set it, to "Reserved".
        /// </summary>
        private string reservedPacketName = "";
        /// <summary>
        /// Expected decoded value of the element named by expectedDecodedEnum. When set,
        /// ValidateSubTest compares it before paramVal. For example, case 7 expects 49.
        /// </summary>
        private double? DecodedVal = null;
        /// <summary>
        /// Expected raw parameter of the decoded element. UpdateResultIncaseOfNoDetach also
        /// receives it, with -1 when null. Sub-tests 29 and 30 pass it to ValidateWpidPacket, where
        /// .Value is read without a null check.
        /// </summary>
        private int? paramVal = null;
        /// <summary>
        /// Packet type the tester injects. It is usually taken from the first byte of the built
        /// data; cases 21 and 45–48 set it directly. It drives the packet search, the status
        /// prompt, and the Identification special case.
        /// </summary>
        private MsgType illegalPktType;
        /// <summary>
        /// Decoded element to look for in the illegal packet. When null, the no-detach check falls
        /// back to IllegalPacketOrTestModeExit, and itest1 only records that the packet was sent.
        /// </summary>
        private MsgDecodedEnum? expectedDecodedEnum = null;
        /// <summary>
        /// Manufacturer code written into the case 37 Identification packet. VerifyManufacturerCode
        /// later checks the captured packet against it.
        /// </summary>
        private UInt32 mancode;
        public TEST_PTX_CPX_CFG_S03_ILL()
        {

        }
        /// <summary>
        /// No preparation is needed before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Validation is never blocked before it starts.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// The sub-test is started and captured only when its result object is selected. The
        /// service is stopped in either case.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool teststarted = false;
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> message = illegalMsgAndPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                // Sends the built packet bytes in the Configuration phase on a TPR_1A coil. The
                // other flag and count arguments are passed exactly as given.
                ObjComm.StartTestCase_V_1_3(6, CoilType.TPR_1A,
                    SectionID.Configuration_Phase, false, true, message,
                    false, -1, true);

                // The operator is asked first to remove and reposition the receiver, then to
                // replace it for a parallel test. Both prompts use the same coil and flags.
                ObjComm.Pol_UserInteractions(TestAction.RemoveandReposition,
                    CoilType.TPR_1A,
                    true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.ReplacewithParallelTest,
                    CoilType.TPR_1A,
                    true, true, false);

                // Waits for the capture to complete, using the one-entry status prompt built from
                // illegalPktType.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only the first helper is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());

            return teststarted;
        }

        /// <summary>
        /// If nothing was captured, the whole test becomes NoResult and no sub-results are built.
        /// </summary>
        public override bool ValidateTest()
        {
            bool baseres = false;
            if (qIvalidationhelpers.Count > 0)
            {
                baseres = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult after ValidateSubTest has
                // added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NoResult);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return baseres;
        }

        /// <summary>
        /// Produces five sub-results. They cover the illegal packet content, the Ext bit in the
        /// preceding Identification, t_terminate, tRestart_Fixed, and the coil voltage
        /// peak-to-peak. The search window runs from the Executing status (or the config message
        /// just before it) up to Test_Stop. Any exception is logged, and whatever sub-results were
        /// already added stay in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool baseres = false;
            try
            {
                // Picks the name used in itest1 text: the reserved label if one was set, otherwise
                // the description of illegalPktType.
                string reservedPacketNameToLog = string.IsNullOrEmpty(reservedPacketName) ? EnumHelper.GetEnumDescription(illegalPktType, true) : reservedPacketName;
                var itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(illegalPktType, true)
                    + " packet", 1);
                var itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                var itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure "
                    + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true),
                    3);
                var itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify "
                    + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.tRestart_Fixed, true),
                    4);

                var itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify "
                    + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.CoilVoltage_MinMax_pkpk, true),
                    5);

                List<QIMsg> datapkts = new List<QIMsg>();
                // True only when the injected type is Identification. Case 37 produces that type
                // by writing Identification as the first byte.
                bool IsReservedIllegalPkt = illegalPktType == MsgType.Identification;
                QIMsg filllegalpacket = null;
                // The Executing status is required. If it is missing, the capture is reported as
                // incomplete.
                var assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FW_TestStatus && x.testStatus == TestStatus.Executing);
                if (assert_ExeStart == null)
                {
                    qITest.UpdateTestResult(TestResult.NoResult);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    return baseres;
                }
                // Without a Test_Stop status, the last captured message closes the window.
                var assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.FW_TestStatus && x.testStatus == TestStatus.Test_Stop);
                if (assert_testStop == null)
                    assert_testStop = qIvalidationhelper.allmgs.Last();


                // A FW_TestConfig message sitting at exactly one index before Executing pulls the
                // window start back to include it.
                var previousMsg = (QIMsg)qIvalidationhelper.allmgs.Find(x => (int)x.msgType == (int)MsgType.FW_TestConfig && x.iMsgInd == assert_ExeStart.iMsgInd - 1);

                int startInd = assert_ExeStart.iMsgInd;
                if (previousMsg != null) startInd = previousMsg.iMsgInd;

                // The window is half-open: messages at startInd are included and the stop message
                // is not. For example, startInd 40 and stop index 90 keep indices 40 to 89.
                var varrest_Qimsg = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);

                List<List<QIMsg>> FWImpactedQIMessages = ObjComm.objhelper.GetAttachToShutdownGroups(varrest_Qimsg);

                // The bool it returns is read as the detach outcome. A false value fails the
                // timing sub-results through UpdateInconclusiveResultNonDetach. In that path only
                // itest3–5 are added, and the method returns before the packet is checked.
                var detachFailure = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper,
                    illegalPktType, out bool multilegalPktFound, expectedDecodedEnum ?? MsgDecodedEnum.IllegalPacketOrTestModeExit, paramVal ?? -1);

                if (detachFailure == false)
                {
                    UpdateInconclusiveResultNonDetach(itest3, itest4, itest5);
                    qITest.AddTest(itest3, true);
                    qITest.AddTest(itest4, true);
                    qITest.AddTest(itest5, true);
                    return false;
                }
                // When more than one illegal packet is reported, the timing sub-results are marked
                // NoResult and added now. Validation still goes on to check the packet.
                if (multilegalPktFound)
                {
                    UpdateInconclusiveResult(qITest, itest3, itest4, itest5);
                }

                List<List<QIMsg>> fwiassertedqiMsgs = new List<List<QIMsg>>();
                // Keeps only groups that lie strictly inside the window. A group that starts at
                // the Executing index or ends at the stop index is dropped.
                foreach (var qimsgs in FWImpactedQIMessages)
                {
                    if (qimsgs.First().iMsgInd > assert_ExeStart.iMsgInd
                        && qimsgs.Last().iMsgInd < assert_testStop.iMsgInd)
                        fwiassertedqiMsgs.Add(qimsgs);
                }

                if (fwiassertedqiMsgs == null || fwiassertedqiMsgs.Count == 0)
                {
                    baseres = UpdateInconclusiveResult(qITest, itest3, itest4, itest5);
                }
                else
                {
                    QIMsg Illegal_pkt = null;

                    // Only groups that contain an Identification packet are searched. The first
                    // group that yields a match ends the loop, so filllegalpacket stays the
                    // Identification packet of that same group.
                    foreach (var msgs in fwiassertedqiMsgs)
                    {
                        filllegalpacket = msgs.Find(x => x.msgType == MsgType.Identification);
                        if (filllegalpacket != null)
                        {
                            if (illegalPktType == MsgType.Signal_Strength)
                            {
                                // The Signal_Strength type is accepted only when the group holds
                                // exactly two such packets, and then the later one is taken. A
                                // group with one or three yields nothing.
                                if (msgs.FindAll(x => x.msgType == MsgType.Signal_Strength).Count == 2)
                                    Illegal_pkt = msgs.FindLast(x => x.msgType == illegalPktType);
                            }
                            else if (illegalPktType == MsgType.Identification)
                            {
                                // The same two-packet rule applies to Identification: the second
                                // Identification in the group is taken as the injected one.
                                var cnt = msgs.FindAll(x => x.msgType == MsgType.Identification);
                                if (cnt != null && cnt.Count == 2)
                                    Illegal_pkt = msgs.FindLast(x => x.msgType == illegalPktType);
                            }
                            else
                                Illegal_pkt = msgs.Find(x => x.msgType == illegalPktType);
                            if (Illegal_pkt != null)
                            {
                                break;
                            }
                        }


                    }
                    // Second pass. If no group matched the expected type, the first packet whose
                    // numeric type equals 0x0F000000 + 2 is accepted, again only in groups that
                    // contain an Identification.
                    if (Illegal_pkt == null)
                    {
                        foreach (var msgs in fwiassertedqiMsgs)
                        {
                            filllegalpacket = msgs.Find(x => x.msgType == MsgType.Identification);
                            if (filllegalpacket != null)
                            {
                                Illegal_pkt = msgs.Find(x => (int)x.msgType == 0x0F000000 + 2);
                                if (Illegal_pkt != null)
                                {
                                    break;
                                }
                            }


                        }
                    }

                    if (Illegal_pkt == null)
                    {
                        baseres = UpdateInconclusiveResult(qITest, itest3, itest4, itest5);
                    }
                    else
                    {
                        // Identification case. The injected packet is checked, along with its
                        // manufacturer code against mancode. itest2 checks the message just before
                        // it, but only if that message is also an Identification. Otherwise itest2
                        // is added without a verification.
                        if (IsReservedIllegalPkt)
                        {
                            itest1.UpdateTestDesc("Tester sent " + EnumHelper.GetEnumDescription(illegalPktType, true)
                             + $" data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS)}");
                            ObjComm.objhelper.VerifyIdentificationPacket(itest1, Illegal_pkt, -1, 3, 1, 0);
                            ObjComm.objhelper.VerifyManufacturerCode(itest1, mancode, Illegal_pkt);
                            var filltermPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, Illegal_pkt);
                            if (filltermPkt?.msgType == MsgType.Identification)
                            {
                                ObjComm.objhelper.VerifyIdentificationPacket(itest2, filltermPkt, 1);
                            }
                            qITest.AddTest(itest1, true);
                            qITest.AddTest(itest2, true);
                        }
                        else
                        {
                            // result starts true, so a sub-test with no expectation fields passes
                            // as soon as the packet is found.
                            bool result = true;
                            if (expectedDecodedEnum != null)
                            {
                                var ele = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);
                                // Sub-tests 29 and 30 use ValidateWpidPacket, not the plain
                                // comparisons below. Both of them set paramVal to 0x238EA1.
                                int res = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                                if (ele != null)
                                {
                                    if (res == 29 || res == 30)
                                    {
                                        result = ObjComm.objhelper.ValidateWpidPacket(itest1, Illegal_pkt, ele, paramVal.Value);
                                    }
                                    else if (DecodedVal != null)
                                    {
                                        // Exact double comparison of the decoded value. For
                                        // example, DecodedVal 49 against a decoded 48 gives false,
                                        // and ", expected decoded value 49" is appended to the
                                        // text.
                                        result = ele.DecodedVal == DecodedVal.Value;
                                        itest1.UpdateTestDesc("Tester sent " + reservedPacketNameToLog + " data packet with payload 0x"
                                        + ele.ParamValue.ToString("X") + (result ? "" : $", expected decoded value {(int)DecodedVal.Value}")
                                        + $" at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS)}");
                                    }
                                    else if (paramVal != null)
                                    {
                                        // Raw parameter comparison. For example, case 4 expects
                                        // 0x63; a payload of 0x62 produces "payload 0x62, expected
                                        // 0x63".
                                        result = ele.ParamValue == paramVal.Value;
                                        itest1.UpdateTestDesc($"Tester sent {reservedPacketNameToLog} data packet with payload 0x{ele.ParamValue:X}" + (result ? $"" : $", expected 0x{paramVal:X}" ) + $" at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS)}");
                                    }
                                    else
                                    {
                                        itest1.UpdateTestDesc("Tester sent " + reservedPacketNameToLog + " packet" + 
                                            $" at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS)}");
                                    }
                                }
                                else
                                {
                                    result = false;
                                    itest1.UpdateTestDesc($"Tester sent {reservedPacketNameToLog} packet but could not find the expected element {expectedDecodedEnum}");
                                }
                            }
                            else
                            {
                                itest1.UpdateTestDesc("Tester sent " + reservedPacketNameToLog + " packet" + 
                                    $" at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS)}");
                            }

                            // A mismatch or a missing element is reported as NoResult, not FAIL.
                            if (result)
                                itest1.UpdateTestResult(TestResult.PASS);
                            else
                                itest1.UpdateTestResult(TestResult.NoResult);
                            // Ties itest1 to the packet's global index and start/stop times.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            qITest.AddTest(itest1, true);

                            // itest2 always verifies the Identification packet found in the
                            // matched group, not the message just before the illegal packet.
                            ObjComm.objhelper.VerifyIdentificationPacket(itest2, filllegalpacket, 1);
                            qITest.AddTest(itest2, true);
                        }

                        // A coil voltage peak-to-peak record after the illegal packet is the
                        // preferred reference for the timing checks. A ShutdownQuorum message
                        // after it is the fallback reference.
                        var CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.CoilVoltage_MinMax_pkpk && x.dStartTime > Illegal_pkt.dStartTime);
                        var Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.ShutdownQuorum && x.dStartTime > Illegal_pkt.dStartTime);

                        if (CoilVtgpkpk != null)
                        {
                            // The next Signal_Strength after the reference may be null. It is
                            // passed as it is to VerifyVrectMax.
                            QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > CoilVtgpkpk.dStartTime);

                            ObjComm.objhelper.GetT_terminatefromCoilVtg(itest3, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                            // tmax and min are produced here but are not read afterward.
                            ObjComm.objhelper.Validate_t_restart_after_illegal(itest4, qIvalidationhelper, CoilVtgpkpk, out double tmax,
                                testCase.m_MeasurementObj, false);

                            ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest5, msg, out double min, CoilVtgpkpk,
                                MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19, 0.011);
                        }
                        else
                        {
                            if (Shutdownafterillegal != null)
                            {
                                QIMsg msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Shutdownafterillegal.dStartTime);
                                ObjComm.objhelper.GetT_terminate(itest3, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);
                                ObjComm.objhelper.Validate_t_restart_after_illegal(itest4, qIvalidationhelper, Shutdownafterillegal, out double tmax,
                                    testCase.m_MeasurementObj, false);

                                ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest5, msg, out double min, Shutdownafterillegal,
                                    MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19, 0.011);
                            }
                            else
                            {
                                // Neither reference was found after the packet, so the transmitter
                                // is treated as not having removed power.
                                UpdateInconclusiveResultNonDetach(itest3, itest4, itest5);
                            }
                        }
                    }
                }
                // Reached on every path that finds the Executing status and the detach check
                // passes. Paths that called UpdateInconclusiveResult have already added itest3–5
                // once before this point.
                qITest.AddTest(itest3, true);
                qITest.AddTest(itest4, true);
                qITest.AddTest(itest5, true);
            }
            catch (Exception ex)
            {
                // The exception is only logged. baseres keeps its current value, and any
                // sub-results added before the throw remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return baseres;
        }

        /// <summary>
        /// Marks all three timing sub-results NoResult because no illegal packet was located, and
        /// adds them to the parent. Always returns false, which callers store in baseres.
        /// </summary>
        private static bool UpdateInconclusiveResult(QITestResult qITest, QITestResult itest3, QITestResult itest4, QITestResult itest5)
        {
            itest3.UpdateTestDesc("No Illegal packet found, unable to measure tterminate",
                                  -1);
            itest3.UpdateTestResult(TestResult.NoResult);
            itest4.UpdateTestDesc("No Illegal packet found, unable to measure trestart_after_illegal",
                                  -1);
            itest4.UpdateTestResult(TestResult.NoResult);
            itest5.UpdateTestDesc("No Illegal packet found, unable to measure VRECT",
                                  -1);
            itest5.UpdateTestResult(TestResult.NoResult);
            qITest.AddTest(itest3, true);
            qITest.AddTest(itest4, true);
            qITest.AddTest(itest5, true);
            return false;
        }

        /// <summary>
        /// Used when the transmitter did not detach. t_terminate is FAIL, and the restart and
        /// voltage checks are NoResult. Unlike UpdateInconclusiveResult, it does not add them; each
        /// caller adds them itself.
        /// </summary>
        private void UpdateInconclusiveResultNonDetach(QITestResult itest3,
           QITestResult itest4, QITestResult itest5
           )
        {
            itest3.UpdateTestDesc("PTx failed to detach," +
                                 $"unable to measure {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true)}",
                                 -1);
            itest3.UpdateTestResult(TestResult.FAIL);
            itest4.UpdateTestDesc("Unable to measure trestart_after_illegal" +
                                  " as PTx did not remove the power signal",
                                  -1);
            itest4.UpdateTestResult(TestResult.NoResult);

            itest5.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT",
                                                     -1);
            itest5.UpdateTestResult(TestResult.NoResult);
        }

        /// <summary>
        /// Builds the one-element prompt shown while waiting for capture. The texts report whether
        /// a packet of illegalPktType has been seen yet, and ask the operator to adjust the coil if
        /// it has not.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgs = new List<StatusMessageElement>();
            StatusMessageElement illegalmsg = new StatusMessageElement(illegalPktType, false, 1);
            illegalmsg.strReceivedExpData = "Tester sent " + EnumHelper.GetEnumDescription(illegalPktType, true) + " packet.";
            illegalmsg.strNotreceivedExpData = "Tester yet to " + EnumHelper.GetEnumDescription(illegalPktType, true) + " packet, please adjust the coil!";
            msgs.Add(illegalmsg);
            return new StatusMessage(msgs, 1);
        }

        /// <summary>
        /// Maps a sub-test ID to the bytes to send and fills the expectation fields. Most cases
        /// either build a packet from a header byte plus random payload, or take a predefined
        /// sequence from EnumDecodeV_1_3. Unless a case returns early, illegalPktType comes from
        /// the first byte. An ID with no case, or a thrown exception, yields an empty list.
        /// </summary>
        private List<byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            // These fields are reset on each call because the instance keeps state between runs.
            // Cases that do not set expectedDecodedEnum or paramVal leave them null.
            reservedPacketName = string.Empty;
            List<byte> data = new List<byte>();
            DecodedVal = null;
            expectedDecodedEnum = null;
            paramVal = null;
            try
            {
                switch (testCaseID)
                {
                    // Header-plus-random cases use a different number of random bytes for each
                    // header type. The counts follow the case list, for example 1 for Reserved_22,
                    // 2 for Not_defined_38, and 12 for Reserved_164.
                    case 1:
                        data.Add((byte)MsgType.Power_Control_Error);
                        data.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 2:
                        // Both fields hold 226. DecodedVal is checked first during validation, so
                        // paramVal here only feeds UpdateResultIncaseOfNoDetach.
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ErroranInvalidoperatingPoint__481);
                        expectedDecodedEnum = MsgDecodedEnum.Power_Control_Error;
                        DecodedVal = 226;
                        paramVal = (int)DecodedVal;
                        break;
                    case 3:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_Received_Communication_Error_511);
                        expectedDecodedEnum = MsgDecodedEnum.CommunicationsError;
                        DecodedVal = 0;
                        break;
                    case 4:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.framingerror_1122);
                        expectedDecodedEnum = MsgDecodedEnum.FramingError;
                        paramVal = 0x63;
                        break;
                    case 5:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_sent_notsupportedFullorReducedQes_1361);
                        expectedDecodedEnum = MsgDecodedEnum.FullorReducedQesNotSupported;
                        paramVal = 0x52;
                        break;
                    case 6:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.InvalidsupportedQestypeexceeded3WPID_1545);
                        paramVal = 10;
                        expectedDecodedEnum = MsgDecodedEnum.InvalidSupportedQesType;
                        break;
                    case 7:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.receivedareserved839UidFrom125to35_1840);
                        DecodedVal = 49;
                        expectedDecodedEnum = MsgDecodedEnum.Reserved;
                        break;
                    case 8:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReceivedProprietarycodeidentification_2303);
                        expectedDecodedEnum = MsgDecodedEnum.Reserved;
                        DecodedVal = 0;
                        break;
                    case 9:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.unrecognisedderatingmode_5630);
                        paramVal = 0xFF;
                        expectedDecodedEnum = MsgDecodedEnum.ReservedDeratingMode;
                        break;
                    case 10:
                        data.Add((byte)MsgType.Reserved_22);
                        data.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 11:
                        data.Add((byte)MsgType.Reserved_23);
                        data.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 12:
                        data.Add((byte)MsgType.Reserved_24);
                        data.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 13:
                        data.Add((byte)MsgType.Reserved_25);
                        data.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 14:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.received255Wpidpacketthownindqiv1_2_35_847);
                        DecodedVal = 1;
                        expectedDecodedEnum = MsgDecodedEnum.Reserved;
                        break;
                    case 15:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Qesincorrecttowardstowrds_833);
                        expectedDecodedEnum = MsgDecodedEnum.IllegalQesResponseBit;
                        DecodedVal = 57;
                        break;
                    case 16:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_senthidingreserveWPIDs);
                        DecodedVal = 16;
                        expectedDecodedEnum = MsgDecodedEnum.TestermodeOperationError;
                        break;
                    case 17:
                        data.Add((byte)MsgType.Not_defined_38);
                        data.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 18:
                        data.Add((byte)MsgType.Not_defined_39);
                        data.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 19:
                        data.Add((byte)MsgType.Not_defined_40);
                        data.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 20:
                        data.Add((byte)MsgType.Not_defined_41);
                        data.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 21:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DataStructurelenWPInWPIDqrydiffedindiffver_of_qiv1_3);
                        expectedDecodedEnum = MsgDecodedEnum.FramingError;
                        paramVal = 0x7463;
                        // Returns early, so the first byte of the predefined sequence does not
                        // override this packet type.
                        illegalPktType = MsgType._16_bit_Received_Power;//as this is already decoded
                        return data;
                    case 22:
                        data.Add((byte)MsgType.Not_defined_54);
                        data.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 23:
                        data.Add((byte)MsgType.Not_defined_55);
                        data.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 24:
                        data.Add((byte)MsgType.Not_defined_56);
                        data.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 25:
                        data.Add((byte)MsgType.Not_defined_70);
                        data.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 26:
                        data.Add((byte)MsgType.Reserved_71);
                        data.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 27:
                        data.Add((byte)MsgType.Not_defined_72);
                        data.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 28:
                        // Only bytes are set; illegalPktType comes from the first byte, and no
                        // decoded element is checked.
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Tester_Hostcontroller_send2Reserveddatapkt72andpkt80);
                        break;
                    // Cases 29 and 30 share an expected element and parameter. ValidateSubTest
                    // routes them to ValidateWpidPacket by sub-test ID.
                    case 29:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PTx_sent_allowedQs_after_receiving_255Wpidpackets);
                        expectedDecodedEnum = MsgDecodedEnum.WPIDResponseOrConfigurationFormatError;
                        paramVal = 0x238EA1;
                        break;
                    case 30:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ReceivedaReservedWPIDhostnondefined_1889);
                        expectedDecodedEnum = MsgDecodedEnum.WPIDResponseOrConfigurationFormatError;
                        paramVal = 0x238EA1;
                        break;
                    case 31:
                        data.Add((byte)MsgType.Reserved_86);
                        data.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 32:
                        data.Add((byte)MsgType.HostControllerFTM_Extended_Command);
                        data.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 33:
                        data.Add((byte)MsgType.HostControllerSTM_Extended_Command);
                        data.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 34:
                        data.Add((byte)MsgType.Reserved_102);
                        data.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 35:
                        data.Add((byte)MsgType.Reserved_103);
                        data.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 36:
                        data.Add((byte)MsgType.Reserved_104);
                        data.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 37:
                        // Identification header, then a request byte, then a random manufacturer
                        // code written high byte first. For example, code 0x1234 gives bytes 0x12
                        // and 0x34, followed by four random bytes.
                        data.Add((byte)MsgType.Identification);
                        data.Add((byte)SingleValueMessageType.ManufacturerCodeRequest);
                        mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                        data.Add((byte)((mancode >> 8) & 0xFF));
                        data.Add((byte)(mancode & 0xFF));
                        data.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 38:
                        data.Add((byte)MsgType.Reserved_118);
                        data.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 39:
                        data.Add((byte)MsgType.Reserved_119);
                        data.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 40:
                        data.Add((byte)MsgType.Reserved_120);
                        data.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 41:
                        data.Add((byte)MsgType.Reserved_132);
                        data.AddRange(ObjComm.objhelper.getrandomData(8));
                        break;
                    case 42:
                        data.Add((byte)MsgType.Reserved_164);
                        data.AddRange(ObjComm.objhelper.getrandomData(12));
                        break;
                    case 43:
                        // The predefined command is followed by a payload built for Control_Error.
                        // Case 44 does the same with Reserved_226.
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CommandwithpayloadlengthFFh);
                        data.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Control_Error));
                        break;
                    case 44:
                        data = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.comandwithanyofthereservedeventcodesin_indqiv1_3);
                        data.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Reserved_226));
                        break;
                    // Four sub-test IDs share this case, and each draws a random reserved type.
                    // The early return keeps illegalPktType set here and the "Reserved" label in
                    // place.
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                        MsgType reservedType = (ObjComm.objhelper.getRandomReservedPacket(1)).First();
                        illegalPktType = reservedType;
                        byte rmsg = (byte)reservedType;
                        data.Add(rmsg);
                        data.AddRange(ObjComm.objhelper.UpdatePayload(rmsg));
                        reservedPacketName = "Reserved";
                        return data;
                }

                // An empty result, for example from an ID with no matching case, leaves
                // illegalPktType unchanged from the previous run and is only logged.
                if (data != null && data.Count > 0)
                    illegalPktType = (MsgType)data[0];
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");

                return data;
            }
            catch (Exception ex)
            {
                // Any failure while building is logged, and an empty packet list is returned to
                // the caller.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.None, MethodBase.GetCurrentMethod().Name + ex.Message);
                return new List<byte>();
            }
        }
    }
}

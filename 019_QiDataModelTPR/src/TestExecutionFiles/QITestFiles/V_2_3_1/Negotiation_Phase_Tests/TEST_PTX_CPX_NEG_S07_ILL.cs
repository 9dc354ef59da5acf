/*
 * Runs and judges a negotiation-phase test in which the tester sends an illegal packet and the
 * transmitter's reaction is checked. ExecuteTestcase picks the packet bytes and the
 * packet-to-packet timing from the sub-test number. It then drives the tester through a capture
 * and stores the captured messages in a validation helper. ValidateTest passes that helper to
 * ValidateSubTest, which narrows the capture to the window between the firmware start and end
 * assertions. It then finds the illegal packet inside a group that also holds a Specific_Request
 * with packet type 4, and fills six numbered sub-results. The configuration method sets the shared
 * fields, so it must run before AddStatusMsgs and ValidateSubTest read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
using QiDataResultsModel;
using TestResult = AppFrameWork.TestResult;
using TestStatus = AppFrameWork.TestStatus;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Negotiation_Phase_Tests
{
    /// <summary>
    /// Each instance handles one sub-test at a time. The fields below are filled by the
    /// configuration method from the sub-test number and read later by the status message and
    /// validation code.
    /// </summary>
    internal class TEST_PTX_CPX_NEG_S07_ILL : TCExecutionAbstract
    {
        /// <summary>
        /// Message type taken from the first byte of the configured packet. The configuration
        /// method does not reset it, so an unknown sub-test number leaves the previous value in
        /// place.
        /// </summary>
        private MsgType illegalPktType;
        /// <summary>
        /// Long display name for illegalPktType, used in result descriptions and status texts;
        /// cleared to empty before each configuration.
        /// </summary>
        private string illegalpktname;
        /// <summary>
        /// Short form of the packet name used in sub-result titles and descriptions; cleared to
        /// empty before each configuration.
        /// </summary>
        private string pktshortname;
        /// <summary>
        /// Packet-to-packet timing sent to the tester before and, for sub-test 2, after the test
        /// starts.
        /// </summary>
        private int timing;
        /// <summary>
        /// Manufacturer code written into the ID packet of sub-test 20 and later compared against
        /// the captured packet.
        /// </summary>
        private uint mancode;
        /// <summary>
        /// When set, the decoded element the illegal packet must carry for sub-result 1; only
        /// sub-tests 1 to 3 set it.
        /// </summary>
        private MsgDecodedEnum? expectedDecodedEnum = null;
        /// <summary>
        /// Decoded value compared with exact equality against that element; set together with
        /// expectedDecodedEnum in sub-tests 1 to 3.
        /// </summary>
        private double? expectedDecodedVal = null;
        /// <summary>
        /// True only for sub-test 20, which switches sub-result 1 to identification and
        /// manufacturer checks.
        /// </summary>
        private bool isIDPacketTest = false;
        /// <summary>
        /// True only for sub-test 2, which sends the timing setting a second time after the test
        /// has started.
        /// </summary>
        private bool isDoubleTimingConfigRequired = false;

        /// <summary>
        /// Runs the capture for one test and stores the captured messages for ValidateTest rather
        /// than judging them here. The service is started before the selection check, so it runs
        /// whether or not the test is selected.
        /// </summary>
        public override bool ExecuteTestcase() // Start and stop test application 
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Sets all shared fields and returns the illegal packet bytes. For an unknown
                // sub-test number it logs and returns an empty list, and the test still starts
                // with that empty correction.
                var testCaseDetails = illegalMsgAndPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                // Timing is configured before StartTestCase_V_1_3 so the tester uses it from the
                // start. Sub-test 2 repeats the call afterwards.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(timing);
                ObjComm.StartTestCase_V_1_3(5, CoilType.CHARGING, SectionID.Negotiation_Phase, Correction: testCaseDetails);

                if (isDoubleTimingConfigRequired)
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing(timing);

                // The two user-interaction steps advance through polarity setting and then
                // charging, in that order, before messages are awaited.
                ObjComm.Pol_UserInteractions(TestAction.Next, CoilType.POLARITY_SETTING, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Next, CoilType.CHARGING, true, true);
                // The status message built from illegalPktType tells the operator, while the wait
                // runs, whether the illegal packet has been seen yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only one helper is added per run, and ValidateTest reads the first entry.
                this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPLIANCE_SUITE, CoilType.CHARGING));
            }
            // Stop_Service runs even when the test is not selected, matching the unconditional
            // start.
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return retVal;
        }

        /// <summary>
        /// With no stored helper the overall result is inconclusive. Otherwise ValidateSubTest
        /// writes its sub-results into the test result object, whose own TestResult is then
        /// re-applied through UpdateTestResult.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Builds sub-results 1 to 6 and adds them to qITest in the order they become final: 1 and
        /// 4 first, then 2, 5 and 6, then 3. Early exits add only the sub-results they have marked.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                // Each sub-result title is prefixed with the test id from the spec details, and
                // the number passed is the sub-result index.
                QITestResult itest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + illegalpktname + " packet", 1);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate), 2);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult itest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive " + pktshortname + " packets", 4);
                QITestResult itest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal), 5);
                QITestResult itest6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.VRECT), 6);
                // The firmware assertion of message type 4074 with START status marks where the
                // test body begins. Without it nothing can be located, so the whole test is
                // inconclusive.
                var assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)4074 && x.testStatus == TestStatus.START);
                if (assert_ExeStart == null)
                {
                    qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    return retVal;
                }
                // The matching 4074 assertion with Test_End status closes the window; if it is
                // missing, the last captured message is used instead.
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)4074 && x.testStatus == TestStatus.Test_End);
                var attachedpktlist = new List<List<QIMsg>>();
                List<QIMsg> illegalAttachedpktlist = new List<QIMsg>();
                List<QIMsg> ConsecutiveIllegalAttachedpktlist = new List<QIMsg>();
                

                if (assert_testStop == null)
                    assert_testStop = qIvalidationhelper.allmgs.Last();

                // If a 4065 message sits directly before the start assertion (index one lower),
                // the window opens at that message so it is included; otherwise the window opens
                // at the assertion itself.
                var mestartsmsg = (QIMsg)qIvalidationhelper.allmgs.Find(x => (int)x.msgType == (int)4065 && x.iMsgInd == assert_ExeStart.iMsgInd - 1);
                int startInd = assert_ExeStart.iMsgInd;
                if (mestartsmsg != null)
                    startInd = mestartsmsg.iMsgInd;
                
                // The window includes startInd and excludes the stop message. For a start of 100
                // and a stop of 250, messages 100 through 249 are kept.
                var validmsgsinstep = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);
                // Groups the windowed messages into sets running from attachment to shutdown;
                // these are then filtered and searched for the illegal packet.
                var attachedpktlist2 = ObjComm.objhelper.GetAttachToShutdownGroups(validmsgsinstep);

                // Asks the helper whether the illegal packet was seen and whether the transmitter
                // stayed attached. A missing expected enum is passed as UNDEFINED_SIG_OBJ and a
                // missing value as -1; a value such as 226 is cast to int before the call.
                bool ispktfound = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper, illegalPktType, out bool isNotdetached, expectedDecodedEnum ?? MsgDecodedEnum.UNDEFINED_SIG_OBJ, expectedDecodedVal == null ? -1 : (int)expectedDecodedVal);
                // Packet not found: power removal, restart and VRECT cannot be measured. Those
                // three are marked by the non-detach helper and added, while sub-results 1, 3 and
                // 4 are left out.
                if(!ispktfound)
                {
                    UpdateInconclusiveResultNonDetach(itest2, itest5, itest6);
                    qITest.AddTest(itest2);
                    qITest.AddTest(itest5);
                    qITest.AddTest(itest6);
                    return false;
                }

                // The transmitter stayed attached after the packet, so sub-results 1 to 4 are
                // marked inconclusive and added.
                if (isNotdetached)
                    return UpdateInConclusiveResult(qITest, itest1, itest2, itest3, itest4);                

                // Only groups lying strictly inside the start and stop assertions are kept. A
                // group starting at the start assertion's index or ending at the stop index is
                // dropped.
                attachedpktlist = new List<List<QIMsg>>();
                foreach (var item in attachedpktlist2)
                {
                    if (item.First().iMsgInd > assert_ExeStart.iMsgInd && item.Last().iMsgInd < assert_testStop.iMsgInd)
                        attachedpktlist.Add(item);
                }

                if (attachedpktlist.Count == 0 || attachedpktlist == null)
                    return UpdateInConclusiveResult(qITest, itest1, itest2, itest3, itest4);

                QIMsg Illegal_pkt = null;
                foreach (var item in attachedpktlist)
                {
                    // A group qualifies only if it contains a Specific_Request whose
                    // SRQ_PACKET_TYPE value is 4; groups without one are skipped entirely.
                    var CFGMsgs = item.Find(x => x.msgType == MsgType.Specific_Request && x.iMsgElements.Find(y => y.msgDecoded == MsgDecodedEnum.SRQ_PACKET_TYPE && y.ParamValue == 4) != null);

                    if (CFGMsgs != null)
                    {
                        // Default choice is the first message whose type code is 251658242 or
                        // equals illegalPktType.
                        Illegal_pkt = item.Find(x => (int)x.msgType == 251658242 || x.msgType == illegalPktType);
                        // For Signal_Strength, EXT_CAP and Configuration, when exactly two packets
                        // of that type are in the group, the later one is taken as the illegal
                        // packet. With one or three, the default first match is used.
                        if (illegalPktType == MsgType.Signal_Strength)
                        {
                            var attachedpkts = item.FindAll(x => x.msgType == MsgType.Signal_Strength);
                            if (attachedpkts != null && attachedpkts.Count == 2)
                                Illegal_pkt = item.FindLast(x => x.msgType == illegalPktType);
                            else
                                Illegal_pkt = item.Find(x => (int)x.msgType == 251658242 || x.msgType == illegalPktType);
                        }
                        else if (illegalPktType == MsgType.EXT_CAP)
                        {
                            var attachedpkts = item.FindAll(x => x.msgType == MsgType.EXT_CAP);
                            if (attachedpkts != null && attachedpkts.Count == 2)
                                Illegal_pkt = item.FindLast(x => x.msgType == illegalPktType);
                            else
                                Illegal_pkt = item.Find(x => (int)x.msgType == 251658242 || x.msgType == illegalPktType);
                        }
                        else if (illegalPktType == MsgType.Configuration)
                        {
                            var attachedpkts = item.FindAll(x => x.msgType == MsgType.Configuration);
                            if (attachedpkts != null && attachedpkts.Count == 2)
                                Illegal_pkt = item.FindLast(x => x.msgType == illegalPktType);
                            else
                                Illegal_pkt = item.Find(x => (int)x.msgType == 251658242 || x.msgType == illegalPktType);
                        }
                        else
                            Illegal_pkt = item.Find(x => (int)x.msgType == 251658242 || x.msgType == illegalPktType);

                        // The first qualifying group that yields a packet wins: all of its
                        // messages go to the attached list and the search stops.
                        if (Illegal_pkt != null)
                        {
                            illegalAttachedpktlist.AddRange(item);

                            // Collects the same-kind messages that follow the chosen packet in
                            // this group, for the consecutive-packet timing check in sub-result 4.
                            var ConseIllegal_pkt = item.Where(x => ((int)x.msgType == 251658242 || x.msgType == illegalPktType) && x.iMsgInd > Illegal_pkt.iMsgInd).ToList();
                            ConsecutiveIllegalAttachedpktlist.AddRange(ConseIllegal_pkt);
                            break;
                        }
                    }
                }
                // No qualifying group held the packet, so sub-results 1 to 4 are inconclusive.
                if (Illegal_pkt == null)
                    return UpdateInConclusiveResult(qITest, itest1, itest2, itest3, itest4);

                // Sub-result 1 has three modes: ID packet checks for sub-test 20, a payload
                // comparison when an expected element is set, and otherwise a pass once the packet
                // is found.
                if (isIDPacketTest)
                {
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                    itest1.UpdateTestDesc("Tester sent illegal ID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                    // The identification and manufacturer checks write their own verdict into
                    // itest1, using the mancode value that was written into the sent packet.
                    ObjComm.objhelper.VerifyIdentificationPacket(itest1, Illegal_pkt);
                    ObjComm.objhelper.VerifyManufacturerCode(itest1, mancode, Illegal_pkt);
                }
                else if (expectedDecodedEnum != null)
                {
                    // The element named by expectedDecodedEnum is read from the illegal packet's
                    // elements before its value is compared.
                    var qIdecodedElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, (MsgDecodedEnum)expectedDecodedEnum);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                    if (expectedDecodedVal != null)
                    {
                        // Exact equality on the decoded value: for sub-test 1 the element must
                        // decode to 226. Any other value gives inconclusive rather than fail.
                        if (qIdecodedElement.DecodedVal == expectedDecodedVal)
                        {
                            itest1.UpdateTestResult(TestResult.PASS);
                            itest1.UpdateTestDesc("Tester sent " + pktshortname + " data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        }
                        else
                        {
                            itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
                            itest1.UpdateTestDesc("Tester unable to send " + pktshortname + " data packet with expected payload.");
                        }
                    }
                }
                else
                {
                    // Sub-tests other than 1 to 3 and 20 pass sub-result 1 on the packet's
                    // presence alone.
                    itest1.UpdateTestResult(TestResult.PASS);
                    itest1.UpdateTestDesc("Tester sent " + pktshortname + " packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                    ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                }

                qITest.AddTest(itest1);

                // Sub-result 4's index and times come from the chosen group. For ID packets they
                // run from the first message's start to the last message's start; otherwise they
                // cover only the first message.
                if (illegalAttachedpktlist.Count > 0)
                {
                   
                    if (isIDPacketTest)
                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest4, illegalAttachedpktlist.First().GlobalPktIndex, illegalAttachedpktlist.First().dStartTime, illegalAttachedpktlist.Last().dStartTime);
                    else
                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest4, illegalAttachedpktlist.First().GlobalPktIndex, illegalAttachedpktlist.First().dStartTime, illegalAttachedpktlist.First().dStopTime);                    
                }

                // With no later same-kind packets, the illegal packet alone is passed, so the
                // description and timing checks still receive a non-empty list.
                if (ConsecutiveIllegalAttachedpktlist.Count > 0)
                {
                    ObjComm.objhelper.UpdateConsecutivePacketsDescription(itest4, ConsecutiveIllegalAttachedpktlist);
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(itest4, ConsecutiveIllegalAttachedpktlist);
                }
                else
                {
                    ObjComm.objhelper.UpdateConsecutivePacketsDescription(itest4, new List<QIMsg>() { Illegal_pkt });
                    ObjComm.objhelper.ValidateConsecutivePacketTiming(itest4, new List<QIMsg>() { Illegal_pkt });
                }
                qITest.AddTest(itest4);

                

                // Two reference points after the illegal packet are sought: a firmware 4105
                // assertion and a 4066 message. The 4105 assertion is preferred and the 4066
                // message is used only when it is absent; with neither, the three measurements are
                // marked by the non-detach helper and the method returns.
                var CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                var Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                QIMsg vrect_pkt = null;                
                if (CoilVtgpkpk != null)
                {
                    // The VRECT check uses the first Signal_Strength packet after the reference
                    // point, which may be null. t_terminate is measured from the illegal packet to
                    // the reference, and the restart time from the reference onward.
                    vrect_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > CoilVtgpkpk.dStartTime);
                    ObjComm.objhelper.GetT_terminatefromCoilVtg(itest2, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                    ObjComm.objhelper.Validate_t_restart_after_illegal(itest5, qIvalidationhelper, CoilVtgpkpk, out double min, testCase.m_MeasurementObj, false);
                    ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest6, vrect_pkt, out double mcac, CoilVtgpkpk, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, (int)19.0d);
                }
                else
                {
                    if (Shutdownafterillegal != null)
                    {
                        // Same three measurements as above, with the 4066 message as the reference
                        // point and GetT_terminate in place of the coil-voltage variant.
                        vrect_pkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Shutdownafterillegal.dStartTime);                        
                        ObjComm.objhelper.GetT_terminate(itest2, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.Validate_t_restart_after_illegal(itest5, qIvalidationhelper, Shutdownafterillegal, out double min, testCase.m_MeasurementObj, false);
                        ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest6, vrect_pkt, out double mcac, Shutdownafterillegal, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, (int)19.0d);
                    }
                    else
                    {
                        UpdateInconclusiveResultNonDetach(itest2, itest5, itest6);
                        qITest.AddTest(itest2);
                        qITest.AddTest(itest5);
                        qITest.AddTest(itest6);
                        return false;
                    }
                }

                //check for 1min delay between cfg and shutdown
                var nextsignalstrength = Shutdownafterillegal == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs,false, MsgType.Configuration, MsgCategory.PRX, GetInfoType.NONE, Shutdownafterillegal.iMsgInd);
                // This is the time from the configuration packet before the shutdown to the
                // shutdown. For example, a configuration packet at 12 s and a shutdown at 80 s
                // give 68, which is over 60, so the power-removal result becomes inconclusive. If
                // no shutdown or no configuration packet is found, the difference is null and the
                // comparison is false.
                var Illegalpkt_timedelay = Shutdownafterillegal?.dStartTime - nextsignalstrength?.dStartTime;
                if (Illegalpkt_timedelay > 60)
                {
                    itest2.UpdateTestDesc("PTx failed to detach within 1min after the start of CFG packet");
                    itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
                }
                // Sub-results 2, 5 and 6 are added only now, after the possible override of
                // sub-result 2.
                qITest.AddTest(itest2);
                qITest.AddTest(itest5);
                qITest.AddTest(itest6);

                //Illegal packet ->added to validate the data pkt used on srq 
                
                var checkiflegaldatapkt = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.Specific_Request);
                QIMsg SRQpkt = null;
                foreach (var ndl in checkiflegaldatapkt)
                {      
                    var srqvalue = ObjComm.objhelper.GetQIdecodedElement(ndl.iMsgElements, MsgDecodedEnum.SRQ_PACKET_TYPE);
                    if (srqvalue.DecodedVal == 1)
                    {
                        SRQpkt = ndl;
                        itest3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(SRQpkt.dStartTime, Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(itest3, SRQpkt.GlobalPktIndex, SRQpkt.dStartTime, SRQpkt.dStopTime);
                        break;
                    }
                }
                if (SRQpkt != null)
                    itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
                else
                {
                    itest3.UpdateTestResult(TestResult.PASS);
                    itest3.UpdateTestDesc("SRQ/GP packet is replaced with " + pktshortname + " packet");
                }
                qITest.AddTest(itest3);

            }
            catch (Exception ex)
            {
                // Any exception is logged with the method name and the method returns retVal.
                // Sub-results already added to qITest stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Marks sub-results 1 to 4 inconclusive with fixed descriptions, adds all four to qITest
        /// and returns false so callers can return its result directly.
        /// </summary>
        private bool UpdateInConclusiveResult(QITestResult qITest, QITestResult itest1, QITestResult itest2, QITestResult itest3, QITestResult itest4)
        {
            itest1.UpdateTestResult(TestResult.INCONCLUSIVE);
            itest1.UpdateTestDesc("Unable to find illegal packet - " + illegalpktname + " in negotiation phase, Verify the setup and rerun");
            itest2.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
            itest2.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate));
            itest3.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
            itest3.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal));
            itest4.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
            itest4.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.VRECT));
            qITest.AddTest(itest1);
            qITest.AddTest(itest2);
            qITest.AddTest(itest3);
            qITest.AddTest(itest4);
            return false;
        }

        /// <summary>
        /// Sets sub-result 2 to fail and sub-results 5 and 6 to inconclusive, but does not add
        /// them; each caller adds them itself.
        /// </summary>
        private void UpdateInconclusiveResultNonDetach(QITestResult itest2, QITestResult itest5, QITestResult itest6)
        {
            itest2.UpdateTestDesc("PTx failed to detach,unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate));
            itest2.UpdateTestResult(AppFrameWork.TestResult.FAIL);
            itest5.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
            itest5.UpdateTestResult(TestResult.INCONCLUSIVE);
            itest6.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT");
            itest6.UpdateTestResult(AppFrameWork.TestResult.INCONCLUSIVE);
        }

        /// <summary>
        /// Builds the live status message shown during the capture wait, with one element keyed on
        /// illegalPktType. It reads illegalpktname, so the configuration method must have run
        /// first.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lststae = new List<StatusMessageElement>();
            StatusMessageElement Sae = new StatusMessageElement(illegalPktType, 1, msgDecodedEnum: MsgDecodedEnum.UNDEFINED_SIG_OBJ);

            Sae.strReceivedExpData = "Tester sent " + illegalpktname + " data packet.";
            Sae.strNotreceivedExpData = "Tester yet to send " + illegalpktname + " data packet, please adjust the coil!";
            lststae.Add(Sae);

            StatusMessage iSM = new StatusMessage(lststae, 1);
            return iSM;
        }

        /// <summary>
        /// Maps a sub-test number from 1 to 23 to the illegal packet bytes and fills the shared
        /// fields. Each case sets timing to 78 minus the chosen packet's length parameter; with a
        /// length of 20, timing would be 58.
        /// </summary>
        private List<byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            List<byte> IllegalMsg = new List<byte>();
            // Reset first so expected values and flags from a previous sub-test do not carry over;
            // timing, mancode and illegalPktType are not reset here.
            illegalpktname = string.Empty;
            pktshortname = string.Empty;
            expectedDecodedEnum = null;
            expectedDecodedVal = null;
            isIDPacketTest = false;
            isDoubleTimingConfigRequired = false;
            try
            {
                switch (testCaseID)
                {
                    case 1:
                        // Cases 1 to 3 also set the decoded element and value that ValidateSubTest
                        // compares against the captured packet.
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SIG_STRENGTH);
                        timing = 78 - (int)ObjComm.QITimingParameters.SS_Pkt_length;
                        expectedDecodedEnum = MsgDecodedEnum.MEAS_SIGNAL_STR;
                        expectedDecodedVal = 226;
                        break;
                    case 2:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CHRG_STATUS);
                        timing = 78 - (int)ObjComm.QITimingParameters.CHS_Pkt_length;
                        expectedDecodedEnum = MsgDecodedEnum.STATE_OF_CHARGE;
                        expectedDecodedVal = 82;
                        // Only this case asks ExecuteTestcase to send the timing a second time.
                        isDoubleTimingConfigRequired = true;
                        break;
                    case 3:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.POWER_CTRL_HOLD_OFF);
                        timing = 78 - (int)ObjComm.QITimingParameters.PCH_Pkt_length;
                        expectedDecodedEnum = MsgDecodedEnum.POWER_CTRL_HOLD_OFF;
                        expectedDecodedVal = 10;
                        break;
                    case 4:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CFG_NEGOTIATION);
                        timing = 78 - (int)ObjComm.QITimingParameters.NEGO_Pkt_length;
                        break;
                    case 5:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DSR_GP_DATA);
                        timing = 78 - (int)ObjComm.QITimingParameters.DSR_Pkt_length;
                        break;
                    case 6:
                        // These cases build the packet from a single header byte followed by the
                        // payload the helper returns for that header.
                        IllegalMsg = new List<byte> { 0x16 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x16));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_1_Pkt_length;
                        break;
                    case 7:
                        IllegalMsg = new List<byte> { 0x17 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x17));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_1_Pkt_length;
                        break;
                    case 8:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.POWER_CTRL_STATUS);
                        // Two extra bytes are appended after the encoded bytes from
                        // EnumDecodeV_1_3.
                        IllegalMsg.Add(0x10);
                        IllegalMsg.Add(0x10);
                        timing = 78 - (int)ObjComm.QITimingParameters.ADC_Pkt_length;

                        break;
                    case 9:
                        IllegalMsg = new List<byte> { 0x26 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x26));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_2_Pkt_length;
                        break;
                    case 10:
                        IllegalMsg = new List<byte> { 0x27 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x27));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_2_Pkt_length;
                        break;
                    case 11:
                        IllegalMsg = new List<byte> { 0x36 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x36));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_3_Pkt_length;
                        break;
                    case 12:
                        IllegalMsg = new List<byte> { 0x37 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x37));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_3_Pkt_length;
                        break;
                    case 13:
                        IllegalMsg = new List<byte> { 0x46 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x46));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_4_Pkt_length;
                        break;
                    case 14:
                        IllegalMsg = new List<byte> { 0x47 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x47));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_4_Pkt_length;
                        break;
                    case 15:
                        IllegalMsg = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CFG_CAP);
                        timing = 78 - (int)ObjComm.QITimingParameters.CFG_Pkt_length;
                        break;
                    case 16:
                        IllegalMsg = new List<byte> { 0x56 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x56));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_5_Pkt_length;
                        break;
                    case 17:
                        IllegalMsg = new List<byte> { 0x57 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x57));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_5_Pkt_length;
                        break;
                    case 18:
                        IllegalMsg = new List<byte> { 0x66 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x66));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_6_Pkt_length;
                        break;
                    case 19:
                        IllegalMsg = new List<byte> { 0x67 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x67));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_6_Pkt_length;
                        break;

                    case 20:
                        // ID packet: the two leading bytes are fixed, then the manufacturer code
                        // is written high byte first, then the result of getrandomData(0x04). A
                        // code of 0x1234 gives 0x12 then 0x34.
                        IllegalMsg = new List<byte> { 0x71, 0x13 };
                        // The code is drawn with bounds 0x0001 and 0xFFFE and kept in mancode for
                        // the manufacturer check in ValidateSubTest.
                        mancode = ModuleHelperTPR.RandomValueWithinRange(0x0001, 0xFFFE);
                        IllegalMsg.Add((byte)((mancode >> 8) & 0xFF));
                        IllegalMsg.Add((byte)((mancode) & 0xFF));
                        IllegalMsg.AddRange(ObjComm.objhelper.getrandomData(0x04));
                        timing = 78 - (int)ObjComm.QITimingParameters.ID_Pkt_length;
                        isIDPacketTest = true;
                        break;
                    case 21:
                        IllegalMsg = new List<byte> { 0x76 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x76));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_7_Pkt_length;
                        break;
                    case 22:
                        IllegalMsg = new List<byte> { 0x77 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x77));
                        timing = 78 - (int)ObjComm.QITimingParameters.ADT_7_Pkt_length;
                        break;
                    case 23:
                        IllegalMsg = new List<byte> { 0x81 };
                        IllegalMsg.AddRange(ObjComm.objhelper.UpdatePayload(0x81));
                        timing = 78 - (int)ObjComm.QITimingParameters.XID_Pkt_length;
                        break;
                    default:
                        // An unknown number is only logged, so IllegalMsg stays empty and the
                        // names keep their reset values.
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, $"Unknown testCaseID: {testCaseID}");
                        break;
                }
                if (IllegalMsg != null && IllegalMsg.Count > 0)
                {
                    // The first byte is the header and is cast to MsgType; the display names used
                    // in every description come from it.
                    illegalPktType = (MsgType)IllegalMsg[0];
                    illegalpktname = EnumHelper.GetEnumDescription(illegalPktType);
                    pktshortname = EnumHelper.GetPacketShortForm(illegalPktType);
                }
                return IllegalMsg;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ": " + ex.Message);
                return new List<byte> { };
            }


        }

        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Drives a configuration-phase test in which the tester injects an illegal packet chosen by
 * sub-test ID. The test then checks that the packet followed a configuration packet, and measures
 * t_terminate, the restart time and the maximum Vrect. ExecuteTestcase calls
 * illegalMsgAndPacketConfigurationBasedOnEnum, which builds the packet and fills the expectation
 * fields. AddStatusMsgs and ValidateSubTest later read those fields, so execution must come before
 * status building and validation. ValidateSubTest finds a window between the start and stop
 * assertions, locates the illegal packet in a detach group, and then reports up to five numbered
 * sub-results to the parent result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppFrameWork;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    ///TEST_PTX_CPX_CFG_S05_ILL_016 - TestCase - Driver Object
    class TEST_PTX_CPX_CFG_S05_ILL_016 : TCExecutionAbstract
    {
        /// <summary>
        /// Per-sub-test expectations for the illegal packet. expectedDecodedEnum selects the
        /// decoded element, decodedValue is compared with its DecodedVal, paramValue1 with its
        /// ParamValue, and RPPMode goes to VerifyRPP. A null value disables that check.
        /// </summary>
        MsgDecodedEnum? expectedDecodedEnum = null;
        int? paramValue1 = null;
        double? decodedValue = null;
        int? RPPMode = null;
        /// <summary>
        /// For most sub-tests this is taken from the first byte of the injected packet. The RPP
        /// sub-tests 22 to 25 set it directly.
        /// </summary>
        MsgType illegalPktType;
        string illegalpktname;

        /// <summary>
        ///  Pre Condition for Execute the Test case.
        /// </summary>
        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Pre Condtion for Validating the TestCase.
        /// </summary>
        /// <returns></returns>
        public override bool PreValidationCheck()
        {
            return true;
        }

        /// <summary>
        /// Method to Execute the Test case.
        /// </summary>
        /// <returns></returns>
        public override bool ExecuteTestcase()
        {
            bool isUSB = false;
            // The service is started and stopped around the capture whether or not the test case
            // is selected. Only a selected case adds a validation helper.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> paket = new List<byte>();
                // This runs before AddStatusMsgs on the wait call, because the status elements use
                // illegalPktType and illegalpktname, which are set here.
                paket = illegalMsgAndPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // The illegal packet is passed when the test starts. A digital ping and the start
                // of power transfer follow, in that order.
                ObjComm.StartTestCase_V_1_3(18, CoilType.t5_3, SectionID.Configuration_Phase, false, true, paket);
                ObjComm.Pol_UserInteractions(TestAction.Digital_ping, CoilType.t5_3, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Start_PowerTransfer, CoilType.t5_3, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // All captured messages go into a single helper, which ValidateTest reads as index
                // 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.t5_3));
            }
            ObjComm.Stop_Service(testCase.TestId, null, false);
            return isUSB;
        }

        /// <summary>
        /// Method to Validate the Test case (Multi Validation)
        /// </summary>
        /// <returns>TRUE - PASS/FAIL, FALSE - Inconclusive</returns>
        public override bool ValidateTest()
        {
            bool isRecordPass = false;
            // Unlike the authentication drivers, an empty helper list marks the test inconclusive
            // even when it is already FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                isRecordPass = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isRecordPass;
        }

        /// <summary>
        /// Method Validate the SubTest (Single Validation)
        /// </summary>
        /// <param name="qITest"></param>
        /// <param name="qIvalidationhelper"></param>
        /// <returns>TRUE - PASS/FAIL, FALSE - Inconclusive</returns>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retvalue = false;
            try
            {
                // Sub-results 1 to 5 cover the illegal packet, t_terminate, the configuration
                // packet, the restart time and the maximum Vrect. Each is added to qITest only on
                // the paths below that reach it.
                QiDataResultsModel.QITestResult subQIresult = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + illegalpktname + " packet", 1);
                QiDataResultsModel.QITestResult subQIresult2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Tt_terminate, true), 2);
                QiDataResultsModel.QITestResult subQIresult3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 3);
                QiDataResultsModel.QITestResult subQIresult4 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Tt_restart_after_illegal_PTx, true), 4);
                QiDataResultsModel.QITestResult subQIresult5 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Vrect_MAX_win, true), 5);
                List<List<QIMsg>> DetachPktGroups = new List<List<QIMsg>>();

                // The 0x0FEA assertion with status ExecutingStart marks the start of the window.
                // Without it nothing is added and the test is inconclusive.
                AssersionMsg assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x0FEA && x.testStatus == TestStatus.ExecutingStart);
                if (assert_ExeStart == null)
                {
                    qITest.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    return retvalue;
                }
                // With no ExecutingStop assertion, the last captured message bounds the window. An
                // empty allmgs makes Last throw, and the catch below logs it.
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x0FEA && x.testStatus == TestStatus.ExecutingStop);
                DetachPktGroups = new List<List<QIMsg>>();
                if (assert_testStop == null)
                    assert_testStop = qIvalidationhelper.allmgs.Last();

                // If a 0x0FE1 message sits exactly one index before the start assertion, the
                // window starts there. For example, a start at index 40 with 0x0FE1 at 39 gives
                // startInd 39.
                var pkt = (QIMsg)qIvalidationhelper.allmgs.Find(x => (int)x.msgType == 0x0FE1 && x.iMsgInd == assert_ExeStart.iMsgInd - 1);
                var startInd = assert_ExeStart.iMsgInd;
                if (pkt != null)
                    startInd = pkt.iMsgInd;
                // The window includes startInd and excludes the stop index.
                var EvntSSPackets = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);
                var LogPackets = ObjComm.objhelper.GetAttachToShutdownGroups(EvntSSPackets);

                // Null expectations fall back to ILLEGAL_PKT and -1. On false, sub-results 2, 4
                // and 5 get the non-detach outcome, and sub-results 1 and 3 are never added.
                bool isValidResult = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper, illegalPktType, out bool detachUnSuccess, expectedDecodedEnum ?? MsgDecodedEnum.ILLEGAL_PKT, paramValue1 ?? -1);
                if (!isValidResult)
                {
                    UpdateInconclusiveResultNonDetach(subQIresult2, subQIresult4, subQIresult5);
                    qITest.AddTest(subQIresult2, true);
                    qITest.AddTest(subQIresult4, true);
                    qITest.AddTest(subQIresult5, true);
                    return retvalue;
                }
                //verify detach not occurred
                if (detachUnSuccess)
                {
                    // A detach that did not succeed marks all three timing sub-results
                    // inconclusive.
                    retvalue = UpdateInconclusiveResult(qITest, subQIresult2, subQIresult4, subQIresult5);
                    return retvalue;
                }

                DetachPktGroups = new List<List<QIMsg>>();
                // Both bounds are strict, so a group starting at the start assertion index or
                // ending at the stop index is dropped.
                foreach (var pktgroup in LogPackets.Where(pktgroup => pktgroup.First().iMsgInd > assert_ExeStart.iMsgInd && pktgroup.Last().iMsgInd < assert_testStop.iMsgInd))
                {
                    DetachPktGroups.Add(pktgroup);
                }
                // With no qualifying group there is nothing to search for the illegal packet.
                if (DetachPktGroups.Count == 0 || DetachPktGroups == null)
                {
                    retvalue = UpdateInconclusiveResult(qITest, subQIresult2, subQIresult4, subQIresult5);
                    return retvalue;
                }
                QIMsg Illegal_pkt = null;
                // Groups are scanned in order. Inside a group that holds a Configuration packet,
                // the first message of type 0x0F000002 or of illegalPktType is taken, and the
                // first group that yields one wins.
                foreach (var kvPair in DetachPktGroups)
                {
                    var detachpkt = kvPair.Find(x => x.msgType == MsgType.Configuration);
                    if (detachpkt != null)
                        Illegal_pkt = kvPair.Find(x => (int)x.msgType == 0x0F000002|| x.msgType == illegalPktType);

                    if (Illegal_pkt != null)
                        break;
                }

                if (Illegal_pkt == null)
                {
                    retvalue = UpdateInconclusiveResult(qITest, subQIresult2, subQIresult4, subQIresult5);
                    return retvalue;
                }

                // Starts true, so a sub-test with no decoding expectation passes sub-result 1.
                bool isDecoded = true;

                // For type 0xFC31 with an RPP mode, VerifyRPP fills sub-result 1. The
                // PASS/inconclusive step below is skipped for that type.
                if ((int)illegalPktType == 0xFC31 && RPPMode != null)
                {
                    ObjComm.objhelper.VerifyRPP(subQIresult, Illegal_pkt, RPPMode.Value);
                }
                else if (expectedDecodedEnum != null)
                {
                    var intTestcaseEnum = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                    var pktElem = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);

                    if (pktElem != null)
                    {

                        // Sub-tests 20 and 21 set paramValue1, so Value is available for the WPID
                        // check.
                        if (intTestcaseEnum == 20 || intTestcaseEnum == 21)//Depend on test case these id's might be change
                        {
                            isDecoded = ObjComm.objhelper.ValidateWpidPacket(subQIresult, Illegal_pkt, pktElem, paramValue1.Value);
                        }
                        else if (decodedValue != null)
                        {
                            // This is an exact double comparison. Sub-test 17 expects 0x31; a
                            // decoded 0x30 yields "packet is 0x30, expected 0x31".
                            isDecoded = (pktElem.DecodedVal == decodedValue.Value);
                            subQIresult.UpdateTestDesc($"Tester sent {illegalpktname} packet is 0x{(int)pktElem.DecodedVal:X}{(isDecoded ? "" : $", expected 0x{(int)decodedValue.Value:X}")}");
                        }
                        else if (paramValue1 != null)
                        {
                            // Sub-test 19 expects payload 0x39. Any other value appends the
                            // expected value to the description.
                            isDecoded = pktElem.ParamValue == paramValue1.Value;
                            subQIresult.UpdateTestDesc($"Tester sent {illegalpktname} packet with payload 0x{pktElem.ParamValue:X}{(isDecoded ? "" : $", expected 0x{paramValue1.Value:X}")}");
                        }
                        else
                        {
                            subQIresult.UpdateTestDesc("Tester sent " + illegalpktname + " packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                    }
                    else
                    {
                        isDecoded = false;
                        // An expected element that is missing from the decoded packet makes
                        // sub-result 1 inconclusive.
                        subQIresult.UpdateTestDesc($"Tester sent {illegalpktname} packet but could not find the expected payload {expectedDecodedEnum}");
                    }
                }
                else
                {
                    if ((int)illegalPktType != 0xFC31)
                        subQIresult.UpdateTestDesc("Tester sent " + illegalpktname + " packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                }
                if ((int)illegalPktType != 0xFC31)
                {
                    // When decoded, sub-result 1 is not added here. The configuration-order check
                    // below sets its final result and adds it.
                    if (isDecoded)
                        subQIresult.UpdateTestResult(TestResult.PASS);
                    else
                        subQIresult.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);

                    if (!isDecoded)
                        qITest.AddTest(subQIresult, true);
                }

                // This takes the last Configuration packet that started before the illegal packet.
                var CfgPacket = qIvalidationhelper.qIMsgs.FindLast(x => x.msgType == MsgType.Configuration && x.dStartTime < Illegal_pkt.dStartTime);
                if (CfgPacket == null)
                {
                    subQIresult3.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
                    subQIresult3.UpdateTestDesc("PTx unable to enter configuration phase, Verify the setup and rerun");

                    qITest.AddTest(subQIresult3, true);
                }
                else
                {
                    // The message adjacent to that configuration packet decides sub-result 1, and
                    // its index and timing are mapped onto it.
                    QIMsg msg = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, CfgPacket, true);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(subQIresult, msg.GlobalPktIndex, msg.dStartTime, msg.dStopTime);
                    // 0xF000002 has the same value as the 0x0F000002 used in the group search.
                    if (msg.msgType == Illegal_pkt.msgType || (int)msg.msgType == 0xF000002)
                    {
                        subQIresult.UpdateTestResult(TestResult.PASS);
                        subQIresult.UpdateTestDesc(illegalpktname + " packet is sent next after to CFG packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        qITest.AddTest(subQIresult, true);
                    }
                    else
                    {
                        subQIresult.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
                        subQIresult.UpdateTestDesc(illegalpktname + " packet is not sent next after to CFG packet, Verify the setup and rerun");
                        qITest.AddTest(subQIresult, true);
                    }

                    // The first 0x1009 assertion after the illegal packet is the preferred timing
                    // anchor; otherwise the first 0xFE2 message after it is used. With neither,
                    // the non-detach outcome is used. Each path measures Vrect from the first
                    // Signal_Strength packet after its anchor.
                    var CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                    var Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFE2 && x.dStartTime > Illegal_pkt.dStartTime);
                    QIMsg nextSignalStrength = null;
                    if (CoilVtgpkpk != null)
                    {
                        nextSignalStrength = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > CoilVtgpkpk.dStartTime);
                        ObjComm.objhelper.GetT_terminatefromCoilVtg(subQIresult2, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.Validate_t_restart_after_illegal(subQIresult4, qIvalidationhelper, CoilVtgpkpk, out double dt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, subQIresult5, nextSignalStrength, out double maxVrect, CoilVtgpkpk, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19);
                    }
                    else if (Shutdownafterillegal != null)
                    {
                        nextSignalStrength = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > Shutdownafterillegal.dStartTime);
                        ObjComm.objhelper.GetT_terminate(subQIresult2, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.Validate_t_restart_after_illegal(subQIresult4, qIvalidationhelper, Shutdownafterillegal, out double dt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, subQIresult5, nextSignalStrength, out double maxVrect, Shutdownafterillegal, MsgType.Signal_Strength, testCase.m_MeasurementObj, false, 19);
                    }
                    else
                    {
                        UpdateInconclusiveResultNonDetach(subQIresult2, subQIresult4, subQIresult5);
                    }

                    // Sub-results are added in the order 2, 3, 4, 5. Sub-result 3 is added only
                    // after VerifyConfigurationPacket fills it.
                    qITest.AddTest(subQIresult2, true);


                    ObjComm.objhelper.VerifyConfigurationPacket(subQIresult3, CfgPacket);
                    qITest.AddTest(subQIresult3, true);
                    qITest.AddTest(subQIresult4, true);
                    qITest.AddTest(subQIresult5, true);

                }

            }
            catch (Exception ex)
            {
                // Only the exception message is logged. Sub-results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
            }
            return retvalue;
        }

        /// <summary>
        /// Marks sub-results 2, 4 and 5 inconclusive and adds them to the parent. It always returns
        /// false, so callers can assign the return value and exit.
        /// </summary>
        static bool UpdateInconclusiveResult(QiDataResultsModel.QITestResult qITest, QiDataResultsModel.QITestResult itest2, QiDataResultsModel.QITestResult itest4, QiDataResultsModel.QITestResult itest5)
        {
            itest2.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
            itest2.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Tt_terminate, true));
            itest4.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
            itest4.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Tt_restart_after_illegal_PTx, true));
            itest5.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
            itest5.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Vrect_MAX_win, true));
            qITest.AddTest(itest2, true);
            qITest.AddTest(itest4, true);
            qITest.AddTest(itest5, true);
            return false;
        }
        /// <summary>
        /// Sets t_terminate to FAIL and the other two to inconclusive, but does not add them;
        /// callers add them to qITest.
        /// </summary>
        void UpdateInconclusiveResultNonDetach(QiDataResultsModel.QITestResult itest2, QiDataResultsModel.QITestResult itest4, QiDataResultsModel.QITestResult itest5)
        {
            itest2.UpdateTestDesc("PTx failed to detach,unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Tt_terminate, true));
            itest2.UpdateTestResult(TestResult.FAIL);
            itest4.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
            itest4.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
            itest5.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT");
            itest5.UpdateTestResult(TestResult.Cant_Measure_Inconclusive);
        }


        /// <summary>
        /// Method To Configure Status Message
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // Lists the Configuration packet as element 1 and the illegal packet type as element
            // 2. Both depend on the fields set during packet configuration.
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement statusMsgElement1 = new StatusMessageElement(MsgType.Configuration, false, 1, MsgDecodedEnum.ILLEGAL_PKT);
            statusMsgElement1.strReceivedExpData = "Tester sent Configuration packet.";
            statusMsgElement1.strNotreceivedExpData = "Tester yet to send configuration packet, please adjust the coil!";
            statusMsgs.Add(statusMsgElement1);

            StatusMessageElement statusMsgElement2 = new StatusMessageElement(illegalPktType, false, 2, MsgDecodedEnum.ILLEGAL_PKT);
            statusMsgElement2.strReceivedExpData = "Tester sent " + illegalpktname + " data packet.";
            statusMsgElement2.strNotreceivedExpData = "Tester yet to send " + illegalpktname + " data packet, please adjust the coil!";
            statusMsgs.Add(statusMsgElement2);

            return new StatusMessage(statusMsgs, 2);
        }
        /// <summary>
        /// Resets the name and expectations, then builds the packet for the sub-test ID. Most cases
        /// take the packet type and name from the first byte. The RPP cases 22 to 25 append three
        /// bytes, set the type directly and return early. Any exception is logged and returns an
        /// empty list.
        /// </summary>
        List<byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            List<byte> packet = new List<byte>();
            illegalpktname = string.Empty;
            // All expectations are reset, so cases that do not set them leave them null.
            expectedDecodedEnum = null;
            paramValue1 = null;
            decodedValue = null;
            RPPMode = null;
            try
            {
                switch (testCaseID)
                {
                    // Sub-tests 16 and 26 to 29 set no expectations, so sub-result 1 only reports
                    // when the packet was sent.
                    case 16: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.MessageIllegalInandSStrength, -1);
                        break;//Message Illegal in and signal strength
                    case 17: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SignalStrengthDatInvalidSign,-1);
                        expectedDecodedEnum = MsgDecodedEnum.SIG_STRENGTH;
                        decodedValue = 0x31;
                        break; //Signal Strength data Invalid Sign
                    case 18: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BadControlRequest_QID,-1);
                        expectedDecodedEnum = MsgDecodedEnum.SIG_STRENGTH;
                        decodedValue = 0x01;
                        break; // Bad Control Request (QID)
                    case 19: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BadControlError_QID, -1);
                        expectedDecodedEnum = MsgDecodedEnum.CtrlRequest;
                        paramValue1 = 0x39;
                        break; // Bad Control Error (QID)
                    case 20: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BadWirelessPowerControlError_QID, -1);
                        expectedDecodedEnum = MsgDecodedEnum.ID;
                        // The product evaluates to 2310105.
                        paramValue1 = 105 * 22001;//x = 22001 =  2327505 - 2330273
                        break;  // Bad Wireless Power Control Error
                    case 21: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.BadWirelesspowercontrolRequest_QID, -1);
                        expectedDecodedEnum = MsgDecodedEnum.ID;
                        paramValue1 = 105 * 22001;//x = 22001 =  2327505 - 2330273
                        break; // Bad Wireless Power Control Request
                    // A mode byte followed by 0x3A and 0x12 is appended. The case returns before
                    // the first-byte type lookup, so illegalPktType comes from this case.
                    case 22: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalRPPModeReqat5WAnalog);
                        packet.Add(0x00);//RPP Mode 0 Request at 5W
                        packet.Add(0x3A);
                        packet.Add(0x12);
                        illegalPktType = MsgType._16_bit_Received_Power;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        RPPMode = 0;
                        paramValue1 = 0;
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        return packet;
                    case 23: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalRPPModeReqat5WAnalog);
                        packet.Add(0x01);//RPP Mode 1 Request at 5W
                        packet.Add(0x3A);
                        packet.Add(0x12);
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        illegalPktType = MsgType._16_bit_Received_Power;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        RPPMode = 1;
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        paramValue1 = 1;
                        return packet;
                    case 24: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalRPPModeReqat5WAnalog);
                        packet.Add(0x02);//RPP Mode 2 Request at 5W
                        packet.Add(0x3A);
                        packet.Add(0x12);
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        illegalPktType = MsgType._16_bit_Received_Power;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        RPPMode = 2;
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        paramValue1 = 2;
                        return packet;
                    case 25: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.IllegalRPPModeReqat5WAnalog);
                        packet.Add(0x04);//RPP Mode 4 Request at 5W
                        packet.Add(0x3A);
                        packet.Add(0x12);
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        illegalPktType = MsgType._16_bit_Received_Power;
                        illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                        RPPMode = 4;
                        expectedDecodedEnum = MsgDecodedEnum.CAPABILITY;
                        paramValue1 = 4;
                        return packet;
                    case 26: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RecivedPowerModeReqat5WAnalog);//Recived Power Mode Request at 5W Analog
                        packet.Add(0x10);
                        packet.Add(0x10);
                        break;
                    case 27: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RecivedPowerModeDocNotsigned);//Recived Power Mode Document not signed 
                        packet.Add(0x55);
                        break;
                    case 28: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RecivedPowerMode_SIG_Corrup_FC_31);
                        packet.Add(0x33);
                        break;
                    case 29: packet = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RecivedPowerMode_PKT_DAT_SEQ_Over8);//TEST_PTX_CPX_CFG_S05_ILL_025
                        break;// Recived Power Mode - PKT_DAT_SEQ_Over8
                    // An unknown ID marks the test UnSelected. The empty packet is then logged as
                    // unexpected, and illegalPktType keeps its earlier value.
                    default: testCase.TestResultObject.UpdateTestResult(TestResult.UnSelected);
                        break;
                }
                if (packet != null && packet.Count > 0)
                {
                    // The first packet byte is cast to MsgType to name the packet expected during
                    // validation.
                    illegalPktType = (MsgType)packet[0];
                    illegalpktname = EnumHelper.GetEnumDescription(illegalPktType, true);
                }
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");
                return packet;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, MethodBase.GetCurrentMethod().Name + ex.Message);
                return new List<byte>();
            }
        }
    }
}

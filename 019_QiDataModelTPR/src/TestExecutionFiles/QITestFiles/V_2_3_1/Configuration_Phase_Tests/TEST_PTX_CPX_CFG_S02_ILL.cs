/*
 * Runs one configuration-phase test in which the tester sends a chosen illegal or reserved packet
 * on the TPT coil, then checks the captured traffic to see that the transmitter stopped power and
 * came back. ExecuteTestcase builds the packet bytes from the sub-test ID through
 * illegalMsgAndPacketConfigurationBasedOnEnum, which also sets the shared fields illegalPktType,
 * reservedPacketName, expectedDecodedEnum and expectedParamValue. It then captures the run and
 * stores one validation helper. ValidateTest passes that helper to ValidateSubTest, which reads
 * the same fields to find the sent packet and records four child results. Packet configuration
 * must therefore run before validation, on the same instance.
 */
using AppFrameWork;
using TelroTraTPR;
using PacketModuleLib;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    /// <summary>
    /// Each override is one stage of a test case. The fields below carry state from the execution
    /// stage into the validation stage.
    /// </summary>
    internal class TEST_PTX_CPX_CFG_S02_ILL : TCExecutionAbstract
    {
        /// <summary>
        /// Message type of the sent packet. It is set from the first sent byte, or set directly for
        /// sub-tests 21 and 45–48. It is used to find the packet in the captured groups and to name
        /// it in result texts.
        /// </summary>
        AppFrameWork.MsgType illegalPktType;
        /// <summary>
        /// Holds a value only for sub-tests 45–48. There it replaces the enum description as the
        /// packet name in the first child result's title.
        /// </summary>
        string reservedPacketName = "";
        /// <summary>
        /// Decoded element to look for inside the captured packet. When it is null, the first child
        /// result only records the time the packet was sent.
        /// </summary>
        MsgDecodedEnum? expectedDecodedEnum = null;
        /// <summary>
        /// Value the decoded element must hold. It is compared as int? against the element's
        /// ParamValue.
        /// </summary>
        int? expectedParamValue = null;

        #region pre-execute
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns true unconditionally, so this stage never blocks execution.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        #endregion

        #region Execution
        public override bool ExecuteTestcase()
        {
            // Returns false on every path. Pass or fail is judged later in ValidateTest, not here.
            bool _testResult = false;
            // Capture runs between Start_Service and Stop_Service, keyed by the test ID. The stop
            // also runs when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());// Start Service Capture

            // An unselected test adds no validation helper. With no helper, ValidateTest marks the
            // result inconclusive.
            if (testCase.TestResultObject.m_IsSelected)
            { 
                // Must come first, because it fills the fields that AddStatusMsgs and the
                // validation read. Its result is the byte sequence to send: a header byte followed
                // by any payload.
                List<byte> msgs = illegalMsgAndPacketConfigurationBasedOnEnum(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                // Hands the built bytes to the tester run. The other positional arguments are
                // fixed for this test.
                ObjComm.StartTestCase_V_1_3(2, CoilType.TPT, SectionID.QI_V_1_3_TPR, false, true, msgs, false, -1, true, 0, false, false, -1);

                // Removing and then placing the coil makes the capture cover a fresh placement of
                // the TPT coil with the packet set up.
                ObjComm.Pol_UserInteractions(TestAction.remove, CoilType.TPT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.place, CoilType.TPT, true, true);
                // Waits for captured messages. The status text comes from AddStatusMsgs, which
                // reads illegalPktType, so it shows whether the chosen packet was seen.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Stores the updated messages as one helper. ValidateTest only ever reads index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.SGDTCT, CoilType.TPT));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString());// Stop Service Capture
            return _testResult;
        }

        #endregion

        #region Validation
        public override bool ValidateTest()
        {
            bool _testresult = false;
            // No helper means nothing was captured for this run, so the whole test becomes
            // inconclusive.
            if (qIvalidationhelpers.Count > 0)
            {
                _testresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The sub-test outcome lives on TestResultObject, not in the returned bool, and is
                // written back through UpdateTestResult here.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _testresult;
        }

        /// <summary>
        /// Finds the execution window in the capture, then the sent packet inside a shutdown group,
        /// then fills four child results. Every early exit leaves children 2–4 inconclusive or
        /// failed and never adds child 1. The return value stays false on every path; outcomes are
        /// carried on qITest. Exceptions are logged and swallowed, so a failure part way leaves
        /// only the children added up to that point.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _testresult = false;
            try
            {
                //Added Illegal packets for TPT coil check.
                string illegalPktName = string.IsNullOrEmpty(reservedPacketName) ? EnumHelper.GetEnumDescription(illegalPktType, true) : reservedPacketName;
                // Child results are indexed 1 to 4: the packet check, the terminate time, the
                // restart time and the Vrect maximum. For reserved packets, the first title uses
                // reservedPacketName.
                QITestResult itest1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {illegalPktName} packet", 1);
                QITestResult itest2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true)}", 2);
                QITestResult itest3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal, true)}", 3);
                QITestResult itest4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify {EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Vrect_Max_Illegal_Packet, true)}", 4);

                // Without the execution-start assertion there is no start to the window. The test
                // is then inconclusive and no child results are added.
                AssersionMsg assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.Assertion && x.testStatus == TestStatus.TEST_EXEC_STARTED));
                if (assert_ExeStart == null)
                {
                    qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                    return _testresult;
                }
                // When no stop assertion was captured, the window runs to the last captured
                // message. A capture with no execution-start assertion is marked inconclusive
                // above.
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.Assertion && x.testStatus == TestStatus.TEST_STOPPED)) ?? qIvalidationhelper.allmgs.Last();
                // A configuration feedback message directly before the start assertion pulls the
                // window start back so that message is included. For example, with the start
                // assertion at index 120 and a CFGFB at 119, startInd becomes 119.
                QIMsg configfeedback = qIvalidationhelper.allmgs.Find(x => (x.msgType == MsgType.CFGFB) && x.iMsgInd == (assert_ExeStart.iMsgInd - 1)) as QIMsg;
                int startInd = assert_ExeStart.iMsgInd;
                if (configfeedback != null)
                    startInd = configfeedback.iMsgInd;
                // The window includes startInd but excludes the stop index. When the stop falls
                // back to the last captured message, that message itself is left out.
                List<QIMsg> Allmsg = qIvalidationhelper.qIMsgs.FindAll(x => (x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd));
                // Splits the windowed messages into groups. Each group is tested against the
                // window bounds below.
                List<List<QIMsg>> res = ObjComm.objhelper.GetAttachToShutdownGroups(Allmsg);

                // If no decoded element is expected, this call falls back to
                // MsgDecodedEnum.illegal and -1. The out flag "extended" is checked next.
                bool _check = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper, illegalPktType, out bool extended, expectedDecodedEnum ?? MsgDecodedEnum.illegal, expectedParamValue ?? -1);
                // On this path child 2 fails and children 3 and 4 become inconclusive; the packet
                // check (child 1) is never added.
                if (!_check)// if No PTx Detach Found
                {
                    UpdateInconclusiveResultNonDetach(itest2, itest3, itest4);
                    qITest.AddTest(itest2, true); qITest.AddTest(itest3, true); qITest.AddTest(itest4, true);
                    return _testresult;
                }

                // An extended result makes children 2–4 inconclusive and skips the packet check.
                if (extended)
                {
                    UpdateInconclusiveRes(qITest, itest2, itest3, itest4);
                    return _testresult;
                }
                List<List<QIMsg>> groupmessages = new List<List<QIMsg>>();
                foreach (List<QIMsg> el in res)
                {
                    // Bounds are strict and use the start assertion's index, not the CFGFB index.
                    // With start 120 and stop 400, a group from 121 to 180 is kept, but one from
                    // 119 to 180 is dropped.
                    if (el.First().iMsgInd > assert_ExeStart.iMsgInd && el.Last().iMsgInd < assert_testStop.iMsgInd)
                        groupmessages.Add(el);
                }

                // No group lies fully inside the window, so no packet can be matched.
                if (groupmessages.Count == 0)
                {
                    UpdateInconclusiveRes(qITest, itest2, itest3, itest4);
                    return _testresult;
                }
                QIMsg Illegal_pkt = null;

                // Groups are searched in order, and the first group with a match wins.
                foreach (List<QIMsg> Msggroup in groupmessages)
                {
                    // For signal strength, a group must hold exactly two signal strength packets,
                    // and the last one is taken. Otherwise the first packet of the unknown or
                    // undefined type is used instead. Other types take the first packet of either
                    // the unknown type or illegalPktType.
                    if (illegalPktType == MsgType.Signal_Strength)
                    {
                        List<QIMsg> val = Msggroup.FindAll(item => item.msgType == MsgType.Signal_Strength);
                        if (val != null && val.Count == 2)
                            Illegal_pkt = Msggroup.FindLast(item => item.msgType == illegalPktType);
                        //if pkt is still null, works in case of reserved pkt by setting QiIllegal pkt check at 3rd message when sig.stg is transmitted by phone.
                        //That is,it will come under legacy packet and use it as reserved packet
                        if (Illegal_pkt == null)
                            Illegal_pkt = Msggroup.Find(item => (int)item.msgType == (int)MsgType.QI_PKT_NOT_KNOWN_UNDEFINED);
                    }
                    else
                        Illegal_pkt = Msggroup.Find(item => (int)item.msgType == (int)MsgType.QI_PKT_NOT_KNOWN_UNDEFINED || item.msgType == illegalPktType);
                    //When first found,break. Else it should check in next group
                    if (Illegal_pkt != null)
                        break;
                }

                // The packet was in no group, so children 2–4 become inconclusive and child 1 is
                // not added.
                if (Illegal_pkt == null)
                {
                    UpdateInconclusiveRes(qITest, itest2, itest3, itest4);
                    return _testresult;
                }

                bool _flag = true;
                    
                // Runs the payload check only when the configuration named a decoded element to
                // inspect.
                if (expectedDecodedEnum!=null && expectedDecodedEnum.HasValue)
                {
                    QIMsgElement qEle = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);
                    if (qEle != null)
                    {
                        int subtestId = EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum);
                        // Sub-tests 29 and 30 are judged by ValidateWpidPacket, which also writes
                        // child 1's text. Both cases set expectedParamValue, so .Value has a value
                        // here.
                        if (subtestId == 29 || subtestId == 30)
                        {
                            _flag = ObjComm.objhelper.ValidateWpidPacket(itest1, Illegal_pkt, qEle, expectedParamValue.Value);
                        }
                        else if (expectedParamValue != null && expectedParamValue.HasValue)
                        {
                            // Compares the decoded value with the expected one, and shows both in
                            // hex when they differ. For example, an expected 99 prints as
                            // "expected 0x63".
                            _flag = (qEle.ParamValue == expectedParamValue);
                            itest1.UpdateTestDesc($"Tester sent {EnumHelper.GetEnumDescription(illegalPktType, true)}" +
                               $" data packet with payload 0x{qEle.ParamValue:X}{(_flag ? "" : $", expected 0x{expectedParamValue.Value:X}")}");
                        }
                        else
                            itest1.UpdateTestDesc($"Tester sent " + EnumHelper.GetEnumDescription(illegalPktType, true) +
                                $" data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime)}");
                    }
                    else
                    {
                        // A missing element fails the packet check. GetValueOrDefault prints 0x0
                        // if no expected value was set.
                        _flag = false;
                        itest1.UpdateTestDesc($"Tester sent {EnumHelper.GetEnumDescription(illegalPktType, true)}" +
                               $" data packet: received none, expected 0x{expectedParamValue.GetValueOrDefault():X}");
                    }
                }
                else
                    itest1.UpdateTestDesc($"Tester sent " + EnumHelper.GetEnumDescription(illegalPktType, true) +
                        $" data packet at {StaticHelpers.FormatTime(Illegal_pkt.dStartTime)}");
                // _flag stays true when no decoded check applies, so child 1 passes just because
                // the packet was found.
                if (_flag)
                    itest1.UpdateTestResult(TestResult.PASS);
                else
                    itest1.UpdateTestResult(TestResult.FAIL);

                // Ties child 1 to the packet's global index and its start and stop times.
                ModuleHelperTPR.Map_TestResult_Index_Timing(itest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                qITest.AddTest(itest1, true);

                // The first coil voltage statistics assertion after the packet start is the
                // preferred termination reference. Failing that, the first Shutdown message after
                // the packet is used. Neither search is limited by the window's stop index.
                AssersionMsg CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => (x.msgType == MsgType.CoilVoltageStats && x.dStartTime > Illegal_pkt.dStartTime));
                QIMsg Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => (x.msgType == MsgType.Shutdown && x.dStartTime > Illegal_pkt.dStartTime));

                if (CoilVtgpkpk != null)
                {
                    // The first signal strength packet after the reference is the one used for the
                    // Vrect check. It may be null.
                    QIMsg cnt = qIvalidationhelper.qIMsgs.Find(x => ((x.msgType == MsgType.Signal_Strength) && x.dStartTime > CoilVtgpkpk.dStartTime));
                    // Terminate time is measured from the illegal packet to the coil voltage
                    // reference. The restart and Vrect checks start from the same reference.
                    ObjComm.objhelper.GetT_terminatefromCoilVtg(itest2, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                    ObjComm.objhelper.Validate_t_restart_after_illegal(itest3, qIvalidationhelper, CoilVtgpkpk, out double end, testCase.m_MeasurementObj, false);
                    ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest4, cnt, out double fop, CoilVtgpkpk, MsgType.Signal_Strength, testCase.m_MeasurementObj, false);
                }
                else
                {
                    // With no coil voltage reference, a Shutdown after the packet takes its place
                    // for all three measurements.
                    if (Shutdownafterillegal != null)
                    {
                        QIMsg cnt = qIvalidationhelper.qIMsgs.Find(x => ((x.msgType == MsgType.Signal_Strength) && x.dStartTime > Shutdownafterillegal.dStartTime));
                        ObjComm.objhelper.GetT_terminate(itest2, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);
                        ObjComm.objhelper.Validate_t_restart_after_illegal(itest3, qIvalidationhelper, Shutdownafterillegal, out double end, testCase.m_MeasurementObj, false);
                        ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest4, cnt, out double fop, Shutdownafterillegal, MsgType.Signal_Strength, testCase.m_MeasurementObj, false);
                    }
                    else
                    {
                        // With neither reference, the results match the no-detach case: child 2
                        // fails and children 3 and 4 are inconclusive.
                        UpdateInconclusiveResultNonDetach(itest2, itest3, itest4);
                    }
                }
                // Every path that reaches here adds children 2–4, whichever branch set them.
                qITest.AddTest(itest2, true); 
                qITest.AddTest(itest3, true); 
                qITest.AddTest(itest4, true);
            }
            catch (Exception msg)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMessage, MethodBase.GetCurrentMethod().Name + msg.Message); }
            // Also reached after a caught exception, still returning false.
            return _testresult;
        }

        /// <summary>
        /// Sets children 2–4 to inconclusive with "No Illegal packet found" texts and adds them to
        /// the parent itself. Callers return straight afterwards.
        /// </summary>
        private static void UpdateInconclusiveRes(QITestResult qITest, QITestResult itest2, QITestResult itest3, QITestResult itest4)
        {
            itest2.UpdateTestResult(TestResult.INCONCLUSIVE); itest2.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true));
            itest3.UpdateTestResult(TestResult.INCONCLUSIVE); itest3.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal, true));
            itest4.UpdateTestResult(TestResult.INCONCLUSIVE); itest4.UpdateTestDesc("No Illegal packet found, unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.Vrect_Max_Illegal_Packet, true));
            qITest.AddTest(itest2, true); qITest.AddTest(itest3, true); qITest.AddTest(itest4, true);
        }
        /// <summary>
        /// Only sets results and texts. Unlike UpdateInconclusiveRes, it does not add the children,
        /// so each caller adds them to qITest itself.
        /// </summary>
        private void UpdateInconclusiveResultNonDetach(QITestResult itest2, QITestResult itest3, QITestResult itest4)
        {
            itest2.UpdateTestDesc("PTx failed to detach,unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate, true));
            itest2.UpdateTestResult(TestResult.FAIL);
            itest3.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
            itest4.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT");
            itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
        }
        #endregion

        /// <summary>
        /// Builds the status shown while waiting for messages. It has one element keyed by
        /// illegalPktType, with texts for the received and not-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstmsgs = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(illegalPktType);
            element.strReceivedExpData = $"Tester sent " + EnumHelper.GetEnumDescription(illegalPktType, true) + " packet.";
            element.strNotreceivedExpData = $"Tester yet to send " + EnumHelper.GetEnumDescription(illegalPktType, true)
                + " packet, please adjust the coil!";
            lstmsgs.Add(element);
            return new StatusMessage(lstmsgs);
        }

        /// <summary>
        /// Maps a sub-test ID to the bytes to send and sets the expected decoded element and value
        /// for validation. Some cases take a predefined packet from EnumDecodeV_1_3. Others use a
        /// header byte plus random bytes, where the header's upper hex digit equals the count of
        /// random bytes (0x16 takes 1, 0x78 takes 7). Cases 40–44 append a payload built by
        /// UpdatePayload.
        /// </summary>
        private List<byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            // Resets the shared fields first so values from an earlier sub-test on this instance
            // cannot leak into this one.
            reservedPacketName = string.Empty;
            List<byte> list = new List<byte>();
            expectedDecodedEnum = null;
            expectedParamValue = null;

            try
            {
                switch (testCaseID)
                {
                    // Cases 1, 16 and 28 set no expected element, so validation only checks that
                    // the packet was sent.
                    case 1:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CNFM_CFG_PROP_SUPPORT);
                        break;
                    case 2:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SLCT_INVLD_ID);
                        // Sets the decoded element and value that ValidateSubTest compares against
                        // the captured packet.
                        expectedDecodedEnum = MsgDecodedEnum.setID;
                        expectedParamValue = 0xE2;
                        break;
                    case 3:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SPCL_SUPRT_ERR);
                        expectedDecodedEnum = MsgDecodedEnum. csvr_Err;
                        expectedParamValue = 0;
                        break;
                    case 4:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.END_OF_PRPRTRY);
                        expectedDecodedEnum = MsgDecodedEnum.tMFTC_RES;
                        expectedParamValue = 99;
                        break;
                    case 5:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.SGNL_STRNGHT_RQST);
                        expectedDecodedEnum = MsgDecodedEnum.ssReq;
                        expectedParamValue = 82;
                        break;
                    case 6:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EXTDD_FIRST_BYT);
                        expectedDecodedEnum = MsgDecodedEnum.propfwd;
                        expectedParamValue = 10;
                        break;
                    case 7:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EXTDD_SECOND_BYT);
                        expectedDecodedEnum = MsgDecodedEnum.propLSTD;
                        expectedParamValue = 49;
                        break;
                    case 8:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EXTDD_THIRD_BYT);
                        expectedDecodedEnum = MsgDecodedEnum.propLSTD;
                        expectedParamValue = 0;
                        break;
                    case 9:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EXTDD_PRPTR_CSTM_INDC);
                        expectedDecodedEnum = MsgDecodedEnum.proprietary;
                        expectedParamValue = 255;
                        break;
                    case 10:
                        list.Add(0x16);
                        list.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 11:
                        list.Add(0x17);
                        list.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;
                    case 12:
                        list.Add(0x18);
                        list.AddRange(ObjComm.objhelper.getrandomData(1));
                        // Cases 12 and 13 expect a Reserved element equal to the header byte: 0x18
                        // is 24 and 0x19 is 25.
                        expectedParamValue = 24;
                        expectedDecodedEnum = MsgDecodedEnum.Reserved;
                        break;
                    case 13:
                        list.Add(0x19);
                        list.AddRange(ObjComm.objhelper.getrandomData(1));
                        expectedParamValue = 25;
                        expectedDecodedEnum = MsgDecodedEnum.Reserved;
                        break;
                    case 14:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.VNDR_SPCFC);
                        expectedDecodedEnum = MsgDecodedEnum.propLSTD;
                        expectedParamValue = 1;
                        break;
                    case 15:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.EXT_VNDR_SPFC_LENGTH);
                        expectedDecodedEnum = MsgDecodedEnum.VNextPrpLength;
                        expectedParamValue = 57;
                        break;
                    case 16:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.PRTCTD_PPTY_DTA);
                        break;
                    case 17:
                        list.Add(0x26);
                        // Headers 0x26 to 0x29 take two random payload bytes.
                        list.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 18:
                        list.Add(0x27);
                        list.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 19:
                        list.Add(0x28);
                        list.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 20:
                        list.Add(0x29);
                        list.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;
                    case 21:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.LGCY_PRPTRY);
                        expectedDecodedEnum = MsgDecodedEnum.tMFTC_RES;
                        expectedParamValue = 29795;
                        // Returns early, so illegalPktType is the legacy type set here rather than
                        // one taken from list[0].
                        illegalPktType = MsgType.QI_PKT_OBSOLETE_LEGACY_POWER_TRANSFER;
                        return list;
                    case 22:
                        list.Add(0x36);
                        // Headers 0x36 to 0x38 take three random payload bytes; the following
                        // groups grow by one byte per header digit.
                        list.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 23:
                        list.Add(0x37);
                        list.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 24:
                        list.Add(0x38);
                        list.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;
                    case 25:
                        list.Add(0x46);
                        list.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 26:
                        list.Add(0x47);
                        list.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 27:
                        list.Add(0x48);
                        list.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;
                    case 28:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NGTSTN_THRD_VRFY_RQST);
                        break;
                    case 29:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NGTSTNTHRD);
                        // Cases 29 and 30 share one expected value and are validated through
                        // ValidateWpidPacket.
                        expectedDecodedEnum = MsgDecodedEnum.negoResponse;
                        expectedParamValue = 2330273;
                        break;
                    case 30:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.NGTSTNTHRDSTOP);
                        expectedDecodedEnum = MsgDecodedEnum.negoResponse;
                        expectedParamValue = 2330273;
                        break;
                    case 31:
                        list.Add(0x56);
                        list.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 32:
                        list.Add(0x57);
                        list.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 33:
                        list.Add(0x58);
                        list.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;
                    case 34:
                        list.Add(0x66);
                        list.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 35:
                        list.Add(0x67);
                        list.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 36:
                        list.Add(0x68);
                        list.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;
                    case 37:
                        list.Add(0x76);
                        list.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 38:
                        list.Add(0x77);
                        list.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 39:
                        list.Add(0x78);
                        list.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;
                    case 40:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RD_CNFG_RSPNS_PRD);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(129));
                        break;
                    case 41:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RD_CNFG_RQRD_PWR);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(132));
                        break;
                    case 42:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RD_PWR_SPLY_PP_CPBLTS);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(164));
                        break;
                    case 43:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CNFGRTN_RQST_PP_CPBLTS);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(196));
                        break;
                    case 44:
                        list = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.CNFM_PP_CFG);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(226));
                        break;
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                        // Cases 45–48 pick one random reserved type and use its byte cast as the
                        // header. They return early after setting illegalPktType themselves. The
                        // expected fields stay null, so validation only records the send time, and
                        // titles read "Reserved".
                        MsgType value = ObjComm.objhelper.getRandomReservedPacket(1).First();
                        illegalPktType = value;
                        byte bytevalue =(byte) value;
                        list.Add(bytevalue);
                        list.AddRange(ObjComm.objhelper.UpdatePayload(bytevalue));
                        reservedPacketName = "Reserved";
                        return list;
                    default:
                        break;
                }
                // The header byte is cast straight to MsgType to name the packet that validation
                // searches for.
                if (list != null && list.Count > 0) illegalPktType = (MsgType)list[0];
                else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMessage, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");
                return list;
            }
            catch (Exception msg)
            { FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ExceptionMessage, MethodBase.GetCurrentMethod().Name + msg.Message); }
            // After an exception, returns an empty list. Fields set before the failure stay as
            // they were set.
            return new List<byte>();
        }
    }
}

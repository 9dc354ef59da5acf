/*
 * Runs one test in which the tester injects a configured packet and the response that follows it
 * is measured. ExecuteTestcase first maps the sub-test ID to packet bytes through
 * illegalMsgAndPacketConfigurationBasedOnEnum. That call also sets the shared fields for the
 * illegal packet type, its name and the optional expected values. AddStatusMsgs and
 * ValidateSubTest both read those fields, so the configuration must run first. The capture is
 * stored as a QIvalidationhelper. ValidateTest passes the first helper to ValidateSubTest, which
 * finds the injected packet in the capture window and fills the packet, t_terminate, restart and
 * VRECT results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QiDataResultsModel;

using System.Reflection;
using AppFrameWork;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_3_1.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL : TCExecutionAbstract
    {
        #region Fields
        /// <summary>
        /// Taken from the first byte of the configured data, or set explicitly by sub-test 16. The
        /// configuration method does not reset it, so an empty or failed configuration leaves the
        /// previous value (the enum default on first use).
        /// </summary>
        private MsgType illegalPktType;
        /// <summary>
        /// Reset to empty at the start of each configuration, then filled from the description of
        /// illegalPktType. It is used in every status and result text.
        /// </summary>
        private string illegalPktName;

        /// <summary>
        /// Decoded element to look for inside the illegal packet. Null means the packet is only
        /// reported, not checked. When null, the no-detach helper receives _1Hot instead.
        /// </summary>
        MsgDecodedEnum? expectedDecodedEnum = null;
        /// <summary>
        /// Expected raw parameter value. It is used for the WPID sub-tests and as the fallback
        /// comparison when DecodedValue is null. It is passed as -1 to the no-detach helper when
        /// unset.
        /// </summary>
        int? ParamValue = null;
        /// <summary>
        /// Expected decoded value of the element. When both values are set (sub-test 2), this one
        /// is checked and ParamValue is not.
        /// </summary>
        double? DecodedValue = null;
        /// <summary>
        /// Set only by sub-test 27, which writes it into the packet bytes. It is later compared by
        /// VerifyManufacturerCode. Other sub-tests leave whatever value it already held, which is 0
        /// on first use.
        /// </summary>
        uint mancode;
        #endregion
        /// <summary>
        /// Returns false on every path. The outcome is carried by the helper added to
        /// qIvalidationhelpers, which ValidateTest reads.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {  
                // Must run before AddStatusMsgs is evaluated on the wait call below, because that
                // call builds its expected-packet element from illegalPktType. An unknown sub-test
                // ID yields an empty list here.
                List<Byte> lstdata = illegalMsgAndPacketConfigurationBasedOnEnum(AppFrameWork.EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                ObjComm.StartTestCase_V_1_3(0x08, CoilType.HPP, SectionID.C4_3_1_1_3_2_8, false, true, lstdata, false);
                // The coil is detached and then re-attached through user interaction, so the
                // capture covers a fresh session in which the configured packet can be sent.
                ObjComm.Pol_UserInteractions(TestAction.Coildetach, CoilType.HPP, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Coilattach, CoilType.HPP, true, true, false);
                // Waits for the captured messages using a status message built from
                // illegalPktType. Its texts tell the operator whether the packet has been seen
                // yet.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount,AddStatusMsgs());
                // Only one helper is added per run, so ValidateTest only ever looks at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.V1_3_C4_3_1_1_3_5_g, CoilType.HPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return result;
        }
        public override bool ValidateTest()
        {
            // If the test was not selected, no helper exists and the else branch reports
            // INCONCLUSIVE.
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own current TestResult, so whatever
                // ValidateSubTest left in it is what gets recorded.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// Builds four sub-results: packet sent, t_terminate, restart after illegal, and VRECT.
        /// Always returns false. Any exception is logged and marks the result Inconclusive unless
        /// a PASS or FAIL is already set. Sub-results added before it stay in place.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                QITestResult iTestIllegalCheck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + illegalPktName + "  packet", 1);
                QITestResult iTestCheck1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate), 2);
                QITestResult itest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_restart_after_illegal), 3);
                QITestResult itest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.VRECT), 4);

                QIMsg QImsgifany = null;
                // Marks the start of the analysed window. If no matching assertion exists, the
                // dereference of iMsgInd below throws and the catch marks the whole test
                // inconclusive.
                var assert_ExeStart = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FwAssrtCalRxData && x.testStatus==TestStatus.sendingpowerSig);
                iMsg assert_testStop = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FwAssrtCalRxData && x.testStatus==TestStatus.teststopped);
                // With no test-stopped assertion, the last captured message becomes the end bound.
                // Because the window end is exclusive, that last message itself falls outside the
                // search.
                if (assert_testStop == null) assert_testStop = qIvalidationhelper.allmgs.Last();

               

                // Looks for a received-packet assertion sitting exactly one index before the start
                // assertion. For example, if the start assertion is at index 120, the match must
                // be at 119 and the window then begins there.
                var intiatedIllegalpkt= (QIMsg)qIvalidationhelper.allmgs.Find(x => x.msgType == MsgType.FwAssrtPktRx && x.iMsgInd == assert_ExeStart.iMsgInd - 1);

                int startInd = assert_ExeStart.iMsgInd;
                if(intiatedIllegalpkt!=null) startInd = intiatedIllegalpkt.iMsgInd;


                // Half-open window [startInd, stop index): it includes the start and excludes the
                // stop assertion.
                var searchMsgandAssert = qIvalidationhelper.qIMsgs.FindAll(x => x.iMsgInd >= startInd && x.iMsgInd < assert_testStop.iMsgInd);


                var grpmsgs = ObjComm.objhelper.GetAttachToShutdownGroups(searchMsgandAssert);
                bool blevel4detach;
                // Returns false when the session cannot be measured, and reports through
                // blevel4detach whether a level-4 detach occurred. The null expected values are
                // replaced with _1Hot and -1 for this call.
                bool usePwr1 = ObjComm.objhelper.UpdateResultIncaseOfNoDetach(qIvalidationhelper, illegalPktType, out blevel4detach, expectedDecodedEnum ?? MsgDecodedEnum._1Hot, ParamValue ?? -1);
                if (!usePwr1)
                {
                    // The three measurement results are filled and added here, and the method
                    // returns before the illegal-packet check is added at all.
                    UpdateInconclusiveResultNonDetach(iTestCheck1, itest2, itest3);
                    qITest.AddTest(iTestCheck1);
                    qITest.AddTest(itest2);
                    qITest.AddTest(itest3);
                    return false;
                }
                if (blevel4detach)
                {
                    // Fills the three measurement results as inconclusive and adds them to the
                    // parent, but processing continues, so the packet check still runs.
                    UpdateInconclusiveResult(qITest, iTestCheck1, itest2, itest3);
                }



                var groupedforattachanddetach = new List<List<QIMsg>>();
                foreach (var item in grpmsgs)
                {
                    // A group is kept only if it starts strictly after the start assertion and
                    // ends strictly before the stop index. The start assertion is used here rather
                    // than startInd, so a group beginning at the preceding packet assertion is
                    // excluded.
                    if (item.First().iMsgInd > assert_ExeStart.iMsgInd && item.Last().iMsgInd < assert_testStop.iMsgInd)
                        groupedforattachanddetach.Add(item);
                }

                // The list is never null here; the check that matters is zero groups. In that case
                // the search loops below find nothing and the method ends in the no-packet branch.
                if(groupedforattachanddetach==null|| groupedforattachanddetach.Count==0)
                {
                    UpdateInconclusiveResult(qITest, iTestCheck1, itest2, itest3);
                }
                QIMsg Illegal_pkt = null;

                // Only groups that contain a CommMngrExtPkt1 are searched, and the first group
                // that yields a packet wins.
                foreach (var item in groupedforattachanddetach)
                {
                    QImsgifany = item.Find(x => x.msgType == MsgType.CommMngrExtPkt1);
                    if (QImsgifany != null)
                    {
                        // For CoilPowerPkt1, the group must hold exactly two such packets and the
                        // second one is taken. One or three matches give no result for that group.
                        if(illegalPktType==MsgType.CoilPowerPkt1)
                        {
                            var pwrpkts = item.FindAll(x => x.msgType == MsgType.CoilPowerPkt1);
                            if (pwrpkts != null && pwrpkts.Count == 2) Illegal_pkt = item.FindLast(x => x.msgType == illegalPktType);
                        }
                        else if(illegalPktType == MsgType.CommMngrExtPkt1)
                        {
                            // Same rule for CommMngrExtPkt1: exactly two in the group, and the
                            // last is taken. Any other packet type takes its first occurrence
                            // instead.
                            var extpkts = item.FindAll(x => x.msgType == MsgType.CommMngrExtPkt1);
                            if (extpkts != null && extpkts.Count == 2) Illegal_pkt = item.FindLast(x => x.msgType == illegalPktType);
                        }
                        else Illegal_pkt = item.Find(x => x.msgType == illegalPktType);


                        if (Illegal_pkt != null)
                        {
                            break;
                        }
                    }
                }

                if (Illegal_pkt == null)
                {
                    // Fallback when no packet of illegalPktType was found: the first CoilPowerPkt2
                    // in a group that contains a CommMngrExtPkt1 is used as the illegal packet.
                    foreach (var item in groupedforattachanddetach)
                    {
                        QImsgifany = item.Find(x => x.msgType == MsgType.CommMngrExtPkt1);
                        if (QImsgifany != null)
                        {
                            Illegal_pkt = item.Find(x => x.msgType == MsgType.CoilPowerPkt2);
                            if (Illegal_pkt != null)
                            {
                                break;
                            }
                        }
                    }

                }

                if (Illegal_pkt != null)
                {
                    if (illegalPktType == MsgType.CommMngrExtPkt1)
                    {
                        // Extended packets are judged by the identification and manufacturer-code
                        // helpers, which set the check's result themselves. The expected-element
                        // logic below is skipped for them.
                        ObjComm.objhelper.VerifyIdentificationPacket(iTestIllegalCheck, Illegal_pkt);
                        ObjComm.objhelper.VerifyManufacturerCode(iTestIllegalCheck, mancode, Illegal_pkt);

                        iTestIllegalCheck.UpdateTestDesc("Tester sent " + EnumHelper.GetEnumDescription(illegalPktType) + " data packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(iTestIllegalCheck, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(iTestIllegalCheck);
                    }
                    else
                    {
                        // Starts as a pass, so a packet with no expected element configured is
                        // reported PASS once found.
                        bool testResult = true;
                        if (expectedDecodedEnum != null)
                        {
                            var expectedElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, expectedDecodedEnum.Value);
                            var currentSubTestID = EnumHelper.GetSubTestIDFromENUM((Enum)testCase.TestCaseEnum);
                            if (expectedElement != null)
                            {
                                // Sub-tests 21 and 22 always go to the WPID validator with
                                // ParamValue, which both of them set to 2330273.
                                if(currentSubTestID == 21|| currentSubTestID == 22)
                                {
                                    testResult = ObjComm.objhelper.ValidateWpidPacket(iTestIllegalCheck, Illegal_pkt, expectedElement, ParamValue.Value);
                                }
                                else if (DecodedValue!=null)
                                {
                                    // Compares decoded values exactly. For example, sub-test 2
                                    // expects 226; an element decoding to 225 fails, and the text
                                    // then adds "expected decoded value 226".
                                    testResult = expectedElement.DecodedVal == DecodedValue.Value;
                                    iTestIllegalCheck.UpdateTestDesc("Tester sent " + illegalPktName + " data packet with payload 0x" + expectedElement.ParamValue.ToString("X") + (testResult ? "": string.Format(", expected decoded value {0}", (int)DecodedValue.Value)) + " at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                }
                                else if (ParamValue != null)
                                {
                                    // Compares the raw parameter. For example, sub-test 4 expects
                                    // 99; a payload of 0x63 passes, while 0x62 gives "payload
                                    // 0x62, expected 0x63".
                                    testResult = expectedElement.ParamValue == ParamValue.Value;
                                    iTestIllegalCheck.UpdateTestDesc(string.Format("Tester sent {0} data packet with payload 0x{1:X}", illegalPktName, expectedElement.ParamValue) + (testResult ? "" : string.Format(", expected 0x{0:X}", ParamValue.Value)) + " at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                }
                                else
                                {
                                    iTestIllegalCheck.UpdateTestDesc("Tester sent " + illegalPktName + " packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                                }
                            }
                            else
                            {
                                // Configured but absent element counts as a failed check, and is
                                // later reported INCONCLUSIVE rather than FAIL.
                                testResult = false;
                                iTestIllegalCheck.UpdateTestDesc(string.Format("Tester sent {0} packet but could not find the expected element {1}", illegalPktName, expectedDecodedEnum));
                            }
                        }
                        else
                        {
                            iTestIllegalCheck.UpdateTestDesc("Tester sent " + illegalPktName + " packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        }
                        // A failed value comparison produces INCONCLUSIVE, never FAIL.
                        if (testResult) iTestIllegalCheck.UpdateTestResult(TestResult.PASS);
                        else iTestIllegalCheck.UpdateTestResult(TestResult.INCONCLUSIVE);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(iTestIllegalCheck, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest.AddTest(iTestIllegalCheck);

                    }

                  

                    // The first debug assertion after the illegal packet started is the preferred
                    // reference for all three timing checks. The first fault message after it, on
                    // the next line, is only the fallback.
                    var CoilVtgpkpk = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FwAssrtTestDbgDat7 && x.dStartTime > Illegal_pkt.dStartTime);
                    var Shutdownafterillegal = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.FwAssrtPtxFault && x.dStartTime > Illegal_pkt.dStartTime);

                    QIMsg max;


                    if (CoilVtgpkpk != null)
                    {
                        #region t_terminate
                        // The first CoilPowerPkt1 after the reference is passed to the VRECT
                        // check, and may be null when none follows.
                        max = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CoilPowerPkt1 && x.dStartTime > CoilVtgpkpk.dStartTime);
                        ObjComm.objhelper.GetT_terminatefromCoilVtg(iTestCheck1, CoilVtgpkpk, Illegal_pkt, testCase.m_MeasurementObj);
                        #endregion

                        #region trestart_after_illegal
                        double vrectminpkpk;
                        ObjComm.objhelper.Validate_t_restart_after_illegal(itest2, qIvalidationhelper, CoilVtgpkpk, out vrectminpkpk, testCase.m_MeasurementObj, false);
                        #endregion

                        #region VRECT
                        double max1;
                        ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest3, max, out max1, CoilVtgpkpk, MsgType.CoilPowerPkt1,testCase.m_MeasurementObj,false,19,0.011);
                        #endregion
                    }
                    else
                    {
                        if (Shutdownafterillegal != null)
                        {
                            max = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.CoilPowerPkt1 && x.dStartTime > Shutdownafterillegal.dStartTime);
                            ObjComm.objhelper.GetT_terminate(iTestCheck1, Shutdownafterillegal, Illegal_pkt, testCase.m_MeasurementObj);

                            double vrectminpkpk;
                            ObjComm.objhelper.Validate_t_restart_after_illegal(itest2, qIvalidationhelper, Shutdownafterillegal,out vrectminpkpk,testCase.m_MeasurementObj,false);
                            
                            double max1;
                            ObjComm.objhelper.VerifyVrectMax(qIvalidationhelper, itest3, max, out max1, Shutdownafterillegal, MsgType.CoilPowerPkt1, testCase.m_MeasurementObj, false,19,0.011);
                        }
                        else
                        {
                            // Neither a debug assertion nor a fault message followed the packet.
                            // The same non-detach texts are used, with t_terminate set to
                            // ManualCheck.
                            UpdateInconclusiveResultNonDetach(iTestCheck1, itest2, itest3);
                        }
                    }

                    // Adds the three measurement results. In the level-4 detach case they were
                    // already added once above.
                    qITest.AddTest(iTestCheck1);
                    qITest.AddTest(itest2);
                    qITest.AddTest(itest3);
                }
                else
                {
                    // Only the packet check is added here. The three measurement results reach the
                    // parent only if an earlier inconclusive branch added them.
                    iTestIllegalCheck.UpdateTestResult(TestResult.INCONCLUSIVE);
                    iTestIllegalCheck.UpdateTestDesc("Tester unable to send " + illegalPktName + " packet,Verify the setup and rerun");
                    qITest.AddTest(iTestIllegalCheck);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, MethodBase.GetCurrentMethod().Name + ex.Message);
                // Sub-results added before the exception stay in the parent, and only the parent's
                // own result and description change.
                qITest.UpdateTestResult(TestResult.INCONCLUSIVE);
                qITest.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        /// <summary>
        /// The parameter names are offset from the caller's: itest2 receives the t_terminate
        /// result, itest3 the restart result and itest4 the VRECT result. It only updates them;
        /// callers add them to the parent.
        /// </summary>
        private void UpdateInconclusiveResultNonDetach(QITestResult itest2, QITestResult itest3, QITestResult itest4)
        {
            itest2.UpdateTestDesc("PTx failed to detach,unable to measure " + EnumHelper.GetEnumDescription(MeasurementType_C3_TPR.t_terminate));
            itest2.UpdateTestResult(TestResult.ManualCheck);

            itest3.UpdateTestDesc("Unable to measure trestart_after_illegal as PTx did not remove the power signal");
            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);

            itest4.UpdateTestDesc("Tester did not send the next Signal strength data packet, unable to measure VRECT");
            itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
        }
        /// <summary>
        /// Unlike the non-detach variant, this adds the three results to the parent itself. Its
        /// false return is ignored by both callers.
        /// </summary>
        private bool UpdateInconclusiveResult(QITestResult qITest, QITestResult itest2,QITestResult itest3, QITestResult itest4)
        {
            itest2.UpdateTestDesc("No Illegal packet found, unable to measure tterminate");
            itest2.UpdateTestResult(TestResult.INCONCLUSIVE);
            itest3.UpdateTestDesc("No Illegal packet found, unable to measure trestart_after_illegal");
            itest3.UpdateTestResult(TestResult.INCONCLUSIVE);
            itest4.UpdateTestDesc("No Illegal packet found, unable to measure VRECT");
            itest4.UpdateTestResult(TestResult.INCONCLUSIVE);
            qITest.AddTest(itest2);
            qITest.AddTest(itest3);
            qITest.AddTest(itest4);
            return false;
        }


        /// <summary>
        /// Builds one expected-element status entry for illegalPktType using the _1Hot decoding, so
        /// it reflects whatever the last configuration set.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();
            // The boolean and the count of 1 are passed through unchanged to StatusMessageElement,
            // as is the count given to StatusMessage below.
            var expstatus = new StatusMessageElement(illegalPktType, false, 1, MsgDecodedEnum._1Hot);
            expstatus.strReceivedExpData = "Tester sent " + illegalPktName + " data packet.";
            expstatus.strNotreceivedExpData = "Tester yet to send " + illegalPktName + " data packet, please adjust the coil!";
            statusMsgs.Add(expstatus);
            return new StatusMessage(statusMsgs, 1);
        }
        /// <summary>
        /// Maps a sub-test ID to the bytes to send and sets the fields that ValidateSubTest checks
        /// against. IDs outside 1 to 30 return an empty list.
        /// </summary>
        private List<Byte> illegalMsgAndPacketConfigurationBasedOnEnum(int testCaseID)
        {
            // Resets the name and expected values so that nothing from an earlier sub-test leaks
            // into the checks. illegalPktType and mancode are not reset.
            illegalPktName = string.Empty;
            List<Byte> lstData = new List<byte>();
            expectedDecodedEnum = null;
            DecodedValue = null;
            ParamValue = null;

            try
            {
                switch (testCaseID)
                {
                    case 1:
                        // The literal header byte is followed by random payload bytes of the count
                        // given. The packet type is then derived from the header byte after the
                        // switch.
                        lstData.Add(0x03);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;

                    case 2:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.RevisionNumBadchecksum);
                        // ParamValue copies the same 226. Since DecodedValue is checked first,
                        // ParamValue only affects the no-detach helper call.
                        DecodedValue = 226;
                        ParamValue = (int)DecodedValue;
                        expectedDecodedEnum = MsgDecodedEnum._52QFactor;
                        break;

                    case 3:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ConfigurationInforesendpresentBitset);
                        DecodedValue = 0;
                        expectedDecodedEnum = MsgDecodedEnum._64NextMsg;
                        break;

                    case 4:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._6_BulkPowerMsgBadchecksum);
                        ParamValue = 99;
                        expectedDecodedEnum = MsgDecodedEnum._23AckType; 
                        break;

                    case 5:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Undefinedaaaaaaaabit);
                        DecodedValue = 82;
                        expectedDecodedEnum = MsgDecodedEnum._24NegResponse;
                        break;

                    case 6:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DigitalPingdurationmBadchecksum);
                        DecodedValue = 49;
                        expectedDecodedEnum = MsgDecodedEnum._33StopDigitalPingDuration;
                        break;

                    case 7:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.chargestatusaBitset);
                        // This shares the expected element of sub-test 6, but expects a decoded
                        // value of 0 rather than 49.
                        expectedDecodedEnum = MsgDecodedEnum._33StopDigitalPingDuration;
                        DecodedValue = 0;
                        break;

                    case 8:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Messagebadchecksum);
                        expectedDecodedEnum = MsgDecodedEnum._44F1NroWirelessPower;
                        DecodedValue = 255;
                        break;

                    case 9:
                        lstData.Add(0x16);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;

                    case 10:
                        lstData.Add(0x17);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(1));
                        break;

                    case 11:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.WindowSizebadchecksum);
                        expectedDecodedEnum = MsgDecodedEnum._33StopDigitalPingDuration;
                        DecodedValue = 1;
                        break;

                    case 12:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.DigitalPingFrequencybadchecksum);
                        ParamValue = 57;
                        expectedDecodedEnum = MsgDecodedEnum._45F1NroWirelessPower;
                        break;

                    case 13:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ExtPoweronackcorrupted);
                        // No expected element is set, so the packet is only reported as sent and
                        // passes once found.
                        break;

                    case 14:
                        lstData.Add(0x26);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;

                    case 15:
                        lstData.Add(0x27);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(2));
                        break;

                    case 16:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ExtendWindowparameterbadchecksum);
                        expectedDecodedEnum = MsgDecodedEnum._23AckType;
                        ParamValue = 29795 ;
                        // Returns early so the type is fixed explicitly instead of being derived
                        // from the first byte, as the common code after the switch would do.
                        illegalPktType = MsgType.ExtendedWindowparameters;
                        illegalPktName = EnumHelper.GetEnumDescription(illegalPktType);
                        return lstData;

                    case 17:
                        lstData.Add(0x36);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;

                    case 18:
                        lstData.Add(0x37);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(3));
                        break;

                    case 19:
                        lstData.Add(0x46);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;

                    case 20:
                        lstData.Add(0x47);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;

                    case 21:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Guaranteedpowerclassbitset_Badchecksum);
                        expectedDecodedEnum = MsgDecodedEnum._20WPIDPayload;
                        ParamValue = 2330273;
                        break;

                    case 22:
                        lstData = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.InadequateAppPowerclassbitsetbadchecksum);
                        expectedDecodedEnum = MsgDecodedEnum._20WPIDPayload;
                        ParamValue = 2330273;
                        break;

                    case 23:
                        lstData.Add(0x56);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;

                    case 24:
                        lstData.Add(0x57);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(5));
                        break;

                    case 25:
                        lstData.Add(0x66);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;

                    case 26:
                        lstData.Add(0x67);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(6));
                        break;

                    case 27:
                        lstData.Add(0x71);
                        lstData.Add(0x13);
                        // Stored in the field so that ValidateSubTest can compare it against the
                        // captured packet. Any value up to 65534 fits in the two bytes written
                        // next.
                        mancode=ModuleHelperTPR.RandomValueWithinRange(1, 65534);
                        // Written big-endian: for example, a mancode of 0x1234 is sent as 0x12
                        // followed by 0x34.
                        lstData.Add((byte)((mancode >> 8) & 0xFF));
                        lstData.Add((byte)(mancode & 0xFF));
                        //Payload
                        lstData.AddRange(ObjComm.objhelper.getrandomData(4));
                        break;

                    case 28:
                        lstData.Add(0x76);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;

                    case 29:
                        lstData.Add(0x77);
                        lstData.AddRange(ObjComm.objhelper.getrandomData(7));
                        break;

                    case 30:
                        lstData=ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3._1_BaseIdentificationResend);
                        // The decoded resend bytes are extended with the payload produced for the
                        // BasePacketResend parameter.
                        lstData.AddRange(ObjComm.objhelper.UpdatePayload((int)Parameters.BasePacketResend));
                        break;

                    default:
                        break;
                }
                // The packet type is the first byte cast to MsgType; for example, sub-test 9 sends
                // 0x16, so illegalPktType becomes (MsgType)0x16.
                if (lstData != null && lstData.Count > 0)
                {
                    illegalPktType = (MsgType)lstData[0];
                    illegalPktName = EnumHelper.GetEnumDescription(illegalPktType);
                }
                else FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, MethodBase.GetCurrentMethod().Name + " : Unexpected Event");
                return lstData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugMode, MethodBase.GetCurrentMethod().Name + ex.Message);
                // A failed configuration sends nothing and may leave illegalPktType from an
                // earlier run.
                return new List<byte>();
            }
        }



        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            // Performs no check and reports false regardless of state.
            return false;
        }
    }
}

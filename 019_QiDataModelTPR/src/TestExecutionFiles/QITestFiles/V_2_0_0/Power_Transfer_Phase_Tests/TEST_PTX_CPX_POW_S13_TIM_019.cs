/*
 * Runs one power-transfer timing test case and then grades what was captured. When the test is
 * selected, ExecuteTestcase starts a Gamma-coil test with an extended element list, prompts the
 * operator, and waits for the status messages from AddStatusMsgs before storing the captured
 * messages in qIvalidationhelpers. ValidateTest hands the first stored helper to ValidateSubTest.
 * ValidateSubTest locates a communication phase containing RP_0, the negotiation phase before it
 * and a power transfer phase, checks the specific-request exchange, then times responses to RP
 * packets by signal value against QIProtocolTimeParams. ExecuteTestcase must run before
 * ValidateTest so that the helper list holds data.
 */
using AppFrameWork;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Each override below is called by the TCExecutionAbstract framework, which also provides
    /// ObjComm, testCase and qIvalidationhelpers.
    /// </summary>
    internal class TEST_PTX_CPX_POW_S13_TIM_019 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service bracket the whole method, so the service is stopped
        /// whether or not the test is selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool bResult = false;
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test captures nothing and adds no helper, so its later validation
            // takes the empty-list branch in ValidateTest.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<byte> DecodeElementswithvaldef = new List<byte>();
                // The decoded element list is replaced wholesale here, so the initial empty list
                // only matters if this call returns nothing usable.
                DecodeElementswithvaldef = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.ATC_REQUESTED_PHASE_TIME);
                // Bytes 3 and 16 are appended after the decoded elements in this order, and
                // StartTestCase_V_1_3 receives the combined list.
                DecodeElementswithvaldef.Add(3);
                DecodeElementswithvaldef.Add(16);
                ObjComm.StartTestCase_V_1_3(32, CoilType.GAMMA_COIL, SectionID.SID_PTX_CPX_POW_S13_TIM_019, false, true, DecodeElementswithvaldef);
                // The operator prompts run in sequence: first start power transfer, then bring the
                // source coil. Message capture begins only after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.START_POWERTRANSFER, CoilType.ALPHA_COIL);
                ObjComm.Pol_UserInteractions(TestAction.BRING_SOURCE_COIL, CoilType.GAMMA_COIL);
                // Blocks until the status messages from AddStatusMsgs are seen or the three-minute
                // delay from QITimingParameters runs out. The first argument, 10, is passed
                // through as given.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the captured messages with the NA_V_1_3 subtest and the Gamma coil.
                // Validation reads only index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA_V_1_3, CoilType.GAMMA_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bResult;
        }
        public override bool ValidateTest()
        {
            bool bresult = false;
            // The Count check protects the qIvalidationhelpers[0] access. An empty list means
            // nothing was captured, and the test is marked FAIL_CRITICAL with a setup hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bresult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result already stored on TestResultObject after ValidateSubTest
                // has attached its subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_CRITICAL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bresult;
        }
        /// <summary>
        /// Builds up to three numbered subtests: phase entry (1), RP response timing (2) and the
        /// inserted SRQ/FSK packet (3). Each is attached to qITest only on the branch that settles
        /// it. Any exception is logged, so subtests attached before the throw remain and later ones
        /// are missing.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bresult = false;
            try
            {
                QiDataResultsModel.QITestResult subTest_MsgSnt = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QiDataResultsModel.QITestResult subTest_measure = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of RP packets", 2);
                QiDataResultsModel.QITestResult testSubTest = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify inserted SRQ/fsk data packet", 3);

                // Looks for a communication phase that carries an RP_0 message. Finding it is the
                // only condition for subtest 1 to pass.
                QIPhaseControl powtrans_phaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHT_0_COMMUNICATION_PTx, 0, 0, MsgType.RP_0);
                if (powtrans_phaseControl is not null)
                {
                    subTest_MsgSnt.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(subTest_MsgSnt, true);
                    // Searches backward from the found phase's index for a negotiation phase. The
                    // list searched is qIvalidationhelpers[0], the same helper ValidateTest passes
                    // in.
                    QIPhaseControl prev_phaseControl = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelpers[0].QIPhaseControl, Phase_Type.PHT_1_NEGOTIATION_PTx, powtrans_phaseControl.index);

                    if (prev_phaseControl is not null)
                    {
                        // Two lookups of REQUESTED_POWER_PER_12 specific requests in the
                        // negotiation phase are nested. The one with argument 2 must be found
                        // before the one with argument 3 is tried. Only the packet found with 3 is
                        // verified and has its response judged.
                        QIMsg qsend = ObjComm.objhelper.GetExpectedQIMessage(prev_phaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.REQUESTED_POWER_PER_12, 2);
                        if (qsend is not null)
                        {
                            QIMsg nsend = ObjComm.objhelper.GetExpectedQIMessage(prev_phaseControl.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.REQUESTED_POWER_PER_12, 3);
                            if (nsend is not null)
                            {
                                // VerifySpecificRequest_V2_0 records its own checks on
                                // testSubTest. The response check below then sets that subtest's
                                // result.
                                ObjComm.objhelper.VerifySpecificRequest_V2_0(testSubTest, nsend, 3, -1, 2, 0, 0);
                                QIMsg res = ObjComm.objhelper.GetQImessageResponse(prev_phaseControl.qIMsgs, nsend);
                                if (res is not null)
                                {
                                    // Only an FSK_DATA reply passes. A reply of any other type is
                                    // a critical failure, and the description reports the type
                                    // received.
                                    if (res.msgType == MsgType.FSK_DATA) testSubTest.UpdateTestResult(TestResult.PASS);
                                    else testSubTest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                    testSubTest.UpdateTestDesc(string.Format($"Received {res.msgType} response for SRQ/fsk packet at {StaticHelpers.FormatTime(res.dStartTime, Units.MILLI)}"));
                                }
                                else
                                {
                                    testSubTest.UpdateTestDesc("No response received for SRQ/fsk data packet");
                                    testSubTest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                }
                                qITest.AddTest(testSubTest, true);
                            }
                            else
                            {
                                testSubTest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                testSubTest.UpdateTestDesc("Tester failed to send SRQ/fsk packet");
                                qITest.AddTest(testSubTest, true);
                            }
                        }
                        else
                        {
                            testSubTest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            testSubTest.UpdateTestDesc("Tester failed to send SRQ/rpr packet");
                            qITest.AddTest(testSubTest, true);
                        }
                        // RP_0 packets are gathered from two places. Signal value 0 is taken from
                        // the communication phase, while signal values 1 and 2 come from the power
                        // transfer phase looked up backward from the same index.
                        List<QIMsg> PowTransPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(powtrans_phaseControl.qIMsgs, MsgType.RP_0);
                        QIPhaseControl pow_transfer = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.PHT_2_PWR_TRANSFER_PTx, powtrans_phaseControl.index);
                        List<QIMsg> PTxPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(pow_transfer.qIMsgs, MsgType.RP_0);
                        List<List<QIMsg>> PowTrans = new List<List<QIMsg>>();
                        List<List<QIMsg>> PowTrans1 = new List<List<QIMsg>>();
                        List<List<QIMsg>> PowTrans2 = new List<List<QIMsg>>();
                        // Each kept entry is a two-item list of [packet, response]. Packets with
                        // no response found in the helper's full message list are dropped, so the
                        // list counts only answered packets.
                        foreach (var PTxmessage in PowTransPackets)
                        {
                            List<QIMsg> PTxLst = new List<QIMsg>();
                            QIMsgElement ptxSigval = ObjComm.objhelper.GetQIdecodedElement(PTxmessage.iMsgElements, MsgDecodedEnum.SIGNAL_VALUE);
                            if (ptxSigval.DecodedVal == 0)
                            {
                                QIMsg ptxres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, PTxmessage);
                                if (ptxres is not null)
                                {
                                    PTxLst.Add(PTxmessage);
                                    PTxLst.Add(ptxres);
                                    PowTrans.Add(PTxLst);
                                    PTxLst = new List<QIMsg>();
                                }
                            }
                        }
                        // Same pairing as above, applied to power transfer phase packets whose
                        // SIGNAL_VALUE is 1.
                        foreach (var PTxmessage in PTxPackets)
                        {
                            QIMsgElement ptxSigval = ObjComm.objhelper.GetQIdecodedElement(PTxmessage.iMsgElements, MsgDecodedEnum.SIGNAL_VALUE);
                            if (ptxSigval.DecodedVal == 1)
                            {
                                List<QIMsg> PTxLst = new List<QIMsg>();
                                QIMsg ptxres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, PTxmessage);
                                if (ptxres is not null)
                                {
                                    PTxLst.Add(PTxmessage);
                                    PTxLst.Add(ptxres);
                                    PowTrans1.Add(PTxLst);
                                    PTxLst = new List<QIMsg>();
                                }
                            }
                        }
                        // Same pairing again, for power transfer phase packets whose SIGNAL_VALUE
                        // is 2.
                        foreach (var PTxmessage in PTxPackets)
                        {
                            QIMsgElement ptxSigval = ObjComm.objhelper.GetQIdecodedElement(PTxmessage.iMsgElements, MsgDecodedEnum.SIGNAL_VALUE);
                            if (ptxSigval.DecodedVal == 2)
                            {
                                List<QIMsg> PTxLst = new List<QIMsg>();
                                QIMsg ptxres = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, PTxmessage);
                                if (ptxres is not null)
                                {
                                    PTxLst.Add(PTxmessage);
                                    PTxLst.Add(ptxres);
                                    PowTrans2.Add(PTxLst);
                                    PTxLst = new List<QIMsg>();
                                }
                            }
                        }
                        // A fresh QIProtocolTimeParams supplies t_Response_min and t_Response_max.
                        // A measured gap inside these inclusive bounds passes, and a gap outside
                        // them is a non-critical fail.
                        QIProtocolTimeParams qIProtocolTimeParams = new QIProtocolTimeParams();
                        // dVal is reused by all four timing blocks. Each block overwrites it
                        // before use.
                        double dVal = 0;
                        if (PowTrans.Count > 0)
                        {
                            if (PowTrans[0][1] is not null)
                            {
                                // The gap runs from the end of the packet to the start of its
                                // response. For example, a stop at 1.000 and a response start at
                                // 1.008 give 0.008. The measurement stores dVal * 1000 = 8 with a
                                // milli prefix.
                                dVal = PowTrans[0][1].dStartTime - PowTrans[0][0].dStopTime;
                                // All four timing blocks write results and descriptions to the one
                                // subTest_measure. The combined outcome therefore depends on how
                                // UpdateTestResult handles repeated calls.
                                if ((dVal <= qIProtocolTimeParams.t_Response_max) && (dVal >= qIProtocolTimeParams.t_Response_min)) subTest_measure.UpdateTestResult(TestResult.PASS);
                                else subTest_measure.UpdateTestResult(TestResult.NON_CRITICAL_FAIL);
                                subTest_measure.UpdateTestDesc($"Measured Tresponse for RP/0 packet is {StaticHelpers.FormatTime(dVal, Units.MILLI)} at {StaticHelpers.FormatTime(PowTrans[0][0].dStopTime, Units.MILLI)}");
                                subTest_measure.UpdateTestDesc($"Response received for RP/0 packet is {PowTrans[0][1].msgType} at {StaticHelpers.FormatTime(PowTrans[0][1].dStartTime, Units.MILLI)}");
                                // Links the subtest to the response packet's global index and time
                                // span so the result can be traced to that packet.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest_measure, PowTrans[0][1].GlobalPktIndex, PowTrans[0][1].dStartTime, PowTrans[0][1].dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RESPONSE_TIME, PowTrans[0][1]?.dStopTime.ToString(), dVal * 1000, Measurement_Unit.TIME_IN_SECOND, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                subTest_measure.UpdateTestDesc($"No response received for RP/0 packet at {StaticHelpers.FormatTime(PowTrans[0][0].dStartTime, Units.MILLI)}");
                            }
                        }
                        else
                        {
                            // A missing signal-value-0 pair is reported as FAIL_CRITICAL, but
                            // processing continues with the remaining blocks.
                            subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            subTest_measure.UpdateTestDesc($"No RP/0 packet is sent .");
                        }
                        // Times the first answered RP packet with signal value 1, using the same
                        // gap and bounds as the block above.
                        if (PowTrans1.Count > 0)
                        {
                            if (PowTrans1[0][1] is not null)
                            {
                                dVal = PowTrans1[0][1].dStartTime - PowTrans1[0][0].dStopTime;
                                if ((dVal <= qIProtocolTimeParams.t_Response_max) && (dVal >= qIProtocolTimeParams.t_Response_min)) subTest_measure.UpdateTestResult(TestResult.PASS);
                                else subTest_measure.UpdateTestResult(TestResult.NON_CRITICAL_FAIL);
                                subTest_measure.UpdateTestDesc($"Measured response for RP/1 packet is {StaticHelpers.FormatTime(dVal, Units.MILLI)} at {StaticHelpers.FormatTime(PowTrans1[0][0].dStopTime, Units.MILLI)}");
                                subTest_measure.UpdateTestDesc($"Response received for RP/1 packet is {PowTrans1[0][1].msgType} at {StaticHelpers.FormatTime(PowTrans1[0][1].dStartTime, Units.MILLI)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest_measure, PowTrans1[0][1].GlobalPktIndex, PowTrans1[0][1].dStartTime, PowTrans1[0][1].dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RESPONSE_TIME, PowTrans1[0][1]?.dStopTime.ToString(), dVal * 1000, Measurement_Unit.TIME_IN_SECOND, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                subTest_measure.UpdateTestDesc($"No response received for RP/1 packet at {StaticHelpers.FormatTime(PowTrans1[0][0].dStartTime, Units.MILLI)}");
                            }
                        }
                        else
                        {
                            subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            subTest_measure.UpdateTestDesc($"No RP/1 packet is sent .");
                        }
                        // Times the first answered RP packet with signal value 2, using the same
                        // gap and bounds.
                        if (PowTrans2.Count > 0)
                        {
                            if (PowTrans2[0][1] is not null)
                            {
                                dVal = PowTrans2[0][1].dStartTime - PowTrans2[0][0].dStopTime;
                                if ((dVal <= qIProtocolTimeParams.t_Response_max) && (dVal >= qIProtocolTimeParams.t_Response_min)) subTest_measure.UpdateTestResult(TestResult.PASS);
                                else subTest_measure.UpdateTestResult(TestResult.NON_CRITICAL_FAIL);
                                subTest_measure.UpdateTestDesc($"Measured response for RP/2 packet is {StaticHelpers.FormatTime(dVal, Units.MILLI)} at {StaticHelpers.FormatTime(PowTrans2[0][0].dStopTime, Units.MILLI)}");
                                subTest_measure.UpdateTestDesc($"Response received for RP/2 packet is {PowTrans2[0][1].msgType} at {StaticHelpers.FormatTime(PowTrans2[0][1].dStartTime, Units.MILLI)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest_measure, PowTrans2[0][1].GlobalPktIndex, PowTrans2[0][1].dStartTime, PowTrans2[0][1].dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RESPONSE_TIME, PowTrans2[0][1]?.dStopTime.ToString(), dVal * 1000, Measurement_Unit.TIME_IN_SECOND, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                subTest_measure.UpdateTestDesc($"No response received for RP/2 packet at {StaticHelpers.FormatTime(PowTrans2[0][0].dStartTime, Units.MILLI)}");
                            }
                        }
                        else
                        {
                            subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            subTest_measure.UpdateTestDesc($"No RP/2 packet is sent .");
                        }
                        // Picks a second answered pair, preferring PowTrans1, then PowTrans2, then
                        // PowTrans. For example, with one pair in PowTrans1 and three in
                        // PowTrans2, PowTrans2[1] is chosen. If no group has two pairs, the empty
                        // list leads to the FAIL_CRITICAL branch.
                        List<QIMsg> lst = PowTrans1.Count > 1 ? PowTrans1[1] : PowTrans2.Count > 1 ? PowTrans2[1] : PowTrans.Count > 1 ? PowTrans[1] : new List<QIMsg>();
                        if (lst.Count > 0)
                        {
                            if (lst[1] is not null)
                            {
                                // The gap is computed the same way as for the first pairs. The
                                // measurement here is stamped with the packet's stop time rather
                                // than the response's.
                                dVal = lst[1].dStartTime - lst[0].dStopTime;
                                if ((dVal <= qIProtocolTimeParams.t_Response_max) && (dVal >= qIProtocolTimeParams.t_Response_min)) subTest_measure.UpdateTestResult(TestResult.PASS);
                                else subTest_measure.UpdateTestResult(TestResult.NON_CRITICAL_FAIL);
                                subTest_measure.UpdateTestDesc($"Measured response for RP/2 packet is {StaticHelpers.FormatTime(dVal, Units.MILLI)} at {StaticHelpers.FormatTime(lst[0].dStopTime, Units.MILLI)}");
                                subTest_measure.UpdateTestDesc($"Response received for RP/2 packet is {lst[1].msgType} at {StaticHelpers.FormatTime(lst[1].dStartTime, Units.MILLI)}");
                                ModuleHelperTPR.Map_TestResult_Index_Timing(subTest_measure, lst[1].GlobalPktIndex, lst[1].dStartTime, lst[1].dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.MEASURE_RESPONSE_TIME, lst[0]?.dStopTime.ToString(), dVal * 1000, Measurement_Unit.TIME_IN_SECOND, Measurement_Unit_Prefix.MILLI));
                            }
                            else
                            {
                                subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                                subTest_measure.UpdateTestDesc($"No response received for RP/2 packet at {StaticHelpers.FormatTime(lst[0].dStartTime, Units.MILLI)}");
                            }
                        }
                        else
                        {
                            subTest_measure.UpdateTestResult(TestResult.FAIL_CRITICAL);
                            subTest_measure.UpdateTestDesc($"No RP/2 packet is sent .");
                        }
                        // The timing subtest is attached once, after all four blocks have written
                        // to it.
                        qITest.AddTest(subTest_measure, true);
                    }
                    else
                    {
                        // Without a negotiation phase, the failure is reported on testSubTest
                        // (number 3), and the timing subtest is never attached.
                        testSubTest.UpdateTestResult(TestResult.FAIL_CRITICAL);
                        testSubTest.UpdateTestDesc("BSUT failed to enter Negotiation phase");
                        qITest.AddTest(testSubTest, true);
                    }
                }
                else
                {
                    // Subtest 1 fails when no communication phase with RP_0 is found. Nothing else
                    // is evaluated in that case.
                    subTest_MsgSnt.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    subTest_MsgSnt.UpdateTestResult(TestResult.FAIL_CRITICAL);
                    qITest.AddTest(subTest_MsgSnt, true);
                }
            }
            catch (Exception ex)
            {
                // The exception text is written to the debug log under the test id. The method
                // then returns bresult unchanged.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bresult;
        }
        /// <summary>
        /// Builds the two messages the capture wait watches for: SelEvntAppr, then a
        /// Specific_Request. The strings are shown to the operator when each message is seen or
        /// still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> stsMsgs = new List<StatusMessageElement>();
            StatusMessageElement sSelEvntAppr = new StatusMessageElement(MsgType.SelEvntAppr, false, 1, MsgDecodedEnum.HEADER);
            sSelEvntAppr.strReceivedExpData = "BSUT entered into Negotiation Phase.";
            sSelEvntAppr.strNotreceivedExpData = "BSUT yet to enter into Negotiation Phase, please adjust the coil!";
            stsMsgs.Add(sSelEvntAppr);
            StatusMessageElement sSRQ = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.HEADER);
            sSRQ.strReceivedExpData = "Tester sent SRQ data packet.";
            sSRQ.strNotreceivedExpData = "Tester yet to send SRQ data packet, please adjust the coil!";
            stsMsgs.Add(sSRQ);

            // The list is wrapped together with the count 2, matching the two elements added
            // above.
            return new StatusMessage(stsMsgs, 2);
        }

        /// <summary>
        /// Performs no pre-execution checks.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// Returns false unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

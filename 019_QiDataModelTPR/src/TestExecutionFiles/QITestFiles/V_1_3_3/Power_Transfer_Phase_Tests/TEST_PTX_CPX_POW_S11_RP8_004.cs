/*
 * Runs a Qi v1.3.3 reverse-charging test and judges the captured packet trace. ExecuteTestcase
 * starts the service, prompts the operator to swap coils, and waits for traffic. It then stores
 * one snapshot of the received messages in qIvalidationhelpers. ValidateTest passes that snapshot
 * to ValidateSubTest, which writes three child verdicts: that a power transfer phase exists, that
 * the tester sent RP8 in place of the fourth RP packet, and the T_terminate time from the last RP8
 * to the end of power. When the packet gap alone breaks the 28 ms limit, the time is measured
 * again from a voltage crossover in the live data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelbeTix;
using TelroTraTPR;
using QiDataModelTPR.TestExecutionFiles;
using System.Diagnostics.Tracing;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Overrides the TCExecutionAbstract hooks, so ExecuteTestcase must run before ValidateTest.
    /// Validation only reads the helper that execution added.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_RP8_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false on every path because result is never reassigned. The outcome is carried
        /// by the message snapshot added to qIvalidationhelpers, which ValidateTest reads later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service is called before the selection check and Stop_Service after it, so the
            // service is started and stopped even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test adds no helper, so ValidateTest later takes its INCONCLUSIVE
            // branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Configures the run as Reverse_Charging with Calibration_Coil85 under
                // QISpecVersion.V_1_3_3. The remaining positional arguments are passed as they
                // stand.
                ObjComm.StartTestCase_V_1_3(TestType_V_1_3.Reverse_Charging, CoilType.Calibration_Coil85, SectionID.Section_10, false, true, null, false, -1, true,0,false,false,-1, QISpecVersion.V_1_3_3);
                // The two operator prompts are issued in this order, place with Exit_Tester and
                // then remove Calibration_Coil85, before the message wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Place_Adjust_Coil, CoilType.Exit_Tester, true);
                ObjComm.Pol_UserInteractions(TestAction.Remove_Adjust_Coil, CoilType.Calibration_Coil85, true);

                int ptx_timeout = 180;
                int ptx_timeout_wait = 10;
                // Waits using the wait interval and timeout above, the current iFWmsupdateCount,
                // and the status expectations built by AddStatusMsgs.
                ObjComm.waitforvalidMsgs(ptx_timeout_wait, ptx_timeout, ObjComm.iFWmsupdateCount,this.AddStatusMsgs());
                // Wraps the updated message list in a helper. ValidateTest reads only index 0, so
                // a single helper per run is all that validation uses.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Undefined, CoilType.Calibration_Coil85));
            }

            ObjComm.Stop_Service(testCase.TestId, null, false);
            return result;
        }

        /// <summary>
        /// Delegates to ValidateSubTest for the first captured helper and returns its flag. With no
        /// helper, it marks the whole test INCONCLUSIVE and asks for a re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result object's own TestResult after ValidateSubTest has added
                // the child results to it.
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
        /// Adds up to three child results to qITest: index 1 for the power transfer phase, 2 for
        /// the RP8 pattern, and 3 for T_terminate. Each later check runs only when the earlier
        /// lookups succeed.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;

            try
            {
                // The three children share the spec test ID as a prefix. Their second argument is
                // the index under which each appears.
                QITestResult QITest_TPPResult = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult QITest_RP8_valid = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 2);
                QITestResult QITest_Term_Time = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                // Looks up the power transfer phase with the 0, 1 and RP8 arguments as given. A
                // null result sends the test to the INCONCLUSIVE branch at the end.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 1, MsgType._8_bit_Received_Power);
                if (PowerTransferPhase != null)
                {
                    // The phase verdict is PASS once the phase exists. The missing-negotiation
                    // branch below later changes it to INCONCLUSIVE.
                    QITest_TPPResult.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(QITest_TPPResult);
                    // Finds the Negotiation_phase that precedes PowerTransferPhase.index, so that
                    // RP and RP8 packets logged in that earlier phase can join the sequence.
                    QIPhaseControl PreviousPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, PowerTransferPhase.index);
                    if (PreviousPhase != null)
                    {
                        List<QIMsg> lst1 = new List<QIMsg>();
                        for (int k = 0; k < PreviousPhase.qIMsgs.Count; k++)
                        {
                            // From the earlier phase, keeps every RP8 but only those RP packets
                            // whose next message has an Invalid category. The k + 1 < Count guard
                            // keeps the look-ahead in range, so an RP that is the last message is
                            // dropped. Example: for [RP, Invalid, RP], index 0 is kept and index 2
                            // is dropped.
                            if (((PreviousPhase.qIMsgs[k].msgType == MsgType._24_bit_Received_Power) && (k + 1 < PreviousPhase.qIMsgs.Count) && (PreviousPhase.qIMsgs[k + 1].msgCategory == MsgCategory.Invalid))
                                || PreviousPhase.qIMsgs[k].msgType == MsgType._8_bit_Received_Power)
                            {
                                lst1.Add(PreviousPhase.qIMsgs[k]);
                            }
                        }
                        // Appends every RP and RP8 from the power transfer phase, so the
                        // earlier-phase packets come first in lst1.
                        lst1.AddRange(PowerTransferPhase.qIMsgs.FindAll(x => (x.msgType == MsgType._24_bit_Received_Power || x.msgType == MsgType._8_bit_Received_Power)));

                        // lst2 holds the same message references as lst1, and all pattern scans
                        // below run on lst2.
                        List<QIMsg> lst2 = new List<QIMsg>();
                        lst2.AddRange(lst1);
                        // At least four packets are needed for one RP-RP-RP-RP8 window. With
                        // fewer, only the INCONCLUSIVE RP8 verdict is recorded and no timing check
                        // runs.
                        if (lst2.Count >= 4)
                        {
                            // Holds the RP8 that closes the most recent matched window. If it
                            // stays null, both timing branches below report INCONCLUSIVE.
                            QIMsg Last_RP8 = null;
                            // Two scans are used. When the list starts with RP, windows start at
                            // k. When it starts with RP8, windows start at k + 1 and lst2[k]
                            // itself is not inspected.
                            if (lst2[0].msgType == MsgType._24_bit_Received_Power)
                            {
                                // k < Count - 3 keeps lst2[k + 3] in range. Example: with 8
                                // entries, k runs from 0 to 4.
                                for (int k = 0; k < lst2.Count - 3; k++)
                                {
                                    // Entries at k that are RP8 are skipped without changing the
                                    // verdict.
                                    if (lst2[k].msgType == MsgType._24_bit_Received_Power)
                                    {
                                        if (lst2[k + 1].msgType == MsgType._24_bit_Received_Power)
                                        {
                                            if (lst2[k + 2].msgType == MsgType._24_bit_Received_Power)
                                            {
                                                if (lst2[k + 3].msgType == MsgType._8_bit_Received_Power)
                                                {
                                                    // Each complete window sets PASS and appends its
                                                    // start time to the description. A later window
                                                    // replaces Last_RP8, so the last match wins.
                                                    Last_RP8 = lst2[k + 3];
                                                    QITest_RP8_valid.UpdateTestResult(TestResult.PASS);
                                                    QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP8, at " + StaticHelpers.FormatTime(lst2[k].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k].GlobalPktIndex, lst2[k].dStartTime, lst2[k].dStopTime);
                                                    // Adding 3 plus the loop's own increment moves k to
                                                    // the entry after the RP8. Example:
                                                    // [RP,RP,RP,RP8,RP,RP,RP,RP8] matches at k=0, then
                                                    // at k=4, and Last_RP8 ends as entry 7.
                                                    k = k + 3;
                                                    continue;
                                                }
                                                else
                                                {
                                                    // A fourth RP where RP8 was expected is a FAIL, and
                                                    // the scan stops at the first such window.
                                                    QITest_RP8_valid.UpdateTestResult(TestResult.FAIL);
                                                    QITest_RP8_valid.UpdateTestDesc("RP8 packet is not inserted in place of fourth RP packet");
                                                    QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP, at " + StaticHelpers.FormatTime(lst2[k].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k].GlobalPktIndex, lst2[k].dStartTime, lst2[k].dStopTime);
                                                    break;
                                                }

                                            }
                                            else
                                            {
                                                // An RP8 arriving as the third packet makes the RP8
                                                // verdict INCONCLUSIVE and ends the scan.
                                                QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP8, at " + StaticHelpers.FormatTime(lst2[k].dStartTime, Units.SECONDS));
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k].GlobalPktIndex, lst2[k].dStartTime, lst2[k].dStopTime);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            // An RP8 arriving as the second packet likewise makes
                                            // the verdict INCONCLUSIVE and ends the scan.
                                            QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP8, at " + StaticHelpers.FormatTime(lst2[k].dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k].GlobalPktIndex, lst2[k].dStartTime, lst2[k].dStopTime);
                                            break;
                                        }
                                    }

                                }
                            }
                            else
                            {
                                // k < Count - 4 keeps lst2[k + 4] in range. Example: with 9
                                // entries, k runs from 0 to 4.
                                for (int k = 0; k < lst2.Count - 4; k++)
                                {
                                    if (lst2[k + 1].msgType == MsgType._24_bit_Received_Power)
                                    {
                                        if (lst2[k + 2].msgType == MsgType._24_bit_Received_Power)
                                        {
                                            if (lst2[k + 3].msgType == MsgType._24_bit_Received_Power)
                                            {
                                                if (lst2[k + 4].msgType == MsgType._8_bit_Received_Power)
                                                {
                                                    // A match here records the window start at k + 1 in
                                                    // the description. Unlike the other scan, it does
                                                    // not map index timing.
                                                    Last_RP8 = lst2[k + 4];
                                                    QITest_RP8_valid.UpdateTestResult(TestResult.PASS);
                                                    QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP8 at " + StaticHelpers.FormatTime(lst2[k + 1].dStartTime, Units.SECONDS));
                                                    // Adding 4 plus the loop increment moves k five
                                                    // places past the old start.
                                                    k = k + 4;
                                                    continue;
                                                }
                                                else
                                                {
                                                    // A fourth RP in this window is a FAIL and stops the
                                                    // scan.
                                                    QITest_RP8_valid.UpdateTestResult(TestResult.FAIL);
                                                    QITest_RP8_valid.UpdateTestDesc("RP8 packet is not inserted in place of fourth RP packet");
                                                    QITest_RP8_valid.UpdateTestDesc("Tester sent sequence is RP-RP-RP-RP, at " + StaticHelpers.FormatTime(lst2[k + 1].dStartTime, Units.SECONDS));
                                                    ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k + 1].GlobalPktIndex, lst2[k + 1].dStartTime, lst2[k + 1].dStopTime);
                                                    break;
                                                }

                                            }
                                            else
                                            {
                                                // When the window breaks at its third or second
                                                // packet, the verdict is INCONCLUSIVE and the scan
                                                // stops.
                                                QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                                QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP-RP, at " + StaticHelpers.FormatTime(lst2[k + 1].dStartTime, Units.SECONDS));
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k + 1].GlobalPktIndex, lst2[k + 1].dStartTime, lst2[k + 1].dStopTime);
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP-RP8, at " + StaticHelpers.FormatTime(lst2[k + 1].dStartTime, Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k + 1].GlobalPktIndex, lst2[k + 1].dStartTime, lst2[k + 1].dStopTime);
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        QITest_RP8_valid.UpdateTestDesc("Tester sent sequence of RP-RP8, at " + StaticHelpers.FormatTime(lst2[k + 1].dStartTime, Units.SECONDS));
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_RP8_valid, lst2[k + 1].GlobalPktIndex, lst2[k + 1].dStartTime, lst2[k + 1].dStopTime);
                                        break;
                                    }
                                }
                            }
                            // The RP8 child is added after the scan whatever its result.
                            qITest.AddTest(QITest_RP8_valid);

                            // List.Find returns the first Removal_Of_Power_Signal assertion, in
                            // list order, that starts after the last RP8. With no RP8 it returns
                            // the first such assertion of any time.
                            AssersionMsg msgDet = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Removal_Of_Power_Signal && (Last_RP8 == null || x.dStartTime > Last_RP8.dStartTime));
                            if (msgDet != null)
                            {
                                double Tspace_term_tdetect = 0;
                                if (Last_RP8 != null)
                                {
                                    // Gap in seconds from the end of the last RP8 to the start of
                                    // power removal. The measurement is stored in milliseconds,
                                    // hence the factor of 1000 and the Milli prefix, and is
                                    // labelled with the removal start time.
                                    Tspace_term_tdetect = msgDet.dStartTime - Last_RP8.dStopTime;
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Term_Time, $"{msgDet.dStartTime}", Tspace_term_tdetect * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                    // 0.028 s is the 28 ms limit named in the description.
                                    // Example: RP8 ends at 12.500 s and removal starts at 12.520
                                    // s, so the gap is 0.020 s and the result is PASS, recorded as
                                    // 20 ms.
                                    if (Tspace_term_tdetect <= 0.028)
                                    {
                                        QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                        QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, msgDet.GlobalPktIndex, msgDet.dStartTime, Last_RP8.dStopTime);
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Term_Time, $"{Last_RP8?.dStartTime}", Tspace_term_tdetect * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                    }
                                    else
                                    {

                                        // Fallback for gaps over 28 ms. It queries channel 2 of
                                        // the live data from the last RP8's stop time, and
                                        // GetCrossOverTime is given 0.2 and 1.
                                        double m_dAvgRectV = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Last_RP8.dStopTime, 0.00001, "");
                                        double m_dGetCrossOverTime = FWAppObj.FWHost.RTDataManager.GetCrossOverTime(2, Last_RP8.dStopTime, 0.2, 1);
                                        // A crossover after the RP8 stop replaces the packet gap.
                                        // Example: stop at 12.500 s and crossover at 12.515 s give
                                        // 0.015 s, which is a PASS.
                                        if (Last_RP8.dStopTime < m_dGetCrossOverTime)
                                        {
                                            Tspace_term_tdetect = (m_dGetCrossOverTime - Last_RP8.dStopTime);
                                            // This compares the difference held in
                                            // Tspace_term_tdetect, not the absolute crossover
                                            // time, against 0.028.
                                            if (Tspace_term_tdetect > 0.028)
                                            {
                                                QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                                QITest_Term_Time.UpdateTestResult(TestResult.FAIL);
                                            }
                                            else
                                            {
                                                QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                                QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                            }
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, msgDet.GlobalPktIndex, msgDet.dStartTime, Last_RP8.dStopTime);
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Term_Time, $"{Last_RP8?.dStartTime}", Tspace_term_tdetect * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                        }
                                        else
                                        {
                                            // When the crossover is not after the RP8 stop, the
                                            // check passes with a zero time. No measurement is
                                            // added on this path.
                                            Tspace_term_tdetect = 0;
                                            QITest_Term_Time.UpdateTestDesc("Coil Voltage dropped to < 200mV before transmitting Last RP8 packet");
                                            QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                        }
                                    }
                                    // Both times are in seconds, so 60 is the one-minute window in
                                    // the description. Going past it changes the already-added RP8
                                    // verdict to INCONCLUSIVE.
                                    if (msgDet?.dStartTime - Last_RP8?.dStartTime > 60)
                                    {
                                        QITest_RP8_valid.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        if(Last_RP8!=null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, msgDet.GlobalPktIndex, msgDet.dStartTime, Last_RP8.dStartTime);
                                    }
                                }
                                else
                                {
                                    // With no RP8 found, T_terminate cannot be measured and is
                                    // INCONCLUSIVE.
                                    QITest_Term_Time.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    QITest_Term_Time.UpdateTestDesc("Tester unable to send RP8 packet.");
                                }
                                qITest.AddTest(QITest_Term_Time);
                            }
                            else
                            {
                                // With no removal assertion, looks for a Selection_Phase from
                                // PowerTransferPhase.index onward. A Configuration packet found
                                // there serves as the end marker instead.
                                QIPhaseControl QI_NegoV = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Selection_Phase, PowerTransferPhase.index);
                                if (QI_NegoV != null)
                                {
                                    // Takes the Configuration packet with the argument 1 from that
                                    // phase. Its start time stands in for the removal time in
                                    // every calculation below.
                                    QIMsg CFG2 = ObjComm.objhelper.GetExpectedPacketfromPhase(QI_NegoV, MsgType.Configuration, 1);
                                    double Tspace_term_tdetect = 0;
                                    if (Last_RP8 != null)
                                    {
                                        // Same 28 ms rule as the removal branch. Here the gap is
                                        // measured to the Configuration packet's start, and the
                                        // measurement is labelled with that time.
                                        Tspace_term_tdetect = CFG2.dStartTime - Last_RP8.dStopTime;
                                        testCase?.m_MeasurementObj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Term_Time, $"{CFG2?.dStartTime}", Tspace_term_tdetect * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));

                                        if (Tspace_term_tdetect <= 0.028)
                                        {
                                            QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                            QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, CFG2.GlobalPktIndex, CFG2.dStartTime, Last_RP8.dStopTime);
                                        }
                                        else
                                        {
                                            // Same channel 2 crossover fallback as above, starting
                                            // from the last RP8's stop time.
                                            double m_dAvgRectV = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, Last_RP8.dStopTime, 0.00001, "");
                                            double m_dGetCrossOverTime = FWAppObj.FWHost.RTDataManager.GetCrossOverTime(2, Last_RP8.dStopTime, 0.2, 1);
                                            if (Last_RP8.dStopTime < m_dGetCrossOverTime)
                                            {
                                                Tspace_term_tdetect = (m_dGetCrossOverTime - Last_RP8.dStopTime);
                                                if (Tspace_term_tdetect > 0.028)
                                                {
                                                    QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                                    QITest_Term_Time.UpdateTestResult(TestResult.FAIL);
                                                }
                                                else
                                                {
                                                    QITest_Term_Time.UpdateTestDesc("Measured T_terminate is " + StaticHelpers.FormatTime(Tspace_term_tdetect, Units.SECONDS) + " Limit is <=28 mS");
                                                    QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                                }
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, CFG2.GlobalPktIndex, CFG2.dStartTime, Last_RP8.dStopTime);

                                                testCase?.m_MeasurementObj?.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Term_Time, $"{CFG2?.dStartTime}", Tspace_term_tdetect * 1000, Measurement_Unit.Time, Measurement_Unit_Prefix.Milli));
                                            }
                                            else
                                            {
                                                // A crossover not after the RP8 stop passes with
                                                // zero time, matching the removal branch.
                                                Tspace_term_tdetect = 0;
                                                QITest_Term_Time.UpdateTestDesc("Coil Voltage dropped to < 200mV before transmitting Last RP8 packet");
                                                QITest_Term_Time.UpdateTestResult(TestResult.PASS);
                                            }
                                        }

                                        // Applies the same 60 s limit to the Configuration packet
                                        // start, and on breach sets the RP8 verdict to
                                        // INCONCLUSIVE.
                                        if (CFG2?.dStartTime - Last_RP8?.dStartTime > 60)
                                        {
                                            QITest_RP8_valid.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                            QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                                            if (Last_RP8 != null)
                                                ModuleHelperTPR.Map_TestResult_Index_Timing(QITest_Term_Time, CFG2.GlobalPktIndex, CFG2.dStartTime, Last_RP8.dStartTime);
                                        }
                                    }
                                    else
                                    {
                                        QITest_Term_Time.UpdateTestResult(TestResult.INCONCLUSIVE);
                                        QITest_Term_Time.UpdateTestDesc("Tester unable to send RP8 packet.");
                                    }
                                    qITest.AddTest(QITest_Term_Time);
                                }
                                else
                                {
                                    // Neither a removal assertion nor a later Selection_Phase was
                                    // found, so T_terminate is INCONCLUSIVE.
                                    QITest_Term_Time.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    QITest_Term_Time.UpdateTestDesc("BSUT didn't removed power signal");
                                    qITest.AddTest(QITest_Term_Time);
                                }
                            }
                        }
                        else
                        {
                            // Fewer than four RP or RP8 packets leaves the RP8 verdict
                            // INCONCLUSIVE, and T_terminate is not added.
                            QITest_RP8_valid.UpdateTestResult(TestResult.INCONCLUSIVE);
                            QITest_RP8_valid.UpdateTestDesc("Tester couldnot able to send atleast 4 RP packets.");
                            qITest.AddTest(QITest_RP8_valid);
                        }
                    }
                    else
                    {
                        // Overrides the PASS set above with INCONCLUSIVE when no negotiation phase
                        // precedes power transfer.
                        QITest_TPPResult.UpdateTestDesc("BSUT could not able to enter into Calibration phase before Power transfer phase..");
                        QITest_TPPResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                        qITest.AddTest(QITest_TPPResult);
                    }
                }
                else
                {
                    // No matching power transfer phase means none of the later checks run.
                    QITest_TPPResult.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast four RP packets..");
                    QITest_TPPResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                    qITest.AddTest(QITest_TPPResult);
                }
            }
            catch (Exception es)
            {
                // Any exception in the try is logged to the Liveview debug logger with the test
                // ID. Child results added before it stay in qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Liveview, this.testCase.TestId.ToString() + "--> ValidateTest()" + es);
            }
            // result is never reassigned after its declaration, so the method returns false. The
            // verdicts live in qITest.
            return result;
        }


        #region Exvariables
        /// <summary>
        /// Builds the expectations that waitforvalidMsgs uses while waiting. Each element pairs a
        /// message type with text shown when it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> msgDetails = new List<StatusMessageElement>();

            // The acknowledgement expectation, ordered 1, confirms that communication with the
            // base station is established.
            var FSK = new StatusMessageElement(MsgType.Acknowledgment, false, 1, MsgDecodedEnum.GenericAck_0x18);
            FSK.strReceivedExpData = $"Tester establishes Communication with BSUT.";
            FSK.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            msgDetails.Add(FSK);

            // The RP8 expectation is ordered 2, and the 24-bit RP expectation ordered 3 also
            // carries _1_Byte and 4. These arguments are passed as given.
            var Num_Packets = new StatusMessageElement(MsgType._8_bit_Received_Power, false, 2, MsgDecodedEnum.GenericAck_0x18);
            Num_Packets.strReceivedExpData = $"Tester sent RP8 data packet.";
            Num_Packets.strNotreceivedExpData = $"Tester yet to send RP8 data packet, please adjust the coil!";
            msgDetails.Add(Num_Packets);

            var Packet_Length = new StatusMessageElement(MsgType._24_bit_Received_Power, false, 3, MsgDecodedEnum._1_Byte, 4);
            Packet_Length.strReceivedExpData = $"Tester sent RP data packet.";
            Packet_Length.strNotreceivedExpData = $"Tester yet to send RP data packet, please adjust the coil!";
            msgDetails.Add(Packet_Length);

            // Wraps the three elements in a StatusMessage with 3 as its count argument.
            return new StatusMessage(msgDetails, 3);
        }

        /// <summary>
        /// No pre-execution check is performed.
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
        #endregion
    }
}

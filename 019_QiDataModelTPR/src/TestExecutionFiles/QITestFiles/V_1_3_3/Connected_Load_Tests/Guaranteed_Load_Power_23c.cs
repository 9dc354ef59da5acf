/*
 * Runs a Qi connected-load test case and then checks the captured packet stream against it.
 * ExecuteTestcase starts the service. When the case is selected, it prompts for the high-power
 * coil to be placed and removed and waits for the status sequence built by AddStatusMsgs_C
 * (communication, then loads of 64, 32, 16 and 10 ohms). It stores the updated messages in
 * qIvalidationhelpers, which ValidateTest reads, so execution must come first. ValidateSubTest
 * checks phase control at 4.2V, the order of the load steps, and the control error packets before
 * and between loads. It then measures rectified voltage after the 10 ohm step using the two helper
 * methods at the end.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// Test case class built on TCExecutionAbstract. Its results go into testCase.TestResultObject
    /// as numbered sub-results, and the voltage reading goes into testCase.m_MeasurementObj.
    /// </summary>
    class Guaranteed_Load_Power_23c : TCExecutionAbstract
    {

        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Accepts every case with no checks.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

       public override bool ExecuteTestcase()
        {
            bool execute = false;
            // The service is started for this test ID whether or not the case is selected.
            // Stop_Service below runs on both paths as well.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case adds no validation helper, so ValidateTest reports Error for it.
            if (testCase.TestResultObject.m_IsSelected)
            {

                ObjComm.StartTestCase_V_1_3(9, CoilType.Hi_Power, SectionID.Section_C, false, true);
                ObjComm.Pol_UserInteractions(TestAction.Place, CoilType.Hi_Power);

                ObjComm.Pol_UserInteractions(TestAction.Remove, CoilType.Hi_Power);
                // Blocks until the five status elements from AddStatusMsgs_C are seen or the wait
                // runs out. Only after that are the updated messages collected.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_C());

                // Exactly one helper is added per run, tagged with the enum's default sub-test
                // value and the high-power coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum) ,CoilType.Hi_Power));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);

            return execute;
        }

        public override bool ValidateTest()
        {
            bool execute = false;
            // Only the first helper is validated. An empty list means execution never captured
            // messages.
            if (qIvalidationhelpers.Count>0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Writes back the result the object already holds, after ValidateSubTest has added
                // its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return execute;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool execute = false;

            // Eleven sub-results are created up front with fixed numbers 1 to 11. They are added
            // in a different order: 1 to 5, then 7 to 10, then 6 (only on one path), then 11.
            QITestResult temp1 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Establish Communication with BSUT and Regulate Vr(4.2V) ", 1);
            QITestResult temp2 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Set TPR to 64ohms Load", 2);
            QITestResult temp3 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Set TPR to 32ohms Load", 3);
            QITestResult temp4 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Set TPR to 16ohms Load", 4);
            QITestResult temp5 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Set TPR to 10ohms Load", 5);
            QITestResult temp6 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Measure rectified voltage Vr", 6);
            QITestResult temp7 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets", 7);
            QITestResult temp8 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets", 8);
            QITestResult temp9 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets", 9);
            QITestResult temp10 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets", 10);
            QITestResult temp11 = new QITestResult($"{testCase.TestDetailsfromSpecVersion._testID} : Verify control error packets after applying 10 ohms Load", 11);


          // The remaining steps run only if the BSUT phase check at 4.2V succeeds. Otherwise only
          // sub-result 1 is added, with Error.
          if (ObjComm.objhelper.ValidateBSUT_PTC(temp1,QiPktData.QIPhaseControl, 4.2, 2, false, true))
            {
                testobj.AddTest(temp1, true);
                // If no phase packets come back, only sub-result 1 is recorded and nothing else is
                // checked.
                var qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 10.0, 120);
                if (qigarenteedpowermsgs.Count>0)
                {
                    // Splits the captured messages into Qi packets, used for control error checks,
                    // and assertion packets, which mark load changes.
                    var list = new List<QIMsg>();
                    foreach (var item in qigarenteedpowermsgs)
                        if (item.msgCategory == MsgCategory.QiMsg)
                            list.Add((QIMsg)item);

                    var asrepacks = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssertionMsg).Cast<AssersionMsg>().ToList();
                    // Finds the 64 ohm load assertion. Later steps pass the preceding load as an
                    // extra argument (64, then 32, then 16) so each step is looked up after the
                    // one before it.
                    var asr64ohms = ObjComm.objhelper.GetloadMessage(asrepacks, 64, EloadMode.Ohms);
                    if (asr64ohms != null)
                    {
                        temp2.UpdateTestResult(TestResult.PASS);
                        temp2.UpdateTestDesc($"TPR_1C Switched its load to 64ohms at: {asr64ohms.dStartTime.FormatTime(Units.mS) }");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(temp2, asr64ohms.GlobalPktIndex, asr64ohms.dStartTime, asr64ohms.dStopTime);
                    }
                    else
                    {
                        temp2.UpdateTestResult(TestResult.Error);
                        temp2.UpdateTestDesc("TPR_1C could not switched its load to 64ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(temp2, true);

                    // The control error check for sub-result 7 is anchored on the 64 ohm start
                    // time. Without that assertion there is no window, so it is marked Error.
                    if (asr64ohms != null)
                    {
                        // Only peak-to-peak packets that start before the 64 ohm load are
                        // considered.
                        var pte = list.FindAll(x => x.msgType == MsgType.PeakToPeak && x.dStartTime < asr64ohms.dStartTime);
                        // Asks for 10 consecutive control error values from the set -1, 0, +1. A
                        // null result and a result with fewer than 10 entries both end in Error.
                        var CEls = ObjComm.objhelper.GetMaxConsitiveCEVal(pte, 10, new List<double> { -1, 0, 1 });
                        if (CEls != null)
                        {
                            if (CEls.Count >= 10)
                            {
                                temp7.UpdateTestDesc($"Sequence of Control Error packets with -1, 0, +1 sent before {asr64ohms.MsgDesc}");

                                temp7.UpdateTestResult(TestResult.PASS);
                                // The timing span runs from the first to the last packet of the
                                // found run.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(temp7, CEls.First().GlobalPktIndex, CEls.First().dStartTime, CEls.Last().dStopTime);
                            }
                            else
                            {
                                temp7.UpdateTestDesc($"Control Error packets with -1, 0, +1 count before {asr64ohms.MsgDesc} load is less than 10");
                                temp7.UpdateTestResult(TestResult.Error);
                                // On failure the timing is pinned to the 64 ohm assertion's start,
                                // giving a zero-length span.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(temp7, asr64ohms.GlobalPktIndex, asr64ohms.dStartTime, asr64ohms.dStartTime);
                            }
                        }
                        else
                        {
                            temp7.UpdateTestDesc($"10 Control Error packets with -1, 0, +1 was not found before {asr64ohms.MsgDesc}");
                            temp7.UpdateTestResult(TestResult.Error);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(temp7, asr64ohms.GlobalPktIndex, asr64ohms.dStartTime, asr64ohms.dStartTime);
                        }
                    }
                    else
                    {
                        temp7.UpdateTestDesc($"Load 64ohms was not applied");
                        temp7.UpdateTestResult(TestResult.Error);
                    }
                    var asr32ohms = ObjComm.objhelper.GetloadMessage(asrepacks, 32, EloadMode.Ohms, 64);
                    if (asr32ohms != null)
                    {
                        temp3.UpdateTestResult(TestResult.PASS);
                        temp3.UpdateTestDesc($"TPR_1C Switched its load to 32ohms at:{asr32ohms.dStartTime.FormatTime(Units.mS) }");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(temp3, asr32ohms.GlobalPktIndex, asr32ohms.dStartTime, asr32ohms.dStopTime);
                    }
                    else
                    {
                        temp3.UpdateTestResult(TestResult.Error);
                        temp3.UpdateTestDesc("TPR_1C could not switched its load to 32ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(temp3, true);

                    // Sub-result 8 checks control errors between the 64 and 32 ohm steps. If a
                    // boundary is missing, the earlier load is checked first and named in the
                    // Error text.
                    if (asr64ohms != null)
                    {
                        if (asr32ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(temp8, list, asr64ohms, asr32ohms);
                        else
                        {
                            temp8.UpdateTestDesc($"Load 32ohms was not applied");
                            temp8.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        temp8.UpdateTestDesc($"Load 64ohms was not applied");
                        temp8.UpdateTestResult(TestResult.Error);
                    }

                    var asr16ohms = ObjComm.objhelper.GetloadMessage(asrepacks, 16, EloadMode.Ohms, 32);
                    if (asr16ohms != null)
                    {
                        temp4.UpdateTestResult(TestResult.PASS);
                        temp4.UpdateTestDesc($"TPR_1C Switched its load to 16ohms at:{asr16ohms.dStartTime.FormatTime(Units.mS) }");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(temp4, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                    }
                    else
                    {
                        temp4.UpdateTestResult(TestResult.Error);
                        temp4.UpdateTestDesc("TPR_1C could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(temp4, true);
                    // Same pattern for 32 to 16 ohms, recorded in sub-result 9.
                    if (asr32ohms != null)
                    {

                        if (asr16ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(temp9, list, asr32ohms, asr16ohms);

                        else
                        {
                            temp9.UpdateTestDesc($"Load 16ohms was not applied");
                            temp9.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        temp9.UpdateTestDesc($"Load 32ohms was not applied");
                        temp9.UpdateTestResult(TestResult.Error);
                    }

                    var asr10ohms = ObjComm.objhelper.GetloadMessage(asrepacks, 10, EloadMode.Ohms, 16);
                    if (asr10ohms != null)
                    {
                        temp5.UpdateTestResult(TestResult.PASS);
                        temp5.UpdateTestDesc($"TPR_1C Switched its load to 10ohms at:{asr10ohms.dStartTime.FormatTime(Units.mS) }");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(temp5, asr10ohms.GlobalPktIndex, asr10ohms.dStartTime, asr10ohms.dStopTime);
                    }
                    else
                    {
                        temp5.UpdateTestResult(TestResult.Error);
                        temp5.UpdateTestDesc("TPR_1C could not switched its load to 10ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(temp5, true);
                    // Same pattern for 16 to 10 ohms, recorded in sub-result 10.
                    if (asr16ohms!=null)
                    {
                        if (asr10ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(temp10, list, asr16ohms, asr10ohms);
                        else
                        {
                            temp10.UpdateTestDesc($"Load 10ohms was not applied");
                            temp10.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        temp10.UpdateTestDesc($"Load 16ohms was not applied");
                        temp10.UpdateTestResult(TestResult.Error);
                    }
                    // Sub-results 7 to 10 are added only after all load steps, so they follow 1 to
                    // 5 in the report.
                    testobj.AddTest(temp7, true);
                    testobj.AddTest(temp8, true);
                    testobj.AddTest(temp9, true);
                    testobj.AddTest(temp10, true);
                    // Vr stays 0 unless a measurement is taken. A reading of exactly 0 is later
                    // treated as a failed measurement, not as a voltage out of limits.
                    double Vr = 0;

                    if (asr10ohms != null)
                    {
                        // Keeps Qi messages that start after the 10 ohm assertion and before the
                        // last captured message ends. Last() cannot throw here because the list
                        // was checked to be non-empty.
                        var assmsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QiMsg && x.dStartTime > asr10ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime);
                        var pteqi = assmsgs.Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.PeakToPeak);
                        // Fewer than 10 peak-to-peak packets after 10 ohms is a FAIL for
                        // sub-result 11 without searching for a run.
                        if (pteqi.Count >= 10)
                        {
                            var CElsinPro = ObjComm.objhelper.GetMaxConsitiveCEVal(pteqi, 10, new List<double> { -1, 0, 1 });
                            if (CElsinPro != null)
                            {
                                if (CElsinPro.Count >= 10)
                                {
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(temp11, CElsinPro.Last().GlobalPktIndex, CElsinPro.First().dStartTime, CElsinPro.Last().dStopTime);
                                    temp11.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 10ohms");
                                    temp11.UpdateTestResult(TestResult.PASS);
                                    
                                    // Candidates start at the first message whose start time is at
                                    // or after the start of the last packet in the 10-packet run.
                                    // That packet is therefore itself a candidate. Only
                                    // peak-to-peak packets decoding to -1, 0 or +1 are kept.
                                    var sgachpkts = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, CElsinPro.Last().dStartTime));
                                    QIMsg smatch = null;
                                    // Samples voltage for each candidate 0.1 past its stop time
                                    // and stops at the first reading within 4.12 to 4.28 V. If
                                    // none fit, Vr keeps the last reading. For example, readings
                                    // 4.05 then 4.30 leave Vr at 4.30 and lead to FAIL.
                                    for (int i = 0; i < sgachpkts.Count; i++)
                                    {
                                        Vr = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(2, sgachpkts[i].dStopTime + 0.1, 0.02);

                                        if (Vr>=4.12 && Vr <= 4.28)
                                        {
                                            smatch = sgachpkts[i];
                                            break;
                                        }
                                    }if (sgachpkts?.Count > 0)
                                    {
                                        if (smatch == null)
                                        {
                                            if (Vr != 0)
                                            {
                                                temp6.UpdateTestResult(TestResult.FAIL);
                                                temp6.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is {StaticHelpers.FormatVolt(Vr, Units.mS, 3)} Limits [4.12V ~ 4.28V]");

                                                // On failure, the measurement is stamped with the
                                                // last candidate's start time and the last reading
                                                // taken.
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltagefter10ohm,sgachpkts?.Last().dStartTime.ToString(), Vr, Measurement_Unit.Volt));
                                            }
                                            else
                                            {
                                                temp6.UpdateTestResult(TestResult.Error);
                                                temp6.UpdateTestDesc($"Tester unable to measure rectified voltage");
                                            }
                                        }
                                        else
                                        {
                                            temp6.UpdateTestResult(TestResult.PASS);
                                            // The reported time is the same point that was
                                            // sampled: the matched packet's stop time plus 0.1.
                                            temp6.UpdateTestDesc($"TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is {StaticHelpers.FormatVolt(Vr, Units.mS, 3)} Limits [4.12V ~ 4.28V], Measured time is: {StaticHelpers.FormatTime(smatch.dStopTime + 0.1, Units.mS)}");
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(temp6, smatch.GlobalPktIndex, smatch.dStartTime, smatch.dStopTime);

                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.RectifiedVoltagefter10ohm, smatch?.dStartTime.ToString(), Vr, Measurement_Unit.Volt));
                                        }
                                    }
                                    // Sub-result 6 is added only when the 10-packet run after 10
                                    // ohms was found. On every other path it is left out.
                                    testobj.AddTest(temp6, true);
                                }
                                else
                                {
                                    // This branch and the two below mark sub-result 11 FAIL when
                                    // the post-10 ohm control error run is missing or too short.
                                    temp11.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                                    temp11.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                temp11.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                                temp11.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            temp11.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]");
                            temp11.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        // Without a 10 ohm assertion, no voltage measurement is attempted and
                        // sub-result 11 is Error.
                        temp11.UpdateTestDesc("Tester failed to apply 10ohms");
                        temp11.UpdateTestResult(TestResult.Error);
                    }
                    testobj.AddTest(temp11, true);
                }
            }
            else
            {
                temp1.UpdateTestResult(TestResult.Error);
                temp1.UpdateTestDesc($"Tester could not establish communication with BSUT with Vr= 4.2V ");
                testobj.AddTest(temp1, true);
            }
            return execute;
        }

        /// <summary>
        /// Scans from istartind to the end and keeps peak-to-peak Qi packets whose decoded value is
        /// -1, 0 or +1. A start index equal to the list length gives an empty list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            var qimsgs = new List<QIMsg>();
            // Any exception ends the scan silently, and the packets collected so far are returned.
            try 
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg qiMsg = null;
                    if (msgs[i].msgCategory == MsgCategory.QiMsg)
                    {
                        qiMsg = (QIMsg)msgs[i];
                        if (qiMsg.msgType == MsgType.PeakToPeak)
                        {
                            var v = ObjComm.objhelper.GetQIdecodedElement(qiMsg.iMsgElements, MsgDecodedEnum.Peak2PeakValue);
                            if (v != null)
                            {
                                // The raw value is read as a signed two's-complement byte, so 0xFF
                                // becomes -1 and 0x01 becomes +1. Packets with no decoded element
                                // are skipped.
                                var cnnvrt = StaticHelpers.ConvertTwosComplementByteToInteger((byte)v.ParamValue);
                                if (cnnvrt==-1 || cnnvrt == 1 || cnnvrt == 0)
                                    qimsgs.Add(qiMsg);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return qimsgs;
        }

        /// <summary>
        /// Returns the index of the first message starting at or after dtime. For example, with
        /// start times 1.0, 2.0 and 3.0, a dtime of 2.5 gives 2 and a dtime of 4 gives 3 (the
        /// count). An empty list gives 0.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int vind = 0;
            if (msgs.Count>0)
            {
                bool getind= false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime>=dtime)
                    {vind = i;getind= true;
                        break;
                    }
                }
                // When no message qualifies, the count is returned so a scan starting there finds
                // nothing.
                if (!getind)
                    vind = msgs.Count;
            }
            return vind;
        }
        /// <summary>
        /// Builds the status sequence that ExecuteTestcase waits on. It has a peak-to-peak element
        /// with order 1, then four assertion elements with orders 2 to 5, one per load. The 5
        /// passed to StatusMessage matches the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs_C()
        {
            var msglist = new List<StatusMessageElement>();

            // Only this first element has a not-received text, prompting the user to adjust the
            // coil until communication is seen.
            StatusMessageElement msgel = new StatusMessageElement(MsgType.PeakToPeak, false, 1,MsgDecodedEnum.NONE);
            msgel.strReceivedExpData = "Tester established Communication with BSUT.";
            msgel.strNotreceivedExpData = $"Tester yet to establish Communication with BSUT, please adjust the coil!";
            msglist.Add(msgel);

            var msgel2 = new StatusMessageElement(MsgType.AssertionPacket2, true, 2,MsgDecodedEnum.NONE);
            // Each assertion element carries its expected load in ohms. The values descend 64, 32,
            // 16, 10, the same order that ValidateSubTest checks.
            msgel2.EloadinOhms = 64;
            msgel2.strReceivedExpData = $"Tester draws Load of 64 ohms.";
            msglist.Add(msgel2);

            var msgel3 = new StatusMessageElement(MsgType.AssertionPacket2, true, 3, MsgDecodedEnum.NONE);
            msgel3.EloadinOhms = 32;
            msgel3.strReceivedExpData = $"Tester draws Load of 32 ohms.";
            msglist.Add(msgel3);

            var msgel4 = new StatusMessageElement(MsgType.AssertionPacket2, true, 4, MsgDecodedEnum.NONE);
            msgel4.EloadinOhms = 16;
            msgel4.strReceivedExpData = $"Tester draws Load of 16 ohms.";
            msglist.Add(msgel4);

            var msgel5 = new StatusMessageElement(MsgType.AssertionPacket2, true, 5, MsgDecodedEnum.NONE);
            msgel5.EloadinOhms = 10;
            msgel5.strReceivedExpData = $"Tester draws Load of 10 ohms.";
            msglist.Add(msgel5);
            return new StatusMessage(msglist,5);
        }
    }
}

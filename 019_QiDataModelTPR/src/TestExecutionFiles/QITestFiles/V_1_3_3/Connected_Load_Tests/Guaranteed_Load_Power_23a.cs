/*
 * Runs a connected-load test in which the tester steps its load from 16 to 8 to 3.5 ohms, then
 * grades the captured packet log. ExecuteTestcase starts the service. When the test case is
 * selected, it drives the coil placement actions, waits for the messages listed by AddStatusMsgs_A
 * and stores the captured log as a validation helper. ValidateTest hands the first stored helper
 * to ValidateSubTest, which fills nine numbered sub-results: communication at Vr 4.2 V, each load
 * switch, control error packets before and between switches, control error packets after the
 * 3.5-ohm step, and the rectified voltage measured after it. GetGarenteedpowerCEpakets and
 * Getindexofmsgaftertime choose the packets after which voltage is sampled. ExecuteTestcase must
 * run before ValidateTest, since the helper list it fills is ValidateTest's only input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Connected_Load_Tests
{
    /// <summary>
    /// The framework calls the overrides below in turn. State passes between them through the
    /// inherited qIvalidationhelpers list and testCase.
    /// </summary>
    public class Guaranteed_Load_Power_23a : TCExecutionAbstract
    {


        #region Test Initialization

        public override void PreExecutionCheck()
        {

        }
        /// <summary>
        /// Always lets validation go ahead; no precondition is checked here.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        #endregion Test Initialization


        /// <summary>
        /// Start_Service and Stop_Service bracket every run with the test ID, so Stop_Service is
        /// reached even when the test case is not selected. In that case nothing is captured, no
        /// helper is added, and ValidateTest reports ER.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool returnValue = false;

            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The arguments 7, Embodiment_1 and PTx are passed as given. The Vh_Coil_Placement
                // and Coil_Placement actions then run in that order before any waiting starts.
                ObjComm.StartTestCase_V_1_3(7, CoilType.Embodiment_1, SectionID.PTx);
                ObjComm.Pol_UserInteractions(TestAction.Vh_Coil_Placement, CoilType.Embodiment_1, true);
                ObjComm.Pol_UserInteractions(TestAction.Coil_Placement, CoilType.Embodiment_1, true);
                // Waits using the status list from AddStatusMsgs_A, which names the control error
                // packet and the three load acknowledgements in the order the validation later
                // searches for them.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_A());
                // Getupdatedmsgs is read after the wait, so the helper holds the log as it stands
                // when waiting ends; ValidateTest looks only at the first helper in the list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }


            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);


            return returnValue;
        }
        /// <summary>
        /// Grades from the first captured helper only. An empty list means nothing was captured,
        /// and the whole test is marked ER with a rerun hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool returnValue = false;

            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies, through UpdateTestResult, the result left on TestResultObject after
                // the sub-tests were added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.ER);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return returnValue;
        }
        /// <summary>
        /// Grades one captured log into sub-results on testobj, and later checks depend on earlier
        /// ones. Load switches are looked for only after communication at 4.2 V is confirmed and
        /// phase packets exist. Each control error check between loads needs both switches it sits
        /// between. Sub-results are added in the order 1, 2, 3, 4, 6, 7, 8, then 5 when a voltage
        /// is measured, then 9.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool returnValue = false;
            // The second constructor argument numbers each sub-result from 1 to 9. Numbers 6, 7
            // and 8 share one description and differ only in that number.
            QITestResult Establish_Communication_with_BSUT_and_Regulate_Vr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Establish_Communication_with_BSUT_and_Regulate_Vr(4.2V) ", 1);
            QITestResult SetTPRto16ohmsLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 16ohms_Load ", 2);
            QITestResult SetTPRto8ohmsLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 8ohms Load", 3);
            QITestResult SetTPRto35ohmsLoad = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Set TPR to 3.5ohms Load", 4);
            QITestResult Measure_Rectified_voltage_Vr = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure rectified voltage Vr", 5);

            QITestResult verifycontrolpacketsat16OHMs = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 6);
            QITestResult verifyControlerrorpacketsat8OHMs = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 7);
            QITestResult verifyControlerrorpacketsat35OHMs = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets", 8);
            QITestResult verifyControlerrorpacketsat35OHMs_V = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify control error packets after applying 3.5 ohms Load", 9);
            //Establish Communication with BSUT and Regulate Vr(4.2V)
            if (ObjComm.objhelper.ValidateBSUT_PTC(Establish_Communication_with_BSUT_and_Regulate_Vr, QiPktData.QIPhaseControl, 4.2, 2, false, true))
            {
                // Reached only when ValidateBSUT_PTC accepts the phase control data with the
                // arguments 4.2, 2, false and true. In the else branch the same object is marked
                // ER and added instead.
                testobj.AddTest(Establish_Communication_with_BSUT_and_Regulate_Vr);

                // Phase packets are fetched with 3.5 and 120 as arguments. When the list is empty,
                // the load checks are skipped and only sub-result 2 is reported, as ER.
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 3.5, 120);
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // The log is split into quiet packets, used for control error checks, and
                    // assertion packets, used to find each load switch. Cast<AssersionMsg>
                    // requires every assertion packet to be an AssersionMsg.
                    List<QIMsg> quietmsgs = new List<QIMsg>();
                    foreach (iMsg msg in qigarenteedpowermsgs)
                        if (msg.msgCategory == MsgCategory.Quiet)
                            quietmsgs.Add((QIMsg)msg);
                    var AssertionMsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Assertion).Cast<AssersionMsg>().ToList();
                    // Each load is searched with EloadMode.gtoff. The 8- and 3.5-ohm searches also
                    // pass the preceding load in the sequence, 16 and 8 respectively.
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(AssertionMsgs, 16, EloadMode.gtoff);
                    if (asr16ohms != null)
                    {
                        // A found switch passes, and its packet index plus start and stop times
                        // are mapped to the sub-result; a missing switch gives ER rather than FA.
                        SetTPRto16ohmsLoad.UpdateTestResult(TestResult.PASS);
                        SetTPRto16ohmsLoad.UpdateTestDesc("TPR_1A Switched its load to 16ohms at: " + asr16ohms.dStartTime.FormatTime(), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRto16ohmsLoad, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                    }
                    else
                    {
                        SetTPRto16ohmsLoad.UpdateTestResult(TestResult.ER);
                        SetTPRto16ohmsLoad.UpdateTestDesc("TPR_1A could not switched its load to 16ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(SetTPRto16ohmsLoad);
                    if (asr16ohms != null)
                    {
                        // Only control error packets that start before the 16-ohm switch count
                        // toward the check before that load is applied.
                        var vals=quietmsgs.FindAll(x=>x.msgType == MsgType.Control_Error && x.dStartTime<asr16ohms.dStartTime);
                        // GetMaxConsitiveCEVal is given 10 and the allowed values -1, 0 and +1. A
                        // null result and a result shorter than 10 both give ER, each with its own
                        // description. For example, a returned run of 12 packets passes and is
                        // mapped from its first packet's index and start time to its last packet's
                        // stop time.
                        var maxCEbeforeLoad = ObjComm.objhelper.GetMaxConsitiveCEVal(vals,10,new List<double> { -1,0,1});
                        if (maxCEbeforeLoad!=null)
                        {
                            if (maxCEbeforeLoad.Count>=10)
                            {
                                verifycontrolpacketsat16OHMs.UpdateTestDesc($"Sequence of Control Error packets with -1, 0, +1 sent before {asr16ohms.MsgDesc}",-1);
                                verifycontrolpacketsat16OHMs.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifycontrolpacketsat16OHMs, maxCEbeforeLoad.First().GlobalPktIndex, maxCEbeforeLoad.First().dStartTime, maxCEbeforeLoad.Last().dStopTime);
                            }
                            else
                            {
                                verifycontrolpacketsat16OHMs.UpdateTestDesc($"Control Error packets with -1, 0, +1 count before {asr16ohms.MsgDesc} load is less than 10", -1);
                                verifycontrolpacketsat16OHMs.UpdateTestResult(TestResult.ER);
                                // With no qualifying run, the result is pinned to the 16-ohm
                                // switch packet with a zero-length time span, start to start.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verifycontrolpacketsat16OHMs, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            verifycontrolpacketsat16OHMs.UpdateTestDesc($"10 Control Error packets with -1, 0, +1 was not found before {asr16ohms.MsgDesc}",-1);
                            verifycontrolpacketsat16OHMs.UpdateTestResult(TestResult.ER);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verifycontrolpacketsat16OHMs, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }

                    }
                    else
                    {
                        verifycontrolpacketsat16OHMs.UpdateTestDesc("Load 16ohms was not applied", -1);
                        verifycontrolpacketsat16OHMs.UpdateTestResult(TestResult.ER);
                    }
                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(AssertionMsgs, 8, EloadMode.gtoff, 16);
                    if (asr8ohms != null)
                    {
                        SetTPRto8ohmsLoad.UpdateTestResult(TestResult.PASS);
                        SetTPRto8ohmsLoad.UpdateTestDesc("TPR_1A Switched its load to 8ohms at:" + asr8ohms.dStartTime.FormatTime(), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRto8ohmsLoad, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);
                    }
                    else
                    {
                        SetTPRto8ohmsLoad.UpdateTestResult(TestResult.ER);
                        SetTPRto8ohmsLoad.UpdateTestDesc("TPR_1A could not switched its load to 8ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(SetTPRto8ohmsLoad);
                    // The 8-ohm control error check needs both the 16- and 8-ohm switches, because
                    // ValidateCEbetweenLoad is given the two switch packets as its bounds. A
                    // missing 16-ohm switch is reported ahead of a missing 8-ohm one.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms!=null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(verifyControlerrorpacketsat8OHMs, quietmsgs, asr16ohms, asr8ohms);
                        else
                        {
                            verifyControlerrorpacketsat8OHMs.UpdateTestDesc("Load 8ohms was not applied", -1);
                            verifyControlerrorpacketsat8OHMs.UpdateTestResult(TestResult.ER);
                        }
                    }
                    else
                    {
                        verifyControlerrorpacketsat8OHMs.UpdateTestDesc("Load 16ohms was not applied", -1);
                        verifyControlerrorpacketsat8OHMs.UpdateTestResult(TestResult.ER);
                    }
                        AssersionMsg asr35ohms = ObjComm.objhelper.GetloadMessage(AssertionMsgs, 3.5, EloadMode.gtoff, 8);
                    if (asr35ohms != null)
                    {
                        SetTPRto35ohmsLoad.UpdateTestResult(TestResult.PASS);
                        SetTPRto35ohmsLoad.UpdateTestDesc("TPR_1A Switched its load to 3.5ohms at:" + asr35ohms.dStartTime.FormatTime(), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SetTPRto35ohmsLoad, asr35ohms.GlobalPktIndex, asr35ohms.dStartTime, asr35ohms.dStopTime);
                    }
                    else
                    {
                        SetTPRto35ohmsLoad.UpdateTestResult(TestResult.ER);
                        SetTPRto35ohmsLoad.UpdateTestDesc("TPR_1A could not switched its load to 3.5ohms.verify setup and re-run.", -1);
                    }
                    testobj.AddTest(SetTPRto35ohmsLoad);
                    // The 3.5-ohm check depends only on the 8- and 3.5-ohm switches, so it can
                    // still run when the 16-ohm switch was not found.
                    if (asr8ohms != null)
                    {
                        if (asr35ohms != null)
                            ObjComm.objhelper.ValidateCEbetweenLoad(verifyControlerrorpacketsat35OHMs, quietmsgs, asr8ohms, asr35ohms);
                        else
                        {
                            verifyControlerrorpacketsat35OHMs.UpdateTestDesc("Load 3.5ohms was not applied", -1);
                            verifyControlerrorpacketsat35OHMs.UpdateTestResult(TestResult.ER);
                        }
                    }
                    else
                    {
                        verifyControlerrorpacketsat35OHMs.UpdateTestDesc("Load 8ohms was not applied", -1);
                        verifyControlerrorpacketsat35OHMs.UpdateTestResult(TestResult.ER);
                    }
                    // The three control error results are added together after all load switches
                    // are recorded, which places them after sub-results 2 to 4 on testobj.
                    testobj.AddTest(verifycontrolpacketsat16OHMs);                   
                    testobj.AddTest(verifyControlerrorpacketsat8OHMs);
                    testobj.AddTest(verifyControlerrorpacketsat35OHMs);
                    //Measure rectified voltage Vr
                    double dravgvrvalue = 0;
                    // dravgvrvalue starts at 0 and keeps the last reading taken. A value still 0
                    // after sampling is treated as no measurement further down.
                    if (asr35ohms != null)
                    {
                        // Control error packets are taken from quiet packets that start after the
                        // 3.5-ohm switch and before the last packet in the list stops. At least 10
                        // are needed before the run check is tried.
                        var CEs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Quiet && x.dStartTime > asr35ohms.dStartTime &&
                          x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);                       
                        if (CEs.Count >= 10)
                        {
                            // The run check used before the 16-ohm step is repeated after the
                            // 3.5-ohm step. The three failure branches below all mark sub-result 9
                            // FA with the same limits text, and sub-result 5 is then not added.
                            var maxCEbeforeLoad = ObjComm.objhelper.GetMaxConsitiveCEVal(CEs, 10, new List<double> { -1, 0, 1 });
                            if (maxCEbeforeLoad != null)
                            {
                                if (maxCEbeforeLoad.Count >= 10)
                                {
                                    // Here the mapped packet index is that of the last packet in
                                    // the run, while the time span still covers the whole run.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(verifyControlerrorpacketsat35OHMs_V, maxCEbeforeLoad.Last().GlobalPktIndex, maxCEbeforeLoad.First().dStartTime, maxCEbeforeLoad.Last().dStopTime);
                                    verifyControlerrorpacketsat35OHMs_V.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 3.5ohms", -1);
                                    verifyControlerrorpacketsat35OHMs_V.UpdateTestResult(TestResult.PASS);
                                    // Voltage sampling starts from the first packet in the full
                                    // log whose start time is at or after the start of the run's
                                    // last packet, so that packet is itself a candidate. Only
                                    // control error packets with values -1, 0 or +1 are kept.
                                    List<QIMsg> sampletimeafterload = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, maxCEbeforeLoad.Last().dStartTime));
                                    QIMsg Sucmsg = null;
                                    // Candidates are tried in order. The average rectified voltage
                                    // is read from channel Rectified_Voltage at 0.1 after the
                                    // packet's stop time, with 0.02 as the next argument, and the
                                    // first reading inside 4.12 to 4.28 inclusive wins. Readings
                                    // 4.05, 4.30, 4.20 stop at the third packet with 4.20 and
                                    // pass; readings 4.05 and 4.30 alone leave 4.30 in
                                    // dravgvrvalue and give FA.
                                    for (int csm = 0; csm < sampletimeafterload.Count; csm++)
                                    {
                                        dravgvrvalue = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, sampletimeafterload[csm].dStopTime + 0.1, 0.02, "");
                                        if (dravgvrvalue >= 4.12 && dravgvrvalue <= 4.28)
                                        {
                                            Sucmsg = sampletimeafterload[csm];
                                            break;
                                        }
                                    }
                                    // With no candidates, the loop never reads a voltage, neither
                                    // branch below runs, and sub-result 5 is added as constructed.
                                    if (sampletimeafterload?.Count > 0)
                                    {
                                        if (Sucmsg == null)
                                        {
                                            // A nonzero last reading means a voltage was read but
                                            // never came within the limits. That gives FA,
                                            // recorded against the last candidate's start time; a
                                            // zero reading is taken as no measurement and gives
                                            // ER.
                                            if (dravgvrvalue != 0)
                                            {
                                                Measure_Rectified_voltage_Vr.UpdateTestResult(TestResult.FA);
                                                Measure_Rectified_voltage_Vr.UpdateTestDesc(string.Format("TPR Could not regulate Rectified voltage Vr to 4.2V, Measured regulated Voltage is {0}" +
                                                    " Limits [4.12V ~ 4.28V]", dravgvrvalue.FormatVolt(Units.Rounded, 3)), -1);
                                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, sampletimeafterload?.Last()?.dStartTime.ToString(),
                                                   dravgvrvalue));
                                            }
                                            else
                                            {
                                                Measure_Rectified_voltage_Vr.UpdateTestResult(TestResult.ER);
                                                Measure_Rectified_voltage_Vr.UpdateTestDesc("Tester unable to measure rectified voltage", -1);
                                            }
                                        }
                                        else
                                        {
                                            Measure_Rectified_voltage_Vr.UpdateTestResult(TestResult.PASS);
                                            Measure_Rectified_voltage_Vr.UpdateTestDesc(string.Format("TPR regulated Rectified voltage Vr to 4.2V, Measured regulated Voltage is {0}" +
                                                    " Limits [4.12V ~ 4.28V], Measured time is: {1}",
                                                    dravgvrvalue.FormatVolt(Units.Rounded, 3), $"{(Sucmsg.dStopTime + 0.1).FormatTime()}"), -1);
                                            // The reported time is the sampling time, 0.1 after
                                            // the packet's stop, while the mapped span is the
                                            // packet's own start and stop.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Measure_Rectified_voltage_Vr, Sucmsg.GlobalPktIndex, Sucmsg.dStartTime, Sucmsg.dStopTime);
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.rectified_voltage, Sucmsg?.dStartTime.ToString(),
                                                   dravgvrvalue));
                                        }
                                    }
                                    testobj.AddTest(Measure_Rectified_voltage_Vr);
                                }
                                else
                                {
                                    verifyControlerrorpacketsat35OHMs_V.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1);
                                    verifyControlerrorpacketsat35OHMs_V.UpdateTestResult(TestResult.FA);
                                }
                            }
                            else
                            {
                                verifyControlerrorpacketsat35OHMs_V.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1);
                                verifyControlerrorpacketsat35OHMs_V.UpdateTestResult(TestResult.FA);
                            }
                        }
                        else
                        {
                            verifyControlerrorpacketsat35OHMs_V.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.12V ~ 4.28V]", -1);
                            verifyControlerrorpacketsat35OHMs_V.UpdateTestResult(TestResult.FA);
                        }
                    }
                    else
                    {
                        // Reached when no 3.5-ohm switch was found; this gives ER rather than FA,
                        // and sub-result 5 is not added.
                        verifyControlerrorpacketsat35OHMs_V.UpdateTestDesc($"Tester failed to apply 3.5ohms", -1);
                        verifyControlerrorpacketsat35OHMs_V.UpdateTestResult(TestResult.ER);
                    }
                    testobj.AddTest(verifyControlerrorpacketsat35OHMs_V);
                }
                else
                {
                    // Without phase packets, only sub-result 2 carries the error, and sub-results
                    // 3 to 9 are never added.
                    SetTPRto16ohmsLoad.UpdateTestResult(TestResult.ER);
                    SetTPRto16ohmsLoad.UpdateTestDesc("Could not capture load step messages, Verify the setup and rerun", -1);
                    testobj.AddTest(SetTPRto16ohmsLoad);
                }

            }
            else
            {
                // When communication at 4.2 V is not confirmed, none of the load checks run and
                // only sub-result 1 is reported.
                Establish_Communication_with_BSUT_and_Regulate_Vr.UpdateTestResult(TestResult.ER);
                Establish_Communication_with_BSUT_and_Regulate_Vr.UpdateTestDesc($"Tester could not establish communication with BSUT with Vr= 4.2V ", -1);
                testobj.AddTest(Establish_Communication_with_BSUT_and_Regulate_Vr);
            }
            return returnValue;
        }

        /// <summary>
        /// Collects, from istartind to the end of msgs, the quiet control error packets whose
        /// decoded control error value is -1, 0 or +1. The raw ParamValue is cast to a byte and
        /// read as two's complement, so 0xFF gives -1 and is kept, while 0x02 gives 2 and is
        /// dropped. A packet without a decoded ControlError element is skipped. Any exception ends
        /// the scan and returns the packets gathered so far, and an istartind equal to msgs.Count
        /// returns an empty list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> qimsgs = new List<QIMsg>();
            try
            {
                for (int Pkt = istartind; Pkt < msgs.Count; Pkt++)
                {
                    QIMsg qigarenteedpowermsg = null;
                    if (msgs[Pkt].msgCategory == MsgCategory.Quiet)
                    {
                        qigarenteedpowermsg = (QIMsg)msgs[Pkt];
                        {
                            if (qigarenteedpowermsg.msgType == MsgType.Control_Error)
                            {
                                var cerr = ObjComm.objhelper.GetQIdecodedElement(qigarenteedpowermsg.iMsgElements, MsgDecodedEnum.ControlError);
                                if (cerr != null)
                                {
                                    int CErrvals = ((byte)cerr.ParamValue).ConvertTwosComplementByteToInteger();
                                    if (CErrvals == 0 || CErrvals == 1 || CErrvals == -1)
                                    {
                                        qimsgs.Add(qigarenteedpowermsg);
                                    }
                                }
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
        /// Returns the index of the first message whose start time is at or after dtime, scanning
        /// from the front. For starts 1.0, 2.0, 3.0, a dtime of 2.0 gives 1, and a dtime of 5.0
        /// gives 3, which is msgs.Count. An empty list gives 0, which also equals its count, so
        /// callers get an empty range either way.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int istartind = 0;
            if (msgs.Count > 0)
            {
                bool bfound = false;
                for (int Pkt = 0; Pkt < msgs.Count; Pkt++)
                {
                    if (msgs[Pkt].dStartTime >= dtime)
                    {
                        istartind = Pkt;
                        bfound = true;
                        break;
                    }
                }
                if (!bfound)
                    istartind = msgs.Count;
            }
            return istartind;
        }
        /// <summary>
        /// Builds the status list passed to waitforvalidMsgs: one control error element numbered 1,
        /// then three TPR_RX_51_ACK elements numbered 2 to 4 for loads of 16, 8 and 3.5 ohms. That
        /// matches the order ValidateSubTest searches for the switches. The 4 given to
        /// StatusMessage equals the number of elements added.
        /// </summary>
        public StatusMessage AddStatusMsgs_A()
        {
            List<StatusMessageElement> elements = new List<StatusMessageElement>();
            StatusMessageElement statuselemennt;

            // The control error element's texts report whether communication with the BSUT is
            // established, and it is the only element that sets a not-received text.
            statuselemennt = new StatusMessageElement(MsgType.Control_Error, false, 1);
            statuselemennt.strReceivedExpData = "Tester established Communication with BSUT.";
            statuselemennt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            elements.Add(statuselemennt);


            // Each acknowledgement element carries its load in EloadinOhms, and its number follows
            // the load sequence 16, 8, 3.5.
            statuselemennt = new StatusMessageElement(MsgType.TPR_RX_51_ACK, true, 2);
            statuselemennt.EloadinOhms = 16;
            statuselemennt.strReceivedExpData = "Tester draws Load of 16 ohms.";
            elements.Add(statuselemennt);

            statuselemennt = new StatusMessageElement(MsgType.TPR_RX_51_ACK, true, 3);
            statuselemennt.EloadinOhms = 8;
            statuselemennt.strReceivedExpData = "Tester draws Load of 8 ohms.";
            elements.Add(statuselemennt);

            statuselemennt = new StatusMessageElement(MsgType.TPR_RX_51_ACK, true, 4);
            statuselemennt.EloadinOhms = 3.5;
            statuselemennt.strReceivedExpData = "Tester draws Load of 3.5 ohms";
            elements.Add(statuselemennt);
            
            StatusMessage strmsg = new StatusMessage(elements, 4);

            return strmsg;
        }


    }
}

/*
 * Runs one guaranteed-load-power compliance case with a 683k transmitter coil, then grades the
 * captured traffic. ExecuteTestcase starts the message services and prompts the user to place the
 * coil. It waits for valid messages against the checklist from AddStatusMsgs_E and stores the
 * captured packets as one validation helper. ValidateTest hands the first stored helper to
 * ValidateSubtest5, which finds the 16, 8 and 5 ohm load-switch events, checks runs of control
 * error values around them and measures the rectified voltage. ExecuteTestcase must run before
 * ValidateTest, because qIvalidationhelpers is filled only there.
 */
using AppFrameWork;
using TelroTraTPR;
using LordeLix;
using System;
using System.Linq;
using System.Collections.Generic;

using QiDataResultsModel;
using static QiDataModelTPR.ModuleHelperTPR;


namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Carries the captured packets from ExecuteTestcase to ValidateTest through
    /// qIvalidationhelpers, so one instance must serve both calls.
    /// </summary>
    class TD_6_2_12_Guaranteed_Load_Power_23e : iTestCase
    {
        /// <summary>
        /// Null until the caller assigns it; ExecuteTestcase and ValidateTest both dereference it
        /// without a check.
        /// </summary>
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// ValidateTest reads only index 0, so any helper added after the first is ignored.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private List<QIvalidationhelper> _qivalidation = null;
        public TD_6_2_12_Guaranteed_Load_Power_23e()
        {
            // ObjComm and m_ObjComm are the same field, so the methods below use both names for
            // one communication object.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            // Declare a class level list
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Results are not reported through the return value, which stays false on every path. A
        /// selected case leaves one helper in qIvalidationhelpers, and an unselected case leaves
        /// the list empty.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bSusccess = false;
            // Start IFW and FW Messages services.
            ObjComm.Start_Service(testCase.TestId.ToString());

            //STPR_6_2_12_23e Guaranteed Load Power - TPR 683k Coil

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Uses the same 683k coil type that the stored helper is tagged with below, so the
                // capture and the setup refer to one coil.
                ObjComm.StartTestCase_V_1_3(12, CoilType.Tx_683k_MAX8, SectionID.Sec_6_Rx, false, true);
                // Adjust the coil alignement 
                ObjComm.Pol_UserInteractions(TestAction.Align, CoilType.Tx);
                // The user is prompted to align first and then to drop the coil, in that order,
                // before the timed wait starts.
                ObjComm.Pol_UserInteractions(TestAction.Drop, CoilType.Tx_683k_MAX8);
                // wait for 5 mins 
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_E());
                // Get All Valid Packets after 5 mins
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.STPR_5s, CoilType.Tx_683k_MAX8));
            }

            //Suspend FW and IFW services
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return bSusccess;
        }

        /// <summary>
        /// Turns the capture into sub-results on testCase.TestResultObject. Only the first helper
        /// is validated, and an empty list marks the whole case INCOMPLETE.
        /// </summary>
        public bool ValidateTest()
        {
            bool bSuccess = false;
            // The list is empty when ExecuteTestcase skipped the unselected case or was never
            // called, and this branch sends both to INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {

                ValidateSubtest5(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back through UpdateTestResult
                // after ValidateSubtest5 has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                // The -1 is passed to UpdateTestDesc along with the message, as is.
                testCase.TestResultObject.UpdateTestDesc($"Could not capture complete messages, Verify the setup and rerun", -1);
            }

            return bSuccess;
        }

        /// <summary>
        /// Builds nine sub-results: communication, three load switches, Vr, two CE checks between
        /// loads, and CE runs before 16 ohms and after 5 ohms. They are added in the order 1, 2, 3,
        /// 4, 6, 7, 8, 5, 9. If communication fails, only Subtest1 is added. If no guaranteed-phase
        /// packets are found, nothing after Subtest1 is added. Subtest5 is added only when a run of
        /// ten CEs was found after the 5 ohm switch.
        /// </summary>
        public bool ValidateSubtest5(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bSusccess = false;

            //Create and Populate Test Results
            QITestResult Subtest1 = new QITestResult($"TD 6_2_12_23(e) : Establish Communication with BSUT and Regulate Vr(5V) ", 1);
            QITestResult Subtest2 = new QITestResult($"TD 6_2_12_23(e) : Set TPR to 16ohms Load ", 2);
            QITestResult Subtest3 = new QITestResult($"TD 6_2_12_23(e) : Set TPR to 8ohms Load", 3);
            QITestResult Subtest4 = new QITestResult($"TD 6_2_12_23(e) : Set TPR to 5ohms Load", 4);
            QITestResult Subtest5 = new QITestResult($"TD 6_2_12_23(e) : Measure rectified voltage Vr", 5);
            QITestResult Subtest6 = new QITestResult($"TD 6_2_12_23(e) : Verify control error packets", 6);
            QITestResult Subtest7 = new QITestResult($"TD 6_2_12_23(e) : Verify control error packets", 7);
            QITestResult Subtest8 = new QITestResult($"TD 6_2_12_23(e) : Verify control error packets", 8);
            QITestResult Subtest9 = new QITestResult($"TD 6_2_12_23(e) : Verify control error packets after applying 5 ohms Load", 9);
            // ValidateBSUT_PTC receives Subtest1 to fill in. When it returns false, the else
            // branch at the end overwrites Subtest1 as INCOMPLETE and stops there.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(Subtest1, QiPktData.QIPhaseControl, 5, 2))
            {
                testobj.AddTest(Subtest1, true);
                // Get Qi appropiate control error packets which are sent during garenteed power phase
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 5, 120);
                // An empty packet list skips every later subtest, leaving only Subtest1 in the
                // result.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // The packets are split by category. The QI messages feed the CE windows, and
                    // the assertion messages below carry the load-switch events with their
                    // timestamps and packet indexes.
                    List<QIMsg> qiMsgs = new List<QIMsg>();
                    foreach (var item in qigarenteedpowermsgs)
                        if (item.msgCategory == MsgCategory.QIMsg)
                            qiMsgs.Add(item as QIMsg);
                    var asr = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssersionMsg).Cast<AssersionMsg>().ToList();
                    // The 16 ohm lookup has no fourth argument. The 8 and 5 ohm lookups below pass
                    // the previous step's resistance (16, then 8) as a fourth argument.
                    var asr16ohms = ObjComm.objhelper.GetloadMessage(asr, 16, EloadMode.Rectifier_Regulation);
                    if (asr16ohms != null)
                    {
                        // Adding Sucessful Result
                        Subtest2.UpdateTestResult(TestResult.PASS);
                        Subtest2.UpdateTestDesc($"TPR_1E Switched its load to 16ohms at: {StaticHelpers.FormatTime(asr16ohms.dStartTime, Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest2, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                        // Each load switch also records a measurement entry, keyed by the event's
                        // start time as a string.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr16ohms.dStartTime.ToString(), "16", Measurement_Unit.Ohms, "None"));

                    }
                    else
                    {
                        // A missing load event counts as INCOMPLETE rather than FAIL, since it
                        // points to the setup rather than to the device.
                        Subtest2.UpdateTestResult(TestResult.INCOMPLETE);
                        Subtest2.UpdateTestDesc($"TPR_1E could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest2, true);

                    // The pre-16 ohm CE window can be built only when the 16 ohm event exists,
                    // because that event's start time bounds the window.
                    if (asr16ohms != null)
                    {
                        // Get All control error packets with in garenteed power phase before applied 16 ohms
                        var qibefore16ohmsmsgs = qiMsgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime < asr16ohms.dStartTime);

                        // get 10 sent continuous CE -1,0,1
                        var qica16ohms = m_ObjComm.objhelper.GetMaxConsitiveCEVal(qibefore16ohmsmsgs, 10, new List<double>() { -1.0, 0.0, 1.0 });
                        // A null result and a run shorter than ten both end INCOMPLETE. Both map a
                        // zero-width span at the 16 ohm event, where start equals stop.
                        if (qica16ohms != null)
                        {
                            // A run of 7 consecutive CEs with values in {-1, 0, 1} lands here as
                            // INCOMPLETE, and a run of 10 or more passes.
                            if (qica16ohms.Count >= 10)
                            {
                                // Add Result
                                Subtest6.UpdateTestDesc($"Sequence of Control Error packets with -1, 0, +1 sent before {asr16ohms.MsgDesc}");
                                Subtest6.UpdateTestResult(TestResult.PASS);
                                // The packet index comes from the first CE of the run, and the
                                // span runs from that CE's start to the last CE's stop.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest6, qica16ohms.First().GlobalPktIndex, qica16ohms.First().dStartTime, qica16ohms.Last().dStopTime);

                            }
                            else
                            {
                                Subtest6.UpdateTestDesc($"Control Error packets with -1, 0, +1 count before {asr16ohms.MsgDesc} load is less than 10");
                                Subtest6.UpdateTestResult(TestResult.INCOMPLETE);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            Subtest6.UpdateTestDesc($"10 Control Error packets with -1, 0, +1  was not found before {asr16ohms.MsgDesc}");
                            Subtest6.UpdateTestResult(TestResult.INCOMPLETE);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }

                    }
                    else
                    {
                        // No timing is mapped here, because there is no event to anchor it to.
                        Subtest6.UpdateTestDesc($"Load 16ohms was not applied");
                        Subtest6.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    var asr8ohms = m_ObjComm.objhelper.GetloadMessage(asr, 8, EloadMode.Rectifier_Regulation, 16);
                    if (asr8ohms != null)
                    {
                        // Adding Sucessful Result
                        Subtest3.UpdateTestResult(TestResult.PASS);
                        Subtest3.UpdateTestDesc($"TPR_1E Switched its load to 8ohms at:{StaticHelpers.FormatTime(asr8ohms.dStartTime, Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest3, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr8ohms.dStartTime.ToString(), "8", Measurement_Unit.Ohms, "None"));
                    }
                    else
                    {
                        Subtest3.UpdateTestResult(TestResult.INCOMPLETE);
                        Subtest3.UpdateTestDesc($"TPR_1E could not switched its load to 8ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest3, true);

                    // ValidateCEbetweenLoad grades Subtest7 on the QI messages lying between the
                    // two load events, so it needs both events. When both are missing, the outer
                    // check reports the 16 ohm one.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(Subtest7, qiMsgs, asr16ohms, asr8ohms);
                        }
                        else
                        {
                            Subtest7.UpdateTestDesc($"Load 8ohms was not applied");
                            Subtest7.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        Subtest7.UpdateTestDesc($"Load 16ohms was not applied");
                        Subtest7.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // The 5 ohm lookup is not gated on the 8 ohm result, so Subtest4 can pass even
                    // when Subtest3 did not.
                    var asr5ohms = m_ObjComm.objhelper.GetloadMessage(asr, 5, EloadMode.Rectifier_Regulation, 8);
                    if (asr5ohms != null)
                    {
                        // Adding Sucessful Result

                        Subtest4.UpdateTestResult(TestResult.PASS);
                        Subtest4.UpdateTestDesc($"TPR_1E Switched its load to 5ohms at:{StaticHelpers.FormatTime(asr5ohms.dStartTime, Units.MILLI)}");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest4, asr5ohms.GlobalPktIndex, asr5ohms.dStartTime, asr5ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr5ohms.dStartTime.ToString(), "5", Measurement_Unit.Ohms, "None"));
                    }
                    else
                    {
                        Subtest4.UpdateTestResult(TestResult.INCOMPLETE);
                        Subtest4.UpdateTestDesc($"TPR_1E could not switched its load to 5ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest4, true);

                    // Same gating as Subtest7, one step later: the 8 ohm event is checked first,
                    // then the 5 ohm event.
                    if (asr8ohms != null)
                    {
                        if (asr5ohms != null)
                        {
                            m_ObjComm.objhelper.ValidateCEbetweenLoad(Subtest8, qiMsgs, asr8ohms, asr5ohms);
                        }
                        else
                        {
                            Subtest8.UpdateTestDesc($"Load 5ohms was not applied");
                            Subtest8.UpdateTestResult(TestResult.INCOMPLETE);
                        }
                    }
                    else
                    {
                        Subtest8.UpdateTestDesc($"Load 8ohms was not applied");
                        Subtest8.UpdateTestResult(TestResult.INCOMPLETE);
                    }

                    // Order is made purposely,it may not be in order of test id
                    testobj.AddTest(Subtest6, true);
                    // Subtests 6, 7 and 8 are filled above, but they are added only after the
                    // load-switch subtests 2, 3 and 4.
                    testobj.AddTest(Subtest7, true);
                    testobj.AddTest(Subtest8, true);



                    // vr stays 0 unless at least one candidate packet is measured. The Vr grading
                    // below reads 0 as "no measurement" and non-zero as a real reading.
                    double vr = 0;
                    // Without a 5 ohm event, Subtest9 is INCOMPLETE and Subtest5 is never added.
                    if (asr5ohms != null)
                    {
                        // From 5ohms time stamp get the ce's to check the 10 ce sent continious
                        var qimsgsafter5ohm = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QIMsg
                        && x.dStartTime > asr5ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x =>
                            x.msgType == MsgType.Control_Error);
                        // The window holds CE packets that start strictly after the 5 ohm event
                        // and before the stop time of the last guaranteed-phase packet. Fewer than
                        // ten of them fails Subtest9 before any run search.
                        if (qimsgsafter5ohm.Count >= 10)
                        {
                            var qimax5CE = m_ObjComm.objhelper.GetMaxConsitiveCEVal(qimsgsafter5ohm, 10, new List<double>() { -1.0, 0.0, 1.0 });
                            if (qimax5CE != null)
                            {
                                if (qimax5CE.Count >= 10)
                                {
                                    // Unlike Subtest6, the packet index comes from the last CE of
                                    // the run, while the span still runs from the first CE's start
                                    // to the last CE's stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest9, qimax5CE.Last().GlobalPktIndex, qimax5CE.First().dStartTime, qimax5CE.Last().dStopTime);
                                    Subtest9.UpdateTestDesc($"Tester sent Sequence of Control Error packets with -1, 0, +1  sent after applying 5ohms");
                                    Subtest9.UpdateTestResult(TestResult.PASS);
                                    // Now you have qixthmsg to get the corresponding power packet which is sent 0.1 Secs after qimax5ce msg.
                                    // get the corresponding QiDatapacket afetr 10 CEs with -1,0,1
                                    var qiindex = Getindexofmsgaftertime(qigarenteedpowermsgs, qimax5CE.Last().dStartTime);
                                    // Getindexofmsgaftertime returns the first packet whose start
                                    // is at or after the last run CE's start. That includes the CE
                                    // itself, so the scan starts at it and collects every later CE
                                    // valued -1, 0 or +1 as a Vr candidate.
                                    var qixthmsgstmp = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, qiindex);
                                    QIMsg qimmsg = null;
                                    // test rig period is 10ms so around 10 powerpackets are sent after 10 CEs we need atleast 01 that is 0.1s after 10 ce
                                    for (int li = 0; li < qixthmsgstmp.Count; li++)
                                    {
                                        // get the average vr for next 20 ms after the 0.1 sec recv.
                                        vr = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, qixthmsgstmp[li].dStopTime + 0.1, 0.02, "");
                                        // The bounds are inclusive: a 4.95 V reading takes that
                                        // packet and stops the loop, while 5.12 V moves on to the
                                        // next candidate. Each rejected reading overwrites vr, so
                                        // after the loop vr holds the last packet's reading.
                                        if (vr >= 4.9 && vr <= 5.1)
                                        {
                                            qimmsg = qixthmsgstmp[li];
                                            break;
                                        }
                                    }

                                    // Validate againts limits
                                    if (qixthmsgstmp?.Count > 0)
                                    {
                                        // No candidate fell within limits. A non-zero vr is the
                                        // last candidate's reading and gives FAIL, while vr still
                                        // 0 gives INCOMPLETE.
                                        if (qimmsg == null)
                                        {

                                            if (vr != 0)
                                            {
                                                Subtest5.UpdateTestResult(TestResult.FAIL);
                                                Subtest5.UpdateTestDesc($"TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is {StaticHelpers.FormatVolt(vr, Units.millivolts)} Limits [4.9V ~ 5.1V]");
                                                // The failing measurement is stamped with the start
                                                // of the last candidate packet, the one whose
                                                // reading vr holds.
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qixthmsgstmp.Last().dStartTime.ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else
                                            {
                                                Subtest5.UpdateTestResult(TestResult.INCOMPLETE);
                                                Subtest5.UpdateTestDesc($"Tester unable to measure rectified");
                                            }
                                        }
                                        else
                                        {
                                            // The reported measurement time is the qualifying
                                            // packet's stop time plus the 0.1 s offset used for
                                            // the reading.
                                            Subtest5.UpdateTestResult(TestResult.PASS);
                                            Subtest5.UpdateTestDesc($"TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is {StaticHelpers.FormatVolt(vr, Units.millivolts)} Limits [4.9V ~ 5.1V], Measured time is: {StaticHelpers.FormatTime(qimmsg.dStopTime + 0.1, Units.MILLI)}");
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest5, qimmsg.GlobalPktIndex, qimmsg.dStartTime, qimmsg.dStopTime);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qimmsg.dStartTime.ToString(), vr.ToString(), Measurement_Unit.Volt, "None"));

                                        }
                                    }

                                    // When no candidate packet exists, Subtest5 is still added,
                                    // with no result or description set in this method.
                                    testobj.AddTest(Subtest5, true);
                                }
                                else
                                {
                                    // The three FAIL branches for Subtest9 share one message, and
                                    // none of them adds Subtest5.
                                    Subtest9.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                                    Subtest9.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                Subtest9.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                                Subtest9.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            Subtest9.UpdateTestDesc($"Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                            Subtest9.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        Subtest9.UpdateTestDesc($"Tester failed to apply 5ohms");
                        Subtest9.UpdateTestResult(TestResult.INCOMPLETE);
                    }
                    // Subtest9 is added on every path inside the packet check, whatever its
                    // outcome.
                    testobj.AddTest(Subtest9, true);
                }
            }
            else
            {
                // Only Subtest1 is added on this path, and the returned value stays false here as
                // on every other path.
                Subtest1.UpdateTestResult(TestResult.INCOMPLETE);
                Subtest1.UpdateTestDesc($"Tester could not establish communication with BSUT with Vr= 5V ");
                testobj.AddTest(Subtest1, true);
            }
            return bSusccess;
        }

        //Here you Get apropriate CE Packets which are sent during guaranteed power stage
        public List<QIMsg> GetGarenteedpowerCEpakets(List<AppFrameWork.iMsg> msgs, int istartind)
        {
            // Scans from istartind to the end and keeps CE packets whose decoded value, read as a
            // two's-complement byte, is -1, 0 or +1. For example, raw 0xFF becomes -1 and is kept,
            // and 0x02 becomes 2 and is dropped.
            List<QIMsg> qimsges = new List<QIMsg>();
            // Any exception ends the scan early, and the packets collected so far are returned
            // without an error.
            try
            {
                // A start index equal to msgs.Count, as returned when no later packet exists,
                // gives an empty list.
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg pkt = null;
                    if (msgs[i].msgCategory == MsgCategory.QIMsg)
                    {
                        pkt = msgs[i] as QIMsg;
                        if (pkt.msgType == MsgType.Control_Error)
                        {
                            // A CE packet without a decoded Control_Error_Value element is skipped
                            // rather than treated as zero.
                            var item = m_ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (item != null)
                            {
                                int iCE = StaticHelpers.ConvertTwosComplementByteToInteger((byte)item.ParamValue);
                                if (iCE == 0 || iCE == 1 || iCE == -1)
                                {
                                    qimsges.Add(pkt);
                                }
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
            return qimsges;
        }

        //Here you Get Index of packet recv/sent after given time stamp dtime
        public int Getindexofmsgaftertime(List<AppFrameWork.iMsg> msgs, double dtime)
        {
            // Returns the index of the first message starting at or after dtime. An empty list
            // gives 0, and a time past every message gives msgs.Count. For example, with starts
            // [1.0, 1.2, 1.5], dtime 1.2 gives 1 and dtime 2.0 gives 3.
            int iindex = 0;
            if (msgs.Count > 0)
            {
                bool bfound = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        iindex = i;
                        bfound = true;
                        break;
                    }
                }
                if (!bfound)
                    iindex = msgs.Count;
            }
            return iindex;
        }

        /// <summary>
        /// Builds the checklist that waitforvalidMsgs receives during the capture. It holds one
        /// control error element, followed by resistance elements for 16, 8 and 5 ohms, in the same
        /// order ValidateSubtest5 looks for the load events.
        /// </summary>
        public StatusMessage AddStatusMsgs_E()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            // Only this element sets a not-received text, which prompts the user to adjust the
            // coil until communication starts.
            var elementOne = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.Power_Control_Hold_Off);
            elementOne.strReceivedExpData = "Tester established Communication with BSUT.";
            elementOne.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(elementOne);
            var elementTwo = new StatusMessageElement(MsgType.VendorTPREPP_Resistance, true, 2, MsgDecodedEnum.Power_Control_Hold_Off);
            elementTwo.EloadinOhms = 16;
            elementTwo.strReceivedExpData = "Tester draws Load of 16 ohms.";
            statusMessageElements.Add(elementTwo);
            var elementThree = new StatusMessageElement(MsgType.VendorTPREPP_Resistance, true, 3, MsgDecodedEnum.Power_Control_Hold_Off);
            elementThree.EloadinOhms = 8;
            elementThree.strReceivedExpData = "Tester draws Load of 8 ohms.";
            statusMessageElements.Add(elementThree);
            var elementFour = new StatusMessageElement(MsgType.VendorTPREPP_Resistance, true, 4, MsgDecodedEnum.Power_Control_Hold_Off);
            elementFour.EloadinOhms = 5;
            elementFour.strReceivedExpData = "Tester draws Load of 5 ohms.";
            statusMessageElements.Add(elementFour);

            // The 4 passed here equals the number of elements added above, so a new element would
            // need this count changed too.
            StatusMessage statusMsg = new StatusMessage(statusMessageElements, 4);
            return statusMsg;
        }

    }
}

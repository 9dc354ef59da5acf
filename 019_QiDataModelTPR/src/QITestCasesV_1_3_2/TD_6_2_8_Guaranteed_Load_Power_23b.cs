/*
 * Runs and grades a check in which a tester brings a BSUT to a regulated Vr of 7 V, switches its
 * load from 16 ohms to 8.7 ohms, and then checks control error packets and the rectified voltage.
 * ExecuteTestcase captures the messages into qIvalidationhelpers while the status messages from
 * AddStatusMsgs_B guide the wait. ValidateTest then passes only the first captured helper to
 * ValidateSubtest2, which finds the two load-switch assertion messages and checks control error
 * runs before, between and after them. After the last run it samples voltage at the packets picked
 * by Getindexofmsgaftertime and GetGarenteedpowerCEpakets. ExecuteTestcase has to run before
 * ValidateTest; if it has not, the helper list is empty and the result is set to invalid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Windows.Forms;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_6_2_8_Guaranteed_Load_Power_23b : iTestCase
    {
        /// <summary>
        /// Shared communication and helper object. The constructor fills it, and every step uses it
        /// to drive the tester and to reach objhelper and m_MeasurementObj.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        private TestCaseDetails testObj = null;

        public TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Holds the captured message sets. Each selected run of ExecuteTestcase appends one, but
        /// ValidateTest reads only the element at index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_6_2_8_Guaranteed_Load_Power_23b()
        {
            // The constructor gets the communication object once, so later calls through ObjComm
            // and m_ObjComm reach the same instance.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;

            // Stop_Service at the end of this method runs whether or not the case is selected, so
            // each Start_Service here is paired with a stop on both paths.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected case captures nothing and adds no helper, so ValidateTest later takes
            // its invalid branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(8, CoilType.Secondary, SectionID.Section5, false, true, null, false, -1, true, 0, false, false, -1);

                // The user is prompted to regulate Vr first and then to align the secondary coil;
                // the capture wait below only starts after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.RegulateVRAt, CoilType.Primary, true, true);

                ObjComm.Pol_UserInteractions(TestAction.AlignCoil, CoilType.Secondary, true, true);

                // Blocks until the status elements built by AddStatusMsgs_B are seen or the wait
                // limits run out. Getupdatedmsgs then supplies whatever was captured.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_B());

                // The whole capture is wrapped as one helper with no compliance subtest, tagged
                // with the secondary coil.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.Secondary));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            // A non-empty list means a capture happened; only the first helper is validated.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest2(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that the subtest rows have already accumulated in
                // TestResultObject, so the overall status reflects them.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // Without captured messages nothing can be judged, so the whole case is invalid
                // rather than failed.
                testCase.TestResultObject.UpdateTestResult(TestResult.TR_INVALID);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return result;
        }

        /// <summary>
        /// Adds rows to testobj in this order: communication, the 16-ohm switch, the 8.7-ohm
        /// switch, control errors before 16 ohms, control errors between the loads, the voltage
        /// row, and control errors after 8.7 ohms. The returned flag is not set from these rows, so
        /// the outcome is read from testobj.
        /// </summary>
        public bool ValidateSubtest2(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;
            // The second argument gives each row its sequence number. Row 6 is tprCEpackets3 and
            // row 7 is tprCEpackets2, so the numbers do not follow the variable names.
            QITestResult TprEstablishcomm = new QITestResult("TD 6_2_8_23(b) : " + "Establish_Communication_with_BSUT_and_Regulate_Vr(7V) ", 1);
            QITestResult tprReadSwitched = new QITestResult("TD 6_2_8_23(b) : Set TPR to 16 ohms Load ", 2);
            QITestResult tprReadSwitched2 = new QITestResult("TD 6_2_8_23(b) : Set TPR to 8.7ohms Load", 3);
            QITestResult tpr7vOutput1 = new QITestResult("TD 6_2_8_23(b) : Measure rectified voltage Vr", 4);
            QITestResult tprCEpackets1 = new QITestResult("TD 6_2_8_23(b) : Verify control error packets", 5);
            QITestResult tprCEpackets2 = new QITestResult("TD 6_2_8_23(b) : Verify control error packets after applying 8.7 ohms Load", 7);
            QITestResult tprCEpackets3 = new QITestResult("TD 6_2_8_23(b) : Verify control error packets", 6);
            List<QIMsg> msgs;
            List<AssersionMsg> asMsgs;


            ///Validation starts from Here
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(TprEstablishcomm, QiPktData.QIPhaseControl, 7))
            {
                // Communication at Vr 7 was confirmed, so that row is recorded as is, and the
                // phase messages tied to the 8.7 value are fetched for the remaining checks.
                testobj.AddTest(TprEstablishcomm, true);
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 8.7);

                // An empty phase list adds no more rows, so only the communication row is
                // reported.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Qi packets are copied into msgs for the control error searches, and
                    // assertion messages go into asMsgs for the load-switch searches.
                    msgs = new List<QIMsg>();
                    foreach (iMsg packet in qigarenteedpowermsgs)
                    {
                        if (packet.msgCategory == MsgCategory.Qi)
                            msgs.Add((QIMsg)packet);
                    }

                    asMsgs = qigarenteedpowermsgs.FindAll(x => (x.msgCategory == MsgCategory.Assersion)).Cast<AssersionMsg>().ToList();
                    ////16ohms check/////////
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(asMsgs, 16, EloadMode.Resistance);
                    // The 16-ohm assertion sets the switch time that the control error checks
                    // before and between the loads are measured against.
                    if (asr16ohms != null)
                    {
                        tprReadSwitched.UpdateTestResult(TestResult.TR_PASS);
                        tprReadSwitched.UpdateTestDesc("TPR_1B Switched its load to 16ohms at: "
                            + asr16ohms.dStartTime.FormatTime(Units.Micro_Sec));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tprReadSwitched, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                        // The switch time is logged as a load resistance measurement of 16 ohms.
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr16ohms.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));

                    }
                    else
                    {
                        tprReadSwitched.UpdateTestResult(TestResult.TR_INVALID);
                        tprReadSwitched.UpdateTestDesc("TPR_1B could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(tprReadSwitched, true);


                    // 10 contiguous CE packets of -1, 0, +1 check
                    if (asr16ohms != null)
                    {
                        // Only control error packets that start before the 16-ohm switch count
                        // toward the first run.
                        var togetCEpackets1 = msgs.FindAll(x => x.msgType == MsgType.Control_Error && x.dStartTime < asr16ohms.dStartTime);
                        List<double> cevalues = new List<double>() { -1, 0, 1 };
                        // Looks for a run of up to 10 consecutive control error packets whose
                        // values are -1, 0 or +1. Null and a count under 10 both lead to invalid,
                        // with slightly different texts.
                        var continucenpackets = ObjComm.objhelper.GetMaxConsitiveCEVal(togetCEpackets1, 10, cevalues);
                        if (continucenpackets != null)
                        {
                            if (continucenpackets.Count >= 10)
                            {
                                tprCEpackets1.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc);
                                tprCEpackets1.UpdateTestResult(TestResult.TR_PASS);
                                // The timing spans from the first packet's start to the last
                                // packet's stop in the run that was found.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tprCEpackets1,
                                    continucenpackets.First().GlobalPktIndex, continucenpackets.First().dStartTime, continucenpackets.Last().dStopTime);
                            }
                            else
                            {
                                tprCEpackets1.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10");
                                tprCEpackets1.UpdateTestResult(TestResult.TR_INVALID);
                                // With no usable run, the row's timing is pinned to the instant of
                                // the 16-ohm switch.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(tprCEpackets1,
                              asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            tprCEpackets1.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr16ohms.MsgDesc);
                            tprCEpackets1.UpdateTestResult(TestResult.TR_INVALID);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(tprCEpackets1,
                              asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }
                    }
                    else
                    {
                        // No timing is mapped here because there is no switch message to anchor
                        // it.
                        tprCEpackets1.UpdateTestDesc("Load 16ohms was not applied");
                        tprCEpackets1.UpdateTestResult(TestResult.TR_INVALID);
                    }






                    // The 8.7-ohm search also passes 16, which the 16-ohm search does not. The
                    // message found here is used further on to bound the control error checks
                    // between and after the loads.
                    AssersionMsg asr87ohms = ObjComm.objhelper.GetloadMessage(asMsgs, 8.7, EloadMode.Resistance, 16);
                    if (asr87ohms != null)
                    {
                        tprReadSwitched2.UpdateTestResult(TestResult.TR_PASS);
                        tprReadSwitched2.UpdateTestDesc("TPR_1B Switched its load to 8.7ohms at:"
                            + asr87ohms.dStartTime.FormatTime(Units.Micro_Sec));
                        // Mapped from the switch message's own index, start and stop, just as the
                        // 16-ohm row is.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(tprReadSwitched2, asr87ohms.GlobalPktIndex, asr87ohms.dStartTime, asr87ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr87ohms.dStartTime.ToString(), "8.7", Measurement_Unit.Ohm, "None"));
                    }
                    else
                    {
                        tprReadSwitched2.UpdateTestResult(TestResult.TR_INVALID);
                        tprReadSwitched2.UpdateTestDesc("TPR_1B could not switched its load to 8.7ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(tprReadSwitched2, true);


                    ////////Control Error checks before and after///////////
                    if (asr16ohms != null)
                    {
                        // Both switch messages are needed to bound the window between the loads.
                        // ValidateCEbetweenLoad sets the result and text of tprCEpackets3 itself.
                        if (asr87ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(tprCEpackets3, msgs, asr16ohms, asr87ohms);
                        }
                        else
                        {
                            tprCEpackets3.UpdateTestDesc("Load 8.7ohms was not applied");
                            tprCEpackets3.UpdateTestResult(TestResult.TR_INVALID);
                        }
                    }
                    else
                    {
                        tprCEpackets3.UpdateTestDesc("Load 16ohms was not applied");
                        tprCEpackets3.UpdateTestResult(TestResult.TR_INVALID);
                    }
                    // Both control error rows are added only after the 8.7-ohm switch row,
                    // whatever order their checks ran in.
                    testobj.AddTest(tprCEpackets1, true);
                    testobj.AddTest(tprCEpackets3, true);

                    // A value of 0 is read later as "no voltage measured", so this starting value
                    // matters when no sample is taken.
                    double dRetVol = 0;
                    if (asr87ohms != null)
                    {
                        // Keeps Qi control error packets that start after the 8.7-ohm switch and
                        // before the stop time of the last phase message. The cast is applied only
                        // after the Qi category filter.
                        var getCEpackets2 = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.Qi
                        && x.dStartTime > asr87ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType.Control_Error);
                        // Fewer than 10 candidates cannot hold a run of 10, so the run search is
                        // skipped and the row fails.
                        if (getCEpackets2.Count >= 10)
                        {
                            //any 10 contiguous CE packets of value 0, +1, or -1;
                            var getCE2packets = ObjComm.objhelper.GetMaxConsitiveCEVal(getCEpackets2, 10, new List<double>() { -1, 0, 1 });
                            if (getCE2packets != null)
                            {
                                if (getCE2packets.Count >= 10)
                                {
                                    // The index comes from the last packet of the run, while the
                                    // time span runs from its first packet's start to its last
                                    // packet's stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(tprCEpackets2,
                                     getCE2packets.Last().GlobalPktIndex, getCE2packets.First().dStartTime, getCE2packets.Last().dStopTime);
                                    tprCEpackets2.UpdateTestDesc("Tester sent Sequence of Control Error packets with 0, -1, +1 sent after applying 8.7ohms");
                                    tprCEpackets2.UpdateTestResult(TestResult.TR_PASS);

                                    ///measured volateg from here///
                                    List<QIMsg> getlastthreepackets = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs
                                        , getCE2packets.Last().dStartTime));
                                    // The list starts at the first phase message at or after the
                                    // last run packet's start, so it includes that packet, and it
                                    // holds every later control error with value -1, 0 or +1, not
                                    // just three.
                                    QIMsg actualpacket = null;
                                    for (int p = 0; p < getlastthreepackets.Count; p++)
                                    {
                                        // Reads an average value 0.1 after each candidate packet's
                                        // stop time, passing 0.02 as the last argument. Packets
                                        // are tried in order.
                                        dRetVol = FWAppObj.FWHost.RTDataManager.GetAverageValue(2,
                                      getlastthreepackets[p].dStopTime + 0.1, 0.02);
                                        // The window is 7 V ± 2%: 7 × 0.98 = 6.86 and 7 × 1.02 =
                                        // 7.14. The first packet whose reading falls inside it
                                        // stops the loop. If none does, dRetVol keeps the reading
                                        // taken at the last packet.
                                        if (dRetVol >= 6.86 && dRetVol <= 7.14)
                                        {
                                            actualpacket = getlastthreepackets[p];
                                            break;
                                        }
                                    }
                                    // An empty candidate list leaves tpr7vOutput1 with no result
                                    // or text set before it is added.
                                    if (getlastthreepackets?.Count > 0)
                                    {
                                        if (actualpacket == null)
                                        {
                                            // A non-zero reading that never entered the window
                                            // fails the row, and that reading is logged against
                                            // the last candidate's start time. A zero reading is
                                            // treated as no measurement.
                                            if (dRetVol != 0)
                                            {
                                                tpr7vOutput1.UpdateTestResult(TestResult.TR_FAIL);
                                                tpr7vOutput1.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7V, Measured regulated Voltage is " + dRetVol.FormatVolt(Units.Micro_Sec, 3) + " Limits [6.86V ~7.14V]");
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", getlastthreepackets.Last().dStartTime.ToString(), dRetVol.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else
                                            {
                                                tpr7vOutput1.UpdateTestResult(TestResult.TR_INVALID);
                                                tpr7vOutput1.UpdateTestDesc("Tester unable to measure rectified voltage");
                                            }
                                        }
                                        else
                                        {
                                            tpr7vOutput1.UpdateTestResult(TestResult.TR_PASS);
                                            tpr7vOutput1.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7V, Measured regulated Voltage is " + dRetVol.FormatVolt(Units.Micro_Sec, 3)
                                             + " Limits [6.86V ~7.14V], Measured time is: " + (actualpacket.dStopTime + 0.1).FormatTime(Units.Micro_Sec));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(tpr7vOutput1,
                                           actualpacket.GlobalPktIndex, actualpacket.dStartTime, actualpacket.dStopTime);
                                            // The passing voltage is logged against the start time
                                            // of the packet whose reading fell in range.
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", actualpacket.dStartTime.ToString(), dRetVol.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                    }
                                    // The voltage row is only added when a run of 10 after the
                                    // 8.7-ohm switch was found. In the failing branches below,
                                    // only tprCEpackets2 is reported.
                                    testobj.AddTest(tpr7vOutput1, true);
                                }
                                else
                                {
                                    // Failing to find the run after 8.7 ohms fails the row with
                                    // the voltage-limit text, not with a control error text.
                                    tprCEpackets2.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]");
                                    tprCEpackets2.UpdateTestResult(TestResult.TR_FAIL);
                                }
                            }
                            else
                            {
                                tprCEpackets2.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]");
                                tprCEpackets2.UpdateTestResult(TestResult.TR_FAIL);
                            }

                        }
                        else
                        {
                            tprCEpackets2.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[6.86V ~ 7.14V]");
                            tprCEpackets2.UpdateTestResult(TestResult.TR_FAIL);
                        }
                    }
                    else
                    {
                        // A missing 8.7-ohm switch leaves nothing to measure after, so the row is
                        // invalid rather than failed.
                        tprCEpackets2.UpdateTestDesc("Tester failed to apply 8.7ohms");
                        tprCEpackets2.UpdateTestResult(TestResult.TR_INVALID);
                    }

                    // Added in every branch, so row 7 is always reported once the phase list is
                    // non-empty.
                    testobj.AddTest(tprCEpackets2, true);
                }
            }
            else
            {
                // Without confirmed communication no later step runs, so this is the only row
                // added.
                TprEstablishcomm.UpdateTestResult(TestResult.TR_INVALID);
                TprEstablishcomm.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7V ");
                testobj.AddTest(TprEstablishcomm, true);
            }
            return result;
        }

        /// <summary>
        /// Scans msgs from istartind to the end and keeps Qi control error packets whose decoded
        /// control error value, narrowed to a byte and converted, equals -1, 0 or +1. A start index
        /// equal to Count returns an empty list. Any exception ends the scan and returns the
        /// packets collected so far.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> CEpackets = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg pkt = null;
                    if (msgs[i].msgCategory == MsgCategory.Qi)
                    {
                        pkt = (QIMsg)msgs[i];
                        if (pkt.msgType == MsgType.Control_Error)
                        {
                            // Packets with no decoded control error value element are skipped
                            // rather than counted.
                            QIMsgElement getelement = ObjComm.objhelper.GetQIdecodedElement(pkt.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (getelement != null)
                            {
                                // The decoded parameter is cast to byte before conversion, so only
                                // its low 8 bits reach the converter.
                                int value = ((byte)getelement.ParamValue).ConvertTwosComplementByteToInteger();
                                if ((value == 0) || (value == 1) || (value == -1))
                                {
                                    CEpackets.Add(pkt);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return CEpackets;
        }

        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, scanning
        /// from the front. For start times [1, 5, 9], dtime 5 gives 1 and dtime 10 gives 3, which
        /// equals Count. An empty list returns 0, which also equals Count, so callers can pass the
        /// result straight in as a start index.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int i = 0;
            if (msgs.Count > 0)
            {
                bool found = false;
                for (int m = 0; m < msgs.Count; m++)
                {
                    if (msgs[m].dStartTime >= dtime)
                    {
                        i = m;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    i = msgs.Count;
            }
            return i;
        }
        /// <summary>
        /// Builds the three status elements ExecuteTestcase waits on: a control error element
        /// numbered 1, then hardware peripheral control elements numbered 2 and 3 carrying loads of
        /// 16 and 8.7 ohms. Only the first element has a not-received text, which asks the user to
        /// adjust the coil.
        /// </summary>
        public StatusMessage AddStatusMsgs_B()
        {
            List<StatusMessageElement> l1 = new List<StatusMessageElement>();
            StatusMessageElement stm1 = new StatusMessageElement(MsgType.Control_Error, false, 1);
            stm1.strReceivedExpData = "Tester established Communication with BSUT.";
            stm1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            l1.Add(stm1);
            StatusMessageElement stm2 = new StatusMessageElement(MsgType.HW_Peripheral_Control, true, 2);
            stm2.EloadinOhms = 16;
            stm2.strReceivedExpData = "Tester draws Load of 16 ohms.";
            l1.Add(stm2);
            StatusMessageElement stm3 = new StatusMessageElement(MsgType.HW_Peripheral_Control, true, 3);
            stm3.EloadinOhms = 8.7;
            stm3.strReceivedExpData = "Tester draws Load of 8.7 ohms.";
            l1.Add(stm3);
            // The element list is wrapped together with the value 3, which matches the number of
            // elements added above.
            return new StatusMessage(l1, 3);
        }
    }
}

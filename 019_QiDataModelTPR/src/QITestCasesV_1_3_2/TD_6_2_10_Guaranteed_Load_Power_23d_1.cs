/*
 * Runs one guaranteed-load-power test case and grades its captured messages. ExecuteTestcase
 * starts the tester service. If the case is selected, it starts a 10W profile session, asks the
 * operator to remove and apply loads, and waits using the expectations built by AddStatusMsgs_D.
 * It stores the captured messages as one QIvalidationhelper and then stops the service.
 * ValidateTest must run afterwards, because it reads that stored helper and passes it to
 * ValidateSubtest4, which builds numbered sub-results and adds them to the test result object.
 * GetGarenteedpowerCEpakets and Getindexofmsgaftertime pick the packets at which the rectified
 * voltage is sampled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_6_2_10_Guaranteed_Load_Power_23d_1 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest; only element 0 is ever validated, so
        /// extra entries from repeated runs are ignored.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }
            set
            {
                m_ObjComm = value;
            }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get
            {
                return _qivalidation;
            }
            set
            {
                _qivalidation = value;
            }
        }

        /// <summary>
        /// Gets the comm configuration from the static factory and starts with an empty helper
        /// list, so ValidateTest reports a capture failure until ExecuteTestcase has added a
        /// helper.
        /// </summary>
        public TD_6_2_10_Guaranteed_Load_Power_23d_1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Results are not passed through the return value, which stays false on every path; they
        /// go into the helper list for ValidateTest to read.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bret = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // When the case is not selected, the service is still started and stopped but nothing
            // is captured, so ValidateTest later takes its empty-list FAIL branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Sec 5 == 10W (Guaranteed Power Profile 1)
                ObjComm.StartTestCase_V_1_3(10, CoilType.Ceiver, SectionID._10W_Profile1, true);
                // Load removal is requested before load application, so the capture that follows
                // covers the load being applied.
                ObjComm.Pol_UserInteractions(TestAction.Load_Removal, CoilType.Tx_Ext_FO, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Load_Application, CoilType.Ceiver, true, true);
                // The expected-status list from AddStatusMsgs_D (communication, then 127 ohms,
                // then 75 ohms) is passed together with the five-minute timing parameter.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                // Snapshots the messages gathered so far into a helper tagged with the global
                // compliance subtest and the Ceiver coil; ValidateSubtest4 works only from this
                // snapshot.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.GlobalComplianceResult, CoilType.Ceiver));
            }
            // Runs whether or not the case was selected, so every Start_Service above is paired
            // with a stop.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);

            return bret;
        }

        public bool ValidateTest()
        {
            bool bret = false;

            // A non-empty list means ExecuteTestcase captured something; an empty list means no
            // capture took place, so the overall result is forced to FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest4(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The current TestResult is passed back through UpdateTestResult after
                // ValidateSubtest4 has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }

            return bret;

        }

        /// <summary>
        /// Grades one capture in stages. First it checks the entry condition at 7.5V. Then it finds
        /// the 127 and 75 ohm load assertions and checks runs of small control-error values before,
        /// between and after them. Last, it samples Vr after the run that follows 75 ohms. Later
        /// stages record FAIL with a reason when an earlier load is missing, rather than being
        /// skipped.
        /// </summary>
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bRet = false;
            // Sub-results are numbered 1 to 7 but are added in the order 1, 2, 3, 5, 6, then 4,
            // then 7. Number 4 (measure_Vr) is added only when the post-75 ohm check passes.
            QITestResult validate_7_5_Volts = new QITestResult("TD 6_2_10_23(d) : Establish Communication with BSUT and Regulate Vr(7.5V) ", 1);
            QITestResult set_TPR_tp_127ohms = new QITestResult("TD 6_2_10_23(d) : Set TPR to 127ohms Load ", 2);
            QITestResult set_TPR_to_75ohms = new QITestResult("TD 6_2_10_23(d) : Set TPR to 75ohms Load", 3);
            QITestResult measure_Vr = new QITestResult("TD 6_2_10_23(d) : Measure rectified voltage Vr", 4);
            QITestResult verify_CE_72ppacket_127ohms = new QITestResult("TD 6_2_10_23(d) : Verify control error packets", 5);
            QITestResult verify_CE_packet_between_Loads = new QITestResult("TD 6_2_10_23(d) : Verify control error packets", 6);
            QITestResult verify_CE_After75ohms = new QITestResult("TD 6_2_10_23(d) : Verify control error packets after applying 75 ohms Load", 7);

            // Validate entry condition
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(validate_7_5_Volts, QiPktData.QIPhaseControl, 7.5, 2))
            {
                // ValidateBSUT_PTC has already filled this sub-result against the 7.5V target, so
                // it is added unchanged; the else branch below sets FAIL explicitly.
                testobj.AddTest(validate_7_5_Volts);
                // Get all the iMsgs from the start of the test till the end test
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.GetAppropiatePhasepackets(testobj, QiPktData, 75, 120);

                // When the window holds no messages, only the entry sub-result is recorded for
                // this capture.
                if (qigarenteedpowermsgs.Count > 0)
                {
                    // Keeps only QI packets for the control-error checks; assertion messages are
                    // separated on the next line.
                    List<QIMsg> qimsg = new List<QIMsg>();
                    foreach (iMsg qi in qigarenteedpowermsgs)
                        if (qi.msgCategory == MsgCategory.QIMsg)
                            qimsg.Add((QIMsg)qi);

                    // The Cast depends on every message tagged AssertionMsg being an AssersionMsg
                    // object.
                    List<AssersionMsg> asrmsg = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.AssertionMsg).Cast<AssersionMsg>().ToList();

                    // A null result means no real-load assertion for 127 ohms was found. Every
                    // later check keys off this value.
                    AssersionMsg asr127ohms = ObjComm.objhelper.GetloadMessage(asrmsg, 127, EloadMode.RealLoad);

                    if (asr127ohms != null)
                    {
                        set_TPR_tp_127ohms.UpdateTestResult(TestResult.PASS);
                        set_TPR_tp_127ohms.UpdateTestDesc("TPR_1D Switched its load to 127ohms at: " + StaticHelpers.FormatTime(asr127ohms.dStartTime));
                        // Ties the sub-result to the assertion's packet index and its start-stop
                        // time span for the report.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(set_TPR_tp_127ohms, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr127ohms.dStartTime.ToString(), "127", Measurement_Unit.Ohm, "None"));
                    }
                    else
                    {
                        set_TPR_tp_127ohms.UpdateTestResult(TestResult.FAIL);
                        set_TPR_tp_127ohms.UpdateTestDesc("TPR_1D could not switched its load to 127ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(set_TPR_tp_127ohms);

                    if (asr127ohms != null)
                    {
                        // Only control-error (_71) packets that start strictly before the 127 ohm
                        // switch count toward the pre-load run.
                        List<QIMsg> CElist = qimsg.FindAll(x => x.msgType == MsgType._71 && x.dStartTime < asr127ohms.dStartTime);
                        // Asks for a run of 10 consecutive values in {-1, 0, +1}. A null result
                        // and a shorter list both lead to FAIL.
                        List<QIMsg> chk10packetcount = ObjComm.objhelper.GetMaxConsitiveCEVal(CElist, 10, new List<double>() { -1, 0, 1 });

                        if (chk10packetcount != null)
                        {
                            if (chk10packetcount.Count >= 10)
                            {
                                verify_CE_72ppacket_127ohms.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr127ohms.MsgDesc);
                                verify_CE_72ppacket_127ohms.UpdateTestResult(TestResult.PASS);
                                // The reported span runs from the first packet's start to the last
                                // packet's stop in the run.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verify_CE_72ppacket_127ohms, chk10packetcount.First().GlobalPktIndex, chk10packetcount.First().dStartTime, chk10packetcount.Last().dStopTime);
                            }
                            else
                            {
                                verify_CE_72ppacket_127ohms.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr127ohms.MsgDesc + " load is less than 10");
                                verify_CE_72ppacket_127ohms.UpdateTestResult(TestResult.FAIL);
                                // On failure the timing points at the 127 ohm assertion as a
                                // zero-width span, because its start is used as both bounds.
                                ModuleHelperTPR.Map_TestResult_Index_Timing(verify_CE_72ppacket_127ohms, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStartTime);
                            }
                        }
                        else
                        {
                            verify_CE_72ppacket_127ohms.UpdateTestDesc("10 Control Error packets with -1, 0, +1  was not found before " + asr127ohms.MsgDesc);
                            verify_CE_72ppacket_127ohms.UpdateTestResult(TestResult.FAIL);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(verify_CE_72ppacket_127ohms, asr127ohms.GlobalPktIndex, asr127ohms.dStartTime, asr127ohms.dStartTime);
                        }
                    }
                    else
                    {
                        // No timing is mapped here, because there is no assertion to anchor it to.
                        verify_CE_72ppacket_127ohms.UpdateTestDesc("Load 127ohms was not applied");
                        verify_CE_72ppacket_127ohms.UpdateTestResult(TestResult.FAIL);
                    }

                    // The extra 127 is passed to the helper with the 75 ohm target. The returned
                    // assertion anchors both the between-load check and the post-75 ohm window.
                    AssersionMsg asr75ohms = ObjComm.objhelper.GetloadMessage(asrmsg, 75, EloadMode.RealLoad, 127);

                    if (asr75ohms != null)
                    {
                        set_TPR_to_75ohms.UpdateTestResult(TestResult.PASS);
                        set_TPR_to_75ohms.UpdateTestDesc("TPR_1D Switched its load to 75ohms at:" + StaticHelpers.FormatTime(asr75ohms.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(set_TPR_to_75ohms, asr75ohms.GlobalPktIndex, asr75ohms.dStartTime, asr75ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr75ohms.dStartTime.ToString(), "75", Measurement_Unit.Ohm, "None"));
                    }
                    else
                    {
                        set_TPR_to_75ohms.UpdateTestResult(TestResult.FAIL);
                        set_TPR_to_75ohms.UpdateTestDesc("TPR_1D could not switched its load to 75ohms.verify setup and re-run.");
                    }

                    testobj.AddTest(set_TPR_to_75ohms);

                    // The between-load check needs both assertions. If both are missing, the 127
                    // ohm message is the one reported.
                    if (asr127ohms != null)
                    {
                        if (asr75ohms != null)
                        {
                            // ValidateCEbetweenLoad fills this sub-result itself from the QI
                            // packets and the two assertions.
                            ObjComm.objhelper.ValidateCEbetweenLoad(verify_CE_packet_between_Loads, qimsg, asr127ohms, asr75ohms);
                        }
                        else
                        {
                            verify_CE_packet_between_Loads.UpdateTestDesc("Load 75ohms was not applied");
                            verify_CE_packet_between_Loads.UpdateTestResult(TestResult.FAIL);
                        }

                    }
                    else
                    {
                        verify_CE_packet_between_Loads.UpdateTestDesc("Load 127ohms was not applied");
                        verify_CE_packet_between_Loads.UpdateTestResult(TestResult.FAIL);
                    }

                    // These are added after the 75 ohm sub-result, so the report order becomes 1,
                    // 2, 3, 5, 6 rather than numeric order.
                    testobj.AddTest(verify_CE_72ppacket_127ohms);
                    testobj.AddTest(verify_CE_packet_between_Loads);

                    double OutputVoltage = 0;
                    if (asr75ohms != null)
                    {
                        //Loading for 75ohms check after 75ohmsLoad applied
                        List<iMsg> Load75ohms = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QIMsg && x.dStartTime > asr75ohms.dStartTime && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).ToList();
                        // The Cast follows the QIMsg category filter above. The window holds
                        // packets that start strictly after the 75 ohm switch and before the last
                        // captured message's stop time.
                        List<QIMsg> qimsg75 = Load75ohms.Cast<QIMsg>().ToList().FindAll(x => x.msgType == MsgType._71);
                        // With fewer than 10 control-error packets, the run cannot exist, so the
                        // helper is not called and the check fails.
                        if (qimsg75.Count >= 10)
                        {
                            List<QIMsg> chk10packetcount = ObjComm.objhelper.GetMaxConsitiveCEVal(qimsg75, 10, new List<double>() { -1, 0, 1 });

                            if (chk10packetcount != null)
                            {
                                if (chk10packetcount.Count >= 10)
                                {
                                    // Unlike the pre-127 check, the packet index here comes from
                                    // the last packet of the run, while the span still runs first
                                    // start to last stop.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(verify_CE_After75ohms, chk10packetcount.Last().GlobalPktIndex, chk10packetcount.First().dStartTime, chk10packetcount.Last().dStopTime);
                                    verify_CE_After75ohms.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 75ohms");
                                    verify_CE_After75ohms.UpdateTestResult(TestResult.PASS);

                                    // The scan starts at the first message whose start time is at
                                    // or after the run's last packet start. That packet is
                                    // included, because its own start satisfies the comparison.
                                    List<QIMsg> rectifiedVoltage2toEnd = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs, chk10packetcount.Last().dStartTime));

                                    QIMsg SetpointachievedForfirstLoad = null;
                                    // Each candidate is sampled 0.1 after its stop time, and the
                                    // loop stops at the first reading within 7.35 to 7.65 (7.5
                                    // ±0.15). For example, readings of 7.20 and then 7.48 select
                                    // the second packet and report 7.48. If nothing is in range,
                                    // OutputVoltage keeps the last reading.
                                    for(int index = 0; index < rectifiedVoltage2toEnd.Count; index++)
                                    {
                                        OutputVoltage = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, rectifiedVoltage2toEnd[index].dStopTime+0.1, 0.02);
                                        if (OutputVoltage >= 7.35 && OutputVoltage <= 7.65)
                                        {
                                            SetpointachievedForfirstLoad = rectifiedVoltage2toEnd[index];
                                            break;
                                        }
                                    }
                                    if (rectifiedVoltage2toEnd?.Count > 0)
                                    {
                                        if (SetpointachievedForfirstLoad != null)
                                        {
                                            measure_Vr.UpdateTestResult(TestResult.PASS);
                                            measure_Vr.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(OutputVoltage) + " Limits [7.35V ~ 7.65V], Measured time is: " + StaticHelpers.FormatTime(SetpointachievedForfirstLoad.dStopTime+0.1));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(measure_Vr, SetpointachievedForfirstLoad.GlobalPktIndex, SetpointachievedForfirstLoad.dStartTime, SetpointachievedForfirstLoad.dStopTime);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", SetpointachievedForfirstLoad.dStartTime.ToString(), OutputVoltage.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                        else
                                        {
                                            // A nonzero value means a voltage was read but none
                                            // fell within the limits, so the last reading is
                                            // reported as out of range.
                                            if (OutputVoltage != 0)
                                            {
                                                measure_Vr.UpdateTestResult(TestResult.FAIL);
                                                measure_Vr.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(OutputVoltage) + " Limits [7.35V ~ 7.65V]");
                                                // The failure measurement is stamped with the last
                                                // candidate's start time, which is the packet that
                                                // produced the final reading.
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", rectifiedVoltage2toEnd.Last().dStartTime.ToString(), OutputVoltage.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else
                                            {
                                                measure_Vr.UpdateTestResult(TestResult.FAIL);
                                                measure_Vr.UpdateTestDesc("Tester unable to measure rectified voltage");
                                            }
                                        }
                                    }
                                    testobj.AddTest(measure_Vr);
                                }
                                else
                                {
                                    // These three failure branches cover a run that is too short,
                                    // a missing run, and too few packets, and they all share one
                                    // description.
                                    verify_CE_After75ohms.UpdateTestDesc(
                                        "Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                                    verify_CE_After75ohms.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                verify_CE_After75ohms.UpdateTestDesc(
                                    "Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                                verify_CE_After75ohms.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        else
                        {
                            verify_CE_After75ohms.UpdateTestDesc(
                                "Measured Load voltage UL does not comply with the CTS specified values, Limits[7.35V ~ 7.65V]");
                            verify_CE_After75ohms.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        verify_CE_After75ohms.UpdateTestDesc("Tester failed to apply 75ohms");
                        verify_CE_After75ohms.UpdateTestResult(TestResult.FAIL);
                    }

                    // Added on every path that passes the packet-count check, after measure_Vr
                    // when that was recorded.
                    testobj.AddTest(verify_CE_After75ohms);
                }

            }
            else
            {
                validate_7_5_Volts.UpdateTestResult(TestResult.FAIL);
                validate_7_5_Volts.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 7.5V ");
                testobj.AddTest(validate_7_5_Volts);

            }
            // The outcome is carried by the sub-results added to testobj; this value stays false
            // on every path.
            return bRet;
        }

        /// <summary>
        /// Walks msgs from istartind to the end and keeps each QI control-error (_71) packet whose
        /// decoded ControlError value is -1, 0 or +1. A start index equal to Count yields an empty
        /// list.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> retval = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg rectifiedVoltage2toEnd = null;
                    if (msgs[i].msgCategory == MsgCategory.QIMsg)
                    {
                        rectifiedVoltage2toEnd = (QIMsg)msgs[i];
                        if (rectifiedVoltage2toEnd.msgType == MsgType._71)
                        {
                            // A packet without a decoded ControlError element is skipped rather
                            // than counted.
                            QIMsgElement QICEvalue = ObjComm.objhelper.GetQIdecodedElement(rectifiedVoltage2toEnd.iMsgElements, MsgDecodedEnum.ControlError);
                            if (QICEvalue != null)
                            {
                                // Reads the value as a signed byte. For example, 0xFF becomes -1
                                // and is kept, while 0x02 becomes 2 and is dropped.
                                int val = StaticHelpers.ConvertTwosComplementByteToInteger((byte)QICEvalue.ParamValue);
                                if (val == -1 || val == 0 || val == 1)
                                {
                                    retval.Add(rectifiedVoltage2toEnd);
                                }
                            }
                        }

                    }
                }
            }
            catch(Exception)
            {

            }
            return retval;
        }

        /// <summary>
        /// Linear scan for the first message whose start time is at or after dtime. With start
        /// times [1.0, 2.5, 4.0], dtime 2.5 gives 1 and dtime 5 gives 3. An empty list gives 0.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int iindex = 0;
            if (msgs.Count > 0)
            {
                bool binxfound = false;
                for (int i = 0; i < msgs.Count; i++)
                {
                    if (msgs[i].dStartTime >= dtime)
                    {
                        iindex = i;
                        binxfound = true;
                        break;
                    }
                }

                // Returning Count instead of 0 when nothing qualifies makes the caller's loop in
                // GetGarenteedpowerCEpakets run zero times, rather than rescanning from the start.
                if (!binxfound)
                    iindex = msgs.Count;
            }
            return iindex;
        }


        /// <summary>
        /// Validate status
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs_D()
        {
            // Builds the expectations passed to waitforvalidMsgs: a control-error (_71) packet
            // first, then two _72 entries tagged with 127 and 75 ohms. This matches the load order
            // that ValidateSubtest4 later checks.
            List<StatusMessageElement> li = new List<StatusMessageElement>();
            StatusMessageElement MElobj = new StatusMessageElement(MsgType._71, false, 1);
            MElobj.strReceivedExpData = "Tester established Communication with BSUT.";
            MElobj.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            li.Add(MElobj);
            StatusMessageElement MElobj2 = new StatusMessageElement(MsgType._72, true, 2);
            // The ohm values here match the 127 and 75 ohm loads that ValidateSubtest4 looks up
            // with GetloadMessage.
            MElobj2.EloadinOhms = 127;
            MElobj2.strReceivedExpData = "Tester draws Load of 127 ohms.";
            li.Add(MElobj2);
            StatusMessageElement MElobj3 = new StatusMessageElement(MsgType._72, true, 3);
            MElobj3.EloadinOhms = 75;
            MElobj3.strReceivedExpData = "Tester draws Load of 75 ohms.";
            li.Add(MElobj3);
            // The count of 3 equals the number of elements added to li.
            return new StatusMessage(li, 3);
        }

    }
}

/*
 * Runs a guaranteed-load-power compliance case and grades it. ExecuteTestcase drives the tester
 * through the case, waits for the expected status events and stores the captured messages in a
 * validation helper. ValidateTest passes the first stored helper to ValidateSubtest6, which
 * records up to nine subtests. These check, in turn, that communication with the BSUT was set up
 * at 5 V, that the tester switched its load to 16, 8 and then 5 ohms, that control error packets
 * stayed within -1..+1 around each switch, and that the rectified voltage settled within 4.9–5.1 V
 * after the 5 ohm step. testCase must be set before either public call, and ExecuteTestcase must
 * run before ValidateTest, or no helper exists and the result is Error.
 */
using AppFrameWork;
using LordeLix;
using QiDataResultsModel;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// iTestCase implementation; the framework supplies testCase and then calls ExecuteTestcase and
    /// ValidateTest on the same instance.
    /// </summary>
    internal class TD_6_2_13_Guaranteed_Load_Power_23f : iTestCase
    {
        /// <summary>
        /// Tester communication object, filled in the constructor from
        /// GetTesterCommCfgObject(false); ObjComm and m_ObjComm reach the same instance unless the
        /// setter replaces it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public QiDataResultsModel.TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers{ get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Test case under run; stays null until the testCase setter is used, and both public calls
        /// read it without checking.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured-message helpers; ExecuteTestcase appends to this list and ValidateTest only
        /// reads element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Sets up the comm object and an empty helper list, so a ValidateTest with no capture
        /// takes the Error branch instead of failing on null.
        /// </summary>
        public TD_6_2_13_Guaranteed_Load_Power_23f()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation=new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Starts the service, runs the stimulus only for a selected case, and always stops the
        /// service on the same test id.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bExecute = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the CTS test with guaranteed-power coil type and section A, then asks for
                // power transfer to stop and for the period check; these calls are made before the
                // wait so that the wait sees their messages.
                ObjComm.StartTestCase_V_1_3(13, CoilType.GuarangedPowerCTS, SectionID.Type_A, false, true, null, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.Stop_PowerTransfer, CoilType.Stop_Power, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Check_Period, CoilType.GuarangedPowerCTS, true, true, false);
                // Blocks until the events listed by AddStatusMsgs_6 arrive or the five-minute
                // timing parameter runs out; the messages collected up to then are taken next.
                ObjComm.waitforvalidMsgs(60, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_6());
                // Each selected run appends one helper; ValidateTest grades only the first, so a
                // second run on this instance adds a helper that is never graded.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Subtest_D, CoilType.GuarangedPowerCTS));
            }
            // Runs whether or not the case was selected, so each Start_Service is paired with a
            // Stop_Service.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bExecute;
        }

        /// <summary>
        /// Grades the first captured helper, or marks the case Error when nothing was captured.
        /// </summary>
        public bool ValidateTest()
        {
            bool bValidate = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest6(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the result that ValidateSubtest6 left on the test object, so the
                // object's own result-update logic runs once with that final value.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun");
            }
            return bValidate;
        }

        /// <summary>
        /// Builds the nine subtests and fills each one from the captured packets. Subtest_1 gates
        /// everything: when it fails, only Subtest_1 is added, as Error. When it passes but no
        /// phase packets come back, only Subtest_1 is recorded.
        /// </summary>
        public bool ValidateSubtest6(QITestResult testobj,QIvalidationhelper QiPktData)
        {
            bool bValidate = false;         
            // Subtests get ids 1 to 9, but they are added in the order 1, 2, 3, 4, 6, 7, 8, 5, 9,
            // and 5 is added only when the sequence after the 5 ohm step is found.
            QITestResult Subtest_1 = new QITestResult("TD 6_2_13_23(f) : Establish Communication with BSUT and Regulate Vr(5V) ", 1);
            QITestResult Subtest_2 = new QITestResult("TD 6_2_13_23(f) : Set TPR to 16ohms Load ", 2);
            QITestResult Subtest_3 = new QITestResult("TD 6_2_13_23(f) : Set TPR to 8ohmsLoad", 3);
            QITestResult Subtest_4 = new QITestResult("TD 6_2_13_23(f) : Set TPR to 5ohmsLoad", 4);
            QITestResult Subtest_5 = new QITestResult("TD 6_2_13_23(f) : Measure rectified voltage Vr", 5);
            QITestResult Subtest_6 = new QITestResult("TD 6_2_13_23(f) : Verify control error packets", 6);
            QITestResult Subtest_7 = new QITestResult("TD 6_2_13_23(f) : Verify control error packets", 7);
            QITestResult Subtest_8 = new QITestResult("TD 6_2_13_23(f) : Verify control error packets", 8);
            QITestResult Subtest_9 = new QITestResult("TD 6_2_13_23(f) : Verify control error packets after applying 5 ohms Load", 9);
           
            // Checks the established phase against 5.0 V with argument 2 before any load step is
            // examined.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(Subtest_1, QiPktData.QIPhaseControl, 5.0, 2, false))
            {
                testobj.AddTest(Subtest_1, true);
                // Packets of the guaranteed-power phase, selected with 5.0 and 120.0; every later
                // check works only on this list.
                List<iMsg> qigarenteedpowermsgs = ObjComm.objhelper.
                    GetAppropiatePhasepackets(testobj, QiPktData,5.0,120.0);
                if(qigarenteedpowermsgs.Count>0)
                {
                    // Splits the phase packets into QI packets from the receiver and tester
                    // assertion messages, which carry the load switches.
                    List<QIMsg> qimsgs = new List<QIMsg>();
                    foreach (iMsg imesg in qigarenteedpowermsgs)
                        if (imesg.msgCategory == MsgCategory.QI)
                            qimsgs.Add((QIMsg)imesg);
                    // Cast succeeds only when every Tester-category message is an AssersionMsg;
                    // otherwise it throws out of this method.
                    List<AssersionMsg> asrgtemsgs = qigarenteedpowermsgs.FindAll(x=>x.msgCategory==MsgCategory.Tester).Cast<AssersionMsg>().ToList();
                    //check 16ohm asr
                    AssersionMsg asr16ohms = ObjComm.objhelper.GetloadMessage(asrgtemsgs, 16, EloadMode.load_Op, -1);
                    #region Validate load 16ohms  
                    // A found 16 ohm switch passes Subtest_2 and adds a load-resistance
                    // measurement stamped with the switch start time; a missing one is Error, not
                    // FAIL.
                    if (asr16ohms!=null)
                    {
                        Subtest_2.UpdateTestResult(TestResult.PASS);
                        Subtest_2.UpdateTestDesc("TPR_6 Switched its load to 16ohms at: " + asr16ohms.dStartTime.FormatTime(Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_2, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr16ohms.dStartTime.ToString(), "16", Measurement_Unit.Ohm, "None"));
                    }
                    else
                    {
                        Subtest_2.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                        Subtest_2.UpdateTestDesc("TPR_6 could not switched its load to 16ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest_2,true);
                    // Subtest_6 needs the 16 ohm switch time as its cut-off, so it can only be
                    // judged when that switch was found.
                    if (asr16ohms != null)
                    {
                        // Only ControlError_4 packets starting strictly before the 16 ohm switch
                        // count; for example, with the switch at 12.0 s, a packet at 11.9 s counts
                        // and one at 12.0 s does not.
                        List<QIMsg> qimsgsbefore16ohms = qimsgs.FindAll(x => x.msgType == MsgType.ControlError_4 && x.dStartTime < asr16ohms.dStartTime);
                        // Asks for a run of at least 10 packets whose values are -1, 0 or +1; null
                        // or a shorter run ends as Error, timed at the switch point.
                        List<QIMsg> listofmsgs = ObjComm.objhelper.GetMaxConsitiveCEVal(qimsgsbefore16ohms, 10, new List<double> { -1, 0, 1 });
                        if (listofmsgs != null)
                        {
                            if (listofmsgs.Count >= 10)
                            {
                                Subtest_6.UpdateTestDesc("Sequence of Control Error packets with -1, 0, +1 sent before " + asr16ohms.MsgDesc);
                                Subtest_6.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_6, listofmsgs.First().GlobalPktIndex, listofmsgs.First().dStartTime, listofmsgs.Last().dStopTime);
                            }
                            else
                            {
                                Subtest_6.UpdateTestDesc("Control Error packets with -1, 0, +1 count before " + asr16ohms.MsgDesc + " load is less than 10");
                                Subtest_6.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                                ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                            }
                        }
                        else
                        {
                            Subtest_6.UpdateTestDesc("10 Control Error packets with -1, 0, +1 was not found before " + asr16ohms.MsgDesc);
                            Subtest_6.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_6, asr16ohms.GlobalPktIndex, asr16ohms.dStartTime, asr16ohms.dStartTime);
                        }
                    }
                    else
                    {
                        Subtest_6.UpdateTestDesc("Load 16ohms was not applied");
                        Subtest_6.UpdateTestResult(TestResult.Error);
                    }
                    #endregion
                    #region validate load 8ohms
                    AssersionMsg asr8ohms = ObjComm.objhelper.GetloadMessage(asrgtemsgs, 8, EloadMode.load_Op, 16);
                    if (asr8ohms != null)
                    {
                        Subtest_3.UpdateTestResult(TestResult.PASS);
                        Subtest_3.UpdateTestDesc("TPR_6 Switched its load to 8ohms at:" + asr8ohms.dStartTime.FormatTime(Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_3, asr8ohms.GlobalPktIndex, asr8ohms.dStartTime, asr8ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr8ohms.dStartTime.ToString(), "8", Measurement_Unit.Ohm, "None"));
             
                    }
                    else
                    {
                        Subtest_3.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                        Subtest_3.UpdateTestDesc("TPR_6 could not switched its load to 8ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest_3, true);
                    // Subtest_7 covers the interval between the 16 and 8 ohm switches, so both
                    // must exist; a missing 16 ohm switch is reported first.
                    if (asr16ohms != null)
                    {
                        if (asr8ohms != null)
                        {
                            // ValidateCEbetweenLoad sets Subtest_7's result and description itself
                            // from the QI packets between the two switch messages.
                            ObjComm.objhelper.ValidateCEbetweenLoad(Subtest_7, qimsgs, asr16ohms, asr8ohms);
                        }
                        else
                        {
                            Subtest_7.UpdateTestDesc("Load 8ohms was not applied");
                            Subtest_7.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        Subtest_7.UpdateTestDesc("Load 16ohms was not applied");
                        Subtest_7.UpdateTestResult(TestResult.Error);
                    }
                    #endregion

                    #region validate load 5ohms
                    // Same pattern as the 8 ohm step, with 8 as the preceding load.
                    AssersionMsg asr5ohms = ObjComm.objhelper.GetloadMessage(asrgtemsgs, 5, EloadMode.load_Op, 8);
                    if (asr5ohms != null)
                    {
                        Subtest_4.UpdateTestResult(TestResult.PASS);
                        Subtest_4.UpdateTestDesc("TPR_6 Switched its load to 5ohms at:" + asr5ohms.dStartTime.FormatTime(Units.SECONDS));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_4, asr5ohms.GlobalPktIndex, asr5ohms.dStartTime, asr5ohms.dStopTime);
                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr5ohms.dStartTime.ToString(), "5", Measurement_Unit.Ohm, "None"));
            
                    }
                    else
                    {
                        Subtest_4.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                        Subtest_4.UpdateTestDesc("TPR_6 could not switched its load to 5ohms.verify setup and re-run.");
                    }
                    testobj.AddTest(Subtest_4, true);
                    // Subtest_8 covers the 8→5 ohm interval and, like Subtest_7, reports the
                    // earlier missing switch first.
                    if (asr8ohms != null)
                    {
                        if (asr5ohms != null)
                        {
                            ObjComm.objhelper.ValidateCEbetweenLoad(Subtest_8, qimsgs, asr8ohms, asr5ohms);
                        }
                        else
                        {
                            Subtest_8.UpdateTestDesc("Load 5ohms was not applied");
                            Subtest_8.UpdateTestResult(TestResult.Error);
                        }
                    }
                    else
                    {
                        Subtest_8.UpdateTestDesc("Load 8ohms was not applied");
                        Subtest_8.UpdateTestResult(TestResult.Error);
                    }

                    #endregion
                    // Subtests 6–8 are added here, after 2–4, whatever branch set their state
                    // above.
                    testobj.AddTest(Subtest_6, true);
                    testobj.AddTest(Subtest_7, true);
                    testobj.AddTest(Subtest_8, true);
                    #region TPR regulated Rectified voltage Vr to 5V

                    double dActualVal = 0;
                    if (asr5ohms != null)
                    {
                        // CE packets that start after the 5 ohm switch and before the stop time of
                        // the last phase packet; for example, with the switch at 30.0 s and the
                        // last packet ending at 45.0 s, starts inside (30.0, 45.0) count.
                        List<QIMsg> qigarenteemsgs = qigarenteedpowermsgs.FindAll(x => x.msgCategory == MsgCategory.QI && x.dStartTime > asr5ohms.dStartTime
                        && x.dStartTime < qigarenteedpowermsgs.Last().dStopTime).Cast<QIMsg>().ToList().FindAll(p =>p.msgType==MsgType.ControlError_4);
                        // Fewer than 10 such packets fails Subtest_9 at once, without searching
                        // for a run.
                        if (qigarenteemsgs.Count >= 10)
                        {
                            // A run of 10 or more packets valued -1, 0 or +1 passes Subtest_9 and
                            // is the only path that goes on to measure Vr and add Subtest_5.
                            List<QIMsg> mixedCE = ObjComm.objhelper.GetMaxConsitiveCEVal(qigarenteemsgs, 10, new List<double> { -1, 0, 1 });

                            if (mixedCE != null)
                            {
                                if (mixedCE.Count >= 10)
                                {
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_9, mixedCE.Last().GlobalPktIndex, mixedCE.First().dStartTime, mixedCE.Last().dStopTime);
                                    Subtest_9.UpdateTestDesc("Tester sent Sequence of Control Error packets with -1, 0, +1 sent after applying 5ohms");
                                    Subtest_9.UpdateTestResult(TestResult.PASS);
                                    
                                    QIMsg qinew = null;
                                    // Scans from the first phase message starting at or after the
                                    // last packet of that run, and keeps only CE packets whose
                                    // value is -1, 0 or +1.
                                    List<QIMsg> qilistcetillpowertransferstop = GetGarenteedpowerCEpakets(qigarenteedpowermsgs, Getindexofmsgaftertime(qigarenteedpowermsgs,mixedCE.Last().dStartTime));
                                    for(int p=0;p<qilistcetillpowertransferstop.Count;p++)
                                    {
                                        // Samples the average at 0.1 s after each packet's stop
                                        // time and takes the first packet whose reading lies in
                                        // 4.9–5.1 V. For example, a packet ending at 40.20 s is
                                        // sampled at 40.30 s; a reading of 5.03 V picks it and the
                                        // loop stops, while 5.20 V moves on to the next packet.
                                        dActualVal = AppFrameWork.FWAppObj.FWHost.RTDataManager.GetAverageValue(
                                        2, qilistcetillpowertransferstop[p].dStopTime + 0.1, 0.02, "");
                                        if(dActualVal>=4.9 && dActualVal<=5.1)
                                        {
                                            qinew= qilistcetillpowertransferstop[p];
                                            break;
                                        }
                                     }
                                    if(qilistcetillpowertransferstop?.Count>0)
                                    {
                                        if(qinew==null)
                                        {
                                            // With no match, dActualVal holds the reading from the
                                            // last packet tried. A nonzero value fails Subtest_5
                                            // and is recorded with the last packet's start time;
                                            // zero is read as no measurement and becomes Error.
                                            if(dActualVal!=0)
                                            {
                                                Subtest_5.UpdateTestResult(TestResult.FAIL);
                                                Subtest_5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is " + dActualVal.FormatVolt(Units.VOLTS) + " Limits [4.9V ~ 5.1V]");
                                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qilistcetillpowertransferstop.Last().dStartTime.ToString(), dActualVal.ToString(), Measurement_Unit.Volt, "None"));
                                            }
                                            else
                                            {
                                                Subtest_5.UpdateTestResult(TestResult.Error);
                                                Subtest_5.UpdateTestDesc("Tester unable to measure rectified");
                                            }
                                        }
                                        else
                                        {
                                            // The pass reports the matching reading and, as its
                                            // measured time, the packet stop time plus the 0.1 s
                                            // offset used for sampling.
                                            Subtest_5.UpdateTestResult(TestResult.PASS);
                                            Subtest_5.UpdateTestDesc("TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is " + dActualVal.FormatVolt(Units.VOLTS) + " Limits [4.9V ~ 5.1V], Measured time is: " + (qinew.dStopTime+ 0.1).FormatTime(Units.SECONDS));
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(Subtest_5, qinew.GlobalPktIndex, qinew.dStartTime, qinew.dStopTime);
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", qinew.dStartTime.ToString(), dActualVal.ToString(), Measurement_Unit.Volt, "None"));
                                        }
                                    }
                                    testobj.AddTest(Subtest_5, true);
                                }
                                else
                                {
                                    Subtest_9.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                                    Subtest_9.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            else
                            {
                                Subtest_9.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                                Subtest_9.UpdateTestResult(TestResult.FAIL);
                            }

                        }
                        else
                        {
                            Subtest_9.UpdateTestDesc("Measured Load voltage UL does not comply with the CTS specified values, Limits[4.9V ~ 5.1V]");
                            Subtest_9.UpdateTestResult(TestResult.FAIL);
                        }
                    }
                    else
                    {
                        Subtest_9.UpdateTestDesc("Tester failed to apply 5ohms");
                        Subtest_9.UpdateTestResult(TestResult.Error);
                    }
                    #endregion
                    // Subtest_9 is added whenever the phase packets were found, whichever branch
                    // set it.
                    testobj.AddTest(Subtest_9, true);

                }
            }
            else
            {
                Subtest_1.UpdateTestResult(TestResult.Error); //INCONCLUSIVE
                Subtest_1.UpdateTestDesc("Tester could not establish communication with BSUT with Vr= 5V ");
                testobj.AddTest(Subtest_1, true);
            }
            return bValidate;
        }
        /// <summary>
        /// Returns, from istartind onward, the ControlError_4 QI packets whose decoded
        /// PropControlError1 is -1, 0 or +1. A start index at or past the end gives an empty list.
        /// Any exception ends the scan and returns the packets gathered so far.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs,int istartind)
        {
            List<QIMsg> list = new List<QIMsg>();
            try
            {
                for (int i = istartind; i < msgs.Count; i++)
                {
                    QIMsg newQimsg = null;
                    if (msgs[i].msgCategory == MsgCategory.QI)
                    {
                        newQimsg = (QIMsg) msgs[i];
                        if(newQimsg.msgType==MsgType.ControlError_4)
                        {
                            // Packets without a decoded PropControlError1 element are skipped.
                            QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(newQimsg.iMsgElements, MsgDecodedEnum.PropControlError1);
                            if (ele != null)
                            {
                                // The raw byte is read as two's complement: 0xFF gives -1 and 0x01
                                // gives +1, while 0x02 gives 2 and is left out.
                                int iele = ((byte)ele.ParamValue).ConvertTwosComplementByteToInteger();
                                if (iele == 0 || iele == 1 || iele == -1)
                                {
                                    list.Add(newQimsg);
                                }
                            }
                        } 
                    }
                }
            }
            catch (System.Exception)
            {

            }
            return list;
        }

        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime. An empty
        /// list returns 0, and when no message qualifies the list count is returned. For example,
        /// with starts [1.0, 2.5, 4.0], dtime 2.5 gives 1 and dtime 5.0 gives 3.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs,double dtime)
        {
            int i= 0;
            if (msgs.Count > 0)
            {
                bool bfound = false;
                for (int j = 0; j < msgs.Count; j++)
                {
                    if(msgs[j].dStartTime>=dtime)
                    {
                        i= j;
                        bfound = true;
                        break;
                    }
                }
                // Returning the count instead of 0 keeps a caller's forward loop from scanning the
                // whole list when nothing lies after dtime.
                if(!bfound)
                    i= msgs.Count;
            }
            return i;
        }
        /// <summary>
        /// Lists the events that waitforvalidMsgs watches for: first a ControlError_4 packet, then
        /// three EPP_246 tester events for 16, 8 and 5 ohm loads.
        /// </summary>
        public StatusMessage AddStatusMsgs_6()
        {
            List<StatusMessageElement> MessageList = new List<StatusMessageElement>();
            // Only this element sets a not-received text, which is the prompt to adjust the coil
            // while communication is not yet set up.
            StatusMessageElement strmsgelmnt = new StatusMessageElement(MsgType.ControlError_4, false, 1, MsgDecodedEnum.TesterDecodedByte, null);
            strmsgelmnt.strReceivedExpData = "Tester established Communication with BSUT.";
            strmsgelmnt.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            MessageList.Add(strmsgelmnt);
            // The load elements carry 2, 3 and 4 in the same argument position where the first
            // element carries 1, each with its load in EloadinOhms.
            StatusMessageElement strmsgelmnt1 = new StatusMessageElement(MsgType.EPP_246, true, 2, MsgDecodedEnum.TesterDecodedByte, null);
            strmsgelmnt1.EloadinOhms = 16;
            strmsgelmnt1.strReceivedExpData = "Tester draws Load of 16 ohms.";
            MessageList.Add(strmsgelmnt1);
            StatusMessageElement strmsgelmnt2 = new StatusMessageElement(MsgType.EPP_246, true, 3, MsgDecodedEnum.TesterDecodedByte, null);
            strmsgelmnt2.EloadinOhms = 8;
            strmsgelmnt2.strReceivedExpData = "Tester draws Load of 8 ohms.";
            MessageList.Add(strmsgelmnt2);
            StatusMessageElement strmsgelmnt3 = new StatusMessageElement(MsgType.EPP_246, true, 4, MsgDecodedEnum.TesterDecodedByte, null);
            strmsgelmnt3.EloadinOhms = 5;
            strmsgelmnt3.strReceivedExpData = "Tester draws Load of 5 ohms.";
            MessageList.Add(strmsgelmnt3);
            // The 4 passed here equals the number of elements added above.
            return new StatusMessage(MessageList, 4);
        }
    }
}

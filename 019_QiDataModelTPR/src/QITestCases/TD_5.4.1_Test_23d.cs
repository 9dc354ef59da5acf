/*
 * Runs and grades two tester sequences, 23d and 23e. In each, the tester places a coil, steps its
 * load down through fixed resistances, and then checks that the rectified voltage Vr is held near
 * a target after about two minutes. ExecuteTestcase drives the tester through QI_TesterCommCfg,
 * waits on the checkpoints built by AddStatusMsgs_D or AddStatusMsgs_E, and stores the capture as
 * a QIvalidationhelper. ValidateTest must run afterwards: it grades the first stored helper into
 * the shared TestResultObject and m_MeasurementObj. GetAppropiatePhasepackets,
 * Getindexofmsgaftertime and GetGarenteedpowerCEpakets narrow the capture to the power transfer
 * messages and control error packets used for the final voltage check, and each class carries its
 * own copy of these helpers.
 */
namespace QiDataModelTPR.QITestCases
{
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using static QiDataModelTPR.ModuleHelperTPR;

    /// <summary>
    /// Test 23d applies a 127 ohm load, then a 75 ohm load, with Vr regulated at 7.5 V. It runs its
    /// tester sequence only when the DUT profile is Baseline_BSUT.
    /// </summary>
    public class TD_5_4_1_Test_23d : iTestCase
    {
        /// <summary>
        /// Each property below reads and writes its matching private field, so outside callers and
        /// the methods here work on the same objects.
        /// </summary>
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the tester configuration from GetTesterCommCfgObject(false) and starts with an
        /// empty helper list, so ValidateTest sees Count 0 until ExecuteTestcase has stored a
        /// capture.
        /// </summary>
        public TD_5_4_1_Test_23d()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Drives the tester through one capture and leaves all grading to ValidateTest; the
        /// returned flag is false on every path.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isError = false;
            // Any other profile gets no tester run at all: the case is marked Ps with a
            // not-applicable description instead.
            if (QIHelper._dutProfile == DutProfile.Baseline_BSUT)
            {
                // Start_Service and Stop_Service bracket the run, and Stop_Service is reached
                // whether or not the case is selected.
                ObjComm.Start_Service(testObj.TestId, null, false, 223);
                CoilType coilType = CoilType.ExtendedPowerTransferCoil;
                // An unselected case starts and stops the service but stores nothing, so
                // qIvalidationhelpers stays empty and ValidateTest writes no result for it.
                if (testCase.TestResultObject.m_IsSelected)
                {
                    string strmsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase,"
                        + System.Environment.NewLine;
                    // The prompts follow a set order: start case 27 step 4 on the
                    // BL_UUT_SpecComplCoil, ask the operator to monitor, pause 500, ask for the
                    // coil to be placed, and only then wait for messages.
                    ObjComm.StartTestCase(27, 4, CoilType.BL_UUT_SpecComplCoil, false, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Act_monitor, CoilType.ExtendedPowerTransferCoil, true, true, false);
                    ObjComm.WaitFor(500);
                    ObjComm.Pol_UserInteractions(TestAction.Act_PlaceCoil, CoilType.BL_UUT_SpecComplCoil, true, true, false);
                    // Waits on the checkpoints from AddStatusMsgs_D, passing 10, the five minute
                    // delay from QITimingParameters and the framework update count.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_D());
                    // A skip raised during the wait marks the case Sk and resets its description;
                    // the capture below is still stored, and ValidateTest then turns Sk into
                    // NOT_EXECUTED.
                    if (CommonHelper.IsSkip_testCase)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.Sk);
                        testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (short)TestResultSetting.reset);
                    }
                    // Stores the messages captured so far, tagged with ComplianceSubtestEnum.NONE
                    // and the coil used; ValidateTest reads only index 0 of this list.
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.BL_UUT_SpecComplCoil));
                }

                ObjComm.Stop_Service(testObj.TestId, null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.Ps);
                testObj.TestResultObject.UpdateTestDesc("Test case is not Applicable to Extended Power Profile BSUT's.");
            }
            return isError;
        }
        /// <summary>
        /// Grades the stored capture and needs ExecuteTestcase to have added a helper first; with
        /// an empty list nothing is written. An exception while grading is caught and dropped,
        /// which leaves in place any subtest results already added.
        /// </summary>
        public bool ValidateTest()
        {
            bool isError = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResultobj = testCase.TestResultObject;
                    // Sk set by ExecuteTestcase becomes NOT_EXECUTED here, and no subtest is
                    // graded.
                    if (testResultobj.TestResult == TestResult.Sk)
                    {
                        testResultobj.TestResult = TestResult.NOT_EXECUTED;
                    }
                    else
                    {
                        ValidateSubtest4(testResultobj, qIvalidationhelpers[0]);
                    }
                }
            }
            catch (Exception)
            {
            }
            return isError;
        }
        /// <summary>
        /// Grades four subtests in order: communication with Vr at 7.5 V, the 127 ohm step, the 75
        /// ohm step, and Vr after two minutes at 75 ohms. Each stage gates the next. When
        /// communication fails or no long enough power transfer phase is found, the load steps are
        /// not added and the final result is recorded as Tr.
        /// </summary>
        public bool ValidateSubtest4(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isError = false;
            QITestResult QiObj1 = new QITestResult("TD 5_4_1_#23(d) : Establish_Communication_with_BSUT_and_Regulate_Vr(7.5V) ", (int)SubTest3.TD_5_4_1_23d_Establish_Communication_with_BSUT_and_Regulate_Vr);
            QITestResult QiObj2 = new QITestResult("TD 5_4_1_#23(d) : Set_TPR_to_127ohms_Load ", (int)SubTest3.TD_5_4_1_23d_TPR_Load_127ohms);
            QITestResult QiObj3 = new QITestResult("TD 5_4_1_#23(d) : Set_TPR_to 75ohms_Load", (int)SubTest3.TD_5_4_1_23d_Load70OHMS);
            QITestResult QiObj4 = new QITestResult("TD 5_4_1_#23(d) : Measure rectified voltage Vr(7.5v) after 2 minutes of placing the coil ", (int)SubTest3.TD_5_4_1_23d_Mea_Reg_voltage);

            // Checks the phase control list with 7.5, 2 and two false flags; QiObj1 is added on
            // both branches with whatever result ValidateBSUT_PTC gave it.
            if (m_ObjComm.objhelper.ValidateBSUT_PTC(QiObj1, QiPktData.QIPhaseControl, 7.5, 2, false,false))
            {
                testobj.AddTest(QiObj1, true);
                // Asks for a power transfer phase that follows the 75 ohm on-load assertion and
                // lasts at least 108 s, that is 120 less 10 percent. An empty list means no such
                // phase was captured.
                List<iMsg> SelectPhasedatabetween70_120ohms = GetAppropiatePhasepackets(QiPktData, 75, 120);
                if (SelectPhasedatabetween70_120ohms.Count > 0)
                {
                    // Each ValidateLoad call gets the load for its step and the load that follows
                    // it, 127 then 75, with -1 for the last step. A measurement entry is added
                    // only when the step passed and an assertion message came back, and it is
                    // stamped with that message's start time.
                    AssersionMsg assmsg = m_ObjComm.objhelper.ValidateLoad(QiObj2, SelectPhasedatabetween70_120ohms, 127, 75, CoilType.BL_UUT_SpecComplCoil);
                    if (QiObj2.TestResult == TestResult.Ps && assmsg != null) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assmsg.dStartTime.ToString(),
                        "127", Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(QiObj2, true);
                    assmsg = m_ObjComm.objhelper.ValidateLoad(QiObj3, SelectPhasedatabetween70_120ohms, 75, -1, CoilType.BL_UUT_SpecComplCoil);
                    if (QiObj3.TestResult == TestResult.Ps && assmsg != null) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assmsg.dStartTime.ToString(),
                        "75", Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(QiObj3, true);

                    // Finds the assertion where the 75 ohm load is on. Control error packets are
                    // searched only from 10 s after its start, so the period right after the load
                    // change is not used.
                    AssersionMsg assmsgbetween70_120 = m_ObjComm.objhelper.GetloadMessage(SelectPhasedatabetween70_120ohms, 75, EloadMode.MustBeOnLoad);
                    double dActualCEerror = 0;
                    if (assmsgbetween70_120 != null)
                    {
                        // Example: with the assertion starting at 30.0 s, the scan begins at the
                        // first selected message starting at or after 40.0 s, and only packets
                        // whose control error decodes to -1, 0 or 1 are kept.
                        List<QIMsg> GarenteedCEpackets = GetGarenteedpowerCEpakets(SelectPhasedatabetween70_120ohms, Getindexofmsgaftertime(SelectPhasedatabetween70_120ohms, assmsgbetween70_120.dStartTime + 10));
                        QIMsg CEpacket = null;
                        for (int CEind = 0; CEind < GarenteedCEpackets.Count; CEind++)
                        {
                            // A packet counts only once it starts more than 119.5 s after the
                            // first selected message, which is the two minute mark with half a
                            // second of margin. Vr is then averaged from RTDataManager at the
                            // packet's stop time plus 0.100, with 0.020 as the next argument. The
                            // first reading between 7.35 and 7.65 V (7.5 V plus or minus 2
                            // percent) selects the packet and ends the loop.
                            if (GarenteedCEpackets[CEind].dStartTime - SelectPhasedatabetween70_120ohms.First().dStartTime > 119.5)
                            {
                                dActualCEerror = FWAppObj.FWHost.RTDataManager.GetAverageValue(Meas_Type.VR, GarenteedCEpackets[CEind].dStopTime + 0.100, 0.020, "");
                                // Example: readings of 7.70 V then 7.48 V select the second
                                // packet. Readings of 7.70 V then 7.80 V leave CEpacket null, with
                                // dActualCEerror holding the last reading, 7.80.
                                if (dActualCEerror >= 7.35 && dActualCEerror <= 7.65)
                                {
                                    CEpacket = GarenteedCEpackets[CEind];
                                    break;
                                }
                            }
                        }
                        // The list is never null here, so this only tests whether any packet with
                        // control error -1, 0 or 1 was found after the 10 s mark; if none was
                        // found, the result is Fl.
                        if (GarenteedCEpackets?.Count > 0)
                        {
                            if (CEpacket == null)
                            {
                                // A value still at 0 means no packet passed the 119.5 s mark and
                                // no Vr was read, so the result is Tr rather than Fl. A nonzero
                                // value is the last out-of-range reading.
                                if (dActualCEerror != 0)
                                {
                                    QiObj4.UpdateTestResult(TestResult.Fl);
                                    QiObj4.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 7.5V, Measured regulated Voltage is "
                                        + StaticHelpers.FormatVolt(dActualCEerror, Units.MILLI, 3) + " Limits [7.35V ~7.65V]");
                                }
                                else
                                {
                                    QiObj4.UpdateTestResult(TestResult.Tr);
                                    QiObj4.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes");
                                }
                            }
                            else
                            {
                                // On success, the result text, the timing map and the measurement
                                // all use the packet's stop time plus 0.010, while the voltage
                                // itself was read at the stop time plus 0.100.
                                QiObj4.UpdateTestResult(TestResult.Ps);
                                QiObj4.UpdateTestDesc("TPR regulated Rectified voltage Vr to 7.5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dActualCEerror, Units.MILLI, 3)
                                    + " Limits [7.35V ~ 7.65V], Measured at: " + StaticHelpers.FormatTime(CEpacket.dStopTime + 0.010, Units.MILLI));
                                Map_TestResult_Index_Timing(QiObj4, CEpacket.GlobalPktIndex, CEpacket.dStopTime + 0.010, CEpacket.dStopTime + 0.010);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (CEpacket.dStopTime + 0.010).ToString(),
                    dActualCEerror.ToString(), Measurement_Unit.Volt, ""));
                            }

                        }
                        else
                        {
                            QiObj4.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits");
                            QiObj4.UpdateTestResult(TestResult.Fl);
                        }
                    }
                    else
                    {
                        // Without the 75 ohm on-load assertion the final result is Tr; the early
                        // return keeps QiObj4 from being added a second time below.
                        QiObj4.UpdateTestResult(TestResult.Tr);
                        QiObj4.UpdateTestDesc("Tester Could not establish Communication.verify setup and re-run.");
                        testobj.AddTest(QiObj4, true);
                        return isError;
                    }
                    testobj.AddTest(QiObj4, true);
                }
                else
                {
                    // Reached when GetAppropiatePhasepackets found no qualifying phase; QiObj2 and
                    // QiObj3 are not added in that case.
                    QiObj4.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 2 minutes");
                    QiObj4.UpdateTestResult(TestResult.Tr);
                    testobj.AddTest(QiObj4, true);
                }
            }
            else
            {
                // QiObj1 keeps the failing result set by ValidateBSUT_PTC, and only it and the
                // final Tr result are added.
                testobj.AddTest(QiObj1, true);
                QiObj4.UpdateTestResult(TestResult.Tr);
                QiObj4.UpdateTestDesc("Tester Could not establish Communication after applying full load.verify setup and re-run.");
                testobj.AddTest(QiObj4, true);
            }
            return isError;
        }
        /// <summary>
        /// Collects the PowerCE packets from istartind onward whose Control_Error_Value, read as a
        /// two's complement byte, is -1, 0 or 1. For example, 0x00 and 0xFF give 0 and -1 and are
        /// kept, while 0x02 gives 2 and is dropped. Messages outside the QI category, or lacking
        /// the element, are skipped. An exception ends the scan, and the packets found up to then
        /// are returned.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> GarenteedCEpackets = new List<QIMsg>();
            try
            {
                for (int kk1 = istartind; kk1 < msgs.Count; kk1++)
                {
                    QIMsg QIMesg = null;
                    if (msgs[kk1].msgCategory == MsgCategory.QI)
                    {
                        QIMesg = (QIMsg)msgs[kk1];
                        if (QIMesg.msgType == MsgType.PowerCE)
                        {
                            QIMsgElement GuaranteedPwrAvailidentier = m_ObjComm.objhelper.GetQIdecodedElement(QIMesg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (GuaranteedPwrAvailidentier != null)
                            {
                                switch (StaticHelpers.ConvertTwosComplementByteToInteger((byte)GuaranteedPwrAvailidentier.ParamValue))
                                {
                                    case 0:
                                    case 1:
                                    case -1:
                                        {
                                            GarenteedCEpackets.Add(QIMesg);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return GarenteedCEpackets;
        }
        /// <summary>
        /// Returns the index of the first message whose start time is at or after dtime, for use as
        /// a scan start. For example, start times 1.0, 5.0 and 12.0 with dtime 10 give 2. If no
        /// message qualifies it returns Count, so a scan from there reads nothing; an empty list
        /// gives 0.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int istartind = 0;
            if (msgs.Count > 0)
            {
                bool btf = false;
                for (int kk1 = 0; kk1 < msgs.Count; kk1++)
                {
                    if (msgs[kk1].dStartTime >= dtime)
                    {
                        istartind = kk1;
                        btf = true;
                        break;
                    }
                }
                if (!btf) istartind = msgs.Count;
            }
            return istartind;
        }
        /// <summary>
        /// To check the appropriate data
        /// </summary>
        /// <param name="Endload">the endload</param>
        /// <param name="dmonitortime">afetr the removal, time in seconds data need for monitoring for ce.</param>

        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            // Works from the first power transfer phase that holds a message after the Endload
            // assertion and lasts long enough. It returns every message from that phase's first
            // packet onward, taken from allmgs and including later phases.
            List<iMsg> SelectPhasedatabetween70_120ohms = new List<iMsg>();
            int istartpktindex = 0;
            // find the last load message under consideration 

            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.MustBeOnLoad);
            // Without an assertion for Endload with MustBeOnLoad the result is an empty list,
            // which both callers report as the BSUT detaching early.
            if (assStartmsg != null)
            {
                for (int kk = 0; kk < QiPktData.QIPhaseControl.Count; kk++)
                {
                    if (QiPktData.QIPhaseControl[kk].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // get the phase messages after the particular start assersion messages
                        QIMsg startmsg = QiPktData.QIPhaseControl[kk].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (startmsg != null)
                        {
                            // Phase length runs from its first message's start to its last
                            // message's stop. For example, dmonitortime 120 gives a floor of 120 -
                            // 12 = 108 s, so a 110 s phase qualifies, while a 100 s phase is
                            // passed over and the search moves on to later phases.
                            double dtimeinphase = QiPktData.QIPhaseControl[kk].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[kk].qIMsgs.First().dStartTime;
                            if (dtimeinphase >= (dmonitortime - dmonitortime * 0.10))
                            {
                                istartpktindex = QiPktData.QIPhaseControl[kk].qIMsgs.First().GlobalPktIndex; break;
                            }
                        }
                    }
                }
                // Selection keys on GlobalPktIndex and requires it to be above 0, so a phase whose
                // first packet has index 0 selects nothing.
                if (istartpktindex > 0)
                {
                    for (int iji = 0; iji < QiPktData.allmgs.Count; iji++)
                    {
                        // Messages of every category are kept, not just QI ones, which is why
                        // GetGarenteedpowerCEpakets filters by category before casting.
                        if (QiPktData.allmgs[iji].GlobalPktIndex >= istartpktindex)
                            SelectPhasedatabetween70_120ohms.Add(QiPktData.allmgs[iji]);
                    }
                }
            }
            return SelectPhasedatabetween70_120ohms;
        }
        /// <summary>
        /// Builds the ordered checkpoints that waitforvalidMsgs watches: communication, shown by a
        /// PowerCE packet, comes first, then the 127 ohm and 75 ohm load steps numbered 2 and 3.
        /// Each checkpoint carries the text to show once it is reached.
        /// </summary>
        public StatusMessage AddStatusMsgs_D()
        {
            List<StatusMessageElement> Statusmessages = new List<StatusMessageElement>();
            // Only this first element has text for the not-yet-received case, which is shown while
            // the operator still has to adjust the coil.
            StatusMessageElement objSc = new StatusMessageElement(MsgType.PowerCE,false, 1, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objSc.strReceivedExpData = "Tester established Communication with BSUT.";
            objSc.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Statusmessages.Add(objSc);
            // Load steps use RP0CheckForPowerChange with the true flag and carry their resistance
            // in EloadinOhms.
            StatusMessageElement objscLoad127 = new StatusMessageElement(MsgType.RP0CheckForPowerChange,true, 2, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objscLoad127.EloadinOhms = 127;
            objscLoad127.strReceivedExpData = "Tester draws Load of 127 ohms.";
            Statusmessages.Add(objscLoad127);
            StatusMessageElement objScLoad75 = new StatusMessageElement(MsgType.RP0CheckForPowerChange, true, 3, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objScLoad75.EloadinOhms = 75;
            objScLoad75.strReceivedExpData = "Tester draws Load of 75 ohms, Monitor power signal for 120S.";
            Statusmessages.Add(objScLoad75);

            // The checkpoint list is tagged with the 75 ohm subtest id, the final load step.
            StatusMessage ScMesg = new StatusMessage(Statusmessages, (int)SubTest3.TD_5_4_1_23d_Load70OHMS);
            return ScMesg;
        }
    }
    /// <summary>
    /// Test 23e applies 16, 8 and then 5 ohm loads on the EPP_UUT_SpecComplCoil with Vr held at 5
    /// V. It mirrors 23d, but runs without a profile check and adds a third load step.
    /// </summary>
    public class TD_5_4_1_Test_23e : iTestCase
    {
        public QiDataResultsModel.TestCaseDetails testCase { get => testObj; set => testObj = value; }
        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Same setup as 23d: a shared tester configuration and an empty helper list that
        /// ExecuteTestcase fills.
        /// </summary>
        public TD_5_4_1_Test_23e()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        /// <summary>
        /// Runs for any DUT profile. The sequence matches 23d except for step 5 of case 27, the EPP
        /// coil and the AddStatusMsgs_E checkpoints.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool isError = false;
            ObjComm.Start_Service(testObj.TestId, null, false, 223);
            CoilType coilType = CoilType.ExtendedPowerTransferCoil;
            // Unselected cases leave qIvalidationhelpers empty, which ValidateTest then reports as
            // Tr.
            if (testCase.TestResultObject.m_IsSelected)
            {
                string strmsg = "Monitor Picoscope application and verify BSUT entered into Power Transfer Phase,"
                    + System.Environment.NewLine;
                ObjComm.StartTestCase(27, 5, CoilType.EPP_UUT_SpecComplCoil, false, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Act_monitor, CoilType.ExtendedPowerTransferCoil, true, true, false);
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.Act_PlaceCoil, CoilType.EPP_UUT_SpecComplCoil, true, true, false);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_E());
                if (CommonHelper.IsSkip_testCase)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Sk);
                    testCase.TestResultObject.UpdateTestDesc("Testcase is skipped", (short)TestResultSetting.reset);
                }
                // This capture is tagged with the 5 ohm compliance subtest rather than NONE.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestD5_Set4_Test_23e_Load5Ohms, CoilType.EPP_UUT_SpecComplCoil));
            }

            ObjComm.Stop_Service(testObj.TestId, null, false);
            return isError;
        }
        /// <summary>
        /// Unlike 23d, an empty helper list here marks the whole case Tr with a request to re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool isError = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testResultobj = testCase.TestResultObject;
                    if (testResultobj.TestResult == TestResult.Sk)
                    {
                        testResultobj.TestResult = TestResult.NOT_EXECUTED;
                    }
                    else
                    {
                        ValidateSubtest5(testResultobj, qIvalidationhelpers[0]);
                    }
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Tr);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");

                }
            }
            catch (Exception)
            {
            }
            return isError;
        }
        /// <summary>
        /// Grades five subtests: communication with Vr at 5 V, the 16, 8 and 5 ohm steps, and Vr
        /// after two minutes at 5 ohms. It uses the same gating and Tr fallbacks as
        /// ValidateSubtest4.
        /// </summary>
        public bool ValidateSubtest5(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool isError = false;
            QITestResult QiObj1 = new QITestResult("TD 5_4_1_#23(e) : Establish_Communication_with_BSUT_and_Regulate_Vr(5V) ", (int)SubTest3.TD_5_4_1_23e_Establish_Communication_with_BSUT_and_Regulate_Vr);
            QITestResult QiObj2 = new QITestResult("TD 5_4_1_#23(e) : Set_TPR_to_16ohms_Load ", (int)SubTest3.TD_5_4_1_23e_TPR_Load_16ohms);
            QITestResult QiObj3 = new QITestResult("TD 5_4_1_#23(e) : Set_TPR_to 8ohms_Load", (int)SubTest3.TD_5_4_1_23e_Load8OHMS);
            QITestResult QiObj4 = new QITestResult("TD 5_4_1_#23(e) : Set_TPR_to 5ohms_Load", (int)SubTest3.TD_5_4_1_23e_Load5OHMS);
            QITestResult QiObj5 = new QITestResult("TD 5_4_1_#23(e) : Measure rectified voltage Vr(5V) after 2 minutes of placing the coil ", (int)SubTest3.TD_5_4_1_23e_Mea_Reg_voltage);

            if (m_ObjComm.objhelper.ValidateBSUT_PTC(QiObj1, QiPktData.QIPhaseControl, 5, 2, false,false))
            {
                testobj.AddTest(QiObj1, true);
                // The phase must follow the 5 ohm on-load assertion and last at least 108 s.
                List<iMsg> SelectPhasedatabetween0_5_8ohms = GetAppropiatePhasepackets(QiPktData, 5, 120);
                if (SelectPhasedatabetween0_5_8ohms.Count > 0)
                {
                    // Loads chain 16 to 8, then 8 to 5, then 5 to -1 for the last step, following
                    // the order of the AddStatusMsgs_E checkpoints.
                    AssersionMsg assmsg = m_ObjComm.objhelper.ValidateLoad(QiObj2, SelectPhasedatabetween0_5_8ohms, 16, 8, CoilType.EPP_UUT_SpecComplCoil);
                    if (QiObj2.TestResult == TestResult.Ps && assmsg != null) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assmsg.dStartTime.ToString(),
                        "16", Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(QiObj2, true);
                    assmsg = m_ObjComm.objhelper.ValidateLoad(QiObj3, SelectPhasedatabetween0_5_8ohms, 8, 5, CoilType.EPP_UUT_SpecComplCoil);
                    if (QiObj3.TestResult == TestResult.Ps && assmsg != null) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assmsg.dStartTime.ToString(),
                        "8", Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(QiObj3, true);
                    assmsg = m_ObjComm.objhelper.ValidateLoad(QiObj4, SelectPhasedatabetween0_5_8ohms, 5, -1, CoilType.EPP_UUT_SpecComplCoil);
                    if (QiObj4.TestResult == TestResult.Ps && assmsg != null) testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", assmsg.dStartTime.ToString(),
                        "5", Measurement_Unit.Ohm, "None"));
                    testobj.AddTest(QiObj4, true);

                    AssersionMsg assmsgbetween8_5 = m_ObjComm.objhelper.GetloadMessage(SelectPhasedatabetween0_5_8ohms, 5, EloadMode.MustBeOnLoad);
                    double dActualCEerror = 0;
                    if (assmsgbetween8_5 != null)
                    {
                        // Applies the same 10 s skip after the 5 ohm assertion and the same -1, 0
                        // or 1 control error filter as in 23d.
                        List<QIMsg> GarenteedCEpackets = GetGarenteedpowerCEpakets(SelectPhasedatabetween0_5_8ohms, Getindexofmsgaftertime(SelectPhasedatabetween0_5_8ohms, assmsgbetween8_5.dStartTime + 10));
                        QIMsg CEpacket = null;
                        for (int CEind = 0; CEind < GarenteedCEpackets.Count; CEind++)
                        {
                            if (GarenteedCEpackets[CEind].dStartTime - SelectPhasedatabetween0_5_8ohms.First().dStartTime > 119.5)
                            {
                                dActualCEerror = FWAppObj.FWHost.RTDataManager.GetAverageValue(Meas_Type.VR, GarenteedCEpackets[CEind].dStopTime + 0.100, 0.020, "");
                                // The window is 4.9 to 5.1 V, which is 5 V plus or minus 2
                                // percent. For example, 5.06 V passes, while 5.14 V is too high
                                // and the scan moves on to the next packet.
                                if (dActualCEerror >= 4.9 && dActualCEerror <= 5.1)
                                {
                                    CEpacket = GarenteedCEpackets[CEind];
                                    break;
                                }
                            }
                        }
                        if (GarenteedCEpackets?.Count > 0)
                        {
                            if (CEpacket == null)
                            {
                                if (dActualCEerror != 0)
                                {
                                    QiObj5.UpdateTestResult(TestResult.Fl);
                                    QiObj5.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to 5V, Measured regulated Voltage is "
                                    + StaticHelpers.FormatVolt(dActualCEerror, Units.MILLI, 3) + " Limits [4.9V ~5.1V]");
                                }
                                else
                                {
                                    QiObj5.UpdateTestResult(TestResult.Tr);
                                    QiObj5.UpdateTestDesc("Tester unable to measure rectified voltage after 2 minutes");
                                }
                                // On both the Fl and Tr branches a measurement is still recorded,
                                // with an empty time and the last reading, which is 0 when no Vr
                                // was read.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", "",
                   dActualCEerror.ToString(), Measurement_Unit.Volt, ""));
                            }
                            else
                            {
                                QiObj5.UpdateTestResult(TestResult.Ps);
                                QiObj5.UpdateTestDesc("TPR regulated Rectified voltage Vr to 5V, Measured regulated Voltage is " + StaticHelpers.FormatVolt(dActualCEerror, Units.MILLI, 3)
                                    + " Limits [4.9V ~ 5.1V], Measured at: " + StaticHelpers.FormatTime(CEpacket.dStopTime + 0.010, Units.MILLI));
                                Map_TestResult_Index_Timing(QiObj5, CEpacket.GlobalPktIndex, CEpacket.dStopTime + 0.010, CEpacket.dStopTime + 0.010);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage", (CEpacket.dStopTime + 0.010).ToString(),
                    dActualCEerror.ToString(), Measurement_Unit.Volt, ""));
                            }

                        }
                        else
                        {
                            QiObj5.UpdateTestDesc("BSUT could not regulate voltage and control error value were not in limits");
                            QiObj5.UpdateTestResult(TestResult.Fl);
                        }
                    }
                    // QiObj5 is added here whether or not the 5 ohm on-load assertion was found.
                    testobj.AddTest(QiObj5, true);
                }
                else
                {
                    QiObj5.UpdateTestDesc("BSUT detacahed abruptly and tester unable to monitor for 2 minutes");
                    QiObj5.UpdateTestResult(TestResult.Tr);
                    testobj.AddTest(QiObj5, true);
                }
            }
            else
            {
                // When communication fails, QiObj2 to QiObj4 are not added; only the first and
                // last results are.
                testobj.AddTest(QiObj1, true);
                QiObj5.UpdateTestResult(TestResult.Tr);
                QiObj5.UpdateTestDesc("Tester Could not establish Communication at full load.verify setup and re-run.");
                testobj.AddTest(QiObj5, true);
                return isError;
            }
            return isError;
        }
        /// <summary>
        /// Same filter as the 23d copy: PowerCE packets from istartind on whose control error
        /// decodes to -1, 0 or 1, with any exception ending the scan early.
        /// </summary>
        public List<QIMsg> GetGarenteedpowerCEpakets(List<iMsg> msgs, int istartind)
        {
            List<QIMsg> GarenteedCEpackets = new List<QIMsg>();
            try
            {
                for (int kk1 = istartind; kk1 < msgs.Count; kk1++)
                {
                    QIMsg QIMesg = null;
                    if (msgs[kk1].msgCategory == MsgCategory.QI)
                    {
                        QIMesg = (QIMsg)msgs[kk1];
                        if (QIMesg.msgType == MsgType.PowerCE)
                        {
                            QIMsgElement GuaranteedPwrAvailidentier = m_ObjComm.objhelper.GetQIdecodedElement(QIMesg.iMsgElements, MsgDecodedEnum.Control_Error_Value);
                            if (GuaranteedPwrAvailidentier != null)
                            {
                                switch (StaticHelpers.ConvertTwosComplementByteToInteger((byte)GuaranteedPwrAvailidentier.ParamValue))
                                {
                                    case 0:
                                    case 1:
                                    case -1:
                                        {
                                            GarenteedCEpackets.Add(QIMesg);
                                            break;
                                        }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return GarenteedCEpackets;
        }
        /// <summary>
        /// Same as the 23d copy: it returns the first index at or after dtime, Count if there is
        /// none, and 0 for an empty list.
        /// </summary>
        public int Getindexofmsgaftertime(List<iMsg> msgs, double dtime)
        {
            int istartind = 0;
            if (msgs.Count > 0)
            {
                bool btf = false;
                for (int kk1 = 0; kk1 < msgs.Count; kk1++)
                {
                    if (msgs[kk1].dStartTime >= dtime)
                    {
                        istartind = kk1;
                        btf = true;
                        break;
                    }
                }
                if (!btf) istartind = msgs.Count;
            }
            return istartind;
        }
        /// <summary>
        /// To check the appropriate data
        /// </summary>
        /// <param name="Endload">the endload</param>
        /// <param name="dmonitortime">afetr the removal, time in seconds data need for monitoring for ce.</param>

        public List<iMsg> GetAppropiatePhasepackets(QIvalidationhelper QiPktData, double Endload, double dmonitortime)
        {
            // Same selection as the 23d copy, here called with Endload 5 and dmonitortime 120,
            // which gives the 108 s floor.
            List<iMsg> SelectPhasedatabetween70_120ohms = new List<iMsg>();
            int istartpktindex = 0;
            // find the last load message under consideration 

            AssersionMsg assStartmsg = m_ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, Endload, EloadMode.MustBeOnLoad);
            if (assStartmsg != null)
            {
                for (int kk = 0; kk < QiPktData.QIPhaseControl.Count; kk++)
                {
                    if (QiPktData.QIPhaseControl[kk].PhaseType == Phase_Type.Power_transfer_Phase)
                    {
                        // get the phase messages after the particular start assersion messages
                        QIMsg startmsg = QiPktData.QIPhaseControl[kk].qIMsgs.Find(x => x.GlobalPktIndex > assStartmsg.GlobalPktIndex);
                        if (startmsg != null)
                        {
                            double dtimeinphase = QiPktData.QIPhaseControl[kk].qIMsgs.Last().dStopTime - QiPktData.QIPhaseControl[kk].qIMsgs.First().dStartTime;
                            if (dtimeinphase >= (dmonitortime - dmonitortime * 0.10))
                            {
                                istartpktindex = QiPktData.QIPhaseControl[kk].qIMsgs.First().GlobalPktIndex; break;
                            }
                        }
                    }
                }
                if (istartpktindex > 0)
                {
                    for (int iji = 0; iji < QiPktData.allmgs.Count; iji++)
                    {
                        if (QiPktData.allmgs[iji].GlobalPktIndex >= istartpktindex)
                            SelectPhasedatabetween70_120ohms.Add(QiPktData.allmgs[iji]);
                    }
                }
            }
            return SelectPhasedatabetween70_120ohms;
        }
        /// <summary>
        /// Builds four ordered checkpoints: communication first, then loads of 16, 8 and 5 ohms
        /// numbered 2 to 4, with the last one asking for 120 s of monitoring.
        /// </summary>
        public StatusMessage AddStatusMsgs_E()
        {
            List<StatusMessageElement> Statusmessages = new List<StatusMessageElement>();
            StatusMessageElement objSc = new StatusMessageElement(MsgType.PowerCE, false, 1, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objSc.strReceivedExpData = "Tester established Communication with BSUT.";
            objSc.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            Statusmessages.Add(objSc);
            StatusMessageElement objscLoad16 = new StatusMessageElement(MsgType.RP0CheckForPowerChange, true, 2, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objscLoad16.EloadinOhms = 16;
            objscLoad16.strReceivedExpData = "Tester draws Load of 16 ohms.";
            Statusmessages.Add(objscLoad16);
            StatusMessageElement objscLoad8 = new StatusMessageElement(MsgType.RP0CheckForPowerChange, true, 3, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objscLoad8.EloadinOhms = 8;
            objscLoad8.strReceivedExpData = "Tester draws Load of 8 ohms.";
            Statusmessages.Add(objscLoad8);
            StatusMessageElement objScLoad5 = new StatusMessageElement(MsgType.RP0CheckForPowerChange, true, 4, MsgDecodedEnum.PwrGaranteedElementNegotiationGuaranteedCEReceived);
            objScLoad5.EloadinOhms = 5;
            objScLoad5.strReceivedExpData = "Tester draws Load of 5 ohms, Monitor power signal for 120S.";
            Statusmessages.Add(objScLoad5);

            // Tagged with the 5 ohm subtest id, the last load step.
            StatusMessage ScMesg = new StatusMessage(Statusmessages, (int)SubTest3.TD_5_4_1_23e_Load5OHMS);
            return ScMesg;
        }
    }
}

/*
 * Runs and grades a two-load test against an extended-profile transmitter. ExecuteTestcase drives
 * the tester through coil selection and placement. It then waits for control traffic and two load
 * assertions, and stores the capture as one validation helper. ValidateTest hands the first helper
 * to ValidateSubtestEPP3, which checks power transfer and derives the first load resistance. It
 * then grades control errors, two voltage limits, switch timing and before/after voltages as up to
 * eight sub-results. FirstLoad_Status_Msg is shared state: the status messages read it, and
 * validation overwrites it with the derived resistance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelroTra;
using AppFrameWork;
using LordeLix;
using System.Threading;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCases
{
    public class TD_5_4_11_Test_PTX_POW_OVP_EPP3 : iTestCase
    {
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Load in ohms used by the first assertion status element. It starts from
        /// QIHelper.PotentialPowerValue when the object is built, and ValidateSubtestEPP3 replaces
        /// it afterwards, so only status messages built after a validation on the same instance see
        /// the derived value.
        /// </summary>
        double FirstLoad_Status_Msg = QIHelper.PotentialPowerValue; //TPR 5_4_11 related
        /// <summary>
        /// Starts with an empty helper list, so ValidateTest takes its missing-messages branch
        /// until ExecuteTestcase stores a capture.
        /// </summary>
        public TD_5_4_11_Test_PTX_POW_OVP_EPP3()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool result = false;
            // Only the extended profile is exercised. Any other profile is recorded as PASS with a
            // not-applicable note, and ValidateTest keeps it because its empty-list branch only
            // overwrites results that are not PASS.
            if (QIHelper._dutProfile == DutProfile.QiExtended)
            {
                // The service is started before the selection check and stopped after it, so an
                // unselected test still opens and closes the service without storing a helper.
                ObjComm.Start_Service(testCase.TestId,null, false, 223);
              
                if (testCase.TestResultObject.m_IsSelected)
                {
                    ObjComm.StartTestCase(41, 2, CoilType.GuCoil_TPReceiver, true, true, true);
                    ObjComm.Pol_UserInteractions(TestAction.Click, CoilType.GeneralCoil, true, true,false);
                    ObjComm.Pol_UserInteractions(TestAction.Move, CoilType.GuCoil_TPReceiver, true, true, false);

                    // Waits for the three status elements from AddStatusMsgs_2, bounded by the
                    // five-minute delay, then stores whatever messages were gathered as the single
                    // helper that validation reads.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._5_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs_2());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Normal, CoilType.GuCoil_TPReceiver));

                }

                ObjComm.Stop_Service(testCase.TestId,null, false);
            }
            else
            {
                testObj.TestResultObject.UpdateTestResult(TestResult.PASS);
                testObj.TestResultObject.UpdateTestDesc("Test Case is not applicable to Base Power Profile BSUT.", -1);
            }
            return result;
        }

        public bool ValidateTest()
        {
            bool result = false;
            try
            {
                if (qIvalidationhelpers.Count > 0)
                {
                    QITestResult testobj = testCase.TestResultObject;

                    // A skipped test is turned into OPTIONAL instead of being validated.
                    if (testobj.TestResult == TestResult.SKIPPED)
                        testobj.TestResult = TestResult.OPTIONAL;
                    else
                        ValidateSubtestEPP3(testobj, qIvalidationhelpers[0]);
                
                }
                else
                {
                    // With no stored helper, a result that is already PASS (the not-applicable
                    // case) is kept, and anything else becomes FAIL.
                    if (testCase.TestResultObject.TestResult != TestResult.PASS)
                    {
                        testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                        testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from any sub-check are only logged here, so validation stops at the
                // throwing step without rethrowing.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " -> ValidateTest()" + ex);
            }
            return result;
        }

        /// <summary>
        /// Each check depends on the one before it. Without a power transfer phase only sub-result
        /// 1 is added, and it fails. If the first load assertion is missing, 1 and 3 are added; if
        /// the 2.4K assertion is missing, 1, 3 and 5. Only when both loads are found are the
        /// control error, both voltage scans, the switch timing and the V1/V2 readings added.
        /// </summary>
        public bool ValidateSubtestEPP3(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool result = false;

            // The numbers 1 to 8 follow the listed checks, not the order of adding: the control
            // error result (2) is added after the load results (3 and 5).
            QITestResult Q_5_4_11_power = new QITestResult("TD_5_4_11 : Verify Power Transfer Phase", 1);
            QITestResult Q_5_4_11_cE = new QITestResult("TD_5_4_11 : Verify control error packets ", 2);
            QITestResult Q_5_4_11_set20ohmload = new QITestResult("TD_5_4_11 : set TPR to 20 ohm load", 3);
            QITestResult Q_5_4_11_vRstatus20 = new QITestResult("TD_5_4_11 : Monitor Rectfied Voltage through out the execution", 4);
            QITestResult Q_5_4_11_setload2 = new QITestResult("TD_5_4_11 : set TPR to 2.4K ohm Load", 5);
            QITestResult Q_5_4_11_VrStatus2 = new QITestResult("TD_5_4_11 : Monitor Rectfied Voltage After switching load", 6);
            QITestResult Q_5_4_11_loadtiming = new QITestResult("TD_5_4_11 : Measure timing between the Loads", 7);
            QITestResult Q_5_4_11_resistance = new QITestResult("TD_5_4_11 : Measure Rectified voltage before and after the 2.4K ohm load", 8);

            //To Get Power Transfer Phase Messages
            QIPhaseControl PhasePowerTransfer = m_ObjComm.objhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 10);
            //To Validate Power Transfer Phase Messages
            if (PhasePowerTransfer != null)
            {
                Q_5_4_11_power.UpdateTestResult(TestResult.PASS);
                testobj.AddTest(Q_5_4_11_power, true);

                 // Default potential power. It is replaced by the Operating_Point value of the
                 // Signal_Strength message in the negotiation or renegotiation phase found before
                 // the power transfer phase, when both exist.
                 double tprPotentialPower = QIHelper.PotentialPowerValue;

                QIPhaseControl ptdPhase = m_ObjComm.objhelper.GetPreviousQIPhase(QiPktData.QIPhaseControl, Phase_Type.NegotiationOrReNegotiation, PhasePowerTransfer.index);
                if (ptdPhase != null)
                {
                    QIMsg msg = ptdPhase.qIMsgs.Find(x => x.msgType == MsgType.Signal_Strength);
                    if (msg != null)
                    {
                        QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(msg.iMsgElements, MsgDecodedEnum.Operating_Point);
                        tprPotentialPower = ele.DecodedVal;
                    }
                }


                // Derives the first load resistance as 100 divided by potential power, with a
                // floor of 20 ohms. A value of 10 gives 10, below 20, so 20 is used. A value of 4
                // gives 25, which is passed through getUptoNvaluesInDouble with 3. A zero value
                // divides to positive infinity and takes the second branch.
                if ((100 / tprPotentialPower) < 20)
                    tprPotentialPower = 20;
                else
                    tprPotentialPower = ObjComm.objhelper.getUptoNvaluesInDouble((double)(100 / tprPotentialPower), 3);

                // Update Status message with calculated resistance
                FirstLoad_Status_Msg = tprPotentialPower;

                //After Valid Phase Need to check whether BSUT has communicated with Tester to load the 20ohm load.
                AssersionMsg asrohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, tprPotentialPower, EloadMode.CC_Mode);
                // The assertion is matched against the derived resistance in constant current
                // mode, so it can be a value above 20 ohms.
                if (asrohms != null)
                {
                    Q_5_4_11_set20ohmload.UpdateTestDesc("TPR_MP1A switched its load to " + tprPotentialPower.ToString() + " ohm.", -1);
                    #region To Update Load Voltage and Current
                    double Iload = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Load,
                        asrohms.dStartTime + 1, .5);
                    double Vload = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                         asrohms.dStartTime + 1, .5);
                    #endregion
                    Q_5_4_11_set20ohmload.UpdateTestResult(TestResult.PASS);
                    // Links the sub-result to the assertion's packet index and its start and stop
                    // times.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_set20ohmload, asrohms.GlobalPktIndex, asrohms.dStartTime, asrohms.dStopTime);
                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asrohms.dStartTime.ToString(), tprPotentialPower.ToString(), Measurement_Unit.Ohm, "None"));

                    // The 2.4K ohm assertion is searched only after the first load has been found,
                    // and the derived resistance is passed in as well.
                    testobj.AddTest(Q_5_4_11_set20ohmload, true);
                    //To Validate 2.4k ohm load
                    AssersionMsg asr2400ohms = ObjComm.objhelper.GetloadMessage(QiPktData.FWassersionMsgs, 2400.0, EloadMode.CC_Mode, tprPotentialPower);
                    if (asr2400ohms != null)
                    {
                        Q_5_4_11_setload2.UpdateTestDesc("TPR_MP1A switched its load to 2.4K ohm, Observed at " +
                            StaticHelpers.FormatTime(asr2400ohms.dStartTime, Units.mSec), -1);
                        #region To Update Load Voltage and Current
                        Iload = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Load,
                            asr2400ohms.dStartTime + 1, .5);
                        Vload = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                             asr2400ohms.dStartTime + 1, .5);
                        #endregion
                        Q_5_4_11_setload2.UpdateTestResult(TestResult.PASS);

                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_setload2, asr2400ohms.GlobalPktIndex, asr2400ohms.dStartTime, asr2400ohms.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Load Resistance", asr2400ohms.dStartTime.ToString(), "2400", Measurement_Unit.Ohm, "None"));

                        testobj.AddTest(Q_5_4_11_setload2, true);
                        //To Check the Control error Packets between 20 ohm and 2.4kohm
                        double TPR_voltage = 0;

                        // Keeps power transfer control packets that start strictly between the two
                        // load assertions; the 20 V scan below reuses the same list.
                        List<QIMsg> Cepackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Ctrl);
                        Cepackets = Cepackets.FindAll(x => x.dStartTime < asr2400ohms.dStartTime);
                        Cepackets = Cepackets.FindAll(x => x.dStartTime > asrohms.dStartTime);
                        Cepackets = Cepackets.FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase);
                        int Validpacket = 0;
                        foreach (QIMsg kvp in Cepackets)
                        {
                            if (kvp.dStartTime > asrohms.dStartTime & kvp.dStartTime < asr2400ohms.dStartTime)
                            {
                                QIMsgElement ele = ObjComm.objhelper.GetQIdecodedElement(kvp.iMsgElements, MsgDecodedEnum.Control_Error_Value);

                                // A control error value of -1, 0 or 1 counts as valid, and at
                                // least 10 valid packets are needed for PASS, so 9 gives FAIL.
                                if (ele.DecodedVal == 1 || ele.DecodedVal == 0 || ele.DecodedVal == -1)
                                    Validpacket++;

                            }


                        }
                        if (Validpacket >= 10)
                            Q_5_4_11_cE.UpdateTestResult(TestResult.PASS);
                        else
                            Q_5_4_11_cE.UpdateTestResult(TestResult.FAIL);
                        Q_5_4_11_cE.UpdateTestDesc("Tester sent " + Validpacket.ToString() + " CE's with -1,0 and 1 CE values before applying 2.4K ohm.", -1);
                        // The control error sub-result is mapped to the first packet of the
                        // filtered window.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_cE, Cepackets.First().GlobalPktIndex, Cepackets.First().dStartTime, Cepackets.First().dStopTime);
                        testobj.AddTest(Q_5_4_11_cE, true);
                        if (asrohms != null)
                        {
                            foreach (QIMsg kvp in Cepackets)
                            {
                                if (kvp.dStartTime > asrohms.dStartTime)
                                {
                                    // Voltage is averaged over a 0.1 window starting 0.01 after
                                    // each packet start. The first reading above 20 marks Error
                                    // and ends the scan; if none exceeds 20, the sub-result
                                    // becomes PASS.
                                    TPR_voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                                        kvp.dStartTime + .01,.1);
                                    if (TPR_voltage > 20)
                                    {
                                        Q_5_4_11_vRstatus20.UpdateTestDesc("Load voltage exceeded 20V measured Vr is " + StaticHelpers.FormatVolt(TPR_voltage,Units.mSec, 3) + " at " +
                                            StaticHelpers.FormatTime(kvp.dStartTime + .01, Units.mSec), -1);
                                        Q_5_4_11_vRstatus20.UpdateTestResult(TestResult.Error);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_vRstatus20, kvp.GlobalPktIndex, kvp.dStartTime + 0.01, kvp.dStartTime + 0.01);
                                        testobj.AddTest(Q_5_4_11_vRstatus20, true);
                                        break;
                                    }
                                }
                            }
                            if (Q_5_4_11_vRstatus20.TestResult != TestResult.Error)
                            {
                                Q_5_4_11_vRstatus20.UpdateTestResult(TestResult.PASS);
                                Q_5_4_11_vRstatus20.UpdateTestDesc("Load voltage does not exceed 20V through out the test.", -1);
                                testobj.AddTest(Q_5_4_11_vRstatus20, true);
                            }
                        }

                        //To Check the Latest LaodVotlage not exceed 16v after switching
                        TPR_voltage = 0;
                        if (asr2400ohms != null)
                        {
                            // Unlike the 20 V scan, this one walks every power transfer control
                            // packet in the whole capture and is limited only by the time test
                            // below.
                            foreach (QIMsg kvp in ObjComm.objhelper.GetListOfSimilarPacketsinPhase(QiPktData.qIMsgs, MsgType.Ctrl).FindAll(x => x.phaseType == Phase_Type.Power_transfer_Phase))
                            {
                                // Checks power-transfer control packets that start more than
                                // 0.5 s after the 2.4K ohm command.
                                if (kvp.dStartTime > asr2400ohms.dStartTime+0.5)
                                {
                                    TPR_voltage = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                                        kvp.dStartTime + .01, .1);
                                    // The first reading above 16 records Error and ends the scan.
                                    if (TPR_voltage > 16)
                                    {
                                        Q_5_4_11_VrStatus2.UpdateTestDesc("Load voltage exceeded 16V measured Vr is " + StaticHelpers.FormatVolt(TPR_voltage, Units.mSec, 3) + " at " +
                                            StaticHelpers.FormatTime(kvp.dStartTime + .01, Units.mSec), -1);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_VrStatus2, kvp.GlobalPktIndex, kvp.dStartTime + 0.01, kvp.dStartTime + 0.01);
                                        Q_5_4_11_VrStatus2.UpdateTestResult(TestResult.Error);
                                        break;
                                    }
                                }
                            }
                            if (Q_5_4_11_VrStatus2.TestResult != TestResult.Error)
                            {
                                Q_5_4_11_VrStatus2.UpdateTestResult(TestResult.PASS);
                                Q_5_4_11_VrStatus2.UpdateTestDesc("Load voltage does not exceed 16V in between packets after switching load to 2.4K ohm.", -1);
                            }
                            // Added once here for either outcome, whereas the 20 V result is added
                            // inside each branch.
                            testobj.AddTest(Q_5_4_11_VrStatus2, true);
                        }
                        //To Measure the Loads Timing
                        double diff = asr2400ohms.dStartTime - asrohms.dStopTime;
                        // Takes a clock tick on the load channel, searched from the 2.4K command
                        // start with 0.1 and 0.02, and turns it into a time. The switch delay is
                        // that time minus the command start, which replaces the earlier
                        // difference.
                        long edgeTick = FWAppObj.FWHost.RTDataManager.GetClockTickForValue((int)DataDictionary.DataType.Load,
                                                       asr2400ohms.dStartTime, 0.1, 0.02, false);
                        double edgeTimeStamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(edgeTick);
                        diff = edgeTimeStamp - asr2400ohms.dStartTime;
                        // PASS needs the edge within 0.001 of the command start. An edge 0.0006
                        // after the start passes and 0.0015 fails; an edge before the command
                        // gives a negative difference and passes.
                        if (diff <= 0.001)
                            Q_5_4_11_loadtiming.UpdateTestResult(TestResult.PASS);
                        else
                            Q_5_4_11_loadtiming.UpdateTestResult(TestResult.FAIL);
                        Q_5_4_11_loadtiming.UpdateTestDesc("Tester Took " + StaticHelpers.FormatTime(diff, Units.mSec) +
                            " to switch from "+ tprPotentialPower.ToString() +" ohm to 2.4K ohm. Limit [ < 1ms ]", -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_loadtiming, asr2400ohms.GlobalPktIndex, edgeTimeStamp, asr2400ohms.dStartTime);
                        testobj.AddTest(Q_5_4_11_loadtiming, true);
                        //To Measure the Rectified voltage before and after the 2.4kohm load
                        double V1 = 0.0; double V2 = 0.0;
                        // Averages voltage over 0.1 windows starting 1 before and 1 after the 2.4K
                        // command. This sub-result is always PASS and only reports V1 and V2.
                        V1 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                                            asr2400ohms.dStartTime - 1, .1);
                        V2 = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)DataDictionary.DataType.Voltage,
                                             asr2400ohms.dStartTime + 1, .1);
                        Q_5_4_11_resistance.UpdateTestResult(TestResult.PASS);
                        Q_5_4_11_resistance.UpdateTestDesc("Measured V1 and V2 are " + StaticHelpers.FormatVolt(V1, Units.mSec,3) + " and " + StaticHelpers.FormatVolt(V2, Units.mSec, 3) +
                            " 1Sec before and after switching to 2.4K ohm", -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Q_5_4_11_resistance, asr2400ohms.GlobalPktIndex, asr2400ohms.dStartTime - 1, asr2400ohms.dStartTime + 1);
                        testobj.AddTest(Q_5_4_11_resistance, true);
                    }
                    else
                    {
                        Q_5_4_11_setload2.UpdateTestResult(TestResult.FAIL); Q_5_4_11_setload2.UpdateTestDesc("Tester failed to apply 2.4K ohm.verify setup and re-run.", -1);
                        testobj.AddTest(Q_5_4_11_setload2, true);

                    }

                }
                else
                {
                    Q_5_4_11_set20ohmload.UpdateTestResult(TestResult.FAIL);
                    Q_5_4_11_set20ohmload.UpdateTestDesc("Tester failed to apply " + tprPotentialPower.ToString() + " ohm.verify setup and re-run.", -1);
                    testobj.AddTest(Q_5_4_11_set20ohmload, true);

                }



            }
            else
            {
                Q_5_4_11_power.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with expected messages, Verify the setup and re-run again",-1);
                Q_5_4_11_power.UpdateTestResult(TestResult.FAIL);
                testobj.AddTest(Q_5_4_11_power, true);
            }

            return result;
        }


        #region Added to support double load feature in QiEPP3 for 5_4_11

        /// <summary>
        /// Builds the three status elements ExecuteTestcase waits for: control traffic first, then
        /// an assertion for the first load taken from FirstLoad_Status_Msg, then one for 2400 ohms.
        /// The "##.#" format drops a zero fraction, so 20 shows as "20" and 20.5 as "20.5".
        /// </summary>
        public StatusMessage AddStatusMsgs_2()
        {
            List<StatusMessageElement> iStatusElements = new List<StatusMessageElement>();
            StatusMessageElement iSEControl = new StatusMessageElement(MsgType.Ctrl, false, 1, MsgDecodedEnum.NONE);
            iSEControl.strReceivedExpData = "Tester established Communication with BSUT.";
            iSEControl.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            iStatusElements.Add(iSEControl);

            StatusMessageElement iSEC1 = new StatusMessageElement(MsgType.UnDefinedAssersion, true, 2, MsgDecodedEnum.NONE, null);
            iSEC1.EloadinOhms = FirstLoad_Status_Msg;
            iSEC1.strReceivedExpData = "Tester draws Load of " + FirstLoad_Status_Msg.ToString("##.#") +" ohm.";

            iStatusElements.Add(iSEC1);

            StatusMessageElement iSEC2 = new StatusMessageElement(MsgType.UnDefinedAssersion, true, 2, MsgDecodedEnum.NONE, null);
            iSEC2.EloadinOhms = 2400;
            iSEC2.strReceivedExpData = "Tester draws Load of 2400 ohm.";

            iStatusElements.Add(iSEC2);

            return new StatusMessage(iStatusElements, 3);
        }


        #endregion Added to support double load feature in QiEPP3 for 5_4_11
    }



}

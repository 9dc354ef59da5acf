/*
 * Runs one compliance case in two stages. ExecuteTestcase switches in the resistive load and
 * restarts the tester on the 5 V reference coil. It then waits for communication, a PCH
 * received-power packet with value 100 and a CE packet with value -60, and stores the captured
 * messages in qIvalidationhelpers. ValidateTest reads the first stored capture and checks several
 * things: that the power transfer phase with CE -60 was reached, the spacing of the first two CE
 * packets, and that at least five CE -60 packets were sent. It also compares the rectified voltage
 * just before and just after each of the first five CE -60 packets, and checks the PCH and
 * Configuration packets in the phase before. The MPP and EPP25 app modes only change the result
 * labels from TD_8_4_22 to TD_8_4_23.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// Callers must set testCase before ExecuteTestcase runs, because both entry points read TestId
    /// and TestResultObject from it. ValidateTest depends on the capture that ExecuteTestcase
    /// appends.
    /// </summary>
    class TD_8_4_22_TEST_PTX_CPX_POW_S12_PCH_002 : iTestCase
    {
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        /// <summary>
        /// ExecuteTestcase fills this list with at most one capture per run. ValidateTest reads
        /// only index 0, and an empty list marks the case Incomplete.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// The constructor starts the helper list empty, so ValidateTest without a prior execution
        /// reports Incomplete instead of throwing on a null list.
        /// </summary>
        public TD_8_4_22_TEST_PTX_CPX_POW_S12_PCH_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Returns false on every path. Start_Service and Stop_Service bracket the run even when
        /// the case is not selected, and the resistive load is switched off in both cases.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool nBreak = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilused = CoilType.ReferenceCoil5V;
                // Case number 22 in section 8.4 is passed on to the tester. The two flags are
                // forwarded unchanged, and their meaning lies in StartTestCase_V_1_3.
                ObjComm.StartTestCase_V_1_3(22, coilused, SectionID.Sec8_4,false,true);
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(true);
                // The tester is first stopped on the reference coil and then started on coilused.
                // With coilused also ReferenceCoil5V, the pair acts as a restart before the
                // capture begins.
                ObjComm.Pol_UserInteractions(TestAction.Stop, CoilType.ReferenceCoil5V, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Start, coilused, true, true);
                // Blocks until the three status elements from AddStatusMsgs are seen, or until the
                // wait gives up. Getupdatedmsgs then snapshots whatever was captured, complete or
                // not.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Main, coilused));
            }

            // Runs outside the selection check, so the load switched on at the start of a selected
            // run is always released before the service stops.
            ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ResistiveLoadSwitching(false);
            ObjComm.Stop_Service(testCase.TestId);

            return nBreak;
        }
        /// <summary>
        /// Validation runs only against the first capture. When nothing was captured, the case is
        /// set to Incomplete with a message asking for a setup check and a re-run.
        /// </summary>
        public bool ValidateTest()
        {
            bool nBreak = false;
            if (qIvalidationhelpers.Count > 0)
            {
                nBreak = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return nBreak;
        }
        /// <summary>
        /// Adds sub-results to qITest in the order in which checks are reached. An exception in any
        /// helper call is logged, and the sub-results added so far are kept. The method still
        /// returns false.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool nBreak = false;
            try
            {
                QITestResult qITest_TPhase = new QITestResult("TD_8_4_22 : Verify Power Transfer Phase", (int)RequirementEnum.REQ1);
                QITestResult qITest_gainedExpCE = new QITestResult("TD_8_4_22 : Verify CE/-60 Packets", (int)RequirementEnum.REQ2);
                QITestResult qITest_gainURo = null;
                QITestResult qITest_gainVRo = null;
                QITestResult qITest_calcDelta = null;
                QITestResult qITest_gainPCH = new QITestResult("TD_8_4_22 : Verify PCH packet", (int)RequirementEnum.REQ5);
                QITestResult qITest_gainCFG = new QITestResult("TD_8_4_22 : Verify Configuration packet", (int)RequirementEnum.REQ6);
                QITestResult qITest_interval = new QITestResult("TD_8_4_22 : Measure T_interval ", (int)RequirementEnum.REQ7);
                // Only the label prefix changes between app modes. The requirement numbers stay
                // the same, so results line up across modes.
                if (QIHelper.QIAppmode == QIAppMode.MPP || QIHelper.QIAppmode == QIAppMode.EPP25)
                {
                    qITest_TPhase = new QITestResult("TD_8_4_23 : Verify Power Transfer Phase", (int)RequirementEnum.REQ1);
                    qITest_gainedExpCE = new QITestResult("TD_8_4_23 : Verify CE/-60 Packets", (int)RequirementEnum.REQ2);
                    qITest_gainURo = null;
                    qITest_gainVRo = null;
                    qITest_calcDelta = null;
                    qITest_gainPCH = new QITestResult("TD_8_4_23 : Verify PCH packet", (int)RequirementEnum.REQ5);
                    qITest_gainCFG = new QITestResult("TD_8_4_23 : Verify Configuration packet", (int)RequirementEnum.REQ6);
                    qITest_interval = new QITestResult("TD_8_4_23 : Measure T_interval ", (int)RequirementEnum.REQ7);

                }


                // Looks for a phase-two section of the capture that carries an extended command
                // decoded as -60. Without it, only the Power Transfer Phase result is added, as
                // Incomplete.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Two, MsgType.CommandExt, -60, MsgDecodedEnum.ExtendedCommand
                  ,false);
                if (qIPhaseControl != null)
                {

                    // The firmware assertion tied to the 3.5 e-load value marks where regulation
                    // is looked for. The first StartVRectReg assertion after it sets the point
                    // from which CE packets count.
                    AssersionMsg VoltageRegulationStart35R = ObjComm.objhelper.getEloadValue(qIvalidationhelper.FWassersionMsgs, 3.5);
                    List<QIMsg> qIMsgs = qIPhaseControl.qIMsgs;
                    if (VoltageRegulationStart35R != null)
                    {
                        AssersionMsg VoltageRegulationAfter35R = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.StartVRectReg && x.dStartTime > VoltageRegulationStart35R.dStartTime);
                        if (VoltageRegulationAfter35R != null)
                        {
                            // From here on, qIMsgs holds only packets that start after regulation
                            // began. Packets sent while the receiver was still settling therefore
                            // cannot be measured as Uro or Vro.
                            qIMsgs = qIPhaseControl.qIMsgs.FindAll(x => x.dStartTime > VoltageRegulationAfter35R.dStartTime);
                            qITest_TPhase.UpdateTestResult(TestResult.PASS);
                            qITest.AddTest(qITest_TPhase);

                            List<MsgType> listofmsgs = new List<MsgType>();
                            // Takes the first two consecutive CommandExt packets from the whole
                            // phase, not from the filtered list. The interval check therefore
                            // covers the start of power transfer.
                            List<QIMsg> listOfQIpackets = ObjComm.objhelper.GetQImsgSequencefromList(qIPhaseControl.qIMsgs, new List<MsgType>() { MsgType.CommandExt, MsgType.CommandExt }, out listofmsgs, 0, false);
                            if (listOfQIpackets.Count > 1)
                            {
                                // Checks the gap between the first two CE packets against a 0.350
                                // target with a 0.1 allowance. The exact acceptance rule lives in
                                // validateTimingbetweenMsgs.
                                ObjComm.objhelper.validateTimingbetweenMsgs(qITest_interval, listOfQIpackets[0], listOfQIpackets[1], 0.350, true, 0.1d, true);
                            }
                            else
                            {
                                qITest_interval.UpdateTestResult(TestResult.INCOMPLETE);
                                qITest_interval.UpdateTestDesc("TPR unable to send atleast 2 CE packets");
                            }
                            qITest.AddTest(qITest_interval);
                            // Collects CE packets decoded as -60 from the filtered list, starting
                            // at the index of the phase's first packet and asking for five. Fewer
                            // than five marks the CE check Incomplete, but the found count is
                            // still reported.
                            List<QIMsg> qIMsgs_CE = ObjComm.objhelper.GetCEMsgswithExpectedValues(qIMsgs, qIPhaseControl.qIMsgs[0].iMsgInd, new List<int>() { -60 }, 5);

                            if (qIMsgs_CE.Count >= 5)
                            {
                                qITest_gainedExpCE.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_gainedExpCE, qIMsgs_CE.First().GlobalPktIndex, qIMsgs_CE.First().dStartTime, qIMsgs_CE.Last().dStartTime);
                            }
                            else qITest_gainedExpCE.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_gainedExpCE.UpdateTestDesc("Tester sent " + qIMsgs_CE.Count.ToString() + " CE packets with -60 value");
                            qITest.AddTest(qITest_gainedExpCE);
                            int count = 0;
                            // Walks the filtered packets and measures only the first five whose
                            // extended command decodes to -60. Other CE values are skipped and do
                            // not count toward the five.
                            for (int i = 0; i < qIMsgs.Count; i++)
                            {
                                if (count == 5) break;
                                QIMsgElement qIMsgElement = ObjComm.objhelper.GetQIdecodedElement(qIMsgs[i].iMsgElements, MsgDecodedEnum.ExtendedCommand);
                                if (qIMsgElement != null && qIMsgElement.DecodedVal == -60)
                                {
                                    count = count + 1;
                                    // Uro averages the rectified voltage 0.01 before the CE packet
                                    // starts, which is the level before the receiver reacts. Vro
                                    // averages it 0.0995 after the packet ends. Both use a 0.0001
                                    // window.
                                    double Uro = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[i].dStartTime - 0.01, 0.0001);
                                    double Vro = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage, qIMsgs[i].dStopTime + 0.0995, 0.0001);

                                    // Each measured packet gets a fresh trio of results numbered
                                    // by count. Five packets therefore add fifteen sub-results:
                                    // Uro1 to Uro5, Vro1 to Vro5 and the five differences.
                                    qITest_gainURo = new QITestResult(string.Format("TD_8_4_22 : Measure Voltage Uro{0}", count), (int)RequirementEnum.REQ3);
                                    qITest_calcDelta = new QITestResult(string.Format("TD_8_4_22 : Verify the Voltage difference Uro{0} - Vro{1}", count, count), (int)RequirementEnum.REQ4);

                                    qITest_gainVRo = new QITestResult(string.Format("TD_8_4_22 : Measure Voltage Vro{0}", count), (int)RequirementEnum.REQ8);

                                    if (QIHelper.QIAppmode == QIAppMode.MPP || QIHelper.QIAppmode == QIAppMode.EPP25)
                                    {
                                        qITest_gainURo = new QITestResult(string.Format("TD_8_4_23 : Measure Voltage Uro{0}", count), (int)RequirementEnum.REQ3);
                                        qITest_calcDelta = new QITestResult(string.Format("TD_8_4_23 : Verify the Voltage difference Uro{0} - Vro{1}", count, count), (int)RequirementEnum.REQ4);
                                        qITest_gainVRo = new QITestResult(string.Format("TD_8_4_23 : Measure Voltage Vro{0}", count), (int)RequirementEnum.REQ8);
                                    }


                                    qITest_gainURo.UpdateTestResult(TestResult.PASS);
                                    qITest_gainURo.UpdateTestDesc(string.Format("Measured Uro{0} is ", count) + StaticHelpers.FormatVolt(Uro, Units.VoltMilli, 3) + " at " + StaticHelpers.FormatTime(qIMsgs[i].dStartTime - 0.01));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_gainURo, qIMsgs[i].GlobalPktIndex, qIMsgs[i].dStartTime - 0.01, qIMsgs[i].dStartTime - 0.01);

                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Uro", (qIMsgs[i].dStartTime - 0.01).ToString(), Uro.ToString(), Measurement_Unit.mV, "None"));
                                    qITest_gainVRo.UpdateTestResult(TestResult.PASS);
                                    qITest_gainVRo.UpdateTestDesc(string.Format("Measured Vro{0} is ", count) + StaticHelpers.FormatVolt(Vro, Units.VoltMilli, 3) + " at " + StaticHelpers.FormatTime(qIMsgs[i].dStopTime + 0.0995));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_gainVRo, qIMsgs[i].GlobalPktIndex, qIMsgs[i].dStartTime + 0.0990, qIMsgs[i].dStartTime + 0.0995);

                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Vro", (qIMsgs[i].dStartTime + 0.0995).ToString(), Vro.ToString(), Measurement_Unit.mV, "None"));

                                    // Both voltages are rounded to three decimals before
                                    // subtracting, and any difference above 0.1 fails. For
                                    // example, Uro 5.0003 and Vro 4.8498 round to 5.000 and 4.850,
                                    // which gives 0.150 and a Fail.
                                    double Vdelta = Math.Abs(Math.Round(Uro, 3) - Math.Round(Vro, 3));
                                    if (Vdelta > 0.1) qITest_calcDelta.UpdateTestResult(TestResult.FAIL);
                                    else qITest_calcDelta.UpdateTestResult(TestResult.PASS);
                                    qITest_calcDelta.UpdateTestDesc(string.Format("Measured Voltage difference Uro{0} - Vro{1} is ", count, count) + StaticHelpers.FormatVolt(Vdelta * 1000, Units.Microvolt, 3));
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_calcDelta, qIMsgs[i].GlobalPktIndex, qIMsgs[i].dStartTime + 0.0995, qIMsgs[i].dStartTime - 0.01);

                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("|Uro - Vro|", (qIMsgs[i].dStartTime + 0.0995).ToString(), Vdelta.ToString(), Measurement_Unit.mV, "None"));

                                    qITest.AddTest(qITest_gainURo);
                                    qITest.AddTest(qITest_gainVRo);
                                    qITest.AddTest(qITest_calcDelta);
                                }
                            }
                        }
                        else
                        {
                            qITest_TPhase.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_TPhase.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                            qITest.AddTest(qITest_TPhase);

                        }
                    }
                    else
                    {
                        qITest_TPhase.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest_TPhase.UpdateTestDesc("TPR unable to regulate the power level to its target operating point.");
                        qITest.AddTest(qITest_TPhase);

                    }

                    // Looks at the phase-one-one section that comes before the CE -60 phase. Its
                    // first ReceivedPower packet is checked as a PCH with value 100, and its first
                    // Configuration packet is checked too.
                    QIPhaseControl Ndrop = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.One_One, qIPhaseControl.index);
                    if(Ndrop != null)
                    {
                        QIMsg expectedQIpacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Ndrop, MsgType.ReceivedPower, 1);
                        // When either packet is missing, its result is added without the verify
                        // call having set it.
                        if (expectedQIpacket != null)
                            ObjComm.objhelper.VerifyPowerControlHoldOffPacket(qITest_gainPCH, expectedQIpacket, 100);
                        QIMsg expectedQIpacket_CFG = ObjComm.objhelper.GetExpectedPacketfromPhase(Ndrop, MsgType.Configuration, 1);
                        if (expectedQIpacket_CFG != null)
                            ObjComm.objhelper.VerifyConfigurationPacket(qITest_gainCFG, expectedQIpacket_CFG);
                        qITest.AddTest(qITest_gainPCH);
                        qITest.AddTest(qITest_gainCFG);
                    }
                    else
                    {
                        // Without an earlier phase, only the PCH result is reported as Incomplete,
                        // and no Configuration result is added.
                        qITest_gainPCH.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest_gainPCH.UpdateTestDesc("Tester failed to send PCH packet.");
                        qITest.AddTest(qITest_gainPCH);
                    }
                }
                else
                {
                    qITest_TPhase.UpdateTestResult(TestResult.INCOMPLETE);
                    qITest_TPhase.UpdateTestDesc("BSUT could not enter into Power Transfer Phase with CE -60.");
                    qITest.AddTest(qITest_TPhase);
                }



            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex);
            }
            return nBreak;

        }


        /// <summary>
        /// Lists the three packets the wait in ExecuteTestcase watches for, in order: any
        /// CommandExt, a ReceivedPower packet decoded as PCH with value 100, and a CommandExt
        /// decoded as -60. Each element carries the operator text shown when it is seen or still
        /// missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> lstStatusMsgElement_1 = new List<StatusMessageElement>();

            StatusMessageElement StsMsgEle1 = new StatusMessageElement(MsgType.CommandExt, false, 1, MsgDecodedEnum.All);
            StsMsgEle1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            StsMsgEle1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            lstStatusMsgElement_1.Add(StsMsgEle1);

            StatusMessageElement StsMsgEle2 = new StatusMessageElement(MsgType.ReceivedPower, false, 2, MsgDecodedEnum.PCH, 100);
            StsMsgEle2.strReceivedExpData = "Tester sent PCH data packet.";
            StsMsgEle2.strNotreceivedExpData = "Tester yet to send PCH data packet, please adjust the coil!";
            lstStatusMsgElement_1.Add(StsMsgEle2);
            StatusMessageElement StsMsgEle3 = new StatusMessageElement(MsgType.CommandExt, false, 3, MsgDecodedEnum.ExtendedCommand, -60);
            StsMsgEle3.strReceivedExpData = "Tester sent CE/-60 data packet.";
            StsMsgEle3.strNotreceivedExpData = "Tester yet to send CE/-60 data packet, please adjust the coil!";
            lstStatusMsgElement_1.Add(StsMsgEle3);
            // The required count equals the number of elements, so the wait expects all three.
            return new StatusMessage(lstStatusMsgElement_1, lstStatusMsgElement_1.Count);
        }
    }
}

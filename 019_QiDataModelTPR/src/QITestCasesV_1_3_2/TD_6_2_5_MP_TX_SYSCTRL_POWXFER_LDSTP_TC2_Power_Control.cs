/*
 * Runs and grades a load-step power-control test built around one Control Error −60 request during
 * power transfer. ExecuteTestcase starts the tester on coil Primary_Ex6 and stores one capture;
 * ValidateTest then grades only that first capture. The detailed ValidateTest checks the earlier
 * signal-strength, identification, hold-off and configuration packets and the Tstart timing. It
 * then locates the qualifying −60 request and samples the channel-2 rectified voltage at fixed
 * delays after it to grade V1, V2, V3, Vmin and Vmax. Each voltage is also appended to the shared
 * m_MeasurementObj list of the comm object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using System.Reflection.Emit;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control : iTestCase
    {
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { this.testObj = value; }
        }
        public QI_TesterCommCfg ObjComm
        {
            get { return this.m_ObjComm; }
            set { this.m_ObjComm = value; }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        /// <summary>
        /// Backing fields for the three properties; testObj stays null until testCase is assigned,
        /// and ValidateTest dereferences it.
        /// </summary>
        QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Takes the comm object from QI_TesterCommCfg.GetTesterCommCfgObject(false) and starts
        /// with an empty capture list, so ValidateTest reports lost communication unless
        /// ExecuteTestcase stored a capture.
        /// </summary>
        public TD_6_2_5_MP_TX_SYSCTRL_POWXFER_LDSTP_TC2_Power_Control()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool bisTestDone = false;
            // Start_Service and the Stop_Service call below bracket the run under the test id;
            // Stop_Service runs whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType eCoilType = CoilType.Primary_Ex6;

                // Starts test case 5 on Primary_Ex6 in the power transfer section, so the capture
                // comes from that coil.
                ObjComm.StartTestCase_V_1_3(5, eCoilType, SectionID.Power_Transfer_Phase,
                    false, true, null, false);

                // The signal is stopped on Primary_Ex1 before starting on the test coil, giving
                // the capture a fresh start.
                ObjComm.Pol_UserInteractions(TestAction.STOP_WPC, CoilType.Primary_Ex1, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.START_WPC, eCoilType, true, true, false);

                // Waits using the status set from AddStatusMsgs and then stores the captured
                // messages for ValidateTest.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CheckCompliance, eCoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return bisTestDone;
        }
        public bool ValidateTest()
        {
            bool bisTestValidated = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only capture 0 is graded; the sub-results added there are then passed back
                // through UpdateTestResult on the parent.
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.LostCommunication);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
            }
            return bisTestValidated;
        }
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool bResult = false;
            QITestResult qIitem1 = new QITestResult("TD_6_2_5 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
            QITestResult qIitemSigStrength = new QITestResult("TD_6_2_5 : Verify Signal strength packet", 2);
            QITestResult qIitemIdpkt = new QITestResult("TD_6_2_5 : Verify Identification packet", 3);
            QITestResult qIitemholdoff = new QITestResult("TD_6_2_5 : Verify Power control hold off Packet", 4);
            QITestResult qIitemconfigpkt = new QITestResult("TD_6_2_5 : Verify Configuration Packet", 5);
            QITestResult qIitemTstart = new QITestResult("TD_6_2_5 : Verify Tstart = 15ms", 6);
            QITestResult qIitemV1 = new QITestResult("TD 6_2_5 : Measure rectified voltage V1", 7);
            QITestResult qIitemV2 = new QITestResult("TD 6_2_5 : Measure rectified voltage V2", 8);
            QITestResult qIitemV3 = new QITestResult("TD 6_2_5 : Measure rectified voltage V3", 9);
            QITestResult qIitemVmin = new QITestResult("TD 6_2_5 : Measure rectified voltage Vmin", 10);
            QITestResult qIitemVmax = new QITestResult("TD 6_2_5 : Measure rectified voltage Vmax", 11);
            QITestResult qIitemCEMinus60 = new QITestResult("TD 6_2_5 : Verify CE -60 packet", 12);

            QIMsg objSSmsg = null;
            QIMsg objIdmsg = null;
            QIMsg objCfgmsg = null;
            QIMsg objHoldOffmsg = null;
            // Looks for a communications-and-control phase containing a Control_Error with decoded
            // value −60; a null result skips every check and reports lost communication on the
            // first item.
            QIPhaseControl ptphase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.CommunicationsAndControlPhase, MsgType.Control_Error, -60, MsgDecodedEnum.Control_Error_Value, false);
            if (ptphase != null)
            {
                // The identification-and-configuration phase preceding the −60 phase is the source
                // of the signal-strength packet and the anchor for objphase4.
                QIPhaseControl objPreviousPC = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, ptphase.index);
                objSSmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(objPreviousPC, MsgType.Signal_Strength, 1);
                // The 7 V item is graded by ValidateBSUT_PTC over all captured phases, not only
                // ptphase; a false result gives lost communication rather than FAIL.
                if (m_ObjComm.objhelper.ValidateBSUT_PTC(qIitem1, QipktData.QIPhaseControl, 7, 0, true))
                    qIitem1.UpdateTestResult(TestResult.PASS);
                else
                    qIitem1.UpdateTestResult(TestResult.LostCommunication);
                testobj.AddTest(qIitem1, true);

                // A signal-strength packet passes on presence alone and is stamped with its index
                // and times; no field of it is checked here.
                if (objSSmsg != null)
                {
                    qIitemSigStrength.UpdateTestResult(TestResult.PASS);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemSigStrength, objSSmsg.GlobalPktIndex, objSSmsg.dStartTime, objSSmsg.dStopTime);
                }
                else
                {
                    qIitemSigStrength.UpdateTestResult(TestResult.LostCommunication);
                    qIitemSigStrength.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                }
                testobj.AddTest(qIitemSigStrength, true);

                QIPhaseControl objphase4 = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl,
                    Phase_Type.Identification_And_Configuration_Phase, objPreviousPC.index, 0, MsgType.Not_Specified);
                // The three packet types the configuration-phase check expects to find in
                // objphase4.
                List<MsgType> expectedMsgs = new List<MsgType>() { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration };
                // The 15 and 0.25 are passed to the Tstart check of this phase; packet checks run
                // only when that validation succeeds.
                if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(qIitemTstart, objphase4, expectedMsgs, 15, false, 0.25))
                {
                    objIdmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(objphase4, MsgType.Identification, 1);
                    objCfgmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(objphase4, MsgType.Configuration, 1);
                    objHoldOffmsg = m_ObjComm.objhelper.GetExpectedPacketfromPhase(objphase4, MsgType.Power_Control_Hold_off, 1);
                    m_ObjComm.objhelper.VerifyIdentificationPacket(qIitemIdpkt, objIdmsg, 0, -1, -1, 0);
                    m_ObjComm.objhelper.VerifyConfigurationPacket(qIitemconfigpkt, objCfgmsg, 1);
                    // The hold-off packet is checked with the argument 50.
                    m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(qIitemholdoff, objHoldOffmsg, 50);
                    testobj.AddTest(qIitemIdpkt, true);
                    testobj.AddTest(qIitemholdoff, true);
                    testobj.AddTest(qIitemconfigpkt, true);
                }
                // The Tstart item is added in every case, while the three packet items above
                // appear only when the phase check succeeds.
                testobj.AddTest(qIitemTstart, true);

                QIMsg objCEON = null;
                QIMsg objCEOFF = null;
                // Scans for a Control_Error of −60 with zero-valued Control_Error data requests on
                // both sides; a −60 followed by a PU_Control ACK, STAT or PPP control error is
                // skipped, and the first match ends the scan.
                for (int i = 0; i < ptphase.qIMsgs.Count; i++)
                {
                    if (ptphase.qIMsgs[i].msgType == MsgType.Control_Error)
                    {
                        QIMsgElement CntrlError = m_ObjComm.objhelper.GetQIdecodedElement(ptphase.qIMsgs[i].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                        if (CntrlError != null && CntrlError.ParamValue == -60)
                        {
                            QIMsg objtest1msptr = m_ObjComm.objhelper.GetPrevQImessage(ptphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataRequestPacket, 0, ptphase.qIMsgs[i].iMsgInd);
                            QIMsg objtest2msptr = m_ObjComm.objhelper.GetImmediateQImsg(ptphase.qIMsgs, ptphase.qIMsgs[i], false, MsgDecodedEnum.PU_Control);
                            if (objtest2msptr != null && (objtest2msptr.msgType == MsgType.Power_Control_ACK || objtest2msptr.msgType == MsgType.STAT || objtest2msptr.msgType == MsgType.PPP_Control_Error))
                                continue;
                            // The lookup for the following zero request starts at index i+1, so a
                            // −60 in the last slot never qualifies.
                            if (i + 1 < ptphase.qIMsgs.Count)
                            {
                                QIMsg objtest3msptr = m_ObjComm.objhelper.GetNextQImessage(ptphase.qIMsgs, false, MsgType.Control_Error, MsgCategory.DataRequestPacket, 0, ptphase.qIMsgs[i + 1].iMsgInd);
                                if (objtest1msptr != null && objtest3msptr != null)
                                {
                                    if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(objtest1msptr, 0) &&
                                        m_ObjComm.objhelper.VerifyControlErrorExpectedValue(objtest3msptr, 0))
                                    {
                                        objCEON = objtest3msptr;
                                        objCEOFF = ptphase.qIMsgs[i];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (objCEOFF != null)
                {
                    qIitemCEMinus60.UpdateTestResult(TestResult.PASS);
                    qIitemCEMinus60.UpdateTestDesc("TPR send ten CE/0 data packets, one CE/-60 data packet, and ten CE/0 data packets at " +
                        StaticHelpers.FormatTime(objCEOFF.dStartTime, AppFrameWork.Units.SECONDS), -1);
                    testobj.AddTest(qIitemCEMinus60, true);

                    // Vmin, Vmax and their times are overwritten by the out arguments below; the
                    // initial values only fill the declarations.
                    double Vmin = 0;
                    double Vmax = 0;
                    double VminTime = objCEOFF.dStopTime;
                    double VmaxTime = objCEOFF.dStopTime;
                    // V1, V2 and V3 are 2 ms averages on channel 2, taken 44, 74 and 104 ms after
                    // the −60 packet ends.
                    double V1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objCEOFF.dStopTime + 0.044, 0.002, "");
                    double V2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objCEOFF.dStopTime + 0.074, 0.002, "");
                    double V3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objCEOFF.dStopTime + 0.104, 0.002, "");
                    // Finds the minimum and maximum over a 30 ms window starting 44 ms after the
                    // packet, with the time of each.
                    FWAppObj.FWHost.RTDataManager.GetAverageValue(2, objCEOFF.dStopTime + 0.044, 0.03, out Vmin, out Vmax, out VminTime, out VmaxTime, 10);
                    V1 = Math.Round(V1, 2, MidpointRounding.AwayFromZero);
                    V2 = Math.Round(V2, 2, MidpointRounding.AwayFromZero);
                    V3 = Math.Round(V3, 2, MidpointRounding.AwayFromZero);
                    // V3 must lie within ±2% of V2, rounded to two decimals; for example, V2 =
                    // 6.00 gives 5.88 to 6.12.
                    double V3Low = Math.Round(V2 - V2 * 0.02, 2, MidpointRounding.AwayFromZero);
                    double V3High = Math.Round(V2 + V2 * 0.02, 2, MidpointRounding.AwayFromZero);
                    Vmin = Math.Round(Vmin, 2, MidpointRounding.AwayFromZero);
                    Vmax = Math.Round(Vmax, 2, MidpointRounding.AwayFromZero);
                    // Vmin may sit below V2 by a quarter of the V1−V2 drop, and Vmax may reach 2%
                    // above V1. With V1 = 7.00 and V2 = 6.00, VminLow is 5.75 and VmaxHigh is
                    // 7.14.
                    double VminLow = Math.Round(V2 - (V1 - V2) / 4, 2, MidpointRounding.AwayFromZero);
                    double VmaxHigh = Math.Round(V1 + V1 * 0.02, 2, MidpointRounding.AwayFromZero);

                    // Fixed limits: V1 must be 6.86 to 7.14 V and V2 must be 5.0 to 6.8 V,
                    // inclusive, compared after rounding to two decimals.
                    if (V1 < 6.86 || V1 > 7.14)
                        qIitemV1.UpdateTestResult(TestResult.FAIL);
                    else
                        qIitemV1.UpdateTestResult(TestResult.PASS);
                    if (V2 < 5 || V2 > 6.8)
                        qIitemV2.UpdateTestResult(TestResult.FAIL);
                    else
                        qIitemV2.UpdateTestResult(TestResult.PASS);
                    if (V3 < V3Low || V3 > V3High)
                        qIitemV3.UpdateTestResult(TestResult.FAIL);
                    else
                        qIitemV3.UpdateTestResult(TestResult.PASS);
                    // Vmin must lie between VminLow and V2, and Vmax between V2 and VmaxHigh, so
                    // V2 is the shared boundary of both ranges.
                    if (Vmin < VminLow || Vmin > V2)
                        qIitemVmin.UpdateTestResult(TestResult.FAIL);
                    else
                        qIitemVmin.UpdateTestResult(TestResult.PASS);
                    if (Vmax < V2 || Vmax > VmaxHigh)
                        qIitemVmax.UpdateTestResult(TestResult.FAIL);
                    else
                        qIitemVmax.UpdateTestResult(TestResult.PASS);

                    // Times in the descriptions use the custom format "##.####", with up to four
                    // decimal places.
                    qIitemV1.UpdateTestDesc(string.Format("Measured Rectified Voltage V1 is {0}V at {1}S , Limits: [6.86V ~ 7.14V]", V1, (objCEOFF.dStopTime + 0.044).ToString("##.####")), -1);
                    qIitemV2.UpdateTestDesc(string.Format("Measured Rectified Voltage V2 is {0}V at {1}S , Limits: [5.0V ~ 6.8V]", V2, (objCEOFF.dStopTime + 0.074).ToString("##.####")), -1);
                    qIitemV3.UpdateTestDesc(string.Format("Measured Rectified Voltage V3 is {0}V at {1}S , Limits: [{2}V ~ {3}V]", V3, (objCEOFF.dStopTime + 0.104).ToString("##.####"), V3Low, V3High), -1);
                    qIitemVmin.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmin is {0}V at {1}S , Limits: [{2}V ~ {3}V]", Vmin, VminTime.ToString("##.####"), VminLow, V2), -1);
                    qIitemVmax.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmax is {0}V at {1}S , Limits: [{2}V ~ {3}V]", Vmax, VmaxTime.ToString("##.####"), V2, VmaxHigh), -1);

                    // V1 to V3 are recorded with their sample times; the Vmin and Vmax records
                    // carry the window start time (+44 ms), while the result-item timing below
                    // uses VminTime and VmaxTime.
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (objCEOFF.dStopTime + 0.044).ToString(), V1.ToString(), Measurement_Unit.Voltage, "None"));
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (objCEOFF.dStopTime + 0.074).ToString(), V2.ToString(), Measurement_Unit.Voltage, "None"));
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (objCEOFF.dStopTime + 0.104).ToString(), V3.ToString(), Measurement_Unit.Voltage, "None"));
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", (objCEOFF.dStopTime + 0.044).ToString(), Vmin.ToString(), Measurement_Unit.Voltage, "None"));
                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", (objCEOFF.dStopTime + 0.044).ToString(), Vmax.ToString(), Measurement_Unit.Voltage, "None"));

                    // Every voltage item is tied to the −60 packet's global index, with start and
                    // stop both set to the sample or extreme time.
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemV1, objCEOFF.GlobalPktIndex, objCEOFF.dStopTime + 0.044, objCEOFF.dStopTime + 0.044);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemV2, objCEOFF.GlobalPktIndex, objCEOFF.dStopTime + 0.074, objCEOFF.dStopTime + 0.074);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemV3, objCEOFF.GlobalPktIndex, objCEOFF.dStopTime + 0.104, objCEOFF.dStopTime + 0.104);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemVmin, objCEOFF.GlobalPktIndex, VminTime, VminTime);
                    ModuleHelperTPR.Map_TestResult_Index_Timing(qIitemVmax, objCEOFF.GlobalPktIndex, VmaxTime, VmaxTime);

                    testobj.AddTest(qIitemV1, true);
                    testobj.AddTest(qIitemV2, true);
                    testobj.AddTest(qIitemV3, true);
                    testobj.AddTest(qIitemVmin, true);
                    testobj.AddTest(qIitemVmax, true);
                }
                else
                {
                    // The −60 phase exists but no −60 request had zero-valued neighbours, so no
                    // voltages are sampled or graded.
                    qIitemCEMinus60.UpdateTestResult(TestResult.LostCommunication);
                    qIitemCEMinus60.UpdateTestDesc("Tester could send Control Error Message with Control Error value -60.", -1);
                    testobj.AddTest(qIitemCEMinus60, true);
                }
            }
            else
            {
                // No phase held a −60 request; only the first item is reported and no packet
                // checks run.
                qIitem1.UpdateTestResult(TestResult.LostCommunication);
                qIitem1.UpdateTestDesc("Power Transmitter not entered into power transfer phase with Control Error value -60.", -1);
                testobj.AddTest(qIitem1, true);
            }
            return bResult;
        }

        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmsgElements = new List<StatusMessageElement>();
            // The status set holds one element that waits for Control_Error messages decoded as
            // PU_Control, with operator text for the received and not-yet-received cases; its
            // third argument is 1 here.
            StatusMessageElement statusmsgele = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.PU_Control, null);
            statusmsgele.strReceivedExpData = "Tester entered Power Transfer Phase";
            statusmsgele.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            statusmsgElements.Add(statusmsgele);
            return new StatusMessage(statusmsgElements, 4);
        }
    }
}

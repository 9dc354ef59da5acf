/*
 * Runs and grades a power-control test case. ExecuteTestcase drives the tester through one capture
 * and stores the captured messages as a validation helper; ValidateTest later turns that capture
 * into pass/fail sub-results on the test's result object. Grading first finds a power transfer
 * phase holding a control error of 60 and checks the rectified voltage there through validateVR.
 * It then walks back to the selection and identification/configuration phases to check their
 * packets and Tstart. Finally it locates a CE +60 packet framed by CE 0 packets and samples the
 * rectified voltage at fixed delays after it. The helper list carries the capture from execution
 * to validation, so ExecuteTestcase must run first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    /// <summary>
    /// testCase must be set before either entry point is called, because both read its TestId and
    /// TestResultObject.
    /// </summary>
    class TD_6_2_2_Power_Control : iTestCase
    {
        #region fields
        /// <summary>
        /// Obtained from GetTesterCommCfgObject in the constructor; every tester call, the
        /// objhelper message helper and the measurement list are reached through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        TestCaseDetails testObj = null;
        /// <summary>
        /// Filled by ExecuteTestcase and read by ValidateTest, which uses only index 0 and reports
        /// an empty list as no response.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        #endregion
        #region properties
        public TestCaseDetails testCase { get { return testObj; } set { testObj = value; } }
        public QI_TesterCommCfg ObjComm { get { return m_ObjComm; } set { m_ObjComm = value; } }
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }
        #endregion

        #region Constructor
        public TD_6_2_2_Power_Control()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Methods

        public bool ExecuteTestcase()
        {
            bool Result = false;
            ObjComm.Start_Service(testCase.TestId.ToString());

            // The service is started and stopped around the capture even when the test is not
            // selected; in that case no helper is added and validation later reports NORESPONSE.
            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(2, CoilType.Section3, SectionID.STANDARD, false, true, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.RightClickOn, CoilType.Main, true, true);
                ObjComm.Pol_UserInteractions(TestAction.LeftClickOn, CoilType.Section3);
                // Waits using the status set built by AddStatusMsgs, then wraps whatever
                // Getupdatedmsgs returns in a helper tagged subtest A and coil Section3.
                ObjComm.waitforvalidMsgs(60, 300, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.Section3));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return Result;
        }
        public bool ValidateTest()
        {
            bool Result = false;
            // Only the first capture is graded, even if repeated executions have appended more.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's own current TestResult back into UpdateTestResult
                // once the sub-results have been added by the overload.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NORESPONSE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return Result;
        }
        public bool ValidateTest(QITestResult testobj, QIvalidationhelper QipktData)
        {
            bool Result = false;
            try
            {
                // Twelve sub-results, numbered 1 to 12, are created up front. Each is added to
                // testobj only on the branch that reaches it, so a run can report fewer than
                // twelve.
                QITestResult _VR_Establish = new QITestResult("TD 6_2_2 : Establish communication with BSUT to a rectified voltage Vr=7V.", 1);
                QITestResult _SignalStrengthPacket = new QITestResult("TD 6_2_2 : Verify Signal strength packet", 2);
                QITestResult _IdentificationPacket = new QITestResult("TD 6_2_2 : Verify Identification packet", 3);
                QITestResult _PowerControlHoldOffPacket = new QITestResult("TD 6_2_2 : Verify Power control hold off Packet", 4);
                QITestResult _ConfigurationPacket = new QITestResult("TD 6_2_2 : Verify Configuration Packet", 5);
                QITestResult _Tstart = new QITestResult("TD 6_2_2 : Verify Tstart = 15ms", 6);
                QITestResult _RectifiedVoltageV1 = new QITestResult("TD 6_2_2 : Measure rectified voltage V1", 7);
                QITestResult _RectifiedVoltageV2 = new QITestResult("TD 6_2_2 : Measure rectified voltage V2", 8);
                QITestResult _RectifiedVoltageV3 = new QITestResult("TD 6_2_2 : Measure rectified voltage V3", 9);
                QITestResult _RectifiedVoltageVmin = new QITestResult("TD 6_2_2 : Measure rectified voltage Vmin", 10);
                QITestResult _RectifiedVoltageVmax = new QITestResult("TD 6_2_2 : Measure rectified voltage Vmax", 11);
                QITestResult _CE_60 = new QITestResult("TD 6_2_2 : Verify CE +60 packet", 12);
                QIMsg _SS = null;
                QIMsg _Identification = null;
                QIMsg _Config = null;
                QIMsg _PCHoldoff = null;
                // The helper is asked for a Power_transfer_Phase that contains a Data message
                // whose Control_Error_Value is 60. If none is found, only the CE +60 result is
                // reported, as NORESPONSE.
                QIPhaseControl data_VRphase = m_ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(QipktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Data, 60, MsgDecodedEnum.Control_Error_Value);
                if (data_VRphase != null)
                {
                    // Only a PASS from validateVR lets the remaining checks run; otherwise the VR
                    // result alone is added, near the end.
                    m_ObjComm.objhelper.validateVR(_VR_Establish, data_VRphase.qIMsgs, 7, 2);
                    if (_VR_Establish.TestResult == TestResult.PASS)
                    {
                        testobj.AddTest(_VR_Establish);
                        // Searches backwards from the power transfer phase's index for the
                        // Selection_Phase. If it comes back null, reading SS_Phase.index below
                        // throws, and the catch block logs the error with only the results added
                        // so far.
                        QIPhaseControl SS_Phase = m_ObjComm.objhelper.GetPreviousQIPhase(QipktData.QIPhaseControl, Phase_Type.Selection_Phase, data_VRphase.index);
                        _SS = m_ObjComm.objhelper.GetExpectedPacketfromPhase(SS_Phase, MsgType.Signal_Strength);
                        if (_SS != null)
                        {
                            _SignalStrengthPacket.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_SignalStrengthPacket, _SS.GlobalPktIndex, _SS.dStopTime, _SS.dStopTime);
                        }
                        else
                        {
                            _SignalStrengthPacket.UpdateTestResult(TestResult.NORESPONSE);
                            _SignalStrengthPacket.UpdateTestDesc("Tester Could not sent Signal Strength message, verify setup and re-run.", -1);
                        }
                        testobj.AddTest(_SignalStrengthPacket);

                        QIPhaseControl ID_CFG_Phase = m_ObjComm.objhelper.GetExpectedQIphase(QipktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, SS_Phase.index, 0, MsgType.Empty);
                        List<MsgType> ID_CFG_PCHoldoff = new List<MsgType> { MsgType.Identification, MsgType.Power_Control_Hold_off, MsgType.Configuration };
                        // Tstart is graded against 15 together with the expected Identification,
                        // Power_Control_Hold_off and Configuration types. The three packet results
                        // are added only when this returns true, but _Tstart is added either way.
                        if (m_ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(_Tstart, ID_CFG_Phase, ID_CFG_PCHoldoff, 15))
                        {
                            _Identification = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ID_CFG_Phase, MsgType.Identification);
                            _Config = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ID_CFG_Phase, MsgType.Configuration);
                            _PCHoldoff = m_ObjComm.objhelper.GetExpectedPacketfromPhase(ID_CFG_Phase, MsgType.Power_Control_Hold_off);
                            m_ObjComm.objhelper.VerifyIdentificationPacket(_IdentificationPacket, _Identification);
                            m_ObjComm.objhelper.VerifyConfigurationPacket(_ConfigurationPacket, _Config, 1);
                            m_ObjComm.objhelper.VerifyPowerControlHoldOffPacket(_PowerControlHoldOffPacket, _PCHoldoff, 50);
                            testobj.AddTest(_IdentificationPacket);
                            testobj.AddTest(_PowerControlHoldOffPacket);
                            testobj.AddTest(_ConfigurationPacket);
                        }
                        testobj.AddTest(_Tstart);
                        QIMsg AckGrtCE60 = null;
                        QIMsg ce60Msg = null;
                        // Scans the power transfer phase for the first Data message with control
                        // error 60 that meets three conditions. The message immediately before it
                        // must not be an ACK, a NAK or type 0xFC31. A CE 0 transmitter Data
                        // message must come before it, and another must come after it. The loop
                        // stops at the first such message.
                        for(int i = 0; i < data_VRphase.qIMsgs.Count; i++)
                        {
                            if (data_VRphase.qIMsgs[i].msgType == MsgType.Data)
                            {
                                QIMsgElement ce60 = m_ObjComm.objhelper.GetQIdecodedElement(data_VRphase.qIMsgs[i].iMsgElements, MsgDecodedEnum.Control_Error_Value);
                                if (ce60 != null && ce60.ParamValue == 60)
                                {
                                    QIMsg Prevce0 = m_ObjComm.objhelper.GetPrevQImessage(data_VRphase.qIMsgs,false, MsgType.Data, MsgCategory.Transmitter, 0, data_VRphase.qIMsgs[i].iMsgInd);
                                    QIMsg PrevAck = m_ObjComm.objhelper.GetImmediateQImsg(data_VRphase.qIMsgs, data_VRphase.qIMsgs[i], false, MsgDecodedEnum.Reserved4);
                                    // A null PrevAck passes this test, so a CE +60 with no
                                    // immediate predecessor is still accepted.
                                    if (!(PrevAck != null && (PrevAck.msgType == MsgType.ACK || PrevAck.msgType == MsgType.NAK || (int)PrevAck.msgType == 0xFC31)))
                                    {
                                        // A CE +60 that is the last message in the phase is
                                        // skipped, because the forward search starts from the
                                        // index of the message after it.
                                        if ((i + 1) < data_VRphase.qIMsgs.Count)
                                        {
                                            QIMsg NextCE0 = m_ObjComm.objhelper.GetNextQImessage(data_VRphase.qIMsgs, false, MsgType.Data, MsgCategory.Transmitter, 0, data_VRphase.qIMsgs[i + 1].iMsgInd);
                                            if (Prevce0 != null && NextCE0 != null)
                                            {
                                                if (m_ObjComm.objhelper.VerifyControlErrorExpectedValue(Prevce0, 0) && m_ObjComm.objhelper.VerifyControlErrorExpectedValue(NextCE0, 0))
                                                {
                                                    AckGrtCE60 = NextCE0;
                                                    ce60Msg = data_VRphase.qIMsgs[i];
                                                    break;
                                                }                                                
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        if(ce60Msg != null)
                        {
                            double dblV1_Min = 0;
                            double dblV1_Max = 0;
                            double dblV1_Min_Start = ce60Msg.dStopTime;
                            double dblV1_Max_Start = ce60Msg.dStopTime;
                            // V1, V2 and V3 are averages taken 0.044, 0.074 and 0.104 seconds
                            // after the CE +60 packet's stop time, each called with 0.002. The
                            // leading 2 is passed as is.
                            double V1 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ce60Msg.dStopTime + 0.044, 0.002);
                            double V2 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ce60Msg.dStopTime + 0.074, 0.002);
                            double V3 = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ce60Msg.dStopTime + 0.104, 0.002);
                            // Starts at the V1 time and is called with 0.032. It fills the minimum
                            // and maximum and their times through out parameters. Because the
                            // callee must assign every out parameter, the initial values set above
                            // are always overwritten.
                            FWAppObj.FWHost.RTDataManager.GetAverageValue(2, ce60Msg.dStopTime + 0.044, 0.032, out dblV1_Min, out dblV1_Max, out dblV1_Min_Start, out dblV1_Max_Start, 10);
                           
                            // All comparisons use values rounded to two decimals, so a V1 of 7.136
                            // becomes 7.14 and passes, while 7.146 becomes 7.15 and fails.
                            V1 = Math.Round(V1, 2, MidpointRounding.AwayFromZero);
                            V2 = Math.Round(V2, 2, MidpointRounding.AwayFromZero);
                            V3 = Math.Round(V3, 2, MidpointRounding.AwayFromZero);
                            // Example with V1 = 7.00 and V2 = 8.00: the V3 band is 7.84 to 8.16,
                            // the Vmin band is 6.86 to 8.00, and Vmax must lie between 8.00 and
                            // round(8 + 1/4) = 8.25.
                            double limit_low = Math.Round(V2 - (V2 * 0.02), 2, MidpointRounding.AwayFromZero);
                            double limit_High = Math.Round(V2 + (V2 * 0.02), 2, MidpointRounding.AwayFromZero);
                            dblV1_Min = Math.Round(dblV1_Min,2, MidpointRounding.AwayFromZero);
                            dblV1_Max = Math.Round(dblV1_Max, 2, MidpointRounding.AwayFromZero);
                            double limit_low_2 = Math.Round(V1 - (V1 * 0.02), 2, MidpointRounding.AwayFromZero);
                            double limit_high = Math.Round(V2 + (V2 - V1)/4 , 2, MidpointRounding.AwayFromZero);
                            // Finding a CE +60 that meets the loop's checks is itself the pass
                            // condition for subtest 12.
                            _CE_60.UpdateTestResult(TestResult.PASS); _CE_60.UpdateTestDesc("TPR sent ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets");
                            testobj.AddTest(_CE_60);
                            // 6.86 and 7.14 are 7 V minus and plus 2 percent.
                            if (V1 < 6.86 || V1 > 7.14)
                            { _RectifiedVoltageV1.UpdateTestResult(TestResult.FAIL); }
                            else
                                _RectifiedVoltageV1.UpdateTestResult(TestResult.PASS);

                            if (V2 < 7.2 || V2 > 9)
                            { _RectifiedVoltageV2.UpdateTestResult(TestResult.FAIL); }
                            else
                                _RectifiedVoltageV2.UpdateTestResult(TestResult.PASS);

                            if (V3 < limit_low || V3 > limit_High)
                            { _RectifiedVoltageV3.UpdateTestResult(TestResult.FAIL); }
                            else
                                _RectifiedVoltageV3.UpdateTestResult(TestResult.PASS);

                            // Vmin must stay at or above V1 less 2 percent and must not exceed V2.
                            // Vmax must reach at least V2 without passing V2 plus a quarter of the
                            // V1-to-V2 rise.
                            if (dblV1_Min < limit_low_2 || dblV1_Min > V2)
                            { _RectifiedVoltageVmin.UpdateTestResult(TestResult.FAIL); }
                            else
                                _RectifiedVoltageVmin.UpdateTestResult(TestResult.PASS);

                            if (dblV1_Max < V2 || dblV1_Max > limit_high)
                            { _RectifiedVoltageVmax.UpdateTestResult(TestResult.FAIL); }
                            else
                                _RectifiedVoltageVmax.UpdateTestResult(TestResult.PASS);


                            // Measurements are logged with the raw double sample time as text.
                            // Vmin and Vmax are logged at the window start, whereas their
                            // descriptions and timing mappings below use the reported min and max
                            // times.
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V1", (ce60Msg.dStopTime + 0.044).ToString(), V1.ToString(), Measurement_Unit.VOLTAGE, "None"));
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V2", (ce60Msg.dStopTime + 0.074).ToString(), V2.ToString(), Measurement_Unit.VOLTAGE, "None"));
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage V3", (ce60Msg.dStopTime + 0.104).ToString(), V3.ToString(), Measurement_Unit.VOLTAGE, "None"));
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmin", (ce60Msg.dStopTime + 0.044).ToString(), dblV1_Min.ToString(), Measurement_Unit.VOLTAGE, "None"));
                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("Rectified voltage Vmax", (ce60Msg.dStopTime + 0.044).ToString(), dblV1_Max.ToString(), Measurement_Unit.VOLTAGE, "None"));



                            // The "##.####" format prints up to four decimals, for example
                            // 12.34567 becomes "12.3457".
                            _RectifiedVoltageV1.UpdateTestDesc(string.Format("Measured Rectified Voltage V1 is {0}V at {1}S, Limits: [6.86V ~ 7.14V]", V1, (ce60Msg.dStopTime + 0.044).ToString("##.####")));
                            _RectifiedVoltageV2.UpdateTestDesc(string.Format("Measured Rectified Voltage V2 is {0}V at {1}S, Limits: [7.2V ~ 9.0V] ", V2, (ce60Msg.dStopTime + 0.074).ToString("##.####")));
                            _RectifiedVoltageV3.UpdateTestDesc(string.Format("Measured Rectified Voltage V3 is {0}V at {1}S, Limits: [{2}V ~ {3}V]", V3, (ce60Msg.dStopTime + 0.104).ToString("##.####"), limit_low, limit_High));
                            _RectifiedVoltageVmin.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmin is {0}V at {1}S, Limits: [{2}V ~ {3}V]", dblV1_Min, dblV1_Min_Start.ToString("##.####"), limit_low_2, V2));
                            _RectifiedVoltageVmax.UpdateTestDesc(string.Format("Measured Rectified Voltage Vmax is {0}V at {1}S , Limits: [{2}V ~ {3}V]", dblV1_Max, dblV1_Max_Start.ToString("##.####"), V2, limit_high));

                            // Each voltage result is tied to the CE +60 packet's global index,
                            // with the same time passed as both start and end.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_RectifiedVoltageV1, ce60Msg.GlobalPktIndex, ce60Msg.dStopTime + 0.044, ce60Msg.dStopTime + 0.044);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_RectifiedVoltageV2, ce60Msg.GlobalPktIndex, ce60Msg.dStopTime + 0.074, ce60Msg.dStopTime + 0.074);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_RectifiedVoltageV3, ce60Msg.GlobalPktIndex, ce60Msg.dStopTime + 0.104, ce60Msg.dStopTime + 0.104);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_RectifiedVoltageVmin, ce60Msg.GlobalPktIndex, dblV1_Min_Start, dblV1_Min_Start);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_RectifiedVoltageVmax, ce60Msg.GlobalPktIndex, dblV1_Max_Start, dblV1_Max_Start);

                            testobj.AddTest(_RectifiedVoltageV1);
                            testobj.AddTest(_RectifiedVoltageV2);
                            testobj.AddTest(_RectifiedVoltageV3);
                            testobj.AddTest(_RectifiedVoltageVmin);
                            testobj.AddTest(_RectifiedVoltageVmax);
                        }
                        else
                        {
                            // Reached when the power transfer phase has a control error of 60 but
                            // no instance meets the surrounding CE 0 and acknowledgement checks.
                            _CE_60.UpdateTestResult(TestResult.NORESPONSE); _CE_60.UpdateTestDesc("TPR failed to send ten CE/0 data packets, one CE/+60 data packet, and ten CE/0 data packets");
                            testobj.AddTest(_CE_60);
                        }                      
                    }
                    else
                        testobj.AddTest(_VR_Establish);
                }
                else
                {
                    _CE_60.UpdateTestResult(TestResult.NORESPONSE);_CE_60.UpdateTestDesc("Tester could not sent CE +60 packet, Verify setup and re-run again.");
                    testobj.AddTest(_CE_60);
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged with the test id and swallowed. Sub-results already added
                // to testobj remain, and the method still returns Result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.AGENT, testCase.TestId + "--> ValidateTest()" + e);
            }
            return Result;
        }

        /// <summary>
        /// Builds the status set that waitforvalidMsgs watches during capture. Its single element
        /// expects a Data message and carries the texts shown for received and not-received. The
        /// numeric arguments 3 and 4 are passed through as given.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> smmElements = new List<StatusMessageElement>();
            StatusMessageElement smm = new StatusMessageElement(MsgType.Data, false, 3, MsgDecodedEnum.Reserved4);
            smm.strReceivedExpData = "Tester entered Power Transfer Phase";
            smm.strNotreceivedExpData = "Tester yet to enter Power Transfer Phase, please adjust the coil !";
            smmElements.Add(smm);
            return new StatusMessage(smmElements, 4);
        }
        #endregion
    }
    

}

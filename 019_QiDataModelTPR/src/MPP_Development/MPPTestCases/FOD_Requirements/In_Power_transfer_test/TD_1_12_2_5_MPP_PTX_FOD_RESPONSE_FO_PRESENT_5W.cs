/*******************************************************************************
*      File Name      : TD_1_12_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT_5W.cs
*      Description    : 
TD_1_12_2_5 - MPP PTx FOD-RESPONSE-FO-PRESENT-5W
    Method 	of	test	BSUT	TPR/RFO-FM	MFG
a)	Power off the PTx.
b)	Lower the FM 1.2.x onto the BSUT
c)	Power on PTx with its surface clear and get it to a steady state 
d)	Place the coil of the BSUT on the TPR
e)	Select each MPP-FO-x test point, and observe a response.
    Limits:
Limit 1:	BSUT enters Power Transfer Phase and then controls Vrect to 12 V ± 2.4 V (= Vrect: 9.6 V – 14.4 V) typical.
Limit 2:	PTx stops power transfer after an RFO insertion within 8s.
Limit 3:	PTx transfers the newly negotiated safe power.
*      Description    : The purpose of this class is execute testcase.
********************************************************************************/

using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;
using LordeLix;
using TelroTraTPR;
using QiDataModelTPR.MPP_Development.MPPTestCases;

namespace QiDataModelTPR.MPP_Development.MPPTestCases.FOD_Requirements.In_Power_transfer_test
{
    /// <summary>
    /// Runs and checks an MPP power-transfer foreign-object test in which a reference foreign
    /// object sits under the receiver, 0.5 mm off the surface. ExecuteTestcase walks the operator
    /// through setup, starts the MPP session, waits for captured traffic and stores it, with the
    /// test coil, in one validation helper. ValidateTest then gives that helper to ValidateSubtest,
    /// unless capture was marked inconclusive or nothing was captured. ValidateSubtest follows the
    /// capture through the 360 kHz negotiation, load ramp, stable control and the NAK that follows.
    /// It then grades either the PTx's power throttling and new safe power, or the time the PTx
    /// takes to shut down and reconfigure.
    /// </summary>
    public class TD_1_12_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT_5W : iTestCase
    {
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        /// <summary>
        /// Set by ExecuteTestcase when capture leaves the overall result INCONCLUSIVE. ValidateTest
        /// then skips ValidateSubtest so that no limit results are added to a run whose data is
        /// incomplete.
        /// </summary>
        bool Is_testInconclusive_exec = false;


        public TD_1_12_2_5_MPP_PTX_FOD_RESPONSE_FO_PRESENT_5W()
        {
            // Gets the tester communication object through its static factory, and starts an empty
            // helper list so that ValidateTest can check Count without a null check.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;

            // Start_Service and Stop_Service bracket the whole method, so the service is started
            // and stopped even when the test case is not selected.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                // The same coil type is used to start the test, to place the spacer and to tag the
                // stored validation helper, so that capture and validation refer to one fixture.
                CoilType _TestCoil = CoilType.MPP_HPulling_FO_Position__120mW_Insert_Removal_Z_0_Point_5_Z_Centered;

                // Turns on tracking of the maximum temperature value in the real-time data manager
                // before the run begins.
                FWAppObj.FWHost.RTDataManager.EnableTempMaxValue = true;
                FWAppObj.FWHost.ShowMessage("Before-Start Preparation Steps: \r\n" +
                    "1. Power off PTx \r\n" +
                    "2. Power on PTx with its surface clear from TPR or RFO#MPP.\r\n" +
                    "3. Lower the FO holder onto the PTx and Place Spacer thickness of z = 0.5 mm onto RFO " +
                    "\r\nNote : Since RFO(1.5mm)\r\n" +
                    "               RFO should be placed 45 mm away from the center  ", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);


                // Starts the MPP session for the power-control-phase FOD test with the chosen
                // coil. It is called before the lowering and spacer prompts below, so those
                // interactions take place within a running test.
                ObjComm.startTestCase_MPP(5, _TestCoil, MPP_TestCase_Phase.Power_Control_Phase_FOD_Test, true, true);

                //Lower the Foreign object coil holder slowly and rest it flush against RX 
                ObjComm.Pol_UserInteractions(TestAction.Lower_FOCoil, CoilType.MPP_RX_Base, true, true, true);

                //Z-offset (0.5MM)
                ObjComm.Pol_UserInteractions(TestAction.Insert_Spacer, _TestCoil, true, true, true);

                FWAppObj.FWHost.ShowMessage("Please click OK, and then place the PTx on the TPR.", FWAppObj.FWHost.AppDisplayName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);


                // Blocks until the tester has collected messages for this test. An empty status
                // message is passed in, and the collected packets are read back afterwards through
                // Getupdatedmsgs.
                ObjComm.waitforvalidMsgs1_10_2_4(10, 300, testCase, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));



                //get message from canvas
                if (testCase.TestResultObject.TestResult == TestResult.INCONCLUSIVE)
                    Is_testInconclusive_exec = true;

                // Only one helper is added per run, and ValidateTest reads index 0. It holds the
                // decoded packets, with no compliance subtest, plus the coil type.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(),ComplianceSubtestEnum.NONE, _TestCoil));
            }

            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        public bool ValidateTest()
        {
            bool status = false;


            // The list is empty when the case was not selected or capture stored nothing. In that
            // case the whole test is marked INCONCLUSIVE with a rerun hint, and no limit checks
            // run.
            if (qIvalidationhelpers.Count > 0)
            {
                if (!Is_testInconclusive_exec)
                    ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }


            return status;
        }

        /// <summary>
        /// Each stage looks up one event in the captured data. When a stage finds nothing, it adds
        /// one INCONCLUSIVE or FAIL sub-result naming that stage and stops going deeper, so at most
        /// one setup failure is reported. Any exception, such as Last on an empty list, is logged,
        /// and sub-results already added to testobj stay in place.
        /// </summary>
        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QIPktData)
        {
            bool status = false;
            try
            {
                QITestResult LimitCheck1 = new QITestResult("TD_1_12_2_5 : Establish communication with BSUT", 1);
                QITestResult LimitCheck2 = new QITestResult("TD_1_12_2_5 : Verify Load Ramp upto max power Capability of the PTx", 6);
                QITestResult plaPacketTestResult = new QITestResult("TD_1_12_2_5 : Verify PLAP response", 2);
                QITestResult LimitCheck3 = new QITestResult("TD_1_12_2_5 : Verify PTx Disconnects power delivery", 3);
                QITestResult vSafeTestResult = new QITestResult("TD_1_12_2_5 : Verify VSafe after NAK response", 4);
                QITestResult LimitCheck4 = new QITestResult("TD_1_12_2_5 : Verify PTx power throttling after NAK response", 5);

                // Finds the 360 kHz power transfer phase that contains a ReceivedPowerHold packet.
                // Its index anchors the lookups for the negotiation phase before it and the
                // configuration phase after it.
                QIPhaseControl QIphase_360kHz = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type._360kHzPowerTranfer, 0, 0, MsgType.ReceivedPowerHold);

                if (QIphase_360kHz != null)
                {
                    // Searches backwards from the power-transfer phase index for the negotiation
                    // phase that came before it, where the FOD low-power-limit packet is expected.
                    QIPhaseControl QIphase_360kHzNegotiation = ObjComm.obj_MPPhelper.GetPreviousQIPhase(QIPktData.QIPhaseControl, Phase_Type._360kHzNegotiation, QIphase_360kHz.index);

                    if (QIphase_360kHzNegotiation != null)
                    {
                        // When the negotiation phase has no FodLowPowerLimit packet, the test
                        // reports that the ECAP packet could not be sent and goes no further.
                        QIMsg Fodlowpawerlimit = QIphase_360kHzNegotiation.qIMsgs.Find(x => x.msgType == MsgType.FodLowPowerLimit);
                        if (Fodlowpawerlimit != null)
                        {
                            double SSRloadPowerCapability = Fodlowpawerlimit.iMsgElements.GetMsgElement(MsgDecodedEnum.FodPowerLossLimit).DecodedVal;

                            // Only a Load_Ramp_End assertion stamped after the first packet of the
                            // power-transfer phase counts, so a ramp from an earlier session in
                            // the capture is ignored.
                            AssersionMsg msgLoad_rampEnd = QIPktData.FWassersionMsgs.Find(x => x.msgType == MsgType.Load_Ramp_End && x.dStartTime > QIphase_360kHz.qIMsgs.First().dStartTime);

                            if (msgLoad_rampEnd != null)
                            {
                                // The first Controlled_Stable_reached assertion after the ramp end
                                // marks the point at which Vrect is judged. Without it,
                                // LimitCheck2 is INCONCLUSIVE and the method returns at once.
                                AssersionMsg XCE_Ideal = QIPktData.FWassersionMsgs.Find(x => x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.Controlled_Stable_reached );
                                if (XCE_Ideal == null)
                                {
                                    LimitCheck2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    LimitCheck2.UpdateTestDesc("Control not stabilized after Load ramp, Verify setup and rerun", -1);
                                    testobj.AddTest(LimitCheck2);
                                    return false;
                                }
                                // The reference packet is the last ReceivedPowerHold sent before
                                // control became stable. If there is none, Last throws and the
                                // catch below logs the exception.
                                QIMsg msgafterloadRamp = QIphase_360kHz.qIMsgs.FindAll(x => x.msgType == MsgType.ReceivedPowerHold && x.dStartTime < XCE_Ideal.dStartTime).Last();
                                double Avgvrect = 0;
                                double upperlimit = -1;
                                double lowerlimit = -1;
                                double time = 0, hyst = 0;
                                // Averages the rectified voltage during XCE from the reference
                                // packet onward. It also returns time and hyst, which give the
                                // start and end (time to time + hyst) of the range mapped onto the
                                // result.
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(msgafterloadRamp.dStartTime, out Avgvrect, out _, out _, out time, out hyst);
                                ObjComm.obj_MPPhelper.getMinAndMaxVoltageLimit(12, out lowerlimit, out upperlimit);
                                // Rounding happens before the compare. For example, 14.4004 V
                                // becomes 14.4 V and passes an upper limit of 14.4 V, and the
                                // shown value matches the ##.### format.
                                Avgvrect = Math.Round(Avgvrect, 3);

                                // A value outside the window returned for a 12 V target marks
                                // LimitCheck2 INCONCLUSIVE rather than FAIL. Both paths map the
                                // same packet and time range.
                                if (Avgvrect >= lowerlimit && Avgvrect <= upperlimit)
                                {
                                    LimitCheck2.UpdateTestResult(TestResult.PASS);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LimitCheck2, msgafterloadRamp.GlobalPktIndex, time, time + hyst, "Measured Vrect is " + Avgvrect.ToString("##.###") + "V at " + StaticHelpers.FormatTime(msgafterloadRamp.dStartTime - 0.008));
                                }
                                else
                                {
                                    LimitCheck2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LimitCheck2, msgafterloadRamp.GlobalPktIndex, time, time + hyst, "Measured Vrect is " + Avgvrect.ToString("##.###") + "V at " + StaticHelpers.FormatTime(msgafterloadRamp.dStartTime - 0.008));
                                }
                                testobj.AddTest(LimitCheck2);
                                double Vrect_bb = -1, Vrect_slice = -1, Vrect_pulling = -1, Vrect_pulling_result = -1, Vrect_measure = -1, dValue_current_measurement = -1;

                                // Only NAK packets after the load ramp ended are treated as the
                                // BSUT's reaction to the foreign object, and they are kept in
                                // capture order.
                                List<QIMsg> NAKMsg = QIphase_360kHz.qIMsgs.FindAll(x => (x.dStartTime > msgLoad_rampEnd.dStartTime && x.msgType == MsgType.NegativeAcknowledgement));
                                if (NAKMsg.Count > 0)
                                {
                                    // Looks for a configuration phase after the power-transfer
                                    // phase. If one is found, the PTx left power transfer, and the
                                    // shutdown timing of Limit 3 is graded. If none is found, the
                                    // PTx stayed in power transfer, and the renegotiation
                                    // responses are graded instead.
                                    QIPhaseControl configPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QIPktData.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, QIphase_360kHz.index, 0, MsgType.ConfigurationAcknowledgement);

                                    if (configPhase == null)
                                    {
                                        bool isReceivedFOpower = false, isNewsafevrectReached = false;

                                        double Vol = 0;
                                        QIMsg Controlled_Stable_Reached_before_NAK = null;
                                        // Walks the NAKs in order. NAKs without a renegotiation
                                        // response are skipped, and the loop ends at the first
                                        // Reneg_Complete that follows a Reneg_Incomplete.
                                        for (int nakcount = 0; nakcount < NAKMsg.Count; nakcount++)
                                        {
                                            // Takes the baseline Vrect 24 ms after the NAK ends,
                                            // the start of the range shown for the throttling
                                            // check.
                                            ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(NAKMsg[nakcount].dStopTime, 0.024, 0.003, out Vrect_bb, out Vrect_slice, out Vrect_pulling);

                                            QIMsg NAKresponse = ObjComm.obj_MPPhelper.GetQImessageResponse(QIphase_360kHz.qIMsgs, NAKMsg[nakcount], MsgDecodedEnum.Renegotiation_Flag);
                                            if (NAKresponse != null)
                                            {
                                                // Takes the second Vrect reading 47 ms after the NAK
                                                // ends. The drop is baseline minus this value.
                                                ObjComm.obj_MPPhelper.GetStableRectifiedValuesForPacket(NAKMsg[nakcount].dStopTime, 0.047, 0.003, out Vrect_measure, out dValue_current_measurement, out Vrect_pulling_result);

                                                // A Reneg_Incomplete response shows that the PTx
                                                // reacted to the foreign object, so throttling is
                                                // checked for this NAK.
                                                if (NAKresponse.msgType == MsgType.Reneg_Incomplete)
                                                {
                                                    isReceivedFOpower = true;
                                                    if (Controlled_Stable_Reached_before_NAK == null)
                                                    {
                                                        Controlled_Stable_Reached_before_NAK = NAKMsg[nakcount];
                                                    }
                                                    // Once LimitCheck4 has failed, it is neither
                                                    // re-checked nor added again. For example, a
                                                    // baseline of 12.3 V and a reading of 11.1 V give a
                                                    // 1.2 V drop, which is at least 1 V, so the check
                                                    // fails.
                                                    if (LimitCheck4.TestResult != TestResult.FAIL)
                                                    {
                                                        if (Vrect_bb - Vrect_measure >= 1)
                                                        {
                                                            LimitCheck4.UpdateTestResult(TestResult.FAIL);
                                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LimitCheck4, NAKresponse.GlobalPktIndex, NAKMsg[nakcount].dStopTime + 0.024, NAKMsg[nakcount].dStopTime + 0.047, "Measured Vrectdrop is " + Math.Abs(Vrect_bb - Vrect_measure).ToString("##.###") + "V, Limit : Vrect drop < 1V");
                                                            testobj.AddTest(LimitCheck4);
                                                        }
                                                    }
                                                }

                                                else if (NAKresponse.msgType == MsgType.Reneg_Complete && isReceivedFOpower)
                                                {
                                                    isNewsafevrectReached = true;
                                                    // Reads the target voltage from the NAK packet
                                                    // itself, not from the response.
                                                    Vol = NAKMsg[nakcount].iMsgElements.GetMsgElement(MsgDecodedEnum.NewTargetVoltage).DecodedVal;

                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(vSafeTestResult, NAKresponse, "New safe power reached at " + StaticHelpers.FormatTime(NAKresponse.dStartTime, Units.SECONDS));

                                                    vSafeTestResult.UpdateTestResult(TestResult.PASS);
                                                    testobj.AddTest(vSafeTestResult);
                                                    // Stops at the first completed renegotiation, so
                                                    // later NAKs are not checked for throttling.
                                                    break;
                                                }
                                            }
                                            else
                                                continue;
                                        }
                                        // Results are added only after the loop. vSafeTestResult
                                        // fails if no completion followed throttling, and
                                        // LimitCheck4 passes if no drop of 1 V or more was found.
                                        if (isReceivedFOpower)
                                        {
                                            if (!isNewsafevrectReached)
                                            {
                                                vSafeTestResult.UpdateTestDesc("New safe power was not reached after NAK response");
                                                vSafeTestResult.UpdateTestResult(TestResult.FAIL);
                                                testobj.AddTest(vSafeTestResult);
                                            }

                                            if (LimitCheck4.TestResult != TestResult.FAIL)
                                            {
                                                LimitCheck4.UpdateTestResult(TestResult.PASS);
                                                LimitCheck4.UpdateTestDesc("During PTx power throttling, maximum TPR Vrect drop always < 1V");
                                                testobj.AddTest(LimitCheck4);
                                            }
                                        }
                                        else
                                        {
                                            // With no Reneg_Incomplete response to any NAK, the
                                            // BSUT is taken to have missed the foreign object.
                                            plaPacketTestResult.UpdateTestResult(TestResult.FAIL);
                                            plaPacketTestResult.UpdateTestDesc("BSUT failed to detect RFO(NAK not observed after RFO insertion)");
                                            testobj.AddTest(plaPacketTestResult);
                                        }
                                    }
                                    else
                                    {
                                        // The ConfigurationAcknowledgement that the phase lookup
                                        // used to find this phase marks the end of shutdown and
                                        // reconfiguration.
                                        QIMsg FO_RenegComplete = configPhase.qIMsgs.Find(x => x.msgType == MsgType.ConfigurationAcknowledgement);
                                        double difference_time = Math.Abs(FO_RenegComplete.dStopTime - NAKMsg[0].dStopTime);
                                        // Measures from the end of the first NAK. For example, a
                                        // NAK stop at 10.0 s and an acknowledgement stop at 17.5 s
                                        // give 17.5 ≤ 18.0, so the check passes with 7.5 s. An
                                        // acknowledgement at 18.2 s fails.
                                        if (NAKMsg[0].dStopTime + 8 >= FO_RenegComplete.dStopTime)
                                        {
                                            LimitCheck3.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LimitCheck3, FO_RenegComplete.GlobalPktIndex, NAKMsg[0].dStopTime, FO_RenegComplete.dStopTime, "BSUT took " + StaticHelpers.FormatTime(difference_time) + " to Shutdown after Inserting RFO, Limit: 8Sec");
                                        }
                                        else
                                        {
                                            LimitCheck3.UpdateTestResult(TestResult.FAIL);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(LimitCheck3, FO_RenegComplete.GlobalPktIndex, NAKMsg[0].dStopTime, FO_RenegComplete.dStopTime, "BSUT took " + StaticHelpers.FormatTime(difference_time) + " to Shutdown after Inserting RFO, Limit: 8Sec" );

                                        }
                                        testobj.AddTest(LimitCheck3);
                                    }
                                }
                                else
                                {
                                    // No NAK after the load ramp means the BSUT never reacted
                                    // before detaching, so the detection result is INCONCLUSIVE
                                    // rather than FAIL.
                                    plaPacketTestResult.UpdateTestResult(TestResult.INCONCLUSIVE);
                                    plaPacketTestResult.UpdateTestDesc("BSUT detached before sending PLA packets.");
                                    testobj.AddTest(plaPacketTestResult);
                                }
                            }
                            else
                            {
                                // Reached when the power-transfer phase has no Load_Ramp_End
                                // assertion after its first packet.
                                LimitCheck2.UpdateTestResult(TestResult.INCONCLUSIVE);
                                LimitCheck2.UpdateTestDesc("Tester unable to ramp upto Target Load, verify setup and rerun");
                                testobj.AddTest(LimitCheck2);
                            }
                        }
                        else
                        {
                            LimitCheck2.UpdateTestResult(TestResult.INCONCLUSIVE);
                            LimitCheck2.UpdateTestDesc("Tester unable to send ECAP packet");
                            testobj.AddTest(LimitCheck2);
                        }
                    }
                    else
                    {
                        // Reached when no negotiation phase is found before the power-transfer
                        // phase.
                        LimitCheck2.UpdateTestResult(TestResult.INCONCLUSIVE);
                        LimitCheck2.UpdateTestDesc("BSUT failed to enter 360KHz Negotiation phase");
                        testobj.AddTest(LimitCheck2);
                    }
                }
                else
                {
                    // Reached when the capture has no 360 kHz power-transfer phase with a
                    // ReceivedPowerHold, so only the communication sub-result is added.
                    LimitCheck1.UpdateTestResult(TestResult.INCONCLUSIVE);
                    LimitCheck1.UpdateTestDesc("BSUT failed to enter 360KHz Power Transfer Phase, verify setup and rerun");
                    testobj.AddTest(LimitCheck1);
                }
            }
            catch (Exception e)
            {
                // Writes the test id and the exception to the debug log. No sub-result records the
                // exception, so the result keeps whatever was added before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + e);
            }
            return status;
        }
    }
}

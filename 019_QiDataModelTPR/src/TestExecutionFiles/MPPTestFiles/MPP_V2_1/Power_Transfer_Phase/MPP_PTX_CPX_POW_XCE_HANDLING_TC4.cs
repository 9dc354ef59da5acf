/*
 * Runs a power transfer test on coil 2, then grades how the PTx handles XCE packets whose control
 * error is -60. ExecuteTestcase starts the service, drives the tester, waits for messages and
 * stores the captured messages in qIvalidationhelpers. ValidateTest must run after it, because it
 * reads the first stored helper and passes it to ValidateSubTest. ValidateSubTest finds the power
 * transfer phase and checks the PCH interval request made before it. It then finds a load-ramp
 * assertion, verifies the target load and measures Uro1 minus Uro2 around each -60 XCE packet,
 * adding each check as a QITestResult to the case's result object.
 */
namespace QiDataModelTPR.TestExecutionFiles.MPPTestFiles.MPP_V2_1.Power_Transfer_Phase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using LordeLix;
    using QiDataResultsModel;

    /// <summary>Definition of MPP_PTX_CPX_POW_XCE_HANDLING_TC</summary>
    public class MPP_PTX_CPX_POW_XCE_HANDLING_TC4 : TCExecutionAbstract
    {
        /// <summary>
        /// Cast to MsgType to select firmware assertion messages: the load-ramp one marks where the
        /// -60 XCE checks begin, and the XCE-ideal one is searched for after it.
        /// </summary>
        private const int LoadRampAssertionMsgType = 4095;
        private const int XceIdealAssertionMsgType = 4098;

        public MPP_PTX_CPX_POW_XCE_HANDLING_TC4() : base() { }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool b_retval = false;

            // Stop_Service at the end runs whether or not the case is selected, so the service
            // started here is stopped unless a call in between throws.
            ObjComm.Start_Service(testCase.TestId, IsTempSensorEnable: false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                var coilid = CoilType.Coil_2;

                ObjComm.startTestCase_MPP(16, coilid, MPP_TestCase_Phase.TC_MPP_Power_Transfer_Phase, true, true);

                // The tester is first sent a stop action on the default coil, then a start on coil
                // 2, before valid messages are awaited.
                ObjComm.Pol_UserInteractions(TestAction.Stopping, CoilType.Default);
                ObjComm.Pol_UserInteractions(TestAction.TestStart, coilid);
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount);

                // Adds the captured messages that ValidateTest reads as element 0; when the case
                // is not selected nothing is added, and ValidateTest reports Error_NotValidated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Default, coilid));
            }
            ObjComm.Stop_Service(testCase.TestId);

            return b_retval;
        }

        public override bool ValidateTest()
        {
            bool b_retval = false;
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the object's current TestResult after ValidateSubTest has added its
                // subtests to it.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else                 
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Error_NotValidated);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }
            return b_retval;
        }

        public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool b_retval = false;
            // The four result objects carry sequence numbers 1 to 4; objpt_power is added only
            // when no power transfer phase is found.
            QITestResult objpt_power = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify power transfer phase", 1);
            QITestResult objpt_negotiation_pch_Neg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify PTx DUT responds for SRQ/pch- 100 ms with ACK", 4);
            QITestResult objuro_Neg = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify target load", 2);
            QITestResult objxcevMinusSixty= new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify XCEV is -60", 3);

            try
            {
                // A null result means no power transfer phase was found, and only objpt_power is
                // reported.
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0);
                if (pt_phase != null)
                {
                    // Default PCH interval of 0.1 s, kept when the request packet or its element
                    // is missing; it shifts the second Uro window later.
                    double dPchInterval = 0.1;

                    // The last phase whose index is below the power phase's index is treated as
                    // the negotiation phase in which the PCH request was sent.
                    QIPhaseControl sentNegoPhase = QiPktData.QIPhaseControl.FindLast(x => x.index < pt_phase.index);
                    if (sentNegoPhase != null)
                    {
                        var txpacket = ObjComm.obj_MPPhelper.verifyExpectedPacketWithUpdateItest(objpt_negotiation_pch_Neg, sentNegoPhase.qIMsgs, MsgType.MPP_SystemRequests, MsgDecodedEnum.MPP_Req_PCH_Interval, 100, false);
                        if (txpacket != null)
                        {
                            var pchElement = txpacket.iMsgElements.GetMsgElement(MsgDecodedEnum.MPP_Req_PCH_Interval);
                            // ParamValue is divided by 1000 to give seconds, so a value of 200
                            // gives 0.2 s.
                            if (pchElement != null)
                                dPchInterval = pchElement.ParamValue / 1000d;
                            // The result from the presence check is reset so that the following
                            // check, which also expects a MPP_SystemRequestResponses reply, sets
                            // the final result.
                            objpt_negotiation_pch_Neg.ResetTestResults();
                            ObjComm.obj_MPPhelper.verifyExpectedPacketWithResponsePatternAndUpdateItest(objpt_negotiation_pch_Neg, sentNegoPhase.qIMsgs, MsgType.MPP_SystemRequests, MsgDecodedEnum.MPP_Req_PCH_Interval, 100, MsgType.MPP_SystemRequestResponses, false);
                        }
                    }
                    else
                    {
                        objpt_negotiation_pch_Neg.UpdateTestDesc("Negotiation phase was not found, verify setup and rerun.");
                        objpt_negotiation_pch_Neg.UpdateTestResult(TestResult.Error_NotValidated);
                    }
                    testobj.AddTest(objpt_negotiation_pch_Neg);

                    #region To verify for XCEV differene
                    // Takes the first load-ramp assertion after the first power-phase message; an
                    // empty message list makes First throw, and the catch below logs it, ending
                    // validation.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > pt_phase.qIMsgs.First().iMsgInd && x.msgType == (MsgType)LoadRampAssertionMsgType);
                    if (LoadRamp != null)
                    {
                        // The XCE-ideal assertion must come after the load ramp; the packet
                        // returned for it supplies the start time from which stable rectified
                        // values are read.
                        AssersionMsg ExpectedXCEOK = QiPktData.FWassersionMsgs.Find(x => x.msgType == (MsgType)XceIdealAssertionMsgType && x.iMsgInd > LoadRamp.iMsgInd);

                        if (ExpectedXCEOK != null)
                        {
                            var XCEWithMinus60Value = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, ExpectedXCEOK);
                            if (XCEWithMinus60Value != null)
                            {
                                double RectifiedVoltage = 0, dStableTime = 0, dStableDuration, xx1, xxusedMatchingResistor;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(XCEWithMinus60Value.dStartTime, out xx1, out xxusedMatchingResistor, out RectifiedVoltage, out dStableTime, out dStableDuration, "");
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(5, 5, out double limit1, out double limit2);
                                // Passes only when the stable rectified voltage is above the first
                                // limit from GetMin_Max_PowerTolerance; otherwise the result is
                                // Error_NotValidated rather than a fail.
                                objuro_Neg.UpdateTestResult(RectifiedVoltage > limit1 ? TestResult.Verified_Pass : TestResult.Error_NotValidated);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objuro_Neg, XCEWithMinus60Value.GlobalPktIndex, dStableTime, dStableTime + dStableDuration, (objuro_Neg.TestResult == TestResult.Verified_Pass ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(dStableTime));
                                
                            }
                            else
                            {
                                objuro_Neg.UpdateTestResult(TestResult.Error_NotValidated);
                                objuro_Neg.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                            }
                        }
                        testobj.AddTest(objuro_Neg);

                        // Collects every Communications and Control packet after the load ramp
                        // whose decoded Control_Error is -60.
                        List<QIMsg> allXCEIdeal = pt_phase.qIMsgs.FindAll(x => x.iMsgInd > LoadRamp.iMsgInd && (int)x.msgType == (int)MsgType.MPP_CommunicationsAndControl && x.iMsgElements.GetMsgElement(MsgDecodedEnum.Control_Error).DecodedVal == -60);
                        // At least five such packets are required; when they exist, every one of
                        // them, not just five, gets its own Uro check.
                        if (allXCEIdeal.Count >= 5)
                        {
                            objxcevMinusSixty.UpdateTestResult(TestResult.Verified_Pass);
                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objxcevMinusSixty, allXCEIdeal.First().GlobalPktIndex, allXCEIdeal.First().dStartTime, allXCEIdeal.Last().dStartTime, $"Tester sent {allXCEIdeal.Count} XCE packets with -60 value.");
                            testobj.AddTest(objxcevMinusSixty);

                            QIMsg tempUROTest = null;
                            double diffval = 0;
                            QITestResult objUro;
                            int iend = 0;
                            for (int i = 0; i < allXCEIdeal.Count; i++)
                            {
                                var pkt = allXCEIdeal[i];
                                // Sequence numbers start at i + 4, so the first packet's result is
                                // numbered 4 and the sixth packet's is numbered 9.
                                objUro = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + $" : Verify Uro1 - Uro2 for {i + 1} XCE -60", i + 4);
                                double measuredUro1 = 0, measuredUro2 = 0;
                                // First RMS assertion around the XCE packet, which supplies Uro1;
                                // without it this packet is not validated.
                                AssersionMsg t =  ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pkt, 0.016, 0.001, true);
                                if (t != null)
                                {
                                    // The reply is looked up by Control_Timestamp; only a
                                    // MPP_SystemRequestResponses reply counts as the ACK that
                                    // allows the second reading.
                                    tempUROTest = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, pkt, MsgDecodedEnum.Control_Timestamp);
                                    if (tempUROTest != null && tempUROTest.msgType == MsgType.MPP_SystemRequestResponses)
                                    {
                                        iend = tempUROTest.iMsgInd;
                                        // The second window is placed 0.021 s plus the PCH
                                        // interval after the packet, so it is 0.121 s with the 0.1
                                        // s default, which matches the time shown in the not-found
                                        // message.
                                        AssersionMsg Tr2 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, pkt, 0.021 + dPchInterval, 0.0005, false);
                                        if (Tr2 != null)
                                        {
                                            measuredUro1 = t.rmsVoltage;
                                            measuredUro2 = Tr2.rmsVoltage;
                                            // Absolute difference rounded to three decimals and
                                            // compared with 100 mV; for example, readings of 512.4
                                            // and 430.1 give 82.3, which passes.
                                            diffval = Math.Round(Math.Abs(measuredUro1 - measuredUro2), 3);
                                            objUro.UpdateTestResult(diffval <= 100 ? TestResult.Verified_Pass : TestResult.Verified_Fail);
                                            // The format "##.###" prints an empty string for zero,
                                            // so a zero difference is written out as "0"
                                            // explicitly.
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objUro, pkt.GlobalPktIndex, t.dStopTime, Tr2.dStartTime, $"Measured Uro1- Uro2 is {(diffval != 0 ? diffval.ToString("##.###") : "0")}mV, Limit [≤ 100 mV(rms)].");
                                            iend = Tr2.iMsgInd;
                                            // Each measured difference is stored with the first
                                            // window's stop time, converted to text, as its label.
                                            testCase.m_MeasurementObj.Add(MPP_Helper.UpdateMeasurementObj_MPP(MeasurmentType.unkown, t.dStopTime.ToString(), diffval));
                                        }
                                        else
                                        {
                                            objUro.UpdateTestDesc($"RMS data was not found at {StaticHelpers.FormatTime(pkt.dStopTime + (0.021 + dPchInterval))} after  XCE response packet");
                                            objUro.UpdateTestResult(TestResult.Error_NotValidated);
                                        }
                                    }
                                    else if (tempUROTest != null && tempUROTest.msgType != MsgType.MPP_SystemRequestResponses)
                                    {
                                        iend = tempUROTest.iMsgInd;
                                        // Some reply was found but it was not an ACK; the result
                                        // is mapped to that reply packet.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objUro, tempUROTest, $"ACK response is not observed for XCE -60 at {StaticHelpers.FormatTime(tempUROTest.dStartTime)}.");
                                        objUro.UpdateTestResult(TestResult.Error_NotValidated);
                                    }
                                    else if (tempUROTest == null)
                                    {
                                        
                                        // With no reply at all, the result is mapped to the XCE
                                        // packet itself.
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(objUro, pkt, $"PTx did not respond to XCEV -60 at {StaticHelpers.FormatTime(pkt.dStartTime)}.");
                                        objUro.UpdateTestResult(TestResult.Error_NotValidated);
                                    }
                                }
                                else
                                {
                                    if((i-1)>=0)
                                      iend = pkt.iMsgInd;
                                    objUro.UpdateTestDesc("RMS data was not found before XCE packet");
                                    objUro.UpdateTestResult(TestResult.Error_NotValidated);
                                }
                               
                                // Each -60 packet adds exactly one result, whichever branch was
                                // taken above.
                                testobj.AddTest(objUro);
                            }
                        }
                        else
                        {
                            objxcevMinusSixty.UpdateTestResult(TestResult.Error_NotValidated);
                            objxcevMinusSixty.UpdateTestDesc("Tester did not send 5 XCE packets with -60 as value, verify setup and rerun.");
                            testobj.AddTest(objxcevMinusSixty);
                        }
                    }
                    else
                    {
                        // With no load-ramp assertion, the target load check fails validation and
                        // the -60 XCE and Uro checks are not added.
                        objuro_Neg.UpdateTestResult(TestResult.Error_NotValidated);
                        objuro_Neg.UpdateTestDesc("Target load was not applied, verify setup and rerun.");
                        testobj.AddTest(objuro_Neg);
                    }
                    #endregion
                }
                else
                {
                    objpt_power.UpdateTestResult(TestResult.Error_NotValidated);
                    objpt_power.UpdateTestDesc("PTx did not enter power transfer phase at 360kHz operating frequency, verify setup and rerun.");
                    testobj.AddTest(objpt_power);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; results already added to testobj stay, and the
                // method still returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.System, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }
            return b_retval;
        }
    }
}

/*
 * Runs a disconnected-load signal strength test with the coil left as Not_Known, and grades the
 * capture afterwards. ExecuteTestcase starts the service, drives start and capture, waits for the
 * expectations from AddStatusMsgs and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first helper to its four-argument overload. That overload uses a
 * transfer phase and the protocol-handling phase before it to check T_start, the operating
 * frequency, the rectified voltage, and when the frequency message follows the signal strength
 * packet. ValidateTest calls the overload, not the ValidateSubTest override, which returns false.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Disconnected_Load_Tests
{
    public class Signal_Strength_5b : TCExecutionAbstract
    {
        public override bool ExecuteTestcase()
        {
            // Stays false; the outcome is judged later from qIvalidationhelpers.
            bool retStatus = false;
            try
            {
                // Started with the default arguments, inside the try, so an exception from any
                // capture step skips Stop_Service and is only logged.
                ObjComm.Start_Service(testCase.TestId.ToString());

                if (testCase.TestResultObject.m_IsSelected)
                {
                    // The coil type is never set and is passed as Not_Known to every call below.
                    CoilType mCoilID = CoilType.Not_Known;

                    if (testCase.TestResultObject.m_IsSelected)
                    {
                        ObjComm.StartTestCase_V_1_3(4, mCoilID, SectionID.Disconnected_Load_Tests, false, true);
                        ObjComm.Pol_UserInteractions(TestAction.StartTestCase, mCoilID);
                        ObjComm.Pol_UserInteractions(TestAction.CaptureData, mCoilID);
                        // Blocks until the LowVoltageStart and AllOtherFoD expectations are met or
                        // the wait ends, so the snapshot taken next holds the captured messages.
                        ObjComm.waitforvalidMsgs(10, 30, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                        qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), default(ComplianceSubtestEnum), mCoilID));
                    }
                }
                ObjComm.Stop_Service(testCase.TestId.ToString());
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIControl, testCase.TestId.ToString() + "-> ExecuteTestcase()" + ex);
            }

            return retStatus;

        }

        public override bool ValidateTest()
        {
            bool retStatus = false;

            // An empty list means no capture was stored for this run.
            if (qIvalidationhelpers.Count > 0)
            {                
                // The frequency and voltage arguments are left at their -1.0 defaults.
                retStatus = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // A MANUAL result is kept as it is; any other result is replaced by Could not
                // evaluate, with -1 passed to UpdateTestDesc.
                if (testCase.TestResultObject.TestResult != TestResult.MANUAL)
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.CouldnotEvaluate);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, Verify the setup and rerun", -1);
                }                
            }

            return retStatus;
        }

        /// <summary>
        /// Finds a transfer phase starting from index 0 and the protocol-handling phase before it,
        /// then adds up to four sub-results numbered 1 to 4. A missing or -1 frequency ends the
        /// method early with a false result, after only the T_start and frequency sub-results have
        /// been added.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper, double dOpepFeq = -1.0, double dRectVolt = -1.0)
        {
            bool retVal = false;
            try
            {
                QITestResult tStartsubtestCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T_start ", 1);                
                QITestResult OpFreqsubtestCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure F(op) of AC signal ", 2);
                QITestResult RecVoltsubtestCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure V(r) of DC signal ", 3);
                QITestResult SSPacketsubtestCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measurement of Frequency packet", 4);

                // Set below to the first Signal_Strength packet of the protocol-handling phase;
                // its stop time is the reference for T_start and for the last sub-result.
                QIMsg pktEndOfDataPacket = null;

                // A transfer phase beginning with a StartBit; only its index and its
                // LowVoltageStart packet are used.
                QIPhaseControl PingPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TransferPhase, 0, 2, MsgType.StartBit); // to get the index
                if (PingPhase != null)
                {
                    // The protocol-handling phase closest before the transfer phase's index.
                    QIPhaseControl Iden_ConfPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.ProtocolHandlingPhase, PingPhase.index);
                    if (Iden_ConfPhase != null)
                    {

                        #region Iden Phase

                        #region 1 Validate phase validation , iden and conf maintained for 18ms

                        AssersionMsg SSStart = null;
                        pktEndOfDataPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(Iden_ConfPhase, MsgType.Signal_Strength, 1);
                        QIMsg pktPing = ObjComm.objhelper.GetExpectedPacketfromPhase(PingPhase, MsgType.LowVoltageStart, 1);
                        // T_start: the gap between the Signal_Strength packet and the
                        // LowVoltageStart packet is checked against 0.018 s (18 ms), with 0.001 s
                        // passed alongside it.
                        ObjComm.objhelper.validateTimingbetweenMsgs(tStartsubtestCase, pktEndOfDataPacket, pktPing, 0.018, true, 0.001, false);
                        // The transfer phase is then checked for LowVoltageStart and
                        // ConfigurationReceived messages against the 18 ms named in this region.
                        ObjComm.objhelper.ValidateIdentificationAndConfigurationPhase(tStartsubtestCase, PingPhase, new List<MsgType> { MsgType.LowVoltageStart, MsgType.ConfigurationReceived }, 18, false, 1);
                        qITest.AddTest(tStartsubtestCase);
                        #endregion

                        #region  2 Measurement of determined Operating Frequency
                        double dfreq = -1.0;
                        double dSStartTime = -1.0;
                        // Finds the AllOtherFoD assertion tied to the Signal_Strength packet's
                        // message index; every later step reads its start time.
                        SSStart = ObjComm.objhelper.GetFrequencymsg(qIvalidationhelper.FWassersionMsgs, pktEndOfDataPacket.iMsgInd, out dSStartTime, MsgType.AllOtherFoD);

                        // No frequency message: validation stops here, and the voltage and
                        // packet-timing sub-results are not reported.
                        if (SSStart == null)
                        {
                            OpFreqsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                            OpFreqsubtestCase.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(OpFreqsubtestCase);
                            return false;
                        }

                        dfreq = SSStart.F_operatingFreq_kHz;

                        // A frequency of -1 is handled the same way as a missing message.
                        if (dfreq == -1)
                        {
                            OpFreqsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                            OpFreqsubtestCase.UpdateTestDesc("Tester Failed to measure Frequency, verify signal and re-run if required.");
                            qITest.AddTest(OpFreqsubtestCase);
                            return false;
                        }

                        // A frequency of 0 or below, other than -1, adds no frequency sub-result,
                        // but validation continues.
                        if (dfreq > 0)
                        {
                            // Limits come from the lookup table entry for the configured
                            // transmitter type. Both bounds are exclusive, so a reading equal to
                            // either limit fails.
                            if (dfreq > ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue && dfreq < ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue)
                                OpFreqsubtestCase.UpdateTestResult(TestResult.PASS);
                            else
                                OpFreqsubtestCase.UpdateTestResult(TestResult.FAIL);
                            OpFreqsubtestCase.UpdateTestDesc("Transmitter Operating Frequency is : " + dfreq.ToString("###.##") + "kHz, Limit [" + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dMinvalue.ToString() + " kHz ~ " + ObjComm.objhelper.TrasnmitterLookupTable[CommonHelper.transmitterType].dmaxvalue.ToString() + " kHz]. Measured at " + StaticHelpers.FormatTime(SSStart.dStartTime, Units.mS));

                            qITest.AddTest(OpFreqsubtestCase);
                            // Recorded in kHz, stamped with the frequency message start time.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_Operating_Fequency, (SSStart != null) ? SSStart.dStartTime.ToString() : null, dfreq, Measurement_Unit.Hertz, Measurement_Unit_Prefix.kilo));
                        }

                        #endregion

                        #region 3 Measurement of Vr using RecVoltsubtestCase

                        // Averaged at the frequency message start. The limits of 3 V and 9 V are
                        // inclusive, so 3.0 V passes and 2.99 V fails.
                        double vrect = FWAppObj.FWHost.RTDataManager.GetAverageValue(2, SSStart.dStartTime, 0.0001);
                        if (vrect < 3 || vrect > 9)
                        {
                            RecVoltsubtestCase.UpdateTestResult(TestResult.FAIL);
                            RecVoltsubtestCase.UpdateTestDesc("TPR Could not regulate Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vrect, Units.mS, 3) + " Measured at " + StaticHelpers.FormatTime(SSStart.dStartTime, Units.mS));
                        }
                        else
                        {
                            RecVoltsubtestCase.UpdateTestResult(TestResult.PASS);
                            RecVoltsubtestCase.UpdateTestDesc("TPR regulated Rectified voltage Vr to [3V ~ 9V], Measured regulated Voltage is " + StaticHelpers.FormatVolt(vrect, Units.mS, 3) + " Measured at " + StaticHelpers.FormatTime(SSStart.dStartTime, Units.mS));
                        }
                        ModuleHelperTPR.Map_TestResult_Index_Timing(RecVoltsubtestCase, SSStart.GlobalPktIndex, SSStart.dStartTime, SSStart.dStopTime);
                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.PTx_Power_Transfer_Phase_Rectified_Voltage, (SSStart != null) ? SSStart.dStartTime.ToString() : null, vrect, Measurement_Unit.Volt, Measurement_Unit_Prefix.None));
                        qITest.AddTest(RecVoltsubtestCase);

                        #endregion

                        #region Measurement of Freq Packet
                        QIMsg ssMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(Iden_ConfPhase, MsgType.Signal_Strength, 1);
                        // Delay from the Signal_Strength packet stop to the frequency message
                        // start. It passes only between 9 ms and 11 ms inclusive: 0.0105 s passes
                        // and 0.012 s fails.
                        double tm = SSStart.dStartTime - pktEndOfDataPacket.dStopTime;
                        if (tm >= 0.009 && tm <= 0.011)
                            SSPacketsubtestCase.UpdateTestResult(TestResult.PASS);
                        else
                            SSPacketsubtestCase.UpdateTestResult(TestResult.FAIL);
                        SSPacketsubtestCase.UpdateTestDesc("Tester sent Freq packet at " + StaticHelpers.FormatTime(tm, Units.mS) + " after stop bit of SS packet at " + StaticHelpers.FormatTime(pktEndOfDataPacket.dStopTime, Units.mS));
                        qITest.AddTest(SSPacketsubtestCase);

                        #endregion

                        #endregion

                    }
                    else
                    {
                        // No earlier protocol-handling phase: only the frequency sub-result is
                        // reported, as Could not evaluate.
                        OpFreqsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                        OpFreqsubtestCase.UpdateTestDesc("BSUT not entered into Ping phase, verify setup and re-run");
                        qITest.AddTest(OpFreqsubtestCase);
                    }
                }
                else
                {
                    // No matching transfer phase: only the T_start sub-result is reported.
                    tStartsubtestCase.UpdateTestResult(TestResult.CouldnotEvaluate);
                    tStartsubtestCase.UpdateTestDesc("BSUT not entered into Identification and Configuration phase, verify setup and re-run");
                    qITest.AddTest(tStartsubtestCase);
                }


            }
            catch (Exception ex)
            {
                // Exceptions end validation here; sub-results already added to qITest remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.QIControl, this.testCase.TestId.ToString() + " -> ValidateTest() " + ex);
            }
            // retVal is not assigned after it is declared, so this returns false on every path;
            // the grading is carried by the sub-results on qITest.
            return retVal;
        }

        /// <summary>
        /// Builds the expectations that waitforvalidMsgs watches: a LowVoltageStart assertion and
        /// an AllOtherFoD assertion, both numbered 1, each with the text shown when received or
        /// still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsg = new List<StatusMessageElement>();
            StatusMessageElement statusMsgEle = new StatusMessageElement(MsgType.LowVoltageStart, false, 1, MsgDecodedEnum.FWAssertion, null);
            statusMsgEle.strReceivedExpData = "Tester entered Identification and Configuration phase.";
            statusMsgEle.strNotreceivedExpData = "Tester yet to enter Identification and Configuration phase, please adjust the coil !";
            statusMsg.Add(statusMsgEle);

            StatusMessageElement statusMsgEle1 = new StatusMessageElement(MsgType.AllOtherFoD, true, 1, MsgDecodedEnum.FWAssertion, null);
            statusMsgEle1.strReceivedExpData = "Tester measured Operating Frequency.";
            statusMsgEle1.strNotreceivedExpData = "Tester yet to measure Operating Frequency, please adjust the coil !";
            statusMsg.Add(statusMsgEle1);

            // Constructed with the list and the count 2, equal to the number of elements added.
            return new StatusMessage(statusMsg, 2);
        }

        /// <summary>
        /// Nothing needs preparing before execution for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }
        /// <summary>
        /// No precondition is checked; validation may always proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        /// <summary>
        /// Returns false without inspecting its arguments.
        /// </summary>
        public override bool ValidateSubTest(QITestResult testCase, QIvalidationhelper QiPktData)
        {
            return false;
        }
    }
}

/*
 * Runs one configuration-phase test session through the communication object and then grades what
 * it captured. ExecuteTestcase picks random proprietary and reserved packet types into the class
 * fields and packs them into a payload. It runs the scripted session, waits on the status list
 * from AddStatusMsgs, and stores the capture as a single validation helper. ValidateTest passes
 * that helper to ValidateSubTest, which checks the captured packet order against the same random
 * types, verifies the configuration packet and measures T_terminate against a 28 ms limit. The
 * random types live in fields, so ExecuteTestcase must fill them before AddStatusMsgs or
 * ValidateSubTest read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Test case with no pre-execution work, and its pre-validation returns true. The random packet
    /// fields it shares between execution and validation are declared near the end of the class.
    /// </summary>
    class TEST_PTX_CPX_CFG_S05_CNT_002 : TCExecutionAbstract
    {
        public override void PreExecutionCheck()
        {
            
        }


        public override bool PreValidationCheck()
        {
            return true;
        }


        //2.3.3.3.3	PTx_CPx/CFG/S05/CNT-002
        public override bool ExecuteTestcase()
        {
            // Execution only captures data, and this value is returned as it stands. The verdict
            // is built later by ValidateTest from the captured helper.
            bool isTestcasepassed = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            List<byte> payloads = new List<byte>();
            // Both lists are redrawn on every run, and AddStatusMsgs and ValidateSubTest read them
            // afterwards. If they were still empty, the First() and Last() calls on them would
            // throw InvalidOperationException.
            randomProps = ObjComm.objhelper.getRandomPropPacket(2);
            randomReserved = ObjComm.objhelper.getRandomReservedPacket(2);
            // Each of the four records is written as the type byte, then a one-byte length, then
            // the bytes UpdatePayload gives for that type. The records go in the order first
            // proprietary, first reserved, last reserved, last proprietary, which is the order
            // ValidateSubTest expects. Example: a type whose UpdatePayload yields 3 bytes adds 1 +
            // 1 + 3 = 5 bytes.
            payloads.Add((byte)randomProps.First());
            payloads.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.First()).Count);
            payloads.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.First()));
            payloads.Add((byte)randomReserved.First());
            payloads.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()).Count);
            payloads.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()));
            payloads.Add((byte)randomReserved.Last());
            payloads.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()).Count);
            payloads.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()));
            payloads.Add((byte)randomProps.Last());
            payloads.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()).Count);
            payloads.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()));
            // Only a selected test case runs the session. Otherwise nothing is added to
            // qIvalidationhelpers, and ValidateTest then reports Undefined.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the scripted run with the four-record payload built above under the 1.3.3
                // spec version. The remaining positional flags and numbers are passed as they
                // stand.
                ObjComm.StartTestCase_V_1_3((int)TestCaseType.PTx_CPX_CFG_S05_CNT_002, CoilType.Prm3_Type7, SectionID._8_2_3_3_3_1_2_,
                    false, true, payloads, true, (int)Phase_Type.ConnRes_or_CarrNego, true, 0, false, false, -1, QISpecVersion.QI_Spec_V1_3_3);
                // The Null action is sent first and then Connect, both for the same coil type,
                // before the wait begins.
                ObjComm.Pol_UserInteractions(TestAction.Null, CoilType.Prm3_Type7, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Connect, CoilType.Prm3_Type7, true, true, false);
                // The wait uses the status list from AddStatusMsgs. That method reads randomProps
                // and randomReserved, so this call must follow the draw above.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The whole capture is wrapped in one helper, and ValidateTest reads only index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._NA_, CoilType.Prm3_Type7));
            }
            // The service is stopped whether or not the case was selected.
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return isTestcasepassed;
        }


        public override bool ValidateTest()
        {
            bool isTestcasepassed = false;
            // Without a captured helper the case is not graded: it is marked Undefined with a
            // re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-results to TestResultObject, and the next line
                // re-applies that object's own current TestResult.
                isTestcasepassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return isTestcasepassed;
        }


        //2.3.3.3.3	PTx_CPx/CFG/S05/CNT-002
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // This flag is returned as it stands; the verdicts travel in the sub-results added to
            // qITest.
            bool tempResult = false;
            try
            {
                // Three sub-results are built: configuration packet check, T_terminate and packet
                // order, each titled with the spec test ID. The trailing numbers are passed as
                // given.
                QITestResult II_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult III_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult I_StaticPrimAck = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the sequence of Packets", 3);
                double t_Terminate = 0;
                List<QIMsg> ReceivedQIMsgSequence = new List<QIMsg>();
                List<MsgType> ActualQIMsgSequence = new List<MsgType>();
                // Ten expected packets interleave fixed ID, PCH and CFG packets with the four
                // random types in payload order. This list must use the same draw that
                // ExecuteTestcase made.
                List<MsgType> ExpectedSequenceofQImsgs = new List<MsgType>() {
                                    MsgType.Identification, MsgType.Power_Control_Hold_off,
                                    randomProps.First(),
                                    randomReserved.First(),
                                    MsgType.Power_Control_Hold_off,
                                    randomReserved.Last() ,
                                    randomProps.Last() ,
                                    MsgType.Power_Control_Hold_off,MsgType.Power_Control_Hold_off,
                                    MsgType.Configuration
                };
                // The helper returns the matched packets and fills ActualQIMsgSequence. Only an
                // equal count is treated as the sequence having been sent; a shorter match goes to
                // the Undefined branch at the end.
                ReceivedQIMsgSequence = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, ExpectedSequenceofQImsgs, out ActualQIMsgSequence);
                if (ReceivedQIMsgSequence.Count == ExpectedSequenceofQImsgs.Count)
                {
                    I_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                    I_StaticPrimAck.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-PCH/10-CFG", -1);

                    /* corresponding packet : Configuration packet */

                    QIMsg CFG = ReceivedQIMsgSequence.Find(x => x.msgType == MsgType.Configuration);
                    // The Configuration packet is searched only among the matched packets. If it
                    // is missing, the configuration sub-result is Undefined, but the order
                    // sub-result is still recorded.
                    if (CFG != null)
                    {
                        ObjComm.objhelper.VerifyConfigurationPacket(II_StaticPrimAck, CFG);
                        qITest.AddTest(II_StaticPrimAck, true);
                        // This ping-response phase is used only by the detach fallback below,
                        // taken when no assertion message follows the configuration packet.
                        QIPhaseControl Phase_PingResponse = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Conn_Check_Transaction, 1, 3);
                        // The first APP_TX2_GEN_PIN_REQUEST_START assertion that starts after the
                        // configuration packet starts is used as the termination event for timing.
                        AssersionMsg assertion_msg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.APP_TX2_GEN_PIN_REQUEST_START && x.dStartTime > CFG.dStartTime);
                        if (assertion_msg != null)
                        {
                            // T_terminate runs from the configuration packet's end to the
                            // assertion's start, in seconds. Example: a stop at 2.000 and an
                            // assertion at 2.020 give 0.020, which passes the 0.028 limit and is
                            // recorded as 20 ms.
                            t_Terminate = assertion_msg.dStartTime - CFG.dStopTime;
                            if (t_Terminate <= 0.028)
                            {
                                III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(III_StaticPrimAck, assertion_msg.GlobalPktIndex, assertion_msg.dStartTime, CFG.dStopTime);
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Tterminate, assertion_msg?.dStartTime.ToString(), t_Terminate * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));
                                III_StaticPrimAck.UpdateTestDesc("Measured T_terminate value is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                qITest.AddTest(III_StaticPrimAck, true);
                            }
                            else
                            {
                                // When the assertion gap exceeds 28 ms, the timing is retried from
                                // coil data. The average COIL_IV is taken at the configuration
                                // packet's end over a 0.00001 window, together with the time
                                // RTCOIL_VOLTAGE peak-to-peak crosses
                                // QIPowerInterruptPingPulse_Vpp.
                                var coil_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppEventsID.COIL_IV, CFG.dStopTime, 0.00001, "");
                                var undervoltagecross_over_time = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)AppEventsID.RTCOIL_VOLTAGE, CFG.dStopTime, StaticHelpers.QIPowerInterruptPingPulse_Vpp, 1);
                                if (coil_V > 0)
                                {
                                    // T_terminate is recomputed from that crossover time and
                                    // graded against the same 28 ms. The assertion's index and
                                    // timing are still mapped onto the result.
                                    t_Terminate = undervoltagecross_over_time - CFG.dStopTime;
                                    testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Tterminate, CFG?.dStopTime.ToString(), t_Terminate * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));

                                    if (t_Terminate > 0.028)
                                    {
                                        III_StaticPrimAck.UpdateTestDesc("Measured T_terminate is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                        III_StaticPrimAck.UpdateTestResult(TestResult.FAIL);

                                    }
                                    else
                                    {
                                        III_StaticPrimAck.UpdateTestDesc("Measured T_terminate is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                        III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                    }
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(III_StaticPrimAck, assertion_msg.GlobalPktIndex, assertion_msg.dStartTime, CFG.dStopTime);
                                    qITest.AddTest(III_StaticPrimAck, true);
                                }
                                else
                                {
                                    // A non-positive average coil reading is reported as the
                                    // voltage already having dropped, and passes with T_terminate
                                    // set to zero.
                                    t_Terminate = 0;
                                    III_StaticPrimAck.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet", -1);
                                    III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(III_StaticPrimAck, true);
                                }
                            }
                        }
                        else
                        {
                            // If the ping-response phase was not found, the detach lookup is
                            // skipped and the result is Undefined. Otherwise a Detach phase is
                            // looked up starting from the ping-response phase's index.
                            var NG_DET_Phase = Phase_PingResponse == null ? null : ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Detach, Phase_PingResponse.index, 1);
                            if (NG_DET_Phase != null)
                            {
                                // The SN packet in the detach phase stands in for the assertion as
                                // the termination time. It is graded the same way and has the same
                                // coil-voltage fallback.
                                var Ng_Or_Sn = ObjComm.objhelper.GetExpectedPacketfromPhase(NG_DET_Phase, MsgType.SN);
                                if (Ng_Or_Sn != null)
                                {
                                    t_Terminate = Ng_Or_Sn.dStartTime - CFG.dStopTime;
                                    if (t_Terminate <= 0.028)
                                    {
                                        III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(III_StaticPrimAck, Ng_Or_Sn.GlobalPktIndex, Ng_Or_Sn.dStartTime, CFG.dStopTime);
                                        testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Tterminate, Ng_Or_Sn?.dStartTime.ToString(), t_Terminate * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));
                                        III_StaticPrimAck.UpdateTestDesc("Measured T_terminate value is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                        qITest.AddTest(III_StaticPrimAck, true);
                                    }
                                    else
                                    {
                                        var coil_V = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)AppEventsID.COIL_IV, CFG.dStopTime, 0.00001, "");
                                        var undervoltagecross_over_time = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)AppEventsID.RTCOIL_VOLTAGE, CFG.dStopTime, StaticHelpers.QIPowerInterruptPingPulse_Vpp, 1);
                                        if (coil_V > 0)
                                        {
                                            t_Terminate = undervoltagecross_over_time - CFG.dStopTime;
                                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.Measurement_Tterminate, CFG?.dStopTime.ToString(), t_Terminate * 1000, Measurement_Unit.time, Measurement_Unit_Prefix.milli));

                                            if (t_Terminate > 0.028)
                                            {
                                                III_StaticPrimAck.UpdateTestDesc("Measured T_terminate is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                                III_StaticPrimAck.UpdateTestResult(TestResult.FAIL);

                                            }
                                            else
                                            {
                                                III_StaticPrimAck.UpdateTestDesc("Measured T_terminate is " + t_Terminate.FormatTime(Units.MILLI) + " Limit is <=28 mS", -1);
                                                III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                            }
                                            // The SN packet's index and timing are mapped onto the
                                            // result, not the assertion's, since this branch has
                                            // no assertion.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(III_StaticPrimAck, Ng_Or_Sn.GlobalPktIndex, Ng_Or_Sn.dStartTime, CFG.dStopTime);
                                            qITest.AddTest(III_StaticPrimAck, true);
                                        }
                                        else
                                        {
                                            t_Terminate = 0;
                                            III_StaticPrimAck.UpdateTestDesc("Coil Voltage dropped < 200mV before transmitting illegal packet", -1);
                                            III_StaticPrimAck.UpdateTestResult(TestResult.PASS);
                                            qITest.AddTest(III_StaticPrimAck, true);
                                        }
                                    }
                                }
                                else
                                {
                                    // A detach phase that holds no SN packet is graded FAIL.
                                    III_StaticPrimAck.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms", -1);
                                    III_StaticPrimAck.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(III_StaticPrimAck, true);
                                }
                            }
                            else
                            {
                                // A missing detach phase is graded Undefined rather than FAIL,
                                // pointing the operator at the setup.
                                III_StaticPrimAck.UpdateTestDesc("BSUT unable to enter detach phase,Verify the setup and rerun", -1);
                                III_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                                qITest.AddTest(III_StaticPrimAck, true);
                            }
                        }
                    }
                    else
                    {
                        II_StaticPrimAck.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and re run.", -1);
                        II_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                        qITest.AddTest(II_StaticPrimAck, true);
                    }
                    // The order sub-result is added after the configuration and timing results
                    // whenever the full sequence matched.
                    qITest.AddTest(I_StaticPrimAck, true);
                }
                else
                {
                    // A sequence mismatch marks only the configuration sub-result Undefined; the
                    // order and timing sub-results are not added.
                    II_StaticPrimAck.UpdateTestResult(TestResult.Undefined);
                    II_StaticPrimAck.UpdateTestDesc("Tester unable to send sequence of packet, Verify the setup and rerun.", -1);
                    qITest.AddTest(II_StaticPrimAck, true);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, and any sub-results added before the throw
                // stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.MandatoryLogs, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return tempResult;
        }


        /// <summary>
        /// These are filled by ExecuteTestcase. The First and Last entries of each list are the
        /// random types shared by the payload, the expected order and the status list.
        /// </summary>
        private List<MsgType> randomProps = new List<MsgType>();
        private List<MsgType> randomReserved = new List<MsgType>();

        /// <summary>
        /// Builds seven status entries numbered 1 to 7 in send order: PCH, first proprietary, first
        /// reserved, PCH, last reserved, last proprietary, PCH. This is the expected sequence
        /// without the leading ID and the trailing PCH and CFG. It reads the random fields, so it
        /// must run after they are filled.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Msgs = new List<StatusMessageElement>();
            StatusMessageElement ID_StaticPrimAck = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1);
            ID_StaticPrimAck.strReceivedExpData = "Tester sent PCH packet.";
            ID_StaticPrimAck.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            Msgs.Add(ID_StaticPrimAck);
            StatusMessageElement randomProp_StaticPrimAck = new StatusMessageElement(randomProps.First(), false, 2);
            randomProp_StaticPrimAck.strReceivedExpData = $"Tester sent {randomProps.First()} packet.";
            randomProp_StaticPrimAck.strNotreceivedExpData = $"Tester yet to send {randomProps.First()} packet, please adjust the coil!";
            Msgs.Add(randomProp_StaticPrimAck);
            StatusMessageElement randomReserved_StaticPrimAck = new StatusMessageElement(randomReserved.First(), false, 3);
            randomReserved_StaticPrimAck.strReceivedExpData = $"Tester sent {randomReserved.First()} packet.";
            randomReserved_StaticPrimAck.strNotreceivedExpData = $"Tester yet to send {randomReserved.First()} packet, please adjust the coil!";
            Msgs.Add(randomReserved_StaticPrimAck);
            StatusMessageElement ID1_StaticPrimAck = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 4);
            ID1_StaticPrimAck.strReceivedExpData = "Tester sent PCH packet.";
            ID1_StaticPrimAck.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            Msgs.Add(ID1_StaticPrimAck);
            StatusMessageElement randomReserved_StaticPrimAck1 = new StatusMessageElement(randomReserved.Last(), false, 5);
            randomReserved_StaticPrimAck1.strReceivedExpData = $"Tester sent {randomReserved.Last()} packet.";
            randomReserved_StaticPrimAck1.strNotreceivedExpData = $"Tester yet to send {randomReserved.Last()} packet, please adjust the coil!";
            Msgs.Add(randomReserved_StaticPrimAck1);
            StatusMessageElement randomProp_StaticPrimAck1 = new StatusMessageElement(randomProps.Last(), false, 6);
            randomProp_StaticPrimAck1.strReceivedExpData = $"Tester sent {randomProps.Last()} packet.";
            randomProp_StaticPrimAck1.strNotreceivedExpData = $"Tester yet to send {randomProps.Last()} packet, please adjust the coil!";
            Msgs.Add(randomProp_StaticPrimAck1);
            StatusMessageElement ID2_StaticPrimAck = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 7);
            ID2_StaticPrimAck.strReceivedExpData = "Tester sent PCH packet.";
            ID2_StaticPrimAck.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            Msgs.Add(ID2_StaticPrimAck);
            StatusMessage AddStatusMsgs = new StatusMessage(Msgs, 1);
            return AddStatusMsgs;
        }

    }
}

/*
 * Runs a power-transmitter compliance case in which the tester sends two randomly chosen
 * proprietary packets and two randomly chosen reserved packets among hold-off packets, then
 * Configuration, and judges the transmitter's reaction. ExecuteTestcase picks the packets and
 * encodes each as header, length and payload bytes. When the case is selected, it drives the test
 * and stores the captured messages in a validation helper. ValidateTest then checks the captured
 * order against an expected list, verifies the Configuration packet and measures T_terminate from
 * the end of that packet against a 28 ms limit. The random packet lists are shared fields, so
 * ExecuteTestcase must run before ValidateTest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using PacketModuleLib;
using TelroTra;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002:iTestCase
    {
        /// <summary>
        /// Shared communication object, taken from GetTesterCommCfgObject in the constructor; every
        /// tester, helper and measurement call in this class goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured-message sets, one per run of the selected test; ValidateTest reads only the
        /// first entry, and an empty list makes the result inconclusive.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// The two proprietary packet types chosen in ExecuteTestcase; ValidateTest and
        /// AddStatusMsgs read First() and Last(), which throw on an empty list.
        /// </summary>
        private List<MsgType> randomProps = new List<MsgType>();
        /// <summary>
        /// The two reserved packet types chosen in ExecuteTestcase, used in the same First/Last
        /// positions as the proprietary ones.
        /// </summary>
        private List<MsgType> randomReserved = new List<MsgType>();

        /// <summary>
        /// Property to get and Set Test Case
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return this.testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return this._qivalidation; }
            set { _qivalidation = value; }
        }

        /// <summary>
        /// Gets the communication object from GetTesterCommCfgObject and starts with no captured
        /// results.
        /// </summary>
        public TD_8_2_16_TEST_PTX_CPX_CFG_S05_CNT_002()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        /// <summary>
        /// Starts the service for this test id, builds the packet stream, runs the test only when
        /// the case is selected, and stops the service before returning.
        /// </summary>
        public bool ExecuteTestcase()
        {
            bool bResult = false;
            this.ObjComm.Start_Service(testCase.TestId.ToString(), null);

            // Byte stream handed to the tester: for each packet, its header byte, then the payload
            // length as one byte, then the payload bytes returned by UpdatePayload.
            List<byte> compliance = new List<byte>();
            randomProps = ObjComm.objhelper.getRandomPropPacket(2);
            randomReserved = ObjComm.objhelper.getRandomReservedPacket(2);


            // Packets go in the order first proprietary, first reserved, last reserved, last
            // proprietary. The expected sequence in ValidateTest and the status list in
            // AddStatusMsgs use the same order.
            compliance.Add((byte)randomProps.First());
            compliance.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.First()).Count);
            compliance.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.First()));

            compliance.Add((byte)randomReserved.First());
            compliance.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()).Count);
            compliance.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()));

            compliance.Add((byte)randomReserved.Last());
            compliance.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()).Count);
            compliance.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()));

            compliance.Add((byte)randomProps.Last());
            compliance.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()).Count);
            compliance.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()));

            if (testCase.TestResultObject.m_IsSelected)
            {
                // Starts the section-8 PTx case with the compliance bytes, so the tester can place
                // them in its packet traffic.
                ObjComm.StartTestCase_V_1_3(16, CoilType.PTx, SectionID.SECTION_8, false, true, compliance, true, 4, true);
                // Asks for transmission to start, then for the WPC stop action, before waiting for
                // the captured traffic.
                ObjComm.Pol_UserInteractions(TestAction.START_XMIT, CoilType.PTx, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.WPC_Stop, CoilType.PTx, true, true, false);

                // Waits for the traffic, using the seven-step status list from AddStatusMsgs to
                // report which expected packets have arrived so far.
                ObjComm.waitforvalidMsgs(10, 240, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // This is the only place the helper list grows, so an unselected case leaves it
                // empty and ValidateTest reports inconclusive.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PRIMARY_COIL, CoilType.PTx));
            }
            this.ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return bResult;
        }

        /// <summary>
        /// Judges the first captured set through the overload below; with nothing captured it marks
        /// the whole case FAIL_INCONCLUSIVE instead.
        /// </summary>
        public bool ValidateTest()
        {
            bool bResult = false;
            if (qIvalidationhelpers.Count > 0)
            {
                bResult = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bResult;
        }

        /// <summary>
        /// Builds three sub-results: configuration check, T_terminate and packet order. It adds to
        /// qITest only the ones the captured data lets it decide. Any exception is logged, and
        /// results already added stay in qITest.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bResult = false;
            try

            {
                QITestResult result1 = new QITestResult("TD_8_2_16 : Verify configuration packet", 1);
                QITestResult result2 = new QITestResult("TD_8_2_16 : Measure T_terminate", 2);
                QITestResult result3 = new QITestResult("TD_8_2_16 : Verify the sequence of Packets", 3);
                double deViperD210 = 0;

                List<QIMsg> actalqIMsgs = new List<QIMsg>();
                List<MsgType> sortplNames = new List<MsgType>();
                // Full expected order: Identification, hold-off, first proprietary, first
                // reserved, hold-off, last reserved, last proprietary, two hold-offs, then
                // Configuration.
                var expsequence = new List<MsgType>()
                {
                    MsgType.Identification,
                    MsgType.Power_Control_Hold_off,
                    randomProps.First(),
                    randomReserved.First(),
                    MsgType.Power_Control_Hold_off,
                    randomReserved.Last(),
                    randomProps.Last(),
                    MsgType.Power_Control_Hold_off,
                    MsgType.Power_Control_Hold_off,
                    MsgType.Configuration
                };

                // The order check passes only when the helper returns exactly as many messages as
                // the expected list holds. A shorter match adds only an inconclusive result1 and
                // never adds result3.
                actalqIMsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, expsequence, out sortplNames, (int)0, false);
                if (actalqIMsgs.Count == expsequence.Count)
                {
                    result3.UpdateTestResult(TestResult.PASS);
                    result3.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-PCH/10-CFG");

                    // Takes the first Configuration message in the matched sequence; its start and
                    // stop times anchor every timing below.
                    QIMsg CFG = actalqIMsgs.Find(x => x.msgType == (MsgType.Configuration));
                    if (CFG != null)
                    {
                        ObjComm.objhelper.VerifyConfigurationPacket(result1, CFG, 0);
                        qITest.AddTest(result1);

                        // The detach phase is only used in the else branch below, when no
                        // negotiation assertion follows the Configuration packet.
                        QIPhaseControl detach = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Detach, 1, 3);
                        // Looks for the first firmware assertion of the negotiation-phase type
                        // that starts after the Configuration packet starts; its start time is the
                        // first candidate end point for T_terminate.
                        AppFrameWork.AssersionMsg test = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == (RTAssertionMsgType)(Phase_Type.Negotiation_phase) && x.dStartTime > CFG.dStartTime);
                        if (test != null)
                        {

                            // T_terminate is the assertion start minus the Configuration stop. For
                            // example, a stop at 1.500 s and an assertion at 1.520 s give 0.020 s,
                            // which passes. An assertion at 1.540 s gives 0.040 s and falls
                            // through to the voltage check.
                            deViperD210 = test.dStartTime - CFG.dStopTime;
                            if (deViperD210 <= 0.028)

                            {
                                result2.UpdateTestResult(TestResult.PASS);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(result2, test.GlobalPktIndex, test.dStartTime, CFG.dStopTime);
                                m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", test.dStartTime.ToString(), deViperD210.ToString(), Measurement_Unit.Second));
                                result2.UpdateTestDesc($"Measured T_terminate value is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                qITest.AddTest(result2);
                            }
                            else

                            {
                                // Over the limit, the rectified-voltage channel is read from the
                                // Configuration stop time: an average value, and a crossover time
                                // that replaces the assertion as the end point.
                                var val = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage,
                                    CFG.dStopTime, 1e-05);

                                double coilvoltagedrop = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)MeasurementChannels.Rectified_Voltage, CFG.dStopTime,
                                    0.2, 1);
                                // A positive average means voltage was still present, so the
                                // crossover-based T_terminate is recorded and judged against 0.028
                                // s.
                                if (val > 0)
                                {
                                    deViperD210 = coilvoltagedrop - CFG.dStopTime;
                                    // In this path the measurement is logged with the
                                    // Configuration stop time as its timestamp, while the pass
                                    // path above uses the assertion start.
                                    m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", CFG.dStopTime.ToString(), deViperD210.ToString(), Measurement_Unit.Second));

                                    if (deViperD210 > 0.028)
                                    {
                                        result2.UpdateTestDesc($"Measured T_terminate is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                        result2.UpdateTestResult(TestResult.FAIL_LIMIT);
                                    }
                                    else
                                    {
                                        result2.UpdateTestDesc($"Measured T_terminate is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                        result2.UpdateTestResult(TestResult.PASS);
                                    }
                                    // Index and timing mapping still refer to the assertion even
                                    // though the judged value came from the voltage crossover.
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(result2, test.GlobalPktIndex, test.dStartTime, CFG.dStopTime);
                                    qITest.AddTest(result2);
                                }

                                else

                                {
                                    // With no positive average voltage, the step passes, and
                                    // T_terminate is set to zero without adding a measurement
                                    // entry.
                                    deViperD210 = 0;
                                    result2.UpdateTestDesc($"Coil Voltage dropped < 200mV before transmitting illegal packet");
                                    result2.UpdateTestResult(TestResult.PASS);
                                    qITest.AddTest(result2);
                                }

                            }
                        }
                        else
                        {
                            // This runs when no NEGOTIATE assertion followed CFG. It searches for
                            // a CNT_RESP phase starting from the detach phase index. If
                            // GetExpectedQIphase found no detach phase, no CNT_RESP phase is
                            // searched for and cnt stays null.
                            QIPhaseControl cnt = detach == null ? null : ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CNT_RESP, detach.index, 1);

                            if (cnt != null)
                            {
                                // Inside the CNT_RESP phase, the first PTx error status packet
                                // serves as the end point for T_terminate in place of the
                                // assertion.
                                var interfrenceidlepkt = ObjComm.objhelper.GetExpectedPacketfromPhase(cnt, MsgType.PTx_Error_status, 1);

                                if (interfrenceidlepkt != null)
                                {
                                    // Same rule as the assertion path: the packet start minus the
                                    // Configuration stop must be at most 0.028 s to pass directly.
                                    deViperD210 = interfrenceidlepkt.dStartTime - CFG.dStopTime;
                                    if (deViperD210 <= 0.028)

                                    {
                                        result2.UpdateTestResult(TestResult.PASS);
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(result2, interfrenceidlepkt.GlobalPktIndex, interfrenceidlepkt.dStartTime, CFG.dStopTime);
                                        m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", interfrenceidlepkt.dStartTime.ToString(), deViperD210.ToString(), Measurement_Unit.Second));
                                        result2.UpdateTestDesc($"Measured T_terminate value is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                        qITest.AddTest(result2);
                                    }
                                    else

                                    {
                                        // The same voltage fallback as the assertion path,
                                        // anchored at the Configuration stop time.
                                        var val = FWAppObj.FWHost.RTDataManager.GetAverageValue((int)MeasurementChannels.Rectified_Voltage,
                                       CFG.dStopTime, 1e-05);

                                        double coilvoltagedrop = FWAppObj.FWHost.RTDataManager.GetpeaktoPeakCrossoverTime((int)MeasurementChannels.Rectified_Voltage, CFG.dStopTime,
                                            0.2, 1);
                                        if (val > 0)
                                        {
                                            deViperD210 = coilvoltagedrop - CFG.dStopTime;
                                            m_ObjComm.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj("T_terminate", CFG.dStopTime.ToString(), deViperD210.ToString(), Measurement_Unit.Second));

                                            if (deViperD210 > 0.028)
                                            {
                                                result2.UpdateTestDesc($"Measured T_terminate is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                                result2.UpdateTestResult(TestResult.FAIL_LIMIT);
                                            }
                                            else
                                            {
                                                result2.UpdateTestDesc($"Measured T_terminate is {StaticHelpers.FormatTime(deViperD210)} Limit is <=28 mS");
                                                result2.UpdateTestResult(TestResult.PASS);
                                            }
                                            // Mapping uses the error status packet's index and
                                            // start time, even when the judged value came from the
                                            // voltage crossover.
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(result2, interfrenceidlepkt.GlobalPktIndex, interfrenceidlepkt.dStartTime, CFG.dStopTime);
                                            qITest.AddTest(result2);
                                        }

                                        else

                                        {
                                            // No positive average voltage gives a pass with
                                            // T_terminate zero and no measurement entry, as in the
                                            // assertion path.
                                            deViperD210 = 0;
                                            result2.UpdateTestDesc($"Coil Voltage dropped < 200mV before transmitting illegal packet");
                                            result2.UpdateTestResult(TestResult.PASS);
                                            qITest.AddTest(result2);
                                        }
                                    }
                                }
                                else
                                {
                                    // A CNT_RESP phase with no error status packet is judged a
                                    // limit failure.
                                    result2.UpdateTestDesc($"BSUT failed to detach, Tterminate > 28ms");
                                    result2.UpdateTestResult(TestResult.FAIL_LIMIT);
                                    qITest.AddTest(result2);
                                }
                            }
                            else
                            {
                                // No CNT_RESP phase, or no detach phase to start the search from,
                                // makes T_terminate inconclusive rather than failed.
                                result2.UpdateTestDesc($"BSUT unable to enter detach phase,Verify the setup and rerun");
                                result2.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                                qITest.AddTest(result2);
                            }
                        }

                    }
                    else
                    {
                        // Without a Configuration message neither result1 nor result2 can be
                        // decided, so only result1 is added, as inconclusive.
                        result1.UpdateTestDesc($"Tester unable to send Configuration packet,Verify the setup and re run.");
                        result1.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                        qITest.AddTest(result1);
                    }
                    // The order result is added last whenever the sequence matched, after any
                    // configuration and timing results.
                    qITest.AddTest(result3);
                }
                else
                {
                    result1.UpdateTestResult(TestResult.FAIL_INCONCLUSIVE);
                    result1.UpdateTestDesc("Tester unable to send sequence of packet, Verify the setup and rerun.");
                    qITest.AddTest(result1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.General, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return bResult;
        }

        /// <summary>
        /// Builds the progress list shown while waiting for traffic. It has seven steps numbered 1
        /// to 7: hold-off, first proprietary, first reserved, hold-off, last reserved, last
        /// proprietary, hold-off. This mirrors the middle of the expected sequence, without
        /// Identification, the final hold-off or Configuration.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageList = new List<StatusMessageElement>();

            StatusMessageElement msgElement = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement.strReceivedExpData = "Tester sent PCH packet.";
            msgElement.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            statusMessageList.Add(msgElement);

            // Names the random packet types in both messages, so this must run after
            // ExecuteTestcase has filled randomProps and randomReserved.
            StatusMessageElement msgElement1 = new StatusMessageElement(randomProps.First(), false, 2, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement1.strReceivedExpData = $"Tester sent {randomProps.First()} packet.";
            msgElement1.strNotreceivedExpData = $"Tester yet to send {randomProps.First()} packet, please adjust the coil!";
            statusMessageList.Add(msgElement1);

            StatusMessageElement msgElement2 = new StatusMessageElement(randomReserved.First(), false, 3, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement2.strReceivedExpData = $"Tester sent {randomReserved.First()} packet.";
            msgElement2.strNotreceivedExpData = $"Tester yet to send {randomReserved.First()} packet, please adjust the coil!";
            statusMessageList.Add(msgElement2);

            StatusMessageElement msgElement3 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 4, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement3.strReceivedExpData = "Tester sent PCH packet.";
            msgElement3.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            statusMessageList.Add(msgElement3);

            StatusMessageElement msgElement4 = new StatusMessageElement(randomReserved.Last(), false, 5, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement4.strReceivedExpData = $"Tester sent {randomReserved.Last()} packet.";
            msgElement4.strNotreceivedExpData = $"Tester yet to send {randomReserved.Last()} packet, please adjust the coil!";
            statusMessageList.Add(msgElement4);

            StatusMessageElement msgElement5 = new StatusMessageElement(randomProps.Last(), false, 6, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement5.strReceivedExpData = $"Tester sent {randomProps.Last()} packet.";
            msgElement5.strNotreceivedExpData = $"Tester yet to send {randomProps.Last()} packet, please adjust the coil!";
            statusMessageList.Add(msgElement5);

            StatusMessageElement msgElement6 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 7, MsgDecodedEnum.VALUE_NOT_VERIFIED, null);
            msgElement6.strReceivedExpData = "Tester sent PCH packet.";
            msgElement6.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            statusMessageList.Add(msgElement6);

            return new StatusMessage(statusMessageList, 1);
        }
    }
}

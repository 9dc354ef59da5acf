/*
 * Runs and grades a power-transfer test of PLA handling. After the target load is confirmed,
 * QI_METAL assertions are searched for the expected received-power offset. Each PLA packet that
 * follows is then graded on the difference between an RMS voltage reading taken before it and one
 * taken after it. ExecuteTestcase drives the tester through the shared QI_TesterCommCfg object and
 * stores one capture, and ValidateTest must run after it and grades only the first capture through
 * ValidateSubtest. ValidateSubtest narrows the capture step by step; a missing step adds a single
 * Gray subtest and skips the rest, and exceptions are only logged.
 */
namespace QiDataModelTPR.MPP_Development.MPPTestCases.PowerTransferPhase
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;

    public class TD_1_10_4_5_MPP_PTX_CPX_POW_PLA_HANDLING_TC1 : iTestCase
    {

        /// <summary>
        /// Shared tester connection that the constructor fills from
        /// QI_TesterCommCfg.GetTesterCommCfgObject; every tester call and every obj_MPPhelper
        /// lookup goes through it.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Test case record that the caller must set before ExecuteTestcase; its TestId brackets
        /// the service session and its TestResultObject collects all subtests.
        /// </summary>
        private QiDataResultsModel.TestCaseDetails testObj = null;

        public QiDataResultsModel.TestCaseDetails testCase
        {
            get { return testObj; }
            set
            {
                testObj = value;
            }

        }

        /// <summary>
        /// Capture list that ExecuteTestcase appends one entry to per selected run; ValidateTest
        /// reads only index 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;


        public List<QIvalidationhelper> qIvalidationhelpers
        {
            get { return _qivalidation; }
            set { _qivalidation = value; }
        }

        public TD_1_10_4_5_MPP_PTX_CPX_POW_PLA_HANDLING_TC1()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject();
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            // Stays false on every path; results are reported only through
            // testCase.TestResultObject.
            bool bResult = false;

            // Start_Service and Stop_Service run even when the case is not selected, so the
            // session is always opened and closed.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected)
            {
                CoilType coilType = CoilType.A28;

                ObjComm.startTestCase_MPP((int)iTestCaseName.MPP_POW_PLA_HANDLING_TC1, coilType, MPP_TestCase_Phase.PowerTranferPhase);

				ObjComm.Pol_UserInteractions(TestAction.PlaceDevice_MPP, CoilType.A9);

                ObjComm.Pol_UserInteractions(TestAction.RemoveDevice_MPP, coilType);

                // Must finish before Getupdatedmsgs is read, so the helper holds the messages from
                // the place and remove steps.
                ObjComm.waitforvalidMsgs(10, 300, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, coilType));
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bResult;
        }

        public bool ValidateTest()
        {
            bool bResult = false;

            // With no capture, the case is Gray and the description asks for a rerun instead of
            // grading anything.
            if (qIvalidationhelpers.Count > 0)
            {
                ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Gray);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify setup and rerun.");
            }

            return bResult;
        }

        public bool ValidateSubtest(QiDataResultsModel.QITestResult testobj, QIvalidationhelper QiPktData)
        {
            bool bResult = false;
            // Subtests are created up front but added only on the path that reaches them. The PLA
            // checks add one extra result per PLA packet, all of them created inside the loop
            // below.
            QiDataResultsModel.QITestResult IdentificationPhase = new QiDataResultsModel.QITestResult("TD_1_10_4_5 : Verify Power Transfer Phase", (int)Subtest.Temp1);
            QiDataResultsModel.QITestResult TargetLoad = new QiDataResultsModel.QITestResult("TD_1_10_4_5 : Verify Target load", (int)Subtest.Temp2);
            QiDataResultsModel.QITestResult PLAPacket = new QiDataResultsModel.QITestResult("TD_1_10_4_5 : Verify PLA Packet", (int)Subtest.Temp3);
            QiDataResultsModel.QITestResult receivedPower = new QiDataResultsModel.QITestResult("TD_1_10_4_5 : Verify Preceived application after Control is stabilized", (int)Subtest.Temp5);


            try
            {

                // Looks up the power transfer phase that carries Load_ModulationMsg messages;
                // every later packet search except the one for the offset mapping is limited to
                // this phase's messages.
                QIPhaseControl pt_phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Load_ModulationMsg);

                if (pt_phase != null)
                {
                    // Takes the first load-ramp-completed assertion after the phase's first
                    // message. First() throws on an empty message list, and the catch only logs
                    // that.
                    AssersionMsg LoadRamp = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > pt_phase.qIMsgs.First().iMsgInd && x.msgType == PMCAssertionType.MPP_EVENT_LOAD_RAMP_COMPLETED);
                    if (LoadRamp != null)
                    {


                        // Takes the first QI_V_IDEAL assertion after the load ramp; the stable XCE
                        // packet and the target-load reading are taken relative to it.
                        AssersionMsg ce_stablePacket = QiPktData.FWassersionMsgs.Find(x => x.msgType == PMCAssertionType.QI_V_IDEAL && x.iMsgInd > LoadRamp.iMsgInd);


                        if (ce_stablePacket != null)
                        {
                            QIMsg ce_stablePacketPP = ObjComm.obj_MPPhelper.Get_XCEpkt_before_xcevIdealAssertion(pt_phase.qIMsgs, ce_stablePacket);
                            if (ce_stablePacketPP != null)
                            {
                                double voltage_RMS = 0, current_RMS = 0, power_RMS = 0, startTime_power_RMS = 0, voltage_STD_DV;
                                ObjComm.obj_MPPhelper.GetStableRectifiedValues_during_XCE(ce_stablePacketPP.dStartTime, out voltage_RMS, out current_RMS, out power_RMS, out startTime_power_RMS, out voltage_STD_DV);
                                double dMinPow, dMaxPow;
                                // Only dMinPow is compared. Stable power strictly above it passes,
                                // and a shortfall is Gray, so the PLA checks still run after a
                                // Gray target load.
                                ObjComm.obj_MPPhelper.GetMin_Max_PowerTolerance(10, 5, out dMinPow, out dMaxPow);
                                TargetLoad.UpdateTestResult(power_RMS > dMinPow ? TestResult.PASS : TestResult.Gray);

                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(TargetLoad, ce_stablePacketPP.GlobalPktIndex, startTime_power_RMS, startTime_power_RMS + voltage_STD_DV, (TargetLoad.TestResult == TestResult.PASS ? "Target load is reached" : "Target load is not reached") + " at " + StaticHelpers.FormatTime(startTime_power_RMS));
                                testobj.AddTest(TargetLoad);



                                List<AssersionMsg> MppFod = new List<AssersionMsg>();
                                // Uses the same search as ce_stablePacket, so it finds the same
                                // first QI_V_IDEAL after the load ramp; its start time bounds the
                                // QI_METAL search.
                                AssersionMsg xceIdeal = QiPktData.FWassersionMsgs.Find(x => x.iMsgInd > LoadRamp.iMsgInd && x.msgType == PMCAssertionType.QI_V_IDEAL);

                                if (xceIdeal != null)
                                {
                                    // Collects every QI_METAL assertion that starts after the
                                    // QI_V_IDEAL assertion; both the offset check and the PLA
                                    // packet search depend on this list.
                                    MppFod = QiPktData.FWassersionMsgs.FindAll(x => x.dStartTime > xceIdeal.dStartTime && x.msgType == PMCAssertionType.QI_METAL);
                                    List<QIMsg> PLAPackets = new List<QIMsg>();
                                    // PLA packets are counted only after the first QI_METAL
                                    // assertion; with no such assertion, the list stays empty and
                                    // the PLA subtest is Gray.
                                    if (MppFod.Count > 0)
                                        PLAPackets = pt_phase.qIMsgs.FindAll(x => x.dStartTime > MppFod.First().dStartTime && x.msgType == MsgTypeCMD.PLA_PACKET_CMD);

                                    double expectedOffsetValue = -669;
                                    // Matching is by exact double equality on offsetApplied, so
                                    // only an assertion carrying exactly -669 passes.
                                    AssersionMsg assersion = MppFod.Find(x => x.offsetApplied == expectedOffsetValue);
                                    if (MppFod.Count > 0)
                                    {
                                        // A QI_METAL assertion without the expected offset gives
                                        // Gray, not FAIL; receivedPower is added on every path
                                        // through this block.
                                        receivedPower.UpdateTestResult(assersion != null ? TestResult.PASS: TestResult.Gray);                                        
                                        if (assersion != null) {
                                            receivedPower.UpdateTestDesc(string.Format("TPR sent PLA Received power {0}mw offset, expected offset {1}mw", assersion.offsetApplied, expectedOffsetValue));
                                            // The mapping uses the first message from the whole
                                            // capture, not only from the power transfer phase,
                                            // that comes after the matching assertion; if none
                                            // exists, the result keeps its text but has no packet
                                            // mapping.
                                            QIMsg pkt = QiPktData.qIMsgs.Find(x => x.iMsgInd > assersion.iMsgInd);
                                            if (pkt != null)
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(receivedPower, pkt);
                                        }
                                        else
                                        {
                                            receivedPower.UpdateTestDesc(string.Format("TPR not applied {0} mw offset", expectedOffsetValue));
                                        }
                                    }
                                    else
                                    {
                                        receivedPower.UpdateTestResult(TestResult.Gray);
                                        receivedPower.UpdateTestDesc("TPR offset not applied after target load");

                                    }
                                    testobj.AddTest(receivedPower);

                                    // Each PLA packet gets its own numbered subtest, added whether
                                    // it passes, fails or stays Gray.
                                    if (PLAPackets.Count > 0)
                                    {


                                        double uro1Voltage = 0.0;
                                        double uro2Voltage = 0.0;
                                        QIMsg message = null;
                                        QiDataResultsModel.QITestResult roundAPLATest = null;
                                        int index = 0;

                                        // Every PLA packet after the metal assertion is graded.
                                        for (int i = 0; i < PLAPackets.Count; i++)
                                        {

                                            QIMsg plaPacket = PLAPackets[i];
                                            roundAPLATest = new QiDataResultsModel.QITestResult(string.Format("TD_1_10_4_5 : Verify Uro1-Uro2 for {0} PLA", (i + 1)), (int)Subtest.Temp4);

                                            // Uro1 is the latest UROPROCESSOR2_RMS_VALUE assertion
                                            // after index that ends no later than this PLA packet
                                            // starts.
                                            AssersionMsg rms1 = QiPktData.FWassersionMsgs.FindLast(x => x.iMsgInd > index && x.msgType == PMCAssertionType.UROPROCESSOR2_RMS_VALUE && x.dStopTime <= PLAPackets[i].dStartTime);

                                            if (rms1 != null)
                                            {

                                                uro1Voltage = rms1.rmsVoltage;
                                                // Looks up this PLA packet's response inside the
                                                // power transfer phase; the three branches below
                                                // handle a non-NAK response, a NAK, and no response.
                                                message = ObjComm.obj_MPPhelper.GetQImessageResponse(pt_phase.qIMsgs, plaPacket, MsgDecodedEnum.CommandResponsePkt);

                                                if (message != null && message.msgType != MsgTypeRESP.NAK_PACKET_RESP)
                                                {
                                                    index = message.iMsgInd;

                                                    // Finds the Uro2 reading after the PLA packet; 0.026
                                                    // is the delay after the packet's end time that the
                                                    // Gray text below reports.
                                                    AssersionMsg rms2packet2 = ObjComm.obj_MPPhelper.GetUroAssertions(QiPktData.allmgs, plaPacket, 0.026, 0.0005, false);
                                                    if (rms2packet2 != null)
                                                    {
                                                        uro2Voltage = rms2packet2.rmsVoltage;
                                                        uro2Voltage = System.Math.Round(uro2Voltage, 3);
                                                        // Uro2 is rounded to three decimals before the
                                                        // difference is rounded again. For example, Uro1
                                                        // 5000.2 and Uro2 5060.1 give 59.9, which passes; a
                                                        // difference of 100.0 still passes, and 100.001
                                                        // fails.
                                                        var deviation = System.Math.Round(System.Math.Abs(uro1Voltage - uro2Voltage), 3);
                                                        roundAPLATest.UpdateTestResult(deviation <= 100 ? TestResult.PASS : TestResult.FAIL);

                                                        // Zero is printed as "0" because the "##.###" format
                                                        // prints nothing for a zero value.
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(roundAPLATest, PLAPackets[i].GlobalPktIndex, rms1.dStopTime, rms2packet2.dStartTime, "Measured Uro1- Uro2is " + (deviation != 0 ? deviation.ToString("##.###") : "0") + "mV, Limit [≤ 100 mV(rms)].");
                                                        index = rms2packet2.iMsgInd;
                                                    }
                                                    else
                                                    {
                                                        roundAPLATest.UpdateTestDesc("RMS data was not found at " + StaticHelpers.FormatTime(plaPacket.dStopTime + 0.026) + " after NAK response packet");
                                                        roundAPLATest.UpdateTestResult(TestResult.Gray);
                                                    }
                                                }
                                                else if (message != null && message.msgType == MsgTypeRESP.NAK_PACKET_RESP)
                                                {
                                                    index = message.iMsgInd;
                                                    // A NAK response grades this packet Gray and maps it
                                                    // to the response message.
                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(roundAPLATest, message, "NAK response is not observed for PLA Packet at " + StaticHelpers.FormatTime(message.dStartTime));
                                                    roundAPLATest.UpdateTestResult(TestResult.Gray);
                                                }
                                                else if (message == null)
                                                {
                                                    // With no response at all, a subtest still PENDING
                                                    // is marked PASS and mapped with a null message.
                                                    if (roundAPLATest.TestResult == TestResult.PENDING)
                                                    {
                                                        roundAPLATest.UpdateTestResult(TestResult.PASS);
                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(roundAPLATest, message, "Response is not observed for PLA Packet at " + StaticHelpers.FormatTime(plaPacket.dStartTime));
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                // Without a Uro1 reading before the packet, no
                                                // response lookup is done and the packet is Gray.
                                                roundAPLATest.UpdateTestDesc("RMS data was not found before PLA packet");
                                                roundAPLATest.UpdateTestResult(TestResult.Gray);
                                            }

                                            testobj.AddTest(roundAPLATest);
                                            // Moves the search start to the current PLA packet so
                                            // the next packet's Uro1 reading cannot reuse an
                                            // earlier one.
                                            index = plaPacket.iMsgInd;

                                        }
                                    }
                                    else
                                    {
                                        // With no PLA packet after the first QI_METAL assertion,
                                        // the offset result above is kept and this Gray subtest is
                                        // added.
                                        PLAPacket.UpdateTestResult(TestResult.Gray);
                                        PLAPacket.UpdateTestDesc("PLA packet was not found after applying target load, Verify setup and rerun");
                                        testobj.AddTest(PLAPacket);
                                    }

                                }
                                else
                                {
                                    // This branch and the one after it report under the same PLA
                                    // subtest with the same text.
                                    PLAPacket.UpdateTestResult(TestResult.Gray);
                                    PLAPacket.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                    testobj.AddTest(PLAPacket);
                                }


                            }
                            else
                            {
                                PLAPacket.UpdateTestResult(TestResult.Gray);
                                PLAPacket.UpdateTestDesc("Power transfer not stabilized, Verify setup and rerun");
                                testobj.AddTest(PLAPacket);
                            }
                        }
                        else
                        {
                            // A missing QI_V_IDEAL after the load ramp is reported as a Gray
                            // target load, and nothing after it is checked.
                            TargetLoad.UpdateTestDesc("Load ramp not complete, verify setup and rerun");
                            TargetLoad.UpdateTestResult(TestResult.Gray);
                            testobj.AddTest(TargetLoad);
                        }


                    }
                    else
                    {
                        TargetLoad.UpdateTestResult(TestResult.Gray);
                        TargetLoad.UpdateTestDesc("Tester failed to apply Target load, Verify setup and rerun");
                        testobj.AddTest(TargetLoad);
                    }
                }
                else
                {
                    IdentificationPhase.UpdateTestResult(TestResult.Gray);
                    IdentificationPhase.UpdateTestDesc("BSUT failed to enter Power transfer phase in 360khz, verify setup and rerun");
                    testobj.AddTest(IdentificationPhase);
                }





            }
            catch (Exception ex)
            {
                // Exceptions from any lookup are logged with the test id. Subtests added before
                // the throw, including earlier PLA results, stay on testobj.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex.ToString());
            }

            return bResult;

        }
    }
}

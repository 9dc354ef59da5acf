using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Title: Power Transfer Phase Transitions; RP/4; Acceptable
    /// <para>Purpose</para>
    /// <para>The purpose of this test is to verify the behavior of the BSUT when receiving one RP/4 packet from the communication phase.</para>
    /// <para>Procedure</para>
    /// <para>1. Establish a valid communications channel that allows at least three data packets to be received by the BSUT and allows the BSUT to set Q-factor. 
    /// </para><para>2. Go directly to the Power Transfer phase from the communication phase by specifying one valid RP/4 data packet and a valid end power transfer packet.
    /// </para><para>3. Observe the messages sent by the BSUT for 100ms.</para>
    /// <para>Pass / Fail Criteria</para>
    /// <para>A BSUT I subjected to this test fails if:</para>
    /// <para>* It sends disallowed packet between selected communication packet and 2nd attempt or 3rd attempt packet.
    /// </para><para>* The time between the reception of consecutive RP packets exceeds 24.004 seconds.</para>
    /// <para>A BSUT passes this test otherwise.</para>
    /// </summary>
    class TEST_PTX_CPX_POW_S11_RP4_004 : TCExecutionAbstract
    {
        /// <summary>
        /// Method to execute test case actions.
        /// </summary>
        /// <returns></returns>

        public override bool ExecuteTestcase()
        {
            bool exeStatus = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Positional arguments select the script and spec version for the tester; this
                // case runs with no coil selected at start.
                ObjComm.StartTestCase_V_1_3(13, CoilType.NoCOIL,
                    SectionID._11_3, false, true, null, false, -1, true, 0, false, false, -1,QISpecVersion.V_1_3_3);
                //Introduce Calibrated PU
                ObjComm.Pol_UserInteractions(TestAction.TxCoilSwitch, CoilType.PriUT, true, true, false);
                //StartTC at user end,calclulate and send 8 sec packets
                ObjComm.Pol_UserInteractions(TestAction.TxPresent, CoilType.NoCOIL, true, true);
                //wait for 1,2,3 attempts response packets.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is taken only after the wait ends. ValidateTest reads only the first
                // helper, so one helper per run is expected.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._notSet,CoilType.NoCOIL));
            }
            // Runs whether or not the case was selected, so the service is always stopped once it
            // has been started.
            ObjComm.Stop_Service(testCase.TestId);
            return exeStatus;
        }
        /// <summary>
        /// Method to validate the test case actions.
        /// </summary>
        /// <returns></returns>

        public override bool ValidateTest()
        {
            bool valStatus = false;
            // An empty list means the case was not selected or nothing was captured; both are
            // reported as FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                valStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Re-applies the overall result that the sub-tests added during ValidateSubTest.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return valStatus;
        }
        /// <summary>
        /// Method to validate the sub tests of the test case actions.
        /// </summary>
        /// <param name="qITest">qITest is the object referenced from UI which consists of actual run test result</param>
        /// <param name="qIvalidationhelper">qIvalidationhelper is the object which consists of captured test message packets</param>
        /// <returns></returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool valStatus = false;
            try
            {
                QITestResult _qITest_PTX = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", 1);
                QITestResult _qITest_RP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP/4 packet", 2);
                QITestResult _qITest_TReceived = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T received for RP/4 packets", 3);
                // Returns null when no Power Transfer phase is found in the capture; the else
                // branch then reports FAIL.
                QIPhaseControl _qiphasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase);
                if (_qiphasecontrol != null)
                {
                    _qITest_PTX.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_qITest_PTX);
                    // Only 24-bit received-power packets are considered here. The decoded value
                    // then separates RP/0 from RP/4.
                    List<QIMsg> _RP4pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_qiphasecontrol.qIMsgs, MsgType.ReceivedPowerPacket_24bit);
                    List<QIMsg> _RP4Items = new List<QIMsg>();
                    foreach (QIMsg qIMsg in _RP4pkts)
                    {
                        //RP packet
                        QIMsgElement _Packt = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.ReceivedPowerBeaconPacket);
                        // An RP/0 marks this sub-test FAIL with its timing, but the loop goes on,
                        // so RP/4 packets after it are still collected.
                        if (_Packt.DecodedVal == 0)
                        {
                            _qITest_RP.UpdateTestResult(TestResult.FAIL);
                            _qITest_RP.UpdateTestDesc("RP/0 packet is observed at" + StaticHelpers.FormatTime(qIMsg.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, qIMsg.GlobalPktIndex, qIMsg.dStartTime, qIMsg.dStopTime);
                        }
                        else if (_Packt.DecodedVal == 4)
                        {
                            _RP4Items.Add(qIMsg);
                        }
                    }
                    // At least two RP/4 packets are needed to form one interval; n packets give
                    // n-1 interval results.
                    if (_RP4Items.Count > 1)
                    {
                        _qITest_RP.UpdateTestResult(TestResult.PASS);
                        _qITest_RP.UpdateTestDesc("tester sent " + _RP4Items.Count.ToString() + " RP/4 packets");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, _RP4Items.First().GlobalPktIndex,
                            _RP4Items.First().dStartTime, _RP4Items.First().dStopTime);
                        double tReceived = 0;
                        int iPktCount = 1;
                        QITestResult _qITest_RP4 = null;
                        for (int i = 0; i < _RP4Items.Count - 1; i++)
                        {
                            // The gap is measured start to start. For example, starts at 10.000 s
                            // and 34.002 s give 24.002 s.
                            tReceived = _RP4Items[i + 1].dStartTime - _RP4Items[i].dStartTime;
                            // Arguments are evaluated left to right, so the labels read "1 & 2",
                            // then "2 & 3", and so on.
                            _qITest_RP4 = new QITestResult(string.Format("{0} : Verify T received for RP/4 packets between {1} & {2}",
                                testCase.TestDetailsfromSpecVersion._testID, iPktCount, ++iPktCount),
                                3);
                            // Both bounds are exclusive. For example, 24.002 passes, while exactly
                            // 23.996 or 24.016 fails.
                            if (tReceived > 23.996 && tReceived < 24.016)
                            {
                                _qITest_RP4.UpdateTestResult(TestResult.PASS);
                                _qITest_RP4.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(_RP4Items[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(tReceived, Units.SECONDS));
                            }
                            else
                            {
                                _qITest_RP4.UpdateTestResult(TestResult.FAIL);
                                _qITest_RP4.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(_RP4Items[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(tReceived, Units.SECONDS));
                            }
                            // The marker spans from the end of packet i to the start of packet
                            // i+1, which is the gap being measured.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP4, _RP4Items[i].GlobalPktIndex, _RP4Items[i].dStopTime, _RP4Items[i + 1].dStartTime);
                            qITest.AddTest(_qITest_RP4);
                        }
                    }
                    else if (_RP4Items.Count == 1)
                    {
                        // With a single packet there is no interval to measure, so the timing
                        // sub-test is passed by default.
                        _qITest_RP.UpdateTestResult(TestResult.PASS);
                        _qITest_TReceived.UpdateTestResult(TestResult.PASS);
                        _qITest_TReceived.UpdateTestDesc("Unable to measure T received since only one RP packet is present");
                        _qITest_RP.UpdateTestDesc("Tester sent one RP4 data packet");
                        // The stop time is passed before the start time here, the reverse of the
                        // other calls.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_TReceived, _RP4Items.First().GlobalPktIndex,
                            _RP4Items.First().dStopTime, _RP4Items.First().dStartTime);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, _RP4Items.First().GlobalPktIndex,
                            _RP4Items.First().dStopTime, _RP4Items.First().dStartTime);
                        qITest.AddTest(_qITest_TReceived);
                    }
                    else
                    {
                        // No RP/4 at all leaves both sub-tests INCOMPLETE rather than FAIL.
                        _qITest_RP.UpdateTestResult(TestResult.INCOMPLETE);
                        _qITest_TReceived.UpdateTestResult(TestResult.INCOMPLETE);
                        _qITest_TReceived.UpdateTestDesc("Unable to measure T received since no RP packet is present");
                        _qITest_RP.UpdateTestDesc("Tester unable to send RP4 data packets.");
                        qITest.AddTest(_qITest_TReceived);
                    }
                    // Added last in every branch, so the RP result follows any interval results in
                    // the report.
                    qITest.AddTest(_qITest_RP);
                }
                else
                {
                    _qITest_PTX.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase..");
                    _qITest_PTX.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_qITest_PTX);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged. Sub-tests added before it stay in the result, and
                // false is returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.NONE, testCase.TestId.ToString() + "--> ValidateTest()" + ex?.ToString());
            }
            return valStatus;
        }

        /// <summary>
        /// Method to update the test case expected results.
        /// </summary>
        /// <returns></returns>
        public StatusMessage AddStatusMsgs()
        {
            // The two elements are the progress stages shown while waiting: communication first,
            // then a received-power packet.
            List<StatusMessageElement> Instructions = new List<StatusMessageElement>();
            StatusMessageElement _ele = new StatusMessageElement(MsgType.PowerControlPacket, false, 1, MsgDecodedEnum.Power_Class)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            Instructions.Add(_ele);
            // The trailing 4 restricts this stage to packets whose decoded value is 4.
            StatusMessageElement _ele1 = new StatusMessageElement(MsgType.ReceivedPowerPacket_24bit, false, 2, MsgDecodedEnum.ReceivedPowerBeaconPacket, 4)
            {
                strReceivedExpData = "Tester sent RP/4 data packet.",
                strNotreceivedExpData = "Tester yet to send RP/4 data packet, please adjust the coil!"
            };
            Instructions.Add(_ele1);

            // The count 2 matches the number of elements added above.
            return new StatusMessage(Instructions, 2);

        }
    }
}

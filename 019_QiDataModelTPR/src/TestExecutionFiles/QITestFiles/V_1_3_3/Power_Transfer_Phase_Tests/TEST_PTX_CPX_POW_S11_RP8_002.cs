using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    
	/// <summary>
    /// Title: Power Transfer Phase Transitions; RP/8; Acceptable
    /// <para>Purpose</para>
    /// <para>The purpose of this test is to verify the behavior of the BSUT when receiving one RP/8 packet from the communication phase.</para>
    /// <para>Procedure</para>
    /// <para>1. Establish a valid communications channel that allows at least three data packets to be received by the BSUT and allows the BSUT to set Q-factor. 
    /// </para><para>2. Go directly to the Power Transfer phase from the communication phase by specifying one valid RP/8 data packet and a valid end power transfer packet.
    /// </para><para>3. Observe the messages sent by the BSUT for 100ms.</para>
    /// <para>Pass / Fail Criteria</para>
    /// <para>A BSUT I subjected to this test fails if:</para>
    /// <para>* It sends disallowed packet between selected communication packet and 2nd attempt or 3rd attempt packet.
    /// </para><para>* The time between the reception of consecutive RP packets exceeds 7.977 seconds.</para>
    /// <para>A BSUT passes this test otherwise.</para>
    /// </summary>
    class TEST_PTX_CPX_POW_S11_RP8_002 : TCExecutionAbstract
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
                // Script 15 with the PriUT coil; the wait below is the one-minute delay.
                ObjComm.StartTestCase_V_1_3(15, CoilType.PriUT,
                    SectionID._11_3, false, true, null, false, -1, true, 0, false, false, -1, QISpecVersion.V_1_3_3);
                //Introduce Calibrated PU
                ObjComm.Pol_UserInteractions(TestAction.TxCoilSwitch, CoilType.PriUT, true, true, false);
                //StartTC at user end,calclulate and send 8 sec packets
                ObjComm.Pol_UserInteractions(TestAction.TxPresent, CoilType.PriUT, true, true);
                //wait for 1,2,3 attempts response packets.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // One capture per run; ValidateTest uses only the first helper.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._notSet, CoilType.PriUT));
            }
            // Runs whether or not the case was selected.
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
                QITestResult _qITest_RP = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify RP8 packet", 2);
                // The named argument limits the phase search to phases carrying
                // ReceivedPowerPacket messages.
                QIPhaseControl _qiphasecontrol = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, ExpectedmsginPhase: MsgType.ReceivedPowerPacket);
                if (_qiphasecontrol != null)
                {
                    _qITest_PTX.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(_qITest_PTX);
                    List<QIMsg> _RP8pkts = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(_qiphasecontrol.qIMsgs, MsgType.ReceivedPowerPacket);
                    // Only the description is set here. The result is set below, where some
                    // branches replace this text.
                    if (_RP8pkts?.Count == 0) _qITest_RP.UpdateTestDesc("Tester unable to send atleast 2 RP8 packet");
					else if (_RP8pkts?.Count == 1)
                    {
                        _qITest_RP.UpdateTestDesc("Tester sent " + _RP8pkts.Count.ToString() + " RP8 packet");

                    }
					else
                    {
                        _qITest_RP.UpdateTestDesc("Tester sent " + _RP8pkts.Count.ToString() + " RP8 packets");
                    }
                    // Two packets are the minimum for one interval, so passing here means only
                    // that the count is enough. Timing is judged per interval below.
                    if (_RP8pkts.Count >= 2)
                    {
                        _qITest_RP.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, _RP8pkts.First().GlobalPktIndex,
                            _RP8pkts.First().dStartTime, _RP8pkts.First().dStopTime);
                        qITest.AddTest(_qITest_RP);
                        double tReceived = 0;
                        int iPktCount = 1;
                        QITestResult _qITest_RP8 = null;
                        for (int i = 0; i < _RP8pkts.Count - 1; i++)
                        {
                            // The gap is measured start to start. For example, starts at 2.000 s
                            // and 9.967 s give 7.967 s, which passes.
                            tReceived = _RP8pkts[i + 1].dStartTime - _RP8pkts[i].dStartTime;
                            _qITest_RP8 = new QITestResult(string.Format("{0}: Verify T received for RP8 packets {1} & {2}",
                                testCase.TestDetailsfromSpecVersion._testID, iPktCount, ++iPktCount),
                                3);
                            // Both bounds are exclusive, so exactly 7.957 or 7.977 fails. The
                            // limits are repeated in the text for the report.
                            if (tReceived > 7.957 && tReceived < 7.977)
                            {
                                _qITest_RP8.UpdateTestResult(TestResult.PASS);
                                _qITest_RP8.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(_RP8pkts[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(tReceived, Units.SECONDS) + "Limits[7.957S ~ 7.977S]");
                            }
                            else
                            {
                                _qITest_RP8.UpdateTestResult(TestResult.FAIL);
                                _qITest_RP8.UpdateTestDesc("Measured T_received at " + StaticHelpers.FormatTime(_RP8pkts[i].dStartTime, Units.SECONDS) + " is " + StaticHelpers.FormatTime(tReceived, Units.SECONDS) + "Limits[7.957S ~ 7.977S]");
                            }
                            // This marker spans from the start of packet i to the stop of packet
                            // i+1, wider than the RP/4 case, which marks only the gap.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP8, _RP8pkts[i].GlobalPktIndex, _RP8pkts[i].dStartTime, _RP8pkts[i + 1].dStopTime);
                            qITest.AddTest(_qITest_RP8);
                        }
                    }
                    else if (_RP8pkts.Count == 1)
                    {
                        // A single packet cannot give an interval, so the result is INCOMPLETE
                        // rather than FAIL.
                        _qITest_RP.UpdateTestResult(TestResult.INCOMPLETE);
                        _qITest_RP.UpdateTestDesc("Tester failed to send second RP/8 packet.");
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_qITest_RP, _RP8pkts.First().GlobalPktIndex,
                            _RP8pkts.First().dStartTime, _RP8pkts.First().dStopTime);
                        qITest.AddTest(_qITest_RP);
                    }
					else
                    {
                        // No RP packets in the phase is reported as FAIL here, while the PTX
                        // sub-test above has already passed.
                        _qITest_RP.UpdateTestResult(TestResult.FAIL);
                        _qITest_RP.UpdateTestDesc("Unable to measure Treceived between consecutive RP8 packets.");
                        qITest.AddTest(_qITest_RP);
                    }

                }
                else
                {
                    // A null phase means no matching Power Transfer phase was found, and it is
                    // reported as FAIL.
                    _qITest_PTX.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast two RP8 data packets..");
                    _qITest_PTX.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(_qITest_PTX);
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged; sub-tests already added are kept.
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
            List<StatusMessageElement> Instructions = new List<StatusMessageElement>();
            StatusMessageElement _ele = new StatusMessageElement(MsgType.PowerControlPacket, false, 1, MsgDecodedEnum.Power_Class)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };
            Instructions.Add(_ele);
            // No decoded-value filter is given, so any ReceivedPowerPacket completes this stage.
            StatusMessageElement _ele1 = new StatusMessageElement(MsgType.ReceivedPowerPacket, false, 2, MsgDecodedEnum.Power_Class)
            {
                strReceivedExpData = "Tester sent RP8 data packet.",
                strNotreceivedExpData = "Tester yet to send RP8 data packet, please adjust the coil!"
            };
            Instructions.Add(_ele1);
            StatusMessage _msgs = new StatusMessage(Instructions, 2);

            return _msgs;
        }
    }
}

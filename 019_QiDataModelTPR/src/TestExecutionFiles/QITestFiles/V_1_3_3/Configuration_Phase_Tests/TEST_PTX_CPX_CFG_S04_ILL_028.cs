/*
 * Runs and checks one configuration-phase test that injects an ADT/7e packet on the primary coil
 * at 18 dBm. ExecuteTestcase builds the injected bytes, with the host2powerTx_ADTo type byte first
 * and the UpdatePayload bytes after it, then starts the capture, walks the operator through coil
 * placement, waits for the packet and stores the captured messages in qIvalidationhelpers.
 * ValidateTest must run after ExecuteTestcase because it reads the first stored helper.
 * ValidateSubTest finds the packet in the identification and configuration phase and measures
 * T_terminate from the first idle rising edge after the packet's start. AddStatusMsgs supplies the
 * wait condition and its operator texts.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_028 : TCExecutionAbstract
    {
        /// <summary>
        /// Replaced on every selected run by the bytes UpdatePayload returns for the ADTo message.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Start_Service runs before the selection check, and Stop_Service runs after it in
            // both cases, so the service is started and stopped even when the test is not
            // selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, RDC_Version_Comp.ver_1_3_3);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.host2powerTx_ADTo);

                // The message type, cast to one byte, leads the list so the payload bytes follow
                // it in the injected sequence.
                List<byte> injectedData = new List<byte>
                {
                    (byte)MsgType.host2powerTx_ADTo
                };
                injectedData.AddRange(payload);
                // Starts the run at 18 dBm on the primary coil in the Configuration_Real_Power
                // section and passes injectedData in as the data to inject; the other flags and
                // numbers are forwarded unchanged.
                ObjComm.StartTestCase_V_1_3((int)CoilTxPower.dBm_18, CoilType.PrimaryCoil, SectionID.Configuration_Real_Power,
                    false, true, injectedData, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);

                // The two prompts run in order: first coil present, then coil present OK.
                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresnt, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresntOK, CoilType.PrimaryCoil);

                // Waits on the single-packet condition from AddStatusMsgs, with 10 and the
                // one-minute delay as its limits, before the captured messages are read.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Added only when the test is selected, so an unselected run leaves the list empty
                // and ValidateTest takes its else branch.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.PrimaryCoil));
            }

            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return retVal;
        }

        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is checked; ValidateSubTest adds its sub-results to
                // TestResultObject.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No helper means ExecuteTestcase captured nothing, so the result is set to N_T
                // with a setup hint.
                testCase.TestResultObject.UpdateTestResult(TestResult.N_T);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }


        /// <summary>
        /// Adds up to two sub-results to qITest: the packet check numbered 1 and the T_terminate
        /// measurement numbered 2. Any exception is logged, and sub-results already added stay in
        /// qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                //Check the tester is not responding to the illegal packet
                QITestResult Rxed_Pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADT/7e packet", 1);

                // Added to qITest only when the ADT packet is found.
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure T_terminate", 2);

                // When no matching phase is returned, the else branch below checks termination
                // through ValidateIllegalPacketsTermination instead.
                QIPhaseControl ExpectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, default(MsgType));

                if (ExpectedQIphase != null)
                {
                    // Takes the first ADTo packet in the phase; a null result means the injection
                    // was not seen.
                    QIMsg Packet_rxed = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase, MsgType.host2powerTx_ADTo, 1);
                    if (Packet_rxed != null)
                    {
                        // Links the sub-result to the packet's global index and start and stop
                        // times, so the report can point at that packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Rxed_Pkt_Test, Packet_rxed.GlobalPktIndex, Packet_rxed.dStartTime, Packet_rxed.dStopTime);
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.S_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester sent ADT/7e data packet at " + StaticHelpers.FormatTime(Packet_rxed.dStartTime, Units.mS));
                        qITest.AddTest(Rxed_Pkt_Test, true);

                        //Get the Tterminate, even if there is ping, take that as reference for time measurement
                        AssersionMsg Ping_pkt = qIvalidationhelper.FWassersionMsgs.Find(
                            x => x.msgType == MsgType.FSK_IdleRising && x.dStartTime > Packet_rxed.dStartTime);
                        // Find returns the first matching firmware assertion in list order, later
                        // than the packet's start time, or null.
                        if (Ping_pkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // With no firmware idle edge, the decoded messages are searched for
                            // the first FSK_Idle_ND_RISING after the packet.
                            QIMsg ND_Ping_pkt = qIvalidationhelper.qIMsgs.Find(
                            x => x.msgType == MsgType.FSK_Idle_ND_RISING && x.dStartTime > Packet_rxed.dStartTime);

                            if (ND_Ping_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Tterminate, ND_Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Neither edge was found after the packet, so T_terminate is
                                // failed.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.F_T);
                            }
                        }
                        // Reached from all three branches above, so the T_terminate sub-result is
                        // always added once the packet is found.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        // The packet was not captured: N_T rather than a fail, and no T_terminate
                        // sub-result is added.
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.N_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester unable to send ADT/7e packet,Verify the setup and rerun");
                        qITest.AddTest(Rxed_Pkt_Test, true);
                    }
                }
                else
                {
                    // The expected length of the ADTo message is passed for the fallback check.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Rxed_Pkt_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.host2powerTx_ADTo));
                    qITest.AddTest(Rxed_Pkt_Test, true);
                }
            }
            catch (Exception err)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Critical, testCase.TestId + " --> ValidateTest()" + err);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the condition that waitforvalidMsgs waits on: one element for the ADTo packet,
        /// built with false, a count of 1 and Don_tCare decoding. The two texts are shown when the
        /// packet is received and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.host2powerTx_ADTo,
                false, 1, MsgDecodedEnum.Don_tCare);

            statusMessageElement1.strReceivedExpData = "Tester sent ADT/7e data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";

            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}

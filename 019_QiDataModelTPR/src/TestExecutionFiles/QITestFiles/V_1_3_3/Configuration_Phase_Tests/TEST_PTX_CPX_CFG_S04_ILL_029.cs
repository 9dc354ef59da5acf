/*
 * Runs and checks a configuration-phase test that injects an ADT/7o packet on the primary coil at
 * 18 dBm. ExecuteTestcase places the host2powerTx_ADToN type byte ahead of the UpdatePayload
 * bytes, starts the capture, runs the coil prompts, waits for the packet and keeps the captured
 * messages in qIvalidationhelpers. ValidateTest depends on that stored helper and must follow
 * ExecuteTestcase. ValidateSubTest locates the packet in the identification and configuration
 * phase and times T_terminate from the first idle rising edge seen after it. AddStatusMsgs defines
 * what the wait looks for and the texts shown to the operator.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S04_ILL_029 : TCExecutionAbstract
    {
        /// <summary>
        /// Overwritten on each selected run with the ADToN payload from UpdatePayload.
        /// </summary>
        List<byte> payload = new List<byte>();

        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Stop_Service at the end is reached whether or not the test is selected, so the two
            // calls stay paired.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, RDC_Version_Comp.ver_1_3_3);

            if (testCase.TestResultObject.m_IsSelected)
            {
                payload = ObjComm.objhelper.UpdatePayload((int)MsgType.host2powerTx_ADToN);

                // The type byte comes first and the payload is appended after it.
                List<byte> injectedData = new List<byte>
                {
                    (byte)MsgType.host2powerTx_ADToN
                };
                injectedData.AddRange(payload);
                // Uses 18 dBm, the primary coil and the Configuration_Real_Power section, and
                // hands over injectedData as the bytes to inject; the remaining arguments are
                // passed through as written.
                ObjComm.StartTestCase_V_1_3((int)CoilTxPower.dBm_18, CoilType.PrimaryCoil, SectionID.Configuration_Real_Power,
                    false, true, injectedData, false, -1, true, 0, false, false, -1, QISpecVersion.v1_3_3);

                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresnt, CoilType.PrimaryCoil);
                ObjComm.Pol_UserInteractions(TestAction.QiCoilPresntOK, CoilType.PrimaryCoil);

                // Blocks until the AddStatusMsgs condition is met or the limits given by 10 and
                // the one-minute delay are reached.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // Only a selected run stores a helper; otherwise the list stays empty.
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
                // Only index 0 is validated, and its sub-results go into TestResultObject.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // An empty list marks the whole test N_T and asks for the setup to be checked.
                testCase.TestResultObject.UpdateTestResult(TestResult.N_T);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }

        /// <summary>
        /// Builds the packet check (1) and the T_terminate measurement (2). An exception is logged
        /// as Critical, and whatever was added to qITest before it remains.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retVal = false;
            try
            {
                //Check the tester is not responding to the illegal packet
                QITestResult Rxed_Pkt_Test = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADT/7o packet", 1);

                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure T_terminate", 2);

                // A null phase sends validation to the length-based termination check in the outer
                // else branch.
                QIPhaseControl ExpectedQIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase, 0, 1, default(MsgType));

                if (ExpectedQIphase != null)
                {
                    // Looks up the first ADToN packet within the phase.
                    QIMsg Packet_rxed = ObjComm.objhelper.GetExpectedPacketfromPhase(ExpectedQIphase, MsgType.host2powerTx_ADToN, 1);
                    if (Packet_rxed != null)
                    {
                        // Stores the packet's global index and timing on the sub-result.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Rxed_Pkt_Test, Packet_rxed.GlobalPktIndex, Packet_rxed.dStartTime, Packet_rxed.dStopTime);
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.S_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester sent ADT/7o data packet at " + StaticHelpers.FormatTime(Packet_rxed.dStartTime, Units.mS));
                        qITest.AddTest(Rxed_Pkt_Test, true);

                        //Get the Tterminate, even if there is ping, take that as reference for time measurement
                        AssersionMsg Ping_pkt = qIvalidationhelper.FWassersionMsgs.Find(
                            x => x.msgType == MsgType.FSK_IdleRising && x.dStartTime > Packet_rxed.dStartTime);
                        // The firmware FSK_IdleRising edge is preferred. The match must start
                        // strictly after the packet, and Find gives the earliest such entry in
                        // list order.
                        if (Ping_pkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback search in the decoded messages for the first ND rising idle
                            // edge after the packet.
                            QIMsg ND_Ping_pkt = qIvalidationhelper.qIMsgs.Find(
                            x => x.msgType == MsgType.FSK_Idle_ND_RISING && x.dStartTime > Packet_rxed.dStartTime);

                            if (ND_Ping_pkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Tterminate, ND_Ping_pkt, Packet_rxed, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // No idle edge of either kind follows the packet, so the
                                // measurement fails.
                                Tterminate.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Tterminate.UpdateTestResult(TestResult.F_T);
                            }
                        }
                        // T_terminate is added whichever of the three outcomes above occurred.
                        qITest.AddTest(Tterminate, true);
                    }
                    else
                    {
                        // Missing packet gives N_T for the packet check, and T_terminate is not
                        // reported.
                        Rxed_Pkt_Test.UpdateTestResult(TestResult.N_T);
                        Rxed_Pkt_Test.UpdateTestDesc("Tester unable to send ADT/7o packet,Verify the setup and rerun");
                        qITest.AddTest(Rxed_Pkt_Test, true);
                    }
                }
                else
                {
                    // The ADToN message length from EnumHelper is passed to the fallback check.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Rxed_Pkt_Test, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.host2powerTx_ADToN));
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
        /// One status element for the ADToN packet, built with false, 1 and Don_tCare, and a
        /// StatusMessage with a count of 1. The strings are the operator messages for received and
        /// not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement statusMessageElement1 = new StatusMessageElement(MsgType.host2powerTx_ADToN,
                false, 1, MsgDecodedEnum.Don_tCare);

            statusMessageElement1.strReceivedExpData = "Tester sent ADT/7o data packet.";
            statusMessageElement1.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";

            statusMessageElements.Add(statusMessageElement1);
            return new StatusMessage(statusMessageElements, 1);
        }
    }
}

/*
 * Runs one configuration-phase test in which the tester injects a Received Power packet, then
 * grades the captured trace. ExecuteTestcase starts the service, takes the injection bytes from
 * the test's enum entry, starts the test in the PTx negotiation state with a flat medium-power
 * coil, prompts the user to place and power the coil, waits for messages and stores the capture as
 * a QIvalidationhelper. ValidateTest passes the first stored helper to ValidateSubTest.
 * ValidateSubTest finds the Identification packet and the Received Power packet after it, then
 * records up to three stages: the packet's value, the Identification check and the termination
 * timing.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_021: TCExecutionAbstract
    {
        /// <summary>
        /// No preparation is done before execution.
        /// </summary>
        public override void PreExecutionCheck()
        {
            
        }

        /// <summary>
        /// Always lets validation proceed.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }
        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service bracket the whole body, keyed by the test id, and
            // both run whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            // Only a selected test drives the tester and captures messages; otherwise this method
            // adds nothing to qIvalidationhelpers.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Inject = new List<byte>();
                // The injected bytes come whole from the per-test enum entry, not from a header
                // byte plus payload built here.
                Inject = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.TEST_PTX_CPX_CFG_S03_ILL_021);
                // The injection list is handed over when the test starts, so it is in place before
                // the user places and powers the coil.
                ObjComm.StartTestCase_V_1_3((int)WPC_States.PTx_NEGOTIATION, CoilType.Flat_Medium_Power_Coil, SectionID.Annex_C4_4_3, false, true, Inject, false, -1, SubtestIndex: -1, QISpecVersion: QISpecVersion.V_1_3);
                // The coil is placed before it is turned on, with the same coil type the test was
                // started with.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Flat_Medium_Power_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TurnON, CoilType.Flat_Medium_Power_Coil, true, true);
                // Waits up to the one-minute limit while AddStatusMsgs tells the user whether the
                // RP packet has been seen; the messages are then snapshotted into one helper.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return result;
        }

        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated, even if several were stored.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Rewrites the overall result with its own current value after ValidateSubTest has
                // added the stage results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // With no capture the test is NA, not FAIL.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {
                // All three stage results are created up front, but each is added to qITest only
                // on a branch that fills it.
                QITestResult TestResult_Stage1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Received Power packet", 1);
                QITestResult TestResult_Stage2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult TestResult_Stage3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                List<QIMsg> QIPackets = new List<QIMsg>();
                // Search pattern for the helper: Power Control Hold, Identification, then the
                // Received Power packet.
                List<MsgType> Pkts = new List<MsgType> { MsgType.PowerControlHold, MsgType.Identification, MsgType.ReceivedPowerPacket };
                // Each inner list is one run of those packet types found in the captured messages.
                List<List<QIMsg>> qIMsgssequence = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, Pkts);
                QIMsg iden_packet = null;
                if (qIMsgssequence.Count > 0)
                {
                    // The first run that contains an Identification packet is kept, and only its
                    // packets are searched for the injected packet.
                    foreach (List<QIMsg> qIMsgs in qIMsgssequence)
                    {
                        iden_packet = qIMsgs.Find(x => x.msgType == MsgType.Identification);
                        if (iden_packet != null)
                        {
                            QIPackets.AddRange(qIMsgs);
                            break;
                        }
                    }

                    // The Received Power packet must start after that Identification packet, so
                    // one sent earlier in the run is ignored.
                    QIMsg Illegal_pkt = QIPackets.Find(x => x.msgType == MsgType.ReceivedPowerPacket && x.dStartTime > iden_packet.dStartTime);
                    if (Illegal_pkt != null)
                    {
                        // Ties stage 1 to the packet's global index and its start and stop times
                        // in the trace.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult_Stage1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        QIMsgElement PowerControlHold_Payload = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.DetectedCurrentFieldOutSideQi);
                        // Only a value of 0x7463 in the DetectedCurrentFieldOutSideQi element
                        // gives PASS; any other value marks stage 1 NA rather than FAIL.
                        if (PowerControlHold_Payload.ParamValue == 0x7463)
                        {
                            TestResult_Stage1.UpdateTestResult(TestResult.PASS);
                            TestResult_Stage1.UpdateTestDesc("Tester sent RP data packet with estimated received power value as 0x" + PowerControlHold_Payload.ParamValue.ToString("X") + "at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSecs));
                            qITest.AddTest(TestResult_Stage1);
                        }
                        else
                        {
                            TestResult_Stage1.UpdateTestResult(TestResult.NA);
                            TestResult_Stage1.UpdateTestDesc("Tester sent RP data packet with estimated received power value as 0x" + PowerControlHold_Payload.ParamValue.ToString("X"));
                            qITest.AddTest(TestResult_Stage1);
                        }

                        // Stage 2 checks the Identification packet from the chosen run.
                        ObjComm.objhelper.VerifyIdentificationPacket(TestResult_Stage2, iden_packet);
                        qITest.AddTest(TestResult_Stage2);

                        // T_terminate is measured from the first FWRemovalVoltageCoilCurrent
                        // assertion after the injected packet when one exists.
                        AssersionMsg NextStatePkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWRemovalVoltageCoilCurrent && x.dStartTime > Illegal_pkt.dStartTime);

                        if (NextStatePkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TestResult_Stage3, NextStatePkt, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: the first End_Power_Transfer after the injected packet,
                            // searched across the whole capture rather than the chosen run.
                            QIMsg nextStatePkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                            if (nextStatePkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TestResult_Stage3, nextStatePkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event after the packet, stage 3 fails; the 28 ms in
                                // the text is fixed wording, not a measured value.
                                TestResult_Stage3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TestResult_Stage3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TestResult_Stage3);
                    }
                    else
                    {
                        // A run was found but held no RP packet after Identification, so stage 1
                        // is NA and stages 2 and 3 are never added.
                        TestResult_Stage1.UpdateTestResult(TestResult.NA);
                        TestResult_Stage1.UpdateTestDesc("Tester unable to send RP packet, Verify the setup and rerun");
                        qITest.AddTest(TestResult_Stage1);
                    }
                }
                else
                {
                    // With no matching run at all, stage 1 is delegated to
                    // ValidateIllegalPacketsTermination, given the Received Power packet length
                    // from the enum.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestResult_Stage1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.ReceivedPowerPacket));
                    qITest.AddTest(TestResult_Stage1);
                }
            }
            catch (Exception Ex)
            {
                // Exceptions are only logged with the test id; stages added before the throw stay
                // in qITest and the method still returns result.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex);
            }
            return result;

        }

        /// <summary>
        /// Builds the waiting-screen status: one element for the Received Power packet, with text
        /// for seen and not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> InitialStatusElements = new List<StatusMessageElement> {
                new StatusMessageElement(MsgType.ReceivedPowerPacket)
                {
                    strReceivedExpData = "Tester sent RP data packet.",
                    strNotreceivedExpData = "Tester yet to send RP data packet, please adjust the coil!"
                }
            };
            return new StatusMessage(InitialStatusElements);
        }
    }
}

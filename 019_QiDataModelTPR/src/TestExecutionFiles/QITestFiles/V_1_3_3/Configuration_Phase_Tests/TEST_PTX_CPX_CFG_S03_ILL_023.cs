/*
 * Runs one configuration-phase test in which the tester injects an additional-data packet of type
 * ChgCapLim_18, shown to the user as ADT/3o, then grades the capture. ExecuteTestcase builds the
 * injection from the first byte 0x37 and a payload from UpdatePayload, starts the test in PTx
 * negotiation with a flat medium-power coil, prompts the user to place and power the coil, waits
 * for messages and stores them in one QIvalidationhelper. ValidateTest hands the first helper to
 * ValidateSubTest. ValidateSubTest locates the Identification packet and the ADT packet after it,
 * and records presence, Identification and T_terminate stages.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_023 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the payload bytes built during execution; it is used only within ExecuteTestcase.
        /// </summary>
        List<byte> payload = new List<byte>();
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
            // The service is started and stopped around the body, by test id, even when the test
            // is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // UpdatePayload(55) gives the bytes after the first byte; the injection is 0x37
                // followed by that payload.
                payload = ObjComm.objhelper.UpdatePayload(55);
                List<byte> Inject = new List<byte>() { 0x37 };
                Inject.AddRange(payload);
                // The injection is handed over at test start, before the user places and powers
                // the coil.
                ObjComm.StartTestCase_V_1_3((int)WPC_States.PTx_NEGOTIATION, CoilType.Flat_Medium_Power_Coil, SectionID.Annex_C4_4_3, false, true, Inject, false, -1, SubtestIndex: -1, QISpecVersion: QISpecVersion.V_1_3);
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.Flat_Medium_Power_Coil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.TurnON, CoilType.Flat_Medium_Power_Coil, true, true);
                // Waits up to the one-minute limit with ADT/3o status text, then snapshots the
                // messages into one helper.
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
                // Only the first stored helper is validated.
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Rewrites the overall result with its own current value once the stage results
                // are in.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture leaves the whole test NA with a setup hint.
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
                QITestResult TestResult_Stage1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o packet", 1);
                QITestResult TestResult_Stage2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult TestResult_Stage3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                List<QIMsg> QIPackets = new List<QIMsg>();
                // Search pattern: Power Control Hold, Identification, then the ChgCapLim_18
                // packet.
                List<MsgType> Pkts = new List<MsgType> { MsgType.PowerControlHold, MsgType.Identification, MsgType.AdditionalData_ChgCapLim_18 };
                List<List<QIMsg>> qIMsgssequence = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, Pkts);
                QIMsg iden_packet = null;
                if (qIMsgssequence.Count > 0)
                {
                    // Keeps the first run containing an Identification packet; only its packets
                    // are searched below.
                    foreach (List<QIMsg> qIMsgs in qIMsgssequence)
                    {
                        iden_packet = qIMsgs.Find(x => x.msgType == MsgType.Identification);
                        if (iden_packet != null)
                        {
                            QIPackets.AddRange(qIMsgs);
                            break;
                        }
                    }

                    // The ADT packet counts only if it starts after that Identification packet.
                    QIMsg Illegal_pkt = QIPackets.Find(x => x.msgType == MsgType.AdditionalData_ChgCapLim_18 && x.dStartTime > iden_packet.dStartTime);

                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(TestResult_Stage1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        // Stage 1 passes on the packet being present; no payload value is checked.
                        TestResult_Stage1.UpdateTestResult(TestResult.PASS);
                        TestResult_Stage1.UpdateTestDesc("Tester sent ADT/3o data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MilliSecs));
                        qITest.AddTest(TestResult_Stage1);

                        // Stage 2 checks the Identification packet from the chosen run.
                        ObjComm.objhelper.VerifyIdentificationPacket(TestResult_Stage2, iden_packet);
                        qITest.AddTest(TestResult_Stage2);

                        // T_terminate comes from the first FWRemovalVoltageCoilCurrent assertion
                        // after the ADT packet when present.
                        AssersionMsg NextStatePkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FWRemovalVoltageCoilCurrent && x.dStartTime > Illegal_pkt.dStartTime);

                        if (NextStatePkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(TestResult_Stage3, NextStatePkt, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Fallback: first End_Power_Transfer after the packet, searched across
                            // the whole capture.
                            QIMsg nextStatePkt = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.End_Power_Transfer && x.dStartTime > Illegal_pkt.dStartTime);
                            if (nextStatePkt != null)
                            {
                                ObjComm.objhelper.GetT_terminate(TestResult_Stage3, nextStatePkt, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither event, stage 3 fails with fixed text, not a
                                // measured time.
                                TestResult_Stage3.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                TestResult_Stage3.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(TestResult_Stage3);
                    }
                    else
                    {
                        // No ADT packet after Identification in the chosen run: only stage 1 is
                        // added, as NA.
                        TestResult_Stage1.UpdateTestResult(TestResult.NA);
                        TestResult_Stage1.UpdateTestDesc("Tester unable to send ADT/3o packet, Verify the setup and rerun");
                        qITest.AddTest(TestResult_Stage1);
                    }

                }
                else
                {
                    // With no matching run, stage 1 is delegated to
                    // ValidateIllegalPacketsTermination using the ChgCapLim_18 length from the
                    // enum.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(TestResult_Stage1, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.AdditionalData_ChgCapLim_18));
                    qITest.AddTest(TestResult_Stage1);
                }

            }
            catch (Exception Ex)
            {
                // Exceptions are logged with the test id only; earlier stages remain in qITest and
                // result is still returned.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + Ex);
            }

            return result;
        }
     
        /// <summary>
        /// Status shown while waiting, with text for the ADT/3o packet seen and not yet seen.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> InitialStatusElements = new List<StatusMessageElement> {
                new StatusMessageElement(MsgType.AdditionalData_ChgCapLim_18)
                {
                    strReceivedExpData = "Tester sent ADT/3o data packet.",
                    strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!"
                }
            };
            return new StatusMessage(InitialStatusElements);
        }
    }
}

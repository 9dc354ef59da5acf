/*
 * Runs one PTx compliance test that injects a packet sequence during identification and
 * configuration, then grades what the tester sent. The sequence mixes two randomly chosen
 * proprietary packet types and two randomly chosen reserved packet types. ExecuteTestcase builds
 * that sequence, runs the capture and stores the captured messages in qIvalidationhelpers.
 * ValidateTest passes the first stored capture to ValidateSubTest, which records three
 * sub-results: control error packet, configuration packet and packet order. randomProps and
 * randomReserved are filled by ExecuteTestcase and read later by AddStatusMsgs and
 * ValidateSubTest, so ExecuteTestcase must run before both.
 */
using AppFrameWork;
using TelroTraTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    internal class TEST_PTX_CPX_CFG_S04_OPT_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Packet types picked by the helper for this run. Only First() and Last() of each list are
        /// used, so a list with one element yields the same type twice.
        /// </summary>
        List<MsgType> randomProps = new List<MsgType>();
        List<MsgType> randomReserved = new List<MsgType>();

        public override bool ExecuteTestcase()
        {
            bool ReturnValue = false;
            // The service stays open for the whole capture and is closed by Stop_Service at the
            // end of this method, even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            List<byte> TestSeq = new List<byte>();
            // If either list comes back empty, First() throws InvalidOperationException and the
            // capture never starts.
            randomProps = ObjComm.objhelper.getRandomPropPacket();
            randomReserved = ObjComm.objhelper.getRandomReservedPacket();
            // Each injected packet is a header byte, then a count byte, then the payload bytes.
            // For example, a 3-byte payload gives header, 3, b1, b2, b3. The count is cast to
            // byte, so a payload longer than 255 bytes would wrap. The order prop-first,
            // reserved-first, reserved-last, prop-last must stay in step with the expected list in
            // ValidateSubTest and with the status elements in AddStatusMsgs.
            TestSeq.Add((byte)randomProps.First());
            TestSeq.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.First()).Count()); // Minimum Length
            TestSeq.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.First()));
            TestSeq.Add((byte)randomReserved.First());
            TestSeq.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()).Count()); // Minimum Length
            TestSeq.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()));
            TestSeq.Add((byte)randomReserved.Last());
            TestSeq.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()).Count()); // Minimum Length
            TestSeq.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()));
            TestSeq.Add((byte)randomProps.Last());
            TestSeq.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()).Count()); // Minimum Length
            TestSeq.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()));
            // When the test is not selected, nothing is captured. qIvalidationhelpers is left as
            // it was, which normally sends ValidateTest into its NA branch.
            if (testCase.TestResultObject.m_IsSelected)
            {
                // TestSeq is handed over here as the data the tester is driven with during the
                // identification and configuration phase.
                ObjComm.StartTestCase_V_1_3((byte)Phase_Type.Identification_And_Configuration_Phase, CoilType.PTx, SectionID.PROP,
                    false, true, TestSeq, true, 4, true, 0, false, false, -1, QISpecVersion.V_1_3);
                // The operator places the coil and then removes it. The wait for messages only
                // starts after both prompts.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoilOnPTX, CoilType.PTx, true);
                ObjComm.Pol_UserInteractions(TestAction.RemoveCoilFromPTX, CoilType.PTx, true);
                // AddStatusMsgs reads randomProps and randomReserved, so it is only valid here,
                // after both lists were filled above.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Wraps the messages gathered during the wait into one validation helper.
                // ValidateTest only looks at the first entry.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.COMPONENT, CoilType.PTx));
            }

            ObjComm.Stop_Service(testCase.TestId);

            // The execution outcome is not reported through this value; it stays false, and
            // grading happens in ValidateTest.
            return ReturnValue;
        }
        public override bool ValidateTest()
        {
            bool ReturnValue = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is graded. ValidateSubTest fills sub-results into
                // the test result object, and the next line pushes that object's current result
                // through UpdateTestResult.
                ReturnValue = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                // No capture means no verdict: the result is NA with a hint to check the setup.
                testCase.TestResultObject.UpdateTestResult(TestResult.NA);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return ReturnValue;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool ReturnValue = false;
            try
            {
                // The numbers 1 to 3 give the order of the sub-results. All three use the spec
                // test ID as a prefix in their names.
                QITestResult sTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                QITestResult sTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Configuration Packet", 2);
                QITestResult sTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify the sequence of Packets", 3);

                List<QIMsg> receivedqimsgs = new List<QIMsg>();
                List<MsgType> FailedMessages = new List<MsgType>();
                // Locates the identification and configuration phase among the captured phases. A
                // null result leads to the fallback branch further down, which fails sub-result 1.
                QIPhaseControl qIStartTimeqiPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase,0, 0, 0);
                if (qIStartTimeqiPhase != null)
                {
                    // The first PXDa packet inside that phase is taken as the tester's control
                    // error packet.
                    QIMsg ExpectedMessage = ObjComm.objhelper.GetExpectedPacketfromPhase(qIStartTimeqiPhase, MsgType.PXDa, 1);
                    if (ExpectedMessage != null)
                    {
                        sTest1.UpdateTestResult(TestResult.PASS);
                        sTest1.UpdateTestDesc("Tester sent Control Error packet at " + StaticHelpers.FormatTime(ExpectedMessage.dStartTime, Units.MILLI), -1);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sTest1, ExpectedMessage.GlobalPktIndex, ExpectedMessage.dStartTime, ExpectedMessage.dStopTime);
                    }
                    else
                    {
                        sTest1.UpdateTestResult(TestResult.FAIL);
                        sTest1.UpdateTestDesc("Tester failed to send Control Error data packet", -1);
                    }
                    qITest.AddTest(sTest1);

                    // Finds the CE phase that precedes the phase located above by its index. That
                    // CE phase is used as the fallback place to look for the configuration packet.
                    QIPhaseControl PreviousqiPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.CE, qIStartTimeqiPhase.index);
                    if (PreviousqiPhase != null)
                    {
                        // Nine types are expected. Identification and the closing configuration
                        // packet (PCHPA) bracket the four injected types, with a phase transition
                        // after each pair. The middle entries must match the order of TestSeq.
                        List<MsgType> expectedqimsgTypes = new List<MsgType>
                        {
                            MsgType.Identification, MsgType.PhaseTransition, randomProps.First(),randomReserved.First(),
                            MsgType.PhaseTransition, randomReserved.Last(), randomProps.Last(), MsgType.PhaseTransition,
                            MsgType.PCHPA
                        };
                        receivedqimsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, expectedqimsgTypes, out FailedMessages, 0, false);
                        // The sequence only passes when every one of the nine expected types was
                        // matched.
                        if (receivedqimsgs.Count == expectedqimsgTypes.Count)
                        {
                            sTest3.UpdateTestResult(TestResult.PASS);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(sTest3, receivedqimsgs.First().GlobalPktIndex, receivedqimsgs.First().dStartTime, receivedqimsgs.First().dStopTime);
                            // The configuration packet is taken from the matched sequence itself,
                            // so its checks refer to the same run of packets as sub-result 3.
                            QIMsg receivedPTXPCHPA = receivedqimsgs.Find(x => x.msgType == MsgType.PCHPA);
                            if (receivedPTXPCHPA != null)
                                ObjComm.objhelper.VerifyConfigurationPacket(sTest2, receivedPTXPCHPA,
                                    0b0000_0111,-1,-1,-1, -1, -1, -1, -1);
                            else
                                sTest2.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun.", -1);
                            qITest.AddTest(sTest2);
                            sTest3.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-CFG", -1);
                            qITest.AddTest(sTest3);
                        }
                        else
                        {
                            // When the sequence is incomplete, the configuration packet is still
                            // checked if the earlier CE phase holds one. Otherwise sub-result 2 is
                            // marked NA.
                            QIMsg PCHPA = ObjComm.objhelper.GetExpectedPacketfromPhase(PreviousqiPhase, MsgType.PCHPA, 1);
                            if (PCHPA != null)
                                ObjComm.objhelper.VerifyConfigurationPacket(sTest2, PCHPA,
                                    0b0000_0111, -1, -1, -1, -1, -1, -1, -1);
                            else
                                sTest2.UpdateTestResult(TestResult.NA);
                            qITest.AddTest(sTest2);
                            sTest3.UpdateTestResult(TestResult.NA);
                            sTest3.UpdateTestDesc("Tester failed to send Sequence of packets,Verify the setup and rerun.", -1);
                            qITest.AddTest(sTest3);
                        }
                    }
                    else
                    {
                        // Without a preceding CE phase, only sub-result 3 is recorded; sub-result
                        // 2 is not added to qITest on this path.
                        sTest3.UpdateTestResult(TestResult.NA);
                        sTest3.UpdateTestDesc("Tester failed to send the sequence of packets,Verify the setup and rerun.", -1);
                        qITest.AddTest(sTest3);
                    }
                }
                else
                {
                    // The phase was not found, so the control error check fails. The sequence is
                    // still searched across all captured messages rather than within one phase.
                    sTest1.UpdateTestDesc("Tester unable to send 1st CE data packet", -1);
                    sTest1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(sTest1);
                    List<MsgType> expectedqimsgTypes = new List<MsgType>
                    {
                        MsgType.Identification, MsgType.PhaseTransition, randomProps.First(),randomReserved.First(),
                        MsgType.PhaseTransition, randomReserved.Last(), randomProps.Last(), MsgType.PhaseTransition,
                        MsgType.PCHPA
                    };
                    receivedqimsgs = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, expectedqimsgTypes, out FailedMessages, 0, false);
                    if (receivedqimsgs.Count == expectedqimsgTypes.Count)
                    {
                        sTest3.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(sTest3, receivedqimsgs.First().GlobalPktIndex, receivedqimsgs.First().dStartTime, receivedqimsgs.First().dStopTime);
                        QIMsg receivedPTXPCHPA = receivedqimsgs.Find(x => x.msgType == MsgType.PCHPA);
                        if (receivedPTXPCHPA != null)
                           ObjComm.objhelper.VerifyConfigurationPacket(sTest2, receivedPTXPCHPA,
                                    0b0000_0111, -1, -1, -1, -1, -1, -1, -1);
                        else
                            sTest2.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun.", -1);
                        qITest.AddTest(sTest2);
                        sTest3.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-CFG", -1);
                        qITest.AddTest(sTest3);
                    }
                    else
                    {
                        // Fallback lookup: a CE phase keyed by PCHPA is located directly, because
                        // there is no configuration-phase index to start from here.
                        QIPhaseControl qITPCH = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.CE, 0, 0, MsgType.PCHPA);
                        QIMsg PCHPA = ObjComm.objhelper.GetExpectedPacketfromPhase(qITPCH, MsgType.PCHPA, 1);
                        if (PCHPA != null)
                            ObjComm.objhelper.VerifyConfigurationPacket(sTest2, PCHPA,
                                    0b0000_0111, -1, -1, -1, -1, -1, -1, -1);
                        else
                            sTest2.UpdateTestResult(TestResult.NA);
                        qITest.AddTest(sTest2);
                        sTest3.UpdateTestResult(TestResult.NA);
                        sTest3.UpdateTestDesc("Tester failed to send expected sequence ,Verify the setup and rerun.", -1);
                        qITest.AddTest(sTest3);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is only logged. Sub-results already added to qITest remain, and
                // the method returns false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }
            return ReturnValue;
        }
        /// <summary>
        /// Builds seven progress prompts, numbered 1 to 7, in the order the tester should send the
        /// packets. They match the expected sequence without the identification and configuration
        /// packets. The random types are written into the texts so the operator sees which packet
        /// is awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Elements = new List<StatusMessageElement>();
            var PCH1 = new StatusMessageElement(MsgType.PhaseTransition, false, 1);
            PCH1.strReceivedExpData = $"Tester sent PCH packet.";
            PCH1.strNotreceivedExpData = $"Tester yet to send PCH packet, please adjust the coil!";
            Elements.Add(PCH1);
            var PROP1 = new StatusMessageElement(randomProps.First(), false, 2);
            PROP1.strReceivedExpData = $"Tester sent {randomProps.First()} packet.";
            PROP1.strNotreceivedExpData = $"Tester yet to send {randomProps.First()} packet, please adjust the coil!";
            Elements.Add(PROP1);
            var Reserved = new StatusMessageElement(randomReserved.First(), false, 3);
            Reserved.strReceivedExpData = $"Tester sent {randomReserved.First()} packet.";
            Reserved.strNotreceivedExpData = $"Tester yet to send {randomReserved.First()} packet, please adjust the coil!";
            Elements.Add(Reserved);
            var PCH2 = new StatusMessageElement(MsgType.PhaseTransition, false, 4);
            PCH2.strReceivedExpData = $"Tester sent PCH packet.";
            PCH2.strNotreceivedExpData = $"Tester yet to send PCH packet, please adjust the coil!";
            Elements.Add(PCH2);
            var Reserved1 = new StatusMessageElement(randomReserved.Last(), false, 5);
            Reserved1.strReceivedExpData = $"Tester sent {randomReserved.Last()} packet.";
            Reserved1.strNotreceivedExpData = $"Tester yet to send {randomReserved.Last()} packet, please adjust the coil!";
            Elements.Add(Reserved1);
            var PROP2 = new StatusMessageElement(randomProps.Last(), false, 6);
            PROP2.strReceivedExpData = $"Tester sent {randomProps.Last()} packet.";
            PROP2.strNotreceivedExpData = $"Tester yet to send {randomProps.Last()} packet, please adjust the coil!";
            Elements.Add(PROP2);
            var PCH3 = new StatusMessageElement(MsgType.PhaseTransition, false, 7);
            PCH3.strReceivedExpData = $"Tester sent PCH packet.";
            PCH3.strNotreceivedExpData = $"Tester yet to send PCH packet, please adjust the coil!";
            Elements.Add(PCH3);
            // All seven elements are wrapped in one StatusMessage for the message wait in
            // ExecuteTestcase.
            return new StatusMessage(Elements, 1);
        }
    }
}

/*
 * Runs and judges a multi-packet test in which the tester injects an unexpected packet into a
 * captured charging session on a DoublePTx coil. The packet type is one of seven 128kHz packet
 * types, chosen by the subtest ID. ExecuteTestcase maps the subtest ID to a message type and turns
 * it into a one-byte header and a header-plus-random-payload list. It hands both to the tester
 * API, restarts charging and stores the captured messages in qIvalidationhelpers. ValidateTest
 * passes the first stored capture to ValidateSubTest, which finds the phases in order and adds up
 * to two results to the test's result object: how the injected packets were answered in
 * negotiation, and whether they went unanswered in power transfer. ValidateSubTest recomputes the
 * message type from the subtest ID rather than storing it, so both passes must read the same
 * TestCaseEnum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Printing;
using QiDataResultsModel;
using AppFrameWork;

namespace QiDataModelTPR
{
    namespace TestExecutionFiles.MPPTestFiles.MPP.Other_MPP_Tests
    {
        public class MPP_PTX_CPX_MISC_DSR_PROP : TCExecutionAbstract
        {
            /// <summary>
            /// No setup is done before execution, and PreValidationCheck below returns true in
            /// every case, so validation always proceeds.
            /// </summary>
            public override void PreExecutionCheck()
            {
            }

            public override bool PreValidationCheck()
            {
                return true;
            }

            /// <summary>
            /// Start_Service runs for every case, but the injection and capture run only when the
            /// case is selected. Stop_Service runs in both cases, and an unselected case adds no
            /// capture for ValidateTest to use.
            /// </summary>
            public override bool ExecuteTestcase()
            {
                bool status = false;
                ObjComm.Start_Service(testCase.TestId, null, false, 223);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    CoilType coiltype = CoilType.DoublePTx;
                    // The previous test case is cleared on the tester before this run's illegal
                    // packets are registered.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                    // For an unrecognised subtest ID the type is Unknown. That yields a single
                    // 0x00 byte here and the list [0x00] below, and ValidateSubTest then filters
                    // the capture for Unknown messages.
                    MsgType msgType = selectIllegalPacket(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));
                    byte ilegalbyte = IllegaByteList(msgType);
                    List<byte> ilegalbyteinNegP = IllegaByteListInNegPhase(msgType);
                    // Both forms of the packet are registered with the tester API before
                    // startTestCase_MPP begins the session.
                    ObjComm.objTester.ObjTesterAPI.setIllegalPacketForOthrMPP(ilegalbyte);
                    ObjComm.objTester.ObjTesterAPI.illegelPacketwithTiming(0, ilegalbyteinNegP);
                    ObjComm.startTestCase_MPP(3, coiltype, MPP_TestCase_Phase.MPP_StartBackupTimerForUnknownPkt, false, true, null, 0, 0);
                    // Charging is stopped on a Single coil and then started on the DoublePTx coil.
                    // The wait comes after that, and only then are the updated messages collected
                    // and stored with the coil type.
                    ObjComm.Pol_UserInteractions(TestAction.StopCharging, CoilType.Single);
                    ObjComm.Pol_UserInteractions(TestAction.StartCharing, coiltype);
                    ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PTx_CPX_MISC_MPP_TEST_007, coiltype));
                }
                ObjComm.Stop_Service(testCase.TestId, null, false);
                return status;
            }

            public override bool ValidateTest()
            {
                bool status = false;
                // Only the first capture is validated, and results are written into
                // testCase.TestResultObject. With no capture the whole case is marked FAIL with a
                // setup hint.
                if (qIvalidationhelpers.Count > 0) ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete message, verify the setup and rerun.");
                }
                return status;
            }

            /// <summary>
            /// testobj1 only carries a missing-phase failure and is added only on those paths. An
            /// exception is logged, and any results already added to testobj stay in place.
            /// </summary>
            public override bool ValidateSubTest(QITestResult testobj, QIvalidationhelper QiPktData)
            {
                bool status = false;
                QITestResult testobj1, testobj2, testobj3;
                try
                {
                    MsgType illegalMsgtype = selectIllegalPacket(EnumHelper.GetSubTestIDFromENUM(testCase.TestCaseEnum));

                    testobj1 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID}: Verify Negotiation phase", 1);

                    testobj2 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID}: {string.Format("Verify Prop packet - {0} in Negotiation phase", illegalMsgtype)}", 2);

                    testobj3 = new QITestResult($@"{testCase.TestDetailsfromSpecVersion._testID}: Verify Prop packet in Power Transfer phase", 3);


                    // The phase searches are chained: the first START_TP phase is searched from
                    // index 0, the negotiation phase from that phase's index, and the next
                    // START_TP phase from the negotiation phase's index. The failure texts label
                    // the first as the 128kHz power transfer phase and the later ones as 360kHz.
                    QIPhaseControl phase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.START_TP, 0, 0, MsgType.End_Power_Transfer);
                    if (phase != null)
                    {
                        QIPhaseControl neotiationPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiation_phase, phase.index, 0, MsgType.MsgInvalidMsg);
                        if (neotiationPhase != null)
                        {
                            // Every occurrence of the injected packet type in negotiation is
                            // checked. The loop stops at the first one with a non-ND answer or no
                            // answer at all.
                            var listofQiMsgs = neotiationPhase.qIMsgs.FindAll(x => x.msgType == illegalMsgtype);
                            // Example: three injected packets whose answers are ND, ND and then
                            // some other type. The first two set PASS, the third sets Warning and
                            // breaks, and the PASS mapping block below is skipped.
                            if (listofQiMsgs.Count > 0)
                            {
                                foreach (var propPacket in listofQiMsgs)
                                {
                                    // The response is looked up only among negotiation-phase
                                    // messages and is matched through the ID decoding.
                                    var responsePacket = ObjComm.obj_MPPhelper.GetQImessageResponse(neotiationPhase.qIMsgs, propPacket, MsgDecodedEnum.ID);

                                    if (responsePacket != null)
                                    {
                                        // ND is the only answer that passes. Any other response
                                        // type is downgraded to Warning, not Fail.
                                        testobj2.UpdateTestResult((int)responsePacket.msgType == (int)MsgType.ND ? TestResult.PASS : TestResult.Warning);
                                        if (testobj2.TestResult == TestResult.Warning)
                                        {
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, responsePacket, $@"{responsePacket.msgType} response for Prop Packet was not found");
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        // No answer at all is a FAIL, which is stronger than the
                                        // Warning for a wrong answer. With no response to point
                                        // at, the mapping uses the injected packet itself.
                                        testobj2.UpdateTestResult(TestResult.FAIL);
                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2, propPacket, "Response for Prop Packet in Negotiation phase was not found");
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                // With zero matches the injection was not seen in negotiation, and
                                // because the result is now FAIL the PASS block below is skipped.
                                testobj2.UpdateTestResult(TestResult.FAIL);
                                testobj2.UpdateTestDesc($@"Expected PROP Packet was not found in Negotiation phase");
                            }
                            // This block is reached only when every injected packet got an ND.
                            // The mapping spans from the first injected packet to the last one.
                            if (testobj2.TestResult == TestResult.PASS)
                            {
                                testobj2.UpdateTestDesc("ND response for Prop Packet in negotiation phase was found");
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj2,
                                    listofQiMsgs.First().GlobalPktIndex,
                                    listofQiMsgs.First().dStartTime,
                                    listofQiMsgs.Last().dStopTime,
                                    $@"{illegalMsgtype} in negotiation phase");
                            }
                            // testobj2 is added whatever its result, before the power-transfer
                            // phase is looked for.
                            testobj.AddTest(testobj2);

                            QIPhaseControl powertransferPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.START_TP, neotiationPhase.index, 0, MsgType._128KPT_SEL);
                            if (powertransferPhase != null)
                            {
                                // Power transfer must contain at least ten injected packets; fewer
                                // is a FAIL, and the description carries the count that was found.
                                var listofQiMassages = powertransferPhase.qIMsgs.FindAll(x => x.msgType == illegalMsgtype);
                                if (listofQiMassages.Count >= 10)
                                {
                                    for (int i = 0; i < 10; i++)
                                    {
                                        // Only the first ten packets are checked. A response to
                                        // any of them sets Warning and breaks; PASS is set after
                                        // each unanswered packet, so PASS remains only if all ten
                                        // go unanswered.
                                        var respPacket = ObjComm.obj_MPPhelper.GetQImessageResponse(powertransferPhase.qIMsgs, listofQiMassages[i], MsgDecodedEnum.ID);

                                        if (respPacket != null)
                                        {
                                            testobj3.UpdateTestResult(TestResult.Warning);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj3, respPacket, $@"response found for {illegalMsgtype} data packets");
                                            break;
                                        }
                                        testobj3.UpdateTestResult(TestResult.PASS);
                                    }
                                }
                                else
                                {
                                    testobj3.UpdateTestResult(TestResult.FAIL);
                                    testobj3.UpdateTestDesc($"{listofQiMassages?.Count} Power Reciever {illegalMsgtype} data packets was found. Expected : 10");
                                }

                                if (testobj3.TestResult == TestResult.PASS)
                                {
                                    // Example: twelve packets found and the first ten unanswered
                                    // gives PASS, and the mapping then runs from the first to the
                                    // twelfth packet, because First and Last cover the whole list,
                                    // not just the ten that were checked.
                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj3,
                                        listofQiMassages.First().GlobalPktIndex,
                                        listofQiMassages.First().dStartTime,
                                        listofQiMassages.Last().dStopTime,
                                        "Response for Prop Packet in Power Transfer phase was not found");
                                }
                                testobj.AddTest(testobj3);
                            }
                            else
                            {
                                // If no power-transfer phase follows negotiation, testobj1 carries
                                // the failure, testobj3 is never added, and testobj2 has already
                                // been added.
                                testobj1.UpdateTestResult(TestResult.FAIL);
                                testobj1.UpdateTestDesc("360kHz Power transfer phase was not found, verify setup and rerun");
                                testobj.AddTest(testobj1);
                            }
                        }
                        else
                        {
                            testobj1.UpdateTestResult(TestResult.FAIL);
                            testobj1.UpdateTestDesc("360kHz Negotiation phase was not found, verify setup and rerun");
                            testobj.AddTest(testobj1);
                        }
                    }
                    else
                    {
                        testobj1.UpdateTestResult(TestResult.FAIL);
                        testobj1.UpdateTestDesc("128kHz Power transfer Phase was not found, verify setup and rerun");
                        testobj.AddTest(testobj1);
                    }

                }
                catch (Exception ex)
                {
                    // The log entry carries the test ID and the full exception text.
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateSubtest()" + ex);
                }
                return status;
            }

            /// <summary>
            /// Subtest IDs 0 to 6 map in order to the PROP packet and then TYPE_A through TYPE_F;
            /// any other ID gives Unknown. Both ExecuteTestcase and ValidateSubTest call this with
            /// the same ID.
            /// </summary>
            private MsgType selectIllegalPacket(int testCaseSubID)
            {
                switch (testCaseSubID)
                {
                    case 0:
                        return MsgType._128KPT_PROP_SEL;
                    case 1:
                        return MsgType._128KPT_TYPE_A_SEL;
                    case 2:
                        return MsgType._128KPT_TYPE_B_SEL;
                    case 3:
                        return MsgType._128KPT_TYPE_C_SEL;
                    case 4:
                        return MsgType._128KPT_TYPE_D_SEL;
                    case 5:
                        return MsgType._128KPT_TYPE_E_SEL;
                    case 6:
                        return MsgType._128KPT_TYPE_F_SEL;
                    default: return MsgType.Unknown;
                }
            }

            /// <summary>
            /// Gives the single header byte for setIllegalPacketForOthrMPP; any type outside the
            /// seven returns 0x00. Each value equals the first byte of the list that
            /// IllegaByteListInNegPhase builds for the same type.
            /// </summary>
            private byte IllegaByteList(MsgType illegalMsgType)
            {
                if (illegalMsgType == MsgType._128KPT_PROP_SEL)
                {
                    return 0x1A;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_A_SEL)
                {
                    return 0x1B;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_B_SEL)
                {
                    return 0x2A;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_C_SEL)
                {
                    return 0x2B;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_D_SEL)
                {
                    return 0x39;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_E_SEL)
                {
                    return 0x49;
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_F_SEL)
                {
                    return 0x59;
                }
                else return 0x00;

            }

            /// <summary>
            /// Builds the header byte followed by random payload bytes from getrandomData. The
            /// payload lengths are 1 for PROP and TYPE_A, 2 for TYPE_B and TYPE_C, 3 for TYPE_D, 4
            /// for TYPE_E and 5 for TYPE_F. For example, TYPE_D gives [0x39, r1, r2, r3], four
            /// bytes in all. The payload differs between runs, but ValidateSubTest matches captured
            /// messages only by type, not by content.
            /// </summary>
            private List<byte> IllegaByteListInNegPhase(MsgType illegalMsgType)
            {
                List<byte> illegalbyte = new List<byte>();
                if (illegalMsgType == MsgType._128KPT_PROP_SEL)
                {
                    illegalbyte.Add(0x1A);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(1));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_A_SEL)
                {
                    illegalbyte.Add(0x1B);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(1));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_B_SEL)
                {
                    illegalbyte.Add(0x2A);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(2));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_C_SEL)
                {
                    illegalbyte.Add(0x2B);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(2));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_D_SEL)
                {
                    illegalbyte.Add(0x39);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(3));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_E_SEL)
                {
                    illegalbyte.Add(0x49);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(4));
                }
                else if (illegalMsgType == MsgType._128KPT_TYPE_F_SEL)
                {
                    illegalbyte.Add(0x59);
                    illegalbyte.AddRange(ObjComm.obj_MPPhelper.getrandomData(5));
                }
                else illegalbyte.Add(0x00);

                return illegalbyte;
            }
        }
    }
}

/*
 * Runs the ADT/3e variant of the illegal-packet negotiation test. ExecuteTestcase sends a payload
 * headed by 0x36, captures the resulting traffic and stores it as a validation helper.
 * ValidateTest then grades that helper in ValidateSubTest, which needs execution to have happened
 * first. The four subtests cover the ADT/3e packet being sent, T_terminate after the last ADT
 * packet, the absence of a GP packet with general-purpose value 1, and spacing between consecutive
 * ADT packets. The structure matches TEST_PTX_CPX_NEG_S07_ILL_010 except for the header byte, the
 * packet-length timing parameter, the message type, and the extra timing mapping for subtest 4.
 */
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_011 : TCExecutionAbstract
        {
            /// <summary>
            /// All capture work sits between Start_Service and Stop_Service. The method returns
            /// false in every case.
            /// </summary>
            public override bool ExecuteTestcase()
            {
                bool isTestStopped = false;
                ObjComm.Start_Service(testCase.TestId.ToString(), null);
                if (testCase.TestResultObject.m_IsSelected)
                {
                    List<byte> ILL_DATA = new List<byte>() { 0x36 };//54 decimal
                    // Header byte and UpdatePayload argument are both 54 and must change together.
                    ILL_DATA.AddRange(ObjComm.objhelper.UpdatePayload(54));
                    // Clearing the previous test must come before the timing is configured and the
                    // tester is started.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                    // Spacing uses the ADT_3 packet length. With a length of 20 the value sent
                    // would be 58.
                    ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing((78 - (int)ObjComm.QITimingParameters.ADT_3_Pkt_length));
                    // Starts the tester in the illegal-packet section with the ADT/3e payload for
                    // spec version 1.3.3.
                    ObjComm.StartTestCase_V_1_3(5, CoilType.TRANSMITTER, SectionID.ILLEGALPKTS_SEC9, false,
                         false, ILL_DATA, false, -1, true, 0, false,
                         false, -1, QISpecVersion.V_1_3_3);
                    ObjComm.Pol_UserInteractions(TestAction.TX_BEGIN, CoilType._2K_TYPEA_RX_COIL, true, true, false);
                    ObjComm.Pol_UserInteractions(TestAction.TX_END, CoilType.TRANSMITTER, true, true, false);
                    
                    // Bounded by the one-minute delay, this waits for the ILL_PKT3e element from
                    // AddStatusMsgs. The captured messages are then stored for ValidateTest.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                    qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._DEF, CoilType.TRANSMITTER));
                }
                ObjComm.Stop_Service(testCase.TestId.ToString(), null);
                return isTestStopped;
            }

            /// <summary>
            /// Only the first helper is graded. An empty list gives an inconclusive parent result
            /// with a setup hint and no subtests.
            /// </summary>
            public override bool ValidateTest()
            {
                Boolean result = false;

                if (qIvalidationhelpers.Count > 0)
                {
                    result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult._NonCnclsv);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }

                return result;
            }
            /// <summary>
            /// Exceptions are written to the debug logger with the test id. Subtests added before
            /// the throw remain on the parent.
            /// </summary>
            public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
            {

                Boolean result = false;
                try
                {
                    //QITestResult
                    QITestResult testCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/3e packet", 1);
                    QITestResult testCase_2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                    QITestResult testCase_3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                    QITestResult testCase_4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                    // A missing negotiation phase reports only subtest 1, as inconclusive, and
                    // skips the other three.
                    QIPhaseControl SECID9PHASE3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0);
                    if (SECID9PHASE3 != null)
                    {
                        // Any ILL_PKT3e packet in that phase is enough to pass subtest 1, whose
                        // start time is mapped into its result.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(SECID9PHASE3, MsgType.ILL_PKT3e);
                        if (Illegal_pkt != null)
                        {
                            testCase.UpdateTestResult(TestResult.PASS);
                            testCase.UpdateTestDesc("Tester sent ADT/3e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(testCase, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            qITest.AddTest(testCase, true);

                            //****************************************************************************
                            //Test case - 4
                            var ADT_pkts = SECID9PHASE3.qIMsgs.FindAll(x => x.msgType == MsgType.ILL_PKT3e);
                            // The last ILL_PKT3e packet becomes the reference for T_terminate. The
                            // first packet's index and start time are mapped into subtest 4.
                            if (ADT_pkts.Count > 0)
                            {
                                Illegal_pkt = ADT_pkts.Last();
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testCase_4, ADT_pkts.First().GlobalPktIndex, ADT_pkts.First().dStartTime, ADT_pkts.First().dStartTime);
                            }
                            else
                                Illegal_pkt = null;

                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(testCase_4, ADT_pkts);
                            // Subtest 4 is graded by the helper with the arguments 60 and 20 and
                            // always added once subtest 1 has passed.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(testCase_4, ADT_pkts, 60, 20);
                            qITest.AddTest(testCase_4, true);

                            // The power transfer phase is searched using the negotiation phase's
                            // index. If it is absent, subtest 2 is recorded as a failure.
                            QIPhaseControl SECID5PHASE3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, SECID9PHASE3.index, 1);

                            if (SECID5PHASE3 != null)
                            {
                                // Both lookups take the first item starting after the last ADT/3e
                                // packet: a message of type 4066 and an assertion of type 4105.
                                QIMsg lastenconegPckt = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime));
                                AssersionMsg con = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime));


                                // The coil-voltage measurement from the assertion comes first,
                                // then the 4066 message. If both are missing, subtest 2 is
                                // inconclusive.
                                if (con != null)
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(testCase_2, con, Illegal_pkt, this.testCase.m_MeasurementObj);
                                else if (lastenconegPckt != null)
                                    ObjComm.objhelper.GetT_terminate(testCase_2, lastenconegPckt, Illegal_pkt, this.testCase.m_MeasurementObj);
                                else
                                {
                                    testCase_2.UpdateTestDesc("Could not find 4066 message after ADT/3e packet, unable to measure T_terminate");
                                    testCase_2.UpdateTestResult(TestResult._NonCnclsv);
                                }

                                // The CFG packet is searched only when a 4066 message exists,
                                // using that message's index as the reference point.
                                QIMsg cfg = lastenconegPckt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.ANALOG, 0, lastenconegPckt.iMsgInd);

                                // If either packet is null the nullable comparison is false and
                                // the block is skipped. With the CFG at 5 and the 4066 message at
                                // 70, the difference 65 exceeds 60, so the result becomes
                                // inconclusive and both times are mapped.
                                if (lastenconegPckt?.dStartTime - cfg?.dStartTime > 60)
                                {
                                    testCase_2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    testCase_2.UpdateTestResult(TestResult._NonCnclsv);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(testCase_2, lastenconegPckt.GlobalPktIndex, lastenconegPckt.dStartTime, cfg.dStartTime);
                                }
                                qITest.AddTest(testCase_2, true);
                            }
                            else
                            {
                                testCase_2.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                                testCase_2.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(testCase_2, true);
                            }
                        }
                        else
                        {
                            testCase.UpdateTestResult(TestResult._NonCnclsv);
                            testCase.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                            qITest.AddTest(testCase, true);
                        }


                        //****************************************************************************
                        var datta = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.GP);
                        QIMsg GPpkt = null;
                        // The loop keeps the first GP packet whose general-purpose element decodes
                        // to 1 and records its start time in subtest 3.
                        foreach (var item in datta)
                        {
                            var decodeele = ObjComm.objhelper.GetQIdecodedElement(item.iMsgElements, MsgDecodedEnum.GENERAL_PURPOSE);
                            if (decodeele.DecodedVal == 1)
                            {
                                GPpkt = item;
                                testCase_3.UpdateTestDesc("Tester sent SRQ/gp data packet at " + StaticHelpers.FormatTime(GPpkt.dStartTime));
                                ModuleHelperTPR.Map_TestResult_Index_Timing(testCase_3, GPpkt.GlobalPktIndex, GPpkt.dStartTime, GPpkt.dStartTime);
                                break;
                            }
                        }
                        // Finding such a packet leaves subtest 3 inconclusive. Finding none passes
                        // it.
                        if (GPpkt != null)
                            testCase_3.UpdateTestResult(TestResult._NonCnclsv);
                        else
                        {
                            testCase_3.UpdateTestResult(TestResult.PASS);
                            testCase_3.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                        }
                        qITest.AddTest(testCase_3, true);

                    }
                    else
                    {
                        // This branch is reached only when no negotiation phase was found.
                        testCase.UpdateTestResult(TestResult._NonCnclsv);
                        testCase.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/3e packet, verify setup and rerun");
                        qITest.AddTest(testCase, true);
                    }
                }
                catch (Exception ex)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.__DevMsg1, this.testCase.TestId + "--> ValidateTest()" + ex);
                }
                return result;
            }


            /// <summary>
            /// Supplies waitforvalidMsgs with one ILL_PKT3e element and the operator texts for the
            /// received and not-yet-received cases.
            /// </summary>
            public StatusMessage AddStatusMsgs()
            {
                List<StatusMessageElement> Msgdetails = new List<StatusMessageElement>();
                StatusMessageElement element = new StatusMessageElement(MsgType.ILL_PKT3e, false, 1);
                element.strReceivedExpData = "Tester sent ADT/3e data packet.";
                element.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
                Msgdetails.Add(element);
                return new StatusMessage(Msgdetails, 1);
            }

            public override void PreExecutionCheck()
            {
            }

            /// <summary>
            /// Returns false unconditionally.
            /// </summary>
            public override bool PreValidationCheck()
            {
                return false;
            }
        }
    }

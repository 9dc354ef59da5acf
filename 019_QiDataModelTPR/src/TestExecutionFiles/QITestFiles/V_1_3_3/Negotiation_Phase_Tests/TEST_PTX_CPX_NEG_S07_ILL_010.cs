/*
 * Runs one compliance test in which the tester sends an ADT/2o packet during negotiation, then
 * grades how the base station responds. ExecuteTestcase drives the tester and stores the captured
 * messages in qIvalidationhelpers. ValidateTest reads the first stored helper and passes it to
 * ValidateSubTest, so execution must run first or the result is inconclusive. ValidateSubTest
 * builds four numbered subtests: the ADT/2o packet was sent, T_terminate, no GP packet whose
 * general-purpose element is 1, and timing between consecutive ADT packets. Each is attached to
 * the parent result through AddTest.
 */
using AppFrameWork;
using System.Collections.Generic;
using QiDataResultsModel;
using System;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Negotiation_Phase_Tests
{
    class TEST_PTX_CPX_NEG_S07_ILL_010 : TCExecutionAbstract
    {
        /// <summary>
        /// isTestStopped stays false. A test that is not selected only starts and stops the service
        /// and adds no validation helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool isTestStopped = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> ILL_DATA = new List<byte>() { 0x27 };//39 decimal
                // The payload is the header byte followed by the bytes UpdatePayload builds for
                // 39, so the header and this argument are kept equal.
                ILL_DATA.AddRange(ObjComm.objhelper.UpdatePayload(39));

                // Clears the previous test's state before the new timing and start command are
                // sent, so this order must stay.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                // Packet-to-packet spacing is 78 minus the ADT_2 packet length cast to int. A
                // length of 10 would configure 68.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing((78 - (int)ObjComm.QITimingParameters.ADT_2_Pkt_length));
                // Starts the tester in the illegal-packet section with ILL_DATA as payload and
                // spec version 1.3.3.
                ObjComm.StartTestCase_V_1_3(5, CoilType.TRANSMITTER, SectionID.ILLEGALPKTS_SEC9, false,
                     false, ILL_DATA, false, -1, true, 0, false,
                     false, -1, QISpecVersion.V_1_3_3);
                ObjComm.Pol_UserInteractions(TestAction.TX_BEGIN, CoilType._2K_TYPEA_RX_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.TX_END, CoilType.TRANSMITTER, true, true, false);
                // Waits for the messages that AddStatusMsgs describes, bounded by the one-minute
                // delay. The updated messages then become the helper at index 0, which is the only
                // one ValidateTest reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum._DEF, CoilType.TRANSMITTER));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return isTestStopped;
        }

        /// <summary>
        /// With no helper captured, the parent result is set inconclusive with a setup hint.
        /// Otherwise the subtests are built, and the parent's current TestResult is passed back to
        /// UpdateTestResult after they are added.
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
        /// An exception is logged with the test id. Subtests already added stay, and the rest are
        /// skipped.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            Boolean result = false;
            try
            {
                //QITestResult
                QITestResult testCase = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Auxiliary Data Transport/2o packet", 1);
                QITestResult testCase_2 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 2);
                QITestResult testCase_3 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/GP packet", 3);
                QITestResult testCase_4 = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify timing of consecutive ADT packets", 4);

                // Without a negotiation phase (index argument 0), only subtest 1 is reported, as
                // inconclusive.
                QIPhaseControl SECID9PHASE3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, 0);
                if (SECID9PHASE3 != null)
                {
                    // Subtest 1 passes as soon as any ILL_PKT2o packet exists in the phase.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(SECID9PHASE3, MsgType.ILL_PKT2o);
                    if (Illegal_pkt != null)
                    {
                        testCase.UpdateTestResult(TestResult.PASS);
                        testCase.UpdateTestDesc("Tester sent ADT/2o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(testCase, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(testCase, true);

                        //****************************************************************************
                        //Test case - 4
                        var ADT_pkts = SECID9PHASE3.qIMsgs.FindAll(x => x.msgType == MsgType.ILL_PKT2o);
                        // The last ILL_PKT2o packet replaces Illegal_pkt, so T_terminate is
                        // measured from the final ADT packet and not the first.
                        if (ADT_pkts.Count > 0)
                        {
                            Illegal_pkt = ADT_pkts.Last();
                        }
                        else
                            Illegal_pkt = null;

                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(testCase_4, ADT_pkts);
                        // Subtest 4 is added whatever the consecutive-timing check decides with
                        // the arguments 60 and 20.
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(testCase_4, ADT_pkts, 60, 20);
                        qITest.AddTest(testCase_4, true);

                        // The power transfer phase is looked up with the negotiation phase's
                        // index. If none is found, subtest 2 fails.
                        QIPhaseControl SECID5PHASE3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, SECID9PHASE3.index, 1);

                        if (SECID5PHASE3 != null)
                        {
                            // Each search returns the first match that starts after the last ADT
                            // packet: a captured message of type 4066, or an assertion of type
                            // 4105.
                            QIMsg lastenconegPckt = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime));
                            AssersionMsg con = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime));
                           

                            // The assertion takes priority and gives a T_terminate taken from coil
                            // voltage. The 4066 message is used only without it, and with neither
                            // the subtest is inconclusive.
                            if (con != null)
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(testCase_2, con, Illegal_pkt, this.testCase.m_MeasurementObj);
                            else if (lastenconegPckt != null)
                                ObjComm.objhelper.GetT_terminate(testCase_2, lastenconegPckt, Illegal_pkt, this.testCase.m_MeasurementObj);
                            else
                            {
                                testCase_2.UpdateTestDesc("Could not find 4066 message after ADT/2o packet, unable to measure T_terminate");
                                testCase_2.UpdateTestResult(TestResult._NonCnclsv);
                            }

                            // If lastenconegPckt is null here, no CFG is looked up.
                            QIMsg cfg = lastenconegPckt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.ANALOG, 0, lastenconegPckt.iMsgInd);

                            // Lifted subtraction gives null when either packet is missing, and
                            // null > 60 is false, so this runs only when both exist. For a CFG at
                            // 10 and a 4066 message at 75, the gap of 65 makes the subtest
                            // inconclusive and overrides the earlier T_terminate outcome.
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
                    // The scan stops at the first GP packet, among all captured messages, whose
                    // general-purpose element decodes to 1.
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
                    // A matching GP packet makes subtest 3 inconclusive. No match, including no GP
                    // packets at all, passes it.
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
                    testCase.UpdateTestResult(TestResult._NonCnclsv);
                    testCase.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/2o packet ,Verify the setup and rerun");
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
        /// Gives waitforvalidMsgs one element tracking ILL_PKT2o, with the texts for after the
        /// packet is seen and while it is still awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> Msgdetails = new List<StatusMessageElement>();
            StatusMessageElement element = new StatusMessageElement(MsgType.ILL_PKT2o, false, 1);
            element.strReceivedExpData = "Tester sent ADT/2o data packet.";
            element.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            Msgdetails.Add(element);
            return new StatusMessage(Msgdetails, 1);
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return false;
        }
    }
}

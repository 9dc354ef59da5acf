/*
 * Drives one Qi compliance test: the tester loops a fixed five-byte packet, and the capture is
 * then checked for how the base station answers it. ExecuteTestcase loads the loop packet and
 * starts the test with coil prompts. It then waits on the status messages built by AddStatusMsgs
 * and stores the capture in qIvalidationhelpers. ValidateTest passes the first stored helper to
 * ValidateSubTest, which adds up to three sub-results in order: Control Error, the looped packet's
 * timing, repetition and contents, and T-terminate. ExecuteTestcase must run before ValidateTest
 * on the same instance, or validation finds no helper and fails.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelbeTix;
using AppFrameWork;
using System.Linq;
using QiDataResultsModel;
using TelbeTix;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_008 : TCExecutionAbstract
    {
        /// <summary>
        /// Returns false on every path, because the outcome is recorded later by ValidateTest.
        /// Start_Service and Stop_Service bracket the run. Stop_Service is also reached when the
        /// case is not selected, and in that case no helper is stored.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> loop_pkt = new List<QiPacket>();
                // The packet has no preamble and carries the five bytes below. ValidateSubTest
                // later expects the decoded data field to equal the first three bytes read in
                // order (0x238ea1) and the CRC field to equal the last two (0x53c6).
                QiPacket pkt = new QiPacket(5.0, 0x00, 0x55, 0x00, false, false)
                {
                    payload = new List<byte>() { 0x23, 0x8e, 0xA1, 0x53, 0xC6 },
                    PreambleCount = 0
                };
                loop_pkt.Add(pkt);
                // The steps run in this order: clear, hand the loop packet to the tester, start
                // the test, two placement prompts, then the wait. The capture read afterwards
                // therefore covers everything from the start call on.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.WPCNormalMode, loop_pkt);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Poler);
                ObjComm.Pol_UserInteractions(TestAction.CoilPlacement, CoilType.Poler);
                ObjComm.Pol_UserInteractions(TestAction.PostPlacement, CoilType.Poler);
                // Waits under the three-minute delay with the status messages from AddStatusMsgs.
                // The messages from Getupdatedmsgs become the single helper, tagged PLA and poler
                // coil, that ValidateTest reads at index 0.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.PLA, CoilType.Poler));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return retVal;
        }
        /// <summary>
        /// With no stored helper, the overall result is set to FAIL with a setup hint. Otherwise
        /// only the first helper is validated, and the return value is whatever ValidateSubTest
        /// returns.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return retVal;
        }
        /// <summary>
        /// Results are recorded only through the three QITestResult objects added to qITest, and
        /// the returned flag stays false on every path. An exception inside, for example from Last
        /// on an empty message list, is logged by the catch and ends validation. Sub-results added
        /// before the exception remain, and later ones are missing.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retval = false;
            try
            {
                var qiTest_CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                var qiTest_WPID = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify WPID packet", 2);
                var qiTest_Tterm = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);

                // Get Power transfer Phase
                var qi_Powerphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Ping_Phase, 0, 20);
                // If no ping phase is found, only a failed Control Error sub-result with a setup
                // hint is recorded, and the other two are never added.
                if (qi_Powerphase != null)
                {
                    //Verify Control error packet
                    var qiPacket_CE = ObjComm.objhelper.GetExpectedPacketfromPhase(qi_Powerphase, MsgType.Control_Error, 1);
                    if (qiPacket_CE != null)
                    {
                        // A found Control Error packet passes outright. Its start time is the
                        // reference for every later time window and for the repetition scan in
                        // this method.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_CE, qiPacket_CE.GlobalPktIndex, qiPacket_CE.dStartTime, qiPacket_CE.dStartTime);
                        qiTest_CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qiTest_CE);

                        //Verify WPID packet
                        var Identification_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, qi_Powerphase.index, 1);
                        if (Identification_phase != null)
                        {
                            var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Identification_phase, MsgType.ILL, 1);
                            if (Illegal_pkt != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_WPID, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                                // The first ILL packet must start strictly inside CE start plus 2
                                // to plus 8 seconds. For example, with CE at 10.0 s a packet at
                                // 15.3 s passes, while one at exactly 12.0 s or 18.0 s fails.
                                if (Illegal_pkt.dStartTime < (qiPacket_CE.dStartTime + 8) && Illegal_pkt.dStartTime > (qiPacket_CE.dStartTime + 2)) qiTest_WPID.UpdateTestResult(TestResult.PASS); else qiTest_WPID.UpdateTestResult(TestResult.FAIL);

                                qiTest_WPID.UpdateTestDesc("Tester sent WPID packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS) + " Limits[ " + StaticHelpers.FormatTime((qiPacket_CE.dStartTime + 2), Units.SECONDS) + "~" + StaticHelpers.FormatTime((qiPacket_CE.dStartTime + 8), Units.SECONDS) + " ]");

                                List<QIMsg> WPID_pkt = new List<QIMsg>();

                                // Reads qIvalidationhelpers[0] directly, the same helper
                                // ValidateTest passes in. Messages at or before the CE start are
                                // skipped. After that, packets of the found ILL packet's type are
                                // collected until the first Terminate, which ends the scan.
                                // Example: CE at 10 s, ILL at 13, 14 and 15 s, Terminate at 16 s
                                // and ILL at 17 s gives three collected packets.
                                foreach (var item in qIvalidationhelpers[0].qIMsgs)
                                {
                                    //Select WPID packets sent after tester sent CE packet
                                    if (item.dStartTime > qiPacket_CE.dStartTime)
                                    {
                                        //Get WPID packets until terminate packet
                                        if (item.msgType != MsgType.Terminate)
                                        {
                                            if (item.msgType == Illegal_pkt.msgType)
                                                WPID_pkt.Add(item);
                                        }
                                        else
                                            break;

                                    }
                                }
                                // Later checks refer to the last repetition sent, not the first.
                                // If the list is empty, the packet found in the phase stays the
                                // reference.
                                if (WPID_pkt.Count > 0)
                                    Illegal_pkt = WPID_pkt.Last();
                                else
                                    Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Identification_phase, MsgType.ILL, 1);

                                // The reported count covers only packets between the CE start and
                                // the first Terminate, as collected above, not every ILL packet in
                                // the capture.
                                qiTest_WPID.UpdateTestDesc("Tester sent " + WPID_pkt.Count + " consecutive WPID/lo packets.");
                                ObjComm.objhelper.ValidateConsecutivePacketTiming(qiTest_WPID, WPID_pkt, 5000, 3000);

                                //Verify the WPID packet data and CRC
                                var wpid_data = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.Magnetic_field_strength);
                                var wpid_crc = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.CRC);
                                if ((wpid_data.ParamValue ==0x238ea1) && (wpid_crc.ParamValue == 0x53c6))
                                {
                                    qiTest_WPID.UpdateTestResult(TestResult.PASS);
                                    qiTest_WPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + wpid_data.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                    qiTest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + wpid_crc.ParamValue.ToString("X"));
                                }
                                else
                                {
                                    qiTest_WPID.UpdateTestResult(TestResult.FAIL);
                                    qiTest_WPID.UpdateTestDesc("Tester sent WPID data packet is 0x" + wpid_data.ParamValue.ToString("X") + " at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                                    qiTest_WPID.UpdateTestDesc("Tester sent WPID packet With CRC value 0x" + wpid_crc.ParamValue.ToString("X"));
                                }
                                qITest.AddTest(qiTest_WPID);

                                //Get Terminate packet send by BSUT 
                                var aftr_WPID = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Terminate && x.dStartTime > Illegal_pkt.dStartTime);
                                var assertionmsg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.CoilVtgDrop && x.dStartTime > Illegal_pkt.dStartTime);
                                if (aftr_WPID != null)
                                {
                                    if (assertionmsg != null)
                                    {
                                        ObjComm.objhelper.GetT_terminatefromCoilVtg(qiTest_Tterm, assertionmsg, Illegal_pkt, testCase.m_MeasurementObj);
                                    }
                                    else
                                        ObjComm.objhelper.GetT_terminate(qiTest_Tterm, aftr_WPID, Illegal_pkt, testCase.m_MeasurementObj);
                                    // Verify time delay between last consecuitve packet and Transition packet
                                    var CepreviousPkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.Transition, 0, aftr_WPID.iMsgInd);
                                    double? timediff = (aftr_WPID.dStartTime - (CepreviousPkt?.dStartTime));
                                    double timedifference = 60d;
                                    if ((timediff > timedifference && timediff != null))
                                    {
                                        qiTest_Tterm.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                        qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                        if (CepreviousPkt != null)
                                            ModuleHelperTPR.Map_TestResult_Index_Timing(qiTest_Tterm, aftr_WPID.GlobalPktIndex, aftr_WPID.dStartTime, CepreviousPkt.dStartTime);
                                    }
                                    qITest.AddTest(qiTest_Tterm);
                                }
                                else //Add text if terminate pkt is not received
                                {
                                    // Without a Terminate after the reference packet the
                                    // sub-result fails, even when a coil voltage drop was
                                    // captured, because the assertion message is used only in the
                                    // branch above.
                                    qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                    qITest.AddTest(qiTest_Tterm);
                                }
                            }
                            else
                            {                           
                                // Reached when the Power_transfer_Phase holds no ILL packet. Last
                                // throws on an empty message list, which the catch turns into a
                                // log entry with no T-terminate sub-result.
                                var lastPkt = qi_Powerphase.qIMsgs.Last();
                                var Termination_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Complete, qi_Powerphase.index, 1);
                                if (Termination_phase != null)
                                {
                                    var lasttermPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Termination_phase, MsgType.Terminate, 1);
                                    ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qiTest_Tterm, lastPkt, lasttermPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_hi));
                                }
                                else
                                {
                                    qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                    qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(qiTest_Tterm);
                            }
                        }
                        else
                        {
                            // Reached when no Power_transfer_Phase follows the ping phase. It uses
                            // the same fallback as the branch above: the ping phase's last message
                            // against the first Terminate of the Complete phase.
                            var lastPkt = qi_Powerphase.qIMsgs.Last();
                            var Termination_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Complete, qi_Powerphase.index, 1);
                            if (Termination_phase != null)
                            {
                                var lasttermPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Termination_phase, MsgType.Terminate, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qiTest_Tterm, lastPkt, lasttermPkt, EnumHelper.GetMsgLengthfromEnum(MsgType.WPID_hi));
                            }
                            else
                            {
                                qiTest_Tterm.UpdateTestDesc("BSUT didn't removed power signal");
                                qiTest_Tterm.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(qiTest_Tterm);
                        }

                    }
                    else
                    {
                        qiTest_CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qiTest_CE.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qiTest_CE);
                    }

                }
                else
                {
                    qiTest_CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with WPID/lo,Verify the setup and re run");
                    qiTest_CE.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qiTest_CE);
                }

            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + e);
            }

            return retval;
        }
        /// <summary>
        /// Builds the two messages the wait in ExecuteTestcase tracks, in order 1 and 2: Control
        /// Error first, then the ILL packet. Each carries the text shown while it is received or
        /// not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> MsgsStatusDisplay = new List<StatusMessageElement>();

            StatusMessageElement statusMsgs = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.CommunicationEstablished)
            {
                strReceivedExpData = "Tester establishes Communication with BSUT.",
                strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!"
            };

            MsgsStatusDisplay.Add(statusMsgs);

            statusMsgs = new StatusMessageElement(MsgType.ILL, false, 2, MsgDecodedEnum.CommunicationEstablished)
            {
                strReceivedExpData = "Tester sent WPID/lo data packet.",
                strNotreceivedExpData = "Tester yet to send WPID/lo data packet, please adjust the coil!"
            };
            MsgsStatusDisplay.Add(statusMsgs);

            return new StatusMessage(MsgsStatusDisplay, 2);
        }
    }
}

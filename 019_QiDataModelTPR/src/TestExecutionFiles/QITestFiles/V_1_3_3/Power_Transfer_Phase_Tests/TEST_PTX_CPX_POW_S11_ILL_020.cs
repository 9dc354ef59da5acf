/*
 * Drives a Qi compliance case in which a proxy transmitter coil sends a looping ADT/3o packet with
 * random payload, captures the traffic, and grades the device's reaction. ExecuteTestcase must run
 * first: it queues the packet, starts the tester, prompts the operator, waits for the messages
 * listed by AddStatusMsgs, and stores the capture in qIvalidationhelpers. ValidateTest then hands
 * the first stored capture to ValidateSubTest. ValidateSubTest locates the Communication phase and
 * checks three things in order: a Control Error packet was seen, the ADT/3o packet fell in its
 * timing window, and power was removed in time. Each check is recorded as a numbered sub-result on
 * the case's result object.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_020 : TCExecutionAbstract
    {
        /// <summary>
        /// Start_Service and Stop_Service run whether or not the case is selected, so the service
        /// is opened and closed even when the capture is skipped.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qipackets = new List<QiPacket>();

                // A single packet is built and looped by the tester. Its payload comes from the
                // helper's UpdatePayload, and enableRandomPayload is set so the content is
                // randomised.
                var qipacket = new QiPacket(5, 0x00, (byte)MsgType.ADTPdu_3o, 0x00, false, false);
                qipacket.payload = new List<byte>();
                qipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x37));
                qipacket.PreambleCount = 0;
                qipacket.enableRandomPayload = true;

                qipackets.Add(qipacket);
                // Any packets left from the previous case are cleared before the new list is
                // looped, so only the ADT/3o packet is sent.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.idle, qipackets);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Proxy_TX);
                // The operator is prompted to set coupling and then load on the proxy transmitter
                // after the case has started. The order matters because the packets must be
                // flowing before the device can reach Communication.
                ObjComm.Pol_UserInteractions(TestAction.UpdateCoupling, CoilType.Proxy_TX);
                ObjComm.Pol_UserInteractions(TestAction.UpdateLoad, CoilType.Proxy_TX);

                // This blocks until the messages described by AddStatusMsgs arrive or the
                // three-minute delay runs out. The collected messages are then wrapped in a helper
                // for ValidateTest.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Proxy_TX));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        /// <summary>
        /// Only the first captured helper is validated. If nothing was captured, the whole case
        /// fails with a setup message instead of running any sub-test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // The result object's own current TestResult is passed back through
                // UpdateTestResult after ValidateSubTest has added its sub-results to it.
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
        /// Each check runs only if the one before it found its packet. A failure at any level adds
        /// that level's sub-result and stops, so the report holds between one and three entries.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool retVal = false;

            try
            {
                QITestResult Terminate_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult ADTPacketTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/3o packet", 2);
                QITestResult PowerRemove_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double RelTime = 0;


                // All three checks are made against the Communication phase found in the captured
                // phase list. Without it, no packet lookup is attempted.
                var CommsPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communication);

                if (CommsPhase != null)
                {
                    var CEPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(CommsPhase, MsgType.FWGenByteValMsg);
                    if (CEPacket != null)
                    {
                        // The Control Error check passes as soon as a FWGenByteValMsg is found.
                        // Its index and start time are mapped so the report can point to it.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Terminate_Test, CEPacket.GlobalPktIndex, CEPacket.dStartTime, CEPacket.dStartTime);
                        Terminate_Test.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(Terminate_Test);

                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CommsPhase, MsgType.ADTPdu_3o);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPacketTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // Both bounds are strict. For example, with the CE packet at 100, an
                            // ADT/3o at 105 passes, while ones at 102 or 108 fail.
                            if (Illegal_pkt.dStartTime < (CEPacket.dStartTime + (8)) && Illegal_pkt.dStartTime > (CEPacket.dStartTime + (2)))
                                ADTPacketTest.UpdateTestResult(TestResult.PASS);
                            else
                                ADTPacketTest.UpdateTestResult(TestResult.FAIL);
                            // The description records the actual start time next to the CE+2 to
                            // CE+8 limits, whether the check passed or failed.
                            ADTPacketTest.UpdateTestDesc("Tester sent ADT/3o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI) +
                                                         " Limits[ " + StaticHelpers.FormatTime(CEPacket.dStartTime + (2), Units.MILLI) + "~" +
                                                         StaticHelpers.FormatTime(CEPacket.dStartTime + (8), Units.MILLI) + " ]");


                            // The reference packet is moved from the first ADT/3o to the last one
                            // in the phase. Power removal is then timed from the final illegal
                            // packet rather than the first.
                            var Adt3os = CommsPhase.qIMsgs.FindAll(new Predicate<QIMsg>(x => x.msgType == MsgType.ADTPdu_3o));
                            if (Adt3os.Count > 0)
                                Illegal_pkt = Adt3os.Last();
                            else
                                Illegal_pkt = null;
                            ADTPacketTest.UpdateTestDesc("Tester sent " + Adt3os.Count.ToString() + " consecutive ADT/3o packets.");
                            // The spacing between the consecutive ADT/3o packets is checked by the
                            // helper on the same sub-result as the window check above.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTPacketTest, Adt3os);
                            qITest.AddTest(ADTPacketTest);
                            // These two searches find the first FW generic PDU and the first
                            // WhdrVIiloutMsg assertion that start after the last ADT/3o.
                            var FWPdu = qIvalidationhelper.qIMsgs.Find(new Predicate<QIMsg>(x => x.msgType == MsgType.FWGenericPdu && x.dStartTime > Illegal_pkt.dStartTime));
                            var Whdr = qIvalidationhelper.FWassersionMsgs.Find(new Predicate<AssersionMsg>(x => x.msgType == MsgType.WhdrVIiloutMsg && x.dStartTime > Illegal_pkt.dStartTime));
                            if (FWPdu != null)
                            {
                                // When the coil-voltage assertion exists, T-terminate is measured
                                // from it. Otherwise it is measured from the FW generic PDU.
                                if (Whdr != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(PowerRemove_Test, Whdr, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(PowerRemove_Test, FWPdu, Illegal_pkt, testCase.m_MeasurementObj);
                                // This finds the CFG packet that comes before the FW generic PDU's
                                // message index, to check the gap between them.
                                QIMsg cfgpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGpkt, MsgCategory.QIMsg, 0, FWPdu.iMsgInd);
                                var RelTm = FWPdu.dStartTime;
                                var PrevTime = cfgpkt?.dStartTime;
                                // Because cfgpkt may be null, PrevTime and deltatime are nullable.
                                // If no CFG packet is found, the comparison below is false and the
                                // result from the T-terminate helper stands.
                                var deltatime = RelTm - PrevTime;
                                Double Tddtime = 60;//60ms
                                // For example, an FW PDU at 500 with a CFG packet at 420 gives 80,
                                // which is above 60, so the sub-result is forced to FAIL.
                                if (deltatime > Tddtime)
                                {
                                    PowerRemove_Test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    PowerRemove_Test.UpdateTestResult(TestResult.FAIL);
                                    if (cfgpkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(PowerRemove_Test, FWPdu.GlobalPktIndex, FWPdu.dStartTime, cfgpkt.dStartTime);
                                }
                                qITest.AddTest(PowerRemove_Test);
                            }
                            else
                            {
                                PowerRemove_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                PowerRemove_Test.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(PowerRemove_Test);
                            }
                        }
                        else
                        {
                            // When no ADT/3o was found, the last Communication-phase message is
                            // used as the reference. Termination is then judged from the first FW
                            // generic PDU in the Power Transfer phase that follows.
                            CEPacket = CommsPhase.qIMsgs.Last();
                            var PTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, CommsPhase.index, 1);
                            if (PTphase != null)
                            {
                                var FWpdu = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.FWGenericPdu, 1);
                                // The expected length of an ADT/3o message is passed in so the
                                // helper can size its termination check for this packet type.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(PowerRemove_Test, CEPacket, FWpdu, EnumHelper.GetMsgLengthfromEnum(MsgType.ADTPdu_3o));
                            }
                            else
                            {
                                PowerRemove_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                PowerRemove_Test.UpdateTestResult(TestResult.FAIL);
                            }
                            qITest.AddTest(PowerRemove_Test);
                        }
                    }
                    else
                    {
                        // Without a CE packet, the case stops at sub-result 1 and neither the ADT
                        // nor the power-removal result is added.
                        Terminate_Test.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        Terminate_Test.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(Terminate_Test);
                    }
                }
                else
                {
                    Terminate_Test.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/3o,Verify the setup and re run");
                    Terminate_Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Terminate_Test);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed. Sub-results added before the throw stay
                // on qITest, and the method still returns retVal.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// These elements drive waitforvalidMsgs. Each pairs an expected message type with operator
        /// text for when it is received or still missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessages = new List<StatusMessageElement>();
            // The CE-type message is listed first, order 1, and the ADT/3o second, order 2,
            // matching the sequence the device is expected to produce.
            var obj1 = new StatusMessageElement(MsgType.FWGenByteValMsg, false, 1);
            obj1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            obj1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmessages.Add(obj1);

            var obj2 = new StatusMessageElement(MsgType.ADTPdu_3o, false, 2);
            obj2.strReceivedExpData = "Tester sent ADT/3o data packet.";
            obj2.strNotreceivedExpData = "Tester yet to send ADT/3o data packet, please adjust the coil!";
            statusmessages.Add(obj2);

            return new StatusMessage(statusmessages, 2);
        }
    }
}

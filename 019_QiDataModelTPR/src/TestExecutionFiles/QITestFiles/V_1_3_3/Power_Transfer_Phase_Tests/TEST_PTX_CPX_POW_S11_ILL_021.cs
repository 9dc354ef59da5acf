/*
 * Runs a Qi compliance case in which a proxy transmitter coil loops an ADT/4e packet
 * (Auxiliary_Data_Transport_4_Even) with random payload and checks how the device reacts.
 * ExecuteTestcase sets up the packet, starts the tester, asks the operator for coupling and load,
 * waits for the messages defined by AddStatusMsgs, and saves the capture. ValidateTest passes the
 * first saved capture to ValidateSubTest. ValidateSubTest works inside the Communication phase and
 * checks three things in turn: a CE packet exists, the ADT/4e timing falls within its limits, and
 * the time to power removal is acceptable. Each outcome becomes a numbered sub-result on the
 * case's result object.
 */
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_ILL_021 : TCExecutionAbstract
    {
        /// <summary>
        /// The service is started before the selection check and stopped after it, so both calls
        /// happen even when the case is not selected.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool retVal = false;

            ObjComm.Start_Service(testCase.TestId);
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> qipackets = new List<QiPacket>();

                // A single ADT/4e packet is looped. Its payload is seeded by UpdatePayload, and
                // the flag makes the tester randomise the payload on each send.
                var qipacket = new QiPacket(5, 0x00, (byte)MsgType.Auxiliary_Data_Transport_4_Even, 0x00, false, false);
                qipacket.payload = new List<byte>();
                qipacket.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x46));
                qipacket.PreambleCount = 0;
                qipacket.enableRandomPayload = true;

                qipackets.Add(qipacket);
                // Clearing the previous case first leaves only this packet list active when the
                // timer loop starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.idle, qipackets);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Proxy_TX);
                // Coupling and then load are requested from the operator only after
                // StartTestCase_V_1_3, once the tester is already transmitting.
                ObjComm.Pol_UserInteractions(TestAction.UpdateCoupling, CoilType.Proxy_TX);
                ObjComm.Pol_UserInteractions(TestAction.UpdateLoad, CoilType.Proxy_TX);

                // This waits until the listed status messages arrive or the three-minute delay
                // expires. The resulting capture becomes the single helper that ValidateTest
                // reads.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NA, CoilType.Proxy_TX));

            }
            ObjComm.Stop_Service(testCase.TestId);

            return retVal;
        }

        /// <summary>
        /// If no capture was stored, the case fails with a setup message and no sub-test runs.
        /// Otherwise only index 0 is checked.
        /// </summary>
        public override bool ValidateTest()
        {
            bool retVal = false;

            if (qIvalidationhelpers.Count > 0)
            {
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest adds its entries, the object's current TestResult is
                // written back through UpdateTestResult.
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
        /// The checks are nested, so each later check runs only when the earlier packet was found.
        /// Any failure records that step's sub-result and ends the sequence.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {

            bool retVal = false;

            try
            {
                QITestResult Terminate_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult ADTPacketTest = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4e packet", 2);
                QITestResult PowerRemove_Test = new QITestResult(this.testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double RelTime = 0;


                //Communication phase
                var CommsPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Communication);

                if (CommsPhase != null)
                {
                    // Finding the first FWGenByteValMsg in the Communication phase is enough to
                    // pass sub-result 1. Its timing is mapped for the report.
                    var CEPacket = ObjComm.objhelper.GetExpectedPacketfromPhase(CommsPhase, MsgType.FWGenByteValMsg);
                    if (CEPacket != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Terminate_Test, CEPacket.GlobalPktIndex, CEPacket.dStartTime, CEPacket.dStartTime);
                        Terminate_Test.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(Terminate_Test);

                        // Only the first ADT/4e packet is used for the window check. The last one
                        // is picked up further down.
                        var Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(CommsPhase, MsgType.Auxiliary_Data_Transport_4_Even);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPacketTest, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);

                            // The packet must start strictly after CE+2 and strictly before CE+8.
                            // For example, with the CE at 200, an ADT/4e at 204 passes, while 202
                            // or 208 fails.
                            if (Illegal_pkt.dStartTime < (CEPacket.dStartTime + (8)) && Illegal_pkt.dStartTime > (CEPacket.dStartTime + (2)))
                                ADTPacketTest.UpdateTestResult(TestResult.PASS);
                            else
                                ADTPacketTest.UpdateTestResult(TestResult.FAIL);
                            // The actual start time and both limits are written to the description
                            // on both the pass and the fail path.
                            ADTPacketTest.UpdateTestDesc("Tester sent ADT/4e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI) +
                                                         " Limits[ " + StaticHelpers.FormatTime(CEPacket.dStartTime + (2), Units.MILLI) + "~" +
                                                         StaticHelpers.FormatTime(CEPacket.dStartTime + (8), Units.MILLI) + " ]");


                            // Illegal_pkt is switched to the last ADT/4e in the phase, so the
                            // power-removal searches below start from the end of the burst.
                            var Adt4es = CommsPhase.qIMsgs.FindAll(new Predicate<QIMsg>(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Even));
                            if (Adt4es.Count > 0)
                                Illegal_pkt = Adt4es.Last();
                            else
                                Illegal_pkt = null;
                            ADTPacketTest.UpdateTestDesc("Tester sent " + Adt4es.Count.ToString() + " consecutive ADT/4e packets.");
                            // The timing between the consecutive ADT/4e packets is validated on
                            // the same sub-result that holds the window check.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTPacketTest, Adt4es);
                            qITest.AddTest(ADTPacketTest);
                            //Create Power removal test based on below packets
                            var FWPdu = qIvalidationhelper.qIMsgs.Find(new Predicate<QIMsg>(x => x.msgType == MsgType.FWGenericPdu && x.dStartTime > Illegal_pkt.dStartTime));
                            // The first WhdrVIiloutMsg assertion after the last ADT/4e is
                            // preferred for T-terminate. If it is absent, the first FW generic PDU
                            // after that packet is used instead.
                            var Whdr = qIvalidationhelper.FWassersionMsgs.Find(new Predicate<AssersionMsg>(x => x.msgType == MsgType.WhdrVIiloutMsg && x.dStartTime > Illegal_pkt.dStartTime));
                            if (FWPdu != null)
                            {
                                if (Whdr != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(PowerRemove_Test, Whdr, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(PowerRemove_Test, FWPdu, Illegal_pkt, testCase.m_MeasurementObj);
                                // This looks backward from the FW generic PDU's message index for
                                // the previous CFG packet.
                                QIMsg cfgpkt = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.CFGpkt, MsgCategory.QIMsg, 0, FWPdu.iMsgInd);
                                var RelTm = FWPdu.dStartTime;
                                var PrevTime = cfgpkt?.dStartTime;
                                // deltatime is nullable because cfgpkt may be null. A null value
                                // makes the comparison false, so no extra failure is applied.
                                var deltatime = RelTm - PrevTime;
                                Double Tddtime = 60;//60ms
                                // For example, an FW PDU at 900 with a CFG packet at 830 gives 70,
                                // which is over 60, so FAIL overrides whatever T-terminate
                                // reported. The timing is mapped only when a CFG packet exists.
                                if (deltatime > Tddtime)
                                {
                                    PowerRemove_Test.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    PowerRemove_Test.UpdateTestResult(TestResult.FAIL);
                                    if (cfgpkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(PowerRemove_Test, FWPdu.GlobalPktIndex, FWPdu.dStartTime, cfgpkt.dStartTime);
                                }
                                // Sub-result 3 is added here whether it passed or failed.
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
                            // With no ADT/4e found, the last Communication-phase message becomes
                            // the reference. The first FW generic PDU of the following Power
                            // Transfer phase is checked against it.
                            CEPacket = CommsPhase.qIMsgs.Last();
                            var PTphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, CommsPhase.index, 1);
                            if (PTphase != null)
                            {
                                var FWpdu = ObjComm.objhelper.GetExpectedPacketfromPhase(PTphase, MsgType.FWGenericPdu, 1);
                                // The expected ADT/4e message length is passed so the helper can
                                // judge termination for this packet type.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(PowerRemove_Test, CEPacket, FWpdu, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_4_Even));
                            }
                            else
                            {
                                PowerRemove_Test.UpdateTestDesc("BSUT didn't removed power signal");
                                PowerRemove_Test.UpdateTestResult(TestResult.FAIL);
                            }
                            // Sub-result 3 is added here whether or not a Power Transfer phase was
                            // found.
                            qITest.AddTest(PowerRemove_Test);
                        }
                    }
                    else
                    {
                        // A missing CE packet ends validation at sub-result 1.
                        Terminate_Test.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        Terminate_Test.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(Terminate_Test);
                    }
                }
                else
                {
                    // A missing Communication phase is reported on sub-result 1 with a setup hint.
                    // No other sub-results are created.
                    Terminate_Test.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/4e,Verify the setup and re run");
                    Terminate_Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Terminate_Test);
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged. Any sub-results already added remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return retVal;
        }

        /// <summary>
        /// This builds the status list that waitforvalidMsgs uses to decide when capture can stop
        /// and what to tell the operator.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusmessages = new List<StatusMessageElement>();
            // The CE-type message is listed first, order 1, followed by the ADT/4e, order 2.
            var obj1 = new StatusMessageElement(MsgType.FWGenByteValMsg, false, 1);
            obj1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            obj1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusmessages.Add(obj1);

            var obj2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Even, false, 2);
            obj2.strReceivedExpData = "Tester sent ADT/4e data packet.";
            obj2.strNotreceivedExpData = "Tester yet to send ADT/4e data packet, please adjust the coil!";
            statusmessages.Add(obj2);

            return new StatusMessage(statusmessages, 2);
        }
    }
}

/*
 * Runs one power-transfer compliance case in two stages. ExecuteTestcase has the tester repeat a
 * packet whose single payload byte is a random value from getEPTRandomPayload, drives the capture
 * session and stores the captured messages as a QIvalidationhelper. ValidateTest later hands the
 * first stored helper to ValidateSubTest. ValidateSubTest finds the power transfer phase, checks
 * that the End_Power_Transfer packet carries the same random byte, and measures the spacing of
 * consecutive End_Power_Transfer packets. It then judges T-terminate from the next coil voltage
 * assertion or Configuration packet. The eptRandom field is the state shared between the stages,
 * so both must run on the same instance, execution first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    internal class TEST_PTX_CPX_POW_S11_EPT_014 : TCExecutionAbstract
    {
        /// <summary>
        /// Random payload byte sent by the tester during execution and compared at validation with
        /// the decoded ReservedByte element; it is the only link between the two stages.
        /// </summary>
        byte eptRandom = 0x00;
        /// <summary>
        /// Drives capture only. The returned flag is never changed here, so pass or fail is decided
        /// later by ValidateTest from the messages stored in qIvalidationhelpers.
        /// </summary>
        public override bool ExecuteTestcase()
        {

            bool GetTestResult = false;

            // Start_Service and Stop_Service sit outside the selection check, so both are called
            // whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 0xDF);


            if (testCase.TestResultObject.m_IsSelected)
            {
                // Read fresh on each run and kept in the field, because ValidateSubTest compares
                // the decoded byte with this same value.
                eptRandom = ObjComm.objhelper.getEPTRandomPayload();
                List<QiPacket> PingPackets = new List<QiPacket>();

                // Builds the one packet the tester repeats: the second byte argument is 0x02 (from
                // the binary string "00000010") and the other two are zero. Its payload is only
                // the random byte, and it has no preamble.
                QiPacket PingPacket_1 = new QiPacket(5.00, Convert.ToByte("00000000", 2), Convert.ToByte("00000010", 2), Convert.ToByte("00000000", 2), false, false);
                PingPacket_1.payload = new List<byte>() { eptRandom };
                PingPacket_1.PreambleCount = 0;
                PingPackets.Add(PingPacket_1);

                // The steps run in a fixed order: clear the previous case, load the repeating
                // packet list, start the test case, prompt the user, then wait for messages.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Repetitive, PingPackets);

                ObjComm.StartTestCase_V_1_3(4, CoilType.PRUT,
                    SectionID.Primary_Phase_power_transfer_phase, false, false, null,
                    false, -1, true, 0, false, false,
                    -1, QISpecVersion.V_1_3_3);

                // Prompts for coil placement first and then for the test case; both come after
                // StartTestCase_V_1_3 and before the wait.
                ObjComm.Pol_UserInteractions(TestAction.Coil, CoilType.PRUT, true, true);
                ObjComm.Pol_UserInteractions(TestAction.testcase, CoilType.PRUT, true, true);

                // Waits with a one-minute limit while AddStatusMsgs supplies the progress texts.
                // Whatever Getupdatedmsgs then returns is stored as subtest A for PRUT, one entry
                // per selected run.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A, CoilType.PRUT));

            }

            ObjComm.Stop_Service(testCase.TestId, null);

            return GetTestResult;
        }
        /// <summary>
        /// Fails the whole case with a setup message when execution stored no capture, for example
        /// when the case was not selected. Otherwise only the first stored helper is validated.
        /// </summary>
        public override bool ValidateTest()
        {

            bool GetTestResult = false;


            if (qIvalidationhelpers.Count > 0)
            {
                GetTestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the parent's current result back through UpdateTestResult after
                // ValidateSubTest has added its children.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");


            }

            return GetTestResult;


        }

        /// <summary>
        /// Three child results are built up front (EPT content, EPT timing, T-terminate) and added
        /// to qITest as the checks proceed. A missing phase or packet ends the chain with a FAIL on
        /// the result reached so far. An exception is only logged, so children already added stay,
        /// the rest are never added, and the returned flag stays false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool GetTestResult = false;

            try
            {

                QITestResult GotEPTResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify EPT/resreved packet", QITestResultTypeEnum.CreateNewTestCase);
                QITestResult MeasureGot = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure timing of EPT/resreved packet", QITestResultTypeEnum.TestValueInfo);
                QITestResult GotTterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", QITestResultTypeEnum.TestValueFailinfo);

                double dFirstpwrAppliedTime = 0.00;

                // Locates the power transfer phase that ends in End_Power_Transfer. A null means
                // the capture never showed it, and only the EPT result is reported, as failed.
                QIPhaseControl powerTransphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, MsgType.End_Power_Transfer);
                if (powerTransphase != null)
                {
                    // An AFC packet at position 1 of the phase must exist before the EPT packet is
                    // looked for. Without it, the EPT result fails with the setup message.
                    QIMsg PowertransferMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransphase, MsgType.AFC, 1);
                    if (PowertransferMsg != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(powerTransphase, MsgType.End_Power_Transfer, 0);

                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(GotEPTResult, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // The decoded ReservedByte is matched against eptRandom. For example,
                            // a random byte of 0x5A passes only if the element decodes to 0x5A. A
                            // null element would throw and end in the catch block.
                            QIMsgElement decodedAlgn = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.ReservedByte);
                            if (decodedAlgn.ParamValue == eptRandom)
                            {
                                GotEPTResult.UpdateTestResult(TestResult.PASS);
                                GotEPTResult.UpdateTestDesc("Tester sent EPT/resreved data packet at " + StaticHelpers.FormatTime( Illegal_pkt.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                GotEPTResult.UpdateTestResult(TestResult.FAIL);
                                GotEPTResult.UpdateTestDesc("Tester unable to send EPT/resreved data packet at " + StaticHelpers.FormatTime( Illegal_pkt.dStartTime, Units.SECONDS));


                            }
                            qITest.AddTest(GotEPTResult, true);

                            // Timing validation
                            List<QIMsg> sametypemsgs = powerTransphase.qIMsgs.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            if (sametypemsgs.Count > 0)
                                Illegal_pkt = sametypemsgs.Last();
                            else
                                Illegal_pkt = null;
                            MeasureGot.UpdateTestDesc("Tester sent " + sametypemsgs.Count + " consecutive EPT packets.");
                            // The consecutive-packet check receives the limits 5000 and 3000 and
                            // writes its verdict into MeasureGot.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(MeasureGot, sametypemsgs, 5000, 3000);
                            qITest.AddTest(MeasureGot, true);


                            // T-terminate is measured only when an Over_Voltage_Protection phase
                            // follows the power transfer phase. Otherwise the result fails as
                            // power not removed.
                            QIPhaseControl OverVltPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Over_Voltage_Protection, powerTransphase.index, 1, MsgType.Control_Error);
                            if (OverVltPhase != null)
                            {
                                // The first Configuration packet starting after the last EPT is
                                // the fallback end point for T-terminate. It may be null, which
                                // the detach check below tolerates.
                                QIMsg invalidLength = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Configuration && x.dStartTime > Illegal_pkt.dStartTime);

                                // A coil voltage assertion after the last EPT, when present, is
                                // used as the end point instead of the Configuration packet.
                                AssersionMsg coilvtg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.BSUTCoilvoltage && x.dStartTime > Illegal_pkt.dStartTime);
                                if (coilvtg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(GotTterminate, coilvtg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(GotTterminate, invalidLength, Illegal_pkt, testCase.m_MeasurementObj);


                                // Looks back from the Configuration packet to the previous
                                // Charge_Status message. Both times are nullable, and a lifted
                                // comparison involving null yields false, so a missing packet
                                // skips the detach failure instead of failing it.
                                QIMsg PowerOnPkt = invalidLength == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Charge_Status, MsgCategory.QiMessage, 0, invalidLength.iMsgInd);
                                double? AFCFGpktStTime = invalidLength?.dStartTime;
                                double? dTimetoDetach = PowerOnPkt?.dStartTime;
                                // Detach fails when the Configuration packet starts more than 60 s
                                // after that Charge_Status. For example, 130.0 - 65.0 = 65 > 60
                                // fails, while 100.0 - 65.0 = 35 keeps whatever the T-terminate
                                // helper set.
                                if (AFCFGpktStTime - dTimetoDetach > 60)
                                {
                                    GotTterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    GotTterminate.UpdateTestResult(TestResult.FAIL);
                                    if (PowerOnPkt != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(GotTterminate, invalidLength.GlobalPktIndex, invalidLength.dStartTime, PowerOnPkt.dStartTime);
                                }
                                qITest.AddTest(GotTterminate, true);
                            }
                            else
                            {
                                GotTterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                GotTterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(GotTterminate, true);
                            }
                        }
                        else
                        {
                            // Reached when the phase holds no End_Power_Transfer packet at
                            // position 0; only the EPT result is added.
                            GotEPTResult.UpdateTestResult(TestResult.FAIL);
                            GotEPTResult.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(GotEPTResult, true);
                        }
                    }
                    else
                    {
                        GotEPTResult.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        GotEPTResult.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(GotEPTResult, true);
                    }

                }

                else
                {
                    GotEPTResult.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    GotEPTResult.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(GotEPTResult, true);
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id and not rethrown, so the caller still
                // receives false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ReportError, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return GetTestResult;
        }

        /// <summary>
        /// Builds the progress texts shown while waitforvalidMsgs waits. One element watches AFC
        /// with count 1, and the other watches End_Power_Transfer with count 2; each has a text for
        /// received and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            //Status message Display
            List<StatusMessageElement> StatusMsgelements = new List<StatusMessageElement>();
            StatusMessageElement st_ping = new StatusMessageElement(MsgType.AFC, false, 01, MsgDecodedEnum.BpNegotiationStatus);
            st_ping.strReceivedExpData = "Tester establishes Communication with BSUT.";
            st_ping.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMsgelements.Add(st_ping);
            StatusMessageElement st_ss = new StatusMessageElement(MsgType.End_Power_Transfer, false, 2, MsgDecodedEnum.BpNegotiationStatus);
            st_ss.strReceivedExpData = "Tester sent EPT/null data packet.";
            st_ss.strNotreceivedExpData = "Tester yet to send EPT/null, please adjust the coil!";
            StatusMsgelements.Add(st_ss);

            StatusMessage obj_statusmsg = new StatusMessage(StatusMsgelements, 2);
            return obj_statusmsg;
        }
    }
}

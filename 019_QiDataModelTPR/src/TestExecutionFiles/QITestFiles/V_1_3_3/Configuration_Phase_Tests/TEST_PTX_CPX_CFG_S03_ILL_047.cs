/*
 * Checks the configuration phase by having the test equipment send one packet of a randomly chosen
 * reserved type after identification, and then judging whether the unit under test stops power
 * transfer in time. The chosen type is kept in randomPacket by ExecuteTestcase, which also sends
 * the packet, waits for traffic and saves the capture in qIvalidationhelpers. ValidateTest hands
 * the first saved capture to ValidateSubTest, which records detection, extended identification and
 * T_terminate sub-results. Because ValidateSubTest and AddStatusMsgs read randomPacket.First(),
 * they depend on ExecuteTestcase having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_047 : TCExecutionAbstract
    {
        /// <summary>
        /// Empty until ExecuteTestcase assigns it; calling First() on it before then throws
        /// InvalidOperationException.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        public override bool ExecuteTestcase()
        {
            bool _returnVal = false;
            // Start_Service is called whether or not the test is selected, and it is paired with
            // the Stop_Service call before the return.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<Byte> pkt = new List<byte>();

                // The byte list is the reserved message type as its header byte, followed by the
                // payload that UpdatePayload generates for that type; it must be complete before
                // StartTestCase_V_1_3 receives it.
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                pkt.Add((byte)randomPacket.First());
                pkt.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));

                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx_SPEC_A4WP, SectionID.Configuration_Phase, false, true, pkt);
                //startTestcase,trigger test equipment to follow LPP and start streaming messages
                ObjComm.Pol_UserInteractions(TestAction.STARTLPP, CoilType.PTx_SPEC_A4WP);

                // Add user confirmation
                ObjComm.Pol_UserInteractions(TestAction.CONTINUETEST, CoilType.PTx_SPEC_A4WP);

                //validate
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Captured messages reach validation only through qIvalidationhelpers; skipping
                // this line leaves ValidateTest with nothing to check.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilTesting, CoilType.PTx_SPEC_A4WP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            // The return value is left false; the capture is passed on through qIvalidationhelpers
            // instead.
            return _returnVal;
        }
        public override bool ValidateTest()
        {
            bool _returnVal = false;
            // An empty list means no capture was made, which is reported as Undefined with a
            // re-run hint rather than as FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                _returnVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Undefined);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _returnVal;
        }
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _returnVar = false;
            try
            {
                // There are three numbered sub-results; which of them reach qITest depends on the
                // branch taken below.
                QITestResult Detectpacket = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Reserved packet", 1);
                QITestResult IDPacketsent = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult Detachpacktime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);
                double dStarttime = 0;

                List<QIMsg> qIMsgsToConsider = new List<QIMsg>();

                List<MsgType> msgs = new List<MsgType>()
                    {
                        MsgType.Identification,
                        MsgType.Ext_Identification,
                        randomPacket.First()
                    };
                List<List<QIMsg>> qIMsgs = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, msgs, -1);
                QIMsg QIMsgextId = null;
                // Each candidate sequence is scanned, and the first one holding an extended
                // identification message is copied into qIMsgsToConsider. If none holds one, the
                // list stays empty, so the reserved-packet search yields null and the result
                // becomes Undefined.
                if (qIMsgs.Count > 0)
                {
                    foreach (List<QIMsg> _qIMsgs in qIMsgs)
                    {
                        QIMsgextId = _qIMsgs.Find(x => (x.msgType == MsgType.Ext_Identification));
                        if (QIMsgextId != null)
                        {
                            qIMsgsToConsider.AddRange(_qIMsgs);
                            break;
                        }
                    }
                    // Only a reserved packet that starts later than the extended identification
                    // message counts; with extended identification at 5.0 s, a reserved packet at
                    // 4.8 s is ignored and one at 5.2 s is used.
                    QIMsg Illegal_pkt = qIMsgsToConsider.Find(x => (x.msgType == randomPacket.First()) && (x.dStartTime > QIMsgextId.dStartTime));
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Detectpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Detectpacket.UpdateTestResult(TestResult.PASS);
                        Detectpacket.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(Detectpacket);
                        ObjComm.objhelper.VerifyIdentificationPacket(IDPacketsent, QIMsgextId);
                        qITest.AddTest(IDPacketsent);
                        // The firmware assertion list is searched first for a coil-voltage-off
                        // event after the reserved packet; T_terminate is measured from the
                        // reserved packet to that event.
                        AssersionMsg FW_CoilVtg_Off = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.I_DCP_COIL_VOLTAGE_OFF)
                                                               && (x.dStartTime > Illegal_pkt.dStartTime));
                        if (FW_CoilVtg_Off != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Detachpacktime, FW_CoilVtg_Off, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // If there is no such assertion, the full message capture is searched
                            // for a remove-power message after the reserved packet; when both are
                            // missing, the termination sub-test fails.
                            QIMsg removeVoltagemsg = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == (int)MsgType.I_EPP_REMOVE_POWER)
                                                         && (x.dStartTime > Illegal_pkt.dStartTime));
                            if (removeVoltagemsg != null)
                            {
                                ObjComm.objhelper.GetT_terminate(Detachpacktime, removeVoltagemsg, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                Detachpacktime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                Detachpacktime.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        qITest.AddTest(Detachpacktime);
                    }
                    else
                    {
                        // A reserved packet that cannot be found points to a setup problem, so it
                        // is reported as Undefined, not FAIL.
                        Detectpacket.UpdateTestResult(TestResult.Undefined);
                        Detectpacket.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                        qITest.AddTest(Detectpacket);
                    }
                }
                else
                {
                    // With no matching sequence, ValidateIllegalPacketsTermination evaluates the
                    // capture using the expected length of the reserved type, and only the
                    // detection sub-result is recorded.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Detectpacket, qIvalidationhelper, randomPacket.First().GetMsgLengthfromEnum());
                    qITest.AddTest(Detectpacket);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with the test id; results added before the exception stay in
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return _returnVar;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            // A single status entry tracks the chosen reserved type, with one text for when it has
            // been received and one for when it has not.
            StatusMessageElement _s1 = new StatusMessageElement(randomPacket.First(), false, 1, MsgDecodedEnum.RAW);
            _s1.strReceivedExpData = "Tester sent Reserved data packet.";
            _s1.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";

            //Add them to msgList
            statusMsgs.Add(_s1);

            return new StatusMessage(statusMsgs, 1);
        }
    }
}

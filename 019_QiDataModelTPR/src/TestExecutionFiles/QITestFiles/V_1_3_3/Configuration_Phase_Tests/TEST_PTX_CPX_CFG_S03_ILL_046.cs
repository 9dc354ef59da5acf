/*
 * Runs a configuration-phase check in which the test equipment sends one data packet of a reserved
 * type after the identification packets, and the unit under test is expected to end power
 * transfer. ExecuteTestcase picks the reserved type into randomPacket, builds and sends the
 * packet, waits for captured traffic and stores it as a QIvalidationhelper. ValidateTest then
 * passes the first stored helper to ValidateSubTest. ValidateSubTest finds the reserved packet,
 * checks the extended identification packet and measures the termination time. ExecuteTestcase has
 * to run first, because the other methods call randomPacket.First().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_046 : TCExecutionAbstract
    {
        /// <summary>
        /// Starts empty and is filled only by ExecuteTestcase, so First() here throws
        /// InvalidOperationException if ValidateSubTest or AddStatusMsgs runs before it.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        public override bool ExecuteTestcase()
        {
            bool _returnVal = false;
            // The service is started before the selection check, and it is stopped at the end
            // either way, so an unselected test still opens and closes it.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The packet sent is the reserved type's value as its first byte, followed by the
                // payload bytes that UpdatePayload returns for that type.
                List<Byte> pkt = new List<byte>();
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
                // This is the only place that fills qIvalidationhelpers; for an unselected test
                // the list stays empty and ValidateTest reports Undefined.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilTesting, CoilType.PTx_SPEC_A4WP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return _returnVal;
        }
        public override bool ValidateTest()
        {
            bool _returnVal = false;
            // Only the first captured helper is checked; ValidateSubTest writes its sub-results
            // into testCase.TestResultObject, and the next line reapplies the resulting
            // TestResult.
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
                // The sub-results are numbered 1 to 3 and are added to qITest only when the path
                // taken reaches them.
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
                // The first sequence that contains an extended identification message is kept. If
                // no sequence has one, qIMsgsToConsider stays empty, the Find below returns null
                // without running its lambda, and the Undefined branch is taken.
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
                    // The reserved packet must start after the extended identification message;
                    // for example, with extended identification at 2.10 s and reserved packets at
                    // 1.90 s and 2.35 s, the one at 2.35 s is chosen.
                    QIMsg Illegal_pkt = qIMsgsToConsider.Find(x => (x.msgType == randomPacket.First()) && (x.dStartTime > QIMsgextId.dStartTime));
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Detectpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Detectpacket.UpdateTestResult(TestResult.PASS);
                        Detectpacket.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(Detectpacket);
                        ObjComm.objhelper.VerifyIdentificationPacket(IDPacketsent, QIMsgextId);
                        qITest.AddTest(IDPacketsent);
                        // T_terminate is first taken from the earliest firmware coil-voltage-off
                        // assertion that follows the reserved packet; the message types are
                        // compared as integers.
                        AssersionMsg FW_CoilVtg_Off = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.I_DCP_COIL_VOLTAGE_OFF)
                                                               && (x.dStartTime > Illegal_pkt.dStartTime));
                        if (FW_CoilVtg_Off != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Detachpacktime, FW_CoilVtg_Off, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // As a fallback, the whole capture, not just the chosen sequence, is
                            // searched for a remove-power message after the reserved packet; if
                            // neither message is found, the measurement is marked FAIL.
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
                        Detectpacket.UpdateTestResult(TestResult.Undefined);
                        Detectpacket.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                        qITest.AddTest(Detectpacket);
                    }
                }
                else
                {
                    // When no sequence matched at all, the check is left to
                    // ValidateIllegalPacketsTermination, given the reserved type's message length;
                    // only the detection result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Detectpacket, qIvalidationhelper, randomPacket.First().GetMsgLengthfromEnum());
                    qITest.AddTest(Detectpacket);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged; any sub-results already added to qITest are kept.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + " --> ValidateTest()" + ex.ToString());
            }
            return _returnVar;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement _s1 = new StatusMessageElement(randomPacket.First(), false, 1, MsgDecodedEnum.RAW);
            _s1.strReceivedExpData = "Tester sent Reserved data packet.";
            _s1.strNotreceivedExpData = "Tester yet to send Reserved data packet, please adjust the coil!";

            //Add them to msgList
            statusMsgs.Add(_s1);

            // waitforvalidMsgs receives this status list while ExecuteTestcase runs, after
            // randomPacket has been set.
            return new StatusMessage(statusMsgs, 1);
        }
    }
}

/*
 * Checks the configuration phase: the test equipment sends one packet of a reserved message type
 * after the identification packets, and the unit under test should then terminate power transfer.
 * ExecuteTestcase chooses that type into randomPacket, sends it, waits for traffic and keeps the
 * capture in qIvalidationhelpers. ValidateTest passes the first capture to ValidateSubTest, which
 * records whether the reserved packet was seen, checks the extended identification packet, and
 * measures T_terminate from a coil-voltage-off assertion or a remove-power message. Both
 * ValidateSubTest and AddStatusMsgs use randomPacket.First(), so ExecuteTestcase must run before
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataModelTPR;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    class TEST_PTX_CPX_CFG_S03_ILL_048 : TCExecutionAbstract
    {
        /// <summary>
        /// Holds the reserved type for this run; it is empty until ExecuteTestcase sets it, and
        /// First() on the empty list throws InvalidOperationException.
        /// </summary>
        List<MsgType> randomPacket = new List<MsgType>();

        public override bool ExecuteTestcase()
        {
            bool _returnVal = false;
            // The service is opened before the selection check and closed at the end on every path
            // through this method.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false);
            if (testCase.TestResultObject.m_IsSelected)
            {

                List<Byte> pkt = new List<byte>();
                randomPacket = ObjComm.objhelper.getRandomReservedPacket(1);
                // The packet is built as the reserved type's byte value followed by the payload
                // from UpdatePayload for that same value.
                pkt.Add((byte)randomPacket.First());
                pkt.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomPacket.First()));

                ObjComm.StartTestCase_V_1_3(6, CoilType.PTx_SPEC_A4WP, SectionID.Configuration_Phase, false, true, pkt);
                //startTestcase,trigger test equipment to follow LPP and start streaming messages
                ObjComm.Pol_UserInteractions(TestAction.STARTLPP, CoilType.PTx_SPEC_A4WP);

                // Add user confirmation
                ObjComm.Pol_UserInteractions(TestAction.CONTINUETEST, CoilType.PTx_SPEC_A4WP);

                //validate
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is stored here for ValidateTest to use later; if the test is not
                // selected, nothing is added and validation reports Undefined.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.CoilTesting, CoilType.PTx_SPEC_A4WP));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null, false);
            return _returnVal;
        }
        public override bool ValidateTest()
        {
            bool _returnVal = false;
            // Only index 0 is validated; its sub-results go into testCase.TestResultObject, and
            // the following call reapplies the resulting TestResult.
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
                // Sub-results 1 to 3 cover packet detection, the extended identification bit field
                // and T_terminate; a result is only added once its branch runs.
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
                if (qIMsgs.Count > 0)
                {
                    // The loop keeps the first sequence that contains an extended identification
                    // message. If no sequence contains one, qIMsgsToConsider is empty, Find
                    // returns null without using QIMsgextId, and detection is set to Undefined.
                    foreach (List<QIMsg> _qIMsgs in qIMsgs)
                    {
                        QIMsgextId = _qIMsgs.Find(x => (x.msgType == MsgType.Ext_Identification));
                        if (QIMsgextId != null)
                        {
                            qIMsgsToConsider.AddRange(_qIMsgs);
                            break;
                        }
                    }
                    // A reserved packet counts only if it starts after the extended identification
                    // message; for example, extended identification at 3.00 s and a reserved
                    // packet at 3.40 s give a match, while one at 2.90 s does not.
                    QIMsg Illegal_pkt = qIMsgsToConsider.Find(x => (x.msgType == randomPacket.First()) && (x.dStartTime > QIMsgextId.dStartTime));
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Detectpacket, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        Detectpacket.UpdateTestResult(TestResult.PASS);
                        Detectpacket.UpdateTestDesc("Tester sent Reserved data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.SECONDS));
                        qITest.AddTest(Detectpacket);
                        ObjComm.objhelper.VerifyIdentificationPacket(IDPacketsent, QIMsgextId);
                        qITest.AddTest(IDPacketsent);
                        // For T_terminate, a firmware coil-voltage-off assertion that follows the
                        // reserved packet is preferred; the message types are compared as
                        // integers.
                        AssersionMsg FW_CoilVtg_Off = qIvalidationhelper.FWassersionMsgs.Find(x => ((int)x.msgType == (int)MsgType.I_DCP_COIL_VOLTAGE_OFF)
                                                               && (x.dStartTime > Illegal_pkt.dStartTime));
                        if (FW_CoilVtg_Off != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(Detachpacktime, FW_CoilVtg_Off, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // The remove-power fallback searches every captured message, not just
                            // the selected sequence; if it is also absent, the sub-result is FAIL.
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
                        // A missing reserved packet is treated as a setup problem, so it is
                        // reported as Undefined.
                        Detectpacket.UpdateTestResult(TestResult.Undefined);
                        Detectpacket.UpdateTestDesc("Tester unable to send Reserved packet, Verify the setup and rerun");
                        qITest.AddTest(Detectpacket);
                    }
                }
                else
                {
                    // When no sequence matched, ValidateIllegalPacketsTermination judges the
                    // capture from the reserved type's message length, and only the detection
                    // result is added.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(Detectpacket, qIvalidationhelper, randomPacket.First().GetMsgLengthfromEnum());
                    qITest.AddTest(Detectpacket);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and does not propagate; results already added to qITest
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return _returnVar;
        }
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgs = new List<StatusMessageElement>();

            StatusMessageElement _s1 = new StatusMessageElement(randomPacket.First(), false, 1, MsgDecodedEnum.RAW);
            // The texts use the description of the chosen reserved type, so they name the actual
            // packet that waitforvalidMsgs is waiting for.
            _s1.strReceivedExpData = "Tester sent " + randomPacket.First().GetEnumDescription(true) + " data packet.";
            _s1.strNotreceivedExpData = "Tester yet to send " + randomPacket.First().GetEnumDescription(true) + " data packet, please adjust the coil!";

            //Add them to msgList
            statusMsgs.Add(_s1);

            return new StatusMessage(statusMsgs, 1);
        }
    }
}

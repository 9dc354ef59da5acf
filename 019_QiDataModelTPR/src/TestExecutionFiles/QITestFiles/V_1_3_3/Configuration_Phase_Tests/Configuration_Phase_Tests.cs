/*
 * Three compliance test cases for the configuration phase, and all three follow the same pattern.
 * ExecuteTestcase starts the service and, if the case is selected, sets up test case 5 or 6 with a
 * payload, starts power transfer and polling, waits for the status built by AddStatusMsgs, and
 * stores the captured messages in a QIvalidationhelper. ValidateTest then runs ValidateSubTest on
 * the first stored helper, which adds numbered child result nodes to the test result; if nothing
 * was captured, ValidateTest marks the case Invalid instead. The first class keeps the random
 * version byte and manufacturer code it sent in fields, so validation can read them back. The
 * other two check which packet follows the Identification packet and measure T_terminate after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Sends a configuration payload with a random version byte and a random manufacturer code. It
    /// then checks that a Configuration packet was sent and that the Identification packet matches
    /// the version nibbles.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_VMC_005 : TCExecutionAbstract
    {
        List<byte> payload = new List<byte>();
        /// <summary>
        /// Chosen in ExecuteTestcase and read back in ValidateSubTest; it stays 0 until
        /// ExecuteTestcase runs on a selected case.
        /// </summary>
        uint mancode = 0;
        /// <summary>
        /// Holds the one random nonzero byte whose nibbles ValidateSubTest compares with the
        /// Identification packet. It is empty until ExecuteTestcase fills it, so validating first
        /// makes First() throw, and the catch in ValidateSubTest only logs that.
        /// </summary>
        List<byte> MajorMinor = new List<byte>();

        public override void PreExecutionCheck()
        {

        }

        /// <summary>
        /// Returns true unconditionally, so this step never blocks validation.
        /// </summary>
        public override bool PreValidationCheck()
        {
  
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;

            // Start_Service and Stop_Service bracket the run with the test id, and Stop_Service
            // runs whether or not the case is selected.
            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // Payload layout, eight bytes: 0x71, the version byte, the manufacturer code high
                // byte, then its low byte, then four random bytes.
                List<byte> Templist = new List<byte> { 0x71 };
                MajorMinor = ObjComm.objhelper.getrandomData_nonzero(1);
                Templist.AddRange(MajorMinor);
                // Example: mancode 0x1234 is added below as 0x12 then 0x34. Shift binds tighter
                // than &, so the high byte is (mancode >> 8) & 0xFF.
                mancode = ModuleHelperTPR.RandomValueWithinRange(0x1,0xFFFE);
                Templist.Add((byte)(mancode >> 8 & 0xFF));
                Templist.Add((byte)(mancode & 0xFF));
                List<byte> x1 = ObjComm.objhelper.getrandomData(4);
                // Clears the top bit of the first of the four random bytes, so that byte lies in
                // 0x00 to 0x7F.
                x1[0] = (byte)(x1[0] & 0x7F);
                Templist.AddRange(x1);
                // testcase id = 5
                ObjComm.StartTestCase_V_1_3(5, m_CoilType, m_SectionID, false,
                                                      true, Templist, false, -1, true, 0, false, false, -1);
                // Power transfer and polling start only after the test case is configured, so the
                // run uses this payload.
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, m_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Polling, m_CoilType, true, true);
                // Waits for the status from AddStatusMsgs, a Configuration packet, before the
                // captured messages are read. The values 10 and 180 are passed to waitforvalidMsgs
                // as they are.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Each selected run adds one helper, and ValidateTest reads only the first one.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, m_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            // An empty list, as when the case was not selected, gives Invalid with a setup hint
            // instead of running the sub-checks.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first captured helper is validated, and the child nodes go onto the
                // case's own result object.
                res = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Applies again the result that ValidateSubTest left on the result object, after
                // the child nodes have been added.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return res;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Three child nodes, numbered 1 to 3, are created here: Configuration presence,
            // version check and manufacturer code. Each reaches qITest only on the paths that call
            // AddTest.
            bool res = false;
            try
            {
                // Create result nodes
                QITestResult _ConfigpktPresenceResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify configuration packet", 1);
                QITestResult _verifyidpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify major and minor version", 2);
                QITestResult _verifymancode = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Manufacturer code", 3);

                // Validating Configpkt
                QIPhaseControl temqIphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Identification_And_Configuration_Phase);
                if (temqIphase != null)
                {
                    QIMsg idpkt =ObjComm.objhelper.GetExpectedPacketfromPhase(temqIphase, MsgType.Configuration);
                    if (idpkt != null)
                    {
                        // Links the node to the packet's global index and its start and stop
                        // times, so the report can point at the packet.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_ConfigpktPresenceResult, idpkt.GlobalPktIndex, idpkt.dStartTime, idpkt.dStopTime);
                        _ConfigpktPresenceResult.UpdateTestResult(TestResult.PASS);
                        _ConfigpktPresenceResult.UpdateTestDesc("Tester sent Configuration packet at " + StaticHelpers.FormatTime(idpkt.dStartTime, Units.MILLI));
                        qITest.AddTest(_ConfigpktPresenceResult);
                    }
                    else
                    {
                        _ConfigpktPresenceResult.UpdateTestResult(TestResult.FAIL);
                        _ConfigpktPresenceResult.UpdateTestDesc("Tester failed to send Configuration packet");
                        qITest.AddTest(_ConfigpktPresenceResult);
                    }
                
                    // The Identification packet is looked up in the same phase whether or not the
                    // Configuration packet was found.
                    QIMsg idpkt1 = ObjComm.objhelper.GetExpectedPacketfromPhase(temqIphase, MsgType.Identification);
                    if (idpkt1 != null)
                    {                       
                         // Expected values come from the sent version byte: the low nibble goes
                         // first and the high nibble second. For byte 0x21 these are 1 and 2, and
                         // -1 is passed through as it is.
                         ObjComm.objhelper.VerifyIdentificationPacket(_verifyidpkt, idpkt1, -1, MajorMinor.First() & 0x0f, (MajorMinor.First() >> 4) & 0x0F);
                        qITest.AddTest(_verifyidpkt);
                        // These four codes set the manufacturer-code node to Invalid. Every other
                        // code gives PASS, with no comparison against a received field.
                        if ((mancode == 0x0) || (mancode == 0x24) || (mancode == 0xACCA) || (mancode == 0xFFFF))
                            _verifymancode.UpdateTestResult(TestResult.Invalid);
                        else
                            _verifymancode.UpdateTestResult(TestResult.PASS);

                        // Codes up to 0xFF get a "0x00" prefix, so 0x3A is shown as 0x003A, while
                        // 0x1234 is shown as 0x1234.
                        if (mancode > 0xFF)
                            _verifymancode.UpdateTestDesc("Tester set PRMC field is 0x" + mancode.ToString("X"));
                        else
                            _verifymancode.UpdateTestDesc("Tester set PRMC field is 0x00" + mancode.ToString("X"));
                        qITest.AddTest(_verifymancode);
                    }
                    else
                    {
                        // With no Identification packet, the version node is set Invalid here and
                        // the manufacturer-code node is left unset.
                        _verifyidpkt.UpdateTestResult(TestResult.Invalid);
                        _verifyidpkt.UpdateTestDesc("Tester failed to send ID packet, Verify the setup and rerun");
                    }
                }
                else
                {
                    _ConfigpktPresenceResult.UpdateTestResult(TestResult.FAIL);
                    _ConfigpktPresenceResult.UpdateTestDesc("Tester failed to send configuration packet,verify the setup and rerun");
                    qITest.AddTest(_ConfigpktPresenceResult);
                }

            

            }
            catch (System.Exception ex)
            {
                // Any exception, such as from an empty MajorMinor, is only logged. Nodes added
                // before it stay in qITest, and the method returns res.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);

            }

            return res;
        }

        /// <summary>
        /// Builds the status that the wait in ExecuteTestcase watches: one element for the
        /// Configuration packet, with text for when it has been seen and for while it is still
        /// awaited.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _configpkt = new StatusMessageElement(MsgType.Configuration, false, 1);
            _configpkt.strReceivedExpData = "Tester sent Configuration data packet.";
            _configpkt.strNotreceivedExpData = "Tester yet to send Configuration data packet, please adjust the coil!";
            _statusMessageElements.Add(_configpkt);

            StatusMessage _statusMessage = new StatusMessage(_statusMessageElements, 1);
            return _statusMessage;
        }
    }

    /// <summary>
    /// Sends 0x03 plus one random byte and expects a Control Error packet after the Identification
    /// packet. It then checks the Identification packet with value 1 and measures T_terminate after
    /// the Control Error packet.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_001 : TCExecutionAbstract
    {
        /// <summary>
        /// Filled with one random byte in ExecuteTestcase and used only to build the payload.
        /// </summary>
        List<byte> payload = new List<byte>();
        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The payload is two bytes, 0x03 followed by the random byte, for example 0x03,
                // 0x5C.
                payload = ObjComm.objhelper.getrandomData(1);
                List<byte> Templist = new List<byte> { 0x03 };
                Templist.AddRange(payload);
                // testcase id = 6
                ObjComm.StartTestCase_V_1_3(6, m_CoilType, m_SectionID, false,
                                                     true, Templist, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, m_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Polling, m_CoilType, true, true);

                // Waits for the Control Error status from AddStatusMsgs, using the one-minute
                // timing parameter as the second argument.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, m_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            if (qIvalidationhelpers.Count > 0)
            {
                res = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return res;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            try
            {
                // Create result nodes
                QITestResult _censignpktPresenceResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control error packet", 1);
                QITestResult _verifyidpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult _endtime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

               
                double T_endtime = 0;
                List<QIMsg> temqIMsgs = new List<QIMsg>();
                // Searches the captured messages for sequences of Signal Strength, Identification
                // and Control Error packets; the helper returns a list of message lists.
                List<MsgType> ExpectedMsgTypes = new List<MsgType>
                                {
                                    MsgType.Signal_Strength,
                                    MsgType.Identification,
                                    MsgType.CtrlErrPkt
                                };
                var ilegalpackets = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, ExpectedMsgTypes);
                QIMsg idmsg = null;
                if (ilegalpackets.Count > 0)
                {
                    // Takes the first sequence that contains an Identification packet and copies
                    // its messages. If no sequence has one, idmsg ends up null and temqIMsgs stays
                    // empty.
                    foreach (var _item in ilegalpackets)
                    {
                        idmsg = _item.Find(x => x.msgType == MsgType.Identification);
                        if (idmsg != null)
                        {
                            temqIMsgs.AddRange(_item);
                            break;
                        }
                    }
                    // The Control Error packet must start after the Identification packet within
                    // the chosen sequence. If temqIMsgs is empty, Find never calls the predicate,
                    // so a null idmsg is never read and the node becomes Invalid.
                    var reqmsgwithcorrectsequence = temqIMsgs.Find(x => x.msgType == MsgType.CtrlErrPkt && x.dStartTime > idmsg.dStartTime);
                    if (reqmsgwithcorrectsequence != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(_censignpktPresenceResult, reqmsgwithcorrectsequence.GlobalPktIndex, reqmsgwithcorrectsequence.dStartTime, reqmsgwithcorrectsequence.dStopTime);
                        _censignpktPresenceResult.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(_censignpktPresenceResult);
                        // _verifyidpkt
                        ObjComm.objhelper.VerifyIdentificationPacket(_verifyidpkt, idmsg, 1);
                        qITest.AddTest(_verifyidpkt);

                        // T_terminate is taken first from the next Unknown_Packet_From_PTx in
                        // FWassersionMsgs after the Control Error packet, measured from coil
                        // voltage. Otherwise it comes from the next end of power transfer slot.
                        // With neither, the node fails.
                        var IDconfigpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unknown_Packet_From_PTx && x.dStartTime > reqmsgwithcorrectsequence.dStartTime);
                        if (IDconfigpkt != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(_endtime, IDconfigpkt, reqmsgwithcorrectsequence, testCase.m_MeasurementObj);// get coil voltage
                        }
                        else
                        {
                            var endslot = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndPwrTrsfSlot && x.dStartTime > reqmsgwithcorrectsequence.dStartTime);
                            if (endslot != null)
                            {
                                ObjComm.objhelper.GetT_terminate(_endtime, endslot, reqmsgwithcorrectsequence, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // The 28 ms in this text is fixed wording; no time is measured on
                                // this path.
                                _endtime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                _endtime.UpdateTestResult(TestResult.FAIL);
                            }
                        }
                        //_endtime
                        qITest.AddTest(_endtime);

                    }
                    else
                    {
                        // A sequence without a later Control Error packet makes the presence node
                        // Invalid rather than FAIL, and neither the field node nor the T_terminate
                        // node is added.
                        _censignpktPresenceResult.UpdateTestResult(TestResult.Invalid);
                        _censignpktPresenceResult.UpdateTestDesc("Tester unable to send CE packet, Verify the setup and rerun");
                        qITest.AddTest(_censignpktPresenceResult);
                    }
                }
                else
                {
                    // With no matching sequence at all, ValidateIllegalPacketsTermination judges
                    // the outcome, given the Control Error packet length.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_censignpktPresenceResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.CtrlErrPkt));
                    qITest.AddTest(_censignpktPresenceResult);
                }

            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed, leaving any nodes added so far in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);

            }

            return res;
        }

        /// <summary>
        /// Builds the status the wait watches: one element for the Control Error packet, with
        /// received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _Illpkt = new StatusMessageElement(MsgType.CtrlErrPkt, false, 1);
            _Illpkt.strReceivedExpData = "Tester sent control error packet.";
            _Illpkt.strNotreceivedExpData = "Tester yet to send Control error data packet, please adjust the coil!";
            _statusMessageElements.Add(_Illpkt);

            StatusMessage _statusMessage = new StatusMessage(_statusMessageElements, 1);
            return _statusMessage;
        }
    }

    /// <summary>
    /// Sends the payload decoded from Proprietary_signal_strength and expects the packet right
    /// after Identification to be Signal Strength with decoded value 0xE2. It then checks the field
    /// node and T_terminate the same way the previous class does.
    /// </summary>
    class TEST_PTX_CPX_CFG_S03_ILL_002 : TCExecutionAbstract
    {
   

        public override void PreExecutionCheck()
        {

        }

        public override bool PreValidationCheck()
        {

            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool res = false;

            ObjComm.Start_Service(testCase.TestId.ToString());
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> Templist = new List<byte>();
                // The payload comes from the enum decode and replaces the empty list created just
                // above.
                Templist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Proprietary_signal_strength);
                // testcase id = 6
                ObjComm.StartTestCase_V_1_3(6, m_CoilType, m_SectionID, false,
                                                     true, Templist, false, -1, true, 0, false, false, -1);
                ObjComm.Pol_UserInteractions(TestAction.StartPowerTransfer, m_CoilType, true, true);
                ObjComm.Pol_UserInteractions(TestAction.Polling, m_CoilType, true, true);

                // Waits for the Signal Strength status from AddStatusMsgs, up to the one-minute
                // timing parameter, before reading messages.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, m_CoilType));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return res;
        }

        public override bool ValidateTest()
        {
            bool res = false;
            if (qIvalidationhelpers.Count > 0)
            {
                res = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return res;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool res = false;
            try
            {
                // Create result nodes
                QITestResult _censignpktPresenceResult = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + ": Verify Signal Strength packet", 1);
                QITestResult _verifyidpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Ext bit field", 2);
                QITestResult _endtime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate", 3);

               
                double T_endtime = 0;
                List<QIMsg> temqIMsgs = new List<QIMsg>();
                // Sequences of Identification, Configuration and Signal Strength packets are
                // searched for in the captured messages.
                List<MsgType> ExpectedMsgTypes = new List<MsgType>
                                {
                                    MsgType.Identification,
                                    MsgType.Configuration,
                                    MsgType.Signal_Strength
                                };
                var ilegalpackets = ObjComm.objhelper.GetListOfQImsgSequencefromList(qIvalidationhelper.qIMsgs, ExpectedMsgTypes);
                QIMsg idmsg = null;
                if (ilegalpackets.Count > 0)
                {
                    // Takes the first sequence holding an Identification packet, the same way the
                    // previous class does; if none has one, idmsg stays null.
                    foreach (var _item in ilegalpackets)
                    {
                        idmsg = _item.Find(x => x.msgType == MsgType.Identification);
                        if (idmsg != null)
                        {
                            temqIMsgs.AddRange(_item);
                            break;
                        }
                    }
                    // Takes the message that immediately follows idmsg among all captured
                    // messages, not only among those in the chosen sequence.
                    var next = ObjComm.objhelper.GetImmediateQImsg(qIvalidationhelper.qIMsgs, idmsg);

                    // The null-conditional makes a missing next message compare unequal, so that
                    // case goes to ValidateIllegalPacketsTermination.
                    if (next?.msgType == MsgType.Signal_Strength)
                    {
                        // Finds the Signal Strength packet after the Identification packet within
                        // the chosen sequence, since its timing and payload are used below.
                        var reqmsgwithcorrectsequence = temqIMsgs.Find(x => x.msgType == MsgType.Signal_Strength && x.dStartTime > idmsg.dStartTime);
                        if (reqmsgwithcorrectsequence != null)
                        {
                            // Reads the first PTU_Signal_Strength element of the packet. If the
                            // helper returns null, reading DecodedVal throws, and the catch only
                            // logs it.
                            QIMsgElement TempMsgEle = ObjComm.objhelper.GetQIdecodedElement(reqmsgwithcorrectsequence.iMsgElements, MsgDecodedEnum.PTU_Signal_Strength, 1);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(_censignpktPresenceResult, reqmsgwithcorrectsequence.GlobalPktIndex, reqmsgwithcorrectsequence.dStartTime, reqmsgwithcorrectsequence.dStopTime);
                            // Only the decoded value 0xE2 gives PASS. Both outcomes show
                            // ParamValue in hex with the packet start time in milliseconds.
                            if (TempMsgEle.DecodedVal == 0xE2)
                            {
                                _censignpktPresenceResult.UpdateTestResult(TestResult.PASS);
                                _censignpktPresenceResult.UpdateTestDesc("Tester sent Signal Strength data packet with payload 0x"
                                                        + TempMsgEle.ParamValue.ToString("X") + " at "
                                                        + StaticHelpers.FormatTime(reqmsgwithcorrectsequence.dStartTime, Units.MILLI));
                                qITest.AddTest(_censignpktPresenceResult);
                            }
                            else
                            {
                                _censignpktPresenceResult.UpdateTestResult(TestResult.FAIL);
                                _censignpktPresenceResult.UpdateTestDesc("Tester sent Signal Strength data packet with payload 0x"
                                                        + TempMsgEle.ParamValue.ToString("X") + " at "
                                                        + StaticHelpers.FormatTime(reqmsgwithcorrectsequence.dStartTime, Units.MILLI));
                                qITest.AddTest(_censignpktPresenceResult);
                            }
                            // _verifyidpkt
                            ObjComm.objhelper.VerifyIdentificationPacket(_verifyidpkt, idmsg, 1);
                            qITest.AddTest(_verifyidpkt);

                            // As in the previous class, T_terminate prefers the coil-voltage
                            // measurement from a later Unknown_Packet_From_PTx, then falls back to
                            // the end of power transfer slot.
                            var IDconfigpkt = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.Unknown_Packet_From_PTx && x.dStartTime > reqmsgwithcorrectsequence.dStartTime);
                            if (IDconfigpkt != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(_endtime, IDconfigpkt, reqmsgwithcorrectsequence, testCase.m_MeasurementObj);// get coil voltage
                            }
                            else
                            {
                                var endslot = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.EndPwrTrsfSlot && x.dStartTime > reqmsgwithcorrectsequence.dStartTime);
                                if (endslot != null)
                                {
                                    ObjComm.objhelper.GetT_terminate(_endtime, endslot, reqmsgwithcorrectsequence, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    _endtime.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                    _endtime.UpdateTestResult(TestResult.FAIL);
                                }
                            }
                            //_endtime
                            qITest.AddTest(_endtime);
                        }
                        else
                        {
                            // A Signal Strength packet right after Identification but missing from
                            // the chosen sequence gives Invalid and skips the later nodes.
                            _censignpktPresenceResult.UpdateTestResult(TestResult.Invalid);
                            _censignpktPresenceResult.UpdateTestDesc("Tester unable to send Signal Strength packet, Verify the setup and rerun");
                            qITest.AddTest(_censignpktPresenceResult);
                        }
                    }
                    else
                    {
                        // When the packet after Identification is not Signal Strength, termination
                        // is judged as for an illegal packet, using the Control Error packet
                        // length.
                        ObjComm.objhelper.ValidateIllegalPacketsTermination(_censignpktPresenceResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.CtrlErrPkt));
                        qITest.AddTest(_censignpktPresenceResult);
                    }
                }
                else
                {
                    // No matching sequence at all leads to the same termination check and adds
                    // only the presence node.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination(_censignpktPresenceResult, qIvalidationhelper, EnumHelper.GetMsgLengthfromEnum(MsgType.CtrlErrPkt));
                    qITest.AddTest(_censignpktPresenceResult);
                }

            }
            catch (System.Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId + " --> ValidateTest()" + ex);

            }

            return res;
        }

        /// <summary>
        /// Builds the status the wait watches: one element for the Signal Strength packet, with
        /// received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement _signalstrength = new StatusMessageElement(MsgType.Signal_Strength, false, 1);
            _signalstrength.strReceivedExpData = "Tester sent Signal strength data packet.";
            _signalstrength.strNotreceivedExpData = "Tester yet to send Signal strength data packet, please adjust the coil!";
            _statusMessageElements.Add(_signalstrength);
            StatusMessage _statusMessage = new StatusMessage(_statusMessageElements, 1);
            return _statusMessage;

        }
    }
}

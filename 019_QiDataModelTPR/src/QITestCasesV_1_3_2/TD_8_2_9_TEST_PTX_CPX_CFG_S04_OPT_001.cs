/*
 * Has the tester send two proprietary and two reserved packets in the configuration phase, then
 * checks a Control Error packet in the power phase, the Configuration packet and the order of the
 * packets. ExecuteTestcase always picks the random types into randomProps and randomReserved and
 * builds the payload. Only when the case is selected does it drive attach and detach, wait for
 * messages and store a capture. ValidateTest reads the first stored capture together with those
 * same two lists, so it relies on ExecuteTestcase having run first. AddStatusMsgs turns the
 * expected sequence into a seven-entry status window.
 */
using AppFrameWork;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{
    class TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001 : iTestCase
    {
        #region Properties

        
        private QI_TesterCommCfg m_ObjComm = null;
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;
        /// <summary>
        /// Each list holds two random types, and First() and Last() are used as the two packets of
        /// each kind. The same entries appear in the payload, in the expected sequence and in the
        /// status window.
        /// </summary>
        private List<MsgType> randomProps = new List<MsgType>();
        private List<MsgType> randomReserved = new List<MsgType>();
        public TestCaseDetails testCase { get => testObj; set => testObj = value; }

   
      
        public QI_TesterCommCfg ObjComm
        {
            get
            {
                return m_ObjComm;
            }

            set
            {
                m_ObjComm = value;
            }
        }
        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }
        #endregion
        #region Constructor
        public TD_8_2_9_TEST_PTX_CPX_CFG_S04_OPT_001()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }
        #endregion

        #region Public methods

       
        public bool ExecuteTestcase()
        {
            bool bRet = false;
            ObjComm.Start_Service(testCase.TestId);
            // The payload is built before the selection check, so the random types are picked even
            // for a case that is not selected. The blocks go in this order: first proprietary,
            // first reserved, last reserved, last proprietary.
            var Payload = new List<byte>();
            randomProps = ObjComm.objhelper.getRandomPropPacket(2);
            randomReserved = ObjComm.objhelper.getRandomReservedPacket(2);
            Payload.Add((byte)randomProps.First());
            // Each block is the type byte, then the count of bytes UpdatePayload returns, then
            // those bytes. For example, a type whose UpdatePayload returns 3 bytes adds 5 bytes:
            // the type, 3 and the three data bytes. UpdatePayload is called once for the count and
            // again for the data, and the byte cast keeps only the low 8 bits of the count.
            Payload.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.First()).Count);
            Payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.First()));

            Payload.Add((byte)randomReserved.First());
            Payload.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()).Count);
            Payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.First()));

            // The reserved pair is written first-then-last and the proprietary pair wraps it
            // last-then-first, which is the nested order the validation sequence expects.
            Payload.Add((byte)randomReserved.Last());
            Payload.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()).Count);
            Payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomReserved.Last()));

            Payload.Add((byte)randomProps.Last());
            Payload.Add((byte)ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()).Count);
            Payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)randomProps.Last()));



            if (testCase.TestResultObject.m_IsSelected)
            {
                ObjComm.StartTestCase_V_1_3(9, CoilType.GRID_COIL, SectionID.Configuration_Phase, false, true, Payload, true, 4);
                ObjComm.Pol_UserInteractions(TestAction.Attach, CoilType.GRID_COIL, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.Detach, CoilType.GRID_COIL, true, true, false);
                // The second argument is the literal 180 rather than a QITimingParameters value;
                // AddStatusMsgs supplies the packets the user is prompted about while waiting.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only one capture is kept per run, and ValidateTest reads it at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.GRID_COIL));
            }
          
            ObjComm.Stop_Service(testCase.TestId);
            return bRet;
        }
        /// <summary>
        /// Validating test
        /// </summary>
        /// <returns></returns>
        public bool ValidateTest()
        {
            bool bRet = false;

            // As in the other overload's caller, no stored capture leaves the whole result at TEST
            // with a re-run hint.
            if (qIvalidationhelpers.Count > 0)
            {
                bRet = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.TEST);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }

            return bRet;
        }
       
        /// <summary>
        /// Decides three sub-results: whether a Control Error packet was sent, the Configuration
        /// packet and the packet sequence. Whether a Power phase exists changes how the Control
        /// Error check is graded and where a fallback Configuration packet is searched. Both
        /// branches check the same nine-message sequence.
        /// </summary>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bRet = false;
            try
            {

                var Illegal_Test = new QITestResult("TD_8_2_9 : Verify Control error packet", 1);
                var ConfigurationPacket = new QITestResult("TD_8_2_9 : Verify Configuration Packet", 2);
                var SequenceTest = new QITestResult( "TD_8_2_9 : Verify the sequence of Packets", 3);

                // Identify if ControlError packet present in Phase - 3

                var Phase3 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power, 0, 0);
                // A Power phase found by GetExpectedQIphase with 0 and 0 is searched for a
                // Control_Error packet. When no such phase exists, the Control Error check fails
                // outright.
                if (Phase3 != null)
                {
                    var ErrorPkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase3, MsgType.Control_Error, 1);
                    if (ErrorPkt != null)
                    {
                        // The Control Error result is tied to that packet's index and timing, so
                        // it can be located in the capture.
                        Illegal_Test.UpdateTestResult(TestResult.PASS);
                        Illegal_Test.UpdateTestDesc("Tester sent Control Error packet at " + StaticHelpers.FormatTime(ErrorPkt.dStartTime));
                        ModuleHelperTPR.Map_TestResult_Index_Timing(Illegal_Test, ErrorPkt.GlobalPktIndex, ErrorPkt.dStartTime, ErrorPkt.dStopTime);
                    }
                    else
                    {
                        Illegal_Test.UpdateTestResult(TestResult.FAIL);
                        Illegal_Test.UpdateTestDesc("Tester failed to send Control Error data packet");
                    }
                    qITest.AddTest(Illegal_Test, true);
                    // Search in previous phase - 2
                    var Phase2 = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Interrogation, Phase3.index);
                    // GetPreviousQIPhase looks for an Interrogation phase relative to
                    // Phase3.index. Without one, only the sequence result is recorded, as TEST,
                    // and no Configuration result is added.
                    if (Phase2 != null)
                    {
                        // The expected order has nine entries: Identification, hold-off, first
                        // proprietary, first reserved, hold-off, last reserved, last proprietary,
                        // hold-off, Configuration. This mirrors the payload blocks, with hold-off
                        // packets placed between them.
                        var SequenceList = new List<MsgType>() { MsgType.Identification, MsgType.Power_Control_Hold_off, randomProps.First(), randomReserved.First(), MsgType.Power_Control_Hold_off,
                                                           randomReserved.Last(), randomProps.Last(), MsgType.Power_Control_Hold_off, MsgType.Configuration };

                        var orderList = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, SequenceList, out List<MsgType> missingList);
                        // The sequence passes only when all nine types were matched, that is when
                        // orderList.Count equals SequenceList.Count.
                        if (orderList.Count == SequenceList.Count)
                        {
                            SequenceTest.UpdateTestResult(TestResult.PASS);
                            // The sequence result takes the index and timing of the first matched
                            // message.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SequenceTest, orderList.First().GlobalPktIndex, orderList.First().dStartTime, orderList.First().dStopTime);
                            // The Configuration packet is taken from the matched sequence. If it
                            // is missing, only the description is set and the sub-result keeps
                            // whatever result it had.
                            var cfgpkt = orderList.Find(x => x.msgType == MsgType.Configuration);
                            if (cfgpkt != null)
                                ObjComm.objhelper.VerifyConfigurationPacket(ConfigurationPacket, cfgpkt, 7);
                            else
                                ConfigurationPacket.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun.");
                            qITest.AddTest(ConfigurationPacket, true);

                            SequenceTest.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-CFG");
                            qITest.AddTest(SequenceTest, true);
                        }
                        else
                        {
                            // When the sequence is incomplete, the Configuration packet is still
                            // looked for in the interrogation phase so it can be graded on its
                            // own. If it is absent, that result is TEST.
                            var qipkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase2, MsgType.Configuration, 1);

                            if (qipkt != null)
                                ObjComm.objhelper.VerifyConfigurationPacket(ConfigurationPacket, qipkt, 7);
                            else
                                ConfigurationPacket.UpdateTestResult(TestResult.TEST);

                            qITest.AddTest(ConfigurationPacket, true);

                            // An incomplete sequence is reported as TEST, not FAIL, together with
                            // a hint to check the setup.
                            SequenceTest.UpdateTestResult(TestResult.TEST);
                            SequenceTest.UpdateTestDesc("Tester failed to send Sequence of packets,Verify the setup and rerun.");
                            qITest.AddTest(SequenceTest, true);

                        }

                    }
                    else{
                        SequenceTest.UpdateTestResult(TestResult.TEST);
                        SequenceTest.UpdateTestDesc("Tester failed to send the sequence of packets,Verify the setup and rerun.");
                        qITest.AddTest(SequenceTest, true);
                    }
                }
                else
                {
                    Illegal_Test.UpdateTestDesc("Tester unable to send 1st CE data packet");
                    Illegal_Test.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(Illegal_Test, true);

                    // The sequence and Configuration checks still run when no Power phase was
                    // found, using the same nine-entry list as the other branch.
                    var SequenceList = new List<MsgType>() { MsgType.Identification, MsgType.Power_Control_Hold_off, randomProps.First(), randomReserved.First(), MsgType.Power_Control_Hold_off,
                                                   randomReserved.Last(), randomProps.Last(), MsgType.Power_Control_Hold_off, MsgType.Configuration };

                    var orderList = ObjComm.objhelper.GetQImsgSequencefromList(qIvalidationhelper.qIMsgs, SequenceList, out List<MsgType> missingList);
                    if (orderList.Count == SequenceList.Count)
                    {
                        SequenceTest.UpdateTestResult(TestResult.PASS);
                        ModuleHelperTPR.Map_TestResult_Index_Timing(SequenceTest, orderList.First().GlobalPktIndex, orderList.First().dStartTime, orderList.First().dStopTime);
                        var cfgpkt = orderList.Find(x => x.msgType == MsgType.Configuration);
                        if (cfgpkt != null)
                            ObjComm.objhelper.VerifyConfigurationPacket(ConfigurationPacket, cfgpkt, 7);
                        else
                            ConfigurationPacket.UpdateTestDesc("Tester unable to send Configuration packet,Verify the setup and rerun.");
                        qITest.AddTest(ConfigurationPacket, true);

                        SequenceTest.UpdateTestDesc("Tester sent sequence of ID-PCH/10-PROP-reserved-PCH/100-reserved-PROP-PCH/5-CFG");
                        qITest.AddTest(SequenceTest, true);
                    }
                    else
                    {
                        // Here the fallback phase comes from GetExpectedQIphase with
                        // MsgType.Configuration as an extra argument, not from a phase located
                        // relative to the power phase.
                        var Phase2 = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Interrogation, 0, 0,MsgType.Configuration);
                        var qipkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Phase2, MsgType.Configuration, 1);

                        if (qipkt != null)
                            ObjComm.objhelper.VerifyConfigurationPacket(ConfigurationPacket, qipkt, 7);
                        else
                            ConfigurationPacket.UpdateTestResult(TestResult.TEST);

                        qITest.AddTest(ConfigurationPacket, true);

                        SequenceTest.UpdateTestResult(TestResult.TEST);
                        SequenceTest.UpdateTestDesc("Tester failed to send expected sequence ,Verify the setup and rerun.");
                        qITest.AddTest(SequenceTest, true);

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception ends validation and is only logged, so sub-results added before it
                // remain on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return bRet;
        }
        /// <summary>
        /// Method to add Status message window information
        /// </summary>

        public StatusMessage AddStatusMsgs()
        {
            // Entries 1 to 7 follow the expected sequence from the first hold-off through the last
            // one, leaving out Identification and Configuration. string.Format prints each random
            // type by its enum name.
            var StatusMessages = new List<StatusMessageElement>();
            var StatusMessage1 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 1);
            StatusMessage1.strReceivedExpData = "Tester sent PCH packet.";
            StatusMessage1.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            StatusMessages.Add(StatusMessage1);

            var StatusMessage2 = new StatusMessageElement(randomProps.First(), false, 2);
            StatusMessage2.strReceivedExpData = string.Format("Tester sent {0} packet.", randomProps.First());
            StatusMessage2.strNotreceivedExpData = string.Format("Tester yet to send {0} packet, please adjust the coil!", randomProps.First());
            StatusMessages.Add(StatusMessage2);

            var StatusMessage3 = new StatusMessageElement(randomReserved.First(), false, 3);
            StatusMessage3.strReceivedExpData = string.Format("Tester sent {0} packet.", randomReserved.First());
            StatusMessage3.strNotreceivedExpData = string.Format("Tester yet to send {0} packet, please adjust the coil!", randomReserved.First());
            StatusMessages.Add(StatusMessage3);

            var StatusMessage4 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 4);
            StatusMessage4.strReceivedExpData = "Tester sent PCH packet.";
            StatusMessage4.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            StatusMessages.Add(StatusMessage4);

            var StatusMessage5 = new StatusMessageElement(randomReserved.Last(), false, 5);
            StatusMessage5.strReceivedExpData = string.Format("Tester sent {0} packet.", randomReserved.Last());
            StatusMessage5.strNotreceivedExpData = string.Format("Tester yet to send {0} packet, please adjust the coil!", randomReserved.Last());
            StatusMessages.Add(StatusMessage5);

            var StatusMessage6 = new StatusMessageElement(randomProps.Last(), false, 6);
            StatusMessage6.strReceivedExpData = string.Format("Tester sent {0} packet.", randomProps.Last());
            StatusMessage6.strNotreceivedExpData = string.Format("Tester yet to send {0} packet, please adjust the coil!", randomProps.Last());
            StatusMessages.Add(StatusMessage6);

            var StatusMessage7 = new StatusMessageElement(MsgType.Power_Control_Hold_off, false, 7);
            StatusMessage7.strReceivedExpData = "Tester sent PCH packet.";
            StatusMessage7.strNotreceivedExpData = "Tester yet to send PCH packet, please adjust the coil!";
            StatusMessages.Add(StatusMessage7);

            var statusObj = new StatusMessage(StatusMessages, 1);
            return statusObj;
        }

        #endregion
    }
}

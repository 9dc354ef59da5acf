/*
 * Runs two variants of one negative transport test, each built around a different illegal message
 * type, then judges the captured traffic. For each class, ExecuteTestcase must run before
 * ValidateTest. ExecuteTestcase opens a tester service, sends a request headed by the illegal
 * message type, powers the coil, waits for messages and stores one QIvalidationhelper.
 * ValidateTest() passes the first stored helper to the two-argument overload, which adds
 * sub-results to the test's QITestResult. The QI_TesterCommCfg object fetched in the constructor
 * supplies the tester API, helper routines, timing parameters and measurements for both stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using QiDataResultsModel;

namespace QiDataModelTPR.QITestCasesV_1_3_2
{

    /// <summary>
    /// Variant built around MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E and the ADT_3 packet
    /// length.
    /// </summary>
    internal class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_011 : iTestCase
    {
        /// <summary>
        /// Get/Set the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// ExecuteTestcase adds one helper per selected run. ValidateTest reads only index 0, so
        /// any later entries are ignored.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Machnine register map.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test object.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Created non-null in the constructor so that ExecuteTestcase can call Add and
        /// ValidateTest can read Count. Setting the property to null would break both methods.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_011()
        {
            // ObjComm is ready as soon as the object is built. testCase stays null until it is
            // assigned from outside, and both ExecuteTestcase and ValidateTest dereference it.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            // The service is opened under the test id and closed under the same id at the end of
            // the method. This happens even when the test is not selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            /// <summary>
            /// Start of UI Validations
            /// </summary>
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The request begins with the illegal message type byte, followed by the payload
                // bytes the helper builds for that same type.
                List<byte> reqparams = new List<byte> { (byte)MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E };
                reqparams.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E));
                // State from the previous test case is cleared before StartTestCase_V_1_3
                // configures this run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(5, CoilType.CPX_LARGE, SectionID.S11_EXTRANEOUS_TRANSPORTS, false, false, reqparams, false, -1, true, 0, false, false, -1);
                // Sets packet-to-packet timing to 78 minus the configured ADT_3 packet length,
                // cast to int. For example, a length of 20 gives 58. The call comes after
                // StartTestCase_V_1_3 has configured the run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing((78 - (int)ObjComm.QITimingParameters.ADT_3_Pkt_length));
                // User interactions run in a fixed order: idle status on PTx1 first, then coil on
                // for CPX_LARGE, then the wait for messages.
                ObjComm.Pol_UserInteractions(TestAction.STATUS_IDLE, CoilType.PTx1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.COIL_ON, CoilType.CPX_LARGE, true, true);
                // The wait uses the prompts from AddStatusMsgs. Getupdatedmsgs is read only after
                // this call returns, so the helper holds whatever was captured by then.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The capture is tagged with Load_wlcCmndR_10_3_15 and CPX_LARGE. This entry is
                // what ValidateTest later reads as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Load_wlcCmndR_10_3_15, CoilType.CPX_LARGE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Validates the test case.
        /// </summary>
        /// <returns>
        /// True: If validate successfully.
        /// False: Otherwise.
        /// </returns>
        public bool ValidateTest()
        {
            bool status = false;

            // An empty list means ExecuteTestcase added no capture, for instance because the test
            // was not selected. The overall result is then UI with a re-run note, and the detailed
            // checks do not run.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                // Re-applies the result TestResultObject already holds, after the overload has
                // added its sub-results. The value itself is unchanged.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); // UpdateTestResult only
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UI);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }

        /// <summary>
        /// Validates the captured messages of the test case.
        /// </summary>
        /// <returns>
        /// True: If validate successfully.        
        /// False: Otherwise.
        /// </returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // The overload leaves this flag as it is. The outcome of each check is recorded only
            // in sub-results added to qITest.
            bool status = false;
            // Any exception from the checks is logged and not rethrown. Sub-results added before
            // the exception stay in qITest.
            try
            {
                // Four sub-results with ids 1 to 4 are created up front. Each is added to qITest
                // only on the branches that reach it.
                QITestResult ADT_Pkt = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Transport/3e packet", 1);
                QITestResult T_terminate = new QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                QITestResult SRQ_GP_Pkt = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                QITestResult Timing_ADT = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADT packets", 4);
                double milliVolts = 0;
                // do the data validation here

                #region Algorithm TD_8_3_5

                QIPhaseControl logging_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SPECIFIC_COIL_VTG_MEAS, 0, 0);
                // The logging phase is the SPECIFIC_COIL_VTG_MEAS phase returned by
                // GetExpectedQIphase. Without it, none of the packet, timing, detach or SRQ/GP
                // checks run.
                if (logging_phase != null)
                {
                    // Step 10-11
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(logging_phase, MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E);

                    // When an illegal packet is found in the logging phase, the ADT sub-result is
                    // marked IS. Its global index and start time are recorded, with the start time
                    // used as both the start and end of its window.
                    if (Illegal_pkt != null)
                    {
                        ADT_Pkt.UpdateTestResult(TestResult.IS);
                        ADT_Pkt.UpdateTestDesc("Tester sent ADT/3e packet at " + Illegal_pkt.dStartTime.FormatTime());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT_Pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(ADT_Pkt);

                        // Collects every illegal packet of this type in the phase. Illegal_pkt is
                        // then replaced by the last one, so the detach and T_terminate
                        // measurements start from the final transmission.
                        List<QIMsg> list_of_Illegal_pkt = logging_phase.qIMsgs.FindAll(x => x.msgType == MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E);
                        if (list_of_Illegal_pkt.Count > 0)
                        {
                            Illegal_pkt = list_of_Illegal_pkt.Last();
                            // This variant anchors Timing_ADT at the first packet in the list. For
                            // example, with packets at indexes 40, 52 and 64, Timing_ADT maps to
                            // 40 while T_terminate works from 64.
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Timing_ADT, list_of_Illegal_pkt.First().GlobalPktIndex, list_of_Illegal_pkt.First().dStartTime, list_of_Illegal_pkt.First().dStartTime);
                        }
                        else Illegal_pkt = null;

                        // The description and the timing check receive the same list. The timing
                        // sub-result therefore covers the spacing between every consecutive pair
                        // of illegal packets.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Timing_ADT, list_of_Illegal_pkt); // Step 11.a/12.a
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Timing_ADT, list_of_Illegal_pkt); // for 11.e.i // Step 12.e.i

                        qITest.AddTest(Timing_ADT);

                        // Step 12-16
                        QIPhaseControl detaching_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_INITIAL_DETACHING, logging_phase.index, 1);
                        // Step 13.a
                        if (detaching_phase != null)
                        {
                            // Both the Configuration message and the coil-voltage assertion must
                            // start strictly after the last illegal packet. A message with an
                            // equal start time is not matched.
                            QIMsg CFG_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Configuration && x.dStartTime > Illegal_pkt.dStartTime); // Step 13.e
                            AssersionMsg Col_Vtg_Assertn_Msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FW_LOG_COIL_VOLT_DET_ASSERTED && x.dStartTime > Illegal_pkt.dStartTime);
                            // When a coil-voltage assertion was logged, T_terminate is measured
                            // from it. Otherwise it is measured from the Configuration message,
                            // which is null if none followed.
                            if (Col_Vtg_Assertn_Msg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(T_terminate, Col_Vtg_Assertn_Msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                ObjComm.objhelper.GetT_terminate(T_terminate, CFG_msg, Illegal_pkt, ObjComm.m_MeasurementObj); // Step 13.g
                            }
                            // Looks for the MP2A asynchronous packet before the Configuration
                            // message, using that message's iMsgInd. Without a Configuration
                            // message the lookup is skipped and mp2a_pkt stays null.
                            QIMsg mp2a_pkt = CFG_msg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MP2A_LARGE_ASYNC, MsgCategory.ASYNC, 0, CFG_msg.iMsgInd); // Step 13.g.iv



                            // Null propagation gives null when either message is missing, and a
                            // lifted comparison with null is false. The limit branch is therefore
                            // taken only when both messages exist. For example, 95.0 minus 20.0
                            // gives 75, which exceeds the limit of 60.
                            double? Time_SincePrevPkt = CFG_msg?.dStartTime - mp2a_pkt?.dStartTime;
                            double MaxTimetoDetach = 60;

                            // Exceeding the limit sets T_terminate to UI. Its window is mapped
                            // from the Configuration message's index and start time to the MP2A
                            // packet's start time.
                            if (Time_SincePrevPkt > MaxTimetoDetach)
                            {
                                T_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                T_terminate.UpdateTestResult(TestResult.UI);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(T_terminate, CFG_msg.GlobalPktIndex, CFG_msg.dStartTime, mp2a_pkt.dStartTime);
                            }
                            qITest.AddTest(T_terminate);
                        }
                        else
                        {
                            // When no detaching phase follows the logging phase, T_terminate is
                            // set to FAIL rather than UI.
                            T_terminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            T_terminate.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(T_terminate);// 13.j
                        }

                    }
                    else
                    {
                        // The logging phase exists but contains no illegal packet. Only the ADT
                        // sub-result is added, as UI, and the SRQ/GP check below still runs.
                        ADT_Pkt.UpdateTestResult(TestResult.UI);
                        ADT_Pkt.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(ADT_Pkt);
                    }

                    // Operating-space packets are gathered from all captured messages, not only
                    // from the logging phase.
                    List<QIMsg> oqi = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.CPX_T_DATA_OPERATING_SPACE_FREQ_3D); // 14 13.a.ii
                    QIMsg gp = null;
                    foreach (QIMsg q in oqi)
                    {
                        QIMsgElement oqPID = ObjComm.objhelper.GetQIdecodedElement(q.iMsgElements, MsgDecodedEnum.ECS_2_PID); // 14
                        // The first packet whose decoded ECS_2_PID value is 1 becomes gp and ends
                        // the loop, so later matches are not examined.
                        if (oqPID.DecodedVal == 1)
                        {
                            gp = q;
                            SRQ_GP_Pkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + gp.dStartTime.FormatTime());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_GP_Pkt, gp.GlobalPktIndex, gp.dStartTime, gp.dStartTime);
                            break;
                        }
                    }

                    // Finding a matching packet gives UI, while finding none gives IS with a note
                    // that the packet was replaced.
                    if (gp != null)
                        SRQ_GP_Pkt.UpdateTestResult(TestResult.UI);
                    else
                    {
                        SRQ_GP_Pkt.UpdateTestResult(TestResult.IS);
                        SRQ_GP_Pkt.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(SRQ_GP_Pkt);
                }
                else
                {
                    // With no logging phase, only the ADT sub-result is added, as UI. The
                    // T_terminate, timing and SRQ/GP sub-results are never added.
                    ADT_Pkt.UpdateTestResult(TestResult.UI);
                    ADT_Pkt.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/3e packet, verify setup and rerun");
                    qITest.AddTest(ADT_Pkt);
                }

                #endregion Algorithm TD_8_3_5
            }
            catch (Exception ex)
            {
                // Logged in ACTION_MODE under testCase.TestId, so testCase must be set for this
                // handler to run.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ACTION_MODE, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return status;
        }

        #region UIMessagesSetting
        /// <summary>
        /// Builds the prompt shown while waitforvalidMsgs waits. It holds one element keyed by the
        /// illegal message type, with text for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> SME = new List<StatusMessageElement>();

            StatusMessageElement SME1 = new StatusMessageElement(MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_3_0x3E);
            SME1.strReceivedExpData = "Tester sent ADT/3e data packet.";
            SME1.strNotreceivedExpData = "Tester yet to send ADT/3e data packet, please adjust the coil!";
            SME.Add(SME1);

            StatusMessage UIM = new StatusMessage(SME);
            return UIM;
        }
        #endregion

    }




    /// <summary>
    /// Same flow as ILL_011, but built around MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27 and the
    /// ADT_2 packet length.
    /// </summary>
    internal class TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_010 : iTestCase
    {
        /// <summary>
        /// Get/Set the test case.
        /// </summary>
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm
        {
            get { return m_ObjComm; }
            set { m_ObjComm = value; }
        }

        /// <summary>
        /// Filled by ExecuteTestcase. ValidateTest reads only the first entry.
        /// </summary>
        public List<QIvalidationhelper> qIvalidationhelpers { get { return _qivalidation; } set { _qivalidation = value; } }

        /// <summary>
        /// Machnine register map.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        /// <summary>
        /// Test object.
        /// </summary>
        private TestCaseDetails testObj = null;
        private List<QIvalidationhelper> _qivalidation = null;

        public TD_8_3_5_TEST_PTX_CPX_NEG_S07_ILL_010()
        {
            // Fetches ObjComm at construction. testCase must be assigned before either stage runs.
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            _qivalidation = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool status = false;
            // Opened and later closed under the same test id, whether or not the test is selected.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);
            /// <summary>
            /// Start of UI Validations
            /// </summary>
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The request starts with the 0x27-type byte, followed by the helper's payload for
                // that same type.
                List<byte> reqparams = new List<byte> { (byte)MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27 };
                reqparams.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27));
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.StartTestCase_V_1_3(5, CoilType.CPX_LARGE, SectionID.S11_EXTRANEOUS_TRANSPORTS, false, false, reqparams, false, -1, true, 0, false, false, -1);
                // Timing is 78 minus ADT_2_Pkt_length. For example, a length of 25 gives 53.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.Configurable_PacketTOPacket_timing((78 - (int)ObjComm.QITimingParameters.ADT_2_Pkt_length));
                ObjComm.Pol_UserInteractions(TestAction.STATUS_IDLE, CoilType.PTx1, true, true);

                ObjComm.Pol_UserInteractions(TestAction.COIL_ON, CoilType.CPX_LARGE, true, true);
                // The prompts from this class's AddStatusMsgs are shown during the wait, then the
                // captured messages are stored below.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Load_wlcCmndR_10_3_15, CoilType.CPX_LARGE));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString());
            return status;
        }

        /// <summary>
        /// Validates the test case.
        /// </summary>
        /// <returns>
        /// True: If validate successfully.
        /// False: Otherwise.
        /// </returns>
        public bool ValidateTest()
        {
            bool status = false;

            // With no capture, the test is reported UI and the overload is not called.
            if (qIvalidationhelpers.Count > 0)
            {
                status = ValidateTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult); // UpdateTestResult only
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.UI);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return status;
        }

        /// <summary>
        /// Validates the captured messages of the test case.
        /// </summary>
        /// <returns>
        /// True: If validate successfully.        
        /// False: Otherwise.
        /// </returns>
        public bool ValidateTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            // Not changed by the checks. Outcomes are recorded as sub-results in qITest.
            bool status = false;
            try
            {
                // Same four sub-result ids as the other variant, with the ADT description naming
                // the 2o packet.
                QITestResult ADT_Pkt = new QITestResult("TD_8_3_5 : Verify Auxiliary Data Transport/2o packet", 1);
                QITestResult T_terminate = new QITestResult("TD_8_3_5 : Measure T_terminate", 2);
                QITestResult SRQ_GP_Pkt = new QITestResult("TD_8_3_5 : Verify SRQ/GP packet", 3);
                QITestResult Timing_ADT = new QITestResult("TD_8_3_5 : Verify timing of consecutive ADT packets", 4);
                double milliVolts = 0;
                // do the data validation here

                #region Algorithm TD_8_3_5

                QIPhaseControl logging_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.SPECIFIC_COIL_VTG_MEAS, 0, 0);
                // Every later check depends on finding this phase.
                if (logging_phase != null)
                {
                    // Step 10-11
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(logging_phase, MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27);

                    if (Illegal_pkt != null)
                    {
                        ADT_Pkt.UpdateTestResult(TestResult.IS);
                        ADT_Pkt.UpdateTestDesc("Tester sent ADT/2o packet at " + Illegal_pkt.dStartTime.FormatTime());
                        ModuleHelperTPR.Map_TestResult_Index_Timing(ADT_Pkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                        qITest.AddTest(ADT_Pkt);

                        // Only the last illegal packet is kept for the detach measurement. Unlike
                        // ILL_011, Timing_ADT is not mapped to a packet index or time here.
                        List<QIMsg> list_of_Illegal_pkt = logging_phase.qIMsgs.FindAll(x => x.msgType == MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27);
                        if (list_of_Illegal_pkt.Count > 0)
                        {
                            Illegal_pkt = list_of_Illegal_pkt.Last();
                        }
                        else Illegal_pkt = null;

                        // Both calls receive the full list, so every consecutive pair of packets
                        // is covered.
                        ObjComm.objhelper.UpdateConsecutivePacketsDescription(Timing_ADT, list_of_Illegal_pkt); // Step 11.a/12.a
                        ObjComm.objhelper.ValidateConsecutivePacketTiming(Timing_ADT, list_of_Illegal_pkt); // for 11.e.i // Step 12.e.i

                        qITest.AddTest(Timing_ADT);

                        // Step 12-16
                        QIPhaseControl detaching_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.TESTER_INITIAL_DETACHING, logging_phase.index, 1);
                        // Step 13.a
                        if (detaching_phase != null)
                        {
                            // Both lookups require a start time strictly later than the last
                            // illegal packet.
                            QIMsg CFG_msg = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Configuration && x.dStartTime > Illegal_pkt.dStartTime); // Step 13.e
                            AssersionMsg Col_Vtg_Assertn_Msg = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.FW_LOG_COIL_VOLT_DET_ASSERTED && x.dStartTime > Illegal_pkt.dStartTime);
                            // The coil-voltage assertion takes precedence over the Configuration
                            // message when measuring T_terminate.
                            if (Col_Vtg_Assertn_Msg != null)
                            {
                                ObjComm.objhelper.GetT_terminatefromCoilVtg(T_terminate, Col_Vtg_Assertn_Msg, Illegal_pkt, ObjComm.m_MeasurementObj);
                            }
                            else
                            {
                                ObjComm.objhelper.GetT_terminate(T_terminate, CFG_msg, Illegal_pkt, ObjComm.m_MeasurementObj); // Step 13.g
                            }
                            // Skipped, leaving mp2a_pkt null, when no Configuration message was
                            // found.
                            QIMsg mp2a_pkt = CFG_msg == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.MP2A_LARGE_ASYNC, MsgCategory.ASYNC, 0, CFG_msg.iMsgInd); // Step 13.g.iv



                            // Null when either message is missing, and the comparison below is
                            // then false. For example, 30.0 minus 10.0 gives 20, which stays under
                            // 60 and keeps the measured result.
                            double? Time_SincePrevPkt = CFG_msg?.dStartTime - mp2a_pkt?.dStartTime;
                            double MaxTimetoDetach = 60;

                            if (Time_SincePrevPkt > MaxTimetoDetach)
                            {
                                // Overrides the measured T_terminate outcome with UI and maps its
                                // window to the two messages.
                                T_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                T_terminate.UpdateTestResult(TestResult.UI);
                                ModuleHelperTPR.Map_TestResult_Index_Timing(T_terminate, CFG_msg.GlobalPktIndex, CFG_msg.dStartTime, mp2a_pkt.dStartTime);
                            }
                            qITest.AddTest(T_terminate);
                        }
                        else
                        {
                            // A missing detaching phase is treated as FAIL.
                            T_terminate.UpdateTestDesc("BSUT failed to detach , Tterminate > 28ms");
                            T_terminate.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(T_terminate);// 13.j
                        }

                    }
                    else
                    {
                        // Only the ADT sub-result is added here, and the SRQ/GP search still
                        // follows.
                        ADT_Pkt.UpdateTestResult(TestResult.UI);
                        ADT_Pkt.UpdateTestDesc("Tester unable to send Auxiliary Data Transport packet ,Verify the setup and rerun");
                        qITest.AddTest(ADT_Pkt);
                    }

                    // Searches all captured messages and stops at the first packet whose decoded
                    // ECS_2_PID value is 1.
                    List<QIMsg> oqi = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(qIvalidationhelper.qIMsgs, MsgType.CPX_T_DATA_OPERATING_SPACE_FREQ_3D); // 14 13.a.ii
                    QIMsg gp = null;
                    foreach (QIMsg q in oqi)
                    {
                        QIMsgElement oqPID = ObjComm.objhelper.GetQIdecodedElement(q.iMsgElements, MsgDecodedEnum.ECS_2_PID); // 14
                        if (oqPID.DecodedVal == 1)
                        {
                            gp = q;
                            SRQ_GP_Pkt.UpdateTestDesc("Tester sent SRQ/gp data packet at " + gp.dStartTime.FormatTime());
                            ModuleHelperTPR.Map_TestResult_Index_Timing(SRQ_GP_Pkt, gp.GlobalPktIndex, gp.dStartTime, gp.dStartTime);
                            break;
                        }
                    }

                    // A match gives UI, while no match gives IS with a replacement note.
                    if (gp != null)
                        SRQ_GP_Pkt.UpdateTestResult(TestResult.UI);
                    else
                    {
                        SRQ_GP_Pkt.UpdateTestResult(TestResult.IS);
                        SRQ_GP_Pkt.UpdateTestDesc("SRQ/GP packet is replaced with ADT packet");
                    }
                    qITest.AddTest(SRQ_GP_Pkt);
                }
                else
                {
                    // No logging phase, so only the ADT sub-result is reported.
                    ADT_Pkt.UpdateTestResult(TestResult.UI);
                    ADT_Pkt.UpdateTestDesc("Tester unable to send Auxiliary Data Transport/2o packet ,Verify the setup and rerun");
                    qITest.AddTest(ADT_Pkt);
                }

                #endregion Algorithm TD_8_3_5
            }
            catch (Exception ex)
            {
                // The exception is logged with the test id and swallowed, and the method returns
                // status.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ACTION_MODE, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return status;
        }

        #region UIMessagesSetting
        /// <summary>
        /// A single prompt element keyed by the 0x27 message type, with received and
        /// not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> SME = new List<StatusMessageElement>();

            StatusMessageElement SME1 = new StatusMessageElement(MsgType.CPX_T_DATA_ILLEGAL_ADT_PAYLOAD_2_0x27);
            SME1.strReceivedExpData = "Tester sent ADT/2o data packet.";
            SME1.strNotreceivedExpData = "Tester yet to send ADT/2o data packet, please adjust the coil!";
            SME.Add(SME1);

            StatusMessage UIM = new StatusMessage(SME);
            return UIM;
        }
        #endregion

    }
}

/*
 * Four test-case classes each run one configuration-phase scenario in which the tester injects a
 * specific illegal packet on the primary coil, and then judge how soon termination follows it.
 * ExecuteTestcase opens the service and builds a payload from a one-byte header plus the helper's
 * payload. It then starts the case, waits for the expected packet and stores the captured messages
 * in a validation helper before stopping the service. ValidateTest passes the first stored helper
 * to ValidateSubTest, which finds the packet in the initialization-phase record and reports it. It
 * then measures T_terminate from the first later command response or, if there is none, the first
 * later detach. The classes differ only in packet type, payload numbers and the text of labels and
 * prompts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using QiDataResultsModel;
using AppFrameWork;
using Newtonsoft.Json;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Configuration_Phase_Tests
{
    /// <summary>
    /// Runs the scenario with the e_type_IllegalPacketTest_Am packet, which its prompts call
    /// ADT/6o. The class is not partial, so testCase, ObjComm and qIvalidationhelpers come from
    /// TCExecutionAbstract. They carry the state from ExecuteTestcase to ValidateTest, so
    /// ExecuteTestcase must run first or ValidateTest finds nothing to check.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_035 : TCExecutionAbstract
    {
        public TEST_PTX_CPX_CFG_S02_ILL_035()
        {
        }

        /// <summary>
        /// Nothing is prepared before ExecuteTestcase for this test.
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        /// <summary>
        /// No precondition is checked; validation is allowed to proceed unconditionally.
        /// </summary>
        public override bool PreValidationCheck()
        {
            return true;
        }

        //Testcase ExecutionLogic
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Opens the service for this test ID before any stimulus. The matching Stop_Service
            // below runs whether or not the test is selected, so a normal return never leaves the
            // service open.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            // An unselected test skips stimulus and capture, so no helper is added here.
            // ValidateTest then takes its Error branch unless the list already holds an entry.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // The result of UpdatePayload(103) is kept in the payload field and placed after a
                // one-byte header. 0x67 equals 103, and each class in this file pairs its header
                // byte with the number it passes to UpdatePayload.
                payload = ObjComm.objhelper.UpdatePayload(103);
                List<byte> payload1 = new List<byte>() { 0x67 };
                payload1.AddRange(payload);
                // payload1 is the last argument here, so the header and payload must be fully
                // assembled before the case is started on the primary coil in the I_CFG section.
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.PRIMARY_COIL, AppFrameWork.SectionID.I_CFG, false, true, payload1);
                // The two interaction steps run in this order on the primary coil: first
                // collecting all updates, then validating protocol data.
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.CollectAllUpdates, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidateAllProtocolData, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                // Waits for the packet described by AddStatusMsgs, using a count of 10 and the
                // one-minute delay from QITimingParameters. The messages read on the next line are
                // whatever had arrived when this wait returned.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Snapshots the updated messages into a new helper tagged with no compliance
                // subtest and the primary coil. ValidateTest reads only the first helper in the
                // list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            // retVal is not assigned after its declaration, so the run's outcome travels in the
            // stored helper, not in this return value.
            return retVal;
        }

        //Testcase Validation Logic
        public override bool ValidateTest()
        {
            bool retVal = false;
            // An empty helper list means nothing was captured. This is reported as an Error with a
            // setup hint rather than as a FAIL.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first helper is validated. Its sub-tests are added to the test's own
                // result object, whose current TestResult is then written back through
                // UpdateTestResult.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        /// <summary>
        /// Builds two sub-results, one for spotting the illegal packet and one for the T_terminate
        /// measurement, and attaches them to qITest according to what the capture holds. Any
        /// exception is logged, and sub-tests added before it stay in qITest.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retected = false;
            QITestResult qITest1, qITest2;
            try
            {
                // qITest1 gets an extra constructor argument of 1 that qITest2 does not; both
                // labels start with the spec test ID.
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT 6 Odd packet", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // The packet is searched for only inside the initialization-phase record. If that
                // phase is absent, the else branch below hands the whole helper to
                // ValidateIllegalPacketsTermination_ID instead.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.InitializationPhase);

                if (qIPhaseControl != null)
                {
                    // A null here means the tester's packet never appeared in that phase. That is
                    // reported as a setup Error on qITest1, and no termination check follows.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, AppFrameWork.MsgType.e_type_IllegalPacketTest_Am);
                    if (Illegal_pkt != null)
                    {
                        // Links qITest1 to the packet's global index and its start and stop times
                        // before setting its result. The description reports the start time
                        // formatted in microseconds.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester sent ADT/6o packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.MICRO));
                        qITest.AddTest(qITest1);

                        // List.Find returns the first matching assertion in list order, and the
                        // strict comparison skips one that starts at the same time as the packet.
                        // For example, with the packet at t = 500, responses at 500 and 620 yield
                        // the one at 620.
                        AppFrameWork.AssersionMsg commandedCoilOFF = qIvalidationhelper.FWassersionMsgs.Find((AppFrameWork.AssersionMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Dll_Command_Response && x.dStartTime > Illegal_pkt.dStartTime);
                        // A later command response takes priority, and the detach search runs only
                        // when none exists. The measurement is then made by
                        // GetT_terminatefromCoilVtg with the response, the packet and the test's
                        // measurement object.
                        if (commandedCoilOFF != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, commandedCoilOFF, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Uses the same rule as the response search: the first detach in
                            // qIMsgs whose start time is strictly after the packet's.
                            QIMsg DETACH = qIvalidationhelper.qIMsgs.Find((QIMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (DETACH != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITest2, DETACH, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // With neither a later response nor a later detach, no measurement
                                // is taken. qITest2 is set to PASS with a note that the terminate
                                // time exceeds 28 ms.
                                qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        // qITest2 is added only on this path, so a missing packet or a missing
                        // phase leaves qITest holding qITest1 alone.
                        qITest.AddTest(qITest2);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Error);
                        qITest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qITest1);
                    }

                }
                else
                {
                    // Without an initialization phase, qITest1 is filled by
                    // ValidateIllegalPacketsTermination_ID. It receives the helper and the message
                    // length looked up for the illegal packet type.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITest1, qIvalidationhelper, AppFrameWork.EnumHelper.GetMsgLengthfromEnum(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am));
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex); }

            // retected is not assigned after its declaration, so the caller's retVal comes out
            // false. Results reach the caller only through qITest.
            return retected;
        }

        #region StatusMessages
        /// <summary>
        /// Describes one awaited message: the illegal packet type, with the prompt shown once it is
        /// received and the prompt shown while it is still missing. The list holds exactly one
        /// element, and 1 is also passed to the StatusMessage constructor.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgStatusElements = new List<StatusMessageElement>();

            StatusMessageElement statusMsg = new StatusMessageElement(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am, false, 1, AppFrameWork.MsgDecodedEnum.DataReceived, null);
            statusMsg.strReceivedExpData = "Tester sent ADT/6o data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send ADT/6o data packet, please adjust the coil!";
            listMsgStatusElements.Add(statusMsg);

            return new StatusMessage(listMsgStatusElements, 1);

        }
        /// <summary>
        /// Starts as an empty list and is replaced on every selected run. Only ExecuteTestcase
        /// writes or reads it.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion
    }

    /// <summary>
    /// Same flow as ILL_035, but the illegal packet is Prop/6 and it is searched for in the
    /// InitializationPhase record.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_036 : TCExecutionAbstract
    {
        public TEST_PTX_CPX_CFG_S02_ILL_036()
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        //Testcase ExecutionLogic
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            // Uses the same service number as the other classes. Service start and stop bracket
            // the whole run, selected or not.
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // 0x68 is 104 in hex, matching the UpdatePayload argument, so the header byte and
                // the argument change together.
                payload = ObjComm.objhelper.UpdatePayload(104);
                List<byte> payload1 = new List<byte>() { 0x68 };
                payload1.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.PRIMARY_COIL, AppFrameWork.SectionID.I_CFG, false, true, payload1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.CollectAllUpdates, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidateAllProtocolData, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper is built only after the wait returns, so validation sees the messages
                // present at that moment.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retVal;
        }

        //Testcase Validation Logic
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // Validates the first captured helper only. A second helper added by a repeated
                // run would be ignored.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retected = false;
            QITestResult qITest1, qITest2;
            try
            {
                // Both sub-results are created before the phase lookup, so each branch below can
                // fill and add qITest1.
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Proprietary 6 packet", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                // This class looks in InitializationPhase, like the other three classes in this
                // file.
                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.InitializationPhase);

                if (qIPhaseControl != null)
                {
                    // The search uses the Proprietary packet type; the enum passed to
                    // AddStatusMsgs and to GetMsgLengthfromEnum below must name the same type.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, AppFrameWork.MsgType.e_type_IllegalPacketTest_Proprietary);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester sent Prop/6 packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.MICRO));
                        qITest.AddTest(qITest1);

                        // Requires a start time strictly later than the packet's; a response
                        // sharing the packet's start time is not taken as its coil-off.
                        AppFrameWork.AssersionMsg commandedCoilOFF = qIvalidationhelper.FWassersionMsgs.Find((AppFrameWork.AssersionMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Dll_Command_Response && x.dStartTime > Illegal_pkt.dStartTime);
                        if (commandedCoilOFF != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, commandedCoilOFF, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Reached only when no later command response exists, so a detach
                            // never overrides a found response.
                            QIMsg DETACH = qIvalidationhelper.qIMsgs.Find((QIMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (DETACH != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITest2, DETACH, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // This branch records PASS without calling either measurement
                                // helper, so the measurement object is not used for this outcome.
                                qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        // Adds the timing result after the packet result, so qITest lists packet
                        // detection first.
                        qITest.AddTest(qITest2);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Error);
                        qITest1.UpdateTestDesc("Tester failed to send Proprietary packet,Verify the setup and rerun");
                        qITest.AddTest(qITest1);
                    }

                }
                else
                {
                    // The packet length is taken from the Proprietary type, matching the type
                    // searched for above.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITest1, qIvalidationhelper, AppFrameWork.EnumHelper.GetMsgLengthfromEnum(AppFrameWork.MsgType.e_type_IllegalPacketTest_Proprietary));
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex); }

            return retected;
        }

        #region StatusMessages
        /// <summary>
        /// The prompts name Prop/6, the same label written into qITest1's description.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgStatusElements = new List<StatusMessageElement>();

            StatusMessageElement statusMsg = new StatusMessageElement(AppFrameWork.MsgType.e_type_IllegalPacketTest_Proprietary, false, 1, AppFrameWork.MsgDecodedEnum.DataReceived, null);
            statusMsg.strReceivedExpData = "Tester sent Prop/6 data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send Prop/6 data packet, please adjust the coil!";
            listMsgStatusElements.Add(statusMsg);

            return new StatusMessage(listMsgStatusElements, 1);

        }
        /// <summary>
        /// Replaced with UpdatePayload(104) on each selected run before it is copied into payload1.
        /// </summary>
        private List<byte> payload = new List<byte>();
        #endregion
    }

    /// <summary>
    /// Runs the same scenario with e_type_IllegalPacketTest_Am2, which its prompts call ADT/7e. On
    /// a missing packet, its error text uses the same Auxiliary Data Transport wording as ILL_035.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_037 : TCExecutionAbstract
    {
        public TEST_PTX_CPX_CFG_S02_ILL_037()
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        //Testcase ExecutionLogic
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // 0x76 is 118 in hex, the same number given to UpdatePayload, following the header
                // pairing of the other classes.
                payload = ObjComm.objhelper.UpdatePayload(118);
                List<byte> payload1 = new List<byte>() { 0x76 };
                payload1.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.PRIMARY_COIL, AppFrameWork.SectionID.I_CFG, false, true, payload1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.CollectAllUpdates, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidateAllProtocolData, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The helper captures messages from the primary coil only, matching the coil used
                // to start the case.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retVal;
        }

        //Testcase Validation Logic
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest adds its sub-tests to testCase.TestResultObject, whose
                // TestResult is then re-applied on the next line.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retected = false;
            QITestResult qITest1, qITest2;
            try
            {
                // The labels name the ADT 7 Even packet; only the enum passed below decides which
                // packet is actually searched for.
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT 7 Even packet", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.InitializationPhase);

                if (qIPhaseControl != null)
                {
                    // Searches the initialization phase for e_type_IllegalPacketTest_Am2, the same
                    // type AddStatusMsgs waits on.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester sent ADT/7e packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.MICRO));
                        qITest.AddTest(qITest1);

                        // Takes the first command response strictly after the packet's start time,
                        // in the order of FWassersionMsgs.
                        AppFrameWork.AssersionMsg commandedCoilOFF = qIvalidationhelper.FWassersionMsgs.Find((AppFrameWork.AssersionMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Dll_Command_Response && x.dStartTime > Illegal_pkt.dStartTime);
                        if (commandedCoilOFF != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, commandedCoilOFF, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            // Falls back to the first detach strictly after the packet, searched
                            // in qIMsgs rather than in the assertion list.
                            QIMsg DETACH = qIvalidationhelper.qIMsgs.Find((QIMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (DETACH != null)
                            {
                                ObjComm.objhelper.GetT_terminate(qITest2, DETACH, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        qITest.AddTest(qITest2);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Error);
                        qITest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qITest1);
                    }

                }
                else
                {
                    // Passes the Am2 message length, matching the type used in the phase search
                    // and the status prompt.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITest1, qIvalidationhelper, AppFrameWork.EnumHelper.GetMsgLengthfromEnum(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2));
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + "--> ValidateTest()" + ex); }

            return retected;
        }

        #region StatusMessages
        /// <summary>
        /// Waits for e_type_IllegalPacketTest_Am2 with ADT/7e prompts; a mismatched type here would
        /// leave the wait looking for a different packet.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgStatusElements = new List<StatusMessageElement>();

            StatusMessageElement statusMsg = new StatusMessageElement(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2, false, 1, AppFrameWork.MsgDecodedEnum.DataReceived, null);
            statusMsg.strReceivedExpData = "Tester sent ADT/7e data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            listMsgStatusElements.Add(statusMsg);

            return new StatusMessage(listMsgStatusElements, 1);

        }
        private List<byte> payload = new List<byte>();
        #endregion
    }

    /// <summary>
    /// Runs the same scenario with e_type_IllegalPacketTest_Am2_Odd, which its prompts call ADT/7o.
    /// It differs from ILL_037 only in the packet type, payload numbers and labels.
    /// </summary>
    class TEST_PTX_CPX_CFG_S02_ILL_038 : TCExecutionAbstract
    {
        public TEST_PTX_CPX_CFG_S02_ILL_038()
        {
        }

        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        //Testcase ExecutionLogic
        public override bool ExecuteTestcase()
        {
            bool retVal = false;
            ObjComm.Start_Service(testCase.TestId.ToString(), null, false, 223);

            if (testCase.TestResultObject.m_IsSelected == true)
            {
                // 0x77 is 119 in hex, the UpdatePayload argument, keeping the header pairing used
                // throughout this file.
                payload = ObjComm.objhelper.UpdatePayload(119);
                List<byte> payload1 = new List<byte>() { 0x77 };
                payload1.AddRange(payload);
                ObjComm.StartTestCase_V_1_3(2, AppFrameWork.CoilType.PRIMARY_COIL, AppFrameWork.SectionID.I_CFG, false, true, payload1);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.CollectAllUpdates, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.Pol_UserInteractions(AppFrameWork.TestAction.ValidateAllProtocolData, AppFrameWork.CoilType.PRIMARY_COIL, true, true);
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Adds the captured helper only when the test is selected. Without it,
                // ValidateTest reports that messages could not be captured.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), AppFrameWork.ComplianceSubtestEnum.NONE, AppFrameWork.CoilType.PRIMARY_COIL));
            }
            ObjComm.Stop_Service(testCase.TestId.ToString(), null);
            return retVal;
        }

        //Testcase Validation Logic
        public override bool ValidateTest()
        {
            bool retVal = false;
            if (qIvalidationhelpers.Count > 0)
            {
                // The boolean returned here is passed straight through as ValidateTest's return
                // value.
                retVal = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(AppFrameWork.TestResult.Error);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run", -1);
            }
            return retVal;
        }

        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool retected = false;
            QITestResult qITest1, qITest2;
            try
            {
                qITest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT 7 Odd packet", 1);
                qITest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_terminate");

                QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, AppFrameWork.Phase_Type.InitializationPhase);

                if (qIPhaseControl != null)
                {
                    // Searches the initialization phase for the odd variant of the Am2 packet, not
                    // the even one used by ILL_037.
                    QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2_Odd);
                    if (Illegal_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITest1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                        qITest1.UpdateTestResult(TestResult.FAIL);
                        qITest1.UpdateTestDesc("Tester sent ADT/7o packet at " + AppFrameWork.StaticHelpers.FormatTime(Illegal_pkt.dStartTime, AppFrameWork.Units.MICRO));
                        qITest.AddTest(qITest1);

                        // A command response counts only if its start time is strictly later than
                        // that of the Am2_Odd packet.
                        AppFrameWork.AssersionMsg commandedCoilOFF = qIvalidationhelper.FWassersionMsgs.Find((AppFrameWork.AssersionMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Dll_Command_Response && x.dStartTime > Illegal_pkt.dStartTime);
                        if (commandedCoilOFF != null)
                        {
                            ObjComm.objhelper.GetT_terminatefromCoilVtg(qITest2, commandedCoilOFF, Illegal_pkt, testCase.m_MeasurementObj);
                        }
                        else
                        {
                            QIMsg DETACH = qIvalidationhelper.qIMsgs.Find((QIMsg x) => x.msgType == AppFrameWork.MsgType.e_type_Detach && x.dStartTime > Illegal_pkt.dStartTime);
                            if (DETACH != null)
                            {
                                // Measures T_terminate with the detach, the packet and the test's
                                // measurement object when no later command response exists.
                                ObjComm.objhelper.GetT_terminate(qITest2, DETACH, Illegal_pkt, testCase.m_MeasurementObj);
                            }
                            else
                            {
                                // Notes a terminate time above 28 ms and sets PASS, since neither
                                // a later response nor a later detach was captured.
                                qITest2.UpdateTestDesc("BSUT failed to detach, Tterminate > 28ms");
                                qITest2.UpdateTestResult(TestResult.PASS);
                            }
                        }
                        qITest.AddTest(qITest2);
                    }
                    else
                    {
                        qITest1.UpdateTestResult(TestResult.Error);
                        qITest1.UpdateTestDesc("Tester failed to send Auxiliary Data Transport packet,Verify the setup and rerun");
                        qITest.AddTest(qITest1);
                    }

                }
                else
                {
                    // Falls back to termination validation using the Am2_Odd message length when
                    // the initialization phase is missing.
                    ObjComm.objhelper.ValidateIllegalPacketsTermination_ID(qITest1, qIvalidationhelper, AppFrameWork.EnumHelper.GetMsgLengthfromEnum(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2_Odd));
                    qITest.AddTest(qITest1);
                }
            }
            catch (Exception ex)
            { AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Log, testCase.TestId + " --> ValidateTest()" + ex); }

            return retected;
        }

        #region StatusMessages
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listMsgStatusElements = new List<StatusMessageElement>();

            // The awaited type matches the packet searched for in ValidateSubTest, so the wait and
            // the validation look for the same packet.
            StatusMessageElement statusMsg = new StatusMessageElement(AppFrameWork.MsgType.e_type_IllegalPacketTest_Am2_Odd, false, 1, AppFrameWork.MsgDecodedEnum.DataReceived, null);
            statusMsg.strReceivedExpData = "Tester sent ADT/7o data packet.";
            statusMsg.strNotreceivedExpData = "Tester yet to send ADT/7o data packet, please adjust the coil!";
            listMsgStatusElements.Add(statusMsg);

            return new StatusMessage(listMsgStatusElements, 1);

        }
        private List<byte> payload = new List<byte>();
        #endregion
    }
}

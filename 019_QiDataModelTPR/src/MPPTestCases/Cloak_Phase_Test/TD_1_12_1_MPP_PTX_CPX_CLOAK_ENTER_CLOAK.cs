/*
 * Runs one MPP enter-cloak test on the tester and then grades the packet log it captures.
 * ExecuteTestcase starts the service, configures the MPP1 coil for the enter-cloak phase, walks
 * through two user-interaction steps, waits for messages and stores them in a QIvalidationhelper.
 * ValidateTest hands the first stored helper to ValidateSubtest. ValidateSubtest walks the
 * negotiation, cloak, ping and detach phases to grade the SRQ cloak delay, the EOP reason,
 * tTerminate and tCloak. Each check is added to the test's result object as soon as it is decided,
 * so a missing packet ends the chain and only the checks reached appear.
 */
using System;
using System.Collections.Generic;
using QiDataResultsModel;
using AppFrameWork;
namespace QiDataModelTPR.MPPTestCases.Cloak_Phase_Test
{
    public class TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK : iTestCase
    {
        /// <summary>
        /// Tester communication object used by both execution and validation; the constructor fills
        /// it from GetTesterCommCfgObject(false), and the public setter can replace it afterwards.
        /// </summary>
        private QI_TesterCommCfg m_ObjComm = null;
        public TestCaseDetails testCase
        {
            get { return testObj; }
            set { testObj = value; }
        }

        public QI_TesterCommCfg ObjComm { get => m_ObjComm; set => m_ObjComm = value; }

        /// <summary>
        /// Backing field for testCase; it must be set before ExecuteTestcase or ValidateTest, since
        /// both read TestId or TestResultObject from it without a null check.
        /// </summary>
        private TestCaseDetails testObj = null;
        /// <summary>
        /// Captured packet sets, one appended per selected run; ValidateTest reads only element 0.
        /// </summary>
        private List<QIvalidationhelper> _qivalidation = null;

        public List<QIvalidationhelper> qIvalidationhelpers { get => _qivalidation; set => _qivalidation = value; }

        public TD_1_12_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK()
        {
            m_ObjComm = QI_TesterCommCfg.GetTesterCommCfgObject(false);
            qIvalidationhelpers = new List<QIvalidationhelper>();
        }

        public bool ExecuteTestcase()
        {
            bool iRetVal = false;
            // The service starts before the selection check, so an unselected test is still
            // started and stopped, but stores no helper for validation.
            ObjComm.Start_Service(testCase.TestId);

            if (testCase.TestResultObject.m_IsSelected )
            {
                CoilType coilType = CoilType.MPP1;

                // Control bytes forwarded unchanged to startTestCase_MPP together with the
                // enter-cloak phase selection.
                List<byte> SRQControls = new List<byte>() {24,0 };

                ObjComm.startTestCase_MPP(1, coilType, MPP_TestCase_Phase.MPP_PHASE_ENTER_CLOAK, true, true, SRQControls);

                // Step-1: Move to EPP ->Load Connect
                ObjComm.Pol_UserInteractions(TestAction.LPP, CoilType.LOW_POWER_ATH);

                //Step-2: Place EPP on the given coil
                ObjComm.Pol_UserInteractions(TestAction.PLACEMENT, coilType);


                // Blocks in waitforvalidMsgs, passing iFWmsupdateCount as the current count and an
                // empty StatusMessage; the values 10 and 180 are passed as they stand.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, new StatusMessage(new List<StatusMessageElement>(), 0));

                // The updated messages, tagged TestCloak and MPP1, become the helper that
                // ValidateTest later reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.TestCloak, coilType));

            }

           
            // Stop_Service runs whether or not the test was selected, pairing with the
            // Start_Service call above.
            ObjComm.Stop_Service(testCase.TestId);
            return iRetVal;
        }

        

        public bool ValidateTest()
        {
            bool iRetVal = false;
            // Requires a selected ExecuteTestcase run first; with an empty helper list the index
            // throws, and ValidateTest has no catch of its own.
            ValidateSubtest(testCase.TestResultObject, qIvalidationhelpers[0]);
            return iRetVal;
        }


        public bool ValidateSubtest(QITestResult testobj, QIvalidationhelper QiPktData)
        {

            bool iRetVal = false;
            // Five results numbered 1 to 5; each is added to testobj only once its outcome or
            // error is known, so later ones are absent when an earlier step fails.
            QITestResult testobj_SRQCloakDelay = new QITestResult("TD_1_12_1: Verify SRQ/cloakl delay", 1);
            QITestResult testobj_PTX_EOPCloak = new QITestResult("TD_1_12_1: Verify EOP packet with Cloak: Generic reason", 2);
            QITestResult testObj_Ptx_removesAfterEOP = new QITestResult("TD_1_12_1: Verify PTx removes power signal after EOP/cloak", 3);
            QITestResult testObj_tTerminate = new QITestResult("TD_1_12_1: Verify tTerminate", 4);
            QITestResult testObj_tCloak = new QITestResult("TD_1_12_1: Verify tCloak", 5);

            try
            {
                // The search starts in the negotiations phase, where the SRQ carrying the cloak
                // delay setting is expected among the messages received from the receiver.
                QIPhaseControl QIphase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Negotiations, 0, 0, MsgType.MSGTYPE_QIANY_FROM_RX, 1);

                if (QIphase != null)
                {
                    // Only this SRQ message's decoded elements are inspected below; a missing
                    // message takes the Error branch at the end.
                    QIMsg qIMsg_SRQ = ObjComm.obj_MPPhelper.GetExpectedLastQIMessage(QIphase.qIMsgs, MsgType.MSGTYPE_RXSIGNAL_SRQSENT, MsgDecodedEnum.MSG_RX_SRQ_SSP, 245);

                    if (qIMsg_SRQ != null)
                    {
                        var elementForCloakLowDelayControl = qIMsg_SRQ.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_SSP_LOW_CLOAK_DELAY_CONTROL);
                       
                      
                        if (elementForCloakLowDelayControl != null)
                        {
                            var lowDelayValue = elementForCloakLowDelayControl.DecodedVal;
                            // DecodedVal is in seconds here: 0.5 is the 500 ms delay the message
                            // text reports. The comparison is exact, so any other decoded value
                            // takes the Error branch.
                            if (lowDelayValue == 0.5)
                            {
                                testobj_SRQCloakDelay.UpdateTestResult(TestResult.PASS);
                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj_SRQCloakDelay, qIMsg_SRQ, "SRQ/Cloakl packet with 500ms delay configuration was found at " + StaticHelpers.FormatTime(qIMsg_SRQ.dStartTime, Units.MILLI));
                                testobj.AddTest(testobj_SRQCloakDelay);

                                // After the SRQ passes, the cloak phase is searched for the EOP
                                // that starts cloaking.
                                QIPhaseControl qIPhase_PTXEOP = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Cloak_Phase, 0, 0, MsgType.MSGTYPE_QIANY_FROM_RX, 0);

                                if (qIPhase_PTXEOP != null)
                                {
                                    QIMsg qIMsg_pptxEOP = ObjComm.obj_MPPhelper.GetExpectedQIMessage(qIPhase_PTXEOP.qIMsgs, MsgType.MSGTYPE_RXSIGNAL_EOT, MsgDecodedEnum.MSG_EOP_REASON_CODE);
                                    if (qIMsg_pptxEOP != null)
                                    {

                                        var element_eopReason = qIMsg_pptxEOP.iMsgElements.GetMsgElement(MsgDecodedEnum.MSG_EOP_REASON_CODE);
                                        // ParamValue 0 is the reason reported as Generic; the null
                                        // test comes first, so && never reads ParamValue from a
                                        // missing element.
                                        if (element_eopReason != null && element_eopReason.ParamValue == 0)
                                        {

                                            testobj_PTX_EOPCloak.UpdateTestResult(TestResult.PASS);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj_PTX_EOPCloak, qIMsg_pptxEOP, "EOP with Cloak:Genric reason was found at " + StaticHelpers.FormatTime(qIMsg_pptxEOP.dStartTime, Units.MILLI));
                                            testobj.AddTest(testobj_PTX_EOPCloak);

                                            List<QIPhaseControl> qIPhase_CloakPhase_list;

                                            // Every cloak phase holding an EOT message is a
                                            // candidate; when none match, FindAll gives an empty
                                            // list and no tTerminate or tCloak result is added.
                                            qIPhase_CloakPhase_list = QiPktData.QIPhaseControl.FindAll(x => x.PhaseType == Phase_Type.Cloak_Phase && x.qIMsgs.Find(y => y.msgType == MsgType.MSGTYPE_RXSIGNAL_EOT) != null);
                                            QIMsg qIMsg_cloak = null;
                                            QIMsg qIMsg_PowermodePhaseLastpkt = null;
                                            if (qIPhase_CloakPhase_list != null)
                                            {
                                                for (int i = 0; i < qIPhase_CloakPhase_list.Count; i++)
                                                {

                                                    // Fresh result objects for each cloak phase, so
                                                    // every phase adds its own tTerminate and tCloak
                                                    // pair; the prefixed objects made before the loop
                                                    // are replaced and never added.
                                                    testObj_tTerminate = new QITestResult("Verify tTerminate", 4);
                                                    testObj_tCloak = new QITestResult("Verify tCloak", 5);

                                                    if (qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.MSGTYPE_RXSIGNAL_EOT) != null)
                                                    {
                                                        qIMsg_cloak = qIPhase_CloakPhase_list[i].qIMsgs.Find(x => x.msgType == MsgType.MSGTYPE_RXSIGNAL_EOT);
                                                        // Response to this EOT, looked up by
                                                        // MSG_WDT_PING5CYCLE_DETECT; when it is found, both
                                                        // timings are measured from its stop time.
                                                        qIMsg_PowermodePhaseLastpkt = ObjComm.obj_MPPhelper.GetQImessageResponse(qIPhase_CloakPhase_list[i].qIMsgs, qIMsg_cloak, MsgDecodedEnum.MSG_WDT_PING5CYCLE_DETECT);

                                                        // A measurement needs a later cloak phase, meaning
                                                        // the first one in list order with a higher index;
                                                        // when there is none, the loop stops.
                                                        var nextEOPPhase = QiPktData.QIPhaseControl.Find(x => x.PhaseType == Phase_Type.Cloak_Phase && x.index > qIPhase_CloakPhase_list[i].index);
                                                        if (nextEOPPhase != null)
                                                        {
                                                            // The last ping phase before that next cloak phase
                                                            // closes the cloak interval; its first QIANY_TO_TX
                                                            // message is the packet tCloak is measured to. If it
                                                            // has none, reading dStartTime throws and the outer
                                                            // catch only logs.
                                                            QIPhaseControl lastCloakphase = QiPktData.QIPhaseControl.FindLast(x => x.PhaseType == Phase_Type.Ping_Phase && x.index < nextEOPPhase.index);

                                                            if (lastCloakphase != null)
                                                            {
                                                                QIMsg qIMsg_lastcloakpkt = lastCloakphase.qIMsgs.Find(x => x.msgType == MsgType.MSGTYPE_QIANY_TO_TX);
                                                                // -1 is only a starting value; both branches
                                                                // overwrite it before it is compared.
                                                                double deltaT_CloakKeephigh_afterPacketEnd = -1;

                                                                if (qIMsg_PowermodePhaseLastpkt != null)
                                                                {
                                                                    QIPhaseControl PowerlossPhase = ObjComm.obj_MPPhelper.GetExpectedQIphase(QiPktData.QIPhaseControl, Phase_Type.Detach_AfterEOP, qIPhase_CloakPhase_list[i].index, 0, MsgType.MSGTYPE_ADPPROBEDET, 0);

                                                                    // Detach must be the very next phase after this
                                                                    // cloak phase; a detach that appears any later
                                                                    // counts as not found and reports Error.
                                                                    if (PowerlossPhase != null && PowerlossPhase.index == qIPhase_CloakPhase_list[i].index + 1)
                                                                    {
                                                                        QIMsg qIMsg_pwrloss = PowerlossPhase.qIMsgs.Find(x => x.msgType == MsgType.MSGTYPE_ADPPROBEDET);
                                                                        // Times are in seconds. A response ending at 1.200
                                                                        // with the probe detect at 1.220 gives 0.020, which
                                                                        // is within the 0.028 (28 ms) limit and passes; a
                                                                        // detect at 1.230 gives 0.030 and fails.
                                                                        var deltaT_PowerModePhase = qIMsg_pwrloss.dStartTime - qIMsg_PowermodePhaseLastpkt.dStopTime;
                                                                        if (deltaT_PowerModePhase <= 0.028)
                                                                            testObj_tTerminate.UpdateTestResult(TestResult.PASS);
                                                                        else
                                                                            testObj_tTerminate.UpdateTestResult(TestResult.FAIL);
                                                                        // This mapping overload records the probe packet
                                                                        // index plus both endpoint times, so the report
                                                                        // shows the measured span.
                                                                        ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testObj_tTerminate, qIMsg_pwrloss.GlobalPktIndex, qIMsg_PowermodePhaseLastpkt.dStopTime, qIMsg_pwrloss.dStartTime, "Measured tTerminate at "+ StaticHelpers.FormatTime(qIMsg_pwrloss.dStartTime, Units.MILLI) + " is " + StaticHelpers.FormatTime(deltaT_PowerModePhase, Units.MILLI));
                                                                        testobj.AddTest(testObj_tTerminate);
                                                                    }
                                                                    else
                                                                    {
                                                                        // A missing detach gives tTerminate an Error, but
                                                                        // tCloak is still measured below from the same
                                                                        // response.
                                                                        testObj_tTerminate.UpdateTestResult(TestResult.Error);
                                                                        testObj_tTerminate.UpdateTestDesc("Detach after EOP/cloak was not found, Verify setup and rerun");
                                                                        testobj.AddTest(testObj_tTerminate);
                                                                    }
                                                                    // tCloak runs from the end of the response to the
                                                                    // start of the first outgoing packet after the
                                                                    // following ping phase begins.
                                                                    deltaT_CloakKeephigh_afterPacketEnd = qIMsg_lastcloakpkt.dStartTime - qIMsg_PowermodePhaseLastpkt.dStopTime;

                                                                    // The window is 500 ms plus or minus 25 ms, matching
                                                                    // the 0.5 s SRQ delay. A stop at 2.000 with the next
                                                                    // packet at 2.510 gives 0.510 and passes; a packet
                                                                    // at 2.530 gives 0.530 and fails.
                                                                    if (deltaT_CloakKeephigh_afterPacketEnd <= 0.525 && deltaT_CloakKeephigh_afterPacketEnd >= 0.475)
                                                                        testObj_tCloak.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        testObj_tCloak.UpdateTestResult(TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testObj_tCloak, qIMsg_lastcloakpkt.GlobalPktIndex, qIMsg_lastcloakpkt.dStartTime, qIMsg_PowermodePhaseLastpkt.dStopTime, "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(qIMsg_PowermodePhaseLastpkt.dStopTime, Units.MILLI) + " and next EOP start time " + StaticHelpers.FormatTime(qIMsg_lastcloakpkt.dStartTime, Units.MILLI) + " is " + StaticHelpers.FormatTime(deltaT_CloakKeephigh_afterPacketEnd, Units.MILLI));
                                                                    testobj.AddTest(testObj_tCloak);
                                                                }
                                                                else
                                                                {
                                                                    // With no response message, tCloak is measured from
                                                                    // the end of the EOT itself, and no tTerminate
                                                                    // result is added for this phase.
                                                                    deltaT_CloakKeephigh_afterPacketEnd = qIMsg_lastcloakpkt.dStartTime - qIMsg_cloak.dStopTime;
                                                                    if (deltaT_CloakKeephigh_afterPacketEnd <= 0.525 && deltaT_CloakKeephigh_afterPacketEnd >= 0.475)
                                                                        testObj_tCloak.UpdateTestResult(TestResult.PASS);
                                                                    else
                                                                        testObj_tCloak.UpdateTestResult(TestResult.FAIL);
                                                                    ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testObj_tCloak, qIMsg_lastcloakpkt, "Measured tCloak between EOP end time " + StaticHelpers.FormatTime(qIMsg_cloak.dStopTime, Units.MILLI) + " and next EOP start time " + StaticHelpers.FormatTime(qIMsg_lastcloakpkt.dStartTime, Units.MILLI) + " is " + StaticHelpers.FormatTime(deltaT_CloakKeephigh_afterPacketEnd, Units.MILLI));
                                                                    testobj.AddTest(testObj_tCloak);
                                                                }

                                                            }

                                                            else break;
                                                        }
                                                        else break;
                                                    }
                                                    else break;
                                                }
                                            }
                                            else
                                            {
                                                testobj_PTX_EOPCloak.UpdateTestResult(TestResult.Error);
                                                ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj_PTX_EOPCloak, qIMsg_pptxEOP, "Cloak phase EOP packets with expected count not found, verify setup and rerun");
                                                testobj.AddTest(testobj_PTX_EOPCloak);
                                            }

                                        }
                                        else
                                        {
                                            // Reached when the reason element is absent or
                                            // nonzero; the Error still maps to the EOP packet,
                                            // whose start time the message reports.
                                            testobj_PTX_EOPCloak.UpdateTestResult(TestResult.Error);
                                            ObjComm.obj_MPPhelper.UpdateTestResultswithMapping(testobj_PTX_EOPCloak, qIMsg_pptxEOP, "EOP packet doesn't contains Cloak:Genric reason " + StaticHelpers.FormatTime(qIMsg_pptxEOP.dStartTime, Units.MILLI) + " ");
                                            testobj.AddTest(testobj_PTX_EOPCloak);
                                        }


                                    }
                                    else
                                    {
                                        // No EOT with a reason code in the cloak phase: tests 3 to
                                        // 5 are never reached.
                                        testobj_PTX_EOPCloak.UpdateTestResult(TestResult.Error);
                                        testobj_PTX_EOPCloak.UpdateTestDesc("EOP with Cloak/Genric reason was not found, verify setup and rerun");
                                        testobj.AddTest(testobj_PTX_EOPCloak);
                                    }

                                }
                                else
                                {
                                    // No cloak phase was found after the SRQ passed, so only tests
                                    // 1 and 2 are reported.
                                    testobj_PTX_EOPCloak.UpdateTestResult(TestResult.Error);
                                    testobj_PTX_EOPCloak.UpdateTestDesc("Cloak phase packets was not found, verify setup and rerun");
                                    testobj.AddTest(testobj_PTX_EOPCloak);
                                }

                            }
                            else
                            {
                                // The SRQ was found but its delay differs from 0.5, so the chain
                                // stops after test 1.
                                testobj_SRQCloakDelay.UpdateTestResult(TestResult.Error);
                                testobj_SRQCloakDelay.UpdateTestDesc("cloak delay low value was not set to 500ms, Verify setup and rerun");
                                testobj.AddTest(testobj_SRQCloakDelay);
                            }

                        }
                        else
                        {
                            // An SRQ without the low cloak delay element reports the same text as
                            // a missing SRQ.
                            testobj_SRQCloakDelay.UpdateTestResult(TestResult.Error);
                            testobj_SRQCloakDelay.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun");
                            testobj.AddTest(testobj_SRQCloakDelay);
                        }


                    }
                    else
                    {
                        testobj_SRQCloakDelay.UpdateTestResult(TestResult.Error);
                        testobj_SRQCloakDelay.UpdateTestDesc("SRQ/cloak packet was not found, Verify setup and rerun");
                        testobj.AddTest(testobj_SRQCloakDelay);

                    }

                }
                else
                {
                    // Without a negotiations phase, only test 1 is reported, as an Error.
                    testobj_SRQCloakDelay.UpdateTestResult(TestResult.Error);
                    testobj_SRQCloakDelay.UpdateTestDesc("Expected message sequence was not found, Verify setup and rerun");
                    testobj.AddTest(testobj_SRQCloakDelay);

                }
                    }
            catch (Exception ex)
            {
                // Any exception, including a null message read inside the loop, ends validation
                // with only a log entry; results already added to testobj stay in place.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "TD_1_8_5_1_MPP_PTX_CPX_CLOAK_ENTER_CLOAK --> ValidateSubtest()" + ex.ToString());
            }

            return iRetVal;
        }



    }
}

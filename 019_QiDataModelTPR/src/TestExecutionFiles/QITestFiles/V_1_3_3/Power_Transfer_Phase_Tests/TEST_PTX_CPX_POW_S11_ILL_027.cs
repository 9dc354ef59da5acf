/*
 * Runs one Power Transfer phase check in which the tester loops a packet built from 0x76 with a
 * random payload, then grades the captured log. ExecuteTestcase arms the packet loop, starts the
 * test, waits for the messages listed by AddStatusMsgs and stores the capture as a
 * QIvalidationhelper in qIvalidationhelpers. ValidateTest must run afterwards: it reads the first
 * stored helper and passes it to ValidateSubTest, which records up to three numbered sub-results
 * on the test's result object. Those cover the first Control Error packet, the timing and
 * repetition of the ADT/7e packets relative to it, and how the BSUT ends power transfer.
 */
using AppFrameWork;
using TelroTra;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Keeps no fields of its own; ExecuteTestcase and ValidateTest share state only through
    /// testCase and qIvalidationhelpers.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_ILL_027 : TCExecutionAbstract
    {
        /// <summary>
        /// When the test case is not selected the service is still started and stopped, but no
        /// helper is added, so ValidateTest then reports FAIL unless the list already holds one.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool _HasTestCaseRun = false;
            ObjComm.Start_Service(testCase.TestId, null, false);

            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> lPacketSettings = new List<QiPacket>();
                QiPacket QI_Pow = new QiPacket(5.0, 0, 0x76, 0);
                QI_Pow.payload = new List<byte>();
                // The payload is filled by UpdatePayload for the same 0x76 value given to the
                // QiPacket constructor, so the two stay in step.
                QI_Pow.payload.AddRange(ObjComm.objhelper.UpdatePayload(0x76));
                QI_Pow.PreambleCount = 0;
                QI_Pow.enableRandomPayload = true;
                lPacketSettings.Add(QI_Pow);
                // Keep this call ahead of LoopPacketwithTimer; the loop settings are applied only
                // after it.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.TEST_DEFINED, lPacketSettings);
                ObjComm.StartTestCase_V_1_3(5, CoilType.Gross_Power, SectionID._4_8_4, false, false, null, false, -1);
                // Both the Pre and Post user interactions run before the wait, so the operator
                // prompts complete before messages are collected.
                ObjComm.Pol_UserInteractions(TestAction.Pre);
                ObjComm.Pol_UserInteractions(TestAction.Post);
                // Waits using the three-minute delay parameter, with the status list from
                // AddStatusMsgs telling the operator which of the Control Error and ADT/7e packets
                // have been seen so far.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Whatever messages were gathered are stored unconditionally, tagged with subtest
                // A4_8_4; ValidateTest only reads index 0 of this list.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.A4_8_4));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return _HasTestCaseRun;
        }

        /// <summary>
        /// Grades the capture stored by ExecuteTestcase; with an empty helper list no sub-results
        /// are built and the whole case fails with a setup message.
        /// </summary>
        public override bool ValidateTest()
        {
            bool _TestResult = false;

            if (qIvalidationhelpers.Count > 0)
            {
                _TestResult = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // After ValidateSubTest has attached its sub-results, the parent's own TestResult
                // is fed back through UpdateTestResult.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return _TestResult;
        }
        /// <summary>
        /// Adds to qITest only the sub-results the log reaches: a missing Power Transfer phase or
        /// Control Error packet stops after sub-result 1, so later checks are never recorded. The
        /// helper argument supplies phases, decoded packets and firmware assertion messages.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool _TestStatus = false;

            try
            {
                QiDataResultsModel.QITestResult qITestResult1 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QiDataResultsModel.QITestResult qITestResult2 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/7e packet", 2);
                QiDataResultsModel.QITestResult qITestResult3 = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double _tTerminate = 0;

                // A null phase means the BSUT never reached Power Transfer, and only a FAIL for
                // sub-result 1 is recorded.
                QIPhaseControl pLOGQI = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 20);
                if (pLOGQI != null)
                {
                    // The first Control Error packet in the phase anchors the ADT/7e timing window
                    // below.
                    QIMsg CE_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pLOGQI, MsgType.Control_Error, 1);

                    if (CE_pkt != null)
                    {
                        // Sub-result 1 passes as soon as a Control Error packet exists; both
                        // timing arguments are its start time.
                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult1, CE_pkt.GlobalPktIndex, CE_pkt.dStartTime, CE_pkt.dStartTime);
                        qITestResult1.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(qITestResult1);

                        /*Verify Illegal Packet Termination*/
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(pLOGQI, MsgType._PROP_118, 1);
                        // A non-null packet means the _PROP_118 packet appears in the phase;
                        // otherwise the else branch grades termination from the last packet in the
                        // phase.
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult2, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The window is open at both ends: with CE at 100, a packet at 105
                            // passes, while 102 or 108 fail. The same +2 and +8 bounds are printed
                            // in the description.
                            if (Illegal_pkt.dStartTime < CE_pkt.dStartTime + 8 && Illegal_pkt.dStartTime > CE_pkt.dStartTime + 2)
                                qITestResult2.UpdateTestResult(TestResult.PASS);
                            else
                                qITestResult2.UpdateTestResult(TestResult.FAIL);
                            qITestResult2.UpdateTestDesc("Tester sent ADT/7e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime, Units.MILLI) + " Limits[ " + StaticHelpers.FormatTime(CE_pkt.dStartTime + 2, Units.MILLI) + "~" +
                                StaticHelpers.FormatTime(CE_pkt.dStartTime + 8, Units.MILLI) + " ]");

                            /*Verify given Illegal packet resentation*/
                            List<QIMsg> lIllegal = pLOGQI.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_7_Even);
                            if (lIllegal.Count > 0)
                                Illegal_pkt = lIllegal.Last<QIMsg>();
                            else
                                Illegal_pkt = null;
                            qITestResult2.UpdateTestDesc("Tester sent " + lIllegal.Count.ToString() + " consecutive ADT/7e packets.");
                            // Works on the same sub-result 2 after the window check has set it,
                            // using 5000 and 3000 as the spacing arguments.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITestResult2, lIllegal, 5000, 3000);
                            qITest.AddTest(qITestResult2);


                            // Searches the whole capture, not just the phase, for the first 0xFE2
                            // message after the last ADT/7e packet; its presence decides whether
                            // sub-result 3 is measured or failed outright.
                            QIMsg qiQIStop = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 0xFE2 && x.dStartTime > Illegal_pkt.dStartTime);
                            // The first 0x1009 firmware assertion after that packet, when present,
                            // is used instead of the 0xFE2 message as the end point for
                            // T-terminate.
                            AssersionMsg qiCLVoltage = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 0x1009 && x.dStartTime > Illegal_pkt.dStartTime);
                            if (qiQIStop != null)
                            {

                                if (qiCLVoltage != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qITestResult3, qiCLVoltage, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(qITestResult3, qiQIStop, Illegal_pkt, testCase.m_MeasurementObj);

                                // Finds the Detach message preceding the 0xFE2 message by its
                                // iMsgInd, to measure the gap between them.
                                var prevdetach = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Detach, MsgCategory.QI_DETACH, 0, qiQIStop.iMsgInd);
                                // With no earlier Detach, prevdetach is null and diffinms is a
                                // null double?; null > 60 is false, so no failure is recorded.
                                // Example: Detach at 10 and 0xFE2 at 75 gives 65, over the limit
                                // of 60.
                                var diffinms = qiQIStop.dStartTime - prevdetach?.dStartTime;
                                double limit = 60;
                                if (diffinms > limit)
                                {
                                    qITestResult3.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qITestResult3.UpdateTestResult(TestResult.FAIL);
                                    if (prevdetach != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestResult3, qiQIStop.GlobalPktIndex, qiQIStop.dStartTime, prevdetach.dStartTime);
                                }
                                // Sub-result 3 is added whether or not the detach check failed,
                                // carrying whatever the T-terminate helpers set.
                                qITest.AddTest(qITestResult3);
                            }
                            else
                            {
                                // No 0xFE2 message after the ADT/7e packets means power removal
                                // was not seen, so sub-result 3 fails.
                                qITestResult3.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(qITestResult3);
                            }
                        }
                        else
                        {
                            /*If No Illegal packet is transmitted by QI --> Send EOC*/
                            CE_pkt = pLOGQI.qIMsgs.Last<QIMsg>();
                            // Falls back to the last packet of the Power Transfer phase as the
                            // reference point and looks for the next Post Power Transfer phase
                            // after pLOGQI.index.
                            QIPhaseControl qIPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.POST_POWER_TRANSFER_PHASE, pLOGQI.index, 1);
                            if (qIPhaseControl != null)
                            {
                                QIMsg qiEOC = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseControl, MsgType.EndOfChargeExtRemoval, 1);
                                // The End Of Charge packet, possibly null, goes with the reference
                                // packet and the _PROP_118 message length to
                                // ValidateIllegalPacketsTermination_PT, which fills sub-result 3.
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(qITestResult3, CE_pkt, qiEOC, EnumHelper.GetMsgLengthfromEnum(MsgType._PROP_118));
                            }
                            else
                            {
                                qITestResult3.UpdateTestDesc("BSUT didn't removed power signal");
                                qITestResult3.UpdateTestResult(TestResult.FAIL);
                            }
                            // On this path sub-result 3 is added after either outcome, while
                            // sub-result 2 is never added.
                            qITest.AddTest(qITestResult3);

                        }
                    }
                    else
                    {
                        // Without a Control Error packet no further sub-results are recorded,
                        // since the ADT/7e window depends on it.
                        qITestResult1.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        qITestResult1.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(qITestResult1);
                    }
                }
                else
                {
                    qITestResult1.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/7e,Verify the setup and re run");
                    qITestResult1.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(qITestResult1);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown during the lookups is logged with the test id and
                // swallowed; sub-results added before it stay on qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Release, testCase.TestId + "--> ValidateTest()" + ex.ToString());
            }
            return _TestStatus;
        }


        /// <summary>
        /// Lists the two packets waitforvalidMsgs reports on, each paired with operator messages
        /// for the received and not-yet-received cases.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> listEntries = new List<StatusMessageElement>();
            StatusMessageElement element1 = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.FWQitest);
            element1.strReceivedExpData = "Tester establishes Communication with BSUT.";
            element1.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            listEntries.Add(element1);

            // Numbered 2 after the Control Error entry, so the ADT/7e packet is expected second.
            StatusMessageElement element2 = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_7_Even, false, 2, MsgDecodedEnum.FWQitest);
            element2.strReceivedExpData = "Tester sent ADT/7e data packet.";
            element2.strNotreceivedExpData = "Tester yet to send ADT/7e data packet, please adjust the coil!";
            listEntries.Add(element2);
            return new StatusMessage(listEntries, true ? 2 : 1);
        }
    }
}

/*
 * Runs a Qi power-transfer test where the tester loops one packet carrying payload byte 13 to the
 * base station under test, then judges the captured trace. ExecuteTestcase loads the packet,
 * starts the test and reports two operator steps. It then waits for the messages named by
 * AddStatusMsgs and stores the capture as a QIvalidationhelper. ValidateTest passes the first
 * stored helper to ValidateSubTest. That method adds up to three sub-results to the test-result
 * object: whether the packet carried 13, the timing of all such packets, and T-terminate with a
 * one-minute detach check. Both pre-check overrides throw NotSupportedException.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// Sending a single EPT/nfc packet during power transfer
    /// </summary>
    class TEST_PTX_CPX_POW_S11_EPT_012 : TCExecutionAbstract
    {
        /// <summary>
        /// Always returns false because status is never changed; the verdict lives in the results
        /// that ValidateSubTest builds later.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Start_Service here and Stop_Service at the end bracket the run, and Stop_Service
            // also runs when the test is not selected.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // An unselected test captures nothing and adds no helper, so ValidateTest takes its
            // NOT_EXECUTED branch unless the helper list already held an entry.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listQiPacket = new List<QiPacket>();
                // This is the only packet in the list, and its payload is the single byte 13,
                // which ValidateSubTest later expects as the decoded ParamValue.
                QiPacket qipacketobj = new QiPacket(5, 0, 2, 0, false, false);
                qipacketobj.payload = new List<byte>() { 13 };
                qipacketobj.PreambleCount = 0;
                listQiPacket.Add(qipacketobj);
                // The earlier test case is cleared, and the packet list is handed to the tester,
                // before StartTestCase_V_1_3 starts this run.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, listQiPacket);

                //Start the test
                ObjComm.StartTestCase_V_1_3(4, CoilType.BPP, SectionID._10c, false, false, null, false, -1, true);
                // DetectStart is reported before SetupConfigured, and both use CoilType.BPP, the
                // same coil type given to StartTestCase_V_1_3 and to the helper below.
                ObjComm.Pol_UserInteractions(TestAction.DetectStart, CoilType.BPP, true, true, false);
                ObjComm.Pol_UserInteractions(TestAction.SetupConfigured, CoilType.BPP, true, true, false);

                // Waits using the one-minute delay parameter for the messages that AddStatusMsgs
                // describes, with 10 and the firmware update count as the other arguments.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // The captured messages become one helper appended to qIvalidationhelpers;
                // ValidateTest reads only element 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.BPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// With at least one helper it validates the first and returns ValidateSubTest's result;
        /// with none it marks the whole test NOT_EXECUTED with a setup hint and returns false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalid = false;

            if (qIvalidationhelpers.Count > 0)
            {
                isvalid = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the object's current TestResult back to UpdateTestResult after
                // ValidateSubTest has added its sub-results to that object.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult
                    );
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult( TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isvalid;
        }
        
        /// <summary>
        /// Checks the trace in stages. A missing power transfer phase, Data packet or Inquire
        /// packet ends the method early, with the first sub-result added as NOT_EXECUTED.
        /// Exceptions are logged and swallowed, and every path returns false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // The sub-results are numbered 1, 2 and 3 but are added to qITest in the order 1,
                // 3, 2.
                QITestResult qtestIllegalpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/nfc packet", 1);
                QITestResult qT_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qtestdataPackettime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/nfc packet", 3);

                // Validate given test if the illegal packet response as per specification
                QIPhaseControl qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, MsgType.Inquire);
                if (qiPhaseControl != null)
                {
                    // A Data packet must be present in the phase before the Inquire packet is
                    // looked at; without it the run counts as not executed, not failed.
                    QIMsg qiMsg_data_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.Data, 1);
                    if (qiMsg_data_pkt != null)
                    {
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(qiPhaseControl, MsgType.Inquire);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement qiMsgElement = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.decoded_EPdy_IllegalEPDx);
                            //Map Index
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qtestIllegalpkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);

                            // Validate BSUT response to the packet
                            if (qiMsgElement.ParamValue == 13)
                            {
                                qtestIllegalpkt.UpdateTestResult(TestResult.PASS);
                                qtestIllegalpkt.UpdateTestDesc("Tester sent EPT/nfc data packet at " +
                                     Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                qtestIllegalpkt.UpdateTestResult(TestResult.NOT_EXECUTED);
                                qtestIllegalpkt.UpdateTestDesc("Tester unable to send EPT/nfc data packet at " +
                                    Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            qITest.AddTest(qtestIllegalpkt);

                            // Validate subsequent illegal packet timing
                            List<QIMsg> lstIllegalPkt = qiPhaseControl.qIMsgs.FindAll(x => x.msgType == MsgType.Inquire);
                            if (lstIllegalPkt.Count > 0)
                                Illegal_pkt = lstIllegalPkt.Last();
                            else
                                Illegal_pkt = null;
                            qtestdataPackettime.UpdateTestDesc("Tester sent " + lstIllegalPkt.Count.ToString() + " consecutive EPT packets.");
                            // The helper gets the sub-result, the packet list and the constants
                            // 5000 and 3000; the description set just above reports how many
                            // packets were found.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qtestdataPackettime, lstIllegalPkt, 5000d, 3000d);
                            qITest.AddTest(qtestdataPackettime);

                            //Measure T_terminate with respect to last illegal packet
                            QIPhaseControl qiCheck_PchangingProfile = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, qiPhaseControl.index, 1, MsgType.NONE);
                            if (qiCheck_PchangingProfile != null)
                            {
                                // Both searches run over the whole capture, not just the phase,
                                // and keep only entries starting after the last Inquire packet;
                                // Find returns the first match in list order or null.
                                QIMsg qiMsg_PchngProfile = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg fwassersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                                // When a firmware assertion entry exists, T-terminate comes from
                                // GetT_terminatefromCoilVtg; otherwise GetT_terminate uses the
                                // message found by type, which may be null.
                                if (fwassersionMsg != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(qT_terminate, fwassersionMsg, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(qT_terminate, qiMsg_PchngProfile, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                //Validate the power signal self detach within 1min
                                QIMsg qimsg_detach = qiMsg_PchngProfile == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.LPP_DET, MsgCategory.None, 0, qiMsg_PchngProfile.iMsgInd);
                                var val1 = qiMsg_PchngProfile?.dStartTime;
                                var val2 = qimsg_detach?.dStartTime;
                                // val3 is nullable: if either message is missing it is null, the
                                // comparison below is false, and the T-terminate result stands.
                                // Example: 75.0 minus 10.0 gives 65.0, more than 60, so the result
                                // becomes NOT_EXECUTED.
                                var val3 = val1 - val2;
                                double val4 = 60; //time is in seconds
                                if (val3 > val4)
                                {
                                    qT_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qT_terminate.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    // The index mapping is redone only when a detach message
                                    // exists, covering the span from the located message's start
                                    // to the detach start.
                                    if (qimsg_detach != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qT_terminate, qiMsg_PchngProfile.GlobalPktIndex, qiMsg_PchngProfile.dStartTime, qimsg_detach.dStartTime);
                                }
                                qITest.AddTest(qT_terminate);
                            }
                            else
                            {
                                qT_terminate.UpdateTestDesc("BSUT didn't removed power signal");
                                qT_terminate.UpdateTestResult(TestResult.NOT_EXECUTED);
                                qITest.AddTest(qT_terminate);
                            }

                        }
                        else
                        {
                            // Reached when the phase and the Data packet exist but no Inquire
                            // packet was found.
                            qtestIllegalpkt.UpdateTestResult(TestResult.NOT_EXECUTED);
                            qtestIllegalpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(qtestIllegalpkt);
                            return status;
                        }
                    }
                    else
                    {
                        qtestIllegalpkt.UpdateTestDesc("Tester unable to send EPT packets,Verify the setup and re run");
                        qtestIllegalpkt.UpdateTestResult(TestResult.NOT_EXECUTED);
                        qITest.AddTest(qtestIllegalpkt);
                        return status;
                    }
                }
                else
                {
                    qtestIllegalpkt.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    qtestIllegalpkt.UpdateTestResult(TestResult.NOT_EXECUTED);
                    qITest.AddTest(qtestIllegalpkt);
                    return status;
                }

            }
            catch (Exception ex)
            {
                // Only the debug log sees the exception, and sub-results already added stay on
                // qITest.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FiDebug, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Describes the two messages the wait in ExecuteTestcase watches for: a Data entry
        /// numbered 1 and an Inquire entry numbered 2. Each carries one operator text for received
        /// and one for not yet received.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement messageElement = new StatusMessageElement(MsgType.Data, false, 1, MsgDecodedEnum.Prx_Power_Signal_Source);
            messageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            messageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(messageElement);
            messageElement = new StatusMessageElement(MsgType.Inquire, false, 2, MsgDecodedEnum.Prx_Power_Signal_Source);
            messageElement.strReceivedExpData = "Tester sent EPT/nfc data packet.";
            messageElement.strNotreceivedExpData = "Tester yet to send EPT/nfc, please adjust the coil!";
            statusMsgElements.Add(messageElement);

            // This StatusMessage is the object ExecuteTestcase passes to waitforvalidMsgs.
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 2);
            return statusMessage;
        }

        /// <summary>
        /// This test does not support the step, so any caller gets NotSupportedException.
        /// </summary>
        public override void PreExecutionCheck()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This one also throws NotSupportedException instead of returning a value.
        /// </summary>
        public override bool PreValidationCheck()
        {
            throw new NotSupportedException();
        }
    }
}

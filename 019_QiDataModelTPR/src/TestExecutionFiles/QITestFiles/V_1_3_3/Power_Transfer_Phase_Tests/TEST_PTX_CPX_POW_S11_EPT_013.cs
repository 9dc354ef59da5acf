/*
 * Runs a Qi power-transfer test where the tester loops one packet carrying payload byte 14 to the
 * base station under test, then evaluates the capture. ExecuteTestcase loads the packet, starts
 * the test and reports two operator steps 500 apart. It then waits for the messages from
 * AddStatusMsgs and keeps the capture in a QIvalidationhelper. ValidateTest hands the first helper
 * to ValidateSubTest. That method records up to three sub-results: the decoded byte check,
 * consecutive-packet timing, and T-terminate with a one-minute detach check. Both pre-check
 * overrides throw NotSupportedException.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppFrameWork;
    using QiDataResultsModel;

    /// <summary>
    /// Sending a single EPT/ptxnfc packet during power transfer
    /// </summary>
    public class TEST_PTX_CPX_POW_S11_EPT_013 : TCExecutionAbstract
    {
        /// <summary>
        /// status is never assigned, so this always returns false; pass or fail is decided in
        /// ValidateSubTest.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            bool status = false;
            // Stop_Service at the end runs whether or not the test is selected, closing what
            // Start_Service opens here.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            // Skipping this block leaves qIvalidationhelpers without a new entry, which
            // ValidateTest reports as NOT_EXECUTED if the list is otherwise empty.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<QiPacket> listQiPacket = new List<QiPacket>();
                QiPacket qipacketobj = new QiPacket(5, 0, 2, 0, false, false);
                // The single payload byte 14 is the value ValidateSubTest compares with the
                // decoded ParamValue.
                qipacketobj.payload = new List<byte>() { 14 };
                qipacketobj.PreambleCount = 0;
                listQiPacket.Add(qipacketobj);
                // Clearing and packet loading both happen before StartTestCase_V_1_3, so the
                // packet list is in place when the run begins.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, 0, listQiPacket);

                //Start the test
                ObjComm.StartTestCase_V_1_3(4, CoilType.BPP, SectionID._10c, false, false, null, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.DetectStart, CoilType.BPP, true, true, false);
                // This 500 wait between DetectStart and SetupConfigured is the one step that
                // differs in order from a plain back-to-back pair.
                ObjComm.WaitFor(500);
                ObjComm.Pol_UserInteractions(TestAction.SetupConfigured, CoilType.BPP, true, true, false);
                
                // Waits with the one-minute delay parameter for the Data and Inquire entries that
                // AddStatusMsgs lists.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Only element 0 of qIvalidationhelpers is read by ValidateTest.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.BPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return status;
        }

        /// <summary>
        /// Validates the first captured helper when one exists; otherwise marks the test
        /// NOT_EXECUTED with a setup hint. Returns ValidateSubTest's value or false.
        /// </summary>
        public override bool ValidateTest()
        {
            bool isvalid = false;

            if (qIvalidationhelpers.Count > 0)
            {
                isvalid = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the object's current TestResult back into UpdateTestResult once
                // ValidateSubTest has added its sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult
                    );
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.NOT_EXECUTED);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return isvalid;
        }

        /// <summary>
        /// Walks the capture through nested checks. Each missing phase or packet adds the first
        /// sub-result as NOT_EXECUTED and returns early. Any exception is logged and swallowed, and
        /// all paths return false.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Numbered 1, 2 and 3, these sub-results are added in the order 1, 3, 2.
                QITestResult qtestIllegalpkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/ptxnfc packet", 1);
                QITestResult qT_terminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 2);
                QITestResult qtestdataPackettime = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure timing of EPT/ptxnfc packet", 3);

                // Validate given test if the illegal packet response as per specification
                QIPhaseControl qiPhaseControl = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 5, MsgType.Inquire);
                if (qiPhaseControl != null)
                {
                    // No Data packet in the phase makes the run not executed rather than failed.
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
                            if (qiMsgElement.ParamValue == 14)
                            {
                                qtestIllegalpkt.UpdateTestResult(TestResult.PASS);
                                qtestIllegalpkt.UpdateTestDesc("Tester sent EPT/ptxnfc data packet at " +
                                     Illegal_pkt.dStartTime.FormatTime(Units.MILLI));
                            }
                            else
                            {
                                qtestIllegalpkt.UpdateTestResult(TestResult.NOT_EXECUTED);
                                qtestIllegalpkt.UpdateTestDesc("Tester unable to send EPT/ptxnfc data packet at " +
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
                            // Receives the packet list with the constants 5000 and 3000; the count
                            // of packets goes into the description first.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qtestdataPackettime, lstIllegalPkt, 5000d, 3000d);
                            qITest.AddTest(qtestdataPackettime);

                            //Measure T_terminate with respect to last illegal packet
                            QIPhaseControl qiCheck_PchangingProfile = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Renegotiation_phase, qiPhaseControl.index, 1, MsgType.NONE);
                            if (qiCheck_PchangingProfile != null)
                            {
                                // These searches cover the whole capture and return the first
                                // later entry of each type in list order, or null.
                                QIMsg qiMsg_PchngProfile = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == 4066 && x.dStartTime > Illegal_pkt.dStartTime);
                                AssersionMsg fwassersionMsg = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == 4105 && x.dStartTime > Illegal_pkt.dStartTime);
                                // A firmware assertion entry takes priority for T-terminate;
                                // without one, GetT_terminate gets the typed message, possibly
                                // null.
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
                                // If either time is null, val3 is null and the check is skipped.
                                // Example: 90.0 minus 20.0 is 70.0, above 60, which turns
                                // T-terminate into NOT_EXECUTED.
                                var val3 = val1 - val2;
                                double val4 = 60; //time is in seconds
                                if (val3 > val4)
                                {
                                    qT_terminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    qT_terminate.UpdateTestResult(TestResult.NOT_EXECUTED);
                                    // Remapping to the span from the located message to the detach
                                    // start happens only when the detach message exists.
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
                            // Reached when a Data packet exists in the phase but no Inquire packet
                            // does.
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
                // The exception goes only to the debug log; any sub-results added before it
                // remain.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.FiDebug, testCase.TestId + " --> ValidateTest()" + ex);
            }
            return status;
        }

        /// <summary>
        /// Builds the wait list for ExecuteTestcase: a Data entry numbered 1 about establishing
        /// communication, then an Inquire entry numbered 2 about the sent packet, each with
        /// received and not-yet-received texts.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMsgElements = new List<StatusMessageElement>();
            StatusMessageElement messageElement = new StatusMessageElement(MsgType.Data, false, 1, MsgDecodedEnum.Prx_Power_Signal_Source);
            messageElement.strReceivedExpData = "Tester establishes Communication with BSUT.";
            messageElement.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMsgElements.Add(messageElement);
            messageElement = new StatusMessageElement(MsgType.Inquire, false, 2, MsgDecodedEnum.Prx_Power_Signal_Source);
            messageElement.strReceivedExpData = "Tester sent EPT/ptxnfc data packet.";
            messageElement.strNotreceivedExpData = "Tester yet to send EPT/ptxnfc, please adjust the coil!";
            statusMsgElements.Add(messageElement);

            // The two elements and the value 2 form the StatusMessage given to waitforvalidMsgs.
            StatusMessage statusMessage = new StatusMessage(statusMsgElements, 2);
            return statusMessage;
        }

        /// <summary>
        /// Not supported here, so callers receive NotSupportedException.
        /// </summary>
        public override void PreExecutionCheck()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Likewise throws NotSupportedException instead of returning a value.
        /// </summary>
        public override bool PreValidationCheck()
        {
            throw new NotSupportedException();
        }
    }
}

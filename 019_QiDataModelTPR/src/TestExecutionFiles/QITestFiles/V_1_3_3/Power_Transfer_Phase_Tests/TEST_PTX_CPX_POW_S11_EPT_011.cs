/*
 * Runs the third case of this set, where the looped one-byte data packet carries 0x0C.
 * ExecuteTestcase queues the packet before starting the session, walks the operator through
 * placing and removing the receiver, and stores the captured messages in qIvalidationhelpers.
 * ValidateTest must follow it and validates only the first stored capture through ValidateSubTest.
 * ValidateSubTest checks the decoded payload byte, the timing between repeated packets, and the
 * time the base station takes to terminate power, stopping early with an Invalid first subresult
 * when an expected phase or packet is missing.
 */
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    #region Using Directives

    using AppFrameWork;
    using QiDataResultsModel;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    #endregion Using Directives

    internal class TEST_PTX_CPX_POW_S11_EPT_011 : TCExecutionAbstract
    {
        #region Public Methods

        public override bool ExecuteTestcase()
        {
            bool bReturn = false;
            // Paired with Stop_Service below, which runs even if the case is not selected.
            ObjComm.Start_Service(testCase.TestId);

            // Skipping an unselected case leaves no new helper for ValidateTest to check.
            if (testCase.TestResultObject.m_IsSelected == true)
            {
                List<QiPacket> listpacketDetails = new List<QiPacket>();

                // The payload byte here must match the value compared in ValidateSubTest, or the
                // first subresult cannot pass.
                QiPacket packetDetails = new QiPacket((double)5, 0, (byte)QiDefines.QiMsgCategory.Data, 0, false, false)
                {
                    payload = new List<byte> { 0x0C },//Illegal EPT code 
                    PreambleCount = 0
                };
                listpacketDetails.Add(packetDetails);
                // Leftover tester state is cleared first, so the loop configured on the next line
                // starts from a clean state.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase(false, false);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.invalidMode, listpacketDetails);

                // The session begins only once the packet loop is configured, for QI_V_1_3_3 on
                // the HPP coil in section sTID_PTx_BPP_POW_S11.
                ObjComm.StartTestCase_V_1_3(4, CoilType.HPP, SectionID.sTID_PTx_BPP_POW_S11, false, false, null, false, -1, true, (int)TestMeasType.E_NONE, false, false, -1, QISpecVersion.QI_V_1_3_3);

                // The operator places the receiver and then removes it; both actions fall inside
                // the capture that follows.
                ObjComm.Pol_UserInteractions(TestAction.e_PLACEACENTER, CoilType.HPP);
                ObjComm.Pol_UserInteractions(TestAction.e_REMOVE, CoilType.HPP);
                // Waits up to the one-minute delay parameter for the expected traffic, with
                // AddStatusMsgs supplying the on-screen prompts.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._1_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // ValidateTest reads only element 0, so this first capture is the one validated.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.other, CoilType.HPP));
            }
            ObjComm.Stop_Service(testCase.TestId);
            return bReturn;
        }

        public override bool ValidateTest()
        {
            bool bReturn = false;

            // No stored capture leads to an Invalid case with a re-run hint instead of a call to
            // ValidateSubTest.
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest writes into TestResultObject, and the next line applies its
                // TestResult.
                bReturn = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(QiDefines.TestResult.Invalid);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bReturn;
        }

        /// <summary>
        /// Every missing phase or packet ends the chain with only an Invalid test1 added. When
        /// everything is found, results are added as test1, test3, test2.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bReturn = false;

            // Exceptions are logged with the test id and not rethrown, and results already added
            // to qITest are kept.
            try
            {
                QITestResult test1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify EPT/rep packet", 1);
                QITestResult test2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify T-terminate", 2);
                QITestResult test3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Measure timing of EPT/rep packet", 3);
                double TerminationTiming = 0;

                // A null phase here leads to the last else, which marks test1 Invalid.
                QIPhaseControl EPTPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.powerTransferEPTidentification, 0, 5, MsgType.ServiceReq);
                if (EPTPhase != null)
                {
                    // The phase must contain a Ping before the payload is examined.
                    QIMsg TesterMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, MsgType.Ping, 1);
                    if (TesterMsg != null)
                    {
                        // The payload, index and start and stop times of this ServiceReq packet
                        // feed test1.
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(EPTPhase, MsgType.ServiceReq, 0);
                        if (Illegal_pkt != null)
                        {
                            QIMsgElement element = ObjComm.objhelper.GetQIdecodedElement(Illegal_pkt.iMsgElements, MsgDecodedEnum.eEPT0x00);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(test1, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStopTime);
                            // A decoded value of exactly 0x0C passes; anything else makes test1
                            // Invalid, with the packet start time in the text either way.
                            if (element.ParamValue == 0x0C)
                            {
                                test1.UpdateTestResult(QiDefines.TestResult.PASS);
                                test1.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));
                            }
                            else
                            {
                                test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                                test1.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime));

                            }
                            qITest.AddTest(test1);

                            // The final ServiceReq becomes the reference for termination. For
                            // example, four packets ending at 6.0 start the T-terminate timing at
                            // 6.0.
                            List<QIMsg> listqIMsgs = EPTPhase.qIMsgs.FindAll(x => x.msgType == MsgType.ServiceReq);//listing all EPT
                            if (listqIMsgs.Count > 0)
                                Illegal_pkt = listqIMsgs.Last();
                            else
                                Illegal_pkt = null;
                            // The count includes the packet already checked for test1.
                            test3.UpdateTestDesc("Tester sent" + " " + listqIMsgs.Count.ToString() + " " + "consecutive EPT packets.");
                            // The helper records the spacing verdict in test3 using these two
                            // limits.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(test3, listqIMsgs, 5000, 3000);
                            qITest.AddTest(test3);

                            // If no power-transfer phase is found relative to EPTPhase.index,
                            // test2 reports that power was not removed and is Invalid.
                            QIPhaseControl TerminationPhase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerTransferPt, EPTPhase.index, 1);
                            if (TerminationPhase != null)
                            {
                                // First PowerControl message after the reference packet, or null
                                // when there is none.
                                QIMsg TerminatinPkt = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.PowerControl && x.dStartTime > Illegal_pkt.dStartTime);
                                // When a firmware power-status assertion follows the reference
                                // time, coil voltage drives T-terminate; without one, the
                                // PowerControl packet does.
                                AssersionMsg FW_assersionTerminatin = qIvalidationhelper.FWassersionMsgs.Find(x => (int)x.msgType == (int)MsgType.BSUTPowerStatus && x.dStartTime > Illegal_pkt.dStartTime);
                                if (FW_assersionTerminatin != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(test2, FW_assersionTerminatin, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                {
                                    ObjComm.objhelper.GetT_terminate(test2, TerminatinPkt, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                // No PowerControl message means no EndSession lookup, so
                                // prevDetachMsg stays null.
                                QIMsg prevDetachMsg = TerminatinPkt == null ? null : ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, (MsgType)DecodedMsgType.EndSession, MsgCategory.PropReqMsg, 0, TerminatinPkt.iMsgInd);
                                // A missing message on either side makes the gap 0, so the limit
                                // below is not reached. For example, 90.0 minus 20.0 gives 70,
                                // which is flagged.
                                double dTermination = (TerminatinPkt?.dStartTime - prevDetachMsg?.dStartTime) ?? 0;
                                // Over 60, test2 is rewritten as Invalid with a detach-timeout
                                // description, whatever the T-terminate helper concluded.
                                if (dTermination > 60)
                                {
                                    test2.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    test2.UpdateTestResult(QiDefines.TestResult.Invalid);
                                    if (prevDetachMsg != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(test2, TerminatinPkt.GlobalPktIndex, TerminatinPkt.dStartTime, prevDetachMsg.dStartTime);
                                }
                                // test2 is added on both branches, always after test3.
                                qITest.AddTest(test2);
                            }
                            else
                            {
                                test2.UpdateTestDesc("BSUT didn't removed power signal");
                                test2.UpdateTestResult(QiDefines.TestResult.Invalid);
                                qITest.AddTest(test2);
                            }
                        }
                        else
                        {
                            test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                            test1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                            qITest.AddTest(test1);
                        }
                    }
                    else
                    {
                        test1.UpdateTestDesc("Tester unable to send EPT packets" + ",Verify the setup and re run");
                        test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                        qITest.AddTest(test1);
                    }
                }
                else
                {
                    test1.UpdateTestDesc("Tester unable to send EPT packets , verify the setup and re run");
                    test1.UpdateTestResult(QiDefines.TestResult.Invalid);
                    qITest.AddTest(test1);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.LOG_EXCEPTION, testCase.TestId + " --> ValidateTest()" + ex);
            }

            return bReturn;
        }
        #endregion Public Methods

        #region Internal Methods
        /// <summary>
        /// Builds the Ping and ServiceReq prompts, in that order, each with a received text and a
        /// not-yet-received text, for waitforvalidMsgs.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElementTmp = new List<StatusMessageElement>();
            StatusMessageElement PingMessageElementTmp = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.ping);
            PingMessageElementTmp.strReceivedExpData = "Tester establishes Communication with BSUT.";
            PingMessageElementTmp.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElementTmp.Add(PingMessageElementTmp);
            StatusMessageElement PPMessageElementTmp = new StatusMessageElement(MsgType.ServiceReq, false, 2, MsgDecodedEnum.ping);
            PPMessageElementTmp.strReceivedExpData = "Tester sent EPT/rep data packet.";
            PPMessageElementTmp.strNotreceivedExpData = "Tester yet to send EPT/rep, please adjust the coil!";
            StatusMessageElementTmp.Add(PPMessageElementTmp);
            return new StatusMessage(StatusMessageElementTmp);
        }
        #endregion Internal Methods
    }
}

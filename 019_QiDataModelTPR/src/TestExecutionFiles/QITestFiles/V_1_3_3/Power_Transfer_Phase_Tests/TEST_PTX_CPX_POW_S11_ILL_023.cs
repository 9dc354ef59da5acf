/*
 * Runs one Qi power transfer test in which the tester keeps sending an ADT/5e packet with a random
 * payload, then grades how the BSUT reacts. ExecuteTestcase arms the looped packet, walks the user
 * through placing and adjusting the coil, and waits for traffic. It then saves the captured
 * messages to qIvalidationhelpers. ValidateTest depends on that saved capture and records FAIL
 * when it is absent. Otherwise ValidateSubTest grades the capture into three numbered sub-results:
 * Control Error, ADT/5e timing, and T-terminate. AddStatusMsgs defines the two progress events
 * shown during the wait.
 */
using AppFrameWork;
using Microsoft.Win32;
using QiDataModelTPR;
using QiDataResultsModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
   internal class TEST_PTX_CPX_POW_S11_ILL_023: TCExecutionAbstract
    {
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool testPass = false;
            #region Service_Start
            // Called outside the selection check, so an unselected case still starts and, at the
            // end, stops the service, but adds no capture.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            #endregion
            #region Enable tester to send ADT/5E Packet along with random payload
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<AppFrameWork.QiPacket> ADT;
                ADT = new List<AppFrameWork.QiPacket>();
                // The only packet in the loop list, typed as ADT/5e. Its payload begins with the
                // helper's default bytes for that type, and enableRandomPayload is set so the
                // tester sends random payload data.
                AppFrameWork.QiPacket ADT_empty_pkt = new QiPacket(5, 0x00, (byte)MsgType.Auxiliary_Data_Transport_5_Even, 0, false, false);
                ADT_empty_pkt.payload = new List<byte>();
                ADT_empty_pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_5_Even));
                ADT_empty_pkt.PreambleCount = 0;
                ADT_empty_pkt.enableRandomPayload = true;
                ADT.Add(ADT_empty_pkt);
                // Clearing the last case comes before arming the loop. Both happen before the coil
                // prompts, so the packet is ready when the user brings the coil to the BSUT.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, AppFrameWork.ModeFieldValues.Enable, ADT);
                #endregion

                #region start schedule to perform UI interactions
                ObjComm.StartTestCase_V_1_3(5, CoilType.PrimaryCoil, SectionID.CL_9_2_3_selectingCoils);
                // Asks the user to place the primary coil and then adjust it, in that order.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PrimaryCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PrimaryCoil, true, true);
                #endregion

                #region start monitoring the messages
                // Blocks on the events from AddStatusMsgs, bounded by the three-minute delay.
                // Getupdatedmsgs on the next line is read only after this returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion
                // Saves the capture. Only element 0 is read during validation.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs()));
            }
            #region Stop_Service
            ObjComm.Stop_Service(testCase.TestId, null, false);
            #endregion
            return testPass;
        }
        #endregion

        #region Validation
        /// <summary>
        /// Grades only the first capture. When nothing was captured, the whole test is marked FAIL
        /// with a setup hint.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                testPass = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Passes the result object's current TestResult back into UpdateTestResult once
                // ValidateSubTest has added the sub-results.
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }

            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return testPass;
        }

        /// <summary>
        /// Creates sub-results 1 to 3 and adds each one to qITest after its outcome is set. The
        /// checks form a chain of power control phase, Control Error, ADT/5e, and termination. A
        /// break early in the chain adds only a failed sub-result 1.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testPass = false;

            try
            {
                #region Build Data positions
                QITestResult CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult ADTPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/5e packet", 2);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double tolerance = 0;
                #endregion

                #region Verify timing for Control Error packet in Power transfer phase (~5s)
                // The power control phase must exist before any packet can be examined.
                QIPhaseControl Pol_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerControl, 0, 20);
                if (Pol_phase != null)
                {
                    // Control Error passes as soon as such a packet exists. Its start time becomes
                    // the anchor for the ADT/5e window.
                    QIMsg CE_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Pol_phase, MsgType.Control_Error, 1);
                    if (CE_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE, CE_pkt.GlobalPktIndex, CE_pkt.dStartTime, CE_pkt.dStartTime);
                        CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(CE);

                        #region Verify ADT/5e packet timing limits
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Pol_phase, MsgType.Auxiliary_Data_Transport_5_Even, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The first ADT/5e packet must start strictly between 2 and 8 after
                            // the Control Error. For example, with Control Error at 3.0 the limits
                            // are 5.0 and 11.0, so 8.2 passes and 11.0 fails.
                            if (Illegal_pkt.dStartTime < CE_pkt.dStartTime + (5 + 3) && Illegal_pkt.dStartTime > CE_pkt.dStartTime + (5 - 3))
                                ADTPkt.UpdateTestResult(TestResult.PASS);
                            else
                                ADTPkt.UpdateTestResult(TestResult.FAIL);

                            ADTPkt.UpdateTestDesc("Tester sent ADT/5e packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CE_pkt.dStartTime + (5 - 3)) + "~" + StaticHelpers.FormatTime(CE_pkt.dStartTime + (5 + 3)) + " ]");

                            // Illegal_pkt now refers to the last ADT/5e packet in the phase, so
                            // termination is timed from the final illegal packet.
                            List<QIMsg> Illegalpkts = Pol_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_5_Even);
                            if (Illegalpkts.Count > 0)
                                Illegal_pkt = Illegalpkts.Last();
                            else
                                Illegal_pkt = null;

                            ADTPkt.UpdateTestDesc("Tester sent " + Illegalpkts.Count + " consecutive ADT/5e packets.");
                            #region Each Illegal packet should be sent 5 sec and allow 3 sec tolerance
                            // Checks every gap between consecutive ADT/5e packets against a 5 s
                            // interval and 3 s tolerance, written here in thousandths.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTPkt, Illegalpkts, 5000, 3000);
                            #endregion

                            qITest.AddTest(ADTPkt);

                            #endregion

                            #region Verify Terminate after illegal packet is received

                            #region Get Messages from DUT after the Illegal packet received
                            // Finds the first Deactivation_f message and the first voltage
                            // assertion that start after the last illegal packet, searching the
                            // whole capture.
                            QIMsg messagefromDUT = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Deactivation_f && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg Assert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageAssertion && x.dStartTime > Illegal_pkt.dStartTime);
                            #endregion

                            if (messagefromDUT != null)
                            {
                                #region Validate terminate for given packet
                                // T-terminate uses the coil voltage assertion when one is found.
                                // Otherwise it falls back to the deactivation message.
                                if (Assert != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, Assert, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(Tterminate, messagefromDUT, Illegal_pkt, testCase.m_MeasurementObj);
                                // Looks back from the deactivation message to the preceding
                                // Configuration packet. A gap over 60 fails T-terminate: for
                                // example, a CFG at 12.0 and a deactivation at 80.0 give 68. With
                                // no CFG found, difference is null, the check is false, and the
                                // earlier outcome is kept.
                                QIMsg CFG = ObjComm.objhelper.GetPrevQImessage(qIvalidationhelper.qIMsgs, false, MsgType.Configuration, MsgCategory.FWFormatInput, 0, messagefromDUT.iMsgInd);
                                double Deactivation = messagefromDUT.dStartTime;
                                double? Detach = (CFG?.dStartTime);
                                double? difference = Deactivation - Detach;
                                double maxVal = 60;
                                if (difference > maxVal)
                                {
                                    Tterminate.UpdateTestDesc("BSUT failed to detach within 1min after the start of CFG packet");
                                    Tterminate.UpdateTestResult(TestResult.FAIL);
                                    if (CFG != null)
                                        ModuleHelperTPR.Map_TestResult_Index_Timing(Tterminate, messagefromDUT.GlobalPktIndex, messagefromDUT.dStartTime, CFG.dStartTime);
                                }
                                qITest.AddTest(Tterminate);
                                #endregion
                            }
                            #region BSUT has not removed the signal
                            else
                            {
                                // No deactivation after the illegal packets means power was never
                                // removed, so T-terminate fails.
                                Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                                qITest.AddTest(Tterminate);
                            }
                            #endregion
                            #endregion
                        }

                        else
                        {
                            #region Verify Timing for the Illegal packet termination is less than Tpower Max
                            // No ADT/5e packet was found in the power phase. Termination is
                            // instead timed from the phase's last message.
                            CE_pkt = Pol_phase.qIMsgs.Last();
                            // Only deactivation phases after the power phase's index are searched.
                            // The ADT/5e message length is given to the helper alongside the
                            // Deactivation_EPT packet.
                            QIPhaseControl Term_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Deactivation, Pol_phase.index, 1);
                            if (Term_phase != null)
                            {
                                QIMsg Term_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Term_phase, MsgType.Deactivation_EPT, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Tterminate, CE_pkt, Term_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_5_Even));
                            }
                            #region BSUT has not removed the signal
                            else
                            {
                                // No deactivation phase follows, so T-terminate fails.
                                Tterminate.UpdateTestDesc("BSUT didn't removed power signal");
                                Tterminate.UpdateTestResult(TestResult.FAIL);
                            }
                            #endregion
                            qITest.AddTest(Tterminate);
                            #endregion
                        }
                    }

                    #region Tester failed to send CE packet
                    else
                    {
                        // Without a Control Error packet, sub-result 1 fails and the later checks
                        // are skipped.
                        CE.UpdateTestDesc("Tester unable to send CE packets with ADT/5e,Verify the setup and re run");
                        CE.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CE);
                    }
                    #endregion
                }
                #region Device did not enter Power Transfer Phase
                else
                {
                    // The power control phase was never reached, so sub-result 1 fails.
                    CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/5e,Verify the setup and re run");
                    CE.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CE);
                }
                #endregion
                #endregion
            }
            catch (System.Exception ex)
            {
                // Logs the exception under the test id. Sub-results added before it stay in
                // qITest.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return testPass;
        }

        /// <summary>
        /// Defines the two watched events in order: communication established (element 1) and the
        /// ADT/5e packet sent (element 2). Each has a text for the received state and the
        /// not-yet-received state, and the list size, 2, is passed as the count.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> UIMsgList = new List<StatusMessageElement>();
            StatusMessageElement cmdRespSMSg = new StatusMessageElement(MsgType.CMD, false, 1, MsgDecodedEnum.Test_CrossCalibration);
            cmdRespSMSg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            cmdRespSMSg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            UIMsgList.Add(cmdRespSMSg);

            StatusMessageElement AssertMsg = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_5_Even, false, 2, MsgDecodedEnum.Test_CrossCalibration);
            AssertMsg.strReceivedExpData = "Tester sent ADT/5e data packet.";
            AssertMsg.strNotreceivedExpData = "Tester yet to send ADT/5e data packet, please adjust the coil!";
            UIMsgList.Add(AssertMsg);

            return new StatusMessage(UIMsgList, UIMsgList.Count);
        }
        #endregion
    }
}

/*
 * Runs one Qi power transfer test in which the tester keeps sending an ADT/4o packet with a random
 * payload, then grades how the BSUT (base station under test) reacts. ExecuteTestcase starts the
 * service, arms the looped packet, guides the user through placing and adjusting the coil, and
 * waits for traffic. It then stores the captured messages in qIvalidationhelpers. ValidateTest
 * must run after that, because it reads the first stored capture and records FAIL when none
 * exists. ValidateSubTest turns the capture into three numbered sub-results: the Control Error
 * packet, the ADT/4o timing, and T-terminate. AddStatusMsgs supplies the progress texts shown
 * while the capture waits.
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
   internal class TEST_PTX_CPX_POW_S11_ILL_022: TCExecutionAbstract
    {
        #region Execution
        public override bool ExecuteTestcase()
        {
            bool testPass = false;
            #region Service_Start
            // Runs whether or not the case is selected, as does Stop_Service at the end. An
            // unselected case therefore starts and stops the service without capturing anything
            // and leaves qIvalidationhelpers empty.
            ObjComm.Start_Service(testCase.TestId, null, false, 223);
            #endregion
            #region Enable tester to send ADT/4O Packet along with random payload
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<AppFrameWork.QiPacket> ADT;
                ADT = new List<AppFrameWork.QiPacket>();
                // A single packet typed as ADT/4o. Its payload starts from the helper's default
                // bytes for that type, and enableRandomPayload is set so the tester sends random
                // payload data.
                AppFrameWork.QiPacket ADT_empty_pkt = new QiPacket(5, 0x00, (byte)MsgType.Auxiliary_Data_Transport_4_Odd, 0, false, false);
                ADT_empty_pkt.payload = new List<byte>();
                ADT_empty_pkt.payload.AddRange(ObjComm.objhelper.UpdatePayload((byte)MsgType.Auxiliary_Data_Transport_4_Odd));
                ADT_empty_pkt.PreambleCount = 0;
                ADT_empty_pkt.enableRandomPayload = true;
                ADT.Add(ADT_empty_pkt);
                // The previous case is cleared before LoopPacketwithTimer arms the new list. Both
                // calls come before the coil steps below, so the packet is already armed when the
                // user brings the coil to the BSUT.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, AppFrameWork.ModeFieldValues.Enable, ADT);
                #endregion

                #region start schedule to perform UI interactions
                ObjComm.StartTestCase_V_1_3(5, CoilType.PrimaryCoil, SectionID.CL_9_2_3_selectingCoils);
                // Prompts the user to place and then adjust the primary coil, in that order,
                // before monitoring begins.
                ObjComm.Pol_UserInteractions(TestAction.PlaceCoil, CoilType.PrimaryCoil, true, true);
                ObjComm.Pol_UserInteractions(TestAction.AdjustCoil, CoilType.PrimaryCoil, true, true);
                #endregion

                #region start monitoring the messages
                // Waits for the events listed by AddStatusMsgs, with the three-minute delay as its
                // limit. The capture is taken only after this call returns.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                #endregion
                // Stores the messages captured after the wait. The validation methods read only
                // element 0 of this list.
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
        /// Validates only the first capture. An empty list means execution captured nothing, so the
        /// overall result becomes FAIL with a setup hint instead of running the sub-checks.
        /// </summary>
        public override bool ValidateTest()
        {
            bool testPass = false;

            if (qIvalidationhelpers.Count > 0)
            {
                testPass = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                // Feeds the result object's own TestResult back through UpdateTestResult after
                // ValidateSubTest has added its sub-results.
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
        /// Builds sub-results 1 to 3 and adds each one to qITest only once its outcome is set. When
        /// the power phase or the Control Error packet is missing, only sub-result 1 is added,
        /// marked FAIL. The checks follow a fixed chain: power control phase, then Control Error,
        /// then ADT/4o, then termination.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool testPass = false;

            try
            {
                #region Build Data positions
                QITestResult CE = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Control Error packet", 1);
                QITestResult ADTPkt = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify ADT/4o packet", 2);
                QITestResult Tterminate = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify T-terminate", 3);
                double tolerance = 0;
                #endregion

                #region Verify timing for Control Error packet in Power transfer phase (~5s)
                // Looks up the power control phase in the captured phase list. Without it, nothing
                // else can be checked, and the final else branch fails sub-result 1.
                QIPhaseControl Pol_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.PowerControl, 0, 20);
                if (Pol_phase != null)
                {
                    // The Control Error sub-result passes as soon as such a packet is found. Its
                    // start time then serves only as the anchor for the ADT/4o timing window.
                    QIMsg CE_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Pol_phase, MsgType.Control_Error, 1);
                    if (CE_pkt != null)
                    {
                        ModuleHelperTPR.Map_TestResult_Index_Timing(CE, CE_pkt.GlobalPktIndex, CE_pkt.dStartTime, CE_pkt.dStartTime);
                        CE.UpdateTestResult(TestResult.PASS);
                        qITest.AddTest(CE);

                        #region Verify ADT/4o packet timing limits
                        QIMsg Illegal_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Pol_phase, MsgType.Auxiliary_Data_Transport_4_Odd, 1);
                        if (Illegal_pkt != null)
                        {
                            ModuleHelperTPR.Map_TestResult_Index_Timing(ADTPkt, Illegal_pkt.GlobalPktIndex, Illegal_pkt.dStartTime, Illegal_pkt.dStartTime);
                            // The first ADT/4o packet must start strictly inside 5 ± 3 of the
                            // Control Error start. For example, with Control Error at 10.0 the
                            // window is 12.0 to 18.0, so 14.5 passes and exactly 12.0 or 18.0
                            // fails.
                            if (Illegal_pkt.dStartTime < CE_pkt.dStartTime + (5 + 3) && Illegal_pkt.dStartTime > CE_pkt.dStartTime + (5 - 3))
                                ADTPkt.UpdateTestResult(TestResult.PASS);
                            else
                                ADTPkt.UpdateTestResult(TestResult.FAIL);

                            ADTPkt.UpdateTestDesc("Tester sent ADT/4o packet at " + StaticHelpers.FormatTime(Illegal_pkt.dStartTime) + " Limits[ " + StaticHelpers.FormatTime(CE_pkt.dStartTime + (5 - 3)) + "~" + StaticHelpers.FormatTime(CE_pkt.dStartTime + (5 + 3)) + " ]");

                            // Illegal_pkt is reassigned to the last ADT/4o packet in the phase.
                            // From here on, termination is measured from the final illegal packet,
                            // not from the first one.
                            List<QIMsg> Illegalpkts = Pol_phase.qIMsgs.FindAll(x => x.msgType == MsgType.Auxiliary_Data_Transport_4_Odd);
                            if (Illegalpkts.Count > 0)
                                Illegal_pkt = Illegalpkts.Last();
                            else
                                Illegal_pkt = null;

                            ADTPkt.UpdateTestDesc("Tester sent " + Illegalpkts.Count + " consecutive ADT/4o packets.");
                            #region Each Illegal packet should be sent 5 sec and allow 3 sec tolerance
                            // Checks the spacing between the consecutive ADT/4o packets. These are
                            // the same 5 s interval and 3 s tolerance as the region note, given in
                            // thousandths.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(ADTPkt, Illegalpkts, 5000, 3000);
                            #endregion

                            qITest.AddTest(ADTPkt);

                            #endregion

                            #region Verify Terminate after illegal packet is received

                            #region Get Messages from DUT after the Illegal packet received
                            // Takes the first Deactivation_f message and the first voltage
                            // assertion that start after the last illegal packet. Both searches
                            // cover the whole capture, not only the power phase.
                            QIMsg messagefromDUT = qIvalidationhelper.qIMsgs.Find(x => x.msgType == MsgType.Deactivation_f && x.dStartTime > Illegal_pkt.dStartTime);
                            AssersionMsg Assert = qIvalidationhelper.FWassersionMsgs.Find(x => x.msgType == MsgType.VoltageAssertion && x.dStartTime > Illegal_pkt.dStartTime);
                            #endregion

                            if (messagefromDUT != null)
                            {
                                #region Validate terminate for given packet
                                // When a voltage assertion exists, T-terminate is measured from
                                // the coil voltage. Otherwise it is measured from the deactivation
                                // message.
                                if (Assert != null)
                                {
                                    ObjComm.objhelper.GetT_terminatefromCoilVtg(Tterminate, Assert, Illegal_pkt, testCase.m_MeasurementObj);
                                }
                                else
                                    ObjComm.objhelper.GetT_terminate(Tterminate, messagefromDUT, Illegal_pkt, testCase.m_MeasurementObj);
                                // Finds the Configuration packet that comes before the
                                // deactivation message and fails T-terminate when deactivation
                                // starts more than 60 after it. For example, a CFG at 5.0 and a
                                // deactivation at 70.0 give 65, which fails. With no CFG,
                                // difference is null, the comparison is false, and the earlier
                                // T-terminate outcome stands.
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
                                // No deactivation followed the illegal packets, so T-terminate
                                // fails.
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
                            // No ADT/4o packet was found in the power phase. CE_pkt is replaced by
                            // the phase's last message, and termination is timed from there
                            // instead.
                            CE_pkt = Pol_phase.qIMsgs.Last();
                            // Searches for the deactivation phase only after the power phase's
                            // index, taking the Deactivation_EPT packet from it. The ADT/4o
                            // message length is passed so the helper can judge the termination
                            // against that packet type.
                            QIPhaseControl Term_phase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Deactivation, Pol_phase.index, 1);
                            if (Term_phase != null)
                            {
                                QIMsg Term_pkt = ObjComm.objhelper.GetExpectedPacketfromPhase(Term_phase, MsgType.Deactivation_EPT, 1);
                                ObjComm.objhelper.ValidateIllegalPacketsTermination_PT(Tterminate, CE_pkt, Term_pkt, EnumHelper.GetMsgLengthfromEnum(MsgType.Auxiliary_Data_Transport_4_Odd));
                            }
                            #region BSUT has not removed the signal
                            else
                            {
                                // Without a deactivation phase, the BSUT is treated as still
                                // powering, and T-terminate fails.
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
                        // A power phase exists but holds no Control Error packet, so sub-result 1
                        // fails and no later check runs.
                        CE.UpdateTestDesc("Tester unable to send CE packets,Verify the setup and re run");
                        CE.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(CE);
                    }
                    #endregion
                }
                #region Device did not enter Power Transfer Phase
                else
                {
                    // The power control phase was never reached, so sub-result 1 fails.
                    CE.UpdateTestDesc("BSUT could not enter into Power Transfer phase with ADT/4o,Verify the setup and re run");
                    CE.UpdateTestResult(TestResult.FAIL);
                    qITest.AddTest(CE);
                }
                #endregion
                #endregion
            }
            catch (System.Exception ex)
            {
                // Logs the exception with the test id. Sub-results already added to qITest stay in
                // place.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, this.testCase.TestId + "--> ValidateTest()" + ex?.ToString());
            }
            return testPass;
        }

        /// <summary>
        /// Builds the two events that waitforvalidMsgs watches and shows to the user: communication
        /// established (element 1) and the ADT/4o packet sent (element 2). Each element carries the
        /// text for the received state and the not-yet-received state, and the count passed in is
        /// the list size, 2.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> UIMsgList = new List<StatusMessageElement>();
            StatusMessageElement cmdRespSMSg = new StatusMessageElement(MsgType.CMD, false, 1, MsgDecodedEnum.Test_CrossCalibration);
            cmdRespSMSg.strReceivedExpData = "Tester establishes Communication with BSUT.";
            cmdRespSMSg.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            UIMsgList.Add(cmdRespSMSg);

            StatusMessageElement AssertMsg = new StatusMessageElement(MsgType.Auxiliary_Data_Transport_4_Odd, false, 2, MsgDecodedEnum.Test_CrossCalibration);
            AssertMsg.strReceivedExpData = "Tester sent ADT/4o data packet.";
            AssertMsg.strNotreceivedExpData = "Tester yet to send ADT/4o data packet, please adjust the coil!";
            UIMsgList.Add(AssertMsg);

            return new StatusMessage(UIMsgList, UIMsgList.Count);
        }
        #endregion
    }
}

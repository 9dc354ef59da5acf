/*
 * Runs and grades a repeat-ping test in the power transfer phase. ExecuteTestcase loads the tester
 * with a looped End Power Transfer packet carrying 12 and starts the test with extra request bytes
 * 5 and 25. It then guides the user through the coil steps, waits for the packets listed by
 * AddStatusMsgs and stores the captured messages as a QIvalidationhelper. ValidateTest passes the
 * first stored helper to ValidateSubTest, which finds the power transfer phase ending in End Power
 * Transfer and the negotiation and calibration phases before it, then grades six numbered
 * sub-results. ExecuteTestcase must run before ValidateTest, which fails the test when no helper
 * was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using AppFrameWork;
using QiDataResultsModel;


namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_REP_003 : TCExecutionAbstract
    {

        public override bool ExecuteTestcase()
        {
            bool result = false;
            // Start_Service and Stop_Service bracket the run with the same test id, and
            // Stop_Service also runs when the test is not selected.
            ObjComm.Start_Service(this.testCase.TestId);

            // When the test is not selected, no helper is added, so ValidateTest later reports the
            // test as FAIL with the capture message.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<byte> addi_array = new List<byte> { };
                // The extra request bytes are the encoded Send_SS_EN_Inloop command followed by 5
                // and 25. These are the same values ValidateSubTest expects in the SRQ/rep
                // packet's RepPingData and Repping fields, and AddStatusMsgs watches for
                // RepPingData 5.
                addi_array = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Send_SS_EN_Inloop);
                addi_array.Add(5);
                addi_array.Add(25);
                List<QiPacket> inloopPacketlist = new List<QiPacket> { };
                // The looped packet's payload 12 is the value that ValidateSubTest checks in the
                // Ept field and that the third status element waits for.
                QiPacket Eptpkt = new QiPacket(5, 0, 2, 0, false, false);
                Eptpkt.payload = new List<byte> { 12 };
                Eptpkt.PreambleCount = 0;
                inloopPacketlist.Add(Eptpkt);

                // The previous test's state is cleared, and the loop packet list is loaded, before
                // StartTestCase_V_1_3 begins the run, so the looped packet is already in place
                // when the test starts.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Mod_Not_Eval, inloopPacketlist);

                ObjComm.StartTestCase_V_1_3(
                            8,
                            CoilType.COILD,
                            SectionID.NONE,
                            true,
                            false,
                            addi_array
                            );

                //In Loop for reping
                ObjComm.Pol_UserInteractions(TestAction.TestActionInLoop, CoilType.cOutofSpec);
                // The user is first asked to act with an out-of-spec coil for the in-loop step,
                // then to attach COILD. The capture that follows is tagged with COILD.
                ObjComm.Pol_UserInteractions(TestAction.TestActionAttach, CoilType.COILD);

                //COILD                
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                // Messages captured during the wait are stored as the single helper that
                // ValidateTest reads at index 0.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.COILD));


            }

            ObjComm.Stop_Service(this.testCase.TestId);
            return result;
        }

        /// <summary>
        /// Only the first helper is validated. When none exists, the overall result is set to FAIL
        /// with a setup hint instead of running any sub-test.
        /// </summary>
        public override bool ValidateTest()
        {
            bool result = false;
            if (qIvalidationhelpers.Count > 0)
            {
                result = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.FAIL);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return result;
        }
        #region Default Subtest Execution
        /// <summary>
        /// The nesting decides which sub-results appear. The main branch needs a power transfer
        /// phase ending in End Power Transfer plus an earlier negotiation phase. It grades SRQ/rep,
        /// its response and SRQ/en from that negotiation phase, and grades the EPT packet and
        /// T_nextping from the power transfer and calibration phases. The fallback branch only
        /// explains why no such phase was found.
        /// </summary>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool result = false;
            try
            {


                #region Variables

                // The six sub-results are numbered 1 to 6 in report order, each labelled with the
                // spec test id.
                QITestResult rTest = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 1);
                QITestResult rTest1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rep packet", 2);
                QITestResult rTest2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response of SRQ/rep packet", 3);
                QITestResult rTest3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en packet", 4);
                QITestResult rTest4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep packet", 5);
                QITestResult rTest5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 6);
                #endregion
                // Verify Power Transfer Phase Entered
                QIPhaseControl qIPhasePT_EPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                if (qIPhasePT_EPT != null)
                {
                    rTest.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(rTest, true);

                    #region Variable Assingments
                    QIMsg msgEPT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhasePT_EPT, MsgType.Any, 1);
                    // The negotiation phase is looked up backwards from the index of the power
                    // transfer phase just found, so it is the one that led into that phase.
                    QIPhaseControl qIPhaseNeg = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhasePT_EPT.index);
                    #endregion

                    #region Verify Negotiation phase
                    if (qIPhaseNeg != null)
                    {
                        #region Verify SRQ packets
                        QIMsg msg = null;
                        QIMsg msg1 = null;
                        QIMsg msgSRQ_RP = null;
                        QIMsg msgSRQ_EN = null;

                        // Presence of an SRQ carrying RepPingData is checked first. The last such
                        // SRQ with value 5, the value placed in the request bytes, is then fetched
                        // for the field checks.
                        msg = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseNeg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RepPingData, 2);
                        if (msg != null)
                        {
                            msg1 = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseNeg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RepPingData, 5);
                            if (msg1 != null)
                            {
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rTest1, msg1.GlobalPktIndex, msg1.dStartTime, msg1.dStartTime);
                                var addris = ObjComm.objhelper.GetQIdecodedElement(msg1.iMsgElements, MsgDecodedEnum.RepPingData);
                                var re_ping = ObjComm.objhelper.GetQIdecodedElement(msg1.iMsgElements, MsgDecodedEnum.Repping);
                                // Both decoded fields must exist and match the sent bytes,
                                // RepPingData 5 and Repping 25, for sub-result 2 to pass. A
                                // missing field or any other value fails it.
                                if (addris != null && addris.DecodedVal == 5 && re_ping != null && re_ping.DecodedVal == 25)
                                {
                                    rTest1.UpdateTestResult(TestResult.PASS);
                                    rTest1.UpdateTestDesc("Tester sent SRQ/rep data packet request is " + addris.ParamValue + " with re-ping value " + re_ping.ParamValue + " at " + StaticHelpers.FormatTime(msg1.dStartTime, Units.SECONDS));
                                }
                                else
                                {
                                    rTest1.UpdateTestResult(TestResult.FAIL);
                                }
                                qITest.AddTest(rTest1, true);


                                // The response is searched in the whole capture, not only in the
                                // negotiation phase. ACK gives PASS, any other response gives NA,
                                // and no response gives FAIL.
                                msgSRQ_RP = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, msg1, MsgDecodedEnum.ACK_NAKresponse);
                                if (msgSRQ_RP != null)
                                {
                                    if ((int)msgSRQ_RP.msgType == (int)MsgType.ACK)
                                        rTest2.UpdateTestResult(TestResult.PASS);
                                    else
                                        rTest2.UpdateTestResult(TestResult.NA);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(rTest2, msgSRQ_RP.GlobalPktIndex, msgSRQ_RP.dStartTime, msgSRQ_RP.dStartTime);
                                    rTest2.UpdateTestDesc("Response generated for SRQ/rep is " + msgSRQ_RP.msgType);
                                }
                                else
                                {
                                    rTest2.UpdateTestResult(TestResult.FAIL);
                                    rTest2.UpdateTestDesc("No response is observed for SRQ/rep data packet");
                                }
                                qITest.AddTest(rTest2, true);
                            }
                            else
                            {
                                rTest1.UpdateTestResult(TestResult.FAIL);
                                rTest1.UpdateTestDesc("Tester failed to send SRQ/rep packet.");
                                qITest.AddTest(rTest1, true);
                            }
                        }
                        else
                        {
                            rTest1.UpdateTestResult(TestResult.FAIL);
                            rTest1.UpdateTestDesc("Tester unable to send SRQ/rep packet.");
                            qITest.AddTest(rTest1, true);
                        }

                        // SRQ/en is identified by its Power_Class field with value 2, which the
                        // failure text calls the end negotiation value.
                        msgSRQ_EN = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseNeg.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Power_Class, 2);
                        if (msgSRQ_EN != null)
                        {
                            rTest3.UpdateTestResult(TestResult.PASS);
                            rTest3.UpdateTestDesc("Tester sent SRQ/en data packet ,observed at " + StaticHelpers.FormatTime(msgSRQ_EN.dStartTime, Units.SECONDS));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(rTest3, msgSRQ_EN.GlobalPktIndex, msgSRQ_EN.dStartTime, msgSRQ_EN.dStartTime);
                        }
                        else
                        {
                            rTest3.UpdateTestResult(TestResult.FAIL);
                            rTest3.UpdateTestDesc("Tester unable to send SRQ/en packet with end negotiation value as 2.");
                        }
                        qITest.AddTest(rTest3, true);
                        #endregion

                        #region Verify EPT packets
                        // Sub-result 5 and the T_nextping measurement are only graded when the
                        // power transfer phase holds an End Power Transfer packet.
                        QIMsg EPT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhasePT_EPT, MsgType.End_Power_Transfer, 1);
                        if (EPT != null)
                        {
                            var decod = ObjComm.objhelper.GetQIdecodedElement(EPT.iMsgElements, MsgDecodedEnum.Ept);
                            ModuleHelperTPR.Map_TestResult_Index_Timing(rTest4, EPT.GlobalPktIndex, EPT.dStartTime, EPT.dStartTime);
                            // ParamValue is compared with 12, the payload of the looped packet set
                            // up in ExecuteTestcase.
                            if (decod != null && decod.ParamValue == 12)
                            {
                                rTest4.UpdateTestResult(TestResult.PASS);
                                rTest4.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.SECONDS));
                            }
                            else
                            {
                                rTest4.UpdateTestResult(TestResult.FAIL);
                                rTest4.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.SECONDS));
                            }
                            QIPhaseControl qIPhaseCal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIPhasePT_EPT.index);

                            // The reference point is the first message in the calibration phase
                            // before the power transfer phase, which the description calls the
                            // first CE data packet.
                            msg1 = qIPhaseCal.qIMsgs.Find(x => x.msgType == MsgType.Any);
                            // The EPT packet must start strictly between 2 s and 8 s after that
                            // reference, matching the 5 s ± 3 s limit in the text. For example, a
                            // CE start of 10.0 s and an EPT start of 15.2 s give 5.2 s and pass,
                            // while an EPT start of 18.5 s gives 8.5 s and fails.
                            if (EPT.dStartTime < msg1.dStartTime + 8 && EPT.dStartTime > msg1.dStartTime + 2)
                                rTest4.UpdateTestResult(TestResult.PASS);
                            else
                                rTest4.UpdateTestResult(TestResult.FAIL);

                            var diff = EPT.dStartTime - msg1.dStartTime;
                            rTest4.UpdateTestDesc("Tester sent EPT/rep packet at " + StaticHelpers.FormatTime(EPT.dStartTime, Units.SECONDS) +" and "+ StaticHelpers.FormatTime(diff, Units.SECONDS) + " after first CE data packet, Limit is [5 ± 3]Sec");

                            // The window for counting repeated EPT packets runs from the start of
                            // the calibration phase up to the first Signal_Strength message after
                            // it. When there is no such message, the window runs up to the last
                            // captured message.
                            var stopMsg = qIvalidationhelper.qIMsgs.Find(x => x.dStartTime > qIPhaseCal.qIMsgs.First().dStartTime && (int)x.msgType == (int)MsgType.Signal_Strength);
                            if (stopMsg == null)
                            {
                                stopMsg = qIvalidationhelper.qIMsgs.Last();
                            }
                            // The end bound is exclusive, so the Signal_Strength message, or the
                            // final message in the fallback case, is not included in the window.
                            var tempList = qIvalidationhelper.qIMsgs.FindAll(x => x.dStartTime >= qIPhaseCal.qIMsgs.First().dStartTime && x.dStartTime < stopMsg?.dStartTime);
                            List<QIMsg> egs = tempList.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            // EPT is reassigned to the last End Power Transfer packet in the
                            // window, and the next-ping search starts from the end of that packet.
                            if (egs.Count > 0)
                                EPT = egs.Last();
                            else
                                EPT = null;
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(rTest4, egs);
                            // The whole list of EPT packets in the window is passed to the
                            // consecutive timing check together with the two limit values.
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(rTest4, egs, 5000, 3000);
                            qITest.AddTest(rTest4, true);

                            double measTnextping = 0.0;
                            // The next ping is searched for after the stop time of the last EPT
                            // packet, using the interface ping frequencies and the two search
                            // parameters given here.
                            QIMsg psPkt = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, EPT.dStopTime, MeasurementChannels.PingFrequenciesHz_Interface, 0.07, 4);
                            if (psPkt != null)
                            {
                                var lastData = qIvalidationhelper.qIMsgs.Find(x => (int)x.msgType == (int)MsgType.Signal_Strength && x.dStartTime > EPT.dStartTime);
                                // T_nextping runs from the stop of the first Signal_Strength
                                // message after the EPT start to the start of the detected ping.
                                // For example, a stop at 20.0 s and a ping at 24.8 s give 4.8 s.
                                measTnextping = psPkt.dStartTime - lastData.dStopTime;
                                ModuleHelperTPR.Map_TestResult_Index_Timing(rTest5, psPkt.GlobalPktIndex, lastData.dStopTime, psPkt.dStartTime);
                                // A value from 4 s to 6 s inclusive gives PASS. A value outside
                                // that range gives NA rather than FAIL, which is kept only for a
                                // missing ping.
                                if (measTnextping >= 4 && measTnextping <= 6)
                                    rTest5.UpdateTestResult(TestResult.PASS);
                                else
                                    rTest5.UpdateTestResult(TestResult.NA);
                                rTest5.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(measTnextping, Units.SECONDS) + " Limts[4 Sec ~ 6 Sec]");
                                // The measurement is stored in milliseconds, so 4.8 s is recorded
                                // as 4800 ms, keyed by the start time of the Signal_Strength
                                // message.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, lastData != null ? lastData.dStartTime.ToString() : null, measTnextping * 1000, Measurement_Unit.ms));
                            }
                            else
                            {
                                rTest5.UpdateTestResult(TestResult.FAIL);
                                rTest5.UpdateTestDesc("BSUT could not attach after EPT packet.");
                            }

                            qITest.AddTest(rTest5, true);
                        }
                        else
                        {
                            rTest4.UpdateTestResult(TestResult.FAIL);
                            rTest4.UpdateTestDesc("Tester unable to send EPT packet..");
                            qITest.AddTest(rTest4, true);
                        }
                        #endregion
                    }
                    else
                    {
                        rTest.UpdateTestDesc("BSUT could not enter into Negotiation phase..");
                        rTest.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(rTest, true);
                    }
                    #endregion
                }
                else
                {
                    // Fallback when no power transfer phase ends in End Power Transfer: the
                    // negotiation phases are searched for an SRQ/rep packet with value 5 and its
                    // immediate ACK/NAK reply, to explain the missing EPT.
                    int index = 0;
                    QIMsg msg = null;
                    QIMsg msgEPT = null;
                    // Each search starts after the index of the last negotiation phase examined.
                    // The loop stops at the first phase whose SRQ/rep drew a NAK and is bounded by
                    // the number of phases. msg and msgEPT keep the values from the last phase
                    // inspected.
                    for (int t = 0; t < qIvalidationhelper.QIPhaseControl.Count; t++)
                    {
                        qIPhasePT_EPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, index, 0, MsgType.Specific_Request);
                        if (qIPhasePT_EPT != null)
                        {
                            msgEPT = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhasePT_EPT.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.RepPingData, 5);
                            if (msgEPT != null)
                            {
                                msg = ObjComm.objhelper.GetImmediateQImsg(qIPhasePT_EPT.qIMsgs, msgEPT, false, MsgDecodedEnum.ACK_NAKresponse);
                                if (msg != null && msg.msgCategory == MsgCategory.NAK)
                                {
                                    break;
                                }
                                else
                                {
                                    index = qIPhasePT_EPT.index;
                                }
                            }
                            else
                                index = qIPhasePT_EPT.index;
                        }
                    }
                    if (msgEPT != null && msg != null)
                    {
                        // A non-ACK reply means the transmitter refused the request, so sub-result
                        // 1 is NA. An ACK followed by no EPT phase is reported as FAIL.
                        if ((int)msg.msgType != (int)MsgType.ACK)
                        {
                            rTest.UpdateTestDesc("Transmitter sent " + msg.msgType + " response for SRQ/rep data packet.");
                            rTest.UpdateTestResult(TestResult.NA);
                            qITest.AddTest(rTest, true);
                        }
                        else
                        {
                            rTest.UpdateTestDesc("Tester unable to send EPT/rep data packet with SRQ/Rep - ACK response.");
                            rTest.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(rTest, true);
                        }
                    }
                    else
                    {
                        rTest.UpdateTestDesc("Tester unable to send EPT/rep data packet..");
                        rTest.UpdateTestResult(TestResult.FAIL);
                        qITest.AddTest(rTest, true);
                    }
                }


            }
            catch (Exception Excep)
            {
                // Any exception from the lookups is logged with the test id and the method returns
                // false.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.L, this.testCase.TestId + "--> ValidateTest()" + Excep);
            }
            return result;
        }
        #endregion

        #region Specific Testcase Status Messages

        /// <summary>
        /// Builds the three packets the wait loop watches for: any message with an ACK/NAK
        /// response, an SRQ with RepPingData 5, and an End Power Transfer packet with Ept 12. Each
        /// element has a message to show when it is seen and when it is still missing, and the 3
        /// passed to StatusMessage equals the number of elements.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> StatusMessageElements = new List<StatusMessageElement> { };
            StatusMessageElement elem = new StatusMessageElement(MsgType.Any, false, 1, MsgDecodedEnum.ACK_NAKresponse);
            elem.strReceivedExpData = "Tester establishes Communication with BSUT.";
            elem.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            StatusMessageElements.Add(elem);

            StatusMessageElement elem1 = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.RepPingData, 5);
            elem1.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            elem1.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            StatusMessageElements.Add(elem1);

            StatusMessageElement elem4 = new StatusMessageElement(MsgType.End_Power_Transfer, false, 3, MsgDecodedEnum.Ept, 12);
            elem4.strReceivedExpData = "Tester sent EPT/rep data packet.";
            elem4.strNotreceivedExpData = "Tester yet to send EPT/rep data packet, please adjust the coil!";
            StatusMessageElements.Add(elem4);

            return new StatusMessage(StatusMessageElements, 3);
        }
        #endregion
        
    }
}

/*
 * Runs a power-transfer test in which the tester asks for a re-ping delay and then ends power
 * transfer, and judges the transmitter from the captured messages. ExecuteTestcase draws a random
 * re-ping value, configures the tester with it, loops an End Power Transfer packet, starts the run
 * and waits for the elements listed by AddStatusMsgs, then stores the capture in
 * qIvalidationhelpers. ValidateTest hands the first stored capture to ValidateSubTest, which
 * locates the EPT power-transfer phase and the phases before it and records up to six sub-results.
 * RepingValue is the state shared between the two steps, so ExecuteTestcase has to run before
 * validation. When no EPT phase exists, a fallback scan of Negotiation phases reports how the
 * SRQ/rep request was answered.
 */
using LordeLix;
using QiDataResultsModel;
using System;
using AppFrameWork;
using System.Linq;
using System.Collections.Generic;
using QiDataModelTPR;
using QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_2_1.Power_Transfer_Phase_Tests;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_1.Power_Transfer_Phase_Tests
{
    class TEST_PTX_CPX_POW_S11_REP_003 : TCExecutionAbstract
    {
        /// <summary>
        /// Expected T_nextping, set in ExecuteTestcase to one fifth of the random value sent to the
        /// tester and read in stage 6 as the centre of a ±20% window; it stays -1 if
        /// ExecuteTestcase has not run with the test selected.
        /// </summary>
        private double RepingValue = -1;
        #region TestClass Methods
        /// <summary>
        /// preExecution configuration
        /// </summary>
        public override void PreExecutionCheck()
        {
        }

        public override bool PreValidationCheck()
        {
            return true;
        }

        public override bool ExecuteTestcase()
        {
            bool status = false;
            //Enable the service
            ObjComm.Start_Service(testCase.TestId, null, false, 223);

            //Execute if Required
            if (testCase.TestResultObject.m_IsSelected)
            {
                // The tester is fully configured (previous case cleared, re-ping value, looping
                // packet) before StartTestCase_V_1_3 is called, and all of this happens only when
                // the test is selected.
                ObjComm.objTester.ObjTesterAPI.ObjCommonAPILib.ClearPrevTestCase();
                double Repingrandomvalue = ObjComm.objhelper.GetRandomRepingVal(1.0, 63.0);
                // If the helper returns 10.0, the tester is configured with 10.0 while RepingValue
                // becomes 2.0, so stage 6 accepts a measured T_nextping from 1.6 to 2.4.
                RepingValue = Repingrandomvalue* 0.2;
                ObjComm.objTester.ObjTesterAPI.ConfigSRQRepingValue(true, Repingrandomvalue);
                List<QiPacket> epppacket = new List<QiPacket>();
                // A single packet with payload byte 12 is looped; 12 is the same value that
                // AddStatusMsgs waits for and that stage EPT/rep checks as
                // End_Power_Transfer_Reason_Code.
                QiPacket eppPacket = new QiPacket(5.0, 0, 2, 0);
                eppPacket.payload = new List<byte> { 12 };
                eppPacket.PreambleCount = 0;
                epppacket.Add(eppPacket);
                ObjComm.objTester.ObjTesterAPI.LoopPacketwithTimer(false, ModeFieldValues.Null, epppacket);
                ObjComm.StartTestCase_V_1_3(8, CoilType.e58233BPRT, SectionID.e15mV_ExtendedRange, true); //coilsetup: 1 valid tx coil test set up 
                ObjComm.Pol_UserInteractions(TestAction.StopDetect, CoilType.e58283BPR); //Stop Power Tranafer
                ObjComm.Pol_UserInteractions(TestAction.StartDetect, CoilType.e58233BPRT);

                // Waits on the three expected elements built by AddStatusMsgs; execution continues
                // to the capture below whatever this call returns.
                ObjComm.waitforvalidMsgs(10, 180, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                // One helper is added per run, and ValidateTest reads index 0, so these messages
                // and phases are what ValidateSubTest examines.
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, CoilType.e58233BPRT));
            }

            //Disable the service
            ObjComm.Stop_Service(testCase.TestId, null);
            // The returned value stays false on both paths; results are reported through the
            // capture and the later validation instead.
            return status;
        }

        /// <summary>
        /// Test Method
        /// </summary>
        /// <returns>Returns test result</returns>
        public override bool ValidateTest()
        {
            bool status = false;
            // The list is empty when ExecuteTestcase skipped the capture, for example because the
            // test was not selected, and the result is then marked INCOMPLETE.
            if (qIvalidationhelpers.Count > 0)
            {
                // Only the first capture is validated; ValidateSubTest adds its sub-results to
                // TestResultObject, and the next line writes back that object's own TestResult
                // whatever ValidateSubTest returned.
                status = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.INCOMPLETE);
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            //Return Final Result
            return status;
        } // End ValidateTest()
        #endregion
        /// <summary>
        /// Validation Logic
        /// </summary>
        /// <param name="qITest">Reference for Results</param>
        /// <returns>Returns test result</returns>


        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool status = false;
            try
            {
                // Six numbered sub-results are created up front, but each path below adds only
                // those it reaches, so a run with no Negotiation phase reports just sub-result 1.
                var qITest_1 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT packet", 1);
                var qITest_2 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/rep packet", 2);
                var qITest_3 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify response of SRQ/rep packet", 3);
                var qITest_4 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify SRQ/en packet", 4);
                var qITest_5 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify EPT/rep packet", 5);
                var qITest_6 = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Measure T_nextping", 6);
                //***********************************************Stage 1*******************************************************

                QIPhaseControl qIPhaseEPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.End_Power_Transfer);
                // Stage 1 passes once a Power_transfer phase containing End_Power_Transfer is
                // found; the Negotiation and Calibration phases are then looked up relative to
                // this phase's index.
                if (qIPhaseEPT != null)
                {
                    qITest_1.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITest_1, true);

                    //Get the first CE packet
                    QIMsg firstCEMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseEPT, MsgType.Control_Error, 1);
                    // The Negotiation phase before the EPT phase holds the SRQ/rep and SRQ/en
                    // requests checked next.
                    QIPhaseControl qIPhaseNego = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, qIPhaseEPT.index);
                    //***********************************************Stage SRQ/rep*******************************************************
                    if (qIPhaseNego != null)
                    {
                        //Get all the re-ping message in Negotiation phase
                        QIMsg firstCE = null, SRQ = null, SRQEN = null, SRQResponse = null;
                        // This lookup only gates the stage; the SRQ used for the checks is the
                        // last matching Specific_Request, fetched on the next step with argument 5
                        // instead of 2.
                        firstCE = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseNego.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Alert_reping, 2);
                        if (firstCE != null)
                        {
                            SRQ = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseNego.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Alert_reping, 5); //Last message
                            if (SRQ != null)
                            {
                                //Verify Communication
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_2, SRQ.GlobalPktIndex, SRQ.dStartTime, SRQ.dStartTime);

                                // Both elements come from the same SRQ: the Alert_reping element
                                // must have DecodedVal 5 for a PASS, and the
                                // No_response_transmitter element is only quoted in the
                                // description.
                                QIMsgElement alrttype = ObjComm.objhelper.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.Alert_reping); //get request message value
                                QIMsgElement repettoust = ObjComm.objhelper.GetQIdecodedElement(SRQ.iMsgElements, MsgDecodedEnum.No_response_transmitter); //get request message value

                                // The null-conditional makes a missing Alert_reping element
                                // compare unequal, giving INCOMPLETE instead of an exception.
                                if (alrttype?.DecodedVal== 5)
                                {
                                    qITest_2.UpdateTestResult(TestResult.PASS);
                                    qITest_2.UpdateTestDesc("Tester sent SRQ/rep data packet request is " + alrttype.ParamValue.ToString() + " with re-ping value " + repettoust.ParamValue.ToString() + " at " + StaticHelpers.FormatTime(SRQ.dStartTime));
                                }
                                else
                                    qITest_2.UpdateTestResult(TestResult.INCOMPLETE);

                                qITest.AddTest(qITest_2, true);

                                //Verifying response and timing
                                QIMsg SRQResp = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, SRQ, MsgDecodedEnum.NONE);
                                if (SRQResp != null)
                                {
                                    if (SRQResp.msgType == MsgType.ACK)
                                        qITest_3.UpdateTestResult(TestResult.PASS);
                                    else
                                        qITest_3.UpdateTestResult(TestResult.FAIL);

                                    //Verify Communication
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_3, SRQResp.GlobalPktIndex, SRQResp.dStartTime, SRQResp.dStartTime);
                                    qITest_3.UpdateTestDesc("Response generated for SRQ/rep is " + SRQResp.msgType.ToString());
                                }
                                else
                                {
                                    qITest_3.UpdateTestResult(TestResult.INCOMPLETE);
                                    qITest_3.UpdateTestDesc("No response is observed for SRQ/rep data packet");
                                }
                                qITest.AddTest(qITest_3, true);
                            }
                            else
                            {
                                qITest_2.UpdateTestResult(TestResult.INCOMPLETE);
                                qITest_2.UpdateTestDesc("Tester failed to send SRQ/rep packet.");
                                qITest.AddTest(qITest_2, true);
                            }
                        }
                        else
                        {
                            qITest_2.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_2.UpdateTestDesc("Tester unable to send SRQ/rep packet.");
                            qITest.AddTest(qITest_2, true);
                        }
                        //***********************************************Stage SRQ/en*******************************************************
                        SRQEN = ObjComm.objhelper.GetExpectedQIMessage(qIPhaseNego.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.End_negotiation_2, 2);
                        if (SRQEN != null)
                        {
                            qITest_4.UpdateTestResult(TestResult.PASS);
                            qITest_4.UpdateTestDesc("Tester sent SRQ/en data packet ,observed at " + StaticHelpers.FormatTime(SRQEN.dStartTime));

                            //Verify Communication
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_4, SRQEN.GlobalPktIndex, SRQEN.dStartTime, SRQEN.dStartTime);

                        }
                        else
                        {
                            qITest_4.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_4.UpdateTestDesc("Tester unable to send SRQ/en packet with end negotiation value as 2.");
                        }
                        qITest.AddTest(qITest_4, true);
                        //***********************************************Stage EPT/rep*******************************************************

                        QIMsg EPT = ObjComm.objhelper.GetExpectedPacketfromPhase(qIPhaseEPT, MsgType.End_Power_Transfer, 1);

                        if (EPT !=null)
                        {
                            var EndPowerTransferreasoncode = ObjComm.objhelper.GetQIdecodedElement(EPT.iMsgElements, MsgDecodedEnum.End_Power_Transfer_Reason_Code); //get request message value
                            //Verify Communication
                            ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_5, EPT.GlobalPktIndex, EPT.dStartTime, EPT.dStartTime);
                            // Reason code 12 is the payload value looped in ExecuteTestcase; a
                            // missing element compares unequal and gives INCOMPLETE.
                            if (EndPowerTransferreasoncode?.ParamValue==12)
                            {
                                qITest_5.UpdateTestResult(TestResult.PASS);
                                qITest_5.UpdateTestDesc("Tester sent EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime));
                            }
                            else
                            {
                                qITest_5.UpdateTestResult(TestResult.INCOMPLETE);
                                qITest_5.UpdateTestDesc("Tester unable to send EPT/rep data packet at " + StaticHelpers.FormatTime(EPT.dStartTime));
                            }
                            //Timing window check
                            QIPhaseControl qIPhaseCal = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, qIPhaseEPT.index);
                            firstCEMsg = qIPhaseCal.qIMsgs.Find(x => x.msgType == MsgType.Control_Error); //Get first CE packet
                            // EPT must start strictly more than 2 and less than 8 after that CE,
                            // the [5 ± 3] limit in the description: CE at 3.0 and EPT at 7.5 give
                            // 4.5 and pass, EPT at 11.5 gives 8.5 and is INCOMPLETE. This result
                            // is set after the reason-code result; how the two combine is up to
                            // UpdateTestResult.
                            if (EPT.dStartTime < (firstCEMsg.dStartTime + 8) && EPT.dStartTime > (firstCEMsg.dStartTime + 2))
                                qITest_5.UpdateTestResult(TestResult.PASS);
                            else
                                qITest_5.UpdateTestResult(TestResult.INCOMPLETE);

                            double diffrence = EPT.dStartTime - firstCEMsg.dStartTime;
                            qITest_5.UpdateTestDesc("Tester sent EPT/rep packet at " + StaticHelpers.FormatTime(EPT.dStartTime) + " and " + StaticHelpers.FormatTime(diffrence) + " after first CE data packet, Limit is [5 ± 3]Sec");

                            //Populate all EPT if received in consecutive manner
                            QIMsg stopMsg = qIvalidationhelper.qIMsgs.Find(x => (x.dStartTime > qIPhaseCal.qIMsgs.First().dStartTime) && ((int)x.msgType == 4066));
                            if (stopMsg == null)
                            {
                                stopMsg = qIvalidationhelper.qIMsgs.Last();
                            }
                            var generalcoupledRange = qIvalidationhelper.qIMsgs.FindAll(x => (x.dStartTime >= qIPhaseCal.qIMsgs.First().dStartTime && x.dStartTime < stopMsg?.dStartTime));
                            var EPPdata = generalcoupledRange.FindAll(x => x.msgType == MsgType.End_Power_Transfer);
                            // EPT is replaced by the last End_Power_Transfer in that range, so
                            // stage 6 times T_nextping from the final EPT of a consecutive run
                            // instead of the first.
                            if (EPPdata.Count > 0)
                                EPT = EPPdata.Last();
                            else
                                EPT = null;
                            // All EPTs in the range are described and their spacing checked on
                            // sub-result 5 before it is added.
                            ObjComm.objhelper.UpdateConsecutivePacketsDescription(qITest_5, EPPdata);
                            ObjComm.objhelper.ValidateConsecutivePacketTiming(qITest_5, EPPdata);

                            qITest.AddTest(qITest_5, true);

                            //***********************************************Stage 6*******************************************************
                            double nextping = 0;
                            // The next ping is searched from the stop time of the EPT chosen
                            // above.
                            QIMsg pingMsg = ObjComm.objhelper.GetValidNextPingWithQImsg(qIvalidationhelper.qIMsgs, EPT.dStopTime);
                            if (pingMsg != null)
                            {
                                // T_nextping runs from the stop of the first type-4066 message
                                // after the EPT start to the ping's start; a stop at 10.0 and a
                                // ping at 12.1 give 2.1.
                                QIMsg stopmsg = qIvalidationhelper.qIMsgs.Find(x => ((int)x.msgType == 4066) && (x.dStartTime > EPT.dStartTime));
                                nextping = pingMsg.dStartTime - stopmsg.dStopTime;
                                //Verify Communication
                                ModuleHelperTPR.Map_TestResult_Index_Timing(qITest_6, pingMsg.GlobalPktIndex, stopmsg.dStopTime, pingMsg.dStartTime);

                                // Limits are RepingValue ±20% inclusive: with RepingValue 2.0 the
                                // window is 1.6 to 2.4, so 2.1 passes and 2.5 fails.
                                if (nextping >= (RepingValue * (1 - 0.2)) && nextping <= (RepingValue * (1 + 0.2)))
                                    qITest_6.UpdateTestResult(TestResult.PASS);
                                else
                                    qITest_6.UpdateTestResult(TestResult.FAIL);
                                qITest_6.UpdateTestDesc("Measured T_nextping is " + StaticHelpers.FormatTime(nextping) +
                                    string.Format(" Limts[ {0}Sec ~ {1} Sec]", RepingValue * (1 - 0.2), RepingValue * (1 + 0.2)));
                                // The measurement is stored in milliseconds with the milli prefix,
                                // so 2.1 becomes 2100, keyed by the stop message's start time as a
                                // string.
                                testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_nextping, stopmsg?.dStartTime.ToString(), nextping * 1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                            }
                            else
                            {
                                qITest_6.UpdateTestResult(TestResult.INCOMPLETE);
                                qITest_6.UpdateTestDesc("BSUT could not attach after EPT packet.");
                            }
                            qITest.AddTest(qITest_6, true);
                        }
                        else
                        {
                            qITest_5.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest_5.UpdateTestDesc("Tester unable to send EPT packet..");
                            qITest.AddTest(qITest_5, true);
                        }
                    }
                    else
                    {
                        // When no Negotiation phase precedes the EPT phase, stages 2 to 6 are not
                        // reported and sub-result 1 is marked INCOMPLETE.
                        qITest_1.UpdateTestDesc("BSUT could not enter into Negotiation phase..");
                        qITest_1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(qITest_1, true);
                    }

                }
                else
                {
                    // Without an EPT phase, Negotiation phases are scanned forward from tempindex
                    // for the last SRQ/rep and its immediate response, stopping at the first
                    // NAK-category response; otherwise tempindex moves to the phase just checked.
                    // The loop runs at most once per phase, and firstCE and firstResp keep the
                    // last values found.
                    int tempindex = 0;
                    QIMsg firstCE = null;
                    QIMsg firstResp = null;
                    for (int i = 0; i < qIvalidationhelper.QIPhaseControl.Count; i++)
                    {
                        qIPhaseEPT = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Negotiation_phase, tempindex, 0, MsgType.Specific_Request);
                        if (qIPhaseEPT != null)
                        {
                            firstCE = ObjComm.objhelper.GetExpectedLastQIMessage(qIPhaseEPT.qIMsgs, MsgType.Specific_Request, MsgDecodedEnum.Alert_reping, 5); //Last message
                            if (firstCE != null)
                            {
                                firstResp = ObjComm.objhelper.GetImmediateQImsg(qIPhaseEPT.qIMsgs, firstCE, false, MsgDecodedEnum.NONE);
                                if (firstResp?.msgCategory == MsgCategory.NAK)
                                {
                                    break;
                                }
                                else
                                    tempindex = qIPhaseEPT.index;
                            }
                            else
                                tempindex = qIPhaseEPT.index;
                        }
                    }
                    // A non-ACK response fails sub-result 1 and names the response type; an ACK
                    // with no EPT phase gives INCOMPLETE, as does finding no SRQ/rep or no
                    // response.
                    if (firstCE != null && firstResp != null)
                    {
                        if (firstResp.msgType != MsgType.ACK)
                        {
                            qITest_1.UpdateTestDesc(string.Format("Transmitter sent {0} response for SRQ/rep data packet.", firstResp.msgType));
                            qITest_1.UpdateTestResult(TestResult.FAIL);
                            qITest.AddTest(qITest_1, true);
                        }
                        else
                        {
                            qITest_1.UpdateTestDesc("Tester unable to send EPT/rep data packet with SRQ/Rep - ACK response.");
                            qITest_1.UpdateTestResult(TestResult.INCOMPLETE);
                            qITest.AddTest(qITest_1, true);
                        }
                    }
                    else
                    {
                        qITest_1.UpdateTestDesc("Tester unable to send EPT/rep data packet..");
                        qITest_1.UpdateTestResult(TestResult.INCOMPLETE);
                        qITest.AddTest(qITest_1, true);
                    }
                }
            }
            catch (Exception Ex)
            {
                // Any exception ends validation here; sub-results already added to qITest stay,
                // and the method still returns status.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, testCase.TestId.ToString() + "--> ValidateTest()" + Ex?.ToString());
            }//End Try
            return status;
        }//end ValidateSubTest()

        /// <summary>
        /// Builds the expected-message list for waitforvalidMsgs: any Control_Error, then a
        /// Specific_Request with Alert_reping value 5, then an End_Power_Transfer with reason code
        /// 12, numbered 1 to 3, each carrying texts for the received and not-yet-received states.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> statusMessageElements = new List<StatusMessageElement>();
            StatusMessageElement identification = new StatusMessageElement(MsgType.Control_Error, false, 1, MsgDecodedEnum.NONE);
            identification.strReceivedExpData = "Tester establishes Communication with BSUT.";
            identification.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statusMessageElements.Add(identification);

            StatusMessageElement alertRepElement = new StatusMessageElement(MsgType.Specific_Request, false, 2, MsgDecodedEnum.Alert_reping, 5);
            alertRepElement.strReceivedExpData = "Tester sent SRQ/rep data packet.";
            alertRepElement.strNotreceivedExpData = "Tester yet to send SRQ/rep data packet, please adjust the coil!";
            statusMessageElements.Add(alertRepElement);

            StatusMessageElement eptrepStatusElement = new StatusMessageElement(MsgType.End_Power_Transfer, false, 3, MsgDecodedEnum.End_Power_Transfer_Reason_Code, 12);
            eptrepStatusElement.strReceivedExpData = "Tester sent EPT/rep data packet.";
            eptrepStatusElement.strNotreceivedExpData = "Tester yet to send EPT/rep data packet, please adjust the coil!";
            statusMessageElements.Add(eptrepStatusElement);

            // The count 3 passed here equals the number of elements added above.
            StatusMessage statusMessage = new StatusMessage(statusMessageElements, 3);

            return statusMessage;

        }
    }
}

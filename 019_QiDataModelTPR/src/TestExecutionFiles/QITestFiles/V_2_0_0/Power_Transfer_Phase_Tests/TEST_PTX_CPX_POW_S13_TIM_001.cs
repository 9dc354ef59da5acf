/*
 * Measures response times in a power transfer test on the A11 coil. ExecuteTestcase follows the
 * same start, power switch, wait and capture sequence as the RP/1 test, with its own option bytes
 * and test number, a three-minute wait, and status messages for a Ping and RP/0, RP/1 and RP/2
 * packets. ValidateSubTest finds a power transfer phase holding Reserved_0xFC31 packets and the
 * calibration phase before it. It pairs each RP/0 packet from the first phase and each RP/1 and
 * RP/2 packet from the second with its response, and times the first pair of each type plus one
 * second pair against QIProtocolTimeParams. All timings go to one Response sub-result, and each
 * timed pair is also stored as a t_response measurement.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;
using QiDataResultsModel;
using TelroTra;
namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_2_0_0.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// ObjComm, testCase and qIvalidationhelpers are inherited from TCExecutionAbstract and carry
    /// the captured data from ExecuteTestcase to ValidateTest.
    /// </summary>
    class TEST_PTX_CPX_POW_S13_TIM_001 : TCExecutionAbstract
    {
        #region Execution
        /// <summary>
        /// Returns false on every path; ValidateTest decides the outcome from the stored helper.
        /// </summary>
        public override bool ExecuteTestcase()
        {
            // Perform Testcase Execution which involves various Actions  
            bool bStatus = false;

            // Invoke the Start_Service() method to begin the test 
            ObjComm.Start_Service(testCase.TestId);
            // When the test is not selected, no helper is added, so ValidateTest reports Invalid
            // unless one is already present.
            if (testCase.TestResultObject.m_IsSelected)
            {
                //Encode Additional Test Cases
                List<byte> TClist = new List<byte>();
                // The same encoded option as in the RP/1 test, followed by two appended values
                // that are passed on to StartTestCase_V_1_3.
                TClist = ObjComm.EnumDecodeV_1_3(AdditionalTestcasesEnum_V_1_3.Power_Transfer_Phase_optional_Communications_Negotiation_Phase_optional_Requests_RPReq_Post_Power_Transfer_Request_TX_options_Request_type, -1);
                TClist.Add(3);
                TClist.Add(0);
                ObjComm.StartTestCase_V_1_3(32, CoilType.A11, SectionID.QI_1_3_Sp6, false, true, TClist, false, -1, true);
                ObjComm.Pol_UserInteractions(TestAction.DisableControllerPowerSupplies, CoilType.LPT);
                ObjComm.Pol_UserInteractions(TestAction.EnableControllerPowerSupplies, CoilType.A11);

                // Waits up to the three-minute timing parameter for the four status messages from
                // AddStatusMsgs before the snapshot is taken.
                ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._3_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());
                             
                // This helper is what ValidateTest reads as qIvalidationhelpers[0].
                qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.Compliance, CoilType.A11));
            }
            // Invoke the Stop_Service() method to stop the test 
            ObjComm.Stop_Service(testCase.TestId);
            return bStatus;
        }
        #endregion

        #region Validation
        public override bool ValidateTest()
        {
            // Perform Testcase Validation which involves evaluation of specific Subtests 

            bool bStatus = false;

            //Validate for additional test case
            if (qIvalidationhelpers.Count > 0)
            {
                // ValidateSubTest returns false on every path; the verdict lives in the
                // sub-results it adds to TestResultObject.
                bStatus = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);
                testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
            }
            else
            {
                testCase.TestResultObject.UpdateTestResult(TestResult.Invalid);
                // Reached when ExecuteTestcase stored no helper.
                testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
            }
            return bStatus;
        }
        /// <summary>
        /// Validate Sub Tests in the Test case
        /// </summary>
        /// <param name="qITest">QITestResult</param>
        /// <param name="qIvalidationhelper">QIValidationHelper</param>
        /// <returns>true or false if the validation got failed</returns>
        public override bool ValidateSubTest(QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool bStatus = false;
            // Any exception from the lookups below is logged by the catch, and only the
            // sub-results added before it remain on qITest.
            try
            {
                // Only two sub-results exist: PowTransferPhase, and Response, which collects every
                // timing check and is added once at the end.
                QITestResult PowTransferPhase = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Power Transfer Phase", (int)ModuleHelperTPR.stepIndex.pwrtxsts);
                QITestResult Response = new QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of RP packets", (int)ModuleHelperTPR.stepIndex.RPRes);
                //Verify Power Transfer phase is available
                QIPhaseControl PTxphase = ObjComm.objhelper.GetExpectedQIphase(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, 0, 0, MsgType.Reserved_0xFC31);
                // GetExpectedQIphase is asked for a Power_transfer_Phase containing a
                // Reserved_0xFC31 packet; without one, only the Invalid phase sub-result is
                // reported and nothing is timed.
                if (PTxphase != null)
                {
                    PowTransferPhase.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(PowTransferPhase);
                    // RP/0 candidates come from the power transfer phase itself.
                    List<QIMsg> ListSimilarPackets = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PTxphase.qIMsgs, MsgType.Reserved_0xFC31);
                    // Searches back from PTxphase.index for the Calibration_Phase before it; its
                    // messages fill ListRP1, which both the RP/1 and the RP/2 loops read.
                    QIPhaseControl PreviousPhase = ObjComm.objhelper.GetPreviousQIPhase(qIvalidationhelper.QIPhaseControl, Phase_Type.Calibration_Phase, PTxphase.index);
                    List<QIMsg> ListRP1 = ObjComm.objhelper.GetListOfSimilarPacketsinPhase(PreviousPhase.qIMsgs, MsgType.Reserved_0xFC31);
                    // Each inner list is a request and response pair; a packet whose response is
                    // not found is left out, so these counts are counts of answered packets.
                    List<List<QIMsg>> RPRespair = new List<List<QIMsg>>();
                    List<List<QIMsg>> RP1Respair = new List<List<QIMsg>>();
                    List<List<QIMsg>> RP2Respair = new List<List<QIMsg>>();
                    // Keeps RP_Type 0 packets and looks up each one's response among all captured
                    // messages of the helper.
                    foreach (QIMsg qIMsg in ListSimilarPackets)
                    {
                        List<QIMsg> pair = new List<QIMsg>();
                        QIMsgElement RPtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_Type);
                        if (RPtype.DecodedVal == 0x00)
                        {
                            QIMsg msgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.Invalid);
                            if (msgRes != null)
                            {
                                pair.Add(qIMsg);
                                pair.Add(msgRes);
                                RPRespair.Add(pair);
                                pair = new List<QIMsg>();
                            }
                        }
                    }
                    // Keeps RP_Type 1 packets from the calibration phase, paired the same way.
                    foreach (QIMsg qIMsg in ListRP1)
                    {
                        QIMsgElement RPtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_Type);
                        if (RPtype.DecodedVal == 0x01)
                        {
                            List<QIMsg> pair = new List<QIMsg>();
                            QIMsg msgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.Invalid);
                            if (msgRes != null)
                            {
                                pair.Add(qIMsg);
                                pair.Add(msgRes);
                                RP1Respair.Add(pair);
                                pair = new List<QIMsg>();
                            }
                        }
                    }
                    // A second pass over the same calibration-phase list keeps RP_Type 2 packets.
                    foreach (QIMsg qIMsg in ListRP1)
                    {
                        QIMsgElement RPtype = ObjComm.objhelper.GetQIdecodedElement(qIMsg.iMsgElements, MsgDecodedEnum.RP_Type);
                        if (RPtype.DecodedVal == 0x02)
                        {
                            List<QIMsg> pair = new List<QIMsg>();
                            QIMsg msgRes = ObjComm.objhelper.GetQImessageResponse(qIvalidationhelper.qIMsgs, qIMsg, MsgDecodedEnum.Invalid);
                            if (msgRes != null)
                            {
                                pair.Add(qIMsg);
                                pair.Add(msgRes);
                                RP2Respair.Add(pair);
                                pair = new List<QIMsg>();
                            }
                        }
                    }
                    // The accepted window is t_Response_min to t_Response_max from a new
                    // QIProtocolTimeParams; MeasuredTime is reused by every timing block below.
                    QIProtocolTimeParams timeParams = new QIProtocolTimeParams();
                    double MeasuredTime = 0;
                    // Only the first answered RP/0 pair is timed; with none, Response is set
                    // Invalid with "No RP/0 packet is sent".
                    if (RPRespair.Count > 0)
                    {
                        QIMsg Responsepacket = RPRespair[0][1];
                        if (Responsepacket != null)
                        {
                            // Response time runs from the request's stop to the response's start.
                            // A request ending at 2.100 and a response starting at 2.112 give
                            // 0.012, which passes if it lies inside the window.
                            MeasuredTime = Responsepacket.dStartTime - RPRespair[0][0].dStopTime;
                            if(MeasuredTime <= timeParams.t_Response_max && MeasuredTime >= timeParams.t_Response_min)
                                Response.UpdateTestResult(TestResult.PASS);
                            else
                                Response.UpdateTestResult(TestResult.FAIL);
                            Response.UpdateTestDesc("Measured Tresponse for RP/0 packet is " + StaticHelpers.FormatTime(MeasuredTime, Units.milliSecond) + " at " + StaticHelpers.FormatTime(RPRespair[0][0].dStopTime, Units.milliSecond));
                            Response.UpdateTestDesc("Response received for RP/0 packet is " + Responsepacket.msgType + " at " + StaticHelpers.FormatTime(Responsepacket.dStartTime, Units.milliSecond));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Response, Responsepacket.GlobalPktIndex, Responsepacket.dStartTime, Responsepacket.dStopTime);
                            // The measurement is tagged with the response's stop time as text, and
                            // the time is scaled by 1000 to match the milli prefix: 0.012 is
                            // recorded as 12.
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, RPRespair[0][1]?.dStopTime.ToString(), MeasuredTime*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {
                            Response.UpdateTestResult( TestResult.Invalid);
                            Response.UpdateTestDesc("No response received for RP/0 packet at " + StaticHelpers.FormatTime(RPRespair[0][0].dStartTime, Units.milliSecond));
                        }
                    }
                    else
                    {
                        Response.UpdateTestResult( TestResult.Invalid);
                        Response.UpdateTestDesc("No RP/0 packet is sent .");
                    }
                    // Times the first answered RP/1 pair in the same way and writes to the same
                    // Response object, so its result update is applied on top of the RP/0 one.
                    if (RP1Respair.Count > 0)
                    {
                        QIMsg Responsepacket = RP1Respair[0][1];
                        if (Responsepacket != null)
                        {
                            MeasuredTime = Responsepacket.dStartTime - RP1Respair[0][0].dStopTime;
                            if (MeasuredTime <= timeParams.t_Response_max && MeasuredTime >= timeParams.t_Response_min)
                                Response.UpdateTestResult(TestResult.PASS);
                            else
                                Response.UpdateTestResult(TestResult.FAIL);
                            Response.UpdateTestDesc("Measured response for RP/1 packet is " + StaticHelpers.FormatTime(MeasuredTime, Units.milliSecond) + " at " + StaticHelpers.FormatTime(RP1Respair[0][0].dStopTime, Units.milliSecond));
                            Response.UpdateTestDesc("Response received for RP/1 packet is " + Responsepacket.msgType + " at " + StaticHelpers.FormatTime(Responsepacket.dStartTime, Units.milliSecond));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Response, Responsepacket.GlobalPktIndex, Responsepacket.dStartTime, Responsepacket.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, RP1Respair[0][1]?.dStopTime.ToString(), MeasuredTime*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {                            
                            Response.UpdateTestResult(TestResult.Invalid);
                            Response.UpdateTestDesc("No response received for RP/1 packet at " + StaticHelpers.FormatTime(RP1Respair[0][0].dStartTime, Units.milliSecond));
                        }
                    }
                    else
                    {
                        Response.UpdateTestResult(TestResult.Invalid);
                        Response.UpdateTestDesc("No RP/1 packet is sent .");
                    }
                    // Times the first answered RP/2 pair in the same way, again updating the
                    // shared Response.
                    if (RP2Respair.Count > 0)
                    {
                        QIMsg Responsepacket = RP2Respair[0][1];
                        if (Responsepacket != null)
                        {
                            MeasuredTime = Responsepacket.dStartTime - RP2Respair[0][0].dStopTime;
                            if (MeasuredTime <= timeParams.t_Response_max && MeasuredTime >= timeParams.t_Response_min)
                                Response.UpdateTestResult(TestResult.PASS);
                            else
                                Response.UpdateTestResult(TestResult.FAIL);
                            Response.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(MeasuredTime, Units.milliSecond) + " at " + StaticHelpers.FormatTime(RP2Respair[0][0].dStopTime, Units.milliSecond));
                            Response.UpdateTestDesc("Response received for RP/2 packet is " + Responsepacket.msgType + " at " + StaticHelpers.FormatTime(Responsepacket.dStartTime, Units.milliSecond));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Response, Responsepacket.GlobalPktIndex, Responsepacket.dStartTime, Responsepacket.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, RP2Respair[0][1]?.dStopTime.ToString(), MeasuredTime*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {                           
                            Response.UpdateTestResult(TestResult.Invalid);
                            Response.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(RP2Respair[0][0].dStartTime, Units.milliSecond));
                        }
                    }
                    else
                    {
                        Response.UpdateTestResult(TestResult.Invalid);
                        Response.UpdateTestDesc("No RP/2 packet is sent .");
                    }
                    // Picks a second pair to time: the second RP/1 pair if there are at least two,
                    // else the second RP/2 pair, else the second RP/0 pair, else an empty list
                    // that leads to the Invalid branch. For example, one RP/1 pair and three RP/2
                    // pairs select RP2Respair[1].
                    List<QIMsg> RPrespair = (RP1Respair.Count > 1) ? RP1Respair[1] : (RP2Respair.Count > 1) ? RP2Respair[1] : (RPRespair.Count > 1) ? RPRespair[1] : new List<QIMsg>();
                    if (RPrespair.Count > 0)
                    {
                        // In the chosen pair, index 0 is the request and index 1 its response.
                        QIMsg Responsepacket = RPrespair[1];
                        if (Responsepacket != null)
                        {
                            MeasuredTime = Responsepacket.dStartTime - RPrespair[0].dStopTime;
                            if (MeasuredTime <= timeParams.t_Response_max && MeasuredTime >= timeParams.t_Response_min)
                                Response.UpdateTestResult(TestResult.PASS);
                            else
                                Response.UpdateTestResult(TestResult.FAIL);
                            Response.UpdateTestDesc("Measured response for RP/2 packet is " + StaticHelpers.FormatTime(MeasuredTime, Units.milliSecond) + " at " + StaticHelpers.FormatTime(RPrespair[0].dStopTime, Units.milliSecond));
                            Response.UpdateTestDesc("Response received for RP/2 packet is " + Responsepacket.msgType + " at " + StaticHelpers.FormatTime(Responsepacket.dStartTime, Units.milliSecond));
                            ModuleHelperTPR.Map_TestResult_Index_Timing(Response, Responsepacket.GlobalPktIndex, Responsepacket.dStartTime, Responsepacket.dStopTime);
                            testCase.m_MeasurementObj.Add(ModuleHelperTPR.UpdateMeasurementObj(MeasurementType_C3_TPR.t_response, RPrespair[0]?.dStopTime.ToString(), MeasuredTime*1000, Measurement_Unit.Second, Measurement_Unit_Prefix.milli));
                        }
                        else
                        {                            
                            Response.UpdateTestResult( TestResult.Invalid);
                            Response.UpdateTestDesc("No response received for RP/2 packet at " + StaticHelpers.FormatTime(RPrespair[0].dStartTime, Units.milliSecond));
                        }
                    }
                    else
                    {
                        Response.UpdateTestResult( TestResult.Invalid);
                        Response.UpdateTestDesc("No RP/2 packet is sent .");
                    }
                    // Response is added once, after all four timing blocks have updated it.
                    qITest.AddTest(Response);
                }
                else
                {
                    // Reached when no power transfer phase holding a Reserved_0xFC31 packet is
                    // found.
                    PowTransferPhase.UpdateTestDesc("BSUT could not able to enter into Power Transfer phase with atleast 1 RP/0 packet..");
                    PowTransferPhase.UpdateTestResult(TestResult.Invalid);
                    qITest.AddTest(PowTransferPhase);
                }

            }
            catch (Exception ex)
            {
                // The exception text only goes to the debug log; Response is not added when the
                // throw happens before it.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, testCase.TestId.ToString() + "--> ValidateTest()" + ex);
            }
            return bStatus;
        }
        #endregion

        #region StatusMessage
        /// <summary>
        ///  AddStatusMSGs is used to add the list of status messages to be expected as a part of ExecuteTestcase
        /// </summary>
        /// <returns>StatusMessage object with list of status messages</returns>
        public StatusMessage AddStatusMsgs()
        {
            // Lists what waitforvalidMsgs waits for: a Ping, then RP/1, RP/2 and RP/0 packets.
            // Each RP packet is identified as Reserved_0xFC31 together with the RP_Type value
            // given as the last constructor argument.
            List<StatusMessageElement> statuselements = new List<StatusMessageElement>();

            StatusMessageElement SME = new StatusMessageElement(MsgType.Ping, false, 1, MsgDecodedEnum.Invalid);
            SME.strReceivedExpData = "Tester establishes Communication with BSUT.";
            SME.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            statuselements.Add(SME);
            StatusMessageElement SME1 = new StatusMessageElement(MsgType.Reserved_0xFC31, false, 2, MsgDecodedEnum.RP_Type, 1);
            SME1.strReceivedExpData = "Tester sent RP/1 data packet.";
            SME1.strNotreceivedExpData = "Tester yet to send RP/1 data packet, please adjust the coil!";
            statuselements.Add(SME1);
            StatusMessageElement SME2 = new StatusMessageElement(MsgType.Reserved_0xFC31, false, 2, MsgDecodedEnum.RP_Type, 2);
            SME2.strReceivedExpData = "Tester sent RP/2 data packet.";
            SME2.strNotreceivedExpData = "Tester yet to send RP/2 data packet, please adjust the coil!";
            statuselements.Add(SME2);

            StatusMessageElement SME3 = new StatusMessageElement(MsgType.Reserved_0xFC31, false, 2, MsgDecodedEnum.RP_Type, 0);
            SME3.strReceivedExpData = "Tester sent RP/0 data packet.";
            SME3.strNotreceivedExpData = "Tester yet to send RP/0 data packet, please adjust the coil!";
            statuselements.Add(SME3);
            // The count passed matches the four elements added above.
            return new StatusMessage(statuselements, 4);
        }
        #endregion

        #region Constructor
        public override void PreExecutionCheck()
        {
            throw new NotImplementedException();
        }

        public override bool PreValidationCheck()
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}

/*
 * Embeds an auxiliary data packet in the Power Transfer Phase, then checks the captured traffic
 * for four ping-response, CE, ADC/prop sequences and the BSUT's reply to each. ExecuteTestcase
 * takes a property byte from a helper fed with the supported-property list and builds the packet
 * 0x25, header, random byte. It then starts an SPC coil run, waits on AddStatusMsgs and stores the
 * captured messages as a validation helper. ValidateTest passes the first stored helper to
 * ValidateSubTest, which adds the graded sub-results. The byte and skip flag live in fields, so
 * ValidateTest depends on ExecuteTestcase having run first.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case on TCExecutionAbstract. It overrides the execute, validate and sub-validate steps
    /// and provides the status list used while capturing.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_006 : TCExecutionAbstract
    {

        /// <summary>
        /// Property byte picked during execution. ValidateSubTest compares the decoded value of
        /// each captured ADC/prop message with it. It stays 0 if nothing was picked.
        /// </summary>
        byte executedUnsupportedADCPropByte = 0;
        /// <summary>
        /// True when the helper returned 0. ValidateTest then does no grading, so the Warning
        /// written during execution remains.
        /// </summary>
        bool isprevalidationfail = false;

        public TEST_PTX_CPX_POW_S11_DTL_006()
        {
        }

        public override bool ExecuteTestcase()
        {
            bool bExecuteTestcase = false;

            // The service opens before the selection check and closes at the end on both branches.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test sends nothing, so no helper is stored. ValidateTest then writes
            // the capture Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<string> supportedADCProps = QIHelper.supportedADCProps;

                // A return value of 0 means the helper found no property byte to use, and that
                // case takes the else branch.
                byte unsupportedADCPropByte = ObjComm.objhelper.getUnsupportedADCPropPacketList(supportedADCProps);

                executedUnsupportedADCPropByte = unsupportedADCPropByte;

                if (unsupportedADCPropByte != 0)
                {                  
                    // The first packet byte 0x25 is the value that AddStatusMsgs labels
                    // Auxiliary_Data_Control.
                    List<byte> pktData = new List<byte>() { 0x25 };
                    // The header is the property byte shifted left three bits with the low three
                    // bits zero. For example, byte 2 gives 16 (0x10). The byte cast keeps only the
                    // low eight bits, so 40<<3 = 320 becomes 64.
                    byte adcPropHeader = (byte)((unsupportedADCPropByte << 3) | 0);
                    // A single byte from getrandomData completes the three-byte packet list.
                    List<byte> propData = ObjComm.objhelper.getrandomData(1);

                    pktData.Add(adcPropHeader);
                    pktData.AddRange(propData);

                    // One coil type is shared by the start call, the embed action and the stored
                    // helper.
                    CoilType coilTypeBeingTested = CoilType.SPC;
                    // Starts the run in the Power Transfer Phase section with the embed action and
                    // the packet list. Both flags are passed as true.
                    ObjComm.StartTestCase_V_1_3((int)TestAction.Embed, coilTypeBeingTested, SectionID.Power_Transfer_Phase, true, true, pktData);

                    // The receiver on the primary coil is paused before the embed action is issued
                    // on the tested coil.
                    ObjComm.Pol_UserInteractions(TestAction.PauseRx, CoilType.PrimaryCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Embed, coilTypeBeingTested);

                    // Waits using 10 and the two-minute delay. The status list from AddStatusMsgs
                    // tells the operator whether communication and the ADC/prop packet have been
                    // seen.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // Stores the captured messages with ComplianceSubtestEnum.NONE and the coil
                    // type. Only the first stored helper is validated.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTypeBeingTested));

                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("BSUT supports all ADC/Prop packets", -1);

                    // Because this flag is set, ValidateTest does no grading and the Warning above
                    // stands.
                    isprevalidationfail = true;
                }
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bExecuteTestcase;
        }

        /// <summary>
        /// Grading is skipped when the flag is set. Otherwise the first helper goes to
        /// ValidateSubTest and the result object's TestResult is written back through
        /// UpdateTestResult. An empty helper list gives a Warning asking for a re-run.
        /// </summary>
        public override bool ValidateTest()
        {
            bool IsTestPassed = false;

            if (!isprevalidationfail)
            {

                if (qIvalidationhelpers.Count > 0)
                {
                    IsTestPassed = ValidateSubTest(testCase.TestResultObject, qIvalidationhelpers[0]);

                    testCase.TestResultObject.UpdateTestResult(testCase.TestResultObject.TestResult);
                }
                else
                {
                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("Could not capture complete messages, verify setup and re-run");
                }
            }

            return IsTestPassed;
        }

        /// <summary>
        /// Grades the stored capture and adds its sub-results to qITest. If no phase with an ADC
        /// message exists, the only sub-result is the phase Warning. If no ADC message is found in
        /// the chosen phase, the phase and packet sub-results are added. Otherwise eight
        /// per-occurrence sub-results are added after those two.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IspassValidateSubTest = false;
            try
            {
                // The sequence and response sub-results built here are replaced inside the loop.
                // Only the per-occurrence copies reach qITest.
                QiDataResultsModel.QITestResult qITestPhaseNotExecuted = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", (int)ValidationTests.Expected_Test_Not_Executed);
                QiDataResultsModel.QITestResult qITestPhaseSustainedSufficientPowerTransferTime = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADC/prop Packet", (int)ValidationTests.Number_Of);
                QiDataResultsModel.QITestResult qITestPowerTransferMessagesOrder = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", (int)ValidationTests.Msg_Sequence);
                QiDataResultsModel.QITestResult qITestWatchDogPing = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of ADC/prop Packet", (int)ValidationTests.Wait_Interval);

                // Used only as a presence check for a Power Transfer Phase with an ADC message.
                // The -1 is passed unchanged.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control, -1);

                if (PowerTransferPhase != null)
                {

                    // GetMaxPhaseMsgs supplies the phase whose messages all later lookups read.
                    PowerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);

                    qITestPhaseNotExecuted.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhaseNotExecuted);

                    // The ADC message found here supplies the time shown in the packet sub-result
                    // and the timing mapped onto it.
                    QIMsg adcpropMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.Auxiliary_Data_Control);
                    if (adcpropMsg != null)
                    {
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestResult(TestResult.PASS);

                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestDesc("Tester sent ADC/prop packet at " + StaticHelpers.FormatTime(adcpropMsg.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPhaseSustainedSufficientPowerTransferTime, adcpropMsg.GlobalPktIndex, adcpropMsg.dStartTime, adcpropMsg.dStopTime);

                        qITest.AddTest(qITestPhaseSustainedSufficientPowerTransferTime);

                        // The expected sequence is ping response, simple CE, then ADC/prop, in
                        // that order.
                        List<MsgType> expmsgType = new List<MsgType>() { MsgType.DigitalPingResponse, MsgType.SIMPLE_CE, MsgType.Auxiliary_Data_Control };

                        List<MsgType> executedmsgType = null;

                        // Occurrences 0 through 3 are checked. Each occurrence is labelled with
                        // nthDescription of occurence + 1.
                        for (int occurence = 0; occurence < 4; occurence++)
                        {
                            // Matched messages for this occurrence are returned, and the types the
                            // helper reports are written into executedmsgType.
                            List<QIMsg> msgs = ObjComm.objhelper.GetQImsgSequencefromList(PowerTransferPhase.qIMsgs, expmsgType, out executedmsgType, occurence);
                            qITestPowerTransferMessagesOrder = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(occurence + 1) + " Inserted Packet sequence", (int)ValidationTests.Msg_Sequence);
                            qITestWatchDogPing = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(occurence + 1) + " ADC/prop Packet", (int)ValidationTests.Wait_Interval);

                            // A null list or any count other than three fails this test, because
                            // the lifted int? comparison with null is false.
                            if (msgs?.Count == expmsgType.Count)
                            {
                                // The RP parameter of the first message must be 0 to pass.
                                // Otherwise the Warning quotes its decoded value.
                                if (msgs[0].msgType == MsgType.DigitalPingResponse)
                                {
                                    QIMsgElement e1 = ObjComm.objhelper.GetQIdecodedElement(msgs[0].iMsgElements, MsgDecodedEnum.RPparam);
                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPowerTransferMessagesOrder, msgs[0].GlobalPktIndex, msgs[0].dStartTime, msgs[0].dStopTime);
                                    if (e1.ParamValue == 0)
                                    {
                                        qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.PASS);
                                        qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester sent RP/0 in the sequence, at " + StaticHelpers.FormatTime(msgs.First().dStartTime));
                                    }
                                    else
                                    {
                                        qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.Warning);
                                        qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester sent RP/" + e1.DecodedVal.ToString() + " in the sequence, at " + StaticHelpers.FormatTime(msgs.First().dStartTime));
                                    }
                                }

                                // The third message's decoded value is compared with the stored
                                // byte. A missing element yields null, which never equals the
                                // byte, so the result is a Warning.
                                if (msgs[2].msgType == MsgType.Auxiliary_Data_Control)
                                {
                                    QIMsgElement e1 = ObjComm.objhelper.GetQIdecodedElement(msgs[2].iMsgElements, MsgDecodedEnum.Estimated_Received_Power_Value);

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPowerTransferMessagesOrder, msgs[2].GlobalPktIndex, msgs[2].dStartTime, msgs[2].dStopTime);

                                    int? ADCprotocol = e1?.ParamValue;

                                    if (ADCprotocol == executedUnsupportedADCPropByte)
                                    {
                                        qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.PASS);
                                        qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester sent ADC/prop in the sequence, at " + StaticHelpers.FormatTime(msgs[2].dStartTime));
                                    }
                                    else
                                    {
                                        qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.Warning);
                                        qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester unable to send ADC/prop in the sequence, at " + StaticHelpers.FormatTime(msgs[2].dStartTime));
                                    }
                                }

                                // Runs after the RP and ADC checks and writes its own result and
                                // description to the same sub-result. More than one reported type
                                // gives a Warning. Otherwise the result passes, with timing taken
                                // from the first message.
                                if (executedmsgType.Count > 1)
                                {
                                    qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.Warning);
                                    qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop");
                                }
                                else
                                {
                                    qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.PASS);
                                    qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester sent the sequence of packets i.e, RP/0 CE ADC/prop at " + StaticHelpers.FormatTime(msgs.First().dStartTime));

                                    ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPowerTransferMessagesOrder, msgs.First().GlobalPktIndex, msgs.First().dStartTime, msgs.First().dStopTime);
                                }



                                // Takes the first ADC message in the triple. If it is null, the
                                // response sub-result is added without an update.
                                var retmsg = msgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);

                                if (retmsg != null)
                                {
                                    // End_Power_Transfer or Renegotiate as the reply passes, and
                                    // any other reply type fails. A missing reply is a Warning
                                    // dated from the ADC message.
                                    var msgresp = ObjComm.objhelper.GetQImessageResponse(PowerTransferPhase.qIMsgs, retmsg);
                                    if (msgresp != null)
                                    {
                                        if (msgresp.msgType == MsgType.End_Power_Transfer || msgresp.msgType == MsgType.Renegotiate)
                                            qITestWatchDogPing.UpdateTestResult(TestResult.PASS);
                                        else
                                            qITestWatchDogPing.UpdateTestResult(TestResult.FAIL);

                                        qITestWatchDogPing.UpdateTestDesc("BSUT generated " + msgresp.msgType.ToString() + " response for ADC/prop packet at " + StaticHelpers.FormatTime(msgresp.dStartTime));

                                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestWatchDogPing, msgresp.GlobalPktIndex, msgresp.dStartTime, msgresp.dStopTime);
                                    }
                                    else
                                    {
                                        qITestWatchDogPing.UpdateTestResult(TestResult.Warning);
                                        qITestWatchDogPing.UpdateTestDesc("No Response is observed for ADC/prop packet at " + StaticHelpers.FormatTime(retmsg.dStartTime));
                                    }
                                }
                            }
                            else
                            {
                                // Both sub-results become Warnings when the triple is not found.
                                // The response sub-result gets no description.
                                qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.Warning);
                                qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop for " + StaticHelpers.nthDescription(occurence + 1) + " time.");

                                qITestWatchDogPing.UpdateTestResult(TestResult.Warning);
                            }

                            // Both sub-results are added on each pass regardless of the branch
                            // taken.
                            qITest.AddTest(qITestPowerTransferMessagesOrder);

                            qITest.AddTest(qITestWatchDogPing);
                        }


                    }
                    else
                    {
                        // With no ADC message in the phase, only the packet Warning is added and
                        // no occurrences are checked.
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestResult(TestResult.Warning);
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestDesc("Tester unable to send ADC/prop data packet.");

                        qITest.AddTest(qITestPhaseSustainedSufficientPowerTransferTime);
                    }

                }
                else
                {
                    // With no phase found, the phase Warning is the only sub-result added.
                    qITestPhaseNotExecuted.UpdateTestResult(TestResult.Warning);
                    qITestPhaseNotExecuted.UpdateTestDesc("Tester unable to send ADC/prop data packet.");

                    qITest.AddTest(qITestPhaseNotExecuted);

                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the test id instead of being thrown to the caller.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return IspassValidateSubTest;
        }

        /// <summary>
        /// Returns the status list watched during the capture wait. The first element is a
        /// Control_Error in previous-message order decoded as Zero. The second is an
        /// Auxiliary_Data_Control in next-message order whose Estimated_Received_Power_Value is
        /// read from P4. Each element holds the operator text for seen and missing.
        /// </summary>
        public StatusMessage AddStatusMsgs()
        {
            List<StatusMessageElement> _statusMsgList = new List<StatusMessageElement>();

            StatusMessageElement s = new StatusMessageElement(MsgType.Control_Error, false, (int)MsgOrder.PreviousMsg, MsgDecodedEnum.Zero);  //0x03
            s.strReceivedExpData = "Tester establishes Communication with BSUT.";
            s.strNotreceivedExpData = "Tester yet to establish Communication with BSUT, please adjust the coil!";
            _statusMsgList.Add(s);

            StatusMessageElement s1 = new StatusMessageElement(MsgType.Auxiliary_Data_Control, false, (int)MsgOrder.NextMsg, MsgDecodedEnum.Estimated_Received_Power_Value, (int)__byte.P4);   //0x25
            s1.strReceivedExpData = "Tester sent ADC/prop data packet.";
            s1.strNotreceivedExpData = "Tester yet to send ADC/prop, please adjust the coil!";
            _statusMsgList.Add(s1);

            // The count 2 equals the two elements added above.
            StatusMessage _statusMessage = new StatusMessage(_statusMsgList, 2);
            return _statusMessage;
        }
    }
}

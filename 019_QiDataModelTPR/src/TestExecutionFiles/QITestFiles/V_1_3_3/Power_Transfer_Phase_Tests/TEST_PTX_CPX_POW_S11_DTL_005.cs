/*
 * Sends the BSUT an auxiliary data packet during the Power Transfer Phase and grades how it
 * responds. The first byte is 0x25, which the status list marks as Auxiliary_Data_Control, and the
 * header carries a property byte returned by a helper from the supported-property list.
 * ExecuteTestcase builds the packet, starts an SPC coil run, waits on the status list from
 * AddStatusMsgs and stores the captured messages as a validation helper. ValidateTest passes the
 * first helper to ValidateSubTest, which adds sub-results for the phase, the packet, and four
 * occurrences of the RP, CE, ADC/prop sequence with the reply to each. The chosen byte and the
 * skip flag are kept in fields, so ExecuteTestcase must run before ValidateTest.
 */
using AppFrameWork;
using LordeLix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QiDataModelTPR.TestExecutionFiles.QITestFiles.V_1_3_3.Power_Transfer_Phase_Tests
{
    /// <summary>
    /// Test case on TCExecutionAbstract. It overrides execution, validation and sub-validation, and
    /// it supplies the status messages watched while waiting for traffic.
    /// </summary>
    class TEST_PTX_CPX_POW_S11_DTL_005 : TCExecutionAbstract
    {

        /// <summary>
        /// Holds the property byte chosen in ExecuteTestcase so that ValidateSubTest can compare
        /// each captured ADC/prop value with it. It stays 0 if no byte was chosen.
        /// </summary>
        byte executedUnsupportedADCPropByte = 0;
        /// <summary>
        /// Set when the helper returns 0. ValidateTest then adds no sub-results and leaves the
        /// Warning written during execution.
        /// </summary>
        bool isprevalidationfail = false;

        public TEST_PTX_CPX_POW_S11_DTL_005()
        {
            
        }

        public override bool ExecuteTestcase()
        {
            bool bExecuteTestcase = false;

            // The service is opened before the selection check and closed after it on every path,
            // so an unselected test also starts and stops it.
            ObjComm.Start_Service(testCase.TestId);

            // An unselected test sends nothing. It leaves the helper list empty and the flag
            // false, so ValidateTest later reports the capture Warning.
            if (testCase.TestResultObject.m_IsSelected)
            {
                List<string> supportedADCProps = QIHelper.supportedADCProps;

                // The helper receives the supported list and returns one byte. A result of 0 is
                // treated below as meaning there is no property to send.
                byte unsupportedADCPropByte = ObjComm.objhelper.getUnsupportedADCPropPacketList(supportedADCProps);

                executedUnsupportedADCPropByte = unsupportedADCPropByte;

                if (unsupportedADCPropByte != 0)
                {

                    // The packet list starts with 0x25. AddStatusMsgs also marks this value as
                    // Auxiliary_Data_Control.
                    List<byte> pktData = new List<byte>() { 0x25 };
                    // The property byte is shifted left three bits and the low three bits stay
                    // zero. For example, byte 5 gives 5<<3 = 40 (0x28). The cast keeps only the
                    // low eight bits, so a byte of 32 or more loses its top bits: 33<<3 = 264,
                    // which becomes 8.
                    byte adcPropHeader = (byte)((unsupportedADCPropByte << 3) | 0);
                    // One byte from getrandomData follows the header. The packet list then reads
                    // 0x25, header, data.
                    List<byte> propData = ObjComm.objhelper.getrandomData(1);

                    pktData.Add(adcPropHeader);
                    pktData.AddRange(propData);

                    // The same coil type is used for the start call, the embed action and the
                    // stored validation helper, so all three refer to one coil.
                    CoilType coilTypeBeingTested = CoilType.SPC;
                    // Starts the run in the Power Transfer Phase section with the embed action and
                    // the built packet. Both boolean flags are passed as true.
                    ObjComm.StartTestCase_V_1_3((int)TestAction.Embed, coilTypeBeingTested, SectionID.Power_Transfer_Phase, true, true, pktData);

                    // The receiver on the primary coil is paused first. The embed action is then
                    // issued on the coil under test.
                    ObjComm.Pol_UserInteractions(TestAction.PauseRx, CoilType.PrimaryCoil);
                    ObjComm.Pol_UserInteractions(TestAction.Embed, coilTypeBeingTested);

                    // Blocks with the values 10 and the two-minute delay. While waiting, the
                    // status list reports to the operator whether communication and the ADC/prop
                    // packet have been seen.
                    ObjComm.waitforvalidMsgs(10, ObjComm.QITimingParameters._2_MinutesDelay, ObjComm.iFWmsupdateCount, AddStatusMsgs());

                    // The captured messages are wrapped with ComplianceSubtestEnum.NONE and the
                    // tested coil. ValidateTest reads only the first entry in this list.
                    this.qIvalidationhelpers.Add(new QIvalidationhelper(ObjComm.Getupdatedmsgs(), ComplianceSubtestEnum.NONE, coilTypeBeingTested));

                }
                else
                {
                    // Setting this flag makes ValidateTest return false and leaves the Warning
                    // below as the final outcome.
                    isprevalidationfail = true;

                    testCase.TestResultObject.UpdateTestResult(TestResult.Warning);
                    testCase.TestResultObject.UpdateTestDesc("BSUT supports all ADC/Prop packets", -1);

                }
            }

            ObjComm.Stop_Service(testCase.TestId);

            return bExecuteTestcase;
        }

        /// <summary>
        /// Grades the run only if execution did not set the skip flag. With at least one helper, it
        /// runs ValidateSubTest on the first helper and writes the result object's current
        /// TestResult back through UpdateTestResult. With no helpers, it records a capture Warning
        /// instead.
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
        /// Checks that the captured messages contain the phase, the sent packet and four
        /// occurrences of the ping-response, CE, ADC/prop triple, and it adds a sub-result for each
        /// check to qITest. If no phase is found, only the phase sub-result is added. If the phase
        /// is found but has no ADC message, the phase and packet sub-results are added. Otherwise
        /// the phase and packet sub-results are added, plus two more for each occurrence.
        /// </summary>
        public override bool ValidateSubTest(QiDataResultsModel.QITestResult qITest, QIvalidationhelper qIvalidationhelper)
        {
            bool IspassValidateSubTest = false;
            try
            {
                // Four sub-results are created here. The last two are recreated inside the loop
                // for every occurrence, and only those copies are ever added.
                QiDataResultsModel.QITestResult qITestPhaseNotExecuted = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Power Transfer Phase", (int)ValidationTests.Expected_Test_Not_Executed);
                QiDataResultsModel.QITestResult qITestPhaseSustainedSufficientPowerTransferTime = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify ADC/prop Packet", (int)ValidationTests.Number_Of);
                QiDataResultsModel.QITestResult qITestPowerTransferMessagesOrder = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Inserted Packet sequence", (int)ValidationTests.Msg_Sequence);
                QiDataResultsModel.QITestResult qITestWatchDogPing = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : " + "Verify Response of ADC/prop Packet", (int)ValidationTests.Wait_Interval);

                // This lookup only decides whether a Power Transfer Phase holding an ADC message
                // exists. The -1 is passed as given, and the result is replaced below.
                QIPhaseControl PowerTransferPhase = ObjComm.objhelper.GetExpectedQIPhaseWithExpectedMsg(qIvalidationhelper.QIPhaseControl, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control, -1);

                if (PowerTransferPhase != null)
                {

                    // Every later lookup uses the phase that GetMaxPhaseMsgs returns for the same
                    // phase and message type.
                    PowerTransferPhase = ObjComm.objhelper.GetMaxPhaseMsgs(qIvalidationhelper, Phase_Type.Power_transfer_Phase, MsgType.Auxiliary_Data_Control);

                    qITestPhaseNotExecuted.UpdateTestResult(TestResult.PASS);
                    qITest.AddTest(qITestPhaseNotExecuted);

                    // The first ADC message found in the phase sets the packet sub-result. Its
                    // index and start and stop times are mapped onto that sub-result.
                    QIMsg adcpropMsg = ObjComm.objhelper.GetExpectedPacketfromPhase(PowerTransferPhase, MsgType.Auxiliary_Data_Control);
                    if (adcpropMsg != null)
                    {
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestResult(TestResult.PASS);

                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestDesc("Tester sent ADC/prop packet at " + StaticHelpers.FormatTime(adcpropMsg.dStartTime));

                        ModuleHelperTPR.Map_TestResult_Index_Timing(qITestPhaseSustainedSufficientPowerTransferTime, adcpropMsg.GlobalPktIndex, adcpropMsg.dStartTime, adcpropMsg.dStopTime);

                        qITest.AddTest(qITestPhaseSustainedSufficientPowerTransferTime);

                        // The expected order within each occurrence is a ping response, then a
                        // simple CE, then the ADC/prop message.
                        List<MsgType> expmsgType = new List<MsgType>() { MsgType.DigitalPingResponse, MsgType.SIMPLE_CE, MsgType.Auxiliary_Data_Control };

                        List<MsgType> executedmsgType = null;

                        // Runs for occurrences 0 to 3. Each pass adds exactly two sub-results,
                        // labelled with nthDescription of 1 to 4.
                        for (int occurence = 0; occurence < 4 ; occurence++)
                        {
                            // The helper returns the matched messages for this occurrence and
                            // fills executedmsgType through the out parameter.
                            List<QIMsg> msgs = ObjComm.objhelper.GetQImsgSequencefromList(PowerTransferPhase.qIMsgs, expmsgType, out executedmsgType, occurence);
                            qITestPowerTransferMessagesOrder = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify " + StaticHelpers.nthDescription(occurence + 1) + " Inserted Packet sequence", (int)ValidationTests.Msg_Sequence);
                            qITestWatchDogPing = new QiDataResultsModel.QITestResult(testCase.TestDetailsfromSpecVersion._testID + " : Verify Response of " + StaticHelpers.nthDescription(occurence + 1) + " ADC/prop Packet", (int)ValidationTests.Wait_Interval);
                            // If msgs is null, the lifted comparison is false. A list that does
                            // not hold exactly three messages is also false. Both cases go to the
                            // else branch.
                            if (msgs?.Count == expmsgType.Count)
                            {
                                // An RP parameter of 0 passes. Any other value gives a Warning
                                // that shows the decoded value.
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

                                // The third message's decoded value must equal the stored byte. If
                                // the element is missing, ADCprotocol is null, the comparison is
                                // false and the result is a Warning.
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

                                // This check runs after the two checks above and writes its own
                                // result and description to the same sub-result. The helper
                                // reporting more than one type through the out list gives a
                                // Warning. Otherwise the result passes and timing is mapped from
                                // the first message.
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


                                // Find returns the first ADC message among the three, or null.
                                var retmsg = msgs.Find(x => x.msgType == MsgType.Auxiliary_Data_Control);

                                if (retmsg != null)
                                {
                                    // A reply of End_Power_Transfer or Renegotiate passes, and any
                                    // other type fails. No reply gives a Warning. If retmsg is
                                    // null, the response sub-result is added unchanged.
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
                                // When the triple is missing, both sub-results become Warnings,
                                // but only the order sub-result receives a description.
                                qITestPowerTransferMessagesOrder.UpdateTestResult(TestResult.Warning);
                                qITestPowerTransferMessagesOrder.UpdateTestDesc("Tester failed to send the sequence of packets i.e, RP/0 CE ADC/prop for " + StaticHelpers.nthDescription(occurence + 1) + " time.");

                                qITestWatchDogPing.UpdateTestResult(TestResult.Warning);
                            }

                            // Both per-occurrence sub-results are added on every pass, whichever
                            // branch ran.
                            qITest.AddTest(qITestPowerTransferMessagesOrder);

                            qITest.AddTest(qITestWatchDogPing);
                        }


                    }
                    else
                    {
                        // Without an ADC message, the packet sub-result is a Warning and the
                        // occurrence loop is skipped.
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestResult(TestResult.Warning);
                        qITestPhaseSustainedSufficientPowerTransferTime.UpdateTestDesc("Tester unable to send ADC/prop data packet.");

                        qITest.AddTest(qITestPhaseSustainedSufficientPowerTransferTime);
                    }

                }
                else
                {
                    // Without the phase, only the phase sub-result is added, as a Warning.
                    qITestPhaseNotExecuted.UpdateTestResult(TestResult.Warning);
                    qITestPhaseNotExecuted.UpdateTestDesc("Tester unable to send ADC/prop data packet.");

                    qITest.AddTest(qITestPhaseNotExecuted);

                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with the test id, and the method then returns normally.
                AppFrameWork.FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Error, testCase.TestId + "--> ValidateTest()" + ex);
            }

            return IspassValidateSubTest;
        }

        /// <summary>
        /// Builds the two status elements that waitforvalidMsgs watches. The first is a
        /// Control_Error in previous-message order with the Zero decode. The second is an
        /// Auxiliary_Data_Control in next-message order, decoding Estimated_Received_Power_Value
        /// from P4. Each element carries the text shown when it is seen or still missing.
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

            // The count of 2 equals the number of elements added above.
            StatusMessage _statusMessage = new StatusMessage(_statusMsgList, 2);
            return _statusMessage;
        }
    }
}
